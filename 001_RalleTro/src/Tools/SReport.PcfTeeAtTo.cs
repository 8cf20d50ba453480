/*
 * Handles the tee at the EL_TO node of one element while building component rows. It finds the run
 * and branch elements that meet there and settles a fitting code, ind_SIF. Codes 1, 2 or 5 write a
 * pipe plus bead-weld tee components; any other code writes a pipe plus a welded tee. The element,
 * coordinate and source tables of this SReport are both read and changed: element ends and deltas
 * are cut back, coordinate rows are added for inserted nodes, and flags and identifiers are
 * rewritten. The caller's newNode, sOUR_COMP_NO and rowN counters advance here, and the tee node
 * is removed from the caller's pending tee list.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// eL_ID must exist in PCF_EL_TBLs, and its EL_TO node is taken as the tee node; pT_To is
        /// used as that node's position. convF divides every fixed length used below, so with convF
        /// = 1 the offsets are 10, 50 and 100 model length units. Inserted node numbers step
        /// newNode by 10 each, so callers must keep newNode above any existing node number.
        /// </summary>
        private void PreparePCF_Subpart_for_TEE_AtTo(ref int sOUR_COMP_NO, ref int rowN, int eL_ID, Point3D pT_To,
                  List<int> _tEENodes, List<int> _crossNodes, List<C2PCF_NODE_B> nODEs_B, ref int newNode, bool is_EQ, double convF)
        {
            // First() throws when eL_ID is not in the table; the rest of the method relies on this
            // row.
            CII_EL_TBL eL_TBL = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();

            // eL_TBL1 ends up as the run element (or the branch found in the no-forward case), and
            // eL_TBL2 and eL_TBL3 are both looked up by eL_ID, so they normally name the same row
            // as eL_TBL.
            CII_EL_TBL eL_TBL1, eL_TBL2, eL_TBL3;
            eL_TBL1 = new CII_EL_TBL();
            eL_TBL2 = new CII_EL_TBL();
            eL_TBL3 = new CII_EL_TBL();


            // pt1, pt2 and pt3 hold the far points of the three legs; ptT, ptR and ptB hold the
            // near ends of the components, next to the tee.
            Point3D tEEPt = pT_To;
            Point3D pt1 = new Point3D(0,0,0);
            Point3D pt2 = new Point3D(0, 0, 0);
            Point3D pt3 = new Point3D(0, 0, 0);
            Point3D ptB = new Point3D(0, 0, 0);
            Point3D ptR = new Point3D(0, 0, 0);
            Point3D ptT = new Point3D(0, 0, 0);

            // cNode1, cNode2 and nchk become the outer node of each tee leg; zero means no node
            // was set for that leg, and the node-record step at the end skips those legs.
            int cNode1, cNode2, cNode3;
            cNode1 = 0; cNode2 = 0; cNode3 = 0;
            double dist, len;


            // Only the EL_TO end is treated as the tee; elements that meet the tee at their
            // EL_FROM are found by the queries below.
            int tEENode = eL_TBL.EL_TO;
            
            // Holds the id of the element paired with eL_ID; zero means none was found, and the
            // lookups keyed on it then search for EL_ID 0.
            int br_ID_for_Eluent = 0;
            // Other elements at the tee whose reference direction has an absolute dot product with
            // eL_ID's above 0.99, meaning parallel in either sense for unit vectors; these are run
            // candidates.
            var eL_IDs = PCF_EL_TBLs
                        .Where(r => r.EL_ID != eL_ID && r.EL_REF_AVAIL && (r.EL_FROM == tEENode || r.EL_TO == tEENode) && (r.EL_REF_VX * eL_TBL.EL_REF_VX + r.EL_REF_VY * eL_TBL.EL_REF_VY + r.EL_REF_VZ * eL_TBL.EL_REF_VZ).Abs() > 0.99)
                        .Select(r => r.EL_ID).ToList();

            // Lazy query that pairs eL_ID or any element with a reference with any other element
            // at the tee when the two are parallel; an empty result means there is no forward run
            // to join.
            var rs1_1A = PCF_EL_TBLs
                .Where(r => r.EL_ID == eL_ID || r.EL_REF_AVAIL)
                .SelectMany(r1 => PCF_EL_TBLs.Where(r => r.EL_FROM == tEENode || r.EL_TO == tEENode), (r1, r2) => new { r1, r2 }).Where(a => a.r1.EL_ID != a.r2.EL_ID && (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() > 0.99)
                .Select(a => a.r1.EL_ID);

            // Once set, this flag also forces ind_SIF to 3 further down, so the no-forward case
            // always ends on the welded-tee path.
            bool no_InputForward = false;
            if (rs1_1A.Count() == 0) no_InputForward = true;

            if (no_InputForward)
            {
                // Looks for an element that is roughly perpendicular (absolute dot below 0.1) to
                // some element ending at the tee and has a higher EL_REF_SORT; the first match is
                // used as eL_TBL1.
                var rs6_1A = PCF_EL_TBLs
                    .Where(r => r.EL_ID == eL_ID || r.EL_REF_AVAIL)
                    .SelectMany(r1 => PCF_EL_TBLs.Where(r => r.EL_TO == tEENode), (r1, r2) => new { r1, r2 }).Where(a => a.r1.EL_REF_SORT > a.r2.EL_REF_SORT && (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() < 0.1)
                    .Select(a => a.r1.EL_ID);

                // With no match the id stays 0.
                if (rs6_1A.Count() > 0) br_ID_for_Eluent = rs6_1A.First();

                eL_TBL3 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();


                eL_TBL1 = PCF_EL_TBLs.Where(r => r.EL_ID == br_ID_for_Eluent).First();
                eL_TBL2 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
            }
            else
            {
                // br_ID_for_Eluent is still 0 here, so this takes the first parallel candidate
                // with a nonzero id, if any.
                int br_ID_1A = eL_IDs.Where(r => r != br_ID_for_Eluent).FirstOrDefault();
                if (br_ID_1A != 0) br_ID_for_Eluent = br_ID_1A;

                eL_TBL1 = PCF_EL_TBLs.Where(r => r.EL_ID == br_ID_for_Eluent).First();     //fwd
                eL_TBL2 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First(); //ref

                // Same lookup as at the start of the method, so it succeeds whenever the first one
                // did.
                try { eL_TBL3 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First(); }
                catch { }
            }
            // When the paired element is eL_ID itself, the tee position goes to ptR, the start
            // point of a branch pipe write; otherwise it goes to pt1. The welded-tee path below
            // may overwrite both.
            if (br_ID_for_Eluent == eL_ID)
            {
                var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tEENode).First();
                ptR = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
            }
            else
            {
                var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tEENode).First();
                pt1 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
            }


            //Define SIF
            int ind_SIF = 3;

            //--------Define SIF------------------------------------------------
            var sIF_NOD = CII_SIFS_TBLs.Where(r => r.SIFS_NODE == tEENode).FirstOrDefault();
            // Starts from 3. A SIF row at the tee gives its own code 1, 2 or 5 only when a paired
            // element was found; otherwise the code becomes 2 when a segment overlaps at the tee.
            // With no SIF row, a continuation row's code is used, or 2 when there is none.
            if (sIF_NOD != null)
            {
                if ((sIF_NOD.SIFS_REF_TYPECODE == 1 || sIF_NOD.SIFS_REF_TYPECODE == 2 || sIF_NOD.SIFS_REF_TYPECODE == 5) && br_ID_for_Eluent != 0)
                {
                    ind_SIF = sIF_NOD.SIFS_REF_TYPECODE;
                }
                else
                {
                    if (PCF_SEGM_TBLs.Any(r => r.SEGM_OVERL_NODE == tEENode))
                    {
                        ind_SIF = 2;
                    }
                }
            }
            else
            {
                var cONTI01 = CONTINUATION_TBLs.Where(r => r.CONTI_NODE == tEENode).FirstOrDefault();
                if (cONTI01 != null) ind_SIF = cONTI01.CONTI_TYPECODE;
                else ind_SIF = 2; //for Continuation at Run Flange side pipe connected
            }
            // The later checks only send a code back to 3 and never raise it, so they can run in
            // any order.
            if (ind_SIF != 3)
            {
                // An absolute dot product above 0.5 between eL_TBL1 and eL_TBL3 means they are
                // less than 60 degrees apart for unit vectors, so the bead-weld path is dropped.
                if ((eL_TBL1.EL_REF_VX * eL_TBL3.EL_REF_VX + eL_TBL1.EL_REF_VY * eL_TBL3.EL_REF_VY + eL_TBL1.EL_REF_VZ * eL_TBL3.EL_REF_VZ).Abs() > 0.5)
                {
                    ind_SIF = 3;
                }
            }

            // With no forward run, eL_TBL1 is a branch or an empty row, so the welded-tee path is
            // used.
            if (!ind_SIF.Equals(3) && no_InputForward) ind_SIF = 3;


            if (ind_SIF != 3)
            {
                // Unequal outside diameters between eL_TBL1 and eL_TBL2 also force the welded tee.
                if (eL_TBL1.EL_OD != eL_TBL2.EL_OD) ind_SIF = 3;
            }

            // For one licensed company, generation cases 1, 3 and 5 always use the welded tee.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                if ((C2ISOGenCase==1 || C2ISOGenCase==3 || C2ISOGenCase==5) && (ind_SIF != 3))
                {
                    ind_SIF = 3;
                }
            }


            //****TEE-Bead Weld Ann (Indep) or BeadWeld
            int eL_FID = 0, nchk = 0, diff_NODE=0;
            // These hold the identifiers the tee components take: id, area, line number, pipe spec
            // and insulation spec. diff_NODE holds the segment number recorded with the node
            // entries at the end.
            string aREA = "", lINENO = "", pIPESPEC = "", iNSULSPEC = "";
            // Bead-weld path. Any place below that resets ind_SIF to 3 falls through to the
            // welded-tee block that follows, because that block tests ind_SIF afterwards.
            if (ind_SIF == 1 || ind_SIF == 2 || ind_SIF == 5)
            {
                // The bead-weld path needs the run and eL_ID to share the same reference id;
                // otherwise the code switches to the welded tee.
                if (eL_TBL1.EL_REF_FID == eL_TBL2.EL_REF_FID)
                {
                    len = eL_TBL3.EL_LEN;
                    // Offset for the new node is half the run's diameter plus 10 units; for
                    // example OD 100 and convF 1 give 60.
                    dist = eL_TBL1.EL_OD / 2 + 10 / convF;
                    // jNode is the end of eL_TBL3 away from the tee.
                    int jNode = 0;
                    if(eL_TBL3.EL_TO == tEENode)
                        jNode= eL_TBL3.EL_FROM;
                    else
                        jNode = eL_TBL3.EL_TO;
                    // A node is inserted on eL_TBL3 when the leg is longer than both the offset
                    // and the run diameter, or when its far end is another tee or a cross, or when
                    // EL_BENDAUX is positive. Otherwise the leg is merged with a parallel
                    // neighbour.
                    if ((len > dist && len > eL_TBL1.EL_OD) || _tEENodes.Contains(jNode) || _crossNodes.Contains(jNode) || eL_TBL3.EL_BENDAUX > 0)
                    {
                        //Break new pipe for elbow insertion on new pipe
                        newNode += 10;
                        nchk = newNode;
                        // Caps the offset at half the leg; for example len 50 with dist 60 gives
                        // 25, so the new node always lies inside the element.
                        if (dist > len) dist = 0.5 * len;
                        // The point moves from the tee toward the far end; it goes against the
                        // reference vector when the tee is EL_TO and along it when the tee is
                        // EL_FROM. The element's tee end is then renumbered to the new node.
                        if (eL_TBL3.EL_TO == tEENode)
                        {
                            ptB = new Point3D(tEEPt.X - dist * eL_TBL3.EL_REF_VX, tEEPt.Y - dist * eL_TBL3.EL_REF_VY,
                                             tEEPt.Z - dist * eL_TBL3.EL_REF_VZ);
                            eL_TBL3.EL_TO = nchk;
                        }
                        else
                        {
                            ptB = new Point3D(tEEPt.X + dist * eL_TBL3.EL_REF_VX, tEEPt.Y + dist * eL_TBL3.EL_REF_VY,
                                       tEEPt.Z + dist * eL_TBL3.EL_REF_VZ);
                            eL_TBL3.EL_FROM = nchk;
                        }
                        // The remaining delta is the shortened length along the reference vector;
                        // for example len 200 and dist 60 give 140 times the unit direction.
                        eL_TBL3.EL_DX = (len - dist) * eL_TBL3.EL_REF_VX;
                        eL_TBL3.EL_DY = (len - dist) * eL_TBL3.EL_REF_VY;
                        eL_TBL3.EL_DZ = (len - dist) * eL_TBL3.EL_REF_VZ;
                        // Adds coordinates for the new node so that later lookups by node number
                        // find it.
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = nchk, COOR_X = ptB.X, COOR_Y = ptB.Y, COOR_Z = ptB.Z });

                    }
                    else
                    {
                        // First element at jNode, other than eL_TBL3, that is parallel to it; the
                        // short leg then takes on that element's size and identifiers.
                        CII_EL_TBL element = PCF_EL_TBLs.Where(r =>
        (r.EL_TO == jNode || r.EL_FROM == jNode) && eL_TBL3.EL_ID != r.EL_ID && Math.Abs(r.EL_REF_VX * eL_TBL3.EL_REF_VX + r.EL_REF_VY * eL_TBL3.EL_REF_VY + r.EL_REF_VZ * eL_TBL3.EL_REF_VZ) > 0.99).FirstOrDefault();

                        if (element != null)
                        {
                            eL_TBL3.EL_RBAUX = 0;
                            eL_TBL3.EL_OD = element.EL_OD;
                            eL_TBL3.EL_REF_AVAIL = false;
                            // The branch component then ends at the far node itself, and with
                            // EL_REF_AVAIL cleared the leg is no longer marked as having a
                            // reference.
                            nchk = jNode;

                            if (eL_TBL3.EL_TO == tEENode)
                            {
                                // ptB is set to the coordinates of the end that is not the tee,
                                // which is jNode.
                                var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_FROM).First();
                                ptB = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                            }
                            else
                            {
                                var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_TO).First();
                                ptB = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                            }

                            eL_TBL3.EL_REF_FID = element.EL_REF_FID;
                            eL_TBL3.EL_REF_AREA = element.EL_REF_AREA;
                            eL_TBL3.EL_REF_LINENO = element.EL_REF_LINENO;
                            eL_TBL3.EL_REF_PIPESPEC = element.EL_REF_PIPESPEC;
                        }
                        else
                        {
                            // No parallel neighbour to merge into, so the welded-tee path below
                            // handles this tee.
                            ind_SIF = 3;
                        }
                    }

                    if (ind_SIF != 3)
                    {
                        string pCF_NPS = pCF_NPS_SHOW(eL_TBL1.EL_REF_PSIZE, eL_TBL1.EL_OD);
                        string pCF_NPS2 = pCF_NPS_SHOW(eL_TBL3.EL_REF_PSIZE, eL_TBL3.EL_OD);

                        // The tee components take their identifiers from the run element.
                        eL_FID = eL_TBL1.EL_REF_FID; aREA = eL_TBL1.EL_REF_AREA; lINENO = eL_TBL1.EL_REF_LINENO; pIPESPEC = eL_TBL1.EL_REF_PIPESPEC; iNSULSPEC = eL_TBL1.EL_INSULSPEC;
                        diff_NODE = eL_TBL1.EL_REF_SEGNO;
                        //Write Pipe Component OD1=OD2
                        if (eL_ID == eL_TBL1.EL_ID && eL_TBL1.EL_REF_AVAIL)
                        {
                            // A pipe row is written only for whichever of the run or branch legs
                            // is eL_ID and still has a reference; the run goes from pt1 to the tee
                            // and the branch from ptR to ptB.
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL1.EL_REF_AREA, eL_TBL1.EL_REF_LINENO, eL_TBL1.EL_REF_PIPESPEC, eL_TBL1.EL_INSULSPEC,
                                                   eL_TBL1.EL_REF_FID, eL_TBL1.EL_FROM, eL_TBL1.EL_TO, pCF_NPS, pt1, tEEPt, is_EQ);
                        }
                        else if (eL_ID == eL_TBL3.EL_ID && eL_TBL3.EL_REF_AVAIL)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL3.EL_REF_AREA, eL_TBL3.EL_REF_LINENO, eL_TBL3.EL_REF_PIPESPEC, eL_TBL3.EL_INSULSPEC,
                                                  eL_TBL3.EL_REF_FID, eL_TBL3.EL_FROM, eL_TBL3.EL_TO, pCF_NPS2, ptR, ptB, is_EQ);

                        }
                        // Advanced even when no pipe row was written above; the bead-weld call
                        // below gets the counter by reference and may advance it further.
                        sOUR_COMP_NO++;

                        //Write Wtee-Bead weld ann and Bead weld
                        TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref sOUR_COMP_NO, ref rowN, aREA, lINENO, pIPESPEC, iNSULSPEC, eL_FID,
                                       tEENode, nchk, pCF_NPS, pCF_NPS2, tEEPt, ptB, is_EQ, ind_SIF);
                    }
                }
                else
                {
                    // Run and eL_ID carry different reference ids, so the welded tee is used.
                    ind_SIF = 3;
                }
            }

            // Welded-tee path for code 3 or any code other than 1, 2 and 5. Each of the three legs
            // either gets a new node next to the tee or gives up its far node.
            if (ind_SIF != 1 && ind_SIF != 2 && ind_SIF != 5)
            {
                ////Apply BeadWeld earlier applied from RUN Pipe no bend inserted
                len = eL_TBL1.EL_LEN;
                // pt1 is the far end of the run, whichever side the tee is on.
                if (eL_TBL1.EL_TO == tEENode)
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1.EL_FROM).First();
                    pt1 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }
                else
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1.EL_TO).First();
                    pt1 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }
                // A new node is inserted only when the run is longer than 1.2 times its diameter.
                // The offset is 50 units on legs longer than 100 units, and half the length on
                // shorter ones. Example with convF 1: len 300 gives an offset of 50 and a delta of
                // 250; len 80 with OD 50 gives an offset of 40.
                if (len > eL_TBL1.EL_OD * 1.2)
                {
                    if (len > 100.0/convF) dist = 50 / convF; else dist = len / 2;
                    newNode += 10;
                    cNode1 = newNode;
                    if (eL_TBL1.EL_TO == tEENode)
                    {
                        ptT = new Point3D(tEEPt.X - dist * eL_TBL1.EL_REF_VX, tEEPt.Y - dist * eL_TBL1.EL_REF_VY,
                                          tEEPt.Z - dist * eL_TBL1.EL_REF_VZ);
                        eL_TBL1.EL_TO = cNode1;
                    }
                    else
                    {
                        eL_TBL1.EL_FROM = cNode1;
                        ptT = new Point3D(tEEPt.X + dist * eL_TBL1.EL_REF_VX, tEEPt.Y + dist * eL_TBL1.EL_REF_VY,
                                          tEEPt.Z + dist * eL_TBL1.EL_REF_VZ);
                    }
                    eL_TBL1.EL_DX = (len - dist) * eL_TBL1.EL_REF_VX;
                    eL_TBL1.EL_DY = (len - dist) * eL_TBL1.EL_REF_VY;
                    eL_TBL1.EL_DZ = (len - dist) * eL_TBL1.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cNode1, COOR_X = ptT.X, COOR_Y = ptT.Y, COOR_Z = ptT.Z });
                }
                else
                {
                    // For a short run the tee connects straight to the far node, and the run's
                    // EL_REF_AVAIL is cleared.
                    if (eL_TBL1.EL_TO == tEENode)
                    {
                        cNode1 = eL_TBL1.EL_FROM;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1.EL_FROM).First();
                        ptT = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }
                    else
                    {
                        cNode1 = eL_TBL1.EL_TO;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL1.EL_TO).First();
                        ptT = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }

                    //Disable refer : not written
                    eL_TBL1.EL_REF_AVAIL = false;
                }


                //Second Point=====================================
                len = eL_TBL2.EL_LEN;
                // pt2 reads EL_FROM when that is the tee node, and EL_TO otherwise.
                if (eL_TBL2.EL_FROM == tEENode)
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2.EL_FROM).First();
                    pt2 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }
                else
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2.EL_TO).First();
                    pt2 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }

                // Besides length, a leg whose EL_TO is still a pending tee always gets an inserted
                // node, even when it is short.
                if (len > eL_TBL2.EL_OD * 1.2 || _tEENodes.Contains(eL_TBL2.EL_TO))
                {
                    if (len > 100.0 / convF) dist = 50 / convF; else dist = len / 2;
                    newNode += 10;
                    cNode2 = newNode;
                    if (eL_TBL2.EL_FROM == tEENode)
                    {
                        ptR = new Point3D(tEEPt.X + dist * eL_TBL2.EL_REF_VX, tEEPt.Y + dist * eL_TBL2.EL_REF_VY,
                                          tEEPt.Z + dist * eL_TBL2.EL_REF_VZ);
                        eL_TBL2.EL_FROM = cNode2;
                    }
                    else
                    {
                        ptR = new Point3D(tEEPt.X - dist * eL_TBL2.EL_REF_VX, tEEPt.Y - dist * eL_TBL2.EL_REF_VY,
                                          tEEPt.Z - dist * eL_TBL2.EL_REF_VZ);
                        eL_TBL2.EL_TO = cNode2;
                    }
                    eL_TBL2.EL_DX = (len - dist) * eL_TBL2.EL_REF_VX;
                    eL_TBL2.EL_DY = (len - dist) * eL_TBL2.EL_REF_VY;
                    eL_TBL2.EL_DZ = (len - dist) * eL_TBL2.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cNode2, COOR_X = ptR.X, COOR_Y = ptR.Y, COOR_Z = ptR.Z });

                }
                else
                {
                    // For a short leg the component ends at the far node and the leg's
                    // EL_REF_AVAIL is cleared.
                    if (eL_TBL2.EL_FROM == tEENode)
                    {
                        cNode2 = eL_TBL2.EL_TO;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2.EL_TO).First();
                        ptR = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }
                    else
                    {
                        cNode2 = eL_TBL2.EL_FROM;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL2.EL_FROM).First();
                        ptR = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }

                    //Disable refere
                    eL_TBL2.EL_REF_AVAIL = false;
                }

                //-------Third
                len = eL_TBL3.EL_LEN;
                // pt3 is read the same way as pt2: EL_FROM when it is the tee, otherwise EL_TO.
                if (eL_TBL3.EL_FROM == tEENode)
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_FROM).First();
                    pt3 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }
                else
                {
                    var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_TO).First();
                    pt3 = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                }

                // Uses the same insertion rule as the run: longer than 1.2 times OD, with an
                // offset of 50 units or half the length.
                if (len > eL_TBL3.EL_OD * 1.2)
                {
                    if (len > 100.0/convF) dist = 50 / convF; else dist = len / 2;
                    newNode += 10;
                    nchk = newNode;
                    if (eL_TBL3.EL_TO == tEENode)
                    {
                        eL_TBL3.EL_TO = nchk;
                        ptB = new Point3D(tEEPt.X - dist * eL_TBL3.EL_REF_VX, tEEPt.Y - dist * eL_TBL3.EL_REF_VY,
                                          tEEPt.Z - dist * eL_TBL3.EL_REF_VZ);
                    }
                    else
                    {
                        eL_TBL3.EL_FROM = nchk;
                        ptB = new Point3D(tEEPt.X + dist * eL_TBL3.EL_REF_VX, tEEPt.Y + dist * eL_TBL3.EL_REF_VY,
                                          tEEPt.Z + dist * eL_TBL3.EL_REF_VZ);
                    }
                    eL_TBL3.EL_DX = (len - dist) * eL_TBL3.EL_REF_VX;
                    eL_TBL3.EL_DY = (len - dist) * eL_TBL3.EL_REF_VY;
                    eL_TBL3.EL_DZ = (len - dist) * eL_TBL3.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = nchk, COOR_X = ptB.X, COOR_Y = ptB.Y, COOR_Z = ptB.Z });
                }
                else
                {
                    // For a short branch, nchk becomes the far node, and the pipe write below uses
                    // it to tell which way the branch runs.
                    if (eL_TBL3.EL_TO == tEENode)
                    {
                        nchk = eL_TBL3.EL_FROM;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_FROM).First();
                        ptB = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }
                    else
                    {
                        nchk = eL_TBL3.EL_TO;
                        var eCOORD01 = PCF_COOR_TBLs.Where(r => r.COOR_NODE == eL_TBL3.EL_TO).First();
                        ptB = new Point3D(eCOORD01.COOR_X, eCOORD01.COOR_Y, eCOORD01.COOR_Z);
                    }

                    //Disable refere
                    eL_TBL3.EL_REF_AVAIL = false;
                }


                //*******ASSIGN OUTPUT
                string pCF_NPS = pCF_NPS_SHOW(eL_TBL1.EL_REF_PSIZE, eL_TBL1.EL_OD);
                // Size strings are built after the legs are cut back, so merged or changed
                // diameters are included.
                string pCF_NPS2 = pCF_NPS_SHOW(eL_TBL2.EL_REF_PSIZE, eL_TBL2.EL_OD);
                string pCF_NPS3 = pCF_NPS_SHOW(eL_TBL3.EL_REF_PSIZE, eL_TBL3.EL_OD);

                eL_FID = eL_TBL1.EL_REF_FID; aREA = eL_TBL1.EL_REF_AREA; lINENO = eL_TBL1.EL_REF_LINENO;
                pIPESPEC = eL_TBL1.EL_REF_PIPESPEC; iNSULSPEC = eL_TBL1.EL_INSULSPEC;
                diff_NODE = eL_TBL1.EL_REF_SEGNO;
                // The run's identifiers are used unless the other two legs share a different
                // reference id; in that case those two legs win, two against one.
                if (eL_TBL2.EL_REF_FID != eL_TBL1.EL_REF_FID)
                {
                    if (eL_TBL2.EL_REF_FID == eL_TBL3.EL_REF_FID)
                    {
                        eL_FID = eL_TBL2.EL_REF_FID; aREA = eL_TBL2.EL_REF_AREA; lINENO = eL_TBL2.EL_REF_LINENO;
                        pIPESPEC = eL_TBL2.EL_REF_PIPESPEC; iNSULSPEC = eL_TBL2.EL_INSULSPEC;
                        diff_NODE = eL_TBL2.EL_REF_SEGNO;
                    }
                }


                //Write Pipe Component
                if (eL_TBL.EL_REF_AVAIL)
                {
                    // eL_TBL is looked up by the same id as eL_TBL2 and eL_TBL3, so when they hold
                    // the same object, a flag cleared above through them stops this write. Only
                    // the leg that is eL_ID gets a pipe row, running from its far point to its
                    // point next to the tee.
                    if (eL_TBL1.EL_ID == eL_ID)
                    {
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL1.EL_REF_AREA, eL_TBL1.EL_REF_LINENO, eL_TBL1.EL_REF_PIPESPEC, eL_TBL1.EL_INSULSPEC,
                                         eL_TBL1.EL_REF_FID, eL_TBL1.EL_FROM, eL_TBL1.EL_TO, pCF_NPS, pt1, ptT, is_EQ);
                    }
                    else if (eL_TBL2.EL_ID == eL_ID)
                    {
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL2.EL_REF_AREA, eL_TBL2.EL_REF_LINENO, eL_TBL2.EL_REF_PIPESPEC, eL_TBL2.EL_INSULSPEC,
                                            eL_TBL2.EL_REF_FID, eL_TBL2.EL_FROM, eL_TBL2.EL_TO, pCF_NPS2, pt2, ptR, is_EQ);
                    }
                    else if (eL_TBL3.EL_ID == eL_ID)
                    {
                        // The branch runs from ptB to pt3 or from pt3 to ptB, depending on which
                        // end of eL_TBL3 is nchk.
                        if (eL_TBL3.EL_FROM == nchk)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL3.EL_REF_AREA, eL_TBL3.EL_REF_LINENO, eL_TBL3.EL_REF_PIPESPEC, eL_TBL3.EL_INSULSPEC,
                                eL_TBL3.EL_REF_FID, eL_TBL3.EL_FROM, eL_TBL3.EL_TO, pCF_NPS3, ptB, pt3, is_EQ);
                        }
                        else if (eL_TBL3.EL_TO == nchk)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref rowN, eL_TBL3.EL_REF_AREA, eL_TBL3.EL_REF_LINENO, eL_TBL3.EL_REF_PIPESPEC, eL_TBL3.EL_INSULSPEC,
                                eL_TBL3.EL_REF_FID, eL_TBL3.EL_FROM, eL_TBL3.EL_TO, pCF_NPS3, pt3, ptB, is_EQ);
                        }
                    }
                }
                // Advanced whether or not a pipe row was written, so the welded tee always gets
                // its own component number.
                sOUR_COMP_NO++;

                //WTEE
                TableFill_SOURCE_TBL_for_C2PCF_WTEE(sOUR_COMP_NO, ref rowN, aREA, lINENO, pIPESPEC, iNSULSPEC, eL_FID,
                                             tEENode, cNode1, cNode2, nchk,
                                            pCF_NPS, pCF_NPS2, pCF_NPS3, tEEPt, ptT, ptR, ptB, is_EQ);
            }

            // Removes the first occurrence of the tee node from the caller's list, if it is there,
            // so later legs no longer treat it as a pending tee.
            _tEENodes.Remove(tEENode);


            //Nodes to keep flange component info when there is insert node
            if (cNode1 != 0)
            {
                // Each leg's outer node is recorded when the leg's reference id differs from the
                // one the tee took, together with the tee's id and the leg's own id.
                if (!eL_TBL1.EL_REF_FID.Equals(eL_FID))
                {
                    nODEs_B.Add(new C2PCF_NODE_B(cNode1, diff_NODE, eL_FID, eL_TBL1.EL_REF_FID));
                }
            }
            if (cNode2 != 0)
            {
                if (!eL_TBL2.EL_REF_FID.Equals(eL_FID))
                {
                    int flg_EL_ID = 0, lbl=0; 
                    // On the welded-tee path, for a branch leg without a reference,
                    // IsWeldNodeForFange can report a flange element and a node at cNode2. In that
                    // case the entry is recorded at the reported node instead, and the flange
                    // takes over the tee's identifiers.
                    if (ind_SIF == 3 && !eL_TBL2.EL_REF_AVAIL && IsWeldNodeForFange(cNode2, ref flg_EL_ID, ref lbl))
                    {
                        var item = PCF_EL_TBLs.Where(r => r.EL_ID == flg_EL_ID).FirstOrDefault();
                        if (item != null)
                        {
                            nODEs_B.Add(new C2PCF_NODE_B(lbl, diff_NODE, eL_FID, item.EL_REF_FID));
                            // The flange row and eL_TBL2 are given the tee's id, so later checks
                            // see this leg as matching the tee.
                            item.EL_REF_FID = eL_FID;
                            item.EL_REF_AREA= aREA;
                            item.EL_REF_PIPESPEC = pIPESPEC;
                            item.EL_INSULSPEC = iNSULSPEC;        
                            item.EL_REF_LINENO = lINENO;

                            eL_TBL2.EL_REF_FID = eL_FID;
                        }
                    }
                    else
                    {
                        nODEs_B.Add(new C2PCF_NODE_B(cNode2, diff_NODE, eL_FID, eL_TBL2.EL_REF_FID));
                    }
                }
            }
            // nchk is set on both paths, so this step also runs after bead-weld tees.
            if (nchk != 0)
            {
                if (!eL_TBL3.EL_REF_FID.Equals(eL_FID))
                {
                    int flg_EL_ID = 0, flg_Node=0;
                    // Same flange handling as for cNode2, but applied at the branch's outer node.
                    if (ind_SIF == 3 && !eL_TBL3.EL_REF_AVAIL && IsWeldNodeForFange(nchk, ref flg_EL_ID, ref flg_Node))
                    {
                        var item = PCF_EL_TBLs.Where(r => r.EL_ID == flg_EL_ID).FirstOrDefault();
                        if (item != null)
                        {
                            nODEs_B.Add(new C2PCF_NODE_B(flg_Node,  diff_NODE, eL_FID, item.EL_REF_FID));

                            item.EL_REF_FID = eL_FID;
                            item.EL_REF_AREA = aREA;
                            item.EL_REF_PIPESPEC = pIPESPEC;
                            item.EL_INSULSPEC = iNSULSPEC;
                            item.EL_REF_LINENO = lINENO;

                            //Duplicated type supports
                            int node1A = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != 0 && r.SOUR_NODE != 0 && (r.SOUR_TYPE != 0 && r.SOUR_TYPE < 6)).Join(SOURCE_TBLs.Where(r => r.SOUR_NODE == flg_Node), r1 => r1.SOUR_COMP_NO, r2 => r2.SOUR_COMP_NO, (r1, r2) => r1.SOUR_COMP_NO ).FirstOrDefault();
                            // node1A is the first component number that has a row at flg_Node and
                            // also a row with nonzero node and a SOUR_TYPE from 1 to 5; zero means
                            // none was found.
                            if (node1A != 0)
                            {
                                // Every source row of that component is moved to the tee's id, so
                                // it stays matched with the flange that was renamed above.
                                foreach(var support in SOURCE_TBLs.Where(r=>r.SOUR_COMP_NO==node1A))
                                {
                                    support.SOUR_FID = eL_FID;
                                }
                            }

                            eL_TBL3.EL_REF_FID = eL_FID;
                        }
                    }
                    else
                    {
                        // Without a flange at the branch's outer node, the entry is recorded at
                        // nchk itself.
                        nODEs_B.Add(new C2PCF_NODE_B(nchk,  diff_NODE, eL_FID, eL_TBL3.EL_REF_FID));
                    }
                }
            }

        }

    }
}
