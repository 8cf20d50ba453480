using RalleTro;
using RalleTro.Tools;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for frmTest.xaml
    /// </summary>
    public partial class frmTest : Window
    {
        /// <summary>
        /// Window with an empty layout grid. The constructor only loads the XAML.
        /// </summary>
        public frmTest()
        {
            InitializeComponent();
        }
    }
}
