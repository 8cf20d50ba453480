/*
 * Builds the checkbox filters and result lists for the displacement and stress review tabs, and
 * recolors the 3D element model to match the rows shown. Each update rebuilds its checkbox panels
 * from the review table, checking the boxes named in the stored selection lists. It then filters
 * and sorts the rows and walks them in that order. Each row that still has uncolored elements gets
 * the next brush from EL_PRITERO.RColors, and the last brush is reused once the palette runs out.
 * Elements no row claims are painted gray, only rows marked valid are bound to the list view, and
 * the displacement update also switches the plot's hot deformed case.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace S_Report {
    /// <summary>
    /// Interaction logic for FrmSReportReview.xaml
    /// </summary>
    public partial class FrmSReportReview : Window {

        /// <summary>
        /// Reads nPSs_Disp_Selected, lCases_Disp_Selected and the three threshold text boxes, so
        /// those must hold the wanted state before this is called.
        /// </summary>
        public void UpdateDispList() {
            /////Add NPS List
            wPanelNPS_Disp.Children.Clear();
            // The "All" box is checked from the stored selection list, not from the state of the
            // other boxes.
            CheckBox chk = new CheckBox();
            chk.Content = "All";
            if (nPSs_Disp_Selected.Contains("All"))
                chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkNPS_Disp_Click;
            wPanelNPS_Disp.Children.Add(chk);

            var rTmp = rEVIEW_DISP_TBLs;
            // Applies the same size filter as the list below, so the panel only offers sizes that
            // can appear in it.
            if (chkStandardNPSOnly_Disp.IsChecked == true)
                rTmp = rTmp.Where(r => r.DISP_PSIZE != "-1").ToList();
            // Rows are ordered by DISP_PSIZE as an integer, largest first, and Distinct keeps the
            // first NPS seen. For example, rows with sizes 12, 8 and 12 give two boxes, 12 then 8.
            foreach (string NPS in rTmp.OrderByDescending(r=>r.DISP_PSIZE.ToInt32()).Select(r => r.DISP_NPS).Distinct()) {
                chk = new CheckBox();
                chk.Content = NPS;
                if (nPSs_Disp_Selected.Contains(NPS))
                    chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkNPS_Disp_Click;
                wPanelNPS_Disp.Children.Add(chk);
            }

            /////Add Load Cases
            wPanelLCASE_Disp.Children.Clear();
            chk = new CheckBox();
            chk.Content = "All";
            if (lCases_Disp_Selected.Contains("All"))
                chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkLCASE_Disp_Click;
            wPanelLCASE_Disp.Children.Add(chk);
            // "MAX" rows get no load case box; the boxes follow the table's row order.
            foreach (string LCASE in rEVIEW_DISP_TBLs.Where(r => r.DISP_CASE != "MAX").Select(r => r.DISP_CASE).Distinct()) {
                chk = new CheckBox();
                chk.Content = LCASE;
                if (lCases_Disp_Selected.Contains(LCASE))
                    chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkLCASE_Disp_Click;
                wPanelLCASE_Disp.Children.Add(chk);
            }

            /////Update List

            foreach (var disp in rEVIEW_DISP_TBLs) {
                // Resets every row; rows that pass the filters below get their final validity in
                // the coloring loop.
                disp.IsValid = true;
            }

            // Each filter builds a new list with ToList, so rEVIEW_DISP_TBLs itself is never
            // reordered or shrunk.
            var r1 = rEVIEW_DISP_TBLs;

            if (chkStandardNPSOnly_Disp.IsChecked == true) {
                r1 = r1.Where(r => r.DISP_PSIZE != "-1").ToList();
            }

            if (!nPSs_Disp_Selected.Contains("All")) {
                r1 = r1.Where(r => nPSs_Disp_Selected.Contains(r.DISP_NPS)).ToList();
            }

            // Empty or non-numeric threshold text falls back to 0, so only values strictly above
            // zero pass.
            double minValSagging = 0.0;
            if (txtMinDisp_Sagging.Text.IsNumeric())
                minValSagging = txtMinDisp_Sagging.Text.ToDouble();

            double minValMaxAxial = 0.0;
            if (txtMinDisp_MaxAxial.Text.IsNumeric())
                minValMaxAxial = txtMinDisp_MaxAxial.Text.ToDouble();

            double minValMaxLateral = 0.0;
            if (txtMinDisp_MaxLateral.Text.IsNumeric())
                minValMaxLateral = txtMinDisp_MaxLateral.Text.ToDouble();

            // Sagging keeps sustained cases with a downward DY beyond the threshold. For example,
            // DY -12.5 passes a threshold of 10, while -8 and +15 do not; the load case boxes are
            // disabled because the case selection is ignored here.
            if (optDisp_Sagging.IsChecked == true) {
                r1 = r1.Where(r => r.DISP_CASE.Contains("SUS") && r.DISP_DY < 0 && r.DISP_DY.Abs() > minValSagging).ToList();
                foreach (CheckBox c in wPanelLCASE_Disp.Children) {
                    c.IsEnabled = false;
                }

                // Redraws only when the hot deformed view is off or shows another case. The
                // comparison ignores case, and the current EL_PRITEROHs visuals are removed from
                // both viewports before the redraw.
                if (!frmSReportPlotView.ViewOptions.IsShowHotDeformed || FrmHotDeformedCase.TCase.ToUpper() != "TC") {
                    foreach (var eL_PRITERO in sReport.EL_PRITEROHs) {
                        frmSReportPlotView.MainViewPort.Children.Remove(eL_PRITERO.V3D);
                        frmSReportPlotView.SortViewPort.Children.Remove(eL_PRITERO.V3D);
                    }

                    FrmHotDeformedCase.TCase = "TC";
                    frmSReportPlotView.ViewOptions.IsShowHotDeformed = true;
                    frmSReportPlotView.mnuViewOption_Smart_HotDeformed.IsChecked = true;
                    frmSReportPlotView.cmforMainViewPort_Smart_HotDeformed.IsChecked = true;
                    frmSReportPlotView.Show_HotDefromed_Plot(true);
                }
            }
            else {
                // The load case selection applies only outside sagging mode.
                if (!lCases_Disp_Selected.Contains("All")) {
                    r1 = r1.Where(r => lCases_Disp_Selected.Contains(r.DISP_CASE)).ToList();
                }

                if (optDisp_MaxAxial.IsChecked == true) {
                    // Values are rounded before the comparison: to whole units for inch, to one
                    // decimal otherwise. For example, in inch a DA of 2.4 rounds to 2 and fails a
                    // threshold of 2, while 2.6 rounds to 3 and passes.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        r1 = r1.Where(r => r.DISP_DA.Round(0) > minValMaxAxial).ToList();
                    else
                        r1 = r1.Where(r => r.DISP_DA.Round(1) > minValMaxAxial).ToList();
                }
                else {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        r1 = r1.Where(r => r.DISP_DL.Round(0) > minValMaxLateral).ToList();
                    else
                        r1 = r1.Where(r => r.DISP_DL.Round(1) > minValMaxLateral).ToList();

                }
                foreach (CheckBox c in wPanelLCASE_Disp.Children) {
                    c.IsEnabled = true;
                }

                // Same redraw rule as in sagging mode, for the "Max" case; it is stored mixed-case
                // but compared upper-case.
                if (!frmSReportPlotView.ViewOptions.IsShowHotDeformed || FrmHotDeformedCase.TCase.ToUpper() != "MAX") {
                    foreach (var eL_PRITERO in sReport.EL_PRITEROHs) {
                        frmSReportPlotView.MainViewPort.Children.Remove(eL_PRITERO.V3D);
                        frmSReportPlotView.SortViewPort.Children.Remove(eL_PRITERO.V3D);
                    }

                    FrmHotDeformedCase.TCase = "Max";
                    frmSReportPlotView.ViewOptions.IsShowHotDeformed = true;
                    frmSReportPlotView.mnuViewOption_Smart_HotDeformed.IsChecked = true;
                    frmSReportPlotView.cmforMainViewPort_Smart_HotDeformed.IsChecked = true;
                    frmSReportPlotView.Show_HotDefromed_Plot(true);
                }

            }

            // Setting a fixed width and then NaN makes the GridView column re-measure and
            // auto-size to the new rows.
            colDisp_LCase.Width = 100;
            colDisp_LCase.Width = Double.NaN;

            // Ascending DY puts the largest downward sag first, and that row gets the first
            // palette color.
            if (optDisp_Sagging.IsChecked == true) {
                r1 = r1.Where(r => r.DISP_CASE.Contains("SUS")).OrderBy(r => r.DISP_DY).ToList();
                colDisp_DY.Width = 100;
                colDisp_DX.Width = 0;
                colDisp_DZ.Width = 0;

                colDisp_DA.Width = 0;
                colDisp_DZ.Width = 0;
                colDisp_DA.Width = 0;
                colDisp_DL.Width = 0;
            }
            else {
                // Descending order puts the largest displacement first, which decides which rows
                // claim colors first.
                if (optDisp_MaxAxial.IsChecked == true) {
                    r1 = r1.OrderByDescending(r => r.DISP_DA).ToList();
                    colDisp_DA.Width = 100;
                    colDisp_DL.Width = 0;
                }
                else {
                    r1 = r1.OrderByDescending(r => r.DISP_DL).ToList();
                    colDisp_DA.Width = 0;
                    colDisp_DL.Width = 100;
                }

                colDisp_DY.Width = 0;
                colDisp_DX.Width = 0;
                colDisp_DZ.Width = 0;
            }

            // An element shared by several rows takes the color of the first row in sort order. A
            // later row whose elements are all already colored becomes invalid and leaves the
            // list, and id only advances for rows that color something. For example, A (elements
            // 1, 2), B (element 2) and C (element 3) give A color 0, B invalid, C color 1.
            var eLIDs_forColorChanged = new List<int>();
            int id = -1;
            foreach (var r1r in r1) {
                var elsTmp = sReport.EL_3DMs.Where(r => r1r.DISP_ELIDs.Contains(r.EL_ID) && !eLIDs_forColorChanged.Contains(r.EL_ID));
                if (elsTmp.Count() > 0) {
                    id += 1;
                    // Once the palette is used up, every further row gets its last brush.
                    Brush curBrush = id < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[id] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                    r1r.RColor = curBrush;
                    r1r.IsValid = true;
                    foreach (var el in elsTmp) {
                        el.RColor = r1r.RColor;
                        el.V3D.Fill = el.RColor;
                        eLIDs_forColorChanged.Add(el.EL_ID);
                    }
                }
                else {
                    r1r.IsValid = false;
                }
            }

            // Elements not claimed by any listed row are painted gray, which also clears colors
            // from the previous update.
            foreach (var el in sReport.EL_3DMs.Where(r => !eLIDs_forColorChanged.Contains(r.EL_ID))) {
                el.RColor = Brushes.Gray;
                el.V3D.Fill = el.RColor;
            }

            // Bound as a lazy query over r1, filtered on IsValid.
            lstReviewDisplacements.ItemsSource = r1.Where(r => r.IsValid);

            // Zoom to selection stays off until a row is selected again.
            cmdZoomSelected_Dis.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the load case group boxes from the distinct STRESS_LCASE values, filters rows
        /// by the selection and colors elements by stress ratio.
        /// </summary>
        public void UpdateStressList() {
            wPanelLCASEGRP_Stress.Children.Clear();

            CheckBox chk = new CheckBox();
            chk.Content = "All";
            if (lCaseGroups_Stress_Selected.Contains("All"))
                chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkLCASEGRP_Stress_Click;
            wPanelLCASEGRP_Stress.Children.Add(chk);
            foreach (var LCASEGRP in rEVIEW_STRESS_TBLs.Select(r => r.STRESS_LCASE).Distinct()) {
                chk = new CheckBox();
                chk.Content = LCASEGRP;
                if (lCaseGroups_Stress_Selected.Contains(LCASEGRP))
                    chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkLCASEGRP_Stress_Click;
                wPanelLCASEGRP_Stress.Children.Add(chk);
            }

            var r1 = rEVIEW_STRESS_TBLs;
            if (!lCaseGroups_Stress_Selected.Contains("All")) {
                r1 = r1.Where(r => lCaseGroups_Stress_Selected.Contains(r.STRESS_LCASE)).ToList();
            }
            // All group boxes are enabled, as the stress tab has no mode that disables them.
            foreach (CheckBox c in wPanelLCASEGRP_Stress.Children) {
                c.IsEnabled = true;
            }

            colStress_LCase.Width = 100;
            colStress_LCase.Width = Double.NaN;

            var eLIDs_forColorChanged = new List<int>();
            int id = -1;
            // Clears color and validity on the filtered rows, so the fallback lookup below only
            // sees colors given in this pass.
            foreach (var r2 in r1) {
                r2.IsValid = false;
                r2.RColor = null;
            }
            // The highest stress ratio is walked first and gets RColors[0].
            foreach (var r1r in r1.OrderByDescending(r => r.STRESS_RATIO)) {
                var elsTmp = sReport.EL_3DMs.Where(r => r1r.STRESS_ELIDs.Contains(r.EL_ID) && !eLIDs_forColorChanged.Contains(r.EL_ID));
                if (elsTmp.Count() > 0) {
                    id += 1;
                    Brush curBrush = id < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[id] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                    foreach (var el in elsTmp) {
                        el.RColor = curBrush;
                        el.V3D.Fill = el.RColor;
                        eLIDs_forColorChanged.Add(el.EL_ID);
                    }
                    r1r.RColor = curBrush;
                    r1r.IsValid = true;
                }
                else {
                    // Unlike displacements, a row with no uncolored elements is not dropped. It
                    // borrows the color of the first row in table order that already has a color
                    // and shares an element with it. For example, A (ratio 0.9, elements 5 and 6)
                    // gets color 0, then B (ratio 0.7, element 6) borrows A's color and stays
                    // listed.
                    var r1rt = r1.Where(r => r.RColor != null && r.STRESS_ELIDs.Where(x => r1r.STRESS_ELIDs.Contains(x)).Count() > 0).FirstOrDefault();
                    if (r1rt != null) {
                        r1r.RColor = r1rt.RColor;
                        r1r.IsValid = true;
                    }
                }
            }

            // Gray marks elements outside every listed stress row.
            foreach (var el in sReport.EL_3DMs.Where(r => !eLIDs_forColorChanged.Contains(r.EL_ID))) {
                el.RColor = Brushes.Gray;
                el.V3D.Fill = el.RColor;
            }

            // Listed rows are shown by descending ratio, matching the order in which colors were
            // given.
            lstReviewStresses.ItemsSource = r1.Where(r => r.IsValid).OrderByDescending(r => r.STRESS_RATIO);

            cmdZoomSelected_Stress.IsEnabled = false;
        }
    }

}
