/*
 * Rewrites the element, bend, rigid and coordinate tables of SReport in place around rigid
 * elements, bends and restraints. Rigid elements with weight that sit next to bends get
 * zero-weight rigid rows. The later bend queries find rigid elements only through those rows, so
 * that step must come first. Bends sharing a junction node with such a rigid element get bend
 * rows, and short bridging elements on fresh nodes are spliced in beside them. Weighted rigid
 * elements ending at a stiff restraint have a 10-unit end split off that takes over their retagged
 * rigid row, and weighted rigid rows not split this way are dropped. Counters passed by ref
 * advance as rows are created, and the IDs of the affected elements are collected into eL_IDs_EQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// newNode, bEND_ID, eL_ID and rB_ID are running counters owned by the caller: each new
        /// node adds 10 to newNode, and each new element or rigid row adds 1 to its counter.
        /// bEND_ID is first raised to the largest existing BEND_ID when any bend row exists, then
        /// gains 1 per bend row. eL_IDs_EQ only grows here and is never cleared.
        /// </summary>
        public void PreparePCF_Subpart_for_Equipments(ref int newNode, ref int bEND_ID, List<int> eL_IDs_EQ,
            ref int eL_ID, ref int rB_ID)
        {
            //remove RB elements which have the same c-node as support node
            CII_EL_TBL.RemoveRBElementsforCNodeSupport(false, PCF_EL_TBLs, CII_EL_TBLs, CII_REST_TBLs, PCF_BEND_TBLs,
                PCF_COOR_TBLs, RBwithZeroWgtNodes, RBIDswZeroWgt, EndNodes);
            // First process non-zero weight rigid element(s) connected with a bend element. Because RB elements with zero weight are often used to connect RIGID and BEND elements.
            var RBE4NBs = from RBE in PCF_EL_TBLs
                where RBE.EL_REF_CLASS == "RIGI" && RBE.EL_RBWGT > 0
                from item in PCF_EL_TBLs
                where item.EL_ID != RBE.EL_ID
                      && item.EL_REF_CLASS == "BEND" && item.EL_REF_RBWGT == 0
                      && (RBE.EL_FROM == item.EL_FROM || RBE.EL_FROM == item.EL_TO
                          || RBE.EL_TO == item.EL_FROM || RBE.EL_TO == item.EL_TO)
                select RBE;
            // Distinct is needed because the join yields a rigid element once per bend it touches,
            // or twice if it meets one bend at both ends. Each rigid element gets a fresh rB_ID in
            // EL_RBAUX and a matching zero-weight rigid row, which the bend queries below look
            // for.
            foreach (var t in RBE4NBs.Distinct())
            {
                rB_ID = rB_ID + 1;
                t.EL_RBAUX = rB_ID;
                PCF_RIGID_TBLs.Add(new CII_RIGID_TBL { RIGI_ID = rB_ID, RIGI_WGT = 0 });
                // Elements starting where the rigid element ends, and below those ending where it
                // starts, take its outer diameter and pipe size. The rigid element itself is
                // changed only if both its ends are on one node.
                var ee_ELs = PCF_EL_TBLs.Where(x => x.EL_FROM == t.EL_TO);
                foreach (var e in ee_ELs)
                {
                    e.EL_OD = t.EL_OD;
                    e.EL_REF_PSIZE = t.EL_REF_PSIZE;
                }

                var ee_ELs1 = PCF_EL_TBLs.Where(x => x.EL_TO == t.EL_FROM);
                foreach (var e in ee_ELs1)
                {
                    e.EL_OD = t.EL_OD;
                    e.EL_REF_PSIZE = t.EL_REF_PSIZE;
                }
            }

            //---  Special processing: Adding short pipelines (10 mm) before and after bend elements for accurate modeling.
            var _multiJNodes = PCF_EL_TBLs.Select(x => new { NODE = x.EL_FROM, x.EL_ID })
                .Union(PCF_EL_TBLs.Select(x => new { NODE = x.EL_TO, x.EL_ID }))
                .GroupBy(x => x.NODE).Where(x => x.Count() > 1).Select(x => x.Key).Distinct().ToList();
            //--- Get a maximum BEND_ID ---
            if (PCF_BEND_TBLs.Count > 0)
               bEND_ID= PCF_BEND_TBLs.Max(x=>x.BEND_ID);

            // _multiJNodes holds nodes touched by at least two different elements; Union drops
            // only identical node/ID pairs, so an element with both ends on one node counts once.
            // It is built before any node is added, so nodes created below never qualify. This
            // query pairs a bend leaving such a node with a rigid element arriving there whose
            // EL_RBAUX points at a zero-weight rigid row; the second join only adds the RIGI_ID >
            // 0 condition.
            var B_RBE_BEs = (from el in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "BEND" && _multiJNodes.Contains(x.EL_FROM))
                join el1 in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "RIGI") on el.EL_FROM equals el1.EL_TO
                join r_RBI in PCF_RIGID_TBLs.Where(x => x.RIGI_WGT == 0) on el1.EL_RBAUX equals r_RBI.RIGI_ID
                join r_RB2I in PCF_RIGID_TBLs.Where(x => x.RIGI_ID > 0) on r_RBI.RIGI_ID equals r_RB2I.RIGI_ID
                where el.EL_ID != el1.EL_ID && el.EL_BENDAUX == 0
                select new
                {
                    BEND_NODE = el.EL_FROM, EL_ID = el.EL_ID, RIGI_ID = r_RB2I.RIGI_ID, EL_L = el1.EL_L,
                    VX1 = el1.EL_REF_VX, VY1 = el1.EL_REF_VY, VZ1 = el1.EL_REF_VZ,
                    VX2 = el.EL_REF_VX, VY2 = el.EL_REF_VY, VZ2 = el.EL_REF_VZ, RIGI_WGT = r_RBI.RIGI_WGT
                }).ToList();
            Double Lhalf = 10;
            var Bend_TotAng_Deg = 0.0;
            // ToList above fixed the matches, so setting EL_BENDAUX inside the loop does not
            // change which pairs are visited.
            foreach (var r1_1B in B_RBE_BEs)
            {
                bEND_ID = bEND_ID + 1;
                // The first bend leaving BEND_NODE gets the new ID, which takes it out of the
                // EL_BENDAUX == 0 filter of both loops below.
                PCF_EL_TBLs.First(x => x.EL_REF_CLASS == "BEND" && x.EL_FROM == r1_1B.BEND_NODE).EL_BENDAUX = bEND_ID;
                PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                PCF_BEND_TBLs.Last().BEND_ID = bEND_ID;
                PCF_BEND_TBLs.Last().BEND_REF_NODE = r1_1B.BEND_NODE;
                // Lhalf depends on the rigid length and UNIT_L: with UNIT_L 0, EL_L 60 gives 10
                // and EL_L 24 gives 24 / 3 = 8; with UNIT_L nonzero the cap is 0.5 once EL_L
                // exceeds 1.
                if (r1_1B.EL_L > (EL_PRITERO.UNIT_L == 0 ? 30 : 1)) Lhalf = EL_PRITERO.UNIT_L == 0 ? 10 : 0.5;
                else Lhalf = r1_1B.EL_L / 3;
                double C1 = 0, C2 = 0, C3 = 0;
                // Both points sit around a local origin at the bend node. P1 steps 1.5 * Lhalf
                // back against the arriving rigid direction and P2 forward along the bend, so
                // Lhalf 8 and V1 (1,0,0) give P1 (-12,0,0). Get_Bend_R returns the radius and
                // writes the angle into Bend_TotAng_Deg, which is read right after each call.
                var P1X = C1 - 1.5 * Lhalf * r1_1B.VX1;
                var P1Y = C2 - 1.5 * Lhalf * r1_1B.VY1;
                var P1Z = C3 - 1.5 * Lhalf * r1_1B.VZ1;
                var P2X = C1 + 1.5 * Lhalf * r1_1B.VX2;
                var P2Y = C2 + 1.5 * Lhalf * r1_1B.VY2;
                var P2Z = C3 + 1.5 * Lhalf * r1_1B.VZ2;
                PCF_BEND_TBLs.Last().BEND_R = CII_BEND_TBL.Get_Bend_R(P1X, P1Y, P1Z, P2X, P2Y, P2Z, C1, C2, C3, Lhalf,
                    ref Bend_TotAng_Deg);
                PCF_BEND_TBLs.Last().BEND_DEG = Bend_TotAng_Deg;
            }

            bool continu = false;
            // Each pass handles only the first bend and rigid element that both start at the same
            // junction node, then queries again. Every pass therefore sees the rewiring done by
            // the one before, and the loop ends when the query finds nothing.
            do
            {
                continu = false;
                var r1_1D =
                    (from bE in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "BEND" && _multiJNodes.Contains(x.EL_FROM))
                     join RB in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "RIGI" && _multiJNodes.Contains(x.EL_FROM))
                         on bE.EL_FROM equals RB.EL_FROM
                     join r2 in PCF_RIGID_TBLs.Where(x => x.RIGI_WGT == 0) on RB.EL_RBAUX equals r2.RIGI_ID
                     join r3 in PCF_RIGID_TBLs.Where(x => x.RIGI_ID > 0) on r2.RIGI_ID equals r3.RIGI_ID
                     where bE.EL_ID != RB.EL_ID && bE.EL_BENDAUX == 0
                     select new
                     {
                         BEND_NODE = bE.EL_FROM, EL_ID = RB.EL_ID, RIGI_ID = r3.RIGI_ID, EL_L = RB.EL_L,
                         VX1 = RB.EL_REF_VX, VY1 = RB.EL_REF_VY, VZ1 = RB.EL_REF_VZ,
                         VX2 = bE.EL_REF_VX, VY2 = bE.EL_REF_VY, VZ2 = bE.EL_REF_VZ, RIGI_WGT = r2.RIGI_WGT
                     }).FirstOrDefault();

                if (r1_1D != null)
                {
                    continu = true;
                    // process only one element at a time.
                    bEND_ID = bEND_ID + 1;
                    PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                    PCF_BEND_TBLs.Last().BEND_ID = bEND_ID;
                    PCF_BEND_TBLs.Last().BEND_REF_NODE = r1_1D.BEND_NODE;
                    if (r1_1D.EL_L > (EL_PRITERO.UNIT_L == 0 ? 30 : 1)) Lhalf = EL_PRITERO.UNIT_L == 0 ? 10 : 0.5;
                    else Lhalf = r1_1D.EL_L / 3;
                    double C1 = 0, C2 = 0, C3 = 0;
                    // P1 steps forward here, because the rigid element leaves the bend node
                    // instead of arriving at it.
                    var P1X = C1 + 1.5 * Lhalf * r1_1D.VX1;
                    var P1Y = C2 + 1.5 * Lhalf * r1_1D.VY1;
                    var P1Z = C3 + 1.5 * Lhalf * r1_1D.VZ1;
                    var P2X = C1 + 1.5 * Lhalf * r1_1D.VX2;
                    var P2Y = C2 + 1.5 * Lhalf * r1_1D.VY2;
                    var P2Z = C3 + 1.5 * Lhalf * r1_1D.VZ2;
                    PCF_BEND_TBLs.Last().BEND_R = CII_BEND_TBL.Get_Bend_R(P1X, P1Y, P1Z, P2X, P2Y, P2Z, C1, C2, C3,
                        Lhalf, ref Bend_TotAng_Deg);
                    PCF_BEND_TBLs.Last().BEND_DEG = Bend_TotAng_Deg;

                    // The matched rigid element is itself a non-bend element starting at
                    // BEND_NODE, so First finds one, though it may be another element starting
                    // there. That element is cut to start at a new node 1.5 * Lhalf further along
                    // its direction, and a reversed copy bridges from the new node back to
                    // BEND_NODE.
                    var tEL1 = PCF_EL_TBLs.First(x => x.EL_REF_CLASS != "BEND" && x.EL_FROM == r1_1D.BEND_NODE);
                    PCF_EL_TBLs.Add(new CII_EL_TBL());
                    var eL2_TBL = PCF_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(tEL1, eL2_TBL);
                    newNode = newNode + 10;
                    tEL1.EL_FROM = newNode;
                    tEL1.EL_DX = tEL1.EL_DX - 1.5 * Lhalf * tEL1.EL_REF_VX;
                    tEL1.EL_DY = tEL1.EL_DY - 1.5 * Lhalf * tEL1.EL_REF_VY;
                    tEL1.EL_DZ = tEL1.EL_DZ - 1.5 * Lhalf * tEL1.EL_REF_VZ;
                    // The new row is appended before the lookup; the lookup throws if BEND_NODE
                    // has no coordinate row. Example: BEND_NODE at x 100, direction (1,0,0) and
                    // Lhalf 10 put the new node at x 115, and an element with EL_DX 500 keeps 485.
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                    var cOOR1_TBL = PCF_COOR_TBLs.First(x => x.COOR_NODE == r1_1D.BEND_NODE);
                    var cOOR2_TBL = PCF_COOR_TBLs.Last();
                    CII_COOR_TBL.CopyFieldValues(cOOR1_TBL, cOOR2_TBL);
                    cOOR2_TBL.COOR_NODE = newNode;
                    cOOR2_TBL.COOR_X = cOOR1_TBL.COOR_X + 1.5 * Lhalf * tEL1.EL_REF_VX;
                    cOOR2_TBL.COOR_Y = cOOR1_TBL.COOR_Y + 1.5 * Lhalf * tEL1.EL_REF_VY;
                    cOOR2_TBL.COOR_Z = cOOR1_TBL.COOR_Z + 1.5 * Lhalf * tEL1.EL_REF_VZ;
                    // The bridging copy carries the new bend ID, while in this loop the bend
                    // element keeps EL_BENDAUX 0. The copy's deltas come out as -1.5 * Lhalf times
                    // the original direction, so -15 along x in the example above.
                    eL2_TBL.EL_BENDAUX = bEND_ID;
                    eL2_TBL.EL_TO = eL2_TBL.EL_FROM;
                    eL2_TBL.EL_FROM = newNode;
                    eL2_TBL.EL_REF_VX = -eL2_TBL.EL_REF_VX;
                    eL2_TBL.EL_REF_VY = -eL2_TBL.EL_REF_VY;
                    eL2_TBL.EL_REF_VZ = -eL2_TBL.EL_REF_VZ;
                    eL2_TBL.EL_DX = 1.5 * Lhalf * eL2_TBL.EL_REF_VX;
                    eL2_TBL.EL_DY = 1.5 * Lhalf * eL2_TBL.EL_REF_VY;
                    eL2_TBL.EL_DZ = 1.5 * Lhalf * eL2_TBL.EL_REF_VZ;
                    eL_ID = eL_ID + 1;
                    eL2_TBL.EL_ID = eL_ID;
                    eL2_TBL.EL_REF_SORT = eL_ID;
                    // Every later sort position moves up by one to open a slot right after tEL1,
                    // and the copy takes that slot.
                    foreach (var item in PCF_EL_TBLs.Where(x => x.EL_REF_SORT > tEL1.EL_REF_SORT))
                    {
                        item.EL_REF_SORT = item.EL_REF_SORT + 1;
                    }

                    eL2_TBL.EL_REF_SORT = tEL1.EL_REF_SORT + 1;
                }
            } while (continu == true);

            continu = false;
            // Same steps for a bend and a rigid element that both end at one junction node. The
            // non-bend element ending there is cut short at a new node 1.5 * Lhalf back against
            // its direction, and a reversed copy runs from BEND_NODE to that node.
            do
            {
                continu = false;
                var r1_1E =
                    (from bE in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "BEND" && _multiJNodes.Contains(x.EL_TO))
                     join RB in PCF_EL_TBLs.Where(x => x.EL_REF_CLASS == "RIGI" && _multiJNodes.Contains(x.EL_TO))
                         on bE.EL_TO equals RB.EL_TO
                     join r2 in PCF_RIGID_TBLs.Where(x => x.RIGI_WGT == 0) on RB.EL_RBAUX equals r2.RIGI_ID
                     join r3 in PCF_RIGID_TBLs.Where(x => x.RIGI_ID > 0) on r2.RIGI_ID equals r3.RIGI_ID
                     where bE.EL_ID != RB.EL_ID && bE.EL_BENDAUX == 0
                     select new
                     {
                         BEND_NODE = bE.EL_TO, EL_ID = RB.EL_ID, RIGI_ID = r3.RIGI_ID, EL_L = RB.EL_L,
                         VX1 = RB.EL_REF_VX, VY1 = RB.EL_REF_VY, VZ1 = RB.EL_REF_VZ,
                         VX2 = bE.EL_REF_VX, VY2 = bE.EL_REF_VY, VZ2 = bE.EL_REF_VZ, RIGI_WGT = r2.RIGI_WGT
                     }).FirstOrDefault();

                if (r1_1E != null)
                {
                    continu = true;
                    // process only one element at a time.
                    bEND_ID = bEND_ID + 1;
                    PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                    PCF_BEND_TBLs.Last().BEND_ID = bEND_ID;
                    PCF_BEND_TBLs.Last().BEND_REF_NODE = r1_1E.BEND_NODE;
                    if (r1_1E.EL_L > (EL_PRITERO.UNIT_L == 0 ? 30 : 1)) Lhalf = EL_PRITERO.UNIT_L == 0 ? 10 : 0.5;
                    else Lhalf = r1_1E.EL_L / 3;
                    double C1 = 0, C2 = 0, C3 = 0;
                    var P1X = C1 + 1.5 * Lhalf * r1_1E.VX1;
                    var P1Y = C2 + 1.5 * Lhalf * r1_1E.VY1;
                    var P1Z = C3 + 1.5 * Lhalf * r1_1E.VZ1;
                    var P2X = C1 + 1.5 * Lhalf * r1_1E.VX2;
                    var P2Y = C2 + 1.5 * Lhalf * r1_1E.VY2;
                    var P2Z = C3 + 1.5 * Lhalf * r1_1E.VZ2;
                    PCF_BEND_TBLs.Last().BEND_R = CII_BEND_TBL.Get_Bend_R(P1X, P1Y, P1Z, P2X, P2Y, P2Z, C1, C2, C3,
                        Lhalf, ref Bend_TotAng_Deg);
                    PCF_BEND_TBLs.Last().BEND_DEG = Bend_TotAng_Deg;

                    var tEL1 = PCF_EL_TBLs.First(x => x.EL_REF_CLASS != "BEND" && x.EL_TO == r1_1E.BEND_NODE);
                    PCF_EL_TBLs.Add(new CII_EL_TBL());
                    var eL2_TBL = PCF_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(tEL1, eL2_TBL);
                    newNode = newNode + 10;
                    tEL1.EL_TO = newNode;
                    tEL1.EL_DX = tEL1.EL_DX - 1.5 * Lhalf * tEL1.EL_REF_VX;
                    tEL1.EL_DY = tEL1.EL_DY - 1.5 * Lhalf * tEL1.EL_REF_VY;
                    tEL1.EL_DZ = tEL1.EL_DZ - 1.5 * Lhalf * tEL1.EL_REF_VZ;
                    PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                    var cOOR1_TBL = PCF_COOR_TBLs.First(x => x.COOR_NODE == r1_1E.BEND_NODE);
                    var cOOR2_TBL = PCF_COOR_TBLs.Last();
                    CII_COOR_TBL.CopyFieldValues(cOOR1_TBL, cOOR2_TBL);
                    cOOR2_TBL.COOR_NODE = newNode;
                    cOOR2_TBL.COOR_X = cOOR1_TBL.COOR_X - 1.5 * Lhalf * tEL1.EL_REF_VX;
                    cOOR2_TBL.COOR_Y = cOOR1_TBL.COOR_Y - 1.5 * Lhalf * tEL1.EL_REF_VY;
                    cOOR2_TBL.COOR_Z = cOOR1_TBL.COOR_Z - 1.5 * Lhalf * tEL1.EL_REF_VZ;
                    eL2_TBL.EL_FROM = eL2_TBL.EL_TO;
                    eL2_TBL.EL_TO = newNode;
                    eL2_TBL.EL_REF_VX = -eL2_TBL.EL_REF_VX;
                    eL2_TBL.EL_REF_VY = -eL2_TBL.EL_REF_VY;
                    eL2_TBL.EL_REF_VZ = -eL2_TBL.EL_REF_VZ;
                    eL2_TBL.EL_DX = 1.5 * Lhalf * eL2_TBL.EL_REF_VX;
                    eL2_TBL.EL_DY = 1.5 * Lhalf * eL2_TBL.EL_REF_VY;
                    eL2_TBL.EL_DZ = 1.5 * Lhalf * eL2_TBL.EL_REF_VZ;
                    eL_ID = eL_ID + 1;
                    eL2_TBL.EL_ID = eL_ID;
                    eL2_TBL.EL_REF_SORT = eL_ID;
                    foreach (var item in PCF_EL_TBLs.Where(x => x.EL_REF_SORT > tEL1.EL_REF_SORT))
                    {
                        item.EL_REF_SORT = item.EL_REF_SORT + 1;
                    }

                    eL2_TBL.EL_REF_SORT = tEL1.EL_REF_SORT + 1;
                    // Marking the bend takes this pair out of the query, so the next pass moves
                    // on. Unlike the loop above, the bend element gets the new ID here, and the
                    // copy keeps tEL1's value.
                    PCF_EL_TBLs.First(x => x.EL_REF_CLASS == "BEND" && x.EL_TO == r1_1E.BEND_NODE).EL_BENDAUX = bEND_ID;
                }
            } while (continu == true);

            // Only rigid rows with positive weight are taken, so the zero-weight rows added at the
            // top are left out. nodeISCA_1 gathers both nodes of every restraint with positive
            // stiffness; duplicates there do no harm to Contains.
            var rB_IDs = PCF_RIGID_TBLs.Where(x => x.RIGI_WGT > 0).Select(x => x.RIGI_ID).ToList();
            var nodeISCA_1 = CII_REST_TBLs.Where(x => x.REST_STIF > 0).Select(x => x.REST_NODE).ToList();
            nodeISCA_1.AddRange(CII_REST_TBLs.Where(x => x.REST_STIF > 0).Select(x => x.REST_CNODE).ToList());

            // ToList snapshots the matches before the loop appends copies that keep the same
            // EL_RBAUX, so those copies are not visited.
            foreach (var r4 in PCF_EL_TBLs.Where(x => rB_IDs.Contains(x.EL_RBAUX)).ToList())
            {
                var aNode1 = 0;
                var aNode2 = 0;
                if ((nodeISCA_1.Contains(r4.EL_FROM) || nodeISCA_1.Contains(r4.EL_TO)))
                {
                    // The EL_FROM end is tried first. aNode1 becomes the restraint node on the
                    // element, and aNode2 the restraint's other node.
                    var r1_1D = CII_REST_TBLs
                        .Where(x => x.REST_STIF > 0 && (x.REST_NODE == r4.EL_FROM || x.REST_CNODE == r4.EL_FROM))
                        .FirstOrDefault();
                    if (r1_1D != null)
                    {
                        // if there is a CA element at r4.EL_FROM
                        if (r1_1D.REST_NODE == r4.EL_FROM)
                        {
                            aNode1 = r1_1D.REST_NODE;
                            aNode2 = r1_1D.REST_CNODE;
                        }
                        else
                        {
                            aNode1 = r1_1D.REST_CNODE;
                            aNode2 = r1_1D.REST_NODE;
                        }
                    }
                    else
                    {
                        // otherwise the CA element is at r4.EL_TO
                        r1_1D = CII_REST_TBLs
                            .Where(x => x.REST_STIF > 0 && (x.REST_NODE == r4.EL_TO || x.REST_CNODE == r4.EL_TO))
                            .First();
                        // The First above cannot fail: the outer test found EL_FROM or EL_TO in
                        // nodeISCA_1, and EL_FROM matched nothing.
                        if (r1_1D.REST_NODE == r4.EL_TO)
                        {
                            aNode1 = r1_1D.REST_NODE;
                            aNode2 = r1_1D.REST_CNODE;
                        }
                        else
                        {
                            aNode1 = r1_1D.REST_CNODE;
                            aNode2 = r1_1D.REST_NODE;
                        }
                    }

                    // A short end piece is split off only when the restraint's other node is
                    // positive and some element uses it. Otherwise the rigid row is removed, as
                    // when no restraint is found.
                    if (aNode2 > 0 && PCF_EL_TBLs.Where(x => x.EL_FROM == aNode2 || x.EL_TO == aNode2).FirstOrDefault() !=
                        null)
                    {
                        newNode = newNode + 10;

                        var cOOR1_TBL = PCF_COOR_TBLs.First(x => x.COOR_NODE == aNode2);
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                        var cOOR2_TBL = PCF_COOR_TBLs.Last();
                        CII_COOR_TBL.CopyFieldValues(cOOR1_TBL, cOOR2_TBL);
                        cOOR2_TBL.COOR_NODE = newNode;
                        eL_ID = eL_ID + 1;
                        PCF_EL_TBLs.Add(new CII_EL_TBL());
                        var el_TBL = PCF_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r4, el_TBL);
                        el_TBL.EL_ID = eL_ID;
                        el_TBL.EL_RBAUX = r4.EL_RBAUX;
                        eL_IDs_EQ.Add(eL_ID);
                        // The new node starts at aNode2's coordinates shifted 10 along the element
                        // direction: backward when the restraint is at EL_TO, forward otherwise.
                        // Direction (0,0,1), aNode2 at z 50 and aNode1 == EL_TO give z 40. The
                        // copy takes the 10-unit end toward the restraint, and r4 is shortened by
                        // the same 10.
                        if (aNode1 == r4.EL_TO)
                        {
                            cOOR2_TBL.COOR_X = cOOR2_TBL.COOR_X - 10 * r4.EL_REF_VX;
                            cOOR2_TBL.COOR_Y = cOOR2_TBL.COOR_Y - 10 * r4.EL_REF_VY;
                            cOOR2_TBL.COOR_Z = cOOR2_TBL.COOR_Z - 10 * r4.EL_REF_VZ;
                            el_TBL.EL_FROM = newNode;
                            el_TBL.EL_TO = r4.EL_TO;
                            r4.EL_TO = newNode;
                        }
                        else
                        {
                            cOOR2_TBL.COOR_X = cOOR2_TBL.COOR_X + 10 * r4.EL_REF_VX;
                            cOOR2_TBL.COOR_Y = cOOR2_TBL.COOR_Y + 10 * r4.EL_REF_VY;
                            cOOR2_TBL.COOR_Z = cOOR2_TBL.COOR_Z + 10 * r4.EL_REF_VZ;
                            el_TBL.EL_FROM = r4.EL_FROM;
                            el_TBL.EL_TO = newNode;
                            r4.EL_FROM = newNode;
                        }

                        el_TBL.EL_DX = 10 * r4.EL_REF_VX;
                        el_TBL.EL_DY = 10 * r4.EL_REF_VY;
                        el_TBL.EL_DZ = 10 * r4.EL_REF_VZ;
                        r4.EL_DX = r4.EL_DX - 10 * r4.EL_REF_VX;
                        r4.EL_DY = r4.EL_DY - 10 * r4.EL_REF_VY;
                        r4.EL_DZ = r4.EL_DZ - 10 * r4.EL_REF_VZ;
                        // The rigid row now belongs to the short copy, which kept EL_RBAUX, and
                        // gets weight 1, the listed tags and the restraint's REST_NODE. r4 is
                        // detached below, and First throws if no row with that ID remains.
                        var r4rb_ID =
                        PCF_RIGID_TBLs.Where(x => x.RIGI_ID == r4.EL_RBAUX)
                            .First();
                        r4rb_ID.RIGI_REF_TAG = "FLG";
                        r4rb_ID.RIGI_REF_CLASS = "FLWN";
                        r4rb_ID.RIGI_WGT = 1;
                        r4rb_ID.RIGI_REF_CONN = "W";
                        r4rb_ID.RIGI_REF_NODE = r1_1D.REST_NODE;
                    }
                    else
                    {
                        PCF_RIGID_TBLs.RemoveAll(x => x.RIGI_ID == r4.EL_RBAUX);
                    }
                }
                else
                {
                    PCF_RIGID_TBLs.RemoveAll(x => x.RIGI_ID == r4.EL_RBAUX);
                }

                // Every visited element loses its rigid link and is listed in eL_IDs_EQ, whether
                // its row was kept for the copy or removed.
                r4.EL_RBAUX = 0;
                eL_IDs_EQ.Add(r4.EL_ID);
            }

            // Elements with positive rigid weight are added as well. eL_IDs_EQ is a List, so an ID
            // already added above can appear twice.
            foreach (var item in PCF_EL_TBLs.Where(item => item.EL_RBWGT > 0))
            {
                eL_IDs_EQ.Add(item.EL_ID);
            }
        }
    }
}
