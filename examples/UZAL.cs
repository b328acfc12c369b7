// SYVAFEN.UZAL: skrót pliku, podpis certyfikatem z magazynu MY (tryb cichy z PIN-em) oraz weryfikacja podpisu
// i certyfikatu, tak jak wołają moduł 004 NUpdater i 005 NUSZKlient.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using SYVAFEN.UZAL;

namespace Example
{
    public static partial class Polecenia
    {
        /// <summary>
        /// Returns the first program algorithm in the local parameters whose upper-cased system
        /// name equals USZCZELKA. uzal_podpisz and uzal_weryfikuj both take their settings from
        /// this entry, so a configuration without one ends in this exception instead of an exit
        /// code.
        /// </summary>
        static AlgorytmProgramu Uszczelka(UZAL u)
        {
            foreach (AlgorytmProgramu a in u.ListaParametrowLokalnych.ListaAlgorytmowProgramu)
                if (a.NazwaSystemu.ToUpper() == "USZCZELKA") return a;
            throw new Exception("Brak algorytmów USZCZELKA w pliku konfiguracji.");
        }

        /// uzal_skrot <UZAL.xml> <plik>
        public static int uzal_skrot(string[] a)
        {
            // Each command prints its usage and returns 2 when too few arguments are given,
            // returns 1 when the operation reports a failure, and returns 0 on success.
            if (a.Length < 2) { Console.WriteLine("uzal_skrot <UZAL.xml> <plik>"); return 2; }
            // The digest algorithm is fixed to SHA-256 here, and the result comes back through the
            // out parameter and is printed as given.
            new UZAL(a[0]).UZAL_DajSkrot(AlgorytmSkrotu.SHA256, a[1], out string skrot);
            Console.WriteLine(skrot);
            return 0;
        }

        /// uzal_podpisz <UZAL.xml> <plik.xml> <odcisk certyfikatu w MY> <PIN> [wynik.xml]
        public static int uzal_podpisz(string[] a)
        {
            if (a.Length < 4) { Console.WriteLine("uzal_podpisz <UZAL.xml> <plik.xml> <odcisk certyfikatu w MY> <PIN> [wynik.xml]"); return 2; }
            UZAL u = new UZAL(a[0]);
            AlgorytmProgramu alg = Uszczelka(u);
            X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.OpenExistingOnly);
            // The lookup is by thumbprint in the current user's MY store with validOnly false, so
            // expired or untrusted certificates are found too, and the first match is used.
            X509Certificate2Collection c = my.Certificates.Find(X509FindType.FindByThumbprint, a[2], false);
            if (c.Count == 0) { Console.WriteLine("Nie znaleziono certyfikatu w magazynie MY."); return 1; }

            // Whitespace is kept on load because a signature's digests cover the document's text,
            // so dropping it would change what gets signed.
            XmlDocument dok = new XmlDocument { PreserveWhitespace = true };
            dok.Load(a[1]);
            // Algorithm, format and digest all come from the USZCZELKA entry, and its
            // ZewnetrzyPodpis flag picks an external or an internal signature. TrybCichy is set
            // together with the PIN filled in below.
            ParametryPodpisu ps = new ParametryPodpisu { Algorytm = alg.AlgorytmKryptograficznyPodpis, CertyfikatDoPodpisu = new Certyfikat(c[0]),
                Format = alg.FormatPodpis, Skrot = alg.AlgorytmSkrotuPodpis, TrybCichy = true, PIN = new System.Security.SecureString(),
                RodzajPodpisu = alg.ZewnetrzyPodpis ? TypPodpisu.Zewnetrzny : TypPodpisu.Wewnetrzny };
            foreach (char z in a[3]) ps.PIN.AppendChar(z);
            // The signed bytes come back in this document's BuforDanych through the ref argument,
            // and they are written out only when the returned Wynik is Poprawny.
            EDokument wynik = new EDokument { TrybWymianyDanych = TrybObslugi.ModulUzLokalny };
            Wynik w = u.UZAL_PodpiszDokument(ps, new EDokument(dok), ref wynik);
            if (!w.Poprawny) { Console.WriteLine("Podpis nieudany: " + w.Przyczyna); return 1; }
            // Without a fifth argument the output goes next to the input, so faktura.xml gives
            // faktura.xml.podpisany.xml.
            string plik = a.Length > 4 ? a[4] : a[1] + ".podpisany.xml";
            System.IO.File.WriteAllBytes(plik, wynik.BuforDanych);
            Console.WriteLine(plik + ": podpisano (" + alg.FormatPodpis + ")");
            return 0;
        }

        /// uzal_weryfikuj <UZAL.xml> <podpisany.xml>
        public static int uzal_weryfikuj(string[] a)
        {
            if (a.Length < 2) { Console.WriteLine("uzal_weryfikuj <UZAL.xml> <podpisany.xml>"); return 2; }
            UZAL u = new UZAL(a[0]);
            RaportWeryfikacjiPodpisu r = u.UZAL_WeryfikujPodpis(new EDokument(a[1]), Uszczelka(u).FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
            if (!r.OgolnyWynikWeryfikacji.Poprawny) { Console.WriteLine("Podpis NIEPOPRAWNY: " + r.OgolnyWynikWeryfikacji.Przyczyna); return 1; }
            Console.WriteLine("Podpis poprawny; certyfikat ważny do " + r.CertyfikatPodpisu.Wazny_Do);
            RaportWeryfikacjiCertyfikatu rc = u.UZAL_WeryfikujCertyfikat(r.CertyfikatPodpisu, new PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu.Pelna, false, false));
            // If the certificate check failed as an operation, that error is reported; only when
            // the check ran does the overall validation result decide.
            Wynik wc = rc.WynikOperacji.Poprawny ? rc.OgolnyWynikWalidacji : rc.WynikOperacji;
            Console.WriteLine(wc.Poprawny ? "Certyfikat poprawny" : "Certyfikat NIEPOPRAWNY: " + wc.Przyczyna);
            // Reaching exit code 0 needs both the signature, checked above, and the certificate to
            // pass.
            return wc.Poprawny ? 0 : 1;
        }
    }
}
