/*
 * Shows an EAU bundle that another program hands over through a named shared memory block, lets
 * the user sign and send it, and writes the outcome back into the same block. Window_Loaded waits
 * for the proxy client and reads the header at offset 0. It copies the XML and HTML parts into
 * fields, shows the HTML as a preview and parses the XML as a check. btnSignAndSend_Click passes
 * the stored XML, the chosen card handle and the receiver IK to SendEAUAsync and records the
 * answer. WriteResult and WriteResultStruct place one result record at the header's result offset,
 * with optional file headers and their data behind it, and the cancel flag decides whether closing
 * adds an abort result.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result;
using LanmeRia.EAUBundle;
using System.ComponentModel;
using Lanmeria.Libs.Utils.TI;
using Newtonsoft.Json;



namespace TI.Dialogs.EAU
{
    /// <summary>
    /// Interaktionslogik für EAUSignWindow.xaml
    /// </summary>
    public partial class EAUSignWindow : Window
    {
        /// <summary>
        /// Filled from the shared block in Window_Loaded; the XML is what btnSignAndSend_Click
        /// sends, while the HTML only feeds the preview.
        /// </summary>
        private byte[] bundlexml;
        private byte[] bundlehtml;
        /// <summary>
        /// Name of the shared memory block; it has to be set before the window loads, because
        /// Window_Loaded and every WriteResult call open the block by this name.
        /// </summary>
        public string EAUIPCName { get; set; }
        /// <summary>
        /// Receiver IK copied from the shared header in Window_Loaded and passed unchanged to
        /// SendEAUAsync.
        /// </summary>
        private string receiverik = "";
        /// <summary>
        /// Set to false as soon as a send starts or an error result is written, so Window_Closing
        /// does not replace that result with an abort result.
        /// </summary>
        private bool cancel = true;

        public EAUSignWindow()
        {
            InitializeComponent();
            // Bindings in this window resolve against the main window's data context rather than a
            // model of its own.
            this.DataContext = System.Windows.Application.Current.MainWindow.DataContext;
        }

        /// <summary>
        /// One file to append after the result record: its tag and name go into a file header, and
        /// its bytes follow that header.
        /// </summary>
        private class ResultFileDef
        {
            public string FileTag { get; set; }
            public string FileName { get; set; }
            public byte[] FileData { get; set; }
        }

        /// <summary>
        /// Reads the shared header only to learn where the result area lies, builds a version 1
        /// result record and hands it to WriteResultStruct. The block is reopened by EAUIPCName on
        /// each call, so the calling program must still hold it open.
        /// </summary>
        private void WriteResult(string statustext, string exceptiontext, int statuscode, List<ResultFileDef> resultfiles)
        {
            try
            {
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(EAUIPCName, MemoryMappedFileRights.ReadWrite))
                {

                    MMFTIClient_EAU._EAUBUNDLEIPCHEADER mmheader;
                    using (MemoryMappedViewAccessor headervacc = mmf.CreateViewAccessor(0, Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCHEADER)), MemoryMappedFileAccess.Read))
                    {
                        mmheader = MMFTIClient.ReadStructFromVA<MMFTIClient_EAU._EAUBUNDLEIPCHEADER>(headervacc, 0);
                    }

                    MMFTIClient_EAU._EAUBUNDLEIPCRESULT mmresult = new MMFTIClient_EAU._EAUBUNDLEIPCRESULT();
                    mmresult.version = 1;
                    mmresult.statuscode = statuscode;
                    mmresult.statustext = statustext;
                    mmresult.exceptiontext = exceptiontext;
                    // Placeholder; WriteResultStruct sets the real value depending on whether
                    // files follow.
                    mmresult.offset_beginFH = -1;

                    // Logs the record as JSON before it is written, so the reported status can be
                    // traced in the log.
                    Log.Debug(JsonConvert.SerializeObject(mmresult));
                    WriteResultStruct(mmf, mmheader.offset_result, mmresult, resultfiles);
                }
            }
            catch (Exception ex)
            {

                // Rethrows, so a caller sees the failure: btnSignAndSend_Click then lands in its
                // catch, and Window_Loaded guards its own call in the outer catch.
                throw;
            }
        }

        /// <summary>
        /// Writes the record at offset_result and, if files are given, a chain of file headers,
        /// each followed directly by its bytes. offset_beginFH in the record tells the reader where
        /// the chain starts, or holds -1 when there is none.
        /// </summary>
        private void WriteResultStruct(MemoryMappedFile mmf, int offset_result, MMFTIClient_EAU._EAUBUNDLEIPCRESULT resultstruct, List<ResultFileDef> resultfiles)
        {
            int resultsize = Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCRESULT));

            if ((resultfiles != null) && (resultfiles.Count > 0))
            {
                // The chain starts one byte past the end of the record; for example, offset_result
                // 100 and a 50 byte record give 151.
                resultstruct.offset_beginFH = offset_result + resultsize + 1;
            }
            else
            {
                resultstruct.offset_beginFH = -1;
            }
            using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(offset_result, resultsize, MemoryMappedFileAccess.Write))
            {
                MMFTIClient.WriteStructToVA<MMFTIClient_EAU._EAUBUNDLEIPCRESULT>(vacc, 0, ref resultstruct);
            }

            if ((resultfiles != null) && (resultfiles.Count > 0))
            {
                int fh_offset = resultstruct.offset_beginFH;
                int fhsize = Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLE_FILEHEADER));
                int cnt = 0;
                if (resultfiles != null)
                {
                    foreach (ResultFileDef item in resultfiles)
                    {
                        MMFTIClient_EAU._EAUBUNDLE_FILEHEADER filehdr = new MMFTIClient_EAU._EAUBUNDLE_FILEHEADER();

                        filehdr.version = 1;
                        filehdr.datalen = item.FileData.Length;
                        // Files are numbered from 0 in list order.
                        filehdr.fileno = cnt++;
                        filehdr.filetag = item.FileTag;
                        filehdr.filename = item.FileName;

                        using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(fh_offset, fhsize, MemoryMappedFileAccess.Write))
                        {
                            MMFTIClient.WriteStructToVA<MMFTIClient_EAU._EAUBUNDLE_FILEHEADER>(vacc, 0, ref filehdr);
                        }
                        // The data view is exactly as long as the file and sits right behind its
                        // header.
                        using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(fh_offset + fhsize, filehdr.datalen, MemoryMappedFileAccess.Write))
                        {
                            vacc.WriteArray(0, item.FileData, 0, item.FileData.Length);
                        }
                        // The next header follows the data directly: a 40 byte header at 151 with
                        // 1000 data bytes puts the next one at 1191.
                        fh_offset = fh_offset + fhsize + filehdr.datalen;
                    }
                }
            }
        }

        /// <summary>
        /// Polls the proxy client every 250 ms for up to 40 rounds and returns 1 once it reports a
        /// connection, else 0. A null CurrentClient simply counts as not connected. The delay runs
        /// before the exit test, so even a client that is already connected costs one 250 ms wait.
        /// </summary>
        private async Task<int> WaitProxyConnected()
        {
            bool connected = false;
            int cnt = 40; // 10 Sekunden auf die Proxy Connection warten
            while (connected != true)
            {

                if (ProxyClientFactory.Instance.CurrentClient != null)
                {
                    connected = ProxyClientFactory.Instance.CurrentClient.Serviceconnected();
                }
                await Task.Delay(250);
                cnt--;
                // After the 40th round without a connection the loop gives up; a connection found
                // in that last round still counts, because the test also checks connected.
                if (cnt <= 0 && connected != true)
                {
                    connected = false;
                    break;
                }

            }
            return connected == true ? 1 : 0;
        }

        /// <summary>
        /// Sends the bundle read at load time, reports the outcome through the shared block, and
        /// then closes the window whether the send succeeded or failed. The wait dialog stays up
        /// for the whole call.
        /// </summary>
        private async void btnSignAndSend_Click(object sender, RoutedEventArgs e)
        {
            WaitDlg waitDlg = WaitDlg.ShowWaitDlg(this, "Signieren wird ausgeführt", "Signieren wird ausgeführt\r\nBitte den Anweisungen im Kartenleserdisplay folgen");
            try
            { 
                

                btnSignAndSend.IsEnabled = false;
                try
                {
                    // Cleared before sending so that the close at the end does not replace the
                    // result with an abort record.
                    cancel = false;
                    var selectecHBA = cbHBA.SelectedItem;
                    // If no card is selected, an empty handle is sent.
                    string selectedHBACardHandle = "";
                    if (selectecHBA != null)
                    {
                        selectedHBACardHandle = ((CardDataItem)selectecHBA).CardHandle;
                    }

                    var result = await ProxyClientFactory.Instance.CurrentClient.SendEAUAsync(
                                                            bundlexml,
                                                            selectedHBACardHandle,
                                                            receiverik);

                    List<ResultFileDef> resultfiles = new List<ResultFileDef>();
                    // When signed data comes back, it travels as one tagged file behind the result
                    // record.
                    if ((result.SignedData) != null)
                    {
                        resultfiles.Add(new ResultFileDef() { FileTag = "KBV_PR_EAU_Bundle_Signed_P7S", FileName = result.SignedDataFileName, FileData = result.SignedData });
                    }


                    // The proxy's status code is added to a fixed base; for example, a StatusCode
                    // of 0 is reported as 12386304.
                    WriteResult(result.Status, result.ExceptionText, 12386304 + result.StatusCode, resultfiles);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error in SignAndSend");
                    // A failure in the send or in writing the result ends here with its own fixed
                    // code and the exception message; the window still closes afterwards.
                    WriteResult("Fehler", "Error in SignAndSend -> " + ex.Message, 11338128, null);
                    wbEAUConntent.NavigateToString("<html><body><h1>Fehler! Bundle.xml fehlerhaft. EAU konnte nicht geladen werden!</h1></body></html>");
                }


            }
            finally
            { 
                btnSignAndSend.IsEnabled = true;
                waitDlg.Close();
            }
            // Close triggers Window_Closing, which writes nothing here because cancel is already
            // false.
            this.Close();
        }

        /// <summary>
        /// Loads the bundle from the shared block once the proxy is reachable. Each failure path
        /// clears cancel and writes its own error code; a missing connection also ends the
        /// application.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {


                wbEAUConntent.NavigateToString("<html><body><h1>EAU wird aufbereitet und Verbindung mit der TI wird hergestellt.</h1></body></html>");

                // The block is opened only after the proxy wait, so a missing block surfaces as an
                // exception in the outer catch.
                if (await WaitProxyConnected() == 1)
                {
                    using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(EAUIPCName, MemoryMappedFileRights.ReadWrite))
                    {

                        MMFTIClient_EAU._EAUBUNDLEIPCHEADER mmheader;
                        using (MemoryMappedViewAccessor headervacc = mmf.CreateViewAccessor(0, Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCHEADER)), MemoryMappedFileAccess.Read))
                        {
                            mmheader = MMFTIClient.ReadStructFromVA<MMFTIClient_EAU._EAUBUNDLEIPCHEADER>(headervacc, 0);
                        }
                        receiverik = mmheader.receiverIK;
                        // Both arrays are sized from the header; a zero HTML size leaves an empty
                        // array and skips the read.
                        bundlexml = new byte[mmheader.size_xml];
                        bundlehtml = new byte[mmheader.size_html];

                        using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(mmheader.offset_xml, mmheader.size_xml, MemoryMappedFileAccess.Read))
                        {
                            vacc.ReadArray(0, bundlexml, 0, mmheader.size_xml);
                        }

                        if (mmheader.size_html > 0)
                        {
                            using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(mmheader.offset_html, mmheader.size_html, MemoryMappedFileAccess.Read))
                            {
                                vacc.ReadArray(0, bundlehtml, 0, mmheader.size_html);
                            }
                            // The HTML part is decoded as UTF-8 and shown as the preview.
                            wbEAUConntent.NavigateToString(Encoding.UTF8.GetString(bundlehtml));
                        }
                        else
                        {
                            wbEAUConntent.NavigateToString("<html><body><h1>Vorschau der EAU konnte nicht geladen werden!</h1></body></html>");
                        }

                        try
                        { 
                            // Validation only; on failure an error result is written and sending
                            // is disabled.
                            EAUBundleBase.ParseBundle(bundlexml);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Error in Bundle.xml");
                            cancel = false;
                            btnSignAndSend.IsEnabled = false;
                            WriteResult("Fehler", "Error in Bundle.xml", 11338028, null);
                            wbEAUConntent.NavigateToString("<html><body><h1>Fehler! Bundle.xml fehlerhaft. EAU konnte nicht geladen werden!</h1></body></html>");
                        }
                       
                    }
                }
                else
                {
                    Log.Error("No TIProxyConnection");
                    cancel = false;
                    WriteResult("Fehler", "No TIProxyConnection", 11337928, null);
                    wbEAUConntent.NavigateToString("<html><body><h1>Keine Verbindung mit der TI möglich. Programm wird beendet!</h1></body></html>");
                    // Ends the whole application after the error has been reported; cancel is
                    // false, so closing keeps this result.
                    System.Windows.Application.Current.Shutdown(0);
                }


            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception: Window_Loaded: EAUIPC");
                cancel = false;
                // Sending stays blocked after any load failure.
                btnSignAndSend.IsEnabled = false;
                try
                {
                    WriteResult("Fehler", "Exception: Window_Loaded: EAUIPC", 11337828, null);
                }
                catch (Exception wex)
                {
                    // The shared memory block itself may be missing; nothing can be reported then.
                    Log.Error(wex, "Exception: Window_Loaded: WriteResult");
                }
            }
        }

        private void cbHBA_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closing before a send has started and before any error was reported records a user abort
        /// with its own code.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (cancel == true)
            {
                WriteResult("Fehler", "Der Signaturvorgang wurde durch den Anwender abgebrochen", 11338228, null);
            }
        }

        private void ComboBoxItem_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }
    }

}
