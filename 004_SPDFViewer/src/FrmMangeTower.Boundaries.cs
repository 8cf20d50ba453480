/*
 * Shows the ISO header fields for the sPDFs reached through the selected element and support rows.
 * In DesignVSStress mode it also selects that sPDF in the viewer's list and copies this window's
 * row selection onto the sPDF's stress report. Show_ISO_Info gathers the sPDFs, fills the text
 * boxes and sets the shared sPDF and path_sPDF fields. The two async readers fill VBox boundaries
 * in parallel on a worker thread and report progress. After the awaited work completes, they reset
 * pbProgress and set lblStatus.
 */
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Path = System.IO.Path;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : System.Windows.Window
    {
        private void Show_ISO_Info()
        {
            // Distinct runs on each collection separately, so an sPDF reached from both element
            // and support rows appears twice after AddRange; it then takes the multi-value branch,
            // where every field still matches and shows its single value.
            List<SPDF> sPDFs = EL_3DMs.Where(r => r.IsSelected && r.sPDF != null).Select(r => (SPDF)r.sPDF).Distinct().ToList();
            sPDFs.AddRange(SUPP_3DMs.Where(r => r.IsSelected && r.sPDF != null).Select(r => r.sPDF).Distinct().ToList());
            // With nothing selected, every text box, the current path and the current sPDF are
            // cleared.
            if (sPDFs.Count() == 0)
            {
                txtsPDF_LINE_AREA.Text = "";
                txtsPDF_LINE_NO.Text = "";
                txtsPDF_LINE_CLASS.Text = "";
                txtsPDF_DGN_TEMP.Text = "";
                txtsPDF_DGN_PRESS.Text = "";
                txtsPDF_FROM.Text = "";
                txtsPDF_TO.Text = "";
                txtsPDF_LINE_PID.Text = "";
                txtsPDF_STRESSFILE.Text = "";
                txtsPDF_NPS.Text = "";
                txtsPDF_DESIGNED_DATE.Text = "";
                txtsPDF_PRJ_NAME.Text = "";
                txtsPDF_STRESSED_DATE.Text = "";
                txtsPDF_STRESSED_BY.Text = "";
                txtsPDF_MODULE.Text = "";
                txtsPDF_COMPANY.Text = "";
                txtISO.Text = "";
                path_sPDF = "";
                sPDF = null;
            }
            else
            {
                // Each field's distinct values are counted: selected sPDFs with LINE_NO "A" and
                // "A" show "A", while "A" and "B" show "Various".
                if (sPDFs.Count() > 1)
                {
                    var am = sPDFs.Select(r => r.LINE_AREA).Distinct().ToList();
                    txtsPDF_LINE_AREA.Text = am.Count() == 1 ? sPDFs[0].LINE_AREA : "Various";
                    var ni = sPDFs.Select(r => r.LINE_NO).Distinct().ToList();
                    txtsPDF_LINE_NO.Text = ni.Count() == 1 ? sPDFs[0].LINE_NO : "Various";
                    var li = sPDFs.Select(r => r.LINE_CLASS).Distinct().ToList();
                    txtsPDF_LINE_CLASS.Text = li.Count() == 1 ? sPDFs[0].LINE_CLASS : "Various";
                    var dt = sPDFs.Select(r => r.DGN_TEMP).Distinct().ToList();
                    txtsPDF_DGN_TEMP.Text = dt.Count() == 1 ? sPDFs[0].DGN_TEMP : "Various";
                    var dp = sPDFs.Select(r => r.DGN_PRESS).Distinct().ToList();
                    txtsPDF_DGN_PRESS.Text = dp.Count() == 1 ? sPDFs[0].DGN_PRESS : "Various";
                    var lf = sPDFs.Select(r => r.LINE_FROM).Distinct().ToList();
                    txtsPDF_FROM.Text = lf.Count() == 1 ? sPDFs[0].LINE_FROM : "Various";
                    var lt = sPDFs.Select(r => r.LINE_TO).Distinct().ToList();
                    txtsPDF_TO.Text = lt.Count() == 1 ? sPDFs[0].LINE_TO : "Various";
                    var lp = sPDFs.Select(r => r.LINE_PID).Distinct().ToList();
                    txtsPDF_LINE_PID.Text = lp.Count() == 1 ? sPDFs[0].LINE_PID : "Various";
                    var sf = sPDFs.Select(r => r.STRESSFILE).Distinct().ToList();
                    txtsPDF_STRESSFILE.Text = sf.Count() == 1 ? sPDFs[0].STRESSFILE : "Various";
                    var ns = sPDFs.Select(r => r.LINE_NPS).Distinct().ToList();
                    txtsPDF_NPS.Text = ns.Count() == 1 ? sPDFs[0].LINE_NPS : "Various";
                    var dd = sPDFs.Select(r => r.Date_Design).Distinct().ToList();
                    // Distinct compares the whole date value, not the formatted text, so two
                    // values on the same day with different times show "Various".
                    txtsPDF_DESIGNED_DATE.Text = dd.Count() == 1 ? sPDFs[0].Date_Design.ToString("yyyy-MM-dd") : "Various";
                    var pn = sPDFs.Select(r => r.PRJ_NAME).Distinct().ToList();
                    txtsPDF_PRJ_NAME.Text = pn.Count() == 1 ? sPDFs[0].PRJ_NAME : "Various";
                    var ds = sPDFs.Select(r => r.Date_Stress).Distinct().ToList();
                    txtsPDF_STRESSED_DATE.Text = ds.Count() == 1 ? sPDFs[0].Date_Stress.ToString("yyyy-MM-dd") : "Various";
                    var sb = sPDFs.Select(r => r.StressedBy).Distinct().ToList();
                    txtsPDF_STRESSED_BY.Text = sb.Count() == 1 ? sPDFs[0].StressedBy : "Various";
                    var md = sPDFs.Select(r => r.MODULE).Distinct().ToList();
                    txtsPDF_MODULE.Text = md.Count() == 1 ? sPDFs[0].MODULE : "Various";
                    var cp = sPDFs.Select(r => r.Company).Distinct().ToList();
                    txtsPDF_COMPANY.Text = cp.Count() == 1 ? sPDFs[0].Company : "Various";
                    var nm = sPDFs.Select(r => r.Name_sPDF).Distinct().ToList();
                    txtISO.Text = nm.Count() == 1 ? sPDFs[0].Name_sPDF : "Various";
                }
                else
                {
                    // A single sPDF is shown field by field with dates in yyyy-MM-dd form.
                    txtsPDF_LINE_AREA.Text = sPDFs[0].LINE_AREA;
                    txtsPDF_LINE_NO.Text = sPDFs[0].LINE_NO;
                    txtsPDF_LINE_CLASS.Text = sPDFs[0].LINE_CLASS;
                    txtsPDF_DGN_TEMP.Text = sPDFs[0].DGN_TEMP;
                    txtsPDF_DGN_PRESS.Text = sPDFs[0].DGN_PRESS;
                    txtsPDF_FROM.Text = sPDFs[0].LINE_FROM;
                    txtsPDF_TO.Text = sPDFs[0].LINE_TO;
                    txtsPDF_LINE_PID.Text = sPDFs[0].LINE_PID;
                    txtsPDF_STRESSFILE.Text = sPDFs[0].STRESSFILE;
                    txtsPDF_NPS.Text = sPDFs[0].LINE_NPS;
                    txtsPDF_DESIGNED_DATE.Text = sPDFs[0].Date_Design.ToString("yyyy-MM-dd");
                    txtsPDF_PRJ_NAME.Text = sPDFs[0].PRJ_NAME;
                    txtsPDF_STRESSED_DATE.Text = sPDFs[0].Date_Stress.ToString("yyyy-MM-dd");
                    txtsPDF_STRESSED_BY.Text = sPDFs[0].StressedBy;
                    txtsPDF_MODULE.Text = sPDFs[0].MODULE;
                    txtsPDF_COMPANY.Text = sPDFs[0].Company;
                    txtISO.Text = sPDFs[0].Name_sPDF;
                }
                if (sPDFs.Count == 0)
                    return;

                // The first collected sPDF becomes the current one even when several are selected.
                sPDF = sPDFs[0];

                // This if has no braces and governs only the nested if below, so list syncing
                // happens only in DesignVSStress mode and only when the viewer's list holds this
                // sPDF.
                if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.DesignVSStress)

                    if (frmSPDFViewer.lstsPDFs.Items.Contains(sPDF))
                    {
                        // The flag is raised for the list changes and report syncing below and
                        // cleared afterwards, marking that these changes come from this window.
                        IsChangefromThis = true;
                        // The viewer's selection is left alone when this sPDF is already its first
                        // selected item; otherwise the selection is replaced so this sPDF is the
                        // only one selected.
                        if (frmSPDFViewer.lstsPDFs.SelectedItems.Contains(sPDF) && frmSPDFViewer.lstsPDFs.SelectedItems[0] == sPDF)
                        {

                        }
                        else
                        {
                            frmSPDFViewer.lstsPDFs.SelectedItems.Clear();
                            frmSPDFViewer.lstsPDFs.SelectedItems.Add(sPDF);
                        }
                        frmSPDFViewer.lstsPDFs.ScrollIntoView(sPDF);
                        if (sPDF.sReport != null)
                        {
                            // Elements are paired by an anonymous (EL_FROM, EL_TO) key, which
                            // compares by value; each report row whose IsSelected differs from its
                            // local partner takes the local value. A report row matched by several
                            // local rows ends with the value of the last pairing.
                            var mismatch = EL_3DMs.Join(sPDF.sReport.EL_3DMs, r1 => new { r1.EL_FROM, r1.EL_TO }, r2 => new { r2.EL_FROM, r2.EL_TO }, (r1, r2) => new { r1, r2 })
                                              .Where(e => e.r1.IsSelected != e.r2.IsSelected)
                                              .Select(e => new { _pritero = e.r2, IsSelected = e.r1.IsSelected });

                            // ToList captures the mismatches before writing, since the Where
                            // filter reads the same IsSelected values that the loop changes.
                            foreach (var f in mismatch.ToList())
                                f._pritero.IsSelected = f.IsSelected;

                            // Supports are paired by NODE alone, with the same copy rule as the
                            // elements.
                            var mismatch1 = SUPP_3DMs.Join(sPDF.sReport.SUPP_3DMs, r1 => r1.NODE, r2 => r2.NODE, (r1, r2) => new { r1, r2 })
                                              .Where(e => e.r1.IsSelected != e.r2.IsSelected)
                                              .Select(e => new { _pritero = e.r2, IsSelected = e.r1.IsSelected });

                            foreach (var f in mismatch1.ToList())
                                f._pritero.IsSelected = f.IsSelected;
                        }
                        IsChangefromThis = false;
                    }
            }
        }
        /// <summary>
        /// Only sPDFs whose six VBox coordinates are all zero are processed; sPDFs that already
        /// have a box are skipped, so repeated calls redo nothing.
        /// </summary>
        private async Task ReadSGenMBoundary(List<SPDF> _sPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            ProgressReportModel report = new ProgressReportModel();
            await Task.Run(() =>
            {
                var _selsPDFs = _sPDFs.Where(r => r.VBox.EAST1 == 0 && r.VBox.EAST2 == 0 && r.VBox.NORTH1 == 0 && r.VBox.NORTH2 == 0 && r.VBox.EL1 == 0 && r.VBox.EL2 == 0);
                int n = _selsPDFs.Count();
                if (n > 0)
                {
                    // Each sPDF gets its own SGenM built from its north direction, ids and source,
                    // plus the viewer's shared mapping tables. It processes ORIREST, its VBoxes
                    // are merged into the sPDF's VBox, and the reference is dropped.
                    System.Threading.Tasks.Parallel.ForEach(_selsPDFs, sPDF =>
                    {
                        sPDF.sGenM = new SGenM(sPDF.NorthDir)
                        {
                            ISOTYPE = sPDF.ISOTYPE,
                            FILE_ID = sPDF.FILE_ID,
                            ISOSource = sPDF.ISOSource,
                            REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs,
                            USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs
                        };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                        sPDF.VBox.Update(sPDF.sGenM.VBoxes);
                        sPDF.sGenM = null;
                        // Interlocked.Increment keeps the shared counter correct across parallel
                        // iterations; with n = 3, integer division reports 33, 66 and 100. The
                        // same report instance is reused for every call.
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / n;
                        progress.Report(report);
                    });
                }
            });
            // These lines run after the parallel work finishes, resetting the progress bar and
            // prompting for the next step.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Tower";
        }
        /// <summary>
        /// Only sPDFs that have a stress report and a VBox whose Volumn is zero are updated, so
        /// boxes already filled are kept.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            ProgressReportModel report = new ProgressReportModel();
            await Task.Run(() =>
            {
                var _selsPDFs1 = _selsPDFs.Where(r => r.sReport != null && r.VBox.Volumn == 0);
                int n = _selsPDFs1.Count();
                if (n > 0)
                {
                    System.Threading.Tasks.Parallel.ForEach(_selsPDFs1, sPDF =>
                    {
                        // The report's VBoxes are merged into the sPDF's own VBox; no SGenM
                        // processing is done here.
                        sPDF.VBox.Update(sPDF.sReport.VBoxes);
                        // Progress is computed as in ReadSGenMBoundary: each finished sPDF adds
                        // 100 / n percent, truncated.
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / n;
                        progress.Report(report);
                    });
                }
            });
            // After the worker finishes, the progress bar is cleared and the status asks for a
            // stress system.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";
        }
    }
}
