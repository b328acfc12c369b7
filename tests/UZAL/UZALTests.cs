/*
 * Exercises the UZAL module in process, with every test building its module through Modul over one
 * shared temp folder. That folder is seeded once from the uzal.init.xml in the test output. The
 * tests cover the USZCZELKA algorithm entry, SHA-256 digests of bytes and of a file, and a XAdES
 * sign-and-verify round trip including a tampered copy. They also cover chain validation against
 * the current user's Root store at a chosen date, and silent signing with a MY-store certificate
 * whose key sits in a Mono key container. Tests that change a certificate store or key container
 * undo the change in finally.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

namespace Security.Tests.UZAL
{
    using SYVAFEN.UZAL;

    /// SYVAFEN.UZAL called the way 004 NUpdater and 005 NUSZKlient call it, with the shipped uzal.init.xml.
    public class UZALTests
    {
        /// <summary>
        /// Static, so all tests share this folder and its uzal.xml; it is never deleted here.
        /// </summary>
        static readonly string Katalog = TestPki.TempDir();

        /// The shipped default, seeded as uzal.xml the way P2Start does, and asked for as UZAL.xml like UpdateA1.
        static SYVAFEN.UZAL.UZAL Modul()
        {
            string init = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uzal.init.xml");
            string uzal = Path.Combine(Katalog, "uzal.xml");
            // The file is copied only when missing, so the first call seeds it and later calls
            // reuse it.
            if (!File.Exists(uzal)) File.Copy(init, uzal);
            // This path differs from the seeded file only in letter case; the first test checks
            // that the module still lists USZCZELKA.
            return new SYVAFEN.UZAL.UZAL(Path.Combine(Katalog, "UZAL.xml"));
        }

        static AlgorytmProgramu Uszczelka(SYVAFEN.UZAL.UZAL u)
        {
            // Returns the first entry whose NazwaSystemu matches USZCZELKA in any case, or null
            // when there is none.
            foreach (AlgorytmProgramu a in u.ListaParametrowLokalnych.ListaAlgorytmowProgramu)
                if (a.NazwaSystemu.ToUpper() == "USZCZELKA") return a;
            return null;
        }

        [Fact]
        public void Config_under_the_other_spelling_lists_USZCZELKA()
        {
            var a = Uszczelka(Modul());
            Assert.NotNull(a);
            Assert.Equal(FormatPodpisu.XadES_Enveloped, a.FormatPodpis);
            Assert.Equal(FormatPodpisu.XADES_T, a.FormatWeryfikacja);
        }

        [Fact]
        public void Digest_of_bytes_and_of_file_is_Base64_SHA256()
        {
            byte[] dane = Encoding.UTF8.GetBytes("<PUB_METRYKA>dane</PUB_METRYKA>");
            string plik = Path.Combine(Katalog, "dane.bin");
            File.WriteAllBytes(plik, dane);
            // The expected value is computed independently with .NET SHA-256 and Base64; the byte
            // overload and the file overload must both match it.
            string oczekiwany = Convert.ToBase64String(SHA256.Create().ComputeHash(dane));

            var u = Modul();
            u.UZAL_DajSkrot(AlgorytmSkrotu.SHA256, dane, out string s1);
            u.UZAL_DajSkrot(AlgorytmSkrotu.SHA256, plik, out string s2);
            Assert.Equal(oczekiwany, s1);
            Assert.Equal(oczekiwany, s2);
        }

        [Fact]
        public void Signed_metryka_verifies_with_its_certificate_and_a_changed_one_does_not()
        {
            // The GUID keeps the subject unique across tests and runs.
            var podpisujacy = TestPki.Issue("CN=UZAL Serwer " + Guid.NewGuid().ToString("N"));
            var u = Modul();
            var ps = new ParametryPodpisu { Algorytm = AlgorytmKryptograficzny.RSA, Skrot = AlgorytmSkrotu.SHA256,
                Format = FormatPodpisu.XADES_BES, RodzajPodpisu = TypPodpisu.Wewnetrzny,
                CertyfikatDoPodpisu = new Certyfikat(new X509Certificate2(podpisujacy.SavePfx(Path.Combine(Katalog, "serwer.p12"), "1234"), "1234")) };
            // wy is passed by ref, and the signed document is read back from its BuforDanych.
            var wy = new EDokument { TrybWymianyDanych = TrybObslugi.ModulUzLokalny };
            Wynik w = u.UZAL_PodpiszDokument(ps, new EDokument(Encoding.UTF8.GetBytes("<PUB_METRYKA><PLIK>a.dll</PLIK></PUB_METRYKA>")), ref wy);
            Assert.True(w.Poprawny, w.Przyczyna);

            var r = u.UZAL_WeryfikujPodpis(new EDokument(wy.BuforDanych), Uszczelka(u).FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
            Assert.True(r.OgolnyWynikWeryfikacji.Poprawny, r.OgolnyWynikWeryfikacji.Przyczyna);
            Assert.Equal(podpisujacy.Cert2.Thumbprint, r.CertyfikatPodpisu.Cert.Thumbprint);
            // Both the thumbprint and the expiry that the module reports must match the issued
            // certificate.
            Assert.Equal(podpisujacy.Cert2.NotAfter, r.CertyfikatPodpisu.Wazny_Do);

            // the caller's own XmlDocument is verified and left as it was
            var d = new XmlDocument { PreserveWhitespace = true };
            d.Load(new MemoryStream(wy.BuforDanych));
            string przed = d.OuterXml;
            r = u.UZAL_WeryfikujPodpis(new EDokument(d), Uszczelka(u).FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
            Assert.True(r.OgolnyWynikWeryfikacji.Poprawny, r.OgolnyWynikWeryfikacji.Przyczyna);
            Assert.Equal(przed, d.OuterXml);

            // Changing text inside the signed content must make verification fail with a non-empty
            // reason.
            byte[] zmieniony = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(wy.BuforDanych).Replace("a.dll", "b.dll"));
            r = u.UZAL_WeryfikujPodpis(new EDokument(zmieniony), Uszczelka(u).FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
            Assert.False(r.OgolnyWynikWeryfikacji.Poprawny);
            Assert.False(string.IsNullOrEmpty(r.OgolnyWynikWeryfikacji.Przyczyna));
        }

        [Fact]
        public void Certificate_of_a_trusted_chain_passes_expired_only_at_its_time_unknown_issuer_fails()
        {
            string id = Guid.NewGuid().ToString("N");
            // The root dates from five years ago, so it covers both the expired certificate's
            // window (three years ago to one year ago) and the verification date two years back.
            var root = TestPki.Issue("CN=UZAL Root " + id, ca: true, from: DateTime.UtcNow.AddYears(-5));
            var dobry = TestPki.Issue("CN=UZAL Dobry " + id, root);
            var wygasly = TestPki.Issue("CN=UZAL Wygasly " + id, root, from: DateTime.UtcNow.AddYears(-3), to: DateTime.UtcNow.AddYears(-1));
            // Issued by a CA that is never added to any store.
            var obcy = TestPki.Issue("CN=UZAL Obcy " + id, TestPki.Issue("CN=UZAL Nieznany " + id, ca: true));
            var pelna = new PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu.Pelna, false, false);

            var zaufane = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            // The root is added to the process-wide CurrentUser Root store and removed again in
            // finally.
            zaufane.Open(OpenFlags.ReadWrite);
            zaufane.Add(root.Cert2);
            try
            {
                var u = Modul();
                var r = u.UZAL_WeryfikujCertyfikat(new Certyfikat(dobry.Cert2), pelna);
                Assert.True(r.WynikOperacji.Poprawny && r.OgolnyWynikWalidacji.Poprawny, r.OgolnyWynikWalidacji.Przyczyna);

                r = u.UZAL_WeryfikujCertyfikat(new Certyfikat(wygasly.Cert2), pelna);
                // The operation itself succeeds; only the validation result is negative, because
                // the certificate expired a year ago.
                Assert.True(r.WynikOperacji.Poprawny);
                Assert.False(r.OgolnyWynikWalidacji.Poprawny);
                // Two years ago falls inside the expired certificate's window (from minus three to
                // minus one year) and inside the root's, so validation at that time passes.
                u.DataWeryfikacjiCertyfikatu = DateTime.Now.AddYears(-2);
                r = u.UZAL_WeryfikujCertyfikat(new Certyfikat(wygasly.Cert2), pelna);
                Assert.True(r.OgolnyWynikWalidacji.Poprawny, r.OgolnyWynikWalidacji.Przyczyna);

                // A fresh module is used here, so the verification date set above does not carry
                // over.
                r = Modul().UZAL_WeryfikujCertyfikat(new Certyfikat(obcy.Cert2), new PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu.SpdrW, false, false));
                Assert.False(r.OgolnyWynikWalidacji.Poprawny);
            }
            finally
            {
                zaufane.Remove(root.Cert2);
                zaufane.Close();
            }
        }

        [Fact]
        public void Form_signed_silently_with_a_MY_store_certificate_verifies()
        {
            var klucz = TestPki.Issue("CN=UZAL Uzytkownik " + Guid.NewGuid().ToString("N"));
            // Mono's MY store finds a certificate's key in the key container named by the hex SHA-256 of its tbsCertificate
            var kontener = new RSACryptoServiceProvider(new CspParameters { KeyContainerName =
                BitConverter.ToString(SHA256.Create().ComputeHash(klucz.Cert.GetTbsCertificate())).Replace("-", "") });
            // The private key is imported into the container named above, and persisting it lets
            // the MY store find it later.
            kontener.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)klucz.Keys.Private));
            kontener.PersistKeyInCsp = true;
            var my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.ReadWrite);
            my.Add(klucz.Cert2);
            try
            {
                // as 005 PodpiszFormularzCicho: the certificate is looked up in MY (Mono's folder My), the PIN given for the silent mode
                var x509 = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                x509.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2 sigcert = null;
                // Only certificates valid now are searched; among them, the last one with this
                // thumbprint is kept.
                foreach (X509Certificate2 c in x509.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false))
                    if (c.Thumbprint == klucz.Cert2.Thumbprint) sigcert = c;
                Assert.NotNull(sigcert);

                var u = Modul();
                var a = Uszczelka(u);
                var formularz = new XmlDocument { PreserveWhitespace = true };
                formularz.LoadXml("<Formularz><Pole>wartosc</Pole></Formularz>");
                var ps = new ParametryPodpisu { Algorytm = a.AlgorytmKryptograficznyPodpis, CertyfikatDoPodpisu = new Certyfikat(sigcert),
                    Format = a.FormatPodpis, Skrot = a.AlgorytmSkrotuPodpis, TrybCichy = true, PIN = new System.Security.SecureString(),
                    RodzajPodpisu = TypPodpisu.Wewnetrzny };
                // SecureString is filled one character at a time.
                foreach (char c in "1234") ps.PIN.AppendChar(c);
                var feOut = new EDokument { TrybWymianyDanych = TrybObslugi.ModulUzLokalny };
                Wynik w = u.UZAL_PodpiszDokument(ps, new EDokument(formularz), ref feOut);
                Assert.True(w.Poprawny, w.Przyczyna);
                // The caller's form stays untouched; the signed result goes only into feOut.
                Assert.Equal("<Formularz><Pole>wartosc</Pole></Formularz>", formularz.OuterXml);

                var r = u.UZAL_WeryfikujPodpis(new EDokument(feOut.BuforDanych), a.FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
                Assert.True(r.OgolnyWynikWeryfikacji.Poprawny, r.OgolnyWynikWeryfikacji.Przyczyna);
                Assert.Equal(sigcert.Thumbprint, r.CertyfikatPodpisu.Cert.Thumbprint);
            }
            finally
            {
                my.Remove(klucz.Cert2);
                my.Close();
                // Turning persistence off before Clear releases the container's key, so it does
                // not outlast the test.
                kontener.PersistKeyInCsp = false;
                kontener.Clear();
            }
        }
    }
}
