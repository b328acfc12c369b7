using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UslugiPUB;
using Xunit;

namespace Security.Tests.NUpdater
{
    /// A stand-in whose metryka is changed after signing.
    class PUBPKTZmieniony : PUBPKT
    {
        /// <summary>
        /// The repository and key are passed through unchanged. The password is the one the
        /// fixture's PFX files use.
        /// </summary>
        public PUBPKTZmieniony(string repo, string klucz) : base(repo, klucz, "1234") { }
        /// <summary>
        /// The bytes go through a UTF-8 string so one word can be changed after signing, which
        /// leaves the signature over the original bytes.
        /// </summary>
        public override byte[] DajMetryke() => Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(base.DajMetryke()).Replace("komponent", "komponenT"));
    }

    /// A stand-in that serves each component slowly.
    class PUBPKTWolny : PUBPKT
    {
        public PUBPKTWolny(string repo, string klucz) : base(repo, klucz, "1234") { }
        /// <summary>
        /// The 700 ms delay before each component keeps the download running long enough for
        /// PrzerwijPobieranie to arrive mid-way.
        /// </summary>
        protected override void Pobierz(System.Net.HttpListenerContext k) { Thread.Sleep(700); base.Pobierz(k); }
    }

    /// Next(n) gives 0, 1, ..., n-1 in turn: the whole range of the draw, each value once.
    class LosPoKolei : Random
    {
        int i;
        /// <summary>
        /// Starts at 0 and counts up modulo n. For example, three calls with n = 3 give 0, 1, 2,
        /// and a fourth gives 0 again.
        /// </summary>
        public override int Next(int n) => i++ % n;
    }

    public class NUpdaterTests : IClassFixture<Srodowisko>
    {
        readonly Srodowisko s;
        public NUpdaterTests(Srodowisko s) { this.s = s; }

        /// <summary>
        /// Makes a new folder under the fixture directory and copies the named files from the
        /// repository's A1/P package. With no names it gives an empty folder.
        /// </summary>
        string Instalacja(params string[] pliki)
        {
            string d = Path.Combine(s.Dir, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            foreach (string p in pliki) File.Copy(Path.Combine(s.Repo, "A1", "P", p), Path.Combine(d, p));
            return d;
        }

        /// RozpocznijPobieranie, the TrwaPobieranie/DajPostep loop and DajWynik, as UpdateA1 calls them.
        static int Pobierz(NUpdater_COM.NUpdater upd, string tmp, string instalacja, string metryka, out string[] pliki, out int[] statusy, Action wTrakcie = null)
        {
            // Fails with the client's message as the assertion text when the download cannot
            // start.
            Assert.True(upd.RozpocznijPobieranie(tmp, instalacja, metryka, "1", out string kom), kom);
            // Polls in a tight loop until the worker finishes. wTrakcie runs once, at the first
            // progress report that names a component, and is then cleared so it does not repeat.
            while (upd.TrwaPobieranie(out kom))
            {
                upd.DajPostep(out string nazwa, out int p1, out int p2);
                if (nazwa != null) { wTrakcie?.Invoke(); wTrakcie = null; }
            }
            // Only the overall status is returned. The per-file names and statuses come back
            // through the out parameters.
            upd.DajWynik(out pliki, out statusy, out int status);
            return status;
        }

        [Fact]
        public void UstawParametryPolaczenia_takes_the_PUBPKT_section_and_needs_the_configuration()
        {
            var upd = new NUpdater_COM.NUpdater();
            // The connection setup succeeds only when the configuration file exists; the second
            // call gives the same addresses with a path that does not exist.
            Assert.True(upd.UstawParametryPolaczenia(Srodowisko.Adresy(s.Usluga.Host, 1), 10, false, "", 0, "", "", s.Uzal));
            Assert.False(upd.UstawParametryPolaczenia(Srodowisko.Adresy(s.Usluga.Host, 1), 10, false, "", 0, "", "", Path.Combine(s.Dir, "brak.xml")));
            // This malformed address string makes the setup throw, not return false, and the
            // message names the address draw.
            var e = Assert.ThrowsAny<Exception>(() => upd.UstawParametryPolaczenia("PUBPKT;127.0.0.1:1;1;127.0.0.1:2;PUBWEB;", 10, false, "", 0, "", "", s.Uzal));
            Assert.Contains("Błąd losowania adresów", e.Message);
        }

        [Fact]
        public void LosujAdres_follows_the_node_weights()
        {
            var upd = new NUpdater_COM.NUpdater();
            // Twenty repetitions check that these results are fixed, not merely likely.
            for (int i = 0; i < 20; i++)
            {
                // Node a has weight 0, so b, with weight 5, is the only choice.
                Assert.Equal("http://b:2/PUBPKT/PUBPKT/PUBPKT.svc", upd.LosujAdres("a:1;0;b:2;5", null));
                // With weights 3, -1 and 5, the test expects the node weighted -1 every time.
                Assert.Equal("http://b:2/PUBPKT/PUBPKT/PUBPKT.svc", upd.LosujAdres("a:1;3;b:2;-1;c:3;5", null));
                // The second argument excludes b's address, so the same list yields c.
                Assert.Equal("http://c:3/PUBPKT/PUBPKT/PUBPKT.svc", upd.LosujAdres("a:1;0;b:2;-1;c:3;5", "http://b:2/PUBPKT/PUBPKT/PUBPKT.svc"));
            }
            // A list whose only node has weight 0 yields no address.
            Assert.Null(upd.LosujAdres("a:1;0", null));

            // s_Los is a private static field shared by every client instance, so it is set
            // through reflection.
            var los = typeof(NUpdater_COM.NUpdater).GetField("s_Los", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            los.SetValue(null, new LosPoKolei());
            // Three nodes of weight 1, drawn with the counter at 0, 1 and 2, are expected to give
            // a, b and c in order. The finally block puts the field back to null so later tests do
            // not draw from this sequence.
            try { Assert.Equal(new[] { "a", "b", "c" }.Select(w => "http://" + w + "/PUBPKT/PUBPKT/PUBPKT.svc"), Enumerable.Range(0, 3).Select(_ => upd.LosujAdres("a;1;b;1;c;1", null)).ToArray()); }
            finally { los.SetValue(null, null); }
        }

        [Fact]
        public void DajMetryke_writes_a_new_metryka_then_reports_it_equal()
        {
            var upd = s.Klient();
            string dir = Path.Combine(s.Dir, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string obecna = Path.Combine(dir, "pub_metryka.xml"), tmp = Path.Combine(dir, "tmp.xml");

            // With no current metryka on disk, status 1 means a new one was written to tmp. The
            // returned bytes and length must match that file.
            Assert.True(upd.DajMetryke("P", "A1", "1", "Linux", obecna, tmp, out int st, out long n, out byte[] m, out string kom), kom);
            Assert.Equal(1, st);
            Assert.Equal(m, File.ReadAllBytes(tmp));
            Assert.Equal(m.Length, n);

            // Moving tmp into place makes the next call compare against the same content, so
            // status 0 follows and tmp is not written.
            File.Move(tmp, obecna);
            Assert.True(upd.DajMetryke("P", "A1", "1", "Linux", obecna, tmp, out st, out n, out m, out kom), kom);
            Assert.Equal(0, st);
            Assert.False(File.Exists(tmp));
        }

        [Fact]
        public void DajMetryke_fails_over_from_a_dead_node_and_refuses_a_bad_signature_or_an_untrusted_signer()
        {
            string dir = s.Dir;
            // The first address is a port with no service on it, weighted -1. Success shows the
            // client moving on to the live node.
            var upd = s.Klient(Srodowisko.Adresy("127.0.0.1:" + UslugaSoap.WolnyPort(), -1, s.Usluga.Host, 1));
            Assert.True(upd.DajMetryke("P", "A1", "1", "Linux", Path.Combine(dir, "brak.xml"), Path.Combine(dir, Guid.NewGuid() + ".xml"), out _, out _, out _, out string kom), kom);

            // With only the dead node listed, the call fails and the message says the node does
            // not answer.
            upd = s.Klient(Srodowisko.Adresy("127.0.0.1:" + UslugaSoap.WolnyPort(), 1));
            Assert.False(upd.DajMetryke("P", "A1", "1", "Linux", Path.Combine(dir, "brak.xml"), Path.Combine(dir, "x.xml"), out _, out _, out _, out kom));
            Assert.Contains("nie odpowiada", kom);

            using (var zmieniony = new PUBPKTZmieniony(s.Repo, s.Klucz))
            {
                zmieniony.Start();
                upd = s.Klient(Srodowisko.Adresy(zmieniony.Host, 1));
                // The changed metryka no longer matches its signature.
                Assert.False(upd.DajMetryke("P", "A1", "1", "Linux", Path.Combine(dir, "brak.xml"), Path.Combine(dir, "x.xml"), out _, out _, out _, out kom));
                Assert.Contains("Niepoprawny format podpisu", kom);
            }
            // Signed with a key from a certificate outside the fixture's CA, the metryka is
            // refused because of its signer.
            string obcy = TestPki.Issue("CN=Obcy").SavePfx(Path.Combine(dir, "obcy.p12"), "1234");
            using (var nieznany = new PUBPKT(s.Repo, obcy, "1234"))
            {
                nieznany.Start();
                upd = s.Klient(Srodowisko.Adresy(nieznany.Host, 1));
                Assert.False(upd.DajMetryke("P", "A1", "1", "Linux", Path.Combine(dir, "brak.xml"), Path.Combine(dir, "x.xml"), out _, out _, out _, out kom));
                Assert.Contains("Certyfikat podpisu jest niepoprawny", kom);
            }
            // None of the three refusals leaves the temporary metryka file behind.
            Assert.False(File.Exists(Path.Combine(dir, "x.xml")));
        }

        /// Runs akcja on an STA thread and picks plik in the file dialog it opens (Mono's dialog form: file name box, Open).
        static void WDialogu(string plik, Action akcja)
        {
            // The dialog is modal, so akcja blocks this thread while a WinForms timer on the same
            // thread polls for the dialog and fills it in.
            var t = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (o, e) =>
                {
                    // The form list is copied first, because clicking Open closes a form while the
                    // loop is still running.
                    foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                    {
                        var w = Kontrolki(f).ToList();
                        // The dialog is recognised by its file name box showing metryka_X.xml;
                        // other forms are skipped.
                        var nazwa = w.OfType<System.Windows.Forms.ComboBox>().FirstOrDefault(c => c.Text == "metryka_X.xml");
                        if (nazwa == null) continue;
                        // The timer stops before acting, so the file is picked only once.
                        timer.Stop();
                        // the dialog opens in the folder it last used (~/.mono/mwf_config), which may be gone: start from the home folder
                        typeof(System.Windows.Forms.Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(w.First(c => c.Text == "Personal"), new object[] { EventArgs.Empty });
                        nazwa.Text = plik;
                        // Open is clicked after the name is set, which closes the dialog and lets
                        // akcja return.
                        w.OfType<System.Windows.Forms.Button>().First(b => b.Text == "Open").PerformClick();
                    }
                };
                timer.Start();
                akcja();
                timer.Dispose();
            });
            // WinForms dialogs need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // A dialog that is never found would block forever, so the test fails after 60
            // seconds.
            Assert.True(t.Join(60000));
        }

        static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> Kontrolki(System.Windows.Forms.Control c)
        {
            // Walks the control tree depth-first, yielding each parent before its children.
            foreach (System.Windows.Forms.Control x in c.Controls) { yield return x; foreach (var y in Kontrolki(x)) yield return y; }
        }

        [Fact]
        public void DajMetrykeOffline_takes_the_package_picked_in_the_dialog_and_downloads_from_it()
        {
            var upd = s.Klient();
            string pakiet = Instalacja("a.dll", "b.dll.zip", "c.dll");
            // The package holds the service's signed metryka next to the component files, as an
            // offline package would.
            File.WriteAllBytes(Path.Combine(pakiet, "metryka_x.xml"), s.Usluga.DajMetryke());
            // tmp ends with a directory separator. The new metryka is written inside tmp.
            string tmp = Instalacja() + Path.DirectorySeparatorChar, metryka = Path.Combine(tmp, "pub_metryka.xml");
            // -9 is not a status the call returns, so an unchanged value shows akcja never ran.
            int st = -9;
            string kom = null;
            WDialogu(Path.Combine(pakiet, "metryka_x.xml"), () => st = upd.DajMetrykeOffline("P", "A1", "1", "Linux", Path.Combine(s.Dir, "brak.xml"), metryka, out _, out _, out kom));
            Assert.True(st == 1, kom);
            Assert.True(File.Exists(metryka));

            // The installation already has a.dll, so c.dll is taken from the package folder and
            // not from the service.
            Assert.Equal(0, Pobierz(upd, tmp, Instalacja("a.dll"), metryka, out _, out int[] statusy));
            Assert.Equal("komponent c", File.ReadAllText(Path.Combine(tmp, "c.dll")));

            // With c.dll gone from the package, picking the same metryka is expected to give
            // status 3.
            File.Delete(Path.Combine(pakiet, "c.dll"));
            WDialogu(Path.Combine(pakiet, "metryka_x.xml"), () => st = upd.DajMetrykeOffline("P", "A1", "1", "Linux", Path.Combine(s.Dir, "brak.xml"), metryka, out _, out _, out kom));
            Assert.Equal(3, st);
        }

        [Fact]
        public void RozpocznijPobieranie_downloads_missing_and_changed_components_and_unpacks_packed_ones()
        {
            var upd = s.Klient();
            string metryka = s.Metryka(upd, out string tmp);
            // a.dll is copied unchanged, b.dll is missing, and c.dll is overwritten below, so only
            // b and c should be fetched.
            string inst = Instalacja("a.dll", "c.dll");
            File.WriteAllText(Path.Combine(inst, "c.dll"), "zmieniony c");

            int status = Pobierz(upd, tmp, inst, metryka, out string[] pliki, out int[] statusy);
            Assert.Equal(0, status);
            // Two statuses, one each for b and c, both successful.
            Assert.Equal(new[] { 0, 0 }, statusy);
            Assert.False(File.Exists(Path.Combine(tmp, "a.dll")));
            Assert.Equal("komponent b", File.ReadAllText(Path.Combine(tmp, "b.dll")));
            // b.dll.zip is unpacked into tmp with its subfolder, and the archive itself is not
            // kept.
            Assert.Equal("w podfolderze", File.ReadAllText(Path.Combine(tmp, "sub", "d.txt")));
            Assert.False(File.Exists(Path.Combine(tmp, "b.dll.zip")));
            Assert.Equal("komponent c", File.ReadAllText(Path.Combine(tmp, "c.dll")));
            // The result list names each replaced file as package|version followed by its path in
            // tmp.
            Assert.Contains("A1|P;" + Path.Combine(tmp, "c.dll"), pliki);
        }

        [Fact]
        public void DajMetryke_checks_an_unexpired_signer_at_the_current_moment()
        {
            var upd = s.Klient();
            // as a package signed with an expired certificate leaves it: the date of that signature
            var uzal = (SYVAFEN.UZAL.UZAL)typeof(NUpdater_COM.NUpdater).GetField("m_Uzal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(upd);
            // A date ten days back stands for what an earlier package signed with an expired
            // certificate leaves behind.
            uzal.DataWeryfikacjiCertyfikatu = DateTime.Now.AddDays(-10);
            // The test passes if fetching the metryka still succeeds with that date in place.
            s.Metryka(upd, out _);
        }

        [Fact]
        public void DajWynik_reports_a_bad_hash_after_download_and_PrzerwijPobieranie_stops_the_worker()
        {
            var upd = s.Klient();
            string metryka = s.Metryka(upd, out string tmp);
            // The repository file is changed after the metryka was signed, so its hash no longer
            // matches.
            string a = Path.Combine(s.Repo, "A1", "P", "a.dll");
            File.WriteAllText(a, "komponent A");
            // The repository is shared by the fixture, so the original text is restored even when
            // the assertion fails.
            try
            {
                // Status -1 reports the hash mismatch found after the download.
                Assert.Equal(-1, Pobierz(upd, tmp, Instalacja(), metryka, out _, out int[] statusy));
            }
            finally { File.WriteAllText(a, "komponent a"); }

            using (var wolny = new PUBPKTWolny(s.Repo, s.Klucz))
            {
                wolny.Start();
                upd = s.Klient(Srodowisko.Adresy(wolny.Host, 1));
                metryka = s.Metryka(upd, out tmp);
                // PrzerwijPobieranie is called at the first progress report. Overall status 1 with
                // a -1 among the file statuses shows the worker stopped before finishing.
                Assert.Equal(1, Pobierz(upd, tmp, Instalacja(), metryka, out _, out int[] statusy, upd.PrzerwijPobieranie));
                Assert.Contains(-1, statusy);
            }
        }

        [Fact]
        public void WeryfikujAutentycznosc_and_SprawdzAutentycznoscPliku_give_their_status_codes()
        {
            var upd = s.Klient();
            string metryka = s.Metryka(upd, out string tmp);
            string inst = Instalacja("a.dll", "c.dll");
            // Unpacking the zip puts b.dll and its subfolder in place, so the installation matches
            // the metryka in full.
            new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(Path.Combine(s.Repo, "A1", "P", "b.dll.zip"), inst, null);

            Assert.True(upd.WeryfikujAutentycznosc(true, inst, metryka, out int st, out string kom));
            Assert.Equal(0, st);
            // Status 0 for a file whose hash matches.
            Assert.True(upd.SprawdzAutentycznoscPliku(metryka, Path.Combine(inst, "a.dll"), out st, out kom));
            Assert.Equal(0, st);
            File.WriteAllText(Path.Combine(inst, "c.dll"), "zmieniony c");
            Assert.True(upd.WeryfikujAutentycznosc(true, inst, metryka, out st, out kom));
            // Status 5 for a changed file, and the message names it.
            Assert.Equal(5, st);
            Assert.Contains("c.dll", kom);
            Assert.True(upd.SprawdzAutentycznoscPliku(metryka, Path.Combine(inst, "c.dll"), out st, out kom));
            Assert.Equal(5, st);
            // Status 6 for a file the metryka does not list.
            Assert.True(upd.SprawdzAutentycznoscPliku(metryka, Path.Combine(inst, "inny.dll"), out st, out kom));
            Assert.Equal(6, st);
            // A missing metryka makes the call fail with status 1.
            Assert.False(upd.WeryfikujAutentycznosc(true, inst, Path.Combine(inst, "brak.xml"), out st, out kom));
            Assert.Equal(1, st);

            string zmieniona = Path.Combine(inst, "zmieniona.xml");
            // The altered copy keeps its old signature, and the Ident check reports status 4 for
            // it.
            File.WriteAllText(zmieniona, File.ReadAllText(metryka).Replace("komponent", "komponenT"));
            Assert.True(upd.WeryfikujAutentycznoscIdent(true, inst, zmieniona, out st, out kom));
            Assert.Equal(4, st);

            // SPC checks a package folder as distributed: the packed component against its packed hash.
            string pakiet = Instalacja("a.dll", "b.dll.zip");
            // The list is passed by ref and filled with components to replace. Here it names only
            // c.dll, which is absent from the package, while b.dll.zip counts as the packed
            // component.
            var doPodmiany = new System.Collections.Generic.List<string>();
            var typy = new System.Collections.Generic.List<string>();
            Assert.True(upd.WeryfikujAutentycznoscSPC(pakiet, metryka, out st, ref doPodmiany, ref typy, out kom));
            Assert.Equal(5, st);
            Assert.Equal(new[] { "c.dll" }, doPodmiany);
        }

        [Fact]
        public void DajSkrot_and_Protect_round_trips()
        {
            var upd = s.Klient();
            string a = Path.Combine(s.Repo, "A1", "P", "a.dll");
            using (var sha = SHA256.Create())
                Assert.Equal(Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(a))), upd.DajSkrot(a));
            // Both pairs of methods must give back the exact input.
            Assert.Equal("tajne", upd.UnprotectU(upd.ProtectU("tajne")));
            Assert.Equal("tajne", upd.Unprotect(upd.Protect("tajne")));
            // The U variant does not return plain text as its output.
            Assert.NotEqual("tajne", upd.ProtectU("tajne"));
        }

        [Fact]
        public void ZIP_compress_and_decompress_round_trip()
        {
            // 5000 repeated characters compress well, so the compressed result must be shorter
            // than the input.
            byte[] dane = Encoding.UTF8.GetBytes(new string('x', 5000) + "koniec"), z = null, r = null;
            eCompress.ZIP.Compress(dane, ref z);
            Assert.True(z.Length < dane.Length);
            eCompress.ZIP.Decompress(z, ref r);
            Assert.Equal(dane, r);

            string p = Path.Combine(s.Dir, "z.txt");
            File.WriteAllBytes(p, dane);
            // The file variants must give the same bytes back through a .zip file on disk.
            eCompress.ZIP.CompressFile(p, p + ".zip");
            eCompress.ZIP.DecompressFile(p + ".zip", p + ".out");
            Assert.Equal(dane, File.ReadAllBytes(p + ".out"));
        }
    }
}
