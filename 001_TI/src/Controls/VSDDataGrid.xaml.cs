using System.Windows.Controls;

namespace TI.Controls
{
    /// <summary>
    /// Vergleichstabelle der Versichertenstammdaten (gespeichert / von der Karte gelesen).
    /// </summary>
    public partial class VSDDataGrid : UserControl
    {
        public VSDDataGrid()
        {
            InitializeComponent();
        }
    }
}
