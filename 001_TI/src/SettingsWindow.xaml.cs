/*
 * Lets the user view and edit the client settings. When the window loads, the settings from
 * TIClientSettingsLoader.LoadSettings are copied into the DC view-model that serves as the
 * DataContext. The save button copies the edited values back into that same settings object,
 * passes it to SaveSettings and closes the dialog with a true result. The settings object is kept
 * in a field between the two handlers, so the load handler must run before the save handler.
 */
using System;
using System.Windows;

namespace TI
{
	/// <summary>
	/// Interation logic for SettingsWindow.xaml
	///
	/// Einstellungen
	/// </summary>
	public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Read in Window_Loaded and written back in Button_Click; it stays null until the window
        /// has loaded.
        /// </summary>
        private TIClientSettingsLoader.TIClientSettings clientSettings;

        public SettingsWindow()
        {
            InitializeComponent();
            // SettingsWindowData casts this DataContext back to DC, so replacing it with an object
            // of another type would make that cast throw.
            this.DataContext = new DC();
        }

        public DC SettingsWindowData
        {
            get { return (DC)DataContext; }
        }

        /// <summary>
        /// View-model for the window. Each setter stores the value and raises PropertyChanged with
        /// the property's own name so bound controls refresh, which means the string must match the
        /// property name exactly.
        /// </summary>
        public class DC : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            private string workplaceid;
            private ModeOnline_Check modeOnline_Check;
            private Kartendaten_Filter kartendatenFilter;
            private EAUSignPreview_Filter eausignpreviewFilter;
            private ERPSignPreview_Filter erpsignpreviewFilter;

            public string WorkplaceID
            {
                get { return this.workplaceid; }

                set
                {
                    // Surrounding whitespace is trimmed, so "  A1 " is stored as "A1", and a null
                    // value stays null through the null-conditional call.
                    this.workplaceid = value?.Trim();
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("WorkplaceID"));
                }
            }

            public ModeOnline_Check ModeOnlineCheckValue
            {
                get { return this.modeOnline_Check; }

                set
                {
                    this.modeOnline_Check = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ModeOnlineCheckValue"));
                }
            }

            public Kartendaten_Filter KartendatenFilterValue
            {
                get { return this.kartendatenFilter; }

                set
                {
                    this.kartendatenFilter = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("KartendatenFilterValue"));
                }
            }

            public EAUSignPreview_Filter EAUSignPreviewFilterValue
            {
                get { return this.eausignpreviewFilter; }

                set
                {
                    this.eausignpreviewFilter = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("EAUSignPreviewFilterValue"));
                }
            }

            public ERPSignPreview_Filter ERPSignPreviewFilterValue
            {
                get { return this.erpsignpreviewFilter; }

                set
                {
                    this.erpsignpreviewFilter = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ERPSignPreviewFilterValue"));
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            clientSettings = TIClientSettingsLoader.LoadSettings();

            SettingsWindowData.WorkplaceID = clientSettings.WorkplaceID;
            SettingsWindowData.ModeOnlineCheckValue = clientSettings.modeOnline_Check;
            SettingsWindowData.KartendatenFilterValue = clientSettings.kartendaten_Filter;
            SettingsWindowData.EAUSignPreviewFilterValue = clientSettings.eausignpreview_Filter;
            SettingsWindowData.ERPSignPreviewFilterValue = clientSettings.erpsignpreview_Filter;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The values are written into the object loaded in Window_Loaded rather than a new
            // one, so fields this window does not touch are saved with their loaded values.
            clientSettings.WorkplaceID = SettingsWindowData.WorkplaceID;
            clientSettings.modeOnline_Check = SettingsWindowData.ModeOnlineCheckValue;
            clientSettings.kartendaten_Filter = SettingsWindowData.KartendatenFilterValue;
            clientSettings.eausignpreview_Filter = SettingsWindowData.EAUSignPreviewFilterValue;
            clientSettings.erpsignpreview_Filter = SettingsWindowData.ERPSignPreviewFilterValue;

            TIClientSettingsLoader.SaveSettings(clientSettings);
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
