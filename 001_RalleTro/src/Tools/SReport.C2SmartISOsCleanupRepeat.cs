/*
 * Cleans up the element, bend, restraint, coordinate, load and output-restraint lists of SReport
 * in place. Restraint IDs with three sub-rows of changing type are dropped first, and the loads,
 * output restraints and element links that pointed at them are cleared afterwards, so those checks
 * see the reduced restraint list. Runs of consecutive bends whose centre points agree are then
 * merged into one bend with the summed angle. Elements flagged by EL_RBAUX are folded into the
 * element starting at their end node, and elements are renumbered 1..n.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools {
    public partial class SReport {

        public void ProcessOfUngroundFileforC2SmartISOs()
        {
            var rest_types = new int[] { 36, 37, 38 };
            var del_nodes = new List<int>();

            // Nodes met by more than two element ends, e.g. a node shared by three elements. Union
            // drops equal (EL_ID, NODE) pairs, so an element whose FROM and TO are the same node
            // counts once.
            var unstended_nodes1 =
                CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_FROM })
                .Union(CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_TO }))
                .GroupBy(gr => gr.NODE)
                .Where(gr => gr.Count() > 2).Select(gr => gr.Key).ToList();

            // Restraint IDs with a sub-row at SUB ≤4, one at 5..17 and one above 17, where the
            // type changes from first to second and from second to third; an ID may appear once
            // per matching triple.
            var dups1 =
                (from r1 in CII_REST_TBLs.Where(r1 => r1.REST_ID_SUB <= 4)
                 join r2 in CII_REST_TBLs.Where(r2 => r2.REST_ID_SUB > 4 && r2.REST_ID_SUB <= 17) on r1.REST_ID equals r2.REST_ID
                 join r3 in CII_REST_TBLs.Where(r3 => r3.REST_ID_SUB > 17) on r1.REST_ID equals r3.REST_ID
                 where r1.REST_ID_SUB < r2.REST_ID_SUB &&
                     r2.REST_ID_SUB < r3.REST_ID_SUB &&
                     r1.REST_TYPE != r2.REST_TYPE &&
                     r2.REST_TYPE != r3.REST_TYPE
                 select new { r1.REST_ID, r1.REST_NODE }).ToList();

            foreach (var r1 in dups1)
            {
                // Removes every sub-row of that ID, not only the matched three.
                CII_REST_TBLs.RemoveAll(r => r.REST_ID == r1.REST_ID);
                var rr = CII_REST_TBLs.Where(r => r.REST_NODE == r1.REST_NODE).FirstOrDefault();
                // The node is recorded only when no restraint remains on it and it is not a branch
                // node; it can be added more than once.
                if (rr == null && !unstended_nodes1.Contains(r1.REST_NODE))
                    del_nodes.Add(r1.REST_NODE);
            }

            // Distinct is deferred, so RemoveAll evaluates it against the list after the removals
            // above; nodes of 0 or less are kept.
            var valid_rest_nodes = CII_REST_TBLs.Select(r => r.REST_NODE).Distinct();
            OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => r.NODE > 0 && !valid_rest_nodes.Contains(r.NODE));
            LOADS_TBLs.RemoveAll(r => r.RESAUX > 0 && !CII_REST_TBLs.Any(a => a.REST_ID == r.RESAUX));

            // Left join plus null check: elements whose EL_RESAUX names a restraint ID with no
            // remaining row; the link is cleared below, the element kept.
            var dels = (from r1 in CII_EL_TBLs.Where(r => r.EL_RESAUX > 0)
                        join r2D in CII_REST_TBLs on r1.EL_RESAUX equals r2D.REST_ID into list
                        from r2 in list.DefaultIfEmpty()
                        where r2 == null
                        select r1);

            foreach (var el in dels.ToList()) { el.EL_RESAUX = 0; }

            double L = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 / 4.0 : 6.0;

            //Merge bends -------
            bool Finished = false;
            var done_bend_ids = new HashSet<int>();
            // Each pass merges the first bend not yet handled, in sort order, that has a following
            // element and coordinates for all three nodes. The loop restarts until no bend qualifies.
            do
            {
                // Missing any joined row (bend row, next element by sort, or a coordinate of r1's
                // FROM, r1's TO or rNext's TO) drops the bend from the candidates.
                var r3 = (from r1 in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && !done_bend_ids.Contains(r.EL_BENDAUX))
                          join r2 in CII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID
                          join rNext in CII_EL_TBLs on r1.EL_REF_SORT + 1 equals rNext.EL_REF_SORT
                          join r4 in CII_COOR_TBLs on r1.EL_FROM equals r4.COOR_NODE
                          join r5 in CII_COOR_TBLs on r1.EL_TO equals r5.COOR_NODE
                          join r6 in CII_COOR_TBLs on rNext.EL_TO equals r6.COOR_NODE
                          orderby r1.EL_REF_SORT
                          select new
                          {
                              EL_TBL1 = r1,
                              BEND_TBL = r2,
                              EL_TBL0 = rNext,
                              PT1 = new Point3D(r4.COOR_X, r4.COOR_Y, r4.COOR_Z),
                              PT0 = new Point3D(r5.COOR_X, r5.COOR_Y, r5.COOR_Z),
                              PT2 = new Point3D(r6.COOR_X, r6.COOR_Y, r6.COOR_Z)
                          }).FirstOrDefault();

                if (r3 == null)
                {
                    Finished = true;
                    // In a do-while, continue jumps to the condition, so setting Finished ends the
                    // loop.
                    continue;
                }
                // Only the handled bend is marked; bends absorbed into it are deleted from the
                // tables, so they cannot be picked again.
                done_bend_ids.Add(r3.BEND_TBL.BEND_ID);
                double deg = r3.BEND_TBL.BEND_DEG;
                double deg1 = deg;
                // For BEND_R 100 and 90 degrees, tan(45°) = 1 gives l = 100; deg1 later
                // accumulates the angles of absorbed bends.
                double l = r3.BEND_TBL.BEND_R * Math.Tan(deg * Math.PI / (360.0));  /// ("(Math.PI / 360.0)" Means 2 times the half!!!! )
                var del_bend_ids = new List<int>();

                var merged_bend_nodes = new List<int>();
                merged_bend_nodes.Add(r3.EL_TBL1.EL_TO);

                var their_ids = new List<int>();

                // Point on r1, from its FROM point along its reference direction, l short of
                // EL_LEN.
                Point3D pt0A = r3.PT1 + ((r3.EL_TBL1.EL_LEN - l) * new Vector3D(r3.EL_TBL1.EL_REF_VX, r3.EL_TBL1.EL_REF_VY, r3.EL_TBL1.EL_REF_VZ));
                Point3D pt = CII_BEND_TBL.GetPointCenter(r3.PT1, r3.PT0, r3.PT2, r3.BEND_TBL.BEND_R, r3.BEND_TBL.BEND_DEG);

                // Bend rows are left-joined, so an element whose EL_BENDAUX has no bend row
                // arrives with BEND_TBL null; elements lacking coordinates at either end are left
                // out.
                var r3As = (from r1 in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                            join r2D in CII_BEND_TBLs on r1.EL_BENDAUX equals r2D.BEND_ID into list
                            from r2 in list.DefaultIfEmpty()
                            join c1 in CII_COOR_TBLs on r1.EL_FROM equals c1.COOR_NODE
                            join c2 in CII_COOR_TBLs on r1.EL_TO equals c2.COOR_NODE
                            select new
                            {
                                EL_TBL = r1,
                                BEND_TBL = r2,
                                PT1 = new Point3D(c1.COOR_X, c1.COOR_Y, c1.COOR_Z),
                                PT0 = new Point3D(c2.COOR_X, c2.COOR_Y, c2.COOR_Z)
                            }).OrderBy(a => a.EL_TBL.EL_REF_SORT).ToList();

                // Walks from the start of the sort order, not from r3: each matching bend is
                // absorbed, and the first mismatch ends the run and writes the merged result. If
                // all match, nothing is written.
                foreach (var r3A in r3As)
                {
                    var mm = false;
                    if (r3A.BEND_TBL == null) mm = true;
                    else
                    {
                        var r0A = (from r1 in CII_EL_TBLs
                                   join r2 in CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                                   where r1.EL_REF_SORT == r3A.EL_TBL.EL_REF_SORT - 1
                                   select new { EXTEN_EL_TBL = r1, BEGIN_POINT = new Point3D(r2.COOR_X, r2.COOR_Y, r2.COOR_Z) }).FirstOrDefault();
                        if (r0A != null)
                        {
                            Point3D pts2 = CII_BEND_TBL.GetPointCenter(r3A.PT1, r3A.PT0, r0A.BEGIN_POINT, r3.BEND_TBL.BEND_R, r3.BEND_TBL.BEND_DEG);
                            // r3A's point uses r3's radius and angle; it matches when within 20%
                            // of r3's OD from pt, e.g. 20 for an OD of 100.
                            if ((pt - pts2).Length > 0.20 * r3.EL_TBL1.EL_OD)
                                mm = true;
                        }
                        else mm = true;
                    }
                    if (mm)
                    {
                        // Corner for the merged bend from the summed angle: with R 100 and two
                        // absorbed 45° bends, deg1 = 90, so pt0 lies 100 past pt0A. With none
                        // absorbed, pt0 is r1's FROM plus EL_LEN along its direction.
                        Point3D pt0 = pt0A + (r3.BEND_TBL.BEND_R * Math.Tan(deg1 * Math.PI / (360.0)) * new Vector3D(r3.EL_TBL1.EL_REF_VX, r3.EL_TBL1.EL_REF_VY, r3.EL_TBL1.EL_REF_VZ));
                        Point3D orgPt = new Point3D(r3A.PT0.X, r3A.PT0.Y, r3A.PT0.Z);

                        // First() cannot fail: merged_bend_nodes always holds r3's TO node, which
                        // had a coordinate row in the first query. The nearest existing node is
                        // reused.
                        var NewNode = CII_COOR_TBLs.Where(r => merged_bend_nodes.Contains(r.COOR_NODE)).OrderBy(r => MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, pt0.X, pt0.Y, pt0.Z)).First();

                        // Absorbed bends and their elements are removed only once the run is known
                        // to end.
                        CII_BEND_TBLs.RemoveAll(r => del_bend_ids.Contains(r.BEND_ID));
                        CII_EL_TBLs.RemoveAll(r => del_bend_ids.Contains(r.EL_BENDAUX));

                        r3.BEND_TBL.BEND_REF_NODE = NewNode.COOR_NODE;
                        r3.BEND_TBL.BEND_DEG = deg1;
                        r3.EL_TBL1.EL_DX = pt0.X - r3.PT1.X;
                        r3.EL_TBL1.EL_DY = pt0.Y - r3.PT1.Y;
                        r3.EL_TBL1.EL_DZ = pt0.Z - r3.PT1.Z;

                        r3.EL_TBL1.EL_TO = NewNode.COOR_NODE;

                        // r3A now runs from the new corner to its old TO point, keeping the chain
                        // connected through NewNode.
                        r3A.EL_TBL.EL_DX = orgPt.X - pt0.X;
                        r3A.EL_TBL.EL_DY = orgPt.Y - pt0.Y;
                        r3A.EL_TBL.EL_DZ = orgPt.Z - pt0.Z;

                        r3A.EL_TBL.EL_FROM = NewNode.COOR_NODE;
                        NewNode.COOR_X = pt0.X;
                        NewNode.COOR_Y = pt0.Y;
                        NewNode.COOR_Z = pt0.Z;

                        // Merged nodes may have been queued by the restraint cleanup; they are
                        // still in use, so they leave that list.
                        del_nodes.RemoveAll(r => merged_bend_nodes.Contains(r));
                        break;
                    }
                    else
                    {
                        deg = r3A.BEND_TBL.BEND_DEG;
                        // Absorbing r3A: its angle joins the total and its bend row and element
                        // are queued for removal.
                        deg1 = deg1 + deg;
                        del_bend_ids.Add(r3A.EL_TBL.EL_BENDAUX);
                        merged_bend_nodes.Add(r3A.EL_TBL.EL_TO);
                        their_ids.Add(r3A.EL_TBL.EL_ID);
                        l = r3A.BEND_TBL.BEND_R * Math.Tan(r3A.BEND_TBL.BEND_DEG * Math.PI / (360.0));
                    }
                }
            } while (!Finished);
            //Merge Extentions
            {

                bool Fin = false;
                do
                {
                    // First pair, by sort order, of an EL_RBAUX element whose TO node starts an
                    // element without EL_RBAUX. Each pass removes one element, so the loop ends.
                    var R0 = (CII_EL_TBLs.Where(r => r.EL_RBAUX > 0)
                          .Join(CII_EL_TBLs.Where(r => r.EL_RBAUX == 0), r1 => r1.EL_TO, r2 => r2.EL_FROM, (r1, r2) => new { EL_TBL1 = r1, EL_TBL2 = r2 })
                          .OrderBy(r => r.EL_TBL1.EL_REF_SORT)).FirstOrDefault();
                    if (R0 == null) Fin = true;
                    else
                    {
                        // The following element takes over the span: deltas (10,0,0) and (5,0,0)
                        // give (15,0,0), and it starts at the removed element's FROM.
                        R0.EL_TBL2.EL_DX = R0.EL_TBL2.EL_DX + R0.EL_TBL1.EL_DX;
                        R0.EL_TBL2.EL_DY = R0.EL_TBL2.EL_DY + R0.EL_TBL1.EL_DY;
                        R0.EL_TBL2.EL_DZ = R0.EL_TBL2.EL_DZ + R0.EL_TBL1.EL_DZ;
                        R0.EL_TBL2.EL_FROM = R0.EL_TBL1.EL_FROM;
                        del_nodes.Remove(R0.EL_TBL1.EL_TO);
                        CII_EL_TBLs.Remove(R0.EL_TBL1);
                    }

                } while (!Fin);
            }

            int i = 0;
            // Renumbering closes gaps left by removed elements, restoring the consecutive sort
            // values that lookups by sort ±1 assume; the list is built first so rewriting
            // EL_REF_SORT cannot change its order.
            foreach (var r in CII_EL_TBLs.OrderBy(r => r.EL_REF_SORT).ToList())
            {
                i += 1;
                r.EL_ID = i;
                r.EL_REF_SORT = i;
            }
        }
    }
}
