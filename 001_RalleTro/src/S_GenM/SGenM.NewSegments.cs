/*
 * Rebuilds REF_SEGM_TBLs from the element, coordinate, bend and restraint tables that the partial
 * class SGenM shares, and edits those tables in place along the way. It first adds a new node one
 * lower at each bend reference node that starts a PIPE element. It then seeds the cleared segment
 * list with one type-1 segment per element flagged EL_REF_BRAN and one type-0 segment per node
 * used by exactly one element. Every seed is walked along elements not yet tagged with
 * EL_REF_SEGNO until a dead end or junction; the walk tags those elements, flips them to point
 * along the walk, and records the end node, the vectors and the pipe sizes. Leftover untagged
 * elements go to the ring routines, and start and end sizes next to EL_REDAUX elements are
 * corrected from coordinate data. Empty segments are then dropped, and Segments_SEGM_MERGE2_M,
 * Segments_SEGM_CONNECT_UTEE_M, Segments_SEGM_SORT2_M and Update_ELIDs run last, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Tools;
using RalleTro.Extensions;
// Generate all segments of a model

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Takes no arguments and returns nothing, working only on the shared tables. Whatever
        /// REF_SEGM_TBLs held before is discarded. Every EL_REF_PSIZE met during a walk must parse
        /// as an integer, because Convert.ToInt32 throws a FormatException otherwise.
        /// </summary>
        private void TableFill_ELEMENTS_NEWSEGMENTS_M()
        {
            string str_segm_memo = "";
            int temp_segm_id = 0;

            int sNode = 0;
            int eNode = 0;
            string psize = "";
            string minpsize = "";
            string maxpsize = "";

            // Written into SEGM_STYPE: 1 for the seeds taken from branch elements, 0 for the seeds
            // taken from free end nodes.
            int segmtype = 0;

            // End type of the segment being walked, stored in SEGM_ETYPE. It is 1 when the walk
            // stops at a branch element or finds no straight continuation among several
            // candidates, and 0 at a dead end or at a first junction with no straight
            // continuation.
            int e = 0;

            int se = 0;
            double segm_svx = 0.0, segm_svy = 0.0, segm_svz = 0.0;
            double pod = 0.0, ipod = 0.0;
            string spsize = "";
            string[] splitArray;
            // Collects the start nodes of the branch seeds as one dash-delimited string, for
            // example "-10-20-" for from-nodes 10 and 20. The walk later searches it for "-n-"
            // tokens.
            string str_segm_spnodes = "";

            // The orderby buffers the whole join before the first row is yielded. The loop below
            // can therefore edit EL_FROM and add coordinate rows without disturbing the
            // enumeration. A bend only matches if its reference node starts a PIPE element and has
            // a coordinate row.
            var varBend = from vBend       in CII_BEND_TBLs 
                          join coors       in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE") on vBend.BEND_REF_NODE equals coors.EL_FROM 
                          join coorss      in CII_COOR_TBLs on coors.EL_FROM equals coorss.COOR_NODE                      
                          orderby vBend.BEND_ID
                          select new { EL_ID = coors.EL_ID, EL_FROM = coors.EL_FROM, EL_TO = coors.EL_TO, COOR_NODE = coorss.COOR_NODE, COOR_X = coorss.COOR_X, COOR_Y = coorss.COOR_Y, COOR_Z = coorss.COOR_Z, COOR_REF_PSIZEN = coorss.COOR_REF_PSIZEN };


            if (varBend.Count() > 0)
            {
                foreach (var vBend in varBend)
                {
                    IEnumerable<CII_EL_TBL> varbendla = CII_EL_TBLs.Where(r => r.EL_FROM == vBend.EL_FROM);
                    // Example: bend reference node 30 with element 30→40. Every element that
                    // starts at 30 now starts at 29. Elements that end at 30 keep their node.
                    foreach (CII_EL_TBL vBendMinus in varbendla) vBendMinus.EL_FROM = vBendMinus.EL_FROM - 1;

                    // Restraints sitting on the bend element's to-node get REST_MCOMP_TYPE 1.
                    // REST_NODE is rewritten with the value it already holds.
                    IEnumerable<REF_REST_TBL> varbendlar = REF_REST_TBLs.Where(r => r.REST_NODE == vBend.EL_TO);
                    foreach (REF_REST_TBL vBendMinusr in varbendlar)
                    {
                        vBendMinusr.REST_MCOMP_TYPE = 1;
                        vBendMinusr.REST_NODE = vBend.EL_TO;
                    }

                    // Gives the new node (30 becomes 29 in the example) a coordinate row at the
                    // same position and pipe size as the original node.
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = vBend.COOR_NODE - 1;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = vBend.COOR_X;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = vBend.COOR_Y;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = vBend.COOR_Z;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = vBend.COOR_REF_PSIZEN;
                }
            }

            // The list is rebuilt from scratch, so segment IDs restart at 1 through temp_segm_id.
            REF_SEGM_TBLs.Clear();


            IEnumerable<CII_EL_TBL> vix = (from vBran in CII_EL_TBLs
                                           where vBran.EL_REF_BRAN == 1
                                           from vBranchAux in CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 0 && r.EL_RBAUX > 0)
                                           where (vBran.EL_FROM == vBranchAux.EL_FROM || vBran.EL_FROM == vBranchAux.EL_TO) && vBranchAux.EL_OD > vBran.EL_OD
                                           select vBran).ToList();

            // A branch flag is dropped wherever a larger-OD element with EL_RBAUX > 0 touches the
            // branch element's from-node, so no type-1 seed starts there.
            foreach (CII_EL_TBL vBranAux in vix) vBranAux.EL_REF_BRAN = 0;

            temp_segm_id = 0;
            segmtype = 1;

            //create all individual segments (branchpoints)
            var varResult_0 = from vEL in CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 1) orderby vEL.EL_ID select vEL;

            // Type-1 seeds take IDs 1..n in EL_ID order. Each starts at the element's from-node
            // with the element's vector as its start direction.
            foreach (var vEL in varResult_0)
            {
                temp_segm_id = temp_segm_id + 1;
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = temp_segm_id;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = segmtype;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = vEL.EL_REF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = vEL.EL_FROM;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = vEL.EL_REF_VX;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = vEL.EL_REF_VY;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = vEL.EL_REF_VZ;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + vEL.EL_FROM.ToString() + "-";
                if (str_segm_spnodes == "") str_segm_spnodes = "-" + vEL.EL_FROM.ToString() + "-";
                else str_segm_spnodes = str_segm_spnodes + vEL.EL_FROM.ToString() + "-";
            }
            segmtype = 0;
            //add new segments from endpoints

            var varResult = from gr in
                            (from vEL1 in
                                 (from vEL in CII_EL_TBLs select new { EL_ID = vEL.EL_ID, NODE = vEL.EL_FROM }).Union
                                 (from vEL in CII_EL_TBLs select new { EL_ID = vEL.EL_ID, NODE = vEL.EL_TO }).Distinct()
                             group vEL1 by vEL1.NODE)
                                    where gr.Count() == 1
                                    select new { NODE = gr.Key, EL_ID = gr.Min(r1 => r1.EL_ID) };


            // The OrderBy buffers the joined rows before the loop runs, so ReverseElement_M edits
            // nothing the query is still reading. Type-0 IDs continue after the last type-1 ID.
            var varResult1 = from r in
                              (from a in varResult join b in CII_EL_TBLs on a.EL_ID equals b.EL_ID select new { ELID = a.EL_ID, NODE = a.NODE, EL_FROM = b.EL_FROM, EL_TO = b.EL_TO, EL_REF_VX = b.EL_REF_VX, EL_REF_VY = b.EL_REF_VY, EL_REF_VZ = b.EL_REF_VZ, EL_REF_PSIZE = b.EL_REF_PSIZE }).OrderBy(a => a.ELID)
                             select new { NODE = r.NODE, EL_ID = r.ELID, EL_FROM = r.EL_FROM, EL_TO = r.EL_TO, EL_REF_VX = r.EL_REF_VX, EL_REF_VY = r.EL_REF_VY, EL_REF_VZ = r.EL_REF_VZ, EL_REF_PSIZE = r.EL_REF_PSIZE };

            foreach (var vEL1 in varResult1)
            {
                temp_segm_id = temp_segm_id + 1;
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = temp_segm_id;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = segmtype;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = vEL1.EL_REF_PSIZE;

                // When the free node is the element's to-node, the seed starts there with the
                // negated vector so that the start direction points into the pipe.
                // ReverseElement_M is then called with that element's ID.
                if (vEL1.NODE == vEL1.EL_FROM)
                {
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = vEL1.EL_FROM;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = vEL1.EL_REF_VX;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = vEL1.EL_REF_VY;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = vEL1.EL_REF_VZ;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + vEL1.EL_FROM.ToString() + "-";
                }
                else
                {
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = temp_segm_id;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = vEL1.EL_TO;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = vEL1.EL_REF_VX * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = vEL1.EL_REF_VY * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = vEL1.EL_REF_VZ * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + vEL1.EL_TO.ToString() + "-";
                    ReverseElement_M(vEL1.EL_ID);
                }            
            }

            IEnumerable<REF_SEGM_TBL> varSegmsq = from ssegm in REF_SEGM_TBLs orderby ssegm.SEGM_STYPE descending, ssegm.SEGM_ID select ssegm;

            int iaz = 0;
            foreach (REF_SEGM_TBL vSegmsq in varSegmsq)
            {
                iaz = iaz + 1;
                sNode = vSegmsq.SEGM_SNODE;
                str_segm_memo = vSegmsq.SEGM_MEMO;
                temp_segm_id = vSegmsq.SEGM_ID;
                segm_svx = vSegmsq.SEGM_SVX;
                segm_svy = vSegmsq.SEGM_SVY;
                segm_svz = vSegmsq.SEGM_SVZ;
                minpsize = vSegmsq.SEGM_SPSIZE;
                maxpsize = vSegmsq.SEGM_SPSIZE;
                // Each pass advances by at most one element. The walk ends when one of the
                // branches below sets sNode to 0.
                while (sNode != 0)
                {
                    // This query is lazy, so each Count() re-reads the current tags and never
                    // returns elements already claimed by any segment.
                    IOrderedEnumerable<CII_EL_TBL> varSegm5 = from qq in CII_EL_TBLs where (qq.EL_REF_SEGNO == 0 && (qq.EL_FROM == sNode || qq.EL_TO == sNode)) orderby qq.EL_ID select qq;

                    if (varSegm5.Count() == 1)
                    {

                        CII_EL_TBL varSegm = varSegm5.FirstOrDefault();
                        psize = varSegm.EL_REF_PSIZE;
                        // Sizes are compared as integers but stored as strings. The else-if is
                        // enough because a value below the minimum cannot also exceed the maximum.
                        if (Convert.ToInt32(psize) < Convert.ToInt32(minpsize)) minpsize = psize;
                        else if (Convert.ToInt32(psize) > Convert.ToInt32(maxpsize)) maxpsize = psize;

                        // If the element already leaves sNode, the walk moves forward to its
                        // to-node. Otherwise it moves to the from-node and flips the element
                        // below.
                        if (varSegm.EL_TO != sNode)
                        {
                            str_segm_memo = str_segm_memo + varSegm.EL_TO.ToString() + "-";
                            sNode = varSegm.EL_TO;
                            segm_svx = varSegm.EL_REF_VX;
                            segm_svy = varSegm.EL_REF_VY;
                            segm_svz = varSegm.EL_REF_VZ;
                            varSegm.EL_REF_SEGNO = temp_segm_id;
                            eNode = sNode;
                        }
                        else
                        {
                            str_segm_memo = str_segm_memo + varSegm.EL_FROM.ToString() + "-";
                            sNode = varSegm.EL_FROM;
                            segm_svx = varSegm.EL_REF_VX * -1;
                            segm_svy = varSegm.EL_REF_VY * -1;
                            segm_svz = varSegm.EL_REF_VZ * -1;
                            varSegm.EL_REF_SEGNO = temp_segm_id;
                            // After the flip, the element's from/to, DX/DY/DZ and vector all
                            // follow the walk. Example: standing at 20, element 30→20 with vector
                            // (-1,0,0) becomes 20→30 with (1,0,0), and the walk heads (1,0,0).
                            varSegm.EL_FROM = varSegm.EL_TO;
                            varSegm.EL_TO = sNode;

                            varSegm.EL_DX = varSegm.EL_DX * -1;
                            varSegm.EL_DY = varSegm.EL_DY * -1;
                            varSegm.EL_DZ = varSegm.EL_DZ * -1;
                            varSegm.EL_REF_VX = varSegm.EL_REF_VX * -1;
                            varSegm.EL_REF_VY = varSegm.EL_REF_VY * -1;
                            varSegm.EL_REF_VZ = varSegm.EL_REF_VZ * -1;
                            eNode = sNode;
                        }

                        // When Split2 yields two parts, the direction just taken is written back
                        // as the segment's start vector. The pod assignments leave segm_svy and
                        // segm_svz unchanged.
                        if (str_segm_memo.Split2('-').Length == 2)
                        {
                            vSegmsq.SEGM_SVX = segm_svx;
                            vSegmsq.SEGM_SVY = pod = segm_svy;
                            segm_svy = pod;
                            vSegmsq.SEGM_SVZ = pod = segm_svz;
                            segm_svz = pod;
                        }

                        // Splitting "-10-20-" on '-' gives 4 parts, so Length - 1 counts the nodes
                        // plus one. A value of 4 or more means at least one element was already
                        // walked before this branch element, and the walk stops there with e = 1.
                        if (varSegm.EL_REF_BRAN == 1)
                        { 
                            splitArray = str_segm_memo.Split(new char[] { '-' });
                            if (splitArray.Length - 1 >= 4)
                            { 
                                sNode = 0;
                                e = 1;
                            }
                            else if (splitArray.Length - 1 == 3)
                            {
                                // Applies when the memo holds only two nodes and both are branch
                                // start nodes. The walk goes on only if an untagged element at the
                                // new node runs nearly parallel to this one; otherwise it stops
                                // with e = 1.
                                if (str_segm_spnodes.InStr("-" + splitArray[1] + "-") != 0 && 
                                    str_segm_spnodes.InStr("-" + splitArray[2] + "-") != 0)
                                {
                                   // The absolute value of the dot product accepts a continuation
                                   // stored in either orientation.
                                   var varSegmSym = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == sNode || r.EL_TO == sNode))
                                      .Where(r => Math.Abs(r.EL_REF_VX * varSegm.EL_REF_VX + 
                                                            r.EL_REF_VY * varSegm.EL_REF_VY +
                                                            r.EL_REF_VZ * varSegm.EL_REF_VZ) > 0.99).FirstOrDefault();


                                    if (varSegmSym == null)
                                    {
                                        sNode = 0;
                                        e = 1;
                                    }
                                }
                            }
                        }
                    }
                    else if (varSegm5.Count() > 1)
                    {
                        // A walk still at its start node stops with e = 0 if neither an outgoing
                        // element (dot > 0.99) nor an incoming one (dot < -0.99) continues the
                        // current direction.
                        if (str_segm_memo.Split2("-").Count() == 1 &&
                            varSegm5.Where(r => r.EL_FROM == sNode && (segm_svx * r.EL_REF_VX + segm_svy * r.EL_REF_VY + segm_svz * r.EL_REF_VZ) > 0.99).Count() == 0 &&
                            varSegm5.Where(r => r.EL_TO == sNode && (segm_svx * r.EL_REF_VX + segm_svy * r.EL_REF_VY + segm_svz * r.EL_REF_VZ) < -0.99).Count() == 0)
                        {
                            eNode = sNode;
                            sNode = 0;
                            e = 0;
                        }
                        else
                        {
                            // Iterates a snapshot because the chosen element is tagged and
                            // possibly flipped. Candidates are tried in EL_ID order. An unaligned
                            // candidate sets the stop, but there is no break, so a later aligned
                            // candidate overrides it; only when none is aligned does the walk end
                            // with e = 1.
                            foreach (CII_EL_TBL vEL2 in varSegm5.ToList())
                            {
                                if (segm_svx * vEL2.EL_REF_VX + segm_svy * vEL2.EL_REF_VY + segm_svz * vEL2.EL_REF_VZ > 0.99)
                                {
                                    psize = vEL2.EL_REF_PSIZE;
                                    if (Convert.ToInt32(psize) < Convert.ToInt32(minpsize)) minpsize = psize;
                                    else if (Convert.ToInt32(psize) > Convert.ToInt32(maxpsize)) maxpsize = psize;

                                    str_segm_memo = str_segm_memo + vEL2.EL_TO.ToString() + "-";
                                    eNode = vEL2.EL_TO;
                                    sNode = vEL2.EL_TO;
                                    segm_svx = vEL2.EL_REF_VX;
                                    segm_svy = vEL2.EL_REF_VY;
                                    segm_svz = vEL2.EL_REF_VZ;
                                    vEL2.EL_REF_SEGNO = temp_segm_id;
                                    break;
                                }
                                else if (segm_svx * vEL2.EL_REF_VX + segm_svy * vEL2.EL_REF_VY + segm_svz * vEL2.EL_REF_VZ < -0.99)
                                {
                                    psize = vEL2.EL_REF_PSIZE;
                                    if (Convert.ToInt32(psize) < Convert.ToInt32(minpsize)) minpsize = psize;
                                    else if (Convert.ToInt32(psize) > Convert.ToInt32(maxpsize)) maxpsize = psize;

                                    str_segm_memo = str_segm_memo + vEL2.EL_FROM.ToString() + "-";
                                    eNode = vEL2.EL_FROM;
                                    sNode = vEL2.EL_FROM;
                                    segm_svx = vEL2.EL_REF_VX * -1;
                                    segm_svy = vEL2.EL_REF_VY * -1;
                                    segm_svz = vEL2.EL_REF_VZ * -1;
                                    vEL2.EL_REF_SEGNO = temp_segm_id;
                                    vEL2.EL_FROM = vEL2.EL_TO;
                                    vEL2.EL_TO = sNode;
                                    vEL2.EL_DX = vEL2.EL_DX * -1;
                                    vEL2.EL_DY = vEL2.EL_DY * -1;
                                    vEL2.EL_DZ = vEL2.EL_DZ * -1;
                                    vEL2.EL_REF_VX = vEL2.EL_REF_VX * -1;
                                    vEL2.EL_REF_VY = vEL2.EL_REF_VY * -1;
                                    vEL2.EL_REF_VZ = vEL2.EL_REF_VZ * -1;
                                    break;
                                }
                                else
                                {
                                    sNode = 0;
                                    e = 1;
                                }
                            }
                        }
                    }
                    else if (varSegm5.Count() == 0)
                    {
                        // No untagged element touches sNode, so the segment ends here as a dead
                        // end.
                        eNode = sNode;
                        sNode = 0;
                        e = 0;
                    }

                }
                // The end vector is the direction of the last element walked, and EPSIZE is that
                // element's size. MINPSIZE and MAXPSIZE bound every size seen, starting from the
                // seed's size.
                vSegmsq.SEGM_ENODE = eNode;
                vSegmsq.SEGM_MEMO = str_segm_memo;
                vSegmsq.SEGM_EVX = segm_svx;
                vSegmsq.SEGM_EVY = segm_svy;
                vSegmsq.SEGM_EVZ = segm_svz;
                vSegmsq.SEGM_ETYPE = e;
                vSegmsq.SEGM_EPSIZE = psize;
                vSegmsq.SEGM_MINPSIZE = minpsize;
                vSegmsq.SEGM_MAXPSIZE = maxpsize;
            }

            int ringSegStatus = 0;
            int startSegNode = 0, endSegNode = 0, startSegAux = 0;
            double vaT = 0.0, varU = 0.0, varV = 0.0;
            // Repeats until no element has EL_REF_SEGNO 0. Each pass through the two ring calls
            // must therefore tag at least one element, or the loop never ends.
            do
            {
                IOrderedEnumerable<CII_EL_TBL> varElMax = from qq in CII_EL_TBLs where (qq.EL_REF_SEGNO == 0) orderby qq.EL_ID select qq;
                if (varElMax.Count() > 0)
                {
                    se = 0;
                    FIND_START_RING_M(ref startSegNode, ref endSegNode, ref startSegAux, ref psize, ref vaT, ref varU, ref varV);

                    NEWSEGMENTS_RING_M(startSegNode, endSegNode, startSegAux, psize, vaT, varU, varV, temp_segm_id, ref ringSegStatus);
                }
                else
                {
                    se = 1;
                }
            } while (se == 0);


            // Picks type-0 segments whose start node touches an element with EL_REDAUX > 0. A
            // segment touching several such elements appears once per element, which only repeats
            // the same update.
            var varCii_El_Dyn = from vSegm in REF_SEGM_TBLs 
                                where vSegm.SEGM_STYPE == 0
                                from vElHotPipe in CII_EL_TBLs.Where(r => r.EL_REDAUX > 0)
                                where vSegm.SEGM_SNODE == vElHotPipe.EL_FROM || vSegm.SEGM_SNODE == vElHotPipe.EL_TO
                                select new { SEGM_ID = vSegm.SEGM_ID, SNODE = vSegm.SEGM_SNODE, SPSIZEN = vSegm.SEGM_SPSIZE };

            var varResulDyn = from sDynSegm in varCii_El_Dyn
                              join qCoor in CII_COOR_TBLs on sDynSegm.SNODE equals qCoor.COOR_NODE
                              orderby sDynSegm.SEGM_ID
                              select new { SEGM_ID = sDynSegm.SEGM_ID, SNODE = sDynSegm.SNODE, SPSIZEO = sDynSegm.SPSIZEN, CORPSIZEN = qCoor.COOR_REF_PSIZEN };

            foreach (var vvq in varResulDyn)
            {
                //double > string > double > string conversion
                pod = vvq.CORPSIZEN;
                ipod = Convert.ToDouble(pod.ToString("0.0000").ODfromNPS());
                psize = ipod.NPSFROMOD("mm");
                spsize = psize.PSize();

                // Overwrites the start size of every segment with this ID, and only where the
                // converted value differs.
                if (vvq.SPSIZEO != spsize)
                {
                    IEnumerable<REF_SEGM_TBL> varSpSize = REF_SEGM_TBLs.Where(r => r.SEGM_ID == vvq.SEGM_ID);
                    foreach (REF_SEGM_TBL vvqx in varSpSize)
                    {
                        vvqx.SEGM_SPSIZE = spsize;
                    }
                }
            }

            // The same correction applied to the end side, for segments whose walk ended with e =
            // 0 at a node touching an EL_REDAUX element, writing SEGM_EPSIZE.
            var varCii_El_Spac = from vSegm in REF_SEGM_TBLs 
                                 where vSegm.SEGM_ETYPE == 0
                                 from vElHotPipe in CII_EL_TBLs.Where(r => r.EL_REDAUX > 0)
                                 where vSegm.SEGM_ENODE == vElHotPipe.EL_FROM || vSegm.SEGM_ENODE == vElHotPipe.EL_TO
                                 select new { SEGM_ID = vSegm.SEGM_ID, ENODE = vSegm.SEGM_ENODE, EPSIZEN = vSegm.SEGM_EPSIZE };

            var varResulSpc = from sDynSegm in varCii_El_Spac
                              join qCoor in CII_COOR_TBLs on sDynSegm.ENODE equals qCoor.COOR_NODE
                              orderby sDynSegm.SEGM_ID
                              select new { SEGM_ID = sDynSegm.SEGM_ID, ENODE = sDynSegm.ENODE, EPSIZEO = sDynSegm.EPSIZEN, CORPSIZEN = qCoor.COOR_REF_PSIZEN };

            foreach (var vvqq in varResulSpc)
            {
                pod = vvqq.CORPSIZEN;
                ipod = Convert.ToDouble(pod.ToString("0.0000").ODfromNPS());
                psize = ipod.NPSFROMOD("mm");
                spsize = psize.PSize();

                if (vvqq.EPSIZEO != spsize)
                {
                    IEnumerable<REF_SEGM_TBL> varSpSize = REF_SEGM_TBLs.Where(r => r.SEGM_ID == vvqq.SEGM_ID);
                    foreach (REF_SEGM_TBL vvqx in varSpSize)
                    {
                        vvqx.SEGM_EPSIZE = spsize;
                    }
                }
            }



            var varSegmsq1 = from ssegm in REF_SEGM_TBLs
                             orderby ssegm.SEGM_SPSIZE descending, ssegm.SEGM_NUMEL
                             select ssegm;

            foreach (REF_SEGM_TBL vv in varSegmsq1)
            {
                splitArray = vv.SEGM_MEMO.Split(new char[] { '-' });
                // The memo "-10-20-30-" splits into 5 parts, giving 2 elements. A seed that never
                // moved has the memo "-n-", which gives 3 parts and 0 elements. The OrderBy was
                // buffered before this loop, so changing the SEGM_NUMEL sort key here does not
                // reorder it.
                vv.SEGM_NUMEL = splitArray.Length - 3;
            }

            // Drops the seeds that never claimed an element, such as endpoints reached first by
            // another segment's walk.
            REF_SEGM_TBLs.RemoveAll(r=>r.SEGM_NUMEL==0);

            // These three calls run in this order on the pruned list, after every element has a
            // segment number.
            Segments_SEGM_MERGE2_M();
            Segments_SEGM_CONNECT_UTEE_M();
            Segments_SEGM_SORT2_M();

            // Runs on the list as left by the three calls above, passing each remaining segment
            // the element table.
            foreach (REF_SEGM_TBL vSegmLast in REF_SEGM_TBLs)
                vSegmLast.Update_ELIDs(CII_EL_TBLs);

        }
    }
}
