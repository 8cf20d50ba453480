/*
 * Builds a per-drawing change review by comparing the stress model's nodes, restraints and hangers
 * in sReport against the changed bends and the drawing supports held for each sPDF, then shows the
 * rows in lstChanges. Only sPDFs whose name starts with "X" get a row, and they are processed in
 * FILE_ID order. For each one, layout notes list elbow nodes found in opening or wall-closing
 * changed bends, and support notes list supports added, relocated or removed and restraint types
 * added or removed. A shared exclusion list carries across iterations, so a node reported for one
 * drawing with supports is not reported again for a later drawing. The method mutates REST_NODE on
 * the drawing supports and rebuilds CNG_REVIEW_TBLs from empty on every call.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace S_Report
{
    public partial class FrmSReport : Window
    {

        public void Show_Changes_BackUp2()
        {
            // Emptying the list first means each call rebuilds every review row instead of
            // appending to rows from an earlier call.
            CNG_REVIEW_TBLs.Clear();
            List<int> nodesAmb = sReport.CII_EL_TBLs.Where(r => r.CII_TYPE == 3).Select(r => r.CII_NO1).ToList(); //All Nodes that are FROM an Amb

            // Changed bends are computed once from the model and all sPDFs, then reused for every
            // drawing in the loop below.
            List<ChangedBends> changedBendsAll = SPDF.GetChangedBends(sReport.COOR_UNIT_L, nodesAmb, sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sPDFs);
            List<int> nodesExcluded = new List<int>();

            // Start nodes of type 2 elements that carry any restraint are excluded from the elbow
            // report.
            var res = from el in sReport.CII_EL_TBLs.Where(r => r.CII_TYPE == 2)
                      join rest in sReport.CII_REST_TBLs on el.CII_NO1 equals rest.REST_NODE
                      select el.CII_NO1;
            nodesExcluded.AddRange(res);

            var anch = from rest in sReport.CII_REST_TBLs.Where(r => r.REST_TYPE == 1) select rest.REST_NODE;
            nodesExcluded.AddRange(anch);

            var rigids = from el in sReport.CII_EL_TBLs.Where(r => r.CII_TYPE == 7)
                         join rig in sReport.CII_RIGID_TBLs.Where(r => r.RIGID_TYPE == 1)
                             on el.CII_NO1 equals rig.RIGID_NODE
                         select el;
            // For each CII_TYPE 7 element whose start node has a RIGID_TYPE 1 rigid, the first
            // matching restraint row at that node adds its node to the exclusions.
            foreach (CII_EL_TBL el in rigids)
            {
                var r0 = el;
                // The first restraint at the element's start node qualifies when it is type 1, or
                // type 2 or 4 for which GetGuideOrLineStopfromXorZ returns 0 when given a zero
                // vector.
                CII_REST_TBL rest = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == r0.CII_NO1 && (r.REST_TYPE == 1 || (r.REST_TYPE == 2 || r.REST_TYPE == 4) && ModelComparison.GetGuideOrLineStopfromXorZ(r, new XYZ(0)) == 0)).FirstOrDefault();
                if (rest != null) nodesExcluded.Add(rest.REST_NODE);
            }

            var spdfs_full = sPDFs.Where(g => g.Name_sPDF.StartsWith("X")).OrderBy(r => r.FILE_ID).ToList();
            foreach (SPDF sPDF in spdfs_full)
            {
                CNG_REVIEW_TBLs.Add(new CNG_SPDF_TBL() { CNG_FID = sPDF.FILE_ID, CNG_SPDF_NAME = sPDF.Name_sPDF });
                // Last() returns the row just added, so the code below fills in that drawing's own
                // review entry.
                var cNG_REVIEW_TBL = CNG_REVIEW_TBLs.Last();
                // The candidate nodes are rebuilt for each drawing, and the growing nodesExcluded
                // list then removes nodes that earlier drawings already claimed.
                var aLLNODEs = sReport.CII_EL_TBLs.Where(r => r.CII_TYPE == 2).Select(r => r.CII_NO2)
                .Union(sReport.CII_EL_TBLs.Where(r => r.CII_TYPE == 2).Select(r => r.CII_NO1)).Distinct().ToList();

                // Only bends with a positive BEND_NUM and radius count, and each of their three
                // nodes is added only when positive; these are appended after Distinct, so a node
                // can appear more than once.
                foreach (CII_BEND_TBL cii_bend in sReport.CII_BEND_TBLs.Where(r => r.BEND_NUM > 0 && r.BEND_RADIUS > 0))
                {
                    if (cii_bend.BEND_NODE1 > 0) aLLNODEs.Add(cii_bend.BEND_NODE1);
                    if (cii_bend.BEND_NODE2 > 0) aLLNODEs.Add(cii_bend.BEND_NODE2);
                    if (cii_bend.BEND_NODE3 > 0) aLLNODEs.Add(cii_bend.BEND_NODE3);
                }
                aLLNODEs.RemoveAll(r => nodesExcluded.Contains(r));

                List<string> msgs = new List<string>();

                // A node is kept when any changed bend flagged IsOpening or IsWallClosing contains
                // a bend whose NODE equals it.
                var newChanges = aLLNODEs.Where(r =>
                changedBendsAll.Where(c => c.IsOpening && c.bends.Select(b => b.NODE).Contains(r)).Count() > 0 ||
                changedBendsAll.Where(c => c.IsWallClosing && c.bends.Select(b => b.NODE).Contains(r)).Count() > 0).ToList();

                if (newChanges.Count > 0)
                {
                    foreach (int nodeID in newChanges)
                    {
                        msgs.Add($"● Elbow, Node[{nodeID}] changed.");
                    }
                    cNG_REVIEW_TBL.CNG_NOTES_LAYOUT = string.Join("\r\n", msgs);
                    cNG_REVIEW_TBL.IsLayoutChanged = true;
                }
                else
                {
                    cNG_REVIEW_TBL.CNG_NOTES_LAYOUT = "-";
                    cNG_REVIEW_TBL.IsLayoutChanged = false;
                }

                if (sPDF.sGenM.ORI_REST_TBLs.Count == 0)
                {
                    cNG_REVIEW_TBL.CNG_NOTES_SUPPORT = "-";
                    cNG_REVIEW_TBL.IsSupportChanged = false;
                    continue;
                }
                else
                {
                    double multiplier = sReport.COOR_UNIT_L == Unit_Ls.inch ? 25.4 : 1;

                    // Drawing supports whose type list contains 1 are left out of node matching.
                    var newSupports = sPDF.sGenM.ORI_REST_TBLs.Where(r => !r.REST_TYPEs.Contains(1)).ToList();
                    if (sPDF.IsISOSourceforMultiple)
                    {
                        // The bounding-box padding follows EL_PRITERO.UNIT_L, not
                        // sReport.COOR_UNIT_L: 4 for inch, 100 otherwise.
                        double multiple = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 4 : 100;

                        // The box filter runs only when coordinate rows exist with a node strictly
                        // between ModelLimit and ModelLimit + 1000 and a positive REST_TYPE.
                        var bORIs = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE > sReport.ModelLimit && r.COOR_NODE < sReport.ModelLimit + 1000 && r.REST_TYPE > 0);
                        if (bORIs.Count() > 0)
                        {
                            // The box spans the coordinates of nodes 0 and 1 plus the padding; for
                            // example, X from 100 to 500 with padding 100 gives 0 to 600. Min and
                            // Max need at least one row for node 0 or 1.
                            double x1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Min(r => r.COOR_X) - multiple;
                            double y1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Min(r => r.COOR_Y) - multiple;
                            double z1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Min(r => r.COOR_Z) - multiple;
                            double x2 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Max(r => r.COOR_X) + multiple;
                            double y2 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Max(r => r.COOR_Y) + multiple;
                            double z2 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == 0 || r.COOR_NODE == 1).Max(r => r.COOR_Z) + multiple;
                            newSupports = newSupports.Where(r => r.REST_X >= x1 && r.REST_X <= x2 && r.REST_Y >= y1 && r.REST_Y <= y2 && r.REST_Z >= z1 && r.REST_Z <= z2).ToList();
                        }
                    }
                    // REST_NODE is written onto the drawing's own support objects, so the tag list
                    // and the node matching below read these assigned nodes.
                    foreach (ORI_REST_TBL ORIsupport in newSupports)
                    {
                        // Each drawing support takes the nearest model node below 300. If there
                        // are no coordinate rows at all, REST_NODE is set to 0.
                        var res_1 = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE < 300)
                            .OrderBy(r => r.Distance_To(ORIsupport.REST_X, ORIsupport.REST_Y, ORIsupport.REST_Z)).FirstOrDefault();
                        if (res_1 != null) ORIsupport.REST_NODE = res_1.COOR_NODE; else ORIsupport.REST_NODE = 0;
                    }

                    bool IsMoreTags = false;
                    // Tags are listed for drawing supports whose node is below 300, in node order.
                    foreach (ORI_REST_TBL sTag in sPDF.sGenM.ORI_REST_TBLs.Where(r => r.REST_NODE < 300).OrderBy(r => r.REST_NODE))
                    {
                        // The first tag starts the text without a leading line break. Later tags
                        // are appended only while the text is under 400 characters, so the last
                        // appended line can push it past 400.
                        if (cNG_REVIEW_TBL.CNG_TAGs == "") cNG_REVIEW_TBL.CNG_TAGs = string.Format("● Node[{0}]: {1}", sTag.REST_NODE, string.Join("; ", sTag.REST_TAGs));
                        else
                        if (cNG_REVIEW_TBL.CNG_TAGs.Length < 400)
                            cNG_REVIEW_TBL.CNG_TAGs += "\r\n" + string.Format("● Node[{0}]: {1}", sTag.REST_NODE, string.Join("; ", sTag.REST_TAGs));
                        else IsMoreTags = true;
                    }
                    // When any tag was skipped, a single "..." line marks the cut.
                    if (IsMoreTags) cNG_REVIEW_TBL.CNG_TAGs += "\r\n...";

                    //Finding changes in supports.
                    msgs.Clear();
                    List<int> sNODEs = new List<int>(); 
                    // Model restraint nodes below 300 are collected, except for restraint types 2,
                    // 14, 7, 13 and 19.
                    var sNODE_RESTs = sReport.CII_REST_TBLs.Where(r => r.REST_TYPE != 2
                    && r.REST_NODE < 300
                     && r.REST_TYPE != 14 && r.REST_TYPE != 7 && r.REST_TYPE != 13 && r.REST_TYPE != 19).Select(r => r.REST_NODE).Distinct();
                    if (sNODE_RESTs.Count() > 0) sNODEs.AddRange(sNODE_RESTs);

                    // Type 2 hangers below ModelLimit also count as model supports.
                    var sNODE_HNGSs = sReport.L_HANGERS_TBLs.Where(r => r.HNG_TYPE == 2 
                    && r.HNG_NODE < sReport.ModelLimit).Select(r => r.HNG_NODE).Distinct();
                    if (sNODE_HNGSs.Count() > 0) sNODEs.AddRange(sNODE_HNGSs);

                    // Each model support node in sNODEs, restrained below 300 as the drawing
                    // supports are matched, or a type 2 hanger, is checked against the drawing once.
                    var sNODE_RESTs_1 = sNODEs.Distinct();
                    foreach (int sNODE in sNODE_RESTs_1)
                    {
                        var sCII_RESTs = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sNODE);
                        // First() requires a coordinate row for every support node and throws if
                        // there is none.
                        var sCII_COOR = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == sNODE).First();

                        // Only the first drawing support matched to this node is compared. When
                        // there is none, the whole support is reported as added.
                        var oRI_REST_TBL1 = sPDF.sGenM.ORI_REST_TBLs.Where(r => r.REST_NODE == sNODE).FirstOrDefault();
                        if (oRI_REST_TBL1 == null)
                        {
                            msgs.Add(string.Format("● Node[{0}]: Support added.", sNODE));
                        }
                        else
                        {
                            double dis = MyFunctions.Dis(sCII_COOR.COOR_X, sCII_COOR.COOR_Y, sCII_COOR.COOR_Z, oRI_REST_TBL1.REST_X, oRI_REST_TBL1.REST_Y, oRI_REST_TBL1.REST_Z);
                            // The relocation threshold depends on the model's length unit: a
                            // distance over 50 when COOR_UNIT_L is inch, otherwise over 2.
                            if (dis > (sReport.COOR_UNIT_L == Unit_Ls.inch ? 50 : 2))
                            {
                                msgs.Add(string.Format("● Node[{0}]: Support relocated.", sNODE));
                            }

                            //check support types included in added/removed supports.
                            foreach (CII_REST_TBL cii_REST in sCII_RESTs)
                            {
                                int cii_type = cii_REST.REST_TYPE;
                                // Types 2 and 4 are remapped before comparison. In VisualCheck
                                // mode, only coordinate rows with REST_TYPE 0 supply the direction
                                // vector.
                                if (cii_type == 2 || cii_type == 4)
                                {
                                    CII_COOR_TBL cii_COOR;
                                    if (SReportRunMode == SReportRunModes.VisualCheck)
                                        cii_COOR = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == cii_REST.REST_NODE && r.REST_TYPE == 0).FirstOrDefault();
                                    else
                                        cii_COOR = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == cii_REST.REST_NODE).FirstOrDefault();

                                    // A direction vector longer than 0.1 decides the type through
                                    // GetGuideOrLineStopfromXorZ. Without one, type 2 with a type
                                    // 6 at the node, or type 4 with a type 16, becomes 8.
                                    if (cii_COOR != null && cii_COOR.COOR_VH.Length > 0.1)
                                        cii_type = ModelComparison.GetGuideOrLineStopfromXorZ(cii_REST, cii_COOR.COOR_VH);
                                    else
                                    {
                                        if (cii_type == 2 && sCII_RESTs.Where(r => r.REST_TYPE == 6).Count() > 0) cii_type = 8;
                                        else if (cii_type == 4 && sCII_RESTs.Where(r => r.REST_TYPE == 16).Count() > 0) cii_type = 8;
                                    }
                                }

                                // The message names the restraint's original type, not the
                                // remapped cii_type that was looked up.
                                if (!oRI_REST_TBL1.REST_TYPEs.Contains(cii_type))
                                {
                                    msgs.Add(string.Format("● Node[{0}]: '{1}' added.", sNODE, CII_REST_TBL.STR_REST_TYPE(cii_REST.REST_TYPE)));
                                }
                            }

                            // Each drawing type except 10 must be matched by the model, or it is
                            // reported as removed.
                            foreach (int rEST_TYPE in oRI_REST_TBL1.REST_TYPEs.Where(r => r != 10))
                            {
                                int rEST_TYPE1 = 0;
                                // An exact type match at the node counts as present.
                                if (sCII_RESTs.FirstOrDefault(r => r.REST_TYPE == rEST_TYPE) != null)
                                {
                                    rEST_TYPE1 = rEST_TYPE;
                                }
                                else
                                {
                                    var sCOOR_Vec = sReport.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == sNODE);
                                    // Without a coordinate row for the node, the drawing type is
                                    // skipped and no message is added.
                                    if (sCOOR_Vec == null) continue;
                                    // With a direction vector longer than 0.1, drawing type 8 or 9
                                    // is matched when any restraint at the node other than type 1
                                    // maps to it.
                                    if (sCOOR_Vec.COOR_VH.Length > 0.1)
                                    {
                                        if (sCII_RESTs.FirstOrDefault(r => r.REST_TYPE == rEST_TYPE) == null)
                                        {
                                            if (rEST_TYPE == 8 || rEST_TYPE == 9)
                                            {
                                                foreach (CII_REST_TBL cii_re in sCII_RESTs.Where(r => r.REST_TYPE != 1))
                                                {
                                                    var s = ModelComparison.GetGuideOrLineStopfromXorZ(cii_re, sCOOR_Vec.COOR_VH);
                                                    if (s == rEST_TYPE)
                                                    { rEST_TYPE1 = rEST_TYPE; break; }
                                                }
                                            }
                                        }
                                    }
                                    else if (sCOOR_Vec.COOR_VH.Y.Abs() < 0.1 && rEST_TYPE == 8)
                                    {
                                        if (sCII_RESTs.Where(r => r.REST_TYPE == 2).Count() == 2) rEST_TYPE1 = rEST_TYPE;
                                    }
                                    else if (sCOOR_Vec.COOR_VH.Y.Abs() < 0.1 && rEST_TYPE == 9)
                                    {
                                        // For example, drawing type 9 at a node with one type 2
                                        // and one type 6 restraint matches through the type 6
                                        // rule, so nothing is reported.
                                        if (sCII_RESTs.Where(r => r.REST_TYPE == 6).Count() > 0) rEST_TYPE1 = rEST_TYPE;
                                        else
                                        if (sCII_RESTs.Where(r => r.REST_TYPE == 2).Count() == 2) rEST_TYPE1 = rEST_TYPE;
                                    }
                                }

                                if (rEST_TYPE != rEST_TYPE1)
                                {
                                    msgs.Add(string.Format("● Node[{0}]: '{1}' removed.", sNODE, CII_REST_TBL.STR_REST_TYPE(rEST_TYPE)));
                                }
                            }


                            // The drawing marks a sliding pad with -1. Model types 5, 25 or 28 at
                            // the node stand for it, and a mismatch in either direction is
                            // reported.
                            if (sCII_RESTs.Where(r => r.REST_TYPE == 5  || r.REST_TYPE == 25 || r.REST_TYPE == 28).Count() > 0)
                            {
                                if (!oRI_REST_TBL1.REST_TYPEs.Contains(-1))
                                    msgs.Add(string.Format("● Node[{0}]: 'Sliding Pad' added.", sNODE));
                            }
                            if (oRI_REST_TBL1.REST_TYPEs.Contains(-1))
                            {
                                if (sCII_RESTs.Where(r => r.REST_TYPE == 5 || r.REST_TYPE == 25 || r.REST_TYPE == 28).Count() == 0)
                                    msgs.Add(string.Format("● Node[{0}]: 'Sliding Pad' removed.", sNODE));
                            }

                            // Only for one licensed company value, model types 29, 30 and 31 are
                            // compared against the drawing marker -108 in the same way.
                            if (MyLicense.Company == Companies.LORSAVIK)
                            {
                                if (sCII_RESTs.Where(r => r.REST_TYPE == 29 || r.REST_TYPE == 30 || r.REST_TYPE == 31).Count() > 0)
                                    if (!oRI_REST_TBL1.REST_TYPEs.Contains(-108))
                                        msgs.Add(string.Format("● Node[{0}]: 'Sliding Pad' added.", sNODE));

                                if (oRI_REST_TBL1.REST_TYPEs.Contains(-108))
                                    if (sCII_RESTs.Where(r => r.REST_TYPE == 29 || r.REST_TYPE == 30 || r.REST_TYPE == 31).Count() == 0)
                                        msgs.Add(string.Format("● Node[{0}]: 'Sliding Pad' removed.", sNODE));
                            }

                        }
                    }
                    //Finding Removed Supports;
                    var removedSupports = sPDF.sGenM.ORI_REST_TBLs.Where(r => !r.REST_TYPEs.Contains(1));
                    // A drawing support without type 1 is reported as removed under its nearest
                    // node below 300 when the model has no support at that node (sNODEs).
                    foreach (ORI_REST_TBL ORIsupport in removedSupports)
                    {
                        int nodeID = 0;
                        var res_1 = sReport.CII_COOR_TBLs.Where(r=>r.COOR_NODE < 300)
                            .OrderBy(r => r.Distance_To(ORIsupport.REST_X, ORIsupport.REST_Y, ORIsupport.REST_Z)).FirstOrDefault();
                        // Several drawing supports nearest to the same unsupported node each add
                        // their own removal line.
                        if (res_1 != null && !sNODEs.Contains(res_1.COOR_NODE))
                        {
                            nodeID = res_1.COOR_NODE;
                            msgs.Add(string.Format("● Node[{0}]: support removed.", nodeID));
                        }
                    }

                    // When there are no support messages, the row keeps whatever support note and
                    // flag it was created with.
                    if (msgs.Count > 0)
                    {
                        cNG_REVIEW_TBL.CNG_NOTES_SUPPORT = string.Join("\r\n", msgs);
                        cNG_REVIEW_TBL.IsSupportChanged = true;
                    }

                    // The candidate nodes are added to the exclusions, so later drawings in
                    // FILE_ID order do not report the same elbow nodes again.
                    nodesExcluded.AddRange(aLLNODEs);
                }
            }

            // The ordering repeats the FILE_ID order used to build the rows.
            lstChanges.ItemsSource = CNG_REVIEW_TBLs.OrderBy(r => r.CNG_FID);
            // Setting Width to NaN when it is already NaN does not make the GridView column
            // re-measure. Setting it to 0 first forces the auto-size to be recomputed for the new
            // notes.
            if (Double.IsNaN(gvChanges.Columns[1].Width)) gvChanges.Columns[1].Width = 0;
            gvChanges.Columns[1].Width = Double.NaN;

            // Refresh re-reads the items, so changes to the row objects' properties show even if
            // the same list is bound again.
            lstChanges.Items.Refresh();
        }
    }
}
