/*
 * Bindable status model for the main window that also drives a system-tray NotifyIcon. The enum
 * properties SMCB, VPNSIS and VPNTI translate their value into German status text properties. The
 * TISMCB and TIVPNTI_Online setters and a changed Clientid rebuild the tray tooltip from those
 * texts. HBAAvailable is derived from the CurrentHBA collection, whose change handler is moved
 * whenever that collection is replaced. Init must create the NotifyIcon before any status property
 * is set, because those setters write to its Text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib.API.Proxy;

using System.Drawing;

using System.Windows.Forms;
using System.Windows;
using System.Collections.Specialized;

namespace TI.DataContextClasses
{
    public class MainWindowStatusContext : INotifyPropertyChanged
    {
        /// <summary>
        /// NN is the initial, unknown state; the SMCB setter maps each member to the text stored in
        /// TISMCB.
        /// </summary>
        public enum SMCBStatus
        {
            NN,
            OK,
            Error,
            ErrorNotFound,
            ErrorLocked
        }
        /// <summary>
        /// ols_nn means not yet known; both VPNSIS and VPNTI start with it.
        /// </summary>
        public enum VPNOnlineStatus
        {
            ols_nn,
            ols_Online,
            ols_Offline
        }
        /// <summary>
        /// Plain auto-property without change notification, starting at Unknown.
        /// </summary>
        public RegisterClientStatus LastClientStatus { get; set; } = RegisterClientStatus.Unknown;

        #region Feldvariablen
        private string hint;
        private string wpid;
        private string tistatus;
        private string clientid;
        /// <summary>
        /// tivpnstatus backs TIVPNSIS_Online and tivsdstatus backs TIVPNTI_Online; the field names
        /// do not match the property names.
        /// </summary>
        private string tivpnstatus;
        private string tivsdstatus;
        private string tismcb;
        private string tismcbinfo;

        private SMCBStatus _SMCB = SMCBStatus.NN;
        private VPNOnlineStatus _VPNSIS = VPNOnlineStatus.ols_nn;
        private VPNOnlineStatus _VPNTI = VPNOnlineStatus.ols_nn;

        /// <summary>
        /// cardData backs CurrentCards, savedCards backs PatientData and currentHBAs backs
        /// CurrentHBA. All three are created in Init, so the properties start as empty collections.
        /// </summary>
        private ObservableCollection<CardDataItem> cardData;
        private ObservableCollection<CardDataItem> savedCards;
        private ObservableCollection<CardDataItem> currentHBAs;
        private bool isExternalStartup;

        private TIClientSettingsLoader.TIClientSettings clientSettings;
        private NotifyIcon notifyIcon;
        #endregion Feldvariablen

        public event PropertyChangedEventHandler PropertyChanged;

        #region Konstruktor
        public MainWindowStatusContext()
        {
            Init();
        }
        /// <summary>
        /// Raises ClientSettings only when a different settings object is assigned, as judged by
        /// Equals.
        /// </summary>
        public TIClientSettingsLoader.TIClientSettings ClientSettings
        {
            get => clientSettings;
            set => SetProperty(ref clientSettings, value);
        }
        /// <summary>
        /// Public, so it can be called again. Each call creates a new NotifyIcon and new card
        /// collections and resets all status texts.
        /// </summary>
        public void Init()
        {
            // Initialisiere NotifyIcon.
            this.notifyIcon = new NotifyIcon();
            try
            {

                // Setze das Icon, z. B. aus einer Ressource. Hier wird das Icon der Assembly extrahiert.
                this.notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception )
            {
                // Falls das Icon nicht extrahiert werden kann, wird ein Standard-Icon verwendet.
                this.notifyIcon.Icon = System.Drawing.SystemIcons.Information;
            }

            // Doppelklick-Ereignis: Zeigt das Hauptfenster wieder an.
            this.notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

            // Das NotifyIcon sichtbar machen.
            this.notifyIcon.Visible = true;

            #region Clients
            // Initialisiere die Kartenliste.
            this.cardData = new ObservableCollection<CardDataItem>();
            savedCards = new ObservableCollection<CardDataItem>();
            currentHBAs = new ObservableCollection<CardDataItem>();
            
            // Registriere dich für Änderungen in der Collection
            currentHBAs.CollectionChanged += CurrentHBAs_CollectionChanged;
#endregion Clients
            // These assignments run after the NotifyIcon exists, because Clientid, SMCB and VPNTI
            // reach UpdateNotifyIconText, which writes notifyIcon.Text. While Clientid is set,
            // TISMCB and TIVPNTI_Online are still null and join the tooltip as empty text.
            Hint = "";
            WorkplaceId = "?";
            TiStatus = "?";
            Clientid = $"Client-ID: ?";
            SMCB = SMCBStatus.NN;
            VPNSIS = VPNOnlineStatus.ols_nn;
            VPNTI = VPNOnlineStatus.ols_nn;
        }
        #endregion Konstruktor

        /// <summary>
        /// Doppelklick-Handler: Zeigt das Hauptfenster wieder an.
        /// </summary>
        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            // Triggered by the WinForms tray icon but acts on the WPF Application's MainWindow,
            // activating it and giving it keyboard focus.
            System.Windows.Application.Current.MainWindow.Activate();
            System.Windows.Application.Current.MainWindow.Focus();
        }


        /// <summary>
        /// Wird ausgelöst, wenn sich die Collection ändert
        /// </summary>
        private void CurrentHBAs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Benachrichtige, dass sich die HBAAvailable-Eigenschaft geändert hat
            OnPropertyChanged(nameof(HBAAvailable));
        }

        /// <summary>
        /// Raises PropertyChanged for an explicitly given name, used for derived properties such as
        /// HBAAvailable that have no setter.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setzt den Wert einer Eigenschaft und löst das PropertyChanged-Event aus, sofern die Eigenschaft sich geändert hat.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so collections compare by reference. Assigning the same
            // collection instance raises nothing and returns false, while a different instance
            // with the same items raises the event.
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                // The return value lets callers run follow-up work only on a real change, as the
                // Clientid and CurrentHBA setters do.
                return true;
            }
            return false;
        }

        // Aktualisiert den Text des NotifyIcon unter Berücksichtigung aller drei Teile.
        private void UpdateNotifyIconText()
        {
            // Zusammensetzen der drei Teile:
            // Teil 1: "TI-Client (Clientid)" – Clientid wird gekürzt.
            string part1 = $"TI-Client ({Clientid.SubStringMax(9, 5)})";
            // Teil 2: Der Text von TIVPNTI_Online
            string part2 = TIVPNTI_Online;
            // Teil 3: Der aktuelle Wert von TISMCB
            string part3 = TISMCB;
            // NotifyIcon rejects tooltip text longer than 63 characters, so the three joined lines
            // are passed through SubStringMax(0, 63) before being assigned.
            string combined = (part1 + "\r\n" + part2 + "\r\n" + part3).SubStringMax(0, 63);

            notifyIcon.Text = combined;
        }

        // Setzt den Text des NotifyIcon.
        private void SetNotifyIconText(string text)
        {
            // Null or empty text leaves the tooltip unchanged; otherwise the whole three-line
            // tooltip is replaced by a single line.
            if (!string.IsNullOrEmpty(text))
            {
                string part1 = $"TI-Client ({text})";

                string combined = part1.SubStringMax(0, 63) ;

                notifyIcon.Text = combined;
            }
        }


        #region properties

        /// <summary>
        /// Zugriff auf das NotifyIcon.
        /// </summary>
        public NotifyIcon Notify => notifyIcon;
        /// <summary>
        /// Starts false; SetProperty raises IsExternalStartup only when the value changes.
        /// </summary>
        public bool IsExternalStartup
        {
            get => isExternalStartup;
            set => SetProperty(ref isExternalStartup, value);
        }
        /// <summary>
        /// The switch runs after SetProperty whether or not the value changed, so even an unchanged
        /// SMCB reassigns TISMCB and refreshes the tooltip. For example, ErrorLocked makes the
        /// tooltip's third line SMC-B Fehler (Pin gesperrt).
        /// </summary>
        public SMCBStatus SMCB
        {
            get => _SMCB;
            set
            {
                SetProperty(ref _SMCB, value);
                switch (_SMCB)
                {
                    case SMCBStatus.Error:
                        TISMCB = "SMC-B Fehler";
                        break;
                    case SMCBStatus.ErrorNotFound:
                        TISMCB = "SMC-B Fehler (keine Karte)";
                        break;
                    case SMCBStatus.ErrorLocked:
                        TISMCB = "SMC-B Fehler (Pin gesperrt)";
                        break;
                    case SMCBStatus.NN:
                        TISMCB = "SMC-B ?";
                        break;
                    case SMCBStatus.OK:
                        TISMCB = "SMC-B OK";
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Only updates TIVPNSIS_Online, whose setter does not touch the tooltip; the tray text
        /// follows VPNTI only.
        /// </summary>
        public VPNOnlineStatus VPNSIS
        {
            get => _VPNSIS;
            set
            {
                SetProperty(ref _VPNSIS, value);
                switch (_VPNSIS)
                {
                    case VPNOnlineStatus.ols_nn:
                        TIVPNSIS_Online = "VPNSIS -> Unbekannt";
                        break;
                    case VPNOnlineStatus.ols_Online:
                        TIVPNSIS_Online = "VPNSIS -> Online";
                        break;
                    case VPNOnlineStatus.ols_Offline:
                        TIVPNSIS_Online = "VPNSIS -> Offline";
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// As with SMCB, the switch runs on every assignment, and the resulting TIVPNTI_Online text
        /// becomes the tooltip's second line.
        /// </summary>
        public VPNOnlineStatus VPNTI
        {
            get => _VPNTI;
            set
            {
                SetProperty(ref _VPNTI, value);
                switch (_VPNTI)
                {
                    case VPNOnlineStatus.ols_nn:
                        TIVPNTI_Online = "VPNTI -> Unbekannt";
                        break;
                    case VPNOnlineStatus.ols_Online:
                        TIVPNTI_Online = "VPNTI -> Online";
                        break;
                    case VPNOnlineStatus.ols_Offline:
                        TIVPNTI_Online = "VPNTI -> Offline";
                        break;
                    default:
                        break;
                }
            }
        }

        public string TISMCBInfo
        {
            get => tismcbinfo;
            set => SetProperty(ref tismcbinfo, value);
        }
        public string TISMCB
        {
            get => tismcb;
            set
            {
                // Refreshes the tooltip on every assignment, not only when SetProperty reports a
                // change.
                SetProperty(ref tismcb, value);
                // Aktualisiere den NotifyIcon-Text.
                UpdateNotifyIconText();
            }
        }
        public string TIVPNSIS_Online
        {
            get => tivpnstatus;
            set => SetProperty(ref tivpnstatus, value);
        }
        public string TIVPNTI_Online
        {
            get => tivsdstatus;
            set
            {
                SetProperty(ref tivsdstatus, value);
                // Aktualisiere den NotifyIcon-Text.
                UpdateNotifyIconText();
            }
        }
        public string TiStatus
        {
            get => tistatus;
            set
            {
                SetProperty(ref tistatus, value);
            }
        }
        public string Clientid
        {
            get => clientid;
            set
            {
                // Unlike TISMCB and TIVPNTI_Online, the tooltip is rebuilt here only when the
                // value actually changed.
                if (SetProperty(ref clientid, value))
                {
                    // Aktualisiere den NotifyIcon-Text, sobald sich der Wert ändert.
                    UpdateNotifyIconText();
                }

            }
        }
        public string WorkplaceId
        {
            get => wpid;
            set
            {
                SetProperty(ref wpid, value);
            }
        }
        public string Hint
        {
            get => hint;
            set
            {
                SetProperty(ref hint, value);
            }
        }


        /// <summary>
        /// Aktuell gesteckte Karten
        /// </summary>
        public ObservableCollection<CardDataItem> CurrentCards
        {
            // Replacing the collection raises CurrentCards; changes inside it raise nothing on
            // this class.
            get => cardData;
            set => SetProperty(ref cardData, value);
        }

        /// <summary>
        /// Aktuell gesteckte Heilberufsausweise
        /// </summary>
        public ObservableCollection<CardDataItem> CurrentHBA
        {
            get => currentHBAs;
            set
            {
                // The change handler moves to the new collection, so HBAAvailable keeps following it.
                currentHBAs.CollectionChanged -= CurrentHBAs_CollectionChanged;
                // Setting the same instance again returns false here, and the handler removed
                // above is added back below. Either way, exactly one subscription stays in place.
                if (SetProperty(ref currentHBAs, value))
                    OnPropertyChanged(nameof(HBAAvailable));
                currentHBAs.CollectionChanged += CurrentHBAs_CollectionChanged;
            }
        }

        /// <summary>
        /// Displaydaten der aktuell geöffneten Patienten
        /// </summary>
        public ObservableCollection<CardDataItem> PatientData
        {
            get => savedCards;
            // PatientData is backed by savedCards; as with CurrentCards, only replacement of the
            // collection is announced.
            set => SetProperty(ref savedCards, value);
        }

        /// <summary>
        /// Hat der Arbeitsplatz einen Heilberufsausweis gesteckt
        /// </summary>
        public bool HBAAvailable
        {
            // True while at least one card is in CurrentHBA. Change events come from
            // CurrentHBAs_CollectionChanged and the CurrentHBA setter.
            get { return currentHBAs.Count > 0; }
        }

        #endregion properties

    }
}
