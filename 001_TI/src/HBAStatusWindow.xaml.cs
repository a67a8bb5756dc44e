/*
 * Shows the state of an HBA card through a ProxyClient connector. RefreshCarddata lists the cards
 * and keeps the first one of type HBA in HBACardData. It then queries the PIN.CH status, the
 * PIN.QES status and the signature mode, and writes German status text into properties that raise
 * PropertyChanged for the window's bindings. The PIN states and the mode it reads are stored in
 * fields, and the button handlers use these to decide what to send. Each handler re-reads the
 * matching status afterwards. ShowStatus must assign the proxy client before the first refresh,
 * and the main window's "HBAAvailable" change triggers later refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using TI.StaticClasses;
using Lanmeria.Libs.Utils.Logging;
using Lanmeria.Libs.Utils.DtoTools;
using Lanmeria.Libs.Utils.Threading;
using Lanmeria.Libs.Utils.Extensions;

using Serilog;
using Lanmeria.TIProxyService.Lib.ENUM;
using static Lanmeria.TIProxyService.Lib.ENUM.TIEnums;
using static Lanmeria.TIProxyService.Lib.ENUM.DTOEnum;


using Lanmeria.TIProxyServiceClient;
using Lanmeria.TIProxyService.Lib.Container;
using Newtonsoft.Json;

namespace TI {
    /// <summary>
    /// Interaktionslogik für HBAStatusWindow.xaml
    /// </summary>
    public partial class HBAStatusWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Backing field for the PIN.CH status text. Like the other bound properties here, its
        /// setter raises PropertyChanged every time, even when the value is unchanged. The literal
        /// name passed must match the property name, or the binding will not update.
        /// </summary>
        string cardVerifyPinStatus;
        public string CardVerifyPinStatus
        {
            get { return cardVerifyPinStatus; }
            set
            {
                cardVerifyPinStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CardVerifyPinStatus"));
            }
        }

        /// <summary>
        /// Holds the PIN.QES status text that CheckPinStatusQES builds. It is reset to empty at the
        /// start of each query.
        /// </summary>
        string cardVerifyPinStatusQES;
        public string CardVerifyPinStatusQES
        {
            get { return cardVerifyPinStatusQES; }
            set
            {
                cardVerifyPinStatusQES = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CardVerifyPinStatusQES"));
            }
        }

        /// <summary>
        /// Holds the signature-mode text that CheckSignaturModeStatus assembles line by line with
        /// "\r\n" separators.
        /// </summary>
        string signaturModeStatus;
        public string SignaturModeStatus
        {
            get { return signaturModeStatus; }
            set
            {
                signaturModeStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SignaturModeStatus"));
            }
        }

        /// <summary>
        /// Last PIN.CH state read by CheckPinStatus; btnUnblockPin_Click chooses between unblocking
        /// and verifying from it. A failed query or a missing card does not reset it, so it keeps
        /// the value from the last successful read.
        /// </summary>
        private PinStatusEnum pinStatusCH;
        /// <summary>
        /// Last PIN.QES state read by CheckPinStatusQES; btnUnblockPinQES_Click reads it. Like
        /// pinStatusCH, it is only overwritten by a valid reply.
        /// </summary>
        private PinStatusEnum pinStatusQES;

        /// <summary>
        /// Both values are set only in CheckSignaturModeStatus, from a reply of type
        /// "GetSignatureModeResponse". The text and the enable and disable buttons are derived from
        /// them.
        /// </summary>
        private ComfortSignatureStatusEnum comfortSignatureStatus;
        private SignatureModeEnum signatureMode;

        /// <summary>
        /// Null means no HBA card is known. RefreshCarddata sets it to null before every lookup,
        /// and each status check and button handler tests it before using CardHandle.
        /// </summary>
        private CardDataItem hbacarddata;
        public CardDataItem HBACardData
        {
            get { return hbacarddata; }
            set {
                hbacarddata = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HBACardData"));
            }
        }

        /// <summary>
        /// Assigned only by ShowStatus, after the constructor has run. Every connector call reads
        /// it, so it must be set before RefreshCarddata or any button handler runs.
        /// </summary>
        private ProxyClient _proxyClient;

        /// <summary>
        /// Sets the owner and subscribes to the main window's view model so that a change of its
        /// "HBAAvailable" property reloads the card data while this window is open; the handler is
        /// removed when the window closes. The main window's DataContext must implement
        /// INotifyPropertyChanged, or the cast throws.
        /// </summary>
        public HBAStatusWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            var mainContext = (INotifyPropertyChanged)Application.Current.MainWindow.DataContext;
            mainContext.PropertyChanged += HBAStatusWindow_PropertyChanged;
            this.Closed += (s, e) => mainContext.PropertyChanged -= HBAStatusWindow_PropertyChanged;
        }

        /// <summary>
        /// Only the "HBAAvailable" property, compared case-insensitively, causes a reload; all
        /// other property changes of the main view model are ignored.
        /// </summary>
        private void HBAStatusWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("HBAAvailable", StringComparison.OrdinalIgnoreCase))
            {
                RefreshCarddata();
            }
        }

        /// <summary>
        /// Property change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// HBACardData is cleared first, so a failed or empty lookup leaves it null and the status
        /// checks then do nothing. If the card list reply is invalid, no message is shown; the
        /// warning appears only when a valid list contains no HBA card.
        /// </summary>
        private void RefreshCarddata()
        {
            HBACardData = null;

            ResultValue resultValues = ResultValue.ResultValueFromString(_proxyClient.ConnectorCards());
            if (resultValues != null && resultValues.valid)
            {
                // Takes the first card whose CardType equals the description text of
                // CardTypeEnum.HBA; any further HBA cards are ignored.
                foreach (var card in resultValues.value.Result)
                {
                    CardDataItem cdi = new CardDataItem(card);
                    if (cdi.CardType == CardTypeEnum.HBA.GetDescription())
                    {
                        HBACardData = cdi;
                        break;
                    }
                }
                if (HBACardData != null)
                {
                    // CheckPinStatus and CheckPinStatusQES run synchronously.
                    // CheckSignaturModeStatus returns at its first await and later calls
                    // CheckPinStatusQES again, so the QES text is written twice per refresh.
                    CheckPinStatus();
                    CheckPinStatusQES();
                    CheckSignaturModeStatus();
                }
                else
                {
                    TIClientHelper.NotifyBalloonTipWarning("HBA Pin", "keine HBA gefunden!", 5000);
                }
            }
        }




        /// <summary>
        /// DataContext is the window itself, so the XAML bindings resolve to the properties above.
        /// Show is non-modal and returns at once, so the card lookup runs on the UI thread after
        /// the window is already visible, and the window shows empty fields until it finishes.
        /// </summary>
        public static void ShowStatus(ProxyClient proxyClient)
        {
            HBAStatusWindow statusWindow = new HBAStatusWindow();
            statusWindow.DataContext = statusWindow;
            statusWindow._proxyClient = proxyClient;

            statusWindow.Show();

            statusWindow.RefreshCarddata();
        }

        /// <summary>
        /// Sends the card handle with pintype "PIN.QES" and casts the numeric PinStatus of the
        /// reply to PinStatusEnum. The text starts as a failure message that includes the status
        /// and LeftTries, with "?" when LeftTries is null. The three locked states append an
        /// instruction to it, while VerificationOK and any other value replace it.
        /// </summary>
        private void CheckPinStatusQES()
        {
            CardVerifyPinStatusQES = "";
            if (HBACardData != null && !String.IsNullOrEmpty(HBACardData.CardHandle))
            {
                ResultValue resultValues = null;
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.QES");
                String result = _proxyClient.ConnectorPinStatus(aparams);
                resultValues = ResultValue.ResultValueFromString(result);
                if (resultValues != null && resultValues.valid)
                {
                    string status = resultValues.value.Result.Status.Result;

                    // Stored only on a valid reply. btnUnblockPinQES_Click acts on this value, so
                    // an earlier value stays in effect when a later query fails.
                    pinStatusQES = (PinStatusEnum)resultValues.value.Result.PinStatus;

                    string leftTries = resultValues.value.Result.LeftTries;
                    // Example: PinStatus PINblocked with LeftTries "0" gives "… PinStatus =
                    // PINblocked / Versuche=0", followed by a line asking for the PUK.
                    CardVerifyPinStatusQES = $"Pin (PIN.QES) Prüfung des HBA war nicht erfolgreich! PinStatus = {pinStatusQES} / Versuche={(leftTries ?? "?")}";
                    switch (pinStatusQES)
                    {
                        case PinStatusEnum.VerifiableTransportPIN:
                            CardVerifyPinStatusQES += $"\r\nBitte Transport-Pin durch Vergabe einer individuellen PIN entsperren (Pin ändern (PIN.QES))";
                            break;
                        case PinStatusEnum.PINblocked:
                            CardVerifyPinStatusQES += $"\r\nBitte Karte durch Eingabe der PUK entsperren (Pin entsperren (PIN.QES))";
                            break;
                        case PinStatusEnum.PINverifiable:
                            CardVerifyPinStatusQES += $"\r\nBitte Karte durch Eingabe der PIN entsperren (Pin entsperren (PIN.QES))";
                            break;
                        case PinStatusEnum.VerificationOK:
                            CardVerifyPinStatusQES = $"HBA (PIN.QES) Karte ist entsperrt. PinStatus = {pinStatusQES}";

                            break;
                        default:
                            CardVerifyPinStatusQES = $"PinStatus (PIN.QES) = {pinStatusQES}";
                            break;

                    }
                }
                else
                {

                    // An invalid or missing reply shows the handle in the text and logs the raw
                    // reply string, which may be null, for diagnosis.
                    CardVerifyPinStatusQES = $"Pin-Abfrage (PIN.QES) des HBA {HBACardData.CardHandle} fehlgeschlagen!";
                    Serilog.Log.Error("HBAStatusWindow.CheckPinStatus (PIN.QES): " + CardVerifyPinStatusQES + "\r\n" + result);

                }
            }
        }

        /// <summary>
        /// Same flow as CheckPinStatusQES but for pintype "PIN.CH", storing the result in
        /// pinStatusCH. btnChangePin_Click and both branches of btnUnblockPin_Click call it to
        /// refresh the text.
        /// </summary>
        private void CheckPinStatus()
        {
            CardVerifyPinStatus = "";
            if (HBACardData != null && !String.IsNullOrEmpty(HBACardData.CardHandle))
            {
                ResultValue resultValues = null;
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.CH");
                String result = _proxyClient.ConnectorPinStatus(aparams);
                resultValues = ResultValue.ResultValueFromString(result);
                if (resultValues != null && resultValues.valid)
                {
                    string status = resultValues.value.Result.Status.Result;

                    // This value steers btnUnblockPin_Click: PINblocked leads to an unblock with
                    // PUK, PINverifiable leads to a PIN verification, and any other value leads to
                    // the "already unlocked" notice.
                    pinStatusCH = (PinStatusEnum)resultValues.value.Result.PinStatus;

                    string leftTries = resultValues.value.Result.LeftTries;
                    // The failure text is written first and then appended to or replaced by the
                    // switch below. Example: PINverifiable with LeftTries null gives "Versuche=?"
                    // plus the PIN entry hint.
                    CardVerifyPinStatus = $"Pin (PIN.CH) Prüfung des HBA war nicht erfolgreich! PinStatus = {pinStatusCH} / Versuche={(leftTries ?? "?")}";
                    switch (pinStatusCH)
                    {
                        case PinStatusEnum.VerifiableTransportPIN:
                            CardVerifyPinStatus += $"\r\nBitte Transport-Pin durch Vergabe einer individuellen PIN entsperren (Pin ändern (PIN.CH))";
                            break;
                        case PinStatusEnum.PINblocked:
                            CardVerifyPinStatus += $"\r\nBitte Karte durch Eingabe der PUK entsperren (Pin entsperren (PIN.CH))";
                            break;
                        case PinStatusEnum.PINverifiable:
                            CardVerifyPinStatus += $"\r\nBitte Karte durch Eingabe der PIN entsperren (Pin entsperren (PIN.CH))";
                            break;
                        case PinStatusEnum.VerificationOK:
                            CardVerifyPinStatus = $"HBA Karte (PIN.CH) ist entsperrt. PinStatus = {pinStatusCH}";

                            break;
                        default:
                            CardVerifyPinStatus = $"PinStatus (PIN.CH) = {pinStatusCH}";
                            break;

                    }
                }
                else
                {

                    CardVerifyPinStatus = $"Pin-Abfrage (PIN.CH) des HBA {HBACardData.CardHandle} fehlgeschlagen!";
                    Log.Error("HBAStatusWindow.CheckPinStatus: " + CardVerifyPinStatus + "\r\n" + result);

                }
            }
        }

        /// <summary>
        /// Async void, so callers do not wait for it and it runs on after its first await. The
        /// disable button is enabled before the reply is examined. The text and the remaining
        /// button states are set only when the reply is valid and its ValueResultType is exactly
        /// "GetSignatureModeResponse". Whatever the reply, as long as a card handle was present at
        /// the start, it finishes by re-reading the PIN.QES status.
        /// </summary>
        private async void CheckSignaturModeStatus()
        {
            SignaturModeStatus = "";
            if (HBACardData != null && !String.IsNullOrEmpty(HBACardData.CardHandle))
            {
                ResultValue resultValues = null;

                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                resultValues = ResultValue.ResultValueFromString(await _proxyClient.ConnectorSignatureStatusAsync(aparams));
                btnDisableComfortSignature.IsEnabled = true;
                if (resultValues != null && resultValues.valid && resultValues.ValueResultType == "GetSignatureModeResponse")
                {
                    // The mode is reset so that a reply without SessionInfo shows Undefined
                    // instead of a mode left over from an earlier call.
                    signatureMode = SignatureModeEnum.Undefined;

                    this.comfortSignatureStatus = (ComfortSignatureStatusEnum)resultValues.value.Result.ComfortSignatureStatus;
                    if( resultValues.value.Result.SessionInfo != null)
                        this.signatureMode = (SignatureModeEnum)resultValues.value.Result.SessionInfo.SignatureMode;
                    SignaturModeStatus = "Signatur-Modus:";
                    switch (comfortSignatureStatus)
                    {
                        // Activated in Comfort mode keeps disable enabled and turns enable off.
                        // Activated in any other mode turns enable on and disable off.
                        // NotActivated only adds text and leaves both buttons as they were, and
                        // any other status adds nothing after "Signatur-Modus:".
                        case ComfortSignatureStatusEnum.Activated:
                            SignaturModeStatus += $" aktiviert -> Modus: {signatureMode}";
                            btnEnableComfortSignature.IsEnabled = true;
                            if (signatureMode == SignatureModeEnum.Comfort)
                            {
                                // In Comfort mode the code reads SessionInfo directly. It is
                                // non-null here, because signatureMode can only be Comfort after
                                // being read from SessionInfo above.
                                SignaturModeStatus += $"\r\nSignaturen verfügbar: {resultValues.value.Result.SessionInfo.CountRemaining}";
                                String timeRemaining = resultValues.value.Result.SessionInfo.TimeRemaining;
                                // TimeRemaining is an ISO 8601 string, and DateTools converts it
                                // to a DateTime for display.
                                SignaturModeStatus += $"\r\nModus verfügbar bis: {DateTools.ConvertIso8601ToDateTime(timeRemaining)}";
                                btnEnableComfortSignature.IsEnabled = false;
                            }
                            else
                            {
                                btnDisableComfortSignature.IsEnabled = false;
                            }

                            break;
                        case ComfortSignatureStatusEnum.NotActivated:
                            SignaturModeStatus += " inaktiv";
                            break;
                    }
                }

                CheckPinStatusQES();

            }

        }

        /// <summary>
        /// The wait dialog stays open while the reader handles the PIN change. The finally block
        /// closes it even if the awaited call throws. The reply is parsed with JsonConvert, and
        /// only a valid reply leads to a new PIN.CH status read; an invalid reply gives no message.
        /// </summary>
        private async void btnChangePin_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.CH");
                String result = "";
                var wdlg = WaitDlg.ShowWaitDlg(this, "HBA-Pin ändern", "Bitte die PIN am Kartenleser ändern");
                try
                {
                    result = await _proxyClient.ConnectorChangePinAsync(aparams);
                }
                finally
                {
                    wdlg.Close();
                }
                if (result != null)
                {
                    var resultValues = JsonConvert.DeserializeObject<ResultValue>(result);
                    if (resultValues != null && resultValues.valid)
                    {
                        CheckPinStatus();
                    }
                }
            }
        }

        /// <summary>
        /// The action is chosen from pinStatusCH as last read, not by a fresh query. The connector
        /// calls are synchronous, so the UI thread waits while the reader asks for the PUK or PIN.
        /// </summary>
        private void btnUnblockPin_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.CH");
                String result = "";
                if (pinStatusCH == PinStatusEnum.PINblocked)
                {
                    result = _proxyClient.ConnectorUnblockPin(aparams);
                    if (result != null)
                    {
                        var resultValues = JsonConvert.DeserializeObject<ResultValue>(result);
                        if (resultValues != null && resultValues.valid)
                        {
                            string x = resultValues.value.Result.UnblockPinResponse1.Status.Result;
                            // A PinResult of 1 is treated as success. Any other value is shown
                            // with its PinResultEnum name; Enum.GetName returns null for an
                            // undefined number, which appears as an empty name before the number
                            // in brackets.
                            int pinResult = Convert.ToInt32(resultValues.value.Result.UnblockPinResponse1.PinResult);
                            string leftTries = resultValues.value.Result.UnblockPinResponse1.LeftTries;
                            if (pinResult == 1)
                            {
                                TIClientHelper.NotifyBalloonTipInfo("HBA Pin", "Karte wurde erfolgreich entsperrt.", 5000);
                            }
                            else
                            {
                                String s = Enum.GetName(typeof(PinResultEnum), pinResult);

                                TIClientHelper.NotifyBalloonTipError("HBA Pin", $"Karte wurde nicht entsperrt!\r\nPinResult = {s} ({pinResult})\r\nVersuche={(leftTries ?? "?")} ", 5000);
                            }
                            // The PIN.CH status is read again whatever PinResult was, so the text
                            // and pinStatusCH reflect the new card state.
                            CheckPinStatus();
                        }
                    }
                }
                else if (pinStatusCH == PinStatusEnum.PINverifiable)
                {
                    // This branch handles a PIN that can be verified, by asking for the PIN rather
                    // than the PUK.
                    result = _proxyClient.ConnectorVerifyPin(aparams);
                    if (result != null)
                    {
                        var resultValues = JsonConvert.DeserializeObject<ResultValue>(result);
                        if (resultValues != null && resultValues.valid)
                        {
                            string status = resultValues.value.Result.VerifyPinResponse1.Status.Result;
                            int pinResult = Convert.ToInt32(resultValues.value.Result.VerifyPinResponse1.PinResult);
                            string leftTries = resultValues.value.Result.VerifyPinResponse1.LeftTries;
                            if (pinResult != 1)
                            {
                                String s = Enum.GetName(typeof(PinResultEnum), pinResult);
                                TIClientHelper.NotifyBalloonTipError("HBA Pin", $"Pin-Eingabe fehlerhaft!\r\nPinResult = {s} ({pinResult})\r\nVersuche={(leftTries ?? "?")} ", 5000);
                            }
                            else
                            {
                                TIClientHelper.NotifyBalloonTipInfo("HBA Pin", "Pin Eingabe OK", 5000);

                                // ConnectorInit is called only after a successful verification,
                                // before the PIN.CH status is read again.
                                _proxyClient.ConnectorInit(1);
                            }
                            CheckPinStatus();
                        }
                    }

                }
                else
                {
                    // Reached for every stored status other than PINblocked and PINverifiable.
                    TIClientHelper.NotifyBalloonTipInfo("HBA Pin", "Karte ist bereits entsperrt!", 5000);
                }
            }
        }

        /// <summary>
        /// Uses the synchronous ConnectorChangePin, so the UI thread waits for the reader while the
        /// wait dialog is open. The dialog is closed in finally, and the PIN.QES status is read
        /// again only on a valid reply.
        /// </summary>
        private void btnChangePinQES_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.QES");
                String result = "";
                var wdlg = WaitDlg.ShowWaitDlg(this, "HBA-Pin (PIN.QES) ändern", "Bitte die PIN am Kartenleser ändern");
                try
                {
                    result = _proxyClient.ConnectorChangePin(aparams);
                }
                finally
                {
                    wdlg.Close();
                }
                if (result != null)
                {
                    var resultValues = JsonConvert.DeserializeObject<ResultValue>(result);
                    if (resultValues != null && resultValues.valid)
                    {
                        CheckPinStatusQES();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the stored PIN.QES status is PINblocked and sends the unblock request for
        /// "PIN.QES". With any other stored status the click does nothing and shows no message.
        /// </summary>
        private void btnUnblockPinQES_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                aparams.Add("pintype", "PIN.QES");
                String result = "";
                if (pinStatusQES == PinStatusEnum.PINblocked)
                {
                    result = _proxyClient.ConnectorUnblockPin(aparams);
                    if (result != null)
                    {
                        var resultValues = JsonConvert.DeserializeObject<ResultValue>(result);
                        if (resultValues != null && resultValues.valid)
                        {
                            string x = resultValues.value.Result.UnblockPinResponse1.Status.Result;
                            // Same handling as the PIN.CH unblock: 1 counts as success, and
                            // otherwise the name from PinResultEnum, or nothing, is shown with the
                            // number and the remaining tries.
                            int pinResult = Convert.ToInt32(resultValues.value.Result.UnblockPinResponse1.PinResult);
                            string leftTries = resultValues.value.Result.UnblockPinResponse1.LeftTries;
                            if (pinResult == 1)
                            {
                                TIClientHelper.NotifyBalloonTipInfo("HBA Pin", "Karte wurde erfolgreich entsperrt.", 5000);
                            }
                            else
                            {
                                String s = Enum.GetName(typeof(PinResultEnum), pinResult);

                                TIClientHelper.NotifyBalloonTipError("HBA Pin", $"Karte wurde nicht entsperrt!\r\nPinResult = {s} ({pinResult})\r\nVersuche={(leftTries ?? "?")} ", 5000);
                            }
                            CheckPinStatusQES();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Asks for the QES PIN at the reader. A fault message is shown only for an invalid or
        /// unreadable reply. The signature status is checked again in every case, even when no card
        /// is present, in which case it only clears the text.
        /// </summary>
        private async void btnEnableComfortSignature_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                String result = "";
                var wdlg = WaitDlg.ShowWaitDlg(this, "Komfortsignatur für HBA aktivieren", "Bitte die PIN (QES) am Kartenleser eingeben");
                try
                {
                    result = await _proxyClient.ConnectorEnableComfortSignatureAsync(aparams);
                }
                finally
                {
                    wdlg.Close();
                }
                if (result != null)
                {
                    ResultValue resultValues = ResultValue.ResultValueFromString(result);
                    if (resultValues == null || !resultValues.valid)
                    {
                        // The fault message of the reply is shown when it can be read; the
                        // null-conditional chain falls back to the fixed text when the reply or
                        // any part of the path is null.
                        MessageBox.Show(resultValues?.value?.Error?.FaultMessage ?? "Komfortsignatur konnte nicht aktiviert werden!");
                    }
                }
            }
            CheckSignaturModeStatus();
        }

        /// <summary>
        /// An info balloon is shown before the request is sent. A valid reply brings a success
        /// balloon. An invalid reply brings an error balloon whose second line is the fault
        /// message, or empty when none can be read. A null reply gives no balloon.
        /// CheckSignaturModeStatus then runs in every case and sets the button states again.
        /// </summary>
        private async void btnDisableComfortSignature_Click(object sender, RoutedEventArgs e)
        {
            if (HBACardData != null && HBACardData.CardHandle != "")
            {
                Dictionary<string, string> aparams = new Dictionary<string, string>();
                aparams.Add("ehchandle", HBACardData.CardHandle);
                TIClientHelper.NotifyBalloonTipInfo("Komfortsignatur für HBA deaktivieren", $"Komfortsignatur für HBA {HBACardData.CardHandle} wird deaktiviert.", 5000);
                String result = "";
                result = await _proxyClient.ConnectorDisableComfortSignatureAsync(aparams);
                if (result != null)
                {
                    ResultValue resultValues = ResultValue.ResultValueFromString(result);
                    if (resultValues != null && resultValues.valid)
                    {
                        TIClientHelper.NotifyBalloonTipInfo("Komfortsignatur für HBA deaktivieren", $"Komfortsignatur wurde deaktiviert.", 5000);
                    }
                    else
                    {
                        TIClientHelper.NotifyBalloonTipError("Komfortsignatur für HBA deaktivieren", $"Fehler!\r\n{resultValues?.value?.Error?.FaultMessage}", 5000);
                    }
                }
            }
            CheckSignaturModeStatus();
        }
    }
}
