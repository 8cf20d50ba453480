/*
 * Summarises the ISO files attached to the selected rows of three row collections. It fills the
 * info text boxes, showing "Various" where the files disagree, and loads the first file into the
 * inline image or the full-screen viewer. In DesignVSStress mode it also moves the parent viewer's
 * list selection to that file and copies this window's row selection onto the file's report rows.
 * Two async methods fill each file's VBox on a worker thread with Parallel.ForEach. They report
 * progress as they go, then reset the progress bar and status text after the await.
 */
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Rebuilds the ISO panel from the current row selection, so it has to run again whenever a
        /// row's IsSelected changes.
        /// </summary>
        private void Show_ISO_Info()
        {
            // Distinct works within each source list only, so a file picked in two lists appears
            // twice in s. The field summaries below still show its single value, because the
            // comparison is made on field values.
            List<SPDF> s = EL_3DMs.Where(r => r.IsSelected && r.sPDF != null).Select(r => (SPDF)r.sPDF).ToList().Distinct().ToList();
            s.AddRange(EL_PRITEROHs.Where(r => r.IsSelected && r.sPDF != null).Select(r => (SPDF)r.sPDF).ToList().Distinct().ToList());
            s.AddRange(SUPP_3DMs.Where(r => r.IsSelected && r.sPDF != null).Select(r => (SPDF)r.sPDF).ToList().Distinct().ToList());

            // With nothing selected, every field is cleared and path_sPDF is reset, so the next
            // selection always reloads its PDF instead of matching the cached path.
            if (s.Count() == 0)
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

                // The full-screen viewer is handed null; otherwise the inline image is blanked.
                if (FrmViewISO != null && chkFullScreen.IsChecked == true)
                {
                    FrmViewISO.Reloadpdf(null, mnuSmartISO.IsChecked);
                }
                else
                {
                    imgPDF.Source = null;
                }
            }
            else
            {
                // Each field shows the shared value or "Various". For example, LINE_AREA values
                // "A", "A", "B" give two distinct values, so the box shows "Various"; "A", "A",
                // "A" collapse to one and show "A". The s.Count == 1 test only skips the Distinct
                // pass.
                txtsPDF_LINE_AREA.Text = s.Count == 1 ? s[0].LINE_AREA : (s.Select(r => r.LINE_AREA).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_AREA : "Various");
                txtsPDF_LINE_NO.Text = s.Count == 1 ? s[0].LINE_NO : (s.Select(r => r.LINE_NO).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_NO : "Various");
                txtsPDF_LINE_CLASS.Text = s.Count == 1 ? s[0].LINE_CLASS : (s.Select(r => r.LINE_CLASS).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_CLASS : "Various");
                txtsPDF_DGN_TEMP.Text = s.Count == 1 ? s[0].DGN_TEMP : (s.Select(r => r.DGN_TEMP).ToList().Distinct().ToList().Count == 1 ? s[0].DGN_TEMP : "Various");
                txtsPDF_DGN_PRESS.Text = s.Count == 1 ? s[0].DGN_PRESS : (s.Select(r => r.DGN_PRESS).ToList().Distinct().ToList().Count == 1 ? s[0].DGN_PRESS : "Various");

                txtsPDF_FROM.Text = s.Count == 1 ? s[0].LINE_FROM : (s.Select(r => r.LINE_FROM).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_FROM : "Various");
                txtsPDF_TO.Text = s.Count == 1 ? s[0].LINE_TO : (s.Select(r => r.LINE_TO).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_TO : "Various");
                txtsPDF_LINE_PID.Text = s.Count == 1 ? s[0].LINE_PID : (s.Select(r => r.LINE_PID).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_PID : "Various");
                txtsPDF_STRESSFILE.Text = s.Count == 1 ? s[0].STRESSFILE : (s.Select(r => r.STRESSFILE).ToList().Distinct().ToList().Count == 1 ? s[0].STRESSFILE : "Various");
                txtsPDF_NPS.Text = s.Count == 1 ? s[0].LINE_NPS : (s.Select(r => r.LINE_NPS).ToList().Distinct().ToList().Count == 1 ? s[0].LINE_NPS : "Various");
                // Distinct runs on the raw Date_Design values, not on the formatted yyyy-MM-dd
                // text, so the choice of "Various" depends on the value's own equality.
                txtsPDF_DESIGNED_DATE.Text = s.Count == 1 ? s[0].Date_Design.ToString("yyyy-MM-dd") : (s.Select(r => r.Date_Design).ToList().Distinct().ToList().Count == 1 ? s[0].Date_Design.ToString("yyyy-MM-dd") : "Various");
                txtsPDF_PRJ_NAME.Text = s.Count == 1 ? s[0].PRJ_NAME : (s.Select(r => r.PRJ_NAME).ToList().Distinct().ToList().Count == 1 ? s[0].PRJ_NAME : "Various");
                txtsPDF_STRESSED_DATE.Text = s.Count == 1 ? s[0].Date_Stress.ToString("yyyy-MM-dd") : (s.Select(r => r.Date_Stress).ToList().Distinct().ToList().Count == 1 ? s[0].Date_Stress.ToString("yyyy-MM-dd") : "Various");
                txtsPDF_STRESSED_BY.Text = s.Count == 1 ? s[0].StressedBy : (s.Select(r => r.StressedBy).ToList().Distinct().ToList().Count == 1 ? s[0].StressedBy : "Various");
                txtsPDF_MODULE.Text = s.Count == 1 ? s[0].MODULE : (s.Select(r => r.MODULE).ToList().Distinct().ToList().Count == 1 ? s[0].MODULE : "Various");
                txtsPDF_COMPANY.Text = s.Count == 1 ? s[0].Company : (s.Select(r => r.Company).ToList().Distinct().ToList().Count == 1 ? s[0].Company : "Various");

                txtISO.Text = s.Count == 1 ? s[0].Name_sPDF : (s.Select(r => r.Name_sPDF).ToList().Distinct().ToList().Count == 1 ? s[0].Name_sPDF : "Various");
                if (s.Count == 0) return;

                // The first file in collection order becomes the current one: EL_3DMs rows first,
                // then EL_PRITEROHs, then SUPP_3DMs.
                sPDF = s[0];
                // The viewer is only updated while the ISO view menu item is checked, but the
                // remaining selection sync below runs either way.
                if (mnuViewISO.IsChecked)
                {
                    if (FrmViewISO != null && chkFullScreen.IsChecked == true)
                    {
                        FrmViewISO.Reloadpdf(sPDF, mnuSmartISO.IsChecked);
                    }
                    else
                    {
                        if (grdViewISO.Visibility == Visibility.Collapsed) grdViewISO.Visibility = Visibility.Visible;

                        // path_sPDF and isViewC2ISO hold the last inline load. Reloading is
                        // skipped when both the path and the smart mode are unchanged.
                        if (!(path_sPDF == sPDF.Path_sPDF && isViewC2ISO == mnuSmartISO.IsChecked))
                        {
                            SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, mnuSmartISO.IsChecked, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                            path_sPDF = sPDF.Path_sPDF;
                            isViewC2ISO = mnuSmartISO.IsChecked;
                        }
                    }
                }
                chkFullScreen.IsEnabled = true;

                if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.DesignVSStress)
                {
                    // Syncing only happens when the parent list actually holds this file.
                    if (frmSPDFViewer.lstsPDFs.Items.Contains(sPDF))
                    {
                        // IsChangefromThis stays true for exactly the span in which this window
                        // edits the parent list selection and the report rows, and is cleared at
                        // the end.
                        IsChangefromThis = true;
                        // The selection is left alone when this file is already the first selected
                        // item. Otherwise it is replaced by a single selection of this file.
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
                            // Pairs local and report rows by their (EL_FROM, EL_TO) pair and keeps
                            // only pairs whose IsSelected differs. For example, a selected local
                            // row matched with an unselected report row on the same pair sets the
                            // report row to selected. Duplicate keys on both sides yield every
                            // combination.
                            var add = EL_3DMs.Join(sPDF.sReport.EL_3DMs, 
                                r1 => new { r1.EL_FROM, r1.EL_TO }, 
                                r2 => new { r2.EL_FROM, r2.EL_TO }, 
                                (r1, r2) => new { r1, r2 }).Where(e => e.r1.IsSelected != e.r2.IsSelected).Select(e => new { el_pritero = e.r2, isSelected = e.r1.IsSelected });
                            // ToList snapshots the matches before any flag changes, because the
                            // filter itself reads IsSelected.
                            foreach (var item in add.ToList())
                            {
                                item.el_pritero.IsSelected = item.isSelected;
                            }

                            // Supports are matched on NODE alone and get the same one-way copy of
                            // selection state.
                            var add1 = SUPP_3DMs.Join(sPDF.sReport.SUPP_3DMs,
                                r1 => r1.NODE,
                                r2 => r2.NODE,
                                (r1, r2) => new { r1, r2 }).Where(e => e.r1.IsSelected != e.r2.IsSelected).Select(e => new { sUPP_PRITERO = e.r2, isSelected = e.r1.IsSelected });
                            foreach (var item in add1.ToList())
                            {
                                item.sUPP_PRITERO.IsSelected = item.isSelected;
                            }
                        }
                        IsChangefromThis = false;
                    }

                }
            }
        }

        /// <summary>
        /// Computes a VBox for every file whose six VBox coordinates are all zero, which this code
        /// treats as not yet computed. Each file gets a temporary SGenM built from its north
        /// direction, ISO metadata and the parent's restraint tables. Its result boxes are merged
        /// into VBox, then the reference is released.
        /// </summary>
        private async Task ReadSGenMBoundary(List<SPDF> _sPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            var report = new ProgressReportModel();
            await Task.Run(() =>
            {
                // sm1 is a lazy query, so Count and Parallel.ForEach each evaluate the filter.
                var sm1 = _sPDFs.Where(r => r.VBox.EAST1 == 0 && r.VBox.EAST2 == 0 && r.VBox.NORTH1 == 0 && r.VBox.NORTH2 == 0 && r.VBox.EL1 == 0 && r.VBox.EL2 == 0);
                int totj = sm1.Count();
                // The guard keeps the percentage from dividing by zero when no file needs
                // processing.
                if (totj > 0)
                {
                    Parallel.ForEach(sm1, sPDF =>
                    {
                        sPDF.sGenM = new SGenM(sPDF.NorthDir) { ISOTYPE = sPDF.ISOTYPE, FILE_ID = sPDF.FILE_ID, ISOSource = sPDF.ISOSource, REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                        sPDF.VBox.Update(sPDF.sGenM.VBoxes);
                        sPDF.sGenM = null;
                        // Interlocked.Increment gives each finished file a unique count across
                        // threads. Integer division truncates, so with totj = 3 the reports are
                        // 33, 66, 100.
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / totj;
                        progress.Report(report);
                    });
                }
            });

            // Runs once every file has finished, returning the bar and status text to their idle
            // state for the next step.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Module";
        }
        /// <summary>
        /// For each selected file that has a report and whose VBox.Volumn is zero, copies the
        /// report's VBoxes into its VBox. The progress reporting is the same as in
        /// ReadSGenMBoundary.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            var report = new ProgressReportModel();
            await Task.Run(() =>
            {
                // Files with a non-zero Volumn are skipped, so repeat calls only touch files still
                // lacking a box.
                var sm1 = _selsPDFs.Where(r => r.sReport != null && r.VBox.Volumn == 0);
                int totj = sm1.Count();
                if (totj > 0)
                {
                    Parallel.ForEach(sm1, sPDF =>
                    {
                        sPDF.VBox.Update(sPDF.sReport.VBoxes);
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / totj;
                        progress.Report(report);
                    });
                }
            });

            // Resets progress and prompts for the next choice, Select Stress System, once all
            // copies are done.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";
        }
    }
}
