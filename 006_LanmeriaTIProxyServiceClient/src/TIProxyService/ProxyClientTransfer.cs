namespace Lanmeria.TIProxyServiceClient.TIProxyService {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn://lanmeria/TIProxyService/API/ClientTransfer", ConfigurationName="TIProxyService.ProxyClientTransfer", CallbackContract=typeof(ProxyClientTransferCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface ProxyClientTransfer {
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/RegisterClient", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/RegisterClientResponse")]
        string RegisterClient(string workplace);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/RegisterClient", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/RegisterClientResponse")]
        System.Threading.Tasks.Task<string> RegisterClientAsync(string workplace);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, IsTerminating=true, Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/UnRegisterClient")]
        void UnRegisterClient();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, IsTerminating=true, Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/UnRegisterClient")]
        System.Threading.Tasks.Task UnRegisterClientAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/EventRegister", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/EventRegisterResponse")]
        bool EventRegister(string eventname);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/EventRegister", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/EventRegisterResponse")]
        System.Threading.Tasks.Task<bool> EventRegisterAsync(string eventname);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Ping", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/PingResponse")]
        string Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Ping", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/PingResponse")]
        System.Threading.Tasks.Task<string> PingAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ConnectorInfo", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ConnectorInfoResponse")]
        DTO_ConnectorInfo ConnectorInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ConnectorInfo", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ConnectorInfoResponse")]
        System.Threading.Tasks.Task<DTO_ConnectorInfo> ConnectorInfoAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_Status", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_StatusResponse")]
        string Connector_Status();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_Status", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_StatusResponse")]
        System.Threading.Tasks.Task<string> Connector_StatusAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_Init", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_InitResponse")]
        string Connector_Init(int flags);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_Init", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/Connector_InitResponse")]
        System.Threading.Tasks.Task<string> Connector_InitAsync(int flags);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ProxyVersion", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ProxyVersionResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion ProxyVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ProxyVersion", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IProxy/ProxyVersionResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion> ProxyVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/ReadCardData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/ReadCardDataResponse")]
        Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData ReadCardData(string vsid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/ReadCardData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/ReadCardDataResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData> ReadCardDataAsync(string vsid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardDataResponse")]
        System.Collections.Generic.List<string> FetchCardData(System.DateTime dateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardDataResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<string>> FetchCardDataAsync(System.DateTime dateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardInfo", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardInfoResponse")]
        System.Collections.Generic.List<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardInfo> FetchCardInfo(System.DateTime dateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardInfo", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/FetchCardInfoResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardInfo>> FetchCardInfoAsync(System.DateTime dateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_Cards", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardsResponse")]
        string Connector_Cards();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_Cards", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardsResponse")]
        System.Threading.Tasks.Task<string> Connector_CardsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardVerifyPin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardVerifyPinRespon" +
            "se")]
        string Connector_CardVerifyPin(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardVerifyPin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardVerifyPinRespon" +
            "se")]
        System.Threading.Tasks.Task<string> Connector_CardVerifyPinAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardChangePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardChangePinResponse" +
            "")]
        string Connector_CardChangePin(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardChangePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardChangePinResponse" +
            "")]
        System.Threading.Tasks.Task<string> Connector_CardChangePinAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardUnblockPin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardUnblockPinResponse" +
            "")]
        string Connector_CardUnblockPin(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardUnblockPin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardUnblockPinResponse" +
            "")]
        System.Threading.Tasks.Task<string> Connector_CardUnblockPinAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardPinStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardPinStatusRes" +
            "ponse")]
        string Connector_CardPinStatus(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardPinStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardPinStatusRes" +
            "ponse")]
        System.Threading.Tasks.Task<string> Connector_CardPinStatusAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardEnablePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardEnablePinRespon" +
            "se")]
        string Connector_CardEnablePin(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardEnablePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardEnablePinRespon" +
            "se")]
        System.Threading.Tasks.Task<string> Connector_CardEnablePinAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardDisablePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardDisablePinRes" +
            "ponse")]
        string Connector_CardDisablePin(ClientTransferParams Params);

        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardDisablePin", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_CardDisablePinRes" +
            "ponse")]
        System.Threading.Tasks.Task<string> Connector_CardDisablePinAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_Reader", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReaderResponse")]
        string Connector_Reader();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_Reader", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReaderResponse")]
        System.Threading.Tasks.Task<string> Connector_ReaderAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReadCard", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReadCardResponse")]
        string Connector_ReadCard(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReadCard", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IVSDM/Connector_ReadCardResponse")]
        System.Threading.Tasks.Task<string> Connector_ReadCardAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccountResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult GetKimAccount(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccountResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult> GetKimAccountAsync(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccounts", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccountsRespon" +
            "se")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult GetKimAccounts(bool all);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccounts", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimAccountsRespon" +
            "se")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> GetKimAccountsAsync(bool all);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimAccountResponse" +
            "")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult NewKimAccount(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAccount account);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimAccountResponse" +
            "")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> NewKimAccountAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAccount account);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAccountResponse" +
            "")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult CheckKimAccount(string kimAdress, string password, bool AddWP);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAccountResponse" +
            "")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> CheckKimAccountAsync(string kimAdress, string password, bool AddWP);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/RemoveKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/RemoveKimAccountRespo" +
            "nse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult RemoveKimAccount(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/RemoveKimAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/RemoveKimAccountRespo" +
            "nse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> RemoveKimAccountAsync(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetKimAccountPassword", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetKimAccountPasswordR" +
            "esponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SetKimAccountPassword(string accountid, string password);

        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetKimAccountPassword", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetKimAccountPasswordR" +
            "esponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SetKimAccountPasswordAsync(string accountid, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAdress", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAdressRespo" +
            "nse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult CheckKimAdress(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAddress _KimAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAdress", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/CheckKimAdressRespo" +
            "nse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult> CheckKimAdressAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAddress _KimAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimMailResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessage))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult NewKimMail(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessageBase kimMailMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/NewKimMailResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult> NewKimMailAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessageBase kimMailMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimMailbyID", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimMailbyIDRespon" +
            "se")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult GetKimMailbyID(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimMailbyID", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/GetKimMailbyIDRespon" +
            "se")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult> GetKimMailbyIDAsync(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetMailStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetMailStatusResponse" +
            "")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SetMailStatus(string mailId, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetMailStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SetMailStatusResponse" +
            "")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SetMailStatusAsync(string mailId, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SendMail(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SendMailAsync(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DeleteMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DeleteMailResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase DeleteMail(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DeleteMail", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DeleteMailResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> DeleteMailAsync(string mailId);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendReceiveMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendReceiveMailsForAccoun" +
            "tResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult SendReceiveMailsForAccount(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendReceiveMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendReceiveMailsForAccoun" +
            "tResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult> SendReceiveMailsForAccountAsync(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/ReceiveMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/ReceiveMailsForAccountRe" +
            "sponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult ReceiveMailsForAccount(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/ReceiveMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/ReceiveMailsForAccountRe" +
            "sponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult> ReceiveMailsForAccountAsync(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailsForAccountResp" +
            "onse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult SendMailsForAccount(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailsForAccount", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/SendMailsForAccountResp" +
            "onse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult> SendMailsForAccountAsync(string accountid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/FetchMails", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/FetchMailsResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult FetchMails(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/FetchMails", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/FetchMailsResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult> FetchMailsAsync(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/UploadAttachment", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/UploadAttachmentResponse" +
            "")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailAttachmentData))]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult UploadAttachment(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailAttachmentData kimMailAttachment);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/UploadAttachment", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/UploadAttachmentResponse" +
            "")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult> UploadAttachmentAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailAttachmentData kimMailAttachment);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DownloadAttachment", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DownloadAttachmentRes" +
            "ponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult DownloadAttachment(string AttachmentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DownloadAttachment", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/DownloadAttachmentRes" +
            "ponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult> DownloadAttachmentAsync(string AttachmentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/LDAPSearch", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/LDAPSearchResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults LDAPSearch(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_LDAPSearch ldapsuche);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/LDAPSearch", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IKIM/LDAPSearchResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults> LDAPSearchAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_LDAPSearch ldapsuche);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IEau/SendAndSignEAU", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IEau/SendAndSignEAUResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result.SendEAUResult SendAndSignEAU(byte[] eaudata, string sign_cardhandle, string receiverIK);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IEau/SendAndSignEAU", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IEau/SendAndSignEAUResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result.SendEAUResult> SendAndSignEAUAsync(byte[] eaudata, string sign_cardhandle, string receiverIK);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/SignAndSendErp", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/SignAndSendErpResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result.SendERPResult SignAndSendErp(System.Collections.Generic.List<string> psids, string sign_cardhandle);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/SignAndSendErp", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/SignAndSendErpResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result.SendERPResult> SignAndSendErpAsync(System.Collections.Generic.List<string> psids, string sign_cardhandle);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPStatusResponse")]
        string GetERPStatus(string psid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPStatus", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPStatusResponse")]
        System.Threading.Tasks.Task<string> GetERPStatusAsync(string psid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPDataResponse")]
        string GetERPData(string psid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPData", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPDataResponse")]
        System.Threading.Tasks.Task<string> GetERPDataAsync(string psid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPbyWP", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPbyWPResponse")]
        string GetERPbyWP(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.PrescriptionStatus prescriptionStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPbyWP", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/IErp/GetERPbyWPResponse")]
        System.Threading.Tasks.Task<string> GetERPbyWPAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.PrescriptionStatus prescriptionStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/SignFiles", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/SignFilesResponse")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.SignFileResult SignFiles(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.SignFileParams sfp, string sign_cardhandle);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/SignFiles", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/SignFilesResponse")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.SignFileResult> SignFilesAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.SignFileParams sfp, string sign_cardhandle);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/VerifySignFiles", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/VerifySignFilesResponse" +
            "")]
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.VerifySignFileResult VerifySignFiles(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.VerifySignFileParams sfp);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/VerifySignFiles", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/VerifySignFilesResponse" +
            "")]
        System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.VerifySignFileResult> VerifySignFilesAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.VerifySignFileParams sfp);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/ActivateComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/ActivateComfortSignature" +
            "Response")]
        string ActivateComfortSignature(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/ActivateComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/ActivateComfortSignature" +
            "Response")]
        System.Threading.Tasks.Task<string> ActivateComfortSignatureAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/DeactivateComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/DeactivateComfortSigna" +
            "tureResponse")]
        string DeactivateComfortSignature(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/DeactivateComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/DeactivateComfortSigna" +
            "tureResponse")]
        System.Threading.Tasks.Task<string> DeactivateComfortSignatureAsync(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/StatusComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/StatusComfortSignatureRes" +
            "ponse")]
        string StatusComfortSignature(ClientTransferParams Params);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/StatusComfortSignature", ReplyAction="urn://lanmeria/TIProxyService/API/ClientTransfer/ISign/StatusComfortSignatureRes" +
            "ponse")]
        System.Threading.Tasks.Task<string> StatusComfortSignatureAsync(ClientTransferParams Params);
    }
}
