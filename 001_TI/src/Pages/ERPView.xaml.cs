/*
 * Lists the live eRezept prescriptions fetched from the TI proxy, grouped by prescription group,
 * and lets a whole group be cancelled through an external command-line tool. UpdateData clears the
 * list, fetches one JSON array and passes it to LoadERPDataItems, which filters it and groups it
 * into ERPGroupItemDC entries on DataC. When a frame's DataContext changes, the ERPDetailView it
 * hosts receives the same object, and that page's AfterSignSend event triggers a reload.
 * Cancelling a group fetches the live list again, runs the tool once per prescription of that
 * group, then reloads.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Lanmeria.TIProxyService.Lib.ENUM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using TI.DataContextClasses.ERP;
using TI.StaticClasses;

namespace TI.Pages
{
    /// <summary>
    /// Interaktionslogik für ERPView.xaml
    /// </summary>
    public partial class ERPView : Page
    {
        /// <summary>
        /// Created once in the constructor and also set as the DataContext, so bindings and code
        /// share the same ERPDataItems collection.
        /// </summary>
        internal ERPViewDC DataC { get; set; }

        public ERPView()
        {
            InitializeComponent();
            DataC = new();
            DataContext = DataC;
        }

        /// <summary>
        /// Each string is parsed as a JSON array of ERPData, and null or empty strings are skipped.
        /// The results are concatenated and then appended to ERPDataItems without clearing it
        /// first.
        /// </summary>
        private void LoadERPDataItems(string[] erpdata_json)
        {
            List<ERPData> ERPData = new();
            foreach (var item in erpdata_json)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    var items = JsonConvert.DeserializeObject<List<ERPData>>(item);
                    // IsChecked is a nullable bool, so only an explicit false applies the filter.
                    // In that case only prescriptions whose CreateDate falls on today's calendar
                    // date are kept, whatever their time of day.
                    if (btnShowNotValid.IsChecked == false)
                    {
                        items = items.Where(x => x.CreateDate.Year == DateTime.Now.Year &&
                                                 x.CreateDate.Month == DateTime.Now.Month &&
                                                 x.CreateDate.Day == DateTime.Now.Day
                                            ).ToList();
                    }
                    ERPData = ERPData.Concat(items).ToList();
                }
            }

            if (ERPData != null)
            {
                //Nach Prescription gruppieren
                var items = ERPData.GroupBy(x => x.PrescriptionGroupID).Select(x => x.Select(y => new ERPDataEx(y)));
                // Each PrescriptionGroupID becomes one entry. Group IDs A, A, B yield two entries
                // with Count 2 and 1, each holding its wrapped items in Data.
                foreach (var group in items)
                {
                    DataC.ERPDataItems.Add(new ERPGroupItemDC()
                    {
                        PrescriptionGroupId = group.First().Value.PrescriptionGroupID,
                        Count = group.Count(),
                        Data = new ObservableCollection<ERPDataEx>(group)
                    });
                }
            }
        }

        private async Task UpdateData()
        {
            // The work runs on the dispatcher. The awaited operation completes when the async
            // lambda reaches its first pending await, not when the list has been refilled.
            await Dispatcher.BeginInvoke(new Action(async () =>
            {
                // The loading indicator doubles as a guard: while it is visible, further refresh
                // requests are dropped rather than queued.
                if (IsLoading.Visibility == Visibility.Visible)
                    return;
                IsLoading.Visibility = Visibility.Visible;
                try
                {
                    // The list is emptied before the fetch, so it stays empty while the request is
                    // pending and also if the request throws.
                    DataC.ERPDataItems.Clear();
                    string data_json = await ProxyClientFactory.Instance.CurrentClient.GetERPbyWPAsync(PrescriptionStatus.Live);
                    LoadERPDataItems(new string[] { data_json });
                }
                finally
                {
                    // Hidden in finally so that a failed fetch does not leave the guard set and
                    // block every later refresh.
                    IsLoading.Visibility = Visibility.Hidden;
                }
            }));
        }

        private void RefreshClick(object sender, RoutedEventArgs e)
        {
            // Not awaited, so the click handler returns at once.
            UpdateData();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await UpdateData();
        }

        private void ERPDataItemClick(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Passes the frame's DataContext on to the hosted ERPDetailView, so the page works on the
        /// same group object.
        /// </summary>
        private void Frame_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Frame f = sender as Frame;
            if (f.Content is Page)
            {
                ERPDetailView page = f.Content as ERPDetailView;
                page.DataContext = f.DataContext;
                // Removing the handler before adding it keeps exactly one subscription, even
                // though this code runs on every DataContext change of the frame.
                page.AfterSignSend -= _page_AfterSignSend;
                page.AfterSignSend += _page_AfterSignSend;
                // Rechecks the signature mode for the currently selected card against the new
                // group.
                page.cbHBA_UpdateSelectedHBA();
                f.UpdateLayout();
            }
        }

        private void _page_AfterSignSend(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void Frame_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnStorno_Click(object sender, RoutedEventArgs e)
        {
            var o = tvERPData.SelectedItem as ERPGroupItemDC;
        }

        private void btnShowNotValid_Click(object sender, RoutedEventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Cancels one prescription by running the external tool and returns (success, error text).
        /// The call waits at most 15 s; a tool still running then is killed. A timeout or a nonzero
        /// exit code returns false with an empty error.
        /// </summary>
        private (bool, string) StornoPrescription(string prescriptionId)
        {
            // The relative path resolves against the current working directory. When
            // MedicalUpdate.exe is not found there, a fixed absolute path is used instead.
            string curBinFile = @".\Bin\ERPBundle\ERPBundle.exe";
            string error = "";
            //Debug
            if (!File.Exists("MedicalUpdate.exe"))
            {
                curBinFile = @"C:\MedicalSrcNet\Projects\Apps\ERPBundle\ERPBundle\bin\Debug\ERPBundle.exe";
            }

            if (File.Exists(curBinFile) )
            {
                // Double quotes are removed and trailing backslashes trimmed so the ID stays a
                // single quoted argument. Under Windows argument parsing, a trailing backslash
                // would escape the closing quote.
                var safePrescriptionId = (prescriptionId ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
                System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = curBinFile,
                    Arguments = "Storno --tenant mska --episodeKey 1 --lanr 1 --prescriptionIds \"" + safePrescriptionId + "\"",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = procStartInfo;

                using (System.Diagnostics.Process proc = process)
                {
                    proc.Start();
                    // Both pipes are drained while waiting, so the tool cannot block on a full pipe.
                    var outputTask = proc.StandardOutput.ReadToEndAsync();
                    // No ErrorDataReceived handler is attached, so standard error is read and
                    // discarded.
                    proc.BeginErrorReadLine();
                    if (!proc.WaitForExit(15000))
                        proc.Kill();
                    if (proc.HasExited)
                    {
                        if (proc.ExitCode == 0)
                        {
                            // Read only after the tool exits with code 0. LoadXml below throws if
                            // the output is not well-formed XML.
                            var output = outputTask.Result;

                            XmlNamespaceManager nsMgr = new(new NameTable());
                            nsMgr.AddNamespace("ns", "http://www.lanmeria.de/2023/XML/KA/ERPBundle/XMLOut");

                            XmlDocument xOut = new(nsMgr.NameTable);
                            // With no resolver, external DTDs or entities referenced in the output
                            // are not fetched.
                            xOut.XmlResolver = null;
                            xOut.LoadXml(output);

                            var exportStatus = xOut.SelectSingleNode("//ns:XMLOut/ns:ExportStatus", nsMgr);
                            if (string.Equals(exportStatus?.InnerText, "OK", StringComparison.InvariantCultureIgnoreCase))
                            {
                                var resultNodes = xOut.SelectNodes("//ns:XMLOut/ns:AppResults/ns:ERPAppResult", nsMgr);
                                // Only the first ERPAppResult is checked. When its IsOK attribute
                                // is exactly "false", its Error attribute becomes the returned
                                // error.
                                if (resultNodes.Count >= 1 && resultNodes[0].Attributes["IsOK"].Value == "false")
                                {
                                    error = resultNodes[0].Attributes["Error"].Value;
                                    return (false, error);
                                }
                                return (true, "");
                            }
                            else
                            {
                                // When ExportStatus is not OK, the Error element's text is kept,
                                // or null if that element is absent, and the method falls through
                                // to return false.
                                error = xOut.SelectSingleNode("//ns:XMLOut/ns:Error", nsMgr)?.InnerText;
                            }                            
                        }
                    }
                }
            }

            // Also reached when the tool file does not exist, which returns false with an empty
            // error.
            return (false, error);
        }

        /// <summary>
        /// Context-menu handler. The MenuItem's Tag carries the prescription group ID, and only a
        /// Yes answer proceeds; No and Cancel both abort.
        /// </summary>
        private async void pumVorgangStornieren(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi)
            {
                if (mi.Tag is string prescriptionGroup)
                {
                    if (MessageBox.Show($"Soll der Vorgang {prescriptionGroup} storniert werden?\r\nAlle Verordnungen in dieser Gruppe werden gelöscht!", "Stornieren", MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                    {

                        // The live list is fetched again rather than read from DataC, so the
                        // cancellation covers the group's prescriptions as the proxy currently
                        // reports them.
                        string data_json = await ProxyClientFactory.Instance.CurrentClient.GetERPbyWPAsync(PrescriptionStatus.Live);
                        // Null when the proxy is not connected.
                        if (data_json == null)
                        {
                            MessageBox.Show("Fehler beim Stornieren des Vorgangs.\r\nKeine Verbindung mit der TI.");
                            return;
                        }
                        var erpDataItems = JsonConvert.DeserializeObject<List<ERPData>>(data_json);
                        var erpDataGroupItems = erpDataItems.Where(x => x.PrescriptionGroupID == prescriptionGroup).ToList();

                        bool status = true;
                        string message = "";
                        // Prescriptions are cancelled one at a time on the UI thread, each call
                        // blocking for up to 15 s, and one failure does not stop the rest. With
                        // three prescriptions where the second fails, status ends false and the
                        // message lists all three lines.
                        foreach (var erpDataGroupItem in erpDataGroupItems)
                        {
                            var resStorno = StornoPrescription(erpDataGroupItem.PrescriptionID);
                            if (resStorno.Item1)
                            {
                                message += $" - Verordnung {erpDataGroupItem.PrescriptionID} wurde storniert.\r\n";
                            }
                            else
                            {
                                status = false;
                                message += $" - Fehler beim Stornieren der Verordnung {erpDataGroupItem.PrescriptionID}.\r\n{resStorno.Item2}\r\n";
                            }
                        }

                        // A group with no matching prescriptions leaves status true and reports
                        // success with an empty list.
                        if (status)
                        {
                            MessageBox.Show($"Vorgang wurde storniert.\r\n{message}");
                        }
                        else
                        {
                            MessageBox.Show($"Fehler beim Stornieren des Vorgangs.\r\n{message}");
                        }

                        // Reloads whatever the outcome; the call is not awaited.
                        UpdateData();
                    }
                }
            }
            
        }
    }
}
