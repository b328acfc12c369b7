// Stand-in: what the EU, the national supervisory body and a qualified CA publish, made at start on this
// machine: a PKI (national root, qualified CA, its OCSP responder, end-entity certificates), the CRLs, a
// national trusted list and the EU list of trusted lists pointing at it, both signed with BriroZa's XAdES_B
// (ETSI TS 119 612 elements, those that the trusted-list reader of 002 NordeRio reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using BriroZa;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace SerwerTSL
{
    public class Klucz
    {
        public BcCert Cert;
        public AsymmetricCipherKeyPair Para;
        public byte[] Der { get { return Cert.GetEncoded(); } }
    }

    public class Wystawca : IDisposable
    {
        public const string QC_COMPLIANCE = "0.4.0.1862.1.1";
        public const string SVC_ROOT = "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC";
        public const string SVC_CA = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC";
        public const string SVC_OCSP = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC";
        const string NS_TSL = "http://uri.etsi.org/02231/v2#";
        const string NS_ADD = "http://uri.etsi.org/02231/v2/additionaltypes#";

        static readonly SecureRandom Rnd = new SecureRandom();
        static long serial = DateTime.UtcNow.Ticks;

        public readonly string Folder;
        public readonly SerwerHttp Serwer;
        public readonly string Znacznik = Guid.NewGuid().ToString("N").Substring(0, 8);
        public Klucz Root, CA, Ocsp, PodpisEU, PodpisPL;
        public readonly List<BcCert> OdwolaneCA = new List<BcCert>();

        public string AdresLOTL { get { return Serwer.Adres + "EU-LOTL.xml"; } }
        public string AdresTSL { get { return Serwer.Adres + "PL-TSL.xml"; } }
        public string AdresOCSP { get { return Serwer.Adres + "ocsp"; } }

        /// Makes the PKI, the CRLs and both lists in sFolder and serves them on a free port of 127.0.0.1.
        public Wystawca(string sFolder)
        {
            Folder = sFolder;
            Directory.CreateDirectory(Folder);
            Serwer = new SerwerHttp(Folder);
            Root = Wydaj("CN=Narodowe Centrum Certyfikacji " + Znacznik + ", O=NCC, C=PL", null, true, Serwer.Adres + "root.crl");
            CA = Wydaj("CN=Kwalifikowane CA " + Znacznik + ", O=CA, C=PL", Root, true, Serwer.Adres + "root.crl");
            Ocsp = Wydaj("CN=OCSP " + Znacznik + ", O=CA, C=PL", CA, false, null, g =>
                g.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPOcspSigning)));
            PodpisEU = Wydaj("CN=Komisja Europejska " + Znacznik + ", C=BE", null, false, null);
            PodpisPL = Wydaj("CN=Lista TSL " + Znacznik + ", O=NCC, C=PL", Root, false, null);
            Serwer.OcspCert = Ocsp.Cert;
            Serwer.OcspKlucz = Ocsp.Para.Private;
            ZapiszCRL();
            ZapiszListy(DateTime.UtcNow.AddDays(30));
        }

        /// An end-entity certificate of the qualified CA: QcCompliance in QcStatements when bKwalifikowany,
        /// the CA's CRL distribution point and the OCSP address in AIA.
        public Klucz WydajKoncowy(string sNazwa, bool bKwalifikowany)
        {
            return Wydaj("CN=" + sNazwa + " " + Znacznik + ", C=PL", CA, false, Serwer.Adres + "ca.crl", g =>
            {
                g.AddExtension(X509Extensions.AuthorityInfoAccess, false,
                    new AuthorityInformationAccess(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, AdresOCSP)));
                if (bKwalifikowany)
                    g.AddExtension(X509Extensions.QCStatements, false,
                        new DerSequence(new DerSequence(new DerObjectIdentifier(QC_COMPLIANCE))));
            });
        }

        /// Revokes the certificate: on the CA's CRL and at the OCSP responder.
        public void Odwolaj(Klucz k)
        {
            OdwolaneCA.Add(k.Cert);
            Serwer.Odwolane.Add(k.Cert.SerialNumber);
            ZapiszCRL();
        }

        public static Klucz Wydaj(string sPodmiot, Klucz wystawca, bool bCA, string sCRL, Action<X509V3CertificateGenerator> dodatki = null)
        {
            var kg = new RsaKeyPairGenerator();
            kg.Init(new KeyGenerationParameters(Rnd, 2048));
            var para = kg.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(System.Threading.Interlocked.Increment(ref serial)));
            g.SetSubjectDN(new X509Name(sPodmiot));
            g.SetIssuerDN(wystawca == null ? new X509Name(sPodmiot) : wystawca.Cert.SubjectDN);
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddYears(2));
            g.SetPublicKey(para.Public);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(bCA));
            g.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(para.Public));
            if (wystawca != null)
                g.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(wystawca.Cert));
            g.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(bCA ? KeyUsage.KeyCertSign | KeyUsage.CrlSign
                : KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
            if (sCRL != null)
                g.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(
                    new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, sCRL))), null, null) }));
            dodatki?.Invoke(g);
            var cert = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", (wystawca ?? new Klucz { Para = para }).Para.Private, Rnd));
            return new Klucz { Cert = cert, Para = para };
        }

        private static byte[] CRL(Klucz ca, IEnumerable<BcCert> odwolane)
        {
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(ca.Cert.SubjectDN);
            g.SetThisUpdate(DateTime.UtcNow.AddHours(-1));
            g.SetNextUpdate(DateTime.UtcNow.AddDays(7));
            // Each revoked certificate gets the same revocation time, one day before the CRL is
            // made, and the same reason, keyCompromise, unlike a real CA's CRL, which records the
            // time and reason of each revocation.
            foreach (BcCert c in odwolane)
                g.AddCrlEntry(c.SerialNumber, DateTime.UtcNow.AddDays(-1), CrlReason.KeyCompromise);
            g.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(ca.Cert));
            g.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks)));
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", ca.Para.Private, Rnd)).GetEncoded();
        }

        public void ZapiszCRL()
        {
            File.WriteAllBytes(Path.Combine(Folder, "root.crl"), CRL(Root, new BcCert[0]));
            File.WriteAllBytes(Path.Combine(Folder, "ca.crl"), CRL(CA, OdwolaneCA));
        }

        /// Writes the national list (services of the root, the CA and its OCSP responder) and the EU list
        /// pointing at it, both with the given NextUpdate, signed (XAdES-B, enveloped).
        public void ZapiszListy(DateTime dtNextUpdate)
        {
            string nu = "<tsl:NextUpdate><tsl:dateTime>" + XmlConvert.ToString(dtNextUpdate, XmlDateTimeSerializationMode.Utc) + "</tsl:dateTime></tsl:NextUpdate>";
            var pl = new StringBuilder("<tsl:TrustServiceStatusList xmlns:tsl=\"" + NS_TSL + "\" xmlns:ns4=\"" + NS_ADD + "\">"
                + "<tsl:SchemeInformation><tsl:TSLVersionIdentifier>5</tsl:TSLVersionIdentifier><tsl:SchemeTerritory>PL</tsl:SchemeTerritory>" + nu + "</tsl:SchemeInformation>"
                + "<tsl:TrustServiceProviderList><tsl:TrustServiceProvider><tsl:TSPInformation><tsl:TSPName><tsl:Name xml:lang=\"pl\">NCC " + Znacznik + "</tsl:Name></tsl:TSPName></tsl:TSPInformation><tsl:TSPServices>");
            pl.Append(Usluga(SVC_ROOT, Root, Serwer.Adres + "root.crl"));
            pl.Append(Usluga(SVC_CA, CA, Serwer.Adres + "ca.crl"));
            pl.Append(Usluga(SVC_OCSP, Ocsp, AdresOCSP));
            pl.Append("</tsl:TSPServices></tsl:TrustServiceProvider></tsl:TrustServiceProviderList></tsl:TrustServiceStatusList>");
            Podpisz(pl.ToString(), PodpisPL, Path.Combine(Folder, "PL-TSL.xml"));

            // The EU list points only at this one national list, unlike the real list of trusted
            // lists, which points at the trusted list of each member state.
            string eu = "<tsl:TrustServiceStatusList xmlns:tsl=\"" + NS_TSL + "\" xmlns:ns4=\"" + NS_ADD + "\">"
                + "<tsl:SchemeInformation><tsl:TSLVersionIdentifier>5</tsl:TSLVersionIdentifier><tsl:SchemeTerritory>EU</tsl:SchemeTerritory>"
                + "<tsl:PointersToOtherTSL><tsl:OtherTSLPointer><tsl:ServiceDigitalIdentities><tsl:ServiceDigitalIdentity><tsl:DigitalId><tsl:X509Certificate>"
                + Convert.ToBase64String(PodpisPL.Der) + "</tsl:X509Certificate></tsl:DigitalId></tsl:ServiceDigitalIdentity></tsl:ServiceDigitalIdentities>"
                + "<tsl:TSLLocation>" + AdresTSL + "</tsl:TSLLocation><tsl:AdditionalInformation>"
                + "<tsl:OtherInformation><tsl:SchemeTerritory>PL</tsl:SchemeTerritory></tsl:OtherInformation>"
                + "<tsl:OtherInformation><ns4:MimeType>application/vnd.etsi.tsl+xml</ns4:MimeType></tsl:OtherInformation>"
                + "</tsl:AdditionalInformation></tsl:OtherTSLPointer></tsl:PointersToOtherTSL>" + nu + "</tsl:SchemeInformation></tsl:TrustServiceStatusList>";
            Podpisz(eu, PodpisEU, Path.Combine(Folder, "EU-LOTL.xml"));
        }

        private static string Usluga(string sTyp, Klucz k, string sPunkt)
        {
            // Every service gets the status granted, one fixed starting time and no service
            // history, unlike a real trusted list, where each service carries its own status and
            // history.
            return "<tsl:TSPService><tsl:ServiceInformation><tsl:ServiceTypeIdentifier>" + sTyp + "</tsl:ServiceTypeIdentifier>"
                + "<tsl:ServiceName><tsl:Name xml:lang=\"pl\">" + k.Cert.SubjectDN + "</tsl:Name></tsl:ServiceName>"
                + "<tsl:ServiceDigitalIdentity><tsl:DigitalId><tsl:X509Certificate>" + Convert.ToBase64String(k.Der) + "</tsl:X509Certificate></tsl:DigitalId></tsl:ServiceDigitalIdentity>"
                + "<tsl:ServiceStatus>http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted</tsl:ServiceStatus>"
                + "<tsl:StatusStartingTime>2016-07-01T00:00:00Z</tsl:StatusStartingTime>"
                + "<tsl:ServiceSupplyPoints><tsl:ServiceSupplyPoint>" + sPunkt + "</tsl:ServiceSupplyPoint></tsl:ServiceSupplyPoints>"
                + "</tsl:ServiceInformation></tsl:TSPService>";
        }

        private void Podpisz(string sXml, Klucz k, string sPlik)
        {
            string pfx = Path.Combine(Folder, "podpis-" + Znacznik + ".p12");
            var p12 = new Pkcs12StoreBuilder().Build();
            p12.SetKeyEntry("key", new AsymmetricKeyEntry(k.Para.Private), new[] { new X509CertificateEntry(k.Cert) });
            using (var fs = File.Create(pfx)) p12.Save(fs, "1234".ToCharArray(), Rnd);
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(sXml);
            var x = new XAdES_B();
            x.SetSigningCertificate(pfx, "1234");
            x.SetAlgorithms(DigestAlorithms.DigestAlgorithm.SHA256, CryptAlgorithm.RSA);
            x.Load(doc);
            x.Sign();
            x.Save(sPlik);
            File.Delete(pfx);
        }

        public void Dispose()
        {
            Serwer.Dispose();
        }
    }
}
