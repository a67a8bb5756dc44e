/*
 * Shows the MailViewMain window; the constructor only loads the XAML layout through
 * InitializeComponent and sets up no data context or event handlers.
 */
using System.Timers;

using System.Windows;
using System.Windows.Controls;

using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using System.Windows.Controls.Primitives;

namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Interaktionslogik für MailviewMain.xaml
    /// </summary>
    public partial class MailViewMain : Window
    {
        public MailViewMain()
        {
            InitializeComponent();
        }
    }
}
