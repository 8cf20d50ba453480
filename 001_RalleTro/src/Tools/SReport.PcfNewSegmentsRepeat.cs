/*
 * Splits the PCF element table into segments, each a chain of connected elements, and records them
 * in PCF_SEGM_TBLs. Elements leaving the caller's junction nodes at an angle start branch segments
 * (type 1), and nodes touched by a single element start free-end segments (type 0). Each segment
 * is then walked node by node: it claims elements through EL_REF_SEGNO, flips any element that
 * points against the walk, and collects its end node, end direction and pipe sizes. Elements still
 * unclaimed go to the ring helpers; then reducer-end sizes are read from node coordinates, empty
 * segments are dropped, some are reversed, and the sort helper orders the result. The element
 * table is changed in place throughout, and a BackgroundWorker passed as sender can stop the work
 * between stages.
 */
using RalleTro.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// _juncNodes holds the node numbers treated as junctions. When sender is not null it is
        /// cast to BackgroundWorker and its CancellationPending is polled, so a cancel returns with
        /// the tables only partly rebuilt.
        /// </summary>
        public void TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(List<int> _juncNodes, object sender)
        {
            string memo = "";
            int SEGM_ID = 0;
            int SEGM_SNODE = 0;
            int SEGM_TOP = 0;
            string s = "";
            string maxPSize = "";
            int type = 0;
            int countxx = 0;
            double dia = 0;
            double SEGM_SVX = 0;
            double SEGM_SVY = 0;
            double SEGM_SVZ = 0;
            int count = 0;
            string[] memoArray;
            SEGM_TOP = 0;
            string SEGM_SPSIZE = "";
            string NPS = "";
            int ntype = 0;
            int EL_ID = 0;
            int exit3 = 0;
            int dr = 0;
            int type1 = 0;
            int segmnr = 0;
            double EL_REF_VX = 0;
            double EL_REF_VY = 0;
            double EL_REF_VZ = 0;
            List<int> nDownhill = new List<int>();


            //Build ListNodeBEND - Bends with REF_NODE
            foreach (var r3 in PCF_BEND_TBLs)
            {
                // For each bend row the reference node is always added, and nodes 1 to 3 only when
                // nonzero; duplicates are kept. This list is used only by the final sort call.
                nDownhill.Add(r3.BEND_REF_NODE);
                if (r3.BEND_NODE1 != 0) nDownhill.Add(r3.BEND_NODE1);
                if (r3.BEND_NODE2 != 0) nDownhill.Add(r3.BEND_NODE2);
                if (r3.BEND_NODE3 != 0) nDownhill.Add(r3.BEND_NODE3);
            }


            //1. Create ElementsBackup - Raw Elements    
            PCF_SEGM_TBLs.Clear();
            // Every element is released from any earlier segment, because the walk stages treat
            // EL_REF_SEGNO 0 as unclaimed. This runs before the empty check, so an empty table
            // still ends with the segment list cleared.
            foreach (var r4 in PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO != 0).ToList())
            {
                r4.EL_REF_SEGNO = 0;
            }

            //Return in Elements Null
            if (PCF_EL_TBLs.Count == 0) return;

            // ---------------------------------------

            //2. Mark Brancheds
            List<int> eL_IDs_Branch = new List<int>();
            // nodesIN runs parallel to eL_IDs_Branch: entry i holds the junction at which element
            // i was marked, which later tells the branch segment where to start.
            var nodesIN = new List<int>();
            foreach (var node in _juncNodes)
            {
                // The element with the largest EL_OD at the junction supplies the reference
                // direction. First throws if a junction node has no element.
                var el = PCF_EL_TBLs.Where(r => r.EL_FROM == node || r.EL_TO == node).OrderByDescending(r => r.EL_OD).First();
                EL_REF_VX = el.EL_REF_VX;
                EL_REF_VY = el.EL_REF_VY;
                EL_REF_VZ = el.EL_REF_VZ;
                // If no other element at the node runs parallel to the reference (absolute dot
                // product above 0.99, about 8 degrees for unit vectors), the reference comes
                // instead from the first other element more than about 37 degrees off (dot below
                // 0.8). If there is no such element, the first direction stays.
                if (PCF_EL_TBLs.Where(r => (r.EL_FROM == node || r.EL_TO == node) && r.EL_ID != el.EL_ID && Math.Abs((r.EL_REF_VX) * (EL_REF_VX) + (r.EL_REF_VY) * (EL_REF_VY) + (r.EL_REF_VZ) * (EL_REF_VZ)) > 0.99).FirstOrDefault() == null)
                {
                    el = PCF_EL_TBLs.Where(r => (r.EL_FROM == node || r.EL_TO == node) && r.EL_ID != el.EL_ID && Math.Abs((r.EL_REF_VX) * (EL_REF_VX) + (r.EL_REF_VY) * (EL_REF_VY) + (r.EL_REF_VZ) * (EL_REF_VZ)) < 0.8).FirstOrDefault();
                    if (el != null)
                    {
                        EL_REF_VX = el.EL_REF_VX;
                        EL_REF_VY = el.EL_REF_VY;
                        EL_REF_VZ = el.EL_REF_VZ;
                    }
                }
                count = 0;
                // Each element at the node whose absolute dot with the reference is below 0.8 is
                // flagged as a branch. Example: with A and B along X and C along Y, A stays the
                // reference, B is parallel and C gives dot 0 and is flagged. With only A along X
                // and C along Y, the reference switches to C, so A is flagged instead. An element
                // touching two junctions can be listed twice, and IndexOf later finds its first
                // entry.
                foreach (var r12 in PCF_EL_TBLs.Where(r => (r.EL_FROM == node || r.EL_TO == node) && Math.Abs((r.EL_REF_VX) * (EL_REF_VX) + (r.EL_REF_VY) * (EL_REF_VY) + (r.EL_REF_VZ) * (EL_REF_VZ))  < 0.8).ToList())
                {
                    r12.EL_REF_BRAN = 1;
                    eL_IDs_Branch.Add(r12.EL_ID);
                    nodesIN.Add(node);
                } 
            }


            // -------------------

            //3. Analyze Elements Branchs
            //---
            countxx = 0;
            type = 1;
            // Branch segments get type 1 and IDs 1, 2, ... in EL_ID order. countxx keeps counting
            // into the free-end segments, so IDs do not repeat.
            var elementsBranch = PCF_EL_TBLs.Where(r => r.EL_REF_BRAN == 1 && eL_IDs_Branch.Contains(r.EL_ID)).OrderBy(r => r.EL_ID);
            foreach (var r5 in elementsBranch)
            {
                countxx++;
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = countxx;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = type;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = r5.EL_REF_PSIZE;
                int topNode = 0;
                // Looks up the junction at which this element was flagged; that junction becomes
                // the segment's start.
                topNode = nodesIN[eL_IDs_Branch.IndexOf(r5.EL_ID)];

                // The segment must start at the junction and point away from it. If the element
                // already begins there its vector is used; otherwise the vector is negated and
                // ReverseElement_C2PCF is called for the element. The memo starts as "-node-" and
                // gains "node-" for each element claimed.
                if (r5.EL_FROM == topNode)
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = r5.EL_FROM;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = r5.EL_REF_VX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = r5.EL_REF_VY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = r5.EL_REF_VZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r5.EL_FROM.ToString() + "-";
                }
                else
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = r5.EL_TO;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = r5.EL_REF_VX * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = r5.EL_REF_VY * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = r5.EL_REF_VZ * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r5.EL_TO.ToString() + "-";
                    ReverseElement_C2PCF(r5.EL_ID);
                }
            }
            // Cancellation is checked between stages; returning here leaves the new segments
            // without end data.
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;


            // -------------------

            //4. Create ElementsBackup - Classified Elements 
            type = 0;
            // Pairs every element with each of its two nodes. Union removes duplicate pairs, so an
            // element whose FROM equals TO gives a single pair.
            var xUnion = PCF_EL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_FROM }).Union(PCF_EL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_TO }));
            // A node found in exactly one pair is touched by a single element, a free end of the
            // network. Min simply picks that element's ID.
            var xFirst = xUnion.GroupBy(r => r.NODE).Where(gr => gr.Count() == 1).Select(gr => new { NODE = gr.Key, EL_ID = gr.Min(r1 => r1.EL_ID) });
            var xJoin = xFirst.Join(PCF_EL_TBLs, r1 => r1.EL_ID, r2 => r2.EL_ID, (r1, r2) => new { r1, r2 }).OrderBy(a => a.r1.EL_ID)
                        .Select(a => new { NODE = a.r1.NODE, EL_ID = a.r2.EL_ID, EL_FROM = a.r2.EL_FROM, EL_TO = a.r2.EL_TO, EL_REF_VX = a.r2.EL_REF_VX, EL_REF_VY = a.r2.EL_REF_VY, EL_REF_VZ = a.r2.EL_REF_VZ, EL_REF_PSIZE = a.r2.EL_REF_PSIZE });


            // -------------------------

            //5 . Analyze Elements Classified
            foreach (var r6 in xJoin)
            {
                // Free-end segments get type 0, and their IDs continue after the branch segments.
                countxx++;
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = countxx;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = type;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = r6.EL_REF_PSIZE;
                // Same orientation rule as for branches: the free-end node becomes SEGM_SNODE, and
                // if it is the element's TO end the vector is negated and the element reversed.
                if (r6.NODE == r6.EL_FROM)
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = r6.EL_FROM;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = r6.EL_REF_VX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = r6.EL_REF_VY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = r6.EL_REF_VZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r6.EL_FROM.ToString() + "-";
                }
                else
                {
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = countxx;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = r6.EL_TO;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = r6.EL_REF_VX * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = r6.EL_REF_VY * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = r6.EL_REF_VZ * -1;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r6.EL_TO.ToString() + "-";
                    ReverseElement_C2PCF(r6.EL_ID);
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

            // -------------------

            //8. Analyze Segments 


            var _PCF_SEGM_TBL = PCF_SEGM_TBLs.OrderByDescending(r => r.SEGM_STYPE).ThenBy(r => r.SEGM_ID);
            countxx = 0;
            foreach (var r7 in _PCF_SEGM_TBL)
            {
                countxx++;
                SEGM_SNODE = r7.SEGM_SNODE;
                memo = r7.SEGM_MEMO;
                SEGM_ID = r7.SEGM_ID;
                SEGM_SVX = r7.SEGM_SVX;
                SEGM_SVY = r7.SEGM_SVY;
                SEGM_SVZ = r7.SEGM_SVZ;
                SEGM_SPSIZE = r7.SEGM_SPSIZE;
                maxPSize = r7.SEGM_SPSIZE;
                // Walks until SEGM_SNODE becomes 0. Each pass claims one unclaimed element
                // touching the current node and moves to that element's other node. SEGM_TOP
                // tracks the last node reached and becomes the end node.
                while (SEGM_SNODE != 0)
                {
                    if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

                    var elementsAvailable = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == SEGM_SNODE || r.EL_TO == SEGM_SNODE)).OrderBy(r => r.EL_ID);
                    // A single unclaimed element at the node is followed whatever its direction.
                    if (elementsAvailable.Count() == 1)
                    {
                        var r3 = elementsAvailable.FirstOrDefault();
                        s = r3.EL_REF_PSIZE;
                        // Sizes are compared as integers parsed from the size strings. A size
                        // below the running minimum lowers SEGM_SPSIZE; otherwise a size above
                        // maxPSize raises it. Example: start "4", then "2" makes the minimum 2,
                        // then "6" makes the maximum 6.
                        if (Convert.ToInt32(s) < Convert.ToInt32(SEGM_SPSIZE))
                        {
                            SEGM_SPSIZE = s;
                        }
                        else if (Convert.ToInt32(s) > Convert.ToInt32(maxPSize))
                        {
                            maxPSize = s;
                        }
                        // If the element leads away from the node, the walk moves to its TO end
                        // with the element's own vector. Otherwise the element points back at the
                        // node, so it is flipped in place (FROM and TO swapped, deltas and vector
                        // negated) and the walk moves to the old FROM end.
                        if (r3.EL_TO != SEGM_SNODE)
                        {
                            memo = memo + r3.EL_TO.ToString() + "-";
                            SEGM_SNODE = r3.EL_TO;
                            SEGM_SVX = r3.EL_REF_VX;
                            SEGM_SVY = r3.EL_REF_VY;
                            SEGM_SVZ = r3.EL_REF_VZ;
                            r3.EL_REF_SEGNO = SEGM_ID;
                            SEGM_TOP = SEGM_SNODE;
                        }
                        else
                        {
                            memo = memo + r3.EL_FROM.ToString() + "-";
                            SEGM_SNODE = r3.EL_FROM;
                            SEGM_SVX = r3.EL_REF_VX * -1;
                            SEGM_SVY = r3.EL_REF_VY * -1;
                            SEGM_SVZ = r3.EL_REF_VZ * -1;
                            r3.EL_REF_SEGNO = SEGM_ID;
                            r3.EL_FROM = r3.EL_TO;
                            r3.EL_TO = SEGM_SNODE;
                            r3.EL_DX = r3.EL_DX * -1;
                            r3.EL_DY = r3.EL_DY * -1;
                            r3.EL_DZ = r3.EL_DZ * -1;
                            r3.EL_REF_VX = r3.EL_REF_VX * -1;
                            r3.EL_REF_VY = r3.EL_REF_VY * -1;
                            r3.EL_REF_VZ = r3.EL_REF_VZ * -1;
                            SEGM_TOP = SEGM_SNODE;
                        }
                        //// Both ends in Junction Node
                        if (r3.EL_REF_BRAN == 1)
                        {
                            // Reaching a branch element can end the segment, with that element
                            // kept in it. The memo "-a-b-" splits into four parts, so Length - 1
                            // is 3 when exactly one element has been claimed and 4 or more after
                            // two or more.
                            memoArray = memo.Split('-');
                            // Two or more elements claimed means the walk has come into a branch
                            // element from elsewhere, so it stops here with end type 1.
                            if (memoArray.Length - 1 >= 4)
                            {
                                SEGM_SNODE = 0;
                                ntype = 1;
                            }
                            else if (memoArray.Length - 1 == 3)
                            {
                                // With one element claimed, the walk stops only if both of its
                                // nodes are junctions and no unclaimed element at the new node
                                // runs parallel to it (absolute dot above 0.99). Otherwise it
                                // carries on.
                                if (_juncNodes.Contains(memoArray[1].ToInt32()) && _juncNodes.Contains(memoArray[2].ToInt32()))
                                {
                                    var z = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == SEGM_SNODE || r.EL_TO == SEGM_SNODE) && Math.Abs((r.EL_REF_VX) * (r3.EL_REF_VX) + (r.EL_REF_VY) * (r3.EL_REF_VY) + (r.EL_REF_VZ) * (r3.EL_REF_VZ)) > 0.99).FirstOrDefault();
                                    if (z == null)
                                    {
                                        SEGM_SNODE = 0;
                                        ntype = 1;
                                    }
                                }
                            }
                        }
                    }
                    else if (elementsAvailable.Count() > 1)
                    {
                        // At a node with several unclaimed elements the walk only goes straight
                        // on. The first element whose dot with the walk direction is above 0.99 is
                        // followed forward. One below -0.99 points back at the node, so it is
                        // flipped as above and followed to its FROM end.
                        foreach (var r9 in elementsAvailable)
                        {
                            if (SEGM_SVX * r9.EL_REF_VX + SEGM_SVY * r9.EL_REF_VY + SEGM_SVZ * r9.EL_REF_VZ > 0.99)
                            {
                                s = r9.EL_REF_PSIZE;
                                if (Convert.ToInt32(s) < Convert.ToInt32(SEGM_SPSIZE))
                                {
                                    SEGM_SPSIZE = s;
                                }
                                else if (Convert.ToInt32(s) > Convert.ToInt32(maxPSize))
                                {
                                    maxPSize = s;
                                }
                                memo = memo + r9.EL_TO.ToString() + "-";
                                SEGM_TOP = r9.EL_TO;
                                SEGM_SNODE = r9.EL_TO;
                                SEGM_SVX = r9.EL_REF_VX;
                                SEGM_SVY = r9.EL_REF_VY;
                                SEGM_SVZ = r9.EL_REF_VZ;
                                r9.EL_REF_SEGNO = SEGM_ID;
                                break;
                            }
                            else if (SEGM_SVX * r9.EL_REF_VX + SEGM_SVY * r9.EL_REF_VY + SEGM_SVZ * r9.EL_REF_VZ < -0.99)
                            {
                                s = r9.EL_REF_PSIZE;
                                if (Convert.ToInt32(s) < Convert.ToInt32(SEGM_SPSIZE))
                                {
                                    SEGM_SPSIZE = s;
                                }
                                else if (Convert.ToInt32(s) > Convert.ToInt32(maxPSize))
                                {
                                    maxPSize = s;
                                }
                                memo = memo + r9.EL_FROM.ToString() + "-";
                                SEGM_TOP = r9.EL_FROM;
                                SEGM_SNODE = r9.EL_FROM;
                                SEGM_SVX = r9.EL_REF_VX * -1;
                                SEGM_SVY = r9.EL_REF_VY * -1;
                                SEGM_SVZ = r9.EL_REF_VZ * -1;
                                r9.EL_REF_SEGNO = SEGM_ID;
                                r9.EL_FROM = r9.EL_TO;
                                r9.EL_TO = SEGM_SNODE;
                                r9.EL_DX = r9.EL_DX * -1;
                                r9.EL_DY = r9.EL_DY * -1;
                                r9.EL_DZ = r9.EL_DZ * -1;
                                r9.EL_REF_VX = r9.EL_REF_VX * -1;
                                r9.EL_REF_VY = r9.EL_REF_VY * -1;
                                r9.EL_REF_VZ = r9.EL_REF_VZ * -1;
                                break;
                            }
                            else
                            {
                                // A non-collinear element sets the stop values, but the loop goes
                                // on, so a later collinear element still overrides them and
                                // breaks. The walk ends with end type 1 only when no element here
                                // is collinear.
                                SEGM_SNODE = 0;
                                ntype = 1;
                            }
                        }
                    }
                    else if (elementsAvailable.Count() == 0)
                    {
                        // No unclaimed element touches the node, so the segment ends here with end
                        // type 0.
                        SEGM_TOP = SEGM_SNODE;
                        SEGM_SNODE = 0;
                        ntype = 0;
                    }
                }
                // Stores the walk's result. SEGM_EPSIZE takes s, the size last read during the
                // walks.
                r7.SEGM_ENODE = SEGM_TOP;
                r7.SEGM_MEMO = memo;
                r7.SEGM_EVX = SEGM_SVX;
                r7.SEGM_EVY = SEGM_SVY;
                r7.SEGM_EVZ = SEGM_SVZ;
                r7.SEGM_ETYPE = ntype;
                r7.SEGM_EPSIZE = s;
                r7.SEGM_MINPSIZE = SEGM_SPSIZE;
                r7.SEGM_MAXPSIZE = maxPSize;

            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

            // -------------------


            //9. Rings
            do
            {
                if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;
                // Elements still unclaimed after the walks go to the ring helpers, one start at a
                // time. The loop exits only once every element carries a segment number.
                var xRING = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0).OrderBy(r => r.EL_ID);
                if (xRING.Count() > 0)
                {
                    exit3 = 0;
                    // Gets the first segment of a ring and returns the value of el_id and the parameter calc
                    FIND_START_RING_C2PCF(_juncNodes, ref EL_ID, ref dr, ref type1, ref s, ref EL_REF_VX, ref EL_REF_VY, ref EL_REF_VZ);
                    // Receives the start element, dr, type1, size and vector chosen by
                    // FIND_START_RING_C2PCF, and returns a segment ID and segmnr through ref.
                    NEWSEGMENTS_RING_C2PCF(EL_ID, dr, type1, s, EL_REF_VX, EL_REF_VY, EL_REF_VZ, ref SEGM_ID, ref segmnr);
                    // Marked each record to sweape
                    if (segmnr == 1)
                    {
                        // When segmnr is 1, the start element itself gets that segment ID, so it
                        // no longer counts as unclaimed on the next pass.
                        var x = PCF_EL_TBLs.Where(r => r.EL_ID == EL_ID);
                        foreach (var r11 in x)
                        {
                            r11.EL_REF_SEGNO = SEGM_ID;
                        }
                    }
                    else
                    {
                        // back to the next start
                    }
                }
                else
                {
                    exit3 = 1;
                }
            } while (exit3 == 0);

            // -------------------

            // 11. Generate DN
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

            // Only type 0 segments are checked. Each is paired with every element that has
            // EL_REDAUX above 0 and touches the segment's start node, and that node's coordinate
            // row supplies COOR_REF_PSIZEN.
            var _pcf_segm_tbl = PCF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0);
            var _pcf_el_tbl = PCF_EL_TBLs.Where(r => r.EL_REDAUX > 0);
            // This is a cross join followed by a filter, so a segment touching two such elements
            // appears twice and gets the same update twice.
            var xxx = _pcf_segm_tbl.SelectMany(r1 => _pcf_el_tbl, (r1, r2) => new { r1, r2 }).Where(a => a.r1.SEGM_SNODE == a.r2.EL_FROM || a.r1.SEGM_SNODE == a.r2.EL_TO).Select(a => new { a.r1.SEGM_ID, a.r1.SEGM_SNODE, a.r1.SEGM_SPSIZE });
            var join1 = xxx.Join(PCF_COOR_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).OrderBy(a => a.r1.SEGM_ID).Select(a => new { a.r1.SEGM_ID, a.r1.SEGM_SNODE, a.r1.SEGM_SPSIZE, a.r2.COOR_REF_PSIZEN });
            foreach (var r in join1)
            {
                // A value of -1 is carried through as the string "-1". Any other value is
                // formatted with four decimals, passed through ODfromNPS and then NPSFROMOD in mm,
                // and PSize gives the size string that is compared with SEGM_SPSIZE.
                if (r.COOR_REF_PSIZEN == -1)
                {
                    s = "-1";
                }
                else
                {
                    dia = Convert.ToDouble(r.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
                    NPS = dia.NPSFROMOD(Unit_Ls.mm.ToString());
                    s = NPS.PSize();
                }
                // A size is written only when it differs, and it goes to every segment row with
                // that ID.
                if (r.SEGM_SPSIZE != s)
                {
                    var x = PCF_SEGM_TBLs.Where(r1 => r1.SEGM_ID == r.SEGM_ID);
                    foreach (var r2 in x)
                    {
                        r2.SEGM_SPSIZE = s;
                    }
                }
            }
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

            // 12. Generate UP
            var _pcf_segm_tblx = PCF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0);
            // Same steps for segment ends: segments whose end type is 0, and whose end node
            // touches an element with EL_REDAUX above 0, take SEGM_EPSIZE from that node's
            // coordinate row.
            var _pcf_el_tblx = PCF_EL_TBLs.Where(r => r.EL_REDAUX > 0);
            var xxxx = _pcf_segm_tblx.SelectMany(r1 => _pcf_el_tblx, (r1, r2) => new { r1, r2 }).Where(a => a.r1.SEGM_ENODE == a.r2.EL_FROM || a.r1.SEGM_ENODE == a.r2.EL_TO).Select(a => new { a.r1.SEGM_ID, a.r1.SEGM_ENODE, a.r1.SEGM_EPSIZE });
            var joinx = xxxx.Join(PCF_COOR_TBLs, r1 => r1.SEGM_ENODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).OrderBy(a => a.r1.SEGM_ID).Select(a => new { a.r1.SEGM_ID, a.r1.SEGM_ENODE, a.r1.SEGM_EPSIZE, a.r2.COOR_REF_PSIZEN });
            foreach (var r in joinx)
            {
                if (r.COOR_REF_PSIZEN == -1)
                {
                    s = "-1";
                }
                else
                {
                    dia = Convert.ToDouble(r.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
                    NPS = dia.NPSFROMOD("mm");
                    s = NPS.PSize();
                }
                if (r.SEGM_EPSIZE != s)
                {
                    var x = PCF_SEGM_TBLs.Where(r1 => r1.SEGM_ID == r.SEGM_ID);
                    foreach (var r2 in x)
                    {
                        r2.SEGM_EPSIZE = s;
                    }
                }
            }

            // -------------------
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;
            var ordSeg = PCF_SEGM_TBLs.OrderByDescending(r => r.SEGM_SPSIZE).ThenBy(r => r.SEGM_NUMEL);
            foreach (var r4 in ordSeg)
            {
                memoArray = r4.SEGM_MEMO.Split('-');
                // Element count from the memo: "-a-b-c-" splits into five parts, giving 5 - 3 = 2
                // elements. A segment that claimed nothing keeps "-a-" and gets 0.
                r4.SEGM_NUMEL = memoArray.Length - 3;
            }

            // -----------------

            //Clean Segment Zero
            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;
            // Segments that claimed no element are dropped, leaving gaps in the remaining IDs.
            PCF_SEGM_TBLs.RemoveAll(r => r.SEGM_NUMEL == 0);

            //Reverse Sement where necessary
            foreach (var r8 in PCF_SEGM_TBLs)
            {
                // Elements whose EL_REF_SEGNO equals SEGM_FID are used to judge node numbering.
                // Only those whose FROM and TO differ by at most 20 count, widening to 50 if none
                // qualify.
                var listEls = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == r8.SEGM_FID && !(Math.Abs(r.EL_FROM - r.EL_TO) > 20)).ToList();
                if (listEls.Count() == 0)
                {
                    listEls = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == r8.SEGM_FID && !(Math.Abs(r.EL_FROM - r.EL_TO) > 50)).ToList();
                }
                // With at least two such elements, a negative mean of TO minus FROM means node
                // numbers fall along the segment, so Segment_Reverse_C2PCF turns it. Example:
                // elements 30 to 25 and 25 to 20 give a mean of -5 and reverse the segment.
                if (listEls.Count() > 1 && listEls.Select(r => r.EL_TO - r.EL_FROM).ToList().Average() < 0)
                {
                    Segment_Reverse_C2PCF(r8.SEGM_ID);
                }
            }


            if (sender != null && (sender as BackgroundWorker).CancellationPending == true) return;

            // The final ordering gets the junction list and the bend nodes collected at the start.
            Segments_SEGM_SORT2_C2PCF(_juncNodes, nDownhill);


        }

    }
}
