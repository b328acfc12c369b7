using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace P2Start
{
    /// <summary>
    /// Reads the install data that the products' installers leave in the registry, one key per
    /// product under HKCU\KluczProduktow (e.g. ...\A1 for the program, ...\WRFSL for its
    /// dictionaries): InstallLocation, Publisher, DisplayName, DisplayVersion, and for A1 also
    /// DaneProgramu (data folder) and ConnectionString. The program's own values (Parametry\...,
    /// Admin\...) are kept under the same product key.
    /// </summary>
    class ProductRegistryTools
    {
        public static string KluczProduktow = @"Software\Syvafen Poland SA\Produkty";

        /// <summary>
        /// The product's key opened for writing, or null when the product is not installed.
        /// </summary>
        public RegistryKey GetProductRegKey(string i_produkt)
        {
            return Registry.CurrentUser.OpenSubKey(KluczProduktow + @"\" + i_produkt, true);
        }

        /// <summary>
        /// i_nazwa is "Podklucz\Nazwa" (or just "Nazwa"); null when the key or the value is absent.
        /// </summary>
        public object GetRegistryValue(RegistryKey i_klucz, string i_nazwa)
        {
            if (i_klucz == null) return null;
            int i = i_nazwa.LastIndexOf('\\');
            if (i < 0) return i_klucz.GetValue(i_nazwa);
            using (RegistryKey podklucz = i_klucz.OpenSubKey(i_nazwa.Substring(0, i)))
            {
                return podklucz == null ? null : podklucz.GetValue(i_nazwa.Substring(i + 1));
            }
        }

        /// <summary>
        /// Creates the subkey of i_nazwa ("Podklucz\Nazwa") when missing and writes the value as a string.
        /// </summary>
        public void SetRegistryValue(RegistryKey i_klucz, string i_nazwa, string i_wartosc)
        {
            int i = i_nazwa.LastIndexOf('\\');
            if (i < 0) { i_klucz.SetValue(i_nazwa, i_wartosc); return; }
            using (RegistryKey podklucz = i_klucz.CreateSubKey(i_nazwa.Substring(0, i)))
            {
                podklucz.SetValue(i_nazwa.Substring(i + 1), i_wartosc);
            }
        }

        private string DajWartosc(string i_produkt, string i_nazwa)
        {
            using (RegistryKey klucz = GetProductRegKey(i_produkt))
            {
                object wartosc = GetRegistryValue(klucz, i_nazwa);
                return wartosc == null ? null : wartosc.ToString();
            }
        }

        public string GetProductInstallDirectory(string i_produkt) { return DajWartosc(i_produkt, "InstallLocation"); }
        public string GetProductPublisher(string i_produkt) { return DajWartosc(i_produkt, "Publisher"); }
        public string GetProductDisplayName(string i_produkt) { return DajWartosc(i_produkt, "DisplayName"); }
        public string GetProductVersion(string i_produkt) { return DajWartosc(i_produkt, "DisplayVersion"); }

        /// <summary>
        /// "" when the product keeps no connection string.
        /// </summary>
        public string GetProductConnectionString(string i_produkt)
        {
            return DajWartosc(i_produkt, "ConnectionString") ?? "";
        }

        /// <summary>
        /// The dictionaries are the WRFSL product, so their folder is its install folder.
        /// </summary>
        public object PobierzLokalizacjeSlownikow()
        {
            return GetProductInstallDirectory("WRFSL");
        }

        public string PobierzLokalizacjaDaneProgramu()
        {
            return DajWartosc("A1", "DaneProgramu");
        }

        /// <summary>
        /// Every installed product as "KOD|folder", joined by '|' (e.g. "A1|C:\P|WRFSL|C:\S"), the
        /// form NUpdater.RozpocznijPobieranie matches against each component's aplikacja.
        /// </summary>
        public string GetProductsDirectories()
        {
            List<string> katalogi = new List<string>();
            using (RegistryKey produkty = Registry.CurrentUser.OpenSubKey(KluczProduktow))
            {
                if (produkty == null) return "";
                foreach (string produkt in produkty.GetSubKeyNames())
                {
                    string katalog = GetProductInstallDirectory(produkt);
                    if (!String.IsNullOrEmpty(katalog))
                        katalogi.Add(produkt + "|" + katalog);
                }
            }
            return String.Join("|", katalogi.ToArray());
        }
    }
}
