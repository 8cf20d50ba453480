/*
 * Splits the element table PCF_EL_TBLs into pipe segments held in PCF_SEGM_TBLs, in a fixed
 * sequence of passes over shared, mutable tables. It first flags branch elements at each junction
 * node and opens a segment at each one. It then opens a segment at every node used by only one
 * element, and walks each segment through elements not yet assigned, flipping elements to follow
 * the walk and stamping EL_REF_SEGNO. Elements still unassigned go to the ring helpers. Finally it
 * corrects end pipe sizes from the coordinate table, counts elements per segment from the memo
 * string, drops empty segments, reverses segments whose node numbers mostly fall, and passes the
 * junction and bend node lists to Segments_SEGM_SORT2_C2PCF.
 */
namespace RalleTro.Tools
{
    using RalleTro;
    using RalleTro.Extensions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    public partial class SReport
    {
        /// <summary>
        /// Rebuilds PCF_SEGM_TBLs from scratch and rewrites EL_REF_SEGNO, EL_REF_BRAN and element
        /// orientation in PCF_EL_TBLs. Each entry in _juncNodes must be an end of at least one
        /// element, or the First() call below throws. When sender is not null it is polled for
        /// CancellationPending between passes; a cancelled run returns early and leaves both tables
        /// partly built.
        /// </summary>
        public void TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(List<int> _juncNodes, object sender)
        {
            string memo = "";
            int segmentId = 0;
            int node = 0;
            int endNode = 0;
            string pSize = "";
            string minPSize = "";
            string maxPSize = "";
            int startType = 0;
            int endType = 0;
            double vx = 0.0;
            double vy = 0.0;
            double vz = 0.0;
            int counter = 0;
            string[] parts;
            string nps = "";
            double od = 0.0;
            int ringResult = 0;
            int ringElementId = 0;
            int ringFrom = 0;
            int ringTo = 0;
            double refVX = 0.0;
            double refVY = 0.0;
            double refVZ = 0.0;
            // Holds the reference node of every bend, plus any of its three extra nodes that are
            // non-zero. These nodes take no part in building the segments and are only handed to
            // the final sort.
            List<int> bendNodes = new List<int>();
            foreach (CII_BEND_TBL bend in PCF_BEND_TBLs)
            {
                bendNodes.Add(bend.BEND_REF_NODE);
                if (bend.BEND_NODE1 != 0)
                {
                    bendNodes.Add(bend.BEND_NODE1);
                }
                if (bend.BEND_NODE2 != 0)
                {
                    bendNodes.Add(bend.BEND_NODE2);
                }
                if (bend.BEND_NODE3 != 0)
                {
                    bendNodes.Add(bend.BEND_NODE3);
                }
            }
            // Each run starts with an empty segment table and no element assigned, because the
            // walk below treats EL_REF_SEGNO 0 as still free.
            PCF_SEGM_TBLs.Clear();
            foreach (CII_EL_TBL item in (from r in PCF_EL_TBLs
                                         where r.EL_REF_SEGNO != 0
                                         select r).ToList())
            {
                item.EL_REF_SEGNO = 0;
            }
            // Returning here still leaves the segment table cleared.
            if (PCF_EL_TBLs.Count == 0)
            {
                return;
            }
            List<int> eL_IDs_Branch = new List<int>();
            List<int> n_BRANCH = new List<int>();
            foreach (int _juncNode in _juncNodes)
            {
                // The element with the largest EL_OD at the junction supplies the first reference
                // direction.
                CII_EL_TBL eL_TBL = (from r in PCF_EL_TBLs
                                     where r.EL_FROM == _juncNode || r.EL_TO == _juncNode
                                     orderby r.EL_OD descending
                                     select r).First();
                refVX = eL_TBL.EL_REF_VX;
                refVY = eL_TBL.EL_REF_VY;
                refVZ = eL_TBL.EL_REF_VZ;
                // If no other element at the node lies on that line (absolute dot product above
                // 0.99, within about 8 degrees), the reference moves to the first element that is
                // clearly off-line (absolute dot below 0.8, more than about 37 degrees). If there
                // is no such element, the first reference is kept.
                if ((from r in PCF_EL_TBLs
                     where (r.EL_FROM == _juncNode || r.EL_TO == _juncNode) && r.EL_ID != eL_TBL.EL_ID && Math.Abs(r.EL_REF_VX * refVX + r.EL_REF_VY * refVY + r.EL_REF_VZ * refVZ) > 0.99
                     select r).FirstOrDefault() == null)
                {
                    eL_TBL = (from r in PCF_EL_TBLs
                              where (r.EL_FROM == _juncNode || r.EL_TO == _juncNode) && r.EL_ID != eL_TBL.EL_ID && Math.Abs(r.EL_REF_VX * refVX + r.EL_REF_VY * refVY + r.EL_REF_VZ * refVZ) < 0.8
                              select r).FirstOrDefault();
                    if (eL_TBL != null)
                    {
                        refVX = eL_TBL.EL_REF_VX;
                        refVY = eL_TBL.EL_REF_VY;
                        refVZ = eL_TBL.EL_REF_VZ;
                    }
                }
                counter = 0;
                // Every element at the junction that is off-line from the reference is flagged
                // EL_REF_BRAN = 1. When the reference was switched, this can include the largest
                // element. The parallel lists eL_IDs_Branch and n_BRANCH share indexes. Example: a
                // tee with its run along X and its branch along Y gives a dot of 0 for the branch,
                // so only the branch is flagged. An element that branches at two junctions is
                // listed twice.
                foreach (CII_EL_TBL branch in from r in PCF_EL_TBLs
                                              where (r.EL_FROM == _juncNode || r.EL_TO == _juncNode) && Math.Abs(r.EL_REF_VX * refVX + r.EL_REF_VY * refVY + r.EL_REF_VZ * refVZ) < 0.8
                                              select r)
                {
                    branch.EL_REF_BRAN = 1;
                    eL_IDs_Branch.Add(branch.EL_ID);
                    n_BRANCH.Add(_juncNode);
                }
            }
            segmentId = 0;
            startType = 1;
            // Segments with start type 1 begin at the flagged branch elements, in EL_ID order.
            // Segment IDs count up from 1 here and continue through the free-end segments.
            IOrderedEnumerable<CII_EL_TBL> branchElements = from r in PCF_EL_TBLs
                                                            where r.EL_REF_BRAN == 1 && eL_IDs_Branch.Contains(r.EL_ID)
                                                            orderby r.EL_ID
                                                            select r;
            foreach (CII_EL_TBL item2 in branchElements)
            {
                segmentId++;
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segmentId;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = startType;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = item2.EL_REF_PSIZE;
                // IndexOf returns the first match, so an element listed at two junctions starts
                // from the junction it was recorded with first.
                int junctionNode = n_BRANCH[eL_IDs_Branch.IndexOf(item2.EL_ID)];
                // The segment must leave the junction. If the element already starts there, its
                // direction is used as stored. Otherwise the segment starts at EL_TO with the
                // negated direction, and ReverseElement_C2PCF is called on the element. The memo
                // begins as -node- and gains node- for each element walked.
                if (item2.EL_FROM == junctionNode)
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = item2.EL_FROM;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = item2.EL_REF_VX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = item2.EL_REF_VY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = item2.EL_REF_VZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + item2.EL_FROM.ToString() + "-";
                }
                else
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = item2.EL_TO;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = -item2.EL_REF_VX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = -item2.EL_REF_VY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = -item2.EL_REF_VZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + item2.EL_TO.ToString() + "-";
                    ReverseElement_C2PCF(item2.EL_ID);
                }
            }
            // The cast runs on every check, so a non-null sender must be a BackgroundWorker.
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            startType = 0;
            // Pairs every element with both of its end nodes. Union removes duplicate (EL_ID,
            // NODE) pairs by value, so an element whose two ends are the same node appears only
            // once.
            var elementNodes = (from r in PCF_EL_TBLs
                                select new
                                {
                                    r.EL_ID,
                                    NODE = r.EL_FROM
                                }).Union(from r in PCF_EL_TBLs
                                         select new
                                         {
                                             r.EL_ID,
                                             NODE = r.EL_TO
                                         });
            // A node found in exactly one pair is a free end touched by a single element. Min
            // simply takes that one element's ID from the one-member group.
            var queryMinMax = from r in elementNodes
                              group r by r.NODE into gr
                              where gr.Count() == 1
                              select new
                              {
                                  NODE = gr.Key,
                                  ELID = gr.Min(r1 => r1.EL_ID)
                              };
            // Joined back to the element rows and ordered by EL_ID, these become the start-type-0
            // segments, oriented away from the free end in the same way as the branch segments.
            var endElements = from r1 in queryMinMax
                              join r2 in PCF_EL_TBLs on r1.ELID equals r2.EL_ID
                              orderby r1.ELID
                              select new
                              {
                                  r1.NODE,
                                  r2.EL_ID,
                                  r2.EL_FROM,
                                  r2.EL_TO,
                                  r2.EL_REF_VX,
                                  r2.EL_REF_VY,
                                  r2.EL_REF_VZ,
                                  r2.EL_REF_PSIZE
                              };
            foreach (var item3 in endElements)
            {
                segmentId++;
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segmentId;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = startType;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = item3.EL_REF_PSIZE;
                if (item3.NODE == item3.EL_FROM)
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = item3.EL_FROM;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = item3.EL_REF_VX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = item3.EL_REF_VY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = item3.EL_REF_VZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + item3.EL_FROM.ToString() + "-";
                }
                else
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segmentId;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = item3.EL_TO;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = item3.EL_REF_VX * -1.0;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = item3.EL_REF_VY * -1.0;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = item3.EL_REF_VZ * -1.0;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + item3.EL_TO.ToString() + "-";
                    ReverseElement_C2PCF(item3.EL_ID);
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // Walk order is branch-start segments (type 1) first, then free-end segments, each
            // group by ID. Walked elements are stamped with EL_REF_SEGNO, so a free-end segment
            // whose line was already consumed from the other end finds nothing to take and ends up
            // with no elements.
            IOrderedEnumerable<REF_SEGM_TBL> segments = from r in PCF_SEGM_TBLs
                                                        orderby r.SEGM_STYPE descending, r.SEGM_ID
                                                        select r;
            counter = 0;
            foreach (REF_SEGM_TBL item4 in segments)
            {
                counter++;
                // Per-segment walk state is the current node, the memo, the travel direction and
                // the running min/max pipe size, all seeded from the start values. endNode,
                // endType and pSize are not reset here; they keep earlier values until the walk
                // assigns them.
                node = item4.SEGM_SNODE;
                memo = item4.SEGM_MEMO;
                segmentId = item4.SEGM_ID;
                vx = item4.SEGM_SVX;
                vy = item4.SEGM_SVY;
                vz = item4.SEGM_SVZ;
                minPSize = item4.SEGM_SPSIZE;
                maxPSize = item4.SEGM_SPSIZE;
                // Each pass takes at most one element. Node 0 is the stop signal, so a node
                // numbered 0 can't be walked.
                while (node != 0)
                {
                    if (sender != null && (sender as BackgroundWorker).CancellationPending)
                    {
                        return;
                    }
                    // Candidates are unassigned elements touching the current node, in EL_ID
                    // order. The query is lazy and is evaluated again by each Count() call.
                    IOrderedEnumerable<CII_EL_TBL> nextElements = from r in PCF_EL_TBLs
                                                                  where r.EL_REF_SEGNO == 0 && (r.EL_FROM == node || r.EL_TO == node)
                                                                  orderby r.EL_ID
                                                                  select r;
                    // When exactly one free element remains, it is taken whatever its direction,
                    // as a plain continuation of the line.
                    if (nextElements.Count() == 1)
                    {
                        CII_EL_TBL next = nextElements.FirstOrDefault();
                        pSize = next.EL_REF_PSIZE;
                        // Pipe sizes are numeric strings compared as integers, and Convert.ToInt32
                        // throws on non-numeric text. Example: with min 4 and max 4, a next size
                        // of 6 raises max to 6 and leaves min at 4.
                        if (Convert.ToInt32(pSize) < Convert.ToInt32(minPSize))
                        {
                            minPSize = pSize;
                        }
                        else if (Convert.ToInt32(pSize) > Convert.ToInt32(maxPSize))
                        {
                            maxPSize = pSize;
                        }
                        // An element pointing away from the node is followed to EL_TO as stored.
                        if (next.EL_TO != node)
                        {
                            memo = memo + next.EL_TO.ToString() + "-";
                            node = next.EL_TO;
                            vx = next.EL_REF_VX;
                            vy = next.EL_REF_VY;
                            vz = next.EL_REF_VZ;
                            next.EL_REF_SEGNO = segmentId;
                            endNode = node;
                        }
                        else
                        {
                            // Otherwise the walk moves to EL_FROM and flips the element in place.
                            // It swaps the ends and negates the deltas and direction, so the
                            // element now points along the walk.
                            memo = memo + next.EL_FROM.ToString() + "-";
                            node = next.EL_FROM;
                            vx = next.EL_REF_VX * -1.0;
                            vy = next.EL_REF_VY * -1.0;
                            vz = next.EL_REF_VZ * -1.0;
                            next.EL_REF_SEGNO = segmentId;
                            next.EL_FROM = next.EL_TO;
                            next.EL_TO = node;
                            next.EL_DX *= -1.0;
                            next.EL_DY *= -1.0;
                            next.EL_DZ *= -1.0;
                            next.EL_REF_VX *= -1.0;
                            next.EL_REF_VY *= -1.0;
                            next.EL_REF_VZ *= -1.0;
                            endNode = node;
                        }
                        // Reaching a flagged branch element can end the segment at the node just
                        // reached, with end type 1, the same value used for branch starts.
                        if (next.EL_REF_BRAN == 1)
                        {
                            // A memo with k elements has k + 1 nodes and splits into k + 3 pieces.
                            // For example, -10-20-30- gives '', 10, 20, 30, '' for two elements.
                            // So parts.Length - 1 of at least 4 means two or more elements were
                            // walked, and the segment stops.
                            parts = memo.Split(new char[1] { '-' });
                            if (!(parts.Length - 1 < 4))
                            {
                                node = 0;
                                endType = 1;
                            }
                            else if (parts.Length - 1 == 3 && _juncNodes.Contains(parts[1].ToInt32()) && _juncNodes.Contains(parts[2].ToInt32()))
                            {
                                // With one element so far (parts.Length - 1 == 3) joining two
                                // junction nodes, the walk continues only if a free element at the
                                // new node lies straight on (absolute dot above 0.99); otherwise
                                // it stops with end type 1. In every other case the walk goes on
                                // past the flagged element.
                                CII_EL_TBL straight = (from r in PCF_EL_TBLs
                                                       where r.EL_REF_SEGNO == 0 && (r.EL_FROM == node || r.EL_TO == node) && Math.Abs(r.EL_REF_VX * next.EL_REF_VX + r.EL_REF_VY * next.EL_REF_VY + r.EL_REF_VZ * next.EL_REF_VZ) > 0.99
                                                       select r).FirstOrDefault();
                                if (straight == null)
                                {
                                    node = 0;
                                    endType = 1;
                                }
                            }
                        }
                    }
                    else if (nextElements.Count() > 1)
                    {
                        // Several free elements meet here. The first in EL_ID order whose
                        // direction is parallel to the travel direction (dot above 0.99) is
                        // followed to EL_TO. One that is antiparallel (below -0.99) is flipped and
                        // followed to EL_FROM instead.
                        foreach (CII_EL_TBL item5 in nextElements)
                        {
                            if (vx * item5.EL_REF_VX + vy * item5.EL_REF_VY + vz * item5.EL_REF_VZ > 0.99)
                            {
                                pSize = item5.EL_REF_PSIZE;
                                if (Convert.ToInt32(pSize) < Convert.ToInt32(minPSize))
                                {
                                    minPSize = pSize;
                                }
                                else if (Convert.ToInt32(pSize) > Convert.ToInt32(maxPSize))
                                {
                                    maxPSize = pSize;
                                }
                                memo = memo + item5.EL_TO.ToString() + "-";
                                endNode = item5.EL_TO;
                                node = item5.EL_TO;
                                vx = item5.EL_REF_VX;
                                vy = item5.EL_REF_VY;
                                vz = item5.EL_REF_VZ;
                                item5.EL_REF_SEGNO = segmentId;
                                break;
                            }
                            if (vx * item5.EL_REF_VX + vy * item5.EL_REF_VY + vz * item5.EL_REF_VZ < -0.99)
                            {
                                pSize = item5.EL_REF_PSIZE;
                                if (Convert.ToInt32(pSize) < Convert.ToInt32(minPSize))
                                {
                                    minPSize = pSize;
                                }
                                else if (Convert.ToInt32(pSize) > Convert.ToInt32(maxPSize))
                                {
                                    maxPSize = pSize;
                                }
                                memo = memo + item5.EL_FROM.ToString() + "-";
                                endNode = item5.EL_FROM;
                                node = item5.EL_FROM;
                                vx = item5.EL_REF_VX * -1.0;
                                vy = item5.EL_REF_VY * -1.0;
                                vz = item5.EL_REF_VZ * -1.0;
                                item5.EL_REF_SEGNO = segmentId;
                                item5.EL_FROM = item5.EL_TO;
                                item5.EL_TO = node;
                                item5.EL_DX *= -1.0;
                                item5.EL_DY *= -1.0;
                                item5.EL_DZ *= -1.0;
                                item5.EL_REF_VX *= -1.0;
                                item5.EL_REF_VY *= -1.0;
                                item5.EL_REF_VZ *= -1.0;
                                break;
                            }
                            // A candidate that is neither marks a stop with end type 1, but the
                            // scan continues. A later straight candidate resets node and the walk
                            // goes on, while endType stays 1 until a later step sets it. If
                            // nothing matches, endNode keeps the last node reached.
                            node = 0;
                            endType = 1;
                        }
                    }
                    else if (nextElements.Count() == 0)
                    {
                        // No free element is left, either at a plain end or where every touching
                        // element already belongs to a segment; this gives end type 0.
                        endNode = node;
                        node = 0;
                        endType = 0;
                    }
                }
                // Writes back the walk's final state. SEGM_EPSIZE takes pSize, which is the size
                // of the last element taken, or the earlier value if the walk took none.
                item4.SEGM_ENODE = endNode;
                item4.SEGM_MEMO = memo;
                item4.SEGM_EVX = vx;
                item4.SEGM_EVY = vy;
                item4.SEGM_EVZ = vz;
                item4.SEGM_ETYPE = endType;
                item4.SEGM_EPSIZE = pSize;
                item4.SEGM_MINPSIZE = minPSize;
                item4.SEGM_MAXPSIZE = maxPSize;
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // Elements still unassigned were reached by no walk, and the ring helpers handle them
            // one start at a time. The loop exits only when the query finds no element with
            // EL_REF_SEGNO 0, so it depends on each pass assigning elements. Here counter serves
            // as the exit flag.
            do
            {
                if (sender != null && (sender as BackgroundWorker).CancellationPending)
                {
                    return;
                }
                IOrderedEnumerable<CII_EL_TBL> unassigned = from r in PCF_EL_TBLs
                                                            where r.EL_REF_SEGNO == 0
                                                            orderby r.EL_ID
                                                            select r;
                if (unassigned.Count() > 0)
                {
                    counter = 0;
                    // FIND_START_RING_C2PCF returns the start element, its ends, size and
                    // direction through ref parameters. These values go straight into
                    // NEWSEGMENTS_RING_C2PCF, which also receives segmentId and ringResult by ref.
                    FIND_START_RING_C2PCF(_juncNodes, ref ringElementId, ref ringFrom, ref ringTo, ref pSize, ref refVX, ref refVY, ref refVZ);
                    NEWSEGMENTS_RING_C2PCF(ringElementId, ringFrom, ringTo, pSize, refVX, refVY, refVZ, ref segmentId, ref ringResult);
                    // When ringResult is 1, the start element itself is stamped with the segment
                    // ID now held in segmentId.
                    if (ringResult == 1)
                    {
                        foreach (CII_EL_TBL item6 in from r in PCF_EL_TBLs
                                                     where r.EL_ID == ringElementId
                                                     select r)
                        {
                            item6.EL_REF_SEGNO = segmentId;
                        }
                    }
                }
                else
                {
                    counter = 1;
                }
            }
            while (counter == 0);
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // Finds type-0 start segments whose start node is an end of an element with EL_REDAUX
            // above zero. A node touched by several such elements yields repeated rows, and each
            // only repeats the same update.
            var startPoints = from r1 in PCF_SEGM_TBLs
                              where r1.SEGM_STYPE == 0
                              from r2 in (from r in PCF_EL_TBLs
                                          where r.EL_REDAUX > 0
                                          select r)
                              where r1.SEGM_SNODE == r2.EL_FROM || r1.SEGM_SNODE == r2.EL_TO
                              select new
                              {
                                  r1.SEGM_ID,
                                  r1.SEGM_SNODE,
                                  r1.SEGM_SPSIZE
                              };
            // The start node's coordinate row supplies COOR_REF_PSIZEN. A node with no coordinate
            // row drops out of the join.
            var startSizes = from r1 in startPoints
                             join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                             orderby r1.SEGM_ID
                             select new
                             {
                                 r1.SEGM_ID,
                                 r1.SEGM_SNODE,
                                 r1.SEGM_SPSIZE,
                                 r2.COOR_REF_PSIZEN
                             };
            foreach (var item7 in startSizes)
            {
                // A value of -1 is carried through as the string -1. Any other value is formatted
                // to four decimals and passed through ODfromNPS, NPSFROMOD in mm and PSize, giving
                // a size string that is compared with SEGM_SPSIZE.
                if (item7.COOR_REF_PSIZEN == -1.0)
                {
                    pSize = "-1";
                }
                else
                {
                    od = Convert.ToDouble(item7.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
                    nps = od.NPSFROMOD(Unit_Ls.mm.ToString());
                    pSize = nps.PSize();
                }
                // A size is written only when it differs, and then to every segment with that ID.
                if (item7.SEGM_SPSIZE != pSize)
                {
                    int id2 = item7.SEGM_ID;
                    IEnumerable<REF_SEGM_TBL> enumerable2 = from r in PCF_SEGM_TBLs
                                                            where r.SEGM_ID == id2
                                                            select r;
                    foreach (REF_SEGM_TBL item8 in enumerable2)
                    {
                        item8.SEGM_SPSIZE = pSize;
                    }
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // Applies the same correction to ends: segments with end type 0 whose end node touches
            // an element with EL_REDAUX above zero take SEGM_EPSIZE from that node's coordinate
            // row.
            var endPoints = from r1 in PCF_SEGM_TBLs
                            where r1.SEGM_ETYPE == 0
                            from r2 in (from r in PCF_EL_TBLs
                                        where r.EL_REDAUX > 0
                                        select r)
                            where r1.SEGM_ENODE == r2.EL_FROM || r1.SEGM_ENODE == r2.EL_TO
                            select new
                            {
                                r1.SEGM_ID,
                                r1.SEGM_ENODE,
                                r1.SEGM_EPSIZE
                            };
            var endSizes = from r1 in endPoints
                           join r2 in PCF_COOR_TBLs on r1.SEGM_ENODE equals r2.COOR_NODE
                           orderby r1.SEGM_ID
                           select new
                           {
                               r1.SEGM_ID,
                               r1.SEGM_ENODE,
                               r1.SEGM_EPSIZE,
                               r2.COOR_REF_PSIZEN
                           };
            foreach (var item9 in endSizes)
            {
                if (item9.COOR_REF_PSIZEN == -1.0)
                {
                    pSize = "-1";
                }
                else
                {
                    od = Convert.ToDouble(item9.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
                    nps = od.NPSFROMOD("mm");
                    pSize = nps.PSize();
                }
                if (item9.SEGM_EPSIZE != pSize)
                {
                    int id = item9.SEGM_ID;
                    IEnumerable<REF_SEGM_TBL> enumerable2 = from r in PCF_SEGM_TBLs
                                                            where r.SEGM_ID == id
                                                            select r;
                    foreach (REF_SEGM_TBL item10 in enumerable2)
                    {
                        item10.SEGM_EPSIZE = pSize;
                    }
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // The ordering does not affect the result, because each segment's NUMEL is set
            // independently.
            IOrderedEnumerable<REF_SEGM_TBL> iOrderedEnumerable4 = from r in PCF_SEGM_TBLs
                                                                   orderby r.SEGM_SPSIZE descending, r.SEGM_NUMEL
                                                                   select r;
            foreach (REF_SEGM_TBL item11 in iOrderedEnumerable4)
            {
                parts = item11.SEGM_MEMO.Split(new char[1] { '-' });
                // The element count comes from the memo. -5- (no element) gives 3 pieces and a
                // count of 0; -5-6-7- gives 5 pieces and a count of 2.
                item11.SEGM_NUMEL = parts.Length - 3;
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // Segments that took no element, such as a free end already consumed from its other
            // end, are removed. IDs are not renumbered here, so gaps can remain.
            PCF_SEGM_TBLs.RemoveAll((REF_SEGM_TBL r) => r.SEGM_NUMEL == 0);
            foreach (REF_SEGM_TBL r7 in PCF_SEGM_TBLs)
            {
                // Selects elements matched on SEGM_FID whose end node numbers differ by at most
                // 20, widening to 50 if none qualify. Larger jumps are left out of the direction
                // check.
                List<CII_EL_TBL> list3 = (from r in PCF_EL_TBLs
                                          where r.EL_REF_SEGNO == r7.SEGM_FID && !((r.EL_FROM - r.EL_TO).Abs() > 20)
                                          select r).ToList();
                if (list3.Count() == 0)
                {
                    list3 = (from r in PCF_EL_TBLs
                             where r.EL_REF_SEGNO == r7.SEGM_FID && !((r.EL_FROM - r.EL_TO).Abs() > 50)
                             select r).ToList();
                }
                // With two or more such elements, a negative mean of EL_TO - EL_FROM means node
                // numbers mostly fall along the segment, and Segment_Reverse_C2PCF is called.
                // Example: 30→20 and 20→10 give a mean of -10. A single element never triggers a
                // reverse.
                if (list3.Count() > 1)
                {
                    double num20 = (from r in list3
                                    select r.EL_TO - r.EL_FROM).ToList().Average();
                    if (num20 < 0.0)
                    {
                        Segment_Reverse_C2PCF(r7.SEGM_ID);
                    }
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending)
            {
                return;
            }
            // The final ordering uses the junction nodes and the bend nodes gathered at the start.
            Segments_SEGM_SORT2_C2PCF(_juncNodes, bendNodes);
        }
    }
}
