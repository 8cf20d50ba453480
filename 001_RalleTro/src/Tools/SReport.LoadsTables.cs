/*
 * Builds the report's restraint load table, LOADS_TBLs, from restraint output: one row per node
 * and load case, then one "MAX" summary row per node group that carries envelope values. Case rows
 * are merged with their "(MIN)" partners and coordinates, and mapped to north and east by DirOpt.
 * Friction cases are marked, then MAX rows are appended and filled with sustained, operating,
 * thermal, friction and occasional envelopes read from the case rows. LOADS_TBL's static update,
 * sorting, per-node pipe and elevation data, and LF scaling with rounding follow. All state lives
 * in SReport fields, and each step reads what earlier steps wrote, so the order matters.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region "METHODS"
        /// <summary>
        /// Rebuilds LOADS_TBLs from scratch on each call. isMaxDisplTblforLoadTblConfig lets the
        /// MAX rows also take displacement-table maxima. validTs, when not null, lists the thermal
        /// tags allowed to count: a case containing "+T" stays valid only if it also contains "+"
        /// followed by one of these tags. Operating cases that are missing but needed for
        /// occasional-only loads are appended to msg_warning, which the caller reads back through
        /// the ref parameter.
        /// </summary>
        public void TableFill_LOADS_TBLs(bool isMaxDisplTblforLoadTblConfig, List<string> validTs,
            ref string msg_warning)
        {
            // idx is the index of the row last appended. Since the list is cleared first, it
            // always equals LOADS_TBLs.Count - 1, and it carries on from the case-row loop into
            // the MAX-row loop.
            var idx = -1;
            // od, degNorth and Oye are reassigned for each node in the elevation loop near the
            // end; they are declared here only so that loop can reuse them.
            var od = 0.0;
            var degNorth = 0.0;
            var Oye = 0.0;
            // Clearing comes before the early return, so a run with no restraint output leaves an
            // empty table rather than rows from an earlier run.
            LOADS_TBLs.Clear();
            if (OUTPUT_RESTRAINTS_TBLs.Count == 0) return;

            //计算Force...
            var rs1 = from r in OUTPUT_RESTRAINTS_TBLs
                    .Where(r => !r.CASE.Contains("(MIN)"))
                      join rs2 in OUTPUT_RESTRAINTS_TBLs
                          .Where(r => r.CASE.Contains("(MIN)")).Select(r => new
                          {
                              r.NODE,
                              r.LCASE_NUM,
                              r.FX,
                              r.FZ,
                              r.FX2,
                              r.FZ2,
                              r.FA,
                              r.FL,
                              r.FA2,
                              r.FL2,
                              r.FX_FO,
                              r.FZ_FO,
                              r.FX2_FO,
                              r.FZ2_FO,
                              r.FA_FO,
                              r.FL_FO,
                              r.FA2_FO,
                              r.FL2_FO
                          })
                          on new { r.NODE, r.LCASE_NUM } equals new { rs2.NODE, rs2.LCASE_NUM } into rs
                      from rs2 in rs.DefaultIfEmpty()
                      select new { r1 = r, rs2 };

            // rs1 left-joins each row whose CASE lacks "(MIN)" to the "(MIN)" row with the same
            // NODE and LCASE_NUM; here each pair is joined to its node coordinates. That join is
            // inner, so a node with no CII_COOR_TBLs row gets no case rows, and a node listed
            // twice there gets its rows twice. Where no "(MIN)" row exists, every *_MIN value
            // becomes 0.
            var rs3 = from a in rs1
                      join r3 in CII_COOR_TBLs on a.r1.NODE equals r3.COOR_NODE
                      select new { a.r1.NODE, a.r1.TYPE, a.r1.TYPE2, a.r1.LCASE_NUM, a.r1.CASE, a.r1.FX, a.r1.FY, a.r1.FZ, a.r1.FX2, a.r1.FY2, a.r1.FZ2, a.r1.FA, a.r1.FL, a.r1.FA2, a.r1.FL2, a.r1.FX_FO, a.r1.FZ_FO, a.r1.FX2_FO, a.r1.FZ2_FO, a.r1.FA_FO, a.r1.FL_FO, a.r1.FA2_FO, a.r1.FL2_FO, FX_MIN = a.rs2 == null ? 0 : a.rs2.FX, FZ_MIN = a.rs2 == null ? 0 : a.rs2.FZ, a.r1.DX, a.r1.DY, a.r1.DZ, a.r1.DA, a.r1.DL, FX2_MIN = a.rs2 == null ? 0 : a.rs2.FX2, FZ2_MIN = a.rs2 == null ? 0 : a.rs2.FZ2, FA_MIN = a.rs2 == null ? 0 : a.rs2.FA, FL_MIN = a.rs2 == null ? 0 : a.rs2.FL, FA2_MIN = a.rs2 == null ? 0 : a.rs2.FA2, FL2_MIN = a.rs2 == null ? 0 : a.rs2.FL2, FX_MIN_FO = a.rs2 == null ? 0 : a.rs2.FX_FO, FZ_MIN_FO = a.rs2 == null ? 0 : a.rs2.FZ_FO, FX2_MIN_FO = a.rs2 == null ? 0 : a.rs2.FX2_FO, FZ2_MIN_FO = a.rs2 == null ? 0 : a.rs2.FZ2_FO, FA_MIN_FO = a.rs2 == null ? 0 : a.rs2.FA_FO, FL_MIN_FO = a.rs2 == null ? 0 : a.rs2.FL_FO, FA2_MIN_FO = a.rs2 == null ? 0 : a.rs2.FA2_FO, FL2_MIN_FO = a.rs2 == null ? 0 : a.rs2.FL2_FO, r3.COOR_X, r3.COOR_Y, r3.COOR_Z, COOR_TBL = r3 };

            // Each joined row becomes one LOADS_TBL; the row is added first and then filled
            // through LOADS_TBLs[idx].
            foreach (var r2 in rs3)
            {
                idx += 1;
                LOADS_TBLs.Add(new LOADS_TBL());
                // The coordinate row itself is kept on the load row, alongside the north, east and
                // elevation values copied out of it further down.
                LOADS_TBLs[idx].COOR_TBL = r2.COOR_TBL;

                LOADS_TBLs[idx].CALCNAME = JOBNAME;
                LOADS_TBLs[idx].NODE = r2.NODE;

                // TYPE_C2 is the restraint type text with semicolons turned into commas, so "X;Y"
                // becomes "X,Y"; TYPE takes the second type column as it stands.
                LOADS_TBLs[idx].TYPE_C2 = r2.TYPE.Replace(";", ","); //(17Apr2024)
                LOADS_TBLs[idx].TYPE = r2.TYPE2;

                // Periods are stripped from the force unit text; GetRoundUpforNewton strips them
                // the same way before it compares the unit with "KN".
                LOADS_TBLs[idx].FUNITS = FUNITS2.Replace(".", ""); //LF=1.00
                LOADS_TBLs[idx].MUNITS = MUNITS;
                LOADS_TBLs[idx].DISUNITS = DISUNITS;

                // MIN_AL_APPLIED becomes true when the "(MIN)" partner's axial force is larger in
                // magnitude than the case's own. The flag then decides whether FX and FZ below are
                // merged with their MIN values, and it adds the "(*)" marker to CASE.
                LOADS_TBLs[idx].MIN_AL_APPLIED = false;
                // BlNoFriction selects the second column set (FA2, FX2, FZ2 and so on) for every
                // step; otherwise the first set is used. Both branches run the same steps on their
                // own set.
                if (this.BlNoFriction)
                {
                    // Example: FA2 = 120 and FA2_MIN = -150 gives 150 > 120, so the MIN values are
                    // applied; equal magnitudes leave the flag false.
                    if ((r2.FA2_MIN).Abs() > (r2.FA2).Abs())
                    {
                        LOADS_TBLs[idx].MIN_AL_APPLIED = true;
                    }

                    // FA and the FO columns are always combined with their MIN values through
                    // BigABS2, whatever the flag says, while FL takes the case value alone.
                    LOADS_TBLs[idx].FA = MyFunctions.BigABS2(r2.FA2, r2.FA2_MIN);
                    LOADS_TBLs[idx].FL = r2.FL2;

                    LOADS_TBLs[idx].FA_FO = MyFunctions.BigABS2(r2.FA2_FO, r2.FA2_MIN_FO);
                    LOADS_TBLs[idx].FL_FO = MyFunctions.BigABS2(r2.FL2_FO, r2.FL2_MIN_FO);
                }
                else
                {

                    // This is the same test as in the no-friction branch, on the first column set;
                    // Math.Abs and the Abs extension are used interchangeably.
                    if (Math.Abs(r2.FA_MIN) > Math.Abs(r2.FA))
                    {
                        LOADS_TBLs[idx].MIN_AL_APPLIED = true;
                    }

                    LOADS_TBLs[idx].FA = MyFunctions.BigABS2(r2.FA, r2.FA_MIN);
                    LOADS_TBLs[idx].FL = r2.FL;

                    LOADS_TBLs[idx].FA_FO = MyFunctions.BigABS2(r2.FA_FO, r2.FA_MIN_FO);
                    LOADS_TBLs[idx].FL_FO = MyFunctions.BigABS2(r2.FL_FO, r2.FL_MIN_FO);
                }

                LOADS_TBLs[idx].LCASE_NUM = r2.LCASE_NUM;
                // A row whose MIN values were applied gets "(*)" appended to its case name. Later
                // name comparisons strip "(*)" before matching. Contains tests still match,
                // because the marker only ever goes on the end.
                LOADS_TBLs[idx].CASE = r2.CASE + (LOADS_TBLs[idx].MIN_AL_APPLIED ? "(*)" : "");
                // Example with validTs = {"T1"}: a case named "W+T2+P1" contains "+T" but not
                // "+T1", so it is marked invalid. "W+T1+P1", and any case without "+T", keep their
                // IsValid state. A null list leaves every row's IsValid as LOADS_TBL sets it.
                if (validTs != null)
                {
                    if (LOADS_TBLs[idx].CASE.Contains("+T") &&
                        validTs.Where(r => LOADS_TBLs[idx].CASE.Contains("+" + r)).Count() == 0)
                    {
                        // Invalid rows stay in the table, but every envelope that tests IsValid
                        // leaves them out.
                        LOADS_TBLs[idx].IsValid = false;
                    }
                }

                // FY is never merged with its MIN value, and FX and FZ are merged only when the
                // axial MIN was applied. FX_ORG and FZ_ORG always keep the case's own values, and
                // the FO columns are always merged with their MIN counterparts.
                if (BlNoFriction)
                {
                    LOADS_TBLs[idx].FY = r2.FY2;
                    if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                    {
                        LOADS_TBLs[idx].FX = MyFunctions.BigABS2(r2.FX2, r2.FX2_MIN);
                        LOADS_TBLs[idx].FZ = MyFunctions.BigABS2(r2.FZ2, r2.FZ2_MIN);
                    }
                    else
                    {
                        LOADS_TBLs[idx].FX = r2.FX2;
                        LOADS_TBLs[idx].FZ = r2.FZ2;
                    }

                    LOADS_TBLs[idx].FX_ORG = r2.FX2;
                    LOADS_TBLs[idx].FZ_ORG = r2.FZ2;

                    LOADS_TBLs[idx].FX_FO = MyFunctions.BigABS2(r2.FX2_FO, r2.FX2_MIN_FO);
                    LOADS_TBLs[idx].FZ_FO = MyFunctions.BigABS2(r2.FZ2_FO, r2.FZ2_MIN_FO);

                }
                else
                {
                    LOADS_TBLs[idx].FY = r2.FY;
                    if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                    {
                        LOADS_TBLs[idx].FX = MyFunctions.BigABS2(r2.FX, r2.FX_MIN);
                        LOADS_TBLs[idx].FZ = MyFunctions.BigABS2(r2.FZ, r2.FZ_MIN);
                    }
                    else
                    {
                        LOADS_TBLs[idx].FX = r2.FX;
                        LOADS_TBLs[idx].FZ = r2.FZ;
                    }

                    LOADS_TBLs[idx].FX_ORG = r2.FX;
                    LOADS_TBLs[idx].FZ_ORG = r2.FZ;

                    LOADS_TBLs[idx].FX_FO = MyFunctions.BigABS2(r2.FX_FO, r2.FX_MIN_FO);
                    LOADS_TBLs[idx].FZ_FO = MyFunctions.BigABS2(r2.FZ_FO, r2.FZ_MIN_FO);

                }


                // Displacements come straight from the case row, with no MIN merging.
                LOADS_TBLs[idx].DX = r2.DX;
                LOADS_TBLs[idx].DZ = r2.DZ;
                LOADS_TBLs[idx].DY = r2.DY;
                LOADS_TBLs[idx].DA = r2.DA;
                LOADS_TBLs[idx].DL = r2.DL;

                //x=North, y=Up, z=West ==> FN=-FX, FE=-FZ
                switch (DirOpt)
                {
                    // Under DirOpt 0, coordinates follow the force mapping as well: C_NORTH =
                    // -COOR_X, C_EAST = -COOR_Z and C_EL = COOR_Y. Example: FX = 100 and FZ = -40
                    // give FN = -100 and FE = 40. A DirOpt other than 0 or 1 leaves FN, FE, DN, DE
                    // and the coordinates at their LOADS_TBL defaults.
                    case 0:
                        if (BlNoFriction)
                        {
                            if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                            {
                                // The negation comes after BigABS2, so the sign flip applies to
                                // whichever value BigABS2 returns.
                                LOADS_TBLs[idx].FN = MyFunctions.BigABS2(r2.FX2, r2.FX2_MIN) * -1;
                                LOADS_TBLs[idx].FE = MyFunctions.BigABS2(r2.FZ2, r2.FZ2_MIN) * -1;
                            }
                            else
                            {
                                LOADS_TBLs[idx].FN = r2.FX2 * -1;
                                LOADS_TBLs[idx].FE = r2.FZ2 * -1;
                            }

                            // The _ORG north and east values use the unmerged case forces,
                            // matching FX_ORG and FZ_ORG above.
                            LOADS_TBLs[idx].FN_ORG = r2.FX2 * -1;
                            LOADS_TBLs[idx].FE_ORG = r2.FZ2 * -1;

                            LOADS_TBLs[idx].FN_FO = MyFunctions.BigABS2(r2.FX2_FO, r2.FX2_MIN_FO) * -1;
                            LOADS_TBLs[idx].FE_FO = MyFunctions.BigABS2(r2.FZ2_FO, r2.FZ2_MIN_FO) * -1;
                        }
                        else
                        {
                            if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[idx].FN = MyFunctions.BigABS2(r2.FX, r2.FX_MIN) * -1;
                                LOADS_TBLs[idx].FE = MyFunctions.BigABS2(r2.FZ, r2.FZ_MIN) * -1;
                            }
                            else
                            {
                                LOADS_TBLs[idx].FN = r2.FX * -1;
                                LOADS_TBLs[idx].FE = r2.FZ * -1;
                            }

                            LOADS_TBLs[idx].FN_ORG = r2.FX * -1;
                            LOADS_TBLs[idx].FE_ORG = r2.FZ * -1;

                            LOADS_TBLs[idx].FN_FO = MyFunctions.BigABS2(r2.FX_FO, r2.FX_MIN_FO) * -1;
                            LOADS_TBLs[idx].FE_FO = MyFunctions.BigABS2(r2.FZ_FO, r2.FZ_MIN_FO) * -1;
                        }

                        // Displacements and coordinates use the same axis mapping as the forces,
                        // so north and east agree across loads, movements and position.
                        LOADS_TBLs[idx].DN = r2.DX * -1;
                        LOADS_TBLs[idx].DE = r2.DZ * -1;

                        LOADS_TBLs[idx].C_NORTH = r2.COOR_X * -1;
                        LOADS_TBLs[idx].C_EAST = r2.COOR_Z * -1;
                        LOADS_TBLs[idx].C_EL = r2.COOR_Y;

                        break;

                    // DirOpt 1 maps north to -Z and east to +X. Example: FX = 100 and FZ = -40
                    // give FN = 40 and FE = 100, and a node at COOR_X = 12, COOR_Z = 5 gets
                    // C_NORTH = -5 and C_EAST = 12.
                    case 1:
                        if (BlNoFriction)
                        {
                            if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[idx].FN = MyFunctions.BigABS2(r2.FZ2, r2.FZ2_MIN) * -1;
                                LOADS_TBLs[idx].FE = MyFunctions.BigABS2(r2.FX2, r2.FX2_MIN);
                            }
                            else
                            {
                                LOADS_TBLs[idx].FN = r2.FZ2 * -1;
                                LOADS_TBLs[idx].FE = r2.FX2;
                            }

                            LOADS_TBLs[idx].FN_ORG = r2.FZ2 * -1;
                            LOADS_TBLs[idx].FE_ORG = r2.FX2;

                            LOADS_TBLs[idx].FN_FO = MyFunctions.BigABS2(r2.FZ2_FO, r2.FZ2_MIN_FO) * -1;
                            LOADS_TBLs[idx].FE_FO = MyFunctions.BigABS2(r2.FX2_FO, r2.FX2_MIN_FO);
                        }
                        else
                        {
                            if (LOADS_TBLs[idx].MIN_AL_APPLIED)
                            {
                                LOADS_TBLs[idx].FN = MyFunctions.BigABS2(r2.FZ, r2.FZ_MIN) * -1;
                                LOADS_TBLs[idx].FE = MyFunctions.BigABS2(r2.FX, r2.FX_MIN);
                            }
                            else
                            {
                                LOADS_TBLs[idx].FN = r2.FZ * -1;
                                LOADS_TBLs[idx].FE = r2.FX;
                            }

                            LOADS_TBLs[idx].FN_ORG = r2.FZ * -1;
                            LOADS_TBLs[idx].FE_ORG = r2.FX;

                            LOADS_TBLs[idx].FN_FO = MyFunctions.BigABS2(r2.FZ_FO, r2.FZ_MIN_FO) * -1;
                            LOADS_TBLs[idx].FE_FO = MyFunctions.BigABS2(r2.FX_FO, r2.FX_MIN_FO);
                        }

                        // Displacements use the same mapping: DN = -DZ and DE = DX.
                        LOADS_TBLs[idx].DN = r2.DZ * -1;
                        LOADS_TBLs[idx].DE = r2.DX;

                        LOADS_TBLs[idx].C_NORTH = r2.COOR_Z * -1;
                        LOADS_TBLs[idx].C_EAST = r2.COOR_X;
                        LOADS_TBLs[idx].C_EL = r2.COOR_Y;
                        break;
                }
            }


            //Get only friction cases
            var rs2_0 = from r in LCASES_TBLs.Where(r => r.LCASE_MUMULTI == 0) select r;//We expect the multipliers for friction cases to be zero.
            // When the case table has any case whose LCASE_MUMULTI is 0, every row of those cases
            // gets ISFRICTIONCASE false, and the name-based fallback below is skipped entirely.
            if (rs2_0.Count() > 0)
            {
                // rs2_0 is a deferred query, so the case numbers are read again from LCASES_TBLs
                // while each row is tested.
                foreach (var r2_4 in LOADS_TBLs.Where(r => rs2_0.Select(x => x.LCASE_NUM).Contains(r.LCASE_NUM)))
                {
                    r2_4.ISFRICTIONCASE = false;
                }
            }
            else
            {
                //See if Friction cases are in cases
                var r1_5 = from x in LOADS_TBLs.Select(r => new { r.LCASE_NUM, r.CASE }).Distinct()
                           .Where(r => r.CASE.Replace("(*)", "").Contains("(")).Select(r => new { r.LCASE_NUM, CASE2 = r.CASE.Replace("(*)", "").Split2("(")[1] }).Distinct()
                           join y in LOADS_TBLs.Select(r => new { r.LCASE_NUM, r.CASE }).Distinct()
                           .Where(r => r.CASE.Replace("(*)", "").Contains("(")).Select(r => new { r.LCASE_NUM, CASE2 = r.CASE.Replace("(*)", "").Split2("(")[1] }).Distinct()
                           on x.CASE2 equals y.CASE2
                           where x.LCASE_NUM < y.LCASE_NUM
                           select new { r1 = x, r2 = y };

                // In the name-based fallback, rows whose CASE (without "(*)") contains "(" are
                // keyed by the part Split2 returns after "(". Each pair of distinct case numbers
                // that share a key yields the higher number. Example: cases 3, 5 and 7 sharing a
                // key give the pairs (3,5), (3,7) and (5,7), so cases 5 and 7 get ISFRICTIONCASE
                // false and only case 3 keeps its value.
                var r2_5 = from a in r1_5
                           select a.r2.LCASE_NUM;

                // When no two cases share a key, no row is changed here.
                if (r2_5.Count() > 0)
                {
                    // The case numbers are copied into a list so the join runs once, rather than
                    // once for every row tested below.
                    var r3_5 = new List<int>();
                    r3_5.AddRange(r2_5.ToList());

                    foreach (var r in LOADS_TBLs.Where(r => r3_5.Contains(r.LCASE_NUM)))
                    {
                        r.ISFRICTIONCASE = false;
                    }
                }
            }


            // This block runs for one licensed company only. Each non-friction row whose CASEKEY
            // has "+T" and "+P", but no "+U", "+WIN" or "+F", copies its FX, FZ, FN and FE into
            // FX_T, FZ_T, FN_FL and FE_FL. It then passes the same values on to related rows at
            // its node.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                //Only true friction cases and temperature dip cases without water
                foreach (var r2_1A in LOADS_TBLs.Where(r =>
                             !r.ISFRICTIONCASE && r.CASEKEY.Contains("+T") &&
                             r.CASEKEY.Contains("+P") && !r.CASEKEY.Contains("+U") &&
                             !r.CASEKEY.Contains("+WIN") && !r.CASEKEY.Contains("+F")))
                {
                    //set current value to Functional
                    r2_1A.FX_T = r2_1A.FX;
                    r2_1A.FZ_T = r2_1A.FZ;
                    r2_1A.FN_FL = r2_1A.FN;
                    r2_1A.FE_FL = r2_1A.FE;

                    //Find all other temperature cases and set it to new value
                    var lbTemps = LOADS_TBLs.Where(r => r.NODE == r2_1A.NODE && r.LCASE_NUM != r2_1A.LCASE_NUM &&
                                                        (r.CASEKEY == r2_1A.CASEKEY ||
                                                         LOADS_TBL.GetOpeKey(r.CASEKEY) == r2_1A.CASEKEY));
                    // Related rows share the node and have a different case number, and their
                    // CASEKEY equals this row's CASEKEY or maps to it through LOADS_TBL.GetOpeKey.
                    // If several qualifying rows relate to the same row, the one that comes latest
                    // in LOADS_TBLs writes last and wins.
                    foreach (var r2_1AA in lbTemps)
                    {
                        r2_1AA.FX_T = r2_1A.FX;
                        r2_1AA.FZ_T = r2_1A.FZ;

                        r2_1AA.FN_FL = r2_1A.FN;
                        r2_1AA.FE_FL = r2_1A.FE;
                    }
                }
            }

            // Every MAX row gets case number 0, so the sort near the end places it by 0 against
            // the real case numbers.
            int maxlcase = 0;
            // Unlike the case loop above, this source keeps the "(MIN)" rows and drops only "N/A"
            // cases, so the MAX envelopes cover MIN values too.
            var rs4 = OUTPUT_RESTRAINTS_TBLs.Where(r => r.CASE != "N/A");
            if (validTs != null)
            {
                // This applies the same validTs rule as for case rows, here to the raw output.
                // ToList fixes the result, so the grouping below works on a list.
                rs4 = rs4.Where(r => !r.CASE.Contains("+T") ||
                                     (r.CASE.Contains("+T") && validTs
                                         .Where(x => r.CASE.Contains("+" + x)).Count() > 0)).ToList();
            }

            // There is one MAX row per distinct JOBNAME, NODE, TYPE, TYPE2 and FUNITS, so a node
            // whose rows differ in type or unit gets more than one MAX row. Coordinates are
            // inner-joined as before. The displacement table is left-joined on its CNODE 0 rows,
            // and its maxima are null when the node has no such row; a node with two such rows
            // yields two MAX rows.
            var rs3_1 = from r1 in
                            rs4
                                .GroupBy(r1 =>
                                    new
                                    {
                                        r1.JOBNAME
                                ,
                                        r1.NODE
                                ,
                                        r1.TYPE
                                ,
                                        r1.TYPE2
                                ,
                                        r1.FUNITS
                                    })
                        join r2 in
                            CII_COOR_TBLs on r1.Key.NODE equals r2.COOR_NODE
                        join r3D in
                            DISPLACEMENTS_TBLs.Where(r => r.CNODE == 0) on r1.Key.NODE equals r3D.NODE into r3E
                        from r3 in r3E.DefaultIfEmpty()
                        select new
                        {
                            r1.Key.JOBNAME,
                            r1.Key.NODE,
                            r1.Key.TYPE,
                            r1.Key.TYPE2,
                            MAX_FX = r1.Max(x => x.FX),
                            MIN_FX = r1.Min(x => x.FX),
                            MAX_FY = r1.Max(x => x.FY),
                            MIN_FY = r1.Min(x => x.FY),
                            MAX_FZ = r1.Max(x => x.FZ),
                            MIN_FZ = r1.Min(x => x.FZ),
                            MAX_FA = r1.Max(x => x.FA),
                            MAX_FL = r1.Max(x => x.FL),
                            MAX_FX2 = r1.Max(x => x.FX2),
                            MIN_FX2 = r1.Min(x => x.FX2),
                            MAX_FY2 = r1.Max(x => x.FY2),
                            MIN_FY2 = r1.Min(x => x.FY2),
                            MAX_FZ2 = r1.Max(x => x.FZ2),
                            MIN_FZ2 = r1.Min(x => x.FZ2),
                            MAX_FA2 = r1.Max(x => x.FA2),
                            MAX_FL2 = r1.Max(x => x.FL2),
                            MAX_FX_FO = r1.Max(x => x.FX_FO),
                            MIN_FX_FO = r1.Min(x => x.FX_FO),
                            MAX_FZ_FO = r1.Max(x => x.FZ_FO),
                            MIN_FZ_FO = r1.Min(x => x.FZ_FO),
                            MAX_FA_FO = r1.Max(x => x.FA_FO),
                            MAX_FL_FO = r1.Max(x => x.FL_FO),
                            MAX_FX2_FO = r1.Max(x => x.FX2_FO),
                            MIN_FX2_FO = r1.Min(x => x.FX2_FO),
                            MAX_FZ2_FO = r1.Max(x => x.FZ2_FO),
                            MIN_FZ2_FO = r1.Min(x => x.FZ2_FO),
                            MAX_FA2_FO = r1.Max(x => x.FA2_FO),
                            MAX_FL2_FO = r1.Max(x => x.FL2_FO),
                            MAX_DX = r1.Max(x => x.DX),
                            MIN_DX = r1.Min(x => x.DX),
                            MAX_DY = r1.Max(x => x.DY),
                            MIN_DY = r1.Min(x => x.DY),
                            MAX_DZ = r1.Max(x => x.DZ),
                            MIN_DZ = r1.Min(x => x.DZ),
                            MAX_DA = r1.Max(x => x.DA),
                            MAX_DL = r1.Max(x => x.DL),
                            r2.COOR_X,
                            r2.COOR_Y,
                            r2.COOR_Z,
                            COOR_TBL = r2,
                            MAX_DX_DISPLTBL = r3 == null ? (double?)null : r3.DX_MAX,
                            MAX_DY_DISPLTBL = r3 == null ? (double?)null : r3.DY_MAX,
                            MAX_DZ_DISPLTBL = r3 == null ? (double?)null : r3.DZ_MAX,
                            MAX_DA_DISPLTBL = r3 == null ? (double?)null : r3.DA_MAX,
                            MAX_DL_DISPLTBL = r3 == null ? (double?)null : r3.DL_MAX
                        };

            // MAX rows are appended after all the case rows, continuing idx. LOADS_TBLs then holds
            // both kinds of row, and later steps tell them apart by CASE == "MAX".
            foreach (var r5 in rs3_1)
            {
                idx += 1;
                LOADS_TBLs.Add(new LOADS_TBL());
                LOADS_TBLs[idx].CALCNAME = this.JOBNAME;
                LOADS_TBLs[idx].COOR_TBL = r5.COOR_TBL;

                LOADS_TBLs[idx].NODE = r5.NODE;
                LOADS_TBLs[idx].TYPE_C2 = r5.TYPE.Replace(";", ",");
                LOADS_TBLs[idx].TYPE = r5.TYPE2;

                LOADS_TBLs[idx].FUNITS = FUNITS2.Replace(".", ""); //LF=1.00
                LOADS_TBLs[idx].MUNITS = MUNITS;
                LOADS_TBLs[idx].DISUNITS = DISUNITS;

                // Every later pass searches for the literal "MAX", so changing it here means
                // changing each of those filters.
                LOADS_TBLs[idx].CASE = "MAX";
                LOADS_TBLs[idx].LCASE_NUM = maxlcase;

                // Signed components combine the group maximum and minimum through BigABS, while
                // FA, FL and their FO columns take only the group maximum.
                if (BlNoFriction)
                {
                    LOADS_TBLs[idx].FX = MyFunctions.BigABS(r5.MAX_FX2, r5.MIN_FX2);
                    LOADS_TBLs[idx].FY = MyFunctions.BigABS(r5.MAX_FY2, r5.MIN_FY2);
                    LOADS_TBLs[idx].FZ = MyFunctions.BigABS(r5.MAX_FZ2, r5.MIN_FZ2);
                    LOADS_TBLs[idx].FA = r5.MAX_FA2;
                    LOADS_TBLs[idx].FL = r5.MAX_FL2;

                    LOADS_TBLs[idx].FX_FO = MyFunctions.BigABS(r5.MAX_FX2_FO, r5.MIN_FX2_FO);
                    LOADS_TBLs[idx].FZ_FO = MyFunctions.BigABS(r5.MAX_FZ2_FO, r5.MIN_FZ2_FO);
                    LOADS_TBLs[idx].FA_FO = r5.MAX_FA2_FO;
                    LOADS_TBLs[idx].FL_FO = r5.MAX_FL2_FO;
                }
                else
                {
                    LOADS_TBLs[idx].FX = MyFunctions.BigABS(r5.MAX_FX, r5.MIN_FX);
                    LOADS_TBLs[idx].FY = MyFunctions.BigABS(r5.MAX_FY, r5.MIN_FY);
                    LOADS_TBLs[idx].FZ = MyFunctions.BigABS(r5.MAX_FZ, r5.MIN_FZ);
                    LOADS_TBLs[idx].FA = r5.MAX_FA;
                    LOADS_TBLs[idx].FL = r5.MAX_FL;

                    LOADS_TBLs[idx].FX_FO = MyFunctions.BigABS(r5.MAX_FX_FO, r5.MIN_FX_FO);
                    LOADS_TBLs[idx].FZ_FO = MyFunctions.BigABS(r5.MAX_FZ_FO, r5.MIN_FZ_FO);
                    LOADS_TBLs[idx].FA_FO = r5.MAX_FA_FO;
                    LOADS_TBLs[idx].FL_FO = r5.MAX_FL_FO;
                }


                // Displacements combine the same way: DX, DY and DZ from the maximum and minimum,
                // DA and DL from the maximum alone.
                LOADS_TBLs[idx].DX = MyFunctions.BigABS(r5.MAX_DX, r5.MIN_DX);
                LOADS_TBLs[idx].DZ = MyFunctions.BigABS(r5.MAX_DZ, r5.MIN_DZ);
                LOADS_TBLs[idx].DY = MyFunctions.BigABS(r5.MAX_DY, r5.MIN_DY);
                LOADS_TBLs[idx].DA = r5.MAX_DA;
                LOADS_TBLs[idx].DL = r5.MAX_DL;

                if (isMaxDisplTblforLoadTblConfig)
                {
                    // All five displacement maxima come from the same joined row, so a null check
                    // on DX is enough before the others are cast. ISMAXDISPLTBLFORLOADTBL records
                    // that the table values took part.
                    if (r5.MAX_DX_DISPLTBL != null)
                    {
                        LOADS_TBLs[idx].ISMAXDISPLTBLFORLOADTBL = true;

                        // Each displacement takes the value BigABS gives for its own envelope and
                        // the table maximum.
                        LOADS_TBLs[idx].DX = MyFunctions.BigABS(LOADS_TBLs[idx].DX, (double)r5.MAX_DX_DISPLTBL);
                        LOADS_TBLs[idx].DY = MyFunctions.BigABS(LOADS_TBLs[idx].DY, (double)r5.MAX_DY_DISPLTBL);
                        LOADS_TBLs[idx].DZ = MyFunctions.BigABS(LOADS_TBLs[idx].DZ, (double)r5.MAX_DZ_DISPLTBL);
                        LOADS_TBLs[idx].DA = MyFunctions.BigABS(LOADS_TBLs[idx].DA, (double)r5.MAX_DA_DISPLTBL);
                        LOADS_TBLs[idx].DL = MyFunctions.BigABS(LOADS_TBLs[idx].DL, (double)r5.MAX_DL_DISPLTBL);
                    }
                }

                //x=North, y=Up, z=West ==> FN=-FX, FE=-FZ
                switch (DirOpt)
                {
                    // MAX rows derive FN and FE from their own enveloped FX and FZ, not from the
                    // case rows' FN and FE, using the same sign mapping. For example, FX = -250
                    // gives FN = 250 under DirOpt 0.
                    case 0:
                        LOADS_TBLs[idx].FN = LOADS_TBLs[idx].FX * -1;
                        LOADS_TBLs[idx].FE = LOADS_TBLs[idx].FZ * -1;

                        LOADS_TBLs[idx].FN_FO = LOADS_TBLs[idx].FX_FO * -1;
                        LOADS_TBLs[idx].FE_FO = LOADS_TBLs[idx].FZ_FO * -1;

                        LOADS_TBLs[idx].DN = LOADS_TBLs[idx].DX * -1;
                        LOADS_TBLs[idx].DE = LOADS_TBLs[idx].DZ * -1;

                        LOADS_TBLs[idx].C_NORTH = r5.COOR_X * -1;
                        LOADS_TBLs[idx].C_EAST = r5.COOR_Z * -1;
                        LOADS_TBLs[idx].C_EL = r5.COOR_Y;
                        break;

                    // DirOpt 1 again maps north to -Z and east to +X, here applied to the
                    // enveloped values.
                    case 1:
                        LOADS_TBLs[idx].FN = LOADS_TBLs[idx].FZ * -1;
                        LOADS_TBLs[idx].FE = LOADS_TBLs[idx].FX;

                        LOADS_TBLs[idx].FN_FO = LOADS_TBLs[idx].FZ_FO * -1;
                        LOADS_TBLs[idx].FE_FO = LOADS_TBLs[idx].FX_FO;

                        LOADS_TBLs[idx].DN = LOADS_TBLs[idx].DZ * -1;
                        LOADS_TBLs[idx].DE = LOADS_TBLs[idx].DX;

                        LOADS_TBLs[idx].C_NORTH = r5.COOR_Z * -1;
                        LOADS_TBLs[idx].C_EAST = r5.COOR_X;
                        LOADS_TBLs[idx].C_EL = r5.COOR_Y;

                        break;
                }
            }


            // In the first envelope pass, each MAX row reads the other rows of its node and fills
            // one vertical summary per group of case names. A group with no matching rows leaves
            // its field at the prior value.
            foreach (var r4 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
            {
                // FY_S comes from the valid sustained cases, meaning names that contain "SUS".
                var rs5 = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("SUS") && r.IsValid);
                if (rs5.Count() > 0) r4.FY_S = MyFunctions.BigABS(rs5.Min(r => r.FY), rs5.Max(r => r.FY));

                // FY_H comes from the valid cases whose name contains "HYD".
                var rs7 = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("HYD") && r.IsValid);
                if (rs7.Count() > 0) r4.FY_H = MyFunctions.BigABS(rs7.Min(r => r.FY), rs7.Max(r => r.FY));

                // FY_O covers every valid case row except MAX, OCC and HYD rows, so it includes
                // the sustained rows as well.
                var rs6 = LOADS_TBLs.Where(r =>
                    r.NODE == r4.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") &&
                    r.IsValid);
                if (rs6.Count() > 0) r4.FY_O = MyFunctions.BigABS(rs6.Min(r => r.FY), rs6.Max(r => r.FY));

                // These are operating cases with no occasional load according to
                // LCASES_TBL.HasOccasionalLoad. This filter has no IsValid test, so rows marked
                // invalid by validTs still count toward FY_OPE, FX_OPE and FZ_OPE.
                var rs8 = LOADS_TBLs.Where(r =>
                    r.NODE == r4.NODE && r.CASE.Contains("OPE") && !LCASES_TBL.HasOccasionalLoad(r.CASE));
                if (rs8.Count() > 0)
                {
                    r4.FY_OPE = MyFunctions.BigABS(rs8.Min(r => r.FY), rs8.Max(r => r.FY));
                    r4.FX_OPE = MyFunctions.BigABS(rs8.Min(r => r.FX), rs8.Max(r => r.FX));
                    r4.FZ_OPE = MyFunctions.BigABS(rs8.Min(r => r.FZ), rs8.Max(r => r.FZ));
                }

                //OCC Loading
                var rs9 = LOADS_TBLs.Where(r => r.NODE == r4.NODE && r.CASE.Contains("OCC") &&
                                  (!r.CASE.Contains("+") || r.CASE.Contains("-")) && r.IsValid);
                // Occasional rows count when their name has no "+" at all or contains a "-". A
                // name like "W+T1+P1+WIN1" is left out, while "WIN1" alone, or any name with "-",
                // is taken.
                if (rs9.Count() > 0) r4.FY_OO = MyFunctions.BigABS(rs9.Min(r => r.FY), rs9.Max(r => r.FY));

                // FY_E comes from the valid sustained rows whose name also contains "WNC".
                var rs10 = LOADS_TBLs.Where(r =>
                    r.NODE == r4.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                if (rs10.Count() > 0) r4.FY_E = MyFunctions.BigABS(rs10.Min(r => r.FY), rs10.Max(r => r.FY));
            }

            // The second pass splits the remaining operating-type rows by ISFRICTIONCASE. Friction
            // rows feed FE_F, FN_F, FX_F and FZ_F, and the other rows feed FE_FL and FN_FL. Both
            // sets exclude MAX, SUS, HYD and OCC names and invalid rows.
            foreach (var r5 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
            {
                var rs5 = LOADS_TBLs.Where(r =>
                    r.ISFRICTIONCASE && r.NODE == r5.NODE && r.CASE != "MAX" && !r.CASE.Contains("SUS") &&
                    !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && r.IsValid);
                if (rs5.Count() > 0)
                {
                    r5.FE_F = MyFunctions.BigABS(rs5.Min(r => r.FE), rs5.Max(r => r.FE));
                    r5.FN_F = MyFunctions.BigABS(rs5.Min(r => r.FN), rs5.Max(r => r.FN));
                    r5.FX_F = MyFunctions.BigABS(rs5.Min(r => r.FX), rs5.Max(r => r.FX));
                    r5.FZ_F = MyFunctions.BigABS(rs5.Min(r => r.FZ), rs5.Max(r => r.FZ));
                }

                var rs6 = LOADS_TBLs.Where(r =>
                    !r.ISFRICTIONCASE && r.NODE == r5.NODE && r.CASE != "MAX" && !r.CASE.Contains("SUS") &&
                    !r.CASE.Contains("HYD") && !r.CASE.Contains("OCC") && r.IsValid);
                if (rs6.Count() > 0)
                {
                    r5.FE_FL = MyFunctions.BigABS(rs6.Min(r => r.FE), rs6.Max(r => r.FE));
                    r5.FN_FL = MyFunctions.BigABS(rs6.Min(r => r.FN), rs6.Max(r => r.FN));
                }

                // For the licensed company, the thermal envelope reuses the FX_T, FY_T and FZ_T
                // values already on the node's valid operating rows. FY_T takes the smallest of
                // them and is capped at 0, so only a downward value survives.
                if (MyLicense.Company == Companies.GARNEMEX)
                {
                    var r1 = LOADS_TBLs.Where(r => r.NODE == r5.NODE && r.CASE.Contains("OPE") && r.IsValid);
                    if (r1.Any())
                    {
                        r5.FX_T = MyFunctions.BigABS(r1.Min(r => r.FX_T), r1.Max(r => r.FX_T));
                        r5.FY_T = r1.Min(r => r.FY_T);
                        if (r5.FY_T > 0) r5.FY_T = 0;
                        r5.FZ_T = MyFunctions.BigABS(r1.Min(r => r.FZ_T), r1.Max(r => r.FZ_T));
                    }
                }
                else
                {
                    // Otherwise, thermal loads are differences. Every operating row without
                    // occasional load is paired with every sustained row at the node that lacks
                    // "WNC", and each pair gives OPE minus SUS per axis. Example: OPE rows with FX
                    // 300 and 120 and one SUS row with FX 100 give 200 and 20, and these extremes
                    // go to BigABS.
                    var r1_5 = from r1 in LOADS_TBLs.Where(r => r.NODE == r5.NODE && r.CASE.Contains("OPE") && !LCASES_TBL.HasOccasionalLoad(r.CASE))
                               join r2 in LOADS_TBLs.Where(r => r.NODE == r5.NODE && r.CASE.Contains("SUS") && !r.CASE.Contains("WNC"))
                               on r1.NODE equals r2.NODE
                               select new { FX_T = r1.FX - r2.FX, FY_T = r1.FY - r2.FY, FZ_T = r1.FZ - r2.FZ };
                    if (r1_5.Count() > 0)
                    {
                        r5.FX_T = MyFunctions.BigABS(r1_5.Min(r => r.FX_T), r1_5.Max(r => r.FX_T));
                        r5.FY_T = r1_5.Min(r => r.FY_T);
                        // A positive smallest FY_T becomes 0. Example: OPE FY = -800 and SUS FY =
                        // -1000 give FY_T = 200, which is reset to 0, while a difference of -150
                        // would stay.
                        if (r5.FY_T > 0) r5.FY_T = 0;
                        r5.FZ_T = MyFunctions.BigABS(r1_5.Min(r => r.FZ_T), r1_5.Max(r => r.FZ_T));
                    }
                }

                // FE_OPE and FN_OPE use the same operating filter as FY_OPE, again without an
                // IsValid test.
                var rs7 = LOADS_TBLs.Where(r => r.NODE == r5.NODE && r.CASE.Contains("OPE") && !LCASES_TBL.HasOccasionalLoad(r.CASE));
                if (rs7.Count() > 0)
                {
                    r5.FE_OPE = MyFunctions.BigABS(rs7.Min(r => r.FE), rs7.Max(r => r.FE));
                    r5.FN_OPE = MyFunctions.BigABS(rs7.Min(r => r.FN), rs7.Max(r => r.FN));
                }
            }

            //Calculate OO Loads
            //===================

            var rs11_0 = from r in LOADS_TBLs.Where(r => r.CASE.Contains("OCC") && !r.CASE.Contains("+") && r.IsValid)
                         group r by r.NODE into gr
                         select new
                         {
                             NODE = gr.Key,
                             FE_MIN = gr.Min(x => x.FE),
                             FE_MAX = gr.Max(x => x.FE),
                             FN_MIN = gr.Min(x => x.FN),
                             FN_MAX = gr.Max(x => x.FN),
                             FX_MIN = gr.Min(x => x.FX),
                             FX_MAX = gr.Max(x => x.FX),
                             FZ_MIN = gr.Min(x => x.FZ),
                             FZ_MAX = gr.Max(x => x.FZ)
                         };

            // rs11_0 groups, by node, the valid OCC rows whose name has no "+", keeping the
            // extremes of FE, FN, FX and FZ; this join attaches them to the MAX rows. This filter
            // lacks the "-" exception used for FY_OO. When any node has such rows, the fallback
            // below is skipped for every node, even nodes that have none.
            var list = from x in LOADS_TBLs.Where(r => r.CASE == "MAX")
                       join a in rs11_0 on x.NODE equals a.NODE
                       select new { LOAD_TBL = x, a.FE_MIN, a.FE_MAX, a.FN_MIN, a.FN_MAX, a.FX_MIN, a.FX_MAX, a.FZ_MIN, a.FZ_MAX };

            if (list.Count() > 0)
            {
                foreach (var r1 in list.ToList())
                {
                    // Here FE_OO, FN_OO, FX_OO and FZ_OO come straight from the occasional rows'
                    // own extremes; FY_OO was already set in the first envelope pass.
                    r1.LOAD_TBL.FE_OO = MyFunctions.BigABS(r1.FE_MIN, r1.FE_MAX);
                    r1.LOAD_TBL.FN_OO = MyFunctions.BigABS(r1.FN_MIN, r1.FN_MAX);
                    r1.LOAD_TBL.FX_OO = MyFunctions.BigABS(r1.FX_MIN, r1.FX_MAX);
                    r1.LOAD_TBL.FZ_OO = MyFunctions.BigABS(r1.FZ_MIN, r1.FZ_MAX);
                }
            }
            else
            {
                // The fallback computes occasional-only loads as the difference between a combined
                // case and its operating counterpart. Candidates are cases whose name, without
                // "(*)", contains "W+" and "+T" and carries an occasional load by
                // LCASES_TBL.HasOccasionalLoad. Distinct collapses the rows of each case, across
                // nodes and with or without "(*)", into one entry per case number, name and
                // friction flag.
                var rs9 = from r in LOADS_TBLs.Select(r => new { r.LCASE_NUM, CASE = r.CASE.Replace("(*)", ""), r.ISFRICTIONCASE }).Distinct()
                          where r.CASE.Contains("W+") && r.CASE.Contains("+T") && LCASES_TBL.HasOccasionalLoad(r.CASE)
                          select r;

                var arr1 = new List<(int, int)>();
                foreach (var r6_1A in rs9)
                {
                    // LCASES_TBL.GetOperatingLoadDescription gives the name text of the matching
                    // operating case. The first row whose CASE contains that text and whose
                    // friction flag matches supplies the operating case number. That row may
                    // belong to any node, since only its LCASE_NUM is used.
                    var OPELoadCaseDesc = LCASES_TBL.GetOperatingLoadDescription(r6_1A.CASE);
                    var r1 = LOADS_TBLs.Where(r => r.CASE.Contains(OPELoadCaseDesc) && r.ISFRICTIONCASE == r6_1A.ISFRICTIONCASE).FirstOrDefault();
                    if (r1 != null)
                    {
                        // Each entry pairs the combined case number with the operating case
                        // number.
                        arr1.Add((r6_1A.LCASE_NUM, r1.LCASE_NUM));
                    }
                    else
                    {
                        // The header is written only while msg_warning is still empty, and each
                        // missing case adds one line of the form "[operating] for [combined]". A
                        // null msg_warning does not equal "", so it gets no header, and the line
                        // is appended as if to an empty string. Text already in msg_warning gets
                        // the new lines without a header.
                        if (msg_warning == "")
                        {
                            msg_warning = "Following load case(s) are required in [Restraint Summary] to calculate the OCC only loads.";
                            msg_warning += "\r\n\r\n[" + OPELoadCaseDesc + "] for [" + r6_1A.CASE + "]";
                        }
                        else
                        {
                            msg_warning += "\r\n[" + OPELoadCaseDesc + "] for [" + r6_1A.CASE + "]";
                        }
                    }
                }

                if (arr1.Count() > 0)
                {
                    // For each pair, the rows of the combined case and of the operating case at
                    // the same node are subtracted. Example: combined FX = 500 and operating FX =
                    // 350 at one node give FX_OO = 150 for that node.
                    var rs92 = from x in arr1
                               join r in LOADS_TBLs on x.Item1 equals r.LCASE_NUM
                               join y in LOADS_TBLs on x.Item2 equals y.LCASE_NUM
                               where r.NODE == y.NODE
                               select new
                               {
                                   r.NODE,
                                   FX_OO = r.FX - y.FX,
                                   FZ_OO = r.FZ - y.FZ,
                                   FE_OO = r.FE - y.FE,
                                   FN_OO = r.FN - y.FN
                               };

                    // One node can have several pairs, so the differences are grouped by node,
                    // keeping the smallest and largest per axis.
                    var rs11_1 = from r in rs92
                                 group r by r.NODE
                                 into gr
                                 select
                                     new
                                     {
                                         NODE = gr.Key,
                                         FX_OO_Min = gr.Min(r => r.FX_OO),
                                         FX_OO_Max = gr.Max(r => r.FX_OO),
                                         FZ_OO_Min = gr.Min(r => r.FZ_OO),
                                         FZ_OO_Max = gr.Max(r => r.FZ_OO),
                                         FE_OO_Min = gr.Min(r => r.FE_OO),
                                         FE_OO_Max = gr.Max(r => r.FE_OO),
                                         FN_OO_Min = gr.Min(r => r.FN_OO),
                                         FN_OO_Max = gr.Max(r => r.FN_OO)
                                     };

                    // Despite its name, msg holds the MAX rows joined with their difference
                    // extremes; it is not a message.
                    var msg = from x in LOADS_TBLs.Where(r => r.CASE == "MAX")
                              join a in rs11_1 on x.NODE equals a.NODE
                              select new
                              {
                                  LOAD_TBL = x,
                                  a.FX_OO_Min,
                                  a.FX_OO_Max,
                                  a.FZ_OO_Min,
                                  a.FZ_OO_Max,
                                  a.FE_OO_Min,
                                  a.FE_OO_Max,
                                  a.FN_OO_Min,
                                  a.FN_OO_Max
                              };

                    foreach (var r in msg.ToList())
                    {
                        // A node with no pair of rows keeps the occasional values it had before.
                        r.LOAD_TBL.FX_OO = MyFunctions.BigABS(r.FX_OO_Min, r.FX_OO_Max);//(25Oct2025) Work with BigABS(min, max);
                        r.LOAD_TBL.FZ_OO = MyFunctions.BigABS(r.FZ_OO_Min, r.FZ_OO_Max);
                        r.LOAD_TBL.FE_OO = MyFunctions.BigABS(r.FE_OO_Min, r.FE_OO_Max);
                        r.LOAD_TBL.FN_OO = MyFunctions.BigABS(r.FN_OO_Min, r.FN_OO_Max);
                    }
                }
            }

            // LOADS_TBL's static update receives the full table together with the restraint,
            // element, segment and coordinate tables. It runs before sorting, pipe data and
            // rounding, so it sees forces that are neither scaled nor rounded.
            LOADS_TBL.UpdateLoadsforSTAAD(false, LOADS_TBLs, CII_REST_TBLs, CII_EL_TBLs, this.PCF_SEGM_TBLs, CII_COOR_TBLs);


            //Order LOADS_TBLS...
            var SORT = 0;
            // SORT is a 1-based position by node, then case number. OrderBy is stable, so rows
            // with the same node and case number, such as a node's several MAX rows, keep their
            // list order.
            foreach (var r in LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r => r.LCASE_NUM))
            {
                SORT += 1;
                r.SORT = SORT;
            }



            //Getting ELEVATIONS...
            var lst = from l_tbl in LOADS_TBLs
                      select new { NODE = l_tbl.NODE, C_EL = l_tbl.C_EL };
            // There is one pass per distinct node and elevation pair. A node whose rows differ in
            // C_EL is handled once per elevation, and each pass updates only the rows at its own
            // elevation.
            lst = lst.Distinct().ToList();

            foreach (var r8_1 in lst)
            {
                // A node gets OD and line data from an element ending at it or from a bend on an
                // element. When nothing matches, its rows keep their existing OD, NPS and line
                // fields.
                var ps1 = from r1 in CII_EL_TBLs
                          join r2 in CII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID into rs2
                          from r2 in rs2.DefaultIfEmpty(new CII_BEND_TBL())
                          where r1.EL_FROM == r8_1.NODE || r1.EL_TO == r8_1.NODE ||
                                r2.BEND_NODE1 == r8_1.NODE || r2.BEND_NODE2 == r8_1.NODE ||
                                r2.BEND_NODE3 == r8_1.NODE
                          select new
                          {
                              r1.EL_OD, r1.EL_REF_LINENO, r1.EL_REF_AREA, r1.EL_REF_PIPESPEC,
                              r1.EL_INSULTHK, r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ,
                              r2.BEND_ID, r2.BEND_NODE1,
                              r2.BEND_NODE2, r2.BEND_NODE3
                          };

                // The first match in CII_EL_TBLs order supplies the data. An element with no bend
                // is paired with an empty CII_BEND_TBL, so the bend node tests compare against
                // that object's default node numbers.
                var el = ps1.FirstOrDefault();
                if (el != null)
                {
                    od = el.EL_OD;
                    // When NPSFROMOD returns an empty string, the size falls back to the OD and
                    // the unit name. A COOR_UNIT_L of 0 prints the OD rounded to a whole number,
                    // and other units print one decimal. Example: od = 168.3 with COOR_UNIT_L 0
                    // gives "168", then a space and the unit name.
                    var hNPS = od.NPSFROMOD(this.INPUT_UNITS_TBL.DIAMETER);
                    if (hNPS == "")
                    {
                        hNPS = string.Format("{0} {1}", (COOR_UNIT_L == 0 ? od.ToString("0") : od.ToString("0.0")), COOR_UNIT_L.ToString());
                    }

                    // With no coordinate row for the node, vh stays the zero vector and the node
                    // counts as vertical.
                    var vh = new System.Windows.Media.Media3D.Vector3D(0, 0, 0);
                    var c1 = CII_COOR_TBLs.Where(r3 => r3.COOR_NODE == r8_1.NODE).FirstOrDefault();
                    if (c1 != null) vh = c1.COOR_VH;

                    bool isVertical;
                    // Vertical means COOR_VH has zero length; any nonzero vector counts as
                    // horizontal, whatever its direction.
                    isVertical = (vh.Length == 0) ? true : false;

                    // Bend status comes from BendNodes and does not depend on the bend join above.
                    var isBend = BendNodes.Contains(r8_1.NODE);

                    // The angle is reset for each node, so a vertical node reports 0 rather than
                    // the previous node's angle.
                    degNorth = 0;
                    if (isVertical == false)
                    {
                        // The vector is first flipped so that it always points to one side, which
                        // fixes the sign of the angle for pipes running either way. Math.Asin
                        // returns NaN for a component outside -1 to 1.
                        switch (DirOpt)
                        {
                            case 0:
                                // DirOpt 0 example: vh = (0.6, 0, 0.8) is negated to (-0.6, 0,
                                // -0.8), and asin(-0.8) gives about -53.13 degrees, which is
                                // stored as -53.
                                if (vh.X > 0) vh.Negate();
                                degNorth = (Math.Asin(vh.Z) * 180 / Math.PI);
                                break;
                            case 1:
                                // DirOpt 1 example: vh = (0.8, 0, 0.6) is negated to (-0.8, 0,
                                // -0.6), and asin(0.8) gives about 53.13 degrees.
                                if (vh.Z > 0) vh.Negate();
                                degNorth = (Math.Asin(-vh.X) * 180 / Math.PI);
                                break;
                        }
                    }

                    if (isVertical == false)
                    {
                        // For a horizontal pipe, the stored elevation is lowered by half the OD
                        // and by the shoe height. Example in mm: C_EL = 5000, OD = 219.1 and
                        // insulation 75 give a 100 shoe, so 5000 - 109.55 - 100 = 4790.45.
                        // Vertical pipes keep C_EL.
                        var aBESHeight = getShoeHeight(el.EL_INSULTHK, COOR_UNIT_L);
                        Oye = r8_1.C_EL - od / 2 - aBESHeight;
                    }
                    else
                    {
                        Oye = r8_1.C_EL;
                    }

                    // Only rows at this node with exactly this elevation receive the data, and
                    // that includes the node's MAX rows.
                    var rs3_2 = LOADS_TBLs.Where(r => r.NODE == r8_1.NODE && r.C_EL == r8_1.C_EL);
                    foreach (var r3 in rs3_2)
                    {
                        // The OD and the line fields all come from the same element row.
                        r3.OD = od;
                        r3.NPS = hNPS;
                        r3.LINENO = el.EL_REF_LINENO;
                        r3.LINEAREA = el.EL_REF_AREA;
                        r3.LINEPIPESPEC = el.EL_REF_PIPESPEC;
                        r3.ISBEND = isBend;
                        r3.ISVERTICAL = isVertical;
                        // Round(0) followed by ToInt32 stores the angle to the nearest whole
                        // degree.
                        r3.DEG_NORTH = degNorth.Round(0).ToInt32();
                        r3.C_EL_TOS = Oye;
                    }
                }
            }



            // For one licensed company, every force, envelopes included, is multiplied by LF and
            // passed through GetRoundUpNApplyMin_HW with the row's case name. The vertical flag is
            // set only for the upward axis of a vertical restraint (FY, or FZ when IsZUp), so only
            // that axis gets the sustained minimum. MAX rows carry the name "MAX", so neither the
            // HYD factor nor the SUS minimum applies to them here.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                foreach (var r in LOADS_TBLs)
                {
                    r.FY = GetRoundUpNApplyMin_HW(r.FY * LF, r.CASE, (r.IsVertRest && !EL_PRITERO.IsZUp));
                    r.FX = GetRoundUpNApplyMin_HW(r.FX * LF, r.CASE, false);
                    r.FZ = GetRoundUpNApplyMin_HW(r.FZ * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FN = GetRoundUpNApplyMin_HW(r.FN * LF, r.CASE, false);
                    r.FE = GetRoundUpNApplyMin_HW(r.FE * LF, r.CASE, false);
                    r.FA = GetRoundUpNApplyMin_HW(r.FA * LF, r.CASE, false);
                    r.FL = GetRoundUpNApplyMin_HW(r.FL * LF, r.CASE, false);

                    r.FX_ORG = GetRoundUpNApplyMin_HW(r.FX_ORG * LF, r.CASE, false);
                    r.FZ_ORG = GetRoundUpNApplyMin_HW(r.FZ_ORG * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FN_ORG = GetRoundUpNApplyMin_HW(r.FN_ORG * LF, r.CASE, false);
                    r.FE_ORG = GetRoundUpNApplyMin_HW(r.FE_ORG * LF, r.CASE, false);

                    r.FA_FO = GetRoundUpNApplyMin_HW(r.FA_FO * LF, r.CASE, false);
                    r.FL_FO = GetRoundUpNApplyMin_HW(r.FL_FO * LF, r.CASE, false);
                    r.FX_FO = GetRoundUpNApplyMin_HW(r.FX_FO * LF, r.CASE, false);
                    r.FZ_FO = GetRoundUpNApplyMin_HW(r.FZ_FO * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FE_FO = GetRoundUpNApplyMin_HW(r.FE_FO * LF, r.CASE, false);
                    r.FN_FO = GetRoundUpNApplyMin_HW(r.FN_FO * LF, r.CASE, false);

                    // Only the upward axis of the sustained, operating, hydro and WNC summaries is
                    // scaled; the other axis's fields stay as they were.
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
                    // The thermal and operating vertical fields use the axis flag alone, not
                    // IsVertRest.
                    r.FY_T = GetRoundUpNApplyMin_HW(r.FY_T * LF, r.CASE, !EL_PRITERO.IsZUp);
                    r.FZ_T = GetRoundUpNApplyMin_HW(r.FZ_T * LF, r.CASE, EL_PRITERO.IsZUp);

                    r.FX_OPE = GetRoundUpNApplyMin_HW(r.FX_OPE * LF, r.CASE, false);
                    r.FY_OPE = GetRoundUpNApplyMin_HW(r.FY_OPE * LF, r.CASE, !EL_PRITERO.IsZUp);
                    r.FZ_OPE = GetRoundUpNApplyMin_HW(r.FZ_OPE * LF, r.CASE, EL_PRITERO.IsZUp);

                    r.FX_OO = GetRoundUpNApplyMin_HW(r.FX_OO * LF, r.CASE, false);
                    r.FY_OO = GetRoundUpNApplyMin_HW(r.FY_OO * LF, r.CASE, (r.IsVertRest && !EL_PRITERO.IsZUp));
                    r.FZ_OO = GetRoundUpNApplyMin_HW(r.FZ_OO * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));

                    r.FX_OO_W_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_W_PLUS * LF, r.CASE, false);
                    r.FX_OO_W_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_W_MINUS * LF, r.CASE, false);
                    r.FZ_OO_W_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_W_PLUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FZ_OO_W_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_W_MINUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));

                    r.FX_OO_S_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_S_PLUS * LF, r.CASE, false);
                    r.FX_OO_S_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_S_MINUS * LF, r.CASE, false);
                    r.FZ_OO_S_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_S_PLUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FZ_OO_S_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_S_MINUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));

                    r.FX_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FX_OO_D_PLUS * LF, r.CASE, false);
                    r.FX_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FX_OO_D_MINUS * LF, r.CASE, false);
                    r.FY_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FY_OO_D_PLUS * LF, r.CASE, (r.IsVertRest && !EL_PRITERO.IsZUp));
                    r.FY_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FY_OO_D_MINUS * LF, r.CASE, (r.IsVertRest && !EL_PRITERO.IsZUp));
                    r.FZ_OO_D_PLUS = GetRoundUpNApplyMin_HW(r.FZ_OO_D_PLUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                    r.FZ_OO_D_MINUS = GetRoundUpNApplyMin_HW(r.FZ_OO_D_MINUS * LF, r.CASE, (r.IsVertRest && EL_PRITERO.IsZUp));
                }

                // After scaling, each MAX row's components are rebuilt from the scaled case rows
                // of its node. This overwrites the scaled MAX values from above, and the rebuilt
                // values are not scaled again. The source rows skip any name containing "MAX" and
                // any invalid row.
                foreach (var r4_1 in LOADS_TBLs.Where(r => r.CASE == "MAX"))
                {
                    var rs5_3 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && !r.CASE.Contains("MAX") && r.IsValid);
                    if (rs5_3.Count() > 0)
                    {
                        r4_1.FY = MyFunctions.BigABS(rs5_3.Min(r => r.FY), rs5_3.Max(r => r.FY));
                        r4_1.FX = MyFunctions.BigABS(rs5_3.Min(r => r.FX), rs5_3.Max(r => r.FX));
                        r4_1.FZ = MyFunctions.BigABS(rs5_3.Min(r => r.FZ), rs5_3.Max(r => r.FZ));

                        r4_1.FN = MyFunctions.BigABS(rs5_3.Min(r => r.FN), rs5_3.Max(r => r.FN));
                        r4_1.FE = MyFunctions.BigABS(rs5_3.Min(r => r.FE), rs5_3.Max(r => r.FE));

                        r4_1.FA = MyFunctions.BigABS(rs5_3.Min(r => r.FA), rs5_3.Max(r => r.FA));
                        r4_1.FL = MyFunctions.BigABS(rs5_3.Min(r => r.FL), rs5_3.Max(r => r.FL));
                    }

                    // These summaries keep only downward values: each takes the smallest
                    // upward-axis force, capped at 0. Example: SUS FZ values -1200 and 300 give
                    // -1200, while values 200 and 300 give 0.
                    if (EL_PRITERO.IsZUp)
                    {
                        // Sustained here leaves out WNC rows, which feed the separate FZ_E or FY_E
                        // summary.
                        var rs5 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && !r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (rs5.Count() > 0) r4_1.FZ_S = Math.Min(rs5.Min(r => r.FZ), 0);

                        var rs7_1 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("HYD") && r.IsValid);
                        if (rs7_1.Count() > 0) r4_1.FZ_H = Math.Min(rs7_1.Min(r => r.FZ), 0);

                        var rs6 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") && r.IsValid);
                        if (rs6.Count() > 0) r4_1.FZ_O = Math.Min(rs6.Min(r => r.FZ), 0);

                        var rs8_1 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (rs8_1.Count() > 0) r4_1.FZ_E = Math.Min(rs8_1.Min(r => r.FZ), 0);
                    }
                    else
                    {
                        var rs5 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && !r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (rs5.Count() > 0) r4_1.FY_S = Math.Min(rs5.Min(r => r.FY), 0);

                        var rs7_1 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("HYD") && r.IsValid);
                        if (rs7_1.Count() > 0) r4_1.FY_H = Math.Min(rs7_1.Min(r => r.FY), 0);

                        var rs6 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE != "MAX" && !r.CASE.Contains("OCC") && !r.CASE.Contains("HYD") && r.IsValid);
                        if (rs6.Count() > 0) r4_1.FY_O = Math.Min(rs6.Min(r => r.FY), 0);

                        var rs8_1 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("WNC") && r.CASE.Contains("SUS") && r.IsValid);
                        if (rs8_1.Count() > 0) r4_1.FY_E = Math.Min(rs8_1.Min(r => r.FY), 0);
                    }

                    // In this branch, the operating envelope leaves out names containing "+WIN",
                    // "+U" or "+F", as well as invalid rows.
                    var rs8_3 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("OPE") &&
                                                       !r.CASE.Contains("+WIN") && !r.CASE.Contains("+U") && !r.CASE.Contains("+F") && r.IsValid);
                    if (rs8_3.Count() > 0)
                    {
                        r4_1.FY_OPE = MyFunctions.BigABS(rs8_3.Min(r => r.FY), rs8_3.Max(r => r.FY));
                        r4_1.FX_OPE = MyFunctions.BigABS(rs8_3.Min(r => r.FX), rs8_3.Max(r => r.FX));
                        r4_1.FZ_OPE = MyFunctions.BigABS(rs8_3.Min(r => r.FZ), rs8_3.Max(r => r.FZ));
                    }

                    //OCC Loading
                    var rs9 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("OCC") && (!r.CASE.Contains("+") || r.CASE.Contains("-")) && r.IsValid);
                    // This is the same occasional filter as in the first pass, now taken for all
                    // three axes from the scaled rows.
                    if (rs9.Count() > 0)
                    {
                        r4_1.FX_OO = MyFunctions.BigABS(rs9.Min(r => r.FX), rs9.Max(r => r.FX));
                        r4_1.FY_OO = MyFunctions.BigABS(rs9.Min(r => r.FY), rs9.Max(r => r.FY));
                        r4_1.FZ_OO = MyFunctions.BigABS(rs9.Min(r => r.FZ), rs9.Max(r => r.FZ));
                    }

                    // Here thermal differences pair operating and sustained rows only when their
                    // ISFRICTIONCASE flags match, and FY_T is not capped at 0 as it is in the
                    // earlier pass.
                    var rs1_6 = from r1 in LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("OPE") && r.IsValid)
                              join r2 in LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("SUS") && !r.CASE.Contains("WNC") && r.IsValid)
                              on new { r1.NODE, r1.ISFRICTIONCASE } equals new { r2.NODE, r2.ISFRICTIONCASE }
                              select new
                              {
                                  FX_T = r1.FX - r2.FX,
                                  FY_T = r1.FY - r2.FY,
                                  FZ_T = r1.FZ - r2.FZ,
                              };
                    if (rs1_6.Any())
                    {
                        r4_1.FX_T = MyFunctions.BigABS(rs1_6.Min(r => r.FX_T), rs1_6.Max(r => r.FX_T));
                        r4_1.FY_T = MyFunctions.BigABS(rs1_6.Min(r => r.FY_T), rs1_6.Max(r => r.FY_T));
                        r4_1.FZ_T = MyFunctions.BigABS(rs1_6.Min(r => r.FZ_T), rs1_6.Max(r => r.FZ_T));
                    }

                    // Rows named "EXP" join the thermal values through BigABS with their own
                    // extremes. ToList keeps the query from running again for each of the three
                    // axes.
                    var rs2 = LOADS_TBLs.Where(r => r.NODE == r4_1.NODE && r.CASE.Contains("EXP") && r.IsValid).ToList();
                    if (rs2.Any())
                    {
                        r4_1.FX_T = MyFunctions.BigABS(r4_1.FX_T, MyFunctions.BigABS(rs2.Min(r => r.FX), rs2.Max(r => r.FX)));
                        r4_1.FY_T = MyFunctions.BigABS(r4_1.FY_T, MyFunctions.BigABS(rs2.Min(r => r.FY), rs2.Max(r => r.FY)));
                        r4_1.FZ_T = MyFunctions.BigABS(r4_1.FZ_T, MyFunctions.BigABS(rs2.Min(r => r.FZ), rs2.Max(r => r.FZ)));
                    }

                    // The two horizontal thermal axes are then combined with FX_OPE3 and the
                    // matching OPE3 field: Y is treated as horizontal when Z is up, and Z
                    // otherwise.
                    if (EL_PRITERO.IsZUp)
                    {
                        r4_1.FX_T = MyFunctions.BigABS(r4_1.FX_T, r4_1.FX_OPE3);
                        r4_1.FY_T = MyFunctions.BigABS(r4_1.FY_T, r4_1.FY_OPE3);
                    }
                    else
                    {
                        r4_1.FX_T = MyFunctions.BigABS(r4_1.FX_T, r4_1.FX_OPE3);
                        r4_1.FZ_T = MyFunctions.BigABS(r4_1.FZ_T, r4_1.FZ_OPE3);
                    }
                }
            }
            else
            {
                // For all other licenses, forces are multiplied by LF and rounded up away from
                // zero to the step of FUNITS2. Only the FY summaries are rounded here, not fields
                // such as FZ_S. MAX rows keep their rounded envelopes and are not rebuilt.
                foreach (var r in LOADS_TBLs)
                {
                    r.FY = GetRoundUpforNewton(r.FY * LF, FUNITS2);
                    r.FX = GetRoundUpforNewton(r.FX * LF, FUNITS2);
                    r.FZ = GetRoundUpforNewton(r.FZ * LF, FUNITS2);
                    r.FN = GetRoundUpforNewton(r.FN * LF, FUNITS2);
                    r.FE = GetRoundUpforNewton(r.FE * LF, FUNITS2);
                    r.FA = GetRoundUpforNewton(r.FA * LF, FUNITS2);
                    r.FL = GetRoundUpforNewton(r.FL * LF, FUNITS2);
                    r.FX_ORG = GetRoundUpforNewton(r.FX_ORG * LF, FUNITS2);
                    r.FZ_ORG = GetRoundUpforNewton(r.FZ_ORG * LF, FUNITS2);
                    r.FN_ORG = GetRoundUpforNewton(r.FN_ORG * LF, FUNITS2);
                    r.FE_ORG = GetRoundUpforNewton(r.FE_ORG * LF, FUNITS2);

                    r.FA_FO = GetRoundUpforNewton(r.FA_FO * LF, FUNITS2);
                    r.FL_FO = GetRoundUpforNewton(r.FL_FO * LF, FUNITS2);
                    r.FX_FO = GetRoundUpforNewton(r.FX_FO * LF, FUNITS2);
                    r.FZ_FO = GetRoundUpforNewton(r.FZ_FO * LF, FUNITS2);
                    r.FE_FO = GetRoundUpforNewton(r.FE_FO * LF, FUNITS2);
                    r.FN_FO = GetRoundUpforNewton(r.FN_FO * LF, FUNITS2);

                    r.FY_S = GetRoundUpforNewton(r.FY_S * LF, FUNITS2);
                    r.FY_O = GetRoundUpforNewton(r.FY_O * LF, FUNITS2);
                    r.FY_OPE = GetRoundUpforNewton(r.FY_OPE * LF, FUNITS2);
                    r.FY_H = GetRoundUpforNewton(r.FY_H * LF, FUNITS2);
                    r.FE_FL = GetRoundUpforNewton(r.FE_FL * LF, FUNITS2);
                    r.FN_FL = GetRoundUpforNewton(r.FN_FL * LF, FUNITS2);
                    r.FN_F = GetRoundUpforNewton(r.FN_F * LF, FUNITS2);
                    r.FE_F = GetRoundUpforNewton(r.FE_F * LF, FUNITS2);

                    r.FY_OO = GetRoundUpforNewton(r.FY_OO * LF, FUNITS2);
                    r.FN_OO = GetRoundUpforNewton(r.FN_OO * LF, FUNITS2);
                    r.FE_OO = GetRoundUpforNewton(r.FE_OO * LF, FUNITS2);
                    r.FN_OPE = GetRoundUpforNewton(r.FN_OPE * LF, FUNITS2);
                    r.FE_OPE = GetRoundUpforNewton(r.FE_OPE * LF, FUNITS2);
                    r.FY_E = GetRoundUpforNewton(r.FY_E * LF, FUNITS2);

                    r.FX_T = GetRoundUpforNewton(r.FX_T * LF, FUNITS2);
                    r.FY_T = GetRoundUpforNewton(r.FY_T * LF, FUNITS2);
                    r.FZ_T = GetRoundUpforNewton(r.FZ_T * LF, FUNITS2);
                    r.FX_OPE = GetRoundUpforNewton(r.FX_OPE * LF, FUNITS2);
                    r.FZ_OPE = GetRoundUpforNewton(r.FZ_OPE * LF, FUNITS2);
                    r.FX_OO = GetRoundUpforNewton(r.FX_OO * LF, FUNITS2);
                    r.FZ_OO = GetRoundUpforNewton(r.FZ_OO * LF, FUNITS2);

                    r.FX_OO_W_PLUS = GetRoundUpforNewton(r.FX_OO_W_PLUS * LF, FUNITS2);
                    r.FX_OO_W_MINUS = GetRoundUpforNewton(r.FX_OO_W_MINUS * LF, FUNITS2);
                    r.FZ_OO_W_PLUS = GetRoundUpforNewton(r.FZ_OO_W_PLUS * LF, FUNITS2);
                    r.FZ_OO_W_MINUS = GetRoundUpforNewton(r.FZ_OO_W_MINUS * LF, FUNITS2);

                    r.FX_OO_S_PLUS = GetRoundUpforNewton(r.FX_OO_S_PLUS * LF, FUNITS2);
                    r.FX_OO_S_MINUS = GetRoundUpforNewton(r.FX_OO_S_MINUS * LF, FUNITS2);
                    r.FZ_OO_S_PLUS = GetRoundUpforNewton(r.FZ_OO_S_PLUS * LF, FUNITS2);
                    r.FZ_OO_S_MINUS = GetRoundUpforNewton(r.FZ_OO_S_MINUS * LF, FUNITS2);

                    r.FX_OO_D_PLUS = GetRoundUpforNewton(r.FX_OO_D_PLUS * LF, FUNITS2);
                    r.FX_OO_D_MINUS = GetRoundUpforNewton(r.FX_OO_D_MINUS * LF, FUNITS2);
                    r.FY_OO_D_PLUS = GetRoundUpforNewton(r.FY_OO_D_PLUS * LF, FUNITS2);
                    r.FY_OO_D_MINUS = GetRoundUpforNewton(r.FY_OO_D_MINUS * LF, FUNITS2);
                    r.FZ_OO_D_PLUS = GetRoundUpforNewton(r.FZ_OO_D_PLUS * LF, FUNITS2);
                    r.FZ_OO_D_MINUS = GetRoundUpforNewton(r.FZ_OO_D_MINUS * LF, FUNITS2);
                }
            }

            // For one licensed company, rows at tie-rod nodes are removed after rounding and
            // before user rows are linked, so no user row ends up linked to them.
            if (MyLicense.Company == Companies.CYDENIX)
            {
                LOADS_TBLs.RemoveAll(r => TieRodNodes.Contains(r.NODE));
            }



            //Join Xml data...
            var r1A = from r1 in LOADS_TBLs.Where(r => r.CASE == "MAX")
                      join r2 in LOADS_USER_TBLs on r1.NODE equals r2.NODE
                      select new { lOADS_TBL = r1, lOADS_USER_TBL = r2 };

            // Each MAX row is linked to the user row of its node, and back again. If a node has
            // several user rows, the MAX row keeps the last one. If a node has several MAX rows,
            // each user row points to the last of them.
            foreach (var rz in r1A)
            {
                rz.lOADS_TBL.LOADS_USER = rz.lOADS_USER_TBL;
                rz.lOADS_USER_TBL.LOADS_C2 = rz.lOADS_TBL;
            }

            //Update the orientation of restraints
            if (MyLicense.Company == Companies.SELTATOR)
            {
                // For one licensed company, the restraint directions of the MAX rows are updated
                // last, after removal and linking, from the restraint and element tables.
                LOADS_TBL.UpdateRestDirs_HW(LOADS_TBLs.Where(r => r.CASE == "MAX").ToList(), CII_REST_TBLs, CII_EL_TBLs);
            }
        }

        /// <summary>
        /// A load as the support designer takes it (LOADS_TBL.LOAD_*_HW settings, in LOAD_UNIT_HW): the
        /// value times the hydro-test factor for a HYD case, else the regular factor, or the over factor
        /// once it exceeds LOAD_OVER_HW; a vertical load of a sustained case is at least LOAD_SUS_MIN_HW
        /// (downward when there is none); then rounded up to a multiple of LOAD_ROUNDUP_HW.
        /// </summary>
        private static double GetRoundUpNApplyMin_HW(double value, string cASE, bool isVertical)
        {
            // The factor is chosen from the magnitude before scaling: above LOAD_OVER_HW the over
            // factor applies, otherwise the regular one, and a HYD case always takes the
            // hydro-test factor. A null case name takes the non-HYD path and never gets the
            // sustained minimum.
            double a = Math.Abs(value);
            double factor = cASE != null && cASE.Contains("HYD") ? LOADS_TBL.LOAD_HYD_FACTOR_HW
                : (a > LOADS_TBL.LOAD_OVER_HW ? LOADS_TBL.LOAD_OVER_FACTOR_HW : LOADS_TBL.LOAD_REG_FACTOR_HW);
            a *= factor;
            // The sign follows the input, and 0 counts as positive unless the minimum is applied.
            double sign = value < 0 ? -1 : 1;
            // Example with a regular factor of 1, a minimum of 500 and a step of 10: a vertical
            // SUS load of -230 becomes -500, a load of 0 also becomes -500, and a non-vertical
            // 1234 becomes 1240.
            if (isVertical && cASE != null && cASE.Contains("SUS") && a < LOADS_TBL.LOAD_SUS_MIN_HW)
            {
                if (value == 0) sign = -1;
                a = LOADS_TBL.LOAD_SUS_MIN_HW;
            }
            // A step of 0 or less skips rounding and returns the scaled value as it is.
            if (LOADS_TBL.LOAD_ROUNDUP_HW > 0)
                a = Math.Ceiling(a / LOADS_TBL.LOAD_ROUNDUP_HW) * LOADS_TBL.LOAD_ROUNDUP_HW;
            return sign * a;
        }

        /// <summary>
        /// A force rounded up (away from zero) to the step its unit is shown in: 0.1 for kN, whole
        /// numbers for N and the others.
        /// </summary>
        private static double GetRoundUpforNewton(double value, string fUNITS)
        {
            // Example in kN: -12.34 / 0.1 = 123.4, whose ceiling is 124, giving -12.4; in N, 12.01
            // gives 13. Rounding the quotient to 9 places first stops floating noise from lifting
            // an exact multiple to the next step. A value of 0 returns 0 through Math.Sign.
            double step = fUNITS != null && fUNITS.Replace(".", "").ToUpper() == "KN" ? 0.1 : 1;
            return Math.Sign(value) * Math.Ceiling(Math.Round(Math.Abs(value) / step, 9)) * step;
        }

        /// <summary>
        /// Height of the shoe under an insulated pipe: none for a bare pipe, else the insulation
        /// thickness taken up to the next 50 mm (2 in for inch models), so the shoe clears it.
        /// </summary>
        private static double getShoeHeight(double insulThk, Unit_Ls unit_L)
        {
            // A zero or negative thickness means no shoe. Example: 75 mm gives ceiling(1.5) * 50 =
            // 100, 3 in gives ceiling(1.5) * 2 = 4, and an exact 50 stays 50.
            if (insulThk <= 0) return 0;
            double step = unit_L == Unit_Ls.inch ? 2 : 50;
            return Math.Ceiling(insulThk / step) * step;
        }

        #endregion
    }
}
