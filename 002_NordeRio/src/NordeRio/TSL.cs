/*
 * Downloads ETSI trusted service status lists (the EU list of lists and the national lists it
 * points to), checks their XAdES signatures and expiry, caches them on disk, and gathers the
 * certificates of the trust services they publish. The static entry points create a TSL instance,
 * configure proxy, timeout and directories, and call TSLDownload at level 0. That call walks each
 * OtherTSLPointer and calls itself at level 1 for each national list, appending certificates to
 * one shared list. BuildExtraChain and FillOCSPCRLP then use those certificates to build a chain
 * for a certificate and to collect its OCSP and CRL supply points. Separately, DownloadCRL fetches
 * a CRL into a Windows store or a folder. The progress delegates, the cancel flag and the
 * ServicePointManager settings are static or process-wide, so every instance and caller shares
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using BriroZa;
using System.IO;
using System.Net;
using Org.BouncyCastle.Asn1.X509;

namespace NordeRio
{
    /// <summary>
    /// Instance fields hold the settings and results of one download run. The static members
    /// (callbacks, cancel flag, CRL folder) are shared by every instance and by the static helpers.
    /// </summary>
    public class TSL
    {
        /// <summary>
        /// Receives one line of status text. Callers check the static field for null before each
        /// call, so leaving it unset just drops the messages.
        /// </summary>
        public delegate void InfoStatus(string sText);
        /// <summary>
        /// Shows a wait indicator with the given text while a signature is verified (true), and
        /// hides it again with an empty text (false).
        /// </summary>
        public delegate void InfoTimer(string sMsg, bool bVisible);
        /// <summary>
        /// Called once per pointer in the EU list with its 1-based position, the pointer count and
        /// the territory code. The last flag tells whether that territory matched the requested
        /// country filter.
        /// </summary>
        public delegate void InfoProgressOTSL(int actual, int total, string country, int level, bool bDownloaded);
        /// <summary>
        /// When true, DownloadCRLDefault reports success without any network access, so callers
        /// cannot tell a blocked update from a real one.
        /// </summary>
        public static bool m_bBlockCRLUpdate = false;
        /// <summary>
        /// Only applies to a national list already on disk, and only when EU caching is on. With
        /// caching off, every national list is downloaded regardless of this mode.
        /// </summary>
        public enum UpdateMode
        {
            /// <summary>
            /// Always re-downloads the national list, even if the local copy is still valid.
            /// </summary>
            DownloadAlways = 0,
            /// <summary>
            /// Reuses the local copy unless its NextUpdate has passed, its signature fails, or its
            /// signer is not among the certificates the EU list published.
            /// </summary>
            DownloadOnlyNotValid = 1
        }
        /// <summary>
        /// One certificate taken from a TSPService entry. TypQC holds the text of the
        /// ServiceTypeIdentifier, TypServ the ServiceStatus, and SupPoints the trimmed text of each
        /// ServiceSupplyPoints element. Every certificate of the same service gets the same three
        /// values.
        /// </summary>
        public struct X509InfoElement
        {
            public X509Certificate2 Cert;
            public string TypQC;
            public string TypServ;
            public List<string> SupPoints;
        }
        /// <summary>
        /// Message of the last failure, read back through GetError. It is cleared at the start of
        /// each level-0 run.
        /// </summary>
        private string strError;
        /// <summary>
        /// Stays null until EnableBuildCertCol is called. It is cleared at each level-0 start, and
        /// the recursive level-1 calls on the same instance append to it, so after one run it holds
        /// entries from every processed list.
        /// </summary>
        List<X509InfoElement> lstCerts;
        /// <summary>
        /// Where downloaded lists are written and where cached EU and national lists are looked up.
        /// When empty, nothing is saved and cache lookups resolve against the working directory.
        /// </summary>
        String strDirectory;
        /// <summary>
        /// Receives lists whose signature failed or whose signer was not accepted. When empty,
        /// those lists are not written.
        /// </summary>
        String strErrorDirectory;
        /// <summary>
        /// If it holds any entries, the level-0 loop skips every territory not in it (compared
        /// case-insensitively). Skipped territories are still reported to the progress callback.
        /// </summary>
        public List<string> m_AllowCountry = new List<string>();
        /// <summary>
        /// When true, TSPService certificates are added to lstCerts; toggled only through
        /// EnableBuildCertCol and DisableBuildCertCol.
        /// </summary>
        bool bBuildCertColFromTSL;
        /// <summary>
        /// Selects which X509Certificate nodes of a service are collected; see
        /// SetArchiveCertStatus.
        /// </summary>
        bool bIncludeArchiveCerts;
        /// <summary>
        /// Enables reuse of the saved EU list and of national lists found on disk.
        /// </summary>
        bool bCacheEUTSL;
        String m_sProxyAdr;
        String m_sProxyUser;
        String m_sProxyPass;
        /// <summary>
        /// Request timeout in milliseconds. Only positive values are applied, so -1 keeps the
        /// WebRequest default.
        /// </summary>
        int m_nTimeout;
        /// <summary>
        /// Static, so Cancel stops work on every instance. It stays set until Clear runs or any TSL
        /// constructor runs, because both constructors reset it.
        /// </summary>
        private static bool bCancel;
        public static String Separator = "|";
        /// <summary>
        /// Caption of the dialog shown by TrustAllCertificateCallback.
        /// </summary>
        public static string ProgramName = "Płatnik";
        /// <summary>
        /// File name, under strDirectory, of the cached EU list. It is also passed to SaveTSL as
        /// the literal target file name.
        /// </summary>
        public static string EUTSLName = "EU.xml";
        /// <summary>
        /// When non-empty, each downloaded CRL is also written to this folder under a name derived
        /// from its issuer DN.
        /// </summary>
        public static string m_FolderCRL;
        public static List<string> m_CDPs = new List<string>();
        /// <summary>
        /// Separator line sent to the status callback around each list. Some places skip it when it
        /// is empty.
        /// </summary>
        public static string MAXLINE = "--------------------------------------------------------------------------------------------------------------";
        public static string NEWLINE = "\n";
        /// <summary>
        /// Static callbacks shared by all instances and static methods. They are null-checked
        /// before every call.
        /// </summary>
        public static InfoProgressOTSL GetInfoProgress;
        public static InfoStatus GetInfoStatus;
        public static InfoTimer GetInfoTimer;
        /// <summary>
        /// Chooses when a cached national list is replaced; see UpdateMode.
        /// </summary>
        private UpdateMode UMode;

        /// <summary>
        /// Defaults: no proxy, no saving, no certificate collection, archive certificates included,
        /// EU caching off, default timeout and DownloadOnlyNotValid. It also installs the
        /// process-wide TLS settings and resets the static cancel flag, which discards a pending
        /// Cancel.
        /// </summary>
        public TSL()
        {
            m_sProxyAdr = null;
            m_sProxyUser = null;
            m_sProxyPass = null;
            strError = "";
            strDirectory = "";
            strErrorDirectory = "";
            bBuildCertColFromTSL = false;
            bIncludeArchiveCerts = true;
            bCacheEUTSL = false;
            m_nTimeout = -1;
            bCancel = false;
            UMode = UpdateMode.DownloadOnlyNotValid;
            InitTLSCallbacks();
        }
        /// <summary>
        /// Same defaults as the parameterless constructor. Passing true also allocates lstCerts
        /// through EnableBuildCertCol, so TSLDownload can collect certificates.
        /// </summary>
        public TSL(bool bBuildCertCol)
        {
            m_sProxyAdr = null;
            m_sProxyUser = null;
            m_sProxyPass = null;
            strError = "";
            if (bBuildCertCol)
                EnableBuildCertCol();
            else
                bBuildCertColFromTSL = false;
            bCancel = false;
            bIncludeArchiveCerts = true;
            bCacheEUTSL = false;
            strDirectory = "";
            strErrorDirectory = "";
            UMode = UpdateMode.DownloadOnlyNotValid;
            m_nTimeout = -1;
            InitTLSCallbacks();
        }
        /// <summary>
        /// True makes collection take every X509Certificate under a TSPService, including those in
        /// its history entries. False takes only the ServiceInformation/ServiceDigitalIdentity
        /// certificate.
        /// </summary>
        public void SetArchiveCertStatus(bool bInclude)
        {
            bIncludeArchiveCerts = bInclude;
        }
        /// <summary>
        /// Besides enabling the four-hour reuse of the EU list, this also decides whether national
        /// lists found on disk may be kept (see the check after the local-copy branch).
        /// </summary>
        public void SetCacheEUTSL(bool bCache)
        {
            bCacheEUTSL = bCache;
        }
        /// <summary>
        /// An empty address means no proxy at all. With an address but no user, the proxy uses the
        /// default Windows credentials; otherwise it uses the given user and password.
        /// </summary>
        public void SetProxy(String sProxyAdr, String sProxyUser, String sProxyPass)
        {
            m_sProxyAdr = sProxyAdr;
            m_sProxyUser = sProxyUser;
            m_sProxyPass = sProxyPass;
        }
        /// <summary>
        /// Value in milliseconds; zero or negative keeps the default.
        /// </summary>
        public void SetTimeout(int timo)
        {
            m_nTimeout = timo;
        }
        /// <summary>
        /// Checked before each request, on each pointer of the EU list, on each certificate
        /// collected and in SaveTSL. A running download then returns false with the cancellation
        /// message.
        /// </summary>
        public static void Cancel()
        {
            bCancel = true;
        }
        /// <summary>
        /// Must be called (or a new instance created) before the next run, or every later run stops
        /// at its first cancellation check.
        /// </summary>
        public static void Clear()
        {
            bCancel = false;
        }

        /// <summary>
        /// Server certificate callback for every HTTPS request in the process. With no policy
        /// errors it returns true at once. Otherwise it builds a Polish message listing the
        /// certificate subject, issuer and each chain status text, asks the user Yes/No, and
        /// rejects the connection only on No.
        /// </summary>
        public static bool TrustAllCertificateCallback(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            String Message = "Wystąpił problem z certyfikatem zabezpieczeń.";
            // Subject and issuer are only read when a certificate was presented.
            // RemoteCertificateNotAvailable on its own means cert carries nothing to show.
            if (errors != System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                Message += "\n";
                Message += "\nPodmiot certyfikatu:\n\t" + cert.Subject;
                Message += "\nWystawca:\n\t" + cert.Issuer;
            }
            Message += "\n\nStatus weryfikacji:";
            bool bFound = false;

            // The flags are checked separately. For example, ChainErrors together with
            // NameMismatch adds the chain status lines and the name-mismatch line, then asks once.
            if (errors == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                Message += "\n - Brak certyfikatu SSL.";
                bFound = true;
            }
            else if ((errors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                if (chain != null)
                {
                    // Only non-empty status texts are appended, so an entry with no text adds
                    // nothing to the message.
                    foreach (X509ChainStatus binfo in chain.ChainStatus)
                    {
                        if (binfo.StatusInformation.Length > 0)
                        {
                            Message += "\n - ";
                            Message += binfo.StatusInformation;
                        }
                    }
                }
                bFound = true;
            }
            if ((errors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                Message += "\n - Nazwa w certyfikacie nie odpowiada adresowi serwera.";
                bFound = true;
            }
            if (bFound)
            {
                if (MessageBox.Show(Message + "\n\nCzy chcesz mimo to kontynuować ?", ProgramName, MessageBoxButtons.YesNo) == DialogResult.No)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Changes global ServicePointManager state, which affects every web request in the
        /// AppDomain, not just this class. It allows TLS 1.0 only; TSLDownload and DownloadCRL
        /// later overwrite the protocol set before each download.
        /// </summary>
        public void InitTLSCallbacks()
        {
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(TrustAllCertificateCallback);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// Must run before TSLDownload whenever collection is wanted: level 0 calls lstCerts.Clear,
        /// and every found certificate is added to this list.
        /// </summary>
        public void EnableBuildCertCol()
        {
            bBuildCertColFromTSL = true;
            lstCerts = new List<X509InfoElement>();
        }
        /// <summary>
        /// After this, GetCertificates returns null and TSLDownload no longer touches the list.
        /// </summary>
        public void DisableBuildCertCol()
        {
            bBuildCertColFromTSL = false;
            lstCerts = null;
        }

        public void SetUpdateMode(UpdateMode mode)
        {
            UMode = mode;
        }
        public String GetError()
        {
            return strError;
        }
        /// <summary>
        /// Sets both target directories. Only the first one is also used to find cached lists.
        /// </summary>
        public void SaveTSLWhenDownloaded(String sDirectory, String sErrorDirectory)
        {
            strDirectory = sDirectory;
            strErrorDirectory = sErrorDirectory;
        }


        /// <summary>
        /// Returns the instance's own list, not a copy. The next level-0 TSLDownload clears it.
        /// </summary>
        public List<X509InfoElement> GetCertificates()
        {
            return lstCerts;
        }
        /// <summary>
        /// First widens the protocol set to TLS 1.0–1.2. If the runtime rejects that with
        /// NotSupportedException, it falls back to TLS 1.0 alone. DownloadCRLDefault turns its own
        /// exceptions into false, so the catch here in practice covers the property assignment.
        /// </summary>
        public static bool DownloadCRL(int Level, String sUrl, int nTimeout, String sProxyAdr, String sProxyUser, String sProxyPass, bool bAddToStore)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                return DownloadCRLDefault(Level, sUrl, nTimeout, sProxyAdr, sProxyUser, sProxyPass, bAddToStore);
            } catch (NotSupportedException)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                return DownloadCRLDefault(Level, sUrl, nTimeout, sProxyAdr, sProxyUser, sProxyPass, bAddToStore);
            }

        }
        /// <summary>
        /// sUrl has the form "address|store". Status text is reported only when Level is 0. Success
        /// means the body was fetched, even if it was empty, failed to register or could not be
        /// written to the folder. Any exception during the download gives false.
        /// </summary>
        public static bool DownloadCRLDefault(int Level, String sUrl, int nTimeout, String sProxyAdr, String sProxyUser, String sProxyPass, bool bAddToStore)
        {
            if(m_bBlockCRLUpdate)
            {
                if (GetInfoStatus != null && Level == 0)
                    GetInfoStatus("Blokada aktualizacji list CRL jest aktywna.");
                return true;
            }
            try
            {
                String[] sTab = sUrl.Split(new char[] { '|' });
                String sURI = null;
                String sStore = "CA";
                // An input without '|' yields one part and is rejected before any request.
                if(sTab.Length < 2)
                {
                    if (GetInfoStatus != null && Level == 0)
                        GetInfoStatus("Błąd parsowania adresu listy CRL.");
                    return false;
                }
                else if (sTab.Length == 2)
                {
                    sURI = sTab[0];
                    sStore = sTab[1];
                }
                else
                {
                    sURI = "";
                    for (int i = 0; i < (sTab.Length - 1); i++)
                        sURI += sTab[i];
                    sStore = sTab[sTab.Length - 1];
                }

                // For input such as "|CA" the address part is empty, so the whole input string is
                // used as the address.
                if (string.IsNullOrEmpty(sURI))
                {
                    sURI = sUrl;
                    if (string.IsNullOrEmpty(sUrl))
                    {
                        if (GetInfoStatus != null && Level == 0)
                            GetInfoStatus("Nie można ustalić adresu listy CRL.");
                        return false;
                    }
                }

                if (GetInfoStatus != null && Level == 0)
                    GetInfoStatus("Trwa łączenie z punktem dystrybucji list CRL.");

                if (GetInfoStatus != null && Level == 0)
                    GetInfoStatus("Pobieranie listy CRL z adresu: " + sURI);

                // Proxy handling matches TSLDownloadDefault. With no proxy address, Proxy is set
                // to null, so the request bypasses any system proxy.
                WebRequest wrq = WebRequest.Create(sURI);
                WebProxy wp = null;
                if (!string.IsNullOrEmpty(sProxyAdr))
                {
                    wp = new WebProxy(sProxyAdr);
                    wp.UseDefaultCredentials = false;
                    if (!string.IsNullOrEmpty(sProxyUser))
                        wp.Credentials = new NetworkCredential(sProxyUser, sProxyPass);
                    else
                        wp.UseDefaultCredentials = true;
                }
                wrq.Proxy = wp;
                wrq.Credentials = CredentialCache.DefaultCredentials;

                if (nTimeout > 0)
                    wrq.Timeout = nTimeout;
                // The cancel flag is checked once, just before the request is sent. After that the
                // download runs to completion.
                if (bCancel)
                {
                    String sErr = "Proces pobierania został przerwany przez użytkownika";
                    if (GetInfoStatus != null && Level == 0)
                        GetInfoStatus(sErr);
                    return false;
                }
                // The whole response is copied into memory before anything else is done, so the
                // CRL size is bounded only by available memory.
                System.IO.Stream responseStream = wrq.GetResponse().GetResponseStream();

                System.IO.MemoryStream ms = new MemoryStream();
                Utils.CopyStream(responseStream, ms);
                byte[] buffer = ms.ToArray();
                if (buffer != null && buffer.Length > 0)
                {
                    if (GetInfoStatus != null && Level == 0)
                        GetInfoStatus("Typ listy: " + sStore);
                    if (GetInfoStatus != null && Level == 0)
                        GetInfoStatus("Lista CRL została pobrana.");
                    // Registration into the Windows store is optional and its failure only
                    // suppresses the status message.
                    if (bAddToStore)
                    {
                        if (RegisterCRL(sStore, buffer))
                            if (GetInfoStatus != null && Level == 0)
                                GetInfoStatus("Lista CRL została dodana do magazynu " + sStore + ".");
                    }
                    // BouncyCastle parses the CRL to read its issuer DN in reversed order. The
                    // characters Windows forbids in file names are removed, and the bytes are
                    // written to "<DN>.crl", overwriting any earlier file for the same issuer. Any
                    // parse or write error is swallowed.
                    if(!string.IsNullOrEmpty(m_FolderCRL))
                    {
                        try
                        {
                            Org.BouncyCastle.X509.X509CrlParser oX509CrlParser = new Org.BouncyCastle.X509.X509CrlParser();
                            Org.BouncyCastle.X509.X509Crl x = oX509CrlParser.ReadCrl(buffer);
                            string s1 = x.IssuerDN.ToString(true, X509Name.DefaultSymbols);
                            string[] forbidden = new string[] { ":", "?", "/", "\\", "*", "|", "<", ">" };
                            foreach (string sf in forbidden)
                            {
                                if (s1.Contains(sf))
                                    s1 = s1.Replace(sf, "");
                            }
                            string sCRLPath = Path.Combine(m_FolderCRL, s1) + ".crl";
                            File.WriteAllBytes(sCRLPath, buffer);
                            if (GetInfoStatus != null && Level == 0)
                                GetInfoStatus("Lista CRL została zapisana do pliku " + sCRLPath + ".");
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    if (GetInfoStatus != null && Level == 0)
                        GetInfoStatus("Lista CRL jest pusta.");
                }
                responseStream.Close();
                return true;
            }
            catch (Exception e)
            {
                // Network, parse and store errors all end here with false; the message reaches the
                // callback only at level 0.
                if (GetInfoStatus != null && Level == 0)
                    GetInfoStatus("Wystąpił błąd w czasie pobierania listy CRL. Komunikat: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Opens the named store of the current user read-write and creates a CRL context from the
        /// encoded bytes. It adds the context with the replace-existing disposition, so a matching
        /// CRL already in the store is replaced. It returns false when the bytes cannot be turned
        /// into a context. Exceptions from opening the store propagate to the caller.
        /// </summary>
        static bool RegisterCRL(String sStoreName, byte[] byCRL)
        {
            const uint CERT_STORE_ADD_REPLACE_EXISTING = 3;
            bool bret = false;
            X509Store store = new X509Store(sStoreName);
            store.Open(OpenFlags.ReadWrite);
            IntPtr pc = CAPI.WinCrypt32.CertCreateCRLContext(CAPI.WinCrypt32.X509_ASN_ENCODING |
                                    CAPI.WinCrypt32.PKCS_7_ASN_ENCODING,
                                    byCRL, (int)byCRL.Length);
            if (pc != IntPtr.Zero)
            {
                IntPtr crlContext = IntPtr.Zero;
                bret = CAPI.WinCrypt32.CertAddCRLContextToStore(
                          store.StoreHandle,   /* handle of the destination store */
                          pc,                  /* a pointer to a CRL_CONTEXT */
                          CERT_STORE_ADD_REPLACE_EXISTING,  /* This replaces a matching CRL in the store or adds a new one */
                          ref crlContext);
                // The store keeps its own reference after the add, so the local context is freed
                // whether or not the add succeeded.
                CAPI.WinCrypt32.CertFreeCRLContext(pc);
            }
            store.Close();
            return bret;
        }

        /// <summary>
        /// Applies the same TLS 1.0–1.2 attempt and TLS 1.0 fallback as DownloadCRL. The recursive
        /// level-1 calls also come through here, so the protocol set is re-applied before each
        /// national list.
        /// </summary>
        public bool TSLDownload(String sUrl, int Level, X509Certificate2Collection TslCertCol, String Country, ref bool bException)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                return TSLDownloadDefault(sUrl, Level, TslCertCol, Country, ref bException);
            }
            catch (NotSupportedException)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                return TSLDownloadDefault(sUrl, Level, TslCertCol, Country, ref bException);
            }

        }
        /// <summary>
        /// Level 0 processes the EU list of lists; any other level (the recursion passes 1)
        /// processes one national list. At level 0, Country filters pointers by territory; at level
        /// 1 it names the saved file. TslCertCol is used only at level 1 to accept the list's
        /// signer. bException is set when a download failed. The result is false when this list or
        /// any national list processed from it failed, and exceptions outside the marked try blocks
        /// propagate to the caller.
        /// </summary>
        public bool TSLDownloadDefault(String sUrl, int Level, X509Certificate2Collection TslCertCol, String Country, ref bool bException)
        {
            bool bret = true;
            System.IO.Stream responseStream = null;
            X509Certificate2Collection x509certcol = null;
            bool bValidSigner = false;
            bool bLoadOK = false;
            bool bLocalCacheUsed = false;
            String sActualCountry = Country;

            // Level-0 setup: resets the error text and the collected certificates, and creates the
            // collection that gathers the signing certificates published in the EU pointers.
            if (Level == 0)
            {
                if (GetInfoStatus != null)
                {
                    GetInfoStatus("Przetwarzanie europejskiej listy TSL.");
                    if (!string.IsNullOrEmpty(MAXLINE))
                        GetInfoStatus(MAXLINE);
                }

                sActualCountry = "EU";
                strError = "";
                if (bBuildCertColFromTSL)
                    lstCerts.Clear();

                x509certcol = new X509Certificate2Collection();
                // The saved EU list is reused only if its file was written less than four hours
                // ago, its signature verifies and its NextUpdate has not passed. For example, a
                // file written 3.5 hours ago with a valid signature is read from disk; one written
                // 5 hours ago, or with a future timestamp (negative age), is downloaded again.
                if (bCacheEUTSL)
                {
                    String path = Path.Combine(strDirectory, EUTSLName);
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        FileInfo fi = new FileInfo(path);
                        TimeSpan ts = DateTime.Now - fi.LastWriteTime;
                        if (ts.TotalHours >= 0 && ts.TotalHours < 4)
                        {
                            bool bNextUpd = false;
                            if (ValidateXAdES(path, out bNextUpd))
                            {
                                if (!bNextUpd)
                                {
                                    responseStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                                    if (GetInfoStatus != null)
                                        GetInfoStatus("Wczytanie europejskiej listy TSL z lokalizacji lokalnej.");
                                    // With the cached file in use, bLoadOK stays false, so the EU
                                    // list is not saved again at the end.
                                    bLocalCacheUsed = true;
                                }
                            }
                            else
                            {
                                if (GetInfoStatus != null)
                                    GetInfoStatus("Nie można zweryfikować poprawności europejskiej listy TSL z lokalizacji lokalnej. Wymagana jest aktualizacja.");
                            }
                        }

                    }
                }
            }
            // Level-1 calls always reach this branch, since only level 0 can open a cached file.
            if (responseStream == null)
            {
                bLocalCacheUsed = false;
                try
                {
                    if (Level == 0 && GetInfoStatus != null)
                        GetInfoStatus("Trwa łączenie z punktem udostępniania europejskiej listy TSL.");

                    if (GetInfoStatus != null)
                        GetInfoStatus("Pobieranie listy TSL z adresu: " + sUrl);

                    WebRequest wrq = WebRequest.Create(sUrl);
                    WebProxy wp = null;
                    if (!string.IsNullOrEmpty(m_sProxyAdr))
                    {
                        wp = new WebProxy(m_sProxyAdr);
                        wp.UseDefaultCredentials = false;
                        if (!string.IsNullOrEmpty(m_sProxyUser))
                            wp.Credentials = new NetworkCredential(m_sProxyUser, m_sProxyPass);
                        else
                            wp.UseDefaultCredentials = true;
                    }
                    wrq.Proxy = wp;
                    wrq.Credentials = CredentialCache.DefaultCredentials;

                    if (m_nTimeout > 0)
                        wrq.Timeout = m_nTimeout;
                    // A cancellation here returns before the request, but the failure message
                    // reaches the callback only at level 0.
                    if (bCancel)
                    {
                        strError = "Proces pobierania został przerwany przez użytkownika";
                        if (GetInfoStatus != null && Level == 0)
                            GetInfoStatus(strError);
                        return false;
                    }

                    // Only the response stream is obtained here; the body is read by
                    // XmlDocument.Load below, so the "downloaded" message precedes the actual
                    // transfer.
                    responseStream = wrq.GetResponse().GetResponseStream();

                    if (GetInfoStatus != null)
                        GetInfoStatus("Lista TSL została pobrana.");
                    bLoadOK = true;

                }
                catch (Exception ex)
                {
                    bException = true;
                    strError = "Wystąpił błąd w czasie pobierania listy TSL. Treść: " + ex.Message;
                    if (GetInfoStatus != null)
                        GetInfoStatus(strError);
                    return false;
                }
            }
            // Resolver disabled so no external DTDs or entities are fetched. Whitespace is
            // preserved because signature digests cover the exact text. The copy is re-parsed from
            // the original's markup before verification and is the document written to disk.
            XmlDocument xmlTSLCopy = new XmlDocument();
            XmlDocument xmlTSL = new XmlDocument();
            xmlTSL.XmlResolver = null;
            xmlTSLCopy.XmlResolver = null;
            xmlTSL.PreserveWhitespace = true;
            xmlTSLCopy.PreserveWhitespace = true;
            try
            {
                if (GetInfoStatus != null)
                    GetInfoStatus("Analiza struktury listy TSL.");
                if (GetInfoTimer != null)
                    GetInfoTimer("Proszę czekać...", true);
                xmlTSL.Load(responseStream);
                xmlTSLCopy.LoadXml(xmlTSL.OuterXml);
                if (GetInfoTimer != null)
                    GetInfoTimer("", false);
                if (GetInfoStatus != null)
                    GetInfoStatus("Struktura listy TSL jest poprawna.");
                responseStream.Close();
            }
            catch (Exception e)
            {
                if (Level == 0)
                {
                    strError = e.Message;
                    if (GetInfoStatus != null)
                        GetInfoStatus("Wystąpił błąd w czasie weryfikacji struktury listy TSL. Treść: " + strError);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            if (GetInfoTimer != null)
                GetInfoTimer("Proszę czekać...", true);

            // Load or Verify failures are reported and treated like a failed verification, since
            // bVal stays false.
            XAdES_B x = new XAdES_B();
            if (xmlTSL != null)
            {
                bool bVal = false;
                try
                {
                    x.Load(xmlTSL);
                    bVal = x.Verify();
                }
                catch (Exception ex)
                {
                    if (GetInfoStatus != null)
                        GetInfoStatus("Błąd walidacji listy: " + ex.Message);
                }
                if (GetInfoTimer != null)
                    GetInfoTimer("", false);
                if (bVal)
                {
                    if (GetInfoStatus != null)
                        GetInfoStatus("Podpis pod listą TSL jest nienaruszony.");

                    // At level 0 a verified signature is enough to accept the signer. At level 1
                    // the signer's thumbprint must match one of the certificates passed in, and a
                    // null collection leaves it unaccepted. bValidSigner only chooses the save
                    // directory at the end; certificates are collected from the list either way.
                    if (Level == 0)
                        bValidSigner = true;
                    else
                    {
                        if (TslCertCol != null)
                        {
                            X509Certificate2 cert = x.SignCertificate.SignCertificate;
                            if (cert != null)
                            {
                                foreach (X509Certificate2 o in TslCertCol)
                                {
                                    if (o.Thumbprint == cert.Thumbprint)
                                    {
                                        bValidSigner = true;
                                        break;
                                    }
                                }
                            }
                            if (!bValidSigner)
                            {
                                if (GetInfoStatus != null)
                                    GetInfoStatus("Certyfikat podpisujący listę TSL nie znajduje się na europejskiej liście TSL.");
                            }
                            else
                            {
                                if (GetInfoStatus != null)
                                    GetInfoStatus("Certyfikat podpisujący listę TSL znajduje się na europejskiej liście TSL.");
                            }
                        }
                    }

                    // Prefix tsl maps the main trusted-list namespace and ns4 its additional-types
                    // namespace, which holds MimeType.
                    XmlNamespaceManager m_xmlNameTable = new XmlNamespaceManager(xmlTSL.NameTable);
                    m_xmlNameTable.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
                    m_xmlNameTable.AddNamespace("ns4", "http://uri.etsi.org/02231/v2/additionaltypes#");
                    m_xmlNameTable.AddNamespace("ns5", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");

                    XmlNode no1 = xmlTSL.DocumentElement.SelectSingleNode("//tsl:TSLVersionIdentifier", m_xmlNameTable);
                    if (no1 != null)
                    {
                        Convert.ToInt32(no1.InnerText);
                    }
                    // At level 1 this loop only checks for cancellation, because all certificate
                    // and recursion work below requires level 0.
                    XmlNodeList xmlpointers = xmlTSL.DocumentElement.SelectNodes("//tsl:OtherTSLPointer", m_xmlNameTable);
                    if (xmlpointers != null)
                    {
                        int nTotalPointers = xmlpointers.Count;
                        int nCurrentPointer = 0;
                        foreach (XmlNode xml in xmlpointers)
                        {
                            if (bCancel)
                            {
                                strError = "Proces pobierania został przerwany przez użytkownika";
                                if (GetInfoStatus != null && Level == 0)
                                    GetInfoStatus(strError);
                                return false;
                            }
                            nCurrentPointer++;
                            XmlNode xml1 = null;
                            bool bProc = false;
                            // Territory codes are upper-cased but Country is not, so the filter
                            // matches only an upper-case Country. For example, Country "PL"
                            // matches a pointer territory of "pl" or "PL". A null or empty Country
                            // processes every pointer.
                            if (Level == 0)
                            {
                                xml1 = xml.SelectSingleNode(".//tsl:SchemeTerritory", m_xmlNameTable);
                                if (string.IsNullOrEmpty(Country))
                                    bProc = true;
                                else
                                {
                                    if (xml1.InnerText.ToUpper() == Country)
                                        bProc = true;
                                }
                                // The raw territory text becomes the file name stem for the saved
                                // list, e.g. "DE" gives "DE.xml".
                                sActualCountry = xml1.InnerText;
                                if (GetInfoProgress != null)
                                    GetInfoProgress(nCurrentPointer, nTotalPointers, xml1.InnerText, Level, bProc);
                                // The allow-list check runs after the progress report, so the
                                // continue also skips adding that pointer's certificates to
                                // x509certcol.
                                if (m_AllowCountry.Count > 0)
                                {
                                    if (!IsOnList(sActualCountry))
                                        continue;
                                }
                            }
                            else
                                bProc = true;
                            if (bProc)
                            {
                                // The signing certificates each processed pointer publishes
                                // accumulate in x509certcol across the loop. When the third
                                // processed pointer is followed, its national list is checked
                                // against the certificates of pointers one to three.
                                XmlNodeList xmls = xml.SelectNodes(".//tsl:X509Certificate", m_xmlNameTable);
                                foreach (XmlNode xm in xmls)
                                {
                                    if (!string.IsNullOrEmpty(xm.InnerText))
                                    {

                                        if (Level == 0)
                                        {
                                            X509Certificate2 certCert = new X509Certificate2(Convert.FromBase64String(xm.InnerText));
                                            x509certcol.Add(certCert);
                                        }
                                    }
                                }
                                if (Level == 0)
                                {
                                    // Only pointers whose MimeType marks an XML trusted list are
                                    // followed; pointers with other MIME types only contribute
                                    // certificates.
                                    XmlNode ni = xml.SelectSingleNode(".//ns4:MimeType", m_xmlNameTable);
                                    if (!string.IsNullOrEmpty(ni.InnerText) && ni.InnerText == "application/vnd.etsi.tsl+xml")
                                    {
                                        bool bUpdate = false;
                                        XmlNode nx = xml.SelectSingleNode(".//tsl:TSLLocation", m_xmlNameTable);
                                        if (!string.IsNullOrEmpty(sActualCountry) || !string.IsNullOrEmpty(nx.InnerText))
                                        {
                                            if (GetInfoStatus != null)
                                            {
                                                if (!string.IsNullOrEmpty(NEWLINE))
                                                    GetInfoStatus(NEWLINE);
                                                GetInfoStatus("Przetwarzanie narodowej listy TSL. " + SKod(sActualCountry));
                                                if (!string.IsNullOrEmpty(MAXLINE))
                                                    GetInfoStatus(MAXLINE);
                                            }

                                            // An invalid TSLLocation throws here, and nothing in
                                            // this method catches it, so the whole level-0 call
                                            // ends with the exception.
                                            Uri uri = new Uri(nx.InnerText);
                                            bool bDownload = false;
                                            String sFile = Utils.GetFileNameFrom(uri);

                                            // The local copy is looked up by territory name in
                                            // strDirectory; the file name from the URL is used
                                            // only when the territory is empty.
                                            String spath = Path.Combine(strDirectory, sActualCountry + ".xml");
                                            if (string.IsNullOrEmpty(sActualCountry))
                                                spath = Path.Combine(strDirectory, sFile);
                                            if (File.Exists(spath))
                                            {
                                                XmlDocument xmlload = new XmlDocument();
                                                xmlload.XmlResolver = null;
                                                xmlload.PreserveWhitespace = true;
                                                xmlload.Load(spath);
                                                XmlNamespaceManager m_xmlNameTable1 = new XmlNamespaceManager(xmlTSL.NameTable);
                                                m_xmlNameTable1.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
                                                m_xmlNameTable1.AddNamespace("ns4", "http://uri.etsi.org/02231/v2/additionaltypes#");
                                                m_xmlNameTable1.AddNamespace("ns5", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");
                                                if (UMode == UpdateMode.DownloadAlways)
                                                {
                                                    bDownload = true;
                                                }
                                                else if (UMode == UpdateMode.DownloadOnlyNotValid)
                                                {
                                                    if (GetInfoStatus != null)
                                                        GetInfoStatus("Sprawdzanie ważności listy TSL.");
                                                    // NextUpdate is read as local time. For example,
                                                    // with NextUpdate at 10:00 and the clock at 10:01
                                                    // the list is stale and is downloaded; a missing
                                                    // NextUpdate never forces a download.
                                                    XmlNode dateXml = xmlload.DocumentElement.SelectSingleNode("//tsl:NextUpdate", m_xmlNameTable1);
                                                    if (dateXml != null)
                                                    {
                                                        XmlNode dateXml3 = dateXml.SelectSingleNode(".//tsl:dateTime", m_xmlNameTable1);
                                                        if (dateXml3 != null)
                                                        {
                                                            DateTime dtNU = XmlConvert.ToDateTime(dateXml3.InnerText, XmlDateTimeSerializationMode.Local);
                                                            DateTime dt = System.DateTime.Now;
                                                            if (dt > dtNU)
                                                            {
                                                                if (GetInfoStatus != null)
                                                                    GetInfoStatus("Minął termin ważności listy TSL.");
                                                                bDownload = true;
                                                            }
                                                        }
                                                    }
                                                }

                                                // A date-valid local copy must still pass signature
                                                // verification, and its signer must be among the
                                                // certificates gathered from the EU pointers so far.
                                                // Either failure forces a download.
                                                if (!bDownload)
                                                {
                                                    XAdES_B xx = new XAdES_B();
                                                    if (xmlload != null)
                                                    {
                                                        if (GetInfoTimer != null)
                                                            GetInfoTimer("Proszę czekać...", true);

                                                        bool bVal1 = false;
                                                        if (GetInfoStatus != null)
                                                            GetInfoStatus("Weryfikacja poprawności lokalnej listy TSL.");
                                                        try
                                                        {
                                                            xx.Load(xmlload);

                                                            bVal1 = xx.Verify();
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            if (GetInfoStatus != null)
                                                                GetInfoStatus("Błąd walidacji listy: " + ex.Message);
                                                        }
                                                        if (GetInfoTimer != null)
                                                            GetInfoTimer("", false);
                                                        if (bVal1 == false)
                                                        {
                                                            if (GetInfoStatus != null)
                                                                GetInfoStatus("Lista TSL zostanie uaktualniona (błąd walidacji podpisu listy).");

                                                            bDownload = true;
                                                        }
                                                        else
                                                        {
                                                            if (GetInfoStatus != null)
                                                                GetInfoStatus("Podpis pod listą TSL jest nienaruszony.");

                                                            bool bValidSigner1 = false;
                                                            if (x509certcol != null)
                                                            {
                                                                X509Certificate2 cert = xx.SignCertificate.SignCertificate;
                                                                if (cert != null)
                                                                {
                                                                    foreach (X509Certificate2 o in x509certcol)
                                                                    {
                                                                        if (o.Thumbprint == cert.Thumbprint)
                                                                        {
                                                                            bValidSigner1 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            if (!bValidSigner1)
                                                            {
                                                                if (GetInfoStatus != null)
                                                                    GetInfoStatus("Lista TSL zostanie uaktualniona (lista podpisana nieakceptowanym certyfikatem).");

                                                                bDownload = true;
                                                            }
                                                        }
                                                    }
                                                    // Takes certificates from the local copy's
                                                    // TSPService entries, using the same selection as
                                                    // the block that handles a freshly processed list at
                                                    // the end of this method.
                                                    if (bBuildCertColFromTSL)
                                                    {
                                                        XmlNodeList xmlpoints = xmlload.DocumentElement.SelectNodes("//tsl:TrustServiceStatusList/tsl:TrustServiceProviderList/tsl:TrustServiceProvider/tsl:TSPServices/tsl:TSPService", m_xmlNameTable1);
                                                        if (xmlpoints != null)
                                                        {
                                                            foreach (XmlNode cn in xmlpoints)
                                                            {
                                                                XmlNode xx1 = cn.SelectSingleNode(".//tsl:ServiceTypeIdentifier", m_xmlNameTable1);
                                                                XmlNode xx2 = cn.SelectSingleNode(".//tsl:ServiceStatus", m_xmlNameTable1);
                                                                XmlNode xx5 = cn.SelectSingleNode(".//tsl:StatusStartingTime", m_xmlNameTable1);
                                                                // Only services whose StatusStartingTime is at or
                                                                // before now are used. A service with no
                                                                // StatusStartingTime is skipped; one whose status
                                                                // starts tomorrow is skipped today.
                                                                bool brStatus = false;
                                                                if (xx5 != null)
                                                                {
                                                                    DateTime dt4 = XmlConvert.ToDateTime(xx5.InnerText, XmlDateTimeSerializationMode.Local);
                                                                    DateTime dt = DateTime.Now;
                                                                    if (dt >= dt4)
                                                                    {
                                                                        brStatus = true;
                                                                    }
                                                                }
                                                                if (brStatus)
                                                                {
                                                                    // By default only the current digital identity is
                                                                    // taken. With archive certificates included, every
                                                                    // X509Certificate below the service is taken,
                                                                    // including those in its history entries.
                                                                    String sPath = ".//tsl:ServiceInformation/tsl:ServiceDigitalIdentity/tsl:DigitalId/tsl:X509Certificate";
                                                                    if (bIncludeArchiveCerts)
                                                                    {
                                                                        sPath = ".//tsl:X509Certificate";
                                                                    }
                                                                    XmlNodeList osx = cn.SelectNodes(sPath, m_xmlNameTable1);
                                                                    if (osx != null)
                                                                    {
                                                                        foreach (XmlNode xo in osx)
                                                                        {
                                                                            if (bCancel)
                                                                            {
                                                                                strError = "Proces pobierania został przerwany przez użytkownika";
                                                                                if (GetInfoStatus != null && Level == 0)
                                                                                    GetInfoStatus(strError);
                                                                                return false;
                                                                            }
                                                                            if (!string.IsNullOrEmpty(xo.InnerText))
                                                                            {
                                                                                // Each certificate becomes its own element carrying
                                                                                // its service's type, status and supply points.
                                                                                // Invalid Base64 or certificate data throws out of
                                                                                // the method.
                                                                                X509Certificate2 certCert = new X509Certificate2(Convert.FromBase64String(xo.InnerText));
                                                                                X509InfoElement stze = default(X509InfoElement);
                                                                                stze.Cert = certCert;
                                                                                if (xx1 != null)
                                                                                    stze.TypQC = xx1.InnerText;
                                                                                if (xx2 != null)
                                                                                    stze.TypServ = xx2.InnerText;
                                                                                XmlNodeList xn1 = cn.SelectNodes(".//tsl:ServiceSupplyPoints", m_xmlNameTable1);
                                                                                if (xn1 != null)
                                                                                {
                                                                                    stze.SupPoints = new List<string>();
                                                                                    foreach (XmlNode xn in xn1)
                                                                                    {
                                                                                        stze.SupPoints.Add(xn.InnerText.Trim());
                                                                                    }
                                                                                }
                                                                                lstCerts.Add(stze);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // No local copy exists, so the list must be fetched.
                                                bDownload = true;
                                            }
                                            // Without EU caching, local national copies are never
                                            // kept, so UMode has no effect in that case.
                                            if (!bCacheEUTSL)
                                                bDownload = true;

                                            if (bDownload)
                                            {
                                                if (bCancel)
                                                {
                                                    strError = "Proces pobierania został przerwany przez użytkownika";
                                                    if (GetInfoStatus != null && Level == 0)
                                                        GetInfoStatus(strError);
                                                    return false;
                                                }
                                                if (GetInfoStatus != null)
                                                    GetInfoStatus("Wymagana jest aktualizacja listy TSL.");
                                                // Recurses at level 1 through the wrapper, with the
                                                // certificates gathered so far and the territory
                                                // code. The result is ANDed, so one failed national
                                                // list makes the whole run return false while the
                                                // loop carries on, and bException is shared with the
                                                // nested call.
                                                bret &= TSLDownload(nx.InnerText, 1, x509certcol, sActualCountry, ref bException);
                                            }
                                            else
                                            {
                                                if (GetInfoStatus != null)
                                                    GetInfoStatus("Lista TSL jest aktualna (aktualizacja nie jest wymagana).");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Collects from the list just processed: the EU list at level 0, the national
                    // list at level 1. Parents do not collect from a downloaded child themselves;
                    // the child call does it here.
                    if (bBuildCertColFromTSL)
                    {
                        XmlNodeList xmlpoints = xmlTSL.DocumentElement.SelectNodes("//tsl:TrustServiceStatusList/tsl:TrustServiceProviderList/tsl:TrustServiceProvider/tsl:TSPServices/tsl:TSPService", m_xmlNameTable);
                        if (xmlpoints != null)
                        {
                            foreach (XmlNode cn in xmlpoints)
                            {
                                XmlNode xx1 = cn.SelectSingleNode(".//tsl:ServiceTypeIdentifier", m_xmlNameTable);
                                XmlNode xx2 = cn.SelectSingleNode(".//tsl:ServiceStatus", m_xmlNameTable);
                                XmlNode xx5 = cn.SelectSingleNode(".//tsl:StatusStartingTime", m_xmlNameTable);
                                bool brStatus = false;
                                if (xx5 != null)
                                {
                                    DateTime dt4 = XmlConvert.ToDateTime(xx5.InnerText, XmlDateTimeSerializationMode.Local);
                                    DateTime dt = DateTime.Now;
                                    if (dt >= dt4)
                                    {
                                        brStatus = true;
                                    }
                                }
                                if (brStatus)
                                {
                                    String sPath = ".//tsl:ServiceInformation/tsl:ServiceDigitalIdentity/tsl:DigitalId/tsl:X509Certificate";
                                    if (bIncludeArchiveCerts)
                                    {
                                        sPath = ".//tsl:X509Certificate";
                                    }
                                    XmlNodeList osx = cn.SelectNodes(sPath, m_xmlNameTable);
                                    if (osx != null)
                                    {
                                        foreach (XmlNode xo in osx)
                                        {
                                            if (bCancel)
                                            {
                                                strError = "Proces pobierania został przerwany przez użytkownika";
                                                if (GetInfoStatus != null && Level == 0)
                                                    GetInfoStatus(strError);
                                                return false;
                                            }
                                            if (!string.IsNullOrEmpty(xo.InnerText))
                                            {
                                                X509Certificate2 certCert = new X509Certificate2(Convert.FromBase64String(xo.InnerText));
                                                X509InfoElement stze = default(X509InfoElement);
                                                stze.Cert = certCert;
                                                if (xx1 != null)
                                                    stze.TypQC = xx1.InnerText;
                                                if (xx2 != null)
                                                    stze.TypServ = xx2.InnerText;
                                                XmlNodeList xn1 = cn.SelectNodes(".//tsl:ServiceSupplyPoints", m_xmlNameTable);
                                                if (xn1 != null)
                                                {
                                                    stze.SupPoints = new List<string>();
                                                    foreach (XmlNode xn in xn1)
                                                    {
                                                        stze.SupPoints.Add(xn.InnerText.Trim());
                                                    }
                                                }
                                                lstCerts.Add(stze);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Saves only when the list came from the network and a directory is set. The
                    // single & evaluates both sides. The EU list is saved as EU.xml unless it came
                    // from the cache; a national list goes to the main directory if its signer was
                    // accepted, otherwise to the error directory.
                    if (!(string.IsNullOrEmpty(strDirectory)) & bLoadOK)
                    {
                        if (Level == 0)
                        {
                            if (!bLocalCacheUsed)
                            {
                                SaveTSL(strDirectory, EUTSLName, xmlTSLCopy, false, "EU");
                            }
                        }
                        else
                        {
                            bret &= SaveTSL(bValidSigner ? strDirectory : strErrorDirectory, sUrl, xmlTSLCopy, true, sActualCountry);
                        }
                    }
                }
                else
                {
                    // A list whose signature failed is kept only in the error directory. The false
                    // result reaches the parent, which ANDs it into its own result.
                    if (!(string.IsNullOrEmpty(strErrorDirectory)) & bLoadOK)
                    {
                        bret &= SaveTSL(strErrorDirectory, sUrl, xmlTSLCopy, true, sActualCountry);
                    }
                    strError = "Błąd walidacji podpisu.";
                    if (GetInfoStatus != null)
                        GetInfoStatus(strError);
                    return false;
                }
            }
            else
            {
                strError = "Dokument XML nie jest podpisany. Brak pola Signature.";
                if (GetInfoStatus != null)
                    GetInfoStatus(strError);
                return false;
            }
            return bret;
        }
        /// <summary>
        /// Case-insensitive membership test against m_AllowCountry. An empty territory is never on
        /// the list, so with an allow-list active such pointers are skipped.
        /// </summary>
        private bool IsOnList(String sActualCountry)
        {
            if (!string.IsNullOrEmpty(sActualCountry))
            {
                bool bFound = false;
                foreach (String ctr in m_AllowCountry)
                {
                    if (ctr.ToUpper() == sActualCountry.ToUpper())
                    {
                        bFound = true;
                        break;
                    }
                }
                return bFound;
            }
            return false;
        }
        /// <summary>
        /// Returns whether the file's XAdES signature verifies, and sets bNextUpd when its
        /// NextUpdate has already passed. For example, a valid file whose NextUpdate was yesterday
        /// returns true with bNextUpd true, and the caller downloads a new copy. Any exception,
        /// such as a missing or malformed file, yields false.
        /// </summary>
        private bool ValidateXAdES(String sPathTSL, out bool bNextUpd)
        {
            bool bret = false;
            bNextUpd = false;
            try
            {
                XmlDocument xmlTSL = new XmlDocument();
                xmlTSL.XmlResolver = null;
                xmlTSL.PreserveWhitespace = true;
                xmlTSL.Load(sPathTSL);

                XAdES_B xa = new XAdES_B();
                XmlNamespaceManager m_xmlNameTable = new XmlNamespaceManager(xmlTSL.NameTable);
                m_xmlNameTable.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

                if (xmlTSL != null)
                {
                    xa.Load(xmlTSL);
                    bret = xa.Verify();
                    if (bret)
                    {
                        m_xmlNameTable.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
                        // Check dates for current list
                        XmlNode no = xmlTSL.DocumentElement.SelectSingleNode("//tsl:NextUpdate", m_xmlNameTable);
                        if (no != null)
                        {
                            XmlNode no3 = no.SelectSingleNode(".//tsl:dateTime", m_xmlNameTable);
                            if (no3 != null)
                            {
                                DateTime dtNU = XmlConvert.ToDateTime(no3.InnerText, XmlDateTimeSerializationMode.Local);
                                DateTime dt = System.DateTime.Now;
                                if (dt > dtNU)
                                {
                                    if (GetInfoStatus != null)
                                        GetInfoStatus("Minął termin ważności europejskiej listy TSL.");
                                    bNextUpd = true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return bret;
        }
        /// <summary>
        /// Builds the " Kod kraju: XX" (country code) suffix for the status line, or an empty
        /// string when there is no code.
        /// </summary>
        private static String SKod(String sActualCountry)
        {
            String x = "";
            if (!string.IsNullOrEmpty(sActualCountry))
            {
                x = " Kod kraju: " + sActualCountry;
            }
            return x;
        }

        private bool SearchQualifiers(XmlNodeList ext)
        {
            bool bret = true;
            if (ext != null && ext.Count > 0)
            {
                List<string> lstTrust = new List<string>();
                foreach (XmlNode no in ext)
                {
                    lstTrust.Add(no.InnerText);
                }
                bret = IsExtTrustCol(lstTrust);
            }
            return bret;
        }
        private bool CertAccepted(X509Certificate2 x509Certificate2, String sCountry)
        {
            return true;
        }
        private static bool CheckDateForNonPL(X509Certificate2 x509Certificate2, String sCountry)
        {
            String x = NordeRioX509.GetCertCountry(x509Certificate2);
            bool bval = false;
            if (!String.IsNullOrEmpty(x))
            {
                if (x != "PL")
                {
                    bval = true;
                }
            }

            if (!bval && !string.IsNullOrEmpty(x))
            {
                if (sCountry != "PL")
                {
                    bval = true;
                }
            }

            if (bval)
            {
                //30-06-2016 
                DateTime dtx = new DateTime(2016, 6, 30);
                if (x509Certificate2.NotBefore < dtx)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// File name rules: a non-empty country gives "&lt;country&gt;.xml". With bUri and no
        /// country, the name comes from the URL. With bUri false, sUrl itself is the file name,
        /// which is how the EU list is stored as EU.xml. An empty directory returns true without
        /// writing; a missing one is created. Cancellation or a write error returns false and sets
        /// strError.
        /// </summary>
        private bool SaveTSL(String sDirectory, String sUrl, XmlDocument doc, bool bUri, String sCountry)
        {
            bool bret = false;

            if (bCancel)
            {
                strError = "Proces pobierania został przerwany przez użytkownika";
                return false;
            }
            try
            {
                String sFile = "";
                if (!string.IsNullOrEmpty(sCountry))
                {
                    sFile = sCountry + ".xml";
                }
                if (bUri)
                {
                    if (string.IsNullOrEmpty(sFile))
                        sFile = Utils.GetFileNameFrom(new Uri(sUrl));
                }
                else
                {
                    sFile = sUrl;
                }

                if (string.IsNullOrEmpty(sDirectory))
                    return true;

                if (!Directory.Exists(sDirectory))
                    Directory.CreateDirectory(sDirectory);

                if (doc != null && !string.IsNullOrEmpty(sFile))
                    doc.Save(Path.Combine(sDirectory, sFile));
                // The "EU" call ends the whole run, so it prints the closing block instead of the
                // per-list line.
                if (sCountry != "EU")
                {
                    if (GetInfoStatus != null)
                        GetInfoStatus("Lista TSL została zapisana w pliku " + sFile);
                }
                else
                {
                    if (GetInfoStatus != null)
                    {
                        GetInfoStatus(NEWLINE);
                        GetInfoStatus(MAXLINE);
                        GetInfoStatus("Zakończono przetwarzanie europejskiej listy TSL.");
                        GetInfoStatus("Lista została zapisana w pliku " + EUTSLName);
                    }
                }
                bret = true;
            }
            catch (Exception e)
            {
                strError = e.Message;
                if (GetInfoStatus != null)
                    GetInfoStatus("Błąd zapisu listy TSL. Treść: " + strError);
            }

            return bret;
        }
        /// <summary>
        /// Builds a chain with the TSL certificates as an extra store and no revocation checking.
        /// An UntrustedRoot status is tolerated because trust comes from TSL membership instead.
        /// The result is true only when the end certificate itself, or its direct issuer, is among
        /// the TSL certificates. CertChain, XChain, strError and bPartFlag report the details.
        /// </summary>
        static private bool BuildExtraChain(X509Certificate2 certificate, X509Certificate2Collection Certyfikat_z_TSL, out X509Certificate2Collection CertChain, out X509Chain XChain, out String strError, out bool bPartFlag)
        {

            XChain = null;
            bool bret = false;
            if (GetInfoStatus != null)
            {
                GetInfoStatus(NEWLINE);
                GetInfoStatus("Budowanie ścieżki dla certyfikatu.");
                GetInfoStatus(MAXLINE);
                if (certificate != null)
                {
                    GetInfoStatus("Temat: " + certificate.Subject);
                    GetInfoStatus("Data ważności od: " + certificate.NotBefore.ToString());
                    GetInfoStatus("Data ważności do: " + certificate.NotAfter.ToString());
                }
            }
            CertChain = null;
            strError = "";
            bPartFlag = false;
            bool bValid = false;
            try
            {
                XChain = new X509Chain();
                XChain.ChainPolicy.ExtraStore.AddRange(Certyfikat_z_TSL);
                XChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                XChain.Build(certificate);

                // The first PartialChain status stops with bPartFlag set. Any other status besides
                // NoError or UntrustedRoot stops without it. In both cases CertChain stays null.
                foreach (X509ChainStatus s in XChain.ChainStatus)
                {
                    if (GetInfoStatus != null)
                        GetInfoStatus(s.StatusInformation);
                    if (s.Status == X509ChainStatusFlags.PartialChain)
                    {
                        bPartFlag = true;
                        strError = s.StatusInformation;
                        return false;
                    }
                    else if (s.Status != X509ChainStatusFlags.NoError && s.Status != X509ChainStatusFlags.UntrustedRoot)
                    {
                        strError = s.StatusInformation;
                        return false;
                    }
                }
                CertChain = new X509Certificate2Collection();
                foreach (X509ChainElement y in XChain.ChainElements)
                {
                    CertChain.Add(y.Certificate);
                }
                String sThumbprint = null;
                String sDN = null;
                String sDNR = null;
                // Element 0 is the end certificate. For example, with the chain [user, CA1, Root]
                // and CA1 in the TSL set, the issuer DN of user equals CA1's subject (in either
                // RDN order) and element 1 is CA1, so the chain is accepted. If only Root is in
                // the set, it is rejected.
                if (CertChain.Count > 0)
                {
                    sThumbprint = CertChain[0].Thumbprint;
                    sDN = CertChain[0].IssuerName.Decode(X500DistinguishedNameFlags.UseCommas);
                    sDNR = CertChain[0].IssuerName.Decode(X500DistinguishedNameFlags.UseCommas | X500DistinguishedNameFlags.Reversed);
                    if (!string.IsNullOrEmpty(sThumbprint) && !string.IsNullOrEmpty(sDN))
                    {
                        foreach (X509Certificate2 y in Certyfikat_z_TSL)
                        {
                            String sTDN = y.SubjectName.Decode(X500DistinguishedNameFlags.UseCommas);
                            if (y.Thumbprint == sThumbprint || ((sTDN == sDN || sTDN == sDNR) && CertChain.Count > 1 && CertChain[1].Thumbprint == y.Thumbprint))
                            {
                                bValid = true;
                                break;
                            }
                        }
                    }
                }
                if (bValid == true)
                {
                    if (GetInfoStatus != null)
                        GetInfoStatus("Znaleziono kompletną ścieżkę dla certyfikatu.");
                    bret = true;
                }
                else
                {
                    // The generic "a path certificate is not on the TSL" message is used only when
                    // no chain status supplied one. The thumbprint and issuer DN are appended when
                    // known.
                    if (string.IsNullOrEmpty(strError))
                        strError = "Jeden z certyfikatów ścieżki nie znajduje się na liście TSL.";
                    if (!string.IsNullOrEmpty(sThumbprint) && !string.IsNullOrEmpty(sDN))
                    {
                        strError += " Dotyczy łańcucha dla certyfikatu o odcisku: " + sThumbprint + " oraz DN wystawcy: " + sDN + ".";
                    }
                    if (GetInfoStatus != null)
                        GetInfoStatus(strError);
                }
            }
            catch (Exception e)
            {
                strError = e.Message;
                if (GetInfoStatus != null)
                    GetInfoStatus("Błąd w czasie budowania ścieżki dla certyfikatu. Treść: " + strError);
                bret = false;
            }
            return bret;
        }
        /// <summary>
        /// Needs a country in the certificate; the issuer's country defaults to it. Only the EU
        /// list and the issuer country's national list are processed, and only CA/QC and
        /// NationalRootCA-QC certificates with an accepted status enter the chain search. On
        /// success it fills the OCSP and CRL maps. bException is set on a download failure or any
        /// exception.
        /// </summary>
        public static bool BuildTSLChain(X509Certificate2 cer, String sdir, String sbdir, out X509Certificate2Collection cchain, out X509Chain xchain, out Dictionary<String, String> ocsp, out Dictionary<String, String> crlp, out String strErr, String sEuroTSLUrl, String sProxyAdr, String sProxyUser, String sProxyPass, int nTimeout, bool bCacheEU, out Boolean bException)
        {
            bool bret = false;

            cchain = null;
            strErr = "";
            ocsp = null;
            crlp = null;
            bException = false;
            xchain = null;
            try
            {
                String sCertCountry = NordeRioX509.GetCertCountry(cer);
                String sIssuerCountry = NordeRioX509.GetIssuerCertCountry(cer);
                if (string.IsNullOrEmpty(sCertCountry))
                {
                    strErr = "Certyfikat nie zawiera symbolu kraju. Nie można określić listy TSL, którą należy pobrać.";
                    return false;
                }
                if (string.IsNullOrEmpty(sIssuerCountry))
                {
                    sIssuerCountry = sCertCountry;
                }
                TSL tsl = new TSL();
                if (!String.IsNullOrEmpty(sdir))
                {
                    tsl.SaveTSLWhenDownloaded(sdir, sbdir);
                }
                tsl.EnableBuildCertCol();
                tsl.SetProxy(sProxyAdr, sProxyUser, sProxyPass);
                tsl.SetTimeout(nTimeout);
                tsl.SetCacheEUTSL(bCacheEU);
                // When the download reports failure, no chain is attempted and strErr carries the
                // instance's error text.
                if (!tsl.TSLDownload(sEuroTSLUrl, 0, null, sIssuerCountry, ref bException))
                {
                    strErr = tsl.GetError();
                }
                else
                {
                    List<X509InfoElement> col = tsl.GetCertificates();
                    if (col != null)
                    {
                        X509Certificate2Collection x509Coll = new X509Certificate2Collection();
                        foreach (X509InfoElement c in col)
                        {
                            if (IsQC(c.TypQC, c.TypServ))
                            {
                                x509Coll.Add(c.Cert);
                            }
                        }
                        String sMsg;
                        bool bPartFlag;
                        if (!BuildExtraChain(cer, x509Coll, out cchain, out xchain, out sMsg, out bPartFlag))
                        {

                            strErr = sMsg;
                            if (GetInfoStatus != null)
                                GetInfoStatus("Nie znaleziono kompletnej ścieżki certyfikatu na narodowej liście TSL.");
                            bool bDoLoop = false;

                            // Because the issuer country defaults to the certificate country, this
                            // only differs when both are present and not equal. For example, a DE
                            // certificate from a PL issuer first searches PL only, then every
                            // country.
                            if (!string.IsNullOrEmpty(sCertCountry) && !string.IsNullOrEmpty(sIssuerCountry) && sCertCountry != sIssuerCountry)
                            {
                                bDoLoop = true;
                            }
                            if (bDoLoop)
                            {
                                if (GetInfoStatus != null)
                                    GetInfoStatus("Rozpoczęcie pobierania list TSL z innych krajów.");
                                bret = BuildTSLChainAllCountries(cer, sdir, sbdir, out cchain, out xchain, out ocsp, out crlp, out strErr, sEuroTSLUrl, sProxyAdr, sProxyUser, sProxyPass, nTimeout, bCacheEU);
                            }
                            else
                            {
                                strErr = "Nie znaleziono kompletnej ścieżki certyfikatu na narodowej liście TSL.";
                            }
                        }
                        else
                        {
                            TSL.FillOCSPCRLP(cchain, out ocsp, out crlp, col);
                            bret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                strErr = e.Message;
                bret = false;
                bException = true;
            }
            return bret;
        }
        /// <summary>
        /// Maps TSL certificate thumbprints to supply-point strings, keeping only the first string
        /// per thumbprint. OCSP/QC services whose certificate has the same issuer DN as any chain
        /// element, and whose status is accepted, go to ocsp. A chain element that is itself in the
        /// TSL goes to crlp when it is a CA/QC or NationalRootCA-QC service, or to ocsp when it is
        /// an OCSP/QC service (no status check there). The list must contain no element with a null
        /// Cert.
        /// </summary>
        private static void FillOCSPCRLP(X509Certificate2Collection cchain, out Dictionary<string, string> ocsp, out Dictionary<string, string> crlp, List<X509InfoElement> col)
        {
            ocsp = new Dictionary<string, string>();
            crlp = new Dictionary<string, string>();
            int m = cchain.Count - 1;
            for (int i = 0; i < cchain.Count; i++)
            {
                foreach (X509InfoElement y in col)
                {
                    if (m >= 0 && y.Cert.Issuer.Equals(cchain[i].Issuer))
                    {
                        if (y.TypQC == "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC")
                        {
                            if (IsServiceValid(y.TypServ))
                            {
                                if (y.SupPoints != null)
                                {
                                    foreach (String xi in y.SupPoints)
                                    {
                                        if (!ocsp.ContainsKey(y.Cert.Thumbprint))
                                            ocsp.Add(y.Cert.Thumbprint, xi);
                                    }
                                }
                            }
                        }
                    }
                    if (y.Cert.Thumbprint == cchain[i].Thumbprint)
                    {
                        if (y.TypQC == "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC" ||
                            y.TypQC == "http://uri.etsi.org/TrstSvc/Svctype/CA/QC")
                        {
                            if (y.SupPoints != null)
                            {
                                foreach (String xi in y.SupPoints)
                                {
                                    if (!crlp.ContainsKey(y.Cert.Thumbprint))
                                        crlp.Add(y.Cert.Thumbprint, xi);
                                }
                            }
                        }
                        else if (y.TypQC == "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC")
                        {
                            if (y.SupPoints != null)
                            {
                                foreach (String xi in y.SupPoints)
                                {
                                    if (!ocsp.ContainsKey(y.Cert.Thumbprint))
                                        ocsp.Add(y.Cert.Thumbprint, xi);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Exact, case-sensitive match against the two CA service-type identifiers.
        /// </summary>
        private static bool IsQualified(String sVal)
        {
            String[] vals = new string[] { "http://uri.etsi.org/TrstSvc/Svctype/CA/QC", "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC" };
            foreach (string sTmp in vals)
            {
                if (sVal == sTmp)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive match against eight service-status identifiers. A null or
        /// whitespace-padded value never matches.
        /// </summary>
        private static bool IsServiceValid(String sVal)
        {
            String[] vals = new string[] { "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision", "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation",
            "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased", "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw",
            "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted", "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited",
            "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel", "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel"};
            foreach (string sTmp in vals)
            {
                if (sVal == sTmp)
                    return true;
            }
            return false;
        }

        private static bool IsExtTrustCol(List<string> sVal)
        {
            if (sVal == null)
                return true;
            if (sVal.Count == 0)
                return false;
            foreach (string s in sVal)
            {
                if (IsExtTrust(s))
                    return true;
            }
            return false;
        }
        private static bool IsExtTrust(String sVal)
        {
            String[] vals = new string[] { "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCStatement", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCForESig", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCWithSSCD",
            "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCNoSSCD", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCSSCDStatusAsInCert", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCWithQSCD",
            "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCNoQSCD", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCQSCDStatusAsInCert", "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/QCQSCDManagedOnBehalf"};
            foreach (string sTmp in vals)
            {
                if (sVal == sTmp)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Filters the collected certificates down to CA services with an accepted status. OCSP
        /// responder certificates are left out of the chain search but still used by FillOCSPCRLP
        /// through the full list.
        /// </summary>
        private static bool IsQC(String TypQC, string TypServ)
        {
            return (IsQualified(TypQC) && IsServiceValid(TypServ));
        }
        /// <summary>
        /// Same as BuildTSLChain but processes every national list and does no second pass. A
        /// failed download only records its error: the chain is still searched among whatever
        /// certificates were collected before the failure, so success can come back with strErr
        /// holding that download error. Download failures are not reported through an exception
        /// flag.
        /// </summary>
        public static bool BuildTSLChainAllCountries(X509Certificate2 cer, String sdir, String sbdir, out X509Certificate2Collection cchain, out X509Chain xchain, out Dictionary<String, String> ocsp, out Dictionary<String, String> crlp, out String strErr, String sEuroTSLUrl, String sProxyAdr, String sProxyUser, String sProxyPass, int nTimeout, bool bCacheEU)
        {
            bool bret = false;
            bool bException = false;
            cchain = null;
            ocsp = null;
            crlp = null;
            strErr = "";
            xchain = null;
            try
            {
                TSL tsl = new TSL();
                if (!String.IsNullOrEmpty(sdir))
                {
                    tsl.SaveTSLWhenDownloaded(sdir, sbdir);
                }
                tsl.EnableBuildCertCol();
                tsl.SetProxy(sProxyAdr, sProxyUser, sProxyPass);
                tsl.SetTimeout(nTimeout);
                tsl.SetCacheEUTSL(bCacheEU);
                if (!tsl.TSLDownload(sEuroTSLUrl, 0, null, null, ref bException))
                {
                    strErr = tsl.GetError();
                }
                List<X509InfoElement> col = tsl.GetCertificates();
                if (col != null)
                {
                    X509Certificate2Collection x509Coll = new X509Certificate2Collection();
                    foreach (X509InfoElement c in col)
                    {
                        if (IsQC(c.TypQC, c.TypServ))
                        {
                            x509Coll.Add(c.Cert);
                        }
                    }
                    String sMsg;
                    bool bPartFlag;
                    if (!BuildExtraChain(cer, x509Coll, out cchain, out xchain, out sMsg, out bPartFlag))
                    {
                        strErr = sMsg;
                    }
                    else
                    {
                        FillOCSPCRLP(cchain, out ocsp, out crlp, col);
                        bret = true;
                    }
                }
            }
            catch (Exception e)
            {
                strErr = e.Message;
                bret = false;
            }
            return bret;
        }
        /// <summary>
        /// Only refreshes lists on disk; certificate collection stays off. sCtrFilter is a
        /// ';'-separated allow-list applied only when sdir is given. For example, "PL; DE\n;PL"
        /// becomes ["PL","DE"] after trimming spaces, tabs and line breaks and dropping exact
        /// duplicates. sCountry is passed on as the level-0 territory filter.
        /// </summary>
        public static bool DownloadTSLChain(String sdir, String sbdir, String sCountry, out String strErr, String sEuroTSLUrl, String sProxyAdr, String sProxyUser, String sProxyPass, int nTimeout, bool bCacheEU, String sCtrFilter)
        {
            bool bret = false;
            bool bException = false;
            strErr = "";
            try
            {
                TSL tsl = new TSL();
                if (!String.IsNullOrEmpty(sdir))
                {
                    tsl.SaveTSLWhenDownloaded(sdir, sbdir);
                    try
                    {
                        // Errors while parsing the filter are ignored, leaving whatever entries
                        // were already added.
                        if (!String.IsNullOrEmpty(sCtrFilter))
                        {
                            String[] asc = sCtrFilter.Split(new char[] { ';' });
                            tsl.m_AllowCountry.Clear();
                            foreach (String s in asc)
                            {
                                String cxx = s.Trim(new char[] { ' ', '\r', '\n', '\t' });
                                if (!String.IsNullOrEmpty(cxx) && !tsl.m_AllowCountry.Contains(cxx))
                                    tsl.m_AllowCountry.Add(cxx);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                tsl.SetProxy(sProxyAdr, sProxyUser, sProxyPass);
                tsl.SetTimeout(nTimeout);
                tsl.SetCacheEUTSL(bCacheEU);
                if (!tsl.TSLDownload(sEuroTSLUrl, 0, null, sCountry, ref bException))
                {
                    strErr = tsl.GetError();
                }
                else
                {
                    bret = true;
                }
            }
            catch (Exception e)
            {
                strErr = e.Message;
                bret = false;
            }
            return bret;
        }
    }
}
