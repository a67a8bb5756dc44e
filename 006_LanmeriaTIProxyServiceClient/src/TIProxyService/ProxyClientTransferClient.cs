namespace Lanmeria.TIProxyServiceClient.TIProxyService
{
    using System.Diagnostics;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ProxyClientTransferClient : System.ServiceModel.DuplexClientBase<ProxyClientTransfer>, ProxyClientTransfer {
        
        public ProxyClientTransferClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public ProxyClientTransferClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public ProxyClientTransferClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ProxyClientTransferClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ProxyClientTransferClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public string RegisterClient(string workplace) {
            return base.Channel.RegisterClient(workplace);
        }
        
        public System.Threading.Tasks.Task<string> RegisterClientAsync(string workplace) {
            return base.Channel.RegisterClientAsync(workplace);
        }
        
        public void UnRegisterClient() {
            base.Channel.UnRegisterClient();
        }
        
        public System.Threading.Tasks.Task UnRegisterClientAsync() {
            return base.Channel.UnRegisterClientAsync();
        }
        
        public bool EventRegister(string eventname) {
            return base.Channel.EventRegister(eventname);
        }
        
        public System.Threading.Tasks.Task<bool> EventRegisterAsync(string eventname) {
            return base.Channel.EventRegisterAsync(eventname);
        }
        
        public string Ping() {
            return base.Channel.Ping();
        }
        
        public System.Threading.Tasks.Task<string> PingAsync() {
            return base.Channel.PingAsync();
        }
        
        public DTO_ConnectorInfo ConnectorInfo() {
            return base.Channel.ConnectorInfo();
        }
        
        public System.Threading.Tasks.Task<DTO_ConnectorInfo> ConnectorInfoAsync() {
            return base.Channel.ConnectorInfoAsync();
        }
        
        public string Connector_Status() {
            return base.Channel.Connector_Status();
        }
        
        public System.Threading.Tasks.Task<string> Connector_StatusAsync() {
            return base.Channel.Connector_StatusAsync();
        }
        
        public string Connector_Init(int flags) {
            return base.Channel.Connector_Init(flags);
        }
        
        public System.Threading.Tasks.Task<string> Connector_InitAsync(int flags) {
            return base.Channel.Connector_InitAsync(flags);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion ProxyVersion() {
            return base.Channel.ProxyVersion();
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion> ProxyVersionAsync() {
            return base.Channel.ProxyVersionAsync();
        }
        
        public Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData ReadCardData(string vsid) {
            return base.Channel.ReadCardData(vsid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData> ReadCardDataAsync(string vsid) {
            return base.Channel.ReadCardDataAsync(vsid);
        }
        
        public System.Collections.Generic.List<string> FetchCardData(System.DateTime dateTime) {
            return base.Channel.FetchCardData(dateTime);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> FetchCardDataAsync(System.DateTime dateTime) {
            return base.Channel.FetchCardDataAsync(dateTime);
        }
        
        public System.Collections.Generic.List<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardInfo> FetchCardInfo(System.DateTime dateTime) {
            return base.Channel.FetchCardInfo(dateTime);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardInfo>> FetchCardInfoAsync(System.DateTime dateTime) {
            return base.Channel.FetchCardInfoAsync(dateTime);
        }
        
        public string Connector_Cards() {
            return base.Channel.Connector_Cards();
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardsAsync() {
            return base.Channel.Connector_CardsAsync();
        }
        
        public string Connector_CardVerifyPin(ClientTransferParams Params) {
            return base.Channel.Connector_CardVerifyPin(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardVerifyPinAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardVerifyPinAsync(Params);
        }
        
        public string Connector_CardChangePin(ClientTransferParams Params) {
            return base.Channel.Connector_CardChangePin(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardChangePinAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardChangePinAsync(Params);
        }
        
        public string Connector_CardUnblockPin(ClientTransferParams Params) {
            return base.Channel.Connector_CardUnblockPin(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardUnblockPinAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardUnblockPinAsync(Params);
        }
        
        public string Connector_CardPinStatus(ClientTransferParams Params) {
            return base.Channel.Connector_CardPinStatus(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardPinStatusAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardPinStatusAsync(Params);
        }
        
        public string Connector_CardEnablePin(ClientTransferParams Params) {
            return base.Channel.Connector_CardEnablePin(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardEnablePinAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardEnablePinAsync(Params);
        }
        
        public string Connector_CardDisablePin(ClientTransferParams Params) {
            return base.Channel.Connector_CardDisablePin(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_CardDisablePinAsync(ClientTransferParams Params) {
            return base.Channel.Connector_CardDisablePinAsync(Params);
        }
        
        public string Connector_Reader() {
            return base.Channel.Connector_Reader();
        }
        
        public System.Threading.Tasks.Task<string> Connector_ReaderAsync() {
            return base.Channel.Connector_ReaderAsync();
        }
        
        public string Connector_ReadCard(ClientTransferParams Params) {
            return base.Channel.Connector_ReadCard(Params);
        }
        
        public System.Threading.Tasks.Task<string> Connector_ReadCardAsync(ClientTransferParams Params) {
            return base.Channel.Connector_ReadCardAsync(Params);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult GetKimAccount(string accountid) {
            return base.Channel.GetKimAccount(accountid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountResult> GetKimAccountAsync(string accountid) {
            return base.Channel.GetKimAccountAsync(accountid);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult GetKimAccounts(bool all) {
            return base.Channel.GetKimAccounts(all);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> GetKimAccountsAsync(bool all) {
            return base.Channel.GetKimAccountsAsync(all);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult NewKimAccount(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAccount account) {
            return base.Channel.NewKimAccount(account);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> NewKimAccountAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAccount account) {
            return base.Channel.NewKimAccountAsync(account);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult CheckKimAccount(string kimAdress, string password, bool AddWP) {
            return base.Channel.CheckKimAccount(kimAdress, password, AddWP);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> CheckKimAccountAsync(string kimAdress, string password, bool AddWP) {
            return base.Channel.CheckKimAccountAsync(kimAdress, password, AddWP);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult RemoveKimAccount(string accountid) {
            return base.Channel.RemoveKimAccount(accountid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimAccountBaseResult> RemoveKimAccountAsync(string accountid) {
            return base.Channel.RemoveKimAccountAsync(accountid);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SetKimAccountPassword(string accountid, string password) {
            return base.Channel.SetKimAccountPassword(accountid, password);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SetKimAccountPasswordAsync(string accountid, string password) {
            return base.Channel.SetKimAccountPasswordAsync(accountid, password);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult CheckKimAdress(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAddress _KimAddress) {
            return base.Channel.CheckKimAdress(_KimAddress);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.CheckKimAdressResult> CheckKimAdressAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAddress _KimAddress) {
            return base.Channel.CheckKimAdressAsync(_KimAddress);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult NewKimMail(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessageBase kimMailMessage) {
            return base.Channel.NewKimMail(kimMailMessage);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.NewKimMailResult> NewKimMailAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessageBase kimMailMessage) {
            return base.Channel.NewKimMailAsync(kimMailMessage);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult GetKimMailbyID(string mailId) {
            return base.Channel.GetKimMailbyID(mailId);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult> GetKimMailbyIDAsync(string mailId) {
            return base.Channel.GetKimMailbyIDAsync(mailId);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SetMailStatus(string mailId, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status) {
            return base.Channel.SetMailStatus(mailId, status);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SetMailStatusAsync(string mailId, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status) {
            return base.Channel.SetMailStatusAsync(mailId, status);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase SendMail(string mailId) {
            return base.Channel.SendMail(mailId);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> SendMailAsync(string mailId) {
            return base.Channel.SendMailAsync(mailId);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase DeleteMail(string mailId) {
            return base.Channel.DeleteMail(mailId);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.KimResultBase> DeleteMailAsync(string mailId) {
            return base.Channel.DeleteMailAsync(mailId);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult SendReceiveMailsForAccount(string accountid) {
            return base.Channel.SendReceiveMailsForAccount(accountid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendReceiveMailsForAccountResult> SendReceiveMailsForAccountAsync(string accountid) {
            return base.Channel.SendReceiveMailsForAccountAsync(accountid);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult ReceiveMailsForAccount(string accountid) {
            return base.Channel.ReceiveMailsForAccount(accountid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.ReceiveMailsForAccountResult> ReceiveMailsForAccountAsync(string accountid) {
            return base.Channel.ReceiveMailsForAccountAsync(accountid);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult SendMailsForAccount(string accountid) {
            return base.Channel.SendMailsForAccount(accountid);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.SendMailsForAccountResult> SendMailsForAccountAsync(string accountid) {
            return base.Channel.SendMailsForAccountAsync(accountid);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult FetchMails(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status) {
            return base.Channel.FetchMails(accountid, status);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.GetMailResult> FetchMailsAsync(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status) {
            return base.Channel.FetchMailsAsync(accountid, status);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult UploadAttachment(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailAttachmentData kimMailAttachment) {
            return base.Channel.UploadAttachment(kimMailAttachment);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.UploadAttachmentResult> UploadAttachmentAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailAttachmentData kimMailAttachment) {
            return base.Channel.UploadAttachmentAsync(kimMailAttachment);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult DownloadAttachment(string AttachmentID) {
            return base.Channel.DownloadAttachment(AttachmentID);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.DownloadAttachmentResult> DownloadAttachmentAsync(string AttachmentID) {
            return base.Channel.DownloadAttachmentAsync(AttachmentID);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults LDAPSearch(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_LDAPSearch ldapsuche) {
            return base.Channel.LDAPSearch(ldapsuche);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result.LDAPSearchResults> LDAPSearchAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_LDAPSearch ldapsuche) {
            return base.Channel.LDAPSearchAsync(ldapsuche);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result.SendEAUResult SendAndSignEAU(byte[] eaudata, string sign_cardhandle, string receiverIK) {
            return base.Channel.SendAndSignEAU(eaudata, sign_cardhandle, receiverIK);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result.SendEAUResult> SendAndSignEAUAsync(byte[] eaudata, string sign_cardhandle, string receiverIK) {
            return base.Channel.SendAndSignEAUAsync(eaudata, sign_cardhandle, receiverIK);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result.SendERPResult SignAndSendErp(System.Collections.Generic.List<string> psids, string sign_cardhandle) {
            return base.Channel.SignAndSendErp(psids, sign_cardhandle);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result.SendERPResult> SignAndSendErpAsync(System.Collections.Generic.List<string> psids, string sign_cardhandle) {
            return base.Channel.SignAndSendErpAsync(psids, sign_cardhandle);
        }
        
        public string GetERPStatus(string psid) {
            return base.Channel.GetERPStatus(psid);
        }
        
        public System.Threading.Tasks.Task<string> GetERPStatusAsync(string psid) {
            return base.Channel.GetERPStatusAsync(psid);
        }
        
        public string GetERPData(string psid) {
            return base.Channel.GetERPData(psid);
        }
        
        public System.Threading.Tasks.Task<string> GetERPDataAsync(string psid) {
            return base.Channel.GetERPDataAsync(psid);
        }
        
        public string GetERPbyWP(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.PrescriptionStatus prescriptionStatus) {
            return base.Channel.GetERPbyWP(prescriptionStatus);
        }
        
        public System.Threading.Tasks.Task<string> GetERPbyWPAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.PrescriptionStatus prescriptionStatus) {
            return base.Channel.GetERPbyWPAsync(prescriptionStatus);
        }

        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.SignFileResult SignFiles(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.SignFileParams sfp, string sign_cardhandle) {
            return base.Channel.SignFiles(sfp, sign_cardhandle);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.SignFileResult> SignFilesAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.SignFileParams sfp, string sign_cardhandle) {
            return base.Channel.SignFilesAsync(sfp, sign_cardhandle);
        }
        
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.VerifySignFileResult VerifySignFiles(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.VerifySignFileParams sfp) {
            return base.Channel.VerifySignFiles(sfp);
        }
        
        public System.Threading.Tasks.Task<Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result.VerifySignFileResult> VerifySignFilesAsync(Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json.VerifySignFileParams sfp) {
            return base.Channel.VerifySignFilesAsync(sfp);
        }
        
        public string ActivateComfortSignature(ClientTransferParams Params) {
            return base.Channel.ActivateComfortSignature(Params);
        }
        
        public System.Threading.Tasks.Task<string> ActivateComfortSignatureAsync(ClientTransferParams Params) {
            return base.Channel.ActivateComfortSignatureAsync(Params);
        }
        
        public string DeactivateComfortSignature(ClientTransferParams Params) {
            return base.Channel.DeactivateComfortSignature(Params);
        }
        
        public System.Threading.Tasks.Task<string> DeactivateComfortSignatureAsync(ClientTransferParams Params) {
            return base.Channel.DeactivateComfortSignatureAsync(Params);
        }
        
        public string StatusComfortSignature(ClientTransferParams Params) {
            return base.Channel.StatusComfortSignature(Params);
        }
        
        public System.Threading.Tasks.Task<string> StatusComfortSignatureAsync(ClientTransferParams Params) {
            return base.Channel.StatusComfortSignatureAsync(Params);
        }
    }
}
