/*
 * Edits and sends one outgoing KIM mail. MailWindowData is the window's data context and holds To,
 * Cc and Bcc lists of Recipient rows plus the attachments, subject and body. Each Recipient checks
 * its address as soon as it is set: first the mail format locally, then a background lookup
 * through the proxy client, and only rows whose check leaves a KimAddress are put into the
 * message. Sending saves a draft with NewKimMail, uploads each attachment under the returned mail
 * id, sets the status to readyToSend and then calls SendMail, in that order; the window closes
 * only when the mail is sent.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.ENUM;

using Microsoft.Win32;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TI.DataContextClasses.KIM;

namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Interaktionslogik für MailViewEdit.xaml
    /// </summary>
    public partial class MailViewEdit : Window
    {
        /// <summary>
        /// Created once in the constructor and used as DataContext, so bindings and handlers share
        /// the same lists; KimAccountBase must be set on it before sending, because
        /// AsDTOKimMailMessage reads the account id and sender address from it.
        /// </summary>
        internal MailWindowData MailData { get; private set; }
        public MailViewEdit()
        {
            InitializeComponent();
            MailData = new MailWindowData();
            DataContext = MailData;
        }

        /// <summary>
        /// Holds only the path; the file itself is read when the mail is sent, so it must still
        /// exist at that time or the send stops with a message.
        /// </summary>
        internal class Attachment
        {
            /// <summary>
            /// Full path as dropped or picked; only its file-name part is uploaded, and duplicates
            /// are found by comparing this exact, case-sensitive string.
            /// </summary>
            public string FileName { get; set; }
        }
        /// <summary>
        /// One editable address row. KimAddress is what gets sent and is null whenever the row is
        /// not usable; Address, KimAddress and IsValid each raise PropertyChanged so the UI can
        /// show the check state.
        /// </summary>
        internal class Recipient : INotifyPropertyChanged
        {
            /// <summary>
            /// An empty row: address and KimAddress are null and no check runs, so the row adds
            /// nothing to the message until text is typed.
            /// </summary>
            public Recipient()
            {

            }
            /// <summary>
            /// Writes the address field directly instead of using the Address setter, so KimAddress
            /// keeps the given display name. Any status other than NotDef is taken as given and no
            /// lookup runs; for example, an LDAP pick passes addressOK. With NotDef the check runs:
            /// a format failure clears KimAddress, and a finished lookup replaces it with the
            /// address the proxy returned.
            /// </summary>
            public Recipient(string address, string displayname, RecipientAddressCheck checkstatus) : this()
            {
                this.KimAddress = new DTO_KimAddress();
                this.KimAddress.Address = address;
                this.KimAddress.DisplayName = displayname;
                this.address = address;
                IsValid = checkstatus;
                if (checkstatus == RecipientAddressCheck.NotDef)
                {
                    CheckKimAddress(address);
                }
            }
            DTO_KimAddress kimAddress;
            public DTO_KimAddress KimAddress
            {
                get
                {
                    return kimAddress;
                }
                // Only the class itself sets KimAddress, so its value always comes from
                // construction or from a check.
                private set
                {
                    kimAddress = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("KimAddress"));
                    }
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            string address;
            public string Address
            {
                get
                {
                    return address;
                }
                // Every edit of the text starts a new background check. Earlier checks are not
                // cancelled, but their results are dropped once the text has changed; until the
                // check of the new text is done, the previous address is not kept for sending.
                set
                {
                    address = value;
                    KimAddress = null;
                    CheckKimAddress(address);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Address"));
                    }
                }
            }

            /// <summary>
            /// The address is accepted only when the parsed Address equals the input. A
            /// display-name form with angle brackets parses but yields just the bare address, so it
            /// returns false; text that cannot be parsed throws FormatException and also returns
            /// false.
            /// </summary>
            private bool CheckIsValidMailAddress(string address)
            {
                try
                {
                    MailAddress m = new MailAddress(address);
                    return m.Address == address;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            /// <summary>
            /// Works in two stages. A format failure is settled at once; otherwise IsValid becomes
            /// addressCheckLDAPPending and the lookup runs on a BackgroundWorker, whose completion
            /// handler sets the final IsValid and KimAddress.
            /// </summary>
            private void CheckKimAddress(string kimAdress)
            {
                if (CheckIsValidMailAddress(kimAdress))
                {
                    IsValid = RecipientAddressCheck.addressCheckLDAPPending;
                    try
                    {
                        var worker = new BackgroundWorker();
                        // DoWork runs on a pool thread, so it only makes the blocking proxy call
                        // and hands the result over through y.Result; all property changes wait
                        // for RunWorkerCompleted.
                        worker.DoWork += (x, y) =>
                        {
                            y.Result = ProxyClientFactory.Instance.CurrentClient.CheckKimAdress(new DTO_KimAddress() { Address = kimAdress });
                        };
                        // When the worker is started from the UI thread, RunWorkerCompleted runs
                        // back on that thread, so PropertyChanged is raised there. kimAdress is
                        // the text this worker checked, while address is the row's current text.
                        worker.RunWorkerCompleted += (x, y) =>
                        {
                            // A result for a text that has been edited since is stale and dropped.
                            if (kimAdress != address)
                            {
                                return;
                            }
                            // y.Error is set when DoWork threw, and reading y.Result in that case
                            // would rethrow, so the result is only read on this branch.
                            if (y.Error == null)
                            {
                                CheckKimAdressResult result = (CheckKimAdressResult)y.Result;
                                switch (result.StatusCode)
                                {
                                    case KimStatusCode.addressChecked:
                                        IsValid = RecipientAddressCheck.addressOK;
                                        break;
                                    case KimStatusCode.addressNotFound:
                                        IsValid = RecipientAddressCheck.addressCheckLDAPNotFound;
                                        break;
                                    case KimStatusCode.addressCheckFailure:
                                        IsValid = RecipientAddressCheck.addressCheckLDAPFailure;
                                        break;
                                    default:
                                        IsValid = RecipientAddressCheck.addressCheckLDAPFailure;
                                        break;
                                }
                                // A lookup that reports failure, or returns an unknown code, still
                                // keeps the address the proxy returned, so that recipient is sent;
                                // only addressNotFound removes the row from the message.
                                if (IsValid == RecipientAddressCheck.addressOK
                                    || IsValid == RecipientAddressCheck.addressCheckLDAPFailure)
                                {
                                    KimAddress = result.Address;
                                }
                                else
                                {
                                    KimAddress = null;
                                }
                            }
                            else
                            {
                                // When the call throws, the address is unverified and not sent.
                                IsValid = RecipientAddressCheck.addressCheckLDAPFailure;
                                KimAddress = null;
                            }
                        };
                        worker.RunWorkerAsync();
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    // Badly formed text never reaches the proxy, and clearing KimAddress makes the
                    // row be skipped when sending.
                    IsValid = RecipientAddressCheck.addressCheckFormatFailure;
                    KimAddress = null;
                }
            }


            RecipientAddressCheck isValid;
            /// <summary>
            /// Becomes addressCheckLDAPPending while a lookup runs and then takes the mapped
            /// result; PropertyChanged is raised on every assignment, even when the value is
            /// unchanged.
            /// </summary>
            public RecipientAddressCheck IsValid
            {
                get
                {
                    return isValid;
                }
                set
                {
                    isValid = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsValid"));
                    }
                }
            }
        }
        internal class MailWindowData
        {
            /// <summary>
            /// Each address list starts with one empty Recipient, so the window shows an input row
            /// in To, Cc and Bcc from the start.
            /// </summary>
            public MailWindowData()
            {
                Attachments = new ObservableCollection<Attachment>();
                Recipients = new ObservableCollection<Recipient>();
                Recipients.Add(new Recipient());
                Cc =  new ObservableCollection<Recipient>();
                Cc.Add(new Recipient());
                Bcc = new ObservableCollection<Recipient>();
                Bcc.Add(new Recipient());

            }
            public MailWindowData(DTO_KimMailMessage dTO_KimMailMessage) : this()
            {
                
            }
            public string MailId { get; set; }
            public DTO_KimAccountBase KimAccountBase { get; set; }
            public ObservableCollection<Recipient> Recipients { get; private set; }
            public ObservableCollection<Recipient> Cc { get; private set; }
            public ObservableCollection<Recipient> Bcc { get; private set; }
            public ObservableCollection<Attachment> Attachments { get; private set; }
            public string Subject { get; set; }
            public string BodyText { get; set; }
            /// <summary>
            /// Rebuilds the address rows with NotDef, so every loaded address is checked again,
            /// with one background lookup per address. An empty but non-null RecipientAddress
            /// clears the To list and leaves it without any row. KimAccountBase and the attachments
            /// are not touched here.
            /// </summary>
            public void LoadFromDTOKimMailMessage(DTO_KimMailMessageBase kimMailMessage)
            {
                MailId = kimMailMessage.MailId;
                Subject = kimMailMessage.Subject;
                BodyText = kimMailMessage.Body;
                // If RecipientAddress is null, the empty To entry stays; Cc and Bcc keep their
                // single empty entry when the message has none.
                if (kimMailMessage.RecipientAddress != null)
                {
                    Recipients.Clear();
                    foreach (DTO_KimAddress r in kimMailMessage.RecipientAddress)
                    {
                        Recipients.Add(new Recipient(r.Address, r.DisplayName, RecipientAddressCheck.NotDef));
                    }
                }
                if (kimMailMessage.CCAddress?.Count > 0)
                {
                    Cc.Clear();
                    foreach (DTO_KimAddress r in kimMailMessage.CCAddress)
                    {
                        Cc.Add(new Recipient(r.Address, r.DisplayName, RecipientAddressCheck.NotDef));
                    }
                }
                if (kimMailMessage.BCCAddress?.Count > 0)
                {
                    Bcc.Clear();
                    foreach (DTO_KimAddress r in kimMailMessage.BCCAddress)
                    {
                        Bcc.Add(new Recipient(r.Address, r.DisplayName, RecipientAddressCheck.NotDef));
                    }
                }


            }
            /// <summary>
            /// Builds an outgoing draft. Only rows with a KimAddress are included; for example, To
            /// rows that are checked OK, still pending and empty give one address. All three
            /// address lists are always non-null, possibly empty.
            /// </summary>
            public DTO_KimMailMessageBase AsDTOKimMailMessage()
            {
                DTO_KimMailMessageBase result = new DTO_KimMailMessageBase
                {
                    MailId = this.MailId,
                    Status = KimMailMessageStatus.draft,
                    Direction = KimMailMessageDirection.outgoing,
                    AccountId = KimAccountBase.AccountId,
                    SenderAddress = new DTO_KimAddress() { Address = KimAccountBase.KimAddress },
                    Subject = this.Subject,
                    Body = this.BodyText,
                };
                result.RecipientAddress = new List<DTO_KimAddress>();
                foreach (Recipient recipient in this.Recipients)
                {
                    if (recipient.KimAddress != null) 
                    {
                        result.RecipientAddress.Add(recipient.KimAddress);
                    }
                }
                result.BCCAddress = new List<DTO_KimAddress>();
                foreach (Recipient recipient in this.Bcc)
                {
                    if (recipient.KimAddress != null)
                    {
                        result.BCCAddress.Add(recipient.KimAddress);
                    }
                }
                result.CCAddress = new List<DTO_KimAddress>();
                foreach (Recipient recipient in this.Cc)
                {
                    if (recipient.KimAddress != null)
                    {
                        result.CCAddress.Add(recipient.KimAddress);
                    }
                }                return result;
            }

        }

        /// <summary>
        /// Unlike the file dialog, a drop does not check File.Exists. A path already in the list,
        /// compared as the exact string, is skipped.
        /// </summary>
        private void lvAttachments_Drop(object sender, DragEventArgs e)
        {
            // FileDrop carries every dropped file; a drop without files gives an empty list.
            string[] files = ((string[])e.Data.GetData(DataFormats.FileDrop)) ?? new string[0];
            for (int i = 0; i < files.Length; i++)
            {
                string fn = files[i];
                if (MailData.Attachments.Where(x => x.FileName == fn).Count() == 0)
                {
                    MailData.Attachments.Add(new Attachment() { FileName = fn });
                }
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Trace.WriteLine(JsonConvert.SerializeObject(MailData));
                DTO_KimMailMessageBase mailMessageBase = MailData.AsDTOKimMailMessage();
                // This and each following proxy call are synchronous and run one after another on
                // the UI thread.
                NewKimMailResult result = ProxyClientFactory.Instance.CurrentClient.NewKimMail(mailMessageBase);
                if (result.StatusCode == KimStatusCode.messageSaved)
                {
                    // The server id is stored in MailData, so a retry after a later failure
                    // carries this MailId in the next draft.
                    MailData.MailId = result.MailMessage.MailId;
                    foreach (Attachment a in MailData.Attachments)
                    {
                        if (File.Exists(a.FileName))
                        {
                            DTO_KimMailAttachmentData attachment = new DTO_KimMailAttachmentData();
                            attachment.Filename = Path.GetFileName(a.FileName);
                            attachment.MailID = MailData.MailId;
                            // Each file is read whole into memory and encoded as Base64; Size is
                            // the raw byte count, so a 3000-byte file gives 4000 Base64 characters
                            // and Size 3000.
                            byte[] ByteArray = File.ReadAllBytes(a.FileName);
                            attachment.DataBase64 = Convert.ToBase64String(ByteArray);
                            attachment.Size = ByteArray.Length;
                            // A failed upload stops the send; the draft stays saved.
                            UploadAttachmentResult upload = ProxyClientFactory.Instance.CurrentClient.UploadAttachment(attachment);
                            // Relies on the numeric order of KimStatusCode: any code below
                            // ResultOk counts as a failure. Nothing here removes attachments
                            // uploaded before the failing one.
                            if (upload.StatusCode < KimStatusCode.ResultOk)
                            {
                                MessageBox.Show("Fehler beim senden!\r\n" + attachment.Filename + "\r\n" + upload.Status + "\r\n" + upload.ExceptionText);
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Fehler beim senden!\r\n" + a.FileName + " nicht gefunden.");
                            return;
                        }
                    }
                    // The status must be readyToSend before SendMail is called. If either step
                    // fails, a message is shown, the window stays open and the draft stays saved.
                    var check = ProxyClientFactory.Instance.CurrentClient.SetMailStatus(result.MailMessage.MailId, KimMailMessageStatus.readyToSend);
                    if (check.StatusCode == KimStatusCode.mailStatusSet)
                    {
                        KimResultBase sendResult = ProxyClientFactory.Instance.CurrentClient.SendMail(result.MailMessage.MailId);
                        if (sendResult.StatusCode == KimStatusCode.mailSent)
                        {
                            // The window closes only on mailSent; any other outcome leaves the
                            // edits in place for another try.
                            this.Close();
                        }
                        else
                        {
                            MessageBox.Show("Fehler beim senden!\r\n" + sendResult.Status + "\r\n" + sendResult.ExceptionText);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Fehler beim senden!\r\n" + check.Status + "\r\n" + check.ExceptionText);
                    }

                }
                else
                {
                    MessageBox.Show("Fehler beim senden!\r\n" + result.Status + "\r\n" + result.ExceptionText);
                }
            }
            catch (Exception ex)
            { MessageBox.Show("Fehler beim senden!\r\n" + ex.Message); }
        }

        private void btnKimAddressSearch_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true only after a double-click has set Result, so Result is
            // non-null there. An entry with an empty KimAddress is ignored, and PraxisKlinik
            // becomes the display name.
            KimLDAPSuche dialog = new KimLDAPSuche();
            dialog.Owner = this;
            // The button's Tag holds the list (To or Bcc) that the chosen address is added to; as
            // in EditReciepientControl it is marked addressOK and goes to the top.
            if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.Result.KimAddress))
                ((ObservableCollection<Recipient>)((Button)sender).Tag).Insert(0, new Recipient(dialog.Result.KimAddress, dialog.Result.PraxisKlinik, RecipientAddressCheck.addressOK));
        }

        private void btnAttachmentRemove_Click(object sender, RoutedEventArgs e)
        {
            // e.Source is the remove button inside an attachment row, and its DataContext is that
            // row's Attachment. Remove matches by reference, because Attachment does not override
            // Equals.
            Attachment attachment = (Attachment)((Button)e.Source).DataContext;
            MailData.Attachments.Remove(attachment);
        }

        private void lvAttachments_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A null SelectedValue, meaning no row is selected, does nothing. Otherwise the stored
            // path goes to Process.Start, and any exception, such as for a file that no longer
            // exists, is shown in a message box.
            object selectedvalue = ((ListView)e.Source).SelectedValue;
            if (selectedvalue != null)
            {
                try
                {
                    Process.Start(((Attachment)selectedvalue).FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void lvAttachments_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Copy cursor; any other data shows None.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void miNeueDateiAnlage_Click(object sender, RoutedEventArgs e)
        {
            // Several files can be picked at once, and each one is added only if it exists and is
            // not already listed.
            OpenFileDialog openFileDialog = new OpenFileDialog() { Multiselect = true };
            if (openFileDialog.ShowDialog() == true)
            {
                string[] files = openFileDialog.FileNames;
                for (int i = 0; i < files.Length; i++)
                {
                    string fn = files[i];
                    if (File.Exists(fn) && MailData.Attachments.Where(x => x.FileName == fn).Count() == 0)
                    {
                        MailData.Attachments.Add(new Attachment() { FileName = fn });
                        
                    }
                }
            }
        }
    }
}
