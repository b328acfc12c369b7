/*
 * Three classes build XAdES signatures of increasing level on top of XMLDSigBase: B adds only
 * signed qualifying properties, LT also adds a signature time-stamp and the time-stamp server's
 * certificates, and LTA also adds an archive time-stamp. Each GenerateXObject builds a
 * QualifyingProperties tree from the signing certificate or the certificate chain, the data object
 * format and the roles. It stores the tree in xObject and the SignedProperties digest in SHash.
 * ReferenceItems and DefineObject are base-class overrides that read this shared state, so Sign,
 * SignExternal and DaneDoZaszyfrowania each run GenerateXObject before delegating to the base.
 * Verify runs the base check and then the level checks; in LTA it first loads a
 * whitespace-preserving copy of the document, which the XPath-based archive helpers query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.IO;

namespace BriroZa
{
    /// <summary>
    /// Implementacja podpisu XAdES-BES (Basic)
    /// </summary>
    public class XAdES_B : XMLDSigBase
    {
        /// <summary>
        /// Digest of the SignedProperties computed by GenerateXObject and written into the
        /// SignedProperties reference by ReferenceItems; it stays null until GenerateXObject has
        /// run.
        /// </summary>
        private string SHash;
        /// <summary>
        /// Fragment form of IdXadesNH, with a leading "#", used as the URI of the SignedProperties
        /// reference.
        /// </summary>
        private string IdXades;
        /// <summary>
        /// Bare Id given to the SignedProperties element, so that the "#"-prefixed IdXades resolves
        /// to it.
        /// </summary>
        private string IdXadesNH;
        /// <summary>
        /// Algorithm for the certificate digests inside SigningCertificate; the constructors set
        /// SHA1 and this class has no setter of its own.
        /// </summary>
        protected DigestAlorithms.DigestAlgorithm CertDigestAlg;

        #region ============= Metody managed glowne ================

        /// <summary>
        /// Rebuilds the XAdES object before the base computes the data to sign, so SHash matches
        /// the current certificate, chain and roles.
        /// </summary>
        public override byte[] DaneDoZaszyfrowania(byte[] skrot)
        {
            GenerateXObject();
            return base.DaneDoZaszyfrowania(skrot);
        }

        #endregion

        #region ========= Konstruktory ==========

        /// <summary>
        /// Ids derive from the base GenID; for example, a GenID of "7" gives IdXadesNH "xades-id7"
        /// and IdXades "#xades-id7".
        /// </summary>
        public XAdES_B()
            : base()
        {
            IdXadesNH = "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        /// <summary>
        /// Same initialisation as the parameterless constructor, with bDet forwarded to the base
        /// constructor.
        /// </summary>
        public XAdES_B(bool bDet)
            : base(bDet)
        {
            IdXadesNH = "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        #endregion

        #region ========= Metody protected ==========

        /// <summary>
        /// Tworzenie obiektu XML zawierającego właściwości Xades
        /// </summary>
        private void GenerateXObject()
        {
            // Set by exactly one of the two branches below, depending on whether a certificate
            // chain was supplied.
            SigningCertificate sltSignCertificate = null;

            // jeżeli wszystko jest "na karcie" to dany certyfikat mamy "pod ręką"

            if (CertificateChain == null)
            {
                // Fetches the certificate through the ExternalCertificate delegate only when none
                // is set yet; the statements below require SignCertificate.SignCertificate to be
                // non-null by this point.
                if (SignCertificate.SignCertificate == null && ExternalCertificate != null) // musimy pobrać certyfikat z zewnątrz
                {
                    SignCertificate.SignCertificate = new X509Certificate2(ExternalCertificate.Invoke());
                }

                // Digest over the raw encoded certificate bytes, computed with CertDigestAlg and
                // recorded together with that algorithm.
                CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg),
                    new DigestValue(CertDigestAlg, SignCertificate.SignCertificate.GetRawCertData()));
                
                // Converts to a BouncyCastle certificate to read the serial as a BigInteger, whose
                // ToString gives decimal digits; a serial with bytes 01 0A becomes "266".
                Org.BouncyCastle.X509.X509Certificate bcert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(SignCertificate.SignCertificate);
                IssuerSerial sltIssuerSerial = new IssuerSerial();                
                // Issuer name as comma-separated RDNs, with the order set by the Reversed flag;
                // the same formatting is used in the chain branch.
                sltIssuerSerial.SetIssuerName(SignCertificate.SignCertificate.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                // A single Cert entry pairs the certificate digest with the issuer and serial.
                Cert sltCert = new Cert();
                sltCert.SetCertDigest(sltCertDigest);
                sltCert.SetIssuerSerial(sltIssuerSerial);

                sltSignCertificate = new SigningCertificate(sltCert);
            }
            else // natomiast, jeżeli znajduje się on w łańcuchu to trzeba go uzyskać w ten sposób
            {
                // Chain case: one Cert entry per certificate, in the chain's enumeration order; an
                // empty chain yields an empty list.
                List<Cert> sltCerts = new List<Cert>();

                foreach (X509Certificate2 tmpCert in CertificateChain)
                {
                    CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg), new DigestValue(CertDigestAlg, tmpCert.GetRawCertData()));

                    Org.BouncyCastle.X509.X509Certificate bcert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(tmpCert);
                    IssuerSerial sltIssuerSerial = new IssuerSerial();
                    sltIssuerSerial.SetIssuerName(tmpCert.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                    sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                    Cert sltCert = new Cert();
                    sltCert.SetCertDigest(sltCertDigest);
                    sltCert.SetIssuerSerial(sltIssuerSerial);

                    sltCerts.Add(sltCert);
                }

                // SigningCertificate built from the whole list rather than from one certificate.
                sltSignCertificate = new SigningCertificate(sltCerts);
            }

            // tworzymy składowe elementu właściwości

            SignedDataObjectProperties sltDataProperties = 
                new SignedDataObjectProperties(new DataObjectFormat(RefId, new MimeType(bBinary)));
            
            // Collects the signing certificate data; roles are appended below in list order.
            SignedSignatureProperties sltSSP = new SignedSignatureProperties(true, sltSignCertificate);

            // Claimed roles come from the base list sltClaimedRoles; when it is empty, no role is
            // added.
            if (sltClaimedRoles.Count > 0)
            {
                foreach (string s in sltClaimedRoles)
                {
                    sltSSP.AddClaimedRole(s);
                }
            }

            // Certified roles from sltCertRoles are added after the claimed roles.
            if (sltCertRoles.Count > 0)
            {
                foreach (string s in sltCertRoles)
                {
                   sltSSP.AddCertifiedRole(s);
                }

            }
            // SignedProperties gets the bare id so the "#" reference added in ReferenceItems
            // points at it.
            SignedProperties sltProps = new SignedProperties(IdXadesNH, sltSSP, sltDataProperties);
            // QualifyingProperties and the XadesObject below share the base Id.
            QualifyingProperties sltQProp = new QualifyingProperties(Id);
            sltQProp.SetSignedProperties(sltProps);

            // wynikowy element obiektu XAdES

            xObject = new XadesObject(Id);

            // uzyskujemy skrót SignedProperties
            SHash = sltQProp.GetSignedHash(Algorithm, null);

            // SHash was taken from sltQProp just before this; each call replaces xObject and
            // SHash, so repeated calls rebuild everything from current state.
            xObject.SetQualifyingProperties(sltQProp);
        }

        #endregion

        #region ========== Metody publiczne ==========

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void Sign()
        {
            // GenerateXObject must run first, because the base signing needs xObject and SHash,
            // which ReferenceItems reads.
            GenerateXObject();
            base.Sign();
        }

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void SignExternal()
        {
            // Same order as Sign: the XAdES object and hash are regenerated before the base
            // external signing.
            GenerateXObject();
            base.SignExternal();
        }

        /// <summary>
        /// Sprawdzenie podpisu XAdES-BES. Definicja właściwości podpisu XAdES na poziomie BES
        /// jest zawarta w funkcji wirtualnej DefineObject
        /// </summary>
        /// <returns>true, jeżeli podpis istnieje i jest prowidłowy, false jeśli podpis nie istnieje lub jest nieprawidłowy</returns>
        public bool Verify()
        {
            // The returned value is the base result alone; the level checks run only when it is
            // true, and they do not change bResult.
            bool bResult = base.Verify();
            if (bResult)
            {
                CheckObjectElements();
                CheckLevelB();
            }
            return bResult;
        }

        #endregion

        #region =========== Metody wirtualne ===========

        /// <summary>
        /// Ustalenie właściwości XAdES-BES
        /// </summary>
        /// <param name="sSignatureValue">Wartość klucza ze znacznika ds:SignatureValue</param>
        /// <param name="sSignature">Element strutktury typu Signature</param>
        /// <returns>Element zawierający właściwości algorytmu XAdES. null jeżeli nie utworzono elementu w wyniku błędu</returns>
        protected override XadesObject DefineObject(string sSignatureValue, Signature sSignature)
        {
            // At level B, no unsigned properties are added; the object built by GenerateXObject is
            // returned as is.
            return xObject;
        }

        /// <summary>
        /// Appends one Reference to the SignedProperties: URI IdXades, type NS_SignedProperties,
        /// digest SHash under Algorithm, and an exclusive canonicalisation transform.
        /// </summary>
        protected override void ReferenceItems(ref List<Reference> items)
        {
            Reference sltReference = new Reference(null, IdXades, NS_SignedProperties);
            sltReference.SetDigest(new DigestMethod(Algorithm), new DigestValue(SHash));
            // Declares exclusive XML canonicalisation as the transform for this reference.
            Transform sltTransform = new Transform("http://www.w3.org/2001/10/xml-exc-c14n#");
            sltReference.AddTransform(sltTransform);

            items.Add(sltReference);
        }

        #endregion        
    }

    /// <summary>
    /// Algorytm podpisu XAdES-T
    /// </summary>
    public class XAdES_LT : XMLDSigBase
    {
        /// <summary>
        /// Digest of SignedProperties, set by GenerateXObject and used by ReferenceItems.
        /// </summary>
        private string SHash;
        /// <summary>
        /// Reference URI form of IdXadesNH with a leading "#".
        /// </summary>
        private string IdXades;
        /// <summary>
        /// Bare Id attribute of the SignedProperties element.
        /// </summary>
        private string IdXadesNH;
        /// <summary>
        /// Certificate digest algorithm, SHA1 after construction and changeable through
        /// SetCertDigestAlgorithm.
        /// </summary>
        private DigestAlorithms.DigestAlgorithm CertDigestAlg;

    #region ============= Propercje ================

        /// <summary>
        /// Write-only override that passes the time-stamp server address to SetTSPAddress.
        /// </summary>
        public override string TSPAdres { set { SetTSPAddress(value); } }

        #endregion

        #region ============= Metody managed glowne ================

        /// <summary>
        /// Regenerates the XAdES object so the data to sign reflects the current certificate and
        /// roles.
        /// </summary>
        public override byte[] DaneDoZaszyfrowania(byte[] skrot)
        {
            GenerateXObject();
            return base.DaneDoZaszyfrowania(skrot);
        }

        #endregion

        #region ========= Konstruktory ==========

        /// <summary>
        /// Builds the ids from GenID in the same way as XAdES_B.
        /// </summary>
        public XAdES_LT()
            : base()
        {
            IdXadesNH = "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        /// <summary>
        /// Forwards bDet to the base constructor and sets the same ids and default digest
        /// algorithm.
        /// </summary>
        public XAdES_LT(bool bDet)
            : base(bDet)
        {
            IdXadesNH = "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        #endregion

        #region ========= Metody publiczne ==========

        /// <summary>
        /// Ustawia algorytm i skrótu wykorzystywany przy nadawaniu znacznika dla certyfikatu.
        /// </summary>
        /// <param name="alg">Algorytm skrótu.</param>
        public void SetCertDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
        {
            // Only digests computed by a later GenerateXObject pick this up, so set it before
            // Sign, SignExternal or DaneDoZaszyfrowania.
            CertDigestAlg = alg;
        }

        #endregion

        #region ========= Metody protected ==========

        /// <summary>
        /// Tworzenie obiektu XML zawierającego właściwości Xades
        /// </summary>
        private void GenerateXObject()
        {
            SigningCertificate sltSignCertificate = null;

            // jeżeli wszystko jest "na karcie" to dany certyfikat mamy "pod ręką"

            if (CertificateChain == null)
            {
                // Loads the certificate through the delegate only when it is missing; a
                // certificate must exist once this block is done.
                if (SignCertificate.SignCertificate == null && ExternalCertificate != null) // musimy pobrać certyfikat z zewnątrz
                {
                    SignCertificate.SignCertificate = new X509Certificate2(ExternalCertificate.Invoke());
                }

                CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg),
                    new DigestValue(CertDigestAlg , SignCertificate.SignCertificate.GetRawCertData()));

                // Uses the BouncyCastle form kept by SignCertificate instead of converting, as the
                // chain branch does.
                Org.BouncyCastle.X509.X509Certificate bcert = SignCertificate.BCSignCertificate;
                IssuerSerial sltIssuerSerial = new IssuerSerial();
                // Same issuer-name formatting flags as in the chain branch, so both paths produce
                // names in the same layout.
                sltIssuerSerial.SetIssuerName(SignCertificate.SignCertificate.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                Cert sltCert = new Cert();
                sltCert.SetCertDigest(sltCertDigest);
                sltCert.SetIssuerSerial(sltIssuerSerial);

                sltSignCertificate = new SigningCertificate(sltCert);
            }
            else // natomiast, jeżeli znajduje się on w łańcuchu to trzeba go uzyskać w ten sposób
            {
                // One Cert entry per chain certificate, kept in enumeration order.
                List<Cert> sltCerts = new List<Cert>();

                foreach (X509Certificate2 tmpCert in CertificateChain)
                {
                    CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg), new DigestValue(CertDigestAlg, tmpCert.GetRawCertData()));

                    Org.BouncyCastle.X509.X509Certificate bcert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(tmpCert);
                    IssuerSerial sltIssuerSerial = new IssuerSerial();
                    sltIssuerSerial.SetIssuerName(tmpCert.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                    sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                    Cert sltCert = new Cert();
                    sltCert.SetCertDigest(sltCertDigest);
                    sltCert.SetIssuerSerial(sltIssuerSerial);

                    sltCerts.Add(sltCert);
                }

                // The signing certificate element then lists the whole chain.
                sltSignCertificate = new SigningCertificate(sltCerts);
            }

            // tworzymy składowe elementu właściwości

            SignedDataObjectProperties sltDataProperties =
                new SignedDataObjectProperties(new DataObjectFormat(RefId, new MimeType(bBinary)));

            // Signed signature properties: the signing certificate data plus the roles added
            // below.
            SignedSignatureProperties sltSSP = new SignedSignatureProperties(true, sltSignCertificate);

            // Claimed roles are appended in list order; an empty list adds nothing.
            if (sltClaimedRoles.Count > 0)
            {
                foreach (string s in sltClaimedRoles)
                {
                    sltSSP.AddClaimedRole(s);
                }
            }

            // Certified roles follow the claimed ones.
            if (sltCertRoles.Count > 0)
            {
                foreach (string s in sltCertRoles)
                {
                    sltSSP.AddCertifiedRole(s);
                }

            }
            // The bare id ties this element to the reference URI IdXades.
            SignedProperties sltProps = new SignedProperties(IdXadesNH, sltSSP, sltDataProperties);
            QualifyingProperties sltQProp = new QualifyingProperties(Id);
            sltQProp.SetSignedProperties(sltProps);

            // wynikowy element obiektu XAdES

            xObject = new XadesObject(Id);

            // uzyskujemy skrót SignedProperties
            SHash = sltQProp.GetSignedHash(Algorithm, null);

            // Attaches the signed part only; the unsigned time-stamp part is added later in
            // DefineObject.
            xObject.SetQualifyingProperties(sltQProp);
        }

        #endregion

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void Sign()
        {
            // The object and hash must exist before the base signing calls DefineObject and
            // ReferenceItems.
            GenerateXObject();
            base.Sign();
        }

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void SignExternal()
        {
            // Same preparation as Sign before the external signing path.
            GenerateXObject();
            base.SignExternal();
        }

        /// <summary>
        /// Sprawdzenie podpisu XAdES-BES. Definicja właściwości podpisu XAdES na poziomie BES
        /// jest zawarta w funkcji wirtualnej DefineObject
        /// </summary>
        /// <returns>true, jeżeli podpis istnieje i jest prowidłowy, false jeśli podpis nie istnieje lub jest nieprawidłowy</returns>
        public bool Verify()
        {
            // The return value is the base result only; the B, T and L checks run only after it
            // succeeds.
            bool bResult = base.Verify();
            if (bResult)
            {
                CheckObjectElements();
                CheckLevelB();
                CheckLevelT();
                CheckLevelL();
            }
            return bResult;
        }

        /// <summary>
        /// Adds the unsigned properties to xObject, built from the given SignatureValue text.
        /// </summary>
        protected override XadesObject DefineObject(string sSignatureValue, Signature sSignature)
        {
            // GetUnsignedElement either returns a new object or throws when no time-stamp is
            // obtained.
            UnsignedProperties sltUnsigned = GetUnsignedElement(sSignatureValue);
            if (sltUnsigned != null)
            {
                xObject.SetUnsignedProperties(sltUnsigned);
            }
            return xObject;
        }

        /// <summary>
        /// Same SignedProperties reference as in XAdES_B, with SHash as its digest.
        /// </summary>
        protected override void ReferenceItems(ref List<Reference> items)
        {
            Reference sltReference = new Reference(null, IdXades, NS_SignedProperties);
            sltReference.SetDigest(new DigestMethod(Algorithm), new DigestValue(SHash));
            Transform sltTransform = new Transform("http://www.w3.org/2001/10/xml-exc-c14n#");
            sltReference.AddTransform(sltTransform);

            items.Add(sltReference);
        }

        #region ========== Metody Prywatne ==========
        /// <summary>
        /// Uzyskanie elementu UnsignedProperties, zawierającego definicje algorytmu XAdES-T
        /// </summary>
        /// <param name="sSignatureValue">Wartość klucza ze znacznika ds:SignatureValue</param>
        /// <returns>Element zawierający Unsigned Properties. null jeżeli nie utworzono elementu w wyniku błędu</returns>
        private UnsignedProperties GetUnsignedElement(string sSignatureValue)
        {
            // Default reason, reported if GenerateTSP does not overwrite sError.
            string sError = "nieokreślony błąd";
            // Exclusive canonicalisation URI, passed to GenerateTSP and recorded in the
            // time-stamp's CanonicalizationMethod.
            string sCanonicalization = "http://www.w3.org/2001/10/xml-exc-c14n#";
            // Filled through ref by GenerateTSP with the certificates that come with the
            // time-stamp.
            List<X509Certificate2> TSPCerts = new List<X509Certificate2>() ;
            // Requests a time-stamp over the signature value and returns the encoded token, or
            // null or empty on failure.
            string szTstInfoValue = GenerateTSP(sCanonicalization, sSignatureValue, ref sError, ref TSPCerts);

            // A null or empty token aborts signing with an NGCException that carries the reason.
            if (String.IsNullOrEmpty(szTstInfoValue))
            {
                throw new NGCException("Nie udało się wygenerować znacznika czasu. Powód: " + sError);
            }

            // zaczynam składanie obiektu Unsigned Properties
            CanonicalizationMethod sltCanonMethod = new CanonicalizationMethod(sCanonicalization);
            // The SignatureTimeStamp wraps the token together with the canonicalisation method
            // used.
            SignatureTimeStamp sltSigTimestamp = new SignatureTimeStamp();
            EncapsulatedTimeStamp sltEncapsTmStmp = new EncapsulatedTimeStamp();
            sltEncapsTmStmp.SetTSPValue(szTstInfoValue);
            sltSigTimestamp.SetCanonicalizationMethod(sltCanonMethod);
            sltSigTimestamp.SetEncapsulatedTimeStamp(sltEncapsTmStmp);

            // Holds the signature time-stamp and the certificate values below.
            UnsignedSignatureProperties sltUnsigProp = new UnsignedSignatureProperties();
            sltUnsigProp.SetSignatureTimeStamp(sltSigTimestamp);

            // Each time-stamp certificate is encapsulated; with no certificates, an empty
            // CertificateValues is still set.
            CertificateValues sltCertVals = new CertificateValues();
            foreach (X509Certificate2 x509Cert in TSPCerts)
            {
                sltCertVals.AddEncapsulatedX509Certificate(new EncapsulatedX509Certificate(x509Cert));
            }
            sltUnsigProp.SetCertificateValues(sltCertVals);
            
            // The result wraps the unsigned signature properties and is attached to xObject by
            // DefineObject.
            UnsignedProperties sltUnsigned = new UnsignedProperties(sltUnsigProp);
            return sltUnsigned;
        }
        #endregion 
    }

    /// <summary>
    /// Algorytm podpisu XAdES-A
    /// </summary>
    public class XAdES_LTA : XMLDSigBase
    {
        /// <summary>
        /// Digest of SignedProperties, produced by GenerateXObject and consumed by ReferenceItems.
        /// </summary>
        private string SHash;
        /// <summary>
        /// "#"-prefixed reference URI for SignedProperties.
        /// </summary>
        private string IdXades;
        /// <summary>
        /// Bare Id attribute of SignedProperties.
        /// </summary>
        private string IdXadesNH;
        /// <summary>
        /// Certificate digest algorithm; SHA1 unless SetCertDigestAlgorithm changes it.
        /// </summary>
        private DigestAlorithms.DigestAlgorithm CertDigestAlg;
        /// <summary>
        /// Whitespace-preserving copy of Document made in Verify; GenerateItem and GenerateItems
        /// query it, so they depend on Verify having loaded it.
        /// </summary>
        private XmlDocument SigDocument;

        #region ============= Propercje ================

        /// <summary>
        /// Write-only override passing the time-stamp server address to SetTSPAddress.
        /// </summary>
        public override string TSPAdres { set { SetTSPAddress(value); } }

        #endregion

        #region ============= Metody managed glowne ================        

        /// <summary>
        /// Rebuilds the XAdES object before the base prepares the data to sign.
        /// </summary>
        public override byte[] DaneDoZaszyfrowania(byte[] skrot)
        {
            GenerateXObject();
            return base.DaneDoZaszyfrowania(skrot);
        }

        #endregion

        #region ========= Konstruktory ==========

        /// <summary>
        /// Ids derive from GenID, e.g. "xades-id" plus its value, and the "#" form of that.
        /// </summary>
        public XAdES_LTA()
            : base()
        {
            IdXadesNH =  "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        /// <summary>
        /// Forwards bDet to the base and initialises the ids and SHA1 default.
        /// </summary>
        public XAdES_LTA(bool bDet)
            : base(bDet)
        {
            IdXadesNH = "xades-id" + GenID;
            IdXades = "#" + IdXadesNH;
            CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
        }

        #endregion

        #region ========= Metody publiczne ==========

        /// <summary>
        /// Ustawia algorytm i skrótu wykorzystywany przy nadawaniu znacznika dla certyfikatu.
        /// </summary>
        /// <param name="alg">Algorytm skrótu.</param>
        public void SetCertDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
        {
            // Takes effect at the next GenerateXObject, so call it before any signing method.
            CertDigestAlg = alg;
        }

        #endregion

        #region ========= Metody protected ==========

        /// <summary>
        /// Tworzenie obiektu XML zawierającego właściwości Xades
        /// </summary>
        private void GenerateXObject()
        {
            SigningCertificate sltSignCertificate = null;

            // jeżeli wszystko jest "na karcie" to dany certyfikat mamy "pod ręką"

            if (CertificateChain == null)
            {
                // Fetches the signing certificate from the delegate only when it is not already
                // set.
                if (SignCertificate.SignCertificate == null && ExternalCertificate != null) // musimy pobrać certyfikat z zewnątrz
                {
                    SignCertificate.SignCertificate = new X509Certificate2(ExternalCertificate.Invoke());
                }

                CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg),
                    new DigestValue(CertDigestAlg, SignCertificate.SignCertificate.GetRawCertData()));

                // Uses the stored BouncyCastle certificate for the serial number, printed in
                // decimal.
                Org.BouncyCastle.X509.X509Certificate bcert = SignCertificate.BCSignCertificate;
                IssuerSerial sltIssuerSerial = new IssuerSerial();
                sltIssuerSerial.SetIssuerName(SignCertificate.SignCertificate.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                Cert sltCert = new Cert();
                sltCert.SetCertDigest(sltCertDigest);
                sltCert.SetIssuerSerial(sltIssuerSerial);

                sltSignCertificate = new SigningCertificate(sltCert);
            }
            else // natomiast, jeżeli znajduje się on w łańcuchu to trzeba go uzyskać w ten sposób
            {
                // Chain case: one Cert per chain certificate, in enumeration order.
                List<Cert> sltCerts = new List<Cert>();

                foreach (X509Certificate2 tmpCert in CertificateChain)
                {
                    CertDigest sltCertDigest = new CertDigest(new DigestMethod(CertDigestAlg), new DigestValue(CertDigestAlg, tmpCert.GetRawCertData()));

                    Org.BouncyCastle.X509.X509Certificate bcert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(tmpCert);
                    IssuerSerial sltIssuerSerial = new IssuerSerial();
                    sltIssuerSerial.SetIssuerName(tmpCert.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas));
                    sltIssuerSerial.SetSerial(bcert.SerialNumber.ToString());

                    Cert sltCert = new Cert();
                    sltCert.SetCertDigest(sltCertDigest);
                    sltCert.SetIssuerSerial(sltIssuerSerial);

                    sltCerts.Add(sltCert);
                }

                sltSignCertificate = new SigningCertificate(sltCerts);
            }

            // tworzymy składowe elementu właściwości

            SignedDataObjectProperties sltDataProperties =
                new SignedDataObjectProperties(new DataObjectFormat(RefId, new MimeType(bBinary)));

            // Signed signature properties with the certificate data; roles are added next.
            SignedSignatureProperties sltSSP = new SignedSignatureProperties(true, sltSignCertificate);

            // Claimed roles in list order; skipped when the list is empty.
            if (sltClaimedRoles.Count > 0)
            {
                foreach (string s in sltClaimedRoles)
                {
                    sltSSP.AddClaimedRole(s);
                }
            }

            // Certified roles, added after the claimed roles.
            if (sltCertRoles.Count > 0)
            {
                foreach (string s in sltCertRoles)
                {
                    sltSSP.AddCertifiedRole(s);
                }

            }

            // The bare id ties this element to the IdXades reference.
            SignedProperties sltProps = new SignedProperties(IdXadesNH, sltSSP, sltDataProperties);
            QualifyingProperties sltQProp = new QualifyingProperties(Id);
            sltQProp.SetSignedProperties(sltProps);

            // wynikowy element obiektu XAdES

            xObject = new XadesObject(Id);

            // uzyskujemy skrót SignedProperties
            SHash = sltQProp.GetSignedHash(Algorithm, null);

            // Only the signed part is attached here; DefineObject adds the unsigned part.
            xObject.SetQualifyingProperties(sltQProp);
        }

        #endregion

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void Sign()
        {
            // xObject and SHash are prepared before the base signing uses them.
            GenerateXObject();
            base.Sign();
        }

        /// <summary>
        /// Przeprowadzenie operacji podpisywania dokumentu XML
        /// </summary>
        public void SignExternal()
        {
            // Same preparation before the external signing path.
            GenerateXObject();
            base.SignExternal();
        }

        /// <summary>
        /// Sprawdzenie podpisu XAdES-BES. Definicja właściwości podpisu XAdES na poziomie BES
        /// jest zawarta w funkcji wirtualnej DefineObject
        /// </summary>
        /// <returns>true, jeżeli podpis istnieje i jest prowidłowy, false jeśli podpis nie istnieje lub jest nieprawidłowy</returns>
        public bool Verify()
        {
            // Loads a fresh copy of the document with PreserveWhitespace so the XPath queries see
            // the exact text, whitespace included.
            SigDocument = new XmlDocument();
            SigDocument.PreserveWhitespace = true;
            SigDocument.LoadXml(Document.OuterXml);
            // Installs GenerateDefArchMaterial only when no archive-material generator has been
            // assigned.
            if (GenerateArchMaterial == null) GenerateArchMaterial = GenerateDefArchMaterial;

            // Runs after SigDocument and GenerateArchMaterial are ready; the level checks run only
            // on success and do not change the returned value.
            bool bResult = base.Verify();
            if (bResult)
            {
                CheckObjectElements();
                CheckLevelB();
                CheckLevelT();
                CheckLevelL();
                CheckLevelA();
            }
            return bResult;
        }

        #region =========== Metody wirtualne ===========

        /// <summary>
        /// Builds the unsigned properties, including the archive time-stamp, from the
        /// SignatureValue text and the Signature structure.
        /// </summary>
        protected override XadesObject DefineObject(string sSignatureValue, Signature sSignature)
        {
            // GetUnsignedElement either returns a new object or throws.
            UnsignedProperties sltUnsigned = GetUnsignedElement(sSignatureValue, sSignature);
            if (sltUnsigned != null)
            {
                xObject.SetUnsignedProperties(sltUnsigned);
            }
            return xObject;
        }

        /// <summary>
        /// Appends the SignedProperties reference with digest SHash and the exclusive
        /// canonicalisation transform.
        /// </summary>
        protected override void ReferenceItems(ref List<Reference> items)
        {
            Reference sltReference = new Reference(null, IdXades, NS_SignedProperties);
            sltReference.SetDigest(new DigestMethod(Algorithm), new DigestValue(SHash));
            Transform sltTransform = new Transform("http://www.w3.org/2001/10/xml-exc-c14n#");
            sltReference.AddTransform(sltTransform);

            items.Add(sltReference);
        }
        #endregion        

        #region ========== Metody Prywatne ==========

        /// <summary>
        /// Uzyskanie elementu UnsignedProperties, zawierającego definicje algorytmu XAdES-T
        /// </summary>
        /// <param name="sSignatureValue">Wartość klucza ze znacznika ds:SignatureValue</param>
        /// <param name="sSignature">Element strutktury typu Signature</param>
        /// <returns>Element zawierający Unsigned Properties. null jeżeli nie utworzono elementu w wyniku błędu</returns>
        private UnsignedProperties GetUnsignedElement(string sSignatureValue, Signature sSignature)
        {
            // Default reason, used if GenerateTSP leaves sError unchanged.
            string sError = "nieokreślony błąd";
            string sCanonicalization = "http://www.w3.org/2001/10/xml-exc-c14n#";
            List<X509Certificate2> TSPCerts = new List<X509Certificate2>();
            // First time-stamp: over the signature value, using exclusive canonicalisation.
            string szTstInfoValue = GenerateTSP(sCanonicalization, sSignatureValue, ref sError, ref TSPCerts);
            // A missing token stops here with an NGCException.
            if (String.IsNullOrEmpty(szTstInfoValue))
            {
                throw new NGCException("Nie udało się wygenerować znacznika czasu. Powód: " + sError);
            }

            // zaczynam składanie obiektu Unsigned Properties
            CanonicalizationMethod sltCanonMethod = new CanonicalizationMethod(sCanonicalization);
            // The signature time-stamp and certificate values must be set on sltUnsigProp before
            // GenerateMaterial, because the archive material includes them.
            SignatureTimeStamp sltSigTimestamp = new SignatureTimeStamp();
            EncapsulatedTimeStamp sltEncapsTmStmp = new EncapsulatedTimeStamp();
            sltEncapsTmStmp.SetTSPValue(szTstInfoValue);
            sltSigTimestamp.SetCanonicalizationMethod(sltCanonMethod);
            sltSigTimestamp.SetEncapsulatedTimeStamp(sltEncapsTmStmp);

            UnsignedSignatureProperties sltUnsigProp = new UnsignedSignatureProperties();
            sltUnsigProp.SetSignatureTimeStamp(sltSigTimestamp);

            // Time-stamp certificates go into CertificateValues, which becomes part of the archive
            // material.
            CertificateValues sltCertVals = new CertificateValues();
            foreach (X509Certificate2 x509Cert in TSPCerts)
            {
                sltCertVals.AddEncapsulatedX509Certificate(new EncapsulatedX509Certificate(x509Cert));
            }
            sltUnsigProp.SetCertificateValues(sltCertVals);

            // znacznik sltArchsig uzyskano w wyniku generacji materialu do archiwizacji. Teraz tworzymy obiekt
            // archiwalny z data znacznikiem

            string sArchMaterial = GenerateMaterial(sCanonicalization, sSignature, sltUnsigProp, xObject, null, false);

            // Passing null for sArchTSP includes any existing archive stamps; at this point
            // sltUnsigProp has none yet.
            if (!String.IsNullOrEmpty(sArchMaterial))
            {
                // Second time-stamp over the prepared material; the result is appended as the
                // archive time-stamp.
                ArchiveTimeStamp sltArch = GenerateArchiveTS(sArchMaterial, sCanonicalization);
                sltUnsigProp.SetArchiveTimeStamp(sltArch);
            }
            else
            {
                // Empty material throws a plain Exception, so no signature is produced without an
                // archive stamp.
                throw new Exception("Nie można przygotować materiału wsadowego do generacji archiwalnego znacznika czasu.");               
            }

            UnsignedProperties sltUnsigned = new UnsignedProperties(sltUnsigProp);

            return sltUnsigned;
        }

        /// <summary>
        /// Przygotowuje kanoniczną, łączną reprezentację wszystkich istotnych elementów podpisu do postaci
        /// XML, wykorzystywaną przy generowaniu archiwalnego znacznika czasu.
        /// </summary>
        /// <param name="canAlg">Metoda Canonicalizacji.</param>
        /// <param name="sSignature">Struktura Signature.</param>
        /// <param name="unsigTSP">Struktura unsigProps (niennna)</param>
        /// <param name="xObject">Obiekt Xades.</param>
        /// <param name="sArchTSP">Wartość ds:SignatureValue znacznika czasu w bieżącym XadesArchiveTimestamp podczas drugiego przebiegu.</param>
        /// <param name="bNoPrefix">True - usuwa prefiksy z nagłówków znaczników czasu.</param>
        /// <returns>Materiał wsadowy w kodowaniu UTF-8.</returns>
        private string GenerateMaterial(string canAlg, Signature sSignature,
            UnsignedSignatureProperties unsigTSP, XadesObject xObject, string sArchTSP, bool bNoPrefix)
        {

            // Collects the canonical form of each non-empty fragment; CanonizeDocument receives
            // this stream by ref.
            System.IO.Stream oStream = new System.IO.MemoryStream();

            string sItem = null;

            // The order is fixed: references, SignedInfo, the two signed-properties parts,
            // SignatureValue, signature time-stamps, CertificateValues, then archive stamps;
            // reordering changes the bytes and hence the stamped value.
            foreach (Reference rRef in sSignature.sigInfo.References)
            {
                sItem = rRef.GetXML(true);
                if (!String.IsNullOrEmpty(sItem))
                {
                    CanonizeDocument(canAlg, sItem, ref oStream);
                }
            }

            // SignedInfo follows its individual references.
            sItem = sSignature.sigInfo.GetXML(true);
            if (!String.IsNullOrEmpty(sItem))
            {
                CanonizeDocument(canAlg, sItem, ref oStream);
            }

            // First of the two signed-properties parts taken from xObject.
            sItem = xObject.QProp.sigProp.sigProp.GetXML(true);
            if (!String.IsNullOrEmpty(sItem))
            {
                CanonizeDocument(canAlg, sItem, ref oStream);
            }

            // Second signed-properties part, placed right after the first.
            sItem = xObject.QProp.sigProp.sigObj.GetXML(true);
            if (!String.IsNullOrEmpty(sItem))
            {
                CanonizeDocument(canAlg, sItem, ref oStream);
            }

            // SignatureValue element of the signature.
            sItem = sSignature.sigVal.GetXML(true);
            if (!String.IsNullOrEmpty(sItem))
            {
                CanonizeDocument(canAlg, sItem, ref oStream);
            }

            // bNoPrefix is passed only to the signature time-stamps; GenerateDefArchMaterial sets
            // it true and GetUnsignedElement sets it false.
            foreach (SignatureTimeStamp sstmp in unsigTSP.sigTSP)
            {
                sItem = sstmp.GetXML(true, bNoPrefix);
                if (!String.IsNullOrEmpty(sItem))
                {
                    CanonizeDocument(canAlg, sItem, ref oStream);
                }
            }

            // CertificateValues from the unsigned signature properties.
            sItem = unsigTSP.certVals.GetXML(true);
            if (!String.IsNullOrEmpty(sItem))
            {
                CanonizeDocument(canAlg, sItem, ref oStream);
            }

            // archsigTSP can be null, for example while the first archive stamp is still being
            // built.
            if (unsigTSP.archsigTSP != null)
            {
                foreach (ArchiveTimeStamp artmp in unsigTSP.archsigTSP)
                {
                    sItem = artmp.GetXML(true);
                    if (!String.IsNullOrEmpty(sItem))
                    {
                        // With sArchTSP empty, every archive stamp is included; otherwise a stamp
                        // whose XML contains that text is skipped, so the stamp being checked does
                        // not cover itself.
                        if (String.IsNullOrEmpty(sArchTSP) || !sItem.Contains(sArchTSP))
                        {
                            CanonizeDocument(canAlg, sItem, ref oStream);
                        }
                    }
                }
            }

            // oStream was created as a MemoryStream, so its full contents are read back as bytes.
            byte[] material = ((System.IO.MemoryStream)oStream).ToArray();
            
            // The bytes are decoded as UTF-8; GenerateDefArchMaterial encodes the string back to
            // UTF-8 bytes.
            return Encoding.UTF8.GetString(material);
        }

        /// <summary>
        /// Generateuje nadpisany znacznik czasu typu XadesArchiveTimeStamp.
        /// </summary>
        /// <param name="sSignatureMaterial">Materiał wsadowy dla znacznika czasu. Dokładnie ten sam, który był
        /// wykorzystany podczas kanonicznej serializacji podczas operacji przygotowania materiału do
        /// uzyskania znacznika czasu. Kodowanie UTF-8.</param>
        /// <param name="canAlg">Metoda serializacji kanonicznej.</param>
        /// <returns>Struktura XadesArchiveTimeStamp.</returns>
        private ArchiveTimeStamp GenerateArchiveTS(string sSignatureMaterial, string canAlg)
        {
            // Default reason, used if GenerateTSP does not set one.
            string sError = "nieokreślony błąd";
            List<X509Certificate2> TSPCerts = new List<X509Certificate2>();

            // Passes null as the canonicalisation method, because the material is already
            // canonicalised by GenerateMaterial.
            string szTstInfoValue = GenerateTSP(null, sSignatureMaterial, ref sError, ref TSPCerts);
            // A missing token throws a plain Exception with the reason.
            if (String.IsNullOrEmpty(szTstInfoValue))
            {
                throw new Exception("Nie udało się wygenerować archiwalnego znacznika czasu. Powód: " + sError);
            }

            // Records canAlg as the canonicalisation that produced the stamped material.
            CanonicalizationMethod sltCanonMethod = new CanonicalizationMethod(canAlg);
            EncapsulatedTimeStamp sltEncapsTmStmp = new EncapsulatedTimeStamp();
            sltEncapsTmStmp.SetTSPValue(szTstInfoValue);

            // Archive time-stamp with the canonicalisation method and the encapsulated token.
            ArchiveTimeStamp sltTmStmp = new ArchiveTimeStamp();
            sltTmStmp.SetCanonicalizationMethod(sltCanonMethod);
            sltTmStmp.SetEncapsulatedTimeStamp(sltEncapsTmStmp);

            return sltTmStmp;
        }

        /// <summary>
        /// Generuje element XML wg specyfikacji na podstawie podanego klucza.
        /// </summary>
        /// <param name="sCanAlg">Algorytm kanonizacji</param>
        /// <param name="sKeyWord">Klucz, zawierający ścieżkę XPath do danego elementu, np.:
        /// //ds:Signature/ds:SignedInfo/ds:Reference</param>
        /// <returns>Wynikowa wartość reprezentacji kanonicznej.</returns>
        private byte[] GenerateItem(string sCanAlg, string sKeyWord)
        {
            // Takes the first node matching the XPath in SigDocument, resolving prefixes through
            // XMLNs.
            XmlNode xmlNode = SigDocument.SelectSingleNode(sKeyWord, XMLNs);
            if (xmlNode != null)
            {
                // CRLF becomes LF before canonicalising, e.g. "a\r\nb" becomes "a\nb".
                string nodesString = xmlNode.OuterXml.Replace("\r\n", "\n");

                // Returns the canonical bytes of that single node; null when nothing matches.
                return CanonizeDocument(sCanAlg, nodesString);
            }
            return null;
        }

        /// <summary>
        /// Generuje element/y XML wg specyfikacji na podstawie podanego klucza.
        /// </summary>
        /// <param name="sCanAlg">Algorytm kanonizacji</param>
        /// <param name="sKeyWord">Klucz, zawierający ścieżkę XPath do danego elementu, np.:
        /// //ds:Signature/ds:SignedInfo/ds:Reference</param>
        /// <returns>Wynikowa wartość reprezentacji kanonicznej.</returns>
        private byte[] GenerateItems(string sCanAlg, string sKeyWord)
        {
            // Concatenates the canonical bytes of every match in document order; with no match the
            // result is an empty array.
            System.IO.MemoryStream oStream = new System.IO.MemoryStream();

            byte[] localAssembly = null;
            XmlNodeList nodeList = SigDocument.SelectNodes(sKeyWord, XMLNs);
            if (nodeList != null)
            {
                foreach (XmlNode xmlNode in nodeList)
                {
                    // Line endings are normalised the same way as in GenerateItem.
                    string nodesString = xmlNode.OuterXml.Replace("\r\n", "\n");
                    localAssembly = CanonizeDocument(sCanAlg, nodesString);
                    // Empty or null canonical output contributes nothing.
                    if (localAssembly != null && localAssembly.Length > 0)
                    {
                        oStream.Write(localAssembly, 0, localAssembly.Length);
                    }
                }
            }
            return oStream.ToArray();
        }

        /// <summary>
        /// Generuje element/y XML wg specyfikacji na podstawie podanego klucza.
        /// </summary>
        /// <param name="sCanAlg">Algorytm kanonizacji</param>
        /// <param name="sKeyWord">Klucz, zawierający ścieżkę XPath do danego elementu, np.:
        /// //ds:Signature/ds:SignedInfo/ds:Reference</param>
        /// <param name="sExclude">Łańcuch znaków, którego obecność w rekordzie wykluczy go z przetwarzania.</param>
        /// <returns>Wynikowa wartość reprezentacji kanonicznej.</returns>
        private byte[] GenerateItems(string sCanAlg, string sKeyWord, string sExclude)
        {
            // A null exclusion string contributes nothing for this XPath.
            if (sExclude == null)
            {
                return null;
            }

            System.IO.MemoryStream oStream = new System.IO.MemoryStream();

            byte[] localAssembly = null;
            // Matches are processed in document order.
            XmlNodeList nodeList = SigDocument.SelectNodes(sKeyWord, XMLNs);
            if (nodeList != null)
            {
                foreach (XmlNode xmlNode in nodeList)
                {
                    string nodesString = xmlNode.OuterXml.Replace("\r\n", "\n");

                    // One match containing sExclude discards the whole set, including bytes
                    // already written for earlier matches.
                    if (nodesString.Contains(sExclude))
                    {
                        return null;
                    }

                    // Canonicalises matches that do not contain the exclusion string.
                    localAssembly = CanonizeDocument(sCanAlg, nodesString);
                    if (localAssembly != null && localAssembly.Length > 0)
                    {
                        oStream.Write(localAssembly, 0, localAssembly.Length);
                    }
                }
            }
            // Returns the concatenated canonical bytes of all accepted matches.
            return oStream.ToArray();
        }

        /// <summary>
        /// Generuje reprezentację kanoniczną dokumentu w celu odłożenia jej do znacznika XAdES-Archive
        /// </summary>
        /// <param name="sCanAlg">Algorytm kanonizacji.</param>
        /// <param name="sArchTsp">Ciąg kodem XML zawierający istniejący XadesArchiveTimeStamp.</param>
        /// <returns>Kanoniczna reprezentacja do zachowania w TSP.</returns>
        private byte[] GenerateArchMaterialImpl(string sCanAlg, string sArchTsp)
        {
            // Builds the archive material straight from SigDocument through XPath queries, in the
            // order given below.
            System.IO.MemoryStream oStream = new System.IO.MemoryStream();

            byte[] localAssembly = null;

            // 6.4 Archive Time-Stamp rozdział 2.3.1

            // 1	The value of each ds:Reference element in the ds:SignedInfo element
            localAssembly = GenerateItems(sCanAlg, "//ds:Signature/ds:SignedInfo/ds:Reference");
            // References come first, concatenated in document order.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // 2	The ds:SignedInfo element
            localAssembly = GenerateItem(sCanAlg, "//ds:Signature/ds:SignedInfo");
            // The whole SignedInfo follows its references.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // 3	The ds:SignedProperties element
            localAssembly = GenerateItem(sCanAlg, "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties");
            // Signed signature properties.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Signed data object properties, after the signed signature properties.
            localAssembly = GenerateItem(sCanAlg, "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedDataObjectProperties");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }
        
            // 4	The ds:SignatureValue element
            localAssembly = GenerateItem(sCanAlg, "//ds:Signature/ds:SignatureValue");
            // SignatureValue element.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // 5	The unsigned signature properties contained in the xades:UnsignedSigProperties element,  excluding those unsigned signature properties starting with the xades:ArchiveTimeStamp element, in since this element will be added later.

            localAssembly = GenerateItems(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp");
            // All signature time-stamps, concatenated.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Single-node properties are added only when present; a missing node adds nothing.
            localAssembly = GenerateItem(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }
            
            // Revocation references, when present.
            localAssembly = GenerateItem(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Certificate values, when present.
            localAssembly = GenerateItem(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Revocation values, when present.
            localAssembly = GenerateItem(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Every SigAndRefsTimeStamp, concatenated.
            localAssembly = GenerateItems(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // Every RefsOnlyTimeStamp, concatenated.
            localAssembly = GenerateItems(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp");
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // znaczniki XAdESArchiveTimestamp zawierające podany ciąg wykluczają cały zestaw

            localAssembly = GenerateItems(sCanAlg,
                "//ds:Signature/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:XAdESArchiveTimestamp", sArchTsp);
            // Added only when sArchTsp is non-null and none of the archive stamps contains it.
            if (localAssembly != null && localAssembly.Length > 0)
            {
                oStream.Write(localAssembly, 0, localAssembly.Length);
            }

            // The concatenation of all parts found, in the order above.
            return oStream.ToArray();
        }

    #region ============== Metody archiwalne ==============

        /// <summary>
        /// Generuje reprezentację kanoniczną dokumentu w celu odłożenia jej do znacznika XAdES-Archive
        /// </summary>
        /// <param name="sCanAlg">Algorytm kanonizacji.</param>
        /// <param name="sArchTsp">Ciąg zawierający istniejący XadesArchiveTimeStamp.</param>
        /// <returns>Kanoniczna reprezentacja do zachowania w TSP.</returns>
        private byte[] GenerateDefArchMaterial(string sCanAlg, string sArchTsp)
        {
            // Builds the material from the parsed signature's own unsigned properties, with
            // prefixes removed from the time-stamps and the stamp containing sArchTsp left out,
            // then returns UTF-8 bytes.
            string rslt = GenerateMaterial(sCanAlg, xDSSignature, xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp, xDSSignature.ReferencedObject, sArchTsp, true);
            return Encoding.UTF8.GetBytes(rslt);
        }

        #endregion

        #endregion   
    }
}
