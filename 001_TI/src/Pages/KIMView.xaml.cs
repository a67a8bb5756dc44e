/*
 * Shows the mail accounts returned by the proxy client and lets the user pick a folder, read and
 * delete mail, compose mail, and send and receive for every account. LoadAccountData fills
 * DataC.Accounts with one wrapper per returned account; it runs when the page loads and through
 * INotifyUpdateData.UpdateData. Selecting a folder in the tree stores the folder, its account and
 * its message list in the shared KimViewDC, and SendNewMail and the delete command rely on those
 * values. Send/receive runs over all accounts on a BackgroundWorker, reports progress as a
 * percentage and collects error text in DataC.Status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using TI.Dialogs.Telematic;
using TI.DataContextClasses.KIM;
using TI.Dialogs.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO;

namespace TI.Pages
{
    /// <summary>
    /// Page to show the mail accounts conversation view
    /// </summary>
    public partial class KIMView : Page, INotifyUpdateData
    {
        #region properties

        private KimViewDC _dataC;
        internal KimViewDC DataC
        {
            get { return _dataC; }
            set { _dataC = value; }
        }

        #endregion

        #region ctor
        public KIMView()
        {
            InitializeComponent();
            // The view model is created before it is assigned as DataContext, so bindings and
            // handlers work on the same instance.
            this.DataC = new KimViewDC();
            this.DataContext = this.DataC;
        }
        #endregion

        #region Command Bindings

        private async Task LoadAccountData()
        {
            // The lambda runs on the UI thread, so the GetKimAccounts call blocks the UI while it
            // runs; the await resumes only after the dispatcher operation has finished.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                KimAccountBaseResult result = ProxyClientFactory.Instance.CurrentClient.GetKimAccounts(false);
                // The list is cleared only when at least one account comes back, so a null or
                // empty result leaves the accounts already shown in place.
                if (result != null && result.KimAccounts != null && result.KimAccounts.Count > 0)
                {
                    DataC.Accounts.Clear();
                    foreach (var acc in result.KimAccounts)
                    {
                        DataC.Accounts.Add(new MailViewAccount(acc));
                    }
                }
            }), DispatcherPriority.Normal);

        }
        #endregion

        #region private methods

        private void SendReceiveClick(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until the completion handler turns it back on, so a second
            // run cannot start while one is still going.
            this.btnSendReceive.IsEnabled = false;
            // The worker iterates a copy taken here, as a refresh on the UI thread may replace the
            // accounts meanwhile.
            var accounts = DataC.Accounts.ToList();
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(
            delegate (object s, DoWorkEventArgs args)
            {
                try
                {
                    // These status fields are written from the worker thread, not the UI thread.
                    DataC.Status.ErrorText = "";
                    DataC.Status.StatusText = "";
                    DataC.Status.ProgressValue = 0;
                    int loopCnt = 0;
                    // Result starts as true, and any failing account sets it to false; a later
                    // successful account does not set it back.
                    args.Result = true;
                    // Progress is reported after each account using integer division, so three
                    // accounts give 33, 66 and 100. With no accounts the loop never runs, no
                    // progress is reported and the result stays true.
                    foreach (MailViewAccount acc in accounts)
                    {
                        DataC.Status.StatusText = "Abruf von Konto " + acc.KimAccount.KimAddress;

                        var result = ProxyClientFactory.Instance.CurrentClient.SendReceiveMailsForAccount(acc.KimAccount.AccountId);
                        // An unknown status appends its text without the " / " separator that
                        // other account errors get.
                        if (result.StatusCode == Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode._UNKNOWN)
                        {
                            DataC.Status.ErrorText += "Senden/Empfangen nicht möglich!";
                            args.Result = false;
                        }
                        else if ((int)result.StatusCode < 1)
                        {
                            // The separator goes only between entries: two failing accounts a and
                            // b give "a -> X / b -> Y".
                            if (DataC.Status.ErrorText != "")
                                DataC.Status.ErrorText += " / ";
                            DataC.Status.ErrorText += acc.KimAccount.KimAddress + " -> ";
                            // The send text and the receive text are appended one after the other
                            // with nothing between them.
                            if ((int)result.SendResult.StatusCode < 1)
                                DataC.Status.ErrorText += result.SendResult.Status;
                            if ((int)result.ReceiveResult.StatusCode < 1)
                                DataC.Status.ErrorText += result.ReceiveResult.Status;
                            args.Result = false;
                        }

                        // Folders are refreshed only when a part that reported success, and is not
                        // null, actually received or sent at least one mail.
                        if ((result.ReceiveResult != null && (int)result.ReceiveResult.StatusCode >= 1 && 
                                    (from x in result.ReceiveResult.ReceiveResults
                                       where x.Value == ReceiveMailStatus.Received
                                       select x).Count() > 0) ||
                            (result.SendResult != null && (int)result.SendResult.StatusCode >= 1 && 
                                    (from x in result.SendResult.SendResults
                                       where x.Value == SendMailStatus.Sended
                                       select x).Count() > 0))
                        {
                            // Invoke blocks the worker until the UI thread has updated the
                            // folders, so UpdateFolders runs before the next account is processed.
                            this.Dispatcher.Invoke(() =>
                             {
                                 acc.UpdateFolders();
                             }, DispatcherPriority.Normal);

                        }

                        (s as BackgroundWorker).ReportProgress(100 * (++loopCnt) / accounts.Count);


                    }
                }
                catch (Exception ex)
                {
                    // The exception is caught here, so args.Error stays null; the result is set
                    // to false so the completion handler keeps the error text.
                    DataC.Status.ErrorText = ex.Message;
                    args.Result = false;
                }

            });

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate (object s, RunWorkerCompletedEventArgs args)
            {
                // This handler and the ProgressChanged handler run on the thread that started the
                // worker, here the UI thread.
                DataC.Status.ProgressValue = 0;
                // When every account succeeded, status and error text are cleared.
                if ((bool)args.Result)
                {
                    DataC.Status.StatusText = "";
                    DataC.Status.ErrorText = "";
                }

                if (args.Error != null)
                {
                    DataC.Status.ErrorText = args.Error.Message;
                }
                // The button is turned back on at the end of every run, whether it succeeded or
                // failed.
                this.btnSendReceive.IsEnabled = true;
            });

            worker.ProgressChanged += new ProgressChangedEventHandler(
            delegate (object s, ProgressChangedEventArgs args)
            {
                DataC.Status.ProgressValue = args.ProgressPercentage;
            });
            worker.RunWorkerAsync();

        }

        private void SendNewMail(DTO_KimMailMessage mailMessage)
        {
            // CurrentAccount is set only when the user picks a folder in the tree, so composing is
            // refused until then and no dialog opens.
            if (this.DataC.CurrentAccount == null)
            {
                DataC.Status.ErrorText = "Bitte zuerst einen Ordner eines Kontos auswählen!";
                return;
            }
            MailViewEdit editDlg = new MailViewEdit();
            editDlg.Owner = Application.Current.MainWindow;
            // The sending account is assigned before the message is loaded into the dialog.
            editDlg.MailData.KimAccountBase = this.DataC.CurrentAccount.KimAccount;
            // A null message, for example from "send as new" with no current grid item, opens a
            // dialog with only the account filled in.
            if (mailMessage != null)
            {
                editDlg.MailData.LoadFromDTOKimMailMessage(mailMessage);
                // The signature is added only when the loaded body is empty. New mail therefore
                // gets it, while a resent mail that has text does not. A signature S becomes the
                // body as two line breaks followed by S.
                if (string.IsNullOrEmpty(editDlg.MailData.BodyText) &&
                    !string.IsNullOrEmpty(DataC.CurrentAccount.KimAccount.MailSignature))
                {
                    editDlg.MailData.BodyText = ("\r\n\r\n" + DataC.CurrentAccount.KimAccount.MailSignature);
                }
            }
            // Show does not block, so several edit windows can be open at the same time.
            editDlg.Show();

        }
        #endregion

        #region EventHandler

        private void NewMailClick(object sender, RoutedEventArgs e)
        {
            // A new message starts with empty recipient and attachment lists, so it carries no
            // body and SendNewMail adds the signature.
            DTO_KimMailMessage mailMessage = new DTO_KimMailMessage();
            mailMessage.RecipientAddress = new List<DTO_KimAddress>();
            mailMessage.RecipientAddress.Clear();
            mailMessage.Attachments = new List<DTO_KimMailAttachment>();
            mailMessage.Attachments.Clear();
            SendNewMail(mailMessage);
        }

        private void CurrentMailItemClick(object sender, RoutedEventArgs e)
        {
            ListViewItem lvi = (ListViewItem)sender;
            // A click on an item whose content is not a mail message leaves the current message
            // unchanged.
            if (lvi.Content is DTO_KimMailMessage)
            {
                DTO_KimMailMessage mailMessage = (DTO_KimMailMessage)lvi.Content;
                DataC.CurrentMailMessage = mailMessage;
            }
        }

        async private void MailAccountItemClick(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)sender;
            // Only tree nodes whose header is a MailViewFolder change the selection; clicks on
            // other nodes are ignored.
            if (tvi.Header is MailViewFolder)
            {
                MailViewFolder fld = (MailViewFolder)tvi.Header;
                 DataC.CurrentMailViewFolder = fld;
                DataC.CurrentAccount = fld._account;
                DataC.CurrentMailView = fld.MailMessages;
                // The mail list is switched to the folder's collection first, and FetchMails is
                // queued afterwards to fill it.
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    fld.FetchMails();
                }), DispatcherPriority.Normal);

            }

        }

        private void Frame_Loaded(object sender, RoutedEventArgs e)
        {
            Frame fraPage = sender as Frame;
            // The hosted page takes the frame's DataContext and is hidden while that context is
            // null; Frame_DataContextChanged repeats this so the page follows later changes.
            if(fraPage.Content is Page)
            {
                Page pg = fraPage.Content as Page;
                pg.DataContext = fraPage.DataContext;
                pg.Visibility = fraPage.DataContext == null ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private void Frame_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Frame fraPage = sender as Frame;
            if (fraPage.Content is Page)
            {
                Page pg = fraPage.Content as Page;
                pg.DataContext = fraPage.DataContext;
                pg.Visibility = fraPage.DataContext == null ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private void dgMailView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        async private void cmiGrid_Delete_Click(object sender, RoutedEventArgs e)
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each selected mail is deleted through the proxy one by one at Background
                // priority, and the current folder is then reloaded once.
                if (dgMailView.SelectedItems.Count > 0)
                {
                    foreach (var item in dgMailView.SelectedItems)
                    {
                        if (item is DTO_KimMailMessage)
                        {
                            var mailDTO = item as DTO_KimMailMessage;
                            ProxyClientFactory.Instance.CurrentClient.DeleteMail(mailDTO.MailId);
                        }
                    }
                    if (DataC.CurrentMailViewFolder != null)
                        DataC.CurrentMailViewFolder.FetchMails();

                }
            }), DispatcherPriority.Background);
        }

        private void cmiGrid_SendAsNew_Click(object sender, RoutedEventArgs e)
        {
            // This uses the grid's CurrentItem, not the selection; if it is not a mail message,
            // null is passed on.
            var mailDTO = dgMailView.CurrentItem as DTO_KimMailMessage;
            SendNewMail(mailDTO);
        }

        #endregion

        #region Interface INotifyUpdateData Members

        /// <summary>
        /// This is an explicit interface implementation that reloads the account list whenever the
        /// interface is asked to update.
        /// </summary>
        async void INotifyUpdateData.UpdateData()
        {
            await LoadAccountData();
        }

        #endregion

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadAccountData();
        }
    }


}
