#pragma warning disable 1591

namespace NUSZKlient_COM.PUBWEB_Ref {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class CheckTransmisionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] DataIn;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public uint DataInLength;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public byte[] DataOut;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public uint DataOutLength;
        
        public CheckTransmisionRequestBody() {
        }
        
        public CheckTransmisionRequestBody(byte[] DataIn, uint DataInLength, byte[] DataOut, uint DataOutLength) {
            this.DataIn = DataIn;
            this.DataInLength = DataInLength;
            this.DataOut = DataOut;
            this.DataOutLength = DataOutLength;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class SprawdzAktualnoscDanychRequestBody {
        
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
        public string SeriaiNumerDokumentu;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string IdentyfikatorWewZUS;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string ZnacznikCzasu;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public short ZakresWektora;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public Ubezpieczeni[] WektorUbezpieczonych;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public Komplety[] WektorKompletow;
        
        public SprawdzAktualnoscDanychRequestBody() {
        }
        
        public SprawdzAktualnoscDanychRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaiNumerDokumentu, string IdentyfikatorWewZUS, string ZnacznikCzasu, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow) {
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
            this.SeriaiNumerDokumentu = SeriaiNumerDokumentu;
            this.IdentyfikatorWewZUS = IdentyfikatorWewZUS;
            this.ZnacznikCzasu = ZnacznikCzasu;
            this.ZakresWektora = ZakresWektora;
            this.WektorUbezpieczonych = WektorUbezpieczonych;
            this.WektorKompletow = WektorKompletow;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class DajFormularzDostepuRequestBody {
        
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
        
        public DajFormularzDostepuRequestBody() {
        }
        
        public DajFormularzDostepuRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, string SeriaINumerDokumentu, string IdentyfikatorWewZUS, string StempelPlatnika, short ZakresWektora, Ubezpieczeni[] WektorUbezpieczonych, Komplety[] WektorKompletow, byte[] Formularz) {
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
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class DajStatusDokumentowRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string IdentyfikatorSesji;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public ArrayOfString IdentyfikatorPrzesylki;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public byte[] StatusyDokumentow;
        
        public DajStatusDokumentowRequestBody() {
        }
        
        public DajStatusDokumentowRequestBody(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string IdentyfikatorSesji, ArrayOfString IdentyfikatorPrzesylki, byte[] StatusyDokumentow) {
            this.NazwaProducenta = NazwaProducenta;
            this.NazwaOprogramowania = NazwaOprogramowania;
            this.WersjaOprogramowania = WersjaOprogramowania;
            this.IdentyfikatorSesji = IdentyfikatorSesji;
            this.IdentyfikatorPrzesylki = IdentyfikatorPrzesylki;
            this.StatusyDokumentow = StatusyDokumentow;
        }
    }
}

#pragma warning restore 1591
