namespace NUSZKlient_COM
{
    /// <summary>
    /// Interfejs obiektu usługi sieciowej Płatnika Składek
    /// </summary>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("CF9B4172-D67E-4104-8134-340ED2B9C1C6")]
    public interface INUSZKlient
    {
        #region Metody publiczne

        /// <summary>
        /// Inicjuje wektor ubezpieczonych
        /// </summary>
        /// <param name="Rozmiar">Rozmiar wektora</param>
        [System.Runtime.InteropServices.DispId(1)]
        void InitUbezpieczeni(int Rozmiar);

        /// <summary>
        /// Ustawia element wektora ubezpieczonych
        /// </summary>
        /// <param name="Index">Index</param>
        [System.Runtime.InteropServices.DispId(2)]
        void SetUbezpieczeni(int Index, string Idntyfikator
                             , string ZnacznikCzasu
                             , string PESEL
                             , string NIP
                             , string RODZDOK
                             , string SERIANRDOK
                             , string NAZWISKO
                             , string IMIEPIERWSZE
                             , string DATAURODZ
                             ); 

        /// <summary>
        /// Inicjuje wektor kompletów
        /// </summary>
        /// <param name="Rozmiar">Rozmiar wektora</param>
        [System.Runtime.InteropServices.DispId(3)]
        void InitKomplety(int Rozmiar);

        /// <summary>
        /// Ustawia element wektora kompletów
        /// </summary>
        /// <param name="Index">Index</param>
        [System.Runtime.InteropServices.DispId(4)]
        void SetKomplety(int Index
                         , string PrzedzialId
                         , string Okres
                         , string ZnacznikCzasu
                         ); 

        /// <summary>
        /// Ustawia parametry połączenia z serwisem WWW
        /// </summary>
        /// <param name="AdresUslugi">jeśli 'NULL' (''), prawidłowy adres zostanie pobrany z pliku konfiguracyjnego</param>
        /// <param name="Timeout">jeśli &lt;= 0, timeout zostanie pobrany z pliku konfiguracyjnego</param>
        /// <param name="LokalizacjaKonfiguracjaXML">jeśli 'NULL' (''), ustawienia zostaną pobrane z domyślnej lokalizacji</param>
        [System.Runtime.InteropServices.DispId(5)]
        bool UstawParametryPolaczenia(string AdresUslugi
                                        , int Timeout
                                        , bool UseProxy
                                        , string SerwerProxyHttp
                                        , ushort sHttpProxyPort
                                        , string SerwerProxyHttpUzytkownik
                                        , string SerwerProxyHttpHaslo
                                        , string LokalizacjaKonfiguracjaXML
                                        );

        /// <summary>
        /// Wywołuje serwis 'SprawdzAktualnoscDanych'
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="NIP">NIP</param>
        /// <param name="REGON">REGON</param>
        /// <param name="PESEL">PESEL</param>
        /// <param name="NazwaSkrocona">Nazwa skrócona</param>
        /// <param name="Nazwisko">Nazwisko</param>
        /// <param name="Imie">Imie</param>
        /// <param name="RodzajDokumentu">Rodzaj dokumentu (dowód / paszport)</param>
        /// <param name="SeriaiNumerDowodu">Seria i numer dokumentu</param>
        /// <param name="IdentyfikatorWewZUS">Identyfikator wewnętrzny</param>
        /// <param name="ZnacznikCzasu">Znacznik czasu</param>
        /// <param name="ZakresWektora">Zakres wektora</param>
        [System.Runtime.InteropServices.DispId(6)]
        int SprawdzAktualnoscDanych(string NazwaProducenta
                                    , string NazwaOprogramowania
                                    , string WersjaOprogramowania
                                    , string NIP
                                    , string REGON
                                    , string PESEL
                                    , string NazwaSkrocona
                                    , string Nazwisko
                                    , string Imie
                                    , int RodzajDokumentu
                                    , string SeriaiNumerDowodu
                                    , string IdentyfikatorWewZUS
                                    , string ZnacznikCzasu
                                    , short ZakresWektora);

        /// <summary>
        /// Wywołuje serwis 'DajFormularzDostepu'
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="NIP">NIP</param>
        /// <param name="REGON">REGON</param>
        /// <param name="PESEL">PESEL</param>
        /// <param name="NazwaSkrocona">Nazwa skrócona</param>
        /// <param name="Nazwisko">Nazwisko</param>
        /// <param name="Imie">Imie</param>
        /// <param name="RodzajDokumentu">Rodzaj dokumentu (dowód / paszport)</param>
        /// <param name="SeriaiNumerDokumentu">Seria i numer dokumentu</param>
        /// <param name="IdentyfikatorWewZUS">Identyfikator wewnętrzny</param>
        /// <param name="ZnacznikCzasu">Znacznik czasu</param>
        /// <param name="ZakresWektora">Zakres wektora</param>
        /// <param name="Formularz">Zwracany formularz dostępu</param>
        [System.Runtime.InteropServices.DispId(7)]
        int DajFormularzDostepu(string NazwaProducenta
                                 , string NazwaOprogramowania
                                 , string WersjaOprogramowania
                                 , string NIP
                                 , string REGON
                                 , string PESEL
                                 , string NazwaSkrocona
                                 , string Nazwisko
                                 , string Imie
                                 , int RodzajDokumentu
                                 , string SeriaiNumerDokumentu
                                 , string IdentyfikatorWewZUS
                                 , string ZnacznikCzasu
                                 , short ZakresWektora
                                 , ref byte[] Formularz);

        /// <summary>
        /// Weryfikacja rejestru PESEL
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="PESEL">PESEL</param>
        /// <param name="Nazwisko">Nazwisko</param>
        /// <param name="Imie">Imie</param>
        [System.Runtime.InteropServices.DispId(8)]
        bool WeryfikacjaRejPESEL(string NazwaProducenta
                               , string NazwaOprogramowania
                               , string WersjaOprogramowania
                               , string PESEL
                               , string Nazwisko
                               , string Imie);

        /// <summary>
        /// Zapisuje formularz na dysk
        /// </summary>
        /// <param name="Sciezka">lokalizacja zapisu formularza</param>
        [System.Runtime.InteropServices.DispId(9)]
        bool ZapiszFormularz(
            string Sciezka
            );

        /// <summary>
        /// Podpisuje formularz
        /// </summary>
        /// <param name="IssuerCN">nazwa wystawcy certyfikatu (CN)</param>
        /// <param name="SN">SN certyfikatu</param>
        /// <param name="Oswiadczenie">Oświadczenie zawierające podpis elektroniczny</param>
        [System.Runtime.InteropServices.DispId(10)]
        bool PodpiszFormularz(
            string IssuerCN
            , string SN
            , ref byte[] Oswiadczenie);

        /// <summary>
        /// Podpisuje formularz metodą cichą
        /// </summary>
        /// <param name="IssuerCN">Nazwa wystawcy certyfikatu</param>
        /// <param name="SN">SN certyfikatu</param>
        /// <param name="PIN">PIN</param>
        /// <param name="Oswiadczenie">Oświadczenie</param>
        [System.Runtime.InteropServices.DispId(11)]
        bool PodpiszFormularzCicho(
            string IssuerCN
            , string SN
            , string PIN
            , ref byte[] Oswiadczenie);

        /// <summary>
        /// Pobiera opis i identyfikator
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        bool PobierzWartosc(
            out string Opis
            , out string Identyfikator);

        /// <summary>
        /// Generuje formularz zwrotny do podpisu
        /// </summary>
        [System.Runtime.InteropServices.DispId(13)]
        bool GenerujFormularzZwrotny(string CN
                                             , string DN
                                             , string DNI
                                             , string SN
                                             , string Opis
                                             , string Wskazanie
                                             , string Wartosc
                                             , bool bRegulamin
                                             , ref byte[] FormularzdoPodpisu);

        /// <summary>
        /// Pobiera ostatni komunikat błędu z obiektu
        /// </summary>
        [System.Runtime.InteropServices.DispId(14)]
        string OstatniKomunikatBladu();

        /// <summary>
        /// Wywołuje serwis 'DajMetrykeDanych'
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="Oswiadczenie">Podpisane oświadczenie</param>
        /// <param name="ZnacznikCzasu">Znacznik czasu</param>
        [System.Runtime.InteropServices.DispId(15)]
        int DajMetrykeDanych(string NazwaProducenta
                                    , string NazwaOprogramowania
                                    , string WersjaOprogramowania
                                    , byte[] Oswiadczenie
                                    , string ZnacznikCzasu
                                    , ref byte[] MetrykaDanych);

        /// <summary>
        /// Wywołuje serwis 'DajStatusDokumentow'
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        [System.Runtime.InteropServices.DispId(16)]
        int DajStatusDokumentow(string NazwaProducenta
                                        , string NazwaOprogramowania
                                        , string WersjaOprogramowania
                                        , ref byte[] Statusy);

        /// <summary>
        /// Rozpoczyna pobieranie paczek danych
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta oprogramowania</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="LokalizacjaPaczekDanych">Lokalizacja zapisu paczek danych</param>
        [System.Runtime.InteropServices.DispId(17)]
        bool RozpocznijPobieranie(string NazwaProducenta
                                    , string NazwaOprogramowania
                                    , string WersjaOprogramowania
                                    , string LokalizacjaPaczekDanych
                                    , byte[] MetrykaDanych
                                    , out string KomunikatBledu);

        /// <summary>
        /// Przerywa proces pobierania paczek po wywołaniu funkcji 'RozpocznijPobieranie'
        /// </summary>
        [System.Runtime.InteropServices.DispId(18)]
        void PrzerwijPobieranie();

        /// <summary>
        /// Sprawdza status pobierania danych
        /// </summary>
        /// <returns>Status pobierania danych</returns>
        [System.Runtime.InteropServices.DispId(19)]
        bool TrwaPobieranie(out string KomunikatBledu);
        
        /// <summary>
        /// Zwraca postęp pobierania danych po wywołaniu funkcji 'RozpocznijPobieranie'
        /// </summary>
        [System.Runtime.InteropServices.DispId(20)]
        void DajPostep(
            out string idPaczki,
            out int PostepWszystkich
            );

        /// <summary>
        /// Zwraca info, czy pobrano plik z danymi
        /// </summary>
        [System.Runtime.InteropServices.DispId(21)]
        bool CzyDanePobrane(out string LokalizacjaPliku, out string KomunikatBladu);

        /// <summary>
        /// Zwraca informację, czy pobrano regulamin
        /// </summary>
        [System.Runtime.InteropServices.DispId(22)]
        bool PobierzRegulamin(out string Regulamin);
        #endregion

        /// <summary>
        /// Inicjuje wektor identyfikatorów
        /// </summary>
        /// <param name="Rozmiar">Rozmiar wektora</param>
        [System.Runtime.InteropServices.DispId(23)]
        void InitIdentyfikatory(
              int Rozmiar
        );

        /// <summary>
        /// Ustawia element wektora identyfikatorów
        /// </summary>
        /// <param name="Index">Index</param>
        /// <param name="Ident">Identyfikator</param>
        [System.Runtime.InteropServices.DispId(24)]
        void SetIdentyfikatory(
              int Index,
              string Ident
        );

        /// <summary>
        /// Inicjuje kolekcję PESEL
        /// </summary>
        /// <param name="Rozmiar">Rozmiar kolekcji</param>
        [System.Runtime.InteropServices.DispId(25)]
        void InitPESEL(
              int Rozmiar
        );

        /// <summary>
        /// Ustawia element kolekcji PESEL
        /// </summary>
        /// <param name="Index">Index</param>
        /// <param name="PESEL">PESEL</param>
        /// <param name="Nazwisko">Nazwisko</param>
        /// <param name="Imie">Imie</param>
        [System.Runtime.InteropServices.DispId(26)]
        void SetPESEL(
              int Index,
              string PESEL,
              string Nazwisko,
              string Imie
        );

        /// <summary>
        /// Weryfikuje kolekcję PESEL
        /// </summary>
        /// <param name="NazwaProducenta">Nazwa producenta</param>
        /// <param name="NazwaOprogramowania">Nazwa oprogramowania</param>
        /// <param name="WersjaOprogramowania">Wersja oprogramowania</param>
        /// <param name="Statusy">Zwracane statusy weryfikacji</param>
        [System.Runtime.InteropServices.DispId(27)]
        int WeryfikacjaKolekcjiPESEL(string NazwaProducenta,
                                     string NazwaOprogramowania,
                                     string WersjaOprogramowania,
                                     out long[] Statusy);
    }
}
