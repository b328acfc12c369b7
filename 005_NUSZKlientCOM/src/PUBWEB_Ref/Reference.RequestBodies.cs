namespace NUSZKlient_COM.PUBWEB_Ref {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class WeryfikacjaRejPESELRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public KolekcjaPESEL[] WektorKolekcjiPesel;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public ArrayOfLong StatusyPESEL;
        
        public WeryfikacjaRejPESELRequestBody() {
        }
        
        public WeryfikacjaRejPESELRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, KolekcjaPESEL[] WektorKolekcjiPesel, ArrayOfLong StatusyPESEL) {
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.WektorKolekcjiPesel = WektorKolekcjiPesel;
            this.StatusyPESEL = StatusyPESEL;
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajMetrykeDanychRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string IdentyfikatorSesji;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public byte[] Oswiadczenie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public byte[] MetrykaDanych;
        
        public DajMetrykeDanychRequestBody() {
        }
        
        public DajMetrykeDanychRequestBody(string IdentyfikatorSesji, string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, byte[] MetrykaDanych) {
            this.IdentyfikatorSesji = IdentyfikatorSesji;
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.Oswiadczenie = Oswiadczenie;
            this.MetrykaDanych = MetrykaDanych;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajPaczkeRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] Oswiadczenie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string IdentyfikatorPaczki;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public byte[] PaczkaDanych;
        
        public DajPaczkeRequestBody() {
        }
        
        public DajPaczkeRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, string IdentyfikatorPaczki, byte[] PaczkaDanych) {
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.Oswiadczenie = Oswiadczenie;
            this.IdentyfikatorPaczki = IdentyfikatorPaczki;
            this.PaczkaDanych = PaczkaDanych;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajFormularzDostepu_XIRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string IdentyfikatorSesji;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string NIP;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string REGON;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string PESEL;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string NazwaSkrocona;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string Nazwisko;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string Imie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string SeriaINumerDokumentu;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string IdentyfikatorWewZUS;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string StempelPlatnika;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public short ZakresWektora;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public Ubezpieczeni[] WektorUbezpieczonych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public Komplety[] WektorKompletow;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public byte[] Formularz;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string TypPrzesylki;
        
        public DajFormularzDostepu_XIRequestBody() {
        }
        
        public DajFormularzDostepu_XIRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaINumerDokumentu, string IdentyfikatorWewZUS, string StempelPlatnika, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow, byte[] Formularz, string TypPrzesylki) {
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.IdentyfikatorSesji = IdentyfikatorSesji;
            this.NIP = NIP;
            this.REGON = REGON;
            this.PESEL = PESEL;
            this.NazwaSkrocona = NazwaSkrocona;
            this.Nazwisko = Nazwisko;
            this.Imie = Imie;
            this.SeriaINumerDokumentu = SeriaINumerDokumentu;
            this.IdentyfikatorWewZUS = IdentyfikatorWewZUS;
            this.StempelPlatnika = StempelPlatnika;
            this.ZakresWektora = ZakresWektora;
            this.WektorUbezpieczonych = WektorUbezpieczonych;
            this.WektorKompletow = WektorKompletow;
            this.Formularz = Formularz;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajFormularzDostepu_XIResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajFormularzDostepu_XIResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] Formularz;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string TypPrzesylki;
        
        public DajFormularzDostepu_XIResponseBody() {
        }
        
        public DajFormularzDostepu_XIResponseBody(int DajFormularzDostepu_XIResult, byte[] Formularz, string TypPrzesylki) {
            this.DajFormularzDostepu_XIResult = DajFormularzDostepu_XIResult;
            this.Formularz = Formularz;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajMetrykeDanych_XIRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string IdentyfikatorSesji;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public byte[] Oswiadczenie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public byte[] MetrykaDanych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string TypPrzesylki;
        
        public DajMetrykeDanych_XIRequestBody() {
        }
        
        public DajMetrykeDanych_XIRequestBody(string IdentyfikatorSesji, string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, byte[] MetrykaDanych, string TypPrzesylki) {
            this.IdentyfikatorSesji = IdentyfikatorSesji;
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.Oswiadczenie = Oswiadczenie;
            this.MetrykaDanych = MetrykaDanych;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajMetrykeDanych_XIResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajMetrykeDanych_XIResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] MetrykaDanych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string TypPrzesylki;
        
        public DajMetrykeDanych_XIResponseBody() {
        }
        
        public DajMetrykeDanych_XIResponseBody(int DajMetrykeDanych_XIResult, byte[] MetrykaDanych, string TypPrzesylki) {
            this.DajMetrykeDanych_XIResult = DajMetrykeDanych_XIResult;
            this.MetrykaDanych = MetrykaDanych;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajPaczke_XIRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] Oswiadczenie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string IdentyfikatorPaczki;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public byte[] PaczkaDanych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string TypPrzesylki;
        
        public DajPaczke_XIRequestBody() {
        }
        
        public DajPaczke_XIRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, string IdentyfikatorPaczki, byte[] PaczkaDanych, string TypPrzesylki) {
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.Oswiadczenie = Oswiadczenie;
            this.IdentyfikatorPaczki = IdentyfikatorPaczki;
            this.PaczkaDanych = PaczkaDanych;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajPaczke_XIResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajPaczke_XIResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] PaczkaDanych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string TypPrzesylki;
        
        public DajPaczke_XIResponseBody() {
        }
        
        public DajPaczke_XIResponseBody(int DajPaczke_XIResult, byte[] PaczkaDanych, string TypPrzesylki) {
            this.DajPaczke_XIResult = DajPaczke_XIResult;
            this.PaczkaDanych = PaczkaDanych;
            this.TypPrzesylki = TypPrzesylki;
        }
    }
}
