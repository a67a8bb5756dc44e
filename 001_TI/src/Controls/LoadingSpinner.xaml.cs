/*
 * A user control with no logic in code; its constructor only loads the layout defined in XAML.
 */
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace TI.Controls
{
    public partial class LoadingSpinner : UserControl
    {
        public LoadingSpinner()
        {
            InitializeComponent();
        }
    }
}
