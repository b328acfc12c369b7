namespace NUSZKlient_COM.PUBWEB_Ref {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PUBWEBClient : System.ServiceModel.ClientBase<IPUBWEB>, IPUBWEB {
        
        /// <remarks/>
        public PUBWEBClient() {
        }
        
        /// <remarks/>
        public PUBWEBClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public PUBWEBClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public PUBWEBClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public PUBWEBClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckTransmisionResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.CheckTransmision(CheckTransmisionRequest request) {
            return base.Channel.CheckTransmision(request);
        }
        
        public void CheckTransmision(byte[] DataIn, uint DataInLength, ref byte[] DataOut, ref uint DataOutLength) {
            CheckTransmisionRequest inValue = new CheckTransmisionRequest();
            inValue.Body = new CheckTransmisionRequestBody();
            inValue.Body.DataIn = DataIn;
            inValue.Body.DataInLength = DataInLength;
            inValue.Body.DataOut = DataOut;
            inValue.Body.DataOutLength = DataOutLength;
            CheckTransmisionResponse retVal = ((IPUBWEB)(this)).CheckTransmision(inValue);
            DataOut = retVal.Body.DataOut;
            DataOutLength = retVal.Body.DataOutLength;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SprawdzAktualnoscDanychResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.SprawdzAktualnoscDanych(SprawdzAktualnoscDanychRequest request) {
            return base.Channel.SprawdzAktualnoscDanych(request);
        }
        
        public int SprawdzAktualnoscDanych(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaiNumerDokumentu, string IdentyfikatorWewZUS, string ZnacznikCzasu, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow) {
            SprawdzAktualnoscDanychRequest inValue = new SprawdzAktualnoscDanychRequest();
            inValue.Body = new SprawdzAktualnoscDanychRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.NIP = NIP;
            inValue.Body.REGON = REGON;
            inValue.Body.PESEL = PESEL;
            inValue.Body.NazwaSkrocona = NazwaSkrocona;
            inValue.Body.Nazwisko = Nazwisko;
            inValue.Body.Imie = Imie;
            inValue.Body.SeriaiNumerDokumentu = SeriaiNumerDokumentu;
            inValue.Body.IdentyfikatorWewZUS = IdentyfikatorWewZUS;
            inValue.Body.ZnacznikCzasu = ZnacznikCzasu;
            inValue.Body.ZakresWektora = ZakresWektora;
            inValue.Body.WektorUbezpieczonych = WektorUbezpieczonych;
            inValue.Body.WektorKompletow = WektorKompletow;
            return ((IPUBWEB)(this)).SprawdzAktualnoscDanych(inValue).Body.SprawdzAktualnoscDanychResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajFormularzDostepuResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajFormularzDostepu(DajFormularzDostepuRequest request) {
            return base.Channel.DajFormularzDostepu(request);
        }
        
        public int DajFormularzDostepu(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaINumerDokumentu, string IdentyfikatorWewZUS, string StempelPlatnika, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow, ref byte[] Formularz) {
            DajFormularzDostepuRequest inValue = new DajFormularzDostepuRequest();
            inValue.Body = new DajFormularzDostepuRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.NIP = NIP;
            inValue.Body.REGON = REGON;
            inValue.Body.PESEL = PESEL;
            inValue.Body.NazwaSkrocona = NazwaSkrocona;
            inValue.Body.Nazwisko = Nazwisko;
            inValue.Body.Imie = Imie;
            inValue.Body.SeriaINumerDokumentu = SeriaINumerDokumentu;
            inValue.Body.IdentyfikatorWewZUS = IdentyfikatorWewZUS;
            inValue.Body.StempelPlatnika = StempelPlatnika;
            inValue.Body.ZakresWektora = ZakresWektora;
            inValue.Body.WektorUbezpieczonych = WektorUbezpieczonych;
            inValue.Body.WektorKompletow = WektorKompletow;
            inValue.Body.Formularz = Formularz;
            DajFormularzDostepuResponse retVal = ((IPUBWEB)(this)).DajFormularzDostepu(inValue);
            Formularz = retVal.Body.Formularz;
            return retVal.Body.DajFormularzDostepuResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajStatusDokumentowResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajStatusDokumentow(DajStatusDokumentowRequest request) {
            return base.Channel.DajStatusDokumentow(request);
        }
        
        public int DajStatusDokumentow(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, ArrayOfString IdentyfikatorPrzesylki, ref byte[] StatusyDokumentow) {
            DajStatusDokumentowRequest inValue = new DajStatusDokumentowRequest();
            inValue.Body = new DajStatusDokumentowRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.IdentyfikatorPrzesylki = IdentyfikatorPrzesylki;
            inValue.Body.StatusyDokumentow = StatusyDokumentow;
            DajStatusDokumentowResponse retVal = ((IPUBWEB)(this)).DajStatusDokumentow(inValue);
            StatusyDokumentow = retVal.Body.StatusyDokumentow;
            return retVal.Body.DajStatusDokumentowResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WeryfikacjaRejPESELResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.WeryfikacjaRejPESEL(WeryfikacjaRejPESELRequest request) {
            return base.Channel.WeryfikacjaRejPESEL(request);
        }
        
        public int WeryfikacjaRejPESEL(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, KolekcjaPESEL[] WektorKolekcjiPesel, ref ArrayOfLong StatusyPESEL) {
            WeryfikacjaRejPESELRequest inValue = new WeryfikacjaRejPESELRequest();
            inValue.Body = new WeryfikacjaRejPESELRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.WektorKolekcjiPesel = WektorKolekcjiPesel;
            inValue.Body.StatusyPESEL = StatusyPESEL;
            WeryfikacjaRejPESELResponse retVal = ((IPUBWEB)(this)).WeryfikacjaRejPESEL(inValue);
            StatusyPESEL = retVal.Body.StatusyPESEL;
            return retVal.Body.WeryfikacjaRejPESELResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajMetrykeDanychResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajMetrykeDanych(DajMetrykeDanychRequest request) {
            return base.Channel.DajMetrykeDanych(request);
        }
        
        public int DajMetrykeDanych(string IdentyfikatorSesji, string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, ref byte[] MetrykaDanych) {
            DajMetrykeDanychRequest inValue = new DajMetrykeDanychRequest();
            inValue.Body = new DajMetrykeDanychRequestBody();
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.Oswiadczenie = Oswiadczenie;
            inValue.Body.MetrykaDanych = MetrykaDanych;
            DajMetrykeDanychResponse retVal = ((IPUBWEB)(this)).DajMetrykeDanych(inValue);
            MetrykaDanych = retVal.Body.MetrykaDanych;
            return retVal.Body.DajMetrykeDanychResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajPaczkeResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajPaczke(DajPaczkeRequest request) {
            return base.Channel.DajPaczke(request);
        }
        
        public int DajPaczke(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, string IdentyfikatorPaczki, ref byte[] PaczkaDanych) {
            DajPaczkeRequest inValue = new DajPaczkeRequest();
            inValue.Body = new DajPaczkeRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.Oswiadczenie = Oswiadczenie;
            inValue.Body.IdentyfikatorPaczki = IdentyfikatorPaczki;
            inValue.Body.PaczkaDanych = PaczkaDanych;
            DajPaczkeResponse retVal = ((IPUBWEB)(this)).DajPaczke(inValue);
            PaczkaDanych = retVal.Body.PaczkaDanych;
            return retVal.Body.DajPaczkeResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajFormularzDostepu_XIResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajFormularzDostepu_XI(DajFormularzDostepu_XIRequest request) {
            return base.Channel.DajFormularzDostepu_XI(request);
        }
        
        public int DajFormularzDostepu_XI(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaINumerDokumentu, string IdentyfikatorWewZUS, string StempelPlatnika, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow, ref byte[] Formularz, ref string TypPrzesylki) {
            DajFormularzDostepu_XIRequest inValue = new DajFormularzDostepu_XIRequest();
            inValue.Body = new DajFormularzDostepu_XIRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.NIP = NIP;
            inValue.Body.REGON = REGON;
            inValue.Body.PESEL = PESEL;
            inValue.Body.NazwaSkrocona = NazwaSkrocona;
            inValue.Body.Nazwisko = Nazwisko;
            inValue.Body.Imie = Imie;
            inValue.Body.SeriaINumerDokumentu = SeriaINumerDokumentu;
            inValue.Body.IdentyfikatorWewZUS = IdentyfikatorWewZUS;
            inValue.Body.StempelPlatnika = StempelPlatnika;
            inValue.Body.ZakresWektora = ZakresWektora;
            inValue.Body.WektorUbezpieczonych = WektorUbezpieczonych;
            inValue.Body.WektorKompletow = WektorKompletow;
            inValue.Body.Formularz = Formularz;
            inValue.Body.TypPrzesylki = TypPrzesylki;
            DajFormularzDostepu_XIResponse retVal = ((IPUBWEB)(this)).DajFormularzDostepu_XI(inValue);
            Formularz = retVal.Body.Formularz;
            TypPrzesylki = retVal.Body.TypPrzesylki;
            return retVal.Body.DajFormularzDostepu_XIResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajMetrykeDanych_XIResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajMetrykeDanych_XI(DajMetrykeDanych_XIRequest request) {
            return base.Channel.DajMetrykeDanych_XI(request);
        }
        
        public int DajMetrykeDanych_XI(string IdentyfikatorSesji, string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, ref byte[] MetrykaDanych, ref string TypPrzesylki) {
            DajMetrykeDanych_XIRequest inValue = new DajMetrykeDanych_XIRequest();
            inValue.Body = new DajMetrykeDanych_XIRequestBody();
            inValue.Body.IdentyfikatorSesji = IdentyfikatorSesji;
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.Oswiadczenie = Oswiadczenie;
            inValue.Body.MetrykaDanych = MetrykaDanych;
            inValue.Body.TypPrzesylki = TypPrzesylki;
            DajMetrykeDanych_XIResponse retVal = ((IPUBWEB)(this)).DajMetrykeDanych_XI(inValue);
            MetrykaDanych = retVal.Body.MetrykaDanych;
            TypPrzesylki = retVal.Body.TypPrzesylki;
            return retVal.Body.DajMetrykeDanych_XIResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajPaczke_XIResponse NUSZKlient_COM.PUBWEB_Ref.IPUBWEB.DajPaczke_XI(DajPaczke_XIRequest request) {
            return base.Channel.DajPaczke_XI(request);
        }
        
        public int DajPaczke_XI(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, string IdentyfikatorPaczki, ref byte[] PaczkaDanych, ref string TypPrzesylki) {
            DajPaczke_XIRequest inValue = new DajPaczke_XIRequest();
            inValue.Body = new DajPaczke_XIRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.Oswiadczenie = Oswiadczenie;
            inValue.Body.IdentyfikatorPaczki = IdentyfikatorPaczki;
            inValue.Body.PaczkaDanych = PaczkaDanych;
            inValue.Body.TypPrzesylki = TypPrzesylki;
            DajPaczke_XIResponse retVal = ((IPUBWEB)(this)).DajPaczke_XI(inValue);
            PaczkaDanych = retVal.Body.PaczkaDanych;
            TypPrzesylki = retVal.Body.TypPrzesylki;
            return retVal.Body.DajPaczke_XIResult;
        }
    }
}
