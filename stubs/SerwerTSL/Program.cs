// Stand-in program: makes the trusted lists, PKI and CRLs (Wystawca) in a folder and serves them on
// 127.0.0.1 until stopped; prints the EU list's address and the certificates written for the example.
using System;
using System.IO;
using System.Threading;

namespace SerwerTSL
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "serwer-tsl");
            var w = new Wystawca(folder);
            var jan = w.WydajKoncowy("Jan Kowalski", true);
            var odwolany = w.WydajKoncowy("Anna Nowak", true);
            w.Odwolaj(odwolany);
            var obcy = Wystawca.Wydaj("CN=Spoza listy " + w.Znacznik + ", C=PL", Wystawca.Wydaj("CN=Nieznane CA " + w.Znacznik + ", C=PL", null, true, null), false, null);
            File.WriteAllBytes(Path.Combine(folder, "jan.cer"), jan.Der);
            File.WriteAllBytes(Path.Combine(folder, "odwolany.cer"), odwolany.Der);
            File.WriteAllBytes(Path.Combine(folder, "obcy.cer"), obcy.Der);
            File.WriteAllBytes(Path.Combine(folder, "root.cer"), w.Root.Der);
            File.WriteAllText(Path.Combine(folder, "lotl.txt"), w.AdresLOTL);
            Console.WriteLine("Lista EU (LOTL): " + w.AdresLOTL);
            Console.WriteLine("Certyfikaty: " + folder + "/{jan,odwolany,obcy,root}.cer");
            // skróty, którymi certmgr -del usuwa certyfikaty z magazynów Mono (SHA-256 części TBS)
            var sha = System.Security.Cryptography.SHA256.Create();
            Console.WriteLine("Skrót root.cer (Trust): " + BitConverter.ToString(sha.ComputeHash(w.Root.Cert.GetTbsCertificate())).Replace("-", ""));
            Console.WriteLine("Skrót CA (CA): " + BitConverter.ToString(sha.ComputeHash(w.CA.Cert.GetTbsCertificate())).Replace("-", ""));
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
