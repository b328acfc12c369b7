/*
 * Exposes a COM-visible updater that gets a signed component manifest (metryka), verifies it and
 * brings the listed component files up to date. The manifest comes either from a web service node
 * drawn by weight, or from a file the user picks. UstawParametryPolaczenia must run first: it
 * picks the service address, stores timeout and proxy settings, and builds m_Uzal and m_Algorytmy,
 * which every other public method checks or uses. DajMetryke or DajMetrykeOffline writes an
 * accepted manifest to a temporary path and sets the online or offline mode. RozpocznijPobieranie
 * then parses the manifest, keeps the entries whose local hash differs and starts a background
 * worker, while the caller polls TrwaPobieranie and DajPostep and finally calls DajWynik. The
 * worker and the caller's thread share plain fields for flags, progress and results, with no lock
 * statements anywhere in the class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.Net;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.IO.Compression;
using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;


namespace NUpdater_COM
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8816A4B2-97E2-4e5b-85B9-23A8564EA114")]
    [ProgId("NUpdater_COM.NUpdater")]
    public class NUpdater : INUpdater
    {
        /// <summary>
        /// Opcjonalna sól używana do szyfrowania.
        /// </summary>
        static byte[] s_aditionalEntropy = { 0, 0, 0, 0, 0 };
        /// <summary>
        /// Losowanie węzła w LosujAdres; null - nowy Random z zegara (podstawiany w testach).
        /// </summary>
        static Random s_Los;

        private string m_Adresy; //Wszystkie lokalizacje usług - format: "http://adres.pl;P1;http://adres2.pl;P2"
        private string m_AdresUslugi; //adres obecnego punktu
        /// <summary>
        /// Held in milliseconds, because UstawParametryPolaczenia multiplies its seconds argument
        /// by 1000. The same value sets all four WCF binding timeouts in GenerujKlientaWEB and
        /// WebRequest.Timeout for each file in the download worker.
        /// </summary>
        private int m_Timeout;
        /// <summary>
        /// The proxy settings are used in two places. GenerujKlientaWEB puts them into the
        /// process-wide WebRequest.DefaultWebProxy for the service client, and the download worker
        /// builds its own WebProxy from the same fields for each file request.
        /// </summary>
        private bool m_bUseProxy;
        private string m_SerwerProxyHttp;
        private UInt16 m_sHttpProxyPort;
        private string m_SerwerProxyHttpUzytkownik;
        private string m_SerwerProxyHttpHaslo;
        private string m_LokalizacjaKonfiguracjaXML;
        /// <summary>
        /// True only while the background worker runs. RozpocznijPobieranie sets it just before
        /// RunWorkerAsync, the worker clears it both at normal end and in its catch block, and
        /// TrwaPobieranie reports it to the polling caller.
        /// </summary>
        private Boolean m_bPobieranie;
        /// <summary>
        /// Set by PrzerwijPobieranie and read by the worker before each file, so an abort takes
        /// effect between files and never in the middle of a transfer.
        /// </summary>
        private Boolean m_bAbort;
        /// <summary>
        /// Marks the end of a download run. It is set by the RunWorkerCompleted handler, by both
        /// exits of the worker, and by RozpocznijPobieranie when the list of files to fetch is
        /// empty.
        /// </summary>
        private Boolean m_bComplete;
        /// <summary>
        /// Error flag and text written by the worker's catch block. TrwaPobieranie and DajWynik
        /// read them later on the caller's thread. RozpocznijPobieranie clears both before each
        /// run.
        /// </summary>
        private Boolean m_bThError;
        private string m_ThError;
        /// <summary>
        /// Last address used. DajMetryke sets it to the service URL and the worker sets it to each
        /// file URL it builds. The worker's error message names this URL when it is non-empty.
        /// </summary>
        private string m_OstURL;
        /// <summary>
        /// Last error text from Ping or GenerujKlientaWEB. DajMetryke copies it to its caller when
        /// the ping to the second node fails.
        /// </summary>
        private string m_KomunikatBladu;
        /// <summary>
        /// Chooses the worker's data source: true fetches each file over HTTP from the service
        /// host, false reads it from m_FolderOffline. DajMetryke sets it to true and
        /// DajMetrykeOffline to false, so whichever of the two ran last decides how
        /// RozpocznijPobieranie fetches files.
        /// </summary>
        private Boolean m_OnLine;
        /// <summary>
        /// Folder of the manifest the user picked in DajMetrykeOffline. In offline mode the worker
        /// reads each entry's nazwa_pliku from this folder.
        /// </summary>
        private string m_FolderOffline;

        /// <summary>
        /// Temporary location passed to RozpocznijPobieranie. DajWynik later hands it to
        /// WeryfikujAutentycznoscIdent as the files location for the final hash check.
        /// </summary>
        private string m_Lokalizacja;
        /// <summary>
        /// Manifest path and version saved by RozpocznijPobieranie. DajWynik reuses the path for
        /// its verification after the download.
        /// </summary>
        private string m_LokalizacjaPlikuMetryki;
        private string m_WersjaMetryki;

        /// <summary>
        /// Subset of m_ListaMetryki whose target file is missing or has a different hash. It drives
        /// the worker loop and sets the length of both result arrays, and JestWIdent searches it by
        /// file name.
        /// </summary>
        private List<MetrykaElement> m_ListaIdentyfikatorow;
        /// <summary>
        /// Parallel result arrays, indexed like m_ListaIdentyfikatorow. Each path has the form
        /// aplikacja|typ;path. Each status is -1 (not done), 0 (fetched) or 1 (already present with
        /// the right hash).
        /// </summary>
        private string[] m_ListaPlikow;
        private int[] m_ListaStatusowPobraniaPlikow;
        /// <summary>
        /// Overall run status: -1 while running or after a failure, 0 after a complete run, 1 when
        /// the loop stopped on m_bAbort.
        /// </summary>
        private int m_StatusPobraniaPlikow;
        /// <summary>
        /// A new worker is created for each RozpocznijPobieranie that has files to fetch.
        /// PrzerwijPobieranie calls CancelAsync on it, but the DoWork loop watches m_bAbort and
        /// never reads CancellationPending.
        /// </summary>
        private BackgroundWorker m_Downer;

        /// <summary>
        /// Progress values read by DajPostep: the name of the current component, its percentage,
        /// and the percentage of all bytes in the run.
        /// </summary>
        private string m_NazwaKomponentu;
        private int m_PostepProcKomponentu;
        private int m_PostepProcWszystkich;
        /// <summary>
        /// m_Rozmiary is the total manifest size of the files to fetch, summed in
        /// GenerujListeIdent. m_PostepRozmiary counts the bytes read or skipped so far. The overall
        /// percentage is m_PostepRozmiary * 100 / m_Rozmiary, so 3000 of 12000 bytes gives 25.
        /// </summary>
        private Int64 m_Rozmiary;
        private Int64 m_PostepRozmiary;        

        /// <summary>
        /// Chunk size in bytes for each read in the download loop. The last chunk is cut to what
        /// remains, so a 20000-byte file is read as 8000, 8000 and 4000.
        /// </summary>
        private const Int64 MaxBuff = 8000;

        private const string AdresUslugi = "PUBPKT/PUBPKT/PUBPKT.svc";
        private const string HttpPrefix = "http://";

        /// <summary>
        /// Signature and hashing module, built from the configuration file in
        /// UstawParametryPolaczenia. It stays null until that call constructs it, which is why most
        /// public methods test it first.
        /// </summary>
        private SYVAFEN.UZAL.UZAL m_Uzal;
        private List<SYVAFEN.UZAL.AlgorytmProgramu> m_Algorytmy;
        /// <summary>
        /// Hash algorithm used for every comparison in this class. UstawParametryPolaczenia always
        /// sets it to SHA-256, whatever the configuration file contains.
        /// </summary>
        private SYVAFEN.UZAL.AlgorytmSkrotu m_Skrot;
        /// <summary>
        /// All entries parsed from the manifest by the last RozpocznijPobieranie. GenerujListeIdent
        /// reads it to build the to-fetch list.
        /// </summary>
        private List<MetrykaElement> m_ListaMetryki;

        /// <summary>
        /// Holds WebRequest.DefaultWebProxy as it was before GenerujKlientaWEB first replaced it,
        /// so it can be restored when the proxy is switched off. m_bOldSet tells whether a value is
        /// currently held.
        /// </summary>
        private IWebProxy m_Old;
        private bool m_bOldSet;

        /// <summary>
        /// Metoda zapewnia obsługę DPAPI - szyfrowanie.
        /// Ta wersja szyfruje wykorzystując bieżącą zmienną (klucz operacyjny).
        /// </summary>
        /// <param name="strIN">ciąg do zaszyfrowania</param>
        /// <returns>Zaszyfrowany ciąg w postaci Base64</returns>
        public string ProtectU(string strIN)
        {
            if (string.IsNullOrEmpty(strIN))
                throw new Exception("Podany parametr wejsciowy strIN jest pusty.");

            // The text is encoded as ASCII, so characters outside ASCII turn into '?' and do not
            // survive the round trip. CurrentUser scope lets only the same Windows user unprotect
            // the result.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.ASCII.GetBytes(strIN),
                s_aditionalEntropy, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Metoda zapewnia obsługę DPAPI - szyfrowanie i deszyfrowanie.
        /// Ta wersja deszyfruje wykorzystując bieżącą zmienną (klucz operacyjny).
        /// </summary>
        /// <param name="base64strIN">Zaszyfrowany ciąg w postaci Base64</param>
        /// <returns>odszyfrowany ciąg</returns>
        public string UnprotectU(string base64strIN)
        {
            if (string.IsNullOrEmpty(base64strIN))
                throw new Exception("Podany parametr wejsciowy base64strIN jest pusty.");

            // Unprotect throws a CryptographicException when the data was protected under another
            // user, in another scope or with a different entropy array. The bytes are decoded as
            // ASCII to mirror ProtectU.
            byte[] unprotectedBytes = ProtectedData.Unprotect(Convert.FromBase64String(base64strIN),
                s_aditionalEntropy, DataProtectionScope.CurrentUser);
            return Encoding.ASCII.GetString(unprotectedBytes);
        }

        /// <summary>
        /// Metoda zapewnia obsługę DPAPI - szyfrowanie.
        /// Ta wersja szyfruje wykorzystując klucz dla stacji lokalnej (dla zasobu - komputera i dla całego systemu).
        /// </summary>
        /// <param name="strIN">ciąg do zaszyfrowania</param>
        /// <returns>zaszyfrowany ciąg w postaci Base64</returns>
        public string Protect(string strIN)
        {
            if (string.IsNullOrEmpty(strIN))
                throw new Exception("Podany parametr wejsciowy strIN jest pusty.");

            // LocalMachine scope lets any process on the same computer unprotect the result,
            // whichever user runs it, but the result cannot be unprotected on another computer.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.ASCII.GetBytes(strIN),
                s_aditionalEntropy, DataProtectionScope.LocalMachine));
        }

        /// <summary>
        /// Metoda zapewnia obsługę DPAPI - deszyfrowanie.
        /// Ta wersja deszyfruje wykorzystując klucz dla stacji lokalnej (dla zasobu - komputera i dla całego systemu).
        /// </summary>
        /// <param name="base64strIN">Zaszyfrowany ciąg w postaci Base64</param>
        /// <returns>odszyfrowany ciąg</returns>
        public string Unprotect(string base64strIN)
        {
            if (string.IsNullOrEmpty(base64strIN))
                throw new Exception("Podany parametr wejsciowy base64strIN jest pusty.");

            // Pairs only with Protect: data protected with ProtectU uses user scope and will not
            // unprotect here.
            byte[] unprotectedBytes = ProtectedData.Unprotect(Convert.FromBase64String(base64strIN),
                s_aditionalEntropy, DataProtectionScope.LocalMachine);
            return Encoding.ASCII.GetString(unprotectedBytes);
        }


        //FABRYKA
        //! Metoda przekazuje parametry połączenia do usługi Web.
        /*!
          \param Adresy Adresy URL usługi Web.
          \param Timeout Limit czasu na nawiązanie połączenia z usługą - w sekundach.
          \param UseProxy Flaga używania proxy.
          \param SerwerProxyHttp Adres serwera proxy.
          \param sHttpProxyPort Port serwera proxy.
          \param SerwerProxyHttpUzytkownik Użytkownik do serwera proxy.
          \param SerwerProxyHttpHaslo Hasło do serwera proxy.
          \param LokalizacjaKonfiguracjaXML Ścieżka do pliku konfiguracyjnego kancelarii (modułów UZAL).
          \return Wykonanie poprawnie zakończone - true.
         */
        public bool UstawParametryPolaczenia(string Adresy, int Timeout, Boolean UseProxy, string SerwerProxyHttp, ushort sHttpProxyPort, string SerwerProxyHttpUzytkownik, string SerwerProxyHttpHaslo, string LokalizacjaKonfiguracjaXML)
        {
            // Every argument except the proxy password is written to the log.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_Adresy", Adresy);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_Timeout", Convert.ToString(Timeout));
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_bUseProxy", Convert.ToString(UseProxy));
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_SerwerProxyHttp", SerwerProxyHttp);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_sHttpProxyPort", Convert.ToString(sHttpProxyPort));
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_SerwerProxyHttpUzytkownik", SerwerProxyHttpUzytkownik);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_LokalizacjaKonfiguracjaXML", LokalizacjaKonfiguracjaXML);

            // Switches off the HTTP 100-Continue handshake for the whole process, so request
            // bodies are sent at once instead of after an interim server reply.
            System.Net.ServicePointManager.Expect100Continue = false;

            // When the address string is tagged, only the part between 'PUBPKT;' and 'PUBWEB;' is
            // kept. For example, 'PUBPKT;a;5;b;5;PUBWEB;w;1' gives iPOCZ 0 and iKONIEC 15, and
            // Substring(7, 7) yields 'a;5;b;5'. The -8 also drops the ';' in front of PUBWEB.
            int iPOCZ = Adresy.IndexOf("PUBPKT;");
            if (iPOCZ >= 0)
            {
                int iKONIEC = Adresy.IndexOf("PUBWEB;");
                m_Adresy = Adresy.Substring(iPOCZ + 7, iKONIEC - iPOCZ - 8);
            }
            else
                m_Adresy = Adresy;
            // The first node is drawn here with nothing excluded. DajMetryke draws again,
            // excluding this address, only if its ping fails.
            m_AdresUslugi = LosujAdres(m_Adresy, null);

            // Seconds become milliseconds, so 30 is stored as 30000.
            m_Timeout = Timeout * 1000;
            m_bUseProxy = UseProxy;
            m_SerwerProxyHttp = SerwerProxyHttp;
            m_sHttpProxyPort = sHttpProxyPort;
            m_SerwerProxyHttpUzytkownik = SerwerProxyHttpUzytkownik;
            m_SerwerProxyHttpHaslo = SerwerProxyHttpHaslo;
            m_LokalizacjaKonfiguracjaXML = LokalizacjaKonfiguracjaXML;

            // Resets session state, so a new session starts online, with no pending download, no
            // offline folder and no stored error.
            m_bPobieranie = false;
            m_bComplete = false;
            m_bAbort = false;
            m_OstURL = "";
            m_OnLine = true;
            m_FolderOffline = "";
            m_KomunikatBladu = "";
            m_Skrot = SYVAFEN.UZAL.AlgorytmSkrotu.SHA256;

            try
            {
                // Constructing the module reads the configuration file. Any exception, including
                // one from the algorithm loop, makes the method return false. The connection
                // settings stored above are kept even then.
                m_Uzal = new SYVAFEN.UZAL.UZAL(m_LokalizacjaKonfiguracjaXML);
                if (m_Uzal != null)
                {
                    m_Algorytmy = new List<SYVAFEN.UZAL.AlgorytmProgramu>();
                    // Only algorithm entries whose system name is USZCZELKA, compared in upper
                    // case, are kept. Later code reads only m_Algorytmy[0].FormatWeryfikacja.
                    if (m_Uzal.ListaParametrowLokalnych != null && m_Uzal.ListaParametrowLokalnych.ListaAlgorytmowProgramu != null)
                        foreach (SYVAFEN.UZAL.AlgorytmProgramu algo in m_Uzal.ListaParametrowLokalnych.ListaAlgorytmowProgramu)
                        {
                            if (algo.NazwaSystemu.ToUpper() == "USZCZELKA")
                                m_Algorytmy.Add(algo);
                        }
                    // With no matching entry a built-in default is added: XAdES-T with RSA and
                    // SHA-256 for both signing and verification, with both external flags false.
                    // After a successful call m_Algorytmy therefore always has an element 0.
                    if (m_Algorytmy.Count == 0)
                    {
                        SYVAFEN.UZAL.AlgorytmProgramu a = new SYVAFEN.UZAL.AlgorytmProgramu();
                        a.NazwaSystemu = "USZCZELKA";
                        a.FormatPodpis = SYVAFEN.UZAL.FormatPodpisu.XADES_T;
                        a.ZewnetrzyPodpis = false;
                        a.AlgorytmKryptograficznyPodpis = SYVAFEN.UZAL.AlgorytmKryptograficzny.RSA;
                        a.AlgorytmSkrotuPodpis = SYVAFEN.UZAL.AlgorytmSkrotu.SHA256;
                        a.FormatWeryfikacja = SYVAFEN.UZAL.FormatPodpisu.XADES_T;
                        a.ZewnetrzyWeryfikacja = false;
                        a.AlgorytmKryptograficznyWeryfikacja = SYVAFEN.UZAL.AlgorytmKryptograficzny.RSA;
                        a.AlgorytmSkrotuWeryfikacja = SYVAFEN.UZAL.AlgorytmSkrotu.SHA256;
                        m_Algorytmy.Add(a);
                    }
                }
            }
            catch (Exception ex)
            {
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "Nie można wczytać pliku konfiguracji. Wyjątek: " + ex.Message);
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia");
                return false;
            }
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia", "m_AdresUslugi", m_AdresUslugi);
            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "UstawParametryPolaczenia");
            return true;
        }

        /// <summary>
        /// Tests the service by sending the bytes 0 through 9 to CheckTransmision and requiring the
        /// same ten bytes back. A wrong length, a differing byte or any exception sets
        /// m_KomunikatBladu and returns false. The client passed by ref is not replaced.
        /// </summary>
        private bool Ping(ref PUBPKTRef.PUBPKTClient pub)
        {
            try
            {
                NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "Ping");
                uint m_cSendSize = 10;
                Byte[] cSendBuff = new Byte[m_cSendSize];
                for (int i = 0; i < m_cSendSize; i++)
                    cSendBuff[i] = Convert.ToByte(i);
                Byte[] cRecivedBuff = null;
                uint m_cReciveSize = 0;
                eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "Ping", "Wejście: CheckTransmision");
                pub.CheckTransmision(cSendBuff, m_cSendSize, ref cRecivedBuff, ref m_cReciveSize);
                eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "Ping", "Wyjście: CheckTransmision");
                // A size mismatch fails without looking at the bytes. When the sizes are equal,
                // the first differing byte ends the loop.
                Boolean bEq = true;
                if (m_cReciveSize != m_cSendSize)
                    bEq = false;
                else
                    for (int i = 0; i < m_cSendSize; i++)
                        if (cRecivedBuff[i] != cSendBuff[i])
                        {
                            bEq = false;
                            break;
                        }

                if (!bEq)
                {
                    m_KomunikatBladu = "Błąd połączenia z usługą. Serwer zwrócił niepoprawne dane zwrotne.";
                    NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "Ping", m_KomunikatBladu);
                }
                else
                {
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "Ping");
                }

                return bEq;
            }
            catch (Exception ex)
            {
                m_KomunikatBladu = "Błąd połączenia z usługą. Wyjątek wewn.: " + ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "Ping", "Wyjątek: " + m_KomunikatBladu);
                return false;
            }
        }

        /// <summary>
        /// Draws one service URL from 'node;weight;node;weight' pairs, with chance proportional to
        /// weight. A node whose name occurs in Pomin, ignoring case, is left out. Weight -1 forces
        /// that node alone, and weights of 0 or below that are not -1 exclude it. A string without
        /// ';' is returned unchanged unless it equals Pomin, in which case null is returned. Any
        /// exception is rethrown with the input string in its message.
        /// </summary>
        public string LosujAdres(string Adresy, string Pomin)
        {
            try
            {
                NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "LosujAdres");
                if (Adresy.Length > 0 && Adresy.Contains(";"))
                {
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Rozpoczęcie losowania");
                    string sAdresy = Adresy;
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Adresy", Adresy);
                    if (sAdresy.Contains(HttpPrefix))
                        sAdresy = Adresy.Replace(HttpPrefix, "");

                    Dictionary<string, int> DC = new Dictionary<string, int>();

                    string sAUsl = null;
                    string sURL = null;
                    // Even indexes hold node names and odd indexes hold weights, so 'a;3;b;7'
                    // splits into a, 3, b, 7.
                    string[] sCz = sAdresy.Split(';');

                    int iCzLen = sCz.GetLength(0);
                    if (iCzLen > 0)
                    {
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Liczba adresów wyodrębniona", Convert.ToString(iCzLen / 2));
                        for (int i = 0; i < iCzLen; i += 2)
                        {
                            NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Element 1", sCz[i]);
                            NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Element 2", sCz[i + 1]);
                            int iWaga = 0;
                            try
                            {
                                // A weight that cannot be parsed is logged, and that pair is left
                                // out while the draw goes on with the others.
                                iWaga = Convert.ToInt32(sCz[i + 1]);
                                if (Pomin != null && Pomin.ToLower().Contains(sCz[i].ToLower()))
                                    iWaga = 0;
                                if (iWaga > 0)
                                    DC.Add(sCz[i], iWaga);
                                else if (iWaga == -1)
                                {
                                    // Weight -1 drops every candidate gathered so far, keeps only
                                    // this node with weight 100 and stops reading further pairs.
                                    DC.Clear();
                                    DC.Add(sCz[i], 100);
                                    break;
                                }
                            }
                            catch
                            {
                                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Błąd konwersji liczby całkowitej dla Elementu 2.");
                            }
                        }

                        // The total weight bounds the random draw below. For 'a;3;b;7' the total
                        // is 10.
                        int suma = 0;
                        foreach (int iV in DC.Values)
                            suma += iV;
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Suma wag", Convert.ToString(suma));

                        Random rand = s_Los ?? new Random((int)DateTime.Now.Ticks);
                        // Next(suma) gives 0..suma-1, and the loop takes the first key whose
                        // running total exceeds randN. Example "a;3;b;7": values 0 to 2 choose a,
                        // 3 to 9 choose b. With an empty dictionary suma is 0, Next returns 0, no
                        // key is chosen and null is returned.
                        int randN = rand.Next(suma);
                        int iV2 = 0;
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Wartość losowa", Convert.ToString(randN));
                        foreach (string key in DC.Keys)
                        {
                            iV2 += DC[key];
                            if (randN - iV2 < 0)
                            {
                                sURL = key;
                                break;
                            }
                        }
                    }

                    if (sURL != null)
                    {
                        if (!sURL.StartsWith(HttpPrefix))
                            sURL = HttpPrefix + sURL;
                        if (!sURL.EndsWith("/"))
                            sURL += "/";
                        sAUsl = sURL + AdresUslugi;
                    }
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "LosujAdres", "Wylosowany adres: " + sAUsl);
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "LosujAdres");
                    return sAUsl;
                }
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "LosujAdres");

                // Single-address case: the input is returned as it is, without weighting or
                // normalization, unless it is the address to skip.
                if (Adresy != Pomin)
                    return Adresy;
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("Błąd losowania adresów. Przekazany parametr adresu: " + Adresy + " jest niepoprawny. " + ex.Message);
            }
        }


        //! Metoda zwraca obecną metrykę dla wskazanego oprogramowania z pliku.
        /*!
            \param NazwaProducenta Identyfikator producenta poszukiwanej komponentu.
            \param NazwaOprogramowania Identyfikator komponentu/instalatora/pakietu aktualizacji wymaganego przez komponent.
            \param WersjaOprogramowania Numer wersji identyfikowanego oprogramowania.            
            \param WersjaSystemu Wersja systemu Płatnik.
            \param LokalizacjaObecnejMetryki Lokalizacja obecnej wersji metryki.
            \param LokalizacjaTymczasowaMetryki Lokalizacja tymczasowa metryki pobranej z serwera.
            \param out StatusMetryki Wskaźnik akceptacji ostatniej wersji metryki.
            \param out WielkoscMetryki Wielkość pliku metryki pobranej z serwera - w bajtach.
            \param out Metryka Bufor na metrykę komponentów.
            \param out KomunikatBladu Komunikat błędu.
            Znaczenie wartości na parametrze StatusMetryki:
            0 - skróty metryk identyczne,
            1 - skróty metryk różne,
            2 - płatnik się nie aktualizuje,
            3 - plik metryki odczytanej nie jest poprawny,
            4 - żądanie anulowane przez względu użytkownika lub aplikację monitorującą,
            5 - inny błąd
         */
        public Boolean DajMetryke(
            string NazwaProducenta,
            string NazwaOprogramowania,
            string WersjaOprogramowania,
            string WersjaSystemu,
            string LokalizacjaObecnejMetryki,
            string LokalizacjaTymczasowaMetryki,
             out int StatusMetryki,
             out Int64 WielkoscMetryki,
             out byte[] Metryka,
             out string KomunikatBladu)
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "DajMetryke");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "NazwaProducenta", NazwaProducenta);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "NazwaOprogramowania", NazwaOprogramowania);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "WersjaOprogramowania", WersjaOprogramowania);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "WersjaSystemu", WersjaSystemu);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "LokalizacjaObecnejMetryki", LokalizacjaObecnejMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "LokalizacjaTymczasowaMetryki", LokalizacjaTymczasowaMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Nazwa usługi", "DajMetryke_X");

            // Every out value gets a default first, so every return path leaves them defined. Only
            // StatusMetryki values 0 and 1 are set in this method. Setting m_OnLine here makes a
            // later RozpocznijPobieranie fetch files over HTTP.
            KomunikatBladu = "";
            WielkoscMetryki = 0;
            Metryka = null;
            StatusMetryki = 0;
            m_OstURL = m_AdresUslugi;
            m_OnLine = true;

            // Without the module no signature can be checked, so the call fails before any network
            // traffic.
            if (m_Uzal == null)
            {
                KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                return false;
            }

            try
            {
                PUBPKTRef.PUBPKTClient pub = GenerujKlientaWEB();
                if (pub == null)
                {
                    KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
                    NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetryke");
                    return false;
                }

                // Failover: after a failed ping, LosujAdres draws again with the current address
                // excluded, and the new client is pinged once. A second failure returns Ping's
                // message, with no third attempt. The newly drawn address stays in m_AdresUslugi
                // for later calls and for the worker's file URLs.
                if (!Ping(ref pub))
                {
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
                    m_AdresUslugi = LosujAdres(m_Adresy, m_AdresUslugi);
                    // Null means no other usable node was left. For example, a single-address
                    // setting equal to the failed one gives null.
                    if (String.IsNullOrEmpty(m_AdresUslugi))
                    {
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
                        KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
                        return false;
                    }
                    if (m_AdresUslugi.Length > 0)
                        pub = GenerujKlientaWEB();
                    if (pub == null)
                    {
                        KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
                        NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                        NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetryke");
                        return false;
                    }
                    if (!Ping(ref pub))
                    {
                        KomunikatBladu = m_KomunikatBladu;
                        return false;
                    }
                    else
                    {
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Nastąpiło poprawne przełączenie na drugi węzeł.");
                        NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Adres usługi", m_AdresUslugi);
                    }
                }
                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Rozpoczęcie procesu pobierania metryki z serwera.");
                // The service fills Metryka, and the size reported to the caller is its byte
                // length.
                pub.DajMetryke_X(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, WersjaSystemu, ref Metryka);
                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Metryka została pobrana.");
                WielkoscMetryki = Metryka.GetLength(0);
                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Wielkość metryki", Convert.ToString(WielkoscMetryki));

                // Skrot1 is the hash of the manifest already on disk. A missing or unreadable file
                // leaves it null, which later counts as a changed manifest.
                string Skrot1 = null;
                try
                {
                    byte[] b = System.IO.File.ReadAllBytes(LokalizacjaObecnejMetryki);
                    m_Uzal.UZAL_DajSkrot(m_Skrot, b, out Skrot1);
                }
                catch (Exception) { }

                string Skrot2 = null;
                // Skrot2 is the hash of the downloaded bytes. It is computed with m_Skrot, like
                // Skrot1, so the two strings compare directly.
                m_Uzal.UZAL_DajSkrot(m_Skrot, Metryka, out Skrot2);

                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Rozpoczęcie procesu weryfikacji podpisu");

                // The signature of the downloaded bytes is checked with the configured format. The
                // certificate is checked only when this check passes.
                SYVAFEN.UZAL.EDokument d = new SYVAFEN.UZAL.EDokument(Metryka);
                SYVAFEN.UZAL.RaportWeryfikacjiPodpisu r = m_Uzal.UZAL_WeryfikujPodpis(d, m_Algorytmy[0].FormatWeryfikacja, new SYVAFEN.UZAL.PolitykaWalidacjiPodpisu());

                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Weryfikacja zakończona");

                if (r.OgolnyWynikWeryfikacji.Poprawny)
                {
                    DateTime wazny_do = r.CertyfikatPodpisu.Wazny_Do;
                    // Called before UZAL_WeryfikujCertyfikat so that the verification date it sets
                    // on m_Uzal is in place for that check. A false result leads only to the
                    // information box further down.
                    bool poprawny_czas_weryfikacji = UstawKontekstCzasowyWeryfikacjiCertyfikatu(d, wazny_do);
                    SYVAFEN.UZAL.RaportWeryfikacjiCertyfikatu rwc = m_Uzal.UZAL_WeryfikujCertyfikat(r.CertyfikatPodpisu, new SYVAFEN.UZAL.PolitykaWalidacjiCertyfikatu(SYVAFEN.UZAL.TrybWeryfikacjiCertyfikatu.Pelna, false, false));
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Raport weryfikacji certyfikatu");
                    // Both parts of the certificate report must pass. Either failure returns its
                    // Przyczyna text as the error message.
                    if (!rwc.WynikOperacji.Poprawny)
                    {
                        KomunikatBladu = rwc.WynikOperacji.Przyczyna;
                        NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                        return false;
                    }
                    else
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Operacja weryfikacji certyfikatu zakończona poprawnie");
                    if (!rwc.OgolnyWynikWalidacji.Poprawny)
                    {
                        KomunikatBladu = rwc.OgolnyWynikWalidacji.Przyczyna;
                        NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                        return false;
                    }
                    else
                    {
                        // A certificate that still validates but whose validity period has ended
                        // only triggers an informational message box, and the manifest is
                        // accepted. This needs a thread that can show a window.
                        string Wiadomosc = "Certyfikat jest poza okresem ważności, co wynika z weryfikacji bieżacego zegara systemowego lub sygnatury czasowej. \n\nStatus certyfikatu na dzień złożenia podpisu: poprawny";
                        if (!poprawny_czas_weryfikacji)
                            System.Windows.Forms.MessageBox.Show(Wiadomosc, "Pakiet podpisany przez Certyfikat DRAMERO - który jest nieaktualny", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Wynik weryfikacji certyfikatu - poprawny");
                    }

                    MemoryStream mst = new MemoryStream(Metryka);
                    System.Xml.XmlDocument myXml = new System.Xml.XmlDocument();
                    myXml.PreserveWhitespace = true;
                    // With XmlResolver set to null the parser fetches no external resources named
                    // in the document. PreserveWhitespace keeps the whitespace exactly as in the
                    // bytes.
                    myXml.XmlResolver = null;
                    myXml.Load(mst);

                    // A manifest without a PUB_METRYKA element is rejected even when its signature
                    // is valid.
                    if (myXml.GetElementsByTagName("PUB_METRYKA").Count < 1)
                    {
                        KomunikatBladu = "Niepoprawny format metryki. Brak danych.";
                        NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                        return false;
                    }
                    else
                    {
                        // Only a changed manifest is written. Identical hashes leave the temporary
                        // file untouched and StatusMetryki at 0.
                        if (Skrot1 == null || Skrot1 != Skrot2)
                        {
                            StatusMetryki = 1;

                            string rootPath = System.IO.Path.GetDirectoryName(LokalizacjaTymczasowaMetryki);
                            string fileName = System.IO.Path.GetFileNameWithoutExtension(LokalizacjaTymczasowaMetryki);
                            string extension = System.IO.Path.GetExtension(LokalizacjaTymczasowaMetryki);
                            string fnOrg = null;

                            // Any file already at the temporary path is first moved to a unique
                            // backup name of the form name_<timestamp>_N.ext. N counts up from 0
                            // until the name is free, so metryka.xml becomes
                            // metryka_<timestamp>_0.xml, or _1 if that already exists.
                            int ix = 0;
                            do
                            {
                                fnOrg = System.IO.Path.Combine(rootPath, fileName) + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + "_" + Convert.ToString(ix) + extension;
                                ix++;
                            } while (System.IO.File.Exists(fnOrg));

                            if (System.IO.File.Exists(LokalizacjaTymczasowaMetryki) && !System.IO.File.Exists(fnOrg))
                                System.IO.File.Move(LokalizacjaTymczasowaMetryki, fnOrg);
                            // WriteAllBytes creates or overwrites the file, so after the move the
                            // temporary path holds only the new manifest.
                            System.IO.File.WriteAllBytes(LokalizacjaTymczasowaMetryki, Metryka);
                        }
                    }
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetryke");
                    return true;
                }
                else
                {
                    // A failed signature check reports the module's reason when it gives one, and
                    // generic text otherwise.
                    if (!String.IsNullOrEmpty(r.OgolnyWynikWeryfikacji.Przyczyna))
                        KomunikatBladu = "Niepoprawny format podpisu pod metryką. Przyczyna: " + r.OgolnyWynikWeryfikacji.Przyczyna;
                    else
                        KomunikatBladu = "Niepoprawny format podpisu pod metryką.";

                    NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                    return false;
                }
            }
            catch (Exception e)
            {
                KomunikatBladu = e.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetryke", KomunikatBladu);
                if (e.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "InnerException", e.InnerException.Message);
                if (e.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajMetryke", "StackTrace", e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds a client for m_AdresUslugi using MTOM-encoded SOAP 1.2 over HTTP. All size quotas
        /// are raised to Int32.MaxValue and all four timeouts equal m_Timeout. The proxy is not
        /// stored in the binding: it goes through the process-wide WebRequest.DefaultWebProxy,
        /// which this method sets or restores on every call.
        /// </summary>
        private PUBPKTRef.PUBPKTClient GenerujKlientaWEB()
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB");

            System.ServiceModel.EndpointAddress EA = new System.ServiceModel.EndpointAddress(m_AdresUslugi);
            System.ServiceModel.Channels.CustomBinding s_binding = new System.ServiceModel.Channels.CustomBinding();
            System.ServiceModel.Channels.HttpTransportBindingElement httpBindingElement = new System.ServiceModel.Channels.HttpTransportBindingElement(); // über diese Klasse kann man weitere Einstellungen vornehmen

            // MTOM sends binary content such as the manifest bytes as raw attachments instead of
            // base64 text. The raised reader quotas keep large arrays and strings from being
            // rejected while a message is read.
            System.ServiceModel.Channels.MtomMessageEncodingBindingElement m = new System.ServiceModel.Channels.MtomMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap12WSAddressingAugust2004, Encoding.UTF8);
            m.MaxBufferSize = Int32.MaxValue;
            m.MaxReadPoolSize = Int32.MaxValue;
            m.MaxWritePoolSize = Int32.MaxValue;
            m.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            m.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            m.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            m.ReaderQuotas.MaxDepth = Int32.MaxValue;
            m.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;

            // 2147483647 equals Int32.MaxValue, so responses up to that size are accepted.
            httpBindingElement.MaxReceivedMessageSize = 2147483647;
            httpBindingElement.MaxBufferPoolSize = 2147483647;
            httpBindingElement.MaxBufferSize = Int32.MaxValue;
            // Keep-alive is off, so connections are not held open between calls to the service.
            httpBindingElement.KeepAliveEnabled = false;

            // UseDefaultWebProxy makes this transport use WebRequest.DefaultWebProxy, which is why
            // the proxy is set globally below and not on the binding.
            httpBindingElement.UseDefaultWebProxy = true;

            s_binding.Elements.Add(m);
            s_binding.Elements.Add(httpBindingElement);

            TimeSpan ts = TimeSpan.FromMilliseconds(m_Timeout);
            s_binding.OpenTimeout = ts;
            s_binding.CloseTimeout = ts;
            s_binding.SendTimeout = ts;
            s_binding.ReceiveTimeout = ts;

            if (m_bUseProxy)
            {
                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB", "Użycie serwera proxy.");
                string hs = "";
                if (!(m_SerwerProxyHttp.StartsWith(HttpPrefix) | m_SerwerProxyHttp.StartsWith("https://")))
                    hs = HttpPrefix;
                WebProxy webProxy = new WebProxy(new Uri(String.Format("{0}{1}:{2}", hs, m_SerwerProxyHttp, Convert.ToString(m_sHttpProxyPort))),
                                                    false);

                // Named credentials are used when a proxy user is given. Otherwise the logged-on
                // user's default credentials are sent to the proxy.
                if (!String.IsNullOrEmpty(m_SerwerProxyHttpUzytkownik))
                {
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB", "Autoryzacja proxy włączona.");
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB", "Użytkownik", m_SerwerProxyHttpUzytkownik);
                    NetworkCredential nc = new NetworkCredential();
                    nc.UserName = m_SerwerProxyHttpUzytkownik;
                    nc.Password = m_SerwerProxyHttpHaslo;

                    webProxy.Credentials = nc;
                }
                else
                    webProxy.UseDefaultCredentials = true;


                // The original default proxy is saved only once, before the first override, so
                // later calls do not save their own earlier override as the original.
                if (!m_bOldSet)
                {
                    m_Old = WebRequest.DefaultWebProxy;
                    m_bOldSet = true;
                }

                WebRequest.DefaultWebProxy = webProxy;
            }
            else
            {
                // When the proxy is off, the saved value is put back. If no override ever
                // happened, m_Old is still null, and assigning it leaves the process with no
                // default proxy.
                m_bOldSet = false;
                WebRequest.DefaultWebProxy = m_Old;
            }

            PUBPKTRef.PUBPKTClient pub = new PUBPKTRef.PUBPKTClient(s_binding, EA);

            if (pub == null)
            {
                m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB", m_KomunikatBladu);
            }

            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "GenerujKlientaWEB");
            return pub;
        }

        /// <summary>
        /// Verifies the signature and then the certificate of a manifest file on disk. It returns 0
        /// when both pass; 1 for a missing module, a missing file or a failed signature; 3 for a
        /// failed certificate check; and -1 on any exception. Callers map these codes to their own
        /// StatusWeryfikacji values.
        /// </summary>
        int WalidacjaPlikuMetryki(string LokalizacjaPlikuMetryki, out string KomunikatBladu)
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);

            KomunikatBladu = "";

            try
            {
                if (m_Uzal == null)
                {
                    KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                    return 1;
                }
                if (!File.Exists(LokalizacjaPlikuMetryki))
                {
                    KomunikatBladu = "Nie znaleziono pliku metryki w podanej lokalizacji.";
                    return 1;
                }

                // Same sequence as in DajMetryke, but an expired certificate shows no message box
                // and the PUB_METRYKA element is not checked.
                SYVAFEN.UZAL.EDokument d = new SYVAFEN.UZAL.EDokument(LokalizacjaPlikuMetryki);
                SYVAFEN.UZAL.RaportWeryfikacjiPodpisu r = m_Uzal.UZAL_WeryfikujPodpis(d, m_Algorytmy[0].FormatWeryfikacja, new SYVAFEN.UZAL.PolitykaWalidacjiPodpisu());
                if (r.OgolnyWynikWeryfikacji.Poprawny)
                {
                    DateTime wazny_do = r.CertyfikatPodpisu.Wazny_Do;
                    bool poprawny_czas_weryfikacji = UstawKontekstCzasowyWeryfikacjiCertyfikatu(d, wazny_do);
                    SYVAFEN.UZAL.RaportWeryfikacjiCertyfikatu rwc = m_Uzal.UZAL_WeryfikujCertyfikat(r.CertyfikatPodpisu, new SYVAFEN.UZAL.PolitykaWalidacjiCertyfikatu(SYVAFEN.UZAL.TrybWeryfikacjiCertyfikatu.Pelna, false, false));
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Raport weryfikacji certyfikatu");
                    if (!rwc.WynikOperacji.Poprawny)
                    {
                        KomunikatBladu = rwc.WynikOperacji.Przyczyna;
                        return 3;
                    }
                    else
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetryke", "Operacja weryfikacji certyfikatu zakończona poprawnie");
                    if (!rwc.OgolnyWynikWalidacji.Poprawny)
                    {
                        KomunikatBladu = rwc.OgolnyWynikWalidacji.Przyczyna;
                        return 3;
                    }
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki");
                    return 0;
                }
                else
                {
                    KomunikatBladu = "Walidacja sygnatury pliku metryki zwróciła wynik negatywny.";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                KomunikatBladu = ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki", KomunikatBladu);
                if (ex.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki", "InnerException", ex.InnerException.Message);
                if (ex.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WalidacjaPlikuMetryki", "StackTrace", ex.StackTrace);
                return -1;
            }
        }

        //! Metoda weryfikuje komponenty na podstawie metryki.
        /*!
            \param Kompletna Określa czy weryfikować wszystkie elementy z metryki (tryb abstrakcyjny).
            \param LokalizacjaPlikow Lokalizacja folderu z komponentami.
            \param LokalizacjaPlikuMetryki Lokalizacja pliku metryki.
            \param StatusWeryfikacji Zwracany status weryfikacji.
                Znaczenie wartości na parametrze StatusWeryfikacji:
                0 - wszystkie pliki poprawne,
                1 - brak pliku metryki,
                2 - plik metryki nie jest poprawny bądź nie zawiera danych,
                3 - niepoprawny podpis na pliku metryki bądź niepoprawny format pliku metryki, 
                4 - brak pełnego zestawu plików,
                5 - komponent może być niezweryfikowany prawidłowo,
                6 - metoda prawidłowa (pełna) - używana wewnątrz implementacji podmodułu przy pobieranju i budowaniu paczki.
            \param KomunikatBledu Zwracany komunikat dotyczący wykonania operacji weryfikacji.
         */
        public Boolean WeryfikujAutentycznosc(Boolean Kompletna, string LokalizacjaPlikow, string LokalizacjaPlikuMetryki,
                                        out int StatusWeryfikacji, out string KomunikatBledu)
        {
            // Hashes every component listed in the manifest and compares it with the entry's
            // skrot. With Kompletna true, a missing file fails its entry. With false, a missing
            // file counts as matching and only files present are compared. Returns true whenever
            // the checks ran, with the outcome in StatusWeryfikacji, and false for a missing
            // module, a missing manifest or an exception.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "Kompletna", Kompletna ? "true" : "false");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "LokalizacjaPlikow", LokalizacjaPlikow);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);

            // 6 is only a starting value. Every path that returns true overwrites it, and only the
            // missing-module return keeps it.
            StatusWeryfikacji = 6;
            KomunikatBledu = "";

            List<string> l = new List<string>();

            if (m_Uzal == null)
            {
                KomunikatBledu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                return false;
            }

            try
            {
                if (!File.Exists(LokalizacjaPlikuMetryki))
                {
                    KomunikatBledu = "Nie znaleziono pliku metryki.";
                    StatusWeryfikacji = 1;
                    return false;
                }

                // The entries are read only after the signature and certificate checks pass, so
                // hashes from a manifest that failed them are never compared.
                int retValue = WalidacjaPlikuMetryki(LokalizacjaPlikuMetryki, out KomunikatBledu);
                if (retValue == 0)
                {
                    Boolean bEqual = true;

                    List<MetrykaElement> LMT = GenerujListe(LokalizacjaPlikuMetryki, LokalizacjaPlikow, null);
                    string last_nazwa = null;
                    foreach (MetrykaElement e in LMT)
                    {
                        string pnazwa = e.nazwa_pliku;
                        last_nazwa = pnazwa;
                        if (String.IsNullOrEmpty(pnazwa))
                            pnazwa = Path.GetFileName(e.adreswz_url);
                        // For packed entries the file on disk is the unpacked one, so '.zip' is
                        // removed from the name: 'lib.dll.zip' becomes 'lib.dll'.
                        if (e.spakowany == true && pnazwa.EndsWith(".zip"))
                            pnazwa = pnazwa.Replace(".zip", "");
                        if (string.IsNullOrEmpty(e.lokalizacja))
                            throw new Exception("Błędny format parametru LokalizacjaPlikow w metodzie WeryfikujAutentycznosc.");

                        string path = System.IO.Path.Combine(e.lokalizacja, pnazwa);
                        string skrot = null;
                        try
                        {
                            // Hashing errors are swallowed, which leaves skrot null, and a null
                            // skrot counts as a mismatch below.
                            if (Kompletna)
                                m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                            else
                            {
                                if (System.IO.File.Exists(path))
                                    m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                                else
                                    skrot = e.skrot;
                            }
                        }
                        catch { }

                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "sciezka", path);
                        // An entry fails when either hash is missing or the two differ. Its
                        // manifest file name is collected for the message, one name per line.
                        if (skrot == null || e.skrot == null || skrot != e.skrot)
                        {
                            bEqual = false;
                            l.Add(e.nazwa_pliku);
                        }
                    }
                    if (bEqual == true)
                        StatusWeryfikacji = 0;
                    else
                    {
                        if (last_nazwa != null)
                        {
                            KomunikatBledu = "Błąd walidacji komponentu(ów):";
                            foreach (string s in l)
                            {
                                KomunikatBledu += "\n";
                                KomunikatBledu += s;
                            }
                        }
                        StatusWeryfikacji = 5;
                    }
                }
                else
                {
                    // Validation code 3 (certificate) maps to status 3, and code 1 (module, file
                    // or signature) maps to 4. Anything else, which here means -1 from an
                    // exception, maps to 2.
                    if (retValue == 2 || retValue == 3)
                        StatusWeryfikacji = 3;
                    else if (retValue == 1)
                        StatusWeryfikacji = 4;
                    else
                        StatusWeryfikacji = 2;
                }
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc");
                return true;
            }
            catch (Exception ex)
            {
                KomunikatBledu = ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", KomunikatBledu);
                if (ex.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "InnerException", ex.InnerException.Message);
                if (ex.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznosc", "StackTrace", ex.StackTrace);
                StatusWeryfikacji = -1;
                return false;
            }
        }

        //! Metoda weryfikuje komponenty na podstawie metryki, konkretnie dla zawartości identyfikatorów metryki.
        /*!
            \param Kompletna Określa czy weryfikować wszystkie elementy z metryki (tryb abstrakcyjny).
            \param LokalizacjaPlikow Lokalizacja folderu z komponentami.
            \param LokalizacjaPlikuMetryki Lokalizacja pliku metryki.
            \param StatusWeryfikacji Zwracany status weryfikacji.
                Znaczenie wartości na parametrze StatusWeryfikacji:
                0 - wszystkie pliki poprawne,
                1 - brak pliku metryki,
                2 - plik metryki nie jest poprawny bądź nie zawiera danych,
                3 - niepoprawny podpis na pliku metryki bądź niepoprawny format pliku metryki, 
                4 - brak pełnego zestawu plików,
                5 - komponent może być niezweryfikowany prawidłowo,
                6 - metoda prawidłowa (pełna) - używana wewnątrz implementacji podmodułu przy pobieranju i budowaniu paczki.
            \param KomunikatBledu Zwracany komunikat dotyczący wykonania operacji weryfikacji.
        */
        public Boolean WeryfikujAutentycznoscIdent(Boolean Kompletna, string LokalizacjaPlikow, string LokalizacjaPlikuMetryki,
                                out int StatusWeryfikacji, out string KomunikatBledu)
        {
            // Same checks as WeryfikujAutentycznosc, except in non-complete mode. There, only
            // files named in m_ListaIdentyfikatorow, the list of the last download run, that exist
            // on disk are hashed, and every other entry counts as matching. DajWynik calls it this
            // way after a download, so RozpocznijPobieranie must have filled that list first.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "Kompletna", Kompletna ? "true" : "false");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "LokalizacjaPlikow", LokalizacjaPlikow);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);

            StatusWeryfikacji = 6;
            KomunikatBledu = "";

            List<string> l = new List<string>();

            if (m_Uzal == null)
            {
                KomunikatBledu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                return false;
            }

            try
            {
                if (!File.Exists(LokalizacjaPlikuMetryki))
                {
                    KomunikatBledu = "Nie znaleziono pliku metryki.";
                    StatusWeryfikacji = 1;
                    return false;
                }

                int retValue = WalidacjaPlikuMetryki(LokalizacjaPlikuMetryki, out KomunikatBledu);
                if (retValue == 0)
                {
                    Boolean bEqual = true;

                    List<MetrykaElement> LMT = GenerujListe(LokalizacjaPlikuMetryki, LokalizacjaPlikow, null);
                    string last_nazwa = null;
                    foreach (MetrykaElement e in LMT)
                    {
                        string pnazwa = e.nazwa_pliku;
                        last_nazwa = pnazwa;
                        if (String.IsNullOrEmpty(pnazwa))
                            pnazwa = Path.GetFileName(e.adreswz_url);
                        if (e.spakowany == true && pnazwa.EndsWith(".zip"))
                            pnazwa = pnazwa.Replace(".zip", "");
                        if (string.IsNullOrEmpty(e.lokalizacja))
                            throw new Exception("Błędny format parametru LokalizacjaPlikow w metodzie WeryfikujAutentycznosc.");

                        string path = System.IO.Path.Combine(e.lokalizacja, pnazwa);
                        string skrot = null;
                        try
                        {
                            if (Kompletna)
                            {
                                m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "sciezka", path);
                            }
                            else
                            {
                                // JestWIdent removes '.zip' and ignores case, which matches the
                                // form pnazwa has at this point.
                                bool jest_w_ident = JestWIdent(pnazwa);
                                if (jest_w_ident)
                                    eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "Plik na liście", pnazwa);
                                else
                                    eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "Plik pominięty", pnazwa);

                                // A listed file that is missing takes the manifest's own hash, so
                                // it counts as matching here.
                                if (System.IO.File.Exists(path) & jest_w_ident)
                                {
                                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "sciezka", path);
                                    m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                                }
                                else
                                    skrot = e.skrot;
                            }
                        }
                        catch { }

                        if (skrot == null || e.skrot == null || skrot != e.skrot)
                        {
                            bEqual = false;
                            l.Add(e.nazwa_pliku);
                        }
                    }
                    if (bEqual == true)
                        StatusWeryfikacji = 0;
                    else
                    {
                        if (last_nazwa != null)
                        {
                            KomunikatBledu = "Błąd walidacji komponentu(ów):";
                            foreach (string s in l)
                            {
                                KomunikatBledu += "\n";
                                KomunikatBledu += s;
                            }
                        }
                        StatusWeryfikacji = 5;
                    }
                }
                else
                {
                    if (retValue == 2 || retValue == 3)
                        StatusWeryfikacji = 3;
                    else if (retValue == 1)
                        StatusWeryfikacji = 4;
                    else
                        StatusWeryfikacji = 2;
                }
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent");
                return true;
            }
            catch (Exception ex)
            {
                KomunikatBledu = ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", KomunikatBledu);
                if (ex.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "InnerException", ex.InnerException.Message);
                if (ex.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscIdent", "StackTrace", ex.StackTrace);
                StatusWeryfikacji = -1;
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive lookup of a file name among the entries of the last download list.
        /// '.zip' is removed from each listed name first, so 'Lib.DLL.zip' matches 'lib.dll'.
        /// Before RozpocznijPobieranie has run, the list is null and the loop throws.
        /// </summary>
        private bool JestWIdent(string nazwa)
        {
            for (int i = 0; i < this.m_ListaIdentyfikatorow.Count; i++)
            {
                string nw = m_ListaIdentyfikatorow[i].nazwa_pliku;
                if (nw.EndsWith(".zip"))
                    nw = nw.Replace(".zip", "");
                if (nw.ToLower() == nazwa.ToLower())
                    return true;
            }
            return false;
        }

        //! Metoda weryfikuje komponenty z pominięciem plików innych niż DLL. Używany do kompatybilności ze wstecz.
        /*!
            \param Kompletna Określa czy weryfikować wszystkie elementy z metryki (tryb abstrakcyjny).
            \param LokalizacjaPlikow Lokalizacja folderu z komponentami.
            \param LokalizacjaPlikuMetryki Lokalizacja pliku metryki.
            \param StatusWeryfikacji Zwracany status weryfikacji.
                Znaczenie wartości na parametrze StatusWeryfikacji:
                0 - wszystkie pliki poprawne,
                1 - brak pliku metryki,
                2 - plik metryki nie jest poprawny bądź nie zawiera danych,
                3 - niepoprawny podpis na pliku metryki bądź niepoprawny format pliku metryki, 
                4 - brak pełnego zestawu plików,
                5 - komponent może być niezweryfikowany prawidłowo,
                6 - metoda prawidłowa (pełna) - używana wewnątrz implementacji podmodułu przy pobieranju i budowaniu paczki.
            \param KomunikatBledu Zwracany komunikat dotyczący wykonania operacji weryfikacji.
        */
        public Boolean WeryfikujAutentycznoscSPC(string LokalizacjaPlikow, string LokalizacjaPlikuMetryki,
                                                out int StatusWeryfikacji, ref List<string> PlikiDoPodmiany, ref List<string> PlikiTyp, out string KomunikatBledu)
        {
            // Hashes each manifest component under its stored name, without removing '.zip'.
            // Packed entries are compared with skrot_komponentu_po_spakowaniu and the others with
            // skrot. Missing files and mismatches are appended to PlikiDoPodmiany, with their
            // types appended to PlikiTyp, so the two lists stay index-aligned. DajMetrykeOffline
            // uses it to check the folder next to a picked manifest.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "LokalizacjaPlikow", LokalizacjaPlikow);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);

            StatusWeryfikacji = 6;
            KomunikatBledu = "";

            if (m_Uzal == null)
            {
                KomunikatBledu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                return false;
            }

            try
            {
                if (!File.Exists(LokalizacjaPlikuMetryki))
                {
                    KomunikatBledu = "Nie znaleziono pliku metryki.";
                    StatusWeryfikacji = 1;
                    return false;
                }

                int retValue = WalidacjaPlikuMetryki(LokalizacjaPlikuMetryki, out KomunikatBledu);
                if (retValue == 0)
                {
                    Boolean bEqual = true;

                    List<MetrykaElement> LMT = GenerujListe(LokalizacjaPlikuMetryki, LokalizacjaPlikow, null);
                    string last_nazwa = null;
                    foreach (MetrykaElement e in LMT)
                    {
                        string pnazwa = e.nazwa_pliku;
                        last_nazwa = pnazwa;
                        if (String.IsNullOrEmpty(pnazwa))
                            pnazwa = Path.GetFileName(e.adreswz_url);

                        if (string.IsNullOrEmpty(e.lokalizacja))
                            throw new Exception("Błędny format parametru LokalizacjaPlikow w metodzie WeryfikujAutentycznosc.");

                        string path = System.IO.Path.Combine(e.lokalizacja, pnazwa);
                        string skrot = null;
                        try
                        {
                            // A missing file leaves skrot null, so it always ends up in the
                            // replacement list. There is no mode that accepts a missing file.
                            if (System.IO.File.Exists(path))
                                m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                            else
                            {
                                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "Brak pliku do skrótu", path);
                            }

                        }
                        catch { }

                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "sciezka", path);

                        string skrot_met = e.skrot;
                        // Files are compared in their stored form, so a packed entry is checked
                        // against the hash of its archive.
                        if (e.spakowany == true)
                            skrot_met = e.skrot_po_spakowaniu;


                        if (skrot == null || skrot_met == null || skrot != skrot_met)
                        {
                            bEqual = false;
                            NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "Skrot pliku", skrot);
                            NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "Skrot z metryki", skrot_met);

                            // The lists are only appended to, never cleared, so the caller decides
                            // what they contain beforehand.
                            if (PlikiDoPodmiany != null)
                                PlikiDoPodmiany.Add(e.nazwa_pliku);
                            if (PlikiTyp != null)
                                PlikiTyp.Add(e.typ);
                        }
                    }
                    if (bEqual == true)
                        StatusWeryfikacji = 0;
                    else
                    {
                        if (last_nazwa != null)
                        {
                            KomunikatBledu = "Błąd walidacji komponentu(ów): ";
                            foreach (string s in PlikiDoPodmiany)
                            {
                                KomunikatBledu += "\n";
                                KomunikatBledu += s;
                            }
                        }
                        StatusWeryfikacji = 5;
                    }
                }
                else
                {
                    if (retValue == 2 || retValue == 3)
                        StatusWeryfikacji = 3;
                    else if (retValue == 1)
                        StatusWeryfikacji = 4;
                    else
                        StatusWeryfikacji = 2;
                }
                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "StatusWeryfikacji", Convert.ToString(StatusWeryfikacji));
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC");
                return true;
            }
            catch (Exception ex)
            {
                KomunikatBledu = ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", KomunikatBledu);
                if (ex.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "InnerException", ex.InnerException.Message);
                if (ex.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "WeryfikujAutentycznoscSPC", "StackTrace", ex.StackTrace);
                StatusWeryfikacji = -1;
                return false;
            }
        }
        //! Metoda zwraca obecną metrykę pobraną z pliku dla wskazanego oprogramowania.
        /*!
            \param NazwaProducenta Identyfikator producenta poszukiwanej komponentu.
            \param NazwaOprogramowania Identyfikator komponentu/instalatora/pakietu aktualizacji wymaganego przez komponent.
            \param WersjaOprogramowania Numer wersji identyfikowanego oprogramowania.            
            \param WersjaSystemu Wersja systemu Płatnik.
            \param LokalizacjaMetryki Lokalizacja obecnej metryki.
            \param LokalizacjaTymczasowaMetryki Lokalizacja tymczasowa pobranej metryki.
            \param out WielkoscMetryki Wielkość pliku metryki pobranej z serwera - w bajtach.
            \param out Metryka Bufor na metrykę komponentów.
            \param out KomunikatBladu Komunikat błędu.
            Znaczenie wartości na parametrze StatusMetryki:
            0 - obecna metryka jest aktualna/podana metryka jest identyczna z obecną,
            1 - otrzymano aktualną metrykę,
            2 - żądanie anulowane,
            3 - nie respektowano parametru ścieżki do metryki,
            4 - nieprawidłowa metryka (nie dla wersji Płatnika)
            -1 - wystąpił błąd
         */
        public int DajMetrykeOffline(
            string NazwaProducenta,
            string NazwaOprogramowania,
            string WersjaOprogramowania,
            string WersjaSystemu,
            string LokalizacjaMetryki,
            string LokalizacjaTymczasowaMetryki,
             out Int64 WielkoscMetryki,
             out byte[] Metryka,
             out string KomunikatBladu)
        {
            // Lets the user pick a manifest file with a dialog instead of calling the service.
            // Returns 0 when the pick equals the current manifest path or has the same hash, 1
            // when a different valid manifest was written to the temporary path, 2 on Cancel, 3
            // when files in the picked folder fail their hash check, 4 for a wrong file name, and
            // -1 for errors.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "NazwaProducenta", NazwaProducenta);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "NazwaOprogramowania", NazwaOprogramowania);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "WersjaOprogramowania", WersjaOprogramowania);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "WersjaSystemu", WersjaSystemu);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "LokalizacjaMetryki", LokalizacjaMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "LokalizacjaTymczasowaMetryki", LokalizacjaTymczasowaMetryki);


            KomunikatBladu = "";
            WielkoscMetryki = 0;
            Metryka = null;
            // Offline mode is set before any check, so even a cancelled or failed pick leaves the
            // next download reading from m_FolderOffline.
            m_OnLine = false;

            if (m_Uzal == null)
            {
                KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
                return -1;
            }

            try
            {
                string path = "";

                Boolean bFirst = false;

                // The modal dialog opens on the calling thread, and WinForms dialogs need that
                // thread to be a single-threaded apartment.
                System.Windows.Forms.OpenFileDialog openFD = new System.Windows.Forms.OpenFileDialog();
                openFD.Title = "Wskazanie pliku metryki komponentów.";
                openFD.Filter = "Metryka komponentów (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*||";
                openFD.FilterIndex = 0;
                openFD.DefaultExt = ".xml";
                openFD.FileName = "metryka_X.xml";
                if (openFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Choosing the very file already at LokalizacjaMetryki, ignoring case, returns
                    // 0 without reading it.
                    if (openFD.FileName.ToLower() != LokalizacjaMetryki.ToLower())
                    {
                        path = openFD.FileName;

                        // Only a file whose name ends with metryka_x.xml, in any case, is read.
                        // For example, D:\pkg\METRYKA_X.XML is accepted, and any other name
                        // returns 4.
                        if (path.ToLower().Trim().EndsWith("metryka_x.xml"))
                            Metryka = System.IO.File.ReadAllBytes(path);
                        else
                        {
                            KomunikatBladu = "Wskazany pakiet aktualizacji nie jest poprawny lub nie jest przeznaczony dla tej wersji programu Płatnik.";
                            NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                            return 4;
                        }

                        if (Metryka == null)
                        {
                            KomunikatBladu = "Wskazany plik metryki jest pusty.";
                            NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                            return -1;
                        }
                    }
                    else
                    {
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Ścieżka do pliku metryki i wskazanie użytkownika są identyczne.");
                        NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline");
                        return 0;
                    }
                }
                else
                {
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Wybrano opcję Anuluj w oknie wskazania metryki.");
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline");
                    return 2;
                }


                WielkoscMetryki = Metryka.GetLength(0);

                // From here the offline path mirrors DajMetryke: both manifests are hashed, then
                // the signature, the certificate and the PUB_METRYKA element are checked.
                string Skrot1 = null;
                try
                {
                    byte[] b = System.IO.File.ReadAllBytes(LokalizacjaMetryki);
                    m_Uzal.UZAL_DajSkrot(m_Skrot, b, out Skrot1);
                }
                catch (Exception) { }

                string Skrot2 = null;
                m_Uzal.UZAL_DajSkrot(m_Skrot, Metryka, out Skrot2);

                SYVAFEN.UZAL.EDokument d = new SYVAFEN.UZAL.EDokument(Metryka);
                SYVAFEN.UZAL.RaportWeryfikacjiPodpisu r = m_Uzal.UZAL_WeryfikujPodpis(d, m_Algorytmy[0].FormatWeryfikacja, new SYVAFEN.UZAL.PolitykaWalidacjiPodpisu());
                NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Weryfikacja zakończona");
                if (r.OgolnyWynikWeryfikacji.Poprawny)
                {
                    DateTime wazny_do = r.CertyfikatPodpisu.Wazny_Do;
                    bool poprawny_czas_weryfikacji = UstawKontekstCzasowyWeryfikacjiCertyfikatu(d, wazny_do);
                    SYVAFEN.UZAL.RaportWeryfikacjiCertyfikatu rwc = m_Uzal.UZAL_WeryfikujCertyfikat(r.CertyfikatPodpisu, new SYVAFEN.UZAL.PolitykaWalidacjiCertyfikatu(SYVAFEN.UZAL.TrybWeryfikacjiCertyfikatu.Pelna, false, false));
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Raport weryfikacji certyfikatu");
                    if (!rwc.WynikOperacji.Poprawny)
                    {
                        KomunikatBladu = rwc.WynikOperacji.Przyczyna;
                        return -1;

                    }
                    else
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Operacja weryfikacji certyfikatu zakończona poprawnie");
                    if (!rwc.OgolnyWynikWalidacji.Poprawny)
                    {
                        KomunikatBladu = rwc.OgolnyWynikWalidacji.Przyczyna;
                        return -1;
                    }
                    else
                    {
                        string Wiadomosc = "Certyfikat jest poza okresem ważności, co wynika z weryfikacji bieżacego zegara systemowego lub sygnatury czasowej. \n\nStatus certyfikatu na dzień złożenia podpisu: poprawny";
                        if (!poprawny_czas_weryfikacji)
                            System.Windows.Forms.MessageBox.Show(Wiadomosc, "Pakiet podpisany przez Certyfikat DRAMERO - który jest nieaktualny", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Wynik weryfikacji certyfikatu - poprawny");
                    }

                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Sygnatura podpisu poprawna.");

                    MemoryStream mst = new MemoryStream(Metryka);
                    System.Xml.XmlDocument myXml = new System.Xml.XmlDocument();
                    myXml.PreserveWhitespace = true;
                    myXml.XmlResolver = null;
                    myXml.Load(mst);

                    if (myXml.GetElementsByTagName("PUB_METRYKA").Count < 1)
                    {
                        KomunikatBladu = "Niepoprawny format metryki. Brak danych.";
                        return -1;
                    }
                    else
                    {
                        string FolderPaczki = System.IO.Path.GetDirectoryName(LokalizacjaMetryki);
                        // The component files are expected next to the picked manifest. That
                        // folder becomes m_FolderOffline and is also the place
                        // WeryfikujAutentycznoscSPC looks in.
                        string folder_plikow = System.IO.Path.GetDirectoryName(path);

                        List<string> lista_plikow = new List<string>();
                        List<string> lista_plikow_do_podmiany = new List<string>();
                        List<string> lista_typow_plikow = new List<string>();
                        List<string> lista_typow_do_podmiany = new List<string>();
                        this.m_FolderOffline = folder_plikow;
                        int status_weryfikacji = -1;
                        // This call checks the signature of the picked manifest once more, through
                        // WalidacjaPlikuMetryki, and then hashes every listed file in the folder.
                        if (!WeryfikujAutentycznoscSPC(folder_plikow, path, out status_weryfikacji, ref lista_plikow, ref lista_typow_plikow, out KomunikatBladu))
                        {
                            NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                            return -1;
                        }

                        //sprawdzenie spójności danych:
                        if (status_weryfikacji == 5)
                        {
                            // Status 5 means at least one component file is missing or has a
                            // different hash. The caller gets 3, with the failing names in
                            // KomunikatBladu.
                            NUpdater_COM.eLog.kLog.WriteWarn(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                            return 3;
                        }

                        Boolean bWszystko_w_porzadku = true;
                        foreach (string s in lista_plikow)
                        {
                            string path_plik = System.IO.Path.Combine(folder_plikow, s);
                            if (!System.IO.File.Exists(path_plik))
                            {
                                bWszystko_w_porzadku = false;
                                break;
                            }
                        }
                        if (!bWszystko_w_porzadku)
                        {
                            KomunikatBladu = "We wskazanej lokalizacji brakuje elementów zawartych w metryce.";
                            if (lista_plikow.Count > 0)
                            {
                                KomunikatBladu += "\nLista brakujących elementów (plików): ";
                                foreach (string s in lista_plikow)
                                {
                                    KomunikatBladu += "\n" + s;
                                }
                            }
                            NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                            return 3;
                        }
                        // Any other non-zero status, such as a failed signature or certificate
                        // check, ends in -1.
                        if (status_weryfikacji != 0)
                            return -1;
                        // The picked manifest has the same hash as the current one, so there is
                        // nothing new: 0 is returned and the temporary file is left as it is.
                        if (Skrot1 != null && Skrot1 == Skrot2 && !bFirst)
                        {
                            NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "Skróty metryk są identyczne. Zwrócono status 0.");
                            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline");
                            return 0;
                        }


                        // Same backup-then-write step as in DajMetryke: an existing temporary
                        // manifest is moved to a timestamped name, and the new bytes are written
                        // in its place.
                        if (Skrot1 == null || Skrot1 != Skrot2)
                        {
                            string rootPath = System.IO.Path.GetDirectoryName(LokalizacjaTymczasowaMetryki);
                            string fileName = System.IO.Path.GetFileNameWithoutExtension(LokalizacjaTymczasowaMetryki);
                            string extension = System.IO.Path.GetExtension(LokalizacjaTymczasowaMetryki);
                            string fnOrg = null;

                            int ix = 0;
                            do
                            {
                                fnOrg = System.IO.Path.Combine(rootPath, fileName) + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + "_" + Convert.ToString(ix) + extension;
                                ix++;
                            } while (System.IO.File.Exists(fnOrg));

                            if (System.IO.File.Exists(LokalizacjaTymczasowaMetryki) && !System.IO.File.Exists(fnOrg))
                                System.IO.File.Move(LokalizacjaTymczasowaMetryki, fnOrg);
                            System.IO.File.WriteAllBytes(LokalizacjaTymczasowaMetryki, Metryka);
                        }
                    }
                    NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline");
                    return 1;
                }
                else
                {
                    // KomunikatBladu is still empty on this path, so the generic text is used.
                    if (String.IsNullOrEmpty(KomunikatBladu))
                        KomunikatBladu = "Niepoprawny format podpisu pod metryką.";
                    NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                    return -1;
                }
            }
            catch (Exception e)
            {
                KomunikatBladu = e.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", KomunikatBladu);
                if (e.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "InnerException", e.InnerException.Message);
                if (e.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajMetrykeOffline", "StackTrace", e.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Returns false only for XAdES formats, and only when the certificate's valid-to date is
        /// before now. In that case the verification date on m_Uzal is set to the signing time read
        /// from the signature. Other formats and unexpired certificates reset it to the current moment
        /// (DateTime.MinValue) and return true.
        /// </summary>
        private Boolean UstawKontekstCzasowyWeryfikacjiCertyfikatu(SYVAFEN.UZAL.EDokument dok, DateTime dWazanyDoCertyfikat)
        {
            // ustawianie daty weryfikacji na baę z podpisu
            Boolean poprawny_czas_weryfikacji = true;
            // Reset first, so a date set for an earlier document never carries over to this check.
            this.m_Uzal.DataWeryfikacjiCertyfikatu = DateTime.MinValue;

            NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "UstawKontekstCzasowyWeryfikacjiCertyfikatu", "początek");

            // dla formatu strukturalnego CAdES jeszcz nie oprogramowano odczytywania czasu. Dla wolumenu skrótów będzie OK
            if (m_Algorytmy[0].FormatWeryfikacja == SYVAFEN.UZAL.FormatPodpisu.XADES_BES ||
                m_Algorytmy[0].FormatWeryfikacja == SYVAFEN.UZAL.FormatPodpisu.XADES_XL ||
                m_Algorytmy[0].FormatWeryfikacja == SYVAFEN.UZAL.FormatPodpisu.XADES_T)
            {
                // The signing time is read from the XAdES signature. The document is loaded in the
                // same form it was given to the module (file path, stream, byte buffer or XML
                // document), and Verify runs before the signed properties are read.
                BriroZa.XMLDSigBase _XMLDSig = new BriroZa.XMLDSigBase();
                if (dok.TrybWymianyDanych == SYVAFEN.UZAL.TrybObslugi.PlikXML)
                    _XMLDSig.Load(dok.SciezkaDoPliku);
                else if (dok.TrybWymianyDanych == SYVAFEN.UZAL.TrybObslugi.StrumienDanych)
                    _XMLDSig.Load(dok.StrumienDanych, dok.SciezkaDoPliku);
                else if (dok.TrybWymianyDanych == SYVAFEN.UZAL.TrybObslugi.WektorDanychBinarnych)
                    _XMLDSig.Load(dok.BuforDanych, dok.SciezkaDoPliku);
                else if (dok.TrybWymianyDanych == SYVAFEN.UZAL.TrybObslugi.DokumentXML)
                    _XMLDSig.Load(dok.DokumentXML);

                _XMLDSig.Verify();
                // DateTime.Parse uses the current culture. A value it cannot parse throws, and the
                // exception reaches the catch block of the calling method.
                DateTime czasPodpisu = DateTime.Parse(_XMLDSig.xDSSignature.ReferencedObject.QProp.sigProp.sigProp.sigTime.SigDate);

                // The expiry date is compared with the current local time. A certificate valid
                // only up to yesterday is treated as expired here, even if the signature was made
                // while it was still valid.
                if (dWazanyDoCertyfikat < DateTime.Now)
                {
                    poprawny_czas_weryfikacji = false;
                    this.m_Uzal.DataWeryfikacjiCertyfikatu = czasPodpisu;
                    NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "UstawKontekstCzasowyWeryfikacjiCertyfikatu", "Kontekst czasowy weryfikacji certyfiaktu :" + czasPodpisu.ToShortDateString());
                }
            }

            NUpdater_COM.eLog.kLog.WriteInfo(eLog.kLog.kTyp.LOCAL, "UstawKontekstCzasowyWeryfikacjiCertyfikatu", "koniec");

            return poprawny_czas_weryfikacji;
        }

        //generuje listę z metryki
        //LokalizacajaTymczasowa -może być zerowy, w takim przypadku nie sprawdza inicjalizacji
        List<MetrykaElement> GenerujListe(string LokalizacjaPlikuMetryki, string LokalizacjaPlikowInstalacyjnych, string LokalizacajaTymczasowa)
        {
            // Parses each <komponent> element of the manifest into a MetrykaElement and assigns it
            // a local folder. Seven child elements are required, and a missing one throws with
            // that element's name. skrot_komponentu_po_spakowaniu is optional, and unknown child
            // elements are ignored. No signature check happens in this method.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "GenerujListe");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "GenerujListe", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "GenerujListe", "LokalizacjaPlikowInstalacyjnych", LokalizacjaPlikowInstalacyjnych);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "GenerujListe", "LokalizacajaTymczasowa", LokalizacajaTymczasowa);

            List<MetrykaElement> m_ListaMet = new List<MetrykaElement>();

            System.Xml.XmlDocument myXml = new System.Xml.XmlDocument();

            myXml.PreserveWhitespace = true;
            myXml.XmlResolver = null;

            string xml = LokalizacjaPlikuMetryki;

            myXml.Load(xml);

            foreach (System.Xml.XmlNode n in myXml.GetElementsByTagName("komponent"))
            {
                MetrykaElement l_Element = new MetrykaElement();
                l_Element.spakowany = false;
                foreach (System.Xml.XmlNode k in n.ChildNodes)
                {
                    if (k.Name == "nazwa_komponentu")
                    {
                        l_Element.nazwa_komponentu = k.InnerText;
                        continue;
                    }
                    if (k.Name == "adres_url_komponentu")
                    {
                        l_Element.adreswz_url = k.InnerText;
                        continue;
                    }
                    if (k.Name == "rozmiar_komponentu")
                    {
                        l_Element.rozmiar = k.InnerText;
                        continue;
                    }
                    if (k.Name == "skrot_komponentu")
                    {
                        l_Element.skrot = k.InnerText;
                        continue;
                    }
                    if (k.Name == "nazwa_pliku")
                    {
                        l_Element.nazwa_pliku = k.InnerText;
                        continue;
                    }
                    if (k.Name == "typ_komponentu")
                    {
                        l_Element.typ = k.InnerText;
                        continue;
                    }
                    if (k.Name == "spakowany")
                    {
                        // The mere presence of <spakowany> marks the entry as packed, whatever its
                        // text.
                        l_Element.spakowany = true;
                        continue;
                    }
                    if (k.Name == "skrot_komponentu_po_spakowaniu")
                    {
                        l_Element.skrot_po_spakowaniu = k.InnerText;
                        continue;
                    }
                    if (k.Name == "aplikacja")
                    {
                        l_Element.aplikacja = k.InnerText;
                        continue;
                    }
                }
                if (string.IsNullOrEmpty(l_Element.nazwa_komponentu))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <nazwa_komponentu>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.adreswz_url))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <adreswz_url>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.rozmiar))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <rozmiar_komponentu>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.skrot))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <skrot_komponentu>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.nazwa_pliku))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <nazwa_pliku>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.typ))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <typ_komponentu>. Lokalizacja: " + n.Name + ".");
                if (string.IsNullOrEmpty(l_Element.aplikacja))
                    throw new Exception("Błąd w strukturze metryki. Brak elementu <aplikacja>. Lokalizacja: " + n.Name + ".");

                string l_LPD = null;
                // The install location may be given per application: 'APP1|C:\a|APP2|C:\b' picks
                // the path that follows the name equal to the entry's aplikacja, ignoring case. An
                // odd number of parts, or no matching name, leaves l_LPD empty and throws.
                if (LokalizacjaPlikowInstalacyjnych.Contains("|"))
                {
                    string[] k1 = LokalizacjaPlikowInstalacyjnych.Split('|');
                    int iC = k1.GetLength(0);
                    if (iC % 2 == 0)
                    {
                        for (int i = 0; i < iC; i += 2)
                            if (k1[i].ToUpper() == l_Element.aplikacja.ToUpper() && i + 1 < iC)
                            {
                                l_LPD = k1[i + 1];
                                break;
                            }
                    }

                    if (String.IsNullOrEmpty(l_LPD))
                        throw new Exception("Błędna wartość parametru LokalizacjaPlikowInstalacyjnych : " + LokalizacjaPlikowInstalacyjnych + ". Nie znaleziono ścieżki dla aplikacji wskazanej w metryce.");
                }
                else
                {
                    l_LPD = LokalizacjaPlikowInstalacyjnych;
                    if (String.IsNullOrEmpty(l_LPD))
                        throw new Exception("Pusta wartość parametru LokalizacjaPlikowInstalacyjnych : " + LokalizacjaPlikowInstalacyjnych + ".");
                }


                // The chosen path may also be split by type: 'dll;C:\a\bin;xml;C:\a\cfg' picks the
                // path after the entry's typ, compared case-sensitively. With no match, or an odd
                // count, lokalizacja stays null, and later callers reject that. A plain path gets
                // a trailing backslash.
                if (l_LPD.Contains(";"))
                {
                    string[] LPD = l_LPD.Split(';');
                    int iCzLen = LPD.GetLength(0);
                    if (iCzLen % 2 == 0)
                    {
                        for (int i = 0; i < iCzLen; i += 2)
                        {
                            if (LPD[i] == l_Element.typ)
                                if (i + 1 < iCzLen)
                                {
                                    l_Element.lokalizacja = LPD[i + 1];
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    l_Element.lokalizacja = l_LPD;
                    if (!l_Element.lokalizacja.EndsWith("\\"))
                        l_Element.lokalizacja += "\\";
                }

                // The temporary location is copied to every entry. The worker uses only its
                // directory part, so 'C:\tmp\' resolves to C:\tmp but 'C:\tmp' resolves to C:\.
                l_Element.lokalizacja_tmp = LokalizacajaTymczasowa;
                m_ListaMet.Add(l_Element);
            }
            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "GenerujListe");
            return m_ListaMet;

        }

        //! Metoda dokonuje inicjalizacji podmodułu i uruchamia w tle proces pobierania plików
        /*!
            \param LokalizacjaTymczasowa Lokalizacja tymczasowa plików.
            \param LokalizacjaPlikowInstalacyjnych Lokalizacja ostateczna pobranych plików.
            \param LokalizacjaPlikuMetryki Lokalizacja obecnej metryki.
            \param out KomunikatBladu Komunikat błędu.
         */
        public Boolean RozpocznijPobieranie(string LokalizacjaTymczasowa, string LokalizacjaPlikowInstalacyjnych,
                                        string LokalizacjaPlikuMetryki, string WersjaMetryki, out string KomunikatBladu)
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "LokalizacjaTymczasowa", LokalizacjaTymczasowa);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "LokalizacjaPlikowInstalacyjnych", LokalizacjaPlikowInstalacyjnych);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "WersjaMetryki", WersjaMetryki);

            KomunikatBladu = "";

            try
            {
                // -1 marks the run as not finished until the worker or the empty-list branch sets
                // a final value.
                m_StatusPobraniaPlikow = -1;
                m_Lokalizacja = LokalizacjaTymczasowa;
                m_LokalizacjaPlikuMetryki = LokalizacjaPlikuMetryki;
                m_WersjaMetryki = WersjaMetryki;

                m_ListaStatusowPobraniaPlikow = null;
                m_ListaPlikow = null;
                m_NazwaKomponentu = null;
                m_PostepProcKomponentu = 0;
                m_PostepProcWszystkich = 0;
                m_PostepRozmiary = 0;
                m_Rozmiary = 0;
                m_ThError = "";
                m_bThError = false;

                // GenerujListeIdent reads m_ListaMetryki and m_Uzal, so this order is required. An
                // exception from either step, such as a bad manifest or a file that cannot be
                // hashed, goes into KomunikatBladu, and no worker is started.
                m_ListaMetryki = GenerujListe(LokalizacjaPlikuMetryki, LokalizacjaPlikowInstalacyjnych, LokalizacjaTymczasowa);
                m_ListaIdentyfikatorow = GenerujListeIdent();

                int l = m_ListaIdentyfikatorow.Count;
                // The result arrays match the to-fetch list one to one and start as 'not done'.
                // With nothing to fetch they stay null.
                if (l > 0)
                {
                    m_ListaStatusowPobraniaPlikow = new int[l];
                    m_ListaPlikow = new string[l];
                    for (int i = 0; i < l; i++)
                    {
                        m_ListaStatusowPobraniaPlikow[i] = -1;
                        m_ListaPlikow[i] = null;
                    }
                }

                m_bPobieranie = false;
                if (l > 0)
                {
                    // A new worker is created for each run. The completion handler only sets
                    // m_bComplete, and the results come from the fields the worker writes.
                    m_Downer = new BackgroundWorker();
                    m_Downer.DoWork += new DoWorkEventHandler(m_Downer_DoWork);
                    m_Downer.WorkerSupportsCancellation = true;
                    m_Downer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_Downer_RunWorkerCompleted);
                    m_bPobieranie = true;
                    m_bComplete = false;
                    m_bAbort = false;
                    m_Downer.RunWorkerAsync();
                }
                else
                {
                    // Nothing differs from the manifest, so success and 100 percent are reported
                    // at once, without starting a thread.
                    m_StatusPobraniaPlikow = 0;
                    //informacja o 100% pobranie nie wymaga tutaj ponownej weryfikacji ...
                    m_PostepProcKomponentu = 100;
                    m_PostepProcWszystkich = 100;
                    m_bComplete = true;
                }


                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie");
                return true;
            }
            catch (Exception e)
            {
                KomunikatBladu = e.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", KomunikatBladu);
                if (e.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "InnerException", e.InnerException.Message);
                if (e.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "RozpocznijPobieranie", "StackTrace", e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Keeps the manifest entries whose target file is missing or whose hash differs from
        /// skrot, and adds their manifest sizes into m_Rozmiary. Two entries of 1000 and 5000 bytes
        /// give 6000. A packed entry is checked under its name without '.zip'. A missing location,
        /// or a size that is not a number, throws.
        /// </summary>
        List<MetrykaElement> GenerujListeIdent()
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "GenerujListeIdent");

            List<MetrykaElement> m_LI = new List<MetrykaElement>();
            m_Rozmiary = 0;

            foreach (MetrykaElement e in m_ListaMetryki)
            {
                string pnazwa = e.nazwa_pliku;
                if (String.IsNullOrEmpty(pnazwa))
                    pnazwa = Path.GetFileName(e.adreswz_url);
                if (e.spakowany == true && pnazwa.EndsWith(".zip"))
                    pnazwa = pnazwa.Replace(".zip", "");

                if (e.lokalizacja == null || e.lokalizacja.Length == 0)
                    throw new Exception(String.Format("Brak wskazania lokalizacji komponentów typu {0}.", e.typ));

                string path = System.IO.Path.Combine(e.lokalizacja, pnazwa);
                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "GenerujListeIdent", "sprawdzanie pliku", path);
                if (File.Exists(path))
                {
                    string skrot = null;
                    m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);

                    // Only differing or missing files are counted in m_Rozmiary, so the overall
                    // percentage measures the bytes of this run and not of the whole manifest.
                    if (skrot != e.skrot)
                    {
                        m_LI.Add(e);
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "GenerujListeIdent", "[+] skróty różne", path);
                        try
                        {
                            Int64 tmp = System.Convert.ToInt64(e.rozmiar);
                            m_Rozmiary += tmp;
                        }
                        catch { throw new Exception("Błąd konwersji pola rozmiar dla elementu metryki."); }
                    }
                }
                else
                {
                    m_LI.Add(e);
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "GenerujListeIdent", "[+] brak pliku", path);
                    try
                    {
                        Int64 tmp = System.Convert.ToInt64(e.rozmiar);
                        m_Rozmiary += tmp;
                    }
                    catch { throw new Exception("Błąd konwersji pola rozmiar dla elementu metryki."); }
                }
            }
            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "GenerujListeIdent");

            return m_LI;
        }

        /// <summary>
        /// BackgroundWorker raises this after DoWork returns, on the synchronization context of the
        /// thread that called RunWorkerAsync when there is one.
        /// </summary>
        void m_Downer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_bComplete = true;
        }

        /// <summary>
        /// Processes the to-fetch list in order on a pool thread. For each entry it builds the
        /// source: a URL on the service host, or a file in m_FolderOffline. It reuses a temporary
        /// file that already has the right hash, otherwise streams rozmiar bytes into the temporary
        /// folder. Packed .zip entries are then extracted and the archive deleted. Any exception
        /// stops the whole run and is reported through m_ThError.
        /// </summary>
        void m_Downer_DoWork(object sender, DoWorkEventArgs e)
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]");
            try
            {
                m_bAbort = false;
                for (int i = 0; i < m_ListaIdentyfikatorow.Count; i++)
                {
                    // An abort is only noticed between files. The current transfer runs to its
                    // end.
                    if (m_bAbort)
                        break;
                    m_ListaStatusowPobraniaPlikow[i] = -1;
                    MetrykaElement m = m_ListaIdentyfikatorow[i];
                    Int64 llRozmiar = 0;
                    try
                    {
                        // The size from the manifest decides how many bytes are read from the
                        // source.
                        llRozmiar = System.Convert.ToInt64(m.rozmiar);
                    }
                    catch { throw new Exception("Błąd konwersji pola rozmiar dla elementu metryki."); }

                    string Adres = "";
                    if (m_OnLine)
                    {
                        Uri Uri1 = new Uri(m_AdresUslugi);

                        Adres = HttpPrefix + Uri1.Host;
                        if (!Adres.EndsWith("/"))
                            Adres += "/";
                        Adres += m.adreswz_url;
                        if (Uri1.Port > 0)
                        {
                            Adres = HttpPrefix + Uri1.Host + ":" + Convert.ToString(Uri1.Port);
                            if (!Adres.EndsWith("/") && !m.adreswz_url.StartsWith("/"))
                                Adres += "/";
                            Adres += m.adreswz_url;
                        }
                        m_OstURL = Adres;
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "m_OstURL", m_OstURL);
                    }

                    // walidacja parametru LokalizacjaPlikowInstalacyjnych
                    if (string.IsNullOrEmpty(m.lokalizacja))
                        throw new Exception("Błędny format parametru LokalizacjaPlikowInstalacyjnych w metodzie RozpocznijPobieranie (wątek).");

                    string pnazwa = m.nazwa_pliku;
                    if (String.IsNullOrEmpty(pnazwa))
                        pnazwa = Path.GetFileName(m.adreswz_url);

                    // The download target is the temporary folder taken from lokalizacja_tmp, not
                    // the entry's install location. lokalizacja is only checked to be non-empty.
                    string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(m.lokalizacja_tmp), pnazwa);
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "plik", path);
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "rozmiar (z metryki)", m.rozmiar);
                    if (m.spakowany)
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "skrot spakowany (z metryki)", m.skrot_po_spakowaniu);
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "skrot (z metryki)", m.skrot);

                    m_NazwaKomponentu = pnazwa;
                    // A file already in the temporary folder is reused when its hash equals skrot:
                    // its size counts as progress and status 1 is recorded. Otherwise it is
                    // deleted and fetched again. Any error in this step, a failed delete included,
                    // is rethrown as a locked-file error.
                    if (System.IO.File.Exists(path))
                    {
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "plik istniał", path);
                        try
                        {
                            string skrot = null;
                            if (m_Uzal == null)
                                throw new Exception("Nie zainicjowano komponentu UZAL.");
                            m_Uzal.UZAL_DajSkrot(m_Skrot, path, out skrot);
                            eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "skrot (wyliczony)", skrot);
                            if (skrot != m.skrot)
                            {
                                eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "plik do usunięcia", path);
                                System.IO.File.Delete(path);
                                eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "plik usunięto", path);
                            }
                            else
                            {
                                eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "plik pominięty w pobieraniu", path);
                                m_PostepRozmiary += llRozmiar;
                                m_PostepProcKomponentu = 100;
                                // Reused bytes move the overall percentage as if they had been
                                // downloaded. For example, 4000 reused bytes of a 16000-byte total
                                // give 25.
                                m_PostepProcWszystkich = System.Convert.ToInt32((m_PostepRozmiary * 100) / m_Rozmiary);
                                m_NazwaKomponentu = path;
                                m_ListaPlikow[i] = m.aplikacja + "|" + m.typ + ";" + path;
                                m_ListaStatusowPobraniaPlikow[i] = 1;
                                continue;

                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Próba nadpisania pliku " + path + " nie powiodła się. Plik jest zablokowany.", ex);
                        }
                    }
                    m_bComplete = false;
                    WebRequest wr = null;
                    BinaryReader br = null;
                    // Online, each file gets a new WebRequest with the same timeout and the user's
                    // default credentials. When a proxy is configured it is set on each request
                    // here, instead of through the global default used by the service client.
                    if (m_OnLine)
                    {
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "żądanie", Adres);
                        wr = System.Net.WebRequest.Create(Adres);
                        wr.Timeout = m_Timeout;
                        wr.UseDefaultCredentials = true;

                        if (m_bUseProxy)
                        {
                            string hs = "";
                            if (!m_SerwerProxyHttp.StartsWith(HttpPrefix))
                                hs = HttpPrefix;
                            WebProxy webProxy = new WebProxy(string.Format("{0}{1}:{2}", hs, m_SerwerProxyHttp, m_sHttpProxyPort));
                            webProxy.UseDefaultCredentials = false;

                            if (!String.IsNullOrEmpty(m_SerwerProxyHttpUzytkownik))
                                webProxy.Credentials = new NetworkCredential(m_SerwerProxyHttpUzytkownik, m_SerwerProxyHttpHaslo);
                            else
                                webProxy.UseDefaultCredentials = true;
                            wr.Proxy = webProxy;
                        }

                        br = new BinaryReader(wr.GetResponse().GetResponseStream());
                    }
                    else
                    {
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "Tryb offline", "włączony");
                        // Offline, the file is read by nazwa_pliku from the folder of the picked
                        // manifest. A missing file stops the whole run.
                        string path_off = System.IO.Path.Combine(m_FolderOffline, m.nazwa_pliku);
                        if (File.Exists(path_off))
                        {
                            br = new BinaryReader(File.OpenRead(path_off));
                        }
                        else
                        {
                            throw new Exception("Nie znaleziono pliku: " + path_off + ".");
                        }
                    }
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "Otwarcie pliku", "Start");
                    // File.Create truncates any file already at the target path.
                    BinaryWriter bw = new BinaryWriter(File.Create(path));
                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "Otwarcie pliku", "Ok");

                    // Each read takes at most MaxBuff bytes and never goes past rozmiar, so extra
                    // bytes from the source are left unread. A source shorter than rozmiar ends
                    // the loop early with a warning, and the short file is kept.
                    Int64 Nwz = MaxBuff;
                    Int64 Pobrano = 0;
                    byte[] buff = new byte[Nwz];
                    try
                    {
                        while (Pobrano < llRozmiar)
                        {
                            if (llRozmiar - Pobrano < Nwz)
                                Nwz = llRozmiar - Pobrano;
                            int readed = br.Read(buff, 0, (int)Nwz);
                            if (readed == 0)
                            {
                                NUpdater_COM.eLog.kLog.WriteWarn(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "Koniec strumienia (rozmiar w metryce nie zgadza się z ilością danych do odbioru).");
                                NUpdater_COM.eLog.kLog.WriteWarn(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", string.Format("Odczytano {0} z oczekiwanych {1}", Pobrano, llRozmiar));
                                break;
                            }
                            Pobrano += readed;
                            m_PostepRozmiary += readed;
                            // The file percentage uses this file's size and the overall percentage
                            // uses all bytes so far. For example, 8000 of 20000 gives 40, and 8000
                            // of a 40000 total gives 20.
                            m_PostepProcKomponentu = System.Convert.ToInt32((Pobrano * 100) / llRozmiar);
                            m_PostepProcWszystkich = System.Convert.ToInt32((m_PostepRozmiary * 100) / m_Rozmiary);
                            bw.Write(buff, 0, readed);
                        }
                    }
                    finally
                    {
                        // Both streams are closed even when a read or write fails, so the target
                        // file is not left open when the exception leaves the worker.
                        br.Close();
                        bw.Close();
                    }

                    eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "Zamknięcie pliku", "Ok");

                    // An archive is extracted only when the manifest marks the entry as packed and
                    // the name ends in .zip. path is reassigned for each extracted entry, so the
                    // result list records the last extracted file, not the archive.
                    if (m.spakowany && path.EndsWith(".zip") && File.Exists(path))
                    {
                        string to_usun = path;
                        ZipFile zf = null;
                        try
                        {
                            // The target folder is the directory of the downloaded archive, with a
                            // trailing separator added so the prefix test below cannot match a
                            // sibling folder such as 'tmp2' for 'tmp'.
                            string folderDocelowy = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(path));
                            if (!folderDocelowy.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                                folderDocelowy += System.IO.Path.DirectorySeparatorChar;
                            zf = new ZipFile(path);
                            foreach (ZipEntry zipEntry in zf)
                            {
                                if (!zipEntry.IsFile)
                                    continue;

                                String entryFileName = zipEntry.Name;

                                byte[] buffer = new byte[4096];
                                Stream zipStream = zf.GetInputStream(zipEntry);

                                path = System.IO.Path.Combine(folderDocelowy, entryFileName);
                                string pelnaSciezka = System.IO.Path.GetFullPath(path);
                                // Each entry's full path must lie under the target folder. A name
                                // such as '..\x.dll' resolves outside it and stops the extraction
                                // with an exception.
                                if (!pelnaSciezka.StartsWith(folderDocelowy, StringComparison.OrdinalIgnoreCase))
                                    throw new Exception("Element archiwum " + entryFileName + " wskazuje lokalizację poza folderem docelowym.");

                                // Create the file on disk
                                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                                // Subfolders from the archive are created as needed, and files
                                // already present are overwritten.
                                using (FileStream streamWriter = File.Create(path))
                                {
                                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                                    streamWriter.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Błąd w czasie rozpakowywania archiwum ZIP.", ex);
                        }
                        finally
                        {
                            if (zf != null)
                            {
                                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                                zf.Close(); // Ensure we release resources
                            }
                            // The archive is deleted whether or not extraction succeeded. A failed
                            // delete is ignored.
                            if (to_usun.Length > 0 && File.Exists(to_usun))
                            {
                                try
                                {
                                    File.Delete(to_usun);
                                }
                                catch { }
                            }
                        }
                    }

                    // The result entry has the form aplikacja|typ;path, for example
                    // 'APP|dll;C:\tmp\lib.dll', with status 0 meaning fetched in this run.
                    m_ListaPlikow[i] = m.aplikacja + "|" + m.typ + ";" + path;
                    m_ListaStatusowPobraniaPlikow[i] = 0;

                }
                // Normal end: the status is 0, or 1 when the loop stopped because m_bAbort was
                // set.
                this.m_bPobieranie = false;
                this.m_bComplete = true;
                if (!this.m_bAbort)
                    this.m_StatusPobraniaPlikow = 0;
                else
                    this.m_StatusPobraniaPlikow = 1;
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]");
            }
            catch (Exception e2)
            {
                // Any failure ends the whole run with status -1 and the error flag set. The
                // message names the last URL when one is known, and entries not yet reached keep
                // status -1.
                m_bPobieranie = false;
                m_bComplete = true;
                m_bThError = true;
                m_StatusPobraniaPlikow = -1;
                if (e2.Message.Length > 0)
                {
                    if (m_OstURL.Length > 0)
                    {
                        m_ThError = "Błąd pobierania pliku z zasobu: " + m_OstURL + ". Wyjątek: " + e2.Message;
                    }
                    else
                    {
                        m_ThError = "Błąd pobierania pliku. Wyjątek: " + e2.Message;
                    }
                }
                else
                {
                    m_ThError = "Błąd w trakcie pobierania plików.";
                }
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", m_ThError);
                if (e2.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "InnerException", e2.InnerException.Message);
                if (e2.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.BACK, "[Wątek przetwarzania]", "StackTrace", e2.StackTrace);
            }
        }

        //! Metoda przerywa pobieranie plików i czyści stan operacji pobierania.
        public void PrzerwijPobieranie()
        {
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "PrzerwijPobieranie");
            // Sets the flag the worker checks between files, waits one second, then requests
            // cancellation. The worker never reads CancellationPending, so the flag is what stops
            // it. m_Downer exists only after RozpocznijPobieranie has started a worker.
            m_bAbort = true;
            System.Threading.Thread.Sleep(1000);
            m_Downer.CancelAsync();
            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "PrzerwijPobieranie");
        }

        //! Metoda każdorazowo informuje o tym czy wątek pobierający wciąż pracuje.
        /*!
            \param out KomunikatBledu Zwracany komunikat operacji pobierania.
            \return Wciąż trwa pobieranie - true. Pobieranie zakończone - false.
         */
        public Boolean TrwaPobieranie(out string KomunikatBledu)
        {
            // Each call sleeps 10 ms before reading the flag, so a caller polling in a loop waits
            // at least that long per round.
            System.Threading.Thread.Sleep(10);
            if (this.m_bPobieranie)
            {
                KomunikatBledu = "";
                return true;
            }
            else
            {
                // After the run the message is m_ThError: empty after success or an abort, and the
                // worker's error text after a failure.
                if (m_bThError)
                    NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "TrwaPobieranie", m_ThError);
                KomunikatBledu = m_ThError;
                return false;
            }
        }

        //! Metoda daje postęp tj. nazwę komponentu, procent ukończenia i całkowity procent ukończenia.
        /*!
            \param out NazwaKomponentu Aktualnie pobierany komponent.
            \param out PostepProcKomponentu Postęp pobierania procentowo.
            \param out PostepProcWszystkich Postęp pobierania wszystkich procentowo.
         */
        public void DajPostep(
             out string NazwaKomponentu,
             out int PostepProcKomponentu,
             out int PostepProcWszystkich)
        {
            // Reads fields the worker writes, without locking, so the values may lag slightly. The
            // name is the current file name, or the full path when a file was reused.
            NazwaKomponentu = this.m_NazwaKomponentu;
            PostepProcKomponentu = this.m_PostepProcKomponentu;
            PostepProcWszystkich = this.m_PostepProcWszystkich;
        }

        //! Metoda zwraca wynikowe ścieżki pobranych komponentów.
        /*!
            \param out ListaPlikow Lista plików pobranych.
            \param out ListaStatusowPobraniaPlikow Lista statusów pobrania plików.
            Dla elementów ListaPlikow i ListaStatusowPobraniaPlikow ta sama wartość indeksu dotyczy tej samej pozycji.
            Znaczenie wartości na parametrze StatusPobraniaPlikow:
            status -1 - nie udało się pobrać całości,
            status 0 - udało się pobrać wszystkie pliki,
            status 1 - anulowano przez użytkownika.
            Znaczenie wartości na parametrze StatusPobraniaPlikow:
            status -1 - wystąpił błąd,
            status 0 - zakończono pobieranie.
         */
        public void DajWynik(
            out string[] ListaPlikow,
            out int[] ListaStatusowPobraniaPlikow,
            out int StatusPobraniaPlikow)
        {
            // Hands out the worker's own arrays, not copies, and then checks the downloaded files
            // again with WeryfikujAutentycznoscIdent in non-complete mode over m_Lokalizacja. When
            // the arrays are null because nothing was fetched, the first GetLength throws, the
            // empty catch ignores it, and the worker's status stands without the check.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "DajWynik");
            ListaPlikow = this.m_ListaPlikow;
            ListaStatusowPobraniaPlikow = this.m_ListaStatusowPobraniaPlikow;
            StatusPobraniaPlikow = this.m_StatusPobraniaPlikow;

            try
            {
                int iLL1 = m_ListaPlikow.GetLength(0);
                int iLL2 = m_ListaStatusowPobraniaPlikow.GetLength(0);
                if (iLL1 == iLL2 && iLL1 > 0 && iLL2 > 0)
                    for (int i = 0; i < iLL2; i++)
                    {
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "Plik[" + Convert.ToString(i) + "]", m_ListaPlikow[i]);
                        NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "Status[" + Convert.ToString(i) + "]",
                                        Convert.ToString(m_ListaStatusowPobraniaPlikow[i]));
                    }
                if (m_bThError)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "Komunikat", m_ThError);

                int iStat = 0;
                string sKom = "";
                // Only the StatusPobraniaPlikow out value is changed by this check. The per-file
                // statuses keep the values the worker wrote.
                if (!this.WeryfikujAutentycznoscIdent(false, m_Lokalizacja, m_LokalizacjaPlikuMetryki, out iStat, out sKom) || iStat != 0)
                {
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "Status weryfikacji", Convert.ToString(iStat));
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "Komunikat weryfikacji", sKom);
                    StatusPobraniaPlikow = -1;
                }
                NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "DajWynik", "StatusPobraniaPlikow", Convert.ToString(StatusPobraniaPlikow));
            }
            catch { }
            NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "DajWynik");
        }

        //! Metoda dzięki której każdy klient Instalacyjny może sprawdzić czy posiada aktualny UZAL.
        /*!
            \param SciezkaDoPliku Lokalizacja pliku.
            \return skrót pliku SHA256 zwrócony jako string.
         */
        public string DajSkrot(string SciezkaDoPliku)
        {
            // Hashes a file with m_Skrot, the algorithm behind every manifest comparison, so the
            // result compares directly with skrot values. It throws until UstawParametryPolaczenia
            // has built the module.
            string skrot = null;
            if (m_Uzal == null)
                throw new Exception("Nie zainicjowano komponentu UZAL.");
            m_Uzal.UZAL_DajSkrot(m_Skrot, SciezkaDoPliku, out skrot);
            return skrot;
        }

        //! Metoda sprawdza autentyczność podanego pliku na podstawie metryki.
        /*!
            \param LokalizacjaPlikuMetryki Lokalizacja pliku metryki.
            \param LokalizacjaWeryfikowanegoPliku Lokalizacja weryfikowanego pliku.
            \param StatusWeryfikacji Zwracany status weryfikacji.
                Znaczenie wartości na parametrze StatusWeryfikacji:
                0 - weryfikacja pliku pozytywna,
                1 - brak pliku metryki,
                2 - plik metryki nie jest poprawny bądź nie zawiera danych,
                3 - niepoprawny podpis na pliku metryki bądź niepoprawny format pliku metryki, 
                4 - brak pliku metryki,
                5 - weryfikacja negatywna,
                6 - weryfikowany plik nie występuje w metryce.
            \param KomunikatBledu Zwracany komunikat dotyczący wykonania operacji weryfikacji.
         */
        public Boolean SprawdzAutentycznoscPliku(string LokalizacjaPlikuMetryki, string LokalizacjaWeryfikowanegoPliku, out int StatusWeryfikacji, out string KomunikatBledu)
        {
            // Checks one file against the first manifest entry with the same file name, ignoring
            // case and folder. Status 0 means the hash matches, 5 that it differs or could not be
            // computed, and 6 that the name is not in the manifest. Failures of the manifest's own
            // checks map to 3, 4 or 2, as in the other verification methods.
            NUpdater_COM.eLog.kLog.WriteStart(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku");
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku", "LokalizacjaPlikuMetryki", LokalizacjaPlikuMetryki);
            NUpdater_COM.eLog.kLog.WritePar(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku", "LokalizacjaWeryfikowanegoPliku", LokalizacjaWeryfikowanegoPliku);


            StatusWeryfikacji = 6;
            KomunikatBledu = "";

            List<string> l = new List<string>();

            if (m_Uzal == null)
            {
                KomunikatBledu = "Nie zainicjowano komponentu UZAL. Wywołaj metodę UstawParametry (wskazując poprawny plik konfiguracji).";
                return false;
            }

            try
            {
                if (!File.Exists(LokalizacjaPlikuMetryki))
                {
                    KomunikatBledu = "Nie znaleziono pliku metryki.";
                    StatusWeryfikacji = 1;
                    return false;
                }
                int retValue = WalidacjaPlikuMetryki(LokalizacjaPlikuMetryki, out KomunikatBledu);
                if (retValue == 0)
                {
                    Boolean bEqual = true;
                    string _nazwa_pliku_do_weryfikacji = System.IO.Path.GetFileName(LokalizacjaWeryfikowanegoPliku);
                    // The checked file's folder is passed as the install location only so that
                    // GenerujListe can assign one. The computed lokalizacja is not used below,
                    // because the given path is hashed directly.
                    List<MetrykaElement> LMT = GenerujListe(LokalizacjaPlikuMetryki, System.IO.Path.GetDirectoryName(LokalizacjaWeryfikowanegoPliku), null);
                    Boolean match_element = false;
                    foreach (MetrykaElement e in LMT)
                    {
                        // Only the first matching name is checked, and the loop stops there.
                        if (e.nazwa_pliku.ToLower() == _nazwa_pliku_do_weryfikacji.ToLower())
                        {
                            string skrot = null;
                            try
                            {
                                m_Uzal.UZAL_DajSkrot(m_Skrot, LokalizacjaWeryfikowanegoPliku, out skrot);
                            }
                            catch { }

                            if (skrot == null || e.skrot == null || skrot != e.skrot)
                            {
                                bEqual = false;
                            }

                            if (bEqual == true)
                                StatusWeryfikacji = 0;
                            else
                            {
                                StatusWeryfikacji = 5;
                            }

                            match_element = true;
                            break;
                        }
                    }
                    if (!match_element)
                        StatusWeryfikacji = 6;
                }
                else
                {
                    if (retValue == 2 || retValue == 3)
                        StatusWeryfikacji = 3;
                    else if (retValue == 1)
                        StatusWeryfikacji = 4;
                    else
                        StatusWeryfikacji = 2;
                }
                NUpdater_COM.eLog.kLog.WriteStop(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku");
                return true;
            }
            catch (Exception ex)
            {
                KomunikatBledu = ex.Message;
                NUpdater_COM.eLog.kLog.WriteError(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku", KomunikatBledu);
                if (ex.InnerException != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku", "InnerException", ex.InnerException.Message);
                if (ex.StackTrace != null)
                    NUpdater_COM.eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.LOCAL, "SprawdzAutentycznoscPliku", "StackTrace", ex.StackTrace);
                StatusWeryfikacji = -1;
                return false;
            }
        }
    }
}
