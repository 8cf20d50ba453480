/*
 * Builds 3D annotations from the stress report in the viewports. Show_Coordinates places markers
 * at restraint and hanger nodes that are not bend nodes, then at bend-aux element end nodes. Each
 * marker's T_V3D and leader line go to SortViewPort and the marker is recorded in cOOR_3Ds.
 * Show_Changed_Dims drops the visuals of dIM_3Ds entries whose IsforChange is false and removes
 * the entries whose IsforChange is true. For changed bends in the requested nodes, it then walks
 * element IDs backward, then forward, from the bend element to find an endpoint for a dimension.
 * Both methods need sReport set and return early without it.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace SPDFViewer {
    public partial class FrmSPDFViewer : Window {

        /// <summary>
        /// Only nodes in nODEs get markers; cOOR_3Ds is emptied first, even when sReport is null
        /// and the method returns at once.
        /// </summary>
        public void Show_Coordinates(List<int> nODEs) {
            cOOR_3Ds.Clear();

            if (sReport == null) return;

            // Candidates are the nonzero restraint nodes plus the hanger nodes, de-duplicated,
            // then kept only when a coordinate row exists; a node with two coordinate rows appears
            // twice.
            List<int> restNodes = new List<int>(from r1 in (from r in sReport.CII_REST_TBLs where r.REST_NODE != 0 select r.REST_NODE).Union(from r in sReport.L_HANGERS_TBLs select r.NODE).Distinct()
                                                from r2 in sReport.CII_COOR_TBLs
                                                where r1 == r2.COOR_NODE
                                                select r1);

            // Collects each bend's BEND_REF_NODE plus BEND_NODE1 to BEND_NODE3 when positive, so
            // zero slots are ignored.
            List<int> bendNODES = new List<int>();
            foreach (var by in sReport.CII_BEND_TBLs) {
                bendNODES.Add(by.BEND_REF_NODE);
                if (by.BEND_NODE1 > 0) bendNODES.Add(by.BEND_NODE1);
                if (by.BEND_NODE2 > 0) bendNODES.Add(by.BEND_NODE2);
                if (by.BEND_NODE3 > 0) bendNODES.Add(by.BEND_NODE3);
            }

            // Supports lying on a bend are excluded here; bend nodes are handled by the second
            // pass below.
            var COOR_TBLs = from r1 in restNodes.Where(r => !bendNODES.Contains(r) && nODEs.Contains(r))
                            join r2 in sReport.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                            select r2;

            foreach (var item in COOR_TBLs) {
                double dim = 0;
                // A non-numeric size string leaves dim at 0. In inch units the value is divided by
                // 25.4, so 254 becomes 10; otherwise it is used as returned.
                string st = item.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (st.IsNumeric()) {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) dim = st.ToDouble() / 25.4;
                    else dim = st.ToDouble();

                }

                // Report coordinates and the size are multiplied by EL_PRITERO.GPS for display,
                // while the raw COOR_X, COOR_Y and COOR_Z values are passed unscaled.
                COOR_3D cOOR_3D = new COOR_3D(sReport.NorthDir, item.COOR_NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS, dim * EL_PRITERO.GPS, item.COOR_VH, false, item.COOR_X, item.COOR_Y, item.COOR_Z, 1, sReport);
                cOOR_3Ds.Add(cOOR_3D);

                SortViewPort.Children.Add(cOOR_3D.T_V3D);
                if (cOOR_3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(cOOR_3D.T_V3D.LeaderLine);
            }

            // Holds the COOR_Y9 of the previous row so that consecutive bend rows at nearly the
            // same elevation produce one marker.
            double last = -1;
            // Each row pairs a bend-aux element ending at a requested node with every element
            // starting at that node, ordered by the incoming element's ID; a node with two
            // outgoing elements yields two rows.
            var NEARBYs = from e in (from r1 in sReport.CII_EL_TBLs
                                     where r1.EL_BENDAUX > 0 && nODEs.Contains(r1.EL_TO)
                                     join r2 in sReport.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                                     select new { r1, r2 })
                          join r3 in sReport.CII_EL_TBLs on e.r1.EL_TO equals r3.EL_FROM
                          orderby e.r1.EL_ID
                          select new { NODE = e.r1.EL_TO, EL_OD = e.r1.EL_OD, VX1 = e.r1.EL_REF_VX, VY1 = e.r1.EL_REF_VY, VZ1 = e.r1.EL_REF_VZ, COOR_X9 = e.r2.COOR_X9, COOR_Y9 = e.r2.COOR_Y9, COOR_Z9 = e.r2.COOR_Z9, COOR_VH = e.r2.COOR_VH, VX2 = r3.EL_REF_VX, VY2 = r3.EL_REF_VY, VZ2 = r3.EL_REF_VZ, COOR_X = e.r2.COOR_X, COOR_Y = e.r2.COOR_Y, COOR_Z = e.r2.COOR_Z };

            foreach (var item in NEARBYs) {
                double d = item.EL_OD;

                // The threshold is 1 in inch units and 25.4 otherwise. With inch units and last at
                // 100, a row at 100.5 is skipped because 0.5 is not above 1, while a row at 102 is
                // drawn.
                if (Math.Abs(item.COOR_Y9 - last) > (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25.4)) {

                    Vector3D v = new Vector3D();
                    // If the incoming element is mostly vertical (|VY1| above 0.5), the outgoing
                    // element's horizontal direction is reversed and used; otherwise the incoming
                    // element's is used. Both branches set the Y component to zero.
                    if (Math.Abs(item.VY1) > 0.5) {
                        v = new Vector3D(-item.VX2, 0, -item.VZ2);

                    } else {
                        v = new Vector3D(item.VX1, 0, item.VZ1);
                    }
                    COOR_3D cOOR_3D = new COOR_3D(sReport.NorthDir, item.NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS, d * EL_PRITERO.GPS, v, true, item.COOR_X, item.COOR_Y, item.COOR_Z, 1, sReport);
                    cOOR_3Ds.Add(cOOR_3D);

                    SortViewPort.Children.Add(cOOR_3D.T_V3D);
                    if (cOOR_3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(cOOR_3D.T_V3D.LeaderLine);
                }
                // Also updated for skipped rows, so each row is compared with the row before it,
                // not with the last drawn marker.
                last = item.COOR_Y9;
            }
        }

        private void Show_Changed_Dims() {
            if (sReport != null) {
                // Every coordinate node becomes the filter, so no changed bend is excluded by
                // node.
                var nODEs = (from r in sReport.CII_COOR_TBLs select r.COOR_NODE).ToList();
                Show_Changed_Dims(nODEs);
            }
        }

        private void Show_Changed_Dims(List<int> nODEs) {

            if (sReport == null) return;

            // Removes the visuals of entries with IsforChange false from both viewports. The entries
            // themselves stay in dIM_3Ds.
            foreach (var item in dIM_3Ds.Where(r => r.IsforChange == false)) {

                foreach (MeshElement3D item1 in item.V3Ds) {
                    MainViewPort.Children.Remove(item1);
                    SortViewPort.Children.Remove(item1);
                }
                foreach (var item1 in item.T_V3Ds) {
                    MainViewPort.Children.Remove(item1);
                    SortViewPort.Children.Remove(item1);
                    if (item1.LeaderLine != null) {
                        MainViewPort.Children.Remove(item1.LeaderLine);
                        SortViewPort.Children.Remove(item1.LeaderLine);

                    }
                }
            }

            int nODE1 = 0;
            int nODE2 = 0;

            // Start nodes of bend-aux elements; they go to GetChangedBends and also count as valid
            // dimension endpoints.
            var stE1 = (from r in sReport.CII_EL_TBLs
                        where r.EL_BENDAUX > 0
                        select r.EL_FROM).ToList();

            // In StressVSIFC mode the comparison uses sPDF_IFC, otherwise sPDF. Without it no
            // dimensions are built, but the removal from the viewports above has already run.
            SPDF sPDF1 = sPDFViewMode == sPDFViewModes.StressVSIFC ? sPDF_IFC : sPDF;
            if (sPDF1 == null) return;

            var stC1 = SPDF.GetChangedBends(sReport.COOR_UNIT_L, stE1, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sPDF1);

            //Erase Node valid dim
            var nd3Cords = new List<int>();
            // Valid dimension endpoints are the bend-aux start nodes, restraint, junction and end
            // nodes, without duplicates.
            nd3Cords.AddRange(stE1);
            nd3Cords.AddRange(sReport.RestNodes);
            nd3Cords.AddRange(sReport.JunctionNodes);
            nd3Cords.AddRange(sReport.EndNodes);
            nd3Cords = nd3Cords.Distinct().ToList();

            //Erase All Retained
            dIM_3Ds.RemoveAll(r => r.IsforChange == true);

            //Add Or Retain Changed
            foreach (var changedBend in stC1.Where(r => nODEs.Contains(r))) {

                // First throws when no bend-aux element ends at the changed bend; this element's
                // EL_ID is where both walks start.
                var rR2 = sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && r.EL_TO == changedBend).First();
                double eL_OD = rR2.EL_OD * EL_PRITERO.GPS;

                int ii = rR2.EL_ID;

                var rR4 = from r in sReport.CII_COOR_TBLs
                          where r.COOR_NODE == changedBend
                          select new { X1 = r.COOR_X9, Y1 = r.COOR_Y9, Z1 = r.COOR_Z9, NODE = r.COOR_NODE };
                // First throws when the bend node has no coordinate row.
                var pt1 = rR4.First();

                // Walks element IDs downward and checks each element's start node. An ID with no
                // element or no coordinate gives null and the walk goes on. Example: bend element
                // 12 ends at node 40 and starts at node 30, which is not an endpoint; element 11
                // starts at rest node 20, so the dimension runs from 40 to 20. Min is recomputed
                // on every pass.
                while (ii >= sReport.CII_EL_TBLs.Min(r => r.EL_ID)) {
                    var rR5 = from r in sReport.CII_EL_TBLs
                              where r.EL_ID == ii
                              join r2 in sReport.CII_COOR_TBLs on r.EL_FROM equals r2.COOR_NODE
                              select new { EL_FROM = r.EL_FROM, X2 = r2.COOR_X9, Y2 = r2.COOR_Y9, Z2 = r2.COOR_Z9, FROMID = r.EL_ID, NODE = r2.COOR_NODE };

                    var pt2 = rR5.FirstOrDefault();
                    if (pt2 != null && nd3Cords.Contains(pt2.EL_FROM)) {
                        nODE1 = changedBend;
                        nODE2 = pt2.EL_FROM;

                        // A dimension is created only while no entry has IsforChange set. The loop
                        // breaks at the first valid endpoint even when nothing is drawn.
                        DIM_3D dIM_3D = dIM_3Ds.Where(r => r.IsforChange == true).FirstOrDefault();
                        if (dIM_3D == null) {
                            Point3D point3D_1 = new Point3D(pt1.X1 * EL_PRITERO.GPS, pt1.Y1 * EL_PRITERO.GPS, pt1.Z1 * EL_PRITERO.GPS);
                            Point3D point3D_2 = new Point3D(pt2.X2 * EL_PRITERO.GPS, pt2.Y2 * EL_PRITERO.GPS, pt2.Z2 * EL_PRITERO.GPS);
                            string colDim1 = "";
                            // colDim1 is passed by ref and not read afterwards.
                            DIM_3D dIM_3D1 = new DIM_3D(nODE1, nODE2, point3D_1, point3D_2, eL_OD, 1, true, false, sReport, ref colDim1); ;
                            dIM_3Ds.Add(dIM_3D1);
                            foreach (MeshElement3D item in dIM_3D1.V3Ds) {
                                // New visuals go only to SortViewPort, while the removal at the
                                // top clears both viewports.
                                SortViewPort.Children.Add(item);
                            }
                            foreach (var item in dIM_3D1.T_V3Ds) {
                                SortViewPort.Children.Add(item);
                                if (item.LeaderLine != null) SortViewPort.Children.Add(item.LeaderLine);
                            }
                        }
                        break;
                    }
                    ii--;
                }

                // The forward walk starts after the bend element and checks each element's end
                // node instead of its start node; Max is recomputed on every pass.
                ii = rR2.EL_ID + 1;
                while (ii <= sReport.CII_EL_TBLs.Max(r => r.EL_ID)) {
                    var rR5 = from r in sReport.CII_EL_TBLs
                              where r.EL_ID == ii
                              join r2 in sReport.CII_COOR_TBLs on r.EL_TO equals r2.COOR_NODE
                              select new { EL_TO = r.EL_TO, X2 = r2.COOR_X9, Y2 = r2.COOR_Y9, Z2 = r2.COOR_Z9, FROMID = r.EL_ID, NODE = r2.COOR_NODE };

                    var pt2 = rR5.FirstOrDefault();
                    // Same endpoint test and drawing steps as the backward walk, using the end
                    // node as nODE2.
                    if (pt2 != null && nd3Cords.Contains(pt2.EL_TO)) {
                        nODE1 = changedBend;
                        nODE2 = pt2.EL_TO;

                        DIM_3D dIM_3D = dIM_3Ds.Where(r => r.IsforChange == true).FirstOrDefault();
                        if (dIM_3D == null) {
                            Point3D point3D_1 = new Point3D(pt1.X1 * EL_PRITERO.GPS, pt1.Y1 * EL_PRITERO.GPS, pt1.Z1 * EL_PRITERO.GPS);
                            Point3D point3D_2 = new Point3D(pt2.X2 * EL_PRITERO.GPS, pt2.Y2 * EL_PRITERO.GPS, pt2.Z2 * EL_PRITERO.GPS);
                            string colDim1 = "";
                            DIM_3D dIM_3D1 = new DIM_3D(nODE1, nODE2, point3D_1, point3D_2, eL_OD, 1, true, false, sReport, ref colDim1); ;
                            dIM_3Ds.Add(dIM_3D1);
                            foreach (MeshElement3D item in dIM_3D1.V3Ds) {
                                SortViewPort.Children.Add(item);
                            }
                            foreach (var item in dIM_3D1.T_V3Ds) {
                                SortViewPort.Children.Add(item);
                                if (item.LeaderLine != null) SortViewPort.Children.Add(item.LeaderLine);
                            }
                        }
                        break;
                    }
                    ii++;
                }
            }
        }
    }
}
