/*
 * Builds the 3D view for the current sPDFViewMode. It first resets the viewports, then adds the
 * L3D or V3D visuals of one or two loaded models to SortViewPort, and widens one shared bounding
 * box from each set it draws. In the StressVSIFC and StressVSNEW modes it can limit the stress
 * report to the elements found in the other model's boxes. It then grows that set along bends,
 * connected segments and gaps inside segments, and stores the matching nodes in nODEs_Overwrapped
 * so the later overlays label only those nodes. After the overlays are drawn, the orthographic
 * camera is aimed at the centre of the box. The displacement and coordinate grid columns are then
 * rebuilt from the report's units and number format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
namespace SPDFViewer
{
    public partial class FrmSPDFViewer
    {
        /// <summary>
        /// Redraws everything from scratch on each call, in a fixed order: reset, model visuals
        /// with bounds, overlays, camera, then grid columns. The camera step depends on the bounds
        /// gathered in the switch. The overlay calls in the StressVSIFC and StressVSNEW modes
        /// depend on nODEs_Overwrapped having been refilled in the switch.
        /// </summary>
        public void ShowPlot()
        {

            // The reset runs before the early return below, so it happens even when there is
            // nothing to draw.
            PlotTools.ViewPortReset(MainViewPort, SortViewPort);
            // Min values start at 1e12 and max values at -1e12, and all six are passed by ref to
            // every ReturnBoundary call below. If no branch reaches a ReturnBoundary call, MaxX -
            // MinX stays at -2e12 and the camera block further down is skipped.
            double MinX = Math.Pow(10, 12), MinY = Math.Pow(10, 12), MinZ = Math.Pow(10, 12), MaxX = -Math.Pow(10, 12), MaxY = -Math.Pow(10, 12), MaxZ = -Math.Pow(10, 12);


            // Only these two fields are tested here. Each mode branch below checks its own models
            // before drawing them.
            if (sReport == null && sGenM == null)
                return;

            // Emptied on every redraw, before any mode branch or overlay runs.
            this.cONN_3DMs.Clear();


            // Each case picks which models are drawn and which of them feed the bounding box. The
            // overlay and camera code after the switch is shared by all modes.
            switch (sPDFViewMode)
            {
                // The IFC model is drawn from its sGenM as L3D visuals, and the stress report is
                // drawn as V3D visuals. eL_IDs decides which report elements are built.
                case sPDFViewModes.StressVSIFC:
                    #region
                    if (IsViewSGenM && sPDF_IFC != null)
                    {
                        // Builds the EL_3DMs of the IFC model. The loop right after reads them, so
                        // this call must come first.
                        PlotTools.Create_Elements3D_sGenM(sPDF_IFC, sPDF_IFC.IsLatest, false, 1, EL_PRITERO.UNIT_L);
                        foreach (EL_PRITERO eL_PRITERO in sPDF_IFC.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);
                        // The IFC model always sets the bounds when it is drawn. The stress report
                        // adds to them only under the condition near the end of this case.
                        EL_PRITERO.ReturnBoundary(sPDF_IFC.sGenM.EL_3DMs, ref MinX, ref MinY, ref MinZ, ref MaxX, ref MaxY, ref MaxZ);
                    }

                    if (sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        // The element IDs handed to Create_Elements3D_sReport. It can hold the
                        // same ID more than once, which the Contains checks below ignore.
                        List<int> eL_IDs;

                        // Filtered path: start from the elements that fall in the IFC model's
                        // boxes, then grow the set in several passes. Each pass reads the set as
                        // the earlier passes left it, so the order of the passes matters.
                        if (IsViewOverwrappedELsOnly && sPDF_IFC != null)
                        {
                            eL_IDs = new List<int>();
                            // With the extended option, one VBox of the IFC model is used.
                            // Otherwise the list of VBoxes of its sGenM is used.
                            if (isExtendedVBoxforIFC)
                            {
                                eL_IDs = sPDF_Stress.sReport.GetOverwrappedELIDs(sPDF_IFC.VBox, isExtendedVBoxforIFC);
                            }
                            else
                            {


                                eL_IDs = sPDF_Stress.sReport.GetOverwrappedELIDs(sPDF_IFC.sGenM.VBoxes);
                            }

                            // Joins each selected element that has a bend entry (EL_BENDAUX > 0)
                            // to its row in CII_BEND_TBLs and keeps the element's end node. The
                            // query is lazy, and its filter reads eL_IDs while the loop below adds
                            // to it. So an ID added in the loop can still match a row that has not
                            // been reached yet.
                            var rs1 = from r1 in sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_BENDAUX > 0)
                                      join r2 in sPDF_Stress.sReport.CII_BEND_TBLs
                                      on r1.EL_BENDAUX equals r2.BEND_ID
                                      select new { Node_From = r1.EL_TO, N1 = r2.BEND_NODE1, N2 = r2.BEND_NODE2, N3 = r2.BEND_NODE3 };

                            foreach (var r1 in rs1)
                            {
                                // Follows one segment on from the bend. It finds the first PCF
                                // segment that starts at the element's end node, then the first
                                // element that ends where that segment ends, and adds that
                                // element. Example: element 30 ends at node 40, segment 40→60
                                // exists, and element 52 ends at 60, so 52 is added.
                                var r1_1 = sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_SNODE == r1.Node_From).FirstOrDefault(); ;
                                if (r1_1 != null)
                                {
                                    var Auxes = sPDF_Stress.sReport.CII_EL_TBLs.Where(r => r.EL_TO == r1_1.SEGM_ENODE).Select(r => new { r.EL_ID }).FirstOrDefault();
                                    if (Auxes != null)
                                        eL_IDs.Add(Auxes.EL_ID);

                                }

                            }




                            // Pairs each selected element with every segment of header type 10,
                            // 11, 20 or 21 whose start node is the element's from or to node, and
                            // yields that segment's end node. Like rs1, this is evaluated lazily
                            // against the growing eL_IDs.
                            var rs2 = from e in sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).SelectMany(r1 => sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 10 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 11 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 20 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 21), (r1, r2) => new { r1, r2 })
                                      where e.r1.EL_FROM == e.r2.SEGM_SNODE || e.r1.EL_TO == e.r2.SEGM_SNODE
                                      select new { node = e.r2.SEGM_ENODE };

                            foreach (var r2 in rs2)
                            {
                                // Adds only the first element that starts or ends at the reached
                                // node, not every element touching it.
                                var Auxes = sPDF_Stress.sReport.CII_EL_TBLs.Where(r => r.EL_FROM == r2.node || r.EL_TO == r2.node).Select(r => new { r.EL_ID }).FirstOrDefault();
                                if (Auxes != null)
                                    eL_IDs.Add(Auxes.EL_ID);
                            }
                            // Fills gaps inside multi-element segments; segments whose start and
                            // end node are equal are not considered.
                            foreach (var r2 in sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_SNODE != r.SEGM_ENODE))
                            {
                                // SEGM_MEMO is read as node numbers separated by "-". A segment
                                // whose start or end node appears more than once in it is skipped.
                                var nosInMemo = r2.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
                                if (nosInMemo.Count(r => r == r2.SEGM_SNODE) > 1 || nosInMemo.Count(r => r == r2.SEGM_ENODE) > 1)
                                    continue;
                                // Only segments that already share at least one element with the
                                // set are widened.
                                if (r2.SEGM_ELIDs.Count(r => eL_IDs.Contains(r)) > 0)
                                {
                                    // minIndex and maxIndex end up as the first and last positions
                                    // in SEGM_ELIDs that hold a selected ID. They keep their start
                                    // values only if no ID matches, which the check above rules
                                    // out.
                                    int minIndex = 10000000, maxIndex = -1;
                                    foreach (var elId in eL_IDs)
                                    {
                                        // IndexOf gives the first position, so an ID listed twice
                                        // in the segment counts at its first place only.
                                        var index = r2.SEGM_ELIDs.IndexOf(elId);
                                        if (index < 0)
                                            continue;
                                        int eLFrom = 0;
                                        if (index < minIndex)
                                        {
                                            minIndex = index;

                                        }
                                        if (index > maxIndex)
                                        {
                                            maxIndex = index;

                                        }

                                    }
                                    // The gap must hold at least one element. Example: SEGM_ELIDs
                                    // = [5, 6, 7, 8] with 5 and 8 selected gives minIndex 0 and
                                    // maxIndex 3, so 6 and 7 are added. If only 5 and 6 are
                                    // selected, 1 > 0 + 1 is false and nothing is added. The
                                    // second test always holds, because maxIndex comes from
                                    // IndexOf.
                                    if (maxIndex > minIndex + 1 && maxIndex < r2.SEGM_ELIDs.Count)
                                    {
                                        // Position is again taken by first occurrence, so each ID
                                        // is judged by where it first appears in the segment.
                                        var elIDs_Add = r2.SEGM_ELIDs.Where(r => r2.SEGM_ELIDs.IndexOf(r) > minIndex && r2.SEGM_ELIDs.IndexOf(r) < maxIndex).ToList();
                                        var aux1 = string.Join(",", elIDs_Add);
                                        var aux2 = string.Join(",", eL_IDs);
                                        // Added after the inner foreach over eL_IDs has finished,
                                        // so that loop never sees its list change while it runs.
                                        eL_IDs.AddRange(elIDs_Add);
                                    }
                                }
                            }






                            // Rebuilt from scratch on this path. It collects both end nodes of
                            // every selected element, and the overlay calls after the switch use
                            // it to limit coordinates, columns, node numbers, dimensions, loads,
                            // displacements and notes.
                            nODEs_Overwrapped.Clear();
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM).ToList());
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO).ToList());
                            // Repeats are removed before the bend nodes are added. Bend nodes
                            // added below can still repeat a node already in the list.
                            nODEs_Overwrapped = nODEs_Overwrapped.Distinct().ToList();
                            // For each bend whose reference node is already in the list, adds its
                            // three bend nodes, where 0 means no node. The filter reads the list
                            // as it grows, so a node added here can match a later bend row.
                            foreach (var r in sPDF_Stress.sReport.CII_BEND_TBLs.Where(r => nODEs_Overwrapped.Contains(r.BEND_REF_NODE)))
                            {
                                if (r.BEND_NODE1 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE1);
                                if (r.BEND_NODE2 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE2);
                                if (r.BEND_NODE3 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE3);

                            }

                            // Adds ID + 1 for every selected element with a bend entry. The list
                            // is built with ToList before AddRange, so eL_IDs is not changed while
                            // it is being read.
                            eL_IDs.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_BENDAUX > 0).Select(r => (r.EL_ID + 1)).ToList());

                        }
                        else
                        {
                            // Unfiltered path: every element of the report is drawn.
                            eL_IDs = sPDF_Stress.sReport.CII_EL_TBLs.Select(r => (r.EL_ID)).ToList();

                            // This branch does not clear nODEs_Overwrapped first, so anything it
                            // held from earlier calls stays in it. Distinct only removes the
                            // repeats.
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM).ToList());
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO).ToList());
                            nODEs_Overwrapped = nODEs_Overwrapped.Distinct().ToList();
                            foreach (var r in sPDF_Stress.sReport.CII_BEND_TBLs.Where(r => nODEs_Overwrapped.Contains(r.BEND_REF_NODE)))
                            {
                                if (r.BEND_NODE1 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE1);
                                if (r.BEND_NODE2 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE2);
                                if (r.BEND_NODE3 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE3);

                            }




                        }




                        // Builds the report's EL_3DMs for the chosen IDs, and the loop below reads
                        // them.
                        PlotTools.Create_Elements3D_sReport(null, sPDF_Stress, sPDF_Stress.IsLatest, eL_IDs);
                        foreach (EL_PRITERO eL_PRITERO in sPDF_Stress.sReport.EL_3DMs)
                        {
                            // Each element gets the transparency from the view options before its
                            // V3D is added.
                            eL_PRITERO.Transparency = ViewOptions.Transparency;
                            this.SortViewPort.Children.Add(eL_PRITERO.V3D);
                        }
                        // The report sets the bounds only if there is no drawn IFC model or when
                        // the view is filtered. In the full view with an IFC model, the camera
                        // frames the IFC model alone.
                        if (sPDF_IFC == null || sPDF_IFC.sGenM == null || sPDF_IFC.sGenM.EL_3DMs.Count() == 0 || IsViewOverwrappedELsOnly)
                            EL_PRITERO.ReturnBoundary(sPDF_Stress.sReport.EL_3DMs, ref MinX, ref MinY, ref MinZ, ref MaxX, ref MaxY, ref MaxZ);

                    }



                    #endregion
                    break;
                // Works like StressVSIFC, with sPDF_NEW in place of sPDF_IFC and one extra null
                // check on its sGenM.
                case sPDFViewModes.StressVSNEW:
                    #region
                    if (IsViewSGenM && sPDF_NEW != null && sPDF_NEW.sGenM != null)
                    {
                        PlotTools.Create_Elements3D_sGenM(sPDF_NEW, sPDF_NEW.IsLatest, false, 1, EL_PRITERO.UNIT_L);

                        foreach (EL_PRITERO eL_PRITERO in sPDF_NEW.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);
                        EL_PRITERO.ReturnBoundary(sPDF_NEW.sGenM.EL_3DMs, ref MinX, ref MinY, ref MinZ, ref MaxX, ref MaxY, ref MaxZ);
                    }

                    if (sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        List<int> eL_IDs;

                        // If the extended option is off and sPDF_NEW has no sGenM, eL_IDs stays
                        // the empty list made below, and none of the growing passes can add to it.
                        if (IsViewOverwrappedELsOnly && sPDF_NEW != null)
                        {
                            eL_IDs = new List<int>();
                            if (isExtendedVBoxforNEW)
                            {
                                eL_IDs = sPDF_Stress.sReport.GetOverwrappedELIDs(sPDF_NEW.VBox, isExtendedVBoxforNEW);
                            }
                            else
                            {
                                if (sPDF_NEW.sGenM != null)
                                {
                                    eL_IDs = sPDF_Stress.sReport.GetOverwrappedELIDs(sPDF_NEW.sGenM.VBoxes);
                                }
                            }
                            // Same bend pass as in StressVSIFC. It is lazy too, so it reads eL_IDs
                            // as the loop grows it.
                            var rs1 = from r1 in sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_BENDAUX > 0)
                                      join r2 in sPDF_Stress.sReport.CII_BEND_TBLs
                                      on r1.EL_BENDAUX equals r2.BEND_ID
                                      select new { Node_From = r1.EL_TO, N1 = r2.BEND_NODE1, N2 = r2.BEND_NODE2, N3 = r2.BEND_NODE3 };

                            foreach (var r1 in rs1)
                            {
                                var r1_1 = sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_SNODE == r1.Node_From).FirstOrDefault(); ;
                                if (r1_1 != null)
                                {
                                    var Auxes = sPDF_Stress.sReport.CII_EL_TBLs.Where(r => r.EL_TO == r1_1.SEGM_ENODE).Select(r => new { r.EL_ID }).FirstOrDefault();
                                    if (Auxes != null)
                                        eL_IDs.Add(Auxes.EL_ID);

                                }

                            }




                            // Same connected-segment pass, for header types 10, 11, 20 and 21.
                            var rs2 = from e in sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).SelectMany(r1 => sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 10 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 11 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 20 ||
                                                                                                                                                                            r.SEGM_HEADERTYPE == 21), (r1, r2) => new { r1, r2 })
                                      where e.r1.EL_FROM == e.r2.SEGM_SNODE || e.r1.EL_TO == e.r2.SEGM_SNODE
                                      select new { node = e.r2.SEGM_ENODE };

                            foreach (var r2 in rs2)
                            {
                                var Auxes = sPDF_Stress.sReport.CII_EL_TBLs.Where(r => r.EL_FROM == r2.node || r.EL_TO == r2.node).Select(r => new { r.EL_ID }).FirstOrDefault();
                                if (Auxes != null)
                                    eL_IDs.Add(Auxes.EL_ID);
                            }
                            // Same gap filling inside segments as in StressVSIFC. Example:
                            // SEGM_ELIDs [5, 6, 7, 8] with 5 and 8 selected adds 6 and 7.
                            foreach (var r2 in sPDF_Stress.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_SNODE != r.SEGM_ENODE))
                            {
                                var nosInMemo = r2.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
                                if (nosInMemo.Count(r => r == r2.SEGM_SNODE) > 1 || nosInMemo.Count(r => r == r2.SEGM_ENODE) > 1)
                                    continue;
                                if (r2.SEGM_ELIDs.Count(r => eL_IDs.Contains(r)) > 0)
                                {
                                    int minIndex = 10000000, maxIndex = -1;
                                    foreach (var elId in eL_IDs)
                                    {
                                        var index = r2.SEGM_ELIDs.IndexOf(elId);
                                        if (index < 0)
                                            continue;
                                        int eLFrom = 0;
                                        if (index < minIndex)
                                        {
                                            minIndex = index;

                                        }
                                        if (index > maxIndex)
                                        {
                                            maxIndex = index;

                                        }

                                    }
                                    if (maxIndex > minIndex + 1 && maxIndex < r2.SEGM_ELIDs.Count)
                                    {
                                        var elIDs_Add = r2.SEGM_ELIDs.Where(r => r2.SEGM_ELIDs.IndexOf(r) > minIndex && r2.SEGM_ELIDs.IndexOf(r) < maxIndex).ToList();
                                        var aux1 = string.Join(",", elIDs_Add);
                                        var aux2 = string.Join(",", eL_IDs);
                                        eL_IDs.AddRange(elIDs_Add);
                                    }
                                }
                            }

                            // Node list for the filtered overlays, rebuilt the same way as in
                            // StressVSIFC.
                            nODEs_Overwrapped.Clear();
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM).ToList());
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO).ToList());
                            nODEs_Overwrapped = nODEs_Overwrapped.Distinct().ToList();
                            foreach (var r in sPDF_Stress.sReport.CII_BEND_TBLs.Where(r => nODEs_Overwrapped.Contains(r.BEND_REF_NODE)))
                            {
                                if (r.BEND_NODE1 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE1);
                                if (r.BEND_NODE2 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE2);
                                if (r.BEND_NODE3 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE3);

                            }

                            // Adds the next ID after each selected element that has a bend entry.
                            eL_IDs.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_BENDAUX > 0).Select(r => (r.EL_ID + 1)).ToList());

                        }
                        else
                        {

                            // Unfiltered: all report elements. As in StressVSIFC,
                            // nODEs_Overwrapped is added to here without being cleared first.
                            eL_IDs = sPDF_Stress.sReport.CII_EL_TBLs.Select(r => (r.EL_ID)).ToList();




                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM).ToList());
                            nODEs_Overwrapped.AddRange(sPDF_Stress.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO).ToList());
                            nODEs_Overwrapped = nODEs_Overwrapped.Distinct().ToList();
                            foreach (var r in sPDF_Stress.sReport.CII_BEND_TBLs.Where(r => nODEs_Overwrapped.Contains(r.BEND_REF_NODE)))
                            {
                                if (r.BEND_NODE1 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE1);
                                if (r.BEND_NODE2 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE2);
                                if (r.BEND_NODE3 != 0)
                                    nODEs_Overwrapped.Add(r.BEND_NODE3);

                            }

                        }







                        // Builds the report's EL_3DMs for the IDs chosen above.
                        PlotTools.Create_Elements3D_sReport(null, sPDF_Stress, sPDF_Stress.IsLatest, eL_IDs);
                        foreach (EL_PRITERO eL_PRITERO in sPDF_Stress.sReport.EL_3DMs)
                        {
                            eL_PRITERO.Transparency = ViewOptions.Transparency;
                            this.SortViewPort.Children.Add(eL_PRITERO.V3D);
                        }
                        // Same bounds rule as in StressVSIFC: the report counts only if there is
                        // no drawn NEW model or the view is filtered.
                        if (sPDF_NEW == null || sPDF_NEW.sGenM == null || sPDF_NEW.sGenM.EL_3DMs.Count() == 0 || IsViewOverwrappedELsOnly)
                            EL_PRITERO.ReturnBoundary(sPDF_Stress.sReport.EL_3DMs, ref MinX, ref MinY, ref MinZ, ref MaxX, ref MaxY, ref MaxZ);

                    }
                    #endregion
                    break;

                // The design model of sPDF is built from its sGenM when it has an ISO source. Its
                // report is drawn on top as V3D.
                case sPDFViewModes.DesignVSStress:

                    if (sPDF != null && sPDF.IsWithISOSource)
                    {
                        // vBOX stays null unless sPDF is marked for multiple sources and has a
                        // report. In that case the report's VBox is passed on.
                        VBOX vBOX = null;
                        if (sPDF.IsISOSourceforMultiple)
                        {
                            if (sPDF.sReport != null)
                            {
                                vBOX = sPDF.sReport.VBox;
                            }
                        }

                        PlotTools.Create_Elements3D_sGenM(sPDF, sPDF.IsLatest, sPDF.IsStressed, 1, EL_PRITERO.UNIT_L, vBOX: vBOX);
                        // The bounds take in the design model even when IsViewSGenM is false and
                        // its L3D visuals are not added.
                        EL_PRITERO.ReturnBoundary(sPDF.sGenM.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);





                        if (IsViewSGenM)
                        {
                            if (sPDF.sGenM != null && sPDF.sGenM.EL_3DMs.Count() > 0)
                            {
                                foreach (EL_PRITERO eL_PRITERO in sPDF.sGenM.EL_3DMs)
                                    this.SortViewPort.Children.Add(eL_PRITERO.L3D);
                            }
                        }






                    }
                    if (sPDF != null && sPDF.sReport != null)
                    {

                        // Builds every element of the report. The false argument replaces the ID
                        // list used in the stress modes.
                        PlotTools.Create_Elements3D_sReport(null, sPDF, sPDF.IsLatest, false);
                        foreach (EL_PRITERO eL_PRITERO in sPDF.sReport.EL_3DMs)
                        {
                            eL_PRITERO.Transparency = ViewOptions.Transparency;
                            this.SortViewPort.Children.Add(eL_PRITERO.V3D);
                        }



                        // The report widens the bounds already set by the design model, so the
                        // camera frames both.
                        EL_PRITERO.ReturnBoundary(sPDF.sReport.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);



                    }


                    break;
                // Any mode not listed also falls here. The current report is drawn with
                // transparency, and the old report is drawn after it.
                case sPDFViewModes.StressVSStress:
                default:

                    if (sPDF.sReport != null)
                    {
                        PlotTools.Create_Elements3D_sReport(null, sPDF, sPDF.IsLatest, false);
                        foreach (EL_PRITERO eL_PRITERO in sPDF.sReport.EL_3DMs)
                        {
                            eL_PRITERO.Transparency = ViewOptions.Transparency;
                            this.SortViewPort.Children.Add(eL_PRITERO.V3D);
                        }

                        EL_PRITERO.ReturnBoundary(sPDF.sReport.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);
                    }
                    if (sPDF_Old != null && sPDF_Old.sReport != null)
                    {
                        // The old report is built with false where the current one passes
                        // IsLatest. Its elements get no Transparency setting here.
                        PlotTools.Create_Elements3D_sReport(null, sPDF_Old, false, false);
                        foreach (EL_PRITERO eL_PRITERO in sPDF_Old.sReport.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.V3D);

                        // Both reports feed the bounds, so the camera frames the union of the two.
                        EL_PRITERO.ReturnBoundary(sPDF_Old.sReport.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);
                    }

                    break;
                // Both design models are drawn from their sGenM. Here vBOX comes from the model's
                // own VBox, not from its report as in DesignVSStress.
                case sPDFViewModes.DesignVSDesign:

                    if (sPDF.IsWithISOSource)
                    {
                        VBOX vBOX = null;
                        if (sPDF.IsISOSourceforMultiple)
                        {
                            vBOX = sPDF.VBox;
                        }
                        PlotTools.Create_Elements3D_sGenM(sPDF, sPDF.IsLatest, sPDF.IsStressed, 1, EL_PRITERO.UNIT_L, vBOX: vBOX);

                        foreach (EL_PRITERO eL_PRITERO in sPDF.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);

                        EL_PRITERO.ReturnBoundary(sPDF.sGenM.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);

                    }

                    // The old model is drawn only if it is loaded and has an ISO source. It widens
                    // the same bounds.
                    if (sPDF_Old != null && sPDF_Old.IsWithISOSource)
                    {
                        VBOX vBOX = null;
                        if (sPDF_Old.IsISOSourceforMultiple)
                        {
                            vBOX = sPDF_Old.VBox;
                        }
                        PlotTools.Create_Elements3D_sGenM(sPDF_Old, sPDF_Old.IsLatest, sPDF_Old.IsStressed, 1, EL_PRITERO.UNIT_L, vBOX: vBOX);

                        foreach (EL_PRITERO eL_PRITERO in sPDF_Old.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);


                        EL_PRITERO.ReturnBoundary(sPDF_Old.sGenM.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);






                    }

                    break;
                // Unlike the other design modes, these calls pass no unit or vBOX arguments.
                // sPDF_NEW is read without a null test, and sPDF_Design is tested.
                case sPDFViewModes.DesignVSNEW:
                    if (sPDF_NEW.IsWithISOSource)
                    {
                        PlotTools.Create_Elements3D_sGenM(sPDF_NEW, sPDF_NEW.IsLatest, sPDF_NEW.IsStressed, 1);

                        foreach (EL_PRITERO eL_PRITERO in sPDF_NEW.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);

                        EL_PRITERO.ReturnBoundary(sPDF_NEW.sGenM.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);

                    }

                    // The design model is optional here and widens the bounds only when it is
                    // drawn.
                    if (sPDF_Design != null && sPDF_Design.IsWithISOSource)
                    {
                        PlotTools.Create_Elements3D_sGenM(sPDF_Design, sPDF_Design.IsLatest, sPDF_Design.IsStressed, 1);

                        foreach (EL_PRITERO eL_PRITERO in sPDF_Design.sGenM.EL_3DMs)
                            this.SortViewPort.Children.Add(eL_PRITERO.L3D);


                        EL_PRITERO.ReturnBoundary(sPDF_Design.sGenM.EL_3DMs, ref MinX, ref MinY,
                                              ref MinZ, ref MaxX,
                                              ref MaxY, ref MaxZ);






                    }

                    break;


            }
            // Supports are drawn in every mode, before the other overlays.
            Show_Supports();

            // Connectors are drawn only in the two modes that draw sPDF's report, and only when
            // sPDF.LEVEL as an integer is above 2.
            if (IsViewISOConnector && (sPDFViewMode == sPDFViewModes.DesignVSStress || sPDFViewMode == sPDFViewModes.StressVSStress) &&
                                       sPDF.LEVEL.ToInt32() > 2)
            {
                Show_Connectors_sReport();
            }
            if (chkViewCoord.IsChecked.GetValueOrDefault())
            {
                // In the two stress-versus-model modes, the overlays get nODEs_Overwrapped so they
                // match the elements drawn. The same test repeats for each overlay below.
                if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW) &&
                                       sPDF_Stress != null && sPDF_Stress.sReport != null)
                {
                    Show_Coordinates(nODEs_Overwrapped);
                }
                else
                {
                    Show_Coordinates();
                }
            }
            // No overlays except supports and coordinates are drawn in DesignVSDesign.
            if (sPDFViewMode != sPDFViewModes.DesignVSDesign)
            {
                if (viewOptions.IsShowColumn)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                         && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Columns(nODEs_Overwrapped);
                    }
                    else
                    {
                        Show_Columns();
                    }
                }


                if (viewOptions.IsShowNode)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Node_Numbers(nODEs_Overwrapped);
                    }
                    else
                    {
                        Show_Node_Numbers();
                    }
                }
                if (viewOptions.IsShowDim)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Changed_Dims(nODEs_Overwrapped);
                    }
                    else
                    {
                        // Dimensions need a loaded sPDF that is not a systems file.
                        if (sPDF != null && !sPDF.IsSystemsPDF)
                            Show_Changed_Dims();
                    }
                }
                // Takes the stress model's report in the stress-versus-model modes and sPDF's
                // report in the two modes that draw it. Other modes draw nothing here.
                if (viewOptions.IsShowHotDeformed)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_HotDefromed_Plot(sPDF_Stress.sReport);
                    }
                    else if ((sPDFViewMode == sPDFViewModes.DesignVSStress || sPDFViewMode == sPDFViewModes.StressVSStress) && sPDF != null && sPDF.sReport != null)
                        Show_HotDefromed_Plot(sPDF.sReport);
                }
                if (viewOptions.IsShowLoad)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Loads_Plot(nODEs_Overwrapped);
                    }
                    else
                    {
                        Show_Loads_Plot();
                    }
                }
                if (viewOptions.IsShowDispl)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Displ_Plot(nODEs_Overwrapped);
                    }
                    else
                    {
                        Show_Displ_Plot();
                    }
                }
                // Restraint and element notes are drawn as a pair. The unfiltered pair needs
                // sReport.
                if (viewOptions.IsShowAnnotation)
                {
                    if ((sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
                                        && sPDF_Stress != null && sPDF_Stress.sReport != null)
                    {
                        Show_Rest_Notes_Plot(nODEs_Overwrapped);
                        Show_EL_Notes(nODEs_Overwrapped);
                    }
                    else if (sReport != null)
                    {
                        Show_Rest_Notes_Plot();
                        Show_EL_Notes();
                    }
                }
            }


            #region
            // The view is set to orthographic before the camera size and position are computed.
            MainViewPort.Orthographic = true;
            #endregion
            #region
            double sizeX = (MaxX - MinX) * 1, sizeY = (MaxY - MinY) * 1, sizeZ = (MaxZ - MinZ) * 1;
            var centerX = 0.5 * (MinX + MaxX); var centerY = 0.5 * (MinY + MaxY); var centerZ = 0.5 * (MinZ + MaxZ);
            // A factor of 1 leaves the bounds unchanged. Any other factor scales them about the
            // centre, for example MinX 0 and MaxX 100 with factor 1.2 become -10 and 110.
            var uniformScale = 1d;
            MinX = centerX + (MinX - centerX) * uniformScale;
            MaxX = centerX + (MaxX - centerX) * uniformScale;
            MinY = centerY + (MinY - centerY) * uniformScale;
            MaxY = centerY + (MaxY - centerY) * uniformScale;
            MinZ = centerZ + (MinZ - centerZ) * uniformScale;
            MaxZ = centerZ + (MaxZ - centerZ) * uniformScale;

            // Fails only while the sentinel bounds are untouched, so nothing gets framed when
            // nothing was drawn.
            if (MaxZ - MinZ >= 0 && MaxY - MinY >= 0 && MaxX - MinX >= 0)
            {
                Point3D llPoint = new System.Windows.Media.Media3D.Point3D(centerX, centerY, centerZ);
                // The current look direction is kept, so the redraw re-centres the view without
                // turning it.
                Vector3D CameraLookDirectionN = this.MainViewPort.CameraController.CameraLookDirection; // normalized
                CameraLookDirectionN.Normalize();
                System.Windows.Media.Media3D.Point3D cameraPosition;
                cameraPosition = new Point3D();
                // Both Y values are doubled before MyFunctions.Dis is taken over the box corners,
                // so height counts twice toward the distance and the view width.
                var diagonalDis_3D = MyFunctions.Dis(MinX, 2 * MinY, MinZ, MaxX, 2 * MaxY, MaxZ);
                // The camera distance never drops below 20000, times 1 for mm or the given factor
                // for other units, times EL_PRITERO.GPS. This keeps a very small model from
                // putting the camera right against it.
                var dis = Math.Max(diagonalDis_3D, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * EL_PRITERO.GPS);

                // The camera is placed dis behind the centre along the look direction. Example:
                // centre (0, 0, 0), direction (0, 0, -1), dis 30000 gives (0, 0, 30000).
                cameraPosition.X = llPoint.X - CameraLookDirectionN.X * dis;
                cameraPosition.Y = llPoint.Y - CameraLookDirectionN.Y * dis;
                cameraPosition.Z = llPoint.Z - CameraLookDirectionN.Z * dis;
                // The orthographic width is set to 1.1 times the distance value, which leaves a
                // margin around the model.
                MainViewPort.Orthographic = true;
                ((System.Windows.Media.Media3D.OrthographicCamera)(MainViewPort.Camera)).Width = diagonalDis_3D * 1.1;
                // These are read before SetView runs, so they hold the camera as it was before
                // this call moves it.
                cameraDefaultPosition = MainViewPort.Camera.Position;
                cameraDefaultTarget = MainViewPort.CameraController.CameraTarget;
                // The look vector is the direction scaled by dis, so it spans exactly from the new
                // position to the centre, with +Y as up.
                this.MainViewPort.SetView(cameraPosition, new System.Windows.Media.Media3D.Vector3D(CameraLookDirectionN.X * dis * 1, CameraLookDirectionN.Y * dis, CameraLookDirectionN.Z * dis),
                                                           new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 500);

            }
            #endregion
            // Side groups are collapsed on every redraw. The loads group is collapsed only for the
            // one license company tested.
            grpSupports.Visibility = Visibility.Collapsed;
            if (MyLicense.Company == Companies.DorviVex)
                grpPelvaVelLoads.Visibility = Visibility.Collapsed;
            grpSupports.Visibility = Visibility.Collapsed;
            grpDisplacements.Visibility = Visibility.Collapsed;
            grpCoordinates.Visibility = Visibility.Collapsed;

            // Without a report, the grid columns are left as they were.
            if (sReport == null)
                return;
            // One number format is shared by all displacement value columns. The node column does
            // not use it.
            var DIS_NUM_FORMAT = sReport.DIS_NUM_FORMAT;
            // Cleared first, so repeated redraws do not stack duplicate columns.
            grdDisplacements.Columns.Clear();
            DataGridTextColumn dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Node",
                Binding = new Binding("NODE_S")

            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            // Star widths share the grid by ratio. With 1.5 for Node and 1 for each of the six
            // others, Node gets 1.5 / 7.5 = 20% of the width.
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);

            // The "\r" in the header puts the unit from sReport.DISUNITS on a second line.
            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Dy__sus\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DY_SUS_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Dx\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DX_MAX_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);


            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Dy\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DY_MAX_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);


            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Dz\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DZ_MAX_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            // Same column pattern: header with unit, shared format, right alignment and one star
            // of width.
            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "|Da|\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DA_MAX_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "|Dl|\r[" + sReport.DISUNITS + "]",
                Binding = new Binding("DL_MAX_S")
            };
            dataGridTextColumn.Binding.StringFormat = DIS_NUM_FORMAT;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);




            //---coordinate
            var unitText = EL_PRITERO.UNIT_L == Unit_Ls.mm ? "mm" : "ft-in";

            // The coordinate headers show mm or ft-in from EL_PRITERO.UNIT_L. These columns set no
            // StringFormat, so the bound values show as they are.
            grdCoordinates.Columns.Clear();
            // This grid binds NODE_P, while the displacement grid binds NODE_S.
            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "Node",
                Binding = new Binding("NODE_P")

            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            // With 1.5 for Node and 1 for each of the four others, Node gets 1.5 / 5.5, about 27%
            // of the width.
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);


            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "NPS",
                Binding = new Binding("NPS_S")

            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            // East, North and EL follow the same pattern, each with the unit text in its header.
            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "East [" + unitText + "]",
                Binding = new Binding("COOR_EAST")
            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);


            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "North [" + unitText + "]",
                Binding = new Binding("COOR_NORTH")
            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn()
            {
                Header = "EL [" + unitText + "]",
                Binding = new Binding("COOR_EL")
            };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);





        }
    }
}
