/*
 * Rebuilds two 3D overlays in the tower view from the analysis reports of the selected files:
 * dimensions for changed bends and displacement markers. Each method first takes its previous
 * visuals out of both MainViewPort and SortViewPort, then rebuilds its shared list (dIM_3Ds or
 * dISPL_3Ds) and adds the new visuals to SortViewPort only. Dimensions run from each changed bend
 * to the nearest node of interest before and after it in element-ID order. Displacement markers
 * are built for bend and load nodes that lie inside the plan window of a TowerDefineTable. Both
 * methods return without clearing anything when no selected file carries a report.
 */
using System;
using System.Windows;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Linq;
using RalleTro;

namespace SPDFViewer
{

    public partial class FrmMangeTower : Window
    {

        /// <summary>
        /// Replaces only the dIM_3Ds entries flagged IsforChange; other dimensions in the list and
        /// their visuals are left untouched. Each changed bend gets at most one new dimension
        /// looking backwards and one looking forwards through the element table.
        /// </summary>
        private void Show_Changed_Dims_forSystemView()
        {
            // Returns before any cleanup, so when no selected file has an sReport, changed-bend
            // dimensions from an earlier call stay in the view.
            if (SelsPDFs.Where(r => r.sReport != null).Count() == 0) return;

            // Scale factor handed to DIM_3D: 25.4 when EL_PRITERO.UNIT_L is METER, otherwise 1.
            double unitConv = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;

            // Visuals are removed from both viewports because they may sit in either; a Remove for
            // a child that is absent does nothing.
            foreach (var item in dIM_3Ds.Where(r => r.IsforChange))
            {
                foreach (var meshEle in item.V3Ds)
                {
                    MainViewPort.Children.Remove(meshEle);
                    SortViewPort.Children.Remove(meshEle);
                }
                foreach (var meshEle in item.T_V3Ds)
                {
                    MainViewPort.Children.Remove(meshEle);
                    SortViewPort.Children.Remove(meshEle);
                    if (meshEle.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(meshEle.LeaderLine);
                        SortViewPort.Children.Remove(meshEle.LeaderLine);
                    }
                }
            }
            // Done after the removal loops, because removing from dIM_3Ds while the Where query
            // above is enumerating it would throw.
            dIM_3Ds.RemoveAll(r => r.IsforChange);

            foreach (SPDF SelPDF in SelsPDFs.Where(r => r.sReport != null))
            {
                int NODE1 = 0, NODE2 = 0;
                SReport sReport = SelPDF.sReport;
                // A bend is identified by the FROM node of each element with a bend (EL_BENDAUX).
                var bendNodes = sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).Select(r => r.EL_FROM).ToList();
                var change_Bends = RalleTro.SPDF.GetChangedBends(sReport.COOR_UNIT_L, bendNodes, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, SelPDF);
                // Distinct nodes that have a coordinate row. The filter below uses it to skip
                // changed bends without coordinates, where the First lookup of coordinates would
                // throw.
                var nodeFranNFolds =
                    sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE)
                    .Distinct().ToList();
                // Candidate far ends for a dimension: bend, restraint, junction and end nodes,
                // with duplicates removed.
                List<int> nodes_Interest = new List<int>();
                nodes_Interest.AddRange(bendNodes);
                nodes_Interest.AddRange(sReport.RestNodes);
                nodes_Interest.AddRange(sReport.JunctionNodes);
                nodes_Interest.AddRange(sReport.EndNodes);
                nodes_Interest = nodes_Interest.Distinct().ToList();

                foreach (var change_Bend in change_Bends.Where(r => nodeFranNFolds.Contains(r)))
                {
                    // If several bend elements share this FROM node, the first one in table order
                    // supplies the outside diameter and the element ID that the two searches start
                    // from.
                    var cII_EL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).Where(r1 => r1.EL_FROM == change_Bend).First();
                    double EL_OD = cII_EL_TBL.EL_OD * EL_PRITERO.GPS;
                    int EL_ID = cII_EL_TBL.EL_ID;
                    // Takes the first coordinate row of the bend node. The filter on
                    // nodeFranNFolds guarantees at least one exists.
                    var EL_coor = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == change_Bend)
                     .Select(r => new { X1 = r.COOR_X, Y1 = r.COOR_Y, Z1 = r.COOR_Z, EL_OD = r.COOR_VH.Length }).First();
                    // Walks element IDs backwards from the element before the bend's element and
                    // joins on each element's FROM node. The first node of interest found becomes the other end
                    // of the dimension, and the break keeps it to one dimension in this direction.
                    for (int i = EL_ID - 1; i >= sReport.CII_EL_TBLs.Min(r => r.EL_ID); i--)
                    {
                        // Keeps only elements with both node numbers positive and joins the
                        // element's FROM node to its coordinates; the field named EL_TO here holds
                        // that FROM node. For example, with the bend on element 12, element 11's
                        // FROM node is tested first, then element 10's, and so on down to the
                        // smallest ID.
                        var coor = sReport.CII_EL_TBLs.Where(r => r.EL_ID == i && r.EL_FROM > 0 && r.EL_TO > 0).Join(
                            sReport.CII_COOR_TBLs,
                            cE => cE.EL_FROM,
                            cO => cO.COOR_NODE,
                            (cE, cO) => new { EL_TO = cE.EL_FROM, X2 = cO.COOR_X, Y2 = cO.COOR_Y, Z2 = cO.COOR_Z }
                     )
                     .FirstOrDefault();
                        if (coor != null && nodes_Interest.Contains(coor.EL_TO))
                        {
                            NODE1 = change_Bend; NODE2 = coor.EL_TO;
                            // When a dimension for this node pair already exists, none is added,
                            // but the break below still ends the search, so the pair is never
                            // extended past the first node of interest.
                            DIM_3D dIM_3D = dIM_3Ds.Where(r => r.IsSameNodePair(NODE1, NODE2))
                                .FirstOrDefault();
                            if (dIM_3D == null)
                            {

                                // Coordinates are scaled by EL_PRITERO.GPS, the same factor applied to
                                // the outside diameter above.
                                Point3D p1 = new Point3D(EL_coor.X1 * EL_PRITERO.GPS, EL_coor.Y1 * EL_PRITERO.GPS, EL_coor.Z1 * EL_PRITERO.GPS);
                                Point3D p2 = new Point3D(coor.X2 * EL_PRITERO.GPS, coor.Y2 * EL_PRITERO.GPS, coor.Z2 * EL_PRITERO.GPS);
                                string dimValS = "";
                                // The dimension text returned through dimValS is not used here;
                                // the new object is only stored in dIM_3Ds.
                                DIM_3D d3Dnew = new DIM_3D(NODE1, NODE2, p1, p2, EL_OD, unitConv, true, false, sReport, ref dimValS);
                                dIM_3Ds.Add(d3Dnew);
                            }
                            break;
                        }
                    }
                    // Mirrors the backward search, but joins each element's TO node instead. With
                    // the bend on element 12, element 13's TO node is tested first, up to the
                    // largest ID. The bounds are recomputed on every pass.
                    for (int i = EL_ID + 1; i <= sReport.CII_EL_TBLs.Max(r => r.EL_ID); i++)
                    {
                        var coor = sReport.CII_EL_TBLs.Where(r => r.EL_ID == i && r.EL_FROM > 0 && r.EL_TO > 0).Join(
                            sReport.CII_COOR_TBLs,
                            cE => cE.EL_TO,
                            cO => cO.COOR_NODE,
                            (cE, cO) => new { EL_TO = cE.EL_TO, X2 = cO.COOR_X, Y2 = cO.COOR_Y, Z2 = cO.COOR_Z }
                     )
                     .FirstOrDefault();
                        if (coor != null && nodes_Interest.Contains(coor.EL_TO))
                        {
                            NODE1 = change_Bend; NODE2 = coor.EL_TO;

                            DIM_3D dIM_3D = dIM_3Ds.Where(r => r.IsSameNodePair(NODE1, NODE2))
                                 .FirstOrDefault();
                            if (dIM_3D == null)
                            {
                                Point3D p1 = new Point3D(EL_coor.X1 * EL_PRITERO.GPS, EL_coor.Y1 * EL_PRITERO.GPS, EL_coor.Z1 * EL_PRITERO.GPS);
                                Point3D p2 = new Point3D(coor.X2 * EL_PRITERO.GPS, coor.Y2 * EL_PRITERO.GPS, coor.Z2 * EL_PRITERO.GPS);
                                string dimValS = "";
                                DIM_3D d3Dnew = new DIM_3D(NODE1, NODE2, p1, p2, EL_OD, unitConv, true, false, sReport, ref dimValS);
                                dIM_3Ds.Add(d3Dnew);
                            }
                            break;
                        }
                    }
                }
            }
            // Every IsforChange entry was removed earlier, so this attaches only the dimensions
            // created in this call, and only to SortViewPort.
            foreach (var item in dIM_3Ds.Where(r => r.IsforChange))
            {
                foreach (var meshEle in item.V3Ds)
                {
                    SortViewPort.Children.Add(meshEle);
                }
                foreach (var meshEle in item.T_V3Ds)
                {
                    SortViewPort.Children.Add(meshEle);
                    if (meshEle.LeaderLine != null) SortViewPort.Children.Add(meshEle.LeaderLine);
                }
            }
        }
        /// <summary>
        /// Rebuilds every displacement marker for the nodes inside the X1..X2 and Z1..Z2 window of
        /// _towerDefineTable; Y is not checked. Unlike the dimension method, the whole dISPL_3Ds
        /// list is cleared, not a flagged subset.
        /// </summary>
        public void Show_Displ_Plot(TowerDefineTable _towerDefineTable)
        {
            if (SelsPDFs.Where(r => r.sReport != null).Count() == 0) return;
            foreach (var item in dISPL_3Ds)
            {
                foreach (var meshEle in item.V3Ds)
                {
                    MainViewPort.Children.Remove(meshEle);
                    SortViewPort.Children.Remove(meshEle);
                }
                foreach (var meshEle in item.T_V3Ds)
                {
                    MainViewPort.Children.Remove(meshEle);
                    SortViewPort.Children.Remove(meshEle);
                    if (meshEle.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(meshEle.LeaderLine);
                        SortViewPort.Children.Remove(meshEle.LeaderLine);
                    }
                }
            }

            dISPL_3Ds.Clear();

            foreach (var sReport in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var allNodes = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // Normalises the unit label. Only an exact "mm" afterwards makes the rounding
                // below go to whole numbers; any other label rounds to one decimal. For example,
                // 12.46 mm becomes 12, and 0.46 in becomes 0.5.
                string displUnits = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");
                var nodeBends = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
                List<int> nodes_Interest = new List<int>();
                nodes_Interest.AddRange(nodeBends);
                nodes_Interest.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());
                // Narrows bend and load nodes to those with a coordinate row inside the window,
                // bounds inclusive. A node with no coordinate row drops out here.
                nodes_Interest =
                    sReport.CII_COOR_TBLs.Where(r => nodes_Interest.Contains(r.COOR_NODE) &&
                      r.COOR_X >= _towerDefineTable.X1 && r.COOR_X <= _towerDefineTable.X2 &&
                      r.COOR_Z >= _towerDefineTable.Z1 && r.COOR_Z <= _towerDefineTable.Z2)
                    .Select(r => r.COOR_NODE).ToList();

               
                // Joins each displacement row of a node of interest to its coordinate row to pick
                // up the direction vector VH. A node with several coordinate rows yields one item
                // per row.
                var noued = (
                    from r1 in sReport.DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE))
                    join r2 in sReport.CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE
                    select new { r1, VH = r2.COOR_VH }
                 );
                
                foreach (var item in noued)
                {
                    int NODE = item.r1.NODE;
                    // Skewed nodes that are not flat-turn elbows are shown as axial, lateral and
                    // lift-off values. All other nodes are shown as global X, Z and lift-off
                    // values.
                    if (item.r1.IsSkewed && !item.r1.IsFlatTurnElbow)
                    {
                        double deltaAxial_Dim = 0, deltaLatral_Dim = 0, deltaLiftOff_Dim = 0;
                        // A component stays 0 unless it reaches its display limit. A value that
                        // reaches the limit but rounds to 0 (for example 0.4 mm) also counts as
                        // not shown in the check below.
                        if (item.r1.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                        {
                            deltaAxial_Dim = Math.Round(item.r1.DA_MAX, displUnits == "mm" ? 0 : 1);
                        }

                        if (item.r1.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                        {
                            deltaLatral_Dim = Math.Round(item.r1.DL_MAX, displUnits == "mm" ? 0 : 1);
                        }
                        if (item.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            deltaLiftOff_Dim = Math.Round(item.r1.DY_LIFTOFF, displUnits == "mm" ? 0 : 1);
                        }
                        if (deltaAxial_Dim != 0 || deltaLatral_Dim != 0 ||
                            deltaLiftOff_Dim != 0)
                        {
                            // The axial and lateral values are passed by ref, so this call can
                            // rewrite them using the node direction and the signed X and Z maxima
                            // before the marker is built.
                            DISPLACEMENTS_TBL.UpdateDADLwithSign(item.r1.COOR_TBL.COOR_VH,
                               item.r1.DX_MAX, item.r1.DZ_MAX, ref deltaAxial_Dim, ref deltaLatral_Dim);
                            // The true argument here and the false argument in the other branch
                            // are the only difference between the two marker types in these calls.
                            // Both pass scale 1 and the bend flag for the node.
                            DISPL_3D displ3DnewSp = new DISPL_3D(NODE,
                                nodeBends.Contains(NODE),
                                 sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, true,
                                deltaAxial_Dim,
                                deltaLatral_Dim,
                                deltaLiftOff_Dim, 1, sReport, false);
                             dISPL_3Ds.Add(displ3DnewSp);
                            foreach (var meshEle in displ3DnewSp.V3Ds)
                            {
                                SortViewPort.Children.Add(meshEle);
                            }
                            foreach (var meshEle in displ3DnewSp.T_V3Ds)
                            {
                                SortViewPort.Children.Add(meshEle);
                                if (meshEle.LeaderLine != null) SortViewPort.Children.Add(meshEle.LeaderLine);
                            }
                        }
                    }
                    else
                    {
                        double dX = 0, dZ = 0, dY = 0;
                        // When the direction vector is within 0.99 of the X axis, movement along X
                        // is axial and is tested against the axial limit. Otherwise it is tested
                        // against the lateral limit. For example, VH.X = 1.0 applies the axial
                        // limit to |DX_MAX|, while VH.X = 0 applies the lateral limit.
                        if ((RalleTro.Extensions.DoubleExtensions.Abs(item.VH.X) > 0.99
                            &&
RalleTro.Extensions.DoubleExtensions.Abs(item.r1.DX_MAX) >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
||
(RalleTro.Extensions.DoubleExtensions.Abs(item.VH.X) <= 0.99
&&
RalleTro.Extensions.DoubleExtensions.Abs(item.r1.DX_MAX) >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                           )
                        {
                            dX = Math.Round(item.r1.DX_MAX, displUnits == "mm" ? 0 : 1);
                        }
                        // Same test for Z: a direction near the Z axis makes Z movement axial.
                        if ((RalleTro.Extensions.DoubleExtensions.Abs(item.VH.Z) > 0.99
                            &&
RalleTro.Extensions.DoubleExtensions.Abs(item.r1.DZ_MAX) >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
||
(RalleTro.Extensions.DoubleExtensions.Abs(item.VH.Z) <= 0.99
&&
RalleTro.Extensions.DoubleExtensions.Abs(item.r1.DZ_MAX) >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                           )
                        {
                            dZ = Math.Round(item.r1.DZ_MAX, displUnits == "mm" ? 0 : 1);
                        }
                        // Lift-off is compared signed, without Abs, unlike the X and Z maxima.
                        if (item.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dY = Math.Round(item.r1.DY_LIFTOFF, displUnits == "mm" ? 0 : 1);
                        }
                        if (dX != 0 || dZ != 0 || dY != 0)
                        {
                            // Arguments go in the order X, Z, Y, matching the axial, lateral,
                            // lift-off order of the skewed branch.
                            DISPL_3D displ3DnewSp = new DISPL_3D(NODE,
                                nodeBends.Contains(NODE),
                                 sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, false,
                                dX, dZ, dY, 1, sReport, false);
                            dISPL_3Ds.Add(displ3DnewSp);
                            foreach (var meshEle in displ3DnewSp.V3Ds)
                            {
                                SortViewPort.Children.Add(meshEle);
                            }
                            foreach (var meshEle in displ3DnewSp.T_V3Ds)
                            {
                                SortViewPort.Children.Add(meshEle);
                                if (meshEle.LeaderLine != null) SortViewPort.Children.Add(meshEle.LeaderLine);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Context-menu handler that resets the camera to frame the whole model.
        /// </summary>
        private void cmforMainViewPort_CameraReset_Click(object sender, RoutedEventArgs e)
        {
            ZoomAll();
        }

    }
}
