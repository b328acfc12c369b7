/*
 * Runs a trust-list refresh inside a modal dialog. A background thread calls into the TSL type,
 * either to build a trust chain for one certificate or to download every list, and the form shows
 * progress, status text and a countdown by marshalling them onto its controls. In chain mode, the
 * worker then adds the chain's CA and root certificates to local stores and queues CRL downloads
 * for each distribution point it can collect. Callers must set parameters, and in chain mode the
 * certificate, before showing the form, because the Load handler starts the worker at once. After
 * the dialog closes, they read ErrorOccured, GetError and the public chain fields.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

using System.Collections.Generic;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Asn1;

using NordeRio;

namespace NordeRio
{
	public class TSLBuilder : Form
	{
		/// <summary>
		/// States of the single action button btCancel; button1_Click picks its action from the
		/// current value, and in Brak, the value before Load runs, a click does nothing.
		/// </summary>
		enum BtState
		{
			Przerwij = 0,
			Anuluj = 1,
			Brak = 2,
			Zamknij = 3
		}
		/// <summary>
		/// Set on the UI thread by Load, the click handlers and CloseFormStx; CloseFormStx checks
		/// for Anuluj so that a finished run does not relabel or close a dialog the user has
		/// already chosen to cancel.
		/// </summary>
		private BtState m_btState;

		private string m_SerwerProxyHttp;
		private string m_SerwerProxyHttpUzytkownik;
		private string m_SerwerProxyHttpHaslo;
		private bool m_bUseProxy;
		private int m_nTimeout;
		private string m_Adres_EUTSL;
		private string m_TSLFolder;
		/// <summary>
		/// Passed straight through to TSL.BuildTSLChain or TSL.DownloadTSLChain; it is false unless
		/// SetbCacheEU is called before Load.
		/// </summary>
		private bool m_bCacheEU;
        private string m_sError;
        private bool m_bError;
        /// <summary>
        /// Set to true by the worker just before it asks the form to close, so FormClosing can tell
        /// a finished run from one the user is interrupting.
        /// </summary>
        private bool m_bCompleted;
        /// <summary>
        /// Chooses the worker's branch: true builds the chain for m_Certificate and registers CRLs,
        /// false downloads all lists filtered by m_CtnFilter.
        /// </summary>
        private bool m_bChainMode;
		private string m_CtnFilter;

        private X509Certificate2 m_Certificate;
        /// <summary>
        /// The chain and its lookup tables are filled through out parameters on the worker thread
        /// and are meant to be read by the caller after the dialog closes. m_CRLP is keyed by
        /// values that the worker compares with certificate thumbprints.
        /// </summary>
        public X509Certificate2Collection m_ChainColl;
        public X509Chain m_XChain;
        public Dictionary<string, string> m_OCSP;
        public Dictionary<string, string> m_CRLP;

        private Thread m_MainThread;
        private System.Windows.Forms.Timer m_Timer;

        /// <summary>
        /// When true, a finished run closes the dialog at once with OK, whether or not it failed,
        /// so callers still need ErrorOccured. When false, the countdown controlled by
        /// m_bCloseOnTimer applies instead.
        /// </summary>
        public bool m_bCloseOnSuccess = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btResume;
        private System.Windows.Forms.TextBox tInfo;
        private System.Windows.Forms.ProgressBar progressBarX;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label lTimer;

        /// <summary>
        /// Only stores the values for the worker thread to read and always returns true. It must be
        /// called before the form loads, since nothing here reloads these fields once the thread
        /// has started.
        /// </summary>
        public bool UstawParametry(string Adres_EUTSL, int Timeout, bool UseProxy, string SerwerProxyHttp, string SerwerProxyHttpUzytkownik, string SerwerProxyHttpHaslo, string TSLFolder, string CtnFilter)
		{
			m_Adres_EUTSL = Adres_EUTSL;
			m_nTimeout = Timeout;
			m_bUseProxy = UseProxy;
			m_SerwerProxyHttp = SerwerProxyHttp;
			m_SerwerProxyHttpUzytkownik = SerwerProxyHttpUzytkownik;
			m_SerwerProxyHttpHaslo = SerwerProxyHttpHaslo;
			m_TSLFolder = TSLFolder;
			m_CtnFilter = CtnFilter;
			return true;
		}

        public bool ErrorOccured()
        {
            return m_bError;
        }

        public string GetError()
        {
            return m_sError;
        }

        /// <summary>
        /// Defaults to chain mode, so SetCertificate must be called before the form is shown;
        /// otherwise the worker passes a null certificate to TSL.BuildTSLChain.
        /// </summary>
        public TSLBuilder()
        {
            m_MainThread = null;
            m_bError = false;
            m_sError = "";
            m_Certificate = null;
            m_ChainColl = null;
            m_btState = BtState.Brak;
            m_bCompleted = false;
            m_bChainMode = true;
            m_bCacheEU = false;

            InitializeComponent();
        }

        /// <summary>
        /// bMode set to false selects the download-all path, which ignores m_Certificate and uses
        /// m_CtnFilter.
        /// </summary>
        public TSLBuilder(bool bMode)
        {
            m_MainThread = null;
            m_bError = false;
            m_sError = "";
            m_Certificate = null;
            m_ChainColl = null;
            m_btState = BtState.Brak;
            m_bCompleted = false;
            m_bChainMode = bMode;
            m_bCacheEU = false;

            InitializeComponent();
        }

        public void SetCertificate(X509Certificate2 cert)
        {
            m_Certificate = cert;
        }

        public void SetbCacheEU(bool bCache)
        {
            m_bCacheEU = bCache;
        }

        /// <summary>
        /// Starts the worker as a background thread so it cannot keep the process alive after the
        /// dialog closes, and switches the button to Przerwij so the first click requests
        /// cancellation.
        /// </summary>
        private void TSLBuilder_Load(object sender, EventArgs e)
        {
            ThreadStart thrSlave = new ThreadStart(workDownTSLs_DoWork);
            m_MainThread = new Thread(thrSlave);
            m_MainThread.IsBackground = true;

            m_btState = BtState.Przerwij;
            btCancel.Text = "&Przerwij";

            m_bCompleted = false;

            m_MainThread.Start();
        }

        public bool m_bCloseOnTimer = true;
        public int m_TimerSecsDef = 30;
        public int m_TimerSecs = 30;

        /// <summary>
        /// Runs on the worker thread, so every UI update goes through the *Invoke helpers. The
        /// result and error text land in fields that the form and the caller read after completion.
        /// </summary>
        private void workDownTSLs_DoWork()
        {
            // Clears state held on the TSL type and rebinds its callbacks to this form. These
            // members are set on the type, not an instance, so each run, including a resumed one,
            // must set them again before any work starts.
            TSL.Clear();

            m_bError = false;
            m_sError = "";

            TSL.GetInfoStatus = new TSL.InfoStatus(TSL_GetInfoStatus);
            TSL.GetInfoProgress = new TSL.InfoProgressOTSL(TSL_GetInfoProgress);
            TSL.GetInfoTimer = new TSL.InfoTimer(TSL_GetInfoTimer);

            bool bResult = false;
            bool bCancelled = false;

            if(m_bChainMode)
            {
                // On success m_ChainColl holds the chain certificates; the loop below registers
                // each non-null one through RegisterCert, which decides between the CA and ROOT
                // stores.
                bResult = TSL.BuildTSLChain(m_Certificate, m_TSLFolder, null, out m_ChainColl, out m_XChain, out m_OCSP, out m_CRLP, out m_sError, m_Adres_EUTSL, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, m_nTimeout, m_bCacheEU, out bCancelled);

                if (bResult)
                {
                    TSL_GetInfoStatus(TSL.NEWLINE);
                    TSL_GetInfoStatus("Przetwarzanie certyfikatów i list CRL.");
                    TSL_GetInfoStatus(TSL.MAXLINE);

                    if (m_ChainColl != null)
                    {
                        int i = 0;
                        int icc = m_ChainColl.Count;

                        for (i = 0; i < icc; i++)
                        {
                            X509Certificate2 cert = m_ChainColl[i];

                            if (cert != null)
                            {
                                RegisterCert(cert);
                            }
                        }
                    }

                    // Collects CRL distribution points into LCDPs without duplicates. For each
                    // distinct non-empty m_CRLP value, every chain certificate contributes its own
                    // CDP URIs. The certificate whose thumbprint equals the key, if IsCA accepts
                    // it, adds "value + Separator + CA" or "+ ROOT". A certificate whose GetCDP
                    // throws is skipped, so one bad entry does not stop the scan.
                    if (m_CRLP != null)
                    {
                        List<string> LCDPs = new List<string>();

                        foreach (string key in m_CRLP.Keys)
                        {
                            // Declared per key, so a ROOT flag found for one key does not carry
                            // over to the next.
                            string sPlaceFlag = "CA";
                            string cdpkey = m_CRLP[key];
                            
                            if(!string.IsNullOrEmpty(cdpkey))
                            {
                                if (!LCDPs.Contains(cdpkey))
                                {
                                    if (m_ChainColl != null)
                                    {
                                        int i2 = 0;
                                        int icc2 = m_ChainColl.Count;

                                        for (i2 = 0; i2 < icc2; i2++)
                                        {
                                            X509Certificate2 cert2 = m_ChainColl[i2];

                                            try
                                            {
                                                List<string> cdpuris;
                                                string X509CRLSignerName4CDP;
                                                string usedfor = "CA";

                                                // The last two chain entries are treated as the root
                                                // end. With 4 certificates, indices 2 and 3 get
                                                // "ROOT" and 0 and 1 get "CA"; with a single
                                                // certificate, icc2 - 2 is -1, so index 0 gets
                                                // "ROOT".
                                                if (i2 >= (icc2 - 2))
                                                {
                                                    usedfor = "ROOT";
                                                }

                                                NordeRioX509.GetCDP(cert2, out cdpuris, out X509CRLSignerName4CDP, usedfor);

                                                if(cdpuris != null && cdpuris.Count > 0)
                                                {
                                                    foreach (string cdpuri in cdpuris)
                                                    {
                                                        if (!LCDPs.Contains(cdpuri))
                                                        {
                                                            LCDPs.Add(cdpuri);
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            if (cert2.Thumbprint == key)
                                            {
                                                bool a, r;
                                                string s;

                                                if (NordeRioX509.IsCA(cert2, out a, out r, out s))
                                                {
                                                    if (r)
                                                    {
                                                        sPlaceFlag = "ROOT";
                                                    }

                                                    string val = cdpkey + TSL.Separator + sPlaceFlag;

                                                    if (!string.IsNullOrEmpty(cdpkey))
                                                    {
                                                        if (!LCDPs.Contains(val))
                                                        {
                                                            LCDPs.Add(val);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }   //foreach (string key in m_CRLP.Keys)

                        // Distribution points already known to TSL.m_CDPs are merged in without
                        // duplicates, and one DownloadCRL call is made per entry.
                        if (LCDPs.Count > 0)
                        { 
                            //Wywołanie pobierania i rejestracji listy CRL w tle. 

                            foreach (string s in TSL.m_CDPs)
                            {
                                if (!LCDPs.Contains(s))
                                {
                                    LCDPs.Add(s);
                                }
                            }

                            foreach (string cdpkey in LCDPs)
                            {
                                TSL.DownloadCRL(0, cdpkey, m_nTimeout, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, true);
                            }
                        }
                        else
                        {
                            // Fallback for when the m_CRLP pass found nothing: CDP URIs are taken
                            // from every chain certificate alone, using the same last-two-are-ROOT
                            // rule, without the per-thumbprint CA/ROOT entries.
                            if (m_ChainColl != null)
                            {
                                int i2 = 0;
                                int icc2 = m_ChainColl.Count;

                                for (i2 = 0; i2 < icc2; i2++)
                                {
                                    X509Certificate2 cert2 = m_ChainColl[i2];

                                    try
                                    {
                                        List<string> cdpuris;
                                        string X509CRLSignerName4CDP;
                                        string usedfor = "CA";

                                        if (i2 >= (icc2 - 2))
                                        {
                                            usedfor = "ROOT";
                                        }

                                        NordeRioX509.GetCDP(cert2, out cdpuris, out X509CRLSignerName4CDP, usedfor);

                                        if (cdpuris != null && cdpuris.Count > 0)
                                        {
                                            foreach (string cdpuri in cdpuris)
                                            {
                                                if (!LCDPs.Contains(cdpuri))
                                                {
                                                    LCDPs.Add(cdpuri);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            if (LCDPs.Count > 0)
                            {
                                //Wywołanie pobierania i rejestracji listy CRL w tle. 

                                foreach (string s in TSL.m_CDPs)
                                {
                                    if (!LCDPs.Contains(s))
                                    {
                                        LCDPs.Add(s);
                                    }
                                }

                                foreach (string cdpkey in LCDPs)
                                {
                                    TSL.DownloadCRL(0, cdpkey, m_nTimeout, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, true);
                                }
                            }
                            else
                            {
                                // Reached only when neither m_CRLP nor the chain yielded any
                                // distribution point; the run still counts as successful.
                                TSL_GetInfoStatus("Nie znaleziono punktów dystrybucji list CRL.");
                            }
                        }
                    }
                }
            }
            else
            {
                // Aktualizacja wszystkich list TSL. 

                bResult = TSL.DownloadTSLChain(m_TSLFolder, null, null, out m_sError, m_Adres_EUTSL, m_SerwerProxyHttp, m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo, m_nTimeout, m_bCacheEU, m_CtnFilter);
            }

            // m_bCompleted is set before CloseFormStx on purpose. The worker is still alive while
            // it waits inside Invoke, so FormClosing would otherwise see a running, unfinished
            // thread and ask the user to confirm interrupting it.
            if (bResult)
            {
                m_bCompleted = true;
                CloseFormStx(true);
            }
            else
            {

                m_bCompleted = true;
                m_bError = true;

                CloseFormStx(true);
            }
        }

        /// <summary>
        /// Adds a certificate that IsCA accepts to the current user's CA or ROOT store, named by
        /// the string constructor, unless a valid copy with the same thumbprint is already there.
        /// Returns false only when IsCA rejects the certificate, after reporting its trimmed
        /// message if any, or on an unexpected exception. Failures while opening or adding to the
        /// store are reported as status text and still return true.
        /// </summary>
        private bool RegisterCert(X509Certificate2 cert)
        {
            try
            {
                string s = "CA";
                bool bCA, bRoot;
                string errmess;

                if (NordeRioX509.IsCA(cert, out bCA, out bRoot, out errmess))
                {
                    if(bRoot)
                    {
                        s = "ROOT";
                    }

                        if (bCA || bRoot)
                        {
                            try
                            {
                                X509Store store = new X509Store(s);
                                store.Open(OpenFlags.ReadWrite);

                                // validOnly is true, so a stored copy that fails validation is not
                                // counted as found and the certificate is added again.
                                X509Certificate2Collection Coll = store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, true);

                                if (Coll == null || Coll.Count == 0)
                                {
                                    store.Add(cert);
                                    TSL_GetInfoStatus("Zarejestrowano certyfikat " + s);
                                }
                                else
                                {
                                    TSL_GetInfoStatus("Znaleziono ważny certyfikat w magazynie " + s + ".");
                                }

                                store.Close();
                            }
                            catch (Exception e)
                            {
                                TSL_GetInfoStatus("Nie można dodać certyfikatu do magazynu. Szczegóły: " + e.Message);
                            }
                        }
                }
                else
                {
                    string sTrim = errmess.Trim();
                    if (!string.IsNullOrEmpty(sTrim))
                    {
                        TSL_GetInfoStatus(sTrim);
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private void TSL_GetInfoTimer(string msg, bool bsee)
        {
            InfoTimerInvoke(msg, bsee);
        }

        private void TSL_GetInfoStatus(string sText)
        {
            InfoInvoke(sText);
        }

        /// <summary>
        /// Only actual and total reach the progress bar; country, level and bDowloaded are ignored.
        /// </summary>
        private void TSL_GetInfoProgress(int actual, int total, string country, int level, bool bDowloaded)
        {
            PBInvoke(actual, total);
        }

        /// <summary>
        /// Does its work only when called from another thread, as the worker does; the delegate
        /// runs synchronously on the UI thread. If the user has already chosen Anuluj, the dialog
        /// stays open in that state.
        /// </summary>
        private void CloseFormStx(bool bCloseIncluded)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    if(m_btState != BtState.Anuluj)
                    {
                        btCancel.Text = "&Zamknij";
                        m_btState = BtState.Zamknij;

                        if (bCloseIncluded)
                        {
                            if (m_bCloseOnSuccess)
                            {
                                DialogResult = System.Windows.Forms.DialogResult.OK;
                                Close();
                            }
                            else if (m_bCloseOnTimer)
                            {
                                lTimer.Visible = true;

                                // Ticks once per second; m_TimerSecs is reset from m_TimerSecsDef
                                // so a resumed run restarts the full countdown.
                                m_Timer = new System.Windows.Forms.Timer();

                                m_Timer.Tick += new EventHandler(m_Timer_Tick);
                                m_Timer.Interval = 1000;
                                m_TimerSecs = m_TimerSecsDef;

                                if (m_Timer != null)
                                {
                                    m_Timer.Start();
                                }
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Counts down inclusively before closing. With m_TimerSecsDef set to 30, ticks 1 to 31
        /// show 30 down to 0 and leave m_TimerSecs at -1, and tick 32, about 32 seconds after
        /// start, stops the timer and closes with OK.
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            if (m_TimerSecs >= 0)
            {
                lTimer.Text = "To okno zamknie się za " + Convert.ToString(m_TimerSecs) + "s.";
                m_TimerSecs--;
            }
            else
            {
                if (m_Timer != null)
                {
                    m_Timer.Stop();
                    m_Timer = null;
                }

                DialogResult = System.Windows.Forms.DialogResult.OK;

                Close();
            }
        }

        /// <summary>
        /// Appends one status line to tInfo from any thread. Invoke blocks the worker until the
        /// text is added, so messages keep their order.
        /// </summary>
        private void InfoInvoke(String err)
        {
            if (tInfo.InvokeRequired)
            {
                tInfo.Invoke(new MethodInvoker(delegate
                {
                    tInfo.AppendText(err + "\n");
                }));
            }
            else
            {
                tInfo.AppendText(err + "\n");
            }
        }

        /// <summary>
        /// Hides or shows the countdown label; when bsee is false the text is left unchanged, so
        /// the next shown message replaces it.
        /// </summary>
        private void InfoTimerInvoke(string msg, bool bsee)
        {
            if (lTimer.InvokeRequired)
            {
                lTimer.Invoke(new MethodInvoker(delegate
                {
                    lTimer.Visible = bsee;

                    if(bsee)
                    {
                        lTimer.Text = msg;
                    }
                }));
            }
            else
            {
                lTimer.Visible = bsee;

                if (bsee)
                {
                    lTimer.Text = msg;
                }
            }
        }

        /// <summary>
        /// Maximum is set before Value because ProgressBar throws ArgumentOutOfRangeException when
        /// Value is outside Minimum..Maximum. For example, total 40 and actual 12 works, but actual
        /// 41 with total 40 throws, so callers must keep 0 ≤ actual ≤ total.
        /// </summary>
        private void PBInvoke(int actual, int total)
        {
            if (progressBarX.InvokeRequired)
            {
                progressBarX.Invoke(new MethodInvoker(delegate
                {
                    progressBarX.Minimum = 0;
                    progressBarX.Maximum = total;

                    progressBarX.Value = actual;
                }));
            }
            else
            {
                progressBarX.Minimum = 0;
                progressBarX.Maximum = total;

                progressBarX.Value = actual;
            }
        }

        /// <summary>
        /// Wired to btCancel. Przerwij asks TSL to cancel, switches to Anuluj and shows btResume
        /// without closing. Anuluj records a user-cancel error and closes with Cancel. Zamknij
        /// stops any countdown and closes with OK.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if(m_btState == BtState.Anuluj)
            {
                m_sError = "Operacja została przerwana przez użytkownika.";
                m_bError = true;

                btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

                DialogResult = System.Windows.Forms.DialogResult.Cancel;

                Close();
            }
            else if(m_btState == BtState.Przerwij)
            {
                TSL.Cancel();

                m_btState = BtState.Anuluj;
                btCancel.Text = "&Anuluj";

                // Clearing the button's DialogResult keeps this click from closing the modal form,
                // so the user can still choose to resume.
                btCancel.DialogResult = System.Windows.Forms.DialogResult.None;

                btResume.Visible = true;
            }
            else if (m_btState == BtState.Zamknij)
            {
                if (m_Timer != null)
                {
                    m_Timer.Stop();
                    m_Timer = null;
                }

                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Refuses to restart while the previous worker is still alive, since both would share the
        /// TSL state and the form's fields. Otherwise it starts a fresh worker exactly as Load does
        /// and hides itself.
        /// </summary>
        private void btResume_Click(object sender, EventArgs e)
        {
            if (m_MainThread != null && m_MainThread.IsAlive)
            {
                InfoInvoke("Poprzednia operacja jeszcze się kończy. Proszę spróbować ponownie za chwilę.");
                return;
            }

            InfoInvoke("Wznowienie operacji przez użytkownika.");

            TSL.Clear();

            ThreadStart thrSlave = new ThreadStart(workDownTSLs_DoWork);
            m_MainThread = new Thread(thrSlave);
            m_MainThread.IsBackground = true;

            m_btState = BtState.Przerwij;
            btCancel.Text = "&Przerwij";

            btResume.Visible = false;

            m_bCompleted = false;

            m_MainThread.Start();
        }

        /// <summary>
        /// Decides whether a close may proceed. If the worker is alive and m_bCompleted is false,
        /// the user must confirm. Yes cancels TSL, marks the error and sets Cancel. No keeps the
        /// form open. In every other case the close goes ahead, with OK unless an error was already
        /// recorded.
        /// </summary>
        private void TSLBuilder_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_MainThread != null)
            {
                if(m_MainThread.IsAlive && m_bCompleted == false)
                {
                    DialogResult result = System.Windows.Forms.MessageBox.Show("Zamknięcie okna spowoduje przerwanie procesu aktualizacji list TSL. Może to spowodować, iż wysyłanie dokumentów do ZUS będzie niemożliwe." + '\n' + '\n' + "Czy chcesz mimo to kontynuować ?", "Płatnik", MessageBoxButtons.YesNo);

                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        e.Cancel = false;
                        TSL.Cancel();

                        // Only the download-all mode also aborts the thread; exceptions from Abort
                        // are swallowed, and chain mode relies on TSL.Cancel alone.
                        if (!m_bChainMode)
                        {
                            if (m_MainThread.IsAlive && m_bCompleted == false)
                            {
                                try
                                {
                                    m_MainThread.Abort();
                                }
                                catch
                                {
                                }
                            }
                        }

                        m_bError = true;
                        m_sError = "Operacja została przerwana przez użytkownika.";

                        DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = false;
                    if (!m_bError)
                    {
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }
            }
            else
            {
                e.Cancel = false;
                if (!m_bError)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Wired to button1 and saves the visible log, one tInfo line per file line. Encoding.UTF8
        /// makes File.WriteAllLines write a byte-order mark first.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            SaveFileDialog opf = new SaveFileDialog();

            opf.Filter = "Pliki tekstowe (*.txt)|*.txt|Wszystkie pliki (*.*)|*.*";
            opf.FileName = "Raport_TSL.txt";
            opf.DefaultExt = "*.txt";

            opf.Title = "Proszę wskazać plik raportu do zapisu.";

            if (opf.ShowDialog() == DialogResult.OK)
            {
                if (tInfo.InvokeRequired)
                {
                    tInfo.Invoke(new MethodInvoker(delegate
                    {
                        System.IO.File.WriteAllLines(opf.FileName, tInfo.Lines, Encoding.UTF8);
                    }));
                }
                else
                {
                    System.IO.File.WriteAllLines(opf.FileName, tInfo.Lines, Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Disposes the designer container's components before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the events. btCancel.Click goes to button1_Click and
        /// button1.Click goes to button1_Click_1. Load starts the worker, and FormClosing guards
        /// against interrupting it.
        /// </summary>
        private void InitializeComponent()
        {
            this.btCancel = new System.Windows.Forms.Button();
            this.btResume = new System.Windows.Forms.Button();
            this.tInfo = new System.Windows.Forms.TextBox();
            this.progressBarX = new System.Windows.Forms.ProgressBar();
            this.button1 = new System.Windows.Forms.Button();
            this.lTimer = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.Location = new System.Drawing.Point(302, 262);
            this.btCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(63, 26);
            this.btCancel.TabIndex = 0;
            this.btCancel.Text = "&Anuluj";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.button1_Click);
            // 
            // btResume
            // 
            this.btResume.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btResume.Location = new System.Drawing.Point(241, 262);
            this.btResume.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btResume.Name = "btResume";
            this.btResume.Size = new System.Drawing.Size(56, 26);
            this.btResume.TabIndex = 1;
            this.btResume.Text = "P&onów";
            this.btResume.UseVisualStyleBackColor = true;
            this.btResume.Visible = false;
            this.btResume.Click += new System.EventHandler(this.btResume_Click);
            // 
            // tInfo
            // 
            this.tInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tInfo.BackColor = System.Drawing.Color.FromArgb(255, 250, 225);
            this.tInfo.Location = new System.Drawing.Point(9, 28);
            this.tInfo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tInfo.Multiline = true;
            this.tInfo.Name = "tInfo";
            this.tInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tInfo.Size = new System.Drawing.Size(356, 220);
            this.tInfo.TabIndex = 2;
            // 
            // progressBarX
            // 
            this.progressBarX.Location = new System.Drawing.Point(9, 10);
            this.progressBarX.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.progressBarX.Name = "progressBarX";
            this.progressBarX.Size = new System.Drawing.Size(356, 14);
            this.progressBarX.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarX.TabIndex = 5;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(9, 262);
            this.button1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(108, 26);
            this.button1.TabIndex = 6;
            this.button1.Text = "Zapisz raport";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // lTimer
            // 
            this.lTimer.AutoSize = true;
            this.lTimer.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lTimer.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lTimer.Location = new System.Drawing.Point(122, 275);
            this.lTimer.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lTimer.Name = "lTimer";
            this.lTimer.Size = new System.Drawing.Size(102, 13);
            this.lTimer.TabIndex = 7;
            this.lTimer.Text = "Proszę czekać...";
            this.lTimer.Visible = false;
            // 
            // TSLBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 298);
            this.Controls.Add(this.lTimer);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.progressBarX);
            this.Controls.Add(this.tInfo);
            this.Controls.Add(this.btResume);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TSLBuilder";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Aktualizacja list TSL i CRL";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TSLBuilder_FormClosing);
            this.Load += new System.EventHandler(this.TSLBuilder_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
