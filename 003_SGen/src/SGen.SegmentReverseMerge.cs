/*
 * Edits a segment model in place: segments in REF_SEGM_TBLs, their elements in CII_EL_TBLs (linked
 * by EL_REF_SEGNO) and node coordinates in CII_COOR_TBLs. A segment memo is its node list written
 * as "-n1-n2-...-", and every node or id lookup wraps the number in dashes so that "-1-" never
 * matches inside "-12-". Reversing a segment swaps its end attributes and flips its elements, and
 * can also realign the start direction of dummy segments that touch it. Merging appends one
 * segment's elements and memo to another, can then reverse the result, and finally fuses the two
 * joining nodes into one.
 */
using System;
using System.Linq;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Media.TextFormatting;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using ADODB;
using System.Data;
using System.Windows.Resources;
using S_Gen;


namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Numbers the connected groups of segments 1, 2, 3 and so on, starting from zero. Each
        /// group is seeded by the unassigned segment with the lowest SEGM_SORT and then grown until
        /// no other segment touches it.
        /// </summary>
        public void ReAssignSEGM_PART()
        {
            int NErr = 0;
            int ii = 0;
            int SEGM_SORT = 0;
            int SEGM_PART = 0;
            string SEGM_IDs = "";

            var query1 = from r in REF_SEGM_TBLs
                         select r;
            // Clearing every part first makes 0 mean "unassigned" for the whole run.
            foreach (var cur1 in query1)
            {
                cur1.SEGM_PART = 0;
            }

            do
            {
                var r1 = REF_SEGM_TBLs.Where(r => r.SEGM_PART == 0).OrderBy(r => r.SEGM_SORT).FirstOrDefault();

                if (r1 != null)
                {
                    // A new part number is opened only when a seed exists, so the numbers stay
                    // consecutive with no gaps.
                    SEGM_PART = SEGM_PART + 1;
                    r1.SEGM_PART = SEGM_PART;
                }
                else
                {
                    break;
                }
                do
                {
                    // NErr counts the segments pulled into the current part by one pass. A pass
                    // that adds nothing ends the growth of the part.
                    NErr = 0;
                  
                    // SEGM_IDs holds the ids already expanded, as "-3-7-"; checking "-7-" stops a
                    // segment from being expanded twice. The OrderBy buffers the members at the
                    // start of the pass, so segments added later are seen only on a re-query.
                    var cur2 = REF_SEGM_TBLs.Where(r => (r.SEGM_PART == SEGM_PART && !(SEGM_IDs.Contains("-" + r.SEGM_ID.ToString() + "-")))).OrderBy(r => r.SEGM_SORT);

                    foreach (var r2 in cur2)
                    {
                        SEGM_SORT = r2.SEGM_SORT;
                        SEGM_PART = r2.SEGM_PART;
                        if (SEGM_IDs == "")
                        {
                            SEGM_IDs = "-" + r2.SEGM_ID.ToString() + "-";
                        }
                        else
                        {
                            SEGM_IDs = SEGM_IDs + r2.SEGM_ID.ToString() + "-";
                        }
                        // Two segments are joined when IsConnected accepts their memos, or when
                        // either memo lists the other's start node plus one.
                        var gr = REF_SEGM_TBLs
                                .Where(r => r.SEGM_PART == 0 && (REF_SEGM_TBL.IsConnected(r2.SEGM_MEMO, r.SEGM_MEMO) || r2.SEGM_MEMO.Contains("-" + (r.SEGM_SNODE + 1).ToString() + "-") || r.SEGM_MEMO.Contains("-" + (r2.SEGM_SNODE + 1).ToString() + "-")));

                        foreach (var r3 in gr)
                        {
                            NErr = NErr + 1;
                            r3.SEGM_PART = SEGM_PART;
                        }
                        // Breaking out restarts the pass with a fresh query, so segments that were
                        // just added are expanded in their turn.
                        if (NErr > 0)
                        {
                            break;
                        }
                    }
                } while (NErr > 0);


                // Another part is needed while any segment still has part 0.
                ii = REF_SEGM_TBLs.Count(r => r.SEGM_PART == 0);
            } while (ii > 0);
        }

        /// <summary>
        /// Reverses one segment and its elements. When dummyProcess is set, it also re-aims the
        /// start vectors of the header-19 dummy segments that sit on the reversed node list.
        /// </summary>
        private void Segment_Reverse(int SEGM_ID, bool dummyProcess)
        {
            string SEGM_MEMO = "";
            string valdum = "";

            int ii = 0;
            double xx1 = 0.0;
            double yy1 = 0.0;
            double zz1 = 0.0;
            int ELBOW_NODE = 0;
            int SEGM_ID_DUM = 0;
            bool wLine = false;
            double Len = 0.0;
            double valdm = 0.0;

            int valdb = 0;

            // REF_SEGM_TBLs
            // ==========================================
            var r1 = REF_SEGM_TBLs.Where(r => r.SEGM_ID == SEGM_ID).FirstOrDefault();
            if (r1 != null)
            {
                SEGM_MEMO = r1.SEGM_MEMO;
                // Splitting "-4-5-6-" gives ["", "4", "5", "6", ""]; the loop runs from index 3
                // down to 1 and rebuilds "-6-5-4-".
                var maStr = SEGM_MEMO.Split('-');
                SEGM_MEMO = "-";
                for (ii = maStr.Length - 2; ii > 0; ii--)
                {
                    SEGM_MEMO = SEGM_MEMO + maStr[ii] + "-";
                }
                r1.SEGM_MEMO = SEGM_MEMO;
                valdb = r1.SEGM_SNODE ;
                r1.SEGM_SNODE = r1.SEGM_ENODE;
                r1.SEGM_ENODE = valdb;

                valdb = r1.SEGM_STYPE;
                r1.SEGM_STYPE = r1.SEGM_ETYPE;
                r1.SEGM_ETYPE = valdb;

                valdum = r1.SEGM_SPSIZE;
                r1.SEGM_SPSIZE = r1.SEGM_EPSIZE;
                r1.SEGM_EPSIZE = valdum;

                // Start and end vectors are swapped and negated, because each end's direction is
                // flipped when the path runs the other way.
                valdm = r1.SEGM_SVX;
                r1.SEGM_SVX = r1.SEGM_EVX * -1D;
                r1.SEGM_EVX = valdm * -1D;

                valdm = r1.SEGM_SVY;
                r1.SEGM_SVY = r1.SEGM_EVY * -1D;
                r1.SEGM_EVY = valdm * -1D;

                valdm = r1.SEGM_SVZ;
                r1.SEGM_SVZ = r1.SEGM_EVZ * -1D;
                r1.SEGM_EVZ = valdm * -1D;
   
            }
        
            // CII_EL_TBLs
            // =======================================
            var cur1 = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID);
            // Each element keeps its length, but its ends are swapped and its delta and reference
            // vector are negated.
            foreach (var r2 in cur1)
            {
                valdb = r2.EL_FROM;
                r2.EL_FROM = r2.EL_TO;
                r2.EL_TO = valdb;

                r2.EL_DX = r2.EL_DX * -1.0D;
                r2.EL_DY = r2.EL_DY * -1.0D;
                r2.EL_DZ = r2.EL_DZ * -1.0D;

                r2.EL_REF_VX = r2.EL_REF_VX * -1.0D;
                r2.EL_REF_VY = r2.EL_REF_VY * -1.0D;
                r2.EL_REF_VZ = r2.EL_REF_VZ * -1.0D;
            }
            if (dummyProcess == true)
            {
                // OUTPUTFILE "4" selects the variant that matches dummy start nodes as they are
                // and deletes and re-adds the elbow AP data. Every other value matches the start
                // node plus one.
                if (config_SGen.OUTPUTFILE == "4")
                {
                    wLine = true;
                }
                else
                {
                    wLine = false;
                }
                var cur2 = REF_SEGM_TBLs.Where(r => (r.SEGM_REF_AVAIL == true && r.SEGM_HEADERTYPE == 19));
              
                if (wLine == true)
                {
                    // SEGM_MEMO here is the reversed memo; it stays "" when no segment was found,
                    // and then nothing matches.
                    cur2 = cur2.Where(r => SEGM_MEMO.Contains("-" + r.SEGM_SNODE.ToString() + "-"));
                }
                else
                {
                    cur2 = cur2.Where(r => SEGM_MEMO.Contains("-" + (r.SEGM_SNODE + 1).ToString() + "-"));
                }
                
                foreach (var r2 in cur2)
                {
                    SEGM_ID_DUM = r2.SEGM_ID;
                    xx1 = r2.SEGM_SVX;
                    yy1 = r2.SEGM_SVY;
                    zz1 = r2.SEGM_SVZ;

                    var maStr = r2.SEGM_MEMO.Split('-');

                    // In the "4" variant the elbow is the second memo node plus one; otherwise it
                    // is the first memo node plus one. For a memo "-8-9-", that gives 10 and 9.
                    if (wLine)
                    {
                        ii = Convert.ToInt32(maStr[1]);
                        ELBOW_NODE = Convert.ToInt32(maStr[2]) + 1;
                    }
                    else
                    {
                        ii = 0;
                        ELBOW_NODE = Convert.ToInt32(maStr[1]) + 1;
                    }

                    if (ELBOW_NODE > 0)
                    {
                        // Looks for two distinct elements of the reversed segment, one ending at
                        // the elbow node and one starting there, whose reference vectors have |VY|
                        // below 0.5. For a unit vector, that means less than 30 degrees from the
                        // X-Z plane. Only the first pair found is used.
                        var r3 = CII_EL_TBLs.Where(r => (Math.Abs(r.EL_REF_VY) < 0.5 && r.EL_REF_SEGNO == SEGM_ID && r.EL_TO == ELBOW_NODE))
                                .SelectMany(elPre => CII_EL_TBLs.Where(r => (Math.Abs(r.EL_REF_VY) < 0.5 && r.EL_REF_SEGNO == SEGM_ID && r.EL_FROM == ELBOW_NODE)), (elPre, elRel) => new { elPre, elRel })
                                .Where(a => (a.elPre.EL_ID != a.elRel.EL_ID))
                                .Select(a => new { EL_ID_PRE = a.elPre.EL_ID, VX = a.elPre.EL_REF_VX, VY = a.elPre.EL_REF_VY, VZ = a.elPre.EL_REF_VZ, EL_ID_REL = a.elRel.EL_ID }).FirstOrDefault();

                        if (r3 != null)
                        {
                            // A dot product above 0.99 means the two unit directions lie within
                            // about 8 degrees of each other. The dummy segment then already points
                            // the right way, and the elbow is dropped.
                            if ((xx1 * r3.VX) + (yy1 * r3.VY) + (zz1 * r3.VZ) > 0.99D)
                            {
                                ELBOW_NODE = 0;
                            }
                            else
                            {
                                // Otherwise the dummy segment adopts the direction of the element
                                // that enters the elbow.
                                xx1 = r3.VX;
                                yy1 = r3.VY;
                                zz1 = r3.VZ;
                            }
                        }
                        else
                        {
                            ELBOW_NODE = 0;
                        }

                    }

                    if (ELBOW_NODE > 0)
                    {
                        if (wLine == true)
                        {
                            Add_Dummy_Nodes_Elements_Elbow_Node_AP_Delete(ELBOW_NODE);
                        }

                        // The element leaving the node before the elbow is turned in X and Z only
                        // and keeps its old length. For example, Len 2 with direction (0.6, 0,
                        // 0.8) gives DX 1.2 and DZ 1.6, while DY stays as it was.
                        var r4 = CII_EL_TBLs.Where(r => r.EL_FROM == ELBOW_NODE - 1).FirstOrDefault();
                        if (r4 != null)
                        {
                            Len = MyFunctions.Len(r4.EL_DX, r4.EL_DY, r4.EL_DZ);
                            r4.EL_DX = xx1 * Len;
                            r4.EL_DZ = zz1 * Len;

                            r4.EL_REF_VX = xx1;
                            r4.EL_REF_VZ = zz1;

                        }

                        var cur5 = CII_COOR_TBLs.Where(r => r.COOR_NODE == ELBOW_NODE).FirstOrDefault();
                        if (cur5 != null)
                        {

                            // The node after the elbow is moved by the same X and Z offset. This
                            // happens only when the elbow node itself has a coordinate row.
                            var  qe = CII_COOR_TBLs.Where(r => r.COOR_NODE == ELBOW_NODE + 1).FirstOrDefault();
                            if (qe != null)
                            {
                                qe.COOR_X = qe.COOR_X + (xx1 * Len);
                                qe.COOR_Z = qe.COOR_Z + (zz1 * Len);
                            }

                        }

                        if (wLine == true)
                        {
                            Add_Dummy_Nodes_Elements_Elbow_Node_AP(ELBOW_NODE);
                        }
                        else
                        {
                            // Without the AP rebuild, the change is recorded on the dummy segment:
                            // its start vector becomes the horizontal direction, with Y set to 0.
                            var r5 = REF_SEGM_TBLs.Where(r => r.SEGM_ID == SEGM_ID_DUM).FirstOrDefault();

                            if (r5 != null)
                            {
                                r5.SEGM_SVY = 0.0D;
                                r5.SEGM_SVX = xx1;
                                r5.SEGM_SVZ = zz1;
                            }
                        }
                    }
                }
            }

       }

        /// <summary>
        /// Plain reversal, with no dummy-segment realignment.
        /// </summary>
        internal void Segment_Reverse(int SEGM_ID)
        {
            Segment_Reverse(SEGM_ID, false);
        }

        /// <summary>
        /// Appends segment SEGMID2 to the end of SEGMID1 and deletes SEGMID2. If the end node of
        /// SEGMID1 differs from the start node of SEGMID2, the two nodes are fused into NODE1,
        /// placed at NEW_X, NEW_Y, NEW_Z.
        /// </summary>
        internal void Segment_Merge(int SEGMID1, int SEGMID2, double NEW_X = 0.0, double NEW_Y = 0.0, double NEW_Z = 0.0)
        {
            string SEGM_MEMO = "";

            int NODE1 = 0;
            int NODE2 = 0;

            bool Flag_Rev = false;
            double Len = 0.0;

            var r1 = REF_SEGM_TBLs.Where(r => r.SEGM_ID == SEGMID1).FirstOrDefault();
            var r2 = REF_SEGM_TBLs.Where(r => r.SEGM_ID == SEGMID2).FirstOrDefault();

            if (r1 != null && r2 != null)
            {
                NODE1 = r1.SEGM_ENODE ;
                NODE2 = r2.SEGM_SNODE ;
                // The length argument removes the "-NODE2-" prefix from the second memo. For
                // example, "-1-2-5-" and "-5-6-7-" with NODE2 = 5 give a length of 7 − 1 − 2 = 4,
                // which keeps "6-7-" and produces "-1-2-5-6-7-".
                SEGM_MEMO = r1.SEGM_MEMO + r2.SEGM_MEMO.Right(r2.SEGM_MEMO.Length - NODE2.ToString().Length - 2);
                r1.SEGM_NUMEL = r1.SEGM_NUMEL + r2.SEGM_NUMEL;
                r1.SEGM_MEMO = SEGM_MEMO;
                r1.SEGM_ENODE = r2.SEGM_ENODE;
                r1.SEGM_ETYPE = r2.SEGM_ETYPE;
                r1.SEGM_EPSIZE = r2.SEGM_EPSIZE;
                r1.SEGM_EVX = r2.SEGM_EVX;
                r1.SEGM_EVY = r2.SEGM_EVY;
                r1.SEGM_EVZ = r2.SEGM_EVZ;
                // The larger pipe size is kept, compared as integers.
                if (Convert.ToInt32(r2.SEGM_MAXPSIZE) > Convert.ToInt32(r1.SEGM_MAXPSIZE))
                {
                    r1.SEGM_MAXPSIZE = r2.SEGM_MAXPSIZE;
                }

                // When the merged segment starts with type 0 and ends with type 1, it is reversed.
                if (r1.SEGM_ETYPE == 1 && r1.SEGM_STYPE == 0)
                {
                    Flag_Rev = true;
                }

                // The elements are moved to SEGMID1 before the reversal below runs, so the
                // reversal flips the elements of both halves.
                var cur1 = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGMID2);
                
                foreach (var cr in cur1)
                {
                    cr.EL_REF_SEGNO = SEGMID1;
                }
            }

            if (Flag_Rev == true)
            {
                Segment_Reverse(SEGMID1);
            }

            REF_SEGM_TBLs.RemoveAll(r => r.SEGM_ID == SEGMID2);


            // NODE1 and NODE2 were read before any reversal. An equal pair means the segments
            // already share their joining node, and there is nothing to fuse.
            if (NODE1 > 0 && NODE1 != NODE2)
            {
                var qr = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE1).FirstOrDefault();
                if (qr != null)
                {
                    qr.COOR_X = NEW_X;
                    qr.COOR_Y = NEW_Y;
                    qr.COOR_Z = NEW_Z;
                }


                var cur2 = CII_EL_TBLs.Where(r => r.EL_FROM == NODE2 || r.EL_TO == NODE2);

                // The else-if rewires only one end per element: the FROM end wins when both ends
                // equal NODE2.
                foreach (var r3 in cur2)
                {
                    if (r3.EL_FROM == NODE2)
                    {
                        r3.EL_FROM = NODE1;
                    }
                    else if (r3.EL_TO == NODE2)
                    {
                        r3.EL_TO = NODE1;
                    }
                }

                // Every element now touching NODE1 is joined to the coordinates of both its ends,
                // so its delta and direction can be rebuilt from the moved node.
                var query = CII_EL_TBLs.Where(r => r.EL_FROM == NODE1 || r.EL_TO == NODE1)
                        .Join(CII_COOR_TBLs,
                        el => el.EL_FROM,
                        co => co.COOR_NODE,
                        (el, co) => new { el, co })
                        .Join(CII_COOR_TBLs,
                        r4 =>   r4.el.EL_TO ,
                        r3 => r3.COOR_NODE,
                        (r4, r3) => new { EL_ID = r4.el.EL_ID, X_FR = r4.co.COOR_X, Y_FR = r4.co.COOR_Y, Z_FR = r4.co.COOR_Z, X_TO = r3.COOR_X, Y_TO = r3.COOR_Y, Z_TO = r3.COOR_Z });

                foreach (var r4 in query)
                {
                    Len = MyFunctions.Dis(r4.X_FR, r4.Y_FR, r4.Z_FR, r4.X_TO, r4.Y_TO, r4.Z_TO);
                    var cr = CII_EL_TBLs.Where(r => (r.EL_ID == r4.EL_ID)).FirstOrDefault();

                    if (cr != null)
                    {
                        cr.EL_DX = r4.X_TO - r4.X_FR;
                        cr.EL_DY = r4.Y_TO - r4.Y_FR;
                        cr.EL_DZ = r4.Z_TO - r4.Z_FR;
                        // Direction is the delta divided by Len, rounded to 3 places. For example,
                        // deltas (3, 0, 4) with a Len of 5 give (0.6, 0, 0.8).
                        cr.EL_REF_VX = ((r4.X_TO - r4.X_FR) / Len).Round(3);
                        cr.EL_REF_VY = ((r4.Y_TO - r4.Y_FR) / Len).Round(3);
                        cr.EL_REF_VZ = ((r4.Z_TO - r4.Z_FR) / Len).Round(3);
                    }
                }
                // The NODE2 coordinate is deleted only after all elements have been rewired away
                // from it.
                CII_COOR_TBLs.RemoveAll(r => (r.COOR_NODE == NODE2));
            }

        }


    }
}
