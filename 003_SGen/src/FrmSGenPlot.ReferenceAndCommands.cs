/*
 * Draws the reference piping model into the 3D viewport and connects the keyboard commands and the
 * text-size slider to the view toggles. chkShowReference_Click is the central entry point: it
 * always hides the reference first, then redraws it from the CII model, the SGenM/PDF data or the
 * 3D data, depending on the run mode. The coordinate-shift menu gathers coordinate tables and
 * applies the dialog's offsets. It then clears the cached element and support models and calls
 * chkShowReference_Click to rebuild them. While a bend-based shift is in progress, mouse moves
 * highlight the bend nearest the cursor.
 */
using RalleTro;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.Serialization;
using Visual3D = System.Windows.Media.Media3D.Visual3D;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGenPlot.xaml
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// Draws CII elements and supports, optionally adds reference nodes, and in CIIDataOnly
        /// mode fits an orthographic camera to the model and fills the reference file list.
        /// </summary>
        public void ShowPlot_SGenCII(SGenRunModes sGenRunMode)
        {
            Show_Elements_SGenCII(frmSGen.sGen_CII, sGenRunMode, false, true);
            Show_Supports_SGenCII(frmSGen.sGen_CII, sGenRunMode, false, true);

            if (chkViewNode.IsChecked == true)//参考坐标点
            {
                // Reference nodes are created only when none exist in nODE_3Ds, so later calls
                // reuse the same node visuals.
                if (nODE_3Ds.Where(r => r.IsRef == true).Count()==0)
                    Create_Node_3Ds(frmSGen.sGen_CII, true, nODE_3Ds);
                foreach (var f in nODE_3Ds.Where(r => r.IsRef == true))
                {
                    MainViewPort.Children.Add(f.T_V3D);
                }
            }
            if (sGenRunMode == SGenRunModes.CIIDataOnly)
            {
                // Bounds cover both endpoints of every element; Union drops duplicate values,
                // which leaves Min and Max unchanged. An empty EL_3DMs makes Min throw, so this
                // branch expects at least one element.
                var minX = sGen_CII.EL_3DMs.Select(r => r.PT_FROM.X)
                    .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.X)).Min();
                var minY = sGen_CII.EL_3DMs.Select(r => r.PT_FROM.Y)
                    .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.Y)).Min();
                var minZ =  sGen_CII.EL_3DMs.Select(r => r.PT_FROM.Z)
                        .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.Z)).Min() ;
                var maxX = sGen_CII.EL_3DMs.Select(r => r.PT_FROM.X)
                    .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.X)).Max();
                var maxY = sGen_CII.EL_3DMs.Select(r => r.PT_FROM.Y)
                    .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.Y)).Max();
                var maxZ = sGen_CII.EL_3DMs.Select(r => r.PT_FROM.Z)
                        .Union(sGen_CII.EL_3DMs.Select(r => r.PT_TO.Z)).Max();
                var w = new Rect3D( minX,  minY,  minZ,
                    maxX  - minX, maxY  - minY, maxZ  - minZ);
                MainViewPort.ZoomExtents(w, 0);
                var viewc = new Point3D(0.5 * (minX + maxX), 0.5 * (minY + maxY), 0.5 * (minZ + maxZ));
                // Z-up models are viewed along (1,1,-1), others along (-1,-1,-1); normalizing
                // makes d below a true distance from the centre.
                var viewd = EL_PRITERO.IsZUp ? new Vector3D(1, 1, -1) : new Vector3D(-1, -1, -1);
                viewd.Normalize();
                var viewp = new Point3D();
                // The vertical span is doubled before the bounds go to MyFunctions.Dis: Z when Z
                // is up, otherwise Y.
                var dis = EL_PRITERO.IsZUp ?MyFunctions.Dis(minX,minY,2 * minZ,maxX,maxY,2 * maxZ) : MyFunctions.Dis(minX,2 * minY,minZ,maxX,2*maxY,maxZ);
                // Camera distance has a floor of 20000 mm, written as 787.4 when the unit is not
                // mm (20000 × 0.0393700787), then scaled by GPS; e.g. mm with GPS 1 gives d ≥
                // 20000.
                var d = Math.Max(dis, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * EL_PRITERO.GPS);
                // The eye sits d back from the box centre, against the view direction, so the look
                // vector viewd*d lands on the centre.
                viewp.X = viewc.X - viewd.X * d;
                viewp.Y = viewc.Y - viewd.Y * d;
                viewp.Z = viewc.Z - viewd.Z * d;
                MainViewPort.Orthographic = true;
                (MainViewPort.Camera as OrthographicCamera).Width = d*1.1;
                // Up vector matches the model's vertical axis; the last argument is the animation
                // time in milliseconds.
                MainViewPort.SetView(viewp, new Vector3D(viewd.X* d,viewd.Y* d,viewd.Z* d), EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0),500);
                
                frmSGen.lstFILE.ItemsSource = sGen_CII.REF_FILES_TBLs.OrderBy(r => r.FILE_NAME);
                frmSGen.AdjustColumnWidthforlistFILE();
            }


        }

        /// <summary>
        /// Draws elements and supports from the reference PDFs together with sGenM.
        /// </summary>
        public void ShowPlot_SGenM()
        {
            Show_Elements_SGenM(frmSGen.sPDFs_Ref, frmSGen.sGenM, false, true);
            Show_Supports_SGenM(frmSGen.sPDFs_Ref, frmSGen.sGenM, false, true);
        }

        public void chkShowReference_Click(object sender, RoutedEventArgs e)
        {
            // A disabled checkbox ignores both mouse clicks and command invocations.
            if (!chkShowReference.IsEnabled) return;
            // A command sender (Ctrl+R, R) flips the checkbox first, as a click on it does.
            if (sender != null && sender.GetType() == typeof(RoutedUICommand))
            {
                chkShowReference.IsChecked = !chkShowReference.IsChecked.Value;
            }
            // Hiding always runs first, so unchecking only removes the reference and checking
            // redraws it from scratch.
            Hide_Refernece();
            if (chkShowReference.IsChecked == true)
            {
                if (frmSGen.SGenRunMode == SGenRunModes.SGENCII)
                {
                    // The CII model takes priority over sGenM. Run modes other than SGENCII and
                    // SGEN3D draw nothing after hiding.
                    if (sGen_CII != null)//如果输入读取了原始文件,则显示该CII
                    {
                        ShowPlot_SGenCII(frmSGen.SGenRunMode);
                    }
                    else if (frmSGen.sGenM != null)
                    {
                        ShowPlot_SGenM();
                    }
                }
                else if (frmSGen.SGenRunMode == SGenRunModes.SGEN3D)
                {
                    ShowPlot_SGen3D(frmSGen.SGenRunMode);
                }
            }
        }

        /// <summary>
        /// Opens the coordinate-shift dialog on the relevant coordinate tables, applies the
        /// accepted offsets in place, then rebuilds the reference plot.
        /// </summary>
        private void cmforMainViewPort_CoordinatesShift_Click(object sender, RoutedEventArgs e)
        {
            var cII_COOR_TBLs = new List<CII_COOR_TBL>();
            if (frmSGen.SGenRunMode == SGenRunModes.SGENCII)
            {
                // C2 report (OUT) and CII sources, and FBA built from a C2 report, carry coordinates in
                // sGen_CII. Other sources take them from every reference PDF report.
                if (sGen_3D.ReferenceFileType == FileTypes.OUT || sGen_3D.ReferenceFileType == FileTypes.CII || (sGen_3D.ReferenceFileType == FileTypes.FBA && sGen_CII!=null && sGen_CII.SourceFileType==FileTypes.OUT))
                {
                    cII_COOR_TBLs.AddRange(sGen_CII.CII_COOR_TBLs);
                }
                else
                {
                    foreach (var sPDF in frmSGen.sPDFs_Ref)
                    {
                        cII_COOR_TBLs.AddRange(sPDF.sReport.CII_COOR_TBLs);
                    }
                }
            }
            else
            {
                // Outside SGENCII mode, coordinates always come from sGen_CII.
                cII_COOR_TBLs.AddRange(sGen_CII.CII_COOR_TBLs);
            }

            FrmCoordShift_SGen frmCoordShift_SGen = new FrmCoordShift_SGen(cII_COOR_TBLs, frmSGen.NorthDir);
            frmCoordShift_SGen.ShowDialog();
            if (frmCoordShift_SGen.IsDataChanged)
            {
                if(sGen_3D.ReferenceFileType == FileTypes.OUT || sGen_3D.ReferenceFileType == FileTypes.CII)
                {
                    foreach (var c in sGen_CII.CII_COOR_TBLs)
                    {
                        // The axis mapping depends on NorthDir. With "-X", north runs along -X and
                        // east along -Z, so D_NORTH = 100 turns COOR_X 500 into 400. Otherwise
                        // north is -Z and east +X. Elevation is always Y.
                        if (frmSGen.NorthDir == "-X")
                        {
                            c.COOR_X -= frmCoordShift_SGen.D_NORTH;
                            c.COOR_Z -= frmCoordShift_SGen.D_EAST;
                            c.COOR_Y += frmCoordShift_SGen.D_EL;
                        }
                        else
                        {
                            c.COOR_Z -= frmCoordShift_SGen.D_NORTH;
                            c.COOR_X += frmCoordShift_SGen.D_EAST;
                            c.COOR_Y += frmCoordShift_SGen.D_EL;
                        }
                    }
                }
                else//参考PDF
                {
                    foreach (var s in frmSGen.sPDFs_Ref)
                    {
                        foreach (var c in s.sReport.CII_COOR_TBLs)
                        {
                            if (frmSGen.NorthDir == "-X")
                            {
                                c.COOR_X -= frmCoordShift_SGen.D_NORTH;
                                c.COOR_Z -= frmCoordShift_SGen.D_EAST;
                                c.COOR_Y += frmCoordShift_SGen.D_EL;
                            }
                            else
                            {
                                c.COOR_Z -= frmCoordShift_SGen.D_NORTH;
                                c.COOR_X += frmCoordShift_SGen.D_EAST;
                                c.COOR_Y += frmCoordShift_SGen.D_EL;
                            }
                        }
                    }
                }
                // Element and support visuals must leave the viewport before their lists are
                // cleared; otherwise the old geometry would stay on screen with nothing
                // referencing it.
                foreach (var e3 in sGen_CII.EL_3DMs)
                {
                    MainViewPort.Children.Remove(e3.V3D);
                }
                foreach (var s in sGen_CII.SUPP_3DMs)
                {
                    foreach (var v3 in s.V3Ds)
                    {
                        MainViewPort.Children.Remove(v3);
                    }
                }
                sGen_CII.EL_3DMs.Clear();
                sGen_CII.SUPP_3DMs.Clear();
                // A null sender redraws using the current checkbox state without flipping it; if
                // the reference is unchecked, nothing is drawn.
                chkShowReference_Click(null, null);
            }
            frmCoordShift_SGen = null;
        }




        /// <summary>
        /// When a bend shift is active, highlights in red the bend end point nearest the mouse ray:
        /// first from the CII elements, then, once the first bend is fixed, from the 3D elements.
        /// </summary>
        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (shiftCoordsbyBends != null)
            {
                var p = Mouse.GetPosition(MainViewPort);
                // No ray can be built for some cursor positions, so the handler exits when ray is
                // null.
                var ray = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, p);
                if (ray == null) return;
                if (shiftCoordsbyBends.EL_3D1 == null)
                {
                    // Only elements with EL_BENDAUX > 0 are candidates. Their distance from PT_TO
                    // to the ray is divided by GPS so it compares with the outside diameter: with
                    // OD 100 and GPS 1, a point must lie within 150.
                    var p3s = sGen_CII.EL_3DMs.Where(r => r.EL_TBL.EL_BENDAUX > 0).Select(r => new { EL_PRITERO = r, PT_TO = r.PT_TO, V3D = r.V3D, EL_TO = r.EL_TO, EL_OD = r.EL_TBL.EL_OD, DIS = ray.GetNearest(r.PT_TO).DistanceTo(r.PT_TO) / EL_PRITERO.GPS });
                    var p3 = p3s.Where(r => r.DIS < 1.5 * r.EL_OD).OrderBy(r => r.DIS).FirstOrDefault();
                    if (p3 != null)
                    {
                        p3.V3D.Fill = Brushes.Red;
                        shiftCoordsbyBends.EL_3D1_Red = p3.EL_PRITERO;
                    }
                    // Every other red element goes back to its DColor, so at most one candidate
                    // stays highlighted.
                    foreach (var v in sGen_CII.EL_3DMs.Where(r => r.V3D.Fill == Brushes.Red))
                    {
                        if (p3 == null || v.V3D != p3.V3D)
                        {
                            v.V3D.Fill = v.DColor;
                        }
                    }
                }
                else
                {
                    // The second pick comes from sGen_3D and is stored as EL_3D2_Red; once both
                    // bends are set, mouse moves change nothing.
                    if (shiftCoordsbyBends.EL_3D1 != null && shiftCoordsbyBends.EL_3D2 == null)
                    {
                        var p3s = sGen_3D.EL_3Ds.Where(r => r.EL_TBL.EL_BENDAUX > 0).Select(r => new { eL_3D = r, PT_TO = r.PT_TO, V3D = r.V3D, EL_TO = r.EL_TO, EL_OD = r.EL_TBL.EL_OD, DIS = ray.GetNearest(r.PT_TO).DistanceTo(r.PT_TO) / EL_PRITERO.GPS });
                        var p3 = p3s.Where(r => r.DIS < 1.5 * r.EL_OD).OrderBy(r => r.DIS).FirstOrDefault();
                        if (p3 != null)
                        {
                            p3.V3D.Fill = Brushes.Red;
                            shiftCoordsbyBends.EL_3D2_Red = p3.eL_3D;
                        }
                        foreach (var v in sGen_3D.EL_3Ds.Where(r => r.V3D.Fill == Brushes.Red))
                        {
                            if (p3 == null || v.V3D != p3.V3D)
                            {
                                v.V3D.Fill = v.DColor;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A non-null shiftCoordsbyBends is what turns on the bend highlighting in
        /// MainViewPort_MouseMove.
        /// </summary>
        private void cmforMainViewPort_BendsShift_Click(object sender, RoutedEventArgs e)
        {
            shiftCoordsbyBends = new ShiftCoordsbyBends();
            shiftCoordsbyBends.ShowMessage(1);
        }


        #region Command 命令交互设计

        /// <summary>
        /// The command is available exactly when the checkbox is enabled.
        /// </summary>
        private void ShowReferenceCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (chkShowReference.IsEnabled) e.CanExecute = true;
            else e.CanExecute = false;
        }
        private void ShowReferenceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (chkShowReference.IsEnabled)
            {
                // Passing the command as sender makes chkShowReference_Click flip the checkbox,
                // but only if the object's runtime type is exactly RoutedUICommand.
                chkShowReference_Click(MyCommands.ShowReference, e);
            }
        }
        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-null sender marks this call as coming from a command rather than from a
            // checkbox click.
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }
        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ChkViewNode_Click(MyCommands.ShowNodes, e);
        }
        private void ShowSupportTagsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowSupportTagsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            chkViewSupportTag_Click(MyCommands.ShowNodes, e);
        }
        private void IncreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void IncreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A step that would pass Maximum is dropped rather than clamped: with Maximum 3, a
            // value of 2.95 stays unchanged.
            var x = sldText.Value + 0.1;
            if (x <= sldText.Maximum) sldText.Value = x;

        }
        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var x = sldText.Value - 0.1;
            // Likewise, a step below Minimum is dropped, so the value may stop just above the
            // limit.
            if (x >= sldText.Minimum) sldText.Value = x;
        }
        #endregion
        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The handler returns until frmSGen is set, since the redraws below read from it.
            if (frmSGen == null) return;
            // The text scale is linear up to 1 and rises five times faster above it: a slider
            // value of 1.2 gives TxtGPS 2.0.
            if (sldText.Value <= 1)
                RalleTro.Extensions.ViewOptions.TxtGPS = sldText.Value;
            else
            {
                RalleTro.Extensions.ViewOptions.TxtGPS = 1 + (sldText.Value - 1) * 5;
            }
            Show_Dim(false);
            // Both support sets are redrawn with the new text scale. The current mode's supports
            // are drawn last.
            if (frmSGen.SGenRunMode == SGenRunModes.SGEN3D)
            {
                Show_Supports_SGenCII(frmSGen.sGen_CII, frmSGen.SGenRunMode, true, true);
                Show_Supports_SGen3D(frmSGen.SGenRunMode, true, true);
            }
            else
            {
                Show_Supports_SGen3D(frmSGen.SGenRunMode, true, true);
                Show_Supports_SGenCII(frmSGen.sGen_CII, frmSGen.SGenRunMode, true, true);
            }

            // Null senders refresh coordinates, nodes and support tags at the new size without
            // flipping their checkboxes.
            ChkViewCoord_Click(null, null);
            ChkViewNode_Click(null, null);
            chkViewSupportTag_Click(null, null);
        }
    }

}
