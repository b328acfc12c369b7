/*
 * Builds and checks ASiC containers: a ZIP holding a mimetype entry, one signed document and an
 * XAdES or CAdES signature, plus a manifest for Extended CAdES that links the signature to the
 * document. To sign, set a certificate, call one Load overload, call Sign to create the signature
 * bytes, then call Save to write the ZIP; Save throws if Sign has not run. Verify unpacks the
 * container whose path is held in FileDocumentName into a fresh temporary folder, sorts the
 * entries by name, hands each signature to XAdES_B or CAdES_B and then deletes the folder. The
 * ValidateCertificate and ProcessDocument delegates let the caller judge signer certificates and
 * receive verified document paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace BriroZa
{
    /// <summary>
    /// Each instance carries state from Load through Sign and Save, or through Verify, so one
    /// instance serves one container at a time.
    /// </summary>
    public class ASiC
    {
        /// <summary>
        /// Selects both the signature format and the ZIP layout in Save: Simple values get the
        /// asic-s mimetype and unnumbered signature entries, Extended values get asic-e and entries
        /// numbered 001, and only Extended_CAdES_B adds a manifest.
        /// </summary>
        public enum ASiCType
        {
            Simple_XAdES_B,
            Simple_CAdES_B,
            Extended_XAdES_B,
            Extended_CAdES_B
        };

        /// <summary>
        /// Set by whichever Load overload ran last; Sign and Save read the document only from the
        /// source field that matches it.
        /// </summary>
        public enum AccessType
        {
            //Plik powinien być określony przez nazwę pliku
            SpecifiedFileName,
            //Plik powinien być określony przez strumień
            SpecifiedStream,
            //Plik zapisany w pamięci (przekazany w tablicy bajtów)
            SpecifiedMemory
        };

        /// <summary>
        /// Written as the whole mimetype entry by Save and compared exactly, with no trimming,
        /// against the unpacked entry in Verify, so any added whitespace makes Verify return false.
        /// </summary>
        private const string MIME_ASiC_SIMPLE = "application/vnd.etsi.asic-s+zip";
        private const string MIME_ASiC_EXTENDED = "application/vnd.etsi.asic-e+zip";
        /// <summary>
        /// These names, along with the timestamp, container and metadata names below, are matched
        /// case-insensitively by IsOtherFile so that such entries are never taken as the signed
        /// document.
        /// </summary>
        private const string ZIP_ENTRY_DETACHED_FILE = "detached-file";
        private const string ZIP_TIMESTAMP_FILE = "timestamp.tst";
        private const string ZIP_ENTRY_MIMETYPE = "mimetype";
        private const string ZIP_ENTRY_MANIFEST = "ASiCManifest001.xml";
        private const string ZIP_ENTRY_CONTAINER = "container.xml";
        private const string ZIP_ENTRY_METADATA = "metadata.xml";

        //Entries in META-INF
        private const string META_INF = "META-INF/";
        /// <summary>
        /// Entry names keep the META-INF/ prefix inside the ZIP, but ExtractZipFile drops
        /// everything up to the first slash, so Verify sees these as signatures.xml, signature.p7s
        /// and so on at the top of the work folder.
        /// </summary>
        private const string ZIP_ENTRY_ASICS_METAINF_XADES_SIGNATURE = "META-INF/signatures.xml";
        private const string ZIP_ENTRY_ASICE_METAINF_XADES_SIGNATURE = "META-INF/signatures001.xml";
        private const string ZIP_ENTRY_ASICS_METAINF_CADES_SIGNATURE = "META-INF/signature.p7s";
        private const string ZIP_ENTRY_ASICE_METAINF_CADES_SIGNATURE = "META-INF/signature001.p7s";


        /// <summary>
        /// Called for each signer certificate during verification; when it is null, every
        /// certificate is accepted because ValidateCertificateASiC returns true.
        /// </summary>
        public ValidateCertificateType ValidateCertificate;
        /// <summary>
        /// Receives the path of each document whose signature verified; the file lies in the
        /// temporary work folder, which Verify deletes before returning, and the path is null in
        /// the branch with several XAdES signature files.
        /// </summary>
        public ProcessDocumentType ProcessDocument;
        private ASiCType SignatureLevel;
        private string FileDocumentName;
        private CryptAlgorithm CrAlgorithm;
        private DigestAlorithms.DigestAlgorithm Algorithm;
        /// <summary>
        /// The signer certificate used by Sign; Verify replaces it with the certificate read from
        /// the signature it checks.
        /// </summary>
        private X509Certificate2 Certificate;
        private bool bDetached;
        /// <summary>
        /// Produced by Sign and written by Save: either a UTF-8 XAdESSignatures document or a CAdES
        /// envelope.
        /// </summary>
        private byte[] ASiC_Signature;
        private int compressionLevel;
        /// <summary>
        /// Base64 message digest from the CAdES signer; Save uses it only as the DigestValue of the
        /// Extended CAdES manifest.
        /// </summary>
        private string CMSHash;
        /// <summary>
        /// Defaults to file-name mode, so an instance that only calls Load(string) needs no other
        /// setup.
        /// </summary>
        private AccessType xAccessType = AccessType.SpecifiedFileName;
        private Stream DocumentStream = null;
        private byte[] DocumentBuffer = null;

        public ASiC()
        {
            // Defaults are RSA with SHA-256, Simple XAdES, a detached signature and compression
            // level 9.
            CrAlgorithm = CryptAlgorithm.RSA;
            Algorithm = DigestAlorithms.DigestAlgorithm.SHA256;
            SignatureLevel = ASiCType.Simple_XAdES_B;
            bDetached = true;
            compressionLevel = 9;
            DocumentStream = null;
            DocumentBuffer = null;
        }
        public ASiC(ASiCType level)
        {
            // This constructor sets no digest or crypt algorithm, so those fields keep their enum
            // default values until SetAlgorithms is called.
            SetSignatureLevel(level);
            compressionLevel = 9;
            bDetached = true;
        }
        public void SetCompressionLevel(int level)
        {
            // Save passes this value unchanged to ZipOutputStream.SetLevel, where deflate levels
            // run from 0 (no compression) to 9 (strongest); the mimetype entry is stored
            // uncompressed whatever the level.
            this.compressionLevel = level;
        }
        // Ustawia typ podpisu  
        public void SetSignatureLevel(ASiCType level)
        {
            // Sign reads this to choose XAdES or CAdES, and Save reads it to choose the mimetype
            // and entry names, so set it before Sign.
            SignatureLevel = level;
        }

        //Ustawia algorytmy skrótu i szyfrowania
        public void SetAlgorithms(DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm crp)
        {
            // The digest algorithm serves the message digest and, in CAdES, the certificate
            // digest; GenerateManifest also names it in DigestMethod.
            Algorithm = alg;
            CrAlgorithm = crp;
        }

        //Ustawia certyfikat podpisującego
        public void SetSigningCertificate(X509Certificate2 cer)
        {
            // Must be set before Sign; Verify overwrites it with a certificate found in the
            // container.
            Certificate = cer;
        }

        //Zwraca certyfikat
        public X509Certificate2 GetCertificate()
        {
            return Certificate;
        }

        //Wczytuje plik do podpisania
        public void Load(string filename)
        {
            // Only this overload sets a container path that Verify can use; Sign and Save treat
            // this same file as the document to sign.
            FileDocumentName = filename;
            xAccessType = AccessType.SpecifiedFileName;
        }
        public void Load(Stream strm, string FileName = null)
        {
            // The stream is passed to the signer in Sign and copied from its current position to
            // its end in Save; Save builds the document's ZIP entry name from FileName, so
            // FileName must be given.
            DocumentStream = strm;
            FileDocumentName = FileName;
            xAccessType = AccessType.SpecifiedStream;
        }
        public void Load(byte[] buff, string FileName = null)
        {
            // The buffer is passed to the signer and copied whole into the ZIP; as with streams,
            // FileName supplies the entry name.
            DocumentBuffer = buff;
            FileDocumentName = FileName;
            xAccessType = AccessType.SpecifiedMemory;
        }

        //Weryfikacja podpisu - wykorzystuje Path.GetTempPath()
        public bool Verify()
        {
            // Falls back to the C drive root when no temp path is returned.
            string sDir = System.IO.Path.GetTempPath();
            if (String.IsNullOrEmpty(sDir)) sDir = "C:\\";
            return Verify(sDir);
        }
        //Weryfikacja podpisu
        // WorkingDirectory - folder roboczy gdzie będą rozpakowane dane z koperty (należy używać Path.GetTempPath())
        public bool Verify(string WorkingDirectory)
        {
            // The result stays false unless one of the recognised layouts below verifies
            // completely.
            bool bResult = false;
            if (!System.IO.Directory.Exists(WorkingDirectory)) System.IO.Directory.CreateDirectory(WorkingDirectory);

            // A random GUID in N format (32 hex digits) gives each call its own subfolder, so
            // unpacked files never mix; the loop draws a new GUID if that folder already exists.
            string sGUID = Guid.NewGuid().ToString("N");
            string WorkDir = System.IO.Path.Combine(WorkingDirectory, sGUID);
            while (System.IO.Directory.Exists(WorkDir))
            {
                sGUID = Guid.NewGuid().ToString("N");
                WorkDir = System.IO.Path.Combine(WorkingDirectory, sGUID);
            }
            if (!System.IO.Directory.Exists(WorkDir)) System.IO.Directory.CreateDirectory(WorkDir);

            //Wypakowuję box ASiC
            ExtractZipFile(this.FileDocumentName, null, WorkDir);
            // Only top-level files are listed; ExtractZipFile has already moved META-INF entries
            // up to this level.
            string[] arrFiles;
            arrFiles = System.IO.Directory.GetFiles(WorkDir);

            // Buckets: documents are names that IsOtherFile does not reserve, while manifests,
            // XAdES signature files and PKCS#7 files are found by prefix and extension,
            // case-insensitively except for the exact ASiCManifest prefix.
            List<string> lstDocuments = new List<string>();
            List<string> lstManifests = new List<string>();
            List<string> lstSignatures = new List<string>();
            List<string> lstPKCS7s = new List<string>();

            //Szukam plików
            foreach (string sFile in arrFiles)
            {
                string bFileName = System.IO.Path.GetFileName(sFile);
                // The tests run in order, so a file counts as a document only if no reserved
                // pattern matches, and only reserved files can become manifests or signatures; for
                // example, signatures001.xml is reserved, fails the manifest test and lands in
                // lstSignatures.
                if (!IsOtherFile(bFileName)) lstDocuments.Add(sFile);
                else if (bFileName.StartsWith("ASiCManifest") || (bFileName.ToLower().Contains("manifest") && bFileName.ToLower().EndsWith(".xml"))) lstManifests.Add(sFile);
                else if (bFileName.ToLower().StartsWith("signatures") && bFileName.ToLower().EndsWith(".xml")) lstSignatures.Add(sFile);
                // This is a separate if rather than an else branch: signature.p7s is reserved by
                // IsOtherFile and fails both tests above, so this list is the only one it enters.
                if (bFileName.ToLower().StartsWith("signature") && bFileName.ToLower().EndsWith(".p7s")) lstPKCS7s.Add(sFile);
            }

            //Sprawdzam metatype
            string sMimeTypeFile = System.IO.Path.Combine(WorkDir, ZIP_ENTRY_MIMETYPE);
            // A missing mimetype entry throws NGCException instead of returning false.
            if (!System.IO.File.Exists(sMimeTypeFile)) throw new NGCException("Nie znaleziono pliku metatype wewnątrz koperty ASiC.");
            string sMimeTypeContent = System.IO.File.ReadAllText(sMimeTypeFile);
            // An unknown mimetype leaves bResult false and goes straight to cleanup.
            if (sMimeTypeContent == MIME_ASiC_SIMPLE || sMimeTypeContent == MIME_ASiC_EXTENDED)
            {
                // With no manifest, the container is treated as XAdES or as a single CAdES
                // signature; if any manifest exists, every manifest goes through the Extended
                // CAdES path.
                if (lstManifests.Count == 0)
                {
                    /*****************************************
                     * Obsługa ASiC Simple/Extended jak XAdES
                     *****************************************/
                    int nVerifyCount = 0;
                    int nSigCount = lstSignatures.Count;
                    if (nSigCount > 0)
                    {
                        // With several signatures*.xml files, each is verified without a document
                        // path, so ProcessDocument receives null; all of them must pass.
                        if (nSigCount > 1)
                        {
                            //Obsługuję metodę załączonego podpisu - metodę detach
                            foreach (string sSigFile in lstSignatures)
                            {
                                if (VerifyXAdES(sSigFile, null)) nVerifyCount++;
                            }
                            if (nVerifyCount == nSigCount) bResult = true;
                        }
                        else
                        {
                            //Obsługuję metodę nieza łączonego podpisu - metoda enveloped
                            string sFileDoc = null;
                            // With one signature file, the first document found is passed on, and
                            // VerifyXAdES uses it only for the ProcessDocument callback.
                            if (lstDocuments.Count > 0) sFileDoc = lstDocuments[0];

                            if (VerifyXAdES(lstSignatures[0], sFileDoc)) nVerifyCount++;
                            if (nVerifyCount == nSigCount) bResult = true;
                        }
                    }
                    else
                    {
                        // Simple CAdES is accepted only with exactly one p7s file and one
                        // document, for example signature.p7s plus invoice.pdf; two documents
                        // leave the result false.
                        if (lstPKCS7s.Count == 1 && lstDocuments.Count == 1)
                        {
                            string sP7S = lstPKCS7s[0];
                            string sDocFile = lstDocuments[0];
                            // A non-empty document path makes VerifyCAdES treat its first argument
                            // as the p7s file itself rather than as a manifest.
                            if (VerifyCAdES(sP7S, sDocFile, WorkDir)) bResult = true;
                        }
                    }
                }
                else
                {
                    /*****************************************
                     * Obsługa ASiC Extended - CAdES
                     *****************************************/
                    int nVerifyCount = 0;
                    // Every manifest must verify; a single failure makes the whole container
                    // false.
                    int nManifestCount = lstManifests.Count;
                    if (nManifestCount > 0)
                    {
                        //Obsługa CAdES-B załączonego podpisu
                        foreach (string sManifest in lstManifests)
                        {
                            // A null document path tells VerifyCAdES to read the signature and
                            // document names from the manifest.
                            if (VerifyCAdES(sManifest, null, WorkDir)) nVerifyCount++;
                        }
                        if (nVerifyCount == nManifestCount) bResult = true;
                    }
                }
            }

            //Clean up
            try
            {
                // Deletes the top-level files, then the folder, which Directory.Delete needs to be
                // empty; any failure here is swallowed so the verification result is still
                // returned.
                if (!String.IsNullOrEmpty(WorkDir) && System.IO.Directory.Exists(WorkDir))
                {
                    string[] arrFilesForDelete = System.IO.Directory.GetFiles(WorkDir);
                    foreach (string k in arrFilesForDelete) System.IO.File.Delete(k);
                    System.IO.Directory.Delete(WorkDir);
                }
            }
            catch
            {
            }
            return bResult;
        }

        //Weryfikacja koperty CAdES-B
        private bool VerifyCAdES(string manifestfile, string sDocfile, string sDir)
        {
            // Works in two modes: with no document path, the first argument is a manifest to
            // parse; otherwise it is the p7s file and sDocfile is the data it signs.
            bool bResult = false;
            if (String.IsNullOrEmpty(sDocfile))
            {
                XmlDocument myDoc = new XmlDocument();
                myDoc.PreserveWhitespace = true;
                myDoc.Load(manifestfile);
                XmlNamespaceManager nsmXdoc = new XmlNamespaceManager(myDoc.NameTable);
                // This namespace must match the one GenerateManifest writes, or the ASiCManifest
                // element is not found and the result is false.
                nsmXdoc.AddNamespace("asic", "http://uri.etsi.org/02918/v1.2.1#");
                XmlNode root2 = myDoc.DocumentElement.SelectSingleNode("//asic:ASiCManifest", nsmXdoc);
                if (root2 != null)
                {
                    // Only the first SigReference and its first DataObjectReference are read.
                    XmlNode xnSigRef = root2.SelectSingleNode("./asic:SigReference", nsmXdoc);
                    string sMimeType = null;
                    string sSignatureFile = null;
                    string sDocFile = null;
                    if (xnSigRef != null)
                    {
                        foreach (XmlAttribute attr in xnSigRef.Attributes)
                        {
                            if (attr.Name == "MimeType") sMimeType = attr.Value;
                            else if (attr.Name == "URI")
                            {
                                // The URI keeps its META-INF/ prefix while extraction put the file
                                // at the top of sDir, so the prefix is removed:
                                // META-INF/signature001.p7s becomes signature001.p7s inside sDir.
                                string sCandidate = System.IO.Path.Combine(sDir, GetNameOnly(attr.Value));
                                // A URI that resolves outside sDir, such as ../x.p7s, leaves the
                                // signature path null and the check false.
                                if (IsInsideFolder(sCandidate, sDir)) sSignatureFile = sCandidate;
                            }
                        }
                        XmlNode xnDataObject = xnSigRef.SelectSingleNode("./asic:DataObjectReference", nsmXdoc);
                        if (xnDataObject != null)
                        {
                            foreach (XmlAttribute attr in xnDataObject.Attributes)
                            {
                                if (attr.Name == "URI")
                                {
                                    // The document URI is used without stripping, matching Save,
                                    // which stores the document at the ZIP root.
                                    string sCandidate = System.IO.Path.Combine(sDir, attr.Value);
                                    if (IsInsideFolder(sCandidate, sDir)) sDocFile = sCandidate;
                                }
                            }
                        }
                        // All three values must be present and the MimeType must match exactly;
                        // otherwise this manifest counts as failed.
                        if (!String.IsNullOrEmpty(sMimeType) && sMimeType == "application/pkcs7-signature" && !String.IsNullOrEmpty(sDocFile) && !String.IsNullOrEmpty(sSignatureFile))
                        {
                            CAdES_B cadesB = new CAdES_B(true);
                            cadesB.Load(sSignatureFile);
                            // Certificate checks go through ValidateCertificateASiC, so a null
                            // ValidateCertificate accepts any signer.
                            cadesB.ValidateCertificate = new CMSBase.ValidateCertificateType(ValidateCertificateASiC);
                            bResult = cadesB.Verify(sDocFile);
                            if (bResult && ProcessDocument != null) ProcessDocument(sDocFile);
                            // Stored even when verification failed, so after Verify the
                            // certificate belongs to the last manifest processed.
                            this.Certificate = cadesB.GetCertificate();
                        }
                    }   
                }
            }
            else
            {
                CAdES_B cadesB = new CAdES_B(true);
                cadesB.Load(manifestfile);
                cadesB.ValidateCertificate = new CMSBase.ValidateCertificateType(ValidateCertificateASiC);
                bResult = cadesB.Verify(sDocfile);
                if (bResult && ProcessDocument != null) ProcessDocument(sDocfile);
                this.Certificate = cadesB.GetCertificate();
            }
            return bResult;
        }

        //Weryfikuje certyfikat kopert ASiC
        private bool ValidateCertificateASiC(X509Certificate2 certificate)
        {
            if (ValidateCertificate != null) return ValidateCertificate(certificate);
            return true;
        }

        //Weryfikacja koperty XAdES-B
        private bool VerifyXAdES(string signaturefile, string sdocfile)
        {
            bool bResult = false;
            XmlDocument myDoc = new XmlDocument();
            myDoc.PreserveWhitespace = true;
            myDoc.Load(signaturefile);
            XmlNamespaceManager nsmXdoc = new XmlNamespaceManager(myDoc.NameTable);
            nsmXdoc.AddNamespace("asic", "http://uri.etsi.org/02918/v1.2.1#");
            nsmXdoc.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            // The file must have the XAdESSignatures root that Sign writes; any other root yields
            // false.
            XmlNode root2 = myDoc.DocumentElement.SelectSingleNode("//asic:XAdESSignatures", nsmXdoc);
            if (root2 != null)
            {
                // Only ds:Signature elements directly under that root are checked, and every one
                // of them must verify.
                XmlNodeList xSignatures = root2.SelectNodes("./ds:Signature", nsmXdoc);
                if (xSignatures != null)
                {
                    int nCounter = 0;
                    int nCount = xSignatures.Count;
                    foreach (XmlNode xsig in xSignatures)
                    {
                        if (xSignatures == null) break;
                        XAdES_B xades = new XAdES_B(true);
                        // Each signature node is verified on its own and is given the folder of
                        // the signature file, which also holds the extracted documents.
                        xades.LoadNode(xsig, System.IO.Path.GetDirectoryName(signaturefile));
                        xades.ValidateCertificate = new XMLDSigBase.ValidateCertificateType(ValidateCertificateASiC);
                        // The first failing signature ends the loop, so nCounter falls short of
                        // nCount and the result is false.
                        if (!xades.Verify()) break;
                        else
                        {
                            nCounter++;
                            // Set only for signatures that verified; with several, the last one
                            // wins.
                            this.Certificate = xades.GetCertificate();
                            if (ProcessDocument != null) ProcessDocument(sdocfile);
                        }
                    }
                    if (nCounter == nCount) bResult = true;
                }
            }
            return bResult;
        }
        //Zwraca true, jeśli plik nie jest plikiem sygnowanego dokumentu
        private bool IsOtherFile(string name)
        {
            // Reserved names are the signature files, the manifests and the fixed control entries,
            // all compared case-insensitively, so names such as Mimetype or SIGNATURES.XML are
            // reserved too; every other name counts as a signed document in Verify.
            if (name.ToLower().StartsWith("signatures") && name.ToLower().EndsWith(".xml")) return true;
            if (name.ToLower().StartsWith("signature") && name.ToLower().EndsWith(".p7s")) return true;
            if (name.StartsWith("ASiCManifest") || name.ToLower().StartsWith("asicmanifest")) return true;
            if (name.ToLower() == ZIP_ENTRY_MIMETYPE.ToLower()) return true;
            if (name.ToLower() == ZIP_ENTRY_DETACHED_FILE.ToLower()) return true;
            if (name.ToLower() == ZIP_TIMESTAMP_FILE.ToLower()) return true;
            if (name.ToLower() == ZIP_ENTRY_CONTAINER.ToLower()) return true;
            if (name.ToLower() == ZIP_ENTRY_METADATA.ToLower()) return true;
            return false;
        }

        //Tworzy kopertę XAdES-B lub CAdES-B
        public void Sign()
        {
            // Only file-name mode is checked up front; stream and memory sources are not checked
            // here.
            if (this.xAccessType == AccessType.SpecifiedFileName)
            {
                if (String.IsNullOrEmpty(FileDocumentName)) throw new NGCException("Nie wczytano pliku źródłowego.");
                if (!System.IO.File.Exists(FileDocumentName)) throw new NGCException("Nie znaleziono pliku: " + FileDocumentName);
            }
            if (SignatureLevel == ASiCType.Simple_XAdES_B || SignatureLevel == ASiCType.Extended_XAdES_B)
            {
                // Passes the instance's detached flag, which both constructors set to true.
                XAdES_B xbn = new XAdES_B(this.bDetached);
                xbn.SetSigningCertificate(Certificate);
                xbn.SetAlgorithms(Algorithm, CrAlgorithm);
                if (this.xAccessType == AccessType.SpecifiedFileName) xbn.Load(this.FileDocumentName);
                else if (this.xAccessType == AccessType.SpecifiedStream) xbn.Load(DocumentStream, this.FileDocumentName);
                else if (this.xAccessType == AccessType.SpecifiedMemory) xbn.Load(DocumentBuffer, this.FileDocumentName);
                xbn.Sign();
                string sSignature = xbn.GetSignature();
                if (String.IsNullOrEmpty(sSignature)) throw new NGCException("Sygnatura XAdES-B jest pusta.");
                // Wraps the ds:Signature in the asic:XAdESSignatures root that VerifyXAdES looks
                // for, then encodes the result as UTF-8 for Save.
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sb.Append("<asic:XAdESSignatures xmlns:asic=\"http://uri.etsi.org/02918/v1.2.1#\">");
                sb.Append(sSignature);
                sb.Append("</asic:XAdESSignatures>");
                sSignature = sb.ToString();
                ASiC_Signature = System.Text.Encoding.UTF8.GetBytes(sSignature);
            }
            else if (SignatureLevel == ASiCType.Simple_CAdES_B || SignatureLevel == ASiCType.Extended_CAdES_B)
            {
                // The CAdES Load overloads take no file name; the name matters only for the ZIP
                // entry written in Save.
                CAdES_B cbn = new CAdES_B(this.bDetached);
                if (this.xAccessType == AccessType.SpecifiedFileName) cbn.Load(this.FileDocumentName);
                else if (this.xAccessType == AccessType.SpecifiedStream) cbn.Load(DocumentStream);
                else if (this.xAccessType == AccessType.SpecifiedMemory) cbn.Load(DocumentBuffer);
                cbn.SetSignatureAlgorithm(CrAlgorithm);
                cbn.SetMessageDigestAlgorithm(Algorithm);
                cbn.SetSigningCertificate(Certificate);
                // One digest algorithm serves both the message and the signer certificate
                // reference.
                cbn.SetCertificateDigestAlgorithm(Algorithm);
                cbn.Sign();
                // The hash is fetched at every CAdES level, but only the Extended manifest written
                // by Save uses its Base64 form.
                byte[] hash = cbn.GetMSGHash();
                if (hash == null) throw new NGCException("Brak skrótu wiadomości.");
                CMSHash = Convert.ToBase64String(hash);
                ASiC_Signature = cbn.GetEnvelope();
                if (ASiC_Signature == null) throw new NGCException("Koperta CAdES-B jest pusta.");
            }
        }

        /// <summary>
        /// Builds the Extended CAdES manifest: one SigReference to META-INF/signature001.p7s, the
        /// entry name Save uses for that level, holding one DataObjectReference to the root
        /// document with its digest. The file name is XML-escaped, so a&amp;b.pdf is written as
        /// a&amp;amp;b.pdf, and the XML parser returns it unescaped when VerifyCAdES reads it back.
        /// </summary>
        private string GenerateManifest(string sDocFN, string sHash)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendLine("<asic:ASiCManifest xmlns:asic=\"http://uri.etsi.org/02918/v1.2.1#\">");
            sb.AppendLine("<asic:SigReference MimeType=\"application/pkcs7-signature\" URI=\"META-INF/signature001.p7s\">");
            sb.AppendLine("<asic:DataObjectReference URI=\"" + System.Security.SecurityElement.Escape(sDocFN) + "\">");
            string sAlgorithmName = "";
            sAlgorithmName = DigestAlorithms.GetDigestAlgorithmName(Algorithm);
            // DigestMethod and DigestValue use the XML-DSig namespace, unlike the asic-prefixed
            // elements around them.
            sb.AppendLine("<DigestMethod xmlns=\"http://www.w3.org/2000/09/xmldsig#\" Algorithm=\"" + sAlgorithmName + "\"/>");
            sb.Append("<DigestValue xmlns=\"http://www.w3.org/2000/09/xmldsig#\">");
            sb.Append(sHash);
            sb.Append("</DigestValue>");
            sb.AppendLine("</asic:DataObjectReference>");
            sb.AppendLine("</asic:SigReference>");
            sb.AppendLine("</asic:ASiCManifest>");
            return sb.ToString();
        }
        //Zapisuje koperty
        public void Save(string FileZip)
        {
            // Creates or overwrites the target file, then writes the container through the stream
            // overload.
            System.IO.Stream strm = System.IO.File.Create(FileZip);
            Save(strm);
        }

        //Zapisuje koperty
        public void Save(System.IO.Stream str)
        {
            // 'using' statement to correctly handle disposing of resources
            using (ZipOutputStream zipout = new ZipOutputStream(str))
            {
                // Turning Zip64 off makes entry headers use the classic ZIP format.
                zipout.UseZip64 = UseZip64.Off;
                zipout.SetLevel(this.compressionLevel);

                // These checks run after the zip stream is opened, so an exception here still
                // disposes it through the using block.
                if (ASiC_Signature == null) throw new NGCException("Nie znaleziono sygnatury. Należy wywołać metodę Sign.");
                if (this.xAccessType == AccessType.SpecifiedFileName)
                {
                    if (String.IsNullOrEmpty(FileDocumentName)) throw new NGCException("Nie wczytano pliku źródłowego. Należy wywołać metodę Load.");
                    if (!System.IO.File.Exists(FileDocumentName)) throw new NGCException("Nie znaleziono pliku: " + FileDocumentName);
                }

                string sEntrySignature = "";
                string sMimeType = MIME_ASiC_SIMPLE;
                // Each level maps to a signature entry name and a mimetype; the final else throws
                // for any other value.
                if (SignatureLevel == ASiCType.Simple_XAdES_B)
                {
                    sEntrySignature = ZIP_ENTRY_ASICS_METAINF_XADES_SIGNATURE;
                    sMimeType = MIME_ASiC_SIMPLE;
                }
                else if (SignatureLevel == ASiCType.Extended_XAdES_B)
                {
                    sEntrySignature = ZIP_ENTRY_ASICE_METAINF_XADES_SIGNATURE;
                    sMimeType = MIME_ASiC_EXTENDED;
                }
                else if (SignatureLevel == ASiCType.Simple_CAdES_B)
                {
                    sEntrySignature = ZIP_ENTRY_ASICS_METAINF_CADES_SIGNATURE;
                    sMimeType = MIME_ASiC_SIMPLE;
                }
                else if (SignatureLevel == ASiCType.Extended_CAdES_B)
                {
                    sEntrySignature = ZIP_ENTRY_ASICE_METAINF_CADES_SIGNATURE;
                    sMimeType = MIME_ASiC_EXTENDED;
                }
                else throw new NGCException("Format podpisu nie obsługiwany.");


                // The mimetype entry goes first and uncompressed, with its size and CRC set before
                // PutNextEntry so its header is complete when written, as ASiC readers expect.
                ZipEntry entryMimeType = new ZipEntry(ZIP_ENTRY_MIMETYPE);
                byte[] bufferMimeType = System.Text.Encoding.UTF8.GetBytes(sMimeType);
                entryMimeType.IsUnicodeText = true;
                entryMimeType.CompressionMethod = CompressionMethod.Stored;
                entryMimeType.Size = bufferMimeType.Length;
                Crc32 crcMimeType = new Crc32();
                crcMimeType.Update(bufferMimeType);
                entryMimeType.Crc = crcMimeType.Value;
                zipout.PutNextEntry(entryMimeType);
                zipout.Write(bufferMimeType, 0, bufferMimeType.Length);

                // The signature entry uses the compression level configured on the stream.
                ZipEntry entrySignature = new ZipEntry(sEntrySignature);
                entrySignature.IsUnicodeText = true;
                zipout.PutNextEntry(entrySignature);
                zipout.Write(this.ASiC_Signature, 0, this.ASiC_Signature.Length);

                // Only the file-name part becomes the entry name, so the document sits at the ZIP
                // root: docs/a.pdf becomes a.pdf; in stream and memory modes this is the FileName
                // given to Load.
                string sDocFN = System.IO.Path.GetFileName(this.FileDocumentName);
                ZipEntry entryDoc = new ZipEntry(sDocFN);
                entryDoc.IsUnicodeText = true;
                zipout.PutNextEntry(entryDoc); 

                // The document body is copied in 4096-byte chunks from whichever source
                // xAccessType selects.
                byte[] buffer = new byte[4096];
                int len = 0;
                if (this.xAccessType == AccessType.SpecifiedFileName)
                {
                    using (System.IO.FileStream f = System.IO.File.OpenRead(this.FileDocumentName))
                    {
                        len = f.Read(buffer, 0, buffer.Length);
                        while (len > 0)
                        {
                            zipout.Write(buffer, 0, len);
                            len = f.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
                else if (this.xAccessType == AccessType.SpecifiedStream)
                {
                    // A null stream leaves the document entry empty.
                    if (DocumentStream != null)
                    {
                        len = DocumentStream.Read(buffer, 0, buffer.Length);
                        while (len > 0)
                        {
                            zipout.Write(buffer, 0, len);
                            len = this.DocumentStream.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
                else if (this.xAccessType == AccessType.SpecifiedMemory)
                {
                    using (System.IO.MemoryStream strm2 = new System.IO.MemoryStream(DocumentBuffer))
                    {
                        len = strm2.Read(buffer, 0, buffer.Length);
                        while (len > 0)
                        {
                            zipout.Write(buffer, 0, len);
                            len = strm2.Read(buffer, 0, buffer.Length);
                        }
                    }   
                }

                // Only Extended CAdES gets the manifest, built from the root entry name and the
                // hash stored by Sign, so Sign must have run at this level.
                if (this.SignatureLevel == ASiCType.Extended_CAdES_B)
                {
                    string sManifest = GenerateManifest(sDocFN, CMSHash);
                    byte[] bufferASiCManifest = System.Text.Encoding.UTF8.GetBytes(sManifest);
                    // After extraction this entry's name starts with ASiCManifest, so Verify files
                    // it as a manifest and takes the Extended CAdES path.
                    ZipEntry entryASiCManifest = new ZipEntry("META-INF/ASiCManifest001.xml");
                    entryASiCManifest.IsUnicodeText = true;
                    zipout.PutNextEntry(entryASiCManifest);
                    zipout.Write(bufferASiCManifest, 0, bufferASiCManifest.Length);
                }

            // Finishes the archive and writes the central directory before the using block
            // disposes the stream.
            zipout.Close();
            }
        }

        //Pomocnicza funkcja do wypakowywania plików z bazy ZIP
        public void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            ZipFile zf = null;
            try
            {
                // Opened for reading only; the finally block closes this stream together with the
                // ZipFile.
                System.IO.FileStream fs = System.IO.File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);
                if (!String.IsNullOrEmpty(password))
                {
                    zf.Password = password;     // AES encrypted entries are handled automatically
                }
                foreach (ZipEntry zipEntry in zf)
                {
                    // Directory entries are skipped; only file entries are written out.
                    if (zipEntry.IsFile)
                    {   
                        String entryFileName = zipEntry.Name;
                        // Drops only the first path segment, so META-INF/signatures.xml lands
                        // directly in outFolder while a/b/c.txt keeps b/c.txt as a subfolder path.
                        entryFileName = GetNameOnly(entryFileName);
                        string fullZipToPath = System.IO.Path.Combine(outFolder, entryFileName);
                        // Any entry name that resolves outside outFolder, such as ../x, stops the
                        // extraction.
                        if (!IsInsideFolder(fullZipToPath, outFolder))
                            throw new NGCException("Nieprawidłowa nazwa pliku w kopercie ASiC: " + zipEntry.Name);
                        // 4K is optimum
                        byte[] buffer = new byte[4096];
                        Stream zipStream = zf.GetInputStream(zipEntry);
                        string directoryName = System.IO.Path.GetDirectoryName(fullZipToPath);
                        // Creates the subfolder left by a multi-level entry name; for flat names
                        // this is outFolder itself.
                        if (directoryName.Length > 0) System.IO.Directory.CreateDirectory(directoryName);
                        using (FileStream streamWriter = System.IO.File.Create(fullZipToPath))
                        {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }
            }
            catch(Exception exR)
            {
                // Every error, including the bad-name exception above, is rethrown as NGCException
                // with the original message appended, so callers only need to catch one type.
                throw new NGCException("Błąd w czasie rozpakowywania koperty ASiC. Wyjątek: " + exR.Message);
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // Both sides are made absolute before comparing. Example: folder C:\tmp\ab becomes
            // C:\tmp\ab\, so path C:\tmp\ab\..\x resolves to C:\tmp\x and fails, while
            // C:\tmp\ab\doc.pdf passes. A null or empty folder means the current directory.
            string baseDir = System.IO.Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling such as C:\tmp\abc from matching the prefix
            // C:\tmp\ab.
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) baseDir += System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path);
            // Case is ignored in the prefix test, so paths that differ only in letter case still
            // count as inside.
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        private static String GetNameOnly(String entryFileName)
        {
            // Removes everything up to and including the first slash only:
            // META-INF/signature001.p7s gives signature001.p7s, a/b/c gives b/c, and a name
            // without a slash comes back unchanged; backslashes are not treated as separators.
            if (entryFileName.Contains("/"))
            {
                int n = entryFileName.IndexOf("/");
                entryFileName = entryFileName.Remove(0, n + 1);
            }
            return entryFileName; 
        }

        /// <summary>
        /// Receives the path of a verified document inside the temporary work folder.
        /// </summary>
        public delegate void ProcessDocumentType(string sFileName);
        /// <summary>
        /// Returning false rejects the signer certificate.
        /// </summary>
        public delegate bool ValidateCertificateType(X509Certificate2 certificate);
    }
}
