/*
 * Rewrites the segment and element lists in place (PCF_SEGM_TBLs, PCF_EL_TBLs, PCF_COOR_TBLs,
 * PCF_BEND_TBLs). Each segment's SEGM_MEMO holds its node chain as dash-delimited text such as
 * "-10-11-12-". Each element joins EL_FROM to EL_TO and points to its segment through
 * EL_REF_SEGNO. The code groups connected segments into numbered parts, reverses a segment's
 * direction, merges two segments at a joint node, and numbers elements in segment order.
 * Segment_Merge_C2PCF calls Segment_Reverse_C2PCF, and none of the methods return results; they
 * work only by changing the shared lists.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Reflection.Emit;
using RalleTro.Extensions;
using System.ComponentModel;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region Generation Functions
        /// <summary>
        /// Numbers connected groups of segments by flood fill. Each part is seeded with the
        /// unassigned segment that has the lowest SEGM_SORT, then grown through segments that share
        /// a node with a member. Header-type 9 segments are never used as seeds; any left at 0 take
        /// the part of the segment found through a bend afterwards.
        /// </summary>
        public void ReAssignSEGM_PART_C2PCF()
        {
            int SEGM_PART = 0;
            int Count = 0;
            int Count1 = 0;
            int RE_SEGM_SORT = 0;
            // Holds the IDs already expanded, in the form "-3-7-12-", so that a Contains check for
            // "-7-" cannot falsely match inside "17".
            string SEGMPart_IDs = "";

            var Qry1 = from r in PCF_SEGM_TBLs
                       select r;
            foreach (var r1 in Qry1)
            {
                r1.SEGM_PART = 0;
            }
            // Each pass of this loop builds one part. It stops when no segment is left at 0, or
            // when only type-9 segments remain (F1 is null).
            do
            {
                var F1 =
                    (from r in PCF_SEGM_TBLs
                        where r.SEGM_PART == 0 && r.SEGM_HEADERTYPE != 9
                        orderby r.SEGM_SORT
                        select r).FirstOrDefault();
                if (F1 != null)
                {
                    SEGM_PART++;
                    F1.SEGM_PART = SEGM_PART;
                }
                else
                {
                    break;
                }

                // Repeats while the last sweep attached at least one segment. New members then get
                // expanded in SEGM_SORT order on the next query.
                do
                {
                    var F2 =
                        from r in PCF_SEGM_TBLs
                        where r.SEGM_PART == SEGM_PART && !SEGMPart_IDs.Contains("-" + r.SEGM_ID.ToString() + "-")
                        orderby r.SEGM_SORT
                        select r;
                    // Count is reset per sweep, and the sweep stops at the first member that
                    // attached anything. Members that attached nothing stay recorded in
                    // SEGMPart_IDs, so they are not expanded again.
                    Count = 0;
                    foreach (var r1 in F2)
                    {
                        RE_SEGM_SORT = r1.SEGM_SORT;
                        SEGM_PART = r1.SEGM_PART;

                        if (SEGMPart_IDs == "")
                        {
                            SEGMPart_IDs = "-" + r1.SEGM_ID.ToString() + "-";
                        }
                        else
                        {
                            SEGMPart_IDs = SEGMPart_IDs + r1.SEGM_ID.ToString() + "-";
                        }

                        var Qry = from r in PCF_SEGM_TBLs
                                  where r.SEGM_PART == 0
                                  select r;
                        // A link exists when either segment's memo contains the other's start or
                        // end node. For example, r1 memo "-10-11-12-" and a candidate with
                        // SEGM_SNODE 12 match on "-12-".
                        Qry = from r in Qry
                              where (r1.SEGM_MEMO.Contains("-" + r.SEGM_SNODE.ToString() + "-") || r1.SEGM_MEMO.Contains("-" + r.SEGM_ENODE.ToString() + "-")) ||
                              (r.SEGM_MEMO.Contains("-" + r1.SEGM_SNODE.ToString() + "-") || r.SEGM_MEMO.Contains("-" + r1.SEGM_ENODE.ToString() + "-"))
                              select r;
                        foreach (var r2 in Qry)
                        {
                            Count++;
                            r2.SEGM_PART = SEGM_PART;
                        }
                        if (Count > 0)
                        {
                            break;
                        }
                    }
                }
                while (Count > 0);

                // Counts every unassigned segment, type 9 included. If only type-9 segments
                // remain, F1 is null and the break above ends the loop instead.
                Count1 = (from r in PCF_SEGM_TBLs
                          where r.SEGM_PART == 0
                          select r).Count();
            } while (Count1 > 0);

            var Qry2 = from r in PCF_SEGM_TBLs
                        where r.SEGM_PART == 0 & r.SEGM_HEADERTYPE == 9
                        select r;
            foreach (var r2 in Qry2)
            {
                // Takes the first bend that lists the segment's start node as its reference node
                // or as any of its three nodes, and uses that bend's BEND_REF_NODE. First() throws
                // if no bend matches.
                int ReferenceNODE = (from r in PCF_BEND_TBLs
                                     where (r.BEND_REF_NODE.Equals(r2.SEGM_SNODE) || r.BEND_NODE1.Equals(r2.SEGM_SNODE) ||
                                     r.BEND_NODE2.Equals(r2.SEGM_SNODE)) || r.BEND_NODE3.Equals(r2.SEGM_SNODE)
                                     select r).First().BEND_REF_NODE;

                // Finds an element that ends at the reference node and copies the part of the
                // segment that owns it. First() throws if none exists.
                int SEGM_PART1 = (from r1 in
                                        (from r1 in PCF_EL_TBLs
                                         where r1.EL_TO == ReferenceNODE
                                         select r1)
                                  join
                                        r3 in PCF_SEGM_TBLs on r1.EL_REF_SEGNO equals r3.SEGM_ID
                                  select r3.SEGM_PART).First();
                r2.SEGM_PART = SEGM_PART1;
            }
        }

        /// <summary>
        /// Flips a segment end for end and flips its elements with it, keeping the memo, the nodes
        /// and the vectors consistent with the new direction.
        /// </summary>
        private void Segment_Reverse_C2PCF(int SEGM_ID, bool dummyProcess)
        {
            string SuppMemo = "";
            string SWGT;
            string[] divSTR;
            int i = 0;
            double CFG_X;
            int TempValue;

            var Qry1 = from r in PCF_SEGM_TBLs
                       where r.SEGM_ID == SEGM_ID
                       select r;
            var F1 = Qry1.FirstOrDefault();
            if (F1 != null)
            {
                SuppMemo = F1.SEGM_MEMO;

                // Splitting "-10-11-12-" gives ["", "10", "11", "12", ""]. Walking from index
                // Length-2 down to 1 skips the empty ends and rebuilds the memo as "-12-11-10-".
                divSTR = SuppMemo.Split('-'); SuppMemo = "-";
                for (i = divSTR.Length - 2; i >= 1; i--)
                {
                    SuppMemo = SuppMemo + divSTR[i] + "-";
                }

                F1.SEGM_MEMO = SuppMemo;

                TempValue = F1.SEGM_SNODE;
                F1.SEGM_SNODE = F1.SEGM_ENODE;
                F1.SEGM_ENODE = TempValue;

                TempValue = F1.SEGM_STYPE;
                F1.SEGM_STYPE = F1.SEGM_ETYPE;
                F1.SEGM_ETYPE = TempValue;

                SWGT = F1.SEGM_SPSIZE;
                F1.SEGM_SPSIZE = F1.SEGM_EPSIZE;
                F1.SEGM_EPSIZE = SWGT;

                // The new start vector is the old end vector negated, and the reverse. This keeps
                // each vector pointing the same way relative to the new travel direction.
                CFG_X = F1.SEGM_SVX;
                F1.SEGM_SVX = F1.SEGM_EVX * -1.0;
                F1.SEGM_EVX = CFG_X * -1.0;

                CFG_X = F1.SEGM_SVY;
                F1.SEGM_SVY = F1.SEGM_EVY * -1.0;
                F1.SEGM_EVY = CFG_X * -1.0;

                CFG_X = F1.SEGM_SVZ;
                F1.SEGM_SVZ = F1.SEGM_EVZ * -1.0;
                F1.SEGM_EVZ = CFG_X * -1.0;
            }

            // Each element of the segment swaps its end nodes and negates both its delta and its
            // unit direction.
            var Qry2 = from r in PCF_EL_TBLs
                       where r.EL_REF_SEGNO == SEGM_ID
                       select r;
            foreach (var r2 in Qry2)
            {
                TempValue = r2.EL_FROM;
                r2.EL_FROM = r2.EL_TO;
                r2.EL_TO = TempValue;

                r2.EL_DX = r2.EL_DX * -1.0;
                r2.EL_DY = r2.EL_DY * -1.0;
                r2.EL_DZ = r2.EL_DZ * -1.0;

                r2.EL_REF_VX = r2.EL_REF_VX * -1.0;
                r2.EL_REF_VY = r2.EL_REF_VY * -1.0;
                r2.EL_REF_VZ = r2.EL_REF_VZ * -1.0;
            }
        }
        private void Segment_Reverse_C2PCF(int SEGM_ID)
        {
            Segment_Reverse_C2PCF(SEGM_ID, false);
        }
        /// <summary>
        /// Appends segment SEGMID2 to SEGMID1. The end of SEGMID1 (NODE1) and the start of SEGMID2
        /// (NODE2) become a single node at NEW_X/NEW_Y/NEW_Z, and SEGMID2 and NODE2 are removed.
        /// </summary>
        private void Segment_Merge_C2PCF(int SEGMID1, int SEGMID2, double NEW_X, double NEW_Y, double NEW_Z)
        {
            string SuppMemo = "";
            int NODE1 = 0, NODE2 = 0;
            bool TypeChg = false;
            double DIST;

            var Qry1 = from r in PCF_SEGM_TBLs
                       where r.SEGM_ID == SEGMID1
                       select r;
            var F1 = Qry1.FirstOrDefault();
            Qry1 = from r in PCF_SEGM_TBLs
                   where r.SEGM_ID == SEGMID2
                   select r;
            var F2 = Qry1.FirstOrDefault();

            if (F1 != null && F2 != null)
            {
                NODE1 = F1.SEGM_ENODE;
                NODE2 = F2.SEGM_SNODE;

                // Drops the leading "-NODE2-" from the second memo, since NODE2 is replaced by
                // NODE1. For example, F1 "-10-11-12-" plus F2 "-13-14-" with NODE2 13 keeps the
                // last 7-2-2=3 characters "14-", giving "-10-11-12-14-".
                SuppMemo = F1.SEGM_MEMO + F2.SEGM_MEMO.Right(F2.SEGM_MEMO.Length - NODE2.ToString().Length - 2);

                F1.SEGM_NUMEL = F1.SEGM_NUMEL + F2.SEGM_NUMEL;
                F1.SEGM_MEMO = SuppMemo;
                F1.SEGM_ENODE = F2.SEGM_ENODE;
                F1.SEGM_ETYPE = F2.SEGM_ETYPE;
                F1.SEGM_EPSIZE = F2.SEGM_EPSIZE;
                F1.SEGM_EVX = F2.SEGM_EVX;
                F1.SEGM_EVY = F2.SEGM_EVY;
                F1.SEGM_EVZ = F2.SEGM_EVZ;

                // Compares the sizes as integers, so Convert.ToInt32 throws if either string is
                // not numeric.
                if (Convert.ToInt32(F2.SEGM_MAXPSIZE) > Convert.ToInt32(F1.SEGM_MAXPSIZE))
                {
                    F1.SEGM_MAXPSIZE = F2.SEGM_MAXPSIZE;
                }
                // When the merged segment starts with type 0 and ends with type 1, it is reversed
                // after the merge so that the type-1 end comes first.
                if (F1.SEGM_ETYPE == 1 && F1.SEGM_STYPE == 0)
                {
                    TypeChg = true;
                }

                var Qry2 = from r in PCF_EL_TBLs
                           where r.EL_REF_SEGNO == SEGMID2
                           select r;
                foreach (var r2 in Qry2)
                {
                    r2.EL_REF_SEGNO = SEGMID1;
                }
            }

            if (TypeChg)
            {
                Segment_Reverse_C2PCF(SEGMID1);
            }

            // SEGMID2 is removed even when one of the two segments was not found. In that case
            // NODE1 stays 0 and the node rewiring below is skipped.
            PCF_SEGM_TBLs.RemoveAll(r => r.SEGM_ID == SEGMID2);

            if (NODE1 > 0)
            {
                var Qry3 = from r in PCF_COOR_TBLs
                           where r.COOR_NODE == NODE1
                           select r;
                var F3 = Qry3.FirstOrDefault();
                if (F3 != null)
                {
                    // The joint coordinate is moved before the vectors are recomputed, so the
                    // recomputed directions use the new position.
                    F3.COOR_X = NEW_X; F3.COOR_Y = NEW_Y; F3.COOR_Z = NEW_Z;
                }

                var Qry4 = from r in PCF_EL_TBLs
                           where r.EL_FROM == NODE2 || r.EL_TO == NODE2
                           select r;
                foreach (var r in Qry4)
                {	//change NODE2 -> NODE1
                    // Because of the else-if, an element whose two ends are both NODE2 has only
                    // EL_FROM rewired.
                    if (r.EL_FROM == NODE2)
                    {
                        r.EL_FROM = NODE1;
                    }
                    else if (r.EL_TO == NODE2)
                    {
                        r.EL_TO = NODE1;
                    }
                }

                // Joins each element that touches NODE1 to the coordinates of both of its ends. An
                // element whose end has no coordinate row drops out and keeps its old vectors.
                var Qry5 = from r1 in
                            (from r1 in PCF_EL_TBLs
                             where r1.EL_FROM == NODE1 || r1.EL_TO == NODE1
                             join
                               r2 in PCF_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                             select new { r1, r2 })
                           join
                            r3 in PCF_COOR_TBLs on r1.r1.EL_TO equals r3.COOR_NODE
                           select new { r1.r1.EL_ID, X_FR = r1.r2.COOR_X, Y_FR = r1.r2.COOR_Y, Z_FR = r1.r2.COOR_Z, X_TO = r3.COOR_X, Y_TO = r3.COOR_Y, Z_TO = r3.COOR_Z };
                foreach (var r4 in Qry5)
                {
                    DIST = MyFunctions.Dis(r4.X_FR, r4.Y_FR, r4.Z_FR, r4.X_TO, r4.Y_TO, r4.Z_TO);
                    var F4 = (from r in PCF_EL_TBLs
                              where r.EL_ID == r4.EL_ID
                              select r).FirstOrDefault();
                    if (F4 != null)
                    {
                        F4.EL_DX = r4.X_TO - r4.X_FR;
                        F4.EL_DY = r4.Y_TO - r4.Y_FR;
                        F4.EL_DZ = r4.Z_TO - r4.Z_FR;

                        // Unit direction rounded to 3 places. If both ends coincide, DIST is 0 and
                        // the components become NaN or infinity.
                        F4.EL_REF_VX = ((r4.X_TO - r4.X_FR) / DIST).Round(3);
                        F4.EL_REF_VY = ((r4.Y_TO - r4.Y_FR) / DIST).Round(3);
                        F4.EL_REF_VZ = ((r4.Z_TO - r4.Z_FR) / DIST).Round(3);
                    }
                }

                // Done last: the rewiring above has already removed every element reference to
                // NODE2.
                PCF_COOR_TBLs.RemoveAll(r => r.COOR_NODE == NODE2);
            }
        }
        /// <summary>
        /// Treats an underscore-separated numeric key as a decimal number, with each field shifted
        /// four more places. For example, "3_12" becomes 3.0012 and "3_2" becomes 3.0002, so the
        /// first is bigger. The result follows field-by-field order only while each field after the
        /// first stays below 10000.
        /// </summary>
        private static bool CONNECT_Compare_conn1_Bigger_conn2_C2PCF(string conn1, string conn2)
        {
            string[] div1, div2;
            int mm;
            int i;
            decimal div1N = 0, div2N = 0;

            div1 = conn1.Split('_');
            div2 = conn2.Split('_');

            mm = div1.Length;

            if (div2.Length > div1.Length)
            {
                mm = div2.Length;
            }

            // Convert.ToDecimal throws on any field that is not numeric, including an empty one
            // produced by a doubled or trailing underscore.
            for (i = 0; i < div1.Length; i++)
            {
                div1N = div1N + (Convert.ToDecimal(div1[i]) * (decimal)Math.Pow(10.0, -4.0 * i));
            }

            for (i = 0; i < div2.Length; i++)
            {
                div2N = div2N + (Convert.ToDecimal(div2[i]) * (decimal)Math.Pow(10.0, -4.0 * i));
            }

            if (div1N > div2N)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Gives each element an EL_REF_SORT running number that follows the node order of its
        /// segment's memo, with segments taken in SEGM_SORT order. Elements that are not reached
        /// stay at 0. sender must be a BackgroundWorker; cancellation is checked between the
        /// phases.
        /// </summary>
        public void Elements_Sort_C2PCF(object sender)
        {
            #region Elements.SORT Part 

            string convertStr;
            int SEGM_ID;
            string[] divStr;
            int ii;
            int iii;
            var qryEL = from r in PCF_EL_TBLs
                        select r;
            foreach (var r in qryEL)
            {
                r.EL_REF_SORT = 0;
            }
            if ((sender as BackgroundWorker).CancellationPending) return;
            // First pass: ordinary available segments only. Header types 9, 10, 19 and 20 are
            // numbered in the second pass, and 11, 21 and 100 are left out here.
            var qrySEGM = from r in PCF_SEGM_TBLs
                          where r.SEGM_REF_AVAIL == true &&
                          !(r.SEGM_HEADERTYPE == 100 || r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 19 || r.SEGM_HEADERTYPE == 20 || r.SEGM_HEADERTYPE == 21)
                          orderby r.SEGM_SORT
                          select r;
            iii = 0;
            foreach (var rs in qrySEGM)
            {
                convertStr = rs.SEGM_MEMO;
                divStr = convertStr.Split2('-');
                // Each adjacent node pair in the memo names one element, from → to. An element is
                // numbered only if it runs in the memo's direction, and pairs with no matching
                // element are skipped.
                for (ii = 0; ii <= divStr.Length - 2; ii++)
                {
                    iii = iii + 1;
                    var ttt = (from r in PCF_EL_TBLs
                               where r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()
                               select r).FirstOrDefault();
                    if (ttt != null)
                    {
                        ttt.EL_REF_SORT = iii;
                    }
                }
                SEGM_ID = rs.SEGM_ID;
            }


            if ((sender as BackgroundWorker).CancellationPending) return;
            // Left-joins each available type 9, 10, 19 or 20 segment with any type 11 or 21
            // segment that has the same start node. The joined segment's elements are then
            // numbered directly after the first segment's, and the counter continues from the
            // first pass.
            var qrySEGMCONJ = from r1 in
                                 (from r in PCF_SEGM_TBLs
                                  where r.SEGM_REF_AVAIL == true && (new[] { 9, 10, 19, 20 }).Contains(r.SEGM_HEADERTYPE) 
                                  select r)
                              join
                                 r2 in
                                 (from r in PCF_SEGM_TBLs
                                  where r.SEGM_REF_AVAIL == true &&
                                  (r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 21)
                                  select r) on r1.SEGM_SNODE equals r2.SEGM_SNODE into r2D
                              from r2 in r2D.DefaultIfEmpty()
                              orderby r1.SEGM_SORT
                              select new { r1.SEGM_STYPE, r1.SEGM_SNODE, r1.SEGM_MEMO, r1.SEGM_HEADERTYPE, SEGM_MEMO2 = (r2 != null) ? r2.SEGM_MEMO : null };

            foreach (var rs in qrySEGMCONJ)
            {
                convertStr = rs.SEGM_MEMO;
                divStr = convertStr.Split2('-');
                for (ii = 0; ii <= divStr.Length - 2; ii++)
                {
                    iii = iii + 1;
                    // Unlike the first pass, First() throws when a node pair has no element
                    // running in that direction.
                    var ttt = (from r in PCF_EL_TBLs
                                where r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()
                                select r).First();
                    ttt.EL_REF_SORT = iii;
                }
                // When several type 11 or 21 segments share the start node, the join repeats the
                // row, and the first segment's elements are renumbered with later values. Type 11
                // or 21 segments with no partner are never numbered.
                if (rs.SEGM_MEMO2 != null)
                {
                    convertStr = rs.SEGM_MEMO2;
                    divStr = convertStr.Split2('-');
                    for (ii = 0; ii <= divStr.Length - 2; ii++)
                    {
                        iii = iii + 1;
                        var ttt = (from r in PCF_EL_TBLs
                                    where r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()
                                    select r).First();
                        ttt.EL_REF_SORT = iii;
                    }
                }
            }

            #endregion
        }
        #endregion
    }
}
