/*
 * Tests signing split into two steps. The library gives the bytes to sign, Urzadzenie signs them
 * with BouncyCastle as an outside device would, and the library builds the finished XAdES or CAdES
 * signature from that raw value. The theory runs this through IPodpisKrokowy for both formats and
 * both key types, and the fact drives XAdES_B.SignExternal through its callbacks.
 */
using System;
using System.IO;
using BriroZa;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Xunit;

namespace Security.Tests.BriroZa
{
    [Collection("BriroZa")]
    public class PodpisKrokowyTests
    {
        readonly Srodowisko s;
        public PodpisKrokowyTests(Srodowisko s) { this.s = s; }

        static readonly DigestAlorithms.DigestAlgorithm Sha256 = DigestAlorithms.DigestAlgorithm.SHA256;

        /// The outside device: signs a digest; RSA as PKCS#1 v1.5, ECDSA as DER, picked with a short r
        /// (one signature in about 256 has one).
        internal static byte[] Urzadzenie(TestKey k, byte[] skrot)
        {
            bool ec = k.Keys.Private is Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters;
            // RSA input goes through Utils.CreatePKCS1Pad before it reaches the raw NONEwithRSA
            // signer. ECDSA signs the digest as it is.
            byte[] dane = ec ? skrot : Utils.CreatePKCS1Pad(skrot, Sha256);
            // An RSA signature returns on the first pass. ECDSA signatures differ on every pass,
            // so a new signer is made each time until r has at most 248 bits; for example, a
            // 256-bit-sized r qualifies only when its top eight bits are zero.
            while (true)
            {
                var sg = SignerUtilities.GetSigner(ec ? "NONEwithECDSA" : "NONEwithRSA");
                sg.Init(true, k.Keys.Private);
                sg.BlockUpdate(dane, 0, dane.Length);
                byte[] sig = sg.GenerateSignature();
                if (!ec) return sig;
                var rs = (Asn1Sequence)Asn1Object.FromByteArray(sig);
                if (((DerInteger)rs[0]).Value.BitLength <= 248) return sig;
            }
        }

        [Theory]
        [InlineData(true, CryptAlgorithm.RSA)]
        [InlineData(true, CryptAlgorithm.ECDSA)]
        [InlineData(false, CryptAlgorithm.RSA)]
        [InlineData(false, CryptAlgorithm.ECDSA)]
        public void Two_step_signing_with_an_outside_device_verifies(bool xades, CryptAlgorithm alg)
        {
            TestKey k = alg == CryptAlgorithm.RSA ? s.Rsa : s.Ec;
            string doc = s.Plik("dok.bin");
            IPodpisKrokowy p = xades ? (IPodpisKrokowy)new XAdES_B(true) : new CAdES_B(true);
            p.Certyfikat = k.Cert.GetEncoded();
            p.AlgorytmSkrotu = Sha256;
            p.AlgorytmSzyfru = alg;
            p.PlikNazwa = Path.GetFileName(doc);
            // DaneDoZaszyfrowania takes the document's SHA-256 digest and gives the bytes to sign.
            // Podpis takes the device's raw signature and gives the bytes of the finished
            // signature file.
            byte[] dane = p.DaneDoZaszyfrowania(DigestAlorithms.ComputeHash(Sha256, File.ReadAllBytes(doc)));
            string wynik = doc + (xades ? ".xades.xml" : ".p7s");
            File.WriteAllBytes(wynik, p.Podpis(Urzadzenie(k, dane)));

            if (xades)
                Assert.True(XAdESTests.Weryfikuj(new XAdES_B(), wynik));
            else
            {
                var v = new CAdES_B(true);
                v.Load(wynik);
                Assert.True(v.Verify(doc), v.GetVerificationStatusInfo());
            }
        }

        [Fact]
        public void SignExternal_builds_a_signature_from_the_callers_functions()
        {
            string doc = s.Plik("dok.xml");
            string wynik = null;
            var x = new XAdES_B(true);
            x.SetAlgorithms(Sha256, CryptAlgorithm.RSA);
            x.ExternalCertificate = () => s.Rsa.Cert.GetEncoded();
            x.ExternalFileName = () => doc;
            x.ExternalHash = a => DigestAlorithms.ComputeHash(a, File.ReadAllBytes(doc));
            // The signature value goes back Base64-encoded, and the digest passed in takes the
            // same RSA path as in the theory.
            x.ExternalSignatureValue = (a, skrot) => Convert.ToBase64String(Urzadzenie(s.Rsa, skrot));
            x.ExternalResult = podpis => wynik = podpis;
            x.SignExternal();

            File.WriteAllText(doc + ".xades.xml", wynik);
            Assert.True(XAdESTests.Weryfikuj(new XAdES_B(), doc + ".xades.xml"));
        }
    }
}
