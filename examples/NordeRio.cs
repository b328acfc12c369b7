// 002 NordeRio: część gospodarza COM dla NordeRio.NordeRioTSL - łańcuch certyfikatu na listach TSL,
// kwalifikacja, weryfikacja z listami CRL; łańcuch sprawdzany też przez NordeRioX509 z OCSP.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using NordeRio;

namespace Example
{
    public static partial class Polecenia
    {
        /// tsl <adres listy EU> <certyfikat.cer> [folder TSL] [folder CRL] [okno]
        public static int tsl(string[] a)
        {
            if (a.Length < 2) { Console.WriteLine("tsl <adres listy EU> <certyfikat.cer> [folder TSL] [folder CRL] [okno]"); return 2; }
            byte[] cert = File.ReadAllBytes(a[1]);
            string folderTSL = a.Length > 2 ? a[2] : Path.Combine(Path.GetTempPath(), "tsl");
            string folderCRL = a.Length > 3 ? a[3] : Path.Combine(Path.GetTempPath(), "crl");
            // Only the exact value okno turns on AktualizujTSL and the non-Cicho chain search;
            // otherwise the update is skipped.
            bool okno = a.Length > 4 && a[4] == "okno";
            Directory.CreateDirectory(folderTSL);
            Directory.CreateDirectory(folderCRL);

            INordeRioTSL tsl = new NordeRioTSL();
            if (!tsl.UstawParametry(a[0], 10000, false, null, null, null, folderTSL))
            {
                Console.WriteLine("UstawParametry: " + tsl.OstatniKomunikatBladu());
                return 1;
            }
            tsl.BlokujWiadomosci(true);
            // An update failure is printed but does not stop the run.
            if (okno && !tsl.AktualizujTSL())
                Console.WriteLine("AktualizujTSL: " + tsl.OstatniKomunikatBladu());

            bool ok = okno ? tsl.ZnajdzLancuchDlaCertyfikatuNaTSL(cert) : tsl.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(cert);
            if (!ok)
            {
                Console.WriteLine("Łańcuch nie został znaleziony: " + tsl.OstatniKomunikatBladu());
                return 1;
            }
            Console.WriteLine("Listy TSL w " + folderTSL + ": " + string.Join(", ", Array.ConvertAll(Directory.GetFiles(folderTSL), Path.GetFileName)));
            Console.WriteLine("Łańcuch na liście TSL:");
            // Each chain certificate's bytes are decoded with X509Certificate2 just to print its
            // subject.
            for (int i = 0; i < tsl.PobierzLiczbęCertyfikatow(); i++)
                Console.WriteLine("  " + new X509Certificate2(tsl.PobierzCertyfikat(i)).Subject);

            bool kwalifikowany, ca;
            // Qualification is printed only when the call returns true; a false return prints
            // nothing and does not affect the exit code.
            if (tsl.KwalifikacjaCertyfikatu(cert, out kwalifikowany, out ca))
                Console.WriteLine("Kwalifikowany: " + (kwalifikowany ? "tak" : "nie") + ", CA: " + (ca ? "tak" : "nie"));

            // The cast to the concrete type carries the CRL folder and verification calls; the
            // folder is set first so the check and the listing after it use folderCRL.
            var nr = (NordeRioTSL)tsl;
            nr.UstawFolderCRL(folderCRL);
            bool poprawny = nr.WeryfikujCertyfikat(cert);
            Console.WriteLine("WeryfikujCertyfikat: " + (poprawny ? "poprawny" : "NIEPOPRAWNY - " + nr.OstatniKomunikatBladu()));
            Console.WriteLine("Listy CRL w " + folderCRL + ": " + string.Join(", ", Array.ConvertAll(Directory.GetFiles(folderCRL), Path.GetFileName)));

            // Exit code 0 only when the TSL check and both NordeRioX509 runs, first with CRL only
            // and then with OCSP only, pass; &= still runs the second check after a failure.
            bool wynik = poprawny;
            foreach (bool bOCSP in new[] { false, true })
            {
                var x509 = new NordeRioX509(cert) { IncludeCRL = !bOCSP, IncludeOCSP = bOCSP };
                bool b = x509.VerifyCertificate();
                Console.WriteLine("NordeRioX509 z " + (bOCSP ? "OCSP" : "CRL") + ": " + (b ? "poprawny" : "NIEPOPRAWNY - " + x509.GetErrorMessage()));
                wynik &= b;
            }
            return wynik ? 0 : 1;
        }
    }
}
