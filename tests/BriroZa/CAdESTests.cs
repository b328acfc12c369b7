/*
 * Tests for CAdES and XAdES signing and verification in the "BriroZa" test collection. Each test
 * sets up a signer with a certificate, an optional digest and an optional time-stamp address,
 * loads a document, signs it and saves the signature. A new object then loads the saved signature
 * and verifies it. Nowy builds either signer type, so one theory covers all four combinations of
 * time-stamp and detached mode.
 */
using System.IO;
using BriroZa;
using Org.BouncyCastle.Cms;
using Xunit;

namespace Security.Tests.BriroZa
{
    [Collection("BriroZa")]
    public class CAdESTests
    {
        readonly Srodowisko s;
        public CAdESTests(Srodowisko s) { this.s = s; }

        /// <summary>
        /// When znacznik is true this returns CAdES_T, and when it is false it returns CAdES_B. The
        /// odlaczony flag goes to the constructor unchanged.
        /// </summary>
        internal static CMSBase Nowy(bool znacznik, bool odlaczony) =>
            znacznik ? (CMSBase)new CAdES_T(odlaczony) : new CAdES_B(odlaczony);

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void CAdES_signs_and_verifies(bool znacznik, bool odlaczony)
        {
            string doc = s.Plik("dok.bin");
            CMSBase c = Nowy(znacznik, odlaczony);
            c.SetSigningCertificate(s.RsaPfx, "1234");
            c.SetMessageDigestAlgorithm(DigestAlorithms.DigestAlgorithm.SHA256);
            c.SetTSPAddress(s.Tsa.Adres);
            c.Load(doc);
            c.Sign();
            string p7s = doc + ".p7s";
            c.Save(p7s);

            CMSBase v = Nowy(znacznik, odlaczony);
            v.Load(p7s);
            Assert.True(v.Verify(doc), v.GetVerificationStatusInfo());
            // The document is changed only in detached mode. Appending "x" changes the bytes the
            // stored signature refers to, so a fresh verifier must reject it.
            if (odlaczony)
            {
                File.AppendAllText(doc, "x");
                v = Nowy(znacznik, odlaczony);
                v.Load(p7s);
                Assert.False(v.Verify(doc));
            }
        }

        [Fact]
        public void A_failed_verification_of_a_detached_signature_leaves_the_document_free()
        {
            string doc = s.Plik("dok.bin");
            var c = new CAdES_B(true);
            c.SetSigningCertificate(s.RsaPfx, "1234");
            c.SetMessageDigestAlgorithm(DigestAlorithms.DigestAlgorithm.SHA256);
            c.SetSigningTime(System.DateTime.UtcNow.AddYears(5)); // after the certificate's end
            c.Load(doc);
            c.Sign();
            c.Save(doc + ".p7s");

            var v = new CAdES_B(true);
            v.Load(doc + ".p7s");
            Assert.False(v.Verify(doc));
            Assert.StartsWith("Upłynął czas ważności certyfikatu", v.GetVerificationStatusInfo());
            // This write passes only if the failed verification left no handle open on the
            // document file.
            File.WriteAllText(doc, "nowa treść");
        }

        [Fact]
        public void Signing_with_no_digest_chosen_uses_SHA256()
        {
            string doc = s.Plik("dok.xml");
            var c = new CAdES_B();
            c.SetSigningCertificate(s.RsaPfx, "1234");
            c.Load(doc);
            c.Sign();
            // Saving to a byte array lets the signer infos be parsed directly from memory, with no
            // file in between.
            c.Save(out byte[] p7s);
            foreach (SignerInformation si in new CmsSignedData(p7s).GetSignerInfos().GetSigners())
                Assert.Equal("2.16.840.1.101.3.4.2.1", si.DigestAlgOid);

            // The XAdES_B part checks the same default for XML signatures by searching the saved
            // file text for the RSA-SHA256 algorithm identifier.
            var x = new XAdES_B();
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.Load(doc);
            x.Sign();
            x.Save(doc + ".xades.xml");
            Assert.Contains("xmldsig-more#rsa-sha256", File.ReadAllText(doc + ".xades.xml"));
        }

        [Fact]
        public void Verify_reads_the_signature_loaded_last()
        {
            string doc = s.Plik("dok.bin");
            var c = new CAdES_B();
            c.SetSigningCertificate(s.RsaPfx, "1234");
            c.Load(doc);
            c.Sign();
            c.Save(out byte[] p7s);

            var v = new CAdES_B();
            // Verify with no argument checks whatever was loaded last. The plain document fails,
            // the signature bytes from a stream pass, and reloading the document bytes replaces
            // them, so verification fails again.
            v.Load(doc);
            Assert.False(v.Verify());
            v.Load(new MemoryStream(p7s));
            Assert.True(v.Verify(), v.GetVerificationStatusInfo());
            v.Load(File.ReadAllBytes(doc));
            Assert.False(v.Verify());
        }
    }
}
