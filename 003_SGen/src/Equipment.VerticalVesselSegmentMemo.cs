/*
 * Builds a vertical vessel's segment memo, a dash-delimited chain of node numbers, and adds the
 * coordinate rows that the chain needs. Nozzle elevations are settled first, and then the
 * equipment's nozzles are walked from lowest to highest outlet elevation (Y3). Each distinct
 * elevation adds one node to the main chain, and a node at the vessel origin (X0, Y0, Z0) is added
 * or reused and reported through nODE_A. A second pass inserts a node numbered token + 5 between
 * each pair of chain nodes. Each nozzle's own branch chain is then appended after a ";".
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class Equipment
    {
        /// <summary>
        /// cOOR_NODE is a running node counter that is raised by 10 for each new node. sEGM_MEMO
        /// receives the finished memo, and nODE_A receives the node at the vessel origin; the
        /// second pass depends on whether nODE_A is still zero after the nozzle walk.
        /// </summary>
        private void Return_EQ_SEGM_MEMO_VER_VESSEL(ref Int32 cOOR_NODE, ref string sEGM_MEMO, ref Int32 nODE_A)
        {
            // Elevations parallel to the nodes in the main chain, one per node; the check after
            // the loop relies on the two staying the same length.
            List<Double> nozYs = new List<Double>();
            // One entry per pass through the loop, plus a second entry for middle nozzles; empty
            // entries are skipped when the branches are appended.
            List<String> nozMemos = new List<String>();
            // suffixNode is the last node written to the main chain, and a nozzle at the same
            // elevation is merged into it.
            Int32 suffixNode = 0, indexNOZ = 0;
            Double dis = 0;
            // Tolerance of 32/254 in inch units and 3.2 otherwise; any two elevations or points
            // closer than this count as one.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch) dis = 32.0 / 254.0; else dis = 32.00 / 10.0;

            // Only nozzles that run along the Y axis (|VY| > 0.99) have their end elevations
            // recomputed here.
            foreach (Nozzle noz in sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == this.EQ_NAME && Math.Abs(r.NOZ_TBL.EQ_NOZ_VY) > 0.99))
            {
                // Outlet elevation is origin plus direction times length; for example Y0 = 10, VY
                // = -1 and L = 2 give Y2 = Y3 = 8.
                noz.NOZ_TBL.EQ_NOZ_Y2 = noz.NOZ_TBL.EQ_NOZ_Y0 + noz.NOZ_TBL.EQ_NOZ_VY * noz.NOZ_TBL.EQ_NOZ_L;
                noz.NOZ_TBL.EQ_NOZ_Y3 = noz.NOZ_TBL.EQ_NOZ_Y0 + noz.NOZ_TBL.EQ_NOZ_VY * noz.NOZ_TBL.EQ_NOZ_L;

                // Keeps the stored coordinates of both end nodes in step with the new elevation.
                foreach (CII_COOR_TBL eLL in sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE2
                || r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3))
                    eLL.COOR_Y = noz.NOZ_TBL.EQ_NOZ_Y3;
            }

            // For elbow nozzles, Y3 is set back to Y2, so they are sorted by that elevation.
            foreach (Nozzle noz in sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == this.EQ_NAME && r.NOZ_TBL.EQ_NOZ_ELBOW))
                noz.NOZ_TBL.EQ_NOZ_Y3 = noz.NOZ_TBL.EQ_NOZ_Y2;

            // Sorted query that is used for the walk and for the Count() calls that decide which
            // branch runs.
            var nozs = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == this.EQ_NAME).OrderBy(r => r.NOZ_TBL.EQ_NOZ_Y3);

            // Starts at -1 so that the increment at the top of the loop gives 0 for the first
            // nozzle.
            indexNOZ = -1;
            foreach (Nozzle noz in nozs)
            {
                indexNOZ++;
                // Reserves this nozzle's branch slot, which is written through nozMemos.Count - 1
                // further down.
                nozMemos.Add("");
                if (indexNOZ == 0)
                {
                    // If points 2 and 3 are within the tolerance, node 3 is dropped from the
                    // coordinate table and replaced by node 2.
                    if (Point3D.Subtract(noz.NOZ_Point2, noz.NOZ_Point3).Length < dis)
                    {
                        sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3);
                        noz.NOZ_TBL.EQ_NOZ_NODE3 = noz.NOZ_TBL.EQ_NOZ_NODE2;
                    }

                    // If the vessel origin sits at the lowest nozzle, that nozzle's node 3 also
                    // serves as the equipment node, so the chain starts with one node.
                    if (Math.Abs(EQ_TBL.EQ_NOZ_Y0 - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                    {
                        EQ_TBL.EQ_NOZ_NODE = noz.NOZ_TBL.EQ_NOZ_NODE3;
                        nODE_A = EQ_TBL.EQ_NOZ_NODE;

                        sEGM_MEMO = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                        suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                        // Y0 is recorded because it lies within the tolerance of Y3.
                        nozYs.Add(EQ_TBL.EQ_NOZ_Y0);
                    }
                    else if (EQ_TBL.EQ_NOZ_Y0 < noz.NOZ_TBL.EQ_NOZ_Y3)
                    {
                        // The origin lies below every nozzle, so a new node is allocated and
                        // placed at the origin, and it heads the chain ahead of the nozzle.
                        cOOR_NODE += 10;
                        EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                        nODE_A = EQ_TBL.EQ_NOZ_NODE;
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = cOOR_NODE,
                            COOR_X = EQ_TBL.EQ_NOZ_X0,
                            COOR_Y = EQ_TBL.EQ_NOZ_Y0,
                            COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                            COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                        });

                        // For example, with the new node 110 and node 3 = 40 this gives
                        // "-110-40-", and nozYs gets Y0 then Y3 to match.
                        sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE.ToString() + "-";
                        sEGM_MEMO += noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                        suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                        nozYs.Add(EQ_TBL.EQ_NOZ_Y0); nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                    }
                    else
                    {
                        // The origin lies above this nozzle, so the chain starts at the nozzle and
                        // the origin node is dealt with later.
                        sEGM_MEMO = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                        suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;
                        nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                    }

                    // A shell-junction branch runs node 3 to node 4. When node 3 has been merged
                    // into node 2, node 4 replaces that node in the main chain and no branch is
                    // kept.
                    if (noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        if (noz.NOZ_TBL.EQ_NOZ_NODE3 != noz.NOZ_TBL.EQ_NOZ_NODE2)
                            nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" +
                                              noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        else
                        {
                            // The replace matches the dashes on both sides, so only the whole node
                            // number is swapped and never part of a longer number.
                            sEGM_MEMO = sEGM_MEMO.Replace("-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-", "-"
                                                          + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-");
                            nozMemos[nozMemos.Count - 1] = "";
                        }
                    }
                    else
                    {
                        // Other branches run from node 3 through node 2 to node 4. When node 3 and
                        // node 2 are the same node, node 2 is listed once, and an elbow adds node
                        // 5 before node 4.
                        if (noz.NOZ_TBL.EQ_NOZ_NODE3 != noz.NOZ_TBL.EQ_NOZ_NODE2)
                            nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() +
                                              "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                              + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        else
                        {
                            if (!noz.NOZ_TBL.EQ_NOZ_ELBOW)
                                nozMemos[nozMemos.Count - 1] =
                                    "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                    + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                            else
                                nozMemos[nozMemos.Count - 1] =
                                    "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                    + noz.NOZ_TBL.EQ_NOZ_NODE5.ToString() + "-"
                                    + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        }
                    }
                }
                else if (indexNOZ > 0 && indexNOZ < nozs.Count() - 1)
                {
                    // Middle nozzle at the origin's elevation.
                    if (Math.Abs(EQ_TBL.EQ_NOZ_Y0 - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                    {
                        // If it also shares the previous chain elevation, it reuses suffixNode as
                        // both its own node 3 and the equipment node, and its coordinate row is
                        // removed.
                        if (Math.Abs(nozYs.Last() - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                        {
                            EQ_TBL.EQ_NOZ_NODE = suffixNode;
                            nODE_A = EQ_TBL.EQ_NOZ_NODE;
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3);
                            noz.NOZ_TBL.EQ_NOZ_NODE3 = suffixNode;
                        }
                        else
                        {
                            // Otherwise this nozzle's node becomes the equipment node and a new
                            // chain entry.
                            EQ_TBL.EQ_NOZ_NODE = noz.NOZ_TBL.EQ_NOZ_NODE3;
                            nODE_A = EQ_TBL.EQ_NOZ_NODE;
                            sEGM_MEMO += "-" + EQ_TBL.EQ_NOZ_NODE.ToString() + "-";
                            suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                            nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                        }
                    }
                    else
                    {
                        // Away from the origin, a nozzle at the previous elevation is merged into
                        // suffixNode; any other nozzle extends the chain.
                        if (Math.Abs(nozYs.Last() - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3);
                            noz.NOZ_TBL.EQ_NOZ_NODE3 = suffixNode;
                        }
                        else
                        {
                            sEGM_MEMO += noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                            suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                            nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                        }
                    }

                    // Middle nozzles add a second slot here, so the empty slot from the top of the
                    // loop stays empty and is skipped at the end.
                    nozMemos.Add("");
                    // Unlike the first and last nozzles, middle branches always list node 3, even
                    // when it was merged into another node.
                    if (noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                        nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" +
                                          noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                    else
                        nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() +
                                          "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                          + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                }
                else if (indexNOZ > 0 && indexNOZ == nozs.Count() - 1)
                {
                    // Last, highest nozzle; the merge of points 2 and 3 is the same as for the
                    // first nozzle.
                    if (Point3D.Subtract(noz.NOZ_Point2, noz.NOZ_Point3).Length < dis)
                    {
                        sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3);
                        noz.NOZ_TBL.EQ_NOZ_NODE3 = noz.NOZ_TBL.EQ_NOZ_NODE2;
                    }

                    if (Math.Abs(EQ_TBL.EQ_NOZ_Y0 - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                    {
                        // Same elevation as the previous chain node: only the node number is
                        // shared, and no coordinate row is removed here.
                        if (Math.Abs(nozYs.Last() - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                            noz.NOZ_TBL.EQ_NOZ_NODE3 = suffixNode;
                        else
                        {
                            EQ_TBL.EQ_NOZ_NODE = noz.NOZ_TBL.EQ_NOZ_NODE3;
                            nODE_A = EQ_TBL.EQ_NOZ_NODE;
                            sEGM_MEMO += EQ_TBL.EQ_NOZ_NODE.ToString() + "-";
                            suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                            nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                        }
                    }
                    else if (EQ_TBL.EQ_NOZ_Y0 > noz.NOZ_TBL.EQ_NOZ_Y3)
                    {
                        // The origin lies above every nozzle; a node is allocated only if the
                        // equipment has none yet, otherwise the existing one is reused.
                        if (EQ_TBL.EQ_NOZ_NODE == 0)
                        {
                            cOOR_NODE += 10;
                            EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                            nODE_A = EQ_TBL.EQ_NOZ_NODE;
                            sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                            {
                                COOR_NODE = cOOR_NODE,
                                COOR_X = EQ_TBL.EQ_NOZ_X0,
                                COOR_Y = EQ_TBL.EQ_NOZ_Y0,
                                COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                                COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                            });
                        }

                        // The chain ends at the nozzle followed by the origin node, for example
                        // "...40-110-", and nozYs gets Y3 then Y0 to match.
                        sEGM_MEMO += noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" + EQ_TBL.EQ_NOZ_NODE.ToString() + "-";
                        suffixNode = EQ_TBL.EQ_NOZ_NODE;

                        nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3); nozYs.Add(EQ_TBL.EQ_NOZ_Y0);
                    }
                    else
                    {
                        // Origin below this nozzle: the same merge-or-append rule as for middle
                        // nozzles.
                        if (Math.Abs(nozYs.Last() - noz.NOZ_TBL.EQ_NOZ_Y3) < dis)
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == noz.NOZ_TBL.EQ_NOZ_NODE3);
                            noz.NOZ_TBL.EQ_NOZ_NODE3 = suffixNode;
                        }
                        else
                        {
                            sEGM_MEMO += noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                            suffixNode = noz.NOZ_TBL.EQ_NOZ_NODE3;

                            nozYs.Add(noz.NOZ_TBL.EQ_NOZ_Y3);
                        }
                    }

                    // Branch memo rules are the same as for the first nozzle.
                    if (noz.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        if (noz.NOZ_TBL.EQ_NOZ_NODE3 != noz.NOZ_TBL.EQ_NOZ_NODE2)
                            nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" +
                                              noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        else
                        {
                            sEGM_MEMO = sEGM_MEMO.Replace("-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-", "-"
                                                          + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-");
                            nozMemos[nozMemos.Count - 1] = "";
                        }
                    }
                    else
                    {
                        if (noz.NOZ_TBL.EQ_NOZ_NODE3 != noz.NOZ_TBL.EQ_NOZ_NODE2)
                            nozMemos[nozMemos.Count - 1] = "-" + noz.NOZ_TBL.EQ_NOZ_NODE3.ToString() +
                                              "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                              + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        else
                        {
                            if (!noz.NOZ_TBL.EQ_NOZ_ELBOW)
                                nozMemos[nozMemos.Count - 1] =
                                   "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                   + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                            else
                                nozMemos[nozMemos.Count - 1] =
                                    "-" + noz.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-"
                                    + noz.NOZ_TBL.EQ_NOZ_NODE5.ToString() + "-"
                                    + noz.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                        }
                    }
                }
            }

            // Node numbers of the main chain, paired by position with nozYs.
            var token = sEGM_MEMO.Split2('-');

            // A mismatch between chain nodes and recorded elevations stops the method with an
            // exception.
            if (token.Length != nozYs.Count)
                throw new ArgumentException("Something wrong", "Return_EQ_SEGM_MEMO_VER_VESSEL");

            // Still zero here means no nozzle node was placed at the origin, so the origin node
            // must be found in the loop below.
            if (nODE_A == 0)
            {
                sEGM_MEMO = "-";
                // Each adjacent pair of chain nodes gets a node numbered token + 5 between them.
                for (indexNOZ = 0; indexNOZ < token.Length - 1; indexNOZ++)
                {
                    sEGM_MEMO += token[indexNOZ] + "-" + (token[indexNOZ].ToInt32() + 5).ToString() + "-";

                    // If Y0 lies strictly between the pair's elevations, the inserted node goes at
                    // the origin and becomes the equipment node. For example, tokens 40 and 50 at
                    // Y 0 and 4 with Y0 = 1 give node 45 at Y = 1.
                    if (EQ_TBL.EQ_NOZ_Y0 > nozYs[indexNOZ] && EQ_TBL.EQ_NOZ_Y0 < nozYs[indexNOZ + 1])
                    {
                        nODE_A = token[indexNOZ].ToInt32() + 5;
                        EQ_TBL.EQ_NOZ_NODE = nODE_A;
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = nODE_A,
                            COOR_X = EQ_TBL.EQ_NOZ_X0,
                            COOR_Y = EQ_TBL.EQ_NOZ_Y0,
                            COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                            COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                        });
                    }
                    else
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = token[indexNOZ].ToInt32() + 5,
                            COOR_X = EQ_TBL.EQ_NOZ_X0,
                            COOR_Y = 0.5 * (nozYs[indexNOZ] + nozYs[indexNOZ + 1]),
                            COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                            COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                        });
                }

                if (sEGM_MEMO == "") sEGM_MEMO = "-";
                // The last chain node has no partner, so it is added without an inserted node.
                sEGM_MEMO += token.Last() + "-";

                // If no interval held the origin, a node numbered last token + 5 is placed at the
                // origin and ends the chain. For example, one nozzle at node 40 below the origin
                // gives "-40-45-".
                if (nODE_A == 0)
                {
                    nODE_A = token.Last().ToInt32() + 5;
                    EQ_TBL.EQ_NOZ_NODE = nODE_A;
                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                    {
                        COOR_NODE = nODE_A,
                        COOR_X = EQ_TBL.EQ_NOZ_X0,
                        COOR_Y = EQ_TBL.EQ_NOZ_Y0,
                        COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                        COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                    });
                    sEGM_MEMO += nODE_A.ToString() + "-";
                }
            }
            else
            {
                // The origin already has a node, so every inserted node goes at the middle
                // elevation of its pair.
                sEGM_MEMO = "-";
                for (indexNOZ = 0; indexNOZ < token.Length - 1; indexNOZ++)
                {
                    sEGM_MEMO += token[indexNOZ] + "-" + (token[indexNOZ].ToInt32() + 5).ToString() + "-";
                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                    {
                        COOR_NODE = token[indexNOZ].ToInt32() + 5,
                        COOR_X = EQ_TBL.EQ_NOZ_X0,
                        COOR_Y = 0.5 * (nozYs[indexNOZ] + nozYs[indexNOZ + 1]),
                        COOR_Z = EQ_TBL.EQ_NOZ_Z0,
                        COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper()
                    });
                }
                sEGM_MEMO += token.Last() + "-";
            }

            // Each non-empty branch memo is added after a ";", for example
            // "-40-45-50-;-40-30-20-".
            for (indexNOZ = 0; indexNOZ < nozMemos.Count; indexNOZ++)
                if (nozMemos[indexNOZ] != "") sEGM_MEMO += ";" + nozMemos[indexNOZ];
        }
    }
}
