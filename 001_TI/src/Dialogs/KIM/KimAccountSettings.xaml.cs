/*
 * Lists the proxy's KIM accounts and lets the user add, edit, re-password and remove them.
 * `LoadAccountData` rebuilds `DataC.Accounts` from the proxy, and the add and remove actions call
 * it again afterwards. Edits are held in the selected `DCKimAccount`, whose change flags tell the
 * save handler which proxy calls to make.
 */
using System.Windows;
using TI.DataContextClasses.KIM;
using Serilog;
using System.Windows.Controls;
using System.Net;

namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Interaktionslogik für KimAccountSettings.xaml
    /// </summary>
    public partial class KimAccountSettings : Window
    {
        /// <summary>
        /// Log entries from this window carry the category `KimAccountSettings`, which keeps them
        /// distinguishable in the shared Serilog log.
        /// </summary>
        readonly ILogger cLog = Log.ForContext("Category", "KimAccountSettings");
        internal KimAccountViewDC DataC { get; } = null;  
        public KimAccountSettings()
        {
            InitializeComponent();
            DataC = new KimAccountViewDC();
            this.DataContext = DataC;
            LoadAccountData();
        }
        /// <summary>
        /// The work is queued on the window's dispatcher, so the proxy calls run on the UI thread.
        /// The overview list is fetched first, then each account's details one by one; only detail
        /// results with a status above `ResultOk` are added, and only their first entry is used.
        /// </summary>
        private async void LoadAccountData()
        {
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var accounts = ProxyClientFactory.Instance.CurrentClient.GetKimAccounts(false);
                // Clearing first means a reload replaces the list instead of appending duplicates.
                DataC.Accounts.Clear();

                if ((accounts != null) && (accounts.KimAccounts!=null) && ( accounts.KimAccounts.Count > 0))
                {
                    foreach(var acc in accounts.KimAccounts)
                    {
                        var ele = ProxyClientFactory.Instance.CurrentClient.GetKimAccount(acc.AccountId);
                        if (ele.StatusCode>Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.ResultOk)
                        {
                            DataC.Accounts.Add(new KimAccountViewDC.DCKimAccount(ele.KimAccounts[0]));
                        }
                    }
                }
            }));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnNewKimAccount_Click(object sender, RoutedEventArgs e)
        {
            Window dlg = new AddNewKimAccount();
            var result = dlg.ShowDialog();
            // The list is reloaded only when the add dialog was accepted; cancelling leaves it
            // unchanged.
            if (result.Value == true)
            {
                LoadAccountData();
            }
        }

        /// <summary>
        /// The new password is kept as a `SecureString` on the selected account until Save sends
        /// it.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (lbAccounts.SelectedItem is KimAccountViewDC.DCKimAccount dckim)
                dckim.KimAccountPassword = ((PasswordBox)sender).SecurePassword;
        }

        private void lbAccounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void btnAccountDataSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                cLog.Debug("btnAccountDataSave_Click");
                // The save button passes the list's selected item; with nothing selected this is
                // null, and the resulting exception is logged and shown.
                var dckim = (DataContextClasses.KIM.KimAccountViewDC.DCKimAccount)((System.Windows.Controls.Button)sender).CommandParameter;
                // Saving happens in two steps, account data and then password. A failing step
                // returns early and leaves its change flag set, so pressing Save again resends it.
                if (dckim.KimAccountDataChanged == true)
                {
                    var dkim = dckim.KimAccount;
                    var result = ProxyClientFactory.Instance.CurrentClient.UpdateKimAccount(dkim);
                    cLog.Debug("btnAccountDataSave_Click: UpdateKimAccount -> {0}", result);
                    if (result.StatusCode <= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.ResultOk)
                    {
                        MessageBox.Show("Fehler beim Speichern!\r\n" + result.Status + "\r\n" + result.ExceptionText);
                        return;
                    }
                    dckim.KimAccountDataChanged = false;
                }
                if (dckim.KimAccountPasswordChanged == true)
                {
                    // `NetworkCredential` turns the `SecureString` into a plain string for the
                    // proxy call.
                    var pwResult = ProxyClientFactory.Instance.CurrentClient.SetKimAccountPassword(dckim.KimAccount.AccountId, new NetworkCredential("", dckim.KimAccountPassword).Password);
                    if (pwResult.StatusCode <= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.ResultOk)
                    {
                        MessageBox.Show("Fehler beim Speichern!\r\n" + pwResult.Status + "\r\n" + pwResult.ExceptionText);
                        return;
                    }
                    dckim.KimAccountPasswordChanged = false;
                }
                // The overall changed flag is cleared only once both steps have succeeded.
                dckim.KimAccountChanged = false;
            }
            catch (System.Exception ex)
            {
                cLog.Error(ex, "btnAccountDataSave_Click");
                MessageBox.Show("Fehler beim Speichern!\r\n" + ex.Message);
            }
        }

        private void cmiLbAccount_WPRemove_Click(object sender, RoutedEventArgs e)
        {
            // Uses the current selection; with nothing selected there is nothing to remove.
            var dckim = (DataContextClasses.KIM.KimAccountViewDC.DCKimAccount)lbAccounts.SelectedItem;
            if (dckim == null)
                return;
            // After removal the list is rebuilt from the proxy, so the entry disappears from the
            // view.
            ProxyClientFactory.Instance.CurrentClient.RemoveKimAccount(dckim.KimAccount.AccountId);
            LoadAccountData();
        }
    }
}
