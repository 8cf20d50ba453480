/*
 * Builds and refreshes this window's 3D piping view from the stress reports of the selected sPDFs.
 * Choosing a system in lstSystems does the following in order: it filters the latest stressed and
 * new sPDFs for that stress file, awaits their processing, gathers their coordinate tables, reads
 * boundaries, then plots and zooms. View-option clicks flip flags in viewOptions and add or remove
 * the matching visuals in MainViewPort and SortViewPort. The transparency slider re-adds pipe and
 * load visuals to SortViewPort. Coordinate markers are rebuilt from scratch for restraint nodes
 * and bends, and two zoom methods fit the camera to the whole model or to the selected elements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Tools;
using Microsoft.Win32;
using PdfSharp.Pdf;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using PdfSharp.Drawing;
using System.Windows.Threading;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        #region SDisplay Show
        /// <summary>
        /// Rebuilds the coordinate markers. Old markers are removed from both viewports and the
        /// list is cleared first, so repeated calls do not stack them. New markers are added only
        /// to SortViewPort.
        /// </summary>
        public void Show_CoordinatesforSystemView()
        {
            int n = cOOR_3Ds.Count;
            for (int i = 1; i <= n; i++)
            {
                MainViewPort.Children.Remove(cOOR_3Ds[i - 1].T_V3D);
                SortViewPort.Children.Remove(cOOR_3Ds[i - 1].T_V3D);
            }
            cOOR_3Ds.Clear();
            // With no pipe elements loaded, the list stays empty after the cleanup above.
            if (EL_3DMs.Count() == 0) return;
            foreach (var sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var restNODEs = sReport.RestNodes;
                var bendNODEs = sReport.BendNodes;
                var allNODEs = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
                // Selects restraint nodes that are not bend nodes and have a coordinate row. The
                // join yields one row per matching node and coordinate pair, so a node listed
                // twice in either source gets more than one marker.
                var joins = from node in restNODEs
                            where !bendNODEs.Contains(node) && allNODEs.Contains(node)
                            join c in sReport.CII_COOR_TBLs on node equals c.COOR_NODE
                            select c;
                foreach (var e in joins)
                {
                    double OD = 0;
                    // The nominal size is turned into an OD string, and a non-numeric result
                    // leaves OD at 0. In mm units the value is divided by 25.4, so 168.3 becomes
                    // about 6.63, before being scaled by GPS.
                    var psize = e.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (psize.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.mm) OD = psize.ToDouble() / 25.4;
                        else OD = psize.ToDouble();
                    }
                    // The 9-suffixed coordinates are scaled by GPS for placement, while the
                    // unscaled COOR_X/Y/Z values are passed alongside them.
                    cOOR_3Ds.Add(new COOR_3D(NorthDir, e.COOR_NODE, e.COOR_X9 * EL_PRITERO.GPS, e.COOR_Y9 * EL_PRITERO.GPS, e.COOR_Z9 * EL_PRITERO.GPS, OD * EL_PRITERO.GPS, e.COOR_VH, false, e.COOR_X, e.COOR_Y, e.COOR_Z, 1, sReport));
                    SortViewPort.Children.Add(cOOR_3Ds[cOOR_3Ds.Count - 1].T_V3D);
                }
                // Starts at -1 for each report, so the first bend gets a marker unless its height
                // lies within the gap of -1.
                var drclsPrevY = -1d;
                // Joins bend elements that end at a known node with the coordinates of that end
                // node and with every element starting there. Ordering by EL_ID makes the height
                // comparison below follow element order.
                var el_Prevs = (from e in sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && allNODEs.Contains(r.EL_TO)) // Filter bend
                                join cto in sReport.CII_COOR_TBLs on e.EL_TO equals cto.COOR_NODE // To
                                join next in sReport.CII_EL_TBLs on e.EL_TO equals next.EL_FROM // Next
                                orderby e.EL_ID
                                select new { To = e.EL_TO, OD = e.EL_OD, X1 = e.EL_REF_VX, Y1 = e.EL_REF_VY, Z1 = e.EL_REF_VZ, X29 = cto.COOR_X9, Y29 = cto.COOR_Y9, Z29 = cto.COOR_Z9, VH = cto.COOR_VH, X2 = next.EL_REF_VX, Y2 = next.EL_REF_VY, Z2 = next.EL_REF_VZ, X = cto.COOR_X, Y = cto.COOR_Y, Z = cto.COOR_Z });
                foreach (var e in el_Prevs)
                {
                    double diameter = e.OD;
                    // The gap is 25.4 in mm units or 1 otherwise. The skipped bend still updates
                    // drclsPrevY, so a slow climb of small steps never gets another marker.
                    if (Math.Abs(e.Y29 - drclsPrevY) > (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 : 1))
                    {
                        Vector3D direction;
                        // An incoming element with a Y component above 0.5 in magnitude takes the
                        // reversed horizontal direction of the following element. Otherwise the
                        // incoming element's own horizontal direction is used. Y is zeroed in both
                        // cases.
                        if (Math.Abs(e.Y1) > 0.5)
                        {
                            direction = new Vector3D(-e.X2, 0, -e.Z2);
                        }
                        else
                        {
                            direction = new Vector3D(e.X1, 0, e.Z1);
                        }
                        cOOR_3Ds.Add(new COOR_3D(NorthDir, e.To, e.X29 * EL_PRITERO.GPS, e.Y29 * EL_PRITERO.GPS, e.Z29 * EL_PRITERO.GPS, diameter * EL_PRITERO.GPS, direction, true, e.X, e.Y, e.Z, 1, sReport));
                        SortViewPort.Children.Add(cOOR_3Ds[cOOR_3Ds.Count - 1].T_V3D);
                    }
                    drclsPrevY = e.Y29;
                }
            }
        }
        /// <summary>
        /// Handles every smart view option: the sender picks which flag to flip, and the menu item
        /// and context-menu check both mirror it. Afterwards every category is re-evaluated, so
        /// each shown category is redrawn on any click.
        /// </summary>
        private void SmartViewOption_Click(object sender, RoutedEventArgs e)
        {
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

            // chkViewSDisplay is three-state: true when all six flags are on, false when all are
            // off, and null for any mix.
            if (viewOptions.IsShowColumn && viewOptions.IsShowDim && viewOptions.IsShowDispl && viewOptions.IsShowLoad && viewOptions.IsShowNode && viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = true;
            }
            else if (!viewOptions.IsShowColumn && !viewOptions.IsShowDim && !viewOptions.IsShowDispl && !viewOptions.IsShowLoad && !viewOptions.IsShowNode && !viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = false;
            }
            else
            {
                chkViewSDisplay.IsChecked = null;
            }

            if (viewOptions.IsShowDim)
            {
                Show_Changed_Dims_forSystemView();
            }
            else
            {
                // Only dimensions not tied to columns are removed here; column dimensions stay in
                // the view.
                foreach (DIM_3D dIM_3D in dIM_3Ds.Where(r => !r.IsforColumn))
                {
                    foreach (MeshElement3D disVisual3d in dIM_3D.V3Ds)
                    {
                        MainViewPort.Children.Remove(disVisual3d);
                        SortViewPort.Children.Remove(disVisual3d);
                    }
                    foreach (TextVisual3D_JS disVisual3d in dIM_3D.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(disVisual3d);
                        SortViewPort.Children.Remove(disVisual3d);
                    }
                }
            }

            if (viewOptions.IsShowDispl)
            {
                Show_Displ_Plot_forSystemView();
            }
            else
            {
                foreach (DISPL_3D dIM_3D in dISPL_3Ds)
                {
                    foreach (MeshElement3D disVisual3d in dIM_3D.V3Ds)
                    {
                        MainViewPort.Children.Remove(disVisual3d);
                        SortViewPort.Children.Remove(disVisual3d);
                    }
                    foreach (TextVisual3D_JS disVisual3d in dIM_3D.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(disVisual3d);
                        SortViewPort.Children.Remove(disVisual3d);
                    }
                }
            }

            if (viewOptions.IsShowLoad)
            {
                Show_Loads_Plot_forSystemView();
            }
            else
            {
                foreach (SLOADS_3D sLOADS_3D in sLOADS_3Ds)
                {
                    MainViewPort.Children.Remove(sLOADS_3D.T_V3D);
                    SortViewPort.Children.Remove(sLOADS_3D.T_V3D);
                }
            }



            // Each hidden category removes its visuals from both viewports. Removing a visual that
            // is not present does nothing, so hiding an already hidden category changes nothing.
            if (viewOptions.IsShowNode)
            {
                Show_Node_Numbers_forSystemView();
            }
            else
            {
                foreach (NODE_3D visual3D in nODE_3Ds)
                {
                    MainViewPort.Children.Remove(visual3D.T_V3D);
                    SortViewPort.Children.Remove(visual3D.T_V3D);
                }
            }

            if (viewOptions.IsShowAnnotation)
            {
                Show_Rest_Notes_Plot_forSystemView();
            }
            else
            {
                foreach (RESTNOTE_3D visual3d in rESTNOTE_3Ds)
                {
                    MainViewPort.Children.Remove(visual3d.T_V3D);
                    SortViewPort.Children.Remove(visual3d.T_V3D);
                }
            }
        }
        #endregion SDisplay Show

        #region Zoom
        /// <summary>
        /// Fits the stored model extents, scaled by GPS with margin factor 1.5. It then turns the
        /// camera to look along (-1,-1,-1) with Y up and no animation. The second fit frames the
        /// extents again for that new direction.
        /// </summary>
        public void ZoomAll()
        {
            PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
            MainViewPort.SetView(
                MainViewPort.Camera.Position,
                new Vector3D(-1, -1, -1),
                new Vector3D(0, 1, 0), 0
                );
            PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
        }
        /// <summary>
        /// With nothing selected, the camera is left unchanged.
        /// </summary>
        public void ZoomSelected()
        {
            var selectedItems = EL_3DMs.Where(r => r.IsSelected);
            if (selectedItems.Count() == 0) return;
            // The box corners take the minimum and maximum over both end points of every selected
            // element.
            double X9_From = Math.Min(selectedItems.Min(r => r.PT_FROM.X), selectedItems.Min(r => r.PT_TO.X));
            double Y9_From = Math.Min(selectedItems.Min(r => r.PT_FROM.Y), selectedItems.Min(r => r.PT_TO.Y));
            double Z9_From = Math.Min(selectedItems.Min(r => r.PT_FROM.Z), selectedItems.Min(r => r.PT_TO.Z));
            double X9_To = Math.Max(selectedItems.Max(r => r.PT_FROM.X), selectedItems.Max(r => r.PT_TO.X));
            double Y9_To = Math.Max(selectedItems.Max(r => r.PT_FROM.Y), selectedItems.Max(r => r.PT_TO.Y));
            double Z9_To = Math.Max(selectedItems.Max(r => r.PT_FROM.Z), selectedItems.Max(r => r.PT_TO.Z));
            // Zoom All
            Rect3D b = new Rect3D(X9_From, Y9_From, Z9_From, X9_To - X9_From, Y9_To - Y9_From, Z9_To - Z9_From);
            // ZoomExtents sets the camera target to the box. The camera is then pulled back from
            // that target along the normalized look direction by dis, which MyFunctions.Dis gives
            // for the two corners.
            MainViewPort.ZoomExtents(b, 0.0);
            // Zoom selected
            Point3D cp = MainViewPort.CameraController.CameraTarget;
            Vector3D dr = MainViewPort.CameraController.CameraLookDirection;
            dr.Normalize();
            Point3D ep = new Point3D();
            double dis = MyFunctions.Dis(X9_From, Y9_From, Z9_From, X9_To, Y9_To, Z9_To);
            ep.X = cp.X - dr.X * dis;
            ep.Y = cp.Y - dr.Y * dis;
            ep.Z = cp.Z - dr.Z * dis;
            // The orthographic width is set from dis times 1.1, so a dis of 10 gives 11; the cast
            // expects the camera to be an OrthographicCamera.
            MainViewPort.Camera.Position = ep;
            MainViewPort.CameraController.CameraTarget = cp;
            (MainViewPort.Camera as OrthographicCamera).Width = dis * 1.1;
        }
        #endregion Zoom
        #region GetData
        /// <summary>
        /// As an async void handler, any exception after an await surfaces on the dispatcher rather
        /// than reaching a caller. The steps below run in order because plotting needs processed
        /// reports and shifted coordinates.
        /// </summary>
        private async void lstSystems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lstComparison.Visibility = Visibility.Collapsed;
            lblComparison.Visibility = Visibility.Collapsed;
            // Clearing the selection empties both lists, rebinds them, updates the count header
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
            // Keeps only the latest versions whose StressFileID matches the selected file's
            // SFILE_NAMEID.
            SelsPDFs_STRESSED = sPDFs_STRESSED.Where(r => r.IsLatest && r.StressFileID == (lstSystems.SelectedItem as SFILE_TBL).SFILE_NAMEID).ToList();
            SelsPDFs_NEW = sPDFs_NEW.Where(r => r.IsLatest && r.StressFileID == (lstSystems.SelectedItem as SFILE_TBL).SFILE_NAMEID).ToList();
            // Called with null arguments to reuse its handling of the new-sPDF list.
            chkNewsPDFs_Click(null, null);
            lstsPDFs.ItemsSource = SelsPDFs_STRESSED.OrderBy(r => r.Name_sPDF_Show);
            lblStatus.Text = "Data processing...";
            Progress<ProgressReportModel> progress = new Progress<ProgressReportModel>();
            // ReportProgress is attached only around the stressed processing. The same progress
            // object goes to the boundary reads below after the handler has been detached.
            progress.ProgressChanged += ReportProgress;
            await ProcessforStressedsPDFsAsync(SelsPDFs_STRESSED, progress);
            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Data processing completed.";
            List<CII_COOR_TBL> cII_COOR_TBLs = new List<CII_COOR_TBL>();
            // A file with a report contributes its report coordinates, otherwise its sGenM ones.
            // Files with neither are skipped.
            foreach (SPDF item in SelsPDFs_STRESSED.Where(r => r.sGenM != null || r.sReport != null))
            {
                if (item.sReport != null) cII_COOR_TBLs.AddRange(item.sReport.CII_COOR_TBLs); else cII_COOR_TBLs.AddRange(item.sGenM.CII_COOR_TBLs);
            }
            // Called once on the combined list of every selected file rather than per file.
            CII_COOR_TBL.ShiftToFaciliteteGraphic(cII_COOR_TBLs);
            await ReadSReportBoundaryforSelectedsPDFs_STRESSED(SelsPDFs_STRESSED, progress); // Column
            await ReadSReportBoundaryforSelectedsPDFs_NEW(SelsPDFs_NEW, progress);
            // Plotting and zooming wait for both boundary reads to finish.
            ShowPlot();
            ZoomAll();
            imgPDF.Source = null;
            pbProgress.Value = 0;
            // Reapplies the current slider transparency to the freshly plotted elements.
            sldTransparency_ValueChanged(null, null);
            grpsPDFs.Header = $"Stressed sPDFs ({lstsPDFs.Items.Count})";
        }
        /// <summary>
        /// Stores the slider value in ViewOptions.Transparency and pushes it to every element. Each
        /// visual is removed from both viewports and added back to SortViewPort only, so it ends up
        /// in that viewport and not in MainViewPort.
        /// </summary>
        public void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ViewOptions.Transparency = sldTransparency.Value;
            foreach (EL_PRITERO element in EL_3DMs)
            {
                element.Transparency = ViewOptions.Transparency;
                MainViewPort.Children.Remove(element.V3D);
                SortViewPort.Children.Remove(element.V3D);
                SortViewPort.Children.Add(element.V3D);
            }
            // Load visuals are re-added only while loads are shown, so hidden loads stay out of
            // the view.
            if (viewOptions.IsShowLoad)
            {
                foreach (SLOADS_3D element in sLOADS_3Ds)
                {
                    MainViewPort.Children.Remove(element.T_V3D);
                    SortViewPort.Children.Remove(element.T_V3D);
                    SortViewPort.Children.Add(element.T_V3D);
                }
            }
        }
        #endregion GetData
        #region Control Events
        /// <summary>
        /// The command is always enabled.
        /// </summary>
        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion Control Events
    }
}
