namespace NUpdater_COM.PUBPKTRef {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.zus.pl/uszczelka", ConfigurationName="PUBPKTRef.IPUBPKT")]
    public interface IPUBPKT {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/CheckTransmision", ReplyAction="www.zus.pl/uszczelka/CheckTransmisionResponse")]
        CheckTransmisionResponse CheckTransmision(CheckTransmisionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajMetryke_X", ReplyAction="www.zus.pl/uszczelka/DajMetryke_XResponse")]
        DajMetryke_XResponse DajMetryke_X(DajMetryke_XRequest request);
    }
}
