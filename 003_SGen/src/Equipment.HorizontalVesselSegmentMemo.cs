/*
 * Builds the segment memo for a horizontal vessel. The memo is a dash-delimited chain of node
 * numbers along the vessel axis, and the method also places its start, anchor and guide nodes. It
 * first snaps the end coordinates of axis-parallel nozzles, then orders this vessel's nozzles
 * along the axis direction from sGen.EQ_XYZ. It walks the nozzles as first, middle and last,
 * appending each nozzle's NODE3 to the memo unless it lies within tolerance of the previous axis
 * position; in that case the nozzle shares the earlier node and its coordinate row is dropped.
 * Positions that never coincide with a nozzle are placed afterwards between recorded positions,
 * and midpoint nodes are inserted where the diameter changes. Per-nozzle branch chains are
 * appended after ";" separators. New node numbers come from the shared cOOR_NODE counter, in steps
 * of 10.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using static RalleTro.Extensions.StringExtensions;
using static RalleTro.Tools.EL_PRITERO;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace S_Gen
{
    public partial class Equipment
    {
        #region 함수 - [EQ]

        #region 함수 - 원피스 함수

        /// <summary>
        /// cOOR_NODE is the running node counter and is advanced in place. sEGM_MEMO is overwritten
        /// once this vessel has any nozzle, and it is returned with the axis chain and the appended
        /// branch chains. nODE_A and nODE_G receive the last anchor and guide node numbers that
        /// were allocated. Nozzle rows, EQ_TBL node fields and sGen.CII_COOR_TBLs are all modified
        /// as side effects.
        /// </summary>
        void Return_EQ_SEGM_MEMO_HOR_VESSEL(ref int cOOR_NODE, ref string sEGM_MEMO, ref int nODE_A, ref int nODE_G)//수평 Vessel Node 보완
        {
            // Holds the memo split on dashes, so entry i can be paired with the axis position
            // stored at index i of x1 or z1 in the fallback placement below.
            string[] nODE_First;
            // fus_start and fus_ANCHOR use 0 to mean "not placed yet", and the fallback block runs
            // only while either of them is still 0. fus_end always holds the memo node most
            // recently reached along the axis.
            int fus_start = 0;
            int fus_end = 0;
            int fus_ANCHOR = 0;


            double sAME_RECON_VAL = 0;
            // Record the axis positions (X or Z, depending on typeCase) of the memo nodes, in the
            // same order the nodes appear in the memo. They are compared with Last() for
            // coincidence and searched by index in the fallback.
            List<double> x1;
            List<double> z1;
            // Encodes the sorted axis direction: 1 is +X, 2 is -X, 3 is +Z and 4 is -Z. If EQ_XYZ
            // returns any other value, it stays 0 and no direction-specific branch below runs.
            int typeCase = 0;


            // Tolerance for treating two positions as the same node, compared with a strict "<"
            // throughout: 32/254 ≈ 0.126 (3.2 mm) in inch models and 3.20 otherwise.
            if (UNIT_L == Unit_Ls.inch)
            {
                sAME_RECON_VAL = 32.0 / 254.0;
            }
            else
            {
                sAME_RECON_VAL = 3.20;
            }


            // For nozzles whose direction vector lies along the vessel axis (component magnitude
            // above 0.99), both end positions are recomputed from the base point and the length.
            // The coordinate rows of their NODE2 and NODE3 are then moved to match. Any other
            // EQ_Dir_XYZ value skips this step.
            switch (EQ_Dir_XYZ)
            {
                case "X":
                    foreach (Nozzle r0 in (from r in sGen.Nozzles
                                           where r.NOZ_EQ_NAME == EQ_NAME && Math.Abs(r.NOZ_TBL.EQ_NOZ_VX) > 0.99
                                           select r))
                    {
                        // Example: X0 = 1000, VX = -1 and L = 150 give X2 = X3 = 850.
                        r0.NOZ_TBL.EQ_NOZ_X2 = r0.NOZ_TBL.EQ_NOZ_X0 + r0.NOZ_TBL.EQ_NOZ_VX * r0.NOZ_TBL.EQ_NOZ_L;
                        r0.NOZ_TBL.EQ_NOZ_X3 = r0.NOZ_TBL.EQ_NOZ_X0 + r0.NOZ_TBL.EQ_NOZ_VX * r0.NOZ_TBL.EQ_NOZ_L;
                        foreach (CII_COOR_TBL r in from r in sGen.CII_COOR_TBLs
                                                   where r.COOR_NODE == r0.NOZ_TBL.EQ_NOZ_NODE2 || r.COOR_NODE == r0.NOZ_TBL.EQ_NOZ_NODE3
                                                   select r)
                        {
                            r.COOR_X = r0.NOZ_TBL.EQ_NOZ_X3;
                        }
                    }
                    break;

                case "Z":
                    foreach (Nozzle r0 in (from r in sGen.Nozzles
                                           where r.NOZ_EQ_NAME == EQ_NAME && Math.Abs(r.NOZ_TBL.EQ_NOZ_VZ) > 0.99
                                           select r))
                    {
                        r0.NOZ_TBL.EQ_NOZ_Z2 = r0.NOZ_TBL.EQ_NOZ_Z0 + r0.NOZ_TBL.EQ_NOZ_VZ * r0.NOZ_TBL.EQ_NOZ_L;
                        r0.NOZ_TBL.EQ_NOZ_Z3 = r0.NOZ_TBL.EQ_NOZ_Z0 + r0.NOZ_TBL.EQ_NOZ_VZ * r0.NOZ_TBL.EQ_NOZ_L;
                        foreach (CII_COOR_TBL r in from r in sGen.CII_COOR_TBLs
                                                   where r.COOR_NODE == r0.NOZ_TBL.EQ_NOZ_NODE2 || r.COOR_NODE == r0.NOZ_TBL.EQ_NOZ_NODE3
                                                   select r)
                        {
                            r.COOR_Z = r0.NOZ_TBL.EQ_NOZ_Z3;
                        }
                    }
                    break;
            }

            fus_start = 0;
            fus_ANCHOR = 0;

            // Deferred query over this vessel's nozzles. Each Count() below re-runs it with the
            // ordering applied, and the order is keyed on X3 or Z3, which the loop does not
            // change.
            IEnumerable<Nozzle> currOZZEs = from r in sGen.Nozzles where r.NOZ_EQ_NAME == this.EQ_NAME select r;

            // Ascending order for a positive direction and descending order for a negative one, so
            // each next nozzle lies further along the vessel's direction. This ordering is what
            // lets the loop compare each nozzle only with the last recorded position.
            switch (sGen.EQ_XYZ(sGen.NorthDir, this.EQ_TBL.EQ_TYPE_NO))
            {
                case "+X":
                    currOZZEs = currOZZEs.OrderBy(r => r.NOZ_TBL.EQ_NOZ_X3);
                    typeCase = 1;
                    break;
                case "-X":
                    currOZZEs = currOZZEs.OrderByDescending(r => r.NOZ_TBL.EQ_NOZ_X3);
                    typeCase = 2;
                    break;
                case "+Z":
                    currOZZEs = currOZZEs.OrderBy(r => r.NOZ_TBL.EQ_NOZ_Z3);
                    typeCase = 3;
                    break;
                case "-Z":
                    currOZZEs = currOZZEs.OrderByDescending(r => r.NOZ_TBL.EQ_NOZ_Z3);
                    typeCase = 4;
                    break;
            }

            // With no nozzles on this vessel the method returns here, leaving sEGM_MEMO, nODE_A
            // and nODE_G as they were passed in.
            if (currOZZEs.Count() == 0) { return; }

            //SORT 하기때문에 가능한 LOGIC
            x1 = new List<double>();
            z1 = new List<double>();
            // Collects one branch chain per nozzle, plus whatever the anchor and guide helpers add
            // through their ref parameter. Empty strings act as placeholders and are skipped when
            // the chains are appended at the end.
            List<string> lineMemos = new List<string>();

            // The zero-based position in the sorted order selects the first, middle or last
            // handling. A vessel with a single nozzle only ever takes the first-nozzle path.
            int x_cnt = -1;
            foreach (Nozzle r in currOZZEs)
            {
                x_cnt++;
                if (x_cnt == 0)
                {
                    // When the nozzle's two end points coincide within tolerance, the NODE3
                    // coordinate row is deleted and NODE3 is folded into NODE2. That makes NODE3
                    // equal NODE2, which the "branch present" checks further down treat as having
                    // no branch.
                    if (Point3D.Subtract(r.NOZ_Point2, r.NOZ_Point3).Length < sAME_RECON_VAL)
                    {
                        sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                        r.NOZ_TBL.EQ_NOZ_NODE3 = r.NOZ_TBL.EQ_NOZ_NODE2;
                    }
                    switch (typeCase)
                    {
                        case 1:
                            // Case where the vessel's start position X0 coincides with the first
                            // nozzle: the nozzle's NODE3 becomes the start node, so only a new
                            // anchor node is allocated, and the memo begins with that nozzle node
                            // alone.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_X0 - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)//현재 그립
                            {
                                EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                x1.Add(EQ_TBL.EQ_NOZ_X0);

                                // The memo and branch list are passed by reference so the helper
                                // can extend them. A 0 as the fourth argument is what the in-loop
                                // calls pass, while the fallback passes a memo node instead.
                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else if (EQ_TBL.EQ_NOZ_X0 < r.NOZ_TBL.EQ_NOZ_X3)  //현재 그립
                            {
                                // The start lies before the first nozzle along +X, so two nodes
                                // are allocated: a start and an anchor. Example: with cOOR_NODE =
                                // 100, the start is 110, the anchor is 120, and the memo becomes
                                // "-110-<NODE3>-". Both x1 entries are added to match the two memo
                                // nodes.
                                cOOR_NODE += 10;
                                EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                EQ_TBL.EQ_NOZ_NODE1 = nODE_A;
                                sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                x1.Add(EQ_TBL.EQ_NOZ_X0);
                                x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                // The start lies beyond the first nozzle, so the memo starts at
                                // the nozzle and fus_start stays 0; the start is placed later by
                                // the fallback block.
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;
                                x1.Add(r.NOZ_TBL.EQ_NOZ_X3);
                            }
                            break;
                        case 2:
                            // Mirror of case 1 for -X: the order is descending, so "before the
                            // first nozzle" now means a larger X0 than the nozzle's X3.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_X0 - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)      //현재 그립
                            {
                                EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                x1.Add(EQ_TBL.EQ_NOZ_X0);

                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else if (EQ_TBL.EQ_NOZ_X0 > r.NOZ_TBL.EQ_NOZ_X3)
                            {
                                cOOR_NODE += 10;
                                EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                EQ_TBL.EQ_NOZ_NODE1 = nODE_A;
                                sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                x1.Add(EQ_TBL.EQ_NOZ_X0);
                                x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                sEGM_MEMO = "-" + (r.NOZ_TBL.EQ_NOZ_NODE3) + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                x1.Add(r.NOZ_TBL.EQ_NOZ_X3);
                            }
                            break;
                        case 3:
                            // Same three-way split as case 1, using the Z positions (Z0 against
                            // Z3) and recording them in z1.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_Z0 - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)//현재 그립
                            {
                                EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                fus_start = r.NOZ_TBL.EQ_NOZ_NODE3;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(EQ_TBL.EQ_NOZ_Z0);

                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else if (EQ_TBL.EQ_NOZ_Z0 < r.NOZ_TBL.EQ_NOZ_Z3)
                            {
                                cOOR_NODE += 10;
                                EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                EQ_TBL.EQ_NOZ_NODE1 = nODE_A;
                                sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(EQ_TBL.EQ_NOZ_Z0);
                                z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);

                                Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);
                            }
                            break;
                        case 4:
                            // Mirror of case 3 for -Z, with the comparison reversed because the
                            // order is descending.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_Z0 - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)//현재 그립
                            {
                                EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(EQ_TBL.EQ_NOZ_Z0);

                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else if (EQ_TBL.EQ_NOZ_Z0 > r.NOZ_TBL.EQ_NOZ_Z3)
                            {
                                cOOR_NODE += 10;
                                EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                                fus_start = EQ_TBL.EQ_NOZ_NODE;
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                EQ_TBL.EQ_NOZ_NODE1 = nODE_A;
                                sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(EQ_TBL.EQ_NOZ_Z0);
                                z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);

                                Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                sEGM_MEMO = "-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);
                            }
                            break;
                    }


                    //Shell Junction 구분
                    if (r.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        // A shell-junction nozzle with a separate branch node contributes the
                        // chain NODE3 to NODE4.
                        if (r.NOZ_TBL.EQ_NOZ_NODE3 != r.NOZ_TBL.EQ_NOZ_NODE2)     //가지가 있을때만
                        {
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                        else
                        {
                            // Without a separate branch node, the nozzle's NODE2 in the main chain
                            // is renamed to NODE4, so the axis passes directly through NODE4. An
                            // empty placeholder is added instead of a branch chain.
                            sEGM_MEMO = sEGM_MEMO.Replace("-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-", "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                            lineMemos.Add("");
                        }

                    }
                    else
                    {
                        if (r.NOZ_TBL.EQ_NOZ_NODE3 != r.NOZ_TBL.EQ_NOZ_NODE2)     //가지가 있을때만
                        {
                            // Non-junction nozzles run from the axis node through NODE2 to NODE4.
                            // If NODE3 was folded into NODE2, the chain starts at NODE2 instead.
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                        else
                        {
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                    }
                    //#######END#######
                }
                else if (x_cnt > 0 && x_cnt < currOZZEs.Count() - 1)
                {
                    // Intermediate nozzles: each one is tested, in order, against the start
                    // position, then the guide position (X1 or Z1), then neither. Within each test
                    // it is also checked against the previous recorded position, to decide whether
                    // it merges or extends the chain.
                    switch (typeCase)
                    {
                        case 1:
                        case 2:
                            // The +X and -X cases share this code because every test here is an
                            // absolute distance, which does not depend on the sort direction.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_X0 - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)//현재 그립
                            {
                                // The nozzle sits on the previous axis node, so the start is
                                // placed on that existing node rather than on a new one.
                                if (Math.Abs(x1.Last() - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                                {
                                    EQ_TBL.EQ_NOZ_NODE = fus_end;
                                    fus_start = fus_end;

                                    // The duplicate coordinate row is removed before NODE3 is
                                    // repointed at fus_end; otherwise the number of the removed
                                    // node would still be in use on the nozzle.
                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                    cOOR_NODE += 10;
                                    nODE_A = cOOR_NODE;
                                    Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));

                                }
                                else
                                {
                                    // The nozzle lies at a new axis position: its node is appended
                                    // as the start, and a fresh anchor node is allocated for it.
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_start = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    // This branch appends "-N-", while the plain branch appends
                                    // "N-" because the memo already ends with a dash.
                                    sEGM_MEMO += "-" + EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                    cOOR_NODE += 10;
                                    nODE_A = cOOR_NODE;
                                    Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                                }
                            }
                            else if (Math.Abs(EQ_TBL.EQ_NOZ_X1 - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                            {
                                // Match on the guide position X1: the guide is attached to the
                                // coinciding node, and the guide node number is taken from the
                                // counter into nODE_G.
                                if (Math.Abs(x1.Last() - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                                {
                                    EQ_TBL.EQ_NOZ_NODE1 = fus_end;
                                    fus_ANCHOR = fus_end;

                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                    cOOR_NODE += 10;
                                    nODE_G = cOOR_NODE;
                                    Add_Hor_Vessel_Guide(false, fus_ANCHOR, nODE_G, 0, ref sEGM_MEMO, ref (lineMemos));

                                }
                                else
                                {
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_ANCHOR = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    sEGM_MEMO += "-" + EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                    cOOR_NODE += 10;
                                    nODE_G = cOOR_NODE;
                                    Add_Hor_Vessel_Guide(false, fus_ANCHOR, nODE_G, 0, ref sEGM_MEMO, ref (lineMemos));
                                }
                            }
                            else
                            {
                                // A plain nozzle at the same position as the previous axis node is
                                // merged into it, and nothing is appended to the memo.
                                if (Math.Abs(x1.Last() - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                                {
                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                }
                                else
                                {
                                    // Otherwise its node extends the chain, and both fus_end and
                                    // x1 advance, keeping the memo and the position list aligned.
                                    sEGM_MEMO += r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                }
                            }
                            break;
                        case 3:
                        case 4:
                            // Same handling for the Z axis, using Z0, Z1 and z1.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_Z0 - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)//현재 그립
                            {
                                if (Math.Abs(z1.Last() - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                                {
                                    EQ_TBL.EQ_NOZ_NODE = fus_end;
                                    fus_start = EQ_TBL.EQ_NOZ_NODE;

                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                    cOOR_NODE += 10;
                                    nODE_A = cOOR_NODE;
                                    Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                                }
                                else
                                {
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_start = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    sEGM_MEMO += "-" + EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);

                                    cOOR_NODE += 10;
                                    nODE_A = cOOR_NODE;
                                    Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                                }
                            }
                            else if (Math.Abs(EQ_TBL.EQ_NOZ_Z1 - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                            {
                                if (Math.Abs(z1.Last() - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                                {
                                    EQ_TBL.EQ_NOZ_NODE1 = fus_end;
                                    fus_ANCHOR = fus_end;

                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                    cOOR_NODE += 10;
                                    nODE_G = cOOR_NODE;
                                    Add_Hor_Vessel_Guide(false, fus_ANCHOR, nODE_G, 0, ref sEGM_MEMO, ref (lineMemos));

                                }
                                else
                                {
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_ANCHOR = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    sEGM_MEMO += "-" + EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);

                                    cOOR_NODE += 10;
                                    nODE_G = cOOR_NODE;
                                    Add_Hor_Vessel_Guide(false, fus_ANCHOR, nODE_G, 0, ref sEGM_MEMO, ref (lineMemos));
                                }
                            }
                            else
                            {
                                if (Math.Abs(z1.Last() - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                                {
                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;
                                }
                                else
                                {
                                    sEGM_MEMO += r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);
                                }
                            }
                            break;
                    }


                    //Shell Junction 구분
                    if (r.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        // Middle nozzles skip the end-point coincidence check and the placeholder
                        // case, so they always add a branch chain.
                        lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                    }
                    else
                    {
                        lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                    }
                    //#######END#######
                }
                else if (x_cnt > 0 && x_cnt == currOZZEs.Count() - 1)
                {
                    //마지막 OZZE일때
                    if (Point3D.Subtract(r.NOZ_Point2, r.NOZ_Point3).Length < sAME_RECON_VAL)
                    {
                        // The last nozzle repeats the first nozzle's end-point fold before its
                        // axis handling.
                        sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                        r.NOZ_TBL.EQ_NOZ_NODE3 = r.NOZ_TBL.EQ_NOZ_NODE2;
                    }

                    switch (typeCase)
                    {
                        case 1:
                        case 2:
                            // For the last nozzle only the start position is tested, not the guide
                            // position. On a match, an anchor node is allocated whether or not the
                            // nozzle merges with the previous node.
                            if (Math.Abs(EQ_TBL.EQ_NOZ_X0 - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)//현재 그립
                            {
                                if (Math.Abs(x1.Last() - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                                {
                                    // The nozzle reuses the previous axis node as its NODE3, and
                                    // the start is placed on that same node.
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;
                                    fus_start = fus_end;
                                }
                                else
                                {
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_start = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    sEGM_MEMO += EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    x1.Add(r.NOZ_TBL.EQ_NOZ_X3);
                                }
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                // The same merge-or-append rule as for middle nozzles, applied to
                                // a last nozzle that is not at the start position.
                                if (Math.Abs(x1.Last() - r.NOZ_TBL.EQ_NOZ_X3) < sAME_RECON_VAL)
                                {
                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                }
                                else
                                {
                                    sEGM_MEMO += r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    x1.Add(r.NOZ_TBL.EQ_NOZ_X3);

                                }
                            }
                            break;
                        case 3:
                        case 4:
                            if (Math.Abs(EQ_TBL.EQ_NOZ_Z0 - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)//현재 그립
                            {
                                if (Math.Abs(z1.Last() - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                                {
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;
                                    fus_start = fus_end;
                                }
                                else
                                {
                                    EQ_TBL.EQ_NOZ_NODE = r.NOZ_TBL.EQ_NOZ_NODE3;
                                    fus_start = EQ_TBL.EQ_NOZ_NODE;
                                    sEGM_MEMO += EQ_TBL.EQ_NOZ_NODE + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);
                                }
                                // Same handling for the Z axis.
                                cOOR_NODE += 10;
                                nODE_A = cOOR_NODE;
                                Add_Hor_Vessel_Anchor(false, fus_start, nODE_A, 0, ref sEGM_MEMO, ref (lineMemos));
                            }
                            else
                            {
                                if (Math.Abs(z1.Last() - r.NOZ_TBL.EQ_NOZ_Z3) < sAME_RECON_VAL)
                                {
                                    sGen.CII_COOR_TBLs.RemoveAll(r0 => r0.COOR_NODE == r.NOZ_TBL.EQ_NOZ_NODE3);
                                    r.NOZ_TBL.EQ_NOZ_NODE3 = fus_end;

                                }
                                else
                                {
                                    sEGM_MEMO += r.NOZ_TBL.EQ_NOZ_NODE3 + "-";
                                    fus_end = r.NOZ_TBL.EQ_NOZ_NODE3;

                                    z1.Add(r.NOZ_TBL.EQ_NOZ_Z3);

                                }
                            }
                            break;
                    }


                    //FRG 마지막 일때
                    //Shell Junction 구분
                    if (r.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        if (r.NOZ_TBL.EQ_NOZ_NODE3 != r.NOZ_TBL.EQ_NOZ_NODE2)     //가지가 있을때만
                        {
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                        else
                        {
                            sEGM_MEMO = sEGM_MEMO.Replace("-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-", "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                            lineMemos.Add("");
                        }

                    }
                    else
                    {
                        if (r.NOZ_TBL.EQ_NOZ_NODE3 != r.NOZ_TBL.EQ_NOZ_NODE2)     //가지가 있을때만
                        {
                            // The last non-junction nozzle's chain also passes through its
                            // EQ_NOZ_NODE between NODE2 and NODE4.
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE3 + "-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-" + r.NOZ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                        else
                        {
                            lineMemos.Add("-" + r.NOZ_TBL.EQ_NOZ_NODE2 + "-" + r.NOZ_TBL.EQ_NOZ_NODE + "-" + r.NOZ_TBL.EQ_NOZ_NODE4 + "-");
                        }
                    }
                }
            }



            // Split the chain as it stands after the walk; any ";"-separated branch chains are
            // appended only later, at the end.
            nODE_First = StringExtensions.Split2(sEGM_MEMO, "-");

            // Runs when the start or the guide did not coincide with any nozzle. Each missing one
            // is inserted at the gap whose two recorded positions strictly enclose it, or, failing
            // that, after the last memo node.
            if (fus_start == 0 || fus_ANCHOR == 0)
            {
                // Scans adjacent position pairs. Example for +X with x1 = [0, 500, 1200] and X0 =
                // 800: the pair at i = 1 encloses X0, so the start is placed after the memo entry
                // at index 1.
                for (int i = 0; i < nODE_First.Length - 1; i++)
                {
                    bool reSTART = false;
                    bool reANCHOR = false;

                    if (fus_start == 0)
                    {
                        switch (typeCase)
                        {
                            case 1:
                                if (EQ_TBL.EQ_NOZ_X0 > x1[i] && EQ_TBL.EQ_NOZ_X0 < x1[i + 1])
                                {
                                    reSTART = true;
                                }
                                break;
                            case 2:
                                if (EQ_TBL.EQ_NOZ_X0 < x1[i] && EQ_TBL.EQ_NOZ_X0 > x1[i + 1])
                                {
                                    reSTART = true;
                                }
                                break;
                            case 3:
                                if (EQ_TBL.EQ_NOZ_Z0 > z1[i] && EQ_TBL.EQ_NOZ_Z0 < z1[i + 1])
                                {
                                    reSTART = true;
                                }
                                break;
                            case 4:
                                if (EQ_TBL.EQ_NOZ_Z0 < z1[i] && EQ_TBL.EQ_NOZ_Z0 > z1[i + 1])
                                {
                                    reSTART = true;
                                }
                                break;
                        }
                    }
                    // A start placed here gets a new start node in EQ_NOZ_NODE and a new anchor
                    // node in EQ_NOZ_NODE1, each taken from the counter.
                    if (reSTART)
                    {
                        cOOR_NODE += 10;
                        fus_start = cOOR_NODE;
                        EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                        cOOR_NODE += 10;
                        nODE_A = cOOR_NODE;
                        EQ_TBL.EQ_NOZ_NODE1 = cOOR_NODE;

                        // Here the helper receives the memo node that precedes the gap, rather
                        // than the 0 used inside the nozzle loop.
                        Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, StringExtensions.ToInt32(nODE_First[i]), ref sEGM_MEMO, ref (lineMemos));

                        // Once both the start and the guide exist, the scan stops. Otherwise it
                        // continues so the guide can still be found in a later gap.
                        if (fus_ANCHOR != 0)
                        {
                            break;//이미 ANCHOR 생성완료이면 Reset 불요
                        }
                    }

                    if (fus_ANCHOR == 0)
                    {
                        switch (typeCase)
                        {
                            case 1:
                            case 2:
                                // The guide fallback encloses the X2 or Z2 position, whereas the
                                // in-loop guide match used X1 or Z1. Its nodes are stored in
                                // EQ_NOZ_NODE2 and EQ_NOZ_NODE3.
                                if ((typeCase == 1 && EQ_TBL.EQ_NOZ_X2 > x1[i] && EQ_TBL.EQ_NOZ_X2 < x1[i + 1]) || (typeCase == 2 && EQ_TBL.EQ_NOZ_X2 < x1[i] && EQ_TBL.EQ_NOZ_X2 > x1[i + 1]))
                                {
                                    reANCHOR = true;
                                }
                                break;
                            case 3:
                            case 4:
                                if ((typeCase == 3 && EQ_TBL.EQ_NOZ_Z2 > z1[i] && EQ_TBL.EQ_NOZ_Z2 < z1[i + 1]) || (typeCase == 4 && EQ_TBL.EQ_NOZ_Z2 < z1[i] && EQ_TBL.EQ_NOZ_Z2 > z1[i + 1]))
                                {
                                    reANCHOR = true;
                                }
                                break;
                        }
                    }

                    if (reANCHOR)
                    {

                        cOOR_NODE += 10;
                        fus_ANCHOR = cOOR_NODE;
                        EQ_TBL.EQ_NOZ_NODE2 = cOOR_NODE;
                        cOOR_NODE += 10;
                        nODE_G = cOOR_NODE;
                        EQ_TBL.EQ_NOZ_NODE3 = cOOR_NODE;

                        // The guide is tied to the same preceding memo node that the start uses
                        // for this gap.
                        Add_Hor_Vessel_Guide(true, fus_ANCHOR, nODE_G, StringExtensions.ToInt32(nODE_First[i]), ref sEGM_MEMO, ref (lineMemos));

                        // Once the start is also placed, nothing remains to search for.
                        if (fus_start != 0)
                        {
                            break;//이미 시점 생성완료이면 Reset 불요
                        }
                    }
                }


                // No gap enclosed the start position, so the start and anchor are attached after
                // the last entry of the split memo.
                if (fus_start == 0)
                {
                    cOOR_NODE += 10;
                    fus_start = cOOR_NODE;
                    EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                    cOOR_NODE += 10;
                    nODE_A = cOOR_NODE;
                    EQ_TBL.EQ_NOZ_NODE1 = cOOR_NODE;
                    Add_Hor_Vessel_Anchor(true, fus_start, nODE_A, StringExtensions.ToInt32(nODE_First[nODE_First.Length - 1]), ref sEGM_MEMO, ref (lineMemos));
                }

                // Re-split because the anchor helper can change sEGM_MEMO through its ref
                // parameter, so the guide is attached to the current last entry.
                nODE_First = StringExtensions.Split2(sEGM_MEMO, "-");

                // No gap enclosed the guide position either, so the guide is attached after the
                // last memo node.
                if (fus_ANCHOR == 0)
                {
                    cOOR_NODE += 10;
                    fus_ANCHOR = cOOR_NODE;
                    EQ_TBL.EQ_NOZ_NODE2 = cOOR_NODE;
                    cOOR_NODE += 10;
                    nODE_G = cOOR_NODE;
                    EQ_TBL.EQ_NOZ_NODE3 = cOOR_NODE;
                    Add_Hor_Vessel_Guide(true, fus_ANCHOR, nODE_G, StringExtensions.ToInt32(nODE_First[nODE_First.Length - 1]), ref sEGM_MEMO, ref (lineMemos));
                }
            }


            //############################################################
            //추가 INDEX Line 만들기
            List<int> j = StringExtensions.Split2(sEGM_MEMO, '-').Select(r => r.ToInt32()).ToList();

            // The node list was split once before this loop, so inserting midpoint nodes into
            // sEGM_MEMO does not shift the indices being walked.
            for (int i = 0; i < j.Count - 1; i++)
            {
                // A node owned by one of this vessel's nozzles (matched on NODE3) takes that
                // nozzle's OD. Any other node, such as a start or an inserted node, takes the
                // vessel's EQ_OD.
                Nozzle NE1 = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME && r.NOZ_TBL.EQ_NOZ_NODE3 == j[i]).FirstOrDefault();
                Nozzle NE2 = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME && r.NOZ_TBL.EQ_NOZ_NODE3 == j[i + 1]).FirstOrDefault();

                double D1 = NE1 != null ? NE1.NOZ_TBL.EQ_OD : EQ_TBL.EQ_OD;
                double D2 = NE2 != null ? NE2.NOZ_TBL.EQ_OD : EQ_TBL.EQ_OD;

                // Example: node 40 on a nozzle with OD 600 next to node 50 with vessel OD 1000
                // gives a new node halfway between their coordinates.
                if (D1 != D2)
                {
                    //지름 변경 지역
                    CII_COOR_TBL Cii1 = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == j[i]).First();
                    // First() throws InvalidOperationException if either node has no coordinate
                    // row, so every node in the chain must still have its row at this point.
                    CII_COOR_TBL Cii2 = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == j[i + 1]).First();

                    cOOR_NODE += 10;

                    // The new coordinate row takes its COOR_FID from the first node of the pair,
                    // and every coordinate is the average of the two endpoints.
                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL()
                    {
                        COOR_NODE = cOOR_NODE,
                        COOR_FID = Cii1.COOR_FID,
                        COOR_X = 0.5 * (Cii1.COOR_X + Cii2.COOR_X),
                        COOR_Y = 0.5 * (Cii1.COOR_Y + Cii2.COOR_Y),
                        COOR_Z = 0.5 * (Cii1.COOR_Z + Cii2.COOR_Z),
                    });

                    // The new node is spliced in by text replacement, so the pair must appear in
                    // the memo exactly as "-a-b-" for the insertion to take effect.
                    sEGM_MEMO = sEGM_MEMO.Replace(("-" + j[i] + "-" + j[i + 1] + "-")
                        , ("-" + j[i] + "-" + cOOR_NODE + "-" + j[i + 1] + "-"));
                }
            }
            //############################################################
            //Nozzle Line Memo 생성
            for (int i = 0; i < lineMemos.Count; i++)
            {
                // Placeholders from folded shell-junction nozzles are skipped, so each real branch
                // chain follows its own ";" after the axis chain.
                if (lineMemos[i] != "")
                {
                    sEGM_MEMO += (";" + lineMemos[i]);
                }
            }




        }


        #endregion
        #endregion
    }
}
