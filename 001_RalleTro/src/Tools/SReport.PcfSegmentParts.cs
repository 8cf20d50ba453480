/*
 * Groups pipe segments into connected parts, reverses or merges segments together with their
 * elements and node coordinates, and gives the elements a running sort order. Each segment keeps
 * its node chain as a dash-delimited memo such as "-10-11-12-". The code finds shared nodes by
 * searching that memo for "-n-". Merging rewrites the memo, the end-side fields and the element
 * and coordinate rows, and calls the reversal when the merged ends need flipping. The sorting
 * walks the memos again so that element numbering follows segment order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Media.Media3D;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.ComponentModel;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Gives every segment a SEGM_PART number so that segments sharing a node get the same
        /// number. Header type 9 segments never start a part; they join one by sharing a node or,
        /// failing that, through the bend table at the end.
        /// </summary>
        public void ReAssignSEGM_PART_C2PCF()
        {
            int pASS_picking = 0;
            int pASS_describe = 0;
            int sortANode = 0;
            int pART = 0;
            string mEMO2 = "";
            IEnumerable<REF_SEGM_TBL> aSEGM_TBLs =
                from r in PCF_SEGM_TBLs
                select r;
            // Clears every part first, because 0 is the "unassigned" marker that all the later
            // queries filter on.
            foreach (var segm in aSEGM_TBLs)
            {
                segm.SEGM_PART = 0;
            }
            do
            {
                // The unassigned segment with the lowest SEGM_SORT, excluding type 9, starts the
                // next part. When only type 9 segments are left unassigned, this returns null and
                // the outer loop ends here.
                var cSEGM_TBLs_next = PCF_SEGM_TBLs.Where(r => r.SEGM_PART == 0 && r.SEGM_HEADERTYPE != 9).OrderBy(r => r.SEGM_SORT).FirstOrDefault();
                if (cSEGM_TBLs_next != null)
                {
                    pART++;
                    cSEGM_TBLs_next.SEGM_PART = pART;
                }
                else
                {
                    break;
                }
                do
                {
                    // Members of the current part not yet expanded; mEMO2 records expanded IDs as
                    // "-5-7-" so that each segment is processed once.
                    var cSEGM_TBLs =
                            from r in PCF_SEGM_TBLs
                            where r.SEGM_PART == pART && !mEMO2.Contains("-" + r.SEGM_ID.ToString() + "-")
                            orderby r.SEGM_SORT
                            select r;
                    pASS_describe = 0;
                    foreach (var item in cSEGM_TBLs)
                    {
                        sortANode = item.SEGM_SORT;
                        pART = item.SEGM_PART;
                        // Building the list as "-5-" then "-5-7-" keeps every ID between dashes,
                        // so a Contains check on "-7-" cannot match an ID such as 17.
                        if (mEMO2 == "")
                        {
                            mEMO2 = "-" + item.SEGM_ID.ToString() + "-";
                        }
                        else
                        {
                            mEMO2 = mEMO2 + item.SEGM_ID.ToString() + "-";
                        }
                        IEnumerable<REF_SEGM_TBL> sEGM_TBLs1 =
                                from r in PCF_SEGM_TBLs
                                where r.SEGM_PART == 0
                                select r;
                        // An unassigned segment is adjacent if either segment's start or end node
                        // appears in the other's memo. For example, memo "-10-11-12-" contains
                        // "-12-", so a segment starting at node 12 joins, but one starting at node
                        // 2 does not.
                        sEGM_TBLs1 =
                                    from r in sEGM_TBLs1
                                    where item.SEGM_MEMO.Contains("-" + r.SEGM_SNODE.ToString() + "-")
                                       || item.SEGM_MEMO.Contains("-" + r.SEGM_ENODE.ToString() + "-")
                                       || r.SEGM_MEMO.Contains("-" + item.SEGM_SNODE.ToString() + "-")
                                       || r.SEGM_MEMO.Contains("-" + item.SEGM_ENODE.ToString() + "-")
                                    select r;
                        foreach (var item2 in sEGM_TBLs1)
                        {
                            pASS_describe++;
                            item2.SEGM_PART = pART;
                        }
                        // Once any segment has been added, the loop leaves the foreach and the
                        // do-while re-runs the member query, so new members are expanded in
                        // SEGM_SORT order. The part is complete when a full pass adds nothing.
                        if (pASS_describe > 0)
                            break;
                    }

                } while (pASS_describe > 0);
                // Counts unassigned segments for the outer loop test.
                pASS_picking = PCF_SEGM_TBLs.Count(r => r.SEGM_PART == 0);

            } while (pASS_picking > 0);

            // Type 9 segments still unassigned take the part of the segment whose element ends at
            // the bend reference node tied to their start node.
            foreach (var cSEGM_TBLs_heigth in from r in PCF_SEGM_TBLs
                where r.SEGM_PART == 0
                      & r.SEGM_HEADERTYPE == 9
                select r)
            {
                // Matches the start node against the reference node or any of the three bend
                // nodes. First() throws InvalidOperationException if no bend row matches.
                int nODE = PCF_BEND_TBLs.Where(r =>
                        r.BEND_REF_NODE == cSEGM_TBLs_heigth.SEGM_SNODE
                        || r.BEND_NODE1 == cSEGM_TBLs_heigth.SEGM_SNODE
                        || r.BEND_NODE2 == cSEGM_TBLs_heigth.SEGM_SNODE
                        || r.BEND_NODE3 == cSEGM_TBLs_heigth.SEGM_SNODE).First().BEND_REF_NODE;
                // Finds an element whose EL_TO is that reference node and joins it to its owning
                // segment. First() throws if no such element exists.
                int cSEGM_TBLs = (from r1 in PCF_EL_TBLs
                                        where r1.EL_TO == nODE
                                        join r2 in PCF_SEGM_TBLs on r1.EL_REF_SEGNO equals r2.SEGM_ID
                                        select r2.SEGM_PART).First();
                cSEGM_TBLs_heigth.SEGM_PART = cSEGM_TBLs;
            }

        }
        /// <summary>
        /// Flips one segment end to end: its memo, its start and end fields, and every element that
        /// refers to it. The boolean argument is not read.
        /// </summary>
        private void Segment_Reverse_C2PCF(int sEGM_ID, bool dummyProcess)
        {
            string mEMO = "";
            string sKEY = "";
            string[] divStr;
            int ei=0;
            double diss = 0;
            double vx = 0;
            double vy = 0;
            int count = 0;
            int ii = 0;
            int jj=0;
            bool dummySEGM_REF_AVAIL = false;
            double dx = 0;
            double dy = 0;
            int tmpNODE = 0;
            var bEL_TBLs =
                from r in PCF_SEGM_TBLs
                where r.SEGM_ID == sEGM_ID
                select r;
            var bEL_TBL = bEL_TBLs.FirstOrDefault();
            if (bEL_TBL != null)
            {
                mEMO = bEL_TBL.SEGM_MEMO;
                // Rebuilds the memo backwards. Splitting "-10-11-12-" on '-' gives five entries
                // with empty ends, so the loop runs from index 3 to index 1 and produces
                // "-12-11-10-".
                divStr = mEMO.Split('-');
                mEMO = "-";
                ei = divStr.Length - 2;
                while (ei >= 1)
                {
                    mEMO = mEMO + divStr[ei] + "-";
                    ei--;
                }
                bEL_TBL.SEGM_MEMO = mEMO;
                tmpNODE = bEL_TBL.SEGM_SNODE;
                bEL_TBL.SEGM_SNODE = bEL_TBL.SEGM_ENODE;
                bEL_TBL.SEGM_ENODE = tmpNODE;
                tmpNODE = bEL_TBL.SEGM_STYPE;
                bEL_TBL.SEGM_STYPE = bEL_TBL.SEGM_ETYPE;
                bEL_TBL.SEGM_ETYPE = tmpNODE;
                sKEY = bEL_TBL.SEGM_SPSIZE;
                bEL_TBL.SEGM_SPSIZE = bEL_TBL.SEGM_EPSIZE;
                bEL_TBL.SEGM_EPSIZE = sKEY;
                // The end vectors become the new start vectors, and the values are negated because
                // the direction of travel is reversed.
                dx = bEL_TBL.SEGM_SVX;
                bEL_TBL.SEGM_SVX = bEL_TBL.SEGM_EVX * -1;
                bEL_TBL.SEGM_EVX = dx * -1;
                dx = bEL_TBL.SEGM_SVY;
                bEL_TBL.SEGM_SVY = bEL_TBL.SEGM_EVY * -1;
                bEL_TBL.SEGM_EVY = dx * -1;
                dx = bEL_TBL.SEGM_SVZ;
                bEL_TBL.SEGM_SVZ = bEL_TBL.SEGM_EVZ * -1;
                bEL_TBL.SEGM_EVZ = dx * -1;
            }
            var cEL_TBLs =
                from r in PCF_EL_TBLs
                where r.EL_REF_SEGNO == sEGM_ID
                select r;
            // Each element of the segment swaps its end nodes and negates its delta and unit
            // vector, so the values still point from EL_FROM to EL_TO.
            foreach(var item in cEL_TBLs)
            {
                tmpNODE = item.EL_FROM;
                item.EL_FROM = item.EL_TO;
                item.EL_TO = tmpNODE;
                item.EL_DX = item.EL_DX * -1;
                item.EL_DY = item.EL_DY * -1;
                item.EL_DZ = item.EL_DZ * -1;
                item.EL_REF_VX = item.EL_REF_VX * -1;
                item.EL_REF_VY = item.EL_REF_VY * -1;
                item.EL_REF_VZ = item.EL_REF_VZ * -1;
            }          
        }
        /// <summary>
        /// Reverses a segment with the boolean argument set to false.
        /// </summary>
        private void Segment_Reverse_C2PCF(int sEGM_ID)
        {
            Segment_Reverse_C2PCF(sEGM_ID, false);
        }
        /// <summary>
        /// Appends segment 2 to segment 1, where the end node of segment 1 meets the start node of
        /// segment 2. The join node is moved to the given coordinates, and segment 2 and its start
        /// node are deleted. Nothing changes except the deletion of segment 2 rows when either ID
        /// is missing.
        /// </summary>
        private void Segment_Merge_C2PCF(int sEGMID1, int sEGMID2, double nEW_X, double nEW_Y, double nEW_Z)
        {
            string mEMO = "";
            int nODE1 = 0;
            int nODE2 = 0;
            bool biggerRev = false;
            double dis = 0;
            var aSEGM_TBLs = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == sEGMID1);
            var bSEGM_TBLs = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == sEGMID2);
            var aSEGM_TBL = aSEGM_TBLs.FirstOrDefault();
            var bSEGM_TBL = bSEGM_TBLs.FirstOrDefault();
            if (aSEGM_TBL != null && bSEGM_TBL != null)
            {
                nODE1 = aSEGM_TBL.SEGM_ENODE;
                nODE2 = bSEGM_TBL.SEGM_SNODE;
                // The length passed to Right subtracts the start node's digits and two dashes. For
                // segment 2 memo "-13-14-15-" with start node 13, that is 10-2-2=6. This is meant
                // to leave out "-13-", since node 13 is replaced by the end node of segment 1.
                mEMO = aSEGM_TBL.SEGM_MEMO + bSEGM_TBL.SEGM_MEMO.Right(bSEGM_TBL.SEGM_MEMO.Length - nODE2.ToString().Length - 2);
                aSEGM_TBL.SEGM_NUMEL = aSEGM_TBL.SEGM_NUMEL + bSEGM_TBL.SEGM_NUMEL;
                aSEGM_TBL.SEGM_MEMO = mEMO;
                aSEGM_TBL.SEGM_ENODE = bSEGM_TBL.SEGM_ENODE;
                aSEGM_TBL.SEGM_ETYPE = bSEGM_TBL.SEGM_ETYPE;
                aSEGM_TBL.SEGM_EPSIZE = bSEGM_TBL.SEGM_EPSIZE;
                aSEGM_TBL.SEGM_EVX = bSEGM_TBL.SEGM_EVX;
                aSEGM_TBL.SEGM_EVY = bSEGM_TBL.SEGM_EVY;
                aSEGM_TBL.SEGM_EVZ = bSEGM_TBL.SEGM_EVZ;

                // Sizes are stored as strings and compared as integers. Convert.ToInt32 throws
                // FormatException on non-integer text.
                if (Convert.ToInt32(bSEGM_TBL.SEGM_MAXPSIZE) > Convert.ToInt32(aSEGM_TBL.SEGM_MAXPSIZE))
                {
                    aSEGM_TBL.SEGM_MAXPSIZE = bSEGM_TBL.SEGM_MAXPSIZE;
                }
                // If the merged segment now runs from end type 0 to end type 1, it is reversed.
                if (aSEGM_TBL.SEGM_ETYPE == 1 && aSEGM_TBL.SEGM_STYPE == 0)
                {
                    biggerRev = true;
                }
                var aEL_TBLs =
                from r in PCF_EL_TBLs
                where r.EL_REF_SEGNO == sEGMID2
                select r;
                // The elements are moved to segment 1 before the reversal call, so they are
                // flipped along with the elements that were already there.
                foreach (var item in aEL_TBLs)
                {
                    item.EL_REF_SEGNO = sEGMID1;
                }
            }
            if (biggerRev == true)
            {
                Segment_Reverse_C2PCF(sEGMID1);
            }
            // Segment 2 is removed on every call, even when the lookups above failed.
            PCF_SEGM_TBLs.RemoveAll(r => r.SEGM_ID == sEGMID2);
            // COORD Update
            if (nODE1 > 0)
            {
                // This runs only when both segments were found and the join node ID is positive.
                // The join node moves to the given coordinates.
                var cCOOR_TBLs = PCF_COOR_TBLs.Where(r => r.COOR_NODE == nODE1);
                var cCOOR_TBL = cCOOR_TBLs.FirstOrDefault();
                if (cCOOR_TBL != null)
                {
                    cCOOR_TBL.COOR_X = nEW_X;
                    cCOOR_TBL.COOR_Y = nEW_Y;
                    cCOOR_TBL.COOR_Z = nEW_Z;
                }
                var bEL_TBLs =
                    from r in PCF_EL_TBLs
                    where r.EL_FROM == nODE2 || r.EL_TO == nODE2
                    select r;
                // Elements that used the removed start node now point to the join node. An element
                // with that node at both ends only has its EL_FROM changed.
                foreach (var item in bEL_TBLs)
                {
                    if (item.EL_FROM == nODE2)
                    {
                        item.EL_FROM = nODE1;
                    }
                    else if (item.EL_TO == nODE2)
                    {
                        item.EL_TO = nODE1;
                    }
                }
                //    EL_DX, EL_DY, EL_DZ, EL_REF_VX, EL_REF_VY, EL_REF_VZ
                var bEL_TBLs2 =
                (
                    from a in
                        (
                            from r1 in PCF_EL_TBLs
                            where (r1.EL_FROM == nODE1 || r1.EL_TO == nODE1)
                            join r2 in PCF_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                            select new { r1 = r1, r2 = r2 }
                        )
                    join r3 in PCF_COOR_TBLs on a.r1.EL_TO equals r3.COOR_NODE
                    select new { a.r1.EL_ID, X_FR = a.r2.COOR_X, Y_FR = a.r2.COOR_Y, Z_FR = a.r2.COOR_Z, X_TO = r3.COOR_X, Y_TO = r3.COOR_Y, Z_TO = r3.COOR_Z }
                 );
                // Each element touching the join node is inner-joined to the coordinates of both
                // ends, so an element missing either coordinate row is left unchanged. Deltas
                // become the difference between the To and From coordinates. The unit vector
                // divides those deltas by the distance and passes each component through Round(3).
                foreach (var r4 in bEL_TBLs2)
                {

                    dis = MyFunctions.Dis(r4.X_FR, r4.Y_FR, r4.Z_FR, r4.X_TO, r4.Y_TO, r4.Z_TO);
                    var bEL_TBL = PCF_EL_TBLs.Where(r => r.EL_ID == r4.EL_ID).FirstOrDefault();
                    if (bEL_TBL != null)
                    {
                        bEL_TBL.EL_DX = r4.X_TO - r4.X_FR;
                        bEL_TBL.EL_DY = r4.Y_TO - r4.Y_FR;
                        bEL_TBL.EL_DZ = r4.Z_TO - r4.Z_FR;
                        bEL_TBL.EL_REF_VX = ((r4.X_TO - r4.X_FR) / dis).Round(3);
                        bEL_TBL.EL_REF_VY = ((r4.Y_TO - r4.Y_FR) / dis).Round(3);
                        bEL_TBL.EL_REF_VZ = ((r4.Z_TO - r4.Z_FR) / dis).Round(3);
                    }
                }
                // The removed node's coordinate row goes last, after no element refers to it.
                PCF_COOR_TBLs.RemoveAll(r => r.COOR_NODE == nODE2);
            }
        }
        /// <summary>
        /// Compares two underscore-separated numeric keys and returns true only when the first is
        /// strictly greater. Equal keys give false.
        /// </summary>
        private static bool CONNECT_Compare_conn1_Bigger_conn2_C2PCF(string conn1, string conn2)
        {
            var conn1Divs = conn1.Split('_');
            var conn2Divs = conn2.Split('_');
            int divNo = conn1Divs.Length;
            if (conn2Divs.Length > conn1Divs.Length)
            {
                divNo = conn2Divs.Length;
            }
            decimal conn1Val = 0;
            decimal conn2Val = 0;
            for (int ii = 0; ii < conn1Divs.Length; ii++)
            {
                // Each later part is scaled by a further 10^-4, so "12_5" becomes 12.0005 and
                // "12_10" becomes 12.0010, and the first key is not bigger. A part of 10000 or
                // more carries into the previous place. An empty or non-numeric part makes
                // Convert.ToDecimal throw.
                conn1Val = conn1Val + Convert.ToDecimal(conn1Divs[ii]) * (decimal)Math.Pow(10, -4 * ii);
            }
            for (int ii = 0; ii < conn2Divs.Length; ii++)
            {
                conn2Val = conn2Val + Convert.ToDecimal(conn2Divs[ii]) * (decimal)Math.Pow(10, -4 * ii);
            }
            if (conn1Val > conn2Val)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Numbers elements in walk order across segments by setting EL_REF_SORT. The sender must
        /// be a BackgroundWorker, whose CancellationPending is checked between the phases.
        /// </summary>
        public void Elements_Sort_C2PCF(Object sender)
        {
            string[] divStr;
            int tmpInt = 0;
            string mEMO = "";
            int ii = 0;
            int jj = 0;
            List<int> tmpElements = new List<int>();
            List<int> tmpSaveElements = new List<int>();
            var CII_EL_TBLs = from r in PCF_EL_TBLs select r;
            foreach (var r in CII_EL_TBLs)
            {
                r.EL_REF_SORT = 0;
            }
            if ((sender as BackgroundWorker).CancellationPending == true)
                return;
            // The first phase covers available segments outside the listed header types and walks
            // them in SEGM_SORT order.
            var cSEGM_TBLs = from r in PCF_SEGM_TBLs
                             where r.SEGM_REF_AVAIL == true
                                && r.SEGM_HEADERTYPE != 100 && r.SEGM_HEADERTYPE != 9    //NOTE
                                && r.SEGM_HEADERTYPE != 10 && r.SEGM_HEADERTYPE != 11
                                && r.SEGM_HEADERTYPE != 19 && r.SEGM_HEADERTYPE != 20 && r.SEGM_HEADERTYPE != 21
                             orderby r.SEGM_SORT
                             select r;
            jj = 0;
            foreach (var cSEGM_TBL in cSEGM_TBLs)
            {
                mEMO = cSEGM_TBL.SEGM_MEMO;
                divStr = mEMO.Split2('-');
                // Each consecutive node pair in the memo gets the next number, and that number
                // goes to the element running from the first node to the second. jj keeps counting
                // across segments and advances even when no element matches, so the numbers can
                // have gaps.
                for (ii = 0; ii < divStr.Length - 1; ii++)
                {
                    jj++;
                    var bEL_TBL = PCF_EL_TBLs.Where(r => r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()).FirstOrDefault();
                    if (bEL_TBL != null)
                    {
                        bEL_TBL.EL_REF_SORT = jj;
                    }
                    else
                    {
                        string here = "Here";
                    }
                }
                tmpInt = cSEGM_TBL.SEGM_ID;
            }
            // Elements numbered so far keep their numbers if the work is cancelled here.
            if ((sender as BackgroundWorker).CancellationPending == true)
                return;
            // Change Seg Segment (Leg @ Seg Segment) -->
            // Grouping(Leg / Offset) & Ordering(ASC / DESC)
            var bSEGM_TBLs = from a in
                                 from r1 in PCF_SEGM_TBLs
                                 where r1.SEGM_REF_AVAIL == true
                                       && new int[] { 9, 10, 19, 20 }.Contains(r1.SEGM_HEADERTYPE)
                                 join r2 in
                                     (from r in PCF_SEGM_TBLs
                                      where r.SEGM_REF_AVAIL == true
                                            && (r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 21)
                                      select r)
                                     on r1.SEGM_SNODE equals r2.SEGM_SNODE into rs2D
                                 from r2 in rs2D.DefaultIfEmpty()
                                 select new { r1, r2 }
                             orderby a.r1.SEGM_SORT
                             select new { a.r1.SEGM_STYPE, a.r1.SEGM_SNODE, a.r1.SEGM_MEMO, a.r1.SEGM_HEADERTYPE, SEGM_MEMO2 = a.r2?.SEGM_MEMO };
            // Types 9, 10, 19 and 20 are left-joined on start node with types 11 and 21, so each
            // one is numbered first and any partner follows straight after it. Several partners at
            // the same node repeat the row, and later rows renumber the same elements with higher
            // values.
            foreach (var bSEGM_TBL in bSEGM_TBLs)
            {
                mEMO = bSEGM_TBL.SEGM_MEMO;
                divStr = mEMO.Split2('-');
                for (ii = 0; ii < divStr.Length - 1; ii++)
                {
                    jj++;
                    // As in the first pass, a node pair with no matching element is skipped.
                    var aEL_TBL = PCF_EL_TBLs.Where(r => r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()).FirstOrDefault();
                    if (aEL_TBL != null)
                        aEL_TBL.EL_REF_SORT = jj;
                }
                // The value is null when no type 11 or 21 segment shares the start node, and then
                // only the primary memo is numbered.
                if (bSEGM_TBL.SEGM_MEMO2 != null)
                {
                    mEMO = bSEGM_TBL.SEGM_MEMO2;
                    divStr = mEMO.Split2('-');
                    for (ii = 0; ii < divStr.Length - 1; ii++)
                    {
                        jj++;
                        var aEL_TBL = PCF_EL_TBLs.Where(r => r.EL_FROM == divStr[ii].ToInt32() && r.EL_TO == divStr[ii + 1].ToInt32()).FirstOrDefault();
                        if (aEL_TBL != null)
                            aEL_TBL.EL_REF_SORT = jj;
                    }
                }
            }
            // Change Seg Segment (Leg @ Seg Segment) <--
        }
    }
}
