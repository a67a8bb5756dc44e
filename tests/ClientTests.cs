/*
 * Runs the proxy client end to end against a separate service process that the test fixture
 * starts. StandInFixture launches that process once for the test class, under the mono launcher
 * when the Mono runtime is detected. It waits for the process to print a "listening" line, primes
 * the contract lookup, then registers and unregisters once, so the shared ProxyClient is connected
 * but idle. Each test drives the shared client through one area: registration events, connector
 * status, cards, PINs, signatures, prescriptions, KIM accounts or mail. Because later tests reuse
 * the same process and client, tests undo the server state they change in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.API.Proxy;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.ConnectorClasses;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyServiceClient;
using Lanmeria.TIProxyServiceClient.TIProxyService;
using Newtonsoft.Json;
using Stubs.Din66003;
using TI;
using TI.StaticClasses;
using Xunit;
using static Lanmeria.TIProxyService.Lib.ENUM.TIEnums;

namespace Lanmeria.Tests
{
    /// <summary>
    /// Starts the TI proxy service stand-in (stubs/TIProxyService) and holds one ProxyClient for
    /// all tests, which make one call at a time on it.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// The child process. Its standard input takes console commands through TypeLine, and its
        /// standard output is read for the startup line and then drained in the background.
        /// </summary>
        readonly Process standIn;
        /// <summary>
        /// xUnit builds the fixture once for the class and passes it to every test constructor, so
        /// registration, event subscriptions and service state on this client carry over from one
        /// test to the next.
        /// </summary>
        public readonly ProxyClient Client = new ProxyClient();

        public StandInFixture()
        {
            // CodeBase is a file URI, so it is turned into a local path before its folder is
            // taken; the service executable is then located relative to this folder.
            string dir = Path.GetDirectoryName(new Uri(typeof(StandInFixture).Assembly.CodeBase).LocalPath);
            // Climbs four levels from the test output folder and reuses the name of that folder's
            // parent as the configuration folder. For a dir of repo/tests/bin/Debug/net48,
            // Parent.Name is "Debug" and the result is
            // repo/stubs/TIProxyService/bin/Debug/net48/TIProxyService.exe.
            string exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", "stubs", "TIProxyService", "bin", new DirectoryInfo(dir).Parent.Name, "net48", "TIProxyService.exe"));
            // The type Mono.Runtime only resolves under Mono. In that case the executable cannot
            // be started directly, so mono is the program and the quoted exe path is its argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Redirecting the streams needs UseShellExecute false. Output is redirected so startup
            // can be detected, and input so TypeLine can send commands.
            standIn = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            string line;
            // Consumes output until a line containing "listening". ReadLine returns null only when
            // the stream has closed, which means the process ended before it was ready.
            while ((line = standIn.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null)
                throw new InvalidOperationException("The TI proxy service stand-in did not start: " + exe);
            // After the startup wait nobody reads stdout any more, so a background read empties
            // the pipe and the child never blocks on a full buffer.
            Task.Run(() => standIn.StandardOutput.ReadToEnd());
            // Mono looks the endpoint's contract up by scanning the loaded assemblies; the scan
            // fails on the program's WPF types (TI.exe) and skips an assembly once scanned, so a
            // failed first lookup is followed by one that finds it.
            for (int i = 0; i < 3; i++)
                try
                {
                    // Constructing the duplex client forces the contract lookup. Abort drops the
                    // channel without contacting the service, and break stops the retries at the
                    // first success, so at most three tries are made.
                    new ProxyClientTransferClient(new InstanceContext(new ProxyClientTransferCallbackImpl())).Abort();
                    break;
                }
                catch (ReflectionTypeLoadException) { }
            // Registering connects the client; unregistering stops its keep-alive timer, so no
            // ping runs between the tests' calls.
            Client.RegisterClient("WP1");
            Client.UnRegisterClient();
        }

        /// <summary>Types a line on the stand-in's console.</summary>
        public void TypeLine(string line) => standIn.StandardInput.WriteLine(line);

        public void Dispose()
        {
            // The channel ends with the stand-in; ProxyClient's finalizer would Close() it, which
            // blocks for a minute under Mono.
            GC.SuppressFinalize(Client);
            // Kill ends the process without a graceful shutdown. WaitForExit then blocks until it
            // is really gone, so the executable and its listening port are released when Dispose
            // returns.
            standIn.Kill();
            standIn.WaitForExit();
        }
    }

    /// <summary>
    /// IClassFixture gives every test in this class the same StandInFixture. xUnit runs the tests
    /// of one class one after another, which the shared client depends on.
    /// </summary>
    public class ClientTests : IClassFixture<StandInFixture>
    {
        static ClientTests()
        {
            // A static constructor runs once, before the first test instance is created. The
            // provider is then registered with Encoding for all tests, including the card-data
            // decoding they trigger.
            Encoding.RegisterProvider(new Din66003EncodingProvider());
        }

        readonly ProxyClient client;
        readonly StandInFixture standIn;

        public ClientTests(StandInFixture fixture)
        {
            client = fixture.Client;
            standIn = fixture;
        }

        /// <summary>
        /// Parses a service answer. When valid is false the test fails with the raw JSON as its
        /// message, so a failure shows the service's own error. Otherwise the parsed value is
        /// returned for dynamic access through value.Result.
        /// </summary>
        static ResultValue Result(string json)
        {
            var result = ResultValue.ResultValueFromString(json);
            Assert.True(result.valid, json);
            return result;
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or the deadline passes; the default of 5
        /// seconds allows about 100 polls. The final Assert evaluates the condition once more, so
        /// one that turns true at the deadline still passes and a timeout fails the test.
        /// </summary>
        static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < until)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// The connector calls take a key/value dictionary. Card fills in only the "ehchandle" key,
        /// and tests add further keys to it when they need them.
        /// </summary>
        static Dictionary<string, string> Card(string handle) => new Dictionary<string, string> { { "ehchandle", handle } };

        [Fact]
        public async Task RegisterClient_RegistersWorkplaceAndRaisesCardsAndStatus()
        {
            // Events arrive from the client's callbacks, possibly on other threads than the test,
            // so thread-safe queues collect them while the test polls.
            var cards = new ConcurrentQueue<CardEventArgs>();
            var status = new ConcurrentQueue<StatusMessageEventArgs>();
            var secondStatus = new ConcurrentQueue<StatusMessageEventArgs>();
            EventHandler<CardEventArgs> onCard = (s, e) => cards.Enqueue(e);
            EventHandler<StatusMessageEventArgs> onStatus = (s, e) => status.Enqueue(e);
            // a second subscriber: every attached handler gets each status
            EventHandler<StatusMessageEventArgs> onSecondStatus = (s, e) => secondStatus.Enqueue(e);
            client.CardInserted += onCard;
            client.StatusMessage += onStatus;
            client.StatusMessage += onSecondStatus;
            try
            {
                // The registration answer comes back synchronously. The card and status callbacks
                // it causes arrive later, which is why the queues are only checked through WaitFor
                // below.
                var registration = Result(client.RegisterClient("WP1"));
                Assert.Equal("RegisterClientResponse", registration.ValueResultType);
                Assert.Equal("ClientSystem1/WP1", (string)registration.value.Result.ClientId);
                Assert.Equal(RegisterClientStatus.OK, (RegisterClientStatus)(int)registration.value.Result.Status);

                // Waits for all four inserted-card events and for the register status on both
                // subscribers before any event is inspected.
                WaitFor(() => cards.Count == 4 && status.Any(s => s.Reason == StatusMessageReason.smrClientRegister)
                    && secondStatus.Any(s => s.Reason == StatusMessageReason.smrClientRegister));
                // Card events arrive in no guaranteed order, so the types are sorted before they
                // are compared. The Cards test instead relies on the list order of ConnectorCards.
                Assert.Equal(new[] { "EGK", "HBA", "KVK", "SMC-B" }, cards.Select(c => c.CardType).OrderBy(t => t));
                var egk = cards.Single(c => c.CardType == "EGK");
                Assert.Equal(("Erika Mustermann", "X110411675", "EGK-1", "CT-1", "1"), (egk.CardHolderName, egk.KVNR, egk.CardHandle, egk.CtID, egk.SlotID));
                Assert.Equal(new DateTime(2029, 12, 31), egk.CertExpirationDate);
                Assert.Equal(DateTime.Today, egk.InsertTime.Date);
                // The register status message carries the RegisterClientResponse as JSON, which
                // must match the synchronous answer above.
                var registered = JsonConvert.DeserializeObject<RegisterClientResponse>(status.First(s => s.Reason == StatusMessageReason.smrClientRegister).message);
                Assert.Equal(("ClientSystem1/WP1", RegisterClientStatus.OK), (registered.ClientId, registered.Status));
            }
            finally
            {
                // Runs even when an assertion fails, so the next test finds the shared client
                // unregistered. Detaching the handlers stops these queues from collecting events
                // raised by later tests.
                client.UnRegisterClient();
                client.CardInserted -= onCard;
                client.StatusMessage -= onStatus;
                client.StatusMessage -= onSecondStatus;
            }
            // The workplace is gone from the service: it lists no prescriptions for the client.
            Assert.Equal("[]", await client.GetERPbyWPAsync(PrescriptionStatus.Live));
        }

        [Fact]
        public async Task Connector_StatusInfoInitAndProxyVersion()
        {
            var status = Result(client.ConnectorStatus());
            Assert.Equal("ConnectorInitStatus", status.ValueResultType);
            // value.Result is dynamic. Its ToString yields the JSON of the status, which is
            // deserialized into the typed class so the flags and endpoint list can be checked.
            ConnectorInitStatusBase connector = JsonConvert.DeserializeObject<ConnectorInitStatusBase>(status.value.Result.ToString());
            Assert.True(connector.ConnectorOK && connector.VPNTI_Online && connector.SMCBValid);
            Assert.Equal("Praxis Dr. Hanna Arzt", connector.CurrentSMCB.cardholdername);
            Assert.All(connector.ConnectedEndpoints, e => Assert.Equal(ConnectorInitStatusBase.ConnectorEndpointStatus.OK, e.Status));

            Assert.Equal("TI-Konnektor (Stand-in)", (await client.ConnectorInfoAsync()).ProductInformation.ProductName);
            // ConnectorInit answers with the same result type as ConnectorStatus. Only the type is
            // checked here, not the content.
            Assert.Equal("ConnectorInitStatus", Result(client.ConnectorInit(0)).ValueResultType);
            var version = await client.GetProxyVersionAsync();
            Assert.Equal(("Mandant1", "ClientSystem1"), (version.Mandant, version.ClientsystemId));
            Assert.Contains(version.UsedAssemblys, a => a.AssemblyName == "TIProxyService.Lib");
        }

        [Fact]
        public async Task Cards_ListReadAndStoredData()
        {
            // ConnectorCards returns JSON whose Result is a list. Each dynamic entry is wrapped in
            // CardDataItem, and the service's list order is asserted next.
            var cards = ((IEnumerable<dynamic>)Result(client.ConnectorCards()).value.Result).Select(c => new CardDataItem(c)).ToList();
            Assert.Equal(new[] { "EGK", "KVK", "HBA", "SMC-B" }, cards.Select(c => c.CardType));
            // Index 2 is the HBA, according to the order asserted in the line before.
            Assert.Equal(("Dr. Hanna Arzt", "CT-2", "1"), (cards[2].Name, cards[2].Terminal, cards[2].Slot));
            Assert.Equal(2, ((IEnumerable<dynamic>)Result(await client.ConnectorTerminalsAsync()).value.Result).Count());

            var parameters = Card("EGK-1");
            // The flags are passed as the strings "True", because every parameter value in this
            // dictionary is a string.
            parameters.Add("readonlinereceipt", "True");
            parameters.Add("performonlinecheck", "True");
            var vsd = Result(await client.ConnectorReadCardAsync(parameters));
            Assert.Equal("ReadVSDResponse", vsd.ValueResultType);
            // Each field of the answer is packed text. Decompress2String unpacks it into the XML
            // that EGKCardData parses; LibTests shows the packing as GZip data in base64.
            var egk = new EGKCardData(CardDataDecompressHelper.Decompress2String(vsd.value.Result.PersoenlicheVersichertendaten.ToString()),
                CardDataDecompressHelper.Decompress2String(vsd.value.Result.AllgemeineVersicherungsdaten.ToString()),
                CardDataDecompressHelper.Decompress2String(vsd.value.Result.GeschuetzteVersichertendaten.ToString()),
                CardDataDecompressHelper.Decompress2String(vsd.value.Result.Pruefungsnachweis.ToString()));
            Assert.Equal(("X110411675", "Mustermann", "Erika", new DateTime(1964, 8, 12), "109500969"), (egk.VersichertenID, egk.Name, egk.Vorname, egk.Geburtsdatum, egk.KostentraegerKostentraegerkennung));
            Assert.Equal(PNErgebnis.KEINE_AKTUALISIERUNG_ERFORDERLICH, egk.PNStatus);

            // A KVK is read with the "kvkhandle" key instead of "ehchandle", and the answer type
            // differs accordingly. ReadCard_WrongHandle checks that mixing the keys fails.
            var kvk = Result(await client.ConnectorReadCardAsync(new Dictionary<string, string> { { "kvkhandle", "KVK-1" } }));
            Assert.Equal("ReadKVKResponse", kvk.ValueResultType);
            var kvkData = new KVKKartenDaten(kvk.value.Result.KVK.ToString()).KvkDaten;
            Assert.Equal(("Jörg", "Kühn", "1234567890", "01021970"), (kvkData.Vorname, kvkData.Familienname, kvkData.Versichertennummer, kvkData.Geburtsdatum));

            // ReadCardData looks data up by insurance number, and the FetchCard calls take a date.
            // Both see data the service holds for the eGK, and Single demands exactly one record.
            Assert.Equal("Mustermann", client.ReadCardData("X110411675").Name);
            Assert.Equal("X110411675", (await client.FetchCardDataAsync(new DateTime(1000, 1, 1))).Single().VersichertenID);
            Assert.Equal("Erika", (await client.FetchCardInfoAsync(new DateTime(1000, 1, 1))).Single().Vorname);
        }

        [Fact]
        public void CardPulledAndPutBack_RaisesCardRemovedAndListsIt()
        {
            var removed = new ConcurrentQueue<CardEventArgs>();
            EventHandler<CardEventArgs> onRemoved = (s, e) => removed.Enqueue(e);
            client.CardRemoved += onRemoved;
            // Registration is needed here because card events reach only a registered client; it
            // is undone in the finally block.
            client.RegisterClient("WP1");
            try
            {
                // The console command makes the service raise the removal event. The event arrives
                // asynchronously, so the test then waits for it.
                standIn.TypeLine("remove KVK-1");
                WaitFor(() => removed.Count == 1);
                Assert.Equal(("KVK-1", "KVK"), (removed.Single().CardHandle, removed.Single().CardType));
                // ConnectorCards returns the raw JSON string, so this check is a substring search
                // for the handle.
                Assert.DoesNotContain("KVK-1", client.ConnectorCards());
            }
            finally
            {
                // Putting the card back restores the four-card state other tests expect. Waiting
                // until the list shows it again ensures the reinsertion is complete before
                // unregistering.
                standIn.TypeLine("insert KVK-1");
                WaitFor(() => client.ConnectorCards().Contains("KVK-1"));
                client.UnRegisterClient();
                client.CardRemoved -= onRemoved;
            }
        }

        [Theory]
        [InlineData("HBA-1", "PIN.CH")]
        [InlineData("SMCB-1", null)]
        public async Task Pin_StatusUnblockVerifyChange(string handle, string pinType)
        {
            var parameters = Card(handle);
            // The SMC-B case passes no "pintype" key at all, rather than a null value, so the
            // call's behaviour without that key is covered.
            if (pinType != null)
                parameters.Add("pintype", pinType);
            var status = Result(await client.ConnectorPinStatusAsync(parameters));
            // A fresh card starts with three tries left.
            Assert.Equal(3, (int)status.value.Result.LeftTries);

            // Runs unblock, verify and change in sequence on the same card. Each answer's inner
            // response object carries a PinResult, where 1 is the name OK (see LibTests), together
            // with the PIN state.
            var unblock = Result(client.ConnectorUnblockPin(parameters)).value.Result.UnblockPinResponse1;
            Assert.Equal((1, PinStatusEnum.PINverifiable), (Convert.ToInt32(unblock.PinResult), (PinStatusEnum)(int)unblock.PinStatus));
            var verify = Result(await client.ConnectorVerifyPinAsync(parameters)).value.Result.VerifyPinResponse1;
            Assert.Equal((1, PinStatusEnum.VerificationOK), (Convert.ToInt32(verify.PinResult), (PinStatusEnum)(int)verify.PinStatus));
            var change = Result(await client.ConnectorChangePinAsync(parameters)).value.Result.ChangePinResponse1;
            Assert.Equal("OK", (string)change.Status.Result);
            // The final status query shows that the change left the PIN verified. State is kept
            // per card in the service, which is why the two theory cases use different cards.
            Assert.Equal(PinStatusEnum.VerificationOK, (PinStatusEnum)(int)Result(client.ConnectorPinStatus(parameters)).value.Result.PinStatus);
        }

        [Fact]
        public async Task ComfortSignature_EnableStatusDisable()
        {
            Result(await client.ConnectorEnableComfortSignatureAsync(Card("HBA-1")));
            var enabled = Result(await client.ConnectorSignatureStatusAsync(Card("HBA-1")));
            Assert.Equal("GetSignatureModeResponse", enabled.ValueResultType);
            Assert.Equal(ComfortSignatureStatusEnum.ENABLED, (ComfortSignatureStatusEnum)(int)enabled.value.Result.ComfortSignatureStatus);
            Assert.Equal(SignatureModeEnum.COMFORT, (SignatureModeEnum)(int)enabled.value.Result.SessionInfo.SignatureMode);
            // TimeRemaining is an xs:duration string, so XmlConvert parses it. Right after
            // enabling, more than 23 hours must remain.
            Assert.True(XmlConvert.ToTimeSpan((string)enabled.value.Result.SessionInfo.TimeRemaining) > TimeSpan.FromHours(23));

            // Disabling returns the session to PIN mode, which also leaves HBA-1 in that mode for
            // the other tests.
            Result(await client.ConnectorDisableComfortSignatureAsync(Card("HBA-1")));
            var disabled = Result(await client.ConnectorSignatureStatusAsync(Card("HBA-1")));
            Assert.Equal(SignatureModeEnum.PIN, (SignatureModeEnum)(int)disabled.value.Result.SessionInfo.SignatureMode);
        }

        [Fact]
        public async Task SignFiles_ThenVerifySignedFiles()
        {
            byte[] letter = Encoding.UTF8.GetBytes("Arztbrief");
            // SignFiles receives the documents together with the handle of the signing card, and
            // it reports the result of each document inside the returned parameters.
            var signed = await client.SignFiles(new SignFileParams { SignOptions = new SignOptions(), SignDocuments = new[] { new SignDocuments { Id = "1", Filename = "brief.txt", DataToSign = letter } } }, "HBA-1");
            Assert.Equal(0, signed.StatusCode);
            var signature = signed.SignFileParams.SignDocuments[0].SignDocumentsResult;
            Assert.Equal((true, "Dr. Hanna Arzt"), (signature.Ok, signature.Signer));

            // Both entries reuse the signature made over the original bytes. Entry 1 checks
            // unchanged data and entry 2 altered data, so only entry 1 may verify.
            var verified = await client.VerifySignFiles(new VerifySignFileParams { VerifySignOptions = new VerifySignOptions(), VerifySignDocuments = new[]
            {
                new VerifySignDocuments { Id = "1", DataToVerify = letter, Signature = signature.SignedFileContent },
                new VerifySignDocuments { Id = "2", DataToVerify = Encoding.UTF8.GetBytes("Arztbrief, geändert"), Signature = signature.SignedFileContent },
            } });
            Assert.Equal(0, verified.StatusCode);
            var results = verified.VerifySignFileParams.VerifySignDocuments.Select(d => d.VerifySignDocumentsResult).ToList();
            Assert.Equal((true, "80276001011699900003"), (results[0].Ok, results[0].ICCSN));
            Assert.False(results[1].Ok);
        }

        [Fact]
        public async Task ERezept_ListStatusDataSignAndSend()
        {
            // Prescriptions are listed per workplace, so the client registers as WP1 first and
            // unregisters in the finally block.
            client.RegisterClient("WP1");
            try
            {
                var prescriptions = JsonConvert.DeserializeObject<List<ERPData>>(await client.GetERPbyWPAsync(PrescriptionStatus.Live));
                Assert.Equal(2, prescriptions.Count);
                // Both prescriptions belong to workplace WP1 and group G-1 and were created today,
                // so the list comes from state the service builds at its start.
                Assert.All(prescriptions, p => Assert.Equal(("WP1", "G-1", DateTime.Today), (p.WPId, p.PrescriptionGroupID, p.CreateDate.Date)));
                Assert.Contains("erstellt", client.GetERPStatus(prescriptions[0].PrescriptionID));

                // Signs and sends both prescriptions with the HBA in one call. Every item result
                // must be OK, and the status of the first prescription changes from created to
                // signed and sent.
                var sent = client.SignAndSendErp(prescriptions.Select(p => p.PrescriptionID).ToArray(), "HBA-1");
                Assert.Equal(0xCD0001, sent.StatusCode);
                Assert.All(sent.SendERPResults, r => Assert.True(r.IsOk));
                Assert.Contains("signiert und versendet", client.GetERPStatus(prescriptions[0].PrescriptionID));
                // The data of the second prescription records the signer and today's signing date,
                // and carries a 64-character access code.
                var data = JsonConvert.DeserializeObject<ERPData>(await client.GetERPData(prescriptions[1].PrescriptionID));
                Assert.Equal(("Dr. Hanna Arzt", DateTime.Today), (data.SignerHBAName, data.SignDate.Date));
                Assert.Equal(64, data.AccessCode.Length);
            }
            finally
            {
                client.UnRegisterClient();
            }
        }

        [Fact]
        public async Task EAU_SignAndSendToReceiver()
        {
            // Sends a minimal FHIR bundle, signed with the HBA, to the given receiver. The status
            // text and the generated file name both contain that receiver.
            var result = await client.SendEAUAsync(Encoding.UTF8.GetBytes("<Bundle xmlns=\"http://hl7.org/fhir\"/>"), "HBA-1", "109500969");
            Assert.Equal((0, "versendet an 109500969"), (result.StatusCode, result.Status));
            Assert.NotEmpty(result.SignedData);
            Assert.StartsWith("eAU_109500969_", result.SignedDataFileName);
        }

        [Fact]
        public void KimAccounts_AddListGetCheckPasswordRemove()
        {
            const string address = "praxis.arzt@standin.kim.telematik-test";
            // An account passed without an id is added, and the answer lists exactly that account,
            // from which its new id is taken.
            var added = client.UpdateKimAccount(new DTO_KimAccount { KimAddress = address, UserName = "praxis.arzt" });
            Assert.Equal(KimStatusCode.SUCCESS, added.StatusCode);
            string id = added.KimAccounts.Single().AccountId;

            Assert.Contains(client.GetKimAccounts(false).KimAccounts, a => a.AccountId == id && a.KimAddress == address);
            Assert.Equal("praxis.arzt", client.GetKimAccount(id).KimAccounts.Single().UserName);
            // Steps through the password states in order: no password saved, then a wrong password
            // after one is set, then the saved password, and finally not found once the account is
            // removed.
            Assert.Equal(KimStatusCode.AccountFound_NoPasswordSaved, client.CheckKimAccount(address, "geheim").StatusCode);
            Assert.Equal(KimStatusCode.SUCCESS, client.SetKimAccountPassword(id, "geheim").StatusCode);
            Assert.Equal(KimStatusCode.AccountFound_WrongPassword, client.CheckKimAccount(address, "falsch").StatusCode);
            Assert.Equal(KimStatusCode.AccountFound_PasswordSaved, client.CheckKimAccount(address, "geheim", true).StatusCode);
            Assert.Equal(KimStatusCode.SUCCESS, client.RemoveKimAccount(id).StatusCode);
            Assert.Equal(KimStatusCode.AccountNotFound, client.CheckKimAccount(address, "geheim").StatusCode);
        }

        [Fact]
        public async Task KimMail_WriteSendReceiveFetchDownloadDelete()
        {
            const string from = "a@standin.kim.telematik-test", to = "b@standin.kim.telematik-test";
            // One account sends and the other receives. Both are removed in the finally block, so
            // KimAccounts tests elsewhere do not see them.
            string a = client.UpdateKimAccount(new DTO_KimAccount { KimAddress = from }).KimAccounts.Single().AccountId;
            string b = client.UpdateKimAccount(new DTO_KimAccount { KimAddress = to }).KimAccounts.Single().AccountId;
            try
            {
                Assert.Equal(KimStatusCode.addressChecked, client.CheckKimAdress(new DTO_KimAddress { Address = to }).StatusCode);
                // Searching by place must find exactly one directory entry.
                var found = client.LDAPSearch(new DTO_LDAPSearch { Ort = "berlin" });
                Assert.Equal(KimStatusCode.searchCompletedOK, found.StatusCode);
                Assert.Equal("eau@gkv-sv.kim.telematik-test", found.SearchResults.Single().KimAddress);

                // The mail is stored as an outgoing draft of account a, and the answer carries the
                // stored message with its new id.
                var saved = client.NewKimMail(new DTO_KimMailMessageBase
                {
                    AccountId = a,
                    SenderAddress = new DTO_KimAddress { Address = from },
                    RecipientAddress = new List<DTO_KimAddress> { new DTO_KimAddress { Address = to } },
                    Subject = "Befund",
                    Body = "Befund anbei",
                    Status = KimMailMessageStatus.draft,
                    Direction = KimMailMessageDirection.outgoing
                });
                Assert.Equal(KimStatusCode.messageSaved, saved.StatusCode);
                Assert.IsType<DTO_KimMailMessage>(saved.MailMessage);
                string mailId = saved.MailMessage.MailId;
                byte[] finding = Encoding.UTF8.GetBytes("Befund: o.B.");
                // The upload answer reports the attachment size, which must equal the byte count
                // of the uploaded text.
                Assert.Equal(finding.Length, client.UploadAttachment(new DTO_KimMailAttachmentData { MailID = mailId, Filename = "befund.txt", DataBase64 = Convert.ToBase64String(finding) }).MailAttachment.Size);
                // The mail moves from draft to readyToSend before it is sent, and it is then
                // listed under SENT for account a.
                Assert.Equal(KimStatusCode.mailStatusSet, client.SetMailStatus(mailId, KimMailMessageStatus.readyToSend).StatusCode);
                Assert.Equal(KimStatusCode.mailSent, client.SendMail(mailId).StatusCode);
                Assert.Equal(mailId, client.FetchMails(a, KimMailMessageStatus.SENT).MailMessage.Single().MailId);

                // Receiving for account b delivers the mail, and the result holds one entry per
                // fetched item.
                var received = client.SendReceiveMailsForAccount(b);
                Assert.Equal(KimStatusCode.SUCCESS, received.StatusCode);
                Assert.Equal(ReceiveMailStatus.Received, received.ReceiveResult.ReceiveResults.Values.Single());
                var inbox = (await client.FetchMailsAsync(b, KimMailMessageStatus.INBOX)).MailMessage.Single();
                Assert.Equal(("Befund", from), (inbox.Subject, inbox.SenderAddress.Address));
                // The attachment id comes from the received mail. Its bytes are fetched separately
                // and must match what was uploaded.
                var attachment = client.GetMailByID(inbox.MailId).MailMessage.Single().Attachments.Single();
                var download = client.DownloadAttachment(attachment.AttachmentID);
                Assert.Equal(KimStatusCode.Mail_DownloadAnhang, download.StatusCode);
                Assert.Equal(finding, Convert.FromBase64String(download.Attachment.DataBase64));

                // Deleting the received mail leaves b's inbox empty.
                Assert.Equal(KimStatusCode.SUCCESS, client.DeleteMail(inbox.MailId).StatusCode);
                Assert.Empty(client.FetchMails(b, KimMailMessageStatus.INBOX).MailMessage);
            }
            finally
            {
                client.RemoveKimAccount(a);
                client.RemoveKimAccount(b);
            }
        }

        [Fact]
        public void KeepAlive_FirstTickReportsThePingAsClientConnectOK()
        {
            // Uses its own client because the shared client's keep-alive timer was stopped by the
            // fixture's unregistering. Connecting without registering starts this client's timer.
            var own = new ProxyClient();
            var status = new ConcurrentQueue<StatusMessageEventArgs>();
            own.StatusMessage += (s, e) => status.Enqueue(e);
            own.ConnectToService();
            try
            {
                // The first tick comes 5 s after connecting; the ping's answer (the client id, empty
                // before registering) reaches the program's handler for smrClientConnectOK.
                WaitFor(() => status.Any(s => s.Type == StatusMessageType.smtNormal), 8);
                var ping = status.First(s => s.Type == StatusMessageType.smtNormal);
                Assert.Equal((StatusMessageReason.smrClientConnectOK, ""), (ping.Reason, ping.message));
            }
            finally
            {
                // Unregistering stops this client's timer. Its finalizer is suppressed for the
                // same reason as in the fixture's Dispose.
                own.UnRegisterClient();
                GC.SuppressFinalize(own);
            }
        }

        [Fact]
        public async Task NotConnected_CallsReturnTheirFallbacks()
        {
            // A client that never connected. Each call below returns a fallback value instead of
            // throwing: an empty string, null, or a status code.
            var notConnected = new ProxyClient();
            Assert.False(notConnected.Serviceconnected());
            Assert.Equal("", notConnected.ConnectorStatus());
            Assert.Equal("", await notConnected.ConnectorReadCardAsync(Card("EGK-1")));
            Assert.Null(notConnected.ReadCardData("X110411675"));
            Assert.Null(await notConnected.SignFiles(new SignFileParams(), "HBA-1"));
            Assert.Equal(998, notConnected.SendEAU(new byte[1], "HBA-1", "109500969").StatusCode);
            // KIM calls report KIM_OK without reaching the service.
            Assert.Equal(KimStatusCode.KIM_OK, notConnected.NewKimMail(new DTO_KimMailMessageBase()).StatusCode);
            Assert.Empty(notConnected.GetKimAccounts(true).KimAccounts);
        }

        [Theory]
        [InlineData(nameof(ProxyClient.SetMailStatus))]
        [InlineData(nameof(ProxyClient.SendMail))]
        [InlineData(nameof(ProxyClient.DeleteMail))]
        public void KimServiceFault_BecomesExceptionStatus(string call)
        {
            // Each case calls a method with an id the service does not know. The client turns the
            // service fault into KIM_E_EXCEPTION and puts the fault message into Status.
            var result = call == nameof(ProxyClient.SetMailStatus) ? client.SetMailStatus("unknown", KimMailMessageStatus.readyToSend)
                : call == nameof(ProxyClient.SendMail) ? client.SendMail("unknown") : client.DeleteMail("unknown");
            Assert.Equal(KimStatusCode.KIM_E_EXCEPTION, result.StatusCode);
            Assert.Equal("Nachricht nicht gefunden: unknown", result.Status);
        }

        [Fact]
        public void KimServiceFault_ReachesCallerWhereNotCaught()
        {
            // These two calls let FaultException reach the caller. Serviceconnected afterwards
            // shows that the faults did not break the channel.
            Assert.Equal("Nachricht nicht gefunden: unknown", Assert.ThrowsAny<FaultException>(() => client.GetMailByID("unknown")).Message);
            Assert.Equal("Anhang nicht gefunden: unknown", Assert.ThrowsAny<FaultException>(() => client.DownloadAttachment("unknown")).Message);
            Assert.True(client.Serviceconnected());
        }

        [Theory]
        [InlineData("ehchandle", "EGK-9")]
        [InlineData("ehchandle", "KVK-1")]
        [InlineData("kvkhandle", "EGK-1")]
        public async Task ReadCard_WrongHandle_ReportsFaultMessage(string key, string handle)
        {
            var result = ResultValue.ResultValueFromString(await client.ConnectorReadCardAsync(new Dictionary<string, string> { { key, handle } }));
            Assert.False(result.valid);
            Assert.EndsWith(handle, result.value.Error.FaultMessage);
        }
    }
}
