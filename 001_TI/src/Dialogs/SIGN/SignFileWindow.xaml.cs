/*
 * Signs files through the proxy client, driven by a JSON parameter file whose path the caller puts
 * in `SignFileParamFile` before showing the window. On load, the window reads the parameters into
 * `sfp`, waits for the proxy connection and loads each document's bytes from disk. With SMC-B it
 * then starts signing itself; otherwise it waits for the user to pick a card and press Sign.
 * Results and errors are written back into the same parameter file, and `DialogResult` reports
 * whether signing succeeded.
 */
using System.Windows;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Newtonsoft.Json;
using Serilog;
using System.Linq;
using TIProxyServiceClient;
using System.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TI.Dialogs.SIGN
{
    /// <summary>
    /// Interaktionslogik für SignFileWindow.xaml
    /// </summary>
    public partial class SignFileWindow : Window
    {
        #region properties
        /// <summary>
        /// Must point to an existing file before the window loads; if it does not, the window
        /// closes straight away.
        /// </summary>
        public string SignFileParamFile { get; set; } = null;
        /// <summary>
        /// Filled in `Window_Loaded` and used by `btnSign_Click`, so signing depends on a
        /// successful load.
        /// </summary>
        SignFileParams sfp = null;
        public bool Cancel { get; set; } = false;
        public List<SignFile> filestosign = new List<SignFile>();

        #endregion
        public SignFileWindow()
        {
            InitializeComponent();
            // Shares the main window's data context instead of having its own.
            DataContext = Application.Current.MainWindow.DataContext;
        }

        /// <summary>
        /// Polls every 250 ms for up to 40 rounds, roughly ten seconds. A missing client counts as
        /// not connected. Returns 1 when connected and 0 on timeout; even a first-round success
        /// waits one delay before returning.
        /// </summary>
        private async Task<int> WaitProxyConnected()
        {
            Boolean connected = false;
            Int32 cnt = 40;
            while (!connected)
            {
                if (ProxyClientFactory.Instance.CurrentClient != null)
                {
                    connected = ProxyClientFactory.Instance.CurrentClient.Serviceconnected();
                }
                await Task.Delay(250);
                if (--cnt <= 0 && !connected)
                {
                    connected = false;
                    break;
                }
            }
            return connected ? 1 : 0;
        }

        #region Control - Events

        private void cbHBA_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Looks at no more than the first 1024 bytes. Tab through carriage return (9–13) and
        /// printable ASCII (32–126) count as text, and any other byte makes the buffer binary. For
        /// example, "Hi\r\n" gives false and a leading 0x00 gives true; an empty buffer gives
        /// false.
        /// </summary>
        private static bool IsBinaryFile(byte[] buffer)
        {
            Int32 size = (buffer.Length >= 1024 ? 1024 : buffer.Length);
            try
            {
                for (Int32 i = 0; i < size; i++)
                {
                    if ((buffer[i] >= Convert.ToInt32(9)) && (buffer[i] <= Convert.ToInt32(13)) || (buffer[i] >= Convert.ToInt32(32)) && (buffer[i] <= Convert.ToInt32(126)))
                    {
                        continue;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // `File.Exists` is false for a null path as well, so an unset path also ends in
                // the catch block, which closes the window.
                if (File.Exists(SignFileParamFile) == false)
                {
                    throw new ArgumentException("Eingabedatei nicht angegeben!");
                }

                sfp = null;
                try
                {
                    // Malformed JSON is swallowed and handled below like a missing result.
                    sfp = JsonConvert.DeserializeObject<SignFileParams>(File.ReadAllText(SignFileParamFile));
                }
                catch (Exception) { }
                if (sfp == null)
                {
                    wbContent.NavigateToString($"<html><body><h1>Eingabedatei konnte nicht geladen werden!</h1></body></html>");
                    // Waits until the browser control has loaded, then keeps the message up for
                    // five seconds before failing and closing.
                    while (!wbContent.IsLoaded)
                    {
                        await Task.Delay(100);
                    }
                    await Task.Delay(5000);
                    throw new ArgumentException("Fehler beim laden der Eingabedatei!");
                }

                wbContent.NavigateToString($"<html><body><h1>zu signierende Dateien werden aufbereitet und die Verbindung mit der TI wird hergestellt.</h1></body></html>");
                var ok = await WaitProxyConnected();
                if (ok == 1)
                {

                    if (sfp != null)
                    {
                        // Results from an earlier run of the same parameter file are cleared so
                        // they cannot be mistaken for new ones.
                        foreach (var sd in sfp.SignDocuments)
                        {
                            sd.SignDocumentsResult = null;
                        }

                        // With SMC-B no card needs to be chosen, so the signer selection is
                        // hidden. File names are HTML-encoded before they go into the page.
                        if (sfp.SignOptions.UseSMCB == true)
                        {
                            grdSigner.Visibility = Visibility.Hidden;
                            wbContent.NavigateToString($"<html><body><h1>Die Signatur wird mit der SMC-B der Klinik durchgef&uuml;hrt und startet automatisch</h1><h2>Signiert werden folgende Dateien:</h2><ul>" + (sfp.SignDocuments.Select(o => o.Filename).Aggregate("", (current, s) => current + "<li>" + System.Net.WebUtility.HtmlEncode(s) + "</li>"))  + $"</ul></body></html>");
                        }
                        else
                        {
                            wbContent.NavigateToString($"<html><body><h2><ul>" + (sfp.SignDocuments.Select(o => o.Filename).Aggregate("", (current, s) => current + "<li>" + System.Net.WebUtility.HtmlEncode(s) + "</li>")) + $"</ul></h2></body></html>");

                        }
                        foreach (var sd in sfp.SignDocuments)
                        {
                            // A document is read from disk when it names a file or has no data. A
                            // named file replaces any bytes already given, and a missing or empty
                            // name without data is marked "not found" and skipped.
                            if ((String.IsNullOrEmpty(sd.Filename) == false) || (sd.DataToSign.Length == 0))
                            {
                                if (!File.Exists(sd.Filename))
                                {
                                    sd.SignDocumentsResult = new SignDocumentsResult() { Ok = false, Error = "Datei nicht gefunden!" }; ;
                                    continue;
                                }
                                sd.DataToSign = File.ReadAllBytes(sd.Filename);
                            }
                        }


                        if (sfp.SignOptions.UseSMCB == true)
                        {
                            // Signing starts automatically by calling the click handler directly
                            // with a null event argument.
                            btnSign_Click(this, null);
                        }

                    }
                }
                else
                {
                    Log.Error("No TIProxyConnection");
                    wbContent.NavigateToString($"<html><body><h1>Keine Verbindung mit der TI möglich. Programm wird beendet!</h1></body></html>");
                    // The connection error is written back to the parameter file before closing.
                    sfp.SignError = new SignError() { Ok = false, StatusCode = -2, ExceptionText = "Die Verbindung mit der TI konnte nicht hergestellt werden!" };
                    File.WriteAllText(SignFileParamFile, JsonConvert.SerializeObject(sfp, Formatting.Indented));
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception: Window_Loaded: SignFile");
                // Closing here sets no dialog result, so the caller sees the window as not
                // accepted.
                this.Close();
            }


        }

        private async void btnSign_Click(object sender, RoutedEventArgs e)
        {
            // The wait dialog stays open during the whole proxy call and is closed in the finally
            // block.
            WaitDlg waitDlg = WaitDlg.ShowWaitDlg(this, "Signieren wird ausgeführt", "Signieren wird ausgeführt\r\nBitte den Anweisungen im Kartenleserdisplay folgen");
            bool signed = false;
            try
            {
                btnSign.IsEnabled = false;
                if (sfp != null)
                {
                    this.Cancel = false;
                    // An empty card handle is sent for SMC-B, and also when no card is selected.
                    string cardhandle = "";
                    if (sfp.SignOptions.UseSMCB == false)
                    {
                        var hba = cbHBA.SelectedItem;
                        if (hba != null)
                        {
                            cardhandle = ((CardDataItem)hba).CardHandle;
                        }
                    }

                    // Null means the connection is gone; it is reported like a failed call.
                    var sfr = await ProxyClientFactory.Instance.CurrentClient.SignFiles(sfp, cardhandle) ?? throw new InvalidOperationException("Die Verbindung mit der TI konnte nicht hergestellt werden!");
                    if (sfr != null)
                    {
                        // Status 0 means success and clears any old error. Any other code is
                        // copied into `SignError` together with the exception text. The parameters
                        // returned by the proxy, not the local `sfp`, are written back to the
                        // file.
                        if (sfr.StatusCode == 0)
                        {
                            signed = true;
                            sfr.SignFileParams.SignError = null;
                        }
                        else
                        {
                            sfr.SignFileParams.SignError = new SignError();
                            sfr.SignFileParams.SignError.Ok = false;
                            sfr.SignFileParams.SignError.StatusCode = sfr.StatusCode;
                            sfr.SignFileParams.SignError.ExceptionText = sfr.ExceptionText;
                        }
                        File.WriteAllText(SignFileParamFile,JsonConvert.SerializeObject(sfr.SignFileParams, Formatting.Indented));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in Sign");
                // The failure is written back to the parameter file, so the caller can read it.
                sfp.SignError = new SignError() { Ok = false, StatusCode = -1, ExceptionText = ex.Message };
                File.WriteAllText(SignFileParamFile, JsonConvert.SerializeObject(sfp, Formatting.Indented));
                wbContent.NavigateToString($"<html><body><h1>Fehler! Bundle.xml fehlerhaft. EAU konnte nicht geladen werden!</h1></body></html>");
            }
            finally
            {
                // Re-enabled even after a failure, although the window closes right afterwards.
                btnSign.IsEnabled = true;
                waitDlg.Close();
            }
            // The window closes after every attempt, successful or not, so a single launch signs
            // only once; the dialog result tells the caller whether signing succeeded.
            this.DialogResult = signed;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }
        #endregion
    }


}
