using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using SYVAFEN.AKTUALIZUJ.PP;
using P2Start.Properties;

namespace P2Start
{
    /// <summary>
    /// The updater window. Its worker prepares and hands over the update on one UpdateA1 instance
    /// (PobierzPakiet, then ZaktualizujPliki), or only restarts the update service when its work
    /// file is still there, and shows the progress (0-1000) and texts the worker reports. The
    /// window closes itself when the worker ends; errors go to the log.
    /// </summary>
    class Aktualizator : Form
    {
        private const string FormatDaty = "yyyy-MM-dd HH:mm:ss";

        private LogPP log = new LogPP(null);
        private BackgroundWorker worker;
        private ProgressBar postep;
        private Label opis;

        public Aktualizator()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.worker = new BackgroundWorker();
            this.postep = new ProgressBar();
            this.opis = new Label();
            this.SuspendLayout();
            // 
            // opis
            // 
            this.opis.Location = new Point(12, 12);
            this.opis.Size = new Size(400, 20);
            this.opis.Text = "Sprawdzanie dostępności aktualizacji ...";
            // 
            // postep
            // 
            this.postep.Location = new Point(12, 40);
            this.postep.Size = new Size(400, 20);
            this.postep.Maximum = 1000;
            // 
            // worker
            // 
            this.worker.WorkerReportsProgress = true;
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // Aktualizator
            // 
            this.ClientSize = new Size(424, 72);
            this.Controls.Add(this.opis);
            this.Controls.Add(this.postep);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Aktualizacja programu";
            this.Shown += new EventHandler(this.Aktualizator_Shown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Due on /forceupdate, or when the stored download date (Parametry\DataPobraniaPakiety)
        /// is empty or older than LimitAktualizacji days (the registry value, else the setting).
        /// </summary>
        public bool CzySprawdzacDostepnoscAktualizacji()
        {
            if (Program.ForceUpdate) return true;

            ProductRegistryTools prt = new ProductRegistryTools();
            RegistryKey a1RegKey = prt.GetProductRegKey("A1");
            object data = prt.GetRegistryValue(a1RegKey, @"Parametry\DataPobraniaPakiety");
            DateTime dataPobrania;
            if (data == null || !DateTime.TryParseExact(data.ToString(), FormatDaty, CultureInfo.InvariantCulture, DateTimeStyles.None, out dataPobrania))
                return true;

            int limit;
            object limitRejestr = prt.GetRegistryValue(a1RegKey, @"Parametry\LimitAktualizacji");
            if (limitRejestr == null || !int.TryParse(limitRejestr.ToString(), out limit))
                limit = Settings.Default.LimitAktualizacji;

            return DateTime.Now > dataPobrania.AddDays(limit);
        }

        private void Aktualizator_Shown(object sender, EventArgs e)
        {
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateA1 updateA1 = new UpdateA1();
            if (updateA1.CzyJestPlikRoboczyUslugiAktualizacyjnej())
                updateA1.AktualizujPliki(worker, e);
            else if (updateA1.PobierzPakiet(worker, e))
                updateA1.ZaktualizujPliki(worker, e);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            postep.Value = e.ProgressPercentage;
            if (e.UserState != null)
                opis.Text = e.UserState.ToString();
        }

        /// <summary>
        /// Only a run without error stores the download date, so a failed one is tried again at
        /// the next start.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                opis.Text = e.Error.Message;
                log.WriteEntry(e.Error);
            }
            else
            {
                ProductRegistryTools prt = new ProductRegistryTools();
                prt.SetRegistryValue(prt.GetProductRegKey("A1"), @"Parametry\DataPobraniaPakiety", DateTime.Now.ToString(FormatDaty, CultureInfo.InvariantCulture));
            }
            Close();
        }
    }
}
