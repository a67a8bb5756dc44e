/*
 * Opens and saves the attachments of a mail. DownloadAttachment builds a path for each mail and
 * attachment under the temp directory, downloads the base64 content through the proxy client when
 * no cached file of the declared size exists, and reports whether a file of that size is present.
 * Double-clicking an attachment starts the cached file. The context menu copies the selected
 * attachments into a folder the user picks and asks before replacing a file that already exists.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.ENUM;
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls;

namespace TI.Pages
{
    /// <summary>
    /// Interaktionslogik für MailViewPage.xaml
    /// </summary>
    public partial class MailViewPage
    {
        public MailViewPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true only when the cached file exists and its length equals the attachment's
        /// declared Size. An earlier cached copy of that size is reused without downloading it again.
        /// </summary>
        private bool DownloadAttachment(DTO_KimMailAttachment mailAttachment, out string tempfile)
        {
            bool ret = false;
            tempfile = "";
            try
            {
                string baseDir = Path.GetFullPath(Path.GetTempPath() + "LanmeRia\\TI\\MailStorage\\Attachments\\");
                // This check rejects MailID or AttachmentID values that, once GetFullPath resolves
                // them, point outside baseDir, for example values containing "..".
                string filePath = Path.GetFullPath(baseDir + mailAttachment.MailID + "\\" + mailAttachment.AttachmentID + "\\");
                // GetFileName drops any directory parts from the attachment's name. A null or
                // empty name makes the method return false.
                string fileName = Path.GetFileName(mailAttachment.Filename ?? "");
                if (string.IsNullOrEmpty(fileName) || !filePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                tempfile = Path.GetFullPath(filePath + fileName);
                // This second check keeps the final file inside the attachment's own folder; when
                // it fails, tempfile is reset to an empty string.
                if (!tempfile.StartsWith(filePath, StringComparison.OrdinalIgnoreCase))
                {
                    tempfile = "";
                    return false;
                }
                if (!File.Exists(tempfile) || new FileInfo(tempfile).Length != mailAttachment.Size)
                {
                    DownloadAttachmentResult result = TI.ProxyClientFactory.Instance.CurrentClient.DownloadAttachment(mailAttachment.AttachmentID);
                    // The file is written only for the Mail_DownloadAnhang status with non-empty
                    // data. Otherwise whatever file already exists is judged by the size check
                    // below.
                    if (result != null && result.StatusCode == KimStatusCode.Mail_DownloadAnhang && !string.IsNullOrEmpty(result.Attachment.DataBase64))
                    {
                        // Invalid base64 throws here, and the catch below turns that into a false
                        // result.
                        var data = Convert.FromBase64String(result.Attachment.DataBase64);
                        // gebe inhalt als Datei zurück
                        Directory.CreateDirectory(filePath);
                        // WriteAllBytes replaces a cached copy that had the wrong length.
                        File.WriteAllBytes(tempfile, data);
                    }
                }
                if (File.Exists(tempfile))
                {
                    var fi = new FileInfo(tempfile);
                    // A length mismatch counts as failure; the next call downloads the file again.
                    ret = fi.Length == mailAttachment.Size;
                }

            }
            catch (Exception)
            {
            }
            return ret;
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListView)
                {
                    // With nothing selected, item is null. DownloadAttachment then fails inside
                    // its own catch, and because item is null no message is shown.
                    var item = (DTO_KimMailAttachment)(sender as ListView).SelectedItem;
                    if (DownloadAttachment(item, out string tempfile))
                    {
                        if (File.Exists(tempfile))
                        {
                            // The downloaded file is handed to Process.Start by its path.
                            System.Diagnostics.Process.Start(tempfile);
                        }
                    }
                    else if (item != null)
                    {
                        MessageBox.Show("Fehler beim öffnen der Anlage!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim öffnen der Anlage!\r\n" + ex.Message);
            }
        }

        private void SaveAttachments()
        {
        }

        async private void cmiAttachmentsSave_Click(object sender, RoutedEventArgs e)
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var dlg = new System.Windows.Forms.FolderBrowserDialog();
                    dlg.Description = "Anlage(n) speicher unter...";
                    dlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // Attachments are copied only when the user confirms the folder dialog with
                    // OK.
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (var selectedItem in lvAttachments.SelectedItems)
                        {
                            var item = selectedItem as DTO_KimMailAttachment;
                            if (DownloadAttachment(item, out string tempfile))
                            {
                                if (File.Exists(tempfile))
                                {
                                    // Overwriting is always allowed at copy time, because the
                                    // prompt below has already made the decision.
                                    bool overwrite = true;
                                    string toCopy = Path.Combine( dlg.SelectedPath, Path.GetFileName(tempfile));
                                    if (File.Exists(toCopy))
                                    {
                                        // Only Yes copies the file. No and Cancel both skip this
                                        // attachment, and the loop goes on with the next one.
                                        if(MessageBox.Show(Application.Current.MainWindow, "Die Datei "  + toCopy + " ist bereits vorhanden, soll diese überschrieben werden?", "Datei überschreiben?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                        {
                                            File.Copy(tempfile, toCopy, overwrite);
                                        }                                    
                                    }
                                    else
                                    {
                                        File.Copy(tempfile, toCopy, overwrite);
                                    }
                                }
                            }
                            else
                            {
                                // A selected item that is not an attachment gives a null item, so
                                // the message shows an empty name.
                                MessageBox.Show("Fehler beim Speichern der Anlage " + item?.Filename + "!");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop, so attachments after the failing one are not
                    // saved.
                    MessageBox.Show("Fehler beim Speichern der Anlage!\r\n" + ex.Message);
                }

            }));
        }

    }
}
