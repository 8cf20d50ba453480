/*
 * Joins segments whose open ends nearly touch, and connects the open ends of multi-element
 * segments to nearby SIFS reference nodes. Both methods read and change the class's shared tables:
 * REF_SEGM_TBLs, CII_COOR_TBLs, CII_EL_TBLs and CII_SIFS_TBLs. Segments_SEGM_MERGE2_M pairs open
 * ends of the same size class that lie within a unit-dependent tolerance, lines up their
 * directions and hands each pair to Segment_Merge_M at the midpoint. It repeats until a pass finds
 * no pair. Segments_SEGM_CONNECT_UTEE_M reattaches a non-parallel open end to a SIFS node,
 * stretches the touching element across the gap and queues new SIFS rows, which are appended only
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Merges nearby open segment ends pass by pass. Each pass rebuilds the candidate list from
        /// the current tables, because every merge changes the segments and their ends.
        /// </summary>
        private void Segments_SEGM_MERGE2_M()
        {
            Tools.Unit_Ls SMLs = new Tools.Unit_Ls();
            string unit = "";
            int c = 0;
            int i = 0, j = 0;
            double x = 0, y = 0, z = 0;
            string g = "";

            unit = UNITS_CII;
            // These five unit codes use a 6.4 tolerance in mm; any other code uses 0.25 in inches.
            if (unit == "SI-KPA" || unit == "SI-MPA" || unit == "SI-BAR" || unit == "SI-KG" || unit == "MIXED-1") { SMLs = Tools.Unit_Ls.mm; } else { SMLs = Tools.Unit_Ls.inch; }

            do
            {
                // Gathers the open ends, where a type of 0 means the end is free. DIR_FLAG1 is 0
                // when the free end is the segment's end node and 1 when it is the start node.
                // blist is built the same way so the two lists can be crossed.
                var alist = (from r1 in REF_SEGM_TBLs where r1.SEGM_ETYPE == 0 select new { DIR_FLAG1 = 0, SEGMID1 = r1.SEGM_ID, NODE1 = r1.SEGM_ENODE, SIZE1 = r1.SEGM_EPSIZE, VX1 = r1.SEGM_EVX, VY1 = r1.SEGM_EVY, VZ1 = r1.SEGM_EVZ }).Union(
                        (from r1 in REF_SEGM_TBLs where r1.SEGM_STYPE == 0 select new { DIR_FLAG1 = 1, SEGMID1 = r1.SEGM_ID, NODE1 = r1.SEGM_SNODE, SIZE1 = r1.SEGM_SPSIZE, VX1 = r1.SEGM_SVX, VY1 = r1.SEGM_SVY, VZ1 = r1.SEGM_SVZ })
                        );
                var blist = (from r1 in REF_SEGM_TBLs where r1.SEGM_ETYPE == 0 select new { DIR_FLAG2 = 0, SEGMID2 = r1.SEGM_ID, NODE2 = r1.SEGM_ENODE, SIZE2 = r1.SEGM_EPSIZE, VX2 = r1.SEGM_EVX, VY2 = r1.SEGM_EVY, VZ2 = r1.SEGM_EVZ }).Union(
                        (from r2 in REF_SEGM_TBLs where r2.SEGM_STYPE == 0 select new { DIR_FLAG2 = 1, SEGMID2 = r2.SEGM_ID, NODE2 = r2.SEGM_SNODE, SIZE2 = r2.SEGM_SPSIZE, VX2 = r2.SEGM_SVX, VY2 = r2.SEGM_SVY, VZ2 = r2.SEGM_SVZ })
                        );

                // Requiring NODE1 < NODE2 keeps each pair of ends once and never pairs a node with
                // itself. The SEGMID check stops a segment's two ends from pairing with each
                // other.
                var pairs = from a in alist
                            from b in blist
                            where a.NODE1 < b.NODE2 && a.SEGMID1 != b.SEGMID2
                            select new { DIR_FLAG1 = a.DIR_FLAG1, SEGMID1 = a.SEGMID1, NODE1 = a.NODE1, DIR_FLAG2 = b.DIR_FLAG2, SEGMID2 = b.SEGMID2, NODE2 = b.NODE2 };
                // Ends qualify only when they share COOR_REF_PSIZEN and lie under the tolerance.
                // For example, in mm, ends 5 apart merge and ends 7 apart do not. Sorting by
                // distance makes the closest pairs merge first.
                var lines = from c3 in pairs
                            join c4 in CII_COOR_TBLs on c3.NODE1 equals c4.COOR_NODE
                            join c5 in CII_COOR_TBLs on c3.NODE2 equals c5.COOR_NODE
                            where c4.COOR_REF_PSIZEN == c5.COOR_REF_PSIZEN && Tools.MyFunctions.Dis(c4.COOR_X, c4.COOR_Y, c4.COOR_Z, c5.COOR_X, c5.COOR_Y, c5.COOR_Z) < 1 * (SMLs == Tools.Unit_Ls.mm ? 6.4 : 0.25)
                            orderby Tools.MyFunctions.Dis(c4.COOR_X, c4.COOR_Y, c4.COOR_Z, c5.COOR_X, c5.COOR_Y, c5.COOR_Z), c3.DIR_FLAG1
                            select new { DIR_FLAG1 = c3.DIR_FLAG1, SEGMID1 = c3.SEGMID1, NODE1 = c3.NODE1, SEGMID2 = c3.SEGMID2, DIR_FLAG2 = c3.DIR_FLAG2, NODE2 = c3.NODE2, X1 = c4.COOR_X, Y1 = c4.COOR_Y, Z1 = c4.COOR_Z, X2 = c5.COOR_X, Y2 = c5.COOR_Y, Z2 = c5.COOR_Z };

                // The count is taken before any merge, so the loop ends only after a pass that
                // finds no candidate pairs at all.
                c = lines.Count();

                foreach (var r3 in lines)
                {
                    // g records the segment ids merged in this pass as "-id-id-...". If either id
                    // is already there, its segment changed earlier in the pass and this row is
                    // out of date. The pass stops and the candidates are rebuilt. g is cleared
                    // only here, so when the foreach runs to the end its contents carry into the
                    // next pass.
                    if (g.InStr("-" + r3.SEGMID1.ToString() + "-") != 0 || g.InStr("-" + r3.SEGMID2.ToString() + "-") != 0)
                    {
                        g = "";
                        break;
                    }
                    else
                    {
                        if (g == "") { g = "-" + r3.SEGMID1.ToString() + "-" + r3.SEGMID2.ToString() + "-"; }
                        else { g = g + r3.SEGMID1.ToString() + "-" + r3.SEGMID2.ToString() + "-"; }
                    }

                    // The merge point is the midpoint of the two ends. For example, x values of 0
                    // and 6 give 3.
                    x = (r3.X1 + r3.X2) / 2;
                    y = (r3.Y1 + r3.Y2) / 2;
                    z = (r3.Z1 + r3.Z2) / 2;

                    i = r3.SEGMID1;
                    j = r3.SEGMID2;

                    // Segment_Reverse_M is called so that segment i ends at the junction and
                    // segment j starts there, before Segment_Merge_M joins i followed by j.
                    if (r3.DIR_FLAG1 != 0) { Segment_Reverse_M(i); }
                    if (r3.DIR_FLAG2 != 1) { Segment_Reverse_M(j); }

                    Segment_Merge_M(i, j, x, y, z);
                }
            } while (c != 0);
        }   //2019.01.15


        /// <summary>
        /// Links open ends of segments that have more than one element to SIFS reference nodes
        /// lying within 0.55 times the element OD. It reverses no direction; it only rewires nodes,
        /// lengthens an element and adds SIFS rows.
        /// </summary>
        private void Segments_SEGM_CONNECT_UTEE_M()
        {
            double SMEL_DIS = 0;             // 구간의 직관 길이
            double SMEL_NEW_DIS = 0;         // 구간의 직관 + 연결된 부분의 길이

            // New SIFS rows are held here and kept out of CII_SIFS_TBLs while rs4_3, which reads
            // that table, is still being enumerated.
            List<Tools.CII_SIFS_TBL> SMSIFS = new List<Tools.CII_SIFS_TBL>();

            int li;
            int EL_IDs = 0;
            int SIFS_IDs = 0;
            double EL_OD = 0;

            //---------------------------------------------------------------------------//
            // segment ref 중에 열린 끝점이며 엘리먼트 수가 1보다 큰 segment
            //---------------------------------------------------------------------------//
            var rs1_3 = from r1 in REF_SEGM_TBLs
                        where r1.SEGM_STYPE == 0 & r1.SEGM_NUMEL > 1
                        select new { gubun = 0, SEGMID = r1.SEGM_ID, NODE = r1.SEGM_SNODE, VX = r1.SEGM_SVX, VY = r1.SEGM_SVY, VZ = r1.SEGM_SVZ };

            // gubun is 0 for a free start node and 1 for a free end node. The switch below uses it
            // to choose which end to rewire.
            rs1_3 = rs1_3.Union(
                        from r2 in REF_SEGM_TBLs
                        where r2.SEGM_ETYPE == 0 & r2.SEGM_NUMEL > 1
                        select new { gubun = 1, SEGMID = r2.SEGM_ID, NODE = r2.SEGM_ENODE, VX = r2.SEGM_EVX, VY = r2.SEGM_EVY, VZ = r2.SEGM_EVZ });

            //----------------------------------------------------------------------------//
            // 엘리먼트의 FROM, TO 노드별 OD와 방향 벡터 구함
            //----------------------------------------------------------------------------//
            var rs2_3 = from r1 in CII_EL_TBLs
                        where r1.EL_REF_BRAN == 0    //2020.07.13.추가
                        select new { NODE = r1.EL_FROM, OD = r1.EL_OD, VX = r1.EL_REF_VX, VY = r1.EL_REF_VY, VZ = r1.EL_REF_VZ };
            // Both endpoints of each element with EL_REF_BRAN 0 are listed, each with the
            // element's OD and direction vector.
            rs2_3 = rs2_3.Union(
                from r2 in CII_EL_TBLs
                where r2.EL_REF_BRAN == 0    //2020.07.13.추가
                select new { NODE = r2.EL_TO, OD = r2.EL_OD, VX = r2.EL_REF_VX, VY = r2.EL_REF_VY, VZ = r2.EL_REF_VZ }
                );
            //----------------------------------------------------------------------------//
            // 노드별 좌표
            //----------------------------------------------------------------------------//
            var rs3 = from r in CII_COOR_TBLs select new { NODE = r.COOR_NODE, X = r.COOR_X, Y = r.COOR_Y, Z = r.COOR_Z };
            //----------------------------------------------------------------------------//
            // SIFS 참조 노드의 OD, 방향 벡터, 좌표 구함
            //----------------------------------------------------------------------------//
            var rs1_3_3 = from r1 in CII_SIFS_TBLs
                          join r2 in rs2_3 on r1.SIFS_REF_NODE equals r2.NODE
                          join r3 in CII_COOR_TBLs on r1.SIFS_REF_NODE equals r3.COOR_NODE
                          select new
                          {
                              // Each SIFS reference node gets the OD and direction of the elements
                              // that touch it, along with its coordinates. A node shared by
                              // elements with different values yields one row per distinct
                              // combination.
                              EL_OD = r2.OD, VX2 = r2.VX, VY2 = r2.VY, VZ2 = r2.VZ,
                              NODE2 = r3.COOR_NODE, X2 = r3.COOR_X, Y2 = r3.COOR_Y, Z2 = r3.COOR_Z
                          };

            //---------------------------------------------------------------------------//
            // 서로 다른 노드이며 두 좌표 간 거리가 OD*0.55보다 작은 조합
            //---------------------------------------------------------------------------//
            var rs4_3 = from r1 in rs1_3
                        join r2 in rs3 on r1.NODE equals r2.NODE
                        from r3 in rs1_3_3
                        where r2.NODE != r3.NODE2 & Tools.MyFunctions.Dis(r2.X, r2.Y, r2.Z, r3.X2, r3.Y2, r3.Z2) < 0.55 * r3.EL_OD //2020.07.13 수정
                        select new
                        {
                            // For example, with an OD of 100, an open end qualifies when it lies
                            // closer than 55 to a different SIFS node.
                            SEGM_ID = r1.SEGMID, DIR = r1.gubun, VX1 = r1.VX, VY1 = r1.VY, VZ1 = r1.VZ,
                            NODE1 = r2.NODE, X1 = r2.X, Y1 = r2.Y, Z1 = r2.Z,
                            NODE2 = r3.NODE2, VX2 = r3.VX2, VY2 = r3.VY2, VZ2 = r3.VZ2, X2 = r3.X2, Y2 = r3.Y2, Z2 = r3.Z2
                        };
            foreach (var rsr1 in rs4_3)
            {
                double MATH_ABS = 0;

                Tools.REF_SEGM_TBL rsr2;
                Tools.CII_EL_TBL rsr3;

                //--------------------------------------------------------//
                // 구간 벡터와 연결된 vector의 내적 절대값이 0.99보다 작은 경우 (평행하지 않은 경우)
                //--------------------------------------------------------//
                #region reverseEnd
                MATH_ABS = Math.Abs(rsr1.VX1 * rsr1.VX2 + rsr1.VY1 * rsr1.VY2 + rsr1.VZ1 * rsr1.VZ2);
                // A dot product near 1 means the two directions run parallel, assuming the vectors
                // are unit length. Only ends meeting the reference direction at an angle are
                // connected.
                if (MATH_ABS < 0.99)
                {

                    //--------------------------------------------------------//
                    // 해당 Segment의 SNODE, ENODE값 생성
                    //--------------------------------------------------------//
                    rsr2 = (from r1 in REF_SEGM_TBLs
                            where r1.SEGM_ID == rsr1.SEGM_ID
                            select r1).FirstOrDefault();

                    if (rsr2 != null)
                    {
                        // The free end now points at the SIFS node and is given type 1. It then
                        // drops out of the open-end filters, which require type 0.
                        switch (rsr1.DIR)
                        {
                            case 0:
                                rsr2.SEGM_SNODE = rsr1.NODE2;
                                rsr2.SEGM_STYPE = 1;
                                break;
                            default:
                                rsr2.SEGM_ENODE = rsr1.NODE2;
                                rsr2.SEGM_ETYPE = 1;
                                break;
                        }
                        // The memo holds node numbers wrapped as "-n-". The old node is swapped
                        // for the new one so that the memo matches SNODE and ENODE.
                        rsr2.SEGM_MEMO = rsr2.SEGM_MEMO.Replace("-" + rsr1.NODE1.ToString() + "-", "-" + rsr1.NODE2.ToString() + "-");
                    }

                    //--------------------------------------------------------//
                    // 배관엘리먼트 의 FROM(또는 TO) 컬럼 노드를 연결된 노드값으로 수정
                    //--------------------------------------------------------//
                    rsr3 = (from r1 in CII_EL_TBLs
                            where r1.EL_FROM == rsr1.NODE1 || r1.EL_TO == rsr1.NODE1
                            select r1).FirstOrDefault();

                    // Only the first element that touches the old node is rewired. EL_IDs and
                    // EL_OD keep their last values when no element is found, and the new SIFS row
                    // uses those values.
                    if (rsr3 != null)
                    {
                        EL_IDs = rsr3.EL_ID;
                        EL_OD = rsr3.EL_OD;

                        if (rsr3.EL_FROM == rsr1.NODE1)
                        {
                            rsr3.EL_FROM = rsr1.NODE2;
                        }
                        else
                        {
                            rsr3.EL_TO = rsr1.NODE2;
                        }

                        //--------------------------------------------------------//
                        // computing x,y,z length
                        //--------------------------------------------------------//
                        SMEL_DIS = Tools.MyFunctions.Len(rsr3.EL_DX, rsr3.EL_DY, rsr3.EL_DZ);   //구간의 직관길이
                        // The new length is the element's own length plus the gap it now spans to
                        // the SIFS node.
                        SMEL_NEW_DIS = SMEL_DIS + Tools.MyFunctions.Dis(rsr1.X1, rsr1.Y1, rsr1.Z1, rsr1.X2, rsr1.Y2, rsr1.Z2);  //구간길이 + 연결부분의 길이.

                        // Scaling all three components by the same ratio keeps the direction and
                        // stretches the length. For example, a length of 100 with a gap of 20
                        // gives a ratio of 1.2, so a DX of 100 becomes 120.
                        rsr3.EL_DX = SMEL_NEW_DIS / SMEL_DIS * rsr3.EL_DX;
                        rsr3.EL_DY = SMEL_NEW_DIS / SMEL_DIS * rsr3.EL_DY;
                        rsr3.EL_DZ = SMEL_NEW_DIS / SMEL_DIS * rsr3.EL_DZ;

                        // Setting EL_REF_BRAN to 1 takes this element out of the EL_REF_BRAN == 0
                        // filter in rs2_3.
                        rsr3.EL_REF_BRAN = 1;
                    }

                    // The id is computed from the table before the new rows are added, so the
                    // entries already queued in this call are counted to keep each id distinct.
                    // Max throws if CII_SIFS_TBLs is empty.
                    SIFS_IDs = CII_SIFS_TBLs.Max(r => r.SIFS_ID) + 1 + SMSIFS.Count;

                    // The new row records the SIFS node as its reference and the rewired element
                    // as its branch. It uses type code 2 and component number -1.
                    SMSIFS.Add(new Tools.CII_SIFS_TBL());
                    SMSIFS[SMSIFS.Count - 1].SIFS_ID = SIFS_IDs;
                    SMSIFS[SMSIFS.Count - 1].SIFS_REF_NODE = rsr1.NODE2;
                    SMSIFS[SMSIFS.Count - 1].SIFS_BR_ELID = EL_IDs;
                    SMSIFS[SMSIFS.Count - 1].SIFS_BR_OD = EL_OD;
                    SMSIFS[SMSIFS.Count - 1].SIFS_REF_TYPECODE = 2;
                    SMSIFS[SMSIFS.Count - 1].SIFS_COMP_NO = -1;
                }
                #endregion
            }

            // The queued rows are added only after rs4_3 has been fully enumerated.
            if (SMSIFS.Count > 0)
            {
                for (li = 0; li < SMSIFS.Count; li++)
                {
                    CII_SIFS_TBLs.Add(SMSIFS[li]);
                }
            }
        }
    }
}
