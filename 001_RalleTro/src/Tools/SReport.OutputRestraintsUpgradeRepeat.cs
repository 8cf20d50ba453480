/*
 * Post-processes the restraint result rows in OUTPUT_RESTRAINTS_TBLs in place, using the model's
 * restraint, element, bend, coordinate, hanger and load-case tables. The method first filters
 * rows, renames cases, and stores case-to-case differences in the *_FO fields. When minAnchorL is
 * set, it appends rows tagged "(MIN)" with scaled minimum loads. It then projects components onto
 * local directions into a second set of fields (FA2, FL2, FX2 and so on), zeroes components that
 * the node's restraint types do not carry, and builds a combined TYPE2 tag per row. Every section
 * reads fields written by an earlier one, so the order of the regions matters. On missing input,
 * errMsg is set, a message box is shown, and the method returns with the changes made so far kept.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RalleTro.Extensions;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.IO;
using System;
using SkiaSharp;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Math;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Runtime.Remoting.Messaging;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableUpgrade_OUTPUT_RESTRAINTS_CAESARII(bool minAnchorL, ref string errMsg)
        {
            double pi = System.Math.PI;
            int encounterNode = -1;

            // The licence company decides how restraint rows are removed before anything else
            // runs.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                // Nodes that have at least one restraint with REST_CNODE above zero; in this
                // branch only these nodes lose their "Rigid ANC" rows.
                var nodesWCNodes = CII_REST_TBLs.Where(r => r.REST_CNODE > 0).Select(r => r.REST_NODE).ToList();
                // Because && binds tighter than ||, every row whose TYPE starts with "Displ.
                // Reaction" is removed at any node, while a "Rigid ANC" row is removed only when
                // its node is in nodesWCNodes.
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.TYPE.StartsWith("Displ. Reaction") || r.TYPE.StartsWith("Rigid ANC") && nodesWCNodes.Contains(r.NODE));
            }
            else
            {
                // For any other company, every "Displ. Reaction" and "Rigid ANC" row is removed
                // whatever its node.
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.TYPE.StartsWith("Displ. Reaction") || r.TYPE.StartsWith("Rigid ANC"));
                // Nodes carrying a restraint with REST_TYPE 1; all rows at those nodes are removed
                // next, whatever their TYPE.
                var nodes = CII_REST_TBLs.Where(r => r.REST_TYPE == 1).Select(r => r.REST_NODE).ToList();
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => nodes.Contains(r.NODE));
            }

            // "(MIN)" is the tag this method puts on the rows it appends later, so removing such
            // rows here lets the later sections start with none.
            OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.CASE.Contains("(MIN)"));

            // Distinct (LCASE_NUM, CASE) pairs; rows with LCASE_NUM 0 are left out and keep their
            // CASE text unchanged.
            var cases = OUTPUT_RESTRAINTS_TBLs.Where(r => r.LCASE_NUM != 0).Select(r => new { r.LCASE_NUM, r.CASE }).Distinct();
            var lcs = LCASES_TBLs.Select(r => new { r.LCASE_NUM, r.LCASE, r.LCASEDESC });
            // A left join followed by a filter on rs2.LCASE_NUM, so only case numbers that have a
            // nonzero entry in LCASES_TBLs go on to be renamed; a case listed under two CASE texts
            // yields its LCASES row twice.
            var innerjoin = (from r1 in cases
                             join r2 in LCASES_TBLs
                             on r1.LCASE_NUM equals r2.LCASE_NUM into rsg
                             from rs2 in rsg.DefaultIfEmpty()
                             where rs2.LCASE_NUM != 0
                             select rs2);

            foreach (var r1 in innerjoin)
            {
                // Rows of this case number are relabelled as the number, LCASE and LCASEDESC2
                // joined by spaces; for example, case 4 becomes "4 " followed by its LCASE and
                // description. Rows whose CASE contains "MIN" keep their text.
                var drs = OUTPUT_RESTRAINTS_TBLs.Where(r1_1 => r1_1.LCASE_NUM == r1.LCASE_NUM && !r1_1.CASE.Contains("MIN"));
                foreach (var dr in drs)
                    dr.CASE = string.Format("{0} {1} {2}", r1.LCASE_NUM, r1.LCASE, r1.LCASEDESC2);
            }

            int resultDataSetID = 0, resultTableID = 0;
            _ReturnRange(5, ref resultDataSetID, ref resultTableID);

            // Stops only when resultDataSetID is still 0 and no row has a nonzero case number. The
            // removals and renames above stay applied.
            if (resultDataSetID == 0 && OUTPUT_RESTRAINTS_TBLs.Where(r => r.LCASE_NUM != 0).Count() == 0)
            {
                errMsg = "Please regenerate C2 report with [RESTRAINT SUMMARY EXTENDED REPORT]";
                MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            #region Delta results - ready to save
            // Pairs every non-SUS, non-HYD, non-OCC row with each row at the same NODE and CASEKEY
            // that has a higher case number. For example, case 3 with FX 120 and case 5 with FX 80
            // give FX_FO = 40 on the case 3 row.
            var workingR = (from r1 in OUTPUT_RESTRAINTS_TBLs.Where(r => !r.CASE.Contains("SUS") && !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && !r.CASE.Contains("(MIN)"))
                            join r2 in OUTPUT_RESTRAINTS_TBLs.Where(r => !r.CASE.Contains("SUS") && !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && !r.CASE.Contains("(MIN)"))
                            on new { r1.NODE, r1.CASEKEY } equals new { r2.NODE, r2.CASEKEY }
                            where r1.LCASE_NUM < r2.LCASE_NUM
                            select new { r1, r2 }).Select(a => new
                            {
                                a.r1.CASE,
                                CASE2 = a.r2.CASE,
                                RESTRAINTS_TBL = a.r1,
                                FX_FO = a.r1.FX - a.r2.FX,
                                FZ_FO = a.r1.FZ - a.r2.FZ
                            });
            // Results are written onto the lower-numbered row of each pair. If a row pairs with
            // several higher cases, the pair enumerated last decides its value. Rows of the
            // highest case in a group get nothing here and keep whatever FX_FO and FZ_FO they had.
            foreach (var a in workingR)
            {
                a.RESTRAINTS_TBL.FX_FO = a.FX_FO;
                a.RESTRAINTS_TBL.FZ_FO = a.FZ_FO;
            }
            #endregion
            #region LIM
            // Everything up to the end of the LIM region runs only when minAnchorL is set. It
            // appends the "(MIN)" rows and tags their TYPE.
            if (minAnchorL) // part of Stress REPORT to generate (-T) + (+T)
            {
                // Global element force rows are needed below. Without them the method returns
                // before any "(MIN)" row is appended.
                if (OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Count() == 0)
                {
                    errMsg = "Please regenerate C2 report with [Global Element Forces Extended] or remove option of 'Minimum Anchor Load'.";
                    MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Units are taken from the row with the highest case number. With no rows at all,
                // the existing FUNITS and MUNITS values are kept.
                var r_LOAD = OUTPUT_RESTRAINTS_TBLs.OrderByDescending(r => r.LCASE_NUM).Select(r => new { r.LCASE_NUM, r.FUNITS, r.MUNITS }).FirstOrDefault();
                if (r_LOAD != null)
                {
                    FUNITS = r_LOAD.FUNITS;
                    MUNITS = r_LOAD.MUNITS;
                }
                #region Calc min G* <>
                // LIM restraints paired with their elements through REST_ID = EL_RESAUX, skipping
                // elements whose |EL_REF_VY| is 0.9 or more. Distinct works on node plus vector,
                // so a node whose restraint links to elements with different vectors appears once
                // per vector and gets rows appended once per vector.
                var l = (from r1 in CII_REST_TBLs.OrderBy(r => r.REST_NODE).Where(r => r.REST_TYPE_S2 == "LIM")
                         join r2 in CII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.9) on r1.REST_ID equals r2.EL_RESAUX
                         select new { c_node = r1.REST_NODE, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ }).Distinct();

                foreach (var r4_1 in l)
                {
                    // degZ is the horizontal heading of the element vector in degrees, in the
                    // range 0 to 360, measured from +Z towards +X.
                    double degZ = 0;
                    var COOR_VH = new Vector3D(r4_1.EL_REF_VX, 0, r4_1.EL_REF_VZ);
                    COOR_VH.Normalize();
                    // Worked cases after normalising: (1,0,1) gives atan(1) = 45°; (-1,0,1) gives
                    // -45°, which becomes 315°; the Z < 0 branch maps (1,0,-1) to 180 - 45 = 135°.
                    if (COOR_VH.Z > 0)
                    {
                        degZ = System.Math.Atan(COOR_VH.X / COOR_VH.Z) * 180 / System.Math.PI;
                        if (degZ < 0) degZ += 360;
                    }
                    else if (COOR_VH.Z < 0)
                    {
                        degZ = System.Math.Atan(COOR_VH.X / -COOR_VH.Z) * 180 / System.Math.PI;
                        degZ = 180 - degZ;
                    }
                    else
                    {
                        // Z is exactly zero here, so the heading is 90° for positive X and 270°
                        // otherwise.
                        if (COOR_VH.X > 0) degZ = 90;
                        else degZ = 270;
                    }

                    var cosine_degZ1 = System.Math.Cos(-degZ * System.Math.PI / 180).Round(4);
                    var sine_degZ1 = System.Math.Sin(-degZ * System.Math.PI / 180).Round(4);
                    // cos(degZ) and sin(degZ) give back the Z and X components of the normalised
                    // horizontal vector, up to rounding. For example, 135° gives -0.7071 and
                    // 0.7071 for (0.7071, 0, -0.7071).
                    var cosine_degZ2 = System.Math.Cos(degZ * System.Math.PI / 180).Round(4);
                    var sine_degZ2 = System.Math.Sin(degZ * System.Math.PI / 180).Round(4);

                    // Collects (case, node, ANC_L) from "(-T)" and "(+T)" global force rows that
                    // match an element by from and to node. It also adds "(-T)" rows whose
                    // FROM_NODE starts a bend element and whose TO_NODE is one of that bend's
                    // nodes. Union removes rows that are equal in all four fields.
                    var gfTo =
                        (from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(-T)"))
                         join r2 in CII_EL_TBLs on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                         select new { r1.LCASE_NUM, r1.CASE, r1.NODE, r1.ANC_L }).Union(
                    (from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(+T)"))
                     join r2 in CII_EL_TBLs on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                     select new { r1.LCASE_NUM, r1.CASE, r1.NODE, r1.ANC_L })).Union(
                    (from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(-T)"))
                     join r2 in CII_EL_TBLs on r1.FROM_NODE equals r2.EL_FROM
                     join r3 in CII_BEND_TBLs on r2.EL_BENDAUX equals r3.BEND_ID
                     where r1.TO_NODE == r3.BEND_NODE1 || r1.TO_NODE == r3.BEND_NODE2 || r1.TO_NODE == r3.BEND_NODE3
                     select new { r1.LCASE_NUM, r1.CASE, r1.NODE, r1.ANC_L }));

                    // gfTo does not depend on the current LIM node, so every node gets the same
                    // per-case minimum and maximum ANC_L. Only the direction applied to them
                    // differs from node to node.
                    var rs5_1 = (from gr in gfTo
                                 group gr by gr.LCASE_NUM into gr
                                 select new { gr.Key, MIN_ANC_L = gr.Min(r => r.ANC_L), MAX_ANC_L = gr.Max(r => r.ANC_L) });

                    // Appends one "(MIN)" row per case number for this node, with TYPE "LIM" and
                    // CASE as the number followed by "(MIN)", for example "7(MIN)".
                    foreach (var r5_1 in rs5_1)
                    {
                        OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                        // The index of the row just appended; the lines below fill that row
                        // through it.
                        encounterNode = OUTPUT_RESTRAINTS_TBLs.Count() - 1;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].JOBNAME = JOBNAME;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].NODE = r4_1.c_node;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].LCASE_NUM = r5_1.Key;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].FUNITS = FUNITS;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].MUNITS = MUNITS;
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].TYPE = "LIM";
                        OUTPUT_RESTRAINTS_TBLs[encounterNode].CASE = r5_1.Key.ToString() + "(MIN)";
                        // The extreme with the larger magnitude is used, keeping its sign. For
                        // example, MAX 1000 and MIN -200 at 45° give FZ = FX = 1000 × 0.7071 × 0.3
                        // ≈ 212.13. On a tie the MIN value is used.
                        if (System.Math.Abs(r5_1.MAX_ANC_L) > System.Math.Abs(r5_1.MIN_ANC_L))
                        {
                            OUTPUT_RESTRAINTS_TBLs[encounterNode].FZ = (r5_1.MAX_ANC_L * cosine_degZ2 * 0.3).Round(3);
                            OUTPUT_RESTRAINTS_TBLs[encounterNode].FX = (r5_1.MAX_ANC_L * sine_degZ2 * 0.3).Round(3);
                        }
                        else
                        {
                            OUTPUT_RESTRAINTS_TBLs[encounterNode].FZ = (r5_1.MIN_ANC_L * cosine_degZ2 * 0.3).Round(3);
                            OUTPUT_RESTRAINTS_TBLs[encounterNode].FX = (r5_1.MIN_ANC_L * sine_degZ2 * 0.3).Round(3);
                        }
                    }
                }
                #endregion
                #region Calc. FLIM*<>
                // A second company-specific pass fills FX_FO and FZ_FO on the "(MIN)" rows from
                // the differences between "(-F)" and "(+F)" global force rows.
                if (MyLicense.Company == Companies.GARNEMEX)
                {
                    // Unlike the LIM list above, this takes every restraint type, as long as its
                    // element has |EL_REF_VY| below 0.9.
                    var rs5_2 =
                        (from r1 in CII_REST_TBLs.OrderBy(r => r.REST_NODE)
                         join r2 in CII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.9) on r1.REST_ID equals r2.EL_RESAUX
                         select new { c_node = r1.REST_NODE, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ }).Distinct();

                    foreach (var r4_2 in rs5_2)
                    {
                        // Pairs each "(-F)" row that matches an element by from and to node with
                        // every "(+F)" row of the same CASEKEY and a higher case number, then
                        // subtracts FXT and FZT. NODE is the row's TO_NODE.
                        var gfFrom =
                            from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(-F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXT, FZ = r.FZT })
                            join r2 in CII_EL_TBLs on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                            join r3 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(+F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXT, FZ = r.FZT })
                            on r1.CASEKEY equals r3.CASEKEY
                            where r1.LCASE_NUM < r3.LCASE_NUM
                            select new
                            {
                                r1.LCASE_NUM,
                                r1.CASE,
                                r1.NODE,
                                FX_FO = r1.FX - r3.FX,
                                FZ_FO = r1.FZ - r3.FZ
                            };

                        // The same pairing as gfFrom, but subtracting the FXF and FZF values.
                        var gfTo =
                            from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(-F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXF, FZ = r.FZF })
                            join r2 in CII_EL_TBLs on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                            join r3 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(+F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXF, FZ = r.FZF })
                            on r1.CASEKEY equals r3.CASEKEY
                            where r1.LCASE_NUM < r3.LCASE_NUM
                            select new
                            {
                                r1.LCASE_NUM,
                                r1.CASE,
                                r1.NODE,
                                FX_FO = r1.FX - r3.FX,
                                FZ_FO = r1.FZ - r3.FZ
                            };

                        // The same pairing applied to "(-F)" rows whose element carries a bend and
                        // whose TO_NODE is one of that bend's three nodes.
                        var gfBend =
                            from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(-F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXF, FZ = r.FZF })
                            join r2 in CII_EL_TBLs on r1.FROM_NODE equals r2.EL_FROM
                            join r3 in CII_BEND_TBLs on r2.EL_BENDAUX equals r3.BEND_ID
                            join r4 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.CASE.Contains("(+F)")).Select(r => new { r.CASEKEY, r.FROM_NODE, r.TO_NODE, r.LCASE_NUM, r.CASE, NODE = r.TO_NODE, FX = r.FXF, FZ = r.FZF })
                            on r1.CASEKEY equals r4.CASEKEY
                            where r1.LCASE_NUM < r4.LCASE_NUM
                            where r1.TO_NODE == r3.BEND_NODE1 || r1.TO_NODE == r3.BEND_NODE2 || r1.TO_NODE == r3.BEND_NODE3
                            select new
                            {
                                r1.LCASE_NUM,
                                r1.CASE,
                                r1.NODE,
                                FX_FO = r1.FX - r4.FX,
                                FZ_FO = r1.FZ - r4.FZ
                            };

                        // The three sets are merged with duplicates removed and grouped by case
                        // number. BigABS is applied to each group's minimum and maximum
                        // difference.
                        var rs5_3 = from gr in gfFrom.Union(gfTo).Union(gfBend)
                                    group gr by gr.LCASE_NUM into gr
                                    select new
                                    {
                                        gr.Key,
                                        MIN_FX_FO = MyFunctions.BigABS(gr.Min(r => r.FX_FO), gr.Max(r => r.FX_FO)),
                                        MIN_FZ_FO = MyFunctions.BigABS(gr.Min(r => r.FZ_FO), gr.Max(r => r.FZ_FO))
                                    };

                        foreach (var r5_2 in rs5_3)
                        {
                            // Reuses the first "(MIN)" row at this node of any case number, which
                            // may be a LIM row appended above. In that case, its FX_FO and FZ_FO
                            // are set on that row.
                            var restraints_tbl = OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r4_2.c_node && r.CASE.Contains("(MIN)")).FirstOrDefault();
                            if (restraints_tbl == null)
                            {
                                // A "FRICTION" row is created only when the node has no "(MIN)"
                                // row yet. Every later case group then finds the same row, so the
                                // values of the last group enumerated remain.
                                OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                restraints_tbl = OUTPUT_RESTRAINTS_TBLs.Last();
                                restraints_tbl.JOBNAME = JOBNAME;
                                restraints_tbl.NODE = r4_2.c_node;
                                restraints_tbl.LCASE_NUM = r5_2.Key;
                                restraints_tbl.FUNITS = FUNITS;
                                restraints_tbl.MUNITS = MUNITS;
                                restraints_tbl.CASE = r5_2.Key.ToString() + "(MIN)";
                                restraints_tbl.TYPE = "FRICTION";
                            }
                            // As with the LIM rows, the chosen value is scaled by 0.3 and rounded
                            // to three places.
                            restraints_tbl.FX_FO = (r5_2.MIN_FX_FO * 0.3).Round(3);
                            restraints_tbl.FZ_FO = (r5_2.MIN_FZ_FO * 0.3).Round(3);
                        }
                    }
                }
                #endregion
                // Each "(MIN)" row takes the TYPE of the first ordinary row at its node. If the
                // node has no ordinary row, it keeps "LIM" or "FRICTION".
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.CASE.Contains("(MIN)")).Select(r => r.NODE).Distinct())
                {
                    var dr = OUTPUT_RESTRAINTS_TBLs.Where(r_dr => r_dr.NODE == r && !r_dr.CASE.Contains("(MIN)")).FirstOrDefault();
                    if (dr != null)
                    {
                        foreach (var r1 in OUTPUT_RESTRAINTS_TBLs.Where(r1 => r1.NODE == r && r1.CASE.Contains("(MIN)")))
                            r1.TYPE = dr.TYPE;
                    }
                }
            }
            #endregion
            #region Local Axis Forces
            // Nodes with a restraint of REST_TYPE 3, 14, 17 or 37 whose direction has a Y
            // component with magnitude strictly between 0.1 and 0.9. Only these nodes use the
            // three-vector projection below.
            var rs6_0 = CII_REST_TBLs.Where(r => (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) && (r.REST_DIR_Y.Abs() > 0.1 && r.REST_DIR_Y.Abs() < 0.9)).Select(r => r.REST_NODE).ToList();
            // Every restraint or hanger node that has a coordinate row; nodes without one are
            // dropped by the inner join. Each node is paired with its highest REST_ID, or 0 when
            // the node only appears among hangers.
            var rs6_1 =
                (from r1 in CII_REST_TBLs.Select(r => r.REST_NODE).Union(L_HANGERS_TBLs.Select(r => r.NODE)).Distinct()
                 join r2 in CII_COOR_TBLs on r1 equals r2.COOR_NODE
                 join r3 in
                     from gr in CII_REST_TBLs.GroupBy(r => r.REST_NODE)
                     select new { NODE = gr.Key, REST_ID = gr.Max(x => x.REST_ID) }
                 on r1 equals r3.NODE into r3D
                 from rs3 in r3D.DefaultIfEmpty()
                 select new { NODE = r1, r2.COOR_VH, REST_ID = rs3 == null ? 0 : rs3.REST_ID });

            foreach (var r6_1 in rs6_1)
            {
                var COOR_VH = new Vector3D(r6_1.COOR_VH.X, r6_1.COOR_VH.Y, r6_1.COOR_VH.Z);
                foreach (var r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r6_1.NODE))
                {
                    // Projects the row onto the element direction, the vector from
                    // GetLateralVector, and the restraint direction.
                    if (rs6_0.Contains(r6_3.NODE))
                    {
                        CII_EL_TBL r2;
                        // With REST_ID 0, the first element starting or ending at the node is
                        // used; otherwise the element linked through EL_RESAUX. First() throws
                        // when no element matches.
                        if (r6_1.REST_ID == 0)
                            r2 = CII_EL_TBLs.Where(r => r.EL_FROM == r6_3.NODE || r.EL_TO == r6_3.NODE).First();
                        else
                            r2 = CII_EL_TBLs.Where(r => r.EL_RESAUX == r6_1.REST_ID).First();

                        var COOR_VA = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ);
                        var COOR_VB = SUPP_PRITERO.GetLateralVector(COOR_VA);

                        // This node is in rs6_0, so a restraint matching the same type and Y test
                        // exists and First() finds it.
                        CII_REST_TBL r3 = CII_REST_TBLs.Where(r => r.REST_NODE == r6_3.NODE && (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) && r.REST_DIR_Y.Abs() > 0.1 && r.REST_DIR_Y.Abs() < 0.9).First();
                        var COOR_VD = new Vector3D(r3.REST_DIR_X, r3.REST_DIR_Y, r3.REST_DIR_Z);
                        // The restraint direction is flipped so that its Y component is never
                        // negative. This keeps the sign of FV independent of how the direction was
                        // entered.
                        if (COOR_VD.Y < 0) COOR_VD.Negate();

                        // FA, FL and FV are the dot products of (FX, FY, FZ) with the three
                        // vectors; they are not normalised here.
                        var force = new Vector3D(r6_3.FX, r6_3.FY, r6_3.FZ);
                        r6_3.FA = Vector3D.DotProduct(force, COOR_VA);
                        r6_3.FL = Vector3D.DotProduct(force, COOR_VB);
                        r6_3.FV = Vector3D.DotProduct(force, COOR_VD);
                        // The difference vector has no Y part, so FV has no _FO counterpart.
                        var forceFO = new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO);
                        r6_3.FA_FO = Vector3D.DotProduct(forceFO, COOR_VA);
                        r6_3.FL_FO = Vector3D.DotProduct(forceFO, COOR_VB);

                        // DA and DL keep only the magnitude of the projection of (DX, DY, DZ).
                        var disp = new Vector3D(r6_3.DX, r6_3.DY, r6_3.DZ);
                        r6_3.DA = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VA));
                        r6_3.DL = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VB));
                    }
                    else
                    {
                        // (Z, 0, -X) is perpendicular to COOR_VH in the horizontal plane; for
                        // example, (1,0,0) gives (0,0,-1).
                        var COOR_VL = new Vector3D(COOR_VH.Z, 0, -COOR_VH.X);
                        var disp = new Vector3D(r6_3.DX, 0, r6_3.DZ);
                        // A zero-length COOR_VH gives no direction to project on. FA becomes |FY|,
                        // FL the horizontal magnitude, and DA and DL come out as 0 because both
                        // vectors are zero.
                        if (COOR_VH.Length == 0)
                        {
                            r6_3.FA = r6_3.FY.Abs();
                            r6_3.FL = new Vector3D(r6_3.FX, 0, r6_3.FZ).Length;
                            r6_3.FV = r6_3.FY;
                            r6_3.FL_FO = new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO).Length;
                            r6_3.DA = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VH));
                            r6_3.DL = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VL));
                        }
                        else
                        {
                            // Horizontal parts are projected on COOR_VH and COOR_VL, and FV simply
                            // copies FY.
                            var force = new Vector3D(r6_3.FX, 0, r6_3.FZ);
                            var forceFO = new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO);
                            r6_3.FA = Vector3D.DotProduct(force, COOR_VH);
                            r6_3.FL = Vector3D.DotProduct(force, COOR_VL);
                            r6_3.FV = r6_3.FY;
                            r6_3.FA_FO = Vector3D.DotProduct(forceFO, COOR_VH);
                            r6_3.FL_FO = Vector3D.DotProduct(forceFO, COOR_VL);
                            r6_3.DA = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VH));
                            r6_3.DL = System.Math.Abs(Vector3D.DotProduct(disp, COOR_VL));
                        }
                    }
                    // The second set starts as a copy of the local values. The sections below zero
                    // or override it per restraint type, while the first set stays as computed.
                    r6_3.FA2 = r6_3.FA;
                    r6_3.FL2 = r6_3.FL;
                    r6_3.FV2 = r6_3.FV;
                    r6_3.FA2_FO = r6_3.FA_FO;
                    r6_3.FL2_FO = r6_3.FL_FO;
                }
            }
            #endregion
            #region Dimensionless Longitudes

            // Nodes with an anchor, a type ending in "LIM", or an "SNB" type keep FA2.
            var rs7_1 = (from r in CII_REST_TBLs.Where(r => (r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2.EndsWith("LIM") || r.REST_TYPE_S2.InStr("SNB") > 0)).Select(r => r.REST_NODE).Distinct()
                         select r).ToList();
            // Restraints of the listed REST_TYPE codes on elements whose X and Z components both
            // exceed 0.01 in magnitude, that is elements that run along neither horizontal axis.
            var rs = (from r1 in CII_REST_TBLs.Where(r => new int[] { 2, 4, 13, 15, 16, 18, 36, 38, 42, 44, 45, 47 }.Contains(r.REST_TYPE))
                      join r2 in CII_EL_TBLs.Where(r => r.EL_REF_VX.Abs() > 0.01
                      && r.EL_REF_VZ.Abs() > 0.01) on r1.REST_ID equals r2.EL_RESAUX
                      select new
                      {
                          c_node = r1.REST_NODE,
                          r2.EL_REF_VX,
                          r2.EL_REF_VY,
                          r2.EL_REF_VZ
                      }).Distinct().ToList();
            // These skewed nodes keep FA2 at first; the loop below then decides whether to zero
            // it.
            if (rs.Count() > 0) rs7_1.AddRange(rs.Select(r => r.c_node).Distinct());
            // Every row at a node outside the list loses FA2 and FA2_FO.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => !rs7_1.Contains(r.NODE)))
            {
                r.FA2 = 0;
                r.FA2_FO = 0;
            }
            #region !Longitude
            foreach (var r7_2A in rs)
            {
                bool iso = false;
                var COOR_VA = new Vector3D(r7_2A.EL_REF_VX, r7_2A.EL_REF_VY, r7_2A.EL_REF_VZ);

                // The scan covers every anchor, LIM and SNB restraint in the model, not only those
                // at this node. A single match anywhere keeps FA2 for this node.
                foreach (var r1 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2.EndsWith("LIM") || r.REST_TYPE_S2.InStr("SNB") > 0))
                {
                    var COOR_VH = new Vector3D(r1.REST_DIR_X, r1.REST_DIR_Y, r1.REST_DIR_Z);

                    // A restraint direction counts as active along the element unless the two are
                    // perpendicular within 0.01.
                    if (System.Windows.Media.Media3D.Vector3D.DotProduct(COOR_VA, COOR_VH).Abs() > 0.01)
                    {
                        iso = true;
                        break;
                    }
                }
                // No such restraint was found, so FA2 and FA2_FO are cleared for every row at the
                // node.
                if (iso == false)
                {
                    foreach (var r1 in OUTPUT_RESTRAINTS_TBLs.Where(r_dr => r_dr.NODE == r7_2A.c_node))
                    {
                        r1.FA2 = 0;
                        r1.FA2_FO = 0;
                    }
                }
            }
            //Lateral
            var rs7_3 = (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2 == "GUI" || r.REST_TYPE_S2.InStr("SNB") > 0
                         ).Select(r => r.REST_NODE).Distinct()
                         select r).ToList();

            // The lateral pass mirrors the FA2 pass. Anchor, guide, SNB and skewed nodes keep FL2;
            // every other node loses FL2 and FL2_FO.
            if (rs.Count() > 0) rs7_3.AddRange(rs.Select(r => r.c_node).Distinct());
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => !rs7_3.Contains(r.NODE)))
            {
                r.FL2 = 0;
                r.FL2_FO = 0;
            }
            foreach (var r7_2A in rs)
            {
                bool iso = false;
                var COOR_VA = new Vector3D(r7_2A.EL_REF_VX, r7_2A.EL_REF_VY, r7_2A.EL_REF_VZ);
                var COOR_VB = SUPP_PRITERO.GetLateralVector(COOR_VA);

                // This scan also accepts LIM and RES restraints, and it compares with the lateral
                // vector instead of the element direction.
                foreach (var r1 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2.EndsWith("LIM") || r.REST_TYPE_S2 == "GUI" || r.REST_TYPE_S2.InStr("SNB") > 0
                || r.REST_TYPE_S2 == "RES"
                ))
                {
                    var COOR_VH = new Vector3D(r1.REST_DIR_X, r1.REST_DIR_Y, r1.REST_DIR_Z);

                    if (System.Windows.Media.Media3D.Vector3D.DotProduct(COOR_VB, COOR_VH).Abs() > 0.01)
                    {
                        iso = true;
                        break;
                    }
                }
                // The same clearing as above, for FL2 and FL2_FO.
                if (iso == false)
                {
                    foreach (var r1 in OUTPUT_RESTRAINTS_TBLs.Where(r_dr => r_dr.NODE == r7_2A.c_node))
                    {
                        r1.FL2 = 0;
                        r1.FL2_FO = 0;
                    }
                }
            }

            // Restraint and hanger nodes, each paired with its highest REST_ID, or 0 for nodes
            // that only appear among hangers. The nodes are not limited to those with a coordinate
            // row.
            var rs7_5 =
            (from r in (from r in CII_REST_TBLs select new { c_node = r.REST_NODE }).Distinct().Union(from r in L_HANGERS_TBLs select new { c_node = r.NODE })
             join r2D in
                 from gr in CII_REST_TBLs.GroupBy(r => r.REST_NODE)
                 select new { rs_node = gr.Key, rs_restID = gr.Max(x => x.REST_ID) }
             on r.c_node equals r2D.rs_node into rsg
             from rs2 in rsg.DefaultIfEmpty()
             select new { r.c_node, rs_restID = rs2 == null ? 0 : rs2.rs_restID });

            foreach (var row in rs7_5)
            {
                // All three vectors start as zero, so COOR_VD contributes nothing in the
                // non-inclined branch.
                System.Windows.Media.Media3D.Vector3D COOR_VA, COOR_VY, COOR_VD;
                COOR_VA = new Vector3D();
                COOR_VY = new Vector3D();
                COOR_VD = new Vector3D();
                if (rs6_0.Contains(row.c_node))
                {
                    CII_EL_TBL r2;
                    // The same element lookup as in the local axis section; First() throws when
                    // nothing matches.
                    if (row.rs_restID == 0)
                        r2 = CII_EL_TBLs.Where(r => r.EL_FROM == row.c_node || r.EL_TO == row.c_node).First();
                    else
                        r2 = CII_EL_TBLs.Where(r => r.EL_RESAUX == row.rs_restID).First();

                    COOR_VA = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ);
                    COOR_VY = SUPP_PRITERO.GetLateralVector(COOR_VA);

                    // This filter also accepts REST_TYPE 50, so it covers every type that put the
                    // node into rs6_0 and always finds a restraint.
                    CII_REST_TBL r1 = CII_REST_TBLs.Where(r => r.REST_NODE == row.c_node && (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 50 || r.REST_TYPE == 17 || r.REST_TYPE == 37) && r.REST_DIR_Y.Abs() > 0.1 && r.REST_DIR_Y.Abs() < 0.9).First();
                    COOR_VD = new Vector3D(r1.REST_DIR_X, r1.REST_DIR_Y, r1.REST_DIR_Z);
                    if (COOR_VD.Y < 0) COOR_VD.Negate();
                }
                else
                {
                    // First() throws for a node that has no coordinate row.
                    var cr = CII_COOR_TBLs.Where(r => r.COOR_NODE == row.c_node).First();
                    COOR_VA = cr.COOR_VH;
                    // Normalising only when the length is nonzero avoids a NaN vector. A zero
                    // vector then falls through to a fixed (1,0,0) lateral vector.
                    if (COOR_VA.Length > 0) COOR_VA.Normalize();

                    if (COOR_VA.Length == 0)
                    {
                        COOR_VY = new Vector3D(1, 0, 0);
                    }
                    else
                    {
                        // The same horizontal perpendicular as COOR_VL above.
                        COOR_VY = new Vector3D(COOR_VA.Z, 0, -COOR_VA.X);
                    }
                }
                // Only rows whose TYPE is exactly "FMID" or "FD" get FX2, FY2 and FZ2 rebuilt from
                // the second local set.
                foreach (var r1 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == row.c_node && new string[] { "FMID", "FD" }.Contains(r.TYPE)))
                {
                    if (rs6_0.Contains(row.c_node))
                    {
                        // Each global component takes its magnitude from the rebuilt vector and
                        // its sign from the original value. For example, COOR_VN.X = 50 with FX =
                        // -30 gives FX2 = -50. When FX is 0 the product is 0, so FX2 becomes
                        // -COOR_VN.X.
                        var COOR_VN = COOR_VA * r1.FA2 + COOR_VY * r1.FL2 + COOR_VD * r1.FV2;
                        if (COOR_VN.X * r1.FX > 0) r1.FX2 = COOR_VN.X; else r1.FX2 = -COOR_VN.X;
                        if (COOR_VN.Z * r1.FZ > 0) r1.FZ2 = COOR_VN.Z; else r1.FZ2 = -COOR_VN.Z;
                        if (COOR_VN.Y * r1.FY > 0) r1.FY2 = COOR_VN.Y; else r1.FY2 = -COOR_VN.Y;
                        var COOR_VN_FO = COOR_VA * r1.FA2_FO + COOR_VY * r1.FL2_FO;
                        if (COOR_VN_FO.X * r1.FX_FO > 0) r1.FX2_FO = COOR_VN_FO.X; else r1.FX2_FO = -COOR_VN_FO.X;
                        if (COOR_VN_FO.Z * r1.FZ_FO > 0) r1.FZ2_FO = COOR_VN_FO.Z; else r1.FZ2_FO = -COOR_VN_FO.Z;
                    }
                    else
                    {
                        // Without a restraint direction, FY2 is copied unchanged from FY.
                        var COOR_VN = COOR_VA * r1.FA2 + COOR_VY * r1.FL2;
                        if (COOR_VN.X * r1.FX > 0) r1.FX2 = COOR_VN.X; else r1.FX2 = -COOR_VN.X;
                        if (COOR_VN.Z * r1.FZ > 0) r1.FZ2 = COOR_VN.Z; else r1.FZ2 = -COOR_VN.Z;
                        r1.FY2 = r1.FY;

                        var COOR_VN_FO = COOR_VA * r1.FA2_FO + COOR_VY * r1.FL2_FO;
                        if (COOR_VN_FO.X * r1.FX_FO > 0) r1.FX2_FO = COOR_VN_FO.X; else r1.FX2_FO = -COOR_VN_FO.X;
                        if (COOR_VN_FO.Z * r1.FZ_FO > 0) r1.FZ2_FO = COOR_VN_FO.Z; else r1.FZ2_FO = -COOR_VN_FO.Z;
                    }
                }
            }
            #endregion
            #endregion
            #region Specify Restraints
            #region Rigid Anchor Restraint for Cnode<>
            // Only RES and ANC restraints and hanger nodes keep FY2.
            var rs8_0 = (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "RES" || r.REST_TYPE_S2 == "ANC")
                         select new { c_node = r.REST_NODE })
                        .Union(from r in L_HANGERS_TBLs
                               select new { c_node = r.NODE }).Select(r => r.c_node).ToList();
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => !rs8_0.Contains(r.NODE)))
            {
                r.FY2 = 0;
            }

            // One entry per output row whose node has a zero-length COOR_VH, so a node can appear
            // more than once. All of these rows are reset to the global values below.
            var rs8_2 =
                (from r in (from r in OUTPUT_RESTRAINTS_TBLs select new { Node = r.NODE })
                 join r2D in (from r in CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) select new { r.COOR_NODE })
                 on r.Node equals r2D.COOR_NODE
                 select new { r.Node }).Select(r => r.Node).ToList();

            // Clears the second set for these rows; the _FO fields are cleared only on "(MIN)"
            // rows.
            var r2s = OUTPUT_RESTRAINTS_TBLs.Where(r => rs8_2.Contains(r.NODE));
            foreach (var r in r2s)
            {
                r.FA2 = 0;
                r.FL2 = 0;
                r.FX2 = 0;
                r.FY2 = 0;
                r.FZ2 = 0;
                if (r.CASE.Contains("(MIN)"))
                {
                    r.FA2_FO = 0;
                    r.FL2_FO = 0;
                    r.FX2_FO = 0;
                    r.FZ2_FO = 0;
                }
            }
            // 20200619 : "Anchor" or "Guide" overrides, but lateral axis values are not appropriate,  at this time restraints are only applagible to Global path


            var rs8_5 = (from r in CII_REST_TBLs.Where(r => rs8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S == "Guide" || r.REST_TYPE_S.Contains("X"))) select r.REST_NODE).ToList();
            // At zero-direction nodes, an anchor, a "Guide" or a REST_TYPE_S containing "X"
            // restores FX2 from FX, and FX2_FO from FX_FO on "(MIN)" rows.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs8_5.Contains(r.NODE)))
            {
                r.FX2 = r.FX;
                if (r.CASE.Contains("(MIN)"))
                {
                    r.FX2_FO = r.FX_FO;
                }
            }
            // 20200619 : "Anchor" or "Limit" overrides, but lateral axis values are not appropriate,  at this time restraints are only applagible to Global path
            var rs8_7 =
                (from r in CII_REST_TBLs.Where(r => rs8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S.EndsWith("Lim") || r.REST_TYPE_S.Contains("Y"))) select r.REST_NODE)
                .Union(from r in L_HANGERS_TBLs select r.NODE).Distinct().ToList();
            // FY2 is restored for zero-direction anchor, "Lim" or Y-type nodes. Because every
            // hanger node is added without the rs8_2 test, FY2 = FY at all hanger nodes.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs8_7.Contains(r.NODE)))
            {
                r.FY2 = r.FY;
            }
            // 20200619 : "Anchor" or "Guide" overrides, but lateral axis values are not appropriate,  at this time restraints are only applagible to Global path
            var rs8_9 = (from r in CII_REST_TBLs.Where(r => rs8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S == "Guide" || r.REST_TYPE_S.Contains("Z"))) select r.REST_NODE).ToList();
            // The Z counterpart of the X restore above.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs8_9.Contains(r.NODE)))
            {
                r.FZ2 = r.FZ;
                if (r.CASE.Contains("(MIN)"))
                {
                    r.FZ2_FO = r.FZ_FO;
                }
            }

            var rs8_10 = OUTPUT_RESTRAINTS_TBLs.Where(r => rs8_2.Contains(r.NODE));
            foreach (var r in rs8_10)
            {
                // At zero-direction nodes, FA becomes |FY| and FL the horizontal magnitude; for
                // example, FX 3 and FZ 4 give FL 5. FA2 and FL2 are computed the same way from the
                // restored second set.
                r.FA = System.Math.Abs(r.FY);
                r.FL = System.Math.Pow(System.Math.Pow(r.FX, 2.0) + System.Math.Pow(r.FZ, 2.0), 0.5);
                r.FA2 = System.Math.Abs(r.FY2);
                r.FL2 = System.Math.Pow(System.Math.Pow(r.FX2, 2.0) + System.Math.Pow(r.FZ2, 2.0), 0.5);
                r.DA = System.Math.Abs(r.DY);
                r.DL = System.Math.Pow(System.Math.Pow(r.DX, 2.0) + System.Math.Pow(r.DZ, 2.0), 0.5);
                // On "(MIN)" rows FA_FO and FA2_FO are 0, since the difference vectors have no Y
                // part.
                if (r.CASE.Contains("(MIN)"))
                {
                    r.FA_FO = 0;
                    r.FL_FO = System.Math.Pow(System.Math.Pow(r.FX_FO, 2.0) + System.Math.Pow(r.FZ_FO, 2.0), 0.5);
                    r.FA2_FO = 0;
                    r.FL2_FO = System.Math.Pow(System.Math.Pow(r.FX2_FO, 2.0) + System.Math.Pow(r.FZ2_FO, 2.0), 0.5);
                }
            }

            var r0s = OUTPUT_RESTRAINTS_TBLs.Select(r => r);
            foreach (var r in r0s)
            {
                // TYPE2 is rebuilt from nothing on every run, so the tags below never pile onto
                // old values.
                r.TYPE2 = null;
            }

            // Anchor nodes are tagged "ANC" first.
            var rs9_4 = (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "ANC") select r.REST_NODE).ToList();
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs9_4.Contains(r.NODE)))
            {
                r.TYPE2 = "ANC";
            }

            // RES is assigned, not appended, so a node with both an anchor and a RES restraint
            // ends as "RES".
            var rs9_6 = (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "RES") select r.REST_NODE).ToList();
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs9_6.Contains(r.NODE)))
            {
                r.TYPE2 = "RES";
            }

            // For this company, REST_TYPE 3 with REST_MU 0 replaces the tag with "RHA".
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                var rs9_6A = (
                    from r in CII_REST_TBLs.Where(r => r.REST_TYPE == 3 && r.REST_MU == 0) select r.REST_NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs9_6A.Contains(r.NODE)))
                {
                    r.TYPE2 = "RHA";
                }
            }

            var rs9_8 =
                (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "LIM")
                 select r.REST_NODE).ToList();
            // Nodes with a plain "LIM" restraint get "LIM" when untagged, or "/LIM" appended
            // otherwise, for example "ANC/LIM". The Contains check stops a second "LIM" being
            // added.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 == null && rs9_8.Contains(r.NODE)))
                r.TYPE2 = "LIM";

            var rs9_9 = OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rs9_8.Contains(r.NODE));
            foreach (var r in rs9_9) r.TYPE2 += "/LIM";

            // Nodes that carry both "+LIM" and "-LIM" are treated the same as a plain LIM.
            var rs9_8A =
                (from r1 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "+LIM")
                 join r2 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "-LIM")
                 on r1.REST_NODE equals r2.REST_NODE
                 select r1.REST_NODE).ToList();

            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 == null && rs9_8A.Contains(r.NODE)))
                r.TYPE2 = "LIM";

            var rs9_9A = OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rs9_8A.Contains(r.NODE));
            foreach (var r in rs9_9A) r.TYPE2 += "/LIM";

            // This selects +LIM with no matching -LIM. An empty TYPE2 becomes "+LIM", and an
            // existing tag gets "/+LIM" appended.
            var rs9_8B =
                (from r1 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "+LIM")
                 join r2 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "-LIM")
                 on r1.REST_NODE equals r2.REST_NODE
                 into rsg
                 from rs2 in rsg.DefaultIfEmpty()
                 where rs2 == null
                 select r1.REST_NODE).ToList();

            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 == null && rs9_8B.Contains(r.NODE)))
                r.TYPE2 = "+LIM";

            var rs9_9B = OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rs9_8B.Contains(r.NODE));
            foreach (var r in rs9_9B) r.TYPE2 += "/+LIM";

            // The mirror of the unmatched "+LIM" case: a "-LIM" with no matching "+LIM" gives
            // "-LIM" or an appended "/-LIM". It is skipped when the tag already contains "LIM".
            var rs9_8C =
                (from r1 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "-LIM")
                 join r2 in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "+LIM")
                 on r1.REST_NODE equals r2.REST_NODE
                 into rsg
                 from rs2 in rsg.DefaultIfEmpty()
                 where rs2 == null
                 select r1.REST_NODE).ToList();

            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 == null && rs9_8C.Contains(r.NODE)))
                r.TYPE2 = "-LIM";

            var rs9_9C = OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rs9_8C.Contains(r.NODE));
            foreach (var r in rs9_9C) r.TYPE2 += "/-LIM";

            // BugFix:20210406, it generate "Friction"
            var rs10_1 =
                (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "GUI")
                 select r.REST_NODE).ToList();
            // Guide nodes get "GUI" when untagged, or "/GUI" appended otherwise.
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 == null && rs10_1.Contains(r.NODE)))
                r.TYPE2 = "GUI";

            var rs10_2 = OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE2 != null && !r.TYPE2.Contains("GUI") && rs10_1.Contains(r.NODE));
            foreach (var r in rs10_2) r.TYPE2 += "/GUI";

            // added 20190314
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                // For this company, hanger nodes of type VSH or CSH are tagged "HSS" when
                // AVAIL_SPACE is zero or more and "BSS" when it is negative. The suffix is
                // appended after a slash when a tag already exists, for example "RES/HSS".
                var rs10_4 =
                                (from r in L_HANGERS_TBLs.Where(r => (r.HTYPE == "VSH" || r.HTYPE == "CSH") && r.AVAIL_SPACE >= 0) select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_4.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "HSS");
                }
                var rs10_6 =
                        (from r in L_HANGERS_TBLs.Where(r => (r.HTYPE == "VSH" || r.HTYPE == "CSH") && r.AVAIL_SPACE < 0)
                         select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_6.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "BSS");
                }

                // Hangers with an empty HTYPE get "?SS".
                var rs10_7A =
                        (from r in L_HANGERS_TBLs.Where(r =>
                                r.HTYPE == ""
                            )
                         select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_7A.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "?SS");
                }
            }
            else
            {
                // For other companies, the hanger tag is the HTYPE itself for VSH and CSH, and
                // "?SH" for an empty HTYPE.
                var rs10_4 =
                                (from r in L_HANGERS_TBLs.Where(r => r.HTYPE == "VSH") select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_4.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "VSH");
                }
                var rs10_6 =
                        (from r in L_HANGERS_TBLs.Where(r => r.HTYPE == "CSH")
                         select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_6.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "CSH");
                }

                var rs10_7A =
                        (from r in L_HANGERS_TBLs.Where(r =>
                                r.HTYPE == ""
                            )
                         select r.NODE).ToList();
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => rs10_7A.Contains(r.NODE)))
                {
                    r.TYPE2 = string.Format("{0}{1}", r.TYPE2 == null ? "" : r.TYPE2 + "/", "?SH");
                }
            }

            // Each distinct (node, SNB type) pair appends its type, so a node with two SNB types
            // gets both, joined by a slash.
            var rs10_10 =
            (from r in CII_REST_TBLs.Where(r => r.REST_TYPE_S2.InStr("SNB") > 0) select new { c_node = r.REST_NODE, r.REST_TYPE_S2 }).Distinct();

            foreach (var r10_10 in rs10_10)
            {
                foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r10_10.c_node))
                {
                    if (r.TYPE2 == null) r.TYPE2 = r10_10.REST_TYPE_S2;
                    else r.TYPE2 = r.TYPE2 + "/" + r10_10.REST_TYPE_S2;
                }
            }

            // Only rows whose trimmed TYPE equals this exact combination and that have no tag yet
            // are labelled "NOZZLE".
            foreach (var r in OUTPUT_RESTRAINTS_TBLs.Where(r => r.TYPE.Trim() == "Rigid X; Flex RX; Flex Y; Rigid RY; Rigid Z; Flex RZ;" && r.TYPE2 == null))
            {
                r.TYPE2 = "NOZZLE";
            }

            var r1toF = OUTPUT_RESTRAINTS_TBLs.Select(r => r);
            foreach (var r in r1toF)
            {
                // From here on, FA, FL, FA2 and FL2 are stored as magnitudes. The sign information
                // is kept only in the X, Y and Z fields.
                r.FA = r.FA.Abs();
                r.FL = r.FL.Abs();
                r.FA2 = r.FA2.Abs();
                r.FL2 = r.FL2.Abs();
                if (r.CASE.Contains("(MIN)"))
                {
                    r.FA_FO = r.FA_FO.Abs();
                    r.FL_FO = r.FL_FO.Abs();
                    r.FA2_FO = r.FA2_FO.Abs();
                    r.FL2_FO = r.FL2_FO.Abs();
                }
            }

            // A node appears once per output row, so a bend node with several rows is processed
            // several times, with the same result each time.
            foreach (var r12_1 in OUTPUT_RESTRAINTS_TBLs.Where(r => BendNodes.Contains(r.NODE)).Select(r => r.NODE))
            {
                // Finds a near-horizontal element (|EL_REF_VY| below 0.1) of a bend that touches
                // the node, and the element with the next EL_ID, also near-horizontal. Only the
                // first match is used.
                var q = (from r1 in CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == r12_1 || r.BEND_NODE1 == r12_1 || r.BEND_NODE2 == r12_1 || r.BEND_NODE3 == r12_1)
                         join r2 in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && (r.EL_REF_VY.Abs() < 0.1)) on r1.BEND_ID equals r2.EL_BENDAUX
                         join r3 in CII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.1) on r2.EL_ID + 1 equals r3.EL_ID
                         select new { bendNode = r2.EL_TO, VX1 = r2.EL_REF_VX, VZ1 = r2.EL_REF_VZ, VX2 = r3.EL_REF_VX, VZ2 = r3.EL_REF_VZ }).FirstOrDefault();

                // When no pair matches, DA and DL keep the values set above.
                if (q != null)
                {
                    System.Windows.Media.Media3D.Vector3D VA = new System.Windows.Media.Media3D.Vector3D(q.VX1, 0.0, q.VZ1);
                    VA.Normalize();
                    System.Windows.Media.Media3D.Vector3D VB = new System.Windows.Media.Media3D.Vector3D(q.VX2, 0.0, q.VZ2);
                    VB.Normalize();

                    var r_q = OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r12_1);
                    foreach (OUTPUT_RESTRAINTS_TBL r in r_q)
                    {
                        // DA is the larger horizontal projection of (DX, DZ) onto the two legs.
                        // For example, legs (1,0,0) and (0,0,1) with DX 2 and DZ 5 give max(2, 5)
                        // = 5.
                        var rN1 = System.Math.Abs(r.DX * VA.X + r.DZ * VA.Z);
                        var rN2 = System.Math.Abs(r.DX * VB.X + r.DZ * VB.Z);
                        r.DA = System.Math.Max(rN1, rN2);
                        // DL uses the perpendicular of each leg in the same way. The same example
                        // gives max(|0 - 5|, |2 - 0|) = 5.
                        var rN3 = System.Math.Abs(r.DX * VA.Z - r.DZ * VA.X);
                        var rN4 = System.Math.Abs(r.DX * VB.Z - r.DZ * VB.X);
                        r.DL = System.Math.Max(rN3, rN4);
                    }
                }
            }
            #endregion
            #region Friction(FLIM)
            if (minAnchorL)
            {
                // Runs only with minAnchorL, for this company, and when LOADS_TBL.ValidTs is set.
                if (MyLicense.Company == Companies.GARNEMEX && LOADS_TBL.ValidTs != null)
                {
                    var rs14_1A = (from r in OUTPUT_RESTRAINTS_TBLs.Where(r => !r.CASE.Contains("(MIN)")).Select(r => new { r.LCASE_NUM, r.CASE })
                                   select r).Distinct().ToList();
                    if (rs14_1A.Count > 0)
                    {
                        // Case numbers whose CASE contains "+T" and also contains one of the
                        // ValidTs strings.
                        var r14_1A = rs14_1A.Where(r => r.CASE.Contains("+T") && LOADS_TBL.ValidTs.Any(t => r.CASE.Contains(t))).Select(r => r.LCASE_NUM).ToList();
                        if (r14_1A.Count() > 0)
                        {
                            // When such cases exist, "(MIN)" rows of every other case number are
                            // removed. The _FO fields of all remaining rows outside those cases
                            // are then cleared, which includes ordinary rows as well as "(MIN)"
                            // rows.
                            OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.CASE.Contains("(MIN)") && !r14_1A.Contains(r.LCASE_NUM));
                            var drs = OUTPUT_RESTRAINTS_TBLs.Where(r => !r14_1A.Contains(r.LCASE_NUM));
                            foreach (var r in drs)
                            {
                                r.FX_FO = 0;
                                r.FZ_FO = 0;
                                r.FX2_FO = 0;
                                r.FZ2_FO = 0;
                                r.FA_FO = 0;
                                r.FL_FO = 0;
                                r.FA2_FO = 0;
                                r.FL2_FO = 0;
                            }
                        }
                    }
                }
            }
            #endregion
            #endregion
        }
    }
}
