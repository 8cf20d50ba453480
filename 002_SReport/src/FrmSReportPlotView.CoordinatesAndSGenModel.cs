/*
 * Places node-coordinate labels in the sorting viewport and keeps the generated pipe and support
 * overlays in step with the sPDF list selection. Show_Coordinates_Plot makes labels in two passes:
 * first for restraint and hanger nodes that are not bend nodes, then for bend-end nodes, storing
 * each COOR_3D in cOOR_3Ds. LstsPDFs_SelectionChanged removes the previous sPDF's line visuals,
 * syncs check states and selections with the owning frmSReport, and calls ShowPlot_SGenM_Update.
 * That method strips the generated visuals of every sPDF and rebuilds them through PlotTools for
 * the current sPDF only. Draw_Arror and Draw_LLine fill green pipe and cone shapes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        public void Show_Coordinates_Plot()
        {
            cOOR_3Ds.Clear();
            // Candidate nodes are the nonzero restraint nodes plus all hanger nodes, made
            // distinct, and kept only if they have a row in the coordinate table.
            List<int> NODEs = (from r in sReport.CII_REST_TBLs where r.REST_NODE != 0 select r.REST_NODE).Union((from r in sReport.L_HANGERS_TBLs select r.NODE)
            ).Distinct().Join(
                sReport.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();

            // The bend reference node and any positive bend nodes 1 to 3 are collected, so the
            // first pass skips them; bend-end nodes get labels in the second pass.
            List<int> bendNODES = new List<int>();
            foreach (CII_BEND_TBL item in sReport.CII_BEND_TBLs)
            {
                bendNODES.Add(item.BEND_REF_NODE);
                if (item.BEND_NODE1 > 0) bendNODES.Add(item.BEND_NODE1);
                if (item.BEND_NODE2 > 0) bendNODES.Add(item.BEND_NODE2);
                if (item.BEND_NODE3 > 0) bendNODES.Add(item.BEND_NODE3);
            }

            List<int> rigidNODEs = new List<int>();
            // Rigid nodes are both end nodes of every element whose rigid record has zero weight;
            // these get a fixed small label size below.
            var r0 = (from r in sReport.CII_EL_TBLs
                     where r.EL_RBAUX > 0
                     select r).Join(from r in sReport.CII_RIGID_TBLs
                                    where r.RIGI_WGT == 0
                                    select r, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => new
                                    {
                                        EL_FROM = r1.EL_FROM,
                                        EL_TO = r1.EL_TO
                                    });
            if (r0.Count() > 0)
            {
                rigidNODEs.AddRange((from r in r0 select r.EL_FROM));
                rigidNODEs.AddRange((from r in r0 select r.EL_TO));
                rigidNODEs = (from r in rigidNODEs.Distinct() select r).ToList();
            }


            // Yields the coordinate rows of the candidate nodes that are not bend nodes.
            var r1s = from r1 in (from r1 in NODEs
                                  where !bendNODES.Contains(r1)
                                  select r1).Join(
                sReport.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2)
                      select r1;
            foreach (CII_COOR_TBL r1 in r1s)
            {
                double EL_OD = 0;
                // Label size has three sources: a fixed half inch for zero-weight rigid nodes
                // (12.7 is that half inch in millimetres), the OD of the node's nominal pipe size,
                // or the largest OD of the elements that touch the node.
                if (rigidNODEs.Contains(r1.COOR_NODE))
                {
                    if (sReport.COOR_UNIT_L == Unit_Ls.inch)
                    {
                        EL_OD = 0.5;
                    }
                    else
                    {
                        EL_OD = 12.7;
                    }
                }
                else
                {
                    if (r1.COOR_REF_PSIZEN > 0)
                    {
                        EL_OD = r1.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                        if (sReport.COOR_UNIT_L == Unit_Ls.inch)
                        {
                            EL_OD = r1.COOR_REF_PSIZEN.ToString().OD_inch();
                        }
                        else
                        {
                            EL_OD = r1.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                        }
                    }
                    else
                    {
                        // First throws if no element starts or ends at this node, so every
                        // labelled node without a nominal size needs at least one element.
                        var r2 = (from r in sReport.CII_EL_TBLs
                                  where r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE
                                  select r).OrderByDescending(r => r.EL_OD).First();
                        EL_OD = r2.EL_OD;
                    }
                }
                // Coordinates and size are scaled by EL_PRITERO.GPS into scene units, while the raw
                // COOR_X/Y/Z values are passed as well for the label text.
                COOR_3D t_v3d = new COOR_3D(sReport.NorthDir, r1.COOR_NODE, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS,
                                                 EL_OD * EL_PRITERO.GPS, r1.COOR_VH, false, r1.COOR_X, r1.COOR_Y, r1.COOR_Z, 1, sReport);
                this.cOOR_3Ds.Add(t_v3d);
                // The label visual and, when there is one, its leader line both go into the
                // sorting viewport.
                SortViewPort.Children.Add(t_v3d.T_V3D);
                if (t_v3d.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(t_v3d.T_V3D.LeaderLine);

                }
            }


            // Each element with bend data is joined to the coordinate row of its end node and to
            // every element that starts at that node. The result is ordered by element id, and a
            // node with several outgoing elements gives several rows.
            var r2s = (from p in (from r1 in (from r in sReport.CII_EL_TBLs
                                              where r.EL_BENDAUX > 0
                                              select r).Join(
                                                          sReport.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                                   select r1).Join(
                           sReport.CII_EL_TBLs,
                           a => a.r1.EL_TO, r3 => r3.EL_FROM, (a, r3) => new { a, r3 })
                       orderby p.a.r1.EL_ID
                       select new
                       {
                           NODE = p.a.r1.EL_TO,
                           EL_OD = p.a.r1.EL_OD,
                           VX2 = p.a.r1.EL_REF_VX,
                           VY2 = p.a.r1.EL_REF_VY,
                           VZ2 = p.a.r1.EL_REF_VZ,
                           COOR_X9 = p.a.r2.COOR_X9,
                           COOR_Y9 = p.a.r2.COOR_Y9,
                           COOR_Z9 = p.a.r2.COOR_Z9,
                           COOR_X = p.a.r2.COOR_X,
                           COOR_Y = p.a.r2.COOR_Y,
                           COOR_Z = p.a.r2.COOR_Z,
                           COOR_VH = p.a.r2.COOR_VH,
                           VX1 = p.r3.EL_REF_VX,
                           VY1 = p.r3.EL_REF_VY,
                           VZ1 = p.r3.EL_REF_VZ
                       }).ToList();
            // m_Y holds the raw COOR_Y of the previous row, and a label is drawn only when the
            // height changes by more than 25.4. For rows at 100, 110 and 140, the first is drawn
            // (101 from -1), the second is skipped (10) and the third is drawn (30). m_Y is
            // updated after skipped rows too.
            double m_Y = -1;
            foreach (var item in r2s)
            {
                double EL_OD = item.EL_OD;
                Vector3D VBox;
                if (Math.Abs(item.COOR_Y - m_Y) > 25.4)
                {
                    // When the next element runs mostly vertically (|Y| above 0.5), the label
                    // faces against the bend element's direction; otherwise it follows the next
                    // element. In both cases Y is zeroed so the direction stays horizontal.
                    if (Math.Abs(item.VY1) > 0.5) // Y
                    {
                        VBox = new Vector3D(-item.VX2, 0, -item.VZ2);
                    }
                    else
                    {
                        VBox = new Vector3D(item.VX1, 0, item.VZ1);
                    }

                    // Unlike the first pass, the computed VBox is passed instead of COOR_VH, with
                    // the flag set to true.
                    COOR_3D t_v3d = new COOR_3D(sReport.NorthDir, item.NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS,
                                                     EL_OD * EL_PRITERO.GPS, VBox, true, item.COOR_X, item.COOR_Y, item.COOR_Z, 1, sReport);
                    this.cOOR_3Ds.Add(t_v3d);
                    this.SortViewPort.Children.Add(t_v3d.T_V3D);
                    if (t_v3d.T_V3D.LeaderLine != null)
                    {
                        SortViewPort.Children.Add(t_v3d.T_V3D.LeaderLine);

                    }
                }
               
                m_Y = item.COOR_Y;
            }
        }


        /// <summary>
        /// Builds an arrow whose tip is PT1, pointing along V1; both parts are new objects returned
        /// through the ref parameters. With oD 10, sCale 1, V1 (1,0,0) and PT1 at the origin, the
        /// cone runs from (-10,0,0) to the tip with base radius 3.5, and the shaft runs from
        /// (-20,0,0) to (-10,0,0) with diameter 2. The lengths scale with the length of V1.
        /// </summary>
        private void Draw_Arror(Point3D PT1, Vector3D V1, double oD, double sCale, ref PipeVisual3D part1, ref TruncatedConeVisual3D part2)
        {
            double a = 1 * oD * sCale;
            double b = 1 * oD * sCale;

            part1 = new PipeVisual3D();
            part2 = new TruncatedConeVisual3D();
            part2.BaseRadius = 0.35 * oD * sCale;
            // The tip radius is a fixed 0.1 scene units and is not scaled with oD.
            part2.TopRadius = 0.1;
            part2.Fill = Brushes.Green;
            part2.Origin = new Point3D(PT1.X - b * V1.X, PT1.Y - b * V1.Y, PT1.Z - b * V1.Z);
            Vector3D v1 = new Vector3D(b * V1.X, b * V1.Y, b * V1.Z);
            part2.Height = v1.Length;
            part2.Normal = v1;
            part1.Point1 = new Point3D(PT1.X - (a + b) * V1.X, PT1.Y - (a + b) * V1.Y, PT1.Z - (a + b) * V1.Z);
            part1.Point2 = part2.Origin;
            part1.Fill = Brushes.Green;
            part1.Diameter = .2 * oD * sCale;
        }

        /// <summary>
        /// Sets the ends of an existing pipe visual with half the arrow shaft's diameter, 0.1 times
        /// oD times sCale; it creates nothing.
        /// </summary>
        private void Draw_LLine(Point3D PT1, Point3D PT2, double oD, double sCale, PipeVisual3D part1)
        {
            part1.Point1 = PT1;
            part1.Point2 = PT2;
            part1.Fill = Brushes.Green;
            part1.Diameter = .1 * oD * sCale;
        }

        public void LstsPDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // sPDF_Pre only moves forward when a selection existed, so after a deselection it
            // still points to the last non-null sPDF.
            if (sPDF != null)
                sPDF_Pre = sPDF;

            sPDF = (SPDF)lstsPDFs.SelectedItem;
            //Remove previous pipes
            if (sPDF_Pre != null && sPDF_Pre.sGenM != null)
            {
                foreach (EL_PRITERO item in sPDF_Pre.sGenM.EL_3DMs)
                {
                    MainViewPort.Children.Remove(item.L3D);
                    SortViewPort.Children.Remove(item.L3D);
                }
                foreach (SUPP_PRITERO item in sPDF_Pre.sGenM.SUPP_3DMs)
                {
                    foreach (LinesVisual3D item1 in item.L3Ds)
                    {
                        MainViewPort.Children.Remove(item1);
                        SortViewPort.Children.Remove(item1);
                    }
                }
            }


            // With no selection, the owner form's list is cleared and every selected element and
            // support is deselected. ToList takes a snapshot before IsSelected changes.
            if (sPDF == null)
            {
                frmSReport.lstsPDFs.SelectedItem = null;

                foreach (EL_PRITERO item in (from r in sReport.EL_3DMs where r.IsSelected select r).ToList())
                {
                    item.IsSelected = false;
                }
                foreach (SUPP_PRITERO item in (from r in sReport.SUPP_3DMs where r.IsSelected select r).ToList())
                {
                    item.IsSelected = false;
                }
            }
            else
            {
              
                cmforlstsPDFs_Layout_Changed.IsChecked = sPDF.IsLayoutChanged;
                cmforlstsPDFs_Support_Changed.IsChecked = sPDF.IsSupportChanged;
                cmforlstsPDFs_Save.IsEnabled = sPDF.IsTobeUpdated;

                // Generated overlays are rebuilt only for sPDFs that have an ISO source.
                if (sPDF.IsWithISOSource)
                    ShowPlot_SGenM_Update();

                if ((bool)chkAutoZoom.IsChecked)
                    ZoomSelectedsPDF(false);

                // The owner form's list follows this list; the inequality check avoids reassigning
                // the same item.
                if (lstsPDFs.SelectedItem != frmSReport.lstsPDFs.SelectedItem)
                    frmSReport.lstsPDFs.SelectedItem = lstsPDFs.SelectedItem;

                if (this.chkElementpersPDF.IsChecked == true)
                {
                    // The owner's handler is detached while its element selection is rewritten, so
                    // adding each item does not trigger LstEL_SelectionChanged, and it is
                    // reattached afterwards.
                    this.frmSReport.lstEL.SelectionChanged -= frmSReport.LstEL_SelectionChanged;
                    foreach (EL_PRITERO item in from r in sReport.EL_3DMs where r.IsSelected select r)
                    {
                        item.IsSelected = false;
                    }
                    frmSReport.lstEL.SelectedItems.Clear();
                    // Elements are selected when their reference file id matches the sPDF's
                    // FILE_ID.
                    foreach (EL_PRITERO item in (from r in sReport.EL_3DMs where r.EL_TBL.EL_REF_FID == sPDF.FILE_ID select r))
                    {
                        item.IsSelected = true;
                        frmSReport.lstEL.SelectedItems.Add(item);
                    }
                    this.frmSReport.lstEL.SelectionChanged += frmSReport.LstEL_SelectionChanged;


                    // Supports are synced the same way: others are deselected and those of this
                    // file are selected; items whose state already matches are left alone.
                    foreach (SUPP_PRITERO item in (from r in sReport.SUPP_3DMs where r.FILE_ID != sPDF.FILE_ID && r.IsSelected select r))
                    {
                        item.IsSelected = false;
                    }
                    foreach (SUPP_PRITERO item in (from r in sReport.SUPP_3DMs where r.FILE_ID == sPDF.FILE_ID && !r.IsSelected select r))
                    {
                        item.IsSelected = true;
                    }

                    Show_Elements_Data();


                    // Scrolls to the last selected element so the new selection is visible.
                    if (LstEL.SelectedItems.Count > 0)
                    {
                        LstEL.ScrollIntoView(LstEL.SelectedItems[LstEL.SelectedItems.Count - 1]);
                    }
                }
                

                // ISO editing is enabled only for level 4 sPDFs and only when a config folder is
                // set.
                if (sPDF.LEVEL.ToInt32() == 4 && SReport.DFolder_Config != "")
                {
                    cmforlstsPDFs_EditC2ISO.IsEnabled = true;
                    cmforlstsPDFs_EditC2ISO.Header = "Open C2 ISO for Edit [" + sPDF.Name_sPDF2 + "]";
                }
                else
                {
                    cmforlstsPDFs_EditC2ISO.IsEnabled = false;
                }
                cmforlstsPDFs_EditsPDF.Header = "Open sPDF for Edit [" + sPDF.Name_sPDF2 + "]";
            }
        }

        public void ShowPlot_SGenM_Update()
        {
            // showCase 1 selects the line visuals (L3D, L3Ds); any other value would work with the
            // mesh visuals (V3D, V3Ds).
            int showCase = 1;

            Show_Elements_sGenM_Update(MainViewPort, SortViewPort, showCase);
            Show_Supports_sGenM_Update(MainViewPort, SortViewPort, showCase);
        }

        public void ShowPlot_SGenM_Clear()
        {
            // Removes the current sPDF's line visuals from both viewports; the mesh visuals are
            // left in place.
            if (sPDF != null && sPDF.sGenM != null)
            {
                foreach (EL_PRITERO item0 in sPDF.sGenM.EL_3DMs)
                {
                    MainViewPort.Children.Remove(item0.L3D);
                    SortViewPort.Children.Remove(item0.L3D);
                }
                foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                {
                    foreach (LinesVisual3D item1 in item.L3Ds)
                    {
                        MainViewPort.Children.Remove(item1);
                        SortViewPort.Children.Remove(item1);
                    }
                }
            }
        }

        private void Show_Elements_sGenM_Update(HelixViewport3D viewPort, SortingVisual3D sortPort, int showCase)
        {

            // The loop variable hides the sPDF field, so the generated element visuals of every
            // listed sPDF are removed here.
            foreach (SPDF sPDF in this.sPDFs)
            {
                if (sPDF.sGenM != null)
                {
                    foreach (EL_PRITERO item0 in sPDF.sGenM.EL_3DMs)
                    {
                        if (showCase == 1)
                        {
                            viewPort.Children.Remove(item0.L3D);
                            sortPort.Children.Remove(item0.L3D);
                        }
                        else
                        {
                            viewPort.Children.Remove(item0.V3D);
                            sortPort.Children.Remove(item0.V3D);
                        }
                    }
                }
            }

            // After the loop, sPDF again means the selected field. Its elements are regenerated
            // and added only to the sorting viewport, although removal covers both viewports.
            if (sPDF != null && sPDF.IsWithISOSource)
            {
                PlotTools.Create_Elements3D_sGenM(sPDF, sPDF.IsLatest, sPDF.IsStressed, 1, sReport.COOR_UNIT_L, sReport.REF_FILES_TBLs);
                foreach (EL_PRITERO item0 in sPDF.sGenM.EL_3DMs)
                {
                    if (showCase == 1)
                    {
                        sortPort.Children.Add(item0.L3D);
                    }
                    else
                    {
                        sortPort.Children.Add(item0.V3D);
                    }
                }
            }
        }

        private void Show_Supports_sGenM_Update(HelixViewport3D viewPort, SortingVisual3D sortPort, int showCase)
        {

            // The loop variable hides the sPDF field, so the generated support visuals of all
            // sPDFs are removed before the selected one is rebuilt.
            foreach (SPDF sPDF in this.sPDFs)
            {
                if (sPDF.sGenM != null)
                {
                    foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                    {
                        if (showCase == 1)
                        {
                            foreach (LinesVisual3D item1 in item.L3Ds)
                            {
                                viewPort.Children.Remove(item1);
                                sortPort.Children.Remove(item1);
                            }
                        }
                        else
                        {
                            foreach (MeshSupport3D item1 in item.V3Ds)
                            {
                                viewPort.Children.Remove(item1);
                                sortPort.Children.Remove(item1);
                            }
                        }
                    }
                }
            }
            if (sPDF != null && sPDF.IsWithISOSource)
            {

                // Supports are regenerated with the given showCase, and their line or mesh parts
                // go into the sorting viewport only.
                PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, showCase);
                foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                {
                    if (showCase == 1)
                    {
                        foreach (LinesVisual3D item1 in item.L3Ds)
                        {
                            sortPort.Children.Add(item1);
                        }
                    }
                    else
                    {
                        foreach (MeshSupport3D item1 in item.V3Ds)
                        {
                            sortPort.Children.Add(item1);
                        }
                    }

                }
            }
        }
    }
}
