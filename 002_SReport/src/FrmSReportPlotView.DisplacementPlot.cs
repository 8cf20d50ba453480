/*
 * Draws three overlays of a piping stress report into the 3D scene: transparent steel column
 * pieces with dimensions at rest-support nodes, labelled thermal displacement markers at bend and
 * load nodes, and a translucent deformed copy of the piping. Each method first removes from both
 * MainViewPort and SortViewPort the visuals that its backing list (colBEAM_3Ds, dIM_3Ds, dISPL_3Ds
 * or sReport.EL_PRITEROHs) records, then empties the list, rebuilds from sReport and adds new
 * visuals to SortViewPort only. Those lists are the only record of what was drawn, so any visual
 * added to a viewport must also be kept in its list or a later call cannot remove it.
 */
using RalleTro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Ex = RalleTro.Extensions;
using St = RalleTro.Steel;
using To = RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// FrmSReportPlotView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReportPlotView : System.Windows.Window
    {

        /// <summary>
        /// For each distinct rest node, finds the nearest member in StrSteels and draws a
        /// transparent column piece around the node's height; when the plan direction from node to
        /// column lies along X or Z, it also adds a dimension between them.
        /// </summary>
        void Show_Columns()
        {
            foreach (St.SteelMember3D ii in colBEAM_3Ds)
            {
                MainViewPort.Children.Remove(ii.V3D);
                SortViewPort.Children.Remove(ii.V3D);
                MainViewPort.Children.Remove(ii.T_V3D);
                SortViewPort.Children.Remove(ii.T_V3D);
            }
            colBEAM_3Ds.Clear();
            // Only dimension entries flagged IsforColumn are removed here, so other entries
            // sharing dIM_3Ds stay on screen.
            foreach (To.DIM_3D il in dIM_3Ds.Where(r => r.IsforColumn))
            {
                foreach (HelixToolkit.Wpf.MeshElement3D ij in il.V3Ds)
                {
                    MainViewPort.Children.Remove(ij);
                    SortViewPort.Children.Remove(ij);
                }
                foreach (Ex.TextVisual3D_JS ik in il.T_V3Ds)
                {
                    MainViewPort.Children.Remove(ik);
                    SortViewPort.Children.Remove(ik);
                }
            }
            dIM_3Ds.RemoveAll(r => r.IsforColumn);
            if (sReport == null) return;
            var SickedNodes = sReport.RestNodes;

            var restLegDictionary = new List<string>();

            // len1 is the plan search radius and DimOffset the half-height of the drawn column
            // piece: 240 and 40 for inch coordinates, 6000 and 1000 for any other unit.
            double len1 = (sReport.COOR_UNIT_L == To.Unit_Ls.inch ? 240 : 6000);
            double DimOffset = (sReport.COOR_UNIT_L == To.Unit_Ls.inch ? 40 : 1000);
            double temp2E1, temp2N1, temp2U1, temp2E2, temp2N2, temp2U2;
            temp2E1 = 0;
            temp2N1 = 0;
            temp2U1 = 0;
            temp2E2 = 0;
            temp2N2 = 0;
            temp2U2 = 0;
            // Fills the three shift values by reference; only the east and up shifts are used
            // below, where they are added to the steel X1 and Z1 before scaling by GPS.
            To.CII_COOR_TBL.ReturnShiftXYZ(ref temp2E2, ref temp2N2, ref temp2U2);

            // Ecnt numbers the steel nodes in sequence, two per column piece: the first match gets
            // nodes 1 and 2, the second gets 3 and 4.
            int Ecnt = 0;
            foreach (var nODE in SickedNodes.Distinct())
            {
                // Distance is measured in plan only, because both Y arguments are 0, and the node
                // must lie strictly between the member's Y1 and Y2. The orderby picks the closest
                // qualifying member, and no match gives null, which skips the node.
                var lv = (from lv1 in sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE)
                          from lv2 in StrSteels
                          where To.MyFunctions.Dis(lv1.COOR_X, 0, lv1.COOR_Z,
                              lv2.X1, 0, lv2.Z1) < len1
                              && lv1.COOR_Y > lv2.Y1
                              && lv1.COOR_Y < lv2.Y2
                          orderby To.MyFunctions.Dis(lv1.COOR_X, 0, lv1.COOR_Z,
                              lv2.X1, 0, lv2.Z1)
                          select new
                          { lv1.COOR_NODE, lv1.COOR_REF_PSIZEN, lv1.COOR_Y, lv1.COOR_X9, lv1.COOR_Y9, lv1.COOR_Z9, lv2.Name, lv1.COOR_VH, lv2.X1, lv2.Z1, lv2.East1, lv2.North1, lv2.Elev1, lv2.East2, lv2.North2, lv2.Elev2, lv2.ID, lv2.Size, lv2.BetaDeg }).FirstOrDefault();
                if (lv == null) continue;
                Point3D EP1 = new Point3D((lv.X1 + temp2E2)
                    * To.EL_PRITERO.GPS,
                    (lv.COOR_Y9 - DimOffset)
                    * To.EL_PRITERO.GPS, (lv.Z1 + temp2U2) * To.EL_PRITERO.GPS);
                Point3D EP2 = new Point3D((lv.X1 + temp2E2)
                    * To.EL_PRITERO.GPS,
                    (lv.COOR_Y9 + DimOffset)
                    * To.EL_PRITERO.GPS, (lv.Z1 + temp2U2) * To.EL_PRITERO.GPS);

                Ecnt += 1;
                // The column piece spans COOR_Y ± DimOffset in raw model units. For example, a
                // node at Y = 3000 with DimOffset 1000 gives nodes at 2000 and 4000.
                St.SteelNode aSteelNode1 = new St.SteelNode { No = Ecnt, CoordPoint = new System.Windows.Media.Media3D.Point3D(lv.X1, (lv.COOR_Y - DimOffset), lv.Z1) };
                Ecnt += 1;
                St.SteelNode aSteelNode2 = new St.SteelNode { No = Ecnt, CoordPoint = new System.Windows.Media.Media3D.Point3D(lv.X1, (lv.COOR_Y + DimOffset), lv.Z1) };

                var aNew = new St.SteelMember3D(sReport.NorthDir, lv.ID, lv.Name, lv.Size, aSteelNode1, aSteelNode2, St.BeamTypes.Column, lv.BetaDeg, false, false, isTransparent:true);
                colBEAM_3Ds.Add(aNew);
                SortViewPort.Children.Add(aNew.V3D);
                // restLegDictionary is rebuilt on every call, so each steel name gets its label
                // only once per redraw even when several nodes match the same member.
                if (!restLegDictionary.Contains(lv.Name))
                {
                    SortViewPort.Children.Add(aNew.T_V3D);
                    restLegDictionary.Add(lv.Name);
                }


                // 화살표 처리...
                EP1 = new Point3D(lv.COOR_X9 * To.EL_PRITERO.GPS, (lv.COOR_Y9) * To.EL_PRITERO.GPS, (lv.COOR_Z9) * To.EL_PRITERO.GPS);
                EP2 = new Point3D((lv.X1 + temp2E2) * To.EL_PRITERO.GPS, (lv.COOR_Y9) * To.EL_PRITERO.GPS,
                  (lv.Z1 + temp2U2) * To.EL_PRITERO.GPS);

                var aV3DM = Point3D.Subtract(EP1, EP2);
                aV3DM.Normalize();
                // A dimension is drawn only when the unit direction lies within about 8° of the X
                // or Z axis (a component above 0.99, and arccos 0.99 ≈ 8.1°).
                if (Math.Abs(aV3DM.X) > 0.99 || Math.Abs(aV3DM.Z) > 0.99)
                {
                    // For mm reports the pipe size is multiplied by 25.4, so 6 becomes 152.4; the
                    // result is then scaled by GPS.
                    double LL = (sReport.COOR_UNIT_L == To.Unit_Ls.mm ? lv.COOR_REF_PSIZEN * 25.4 :
                        lv.COOR_REF_PSIZEN) * To.EL_PRITERO.GPS;
                    var vCOOR_VH = new Vector3D(lv.COOR_VH.X, lv.COOR_VH.Y, lv.COOR_VH.Z);
                    // A zero-length COOR_VH is replaced by (1, 0, 0), so DIM_3D always receives a
                    // nonzero reference direction.
                    var vCOOR_VH_Final = vCOOR_VH.Length == 0 ? new Vector3D(1, 0, 0) : vCOOR_VH;
                    var aDim3D = new To.DIM_3D(EP1, EP2, LL,
                        1, vCOOR_VH_Final, false) { IsforColumn = true };
                    dIM_3Ds.Add(aDim3D);

                    foreach (HelixToolkit.Wpf.MeshElement3D ij in aDim3D.V3Ds)
                    {
                        SortViewPort.Children.Add(ij);
                    }
                    foreach (Ex.TextVisual3D_JS ik in aDim3D.T_V3Ds)
                    {
                        SortViewPort.Children.Add(ik);
                    }
                }

            }

        }
        /// <summary>
        /// Calculated Thermal Displacement Plot을 보여줍니다.
        /// </summary>
        public void Show_Displ_Plot()
        {
            // Text visuals may carry a separate LeaderLine visual, which must be removed as well
            // or it stays on screen.
            foreach (To.DISPL_3D ij in dISPL_3Ds)
            {
                foreach (HelixToolkit.Wpf.MeshElement3D ik in ij.V3Ds)
                {
                    MainViewPort.Children.Remove(ik);
                    SortViewPort.Children.Remove(ik);
                }
                foreach (Ex.TextVisual3D_JS il in ij.T_V3Ds)
                {
                    MainViewPort.Children.Remove(il);
                    SortViewPort.Children.Remove(il);
                    if (il.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(il.LeaderLine);
                        SortViewPort.Children.Remove(il.LeaderLine);
                    }
                }
            }
            dISPL_3Ds.Clear();


            if (sReport == null) return;
            // "inch." is replaced before "in.". The result is compared only with "mm" to choose
            // rounding: whole numbers for mm, one decimal for every other unit.
            var distUnit = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");
            var nodes_Interest = new List<int>();
            // Bend reference nodes are kept apart because they also set the bend flag passed to
            // each DISPL_3D.
            var oCodinate_Nodes1 = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
            nodes_Interest.AddRange(oCodinate_Nodes1);
            nodes_Interest.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());

            // Displacement rows with no coordinate row give a null r2 in the left join and are
            // skipped, since they have no position to plot.
            var aD = from r1 in sReport.DISPLACEMENTS_TBLs.Where(r => r.CNODE == 0 && nodes_Interest.Contains(r.NODE))
                     join r3D in sReport.CII_COOR_TBLs on r1.NODE equals r3D.COOR_NODE into tmp1
                     from r2 in tmp1.DefaultIfEmpty()
                     where r2 != null
                     select new { r1, VH = r2.COOR_VH };
            foreach (var ii in aD)
            {
                var tmpNode = ii.r1.NODE;
                // Skewed pipes, other than flat-turn elbows, use the precomputed axial and lateral
                // magnitudes; every other node uses the global X and Z components.
                if (ii.r1.IsSkewed && ii.r1.IsFlatTurnElbow == false)
                {
                    double tmpX = 0, tmpZ = 0, TmpY = 0;
                    // These magnitudes are compared without Abs, so a value below its limit stays
                    // 0 and is not shown.
                    if (ii.r1.DA_MAX >= To.DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                    {
                        tmpX = Math.Round(ii.r1.DA_MAX, distUnit == "mm" ? 0 : 1);
                    }
                    if (ii.r1.DL_MAX >= To.DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                    {
                        tmpZ = Math.Round(ii.r1.DL_MAX, distUnit == "mm" ? 0 : 1);
                    }
                    if (ii.r1.DY_LIFTOFF >= To.DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        TmpY = Math.Round(ii.r1.DY_LIFTOFF, distUnit == "mm" ? 0 : 1);
                    }
                    // A node is skipped only when all three shown values are zero, which includes
                    // values that round to zero.
                    if (tmpX == 0 && tmpZ == 0 && TmpY == 0) continue;

                    // First() cannot fail here, because the join above kept only nodes that have a
                    // coordinate row.
                    var COOR1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == tmpNode).First();
                    // tmpVECO is the pipe direction in plan, and tmpVEDC is that direction turned
                    // 90° in plan. For example, VH = (0.7, 0, 0.7) with a displacement of (−3, 0,
                    // −1) gives an axial dot product of −2.8, so tmpX is negated. The lateral dot
                    // product with (−0.7, 0, 0.7) is 1.4, so tmpZ stays positive.
                    var tmpVECO = new Vector3D(COOR1.COOR_VH.X,
                            0, COOR1.COOR_VH.Z);
                    var tmpVEDC = new Vector3D(-COOR1.COOR_VH.Z,
                        0, COOR1.COOR_VH.X);
                    var tmpV_DELOAD = new Vector3D(ii.r1.DX_MAX, 0, ii.r1.DZ_MAX);
                    if (Vector3D.DotProduct(tmpVECO, tmpV_DELOAD) < 0) tmpX = -tmpX;
                    if (Vector3D.DotProduct(tmpVEDC, tmpV_DELOAD) < 0) tmpZ = -tmpZ;

                    // tmpX and tmpZ are passed by reference, so this call may change their signs
                    // again after the dot-product test.
                    To.DISPLACEMENTS_TBL.UpdateDADLwithSign(ii.r1.COOR_TBL.COOR_VH,
                        ii.r1.DX_MAX, ii.r1.DZ_MAX, ref tmpX, ref tmpZ);

                    // true marks the skewed case, and the second argument tells DISPL_3D whether
                    // the node is a bend reference node.
                    var DIM_3D1 = new To.DISPL_3D(tmpNode, oCodinate_Nodes1.Contains(tmpNode),
                        sReport.CII_EL_TBLs,
                        sReport.CII_COOR_TBLs,
                        true, tmpX, tmpZ, TmpY, 1, sReport);
                    dISPL_3Ds.Add(DIM_3D1);

                    foreach (HelixToolkit.Wpf.MeshElement3D ij in DIM_3D1.V3Ds)
                    {
                        SortViewPort.Children.Add(ij);
                    }
                    foreach (Ex.TextVisual3D_JS ik in DIM_3D1.T_V3Ds)
                    {
                        SortViewPort.Children.Add(ik);
                        if (ik.LeaderLine != null)
                        {
                            SortViewPort.Children.Add(ik.LeaderLine);
                        }
                    }
                }
                else
                {
                    double tmpX = 0, tmpZ = 0, TmpY = 0;
                    // Since && binds tighter than ||, each component is tested against the axial
                    // limit when the pipe runs within about 8° of that axis, and against the
                    // lateral limit otherwise. Magnitudes are compared but the rounded value keeps
                    // its sign: with VH.X = 1, a DX_MAX of −3.4 mm passing the axial limit gives
                    // tmpX = −3.
                    if (Ex.DoubleExtensions.Abs(ii.VH.X) > 0.99 && Ex.DoubleExtensions.Abs(ii.r1.DX_MAX) >= To.DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement
                        || (Ex.DoubleExtensions.Abs(ii.VH.X) <= 0.99 && Ex.DoubleExtensions.Abs(ii.r1.DX_MAX) >= To.DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                    {
                        tmpX = Math.Round(ii.r1.DX_MAX, distUnit == "mm" ? 0 : 1);
                    }
                    if (Ex.DoubleExtensions.Abs(ii.VH.Z) > 0.99 && Ex.DoubleExtensions.Abs(ii.r1.DZ_MAX) >= To.DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement
                        || (Ex.DoubleExtensions.Abs(ii.VH.Z) <= 0.99 && Ex.DoubleExtensions.Abs(ii.r1.DZ_MAX) >= To.DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                    {
                        tmpZ = Math.Round(ii.r1.DZ_MAX, distUnit == "mm" ? 0 : 1);
                    }
                    // Lift-off is compared signed, as in the skewed branch.
                    if (ii.r1.DY_LIFTOFF >= To.DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        TmpY = Math.Round(ii.r1.DY_LIFTOFF, distUnit == "mm" ? 0 : 1);
                    }
                    if (tmpX == 0 && tmpZ == 0 && TmpY == 0) continue;
                    var aDISPL_3D = new To.DISPL_3D(tmpNode, oCodinate_Nodes1.Contains(tmpNode), sReport.CII_EL_TBLs
                        , sReport.CII_COOR_TBLs, false,
                        tmpX, tmpZ, TmpY, 1, sReport);
                    dISPL_3Ds.Add(aDISPL_3D);

                    foreach (HelixToolkit.Wpf.MeshElement3D ij in aDISPL_3D.V3Ds)
                    {
                        SortViewPort.Children.Add(ij);
                    }
                    foreach (Ex.TextVisual3D_JS ik in aDISPL_3D.T_V3Ds)
                    {
                        SortViewPort.Children.Add(ik);
                        if (ik.LeaderLine != null)
                        {
                            SortViewPort.Children.Add(ik.LeaderLine);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Plot Deformed 화면을 보여줍니다.
        /// </summary>
        /// <param name="isEachCaseAvailable"></param>
        public void Show_HotDefromed_Plot(bool isEachCaseAvailable)
        {
            #region 2. Model 3D 그리기
            // This check comes before the removal, so when sReport is null the existing deformed
            // visuals stay on screen.
            if (sReport == null) return;

            foreach (To.EL_PRITERO EL30 in sReport.EL_PRITEROHs)
            {
                MainViewPort.Children.Remove(EL30.V3D);
                SortViewPort.Children.Remove(EL30.V3D);
            }
            // The emptied list is passed as the last argument below, and ReturnDeformedPiping
            // fills it with the new deformed elements.
            sReport.EL_PRITEROHs.Clear();

            // With isEachCaseAvailable, the load case selected in FrmHotDeformedCase.TCase is
            // drawn from OUTPUT_DISPLACEMENTS_TBLs; otherwise DISPLACEMENTS_TBLs is used with
            // DisShapeFactorCold.
            if (isEachCaseAvailable)
                To.EL_PRITERO.ReturnDeformedPiping(sReport.EL_3DMs,
                    FrmHotDeformedCase.TCase,
                    sReport.OUTPUT_DISPLACEMENTS_TBLs,
                    sReport.JOBNAME,
                    sReport.EL_PRITEROHs);
            else
                To.EL_PRITERO.ReturnDeformedPiping(sReport.EL_3DMs,
                    sReport.DISPLACEMENTS_TBLs,
                    sReport.JOBNAME,
                    To.EL_PRITERO.DisShapeFactorCold,
                    sReport.EL_PRITEROHs);


            // One brush, LightSkyBlue with transparency 50, is shared by every deformed element.
            var brushGray50 = Ex.BrushExtensions.ApplyTranspancy(System.Windows.Media.Brushes.LightSkyBlue, 50);
            foreach (To.EL_PRITERO EL30 in sReport.EL_PRITEROHs)
            {
                EL30.DColor = brushGray50;
                // Element shape별로 처리(Pipe, Valve, Reducer, ExpJoint, Flange, Elbow
                var elm = EL30.V3D;

                // Types are matched exactly with GetType(), so a subclass of one of these mesh
                // types falls through to the final branch.
                if (elm.GetType() == typeof(To.MeshElbow3D))
                {
                    To.MeshElbow3D ELB3D = (To.MeshElbow3D)elm;
                    ELB3D.Create();
                    ELB3D.Fill = brushGray50;
                }
                else if (elm.GetType() == typeof(To.MeshFlange3D))
                {
                    To.MeshFlange3D FL3D = (To.MeshFlange3D)elm;
                    FL3D.Create();
                    FL3D.Fill = brushGray50;
                }
                else if (elm.GetType() == typeof(To.MeshValve3D))
                {
                    To.MeshValve3D EV3D = (To.MeshValve3D)elm;
                    EV3D.Create();
                    EV3D.Fill = brushGray50;
                }
                else if (elm.GetType() == typeof(To.MeshReducer3D))
                {
                    To.MeshReducer3D RD3D = (To.MeshReducer3D)elm;
                    RD3D.Create();
                    RD3D.Fill = brushGray50;
                }
                else if (elm.GetType() == typeof(To.MeshExpJoint3D))
                {
                    To.MeshExpJoint3D EJ3D = (To.MeshExpJoint3D)elm;
                    EJ3D.Create();
                    EJ3D.Fill = brushGray50;
                }
                else
                {
                    // Any element not matched above is cast to MeshPipe3D, so an element of
                    // another unrelated type throws InvalidCastException.
                    To.MeshPipe3D PPE3D = (To.MeshPipe3D)elm;
                    PPE3D.Create();
                    PPE3D.Fill = brushGray50;
                }
                // Elements are added to SortViewPort only, while the removal at the top clears
                // both viewports.
                SortViewPort.Children.Add(elm);
            }
            #endregion

        }

    }
}
