/*
 * Modal status dialog that shows connector information and the proxy version fetched from a
 * ProxyClient. ShowTIStatus opens it only when the service is connected and makes the window its
 * own binding source. After the content first renders, a BackgroundWorker queries both values
 * while a loading indicator is shown, and the completion handler hides the indicator and reports
 * any error. A separate button asks the factory's current client to re-initialise the connector.
 */
using Lanmeria.TIProxyServiceClient;
using Lanmeria.TIProxyServiceClient.TIProxyService;
using System;
using System.ComponentModel;
using System.Windows;

namespace TI
{
    /// <summary>
    /// Interaction logic for TIStatusWindow.xaml
    /// </summary>
    public partial class TIStatusWindow : Window, INotifyPropertyChanged
    {
        DTO_ConnectorInfo connectorinfo;
        Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion proxyVersion;
        private Lanmeria.TIProxyServiceClient.ProxyClient _proxyClient;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters raise PropertyChanged so that bindings against the window, which is its own
        /// DataContext, refresh when the background query assigns a value.
        /// </summary>
        public DTO_ConnectorInfo ConnectorInfo {
            get => connectorinfo;
            set {
                connectorinfo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConnectorInfo"));
            }
        }
        public Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ProxyVersion ProxyVersion {
            get => proxyVersion;
            set {
                proxyVersion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProxyVersion"));
            }
        }

        public TIStatusWindow()
        {
            InitializeComponent();
            // The main window becomes the owner, so the dialog stays above it.
            this.Owner = Application.Current.MainWindow;
        }

        public static void ShowTIStatus(ProxyClient proxyClient)
        {
            if (proxyClient.Serviceconnected()) {
                TIStatusWindow w = new TIStatusWindow();
                w.DataContext = w;
                w._proxyClient = proxyClient;
                w.ShowDialog();
            } else {
                MessageBox.Show("Keine Verbindung zum TI-Proxy-Dienst.\r\nKonnektorinformationen können zur Zeit nicht abgerufen werden!");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsLoading.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The query starts only after the first render, so the loading indicator set in
        /// Window_Loaded is visible while the blocking calls run.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker {
                WorkerReportsProgress = true
            };
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // The window itself is passed as the argument, which lets the worker reach the client
            // and the bound properties.
            worker.RunWorkerAsync(this);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsLoading.Visibility = Visibility.Collapsed;
            if (e.Error != null) {
                // Errors from .Result arrive wrapped in an AggregateException; GetBaseException
                // unwraps them to the innermost message.
                MessageBox.Show(e.Error.GetBaseException().Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var dlg = (TIStatusWindow)e.Argument;

            // Connector info is fetched first, then the proxy version, one after the other. An
            // exception here skips the version query; RunWorkerCompleted still hides the overlay
            // and shows the error.
            dlg.ConnectorInfo = dlg._proxyClient.ConnectorInfoAsync().Result;
            dlg.ProxyVersion = dlg._proxyClient.GetProxyVersionAsync().Result;
        }

        private void btnProxyReInit_Click(object sender, RoutedEventArgs e)
        {
            try {
                // This uses ProxyClientFactory's current client, not the one passed to
                // ShowTIStatus. The result is shown only when the returned string parses to a
                // valid ResultValue; otherwise nothing is shown.
                var result = ResultValue.ResultValueFromString(ProxyClientFactory.Instance.CurrentClient.ConnectorInit(0));
                if (result != null && result.valid) {
                    MessageBox.Show(result.value.Result.ToString());
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
