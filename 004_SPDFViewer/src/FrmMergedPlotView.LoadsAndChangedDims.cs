/*
 * Rebuilds two overlays of the merged plot's system view from the selected reports: force labels
 * at loaded nodes and dimension lines at changed bends. Each method first detaches its earlier
 * visuals from MainViewPort and SortViewPort. It then rebuilds them from every selected SPDF whose
 * sReport is set, scales coordinates by EL_PRITERO.GPS, and attaches the results to SortViewPort
 * only. Load visuals live in sLOADS_3Ds and are fully replaced on each call, while dimensions live
 * in dIM_3Ds, where only entries flagged IsforChange are replaced. Both methods return at once
 * when nothing is selected, so earlier visuals stay on screen.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Steel;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView : Window
    {
        //Sys Loads
        private void Show_Loads_Plot_forSystemView()
        {
            if (SelsPDFs.Count() == 0) return;
            // Removal covers both viewports so a load visual is detached wherever it sits, even
            // though this method only adds to SortViewPort; clearing the list afterwards makes
            // each call start from nothing.
            foreach (var sload in sLOADS_3Ds)
            {
                MainViewPort.Children.Remove(sload.T_V3D);
                SortViewPort.Children.Remove(sload.T_V3D);

                if (sload.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(sload.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(sload.T_V3D.LeaderLine);
                }
            }
            sLOADS_3Ds.Clear();

            double len1 = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000;
            len1 = len1 * EL_PRITERO.GPS;

            foreach (SReport sReport in SelsPDFs.Where(k => k.sReport != null).Select(l => l.sReport))
            {

                // Loads on nodes that are absent from the report's coordinate table are filtered
                // out.
                var nODEs = sReport.CII_COOR_TBLs.Select(k => k.COOR_NODE).Distinct().ToList();

                foreach (var loadsTBL in sReport.LOADS_TBLs.Where(k => nODEs.Contains( k.NODE)))
                {
                    double oDMx = 0;
                    // The outside diameter is looked up from the node's nominal pipe size, and a
                    // non-numeric result leaves oDMx at 0. The value is treated as millimetres:
                    // for inch units it is divided by 25.4 (e.g. 254 becomes 10) before both
                    // branches scale it by GPS.
                    string oDM = loadsTBL.COOR_TBL.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (oDM.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch) oDMx = (oDM.ToDouble() / 25.4) * EL_PRITERO.GPS;
                        else oDMx = (oDM.ToDouble()) * EL_PRITERO.GPS;
                    }

                    // The label lists only non-zero force components, separated by commas, with
                    // the units appended to each. Skewed rows show Fy plus the absolute axial and
                    // lateral values, and other rows show Fx, Fy and Fz. For example, FX=0,
                    // FY=-120, FZ=35 gives "Fy= -120" plus units, then ",Fz= 35" plus units; if
                    // every component is zero the label is empty.
                    string sT = "";
                    if (loadsTBL.IsSkewed)
                    {
                        if (loadsTBL.FY.Abs() > 0) sT += "Fy= " + loadsTBL.FY.ToString("0") + loadsTBL.FUNITS;
                        if(loadsTBL.FA.Abs() > 0) sT += (sT == ""? "": ",") + "|Fa|= " + loadsTBL.FA_ABS.ToString("0") + loadsTBL.FUNITS;
                        if (loadsTBL.FL.Abs() > 0) sT += (sT == "" ? "" : ",") + "|Fl|= " + loadsTBL.FL_ABS.ToString("0") + loadsTBL.FUNITS;
                    }
                    else
                    {
                        if (loadsTBL.FX.Abs() > 0)          sT += "Fx= " + loadsTBL.FX.ToString("0") + loadsTBL.FUNITS;
                        if (loadsTBL.FY.Abs() > 0)          sT += (sT == "" ? "" : ",") + "Fy= " + loadsTBL.FY.ToString("0") + loadsTBL.FUNITS;
                        if (loadsTBL.FZ.Abs() > 0)          sT += (sT == "" ? "" : ",") + "Fz= " + loadsTBL.FZ.ToString("0") + loadsTBL.FUNITS;
                    }


                    // The steel member whose PT1 is closest to the load node is taken (SteelMember3D
                    // carries no OD, so the old OD filter, T_OD1, matched nothing declared).
                    var steelMember3D = SteelMember3Ds
                        .OrderBy(l => (l.PT1 - new Point3D(loadsTBL.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, loadsTBL.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS, loadsTBL.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS)).Length)
                        .FirstOrDefault();
                    // The direction points horizontally from the load node toward the nearest
                    // member's PT1, with Y set to zero. It stays the zero vector when there is no
                    // member, or when PT1 lies directly above, below or on the node, because
                    // normalizing a zero vector would give NaN components.
                    Vector3D loadXDirection = new Vector3D(0, 0, 0);
                    if (steelMember3D != null)
                    {
                        loadXDirection = new Vector3D(steelMember3D.PT1.X - loadsTBL.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, steelMember3D.PT1.Z - loadsTBL.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS);
                        {
                            if (loadXDirection.Length != 0) loadXDirection.Normalize();
                        }
                    }

                    // The position is the node's coordinates scaled by GPS, the same scale used in
                    // the nearest-member search.
                    var sload = new SLOADS_3D(loadsTBL.COOR_TBL.COOR_NODE
                                , loadsTBL.COOR_TBL.COOR_X9 * EL_PRITERO.GPS
                                , loadsTBL.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS
                                , loadsTBL.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS
                                , oDMx
                                , loadsTBL.COOR_TBL.COOR_VH
                                , loadXDirection
                                , sT
                                , 1
                                , sReport, false);
                    sLOADS_3Ds.Add(sload);
                    // Only SortViewPort receives the new visual and its leader line, if there is
                    // one.
                    SortViewPort.Children.Add(sload.T_V3D);
                    if (sload.T_V3D.LeaderLine != null) SortViewPort.Children.Add(sload.T_V3D.LeaderLine);
                }
            }
        }

        //Sys Dims
        private void Show_Changed_Dims_forSystemView()
        {
            if (SelsPDFs.Count() == 0) return;
            double fT = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25.4;
            // Only dimensions flagged IsforChange are torn down and dropped. Dimensions without that
            // flag stay in dIM_3Ds across calls.
            foreach (var dIM_3D in dIM_3Ds.Where(k => k.IsforChange))
            {
                foreach (var v3d in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(v3d);
                    SortViewPort.Children.Remove(v3d);
                }
                foreach (var tV3D in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(tV3D);
                    SortViewPort.Children.Remove(tV3D);
                    if (tV3D.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(tV3D.LeaderLine);
                        SortViewPort.Children.Remove(tV3D.LeaderLine);
                    }
                }
            }
            // Dropping these entries after their visuals are detached stops the node-pair lookup
            // below from reusing torn-down dimensions.
            dIM_3Ds.RemoveAll(k => k.IsforChange);

            foreach (SPDF sPDF in SelsPDFs.Where(k => k.sReport != null))
            {
                var nODE1 = 0;
                var nODE2 = 0;
                SReport sReport = sPDF.sReport;

                // The start nodes of elements with EL_ID below 88888 feed the changed-bend lookup,
                // and they also join qnodes, which excludes them from dimensioning.
                var queryn2 = sReport.CII_EL_TBLs.Where(k => k.EL_ID < 88888).Select(k => k.EL_FROM).ToList();
                var queryn3 = SPDF.GetChangedBends(sReport.COOR_UNIT_L, queryn2, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sPDF);

                var nODEs = sReport.CII_COOR_TBLs.Select(k => k.COOR_NODE).Distinct().ToList();

                // Changed bends that are element start nodes, restraints, junctions or end nodes
                // are skipped.
                var qnodes = new List<int>();
                qnodes.AddRange(queryn2);
                qnodes.AddRange(sReport.RestNodes);
                qnodes.AddRange(sReport.JunctionNodes);
                qnodes.AddRange(sReport.EndNodes);
                qnodes = qnodes.Distinct().ToList();

                foreach (var changedBend in queryn3.Where(k => !qnodes.Contains(k)))
                {
                    // First throws when no element starts at the bend or when the bend has no
                    // coordinate row. bBend's EL_ID anchors the searches in both directions.
                    var bBend = sReport.CII_EL_TBLs.Where(k => k.EL_FROM == changedBend).First();
                    var oD = bBend.EL_OD * EL_PRITERO.GPS;
                    var iD = bBend.EL_ID;

                    var l3_1 = sReport.CII_COOR_TBLs.Where(k => k.COOR_NODE == changedBend).Select(k => new { x1 = k.COOR_X9, y1 = k.COOR_Y9, z1 = k.COOR_Z9, oD = 0 }).First();
                    // The downward walk starts at the bend element's own ID, so with unique IDs
                    // the first pass already finds bBend's EL_TO node. The first element whose end
                    // node joins a coordinate row supplies the far point and ends the walk.
                    for (var i = iD; i >= sReport.CII_EL_TBLs.Min(k => k.EL_ID); i--)
                    {

                        // An ID that is missing from the table, or whose EL_TO has no coordinate
                        // row, yields null, and the walk moves on to the next ID.
                        var l3_2 = sReport.CII_EL_TBLs.Where(k => k.EL_ID == i).Join(sReport.CII_COOR_TBLs, k => k.EL_TO, k => k.COOR_NODE, (kEL, kCOR) => new
                        {
                            nODE = kEL.EL_TO,
                            x2 = kCOR.COOR_X9,
                            y2 = kCOR.COOR_Y9,
                            z2 = kCOR.COOR_Z9
                        }).FirstOrDefault();

                        if (l3_2 != null && nODEs.Contains(l3_2.nODE))
                        {
                            nODE1 = changedBend;
                            nODE2 = l3_2.nODE;
                            // A dimension is created only when no entry in dIM_3Ds already joins
                            // this exact ordered node pair. The match ignores the report, so equal
                            // node numbers in another selected report reuse the existing entry.
                            var dIM_3D = dIM_3Ds.Where(k => k.NODE1 == nODE1 && k.NODE2 == nODE2).FirstOrDefault();
                            if (dIM_3D == null)
                            {
                                var p1 = new System.Windows.Media.Media3D.Point3D(l3_1.x1 * EL_PRITERO.GPS, l3_1.y1 * EL_PRITERO.GPS, l3_1.z1 * EL_PRITERO.GPS);
                                var p2 = new System.Windows.Media.Media3D.Point3D(l3_2.x2 * EL_PRITERO.GPS, l3_2.y2 * EL_PRITERO.GPS, l3_2.z2 * EL_PRITERO.GPS);

                                string sT2 = "";
                                // sT2 is passed by ref and is not used after the call.
                                dIM_3D = new DIM_3D(nODE1, nODE2, p1, p2, oD, 1, true, false, sReport, ref sT2);
                                dIM_3Ds.Add(dIM_3D);
                            }
                            break;
                        }
                    }
                    // The upward walk starts one past the bend element: for example, bend element
                    // ID 40 takes the end node of element 41 first. This usually gives the bend
                    // one dimension on each side.
                    for (var i = iD + 1; i <= sReport.CII_EL_TBLs.Max(k => k.EL_ID); i++)
                    {
                        var l3_2 = sReport.CII_EL_TBLs.Where(k => k.EL_ID == i)
                            .Join(sReport.CII_COOR_TBLs, k => k.EL_TO, k => k.COOR_NODE, (kEL, kCOR) => new
                            {
                                nODE = kEL.EL_TO,
                                x2 = kCOR.COOR_X9,
                                y2 = kCOR.COOR_Y9,
                                z2 = kCOR.COOR_Z9
                            }).FirstOrDefault();

                        if (l3_2 != null && nODEs.Contains(l3_2.nODE))
                        {
                            nODE1 = changedBend;
                            nODE2 = l3_2.nODE;
                            var dIM_3D = dIM_3Ds.Where(k => k.NODE1 == nODE1 && k.NODE2 == nODE2).FirstOrDefault();
                            if (dIM_3D == null)
                            {
                                var p1 = new System.Windows.Media.Media3D.Point3D(l3_1.x1 * EL_PRITERO.GPS, l3_1.y1 * EL_PRITERO.GPS, l3_1.z1 * EL_PRITERO.GPS);
                                var p2 = new System.Windows.Media.Media3D.Point3D(l3_2.x2 * EL_PRITERO.GPS, l3_2.y2 * EL_PRITERO.GPS, l3_2.z2 * EL_PRITERO.GPS);
                                string sT2 = "";
                                dIM_3D = new DIM_3D(nODE1, nODE2, p1, p2, oD, 1, true, false, sReport, ref sT2);
                                dIM_3Ds.Add(dIM_3D);
                            }
                            break;
                        }
                    }
                }
            }

            // Every dimension without the IsforChange flag is added again, including ones kept from
            // earlier calls, so they may already be present in SortViewPort.
            foreach (var dIM_3D in dIM_3Ds.Where(k => !k.IsforChange))
            {
                // Nothing is added to MainViewPort here. Dimensions created in this call are
                // attached only if their IsforChange flag is false.
                foreach (var v3d in dIM_3D.V3Ds)
                {
                    SortViewPort.Children.Add(v3d);
                }
                foreach (var tV3D in dIM_3D.T_V3Ds)
                {
                    SortViewPort.Children.Add(tV3D);
                    if (tV3D.LeaderLine != null) SortViewPort.Children.Add(tV3D.LeaderLine);
                }
            }
        }
    }
}
