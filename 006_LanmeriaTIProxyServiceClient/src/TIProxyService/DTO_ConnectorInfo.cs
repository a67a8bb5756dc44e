namespace Lanmeria.TIProxyServiceClient.TIProxyService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DTO_ConnectorInfo", Namespace="urn://lanmeria/TIProxyService/API/ClientTransfer")]
    public partial class DTO_ConnectorInfo : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.DTO_ConnectorProductInformation ProductInformation { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.DTO_ConnectorResourceInformation ResourceInformation { get; set; }
    }
}
