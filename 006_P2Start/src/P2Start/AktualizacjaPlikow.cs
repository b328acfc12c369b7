using System;
using System.Data;
using System.IO;
using System.ServiceProcess;

namespace P2Start
{
    /// <summary>
    /// Hands the downloaded files over to the update service SYVAFEN.AKTUALIZUJ.PP (a Windows
    /// service beside the program, SYVAFEN.AKTUALIZUJ.PP.exe), which replaces them while the
    /// program is not running. The work file SYVAFEN.AKTUALIZUJ.PP.exe.dset in the program's
    /// folder carries the job; the service removes it when done.
    /// </summary>
    class AktualizacjaPlikow
    {
        public const string NazwaUslugi = "SYVAFEN.AKTUALIZUJ.PP";

        /// <summary>
        /// Writes the work file as a DataSet (table Aktualizacja: Metryka, Katalogi, Pliki; Pliki
        /// one "aplikacja|typ;plik" a line) and starts the service.
        /// </summary>
        public void Start(string i_metryka, string i_katalogi, string i_pliki)
        {
            ProductRegistryTools prt = new ProductRegistryTools();
            string plikRoboczy = Path.Combine(prt.GetProductInstallDirectory("A1"), NazwaUslugi + ".exe.dset");

            DataSet dane = new DataSet(NazwaUslugi);
            DataTable tabela = dane.Tables.Add("Aktualizacja");
            tabela.Columns.Add("Metryka");
            tabela.Columns.Add("Katalogi");
            tabela.Columns.Add("Pliki");
            tabela.Rows.Add(i_metryka, i_katalogi, i_pliki);
            dane.WriteXml(plikRoboczy, XmlWriteMode.WriteSchema);

            StartUpdateService();
        }

        public void StartUpdateService()
        {
            using (ServiceController usluga = new ServiceController(NazwaUslugi))
            {
                if (usluga.Status == ServiceControllerStatus.Stopped)
                    usluga.Start();
            }
        }

        /// <summary>
        /// Waits at most i_ms for the service to reach i_status and returns the status it has then.
        /// </summary>
        public ServiceControllerStatus WaitForUpdateService(ServiceControllerStatus i_status, int i_ms)
        {
            using (ServiceController usluga = new ServiceController(NazwaUslugi))
            {
                try
                {
                    usluga.WaitForStatus(i_status, TimeSpan.FromMilliseconds(i_ms));
                }
                catch (System.ServiceProcess.TimeoutException) { }
                usluga.Refresh();
                return usluga.Status;
            }
        }
    }
}
