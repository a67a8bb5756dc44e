/*
 * Dialog that registers a KIM account by checking the entered address and password against the
 * proxy client. The outcome of `CheckKimAccount` decides what happens next: an error is shown, the
 * account is updated, or the dialog is accepted. A `true` `DialogResult` tells the caller to
 * reload its account list.
 */
using System;
using System.Windows;

namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Interaktionslogik für AddNewKimAccount.xaml
    /// </summary>
    public partial class AddNewKimAccount : Window
    {
        public AddNewKimAccount()
        {
            InitializeComponent();
            tbAdress.Clear();
            tbPassword.Clear();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var kimaddress = tbAdress.Text;
            var kimpassword = tbPassword.Password;
            // If either field is empty, the click does nothing and the dialog stays open.
            if ((!(String.IsNullOrEmpty(kimaddress))) && (!(String.IsNullOrEmpty(kimpassword))))
            {
                var result = ProxyClientFactory.Instance.CurrentClient.CheckKimAccount(kimaddress, kimpassword, true);
                switch (result.StatusCode)
                {
                    case Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.AccountNotFound:
                    case Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.AccountFound_WrongPassword:
                        MessageBox.Show(result.Status);
                        break;

                    // The account exists but has no stored password, so an update is sent that
                    // carries only the address.
                    case Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.AccountFound_NoPasswordSaved:
                        var dkim = new Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.DTO_KimAccount();
                        dkim.KimAddress = kimaddress;
                        var result2 = ProxyClientFactory.Instance.CurrentClient.UpdateKimAccount(dkim);
                        // Status codes ordered above `ResultOk` count as success in this code;
                        // setting `DialogResult` closes the dialog.
                        if (result2.StatusCode > Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.ResultOk)
                        {
                            this.DialogResult = true;
                        }
                        else
                        {
                            MessageBox.Show(result2.Status);
                        }
                        break;
                    // Already complete: the status is shown for information, and the dialog is
                    // still accepted.
                    case Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.AccountFound_PasswordSaved:
                        MessageBox.Show(result.Status);
                        this.DialogResult = true;
                        break;
                    default:
                        MessageBox.Show(result.Status);
                        break;
                }
            }
        }
    }
}
