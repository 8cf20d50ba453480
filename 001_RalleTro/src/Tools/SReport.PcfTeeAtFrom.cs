/*
 * Turns the elements meeting at one tee node into output rows, working on the shared tables
 * PCF_EL_TBLs and PCF_COOR_TBLs. It picks three legs at the node using direction tests, then
 * settles a continue_type from CII_SIFS_TBLs, CONTINUATION_TBLs and several geometry checks. That
 * type chooses one of two paths: a single row from the tee point to a node on leg 3
 * (TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE), or a three-leg row
 * (TableFill_SOURCE_TBL_for_C2PCF_WTEE). Either path trims a leg by inserting a numbered node near
 * the tee, or consumes a short leg whole, editing element rows in place and appending coordinate
 * rows, so later calls see the changed network. Finally the tee node leaves _tEENodes, and each
 * leg node whose FID differs from the chosen one is added to nODEs_B.
 */
using RalleTro.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Expects eL_ID to start at the tee node, since its EL_FROM is taken as that node, and
        /// pT_From to be that node's point. sOUR_COMP_NO, rowN and newNode are counters carried
        /// between calls by ref; newNode rises by 10 for each node inserted here. _tEENodes and
        /// nODEs_B are changed in place. The First() lookups throw when an element or a node
        /// coordinate is missing.
        /// </summary>
        private void PreparePCF_Subpart_for_TEE_AtFrom(ref int sOUR_COMP_NO, ref int rowN, int eL_ID, Point3D pT_From, List<int> _tEENodes
                , List<int> _crossNodes, List<C2PCF_NODE_B> nODEs_B, ref int newNode, bool is_EQ, double convF, bool isBacktoBackTEE)
        {
            double tL = 0.0;
            double oPF = 0.0;
            bool cancel_Bran = false;

            // CII_EL_TBL is a reference type, as shown by the null test on eL_TBL3_T below. So
            // eL_TBL and the legs are the very rows held in PCF_EL_TBLs, and every edit made to
            // them stays in that table.
            var eL_TBL = (from r in PCF_EL_TBLs
                          where r.EL_ID == eL_ID
                          select r).First();
            // These are placeholders; both branches below replace all three with rows from
            // PCF_EL_TBLs.
            CII_EL_TBL eL_TBL1 = new CII_EL_TBL();
            CII_EL_TBL eL_TBL2 = new CII_EL_TBL();
            CII_EL_TBL eL_TBL3 = new CII_EL_TBL();

            Point3D pt_ref = pT_From;
            Point3D pp1 = new Point3D(0, 0, 0);
            Point3D pp2 = new Point3D(0, 0, 0);
            Point3D pp3 = new Point3D(0, 0, 0);
            Point3D p1 = new Point3D(0, 0, 0);
            Point3D p2 = new Point3D(0, 0, 0);
            Point3D p3 = new Point3D(0, 0, 0);
            int nn_1 = 0;
            int nn_2 = 0;
            int nn_3 = 0;

            string id2 = "";
            string id3 = "";
            // The tee node is the start of eL_ID. eL_IDs holds every element touching that node
            // whose EL_REF_PSIZE exceeds 0.01, eL_ID included.
            int tEENode = eL_TBL.EL_FROM;
            int eL_ID_Bran = 0;
            List<int> eL_IDs = (from r in PCF_EL_TBLs
                                where r.EL_REF_PSIZE > 0.01 && (r.EL_FROM == tEENode || r.EL_TO == tEENode)
                                select r.EL_ID).ToList();
            // Ids of sized elements leaving the node whose EL_REF_V direction has |dot| > 0.99
            // with some other element anywhere in PCF_EL_TBLs, not only at this node. The query is
            // lazy, so Count() runs the full cross join.
            var rs1_1A = (from r1 in PCF_EL_TBLs
                          where r1.EL_REF_PSIZE > 0.01 && r1.EL_FROM == tEENode
                          from r2 in PCF_EL_TBLs
                          where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99
                          select new { r1, r2 }).Select(a => a.r1.EL_ID);
            // If no such pair exists, the legs are chosen by the perpendicular rule below, and
            // continue_type is later forced to 3.
            if (rs1_1A.Count() == 0)
                cancel_Bran = true;

            IEnumerable<int> rs1_1;
            int id;
            if (cancel_Bran)
            {
                // Elements ending at the node that are perpendicular (|cos| < 0.1) to some element
                // with a lower EL_REF_SORT. The cross join can list an id more than once. The
                // first id becomes leg 1, the first id that differs from it leg 2, and the element
                // itself leg 3.
                rs1_1 = from r1 in PCF_EL_TBLs
                        where r1.EL_REF_PSIZE > 0.01 && r1.EL_TO == tEENode
                        from r2 in PCF_EL_TBLs
                        where r1.EL_REF_SORT > r2.EL_REF_SORT && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() < 0.1
                        select new { r1, r2 }.r1.EL_ID;
                // When rs1_1 is empty, eL_ID_Bran stays 0.
                if (rs1_1.Count() > 0)
                    eL_ID_Bran = rs1_1.First();
                eL_TBL3 = (from r in PCF_EL_TBLs
                           where r.EL_ID == eL_ID
                           select r).First();
                eL_TBL1 = (from r in PCF_EL_TBLs
                           where r.EL_ID == eL_ID_Bran
                           select r).First();
                eL_TBL2 = (from r in PCF_EL_TBLs
                           where r.EL_ID == (from r1 in rs1_1
                                             where r1 != eL_TBL1.EL_ID
                                             select r1).First()
                           select r).First();
            }
            else
            {
                // The legs are the sized elements that start or end at the node. FirstOrDefault
                // returns 0 only when eL_ID is the only one, and the First() for leg 2 below throws then.
                id = (from r1 in eL_IDs
                      where r1 != eL_ID
                      select r1).FirstOrDefault();
                if (id != 0)
                    eL_ID_Bran = id;
                eL_TBL1 = (from r in PCF_EL_TBLs
                           where r.EL_ID == eL_ID
                           select r).First();
                eL_TBL2 = (from r in PCF_EL_TBLs
                           where r.EL_ID == eL_ID_Bran
                           select r).First();
                eL_TBL3 = (from r in PCF_EL_TBLs
                           where r.EL_ID == (from r1 in eL_IDs
                                             where r1 != eL_ID_Bran && r1 != eL_ID
                                             select r1).First()
                           select r).First();
            }
            CII_COOR_TBL cOOR_TBL_Bran;
            CII_COOR_TBL cOOR_TBL1_Bran;
            // Leg 2's EL_TO point (its far end when the leg leaves the node) is preloaded into pp2
            // for the reducing path, which writes the branch pipe up to it.
            if (eL_ID_Bran == eL_ID)
            {
                // Reached when the chosen branch id equals eL_ID. In that case pp3 takes leg 3's
                // EL_TO point instead of pp2 taking leg 2's.
                cOOR_TBL_Bran = (from r in PCF_COOR_TBLs
                                 where r.COOR_NODE == eL_TBL3.EL_TO
                                 select r).First();
                pp3 = new Point3D(cOOR_TBL_Bran.COOR_X, cOOR_TBL_Bran.COOR_Y, cOOR_TBL_Bran.COOR_Z);
            }
            else
            {
                cOOR_TBL1_Bran = (from r in PCF_COOR_TBLs
                                  where r.COOR_NODE == eL_TBL2.EL_TO
                                  select r).First();
                pp2 = new Point3D(cOOR_TBL1_Bran.COOR_X, cOOR_TBL1_Bran.COOR_Y, cOOR_TBL1_Bran.COOR_Z);
            }


            // continue_type starts at 3, the value that leads to the three-leg path. The steps
            // below may set it to 1, 2 or 5, and several later checks can force it back to 3.
            int continue_type = 3;
            // The CII_SIFS_TBLs row must match both the element's EL_REF_FID and its
            // EL_REF_LINENO.
            var t_sifTBL = (from r in CII_SIFS_TBLs
                            where r.SIFS_REF_FID == eL_TBL.EL_REF_FID && r.SIFS_REF_LINENO == eL_TBL.EL_REF_LINENO
                            select r).FirstOrDefault();
            if (t_sifTBL != null)
            {
                // Its typecode is taken only if it is 1, 2 or 5 and a branch id was found. Any
                // other code becomes 2 when the element has rows in PCF_SEGM_TBLs, and otherwise
                // stays 3.
                if ((t_sifTBL.SIFS_REF_TYPECODE == 1 || t_sifTBL.SIFS_REF_TYPECODE == 2 || t_sifTBL.SIFS_REF_TYPECODE == 5) && (eL_ID_Bran != 0))
                {
                    continue_type = t_sifTBL.SIFS_REF_TYPECODE;
                }
                else
                {
                    if ((from r in PCF_SEGM_TBLs
                         where r.EL_ID == eL_TBL.EL_ID
                         select r).Any())
                    {
                        continue_type = 2;
                    }
                }
            }
            else
            {
                // Without a CII_SIFS_TBLs row, the first CONTINUATION_TBLs row with the same FID
                // supplies the code, and that code may be any value.
                var n_itbl = (from r in CONTINUATION_TBLs
                              where r.CONTI_REF_FID == eL_TBL.EL_REF_FID
                              select r).FirstOrDefault();
                if (n_itbl != null)
                {
                    continue_type = n_itbl.CONTI_TYPECODE;
                }
                else
                {
                    // When neither table has a row, the code defaults to 2.
                    continue_type = 2;
                }
            }
            if (continue_type != 3)
            {
                // An |dot| above 0.5 between legs 1 and 3 means, for unit vectors, that they meet
                // at less than 60 degrees. Such a pair reverts to 3.
                if ((eL_TBL1.EL_REF_VX * eL_TBL3.EL_REF_VX + eL_TBL1.EL_REF_VY * eL_TBL3.EL_REF_VY + eL_TBL1.EL_REF_VZ * eL_TBL3.EL_REF_VZ).Abs() > 0.5)
                {
                    continue_type = 3;
                }
            }
            // After this line, any value other than 3 implies cancel_Bran is false. The legs then
            // come from the second branch, so leg 1 is eL_ID itself.
            if (continue_type != 3 && cancel_Bran)
                continue_type = 3;

            if (continue_type != 3)
            {
                // Legs 1 and 2 must have equal EL_OD values, compared as doubles, or the type
                // reverts to 3.
                if (eL_TBL1.EL_OD != eL_TBL2.EL_OD)
                    continue_type = 3;
            }

            // For this licensed company, C2ISOGenCase 1, 3 or 5 always leads to the three-leg
            // path.
            if (MyLicense.Company == Companies.GARNEMEX)
            {

                if ((C2ISOGenCase == 1 || C2ISOGenCase == 3 || C2ISOGenCase == 5) && continue_type != 3)
                {
                    continue_type = 3;
                }
            }

            // fid_1 and nn_bseg are set by whichever path writes the tee row, and the nODEs_B step
            // at the end reads them. is_NotWTEE records that the single-row path wrote its row.
            int fid_1 = 0;
            int nn_bseg = 0;
            bool is_NotWTEE = false;

            // Only codes 1, 2 and 5 enter the single-row path. Any other code, for example a
            // continuation code of 4, goes to the three-leg path.
            if (continue_type == 1 || continue_type == 2 || continue_type == 5)
            {
                // When legs 1 and 2 have different EL_REF_FID values, the three-leg path is used
                // instead.
                if (eL_TBL1.EL_REF_FID != eL_TBL2.EL_REF_FID)
                    continue_type = 3;
                else
                {
                    // tL is leg 3's length. oPF is the offset from the tee point: half of leg 1's
                    // OD plus 10/convF. With OD 168.3 and convF 1, oPF is 84.15 + 10 = 94.15.
                    tL = (MyFunctions.Len(eL_TBL3.EL_DX, eL_TBL3.EL_DY, eL_TBL3.EL_DZ));
                    oPF = (eL_TBL1.EL_OD / 2 + 10/convF);
                    // jNode is leg 3's end away from the tee node, whichever way leg 3 runs.
                    int jNode = (eL_TBL3.EL_TO == tEENode) ? eL_TBL3.EL_FROM : eL_TBL3.EL_TO;
                    // Leg 3 is split when it is longer than both oPF and leg 1's full OD, when its
                    // far end is another tee or cross node, or when EL_BENDAUX is positive.
                    // Otherwise the code tries to absorb it whole.
                    if (((tL > oPF && tL > (eL_TBL1.EL_OD)) || (_tEENodes.Contains(jNode) || _crossNodes.Contains(jNode))) || eL_TBL3.EL_BENDAUX > 0)
                    {
                        newNode += 10;
                        nn_3 = newNode;
                        // This clamp only takes effect when the split was forced by the tee, cross
                        // or bend test; the new node then sits at mid-leg.
                        if (oPF > tL)
                            oPF = 0.5 * tL;
                        // The new point lies oPF along leg 3 from the tee point. It moves against
                        // EL_REF_V when the leg ends at the tee and with EL_REF_V when the leg
                        // starts there. The tee end is renumbered to nn_3, so the row now runs
                        // between nn_3 and jNode.
                        if (eL_TBL3.EL_TO == tEENode)
                        {
                            p3 = new Point3D(pt_ref.X - oPF * eL_TBL3.EL_REF_VX
                                , pt_ref.Y - oPF * eL_TBL3.EL_REF_VY
                                , pt_ref.Z - oPF * eL_TBL3.EL_REF_VZ);
                            eL_TBL3.EL_TO = nn_3;
                        }
                        else
                        {
                            p3 = new Point3D(pt_ref.X + oPF * eL_TBL3.EL_REF_VX
                                , pt_ref.Y + oPF * eL_TBL3.EL_REF_VY
                                , pt_ref.Z + oPF * eL_TBL3.EL_REF_VZ);
                            eL_TBL3.EL_FROM = nn_3;
                        }
                        // The remaining length, tL - oPF along EL_REF_V, becomes the new extent. A
                        // leg 500 long with oPF 94.15 keeps 405.85.
                        eL_TBL3.EL_DX = (tL - oPF) * eL_TBL3.EL_REF_VX;
                        eL_TBL3.EL_DY = (tL - oPF) * eL_TBL3.EL_REF_VY;
                        eL_TBL3.EL_DZ = (tL - oPF) * eL_TBL3.EL_REF_VZ;

                        // The new node needs a coordinate row, because later lookups in
                        // PCF_COOR_TBLs call First() on node numbers.
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = nn_3
                            ,
                            COOR_X = p3.X
                            ,
                            COOR_Y = p3.Y
                            ,
                            COOR_Z = p3.Z
                        });
                        is_NotWTEE = true;
                    }
                    else
                    {
                        // A short leg 3 is absorbed only if another element at jNode carries the
                        // same EL_REF_FID as eL_TBL. The first such row gives leg 3 its OD, line
                        // attributes and insulation spec.
                        var eL_TBL3_T = (from r in PCF_EL_TBLs
                                         where r.EL_ID != eL_TBL3.EL_ID && (r.EL_FROM == jNode || r.EL_TO == jNode)
                                         && r.EL_REF_FID == eL_TBL.EL_REF_FID
                                         select r).FirstOrDefault();
                        if (eL_TBL3_T != null)
                        {
                            // Leg 3 is marked unavailable, and its far end jNode is reused as
                            // nn_3, so no node is added.
                            eL_TBL3.EL_RBAUX = 0;
                            eL_TBL3.EL_OD = eL_TBL3_T.EL_OD;
                            eL_TBL3.EL_REF_AVAIL = false;
                            nn_3 = jNode;
                            CII_COOR_TBL cOOR_TBL;
                            CII_COOR_TBL cOOR_TBL1;
                            // Both branches read the point of jNode, the far end of leg 3.
                            if (eL_TBL3.EL_TO == tEENode)
                            {
                                cOOR_TBL = (from r in PCF_COOR_TBLs
                                            where r.COOR_NODE == eL_TBL3.EL_FROM
                                            select r).First();
                                p3 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                            }
                            else
                            {
                                cOOR_TBL1 = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL3.EL_TO
                                             select r).First();
                                p3 = new Point3D(cOOR_TBL1.COOR_X, cOOR_TBL1.COOR_Y, cOOR_TBL1.COOR_Z);
                            }
                            eL_TBL3.EL_REF_FID = eL_TBL3_T.EL_REF_FID;
                            eL_TBL3.EL_REF_AREA = eL_TBL3_T.EL_REF_AREA;
                            eL_TBL3.EL_REF_LINENO = eL_TBL3_T.EL_REF_LINENO;
                            eL_TBL3.EL_REF_PIPESPEC = eL_TBL3_T.EL_REF_PIPESPEC;
                            eL_TBL3.EL_INSULSPEC = eL_TBL3_T.EL_INSULSPEC;
                            is_NotWTEE = true;
                        }
                        else
                        {
                            // With no matching neighbour the single-row path is dropped, and the
                            // three-leg path runs on the legs, none of which was edited.
                            continue_type = 3;
                        }
                    }
                    // id1 and id2 are size labels for legs 1 and 3. The row runs from the tee
                    // point to p3 and carries continue_type, and its attributes come from leg 1,
                    // which is eL_ID here.
                    if (is_NotWTEE)
                    {
                        string id1 = pCF_NPS_SHOW(eL_TBL1.EL_REF_PSIZE, eL_TBL1.EL_OD);
                        id2 = pCF_NPS_SHOW(eL_TBL3.EL_REF_PSIZE, eL_TBL3.EL_OD);
                        fid_1 = eL_TBL1.EL_REF_FID;
                        string p_1 = eL_TBL1.EL_REF_AREA, l_1 = eL_TBL1.EL_REF_LINENO, r_1 = eL_TBL1.EL_REF_PIPESPEC, i_1 = eL_TBL1.EL_INSULSPEC;
                        nn_bseg = eL_TBL1.EL_REF_SEGNO;
                        sOUR_COMP_NO++;
                        TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref sOUR_COMP_NO, ref rowN, p_1, l_1, r_1, i_1, fid_1, tEENode, nn_3, id1, id2, pt_ref, p3, is_EQ, continue_type);
                        // Back-to-back tees write no pipe row. Otherwise a pipe row is written
                        // only when eL_ID is leg 2 or leg 3 and still available; leg 2's row ends
                        // at the pp2 point loaded before the type checks.
                        if (!isBacktoBackTEE)
                        {
                            if ((eL_ID == eL_TBL2.EL_ID) && (eL_TBL2.EL_REF_AVAIL))
                            {
                                sOUR_COMP_NO++;
                                TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL2.EL_REF_AREA, eL_TBL2.EL_REF_LINENO, eL_TBL2.EL_REF_PIPESPEC, eL_TBL2.EL_INSULSPEC
                                    , eL_TBL2.EL_REF_FID, eL_TBL2.EL_FROM, eL_TBL2.EL_TO, id1, pt_ref, pp2, is_EQ);
                            }
                            else if ((eL_ID == eL_TBL3.EL_ID) && (eL_TBL3.EL_REF_AVAIL))
                            {
                                sOUR_COMP_NO++;
                                TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL3.EL_REF_AREA, eL_TBL3.EL_REF_LINENO, eL_TBL3.EL_REF_PIPESPEC, eL_TBL3.EL_INSULSPEC
                                    , eL_TBL3.EL_REF_FID, eL_TBL3.EL_FROM, eL_TBL3.EL_TO, id2, p3, pp3, is_EQ);
                            }
                        }
                    }
                }
            }
            // Three-leg path. Each leg in turn is either shortened by a new node near the tee or
            // consumed whole, and ppN keeps its far-end point for a later pipe row.
            if (!is_NotWTEE)
            {
                // Leg 1's length comes from EL_LEN. Legs 2 and 3 use the length of their EL_DX,
                // EL_DY, EL_DZ vectors.
                tL = eL_TBL1.EL_LEN;

                // Leg 1's far end is EL_FROM when the leg ends at the tee, and EL_TO otherwise.
                if (eL_TBL1.EL_TO == tEENode)
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL1.EL_FROM
                                             select r).First();
                    pp1 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                else
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL1.EL_TO
                                             select r).First();
                    pp1 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                // A leg is split when it is longer than 1.2 times its OD, when both its ends are
                // tee or cross nodes, or when EL_BENDAUX is positive. For example, with OD 100 any
                // leg longer than 120 is split.
                if (((tL > eL_TBL1.EL_OD * 1.2) || ((_tEENodes.Contains(eL_TBL1.EL_FROM) || _crossNodes.Contains(eL_TBL1.EL_FROM)) && (_tEENodes.Contains(eL_TBL1.EL_TO) || _crossNodes.Contains(eL_TBL1.EL_TO)))) || eL_TBL1.EL_BENDAUX > 0)
                {
                    // The offset is 50/convF for legs longer than 100/convF, and half the leg
                    // otherwise. With convF 1, a leg of 300 keeps 250, and a leg of 80 is split at
                    // 40.
                    if (tL > 100/convF)
                        oPF = 50 / convF;
                    else
                        oPF = 0.5 * tL;
                    // newNode is raised before use, so each inserted node gets a number 10 above
                    // the one before it.
                    newNode += 10;
                    nn_1 = newNode;
                    if (eL_TBL1.EL_TO == tEENode)
                    {
                        eL_TBL1.EL_TO = nn_1;
                        p1 = new Point3D(pt_ref.X - oPF * eL_TBL1.EL_REF_VX, pt_ref.Y - oPF * eL_TBL1.EL_REF_VY, pt_ref.Z - oPF * eL_TBL1.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL1.EL_FROM = nn_1;
                        p1 = new Point3D(pt_ref.X + oPF * eL_TBL1.EL_REF_VX, pt_ref.Y + oPF * eL_TBL1.EL_REF_VY, pt_ref.Z + oPF * eL_TBL1.EL_REF_VZ);
                    }
                    // The leg keeps tL minus the offset, measured along EL_REF_V from the new
                    // node.
                    eL_TBL1.EL_DX = (tL - oPF.Abs()) * eL_TBL1.EL_REF_VX;
                    eL_TBL1.EL_DY = (tL - oPF.Abs()) * eL_TBL1.EL_REF_VY;
                    eL_TBL1.EL_DZ = (tL - oPF.Abs()) * eL_TBL1.EL_REF_VZ;

                    PCF_COOR_TBLs.Add(new CII_COOR_TBL
                    {
                        COOR_NODE = nn_1
                        ,
                        COOR_X = p1.X
                        ,
                        COOR_Y = p1.Y
                        ,
                        COOR_Z = p1.Z
                    });
                }
                else
                {
                    // A short leg whose ends are not both tee or cross nodes is consumed. Its far
                    // node becomes nn_1, p1 is that node's point, and setting EL_REF_AVAIL to
                    // false keeps it out of the pipe-row checks below.
                    if (eL_TBL1.EL_TO == tEENode)
                    {
                        nn_1 = eL_TBL1.EL_FROM;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL1.EL_FROM
                                                 select r).First();
                        p1 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }
                    else
                    {
                        nn_1 = eL_TBL1.EL_TO;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL1.EL_TO
                                                 select r).First();
                        p1 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }

                    eL_TBL1.EL_REF_AVAIL = false;
                }
                // Leg 2 follows the same split-or-consume rule, but tests EL_FROM instead of
                // EL_TO. A leg leaving the tee therefore gets its new point at +oPF along
                // EL_REF_V.
                tL = MyFunctions.Len(eL_TBL2.EL_DX, eL_TBL2.EL_DY, eL_TBL2.EL_DZ);
                if (eL_TBL2.EL_FROM == tEENode)
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL2.EL_TO
                                             select r).First();
                    pp2 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                else
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL2.EL_FROM
                                             select r).First();
                    pp2 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                if (((tL > eL_TBL2.EL_OD * 1.2) || ((_tEENodes.Contains(eL_TBL2.EL_TO) || _crossNodes.Contains(eL_TBL2.EL_TO)) && (_tEENodes.Contains(eL_TBL2.EL_FROM) || _crossNodes.Contains(eL_TBL2.EL_FROM)))) || eL_TBL2.EL_BENDAUX > 0)
                {
                    if (tL > 100/convF)
                        oPF = 50/convF;
                    else
                        oPF = 0.5 * tL;
                    newNode += 10;
                    nn_2 = newNode;
                    if (eL_TBL2.EL_FROM == tEENode)
                    {
                        eL_TBL2.EL_FROM = nn_2;
                        p2 = new Point3D(pt_ref.X + oPF * eL_TBL2.EL_REF_VX, pt_ref.Y + oPF * eL_TBL2.EL_REF_VY, pt_ref.Z + oPF * eL_TBL2.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL2.EL_TO = nn_2;
                        p2 = new Point3D(pt_ref.X - oPF * eL_TBL2.EL_REF_VX, pt_ref.Y - oPF * eL_TBL2.EL_REF_VY, pt_ref.Z - oPF * eL_TBL2.EL_REF_VZ);
                    }
                    eL_TBL2.EL_DX = (tL - oPF.Abs()) * eL_TBL2.EL_REF_VX;
                    eL_TBL2.EL_DY = (tL - oPF.Abs()) * eL_TBL2.EL_REF_VY;
                    eL_TBL2.EL_DZ = (tL - oPF.Abs()) * eL_TBL2.EL_REF_VZ;

                    PCF_COOR_TBLs.Add(new CII_COOR_TBL
                    {
                        COOR_NODE = nn_2
                        ,
                        COOR_X = p2.X
                        ,
                        COOR_Y = p2.Y
                        ,
                        COOR_Z = p2.Z
                    });
                }
                else
                {
                    if (eL_TBL2.EL_FROM == tEENode)
                    {
                        nn_2 = eL_TBL2.EL_TO;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL2.EL_TO
                                                 select r).First();
                        p2 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }
                    else
                    {
                        nn_2 = eL_TBL2.EL_FROM;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL2.EL_FROM
                                                 select r).First();
                        p2 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }

                    eL_TBL2.EL_REF_AVAIL = false;
                }
                // Leg 3 follows the same rule as leg 2.
                tL = MyFunctions.Len(eL_TBL3.EL_DX, eL_TBL3.EL_DY, eL_TBL3.EL_DZ);
                if (eL_TBL3.EL_FROM == tEENode)
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL3.EL_TO
                                             select r).First();
                    pp3 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                else
                {
                    CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                             where r.COOR_NODE == eL_TBL3.EL_FROM
                                             select r).First();
                    pp3 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                }
                if (((tL > eL_TBL3.EL_OD * 1.2) || ((_tEENodes.Contains(eL_TBL3.EL_TO) || _crossNodes.Contains(eL_TBL3.EL_TO)) && (_tEENodes.Contains(eL_TBL3.EL_FROM) || _crossNodes.Contains(eL_TBL3.EL_FROM)))) || eL_TBL3.EL_BENDAUX > 0)
                {
                    if (tL > 100 / convF)
                        oPF = 50 / convF;
                    else
                        oPF = 0.5 * tL;
                    newNode += 10;
                    nn_3 = newNode;
                    if (eL_TBL3.EL_FROM == tEENode)
                    {
                        eL_TBL3.EL_FROM = nn_3;
                        p3 = new Point3D(pt_ref.X + oPF * eL_TBL3.EL_REF_VX, pt_ref.Y + oPF * eL_TBL3.EL_REF_VY, pt_ref.Z + oPF * eL_TBL3.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL3.EL_TO = nn_3;
                        p3 = new Point3D(pt_ref.X - oPF * eL_TBL3.EL_REF_VX, pt_ref.Y - oPF * eL_TBL3.EL_REF_VY, pt_ref.Z - oPF * eL_TBL3.EL_REF_VZ);
                    }
                    eL_TBL3.EL_DX = (tL - oPF.Abs()) * eL_TBL3.EL_REF_VX;
                    eL_TBL3.EL_DY = (tL - oPF.Abs()) * eL_TBL3.EL_REF_VY;
                    eL_TBL3.EL_DZ = (tL - oPF.Abs()) * eL_TBL3.EL_REF_VZ;

                    PCF_COOR_TBLs.Add(new CII_COOR_TBL
                    {
                        COOR_NODE = nn_3
                        ,
                        COOR_X = p3.X
                        ,
                        COOR_Y = p3.Y
                        ,
                        COOR_Z = p3.Z
                    });
                }
                else
                {
                    if (eL_TBL3.EL_FROM == tEENode)
                    {
                        nn_3 = eL_TBL3.EL_TO;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL3.EL_TO
                                                 select r).First();
                        p3 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }
                    else
                    {
                        nn_3 = eL_TBL3.EL_FROM;
                        CII_COOR_TBL cOOR_TBL = (from r in PCF_COOR_TBLs
                                                 where r.COOR_NODE == eL_TBL3.EL_FROM
                                                 select r).First();
                        p3 = new Point3D(cOOR_TBL.COOR_X, cOOR_TBL.COOR_Y, cOOR_TBL.COOR_Z);
                    }

                    eL_TBL3.EL_REF_AVAIL = false;
                }

                // The three-leg row takes its line attributes from leg 1 by default.
                string id1 = pCF_NPS_SHOW(eL_TBL1.EL_REF_PSIZE, eL_TBL1.EL_OD);
                id2 = pCF_NPS_SHOW(eL_TBL2.EL_REF_PSIZE, eL_TBL2.EL_OD);
                id3 = pCF_NPS_SHOW(eL_TBL3.EL_REF_PSIZE, eL_TBL3.EL_OD);
                fid_1 = eL_TBL1.EL_REF_FID;
                string p_1 = eL_TBL1.EL_REF_AREA, l_1 = eL_TBL1.EL_REF_LINENO, r_1 = eL_TBL1.EL_REF_PIPESPEC, i_1 = eL_TBL1.EL_INSULSPEC;
                nn_bseg = eL_TBL1.EL_REF_SEGNO;
                // When legs 2 and 3 share an FID that leg 1 lacks, leg 2's FID and line attributes
                // are used instead. nn_bseg still comes from leg 1.
                if (eL_TBL2.EL_REF_FID != eL_TBL1.EL_REF_FID)
                {
                    if (eL_TBL2.EL_REF_FID == eL_TBL3.EL_REF_FID)
                    {
                        fid_1 = eL_TBL2.EL_REF_FID;
                        p_1 = eL_TBL2.EL_REF_AREA;
                        l_1 = eL_TBL2.EL_REF_LINENO;
                        r_1 = eL_TBL2.EL_REF_PIPESPEC;
                        i_1 = eL_TBL2.EL_INSULSPEC;
                        nn_bseg = eL_TBL1.EL_REF_SEGNO;
                    }
                }
                // The row receives the tee node, the three leg nodes, their points and their size
                // labels.
                sOUR_COMP_NO++;
                TableFill_SOURCE_TBL_for_C2PCF_WTEE(sOUR_COMP_NO, ref rowN, p_1, l_1, r_1, i_1, fid_1, tEENode, nn_1, nn_2, nn_3, id1, id2, id3, pt_ref, p1, p2, p3, is_EQ);

                if (!isBacktoBackTEE)
                {
                    // eL_TBL is the same row object as whichever leg is eL_ID. If that leg was
                    // consumed above, this reads false and no pipe row follows.
                    if (eL_TBL.EL_REF_AVAIL)
                    {
                        sOUR_COMP_NO++;
                        // The pipe row for eL_ID runs from its new node point pN to its far-end
                        // point ppN.
                        if (eL_TBL1.EL_ID == eL_ID && eL_TBL1.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL1.EL_REF_AREA, eL_TBL1.EL_REF_LINENO, eL_TBL1.EL_REF_PIPESPEC, eL_TBL1.EL_INSULSPEC
                            , eL_TBL1.EL_REF_FID, eL_TBL1.EL_FROM, eL_TBL1.EL_TO, id1, p1, pp1, is_EQ);
                        }
                        else if (eL_TBL2.EL_ID == eL_ID && eL_TBL2.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL2.EL_REF_AREA, eL_TBL2.EL_REF_LINENO, eL_TBL2.EL_REF_PIPESPEC, eL_TBL2.EL_INSULSPEC
                            , eL_TBL2.EL_REF_FID, eL_TBL2.EL_FROM, eL_TBL2.EL_TO, id2, p2, pp2, is_EQ);
                        }
                        else if (eL_TBL3.EL_ID == eL_ID && eL_TBL3.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL3.EL_REF_AREA, eL_TBL3.EL_REF_LINENO, eL_TBL3.EL_REF_PIPESPEC, eL_TBL3.EL_INSULSPEC
                            , eL_TBL3.EL_REF_FID, eL_TBL3.EL_FROM, eL_TBL3.EL_TO, id3, p3, pp3, is_EQ);
                        }
                    }
                }
            }

            // Once removed, the node no longer counts as a tee end in later Contains checks on
            // _tEENodes.
            _tEENodes.Remove(tEENode);
            // Each nonzero leg node whose leg has an FID different from fid_1 is recorded in
            // nODEs_B with nn_bseg and both FIDs. On the single-row path only nn_3 is set. An
            // absorbed leg 3 carries eL_TBL's FID, which equals fid_1, so it adds nothing.
            if (nn_1 != 0)
            {
                if (eL_TBL1.EL_REF_FID != fid_1)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(nn_1, nn_bseg, fid_1, eL_TBL1.EL_REF_FID));
                }
            }
            if (nn_2 != 0)
            {
                if (eL_TBL2.EL_REF_FID != fid_1)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(nn_2, nn_bseg, fid_1, eL_TBL2.EL_REF_FID));
                }
            }
            if (nn_3 != 0)
            {
                if (eL_TBL3.EL_REF_FID != fid_1)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(nn_3, nn_bseg, fid_1, eL_TBL3.EL_REF_FID));
                }
            }

        }
    }
}
