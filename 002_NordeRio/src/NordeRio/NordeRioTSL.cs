/*
 * Builds and checks certification chains for certificates against trusted lists, as a COM
 * component. UstawParametry must run first: it stores the list address, timeout, proxy data and
 * folder that every later call passes on. A chain is found either through an interactive
 * TSLBuilder dialog or silently through TSL.BuildTSLChain. Either way it lands in the instance
 * fields for the chain, OCSP and CRL-point maps, which the count, index and verify methods then
 * read. Failures put a text in m_KomunikatBladu, and OstatniKomunikatBladu reads and clears it.
 * Three static members are shared by every instance in the process: a thumbprint list filled by
 * the dialog path and read by the silent path, and two flags that suppress repeated silent builds
 * and their exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using eLog;
using System.Security.Cryptography;

namespace NordeRio
{
    /// <summary>
    /// COM registration attributes; with ClassInterfaceType.None, COM clients reach the members
    /// only through INordeRioTSL.
    /// </summary>
    [Guid("06225F5C-E3CE-429D-9DF6-262C190FBFF6")]
    [ProgId("NordeRio.NordeRioTSL")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NordeRioTSL : INordeRioTSL
    {
        /// <summary>
        /// Proxy address and credentials are stored only when UstawParametry gets UseProxy true and
        /// are null otherwise. They are passed unchanged to TSLBuilder, BuildTSLChain and
        /// DownloadCRL.
        /// </summary>
        private string m_SerwerProxyHttp;
        private string m_SerwerProxyHttpUzytkownik;
        private string m_SerwerProxyHttpHaslo;
        private bool m_bUseProxy = false;
        /// <summary>
        /// Passed unchanged to TSLBuilder, TSL.BuildTSLChain and TSL.DownloadCRL; it stays 0 until
        /// UstawParametry sets it.
        /// </summary>
        private int m_nTimeout = 0;
        /// <summary>
        /// UstawParametry resets this to false and nothing in this class sets it true; its value is
        /// handed to each dialog through SetbCacheEU.
        /// </summary>
        private bool m_bCacheEU = false;
        private string m_Adres_EUTSL;
        private string m_TSLFolder;
        /// <summary>
        /// Last error text. Methods overwrite it on failure and OstatniKomunikatBladu clears it on
        /// read. It is null until UstawParametry sets it to an empty string.
        /// </summary>
        private string m_KomunikatBladu;

        private const string m_OwnerName = "Płatnik";
        
        /// <summary>
        /// Static, so the list is shared by all instances. ZnajdzLancuchDlaCertyfikatuNaTSL adds a
        /// thumbprint after a successful dialog, and the silent search checks it to take a local
        /// shortcut.
        /// </summary>
        private static List<string> m_VerifiedTumbs = new List<string>();

        /// <summary>
        /// Replaced by every successful chain search. The silent TSL path also assigns it directly
        /// through an out parameter, so it can become null after a failed build.
        /// PobierzLiczbęCertyfikatow, PobierzCertyfikat and WeryfikujCertyfikat read it.
        /// </summary>
        private X509Certificate2Collection m_ChainColl = null;

        /// <summary>
        /// Filled from the dialog or from BuildTSLChain. The silent search does not touch it on the
        /// thumbprint shortcut, so it may still hold data from an earlier certificate.
        /// </summary>
        private Dictionary<string, string> m_OCSP = null;

        /// <summary>
        /// In the silent search, keys are compared with chain certificate thumbprints and values
        /// are used as folder paths for CRL downloads. Like m_OCSP, it is left as is by the
        /// thumbprint shortcut.
        /// </summary>
        private Dictionary<string, string> m_CRLP = null;

        public Dictionary<string, string> OCSP { get { return m_OCSP; } }

        public Dictionary<string, string> CRLP { get { return m_CRLP; } }

        /// <summary>
        /// Chain object from the last successful search; callers may also replace it through the
        /// setter.
        /// </summary>
        private X509Chain m_XChain = null;

        public X509Chain XChain
        {
            get
            {
                return m_XChain;
            }
            set
            {
                m_XChain = value;
            }
        }

        /// <summary>
        /// Static: when true, a failed silent search does not throw, and m_bExcOcc keeps the
        /// failure so later silent searches skip the TSL build.
        /// </summary>
        private static bool m_bBlockMSG = false;

        /// <summary>
        /// Static: set from the bMsgSet output of the last TSL build made while messages were
        /// blocked. It is cleared at the start of any silent search run with blocking off.
        /// </summary>
        private static bool m_bExcOcc = false;

        /// <summary>
        /// Sets the static flag, so it affects every instance, not only this one.
        /// </summary>
        public void BlokujWiadomosci(bool bBlokada)
        {
            kLogExt.WriteStart("BlokujWiadomosci");
            kLogExt.WritePar("BlokujWiadomosci", "m_bBlockMSG", bBlokada);

            m_bBlockMSG = bBlokada;
            kLogExt.WriteStop("BlokujWiadomosci");
        }

        /// <summary>
        /// Writes the static TSL.m_FolderCRL; a null or empty folder is ignored and the previous
        /// value stays.
        /// </summary>
        public void UstawFolderCRL(string strFolder)
        {
            kLogExt.WriteStart("UstawFolderCRL");
            kLogExt.WritePar("UstawFolderCRL", "strFolder", strFolder);

            if (!string.IsNullOrEmpty(strFolder))
            {
                TSL.m_FolderCRL = strFolder;
            }

            kLogExt.WriteStop("UstawFolderCRL");
        }

        /// <summary>
        /// Stores all settings, then checks that the proxy address (when given) and the list
        /// address parse as absolute URIs. The fields are stored even when it returns false. Both
        /// checks run, so if both fail the message left is the one for the list address, because it
        /// is written last.
        /// </summary>
        public bool UstawParametry(string Adres_EUTSL, int Timeout, bool UseProxy, string SerwerProxyHttp, string SerwerProxyHttpUzytkownik, string SerwerProxyHttpHaslo, string TSLFolder)
        {
            bool bRet = false;

            //Logi
            kLogExt.WriteStart("UstawParametry");
            // An empty or null address falls back to the built-in default list address.
            if (string.IsNullOrEmpty(Adres_EUTSL))
            {
                m_Adres_EUTSL = "https://ec.europa.eu/information_society/policy/esignature/trusted-list/tl-mp.xml";
            }
            else
            {
                m_Adres_EUTSL = Adres_EUTSL;
            }

            kLogExt.WritePar("UstawParametry", "m_Adres_EUTSL", m_Adres_EUTSL);
            kLogExt.WritePar("UstawParametry", "m_nTimeout", Timeout);
            kLogExt.WritePar("UstawParametry", "m_bUseProxy", UseProxy);
            kLogExt.WritePar("UstawParametry", "m_SerwerProxyHttp", SerwerProxyHttp);
            kLogExt.WritePar("UstawParametry", "m_TSLFolder", TSLFolder);

            m_nTimeout = Timeout;
            m_bUseProxy = UseProxy;

            // Credentials are dropped when no proxy is used, so later calls receive null instead
            // of stale values.
            if (m_bUseProxy == true)
            {
                m_SerwerProxyHttp = SerwerProxyHttp;
                m_SerwerProxyHttpUzytkownik = SerwerProxyHttpUzytkownik;
                m_SerwerProxyHttpHaslo = SerwerProxyHttpHaslo;
            }
            else
            {
                m_SerwerProxyHttp = null;
                m_SerwerProxyHttpUzytkownik = null;
                m_SerwerProxyHttpHaslo = null;
            }

            m_TSLFolder = TSLFolder;
            // A new configuration clears any pending error text and resets the cache flag.
            m_KomunikatBladu = "";
            m_bCacheEU = false;

            bRet = true;
            // An empty proxy address is accepted without checking; new Uri throws for relative or
            // malformed text, which turns into a false result.
            if (!string.IsNullOrEmpty(m_SerwerProxyHttp))
            {
                try
                {
                    Uri UriObj = new Uri(m_SerwerProxyHttp);
                }
                catch
                {
                    m_KomunikatBladu = "Niepoprawny adres serwera proxy.";
                    bRet = false;
                }
            }

            try
            {
                Uri UriObj = new Uri(m_Adres_EUTSL);
            }
            catch
            {
                m_KomunikatBladu = "Niepoprawny adres europejskiej listy TSL.";
                bRet = false;
            }

            kLogExt.WriteStop("UstawParametry");

            return bRet;
        }

        /// <summary>
        /// Read-and-clear: a second call without a new failure returns an empty string.
        /// </summary>
        public string OstatniKomunikatBladu()
        {
            string strRet = m_KomunikatBladu;
            m_KomunikatBladu = "";
            return strRet;
        }

        /// <summary>
        /// List.Find returns the matching string or null, so a thumbprint is added only when no
        /// equal entry exists and duplicates are not stored.
        /// </summary>
        private static void AddTumbprint(string tumb, string subject)
        {
            kLogExt.WriteStart("AddTumbprint");
            if (string.IsNullOrEmpty(m_VerifiedTumbs.Find(delegate(string x) { return (x == tumb); })))
            {
                m_VerifiedTumbs.Add(tumb);
                kLogExt.WriteInfoPar("AddTumbprint", "Dodanie elementu", tumb);
                kLogExt.WriteInfoPar("AddTumbprint", "Temat", subject);
            }
            kLogExt.WriteStop("AddTumbprint");
        }
        /// <summary>
        /// Linear search of the shared list; true means the dialog path has already produced a
        /// chain for this thumbprint.
        /// </summary>
        private static bool FindTumbprint(string tumb, string subject)
        {
            kLogExt.WriteStart("FindTumbprint");
            string wyn = m_VerifiedTumbs.Find(delegate(string x) { return (x == tumb); });
            if (!string.IsNullOrEmpty(wyn))
            {
                kLogExt.WriteInfoPar("FindTumbprint", "Znaleziono element", wyn);
                kLogExt.WriteInfoPar("FindTumbprint", "Temat", subject);
                kLogExt.WriteStop("FindTumbprint");
                return true;
            }
            kLogExt.WriteStop("FindTumbprint");
            return false;
        }

        /// <summary>
        /// Builds a chain with the platform chain engine, without revocation checks. It fails only
        /// on a PartialChain status, which sets bPartFlag, or on an exception, which fills
        /// strError. Other statuses, such as an untrusted root or an expired certificate, still
        /// return true. The collection copies ChainElements in order, starting with the certificate
        /// itself.
        /// </summary>
        private static bool BuildChain(X509Certificate2 certificate, out X509Certificate2Collection CertChain, out X509Chain XChain, out string strError, out bool bPartFlag)
        {
            kLogExt.WriteStart("BuildChain");
            CertChain = null;
            XChain = null;
            strError = "";
            bPartFlag = false;
            bool bRet = false;
            try
            {
                XChain = new X509Chain();

                XChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                XChain.Build(certificate);

                foreach (X509ChainStatus el in XChain.ChainStatus)
                {
                    if (el.Status == X509ChainStatusFlags.PartialChain)
                    {
                        bPartFlag = true;
                        strError = el.StatusInformation;
                        kLogExt.WriteError("BuildChain", strError);
                        kLogExt.WriteStop("BuildChain");
                        return false;
                    }
                }

                CertChain = new X509Certificate2Collection();
                foreach (X509ChainElement el in XChain.ChainElements)
                {
                    CertChain.Add(el.Certificate);
                }

                kLogExt.WritePar("BuildChain", "Wielkość kolekcji", CertChain.Count);
                bRet = true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                kLogExt.WriteException("BuildChain", ex);
            }

            kLogExt.WriteStop("BuildChain");

            return bRet;
        }

        /// <summary>
        /// Interactive search. The input is either encoded certificate bytes or a 3-byte store
        /// marker. The certificate is handed to a TSLBuilder dialog. On OK without error, the
        /// method copies the dialog's chain, chain object and OCSP/CRL maps and records the
        /// thumbprint for the silent path. Any other outcome returns false, with the dialog's error
        /// in m_KomunikatBladu.
        /// </summary>
        public bool ZnajdzLancuchDlaCertyfikatuNaTSL(byte[] Certyfikat)
        {
            //Logi
            kLogExt.WriteStart("ZnajdzLancuchDlaCertyfikatuNaTSL");
            bool bRet = false;

            X509Certificate2 CurCert = null;
            string strStore = null;

            if (Certyfikat == null)
            {
                m_KomunikatBladu = "Nie udało się załadować certyfikatu. Brak danych.";
                kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSL", m_KomunikatBladu);
                kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSL");
                return false;
            }

            // A store marker is '#' followed by two ASCII letters, compared as character codes.
            // For example, bytes 35, 77, 89 give "MY", "CA" gives "CA" and "RT" gives "ROOT". Any
            // other 3-byte input leaves strStore null and is parsed as certificate data below.
            if (Certyfikat.Length == 3)
            {
                if (Certyfikat[0] == char.ConvertToUtf32("#", 0))
                {
                    if (Certyfikat[1] == char.ConvertToUtf32("M", 0) && Certyfikat[2] == char.ConvertToUtf32("Y", 0))
                        strStore = "MY";
                    else if (Certyfikat[1] == char.ConvertToUtf32("C", 0) && Certyfikat[2] == char.ConvertToUtf32("A", 0))
                        strStore = "CA";
                    else if (Certyfikat[1] == char.ConvertToUtf32("R", 0) && Certyfikat[2] == char.ConvertToUtf32("T", 0))
                        strStore = "ROOT";

                    if (!string.IsNullOrEmpty(strStore))
                    {
                        try
                        {
                            // If the store call returns null, CurCert stays null and the three
                            // marker bytes are passed to the X509Certificate2 constructor below.
                            CurCert = NordeRioX509.GetCertFromStore(strStore);
                        }
                        catch
                        {
                            m_KomunikatBladu = "Nie udało się otworzyć magazynu certyfikatów.";
                            kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSL", m_KomunikatBladu);
                            kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSL");
                            return false;
                        }
                    }
                }
            }

            try
            {
                if (CurCert == null)
                {
                    CurCert = new X509Certificate2(Certyfikat);
                }

                if (CurCert == null)
                {
                    m_KomunikatBladu = "Nie udało się załadować certyfikatu. Brak danych.";
                    kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSL", m_KomunikatBladu);
                    kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSL");
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_KomunikatBladu = "Błąd parsowania certyfikatu: " + ex.Message;
                kLogExt.WriteException("ZnajdzLancuchDlaCertyfikatuNaTSL", ex);
                kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSL");
                return false;
            }

            kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSL", "Inicjacja dialogu");

            // The dialog does the trusted-list work. This one is created with the parameterless
            // constructor, unlike AktualizujTSL, and receives the certificate.
            TSLBuilder Dialog = new TSLBuilder();

            Dialog.UstawParametry(m_Adres_EUTSL,m_nTimeout,m_bUseProxy,m_SerwerProxyHttp,m_SerwerProxyHttpUzytkownik,m_SerwerProxyHttpHaslo,m_TSLFolder,null);
            kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSL", "Dialog->UstawParametry");
            Dialog.SetCertificate(CurCert);
            Dialog.SetbCacheEU(m_bCacheEU);
            kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSL", "Dialog->SetCertificate");

            // ShowDialog blocks until the form closes. Both a non-OK result and an OK result that
            // reports an error end as a failure with the dialog's message.
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSL", "Dialog = OK");
                if (Dialog.ErrorOccured())
                {
                    m_KomunikatBladu = Dialog.GetError();
                    kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSL", m_KomunikatBladu);
                }
                else
                {
                    bRet = true;

                    // New dictionaries are created first, so if the dialog's maps are null the
                    // OCSP and CRLP properties return empty maps instead of null.
                    m_ChainColl = new X509Certificate2Collection();
                    m_OCSP = new Dictionary<string, string>();
                    m_CRLP = new Dictionary<string, string>();
                    m_ChainColl.AddRange(Dialog.m_ChainColl);
                    m_XChain = Dialog.m_XChain;
                    if (Dialog.m_OCSP != null)
                        m_OCSP = Dialog.m_OCSP;
                    if (Dialog.m_CRLP != null)
                        m_CRLP = Dialog.m_CRLP;
                    kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSL", "Kolekcja została zbudowana");
                }
            }
            else
            {
                m_KomunikatBladu = Dialog.GetError();
                kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSL", m_KomunikatBladu);
            }

            // The thumbprint is recorded only after a successful dialog, enabling the shortcut in
            // ZnajdzLancuchDlaCertyfikatuNaTSLCicho.
            if (bRet)
            {
                AddTumbprint(CurCert.Thumbprint, CurCert.Subject);
            }

            kLogExt.WritePar("ZnajdzLancuchDlaCertyfikatuNaTSL", "bRet", bRet);
            kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSL");

            return bRet;
        }

        /// <summary>
        /// Refresh without a filter.
        /// </summary>
        public bool AktualizujTSL()
        {
            return AktualizujTSL(null);
        }

        /// <summary>
        /// Runs the dialog in list-update mode: no certificate is set and sFiltr goes to
        /// TSLBuilder. Chain fields are left untouched, and only the result and error text change.
        /// </summary>
        public bool AktualizujTSL(string sFiltr)
        {
            bool bRet = false;

            kLogExt.WriteStart("AktualizujTSL");

            kLogExt.WriteInfo("AktualizujTSL", "Inicjacja dialogu");

            TSLBuilder Dialog = new TSLBuilder(false);
            Dialog.UstawParametry(m_Adres_EUTSL, m_nTimeout, m_bUseProxy, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, m_TSLFolder,sFiltr);
            Dialog.SetbCacheEU(m_bCacheEU);

            kLogExt.WriteInfo("AktualizujTSL", "Dialog->UstawParametry");

            if (Dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                kLogExt.WriteInfo("AktualizujTSL", "Dialog = OK");
                if (Dialog.ErrorOccured())
                {
                    m_KomunikatBladu = Dialog.GetError();
                    kLogExt.WriteError("AktualizujTSL", m_KomunikatBladu);
                }
                else
                {
                    bRet = true;
                    kLogExt.WriteInfo("AktualizujTSL", "Listy TSL zostały zaktualizowane.");
                }
            }
            else
            {
                m_KomunikatBladu = Dialog.GetError();
                kLogExt.WriteError("AktualizujTSL", m_KomunikatBladu);
            }

            kLogExt.WritePar("AktualizujTSL", "bRet", bRet);
            kLogExt.WriteStop("AktualizujTSL");

            return bRet;
        }


        /// <summary>
        /// Silent search with no store markers; a null array goes to the constructor and ends as a
        /// parse error. The method first tries a local chain for thumbprints seen by the dialog
        /// path, then falls back to TSL.BuildTSLChain. After that build it registers CA
        /// certificates in Windows stores and downloads CRLs for the chain. A failure that the TSL
        /// layer marked as a message throws an exception unless messages are blocked.
        /// </summary>
        public bool ZnajdzLancuchDlaCertyfikatuNaTSLCicho(byte[] Certyfikat)
        {

            //Logi
            kLogExt.WriteStart("ZnajdzLancuchDlaCertyfikatuNaTSLCicho");
            bool bRet = false;

            X509Certificate2 CurCert = null;

            try
            {
                CurCert = new X509Certificate2(Certyfikat);

                if (CurCert == null)
                {
                    m_KomunikatBladu = "Nie udało się załadować certyfikatu. Brak danych.";
                    kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSLCicho");
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_KomunikatBladu = "Błąd parsowania certyfikatu: " + ex.Message;
                kLogExt.WriteException("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", ex);
                kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSLCicho");
                return false;
            }

            X509Certificate2Collection tmpColl;
            X509Chain tmpXChain;
            string tmpError;
            bool tmpPart;
            // Shortcut: a thumbprint already verified through the dialog is rebuilt locally. It
            // returns true only for a complete chain with at least one element, and m_OCSP and
            // m_CRLP are left unchanged. Any other outcome continues to the full TSL build.
            if (FindTumbprint(CurCert.Thumbprint, CurCert.Subject))
            {
                if (BuildChain(CurCert, out tmpColl, out tmpXChain, out tmpError, out tmpPart))
                {
                    if (tmpPart == false)
                    {
                        if (tmpColl != null && tmpColl.Count > 0)
                        {
                            m_ChainColl = new X509Certificate2Collection();
                            m_ChainColl.AddRange(tmpColl);
                            m_XChain = tmpXChain;
                            kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSLCicho");
                            return true;
                        }
                    }
                }
            }

            // These callbacks are static members of TSL, so the instance that runs last owns them;
            // they only route status and progress text to the log.
            TSL.GetInfoStatus = new TSL.InfoStatus(TSL_GetInfoStatus);
            TSL.GetInfoProgress = new TSL.InfoProgressOTSL(TSL_GetInfoProgress);
            TSL.GetInfoTimer = null;

            bool bMsgSet = false;

            // Trace: with blocking on, a first call whose build reports bMsgSet true sets
            // m_bExcOcc. Each later call then skips the build and returns false without throwing.
            // This lasts until blocking is switched off and a call clears the flag.
            if (m_bBlockMSG == false)
                m_bExcOcc = false;

            if (m_bExcOcc == false)
            {
                // Out arguments write the chain, chain object, OCSP and CRL maps and error text
                // straight into the fields, so a failed build also replaces earlier results.
                // m_bExcOcc takes bMsgSet whether or not the build succeeded.
                bRet = TSL.BuildTSLChain(CurCert, m_TSLFolder, null, out m_ChainColl, out m_XChain, out m_OCSP, out m_CRLP, out m_KomunikatBladu, m_Adres_EUTSL, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, m_nTimeout, true, out bMsgSet);
                if (m_bBlockMSG)
                    m_bExcOcc = bMsgSet;

                // Each chain certificate is offered to RegisterCert, which stores only CA or root
                // certificates; the return value is ignored.
                if (m_ChainColl != null)
                {
                    int nLicznik = 0;
                    int nMax = m_ChainColl.Count;
                    for (nLicznik = 0; nLicznik < nMax; nLicznik++)
                    {
                        X509Certificate2 _Cert = m_ChainColl[nLicznik];
                        if (_Cert != null)
                        {
                            RegisterCert(_Cert);
                        }
                    }
                }

                // Builds a list of CRL sources for DownloadCRL. It holds CDP addresses read from
                // every chain certificate, plus a folder path with a CA or ROOT suffix for each
                // chain certificate whose thumbprint is a key in m_CRLP and that IsCA accepts.
                // Both kinds of entry go to the same download call.
                if (m_CRLP != null)
                {
                    List<string> lAttempt = new List<string>();
                    foreach (string el in m_CRLP.Keys)
                    {
                        // Reset for each key, so a ROOT result for one key does not carry over to
                        // the next.
                        string strCASITE = "CA";

                        string strFoldPath = m_CRLP[el];

                        if (!string.IsNullOrEmpty(strFoldPath) && !lAttempt.Contains(strFoldPath))
                        {
                            if (m_ChainColl != null)
                            {
                                int nLicznik = 0;
                                int nMax = m_ChainColl.Count;
                                for (nLicznik = 0; nLicznik < nMax; nLicznik++)
                                {
                                    X509Certificate2 _Cert = m_ChainColl[nLicznik];

                                    try
                                    {
                                        List<string> CRLs = null;
                                        string OCSP;
                                        string strSearchType = "CA";
                                        // The last two positions are searched as ROOT. For a
                                        // 3-element chain, nMax - 2 is 1, so indices 1 and 2 use
                                        // ROOT and index 0 uses CA. For a single certificate,
                                        // index 0 is at least -1, so it also uses ROOT.
                                        if (nLicznik >= nMax - 2)
                                        {
                                            strSearchType = "ROOT";
                                        }
                                        // Failures reading the distribution points are swallowed,
                                        // so one unreadable certificate does not stop the others.
                                        NordeRioX509.GetCDP(_Cert, out CRLs, out OCSP,strSearchType);

                                        if (CRLs != null && CRLs.Count > 0)
                                        {
                                            foreach (string cdp in CRLs)
                                            {
                                                if (!lAttempt.Contains(cdp))
                                                    lAttempt.Add(cdp);
                                            }
                                        }

                                    }
                                    catch
                                    {
                                    }

                                    bool bPK;
                                    bool bRootFlag;
                                    string strErr;

                                    // The unbraced if means IsCA runs only for the certificate
                                    // whose thumbprint matches the current key.
                                    if (_Cert.Thumbprint == el)
                                        if (NordeRioX509.IsCA(_Cert, out bPK, out bRootFlag, out strErr))
                                        {
                                            if (bRootFlag)
                                            {
                                                strCASITE = "ROOT";
                                            }

                                            string attempt = strFoldPath + TSL.Separator + strCASITE;

                                            if (!string.IsNullOrEmpty(strFoldPath) && !lAttempt.Contains(attempt))
                                            {
                                                lAttempt.Add(attempt);
                                            }
                                        }
                                }
                            }
                        }
                    }

                    // Every gathered source is passed to DownloadCRL in turn; results are ignored,
                    // so a failed download does not change bRet.
                    if (lAttempt.Count > 0)
                    {
                        foreach(string attrib in lAttempt)
                        {
                            TSL.DownloadCRL(1, attrib, m_nTimeout, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, true);
                        }
                        
                    }
                    else
                    {
                        //Pobieraj spoza zaufanej listy.

                        if (m_ChainColl != null)
                        {
                            int nLicznik = 0;
                            int nMax = m_ChainColl.Count;
                            for (nLicznik = 0; nLicznik < nMax; nLicznik++)
                            {
                                X509Certificate2 _Cert = m_ChainColl[nLicznik];

                                try
                                {
                                    List<string> CRLs = null;
                                    string OCSP;
                                    string strSearchType = "CA";
                                    if (nLicznik >= nMax - 2)
                                    {
                                        strSearchType = "ROOT";
                                    }
                                    NordeRioX509.GetCDP(_Cert, out CRLs, out OCSP, strSearchType);

                                    if (CRLs != null && CRLs.Count > 0)
                                    {
                                        foreach (string cdp in CRLs)
                                        {
                                            if (!lAttempt.Contains(cdp))
                                                lAttempt.Add(cdp);
                                        }
                                    }

                                }
                                catch
                                {
                                }

                            }

                            if (lAttempt.Count > 0)
                            {
                                foreach (string attrib in lAttempt)
                                {
                                        TSL.DownloadCRL(1, attrib, m_nTimeout, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, true);
                                    
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                // Skipped because an earlier failure was recorded while messages were blocked;
                // m_KomunikatBladu keeps the previous text.
                bRet = false;
                kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", "Pomijanie z uwagi na pierwszy błąd.");
            }

            kLogExt.WritePar("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", "bRet", bRet);

            // Throws only when the build failed, TSL reported bMsgSet, and messages are not
            // blocked. The shortcut and skip paths leave bMsgSet false, so they just return false.
            if (!bRet)
            {
                kLogExt.WriteError("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", m_KomunikatBladu);
                if (bMsgSet)
                {
                    if (bMsgSet && m_bBlockMSG == false)
                        throw new Exception(m_KomunikatBladu);
                }
            }
            kLogExt.WriteStop("ZnajdzLancuchDlaCertyfikatuNaTSLCicho");

            return bRet;
        }

        /// <summary>
        /// Status callback for TSL; text goes to the log under the silent-search name.
        /// </summary>
        private void TSL_GetInfoStatus(string sText)
        {
            kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", sText);
        }

        /// <summary>
        /// Progress callback; only the country is logged, and counts, level and download flag are
        /// ignored.
        /// </summary>
        private void TSL_GetInfoProgress(int actual, int total, string country, int level, bool bDowloaded)
        {
            kLogExt.WriteInfo("ZnajdzLancuchDlaCertyfikatuNaTSLCicho", "Sprawdzanie dla listy " + country);
        }

        /// <summary>
        /// Adds a CA or root certificate to the current user's CA or ROOT store if no valid
        /// certificate with the same thumbprint is there. Returns false only when IsCA fails or
        /// throws. Store errors are swallowed and still return true, as do certificates that are
        /// neither CA nor root.
        /// </summary>
        private bool RegisterCert(X509Certificate2 cert)
        {
            try
            {
                string strTarget = "CA";
                bool isCA;
                bool isRoot;
                string strErr;

                if (NordeRioX509.IsCA(cert, out isCA, out isRoot, out strErr))
                {
                    if (isRoot)
                        strTarget = "ROOT";

                    if (isCA || isRoot)
                    {
                        try
                        {
                            X509Store store = new X509Store(strTarget);
                            store.Open(OpenFlags.ReadWrite);

                            // validOnly is true, so only certificates that pass validation count
                            // as already present.
                            X509Certificate2Collection foundCerts = store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, true);
                            if (foundCerts == null || foundCerts.Count == 0)
                            {
                                store.Add(cert);
                            }

                            store.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// With null input, it checks the chain left by an earlier search. Otherwise it runs the
        /// silent search first, which can throw. Trace: a failed search with a non-empty chain from
        /// before still verifies that chain's first certificate, but returns the false search
        /// result if verification passes. The first certificate is verified with
        /// VerifyCertificate(false), and a failed check returns false at once with its message.
        /// </summary>
        public bool WeryfikujCertyfikat(byte[] Certyfikat)
        {
            kLogExt.WriteStart("WeryfikujCertyfikat");

            bool bRet = false;

            if (Certyfikat != null)
            {
                kLogExt.WriteInfo("WeryfikujCertyfikat", "Wyszukiwanie certyfikatu na liście TSL.");
                bRet = ZnajdzLancuchDlaCertyfikatuNaTSLCicho(Certyfikat);
            }
            else
            {
                kLogExt.WriteInfo("WeryfikujCertyfikat", "Opcja weryfikacji wcześniej zbudowanego łańcucha.");
                bRet = true;
            }

            bool bChain = bRet;

            // An existing chain forces verification even after a failed search.
            if (m_ChainColl != null && m_ChainColl.Count > 0)
                bChain = true;

            if(bChain == true)
            {
                if (m_ChainColl != null && m_ChainColl.Count > 0)
                {
                    X509Certificate2 _Cert = m_ChainColl[0];
                    if (_Cert != null)
                    {
                        NordeRioX509 GenerCrypt = new NordeRioX509(_Cert);
                        if (!GenerCrypt.VerifyCertificate(false))
                        {
                            m_KomunikatBladu = GenerCrypt.GetErrorMessage();
                            kLogExt.WriteError("WeryfikujCertyfikat", m_KomunikatBladu);
                            kLogExt.WriteStop("WeryfikujCertyfikat");
                            return false;
                        }
                        kLogExt.WriteInfo("WeryfikujCertyfikat", "Wynik weryfikacji - pozytywny");
                    }
                    else
                    {
                        m_KomunikatBladu = "Nie można zbudować ścieżki certyfikatów dla wskazanego certyfikatu.";
                        kLogExt.WriteError("WeryfikujCertyfikat", m_KomunikatBladu);
                        bRet = false;
                    }
                }
                else
                {
                    // Reached when the search succeeded (or input was null) but no chain
                    // certificates are held.
                    m_KomunikatBladu = "Nie można zbudować ścieżki certyfikatów dla wskazanego certyfikatu.";
                    kLogExt.WriteError("WeryfikujCertyfikat", m_KomunikatBladu);
                    bRet = false;
                }
            }

            kLogExt.WriteStop("WeryfikujCertyfikat");
            
            return bRet;
        }

        /// <summary>
        /// Returns 0 when no chain has been built.
        /// </summary>
        public int PobierzLiczbęCertyfikatow()
        {
            kLogExt.WriteStart("PobierzLiczbęCertyfikatow");
            int intRet = 0;

            if (m_ChainColl != null)
            {
                intRet = m_ChainColl.Count;
                kLogExt.WritePar("PobierzLiczbęCertyfikatow", "Wielkość kolekcji", intRet);
            }
            else
            {
                kLogExt.WriteInfo("PobierzLiczbęCertyfikatow", "Brak elementów");
            }

            kLogExt.WriteStop("PobierzLiczbęCertyfikatow");
            return intRet;
        }

        /// <summary>
        /// Returns the encoded bytes of the chain certificate at iIndex; a missing chain or an
        /// index outside 0 to Count-1 gives null.
        /// </summary>
        public byte[] PobierzCertyfikat(int iIndex)
        {
            kLogExt.WriteStart("PobierzCertyfikat");

            if (m_ChainColl != null && iIndex >= 0 && iIndex < m_ChainColl.Count)
            {
                kLogExt.WritePar("PobierzCertyfikat", "Index", iIndex);
                kLogExt.WritePar("PobierzCertyfikat", "Wielkość kolekcji", m_ChainColl.Count);
                kLogExt.WriteStop("PobierzCertyfikat");
                return m_ChainColl[iIndex].GetRawCertData();
            }

            kLogExt.WriteStop("PobierzCertyfikat");
            return null;
        }

        /// <summary>
        /// Classifies a certificate using the same byte-or-store-marker input as the interactive
        /// search. IsCA runs first, and IsQualified runs only for a certificate that IsCA handled
        /// and found not to be a CA, so bKwalifikowany stays false for CA certificates. The result
        /// is that of the last check run. m_KomunikatBladu takes whatever message those checks
        /// output, even on success.
        /// </summary>
        public bool KwalifikacjaCertyfikatu(byte[] Certyfikat, out bool bKwalifikowany, out bool bCA)
        {
            kLogExt.WriteStart("KwalifikacjaCertyfikatu");
            bKwalifikowany = false;
            bCA = false;

            X509Certificate2 CurCert = null;
            string strStore = null;

            if (Certyfikat == null)
            {
                m_KomunikatBladu = "Nie udało się załadować certyfikatu. Brak danych.";
                kLogExt.WriteStop("KwalifikacjaCertyfikatu");
                return false;
            }

            // Same 3-byte store marker rule as in ZnajdzLancuchDlaCertyfikatuNaTSL: "#MY", "#CA"
            // or "#RT" select a store, and anything else is parsed as certificate data.
            if (Certyfikat.Length == 3)
            {
                if (Certyfikat[0] == char.ConvertToUtf32("#", 0))
                {
                    if (Certyfikat[1] == char.ConvertToUtf32("M", 0) && Certyfikat[2] == char.ConvertToUtf32("Y", 0))
                        strStore = "MY";
                    else if (Certyfikat[1] == char.ConvertToUtf32("C", 0) && Certyfikat[2] == char.ConvertToUtf32("A", 0))
                        strStore = "CA";
                    else if (Certyfikat[1] == char.ConvertToUtf32("R", 0) && Certyfikat[2] == char.ConvertToUtf32("T", 0))
                        strStore = "ROOT";

                    if (!string.IsNullOrEmpty(strStore))
                    {
                        try
                        {
                            CurCert = NordeRioX509.GetCertFromStore(strStore);
                        }
                        catch
                        {
                            m_KomunikatBladu = "Nie udało się otworzyć magazynu certyfikatów.";
                            kLogExt.WriteStop("KwalifikacjaCertyfikatu");
                            return false;
                        }
                    }
                }
            }

            try
            {
                if (CurCert == null)
                {
                    CurCert = new X509Certificate2(Certyfikat);
                }

                if (CurCert == null)
                {
                    m_KomunikatBladu = "Nie udało się załadować certyfikatu. Brak danych.";
                    kLogExt.WriteStop("KwalifikacjaCertyfikatu");
                    return false;
                }

                bool bRet = false;

                bool bRootFlag;
                bRet = NordeRioX509.IsCA(CurCert, out bCA, out bRootFlag, out m_KomunikatBladu);
                if (bCA)
                {
                    kLogExt.WriteInfo("KwalifikacjaCertyfikatu", "Certyfikat CA");
                }

                if (bRet && bCA == false)
                {
                    bRet = NordeRioX509.IsQualified(CurCert, out bKwalifikowany, out m_KomunikatBladu);
                    if (bKwalifikowany)
                    {
                        kLogExt.WriteInfo("KwalifikacjaCertyfikatu", "Certyfikat kwalifikowany");
                    }
                }

                kLogExt.WritePar("KwalifikacjaCertyfikatu", "bRet", bRet);
                kLogExt.WriteStop("KwalifikacjaCertyfikatu");
                return bRet;
            }
            catch (Exception ex)
            {
                m_KomunikatBladu = "Błąd parsowania certyfikatu: " + ex.Message;
                kLogExt.WriteException("KwalifikacjaCertyfikatu", ex);
                kLogExt.WriteStop("KwalifikacjaCertyfikatu");
                return false;
            }
        }

    }
}
