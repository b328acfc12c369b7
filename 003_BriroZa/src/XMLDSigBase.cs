/*
 * Builds and checks XML digital signatures (a ds:Signature element, optionally carrying a XAdES
 * object supplied by derived classes) over an XML document or over raw file data. One of the Load
 * overloads first fills Document, FileName, the access type and the shared namespace manager.
 * Sign, SignExternal, or the two-step pair DaneDoZaszyfrowania then IPodpisKrokowy.Podpis then
 * build a SignedInfo holding the data digest, obtain a signature value, attach the certificate
 * chain as KeyInfo, and let the ReferenceItems and DefineObject hooks add extra references and an
 * object. Verify tries the framework SignedXml check first and falls back to VerifySpc, which
 * recomputes every digest itself, while the CheckLevel methods inspect parsed XAdES properties and
 * GenerateTSP obtains timestamps over HTTP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.IO;
using System.Net;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

using System.Runtime.InteropServices;



namespace BriroZa
{
    /// <summary>
    /// Klasa bazowa dla wszystkich obiektów
    /// realizujących funkcje podpisu w standardzie XML.
    /// </summary>
    public class XMLDSigBase : XObject, IPodpisKrokowy
    {
        /// <summary>
        /// Records which Load or Save overload last supplied the data; detached Sign reads it to
        /// choose where the raw bytes to digest come from (the kept stream, a re-serialized
        /// Document, or the file at FileName).
        /// </summary>
        public enum AccessType { SpecifiedFileName, SpecifiedStream, SpecifiedXmlDocument }

        #region zmienne
        /// <summary>
        /// Ten delegat wywoływany jest wtedy gdy ustawiona jest metoda zewnętrzna SignExternal.
        /// </summary>
        public delegate string ExternalFileNameType();

        /// <summary>
        /// Ten delegat wywoływany jest wtedy gdy ustawiona jest metoda zewnętrzna SignExternal.
        /// </summary>
        public delegate byte[] ExternalHashType(DigestAlorithms.DigestAlgorithm alg);

        /// <summary>
        /// Ten delegat wywoływany jest wtedy gdy ustawiona jest metoda zewnętrzna SignExternal.
        /// </summary>
        public delegate string ExternalSignatureValueType(DigestAlorithms.DigestAlgorithm alg, byte[] hash);

        /// <summary>
        /// Ten delegat wywoływany jest wtedy gdy ustawiona jest metoda zewnętrzna SignExternal.
        /// </summary>
        public delegate void ExternalResultType(string sSignature);

        /// <summary>
        /// Ten delegat wywoływany jest wtedy gdy ustawiona jest metoda zewnętrzna SignExternal.
        /// </summary>
        public delegate byte[] ExternalCertificateType();

        /// <summary>
        /// Ten delegat wywoływany jest przy generacji materiału dowodowego do weryfikacji trwałości podpisu.
        /// </summary>
        public delegate byte[] GenerateArchMaterialType(string sCanAlg, string sArchTsp);

        /// <summary>
        /// Ten delegat wywoływany jest przy przyjęciu podpisu (PRZYJMIJ-PODPIS).
        /// </summary>
        public delegate bool ValidateCertificateType(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate);

        /// <summary>
        /// 32 hex digits from a fresh GUID in "N" format, created once per instance in Init and
        /// used to make Id unique.
        /// </summary>
        protected string GenID;
        /// <summary>
        /// Digest algorithm for references and SignedInfo; Init sets SHA256, and VerifySpc
        /// overwrites it from the parsed SignatureMethod, so after verification it reflects the
        /// checked signature rather than the caller's choice.
        /// </summary>
        protected DigestAlorithms.DigestAlgorithm Algorithm;
        /// <summary>
        /// Chooses the RSA or ECDSA branch in Podpis and VerifySpc; set by the setters or, during
        /// verification, by SetAlgorithmsOnSM.
        /// </summary>
        protected CryptAlgorithm CrAlgorithm;
        /// <summary>
        /// Obiekt zarządzający dostępem do elementu SigningCertificate (certyfikat klucza publicznego).
        /// </summary>
        public KeyAccess SignCertificate;
        /// <summary>
        /// When null, KeyInfo gets only the signing certificate; otherwise every certificate of
        /// this list is written in list order and the signing certificate is not added on its own,
        /// so the list must contain it.
        /// </summary>
        protected List<X509Certificate2> CertificateChain;
        /// <summary>
        /// Working document: before signing it holds the content, after an enveloped Sign the
        /// content plus appended signature, after a detached or binary Sign only the Signature
        /// element.
        /// </summary>
        protected XmlDocument Document;

        /// <summary>
        /// Id attribute passed to every Signature this instance builds, "Id-id" followed by GenID,
        /// so two instances never share it.
        /// </summary>
        protected string Id;
        /// <summary>
        /// Związany z atrybutem Id w elemencie ds:Reference.
        /// </summary>
        protected string RefId;
        /// <summary>
        /// False produces an enveloped signature (Signature appended inside the root, reference
        /// without URI); true produces a reference by file name. Verification code sets it to true
        /// when it finds the signature cannot be detached from the root or when the data lives in
        /// an external file.
        /// </summary>
        protected bool bDetached;
        /// <summary>
        /// SignedInfo built by the last Sign, SignExternal or DaneDoZaszyfrowania call; Podpis
        /// reads it, so DaneDoZaszyfrowania has to run first on the same instance.
        /// </summary>
        private SignedInfo xSignedInfo;
        private AccessType xAccessType;
        /// <summary>
        /// Obiekt Signature, w którym zbierane są wszystkie elementy składowe podpisu (ds:Signature).
        /// </summary>
        public Signature xDSSignature;
        /// <summary>
        /// Nazwa pliku, którego skrót jest obliczany i umieszczany w podpisie.
        /// </summary>
        protected string FileName;
        /// <summary>
        /// Strumień z danymi dokumentu do podpisania.
        /// </summary>
        private Stream xStream;
        /// <summary>
        /// Nazwa katalogu z którego skrót danych jest obliczany i umieszczany w podpisie.
        /// </summary>
        protected string DirectoryName;
        /// <summary>
        /// Obiekt przechowujący nazwę przestrzeni nazw i prefiks.
        /// </summary>
        protected XmlNamespaceManager XMLNs;
        /// <summary>
        /// Set when a detached Load cannot parse the input as XML; Sign then digests the raw bytes
        /// instead of a canonical XML form.
        /// </summary>
        protected bool bBinary;
        /// <summary>
        /// Copied from Algorithm in Init (SHA256), so later changes to Algorithm do not reach it;
        /// only SetTSPDigestAlgorithm changes it.
        /// </summary>
        protected DigestAlorithms.DigestAlgorithm TSPDigestAlg;
        /// <summary>
        /// Filled by SignaturePresent and GetSignature with the first ds:Signature found; Verify
        /// and RemoveSignatureBeforeSign then act on that node.
        /// </summary>
        private System.Xml.XmlNode SignatureNode;
        /// <summary>
        /// When true (the default), detached Sign percent-escapes the file name written into the
        /// reference URI and IsDocRef retries an unescaped name when looking for the referenced
        /// file.
        /// </summary>
        private bool bUseEscapeEncoding;
        /// <summary>
        /// Obiekt do obsługi rozszerzeń XAdES (zawierający rozszerzenia XAdES-T oraz XAdES-L lub XAdES-A).
        /// </summary>
        protected XadesObject xObject;
        /// <summary>
        /// Przechowuje role żądane przez podpisującego (ClaimedRoles elementu ds:Object).
        /// </summary>
        protected List<string> sltClaimedRoles;
        /// <summary>
        /// Przechowuje role podpisującego (CertifiedRoles elementu ds:Object).
        /// </summary>
        protected List<string> sltCertRoles;
        /// <summary>
        /// Adres serwera znacznika czasu.
        /// </summary>
        protected string TSPAddress;
        /// <summary>
        /// Identyfikator polityki znacznika czasu.
        /// </summary>
        protected string TSPPolicyOID;
        /// <summary>
        /// Proxy używane przy połączeniu z serwerem znacznika czasu.
        /// </summary>
        protected WebProxy TSPProxy;
        /// <summary>
        /// Zewnętrzna funkcja wyliczająca skrót z pliku, używana w przypadku usługi 
        /// BriroZaExternal.
        /// </summary>
        public ExternalHashType ExternalHash;
        /// <summary>
        /// Zewnętrzna funkcja wyliczająca wartość podpisu na postawie skrótu, używana w przypadku usługi 
        /// BriroZaExternal.
        /// </summary>
        public ExternalSignatureValueType ExternalSignatureValue;
        /// <summary>
        /// Zewnętrzna funkcja zwracająca podpisany dokument, używana w przypadku usługi 
        /// BriroZaExternal.
        /// </summary>
        public ExternalResultType ExternalResult;
        /// <summary>
        /// Zewnętrzna funkcja zwracająca certyfikat klucza publicznego, używana w przypadku 
        /// usługi BriroZaExternal.
        /// </summary>
        public ExternalCertificateType ExternalCertificate;
        /// <summary>
        /// Zewnętrzna funkcja zwracająca ścieżkę do pliku sygnowanego, używana w przypadku 
        /// usługi BriroZaExternal.
        /// </summary>
        public ExternalFileNameType ExternalFileName;
        /// <summary>
        /// Deleguje funkcję umożliwiającą wyliczenie materiału dowodowego przy podpisie trwałym.
        /// </summary>
        public GenerateArchMaterialType GenerateArchMaterial;
        /// <summary>
        /// Called by Verify only after the signature itself has passed; its return value becomes
        /// Verify's result, so it can veto but never turn a failure into success.
        /// </summary>
        public ValidateCertificateType ValidateCertificate;
        /// <summary>
        /// Tablica nazw dokumentu używana przez obiekt XMLDSigBase.
        /// </summary>
        public static XmlNameTable NTA;
        /// <summary>
        /// Used only by DaneDoZaszyfrowania as the reference URI in detached mode; Sign uses
        /// FileName instead.
        /// </summary>
        private string plikNazwa;
        #endregion

        #region properties
        /// <summary>
        /// Algorytm skrótu używany w podpisie.
        /// </summary>
        public DigestAlorithms.DigestAlgorithm AlgorytmSkrotu { set { Algorithm = value; } }

        /// <summary>
        /// Algorytm szyfru używany w podpisie.
        /// </summary>
        public CryptAlgorithm AlgorytmSzyfru { set { CrAlgorithm = value; } }

        /// <summary>
        /// Parses the given certificate bytes, replaces CertificateChain with the chain the
        /// platform builds for it, and only then makes it the signing certificate.
        /// </summary>
        public byte[] Certyfikat
        {
            set
            {
                X509Certificate2 cert = new X509Certificate2(value);
                cert = UstalLancuchWeryfikacji(cert);
                SignCertificate.SignCertificate = cert;
            }
        }

        /// <summary>
        /// Properity for the name of the signing file.
        /// </summary>
        public string PlikNazwa
        {
            set { plikNazwa = value; }
        }

        /// <summary>
        /// In this class the setter stores nothing, so setting it has no effect unless a derived
        /// class overrides it; SetTSPAddress is what fills TSPAddress here.
        /// </summary>
        public virtual string TSPAdres
        {
            set
            {
            }
        }

        /// <summary>
        /// Builds a chain for the certificate with the platform store and stores its elements as
        /// CertificateChain; any exception is swallowed, leaving CertificateChain unchanged, and
        /// the certificate itself is returned as given.
        /// </summary>
        private X509Certificate2 UstalLancuchWeryfikacji(X509Certificate2 certyfikat)
        {
            try
            {
                X509Chain ch = new X509Chain();
                ch.Build(certyfikat);

                // The Build result is not consulted, so the elements the chain object holds are
                // stored as they are; the platform lists them starting at the end-entity
                // certificate, which later makes it the first KeyInfo certificate that VerifySpc
                // takes as signer.
                SetCertificateChain(ch.ChainElements.Cast<X509ChainElement>().Select(e => e.Certificate).ToList());
            }
            catch
            {
                // brak akcji
            }
            return (certyfikat);
        }
        /// <summary>
        /// First step of two-step signing: skrot is the already computed digest of the signed data,
        /// and the method returns the digest of the canonical SignedInfo, the bytes an external
        /// device must sign. The SignedInfo is stored for Podpis. Example: with SHA256 a 32-byte
        /// skrot is wrapped in a Reference, SignedInfo is serialized, canonicalized with exclusive
        /// C14N and hashed to another 32 bytes.
        /// </summary>
        public virtual byte[] DaneDoZaszyfrowania(byte[] skrot)
        {

            Reference xReference = new Reference(RefId);
            // The detached URI is plikNazwa as given, without the escaping that Sign applies to
            // FileName.
            if (bDetached == true)
                xReference.SetURI(plikNazwa);
            xReference.SetDigest(new DigestMethod(Algorithm), new DigestValue(skrot));
            // Only an enveloped reference gets a Transform entry; a detached reference digests the
            // file bytes as they are.
            if (bDetached == false)
                xReference.AddTransform(new Transform());




            this.xSignedInfo = new SignedInfo();
            this.xSignedInfo.SetAlgorithm(Algorithm, CrAlgorithm);
            this.xSignedInfo.AddReference(xReference);


            // The document reference is added first, then whatever the overridable ReferenceItems
            // supplies, so the data reference always stays the first entry of SignedInfo.
            List<Reference> items = new List<Reference>();
            this.ReferenceItems(ref items);
            if (items.Count > 0)
            {
                foreach (Reference xRef in items)
                    this.xSignedInfo.AddReference(xRef);
            }
            string sSignedInfo = this.xSignedInfo.GetXML();
            // The SignedInfo text is wrapped in a Signature start and end tag that declares the
            // Prefix for the XMLDSig namespace, so prefixed markup parses and the //ds:SignedInfo
            // query can find it.
            string XmlSigDSns = "<" + this.Prefix + ":Signature " + "xmlns:" + this.Prefix + "=\"http://www.w3.org/2000/09/xmldsig#\">";
            //zmiana koncowek linii ( \r\n na \n )
            string sInput = sSignedInfo.Replace("\r\n", "\n");
            string sSigEnd = "</" + this.Prefix + ":Signature>";

            XmlDocument xDOC = new XmlDocument();

            // Whitespace is kept because any dropped space or line break would change the
            // canonical bytes and thus the digest the signer signs.
            xDOC.PreserveWhitespace = true;
            xDOC.LoadXml(XmlSigDSns + sInput + sSigEnd);

            XmlNamespaceManager xmlns = new XmlNamespaceManager(xDOC.NameTable);
            xmlns.AddNamespace("ds", NS_XmlDSig);
            XmlNode list = xDOC.SelectSingleNode("//ds:SignedInfo", xmlns);

            // A missing SignedInfo aborts with a plain Exception whose message is empty.
            if (list == null) throw new Exception("");


            // The SignedInfo element is re-read as a standalone document so canonicalization
            // covers only that element and not the temporary wrapper.
            string sSInfo = list.OuterXml.Replace("\r\n", "\n");// ( \r\n na \n )
            XmlDocument xDocSInfo = new XmlDocument();
            xDocSInfo.PreserveWhitespace = true;
            xDocSInfo.LoadXml(sSInfo);
            // Exclusive canonicalization without comments (the false argument); the same algorithm
            // must be named by SignedInfo for verifiers to reproduce these bytes.
            XmlDsigExcC14NTransform xDC14 = new XmlDsigExcC14NTransform(false);
            xDC14.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";



            xDC14.LoadInput(xDocSInfo);

            // GetOutput with typeof(Stream) yields a MemoryStream here, which is what allows the
            // cast and ToArray.
            byte[] buf = ((MemoryStream)xDC14.GetOutput(typeof(Stream))).ToArray();



            return (DigestAlorithms.ComputeHash(Algorithm, buf));
        }
        /// <summary>
        /// Second step of two-step signing: szyfrogram is the raw signature over the digest that
        /// DaneDoZaszyfrowania returned. The method wraps it with the stored SignedInfo and the
        /// certificates into a complete Signature, lets DefineObject add an object, and returns the
        /// Signature XML as UTF-8 bytes; it does not place it into Document.
        /// </summary>
        byte[] IPodpisKrokowy.Podpis(byte[] szyfrogram)
        {
            if (this.CrAlgorithm == CryptAlgorithm.ECDSA)
            {
                // An ECDSA value is reshaped by KeyAccess.DecodeECDSA, using the size
                // KeyAccess.RozmiarEC reports for the signing certificate's public key, before
                // Base64 encoding; RSA values are encoded unchanged.
                szyfrogram = KeyAccess.DecodeECDSA(szyfrogram, KeyAccess.RozmiarEC(this.SignCertificate.BCSignCertificate.GetPublicKey()));
            }



            X509Data xData = new X509Data();
            if (this.CertificateChain == null)
            {
                X509Certificate xCert = new X509Certificate(this.SignCertificate.SignCertificate);
                xData.Add(xCert);
            }
            else
            {
                foreach (X509Certificate2 xCertV in this.CertificateChain)
                {
                    X509Certificate xCert = new X509Certificate(xCertV);
                    xData.Add(xCert);
                }
            }

            KeyInfo xKeyInfo = new KeyInfo(xData);
            SignatureValue xSignValue = new SignatureValue();
            xSignValue.SValue = Convert.ToBase64String(szyfrogram);


            xDSSignature = new Signature(this.Id, this.xSignedInfo, xSignValue, xKeyInfo);

            // DefineObject receives the SignatureValue XML, which a derived class can use, for
            // example as timestamp input; the base hook returns null, giving a plain XMLDSig
            // signature without ds:Object.
            XadesObject xObj = this.DefineObject(xSignValue.GetXML(true), xDSSignature);
            if (xObj != null)
            {
                xDSSignature.SetDefineObject(xObj);
            }
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(xDSSignature.GetXML());
            return (buf);

        }
        /// <summary>
        /// Konstruktor obiektów sygnatury.
        /// </summary>
        public XMLDSigBase()
        {

            // Parameterless construction gives an enveloped signature; the other constructor
            // chooses detached mode explicitly.
            bDetached = false;
            Init();
        }
        /// <summary>
        /// Shared defaults for both constructors: every instance gets a new GenID and Id, while
        /// RefId is the same constant for all of them.
        /// </summary>
        private void Init()
        {
            GenID = System.Guid.NewGuid().ToString("N");
            RefId = "xml_ref_id";
            Id = "Id-id" + GenID;
            Algorithm = DigestAlorithms.DigestAlgorithm.SHA256;
            SignCertificate = new KeyAccess();
            sltClaimedRoles = new List<string>();
            sltCertRoles = new List<string>();
            bBinary = false;
            // Taken at this point, so the timestamp digest stays SHA256 unless
            // SetTSPDigestAlgorithm is called, whatever SetAlgorithms later chooses.
            TSPDigestAlg = this.Algorithm;
            bUseEscapeEncoding = true;
        }

        /// <summary>
        /// Konstruktor obiektów sygnatury.
        /// </summary>
        public XMLDSigBase(bool bDet)
        {
            bDetached = bDet;
            Init();
        }
        /// <summary>
        /// Roles are appended in call order and duplicates are kept; nothing in this class reads
        /// them, they are kept for derived classes building the XAdES object.
        /// </summary>
        public void AddClaimedRole(string role)
        {
            this.sltClaimedRoles.Add(role);
        }
        public void AddCertifiedRole(string role)
        {
            this.sltCertRoles.Add(role);
        }
        public void SetUseEscapeEncoding(bool bUse)
        {
            bUseEscapeEncoding = bUse;
        }
        /// <summary>
        /// Wczytuje dokument do podpisania.
        /// </summary>
        public void Load(string filename)
        {
            // Whitespace is preserved so digests match the file, and XmlResolver is null so DTDs
            // or external entities are not fetched. If parsing fails in detached mode the input is
            // treated as binary and Document becomes null; in enveloped mode the error is
            // rethrown.
            try
            {
                this.Document = new XmlDocument();
                this.Document.PreserveWhitespace = true;
                this.Document.XmlResolver = null;
                this.Document.Load(filename);
                // NTA is static, so every instance shares it and the most recent Load on any
                // instance wins.
                NTA = this.Document.NameTable;
                InitNS(NTA);
                xAccessType = AccessType.SpecifiedFileName;

            }
            catch (System.Exception er)
            {
                if (bDetached == true)
                {
                    bBinary = true;
                    this.Document = null;
                }
                else
                    throw er;
            }
            // Set after the try block, so even a binary detached input keeps its path and the
            // binary Sign branch can open it.
            FileName = filename;
        }
        /// <summary>
        /// Wczytuje dokument do podpisania ze strumienia pamięci.
        /// </summary>
        public void Load(Stream str, string filename)
        {
            // Same flow as the file overload, reading from the caller's stream; the stream is kept
            // because a detached Sign digests it again.
            try
            {
                xStream = str;
                this.Document = new XmlDocument();
                this.Document.PreserveWhitespace = true;
                this.Document.XmlResolver = null;
                this.Document.Load(xStream);
                NTA = this.Document.NameTable;
                InitNS(NTA);
                this.xAccessType = AccessType.SpecifiedStream;
            }
            catch (System.Exception er)
            {
                if (bDetached == true)
                {
                    bBinary = true;
                    this.Document = null;
                }
                else
                    throw er;
            }
            this.FileName = filename;
        }
        /// <summary>
        /// Wraps the bytes in a new MemoryStream and proceeds like the stream overload, including
        /// the fallback to binary mode when detached.
        /// </summary>
        public void Load(byte[] dat, string filename)
        {
            try
            {
                xStream = new MemoryStream(dat);
                this.Document = new XmlDocument();
                this.Document.PreserveWhitespace = true;
                this.Document.XmlResolver = null;
                this.Document.Load(xStream);
                NTA = this.Document.NameTable;
                InitNS(NTA);
                this.xAccessType = AccessType.SpecifiedStream;

            }
            catch (System.Exception er)
            {
                if (bDetached == true)
                {
                    bBinary = true;
                    this.Document = null;
                }
                else
                    throw er;
            }
            this.FileName = filename;
        }
        public void Load(XmlDocument doc)
        {
            this.Document = doc;
            this.Document.PreserveWhitespace = true;
            NTA = this.Document.NameTable;
            InitNS(NTA);
            if (!string.IsNullOrEmpty(doc.BaseURI))
                this.FileName = doc.BaseURI.Replace("file:///", "");

            xAccessType = AccessType.SpecifiedXmlDocument;
        }
        /// <summary>
        /// Registers the XMLDSig prefix and both XAdES prefixes on the given name table; every
        /// XPath query on Document depends on this manager.
        /// </summary>
        private void InitNS(XmlNameTable table)
        {
            XMLNs = new XmlNamespaceManager(table);
            XMLNs.AddNamespace(Prefix, NS_XmlDSig);
            XMLNs.AddNamespace(XAdES_Prefix, NS_Xades132);
            XMLNs.AddNamespace(XAdES141_Prefix, NS_Xades141);
        }
        /// <summary>
        /// Wczytuje obiekt do podpisania.
        /// </summary>
        public void LoadNode(XmlNode nod, string sDirectory)
        {
            // DirectoryName is where IsDocRef looks for referenced files when FileName is empty.
            // This path sets neither FileName nor the access type, so a detached Sign afterwards
            // has no file name to use.
            this.DirectoryName = sDirectory;
            this.Document = new XmlDocument();
            this.Document.PreserveWhitespace = true;
            this.Document.Load(new XmlNodeReader(nod));
            NTA = this.Document.NameTable;
            InitNS(NTA);
        }

        /// <summary>
        /// Sprawdza czy obiekt Document (załadowany w Load) posiada podpis.
        /// </summary>
        private System.Boolean SignaturePresent()
        {
            // Takes the first ds:Signature in document order anywhere in the tree, not only a
            // child of the root; XMLNs must already be initialized.
            SignatureNode = Document.SelectSingleNode("//ds:Signature", XMLNs);
            if (SignatureNode != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Zwraca podpis (Signature) z obiektu Document (załadowany w Load).
        /// </summary>
        public string GetSignature()
        {
            // Returns null when no document is loaded or no signature is found; otherwise the
            // signature's full XML, with the namespace manager created on demand.
            string sRes = null;
            if (this.Document != null)
            {
                if (XMLNs == null)
                    InitNS(Document.NameTable);
                this.SignatureNode = Document.SelectSingleNode("//ds:Signature", XMLNs);
                if (SignatureNode != null)
                    sRes = SignatureNode.OuterXml;
            }
            return (sRes);
        }
        /// <summary>
        /// Zapisuje obiekt Document (załadowany w Load) do pliku.
        /// </summary>
        public void Save(string filename)
        {
            // Does nothing when no document is loaded; otherwise the written file becomes
            // FileName, so a later detached Sign reads it back from disk.
            if (this.Document != null)
            {
                this.Document.Save(filename);
                this.FileName = filename;
                xAccessType = AccessType.SpecifiedFileName;
            }
        }
        /// <summary>
        /// Zapisuje obiekt Document (załadowany w Load) do strumienia pamięci.
        /// </summary>
        public void Save(Stream str)
        {
            // Clears FileName, so a following detached Sign without another Load throws for a
            // missing file name.
            if (this.Document != null)
            {
                Document.Save(str);
                this.FileName = "";
                xAccessType = AccessType.SpecifiedStream;
            }
        }
        /// <summary>
        /// Zapisuje obiekt Document (załadowany w Load) do strumienia Dane.
        /// </summary>
        public void Save(out byte[] Dane)
        {
            // Dane stays null when no document is loaded; otherwise it gets the serialized
            // document and FileName is cleared as in the stream overload.
            Dane = null;
            if (this.Document != null)
            {
                MemoryStream str = new MemoryStream();
                Document.Save(str);
                this.FileName = "";
                Dane = str.ToArray();
                xAccessType = AccessType.SpecifiedStream;
            }

        }
        /// <summary>
        /// Hands out the working document itself, not a copy.
        /// </summary>
        public void Save(out XmlDocument document)
        {
            document = Document;
        }

        /// <summary>
        /// Ustawia algorytm skrótu (alg) dla podpisu i algorytm szyfru (crp) dla podpisu.
        /// </summary>
        public void SetAlgorithms(DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm crp)
        {
            // Sets both algorithms together; VerifySpc overwrites them from the signature being
            // checked.
            Algorithm = alg;
            CrAlgorithm = crp;
        }
        /// <summary>
        /// Ustawia certyfikat do podpisu.
        /// </summary>
        public void SetSigningCertificate(X509Certificate2 cer)
        {
            this.SignCertificate.SignCertificate = cer;
        }
        /// <summary>
        /// Wczytuje certyfikat i klucz prywatny RSA z pliku PKCS#12.
        /// </summary>
        public void SetSigningCertificate(string sKeyFile, string pin)
        {
            // Certificate and RSA key loading from the PKCS#12 file is done by KeyAccess.
            this.SignCertificate.LoadRSAP12PrivateKey(sKeyFile, pin);
        }

        /// <summary>
        /// The PIN is copied character by character into a new static SecureString on KeyAccess,
        /// shared by all instances and kept after the call, and then the ECDSA key is loaded from
        /// the file.
        /// </summary>
        public void SetP12Key(string sKeyFile, string pin)
        {
            KeyAccess.sPIN = new System.Security.SecureString();
            foreach (char c in pin)
            {
                KeyAccess.sPIN.AppendChar(c);
            }
            this.SignCertificate.LoadECDSAP12PrivateKey(sKeyFile);
        }
        /// <summary>
        /// Stores the caller's list itself; later changes to that list show up in the next
        /// signature.
        /// </summary>
        public void SetCertificateChain(List<X509Certificate2> list)
        {
            this.CertificateChain = list;
        }
        public X509Certificate2 GetCertificate()
        {
            return this.SignCertificate.SignCertificate;
        }
        /// <summary>
        /// Sprawdza czy obiekt sygnatury zawiera wszystkie elementy składowe.
        /// </summary>
        /// <param name="bUnsigned">UnsignedProperties</param>
        /// <exception cref="NGCException"></exception>
        protected void CheckObjectElements(bool bUnsigned)
        {

            // Walks Signature, Object, QualifyingProperties, SignedProperties and
            // SignedSignatureProperties in that order and throws for the first one missing;
            // UnsignedProperties is demanded only when bUnsigned is true. The CheckLevel methods
            // dereference this chain without checks, so this must pass first.
            if (this.xDSSignature == null)
                throw new BriroZa.NGCException("Błąd parsowania dokumentu XML. Nie znaleziono elementu Signature.");

            if (this.xDSSignature.ReferencedObject == null)
                throw new BriroZa.NGCException("Błąd walidacji XAdES. Nie znaleziono elementu Object.");

            if (this.xDSSignature.ReferencedObject.QProp == null)
                throw new BriroZa.NGCException("Błąd walidacji XAdES. Nie znaleziono elementu QualifyingProperties.");

            if (this.xDSSignature.ReferencedObject.QProp.sigProp == null)
                throw new BriroZa.NGCException("Błąd walidacji XAdES. Nie znaleziono elementu SignedProperties.");

            if (this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp == null)
                throw new BriroZa.NGCException("Błąd walidacji XAdES. Nie znaleziono elementu SignedSignatureProperties.");
            if (bUnsigned == true)
                if (this.xDSSignature.ReferencedObject.QProp.unsigProp == null)
                    throw new BriroZa.NGCException("Błąd walidacji XAdES. Nie znaleziono elementu UnsignedProperties.");

        }
        /// <summary>
        /// Same check without requiring UnsignedProperties.
        /// </summary>
        protected void CheckObjectElements()
        {
            CheckObjectElements(false);
        }
        /// <summary>
        /// Checks the basic level: a present SigningTime must not be empty, and each CertDigest in
        /// SigningCertificate must match one KeyInfo certificate. Example: a CertDigest using
        /// SHA-256 and two KeyInfo certificates; each certificate's decoded bytes are hashed with
        /// SHA-256, and if the second one's Base64 hash equals DValue.Hash the loop stops there,
        /// otherwise the method throws.
        /// </summary>
        protected void CheckLevelB()
        {
            if (this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigTime != null)
            {
                if (String.IsNullOrEmpty(this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigTime.SigDate))
                    throw new NGCException("Wartość elementu SigningTime nie może być pusta.");
            }
            //poziom B
            if (this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigCert != null)
            {
                if (this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigCert.xCert.Count > 0)
                {
                    foreach (Cert vCert in this.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigCert.xCert)
                    {
                        if (vCert == null)
                            throw new NGCException("Wartość elementu Cert nie może być pusta.");
                        if (vCert.cDig != null)
                        {
                            if (vCert.cDig.DValue != null && vCert.cDig.Method != null)
                            {
                                bool bFound = false;
                                foreach (X509Certificate certV in this.xDSSignature.kInfo.xData.Certificates)
                                {
                                    if (certV != null)
                                    {

                                        // These checks sit inside the loop, so they run only when
                                        // KeyInfo holds at least one non-null certificate; with no
                                        // certificates bFound stays false and the not-found
                                        // exception is raised.
                                        if (String.IsNullOrEmpty(vCert.cDig.Method.Algorithm) == true)
                                            throw new NGCException("Wartość elementu DigestMethod w elemencie CertDigest nie może być pusta.");
                                        if (String.IsNullOrEmpty(certV.CertificateValue) == true)
                                            throw new NGCException("Wartość elementu DigestValue w elemencie CertDigest nie może być pusta.");
                                        string hashCalc = Convert.ToBase64String(DigestAlorithms.ComputeHash(DigestAlorithms.GetDigestAlgorithm(vCert.cDig.Method.Algorithm), Convert.FromBase64String(certV.CertificateValue)));
                                        if (hashCalc == vCert.cDig.DValue.Hash)
                                        {
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound == false)
                                    throw new NGCException("Element SigningCertificate o skrócie " + vCert.cDig.DValue.Hash + " nie został odnaleziony w kolekcji certyfikatów elementu KeyInfo.");
                            }
                        }
                        // Issuer name and serial number are only checked for being non-empty; they
                        // are not compared with any certificate.
                        if (vCert.isSer != null)
                        {
                            if (vCert.isSer.x509issuername != null && vCert.isSer.x509serial != null)
                            {
                                if (String.IsNullOrEmpty(vCert.isSer.x509issuername.Issuer) == true)
                                    throw new NGCException("Wartość elementu X509IssuerName nie może być pusta.");
                                if (String.IsNullOrEmpty(vCert.isSer.x509serial.Serial) == true)
                                    throw new NGCException("Wartość elementu X509SerialNumber nie może być pusta.");
                            }

                        }
                    }
                }
            }

        }
        /// <summary>
        /// For each SignatureTimeStamp, the SignatureValue element is canonicalized and passed with
        /// the decoded token to CMSBase.VerifyTSP, which decides whether the stamp covers those
        /// bytes. The canonicalization algorithm is taken from the stamp's own
        /// CanonicalizationMethod, else from SignedInfo, else exclusive C14N.
        /// </summary>
        protected void CheckLevelT()
        {
            if (this.xDSSignature.ReferencedObject.QProp.unsigProp != null)
            {
                if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp != null)
                {
                    if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.sigTSP != null)
                    {

                        foreach (SignatureTimeStamp timeStamp0 in this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.sigTSP)
                        {
                            if (string.IsNullOrEmpty(timeStamp0.EncTSP.EncodedTSP) == true)
                                throw new NGCException("Błąd walidacji znacznika czasu. Wartość elementu EncapsulatedTimeStamp nie może być pusta.");
                            // The SignatureValue XML is produced the same way as the text handed
                            // to DefineObject while signing, so a stamp made over that text can be
                            // reproduced here.
                            string sSignatureValue = this.xDSSignature.sigVal.GetXML(true);
                            if (this.xDSSignature != null && this.xDSSignature.sigVal != null && string.IsNullOrEmpty(sSignatureValue) == true)
                                throw new NGCException("Błąd walidacji znacznika czasu. Wartość elementu SignatureValue nie może być pusta.");
                            string tspCanAlg = null;
                            if (timeStamp0 != null && timeStamp0.CNMethod != null && string.IsNullOrEmpty(timeStamp0.CNMethod.Algorithm) == false)
                                tspCanAlg = timeStamp0.CNMethod.Algorithm;
                            if (string.IsNullOrEmpty(tspCanAlg) == true)
                                if (this.xDSSignature != null && this.xDSSignature.sigInfo != null && this.xDSSignature.sigInfo.cMethod != null && string.IsNullOrEmpty(this.xDSSignature.sigInfo.cMethod.Algorithm) == false)
                                    tspCanAlg = this.xDSSignature.sigInfo.cMethod.Algorithm;
                            if (string.IsNullOrEmpty(tspCanAlg) == true)
                                tspCanAlg = "http://www.w3.org/2001/10/xml-exc-c14n#";
                            byte[] tsp = Convert.FromBase64String(timeStamp0.EncTSP.EncodedTSP);
                            byte[] docCan = this.CanonizeDocument(tspCanAlg, sSignatureValue);
                            if (CMSBase.VerifyTSP(tsp, docCan) == false)
                                throw new NGCException("Błąd walidacji znacznika czasu. Wartość skrótu z elementu SignatureValue jest różna od skrótu sygnatury w znaczniku.");
                        }
                    }
                }
            }
        }
        /// <exception cref="NGCException"></exception>
        protected void CheckLevelL()
        {
            // Every EncapsulatedX509Certificate must be non-empty, valid Base64 and parse as a
            // certificate; decoding or parsing errors become one NGCException, and the parsed
            // certificate is not used further. A missing or empty list passes.
            if (this.xDSSignature.ReferencedObject.QProp.unsigProp != null)
            {
                if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp != null)
                {
                    if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.certVals != null)
                    {
                        if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.certVals.lstCertificateValues != null && this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.certVals.lstCertificateValues.Count > 0)
                        {
                            foreach (EncapsulatedX509Certificate item in this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.certVals.lstCertificateValues)
                            {
                                if (string.IsNullOrEmpty(item.X509CertificateValue) == true)
                                    throw new NGCException("Błąd walidacji kolekcji certytfikatów. Wartość pola EncapsulatedX509Certificate jest pusta.");
                                try
                                {
                                    byte[] certBin = Convert.FromBase64String(item.X509CertificateValue);
                                    X509Certificate2 cert = new X509Certificate2(certBin);
                                }
                                catch
                                {
                                    throw new NGCException("Błąd walidacji kolekcji certytfikatów. Certyfikat w polu EncapsulatedX509Certificate posiada błędny format.");
                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// For each ArchiveTimeStamp the canonicalization algorithm is chosen as in CheckLevelT.
        /// The data covered by the token comes from the GenerateArchMaterial delegate, called with
        /// that algorithm and the stamp's Base64 value; without the delegate null data is passed
        /// and CMSBase.VerifyTSP decides what can still be checked.
        /// </summary>
        protected void CheckLevelA()
        {
            if (this.xDSSignature.ReferencedObject.QProp.unsigProp != null)
            {
                if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp != null)
                {
                    if (this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.archsigTSP != null && this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.archsigTSP.Count > 0)
                    {

                        foreach (ArchiveTimeStamp archTS in this.xDSSignature.ReferencedObject.QProp.unsigProp.UnsProp.archsigTSP)
                        {
                            if (archTS != null)
                            {
                                if (archTS.EncTSP != null)
                                {
                                    if (string.IsNullOrEmpty(archTS.EncTSP.EncodedTSP) == true)
                                        throw new NGCException("Błąd walidacji znacznika czasu. Wartość elementu ArchiveTimeStamp nie może być pusta.");
                                }
                            }
                            string tspCanAlg = null;
                            if (archTS != null && archTS.CNMethod != null && string.IsNullOrEmpty(archTS.CNMethod.Algorithm) == false)
                                tspCanAlg = archTS.CNMethod.Algorithm;

                            if (string.IsNullOrEmpty(tspCanAlg) == true)
                                if (this.xDSSignature != null && this.xDSSignature.sigInfo != null && this.xDSSignature.sigInfo.cMethod != null && string.IsNullOrEmpty(this.xDSSignature.sigInfo.cMethod.Algorithm) == false)
                                    tspCanAlg = this.xDSSignature.sigInfo.cMethod.Algorithm;


                            if (string.IsNullOrEmpty(tspCanAlg) == true)
                                tspCanAlg = "http://www.w3.org/2001/10/xml-exc-c14n#";
                            byte[] tsp = Convert.FromBase64String(archTS.EncTSP.EncodedTSP);

                            if (GenerateArchMaterial != null)
                            {
                                byte[] docCan = this.GenerateArchMaterial(tspCanAlg, archTS.EncTSP.EncodedTSP);
                                if (CMSBase.VerifyTSP(tsp, docCan) == false)
                                    throw new NGCException("Błąd walidacji znacznika czasu. Wartość skrótu z elementu SignatureValue jest różna od skrótu sygnatury w znaczniku.");
                            }
                            else
                            {
                                if (CMSBase.VerifyTSP(tsp, null) == false)
                                    throw new NGCException("Błąd walidacji znacznika czasu. Wartość skrótu z elementu SignatureValue jest różna od skrótu sygnatury w znaczniku.");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Invokes the framework's non-public SignedXml instance method CheckDigestedReferences by
        /// reflection; any failure, such as the method not existing or throwing, yields false. True
        /// means every reference digest matched even though the full signature check failed.
        /// </summary>
        private bool CheckDigestedReferences(SignedXml dox)
        {
            try
            {
                System.Type t = typeof(SignedXml);
                System.Reflection.MethodInfo mi = t.GetMethod("CheckDigestedReferences", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                object oRes = mi.Invoke(dox, null);
                return Convert.ToBoolean(oRes);
            }
            catch
            {
                return (false);
            }
        }
        /// <summary>
        /// Uses ExtenderSigXml on Document to check the first ds:Signature with the framework;
        /// exceptions from CheckSignature count as failure. When the check fails, bRef reports
        /// whether the references alone still match. Without a document or signature, or on any
        /// other exception, false is returned with bRef false.
        /// </summary>
        private bool XMLDSIG_Verify(out bool bRef)
        {
            bRef = false;
            try
            {
                if (this.Document != null)
                {
                    ExtenderSigXml signedXML = new ExtenderSigXml(this.Document);
                    XmlNode signatureNode = this.Document.SelectSingleNode("//ds:Signature", XMLNs);
                    if (signatureNode != null)
                    {
                        signedXML.LoadXml((XmlElement)signatureNode);

                        bool bRes = false;
                        try
                        {
                            bRes = signedXML.CheckSignature();
                        }
                        catch
                        {
                            // brak akcji
                        }
                        if (bRes == false)
                            bRef = CheckDigestedReferences(signedXML);
                        return (bRes);
                    }
                }
            }
            catch (System.Exception er)
            {
                string sError = er.Message;
            }
            return false;
        }
        /// <summary>
        /// Weryfikuje podpis dokumentu wczytanego w Load.
        /// </summary>
        public bool Verify()
        {
            // When the framework check fails, VerifySpc runs; if the references already matched
            // there (xlModel true), b1Sign is false and VerifySpc skips the reference digests.
            // When it succeeds, the signature is parsed so xDSSignature is filled, the first
            // KeyInfo certificate becomes the signing certificate, and the signature is taken out
            // of Document so it holds only the signed content.
            bool bVRes = false;
            bool xlModel = false;
            bool b1Sign = true;
            bVRes = this.XMLDSIG_Verify(out xlModel);
            if (xlModel == true)
                b1Sign = false;
            if (bVRes == false)
                bVRes = this.VerifySpc(b1Sign);
            else
            {
                if (SignaturePresent() == true)
                {
                    if (SignatureNode != null)
                    {
                        bVRes = this.ParseSignature(SignatureNode);
                        try
                        {
                            if (xDSSignature != null && xDSSignature.kInfo != null && xDSSignature.kInfo.xData != null && xDSSignature.kInfo.xData.Certificates != null && xDSSignature.kInfo.xData.Certificates.Count > 0)
                            {
                                byte[] buf = Convert.FromBase64String(xDSSignature.kInfo.xData.Certificates[0].CertificateValue);
                                if (buf != null)
                                    this.SignCertificate.SignCertificate = new X509Certificate2(buf);
                            }
                        }
                        catch
                        {
                            // brak akcji
                        }
                        try
                        {
                            // A signature that is the root element (a detached signature file) is
                            // left alone. RemoveChild throws when the signature is not a direct
                            // child of the root, and that case is treated as detached.
                            if (this.Document.DocumentElement != this.SignatureNode)
                                this.Document.DocumentElement.RemoveChild(this.SignatureNode);
                        }
                        catch
                        {
                            bDetached = true;
                        }
                    }
                }
            }
            if (bVRes == true && ValidateCertificate != null)
            {
                // The certificate passed is the one taken from KeyInfo above, or the previously
                // set one when extraction failed.
                bVRes = this.ValidateCertificate(this.SignCertificate.SignCertificate);
            }
            return bVRes;
        }
        /// <summary>
        /// Self-contained verification: parses the signature, takes the algorithms from
        /// SignatureMethod, checks the signature value over the canonical SignedInfo, then
        /// optionally each reference digest, throwing NGCException at the first mismatch. Returns
        /// false without throwing when Document has no ds:Signature; true means every requested
        /// check passed.
        /// </summary>
        public bool VerifySpc(bool bCheckReferences)
        {
            bool bRes = false;
            // Needed when no Load initialized the namespaces; SignaturePresent cannot query
            // without this manager.
            if (this.XMLNs == null)
            {
                this.XMLNs = new XmlNamespaceManager(new NameTable());
                this.XMLNs.AddNamespace(Prefix, NS_XmlDSig);
                this.XMLNs.AddNamespace(XAdES_Prefix, NS_Xades132);
                this.XMLNs.AddNamespace(XAdES141_Prefix, NS_Xades141);
            }
            if (SignaturePresent() == true)
            {
                if (this.SignatureNode != null)
                {
                    if (ParseSignature(this.SignatureNode) == true)
                    {
                        // Guarantees the certificate list, SignedInfo parts and SignatureValue
                        // exist, so the indexing and dereferences below cannot hit null.
                        CheckBasicElements();
                        string CanAlg = null;
                        CanAlg = this.xDSSignature.sigInfo.cMethod.Algorithm;


                        // From here on Algorithm and CrAlgorithm describe the signature being
                        // checked, not the values the caller set.
                        SetAlgorithmsOnSM(this.xDSSignature.sigInfo.sigMethod);
                        try
                        {
                            // The signature is removed before the document digest is computed
                            // below, so the canonical Document matches what was signed in
                            // enveloped mode.
                            if (this.Document.DocumentElement != this.SignatureNode)
                                this.Document.DocumentElement.RemoveChild(this.SignatureNode);
                        }
                        catch
                        {
                            bDetached = true;
                        }


                        try
                        {
                            // The first KeyInfo certificate is taken as the signer; Sign writes
                            // the chain in list order, so the signer must come first there.
                            byte[] buf = Convert.FromBase64String(xDSSignature.kInfo.xData.Certificates[0].CertificateValue);
                            this.SignCertificate.SignCertificate = new X509Certificate2(buf);
                        }
                        catch (System.Exception er)
                        {
                            throw new NGCException("Błąd w czasie dekodowania certyfikatu podpisu.", er);
                        }
                        Org.BouncyCastle.X509.X509Certificate cert = this.SignCertificate.BCSignCertificate;
                        byte[] SignValue = Convert.FromBase64String(xDSSignature.sigVal.SValue);
                        string sHashFromSignature = null;
                        // SHA1 is only a starting value; ExtractfromRSAPSS overwrites it when it
                        // can read the signature contents.
                        DigestAlorithms.DigestAlgorithm SignatureHashAlg = DigestAlorithms.DigestAlgorithm.SHA1;
                        if (this.CrAlgorithm == CryptAlgorithm.RSA)
                        {

                            // The signature value is opened with the certificate's public key and
                            // the digest algorithm and hash inside it are read out. Example:
                            // SignatureMethod rsa-sha256 with a value that cannot be opened leaves
                            // SignatureHashAlg at SHA1, so the algorithm mismatch is reported
                            // before the decryption failure.
                            byte[] buff = Utils.DecryptRSA(SignValue, cert);
                            byte[] hashFromSignature;
                            if (buff != null)
                                if (Utils.ExtractfromRSAPSS(buff, out SignatureHashAlg, out hashFromSignature) == true)
                                    sHashFromSignature = Convert.ToBase64String(hashFromSignature);
                            if (this.Algorithm != SignatureHashAlg)
                                throw new NGCException("Brak zgodności algorytmów skrótu w podpisie i polu SignatureMethod.");
                            if (String.IsNullOrEmpty(sHashFromSignature))
                                throw new NGCException("Nie można wykonać operacji deszyfracji wartości podpisu.");
                        }
                        XmlNode SignedInfoNode = xDSSignature.sigInfo.SignedInfoNode;
                        if (SignedInfoNode == null)
                            throw new NGCException("Nie można wykonać operacji walidacji podpisu. Błąd parsowania elementu SignedInfo.");
                        // SignedInfo is re-serialized with CRLF turned into LF and canonicalized
                        // with the algorithm named in SignedInfo itself, then hashed with the
                        // digest from SignatureMethod.
                        string signedInfodata = SignedInfoNode.OuterXml.Replace("\r\n", "\n");
                        byte[] buf2 = CanonizeDocument(CanAlg, signedInfodata);
                        byte[] bufhash = DigestAlorithms.ComputeHash(this.Algorithm, buf2);
                        string sSignatureHash = Convert.ToBase64String(bufhash);
                        // For RSA the recomputed hash and the one from the signature are compared
                        // as Base64 strings; for ECDSA Utils.VerifyECDSA checks the value against
                        // the recomputed hash with the certificate's key.
                        if (this.CrAlgorithm == CryptAlgorithm.RSA)
                        {

                            if (sSignatureHash != sHashFromSignature)
                                throw new NGCException("Błąd walidacji podpisu. Wystąpiła różnica między wartością skrótu z podpisu i wyliczonego.");
                        }
                        else
                        {
                            if (this.CrAlgorithm == CryptAlgorithm.ECDSA)
                            {
                                if (Utils.VerifyECDSA(SignValue, cert, bufhash) == false)
                                    throw new NGCException("Błąd walidacji podpisu. Wystąpiła różnica między wartością skrótu z podpisu i wyliczonego.");
                            }
                            else
                                throw new NGCException("Nie można wykonać operacji walidacji podpisu. Nieobsługiwany algorytm podpisu.");
                        }
                        if (bCheckReferences == true)
                        {
                            string sReferenceHashValue = null;
                            string sPathOfDocFile = null;
                            string ReferenceHashValue = null;
                            // IsDocRef is evaluated for every reference before the second
                            // condition, so a missing local file throws even when the document
                            // reference was already found. The first accepted reference supplies
                            // the expected data hash and resolved path; later references are only
                            // checked when their type is SignedProperties, and others are skipped.
                            foreach (Reference refV in this.xDSSignature.sigInfo.References)
                            {
                                if (this.IsDocRef(refV.RefType, refV.Id, refV.RefURI, out sPathOfDocFile) == true && string.IsNullOrEmpty(sReferenceHashValue) == true)
                                {
                                    if (refV.DValue == null)
                                        throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole DigestValue jest puste.");
                                    sReferenceHashValue = refV.DValue.Hash;
                                    string sUriV = refV.RefURI;
                                    // Holds the resolved path of the external data file, or null
                                    // for a same-document reference.
                                    ReferenceHashValue = sPathOfDocFile;


                                    if (String.IsNullOrEmpty(sReferenceHashValue) == true)
                                        throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole DigestValue jest puste.");
                                }
                                else
                                {
                                    if (refV.RefType == NS_SignedProperties)
                                    {
                                        // The query begins with "//", so it searches the whole
                                        // document containing the signature and uses the first
                                        // SignedProperties found.
                                        XmlNode signedPNode = this.SignatureNode.SelectSingleNode("//ds:Object/xades:QualifyingProperties/xades:SignedProperties", XMLNs);
                                        if (signedPNode == null)
                                            throw new NGCException("Błąd w walidacji referencji typu http://uri.etsi.org/01903#SignedProperties. Brak elementu QualifyingProperties.");

                                        string sSignedPNode = signedPNode.OuterXml.Replace("\r\n", "\n");

                                        if (string.IsNullOrEmpty(sSignedPNode) == true)
                                            throw new NGCException("Błąd w walidacji referencji typu http://uri.etsi.org/01903#SignedProperties. Pusty element SignedProperties.");
                                        // SignedProperties is canonicalized with SignedInfo's
                                        // algorithm and hashed with Algorithm, not with the
                                        // Reference's own DigestMethod.
                                        byte[] SPBuffer = CanonizeDocument(CanAlg, sSignedPNode);
                                        string sSPHash = Convert.ToBase64String(DigestAlorithms.ComputeHash(this.Algorithm, SPBuffer));

                                        if (sSPHash != refV.DValue.Hash)
                                        {
                                            throw new NGCException("Błąd w walidacji referencji typu http://uri.etsi.org/01903#SignedProperties. Niezgodność skrótów.");
                                        }
                                    }
                                }
                            }

                            // An external file is first tried as XML into Document; a parse
                            // failure only marks it binary. Either way the branch below hashes the
                            // raw file bytes, because ReferenceHashValue is not empty.
                            if (!string.IsNullOrEmpty(ReferenceHashValue) && File.Exists(ReferenceHashValue))
                            {
                                bDetached = true;
                                bBinary = false;
                                try
                                {
                                    this.Document = new XmlDocument();
                                    this.Document.PreserveWhitespace = true;
                                    this.Document.XmlResolver = null;
                                    this.Document.Load(ReferenceHashValue);
                                }
                                catch
                                {
                                    bBinary = true;
                                }
                            }

                            byte[] docHash = null;
                            // Same-document case: the whole Document, with the signature already
                            // removed, is canonicalized with SignedInfo's algorithm and hashed.
                            if (bBinary == false && string.IsNullOrEmpty(ReferenceHashValue))
                            {
                                byte[] CanDoc = this.CanonizeDocument(CanAlg);
                                docHash = DigestAlorithms.ComputeHash(this.Algorithm, CanDoc);
                            }
                            else
                            {
                                FileStream xstr = new FileStream(ReferenceHashValue, FileMode.Open, FileAccess.Read);
                                docHash = DigestAlorithms.ComputeHash(this.Algorithm, xstr, 4096);
                                xstr.Close();
                            }

                            string sDocHash = Convert.ToBase64String(docHash);
                            // When no document reference was found the comparison is skipped, so
                            // only SignedInfo and SignedProperties were checked.
                            if (string.IsNullOrEmpty(sReferenceHashValue) == false)
                                if (sReferenceHashValue != sDocHash)
                                    throw new NGCException("Błąd walidacji podpisu. Wystąpiła różnica między wartością skrótu z referencji ze skrótem wyliczonym z dokumentu XML.");
                        }
                        bRes = true;
                    }
                }
                else
                    throw new NGCException("Dokument nie posiada sygnatury.");
            }
            return bRes;
        }

        /// <summary>
        /// Pre-flight checks for VerifySpc: each element it dereferences must be present, with at
        /// least one certificate and one reference and a non-empty signature value, otherwise an
        /// NGCException names the first missing part.
        /// </summary>
        private void CheckBasicElements()
        {
            if (this.xDSSignature == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole Signature jest puste.");
            if (this.xDSSignature.kInfo == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole KeyInfo jest puste.");
            if (this.xDSSignature.kInfo.xData == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole X509Data jest puste.");
            if (this.xDSSignature.kInfo.xData.Certificates == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole X509Certificate jest puste.");
            if (this.xDSSignature.kInfo.xData.Certificates.Count <= 0)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Nie znaleziono certyfikatu podpisu.");
            if (this.xDSSignature.sigInfo == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole SignedInfo jest puste.");
            if (this.xDSSignature.sigInfo.cMethod == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole CanonicalizationMethod jest puste.");
            if (this.xDSSignature.sigInfo.sigMethod == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole SignatureMethod jest puste.");
            if (this.xDSSignature.sigInfo.References == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole Reference jest puste.");
            if (this.xDSSignature.sigInfo.References.Count <= 0)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole Reference jest puste.");
            if (this.xDSSignature.sigVal == null)
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Pole SignatureValue jest puste.");
            if (string.IsNullOrEmpty(this.xDSSignature.sigVal.SValue))
                throw new NGCException("Błąd w wyniku parsowania sygnatury. Wartość pola SignatureValue jest pusta.");
        }
        /// <summary>
        /// Runs the enveloped-signature transform over xDoc after setting the transform's private
        /// _signaturePosition field to 1 by reflection, and returns the transformed document.
        /// </summary>
        private XmlDocument SignatureRemoveByTransform(XmlDocument xDoc)
        {
            XmlDsigEnvelopedSignatureTransform xRemove = new XmlDsigEnvelopedSignatureTransform(false);
            xRemove.Algorithm = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
            xRemove.LoadInput(xDoc);
            System.Type t = xRemove.GetType();
            System.Reflection.FieldInfo fi = t.GetField("_signaturePosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            fi.SetValue(xRemove, 1);// ustawienie metody remove enveloped sig
            return ((XmlDocument)xRemove.GetOutput());
        }
        /// <summary>
        /// Sprawdzenie rodzaju referencji i znalezienie załącznika do podpisu.
        /// </summary>
        private bool IsDocRef(string refType, string id, string refURI, out string ExternalDocName)
        {
            ExternalDocName = null;
            if (string.IsNullOrEmpty(refURI) == true)
                return true;

            if (refURI.Contains("://") && !refURI.StartsWith("file://"))
                return false;

            if (refURI.StartsWith("#"))
                return false;

            string sDir = null;
            if (!string.IsNullOrEmpty(FileName))
                sDir = Path.GetDirectoryName(FileName);
            else
                sDir = DirectoryName;

            string sLook = refURI;

            if (sLook.StartsWith("file://"))
                sLook = sLook.Replace("file://", "");
            sLook = Path.GetFileName(sLook);
            sLook = Path.Combine(sDir, sLook);
            if (File.Exists(sLook))
            {
                ExternalDocName = sLook;
                return true;
            }
            else if (bUseEscapeEncoding == true)
            {
                sLook = refURI;
                if (sLook.StartsWith("file://"))
                    sLook = sLook.Replace("file://", "");
                sLook = Path.GetFileName(Uri.UnescapeDataString(sLook));
                sLook = Path.Combine(sDir, sLook);
                if (File.Exists(sLook))
                {
                    ExternalDocName = sLook;
                    return true;
                }
                else
                {
                    throw new NGCException("Nie znaleziono dokumentu źródłowego: " + sLook + ".");
                }
            }
            else
                throw new NGCException("Nie znaleziono dokumentu źródłowego: " + sLook + ".");

        }
        /// <summary>
        /// A new Signature object replaces xDSSignature on each call; a false parse result becomes
        /// an exception, so false is returned only for a null node.
        /// </summary>
        private bool ParseSignature(XmlNode signatureNode)
        {
            bool bRes = false;
            if (signatureNode != null)
            {
                xDSSignature = new Signature();
                bRes = xDSSignature.Parse(signatureNode, XMLNs);
                if (bRes == false)
                    throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Signature).");
            }
            return bRes;
        }
        /// <summary>
        /// Maps the SignatureMethod URI to an encryption and digest pair, for example
        /// "…xmldsig-more#ecdsa-sha384" gives ECDSA with SHA384; any URI not listed throws,
        /// including an empty one.
        /// </summary>
        private void SetAlgorithmsOnSM(SignatureMethod signatureMethod)
        {
            if (signatureMethod == null)
                throw new NGCException("Wystąpił błąd w czasie ustalania metody podpisu. Błąd parsowania pola SignatureMethod.");
            if (string.IsNullOrEmpty(signatureMethod.Algorithm))
                throw new NGCException("Wystąpił błąd w czasie ustalania metody podpisu. Atrybut Algorithm dla pola SignatureMethod jest pusty.");
            string SMAlg = signatureMethod.Algorithm;

            switch (SMAlg)
            {
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    CrAlgorithm = CryptAlgorithm.RSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA1;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224":
                    CrAlgorithm = CryptAlgorithm.RSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA224;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    CrAlgorithm = CryptAlgorithm.RSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA256;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    CrAlgorithm = CryptAlgorithm.RSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA384;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    CrAlgorithm = CryptAlgorithm.RSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA512;
                    break;

                case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1":
                    CrAlgorithm = CryptAlgorithm.ECDSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA1;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224":
                    CrAlgorithm = CryptAlgorithm.ECDSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA224;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256":
                    CrAlgorithm = CryptAlgorithm.ECDSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA256;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384":
                    CrAlgorithm = CryptAlgorithm.ECDSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA384;
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512":
                    CrAlgorithm = CryptAlgorithm.ECDSA;
                    Algorithm = DigestAlorithms.DigestAlgorithm.SHA512;
                    break;
                default:
                    throw new NGCException("Wystąpił błąd w czasie ustalania metody podpisu. Nieobsługiwany algorytm w polu SignatureMethod: " + SMAlg + ".");

            }
        }
        /// <summary>
        /// Same SignedInfo hashing as DaneDoZaszyfrowania, but for the given SignedInfo and
        /// algorithm, and returns null instead of throwing when the XML is empty or SignedInfo
        /// cannot be found; SignExternal passes this hash to the external signer.
        /// </summary>
        public byte[] ComputeHashForSign(SignedInfo sinfo, DigestAlorithms.DigestAlgorithm alg)
        {
            string sSignedInfo = sinfo.GetXML();
            if (string.IsNullOrEmpty(sSignedInfo) == false)
            {
                string XmlSigDSns = "<" + this.Prefix + ":Signature " + "xmlns:" + this.Prefix + "=\"http://www.w3.org/2000/09/xmldsig#\">";
                //zmiana koncowek linii ( \r\n na \n )
                string sInput = sSignedInfo.Replace("\r\n", "\n");
                string sSigEnd = "</" + this.Prefix + ":Signature>";

                XmlDocument xDOC = new XmlDocument();

                xDOC.PreserveWhitespace = true;
                xDOC.LoadXml(XmlSigDSns + sInput + sSigEnd);

                XmlNamespaceManager xmlns = new XmlNamespaceManager(xDOC.NameTable);
                xmlns.AddNamespace("ds", NS_XmlDSig);
                XmlNode list = xDOC.SelectSingleNode("//ds:SignedInfo", xmlns);
                if (list != null)
                {
                    string sSignedInfoData = list.OuterXml.Replace("\r\n", "\n");// ( \r\n na \n )
                    XmlDocument xDocSInfo = new XmlDocument();
                    xDocSInfo.PreserveWhitespace = true;
                    xDocSInfo.LoadXml(sSignedInfoData);
                    XmlDsigExcC14NTransform xDC14 = new XmlDsigExcC14NTransform(false);
                    xDC14.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
                    xDC14.LoadInput(xDocSInfo);
                    byte[] buf = ((MemoryStream)xDC14.GetOutput(typeof(Stream))).ToArray();
                    return DigestAlorithms.ComputeHash(alg, buf);
                }
            }
            return (null);
        }
        /// <summary>
        /// Three paths: enveloped XML (canonical document digest, signature appended to the root),
        /// detached XML (digest of the raw source bytes, Document replaced by the signature alone)
        /// and binary input (Document null after a detached Load failed, raw bytes digested). The
        /// signature value is computed locally through SignatureValue.ComputeHash with
        /// SignCertificate.
        /// </summary>
        public void Sign()
        {
            if (this.Document != null)
            {
                if (this.Document.OuterXml.Length > 0)
                {
                    //sprawdzenie i usuniecie podpisu (np. w trybie podpisywania)
                    RemoveSignatureBeforeSign();
                    // The inclusive C14N of the whole document is the enveloped digest input; in
                    // detached mode it is replaced below.
                    byte[] docCan = this.CanonizeDocument("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                    Reference xReference = new Reference(RefId);
                    if (bDetached == true)
                    {
                        if (String.IsNullOrEmpty(this.FileName))
                            throw new NGCException("Nie wskazano nazwy dokumentu XML (nie można wypełnić pola URI).");

                        // Only the file name goes into the URI; with escaping on, "my doc.xml"
                        // becomes "my%20doc.xml", which IsDocRef can unescape when verifying.
                        string sfilename = Path.GetFileName(this.FileName);
                        if (this.bUseEscapeEncoding == true)
                        {
                            sfilename = Uri.EscapeDataString(sfilename);
                        }
                        xReference.SetURI(sfilename);
                    }
                    DigestValue dd = new DigestValue(this.Algorithm, docCan);
                    // Detached data is digested as raw bytes from the kept stream, from the
                    // serialized Document, or from the file on disk, matching VerifySpc's raw-file
                    // hashing of an external reference.
                    if (bDetached == true)
                    {
                        if (xAccessType == AccessType.SpecifiedStream)
                            dd = new DigestValue(DigestAlorithms.ComputeHash(Algorithm, xStream, 4096));
                        else if (xAccessType == AccessType.SpecifiedXmlDocument)
                        {
                            MemoryStream str = new MemoryStream();
                            Document.Save(str);
                            dd = new DigestValue(DigestAlorithms.ComputeHash(Algorithm, str, 4096));
                        }
                        else if (File.Exists(FileName) == true)
                            dd = new DigestValue(Algorithm, File.ReadAllBytes(FileName));
                        else
                            throw new NGCException("Nie wskazano nazwy dokumentu XML lub nie przekazano danych do wyliczenia skrótu.");
                    }
                    xReference.SetDigest(new DigestMethod(Algorithm), dd);

                    // Only enveloped references get a Transform; ReferenceItems entries are added
                    // after the data reference.
                    if (bDetached == false)
                        xReference.AddTransform(new Transform());

                    this.xSignedInfo = new SignedInfo();
                    this.xSignedInfo.SetAlgorithm(Algorithm, CrAlgorithm);
                    this.xSignedInfo.AddReference(xReference);


                    List<Reference> items = new List<Reference>();
                    this.ReferenceItems(ref items);
                    if (items.Count > 0)
                    {
                        foreach (Reference xRef in items)
                            this.xSignedInfo.AddReference(xRef);
                    }

                    SignatureValue xSignValue = new SignatureValue();
                    xSignValue.ComputeHash(this.xSignedInfo, this.Algorithm, this.CrAlgorithm, this.SignCertificate);
                    X509Data xData = new X509Data();


                    if (this.CertificateChain == null)
                    {
                        X509Certificate xCert = new X509Certificate(this.SignCertificate.SignCertificate);
                        xData.Add(xCert);
                    }
                    else
                    {
                        foreach (X509Certificate2 xCertV in this.CertificateChain)
                        {
                            X509Certificate xCert = new X509Certificate(xCertV);
                            xData.Add(xCert);
                        }
                    }
                    KeyInfo xKeyInfo = new KeyInfo(xData);
                    xDSSignature = new Signature(this.Id, this.xSignedInfo, xSignValue, xKeyInfo);
                    XmlDocumentFragment xDF = this.Document.CreateDocumentFragment();
                    XadesObject xObj = this.DefineObject(xSignValue.GetXML(true), xDSSignature);
                    if (xObj != null)
                    {
                        xDSSignature.SetDefineObject(xObj);
                    }
                    xDF.InnerXml = xDSSignature.GetXML();
                    // Enveloped: the signature becomes the root's last child, so the original
                    // content stays intact before it. Detached: Document is reloaded with only the
                    // Signature element, which Save then writes as the signature file.
                    if (bDetached == false)
                        this.Document.DocumentElement.AppendChild(xDF);
                    else
                        this.Document.LoadXml(xDF.InnerXml);
                }
                else
                    throw new NGCException("Zawartość dokumentu jest pusta.");
            }
            else
            {

                // Document is null here, which is valid only after a detached Load failed to parse
                // the data and set bBinary.
                if (!bBinary)
                    throw new NGCException("Nie wskazano dokumentu XML (użyj funkcji Load).");

                Reference xReference = new Reference(RefId);
                if (this.bDetached == true)
                {
                    if (String.IsNullOrEmpty(this.FileName))
                        throw new NGCException("Nie wskazano nazwy dokumentu XML (nie można wypełnić pola URI).");
                    string sfilename = Path.GetFileName(this.FileName);
                    // Unlike the XML branch, the file name is used without escaping.
                    xReference.SetURI(sfilename);
                }

                // For file-based input the file is opened and closed around the hash; for stream
                // input the caller's kept stream is read and left open.
                if (xAccessType == AccessType.SpecifiedFileName || xAccessType == AccessType.SpecifiedXmlDocument)
                    xStream = new FileStream(this.FileName, FileMode.Open, FileAccess.Read);
                byte[] docHash = DigestAlorithms.ComputeHash(this.Algorithm, xStream, 4096);
                if (xAccessType == AccessType.SpecifiedFileName || xAccessType == AccessType.SpecifiedXmlDocument)
                    xStream.Close();
                string sDocHash = Convert.ToBase64String(docHash);
                xReference.SetDigest(new DigestMethod(Algorithm), new DigestValue(sDocHash));
                if (bDetached == false)
                    xReference.AddTransform(new Transform());
                this.xSignedInfo = new SignedInfo();
                this.xSignedInfo.SetAlgorithm(Algorithm, CrAlgorithm);
                this.xSignedInfo.AddReference(xReference);
                List<Reference> items = new List<Reference>();
                this.ReferenceItems(ref items);
                if (items.Count > 0)
                {
                    foreach (Reference xRef in items)
                        this.xSignedInfo.AddReference(xRef);
                }
                SignatureValue xSignValue = new SignatureValue();
                xSignValue.ComputeHash(this.xSignedInfo, this.Algorithm, this.CrAlgorithm, this.SignCertificate);
                X509Data xData = new X509Data();
                if (this.CertificateChain == null)
                {
                    X509Certificate xCert = new X509Certificate(this.SignCertificate.SignCertificate);
                    xData.Add(xCert);
                }
                else
                {
                    foreach (X509Certificate2 xCertV in this.CertificateChain)
                    {
                        X509Certificate xCert = new X509Certificate(xCertV);
                        xData.Add(xCert);
                    }
                }
                KeyInfo xKeyInfo = new KeyInfo(xData);
                xDSSignature = new Signature(this.Id, this.xSignedInfo, xSignValue, xKeyInfo);
                // A new document holding only the Signature replaces the missing one, so Save can
                // write the detached signature.
                Document = new XmlDocument();
                Document.PreserveWhitespace = true;
                XmlDocumentFragment xDF = this.Document.CreateDocumentFragment();
                XadesObject xObj = this.DefineObject(xSignValue.GetXML(true), xDSSignature);
                if (xObj != null)
                {
                    xDSSignature.SetDefineObject(xObj);
                }
                xDF.InnerXml = xDSSignature.GetXML();
                Document.LoadXml(xDF.InnerXml);
            }
        }
        /// <summary>
        /// Only a signature that is a direct child of the root is removed; for a deeper one, or one
        /// that is the root itself, RemoveChild throws and the exception is swallowed, leaving it
        /// in place. Document must be loaded, since SignaturePresent queries it.
        /// </summary>
        public void RemoveSignatureBeforeSign()
        {
            if (SignaturePresent() == true)
            {
                if (SignatureNode != null)
                {
                    try
                    {
                        this.Document.DocumentElement.RemoveChild(this.SignatureNode);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Signing without local access to data or key: ExternalFileName supplies the name,
        /// ExternalHash the data digest, ExternalSignatureValue a signature string for the
        /// SignedInfo hash, and ExternalResult receives the finished Signature XML. The four
        /// delegates are required; KeyInfo still comes from SignCertificate or CertificateChain,
        /// and no Document is needed or changed.
        /// </summary>
        public void SignExternal()
        {
            bool b1 = false;
            if (this.ExternalHash != null && this.ExternalSignatureValue != null && this.ExternalResult != null && ExternalFileName != null)
                b1 = true;
            if (b1 == true)
            {

                // Called before the detached check, so an empty name from the delegate makes a
                // detached signature fail.
                this.FileName = ExternalFileName();
                
                Reference xReference = new Reference(RefId);
                if (this.bDetached == true)
                {
                    if (String.IsNullOrEmpty(this.FileName))
                        throw new NGCException("Nie wskazano dokumentu XML (użyj funkcji Load).");
                    string sfilename = Path.GetFileName(this.FileName);
                    xReference.SetURI(sfilename);
                }
                DigestValue dvalue = null;
                if (this.ExternalHash != null)
                {
                    dvalue = new DigestValue(this.ExternalHash(Algorithm));
                }
                xReference.SetDigest(new DigestMethod(Algorithm), dvalue);
                if (bDetached == false)
                    xReference.AddTransform(new Transform());
                this.xSignedInfo = new SignedInfo();
                this.xSignedInfo.SetAlgorithm(Algorithm, CrAlgorithm);
                this.xSignedInfo.AddReference(xReference);
                List<Reference> items = new List<Reference>();
                this.ReferenceItems(ref items);
                if (items.Count > 0)
                {
                    foreach (Reference xRef in items)
                        this.xSignedInfo.AddReference(xRef);
                }
                SignatureValue xSignValue = new SignatureValue();
                if (this.ExternalSignatureValue != null)
                {
                    byte[] hashbuff = this.ComputeHashForSign(this.xSignedInfo, Algorithm);
                    xSignValue.SetValue(this.ExternalSignatureValue(Algorithm, hashbuff));
                }
                X509Data xData = new X509Data();
                if (this.CertificateChain == null)
                {
                    X509Certificate xCert = new X509Certificate(this.SignCertificate.SignCertificate);
                    xData.Add(xCert);
                }
                else
                {
                    foreach (X509Certificate2 xCertV in this.CertificateChain)
                    {
                        X509Certificate xCert = new X509Certificate(xCertV);
                        xData.Add(xCert);
                    }
                }
                KeyInfo xKeyInfo = new KeyInfo(xData);
                xDSSignature = new Signature(this.Id, this.xSignedInfo, xSignValue, xKeyInfo);
                XadesObject xObj = this.DefineObject(xSignValue.GetXML(true), xDSSignature);
                if (xObj != null)
                {
                    xDSSignature.SetDefineObject(xObj);
                }
                if (this.ExternalResult != null)
                {
                    this.ExternalResult(xDSSignature.GetXML());
                }
            }
            else
                throw new NGCException("Aby użyć metody SignExternal należy zdefiniować metody: ExternalHash, ExternalSignatureValue, ExternalResult, ExternalFileName.");

        }
        /// <summary>
        /// Canonicalizes the whole working document: serialized, CRLF turned into LF, re-parsed
        /// with whitespace kept, then transformed; an empty CanAlg means inclusive C14N. Document
        /// must not be null.
        /// </summary>
        protected byte[] CanonizeDocument(string CanAlg)
        {
            string sInput = NormalizeLines();
            XmlDocument xDoc = new XmlDocument();
            xDoc.PreserveWhitespace = true;
            xDoc.LoadXml(sInput);
            XmlDsigC14NTransform xTransform = new XmlDsigC14NTransform();
            if (string.IsNullOrEmpty(CanAlg))
                xTransform.Algorithm = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            else
                xTransform.Algorithm = CanAlg;
            xTransform.LoadInput(xDoc);
            return ((MemoryStream)xTransform.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Same as above for XML given as text, for example SignatureValue or SignedProperties
        /// markup; the text must be a well-formed single-root fragment or LoadXml throws.
        /// </summary>
        protected byte[] CanonizeDocument(string CanAlg, string sIn)
        {
            string sInput = sIn.Replace("\r\n", "\n");
            XmlDocument xDoc = new XmlDocument();
            xDoc.PreserveWhitespace = true;
            xDoc.LoadXml(sInput);
            XmlDsigC14NTransform xTransform = new XmlDsigC14NTransform();
            if (string.IsNullOrEmpty(CanAlg))
                xTransform.Algorithm = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            else
                xTransform.Algorithm = CanAlg;
            xTransform.LoadInput(xDoc);
            return ((MemoryStream)xTransform.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Writes the canonical bytes into the caller's stream at its current position and leaves
        /// it there without rewinding.
        /// </summary>
        protected void CanonizeDocument(string CanAlg, string sIn, ref Stream str)
        {
            string sInput = sIn.Replace("\r\n", "\n");
            XmlDocument xDoc = new XmlDocument();
            xDoc.PreserveWhitespace = true;
            xDoc.LoadXml(sInput);
            XmlDsigC14NTransform xTransform = new XmlDsigC14NTransform();
            if (string.IsNullOrEmpty(CanAlg))
                xTransform.Algorithm = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            else
                xTransform.Algorithm = CanAlg;
            xTransform.LoadInput(xDoc);
            byte[] buf = ((MemoryStream)xTransform.GetOutput(typeof(Stream))).ToArray();
            str.Write(buf, 0, buf.Length);
        }
        public XmlDocument GetDocument()
        {
            return (Document);
        }
        /// <summary>
        /// Serializes Document and unifies line endings so the canonical bytes do not depend on the
        /// platform newline.
        /// </summary>
        private string NormalizeLines()
        {
            //zmiana koncowek linii 
            return (Document.OuterXml.Replace("\r\n", "\n"));
        }
        /// <summary>
        /// Hook for additional SignedInfo references; the base adds none, and whatever is added
        /// follows the data reference.
        /// </summary>
        protected virtual void ReferenceItems(ref List<Reference> items)
        {
        }
        /// <summary>
        /// Hook returning the XAdES object to place in the signature; the base returns null, so no
        /// ds:Object is written.
        /// </summary>
        protected virtual XadesObject DefineObject(string sSignatureValue, Signature sSignature)
        {
            return (null);
        }

        /// <summary>
        /// Obtains an RFC 3161 timestamp over sSignatureValue: canonicalized when canAlg is given,
        /// else its UTF-8 bytes, hashed with TSPDigestAlg and sent to TSPAddress. Returns the
        /// Base64 token, or null with error set; error gets the server's status text even on
        /// success, and every exception is turned into its message.
        /// </summary>
        protected string GenerateTSP(string canAlg, string sSignatureValue, ref string error, ref List<X509Certificate2> cert)
        {
            try
            {
                //kanonizacja
                byte[] docCan;
                if (!string.IsNullOrEmpty(canAlg))
                    docCan = CanonizeDocument(canAlg, sSignatureValue);
                else
                    docCan = System.Text.Encoding.UTF8.GetBytes(sSignatureValue);
                if (docCan == null)
                {
                    error = "Wynik operacji kanonizacji sygnatury jest niepoprawny (pusty bufor).";
                    return (null);
                }
                //skrót z dokumentu

                byte[] docHash = DigestAlorithms.ComputeHash(this.TSPDigestAlg, docCan);
                //znacznik czasu


                Org.BouncyCastle.Tsp.TimeStampRequestGenerator reqGen = new Org.BouncyCastle.Tsp.TimeStampRequestGenerator();
                // Asks the server to include its certificate in the token, which the certificate
                // extraction below relies on.
                reqGen.SetCertReq(true);
                if (!string.IsNullOrEmpty(TSPPolicyOID))
                    reqGen.SetReqPolicy(TSPPolicyOID);

                byte[] reqData = reqGen.Generate(DigestAlorithms.GetOID(TSPDigestAlg), docHash).GetEncoded();
                Stream str = SendRequest(reqData);

                Org.BouncyCastle.Tsp.TimeStampResponse response = new Org.BouncyCastle.Tsp.TimeStampResponse(str);
                str.Close();
                error = response.GetStatusString();
                if (response.TimeStampToken != null)
                {
                    byte[] buff = response.TimeStampToken.GetEncoded();
                    if (buff == null)
                    {
                        error = "Nie można pobrać tokenu znacznika czasu.";
                        return (null);
                    }

                    // Passing null for cert skips certificate extraction; a non-null list is
                    // cleared first and then filled with every certificate found in the token.
                    if (cert != null)
                    {
                        cert.Clear();
                        Org.BouncyCastle.X509.Store.IX509Store certificates = response.TimeStampToken.GetCertificates("Collection");
                        if (certificates != null)
                        {
                            ArrayList a = new ArrayList(certificates.GetMatches(null));

                            foreach (Org.BouncyCastle.X509.X509Certificate certV in a)
                            {
                                cert.Add(new X509Certificate2(certV.GetEncoded()));
                            }
                        }
                    }

                    return (System.Convert.ToBase64String(buff));
                }
            }
            catch (System.Exception er)
            {
                error = er.Message;
            }
            return (null);
        }

        /// <summary>
        /// Posts the DER request with the timestamp-query content type, using TSPProxy when set,
        /// and returns the response wrapped in a BufferedStream that the caller must close. A null
        /// or invalid TSPAddress throws here, which GenerateTSP turns into its error text.
        /// </summary>
        private Stream SendRequest(byte[] reqData)
        {
            //inicjalizacja połączenia z serwerem
            WebRequest res = WebRequest.Create(this.TSPAddress);
            //metoda przesyłania za pomocą protokołu http
            res.Method = "POST";

            //typ zawartości w nagłówku HTTP
            res.ContentType = "application/timestamp-query";
            //długość przesyłanego żądania


            res.ContentLength = reqData.Length;
            if (TSPProxy != null)
                res.Proxy = TSPProxy;

            //strumień żądania
            Stream payLoadStream = res.GetRequestStream();
            payLoadStream.Write(reqData, 0, reqData.Length);          // write request data to stream
            payLoadStream.Close();
            //strumień odpowiedzi
            Stream outPut = res.GetResponse().GetResponseStream();

            BufferedStream strBuff = new BufferedStream(outPut);
            return (strBuff);
        }
        /// <summary>
        /// Affects only GenerateTSP's hashing and the OID placed in the request, not the signature
        /// digest.
        /// </summary>
        public void SetTSPDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
        {
            this.TSPDigestAlg = alg;
        }
        public void SetTSPAddress(string sUri)
        {
            this.TSPAddress = sUri;
        }
        public void SetWebProxy(WebProxy proxy)
        {
            this.TSPProxy = proxy;
        }
        public void SetTSPPolicyOID(string sOID)
        {
            TSPPolicyOID = sOID;
        }
        #endregion
    }
}
