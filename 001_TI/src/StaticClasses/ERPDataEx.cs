/*
 * Wraps an ERPData for display, exposing the patient's first and family name taken from its FHIR
 * bundle and the sign-preview filter held in the main window's client settings.
 */
using Lanmeria.Libs.Utils;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using System.Windows;

namespace TI.StaticClasses
{
    public class ERPDataEx
    {
        private ERPData _data;

        public ERPDataEx(ERPData data)
        {
            _data = data;
        }

        public ERPData Value {
            get => _data;
        }

        public string Vorname {
			// Each getter parses the whole bundle again through Patient().
			get => _data.Patient().Item2;
        }
        public string Name {
			get => _data.Patient().Item1;
        }


        public ERPSignPreview_Filter ERPSignPreview_Filter {
            get {
                return ((DataContextClasses.MainWindowStatusContext)Application.Current.MainWindow.DataContext).ClientSettings.erpsignpreview_Filter;
            }
        }

        public static explicit operator ERPDataEx(ERPData d) => new ERPDataEx(d);
    }
}
