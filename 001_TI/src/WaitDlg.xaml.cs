/*
 * Non-modal wait dialog with a title and a text label. ShowWaitDlg shows it and returns at once,
 * so the caller must keep the returned window and close it when done.
 */
using System.Windows;

namespace TI
{
    /// <summary>
    /// Interaction logic for WaitDlg.xaml
    /// </summary>
    public partial class WaitDlg : Window
    {
        public string DialogMessageTitle {
            // The getters call ToString on the label content, so they throw while that content is
            // null.
            get { return MessageTitle.Content.ToString(); }
            set { MessageTitle.Content = value; }
        }
        public string DialogText {
            get { return Inhalt.Content.ToString(); }
            set { Inhalt.Content = value; }
        }

        public WaitDlg()
        {
            InitializeComponent();
        }

        public static WaitDlg ShowWaitDlg(Window owner, string Title, string Content)
        {
            WaitDlg d = new WaitDlg {
                Owner = owner,
                MessageTitle = { Content = Title },
                Inhalt = { Content = Content },
                ShowInTaskbar = false
            };
            d.Show();
            return d;
        }
    }
}
