using System.IO;
using BriroZa;
using Xunit;

namespace Security.Tests.BriroZa
{
    public class XAdESTests
    {
        [Fact]
        public void XAdES_B_enveloped_signs_and_XMLDSigBase_verifies()
        {
            string dir = TestPki.TempDir();
            string pfx = TestPki.Issue("CN=Podpisujacy").SavePfx(Path.Combine(dir, "k.p12"), "1234");
            string doc = Path.Combine(dir, "dok.xml");
            File.WriteAllText(doc, "<Dokument><Pole>wartosc</Pole></Dokument>");

            var x = new XAdES_B();
            x.SetSigningCertificate(pfx, "1234");
            x.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            x.Load(doc);
            x.Sign();
            string signed = Path.Combine(dir, "dok.xades.xml");
            x.Save(signed);

            var v = new XMLDSigBase();
            v.Load(signed);
            Assert.True(v.Verify());
        }
    }
}
