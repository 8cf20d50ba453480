/*
 * Builds coordinate labels for a piping isometric shown in WPF 3D viewports, and drives the
 * automatic placement of text labels. Show_Coordinates rebuilds the shared cOOR_3Ds list from the
 * report tables, making one label per distinct end direction and one per bend elevation, and adds
 * them to SortViewPort. The relocation handlers rebuild the PCF tables, drop earlier automatic
 * placements through cmdCancelRelocation_Click, and then place labels group by group, testing each
 * against the labels already handled and against the pipe meshes. Placement rules live in
 * masterSReport.TEXT_RELO_TBLs; the cancel and reset handlers prune or clear that list and refresh
 * through sldText_ValueChanged.
 */
using System;
using System.Windows;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Linq;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        /// <summary>
        /// Rebuilds every coordinate label from sPDF.sReport. Positions and diameters are
        /// multiplied by EL_PRITERO.GPS, and heightforText is passed unchanged to each COOR_3D.
        /// When sReport is null, the method returns before the old labels are removed, so they stay
        /// on screen.
        /// </summary>
        public void Show_Coordinates(SPDF sPDF, double heightforText)
        {
            if (sPDF.sReport == null) return;
            // Old labels are removed from both viewports, even though this method adds new ones
            // only to SortViewPort. This clears labels that another step has moved into
            // MainViewPort.
            foreach (COOR_3D gr in cOOR_3Ds)
            {
                SortViewPort.Children.Remove(gr.T_V3D);
                this.MainViewPort.Children.Remove(gr.T_V3D);
                if (gr.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(gr.T_V3D.LeaderLine);
                    this.MainViewPort.Children.Remove(gr.T_V3D.LeaderLine);
                }
            }
            cOOR_3Ds.Clear();
            // Holds the directions already labelled at end nodes, so that ends pointing the same
            // way, or the opposite way, share one label.
            List<Vector3D> ExistingVectors = new List<Vector3D>();
            // Rest nodes and end nodes are merged, so a node that appears in both lists yields
            // only one candidate.
            List<int> _Ends = sPDF.sReport.RestNodes.Union(sPDF.sReport.EndNodes).Distinct().ToList();
            List<int> bendNODES = sPDF.sReport.BendNodes;
            List<int> outletNodes = new List<int>();
            // Outlets are elements whose EL_RBAUX points to a rigid row of zero weight. Both the
            // from node and the to node of each match count as outlet nodes.
            var Outlets = from r1 in sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_RBAUX > 0)
                          join r2 in sPDF.sReport.CII_RIGID_TBLs.Where(r => r.RIGI_WGT == 0) on r1.EL_RBAUX equals r2.RIGI_ID
                          select new { r1.EL_FROM, r1.EL_TO };

            if (Outlets.Count() > 0)
            {
                outletNodes.AddRange(Outlets.Select(r => r.EL_FROM));
                outletNodes.AddRange(Outlets.Select(r => r.EL_TO));
                outletNodes = outletNodes.Distinct().ToList();
            }
            // Only end nodes that are not bends and whose COOR_VH has a nonzero length take part.
            // A node with a zero direction is never labelled here.
            var ends = from r1 in _Ends.Where(r => !bendNODES.Contains(r))
                       join r2 in sPDF.sReport.CII_COOR_TBLs.Where(r => r.COOR_VH.Length > 0) on r1 equals r2.COOR_NODE
                       select r2;
            foreach (CII_COOR_TBL r1 in ends)
            {
                // Skips this end when its direction is almost parallel to one already kept, in
                // either sense. For unit vectors, an absolute dot product above 0.99 means they
                // lie within about 8 degrees of each other, so (1,0,0) and (-1,0,0) give only one
                // label.
                if (ExistingVectors.Where(r => (Vector3D.DotProduct(r, r1.COOR_VH)).Abs() > 0.99).Count() > 0)
                {
                    continue;
                }

                ExistingVectors.Add(new Vector3D(r1.COOR_VH.X, r1.COOR_VH.Y, r1.COOR_VH.Z));

                double dia = 0;
                // Outlet nodes get a fixed half-inch size, expressed as 0.5 in inch units or 12.7
                // otherwise.
                if (outletNodes.Contains(r1.COOR_NODE))
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        dia = 0.5;
                    else
                        dia = 12.7;
                }
                else
                {
                    // A positive reference nominal size is turned into an outside diameter, in
                    // inches or in the NPS-derived value, according to the length unit.
                    if (r1.COOR_REF_PSIZEN > 0)
                    {
                        dia = r1.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            dia = r1.COOR_REF_PSIZEN.ToString().OD_inch();
                        else
                            dia = r1.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();

                    }
                    else
                    {
                        // With no nominal size, the largest EL_OD among the elements touching the
                        // node is used. First throws if no element has this node as its from or to
                        // node.
                        CII_EL_TBL EL = (from r in sPDF.sReport.CII_EL_TBLs where r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE orderby r.EL_OD descending select r).First();
                        dia = EL.EL_OD;
                    }

                }
                // Model positions and the diameter are scaled by EL_PRITERO.GPS, while COOR_X, COOR_Y
                // and COOR_Z are passed unscaled, apparently for the label text.
                var coor3L = new COOR_3D(sPDF.sReport.NorthDir, r1.COOR_NODE, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS, dia * EL_PRITERO.GPS, r1.COOR_VH, false, r1.COOR_X, r1.COOR_Y, r1.COOR_Z, heightforText, masterSReport);
                // The label is added to SortViewPort only. Its leader line is added only when
                // COOR_3D created one.
                cOOR_3Ds.Add(coor3L);
                SortViewPort.Children.Add(coor3L.T_V3D);
                if (coor3L.T_V3D.LeaderLine != null) SortViewPort.Children.Add(coor3L.T_V3D.LeaderLine);

            }
            // Collects the elevation (COOR_Y) of the to node of every bend element, so that bends
            // can be grouped by height.
            var bends = from r1 in sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                        join r2 in sPDF.sReport.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                        select r2.COOR_Y;

            // Each distinct elevation gets exactly one bend label. For example, bends at Y=3 on
            // nodes 20 and 40 and at Y=5 on node 60 give two labels: one for whichever of 20 and
            // 40 has the lower EL_ID, and one for 60.
            foreach (double coorY in bends.Distinct())
            {
                // Equality on a double here is exact. This only works because the values come from
                // the same COOR_Y column that built the distinct set.
                var bendCoor = (from r1 in sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                         join r2 in sPDF.sReport.CII_COOR_TBLs.Where(r=> r.COOR_Y == coorY) on r1.EL_TO equals r2.COOR_NODE
                         orderby r1.EL_ID
                    select new { r1, r2 }).Select(x=> new {
                        x.r1.EL_TO,
                        x.r1.EL_OD,
                        x.r2.COOR_X9,
                        x.r2.COOR_Y9,
                        x.r2.COOR_Z9,
                        x.r2.COOR_X,
                        x.r2.COOR_Y,
                        x.r2.COOR_Z,
                        x.r2.COOR_VH,
                    }).FirstOrDefault();



                // Guards against an elevation for which the joined query yields no row.
                if (bendCoor == null)
                {
                    continue;
                }
                double dia = bendCoor.EL_OD;
                // Bend labels pass a zero direction vector and true for the flag, where end labels
                // pass COOR_VH and false. The diameter here is the bend element's own EL_OD.
                var coor3 = new COOR_3D(sPDF.sReport.NorthDir, bendCoor.EL_TO, bendCoor.COOR_X9 * EL_PRITERO.GPS, bendCoor.COOR_Y9 * EL_PRITERO.GPS, bendCoor.COOR_Z9 * EL_PRITERO.GPS, dia * EL_PRITERO.GPS, new Vector3D(0, 0, 0), true, bendCoor.COOR_X, bendCoor.COOR_Y, bendCoor.COOR_Z, heightforText, masterSReport);
                cOOR_3Ds.Add(coor3);
                SortViewPort.Children.Add(coor3.T_V3D);
                if (coor3.T_V3D.LeaderLine != null) SortViewPort.Children.Add(coor3.T_V3D.LeaderLine);
            }
        }


        private void cmdDoRelocation_Click(object sender, RoutedEventArgs e)
        {
            // Relocation does not run without a loaded PDF, or for a systems PDF.
            if (wsPDF == null || wsPDF.IsSystemsPDF) return;
            // The PCF tables are copied and the segments refilled before any label is placed.
            // cmdCancelRelocation_Click then drops previous automatic directions, so the new pass
            // starts from manual rules only.
            wsPDF.sReport.CopyPCFTables(false);
            wsPDF.sReport.TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(wsPDF.sReport.JunctionNodes_PCF, null);
            cmdCancelRelocation_Click(null, null);

            // Load labels are left out when OptShowLoads is 1. Dimension labels are limited to
            // those marked IsforChange unless all dimensions are shown.
            List<SLOADS_3D> tmp = OptShowLoads != 1 ? sLOADS_3Ds : new List<SLOADS_3D>();
            List<DIM_3D> moddims = IsShowAllDims ? dIM_3Ds : dIM_3Ds.Where(r => r.IsforChange).ToList();
            // The placement itself is handed to a modal progress window, which receives both
            // viewports, masterSReport and every label collection.
            FrmProgressforSmartISO2 frmpg = new FrmProgressforSmartISO2(this, MainViewPort, SortViewPort, masterSReport, wsPDF.sReport, nODE_3Ds, contText_3Ds, tmp, cOOR_3Ds, dISPL_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, moddims);
            frmpg.ShowDialog();

        }
        /// <summary>
        /// Performs the same relocation pass inline in this handler rather than through the
        /// progress window.
        /// </summary>
        private void cmdDoRelocation_Click_BU(object sender, RoutedEventArgs e)
        {
            if (wsPDF == null || wsPDF.IsSystemsPDF) return;
            wsPDF.sReport.CopyPCFTables(false);
            wsPDF.sReport.TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(wsPDF.sReport.JunctionNodes_PCF, null);
            cmdCancelRelocation_Click(null, null);
            // The element meshes act as obstacles that relocated text must not overlap.
            List<MeshElement3D> obsmsh = new List<MeshElement3D>();
            foreach (EL_PRITERO r in wsPDF.sReport.EL_3DMs)
            {
                obsmsh.Add(r.V3D);
            }
            // Grows as labels are handled, so each label is tested only against labels from
            // earlier groups and earlier in its own group. The order is: nodes, continuation text,
            // loads, coordinates, displacements, restraint notes, element notes, dimensions.
            List<TextVisual3D_JS> txtToCompare = new List<TextVisual3D_JS>();

            foreach (NODE_3D r in nODE_3Ds)
            {
                TEXT_RELO_TBL fndRule;
                // A label that already has a placement rule is left where it is. It is still added
                // to txtToCompare further down, so later labels avoid it.
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r.T_V3D, out fndRule))
                {
                    // Rotation happens before the overlap test, so the test sees the label's final
                    // orientation.
                    if (r.T_V3D.isRotReqed(MainViewPort.Viewport))
                    {
                        r.T_V3D.RotateAuto(masterSReport, MainViewPort);
                    }
                    if (r.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                    {
                        r.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                    }
                }
                txtToCompare.Add(r.T_V3D);
            }
            foreach (TextVisual3D_JS r in contText_3Ds)
            {
                TEXT_RELO_TBL fndRule;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r, out fndRule))
                {
                    if (r.isRotReqed(MainViewPort.Viewport))
                    {
                        r.RotateAuto(masterSReport, MainViewPort);
                    }
                    if (r.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                    {
                        r.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                    }
                }
                txtToCompare.Add(r);
            }
            // Loads are processed only when they are shown, matching the filter in
            // cmdDoRelocation_Click.
            if (OptShowLoads != 1)
            {
                foreach (SLOADS_3D s3m in sLOADS_3Ds)
                {
                    TEXT_RELO_TBL fndRule;
                    if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, s3m.T_V3D, out fndRule))
                    {
                        if (s3m.T_V3D.isRotReqed(MainViewPort.Viewport))
                        {
                            s3m.T_V3D.RotateAuto(masterSReport, MainViewPort);
                        }
                        if (s3m.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                        {
                            s3m.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                        }
                    }
                    txtToCompare.Add(s3m.T_V3D);
                }
            }
            foreach (COOR_3D r in cOOR_3Ds)
            {
                TEXT_RELO_TBL fndRule;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r.T_V3D, out fndRule))
                {
                    if (r.T_V3D.isRotReqed(MainViewPort.Viewport))
                    {
                        r.T_V3D.RotateAuto(masterSReport, MainViewPort);
                    }
                    if (r.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                    {
                        r.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                    }
                }
                txtToCompare.Add(r.T_V3D);
            }
            foreach (DISPL_3D r in dISPL_3Ds)
            {
                foreach (TextVisual3D_JS r1 in r.T_V3Ds)
                {
                    bool dospl = false;
                    // Each displacement text is paired with the mesh at the same index in V3Ds.
                    // The cast throws if that visual is not a MeshArrow3D.
                    MeshArrow3D mesArrow = (MeshArrow3D)r.V3Ds[r.T_V3Ds.IndexOf(r1)];
                    // LeftSpace is set to the arrow length before the rules are checked, so this
                    // value is set even for labels that already have a rule.
                    r1.LeftSpace = mesArrow.Point1.DistanceTo(mesArrow.Point2);
                    TEXT_RELO_TBL fndRule;
                    if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r1, out fndRule))
                    {
                        if (r1.isRotReqed(MainViewPort.Viewport))
                        {
                            dospl = true;
                            r1.RotateAuto(masterSReport, MainViewPort);
                        }
                        if (r1.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                        {
                            dospl = true;
                            r1.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                        }
                        // When the text was rotated or moved, the arrow is shifted so that its
                        // head sits at the text position, keeping its length and direction. For
                        // example, an arrow from (0,0,0) to (0,2,0) with text moved to (5,5,0)
                        // becomes (5,3,0) to (5,5,0).
                        if (dospl)
                        {
                            if (mesArrow != null)
                            {
                                Vector3D vectr = mesArrow.Point2 - mesArrow.Point1;
                                mesArrow.Point2 = new Point3D(r1.Position.X, r1.Position.Y, r1.Position.Z);
                                mesArrow.Point1 = new Point3D(r1.Position.X - vectr.X, r1.Position.Y - vectr.Y, r1.Position.Z - vectr.Z);
                                if (r1.LeaderLine != null)
                                {
                                    // The leader line's end follows the arrow's new tail.
                                    r1.LeaderLine.Point2 = new Point3D(mesArrow.Point1.X, mesArrow.Point1.Y, mesArrow.Point1.Z);
                                }
                            }

                        }
                    }
                    txtToCompare.Add(r1);

                }
            }
            foreach (RESTNOTE_3D r in rESTNOTE_3Ds)
            {
                TEXT_RELO_TBL fndRule;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r.T_V3D, out fndRule))
                {
                    if (r.T_V3D.isRotReqed(MainViewPort.Viewport))
                    {
                        r.T_V3D.RotateAuto(masterSReport, MainViewPort);
                    }
                    if (r.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                    {
                        r.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                    }
                }
                txtToCompare.Add(r.T_V3D);
            }
            foreach (ELNOTE_3D r in eLNOTE_3Ds)
            {
                TEXT_RELO_TBL fndRule;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r.T_V3D, out fndRule))
                {
                    if (r.T_V3D.isRotReqed(MainViewPort.Viewport))
                    {
                        r.T_V3D.RotateAuto(masterSReport, MainViewPort);
                    }
                    if (r.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                    {
                        r.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);
                    }
                }
                txtToCompare.Add(r.T_V3D);
            }
            // Uses the same dimension filter as the progress-window path.
            List<DIM_3D> dims = dIM_3Ds;
            if (!IsShowAllDims) dims = dIM_3Ds.Where(r => r.IsforChange).ToList();
            foreach (DIM_3D r in dims)
            {
                foreach (TextVisual3D_JS r1 in r.T_V3Ds)
                {
                    TEXT_RELO_TBL fndRule;
                    if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r1, out fndRule))
                    {
                        if (r1.isRotReqed(MainViewPort.Viewport))
                        {
                            r1.RotateAuto(masterSReport, MainViewPort);
                        }
                        if (r1.IsOverwrapped2D(MainViewPort.Viewport, txtToCompare, obsmsh, 0))
                        {
                            r1.RelocaAuto(masterSReport, MainViewPort, SortViewPort, txtToCompare, obsmsh);

                        }

                    }
                    txtToCompare.Add(r1);
                }
            }
        }

        /// <summary>
        /// Clears only automatic placements. A rule with a manual direction keeps it, and a rule is
        /// deleted only once both its directions are zero.
        /// </summary>
        private void cmdCancelRelocation_Click(object sender, RoutedEventArgs e)
        {
            if (wsPDF == null || wsPDF.IsSystemsPDF) return;
            // ToList takes a snapshot of the matching rules before their auto directions are
            // zeroed.
            foreach (TEXT_RELO_TBL r in masterSReport.TEXT_RELO_TBLs.Where(r => r.TextDirection_Auto.Length > 0).ToList())
            {
                r.TextDirection_Auto = new Vector3D(0, 0, 0);
            }
            // For example, a rule holding only an auto direction is removed, while a rule holding
            // a manual direction survives with its auto part zeroed.
            masterSReport.TEXT_RELO_TBLs.RemoveAll(r => r.TextDirection_Manual.Length == 0 && r.TextDirection_Auto.Length == 0);
            sldText_ValueChanged(null, null);
        }

        /// <summary>
        /// Unlike cancel, this removes every rule, manual ones included, and only after the user
        /// confirms with OK.
        /// </summary>
        private void cmdResest_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to reset all the manual and auto text relocations?", "Confimation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                masterSReport.TEXT_RELO_TBLs.Clear();
                sldText_ValueChanged(null, null);
            }
        }
 

        private void chkZoomperStressModel_Click(object sender, RoutedEventArgs e)
        {
            // Puts the camera back at cameraDefaultPosition, looking along (-1,-1,-1) with Y up
            // and no animation, and then zooms to fit the whole model.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll(1);
        }
    }
}
