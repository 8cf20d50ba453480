/*
 * Fills the report's support-tag and dummy-calculation tables from the shared element, coordinate,
 * load, bend and allowable tables kept on SReport, and extends a subset of elements for PCF
 * output. TableUpgrade_SUPP_TAG_TBL edits existing support-tag rows in place, taking pipe data,
 * design temperature, displacement and a formatted load summary for each tag's node.
 * TableFill_DUMMY_CALC_TBL rebuilds DUMMY_CALC_TBLs from scratch. Each row comes from a segment
 * with header type 9, 19, 10 or 11, and a segment is skipped when it has no run element, no final
 * element or no load at the dummy's nodes. AddElementsnCooridnatesForBendsandTEEsConnectivity
 * copies neighbouring elements into PCF_EL_TBLs with the PCF reference fields, drops their bend
 * records, and then adds any coordinates still missing.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableUpgrade_SUPP_TAG_TBL()
        {
            // A tag keeps its earlier values for any field whose lookup below finds no row.
            foreach (var r1 in SUPP_TAG_TBLs)
            {
                #region Solution From CII_EL_TBL
                // When several elements meet at the node, the one with the largest EL_OD supplies
                // size, spec, material and temperatures.
                var sRow = CII_EL_TBLs.Where(r => r.EL_FROM == r1.NODE || r.EL_TO == r1.NODE).OrderByDescending(r => r.EL_OD).FirstOrDefault();
                if (sRow != null)
                {
                    r1.PSIZE = sRow.EL_REF_PSIZE;
                    r1.PIPESPEC = sRow.EL_REF_PIPESPEC;
                    var mat = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID == sRow.EL_MATCODE).FirstOrDefault();
                    if (mat != null)
                    {
                        r1.C2_MATL = mat.MATL_C2_DESC;
                    }
                    // Zero temperatures are dropped, and BigABS gets the largest and smallest of
                    // those left. If all nine are zero, DESIGN_TEMP is left unchanged.
                    List<double> tempList = new List<double>() { sRow.EL_T1, sRow.EL_T2, sRow.EL_T3, sRow.EL_T4, sRow.EL_T5, sRow.EL_T6, sRow.EL_T7, sRow.EL_T8, sRow.EL_T9 };
                    tempList = tempList.Where(r => r != 0).ToList();
                    if (tempList.Count() > 0)
                        r1.DESIGN_TEMP = MyFunctions.BigABS(tempList.Max(), tempList.Min()).ToString();
                }
                #endregion


                #region Displacements

                // Only the first displacement row for the node is used.
                var desViola = this.DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.NODE).FirstOrDefault();
                if (desViola != null)
                {
                    r1.DA_MAX_S = desViola.DA_MAX_S;
                }
                #endregion

                #region Loads Chek

                // The match on KN ignores case, so "kN" and "KN" both give one decimal and any
                // other unit gives whole numbers.
                var format = FUNITS2.ToUpper() == "KN" ? "0.0" : "0";

                // Only the row with case "MAX" at this node is read.
                var lods = LOADS_TBLs.Where(r => r.CASE == "MAX" && r.NODE == r1.NODE).FirstOrDefault();
                if (lods != null)
                {
                    // Parts are joined with commas, and Fy always comes first when it is non-zero.
                    var str = "";
                    if (lods.FY.Abs() > 0)
                        str += $"Fy= {lods.FY.ToString(format)}";
                    // With an empty COOR_VH, the axial and lateral parts are worked out from the
                    // run direction; otherwise the stored FA and FL are shown.
                    if (lods.COOR_TBL.COOR_VH.Length == 0)
                    {
                        // For a run whose Y component is above 0.99 in size, only the lateral
                        // force is reported.
                        if (lods.RunPipe_VDir.Y.Abs() > 0.99)
                        {
                            if (lods.FL.Abs() > 0) str += (str == "" ? "" : ",") + $"|Fl|= {lods.FL_ABS.ToString(format)}";
                        }
                        else
                        {
                            // The horizontal force (FX, 0, FZ) is projected on the run direction
                            // for Fa and on (-Z, 0, X) for Fl. For example, with run (1,0,0), FX=5
                            // and FZ=-3, Fa is 5 and Fl is |-3| = 3.
                            double FXZ = Vector3D.DotProduct(new Vector3D(lods.FX, 0, lods.FZ), lods.RunPipe_VDir).Abs();
                            double FXZL = Vector3D.DotProduct(new Vector3D(lods.FX, 0, lods.FZ), new Vector3D(-lods.RunPipe_VDir.Z, 0, lods.RunPipe_VDir.X)).Abs();
                            if (FXZ > 0) str += (str == "" ? "" : ",") + $"|Fa|= {FXZ.Abs().ToString(format)}";
                            if (FXZL > 0) str += (str == "" ? "" : ",") + $"|Fl|= {FXZL.Abs().ToString(format)}";
                        }
                    }
                    else
                    {
                        if (lods.FA.Abs() > 0) str += (str == "" ? "" : ",") + $"|Fa|= {lods.FA_ABS.ToString(format)}";
                        if (lods.FL.Abs() > 0) str += (str == "" ? "" : ",") + $"|Fl|= {lods.FL_ABS.ToString(format)}";
                    }
                    // LOADS is overwritten even when no component is non-zero, which leaves an
                    // empty string.
                    r1.LOADS = str;
                    r1.TYPES = lods.TYPE;
                }
                #endregion
            }
        }

        public void TableFill_DUMMY_CALC_TBL()
        {
            // Earlier results are discarded, so each call rebuilds the whole table.
            DUMMY_CALC_TBLs.Clear();
            // Unlike the format check in the support-tag method, this test is case-sensitive: "KN"
            // gives RoundNum 0.
            if (FUNITS2.Contains("kN"))
                DUMMY_CALC_TBL.RoundNum = 1;
            else
                DUMMY_CALC_TBL.RoundNum = 0;
            // Unit settings are assigned through DUMMY_CALC_TBL before the loop, not per row.
            DUMMY_CALC_TBL.LengthUnit = EL_PRITERO.UNIT_L;
            DUMMY_CALC_TBL.ForceUnit = Units.GetForceUnit(FUNITS2);
            DUMMY_CALC_TBL.MomentUnit = Units.GetMomentUnit(MUNITS);
            DUMMY_CALC_TBL.PressureUnit = Units.GetPressureUnit(PUNITS);
            DUMMY_CALC_TBL.StressUnit = Units.GetStressUnit(STUNITS);
            DUMMY_CALC_TBL.TemperatureUnit = Units.GetTemperatureUnit(TUNITS);
            foreach (var r1 in PCF_SEGM_TBLs.Where(r => new int[] { 9, 19, 10, 11 }.Contains(r.SEGM_HEADERTYPE)))
            {
                bool GasketDummy = false;
                DUMMY_CALC_TBL DCTBL = new DUMMY_CALC_TBL();
                // Types 10 and 11 take their run element from another segment at the start node;
                // types 9 and 19 take it from a bend.
                if (r1.SEGM_HEADERTYPE == 10 || r1.SEGM_HEADERTYPE == 11)
                {
                    // Among elements at the start node that belong to other segments, the one with
                    // the smallest absolute EL_REF_VY becomes the run.
                    CII_EL_TBL tbl = PCF_EL_TBLs.Where(r => (r.EL_FROM == r1.SEGM_SNODE || r.EL_TO == r1.SEGM_SNODE) && r.EL_REF_SEGNO != r1.SEGM_ID)
                        .OrderBy(r => r.EL_REF_VY.Abs()).FirstOrDefault();
                    if (tbl != null)
                        DCTBL.EL_TBL_RUN = tbl;
                    else
                        continue;
                }
                else
                {
                    // Finds the first bend that names the start node in any of its four node
                    // fields, paired with the element carrying that bend (r2) and the element
                    // whose ID is one higher (r3).
                    var bendNEEL_TBL = (from rb in PCF_BEND_TBLs.Where(r =>
                                                                        r.BEND_REF_NODE == r1.SEGM_SNODE ||
                                                                        r.BEND_NODE1 == r1.SEGM_SNODE ||
                                                                        r.BEND_NODE2 == r1.SEGM_SNODE ||
                                                                        r.BEND_NODE3 == r1.SEGM_SNODE
                                                                    )
                                        join r2 in PCF_EL_TBLs
                                        on rb.BEND_ID equals r2.EL_BENDAUX

                                        join r3 in PCF_EL_TBLs
                                        on r2.EL_ID + 1 equals r3.EL_ID


                                        select new
                                        {
                                            rb,
                                            r2,
                                            r3
                                        }).FirstOrDefault();
                    if (bendNEEL_TBL != null)
                    {

                        // The element with the smaller absolute EL_REF_VY is the run, and a tie
                        // goes to r3.
                        if (bendNEEL_TBL.r2.EL_REF_VY.Abs() < bendNEEL_TBL.r3.EL_REF_VY.Abs())
                        {
                            DCTBL.EL_TBL_RUN = bendNEEL_TBL.r2;
                        }
                        else
                        {
                            DCTBL.EL_TBL_RUN = bendNEEL_TBL.r3;
                        }
                        // The turn counts as flat only when both elements have an absolute
                        // EL_REF_VY under 0.1.
                        if (bendNEEL_TBL.r2.EL_REF_VY.Abs() < 0.1 && bendNEEL_TBL.r3.EL_REF_VY.Abs() < 0.1)
                        {
                            DCTBL.IsFlatTurn = true;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    // Only the bend path sets CALCTYPE, and that choice decides the length
                    // deduction below.
                    DCTBL.CALCTYPE = "ELB";
                }

                DCTBL.DUMMY_EL_IDs = r1.SEGM_ELIDs.ToList();
                //Find Final
                var finalELRow = CII_EL_TBLs.Where(r => (r.EL_FROM == r1.SEGM_ENODE || r.EL_TO == r1.SEGM_ENODE) && r.EL_REF_SEGNO == r1.SEGM_ID && r.EL_RBAUX == 0)
                                            .OrderByDescending(r => r.EL_LEN).FirstOrDefault();

                if (finalELRow != null)
                    DCTBL.EL_TBL_DUMMY = finalELRow;
                else
                {
                    continue;
                }

                #region Supports
                // Loads are taken at either end of the dummy element.
                var tt = LOADS_TBLs.Where(r => new int[] { DCTBL.EL_TBL_DUMMY.EL_FROM, DCTBL.EL_TBL_DUMMY.EL_TO }.Contains(r.NODE));
                if (tt.Count() > 0)
                {
                    // If both ends have load rows, only the rows at EL_TO are kept, and NODE comes
                    // from the first row kept.
                    if (tt.Select(r => r.NODE).Distinct().Count() > 1) tt = tt.Where(r => r.NODE == DCTBL.EL_TBL_DUMMY.EL_TO).ToList();

                    DCTBL.LOADS_TBL_DUMMYs.AddRange(tt);
                    DCTBL.NODE = DCTBL.LOADS_TBL_DUMMYs.First().NODE;
                }
                else
                {
                    continue;
                }

                #endregion
                CII_COOR_TBL cOOR1 = null;
                // A segment with more than one element counts as a gasket dummy when its first
                // element has EL_RBAUX above 0. Its length is then measured from the second
                // element's start node without any deduction.
                if (r1.SEGM_ELIDs.Count() > 1)
                {
                    var cccSRow = CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_ID == r1.SEGM_ELIDs.First()).FirstOrDefault();
                    if (cccSRow != null)
                    {
                        GasketDummy = true;
                    }
                }
                if (GasketDummy)
                {
                    var tELROW2 = CII_EL_TBLs.Where(r => r.EL_ID == r1.SEGM_ELIDs[1]).First();
                    cOOR1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == tELROW2.EL_FROM).FirstOrDefault();
                    var cOOR2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == DCTBL.NODE).FirstOrDefault();
                    DCTBL.DUMMYLEN = MyFunctions.Dis(cOOR1.COOR_X, cOOR1.COOR_Y, cOOR1.COOR_Z,
                                                    cOOR2.COOR_X, cOOR2.COOR_Y, cOOR2.COOR_Z);
                }
                else
                {
                    // The straight distance from the segment start to the load node is reduced by
                    // part of the run's outside diameter. For example, 500 with EL_OD 219.1 gives
                    // 500 − 0.3535·219.1 ≈ 422.55 for ELB, or 500 − 109.55 = 390.45 otherwise.
                    cOOR1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.SEGM_SNODE).FirstOrDefault();
                    var cOOR2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == DCTBL.NODE).FirstOrDefault();
                    DCTBL.DUMMYLEN = MyFunctions.Dis(cOOR1.COOR_X, cOOR1.COOR_Y, cOOR1.COOR_Z,
                                                    cOOR2.COOR_X, cOOR2.COOR_Y, cOOR2.COOR_Z);
                    if (DCTBL.CALCTYPE == "ELB")
                    {
                        DCTBL.DUMMYLEN = DCTBL.DUMMYLEN - 0.3535 * DCTBL.EL_TBL_RUN.EL_OD;
                    }
                    else
                    {
                        DCTBL.DUMMYLEN = DCTBL.DUMMYLEN - 0.5 * DCTBL.EL_TBL_RUN.EL_OD;
                    }
                }
                // Lengths in mm are rounded to whole numbers, and other length units to one
                // decimal, so 422.55 becomes 423.
                if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                {
                    DCTBL.DUMMYLEN = DCTBL.DUMMYLEN.Round(0);
                }
                else
                {
                    DCTBL.DUMMYLEN = DCTBL.DUMMYLEN.Round(1);
                }
                // Takes the allowable row of the highest-ID element whose ID is at most the run
                // element's ID and that has a matching EL_ALLOWAUX.
                var ALO = (from ra in CII_ALLO_TBLs
                           join r2 in CII_EL_TBLs.Where(r => r.EL_ID <= DCTBL.EL_TBL_RUN.EL_ID)
                           on ra.ALLO_ID equals r2.EL_ALLOWAUX
                           orderby r2.EL_ID descending
                           select ra).FirstOrDefault();
                if (ALO != null)
                {
                    List<double> tempALIST = new List<double>() { ALO.ALLO_1_2_SH1, ALO.ALLO_1_3_SH2, ALO.ALLO_1_4_SH3, ALO.ALLO_3_1_SH4, ALO.ALLO_3_2_SH5, ALO.ALLO_3_3_SH6, ALO.ALLO_3_4_SH7, ALO.ALLO_3_5_SH8, ALO.ALLO_3_6_SH9 };
                    // The lowest non-zero allowable value is kept. When no allowable row is
                    // found, ALLOW is 0.
                    tempALIST = tempALIST.Where(r => r != 0).ToList();
                    DCTBL.ALLOW = tempALIST.Count > 0 ? tempALIST.Min() : 0;
                }
                else
                {
                    DCTBL.ALLOW = 0;
                }
                //Other Data
                DCTBL.STRESSFILE = JOBNAME;
                // The row is added only after every lookup above has succeeded.
                DUMMY_CALC_TBLs.Add(DCTBL);
            }
        }
        #region Fix PCF
        void AddElementsnCooridnatesForBendsandTEEsConnectivity(List<CII_EL_TBL> pCF_EL_TBLs, List<CII_COOR_TBL> pCF_COOR_TBLs,
                                                                List<int> fIDs)
        {
            // Selects bend elements inside the given FIDs whose next element by ID lies outside
            // them and starts where the bend element ends.
            var checkRows1 = (from r1 in CII_EL_TBLs
                              .Where(r => fIDs.Contains(r.EL_REF_FID) && r.EL_BENDAUX > 0)
                              join r2 in CII_EL_TBLs
                              .Where(r => !fIDs.Contains(r.EL_REF_FID))
                              on r1.EL_ID + 1 equals r2.EL_ID
                              where r1.EL_TO == r2.EL_FROM
                              select new { ELID = r1.EL_ID, FID = r1.EL_REF_FID, FLINENAME = r1.EL_REF_LINENO, FAREA = r1.EL_REF_AREA, FPIPESPEC = r1.EL_REF_PIPESPEC, r2 }
                    );

            foreach (var row in checkRows1)
            {
                #region
                // The outside element is copied and takes the bend element's FID, area, line and
                // spec, so it joins that PCF.
                PCF_EL_TBLs.Add(new CII_EL_TBL());
                var tEL = PCF_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(row.r2, tEL);
                //Temporarily Sorting Serial
                tEL.EL_REF_SORT = tEL.EL_ID;
                tEL.EL_REF_FID = row.FID;
                tEL.EL_REF_AREA = row.FAREA;
                tEL.EL_REF_LINENO = row.FLINENAME;
                tEL.EL_REF_PIPESPEC = row.FPIPESPEC;
                // A copied element that carries a bend has its bend record removed and its
                // EL_BENDAUX cleared.
                if (tEL.EL_BENDAUX != 0)
                {
                    PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                    tEL.EL_BENDAUX = 0;
                }

                #endregion
            }


            // Lists every end node of the elements in the given FIDs, so a node shared by two of
            // them appears twice.
            List<int> PCFNODEs = CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_FROM).ToList();
            PCFNODEs.AddRange(CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_TO).ToList());


            // Keeps the junction nodes that appear more than once, e.g. a junction node that is
            // EL_TO of one element and EL_FROM of another.
            List<int> repaetedJunctionNodes = PCFNODEs.Where(r => JunctionNodes.Contains(r)).GroupBy(r => r)
                                    .Where(gr => gr.Count() > 1).Select(r => r.Key).Distinct().ToList();
            foreach (var r2 in repaetedJunctionNodes)
            {
                
                // Candidates lie outside the FIDs, touch the junction node and have EL_RBAUX 0.
                // The element from pCF_EL_TBLs with the largest EL_OD at that node supplies their
                // reference fields.
                var extraEls = CII_EL_TBLs.Where(r => !fIDs.Contains(r.EL_REF_FID) && (r.EL_FROM == r2 || r.EL_TO == r2) && r.EL_RBAUX == 0);
                var EL_TBL = pCF_EL_TBLs.Where(r => r.EL_FROM == r2 || r.EL_TO == r2).OrderByDescending(r => r.EL_OD).FirstOrDefault();
                if (EL_TBL != null)
                {
                    foreach (var rr in extraEls)
                    {
                        #region
                        PCF_EL_TBLs.Add(new CII_EL_TBL());
                        var tEL = PCF_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(rr, tEL);
                        //Temporarily Sorting Serial
                        tEL.EL_REF_SORT = tEL.EL_ID;
                        tEL.EL_REF_FID = EL_TBL.EL_REF_FID;
                        tEL.EL_REF_AREA = EL_TBL.EL_REF_AREA;
                        tEL.EL_REF_LINENO = EL_TBL.EL_REF_LINENO;
                        tEL.EL_REF_PIPESPEC = EL_TBL.EL_REF_PIPESPEC;
                        if (tEL.EL_BENDAUX != 0)
                        {
                            PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                            tEL.EL_BENDAUX = 0;
                        }

                        #endregion
                    }
                }
            }
            // Collects nodes of pCF_EL_TBLs that have no entry yet in pCF_COOR_TBLs and copies
            // their rows over from CII_COOR_TBLs.
            List<int> NODEs = pCF_EL_TBLs.Select(r => r.EL_FROM).Union(pCF_EL_TBLs.Select(r => r.EL_TO)).ToList();
            NODEs = NODEs.Where(r => pCF_COOR_TBLs.Where(x => x.COOR_NODE == r).Count() == 0).ToList();
            if (NODEs.Count() > 0)
            {
                var coord = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE));
                if (coord.Count() > 0)
                    pCF_COOR_TBLs.AddRange(coord);
            }
        }
        #endregion
    }
}
