namespace Lanmeria.TIProxyServiceClient.TIProxyService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientTransferParams", Namespace="urn://lanmeria/TIProxyService/API/ClientTransfer")]
    public partial class ClientTransferParams : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.Dictionary<string, string> P { get; set; }
    }
}
