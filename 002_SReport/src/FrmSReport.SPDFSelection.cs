/*
 * Passes a PDF combo box's selection changes from the report window to its plot view, if one
 * exists.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Data.Common;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace S_Report
{
        /// <summary>
	/// Interaction logic for FrmSReport.xaml
	/// </summary>
	public partial class FrmSReport : Window
	{
	public void CmbsPDF_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
	{
            // The plot view may not exist yet, so the change is dropped here instead of throwing a
            // null reference exception.
            if(frmSReportPlotView == null) { return; }
            frmSReportPlotView.CmbsPDF_SelectionChanged(sender, e);
        }


    }
}
