/*
 * Reads a patient's card (eGK or KVK) through the proxy service client, shows the result, and
 * hands the card data to a calling program through a mailslot, a data file, or both. ReadCard does
 * the work: for an eGK it combines the configured online-check mode with the proof status saved
 * from an earlier read, sometimes asks the user, calls ConnectorReadCardAsync, decompresses the
 * four returned data parts and opens a comparison window before the transfer. The click handlers
 * pick the card or stored record from the two grids and call ReadCard or send stored data
 * directly. LoadData and FilterData both work on the PatientData collection, which this page
 * shares with the main window through the common data context. The transfer target is decided by
 * whether the main window's IPCName and DataFileName are non-empty.
 */
using Lanmeria.Libs.Utils.Mailslots;
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyServiceClient;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TI.DataContextClasses;
using TI.StaticClasses;

namespace TI.Pages
{
    /// <summary>
    /// eGK-Informationen-Seite
    /// Page of eGK information
    /// </summary>
    public partial class VSDMView : Page
    {
        /// <summary>
        /// Default collection view of PatientData. Because WPF shares the default view, the filter
        /// set on it in tbKartendatenSuche_TextChanged applies to every control that binds the same
        /// collection without its own view.
        /// </summary>
        ICollectionView MyData;
        /// <summary>
        /// Prefix used by FilterData. It starts empty, and every string starts with an empty
        /// string, so before any input every item that has a Name passes.
        /// </summary>
        private string SearchText = string.Empty;

        /// <summary>
        /// Instanz des Client für Kommunikation mit dem Proxy-Service
        /// Instanz des Client für Kommunikation mit dem Proxy-Service
        /// </summary>
        private ProxyClient ProxyServiceClient
        {
            get
            {
                // Read from the factory on every access, so each call uses whatever client is
                // current at that moment rather than one cached when the page was built.
                return ProxyClientFactory.Instance.CurrentClient;
            }
        }
        /// <summary>
        /// IPC-Name der Mailslot-Nachricht
        /// </summary>
        private string IPCName
        {
            get
            {
                // Target for the mailslot transfer. A null or empty value turns that transfer off
                // in ReadCard and pmiSendSavedCardData_Click.
                return ((MainWindow)(Application.Current.MainWindow)).IPCName;
            }
        }
        /// <summary>
        /// Name der Datei für Dateikommunikation
        /// </summary>
        private string DataFileName
        {
            get 
            {
                // Target path for the file transfer. A null or empty value turns the file transfer
                // off; File.WriteAllText replaces any existing file at this path.
                return ((MainWindow)(Application.Current.MainWindow)).DataFileName;
            }     
        }
        /// <summary>
        /// Proxyclient Einstellungen aus der ConnectService Comfig lesen
        /// </summary>
        private TIClientSettingsLoader.TIClientSettings ClientSettings
        {
            get
            {
                // Supplies modeOnline_Check, which ReadCard uses, and kartendaten_Filter, which
                // LoadData uses.
                return ((MainWindow)(Application.Current.MainWindow)).ClientSettings;
            }
        }

        private MainWindowStatusContext GetStatusContext
        {
            get
            {
                // Both casts are repeated on every access and throw InvalidCastException if the
                // main window or its DataContext is not of the expected type.
                return (MainWindowStatusContext)((MainWindow)(Application.Current.MainWindow)).DataContext;
            }
        }

        public VSDMView()
        {
            InitializeComponent();
            // The page uses the main window's status context as its own, so its bindings and
            // LoadData work on the same PatientData instance as the main window.
            this.DataContext = GetStatusContext;
            MyData = CollectionViewSource.GetDefaultView(GetStatusContext.PatientData);
        }

        #region Private Methods

        /// <summary>
        /// Lese eGK- bzw. KVK-Karten Daten
        /// </summary>
        /// <param name="cardtoread">Karte, die eingelesen werden soll</param>
        private async void ReadCard(CardDataItem cardtoread, EGKCardData savedcarddata = null,bool bDefaultOnlinecheck = true)
        {
            // Declared outside the try so the catch at the end can log the raw proxy response that
            // led to an exception.
            string sResult = "";
            try
            {
                // A null card, or a CardType other than "EGK" or "KVK", skips every branch, so the
                // method returns without any call or message.
                if (cardtoread != null)
                {
                    if (cardtoread.CardType == "EGK")
                    {
                        // The card handle is always sent. The two flag entries are added only
                        // after the mode decision below and only if the user did not cancel.
                        Dictionary<string, string> parameters = new Dictionary<string, string> { { "ehchandle", cardtoread.CardHandle } };
                        bool bReadOnlineReceipt = false;
                        bool bPerformOnlineCheck = false;
                        // Starts as Yes, so only a Cancel answer in one of the USER-mode prompts
                        // stops the read at the check after the switch.
                        MessageBoxResult mbr = MessageBoxResult.Yes;
                        // The mode and the saved PNStatus pick the two flags. ALWAYS checks online
                        // in every case and skips the receipt only for NICHT_VORHANDEN or
                        // NICHT_GEPRUEFT. FIRST and NEVER do neither for those two statuses. For
                        // any other status, or when there is none, FIRST does both and NEVER reads
                        // the receipt only. A mode outside these four leaves both flags false.
                        switch (ClientSettings.modeOnline_Check)
                        {
                            case ModeOnline_Check.ALWAYS:  // Oncheck Ja
                                // No saved data, or saved data with no PNStatus, counts as an
                                // unknown status and sets both flags.
                                if (savedcarddata?.PNStatus != null)
                                {
                                    switch (savedcarddata.PNStatus.Value)
                                    {
                                        case TIEnums.PNErgebnis.NICHT_VORHANDEN:
                                        case TIEnums.PNErgebnis.NICHT_GEPRUEFT:
                                            bReadOnlineReceipt = false;
                                            bPerformOnlineCheck = true;
                                            break;

                                        case TIEnums.PNErgebnis.UNGUELTIG_INVALIDE_SIGNATUR:
                                        case TIEnums.PNErgebnis.UNGUELTIG_KEINE_TI:
                                        case TIEnums.PNErgebnis.UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN:
                                        case TIEnums.PNErgebnis.UNGUELTIG_PROTOKOLLIERUNG_FEHLGESCHLAGEN:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = true;
                                            break;

                                        default:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = true;
                                            break;
                                    }

                                }
                                else
                                {
                                    bReadOnlineReceipt = true;
                                    bPerformOnlineCheck = true;
                                }
                                break;

                            case ModeOnline_Check.FIRST:   // Oncheck erst ab neuem Quartal
                                // Worked case: FIRST with a saved status of NICHT_GEPRUEFT sends
                                // readonlinereceipt False and performonlinecheck False, while
                                // UNGUELTIG_KEINE_TI sends True for both.
                                if (savedcarddata?.PNStatus != null)
                                {
                                    switch (savedcarddata.PNStatus.Value)
                                    {
                                        case TIEnums.PNErgebnis.NICHT_VORHANDEN:
                                        case TIEnums.PNErgebnis.NICHT_GEPRUEFT:
                                            bReadOnlineReceipt = false;
                                            bPerformOnlineCheck = false;
                                            break;

                                        case TIEnums.PNErgebnis.UNGUELTIG_INVALIDE_SIGNATUR:
                                        case TIEnums.PNErgebnis.UNGUELTIG_KEINE_TI:
                                        case TIEnums.PNErgebnis.UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN:
                                        case TIEnums.PNErgebnis.UNGUELTIG_PROTOKOLLIERUNG_FEHLGESCHLAGEN:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = true;
                                            break;

                                        default:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = true;
                                            break;
                                    }

                                }
                                else
                                {
                                    bReadOnlineReceipt = true;
                                    bPerformOnlineCheck = true;
                                }
                                break;

                            case ModeOnline_Check.NEVER:   // Oncheck nie
                                // In NEVER mode performOnlineCheck stays false for every status.
                                // Only the receipt flag varies.
                                if (savedcarddata?.PNStatus != null)
                                {
                                    switch (savedcarddata.PNStatus.Value)
                                    {
                                        case TIEnums.PNErgebnis.NICHT_VORHANDEN:
                                        case TIEnums.PNErgebnis.NICHT_GEPRUEFT:
                                            bReadOnlineReceipt = false;
                                            bPerformOnlineCheck = false;
                                            break;

                                        case TIEnums.PNErgebnis.UNGUELTIG_INVALIDE_SIGNATUR:
                                        case TIEnums.PNErgebnis.UNGUELTIG_KEINE_TI:
                                        case TIEnums.PNErgebnis.UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN:
                                        case TIEnums.PNErgebnis.UNGUELTIG_PROTOKOLLIERUNG_FEHLGESCHLAGEN:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = false;
                                            break;

                                        default:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = false;
                                            break;
                                    }
                                }
                                else
                                {
                                    bReadOnlineReceipt = true;
                                    bPerformOnlineCheck = false;
                                }
                                break;

                            case ModeOnline_Check.USER:   // Online-Check nach Benutzerwahl
                                // USER is the only mode that can ask the user. Both the
                                // outdated-proof prompt and the invalid-proof prompt can return
                                // Cancel, which ends the read.
                                if (savedcarddata?.PNStatus != null)
                                {
                                    switch (savedcarddata.PNStatus.Value)
                                    {
                                        case TIEnums.PNErgebnis.NICHT_VORHANDEN:
                                        case TIEnums.PNErgebnis.NICHT_GEPRUEFT:
                                            bReadOnlineReceipt = false;
                                            bPerformOnlineCheck = true;
                                            // With no saved timestamp there is no prompt, so the
                                            // read goes ahead with an online check and without the
                                            // receipt.
                                            if (savedcarddata.PNTimestamp != null)
                                            {
                                                // Compares Item4 of the tuples that QuartalFromDate
                                                // returns for the saved timestamp and for the
                                                // current time. The user is asked only when the
                                                // saved value is the smaller one.
                                                if (DateTools.QuartalFromDate(savedcarddata.PNTimestamp.Value).Item4 < DateTools.QuartalFromDate(DateTime.Now).Item4)
                                                {
                                                    mbr = MessageBox.Show("Der Prüfungsnachweis der Karte von " + cardtoread.Name + " ist veraltet.\r\nSoll eine Onlineprüfung der Karte durchgeführt werden?", "Onlineprüfung erforderlich", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                                    // Yes gives check True. No gives check False but
                                                    // still reads the receipt. Cancel leaves mbr at
                                                    // Cancel, which aborts the read further down.
                                                    bPerformOnlineCheck = mbr == MessageBoxResult.Yes;
                                                    bReadOnlineReceipt = true;
                                                }
                                            }
                                            break;

                                        case TIEnums.PNErgebnis.UNGUELTIG_INVALIDE_SIGNATUR:
                                        case TIEnums.PNErgebnis.UNGUELTIG_KEINE_TI:
                                        case TIEnums.PNErgebnis.UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN:
                                        case TIEnums.PNErgebnis.UNGUELTIG_PROTOKOLLIERUNG_FEHLGESCHLAGEN:
                                            // Both flags follow the answer: Yes sets both, and No
                                            // clears both but the read still runs. Cancel aborts.
                                            // This prompt is shown without an owner window or
                                            // icon.
                                            mbr = MessageBox.Show(string.Format("Der Prüfungsnachweis der Karte von {0} ist ungültig ({1}).\r\nSoll eine Onlineprüfung der Karte durchgeführt werden?", cardtoread.Name, savedcarddata.PNStatus), "Onlineprüfung erforderlich", MessageBoxButton.YesNoCancel);
                                            bReadOnlineReceipt = mbr == MessageBoxResult.Yes;
                                            bPerformOnlineCheck = mbr == MessageBoxResult.Yes;
                                            break;
                                        default:
                                            bReadOnlineReceipt = true;
                                            bPerformOnlineCheck = true;
                                            break;
                                    }
                                }
                                else
                                {
                                    bReadOnlineReceipt = true;
                                    bPerformOnlineCheck = true;
                                }
                                break;
                        }

                        // Reached with mbr still Yes in every mode except USER, so only a USER
                        // prompt can take the cancel branch.
                        if (mbr != MessageBoxResult.Cancel)
                        {

                            // A caller that passes bDefaultOnlinecheck = false forces a full
                            // online check in every mode. This overrides whatever the prompt above
                            // decided, unless the user cancelled.
                            if (!bDefaultOnlinecheck)
                            {
                                bReadOnlineReceipt = true;
                                bPerformOnlineCheck = true;
                            }

                            // bool.ToString sends the values as the strings "True" and "False".
                            parameters.Add("readonlinereceipt", bReadOnlineReceipt.ToString());
                            parameters.Add("performonlinecheck", bPerformOnlineCheck.ToString());


                            // The text of the wait dialog depends only on the final online-check
                            // flag, after any forced override.
                            WaitDlg wd;
                            if (bPerformOnlineCheck)
                                wd = WaitDlg.ShowWaitDlg(Application.Current.MainWindow, "Onlineprüfung der Karte wird durchgeführt.", "Eine Onlineprüfung der Karte von\r\n" + cardtoread.Name + " ist erforderlich\r\n\r\nBitte um ein wenig Geduld.");
                            else wd = WaitDlg.ShowWaitDlg(Application.Current.MainWindow, "Karte wird gelesen.", "Die Kartendaten werden von der\r\nKarte des Patienten " + cardtoread.Name + " eingelesen.\r\n\r\nBitte um ein wenig Geduld.");

                            // The wait dialog is closed once the call returns or throws.
                            try
                            {
                                // The finally block closes the wait dialog even if the proxy call
                                // throws. The exception then reaches the outer catch, which logs
                                // it and shows it.
                                sResult = await ProxyServiceClient.ConnectorReadCardAsync(parameters);
                            }
                            finally
                            {
                                if (wd != null)
                                    wd.Close();
                            }

                            // Only a valid result whose ValueResultType is "ReadVSDResponse" is
                            // treated as eGK data. A null result, for example from an empty
                            // response string, goes to the error branch with empty details.
                            ResultValue res = JsonConvert.DeserializeObject<ResultValue>(sResult);

                            if (res != null && res.valid && res.ValueResultType == "ReadVSDResponse")
                            {
                                // Each of the four parts is turned into a string and passed
                                // through Decompress2String. A null part throws on ToString, and
                                // the outer catch handles it.
                                string strAVD = res.value.Result.AllgemeineVersicherungsdaten.ToString();
                                strAVD = CardDataDecompressHelper.Decompress2String(strAVD);
                                string strPVD = res.value.Result.PersoenlicheVersichertendaten.ToString();
                                strPVD = CardDataDecompressHelper.Decompress2String(strPVD);
                                string strGVD = res.value.Result.GeschuetzteVersichertendaten.ToString();
                                strGVD = CardDataDecompressHelper.Decompress2String(strGVD);
                                string strPN = res.value.Result.Pruefungsnachweis.ToString();
                                strPN = CardDataDecompressHelper.Decompress2String(strPN);

                                // The main window reloads its data, and this finishes before
                                // CheckCardData runs on the four decompressed strings.
                                await ((MainWindow)(Application.Current.MainWindow)).LoadDataAsync(null);
                                // When CheckCardData returns false the method ends here: no window
                                // is shown and nothing is transferred.
                                if (((MainWindow)(Application.Current.MainWindow)).CheckCardData(strAVD, strPVD, strGVD, strPN))   //bestehend/geänderte Daten
                                {
                                    // The constructor takes the parts in the order PVD, AVD, GVD,
                                    // PN, not the order in which they were extracted above. The
                                    // saved-data copy below uses the same order.
                                    EGKCardData newcarddata = new EGKCardData(strPVD, strAVD, strGVD, strPN);
                                    EGKCardData oldcarddata = null;
                                    // The old record is rebuilt from the saved uncompressed XML
                                    // strings, so its PNTimestamp can be compared with the new one
                                    // in the transfer blocks.
                                    if (savedcarddata != null)
                                        oldcarddata = new EGKCardData(savedcarddata.UC_PersoenlicheVersichertendatenXML, savedcarddata.UC_AllgemeineVersicherungsdatenXML, savedcarddata.UC_GeschuetzteVersichertendatenXML, savedcarddata.UC_PruefungsnachweisXML);
                                    ShowVSDWindow showvsd;
                                    // With saved data the window gets both records. Without it the
                                    // window gets the argument 2, and only in that case is the
                                    // main window set as its owner.
                                    if(oldcarddata != null)
                                        showvsd = new ShowVSDWindow(cardtoread, newcarddata, oldcarddata);
                                    else
                                    showvsd = new ShowVSDWindow(cardtoread, newcarddata, 2) { Owner = Application.Current.MainWindow };
                                    
                                    // ShowDialog blocks until the window is closed, so the
                                    // transfers below start only after the user has seen the data.
                                    showvsd.ShowDialog();

                                    // A non-empty IPCName sends the new data over a mailslot. The
                                    // using block disposes the client even when SendMessage
                                    // throws.
                                    if (!String.IsNullOrEmpty(IPCName))
                                    {
                                        try
                                        {
                                            using (MailslotClient mailslotClient = new MailslotClient(IPCName))
                                            {

                                                // A separate object is built, so replacing its proof
                                                // XML below leaves newcarddata, which was shown in
                                                // the window, unchanged.
                                                EGKCardData newcarddatatosend = new EGKCardData(strPVD, strAVD, strGVD, strPN);  //Daten an Arztsoftware senden
                                                //Update auf neuen Prüfungsnachweis nur wenn die prüfung neuer als die Prüfung auf dem Kartenspeicher ist
                                                if (oldcarddata != null)
                                                {
                                                    // Worked case: if the old proof is dated 10:00 and
                                                    // the new one 09:00, then 09:00 <= 10:00 and the old
                                                    // proof XML is sent. If the new proof has no
                                                    // timestamp but the old one has, the old proof is
                                                    // also kept.
                                                    if (oldcarddata.PNTimestamp != null &&
                                                        newcarddatatosend.PNTimestamp != null)
                                                    {
                                                        if(newcarddatatosend.PNTimestamp <= oldcarddata.PNTimestamp)
                                                            newcarddatatosend.UC_PruefungsnachweisXML = oldcarddata.UC_PruefungsnachweisXML;

                                                    }
                                                    else if (oldcarddata.PNTimestamp != null)
                                                        newcarddatatosend.UC_PruefungsnachweisXML = oldcarddata.UC_PruefungsnachweisXML;
                                                }
                                                // The whole EGKCardData object is sent as one JSON
                                                // message.
                                                mailslotClient.SendMessage(JsonConvert.SerializeObject(newcarddatatosend));
                                                MessageBox.Show("Kartendaten des Versicherten \"" + newcarddata.Vorname + " " + newcarddata.Name + "\" wurden eingelesen und übergeben.\r\nTI-Anwendung wird beendet!", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);

                                                // No return follows this close, so the file branch
                                                // below also runs when DataFileName is set as well.
                                                Application.Current.MainWindow.Close();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed send only shows the error. The main window
                                            // stays open and the file branch can still run.
                                            MessageBox.Show("Fehler: Kartendaten des Versicherten \"" + newcarddata.Vorname + " " + newcarddata.Name + "\" konnten nicht übergeben werden!.\r\n" + ex.Message, "Kartendatenübergabe fehlgeschlagen", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    if (!String.IsNullOrEmpty(DataFileName))
                                    {
                                        try
                                        {
                                            EGKCardData newcarddatatosend = new EGKCardData(strPVD, strAVD, strGVD, strPN);  //Daten an Arztsoftware senden
                                            //Update auf neuen Prüfungsnachweis nur wenn die prüfung neuer als die Prüfung auf dem Kartenspeicher ist
                                            if (oldcarddata != null)
                                            {
                                                if (oldcarddata.PNTimestamp != null &&
                                                    newcarddatatosend.PNTimestamp != null)
                                                {
                                                    if (newcarddatatosend.PNTimestamp <= oldcarddata.PNTimestamp)
                                                        newcarddatatosend.UC_PruefungsnachweisXML = oldcarddata.UC_PruefungsnachweisXML;

                                                }
                                                else if (oldcarddata.PNTimestamp != null)
                                                    newcarddatatosend.UC_PruefungsnachweisXML = oldcarddata.UC_PruefungsnachweisXML;
                                            }
                                            
                                            // Same proof-keeping rule as the mailslot branch. The
                                            // JSON overwrites the file at DataFileName.
                                            File.WriteAllText(DataFileName, JsonConvert.SerializeObject(newcarddatatosend));
                                            MessageBox.Show("Kartendaten des Versicherten \"" + newcarddata.Vorname + " " + newcarddata.Name + "\" wurden eingelesen und übergeben.\r\nTI-Anwendung wird beendet!", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                                            Application.Current.MainWindow.Close();
                                            // Both the success path and the failure path return
                                            // here, which ends the method after the file transfer.
                                            return;
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show("Fehler: Kartendaten des Versicherten \"" + newcarddata.Vorname + " " + newcarddata.Name + "\" konnten nicht übergeben werden!.\r\n" + ex.Message, "Kartendatenübergabe fehlgeschlagen", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Error branch. The details text is built from the fault trace
                                // when one exists, and otherwise from the fault message.
                                string sDetails = "";
                                if (res != null)
                                {
                                    // An error nested in value takes precedence over the top-level
                                    // error.
                                    var err = res.value?.Error ?? res.error;
                                    if (err?.FaultEx != null)
                                    {
                                        if (err?.FaultEx.detail?.Trace != null)
                                        {
                                            // Each trace entry adds a line " - text (code)". A
                                            // handling instruction from ErrorCodes.GetHAW follows
                                            // when one exists for that code.
                                            foreach (var trace in err?.FaultEx.detail?.Trace)
                                            {
                                                sDetails += " - " + trace.ErrorText + " (" + trace.Code + ")\r\n";

                                                // Convert.ToInt32 returns 0 for a null code and
                                                // throws for a non-numeric one. That exception skips
                                                // the warning below and is shown by the outer catch
                                                // instead.
                                                var haw = ErrorCodes.GetHAW(Convert.ToInt32(trace.Code));
                                                if (!String.IsNullOrEmpty(haw))
                                                    sDetails += "\r\nHandlungsanweisung: \r\n\r\n" + haw + "\r\n";
                                            }
                                            // Only exactly one entry with code 3001 asks about a
                                            // new read. Yes starts a new read with online check,
                                            // and any other answer falls through to the warning
                                            // below.
                                            if (err?.FaultEx.detail?.Trace.Where(x => x.Code == "3001").Count() == 1)
                                            {
                                                if (MessageBox.Show(Application.Current.MainWindow, sDetails + "\r\n\r\nKarte muss mit Onlineprüfung erneut gelesen werden, Soll dies jetzt durchgeführt werden?", "Lesefehler!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                                {
                                                    // The new read forces both flags through
                                                    // bDefaultOnlinecheck false and reuses the same
                                                    // saved data. ReadCard is async void and is not
                                                    // awaited, so this return ends the current call
                                                    // while the new read runs.
                                                    ReadCard(cardtoread, savedcarddata, false);
                                                    return;
                                                }
                                            }
                                            // The counts of the two codes are added together.
                                            // Worked case: one 3039 entry and no 3040 entries
                                            // gives 1, which is >= 1, so the hint is appended.
                                            if (err?.FaultEx.detail?.Trace.Where(x => x.Code == "3039").Count() + err?.FaultEx.detail?.Trace.Where(x => x.Code == "3040").Count() >= 1)
                                            {
                                                sDetails += "\r\n -> Es ist eine Online-Prüfung der eGK notwendig, bitte erneut mit aktivierter Online-Prüfung einlesen";
                                            }
                                        }
                                        else
                                        {
                                            // A fault without a trace uses the fault's own message
                                            // as the details.
                                            sDetails = err?.FaultEx.Message;
                                        }
                                    }
                                    else
                                    {
                                        // Without a FaultEx the fault message is used. If err
                                        // itself is null this yields null, which the string
                                        // concatenation below treats as empty.
                                        sDetails = err?.FaultMessage;
                                    }
                                }

                                MessageBox.Show(Application.Current.MainWindow, "Es wurde ein Fehler beim Lesen der Karte des Patienten mit der Versichertennummerfestgestellt.\r\n\r\n" + sDetails, "Fehler beim lesen der Karte!", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }
                        else
                        {
                            // Reached only when a USER-mode prompt returned Cancel. Nothing was
                            // sent to the proxy.
                            MessageBox.Show(Application.Current.MainWindow, "Lesen der Karte von " + cardtoread.Name + " wurde abgebrochen!", "Lesen abgebrochen", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else if (cardtoread.CardType == "KVK")
                    {

                        // The KVK path has no mode logic, no prompts, no wait dialog and no saved
                        // data. Only the handle is sent.
                        Dictionary<string, string> parameters = new Dictionary<string, string> { { "kvkhandle", cardtoread.CardHandle } };
                        sResult = await ProxyServiceClient.ConnectorReadCardAsync(parameters);

                        ResultValue res = JsonConvert.DeserializeObject<ResultValue>(sResult);
                        // A result that is invalid or of another type ends the method without any
                        // message.
                        if (res != null && res.valid && res.ValueResultType == "ReadKVKResponse")
                        {
                            // Show is not modal, so the transfers below run while the KVK window
                            // is still open.
                            var kvkwindow = new ShowKVKWindow(res.value.Result.KVK.ToString());
                            kvkwindow.Show();

                            if (!String.IsNullOrEmpty(IPCName))
                            {
                                // The JSON is wrapped as {"kvk": ...}, and the same wrapped form
                                // is used in the file branch.
                                KVKKartenDaten KvkCarddata = new KVKKartenDaten(res.value.Result.KVK.ToString());
                                try
                                {
                                    using (MailslotClient mailslotClient = new MailslotClient(IPCName))
                                    {
                                        mailslotClient.SendMessage("{\"kvk\":" + JsonConvert.SerializeObject(KvkCarddata)+"}");
                                        MessageBox.Show("Kartendaten des Versicherten \"" + KvkCarddata.KvkDaten.Vorname + " " + KvkCarddata.KvkDaten.Familienname + "\" wurden eingelesen und übergeben.\r\nTI-Anwendung wird beendet!", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                                        // No return follows, so when DataFileName is also set the
                                        // file branch below runs too.
                                        Application.Current.MainWindow.Close();

                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Fehler: Kartendaten des Versicherten \"" + KvkCarddata.KvkDaten.Vorname + " " + KvkCarddata.KvkDaten.Familienname + "\" konnten nicht übergeben werden!.\r\n" + ex.Message, "Kartendatenübergabe fehlgeschlagen", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }

                            if (!String.IsNullOrEmpty(DataFileName))
                            {
                                KVKKartenDaten KvkCarddata = new KVKKartenDaten(res.value.Result.KVK.ToString());
                                try
                                {
                                    // Overwrites any existing file at DataFileName with the
                                    // wrapped KVK JSON.
                                    File.WriteAllText(DataFileName, "{\"kvk\":" + JsonConvert.SerializeObject(KvkCarddata) + "}");
                                    MessageBox.Show("Kartendaten des Versicherten \"" + KvkCarddata.KvkDaten.Vorname + " " + KvkCarddata.KvkDaten.Familienname + "\" wurden eingelesen und übergeben.\r\nTI-Anwendung wird beendet!", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                                    Application.Current.MainWindow.Close();
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Fehler: Kartendaten des Versicherten \"" + KvkCarddata.KvkDaten.Vorname + " " + KvkCarddata.KvkDaten.Familienname + "\" konnten nicht übergeben werden!.\r\n" + ex.Message, "Kartendatenübergabe fehlgeschlagen", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            // Runs after both transfers and reads the number from the KVK window's
                            // own kvkvdt data. The notice is owned by that window.
                            if (kvkwindow.kvkvdt.Krankenkassennummer == "1575519")
                            {
                                MessageBox.Show(kvkwindow, "KV-Karte eines gesetzlichen Kostenträgers ist kein gültiger Leistungsnachweis!", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception together with the raw response, which is still empty if the
                // failure happened before the proxy answered.
                Log.Error(ex, "Exception bei ReadCard --> {0}", sResult);
                MessageBox.Show(Application.Current.MainWindow, ex.Message ?? "", "Exception!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion //Private Methods

        #region EventHandling

        private async void miKarteLesen_Click(object sender, RoutedEventArgs e)
        {
            // Only on an external startup, with nothing selected and at least one card listed, is
            // the first card chosen automatically.
            if (GetStatusContext.IsExternalStartup == true && dgCurrentCards.SelectedItem == null && dgCurrentCards.Items.Count>0)
            {
                dgCurrentCards.SelectedItem = dgCurrentCards.Items[0];                  //im TI-Start wird die 1.Karte gelesen
            }

            if (dgCurrentCards.SelectedItem != null)
            {
                // A selected item of any other type is ignored without a message.
                if (dgCurrentCards.SelectedItem is CardDataItem)
                {
                    CardDataItem cdi = (CardDataItem)dgCurrentCards.SelectedItem;

                    if (cdi.CardType == "EGK")
                    {
                        // For an eGK the stored record is loaded first, because ReadCard bases the
                        // online-check flags on its PNStatus and PNTimestamp. A null result is
                        // treated as having no saved data.
                        var cardData = await ProxyServiceClient.ReadCardDataAsync(cdi.Versichertennummer); //holt gespeicherte Kartendaten aus der DB
                        // ReadCard is async void and is not awaited, so this handler returns while
                        // the read, prompts and transfer continue.
                        ReadCard(cdi, cardData);
                    }
                    else if (cdi.CardType == "KVK")
                    {
                        ReadCard(cdi);
                    }
                    else
                    {
                        // Any other card type shows the handling instruction that
                        // ErrorCodes.GetHAW returns for 113.
                        MessageBox.Show(Application.Current.MainWindow, ErrorCodes.GetHAW(113), "Fehler beim Lesen der Karte", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            else
            {
                // With nothing selected the user is asked. Yes calls ReadCard with a null card,
                // which returns at its first null check.
                if (MessageBox.Show("Es wurde keine Karte geteckt oder ausgewählt, soll eine Karte angefordert und gelesen werden?", "Keine Karte zum Lesen vorhanden!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    ReadCard(null);
                }
            }
        }

        //Gespeicherte Kartendaten in die Arztsoftware übergeben
        private async void pmiSendSavedCardData_Click(object sender, RoutedEventArgs e)
        {
            // The mailslot transfer sends the stored record as it is. Unlike ReadCard, it does not
            // close the main window, so further cards can be read.
            if (!String.IsNullOrEmpty(IPCName))
            {
                try
                {
                    if (dgPatienten.SelectedItem != null)
                    {
                        if (dgPatienten.SelectedItem is CardDataItem)
                        {
                            CardDataItem cd = (CardDataItem)dgPatienten.SelectedItem;
                            // A null result is turned into an exception, so it ends up in the
                            // catch below.
                            var cardData = await ProxyServiceClient.ReadCardDataAsync(cd.Versichertennummer);
                            if (cardData == null)
                                throw new Exception("Keine EGK-Daten zur Versicherten-ID " + cd.Versichertennummer + " gefunden!");
                            using (MailslotClient mailslotClient = new MailslotClient(IPCName))
                            {
                                string s = JsonConvert.SerializeObject(cardData);
                                mailslotClient.SendMessage(s);
                                MessageBox.Show("Kartendaten des Versicherten \"" + cd.Vornamen + " " + cd.Name + "\" wurden übergeben.\r\nTI-Anwendung beenden oder weitere Karte einlesen.", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including the missing-record exception above, shows this same
                    // fixed text. The real cause goes only to the log.
                    MessageBox.Show("Fehler! Kartendaten wurden nicht übergeben.\r\nAufrufendes Programm ist nicht mehr aktiv!", "Fehler bei Kartendatenübergabe", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Error(ex, "Fehler bei Kartendatenübergabe");
                }
                // Handled is set only when the mailslot branch ran.
                e.Handled = true;
            }

            // Independent of the mailslot branch: if both names are set, the same record is also
            // read again and written to the file.
            if (!String.IsNullOrEmpty(DataFileName))
            {
                try
                {
                    if (dgPatienten.SelectedItem != null)
                    {
                        if (dgPatienten.SelectedItem is CardDataItem)
                        {
                            CardDataItem cd = (CardDataItem)dgPatienten.SelectedItem;
                            var cardData = await ProxyServiceClient.ReadCardDataAsync(cd.Versichertennummer);
                            if (cardData == null)
                                throw new Exception("Keine EGK-Daten zur Versicherten-ID " + cd.Versichertennummer + " gefunden!");
                            string s = JsonConvert.SerializeObject(cardData);

                            // Overwrites any existing file at DataFileName. Here the error message
                            // below does include the exception text.
                            File.WriteAllText(DataFileName, s);

                            MessageBox.Show("Kartendaten des Versicherten \"" + cd.Vornamen + " " + cd.Name + "\" wurden übergeben.", "Kartendatenübergabe erfolgreich", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Fehler! Kartendaten wurden nicht übergeben.\r\n" + ex.Message, "Fehler bei Kartendatenübergabe", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Error(ex, "Fehler bei Kartendatenübergabe");
                }
            }
        }

        private async Task LoadData(CardDataItem cardData = null, string searchText = null)
        {
            try
            {
                // Stays an empty array if nothing is fetched, which clears the list below.
                var cards = new EGKCardData[0];
                // Wenn cardData einen Versicherten mitgibt, den aus der Datenbank holen.
                if (cardData != null)
                {
                    // The synchronous ReadCardData call runs on the calling thread. If no record
                    // is found the array holds a single null, which the loop skips, so the list
                    // ends up empty.
                    cards = new EGKCardData[] { ProxyServiceClient.ReadCardData(cardData.Versichertennummer) };
                }
                else
                {
                    // AKTUELLES_QUARTAL passes Item2 of the tuple for the current date. Any other
                    // filter setting passes a fixed early date parsed from a string instead.
                    if (ClientSettings.kartendaten_Filter == Kartendaten_Filter.AKTUELLES_QUARTAL)
                    {
                        //Alle Kartendaten aus der Datenbank der Arztsoftware holen
                        cards = await ProxyServiceClient.FetchCardDataAsync(DateTools.QuartalFromDate(DateTime.Now).Item2);
                    }
                    else
                    {
                        //Alle Kartendaten aus der Datenbank der Arztsoftware holen
                        cards = await ProxyServiceClient.FetchCardDataAsync(DateTime.Parse("01.01.1000"));
                    }
                }

                // A null fetch result leaves the current list unchanged. An empty array clears it.
                if (cards != null)
                {
                    // The lock only excludes other code that locks the same PatientData instance.
                    // Inside it, the list is cleared and then filled again.
                    lock (GetStatusContext.PatientData)
                    {
                        var patlist = GetStatusContext.PatientData;
                        patlist.Clear();

                        foreach (EGKCardData tmp in cards)
                        {
                            if (tmp != null)
                            {
                                bool bPatientOK = true;
                                if(!String.IsNullOrEmpty(searchText)) { 
                                    // Case-insensitive surname prefix match. A record with a null
                                    // Name throws here, so the catch logs the error and the list
                                    // keeps only the entries added before it.
                                    bPatientOK = tmp.Name.ToLower().StartsWith(searchText.ToLower()) ;
                                }
                                if (bPatientOK)
                                {
                                    patlist.Add(new CardDataItem
                                    {
                                        Versichertennummer = tmp.VersichertenID,
                                        Name = tmp.Name,
                                        Vornamen = tmp.Vorname,
                                        PNDatum = tmp.PNTimestamp,
                                        PNStatus = tmp.PNStatus.GetValueOrDefault(),
                                        InsertTime = tmp.LastRead
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                // Exceptions are only logged, so the caller gets a completed task and the user
                // sees no message.
                Log.Error(ex2, "Exception bei LoadData()");
            }
        }

        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row is taken from e.Source, and its DataContext must be a CardDataItem. Any
            // other type throws InvalidCastException.
            var draow = (DataGridRow)e.Source;
            var cardData = (CardDataItem)draow.DataContext;
            var egkdata = await ProxyServiceClient.ReadCardDataAsync(cardData.Versichertennummer);    //holt gespeicherte Kartendaten aus der DB
            if (egkdata != null)
            {
                // Shows the stored record with the argument 2 replaced by 1 and no owner set. The
                // dialog blocks until it is closed.
                ShowVSDWindow svsd = new ShowVSDWindow(cardData, egkdata,1);
                svsd.ShowDialog();
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Keine EGK-Daten zur Versicherten-ID " + cardData.Versichertennummer + " gefunden!", "Versicherten-ID nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            e.Handled = true;
        }

        private async void DataGridRow_Selected(object sender, RoutedEventArgs e)
        {
            var dr = (DataGridRow)e.Source;
            var cd = (CardDataItem)dr.DataContext;
            // With a card given, LoadData replaces PatientData with that one stored record, and no
            // name filter is applied because searchText is null.
            await LoadData(cd);
            e.Handled = true;
        }

        private void tbKartendatenSuche_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            SearchText = tb.Text.ToString();


            // Assigning Filter makes the view evaluate every item again with the new SearchText,
            // even though the same method is assigned each time.
            MyData.Filter = new Predicate<object>(FilterData);
        }

        private bool FilterData(object item)
        {
            // A hard cast, so any non-null item of another type throws InvalidCastException. A
            // null item gives a null cd and is filtered out.
            CardDataItem cd = (CardDataItem)item;
            if (cd == null || cd.Name == null)
            {
                return false;
            }
            // Perform filtering. 
            return cd.Name.ToLower().StartsWith(SearchText.ToLower())
                || cd.Vornamen?.ToLower().StartsWith(SearchText.ToLower()) == true
                || cd.Versichertennummer?.ToLower().StartsWith(SearchText.ToLower()) == true;
        }
        #endregion //EventHandling
    }
}
