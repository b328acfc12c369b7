namespace NUpdater_COM.PUBPKTRef {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PUBPKTClient : System.ServiceModel.ClientBase<IPUBPKT>, IPUBPKT {
        
        /// <remarks/>
        public PUBPKTClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckTransmisionResponse NUpdater_COM.PUBPKTRef.IPUBPKT.CheckTransmision(CheckTransmisionRequest request) {
            return base.Channel.CheckTransmision(request);
        }
        
        public void CheckTransmision(byte[] DataIn, uint DataInLength, ref byte[] DataOut, ref uint DataOutLength) {
            CheckTransmisionRequest inValue = new CheckTransmisionRequest();
            inValue.Body = new CheckTransmisionRequestBody();
            inValue.Body.DataIn = DataIn;
            inValue.Body.DataInLength = DataInLength;
            inValue.Body.DataOut = DataOut;
            inValue.Body.DataOutLength = DataOutLength;
            CheckTransmisionResponse retVal = ((IPUBPKT)(this)).CheckTransmision(inValue);
            DataOut = retVal.Body.DataOut;
            DataOutLength = retVal.Body.DataOutLength;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DajMetryke_XResponse NUpdater_COM.PUBPKTRef.IPUBPKT.DajMetryke_X(DajMetryke_XRequest request) {
            return base.Channel.DajMetryke_X(request);
        }
        
        public void DajMetryke_X(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string WersjaSystemu, ref byte[] Metryka) {
            DajMetryke_XRequest inValue = new DajMetryke_XRequest();
            inValue.Body = new DajMetryke_XRequestBody();
            inValue.Body.NazwaProducenta = NazwaProducenta;
            inValue.Body.NazwaOprogramowania = NazwaOprogramowania;
            inValue.Body.WersjaOprogramowania = WersjaOprogramowania;
            inValue.Body.WersjaSystemu = WersjaSystemu;
            inValue.Body.Metryka = Metryka;
            DajMetryke_XResponse retVal = ((IPUBPKT)(this)).DajMetryke_X(inValue);
            Metryka = retVal.Body.Metryka;
        }
    }
}
