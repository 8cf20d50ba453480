/*
 * Orients pipe elements in PCF_EL_TBLs and groups them into segments in PCF_SEGM_TBLs, the element
 * and segment tables this partial class keeps as shared state. FIND_START_RING_C2PCF picks an
 * unassigned element, preferring one that touches a junction node at the lowest Y coordinate, and
 * returns its nodes, size and direction through ref parameters. NEWSEGMENTS_RING_C2PCF takes those
 * values and walks element to element from the end node. It stamps each element it visits with a
 * new segment number and flips any element met backwards through ReverseElement_C2PCF, so every
 * element in a segment points along the walk. When the finder picks an element in flipped
 * orientation, it reverses that element, so its outputs match the stored element the walker starts
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RalleTro.Extensions;
using Xbim.Ifc;



namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Passes 0 as the segment number, which selects the lookup by id alone, so the first
        /// element with this id is reversed whatever segment it belongs to.
        /// </summary>
        public void ReverseElement_C2PCF(int eL_ID)
        {
            ReverseElement_C2PCF(eL_ID, 0);
        }

        /// <summary>
        /// Flips one element in place by swapping its from and to nodes and negating its offsets
        /// and reference vector; for example, from 3 to 8 with DX 100 becomes from 8 to 3 with DX
        /// -100. A nonzero sEG_ID limits the match to elements already in that segment. Only the
        /// first match changes, nothing happens when none matches, and two calls restore the
        /// original.
        /// </summary>
        public void ReverseElement_C2PCF(int eL_ID, int sEG_ID)
        {
            int eL_FROM = 0, eL_TO = 0;
            double eL_DX = 0, eL_DY = 0, eL_DZ = 0, eL_REF_VX = 0, eL_REF_VY = 0, eL_REF_VZ = 0;

            if (sEG_ID != 0)
            {
                var r = (from r1 in PCF_EL_TBLs
                         where r1.EL_REF_SEGNO == sEG_ID && r1.EL_ID == eL_ID
                         select r1).FirstOrDefault();
                if (r != null)
                {
                    // Values are read into locals before being written back, because writing
                    // EL_FROM first would lose the old value that EL_TO needs.
                    eL_FROM = r.EL_TO;
                    eL_TO = r.EL_FROM;
                    eL_DX = -1 * r.EL_DX;
                    eL_DY = -1 * r.EL_DY;
                    eL_DZ = -1 * r.EL_DZ;
                    eL_REF_VX = -1 * r.EL_REF_VX;
                    eL_REF_VY = -1 * r.EL_REF_VY;
                    eL_REF_VZ = -1 * r.EL_REF_VZ;

                    r.EL_FROM = eL_FROM;
                    r.EL_TO = eL_TO;
                    r.EL_DX = eL_DX;
                    r.EL_DY = eL_DY;
                    r.EL_DZ = eL_DZ;
                    r.EL_REF_VX = eL_REF_VX;
                    r.EL_REF_VY = eL_REF_VY;
                    r.EL_REF_VZ = eL_REF_VZ;
                }
            }
            else
            {
                var r = (from r1 in PCF_EL_TBLs
                         where r1.EL_ID == eL_ID
                         select r1).FirstOrDefault();
                if (r != null)
                {
                    eL_FROM = r.EL_TO;
                    eL_TO = r.EL_FROM;
                    eL_DX = -1 * r.EL_DX;
                    eL_DY = -1 * r.EL_DY;
                    eL_DZ = -1 * r.EL_DZ;
                    eL_REF_VX = -1 * r.EL_REF_VX;
                    eL_REF_VY = -1 * r.EL_REF_VY;
                    eL_REF_VZ = -1 * r.EL_REF_VZ;

                    r.EL_FROM = eL_FROM;
                    r.EL_TO = eL_TO;
                    r.EL_DX = eL_DX;
                    r.EL_DY = eL_DY;
                    r.EL_DZ = eL_DZ;
                    r.EL_REF_VX = eL_REF_VX;
                    r.EL_REF_VY = eL_REF_VY;
                    r.EL_REF_VZ = eL_REF_VZ;
                }
            }
        }

        /// <summary>
        /// Picks the start element for a segment walk among elements with segment number 0 and
        /// reports its id, nodes, size and reference vector through the ref parameters. When no
        /// such element touches a junction node, it falls back to the unassigned element with the
        /// lowest id. When no unassigned element exists at all, eL_ID ends as 0 and the other
        /// outputs keep their incoming values.
        /// </summary>
        private void FIND_START_RING_C2PCF(List<int> junctionNodes, ref int eL_ID, ref int eL_FROM, ref int eL_TO, ref string eL_REF_PSIZE, ref double eL_REF_VX, ref double eL_REF_VY, ref double eL_REF_VZ)
        {
            // Lists each unassigned element twice: once as stored (DIR 0) and once flipped (DIR
            // 1), with nodes swapped and vector negated, so either end can serve as the start node
            // NODE. The two rows differ in DIR, so Union cannot merge a stored row with its
            // flipped twin.
            var ij5 = (from r1 in PCF_EL_TBLs
                       where r1.EL_REF_SEGNO == 0
                       select new { r1.EL_ID, NODE = r1.EL_FROM, NODE2 = r1.EL_TO, DIR = 0, r1.EL_REF_PSIZE, VX = r1.EL_REF_VX, VY = r1.EL_REF_VY, VZ = r1.EL_REF_VZ, r1.EL_REF_SEGNO }).Union(
                      from r2 in PCF_EL_TBLs
                      where r2.EL_REF_SEGNO == 0
                      select new { r2.EL_ID, NODE = r2.EL_TO, NODE2 = r2.EL_FROM, DIR = 1, r2.EL_REF_PSIZE, VX = r2.EL_REF_VX * -1, VY = r2.EL_REF_VY * -1, VZ = r2.EL_REF_VZ * -1, r2.EL_REF_SEGNO }
                  );

            // Keeps the orientations whose start node is a junction, joins that node's
            // coordinates, and takes the lowest COOR_Y, breaking ties by the smaller node number.
            // For example, junction node 4 at Y 2.0 and node 9 at Y 1.5 give the orientation that
            // starts at node 9.
            var ij6 = (from r in ij5
                       where junctionNodes.Contains(r.NODE)
                       join r1 in PCF_COOR_TBLs on r.NODE equals r1.COOR_NODE
                       orderby r1.COOR_Y, r.NODE
                       select r).FirstOrDefault();

            if (ij6 != null)
            {
                eL_ID = ij6.EL_ID;
                eL_REF_PSIZE = ij6.EL_REF_PSIZE;
                eL_REF_VX = ij6.VX;
                eL_REF_VY = ij6.VY;
                eL_REF_VZ = ij6.VZ;
                eL_FROM = ij6.NODE;
                eL_TO = ij6.NODE2;

                // The outputs describe the flipped orientation, so the stored element is reversed
                // as well; otherwise its EL_FROM would not equal the returned eL_FROM.
                if (ij6.DIR == 1)
                {
                    ReverseElement_C2PCF(ij6.EL_ID);
                }
            }
            else
            {
                eL_ID = 0;
            }

            // This branch also runs when the chosen element's own id is 0.
            if (eL_ID == 0)
            {
                // The fallback keeps the element's stored orientation and does no reversal, so
                // eL_FROM and eL_TO come straight from the row.
                var ij7 = (from r in PCF_EL_TBLs
                           where r.EL_REF_SEGNO == 0
                           orderby r.EL_ID
                           select r).FirstOrDefault();

                if (ij7 != null)
                {
                    eL_ID = ij7.EL_ID;
                    eL_REF_PSIZE = ij7.EL_REF_PSIZE;
                    eL_REF_VX = ij7.EL_REF_VX;
                    eL_REF_VY = ij7.EL_REF_VY;
                    eL_REF_VZ = ij7.EL_REF_VZ;
                    eL_FROM = ij7.EL_FROM;
                    eL_TO = ij7.EL_TO;
                }
            }
        }

        /// <summary>
        /// Builds one segment from element eL_ID by walking from eL_TO through unassigned elements.
        /// The walk stops when it comes back to eL_FROM, reaches a node with no unassigned element,
        /// or meets a branch with no straight continuation. sEGM_ID returns the new segment number,
        /// and rFlag is 1 when a segment row was added and 0 otherwise.
        /// </summary>
        private void NEWSEGMENTS_RING_C2PCF(int eL_ID, int eL_FROM, int eL_TO, string eL_REF_PSIZE, double eL_REF_VX, double eL_REF_VY, double eL_REF_VZ, ref int sEGM_ID, ref int rFlag)
        {
            int sNODE = 0;
            string SEGM_MEMO = "";
            string SEGM_SPSIZE = "", SEGM_MINPSIZE = "", SEGM_MAXPSIZE = "";
            double SEGM_SVX = 0, SEGM_SVY = 0, SEGM_SVZ = 0;

            int nxtNode = 0;
            double sVX = 0, sVY = 0, sVZ = 0;

            // A new segment number is one above the highest present, or 1 for an empty table, so a
            // number is never reused while its row remains.
            if (PCF_SEGM_TBLs.Count == 0)
                sEGM_ID = 1;
            else
                sEGM_ID = (from r in PCF_SEGM_TBLs select r.SEGM_ID).Max() + 1;

            // The memo records the node path. For example, a start element from 5 to 7 begins it
            // as "-5-7-", and each step appends one node.
            SEGM_MEMO = "-" + eL_FROM.ToString() + "-" + eL_TO.ToString() + "-";
            sNODE = eL_TO;
            nxtNode = eL_TO;
            SEGM_SPSIZE = eL_REF_PSIZE;
            SEGM_MINPSIZE = eL_REF_PSIZE;
            SEGM_MAXPSIZE = eL_REF_PSIZE;
            SEGM_SVX = eL_REF_VX;
            SEGM_SVY = eL_REF_VY;
            SEGM_SVZ = eL_REF_VZ;
            sVX = SEGM_SVX;
            sVY = SEGM_SVY;
            sVZ = SEGM_SVZ;

            // == Build segments of elements ===============
            while (sNODE != 0 && sNODE != eL_FROM)
            {
                // Candidates are the unassigned elements touching the current node, other than the
                // start element. Each visited element gets the segment number and drops out of
                // later queries, so the walk never goes back along an element it has used.
                var ij = (from r in PCF_EL_TBLs
                          where r.EL_REF_SEGNO == 0 && (r.EL_FROM == sNODE || r.EL_TO == sNODE)
                          && r.EL_ID != eL_ID
                          select r).ToList();
                if (ij.Count() > 0)
                {
                    foreach (var r1 in ij)
                    {
                        // A single candidate means the node is a plain pass-through, so that
                        // element is followed whatever its direction.
                        if (ij.Count() == 1)
                        {
                            eL_REF_PSIZE = r1.EL_REF_PSIZE;
                            // Sizes are compared as integers, so a non-numeric size string makes
                            // Convert.ToInt32 throw a FormatException. The else-if is enough
                            // because the minimum and maximum start equal and the minimum never
                            // exceeds the maximum, so one size cannot be both below the minimum
                            // and above the maximum.
                            if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(SEGM_MINPSIZE))
                            {
                                SEGM_MINPSIZE = eL_REF_PSIZE;
                            }
                            else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(SEGM_MAXPSIZE))
                            {
                                SEGM_MAXPSIZE = eL_REF_PSIZE;
                            }

                            // The element points away from the current node, so its EL_TO is the
                            // next node and its vector already matches the walk.
                            if (r1.EL_TO != sNODE)
                            {
                                SEGM_MEMO = SEGM_MEMO + r1.EL_TO.ToString() + "-";
                                sNODE = r1.EL_TO;

                                sVX = r1.EL_REF_VX;
                                sVY = r1.EL_REF_VY;
                                sVZ = r1.EL_REF_VZ;

                                r1.EL_REF_SEGNO = sEGM_ID;
                                nxtNode = sNODE;
                            }
                            else
                            {
                                // The element points toward the current node, so the walk uses its
                                // negated vector and the element is then reversed. EL_FROM is read
                                // before the reversal, so sNODE gets the far node.
                                SEGM_MEMO = SEGM_MEMO + r1.EL_FROM.ToString() + "-";
                                sNODE = r1.EL_FROM;

                                sVX = r1.EL_REF_VX * -1;
                                sVY = r1.EL_REF_VY * -1;
                                sVZ = r1.EL_REF_VZ * -1;
                                ReverseElement_C2PCF(r1.EL_ID);

                                r1.EL_REF_SEGNO = sEGM_ID;
                                nxtNode = sNODE;
                            }
                        }
                        else if (ij.Count() > 1)
                        {
                            // At a branch, the walk only goes on along a candidate nearly parallel
                            // to the current walk direction. For unit vectors, a dot product above
                            // 0.99 means within about 8 degrees; for example, (1,0,0) against
                            // (0.995,0.0998,0) gives 0.995. The break stops at the first such
                            // candidate.
                            if ((sVX * r1.EL_REF_VX + sVY * r1.EL_REF_VY + sVZ * r1.EL_REF_VZ) > 0.99)
                            {
                                eL_REF_PSIZE = r1.EL_REF_PSIZE;
                                if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(SEGM_MINPSIZE))
                                {
                                    SEGM_MINPSIZE = eL_REF_PSIZE;
                                }
                                else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(SEGM_MAXPSIZE))
                                {
                                    SEGM_MAXPSIZE = eL_REF_PSIZE;
                                }

                                SEGM_MEMO = SEGM_MEMO + r1.EL_TO.ToString() + "-";
                                nxtNode = r1.EL_TO;

                                sNODE = r1.EL_TO;
                                sVX = r1.EL_REF_VX;
                                sVY = r1.EL_REF_VY;
                                sVZ = r1.EL_REF_VZ;

                                r1.EL_REF_SEGNO = sEGM_ID;

                                break;
                            }
                            else if ((sVX * r1.EL_REF_VX + sVY * r1.EL_REF_VY + sVZ * r1.EL_REF_VZ) < -0.99)
                            {
                                // A dot product below -0.99 means the candidate runs nearly
                                // straight on but is stored backwards, so the walk enters it at
                                // its EL_FROM and reverses it.
                                eL_REF_PSIZE = r1.EL_REF_PSIZE;
                                if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(SEGM_MINPSIZE))
                                {
                                    SEGM_MINPSIZE = eL_REF_PSIZE;
                                }
                                else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(SEGM_MAXPSIZE))
                                {
                                    SEGM_MAXPSIZE = eL_REF_PSIZE;
                                }

                                SEGM_MEMO = SEGM_MEMO + r1.EL_FROM.ToString() + "-";
                                nxtNode = r1.EL_FROM;

                                sNODE = r1.EL_FROM;
                                sVX = r1.EL_REF_VX * -1;
                                sVY = r1.EL_REF_VY * -1;
                                sVZ = r1.EL_REF_VZ * -1;
                                ReverseElement_C2PCF(r1.EL_ID);

                                r1.EL_REF_SEGNO = sEGM_ID;
                                break;
                            }

                            // This runs for each candidate that is not nearly parallel. A later
                            // match in the list resets sNODE; if none matches, sNODE stays 0, the
                            // while loop ends, and nxtNode is left on the branch node.
                            sNODE = 0;
                        }
                    }
                }
                else
                {
                    // No unassigned element touches this node, so the segment ends here and
                    // nxtNode records this node as the end node.
                    nxtNode = sNODE;
                    sNODE = 0;
                    break;
                }
            }

            // Reaching eL_FROM again means the ring closed, so the segment starts and ends at the
            // same node. The start vector is the start element's and the end vector the last
            // direction walked.
            if (nxtNode == eL_FROM)
            {
                // The row is added first and then filled through the last index, so these
                // assignments must stay after the Add.
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ID = sEGM_ID;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SNODE = eL_FROM;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVX = SEGM_SVX;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVY = SEGM_SVY;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVZ = SEGM_SVZ;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_STYPE = 0;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SPSIZE = SEGM_SPSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ENODE = nxtNode;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVX = sVX;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVY = sVY;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVZ = sVZ;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ETYPE = 0;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EPSIZE = eL_REF_PSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MINPSIZE = SEGM_MINPSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MAXPSIZE = SEGM_MAXPSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MEMO = SEGM_MEMO;

                rFlag = 1;
            }
            else
            {
                // Outside a closed ring, the memo parts decide whether anything was recorded. A
                // memo that splits into at most one part adds no segment and sets rFlag to 0.
                string[] divStr = SEGM_MEMO.Split2("-");

                if (divStr.Count() > 1)
                {
                    PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());

                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ID = sEGM_ID;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SNODE = eL_FROM;
                    // The start vector is first set to the last walk direction. It is replaced
                    // below by the start element's vector when that element is found.
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVX = sVX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVY = sVY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVZ = sVZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_STYPE = 0;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SPSIZE = SEGM_SPSIZE;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MINPSIZE = SEGM_MINPSIZE;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MAXPSIZE = SEGM_MAXPSIZE;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_MEMO = SEGM_MEMO;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ENODE = nxtNode;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVX = sVX;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVY = sVY;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EVZ = sVZ;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_ETYPE = 0;
                    PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_EPSIZE = eL_REF_PSIZE;

                    // Looks up the element whose from and to nodes equal the first two memo parts,
                    // read through the ToInt32 extension. When one is found, its vector and size
                    // become the segment's start values.
                    var r1 = (from r in PCF_EL_TBLs
                              where r.EL_FROM == divStr[0].ToInt32() && r.EL_TO == divStr[1].ToInt32()
                              select r).FirstOrDefault();
                    if (r1 != null)
                    {
                        PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVX = r1.EL_REF_VX;
                        PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVY = r1.EL_REF_VY;
                        PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SVZ = r1.EL_REF_VZ;
                        PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count() - 1].SEGM_SPSIZE = r1.EL_REF_PSIZE;
                    }

                    rFlag = 1;
                }
                else
                {
                    // rFlag 0 reports that no segment row was added for this start element.
                    rFlag = 0;
                }
            }
        }
    }
}
