/*
 * Draws displacement markers, hot-deformed piping and support symbols for the selected reports
 * into the Helix viewports, and handles several view controls of the merged plot window. Each
 * redraw first removes the visuals it added last time from both MainViewPort and SortViewPort,
 * then empties its tracking list (dISPL_3Ds, EL_PRITEROHs, SUPP_3DMs, SUPP_3DMs_forSGenM) and
 * rebuilds it. New visuals are added to SortViewPort only, and the tracking lists are what the
 * next redraw uses to remove them. Show_HotDefromed_Plot borrows each report's EL_PRITEROHs list
 * as an output buffer and restores its contents afterwards. The mouse handlers share
 * mouseclickstartTime and cmfrozenbyTime so that a right-button drag does not open the context
 * menu when the button is released.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {

        /// <summary>
        /// Candidate nodes are bend reference nodes plus load-table nodes. A node is drawn when it
        /// has a displacement row and a coordinate row, and at least one of its rounded components
        /// is nonzero.
        /// </summary>
        public void Show_Displ_Plot(sPDFReviewModes _sPDFReviewMode)
        {
            // With nothing selected this returns before the clearing below, so markers from the
            // previous call stay on screen.
            if (SelsPDFs.Count() == 0) return;

            // k is true only in StructuralZone mode with the plan view option checked. It is
            // passed to DISPL_3D and to the label up-direction adjustment, and when it is false
            // labels are turned to world +Y further down.
            bool k = _sPDFReviewMode == sPDFReviewModes.StructuralZone && optPlanView.IsChecked == true;   //スマート応力図で平面詳細図の場合


            //要素クリア
            foreach (DISPL_3D dlg in dISPL_3Ds)
            {
                foreach (HelixToolkit.Wpf.MeshElement3D v3 in dlg.V3Ds)
                {
                    // Markers are removed from both viewports, although this method itself only
                    // adds them to SortViewPort.
                    MainViewPort.Children.Remove(v3);
                    SortViewPort.Children.Remove(v3);
                }

                foreach (TextVisual3D_JS t3 in dlg.T_V3Ds)
                {
                    MainViewPort.Children.Remove(t3);
                    SortViewPort.Children.Remove(t3);

                    if ((t3.LeaderLine is object))
                    {
                        MainViewPort.Children.Remove(t3.LeaderLine);
                        SortViewPort.Children.Remove(t3.LeaderLine);
                    }
                }
            }

            // After this clear the list holds only the markers created in the rest of this call,
            // which the next call will remove.
            dISPL_3Ds.Clear();


            foreach (SReport sReport in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {

                // Unit text is normalised so lunit can pick the rounding: "mm" rounds to whole
                // numbers and anything else to one decimal. For example 12.46 mm becomes 12, while
                // 0.46 in becomes 0.5.
                string lunit = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");

                //サポートノード（エルボ含む）
                List<int> lst2_1 = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();

                // lst2_1 is kept apart from lst2 because DISPL_3D is told, via lst2_1.Contains,
                // whether the node is a bend reference node. lst2 is only read through Contains,
                // so duplicate nodes here are harmless.
                List<int> lst2 = new List<int>();
                lst2.AddRange(lst2_1);
                lst2.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());

                if (_sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    //スマート応力図においてオーバーラップする範囲を作図する
                    List<int> lsTemp = sReport.CII_COOR_TBLs.Where(r => lst2.Contains(r.COOR_NODE) && r.COOR_X >= moduleDefineTable.X1 && r.COOR_X <= moduleDefineTable.X2 && r.COOR_Z >= moduleDefineTable.Z1 && r.COOR_Z <= moduleDefineTable.Z2).Select(r => r.COOR_NODE).ToList();
                    lst2 = lsTemp.ToList();
                }




                // Left join of displacement rows to coordinates; a node with no coordinate row
                // yields a null r3D, and that node is skipped before COOR_VH is read.
                var n3s2 = from r1 in sReport.DISPLACEMENTS_TBLs
                                .Where(r => lst2.Contains(r.NODE))
                           join r3D in sReport.CII_COOR_TBLs on
                                r1.NODE equals r3D.COOR_NODE into r3DJoin
                           from r3D in r3DJoin.DefaultIfEmpty()
                           where r3D != null
                           select new { r1, VH = r3D.COOR_VH };

                foreach (var n2sd in n3s2)
                {
                    int node_Start = n2sd.r1.NODE;

                    // Skewed nodes that are not flat-turn elbows use the axial and lateral maxima
                    // DA_MAX and DL_MAX. All other nodes use the global DX_MAX and DZ_MAX
                    // classified by pipe direction.
                    if (n2sd.r1.IsSkewed && !n2sd.r1.IsFlatTurnElbow)
                    {
                        //ニーレの場合

                        double a = 0;
                        double l = 0;
                        double y = 0;

                        // Each component stays 0 unless it reaches its own ShowLimit threshold.
                        // These compare the raw values, with no absolute value taken.
                        if (n2sd.r1.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                        {
                            a = Math.Round(n2sd.r1.DA_MAX, lunit == "mm" ? 0 : 1);
                        }

                        if (n2sd.r1.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                        {
                            l = Math.Round(n2sd.r1.DL_MAX, lunit == "mm" ? 0 : 1);
                        }

                        if (n2sd.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            y = Math.Round(n2sd.r1.DY_LIFTOFF, lunit == "mm" ? 0 : 1);
                        }


                        // A marker is made only if some rounded component is nonzero. A value that
                        // passes its threshold but rounds to 0 (for example 0.4 mm) is dropped as
                        // well.
                        if (a != 0 || l != 0 || y != 0)
                        {
                            // a and l are passed by reference, so UpdateDADLwithSign can rewrite
                            // them from the node's COOR_VH and its global DX_MAX and DZ_MAX before
                            // they are drawn.
                            DISPLACEMENTS_TBL.UpdateDADLwithSign(n2sd.r1.COOR_TBL.COOR_VH, n2sd.r1.DX_MAX, n2sd.r1.DZ_MAX, ref a, ref l);

                            // The true argument marks the skewed branch; the else branch passes
                            // false with global-axis values.
                            DISPL_3D displ = new DISPL_3D(node_Start, lst2_1.Contains(node_Start), sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, true, a, l, y, 1, sReport, k);

                            if (_sPDFReviewMode == sPDFReviewModes.StructuralZone)
                            {
                                //スマート応力図の場合の対処
                                foreach (TextVisual3D_JS item in displ.T_V3Ds)
                                {
                                    item.AdjustUpDirectionforStructuralZoneView(k, moduleDefineTable?.NorthDir, moduleDefineTable.MainVDir);
                                }
                            }

                            // When k is false this overwrites any up direction set just above, so
                            // every label faces world +Y.
                            if (k == false)
                            {
                                foreach (TextVisual3D_JS item in displ.T_V3Ds)
                                {
                                    item.UpDirection = new Vector3D(0, 1, 0);
                                }
                            }


                            // The marker is registered here so the next call can remove its
                            // visuals from the viewports.
                            dISPL_3Ds.Add(displ);

                            foreach (HelixToolkit.Wpf.MeshElement3D v3 in displ.V3Ds)
                            {
                                SortViewPort.Children.Add(v3);
                            }

                            foreach (TextVisual3D_JS t3 in displ.T_V3Ds)
                            {
                                SortViewPort.Children.Add(t3);

                                // Leader lines are separate visuals and are added only when a
                                // label has one.
                                if ((t3.LeaderLine is object))
                                    SortViewPort.Children.Add(t3.LeaderLine);
                            }
                        }

                    }
                    else
                    {
                        //水平引回し線の拘束ノードの場合のみ対処

                        double da = 0;
                        double dl = 0;
                        double dy = 0;

                        // |VH.X| > 0.99 means the run lies almost along X, so DX counts as axial
                        // and is tested against the axial limit; otherwise it is tested against
                        // the lateral limit. For example, VH = (1,0,0) and DX_MAX = -3 tests 3
                        // against the axial limit, and da keeps the sign as -3.
                        if ((DoubleExtensions.Abs(n2sd.VH.X) > 0.99 && DoubleExtensions.Abs(n2sd.r1.DX_MAX) >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) || (DoubleExtensions.Abs(n2sd.VH.X) <= 0.99 && DoubleExtensions.Abs(n2sd.r1.DX_MAX) >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                        {
                            da = Math.Round(n2sd.r1.DX_MAX, lunit == "mm" ? 0 : 1);
                        }

                        // Same classification for Z: DZ is axial when the run lies almost along Z,
                        // lateral otherwise.
                        if ((DoubleExtensions.Abs(n2sd.VH.Z) > 0.99 && DoubleExtensions.Abs(n2sd.r1.DZ_MAX) >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) || (DoubleExtensions.Abs(n2sd.VH.Z) <= 0.99 && DoubleExtensions.Abs(n2sd.r1.DZ_MAX) >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                        {
                            dl = Math.Round(n2sd.r1.DZ_MAX, lunit == "mm" ? 0 : 1);
                        }

                        // Lift-off is compared without an absolute value, so only values at or
                        // above the limit are shown.
                        if (n2sd.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dy = Math.Round(n2sd.r1.DY_LIFTOFF, lunit == "mm" ? 0 : 1);
                        }


                        if (da != 0 || dl != 0 || dy != 0)
                        {
                            DISPL_3D displ = new DISPL_3D(node_Start, lst2_1.Contains(node_Start), sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, false, da, dl, dy, 1, sReport, k);

                            if (_sPDFReviewMode == sPDFReviewModes.StructuralZone)
                            {
                                //スマート応力図の場合の対処
                                foreach (TextVisual3D_JS item in displ.T_V3Ds)
                                {
                                    item.AdjustUpDirectionforStructuralZoneView(k, moduleDefineTable?.NorthDir, moduleDefineTable.MainVDir);
                                }
                            }

                            dISPL_3Ds.Add(displ);

                            foreach (HelixToolkit.Wpf.MeshElement3D v3 in displ.V3Ds)
                            {
                                SortViewPort.Children.Add(v3);
                            }

                            foreach (TextVisual3D_JS t3 in displ.T_V3Ds)
                            {
                                SortViewPort.Children.Add(t3);

                                if ((t3.LeaderLine is object))
                                    SortViewPort.Children.Add(t3.LeaderLine);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// ※Show_Displ_PlotのあとからTHERMALを計算する
        /// </summary>
        public void Show_HotDefromed_Plot()
        {
            // Nothing is cleared when no report is selected. The method reads DISPLACEMENTS_TBLs
            // directly, so it depends only on the report data, not on the markers from
            // Show_Displ_Plot.
            if (SelsPDFs.Count() == 0) return;


            //要素クリア
            foreach (var n3 in EL_PRITEROHs)
            {
                // The previous hot shapes are removed from both viewports before any new ones are
                // built.
                MainViewPort.Children.Remove(n3.V3D);
                SortViewPort.Children.Remove(n3.V3D);
            }

            EL_PRITEROHs.Clear();

            foreach (SReport sReport in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {

                //既存のEL_PRITEROHsをcacheに移す

                List<EL_PRITERO> el3DMs = new List<EL_PRITERO>();

                // ReturnDeformedPiping fills sReport.EL_PRITEROHs, so the report's existing list is
                // set aside here and put back after the loop body; the report keeps its own hot
                // shapes while this view gets fresh ones.
                el3DMs.AddRange(sReport.EL_PRITEROHs);
                // Clearing makes the list hold only the shapes that ReturnDeformedPiping produces
                // in this pass.
                sReport.EL_PRITEROHs.Clear();




                //relocateによる配管の再表示 +DISPLACEMENT_3Dの再表示
                EL_PRITERO.ReturnDeformedPiping(sReport.EL_3DMs, sReport.DISPLACEMENTS_TBLs, sReport.JOBNAME, EL_PRITERO.DisShapeFactorHot, sReport.EL_PRITEROHs);
                // The new shapes are copied into the window's list before the report's list is
                // cleared and refilled with the saved entries.
                EL_PRITEROHs.AddRange(sReport.EL_PRITEROHs);


                sReport.EL_PRITEROHs.Clear();

                //転化終了　＋cacheの復帰
                sReport.EL_PRITEROHs.AddRange(el3DMs);

            }


            // If no report produced shapes, the user is warned and nothing is drawn; the old
            // shapes were already removed above.
            if (EL_PRITEROHs.Count() == 0)
            {
                System.Windows.MessageBox.Show("Displacement data are required to show deformed piping.", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            //メッシュ図の作図

            Brush structColor = Brushes.LightSkyBlue.ApplyTranspancy(50);

            foreach (EL_PRITERO emHot in EL_PRITEROHs)
            {
                //サーフェスHOT用カラーの適用
                emHot.DColor = structColor;

                HelixToolkit.Wpf.MeshElement3D obj = emHot.V3D;
                // The branches match exact runtime types, so a subclass of a listed type falls
                // through to the last branch. Any object reaching that last cast must be a
                // MeshPipe3D, or the cast throws InvalidCastException.
                if (obj.GetType() == typeof(MeshElbow3D))
                {
                    MeshElbow3D em = (MeshElbow3D)obj;

                    // Each branch calls Create on its shape and then applies the hot colour to it.
                    em.Create();
                    em.Fill = structColor;
                }
                else if (obj.GetType() == typeof(MeshFlange3D))
                {
                    MeshFlange3D em = (MeshFlange3D)obj;

                    em.Create();
                    em.Fill = structColor;
                }
                else if (obj.GetType() == typeof(MeshValve3D))
                {
                    MeshValve3D em = (MeshValve3D)obj;
                    em.Create();
                    em.Fill = structColor;

                }
                else if (obj.GetType() == typeof(MeshReducer3D))
                {
                    MeshReducer3D em = (MeshReducer3D)obj;

                    em.Create();
                    em.Fill = structColor;
                }
                else if (obj.GetType() == typeof(MeshExpJoint3D))
                {
                    MeshExpJoint3D em = (MeshExpJoint3D)obj;
                    em.Create();
                    em.Fill = structColor;

                }
                else
                {
                    //typeof Mesh3DPipe
                    MeshPipe3D em = (MeshPipe3D)obj;
                    em.Create();
                    em.Fill = structColor;
                }

                // Hot shapes go only into SortViewPort, matching the other plots in this window.
                SortViewPort.Children.Add(obj);
            }


        }
        private void cmforMainViewPort_CameraReset_Click(object sender, RoutedEventArgs e)
        {
            // The camera is reset to fit the whole model.
            ZoomAll();
        }

        private void chkViewSDisplay_Click(object sender, RoutedEventArgs e)
        {

            // The master checkbox drives six context-menu items, six menu items and seven
            // viewOptions flags, including annotation and hot-deformed display.
            // SmartViewOption_Click is then called with null arguments to redraw.
            bool b2 = chkViewSDisplay.IsChecked == true;

            cmforMainViewPort_Smart_Column.IsChecked = b2;
            cmforMainViewPort_Smart_Dim.IsChecked = b2;
            cmforMainViewPort_Smart_Displ.IsChecked = b2;
            cmforMainViewPort_Smart_Load.IsChecked = b2;
            cmforMainViewPort_Smart_Node.IsChecked = b2;
            cmforMainViewPort_Smart_NozzleSPad.IsChecked = b2;

            mnuViewOption_Smart_Column.IsChecked = b2;
            mnuViewOption_Smart_Dim.IsChecked = b2;
            mnuViewOption_Smart_Displ.IsChecked = b2;
            mnuViewOption_Smart_Load.IsChecked = b2;
            mnuViewOption_Smart_Node.IsChecked = b2;
            mnuViewOption_Smart_NozzleSPad.IsChecked = b2;

            viewOptions.IsShowColumn = b2;
            viewOptions.IsShowDim = b2;
            viewOptions.IsShowDispl = b2;
            viewOptions.IsShowLoad = b2;
            viewOptions.IsShowNode = b2;
            viewOptions.IsShowAnnotation = b2;
            viewOptions.IsShowHotDeformed = b2;

            SmartViewOption_Click(null, null);
        }

        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            //0.1~1.0の0.1圧縮を1.0~5.0に伸長させる
            if (sldText.Value <= 1)
                ViewOptions.TxtGPS = sldText.Value;
            else
                ViewOptions.TxtGPS = 1.0f + (sldText.Value - 1) * 5;

            // The smart options, the coordinate display and the dimensions are all redrawn so they
            // pick up the new text scale.
            SmartViewOption_Click(null, null);
            ChkViewCoord_Click(null, null);
            Show_Dim();
        }

        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            //0.1~1.0の0.1圧縮を1.0~5.0に伸長させる
            if (sldSupp.Value <= 1)
                ViewOptions.SupGPS = sldSupp.Value;
            else
                ViewOptions.SupGPS = 1.0f + (sldSupp.Value - 1) * 5;

            // Supports are rebuilt so they pick up the new SupGPS scale.
            Show_Supports_forSystemView();

        }

        /// <summary>
        /// Report-based supports are meshes held in V3Ds, while supports taken from sGenM are line
        /// visuals held in L3Ds. Both kinds are removed, rebuilt from the current selection and
        /// added to SortViewPort.
        /// </summary>
        private void Show_Supports_forSystemView()
        {
            foreach (SUPP_PRITERO supp in SUPP_3DMs)
            {
                foreach (MeshSupport3D s3 in supp.V3Ds)
                {
                    MainViewPort.Children.Remove(s3);
                    SortViewPort.Children.Remove(s3);
                }
            }

            foreach (SUPP_PRITERO supp in SUPP_3DMs_forSGenM)
            {
                foreach (LinesVisual3D l3 in supp.L3Ds)
                {
                    MainViewPort.Children.Remove(l3);
                    SortViewPort.Children.Remove(l3);
                }
            }


            SUPP_3DMs.Clear();
            SUPP_3DMs_forSGenM.Clear();

            foreach (SPDF sPDF in SelsPDFs.Where(r => r.sReport != null))
            {
                // Create_Supports3D_sReport fills sPDF.sReport.SUPP_3DMs, which is read on the
                // next line.
                PlotTools.Create_Supports3D_sReport(sPDF, sPDF.IsLatest, false, null);
                SUPP_3DMs.AddRange(sPDF.sReport.SUPP_3DMs);
            }


            // Single-use ISO sources are plotted once per SPDF.
            foreach (SPDF sPDF in SelsPDFs.Where(r => r.IsWithISOSource && r.sGenM != null && r.IsISOSourceforMultiple == false))
            {
                int coldWarm = 101;

                PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, coldWarm, false);
                SUPP_3DMs_forSGenM.AddRange(sPDF.sGenM.SUPP_3DMs);
            }

            // Shared ISO sources are grouped by source and stressed state, and only the first SPDF
            // of each group is plotted, so a shared source is drawn once per stressed state.
            foreach (SPDF sPDF in SelsPDFs.Where(r => r.IsWithISOSource && r.sGenM != null && r.IsISOSourceforMultiple == true).GroupBy(gr => new { gr.ISOSourceRep, gr.IsStressed }).Select(gr => gr.First()))
            {
                //複数TAなら１つについてプロットすればよい
                int coldWarm = 101;

                PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, coldWarm, false);
                SUPP_3DMs_forSGenM.AddRange(sPDF.sGenM.SUPP_3DMs);
            }


            foreach (SUPP_PRITERO supp in SUPP_3DMs)
            {
                foreach (MeshSupport3D s3 in supp.V3Ds)
                {
                    SortViewPort.Children.Add(s3);
                }
            }

            foreach (SUPP_PRITERO supp in SUPP_3DMs_forSGenM)
            {
                foreach (LinesVisual3D l3 in supp.L3Ds)
                {
                    SortViewPort.Children.Add(l3);
                }
            }

        }


        private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            //右クリックの場合はコンテクストメニューを閉じる。≒アニメーションのみ
            if (e.RightButton == MouseButtonState.Pressed)
            {
                cmforMainViewPort.IsOpen = false;


                // DateTime.MinValue marks "no drag in progress"; the right-button-up handler
                // resets it to that value.
                if (mouseclickstartTime == DateTime.MinValue)
                    mouseclickstartTime = DateTime.Now;

                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200)
                {
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }


            }
        }

        private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cmforMainViewPort.IsOpen = false;
        }

        private void cmforMainViewPort_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Inside the freeze window the menu is closed and collapsed. Outside it the menu is
            // made visible again, because an earlier freeze may have left it collapsed.
            if (DateTime.Now > cmfrozenbyTime)
            {
                cmforMainViewPort.Visibility = Visibility.Visible;
            }
            else
            {
                cmforMainViewPort.IsOpen = false;
                cmforMainViewPort.Visibility = Visibility.Collapsed;
            }

        }

        private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Resetting the start time makes the next right drag start its 200 ms timing from
            // zero.
            mouseclickstartTime = DateTime.MinValue;
        }

        private void IncreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The slider moves in steps of 10. A step that would pass the maximum is skipped
            // rather than clamped, so 95 with a maximum of 100 stays at 95.
            double b = sldTransparency.Value + 10;

            if (b <= sldTransparency.Maximum)
                sldTransparency.Value = b;
        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same rule at the lower end: a step below the minimum is skipped rather than clamped.
            double b = sldTransparency.Value - 10;

            if (b >= sldTransparency.Minimum)
                sldTransparency.Value = b;
        }
    }
}
