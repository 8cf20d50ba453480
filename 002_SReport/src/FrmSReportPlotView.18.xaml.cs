using System.Windows;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
    }
}
