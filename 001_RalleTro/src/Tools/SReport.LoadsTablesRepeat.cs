/*
 * Builds LOADS_TBLs from the restraint output rows: one row per restraint node and load case, plus
 * "MAX" summary rows for each node group. Case rows are merged with their "(MIN)" partner rows and
 * node coordinates, turned into north/east components by DirOpt, and flagged as friction or
 * non-friction. The MAX rows then gather per-category extremes (sustained, operating, occasional,
 * thermal, friction) from the case rows at the same node, so they can only be filled after every
 * case row exists. Occasional-only loads come either from OCC-only cases or from differences
 * between paired OCC and OPE cases; any missing partner is reported through msg_warning. At the
 * end, rows are numbered in node/case order, given pipe attributes from the element tables, scaled
 * and rounded under one of two licence rules, and the MAX rows are linked to LOADS_USER_TBLs by
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Rebuilds LOADS_TBLs from scratch on every call. isMaxDisplTblforLoadTblConfig lets the
        /// MAX rows combine their displacements with the node's displacement-table values. validTs
        /// lists the accepted tokens for cases containing "+T"; null means no thermal filter.
        /// msg_warning is appended to rather than replaced when an OCC case has no OPE partner.
        /// </summary>
        public void TableFill_LOADS_TBLs(
            bool isMaxDisplTblforLoadTblConfig,
            List<string> validTs,
            ref string msg_warning)
        {
            // Index of the row most recently added. It starts at -1 and is shared by both fill
            // loops. LOADS_TBLs[i] is the new row only because the list is cleared below and
            // nothing else adds to it before those loops end.
            int i = -1;

            // ElOD, DEG, C_EL and strNPS are reused across iterations of the pipe-attribute loop
            // near the end; each is assigned inside that loop before it is read.
            double ElOD = 0;
            double DEG;
            double C_EL;
            string strNPS;


            // Both lists are emptied before the early return, so a run with no restraint output
            // leaves empty tables rather than rows from an earlier call.
            LOADS_TBLs.Clear();
            LOADS_USER_TBLs.Clear();

            // With no restraint rows nothing below runs: no warnings, no sorting and no user-table
            // links.
            if (OUTPUT_RESTRAINTS_TBLs.Count == 0) return;

            //retrieve rows without MIN force
            var R_Max = from r1 in OUTPUT_RESTRAINTS_TBLs
                        where r1.CASE.Contains("(MIN)") == false
                        join rmin in (from r in OUTPUT_RESTRAINTS_TBLs
                                      where r.CASE.Contains("(MIN)")
                                      select new
                                      {
                                          // Inner sequence: each "(MIN)" row reduced to its key
                                          // (NODE, LCASE_NUM) and its force fields, renamed with a
                                          // _MIN suffix so they do not clash with the non-MIN
                                          // row's fields in the joined projection.
                                          NODE = r.NODE,
                                          LCASE_NUM = r.LCASE_NUM,
                                          FX_MIN = r.FX,
                                          FZ_MIN = r.FZ,
                                          FX2_MIN = r.FX2,
                                          FZ2_MIN = r.FZ2,
                                          FA_MIN = r.FA,
                                          FL_MIN = r.FL,
                                          FA2_MIN = r.FA2,
                                          FL2_MIN = r.FL2,
                                          FX_MIN_FO = r.FX_FO,
                                          FZ_MIN_FO = r.FZ_FO,
                                          FX2_MIN_FO = r.FX2_FO,
                                          FZ2_MIN_FO = r.FZ2_FO,
                                          FA_MIN_FO = r.FA_FO,
                                          FL_MIN_FO = r.FL_FO,
                                          FA2_MIN_FO = r.FA2_FO,
                                          FL2_MIN_FO = r.FL2_FO,
                                      })
                            on new { r1.NODE, r1.LCASE_NUM } equals new { rmin.NODE, rmin.LCASE_NUM } into rs_min
                        from r2 in rs_min.DefaultIfEmpty()
                        join r3 in CII_COOR_TBLs on r1.NODE equals r3.COOR_NODE
                        select new
                        {
                            // One record per non-"(MIN)" restraint row. The left join on (NODE,
                            // LCASE_NUM) turns a missing "(MIN)" partner into zeros for every _MIN
                            // field. The inner join on CII_COOR_TBLs drops a restraint row whose
                            // node has no coordinate row and repeats it once per matching
                            // coordinate row; two "(MIN)" rows with the same key would likewise
                            // repeat it.
                            CASEKEY = r1.CASEKEY,
                            NODE = r1.NODE,
                            TYPE = r1.TYPE,
                            TYPE2 = r1.TYPE2,
                            LCASE_NUM = r1.LCASE_NUM,
                            CASE = r1.CASE,
                            FX = r1.FX,
                            FY = r1.FY,
                            FZ = r1.FZ,
                            FX2 = r1.FX2,
                            FY2 = r1.FY2,
                            FZ2 = r1.FZ2,
                            FA = r1.FA,
                            FL = r1.FL,
                            FA2 = r1.FA2,
                            FL2 = r1.FL2,
                            FX_FO = r1.FX_FO,
                            FZ_FO = r1.FZ_FO,
                            FX2_FO = r1.FX2_FO,
                            FZ2_FO = r1.FZ2_FO,
                            FA_FO = r1.FA_FO,
                            FL_FO = r1.FL_FO,
                            FA2_FO = r1.FA2_FO,
                            FL2_FO = r1.FL2_FO,

                            DX = r1.DX,
                            DY = r1.DY,
                            DZ = r1.DZ,
                            DA = r1.DA,
                            DL = r1.DL,

                            FX_MIN = r2 == null ? 0 : r2.FX_MIN,
                            FZ_MIN = r2 == null ? 0 : r2.FZ_MIN,
                            FX2_MIN = r2 == null ? 0 : r2.FX2_MIN,
                            FZ2_MIN = r2 == null ? 0 : r2.FZ2_MIN,
                            FA_MIN = r2 == null ? 0 : r2.FA_MIN,
                            FL_MIN = r2 == null ? 0 : r2.FL_MIN,
                            FA2_MIN = r2 == null ? 0 : r2.FA2_MIN,
                            FL2_MIN = r2 == null ? 0 : r2.FL2_MIN,
                            FX_MIN_FO = r2 == null ? 0 : r2.FX_MIN_FO,
                            FZ_MIN_FO = r2 == null ? 0 : r2.FZ_MIN_FO,
                            FX2_MIN_FO = r2 == null ? 0 : r2.FX2_MIN_FO,
                            FZ2_MIN_FO = r2 == null ? 0 : r2.FZ2_MIN_FO,
                            FA_MIN_FO = r2 == null ? 0 : r2.FA_MIN_FO,
                            FL_MIN_FO = r2 == null ? 0 : r2.FL_MIN_FO,
                            FA2_MIN_FO = r2 == null ? 0 : r2.FA2_MIN_FO,
                            FL2_MIN_FO = r2 == null ? 0 : r2.FL2_MIN_FO,

                            COOR_X = r3.COOR_X,
                            COOR_Y = r3.COOR_Y,
                            COOR_Z = r3.COOR_Z,
                            COOR_TBL = r3,
                        };

            // The query is deferred and runs here. Each result becomes one case row of LOADS_TBLs,
            // in the order the joins produce them.
            foreach (var r in R_Max)
            {
                // Adding first and then indexing by i only works while LOADS_TBLs held exactly i
                // rows before the Add.
                i += 1; LOADS_TBLs.Add(new LOADS_TBL());
                LOADS_TBLs[i].COOR_TBL = r.COOR_TBL;
                LOADS_TBLs[i].CALCNAME = JOBNAME;

                LOADS_TBLs[i].NODE = r.NODE;
                // TYPE_C2 keeps the restraint type text with semicolons turned into commas, e.g.
                // "Y;GUI" becomes "Y,GUI"; TYPE takes the separate TYPE2 value instead.
                LOADS_TBLs[i].TYPE_C2 = r.TYPE.Replace(";", ",");
                LOADS_TBLs[i].TYPE = r.TYPE2;

                // Units come from the report-wide fields. FUNITS drops every "." from FUNITS2,
                // e.g. "lb." becomes "lb".
                LOADS_TBLs[i].FUNITS = FUNITS2.Replace(".", "");
                LOADS_TBLs[i].MUNITS = MUNITS;
                LOADS_TBLs[i].DISUNITS = DISUNITS;

                // MIN_AL_APPLIED records whether the "(MIN)" partner's axial force is larger in
                // magnitude than the row's own. It decides below whether FX/FZ and FN/FE are
                // merged with the MIN values or taken as they are, and it adds the "(*)" mark to
                // CASE.
                LOADS_TBLs[i].MIN_AL_APPLIED = false;
                // BlNoFriction selects the second set of output columns (names ending in 2) for
                // every force in this loop; otherwise the first set is used.
                if (BlNoFriction)
                {
                    //GAP CASE...RESULT FROM THE LE
                    if (Math.Abs(r.FA2_MIN) > Math.Abs(r.FA2))
                    { LOADS_TBLs[i].MIN_AL_APPLIED = true; }

                    // In this branch FA, FA_FO and FL_FO are merged with their MIN partner through
                    // MyFunctions.BigABS2 whatever the flag says, while FL keeps the row's own
                    // value.
                    LOADS_TBLs[i].FA = MyFunctions.BigABS2(r.FA2, r.FA2_MIN);
                    LOADS_TBLs[i].FL = r.FL2;
                    LOADS_TBLs[i].FA_FO = MyFunctions.BigABS2(r.FA2_FO, r.FA2_MIN_FO);
                    LOADS_TBLs[i].FL_FO = MyFunctions.BigABS2(r.FL2_FO, r.FL2_MIN_FO);
                }
                else
                {
                    // Same magnitude test as above, on the first column set.
                    if (Math.Abs(r.FA_MIN) > Math.Abs(r.FA))
                    { LOADS_TBLs[i].MIN_AL_APPLIED = true; }

                    LOADS_TBLs[i].FA = MyFunctions.BigABS2(r.FA, r.FA_MIN);
                    LOADS_TBLs[i].FL = r.FL;
                    LOADS_TBLs[i].FA_FO = MyFunctions.BigABS2(r.FA_FO, r.FA_MIN_FO);
                    LOADS_TBLs[i].FL_FO = MyFunctions.BigABS2(r.FL_FO, r.FL_MIN_FO);
                }

                LOADS_TBLs[i].LCASE_NUM = r.LCASE_NUM;
                // The "(*)" suffix marks rows whose values came partly from the MIN partner. Later
                // name comparisons strip it with Replace before matching, so any new code that
                // compares CASE text must allow for it too.
                LOADS_TBLs[i].CASE = r.CASE + (LOADS_TBLs[i].MIN_AL_APPLIED ? "(*)" : "");

                // With validTs null every row keeps its IsValid value. Otherwise a case containing
                // "+T" becomes invalid unless it also contains "+" followed by some entry of
                // validTs. Example: "L7 (OPE) W+T2+P1" with validTs ["T1"] has "+T" but not "+T1",
                // so IsValid becomes false; with ["T2"] it is left as it was.
                if (validTs != null)
                {
                    if (LOADS_TBLs[i].CASE.Contains("+T")
                        && validTs.Where(r2 => LOADS_TBLs[i].CASE.Contains("+" + r2)).Count() == 0)
                    {
                        // IsValid is only ever set to false here; rows that pass keep the value
                        // their LOADS_TBL object was created with.
                        LOADS_TBLs[i].IsValid = false;
                    }

                }

                // Horizontal forces: FX/FZ are merged with the MIN partner through BigABS2 only
                // when the axial test chose it. In this block FX_ORG/FZ_ORG always hold the row's
                // own values, and the _FO variants are always merged.
                if (BlNoFriction)
                {
                    LOADS_TBLs[i].FY = r.FY2;
                    if (LOADS_TBLs[i].MIN_AL_APPLIED)
                    {
                        LOADS_TBLs[i].FX = MyFunctions.BigABS2(r.FX2, r.FX2_MIN);
                        LOADS_TBLs[i].FZ = MyFunctions.BigABS2(r.FZ2, r.FZ2_MIN);
                    }
                    else
                    {
                        LOADS_TBLs[i].FX = r.FX2;
                        LOADS_TBLs[i].FZ = r.FZ2;
                    }
                    LOADS_TBLs[i].FX_ORG = r.FX2;
                    LOADS_TBLs[i].FZ_ORG = r.FZ2;
                    LOADS_TBLs[i].FX_FO = MyFunctions.BigABS2(r.FX2_FO, r.FX2_MIN_FO);
                    LOADS_TBLs[i].FZ_FO = MyFunctions.BigABS2(r.FZ2_FO, r.FZ2_MIN_FO);

                }
                else
                {
                    // Same rule on the first column set; FY is never merged with a MIN value.
                    LOADS_TBLs[i].FY = r.FY;
                    if (LOADS_TBLs[i].MIN_AL_APPLIED)
                    {
                        LOADS_TBLs[i].FX = MyFunctions.BigABS2(r.FX, r.FX_MIN);
                        LOADS_TBLs[i].FZ = MyFunctions.BigABS2(r.FZ, r.FZ_MIN);
                    }
                    else
                    {
                        LOADS_TBLs[i].FX = r.FX;
                        LOADS_TBLs[i].FZ = r.FZ;
                    }

                    LOADS_TBLs[i].FX_ORG = r.FX;
                    LOADS_TBLs[i].FZ_ORG = r.FZ;
                    LOADS_TBLs[i].FX_FO = MyFunctions.BigABS2(r.FX_FO, r.FX_MIN_FO);
                    LOADS_TBLs[i].FZ_FO = MyFunctions.BigABS2(r.FZ_FO, r.FZ_MIN_FO);

                }
                // Displacements are copied unchanged; only forces take part in the MIN merge.
                LOADS_TBLs[i].DX = r.DX;
                LOADS_TBLs[i].DZ = r.DZ;
                LOADS_TBLs[i].DY = r.DY;
                LOADS_TBLs[i].DA = r.DA;
                LOADS_TBLs[i].DL = r.DL;

                // DirOpt maps the model X/Z axes to north and east. Case 0: north = -X, east = -Z.
                // Case 1: north = -Z, east = +X. The vertical coordinate is Y in both. Any other
                // DirOpt value leaves FN, FE, DN, DE and the C_ coordinates unset. Example with
                // DirOpt 1, FX = 5, FZ = 2: FN = -2 and FE = 5.
                switch (DirOpt)
                {
                    case 0:
                        if (BlNoFriction)
                        {
                            if (LOADS_TBLs[i].MIN_AL_APPLIED)
                            {
                                // The sign flip comes after BigABS2, so the merged value is
                                // negated as a whole, not its inputs.
                                LOADS_TBLs[i].FN = MyFunctions.BigABS2(r.FX2, r.FX2_MIN) * -1;
                                LOADS_TBLs[i].FE = MyFunctions.BigABS2(r.FZ2, r.FZ2_MIN) * -1;
                            }
                            else
                            {
                                LOADS_TBLs[i].FN = r.FX2 * -1;
                                LOADS_TBLs[i].FE = r.FZ2 * -1;
                            }

                            // The _ORG fields keep the rotated value of the row's own forces,
                            // without the MIN merge, whatever the flag says.
                            LOADS_TBLs[i].FN_ORG = r.FX2 * -1;
                            LOADS_TBLs[i].FE_ORG = r.FZ2 * -1;
                            LOADS_TBLs[i].FN_FO = MyFunctions.BigABS2(r.FX2_FO, r.FX2_MIN_FO) * -1;
                            LOADS_TBLs[i].FE_FO = MyFunctions.BigABS2(r.FZ2_FO, r.FZ2_MIN_FO) * -1;
                        }
                        else
                        {
                            if (LOADS_TBLs[i].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[i].FN = MyFunctions.BigABS2(r.FX, r.FX_MIN) * -1;
                                LOADS_TBLs[i].FE = MyFunctions.BigABS2(r.FZ, r.FZ_MIN) * -1;
                            }
                            else
                            {
                                LOADS_TBLs[i].FN = r.FX * -1;
                                LOADS_TBLs[i].FE = r.FZ * -1;
                            }

                            LOADS_TBLs[i].FN_ORG = r.FX * -1;
                            LOADS_TBLs[i].FE_ORG = r.FZ * -1;
                            LOADS_TBLs[i].FN_FO = MyFunctions.BigABS2(r.FX_FO, r.FX_MIN_FO) * -1;
                            LOADS_TBLs[i].FE_FO = MyFunctions.BigABS2(r.FZ_FO, r.FZ_MIN_FO) * -1;

                        }

                        // Displacements and coordinates use the same axis mapping as the forces in
                        // this case.
                        LOADS_TBLs[i].DN = r.DX * -1;
                        LOADS_TBLs[i].DE = r.DZ * -1;
                        LOADS_TBLs[i].C_NORTH = r.COOR_X * -1;
                        LOADS_TBLs[i].C_EAST = r.COOR_Z * -1;
                        LOADS_TBLs[i].C_EL = r.COOR_Y;
                        break;

                    // Case 1 swaps the axes: north comes from -Z and east from +X, so east keeps
                    // its sign here.
                    case 1:
                        if (BlNoFriction)
                        {
                            if (LOADS_TBLs[i].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[i].FN = MyFunctions.BigABS2(r.FZ2, r.FZ2_MIN) * -1;
                                LOADS_TBLs[i].FE = MyFunctions.BigABS2(r.FX2, r.FX2_MIN);
                            }
                            else
                            {
                                LOADS_TBLs[i].FN = r.FZ2 * -1;
                                LOADS_TBLs[i].FE = r.FX2;
                            }
                            LOADS_TBLs[i].FN_ORG = r.FZ2 * -1;
                            LOADS_TBLs[i].FE_ORG = r.FX2;
                            LOADS_TBLs[i].FN_FO = MyFunctions.BigABS2(r.FZ2_FO, r.FZ2_MIN_FO) * -1;
                            LOADS_TBLs[i].FE_FO = MyFunctions.BigABS2(r.FX2_FO, r.FX2_MIN_FO);
                        }
                        else
                        {
                            if (LOADS_TBLs[i].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[i].FN = MyFunctions.BigABS2(r.FZ, r.FZ_MIN) * -1;
                                LOADS_TBLs[i].FE = MyFunctions.BigABS2(r.FX, r.FX_MIN);
                            }
                            else
                            {
                                LOADS_TBLs[i].FN = r.FZ * -1;
                                LOADS_TBLs[i].FE = r.FX;
                            }
                            LOADS_TBLs[i].FN_ORG = r.FZ * -1;
                            LOADS_TBLs[i].FE_ORG = r.FX;
                            LOADS_TBLs[i].FN_FO = MyFunctions.BigABS2(r.FZ_FO, r.FZ_MIN_FO) * -1;
                            LOADS_TBLs[i].FE_FO = MyFunctions.BigABS2(r.FX_FO, r.FX_MIN_FO);
                        }

                        LOADS_TBLs[i].DN = r.DZ * -1;
                        LOADS_TBLs[i].DE = r.DX;
                        LOADS_TBLs[i].C_NORTH = r.COOR_Z * -1;
                        LOADS_TBLs[i].C_EAST = r.COOR_X;
                        LOADS_TBLs[i].C_EL = r.COOR_Y;
                        break;
                }
            }

            // Load-case table rows with LCASE_MUMULTI equal to 0. The query is deferred, so
            // Count() and the Contains test below each re-read LCASES_TBLs.
            var rs2 = from r in LCASES_TBLs
                      where r.LCASE_MUMULTI == 0
                      select r;

            // When such cases exist, they alone decide the non-friction rows: every LOADS_TBLs row
            // whose LCASE_NUM is among them gets ISFRICTIONCASE = false, and the name-pairing
            // fallback below is skipped.
            if (rs2.Count() > 0)
            {
                foreach (var r1 in from r in LOADS_TBLs
                                   where rs2.Select(x => x.LCASE_NUM).Contains(r.LCASE_NUM)
                                   select r)
                {
                    // Rows not listed keep the ISFRICTIONCASE value set when their LOADS_TBL was
                    // created.
                    r1.ISFRICTIONCASE = false;
                }
            }
            else
            {

                // Fallback pairing by case name. Distinct (LCASE_NUM, CASE) pairs whose name, with
                // "(*)" removed, still contains "(" are reduced to CASE2, the element at index 1
                // of Split2("("), and then joined to themselves on CASE2. For each pair with equal
                // CASE2 where r1's number is below r2's, r2's number is selected. Example: if
                // cases 3 and 8 give the same CASE2, the pair (3, 8) passes and case 8 is
                // selected; case 3 is selected only if some lower-numbered case shares its CASE2.
                var rt2 = (from r in (from r in (from r in (from r in LOADS_TBLs
                                                            select new
                                                            {
                                                                LCASE_NUM = r.LCASE_NUM,
                                                                CASE = r.CASE
                                                            }
                             ).Distinct()
                                                 where r.CASE.Replace("(*)", "").Contains("(")
                                                 select new
                                                 {
                                                     LCASE_NUM = r.LCASE_NUM,
                                                     CASE2 = r.CASE.Replace("(*)", "").Split2("(")[1],
                                                 }
                                                ).Distinct()
                                           select r).Join
                                            (
                                               (from r in (from r in (from r in LOADS_TBLs
                                                                      select new
                                                                      {
                                                                          LCASE_NUM = r.LCASE_NUM,
                                                                          CASE = r.CASE
                                                                      }).Distinct()
                                                           where r.CASE.Replace("(*)", "").Contains("(")
                                                           select new
                                                           {
                                                               LCASE_NUM = r.LCASE_NUM,
                                                               CASE2 = r.CASE.Replace("(*)", "").Split2("(")[1],
                                                           }).Distinct()
                                                select r), r1 => r1.CASE2, r2 => r2.CASE2,

                                                             (r1, r2) => new { r1 = r1, r2 = r2 }
                                            )
                        where r.r1.LCASE_NUM < r.r2.LCASE_NUM
                        select r.r2.LCASE_NUM

                    );

                // rt2 is deferred. Copying it into a list evaluates the self-join once instead of
                // once per row in the Contains test. A case number may appear several times in the
                // list, which does not change the result.
                if (rt2.Count() > 0)
                {
                    var rt3a = new List<int>();
                    rt3a.AddRange(rt2);

                    foreach (var r in LOADS_TBLs.Where(r => rt3a.Contains(r.LCASE_NUM)))
                    {
                        // Every row of a selected case is marked non-friction, at every node,
                        // including rows that carry the "(*)" mark.
                        r.ISFRICTIONCASE = false;

                    }
                }

            }

            //one MAX row per node
            int lcaseNumMax = 0;

            // Source for the per-node MAX rows: every restraint row except CASE "N/A", including
            // "(MIN)" rows, so the group maxima and minima cover both halves of each case. Every
            // MAX row gets LCASE_NUM lcaseNumMax, which is 0.
            var rsMax = OUTPUT_RESTRAINTS_TBLs.Where(r => r.CASE != "N/A");
            if (validTs != null)
            {
                // Same thermal test as the IsValid check above, but here rows are dropped rather
                // than flagged, so rejected thermal cases never reach the MAX values. ToList fixes
                // the filtered rows once.
                rsMax = rsMax.Where(r => !r.CASE.Contains("+T")
                    || (r.CASE.Contains("+T") && validTs.Where(x => r.CASE.Contains("+" + x)).Count() > 0)).ToList();
            }

            // One group per (JOBNAME, NODE, TYPE, TYPE2, FUNITS); a node whose rows differ in any
            // of these gets one MAX row per group. The coordinate join is inner, so a group
            // without a coordinate row is dropped. The displacement join is a left join against
            // rows with CNODE 0: the _DISPLTBL fields stay null when no such row exists, and the
            // group is repeated once per matching displacement row.
            var R_MaxAll = from r1 in rsMax
                           group r1 by new { r1.JOBNAME, r1.NODE, r1.TYPE, r1.TYPE2, r1.FUNITS } into gr
                           join r2 in CII_COOR_TBLs on gr.Key.NODE equals r2.COOR_NODE
                           join rd in DISPLACEMENTS_TBLs.Where(r => r.CNODE == 0) on gr.Key.NODE equals rd.NODE into r3D
                           from r3 in r3D.DefaultIfEmpty()
                           select new
                           {
                               // Aggregates are plain Max and Min over the group. The axial and
                               // lateral values (FA, FL, DA, DL and their variants) take only Max.
                               JOBNAME = gr.Key.JOBNAME,
                               NODE = gr.Key.NODE,
                               TYPE = gr.Key.TYPE,
                               TYPE2 = gr.Key.TYPE2,

                               MAX_FX = gr.Max(x => x.FX),
                               MIN_FX = gr.Min(x => x.FX),
                               MAX_FY = gr.Max(x => x.FY),
                               MIN_FY = gr.Min(x => x.FY),
                               MAX_FZ = gr.Max(x => x.FZ),
                               MIN_FZ = gr.Min(x => x.FZ),
                               MAX_FX2 = gr.Max(x => x.FX2),
                               MIN_FX2 = gr.Min(x => x.FX2),
                               MAX_FY2 = gr.Max(x => x.FY2),
                               MIN_FY2 = gr.Min(x => x.FY2),
                               MAX_FZ2 = gr.Max(x => x.FZ2),
                               MIN_FZ2 = gr.Min(x => x.FZ2),
                               MAX_FA = gr.Max(x => x.FA),
                               MAX_FL = gr.Max(x => x.FL),
                               MAX_FA2 = gr.Max(x => x.FA2),
                               MAX_FL2 = gr.Max(x => x.FL2),

                               MAX_FX_FO = gr.Max(x => x.FX_FO),
                               MIN_FX_FO = gr.Min(x => x.FX_FO),
                               MAX_FZ_FO = gr.Max(x => x.FZ_FO),
                               MIN_FZ_FO = gr.Min(x => x.FZ_FO),
                               MAX_FX2_FO = gr.Max(x => x.FX2_FO),
                               MIN_FX2_FO = gr.Min(x => x.FX2_FO),
                               MAX_FZ2_FO = gr.Max(x => x.FZ2_FO),
                               MIN_FZ2_FO = gr.Min(x => x.FZ2_FO),
                               MAX_FA_FO = gr.Max(x => x.FA_FO),
                               MAX_FL_FO = gr.Max(x => x.FL_FO),
                               MAX_FA2_FO = gr.Max(x => x.FA2_FO),
                               MAX_FL2_FO = gr.Max(x => x.FL2_FO),

                               MAX_DX = gr.Max(x => x.DX),
                               MIN_DX = gr.Min(x => x.DX),
                               MAX_DY = gr.Max(x => x.DY),
                               MIN_DY = gr.Min(x => x.DY),
                               MAX_DZ = gr.Max(x => x.DZ),
                               MIN_DZ = gr.Min(x => x.DZ),
                               MAX_DA = gr.Max(x => x.DA),
                               MAX_DL = gr.Max(x => x.DL),

                               COOR_X = r2.COOR_X,
                               COOR_Y = r2.COOR_Y,
                               COOR_Z = r2.COOR_Z,
                               COOR_TBL = r2,

                               MAX_DX_DISPLTBL = r3 == null ? (double?)null : r3.DX,
                               MAX_DY_DISPLTBL = r3 == null ? (double?)null : r3.DY,
                               MAX_DZ_DISPLTBL = r3 == null ? (double?)null : r3.DZ,
                               MAX_DA_DISPLTBL = r3 == null ? (double?)null : r3.DA,
                               MAX_DL_DISPLTBL = r3 == null ? (double?)null : r3.DL,
                           };

            // Appends the MAX rows after all case rows, continuing the same index i.
            foreach (var kk in R_MaxAll)
            {
                i += 1; LOADS_TBLs.Add(new LOADS_TBL());
                LOADS_TBLs[i].CALCNAME = JOBNAME;
                LOADS_TBLs[i].COOR_TBL = kk.COOR_TBL;

                LOADS_TBLs[i].NODE = kk.NODE;
                LOADS_TBLs[i].TYPE_C2 = kk.TYPE.Replace(";", ",");
                LOADS_TBLs[i].TYPE = kk.TYPE2;

                LOADS_TBLs[i].FUNITS = FUNITS2.Replace(".", "");
                LOADS_TBLs[i].MUNITS = MUNITS;
                LOADS_TBLs[i].DISUNITS = DISUNITS;

                // CASE "MAX" is the marker every later pass uses to find the summary rows;
                // changing the text would silently empty all of those passes.
                LOADS_TBLs[i].CASE = "MAX";
                // LCASE_NUM 0 for every MAX row; the SORT numbering below orders by it within each
                // node.
                LOADS_TBLs[i].LCASE_NUM = lcaseNumMax;

                // X, Y and Z values merge the group maximum and minimum through
                // MyFunctions.BigABS, while FA, FL and their _FO variants take only the group
                // maximum.
                if (BlNoFriction)
                {
                    LOADS_TBLs[i].FX = MyFunctions.BigABS(kk.MAX_FX2, kk.MIN_FX2);
                    LOADS_TBLs[i].FY = MyFunctions.BigABS(kk.MAX_FY2, kk.MIN_FY2);
                    LOADS_TBLs[i].FZ = MyFunctions.BigABS(kk.MAX_FZ2, kk.MIN_FZ2);
                    LOADS_TBLs[i].FA = kk.MAX_FA2;
                    LOADS_TBLs[i].FL = kk.MAX_FL2;
                    LOADS_TBLs[i].FX_FO = MyFunctions.BigABS(kk.MAX_FX2_FO, kk.MIN_FX2_FO);
                    LOADS_TBLs[i].FZ_FO = MyFunctions.BigABS(kk.MAX_FZ2_FO, kk.MIN_FZ2_FO);
                    LOADS_TBLs[i].FA_FO = kk.MAX_FA2_FO;
                    LOADS_TBLs[i].FL_FO = kk.MAX_FL2_FO;
                }
                else
                {
                    LOADS_TBLs[i].FX = MyFunctions.BigABS(kk.MAX_FX, kk.MIN_FX);
                    LOADS_TBLs[i].FY = MyFunctions.BigABS(kk.MAX_FY, kk.MIN_FY);
                    LOADS_TBLs[i].FZ = MyFunctions.BigABS(kk.MAX_FZ, kk.MIN_FZ);
                    LOADS_TBLs[i].FA = kk.MAX_FA;
                    LOADS_TBLs[i].FL = kk.MAX_FL;
                    LOADS_TBLs[i].FX_FO = MyFunctions.BigABS(kk.MAX_FX_FO, kk.MIN_FX_FO);
                    LOADS_TBLs[i].FZ_FO = MyFunctions.BigABS(kk.MAX_FZ_FO, kk.MIN_FZ_FO);
                    LOADS_TBLs[i].FA_FO = kk.MAX_FA_FO;
                    LOADS_TBLs[i].FL_FO = kk.MAX_FL_FO;
                }

                // Displacements follow the same rule: BigABS of max and min for DX, DY and DZ, and
                // the group maximum for DA and DL.
                LOADS_TBLs[i].DX = MyFunctions.BigABS(kk.MAX_DX, kk.MIN_DX);
                LOADS_TBLs[i].DZ = MyFunctions.BigABS(kk.MAX_DZ, kk.MIN_DZ);
                LOADS_TBLs[i].DY = MyFunctions.BigABS(kk.MAX_DY, kk.MIN_DY);
                LOADS_TBLs[i].DA = kk.MAX_DA;
                LOADS_TBLs[i].DL = kk.MAX_DL;

                // Applies only when the option is on and the node had a displacement-table row.
                // Then the flag is set and each displacement is merged with the table value
                // through BigABS. HasValue on MAX_DX_DISPLTBL stands for all five fields, since
                // they are null together.
                if (isMaxDisplTblforLoadTblConfig && kk.MAX_DX_DISPLTBL.HasValue)
                {
                    LOADS_TBLs[i].ISMAXDISPLTBLFORLOADTBL = true;
                    LOADS_TBLs[i].DX = MyFunctions.BigABS(LOADS_TBLs[i].DX, kk.MAX_DX_DISPLTBL.Value);
                    LOADS_TBLs[i].DY = MyFunctions.BigABS(LOADS_TBLs[i].DY, kk.MAX_DY_DISPLTBL.Value);
                    LOADS_TBLs[i].DZ = MyFunctions.BigABS(LOADS_TBLs[i].DZ, kk.MAX_DZ_DISPLTBL.Value);
                    LOADS_TBLs[i].DA = MyFunctions.BigABS(LOADS_TBLs[i].DA, kk.MAX_DA_DISPLTBL.Value);
                    LOADS_TBLs[i].DL = MyFunctions.BigABS(LOADS_TBLs[i].DL, kk.MAX_DL_DISPLTBL.Value);
                }

                // The rotation here reads this row's already merged FX, FZ, FX_FO, FZ_FO and
                // displacements, so it must follow the assignments above. The axis mapping matches
                // the case rows, and any other DirOpt value leaves these fields unset.
                switch (DirOpt)
                {
                    case 0:
                        LOADS_TBLs[i].FN = LOADS_TBLs[i].FX * -1;
                        LOADS_TBLs[i].FE = LOADS_TBLs[i].FZ * -1;
                        LOADS_TBLs[i].FN_FO = LOADS_TBLs[i].FX_FO * -1;
                        LOADS_TBLs[i].FE_FO = LOADS_TBLs[i].FZ_FO * -1;
                        LOADS_TBLs[i].DN = LOADS_TBLs[i].DX * -1;
                        LOADS_TBLs[i].DE = LOADS_TBLs[i].DZ * -1;
                        LOADS_TBLs[i].C_NORTH = kk.COOR_X * -1;
                        LOADS_TBLs[i].C_EAST = kk.COOR_Z * -1;
                        LOADS_TBLs[i].C_EL = kk.COOR_Y;
                        break;

                    case 1:
                        LOADS_TBLs[i].FN = LOADS_TBLs[i].FZ * -1;
                        LOADS_TBLs[i].FE = LOADS_TBLs[i].FX;
                        LOADS_TBLs[i].FN_FO = LOADS_TBLs[i].FZ_FO * -1;
                        LOADS_TBLs[i].FE_FO = LOADS_TBLs[i].FX_FO;
                        LOADS_TBLs[i].DN = LOADS_TBLs[i].DZ * -1;
                        LOADS_TBLs[i].DE = LOADS_TBLs[i].DX;
                        LOADS_TBLs[i].C_NORTH = kk.COOR_Z * -1;
                        LOADS_TBLs[i].C_EAST = kk.COOR_X;
                        LOADS_TBLs[i].C_EL = kk.COOR_Y;
                        break;
                }
            }

            // First summary pass. For each MAX row it collects valid case rows at the same node by
            // substring tests on CASE and stores BigABS of the category's minimum and maximum. The
            // categories are: SUS for FY_S; HYD for FY_H; all except MAX, OCC and HYD for FY_O;
            // OPE without "+WIN", "+U" or "+F" for the operating X/Y/Z; OCC with no "+", or with a
            // "-", for FY_OO; and WNC together with SUS for FY_E. An empty category leaves its
            // field as it was.
            foreach (var r4 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
            {
                // r.IsValid leaves out thermal cases rejected by validTs. Each Where is deferred,
                // so Count, Min and Max each rescan LOADS_TBLs.
                var r5a = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("SUS") && r.IsValid);
                if (r5a.Count() > 0) r4.FY_S = MyFunctions.BigABS(r5a.Min(r => r.FY), r5a.Max(r => r.FY));

                var r5h = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("HYD") && r.IsValid);
                if (r5h.Count() > 0) r4.FY_H = MyFunctions.BigABS(r5h.Min(r => r.FY), r5h.Max(r => r.FY));

                var r5o = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") && r.IsValid);
                if (r5o.Count() > 0) r4.FY_O = MyFunctions.BigABS(r5o.Min(r => r.FY), r5o.Max(r => r.FY));

                var r5ops = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OPE") && !r.CASE.Contains("+WIN") && !r.CASE.Contains("+U") && !r.CASE.Contains("+F") && r.IsValid);
                if (r5ops.Count() > 0)
                {
                    r4.FY_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FY), r5ops.Max(r => r.FY));
                    r4.FX_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FX), r5ops.Max(r => r.FX));
                    r4.FZ_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FZ), r5ops.Max(r => r.FZ));
                }

                // Example of this filter: "OCC" alone qualifies, "OPE+OCC" does not, and
                // "OPE+OCC-X" qualifies again because of its "-".
                var r5oo = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OCC") && (r.CASE.Contains("+") == false || r.CASE.Contains("-")) && r.IsValid);
                if (r5oo.Count() > 0) r4.FY_OO = MyFunctions.BigABS(r5oo.Min(r => r.FY), r5oo.Max(r => r.FY));

                var r5e1 = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                if (r5e1.Count() > 0) r4.FY_E = MyFunctions.BigABS(r5e1.Min(r => r.FY), r5e1.Max(r => r.FY));
            }

            // Second summary pass; it depends on the ISFRICTIONCASE marks set above. Friction and
            // non-friction rows are summarised separately into FE_F/FN_F and FE_FL/FN_FL, leaving
            // out MAX, SUS, HYD and OCC cases.
            foreach (var r5 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
            {
                var r5f = LOADS_TBLs.Where(r => r.ISFRICTIONCASE && r.NODE == r5.NODE && r.CASE != "MAX"
                    && !r.CASE.Contains("SUS") && !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && r.IsValid);

                if (r5f.Count() > 0)
                {
                    r5.FE_F = MyFunctions.BigABS(r5f.Min(r => r.FE), r5f.Max(r => r.FE));
                    r5.FN_F = MyFunctions.BigABS(r5f.Min(r => r.FN), r5f.Max(r => r.FN));
                }

                var r5fl = LOADS_TBLs.Where(r => r.ISFRICTIONCASE == false && r.NODE == r5.NODE && r.CASE != "MAX"
                    && !r.CASE.Contains("SUS") && !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && r.IsValid);

                if (r5fl.Count() > 0)
                {
                    r5.FE_FL = MyFunctions.BigABS(r5fl.Min(r => r.FE), r5fl.Max(r => r.FE));
                    r5.FN_FL = MyFunctions.BigABS(r5fl.Min(r => r.FN), r5fl.Max(r => r.FN));
                }

                // Thermal effect per node: every valid OPE row is paired with every valid SUS row
                // without WNC at the same node, as a cross product rather than matched by case,
                // and the OPE minus SUS difference is taken on each axis.
                var r5t = (from r1 in LOADS_TBLs
                           from r2 in LOADS_TBLs
                           where r1.NODE == r5.NODE && r2.NODE == r5.NODE
                              && r1.CASE.Contains("OPE") && r1.IsValid
                              && r2.CASE.Contains("SUS") && r2.CASE.Contains("WNC") == false && r2.IsValid
                           select new { X = r1.FX - r2.FX, Y = r1.FY - r2.FY, Z = r1.FZ - r2.FZ });

                if (r5t.Count() > 0)
                {
                    r5.FX_T = MyFunctions.BigABS(r5t.Min(r => r.X), r5t.Max(r => r.X));
                    // FY_T keeps the smallest Y difference, capped at 0. Example: differences {3,
                    // -2} give -2; differences {3, 5} give 3, which is then reset to 0.
                    r5.FY_T = r5t.Min(r => r.Y); if (r5.FY_T > 0) r5.FY_T = 0;
                    r5.FZ_T = MyFunctions.BigABS(r5t.Min(r => r.Z), r5t.Max(r => r.Z));

                }

                // Operating north/east summary, using the same OPE filter as FX_OPE, FY_OPE and
                // FZ_OPE in the first pass.
                var r5ps = LOADS_TBLs.Where(r => r.NODE == r5.NODE && r.CASE.Contains("OPE") && !r.CASE.Contains("+WIN") && !r.CASE.Contains("+U") && !r.CASE.Contains("+F") && r.IsValid);
                if (r5ps.Count() > 0)
                {
                    r5.FE_OPE = MyFunctions.BigABS(r5ps.Min(r => r.FE), r5ps.Max(r => r.FE));
                    r5.FN_OPE = MyFunctions.BigABS(r5ps.Min(r => r.FN), r5ps.Max(r => r.FN));
                }
            }

            //occasional loads from the OCC only cases
            var occ_max = from r1 in LOADS_TBLs
                          where r1.CASE == "MAX"
                          join r2 in (from r in LOADS_TBLs
                                      where r.CASE.Contains("OCC") && !r.CASE.Contains("+") && r.IsValid
                                      group r by r.NODE into gr
                                      select new
                                      {
                                          // Per node, the minimum and maximum of FE, FN, FX and FZ
                                          // over valid rows whose CASE contains OCC and no "+".
                                          // The inner join keeps only MAX rows at nodes that have
                                          // such rows.
                                          NODE = gr.Key,
                                          FE_MIN = gr.Min(x => x.FE),
                                          FE_MAX = gr.Max(x => x.FE),
                                          FN_MIN = gr.Min(x => x.FN),
                                          FN_MAX = gr.Max(x => x.FN),
                                          FX_MIN = gr.Min(x => x.FX),
                                          FX_MAX = gr.Max(x => x.FX),
                                          FZ_MIN = gr.Min(x => x.FZ),
                                          FZ_MAX = gr.Max(x => x.FZ),
                                      }) on r1.NODE equals r2.NODE
                          select new
                          {
                              LOAD_TBL = r1,
                              FE_MIN = r2.FE_MIN,
                              FE_MAX = r2.FE_MAX,
                              FN_MIN = r2.FN_MIN,
                              FN_MAX = r2.FN_MAX,
                              FX_MIN = r2.FX_MIN,
                              FX_MAX = r2.FX_MAX,
                              FZ_MIN = r2.FZ_MIN,
                              FZ_MAX = r2.FZ_MAX,
                          };

            // Count() runs the whole join. If any MAX row matched, those rows get the OCC-only
            // values, and the paired-case derivation below is skipped for every node, even nodes
            // with no OCC-only rows.
            if (occ_max.Count() > 0)
            {
                foreach (var r6 in occ_max.ToList())
                {
                    // Each OO field gets BigABS of the OCC-only minimum and maximum at the node.
                    r6.LOAD_TBL.FE_OO = MyFunctions.BigABS(r6.FE_MIN, r6.FE_MAX);
                    r6.LOAD_TBL.FN_OO = MyFunctions.BigABS(r6.FN_MIN, r6.FN_MAX);
                    r6.LOAD_TBL.FX_OO = MyFunctions.BigABS(r6.FX_MIN, r6.FX_MAX);
                    r6.LOAD_TBL.FZ_OO = MyFunctions.BigABS(r6.FZ_MIN, r6.FZ_MAX);
                }
            }
            else
            {
                //OCC only loads = (OPE + OCC) - OPE
                var occCases = (from r in LOADS_TBLs
                                where r.IsValid
                                select new
                                {
                                    // Candidate OCC cases: distinct (LCASE_NUM, CASE without
                                    // "(*)", ISFRICTIONCASE) from valid rows whose name holds
                                    // "W+", "+T" and one of "+WIN", "+U" or "+F". Distinct uses
                                    // the anonymous type's value equality, so each case appears
                                    // once per friction flag, however many nodes carry it.
                                    LCASE_NUM = r.LCASE_NUM,
                                    CASE = r.CASE.Replace("(*)", ""),
                                    ISFRICTIONCASE = r.ISFRICTIONCASE
                                }).Distinct()
                               .Where(r => r.CASE.Contains("W+") && r.CASE.Contains("+T")
                                   && (r.CASE.Contains("+WIN") || r.CASE.Contains("+U") || r.CASE.Contains("+F")));

                // Pairs of (OCC case number, OPE partner case number), one per candidate whose
                // partner was found.
                var occPairs = new List<(int, int)>();

                foreach (var r6 in occCases)
                {
                    // The OPE description is the piece EXTBETWEEN extracts between ")" and the
                    // first marker found, tested in the order "+WIN", "+U", "+F", then trimmed. A
                    // name holding both "+WIN" and "+U" is therefore cut at "+WIN".
                    string oPELoadCaseDesc = r6.CASE;
                    if (oPELoadCaseDesc.Contains("+WIN"))
                    {
                        oPELoadCaseDesc = oPELoadCaseDesc.EXTBETWEEN(")", "+WIN").Trim();
                    }
                    else if (oPELoadCaseDesc.Contains("+U"))
                    {
                        oPELoadCaseDesc = oPELoadCaseDesc.EXTBETWEEN(")", "+U").Trim();
                    }
                    else
                    {
                        oPELoadCaseDesc = oPELoadCaseDesc.EXTBETWEEN(")", "+F").Trim();
                    }

                    // The partner is the first LOADS_TBLs row with the same friction flag whose
                    // CASE, with "(*)" removed and trimmed, ends with that description. A row from
                    // any node will do, since only its LCASE_NUM is used; if several cases end
                    // with the same text, list order decides.
                    var opeRow = LOADS_TBLs.Where(r => r.ISFRICTIONCASE == r6.ISFRICTIONCASE
                        && r.CASE.Replace("(*)", "").Trim().EndsWith(oPELoadCaseDesc)).FirstOrDefault();

                    if (opeRow != null)
                    {
                        occPairs.Add((r6.LCASE_NUM, opeRow.LCASE_NUM));
                    }
                    else
                    {
                        // Warnings accumulate. The header and a blank line are written only while
                        // msg_warning is still empty, so text the caller passed in, or earlier
                        // entries, gets further entries on new lines without a second header.
                        if (msg_warning == "")
                        {
                            msg_warning = "Following load case(s) are required in [Restraint Summary] to calculate the OCC only loads.";
                            msg_warning = msg_warning + "\r\n\r\n[" + oPELoadCaseDesc + "] for [" + r6.CASE + "]";
                        }
                        else
                        {
                            msg_warning = msg_warning + "\r\n[" + oPELoadCaseDesc + "] for [" + r6.CASE + "]";
                        }
                    }
                }

                if (occPairs.Count() > 0)
                {
                    // Per-node differences between each OCC case and its OPE partner. Both sides
                    // are joined to LOADS_TBLs by case number and kept only where the two rows
                    // share a node, then grouped by node with the minimum and maximum per axis.
                    // Example: at node 10, OCC case 12 with FX = 8 and OPE case 4 with FX = 5 give
                    // FX_OO = 3.
                    var occ_diff = from r0 in occPairs
                                   join r1 in LOADS_TBLs on r0.Item1 equals r1.LCASE_NUM
                                   join r2 in LOADS_TBLs on r0.Item2 equals r2.LCASE_NUM
                                   where r1.NODE == r2.NODE
                                   select new
                                   {
                                       NODE = r1.NODE,
                                       FX_OO = r1.FX - r2.FX,
                                       FZ_OO = r1.FZ - r2.FZ,
                                       FE_OO = r1.FE - r2.FE,
                                       FN_OO = r1.FN - r2.FN
                                   } into t
                                   group t by t.NODE into gr
                                   select new
                                   {
                                       NODE = gr.Key,
                                       FX_OO_Min = gr.Min(x => x.FX_OO),
                                       FX_OO_Max = gr.Max(x => x.FX_OO),
                                       FZ_OO_Min = gr.Min(x => x.FZ_OO),
                                       FZ_OO_Max = gr.Max(x => x.FZ_OO),
                                       FE_OO_Min = gr.Min(x => x.FE_OO),
                                       FE_OO_Max = gr.Max(x => x.FE_OO),
                                       FN_OO_Min = gr.Min(x => x.FN_OO),
                                       FN_OO_Max = gr.Max(x => x.FN_OO),
                                   };

                    // Only MAX rows at nodes with at least one difference receive OO values; other
                    // MAX rows keep what they had.
                    var occ_max2 = from r1 in LOADS_TBLs
                                   where r1.CASE == "MAX"
                                   join r2 in occ_diff on r1.NODE equals r2.NODE
                                   select new
                                   {
                                       LOAD_TBL = r1,
                                       FX_OO_Min = r2.FX_OO_Min,
                                       FX_OO_Max = r2.FX_OO_Max,
                                       FZ_OO_Min = r2.FZ_OO_Min,
                                       FZ_OO_Max = r2.FZ_OO_Max,
                                       FE_OO_Min = r2.FE_OO_Min,
                                       FE_OO_Max = r2.FE_OO_Max,
                                       FN_OO_Min = r2.FN_OO_Min,
                                       FN_OO_Max = r2.FN_OO_Max,
                                   };

                    foreach (var r7 in occ_max2.ToList())
                    {
                        // Each field is BigABS of the node's minimum and maximum difference.
                        r7.LOAD_TBL.FX_OO = MyFunctions.BigABS(r7.FX_OO_Min, r7.FX_OO_Max);
                        r7.LOAD_TBL.FZ_OO = MyFunctions.BigABS(r7.FZ_OO_Min, r7.FZ_OO_Max);
                        r7.LOAD_TBL.FE_OO = MyFunctions.BigABS(r7.FE_OO_Min, r7.FE_OO_Max);
                        r7.LOAD_TBL.FN_OO = MyFunctions.BigABS(r7.FN_OO_Min, r7.FN_OO_Max);
                    }
                }
            }

            // Passes the finished rows, with false as the first argument and the restraint,
            // element, segment and coordinate tables, to the static update on LOADS_TBL. It runs
            // after all MAX values are set and before sorting, attribute filling and scaling.
            LOADS_TBL.UpdateLoadsforSTAAD(false, LOADS_TBLs, CII_REST_TBLs, CII_EL_TBLs, PCF_SEGM_TBLs, CII_COOR_TBLs);

            // SORT numbers every row 1, 2, 3… by NODE, then LCASE_NUM. Example: node 10 with MAX
            // (0) and case 3, then node 20 with MAX (0), gives SORT 1, 2 and 3. Rows removed later
            // keep their numbers, leaving gaps.
            int i_r = 0;

            foreach(var r1 in LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r => r.LCASE_NUM))
            {
                i_r += 1;
                r1.SORT = i_r;
            }

            //loading cases are sorted to set the priority item no

            var coor_solv = from l_tbl in LOADS_TBLs
                            select new
                            {
                                // Distinct (NODE, C_EL) pairs. Anonymous types compare by value,
                                // so each node and elevation is resolved once and then written to
                                // every row that carries both.
                                NODE = l_tbl.NODE,
                                C_EL = l_tbl.C_EL,
                            };

            var dis_coor_solv = coor_solv.Distinct();

            foreach(var r8 in dis_coor_solv)
            {
                // Takes the first element row at the node, left-joined to its bend by EL_BENDAUX.
                // DefaultIfEmpty(new CII_BEND_TBL()) supplies an empty bend object, so the BEND_
                // fields are read from it rather than from a null reference when no bend matches.
                // If several element rows share the node, only the first in join order is used.
                var EL_line = (from r1 in CII_EL_TBLs
                               join rb in CII_BEND_TBLs on r1.EL_BENDAUX equals rb.BEND_ID into bends
                               from r2 in bends.DefaultIfEmpty(new CII_BEND_TBL())
                               where r1.EL_NODE == r8.NODE
                               select new
                               {
                                   EL_OD = r1.EL_OD,
                                   EL_REF_LINENO = r1.EL_REF_LINENO,
                                   EL_REF_AREA = r1.EL_REF_AREA,
                                   EL_REF_PIPESPEC = r1.EL_REF_PIPESPEC,
                                   EL_INSULTHK = r1.EL_INSULTHK,
                                   EL_REF_VX = r1.EL_REF_VX,
                                   EL_REF_VY = r1.EL_REF_VY,
                                   EL_REF_VZ = r1.EL_REF_VZ,
                                   BEND_ID = r2.BEND_ID,
                                   BEND_NODE1 = r2.BEND_NODE1,
                                   BEND_NODE2 = r2.BEND_NODE2,
                                   BEND_NODE3 = r2.BEND_NODE3,
                               }).FirstOrDefault();

            
                // A node with no element row keeps its OD, NPS, line data, bend and vertical
                // flags, DEG_NORTH and C_EL_TOS as they were.
                if (EL_line != null)
                {
                    ElOD = EL_line.EL_OD;
                    // The NPS text comes from the NPSFROMOD extension, using the input diameter
                    // units. When that returns an empty string, the OD is formatted with no
                    // decimals if COOR_UNIT_L equals 0, otherwise with one decimal, followed by a
                    // space and the text of COOR_UNIT_L.
                    strNPS = ElOD.NPSFROMOD(INPUT_UNITS_TBL.DIAMETER);
                    if (strNPS == "") strNPS = string.Format("{0} {1}", COOR_UNIT_L == 0 ? ElOD.ToString("0") : ElOD.ToString("0.0"), COOR_UNIT_L.ToString());

                    // COOR_VH of the node's first coordinate row. With no coordinate row, the zero
                    // vector is kept, so such a node counts as vertical.
                    Vector3D V_3 = new Vector3D(0, 0, 0);
                    var V_3s = CII_COOR_TBLs.Where(c => c.COOR_NODE == r8.NODE).FirstOrDefault();
                    if (V_3s != null) V_3 = V_3s.COOR_VH;

                    // A zero-length vector is the only case treated as vertical; any non-zero
                    // vector, however short, goes through the angle calculation.
                    bool ISLAYV = (V_3.Length == 0);

                    // Bend status comes from membership in BendNodes, not from the bend join
                    // above.
                    bool ISLBND = BendNodes.Contains(r8.NODE);

                    DEG = 0;

                    // Angle from north. The vector is first flipped so its north component is not
                    // negative (X ≤ 0 for DirOpt 0, Z ≤ 0 for DirOpt 1). DEG is then the arcsine,
                    // in degrees, of minus the east component. Example for DirOpt 0: (0.6, 0, 0.8)
                    // becomes (-0.6, 0, -0.8), and asin(-0.8) * 180 / PI is about -53.13.
                    // Math.Asin gives a number only for inputs within [-1, 1]. Vertical nodes and
                    // other DirOpt values keep 0.
                    if (!ISLAYV)
                    {
                        switch (DirOpt)
                        {
                            case 0:
                                if (V_3.X > 0) V_3.Negate();
                                DEG = Math.Asin(V_3.Z) * 180 / Math.PI;
                                break;
                            case 1:
                                if (V_3.Z > 0) V_3.Negate();
                                DEG = Math.Asin(V_3.X * -1) * 180 / Math.PI;
                                break;
                        }
                    }

                    // C_EL_TOS for a non-vertical node is the centre-line elevation minus half the
                    // OD and minus the shoe height getShoeHeight returns for the insulation
                    // thickness; a vertical node keeps the centre-line value. Example: C_EL 5000,
                    // OD 200 and a shoe height of 100 give 5000 - 100 - 100 = 4800.
                    if (!ISLAYV)
                    {
                        double shoeHeight = getShoeHeight(EL_line.EL_INSULTHK, COOR_UNIT_L);
                        C_EL = r8.C_EL - ElOD / 2 - shoeHeight;
                    }
                    else
                    {
                        C_EL = r8.C_EL;
                    }
                
                    // Rows are matched on exact NODE and C_EL. This works because r8 carries C_EL
                    // values copied from these same rows. Every matching row, case or MAX,
                    // receives the same attributes.
                    var rt2 = LOADS_TBLs.Where(r => r.NODE == r8.NODE && r.C_EL == r8.C_EL);

                    foreach (LOADS_TBL rt2t in rt2)
                    {
                        rt2t.OD = ElOD;
                        rt2t.NPS = strNPS;
                        rt2t.LINENO = EL_line.EL_REF_LINENO;
                        rt2t.LINEAREA = EL_line.EL_REF_AREA;
                        rt2t.LINEPIPESPEC = EL_line.EL_REF_PIPESPEC;
                        rt2t.ISBEND = ISLBND;
                        rt2t.ISVERTICAL = ISLAYV;
                        // DEG_NORTH is DEG after the Round(0) and ToInt32 extensions.
                        rt2t.DEG_NORTH = DEG.Round(0).ToInt32();
                        rt2t.C_EL_TOS = C_EL;
                    }
                }
            }

            // The licence check selects one of two scaling rules; both first multiply every force
            // field by LF. In this branch each value goes through GetRoundUpNApplyMin_HW with its
            // CASE and a flag that is set only for the vertical component: Y when EL_PRITERO.IsZUp
            // is false, Z when it is true. Most fields also require IsVertRest, but FY_T/FZ_T and
            // FY_OPE/FZ_OPE depend on the axis alone.
            if (MyLicense.Company == Companies.SELTATOR)
            {

                foreach (var r in LOADS_TBLs)
                {
                    r.FY = GetRoundUpNApplyMin_HW(r.FY * LF, r.CASE, r.IsVertRest && !EL_PRITERO.IsZUp);
                    r.FX = GetRoundUpNApplyMin_HW(r.FX * LF, r.CASE, false);
                    r.FZ = GetRoundUpNApplyMin_HW(r.FZ * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FN = GetRoundUpNApplyMin_HW(r.FN * LF, r.CASE, false);
                    r.FE = GetRoundUpNApplyMin_HW(r.FE * LF, r.CASE, false);
                    r.FA = GetRoundUpNApplyMin_HW(r.FA * LF, r.CASE, false);
                    r.FL = GetRoundUpNApplyMin_HW(r.FL * LF, r.CASE, false);
                    r.FX_ORG = GetRoundUpNApplyMin_HW(r.FX_ORG * LF, r.CASE, false);
                    r.FZ_ORG = GetRoundUpNApplyMin_HW(r.FZ_ORG * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FN_ORG = GetRoundUpNApplyMin_HW(r.FN_ORG * LF, r.CASE, false);
                    r.FE_ORG = GetRoundUpNApplyMin_HW(r.FE_ORG * LF, r.CASE, false);
                    r.FA_FO = GetRoundUpNApplyMin_HW(r.FA_FO * LF, r.CASE, false);
                    r.FL_FO = GetRoundUpNApplyMin_HW(r.FL_FO * LF, r.CASE, false);
                    r.FX_FO = GetRoundUpNApplyMin_HW(r.FX_FO * LF, r.CASE, false);
                    r.FZ_FO = GetRoundUpNApplyMin_HW(r.FZ_FO * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FE_FO = GetRoundUpNApplyMin_HW(r.FE_FO * LF, r.CASE, false);
                    r.FN_FO = GetRoundUpNApplyMin_HW(r.FN_FO * LF, r.CASE, false);
                    
                    
                    // Only the vertical summary fields of the current axis convention are scaled:
                    // the Z set when IsZUp, the Y set otherwise. The other set is left as
                    // computed.
                    if (EL_PRITERO.IsZUp)
                    {
                        r.FZ_S = GetRoundUpNApplyMin_HW(r.FZ_S * LF, r.CASE, r.IsVertRest);
                        r.FZ_O = GetRoundUpNApplyMin_HW(r.FZ_O * LF, r.CASE, r.IsVertRest);
                        r.FZ_H = GetRoundUpNApplyMin_HW(r.FZ_H * LF, r.CASE, r.IsVertRest);
                        r.FZ_E = GetRoundUpNApplyMin_HW(r.FZ_E * LF, r.CASE, r.IsVertRest);
                    }
                    else
                    {
                        r.FY_S = GetRoundUpNApplyMin_HW(r.FY_S * LF, r.CASE, r.IsVertRest);
                        r.FY_O = GetRoundUpNApplyMin_HW(r.FY_O * LF, r.CASE, r.IsVertRest);
                        r.FY_H = GetRoundUpNApplyMin_HW(r.FY_H * LF, r.CASE, r.IsVertRest);
                        r.FY_E = GetRoundUpNApplyMin_HW(r.FY_E * LF, r.CASE, r.IsVertRest);
                    }
                    
                    r.FE_FL = GetRoundUpNApplyMin_HW(r.FE_FL * LF, r.CASE, false);
                    r.FN_FL = GetRoundUpNApplyMin_HW(r.FN_FL * LF, r.CASE, false);
                    r.FN_F = GetRoundUpNApplyMin_HW(r.FN_F * LF, r.CASE, false);
                    r.FE_F = GetRoundUpNApplyMin_HW(r.FE_F * LF, r.CASE, false);
                    r.FN_OO = GetRoundUpNApplyMin_HW(r.FN_OO * LF, r.CASE, false);
                    r.FE_OO = GetRoundUpNApplyMin_HW(r.FE_OO * LF, r.CASE, false);
                    r.FN_OPE = GetRoundUpNApplyMin_HW(r.FN_OPE * LF, r.CASE, false);
                    r.FE_OPE = GetRoundUpNApplyMin_HW(r.FE_OPE * LF, r.CASE, false);
                    r.FX_T = GetRoundUpNApplyMin_HW(r.FX_T * LF, r.CASE, false);
                    r.FY_T = GetRoundUpNApplyMin_HW(r.FY_T * LF, r.CASE, !EL_PRITERO.IsZUp);
                    r.FZ_T = GetRoundUpNApplyMin_HW(r.FZ_T * LF, r.CASE, EL_PRITERO.IsZUp);
                    r.FX_OPE = GetRoundUpNApplyMin_HW(r.FX_OPE * LF, r.CASE, false);
                    r.FY_OPE = GetRoundUpNApplyMin_HW(r.FY_OPE * LF, r.CASE, !EL_PRITERO.IsZUp);
                    r.FZ_OPE = GetRoundUpNApplyMin_HW(r.FZ_OPE * LF, r.CASE, EL_PRITERO.IsZUp);
                    r.FX_OO = GetRoundUpNApplyMin_HW(r.FX_OO * LF, r.CASE, false);
                    r.FY_OO = GetRoundUpNApplyMin_HW(r.FY_OO * LF, r.CASE, r.IsVertRest && !EL_PRITERO.IsZUp);
                    r.FZ_OO = GetRoundUpNApplyMin_HW(r.FZ_OO * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FX_OO_W_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_W_PLUS * LF, r.CASE, false);
                    r.FX_OO_W_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_W_MINUS * LF, r.CASE, false);
                    r.FZ_OO_W_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_W_PLUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FZ_OO_W_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_W_MINUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FX_OO_S_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_S_PLUS * LF, r.CASE, false);
                    r.FX_OO_S_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_S_MINUS * LF, r.CASE, false);
                    r.FZ_OO_S_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_S_PLUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FZ_OO_S_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_S_MINUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FX_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_D_PLUS * LF, r.CASE, false);
                    r.FX_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_D_MINUS * LF, r.CASE, false);
                    r.FY_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FY_OO_D_PLUS * LF, r.CASE, r.IsVertRest && !EL_PRITERO.IsZUp);
                    r.FY_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FY_OO_D_MINUS * LF, r.CASE, r.IsVertRest && !EL_PRITERO.IsZUp);
                    r.FZ_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_D_PLUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);
                    r.FZ_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_D_MINUS * LF, r.CASE, r.IsVertRest && EL_PRITERO.IsZUp);

                }

                // After scaling, the MAX rows are rebuilt from the already scaled and rounded case
                // rows, overwriting what the first passes and the loop above gave them. This must
                // stay after the scaling loop so the MAX values come from scaled inputs.
                foreach (var r4 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
                {

                    // Takes all valid non-MAX rows at the node, of any category. FA and FL use
                    // BigABS of min and max here, unlike the group-maximum rule applied when the
                    // MAX rows were created.
                    var r5 = LOADS_TBLs.Where(r => r.NODE == r4.NODE && !r.CASE.Contains("MAX") && r.IsValid);
                    if (r5.Count() > 0)
                    {
                        r4.FY = MyFunctions.BigABS(r5.Min(r => r.FY), r5.Max(r => r.FY));
                        r4.FX = MyFunctions.BigABS(r5.Min(r => r.FX), r5.Max(r => r.FX));
                        r4.FZ = MyFunctions.BigABS(r5.Min(r => r.FZ), r5.Max(r => r.FZ));

                        r4.FN = MyFunctions.BigABS(r5.Min(r => r.FN), r5.Max(r => r.FN));
                        r4.FE = MyFunctions.BigABS(r5.Min(r => r.FE), r5.Max(r => r.FE));

                        r4.FA = MyFunctions.BigABS(r5.Min(r => r.FA), r5.Max(r => r.FA));
                        r4.FL = MyFunctions.BigABS(r5.Min(r => r.FL), r5.Max(r => r.FL));
                    }

                    // Vertical summaries keep the smallest value, capped at 0. Example: FY values
                    // {-120, 30} give -120; {15, 30} give 0. Unlike the first pass, the sustained
                    // set here leaves out WNC cases.
                    if (EL_PRITERO.IsZUp)
                    {

                        var r5a = LOADS_TBLs.Where(r => r.NODE == r4.NODE && !r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (r5a.Count() > 0) r4.FZ_S = Math.Min(r5a.Min(r => r.FZ), 0);

                        var r5h = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("HYD") && r.IsValid);
                        if (r5h.Count() > 0) r4.FZ_H = Math.Min(r5h.Min(r => r.FZ), 0);

                        var r5o = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") && r.IsValid);
                        if (r5o.Count() > 0) r4.FZ_O = Math.Min(r5o.Min(r => r.FZ), 0);
                    
                        var r5e = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (r5e.Count() > 0) r4.FZ_E = Math.Min(r5e.Min(r => r.FZ), 0);

                    }
                    else
                    {
                        var r5a = LOADS_TBLs.Where(r => r.NODE == r4.NODE && !r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (r5a.Count() > 0) r4.FY_S = Math.Min(r5a.Min(r => r.FY), 0);

                        var r5h = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("HYD") && r.IsValid);
                        if (r5h.Count() > 0) r4.FY_H = Math.Min(r5h.Min(r => r.FY), 0);

                        var r5o = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") && r.IsValid);
                        if (r5o.Count() > 0) r4.FY_O = Math.Min(r5o.Min(r => r.FY), 0);
                    
                        var r5e = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (r5e.Count() > 0) r4.FY_E = Math.Min(r5e.Min(r => r.FY), 0);

                    }


                    var r5ops = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OPE") && !r.CASE.Contains("+WIN") && !r.CASE.Contains("+U") && !r.CASE.Contains("+F") && r.IsValid);
                    if (r5ops.Count() > 0)
                    {
                        r4.FY_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FY), r5ops.Max(r => r.FY));
                        r4.FX_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FX), r5ops.Max(r => r.FX));
                        r4.FZ_OPE = MyFunctions.BigABS(r5ops.Min(r => r.FZ), r5ops.Max(r => r.FZ));
                    }

                    // Occasional summary recomputed from OCC cases with no "+", or with a "-", now
                    // for all three axes.
                    var r5oo = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OCC") && (r.CASE.Contains("+") == false || r.CASE.Contains("-")) && r.IsValid);
                    if (r5oo.Count() > 0)
                    {
                        r4.FX_OO = MyFunctions.BigABS(r5oo.Min(r => r.FX), r5oo.Max(r => r.FX));
                        r4.FY_OO = MyFunctions.BigABS(r5oo.Min(r => r.FY), r5oo.Max(r => r.FY));
                        r4.FZ_OO = MyFunctions.BigABS(r5oo.Min(r => r.FZ), r5oo.Max(r => r.FZ));
                    }

                    // Thermal differences here pair OPE rows with non-WNC SUS rows only when their
                    // ISFRICTIONCASE flags match, unlike the cross product in the first pass.
                    // ToList evaluates the join once for the six Min/Max calls.
                    var r5t = (from r1 in LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OPE") && r.IsValid)
                               join r2 in LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("SUS") && !r.CASE.Contains("WNC") && r.IsValid)
                                   on new { r1.NODE, r1.ISFRICTIONCASE } equals new { r2.NODE, r2.ISFRICTIONCASE }
                               select new { X = r1.FX - r2.FX, Y = r1.FY - r2.FY, Z = r1.FZ - r2.FZ }).ToList();

                    if (r5t.Any())
                    {
                        r4.FX_T = MyFunctions.BigABS(r5t.Min(r => r.X), r5t.Max(r => r.X));
                        r4.FY_T = MyFunctions.BigABS(r5t.Min(r => r.Y), r5t.Max(r => r.Y));
                        r4.FZ_T = MyFunctions.BigABS(r5t.Min(r => r.Z), r5t.Max(r => r.Z));
                    }

                    // EXP case rows widen the thermal values: each axis merges its current value
                    // with BigABS of the EXP minimum and maximum.
                    var r5x = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("EXP") && r.IsValid).ToList();
                    if (r5x.Any())
                    {
                        r4.FX_T = MyFunctions.BigABS(r4.FX_T, MyFunctions.BigABS(r5x.Min(r => r.FX), r5x.Max(r => r.FX)));
                        r4.FY_T = MyFunctions.BigABS(r4.FY_T, MyFunctions.BigABS(r5x.Min(r => r.FY), r5x.Max(r => r.FY)));
                        r4.FZ_T = MyFunctions.BigABS(r4.FZ_T, MyFunctions.BigABS(r5x.Min(r => r.FZ), r5x.Max(r => r.FZ)));
                    }

                    // Finally the thermal values are merged with the FX_OPE3, FY_OPE3 and FZ_OPE3
                    // fields, which this method never assigns: X and Y when IsZUp, X and Z
                    // otherwise.
                    if (EL_PRITERO.IsZUp)
                    {
                        r4.FX_T = MyFunctions.BigABS(r4.FX_T, r4.FX_OPE3);
                        r4.FY_T = MyFunctions.BigABS(r4.FY_T, r4.FY_OPE3);
                    }
                    else
                    {
                        r4.FX_T = MyFunctions.BigABS(r4.FX_T, r4.FX_OPE3);
                        r4.FZ_T = MyFunctions.BigABS(r4.FZ_T, r4.FZ_OPE3);
                    }
                }

            }

            else
            {
                // Other licence values: every force and summary field is scaled by LF and passed
                // to GetRoundUpforNewton with the force units FUNITS2. No vertical flag is used,
                // and the MAX rows are not rebuilt afterwards.
                foreach (LOADS_TBL r5 in LOADS_TBLs)
                {
                    r5.FY = GetRoundUpforNewton(r5.FY * LF, FUNITS2);
                    r5.FX = GetRoundUpforNewton(r5.FX * LF, FUNITS2);
                    r5.FZ = GetRoundUpforNewton(r5.FZ * LF, FUNITS2);
                    r5.FN = GetRoundUpforNewton(r5.FN * LF, FUNITS2);
                    r5.FE = GetRoundUpforNewton(r5.FE * LF, FUNITS2);
                    r5.FA = GetRoundUpforNewton(r5.FA * LF, FUNITS2);
                    r5.FL = GetRoundUpforNewton(r5.FL * LF, FUNITS2);
                    r5.FX_ORG = GetRoundUpforNewton(r5.FX_ORG * LF, FUNITS2);
                    r5.FZ_ORG = GetRoundUpforNewton(r5.FZ_ORG * LF, FUNITS2);
                    r5.FN_ORG = GetRoundUpforNewton(r5.FN_ORG * LF, FUNITS2);
                    r5.FE_ORG = GetRoundUpforNewton(r5.FE_ORG * LF, FUNITS2);
                    r5.FA_FO = GetRoundUpforNewton(r5.FA_FO * LF, FUNITS2);
                    r5.FL_FO = GetRoundUpforNewton(r5.FL_FO * LF, FUNITS2);
                    r5.FX_FO = GetRoundUpforNewton(r5.FX_FO * LF, FUNITS2);
                    r5.FZ_FO = GetRoundUpforNewton(r5.FZ_FO * LF, FUNITS2);
                    r5.FE_FO = GetRoundUpforNewton(r5.FE_FO * LF, FUNITS2);
                    r5.FN_FO = GetRoundUpforNewton(r5.FN_FO * LF, FUNITS2);
                    r5.FY_S = GetRoundUpforNewton(r5.FY_S * LF, FUNITS2);
                    r5.FY_O = GetRoundUpforNewton(r5.FY_O * LF, FUNITS2);
                    r5.FY_OPE = GetRoundUpforNewton(r5.FY_OPE * LF, FUNITS2);
                    r5.FY_H = GetRoundUpforNewton(r5.FY_H * LF, FUNITS2);
                    r5.FE_FL = GetRoundUpforNewton(r5.FE_FL * LF, FUNITS2);
                    r5.FN_FL = GetRoundUpforNewton(r5.FN_FL * LF, FUNITS2);
                    r5.FN_F = GetRoundUpforNewton(r5.FN_F * LF, FUNITS2);
                    r5.FE_F = GetRoundUpforNewton(r5.FE_F * LF, FUNITS2);
                    r5.FY_OO = GetRoundUpforNewton(r5.FY_OO * LF, FUNITS2);
                    r5.FN_OO = GetRoundUpforNewton(r5.FN_OO * LF, FUNITS2);
                    r5.FE_OO = GetRoundUpforNewton(r5.FE_OO * LF, FUNITS2);
                    r5.FN_OPE = GetRoundUpforNewton(r5.FN_OPE * LF, FUNITS2);
                    r5.FE_OPE = GetRoundUpforNewton(r5.FE_OPE * LF, FUNITS2);
                    r5.FY_E = GetRoundUpforNewton(r5.FY_E * LF, FUNITS2);
                    r5.FX_T = GetRoundUpforNewton(r5.FX_T * LF, FUNITS2);
                    r5.FY_T = GetRoundUpforNewton(r5.FY_T * LF, FUNITS2);
                    r5.FZ_T = GetRoundUpforNewton(r5.FZ_T * LF, FUNITS2);
                    r5.FX_OPE = GetRoundUpforNewton(r5.FX_OPE * LF, FUNITS2);
                    r5.FZ_OPE = GetRoundUpforNewton(r5.FZ_OPE * LF, FUNITS2);
                    r5.FX_OO = GetRoundUpforNewton(r5.FX_OO * LF, FUNITS2);
                    r5.FZ_OO = GetRoundUpforNewton(r5.FZ_OO * LF, FUNITS2);

                    r5.FX_OO_W_PLUS = GetRoundUpforNewton(r5.FX_OO_W_PLUS * LF, FUNITS2);
                    r5.FX_OO_W_MINUS = GetRoundUpforNewton(r5.FX_OO_W_MINUS * LF, FUNITS2);
                    r5.FZ_OO_W_PLUS = GetRoundUpforNewton(r5.FZ_OO_W_PLUS * LF, FUNITS2);
                    r5.FZ_OO_W_MINUS = GetRoundUpforNewton(r5.FZ_OO_W_MINUS * LF, FUNITS2);

                    r5.FX_OO_S_PLUS = GetRoundUpforNewton(r5.FX_OO_S_PLUS * LF, FUNITS2);
                    r5.FX_OO_S_MINUS = GetRoundUpforNewton(r5.FX_OO_S_MINUS * LF, FUNITS2);
                    r5.FZ_OO_S_PLUS = GetRoundUpforNewton(r5.FZ_OO_S_PLUS * LF, FUNITS2);
                    r5.FZ_OO_S_MINUS = GetRoundUpforNewton(r5.FZ_OO_S_MINUS * LF, FUNITS2);

                    r5.FX_OO_D_PLUS = GetRoundUpforNewton(r5.FX_OO_D_PLUS * LF, FUNITS2);
                    r5.FX_OO_D_MINUS = GetRoundUpforNewton(r5.FX_OO_D_MINUS * LF, FUNITS2);
                    r5.FY_OO_D_PLUS = GetRoundUpforNewton(r5.FY_OO_D_PLUS * LF, FUNITS2);
                    r5.FY_OO_D_MINUS = GetRoundUpforNewton(r5.FY_OO_D_MINUS * LF, FUNITS2);
                    r5.FZ_OO_D_PLUS = GetRoundUpforNewton(r5.FZ_OO_D_PLUS * LF, FUNITS2);
                    r5.FZ_OO_D_MINUS = GetRoundUpforNewton(r5.FZ_OO_D_MINUS * LF, FUNITS2);

                }
            }

            // For one licence value, every row at a node listed in TieRodNodes is removed. This
            // happens after SORT was assigned, so the remaining numbers can skip values.
            if (MyLicense.Company == Companies.CYDENIX)
            {
                LOADS_TBLs.RemoveAll(r => TieRodNodes.Contains(r.NODE));
            }

            // Links each MAX row to the LOADS_USER_TBLs entries with the same node, in both
            // directions. With several user rows per node, the MAX row ends up pointing to the
            // last one joined. With several MAX rows per node, each user row points back to the
            // last MAX row joined.
            var loads_user = from r1 in LOADS_TBLs
                             where r1.CASE == "MAX"
                             join r2 in LOADS_USER_TBLs on r1.NODE equals r2.NODE
                             select new { lOADS_TBL = r1, lOADS_USER_TBL = r2 };

            foreach (var r in loads_user)
            {
                r.lOADS_TBL.LOADS_USER = r.lOADS_USER_TBL;
                r.lOADS_USER_TBL.LOADS_C2 = r.lOADS_TBL;
            }
        }
    }
}
