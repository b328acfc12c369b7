#pragma warning disable 1591

namespace NUpdater_COM.PUBPKTRef {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CheckTransmisionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckTransmision", Namespace="www.zus.pl/uszczelka", Order=0)]
        public CheckTransmisionRequestBody Body;
        
        public CheckTransmisionRequest() {
        }
        
        public CheckTransmisionRequest(CheckTransmisionRequestBody Body) {
            this.Body = Body;
        }
    }
    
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CheckTransmisionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckTransmisionResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public CheckTransmisionResponseBody Body;
        
        public CheckTransmisionResponse() {
        }
        
        public CheckTransmisionResponse(CheckTransmisionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class CheckTransmisionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] DataOut;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public uint DataOutLength;
        
        public CheckTransmisionResponseBody() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DajMetryke_XRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetryke_X", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetryke_XRequestBody Body;
        
        public DajMetryke_XRequest() {
        }
        
        public DajMetryke_XRequest(DajMetryke_XRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class DajMetryke_XRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string NazwaProducenta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NazwaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string WersjaOprogramowania;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string WersjaSystemu;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public byte[] Metryka;
        
        public DajMetryke_XRequestBody() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DajMetryke_XResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DajMetryke_XResponse", Namespace="www.zus.pl/uszczelka", Order=0)]
        public DajMetryke_XResponseBody Body;
        
        public DajMetryke_XResponse() {
        }
        
        public DajMetryke_XResponse(DajMetryke_XResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="www.zus.pl/uszczelka")]
    public class DajMetryke_XResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] Metryka;
        
        public DajMetryke_XResponseBody() {
        }
    }
}

#pragma warning restore 1591
