/*
 * Builds the 3D system view for the selected PDFs. ShowPlot clears both viewports and the element
 * lists, then rebuilds pipe elements from each stressed report and each new design model and adds
 * them to SortViewPort. The other methods add annotation layers: dimensions at changed bends,
 * displacement markers at bend and load nodes, and coordinate labels. Before redrawing, each layer
 * first removes its earlier visuals from both MainViewPort and SortViewPort, so calling it again
 * does not stack duplicates. State is shared through the form's lists (dIM_3Ds, dISPL_3Ds,
 * cOOR_3Ds, EL_3DMs) and the viewOptions flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Draws a dimension for each stressed report that has an ISO source, placed from a changed
        /// bend to a neighbouring node, and keeps the dimensions not marked IsforChange.
        /// </summary>
        private void Show_Changed_Dims_forSystemView()
        {
            // With no stressed PDFs selected it returns before removing anything, so visuals
            // already in the viewports stay as they are.
            if (SelsPDFs_STRESSED.Count() == 0) return;
            double dVal = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 : 1;
            // Visuals of dimensions marked IsforChange are taken out of both viewports first, so
            // the rebuild below does not leave stale copies behind.
            foreach (var v1 in dIM_3Ds.Where(r => r.IsforChange))
            {
                foreach (var v2 in v1.V3Ds)
                {
                    MainViewPort.Children.Remove(v2);
                    SortViewPort.Children.Remove(v2);
                }
                foreach (var v2 in v1.T_V3Ds)
                {
                    MainViewPort.Children.Remove(v2);
                    SortViewPort.Children.Remove(v2);
                }
            }
            dIM_3Ds.RemoveAll(r => r.IsforChange);
            foreach (SPDF spdf in SelsPDFs_STRESSED.Where(r => r.sReport != null && r.IsWithISOSource))
            {
                var s3d = spdf.sReport;
                int nODE1 = 0;
                int nODE2 = 0;


                // Candidate bends are the from-nodes of elements with a bend (EL_BENDAUX);
                // GetChangedBends narrows these to the ones actually dimensioned.
                List<int> changedBends = s3d.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).Select(r => r.EL_FROM).ToList();
                // The result is the subset of candidate bends that get a dimension; the candidates
                // left out of it join the exception set below.
                List<int> changedBends_real = SPDF.GetChangedBends(s3d.COOR_UNIT_L, changedBends, s3d.CII_COOR_TBLs, s3d.CII_EL_TBLs, spdf);
                // These are the node numbers that have a coordinate row. They are used to check
                // that the neighbour chosen for a dimension can be located.
                List<int> nODEs = s3d.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // Nodes in this set are never dimensioned. It joins the candidate bends that did
                // not change with restraint, junction and end nodes, deduplicated.
                List<int> EXCEPTION_NODEs = new List<int>();
                EXCEPTION_NODEs.AddRange(changedBends.Except(changedBends_real));
                EXCEPTION_NODEs.AddRange(s3d.RestNodes);
                EXCEPTION_NODEs.AddRange(s3d.JunctionNodes);
                EXCEPTION_NODEs.AddRange(s3d.EndNodes);
                EXCEPTION_NODEs = EXCEPTION_NODEs.Distinct().ToList();

                // A real changed bend is skipped when it also appears in the exception set, that
                // is, when it is also a restraint, junction or end node.
                foreach (var changedBend in changedBends_real.Where(r => EXCEPTION_NODEs.Contains(r) == false))
                {
                    // The element starting at the bend supplies the pipe outside diameter and the
                    // element id from which the neighbour search starts. The diameter is scaled by
                    // GPS, the same as the coordinates.
                    var elTBL = s3d.CII_EL_TBLs.Where(r => r.EL_FROM == changedBend).First();
                    double OD = elTBL.EL_OD * EL_PRITERO.GPS;
                    int I_ID = elTBL.EL_ID;
                    // These are the bend's own coordinates, which become the first point of the
                    // dimension.
                    var coor = s3d.CII_COOR_TBLs.Where(r => r.COOR_NODE == changedBend).Select(r => new { X1 = r.COOR_X, Y1 = r.COOR_Y, Z1 = r.COOR_Z }).First();
                    // Walks element ids downward from the element before the bend's element and
                    // stops at the first id whose from-node has coordinates. Ids with no element or
                    // no coordinate row are skipped.
                    for (int i = I_ID - 1; i >= s3d.CII_EL_TBLs.Min(r => r.EL_ID); i--)
                    {
                        // The join keeps an element only when its from-node has a coordinate row,
                        // so v is null for ids that have no element or no coordinates.
                        var v = s3d.CII_EL_TBLs.Where(r => r.EL_ID == i).Join(s3d.CII_COOR_TBLs, r => r.EL_FROM, r => r.COOR_NODE, (r1, r2) => new
                        {
                            r1.EL_FROM,
                            r1.EL_TO,
                            r1.EL_OD,
                            X2 = r2.COOR_X,
                            Y2 = r2.COOR_Y,
                            Z2 = r2.COOR_Z,
                        }).FirstOrDefault();
                        if (v != null && nODEs.Contains(v.EL_FROM))
                        {
                            // The bend and the found neighbour become the dimension's two end
                            // nodes.
                            nODE1 = changedBend; nODE2 = v.EL_FROM;
                            // Only one dimension is kept per report, matched by the report's JOBNAME on the
                            // dimension's labels. Once one exists, later bends of the same report add
                            // nothing.
                            var dimTmp = dIM_3Ds.Where(r => r.T_V3Ds.Any(t => t.StressFileID == s3d.JOBNAME)).FirstOrDefault();
                            if (dimTmp == null)
                            {
                                // Coordinates are scaled by GPS into viewport space before the
                                // points are built.
                                Point3D point2 = new Point3D(coor.X1 * EL_PRITERO.GPS, coor.Y1 * EL_PRITERO.GPS, coor.Z1 * EL_PRITERO.GPS);
                                Point3D Point3 = new Point3D(v.X2 * EL_PRITERO.GPS, v.Y2 * EL_PRITERO.GPS, v.Z2 * EL_PRITERO.GPS);
                                string angle_s = "";
                                DIM_3D dIM_3D = new DIM_3D(nODE1, nODE2, point2, Point3, OD, 1, true, false, s3d, ref angle_s);
                                dIM_3Ds.Add(dIM_3D);
                            }
                            // The search stops at the first match whether or not a dimension was
                            // created, so each bend looks at one backward neighbour only.
                            break;
                        }
                    }
                    // After the backward search the code walks forward from the next element id up
                    // to the highest one. A match here needs the element's to-node to be among the
                    // known nodes.
                    for (int i = I_ID + 1; i <= s3d.CII_EL_TBLs.Max(r => r.EL_ID); i++)
                    {
                        var v = s3d.CII_EL_TBLs.Where(r => r.EL_ID == i).Join(s3d.CII_COOR_TBLs, r => r.EL_FROM, r => r.COOR_NODE, (r1, r2) => new
                        {
                            r1.EL_FROM,
                            r1.EL_TO,
                            r1.EL_OD,
                            X2 = r2.COOR_X,
                            Y2 = r2.COOR_Y,
                            Z2 = r2.COOR_Z,
                        }).FirstOrDefault();
                        if (v != null && nODEs.Contains(v.EL_TO))
                        {
                            nODE1 = changedBend; nODE2 = v.EL_TO;
                            // The same JOBNAME check runs again, so if the backward search already
                            // added a dimension for this report, nothing more is added here.
                            var dimTmp = dIM_3Ds.Where(r => r.T_V3Ds.Any(t => t.StressFileID == s3d.JOBNAME)).FirstOrDefault();
                            if (dimTmp == null)
                            {

                                Point3D point2 = new Point3D(coor.X1 * EL_PRITERO.GPS, coor.Y1 * EL_PRITERO.GPS, coor.Z1 * EL_PRITERO.GPS);
                                Point3D Point3 = new Point3D(v.X2 * EL_PRITERO.GPS, v.Y2 * EL_PRITERO.GPS, v.Z2 * EL_PRITERO.GPS);
                                string angle_s = "";
                                DIM_3D dIM_3D = new DIM_3D(nODE1, nODE2, point2, Point3, OD, 1, true, false, s3d, ref angle_s);
                                dIM_3Ds.Add(dIM_3D);
                            }
                            break;
                        }
                    }
                }
                // Once all bends are processed, the report's dimension, whether just made or
                // already present, has its line and label visuals added to SortViewPort.
                var dimTmp_ = dIM_3Ds.Where(r => r.T_V3Ds.Any(t => t.StressFileID == s3d.JOBNAME)).FirstOrDefault();
                if (dimTmp_ != null)
                {
                    foreach (var v2 in dimTmp_.V3Ds)
                    {
                        SortViewPort.Children.Add(v2);
                    }
                    foreach (var v2 in dimTmp_.T_V3Ds)
                    {
                        SortViewPort.Children.Add(v2);
                    }
                }

            }

            // Dimensions not marked IsforChange were not removed above. Their visuals are added to
            // SortViewPort here.
            foreach (var v1 in dIM_3Ds.Where(r => !r.IsforChange))
            {
                foreach (var v2 in v1.V3Ds)
                {
                    SortViewPort.Children.Add(v2);
                }
                foreach (var v2 in v1.T_V3Ds)
                {
                    SortViewPort.Children.Add(v2);
                }
            }
        }
        /// <summary>
        /// Rebuilds displacement markers at bend and load nodes of every selected stressed report.
        /// Only movements above a display threshold are shown.
        /// </summary>
        private void Show_Displ_Plot_forSystemView()
        {
            if (SelsPDFs_STRESSED.Count() == 0) return;
            // Every earlier marker is removed from both viewports, and the list is then cleared,
            // so each call starts from an empty set.
            foreach (DISPL_3D DISPL_3D in dISPL_3Ds)
            {
                foreach (MeshElement3D v3d in DISPL_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(v3d);
                    SortViewPort.Children.Remove(v3d);
                }
                foreach (var v2 in DISPL_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(v2);
                    SortViewPort.Children.Remove(v2);
                }
            }
            dISPL_3Ds.Clear();
            foreach (SReport sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                List<int> nODEs = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();


                // Normalises the report's displacement unit text to either "mm" or "in", because
                // the threshold and rounding checks below compare against exactly those strings.
                // For example, "mm." becomes "mm" and "inch." becomes "in".
                string UNIT_s = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");
                List<int> nodes_Interest = new List<int>();
                // Bend reference nodes are kept separately because the marker constructor is told
                // whether its node is a bend.
                List<int> nodes_Bends = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
                nodes_Interest.AddRange(nodes_Bends);
                nodes_Interest.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());
                // Filtering the displacement rows rather than the node list means a node that is
                // both a bend and a load point still yields one marker per displacement row.
                foreach (DISPLACEMENTS_TBL displ in sReport.DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE) && nODEs.Contains(r.NODE)))
                {
                    int nODE = displ.NODE;
                    // Skewed nodes that are not flat-turn elbows are shown with axial, lateral and
                    // lift-off components. Every other node uses global X, Z and lift-off.
                    if (displ.IsSkewed && !displ.IsFlatTurnElbow)
                    {
                        double dAX = 0; double dDA = 0; double dDL = 0;
                        if (displ.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                        {
                            // Values are rounded to whole millimetres or to one decimal inch. For
                            // example, 63.4 mm shows as 63, and 2.37 in shows as 2.4.
                            dAX = Math.Round(displ.DA_MAX, UNIT_s == "mm" ? 0 : 1);
                        }
                        if (displ.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                        {
                            dDA = Math.Round(displ.DL_MAX, UNIT_s == "mm" ? 0 : 1);
                        }
                        if (displ.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dDL = Math.Round(displ.DY_LIFTOFF, UNIT_s == "mm" ? 0 : 1);
                        }
                        // A skewed node with only lift-off gets no marker. In the other branch,
                        // lift-off alone is enough to draw one.
                        if (dAX == 0 && dDA == 0) continue;
                        // The axial and lateral values are passed by reference, so this call can
                        // change them, using the node's COOR_VH and the X and Z maxima, before the
                        // marker is built.
                        DISPLACEMENTS_TBL.UpdateDADLwithSign(displ.COOR_TBL.COOR_VH, displ.DX_MAX, displ.DZ_MAX, ref dAX, ref dDA);
                        // The true argument selects the skewed form, where the three values are
                        // read as axial, lateral and lift-off.
                        DISPL_3D dISPL_3D = new DISPL_3D(nODE, nodes_Bends.Contains(nODE), sReport.CII_EL_TBLs,
                            sReport.CII_COOR_TBLs, true, dAX, dDA, dDL, 1, sReport, false);
                        dISPL_3Ds.Add(dISPL_3D);
                        foreach (MeshElement3D v3d in dISPL_3D.V3Ds)
                        {
                            SortViewPort.Children.Add(v3d);
                        }
                        foreach (var v2 in dISPL_3D.T_V3Ds)
                        {
                            SortViewPort.Children.Add(v2);
                        }
                    }
                    else
                    {
                        double dX = 0; double dZ = 0; double dY = 0;
                        // The fixed limits are 50 mm or 2 in on the absolute value, so negative
                        // movements also count. For example, -2.37 in is shown as -2.4, while 1.9
                        // in stays 0 and is not drawn.
                        if ((UNIT_s == "mm" && displ.DX_MAX.Abs() >= 50) || (UNIT_s == "in" && displ.DX_MAX.Abs() >= 2))
                        {
                            dX = Math.Round(displ.DX_MAX, UNIT_s == "mm" ? 0 : 1);
                        }
                        if ((UNIT_s == "mm" && displ.DZ_MAX.Abs() >= 50) || (UNIT_s == "in" && displ.DZ_MAX.Abs() >= 2))
                        {
                            dZ = Math.Round(displ.DZ_MAX, UNIT_s == "mm" ? 0 : 1);
                        }
                        if (displ.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dY = Math.Round(displ.DY_LIFTOFF, UNIT_s == "mm" ? 0 : 1);
                        }
                        // A marker is drawn only if at least one component passed its limit.
                        if (dX == 0 && dZ == 0 && dY == 0) continue;
                        // The false argument selects the global form, where the values are read as
                        // X, Z and lift-off.
                        DISPL_3D dISPL_3D = new DISPL_3D(nODE, nodes_Bends.Contains(nODE), sReport.CII_EL_TBLs,
                            sReport.CII_COOR_TBLs, false, dX, dZ, dY, 1, sReport, false);
                        dISPL_3Ds.Add(dISPL_3D);
                        foreach (MeshElement3D v3d in dISPL_3D.V3Ds)
                        {
                            SortViewPort.Children.Add(v3d);
                        }
                        foreach (var v2 in dISPL_3D.T_V3Ds)
                        {
                            SortViewPort.Children.Add(v2);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Rebuilds the whole plot from the current selections, then reapplies supports, the smart
        /// view option and the coordinate labels.
        /// </summary>
        public void ShowPlot()
        {
            ProgressReportModel progressReportModel = new ProgressReportModel();
            // Viewports and element lists are cleared before the emptiness check, so an empty
            // selection leaves an empty view.
            PlotTools.ViewPortReset(MainViewPort, SortViewPort);
            EL_3DMs.Clear();
            SUPP_3DMs.Clear();
            EL_3DMs_forSGenM.Clear();
            SUPP_3DMs_forSGenM.Clear();
            if (SelsPDFs_STRESSED.Count() == 0 && SelsPDFs_NEW.Count() == 0) return;
            // Stressed PDFs without a parsed report are skipped. The elements of the others are
            // collected here but added to the viewport only later, once their transparency has
            // been set.
            foreach (SPDF stress in SelsPDFs_STRESSED)
            {
                if (stress.sReport != null)
                {
                    PlotTools.Create_Elements3D_sReport(null, stress, stress.IsLatest, false);
                    EL_3DMs.AddRange(stress.sReport.EL_3DMs);
                }
            }

            // Design models that are not shared by several PDFs are each built and added once.
            foreach (SPDF new_design_Iso in SelsPDFs_NEW.Where(r => r.IsWithDesignISO == true && r.IsISOSourceforMultiple == false))
            {
                PlotTools.Create_Elements3D_sGenM(new_design_Iso, new_design_Iso.IsLatest, new_design_Iso.IsStressed, 1);
                EL_3DMs_forSGenM.AddRange(new_design_Iso.sGenM.EL_3DMs);
                foreach (EL_PRITERO EL_PRITERO_ in new_design_Iso.sGenM.EL_3DMs)
                {
                    SortViewPort.Children.Add(EL_PRITERO_.L3D);
                }
            }

            // PDFs that share an ISO source are grouped by that source, and only the first PDF of
            // each group is built. This keeps the same geometry from being drawn several times.
            foreach (SPDF stress in SelsPDFs_NEW.Where(r => r.IsWithDesignISO == true && r.IsISOSourceforMultiple == true && r.sGenM != null).GroupBy(gr => gr.ISOSource).Select(gr => gr.First()))
            {
                PlotTools.Create_Elements3D_sGenM(stress, stress.IsLatest, stress.IsStressed, 1);
                EL_3DMs_forSGenM.AddRange(stress.sGenM.EL_3DMs);
                foreach (EL_PRITERO EL_PRITERO in stress.sGenM.EL_3DMs)
                {
                    SortViewPort.Children.Add(EL_PRITERO.L3D);
                }
            }



            foreach (EL_PRITERO eL_PRITERO in EL_3DMs)
            {
                // The current global transparency is applied to each element before its model is
                // added.
                eL_PRITERO.Transparency = RalleTro.Extensions.ViewOptions.Transparency;
                SortViewPort.Children.Add(eL_PRITERO.V3D);
            }
            Show_Supports();

            // Both handlers are called with a null sender so they re-apply the current view
            // options to the freshly built scene.
            SmartViewOption_Click(null, null);

            ChkViewCoord_Click(null, null);
        }
        /// <summary>
        /// Syncs the coordinate-label setting across the context menu, the main menu, the check box
        /// and the command, then redraws the labels.
        /// </summary>
        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            // When the sender is a control, its checked state becomes the flag. When the sender is
            // the command, the flag is toggled. Any other sender, such as the null passed from
            // ShowPlot, leaves the flag unchanged.
            if (sender == cmforMainViewPort_ViewCoordinates) viewOptions.IsShowCoordinates = (bool)cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates) viewOptions.IsShowCoordinates = (bool)mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord) viewOptions.IsShowCoordinates = (bool)chkViewCoord.IsChecked;
            else if (sender == RalleTro.Tools.MyCommands.ShowCoordinates) viewOptions.IsShowCoordinates = !viewOptions.IsShowCoordinates;
            // All three controls are set from the flag, so whichever one changed it, they all end
            // up showing the same state.
            cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;

            // Labels are always removed first and are added back only when the flag is set, so
            // turning the option off clears them and turning it on does not duplicate them.
            foreach (COOR_3D cOOR_3D in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(cOOR_3D.T_V3D);
                SortViewPort.Children.Remove(cOOR_3D.T_V3D);
            }
            if (viewOptions.IsShowCoordinates)
            {
                Show_CoordinatesforSystemView();
            }
        }
    }
}
