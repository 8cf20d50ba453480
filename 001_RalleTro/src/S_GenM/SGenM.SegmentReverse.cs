/*
 * Edits segment records in REF_SEGM_TBLs in place and keeps the element rows in CII_EL_TBLs and
 * the node coordinates in CII_COOR_TBLs in step with them. Segment_Reverse_M flips a segment's
 * direction: its memo order, its end data and vectors, and every element tagged with it. With the
 * dummy flag it also re-aims bends reached through header-type-19 segments. Segment_Merge_M
 * appends a second segment to a first, moves its elements over and may reverse the result. It then
 * folds the two seam nodes into one. CONNECT_Compare_conn1_Bigger_conn2_M compares
 * underscore-separated numbers by packing them into one decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {

        /// <summary>
        /// All queries read the shared tables and change rows in place. When no segment has
        /// sEGM_ID, sEGM_MEMO stays empty, so the dummy pass matches nothing, but elements tagged
        /// with the ID are still flipped.
        /// </summary>
        private void Segment_Reverse_M(int sEGM_ID, bool dummyProcess)
        {
            // Me.CII_EL_TBL, Me.CII_COOR_TBL, Me.RE_SEGMENT_TBL

            string sEGM_MEMO = "";
            int sTARTELEMENT = 0;
            double X = 0, Y = 0, Z = 0;

            int eLBOW_NODE = 0;
            int sEGM_ID_DUM = 0;

            bool vERTICAL_REF_EXIST = false;
            double L = 0;

            var query = from r in REF_SEGM_TBLs // REF_SEGM_TBL
                        where r.SEGM_ID == sEGM_ID
                        select r;

            REF_SEGM_TBL r1 = query.FirstOrDefault();
            if (r1 != null)
            {

                sEGM_MEMO = r1.SEGM_MEMO; // 「-」を挿入して記録したMEMO
                // The memo has the form "-a-b-c-". Split gives ["", "a", "b", "c", ""], and the
                // loop from Count-2 down to 1 skips the empty ends, which builds "-c-b-a-".
                string[] mEMO = sEGM_MEMO.Split('-');
                sEGM_MEMO = "-";
                for (int I = mEMO.Count() - 2; I >= 1; I--)
                {
                    sEGM_MEMO = sEGM_MEMO + mEMO[I] + "-";

                }

                r1.SEGM_MEMO = sEGM_MEMO;


                int tempI = r1.SEGM_SNODE; // 交換
                r1.SEGM_SNODE = r1.SEGM_ENODE;
                r1.SEGM_ENODE = tempI;

                tempI = r1.SEGM_STYPE; // 交換
                r1.SEGM_STYPE = r1.SEGM_ETYPE;
                r1.SEGM_ETYPE = tempI;


                string tempS = r1.SEGM_SPSIZE; // 交換
                r1.SEGM_SPSIZE = r1.SEGM_EPSIZE;
                r1.SEGM_EPSIZE = tempS;


                // The end vectors are swapped and also negated because each end's direction flips
                // with travel. For example, SVX 1 and EVX 0 become SVX 0 and EVX -1.
                double tempX = r1.SEGM_SVX; // 交換
                r1.SEGM_SVX = r1.SEGM_EVX * -1;
                r1.SEGM_EVX = tempX * -1;

                tempX = r1.SEGM_SVY; // 交換
                r1.SEGM_SVY = r1.SEGM_EVY * -1;
                r1.SEGM_EVY = tempX * -1;

                tempX = r1.SEGM_SVZ; // 交換
                r1.SEGM_SVZ = r1.SEGM_EVZ * -1;
                r1.SEGM_EVZ = tempX * -1;


                // CII_EL_TBL も対応させる

            }



            var query2 = from r in CII_EL_TBLs // CII_EL_TBL
                         where r.EL_REF_SEGNO == sEGM_ID
                         select r;


            // Each element of the segment swaps its end nodes and negates its delta and reference
            // vector, so it points along the new direction.
            foreach (var r in query2)
            {
                int tempI = r.EL_FROM; // 交換
                r.EL_FROM = r.EL_TO;
                r.EL_TO = tempI;

                r.EL_DX = r.EL_DX * -1;
                r.EL_DY = r.EL_DY * -1;
                r.EL_DZ = r.EL_DZ * -1;
                r.EL_REF_VX = r.EL_REF_VX * -1;
                r.EL_REF_VY = r.EL_REF_VY * -1;
                r.EL_REF_VZ = r.EL_REF_VZ * -1;
            }



            if (dummyProcess)
            {
                vERTICAL_REF_EXIST = false;

                // The candidates are available header-type-19 segments whose start node plus one
                // appears as a whole entry in the reversed memo. The surrounding dashes stop "-1-"
                // from matching inside "-12-". The filters capture sEGM_MEMO and run only when the
                // loop enumerates them.
                var query3 = from r in REF_SEGM_TBLs // CII_EL_TBL
                             where r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE == 19
                             select r;

                if (vERTICAL_REF_EXIST)
                    query3 = query3.Where(r => sEGM_MEMO.Contains("-" + r.SEGM_SNODE + "-"));
                else
                    query3 = query3.Where(r => sEGM_MEMO.Contains("-" + (r.SEGM_SNODE + 1) + "-"));

                foreach (var rDum in query3)
                {
                    // X, Y and Z start as the candidate's start vector and are later replaced by
                    // the vector of the element entering the elbow.
                    sEGM_ID_DUM = rDum.SEGM_ID;
                    X = rDum.SEGM_SVX;
                    Y = rDum.SEGM_SVY;
                    Z = rDum.SEGM_SVZ;
                    
                    string[] mEMO = rDum.SEGM_MEMO.Split('-');

                    if (vERTICAL_REF_EXIST)
                    {
                        sTARTELEMENT = Convert.ToInt32(mEMO[1]);
                        eLBOW_NODE = Convert.ToInt32(mEMO[2]) + 1;
                    }

                    else
                    {
                        sTARTELEMENT = 0;
                        // The elbow node is the candidate memo's first entry plus one.
                        // Convert.ToInt32 throws FormatException if that entry is not numeric.
                        eLBOW_NODE = Convert.ToInt32(mEMO[1]) + 1;
                    }



                    if (eLBOW_NODE > 0)
                    {
                        // The self-join finds an element ending at the elbow node and a different
                        // element starting there. Both must belong to the reversed segment and
                        // have |VY| < 0.5. rA's vector is the direction arriving at the node.
                        var query4 = from rA in CII_EL_TBLs
                                     from rB in CII_EL_TBLs
                                     where (Math.Abs(rA.EL_REF_VY) < 0.5 && rA.EL_REF_SEGNO == sEGM_ID && rA.EL_TO == eLBOW_NODE) &&
                                           (Math.Abs(rB.EL_REF_VY) < 0.5 && rB.EL_REF_SEGNO == sEGM_ID && rB.EL_FROM == eLBOW_NODE) &&
                                           rA.EL_ID != rB.EL_ID
                                     select new
                                     {
                                         ELEMNT1_ID = rA.EL_ID,
                                         VX = rA.EL_REF_VX,
                                         VY = rA.EL_REF_VY,
                                         VZ = rA.EL_REF_VZ,
                                         ELEMNT2_ID = rB.EL_ID
                                     }
                                                     ;

                        var r4 = query4.FirstOrDefault();

                        if (r4 != null)
                        {
                            // For unit vectors, a dot product above 0.99 means the incoming
                            // direction is within about 8 degrees of the start vector. In that
                            // case, or when no pair is found, eLBOW_NODE becomes 0 and the rewrite
                            // below is skipped.
                            if (X * r4.VX + Y * r4.VY + Z * r4.VZ > 0.99)
                            {
                                eLBOW_NODE = 0
                                         ; // END OF ELBOW
                            }

                            else
                            {
                                X = r4.VX;
                                Y = r4.VY;
                                Z = r4.VZ;
                            }

                        }
                        else
                        {
                            eLBOW_NODE = 0; // END OF ELBOW
                        }

                    }


                    if (eLBOW_NODE > 0)
                    {
                        // The element leaving the node before the elbow keeps its length L, but
                        // its horizontal delta becomes X*L and Z*L; DY and EL_REF_VY are left as
                        // they were. For example, L=2, X=0.6 and Z=0.8 give DX 1.2 and DZ 1.6. If
                        // no such element exists, L keeps its previous value.
                        var query7 = from r in CII_EL_TBLs
                                     where r.EL_FROM == eLBOW_NODE - 1
                                     select r
                                                     ;

                        var r7 = query7.FirstOrDefault();

                        if (r7 != null)
                        {
                            L = MyFunctions.Len(r7.EL_DX, r7.EL_DY, r7.EL_DZ);
                            r7.EL_DX = X * L;
                            r7.EL_DZ = Z * L;
                            r7.EL_REF_VX = X;
                            r7.EL_REF_VZ = Z;
                        }

                        var query6 = from r in CII_COOR_TBLs

                                     where r.COOR_NODE == eLBOW_NODE
                                     select r
                                                     ;


                        CII_COOR_TBL r6 = query6.FirstOrDefault();


                        if (r6 != null)
                        {
                            // The node after the elbow is shifted by the same horizontal offset,
                            // but only when the elbow node itself has a coordinate row.
                            var query6_1 = from r in CII_COOR_TBLs
                                           where r.COOR_NODE == eLBOW_NODE + 1
                                           select r
                                                           ;
                            CII_COOR_TBL r6_1 = query6_1.FirstOrDefault();

                            if (r6_1 != null)
                            {
                                r6_1.COOR_X = r6_1.COOR_X + X * L;
                                r6_1.COOR_Z = r6_1.COOR_Z + Z * L;
                            }
                        }

                        if (vERTICAL_REF_EXIST)
                        {
                        }
                        else
                        {
                            var query3_1 = from r in REF_SEGM_TBLs // CII_EL_TBL
                                           where r.SEGM_ID == sEGM_ID_DUM
                                           select r;

                            REF_SEGM_TBL r3_1 = query3_1.FirstOrDefault();

                            if (r3_1 != null)
                            {
                                // The dummy segment's start vector is made horizontal as (X, 0,
                                // Z).
                                r3_1.SEGM_SVY = 0;
                                r3_1.SEGM_SVX = X;
                                r3_1.SEGM_SVZ = Z;
                            }

                        }

                    }
                }


            };

        }


        /// <summary>
        /// Plain reversal without the bend pass, as used by Segment_Merge_M.
        /// </summary>
        private void Segment_Reverse_M(int sEGM_ID)
        {
            Segment_Reverse_M(sEGM_ID, false);
        }


        /// <summary>
        /// The first segment's end node and the second's start node are treated as the seam. The
        /// nEW_ coordinates become the position of the surviving seam node.
        /// </summary>
        private void Segment_Merge_M(int sEGMID1, int sEGMID2, double nEW_X, double nEW_Y, double nEW_Z)
        {
            // SEGMENTの記録に使用した変数
            string SEGM_MEMO = "";
            int SEGM_NUMEL = 0;

            int nODE1 = 0, nODE2 = 0;

            bool sEGM1_TYPE1_STYPE0 = false;

            double L;

            var query = from r in REF_SEGM_TBLs // REF_SEGM_TBL
                        where r.SEGM_ID == sEGMID1
                        select r;


            var query2 = from r in REF_SEGM_TBLs // REF_SEGM_TBL
                         where r.SEGM_ID == sEGMID2
                         select r;

            REF_SEGM_TBL r1 = query.FirstOrDefault();
            REF_SEGM_TBL r2 = query2.FirstOrDefault();

            if (r1 != null && r2 != null)
            {

                nODE1 = r1.SEGM_ENODE;
                nODE2 = r2.SEGM_SNODE;

                // The count passed to Right is the second memo's length minus nODE2's digit count
                // and its two dashes. For example, "-4-5-6-" with SNODE 4 gives 7-1-2=4, so
                // appending to "-1-2-3-" yields "-1-2-3-5-6-".
                SEGM_MEMO = r1.SEGM_MEMO + r2.SEGM_MEMO.Right(r2.SEGM_MEMO.Length - nODE2.ToString().Length - 2);


                SEGM_NUMEL = r1.SEGM_NUMEL + r2.SEGM_NUMEL;
                r1.SEGM_NUMEL = SEGM_NUMEL;
                r1.SEGM_MEMO = SEGM_MEMO;


                r1.SEGM_ENODE = r2.SEGM_ENODE;
                r1.SEGM_ETYPE = r2.SEGM_ETYPE;
                r1.SEGM_EPSIZE = r2.SEGM_EPSIZE;
                r1.SEGM_EVX = r2.SEGM_EVX;
                r1.SEGM_EVY = r2.SEGM_EVY;
                r1.SEGM_EVZ = r2.SEGM_EVZ;

                // The sizes are stored as strings and compared as integers. Convert.ToInt32 throws
                // FormatException on non-numeric text.
                if (Convert.ToInt32(r2.SEGM_MAXPSIZE) > Convert.ToInt32(r1.SEGM_MAXPSIZE))
                {
                    r1.SEGM_MAXPSIZE = r2.SEGM_MAXPSIZE;
                }




                // This check runs after the end fields were copied, so it combines the second
                // segment's end type with the first segment's start type.
                if (r1.SEGM_ETYPE == 1 && r1.SEGM_STYPE == 0)
                {
                    sEGM1_TYPE1_STYPE0 = true;
                }


                // The elements are retagged before any reversal, so Segment_Reverse_M flips both
                // halves together.
                var query3 = from r in CII_EL_TBLs
                             where r.EL_REF_SEGNO == sEGMID2
                             select r
                                                       ;



                foreach (var r in query3)
                {
                    r.EL_REF_SEGNO = sEGMID1;
                }

            }


            if (sEGM1_TYPE1_STYPE0)
            {
                // nODE1 and nODE2 were captured earlier, so the node swap done by the reversal
                // does not change the seam handling below.
                Segment_Reverse_M(sEGMID1);
            }


            // The removal runs even when one record was missing; nODE1 then stays 0 and the seam
            // step is skipped.
            REF_SEGM_TBLs.RemoveAll(r => r.SEGM_ID == sEGMID2);


            if (nODE1 > 0)
            {
                var queryK = from r in CII_COOR_TBLs
                             where r.COOR_NODE == nODE1
                             select r
                                                   ;

                CII_COOR_TBL rk = queryK.FirstOrDefault();

                if (rk != null)
                {
                    rk.COOR_X = nEW_X;
                    rk.COOR_Y = nEW_Y;
                    rk.COOR_Z = nEW_Z;
                }

                var queryE = from r in CII_EL_TBLs
                             where r.EL_FROM == nODE2 || r.EL_TO == nODE2
                             select r
                                                   ;


                // Because of the else-if, an element with both ends at nODE2 has only EL_FROM
                // rewired.
                foreach (var r in queryE)
                {
                    if (r.EL_FROM == nODE2)
                    {
                        r.EL_FROM = nODE1;
                    }
                    else if (r.EL_TO == nODE2)
                    {
                        r.EL_TO = nODE1;
                    }
                }



                // The inner joins drop any element whose end lacks a coordinate row. Each
                // remaining element gets its delta and a unit vector rounded to 3 places,
                // recomputed from the moved coordinate. For example, from (0,0,0) to (3,0,4) gives
                // L=5, delta (3,0,4) and vector (0.6,0,0.8).
                var query4 = from rEl in CII_EL_TBLs
                             where rEl.EL_FROM == nODE1 || rEl.EL_TO == nODE1  // 同じように該当ノード番号の要素抽出
                             join rFr in CII_COOR_TBLs on rEl.EL_FROM equals rFr.COOR_NODE
                             join rTo in CII_COOR_TBLs on rEl.EL_TO equals rTo.COOR_NODE

                             select new
                             {
                                 EL_ID = rEl.EL_ID, // 要素ID

                                 X_FR = rFr.COOR_X,
                                 Y_FR = rFr.COOR_Y,
                                 Z_FR = rFr.COOR_Z,

                                 X_TO = rTo.COOR_X,
                                 Y_TO = rTo.COOR_Y,
                                 Z_TO = rTo.COOR_Z

                             };



                foreach (var r4 in query4)
                {
                    L = MyFunctions.Dis(r4.X_FR, r4.Y_FR, r4.Z_FR, r4.X_TO, r4.Y_TO, r4.Z_TO);


                    var queryF = from r in CII_EL_TBLs
                                 where r.EL_ID == r4.EL_ID
                                 select r;

                    CII_EL_TBL rF = queryF.FirstOrDefault();

                    if (rF != null)
                    {
                        rF.EL_DX = r4.X_TO - r4.X_FR;
                        rF.EL_DY = r4.Y_TO - r4.Y_FR;
                        rF.EL_DZ = r4.Z_TO - r4.Z_FR;


                        rF.EL_REF_VX = DoubleExtensions.Round((r4.X_TO - r4.X_FR) / L, 3);
                        rF.EL_REF_VY = DoubleExtensions.Round((r4.Y_TO - r4.Y_FR) / L, 3);
                        rF.EL_REF_VZ = DoubleExtensions.Round((r4.Z_TO - r4.Z_FR) / L, 3);
                    }
                    
                }


                // 以下は、not to be connected to Node...の削除方法が分からないので、一時的にこれで対処
                CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == nODE2);


            }


        }


        /// <summary>
        /// Each part is scaled by 10^(-4*index) and the sums are compared. For example, "12_3"
        /// gives 12.0003 and "12_10" gives 12.0010, so "12_10" is bigger. Parts of 10000 or more
        /// spill into the previous place: "1_10000" sums to 2, the same as "2". Convert.ToDecimal
        /// throws on a non-numeric part.
        /// </summary>
        static bool CONNECT_Compare_conn1_Bigger_conn2_M(string conn1, string conn2)
        {


            string[] cON1 = conn1.Split('_');
            string[] cON2 = conn2.Split('_');
            int len = cON1.Length;

            if (cON2.Length > cON1.Length)
            {
                len = cON2.Length;
            }

            decimal sUM1 = 0, sUM2 = 0;

            // Each loop runs over its own array's parts only, so a missing trailing part simply
            // adds nothing.
            for (int INONX = 0; INONX < cON1.Length; INONX++)
            {
                sUM1 = sUM1 + Convert.ToDecimal(cON1[INONX]) * (decimal)Math.Pow(10, -4 * INONX);
            }

            for (int INONX = 0; INONX < cON2.Length; INONX++)
            {
                sUM2 = sUM2 + Convert.ToDecimal(cON2[INONX]) * (decimal)Math.Pow(10, -4 * INONX);
            }

            return sUM1 > sUM2;
        }

    }
}
