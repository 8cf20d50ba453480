/*
 * Removes helper ("dummy") nodes from the element, coordinate and segment tables, with one flag
 * for elbow dummies and one for tee/pipe dummies. At each dummy, the element linking it with its
 * reference node is merged with a second element that meets the dummy and points nearly the same
 * way. The linking element takes over the other element's far end and adds its DX/DY/DZ, and the
 * other element is deleted. Segment memo strings and start nodes that named the dummy are then
 * rewritten, and the dummy's coordinate rows and dummy records are removed. The elbow block runs
 * first, and each block only touches dummy records of its own kind.
 */
using System;
using System.Linq;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// EL_ID marks whether a merge happened: zero means nothing was absorbed, so only elements
        /// with a positive ID count as absorbed. strAuxText and blnFromTee are reused across loop
        /// passes and are set again before each use.
        /// </summary>
        private void Add_Dummy_Nodes_Elements_Delete_M(bool d_Elbow, bool d_Tee_Pipe)
        {
            int EL_ID = 0;
            string[] arrELID;
            string strAuxText = "";
            bool blnFromTee = false;

            if (d_Elbow)
            {
                // First pass: an elbow dummy flagged as running toward its reference has no
                // element from dummy to reference. The flag is then cleared on every dummy that
                // shares that reference node, so the merge loop below looks for the element in the
                // other direction.
                foreach (var rDum in from r1 in REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW && r.DUM_TOWARD)
                                   join r2 in CII_EL_TBLs on new { r1.DUM_NODE, r1.DUM_NODE_REF } equals new { DUM_NODE = r2.EL_FROM, DUM_NODE_REF = r2.EL_TO } into rs2L
                                   from r2 in rs2L.DefaultIfEmpty()
                                   where r2 == null
                                   select r1)
                {
                    foreach (var rSame in REF_DUMMY_TBLs.Where(r => r.DUM_NODE_REF == rDum.DUM_NODE_REF))
                        rSame.DUM_TOWARD = false;
                }

                // Second pass: elbow helpers marked as running away from the reference that also
                // have no element from the reference into them; every helper sharing that
                // reference node that is still flagged away is set to run toward it.
                foreach (var rDum in from r1 in REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW && !r.DUM_TOWARD)
                                   join r2 in CII_EL_TBLs on new { r1.DUM_NODE, r1.DUM_NODE_REF } equals new { DUM_NODE = r2.EL_TO, DUM_NODE_REF = r2.EL_FROM } into rs2L
                                   from r2 in rs2L.DefaultIfEmpty()
                                   where r2 == null
                                   select r1)
                {
                    foreach (var rSame in REF_DUMMY_TBLs.Where(r => !r.DUM_TOWARD && r.DUM_NODE_REF == rDum.DUM_NODE_REF)) rSame.DUM_TOWARD = true;
                }

                // Merge example: the dummy is node 15 with reference 20, r2_2 runs 15→20 with DX
                // 3, and r2dr runs 10→15 with DX 2. r2_2 becomes 10→20 with DX 5, and r2dr's ID is
                // kept in EL_ID for deletion.
                foreach (var r2 in REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW))
                {
                    EL_ID = 0;
                    if (r2.DUM_TOWARD)
                    {
                        var r2_2 = CII_EL_TBLs.Where(r => r.EL_FROM == r2.DUM_NODE && r.EL_TO == r2.DUM_NODE_REF).FirstOrDefault();
                        if (r2_2 != null)
                        {
                            // A dot product above 0.99 picks an element whose reference vector
                            // runs almost the same way as r2_2's. An opposite direction gives a
                            // negative value and is skipped, and the ID check stops r2_2 from
                            // matching itself. Only the first match is absorbed.
                            var r2dr = CII_EL_TBLs.Where(r => (r.EL_REF_VX * r2_2.EL_REF_VX) + (r.EL_REF_VY * r2_2.EL_REF_VY) + (r.EL_REF_VZ * r2_2.EL_REF_VZ) > 0.99 && r.EL_TO == r2.DUM_NODE && r.EL_ID != r2_2.EL_ID).FirstOrDefault();
                            if (r2dr != null)
                            {
                                r2_2.EL_FROM = r2dr.EL_FROM;
                                r2_2.EL_DX = r2_2.EL_DX + r2dr.EL_DX;
                                r2_2.EL_DY = r2_2.EL_DY + r2dr.EL_DY;
                                r2_2.EL_DZ = r2_2.EL_DZ + r2dr.EL_DZ;
                                EL_ID = r2dr.EL_ID;
                            }
                        }
                    }
                    else
                    {
                        var r2_2 = CII_EL_TBLs.Where(r => r.EL_TO == r2.DUM_NODE && r.EL_FROM == r2.DUM_NODE_REF).FirstOrDefault();
                        if (r2_2 != null)
                        {
                            var r2dr = CII_EL_TBLs.Where(r => (r.EL_REF_VX * r2_2.EL_REF_VX) + (r.EL_REF_VY * r2_2.EL_REF_VY) + (r.EL_REF_VZ * r2_2.EL_REF_VZ) > 0.99 && r.EL_FROM == r2.DUM_NODE && r.EL_ID != r2_2.EL_ID).FirstOrDefault();
                            if (r2dr != null)
                            {
                                r2_2.EL_TO = r2dr.EL_TO;
                                r2_2.EL_DX = r2_2.EL_DX + r2dr.EL_DX;
                                r2_2.EL_DY = r2_2.EL_DY + r2dr.EL_DY;
                                r2_2.EL_DZ = r2_2.EL_DZ + r2dr.EL_DZ;
                                EL_ID = r2dr.EL_ID;
                            }
                        }
                    }

                    // Nothing below runs unless an element was absorbed, so a dummy with no
                    // collinear neighbour keeps its elements and memo text. Its coordinates and
                    // record are still removed afterwards.
                    if (EL_ID > 0)
                    {
                        CII_EL_TBLs.RemoveAll(r => r.EL_ID == EL_ID);

                        // The pattern lists the two nodes in element order, for example "-15-20-"
                        // when running toward. Replacing it with "-20-" drops the dummy from the
                        // node chain in the first type 0 or 1 segment memo that contains it.
                        if (r2.DUM_TOWARD) strAuxText = "-" + r2.DUM_NODE + "-" + r2.DUM_NODE_REF + "-";
                        else strAuxText = "-" + r2.DUM_NODE_REF + "-" + r2.DUM_NODE + "-";
                        var r3 = REF_SEGM_TBLs.Where(r => ((r.SEGM_HEADERTYPE == 0) || (r.SEGM_HEADERTYPE == 1)) && r.SEGM_MEMO.Contains(strAuxText)).FirstOrDefault();
                        if (r3 != null) r3.SEGM_MEMO = r3.SEGM_MEMO.Replace(strAuxText, "-" + r2.DUM_NODE_REF + "-");

                        var r4 = REF_SEGM_TBLs.Where(r => ((r.SEGM_HEADERTYPE == 9) || (r.SEGM_HEADERTYPE == 19)) && r.SEGM_SNODE == r2.DUM_NODE).FirstOrDefault();
                        if (r4 != null)
                        {
                            // Example: the memo "-15-20-30-" splits into "", "15", "20", "30", "".
                            // The start node becomes 20 and the memo becomes "-20-30-". A memo
                            // with fewer than three parts makes the index throw, and a non-numeric
                            // third part makes Convert.ToInt32 throw.
                            arrELID = r4.SEGM_MEMO.Split('-');
                            r4.SEGM_SNODE = Convert.ToInt32(arrELID[2]);
                            r4.SEGM_MEMO = r4.SEGM_MEMO.Replace("-" + arrELID[1] + "-", "-" );
                        }
                        // Any element that still starts at the dummy after the merge is dropped.
                        CII_EL_TBLs.RemoveAll(r => r.EL_FROM == r2.DUM_NODE);
                    }
                }

                // rs3 is a deferred query over REF_DUMMY_TBLs, so the coordinate rows must be
                // removed before the elbow records are. Reversing these two lines would leave rs3
                // empty and keep every dummy coordinate.
                var rs3 = (from r in REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW) select new { v1 = r.DUM_NODE }).Select(r => r.v1);
                CII_COOR_TBLs.RemoveAll(r => rs3.ToList().Contains(r.COOR_NODE));
                REF_DUMMY_TBLs.RemoveAll(r => r.DUM_ELBOW);
            }

            if (d_Tee_Pipe)
            {
                foreach (var r4 in REF_DUMMY_TBLs.Where(r => !r.DUM_ELBOW))
                {
                    EL_ID = 0;

                    // Unlike elbows, tee/pipe dummies carry no direction flag. The element is
                    // found in either direction, and blnFromTee records which direction matched.
                    var r4_2 = CII_EL_TBLs.Where(r => (r.EL_FROM == r4.DUM_NODE && r.EL_TO == r4.DUM_NODE_REF) || (r.EL_TO == r4.DUM_NODE && r.EL_FROM == r4.DUM_NODE_REF)).FirstOrDefault();
                    if (r4_2 != null)
                    {
                        if (r4_2.EL_FROM == r4.DUM_NODE)
                        {
                            blnFromTee = true;
                            var r4dr = CII_EL_TBLs.Where(r => (r.EL_REF_VX * r4_2.EL_REF_VX) + (r.EL_REF_VY * r4_2.EL_REF_VY) + (r.EL_REF_VZ * r4_2.EL_REF_VZ) > 0.99 && r.EL_TO == r4.DUM_NODE && r.EL_ID != r4_2.EL_ID).FirstOrDefault();
                            if (r4dr != null)
                            {
                                r4_2.EL_FROM = r4dr.EL_FROM;
                                r4_2.EL_DX = r4_2.EL_DX + r4dr.EL_DX;
                                r4_2.EL_DY = r4_2.EL_DY + r4dr.EL_DY;
                                r4_2.EL_DZ = r4_2.EL_DZ + r4dr.EL_DZ;
                                EL_ID = r4dr.EL_ID;
                            }
                        }
                        else
                        {
                            blnFromTee = false;
                            var r4dr = CII_EL_TBLs.Where(r => (r.EL_REF_VX * r4_2.EL_REF_VX) + (r.EL_REF_VY * r4_2.EL_REF_VY) + (r.EL_REF_VZ * r4_2.EL_REF_VZ) > 0.99 && r.EL_FROM == r4.DUM_NODE && r.EL_ID != r4_2.EL_ID).FirstOrDefault();
                            if (r4dr != null)
                            {
                                r4_2.EL_TO = r4dr.EL_TO;
                                r4_2.EL_DX = r4_2.EL_DX + r4dr.EL_DX;
                                r4_2.EL_DY = r4_2.EL_DY + r4dr.EL_DY;
                                r4_2.EL_DZ = r4_2.EL_DZ + r4dr.EL_DZ;
                                EL_ID = r4dr.EL_ID;
                            }
                        }
                    }

                    if (EL_ID > 0)
                    {
                        CII_EL_TBLs.RemoveAll(r => r.EL_ID == EL_ID);

                        if (blnFromTee) strAuxText = "-" + r4.DUM_NODE + "-" + r4.DUM_NODE_REF + "-";
                        else strAuxText = "-" + r4.DUM_NODE_REF + "-" + r4.DUM_NODE + "-";

                        var r8 = REF_SEGM_TBLs.Where(r => ((r.SEGM_HEADERTYPE == 0) || (r.SEGM_HEADERTYPE == 1)) && r.SEGM_MEMO.Contains(strAuxText)).FirstOrDefault();
                        if (r8 != null) r8.SEGM_MEMO = r8.SEGM_MEMO.Replace(strAuxText, "-" + r4.DUM_NODE_REF + "-");

                        // For segments of these header types that start at the dummy, the start
                        // node is moved to the reference node and the dummy's number in the memo
                        // is swapped for the reference's.
                        int[] ints = new int[] { 10, 11, 20, 21 };
                        var r9 = REF_SEGM_TBLs.Where(r => ints.Contains(r.SEGM_HEADERTYPE) && r.SEGM_SNODE == r4.DUM_NODE).FirstOrDefault();
                        if (r9 != null)
                        {
                            r9.SEGM_SNODE = r4.DUM_NODE_REF;
                            r9.SEGM_MEMO = r9.SEGM_MEMO.Replace("-" + r4.DUM_NODE + "-", "-" + r4.DUM_NODE_REF + "-");
                        }

                        // Unlike the elbow case, elements leaving the dummy are kept and rerouted
                        // to start at the reference node. Only their EL_FROM changes while the
                        // query is enumerated, and the list itself is not modified.
                        var r10 = CII_EL_TBLs.Where(r => r.EL_FROM == r4.DUM_NODE);
                        foreach (var r11 in r10)
                        {
                            r11.EL_FROM = r4.DUM_NODE_REF;
                        }
                    }
                }

                // As with rs3, this query is deferred, so coordinates must be removed before the
                // tee/pipe dummy records.
                var rs5 = (from r in REF_DUMMY_TBLs.Where(r => !r.DUM_ELBOW) select new { v1 = r.DUM_NODE }).Select(r => r.v1);
                CII_COOR_TBLs.RemoveAll(r => rs5.ToList().Contains(r.COOR_NODE));
                REF_DUMMY_TBLs.RemoveAll(r => !r.DUM_ELBOW);
            }
        }
    }
}
