/*
 * Signs a new temporary document into each of the four ASiC container kinds with the shared RSA
 * key, then checks the first entry of the saved zip. It then reloads the container in a new ASiC
 * to verify it and to compare the signer's certificate.
 */
using BriroZa;
using Xunit;

namespace Security.Tests.BriroZa
{
    [Collection("BriroZa")]
    public class ASiCTests
    {
        readonly Srodowisko s;
        public ASiCTests(Srodowisko s) { this.s = s; }

        [Theory]
        [InlineData(ASiC.ASiCType.Simple_XAdES_B, "dok.xml")]
        [InlineData(ASiC.ASiCType.Simple_CAdES_B, "dok.bin")]
        [InlineData(ASiC.ASiCType.Extended_XAdES_B, "dok.bin")]
        [InlineData(ASiC.ASiCType.Extended_CAdES_B, "dok.xml")]
        public void ASiC_container_signs_and_verifies(ASiC.ASiCType typ, string nazwa)
        {
            string doc = s.Plik(nazwa);
            var a = new ASiC(typ);
            a.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            a.SetSigningCertificate(s.Rsa.WithKey());
            a.Load(doc);
            a.Sign();
            string zip = doc + ".asice";
            a.Save(zip);
            // The entry named mimetype must come first and be stored rather than deflated, as the
            // ASiC layout places it.
            using (var z = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
            {
                Assert.Equal("mimetype", z[0].Name);
                Assert.Equal(ICSharpCode.SharpZipLib.Zip.CompressionMethod.Stored, z[0].CompressionMethod);
            }

            var v = new ASiC();
            v.Load(zip);
            Assert.True(v.Verify(s.Dir));
            Assert.Equal(s.Rsa.Cert2.Thumbprint, v.GetCertificate().Thumbprint);
        }
    }
}
