/*
 * Draws the load markers in the 3D plot window and handles its menus and mouse input.
 * Show_Loads_Plot first removes the old markers from both viewports. It then builds one marker per
 * "MAX" load row, placed at the scaled node coordinates and aimed in the X–Z plane toward the
 * nearest beam start within a radius that depends on the unit. Several menu handlers only forward
 * to the owning frmSReport form. The right-button handlers share mouseclickstartTime and
 * cmfrozenbyTime, so a right-button drag held past 200 ms keeps the viewport context menu from
 * opening for the next second. The context-menu handler shows either text-label options or the
 * general options, then sets the shift items from the current selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Point = System.Windows.Point;
using System.Xml.Linq;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Steel;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Presentation;
using static RalleTro.Tools.EL_PRITERO;
using System.Reflection;
using System.Windows.Media.Animation;

using S3D = System.Windows.Media.Media3D;
using Graphics = System.Drawing.Graphics;
using System.Numerics;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        void Show_Loads_Plot()
        {
            // Every marker in the list is taken out of both viewports, leader lines included,
            // before the list is cleared; otherwise the old visuals would stay on screen with
            // nothing left to find them by.
            foreach (var r in sLOADS_3Ds)
            {
                MainViewPort.Children.Remove(r.T_V3D);
                SortViewPort.Children.Remove(r.T_V3D);
                if (r.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                }
            }

            sLOADS_3Ds.Clear();

            // Clearing happens before this check, so with no report the view is left with no load
            // markers at all.
            if (sReport is null) return;


            // Search radius for the nearest beam: 240 when the coordinate unit is inch, else 6000,
            // times the GPS scale. For example, with GPS = 0.5 and millimetres the radius is 3000.
            double DimSt = (COOR_UNIT_L == Unit_Ls.inch ? 240 : 6000) * EL_PRITERO.GPS;

            // Only rows whose CASE is exactly "MAX" are drawn, one marker per row.
            foreach (var r1 in sReport.LOADS_TBLs.Where(r => r.CASE == "MAX"))
            {
                double nD = 0;
                // The outer diameter comes from the nominal pipe size; if the result is not
                // numeric, nD stays 0. The value is divided by 25.4 when UNIT_L is inch, e.g.
                // "114.3" with GPS 1 gives 4.5. This test reads UNIT_L, while the radius above
                // reads COOR_UNIT_L.
                string sD = StringExtensions.ODfromNPS(r1.COOR_TBL.COOR_REF_PSIZEN.ToString());
                if (sD.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        nD = sD.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        nD = sD.ToDouble() * EL_PRITERO.GPS;
                }

                // The label joins only the non-zero components, with commas between them. For
                // example, FX3 = 0, FY3 = -5 and FZ3 = 2 give "Fy= …,Fz= …". It stays empty when
                // all components are zero. Skewed rows show Fy plus the magnitudes |Fa| and |Fl|
                // in place of Fx and Fz.
                string st = "";
                if (r1.IsSkewed)
                {
                    if (r1.FY3.Abs() > 0) st = st + "Fy= " + r1.FY3_;
                    if (r1.FA_ABS3 > 0) st = st + (st == "" ? "" : ",") + "|Fa|= " + r1.FA_ABS3_;
                    if (r1.FL_ABS3 > 0) st = st + (st == "" ? "" : ",") + "|Fl|= " + r1.FL_ABS3_;
                }
                else
                {
                    if (r1.FX3.Abs() > 0) st = st + "Fx= " + r1.FX3_;
                    if (r1.FY3.Abs() > 0) st = st + (st == "" ? "" : ",") + "Fy= " + r1.FY3_;
                    if (r1.FZ3.Abs() > 0) st = st + (st == "" ? "" : ",") + "Fz= " + r1.FZ3_;
                }

                // Nearest beam by its PT1, measured with Y forced to 0 on both points, so only
                // horizontal distance counts. A beam must be strictly closer than DimSt, and
                // FirstOrDefault yields null when none is.
                var r2 = colBEAM_3Ds.
                    Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS) < DimSt).
                    OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS)).
                    FirstOrDefault();

                // v1 stays the zero vector when no beam is found. Otherwise it is the horizontal
                // unit direction from the load node to the beam's PT1.
                S3D::Vector3D v1 = new S3D::Vector3D(0, 0, 0);
                if (r2 != null)
                {
                    v1 = new S3D::Vector3D(r2.PT1.X - r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r2.PT1.Z - r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS);
                    // The length check skips normalizing when PT1 sits exactly above or below the
                    // node, because normalizing a zero vector would divide by zero and give NaN
                    // components.
                    if (v1.Length != 0) v1.Normalize();
                }

                // The last argument is true only when a user-load record exists and is flagged as
                // user loads.
                SLOADS_3D sLOADS_3D = new SLOADS_3D(r1.COOR_TBL.COOR_NODE,
                    r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS, nD, r1.COOR_TBL.COOR_VH,
                    v1,
                    st, 1, sReport, r1.LOADS_USER != null && r1.LOADS_USER.IsUserLoads);

                // Markers go only into SortViewPort and the list; the removal loop at the top uses
                // this list to find them on the next call.
                sLOADS_3Ds.Add(sLOADS_3D);
                SortViewPort.Children.Add(sLOADS_3D.T_V3D);
                if (sLOADS_3D.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(sLOADS_3D.T_V3D.LeaderLine);
                }
            }
        }

        /// <summary>
        /// Passes its own sender and event args through to the main form's handler.
        /// </summary>
        private void CmdSPDFSave_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmdSPDFSave_Click(sender, e);
        }

        /// <summary>
        /// The main form's handler is called with null sender and args, so it must not depend on
        /// them; the same holds for the forwarding handlers below.
        /// </summary>
        private void cmforlstsPDFs_CreateC2ISO_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.cmforlstsPDFs_CreateC2ISO_Click(null, null);
        }

        private void cmforlstsPDFs_CreateSmartISO_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.cmforlstsPDFs_CreateSmartISO_Click(null, null);
        }

        private void CmforlstsPDFs_EditsPDFAll_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_EditsPDFAll_Click(null, null);
        }

        /// <summary>
        /// Disables mnuShowT1..9 and mnuShowP1..9 when every row has zero in the matching
        /// EL_T#/EL_P# field, tested as Max == 0 and Min == 0. Nothing here enables an item again.
        /// Fields are read by reflection, so each must be a public field of type double, because
        /// unboxing to double needs that exact type. At least one row is needed, since Max and Min
        /// throw on an empty sequence.
        /// </summary>
        private void MenuItem_GotFocus(object sender, RoutedEventArgs e)
        {
            var r00 = new CII_EL_TBL();
            var r11 = r00.GetType().GetField("EL_T1").GetValue(r00);

            for (int ii = 1; ii <= 9; ii++)
            {
                // FindName looks up the menu item by name, so mnuShowT1..9 must exist under
                // exactly these names or the cast yields null.
                if (sReport.CII_EL_TBLs.Max(r => (double)r.GetType().GetField("EL_T" + ii.ToString()).GetValue(r)) == 0 &&
                    sReport.CII_EL_TBLs.Min(r => (double)r.GetType().GetField("EL_T" + ii.ToString()).GetValue(r)) == 0)
                {
                    (this.FindName("mnuShowT" + ii.ToString()) as MenuItem).IsEnabled = false;
                }
            }
            for (int ii = 1; ii <= 9; ii++)
            {
                if (sReport.CII_EL_TBLs.Max(r => (double)r.GetType().GetField("EL_P" + ii.ToString()).GetValue(r)) == 0 &&
                    sReport.CII_EL_TBLs.Min(r => (double)r.GetType().GetField("EL_P" + ii.ToString()).GetValue(r)) == 0)
                {
                    (this.FindName("mnuShowP" + ii.ToString()) as MenuItem).IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Keeps one review window and reuses it on later clicks.
        /// </summary>
        public void mnuReview_Click(object sender, RoutedEventArgs e)
        {
            if (frmSReportReview == null)
            {
                frmSReportReview = new FrmSReportReview(sReport, this);
            }
            else
            {
                // Null is assigned before the current report, so the second assignment is a change
                // even when the window already holds the same object.
                frmSReportReview.sReport = null;
                frmSReportReview.sReport = sReport;
            }

            // The gap settings are copied from the main form's config on every click, so config
            // changes reach an already open review window.
            frmSReportReview.C2ISO_StdGap = frmSReport.config_SReport.C2ISO_STDGAP.ToDouble();
            frmSReportReview.IsC2ISO_IgnoreZeroAndLessGap = frmSReport.config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP.ToBool();
            frmSReportReview.Show();
            frmSReportReview.Activate();
            // Called with nulls to refresh the review window for its current tab after the report
            // is set.
            frmSReportReview.TabControl_SelectionChanged(null, null);
            IsReviewOn = true;
        }

        private void cmforlstsPDFs_Shift_StressModel_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.cmforlstsPDFs_Shift_StressModel_Click(null, null);
        }

        /// <summary>
        /// A double-click recenters the camera at the cursor position, using the report's
        /// coordinate table.
        /// </summary>
        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlotTools.CameraResetforCursorPosition(MainViewPort, sReport.CII_COOR_TBLs);
        }

        /// <summary>
        /// Refreshes everything after coordinates are shifted. Load coordinates are recomputed
        /// first, then sPDF matching is updated, the plot is redrawn, and the given sPDF is
        /// selected again.
        /// </summary>
        public void FollowUpforShiftedCoordinates(SPDF _sPDF)
        {
            LOADS_VG_TBL.UpdateCoordinates(sReport.NorthDir, sReport.CII_COOR_TBLs, sReport.LOADS_TBLs);
            // Counts sPDFs whose sGenM and report both have coordinates, i.e. ones that may
            // already be matched; the question below is asked only when there is at least one.
            int nCount = sPDFs.
                Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 &&
                r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).
                Count();
            // dTB defaults to keeping matches and becomes false only when the user answers No; it
            // is passed to UpdateSReportFILE_ID.
            bool dTB = true;
            if (nCount > 0)
            {
                string sb = "Some sPDFs already match with C2 elements.";
                sb = sb + "\r\nClick 'Yes' to keep these matches.";
                sb = sb + "\r\nClick 'No' to reset these matches per coordinates.";
                MessageBoxResult jj = MessageBox.Show(sb, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (jj == MessageBoxResult.No) dTB = false;
            }
            frmSReport.grdLoads.Items.Refresh();
            frmSReport.UpdateSReportFILE_ID(dTB, false);

            frmSReport.lstsPDFs.Items.Refresh();
            lstsPDFs.Items.Refresh();

            // Redraws before reselecting, so the selection handler works on the new plot.
            ShowPlot();
            if (_sPDF != null)
            {
                // Both windows' lists select the same sPDF, then the selection handler runs with
                // null arguments to apply it.
                lstsPDFs.SelectedItem = _sPDF;
                frmSReport.lstsPDFs.SelectedItem = _sPDF;
                LstsPDFs_SelectionChanged(null, null);
            }

        }

        /// <summary>
        /// While the right button is held, each move closes the context menu. Timing starts at the
        /// first move, not at the press. Once the drag passes 200 ms, cmfrozenbyTime is pushed one
        /// second ahead on every move. For example, dragging for 300 ms and releasing means a menu
        /// opening within the next second is suppressed.
        /// </summary>
        private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                cmforMainViewPort.IsOpen = false;
                if (mouseclickstartTime == DateTime.MinValue) mouseclickstartTime = DateTime.Now;
                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200)
                {
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }
        private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // DateTime.MinValue marks "no drag in progress", so the next drag starts a fresh 200
            // ms count.
            mouseclickstartTime = DateTime.MinValue;
        }

        private void cmforMainViewPort_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Past the freeze time the menu is shown; during it the menu is closed and hidden. The
            // selection-based header logic further down runs in both cases.
            if (DateTime.Now > cmfrozenbyTime)
            {
                cmforMainViewPort.Visibility = Visibility.Visible;
                // With the pointer over a text label, only the text visibility and direction items
                // are shown and all the general items are hidden.
                if (TEXT_RELO_TBL.MouseOverText != null)
                {
                    cmforMainViewPort_Separator1.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Separator2.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Separator3.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Separator4.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Separator5.Visibility = Visibility.Hidden;
                    cmforMainViewPort_AssignsPDF.Visibility = Visibility.Hidden;
                    cmforMainViewPort_BendsShift.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Camera.Visibility = Visibility.Hidden;
                    cmforMainViewPort_ConvertToReference.Visibility = Visibility.Hidden;
                    cmforMainViewPort_CreateSmartISOBatchperSelected.Visibility = Visibility.Hidden;
                    cmforMainViewPort_ReCenter.Visibility = Visibility.Hidden;
                    cmforMainViewPort_Shift.Visibility = Visibility.Hidden;
                    cmforMainViewPort_SmartDisplay.Visibility = Visibility.Hidden;
                    cmforMainViewPort_ViewCoordinates.Visibility = Visibility.Hidden;
                    cmforMainViewPort_SlectElements.Visibility = Visibility.Hidden;
                    cmforMainViewPort_TextIsVisible.Visibility = Visibility.Visible;
                    cmforMainViewPort_TextDir.Visibility = Visibility.Visible;

                    cmforMainViewPort_TextIsVisible.IsChecked = TEXT_RELO_TBL.MouseOverText.IsVisible;

                    // Every direction item is cleared first, so afterwards only the one matching
                    // main item and sub-item are checked. Tag holds the string "true" or "false"
                    // for the sub-items and Default, not for the main direction items.
                    cmforMainViewPort_TextDirPlusX.IsChecked = false;
                    cmforMainViewPort_TextDirPlusX_PlusY.IsChecked = false;
                    cmforMainViewPort_TextDirPlusX_PlusY.Tag = "false";
                    cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked = false;
                    cmforMainViewPort_TextDirPlusX_MinusZ.Tag = "false";
                    cmforMainViewPort_TextDirMinusX.IsChecked = false;
                    cmforMainViewPort_TextDirMinusX_PlusY.IsChecked = false;
                    cmforMainViewPort_TextDirMinusX_PlusY.Tag = "false";
                    cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked = false;
                    cmforMainViewPort_TextDirMinusX_MinusZ.Tag = "false";
                    cmforMainViewPort_TextDirPlusY.IsChecked = false;
                    cmforMainViewPort_TextDirPlusY_MinusX.IsChecked = false;
                    cmforMainViewPort_TextDirPlusY_MinusX.Tag = "false";
                    cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked = false;
                    cmforMainViewPort_TextDirPlusY_PlusZ.Tag = "false";
                    cmforMainViewPort_TextDirMinusY.IsChecked = false;
                    cmforMainViewPort_TextDirMinusY_MinusX.IsChecked = false;
                    cmforMainViewPort_TextDirMinusY_MinusX.Tag = "false";
                    cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked = false;
                    cmforMainViewPort_TextDirMinusY_PlusZ.Tag = "false";
                    cmforMainViewPort_TextDirPlusZ.IsChecked = false;
                    cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked = false;
                    cmforMainViewPort_TextDirPlusZ_MinusX.Tag = "false";
                    cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked = false;
                    cmforMainViewPort_TextDirPlusZ_PlusY.Tag = "false";
                    cmforMainViewPort_TextDirMinusZ.IsChecked = false;
                    cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked = false;
                    cmforMainViewPort_TextDirMinusZ_MinusX.Tag = "false";
                    cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked = false;
                    cmforMainViewPort_TextDirMinusZ_PlusY.Tag = "false";
                    cmforMainViewPort_TextDirDefault.IsChecked = false;
                    cmforMainViewPort_TextDirDefault.Tag = "false";

                    // Axes are tested in the order +X, -X, +Y, -Y, +Z, -Z with a 0.99 threshold,
                    // and the first match wins. For example, a text direction of (0.995, 0.1, 0)
                    // counts as +X. A direction near no axis checks Default.
                    if (TEXT_RELO_TBL.MouseOverText.TextDirection.X > 0.99)
                    {
                        cmforMainViewPort_TextDirPlusX.IsChecked = true;
                        // For text along X, an up direction near +Y picks PlusY, and any other up
                        // direction counts as MinusZ.
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.Y > 0.99)
                        {
                            cmforMainViewPort_TextDirPlusX_PlusY.IsChecked = true;
                            cmforMainViewPort_TextDirPlusX_PlusY.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked = true;
                            cmforMainViewPort_TextDirPlusX_MinusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.X < -0.99)
                    {
                        cmforMainViewPort_TextDirMinusX.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.Y > 0.99)
                        {
                            cmforMainViewPort_TextDirMinusX_PlusY.IsChecked = true;
                            cmforMainViewPort_TextDirMinusX_PlusY.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked = true;
                            cmforMainViewPort_TextDirMinusX_MinusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Y > 0.99)
                    {
                        cmforMainViewPort_TextDirPlusY.IsChecked = true;
                        // For text along Y, and likewise along Z below, an up direction near -X
                        // picks MinusX, and any other counts as the second option.
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            cmforMainViewPort_TextDirPlusY_MinusX.IsChecked = true;
                            cmforMainViewPort_TextDirPlusY_MinusX.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked = true;
                            cmforMainViewPort_TextDirPlusY_PlusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Y < -0.99)
                    {
                        cmforMainViewPort_TextDirMinusY.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            cmforMainViewPort_TextDirMinusY_MinusX.IsChecked = true;
                            cmforMainViewPort_TextDirMinusY_MinusX.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked = true;
                            cmforMainViewPort_TextDirMinusY_PlusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Z > 0.99)
                    {
                        cmforMainViewPort_TextDirPlusZ.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked = true;
                            cmforMainViewPort_TextDirPlusZ_MinusX.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked = true;
                            cmforMainViewPort_TextDirPlusZ_PlusY.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Z < -0.99)
                    {
                        cmforMainViewPort_TextDirMinusZ.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked = true;
                            cmforMainViewPort_TextDirMinusZ_MinusX.Tag = "true";
                        }
                        else
                        {
                            cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked = true;
                            cmforMainViewPort_TextDirMinusZ_PlusY.Tag = "true";
                        }
                    }
                    else
                    {
                        cmforMainViewPort_TextDirDefault.IsChecked = true;
                        cmforMainViewPort_TextDirDefault.Tag = "true";
                    }
                }
                else
                {
                    // Without a text under the pointer, the general items are shown and the text
                    // items hidden.
                    cmforMainViewPort_Separator1.Visibility = Visibility.Visible;
                    cmforMainViewPort_Separator2.Visibility = Visibility.Visible;
                    cmforMainViewPort_Separator3.Visibility = Visibility.Visible;
                    cmforMainViewPort_Separator4.Visibility = Visibility.Visible;
                    cmforMainViewPort_Separator5.Visibility = Visibility.Visible;
                    cmforMainViewPort_AssignsPDF.Visibility = Visibility.Visible;
                    cmforMainViewPort_BendsShift.Visibility = Visibility.Visible;
                    cmforMainViewPort_Camera.Visibility = Visibility.Visible;
                    cmforMainViewPort_ConvertToReference.Visibility = Visibility.Visible;
                    cmforMainViewPort_CreateSmartISOBatchperSelected.Visibility = Visibility.Visible;
                    cmforMainViewPort_ReCenter.Visibility = Visibility.Visible;
                    cmforMainViewPort_Shift.Visibility = Visibility.Visible;
                    cmforMainViewPort_SmartDisplay.Visibility = Visibility.Visible;
                    cmforMainViewPort_ViewCoordinates.Visibility = Visibility.Visible;
                    cmforMainViewPort_SlectElements.Visibility = Visibility.Visible;
                    cmforMainViewPort_TextIsVisible.Visibility = Visibility.Hidden;
                    cmforMainViewPort_TextDir.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                cmforMainViewPort.IsOpen = false;
                cmforMainViewPort.Visibility = Visibility.Hidden;
            }

            var r1 = sReport.EL_3DMs.Where(r => r.IsSelected);
            var r2 = sReport.SUPP_3DMs.Where(r => r.IsSelected);
            // Exactly one selected element with a non-zero EL_BENDAUX and no selected support
            // enables both shift items. The star marks the suggested one: bend matching when any
            // sPDF has an sGenM, otherwise shifting the single bend.
            if (r1.Count() == 1 && r1.First().EL_TBL.EL_BENDAUX != 0 && r2.Count() == 0)
            {
                if (sPDFs != null && sPDFs.Where(r => r.sGenM != null).Count() > 0)
                {
                    cmforMainViewPort_Shift.Header = "Shift Coordinates for the Selected Bend";
                    cmforMainViewPort_BendsShift.Header = "Shift Stress Model by matching Two Bends.".ToWithStar();
                }
                else
                {
                    cmforMainViewPort_Shift.Header = "Shift Coordinates for the Selected Bend".ToWithStar();
                    cmforMainViewPort_BendsShift.Header = "Shift Stress Model by matching Two Bends.";
                }

                cmforMainViewPort_Shift.IsEnabled = true;
                cmforMainViewPort_BendsShift.IsEnabled = true;
            }
            else if (r1.Count() == 0 && r2.Count() == 1)
            {
                cmforMainViewPort_Shift.Header = "Shift Coordinates for the Selected Support".ToWithStar();
                cmforMainViewPort_Shift.IsEnabled = true;
                cmforMainViewPort_BendsShift.Header = "Shift Stress Model by matching Two Bends.";
                cmforMainViewPort_BendsShift.IsEnabled = false;
            }
            else
            {
                cmforMainViewPort_Shift.Header = "Shift Coordinates";
                cmforMainViewPort_Shift.IsEnabled = false;
                cmforMainViewPort_BendsShift.Header = "Shift Stress Model by matching Two Bends.";
                cmforMainViewPort_BendsShift.IsEnabled = false;
            }
            // Any sPDF with an ISO source enables bend matching, overriding the selection rules
            // above.
            if (sPDFs != null && sPDFs.Where(r => r.IsWithISOSource).Count() > 0)
            {
                cmforMainViewPort_BendsShift.IsEnabled = true;
            }
            // The star is removed first, then added back only when more than one element is
            // selected and the selected ones not marked "UNKNOWN" share one line number. For
            // example, lines A, A and UNKNOWN give a star, while A and B do not.
            cmforMainViewPort_CreateSmartISOBatchperSelected.Header = cmforMainViewPort_CreateSmartISOBatchperSelected.Header.ToString().ToWithoutStar();
            if (sReport.EL_3DMs.Where(r => r.IsSelected).Count() > 1)
            {
                if (sReport.EL_3DMs.Where(r => r.IsSelected && r.LINE_NO != "UNKNOWN").Select(r => r.LINE_NO).Distinct().Count() == 1)
                {
                    cmforMainViewPort_CreateSmartISOBatchperSelected.Header = cmforMainViewPort_CreateSmartISOBatchperSelected.Header.ToString().ToWithStar();
                }
            }
        }

        private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any button press closes the context menu.
            cmforMainViewPort.IsOpen = false;
        }

    }
}
