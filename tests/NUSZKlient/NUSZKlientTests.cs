/*
 * Tests the NUSZKlient_COM client against the fixture's PUBWEB service and against three PUBWEB
 * subclasses: one alters the form, one corrupts a package and one serves packages slowly. Each
 * test gets a client from s.Klient, sometimes pointed at its own address list, calls one
 * operation, and checks the return code, the outputs and OstatniKomunikatBladu.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using UslugiPUB;
using Xunit;

namespace Security.Tests.NUSZKlient
{
    /// A stand-in whose form is changed after signing.
    class PUBWEBZmieniony : PUBWEB
    {
        public PUBWEBZmieniony(Srodowisko s) : base(s.Dane, s.Klucz, "1234") { }
        /// <summary>
        /// Upper-casing the last letter of one phrase changes the served form by a single character
        /// after it was produced, which the bad-signature test expects the client to catch.
        /// </summary>
        public override byte[] DajFormularz(string[] platnik) => Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(base.DajFormularz(platnik)).Replace("Dostęp do danych", "Dostęp do danycH"));
    }

    /// A stand-in whose second package is changed after the metryka.
    class PUBWEBZlaPaczka : PUBWEB
    {
        public PUBWEBZlaPaczka(Srodowisko s) : base(s.Dane, s.Klucz, "1234") { }
        /// <summary>
        /// The copy leaves base's array untouched. Only packages whose id ends in _2 are altered,
        /// by flipping the first byte's low bit (0x50 becomes 0x51), and a null package passes
        /// through unchanged.
        /// </summary>
        public override byte[] DajPaczke(string id) { byte[] p = (byte[])base.DajPaczke(id)?.Clone(); if (p != null && id.EndsWith("_2")) p[0] ^= 1; return p; }
    }

    /// A stand-in that serves each package slowly.
    class PUBWEBWolny : PUBWEB
    {
        public PUBWEBWolny(Srodowisko s) : base(s.Dane, s.Klucz, "1234") { }
        /// <summary>
        /// The 500 ms wait per package leaves time for PrzerwijPobieranie to act while the download
        /// runs.
        /// </summary>
        public override byte[] DajPaczke(string id) { Thread.Sleep(500); return base.DajPaczke(id); }
    }

    public class NUSZKlientTests : IClassFixture<Srodowisko>
    {
        readonly Srodowisko s;
        public NUSZKlientTests(Srodowisko s) { this.s = s; }

        string Folder() => Path.Combine(s.Dir, Guid.NewGuid().ToString("N"));

        [Fact]
        public void UstawParametryPolaczenia_needs_the_configuration_and_LosujAdres_follows_the_node_weights()
        {
            var k = new NUSZKlient_COM.NUSZKlient();
            // When the configuration path names a file that does not exist,
            // UstawParametryPolaczenia returns false.
            Assert.False(k.UstawParametryPolaczenia(Srodowisko.Adresy(s.Usluga.Host, 1), 10, false, "", 0, "", "", Path.Combine(s.Dir, "brak.xml")));
            // Addresses are host;weight pairs, and the loop repeats 20 times so that a random pick
            // would show. A node with weight 0 is never taken, and a node with weight -1 wins over
            // weights 3 and 5. An address given as the second argument is skipped, which is why c
            // is chosen.
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal("https://b:2/PUBWEB/PUBWEB/PUBWEB.svc", k.LosujAdres("a:1;0;b:2;5", null));
                Assert.Equal("https://b:2/PUBWEB/PUBWEB/PUBWEB.svc", k.LosujAdres("http://a:1;3;b:2;-1;c:3;5", null));
                Assert.Equal("https://c:3/PUBWEB/PUBWEB/PUBWEB.svc", k.LosujAdres("a:1;0;b:2;-1;c:3;5", "https://b:2/PUBWEB/PUBWEB/PUBWEB.svc"));
            }
            // When the only node has weight 0, no address is given.
            Assert.Null(k.LosujAdres("a:1;0", null));

            // m_Los is a private static field. It is set by reflection so that three picks on
            // equal weights come out as a, b, c, and the finally block restores null so the change
            // does not leak into other tests.
            var los = typeof(NUSZKlient_COM.NUSZKlient).GetField("m_Los", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            los.SetValue(null, new NUpdater.LosPoKolei());
            try { Assert.Equal(new[] { "a", "b", "c" }.Select(w => "https://" + w + "/PUBWEB/PUBWEB/PUBWEB.svc"), Enumerable.Range(0, 3).Select(_ => k.LosujAdres("a;1;b;1;c;1", null)).ToArray()); }
            finally { los.SetValue(null, null); }
        }

        [Fact]
        public void A_dead_node_fails_over_to_the_next_and_no_live_node_gives_the_message()
        {
            string martwy = "127.0.0.1:" + UslugaSoap.WolnyPort();
            // The dead node, on a port from UslugaSoap.WolnyPort, has weight -1 and so is tried
            // first; the call still returns 1 from the live node.
            var k = s.Klient(Srodowisko.Adresy(martwy, -1, s.Usluga.Host, 1));
            Assert.Equal(1, k.SprawdzAktualnoscDanych("P", "A1", "1", Srodowisko.NIP, "", "", "", "", "", 0, "", "", "2024-07-01", 0));

            k = s.Klient(Srodowisko.Adresy(martwy, 1));
            Assert.Equal(-1, k.SprawdzAktualnoscDanych("P", "A1", "1", Srodowisko.NIP, "", "", "", "", "", 0, "", "", "2024-07-01", 0));
            Assert.Contains("Żaden z aktywnych węzłów nie odpowiada", k.OstatniKomunikatBladu());
            // Reading the last error message clears it, so a second read gives an empty string.
            Assert.Equal("", k.OstatniKomunikatBladu());
        }

        [Fact]
        public void SprawdzAktualnoscDanych_sends_the_vectors_and_compares_the_payers_data_time()
        {
            var k = s.Klient();
            // Two insured persons and one set are filled in first. With 2024-05-01 00:00 in the
            // data-time argument the result is 0, with 2024-06-01 12:00 it is 1, and with an
            // unknown NIP it is 3.
            k.InitUbezpieczeni(2);
            k.SetUbezpieczeni(0, "U1", "2024-01-01", "80010112345", "", "1", "ABC123456", "KOWALSKI", "JAN", "1980-01-01");
            k.SetUbezpieczeni(1, "U2", "2024-01-01", "90020298765", "", "1", "ABC654321", "NOWAK", "ANNA", "1990-02-02");
            k.InitKomplety(1);
            k.SetKomplety(0, "K1", "2024-05", "2024-06-01");
            Assert.Equal(0, k.SprawdzAktualnoscDanych("P", "A1", "1", Srodowisko.NIP, "", "", "", "", "", 0, "", "", "2024-05-01 00:00:00", 1));
            Assert.Equal(1, k.SprawdzAktualnoscDanych("P", "A1", "1", Srodowisko.NIP, "", "", "", "", "", 0, "", "", "2024-06-01 12:00:00", 1));
            Assert.Equal(3, k.SprawdzAktualnoscDanych("P", "A1", "1", "9999999999", "", "", "", "", "", 0, "", "", "2024-06-01", 1));
        }

        [Fact]
        public void DajFormularzDostepu_gives_the_verified_form_its_value_and_rules()
        {
            var k = s.Klient();
            Assert.Equal(0, Srodowisko.Formularz(k));
            // PobierzWartosc, PobierzRegulamin and ZapiszFormularz read the form that the call
            // above fetched into the client.
            Assert.True(k.PobierzWartosc(out string opis, out string wskazanie));
            Assert.Equal("DRA 05.2024: kwota do zapłaty", wskazanie);
            Assert.False(string.IsNullOrEmpty(opis));
            Assert.True(k.PobierzRegulamin(out string regulamin));
            Assert.Contains("§ 1. Dostęp do danych\r\n", regulamin);
            Assert.Contains("2. Oświadczenie zawiera", regulamin);
            string plik = Folder() + ".xml";
            Assert.True(k.ZapiszFormularz(plik));
            Assert.Contains(Srodowisko.NIP, File.ReadAllText(plik));

            Assert.Equal(3, Srodowisko.Formularz(k, "9999999999"));
            Assert.Equal("Płatnik nie uczestniczy w uszczelce.", k.OstatniKomunikatBladu());
        }

        [Fact]
        public void DajFormularzDostepu_refuses_a_form_with_a_bad_signature()
        {
            using (var zmieniony = new PUBWEBZmieniony(s))
            {
                zmieniony.Start();
                var k = s.Klient(Srodowisko.Adresy(zmieniony.Host, 1));
                Assert.Equal(-1, Srodowisko.Formularz(k));
                Assert.StartsWith("Błąd weryfikacji sygnatury podpisu w formularzu dostępu.", k.OstatniKomunikatBladu());
            }
        }

        [Fact]
        public void PodpiszFormularz_signs_the_return_statement_with_a_certificate_from_MY()
        {
            var k = s.Klient();
            byte[] osw = s.Oswiadczenie(k);
            // PreserveWhitespace keeps the bytes as they were signed; dropping whitespace would
            // change the digested content and fail CheckSignature.
            var d = new XmlDocument { PreserveWhitespace = true };
            d.Load(new MemoryStream(osw));
            Assert.Equal("DokumentOswiadczenia", d.DocumentElement.LocalName);
            Assert.Equal(Srodowisko.Wartosc, d.GetElementsByTagName("WartoscUwierzytelnienia")[0].InnerText);
            var sx = new SignedXml(d);
            // The signature is the root's last child. Passing true to CheckSignature checks only
            // the signature value against the payer's certificate, without validating the
            // certificate's chain.
            sx.LoadXml((XmlElement)d.DocumentElement.LastChild);
            Assert.True(sx.CheckSignature(s.Platnik.Cert2, true));

            var c = s.Platnik.Cert2;
            byte[] o2 = null;
            // The certificate is looked up by its issuer's simple name (GetNameInfo with true) and
            // its serial number, so a different issuer name finds nothing.
            Assert.True(k.PodpiszFormularz(c.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, true), c.SerialNumber, ref o2), k.OstatniKomunikatBladu());
            Assert.False(k.PodpiszFormularzCicho("Obcy wystawca", c.SerialNumber, "1234", ref o2));
            Assert.Equal("Nie znaleziono certyfikatu użytkownika w magazynie certyfikatów osobistych.", k.OstatniKomunikatBladu());
        }

        [Fact]
        public void DajMetrykeDanych_gets_the_verified_metryka_and_passes_on_the_server_codes()
        {
            var k = s.Klient();
            byte[] m = s.Metryka(k);
            Assert.True(Encoding.UTF8.GetString(m).Split(new[] { "<CzescPrzesylki>" }, StringSplitOptions.None).Length > 2);

            byte[] zla = s.Oswiadczenie(s.Klient(), "1.00");
            // A statement signed with the value 1.00 returns -1. The same statement with that
            // value replaced after signing returns 0 and reports a bad statement instead.
            Assert.Equal(-1, k.DajMetrykeDanych("P", "A1", "1", zla, "", ref m));
            Assert.Equal("Podano błędną wartość uwierzytelniającą.", k.OstatniKomunikatBladu());

            byte[] zmienione = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(zla).Replace(">1.00<", ">" + Srodowisko.Wartosc + "<"));
            Assert.Equal(0, k.DajMetrykeDanych("P", "A1", "1", zmienione, "", ref m));
            Assert.Equal("Błędne oświadczenie.", k.OstatniKomunikatBladu());
        }

        [Fact]
        public void RozpocznijPobieranie_joins_the_packages_and_unpacks_them_into_the_folder_also_after_a_failed_download()
        {
            var k = s.Klient();
            string folder = Folder();
            byte[] m = s.Metryka(k);
            // A metryka whose digest text is altered makes the first download fail; the same
            // client then downloads the real metryka into its own folder.
            Assert.False(Srodowisko.Pobierz(k, Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(m).Replace("<Skrot>", "<Skrot>x")), Folder(), out _, out _));
            Assert.True(Srodowisko.Pobierz(k, m, folder, out string plik, out string kom), kom);
            // The unpacked file equals the fixture's source data for the NIP, the subfolder
            // survives unpacking, no zip file remains, and progress ends at 100.
            Assert.Equal(File.ReadAllBytes(Path.Combine(s.Dane, "dane", Srodowisko.NIP, "dane.bin")), File.ReadAllBytes(Path.Combine(folder, "dane.bin")));
            Assert.Equal("w podfolderze", File.ReadAllText(Path.Combine(folder, "zalaczniki", "opis.txt")));
            Assert.Empty(Directory.GetFiles(folder, "*.zip"));
            k.DajPostep(out string id, out int postep);
            Assert.Equal(100, postep);
        }

        [Fact]
        public void A_package_with_a_wrong_hash_fails_and_PrzerwijPobieranie_stops_the_download()
        {
            using (var zla = new PUBWEBZlaPaczka(s))
            {
                zla.Start();
                string adresy = Srodowisko.Adresy(zla.Host, 1);
                var k = s.Klient(adresy);
                Assert.False(Srodowisko.Pobierz(k, s.Metryka(k, adresy), Folder(), out _, out string kom));
                Assert.Contains("Skrót paczki jest niezgodny z zapisanym w metryce.", kom);
            }
            using (var wolny = new PUBWEBWolny(s))
            {
                wolny.Start();
                string adresy = Srodowisko.Adresy(wolny.Host, 1);
                var k = s.Klient(adresy);
                string folder = Folder();
                // PrzerwijPobieranie is passed to Pobierz as a callback. The download returns
                // false, the message mentions stopping, and the target folder stays empty.
                Assert.False(Srodowisko.Pobierz(k, s.Metryka(k, adresy), folder, out _, out string kom, k.PrzerwijPobieranie));
                Assert.Contains("przerwane", kom);
                Assert.Empty(Directory.GetFileSystemEntries(folder));
            }
        }

        [Fact]
        public void WeryfikacjaRejPESEL_and_WeryfikacjaKolekcjiPESEL_check_the_register()
        {
            var k = s.Klient();
            Assert.True(k.WeryfikacjaRejPESEL("P", "A1", "1", "80010112345", "Kowalski", "Jan"));
            Assert.False(k.WeryfikacjaRejPESEL("P", "A1", "1", "80010112345", "Nowak", "Jan"));
            k.InitPESEL(3);
            k.SetPESEL(0, "80010112345", "KOWALSKI", "JAN");
            k.SetPESEL(1, "90020298765", "NOWAK", "ANNA");
            k.SetPESEL(2, "11111111111", "X", "Y");
            // The single check passes with mixed-case names and fails on a different surname. For
            // the three-entry collection the call returns 1 and gives statuses 1, 5 and 0 in entry
            // order.
            Assert.Equal(1, k.WeryfikacjaKolekcjiPESEL("P", "A1", "1", out long[] statusy));
            Assert.Equal(new long[] { 1, 5, 0 }, statusy);
        }

        [Fact]
        public void DajStatusDokumentow_gives_the_statuses_of_the_given_documents()
        {
            var k = s.Klient();
            k.InitIdentyfikatory(3);
            k.SetIdentyfikatory(0, "PRZ-1");
            k.SetIdentyfikatory(1, "PRZ-2");
            k.SetIdentyfikatory(2, "PRZ-9");
            byte[] statusy = null;
            // Three identifiers are sent and the call returns 2. The reply is UTF-8 XML that
            // carries Identyfikator and Status attributes.
            Assert.Equal(2, k.DajStatusDokumentow("P", "A1", "1", ref statusy));
            string x = Encoding.UTF8.GetString(statusy);
            Assert.Contains("Identyfikator=\"PRZ-1\" Status=\"PRZYJETY\"", x);
            Assert.Contains("Identyfikator=\"PRZ-2\" Status=\"ODRZUCONY\"", x);
        }
    }
}
