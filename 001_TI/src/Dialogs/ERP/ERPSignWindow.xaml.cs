/*
 * Shows an EAU bundle that arrives through a named shared memory block and reports failures or an
 * abort back into that block. Window_Loaded waits for the proxy client and reads the header at
 * offset 0. It copies the XML and HTML parts, shows the HTML as a preview and parses the XML as a
 * check. WriteResult finds the result area through the header, and WriteResultStruct writes the
 * record there with optional file headers and data behind it. The cancel flag, cleared on each
 * error path, decides whether closing the window adds an abort result.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using LanmeRia.EAUBundle;
using System.ComponentModel;
using Lanmeria.Libs.Utils.TI;
using Newtonsoft.Json;



namespace TI.Dialogs.ERP
{
    /// <summary>
    /// Interaktionslogik für ERPSignWindow.xaml
    /// </summary>
    public partial class ERPSignWindow : Window
    {
        /// <summary>
        /// Filled in Window_Loaded; only the HTML part is displayed, and the XML is parsed as a
        /// check.
        /// </summary>
        private byte[] bundlexml;
        private byte[] bundlehtml;
        /// <summary>
        /// Name of the shared memory block; it must be set before the window loads, because every
        /// read and write opens the block by this name.
        /// </summary>
        public string EAUIPCName { get; set; }
        /// <summary>
        /// Copied from the shared header in Window_Loaded.
        /// </summary>
        private string receiverik = "";
        /// <summary>
        /// Stays true until an error result is written, so closing the window in any other state
        /// reports a user abort to the calling program.
        /// </summary>
        private bool cancel = true;

        public ERPSignWindow()
        {
            InitializeComponent();
            // Bindings in this window resolve against the main window's data context.
            this.DataContext = System.Windows.Application.Current.MainWindow.DataContext;
        }

        /// <summary>
        /// One file for the area behind the result record: its tag and name go into a file header,
        /// and its bytes follow that header.
        /// </summary>
        private class ResultFileDef
        {
            public string FileTag { get; set; }
            public string FileName { get; set; }
            public byte[] FileData { get; set; }
        }

         
        /// <summary>
        /// Writes one status record into the result area named by the shared header. It opens the
        /// block by EAUIPCName, so the calling program must still hold it open. A failure is only
        /// logged, since there is nowhere left to report it.
        /// </summary>
        private void WriteResult(string statustext, string exceptiontext, int statuscode, List< ResultFileDef> resultfiles)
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
                    // The record carries a fixed version 1 plus the caller's status text,
                    // exception text and code.
                    mmresult.version = 1;
                    mmresult.statuscode = statuscode;
                    mmresult.statustext = statustext;
                    mmresult.exceptiontext = exceptiontext;
                    // Placeholder; WriteResultStruct sets it depending on whether files follow.
                    mmresult.offset_beginFH = -1;
                    

                    Log.Debug(JsonConvert.SerializeObject(mmresult));
                    // Only the header's offset_result is used here; it decides where the record
                    // lands.
                    WriteResultStruct(mmf, mmheader.offset_result, mmresult, resultfiles);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in WriteResult");
            }
        }

        /// <summary>
        /// Writes the record at offset_result, then a header and its bytes back to back for each
        /// file. offset_beginFH points at the first header, one byte past the record, or holds -1
        /// when there are no files; for example, offset_result 200 and a 60 byte record give 261.
        /// </summary>
        private void WriteResultStruct(MemoryMappedFile mmf, int offset_result, MMFTIClient_EAU._EAUBUNDLEIPCRESULT resultstruct, List<ResultFileDef> resultfiles)
        {
            int resultsize = Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCRESULT));

            if ((resultfiles != null) && (resultfiles.Count > 0))
            {
                resultstruct.offset_beginFH = offset_result + resultsize + 1;
            }
            else
            {
                resultstruct.offset_beginFH = -1;
            }
            using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(offset_result, resultsize, MemoryMappedFileAccess.Write))
            {
                MMFTIClient.WriteStructToVA< MMFTIClient_EAU._EAUBUNDLEIPCRESULT>(vacc, 0, ref resultstruct);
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
                        // fileno starts at 0 and follows list order.
                        filehdr.fileno = cnt++;
                        filehdr.filetag = item.FileTag;
                        filehdr.filename = item.FileName;

                        using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(fh_offset, fhsize, MemoryMappedFileAccess.Write))
                        {
                            MMFTIClient.WriteStructToVA< MMFTIClient_EAU._EAUBUNDLE_FILEHEADER >(vacc, 0, ref filehdr);
                        }
                        // The data view starts right after the header and is exactly datalen bytes
                        // long.
                        using (MemoryMappedViewAccessor vacc = mmf.CreateViewAccessor(fh_offset + fhsize, filehdr.datalen, MemoryMappedFileAccess.Write))
                        {
                            vacc.WriteArray(0, item.FileData, 0, item.FileData.Length);
                        }
                        // Advances past the header and its data: a 40 byte header at 261 with 500
                        // data bytes puts the next header at 801.
                        fh_offset = fh_offset + fhsize + filehdr.datalen;
                    }
                }
            }
        }

        private void cbHBA_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (cancel == true)
            {
                // Only reached if no error result has been written yet.
                WriteResult("Fehler", "Der Signaturvorgang wurde durch den Anwender abgebrochen", 11338228, null);
            }
        }

        private void ComboBoxItem_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }

        /// <summary>
        /// Polls every 250 ms for up to 40 rounds and returns 1 once the proxy client reports a
        /// connection, otherwise 0; a null CurrentClient counts as not connected. The wait comes
        /// before the exit test, so a client that is already connected still costs one 250 ms
        /// delay.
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
                // Gives up after the 40th round, but a connection found in that round still
                // counts.
                if (cnt <= 0 && connected != true)
                {
                    connected = false;
                    break;
                }

            }
            return connected == true ? 1 : 0;
        }

        /// <summary>
        /// async void: exceptions after the first await would be lost, so the whole body is wrapped
        /// and reported via WriteResult, which does not throw.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {


                wbEAUConntent.NavigateToString("<html><body><h1>EAU wird aufbereitet und Verbindung mit der TI wird hergestellt.</h1></body></html>");

                // The block is opened only after the proxy wait, so a missing block ends up in the
                // outer catch.
                if (await WaitProxyConnected() == 1)
                {
                    using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(EAUIPCName, MemoryMappedFileRights.ReadWrite))
                    {

                        MMFTIClient_EAU._EAUBUNDLEIPCHEADER mmheader;
                        using (MemoryMappedViewAccessor headervacc = mmf.CreateViewAccessor(0, Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCHEADER)), MemoryMappedFileAccess.Read))
                        {
                            mmheader = MMFTIClient.ReadStructFromVA< MMFTIClient_EAU._EAUBUNDLEIPCHEADER>(headervacc, 0);
                        }
                        receiverik = mmheader.receiverIK;
                        bundlexml = new byte[mmheader.size_xml];
                        // Sized from the header; a zero HTML size leaves an empty array and skips
                        // the read.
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
                            // The HTML part is decoded as UTF-8 for the preview.
                            wbEAUConntent.NavigateToString(Encoding.UTF8.GetString(bundlehtml));
                        }
                        else
                        {
                            wbEAUConntent.NavigateToString("<html><body><h1>Vorschau der EAU konnte nicht geladen werden!</h1></body></html>");
                        }

                        try
                        { 
                            // Only validates the bundle; the parsed result is not kept.
                            EAUBundleBase.ParseBundle(bundlexml);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Error in Bundle.xml");
                            cancel = false;
                            // Unlike a missing connection, a bad bundle leaves the window open and
                            // shows the error page.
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
                    // Shuts down the whole application, not just this dialog, after the failure
                    // has been reported; cancel is false, so Closing keeps this result.
                    System.Windows.Application.Current.Shutdown(0);
                }


            }
            catch (Exception ex)
            {
                // Reached when the block is missing, a read fails, or the header's offsets and
                // sizes do not fit the block; cancel is cleared before the error is reported.
                Log.Error(ex, "Exception: Window_Loaded: EAUIPC");
                cancel = false;
                WriteResult("Fehler", "Exception: Window_Loaded: EAUIPC", 11337828, null);
            }
        }
    }

}
