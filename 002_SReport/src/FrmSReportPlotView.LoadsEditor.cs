/*
 * Opens a modal editor over the report's "MAX" load rows, then merges any user loads entered there
 * back into the report. It adds each one to the user-load list, links it back to its source row,
 * flags the PDFs those rows belong to for update, and refreshes the grids and lists in this window
 * and the main report window.
 */
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Controls;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReportPlotView.xaml
    /// </summary>
    /// 
    public partial class FrmSReportPlotView : Window
    {
        private void cmdTabularLoadsEditor_Click(object sender, RoutedEventArgs e)
        {
            // Uses MAX rows whose ISO_FID is not -1, sorted by NODE; if none qualify, the next
            // line falls back to all MAX rows.
            var lOADS_TBLs = sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && r.ISO_FID != -1).OrderBy(r => r.NODE).ToList();
            if (lOADS_TBLs.Where(r => r.CASE == "MAX").Count() == 0) lOADS_TBLs = sReport.LOADS_TBLs.Where(r => r.CASE == "MAX").OrderBy(r => r.NODE).ToList();
            FrmEditUserLoads frmEditUserLoads = new FrmEditUserLoads(lOADS_TBLs);
            frmEditUserLoads.ShowDialog();
            // Runs after the dialog closes; the Contains check keeps a user load from being listed
            // twice.
            foreach (var r in sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && r.LOADS_USER != null && r.LOADS_USER.IsUserLoads))
            {
                if (!sReport.LOADS_USER_TBLs.Contains(r.LOADS_USER))
                    sReport.LOADS_USER_TBLs.Add(r.LOADS_USER);
                // Sets the back-reference only when it is still unset.
                if (r.LOADS_USER.LOADS_C2 == null)
                    r.LOADS_USER.LOADS_C2 = r;

            }
            // Not limited to MAX rows; Distinct flags each file once.
            foreach (var isoFid in sReport.LOADS_TBLs.Where(r => r.LOADS_USER != null && r.LOADS_USER.IsUserLoads).Select(r => r.ISO_FID).Distinct().ToList())
            {
                SPDF sPDF = sPDFs.FirstOrDefault(r => r.FILE_ID == isoFid);
                if (sPDF != null)
                {
                    sPDF.IsTobeUpdated = true;
                }
            }
            // Both windows show these rows, so both refresh.
            frmSReport.grdLoads.Items.Refresh();
            grdLoads.Items.Refresh();
            frmSReport.lstsPDFs.Items.Refresh();
            lstsPDFs.Items.Refresh();
        }
    }
}
