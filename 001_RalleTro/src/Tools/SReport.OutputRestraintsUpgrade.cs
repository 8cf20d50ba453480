/*
 * Post-processes the restraint-load rows in OUTPUT_RESTRAINTS_TBLs for a report. It drops unwanted
 * rows, renames load cases, and stores force differences between pairs of load cases in the
 * FX_FO/FZ_FO fields. When requested, it also adds minimum-load "(MIN)" rows built from element
 * forces. Each row's forces and displacements are then projected onto pipe axial, lateral and
 * vertical directions, global FX2/FY2/FZ2 values are rebuilt from those, and a TYPE2 label is
 * assigned. The steps must run in this order because each one reads fields written by an earlier
 * one. The model tables (CII_REST_TBLs, CII_EL_TBLs, CII_COOR_TBLs, CII_BEND_TBLs, L_HANGERS_TBLs)
 * are only queried here. A missing report section sets errMsg, shows a message box and returns
 * early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// minAnchorL turns on the minimum anchor load section. errMsg is written only on the two
        /// early-return paths; on success it keeps whatever value the caller passed in.
        /// </summary>
        public void TableUpgrade_OUTPUT_RESTRAINTS_CAESARII(bool minAnchorL, ref string errMsg)
        {
            // Holds the index of the row just appended in the first minimum-anchor loop.
            int idx = -1;

            // For the licensed company tested here, only rigid anchor rows at nodes whose
            // restraint has a connecting node (REST_CNODE > 0) are removed. Every other licence
            // removes all rigid anchor rows, plus all rows at nodes carrying a REST_TYPE 1
            // restraint. "Displ. Reaction" rows are dropped in both branches.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                // Node numbers of restraints that have a connecting node; a node appears once per
                // such restraint, which does not matter for Contains.
                List<int> nodesWCNodes = (from r in CII_REST_TBLs where r.REST_CNODE > 0 select r.REST_NODE).ToList();
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.TYPE.StartsWith("Displ. Reaction") || (r.TYPE.StartsWith("Rigid ANC") && nodesWCNodes.Contains(r.NODE)));
            }
            else
            {
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.TYPE.StartsWith("Displ. Reaction") || r.TYPE.StartsWith("Rigid ANC"));
                // Every row at these nodes is removed, whatever its TYPE, so the node disappears
                // from the table.
                List<int> nodes = (from r in CII_REST_TBLs where r.REST_TYPE == 1 select r.REST_NODE).ToList();
                OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => nodes.Contains(r.NODE));
            }

            // Clears any "(MIN)" rows already in the table, so the anchor section below can
            // re-create them without duplicates when the method runs again on the same data.
            OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.CASE.Contains("(MIN)"));

            // Distinct (case number, case name) pairs, ignoring rows with case number 0.
            var chk_lcase_caseS = (from r in OUTPUT_RESTRAINTS_TBLs where r.LCASE_NUM != 0 select new { r.LCASE_NUM, r.CASE }).Distinct();

            // Looks up the load-case definition for each pair. If two names share one number, the
            // same LCASES_TBL row comes out twice; renaming twice gives the same result.
            var query = from r1 in chk_lcase_caseS
                        join r2 in LCASES_TBLs on r1.LCASE_NUM equals r2.LCASE_NUM into rs2
                        from r2 in rs2.DefaultIfEmpty()
                        where r2.LCASE_NUM != 0
                        select r2;

            foreach (LCASES_TBL r1 in query)
            {
                // Rebuilds the case name as "number LCASE LCASEDESC2", e.g. case 3 with LCASE
                // "W+T1" becomes "3 W+T1 ..." followed by the description. Later filters test this
                // new text for "SUS", "HYD", "OCC" and "+T", so those tokens must come from LCASE
                // or LCASEDESC2.
                var cases = from r1_2 in OUTPUT_RESTRAINTS_TBLs where r1_2.LCASE_NUM == r1.LCASE_NUM && !r1_2.CASE.Contains("MIN") select r1_2;
                foreach (OUTPUT_RESTRAINTS_TBL dr in cases)
                    dr.CASE = string.Format("{0} {1} {2}", r1.LCASE_NUM, r1.LCASE, r1.LCASEDESC2);
            }

            // _ReturnRange fills fromRange and toRange; only fromRange is checked below, as a
            // flag.
            int fromRange = 0, toRange = 0;
            _ReturnRange(5, ref fromRange, ref toRange);

            // Aborts when fromRange is 0 and no row carries a load-case number. Without case
            // numbers, neither the pairing nor the renaming above can work.
            if (fromRange == 0 && (from r in OUTPUT_RESTRAINTS_TBLs where r.LCASE_NUM != 0 select r).Count() == 0)
            {
                errMsg = "Please regenerate C2 report with [RESTRAINT SUMMARY EXTENDED REPORT]";
                MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Self-joins non-SUS/HYD/OCC/(MIN) rows on node and CASEKEY, keeping pairs whose first
            // row has the lower case number, and takes the difference of FX and FZ. Example: node
            // 10 has case 2 with FX 500 and case 5 with FX 120, so the case 2 row gets FX_FO =
            // 380. When a row pairs with several higher cases, the join yields them in list order,
            // so the last pair written below decides the stored value.
            var restAll = from r1 in
                              from r1 in OUTPUT_RESTRAINTS_TBLs
                              where r1.CASE.Contains("SUS") == false && r1.CASE.Contains("HYD") == false && r1.CASE.Contains("OCC") == false && r1.CASE.Contains("(MIN)") == false
                              join r2 in OUTPUT_RESTRAINTS_TBLs
                                  on new { r1.NODE, r1.CASEKEY } equals new { r2.NODE, r2.CASEKEY }
                              where r2.CASE.Contains("SUS") == false && r2.CASE.Contains("HYD") == false && r2.CASE.Contains("OCC") == false && r2.CASE.Contains("(MIN)") == false
                              select new { r1, r2 }
                          where r1.r1.LCASE_NUM < r1.r2.LCASE_NUM
                          select new { r1_CASE = r1.r1.CASE, r2_CASE = r1.r2.CASE, RSTTBL = r1.r1, FX_FO = r1.r1.FX - r1.r2.FX, FZ_FO = r1.r1.FZ - r1.r2.FZ };

            // RSTTBL is the list row itself, so these writes change OUTPUT_RESTRAINTS_TBLs in
            // place. Rows with no higher-numbered partner keep their previous FX_FO/FZ_FO.
            foreach (var r1 in restAll)
            {
                r1.RSTTBL.FX_FO = r1.FX_FO;
                r1.RSTTBL.FZ_FO = r1.FZ_FO;
            }

            #region --- ANCHOR ---

            // Everything up to the end of this block runs only when minimum anchor loads are
            // requested, and it needs the global element forces table.
            if (minAnchorL == true)
            {
                if (OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Count() == 0)
                {
                    errMsg = "Please regenerate C2 report with [Global Element Forces Extended] or remove option of 'Minimum Anchor Load'.";
                    MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                #region ANCHOR Min
                // Takes FUNITS/MUNITS from the row with the highest case number so new rows share
                // its units. The "is var" pattern always matches, so the null test only handles an
                // empty table, in which case the fields keep their earlier values.
                if ((from r in OUTPUT_RESTRAINTS_TBLs orderby r.LCASE_NUM descending select new { r.LCASE_NUM, r.FUNITS, r.MUNITS }).FirstOrDefault() is var FORCE_UNIT &&
                        FORCE_UNIT != null)
                {
                    FUNITS = FORCE_UNIT.FUNITS; MUNITS = FORCE_UNIT.MUNITS;
                }
                // Pairs each "LIM" restraint with the element that references it (REST_ID =
                // EL_RESAUX). Elements whose reference direction is mostly vertical (|VY| >= 0.9)
                // are left out, since only a horizontal direction is used below. Distinct removes
                // duplicates of the same node and direction.
                var HHS_VectorHs = (from r1 in
                                        (from r1 in CII_REST_TBLs
                                         where r1.REST_TYPE_S2 == "LIM"
                                         orderby r1.REST_NODE select r1)
                                    join r2 in CII_EL_TBLs
                                        on r1.REST_ID equals r2.EL_RESAUX
                                    where Math.Abs(r2.EL_REF_VY) < .9
                                    select new { r1.REST_NODE, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ }).Distinct();
                foreach (var r4 in HHS_VectorHs )
                {
                    double chkCos;
                    double Rot = 0.0;
                    // Drops the vertical part so the angle below is a plan angle. Normalize
                    // rescales the horizontal vector to unit length.
                    Vector3D pipeV = new Vector3D(r4.EL_REF_VX, 0, r4.EL_REF_VZ);
                    pipeV.Normalize();
                    #region REF_BASE ANCHOR Rotation Orientaion
                    // Rot is the plan angle in degrees from +Z toward +X, kept in 0 to 360.
                    // Examples: (1,0,1) gives atan(1) = 45. (-1,0,1) gives -45, which becomes 315.
                    // (1,0,-1) gives 180 - 45 = 135. Z = 0 gives 90 for positive X and 270
                    // otherwise.
                    if (pipeV.Z > 0)
                    {
                        Rot = Math.Atan(pipeV.X / pipeV.Z) * 180.0 / 3.1415926535897931;
                        if (Rot < 0) Rot += 360;
                    }
                    else if (pipeV.Z < 0)
                    {
                        Rot = Math.Atan(pipeV.X / -pipeV.Z) * 180.0 / 3.1415926535897931;
                        Rot = 180 - Rot;
                    }
                    else
                    {
                        if (pipeV.X > 0)
                            Rot = 90;
                        else
                            Rot = 270;
                    }
                    var cosine_degZ1 = Math.Cos(-Rot * Math.PI / 180).Round(4);
                    var sine_degZ1 = Math.Sin(-Rot * Math.PI / 180).Round(4);
                    // Because Rot comes from the normalized vector, chkCos works out to pipeV.Z
                    // and chkSin to pipeV.X (before the Round(4) extension is applied). For Rot 45
                    // both are about 0.7071.
                    chkCos = Math.Cos(Rot * Math.PI / 180).Round(4);
                    var chkSin = Math.Sin(Rot * Math.PI / 180).Round(4);
                    #endregion
                    // Element-force rows reported at the restraint node whose from/to pair matches
                    // a model element.
                    var HH_GELs = (from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                              where r1.NODE == r4.REST_NODE
                                              select new { r1.CASE, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.NODE, r1.ANC_L }
                                   join r2 in from r2 in CII_EL_TBLs
                                              select new { r2.EL_FROM, r2.EL_TO }
                                       on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                                   select new { r1.CASE, r1.LCASE_NUM, r1.NODE, r1.ANC_L });
                    // Rows of elements that end at the restraint node but are reported at another
                    // node.
                    var HH_GELsA = (from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                               where r1.NODE != r4.REST_NODE && r1.TO_NODE == r4.REST_NODE
                                               select new { r1.CASE, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.NODE, r1.ANC_L }
                                    join r2 in from r2 in CII_EL_TBLs
                                               select new { r2.EL_FROM, r2.EL_TO }
                                        on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                                    select new { r1.CASE, r1.LCASE_NUM, r1.NODE, r1.ANC_L });
                    // Rows that start at the restraint node and end at one of the three nodes of
                    // the bend referenced by an element starting there.
                    var HH_GELsB = (from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                               where r1.NODE != r4.REST_NODE && r1.FROM_NODE == r4.REST_NODE
                                               select new { r1.CASE, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.NODE, r1.ANC_L }
                                    join r2 in from r2 in CII_EL_TBLs
                                               select new { r2.EL_FROM, r2.EL_TO, r2.EL_BENDAUX }
                                        on r1.FROM_NODE equals r2.EL_FROM
                                    join r3 in CII_BEND_TBLs
                                        on r2.EL_BENDAUX equals r3.BEND_ID
                                    where r1.TO_NODE == r3.BEND_NODE1 || r1.TO_NODE == r3.BEND_NODE2 || r1.TO_NODE == r3.BEND_NODE3
                                    select new { r1.CASE, r1.LCASE_NUM, r1.NODE, r1.ANC_L });
                    // Union merges the three sets and drops exact duplicates. Grouping by case
                    // number then gives the smallest and largest ANC_L per case.
                    var HH_GELs_vector = (from r1 in HH_GELs.Union(HH_GELsA).Union(HH_GELsB)
                                          group r1 by r1.LCASE_NUM into gr
                                          select new
                                          {
                                              LCASE_NUM = gr.Key,
                                              MIN_ANC_L = gr.Min(r => r.ANC_L),
                                              MAX_ANC_L = gr.Max(r => r.ANC_L)
                                          });
                    // Adds one row per load case at the restraint node, typed "LIM" and named
                    // "<case number>(MIN)". The bend-node-name step below can later swap TYPE for
                    // the node's own type.
                    foreach (var r5 in HH_GELs_vector)
                    {
                        OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                        idx = OUTPUT_RESTRAINTS_TBLs.Count() - 1;
                        OUTPUT_RESTRAINTS_TBLs[idx].JOBNAME = JOBNAME;
                        OUTPUT_RESTRAINTS_TBLs[idx].NODE = r4.REST_NODE;
                        OUTPUT_RESTRAINTS_TBLs[idx].LCASE_NUM = r5.LCASE_NUM;
                        OUTPUT_RESTRAINTS_TBLs[idx].FUNITS = FUNITS;
                        OUTPUT_RESTRAINTS_TBLs[idx].MUNITS = MUNITS;
                        OUTPUT_RESTRAINTS_TBLs[idx].TYPE = "LIM";
                        OUTPUT_RESTRAINTS_TBLs[idx].CASE = r5.LCASE_NUM.ToString() + "(MIN)";
                        // Uses whichever extreme has the larger magnitude and keeps its sign, then
                        // puts 30% of it along the pipe's plan direction. Example: MIN -200, MAX
                        // 150 and Rot 0 (chkCos 1, chkSin 0) give FZ = -60 and FX = 0.
                        if (Math.Abs(r5.MAX_ANC_L) > Math.Abs(r5.MIN_ANC_L))
                        {
                            OUTPUT_RESTRAINTS_TBLs[idx].FZ = (r5.MAX_ANC_L * chkCos * 0.3).Round(3);
                            OUTPUT_RESTRAINTS_TBLs[idx].FX = (r5.MAX_ANC_L * chkSin * 0.3).Round(3);
                        }
                        else
                        {
                            OUTPUT_RESTRAINTS_TBLs[idx].FZ = (r5.MIN_ANC_L * chkCos * 0.3).Round(3);
                            OUTPUT_RESTRAINTS_TBLs[idx].FX = (r5.MIN_ANC_L * chkSin * 0.3).Round(3);
                        }
                    }
                }
                #endregion

                #region For GARNEMEX only ANCHOR Minimum Min
                // Friction rows for the licensed company tested here. This covers every restraint
                // type, not only "LIM", again skipping mostly vertical elements.
                if (MyLicense.Company == Companies.GARNEMEX)
                {
                    var VectorHs = (from r1 in
                                        (from r in CII_REST_TBLs
                                         orderby r.REST_NODE select r)
                                    join r2 in CII_EL_TBLs
                                        on r1.REST_ID equals r2.EL_RESAUX
                                    where Math.Abs(r2.EL_REF_VY) < .9
                                    select new { r1.REST_NODE, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ }).Distinct();
                    foreach (var r4 in VectorHs)
                    {
                        // Pairs element-force rows at the node that share a CASEKEY, taking lower
                        // minus higher case number on the FXT/FZT values.
                        var vectorHH_xcae = from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                       where r1.NODE == r4.REST_NODE
                                                       select new { r1.CASEKEY, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.CASE, NODE = r1.TO_NODE, FX = r1.FXT, FZ = r1.FZT }
                                            join r2 in CII_EL_TBLs
                                                on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                                            join r3 in from r3 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                       where r3.NODE == r4.REST_NODE
                                                       select new { r3.CASEKEY, r3.FROM_NODE, r3.TO_NODE, r3.LCASE_NUM, r3.CASE, NODE = r3.TO_NODE, FX = r3.FXT, FZ = r3.FZT }
                                                on r1.CASEKEY equals r3.CASEKEY
                                            where r1.LCASE_NUM < r3.LCASE_NUM
                                            select new { r1.CASE, r1.LCASE_NUM, r1.NODE, FX_FO = r1.FX - r3.FX, FZ_FO = r1.FZ - r3.FZ };
                        // Same pairing as above, but on the FXF/FZF values.
                        var HH_xca = from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                where r1.NODE == r4.REST_NODE
                                                select new { r1.CASEKEY, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.CASE, NODE = r1.TO_NODE, FX = r1.FXF, FZ = r1.FZF }
                                     join r2 in CII_EL_TBLs
                                         on new { r1.FROM_NODE, r1.TO_NODE } equals new { FROM_NODE = r2.EL_FROM, TO_NODE = r2.EL_TO }
                                     join r3 in from r3 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                where r3.NODE == r4.REST_NODE
                                                select new { r3.CASEKEY, r3.FROM_NODE, r3.TO_NODE, r3.LCASE_NUM, r3.CASE, NODE = r3.TO_NODE, FX = r3.FXF, FZ = r3.FZF }
                                         on r1.CASEKEY equals r3.CASEKEY
                                     where r1.LCASE_NUM < r3.LCASE_NUM
                                     select new { r1.CASE, r1.LCASE_NUM, r1.NODE, FX_FO = r1.FX - r3.FX, FZ_FO = r1.FZ - r3.FZ };

                        // Union merges the two pairings and removes exact duplicates.
                        HH_xca = vectorHH_xcae.Union(HH_xca);

                        // Same pairing for rows that start at the node and run to a node of the
                        // bend on the element starting there.
                        var HH_xcaC = from r1 in from r1 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                 where r1.NODE != r4.REST_NODE && r1.TO_NODE != r4.REST_NODE && r1.FROM_NODE == r4.REST_NODE
                                                 select new { r1.CASEKEY, r1.FROM_NODE, r1.TO_NODE, r1.LCASE_NUM, r1.CASE, NODE = r1.TO_NODE, FX = r1.FXF, FZ = r1.FZF }
                                      join r2 in CII_EL_TBLs
                                          on r1.FROM_NODE equals r2.EL_FROM
                                      join r3 in CII_BEND_TBLs
                                          on r2.EL_BENDAUX equals r3.BEND_ID
                                      join r7 in from r7 in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs
                                                 where r7.NODE != r4.REST_NODE && r7.TO_NODE != r4.REST_NODE && r7.FROM_NODE == r4.REST_NODE
                                                 select new { r7.CASEKEY, r7.FROM_NODE, r7.TO_NODE, r7.LCASE_NUM, r7.CASE, NODE = r7.TO_NODE, FX = r7.FXF, FZ = r7.FZF }
                                          on r1.CASEKEY equals r7.CASEKEY
                                      where r1.LCASE_NUM < r7.LCASE_NUM
                                      where r1.TO_NODE == r3.BEND_NODE1 || r1.TO_NODE == r3.BEND_NODE2 || r1.TO_NODE == r3.BEND_NODE3
                                      select new { r1.CASE, r1.LCASE_NUM, r1.NODE, FX_FO = r1.FX - r7.FX, FZ_FO = r1.FZ - r7.FZ };

                        // Per case number, the minimum and maximum FX_FO and FZ_FO are combined
                        // through MyFunctions.BigABS.
                        var HH_xca2 = from r1 in HH_xca.Union(HH_xcaC).Distinct()
                                      group r1 by r1.LCASE_NUM into gr
                                      select new
                                      {
                                          LCASE_NUM = gr.Key,
                                          FX_FO = MyFunctions.BigABS(gr.Min(r => r.FX_FO), gr.Max(r => r.FX_FO)),
                                          FZ_FO = MyFunctions.BigABS(gr.Min(r => r.FZ_FO), gr.Max(r => r.FZ_FO))
                                      };
                        foreach (var r5 in HH_xca2)
                        {
                            // Reuses a row at this node and case whose TYPE contains "LIM". That
                            // includes a "(MIN)" row just added above, so friction values land on
                            // the same row instead of a second one.
                            var r6 = (from r in OUTPUT_RESTRAINTS_TBLs
                                      where r.NODE == r4.REST_NODE && r.LCASE_NUM == r5.LCASE_NUM && r.TYPE.Contains("LIM")
                                      select r).FirstOrDefault();

                            // With no such row, a new "FRICTION" row named "<case number>(MIN)" is
                            // appended. Last() returns it because it was just added.
                            if (r6 == null)
                            {
                                OUTPUT_RESTRAINTS_TBLs.Add(new OUTPUT_RESTRAINTS_TBL());
                                r6 = OUTPUT_RESTRAINTS_TBLs.Last();
                                r6.JOBNAME = JOBNAME;
                                r6.NODE = r4.REST_NODE;
                                r6.LCASE_NUM = r5.LCASE_NUM;
                                r6.FUNITS = FUNITS;
                                r6.MUNITS = MUNITS;
                                r6.CASE = r5.LCASE_NUM.ToString() + "(MIN)";
                                r6.TYPE = "FRICTION";
                            }

                            // The stored friction delta is 30% of the combined value. Example: 400
                            // gives 120.
                            r6.FX_FO = (r5.FX_FO * .3).Round(3);
                            r6.FZ_FO = (r5.FZ_FO * .3).Round(3);
                        }
                    }
                }
                #endregion

                // Each "(MIN)" row takes the TYPE of the first ordinary row at its node, so it is
                // labelled like the real restraint. Nodes that have only "(MIN)" rows keep "LIM"
                // or "FRICTION".
                foreach (int r in (from r in OUTPUT_RESTRAINTS_TBLs where r.CASE.Contains("(MIN)") select r.NODE).Distinct().ToList() )
                {
                    if ((from r2 in OUTPUT_RESTRAINTS_TBLs where r2.NODE == r && !r2.CASE.Contains("(MIN)") select r2).FirstOrDefault() is OUTPUT_RESTRAINTS_TBL tbl &&
                                    tbl != null)
                    {
                        foreach (var tbl2 in from r2 in OUTPUT_RESTRAINTS_TBLs where r2.NODE == r && r2.CASE.Contains("(MIN)") select r2)
                            tbl2.TYPE = tbl.TYPE;
                    }
                }
            }
            #endregion

            #region --- FRICTION ---

            // Nodes of slanted restraints: REST_TYPE 3, 14, 17 or 37 whose direction has a
            // vertical part strictly between 0.1 and 0.9. These nodes get a separate
            // axial/lateral/vertical frame below and in the FX2 step.
            List<int> rstAll = (from r in CII_REST_TBLs
                                where (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) &&
                                (Math.Abs(r.REST_DIR_Y) > 0.1 && Math.Abs(r.REST_DIR_Y) < 0.9)
                                select r.REST_NODE).ToList();

            // Every restraint or hanger node once, joined to its coordinate row to obtain COOR_VH.
            // A node with no coordinate row is skipped.
            var query2 = from r1 in
                             from r1 in (from r1 in CII_REST_TBLs
                                         select r1.REST_NODE).Union(
                          from r1 in L_HANGERS_TBLs
                          select r1.NODE).Distinct()
                             join r2 in CII_COOR_TBLs
                                 on r1 equals r2.COOR_NODE
                             select new { r1, r2.COOR_VH }
                         select r1;
            foreach (var r6 in query2)
            {
                // COOR_VH is used as given, without normalizing, so the projections below scale
                // with its length.
                Vector3D pipeV = new Vector3D(r6.COOR_VH.X, r6.COOR_VH.Y, r6.COOR_VH.Z);
                foreach (OUTPUT_RESTRAINTS_TBL r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r6.r1))
                {
                    // For slanted restraints the axes are: axial from the first element touching
                    // the node, lateral from GetLateralVector, and vertical from the restraint
                    // direction. First() throws if either lookup finds nothing.
                    if (rstAll.Contains(r6_3.NODE))
                    {
                        var dis = (from r in CII_EL_TBLs
                                   where r.EL_FROM == r6_3.NODE || r.EL_TO == r6_3.NODE
                                   select r).First();
                        var @ref = new Vector3D(dis.EL_REF_VX, dis.EL_REF_VY, dis.EL_REF_VZ);
                        var chk = SUPP_PRITERO.GetLateralVector(@ref);
                        var rst = (from r in CII_REST_TBLs
                                   where r.REST_NODE == r6_3.NODE && (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) &&
                                        Math.Abs(r.REST_DIR_Y) > 0.1 && Math.Abs(r.REST_DIR_Y) < 0.9
                                   select r).First();
                        var chkNor = new Vector3D(rst.REST_DIR_X, rst.REST_DIR_Y, rst.REST_DIR_Z);
                        // Flips the restraint direction to point upward, e.g. (0,-0.5,0.866)
                        // becomes (0,0.5,-0.866), so FV is positive for an upward force.
                        if (chkNor.Y < 0)
                            chkNor.Negate();
                        // FA, FL and FV are the signed components of the full force along the
                        // three axes.
                        r6_3.FA = Vector3D.DotProduct(new Vector3D(r6_3.FX, r6_3.FY, r6_3.FZ), @ref);
                        r6_3.FL = Vector3D.DotProduct(new Vector3D(r6_3.FX, r6_3.FY, r6_3.FZ), chk);
                        r6_3.FV = Vector3D.DotProduct(new Vector3D(r6_3.FX, r6_3.FY, r6_3.FZ), chkNor);

                        // For slanted supports FA_FO and FL_FO are projections of the
                        // FX_FO/FZ_FO deltas.
                        r6_3.FA_FO = Vector3D.DotProduct(new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO), @ref);
                        r6_3.FL_FO = Vector3D.DotProduct(new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO), chk);

                        // Displacements are stored as magnitudes along the axial and lateral axes.
                        r6_3.DA = Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, r6_3.DY, r6_3.DZ), @ref));
                        r6_3.DL = Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, r6_3.DY, r6_3.DZ), chk));

                    }
                    else
                    {
                        // A zero direction vector gives no usable pipe axis. FA becomes |FY| and
                        // FL becomes the horizontal resultant, e.g. FX 3 and FZ 4 give FL 5. Dot
                        // products with the zero vector make DA and DL 0. FA_FO keeps its earlier
                        // value in this branch.
                        if (pipeV.Length == 0)
                        {
                            r6_3.FA = Math.Abs(r6_3.FY);
                            r6_3.FL = (new Vector3D(r6_3.FX, 0, r6_3.FZ)).Length;
                            r6_3.FV = r6_3.FY;
                            r6_3.FL_FO = (new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO)).Length;

                            r6_3.DA = (Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, 0, r6_3.DZ), pipeV)));
                            r6_3.DL = (Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, 0, r6_3.DZ), new Vector3D(pipeV.Z, 0, -pipeV.X))));
                        }
                        else
                        {
                            // (Z,0,-X) is the pipe direction turned 90 degrees in plan. Example:
                            // pipeV (1,0,0) gives FA = FX and FL = -FZ.
                            r6_3.FA = Vector3D.DotProduct(new Vector3D(r6_3.FX, 0, r6_3.FZ), pipeV);
                            r6_3.FL = Vector3D.DotProduct(new Vector3D(r6_3.FX, 0, r6_3.FZ), new Vector3D(pipeV.Z, 0, -pipeV.X));
                            r6_3.FV = r6_3.FY;

                            r6_3.FA_FO = Vector3D.DotProduct(new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO), pipeV);
                            r6_3.FL_FO = Vector3D.DotProduct(new Vector3D(r6_3.FX_FO, 0, r6_3.FZ_FO), new Vector3D(pipeV.Z, 0, -pipeV.X));

                            r6_3.DA = (Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, 0, r6_3.DZ), pipeV)));
                            r6_3.DL = (Math.Abs(Vector3D.DotProduct(new Vector3D(r6_3.DX, 0, r6_3.DZ), new Vector3D(pipeV.Z, 0, -pipeV.X))));
                        }
                    }
                    // The "2" fields start as copies. The steps below zero them where the
                    // restraint cannot carry load in that direction, while FA/FL/FV keep the
                    // computed values.
                    r6_3.FA2 = r6_3.FA;
                    r6_3.FL2 = r6_3.FL;
                    r6_3.FV2 = r6_3.FV;
                    r6_3.FA2_FO = r6_3.FA_FO;
                    r6_3.FL2_FO = r6_3.FL_FO;

                }
            }

            //HANGERS

            var rstAllHanger = (from r in CII_REST_TBLs
                                where r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2.EndsWith("LIM") || r.REST_TYPE_S2.InStr("SNB") > 0
                                select r.REST_NODE).Distinct().ToList();
            // Restraints with the listed REST_TYPE codes on elements that run skew in plan (both X
            // and Z parts above 0.01), with node and direction made distinct.
            var HH_VectorHs = (from r1 in
                                   (from r1 in CII_REST_TBLs
                                    where new int[] { 2, 4, 13, 15, 16, 18, 36, 38, 42, 44, 45, 47 }.Contains(r1.REST_TYPE)
                                    select r1)
                               join r2 in
                                   (from r2 in CII_EL_TBLs
                                    where Math.Abs(r2.EL_REF_VX) > .01 && Math.Abs(r2.EL_REF_VZ) > .01
                                    select r2)
                                   on r1.REST_ID equals r2.EL_RESAUX
                               select new { r1.REST_NODE, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ }).Distinct().ToList();

            // Skew nodes also keep axial load for now; the loop below decides per node.
            if (HH_VectorHs.Count() > 0)
                rstAllHanger.AddRange((from r in HH_VectorHs select r.REST_NODE).Distinct());

            // Rows at nodes with no anchor, limit or SNB restraint and no skew entry lose their
            // axial "2" values.
            foreach (var r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => rstAllHanger.Contains(r.NODE) == false))
            {
                r6_3.FA2 = 0.0;
                r6_3.FA2_FO = 0.0;
            }

            // A skew node keeps FA2 only if at least one of its restraint directions has a
            // component above 0.01 along the element direction.
            foreach (var r2 in HH_VectorHs)
            {
                bool A1 = false;
                Vector3D pipeV = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ);
                foreach (var r in from r in CII_REST_TBLs where r.REST_NODE == r2.REST_NODE select r)
                {
                    Vector3D dp = new Vector3D(r.REST_DIR_X, r.REST_DIR_Y, r.REST_DIR_Z);
                    if (Math.Abs(Vector3D.DotProduct(pipeV, dp)) > .01)
                    {
                        A1 = true;
                        break;
                    }
                }
                if (A1 == false)
                {
                    foreach (var r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r2.REST_NODE))
                    {
                        r6_3.FA2 = 0.0;
                        r6_3.FA2_FO = 0.0;
                    }
                }
            }

            // Lateral counterpart of the axial filter, with guides counted instead of limits.
            var rstAll2Hanger = (from r in CII_REST_TBLs
                                 where r.REST_TYPE_S2 == "ANC" || r.REST_TYPE_S2 == "GUI" || r.REST_TYPE_S2.InStr("SNB") > 0
                                 select r.REST_NODE).Distinct().ToList();
            if (HH_VectorHs.Count() > 0)
                rstAll2Hanger.AddRange((from r in HH_VectorHs select r.REST_NODE).Distinct());

            // Rows at nodes outside this list lose their lateral "2" values.
            foreach (OUTPUT_RESTRAINTS_TBL r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => rstAll2Hanger.Contains(r.NODE) == false))
            {
                r6_3.FL2 = 0.0;
                r6_3.FL2_FO = 0.0;
            }

            // Same test as the axial one, but against the lateral vector from GetLateralVector.
            foreach (var r2 in HH_VectorHs)
            {
                bool A2 = false;
                Vector3D pipeV = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ);
                Vector3D pipeL = SUPP_PRITERO.GetLateralVector(pipeV);
                foreach (var r in from r in CII_REST_TBLs where r.REST_NODE == r2.REST_NODE select r)
                {
                    Vector3D dp = new Vector3D(r.REST_DIR_X, r.REST_DIR_Y, r.REST_DIR_Z);
                    if (Math.Abs(Vector3D.DotProduct(pipeL, dp)) > .01)
                    {
                        A2 = true;
                        break;
                    }
                }

                if (A2 == false)
                {
                    foreach (var r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r2.REST_NODE))
                    {
                        r6_3.FL2 = 0.0;
                        r6_3.FL2_FO = 0.0;
                    }
                }
            }
            #endregion

            #region --- Process FY2 and FX2 FZ2 ***
            // Distinct node numbers from restraints and hangers, wrapped in a one-field anonymous
            // type.
            var nodesAll = (from r in CII_REST_TBLs select new { NODE = r.REST_NODE }).Union(
                            from r in L_HANGERS_TBLs select new { r.NODE }).Distinct();
            foreach (var r7_5 in nodesAll)
            {
                Vector3D vA = new Vector3D();
                Vector3D vL = new Vector3D();
                Vector3D vV = new Vector3D();
                // Rebuilds the same slanted-restraint axes as the projection step, so FX2/FY2/FZ2
                // undo exactly that projection.
                if (rstAll.Contains(r7_5.NODE))
                {
                    var el = (from r in CII_EL_TBLs
                              where r.EL_FROM == r7_5.NODE || r.EL_TO == r7_5.NODE
                              select r).First();
                    vA = new Vector3D(el.EL_REF_VX, el.EL_REF_VY, el.EL_REF_VZ);
                    vL = SUPP_PRITERO.GetLateralVector(vA);
                    var rst = (from r in CII_REST_TBLs
                               where r.REST_NODE == r7_5.NODE && (r.REST_TYPE == 3 || r.REST_TYPE == 14 || r.REST_TYPE == 17 || r.REST_TYPE == 37) &&
                                    Math.Abs(r.REST_DIR_Y) > 0.1 && Math.Abs(r.REST_DIR_Y) < 0.9
                               select r).First();
                    vV = new Vector3D(rst.REST_DIR_X, rst.REST_DIR_Y, rst.REST_DIR_Z);
                    if (vV.Y < 0)
                        vV.Negate();
                }
                else
                {
                    // For other nodes, vA is the normalized coordinate vector and vL its plan
                    // perpendicular. A zero vector leaves vA at zero and sets vL to (1,0,0).
                    // First() throws if the node has no coordinate row.
                    var coor = (from r in CII_COOR_TBLs where r.COOR_NODE == r7_5.NODE select r).First();
                    vA = coor.COOR_VH;
                    if (vA.Length > 0) vA.Normalize();
                    if (vA.Length == 0)
                        vL = new Vector3D(1, 0, 0);
                    else
                        vL = new Vector3D(vA.Z, 0, -vA.X);
                }

                foreach (var rsts in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r7_5.NODE))
                {
                    if (rstAll.Contains(r7_5.NODE))
                    {
                        // Sums the filtered components back into a global vector, then gives each
                        // part the sign of the original force. Example: vF.X = -40 with FX = 55
                        // gives a negative product, so FX2 = 40. When FX is 0 the product is not
                        // positive, so FX2 = -vF.X.
                        Vector3D vF = vA * rsts.FA2 + vL * rsts.FL2 + vV * rsts.FV2;
                        if (vF.X * rsts.FX > 0) rsts.FX2 = vF.X;
                        else rsts.FX2 = -vF.X;
                        if (vF.Z * rsts.FZ > 0) rsts.FZ2 = vF.Z;
                        else rsts.FZ2 = -vF.Z;
                        if (vF.Y * rsts.FY > 0) rsts.FY2 = vF.Y;
                        else rsts.FY2 = -vF.Y;

                        // The delta vector has no vertical axis, and no FY2_FO is derived.
                        Vector3D vFO = vA * rsts.FA2_FO + vL * rsts.FL2_FO;
                        if (vFO.X * rsts.FX_FO > 0) rsts.FX2_FO = vFO.X;
                        else rsts.FX2_FO = -vFO.X;
                        if (vFO.Z * rsts.FZ_FO > 0) rsts.FZ2_FO = vFO.Z;
                        else rsts.FZ2_FO = -vFO.Z;
                    }
                    else
                    {
                        // Non-slanted nodes have no vertical axis in the frame, so FY2 copies FY
                        // directly.
                        Vector3D vF = vA * rsts.FA2 + vL * rsts.FL2;
                        if (vF.X * rsts.FX > 0) rsts.FX2 = vF.X;
                        else rsts.FX2 = -vF.X;
                        if (vF.Z * rsts.FZ > 0) rsts.FZ2 = vF.Z;
                        else rsts.FZ2 = -vF.Z;
                        rsts.FY2 = rsts.FY;

                        Vector3D vFO = vA * rsts.FA2_FO + vL * rsts.FL2_FO;
                        if (vFO.X * rsts.FX_FO > 0) rsts.FX2_FO = vFO.X;
                        else rsts.FX2_FO = -vFO.X;
                        if (vFO.Z * rsts.FZ_FO > 0) rsts.FZ2_FO = vFO.Z;
                        else rsts.FZ2_FO = -vFO.Z;
                    }
                }
            }
            #endregion --- Process FY2 and FX2 FZ2 ***

            #region --- Process TYPE2 ***
            // Only "RES", "ANC" and hanger nodes keep vertical load; every other row gets FY2 = 0.
            // This overwrites the value just rebuilt.
            var rst8_0 = (from r in CII_REST_TBLs where r.REST_TYPE_S2 == "RES" || r.REST_TYPE_S2 == "ANC" select r.REST_NODE).Union(
                          from r in L_HANGERS_TBLs select r.NODE).ToList();
            foreach (var rsts in OUTPUT_RESTRAINTS_TBLs.Where(r => rst8_0.Contains(r.NODE) == false))
                rsts.FY2 = 0;

            // Nodes whose coordinate vector is zero (no pipe direction). One entry is added per
            // matching row, which is harmless for Contains.
            var rst8_2 = (from r1 in (from r in OUTPUT_RESTRAINTS_TBLs select r.NODE)
                          join r2 in (from r in CII_COOR_TBLs where r.COOR_VH.Length == 0 select r)
                              on r1 equals r2.COOR_NODE
                          select r1).ToList();

            // All "2" forces are cleared first. The FO fields are cleared only on "(MIN)" rows,
            // leaving other rows' FO values untouched.
            foreach (var rsts in from r in OUTPUT_RESTRAINTS_TBLs where rst8_2.Contains(r.NODE) select r)
            {
                rsts.FA2 = 0;
                rsts.FL2 = 0;
                rsts.FX2 = 0;
                rsts.FY2 = 0;
                rsts.FZ2 = 0;
                if (rsts.CASE.Contains("(MIN)"))
                {
                    rsts.FA2_FO = 0;
                    rsts.FL2_FO = 0;
                    rsts.FX2_FO = 0;
                    rsts.FZ2_FO = 0;
                }
            }

            // FX2 is restored from FX when the restraint type text is "ANC" or "Guide" or contains
            // "X"; on "(MIN)" rows FX2_FO is restored too.
            var rst8_5 = (from r in CII_REST_TBLs
                          where rst8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S == "Guide" || r.REST_TYPE_S.Contains("X"))
                          select r.REST_NODE).ToList();
            foreach (var rsts in OUTPUT_RESTRAINTS_TBLs.Where(r => rst8_5.Contains(r.NODE)))
            {
                rsts.FX2 = rsts.FX;
                if (rsts.CASE.Contains("(MIN)")) rsts.FX2_FO = rsts.FX_FO;
            }

            // FY2 is restored for "ANC", types ending in "Lim" or containing "Y", and every hanger
            // node, even one without a zero vector.
            var rst8_7 = (from r in CII_REST_TBLs
                          where rst8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S.EndsWith("Lim") || r.REST_TYPE_S.Contains("Y"))
                          select r.REST_NODE).Union(
                          from r in L_HANGERS_TBLs select r.NODE).Distinct().ToList();
            foreach (var rsts in OUTPUT_RESTRAINTS_TBLs.Where(r => rst8_7.Contains(r.NODE)))
            {
                rsts.FY2 = rsts.FY;
            }

            // FZ2 is restored for "ANC", "Guide" or types containing "Z".
            var rst8_9 = (from r in CII_REST_TBLs
                          where rst8_2.Contains(r.REST_NODE) && (r.REST_TYPE_S == "ANC" || r.REST_TYPE_S == "Guide" || r.REST_TYPE_S.Contains("Z"))
                          select r.REST_NODE).ToList();
            foreach (var rsts in OUTPUT_RESTRAINTS_TBLs.Where(r => rst8_9.Contains(r.NODE)))
            {
                rsts.FZ2 = rsts.FZ;
                if (rsts.CASE.Contains("(MIN)")) rsts.FZ2_FO = rsts.FZ_FO;
            }

            //for HL HA VL VA HLOA
            foreach (OUTPUT_RESTRAINTS_TBL r6_3 in OUTPUT_RESTRAINTS_TBLs.Where(r => rst8_2.Contains(r.NODE)))
            {

                // With no pipe direction, axial means vertical magnitude and lateral means
                // horizontal resultant. Example: FX 3 and FZ 4 give FL 5.
                r6_3.FA = Math.Abs(r6_3.FY);
                r6_3.FL = Math.Pow(Math.Pow(r6_3.FX, 2) + Math.Pow(r6_3.FZ, 2), 0.5);

                r6_3.FA2 = Math.Abs(r6_3.FY2);
                r6_3.FL2 = Math.Pow(Math.Pow(r6_3.FX2, 2) + Math.Pow(r6_3.FZ2, 2), 0.5);

                r6_3.DA = Math.Abs(r6_3.DY);
                r6_3.DL = Math.Pow(Math.Pow(r6_3.DX, 2) + Math.Pow(r6_3.DZ, 2), 0.5);

                // "(MIN)" rows carry no vertical delta, so the axial FO fields are set to 0.
                if (r6_3.CASE.Contains("(MIN)"))
                {
                    r6_3.FA_FO = 0;
                    r6_3.FL_FO = Math.Pow(Math.Pow(r6_3.FX_FO, 2) + Math.Pow(r6_3.FZ_FO, 2), 0.5);

                    r6_3.FA2_FO = 0;
                    r6_3.FL2_FO = Math.Pow(Math.Pow(r6_3.FX2_FO, 2) + Math.Pow(r6_3.FZ2_FO, 2), 0.5);
                }
            }

            // Clears every label so the rules below build TYPE2 from scratch on each run.
            var query3 = from r in OUTPUT_RESTRAINTS_TBLs select r;
            foreach (OUTPUT_RESTRAINTS_TBL r93 in query3)
                r93.TYPE2 = null;

            var rstAll3 = (from r in CII_REST_TBLs
                           where r.REST_TYPE_S2 == "ANC"
                           select r.REST_NODE).ToList();

            foreach (OUTPUT_RESTRAINTS_TBL r94 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll3.Contains(r.NODE) select r)
                r94.TYPE2 = "ANC";

            // "RES" is applied after "ANC", so a node with both restraints ends up as "RES".
            rstAll3 = (from r in CII_REST_TBLs
                       where r.REST_TYPE_S2 == "RES"
                       select r.REST_NODE).ToList();

            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll3.Contains(r.NODE) select r)
            {
                r95.TYPE2 = "RES";
            }

            // For the company tested here, REST_TYPE 3 restraints with REST_MU 0 replace the label
            // with "RHA".
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                var rstAll3_ = (from r in CII_REST_TBLs
                                where r.REST_TYPE == 3 && r.REST_MU == 0
                                select r.REST_NODE).ToList();

                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll3_.Contains(r.NODE) select r)
                    r95.TYPE2 = "RHA";
            }
            // Limit labels merge with what is already there. An empty label becomes "LIM", while
            // "ANC" becomes "ANC/LIM". A label already containing "LIM" is left alone.
            rstAll3 = (from r in CII_REST_TBLs
                       where r.REST_TYPE_S2 == "LIM"
                       select r.REST_NODE).ToList();

            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 == null && rstAll3.Contains(r.NODE) select r)
                r95.TYPE2 = "LIM";

            var rstAll3_L = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rstAll3.Contains(r.NODE) select r;
            foreach (OUTPUT_RESTRAINTS_TBL r95 in rstAll3_L)
                r95.TYPE2 = r95.TYPE2 + "/LIM";



            // Nodes carrying both a "+LIM" and a "-LIM" restraint are labelled plain "LIM".
            var rstAll3_A = (from r1 in
                                 from r1 in CII_REST_TBLs
                                 where r1.REST_TYPE_S2 == "+LIM"
                                 select r1
                             join r2 in from r2 in CII_REST_TBLs
                                        where r2.REST_TYPE_S2 == "-LIM"
                                        select r2
                                 on r1.REST_NODE equals r2.REST_NODE
                             select r1.REST_NODE).ToList();

            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 == null && rstAll3_A.Contains(r.NODE) select r)
                r95.TYPE2 = "LIM";

            var rstAll3_AL = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rstAll3_A.Contains(r.NODE) select r;
            foreach (OUTPUT_RESTRAINTS_TBL r95 in rstAll3_AL)
                r95.TYPE2 = r95.TYPE2 + "/LIM";

            //---
            var rstAll3_B = (from r1 in
                                 from r in CII_REST_TBLs
                                 where r.REST_TYPE_S2 == "+LIM"
                                 select r
                             join r2 in from r2 in CII_REST_TBLs
                                        where r2.REST_TYPE_S2 == "-LIM"
                                        select r2
                                 on r1.REST_NODE equals r2.REST_NODE into r2D
                             from r2 in r2D.DefaultIfEmpty()
                             where r2 == null
                             select r1.REST_NODE).ToList();

            // "+LIM" with no matching "-LIM" at the node. Example: "RES" becomes "RES/+LIM". A
            // node already labelled "LIM" is skipped by the Contains test.
            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 == null && rstAll3_B.Contains(r.NODE) select r)
                r95.TYPE2 = "+LIM";

            var rstAll3_BL = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rstAll3_B.Contains(r.NODE) select r;
            foreach (OUTPUT_RESTRAINTS_TBL r95 in rstAll3_BL)
                r95.TYPE2 = r95.TYPE2 + "/+LIM";

            // Mirror of the previous rule for "-LIM" without "+LIM".
            var rstAll3_C = (from r1 in
                                 from r in CII_REST_TBLs
                                 where r.REST_TYPE_S2 == "-LIM"
                                 select r
                             join r2 in from r2 in CII_REST_TBLs
                                        where r2.REST_TYPE_S2 == "+LIM"
                                        select r2
                                 on r1.REST_NODE equals r2.REST_NODE into r2D
                             from r2 in r2D.DefaultIfEmpty()
                             where r2 == null
                             select r1.REST_NODE).ToList();

            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 == null && rstAll3_C.Contains(r.NODE) select r)
                r95.TYPE2 = "-LIM";

            var rstAll3_CL = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 != null && !r.TYPE2.Contains("LIM") && rstAll3_C.Contains(r.NODE) select r;
            foreach (OUTPUT_RESTRAINTS_TBL r95 in rstAll3_CL)
                r95.TYPE2 = r95.TYPE2 + "/-LIM";
            //---

            var rstAll4 = (from r in CII_REST_TBLs
                           where r.REST_TYPE_S2 == "GUI"
                           select r.REST_NODE).ToList();

            // Guides follow the same merge rule, e.g. "RES" becomes "RES/GUI".
            foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 == null && rstAll4.Contains(r.NODE) select r)
                r95.TYPE2 = "GUI";

            var rstAll4_ = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE2 != null && !r.TYPE2.Contains("GUI") && rstAll4.Contains(r.NODE) select r;
            foreach (OUTPUT_RESTRAINTS_TBL r95 in rstAll4_)
                r95.TYPE2 = r95.TYPE2 + "/GUI";

            // Hanger suffixes are always appended with a slash. For the company tested here, the
            // suffix depends on AVAIL_SPACE: "HSS" when it is zero or more, "BSS" when negative.
            // Hangers with an empty HTYPE get "?SS".
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                var rstAll5 = (from r in L_HANGERS_TBLs
                               where (r.HTYPE == "VSH" || r.HTYPE == "CSH") && r.AVAIL_SPACE >= 0
                               select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "HSS";

                var rstAll5_ = (from r in L_HANGERS_TBLs
                                where (r.HTYPE == "VSH" || r.HTYPE == "CSH") && r.AVAIL_SPACE < 0
                                select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5_.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "BSS";

                var rstAll5_A = (from r in L_HANGERS_TBLs
                                 where r.HTYPE == ""
                                 select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5_A.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "?SS";
            }
            else
            {
                // Other licences append the hanger type itself, "VSH" or "CSH", or "?SH" for an
                // empty HTYPE.
                var rstAll5 = (from r in L_HANGERS_TBLs
                               where r.HTYPE == "VSH"
                               select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "VSH";


                var rstAll5_ = (from r in L_HANGERS_TBLs
                                where r.HTYPE == "CSH"
                                select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5_.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "CSH";

                var rstAll5_A = (from r in L_HANGERS_TBLs
                                 where r.HTYPE == ""
                                 select r.NODE).ToList();
                foreach (OUTPUT_RESTRAINTS_TBL r95 in from r in OUTPUT_RESTRAINTS_TBLs where rstAll5_A.Contains(r.NODE) select r)
                    r95.TYPE2 = (r95.TYPE2 == null ? "" : r95.TYPE2 + "/") + "?SH";
            }

            // Restraint type texts containing "SNB" are appended as-is, once per distinct node and
            // text.
            var query10 = from r in CII_REST_TBLs where r.REST_TYPE_S2.InStr("SNB") > 0 select new { r.REST_NODE, r.REST_TYPE_S2 };
            foreach (var r10 in query10.Distinct())
            {
                var rst = OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r10.REST_NODE);
                foreach (var r95 in rst)
                {
                    if (r95.TYPE2 == null)
                        r95.TYPE2 = r10.REST_TYPE_S2;
                    else
                        r95.TYPE2 = r95.TYPE2 + "/" + r10.REST_TYPE_S2;
                }
            }
            // Rows still unlabelled whose TYPE matches this exact rigid/flexible combination are
            // labelled "NOZZLE".
            var query11 = from r in OUTPUT_RESTRAINTS_TBLs where r.TYPE.Trim() == "Rigid X; Flex RX; Flex Y; Rigid RY; Rigid Z; Flex RZ;" && r.TYPE2 == null select r;
            foreach (OUTPUT_RESTRAINTS_TBL r in query11)
            {
                r.TYPE2 = "NOZZLE";
            }

            // Axial and lateral values are stored as magnitudes from here on. FO values are made
            // absolute only on "(MIN)" rows.
            foreach (var r14 in from r in OUTPUT_RESTRAINTS_TBLs select r)
            {
                r14.FA = r14.FA.Abs(); r14.FL = r14.FL.Abs();
                r14.FA2 = r14.FA2.Abs(); r14.FL2 = r14.FL2.Abs();

                if (r14.CASE.Contains("(MIN)"))
                {
                    r14.FA_FO = r14.FA_FO.Abs(); r14.FL_FO = r14.FL_FO.Abs();
                    r14.FA2_FO = r14.FA2_FO.Abs(); r14.FL2_FO = r14.FL2_FO.Abs();
                }
            }

            // For restraint rows at bend nodes, displacements are measured against both horizontal
            // legs: the bend element and the element with the next EL_ID. A node is visited once
            // per row it has; repeat visits give the same result.
            foreach (int r12_1 in from r in OUTPUT_RESTRAINTS_TBLs where BendNodes.Contains(r.NODE) select r.NODE)
            {
                var gl_pip2 = from r
                              in
                                  (from r in CII_BEND_TBLs
                                   where (r.BEND_REF_NODE == r12_1 || r.BEND_NODE1 == r12_1 || r.BEND_NODE2 == r12_1) || r.BEND_NODE3 == r12_1
                                   select r)
                                  join r2 in
                                      (from r in CII_EL_TBLs
                                       where r.EL_BENDAUX > 0 && Math.Abs(r.EL_REF_VY) < 0.1
                                       select r)
                                           on r.BEND_ID equals r2.EL_BENDAUX
                                  join r3 in
                                      (from r in CII_EL_TBLs
                                       where Math.Abs(r.EL_REF_VY) < 0.1
                                       select r)
                                          on r2.EL_ID + 1 equals r3.EL_ID
                              select new { GN = r2.EL_TO, VX1 = r2.EL_REF_VX, VZ1 = r2.EL_REF_VZ, VX2 = r3.EL_REF_VX, VZ2 = r3.EL_REF_VZ };

                // Only the first match is used. With no horizontal bend pair, DA and DL keep their
                // earlier values.
                var gl_pip2_1 = gl_pip2.FirstOrDefault();
                if (gl_pip2_1 != null)
                {
                    var pv1 = new Vector3D(gl_pip2_1.VX1, 0, gl_pip2_1.VZ1);
                    pv1.Normalize();
                    var pv2 = new Vector3D(gl_pip2_1.VX2, 0, gl_pip2_1.VZ2);
                    pv2.Normalize();

                    foreach (OUTPUT_RESTRAINTS_TBL r11 in OUTPUT_RESTRAINTS_TBLs.Where(r => r.NODE == r12_1))
                    {
                        // DA is the larger displacement along either leg and DL the larger across
                        // either leg. Example: legs (1,0,0) and (0,0,1) with DX 2 and DZ -5 give
                        // DA 5 and DL 5.
                        var dixx1 = ((r11.DX * pv1.X) + (r11.DZ * pv1.Z)).Abs();
                        var dixx2 = ((r11.DX * pv2.X) + (r11.DZ * pv2.Z)).Abs();
                        r11.DA = Math.Max(dixx1, dixx2);

                        var dixy1 = ((r11.DX * pv1.Z) - (r11.DZ * pv1.X)).Abs();
                        var dixy2 = ((r11.DX * pv2.Z) - (r11.DZ * pv2.X)).Abs();
                        r11.DL = Math.Max(dixy1, dixy2);
                    }
                }
            }

            #endregion

            #region ----- Min Anchor Load -----

            // For the company checked here, minimum anchor and friction results are kept only for
            // thermal cases ("+T") whose case name holds one of LOADS_TBL.ValidTs.
            if (minAnchorL == true && MyLicense.Company == Companies.GARNEMEX && LOADS_TBL.ValidTs != null)
            {
                // Distinct ordinary case numbers and names, used to pick the qualifying thermal
                // cases.
                var rs14_1a = (from r in OUTPUT_RESTRAINTS_TBLs where r.CASE.Contains("(MIN)") == false select new { r.LCASE_NUM, r.CASE }).Distinct().ToList();


                if (rs14_1a.Count() > 0)
                {
                    List<int> rs14_1A = (from r in rs14_1a where r.CASE.Contains("+T") && LOADS_TBL.ValidTs.Any(x => r.CASE.Contains(x)) select r.LCASE_NUM).ToList();
                    // Nothing is removed unless at least one case qualifies, so a model with no
                    // matching case keeps all its "(MIN)" rows.
                    if (rs14_1A.Count() > 0)
                    {
                        // Minimum rows survive only for the qualifying case numbers.
                        OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.CASE.Contains("(MIN)") && !rs14_1A.Contains(r.LCASE_NUM));

                        // Rows of every other case, ordinary ones included, have all their FO
                        // values zeroed.
                        var rtx = from r in OUTPUT_RESTRAINTS_TBLs where !rs14_1A.Contains(r.LCASE_NUM) select r;
                        foreach (var r in rtx)
                        {
                            r.FX_FO = 0; r.FZ_FO = 0; r.FX2_FO = 0; r.FZ2_FO = 0;
                            r.FA_FO = 0; r.FL_FO = 0; r.FA2_FO = 0; r.FL2_FO = 0;
                        }
                    }
                }
            }
            #endregion

        }
    }
}
