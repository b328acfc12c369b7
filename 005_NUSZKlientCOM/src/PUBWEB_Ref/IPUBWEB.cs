namespace NUSZKlient_COM.PUBWEB_Ref {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.zus.pl/uszczelka", ConfigurationName="PUBWEB_Ref.IPUBWEB")]
    public interface IPUBWEB {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/CheckTransmision", ReplyAction="www.zus.pl/uszczelka/CheckTransmisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/CheckTransmisionFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        CheckTransmisionResponse CheckTransmision(CheckTransmisionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/SprawdzAktualnoscDanych", ReplyAction="www.zus.pl/uszczelka/SprawdzAktualnoscDanychResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/SprawdzAktualnoscDanychFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        SprawdzAktualnoscDanychResponse SprawdzAktualnoscDanych(SprawdzAktualnoscDanychRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajFormularzDostepu", ReplyAction="www.zus.pl/uszczelka/DajFormularzDostepuResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajFormularzDostepuFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajFormularzDostepuResponse DajFormularzDostepu(DajFormularzDostepuRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajStatusDokumetow", ReplyAction="www.zus.pl/uszczelka/DajStatusDokumetowResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajStatusDokumentowFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajStatusDokumentowResponse DajStatusDokumentow(DajStatusDokumentowRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/WeryfikacjaRejPESEL", ReplyAction="www.zus.pl/uszczelka/WeryfikacjaRejPESELResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/WeryfikacjaRejPESELFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        WeryfikacjaRejPESELResponse WeryfikacjaRejPESEL(WeryfikacjaRejPESELRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajMetrykeDanych", ReplyAction="www.zus.pl/uszczelka/DajMetrykeDanychResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajMetrykeDanychFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajMetrykeDanychResponse DajMetrykeDanych(DajMetrykeDanychRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajPaczke", ReplyAction="www.zus.pl/uszczelka/DajPaczkeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajPaczkeFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajPaczkeResponse DajPaczke(DajPaczkeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajFormularzDostepu_XI", ReplyAction="www.zus.pl/uszczelka/DajFormularzDostepu_XIResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajFormularzDostepu_XIFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajFormularzDostepu_XIResponse DajFormularzDostepu_XI(DajFormularzDostepu_XIRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajMetrykeDanych_XI", ReplyAction="www.zus.pl/uszczelka/DajMetrykeDanych_XIResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajMetrykeDanych_XIFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajMetrykeDanych_XIResponse DajMetrykeDanych_XI(DajMetrykeDanych_XIRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.zus.pl/uszczelka/DajPaczke_XI", ReplyAction="www.zus.pl/uszczelka/DajPaczke_XIResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.FaultException<System.Exception>), Action="www.zus.pl/uszczelka/IPUBWEB/DajPaczke_XIFaultExceptionOf_ExceptionFault", Name="FaultExceptionOfException5F2dSckg", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        DajPaczke_XIResponse DajPaczke_XI(DajPaczke_XIRequest request);
    }
}
