/*
 * Lets the user run an LDAP search through the proxy client and pick one entry from the results.
 * Clicking search sends the bound search data from KimLDAPSucheData to LDAPSearchAsync, then fills
 * the bound result list or the error text. Double-clicking a row stores that entry in Result and
 * closes the window with DialogResult true, which callers read after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.ENUM;

using TI.DataContextClasses.KIM;


namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Interaktionslogik für KimLDAPSuche.xaml
    /// </summary>
    public partial class KimLDAPSuche : Window
    {

        internal KimLDAPSucheData DataContextClass { get; private set; }
        /// <summary>
        /// Result is set only by a double-click on a row, so it is non-null whenever ShowDialog
        /// returned true and may be null otherwise.
        /// </summary>
        public DTO_LDAPSearch Result { get; internal set; }
        public KimLDAPSuche()
        {
            InitializeComponent();
            DataContextClass = new KimLDAPSucheData();
            DataContext = DataContextClass;
        }

        private async void btnSuche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The lambda is async void, so the outer await only covers the queueing of the
                // work; the outer catch therefore cannot see exceptions thrown by the search
                // itself, so the lambda catches them on its own.
                await Dispatcher.BeginInvoke(new System.Action(async () =>
                {
                    try
                    {
                        // Disabling the button while the request runs keeps a second click from
                        // starting an overlapping search; the finally block turns it back on
                        // whatever the outcome.
                        btnSuche.IsEnabled = false;
                        DataContextClass.ErrorText = "";
                        LDAPSearchResults result = await ProxyClientFactory.Instance.CurrentClient.LDAPSearchAsync(DataContextClass.Search);
                        if (result.StatusCode == KimStatusCode.searchCompletedOK)
                        {
                            // The old results are cleared only on success, so a failed search
                            // leaves the previous list visible next to the new error text.
                            DataContextClass.SearchResults.Clear();
                            foreach (DTO_LDAPSearch item in result.SearchResults)
                            {
                                DataContextClass.SearchResults.Add(item);
                            }
                        } else
                        {
                            // The exception text wins when present; otherwise the plain status
                            // text is shown.
                            DataContextClass.ErrorText = !string.IsNullOrEmpty(result.ExceptionText) ? result.ExceptionText : result.Status;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        DataContextClass.ErrorText = ex.Message;
                    }
                    finally
                    {
                        btnSuche.IsEnabled = true;
                    }


                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (System.Exception ex)
            {
                DataContextClass.ErrorText = ex.Message;
            }
           
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row's item is accepted only if it is a DTO_LDAPSearch, so a double-click on
            // empty grid space with nothing selected leaves the dialog open.
            DataGrid grid = sender as DataGrid;
            if (grid != null )
            {
                DTO_LDAPSearch selectedValue = grid.SelectedItem as DTO_LDAPSearch;
                if (selectedValue != null)
                {
                    Result = selectedValue;
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }
    }
}
