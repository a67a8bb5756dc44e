/*
 * Modal error window with a title and a message text, closed by its button.
 */
using System.Windows;

namespace TI.Dialogs
{
    /// <summary>
    /// Interaction logic for ErrorDlg.xaml
    /// </summary>
    public partial class ErrorDlg : Window
    {
        public ErrorDlg()
        {
            InitializeComponent();
        }
        #region public static methods
        /// <summary>
        /// `ShowDialog` blocks until the user closes the window, so the returned instance is
        /// already closed.
        /// </summary>
        public static ErrorDlg ShowErrorDlg(Window owner, string Title, string Content)
        {
            ErrorDlg wd = new ErrorDlg()
            {
                Owner = owner,
                MessageTitle = { Content = Title },
                Text = { Text = Content},
                ShowInTaskbar = false,
            };
            wd.ShowDialog();
            return wd;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// The only way out besides the window frame; it closes without setting a dialog result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
