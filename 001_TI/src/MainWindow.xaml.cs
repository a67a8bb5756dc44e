/*
 * Runs the main window of a desktop client that works through the proxy client held by
 * ProxyClientFactory. It shows connector, VPN and card status and lists patient card data. The
 * constructor loads settings and the window position, then ConnectProxy subscribes to service
 * events and registers the workplace on a background worker. The registration result flows into
 * SetClientStatus, which on success pulls connector status, cards and patient data. All shown
 * state lives in the MainWindowStatusContext set as DataContext, and service events reach it
 * through the Dispatcher. If Window_Loaded finds an external start parameter, one job runs and the
 * application shuts down.
 */
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.API.Proxy;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;
using Lanmeria.TIProxyService.Lib.ConnectorClasses;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyServiceClient;
using Lanmeria.Utils;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TI.StaticClasses;
using static Lanmeria.TIProxyService.Lib.ConnectorClasses.ConnectorInitStatusBase;
using Application = System.Windows.Application;
using CardTypeEnum = Lanmeria.TIProxyService.Lib.ENUM.TIEnums.CardTypeEnum;
using KimAddress = Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAddress;
using KimMessage = Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimMailMessage;
using PinStatusEnum = Lanmeria.TIProxyService.Lib.ENUM.TIEnums.PinStatusEnum;
using PNErgebnis = Lanmeria.TIProxyService.Lib.ENUM.TIEnums.PNErgebnis;
using ProxyClient = Lanmeria.TIProxyServiceClient.ProxyClient;

namespace TI
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Every status update in this window goes through this cast. It throws
        /// InvalidCastException if DataContext is ever replaced by an object of another type, and
        /// it returns null before the constructor assigns the context.
        /// </summary>
        private DataContextClasses.MainWindowStatusContext GetStatusContext => (DataContextClasses.MainWindowStatusContext)DataContext;

        /// <summary>
        /// The same enum serves two roles. LizenzedModules tests its flags with HasFlag, while
        /// CurrentActiveModule and OnlyMode treat a value as one single module.
        /// </summary>
        [Flags]
        internal enum TILicModule
        {
            lmNotDef = 0,
            lmVSDM = 1,
            lmKIM = 2, 
            lmERP = 3
        }

        /// <summary>
        /// The field starts as an empty string, so ConnectProxy and miEinstellungen_Click see "no
        /// workplace yet" until a registration completes.
        /// </summary>
        private string currentwpid = "";
        /// <summary>
        /// The setter mirrors the id into the status context so the UI binding shows the workplace
        /// that is actually in use.
        /// </summary>
        public string Currentwpid
        {
            set
            {
                this.currentwpid = value;
                this.GetStatusContext.WorkplaceId = this.currentwpid;
            }
            get { return this.currentwpid; }
        }

        /// <summary>
        /// There is no backing field here. The settings object lives in the status context, so
        /// bindings and code read the same instance.
        /// </summary>
        public TIClientSettingsLoader.TIClientSettings ClientSettings { get => GetStatusContext.ClientSettings; 
            set
            {
                GetStatusContext.ClientSettings = value;
            }
        }

        TILicModule lizenzedModules;
        /// <summary>
        /// Only the KIM flag is checked when the setter runs. It enables or disables both the KIM
        /// accounts menu item and the KIM navigation button together.
        /// </summary>
        internal TILicModule LizenzedModules { 
            get => lizenzedModules;
            set { 
            lizenzedModules = value;

            miKimAccounts.IsEnabled = lizenzedModules.HasFlag(TILicModule.lmKIM);
            btnNavKIM.IsEnabled = lizenzedModules.HasFlag(TILicModule.lmKIM);
            }
        }

        TILicModule currentActiveModule;
        /// <summary>
        /// Setting a module navigates the frame to that module's page and marks its button
        /// DarkSeaGreen. The other two buttons get the theme's ButtonBackground. lmNotDef matches
        /// no case, so nothing navigates and no button changes.
        /// </summary>
        internal TILicModule CurrentActiveModule
        {
            get => currentActiveModule;
            set
            {
                currentActiveModule = value;
                // TryFindResource returns null when the current theme lacks "ButtonBackground".
                // The cast then yields null, and the inactive buttons lose their background.
                var buttonBackGround = Application.Current.TryFindResource("ButtonBackground") as SolidColorBrush;

                switch (currentActiveModule)
                {
                    case TILicModule.lmVSDM:
                        NavFrame.Navigate(new Uri("Pages/VSDMView.xaml", UriKind.RelativeOrAbsolute));
                        btnNavVSDM.Background = System.Windows.Media.Brushes.DarkSeaGreen;
                        btnNavKIM.Background = buttonBackGround;
                        btnNavERP.Background = buttonBackGround;
                        break;
                    case TILicModule.lmKIM:
                        NavFrame.Navigate(new Uri("Pages/KIMView.xaml", UriKind.RelativeOrAbsolute));
                        btnNavKIM.Background = System.Windows.Media.Brushes.DarkSeaGreen;
                        btnNavVSDM.Background = buttonBackGround;
                        btnNavERP.Background = buttonBackGround;

                        break;
                    case TILicModule.lmERP:
                        NavFrame.Navigate(new Uri("Pages/ERPView.xaml", UriKind.RelativeOrAbsolute));
                        btnNavERP.Background = System.Windows.Media.Brushes.DarkSeaGreen;
                        btnNavVSDM.Background = buttonBackGround;
                        btnNavKIM.Background = buttonBackGround;
                        break;

                }
            }
        }

        /// <summary>
        /// This is a second name for Currentwpid, so it also updates the status context when set.
        /// </summary>
        internal string WPID { get => Currentwpid; set => Currentwpid = value; }

        TILicModule onlyMode;
        /// <summary>
        /// OnlyMode set to VSDM or KIM locks the window to that module: it navigates there and
        /// collapses the navigation expander. Any other value, lmERP included, only makes the
        /// navigation visible again and does not navigate.
        /// </summary>
        internal TILicModule OnlyMode
        {
            get => onlyMode;
            set
            {
                onlyMode = value;
                switch (onlyMode)
                {
                    case TILicModule.lmVSDM:
                        CurrentActiveModule = TILicModule.lmVSDM;
                        expNavigation.Visibility = Visibility.Collapsed;
                        break;
                    case TILicModule.lmKIM:
                        CurrentActiveModule = TILicModule.lmKIM;
                        expNavigation.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        expNavigation.Visibility = Visibility.Visible;
                        break;
                }

            }
        }
        /// <summary>
        /// These strings select an external start mode. Window_Loaded reads the sign, verify, EAU,
        /// ERP and new-mail values. IPCName and DataFileName only feed IsExternalStartup.
        /// </summary>
        string _ipcname;
        string _eauipcname;
        string _erpipcname;
        string _signfileoptionfile = null;
        string _verifysignfileoptionfile = null;

        string _datafilename;
        string _newmaildataparamfile = null;
        /// <summary>
        /// Each of the following setters sets IsExternalStartup from its own value alone, so the
        /// last setter called decides. For example, setting SignFileOptionFile to a path and then
        /// DataFileName to "" leaves IsExternalStartup false.
        /// </summary>
        public string IPCName    {
            get => _ipcname;
            set
            {
                _ipcname = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_ipcname); 
            }
        }

        public string EAUIPCName
        { 
            get => _eauipcname;
            set 
            { 
                _eauipcname = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_eauipcname);
            }
        }

        public string ERPIPCName
        {
            get => _erpipcname;
            set
            {
                _erpipcname = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_erpipcname);
            }
        }

        public string SignFileOptionFile
        {
            get => _signfileoptionfile;
            set 
            { 
                _signfileoptionfile = value; 
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_signfileoptionfile);
            }
        }

        public string VerifySignFileOptionFile
        {
            get => _verifysignfileoptionfile;
            set
            {
                _verifysignfileoptionfile = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_verifysignfileoptionfile);
            }
        }

        public string DataFileName
        {
            get => _datafilename;
            set
            {
                _datafilename = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_datafilename);
            }
        }

        public string NewMailDataParamFile
        {
            get => _newmaildataparamfile;
            set 
            {
                _newmaildataparamfile = value;
                this.GetStatusContext.IsExternalStartup = !string.IsNullOrEmpty(_newmaildataparamfile);
            }
        }

        /// <summary>
        /// The DataContext must exist before InitializeComponent and before any property setter
        /// runs, because the setters write into it through GetStatusContext.
        /// </summary>
        public MainWindow(string wpid)
        {
            // Initialize DataContext
            DataContext = new DataContextClasses.MainWindowStatusContext();
            InitializeComponent();
            // Theme anwenden
            ApplyTheme(false);

            // The position is restored under the key "MainWindow". Window_Closing saves it under
            // the same key.
            TIClientHelper.LoadWindowPosition(this, "MainWindow");

            // The settings are loaded before the workplace id is resolved, because the fallback
            // below reads WorkplaceID from them.
            this.ClientSettings = TIClientSettingsLoader.LoadSettings();

            // The id given with -WPID counts first, else the id comes from the settings. With no
            // id at all, no proxy connection is started, and a warning is shown instead.
            string tempwpid = wpid;
            if (string.IsNullOrEmpty(tempwpid))
                tempwpid = this.ClientSettings.WorkplaceID;

            if (!string.IsNullOrEmpty(tempwpid))
                ConnectProxy();
            else
                System.Windows.MessageBox.Show(this, "Die Workplace-ID wurde noch nicht angegeben!", "Konfiguration", MessageBoxButton.OK, MessageBoxImage.Warning);
        }


        /// <summary>
        /// The light theme is applied at start-up. The two theme menu handlers call this method
        /// again to switch themes at runtime.
        /// </summary>
        private void ApplyTheme(bool isDarkMode)
        {
            var theme = new ResourceDictionary
            {
                Source = new Uri(isDarkMode ? "Themes/DarkTheme.xaml" : "Themes/LightTheme.xaml", UriKind.Relative)
            };

            // Aktualisiere die Ressourcen der Anwendung
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(theme);
            // The theme is also stored in the window's own resources under "ThemeResources".
            this.Resources["ThemeResources"] = theme;
        }


        public ProxyClient ProxyServiceClient
        {
            get
            {
                // Nothing is cached here. Each access returns the factory's current client, so
                // code sees a replaced client as soon as the factory holds it.
                return ProxyClientFactory.Instance.CurrentClient;
            }
        }
        /// <summary>
        /// The id comes from the argument, then from Currentwpid, then from the settings. The first
        /// non-empty value wins. Everything runs as a queued dispatcher action on the UI thread.
        /// </summary>
        private async void ConnectProxy(string initwpid = "")
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                string wpid = initwpid;
                if (string.IsNullOrEmpty(wpid))
                    wpid = Currentwpid;

                if (string.IsNullOrEmpty(wpid))
                    wpid = this.ClientSettings.WorkplaceID;

                // A result above zero counts as connected. Only then are the status and card
                // handlers attached and the workplace registered. Otherwise nothing else happens.
                if (ProxyClientFactory.Instance.ConnectProxy(wpid) > 0)
                {
                     this.ProxyServiceClient.StatusMessage += ProxyServiceClient_StatusMessage;
                      // Card events may arrive off the UI thread, so the collections are changed
                      // only inside Dispatcher.BeginInvoke.
                      this.ProxyServiceClient.CardInserted += (sender, args) =>
                        {
                            Log.Debug("MainWindow - CardInserted");
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // SMC-B cards are not added on insertion. HBA cards go to
                                // CurrentHBA, and every other card type goes to CurrentCards.
                                if (args.CardType != "SMC-B")
                                {
                                    if (args.CardType != "HBA")
                                        GetStatusContext.CurrentCards.Add(new CardDataItem
                                        {
                                            CardType = args.CardType,
                                            Name = args.CardHolderName,
                                            Versichertennummer = args.KVNR,
                                            CardHandle = args.CardHandle,
                                            Terminal = args.CtID,
                                            Slot = args.SlotID,
                                            CertExpirationDate = args.CertExpirationDate,
                                            InsertTime = args.InsertTime
                                        });

                                    if (args.CardType == "HBA")
                                        GetStatusContext.CurrentHBA.Add(new CardDataItem
                                        {
                                            CardType = args.CardType,
                                            Name = args.CardHolderName,
                                            Versichertennummer = args.KVNR,
                                            CardHandle = args.CardHandle,
                                            Terminal = args.CtID,
                                            Slot = args.SlotID,
                                            CertExpirationDate = args.CertExpirationDate,
                                            InsertTime = args.InsertTime
                                        });
                                }
                            }), DispatcherPriority.Normal);
                        };
                    // Removal matches by CardHandle in both lists. After that, the patient list is
                    // reloaded.
                    this.ProxyServiceClient.CardRemoved += (sender, args) =>
                    {
                        Log.Debug("MainWindow - CardRemoved");
                        Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            // ToList takes a copy first, because removing items from an
                            // ObservableCollection-style list while enumerating it would throw.
                            foreach (var item in GetStatusContext.CurrentCards.Where(x => x.CardHandle == args.CardHandle).ToList())
                            {
                                GetStatusContext.CurrentCards.Remove(item);
                            }
                            foreach (var item in GetStatusContext.CurrentHBA.Where(x => x.CardHandle == args.CardHandle).ToList())
                            {
                                GetStatusContext.CurrentHBA.Remove(item);
                            }
                            await LoadDataAsync();
                        }), DispatcherPriority.Normal);
                    };
                    RegisterClient(wpid);
                }

            }), DispatcherPriority.Normal);
        }

        private void UpdateProxyStatus(string status)
        {
        }

        /// <summary>
        /// Only smtNormal messages change the UI, and smtDebug messages are only logged. The Reason
        /// value picks the action, and the message text holds the client id or a JSON payload,
        /// depending on the Reason.
        /// </summary>
        private async void ProxyServiceClient_StatusMessage(object sender, StatusMessageEventArgs e)
        {
            try
            {
                var statusmessage = e.message;
                switch (e.Type)
                {
                    case StatusMessageType.smtNormal:
                        Log.Information("StatusMessageType.smtNormal: " + statusmessage);
                        switch (e.Reason)
                        {
                            case StatusMessageReason.smrClientConnectOK:
                                await Dispatcher.BeginInvoke(new Action(async () =>
                                {
                                    // This comparison depends on the exact hint text set in the
                                    // smrClientConnectFAIL branch. The cards and patient data are
                                    // reloaded only after a connect that follows a failure.
                                    // Changing either string breaks this reconnect refresh.
                                    if (GetStatusContext.Hint == "TI-Proxy-Dienst nicht erreichbar!")
                                    {
                                        UpdateCards();
                                        await LoadDataAsync();
                                        GetStatusContext.Hint = "Verbindung OK";
                                    }
                                    GetStatusContext.Clientid = statusmessage;
                                    GetStatusContext.TiStatus = "Verbindung mit Dienst hergestellt";
                                }));
                                break;
                            case StatusMessageReason.smrClientConnectFAIL:
                                await Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    GetStatusContext.Clientid = statusmessage;
                                    GetStatusContext.TiStatus = "Keine Verbindung mit Dienst";
                                    // A lost connection resets both VPN indicators and the SMC-B
                                    // indicator to their unknown values, because their last state
                                    // can no longer be trusted.
                                    GetStatusContext.VPNSIS = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_nn;
                                    GetStatusContext.VPNTI = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_nn;
                                    GetStatusContext.SMCB = DataContextClasses.MainWindowStatusContext.SMCBStatus.NN;
                                    GetStatusContext.Hint = "TI-Proxy-Dienst nicht erreichbar!";
                                }));
                                break;

                            case StatusMessageReason.smrClientRegister:
                                await Dispatcher.BeginInvoke(new Action(async () =>
                                {
                                    // This payload is a bare RegisterClientResponse.
                                    // RegisterClient, by contrast, unwraps a ResultValue first.
                                    var registerResult = JsonConvert.DeserializeObject<RegisterClientResponse>(statusmessage);
                                    await this.SetClientStatus(GetStatusContext.WorkplaceId, registerResult.ClientId, registerResult.Status);
                                }));

                                break;

                            case StatusMessageReason.smrConnectorInit:

                                // An empty message is skipped, so the connector indicators keep
                                // their last values.
                                if (!String.IsNullOrEmpty(statusmessage))
                                    try
                                    {
                                        var cisb = JsonConvert.DeserializeObject<Lanmeria.TIProxyService.Lib.ConnectorClasses.ConnectorInitStatusBase>(statusmessage);
                                        if (cisb != null)
                                            await Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                UpdateConnectorStatus(cisb);
                                            }));
                                    }
                                    catch (Exception ex) { };


                                break;

                            default:
                                break;
                        }

                        break;
                    case StatusMessageType.smtDebug:
                        Log.Information("StatusMessageType.smtDebug: " + statusmessage);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the update synchronously on the UI thread, whichever thread calls
        /// in.
        /// </summary>
        private void UpdateConnectorStatus(ConnectorInitStatusBase cisb)
        {
            var bgeen = System.Windows.Media.Brushes.LightGreen;
            var bred = System.Windows.Media.Brushes.Tomato;
            this.Dispatcher.Invoke(
        (Action)delegate
        {
            if (cisb.VPNSIS_Online)
                GetStatusContext.VPNSIS = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_Online;
            else
                GetStatusContext.VPNSIS = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_Offline;
            if (cisb.VPNTI_Online)
                GetStatusContext.VPNTI = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_Online;
            else
                GetStatusContext.VPNTI = DataContextClasses.MainWindowStatusContext.VPNOnlineStatus.ols_Offline;

            // A valid SMC-B shows the card holder name. Otherwise the PIN status picks the error:
            // NOTKNOWN maps to ErrorNotFound, BLOCKED, DISABLED or SUSPENDED map to ErrorLocked,
            // and anything else maps to Error.
            if (cisb.SMCBValid)
            {
                GetStatusContext.SMCB = DataContextClasses.MainWindowStatusContext.SMCBStatus.OK;
                GetStatusContext.TISMCBInfo = cisb.CurrentSMCB.cardholdername;
            }
            else
            {
                if (cisb.CurrentSMCB.pinStatus == PinStatusEnum.NOTKNOWN)
                    GetStatusContext.SMCB = DataContextClasses.MainWindowStatusContext.SMCBStatus.ErrorNotFound;
                else if (cisb.CurrentSMCB.pinStatus == PinStatusEnum.BLOCKED || cisb.CurrentSMCB.pinStatus == PinStatusEnum.DISABLED || cisb.CurrentSMCB.pinStatus == PinStatusEnum.SUSPENDED)
                    GetStatusContext.SMCB = DataContextClasses.MainWindowStatusContext.SMCBStatus.ErrorLocked;
                else
                    GetStatusContext.SMCB = DataContextClasses.MainWindowStatusContext.SMCBStatus.Error;

                GetStatusContext.TISMCBInfo = "";
            }
            // Any endpoint that is not registered or has an unsupported version overwrites
            // TiStatus with a warning. If no endpoint matches, TiStatus keeps its previous text.
            if (cisb.ConnectedEndpoints.Where(x => x.Status == ConnectorEndpointStatus.ServiceNotRegisterd || x.Status == ConnectorEndpointStatus.ServiceVersionNotSupported).Count() > 0)
                GetStatusContext.TiStatus = "Keine unterstütze Endpunktversion am Konnektor gefunden!";

        }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// With no card given, the whole list is loaded. The ALL filter passes a fixed early date,
        /// and other filters pass the second tuple item from QuartalFromDate for today. With a card
        /// given, only that card is read, by its insurance number, and it replaces the list.
        /// </summary>
        internal async Task LoadDataAsync(CardDataItem cardData = null)
        {
            try
            {
                var data = cardData == null ?
                    (ClientSettings.kartendaten_Filter == Kartendaten_Filter.ALL ?
                     await this.ProxyServiceClient.FetchCardInfoAsync(DateTime.Parse("01.01.1000 00:00")) :
                     await this.ProxyServiceClient.FetchCardInfoAsync(StaticClasses.DateTools.QuartalFromDate(DateTime.Now).Item2)).ToArray()
                  : new IEGKCardInfo[] { await this.ProxyServiceClient.ReadCardDataAsync(cardData.Versichertennummer) };

                if (data != null)
                    lock (GetStatusContext.PatientData)
                    {
                        var tempdata = data;
                        GetStatusContext.PatientData.Clear();
                        foreach (var item in tempdata)
                        {
                            // Null entries in the result are skipped. A missing PNStatus becomes
                            // the enum default through GetValueOrDefault.
                            if (item != null)
                            {
                                GetStatusContext.PatientData.Add(new CardDataItem
                                {
                                    Versichertennummer = item.VersichertenID,
                                    Name = item.Name,
                                    Vornamen = item.Vorname,
                                    PNDatum = item.PNTimestamp,
                                    PNStatus = item.PNStatus.GetValueOrDefault(),
                                    InsertTime = item.LastRead,
                                });
                            }
                        }
                    }

                // The page shown in the frame is told to refresh only if it implements
                // INotifyUpdateData.
                var da = NavFrame.Content as Pages.INotifyUpdateData;
                if (da != null)
                    da.UpdateData();
            }
            catch(Exception ex)
            {
                // A failure in fetching or mapping is logged, and the patient list keeps whatever
                // state it had reached.
                Serilog.Log.Error(ex, "Exception bei LoadData()");
            }
        }



        #region Registrierung am Dienst 
        /// <summary>
        /// The method is reached from the registration worker and from smrClientRegister messages.
        /// Only the OK status loads connector status, cards and patient data.
        /// </summary>
        private async Task SetClientStatus(string workplace, string clientid, RegisterClientStatus status)
        {
            // Repeated reports of the same status are ignored. For example, a second OK report
            // returns here, so the cards and data are not reloaded twice.
            if (GetStatusContext.LastClientStatus == status)
                return;

            GetStatusContext.LastClientStatus = status;
            GetStatusContext.Clientid = clientid;

            switch (status)
            {
                case RegisterClientStatus.ConnectorNotAvailible:
                    GetStatusContext.Hint = "Konnektor nicht erreichbar";
                    break;
                case RegisterClientStatus.InvalidWorkPlaceID:
                    GetStatusContext.Hint = "Arbeitsplatz-ID nicht bekannt";
                    break;
                case RegisterClientStatus.ClientRegistered:
                    GetStatusContext.Hint = "Client wird am Konnektor angemeldet";
                    GetStatusContext.TiStatus = "TI-Status wird überprüft...";
                    break;
                // On OK, the registered workplace becomes current before the connector status and
                // the cards are fetched.
                case RegisterClientStatus.OK:


                    GetStatusContext.Hint = "Verbindung OK";
                    this.Currentwpid = workplace;

                         // ConnectorStatus returns JSON wrapped in a ResultValue. Its inner Result
                         // is turned back into text and deserialized as ConnectorInitStatusBase
                         // only when it is valid and typed "ConnectorInitStatus".
                         var cisbr = JsonConvert.DeserializeObject<ResultValue>(ProxyServiceClient.ConnectorStatus());
                        if (cisbr != null && cisbr.valid && cisbr.ValueResultType.Equals("ConnectorInitStatus", StringComparison.OrdinalIgnoreCase))
                        {
                            ConnectorInitStatusBase cisb = JsonConvert.DeserializeObject<ConnectorInitStatusBase>(cisbr.value.Result.ToString());
                            UpdateConnectorStatus(cisb);
                    }

                    // The cards are rebuilt before the patient data is loaded.
                    UpdateCards();

                    await LoadDataAsync();
                    break;
                default:
                    // Any status not listed above shows "?" as the TI status and leaves the hint
                    // unchanged.
                    GetStatusContext.TiStatus = "?";
                    break;
            }
        }

        /// <summary>
        /// The blocking RegisterClient call runs on a thread-pool thread through DoWork.
        /// RunWorkerCompleted runs on the thread that started the worker, which is the UI thread
        /// here, because ConnectProxy calls this method from a dispatcher action.
        /// </summary>
        private void RegisterClient(string workplace)
        {
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (sender, e) =>
                {
                    Log.Information("RegisterClient: BackgroundWorker start");
                    e.Result = this.ProxyServiceClient.RegisterClient(workplace);
                };
                worker.RunWorkerCompleted += async (sender, e) =>
                {
                    // The workplace becomes current as soon as registration returns, whatever the
                    // result.
                    this.Currentwpid = workplace;
                    string registerResult = e.Result.ToString();
                    Log.Information("RegisterClient: BackgroundWorker finished -> " + registerResult);
                    var rv = JsonConvert.DeserializeObject<ResultValue>(registerResult);
                    // Only a valid ResultValue typed "RegisterClientResponse" is passed on. Any
                    // other reply changes nothing but Currentwpid.
                    if (rv != null && rv.valid && rv.ValueResultType.Equals("RegisterClientResponse", StringComparison.OrdinalIgnoreCase))
                    {
                        // Status is converted to int first and then cast to RegisterClientStatus.
                        var status = (RegisterClientStatus)(int)rv.value.Result.Status;
                        string clientid = rv.value.Result.ClientId;
                        await this.SetClientStatus(workplace, clientid, status);
                    }
                };
                worker.RunWorkerAsync();
            }
        }
        #endregion

        #region Cards
        /// <summary>
        /// Rebuilds both card lists from the connector. Both lists are cleared right away, but new
        /// items are added later through queued dispatcher calls, so they are briefly empty.
        /// SMC-B, eGK, KVK and unknown cards go to CurrentCards, and HBA cards go to CurrentHBA.
        /// </summary>
        private void UpdateCards()
        {
            try
            {
                var cards = this.ProxyServiceClient.ConnectorCards();
                GetStatusContext.CurrentCards.Clear();
                GetStatusContext.CurrentHBA.Clear();
                // The cards JSON is wrapped in a ResultValue. An invalid or null result leaves
                // both lists empty.
                var cr = JsonConvert.DeserializeObject<ResultValue>(cards);
                if (cr != null && cr.valid)
                {
                    // Each iteration captures its own item, so every queued dispatcher action adds
                    // the card it was created for.
                    foreach (var item in cr.value.Result)
                    {
                        CardTypeEnum cardType = item.CardType;
                        switch (cardType)
                        {
                            case CardTypeEnum.SMCB:
                            case CardTypeEnum.EGK:
                            case CardTypeEnum.KVK:
                            case CardTypeEnum.Unknown:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    GetStatusContext.CurrentCards.Add(new CardDataItem(item));
                                }), DispatcherPriority.Normal);
                                break;
                        
                        }
                        // HBA cards are checked separately from the switch and go only to
                        // CurrentHBA.
                        if (cardType == CardTypeEnum.HBA)
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            GetStatusContext.CurrentHBA.Add(new CardDataItem(item));
                        }), DispatcherPriority.Normal);

                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Exception bei UpdateCards()");
            }

        }



        #endregion

        #region Event Handlers



        private void miAppBeenden_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }




        /// <summary>
        /// The client is unregistered only if the factory still holds one when the window closes.
        /// </summary>
        private async void Window_Closed(object sender, EventArgs e)
        {     
            if (this.ProxyServiceClient != null)
                await this.ProxyServiceClient?.UnRegisterClientAsync();
        }

        /// <summary>
        /// It builds EGKCardData from the four strings, passing pvd first and avd second. It
        /// collects warnings for a broken online check, insurance that starts in the future or has
        /// ended, and shows all of them in one message box. It returns true whatever it finds. For
        /// example, an end date before today adds the "Versicherungsschutz wurde beendet" warning
        /// with that date.
        /// </summary>
        internal bool CheckCardData(string avd, string pvd, string gvd, string pnw)
        {
            var egk = new EGKCardData(pvd, avd, gvd, pnw);
            List<string> wMsg = new List<string>();
            if (egk.PNStatus == PNErgebnis.ERR_Verbindung_unterbrochen)
                wMsg.Add("Die Online-Prüfung konnte aufgrund von längerer Nichterreichbarkeit der Telematik-Infrastruktur nicht durchgeführt werden. Bitte ergreifen Sie Maßnahmen, um den Fehler zu analysieren und zu beseitigen");
            if (egk.VersicherungsschutzBeginn != null && egk.VersicherungsschutzBeginn > DateTime.Now)
                wMsg.Add("Es besteht kein Leistungsanspruch.\r\nDer Beginn der Versicherung liegt in der Zukunft! (" + egk.VersicherungsschutzBeginn.Value.ToShortDateString() + ")");
            if (egk.VersicherungsschutzEnde != null && egk.VersicherungsschutzEnde < DateTime.Now)
                wMsg.Add("Es besteht kein Leistungsanspruch.\r\nDer Versicherungsschutz wurde beendet! (" + egk.VersicherungsschutzEnde.Value.ToShortDateString() + ")");

            if (wMsg.Count > 0)
                System.Windows.MessageBox.Show(String.Join("\r\n", wMsg), "Kartenprüfung", MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;

        }

        private void miTIStatus_Click(object sender, RoutedEventArgs e)
        {
            TIStatusWindow.ShowTIStatus(ProxyServiceClient);   
        }

        /// <summary>
        /// The settings are reloaded only after the dialog returns true. The proxy is reconnected
        /// only when the saved workplace id differs from the current one.
        /// </summary>
        private void miEinstellungen_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new SettingsWindow();
            var result = wnd.ShowDialog();
            if (result == true)
            {
                this.ClientSettings = TIClientSettingsLoader.LoadSettings();
                if (this.ClientSettings.WorkplaceID != this.currentwpid)
                    this.ConnectProxy(this.ClientSettings.WorkplaceID);
            }
        }

        #endregion

        private void StatusBarItem2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TIStatusWindow.ShowTIStatus(ProxyServiceClient);
        }

        private void miTest_Click(object sender, RoutedEventArgs e)
        {
        }

        private void miSMCBStatus_Click(object sender, RoutedEventArgs e)
        {
            SMCBStatusWindow.ShowStatus(ProxyServiceClient);
        }

        private void miHBAStatus_Click(object sender, RoutedEventArgs e)
        {
            HBAStatusWindow.ShowStatus(ProxyServiceClient);
        }

        private void miInfo_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.About about = new Dialogs.About();
            about.Owner = this;
            about.ShowDialog();
        }

        private void miShowKimInbox_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new Dialogs.KIM.MailViewMain();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void btnNavVSDM_Click(object sender, RoutedEventArgs e)
        {
            CurrentActiveModule = TILicModule.lmVSDM;
        }

        private void btnNavKIM_Click(object sender, RoutedEventArgs e)
        {
            CurrentActiveModule = TILicModule.lmKIM;
        }

        private void miKimAccounts_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new Dialogs.KIM.KimAccountSettings();
            wnd.Owner = this;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.ShowDialog();
            // Pages that implement INotifyUpdateData refresh, so changed KIM accounts show at
            // once.
            if(this.NavFrame.Content is Pages.INotifyUpdateData da)
                da.UpdateData();
        }

        private void miMobileCardReader_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new Dialogs.MobileCardReaderWindow();
            wnd.Owner = this;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.ShowDialog();
        }

        /// <summary>
        /// It polls the current client every 250 ms, up to 40 times. It returns 1 once
        /// Serviceconnected is true and 0 after about 10 seconds without a connection. Because the
        /// delay comes before the exit check, even an immediate connection returns only after one
        /// 250 ms wait.
        /// </summary>
        private async Task<int> WaitProxyConnected()
        {
            var c = false;
            var cnt = 40;
            while (!c)
            {
                if(ProxyClientFactory.Instance.CurrentClient is not null)
                    c = ProxyClientFactory.Instance.CurrentClient.Serviceconnected();
                await Task.Delay(250);
                cnt--;
                if(cnt <= 0 && !c)
                {
                    c = false;
                    break;
                }
            }
            return c ? 1 : 0;
        }

        /// <summary>
        /// Reads the parameter file, fills in missing document ids, and attaches the file contents
        /// and signatures that exist on disk. It runs the check through the connector and writes
        /// the result back into the same file for the caller. If the connection fails, the file
        /// gets StatusCode -2 with Ok false, and the method returns false; a failed check writes
        /// its own status code with Ok false and returns false too. If the parameter file is
        /// missing, nothing is written.
        /// </summary>
        private async Task<bool> VerifySignFileSignature(string verifySignParamFile)
        {
            bool result = false;

            if (File.Exists(verifySignParamFile))
            {
                var paramdata = JsonConvert.DeserializeObject<VerifySignFileParams>(File.ReadAllText(verifySignParamFile));
                // The error block starts as success with code 0. Only the failure branches below
                // overwrite it.
                paramdata.VerifyError = new VerifyError();
                paramdata.VerifyError.StatusCode = 0;
                paramdata.VerifyError.Ok = true;
                var wdlg = WaitDlg.ShowWaitDlg(this, "Verbindungsaufbau", "Verbindung zum TI-Proxy wird hergestellt...");
                if (await WaitProxyConnected() == 1)
                {
                    wdlg.DialogMessageTitle = "Signaturprüfung";
                    foreach (var item in paramdata.VerifySignDocuments)
                    {
                        // Entries without an id get a new GUID, so each document can be told apart
                        // in the result.
                        if (string.IsNullOrEmpty(item.Id))
                            item.Id = Guid.NewGuid().ToString();
                        // A file or signature path that does not exist leaves DataToVerify or
                        // Signature unset for that entry.
                        if (File.Exists(item.Filename))
                            item.DataToVerify = File.ReadAllBytes(item.Filename);
                        if (File.Exists(item.SignatureFile))
                            item.Signature = File.ReadAllBytes(item.SignatureFile);
                    }
                    wdlg.DialogText = "Prüfung der Signaturen über den Konnektor läuft...";
                    var resultparams = await ProxyClientFactory.Instance.CurrentClient.VerifySignFiles(paramdata);
                    // A non-zero status code from the check keeps the original parameters, records
                    // the error in them, and the method returns false.
                    if (resultparams.StatusCode == 0)
                    {
                        // On success, the whole parameter object is replaced by the one the
                        // connector returned, and that object is what gets written back.
                        paramdata = resultparams.VerifySignFileParams;
                        result = true;
                    }
                    else
                    {
                        paramdata.VerifyError.StatusCode = resultparams.StatusCode;
                        paramdata.VerifyError.ExceptionText = resultparams.ExceptionText;
                        paramdata.VerifyError.Ok = false;
                    }
                }
                else
                {
                    paramdata.VerifyError.StatusCode = -2;
                    paramdata.VerifyError.ExceptionText = "Die Verbindung mit der TI konnte nicht hergestellt werden!";
                    paramdata.VerifyError.Ok = false;
                }
                File.WriteAllText(verifySignParamFile, JsonConvert.SerializeObject(paramdata));
            }
            return result;
        }

        /// <summary>
        /// External start modes are checked in a fixed order: sign, then verify, then sick-note
        /// signing, then prescription signing, then new mail. Only the first parameter that is set
        /// runs, and every mode shuts the application down afterwards. Sign and verify pass their
        /// result as exit code 0 or -1. Sick-note and prescription signing and mail always exit with 0.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.SignFileOptionFile))
            {
                var wnd = new Dialogs.SIGN.SignFileWindow();
                wnd.Owner = this;
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.SignFileParamFile = this.SignFileOptionFile;
                var r = wnd.ShowDialog();


                // The sign window's dialog result becomes the exit code: true gives 0, and false
                // or no result gives -1.
                Application.Current.Shutdown(r.HasValue && r.Value ? 0 : -1);
            }
            else
				if (!String.IsNullOrEmpty(this.VerifySignFileOptionFile))
            {
                // The verify mode has no dialog of its own, so the main window is hidden while the
                // check runs.
                this.Visibility = Visibility.Hidden;
                bool r = false;
                r = await VerifySignFileSignature(this.VerifySignFileOptionFile);
                Application.Current.Shutdown(r ? 0 : -1);
            }
            else
				if (!String.IsNullOrEmpty(this.EAUIPCName))
            {
                var wnd = new Dialogs.EAU.EAUSignWindow();
                wnd.EAUIPCName = this.EAUIPCName;
                wnd.Owner = this;

                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.ShowDialog();

                Application.Current.Shutdown(0);
            }
            else
                if (!String.IsNullOrEmpty(this.ERPIPCName))
            {
                var wnd = new Dialogs.ERP.ERPSignWindow();
                // The ERP window receives its IPC name through a property named EAUIPCName.
                wnd.EAUIPCName = this.ERPIPCName;
                wnd.Owner = this;

                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.ShowDialog();

                Application.Current.Shutdown(0);
            }
            else
                if (!String.IsNullOrEmpty(this.NewMailDataParamFile))
            { 
                // The mail mode waits for the proxy first. If no connection comes, the application
                // shuts down without opening the mail editor.
                var wdlg = WaitDlg.ShowWaitDlg(this, "Verbindungsaufbau", "Verbindung zum TI-Proxy wird hergestellt...");
                if (await WaitProxyConnected() == 1)
                {
                    DTO_KimAccountBase account = null;
                    var wnd = new Dialogs.KIM.MailViewEdit();
                    wnd.Owner = this;
                    var m = JsonConvert.DeserializeObject<KimMessage> (File.ReadAllText(this.NewMailDataParamFile));
                    if (m != null)
                    {
                        // The sender account is resolved in three ways. With neither an account id
                        // nor a sender address, the first KIM account is used. With an account id,
                        // its address becomes the sender. With only a sender address, the matching
                        // account's id is filled in.
                        if (String.IsNullOrEmpty(m.AccountId) && m.SenderAddress is null)
                        {
                            account = ProxyClientFactory.Instance.CurrentClient.GetKimAccounts(false).KimAccounts.FirstOrDefault();
                            if (account is not null)
                            {
                                m.AccountId = account?.AccountId;
                                m.SenderAddress = new KimAddress();
                                m.SenderAddress.Address = account?.KimAddress;
                            }
                        }
                        else if (!String.IsNullOrEmpty(m.AccountId))
                        {
                            account = ProxyClientFactory.Instance.CurrentClient.GetKimAccounts(false).KimAccounts.Where(x => x.AccountId.Equals(m.AccountId)).FirstOrDefault();
                            m.SenderAddress = new KimAddress();
                            m.SenderAddress.Address = account?.KimAddress;
                        }
                        else if (m.SenderAddress is not null)
                        {
                            account = ProxyClientFactory.Instance.CurrentClient.GetKimAccounts(false).KimAccounts.Where(x => x.KimAddress.Equals(m.SenderAddress.Address)).FirstOrDefault();
                            m.AccountId = account?.AccountId;
                        }

                            // The mail data and attachment names go into the editor only when an
                            // account was found. Otherwise the editor opens without the mail's
                            // content.
                            if (account is DTO_KimAccountBase) 
                        {
                            wnd.MailData.KimAccountBase = account;
                            wnd.MailData.LoadFromDTOKimMailMessage(m);
                            if(m.Attachments is not null)
                            {
                                foreach (var item in m.Attachments)
                                {
                                    // Only the attachment file names are added to the editor's
                                    // list.
                                    wnd.MailData.Attachments.Add(new Dialogs.KIM.MailViewEdit.Attachment() { FileName = item.Filename });
                                }
                            }
                        }
                        // The wait dialog is closed before the modal editor opens, so it does not
                        // stay above it.
                        wdlg.Close();
                        wnd.ShowDialog();
                    }
                }
                // The application shuts down with 0 even when the connection fails or the mail
                // file holds no message.
                Application.Current.Shutdown(0);
            }
        }

        private void HelpCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // UseShellExecute hands the address to the shell, which opens it in the default
            // browser.
            ProcessStartInfo psi = new()
            {
                FileName = "https://wiki.vendor.example/",
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void btnNavERP_Click(object sender, RoutedEventArgs e)
        {
            CurrentActiveModule = TILicModule.lmERP;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The status context's Notify item is hidden as the window closes, and the window
            // position is saved for the next start.
            GetStatusContext.Notify.Visible = false;
            TIClientHelper.SaveWindowPosition(this, "MainWindow");
        }

        private void LightThemeClick(object sender, RoutedEventArgs e)
        {
            ApplyTheme(false);
        }

        private void DarkThemeClick(object sender, RoutedEventArgs e)
        {
            ApplyTheme(true);
        }
    }
}
