/*
 * Rebuilds coordinate markers, toggles overlay layers, zooms the 3D plot and reloads it when
 * another stress system is chosen. Show_CoordinatesforSystemView fills cOOR_3Ds from each selected
 * stressed sPDF's report, with markers at restraint nodes and at bend ends. SmartViewOption_Click
 * flips one viewOptions flag, keeps the menu and context-menu checks in step, then redraws or
 * removes each overlay group. lstSystems_SelectionChanged filters the sPDFs, processes them
 * asynchronously, shifts the combined coordinate rows, reads boundaries, then plots and zooms.
 * These methods share cOOR_3Ds, EL_3DMs, the GPS scale factor and the two viewports, MainViewPort
 * and SortViewPort.
 */
using System.Linq;
using System.Windows;
using System.Data;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro.Tools;
using System.Windows.Controls;
using RalleTro.Extensions;
using RalleTro;
using HelixToolkit.Wpf;
using static RalleTro.Tools.EL_PRITERO;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        #region Common Routins

        /// <summary>
        /// Replaces every coordinate marker: the old visuals are dropped, then markers are built
        /// per report and added only to SortViewPort.
        /// </summary>
        public void Show_CoordinatesforSystemView()
        {
            // Visuals are taken out of both viewports before the list is cleared, because
            // afterwards nothing would still reference them for removal.
            foreach (COOR_3D r in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(r.T_V3D);
                SortViewPort.Children.Remove(r.T_V3D);
            }
            cOOR_3Ds.Clear();
            // With no elements loaded the method leaves cOOR_3Ds empty and draws nothing.
            if (EL_3DMs.Count() == 0) return;

            foreach (SReport sR in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                List<int> nODEs;
                nODEs = sR.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
                List<int> reyNODEs = sR.RestNodes;
                List<int> bendNODEs = sR.BendNodes;

                // Keeps restraint nodes that are not bend nodes and that have a coordinate row,
                // then joins to those rows. A node listed twice in either list, or with two rows,
                // yields two markers.
                var jj1 = reyNODEs.Where(r1 => !bendNODEs.Contains(r1) && nODEs.Contains(r1)).
                    Join(sR.CII_COOR_TBLs,
                    r1 => r1, r2 => r2.COOR_NODE,
                    (r1, r2) => r2).ToList();
                foreach (CII_COOR_TBL r in jj1)
                {
                    double OD = 0;

                    // OD stays 0 when the string is not numeric. Under METER units the value is
                    // divided by 25.4, so "168.3" becomes about 6.63; otherwise it is used
                    // unchanged.
                    string PSiz = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (PSiz.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.METER)
                            OD = PSiz.ToDouble() / 25.4;
                        else
                            OD = PSiz.ToDouble();
                    }

                    // Scaled X9/Y9/Z9 place the marker, while the raw X/Y/Z are passed alongside.
                    // Restraint markers take COOR_VH as direction and false for the flag that bend
                    // markers set to true.
                    COOR_3D c3d = new COOR_3D(NorthDir, r.COOR_NODE, r.COOR_X9 * GPS, r.COOR_Y9 * GPS,
                     r.COOR_Z9 * GPS, OD * GPS, r.COOR_VH, false, r.COOR_X, r.COOR_Y, r.COOR_Z, 1, sR);
                    cOOR_3Ds.Add(c3d);
                    SortViewPort.Children.Add(c3d.T_V3D);
                }
                // Holds the Y9 of the previous bend row so that bend markers lying close together
                // vertically are thinned out.
                double Y9 = -1;
                // Each bend element whose TO node has a coordinate row is joined to that row and
                // to every element starting at that node. A node with two outgoing elements
                // therefore gives two rows. Rows are ordered by element id.
                var jj2 = sR.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && nODEs.Contains(r.EL_TO)).
                    Join(sR.CII_COOR_TBLs,
                    r1 => r1.EL_TO, r2 => r2.COOR_NODE,
                    (r1, r2) => new { r1, r2 }).
                    Join(sR.CII_EL_TBLs,
                    e => e.r1.EL_TO, r3 => r3.EL_FROM,
                    (e, r3) => new { e, r3 }).
                    OrderBy(e => e.e.r1.EL_ID).
                    Select(e => new { NODE = e.e.r1.EL_TO, e.e.r1.EL_OD, VX1 = e.e.r1.EL_REF_VX, VY1 = e.e.r1.EL_REF_VY, VZ1 = e.e.r1.EL_REF_VZ, e.e.r2.COOR_X9, e.e.r2.COOR_Y9, e.e.r2.COOR_Z9, e.e.r2.COOR_VH, VX2 = e.r3.EL_REF_VX, VY2 = e.r3.EL_REF_VY, VZ2 = e.r3.EL_REF_VZ, e.e.r2.COOR_X, e.e.r2.COOR_Y, e.e.r2.COOR_Z });
                foreach (var bend in jj2)
                {
                    double OD = bend.EL_OD;
                    // A marker is drawn only when Y9 differs from the previous row's by more than
                    // 1 (METER) or 25.4. Example in METER: previous 100, current 100.5, so no
                    // marker is drawn.
                    if (Math.Abs(bend.COOR_Y9 - Y9) > (EL_PRITERO.UNIT_L == Unit_Ls.METER ? 1 : 25.4))
                    {
                        Vector3D dir;
                        // Y is zeroed so the direction stays horizontal. When the incoming element
                        // is mostly vertical (|VY1| > 0.5), the reversed outgoing element is used
                        // instead. For VY1 = 1 and VX2 = 1 this gives (-1, 0, 0).
                        if (Math.Abs(bend.VY1) > 0.5)
                        {
                            dir = new Vector3D(-bend.VX2, 0, -bend.VZ2);
                        }
                        else
                        {
                            dir = new Vector3D(bend.VX1, 0, bend.VZ1);
                        }
                        COOR_3D c3d = new COOR_3D(NorthDir, bend.NODE, bend.COOR_X9 * GPS, bend.COOR_Y9 * GPS,
                         bend.COOR_Z9 * GPS, OD * GPS, dir, true, bend.COOR_X, bend.COOR_Y, bend.COOR_Z, 1, sR);
                        cOOR_3Ds.Add(c3d);
                        SortViewPort.Children.Add(c3d.T_V3D);
                    }
                    // Updated whether or not a marker was drawn, so each row is compared with the
                    // one directly before it.
                    Y9 = bend.COOR_Y9;
                }
            }
        }
        #endregion
        /// <summary>
        /// Shared click handler for the smart-view commands. Each flag is toggled by comparing
        /// sender by reference with the command objects.
        /// </summary>
        private void SmartViewOption_Click(object sender, RoutedEventArgs e)
        {
            #region Check for specific view option

            if (sender == MyCommands.ShowNodes)
            {
                viewOptions.IsShowNode = !viewOptions.IsShowNode;
                mnuViewOption_Smart_Node.IsChecked = viewOptions.IsShowNode;
                cmforMainViewPort_Smart_Node.IsChecked = viewOptions.IsShowNode;
            }
            else if (sender == MyCommands.ShowLoads)
            {
                viewOptions.IsShowLoad = !viewOptions.IsShowLoad;
                cmforMainViewPort_Smart_Load.IsChecked = viewOptions.IsShowLoad;
                mnuViewOption_Smart_Load.IsChecked = viewOptions.IsShowLoad;
            }
            else if (sender == MyCommands.ShowDisplacements)
            {
                viewOptions.IsShowDispl = !viewOptions.IsShowDispl;
                cmforMainViewPort_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
                mnuViewOption_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
            }
            else if (sender == MyCommands.ShowNozzleSPads)
            {
                viewOptions.IsShowAnnotation = !viewOptions.IsShowAnnotation;
                cmforMainViewPort_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
                mnuViewOption_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
            }
            if (sender == MyCommands.ShowColumns)
            {
                viewOptions.IsShowColumn = !viewOptions.IsShowColumn;
                cmforMainViewPort_Smart_Column.IsChecked = viewOptions.IsShowColumn;
                mnuViewOption_Smart_Column.IsChecked = viewOptions.IsShowColumn;
            }
            else if (sender == MyCommands.ShowDimsforChanges)
            {
                viewOptions.IsShowDim = !viewOptions.IsShowDim;
                mnuViewOption_Smart_Dim.IsChecked = viewOptions.IsShowDim;
                cmforMainViewPort_Smart_Dim.IsChecked = viewOptions.IsShowDim;
            }
            #endregion
            #region Set View Option status box

            // The summary checkbox is tri-state: true when all six flags are on, false when all
            // are off, null for any mix.
            if (viewOptions.IsShowColumn && viewOptions.IsShowDim && viewOptions.IsShowDispl &&
                viewOptions.IsShowLoad && viewOptions.IsShowNode && viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = true;
            }
            else if (!viewOptions.IsShowColumn && !viewOptions.IsShowDim && !viewOptions.IsShowDispl &&
                !viewOptions.IsShowLoad && !viewOptions.IsShowNode && !viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = false;
            }
            else
                chkViewSDisplay.IsChecked = null;
            #endregion
            #region Show Dims
            // Showing redraws through the Show_*_forSystemView helpers. Hiding only detaches the
            // existing visuals and keeps their lists.
            if (viewOptions.IsShowDim)
            {
                Show_Changed_Dims_forSystemView();
            }
            else
            {
                // Only dimensions not tied to columns are hidden here, so column dimensions stay
                // visible.
                foreach (DIM_3D r in dIM_3Ds.Where(r => !r.IsforColumn))
                {
                    foreach (MeshElement3D t in r.V3Ds)
                    {
                        MainViewPort.Children.Remove(t);
                        SortViewPort.Children.Remove(t);
                    }
                    foreach (TextVisual3D_JS t in r.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(t);
                        SortViewPort.Children.Remove(t);
                    }
                }
            }
            #endregion
            #region Show Displacement Values
            // Visuals are removed from both viewports because a visual may sit in either one.
            if (viewOptions.IsShowDispl)
            {
                Show_Displ_Plot_forSystemView();
            }
            else
            {
                foreach (DISPL_3D r in dISPL_3Ds)
                {
                    foreach (MeshElement3D t in r.V3Ds)
                    {
                        MainViewPort.Children.Remove(t);
                        SortViewPort.Children.Remove(t);
                    }
                    foreach (TextVisual3D_JS t in r.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(t);
                        SortViewPort.Children.Remove(t);
                    }
                }
            }
            #endregion
            #region Show Loads
            if (viewOptions.IsShowLoad)
            {
                Show_Loads_Plot_forSystemView();
            }
            else
            {
                foreach (SLOADS_3D r in sLOADS_3Ds)
                {
                    MainViewPort.Children.Remove(r.T_V3D);
                    SortViewPort.Children.Remove(r.T_V3D);
                }
            }
            #endregion
            #region Show Node Numbers
            if (viewOptions.IsShowNode)
            {
                Show_Node_Numbers_forSystemView();
            }
            else
            {
                foreach (NODE_3D r in nODE_3Ds)
                {
                    MainViewPort.Children.Remove(r.T_V3D);
                    SortViewPort.Children.Remove(r.T_V3D);
                }
            }
            #endregion
            #region Show Restrain Nodes Notes
            if (viewOptions.IsShowAnnotation)
            {
                Show_Rest_Notes_Plot_forSystemView();
            }
            else
            {
                foreach (RESTNOTE_3D r in rESTNOTE_3Ds)
                {
                    MainViewPort.Children.Remove(r.T_V3D);
                    SortViewPort.Children.Remove(r.T_V3D);
                }
            }
            #endregion
        }

        /// <summary>
        /// Fits the bounds X9_1..Z9_2 (scaled by GPS, margin factor 1.5), sets an isometric look
        /// along (-1,-1,-1) with Y up, then fits again because the new direction changes what fits.
        /// </summary>
        public void ZoomAll()
        {
            PlotTools.ZoomAll_sReports(X9_1 * GPS, Y9_1 * GPS, Z9_1 * GPS,
                X9_2 * GPS, Y9_2 * GPS, Z9_2 * GPS, 1.5, MainViewPort);
            MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            PlotTools.ZoomAll_sReports(X9_1 * GPS, Y9_1 * GPS, Z9_1 * GPS,
                X9_2 * GPS, Y9_2 * GPS, Z9_2 * GPS, 1.5, MainViewPort);

        }

        /// <summary>
        /// Frames the selected elements using the box around both endpoints of each element, then
        /// places the camera by hand.
        /// </summary>
        public void ZoomSelected()
        {
            var selEs = EL_3DMs.Where(r => r.IsSelected);
            // When nothing is selected the view is left unchanged.
            if (selEs.Count() == 0) return;
            double aX = Math.Min(selEs.Min(r => r.PT_FROM.X), selEs.Min(r => r.PT_TO.X));
            double aY = Math.Min(selEs.Min(r => r.PT_FROM.Y), selEs.Min(r => r.PT_TO.Y));
            double aZ = Math.Min(selEs.Min(r => r.PT_FROM.Z), selEs.Min(r => r.PT_TO.Z));
            double bX = Math.Max(selEs.Max(r => r.PT_FROM.X), selEs.Max(r => r.PT_TO.X));
            double bY = Math.Max(selEs.Max(r => r.PT_FROM.Y), selEs.Max(r => r.PT_TO.Y));
            double bZ = Math.Max(selEs.Max(r => r.PT_FROM.Z), selEs.Max(r => r.PT_TO.Z));
            // Rect3D takes the minimum corner plus sizes, so a flat selection gives a zero size on
            // that axis.
            Rect3D r3D = new Rect3D(aX, aY, aZ, bX - aX, bY - aY, bZ - aZ);
            MainViewPort.ZoomExtents(r3D);
            Point3D p3D = MainViewPort.CameraController.CameraTarget;
            Vector3D v3D = MainViewPort.CameraController.CameraLookDirection;
            v3D.Normalize();
            Point3D p1 = new Point3D();
            // The camera is moved back from the target along the normalized look direction by the
            // distance between the box corners, and the orthographic width is set to 1.1 times
            // that distance.
            double dis = MyFunctions.Dis(aX, aY, aZ, bX, bY, bZ);
            p1.X = p3D.X - v3D.X * dis;
            p1.Y = p3D.Y - v3D.Y * dis;
            p1.Z = p3D.Z - v3D.Z * dis;
            MainViewPort.Camera.Position = p1;
            MainViewPort.CameraController.CameraTarget = p3D;
            (MainViewPort.Camera as OrthographicCamera).Width = dis * 1.1;
        }
        #region UnitTool
        /// <summary>
        /// Reloads everything for the chosen system. Each await lets the UI update between steps.
        /// </summary>
        private async void lstSystems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lstComparison.Visibility = Visibility.Collapsed;
            lblComparison.Visibility = Visibility.Collapsed;
            // Clearing the selection empties both lists, rebinds them, updates the header count
            // and resets the viewport.
            if (lstSystems.SelectedItem == null)
            {
                SelsPDFs_STRESSED.Clear();
                SelsPDFs_NEW.Clear();
                lstsPDFs_NEW.ItemsSource = SelsPDFs_NEW.OrderBy(r => r.Name_sPDF_Show);
                lstsPDFs.ItemsSource = SelsPDFs_STRESSED.OrderBy(r => r.Name_sPDF_Show);
                grpsPDFs.Header = $"Stressed sPDFs ({lstsPDFs.Items.Count})";
                PlotTools.ViewPortReset(MainViewPort);
                return;
            }
            // Only sPDFs with IsLatest set that belong to the selected file's SFILE_NAMEID are
            // kept.
            SelsPDFs_STRESSED = sPDFs_STRESSED.Where(r => r.IsLatest &&
                r.StressFileID == (lstSystems.SelectedItem as SFILE_TBL).SFILE_NAMEID).ToList();
            SelsPDFs_NEW = sPDFs_NEW.Where(r => r.IsLatest &&
                r.StressFileID == (lstSystems.SelectedItem as SFILE_TBL).SFILE_NAMEID).ToList();
            // Called with null arguments to refresh the new-sPDF list against the new selection.
            chkNewsPDFs_Click(null, null);
            lstsPDFs.ItemsSource = SelsPDFs_STRESSED.OrderBy(r => r.Name_sPDF_Show);
            lblStatus.Text = "Data processing...";
            var progressIndicator = new Progress<ProgressReportModel>();
            // The handler is attached only for the stressed-sPDF processing and detached once that
            // await finishes.
            progressIndicator.ProgressChanged += ReportProgress;

            await ProcessforStressedsPDFsAsync(SelsPDFs_STRESSED, progressIndicator);
            progressIndicator.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Data processing completed.";

            List<CII_COOR_TBL> cooTBL = new List<CII_COOR_TBL>();
            // A report's rows are used in preference to sGenM's. All systems are gathered into one
            // list so that a single shift is applied to all of them together.
            foreach (SPDF r in SelsPDFs_STRESSED.Where(r => r.sGenM != null || r.sReport != null))
            {
                if (r.sReport != null)
                    cooTBL.AddRange(r.sReport.CII_COOR_TBLs);
                else
                    cooTBL.AddRange(r.sGenM.CII_COOR_TBLs);
            }
            // Runs before the plot and zoom calls below, which read the shifted coordinates.
            CII_COOR_TBL.ShiftToFaciliteteGraphic(cooTBL);
            await ReadSReportBoundaryforSelectedsPDFs_STRESSED(SelsPDFs_STRESSED, progressIndicator);
            await ReadSReportBoundaryforSelectedsPDFs_NEW(SelsPDFs_NEW, progressIndicator);
            // The transparency handler is reapplied last, after plotting has created new element
            // visuals.
            ShowPlot();
            ZoomAll();
            imgPDF.Source = null;
            pbProgress.Value = 0;
            sldTransparency_ValueChanged(null, null);
            grpsPDFs.Header = $"Stressed sPDFs ({lstsPDFs.Items.Count})";
        }

        /// <summary>
        /// Stores the slider value in ViewOptions.Transparency and applies it to each element. Each
        /// visual is then removed from both viewports and re-added to SortViewPort.
        /// </summary>
        public void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ViewOptions.Transparency = sldTransparency.Value;
            foreach (EL_PRITERO r in EL_3DMs)
            {
                r.Transparency = ViewOptions.Transparency;
                MainViewPort.Children.Remove(r.V3D);
                SortViewPort.Children.Remove(r.V3D);
                SortViewPort.Children.Add(r.V3D);
            }
            // Load visuals are re-added after the elements, which puts them later in
            // SortViewPort's children.
            if (viewOptions.IsShowLoad)
            {
                foreach (SLOADS_3D r in sLOADS_3Ds)
                {
                    MainViewPort.Children.Remove(r.T_V3D);
                    SortViewPort.Children.Remove(r.T_V3D);
                    SortViewPort.Children.Add(r.T_V3D);
                }
            }
        }

        #endregion
        #region MainViewPort
        #region Commands

        /// <summary>
        /// The show-coordinates command is always executable.
        /// </summary>
        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion
        #endregion
    }
}
