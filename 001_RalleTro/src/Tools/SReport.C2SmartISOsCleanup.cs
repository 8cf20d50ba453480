/*
 * Simplifies a piping model held in shared element, restraint, bend and coordinate tables.
 * Restraint groups made of types 36, 37 and 38 are removed, and their nodes are marked for removal
 * when nothing else holds them. Output restraints, loads and element restraint links that point at
 * removed restraints are then dropped. Runs of consecutive bends lying on about the same arc are
 * merged into one bend with the summed angle, and elements ending at marked nodes are folded into
 * the element that follows. The order matters: del_nodes is filled by the restraint step, pruned
 * by the bend step and used up by the tube merge, and the final renumbering runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using ADODB;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;


namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Works in place on the tables of the partial class and returns nothing; each step reads
        /// the tables as the step before left them.
        /// </summary>
        public void ProcessOfUngroundFileforC2SmartISOs()
        {
            // Each matching REST_ID must have one row of each of these types, with REST_ID_SUB
            // rising in this same order.
            var rest_types = new[] { 36, 37, 38 };
            // Nodes that the short tube merge may fold away; the bend step takes back any node it
            // reuses as a bend node.
            var del_nodes = new List<int>();


            // Each element adds its FROM and TO node, and Union drops repeated (element, node)
            // pairs. A node reached by three or more distinct element ends is a branch point and
            // is kept out of del_nodes.
            var notsupportnodes = (from e in CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_FROM })
                                    .Union(CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_TO }))
                                    group e by e.NODE into gr where gr.Count() > 2 select gr.Key).ToList();


            // Yields one row per matching type 36/37/38 triple on the same REST_ID, taking the
            // node from the type 36 row. A REST_ID with several such triples appears more than
            // once.
            var to_merge_real_end_node_restraints = (from r1 in CII_REST_TBLs.Where(r1 => r1.REST_TYPE == rest_types[0])
                                                     join r2 in CII_REST_TBLs.Where(r2 => r2.REST_TYPE == rest_types[1]) on r1.REST_ID equals r2.REST_ID
                                                     join r3 in CII_REST_TBLs.Where(r3 => r3.REST_TYPE == rest_types[2]) on r1.REST_ID equals r3.REST_ID
                                                     where r1.REST_ID_SUB < r2.REST_ID_SUB && r2.REST_ID_SUB < r3.REST_ID_SUB 
                                                     && r1.REST_TYPE != r2.REST_TYPE && r2.REST_TYPE != r3.REST_TYPE
                                                     select new { r1.REST_ID, r1.REST_NODE }).ToList();
        
            foreach (var r1 in to_merge_real_end_node_restraints)
            {
                // Drops every row of that restraint, not only the three matched ones.
                CII_REST_TBLs.RemoveAll(r => r.REST_ID == r1.REST_ID);
                // This runs after the removal, so it only finds other restraints on the node. A
                // node with none left that is not a branch point becomes a merge candidate.
                var r_end2 = CII_REST_TBLs.Where(r => r.REST_NODE == r1.REST_NODE && r.REST_ID != r1.REST_ID).FirstOrDefault();
                if (r_end2 == null && !notsupportnodes.Contains(r1.REST_NODE))
                {
                    del_nodes.Add(r1.REST_NODE);
                }
            }


            // Nodes that still carry any restraint; output restraint and load rows on every other
            // node are discarded.
            var valid_rest_nodes = CII_REST_TBLs.Select(r => r.REST_NODE).Distinct().ToList();
            OUTPUT_RESTRAINTS_TBLs.RemoveAll(r => !valid_rest_nodes.Contains(r.NODE));
            LOADS_TBLs.RemoveAll(r => !valid_rest_nodes.Contains(r.NODE));



            // Left join of elements to restraints on EL_RESAUX. Elements whose restraint id no
            // longer exists get their link reset to 0, the value the EL_RESAUX > 0 filter treats
            // as no restraint.
            var to_reduce_model = (from r1 in CII_EL_TBLs.Where(r => r.EL_RESAUX > 0)
                                   join r2 in CII_REST_TBLs on r1.EL_RESAUX equals r2.REST_ID into r2D
                                   from r2 in r2D.DefaultIfEmpty()
                                   where r2 == null
                                   select r1).ToList();
            foreach (var r in to_reduce_model.ToList()) r.EL_RESAUX = 0;


            double ddL = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.25 : 6;

            // Bends already processed. Each pass takes the first unhandled one in EL_REF_SORT
            // order, so the loop ends once no unhandled bend qualifies.
            var handled_bend_ids = new List<int>();
            bool del_bend_loop = false;
            do
            {
                // Needs the element right after the bend element (EL_REF_SORT + 1) and three
                // points: the first element's FROM (PT1), its TO or corner (PT0), and the
                // follower's TO (PT2). A bend element without a direct follower or coordinates is
                // never picked.
                var existbend = CII_EL_TBLs.Where(r => r.EL_BENDAUX != 0 && !handled_bend_ids.Contains(r.EL_BENDAUX)).Join(CII_BEND_TBLs, r1 => r1.EL_BENDAUX, r2 => r2.BEND_ID, (r1, r2) => new { r1, r2 })
                                                    .Join(CII_EL_TBLs, a => a.r1.EL_REF_SORT + 1, r3 => r3.EL_REF_SORT, (a, r3) => new { a, r3 })
                                                    .Join(CII_COOR_TBLs, a => a.a.r1.EL_FROM, r4 => r4.COOR_NODE, (a, r4) => new { a, r4 })
                                                    .Join(CII_COOR_TBLs, a => a.a.a.r1.EL_TO, r5 => r5.COOR_NODE, (a, r5) => new { a, r5 })
                                                    .Join(CII_COOR_TBLs, a => a.a.a.r3.EL_TO, r6 => r6.COOR_NODE, (a, r6) => new { a, r6 }).OrderBy(r=>r.a.a.a.a.r1.EL_REF_SORT)
                                                    .Select(r => new
                                                    {
                                                        EL_TBL1 = r.a.a.a.a.r1,
                                                        BEND_TBL = r.a.a.a.a.r2,
                                                        EL_TBL2 = r.a.a.a.r3,
                                                        PT1 = new System.Windows.Media.Media3D.Point3D(r.a.a.r4.COOR_X, r.a.a.r4.COOR_Y, r.a.a.r4.COOR_Z),
                                                        PT0 = new System.Windows.Media.Media3D.Point3D(r.a.r5.COOR_X, r.a.r5.COOR_Y, r.a.r5.COOR_Z),
                                                        PT2 = new System.Windows.Media.Media3D.Point3D(r.r6.COOR_X, r.r6.COOR_Y, r.r6.COOR_Z),
                                                    }).FirstOrDefault();
                if (existbend == null)
                {
                    del_bend_loop = true;
                }
                else
                {
                    handled_bend_ids.Add(existbend.BEND_TBL.BEND_ID);
                    double ori_deg = existbend.BEND_TBL.BEND_DEG;
                    double del_deg = ori_deg;
                    // Tangent distance from arc start to corner, R·tan(angle/2); deg·PI/360 is the
                    // half angle in radians. For R 100 and 90° it is 100·tan 45° = 100.
                    double new_dis = existbend.BEND_TBL.BEND_R * Math.Tan(ori_deg * Math.PI / 360);
                    var del_bend_ids = new List<int>();
                    // Candidate nodes for the merged bend, starting with the first bend's corner.
                    var merged_bend_nodes = new List<int>() { existbend.EL_TBL1.EL_TO };
                    var merged_bend_el_tbl2s  = new List<int>() { };
                    // Start of the arc on the first element: from PT1 along its direction vector
                    // by its length less the tangent distance. It stays fixed while later bends
                    // are absorbed.
                    var pt3 = Point3D.Add(existbend.PT1, (existbend.EL_TBL1.EL_LEN- new_dis) * (new Vector3D(existbend.EL_TBL1.EL_REF_VX, existbend.EL_TBL1.EL_REF_VY, existbend.EL_TBL1.EL_REF_VZ)));
                    // Centre of the first bend, against which each later bend is compared.
                    var midpt = CII_BEND_TBL.GetPointCenter(existbend.PT1, existbend.PT0, existbend.PT2, existbend.BEND_TBL.BEND_R, existbend.BEND_TBL.BEND_DEG);

                    // Every later element in sort order, with its bend if it has one and its end
                    // points. They are scanned until the run of mergeable bends ends.
                    var bend_el_tbl2s = (from r1 in CII_EL_TBLs.Where(r => r.EL_REF_SORT > existbend.EL_TBL1.EL_REF_SORT)
                                         join r2 in CII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID into r2D
                                         from r2 in r2D.DefaultIfEmpty()
                                         join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE
                                         join r4 in CII_COOR_TBLs on r1.EL_TO equals r4.COOR_NODE
                                         select new 
                                         {
                                             EL_TBL = r1,
                                             BEND_TBL = r2,
                                             PT1 = new System.Windows.Media.Media3D.Point3D(r3.COOR_X, r3.COOR_Y, r3.COOR_Z),
                                             PT0 = new System.Windows.Media.Media3D.Point3D(r4.COOR_X, r4.COOR_Y, r4.COOR_Z),
                                         }).OrderBy(r => r.EL_TBL.EL_REF_SORT);
                    foreach (var r3 in bend_el_tbl2s)
                    {
                        bool modifiedA = false;
                        // An element without a bend ends the run.
                        if (r3.BEND_TBL == null)
                        {
                            modifiedA = true;
                        }
                        else
                        {
                            // The element starting at this one's TO supplies the third point. The
                            // centre uses the first bend's radius and angle, so only a bend on the
                            // same arc lands near midpt.
                            var exnextEL_TBL = CII_EL_TBLs.Where(r => r.EL_FROM == r3.EL_TBL.EL_TO).Join(CII_COOR_TBLs,
                                                r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { EL_TBL=r1, PT2= new System.Windows.Media.Media3D.Point3D(r2.COOR_X, r2.COOR_Y, r2.COOR_Z) }).FirstOrDefault();
                            // A bend with no following element also ends the run.
                            if (exnextEL_TBL != null)
                            {
                                var new_midpt = CII_BEND_TBL.GetPointCenter(r3.PT1, r3.PT0, exnextEL_TBL.PT2,
                                                    existbend.BEND_TBL.BEND_R, existbend.BEND_TBL.BEND_DEG);
                                var del = System.Windows.Media.Media3D.Point3D.Subtract(midpt, new_midpt);
                                // A centre shift beyond 20 % of the first element's outside
                                // diameter ends the run; with OD 10 the allowed shift is 2.
                                if (del.Length > 0.2 * existbend.EL_TBL1.EL_OD)
                                    modifiedA = true;
                            }
                            else
                            {
                                modifiedA = true;
                            }
                        }
                        if (modifiedA)
                        {
                            // New corner: from pt3 along the incoming direction by the tangent
                            // distance of the summed angle. Two 45° bends with R 100 give del_deg
                            // 90, placing pt0r 100 beyond pt3. With nothing absorbed it is the
                            // original corner.
                            var pt0r = Point3D.Add(pt3, existbend.BEND_TBL.BEND_R * Math.Tan(del_deg * Math.PI / 360) * new Vector3D(existbend.EL_TBL1.EL_REF_VX, existbend.EL_TBL1.EL_REF_VY, existbend.EL_TBL1.EL_REF_VZ));
                            var pt2 = new System.Windows.Media.Media3D.Point3D(r3.PT0.X, r3.PT0.Y, r3.PT0.Z);
                            // Reuses the candidate node nearest the new corner; the list holds at
                            // least the first corner node.
                            var r5 = CII_COOR_TBLs.Where(r => merged_bend_nodes.Contains(r.COOR_NODE))
                                                    .OrderBy(r=> MyFunctions.Dis(r.COOR_X,r.COOR_Y,r.COOR_Z,pt0r.X, pt0r.Y, pt0r.Z))
                                                    .First();

                            // Absorbed bends and the elements that carry them are deleted. The
                            // element that ended the run (r3) stays and is reattached below.
                            CII_BEND_TBLs.RemoveAll(r => del_bend_ids.Contains(r.BEND_ID));
                            CII_EL_TBLs.RemoveAll(r => del_bend_ids.Contains(r.EL_BENDAUX));


                            // The first element now runs to the reused node, and r3 starts there
                            // with offsets up to its own TO.
                            existbend.BEND_TBL.BEND_REF_NODE = r5.COOR_NODE;
                            existbend.BEND_TBL.BEND_DEG = del_deg;
                            existbend.EL_TBL1.EL_DX = pt0r.X - existbend.PT1.X;
                            existbend.EL_TBL1.EL_DY = pt0r.Y - existbend.PT1.Y;
                            existbend.EL_TBL1.EL_DZ = pt0r.Z - existbend.PT1.Z;
                            existbend.EL_TBL1.EL_TO = r5.COOR_NODE;
                            r3.EL_TBL.EL_DX = pt2.X - pt0r.X;
                            r3.EL_TBL.EL_DY = pt2.Y - pt0r.Y;
                            r3.EL_TBL.EL_DZ = pt2.Z - pt0r.Z;
                            r3.EL_TBL.EL_FROM = r5.COOR_NODE;
                            // The reused node moves to the new corner, so both elements meet
                            // there.
                            r5.COOR_X = pt0r.X;
                            r5.COOR_Y = pt0r.Y;
                            r5.COOR_Z = pt0r.Z;

                            // Nodes used by the merged bend must not be folded away by the short
                            // tube merge.
                            del_nodes.RemoveAll(r => merged_bend_nodes.Contains(r));
                            // Stops the scan after the rewrite; the outer loop then looks for the
                            // next unhandled bend.
                            break;
                        }
                        else
                        {
                            // Absorbs this bend: its angle is added to del_deg, and its element
                            // and node are recorded for deletion and reuse.
                            ori_deg = r3.BEND_TBL.BEND_DEG;
                            del_deg += ori_deg;
                            del_bend_ids.Add(r3.EL_TBL.EL_BENDAUX);
                            merged_bend_nodes.Add(r3.EL_TBL.EL_TO);
                            merged_bend_el_tbl2s.Add(r3.EL_TBL.EL_ID);
                            new_dis = r3.BEND_TBL.BEND_R * Math.Tan(r3.BEND_TBL.BEND_DEG * Math.PI / 360);
                        }
                    }
                }
            } while (del_bend_loop == false);



            // Merge short tubes
            bool merged_short_tube_loop = false;
            do
            {
                // Pairs an element ending at a marked node with the element starting there, if the
                // latter has EL_RBAUX 0. The pair with the lowest EL_REF_SORT is taken first.
                var merged_short_tube = (from r1 in CII_EL_TBLs.Where(r => del_nodes.Contains(r.EL_TO))
                                         join r2 in CII_EL_TBLs.Where(r => r.EL_RBAUX == 0) on r1.EL_TO equals r2.EL_FROM
                                         select new
                                         {
                                             EL_TBL1 = r1,
                                             EL_TBL2 = r2,
                                         }).OrderBy(r => r.EL_TBL1.EL_REF_SORT).Select(r=>new { r.EL_TBL1, r.EL_TBL2 }).FirstOrDefault();
                if (merged_short_tube == null)
                {
                    merged_short_tube_loop = true;
                }
                else
                {
                    // The second element takes the first's offsets and start node so it spans
                    // both; offsets (10,0,0) and (5,0,0) give (15,0,0). The node is unmarked, and
                    // the loop repeats until no pair remains.
                    merged_short_tube.EL_TBL2.EL_DX += merged_short_tube.EL_TBL1.EL_DX;
                    merged_short_tube.EL_TBL2.EL_DY += merged_short_tube.EL_TBL1.EL_DY;
                    merged_short_tube.EL_TBL2.EL_DZ += merged_short_tube.EL_TBL1.EL_DZ;
                    merged_short_tube.EL_TBL2.EL_FROM = merged_short_tube.EL_TBL1.EL_FROM;
                    del_nodes.Remove(merged_short_tube.EL_TBL1.EL_TO);
                    CII_EL_TBLs.Remove(merged_short_tube.EL_TBL1);
                }
            } while (merged_short_tube_loop == false);



            // Renumbers the remaining elements 1..n in their current order, closing gaps left by
            // deletions; EL_ID and EL_REF_SORT end up equal.
            int i = 0;
            foreach (var r in CII_EL_TBLs.OrderBy(r => r.EL_REF_SORT).ToList())
            {
                i++;
                r.EL_ID = i;
                r.EL_REF_SORT = i;
            }
        }

    }
}
