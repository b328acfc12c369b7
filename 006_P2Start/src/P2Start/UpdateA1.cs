/*
 * Runs an application update in steps that a BackgroundWorker drives, reporting progress on a
 * scale that climbs from 310 to 990. PobierzPakiet gathers the connection settings from
 * UstawieniaZBazyA1, the registry and the system proxy, and passes them to NUpdater. It then
 * fetches the metadata file, online or by letting the user pick a package offline, and downloads
 * the changed files. It leaves LokalizacjaMetryki, Katalogi and ListaPlikow set on the instance.
 * ZaktualizujPliki must then be called on the same instance: it hands those values to the update
 * service and waits for the service to stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SYVAFEN.AKTUALIZUJ.PP;
using Microsoft.Win32;
using NUpdater_COM;
using System.IO;
using System.ServiceProcess;
using System.Xml;
using System.Windows.Forms;
using System.Data.Common;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Reflection;

namespace P2Start
{
    class UpdateA1
    {

        private LogPP log = new LogPP(null);
        private string m_lokalizacjaMetryki;
        private string m_katalogi;
        private string[] m_listaPlikow;
        /// <summary>
        /// Name of the connection configuration file passed to NUpdater; the constructor may
        /// replace it, and PobierzPakiet looks for it first in the program data directory and then
        /// in the install directory.
        /// </summary>
        private string m_plikUZAL = "UZAL.xml";
        public UpdateA1() {
            // Under a "v2" runtime image the configuration file is "konfiguracja.xml"; otherwise
            // it stays "UZAL.xml".
            if (Program.AssemblyImageRuntimeVersion == "v2") {
                m_plikUZAL = "konfiguracja.xml";
            }
        }
        public string PlikUZAL
        {
            get { return m_plikUZAL; }
            set { m_plikUZAL = value; }
        }
        public string[] ListaPlikow
        {
            get { return m_listaPlikow; }
            set { m_listaPlikow = value; }
        }
        public string LokalizacjaMetryki
        {
            get { return m_lokalizacjaMetryki; }
            set { m_lokalizacjaMetryki = value; }
        }
        public string Katalogi
        {
            get { return m_katalogi; }
            set { m_katalogi = value; }
        }
 
        /// <summary>
        /// Reads a string value under HKEY_LOCAL_MACHINE and returns "" when the subkey is missing
        /// or any exception is raised.
        /// </summary>
        string HKLM_GetString(string path, string key)
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                if (rk == null) return "";
                return (string)rk.GetValue(key);
            }
            catch { return ""; }
        }
        public string WindowsProductName()
        {
            string productName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            // Falls back to the OSVersion text only when the registry lookup gave an empty string.
            if (productName == "")
                productName = System.Environment.OSVersion.ToString();
            return productName;
        }

		/// <summary>
		/// Builds the operating system description that is sent with the metadata request. For
		/// example, product "Windows 7 Professional", service pack "Service Pack 1" and version
		/// 6.1.7601.65536 on a 64-bit system give "Microsoft Windows 7 Professional Service Pack 1
		/// (build 6.1.7601.65536) 64-bit".
		/// </summary>
		private string OSFriendlyName() {
			string productName = WindowsProductName();

            string versionString = System.Environment.OSVersion.Version.ToString();
            versionString = "(build " + versionString + ")";
            string service = System.Environment.OSVersion.ServicePack;

			// .Net 4.0+ supports this call
		    var prop = typeof(System.Environment).GetProperty("Is64BitOperatingSystem");
            bool is64Bit = false;
            if (prop != null) {
                object objIs64 = prop.GetValue(null, null);
				string strIs64 = objIs64.ToString();
				// The boxed bool prints as "True" or "False", so a leading "t" means 64-bit.
				is64Bit = strIs64.ToLower().StartsWith("t");
            } else {
				// .Net 3.5 hack
				string s = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "BuildLabEx");
				if (s != null && s.ToLower().Contains("amd64")) {
					is64Bit = true;
				}
			}

			return 
                (productName.StartsWith("Microsoft") ? "" : "Microsoft ") + productName +
				(service != null ? " " + service : "") +
                (versionString != null ? " " + versionString : "") +
                (is64Bit ? " 64-bit" : "");
		}

		/// <summary>
		/// Major version 6 or higher is accepted. Version 5.2 is accepted only when the product
		/// name lacks "XP", so 5.1 or a 5.2 XP edition returns false.
		/// </summary>
		public bool CzyWspieramyWersjeSystemu() {
			if (System.Environment.OSVersion.Version.Major >= 6) {	// Vista i wyzej
				return true;
			}
			if ((System.Environment.OSVersion.Version.Major == 5) && (System.Environment.OSVersion.Version.Minor == 2)) {
				string productName = WindowsProductName();
				if (!productName.ToUpper().Contains("XP")) {		// 2003 x64
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when a list of downloaded files is ready for ZaktualizujPliki, and false
		/// when the user declines the update or an offline pick needs no update. Every failure is
		/// logged and rethrown to the worker.
		/// </summary>
		public bool PobierzPakiet(BackgroundWorker i_worker, DoWorkEventArgs e) {
			try {
				log.WriteEntry(EventLogEntryType.Information, "Pobieranie parametrów dla połączenia ... ");
				i_worker.ReportProgress(310, "Pobieranie parametrów dla połączenia ... ");
				NUpdater upd = new NUpdater();

				int timeout = P2Start.Properties.Settings.Default.TimeoutHttp;

				ProductRegistryTools prt = new ProductRegistryTools();

				UstawieniaZBazyA1 ust = new UstawieniaZBazyA1();
				ust.PobierzUstawienia();
				string adresUslug = ust.AdresUslug;
				bool proxy = ust.UzyjProxy;
				string proxySerwer;
				ushort proxyPort;
				// Proxy settings from the database win; only when they are off does the system
				// proxy for the service address get used, and a null result turns the proxy off
				// with port 0.
				if (proxy) {
					proxySerwer = ust.Proxy;
					proxyPort = ust.ProxyPort;
				} else {
					// pobierz jako alternatywa z systemu
					Uri systemProxy = new Proxy().Get(adresUslug);
					proxy = systemProxy != null;
					proxySerwer = systemProxy != null ? systemProxy.Host : "";
					proxyPort = systemProxy != null ? (ushort)systemProxy.Port : (ushort)0;
				}

				string proxyUser = "";
				string klucz = @"Parametry\Administrator\HTTPProxyUzytkownik";
				object value = prt.GetRegistryValue(prt.GetProductRegKey("A1"), klucz);
				if (value != null) proxyUser = (value.ToString());
				// Stored credentials are decoded with UnprotectU only when non-empty, so a missing
				// registry value leaves an empty string.
				if (proxyUser.Length > 0) {
					proxyUser = upd.UnprotectU(proxyUser);
				}
				string proxyHaslo = "";
				klucz = @"Parametry\Administrator\HTTPProxyHaslo";
				value = prt.GetRegistryValue(prt.GetProductRegKey("A1"), klucz);
				if (value != null) proxyHaslo = (value.ToString());
				if (proxyHaslo.Length > 0) {
					proxyHaslo = upd.UnprotectU(proxyHaslo);
				}

                string lokalUZAL = prt.PobierzLokalizacjaDaneProgramu();
                lokalUZAL = Path.Combine(lokalUZAL, PlikUZAL);
                // The data directory copy is preferred; if neither copy exists, the data directory
                // path is still passed on.
                if (!File.Exists(lokalUZAL)) {
                    string katalogProgramu = prt.GetProductInstallDirectory("A1");
                    katalogProgramu = Path.Combine(katalogProgramu, PlikUZAL);
                    if (File.Exists(katalogProgramu)) {
                        lokalUZAL = katalogProgramu;
                    }
                }

				// The password is written to the log only as "***".
				log.WriteEntry(EventLogEntryType.Information, "Parametry dla połączenia", "NUpdater.UstawParametryPolaczenia(adresUslug, timeout, proxy, proxySerwer, proxyPort, proxyUser, proxyPass, plikKonfiguracja)", adresUslug, timeout.ToString(), proxy.ToString(), proxySerwer, proxyPort.ToString(), proxyUser, (proxyHaslo.Length > 0 ? "***" : ""), lokalUZAL);

				i_worker.ReportProgress(320, "Ustawianie parametrów połączenia ... ");
				if (!upd.UstawParametryPolaczenia(adresUslug, timeout, proxy, proxySerwer, proxyPort, proxyUser, proxyHaslo, lokalUZAL)) {
					Exception eErr = new Exception("Błąd podczas NUpdater.UstawParametryPolaczenia");
					log.WriteEntry(eErr);
					throw eErr;
				}

				string nazwaProducenta = prt.GetProductPublisher("A1");
				string nazwaOprogramowania = prt.GetProductDisplayName("A1");
				string wersjaOprogramowania = prt.GetProductVersion("A1");
				string wersjaSystemu = OSFriendlyName();

				string ws = prt.GetProductVersion("WRFSL");
				if (ws == null) {
					Exception eErr = new Exception("Brak plików słowników");
					log.WriteEntry(eErr);
					throw eErr;
				}

				object value1 = prt.PobierzLokalizacjeSlownikow();
				if (value1 == null) {
					Exception eErr = new Exception("Nie udało się pobrać lokalizacji słowników WRFSKL.");
					log.WriteEntry(eErr);
					throw eErr;
				}
				// Path of the installed metadata file. It is sent to DajMetryke and replaced later
				// by the temporary copy when a newer version is found.
				LokalizacjaMetryki = Path.Combine(value1.ToString(), "pub_metryka.xml");

				string tempPath = Path.GetTempPath();
				string dirName = "A1AKT";
				string tempDir = Path.Combine(tempPath, dirName);
				// Trimming and then appending the separator leaves exactly one trailing separator,
				// whether or not GetTempPath ended with one.
				tempDir = tempDir.TrimEnd(Path.DirectorySeparatorChar);
				tempDir = tempDir + Path.DirectorySeparatorChar;
				Directory.CreateDirectory(tempDir);

				string lokalizacjaMetrykiTmp = Path.Combine(tempDir, "pub_metryka.xml");

				int statusMetryki;
				long wielkoscMetryki;
				byte[] metrykaByte;
				string komunikatBledu;

				i_worker.ReportProgress(320, "Pobieranie informacji o aktualnej wersji plików ... ");
				log.WriteEntry(EventLogEntryType.Information, "Call", "NUPdater.DajMetryke(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out statusMetryki, out wielkoscMetryki, out metrykaByte, out komunikatBledu))", "in:", nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp);
				// DajMetryke returns true on success, so blad holds its negation.
				bool blad = !upd.DajMetryke(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out statusMetryki, out wielkoscMetryki, out metrykaByte, out komunikatBledu);
				log.WriteEntry(EventLogEntryType.Information, "Call return", "boolean NUPdater.DajMetryke(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out statusMetryki, out wielkoscMetryki, out metrykaByte, out komunikatBledu)", "return:", blad, "out:", statusMetryki, wielkoscMetryki, metrykaByte, komunikatBledu);
				if (blad) {
					if (P2Start.Program.bPakietX) {
						// Offline fallback, offered only when Program.bPakietX is set; otherwise a
						// failed online call goes straight to the exception below.
						DialogResult dlgRes = MessageBox.Show("Nie udało się nawiązać połączenia z serwerem aktualizacji Programu Płatnik.\r\nCzy chcesz teraz wskazać pakiet aktualizujący słowniki i komponenty programu pobrany samodzielnie z DRAMERO?", "Płatnik", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						if (dlgRes == DialogResult.Yes) {
							log.WriteEntry(EventLogEntryType.Information, "Pobieramy offline...");
							if (Application.OpenForms.Count > 0) {
								Form form = Application.OpenForms[0];
								if (form != null) {
									// Invoke runs the delegate synchronously on the UI thread of
									// the first open form, so the values it sets for
									// statusMetryki, metrykaByte, blad and komunikatBledu are
									// visible once it returns. With no open form, blad stays true.
									form.Invoke(new MethodInvoker(delegate() {
										log.WriteEntry(EventLogEntryType.Information, "Call", "NUpdater.DajMetrykeOffline(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out wielkoscMetryki, out metrykaByte, out komunikatBledu)", "in:", nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp);
										statusMetryki = upd.DajMetrykeOffline(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out wielkoscMetryki, out metrykaByte, out komunikatBledu);
										log.WriteEntry(EventLogEntryType.Information, "Call return", "NUpdater.DajMetrykeOffline(nazwaProducenta, nazwaOprogramowania, wersjaOprogramowania, wersjaSystemu, LokalizacjaMetryki, lokalizacjaMetrykiTmp, out wielkoscMetryki, out metrykaByte, out komunikatBledu)", "return:", statusMetryki, "out :", wielkoscMetryki, metrykaByte, komunikatBledu);
										// Offline status: a negative value or 4 is an error, 2
										// means the pick was cancelled, 3 means component files
										// are missing, and 0 or 1 goes on.
										blad = statusMetryki < 0 || statusMetryki == 4;
										if (statusMetryki == 2) {
											blad = true;
											komunikatBledu = "Anulowano wskazanie pliku metryki.";
										}
										if (statusMetryki == 3) {
											blad = true;
											komunikatBledu = "Brak plików komponentów.";
										}
									}));
								}
							}
						}
					}
					if (blad) {
						Exception eErr = new Exception("Błąd podczas NUpdater.DajMetryke: " + komunikatBledu);
						log.WriteEntry(eErr);
						throw eErr;
					}
					// Offline 0: the picked metryka is the current one, so there is nothing to update.
					if (metrykaByte == null) return false;
				}

				// A non-zero status means a newer metadata file was obtained. Only when bPakietX
				// is off is the user asked, and "No" ends the run with false before any download.
				if (statusMetryki != 0) {
					if (!P2Start.Program.bPakietX) {
						DialogResult dlgRes = MessageBox.Show("Dostępna jest nowa aktualizacja Programu Płatnik\r\nniezbędna do przekazywania dokumentów ubezpieczeniowych do DRAMERO.\r\nCzy chcesz ją teraz pobrać?", "Aktualizacja", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						if (dlgRes == DialogResult.No) {
							return false;
						}
					}
				}

				log.WriteEntry(EventLogEntryType.Information, "Przetwarzamy metrykę ...");
				XmlDocument metrykaDocument = new XmlDocument();
				metrykaDocument.Load(new MemoryStream(metrykaByte));
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(metrykaDocument.NameTable);
				// The prefix "k" is bound to the root element's namespace so that the XPath below
				// matches elements in that namespace.
				nsmgr.AddNamespace( "k", metrykaDocument.DocumentElement.NamespaceURI);
				XmlNode child = metrykaDocument.SelectSingleNode("//k:wersja_metryki", nsmgr);
				if(child == null) throw new Exception("Brak wersji metryki");
				string wersjaMetryki = child.InnerText;

				Katalogi = prt.GetProductsDirectories();

				// With a new version, downloads work against the temporary copy. With status 0 the
				// installed file stays in use, and nulling the temporary path keeps it out of
				// ListaPlikow.
				if (statusMetryki != 0) {
					LokalizacjaMetryki = lokalizacjaMetrykiTmp;
				}
				else {
					lokalizacjaMetrykiTmp = null;
				}

				log.WriteEntry(EventLogEntryType.Information, "ProductsDirectories", Katalogi);

				i_worker.ReportProgress(330, "Sprawdzanie aktualności plików ... ");

				log.WriteEntry(EventLogEntryType.Information, "Call", "NUpdater.RozpocznijPobieranie(tempDir, Katalogi, LokalizacjaMetryki, wersjaMetryki, out komunikatBledu)", "in:", tempDir, Katalogi, LokalizacjaMetryki, wersjaMetryki);
				if (!upd.RozpocznijPobieranie(tempDir, Katalogi, LokalizacjaMetryki, wersjaMetryki, out komunikatBledu)) {
					log.WriteEntry(EventLogEntryType.Information, "Call return", "NUpdater.RozpocznijPobieranie(tempDir, Katalogi, LokalizacjaMetryki, wersjaMetryki, out komunikatBledu)", "out:", komunikatBledu);
					Exception eErr = new Exception("Błąd podczas NUpdater.RozpocznijPobieranie: " + (komunikatBledu == null ? "brak" : komunikatBledu));
					log.WriteEntry(eErr);
					throw eErr;
				}

				log.WriteEntry(EventLogEntryType.Information, "NUpdater.TrwaPobieranie(out komunikatBledu) ...");
				// Polls the updater until it reports the transfer has finished. Progress maps
				// postepCalkowity onto 330 to 830; for example, 37 gives (int)18.5 = 18, times 10,
				// giving 510.
				while (upd.TrwaPobieranie(out komunikatBledu)) {
					string nazwaKomponentu;
					int postep;
					int postepCalkowity;
					upd.DajPostep(out nazwaKomponentu, out postep, out postepCalkowity);
					log.WriteEntry(EventLogEntryType.Information, "Call return", "NUpdater.DajPostep(out nazwaKomponentu, out postep, out postepCalkowity)", "out:", nazwaKomponentu, postep, postepCalkowity);
					int pos = 330;
					pos += ((int)(postepCalkowity * 0.5) * 10);
					i_worker.ReportProgress(pos, "Pobieranie pliku ... " + nazwaKomponentu);
				}
				log.WriteEntry(EventLogEntryType.Information, "Call return", "NUpdater.TrwaPobieranie(out komunikatBledu)", "out:", komunikatBledu);

				int[] listaStatusow;
				int statusPobierania;
				// Fills the backing field of ListaPlikow directly; a null list makes the method
				// return false.
				upd.DajWynik(out m_listaPlikow, out listaStatusow, out statusPobierania);
				log.WriteEntry(EventLogEntryType.Information, "Call return", "NUpdater.DajWynik(out m_listaPlikow, out listaStatusow, out statusPobierania)", "out:", m_listaPlikow, listaStatusow, statusPobierania);

				if (ListaPlikow != null && lokalizacjaMetrykiTmp != null) {
					List<string> listaWszystkichPlikow = new List<string>(ListaPlikow);
					// The new metadata file is put first, tagged "WRFSL|S;", so the update service
					// receives it together with the downloaded files.
					listaWszystkichPlikow.Insert(0, ("WRFSL|S;" + lokalizacjaMetrykiTmp));
					ListaPlikow = listaWszystkichPlikow.ToArray();
				}

				log.WriteEntry(EventLogEntryType.Information, "Variables", "ListaPlikow, lokalizacjaMetrykiTmp", ListaPlikow, lokalizacjaMetrykiTmp);

			    return ListaPlikow != null;
			}
			catch (Exception exc) {
				log.WriteEntry(exc);
				throw;
			}
		}

		/// <summary>
		/// Returns true without touching the service when PobierzPakiet produced no list; otherwise
		/// it joins the entries with CRLF for the service.
		/// </summary>
		public bool ZaktualizujPliki(BackgroundWorker i_worker, DoWorkEventArgs e) {
			if (ListaPlikow == null) return true;

			string listaPlikow = string.Join("\r\n", ListaPlikow);

			AktualizujPliki(i_worker, e, LokalizacjaMetryki, Katalogi, listaPlikow); 

			i_worker.ReportProgress(990, "Zakończono aktualizowanie plików.");
			return true;
		}
		
		/// <summary>
		/// Starts the update service with the metadata path, directories and file list, then waits
		/// up to 120000 ms (two minutes) for it to stop. If it is still not stopped, progress 20 is
		/// reported and a TimeoutException is thrown.
		/// </summary>
		private void AktualizujPliki(BackgroundWorker i_worker, DoWorkEventArgs e, string lokalizacjaMetryki, string katalogi, string plikiDoAktualizacji) {
			AktualizacjaPlikow ap = new AktualizacjaPlikow();
			i_worker.ReportProgress(840, "Trwa uruchamianie usługi aktualizacji plików ...");
			ap.Start(lokalizacjaMetryki, katalogi, plikiDoAktualizacji);
			i_worker.ReportProgress(900, "Trwa aktualizacja plików ...");

			ServiceControllerStatus status = ap.WaitForUpdateService(ServiceControllerStatus.Stopped, 120000);
			if (status != ServiceControllerStatus.Stopped) {
				string msg = "aktualizacja plików nie została ukończona w żądanym czasie.";
				i_worker.ReportProgress(20, msg);
				throw new System.TimeoutException(msg);
			}
		}
		
		/// <summary>
		/// Checks for the .dset file next to the update service in the install directory; a null
		/// install directory passes null to File.Exists, which gives false.
		/// </summary>
		public bool CzyJestPlikRoboczyUslugiAktualizacyjnej() {
			ProductRegistryTools prt = new ProductRegistryTools();
			string lokalizacjaUslugi = prt.GetProductInstallDirectory("A1");
			if(lokalizacjaUslugi != null) lokalizacjaUslugi = Path.Combine(lokalizacjaUslugi, @"SYVAFEN.AKTUALIZUJ.PP.exe.dset");
			return(File.Exists(lokalizacjaUslugi));
		}
		
		/// <summary>
		/// Starts the service with no new arguments. The 5000 ms wait for Running is not checked;
		/// only the later two-minute wait for Stopped decides whether a TimeoutException is thrown.
		/// </summary>
		public void AktualizujPliki(BackgroundWorker i_worker, DoWorkEventArgs e) {
			AktualizacjaPlikow ap = new AktualizacjaPlikow();
			i_worker.ReportProgress(5, "Trwa uruchamianie usługi aktualizacji plików ...");
			ap.StartUpdateService();
			ap.WaitForUpdateService(ServiceControllerStatus.Running, 5000);

			i_worker.ReportProgress(10, "Trwa aktualizacja plików ...");
			ServiceControllerStatus status = ap.WaitForUpdateService(ServiceControllerStatus.Stopped, 120000);
			if (status != ServiceControllerStatus.Stopped) {
				string msg = "aktualizacja plików nie została ukończona w okreslonym czasie.";
				i_worker.ReportProgress(20, msg);
				throw new System.TimeoutException(msg);
			}
		}
	}
}
