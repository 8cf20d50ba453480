/*
 * Builds a node-path memo string for one piece of equipment from its nozzles, while adding, moving
 * and removing entries in the shared coordinate table sGen.CII_COOR_TBLs. The nozzles whose
 * NOZ_EQ_NAME matches EQ_NAME are sorted, then each is classed by whether its attached element
 * runs along Y. That class decides whether the nozzle's node joins the center node nODE_A, merges
 * with the last main-run node, or opens a new center node. Each nozzle also yields a branch
 * string, and its bend node NODE2 is kept, moved or dropped depending on which horizontal spread
 * of the nozzles is larger. New node numbers come from the caller's counter cOOR_NODE in steps of
 * 10, so the caller must pass the current counter and keep the updated value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class Equipment
    {
        /// <summary>
        /// cOOR_NODE is the running node counter, raised by 10 for each new coordinate. sEGM_MEMO
        /// collects node numbers between dashes and counts as unstarted while it is empty. nODE_A
        /// is the center node, where 0 means none has been chosen yet. All three are written back
        /// to the caller.
        /// </summary>
        private void Return_EQ_SEGM_MEMO_PUMP(ref int cOOR_NODE, ref string sEGM_MEMO, ref int nODE_A)
        {
            // num holds the node number last placed on the main run, and Y_List holds the Y
            // heights along that run; later nozzles near the last height merge into num.
            int num = 0;
            List<double> Y_List = new List<double>();
            // One branch string per nozzle, appended to the memo at the end.
            List<string> NodeList = new List<string>();

            double TOLE = 0;
            // Distance tolerance for every position test below; the inch value equals 3.2 / 25.4.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch) TOLE = 0.12598425196850396; else TOLE = 3.2;
            double dX = 0;     //X 방향 낙차
            double dY = 0;    //Y 방향 낙차
            double dZ = 0;     //Z 방향 낙차

            //펌프의 생성사항을 판단
            //1. 좌표 class에 펌프의 중심이 어디에 추가되어 있는지를 파악 하여 segment 명칭 만
            //2. 펌프 중심으로 Y축 방향 Nozzle 이 있으면 Nozzle 도 그 단계에 추가 필요
            IEnumerable<Nozzle> filteredNozzles = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME);
            // Spread of the nozzle positions on each axis, taken as max minus min; for example,
            // nozzles at X 0 and 250 give a dX of 250. All three spreads stay 0 when the equipment
            // has no nozzles.
            if ( filteredNozzles.Count() > 0)
            {
                dX = filteredNozzles.Max(r => r.NOZ_TBL.EQ_NOZ_X0) - filteredNozzles.Min(r => r.NOZ_TBL.EQ_NOZ_X0);
                dY = filteredNozzles.Max(r => r.NOZ_TBL.EQ_NOZ_Y0) - filteredNozzles.Min(r => r.NOZ_TBL.EQ_NOZ_Y0);
                dZ = filteredNozzles.Max(r => r.NOZ_TBL.EQ_NOZ_Z0) - filteredNozzles.Min(r => r.NOZ_TBL.EQ_NOZ_Z0);
            }


            IEnumerable<Nozzle> filteredNozzle = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME);
            // Nozzles that differ in Z by more than the tolerance are taken from the lowest Y
            // upward; otherwise the largest outside diameter comes first. The order matters
            // because the first accepted nozzle fixes nODE_A and the start of the memo.
            if (dZ > TOLE)
            {
                filteredNozzle = filteredNozzle.OrderBy(r => r.NOZ_TBL.EQ_NOZ_Y0);
            }
            else
            {
                filteredNozzle = filteredNozzle.OrderByDescending(r => r.NOZ_TBL.EQ_NOZ_OD);
            }
            foreach (var Nozzle in filteredNozzle)
            {
                bool YES = false;
                // YES marks a nozzle whose attached element has a Y direction component larger
                // than 0.99 in magnitude. That element is found by its end node for IN and by its
                // start node for OUT. Any other direction, or no matching element, leaves YES
                // false.
                switch (Nozzle.NOZ_TBL.EQ_NOZ_DIR)
                {
                    case "IN":
                        CII_EL_TBL One = sGen.CII_EL_TBLs.Where(r => r.EL_TO == Nozzle.NOZ_TBL.EQ_NOZ_NODE).FirstOrDefault();
                        if (One != null)
                        {
                            if (Math.Abs(One.EL_REF_VY) > 0.99)
                                YES = true;
                        }
                        break;
                    case "OUT":
                        CII_EL_TBL Two = sGen.CII_EL_TBLs.Where(r => r.EL_FROM == Nozzle.NOZ_TBL.EQ_NOZ_NODE).FirstOrDefault();
                        if (Two != null)
                        {
                            if (Math.Abs(Two.EL_REF_VY) > 0.99)
                                YES = true;

                        }
                        break;
                    default:
                        break;
                }
                if (YES)
                {
                    // The first Y-running nozzle becomes the center node if none has been chosen
                    // yet.
                    if (nODE_A == 0)
                    {
                        nODE_A = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                        EQ_TBL.EQ_NOZ_NODE = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                    }

                    // The nozzle's node is moved to the equipment height Y0.
                    Nozzle.NOZ_TBL.EQ_NOZ_Y3 = EQ_TBL.EQ_NOZ_Y0;
                    // A nozzle within the tolerance of the center in the X-Z plane needs no bend
                    // node. For example, offsets of 3 and 4 give a distance of 5, which exceeds
                    // 3.2, so a node is added at the nozzle's X and Z at height Y0.
                    if (Math.Pow((Math.Pow(Nozzle.NOZ_TBL.EQ_NOZ_X0 - EQ_TBL.EQ_NOZ_X0, 2) + Math.Pow(Nozzle.NOZ_TBL.EQ_NOZ_Z0 - EQ_TBL.EQ_NOZ_Z0, 2)), 0.5) < TOLE)
                    {
                        Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = 0;
                    }
                    else
                    {
                        cOOR_NODE += 10;
                        Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = cOOR_NODE;
                        Nozzle.NOZ_TBL.EQ_NOZ_Y2 = EQ_TBL.EQ_NOZ_Y0;
                        Nozzle.NOZ_TBL.EQ_NOZ_X2 = Nozzle.NOZ_TBL.EQ_NOZ_X0;
                        Nozzle.NOZ_TBL.EQ_NOZ_Z2 = Nozzle.NOZ_TBL.EQ_NOZ_Z0;
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = cOOR_NODE, COOR_X = Nozzle.NOZ_TBL.EQ_NOZ_X0, COOR_Y = Nozzle.NOZ_TBL.EQ_NOZ_Y2, COOR_Z = Nozzle.NOZ_TBL.EQ_NOZ_Z0, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
                    }

                    // Moves the existing coordinate of NODE3 to height Y0; First throws if that
                    // node is not in the table.
                    sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE3).First().COOR_Y = EQ_TBL.EQ_NOZ_Y0;
                    // Only the first nozzle starts the memo; later Y-running nozzles appear only
                    // in their branch strings.
                    if (sEGM_MEMO == "")
                    {
                        Y_List.Add(EQ_TBL.EQ_NOZ_Y0);
                        sEGM_MEMO = "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                        num = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                    }
                }
                else
                {
                    // This branch handles a nozzle at the equipment's own height. The first such
                    // nozzle becomes the center node and restarts the memo. Later ones have their
                    // coordinate removed and are renumbered to nODE_A.
                    if (Math.Abs(EQ_TBL.EQ_NOZ_Y0 - Nozzle.NOZ_TBL.EQ_NOZ_Y3) < TOLE)
                    {
                        if (nODE_A == 0)
                        {
                            nODE_A = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                            EQ_TBL.EQ_NOZ_NODE = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;

                            Y_List.Add(EQ_TBL.EQ_NOZ_Y0);
                            sEGM_MEMO = "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                            num = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                        }
                        else
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE3);
                            Nozzle.NOZ_TBL.EQ_NOZ_NODE3 = nODE_A;
                        }
                    }
                    else
                    {
                        // For a nozzle at the height of the last main-run node, its own coordinate
                        // is dropped and it reuses that node number, num.
                        if ((Y_List.Count > 0) && (Math.Abs(Y_List.Last() - Nozzle.NOZ_TBL.EQ_NOZ_Y3) < TOLE))
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE3);
                            Nozzle.NOZ_TBL.EQ_NOZ_NODE3 = num;
                        }
                        else
                        {
                            // Otherwise a new center node is created at the equipment position and
                            // replaces nODE_A; for example, with cOOR_NODE at 500 it becomes 510.
                            cOOR_NODE += 10;
                            nODE_A = cOOR_NODE;
                            EQ_TBL.EQ_NOZ_NODE = cOOR_NODE;
                            sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = cOOR_NODE, COOR_X = EQ_TBL.EQ_NOZ_X0, COOR_Y = EQ_TBL.EQ_NOZ_Y0, COOR_Z = EQ_TBL.EQ_NOZ_Z0, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
                            // An empty memo starts with the center and then the nozzle, for
                            // example "-510-120-". Otherwise only the nozzle node is appended,
                            // giving "-510-120-130-".
                            if (sEGM_MEMO == "")
                            {
                                Y_List.Add(EQ_TBL.EQ_NOZ_Y0);
                                Y_List.Add(Nozzle.NOZ_TBL.EQ_NOZ_Y3);
                                sEGM_MEMO = "-" + EQ_TBL.EQ_NOZ_NODE.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                                num = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                            }
                            else
                            {
                                Y_List.Add(Nozzle.NOZ_TBL.EQ_NOZ_Y3);
                                sEGM_MEMO = sEGM_MEMO + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-";
                                num = Nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                            }
                        }


                    }


                    // The bend node NODE2 follows the axis with the larger nozzle spread. When dY
                    // exceeds dX, a nozzle within tolerance of the center in X needs no bend, so
                    // its coordinate is removed and NODE2 is set to 0. Otherwise the bend moves to
                    // the nozzle's X and Y0 at the center's Z. First throws if NODE2 has no
                    // coordinate.
                    if (dY > dX)
                    {
                        if (Math.Abs(Nozzle.NOZ_TBL.EQ_NOZ_X0 - EQ_TBL.EQ_NOZ_X0) < TOLE)
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2);
                            Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = 0;
                        }
                        else
                        {
                            CII_COOR_TBL coor = (from r in sGen.CII_COOR_TBLs
                                                 where r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2
                                                 select r).First();
                            coor.COOR_Y = Nozzle.NOZ_TBL.EQ_NOZ_Y0;
                            coor.COOR_X = Nozzle.NOZ_TBL.EQ_NOZ_X0;
                            coor.COOR_Z = EQ_TBL.EQ_NOZ_Z0;
                        }
                    }
                    else if (dX > dY)
                    {
                        // When dX is larger, the same test uses Z, and the bend takes the center's
                        // X together with the nozzle's Y0 and Z.
                        if (Math.Abs(Nozzle.NOZ_TBL.EQ_NOZ_Z0 - EQ_TBL.EQ_NOZ_Z0) < TOLE)
                        {
                            sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2);
                            Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = 0;
                        }
                        else
                        {
                            CII_COOR_TBL coor = (from r in sGen.CII_COOR_TBLs
                                                 where r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2
                                                 select r).First();
                            coor.COOR_Y = Nozzle.NOZ_TBL.EQ_NOZ_Y0;
                            coor.COOR_X = EQ_TBL.EQ_NOZ_X0;
                            coor.COOR_Z = Nozzle.NOZ_TBL.EQ_NOZ_Z0;
                        }
                    }
                    else
                    {
                        // On a tie, such as both spreads being 0 for a single nozzle, the nozzle's
                        // own Z direction picks the rule. A Z-facing nozzle is handled like the dY
                        // case, and any other like the dX case.
                        if (Math.Abs(Nozzle.NOZ_TBL.EQ_NOZ_VZ) > 0.99)
                        {
                            if (Math.Abs(Nozzle.NOZ_TBL.EQ_NOZ_X0 - EQ_TBL.EQ_NOZ_X0) < TOLE)
                            {
                                sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2);
                                Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = 0;
                            }
                            else
                            {
                                CII_COOR_TBL coor = (from r in sGen.CII_COOR_TBLs
                                                     where r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2
                                                     select r).First();
                                coor.COOR_Y = Nozzle.NOZ_TBL.EQ_NOZ_Y0;
                                coor.COOR_X = Nozzle.NOZ_TBL.EQ_NOZ_X0;
                                coor.COOR_Z = EQ_TBL.EQ_NOZ_Z0;
                            }
                        }
                        else
                        {
                            if (Math.Abs(Nozzle.NOZ_TBL.EQ_NOZ_Z0 - EQ_TBL.EQ_NOZ_Z0) < TOLE)
                            {
                                sGen.CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2);
                                Nozzle.NOZ_TBL.EQ_NOZ_NODE2 = 0;
                            }
                            else
                            {
                                CII_COOR_TBL coor = (from r in sGen.CII_COOR_TBLs
                                                     where r.COOR_NODE == Nozzle.NOZ_TBL.EQ_NOZ_NODE2
                                                     select r).First();
                                coor.COOR_Y = Nozzle.NOZ_TBL.EQ_NOZ_Y0;
                                coor.COOR_X = EQ_TBL.EQ_NOZ_X0;
                                coor.COOR_Z = Nozzle.NOZ_TBL.EQ_NOZ_Z0;
                            }
                        }
                    }
                }

                // Each nozzle adds exactly one entry, so NodeList follows the nozzle order.
                NodeList.Add("");
                if (YES)
                {
                    if (Nozzle.NOZ_TBL.EQ_NOZ_NODE2 != 0)
                    {
                        // Y-running nozzles branch from the center node nODE_A, and the others
                        // from their own NODE3. NODE2 is included only when it is non-zero, and
                        // NODE4 closes the string, for example "-510-520-530-".
                        NodeList[NodeList.Count - 1] = "-" + nODE_A.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                    }
                    else
                    {
                        NodeList[NodeList.Count - 1] = "-" + nODE_A.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                    }
                }
                else
                {
                    if (Nozzle.NOZ_TBL.EQ_NOZ_NODE2 != 0)
                    {
                        NodeList[NodeList.Count - 1] = "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE2.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                    }
                    else
                    {
                        NodeList[NodeList.Count - 1] = "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE3.ToString() + "-" + Nozzle.NOZ_TBL.EQ_NOZ_NODE4.ToString() + "-";
                    }
                }
            }
            //펌프 중심 좌표를 추가 하고 Segment 는 3분할로 만듦
            switch (EQ_TBL.EQ_TYPE_NO)
            {
                //horizontal pump
                case 21:
                // Types 21 and 22 get one more node at the center's X and Z, offset in Y from the
                // last main-run height by twice EQ_OD. For example, a last height of 1000 and an
                // EQ_OD of 150 give 1300.
                case 22:
                    cOOR_NODE += 10;
                    EQ_TBL.EQ_NOZ_NODE2 = cOOR_NODE;
                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = cOOR_NODE, COOR_X = EQ_TBL.EQ_NOZ_X0, COOR_Y = Y_List.Last() + 2 * EQ_TBL.EQ_OD, COOR_Z = EQ_TBL.EQ_NOZ_Z0, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
                    // The new node closes the main run, or, when the memo is empty, forms
                    // "-nODE_A-node-".
                    if (sEGM_MEMO == "")
                    {
                        sEGM_MEMO = "-" + nODE_A.ToString() + "-" + cOOR_NODE.ToString() + "-";
                    }
                    else
                    {
                        sEGM_MEMO = sEGM_MEMO + cOOR_NODE.ToString() + "-";
                    }
                    break;
                default:
                    break;
            }
            // A lone dash keeps the memo non-empty when nothing was placed on the main run, so the
            // branch strings still follow a leading entry.
            if (sEGM_MEMO == "") sEGM_MEMO = "-";
            // num is reused as the index here. Each branch string is appended after a semicolon,
            // for example "-510-540-;-510-520-530-".
            for (num = 0; num < NodeList.Count; num++)
            {
                if (NodeList[num] != "")
                {
                    sEGM_MEMO = sEGM_MEMO + ";" + NodeList[num];
                }
            }
        }
    }
}
