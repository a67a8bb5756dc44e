/*
 * Manages an editable recipient list whose DataContext must be an ObservableCollection<Recipient>;
 * if it is anything else, every handler here does nothing. Double-clicking the list adds one blank
 * row, removing a row never leaves the list empty, and picking an address from the directory
 * dialog puts a checked recipient at the top. BtnSearchText raises PropertyChanged so the bound
 * search button label updates.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TI.Dialogs.KIM;
using static TI.Dialogs.KIM.MailViewEdit;

namespace TI.Controls
{
  /// <summary>
  /// Interaction logic for EditReciepientControl.xaml
  /// </summary>
  public partial class EditReciepientControl : UserControl, INotifyPropertyChanged
  {
    public static readonly DependencyProperty btnSearchTextProperty = DependencyProperty.Register ("BtnSearchText", typeof (string), typeof (EditReciepientControl), new FrameworkPropertyMetadata (string.Empty));
    private string btnSearchText;
    /// <summary>
    /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public string BtnSearchText
    {
      get
      {
        return btnSearchText;
      }
      set
      {
        btnSearchText = value;
        PropertyChanged?.Invoke (this, new PropertyChangedEventArgs ("BtnSearchText"));
      }
    }

    public EditReciepientControl ()
    {
      InitializeComponent ();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void ListBox_MouseDoubleClick (object sender, MouseButtonEventArgs e)
    {
      ObservableCollection<Recipient> recipients = DataContext as ObservableCollection<Recipient>;
      if(recipients != null)
      {
        // A blank row is only added when no entry has an empty address, so repeated double-clicks
        // yield at most one blank line.
        if (recipients.Count((Recipient x) => string.IsNullOrEmpty(x.Address))==0)
          recipients.Add (new Recipient ());
      }
    }
    private void ButtonRecipientRemove_Click (object sender, RoutedEventArgs e)
    {
      // The clicked button sits inside the row template, so its DataContext is the Recipient shown
      // in that row.
      Recipient recipient = (Recipient)((Button)e.Source).DataContext;
      ObservableCollection<Recipient> recipients = DataContext as ObservableCollection<Recipient>;
      if (recipients != null)
      {
        recipients.Remove (recipient);
        // Re-adding a blank recipient keeps one input row visible after the last entry is removed.
        if (recipients.Count == 0)
          recipients.Add (new Recipient ());
      }

    }

    private void btnRecieverAddressSelect_Click (object sender, RoutedEventArgs e)
    {
      KimLDAPSuche dialog = new KimLDAPSuche ();
      dialog.ShowDialog ();
      if(dialog.DialogResult.Value && dialog.Result!=null && !string.IsNullOrEmpty(dialog.Result.KimAddress))
      {
        ObservableCollection<Recipient> recipients = DataContext as ObservableCollection<Recipient>;
        if (recipients != null)
        {
          // The address came from the directory search, so it is marked addressOK without a
          // further check.
          Recipient newRecipient = new Recipient (dialog.Result.KimAddress, dialog.Result.PraxisKlinik, RecipientAddressCheck.addressOK);
          // Inserting at index 0 shows the new recipient at the top of the list.
          recipients.Insert (0, newRecipient);
        }
      }
    }
  }
}
