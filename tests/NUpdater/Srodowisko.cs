// Shared setup of the NUpdater tests: a test PKI whose root Mono trusts (removed again at the end), a repository
// folder served by the PUBPKT stand-in on a free port, and the UZAL configuration (XAdES-BES for "USZCZELKA").
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using NUpdater_COM;
using UslugiPUB;

namespace Security.Tests.NUpdater
{
    public class Srodowisko : IDisposable
    {
        public readonly string Dir = TestPki.TempDir();
        public readonly string Repo, Klucz, Uzal;
        public readonly TestKey Root, Podpisujacy;
        public readonly PUBPKT Usluga;
        /// <summary>
        /// Holds the one X509Certificate2 that is added to the Root store, so that Dispose removes
        /// that same object.
        /// </summary>
        readonly X509Certificate2 zaufany;

        public Srodowisko()
        {
            Root = TestPki.Issue("CN=NUpdater Test Root", ca: true);
            Podpisujacy = TestPki.Issue("CN=NUpdater Test PUBPKT", Root);
            zaufany = Root.Cert2;
            using (var s = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Add(zaufany); }
            Klucz = Podpisujacy.SavePfx(Path.Combine(Dir, "pubpkt.p12"), "1234");

            Repo = Path.Combine(Dir, "repo");
            // The folder names A1 and P match the "A1" and "P" arguments that Metryka passes to
            // DajMetryke.
            Directory.CreateDirectory(Path.Combine(Repo, "A1", "P"));
            File.WriteAllText(Path.Combine(Repo, "A1", "P", "a.dll"), "komponent a");
            File.WriteAllText(Path.Combine(Repo, "A1", "P", "c.dll"), "komponent c");
            // The zipped component holds two entries, b.dll and sub/d.txt, so its package also has
            // a file in a subfolder.
            Zip(Path.Combine(Repo, "A1", "P", "b.dll.zip"), "b.dll", "komponent b", "sub/d.txt", "w podfolderze");

            Uzal = Path.Combine(Dir, "uzal.xml");
            File.WriteAllText(Uzal, "<ParametryLokalne><ListaAlgorytmowProgramu><AlgorytmProgramu><NazwaSystemu>USZCZELKA</NazwaSystemu>"
                + "<FormatPodpis>XADES_BES</FormatPodpis><FormatWeryfikacja>XADES_BES</FormatWeryfikacja>"
                + "</AlgorytmProgramu></ListaAlgorytmowProgramu></ParametryLokalne>");
            Usluga = new PUBPKT(Repo, Klucz, "1234");
            Usluga.Start();
        }

        /// <summary>
        /// Items come in name/content pairs, such as ("b.dll", "komponent b"). An odd count makes
        /// the read at i + 1 run past the array and throw. Each content is written as UTF-8.
        /// </summary>
        public static void Zip(string plik, params string[] nazwyITresci)
        {
            using (var z = new ZipOutputStream(File.Create(plik)))
                for (int i = 0; i < nazwyITresci.Length; i += 2)
                {
                    z.PutNextEntry(new ZipEntry(nazwyITresci[i]));
                    byte[] b = Encoding.UTF8.GetBytes(nazwyITresci[i + 1]);
                    z.Write(b, 0, b.Length);
                }
        }

        public static string Adresy(params object[] wezly) => "PUBPKT;" + string.Join(";", wezly) + ";PUBWEB;127.0.0.1:1;1";

        /// A client set up the way UpdateA1 does it, against the given nodes (default: the stand-in).
        public NUpdater_COM.NUpdater Klient(string adresy = null)
        {
            var upd = new NUpdater_COM.NUpdater();
            // A false result throws, so a client that cannot be set up fails the test at once.
            if (!upd.UstawParametryPolaczenia(adresy ?? Adresy(Usluga.Host, 1), 10, false, "", 0, "", "", Uzal))
                throw new Exception("UstawParametryPolaczenia");
            return upd;
        }

        /// A fresh folder with the new metryka fetched by DajMetryke (as the host keeps it: pub_metryka.xml).
        public string Metryka(NUpdater_COM.NUpdater upd, out string folder)
        {
            // A new GUID folder for each call keeps metryki apart. The trailing separator is part
            // of the returned folder path.
            folder = Path.Combine(Dir, Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            string m = Path.Combine(folder, "pub_metryka.xml");
            // brak.xml is never created here. The call must return true and also report status 1,
            // or the test stops with the client's message.
            if (!upd.DajMetryke("P", "A1", "1", "Linux", Path.Combine(folder, "brak.xml"), m, out int st, out _, out _, out string kom) || st != 1)
                throw new Exception("DajMetryke: " + kom);
            return m;
        }

        public void Dispose()
        {
            Usluga.Dispose();
            using (var s = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Remove(zaufany); }
            // A folder that cannot be deleted is ignored, so cleanup never fails a test.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
