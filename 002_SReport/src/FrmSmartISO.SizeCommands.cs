/*
 * Fits the camera to the model, rebuilds 3D content whose size depends on view scales, and applies
 * the size and transparency sliders of the ISO window. The text and support sliders set a scale in
 * ViewOptions and call Show_Sizables, which rebuilds supports and labels for wsPDF. They then
 * remove and re-add the element, support, load, dimension and CAD visuals so those sit at the end
 * of SortViewPort's children. The keyboard commands only step the sliders, so they reach the same
 * ValueChanged handlers as a drag. The transparency slider re-applies ViewOptions.Transparency
 * without a rebuild, and a left click can select a label into TEXT_RELO_TBL.SelectedText.
 */
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Windows.Media.TextFormatting;
using System.Data;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Matrix3D = System.Windows.Media.Media3D.Matrix3D;
using MeshGeometry3D = System.Windows.Media.Media3D.MeshGeometry3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        /// <summary>
        /// Places the camera so that the combined coordinate extent of sGenM and sReport, scaled by
        /// EL_PRITERO.GPS and by zoomFactor about its centre, is in view; a zoomFactor above 1
        /// leaves a margin around the model.
        /// </summary>
        public void ZoomAll(double zoomFactor)
        {
            if (wsPDF.sGenM == null && wsPDF.sReport == null) return;

            // Sentinels: min starts at 1e12 and max at -1e12, so the first real coordinate
            // replaces them. If neither table adds data, the centre becomes 0 and max stays below
            // min for a positive zoomFactor, so the extent check further down skips the camera
            // move.
            double minX = Math.Pow(10,12), minY = Math.Pow(10, 12), minZ = Math.Pow(10,12);
            double maxX = -Math.Pow(10, 12), maxY = -Math.Pow(10, 12), maxZ = -Math.Pow(10, 12); ;
            // The sGenM coordinates seed the box only for a single, non-multiple ISO source that
            // has rows; otherwise the sentinels stand and only sReport can set the box.
            if (wsPDF.IsWithISOSource && wsPDF.sGenM.CII_COOR_TBLs.Count() > 0 && !wsPDF.IsISOSourceforMultiple)
            {
                minX = wsPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
                minY = wsPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
                minZ = wsPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
                maxX = wsPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
                maxY = wsPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
                maxZ = wsPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
            }
            // sReport widens the box axis by axis, comparing its min and max against what sGenM or
            // the sentinels left.
            if (wsPDF.sReport != null && wsPDF.sReport.CII_COOR_TBLs.Count > 0)
            {
                var d1 = wsPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
                if (d1 < minX) minX = d1;
                var d2 = wsPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
                if (d2 > maxX) maxX = d2;

                d1 = wsPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
                if (d1 < minY) minY = d1;
                d2 = wsPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
                if (d2 > maxY) maxY = d2;

                d1 = wsPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
                if (d1 < minZ) minZ = d1;
                d2 = wsPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
                if (d2 > maxZ) maxZ = d2;
            }
            // Scales each bound about the box centre. Example: minX 0, maxX 100, zoomFactor 1.2
            // gives centre 50, minX 50 - 60 = -10 and maxX 50 + 60 = 110.
            var centx = .5 * (minX + maxX); var centy = .5 * (minY + maxY); var centz = .5 * (minZ + maxZ);
            minX = centx + (minX - centx) * zoomFactor;
            minY = centy + (minY - centy) * zoomFactor;
            minZ = centz + (minZ - centz) * zoomFactor;
            maxX = centx + (maxX - centx) * zoomFactor;
            maxY = centy + (maxY - centy) * zoomFactor;
            maxZ = centz + (maxZ - centz) * zoomFactor;

            // A negative span means no data reached the box, so the camera is left as it is.
            if (maxX - minX >= 0 && maxY - minY >= 0 && maxZ - minZ >= 0)
            {

                Point3D targetPos1 = new Point3D(centx, centy, centz);

                // The current look direction is kept; only the distance and the target point
                // change, so the zoom does not rotate the view.
                var direction = MainViewPort.CameraController.CameraLookDirection;
                direction.Normalize();
                var position = new Point3D();

                // The Y values of both corners are doubled before MyFunctions.Dis is called, so
                // lookLength is the value returned for those adjusted corners.
                var lookLength = MyFunctions.Dis(minX, 2 * minY, minZ, maxX, 2 * maxY, maxZ);
                // Lower bound on the camera distance: 20000 when EL_PRITERO.UNIT_L is mm, 20000 /
                // 25.4 (about 787.4) otherwise, each times GPS. A small model therefore does not
                // pull the camera close to the target.
                var lookLength1 = Math.Max(lookLength, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 25.4) * EL_PRITERO.GPS);
                // The camera sits lookLength1 back from the centre, against the normalized look
                // direction.
                position.X = targetPos1.X - direction.X * (lookLength1);
                position.Y = targetPos1.Y - direction.Y * (lookLength1);
                position.Z = targetPos1.Z - direction.Z * (lookLength1);

                ((MainViewPort.Camera as OrthographicCamera)).Width = lookLength * 1.1;

                // The look vector has length lookLength1, so it reaches from the new position to
                // the box centre. Y is the up vector, and the 500 is the animation time that
                // HelixViewport3D.SetView takes for the move.
                MainViewPort.SetView(position, new Vector3D(direction.X * (lookLength1), direction.Y * (lookLength1), direction.Z * (lookLength1)), new Vector3D(0, 1, 0), 500);
            }

        }


        /// <summary>
        /// Rebuilds the support visuals of sReport and sGenM, then refreshes the tables and the
        /// annotation layers. The rebuild uses the current ViewOptions scales and heightforText,
        /// which is why both size sliders call it after they change a scale.
        /// </summary>
        private void Show_Sizables(SPDF sPDF, SReport _masterSReport)
        {

            // With no sPDF there is nothing to rebuild, and the viewports are left untouched.
            if (sPDF == null) return;


            if (sPDF.sReport != null)
            {
                // Old support visuals are detached from both viewports before PlotTools builds new
                // ones, so the visuals from the last rebuild are taken off screen first.
                foreach (var item in sPDF.sReport.SUPP_3DMs)
                {
                    foreach (var item1 in item.V3Ds)
                    {
                        SortViewPort.Children.Remove(item1);   MainViewPort.Children.Remove(item1);
                      
                    }
                }

                var IsWS = !sPDF.IsSystemsPDF;
                // The jacket piping flag is copied from the master report before the supports are
                // built, since Create_Supports3D_sReport runs right after it.
                sPDF.sReport.SetJacketPiping(_masterSReport.IsJacketPiping);
                PlotTools.Create_Supports3D_sReport(sPDF, sPDF.IsLatest, false,null,heightforText);

                // The new sReport support visuals go only into SortViewPort.
                foreach (var item in sPDF.sReport.SUPP_3DMs)
                {
                    foreach (var item1 in item.V3Ds)
                    {
                        SortViewPort.Children.Add(item1);
                        
                    }
                }

            }
            if (sPDF.sGenM != null)
            {
                // The sGenM supports are handled through their L3Ds list, and the sReport supports
                // through V3Ds.
                foreach (var item in sPDF.sGenM.SUPP_3DMs)
                {
                    foreach (var item1 in item.L3Ds)
                    {
                        SortViewPort.Children.Remove(item1);   MainViewPort.Children.Remove(item1);
                    }
                }
                int cnt1 = 1;
                VBOX scnt = null;
                // The VBox of sReport is passed to the sGenM build only for a multiple ISO source
                // that also has an sReport; otherwise null is passed.
                if(sPDF.IsISOSourceforMultiple && sPDF.sReport != null)
                {
                    scnt = sPDF.sReport.VBox;
                }
                PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, cnt1, false, null,null,null,heightforText, scnt);


                // When the CAD model is hidden, the sGenM supports are still rebuilt but are not
                // added to any viewport.
                if (IsShow3DCADModel)
                {
                    foreach (var item in sPDF.sGenM.SUPP_3DMs)
                    {
                        foreach (var item1 in item.L3Ds)
                        {
                            SortViewPort.Children.Add(item1);
                        }
                    }

                }
            }

            // The table steps run after the support rebuild, and only when sReport is set.
            if (sPDF.sReport != null)
            {
                // Copies the PCF tables, strips the RB elements around C-node supports, and
                // refills the element segment tables from the PCF junction nodes, in that order.
                sPDF.sReport.CopyPCFTables(false);
                CII_EL_TBL.RemoveRBElementsforCNodeSupport(true, sPDF.sReport.PCF_EL_TBLs, sPDF.sReport.CII_EL_TBLs,sPDF.sReport.CII_REST_TBLs,sPDF.sReport.PCF_BEND_TBLs, sPDF.sReport.PCF_COOR_TBLs, sPDF.sReport.RBwithZeroWgtNodes, sPDF.sReport.RBIDswZeroWgt, sPDF.sReport.EndNodes );
                sPDF.sReport.TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(sPDF.sReport.JunctionNodes_PCF, null);
            }

            // The annotation layers are drawn only for a PDF that is not a systems PDF; columns
            // depend on IsShowColumn and coordinates on chkViewCoord.
            if (!sPDF.IsSystemsPDF)
            {
                if (IsShowColumn)
                {
                    Show_Columns(sPDF,heightforText);
                }

                Show_Node_Numbers(sPDF, heightforText);
                Show_Dims(sPDF, heightforText, chkShowAllKeyDims.IsChecked.Value);
                Show_Loads_Plot(sPDF, heightforText, OptShowLoads);
                if (chkViewCoord.IsChecked.GetValueOrDefault()) Show_Coordinates(sPDF, heightforText);
                Show_Displ_Plot(sPDF, heightforText);
                Show_Rest_Notes_Plot(sPDF, heightforText);
                Show_EL_Notes(sPDF, heightforText);
                // Show_Continuation also receives the sPDFs field along with the current sPDF.
                Show_Continuation(sPDFs, sPDF, heightforText);

            }

        }

        #region Executed Methods

        /// <summary>
        /// A drag or a step on the text size slider sets the text scale, rebuilds the sizable
        /// content, and then moves the other visuals to the end of SortViewPort.
        /// </summary>
        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Up to 1 the slider value is used as it is; above 1 it grows five times faster.
            // Example: 1.2 gives 1 + 0.2 * 5 = 2.0.
            if (sldText.Value <= 1)
            {
                ViewOptions.TxtGPS = sldText.Value;
            }
            else
            {
                ViewOptions.TxtGPS = 1 + (sldText.Value - 1) * 5;
            }


            // Leader line diameter is 10 in mm or 10 / 25.4 in inches, times GPS and the raw
            // slider value rather than the mapped TxtGPS.
            TextVisual3D_JS.LeaderLineDia = 10 / (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1) * EL_PRITERO.GPS * sldText.Value;

            Show_Sizables(wsPDF, masterSReport);
            if (wsPDF != null && wsPDF.sReport != null)
            {

                // Each visual is removed and then added, which moves it to the end of
                // SortViewPort's children, behind the supports just rebuilt by Show_Sizables.
                // Elements also take the current transparency first.
                foreach (var iitem in wsPDF.sReport.EL_3DMs)
                {
                    iitem.Transparency = ViewOptions.Transparency;
                    SortViewPort.Children.Remove(iitem.V3D); MainViewPort.Children.Remove(iitem.V3D);
                    SortViewPort.Children.Add(iitem.V3D);
                }
                // Only supports whose REST_TYPEs contain 1 take the transparency and are moved.
                foreach (var item in wsPDF.sReport.SUPP_3DMs.Where(r => r.REST_TYPEs.Contains(1)))
                {
                    item.Transparency = ViewOptions.Transparency;
                    foreach (var item1 in item.V3Ds)
                    {
                        SortViewPort.Children.Remove(item1);
                        SortViewPort.Children.Add(item1); MainViewPort.Children.Remove(item1);
                    }
                }
                // Load labels are moved only when the node loads option is checked.
                if (optShowLoadsNode.IsChecked.GetValueOrDefault() == true)
                {
                    foreach (var ii in sLOADS_3Ds)
                    {
                        SortViewPort.Children.Remove(ii.T_V3D); MainViewPort.Children.Remove(ii.T_V3D);
                        SortViewPort.Children.Add(ii.T_V3D);
                    }
                }
            }
            // Dimension labels flagged IsforChange are moved every time; the others are moved only
            // while IsShowAllDims is set.
            foreach (var item in dIM_3Ds.Where(r => r.IsforChange))
            {
                foreach (var ii in item.T_V3Ds)
                {

                    SortViewPort.Children.Remove(ii); MainViewPort.Children.Remove(ii);
                    SortViewPort.Children.Add(ii);
                }
            }
            if(IsShowAllDims)
            {
                foreach (var item in dIM_3Ds.Where(r => !r.IsforChange))
                {
                    foreach (var ii in item.T_V3Ds)
                    {

                        SortViewPort.Children.Remove(ii);
                        SortViewPort.Children.Add(ii); MainViewPort.Children.Remove(ii);
                    }
                }

            }
            // CAD model elements and supports from sGenM are moved only while the CAD model is
            // shown.
            if (IsShow3DCADModel)
            {
                if (wsPDF != null && wsPDF.sGenM != null)
                {
                    foreach (var iitem in wsPDF.sGenM.EL_3DMs)
                    {
                        SortViewPort.Children.Remove(iitem.L3D); MainViewPort.Children.Remove(iitem.L3D);
                        SortViewPort.Children.Add(iitem.L3D);
                    }
                    foreach (var item in wsPDF.sGenM.SUPP_3DMs)
                    {
                        foreach (var item1 in item.L3Ds)
                        {
                            SortViewPort.Children.Remove(item1);
                            SortViewPort.Children.Add(item1); MainViewPort.Children.Remove(item1);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Same steps as the text slider, with the support scale ViewOptions.SupGPS in place of the
        /// text scale and no change to the leader line diameter.
        /// </summary>
        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same mapping as the text slider: 1.4 gives 1 + 0.4 * 5 = 3.0.
            if (sldSupp.Value <= 1)
            {
                ViewOptions.SupGPS = sldSupp.Value;
            }
            else
            {
                ViewOptions.SupGPS = 1 + (sldSupp.Value - 1) * 5;
            }

            Show_Sizables(wsPDF, masterSReport);
            if (wsPDF != null && wsPDF.sReport != null)
            {

                foreach (var iitem in wsPDF.sReport.EL_3DMs)
                {
                    iitem.Transparency = ViewOptions.Transparency;
                    SortViewPort.Children.Remove(iitem.V3D); MainViewPort.Children.Remove(iitem.V3D);
                    SortViewPort.Children.Add(iitem.V3D);
                }
                foreach (var item in wsPDF.sReport.SUPP_3DMs.Where(r => r.REST_TYPEs.Contains(1)))
                {
                    item.Transparency = ViewOptions.Transparency;
                    foreach (var item1 in item.V3Ds)
                    {
                        SortViewPort.Children.Remove(item1);
                        SortViewPort.Children.Add(item1); MainViewPort.Children.Remove(item1);
                    }
                }
                if (optShowLoadsNode.IsChecked.GetValueOrDefault() == true)
                {
                    foreach (var ii in sLOADS_3Ds)
                    {
                        SortViewPort.Children.Remove(ii.T_V3D); MainViewPort.Children.Remove(ii.T_V3D);
                        SortViewPort.Children.Add(ii.T_V3D);
                    }
                }

            }
            foreach (var item in dIM_3Ds.Where(r => r.IsforChange))
            {
                foreach (var ii in item.T_V3Ds)
                {

                    SortViewPort.Children.Remove(ii); MainViewPort.Children.Remove(ii);
                    SortViewPort.Children.Add(ii);
                }
            }
            if (IsShowAllDims)
            {
                foreach (var item in dIM_3Ds.Where(r => !r.IsforChange))
                {
                    foreach (var ii in item.T_V3Ds)
                    {

                        SortViewPort.Children.Remove(ii);
                        SortViewPort.Children.Add(ii); MainViewPort.Children.Remove(ii);
                    }
                }
            }
            if (IsShow3DCADModel)
            {
                if (wsPDF != null && wsPDF.sGenM != null)
                {
                    foreach (var iitem in wsPDF.sGenM.EL_3DMs)
                    {
                        SortViewPort.Children.Remove(iitem.L3D); MainViewPort.Children.Remove(iitem.L3D);
                        SortViewPort.Children.Add(iitem.L3D);
                    }
                    foreach (var item in wsPDF.sGenM.SUPP_3DMs)
                    {
                        foreach (var item1 in item.L3Ds)
                        {
                            SortViewPort.Children.Remove(item1);
                            SortViewPort.Children.Add(item1); MainViewPort.Children.Remove(item1);
                        }
                    }
                }
            }

        }

        private void IncreaseTextSizeCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // These size and transparency commands can run at any time.
            e.CanExecute = true;
        }

        private void IncreaseTextSizeCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps by 0.1 only when the result stays within Maximum. It does not clamp, so with
            // Maximum 1 a value of 0.95 stays at 0.95. Setting Value raises sldText_ValueChanged.
            var dum1 = sldText.Value + .1;
            if (dum1 <= sldText.Maximum) sldText.Value = dum1;
        }

        private void IncreaseSuppSizeCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseSuppSizeCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps by 0.1 up to Maximum, and setting Value runs sldSupp_ValueChanged.
            var dum1 = sldSupp.Value + .1;
            if (dum1 <= sldSupp.Maximum) sldSupp.Value = dum1;
        }

        private void DecreaseTextSizeCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTextSizeCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps down by 0.1 only if the result does not fall below Minimum.
            var dum1 = sldText.Value - .1;
            if (dum1 >= sldText.Minimum) sldText.Value = dum1;
        }

        private void DecreaseSuppSizeCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseSuppSizeCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps down by 0.1 only if the result does not fall below Minimum.
            var dum1 = sldSupp.Value - .1;
            if (dum1 >= sldSupp.Minimum) sldSupp.Value = dum1;
        }

        private void IncreaseTransparencyCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Transparency moves in steps of 10 and stops before passing Maximum.
            var dum1 = sldTransparency.Value + 10;
            if (dum1 <= sldTransparency.Maximum) this.sldTransparency.Value = dum1;
        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void DecreaseTransparencyCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps down by 10 only while the result stays at or above Minimum.
            var dum1 = sldTransparency.Value - 10;
            if (dum1 >= sldTransparency.Minimum) sldTransparency.Value = dum1;
        }


        #region
        /// <summary>
        /// Stores the new transparency and re-applies it to the sReport elements and to the
        /// supports whose REST_TYPEs contain 1, moving them to the end of SortViewPort. Unlike the
        /// size sliders, it runs no rebuild.
        /// </summary>
        private void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ViewOptions.Transparency = sldTransparency.Value;
            if (wsPDF != null && wsPDF.sReport != null)
            {

                foreach (var iitem in wsPDF.sReport.EL_3DMs)
                {
                    iitem.Transparency = ViewOptions.Transparency;
                    SortViewPort.Children.Remove(iitem.V3D); MainViewPort.Children.Remove(iitem.V3D);
                    SortViewPort.Children.Add(iitem.V3D);
                }
                foreach (var item in wsPDF.sReport.SUPP_3DMs.Where(r => r.REST_TYPEs.Contains(1)))
                {
                    item.Transparency = ViewOptions.Transparency;
                    foreach (var item1 in item.V3Ds)
                    {
                        SortViewPort.Children.Remove(item1);
                        SortViewPort.Children.Add(item1); MainViewPort.Children.Remove(item1);
                    }
                }
            }

        }

        #endregion


        //------------------
        //--for spot selection
        //-----------------
        public static bool TryGetPointOnPlane(HelixViewport3D viewport, Point mousePos, Point3D pointOnPlane, Vector3D planeNormal, out Point3D hitPoint)
        {
            hitPoint = new Point3D();
            // UnProject intersects the ray under mousePos with the plane through pointOnPlane with
            // normal planeNormal. With no hit it returns null, and hitPoint is left at the origin.
            var nhitPoint = viewport.Viewport.UnProject(mousePos, pointOnPlane, planeNormal);
            if (!nhitPoint.HasValue)
            {
                return false;
            }
            hitPoint = nhitPoint.Value;
            return true;
        }

        /// <summary>
        /// A left click looks through the node, load, coordinate, restraint note, element note,
        /// dimension, continuation and displacement labels for one under the cursor.
        /// </summary>
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(this.MainViewPort);
            TextVisual3D_JS temp;
            TEXT_RELO_TBL.GetTV_3D(this.MainViewPort.Viewport, pt, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds,dIM_3Ds, contText_3Ds, dISPL_3Ds, out temp);


            // With no label found, the current TEXT_RELO_TBL.SelectedText is kept; a label that is
            // found replaces it and is marked IsSelected.
            if (temp != null)
            {
                TEXT_RELO_TBL.SelectedText = temp;
                TEXT_RELO_TBL.SelectedText.IsSelected = true;
            }

        }
        #endregion






    }
}
