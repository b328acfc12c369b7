// 003 BriroZa: podpis XAdES-B pliku kluczem z pliku PKCS#12 i weryfikacja wyniku.
using System;
using BriroZa;

namespace Example
{
    public static partial class Polecenia
    {
        /// xades <plik> <plik.p12> <pin> [wynik.xml]
        public static int xades(string[] a)
        {
            if (a.Length < 3) { Console.WriteLine("xades <plik> <plik.p12> <pin> [wynik.xml]"); return 2; }
            string wynik = a.Length > 3 ? a[3] : a[0] + ".xades.xml";
            // The flag is true for any input not ending in .xml, compared case-insensitively.
            var podpis = new XAdES_B(!a[0].EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            podpis.SetSigningCertificate(a[1], a[2]);
            podpis.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            podpis.Load(a[0]);
            podpis.Sign();
            podpis.Save(wynik);

            // A fresh XAdES_B reloads the saved file, so the check covers what was written to
            // disk; exit code 0 means valid, 1 invalid, 2 usage.
            var weryfikacja = new XAdES_B();
            weryfikacja.Load(wynik);
            bool ok = weryfikacja.Verify();
            Console.WriteLine(wynik + ": podpis " + (ok ? "poprawny" : "NIEPOPRAWNY"));
            return ok ? 0 : 1;
        }
    }
}
