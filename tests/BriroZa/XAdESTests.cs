using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using BriroZa;
using Xunit;

namespace Security.Tests.BriroZa
{
    [Collection("BriroZa")]
    public class XAdESTests
    {
        /// <summary>
        /// One fixture instance serves every test in the BriroZa collection, so each test creates
        /// its own file through s.Plik instead of reusing a path.
        /// </summary>
        readonly Srodowisko s;
        public XAdESTests(Srodowisko s) { this.s = s; }

        /// Verifies a saved signature as a caller does; a refusal may come as false or as NGCException.
        internal static bool Weryfikuj(XMLDSigBase v, string podpis)
        {
            // Load stays outside the try, so a file that cannot be loaded fails the test with its
            // own exception instead of counting as a refusal.
            v.Load(podpis);
            // Each pattern calls Verify through the matched type, tried from LTA down to the base
            // class, so the first type that matches decides which Verify runs.
            try { return v is XAdES_LTA a ? a.Verify() : v is XAdES_LT l ? l.Verify() : v is XAdES_T t ? t.Verify() : v is XAdES_B b ? b.Verify() : v.Verify(); }
            catch (NGCException) { return false; }
        }

        [Fact]
        public void XAdES_B_enveloped_signs_and_XMLDSigBase_verifies()
        {
            // This test uses its own folder and a certificate issued without the fixture's CA, so
            // it does not depend on the shared chain.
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

            // A plain XMLDSigBase, with no XAdES level set, is expected to accept the XAdES_B
            // output.
            var v = new XMLDSigBase();
            v.Load(signed);
            Assert.True(v.Verify());
        }

        [Fact]
        public void An_enveloped_signature_whose_Reference_has_an_empty_URI_and_no_Id_verifies()
        {
            string doc = s.Plik("dok.xml");
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(doc);
            var cert = new X509Certificate2(s.RsaPfx, "1234", X509KeyStorageFlags.Exportable);
            var sx = new SignedXml(xml) { SigningKey = cert.PrivateKey };
            sx.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            // An empty URI references the whole document, and the enveloped transform removes the
            // signature element before digesting, so appending it to the root keeps the digest
            // valid.
            var r = new System.Security.Cryptography.Xml.Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
            r.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            sx.AddReference(r);
            sx.KeyInfo = new System.Security.Cryptography.Xml.KeyInfo();
            sx.KeyInfo.AddClause(new KeyInfoX509Data(cert));
            sx.ComputeSignature();
            xml.DocumentElement.AppendChild(xml.ImportNode(sx.GetXml(), true));
            xml.Save(doc);
            // the library's own check, which Verify falls back to where SignedXml cannot check (ECDSA)
            var v = new XMLDSigBase();
            v.Load(doc);
            Assert.True(v.VerifySpc(true));

            // Changing one word of the signed content must make VerifySpc throw NGCException
            // rather than return false.
            File.WriteAllText(doc, File.ReadAllText(doc).Replace("wartość", "wartosc"));
            v = new XMLDSigBase();
            v.Load(doc);
            Assert.Throws<NGCException>(() => v.VerifySpc(true));
        }

        [Theory]
        [InlineData(false, "dok.xml")]
        [InlineData(true, "dok.xml")]
        [InlineData(true, "dok.bin")]
        public void XAdES_B_verifies_and_refuses_a_changed_document(bool odlaczony, string nazwa)
        {
            string doc = s.Plik(nazwa);
            var x = new XAdES_B(odlaczony);
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            x.Load(doc);
            x.Sign();
            string podpis = doc + ".xades.xml";
            x.Save(podpis);
            Assert.True(Weryfikuj(new XAdES_B(), podpis));

            // A detached signature is broken by changing the document it points to, and an
            // enveloped one by changing the signature file that holds the content. Of the two
            // replacements, one hits the XML text and the other the binary content that Plik
            // writes.
            string zmieniany = odlaczony ? doc : podpis;
            File.WriteAllText(zmieniany, File.ReadAllText(zmieniany).Replace("wartość", "wartosc").Replace("PDF", "PDG"));
            Assert.False(Weryfikuj(new XAdES_B(), podpis));
        }

        [Theory]
        [InlineData(typeof(XAdES_T))]
        [InlineData(typeof(XAdES_LT))]
        [InlineData(typeof(XAdES_LTA))]
        public void XAdES_with_time_stamps_from_the_TSA_verify(Type typ)
        {
            string doc = s.Plik("dok.xml");
            var x = (XMLDSigBase)Activator.CreateInstance(typ);
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            x.SetTSPAddress(s.Tsa.Adres);
            x.Load(doc);
            // Sign is looked up on the concrete type, so that type's own Sign runs.
            typ.GetMethod("Sign").Invoke(x, null);
            string podpis = doc + ".xades.xml";
            x.Save(podpis);
            // A time stamp token in the saved file shows the TSA was actually called.
            Assert.Contains("EncapsulatedTimeStamp", File.ReadAllText(podpis));
            Assert.True(Weryfikuj((XMLDSigBase)Activator.CreateInstance(typ), podpis));
        }

        [Fact]
        public void XAdES_LTA_refuses_a_changed_archived_property()
        {
            string doc = s.Plik("dok.xml");
            var x = new XAdES_LTA();
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.SetTSPAddress(s.Tsa.Adres);
            x.Load(doc);
            x.Sign();
            string podpis = doc + ".xades.xml";
            x.Save(podpis);

            // the TSA certificate in CertificateValues is covered only by the archive time stamp
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(podpis);
            // Removes the first certificate under CertificateValues.
            XmlNode cert = xml.SelectSingleNode("//*[local-name()='CertificateValues']/*");
            cert.ParentNode.RemoveChild(cert);
            xml.Save(podpis);
            Assert.False(Weryfikuj(new XAdES_LTA(), podpis));
        }

        [Fact]
        public void A_TSA_that_does_not_answer_gives_NGCException()
        {
            // Binding to port 0 gets a free port, and stopping the listener leaves nothing
            // listening there, so the TSA request cannot connect.
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            string adres = "http://127.0.0.1:" + ((System.Net.IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            string doc = s.Plik("dok.xml");

            var x = new XAdES_T();
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.SetTSPAddress(adres);
            x.Load(doc);
            Assert.Throws<NGCException>(() => x.Sign());

            var c = new CAdES_T();
            c.SetSigningCertificate(s.RsaPfx, "1234");
            c.SetTSPAddress(adres);
            c.Load(doc);
            // The CAdES signer must turn the same connection failure into NGCException as well.
            Assert.Throws<NGCException>(() => c.Sign());
        }

        [Fact]
        public void XAdES_B_refuses_KeyInfo_without_a_certificate_named_in_SigningCertificate()
        {
            string doc = s.Plik("dok.xml");
            var x = new XAdES_B();
            x.SetSigningCertificate(s.RsaPfx, "1234");
            x.SetCertificateChain(new List<X509Certificate2> { s.Rsa.Cert2, s.Ca.Cert2 });
            x.Load(doc);
            x.Sign();
            string podpis = doc + ".xades.xml";
            x.Save(podpis);
            Assert.True(Weryfikuj(new XAdES_B(), podpis));

            // KeyInfo lies outside SignedInfo: swap the CA certificate for another one
            string ca = Convert.ToBase64String(s.Ca.Cert.GetEncoded());
            // The chain stays well-formed, and only the CA certificate is replaced by another
            // certificate issued by that CA.
            File.WriteAllText(podpis, File.ReadAllText(podpis).Replace(ca, Convert.ToBase64String(s.Ec.Cert.GetEncoded())));
            Assert.False(Weryfikuj(new XAdES_B(), podpis));
        }
    }
}
