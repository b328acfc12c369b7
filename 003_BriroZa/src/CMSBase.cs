/*
 * Builds and checks CMS SignedData envelopes with BouncyCastle. For signing, Sign resets the
 * status and calls SignedDataSequence, which fills the SignedData fields through GetSeqElements;
 * GetData hashes the loaded content into MsgHASH, and GetSignerInfo either signs that digest
 * through KeyAccess or uses a signature supplied from outside. In the two-step path,
 * DaneDoZaszyfrowania returns the bytes to sign and Podpis then takes the finished signature, so
 * both calls must run on one instance and in that order. Verify parses an envelope with
 * CmsSignedData, checks each signer and leaves a reason in VerificationStatus; subclasses add
 * attributes and checks through virtual hooks, and GenerateTSP and VerifyTSP handle RFC 3161 time
 * stamps.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace BriroZa {
    /// <summary>
    /// Implements two-step IPodpisKrokowy signing on top of the one-shot Sign; the private fields
    /// below carry the data between the two steps.
    /// </summary>
    public class CMSBase : IPodpisKrokowy {
        /// <summary>
        /// Selects where GetData takes the content from: InternalMemory reads the whole file named
        /// in sFilename, and each of the other three matches one Load overload.
        /// </summary>
        public enum AccessType { InternalMemory, SpecifiedFileName, SpecifiedStream, SpecifiedMemory }
        // definicja metod użytkownika
        public delegate void MessageContentType(Stream dataStream);         // funkcja, która ma zostać wywołana z zawartością wiadomości poddaną przez podpisującego
        public delegate void ProcessDocumentType(string sFileName);         // funkcja, która ma przetworzyć plik - wywoływana w podpisie, weryfikacji i innych kulminacyjnych momentach złożonych operacji
        public delegate bool ValidateCertificateType(X509Certificate2 certificate);   // funkcja użytkownika - weryfikacja certyfikatu użytego do podpisu
                                                                            // ustawiana jako ValidateCertificate

        protected string sFilename;
        protected CryptAlgorithm CrAlgorithm = CryptAlgorithm.RSA;
        protected DigestAlorithms.DigestAlgorithm MSG_DAlgorithm = DigestAlorithms.DigestAlgorithm.SHA256;
        /// <summary>
        /// Holds the signing certificate and key; Init always replaces it with a new KeyAccess, and
        /// Verify overwrites its certificate with each certificate that verifies.
        /// </summary>
        protected KeyAccess SignCertificate = null;
        /// <summary>
        /// The outer ContentInfo built by Sign; it is null until then, and every Save overload and
        /// GetEnvelope encode it.
        /// </summary>
        protected DerSequence Envelope;
		/// <summary>
		/// Reason for the last failed check; Init, Load and Sign reset it to null, and only Verify
		/// sets it.
		/// </summary>
		protected string VerificationStatus = null;
        /// <summary>
        /// Content digest from the last Sign, exposed by GetMSGHash; in two-step mode it is the
        /// digest the caller passed to DaneDoZaszyfrowania.
        /// </summary>
        protected byte[] MsgHASH;
        protected AccessType DataAccessType = AccessType.InternalMemory;
        /// <summary>
        /// True when the envelope carries no content; Sign(bool) and DaneDoZaszyfrowania set it,
        /// and Verify reads it to decide whether a separate source file is needed.
        /// </summary>
        protected bool bMSGDetached;
        /// <summary>
        /// Copied from MSG_DAlgorithm only in Init, so a later SetMessageDigestAlgorithm leaves the
        /// time stamp digest unchanged.
        /// </summary>
        protected DigestAlorithms.DigestAlgorithm TSPDigestAlg;
        protected Stream m_Stream; // strumień, z którego dane będzie pobierał podpis
        protected string TSPAddress;
        protected string TSPPolicyOID;
        protected WebProxy TSPProxy;

        private byte[] xData;    // xData będzie przechowywać dane, na których będzie realizowany podpis
        public ValidateCertificateType ValidateCertificate = null;
        public MessageContentType MessageContent = null;
        public ProcessDocumentType ProcessDocument = null;
        /// <summary>
        /// State of two-step signing: skrot is the caller's content digest, skrotDoSzyfr the bytes
        /// handed back for signing, wlasciwosciDoSzyfr the signed attributes built for them, and
        /// szyfrogram the signature the caller returns. Once szyfrogram is set, GetData and
        /// GetSignature use these values and neither read nor sign the content.
        /// </summary>
        private byte[] skrot = null;
        private byte[] skrotDoSzyfr = null;
        private byte[] szyfrogram = null;
        private Asn1Object wlasciwosciDoSzyfr = null;

        /// <summary>
        /// Sets the source name without changing DataAccessType, so under the default
        /// InternalMemory the whole file is read when signing.
        /// </summary>
        public string PlikNazwa { set { sFilename = value; } }
        public DigestAlorithms.DigestAlgorithm AlgorytmSkrotu { set { MSG_DAlgorithm = value; } }
        public CryptAlgorithm AlgorytmSzyfru { set { CrAlgorithm = value; } }
        /// <summary>
        /// Parses the encoded certificate bytes into an X509Certificate2 and stores it in the
        /// existing KeyAccess.
        /// </summary>
        public byte[] Certyfikat { set { SignCertificate.SignCertificate = new X509Certificate2(value); } }
        /// <summary>
        /// The base setter ignores the value; the time stamp address comes from SetTSPAddress
        /// unless a subclass overrides this property.
        /// </summary>
        public virtual string TSPAdres { set { } }

        /// <summary>
        /// First step of two-step signing. It marks the envelope detached, keeps the caller's
        /// content digest, and lets GetSignedProperties build signed attributes around it; when the
        /// hook also returns their encoding in hash, that encoding is hashed with MSG_DAlgorithm
        /// and becomes the value to sign. Without signed attributes the content digest itself is
        /// returned. The result must be signed outside this class and passed to Podpis.
        /// </summary>
        public byte[] DaneDoZaszyfrowania(byte[] skrot)
        {
            bMSGDetached = true;
            skrotDoSzyfr = this.skrot = skrot;
            byte[] hash = null;
            // The hook can also replace skrotDoSzyfr through ref; the base hook returns null and
            // leaves both values untouched.
            wlasciwosciDoSzyfr = GetSignedProperties(ref skrotDoSzyfr, ref hash);
            if (wlasciwosciDoSzyfr != null && hash != null)
            {
                skrotDoSzyfr = DigestAlorithms.ComputeHash(this.MSG_DAlgorithm, hash);
            }
            return skrotDoSzyfr;
        }

        /// <summary>
        /// Second step: stores the external signature so that GetSignature embeds it unchanged,
        /// then builds and returns the envelope. DaneDoZaszyfrowania must run first, because
        /// GetData then takes the digest from skrot, which only that call sets.
        /// </summary>
        byte[] IPodpisKrokowy.Podpis(byte[] szyfrogram)
        {
            this.szyfrogram = szyfrogram; // ECDSA w CMS zostaje w postaci DER
            this.Sign();
            return this.GetEnvelope();
        }

        //*************************************************************
        // Konstruktory
        //*************************************************************
        public CMSBase() { this.Init(false); }
        public CMSBase(bool bDetached) { this.Init(bDetached); }

        /// <summary>
        /// Shared by both constructors; field initializers have already run, so TSPDigestAlg starts
        /// as SHA256.
        /// </summary>
        private void Init(bool bDetached) {
            VerificationStatus = null;
            SignCertificate = new KeyAccess();
            DataAccessType = AccessType.InternalMemory;
            TSPDigestAlg = MSG_DAlgorithm;
            TSPPolicyOID = null;
            bMSGDetached = bDetached;
        }

        public void SetSignatureAlgorithm(CryptAlgorithm cr) { CrAlgorithm = cr; }
        public void SetMessageDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg) { MSG_DAlgorithm = alg; }
        public void SetSigningCertificate(X509Certificate2 cer) { SignCertificate.SignCertificate = cer; }
        /// <summary>
        /// Loads an RSA key from a PKCS#12 file and passes the PIN directly.
        /// </summary>
        public void SetSigningCertificate(string sKeyFile, string pin) {
            SignCertificate.LoadRSAP12PrivateKey(sKeyFile, pin);
        }
        public void SetTSPDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg) { TSPDigestAlg = alg; }
        public void SetTSPAddress(string sUri) { TSPAddress = sUri; }
        public void SetWebProxy(WebProxy proxy) { TSPProxy = proxy; }
        public void SetTSPPolicyOID(string sOID) { TSPPolicyOID = sOID; }
        /// <summary>
        /// Copies the PIN into the static KeyAccess.sPIN, which all instances share, and then loads
        /// an ECDSA key from a PKCS#12 file; the load call itself receives no PIN.
        /// </summary>
        public void SetP12Key(string sKeyFile, string pin) {
            KeyAccess.sPIN = new SecureString();
            string str = pin;
            int ln = str.Length;
            for (int i = 0; i < ln; i++) {
                char chr = str[i];
                KeyAccess.sPIN.AppendChar(chr);
            }
            SignCertificate.LoadECDSAP12PrivateKey(sKeyFile);
        }

        //-------------------------------------------------------------
        public void Load(string FileName) {
            // Leaves m_Stream and xData as they were; Verify still prefers the file because it
            // checks sFilename first.
            this.sFilename = FileName;
            this.VerificationStatus = null;
            this.DataAccessType = AccessType.SpecifiedFileName;
        }

        public void Load(Stream str) {
            // Keeps the caller's stream without copying it, so the stream must stay open until
            // Sign or Verify, and Verify closes it.
            this.m_Stream = str;
            this.sFilename = null;
            this.VerificationStatus = null;
            this.DataAccessType = AccessType.SpecifiedStream;
        }

        public void Load(byte[] dat) {
            this.xData = dat;
            this.sFilename = null;
            this.m_Stream = null;
            this.VerificationStatus = null;
            this.DataAccessType = AccessType.SpecifiedMemory;
        }

        public void Save(string FileName) {
            // Only this overload checks for a missing envelope before encoding.
            if (this.Envelope == null) { throw new NGCException("Nie przygotowano koperty. Wywołaj metodę Sign."); }
            System.IO.File.WriteAllBytes(FileName, this.Envelope.GetEncoded());
        }
        public void Save(out byte[] Dane) {
            Dane = this.Envelope.GetEncoded();
        }
        public void Save(Stream str) {
            byte[] buf = this.Envelope.GetEncoded();
            str.Write(buf, 0, buf.Length);
        }
        //-------------------------------------------------------------
        public byte[] GetEnvelope() { return this.Envelope.GetEncoded(); }
        /// <summary>
        /// Uses the detached flag set by the constructor or by the last DaneDoZaszyfrowania or
        /// Sign(bool) call.
        /// </summary>
        public virtual void Sign() { Sign(bMSGDetached); }
        public X509Certificate2 GetCertificate() { return SignCertificate.SignCertificate; }
        /// <summary>
        /// Each call rebuilds Envelope from the current source, so content changed after Load is
        /// picked up by the next Sign.
        /// </summary>
        public virtual void Sign(bool bDetached) {
            bMSGDetached = bDetached;
            this.VerificationStatus = null;
            this.SignedDataSequence(out this.Envelope);
        }
        //-------------------------------------------------------------
        public virtual bool Verify() { return Verify(null); }
        /// <summary>
        /// Reads the envelope from the file, stream or byte array given to Load, in that order of
        /// preference, and checks it with BouncyCastle. A detached envelope needs the path of its
        /// source file; an attached one carries its content. Each certificate matching a signer
        /// must verify, then the attribute hooks run, and the ValidateCertificate callback decides
        /// last. Any failure returns false with a reason in VerificationStatus, and caught
        /// exceptions become such reasons.
        /// </summary>
        public virtual bool Verify(string MessageFileName) {
            try {
                bool bResult = false;
                CmsSignedData sd = null;
                Stream str = null;
                if (!string.IsNullOrEmpty(sFilename)) {
                    str = new FileStream(sFilename, FileMode.Open, FileAccess.Read);
                }
                else if (m_Stream != null) {
                    str = m_Stream;
                }
                else if (xData != null) {
                    str = new MemoryStream(xData);
                }

                if (bMSGDetached) {
                    // Without the source file the detached signature cannot be checked, so the
                    // method stops here after closing the envelope stream.
                    if (string.IsNullOrEmpty(MessageFileName)) {
                        if (str != null) { str.Close(); }
                        VerificationStatus = "Nie wskazano pliku źródłowego dla podpisu zewnętrznego.";
                        return false;
                    }
                    // ProcessDocument receives the path before the file is read, so it can act on
                    // the file first.
                    if (ProcessDocument != null) { ProcessDocument(MessageFileName); }
                    Stream mbuf = new MemoryStream(File.ReadAllBytes(MessageFileName)); // plik źródłowy zamknięty od razu po odczycie
                    // The source bytes are wrapped as processable content so that the library
                    // checks the detached signature against them.
                    sd = new CmsSignedData(new CmsProcessableInputStream(mbuf), str);
                    // jeżeli nie opatrzono podpisem zewnętrznym można jeszcze przeciągnąć dane z pliku źródłowego
                    if (sd.SignedContent != null) {
                        if (MessageContent != null) {
                            // Rewound so that the callback gets the content from its first byte,
                            // whatever position earlier reads left.
                            mbuf.Seek(0, SeekOrigin.Begin);
                            MessageContent(mbuf);
                        }
                    }
                }
                else {
                    // Attached case: the envelope alone must carry the content, and the status
                    // text treats a null SignedContent as a sign of a detached signature.
                    sd = new CmsSignedData(str);
                    if (sd.SignedContent == null) {
                        if (str != null) { str.Close(); }
                        VerificationStatus = "Nie znaleziono danych w pliku podpisu. Jeżeli to podpis zewnętrzny należy wskazać plik źródłowy w metodzie Verify.";
                        return false;
                    }
                    if (MessageContent != null) {
                        // The embedded content is copied into memory so the callback gets a
                        // seekable stream positioned at its start.
                        MemoryStream ms = new MemoryStream();
                        sd.SignedContent.Write(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        MessageContent(ms);
                    }
                }
                if (sd == null) {
                    if (str != null) { str.Close(); }
                    VerificationStatus = "Nie można utworzyć obiektu CmsSignedData.";
                    return false;
                }
                // lista certyfikatów
                IX509Store certList = sd.GetCertificates("Collection");
                if (certList == null) {
                    if (str != null) { str.Close(); }
                    VerificationStatus = "Kolekcja certyfikatów podpisu jest pusta.";
                    return false;
                }
                SignerInformationStore signers = sd.GetSignerInfos();
                if (signers == null) {
                    VerificationStatus = "Brak informacji o podpisie.";
                }
                else {
                    // Every certificate that matches a signer's identifier must verify, and the
                    // first failure stops both loops. If the first signer has no matching
                    // certificate, bResult is still false, so the loop ends and false is returned
                    // with no status text.
                    foreach (SignerInformation signer in signers.GetSigners()) {
                        foreach (Org.BouncyCastle.X509.X509Certificate cert in certList.GetMatches(signer.SignerID)) {
                            bResult = signer.Verify(cert);
                            if (!bResult) {
                                VerificationStatus = "Weryfikacja w oparciu o certyfikat podpisu dała wynik negatywny.";
                                break;
                            }
                            // The verified certificate becomes the instance's signing certificate,
                            // so GetCertificate and ValidateCertificate see the last one that
                            // verified.
                            SignCertificate.SignCertificate = new X509Certificate2(cert.GetEncoded());
                        }
                        if (!bResult) break;

                        string msg;
                        if (signer.SignedAttributes != null) {
                            // The base hooks accept everything; a subclass can check here with
                            // CheckLevelB, using the content digest the library computed.
                            if (!VerifySignedAttributes(signer.SignedAttributes.ToDictionary(), signer.GetContentDigest(), out msg)) {
                                VerificationStatus = msg;
                                bResult = false;
                                break;
                            }
                        }
                        if (bResult) {
                            if (signer.UnsignedAttributes != null) {
                                // Unsigned attributes receive the raw signature value, which is
                                // the input CheckLevelT hashes to match a time stamp.
                                if (!VerifyUnsignedAttributes(signer.UnsignedAttributes.ToDictionary(), signer.GetSignature(), out msg)) {
                                    VerificationStatus = msg;
                                    bResult = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Closes the envelope source, including a stream passed to Load.
                if (str != null) { str.Close(); }

                // The user callback runs only after all cryptographic checks pass; it can still
                // turn the result to false without setting a status.
                if (bResult && ValidateCertificate != null) {
                    bResult = ValidateCertificate(this.SignCertificate.SignCertificate);
                }
                return bResult;
            }
            catch (CmsException ce) {
                VerificationStatus = "Błąd walidacji. Wyjątek: " + ce.Message;
            }
            catch (CertificateExpiredException) {
                VerificationStatus = "Upłynął czas ważności certyfikatu, którym podpisano wiadomość.";
            }
            catch (CertificateNotYetValidException) {
                VerificationStatus = "Certyfikat, którym podpisano wiadomość nie jest jeszcze ważny.";
            }
            catch (Exception e) {
                VerificationStatus = "Błąd walidacji. Wyjątek: " + e.Message;
            }
            return false;
        }

        /// <summary>
        /// Hook for subclasses; the base version accepts any signed attributes. digest is the
        /// content digest computed during verification.
        /// </summary>
        protected virtual bool VerifySignedAttributes(IDictionary attr, byte[] digest, out string msg) {
            msg = null;
            return true;
        }

        /// <summary>
        /// Same hook for unsigned attributes; here digest holds the signature value, not a content
        /// digest.
        /// </summary>
        protected virtual bool VerifyUnsignedAttributes(IDictionary attr, byte[] digest, out string msg) {
            msg = null;
            return true;
        }

        public string GetVerificationStatusInfo() {
            return VerificationStatus;
        }

        /// <summary>
        /// Null until Sign runs.
        /// </summary>
        public byte[] GetMSGHash() {
            // wartość skrótu wiadomości otrzymuje się po wybraniu metody, która pobiera dane źródłowe
            // GetData, z parametrem wyjściowym tablica, do której skrót trafia
            return this.MsgHASH;
        }

//=============== Do stworzenia struktury =================================
        private void GetSeqElements(out Asn1EncodableVector vecSeqSig) {
            // Fills the SignedData fields in CMS order: version, digest algorithms, encapsulated
            // content, certificates and signer infos. GetData must run before GetSignerInfo
            // because it sets MsgHASH; MsgHASH is reset first so that a failed read leaves no
            // stale digest.
            vecSeqSig = new Asn1EncodableVector();
            vecSeqSig.Add(GetCMSVersion());
            vecSeqSig.Add(GetDigestSigMSG());
            this.MsgHASH = null;
            vecSeqSig.Add(GetData(ref this.MsgHASH));
            vecSeqSig.Add(GetSigningCertificate());
            vecSeqSig.Add(GetSignerInfo(this.MsgHASH));
        }

        /// <summary>
        /// Builds the single SignerInfo, wrapped in a SET: version, issuer and serial, digest
        /// algorithm, optional signed attributes, signature algorithm, signature and optional
        /// unsigned attributes. When signed attributes are present and GetSignedProperties returns
        /// their encoding in set, the signature covers the digest of that encoding instead of the
        /// content digest, as CMS prescribes. In two-step mode the attributes prepared by
        /// DaneDoZaszyfrowania are reused so that the external signature matches them.
        /// </summary>
        private DerSet GetSignerInfo(byte[] hash) {
            Asn1EncodableVector vecSig = new Asn1EncodableVector();
            vecSig.Add(GetCMSVersion());
            vecSig.Add(GetSignerIdent());
            vecSig.Add(GetDigestSigMSGSQ());
            byte[] set = null;
            Asn1Object signed = wlasciwosciDoSzyfr;
            if (signed == null)
            {
                signed = GetSignedProperties(ref hash, ref set);
            }
            if(signed != null) 
            {
                vecSig.Add(signed);
                if (set != null)
                {
                    if (this.wlasciwosciDoSzyfr == null)
                    {
                        hash = DigestAlorithms.ComputeHash(this.MSG_DAlgorithm, set);
                    }
                    else
                    {
                        hash = this.skrotDoSzyfr;
                    }
                }
            }
            vecSig.Add(GetSignatureAlg());
            byte[] signature = null;
            vecSig.Add(GetSignature(ref hash, out signature));
            // Passes the signature on so a subclass can add attributes over it, such as a time
            // stamp from GenerateTSP.
            Asn1Object unsigned = GetUnsignedProperties(signature);
            if (unsigned != null) { vecSig.Add(unsigned); }
            return new DerSet(new DerSequence(vecSig));
        }

        /// <summary>
        /// Checks the attributes a basic signed-attribute set must hold: a messageDigest equal to
        /// digest, a contentType, and a signingCertificate or signingCertificateV2. A mismatching
        /// digest fails at once, and missing attributes are reported in that order; for example, a
        /// good digest without contentType yields the ContentType message. A null attr fails with
        /// the MessageDigest message.
        /// </summary>
        protected bool CheckLevelB(IDictionary attr, byte[] digest, out string msg) {
            msg = null;
            bool bHasMessageDigest = false;
            bool bHasContentType = false;
            bool bHasSigningCertificate = false;
            bool bHasSigningCertificateV2 = false;
            if (attr != null) {
                foreach (DictionaryEntry v in attr) {
                    string key = v.Key.ToString();
                    if (key == "1.2.840.113549.1.9.4") { // 1 - skrót wiadomości
                        bHasMessageDigest = true;
                        // The expected value is rebuilt as a SET holding one OCTET STRING so that
                        // it can be compared with the attribute's values by ASN.1 equality.
                        DerSet mdig1 = new DerSet(new DerOctetString(digest));
                        Asn1Set mdig2 = (DerSet)((Org.BouncyCastle.Asn1.Cms.Attribute)v.Value).AttrValues;
                        if (mdig1.Equals(mdig2)) continue;
                        msg = "Skrót w atrybucie MesageDigest nie jest zgodny ze skrótem wiadomości.";
                        return false;
                    }
                    else if (key == "1.2.840.113549.1.9.3") { // 2 - typ wiadomości
                        bHasContentType = true;
                    }
                    else if (key == "1.2.840.113549.1.9.16.2.12") { // 3 - certyfikat, którym podpisano dokument (wariant SHA1)
                        bHasSigningCertificate = true;
                    }
                    else if (key == "1.2.840.113549.1.9.16.2.47") { // 4 - certyfikat, którym podpisano dokument (wariant SHA256)
                        bHasSigningCertificateV2 = true;
                    }                
                }
            }
            if (!bHasMessageDigest) { msg = "Brak atrybutu MessageDigest."; return false; }
            if (!bHasContentType) { msg = "Brak atrybutu ContentType."; return false; }
            if (!bHasSigningCertificateV2 && !bHasSigningCertificate) { msg = "Brak atrybutu SigningCertificateV2 (lub SigningCertificate)."; return false; }
            return true;
        }

        /// <summary>
        /// Looks for the signature time stamp attribute and passes the DER encoding of its first
        /// value, together with the signature bytes, to VerifyTSP. No attribute, or one with an
        /// empty value set, counts as valid; VerifyTSP reports failure by throwing rather than by
        /// returning false.
        /// </summary>
        protected bool CheckLevelT(IDictionary attr, byte[] bySignature, out string msg) {
            msg = null;
            if (attr != null) {
                foreach (DictionaryEntry v in attr) {
                    if (v.Key.ToString() == "1.2.840.113549.1.9.16.2.14") {   // znacznik czasu
                        Org.BouncyCastle.Asn1.Cms.Attribute stampAttr = (Org.BouncyCastle.Asn1.Cms.Attribute)v.Value;
                        if(stampAttr == null) {
                            msg = "Błąd walidacji znacznika czasu. Sekwencja znacznika czasu nie zawiera wartości."; 
                            return false;
                        }
                        Asn1Set attrValSet = (DerSet) stampAttr.AttrValues;
                        if(attrValSet == null) {
                            msg = "Błąd walidacji znacznika czasu. Sekwencja znacznika czasu nie zawiera wartości."; 
                            return false;
                        }
                        if (attrValSet.Count > 0) {
                            Asn1Encodable attrStamp = attrValSet[0];
                            if (attrStamp == null) { 
                                msg = "Błąd walidacji znacznika czasu. Zbiór ASN.1 nie zawiera spodziewanej sekwencji znacznika czasu.";
                                return false;
                            }
                            // The token is a ContentInfo sequence and is re-encoded so that
                            // VerifyTSP can parse it as a standalone CMS structure.
                            DerSequence set = (DerSequence) attrStamp;
                            return VerifyTSP(set.GetEncoded(), bySignature);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks an RFC 3161 token: it parses the token as CMS SignedData, verifies every signer
        /// against each matching embedded certificate and, when bySignature is given, compares the
        /// token's message imprint with a hash of those bytes. Every failure throws NGCException,
        /// wrapping the original exception where there is one, so a true return means all checks
        /// passed.
        /// </summary>
        public static bool VerifyTSP(byte[] byCMS, byte[] bySignature)
        {
            MemoryStream asnbuf = new MemoryStream(byCMS);
            try {
                // Interpretacja sekwencji jako CMS
                CmsSignedData cmsProt = new CmsSignedData(asnbuf);
                // Weryfikacja poprawności
                if (cmsProt == null) { throw new NGCException("Błąd walidacji znacznika czasu. Nierozpoznawalny format podpisu (oczekiwano koperty CMS)."); }
                // lista certyfikatów
                IX509Store certList = cmsProt.GetCertificates("Collection");
                if (certList == null) {
                    if (asnbuf != null) { asnbuf.Close(); }
                    throw new NGCException("Błąd walidacji znacznika czasu. Kolekcja certyfikatów podpisu jest pusta.");
                }
                SignerInformationStore signers = cmsProt.GetSignerInfos();
                if (signers == null) {
                    if (asnbuf != null) { asnbuf.Close(); }
                    throw new NGCException("Błąd walidacji znacznika czasu. Brak informacji o podpisie.");
                }
                foreach (SignerInformation signer in signers.GetSigners()) {
                    foreach (Org.BouncyCastle.X509.X509Certificate cert in certList.GetMatches(signer.SignerID)) {
                        if (!signer.Verify(cert)) {
                            if (asnbuf != null) { asnbuf.Close(); }
                            throw new NGCException("Błąd walidacji znacznika czasu. Weryfikacja w oparciu o certyfikat podpisu dała wynik negatywny.");
                        }
                    }
                }
                if (asnbuf != null) { asnbuf.Close(); }

                // Porównanie skrótu wiadomości
                if (bySignature != null) {
                    // The signed content of a time stamp token is the DER-encoded TSTInfo.
                    CmsProcessable body = cmsProt.SignedContent;
                    MemoryStream buf = new MemoryStream();
                    body.Write(buf);
                    buf.Seek(0, SeekOrigin.Begin);

                    // SHA1 is used only when no algorithm OID is found in the imprint.
                    DigestAlorithms.DigestAlgorithm digAlg = DigestAlorithms.DigestAlgorithm.SHA1;
                    byte[] digBytes = null;
                    Asn1InputStream asnBuf = new Asn1InputStream(buf);
                    // Sekwencja protokołu
                    DerSequence prot = new DerSequence(asnBuf.ReadObject());
                    if (prot != null) {
                        DerSequence signed = (DerSequence)prot[0];
                        // informacje o zastosowanej funkcji skrótu i skrótu wiadomości
                        int ii = 0;
                        // Only the third TSTInfo field, messageImprint, is inspected; it is a
                        // sequence of an algorithm identifier and the hashed message. For example,
                        // with a SHA-256 imprint the OID inside sets digAlg, and the OCTET STRING
                        // gives the 32 bytes of digBytes.
                        foreach (Asn1Encodable value in signed) {
                            if (ii++ != 2) continue;
                            if (value is Asn1Sequence) {
                                foreach (Asn1Encodable setencap1 in (Asn1Sequence)value) {
                                    if (setencap1 is DerSequence) {
                                        foreach (Asn1Encodable setencap2 in (Asn1Sequence)setencap1) {
                                            if (setencap2 is DerObjectIdentifier) {
                                                digAlg = DigestAlorithms.GetAlgForOid(((DerObjectIdentifier)setencap2).ToString());
                                            }
                                        }
                                        continue;
                                    }
                                    if (setencap1 is DerOctetString) {
                                        digBytes = ((DerOctetString)setencap1).GetOctets();
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // weryfikacja czy skrót obliczony dla przekazanych danych jest zgodny ze skrótem postu protokołu
                    byte[] hshBytes = DigestAlorithms.ComputeHash(digAlg, bySignature);
                    if (hshBytes == null) { throw new NGCException("Błąd walidacji znacznika czasu. Nie można wyliczyć skrótu wiadomości."); }
                    if (digBytes == null) { throw new NGCException("Błąd walidacji znacznika czasu. Nie można odnaleźć skrótu wiadomości wewnątrz znacznika czasu."); }
                    if (!hshBytes.SequenceEqual(digBytes)) { throw new NGCException("Błąd walidacji znacznika czasu. Wystąpiła różnica skrótów wiadomości ze skrótem ze znacznika czasu."); }
                }
                return true;
            }
            catch (CmsException ce) {
                throw new NGCException("Błąd walidacji znacznika czasu. Wyjątek: " + ce.Message, ce);
            }
            catch (CertificateExpiredException ce) {
                throw new NGCException("Błąd walidacji znacznika czasu. Upłynął czas ważności certyfikatu, którym podpisano znacznik.", ce);
            }
            catch (CertificateNotYetValidException ce) {
                throw new NGCException("Błąd walidacji znacznika czasu. Certyfikat, którym podpisano znacznik nie jest jeszcze ważny.", ce);
            }
            catch (Exception e) {
                throw new NGCException("Błąd walidacji znacznika czasu. Wyjątek: " + e.Message, e);
            }
        }

        /// <summary>
        /// Hook for signed attributes: it returns the attribute block to place in SignerInfo, may
        /// replace hash, and may set set to the bytes whose digest gets signed. The base version
        /// adds none.
        /// </summary>
        protected virtual Asn1Object GetSignedProperties(ref byte[] hash, ref byte[] set) {
            return null;
        }

        /// <summary>
        /// Hook for unsigned attributes built from the finished signature; null means none are
        /// added.
        /// </summary>
        protected virtual Asn1Object GetUnsignedProperties(byte[] signature) {
            return null;
        }

        /// <summary>
        /// Uses the external signature from Podpis when present, otherwise signs hash with the
        /// loaded key; either way the bytes go into the envelope as an OCTET STRING and back to the
        /// caller for the unsigned attributes.
        /// </summary>
        private DerOctetString GetSignature(ref byte[] hash, out byte[] signature) {
            signature = this.szyfrogram;
            if (signature == null)
            {
                signature = SignCertificate.SignNoDec(hash, MSG_DAlgorithm, CrAlgorithm);
            }
            return new DerOctetString(signature);
        }

        /// <summary>
        /// The OID combines the signature and digest algorithms; RSA identifiers carry an explicit
        /// NULL parameter and others carry none.
        /// </summary>
        private DerSequence GetSignatureAlg() {
            Asn1EncodableVector vecSeq = new Asn1EncodableVector();
            string oid = Utils.GetCryptAlgOID(CrAlgorithm, MSG_DAlgorithm);
            vecSeq.Add(new DerObjectIdentifier(oid));
            if(CrAlgorithm == CryptAlgorithm.RSA) { vecSeq.Add(DerNull.Instance); }
            return new DerSequence(vecSeq);
        }

        /// <summary>
        /// Identifies the signer by issuer name and serial number, which matches SignerInfo version
        /// 1 from GetCMSVersion.
        /// </summary>
        private DerSequence GetSignerIdent() {
            Asn1EncodableVector vecSeq = new Asn1EncodableVector();
            Org.BouncyCastle.X509.X509Certificate cert = SignCertificate.BCSignCertificate;
            Asn1Object der = Asn1Object.FromByteArray(cert.IssuerDN.GetDerEncoded());
            vecSeq.Add(der);
            DerInteger seri = new DerInteger(cert.SerialNumber);
            vecSeq.Add(seri);
            return new DerSequence(vecSeq);
        }

        private DerTaggedObject GetSigningCertificate() {
            if (SignCertificate == null) { throw new NGCException("Nie wskazano certyfikatu do podpisu."); }
            // Re-parsed from the raw DER so it embeds as an ASN.1 object in the [0] certificates
            // field of SignedData.
            Asn1Object certObject = Asn1Object.FromByteArray(SignCertificate.SignCertificate.GetRawCertData());
            return new DerTaggedObject(0, certObject);
        }

        /// <summary>
        /// Builds the encapsulated content info with the id-data type and returns the content
        /// digest through hash. In two-step mode it takes the caller's digest and embeds nothing.
        /// Otherwise it hashes the content from the source chosen by DataAccessType and, for an
        /// attached envelope, embeds the whole content as a [0] OCTET STRING, which for files and
        /// streams means reading the content a second time.
        /// </summary>
        private DerSequence GetData(ref byte[] hash) {
            var vecSeq = new Asn1EncodableVector(new DerObjectIdentifier("1.2.840.113549.1.7.1"));
            if (this.szyfrogram != null)
            {
                hash = this.skrot;
                return new DerSequence(vecSeq);
            }
            DerTaggedObject toData = null;
            byte[] sb = null;
            if (this.DataAccessType == AccessType.InternalMemory) {
                sb = this.GetMSGData();
                hash = DigestAlorithms.ComputeHash(this.MSG_DAlgorithm, sb);
            }
            else if (this.DataAccessType == AccessType.SpecifiedFileName) {
                FileStream fs = new FileStream(this.sFilename, FileMode.Open, FileAccess.Read);
                hash = DigestAlorithms.ComputeHash(this.MSG_DAlgorithm, fs, 4096);
                fs.Close();
            }
            else if (this.DataAccessType == AccessType.SpecifiedStream) {
                // GetMSGData rewinds this stream before embedding, so the embedded copy starts at
                // byte zero.
                hash = DigestAlorithms.ComputeHash(this.MSG_DAlgorithm, m_Stream, 4096);
            }
            else if (DataAccessType == AccessType.SpecifiedMemory) {
                sb = xData;
                hash = DigestAlorithms.ComputeHash(MSG_DAlgorithm, xData);
            }
            if (!this.bMSGDetached) {
                // Only file and stream sources leave sb null here; the other sources already hold
                // their bytes.
                if (sb == null) { sb = this.GetMSGData(); }
                DerOctetString dataOctS = new DerOctetString(sb);
                toData = new DerTaggedObject(0, dataOctS);
            }
            if (toData != null) {
                vecSeq.Add(toData);
            }
            else if (!this.bMSGDetached) {
                throw new NGCException("Nie osadzono danych źródłowych w kopercie.");
            }
            return new DerSequence(vecSeq);
        }

        /// <summary>
        /// Returns the whole content: a SpecifiedStream source is rewound and read to its length,
        /// and every other source reads the file in sFilename.
        /// </summary>
        private byte[] GetMSGData() {
            if (this.DataAccessType == AccessType.SpecifiedStream) {
                this.m_Stream.Seek(0, SeekOrigin.Begin);
                byte[] buf;
                int iteratorMax = 0;
                int lenOfStream = (int)this.m_Stream.Length;
                buf = new byte[lenOfStream];
                // Read may return fewer bytes than asked for, so the loop advances the offset
                // until the full length is in, and a zero return before that means the stream
                // ended early. For example, a 10000-byte stream read as 4096, 4096 and 1808 bytes
                // ends with iteratorMax at 10000.
                while (lenOfStream > 0) {
                    int iteratorAkt = this.m_Stream.Read(buf, iteratorMax, lenOfStream);
                    if (iteratorAkt == 0) { throw new NGCException("Napotkano na niespodziewany koniec strumienia."); }
                    iteratorMax += iteratorAkt;
                    lenOfStream -= iteratorAkt;
                }
                return buf;
            }
            return System.IO.File.ReadAllBytes(this.sFilename);
        }

        /// <summary>
        /// Version 1 is used for both SignedData and SignerInfo, matching the issuer-and-serial
        /// signer identifier.
        /// </summary>
        private DerInteger GetCMSVersion() {
            DerInteger der = new DerInteger(BigInteger.One);
            return der;
        }

        /// <summary>
        /// The digestAlgorithms SET of SignedData, holding one identifier whose parameters are an
        /// explicit NULL.
        /// </summary>
        private DerSet GetDigestSigMSG() {
            string signAlg = DigestAlorithms.GetOID(this.MSG_DAlgorithm);
            Asn1EncodableVector vecSeq = new Asn1EncodableVector();
            DerObjectIdentifier oid = new DerObjectIdentifier(signAlg);
            vecSeq.Add(oid);
            vecSeq.Add(DerNull.Instance);
            DerSequence seq = new DerSequence(vecSeq);
            DerSet tagObj = new DerSet(seq);
            return tagObj;
        }

        /// <summary>
        /// The same identifier without the SET, for the digestAlgorithm field of SignerInfo.
        /// </summary>
        private DerSequence GetDigestSigMSGSQ()
        {
            string signAlg = DigestAlorithms.GetOID(this.MSG_DAlgorithm);
            Asn1EncodableVector vecSeq = new Asn1EncodableVector();
            DerObjectIdentifier oid = new DerObjectIdentifier(signAlg);
            vecSeq.Add(oid);
            vecSeq.Add(DerNull.Instance);
            return new DerSequence(vecSeq);
        }

        /// <summary>
        /// Wraps the SignedData in the outer ContentInfo with the signed-data type and an explicit
        /// [0] tag; this is the object stored in Envelope.
        /// </summary>
        private void SignedDataSequence(out DerSequence derMain) {
            Asn1EncodableVector vecSeq0 = new Asn1EncodableVector();
            DerObjectIdentifier typeSignedData = new DerObjectIdentifier("1.2.840.113549.1.7.2");
            vecSeq0.Add(typeSignedData);

            Asn1EncodableVector vecSeq1 = new Asn1EncodableVector();
            GetSeqElements(out vecSeq1);
            DerSequence deContent = new DerSequence(vecSeq1);

            DerTaggedObject content0 = new DerTaggedObject(0, deContent);
            vecSeq0.Add(content0);

            derMain = new DerSequence(vecSeq0);
        }

        /// <summary>
        /// Requests an RFC 3161 time stamp over the hash of bySignature made with TSPDigestAlg,
        /// asking the authority to include its certificate and, if set, a policy. Returns the
        /// encoded token, or null with error holding the response status text or the exception
        /// message; error is overwritten even on success.
        /// </summary>
        protected byte[] GenerateTSP(byte[] bySignature,  ref string error) {
            try {
                byte[] hashedBA = DigestAlorithms.ComputeHash(TSPDigestAlg, bySignature);
                TimeStampRequestGenerator reqGenerator = new TimeStampRequestGenerator();
                reqGenerator.SetCertReq(true);
                if (!string.IsNullOrEmpty(TSPPolicyOID)) {
                    reqGenerator.SetReqPolicy(TSPPolicyOID);
                }
                
                byte[] reqData = reqGenerator.Generate(DigestAlorithms.GetOID(TSPDigestAlg), hashedBA).GetEncoded();
                Stream istrm = SendRequest(reqData);
                TimeStampResponse tspResp = new TimeStampResponse(istrm);
                istrm.Close();
                // The status string can describe a rejection, so it is kept even when no token
                // follows.
                error = tspResp.GetStatusString();

                if (tspResp.TimeStampToken != null) {
                    byte[] byRetVal = tspResp.TimeStampToken.GetEncoded();
                    if (byRetVal == null) { 
                        error = "Nie można pobrać tokenu znacznika czasu.";
                        return null;
                    }
                    return byRetVal;
                }
            }
            catch (Exception e) {
                error = e.Message;
            }
            return null;
        }

        /// <summary>
        /// Posts the DER request to TSPAddress with the time stamp query media type, through the
        /// proxy if one is set, and returns the buffered response body; the caller must close it,
        /// which GenerateTSP does after parsing.
        /// </summary>
        private Stream SendRequest(byte[] reqData)
        {

            HttpWebRequest reqTSP = (HttpWebRequest)WebRequest.Create(TSPAddress);
            reqTSP.Method = "POST";
            reqTSP.ContentType = "application/timestamp-query";
            reqTSP.ContentLength = reqData.Length;
            if (TSPProxy != null)
            {
                reqTSP.Proxy = TSPProxy;
            }

            //  Send the data.
            Stream postStream = reqTSP.GetRequestStream();
            postStream.Write(reqData, 0, reqData.Length);
            postStream.Close();

            //  Get response
            return new BufferedStream(((HttpWebResponse)reqTSP.GetResponse()).GetResponseStream());
        }
    }
}
