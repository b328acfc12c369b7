using System;

namespace NUpdater_COM
{
    /// <summary>
    /// Interfejs obiektu aktualizacji komponentów (klient usługi PUBPKT)
    /// </summary>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("5E0C7B1A-3F2D-4C8E-9A61-0D4B2E7F9C35")]
    public interface INUpdater
    {
        #region Metody publiczne

        /// <summary>
        /// Szyfruje ciąg kluczem bieżącego użytkownika (DPAPI)
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string ProtectU(string strIN);

        /// <summary>
        /// Deszyfruje ciąg kluczem bieżącego użytkownika (DPAPI)
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        string UnprotectU(string base64strIN);

        /// <summary>
        /// Szyfruje ciąg kluczem stacji lokalnej (DPAPI)
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        string Protect(string strIN);

        /// <summary>
        /// Deszyfruje ciąg kluczem stacji lokalnej (DPAPI)
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        string Unprotect(string base64strIN);

        /// <summary>
        /// Ustawia parametry połączenia z usługą PUBPKT
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        bool UstawParametryPolaczenia(string Adresy
                                        , int Timeout
                                        , Boolean UseProxy
                                        , string SerwerProxyHttp
                                        , ushort sHttpProxyPort
                                        , string SerwerProxyHttpUzytkownik
                                        , string SerwerProxyHttpHaslo
                                        , string LokalizacjaKonfiguracjaXML
                                        );

        /// <summary>
        /// Pobiera metrykę komponentów z usługi PUBPKT
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        Boolean DajMetryke(string NazwaProducenta
                            , string NazwaOprogramowania
                            , string WersjaOprogramowania
                            , string WersjaSystemu
                            , string LokalizacjaObecnejMetryki
                            , string LokalizacjaTymczasowaMetryki
                            , out int StatusMetryki
                            , out Int64 WielkoscMetryki
                            , out byte[] Metryka
                            , out string KomunikatBladu);

        /// <summary>
        /// Weryfikuje komponenty na podstawie metryki
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        Boolean WeryfikujAutentycznosc(Boolean Kompletna, string LokalizacjaPlikow, string LokalizacjaPlikuMetryki,
                                        out int StatusWeryfikacji, out string KomunikatBledu);

        /// <summary>
        /// Weryfikuje komponenty na podstawie metryki dla identyfikatorów pobierania
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        Boolean WeryfikujAutentycznoscIdent(Boolean Kompletna, string LokalizacjaPlikow, string LokalizacjaPlikuMetryki,
                                        out int StatusWeryfikacji, out string KomunikatBledu);

        /// <summary>
        /// Pobiera metrykę komponentów z pakietu wskazanego przez użytkownika
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        int DajMetrykeOffline(string NazwaProducenta
                               , string NazwaOprogramowania
                               , string WersjaOprogramowania
                               , string WersjaSystemu
                               , string LokalizacjaMetryki
                               , string LokalizacjaTymczasowaMetryki
                               , out Int64 WielkoscMetryki
                               , out byte[] Metryka
                               , out string KomunikatBladu);

        /// <summary>
        /// Uruchamia w tle pobieranie komponentów
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        Boolean RozpocznijPobieranie(string LokalizacjaTymczasowa, string LokalizacjaPlikowInstalacyjnych,
                                        string LokalizacjaPlikuMetryki, string WersjaMetryki, out string KomunikatBladu);

        /// <summary>
        /// Przerywa pobieranie komponentów
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        void PrzerwijPobieranie();

        /// <summary>
        /// Informuje, czy trwa pobieranie
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        Boolean TrwaPobieranie(out string KomunikatBledu);

        /// <summary>
        /// Daje postęp pobierania
        /// </summary>
        [System.Runtime.InteropServices.DispId(13)]
        void DajPostep(out string NazwaKomponentu, out int PostepProcKomponentu, out int PostepProcWszystkich);

        /// <summary>
        /// Daje wynik pobierania
        /// </summary>
        [System.Runtime.InteropServices.DispId(14)]
        void DajWynik(out string[] ListaPlikow, out int[] ListaStatusowPobraniaPlikow, out int StatusPobraniaPlikow);

        /// <summary>
        /// Daje skrót SHA256 pliku
        /// </summary>
        [System.Runtime.InteropServices.DispId(15)]
        string DajSkrot(string SciezkaDoPliku);

        /// <summary>
        /// Sprawdza autentyczność pliku na podstawie metryki
        /// </summary>
        [System.Runtime.InteropServices.DispId(16)]
        Boolean SprawdzAutentycznoscPliku(string LokalizacjaPlikuMetryki, string LokalizacjaWeryfikowanegoPliku, out int StatusWeryfikacji, out string KomunikatBledu);

        #endregion
    }
}
