/*
 * Runs the installed P2Start.exe end to end under Mono against a live PUBPKT service. The class
 * fixture issues a test root and a PUBPKT key, writes a repository holding the single file
 * A1/P/nowosci.txt, and starts the service; all tests share the fixture. Because xUnit builds a
 * new StartTests for each fact, every test first gets its own inst, dom and tmp folders. The
 * constructor trusts the root in Mono's per-user Trust folder, runs instaluj.sh, and then edits
 * the installed dictionaries. Each fact calls P2Start once through Uruchom and judges the run only
 * by the files it leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using UslugiPUB;
using Xunit;

namespace Security.Tests.P2Start
{
    /// Shared setup of the start tests: a test PKI, a repository with one new component (A1/P/nowosci.txt)
    /// served by the PUBPKT stand-in on a free port.
    public class SrodowiskoStartu : IDisposable
    {
        /// <summary>
        /// Every per-test folder is created under this folder, so the recursive delete in Dispose
        /// removes them all.
        /// </summary>
        public readonly string Dir = TestPki.TempDir();
        public readonly TestKey Root;
        public readonly PUBPKT Usluga;
        public readonly string Repozytorium;

        public SrodowiskoStartu()
        {
            // A self-signed CA: it signs the PUBPKT key, and each test writes its certificate into
            // its own Trust folder.
            Root = TestPki.Issue("CN=P2Start Test Root", ca: true);
            // SavePfx returns the path it wrote, so klucz holds the PKCS#12 file name, which is
            // passed to PUBPKT with the same PIN.
            string klucz = TestPki.Issue("CN=P2Start Test PUBPKT", Root).SavePfx(Path.Combine(Dir, "pubpkt.p12"), "1234");
            Repozytorium = Path.Combine(Dir, "repo");
            Directory.CreateDirectory(Path.Combine(Repozytorium, "A1", "P"));
            // This content is what the facts later expect to find in the downloaded copy.
            File.WriteAllText(Path.Combine(Repozytorium, "A1", "P", "nowosci.txt"), "nowy komponent");
            Usluga = new PUBPKT(Repozytorium, klucz, "1234");
            // The service must be running before any test constructor, because the installer
            // arguments and the expected address parameter use Usluga.Host.
            Usluga.Start();
        }

        public void Dispose()
        {
            Usluga.Dispose();
            // Any error from the delete is swallowed, so teardown never fails on it, though files
            // may then stay in the temp folder.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    /// Each start runs P2Start.exe under Mono as its user would, on an installation laid down by
    /// stubs/InstalacjaP2/instaluj.sh, with a home (Mono's registry and certificate store) and a temp
    /// folder of its own. The installed metryka is the service's current one, so no question is asked
    /// and NUpdater downloads the component that the installation lacks.
    public class StartTests : IClassFixture<SrodowiskoStartu>
    {
        readonly SrodowiskoStartu s;
        readonly string inst, dom, tmp;
        readonly string repo;

        public StartTests(SrodowiskoStartu s)
        {
            this.s = s;
            // A fresh GUID folder per test means no test sees another's installation, registry,
            // downloads or logs.
            string d = Path.Combine(s.Dir, Guid.NewGuid().ToString("N"));
            inst = Path.Combine(d, "inst");
            dom = Path.Combine(d, "dom");
            tmp = Path.Combine(d, "tmp");
            Directory.CreateDirectory(tmp);
            // Uruchom points HOME at dom and XDG_CONFIG_HOME at dom/.config, so the child process
            // reads its trusted roots from this folder.
            string zaufane = Path.Combine(dom, ".config", ".mono", "certs", "Trust");
            Directory.CreateDirectory(zaufane);
            File.WriteAllBytes(Path.Combine(zaufane, "root.cer"), s.Root.Cert.GetEncoded());

            // The trailing separator is trimmed so that GetDirectoryName returns the real parent
            // folder.
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            repo = bin;
            // The loop climbs one folder at a time until it reaches the folder holding the
            // installer script. If it climbs past the file-system root, GetDirectoryName returns
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(repo, "stubs", "InstalacjaP2", "instaluj.sh")))
                repo = Path.GetDirectoryName(repo);
            // This takes the name of the parent of the output folder: for .../bin/Debug/net48 it
            // gives Debug, which selects P2Start's build of the same configuration.
            string konfiguracja = Path.GetFileName(Path.GetDirectoryName(bin));
            // The installer gets the target folder, the service host and P2Start's build folder,
            // logs to instaluj.log, and must exit with 0.
            Assert.Equal(0, Uruchom("bash", Path.Combine(repo, "stubs", "InstalacjaP2", "instaluj.sh") + " " + inst + " " + s.Usluga.Host
                + " " + Path.Combine(repo, "006_P2Start", "bin", konfiguracja, "net48"), Path.Combine(d, "instaluj.log")));

            // This runs after the installer, so it replaces whatever metryka the installer laid
            // down.
            File.WriteAllBytes(Path.Combine(inst, "Slowniki", "pub_metryka.xml"), s.Usluga.DajMetryke());
            string slownik = Path.Combine(inst, "Slowniki", "slU_EWDIPP.xml");
            // Adds a PUBWEB row just before the closing tag. Its k2 and k3 values reappear as the
            // last two fields of OpcjeAdresHttpAutoAlt in the first fact.
            File.WriteAllText(slownik, File.ReadAllText(slownik).Replace("</slownik>", "<w k1=\"PUBWEB\" k2=\"127.0.0.1:2\" k3=\"1\" /></slownik>"));
        }

        /// <summary>
        /// Starts plik with this test's environment, writes its combined stdout and stderr to
        /// dziennik, and returns the exit code.
        /// </summary>
        int Uruchom(string plik, string argumenty, string dziennik)
        {
            var psi = new ProcessStartInfo(plik, argumenty) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["HOME"] = dom;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dom, ".config");
            psi.EnvironmentVariables["TMPDIR"] = tmp;
            // Makes Mono resolve file paths without regard to case and accept backslash
            // separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Both pipes are drained asynchronously before the wait, so a child that fills one
                // pipe cannot stall while the test waits for it to exit.
                var wyjscie = p.StandardOutput.ReadToEndAsync();
                var bledy = p.StandardError.ReadToEndAsync();
                // Waits 180 s. On a timeout the process is killed, its log is still written, and
                // the assertion fails with the log's path.
                bool koniec = p.WaitForExit(180000);
                if (!koniec) p.Kill();
                File.WriteAllText(dziennik, wyjscie.Result + bledy.Result);
                Assert.True(koniec, plik + " " + argumenty + " nie zakończył się; " + dziennik);
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Each call overwrites inst/P2Start.log with the output of that run.
        /// </summary>
        int P2Start(string argumenty) => Uruchom("mono", Path.Combine(inst, "Program", "P2Start.exe") + " " + argumenty, Path.Combine(inst, "P2Start.log"));

        /// <summary>
        /// Reads Mono's file-backed registry values for the product's parametry key and maps each
        /// value's name to its text. If a name appears twice, the later entry wins.
        /// </summary>
        Dictionary<string, string> Parametry()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(dom, ".mono", "registry", "CurrentUser", "software", "syvafen poland sa", "produkty", "a1", "parametry", "values.xml"));
            var w = new Dictionary<string, string>();
            foreach (XmlElement v in doc.DocumentElement.ChildNodes) w[v.GetAttribute("name")] = v.InnerText;
            return w;
        }

        /// <summary>
        /// p2.log appears only when p2 has been started, so its absence means p2 never ran.
        /// </summary>
        string P2Log => Path.Combine(inst, "Program", "p2.log");
        /// <summary>
        /// This is where the downloaded component lands, under the test's own TMPDIR.
        /// </summary>
        string Pobrany => Path.Combine(tmp, "A1AKT", "nowosci.txt");
        string PlikRoboczy => Path.Combine(inst, "Program", "SYVAFEN.AKTUALIZUJ.PP.exe.dset");

        [Fact]
        public void Start_with_an_update_due_downloads_sets_the_addresses_seeds_uzal_and_starts_p2()
        {
            Assert.Equal(0, P2Start(""));

            Assert.Equal("nowy komponent", File.ReadAllText(Pobrany));
            // The work file must pair the component key A1|P with the path of the downloaded file.
            Assert.Contains("A1|P;" + Pobrany, File.ReadAllText(PlikRoboczy));
            Assert.Equal("KEDU;127.0.0.1;-1;PUBPKT;" + s.Usluga.Host + ";-1;PUBWEB;127.0.0.1;-1;127.0.0.1:2;1", Parametry()["OpcjeAdresHttpAutoAlt"]);
            Assert.True(File.Exists(Path.Combine(inst, "Dane", "uzal.xml")));
            Assert.Contains("p2.exe uruchomiony, argumenty: /updated", File.ReadAllText(P2Log));
        }

        [Fact]
        public void Forceupdate_updates_although_not_due_and_does_not_start_p2()
        {
            string plik = Path.Combine(dom, ".mono", "registry", "CurrentUser", "software", "syvafen poland sa", "produkty", "a1", "parametry", "values.xml");
            // Inserts a DataPobraniaPakiety value set to the current time, plus an empty
            // DataPobraniaPakietyV4, before the closing tag. /forceupdate must still download
            // after this.
            File.WriteAllText(plik, File.ReadAllText(plik).Replace("</values>", "<value name=\"DataPobraniaPakiety\" type=\"string\">"
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</value><value name=\"DataPobraniaPakietyV4\" type=\"string\"></value></values>"));

            Assert.Equal(0, P2Start("/forceupdate"));

            Assert.Equal("nowy komponent", File.ReadAllText(Pobrany));
            Assert.False(File.Exists(P2Log));
        }

        [Fact]
        public void Startonlyservice_without_the_work_file_exits_0_at_once()
        {
            Assert.Equal(0, P2Start("/startonlyservice"));

            Assert.False(File.Exists(Pobrany));
            // Together with the two file checks, this shows the run downloaded nothing, wrote no
            // DataPobraniaPakietyV4 value and did not start p2.
            Assert.False(Parametry().ContainsKey("DataPobraniaPakietyV4"));
            Assert.False(File.Exists(P2Log));
        }
    }
}
