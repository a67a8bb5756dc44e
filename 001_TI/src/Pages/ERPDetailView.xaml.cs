/*
 * Shows one prescription group's details and signs and sends all of its prescriptions with the
 * card chosen in the HBA combo box. The page's DataContext is an ERPGroupItemDC that the hosting
 * ERPView assigns, and it supplies the group ID, the prescriptions and the selected card. Combo
 * selection changes are passed to the data context so it can recheck the signature mode. After
 * every sign-and-send click, whatever the outcome, AfterSignSend is raised so the host can reload
 * its list.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result;
using Lanmeria.TIProxyService.Lib.ENUM;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TI.DataContextClasses.ERP;
using TI.Dialogs;
using TI.StaticClasses;

namespace TI.Pages
{
    /// <summary>
    /// Interaktionslogik für ERPDetailView.xaml
    /// </summary>
    public partial class ERPDetailView : Page
    {
        public ERPDetailView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Typed view of the DataContext; it is null whenever the DataContext is not an
        /// ERPGroupItemDC.
        /// </summary>
        private ERPGroupItemDC DC {  get { return DataContext as ERPGroupItemDC; } }


        /// <summary>
        /// Raised at the end of every click on the sign-and-send button, including the case where
        /// no HBA was selected, so subscribers must cope with a call where nothing was sent.
        /// </summary>
        public event EventHandler AfterSignSend;
        private void btnSignAndSend_Click(object sender, RoutedEventArgs e)
        {
            var title = "eRezept " + DC.PrescriptionGroupId;
            if (DC.SelectedHBA != null)
            {
                // The balloon text depends on the mode: single signature asks for the HBA PIN at
                // the card reader, while the other mode only asks the user to follow the reader's
                // prompts.
                if (DC.SignatureMode == TIEnums.SignatureModeEnum.SingleSignature)
                    TIClientHelper.NotifyBalloonTipInfo(title, "eRezepte werden signiert und versendet...\r\n\r\nBitte HBA-Pin am Kartenleser eingeben und Hinweise beachten!", 5000);
                else
                    TIClientHelper.NotifyBalloonTipInfo(title, "eRezepte werden signiert und versendet...\r\n\r\nKomfortsignatur für diesen HBA aktiv! Hinweise am Katenleser beachten!", 5000);
                
                WaitDlg waitDlg = WaitDlg.ShowWaitDlg(Application.Current.MainWindow, "eRezept - Signieren und versenden", "eRezepte werden signiert und versendet...");
                // Blocks the UI thread until the proxy returns. Every prescription ID in the group
                // is sent in one call, together with the selected card's handle.
                var res = ProxyClientFactory.Instance.CurrentClient.SignAndSendErp(DC.Data.Select(x => x.Value.PrescriptionID).ToArray(), DC.SelectedHBA.CardHandle);
                waitDlg.Close();
                // The status code picks one of three outcomes: 0xCD0000 gets a warning balloon
                // plus the error dialog, 0xCD0001 gets only an info balloon, and any other value
                // gets an error balloon plus the dialog.
                if (res.StatusCode == 0xCD0000)
                {
                    TIClientHelper.NotifyBalloonTipWarning(title, $"eRezepte wurde erfolgreich signiert. Fehler beim senden!\r\n{res.StatusCode:X}\r\n{res.Status}", 5000);
                    ShowErrorDlg(title, res);
                }
                else if (res.StatusCode == 0xCD0001)
                {
                    TIClientHelper.NotifyBalloonTipInfo(title, $"eRezepte wurde erfolgreich signiert und versendet.", 5000);
                }
                else
                {
                    TIClientHelper.NotifyBalloonTipError(title, $"Fehler {res.StatusCode:X}\r\n{res.Status}", 5000);
                    ShowErrorDlg(title, res);
                }

                // The full result is shown as indented JSON only while a debugger is attached.
                if (Debugger.IsAttached)
                {
                    MessageBox.Show(JsonConvert.SerializeObject(res, Formatting.Indented));
                }
            }
            else
            {
                TIClientHelper.NotifyBalloonTipWarning("eRezept", "Es wurde kein HBA für die Signatur ausgewält!", 5000);
            }
            AfterSignSend?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds one text from the overall status, the exception text when there is one, and one
        /// block for each result whose IsOk is false, then shows it in an error dialog over the
        /// main window. Results that succeeded are left out.
        /// </summary>
        private void ShowErrorDlg(string notifyTitle, SendERPResult res)
        {
            var msg = $"Fehler {res.StatusCode:X}\r\n{res.Status}\r\n";
            if (!string.IsNullOrEmpty(res.ExceptionText))
            {
                msg += $"\r\n{res.ExceptionText}\r\n\r\n";
            }
            foreach (var item in res.SendERPResults)
            {
                if (!item.IsOk)
                    msg += $"Prescription-Id: {item.PrescriptionId}\r\nStatus: {item.Status}\r\n{item.ErrorMessage}\r\n\r\n";
            }
            ErrorDlg.ShowErrorDlg(Application.Current.MainWindow, notifyTitle, msg);
        }


        private void UpdateHBAStatus(CardDataItem cdi)
        {
            if (DataContext != null)
            {
                DC.CheckSignaturModeStatus(cdi);
            }
        }

        /// <summary>
        /// The hosting view calls this after assigning a new DataContext, so the signature-mode
        /// check also runs on a DataContext change and not only on a combo selection change.
        /// </summary>
        internal void cbHBA_UpdateSelectedHBA()
        {
            UpdateHBAStatus(cbHBA.SelectedValue != null ? cbHBA.SelectedValue as CardDataItem : null);
        }

        private void cbHBA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CardDataItem cdi = (e.Source as ComboBox).SelectedValue as CardDataItem;
            UpdateHBAStatus(cdi);
        }

        //https://www.xtai.eu/benutzen-sie-die-maus-radtaste-damit-der-inhalt-scrolled-selbst-wenn-sie-auf-ein-kontrollkastchen-in-einem-wpf-treeview-zeigen/15514082#15514082
        //Damit das innere der sich um die Zeile dreht
        private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls the outer viewer by the wheel delta and marks the event handled so the tree
            // view does not consume it. One notch up (Delta 120) lowers the offset by 120, moving
            // the view toward the top.
            if (DetailItemsScrollViewer != null)
            {
                DetailItemsScrollViewer.ScrollToVerticalOffset(DetailItemsScrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }

    }
}
