/*
 * Tests signing with keys reached through KeyAccess. Each test instance points KeyAccess at the
 * SoftHSM module in PKCS#11 mode, and Dispose puts KeyAccess's static state back, because those
 * static fields outlive the instance. The XAdES and CAdES helpers sign a new temporary file with
 * whatever key source the caller's lambda sets, and CAdES also verifies what it signed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BriroZa;
using Xunit;

namespace Security.Tests.BriroZa
{
    [Collection("BriroZa")]
    public class KluczeTests : IDisposable
    {
        readonly Srodowisko s;
        readonly Karta karta;
        public KluczeTests(Srodowisko s)
        {
            this.s = s;
            // Reading Karta builds the shared token on its first use, with the RSA key under
            // CKA_ID 01 and the EC key under 02.
            karta = s.Karta;
            KeyAccess.sPkcs11LibPath = Karta.Modul;
            KeyAccess.ModeRSA = KeyAccess.KeyAccessMode.PKCS11;
            KeyAccess.ModeECDSA = KeyAccess.KeyAccessMode.PKCS11;
        }
        public void Dispose() { Srodowisko.Domyslne(); }

        static readonly DigestAlorithms.DigestAlgorithm Sha256 = DigestAlorithms.DigestAlgorithm.SHA256;

        static System.Security.SecureString Pin(string pin)
        {
            var p = new System.Security.SecureString();
            foreach (char c in pin) p.AppendChar(c);
            return p;
        }

        /// <summary>
        /// The key source is set through klucz before SetAlgorithms and Load. The method returns
        /// the path of the saved signature, which XAdESTests.Weryfikuj takes.
        /// </summary>
        string XAdES(Action<XAdES_B> klucz, CryptAlgorithm alg)
        {
            string doc = s.Plik("dok.xml");
            var x = new XAdES_B();
            klucz(x);
            x.SetAlgorithms(Sha256, alg);
            x.Load(doc);
            x.Sign();
            x.Save(doc + ".xades.xml");
            return doc + ".xades.xml";
        }

        bool CAdES(Action<CAdES_B> klucz)
        {
            string doc = s.Plik("dok.bin");
            var c = new CAdES_B(true);
            klucz(c);
            c.SetSignatureAlgorithm(CryptAlgorithm.ECDSA);
            c.SetMessageDigestAlgorithm(Sha256);
            c.Load(doc);
            c.Sign();
            // File.Open with ReadWrite and no sharing throws if the document is still held open by
            // a handle that does not allow this.
            File.Open(doc, FileMode.Open, FileAccess.ReadWrite).Close(); // the host may write its file again
            c.Save(doc + ".p7s");
            var v = new CAdES_B(true);
            v.Load(doc + ".p7s");
            return v.Verify(doc);
        }

        [Fact]
        public void ECDSA_key_from_PKCS12_signs_XAdES_and_CAdES()
        {
            // Only this test switches ECDSA to PKCS#12, taking the EC pfx that the shared fixture
            // saved with password 1234.
            KeyAccess.ModeECDSA = KeyAccess.KeyAccessMode.PKCS12;
            Assert.True(XAdESTests.Weryfikuj(new XAdES_B(), XAdES(x => x.SetP12Key(s.EcPfx, "1234"), CryptAlgorithm.ECDSA)));
            Assert.True(CAdES(c => c.SetP12Key(s.EcPfx, "1234")));
        }

        [Fact]
        public void A_wrong_PIN_is_reported_and_the_PIN_dialog_asks_again()
        {
            KeyAccess.sPIN = Pin("9999");
            // The token's user PIN is 1234, so signing with 9999 ends in an exception carrying the
            // wrong-PIN text.
            var e = Assert.ThrowsAny<Exception>(() => XAdES(x => x.SetSigningCertificate(s.Rsa.Cert2), CryptAlgorithm.RSA));
            Assert.Equal("Podany kod PIN jest błędny.", e.Message);
            string podpis = null;
            // This second attempt is expected to open the PIN form. The step types the right PIN,
            // presses the accept button and returns true, so that tick looks at no other form.
            Karta.ZOknami(() => podpis = XAdES(x => x.SetSigningCertificate(s.Rsa.Cert2), CryptAlgorithm.RSA), f =>
            {
                if (!(f is PIN p)) return false;
                p.txPIN.Text = "1234";
                p.AcceptButton.PerformClick();
                return true;
            });
            Assert.True(XAdESTests.Weryfikuj(new XAdES_B(), podpis));
        }

        [Fact]
        public void ECDSA_key_on_the_token_signs_XAdES_and_CAdES_with_the_PIN_from_sPIN()
        {
            // No ZOknami timer runs here, so nothing would answer a dialog; the PIN preset in sPIN
            // has to be enough for the token's EC key.
            KeyAccess.sPIN = Pin("1234");
            Assert.True(XAdESTests.Weryfikuj(new XAdES_B(), XAdES(x => x.SetSigningCertificate(s.Ec.Cert2), CryptAlgorithm.ECDSA)));
            Assert.True(CAdES(c => c.SetSigningCertificate(s.Ec.Cert2)));
        }

        [Fact]
        public void FrmSlots_signs_once_the_card_with_the_certificate_is_inserted()
        {
            // The card's public-key objects (SoftHSM lists objects in no fixed order) must not hide the certificate.
            TestKey k = TestPki.Issue("CN=Karta EC", s.Ca, keys: TestPki.Ec());
            KeyAccess.sPIN = Pin("1234");
            bool wlozona = false, klik = false, ok = false, blad = false;
            // The stopwatch is restarted when the key is written, so the 5 s limit counts from the
            // insertion and not from the start of the test.
            var czas = Stopwatch.StartNew();
            Karta.ZOknami(() => ok = CAdES(c => c.SetSigningCertificate(k.Cert2)), f =>
            {
                // a good signature shows no message box
                if (f.GetType().Name == "MessageBoxForm") { blad = true; f.Close(); return true; }
                if (!(f is FrmSlots)) return false;
                var podpisz = (Button)f.Controls["button1"];
                // The first FrmSlots tick writes the new key under CKA_ID 03 with twelve
                // public-key objects, so the dialog opens while the card still lacks the
                // certificate.
                if (!wlozona) { karta.Wloz(k, "03", 12); wlozona = true; czas.Restart(); }
                // the dialog looks at the slots again every 2 s
                else if (podpisz.Enabled && !klik) { klik = true; f.BeginInvoke(new Action(podpisz.PerformClick)); }
                else if (!klik && czas.Elapsed.TotalSeconds > 5) ((Button)f.Controls["button3"]).PerformClick();
                return true;
            });
            Assert.True(wlozona);
            Assert.True(ok);
            Assert.False(blad);
        }
    }
}
