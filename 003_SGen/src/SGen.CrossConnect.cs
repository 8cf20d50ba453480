/*
 * Finds nodes where two straight runs of pipe cross, and merges segments that pass straight
 * through such crossings. GetNodesAtCross reads the element and SIFS tables to list the crossing
 * nodes. Segments_SEGM_CONNECT_CROSS loops over REF_SEGM_TBLs, pairing segments that meet
 * collinearly at a node where two perpendicular elements of the same size also attach. It then
 * reverses and merges one pair per pass until no pair is left.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Linq.Expressions;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// A node can be added more than once if several continued elements end at it, so the
        /// result may hold duplicates.
        /// </summary>
        private List<int> GetNodesAtCross()
        {
            List<int> Nodes_At_Cross = new List<int>();
            // Only nodes referenced by a SIFS row are examined.
            List<int> jNodes = CII_SIFS_TBLs.Select(r => r.SIFS_REF_NODE).Distinct().ToList();
            // The join keeps an available element r1 only if another available element of the same
            // PSIZE starts at r1's EL_TO with sort r1.EL_REF_SORT + 1. That is, the run continues
            // through the node. r1 can be yielded once per such follower.
            var e = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && jNodes.Contains(r.EL_TO))
                .Join(CII_EL_TBLs.Where(r => r.EL_REF_AVAIL), r1 => new { SORT = r1.EL_REF_SORT + 1, r1.EL_REF_PSIZE, Node = r1.EL_TO }
                ,
                r2 => new { SORT = r2.EL_REF_SORT, r2.EL_REF_PSIZE, Node = r2.EL_FROM }, (r1, r2) => r1);
            foreach (var elem in e)
            {
                // Looks for a second continued run ending at the same node with a later sort and
                // the same size, running nearly perpendicular. For example, (1,0,0)·(0,1,0) = 0
                // passes, because the absolute dot product must be under 0.1.
                var match = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_TO == elem.EL_TO && r.EL_REF_SORT > elem.EL_REF_SORT && r.EL_REF_PSIZE == elem.EL_REF_PSIZE &&
                         (r.EL_REF_VX * elem.EL_REF_VX + r.EL_REF_VY * elem.EL_REF_VY + r.EL_REF_VZ * elem.EL_REF_VZ).Abs() < 0.1)
                .Join(CII_EL_TBLs.Where(r => r.EL_REF_AVAIL), r1 => new { SORT = r1.EL_REF_SORT + 1, r1.EL_REF_PSIZE, Node = r1.EL_TO }
                ,
                r2 => new { SORT = r2.EL_REF_SORT, r2.EL_REF_PSIZE, Node = r2.EL_FROM }, (r1, r2) => r1).FirstOrDefault();
                // Records the node once a perpendicular continued run is found.
                if (!(match == null)) Nodes_At_Cross.Add(elem.EL_TO);
            }
            return Nodes_At_Cross;
        }

        private void Segments_SEGM_CONNECT_CROSS()
        {
            bool StopLoop = false;
            do
            {
                // Four joins cover every end pairing at a type-1 node with equal pipe size:
                // end-to-start and start-to-end need the direction dot product above 0.9,
                // end-to-end and start-to-start below -0.9. The rev flags mark which segment is
                // reversed before merging. SEGM_ID1 < SEGM_ID2 drops self-pairs and mirrored
                // duplicates. Each candidate is then crossed with the elements touching the node
                // that share its size and lie nearly perpendicular to it.
                var e = REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 1).Join(REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 1),
                    r1 => new { Node = r1.SEGM_ENODE, PSIZE = r1.SEGM_EPSIZE }, r2 => new { Node = r2.SEGM_SNODE, PSIZE = r2.SEGM_SPSIZE }, (r1, r2) => new { r1, r2 })
                    .Where(a => a.r1.SEGM_ID < a.r2.SEGM_ID && a.r1.SEGM_EVX * a.r2.SEGM_SVX + a.r1.SEGM_EVY * a.r2.SEGM_SVY + a.r1.SEGM_EVZ * a.r2.SEGM_SVZ > 0.9)
                    .Select(a => new { Node = a.r1.SEGM_ENODE, id1 = a.r1.SEGM_ID, rev1 = false, id2 = a.r2.SEGM_ID, rev2 = false, psize = a.r1.SEGM_EPSIZE, vx = a.r1.SEGM_EVX, vy = a.r1.SEGM_EVY, vz = a.r1.SEGM_EVZ })
                    .Union(REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 1).Join(REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 1),
                    r1 => new { Node = r1.SEGM_ENODE, PSIZE = r1.SEGM_EPSIZE }, r2 => new { Node = r2.SEGM_ENODE, PSIZE = r2.SEGM_EPSIZE }, (r1, r2) => new { r1, r2 })
                    .Where(a => a.r1.SEGM_ID < a.r2.SEGM_ID && a.r1.SEGM_EVX * a.r2.SEGM_EVX + a.r1.SEGM_EVY * a.r2.SEGM_EVY + a.r1.SEGM_EVZ * a.r2.SEGM_EVZ < -0.9)
                    .Select(a => new { Node = a.r1.SEGM_ENODE, id1 = a.r1.SEGM_ID, rev1 = false, id2 = a.r2.SEGM_ID, rev2 = true, psize = a.r1.SEGM_EPSIZE, vx = a.r1.SEGM_EVX, vy = a.r1.SEGM_EVY, vz = a.r1.SEGM_EVZ })
                    ).Union(REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 1).Join(REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 1),
                    r1 => new { Node = r1.SEGM_SNODE, PSIZE = r1.SEGM_SPSIZE }, r2 => new { Node = r2.SEGM_SNODE, PSIZE = r2.SEGM_SPSIZE }, (r1, r2) => new { r1, r2 })
                    .Where(a => a.r1.SEGM_ID < a.r2.SEGM_ID && a.r1.SEGM_SVX * a.r2.SEGM_SVX + a.r1.SEGM_SVY * a.r2.SEGM_SVY + a.r1.SEGM_SVZ * a.r2.SEGM_SVZ < -0.9)
                    .Select(a => new { Node = a.r1.SEGM_SNODE, id1 = a.r1.SEGM_ID, rev1 = true, id2 = a.r2.SEGM_ID, rev2 = false, psize = a.r1.SEGM_SPSIZE, vx = a.r1.SEGM_SVX, vy = a.r1.SEGM_SVY, vz = a.r1.SEGM_SVZ })
                    ).Union(REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 1).Join(REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 1),
                    r1 => new { Node = r1.SEGM_SNODE, PSIZE = r1.SEGM_SPSIZE }, r2 => new { Node = r2.SEGM_ENODE, PSIZE = r2.SEGM_EPSIZE }, (r1, r2) => new { r1, r2 })
                    .Where(a => a.r1.SEGM_ID < a.r2.SEGM_ID && a.r1.SEGM_SVX * a.r2.SEGM_EVX + a.r1.SEGM_SVY * a.r2.SEGM_EVY + a.r1.SEGM_SVZ * a.r2.SEGM_EVZ > 0.9)
                    .Select(a => new { Node = a.r1.SEGM_SNODE, id1 = a.r1.SEGM_ID, rev1 = true, id2 = a.r2.SEGM_ID, rev2 = true, psize = a.r1.SEGM_SPSIZE, vx = a.r1.SEGM_SVX, vy = a.r1.SEGM_SVY, vz = a.r1.SEGM_SVZ })
                    ).SelectMany(r3 => CII_EL_TBLs, (r3, r4) => new { r3, r4 })
                    .Where(a => (a.r4.EL_FROM == a.r3.Node || a.r4.EL_TO == a.r3.Node) &&
                    a.r3.psize == a.r4.EL_REF_PSIZE && (a.r3.vx * a.r4.EL_REF_VX + a.r3.vy * a.r4.EL_REF_VY + a.r3.vz * a.r4.EL_REF_VZ).Abs() < 0.1)
                    .Select(a => new { NODE = a.r3.Node, SEGM_ID1 = a.r3.id1, IsSEGM1TobeReversed = a.r3.rev1, SEGM_ID2 = a.r3.id2, IsSEGM2TobeReversed = a.r3.rev2, EL_ID = a.r4.EL_ID });

                // A count of exactly 2 means two perpendicular elements meet the node, such as one
                // ending there and one leaving it.
                var g = e.GroupBy(gr => new { gr.NODE, gr.SEGM_ID1, gr.IsSEGM1TobeReversed, gr.SEGM_ID2, gr.IsSEGM2TobeReversed })
                            .Where(gr => gr.Count() == 2)
                            .Select(gr => new { gr.Key.NODE, gr.Key.SEGM_ID1, gr.Key.IsSEGM1TobeReversed, gr.Key.SEGM_ID2, gr.Key.IsSEGM2TobeReversed })
                            .FirstOrDefault();
                // The loop ends only when a pass finds no candidate.
                if (g == null)
                {
                    StopLoop = true;
                }
                else
                {
                    // Reversal happens before merging, so both segments are oriented as the flags
                    // require when Segment_Merge runs.
                    if (g.IsSEGM1TobeReversed) Segment_Reverse(g.SEGM_ID1);
                    if (g.IsSEGM2TobeReversed) Segment_Reverse(g.SEGM_ID2);
                    // The table is queried afresh on each pass, so later candidates see the result
                    // of this merge.
                    Segment_Merge(g.SEGM_ID1, g.SEGM_ID2);
                    StopLoop = false;
                }
            } while (!StopLoop);
        }
    }
}
