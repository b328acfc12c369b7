using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NordeRio;
using Org.BouncyCastle.Asn1.X509;
using SerwerTSL;
using Xunit;

namespace Security.Tests.NordeRio
{
    public class NordeRioTests : IClassFixture<Srodowisko>
    {
        /// <summary>
        /// This one fixture instance is shared by every test here. A change to its lists or stores
        /// stays visible to the tests that run after it.
        /// </summary>
        readonly Srodowisko S;
        public NordeRioTests(Srodowisko s) { S = s; }

        [Fact]
        public void UstawParametry_refuses_a_bad_address_and_the_message_is_read_once()
        {
            var t = new NordeRioTSL();
            // The address is not a URL, so setup fails before any download.
            Assert.False(t.UstawParametry("nie jest adresem", 1000, false, null, null, null, null));
            Assert.Equal("Niepoprawny adres europejskiej listy TSL.", t.OstatniKomunikatBladu());
            // The test expects the error message to be cleared once it is read, so a second read
            // returns "".
            Assert.Equal("", t.OstatniKomunikatBladu());
        }

        [Fact]
        public void BlokujWiadomosci_turns_the_exception_into_false_and_skips_later_lookups()
        {
            // Binding to port 0 gets a free port. Stopping the listener leaves nothing on that
            // port, so the download is refused.
            var wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            var t = new NordeRioTSL();
            t.UstawParametry("http://127.0.0.1:" + port + "/EU.xml", 2000, false, null, null, null, TestPki.TempDir());
            // Without blocking, the failure comes out as an exception and not as false.
            Assert.ThrowsAny<Exception>(() => t.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
            try
            {
                // The finally block turns blocking off again, because the test expects the blocked
                // state to reach other NordeRioTSL instances as well.
                t.BlokujWiadomosci(true);
                Assert.False(t.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
                Assert.StartsWith("Wystąpił błąd w czasie pobierania listy TSL.", t.OstatniKomunikatBladu());
                // after the first failure even a good address is skipped until blocking is off
                var dobry = S.Tsl();
                // dobry is a separate instance with a working address. It still returns false,
                // which shows that the skip is not tied to the instance t.
                Assert.False(dobry.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
                t.BlokujWiadomosci(false);
                Assert.True(dobry.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
            }
            finally { t.BlokujWiadomosci(false); }
        }

        [Fact]
        public void ZnajdzLancuchCicho_finds_the_chain_registers_CAs_and_CRLs()
        {
            var t = S.Tsl();
            Assert.True(t.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
            // The test expects a chain of three, with the end certificate at index 0 and the
            // national root at index 2.
            Assert.Equal(3, t.PobierzLiczbęCertyfikatow());
            Assert.Equal(S.Jan.Der, t.PobierzCertyfikat(0));
            Assert.Equal(S.W.Root.Der, t.PobierzCertyfikat(2));
            Assert.Contains(S.W.AdresOCSP, t.OCSP.Values);
            // X509Store("CA") opens the store by name. The test expects the CA found on the list
            // to have been added to it, and its CRL to be findable through that store.
            var ca = new X509Store("CA");
            ca.Open(OpenFlags.ReadOnly);
            Assert.NotEmpty(ca.Certificates.Find(X509FindType.FindByThumbprint, new X509Certificate2(S.W.CA.Der).Thumbprint, false));
            Assert.NotNull(NordeRioX509.FindCRLInStore(S.Jan.Cert, "CA"));
        }

        [Fact]
        public void ZnajdzLancuchCicho_fails_for_an_issuer_on_no_list()
        {
            // Both the issuer and the end certificate are made on the spot, so no published list
            // names this issuer.
            var obcy = Wystawca.Wydaj("CN=Spoza listy, C=PL", Wystawca.Wydaj("CN=Nieznane CA, C=PL", null, true, null), false, null);
            var t = S.Tsl();
            Assert.False(t.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(obcy.Der));
            Assert.Equal("Nie znaleziono kompletnej ścieżki certyfikatu na narodowej liście TSL.", t.OstatniKomunikatBladu());
        }

        [Fact]
        public void A_national_list_with_a_broken_signature_is_refused()
        {
            string plik = Path.Combine(S.W.Folder, "PL-TSL.xml");
            string oryginal = File.ReadAllText(plik);
            // Editing text inside the signed national list invalidates its signature. The original
            // is written back in finally because the folder belongs to the shared fixture.
            File.WriteAllText(plik, oryginal.Replace("Svcstatus/granted", "Svcstatus/accredited"));
            try
            {
                var t = S.Tsl();
                Assert.False(t.ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
                Assert.Equal("Błąd walidacji podpisu.", t.OstatniKomunikatBladu());
            }
            finally { File.WriteAllText(plik, oryginal); }
        }

        [Fact]
        public void A_stored_list_past_NextUpdate_is_downloaded_again()
        {
            string folder = TestPki.TempDir();
            // A stale copy is saved under the name PL.xml, and then the served lists are rewritten
            // with a date 30 days ahead. The test expects DownloadTSLChain to replace the stored
            // file with the served one.
            S.W.ZapiszListy(DateTime.UtcNow.AddDays(-1));
            File.Copy(Path.Combine(S.W.Folder, "PL-TSL.xml"), Path.Combine(folder, "PL.xml"));
            S.W.ZapiszListy(DateTime.UtcNow.AddDays(30));
            TSL.GetInfoStatus = null; TSL.GetInfoProgress = null; TSL.GetInfoTimer = null;   // called directly, not through a dialog
            Assert.True(TSL.DownloadTSLChain(folder, null, "PL", out string err, S.W.AdresLOTL, null, null, null, 10000, true, null));
            Assert.Equal(File.ReadAllText(Path.Combine(S.W.Folder, "PL-TSL.xml")), File.ReadAllText(Path.Combine(folder, "PL.xml")));
        }

        [Fact]
        public void ZnajdzLancuch_through_the_TSLBuilder_dialog_then_silently_in_the_same_process()
        {
            // WOknie clicks the dialog's Zamknij button, so this call returns without a user.
            var k = S.W.WydajKoncowy("Okno", true);
            var t = S.Tsl();
            Assert.True(Srodowisko.WOknie(() => t.ZnajdzLancuchDlaCertyfikatuNaTSL(k.Der)), t.OstatniKomunikatBladu());
            Assert.Equal(3, t.PobierzLiczbęCertyfikatow());
            // the host's next call may come on another thread; the closed dialog's callbacks must not be called
            bool bCicho = false;
            // The thread is a background thread, so a call that hangs cannot keep the test process
            // alive. Join waits at most 60 seconds.
            var w = new Thread(() => bCicho = S.Tsl().ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.W.WydajKoncowy("Cicho", true).Der)) { IsBackground = true };
            w.Start();
            Assert.True(w.Join(60000) && bCicho);
        }

        [Fact]
        public void AktualizujTSL_saves_the_lists_and_the_filter_limits_them()
        {
            string wszystkie = TestPki.TempDir(), filtr = TestPki.TempDir();
            Assert.True(Srodowisko.WOknie(() => S.Tsl(wszystkie).AktualizujTSL()));
            // Filtered by "DE", only EU.xml is expected to be saved. Without a filter, PL.xml is
            // saved too.
            Assert.True(Srodowisko.WOknie(() => S.Tsl(filtr).AktualizujTSL("DE")));
            Assert.Equal(new[] { "EU.xml", "PL.xml" }, Directory.GetFiles(wszystkie).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "EU.xml" }, Directory.GetFiles(filtr).Select(Path.GetFileName));
        }

        [Fact]
        public void KwalifikacjaCertyfikatu_gives_qualified_and_CA_flags()
        {
            // The new instance gets no UstawParametry, so the flags are expected from the
            // certificate itself.
            var t = new NordeRioTSL();
            Assert.True(t.KwalifikacjaCertyfikatu(S.Jan.Der, out bool kw, out bool ca));
            Assert.True(kw);
            Assert.False(ca);
            Assert.True(t.KwalifikacjaCertyfikatu(S.W.CA.Der, out kw, out ca));
            Assert.False(kw);
            Assert.True(ca);
        }

        [Fact]
        public void IsQualified_by_policy_and_not_without_QC_marks()
        {
            // The test expects the policy alone to make the certificate count as qualified.
            var polityka = Wystawca.Wydaj("CN=Polityka, C=PL", S.W.CA, false, null, g => g.AddExtension(X509Extensions.CertificatePolicies, false,
                new CertificatePolicies(new PolicyInformation(new Org.BouncyCastle.Asn1.DerObjectIdentifier("0.4.0.194112.1.2")))));
            Assert.True(NordeRioX509.IsQualified(new X509Certificate2(polityka.Der), out bool kw, out _));
            Assert.True(kw);
            // The certificate issued with the false flag is expected to be read without error but
            // not marked qualified.
            Assert.True(NordeRioX509.IsQualified(new X509Certificate2(S.W.WydajKoncowy("Zwykly", false).Der), out kw, out _));
            Assert.False(kw);
        }

        [Fact]
        public void WeryfikujCertyfikat_saves_the_CRLs_to_the_folder_and_verifies()
        {
            string crl = TestPki.TempDir();
            var t = S.Tsl();
            t.UstawFolderCRL(crl);
            Assert.True(t.WeryfikujCertyfikat(S.Jan.Der), t.OstatniKomunikatBladu());
            // The test expects exactly two .crl files in the chosen folder after verification.
            Assert.Equal(2, Directory.GetFiles(crl, "*.crl").Length);
        }

        [Fact]
        public void NordeRioX509_with_CRL_refuses_a_revoked_certificate()
        {
            // This chain lookup comes first so that the CRLs it registers are in the store when
            // NordeRioX509 checks with IncludeCRL.
            Assert.True(S.Tsl().ZnajdzLancuchDlaCertyfikatuNaTSLCicho(S.Jan.Der));
            var x = new NordeRioX509(S.Jan.Der) { IncludeCRL = true };
            Assert.True(x.VerifyCertificate(), x.GetErrorMessage());
            Assert.False(new NordeRioX509(S.Odwolany.Der) { IncludeCRL = true }.VerifyCertificate());
        }

        [Fact]
        public void CRLs_registered_by_the_tsl_command_are_found_by_NordeRioX509_in_the_next_process()
        {
            using (var s = new Srodowisko())   // a new PKI: this process has added none of its CRLs
            {
                string d = TestPki.TempDir(), jan = Path.Combine(d, "jan.cer");
                File.WriteAllBytes(jan, s.Jan.Der);
                // The child runs Example.exe with the tsl command, the EU list address, the
                // certificate file, a TSL folder and a CRL folder. It must exit with 0 within 120
                // seconds.
                var psi = new ProcessStartInfo("mono", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe"),
                    "tsl", s.W.AdresLOTL, jan, Path.Combine(d, "tsl"), Path.Combine(d, "crl"))) { UseShellExecute = false };
                using (var p = Process.Start(psi)) { Assert.True(p.WaitForExit(120000)); Assert.Equal(0, p.ExitCode); }
                // This process has loaded none of the new PKI's CRLs itself, so this check depends
                // on what the child registered.
                var x = new NordeRioX509(s.Jan.Der) { IncludeCRL = true };
                Assert.True(x.VerifyCertificate(), x.GetErrorMessage());
                Assert.False(new NordeRioX509(s.Odwolany.Der) { IncludeCRL = true }.VerifyCertificate());
            }
        }

        [Fact]
        public void NordeRioX509_with_OCSP_and_the_responders_answers()
        {
            Assert.True(new NordeRioX509(S.Jan.Der) { IncludeCRL = false, IncludeOCSP = true }.VerifyCertificate());
            // Query takes the issuing CA's certificate. It is expected to return OK for the
            // exchange itself, while Status reports the certificate as revoked.
            var ocsp = new OCSP(S.Odwolany.Cert, true);
            Assert.Equal(OCSP.OCSStatus.OK, ocsp.Query(S.W.CA.Cert));
            Assert.Equal(OCSP.CertificateStatus.Revoked, ocsp.Status);
            Assert.Equal(new[] { S.W.AdresOCSP }, ocsp.OCSP_Urls);
        }

        [Fact]
        public void NordeRioX509_with_OCSP_alone_refuses_a_revoked_certificate_with_no_CRL_in_the_store()
        {
            using (var s = new Srodowisko())   // a new PKI: no CRL of its CA is in the store
            {
                // The CA certificate is added by hand because no chain lookup has run for this
                // PKI. The Dispose of s removes it again.
                Srodowisko.Magazyn(new X509Store("CA"), s.W.CA, true);
                Assert.True(new NordeRioX509(s.Jan.Der) { IncludeCRL = false, IncludeOCSP = true }.VerifyCertificate());
                Assert.False(new NordeRioX509(s.Odwolany.Der) { IncludeCRL = false, IncludeOCSP = true }.VerifyCertificate());
            }
        }
    }
}
