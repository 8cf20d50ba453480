/*
 * Code-behind for a WPF user control whose constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace RalleTro.UI
{
    public partial class FileProcessingOverlay : UserControl
    {
        public FileProcessingOverlay()
        {
            InitializeComponent();
        }
    }
}
