// Plain stand-in for the TI proxy service (see Program.cs): the operations of ProxyClientTransfer,
// answered in the shapes the client's windows read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Lanmeria.Libs.Utils;
using Lanmeria.TIProxyService.Lib.API.Proxy;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;
using Lanmeria.TIProxyService.Lib.ConnectorClasses;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyService.Lib.XML;
using Lanmeria.TIProxyServiceClient;
using Lanmeria.TIProxyServiceClient.TIProxyService;
using Newtonsoft.Json;
using static Lanmeria.TIProxyService.Lib.ENUM.TIEnums;

namespace TIProxyServiceStandIn
{
    /// <summary>
    /// A card in a terminal, as listed in cards.json. The eGK and KVK carry their insured person.
    /// </summary>
    public class Card
    {
        public string CardType, CardHandle, CtId, SlotId, Iccsn, CardHolderName, Kvnr;
        public DateTime? CertificateExpirationDate;
        public PinStatusEnum PinStatus;
        public string Vorname, Nachname, Geburtsdatum, Kostentraeger, KostentraegerName;
    }

    /// <summary>A prescription of cards.json; Bundle is its FHIR bundle as XML.</summary>
    public class Prescription : ERPData
    {
        public Prescription(string prescriptionId) : base(prescriptionId) { }

        public string Bundle { set => BundleXML = Encoding.UTF8.GetBytes(value); }
    }

    public class StandInData
    {
        public string Mandant, ClientSystemId;
        public DTO_ConnectorProductInformation Connector;
        public List<Card> Cards;
        public List<DTO_LDAPSearch> Directory;
        public List<Prescription> Prescriptions;
        /// <summary>The KIM accounts the service knows: address and saved password (null: none saved).</summary>
        public Dictionary<string, string> KimAccounts;
    }

    /// <summary>
    /// One instance serves all clients, one call at a time; per client it keeps the registered
    /// workplace under the session id.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ProxyService : ProxyClientTransfer
    {
        const string VSDNamespace = "http://ws.gematik.de/fa/vsdm/vsd/v5.2";
        readonly StandInData data;
        readonly DateTime started = DateTime.Now;
        readonly Dictionary<string, string> workplaces = new Dictionary<string, string>();
        readonly ConcurrentDictionary<string, ProxyClientTransferCallback> callbacks = new ConcurrentDictionary<string, ProxyClientTransferCallback>();
        readonly ConcurrentDictionary<string, Card> removed = new ConcurrentDictionary<string, Card>();
        readonly Dictionary<string, PinStatusEnum> pins = new Dictionary<string, PinStatusEnum>();
        readonly Dictionary<string, DateTime> comfortSignatures = new Dictionary<string, DateTime>();
        readonly Dictionary<string, Tuple<Card, DateTime>> signatures = new Dictionary<string, Tuple<Card, DateTime>>();
        readonly Dictionary<string, EGKCardData> readCards = new Dictionary<string, EGKCardData>();
        readonly Dictionary<string, DTO_KimAccount> accounts = new Dictionary<string, DTO_KimAccount>();
        readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        readonly Dictionary<string, DTO_KimMailMessage> mails = new Dictionary<string, DTO_KimMailMessage>();
        readonly List<DTO_KimMailMessage> delivered = new List<DTO_KimMailMessage>();
        readonly Dictionary<string, DTO_KimMailAttachmentData> attachments = new Dictionary<string, DTO_KimMailAttachmentData>();

        public ProxyService(StandInData data)
        {
            this.data = data;
            foreach (var erp in data.Prescriptions)
            {
                erp.CreateDate = started;
                erp.StatusText = "erstellt";
            }
            foreach (var account in data.KimAccounts)
            {
                string id = NewKimAccount(new DTO_KimAccount { KimAddress = account.Key }).KimAccounts[0].AccountId;
                if (account.Value != null)
                    passwords[id] = account.Value;
            }
        }

        /// <summary>The workplace the calling client registered, or null.</summary>
        string Workplace => workplaces.TryGetValue(OperationContext.Current.SessionId, out var workplace) ? workplace : null;

        /// <summary>The cards in the terminals: those of cards.json that are not taken out.</summary>
        IEnumerable<Card> Cards => data.Cards.Where(c => !removed.ContainsKey(c.CardHandle));

        Card Card(string handle) => Cards.FirstOrDefault(c => c.CardHandle == handle);

        static string Param(ClientTransferParams p, string key) => p?.P != null && p.P.TryGetValue(key, out var v) ? v : null;

        /// <summary>The client's ResultValue: {valid, ValueResultType, value:{Result, Valid, Error}, error}.</summary>
        static string Result(string type, object result) => JsonConvert.SerializeObject(new { valid = true, ValueResultType = type, value = new { Result = result, Valid = true, Error = (object)null }, error = (object)null });

        static string Fault(string message) => JsonConvert.SerializeObject(new { valid = false, ValueResultType = "Fault", value = new { Result = (object)null, Valid = false, Error = new { FaultMessage = message } }, error = new { FaultMessage = message } });

        #region Proxy
        public string RegisterClient(string workplace)
        {
            var response = new RegisterClientResponse { Status = RegisterClientStatus.InvalidWorkPlaceID };
            if (!string.IsNullOrEmpty(workplace))
            {
                response = new RegisterClientResponse { ClientId = data.ClientSystemId + "/" + workplace, Status = RegisterClientStatus.OK };
                workplaces[OperationContext.Current.SessionId] = workplace;
            }
            // The registration result, the connector status and the cards in the terminals reach
            // the client as callbacks, as they would after a real registration; later card events
            // too (MoveCard).
            var callback = OperationContext.Current.GetCallbackChannel<ProxyClientTransferCallback>();
            callback.ProxyMessage((int)ProxyMessageEventType.FromProxy, (int)StatusMessageReason.smrClientRegister, JsonConvert.SerializeObject(response));
            if (response.Status == RegisterClientStatus.OK)
            {
                string session = OperationContext.Current.SessionId;
                callbacks[session] = callback;
                callback.ProxyMessage((int)ProxyMessageEventType.FromProxy, (int)StatusMessageReason.smrConnectorInit, JsonConvert.SerializeObject(ConnectorStatus()));
                foreach (var card in Cards)
                    callback.ProxyMessage((int)ProxyMessageEventType.FromConnector, 0, CardEvent("CARD/INSERTED", card, session));
            }
            return Result("RegisterClientResponse", response);
        }

        public void UnRegisterClient()
        {
            workplaces.Remove(OperationContext.Current.SessionId);
            callbacks.TryRemove(OperationContext.Current.SessionId, out _);
        }

        /// <summary>
        /// Takes a card out of its terminal or puts it back, as typed on the console, and sends
        /// CARD/REMOVED or CARD/INSERTED to the registered clients.
        /// </summary>
        public string MoveCard(string handle, bool insert)
        {
            var card = data.Cards.FirstOrDefault(c => c.CardHandle == handle);
            if (card == null || removed.ContainsKey(handle) != insert)
                return "Keine Karte " + handle + (insert ? " außerhalb der" : " in den") + " Terminals";
            if (insert)
                removed.TryRemove(handle, out _);
            else
                removed[handle] = card;
            foreach (var client in callbacks)
                try
                {
                    client.Value.ProxyMessage((int)ProxyMessageEventType.FromConnector, 0, CardEvent(insert ? "CARD/INSERTED" : "CARD/REMOVED", card, client.Key));
                }
                catch (CommunicationException)
                {
                    callbacks.TryRemove(client.Key, out _);
                }
            return card.CardType + " " + handle + (insert ? " gesteckt" : " gezogen");
        }

        public bool EventRegister(string eventname) => true;

        public string Ping() => Workplace != null ? data.ClientSystemId + "/" + Workplace : "";

        public DTO_ConnectorInfo ConnectorInfo() => new DTO_ConnectorInfo { ProductInformation = data.Connector, ResourceInformation = new DTO_ConnectorResourceInformation { ErrorStates = new DTO_ErrorState[0] } };

        public string Connector_Status() => Result("ConnectorInitStatus", ConnectorStatus());

        public string Connector_Init(int flags) => Result("ConnectorInitStatus", ConnectorStatus());

        public ProxyVersion ProxyVersion() => new ProxyVersion
        {
            Version = typeof(ProxyService).Assembly.GetName().Version.ToString(),
            Mandant = data.Mandant,
            ClientsystemId = data.ClientSystemId,
            ServiceId = "TIProxyService",
            UsedAssemblys = new[] { typeof(EGKCardData).Assembly, typeof(ProxyClient).Assembly }.Select(a => new UsedAssemblysVersion(a.GetName().Name, a.GetName().Version.ToString())).ToList()
        };

        ConnectorInitStatusBase ConnectorStatus()
        {
            var smcb = Cards.FirstOrDefault(c => c.CardType == "SMC-B");
            var smcbPin = smcb == null ? PinStatusEnum.NOTKNOWN : Pin(smcb, "PIN.SMC");
            // Every flag here is fixed to true, and the endpoint names and versions are constant.
            // Only SMCBValid and the SMC-B's PIN state vary, following the PIN state this service
            // keeps. A real connector status reflects whether the connector, the VPN links and
            // each endpoint can actually be reached.
            return new ConnectorInitStatusBase
            {
                ReadKDVOK = true,
                ConnectorOK = true,
                VPNTI_Online = true,
                VPNSIS_Online = true,
                SMCBValid = smcbPin == PinStatusEnum.VerificationOK,
                CurrentSMCB = new ConnectorInitStatusBase.SMCBInfo { cardholdername = smcb?.CardHolderName, id = smcb?.Iccsn, pinStatus = smcbPin },
                ConnectedEndpoints = new[] { "EventService 7.2.0", "CardService 8.1.2", "CardTerminalService 1.1.0", "CertificateService 6.0.1", "SignatureService 7.5.4", "VSDService 5.2.0" }
                    .Select(e => new ConnectorInitStatusBase.Endpoint { Name = e.Split(' ')[0], Version = e.Split(' ')[1], Status = ConnectorInitStatusBase.ConnectorEndpointStatus.OK }).ToList()
            };
        }

        /// <summary>A gematik EventService 7.2 &lt;Event&gt; for a card.</summary>
        string CardEvent(string topic, Card card, string subscription)
        {
            // InsertTime is the service's start time for every card, even one put back through
            // MoveCard. In a real CARD/INSERTED event of the gematik EventService, it is the
            // moment the card went into the slot.
            var parameters = new Dictionary<string, string>
            {
                ["CardHandle"] = card.CardHandle,
                ["CardType"] = card.CardType,
                ["ICCSN"] = card.Iccsn,
                ["CtID"] = card.CtId,
                ["SlotID"] = card.SlotId,
                ["InsertTime"] = started.ToString("s"),
                ["CardHolderName"] = card.CardHolderName,
                ["KVNR"] = card.Kvnr,
                ["CertExpirationDate"] = card.CertificateExpirationDate?.ToString("yyyy-MM-dd"),
            };
            var evnt = new Event
            {
                Topic = topic,
                Type = EventType.Operation,
                Severity = EventSeverityType.Info,
                SubscriptionID = subscription,
                Message = parameters.Where(p => p.Value != null).Select(p => new EventParameter { Key = p.Key, Value = p.Value }).ToArray()
            };
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(Event)).Serialize(writer, evnt);
                return writer.ToString();
            }
        }
        #endregion

        #region Cards, VSDM and PIN
        public string Connector_Cards() => Result("GetCardsResponse", Cards.Select(c => new
        {
            CardType = (int)Enum.Parse(typeof(CardTypeEnum), c.CardType.Replace("-", "")),
            c.CardHolderName,
            c.Kvnr,
            c.CardHandle,
            c.Iccsn,
            c.SlotId,
            c.CtId,
            InsertTime = started,
            c.CertificateExpirationDate
        }));

        /// <summary>
        /// Terminals come only from the slots named in cards.json, removed cards included, and
        /// Connected is always true. A real connector lists the terminals it manages, with their
        /// actual connection state, including terminals that hold no card.
        /// </summary>
        public string Connector_Reader() => Result("GetCardTerminalsResponse", data.Cards.GroupBy(c => c.CtId).Select(g => new { CtId = g.Key, Name = "Kartenterminal " + g.Key, Connected = true, Slots = g.Select(c => c.SlotId) }));

        public string Connector_ReadCard(ClientTransferParams Params)
        {
            if (Param(Params, "kvkhandle") != null)
            {
                var kvk = Card(Param(Params, "kvkhandle"));
                if (kvk?.CardType != "KVK")
                    return Fault("Keine KVK mit dem Handle " + Param(Params, "kvkhandle"));
                return Result("ReadKVKResponse", new { KVK = Convert.ToBase64String(KvkTemplate(kvk)) });
            }
            var egk = Card(Param(Params, "ehchandle"));
            if (egk?.CardType != "EGK")
                return Fault("Keine eGK mit dem Handle " + Param(Params, "ehchandle"));
            // No online check is made against the VSDM service. The flag only changes the result
            // code written into the proof of check, whose timestamp is the time of this call.
            bool.TryParse(Param(Params, "performonlinecheck"), out bool onlineCheck);
            string pvd = $"<UC_PersoenlicheVersichertendatenXML CDM_VERSION=\"5.2.0\" xmlns=\"{VSDNamespace}\"><Versicherter><Versicherten_ID>{egk.Kvnr}</Versicherten_ID><Person><Geburtsdatum>{egk.Geburtsdatum}</Geburtsdatum><Vorname>{egk.Vorname}</Vorname><Nachname>{egk.Nachname}</Nachname></Person></Versicherter></UC_PersoenlicheVersichertendatenXML>";
            // The insurance data are built from cards.json, with fixed parts: coverage begins on 1
            // January of the year the service started, the co-payment status is 0, and the special
            // person group and DMP mark are 00. A real connector reads all of these from the eGK.
            string avd = $"<UC_AllgemeineVersicherungsdatenXML CDM_VERSION=\"5.2.0\" xmlns=\"{VSDNamespace}\"><Versicherter><Versicherungsschutz><Beginn>{started.Year}0101</Beginn><Kostentraeger><Kostentraegerkennung>{egk.Kostentraeger}</Kostentraegerkennung><Kostentraegerlaendercode>D</Kostentraegerlaendercode><Name>{egk.KostentraegerName}</Name></Kostentraeger></Versicherungsschutz></Versicherter></UC_AllgemeineVersicherungsdatenXML>";
            string gvd = $"<UC_GeschuetzteVersichertendatenXML CDM_VERSION=\"5.2.0\" xmlns=\"{VSDNamespace}\"><Zuzahlungsstatus><Status>0</Status></Zuzahlungsstatus><Besondere_Personengruppe>00</Besondere_Personengruppe><DMP_Kennzeichnung>00</DMP_Kennzeichnung></UC_GeschuetzteVersichertendatenXML>";
            // Without an online check the proof of check says the update was not possible (3).
            string pn = $"<PN CDM_VERSION=\"1.0.0\" xmlns=\"http://ws.gematik.de/fa/vsdm/pnw/v1.0\"><TS>{DateTime.Now:yyyyMMddHHmmss}</TS><E>{(onlineCheck ? 2 : 3)}</E></PN>";
            var cardData = new EGKCardData(pvd, avd, gvd, pn);
            readCards[cardData.VersichertenID] = cardData;
            return Result("ReadVSDResponse", new { AllgemeineVersicherungsdaten = Pack(avd), PersoenlicheVersichertendaten = Pack(pvd), GeschuetzteVersichertendaten = Pack(gvd), Pruefungsnachweis = Pack(pn) });
        }

        /// <summary>The card's data as the connector sends them: GZip, then Base64.</summary>
        static string Pack(string xml) => Convert.ToBase64String(Compression.CompressGZIP(Encoding.GetEncoding("ISO-8859-15").GetBytes("<?xml version=\"1.0\" encoding=\"ISO-8859-15\"?>" + xml)));

        /// <summary>The KVK's data template: tag 0x60 around the fields, written in DIN 66003 (code page 20106).</summary>
        static byte[] KvkTemplate(Card kvk)
        {
            var fields = new List<byte>();
            foreach (var field in new[] { Tuple.Create(0x80, kvk.KostentraegerName), Tuple.Create(0x81, kvk.Kostentraeger), Tuple.Create(0x82, kvk.Kvnr), Tuple.Create(0x85, kvk.Vorname), Tuple.Create(0x87, kvk.Nachname), Tuple.Create(0x88, kvk.Geburtsdatum) })
                fields.AddRange(new[] { (byte)field.Item1, (byte)field.Item2.Length }.Concat(Encoding.GetEncoding(20106).GetBytes(field.Item2)));
            return new byte[] { 0x60, 0x81, (byte)fields.Count }.Concat(fields).ToArray();
        }

        public EGKCardData ReadCardData(string vsid) => vsid != null && readCards.TryGetValue(vsid, out var cardData) ? cardData : null;

        public List<string> FetchCardData(DateTime dateTime) => readCards.Values.Where(c => c.LastRead >= dateTime).Select(c => c.VersichertenID).ToList();

        public List<EGKCardInfo> FetchCardInfo(DateTime dateTime) => readCards.Values.Where(c => c.LastRead >= dateTime).Select(EGKCardInfo.InfoFromEGKCardData).ToList();

        /// <summary>The PIN state of an HBA or SMC-B, starting from the state in cards.json.</summary>
        PinStatusEnum Pin(Card card, string pinType, PinStatusEnum? set = null)
        {
            string key = card.CardHandle + "/" + pinType;
            if (set.HasValue)
                pins[key] = set.Value;
            return pins.TryGetValue(key, out var status) ? status : card.PinStatus;
        }

        /// <summary>Runs a PIN operation on the HBA or SMC-B; the PIN is taken as entered at the terminal.</summary>
        string PinOperation(ClientTransferParams Params, string response, Func<PinStatusEnum, PinStatusEnum> next)
        {
            var card = Card(Param(Params, "ehchandle"));
            if (card?.CardType != "HBA" && card?.CardType != "SMC-B")
                return Fault("Kein HBA und keine SMC-B mit dem Handle " + Param(Params, "ehchandle"));
            string pinType = Param(Params, "pintype") ?? (card.CardType == "HBA" ? "PIN.CH" : "PIN.SMC");
            var before = Pin(card, pinType);
            var pinResult = response == "UnblockPinResponse1" || before != PinStatusEnum.PINblocked ? PinResultEnum.OK : PinResultEnum.WASBLOCKED;
            var after = pinResult == PinResultEnum.OK ? Pin(card, pinType, next(before)) : before;
            // LeftTries is 3 unless the PIN is blocked, and it never falls, because verifying
            // accepts any PIN. With a real card, a wrong PIN makes verification fail and lowers
            // the remaining tries, until the card blocks the PIN.
            var status = new Dictionary<string, object> { ["Status"] = new { Result = "OK" }, ["PinStatus"] = (int)after, ["LeftTries"] = after == PinStatusEnum.PINblocked ? 0 : 3 };
            if (response == null)
                return Result("GetPinStatusResponse", status);
            status["PinResult"] = (int)pinResult;
            return Result(response.TrimEnd('1'), new Dictionary<string, object> { [response] = status });
        }

        public string Connector_CardPinStatus(ClientTransferParams Params) => PinOperation(Params, null, s => s);

        public string Connector_CardVerifyPin(ClientTransferParams Params) => PinOperation(Params, "VerifyPinResponse1", s => PinStatusEnum.VerificationOK);

        public string Connector_CardChangePin(ClientTransferParams Params) => PinOperation(Params, "ChangePinResponse1", s => PinStatusEnum.VerificationOK);

        public string Connector_CardUnblockPin(ClientTransferParams Params) => PinOperation(Params, "UnblockPinResponse1", s => PinStatusEnum.PINverifiable);

        public string Connector_CardEnablePin(ClientTransferParams Params) => PinOperation(Params, "EnablePinResponse1", s => PinStatusEnum.PINverifiable);

        public string Connector_CardDisablePin(ClientTransferParams Params) => PinOperation(Params, "DisablePinResponse1", s => PinStatusEnum.DISABLED);
        #endregion

        #region Signatures
        /// <summary>The stand-in's signature: SHA-256 over the data and the card's ICCSN.</summary>
        static byte[] Signature(byte[] data, Card card)
        {
            // No key or certificate takes part: the result is a plain hash that anyone holding the
            // data and the ICCSN could compute. A real connector makes its signatures with the
            // card's private key and wraps them in a signature format such as CMS.
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data.Concat(Encoding.ASCII.GetBytes(card.Iccsn)).ToArray());
        }

        /// <summary>Signs and remembers the signature with card and time.</summary>
        byte[] Sign(byte[] data, Card card)
        {
            var signature = Signature(data, card);
            signatures[Convert.ToBase64String(signature)] = Tuple.Create(card, DateTime.Now);
            return signature;
        }

        public SignFileResult SignFiles(SignFileParams sfp, string sign_cardhandle)
        {
            var card = string.IsNullOrEmpty(sign_cardhandle) && sfp.SignOptions?.UseSMCB == true ? Cards.FirstOrDefault(c => c.CardType == "SMC-B") : Card(sign_cardhandle);
            if (card?.CardType != "HBA" && card?.CardType != "SMC-B")
                return new SignFileResult { StatusCode = 1, Status = "Fehler", ExceptionText = "Keine Signaturkarte mit dem Handle " + sign_cardhandle, SignFileParams = sfp };
            // A document without data (a missing file) keeps the result it came with.
            foreach (var document in sfp.SignDocuments.Where(d => d.DataToSign != null))
                document.SignDocumentsResult = new SignDocumentsResult { Ok = true, SignedFileContent = Sign(document.DataToSign, card), Signer = card.CardHolderName, ICCSN = card.Iccsn };
            return new SignFileResult { Status = "OK", SignFileParams = sfp };
        }

        public VerifySignFileResult VerifySignFiles(VerifySignFileParams sfp)
        {
            foreach (var document in sfp.VerifySignDocuments)
            {
                Tuple<Card, DateTime> signer = null;
                // A signature counts as valid only if this service instance made it since it
                // started, because it must be found in the signatures map. A real connector checks
                // a signature against its certificate, whoever made it and whenever.
                bool ok = document.Signature != null && document.DataToVerify != null && signatures.TryGetValue(Convert.ToBase64String(document.Signature), out signer)
                    && Signature(document.DataToVerify, signer.Item1).SequenceEqual(document.Signature);
                document.VerifySignDocumentsResult = ok
                    ? new VerifySignDocumentsResult { Ok = true, VerifiedFileContent = document.DataToVerify, Signer = signer.Item1.CardHolderName, ICCSN = signer.Item1.Iccsn, SignDate = signer.Item2.ToString("s") }
                    : new VerifySignDocumentsResult { Ok = false, Error = "Signatur ungültig" };
            }
            return new VerifySignFileResult { Status = "OK", VerifySignFileParams = sfp };
        }

        string ComfortOperation(ClientTransferParams Params, string response, bool? activate)
        {
            var hba = Card(Param(Params, "ehchandle"));
            if (hba?.CardType != "HBA")
                return Fault("Kein HBA mit dem Handle " + Param(Params, "ehchandle"));
            if (activate == true)
                comfortSignatures[hba.CardHandle] = DateTime.Now;
            if (activate == false)
                comfortSignatures.Remove(hba.CardHandle);
            if (activate.HasValue)
                return Result(response, new { Status = new { Result = "OK" } });
            bool active = comfortSignatures.TryGetValue(hba.CardHandle, out var since);
            // CountRemaining stays at 250 however many signatures are made while comfort signature
            // is active. TimeRemaining keeps counting from the activation time and is never cut
            // off. ComfortSignatureStatus always reads ENABLED. With a real connector, each
            // signature made in comfort mode lowers the remaining count.
            return Result(response, new
            {
                Status = new { Result = "OK" },
                ComfortSignatureStatus = (int)ComfortSignatureStatusEnum.ENABLED,
                SessionInfo = new { SignatureMode = (int)(active ? SignatureModeEnum.COMFORT : SignatureModeEnum.PIN), CountRemaining = active ? 250 : 0, TimeRemaining = XmlConvert.ToString(active ? since.AddHours(24) - DateTime.Now : TimeSpan.Zero) }
            });
        }

        public string ActivateComfortSignature(ClientTransferParams Params) => ComfortOperation(Params, "ActivateComfortSignatureResponse", true);

        public string DeactivateComfortSignature(ClientTransferParams Params) => ComfortOperation(Params, "DeactivateComfortSignatureResponse", false);

        public string StatusComfortSignature(ClientTransferParams Params) => ComfortOperation(Params, "GetSignatureModeResponse", null);
        #endregion

        #region eRezept and eAU
        ERPData Prescription(string psid) => data.Prescriptions.FirstOrDefault(p => p.PrescriptionID == psid);

        public string GetERPbyWP(PrescriptionStatus prescriptionStatus) => JsonConvert.SerializeObject(data.Prescriptions.Where(p => p.WPId == Workplace && p.PrescriptionStatus == prescriptionStatus));

        public string GetERPStatus(string psid) => Prescription(psid) is ERPData erp ? JsonConvert.SerializeObject(new { erp.PrescriptionID, erp.PrescriptionStatus, erp.StatusText }) : null;

        public string GetERPData(string psid) => Prescription(psid) is ERPData erp ? JsonConvert.SerializeObject(erp) : null;

        public SendERPResult SignAndSendErp(List<string> psids, string sign_cardhandle)
        {
            var hba = Card(sign_cardhandle);
            if (hba?.CardType != "HBA")
                return new SendERPResult { StatusCode = 0xCD0002, Status = "Kein HBA mit dem Handle " + sign_cardhandle };
            var result = new SendERPResult { StatusCode = 0xCD0001, Status = "signiert und versendet" };
            foreach (var psid in psids)
            {
                var erp = Prescription(psid);
                if (erp == null)
                {
                    result.AddResult(psid, SendERPResultItemStatus.Unknown, "Verordnung nicht gefunden");
                    result.StatusCode = 0xCD0003;
                    result.Status = "nicht alle Verordnungen gefunden";
                    continue;
                }
                erp.SignDate = erp.ActivateDate = DateTime.Now;
                erp.SignerHBAICCSN = hba.Iccsn;
                erp.SignerHBAName = hba.CardHolderName;
                // The access code is derived from the hash of the prescription id, and nothing is
                // sent anywhere. With the real eRezept service, the access code is issued by the
                // eRezept Fachdienst, and signing submits the prescription there.
                erp.AccessCode = BitConverter.ToString(Sign(Encoding.UTF8.GetBytes(psid), hba)).Replace("-", "").ToLowerInvariant();
                erp.StatusText = "signiert und versendet";
                result.AddResult(psid, SendERPResultItemStatus.Unknown);
                result.SendERPResults.Last().IsOk = true;
            }
            return result;
        }

        public SendEAUResult SendAndSignEAU(byte[] eaudata, string sign_cardhandle, string receiverIK)
        {
            // Without a card handle the practice's SMC-B signs.
            var card = string.IsNullOrEmpty(sign_cardhandle) ? Cards.FirstOrDefault(c => c.CardType == "SMC-B") : Card(sign_cardhandle);
            if (receiverIK == null || receiverIK.Length != 9 || !receiverIK.All(char.IsDigit))
                return new SendEAUResult { StatusCode = 2, Status = "Fehler", ExceptionText = "Empfänger-IK ungültig: " + receiverIK };
            if (card?.CardType != "HBA" && card?.CardType != "SMC-B")
                return new SendEAUResult { StatusCode = 1, Status = "Fehler", ExceptionText = "Keine Signaturkarte mit dem Handle " + sign_cardhandle };
            if (eaudata == null || eaudata.Length == 0)
                return new SendEAUResult { StatusCode = 3, Status = "Fehler", ExceptionText = "Keine eAU-Daten" };
            // Nothing is sent to the receiver. The returned SignedData is the plain hash from
            // Sign, not a PKCS#7 structure, even though the file name ends in .p7s. A real eAU is
            // transmitted to the health insurer over KIM.
            return new SendEAUResult { Status = "versendet an " + receiverIK, SignedData = Sign(eaudata, card), SignedDataFileName = $"eAU_{receiverIK}_{DateTime.Now:yyyyMMddHHmmss}.p7s" };
        }
        #endregion

        #region KIM
        static DTO_KimAccountBase Base(DTO_KimAccount a) => new DTO_KimAccountBase { AccountId = a.AccountId, KimAddress = a.KimAddress, UseForEAU = a.UseForEAU, MailSignature = a.MailSignature };

        DTO_KimMailMessage Mail(string mailId) => mailId != null && mails.TryGetValue(mailId, out var mail) ? mail : throw new FaultException("Nachricht nicht gefunden: " + mailId);

        DTO_KimAccount Account(string address) => accounts.Values.FirstOrDefault(a => string.Equals(a.KimAddress, address, StringComparison.OrdinalIgnoreCase));

        public KimAccountBaseResult NewKimAccount(DTO_KimAccount account)
        {
            account.AccountId = (account.AccountId != null && accounts.ContainsKey(account.AccountId) ? account.AccountId : Account(account.KimAddress)?.AccountId) ?? Guid.NewGuid().ToString();
            account.WorkplaceId = account.WorkplaceId ?? new List<string>();
            accounts[account.AccountId] = account;
            return new KimAccountBaseResult { StatusCode = KimStatusCode.SUCCESS, KimAccounts = { Base(account) } };
        }

        /// <summary>Without all, only the accounts of the caller's workplace and those bound to none.</summary>
        public KimAccountBaseResult GetKimAccounts(bool all) => new KimAccountBaseResult
        {
            StatusCode = KimStatusCode.SUCCESS,
            KimAccounts = accounts.Values.Where(a => all || a.WorkplaceId.Count == 0 || a.WorkplaceId.Contains(Workplace)).Select(Base).ToList()
        };

        public KimAccountResult GetKimAccount(string accountid) => accountid != null && accounts.TryGetValue(accountid, out var account)
            ? new KimAccountResult { StatusCode = KimStatusCode.SUCCESS, KimAccounts = { account } }
            : new KimAccountResult { StatusCode = KimStatusCode.AccountNotFound };

        public KimAccountBaseResult CheckKimAccount(string kimAdress, string password, bool addwp)
        {
            var account = Account(kimAdress);
            if (account == null)
                return new KimAccountBaseResult { StatusCode = KimStatusCode.AccountNotFound };
            var result = new KimAccountBaseResult { KimAccounts = { Base(account) } };
            if (!passwords.TryGetValue(account.AccountId, out var saved))
                result.StatusCode = KimStatusCode.AccountFound_NoPasswordSaved;
            else if (saved != password)
                result.StatusCode = KimStatusCode.AccountFound_WrongPassword;
            else
            {
                result.StatusCode = KimStatusCode.AccountFound_PasswordSaved;
                if (addwp && Workplace != null && !account.WorkplaceId.Contains(Workplace))
                    account.WorkplaceId.Add(Workplace);
            }
            return result;
        }

        public KimResultBase SetKimAccountPassword(string accountid, string password)
        {
            if (accountid == null || !accounts.ContainsKey(accountid))
                return new KimResultBase { StatusCode = KimStatusCode.AccountNotFound };
            passwords[accountid] = password;
            return new KimResultBase { StatusCode = KimStatusCode.SUCCESS };
        }

        public KimAccountBaseResult RemoveKimAccount(string accountid)
        {
            if (accountid == null || !accounts.Remove(accountid))
                return new KimAccountBaseResult { StatusCode = KimStatusCode.AccountNotFound };
            passwords.Remove(accountid);
            return new KimAccountBaseResult { StatusCode = KimStatusCode.SUCCESS };
        }

        public CheckKimAdressResult CheckKimAdress(DTO_KimAddress _KimAddress)
        {
            try
            {
                new MailAddress(_KimAddress.Address);
            }
            catch (Exception)
            {
                return new CheckKimAdressResult { StatusCode = KimStatusCode.addressCheckFailure, Address = _KimAddress };
            }
            var entry = data.Directory.FirstOrDefault(d => string.Equals(d.KimAddress, _KimAddress.Address, StringComparison.OrdinalIgnoreCase));
            if (entry == null && Account(_KimAddress.Address) == null)
                return new CheckKimAdressResult { StatusCode = KimStatusCode.addressNotFound, Address = _KimAddress };
            return new CheckKimAdressResult { StatusCode = KimStatusCode.addressChecked, Address = new DTO_KimAddress { Address = _KimAddress.Address, DisplayName = entry != null ? (entry.PraxisKlinik ?? entry.Name) : _KimAddress.DisplayName } };
        }

        public LDAPSearchResults LDAPSearch(DTO_LDAPSearch ldapsuche)
        {
            // Every field given in the search must be part of the entry's field.
            var fields = typeof(DTO_LDAPSearch).GetProperties();
            // The search runs over the directory of cards.json, matching substrings without regard
            // to case. Real KIM address searches go to the TI directory service.
            var found = data.Directory.Where(d => fields.All(f => string.IsNullOrEmpty((string)f.GetValue(ldapsuche)) || ((string)f.GetValue(d) ?? "").IndexOf((string)f.GetValue(ldapsuche), StringComparison.OrdinalIgnoreCase) >= 0));
            return new LDAPSearchResults { StatusCode = KimStatusCode.searchCompletedOK, SuchParameter = ldapsuche, SearchResults = found.Select(d => (DTO_LDAPSearch)d.Clone()).ToList() };
        }

        public NewKimMailResult NewKimMail(DTO_KimMailMessageBase kimMailMessage)
        {
            if (kimMailMessage.AccountId == null || !accounts.ContainsKey(kimMailMessage.AccountId))
                return new NewKimMailResult { StatusCode = KimStatusCode.AccountNotFound };
            var mail = JsonConvert.DeserializeObject<DTO_KimMailMessage>(JsonConvert.SerializeObject(kimMailMessage));
            mail.MailId = mail.MailId != null && mails.ContainsKey(mail.MailId) ? mail.MailId : Guid.NewGuid().ToString();
            mail.Attachments = mails.TryGetValue(mail.MailId, out var saved) ? saved.Attachments : new List<DTO_KimMailAttachment>();
            mail.Date = DateTime.Now;
            mails[mail.MailId] = mail;
            return new NewKimMailResult { StatusCode = KimStatusCode.messageSaved, MailMessage = mail };
        }

        public UploadAttachmentResult UploadAttachment(DTO_KimMailAttachmentData kimMailAttachment)
        {
            var mail = Mail(kimMailAttachment.MailID);
            kimMailAttachment.AttachmentID = Guid.NewGuid().ToString();
            kimMailAttachment.Size = Convert.FromBase64String(kimMailAttachment.DataBase64 ?? "").Length;
            attachments[kimMailAttachment.AttachmentID] = kimMailAttachment;
            var attachment = new DTO_KimMailAttachment { AttachmentID = kimMailAttachment.AttachmentID, MailID = mail.MailId, Filename = kimMailAttachment.Filename, Size = kimMailAttachment.Size };
            mail.Attachments.Add(attachment);
            return new UploadAttachmentResult { StatusCode = KimStatusCode.SUCCESS, MailAttachment = attachment };
        }

        public DownloadAttachmentResult DownloadAttachment(string AttachmentID) => AttachmentID != null && attachments.TryGetValue(AttachmentID, out var attachment)
            ? new DownloadAttachmentResult { StatusCode = KimStatusCode.Mail_DownloadAnhang, Attachment = attachment }
            : throw new FaultException("Anhang nicht gefunden: " + AttachmentID);

        public KimResultBase SetMailStatus(string mailId, KimMailMessageStatus status)
        {
            Mail(mailId).Status = status;
            return new KimResultBase { StatusCode = KimStatusCode.mailStatusSet };
        }

        public KimResultBase DeleteMail(string mailId)
        {
            Mail(mailId).Status = KimMailMessageStatus.DELETED;
            return new KimResultBase { StatusCode = KimStatusCode.SUCCESS };
        }

        public GetMailResult GetKimMailbyID(string mailId) => new GetMailResult { StatusCode = KimStatusCode.SUCCESS, MailMessage = new List<DTO_KimMailMessage> { Mail(mailId) } };

        public GetMailResult FetchMails(string accountid, KimMailMessageStatus status) => accountid != null && accounts.ContainsKey(accountid)
            ? new GetMailResult { StatusCode = KimStatusCode.SUCCESS, MailMessage = mails.Values.Where(m => m.AccountId == accountid && m.Status == status).ToList() }
            : new GetMailResult { StatusCode = KimStatusCode.AccountNotFound, MailMessage = new List<DTO_KimMailMessage>() };

        /// <summary>
        /// Sends the mail. A copy for each recipient that is an account here waits until that
        /// account receives (SendReceiveMailsForAccount).
        /// </summary>
        public KimResultBase SendMail(string mailId)
        {
            var mail = Mail(mailId);
            mail.Status = KimMailMessageStatus.SENT;
            mail.Direction = KimMailMessageDirection.outgoing;
            mail.Date = DateTime.Now;
            // Only recipients that are accounts of this service receive a copy; other addresses
            // get nothing, and the result is still mailSent. Real KIM mail leaves through the KIM
            // mail server to any recipient in the TI.
            foreach (var recipient in new[] { mail.RecipientAddress, mail.CCAddress, mail.BCCAddress }.Where(l => l != null).SelectMany(l => l).Select(r => Account(r.Address)).Where(a => a != null))
            {
                var copy = JsonConvert.DeserializeObject<DTO_KimMailMessage>(JsonConvert.SerializeObject(mail));
                copy.MailId = Guid.NewGuid().ToString();
                copy.AccountId = recipient.AccountId;
                copy.Status = KimMailMessageStatus.INBOX;
                copy.Direction = KimMailMessageDirection.incoming;
                delivered.Add(copy);
            }
            return new KimResultBase { StatusCode = KimStatusCode.mailSent };
        }

        public SendReceiveMailsForAccountResult SendReceiveMailsForAccount(string accountid)
        {
            if (accountid == null || !accounts.ContainsKey(accountid))
                return new SendReceiveMailsForAccountResult { StatusCode = KimStatusCode.AccountNotFound };
            var result = new SendReceiveMailsForAccountResult { StatusCode = KimStatusCode.SUCCESS };
            result.SendResult.StatusCode = result.ReceiveResult.StatusCode = KimStatusCode.SUCCESS;
            foreach (var mail in mails.Values.Where(m => m.AccountId == accountid && m.Status == KimMailMessageStatus.readyToSend).ToList())
                result.SendResult.SendResults[mail.MailId] = SendMail(mail.MailId).StatusCode == KimStatusCode.mailSent ? SendMailStatus.Sended : SendMailStatus.Failed;
            foreach (var mail in delivered.Where(m => m.AccountId == accountid).ToList())
            {
                mails[mail.MailId] = mail;
                delivered.Remove(mail);
                result.ReceiveResult.ReceiveResults[mail.MailId] = ReceiveMailStatus.Received;
            }
            return result;
        }

        public ReceiveMailsForAccountResult ReceiveMailsForAccount(string accountid) => SendReceiveMailsForAccount(accountid).ReceiveResult;

        public SendMailsForAccountResult SendMailsForAccount(string accountid) => SendReceiveMailsForAccount(accountid).SendResult;
        #endregion

        #region Task-based forms of the contract (Mono's service dispatches the synchronous ones)
        public Task<string> RegisterClientAsync(string workplace) => Task.FromResult(RegisterClient(workplace));
        public Task UnRegisterClientAsync() { UnRegisterClient(); return Task.CompletedTask; }
        public Task<bool> EventRegisterAsync(string eventname) => Task.FromResult(EventRegister(eventname));
        public Task<string> PingAsync() => Task.FromResult(Ping());
        public Task<DTO_ConnectorInfo> ConnectorInfoAsync() => Task.FromResult(ConnectorInfo());
        public Task<string> Connector_StatusAsync() => Task.FromResult(Connector_Status());
        public Task<string> Connector_InitAsync(int flags) => Task.FromResult(Connector_Init(flags));
        public Task<ProxyVersion> ProxyVersionAsync() => Task.FromResult(ProxyVersion());
        public Task<EGKCardData> ReadCardDataAsync(string vsid) => Task.FromResult(ReadCardData(vsid));
        public Task<List<string>> FetchCardDataAsync(DateTime dateTime) => Task.FromResult(FetchCardData(dateTime));
        public Task<List<EGKCardInfo>> FetchCardInfoAsync(DateTime dateTime) => Task.FromResult(FetchCardInfo(dateTime));
        public Task<string> Connector_CardsAsync() => Task.FromResult(Connector_Cards());
        public Task<string> Connector_CardVerifyPinAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardVerifyPin(Params));
        public Task<string> Connector_CardChangePinAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardChangePin(Params));
        public Task<string> Connector_CardUnblockPinAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardUnblockPin(Params));
        public Task<string> Connector_CardPinStatusAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardPinStatus(Params));
        public Task<string> Connector_CardEnablePinAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardEnablePin(Params));
        public Task<string> Connector_CardDisablePinAsync(ClientTransferParams Params) => Task.FromResult(Connector_CardDisablePin(Params));
        public Task<string> Connector_ReaderAsync() => Task.FromResult(Connector_Reader());
        public Task<string> Connector_ReadCardAsync(ClientTransferParams Params) => Task.FromResult(Connector_ReadCard(Params));
        public Task<KimAccountResult> GetKimAccountAsync(string accountid) => Task.FromResult(GetKimAccount(accountid));
        public Task<KimAccountBaseResult> GetKimAccountsAsync(bool all) => Task.FromResult(GetKimAccounts(all));
        public Task<KimAccountBaseResult> NewKimAccountAsync(DTO_KimAccount account) => Task.FromResult(NewKimAccount(account));
        public Task<KimAccountBaseResult> CheckKimAccountAsync(string kimAdress, string password, bool addwp) => Task.FromResult(CheckKimAccount(kimAdress, password, addwp));
        public Task<KimAccountBaseResult> RemoveKimAccountAsync(string accountid) => Task.FromResult(RemoveKimAccount(accountid));
        public Task<KimResultBase> SetKimAccountPasswordAsync(string accountid, string password) => Task.FromResult(SetKimAccountPassword(accountid, password));
        public Task<CheckKimAdressResult> CheckKimAdressAsync(DTO_KimAddress _KimAddress) => Task.FromResult(CheckKimAdress(_KimAddress));
        public Task<NewKimMailResult> NewKimMailAsync(DTO_KimMailMessageBase kimMailMessage) => Task.FromResult(NewKimMail(kimMailMessage));
        public Task<GetMailResult> GetKimMailbyIDAsync(string mailId) => Task.FromResult(GetKimMailbyID(mailId));
        public Task<KimResultBase> SetMailStatusAsync(string mailId, KimMailMessageStatus status) => Task.FromResult(SetMailStatus(mailId, status));
        public Task<KimResultBase> SendMailAsync(string mailId) => Task.FromResult(SendMail(mailId));
        public Task<KimResultBase> DeleteMailAsync(string mailId) => Task.FromResult(DeleteMail(mailId));
        public Task<SendReceiveMailsForAccountResult> SendReceiveMailsForAccountAsync(string accountid) => Task.FromResult(SendReceiveMailsForAccount(accountid));
        public Task<ReceiveMailsForAccountResult> ReceiveMailsForAccountAsync(string accountid) => Task.FromResult(ReceiveMailsForAccount(accountid));
        public Task<SendMailsForAccountResult> SendMailsForAccountAsync(string accountid) => Task.FromResult(SendMailsForAccount(accountid));
        public Task<GetMailResult> FetchMailsAsync(string accountid, KimMailMessageStatus status) => Task.FromResult(FetchMails(accountid, status));
        public Task<UploadAttachmentResult> UploadAttachmentAsync(DTO_KimMailAttachmentData kimMailAttachment) => Task.FromResult(UploadAttachment(kimMailAttachment));
        public Task<DownloadAttachmentResult> DownloadAttachmentAsync(string AttachmentID) => Task.FromResult(DownloadAttachment(AttachmentID));
        public Task<LDAPSearchResults> LDAPSearchAsync(DTO_LDAPSearch ldapsuche) => Task.FromResult(LDAPSearch(ldapsuche));
        public Task<SendEAUResult> SendAndSignEAUAsync(byte[] eaudata, string sign_cardhandle, string receiverIK) => Task.FromResult(SendAndSignEAU(eaudata, sign_cardhandle, receiverIK));
        public Task<SendERPResult> SignAndSendErpAsync(List<string> psids, string sign_cardhandle) => Task.FromResult(SignAndSendErp(psids, sign_cardhandle));
        public Task<string> GetERPStatusAsync(string psid) => Task.FromResult(GetERPStatus(psid));
        public Task<string> GetERPDataAsync(string psid) => Task.FromResult(GetERPData(psid));
        public Task<string> GetERPbyWPAsync(PrescriptionStatus prescriptionStatus) => Task.FromResult(GetERPbyWP(prescriptionStatus));
        public Task<SignFileResult> SignFilesAsync(SignFileParams sfp, string sign_cardhandle) => Task.FromResult(SignFiles(sfp, sign_cardhandle));
        public Task<VerifySignFileResult> VerifySignFilesAsync(VerifySignFileParams sfp) => Task.FromResult(VerifySignFiles(sfp));
        public Task<string> ActivateComfortSignatureAsync(ClientTransferParams Params) => Task.FromResult(ActivateComfortSignature(Params));
        public Task<string> DeactivateComfortSignatureAsync(ClientTransferParams Params) => Task.FromResult(DeactivateComfortSignature(Params));
        public Task<string> StatusComfortSignatureAsync(ClientTransferParams Params) => Task.FromResult(StatusComfortSignature(Params));
        #endregion
    }
}
