/*
 * Window that only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;

namespace TI.Dialogs
{
    /// <summary>
    /// Interaktionslogik für MobileCardReaderWindow.xaml
    /// </summary>
    public partial class MobileCardReaderWindow : Window
    {
        public MobileCardReaderWindow()
        {
            InitializeComponent();
        }
    }
}
