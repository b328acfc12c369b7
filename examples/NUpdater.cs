// 004 NUpdater_COM: część gospodarza (jak UpdateA1 w P2Start) - parametry połączenia, metryka z usługi PUBPKT,
// pobranie zmienionych komponentów do folderu tymczasowego i wynik.
using System;
using System.IO;
using System.Xml;
using NUpdater_COM;

namespace Example
{
    public static partial class Polecenia
    {
        /// nupdater <adresy usług> <uzal.xml> <folder instalacji> [<folder tymczasowy>]
        public static int nupdater(string[] a)
        {
            if (a.Length < 3) { Console.WriteLine("nupdater <adresy usług, np. PUBPKT;127.0.0.1:8080;1;PUBWEB;> <uzal.xml> <folder instalacji> [<folder tymczasowy>]"); return 2; }
            // TrimEnd removes every trailing separator and one is added back, so a given foo//
            // becomes foo/; the default is A1AKT under the system temp path.
            string tmp = (a.Length > 3 ? a[3] : Path.Combine(Path.GetTempPath(), "A1AKT")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tmp);
            // The installed metric and one of the same name in the temporary folder both go to
            // DajMetryke.
            string metryka = Path.Combine(a[2], "pub_metryka.xml"), metrykaTmp = Path.Combine(tmp, "pub_metryka.xml");

            NUpdater upd = new NUpdater();
            if (!upd.UstawParametryPolaczenia(a[0], 30, false, "", 0, "", "", a[1])) { Console.WriteLine("UstawParametryPolaczenia: błąd (konfiguracja UZAL)"); return 1; }

            if (!upd.DajMetryke("Producent", "A1", "1.0", Environment.OSVersion.ToString(), metryka, metrykaTmp, out int status, out long wielkosc, out byte[] bajty, out string kom))
            { Console.WriteLine("DajMetryke: " + kom); return 1; }
            // A non-zero status switches to the temporary metric below; 0 keeps the installed one
            // as current.
            Console.WriteLine("DajMetryke: status " + status + ", " + wielkosc + " B" + (status != 0 ? " -> " + metrykaTmp : " (metryka aktualna)"));

            XmlDocument doc = new XmlDocument();
            // wersja_metryki is looked up in the root element's namespace through the k prefix; a
            // missing element makes InnerText throw NullReferenceException.
            doc.Load(new MemoryStream(bajty));
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("k", doc.DocumentElement.NamespaceURI);
            string wersja = doc.SelectSingleNode("//k:wersja_metryki", nsmgr).InnerText;
            if (status != 0) metryka = metrykaTmp;

            if (!upd.RozpocznijPobieranie(tmp, a[2], metryka, wersja, out kom)) { Console.WriteLine("RozpocznijPobieranie: " + kom); return 1; }
            string ostatni = null;
            while (upd.TrwaPobieranie(out kom))
            {
                upd.DajPostep(out string nazwa, out int postep, out int calosc);
                // ostatni stores the name and percent joined, so a change in either prints a line,
                // and Substring cuts the percent off for display, e.g. a.dll at 40 stores a.dll40
                // and prints a.dll.
                if (nazwa != null && nazwa + calosc != ostatni) Console.WriteLine("  " + calosc + "% " + (ostatni = nazwa + calosc).Substring(0, nazwa.Length));
            }
            if (!string.IsNullOrEmpty(kom)) Console.WriteLine("TrwaPobieranie: " + kom);

            upd.DajWynik(out string[] pliki, out int[] statusy, out int wynik);
            // pliki is null when nothing was updated, and statusy is indexed in step with it; exit
            // code 0 only for result 0.
            for (int i = 0; pliki != null && i < pliki.Length; i++)
                Console.WriteLine("  [" + statusy[i] + "] " + pliki[i]);
            Console.WriteLine("DajWynik: status " + wynik + (pliki == null ? " (komponenty aktualne)" : ""));
            return wynik == 0 ? 0 : 1;
        }
    }
}
