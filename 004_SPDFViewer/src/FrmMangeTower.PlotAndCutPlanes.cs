/*
 * Rebuilds and interacts with a 3D piping view inside a tower. ShowPlot clears the viewports and
 * the shared element and support lists, then fills them from each selected file and from the tower
 * report, and puts them in a cutting-plane group inside MainViewPort. The mouse handler hit-tests
 * against those same lists, so clicks only find models built by the latest ShowPlot. Clicks toggle
 * selection under Shift and Ctrl rules, then refresh the info panels. A click on empty space may
 * instead pick a text label for relocation. Reset swaps the file list and replays the window's
 * content-rendered setup, and the key handler maps keys to camera views and display toggles.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// Builds every model before anything is attached to the viewport. Attaching happens only
        /// when a tower definition exists, because the cutting planes and the zoom box both come
        /// from it.
        /// </summary>
        public void ShowPlot()
        {
            lblStatus.Text = "Plotting...";

            // The old scene and lists are cleared before the empty-selection check, so with no
            // selected files the method returns with an empty view.
            SortViewPort.Children.Clear();
            PlotTools.ViewPortReset(MainViewPort);
            EL_3DMs.Clear();
            SUPP_3DMs.Clear();

            if (SelsPDFs == null || SelsPDFs.Count == 0) return;

            double conv = EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 25.4 : 1;
            int cntr = 0;
            int filesCount = SelsPDFs.Count();

            var reportProgress = new ProgressReportModel();
            foreach (SPDF O_SPDF in SelsPDFs)
            {
                cntr += 1;

                // A file with a report adds both elements and supports. A file with only an ISO
                // source adds elements from its generated model and no supports. A file with
                // neither adds nothing.
                if (O_SPDF.sReport != null)
                {
                    // The meshes are built into the file's own report lists and then appended to
                    // the shared lists that the click handler searches.
                    PlotTools.Create_Elements3D_sReport(null, O_SPDF, O_SPDF.IsLatest, false);
                    EL_3DMs.AddRange(O_SPDF.sReport.EL_3DMs);

                    PlotTools.Create_Supports3D_sReport(null, O_SPDF, O_SPDF.IsLatest, false, null, null, null, 1);
                    SUPP_3DMs.AddRange(O_SPDF.sReport.SUPP_3DMs);
                }
                else if (O_SPDF.IsWithISOSource)
                {
                    RalleTro.PlotTools.Create_Elements3D_sGenM(O_SPDF, O_SPDF.IsLatest, O_SPDF.IsStressed, 2);
                    EL_3DMs.AddRange(O_SPDF.sGenM.EL_3DMs);
                }
            }

            // Tower elements get a gray brush with transparency 80, assigned to both DColor and
            // the mesh Fill.
            if (sReport_Tower != null)
            {
                PlotTools.Create_Elements3D_sReport(sReport_Tower, null, true, false);
                foreach (EL_PRITERO eL_3D in sReport_Tower.EL_3DMs)
                {
                    eL_3D.DColor = System.Windows.Media.Brushes.Gray.ApplyTranspancy(80);
                    eL_3D.V3D.Fill = eL_3D.DColor;
                }
                EL_3DMs.AddRange(sReport_Tower.EL_3DMs);

                PlotTools.Create_Supports3D_sReport(sReport_Tower, false, false);
                SUPP_3DMs.AddRange(sReport_Tower.SUPP_3DMs);
            }

            // In WPF a 3D visual can have only one parent, so SortViewPort is detached from the
            // previous cutting group before it is added to a new one.
            if (cutGroup != null) cutGroup.Children.Remove(SortViewPort);
            // Without a tower definition the lists stay filled but nothing is placed in the
            // viewport.
            if (towerDefineTable == null) return;

            // Every element and support mesh goes into SortViewPort, which sits inside the cut
            // group, so the cutting planes from the tower table clip all of them alike.
            cutGroup = GetCuttingPlaneGroup(towerDefineTable);
            cutGroup.Children.Add(SortViewPort);

            foreach (EL_PRITERO eL_3D in EL_3DMs)
            {
                // The current view transparency is set on each element before its mesh is added.
                eL_3D.Transparency = ViewOptions.Transparency;
                SortViewPort.Children.Add(eL_3D.V3D);
            }

            foreach (SUPP_PRITERO sUPP_3D in SUPP_3DMs)
            {
                // One support can own several meshes, and each is added separately.
                foreach (RalleTro.Tools.MeshSupport3D V3D in sUPP_3D.V3Ds)
                {
                    SortViewPort.Children.Add(V3D);
                }
            }

            // The cut group is added to the main viewport only after it holds every mesh.
            MainViewPort.Children.Add(cutGroup);

            pbProgress.Value = 0;
            lblStatus.Text = "Plotting completed.";
            // The camera returns to its default position, looking along (-1,-1,-1) with Y up.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0));

            // The zoom box is the tower table's two corners, each coordinate scaled by
            // EL_PRITERO.GPS. For example, X9_1 = 3 with GPS 10 gives an X minimum of 30.
            if (SelsPDFs.Count > 0)
            {
                PlotTools.ZoomAll_sReports(
                towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS,
                towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS,
                zoomFactor: 1.0, mainViewPort: MainViewPort);
            }
            else
            {
                // The fallback box is a fixed cube from -1000 to 1000 on every axis.
                PlotTools.ZoomAll_sReports(-1000, -1000, -1000, 1000, 1000, 1000, zoomFactor: 1.0, mainViewPort: MainViewPort);
            }
        }

        private void chkCutPlanes_Click(object sender, RoutedEventArgs e)
        {
        }

        private void sldLowerLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void sldUpperLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// The camera keys need a tower definition. WPF reports F10 through SystemKey rather than
        /// Key, which is why that branch tests SystemKey. F10 restores the default camera and zooms
        /// with factor 1.5. X, Y and Z keep the camera position and change only the look direction.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (towerDefineTable != null && e.SystemKey == Key.F10)
            {
                MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0));
                PlotTools.ZoomAll_sReports(
                towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS,
                towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS,
                zoomFactor: 1.5, mainViewPort: MainViewPort);

                var res = from r in SelsPDFs
                          select new
                          {
                              File = r.Path_sPDF,

                              XMin = r.VBox.X1,
                              YMin = r.VBox.Y1,
                              ZMin = r.VBox.Z1,
                              XMax = r.VBox.X2,
                              YMax = r.VBox.Y2,
                              ZMax = r.VBox.Z2,
                          };
            }
            else if (towerDefineTable != null && e.Key == Key.X)
            {
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0));
                PlotTools.ZoomAll_sReports(
                towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS,
                towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS,
                zoomFactor: 1.0, mainViewPort: MainViewPort);
            }
            else if (towerDefineTable != null && e.Key == Key.Y)
            {
                // The look direction keeps a tiny X part so it is not exactly opposite the up
                // vector (0,1,0); a look direction parallel to the up vector leaves the camera
                // orientation undefined.
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0.001, -1, 0), new Vector3D(0, 1, 0));
                PlotTools.ZoomAll_sReports(
                towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS,
                towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS,
                zoomFactor: 1.0, mainViewPort: MainViewPort);
            }
            else if (towerDefineTable != null && e.Key == Key.Z)
            {
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0));
                PlotTools.ZoomAll_sReports(
                towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS,
                towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS,
                zoomFactor: 1.0, mainViewPort: MainViewPort);
            }

            // This second chain is checked independently of the camera keys and needs no tower
            // definition. Passing a MyCommands value as the sender selects which display option
            // the shared handler toggles.
            if (e.Key == Key.F)
            {
                FindElementCommand_Executed(null, null);
            }
            else if (e.Key == Key.C)
            {
                ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
            }
            else if (e.Key == Key.N)
            {
                SmartViewOption_Click(MyCommands.ShowNodes, e);
            }
            else if (e.Key == Key.L)
            {
                SmartViewOption_Click(MyCommands.ShowLoads, e);
            }
            else if (e.Key == Key.D)
            {
                SmartViewOption_Click(MyCommands.ShowDisplacements, e);
            }
            else if (e.Key == Key.S)
            {
                SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
            }
            else if (e.Key == Key.I)
            {
                SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
            }
            else if (e.Key == Key.Add)
            {
                // Key.Add and Key.Subtract are the numeric keypad plus and minus keys.
                IncreaseTextSizeCommand_Executed(null, null);
            }
            else if (e.Key == Key.Subtract)
            {
                DecreaseTextSizeCommand_Executed(null, null);
            }
        }

        /// <summary>
        /// Clears the current selection (the null-conditional call tolerates a null SelsPDFs),
        /// installs the new file list, resets the viewport, and replays the window's
        /// content-rendered handler with null arguments to rebuild the view state.
        /// </summary>
        public void Reset(List<SPDF> _sPDFs)
        {
            SelsPDFs?.Clear();
            this.sPDFs = _sPDFs;

            PlotTools.ViewPortReset(MainViewPort);

            Window_ContentRendered(null, null);
        }

        /// <summary>
        /// Resolves the clicked mesh first against elements and only then against supports. It
        /// applies the selection rules, refreshes the panels, and on a miss tries to pick a text
        /// label.
        /// </summary>
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(MainViewPort);
            MeshElement3D hit = GetHitResult(point);

            bool IsSelected = false;
            EL_PRITERO eL_3D = null;
            SUPP_PRITERO sUPP_3D = null;

            int E_ID = 0, W_ID = 0;
            string LINE_NO = "";
            SPDF sPDF = null;

            if (hit != null)
            {
                foreach (EL_PRITERO eL_3DT in EL_3DMs)
                {
                    if (eL_3DT.V3D == hit)
                    {
                        eL_3D = eL_3DT;
                        E_ID = eL_3D.SEGM_ID;
                        if (eL_3D.sPDF != null) sPDF = (SPDF)eL_3D.sPDF;
                        LINE_NO = eL_3D.LINE_NO;
                        // A SolidColorBrush prints as #AARRGGBB, so comparing the last six
                        // characters compares the RGB values and ignores alpha. An element in the
                        // selection colour therefore counts as selected at any transparency.
                        if (eL_3DT.V3D.Fill.ToString().Right(6) == eL_3D.SColor.ToString().Right(6))
                        {
                            IsSelected = true;
                        }
                        break;
                    }
                }

                if (eL_3D == null)
                {
                    foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs)
                    {
                        foreach (RalleTro.Tools.MeshSupport3D hitT in sUPP_3DT.V3Ds)
                        {
                            if (hitT == hit)
                            {
                                sUPP_3D = sUPP_3DT;
                                E_ID = sUPP_3DT.SEGM_ID;
                                if (sUPP_3DT.sPDF != null) sPDF = (SPDF)sUPP_3DT.sPDF;
                                LINE_NO = sUPP_3DT.LINE_NO;
                                // Supports compare brush instances directly against the shared
                                // SColor brush rather than comparing colour values.
                                if (hitT.Fill == SUPP_PRITERO.SColor)
                                {
                                    IsSelected = true;
                                }
                                break;
                            }
                        }
                    }
                }

                // Only elements with a table and a positive EL_ID take part in selection. Any
                // other hit element leaves the selection unchanged, but the panels below still
                // refresh.
                if (eL_3D != null && eL_3D.EL_TBL != null && eL_3D.EL_ID > 0)
                {
                    if (IsSelected)
                    {
                        // Clicking a selected element deselects it when it is the only one
                        // selected. If several are selected, Shift removes just this one, and a
                        // plain click leaves it as the only selection.
                        if (EL_3DMs.Where(r => r.IsSelected == true).Count() == 1)
                        {
                            eL_3D.IsSelected = false;
                        }
                        else
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                eL_3D.IsSelected = false;
                            }
                            else
                            {
                                foreach (EL_PRITERO eL_3DT in EL_3DMs.Where(r => r.IsSelected == true))
                                {
                                    eL_3DT.IsSelected = false;
                                    // Each deselected element's fill is re-tinted with the current
                                    // view transparency.
                                    eL_3DT.V3D.Fill = (eL_3DT.V3D.Fill as System.Windows.Media.SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                                }
                                eL_3D.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        // Ctrl clears the current selection and selects every element sharing this
                        // segment (SEGM_ID) of the same file (FILE_ID).
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            foreach (EL_PRITERO eL_3DT in EL_3DMs.Where(r => r.IsSelected == true))
                            {
                                eL_3DT.IsSelected = false;
                            }

                            foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true))
                            {
                                sUPP_3DT.IsSelected = false;
                            }

                            foreach (EL_PRITERO eL_3DT in EL_3DMs.Where(r => r.SEGM_ID == eL_3D.SEGM_ID && r.FILE_ID == eL_3D.FILE_ID))
                            {
                                eL_3DT.IsSelected = true;
                            }

                            var qEL_3Ds = EL_3DMs.Where(r => r.IsSelected == true);

                            // Supports join a Ctrl selection only when every selected element has
                            // FILE_ID -1. In that case, supports with the clicked element's
                            // SEGM_ID are selected too.
                            if ((qEL_3Ds.Select(r => r.FILE_ID).Distinct().Count() == 1) && qEL_3Ds.First().FILE_ID == -1)
                            {
                                foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.SEGM_ID == eL_3D.SEGM_ID))
                                {
                                    sUPP_3DT.IsSelected = true;
                                }
                            }

                            // The file list is cleared first and then set to the file whose
                            // FILE_ID equals the element's EL_REF_FID, so with no match no file
                            // stays selected.
                            if (lstsPDFs.Items.Count > 0)
                            {
                                lstsPDFs.SelectedItem = null;
                                foreach (SPDF sPDFT in lstsPDFs.Items)
                                {
                                    if (sPDFT.FILE_ID == eL_3D.EL_TBL.EL_REF_FID)
                                    {
                                        lstsPDFs.SelectedItem = sPDFT;
                                        lstsPDFs.ScrollIntoView(sPDFT);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                        {
                            foreach (EL_PRITERO eL_3DT in EL_3DMs.Where(r => r.IsSelected == true))
                            {
                                eL_3DT.IsSelected = false;
                                eL_3DT.V3D.Fill = (eL_3DT.V3D.Fill as System.Windows.Media.SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                            }

                            foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true))
                            {
                                sUPP_3DT.IsSelected = false;
                                foreach (RalleTro.Tools.MeshSupport3D hitT in sUPP_3DT.V3Ds)
                                {
                                    hitT.Fill = (hitT.Fill as System.Windows.Media.SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                                }
                            }
                        }

                        eL_3D.IsSelected = true;
                    }

                    // The clicked element's fill is re-tinted after its selection state changes,
                    // whichever branch ran.
                    eL_3D.V3D.Fill = (eL_3D.V3D.Fill as System.Windows.Media.SolidColorBrush).ApplyTranspancy(ViewOptions.Transparency);
                }
                else if (sUPP_3D != null)
                {
                    if (IsSelected)
                    {
                        // Counts distinct segments among supports with a nonzero SEGM_ID. When only
                        // one segment exists, a click on a selected support clears all selected
                        // supports.
                        if (SUPP_3DMs.Where(o => o.SEGM_ID != 0).Select(r => r.SEGM_ID).Distinct().Count() == 1)
                        {
                            foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true).ToList())
                            {
                                sUPP_3DT.IsSelected = false;
                            }
                        }
                        else
                        {
                            // In both branches every selected support is cleared, so clicking a
                            // selected support leaves no support selected.
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true).ToList())
                                {
                                    sUPP_3DT.IsSelected = false;
                                }
                            }
                            else
                            {
                                foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true))
                                {
                                    sUPP_3DT.IsSelected = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without Shift, all selected elements and supports are cleared before the
                        // clicked support is selected; with Shift it is added to them.
                        if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                        {
                            foreach (EL_PRITERO eL_3DT in EL_3DMs.Where(r => r.IsSelected == true))
                            {
                                eL_3DT.IsSelected = false;
                            }

                            foreach (SUPP_PRITERO sUPP_3DT in SUPP_3DMs.Where(r => r.IsSelected == true))
                            {
                                sUPP_3DT.IsSelected = false;
                            }
                        }
                        sUPP_3D.IsSelected = true;
                    }
                }
                // The info, support, load, displacement and dimension panels refresh after every
                // mesh hit, including hits that change no selection.
                Show_ISO_Info();
                Show_Support_Info();
                Show_Loads_Data();
                Show_Displacements_Data();
                Show_Dim();
            }
            else
            {
                // With no mesh hit, eL_3D and sUPP_3D are still null, so label picking always runs
                // here.
                bool spdfSel = false;
                TEXT_RELO_TBL.SelectedText = null;
                if (eL_3D == null && sUPP_3D == null)
                {
                    TextVisual3D_JS tV3D = null;
                    var point2 = e.GetPosition(MainViewPort);
                    // Hit-tests the click point against the node, load, coordinate, note,
                    // element-note, dimension and displacement label sets and returns the nearest
                    // label, or null.
                    TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, point2, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, dIM_3Ds, null, dISPL_3Ds, out tV3D);
                    if (tV3D != null)
                    {
                        // A label is selectable only when one of the selected files owns its
                        // stress file (StressFileID, the report's JOBNAME). That file's report becomes the target for relocating the text.
                        SPDF sPDF_TEXT_RELO = SelsPDFs.Where(r => r.sReport != null && r.sReport.JOBNAME == tV3D.StressFileID).FirstOrDefault();
                        if (sPDF_TEXT_RELO != null)
                        {
                            sReport_TEXT_RELO = sPDF_TEXT_RELO.sReport;
                            spdfSel = true;
                            TEXT_RELO_TBL.SelectedText = tV3D;
                            TEXT_RELO_TBL.SelectedText.IsSelected = true;
                        }
                    }
                }

                if (!spdfSel)
                {
                    // When no label was taken, cmfrozenbyTime is set one second ahead of now.
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }
    }
}
