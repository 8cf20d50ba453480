/*
 * Builds the change review rows shown in the window: one row per active sPDF, in FILE_ID order,
 * listing changed elbows and the support differences between that sPDF's original restraints and
 * the current model restraints. Changed bends come once from SPDF.GetChangedBends. Restraint nodes
 * are excluded from the elbow list if they sit on elements with a zero SteelETypeISO, have no
 * model coordinate, or sit on a rigid's first node. For each sPDF the tagged original restraints
 * are snapped to model nodes, then model restraints are compared node by node, and unsnapped
 * originals are matched by tolerance to report deleted supports. nodesExcluded is shared across
 * the sPDF loop and grows after each sPDF that has original restraints, so sPDF order decides
 * which row reports a given elbow.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Rebuilds every review row and rebinds the list, and also overwrites REST_NODE on the
        /// sPDFs' original restraint rows as a side effect.
        /// </summary>
        public void Show_Changes_BackUp2()
        {
            CNG_REVIEW_TBLs.Clear();

            List<int> validNonZeroETyps = sReport.CII_EL_TBLs.Where(elbl => elbl.SteelETypeISO != 0).Select(elbl => (int)elbl.SteelETypeISO).ToList();
            // Computed once before the loop, so every sPDF is checked against the same
            // bendsinPipes and bendsinRigids node lists.
            var changedBendsAll = RalleTro.SPDF.GetChangedBends(sReport.COOR_UNIT_L, validNonZeroETyps, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sPDFs);
            List<int> nodesExcluded = new List<int>();
            // Restraint nodes on elements with SteelETypeISO 0; a node appears once per matching
            // element/restraint pair, which only matters for Contains checks and so is harmless.
            var nodes1InElbowIsolated = from elbl in sReport.CII_EL_TBLs
                                        where elbl.SteelETypeISO == 0
                                        join rstl in sReport.CII_REST_TBLs on elbl.EL_NODE equals rstl.REST_NODE
                                        select rstl.REST_NODE;
            nodesExcluded.AddRange(nodes1InElbowIsolated);
            // Restraints whose node has no coordinate row at all.
            var restNodesNotInModel = from rstl in sReport.CII_REST_TBLs
                                      where sReport.CII_COOR_TBLs.Count(coor => coor.COOR_NODE == rstl.REST_NODE) == 0
                                      select rstl.REST_NODE;
            nodesExcluded.AddRange(restNodesNotInModel);

            // Element rows whose node is also a rigid's first node; only those that have a
            // restraint row add that node to the exclusions.
            var restNodesOnRigids = from elbl in sReport.CII_EL_TBLs
                                    where elbl.EL_NODE > 0
                                    join rigdl in sReport.CII_RIGID_TBLs.Where(rigdl => rigdl.RIGID_NODE1 > 0) on elbl.EL_NODE equals rigdl.RIGID_NODE1
                                    select elbl;
            foreach(var eachelbl in restNodesOnRigids)
            {
                CII_REST_TBL rest = sReport.CII_REST_TBLs.Where(rstl => rstl.REST_NODE == eachelbl.EL_NODE).FirstOrDefault();
                if (rest != null) nodesExcluded.Add(rest.REST_NODE);
            }

            foreach (var sPDF in sPDFs.Where(sP => sP.IsActive).OrderBy(sP => sP.FILE_ID)) // CHANGE TO FILE_ID FOR CHRONOLOGY
            {
                var cNG_REVIEW_TBL = new CNG_SPDF_TBL() { CNG_FID = sPDF.FILE_ID, CNG_SPDF_NAME = sPDF.Name_sPDF};
                CNG_REVIEW_TBLs.Add(cNG_REVIEW_TBL);

                // Element nodes flagged in either changed-bend list, each taken once.
                List<int> aLLNODEs = sReport.CII_EL_TBLs.Where(elbl => changedBendsAll.bendsinPipes.Contains(elbl.EL_NODE)).Select(elbl => elbl.EL_NODE).Union(
                        sReport.CII_EL_TBLs.Where(elbl => changedBendsAll.bendsinRigids.Contains(elbl.EL_NODE)).Select(elbl => elbl.EL_NODE)
                        ).Distinct().ToList();
                // Adds every positive node of bends whose type isn't 3 or whose tag equals "None"
                // ignoring case; these only produce messages if GetChangedBends also flagged them,
                // because of the filter below.
                foreach (var brd in sReport.CII_BEND_TBLs.Where(brd => brd.BEND_TYPE != 3 || String.Compare(brd.BEND_TAG, "None", true) == 0))
                {
                    if (brd.BEND_NODE1 > 0) aLLNODEs.Add(brd.BEND_NODE1);
                    if (brd.BEND_NODE2 > 0) aLLNODEs.Add(brd.BEND_NODE2);
                    if (brd.BEND_NODE3 > 0) aLLNODEs.Add(brd.BEND_NODE3);
                }
                // Also drops nodes added to nodesExcluded by earlier sPDFs in this loop.
                aLLNODEs.RemoveAll(nd => nodesExcluded.Contains(nd));

                // perform bend change checks
                List<string> lstChanges = new List<string>();
                // E.g. aLLNODEs {10, 20, 30} with only 20 in bendsinRigids keeps {20} and writes
                // "● Elbow, Node[20] changed.".
                var changedAndValidAllNodes = aLLNODEs.Where(nd => changedBendsAll.bendsinPipes.Contains(nd) || changedBendsAll.bendsinRigids.Contains(nd)).ToList();
                if(changedAndValidAllNodes.Count()>0)
                {
                    foreach(var elbow in changedAndValidAllNodes)
                    {
                        lstChanges.Add($"● Elbow, Node[{elbow}] changed.");
                    }
                    cNG_REVIEW_TBL.CNG_NOTES_LAYOUT = String.Join("\r\n", lstChanges);
                    cNG_REVIEW_TBL.IsLayoutChanged = true;
                }
                else
                {
                    // "-" marks a row with no layout change.
                    cNG_REVIEW_TBL.CNG_NOTES_LAYOUT = "-";
                    cNG_REVIEW_TBL.IsLayoutChanged = false;
                }

                // perform support changes checks
                if (sPDF.sGenM.ORI_REST_TBLs.Count == 0)
                {
                    // With no original restraints, no support comparison runs and this sPDF's
                    // nodes are not added to nodesExcluded.
                    cNG_REVIEW_TBL.CNG_NOTES_SUPPORT = "-";
                    cNG_REVIEW_TBL.IsSupportChanged = false;
                }
                else
                {
                    double multiplier = sReport.COOR_UNIT_L == Unit_Ls.Imperial ? 25.4 : 1000.0 / 1000.0;

                    // Only original restraints with at least one tag are snapped to nodes below.
                    var originalRestraints = sPDF.sGenM.ORI_REST_TBLs.Where(orTBL => orTBL.REST_TAGs.Count > 0).ToList();

                    // For a multi-source ISO, tagged originals outside the model's padded bounding
                    // box are dropped before snapping.
                    if (sPDF.IsISOSourceforMultiple)
                    {
                        // Box padding: 4 when EL_PRITERO.UNIT_L is millimetres, otherwise 100.
                        double multcompl = EL_PRITERO.UNIT_L == Unit_Ls.Millimetres ? 4 : 100;
                        var coorsInModel = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero());
                        // With no zero-COOR_VH coordinate the box is skipped and all tagged
                        // originals stay.
                        if (coorsInModel.Count() > 0)
                        {
                            // E.g. model X from 0 to 5000 in millimetres gives the range -4 to
                            // 5004.
                            double Xmin = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Min(coorl => coorl.COOR_X) - multcompl;
                            double Ymin = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Min(coorl => coorl.COOR_Y) - multcompl;
                            double Zmin = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Min(coorl => coorl.COOR_Z) - multcompl;
                            double Xmax = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Max(coorl => coorl.COOR_X) + multcompl;
                            double Ymax = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Max(coorl => coorl.COOR_Y) + multcompl;
                            double Zmax = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).Max(coorl => coorl.COOR_Z) + multcompl;
                            originalRestraints = originalRestraints.Where(orTBL => orTBL.REST_X >= Xmin && orTBL.REST_X <= Xmax && orTBL.REST_Y >= Ymin && orTBL.REST_Y <= Ymax && orTBL.REST_Z >= Zmin && orTBL.REST_Z <= Zmax).ToList();
                        }
                    }

                    // Each kept original restraint snaps to the nearest model node with a zero
                    // COOR_VH, with no distance limit. It gets 0 when no such node exists or when
                    // the model has no restraint or hanger at that node, so the deletion check
                    // below can report it. Restraints dropped by the box filter keep whatever
                    // REST_NODE they already had.
                    foreach (var orTBL in originalRestraints)
                    {
                        // updated for when there are 2 coors within tolerance, to just pick which is nearest
                        var nearCOORs = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_VH.IsZero()).OrderBy(coorl => RalleTro.Tools.MyFunctions.Dis(coorl.COOR_X, coorl.COOR_Y, coorl.COOR_Z, orTBL.REST_X, orTBL.REST_Y, orTBL.REST_Z));
                        var nearCOOR = nearCOORs.FirstOrDefault();
                        if (nearCOOR != null && (sReport.CII_REST_TBLs.Any(rstl => rstl.REST_NODE == nearCOOR.COOR_NODE) || sReport.L_HANGERS_TBLs.Any(hngl => hngl.NODE == nearCOOR.COOR_NODE))) orTBL.REST_NODE = nearCOOR.COOR_NODE;
                        else orTBL.REST_NODE = 0;
                    }

                    // Lists every original restraint left at node 0, ordered by REST_Number, so
                    // the printed node is always 0 and the tags identify it.
                    bool isTAGsBeyondLimits = false;
                    foreach (ORI_REST_TBL orTBL in sPDF.sGenM.ORI_REST_TBLs.Where(rstl => rstl.REST_NODE == 0).OrderBy(rstl => rstl.REST_Number))
                        if (cNG_REVIEW_TBL.CNG_TAGs == "") cNG_REVIEW_TBL.CNG_TAGs = $"● Node[{orTBL.REST_NODE}]: {String.Join("; ", orTBL.REST_TAGs)}";
                        else if (cNG_REVIEW_TBL.CNG_TAGs.Length < 400)
                        {
                            // Lines keep being appended while the text is under 400 characters;
                            // after that the rest are skipped and a trailing "..." is added once.
                            cNG_REVIEW_TBL.CNG_TAGs += "\r\n" + $"● Node[{orTBL.REST_NODE}]: {String.Join("; ", orTBL.REST_TAGs)}";
                        }
                        else isTAGsBeyondLimits = true;
                    if (isTAGsBeyondLimits) cNG_REVIEW_TBL.CNG_TAGs += "\r\n...";

                    // The elbow lines are already joined into CNG_NOTES_LAYOUT, so the list is
                    // reused for support messages.
                    lstChanges.Clear();
                    List<string> lstSuports = new List<string>();

                    List<int> sNODEs = new List<int>();
                    // Restraint nodes matching this exact CIIREST_CTM3 stiffness pattern (Y
                    // stiffness magnitude 1500, X and Z fixed or at least 16000, LX and LZ fixed,
                    // REST_TU equal to SIF_Unit) are left out of the node comparison.
                    var sNODEs3 = sReport.CII_REST_TBLs.Where(rstl => rstl.REST_TYPE == EL_PRITERO.CIIREST_CTM3 && rstl.REST_TU == sReport.SIF_Unit && Math.Abs(rstl.REST_UY_STF) == 1500 && Math.Abs(rstl.REST_LY_STF) == 1500
                                                           && (rstl.REST_UX == EL_PRITERO.CIIREST_FXd || Math.Abs(rstl.REST_UX_STF) >= 16000)
                                                           && (rstl.REST_UZ == EL_PRITERO.CIIREST_FXd || Math.Abs(rstl.REST_UZ_STF) >= 16000)
                                                           && rstl.REST_LX == EL_PRITERO.CIIREST_FXd && rstl.REST_LZ == EL_PRITERO.CIIREST_FXd
                    ).Select(rstl => rstl.REST_NODE).Distinct();
                    if (sNODEs3.Count() > 0) sNODEs.AddRange(sNODEs3);

                    // Hanger nodes with L_HANGER_SIZE 3.0 are left out too.
                    var sNODEs7 = sReport.L_HANGERS_TBLs.Where(rstl => rstl.L_HANGER_SIZE == 3.0).Select(rstl => rstl.L_HANGER_NODE).Distinct();
                    if (sNODEs7.Count() > 0) sNODEs.AddRange(sNODEs7);
                    // Each remaining node with a restraint of type 10 or more is compared once,
                    // using every restraint row on that node.
                    foreach (var sNODE in sReport.CII_REST_TBLs.Where(rstl => rstl.REST_TYPE >= 10 && !sNODEs.Contains(rstl.REST_NODE)).Select(rstl => rstl.REST_NODE).Distinct())
                    {
                        var ciis = sReport.CII_REST_TBLs.Where(rstl => rstl.REST_NODE == sNODE);
                        // First requires a coordinate row for the node; with none it throws
                        // InvalidOperationException.
                        var c = sReport.CII_COOR_TBLs.Where(cl => cl.COOR_NODE == sNODE).First();
                        // The first original restraint snapped to this node above; none means the
                        // model support is new.
                        var orTBL = sPDF.sGenM.ORI_REST_TBLs.Where(ori => ori.REST_NODE == sNODE).FirstOrDefault();
                        if (orTBL == null)
                        {

                            lstChanges.Add($"● Node[{sNODE}]: Support added.");
                            continue;
                        }
                        else
                        {
                            double d = MyFunctions.Dis(c.COOR_X, c.COOR_Y, c.COOR_Z, orTBL.REST_X, orTBL.REST_Y, orTBL.REST_Z);
                            // Relocation threshold is 50 in Imperial, 2 otherwise; e.g. d = 3 in
                            // metric reports a relocation, and the type checks still run.
                            if (d > (sReport.COOR_UNIT_L == Unit_Ls.Imperial ? 50 : 2)) lstChanges.Add($"● Node[{sNODE}]: Support relocated.");
                        }

                        foreach (var ciiTBL in ciis)
                        {
                            int newType = ciiTBL.REST_TYPE;

                            // Types 2 and 4 are remapped before comparison so they can match an
                            // original guide or line stop.
                            if (newType == 2 || newType == 4)  // Check if rest. Types 2 or 4 are correctly registered as directed guide or line stop.
                            {
                                CII_COOR_TBL cTBL;
                                if (SReportRunMode == SReportRunModes.Main)
                                    cTBL = sReport.CII_COOR_TBLs.Where(coornToSel => coornToSel.COOR_VH.IsZero() && coornToSel.COOR_NODE == ciiTBL.REST_NODE && Math.Abs(coornToSel.COOR_RATIO - 1.0) <= 0.01).FirstOrDefault();
                                else
                                    cTBL = sReport.CII_COOR_TBLs.Where(coornToSel => coornToSel.COOR_VH.IsZero() && coornToSel.COOR_NODE == ciiTBL.REST_NODE).FirstOrDefault();
                                // A coordinate with a direction longer than 0.1 decides the type
                                // through GetGuideOrLineStopfromXorZ; otherwise 2 or 4 becomes 8
                                // when the node has any restraint above type 8.
                                if (cTBL != null && cTBL.COOR_VH.Length > 0.1)
                                {
                                    newType = ModelComparison.GetGuideOrLineStopfromXorZ(ciiTBL, cTBL.COOR_VH);
                                }
                                else
                                {
                                    if (newType == 2 && ciis.Where(rstl => rstl.REST_TYPE > 8).Count() > 0) newType = 8;
                                    else if (newType == 4 && ciis.Where(rstl => rstl.REST_TYPE > 8).Count() > 0) newType = 8;
                                }
                            }

                            // The remapped type is what is looked up, but the message names the
                            // model's own type.
                            if (!orTBL.REST_TYPEs.Contains(newType)) lstChanges.Add($"● Node[{sNODE}]: '{CII_REST_TBL.STR_REST_TYPE(ciiTBL.REST_TYPE)}' added.");
                        }

                        // Check if restraint disappeared
                        foreach (var rTYPE1 in orTBL.REST_TYPEs.Where(rTYPE => rTYPE <= 9))
                        {
                            var rstl = ciis.Where(rtbl => rtbl.REST_TYPE == rTYPE1).FirstOrDefault();
                            // Stays 0 unless a match is found, so an original type 0 is never
                            // reported as removed.
                            int rTYPE2good = 0;
                            if (rstl != null)
                            {
                                rTYPE2good = rTYPE1;
                            }
                            else
                            {
                                var orNode3DM = sReport.CII_COOR_TBLs.Where(coorl => coorl.COOR_NODE == sNODE).FirstOrDefault();
                                // No coordinate for the node means no removal message for this
                                // type.
                                if (orNode3DM == null) continue;
                                if (orNode3DM.COOR_VH.Length > 0.1)
                                {
                                    // Types 8 and 9 are kept if any model restraint of type 10 or
                                    // more maps to the same type along this direction.
                                    if (rstl == null && (rTYPE1 == 8 || rTYPE1 == 9))
                                    {
                                        foreach (var vstl in ciis.Where(rtbl => rtbl.REST_TYPE >= 10))
                                        {
                                            int newNType = ModelComparison.GetGuideOrLineStopfromXorZ(vstl, orNode3DM.COOR_VH);
                                            if (newNType == rTYPE1)
                                            {
                                                rTYPE2good = rTYPE1;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (orNode3DM.COOR_VH.Y.Abs() < 0.1 && rTYPE1 == 8)
                                {
                                    // A type 8 along a direction with |Y| under 0.1 is kept when
                                    // exactly two restraints of type 10 or more exist on the node.
                                    if (ciis.Where(rtbl => rtbl.REST_TYPE >= 10).Count() == 2)
                                        rTYPE2good = rTYPE1;
                                }
                                else if (orNode3DM.COOR_VH.Y.Abs() < 0.1 && rTYPE1 == 9)
                                {
                                    // Type 9 is kept when the node has a restraint of type 12 or
                                    // more, or exactly two of type 10 or more.
                                    if (ciis.Where(rtbl => rtbl.REST_TYPE >= 12).Count() > 0)
                                        rTYPE2good = rTYPE1;
                                    else if (ciis.Where(rtbl => rtbl.REST_TYPE >= 10).Count() == 2)
                                        rTYPE2good = rTYPE1;
                                }
                            }
                            if (rTYPE1 != rTYPE2good)
                                lstChanges.Add($"● Node[{sNODE}]: '{CII_REST_TBL.STR_REST_TYPE(rTYPE1)}' removed.");
                        }

                        // Check if slider added
                        if (ciis.Where(rstl => rstl.REST_TYPE == -1).Count() > 0)
                        {
                            // Sliding pads (type -1) are compared both ways: present only in the
                            // model means added, present only in the original means removed.
                            if (!orTBL.REST_TYPEs.Contains(-1))
                                lstChanges.Add($"● Node[{sNODE}]: 'Sliding Pad' added.");
                        }
                        if (orTBL.REST_TYPEs.Contains(-1))
                        {
                            if (ciis.Where(rstl => rstl.REST_TYPE == -1).Count() == 0)
                                lstChanges.Add($"● Node[{sNODE}]: 'Sliding Pad' removed.");
                        }
                        // Type -108 pads get the same two-way check, but only for one licensed
                        // company value.
                        if (MyLicense.Company == Companies.Ixnezo)
                        {
                            if (ciis.Where(rstl => rstl.REST_TYPE == -108).Count() > 0)
                            {
                                if (!orTBL.REST_TYPEs.Contains(-108))
                                    lstChanges.Add($"● Node[{sNODE}]: 'Sliding Pad' added.");
                            }
                            if (orTBL.REST_TYPEs.Contains(-108))
                            {
                                if (ciis.Where(rstl => rstl.REST_TYPE == -108).Count() == 0)
                                    lstChanges.Add($"● Node[{sNODE}]: 'Sliding Pad' removed.");
                            }
                        }
                    }

                    // Check if support deleted
                    foreach (var crTBL in sPDF.sGenM.ORI_REST_TBLs.Where(rstl => rstl.REST_NODE == 0))
                    {
                        int crNode = 0;
                        // E.g. with TOLERANCE_SUP_H 10 and TOLERANCE_SUP_V 5, a coordinate offset
                        // by (8, 4, 0) qualifies and (12, 0, 0) does not; the nearest qualifying
                        // coordinate is reported.
                        var c3DMcrTBL = sReport.CII_COOR_TBLs.Where(coorl => (Math.Abs(coorl.COORPRecord.X - crTBL.REST_X) <= sPDF.TOLERANCE_SUP_H && Math.Abs(coorl.COORPRecord.Y - crTBL.REST_Y) <= sPDF.TOLERANCE_SUP_V && Math.Abs(coorl.COORPRecord.Z - crTBL.REST_Z) <= sPDF.TOLERANCE_SUP_H)).OrderBy(coorl => Math.Sqrt(Math.Pow((coorl.COORPRecord.X - crTBL.REST_X), 2) + Math.Pow((coorl.COORPRecord.Y - crTBL.REST_Y), 2) + Math.Pow((coorl.COORPRecord.Z - crTBL.REST_Z), 2))).FirstOrDefault();
                        if (c3DMcrTBL != null)
                        {
                            crNode = c3DMcrTBL.COOR_NODE;
                            lstChanges.Add($"● Node[{crNode}]: support removed.");
                        }
                    }

                    // With no messages, CNG_NOTES_SUPPORT and IsSupportChanged keep the values the
                    // new row started with.
                    if (lstChanges.Count > 0) 
                    { 
                        cNG_REVIEW_TBL.CNG_NOTES_SUPPORT = String.Join("\r\n", lstChanges); 
                        cNG_REVIEW_TBL.IsSupportChanged = true;
                    }

                    // This sPDF's nodes are excluded from elbow checks in every later sPDF.
                    nodesExcluded.AddRange(aLLNODEs);
                }
            }

            lstChanges.ItemsSource = CNG_REVIEW_TBLs.OrderBy(cl => cl.CNG_FID);
            // Setting the width to 0 and then back to NaN makes the auto-sized column re-measure
            // to its new content.
            if (Double.IsNaN(gvChanges.Columns[1].Width)) gvChanges.Columns[1].Width = 0;
            gvChanges.Columns[1].Width = Double.NaN;
            lstChanges.Items.Refresh();
        }
    }
}
