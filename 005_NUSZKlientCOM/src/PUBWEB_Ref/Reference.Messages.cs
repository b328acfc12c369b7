namespace NUSZKlient_COM.PUBWEB_Ref {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class CheckTransmisionResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] DataOut;

        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public uint DataOutLength;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class SprawdzAktualnoscDanychResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int SprawdzAktualnoscDanychResult;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajFormularzDostepuResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajFormularzDostepuResult;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] Formularz;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajStatusDokumentowResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajStatusDokumentowResult;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] StatusyDokumentow;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class WeryfikacjaRejPESELResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int WeryfikacjaRejPESELResult;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ArrayOfLong StatusyPESEL;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajMetrykeDanychResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajMetrykeDanychResult;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] MetrykaDanych;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class DajPaczkeResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int DajPaczkeResult;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] PaczkaDanych;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckTransmisionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckTransmision", Namespace="www.zus.pl/uszczelka", Order=0)]
        public CheckTransmisionRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckTransmisionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckTransmisionResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public CheckTransmisionResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SprawdzAktualnoscDanychRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SprawdzAktualnoscDanych", Namespace="www.zus.pl/uszczelka", Order=0)]
        public SprawdzAktualnoscDanychRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SprawdzAktualnoscDanychResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SprawdzAktualnoscDanychResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public SprawdzAktualnoscDanychResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajFormularzDostepuRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajFormularzDostepu", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajFormularzDostepuRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajFormularzDostepuResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajFormularzDostepuResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajFormularzDostepuResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajStatusDokumentowRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajStatusDokumentow", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajStatusDokumentowRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajStatusDokumentowResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajStatusDokumentowResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajStatusDokumentowResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class WeryfikacjaRejPESELRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="WeryfikacjaRejPESEL", Namespace="www.zus.pl/uszczelka", Order=0)]
        public WeryfikacjaRejPESELRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class WeryfikacjaRejPESELResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="WeryfikacjaRejPESELResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public WeryfikacjaRejPESELResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajMetrykeDanychRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetrykeDanych", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetrykeDanychRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajMetrykeDanychResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetrykeDanychResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetrykeDanychResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajPaczkeRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajPaczke", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajPaczkeRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajPaczkeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajPaczkeResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajPaczkeResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajFormularzDostepu_XIRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajFormularzDostepu_XI", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajFormularzDostepu_XIRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajFormularzDostepu_XIResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajFormularzDostepu_XIResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajFormularzDostepu_XIResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajMetrykeDanych_XIRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetrykeDanych_XI", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetrykeDanych_XIRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajMetrykeDanych_XIResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetrykeDanych_XIResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetrykeDanych_XIResponseBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajPaczke_XIRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajPaczke_XI", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajPaczke_XIRequestBody Body;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DajPaczke_XIResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajPaczke_XIResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajPaczke_XIResponseBody Body;
    }
}
