/*
 * Rebuilds two overlays of the 3D plot from the report tables in sReport. Show_Changed_Dims draws
 * dimensions from each changed bend or reducer node to the nearest physical node before and after
 * it in element-ID order. Show_Node_Numbers labels rest nodes and the bends that touch no rest
 * node. Each method first removes its earlier visuals from both MainViewPort and SortViewPort,
 * then adds new ones to SortViewPort only, so a repeated call replaces the overlay rather than
 * stacking it. Dimensions are kept in dIM_3Ds beside column dimensions, which stay untouched, and
 * labels are kept in nODE_3Ds; all coordinates and sizes are multiplied by EL_PRITERO.GPS.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReportPlotView.xaml
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        /// <summary>
        /// Works per changed node, walking elements downward and upward from the widest element at
        /// that node until an element reaches a physical node, so each node gets at most two
        /// dimensions.
        /// </summary>
        private void Show_Changed_Dims()
        {
            if (sReport == null) return;

            // Only dimensions with IsforColumn false are cleared; column dimensions stay on screen
            // and in dIM_3Ds.
            foreach (var dim in dIM_3Ds.Where(r => !r.IsforColumn))
            {
                foreach (MeshElement3D gr in dim.V3Ds)
                {
                    MainViewPort.Children.Remove(gr);
                    SortViewPort.Children.Remove(gr);
                }
                foreach (TextVisual3D_JS x in dim.T_V3Ds)
                {
                    MainViewPort.Children.Remove(x);
                    SortViewPort.Children.Remove(x);
                    // A text visual may own a separate leader line visual, which must be removed
                    // on its own or it would remain in the viewport.
                    if (x.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(x.LeaderLine);
                        SortViewPort.Children.Remove(x.LeaderLine);
                    }
                }

            }

            // Shared by both walks below and overwritten before each use.
            int NODE1 = 0, NODE2 = 0;

            // A node counts as a bend node when an element with a positive EL_BENDAUX ends at it.
            var changedBendsNNodes = sReport.CII_EL_TBLs
                    .Where(r => r.EL_BENDAUX > 0)
                    .Select(r => r.EL_TO)
                    .ToList();
            // Both helpers return node numbers and the lists are concatenated, so a node that is
            // both a changed bend and a changed reducer is processed twice; the pair check below
            // prevents a second identical dimension.
            var changedBends = SPDF.GetChangedBends(COOR_UNIT_L, changedBendsNNodes, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sPDFs);
            var chnagedReducers = SPDF.GetChangedReducers(COOR_UNIT_L, sReport.ReducerNodes, sReport.CII_COOR_TBLs, sPDFs);

            // Physical nodes are where the walks stop: bends, rests, junctions, ends and reducers,
            // deduplicated.
            var physicalNodes = new List<int>();
            physicalNodes.AddRange(changedBendsNNodes);
            physicalNodes.AddRange(sReport.RestNodes);
            physicalNodes.AddRange(sReport.JunctionNodes);
            physicalNodes.AddRange(sReport.EndNodes);
            physicalNodes.AddRange(sReport.ReducerNodes);
            physicalNodes = physicalNodes.Distinct().ToList();

            // The list entries are dropped only after their visuals were taken out of the
            // viewports, since the loop above reads these same entries.
            dIM_3Ds.RemoveAll(r => !r.IsforColumn);

            var changedBendsNReducer = new List<int>();
            changedBendsNReducer.AddRange(changedBends);
            changedBendsNReducer.AddRange(chnagedReducers);

            foreach (var nn in changedBendsNReducer)
            {
                // First throws if no element touches nn. The element with the largest EL_OD wins,
                // so a reducer node with OD 10.75 on one side and 8.625 on the other uses the
                // 10.75 element for both NPS and the starting EL_ID.
                var at = sReport.CII_EL_TBLs
                        .Where(r => r.EL_TO == nn || r.EL_FROM == nn)
                        .OrderByDescending(r => r.EL_OD)
                        .First();

                // Size passed to DIM_3D, scaled like the coordinates.
                var NPS = at.EL_OD * EL_PRITERO.GPS;
                var IDpiping = at.EL_ID;

                // Coordinates of the changed node, the fixed first endpoint of every dimension
                // made for it; First throws if nn has no coordinate row.
                var cood = sReport.CII_COOR_TBLs
                    .Where(r => r.COOR_NODE == nn)
                    .Select(r => new { r.COOR_REF_PSIZEN, r.COOR_X9, r.COOR_Y9, r.COOR_Z9 })
                    .First();

                // Backward walk from the starting element down to the lowest EL_ID, stopping at
                // the first element whose FROM node is physical. An EL_ID with no element, or
                // whose FROM node has no coordinate row, yields null and is skipped. Example:
                // starting at EL_ID 12 with element 10 starting at a rest node, elements 12 and 11
                // are passed over if their FROM nodes are not physical, and the dimension ends at
                // element 10's FROM node.
                for (int i = IDpiping; i >= sReport.CII_EL_TBLs.Min(r => r.EL_ID); i--)
                {
                    var t = sReport.CII_EL_TBLs
                        .Where(r => r.EL_ID == i)
                        .Join(sReport.CII_COOR_TBLs,
                        r1 => r1.EL_FROM,
                        r2 => r2.COOR_NODE,
                        (r1, r2) => new { r1.EL_FROM, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r1.EL_TO })
                        .FirstOrDefault();
                    if (t != null)
                    {
                        if (physicalNodes.Contains(t.EL_FROM))
                        {
                            NODE1 = nn;
                            // The FROM node of the element found is the neighbour, since its
                            // coordinates give the dimension's other endpoint.
                            if (NODE1 == t.EL_TO)
                            {
                                NODE2 = t.EL_FROM;
                            }
                            else
                            {
                                NODE2 = t.EL_FROM;
                            }
                            // A pair already in dIM_3Ds in either order is not drawn again, so two
                            // changed nodes that face each other share one dimension.
                            var hhD = dIM_3Ds
                            .Where(r => ((r.NODE1 == NODE1 && r.NODE2 == NODE2) || (r.NODE1 == NODE2 && r.NODE2 == NODE1)))
                            .FirstOrDefault();
                            if (hhD == null)
                            {
                                var pt1 = new Point3D(cood.COOR_X9 * EL_PRITERO.GPS, cood.COOR_Y9 * EL_PRITERO.GPS, cood.COOR_Z9 * EL_PRITERO.GPS);
                                var pt2 = new Point3D(t.COOR_X9 * EL_PRITERO.GPS, t.COOR_Y9 * EL_PRITERO.GPS, t.COOR_Z9 * EL_PRITERO.GPS);

                                string erroMSG = "";
                                // The new dimension goes into dIM_3Ds at once, so later nodes in
                                // this loop see it in the pair check.
                                var DIM = new DIM_3D(NODE1, NODE2, pt1, pt2, NPS, 1, true, false, sReport, ref erroMSG);
                                dIM_3Ds.Add(DIM);

                                // Mesh parts, texts and leader lines are all added to SortViewPort
                                // only.
                                foreach (var thhh in DIM.V3Ds)
                                {
                                    SortViewPort.Children.Add(thhh);
                                }
                                foreach (var ht in DIM.T_V3Ds)
                                {
                                    SortViewPort.Children.Add(ht);
                                    if (ht.LeaderLine != null)
                                    {
                                        SortViewPort.Children.Add(ht.LeaderLine);
                                    }
                                }
                            }
                            // The walk stops at the first physical node even when its dimension
                            // already existed, so each side yields at most one dimension per
                            // changed node.
                            break;
                        }
                    }
                }
                // Forward walk from the element after the starting one up to the highest EL_ID,
                // using each element's TO node; the first physical TO node becomes NODE2,
                // mirroring the backward walk.
                for (int i = IDpiping + 1; i <= sReport.CII_EL_TBLs.Max(r => r.EL_ID); i++)
                {
                    var t = sReport.CII_EL_TBLs
                        .Where(r => r.EL_ID == i)
                        .Join(sReport.CII_COOR_TBLs,
                        r1 => r1.EL_TO,
                        r2 => r2.COOR_NODE,
                        (r1, r2) => new { r1.EL_TO, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9 })
                        .FirstOrDefault();
                    if (t != null)
                    {
                        if (physicalNodes.Contains(t.EL_TO))
                        {
                            NODE1 = nn;
                            NODE2 = t.EL_TO;
                            var hhD = dIM_3Ds
                            .Where(r => ((r.NODE1 == NODE1 && r.NODE2 == NODE2) || (r.NODE1 == NODE2 && r.NODE2 == NODE1)))
                            .FirstOrDefault();
                            if (hhD == null)
                            {
                                var pt1 = new Point3D(cood.COOR_X9 * EL_PRITERO.GPS, cood.COOR_Y9 * EL_PRITERO.GPS, cood.COOR_Z9 * EL_PRITERO.GPS);
                                var pt2 = new Point3D(t.COOR_X9 * EL_PRITERO.GPS, t.COOR_Y9 * EL_PRITERO.GPS, t.COOR_Z9 * EL_PRITERO.GPS);

                                string erroMSG = "";
                                var DIM = new DIM_3D(NODE1, NODE2, pt1, pt2, NPS, 1, true, false, sReport, ref erroMSG);
                                dIM_3Ds.Add(DIM);

                                foreach (var thhh in DIM.V3Ds)
                                {
                                    SortViewPort.Children.Add(thhh);
                                }
                                foreach (var ht in DIM.T_V3Ds)
                                {
                                    SortViewPort.Children.Add(ht);
                                    if (ht.LeaderLine != null)
                                    {
                                        SortViewPort.Children.Add(ht.LeaderLine);
                                    }
                                }
                            }
                            // Same stop rule as the backward walk.
                            break;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Discards every existing node label, then rebuilds labels for rest nodes and for bends
        /// touching no rest node, adding each to nODE_3Ds and SortViewPort.
        /// </summary>
        public void Show_Node_Numbers()
        {
            if (sReport == null) return;

            // Search radius for a nearby column beam: 6000 when COOR_UNIT_L is mm and 240
            // otherwise, before scaling by GPS. This test reads COOR_UNIT_L, whereas the gap
            // offsets below are chosen from EL_PRITERO.UNIT_L.
            double len1 = ((COOR_UNIT_L == Unit_Ls.mm) ? 6000 : 240) * EL_PRITERO.GPS;

            // Removing from both viewports covers labels added to either before nODE_3Ds is
            // cleared and loses track of them.
            foreach (var t3d in nODE_3Ds)
            {
                MainViewPort.Children.Remove(t3d.T_V3D);
                SortViewPort.Children.Remove(t3d.T_V3D);

                if (t3d.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(t3d.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(t3d.T_V3D.LeaderLine);
                }

            }

            nODE_3Ds.Clear();

            var restNODEs = sReport.RestNodes;

            // Join yields one row per match, so a rest node listed twice gets two labels and a
            // rest node without a coordinate row gets none.
            var coor_Rests = restNODEs.Join(sReport.CII_COOR_TBLs,
                        r1 => r1,
                        r2 => r2.COOR_NODE,
                        (r1, r2) => r2);



            foreach (var r1 in coor_Rests)
            {
                double gap = 0;
                // Rigid supports with zero weight get a fixed small offset: 1 in inch
                // models, 25.4 otherwise, scaled by GPS.
                if (sReport.RBwithZeroWgtNodes.Contains(r1.COOR_NODE))
                {
                    gap = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25.4) * EL_PRITERO.GPS;
                }
                else
                {
                    // Otherwise the offset is the OD looked up from the reference nominal size; in
                    // inch models it is divided by 25.4, so 10.75 becomes about 0.42 before
                    // scaling.
                    var s1 = r1.COOR_REF_PSIZEN.ToString().ODfromNPS();

                    if (s1.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            gap = s1.ToDouble() / 25.4 * EL_PRITERO.GPS;
                        else
                            gap = s1.ToDouble() * EL_PRITERO.GPS;
                    }
                    else
                    {
                        // When the size lookup gives no number, the offset falls back to the
                        // widest element at the node; with no such element it stays 0.
                        var pip = sReport.CII_EL_TBLs
                               .Where(r => r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE)
                               .OrderByDescending(r => r.EL_OD)
                               .FirstOrDefault();
                        if (pip != null)
                        {
                            gap = pip.EL_OD * EL_PRITERO.GPS;
                        }
                    }
                }

                // Picks the nearest column beam whose PT1 lies within len1 of the node, measured
                // in the X-Z plane with Y set to 0 on both sides.
                var beamNear = colBEAM_3Ds
                    .Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_Z9 * EL_PRITERO.GPS) < len1)
                    .OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_Z9 * EL_PRITERO.GPS))
                    .FirstOrDefault();
                // Stays zero when no beam is near, so NODE_3D receives no beam direction.
                Vector3D vn = new Vector3D(0, 0, 0);
                if (beamNear != null)
                {
                    vn = new Vector3D(beamNear.PT1.X - r1.COOR_X9 * EL_PRITERO.GPS, 0, beamNear.PT1.Z - r1.COOR_Z9 * EL_PRITERO.GPS);
                    // Skipping Normalize for a zero vector avoids NaN components when the beam's
                    // PT1 has the same X and Z as the node.
                    if (vn.Length != 0) vn.Normalize();
                }

                // Rest labels pass COOR_VH, the beam direction and false; bend labels below pass a
                // text direction, a zero vector and true in those places.
                var tddd = new NODE_3D(sReport.NorthDir,
                                        r1.COOR_NODE,
                                        r1.COOR_X9 * EL_PRITERO.GPS,
                                        r1.COOR_Y9 * EL_PRITERO.GPS,
                                        r1.COOR_Z9 * EL_PRITERO.GPS,
                                        gap,
                                        r1.COOR_VH,
                                        vn,
                                        false,
                                        1,
                                        sReport.BendNodes, sReport);
                nODE_3Ds.Add(tddd);
                SortViewPort.Children.Add(tddd.T_V3D);

                if (tddd.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(tddd.T_V3D.LeaderLine);
                }
            }

            // Bends whose reference node or any of their three bend nodes is a rest node are
            // collected so their labels can be left out below.
            var bendIDswithSupport = sReport.CII_BEND_TBLs
                    .Where(r => restNODEs.Contains(r.BEND_REF_NODE) || restNODEs.Contains(r.BEND_NODE1) || restNODEs.Contains(r.BEND_NODE2) || restNODEs.Contains(r.BEND_NODE3))
                    .Select(r => r.BEND_ID)
                    .ToList();

            // Pairs each remaining bend element with the coordinates of its TO node and with the
            // element whose EL_REF_SORT is one higher. VX2..VZ2 hold the bend element's own
            // direction and VX1..VZ1 the following element's. Inner joins drop a bend with no
            // coordinate row or no following element.
            var coor_bends = sReport.CII_EL_TBLs
                .Where(r => r.EL_BENDAUX > 0 && !bendIDswithSupport.Contains(r.EL_BENDAUX))
                .Join(sReport.CII_COOR_TBLs,
                        r1 => r1.EL_TO,
                        r2 => r2.COOR_NODE,
                        (r1, r2) => new { r1, r2 })
                .Join(sReport.CII_EL_TBLs,
                        a => a.r1.EL_REF_SORT + 1,
                        r3 => r3.EL_REF_SORT,
                        (a, r3) => new { a, r3 })
                .OrderBy(a => a.a.r1.EL_ID)
                .Select(a => new
                {
                    NODE = a.a.r1.EL_TO,
                    a.a.r1.EL_OD,
                    VX2 = a.a.r1.EL_REF_VX,
                    VY2 = a.a.r1.EL_REF_VY,
                    VZ2 = a.a.r1.EL_REF_VZ,
                    a.a.r2.COOR_X9,
                    a.a.r2.COOR_Y9,
                    a.a.r2.COOR_Z9,
                    a.a.r2.COOR_VH,
                    VX1 = a.r3.EL_REF_VX,
                    VY1 = a.r3.EL_REF_VY,
                    VZ1 = a.r3.EL_REF_VZ
                });

            foreach (var r1 in coor_bends)
            {
                // The offset is the bend element's own OD scaled by GPS, with no inch conversion
                // unlike the rest labels.
                var gap = r1.EL_OD * EL_PRITERO.GPS;
                Vector3D v_TX;
                // Chooses a horizontal label direction by zeroing Y. Example: bend element (1,0,0)
                // followed by (0,1,0) has |VY1| = 1, so v_TX = (-1,0,0), the reversed incoming
                // direction; bend element (0,0,1) followed by (1,0,0) fails both tests and takes
                // (1,0,0) from the following element.
                if (Math.Abs(r1.VY1) > 0.5 || r1.VZ2 < -0.5)
                {
                    v_TX = new Vector3D(-r1.VX2, 0, -r1.VZ2);
                }
                else
                {
                    v_TX = new Vector3D(r1.VX1, 0, r1.VZ1);
                }
                var t1 = new NODE_3D(sReport.NorthDir,
                                            r1.NODE,
                                            r1.COOR_X9 * EL_PRITERO.GPS,
                                            r1.COOR_Y9 * EL_PRITERO.GPS,
                                            r1.COOR_Z9 * EL_PRITERO.GPS,
                                            gap,
                                            v_TX,
                                            new Vector3D(0, 0, 0),
                                            true,
                                            1,
                                            sReport.BendNodes,
                                            sReport);
                nODE_3Ds.Add(t1);
                // Like the rest labels, bend labels and their leader lines go only to
                // SortViewPort.
                SortViewPort.Children.Add(t1.T_V3D);

                if (t1.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Add(t1.T_V3D.LeaderLine);
                }
            }

        }
    }
}
