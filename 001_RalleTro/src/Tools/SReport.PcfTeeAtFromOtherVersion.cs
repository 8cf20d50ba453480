/*
 * Builds the report rows for a tee that sits at the start node of one element. It finds the three
 * elements meeting there and decides whether a single tee component row (type 1, 2 or 5) can be
 * written or a generic three-leg tee (type 3) is needed. That choice uses direction dot products,
 * a SIFS lookup, outer diameters and C2ISOGenCase. Legs that are long, end at another tee or
 * crossing node, or carry EL_BENDAUX are cut: a new node number comes from the shared newNode
 * counter, its point is appended to PCF_COOR_TBLs, and the element's end node and delta are
 * rewritten in place. Rows go out through the TableFill_SOURCE_TBL_for_C2PCF_* methods. Afterwards
 * the tee node is dropped from _tEENodes, and end nodes whose leg FID differs from the chosen
 * reference are added to nODEs_B.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// rowN and newNode are advanced for the caller. Each created node adds 10 to newNode, so
        /// the component path uses at most one new number and the three-leg path at most three.
        /// _tEENodes loses the tee node, and nODEs_B only gains entries. convF divides the fixed
        /// lengths 10, 50 and 100 used below.
        /// </summary>
        private void PreparePCF_Subpart_for_TEE_AtFrom(ref int rowN, int eL_ID, Point3D pT_From, List<int> _tEENodes, List<int> _crossNodes,
            List<C2PCF_NODE_B> nODEs_B, ref int newNode, bool is_EQ, double convF, bool isBacktoBackTEE)
        {
            // First() throws if no element has this ID. The tee node is this element's start node,
            // which is why pT_From serves as the tee point throughout.
            CII_EL_TBL eL_TBL = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();

            double len = 0;
            double len1 = 0;
            bool defaultDetect = false;

            CII_EL_TBL eL_TBL1_1 = new CII_EL_TBL();
            CII_EL_TBL eL_TBL2_2 = new CII_EL_TBL();
            CII_EL_TBL eL_TBL3_3 = new CII_EL_TBL();

            Point3D pT_To_1 = new Point3D(0, 0, 0);
            Point3D pT_From_1 = new Point3D(0, 0, 0);
            Point3D pT_To_2 = new Point3D(0, 0, 0);
            Point3D pT_From_2 = new Point3D(0, 0, 0);
            Point3D pT_To_3 = new Point3D(0, 0, 0);
            Point3D pT_From_3 = new Point3D(0, 0, 0);

            int newNode1 = 0;
            int newNode2 = 0;
            int newNode3 = 0;

            int tEENode = eL_TBL.EL_FROM;

            int eL_ID_Bran = 0;

            // Every element that starts or ends at the tee node, in PCF_EL_TBLs order. The
            // non-default branch below picks the other two legs from this list.
            List<int> eL_IDs = PCF_EL_TBLs.Where(r => (r.EL_TO == tEENode || r.EL_FROM == tEENode)).
                Select(r => r.EL_ID).ToList();

            // Pairs an element ending at the tee with a different one starting there whose
            // reference vectors have an absolute dot product above 0.99. That marks a straight run
            // through the tee; for unit vectors it means within about 8 degrees of parallel or
            // antiparallel. The query is deferred and runs at Count().
            var rs1_1 = from r1 in PCF_EL_TBLs.Where(r => r.EL_TO == tEENode)
                        from r2 in PCF_EL_TBLs.Where(r => r.EL_FROM == tEENode)
                        where r1.EL_ID != r2.EL_ID && ((r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99)
                        select r1.EL_ID;

            // With no straight pair, the layout is handled as the default case, which later forces
            // tee type 3.
            if (rs1_1.Count() == 0)
                defaultDetect = true;

            if (defaultDetect)
            {
                // Branch candidate: an incoming element whose EL_REF_SORT exceeds that of an
                // outgoing one and that is nearly perpendicular to it (absolute dot below 0.1).
                // Only the first match is kept; with none, eL_ID_Bran stays 0.
                IEnumerable<int> eL_ID_Branc = from r1 in PCF_EL_TBLs.Where(r => r.EL_TO == tEENode)
                                               from r2 in PCF_EL_TBLs.Where(r => r.EL_FROM == tEENode)
                                               where r1.EL_REF_SORT > r2.EL_REF_SORT && ((r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() < 0.1)
                                               select r1.EL_ID;

                if (eL_ID_Branc.Count() > 0)
                    eL_ID_Bran = eL_ID_Branc.First();

                // In the default case, leg 3 must end at the tee and leg 2 must start there, both
                // besides eL_ID itself. First() throws when such an element is missing.
                eL_TBL3_3 = PCF_EL_TBLs.Where(r => r.EL_TO == tEENode && r.EL_ID != eL_ID).First();
                eL_TBL1_1 = PCF_EL_TBLs.Where(r => r.EL_FROM == tEENode && r.EL_ID == eL_ID).First();
                eL_TBL2_2 = PCF_EL_TBLs.Where(r => r.EL_FROM == tEENode && r.EL_ID != eL_ID).First();
            }
            else
            {
                // FirstOrDefault gives 0 when eL_ID is the only element at the node. Because both
                // lists keep PCF_EL_TBLs order, a non-zero result is the same element chosen as
                // eL_TBL2_2 below.
                int eL_ID_Branc = eL_IDs.Where(r => r != eL_ID).FirstOrDefault();

                if (eL_ID_Branc != 0)
                    eL_ID_Bran = eL_ID_Branc;

                // Here legs 2 and 3 are just the first two other elements at the node in list
                // order, whatever their direction. Fewer than three elements makes the last
                // First() throw.
                eL_TBL1_1 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
                eL_TBL2_2 = PCF_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_ID != eL_ID).First();
                eL_TBL3_3 = PCF_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_ID != eL_ID && r.EL_ID != eL_TBL2_2.EL_ID).First();
            }

            // These points are starting values only; the three-leg path reassigns pT_To_2 and
            // pT_To_3 from each leg's far node.
            if (eL_ID_Bran == eL_ID)
            {
                var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tEENode).First();
                pT_To_3 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
            }
            else
            {
                var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2_2.EL_TO).First();
                pT_To_2 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
            }

            // Type 3 is the generic three-leg tee; 1, 2 and 5 select a tee component. A SIFS row
            // matched by leg 1's FID and the tee node keeps its type code only when it is 1, 2 or
            // 5 and a branch was found. Any other code leaves 3, and no match gives 2.
            int tEEType = 3;
            var rs2 = CII_SIFS_TBLs.Where(r => r.SIFS_REF_FID == eL_TBL1_1.EL_REF_FID &&
                                           r.SIFS_NODE == tEENode).FirstOrDefault();
            if (rs2 != null)
            {
                if ((rs2.SIFS_REF_TYPECODE == 1 || rs2.SIFS_REF_TYPECODE == 2 || rs2.SIFS_REF_TYPECODE == 5) && eL_ID_Bran != 0) // reducing tee case = 5 
                {
                    tEEType = rs2.SIFS_REF_TYPECODE;
                }
            }
            else
            {
                tEEType = 2;
            }

            // Each check below can only lower the type to 3. This one rejects a leg 3 lying within
            // 60 degrees of leg 1's line (absolute dot above 0.5).
            if (tEEType != 3 && (eL_TBL1_1.EL_REF_VX * eL_TBL3_3.EL_REF_VX + eL_TBL1_1.EL_REF_VY * eL_TBL3_3.EL_REF_VY +
                                  eL_TBL1_1.EL_REF_VZ * eL_TBL3_3.EL_REF_VZ).Abs() > 0.5)
                tEEType = 3;

            if (!(tEEType == 3) && defaultDetect)
                tEEType = 3;

            // Run legs 1 and 2 with different outer diameters also fall back to type 3.
            if (tEEType != 3 && eL_TBL1_1.EL_OD != eL_TBL2_2.EL_OD)
                tEEType = 3;   // upd 11-2-2023

            // These C2ISOGenCase values always end with type 3, since the checks above never raise
            // the type.
            if ((C2ISOGenCase == 1 || C2ISOGenCase == 3 || C2ISOGenCase == 5) && tEEType != 3)
                tEEType = 3;

            // Both are assigned on each path before the nODEs_B step at the end reads them.
            int refFID;
            int refSEGNO;
            bool tEEComponentDone = false;

            // Every pass either breaks with tEEComponentDone set or sets type 3, which ends the
            // loop, so the body runs at most once.
            while (tEEType == 1 || tEEType == 2 || tEEType == 5)
            {
                #region // COMPONENT OF TEE IS AVAILABLE

                // A component row needs both run legs on the same FID; otherwise the three-leg
                // path is used.
                if (eL_TBL1_1.EL_REF_FID != eL_TBL2_2.EL_REF_FID)
                {
                    tEEType = 3;
                    continue;
                }

                // len is the branch leg length; len1 is the cut distance, half of leg 1's OD plus
                // 10/convF. Example: OD 168.3 and convF 1 give len1 = 94.15, and a 300 branch
                // exceeds both len1 and the OD, so it is cut.
                len = MyFunctions.Len(eL_TBL3_3.EL_DX, eL_TBL3_3.EL_DY, eL_TBL3_3.EL_DZ);
                len1 = eL_TBL1_1.EL_OD / 2 + 10 / convF;

                // j is the branch leg's far end, the node not at the tee.
                int j = 0;
                if (eL_TBL3_3.EL_TO == tEENode)
                    j = eL_TBL3_3.EL_FROM;
                else
                    j = eL_TBL3_3.EL_TO;

                // The branch is cut near the tee when it is long enough, when its far end is
                // another tee or crossing node, or when EL_BENDAUX is set.
                if ((len > len1 && len > eL_TBL1_1.EL_OD) || _tEENodes.Contains(j) || _crossNodes.Contains(j) || eL_TBL3_3.EL_BENDAUX > 0)
                {
                    newNode = newNode + 10;
                    newNode3 = newNode;

                    // If the far node forced the cut but the leg is shorter than len1, the cut
                    // moves to mid-length: len 60 with len1 94.15 gives 30.
                    if (len1 > len)
                        len1 = 0.5 * len;

                    // The code steps back along the reference vector when the leg ends at the tee
                    // and forward when it starts there. The new node replaces whichever end
                    // touched the tee.
                    if (eL_TBL3_3.EL_TO == tEENode)
                    {
                        pT_From_3 = new Point3D(pT_From.X - len1 * eL_TBL3_3.EL_REF_VX, pT_From.Y - len1 * eL_TBL3_3.EL_REF_VY, pT_From.Z - len1 * eL_TBL3_3.EL_REF_VZ);
                        eL_TBL3_3.EL_TO = newNode3;
                    }
                    else
                    {
                        pT_From_3 = new Point3D(pT_From.X + len1 * eL_TBL3_3.EL_REF_VX, pT_From.Y + len1 * eL_TBL3_3.EL_REF_VY, pT_From.Z + len1 * eL_TBL3_3.EL_REF_VZ);
                        eL_TBL3_3.EL_FROM = newNode3;
                    }

                    // The leg keeps its far node and shrinks to len minus len1 along the same
                    // vector, for example 300 - 94.15 = 205.85. The new point is appended so later
                    // lookups by node number find it.
                    eL_TBL3_3.EL_DX = (len - len1) * eL_TBL3_3.EL_REF_VX;
                    eL_TBL3_3.EL_DY = (len - len1) * eL_TBL3_3.EL_REF_VY;
                    eL_TBL3_3.EL_DZ = (len - len1) * eL_TBL3_3.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = newNode3, COOR_X = pT_From_3.X, COOR_Y = pT_From_3.Y, COOR_Z = pT_From_3.Z });

                    tEEComponentDone = true;
                    break;
                }
                else // TEE is aligned
                {
                    // No cut is made; the branch leg is absorbed into the tee. The first element
                    // touching j other than eL_ID_Bran supplies OD and reference data, and j
                    // becomes the tee's branch end node. If none exists, type 3 takes over.
                    var eL_TBL3_3Alig = PCF_EL_TBLs.Where(r => (r.EL_FROM == j || r.EL_TO == j) && (r.EL_ID != eL_ID_Bran)).FirstOrDefault();

                    if (eL_TBL3_3Alig != null)
                    {
                        eL_TBL3_3.EL_RBAUX = 0;
                        eL_TBL3_3.EL_OD = eL_TBL3_3Alig.EL_OD;
                        // Clearing EL_REF_AVAIL keeps the leg out of the pipe calls below, which
                        // require the flag.
                        eL_TBL3_3.EL_REF_AVAIL = false;
                        newNode3 = j;

                        CII_COOR_TBL coO_TBL3;
                        // pT_From_3 becomes the point of the far node j, the branch end of the tee
                        // row.
                        if (eL_TBL3_3.EL_TO == tEENode)
                        {
                            coO_TBL3 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_FROM).First();
                            pT_From_3 = new Point3D(coO_TBL3.COOR_X, coO_TBL3.COOR_Y, coO_TBL3.COOR_Z);
                        }
                        else
                        {
                            coO_TBL3 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_TO).First();
                            pT_From_3 = new Point3D(coO_TBL3.COOR_X, coO_TBL3.COOR_Y, coO_TBL3.COOR_Z);
                        }

                        eL_TBL3_3.EL_REF_FID = eL_TBL3_3Alig.EL_REF_FID;
                        eL_TBL3_3.EL_REF_AREA = eL_TBL3_3Alig.EL_REF_AREA;
                        eL_TBL3_3.EL_REF_LINENO = eL_TBL3_3Alig.EL_REF_LINENO;
                        eL_TBL3_3.EL_REF_PIPESPEC = eL_TBL3_3Alig.EL_REF_PIPESPEC;
                        eL_TBL3_3.EL_INSULSPEC = eL_TBL3_3Alig.EL_INSULSPEC;

                        tEEComponentDone = true;
                        break;
                    }
                    else
                        tEEType = 3;
                }

                #endregion
            }

            // Component path: one tee row from the tee node to branch end newNode3 carrying
            // tEEType. bran2OD is the branch size from leg 3, and reference data come from leg 1.
            if (tEEComponentDone)
            {
                string bran1OD = pCF_NPS_SHOW(eL_TBL1_1.EL_REF_PSIZE, eL_TBL1_1.EL_OD);
                string bran2OD = pCF_NPS_SHOW(eL_TBL3_3.EL_REF_PSIZE, eL_TBL3_3.EL_OD);

                refFID = eL_TBL1_1.EL_REF_FID;
                string refAREA = eL_TBL1_1.EL_REF_AREA;
                string refLINENO = eL_TBL1_1.EL_REF_LINENO;
                string refPIPESPEC = eL_TBL1_1.EL_REF_PIPESPEC;
                string refINSULSPEC = eL_TBL1_1.EL_INSULSPEC;
                refSEGNO = eL_TBL1_1.EL_REF_SEGNO;

                TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref rowN, refAREA, refLINENO, refPIPESPEC, refINSULSPEC, refFID,
                    tEENode, newNode3, bran1OD, bran2OD, pT_From, pT_From_3, is_EQ, tEEType);

                if (!isBacktoBackTEE)
                {
                    if (eL_ID == eL_TBL2_2.EL_ID && eL_TBL2_2.EL_REF_AVAIL)
                    {
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, eL_TBL2_2.EL_REF_AREA, eL_TBL2_2.EL_REF_LINENO, eL_TBL2_2.EL_REF_PIPESPEC, eL_TBL2_2.EL_INSULSPEC, eL_TBL2_2.EL_REF_FID,
                            eL_TBL2_2.EL_FROM, eL_TBL2_2.EL_TO, bran1OD, pT_From, pT_To_2, is_EQ);
                    }
                    else if (eL_ID == eL_TBL3_3.EL_ID && eL_TBL3_3.EL_REF_AVAIL)
                    {
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, eL_TBL3_3.EL_REF_AREA, eL_TBL3_3.EL_REF_LINENO, eL_TBL3_3.EL_REF_PIPESPEC, eL_TBL3_3.EL_INSULSPEC, eL_TBL3_3.EL_REF_FID,
                            eL_TBL3_3.EL_FROM, eL_TBL3_3.EL_TO, bran2OD, pT_From_3, pT_To_3, is_EQ);
                    }
                }
            }
            else
            {
                // Three-leg path. Each leg in turn is either cut at a new node near the tee or
                // gives up its far node as the tee end. Leg 1 uses its stored EL_LEN; legs 2 and 3
                // use the length of their delta.
                len = eL_TBL1_1.EL_LEN;

                // pT_To_1 is the far-end point of leg 1, the end of its pipe row if one is
                // written.
                if (eL_TBL1_1.EL_TO == tEENode)
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1_1.EL_FROM).First();
                    pT_To_1 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }
                else
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1_1.EL_TO).First();
                    pT_To_1 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }

                // A leg is cut when it is longer than 1.2 times its OD, when both its ends are tee
                // or crossing nodes, or when EL_BENDAUX is set. Example: with OD 100, a length of
                // 150 exceeds 120, so it is cut.
                if (len > eL_TBL1_1.EL_OD * 1.2 ||
                    !((!_tEENodes.Contains(eL_TBL1_1.EL_FROM) && !_crossNodes.Contains(eL_TBL1_1.EL_FROM)) ||
                      (!_tEENodes.Contains(eL_TBL1_1.EL_TO) && !_crossNodes.Contains(eL_TBL1_1.EL_TO))) ||
                    eL_TBL1_1.EL_BENDAUX > 0)
                {
                    // The cut distance is 50/convF on legs longer than 100/convF and half the leg
                    // otherwise. With convF 1, length 300 gives 50 and length 80 gives 40.
                    if (len > 100 / convF)
                        len1 = 50 / convF;
                    else
                        len1 = 0.5 * len;

                    newNode = newNode + 10;
                    newNode1 = newNode;

                    if (eL_TBL1_1.EL_TO == tEENode)
                    {
                        eL_TBL1_1.EL_TO = newNode1;
                        pT_From_1 = new Point3D(pT_From.X - len1 * eL_TBL1_1.EL_REF_VX, pT_From.Y - len1 * eL_TBL1_1.EL_REF_VY, pT_From.Z - len1 * eL_TBL1_1.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL1_1.EL_FROM = newNode1;
                        pT_From_1 = new Point3D(pT_From.X + len1 * eL_TBL1_1.EL_REF_VX, pT_From.Y + len1 * eL_TBL1_1.EL_REF_VY, pT_From.Z + len1 * eL_TBL1_1.EL_REF_VZ);
                    }

                    // The remaining length is len minus the cut, e.g. 300 - 50 = 250. The new
                    // point is added to PCF_COOR_TBLs so the node resolves later.
                    eL_TBL1_1.EL_DX = (len - len1.Abs()) * eL_TBL1_1.EL_REF_VX;
                    eL_TBL1_1.EL_DY = (len - len1.Abs()) * eL_TBL1_1.EL_REF_VY;
                    eL_TBL1_1.EL_DZ = (len - len1.Abs()) * eL_TBL1_1.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = newNode1, COOR_X = pT_From_1.X, COOR_Y = pT_From_1.Y, COOR_Z = pT_From_1.Z });
                }
                else
                {
                    // For an uncut leg, its far node and point become the tee end, and
                    // EL_REF_AVAIL is cleared so no separate pipe row is written for it.
                    if (eL_TBL1_1.EL_TO == tEENode)
                    {
                        newNode1 = eL_TBL1_1.EL_FROM;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1_1.EL_FROM).First();
                        pT_From_1 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    else
                    {
                        newNode1 = eL_TBL1_1.EL_TO;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1_1.EL_TO).First();
                        pT_From_1 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    eL_TBL1_1.EL_REF_AVAIL = false;
                }

                // Leg 2 repeats leg 1's steps with the direction test reversed: a leg starting at
                // the tee steps forward along its vector.
                len = MyFunctions.Len(eL_TBL2_2.EL_DX, eL_TBL2_2.EL_DY, eL_TBL2_2.EL_DZ);

                if (eL_TBL2_2.EL_FROM == tEENode)
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2_2.EL_TO).First();
                    pT_To_2 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }
                else
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2_2.EL_FROM).First();
                    pT_To_2 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }

                if (len > eL_TBL2_2.EL_OD * 1.2 ||
                    !((!_tEENodes.Contains(eL_TBL2_2.EL_TO) && !_crossNodes.Contains(eL_TBL2_2.EL_TO)) ||
                      (!_tEENodes.Contains(eL_TBL2_2.EL_FROM) && !_crossNodes.Contains(eL_TBL2_2.EL_FROM))) ||
                    eL_TBL2_2.EL_BENDAUX > 0)
                {
                    if (len > 100 / convF)
                        len1 = 50 / convF;
                    else
                        len1 = 0.5 * len;

                    newNode = newNode + 10;
                    newNode2 = newNode;

                    if (eL_TBL2_2.EL_FROM == tEENode)
                    {
                        eL_TBL2_2.EL_FROM = newNode2;
                        pT_From_2 = new Point3D(pT_From.X + len1 * eL_TBL2_2.EL_REF_VX, pT_From.Y + len1 * eL_TBL2_2.EL_REF_VY, pT_From.Z + len1 * eL_TBL2_2.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL2_2.EL_TO = newNode2;
                        pT_From_2 = new Point3D(pT_From.X - len1 * eL_TBL2_2.EL_REF_VX, pT_From.Y - len1 * eL_TBL2_2.EL_REF_VY, pT_From.Z - len1 * eL_TBL2_2.EL_REF_VZ);
                    }

                    eL_TBL2_2.EL_DX = (len - len1.Abs()) * eL_TBL2_2.EL_REF_VX;
                    eL_TBL2_2.EL_DY = (len - len1.Abs()) * eL_TBL2_2.EL_REF_VY;
                    eL_TBL2_2.EL_DZ = (len - len1.Abs()) * eL_TBL2_2.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = newNode2, COOR_X = pT_From_2.X, COOR_Y = pT_From_2.Y, COOR_Z = pT_From_2.Z });
                }
                else
                {
                    if (eL_TBL2_2.EL_FROM == tEENode)
                    {
                        newNode2 = eL_TBL2_2.EL_TO;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2_2.EL_TO).First();
                        pT_From_2 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    else
                    {
                        newNode2 = eL_TBL2_2.EL_FROM;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2_2.EL_FROM).First();
                        pT_From_2 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    eL_TBL2_2.EL_REF_AVAIL = false;
                }

                // Leg 3 follows the same rules as leg 2.
                len = MyFunctions.Len(eL_TBL3_3.EL_DX, eL_TBL3_3.EL_DY, eL_TBL3_3.EL_DZ);

                if (eL_TBL3_3.EL_FROM == tEENode)
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_TO).First();
                    pT_To_3 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }
                else
                {
                    var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_FROM).First();
                    pT_To_3 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                }

                if (len > eL_TBL3_3.EL_OD * 1.2 ||
                    !((!_tEENodes.Contains(eL_TBL3_3.EL_TO) && !_crossNodes.Contains(eL_TBL3_3.EL_TO)) ||
                      (!_tEENodes.Contains(eL_TBL3_3.EL_FROM) && !_crossNodes.Contains(eL_TBL3_3.EL_FROM))) ||
                    eL_TBL3_3.EL_BENDAUX > 0)
                {
                    if (len > 100 / convF)
                        len1 = 50 / convF;
                    else
                        len1 = 0.5 * len;

                    newNode = newNode + 10;
                    newNode3 = newNode;

                    if (eL_TBL3_3.EL_FROM == tEENode)
                    {
                        eL_TBL3_3.EL_FROM = newNode3;
                        pT_From_3 = new Point3D(pT_From.X + len1 * eL_TBL3_3.EL_REF_VX, pT_From.Y + len1 * eL_TBL3_3.EL_REF_VY, pT_From.Z + len1 * eL_TBL3_3.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL3_3.EL_TO = newNode3;
                        pT_From_3 = new Point3D(pT_From.X - len1 * eL_TBL3_3.EL_REF_VX, pT_From.Y - len1 * eL_TBL3_3.EL_REF_VY, pT_From.Z - len1 * eL_TBL3_3.EL_REF_VZ);
                    }

                    eL_TBL3_3.EL_DX = (len - len1.Abs()) * eL_TBL3_3.EL_REF_VX;
                    eL_TBL3_3.EL_DY = (len - len1.Abs()) * eL_TBL3_3.EL_REF_VY;
                    eL_TBL3_3.EL_DZ = (len - len1.Abs()) * eL_TBL3_3.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = newNode3, COOR_X = pT_From_3.X, COOR_Y = pT_From_3.Y, COOR_Z = pT_From_3.Z });
                }
                else
                {
                    if (eL_TBL3_3.EL_FROM == tEENode)
                    {
                        newNode3 = eL_TBL3_3.EL_TO;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_TO).First();
                        pT_From_3 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    else
                    {
                        newNode3 = eL_TBL3_3.EL_FROM;
                        var p = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3_3.EL_FROM).First();
                        pT_From_3 = new Point3D(p.COOR_X, p.COOR_Y, p.COOR_Z);
                    }
                    eL_TBL3_3.EL_REF_AVAIL = false;
                }

                string bran1OD = pCF_NPS_SHOW(eL_TBL1_1.EL_REF_PSIZE, eL_TBL1_1.EL_OD);
                string bran2OD = pCF_NPS_SHOW(eL_TBL2_2.EL_REF_PSIZE, eL_TBL2_2.EL_OD);
                string bran3OD = pCF_NPS_SHOW(eL_TBL3_3.EL_REF_PSIZE, eL_TBL3_3.EL_OD);

                // Reference data default to leg 1. They switch to leg 2's when legs 2 and 3 share
                // an FID that leg 1 lacks, so the FID held by two legs wins. refSEGNO stays leg
                // 1's either way.
                refFID = eL_TBL1_1.EL_REF_FID;
                string refAREA = eL_TBL1_1.EL_REF_AREA;
                string refLINENO = eL_TBL1_1.EL_REF_LINENO;
                string refPIPESPEC = eL_TBL1_1.EL_REF_PIPESPEC;
                string refINSULSPEC = eL_TBL1_1.EL_INSULSPEC;
                refSEGNO = eL_TBL1_1.EL_REF_SEGNO;

                if (eL_TBL2_2.EL_REF_FID != eL_TBL1_1.EL_REF_FID)
                {
                    if (eL_TBL2_2.EL_REF_FID == eL_TBL3_3.EL_REF_FID)
                    {
                        refFID = eL_TBL2_2.EL_REF_FID;
                        refAREA = eL_TBL2_2.EL_REF_AREA;
                        refLINENO = eL_TBL2_2.EL_REF_LINENO;
                        refPIPESPEC = eL_TBL2_2.EL_REF_PIPESPEC;
                        refINSULSPEC = eL_TBL2_2.EL_INSULSPEC;
                        refSEGNO = eL_TBL1_1.EL_REF_SEGNO;
                    }
                }

                // The tee row lists the centre node and the three end nodes, each with its point
                // and size.
                TableFill_SOURCE_TBL_for_C2PCF_WTEE(ref rowN, refAREA, refLINENO, refPIPESPEC, refINSULSPEC, refFID,
                        tEENode, newNode1, newNode2, newNode3, bran1OD, bran2OD, bran3OD, pT_From, pT_From_1, pT_From_2, pT_From_3, is_EQ);

                if (!isBacktoBackTEE)
                {
                    // The pipe row for eL_ID runs from its tee-side end point to its far node. It
                    // is skipped for back-to-back tees and when the element or leg has
                    // EL_REF_AVAIL cleared.
                    if (eL_TBL.EL_REF_AVAIL)
                    {
                        if (eL_TBL1_1.EL_ID == eL_ID && eL_TBL1_1.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, eL_TBL1_1.EL_REF_AREA, eL_TBL1_1.EL_REF_LINENO, eL_TBL1_1.EL_REF_PIPESPEC, eL_TBL1_1.EL_INSULSPEC, eL_TBL1_1.EL_REF_FID,
                                eL_TBL1_1.EL_FROM, eL_TBL1_1.EL_TO, bran1OD, pT_From_1, pT_To_1, is_EQ);
                        }
                        else if (eL_TBL2_2.EL_ID == eL_ID && eL_TBL2_2.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, eL_TBL2_2.EL_REF_AREA, eL_TBL2_2.EL_REF_LINENO, eL_TBL2_2.EL_REF_PIPESPEC, eL_TBL2_2.EL_INSULSPEC, eL_TBL2_2.EL_REF_FID,
                                eL_TBL2_2.EL_FROM, eL_TBL2_2.EL_TO, bran2OD, pT_From_2, pT_To_2, is_EQ);
                        }
                        else if (eL_TBL3_3.EL_ID == eL_ID && eL_TBL3_3.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, eL_TBL3_3.EL_REF_AREA, eL_TBL3_3.EL_REF_LINENO, eL_TBL3_3.EL_REF_PIPESPEC, eL_TBL3_3.EL_INSULSPEC, eL_TBL3_3.EL_REF_FID,
                                eL_TBL3_3.EL_FROM, eL_TBL3_3.EL_TO, bran3OD, pT_From_3, pT_To_3, is_EQ);
                        }
                    }
                }
            }

            // This changes the caller's list, so later checks against _tEENodes no longer treat
            // this node as a tee.
            _tEENodes.Remove(tEENode);
            // Each tee end node, whether created or reused, whose leg FID differs from refFID is
            // recorded with refSEGNO and both FIDs. A zero node means no end was set, as for legs
            // 1 and 2 on the component path.
            if (newNode1 != 0)
            {
                if (eL_TBL1_1.EL_REF_FID != refFID)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(newNode1, refSEGNO, refFID, eL_TBL1_1.EL_REF_FID));
                }
            }
            if (newNode2 != 0)
            {
                if (eL_TBL2_2.EL_REF_FID != refFID)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(newNode2, refSEGNO, refFID, eL_TBL2_2.EL_REF_FID));
                }
            }
            if (newNode3 != 0)
            {
                if (eL_TBL3_3.EL_REF_FID != refFID)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(newNode3, refSEGNO, refFID, eL_TBL3_3.EL_REF_FID));
                }
            }
        }
    }
}
