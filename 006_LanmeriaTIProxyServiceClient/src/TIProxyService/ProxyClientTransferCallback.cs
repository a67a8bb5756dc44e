namespace Lanmeria.TIProxyServiceClient.TIProxyService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ProxyClientTransferCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ProxyMessage")]
        void ProxyMessage(int messageType, int reason, string message);
    }
}
