using System.Windows;

namespace S_Report
{
    /// <summary>
    /// FrmNaviPlot.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmNaviPlot : Window
    {
        /// <summary>
        /// Window with no behaviour beyond what its XAML defines.
        /// </summary>
        public FrmNaviPlot()
        {
            InitializeComponent();
        }
    }
}
