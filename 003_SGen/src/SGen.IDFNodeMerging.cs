/*
 * Builds the node-merge list MERG_TBLs from SOURCE_TBLs rows and CII_COOR_TBLs coordinates, after
 * first collapsing short pipes that run between two supports. The method rewrites SOURCE_TBLs node
 * references in place, then adds merge pairs in three passes: non-support nodes near other nodes
 * with the same COOR_FID, single-node TESO/TERF points near pipe ends of other FIDs, and
 * single-node RFBW points near such pipe ends. MERG_ID is numbered consecutively from 1 across all
 * passes. The ref distance ends as interval, or as allow once either of the last two passes finds
 * a match.
 */
using System;
using System.Linq;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        private void MergeVerySallDifferences_IDF2(string uNITS_CO_ORDS, ref double dislimit)
        {
            double allow = 0;
            int NODST = 0;
            double interval = 0;
            MERG_TBLs.Clear();
            // With "MM" in any case, interval is 0.8 and allow is 19.05 (0.75 × 25.4). Any other
            // unit string gets the same lengths divided by 25.4, so interval ≈ 0.0315 and allow is
            // 0.75.
            switch (uNITS_CO_ORDS.ToUpper())
            {
                case "MM":
                    interval = 0.8;
                    allow = 0.75 * 25.4;
                    break;
                default:
                    interval = 0.8 / 25.4;
                    allow = 0.75;
                    break;
            }



            //Merge pipe ends to attachments
            var q0 = from r1 in SOURCE_TBLs.Where(r1 => r1.SOUR_CATE == "PIPE")
                     join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals r2.COOR_NODE
                     join r3 in CII_COOR_TBLs on r1.SOUR_NODE2 equals r3.COOR_NODE
                     where MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z) < allow
                     select new { NODE1 = r1.SOUR_NODE, NODE2 = r1.SOUR_NODE2 };
            // Keeps only short pipes with a SUPP row at both end nodes where the second node is
            // numerically higher. For example, a pipe 10→20 shorter than allow between supports at
            // 10 and 20 qualifies, while 20→10 does not.
            var q1 = from r1 in q0
                     join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPP") on r1.NODE1 equals r2.SOUR_NODE
                     join r3 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPP") on r1.NODE2 equals r3.SOUR_NODE
                     where r3.SOUR_NODE > r2.SOUR_NODE
                     select new { r1.NODE1, r1.NODE2 };
            foreach (var r22 in q1)
            {
                // Every SOURCE_TBLs row pointing at NODE1, on either end, is redirected to NODE2,
                // so the pipe collapses to one node. Because this runs before q2 is built, the
                // support set below sees the rewritten nodes.
                foreach (var r4 in from r3 in SOURCE_TBLs where r3.SOUR_NODE == r22.NODE1 || r3.SOUR_NODE2 == r22.NODE1 select r3)
                {
                    if (r4.SOUR_NODE == r22.NODE1) r4.SOUR_NODE = r22.NODE2;
                    if (r4.SOUR_NODE2 == r22.NODE1) r4.SOUR_NODE2 = r22.NODE2;
                }
            }



            var q2 = SOURCE_TBLs.Where(r2 => r2.SOUR_CATE == "SUPP").Select(r2 => new { NODE = r2.SOUR_NODE }).Union(
                     SOURCE_TBLs.Where(r2 => r2.SOUR_CATE == "SUPP").Select(r2 => new { NODE = r2.SOUR_NODE2 }));
            // The left join followed by the null check acts as an anti-join: only coordinate rows
            // whose node carries no SUPP end remain, and Distinct drops repeated rows. The (int?)
            // cast gives both join keys the same type.
            var q3 = (from r1 in CII_COOR_TBLs.Select(r => new { NODE1 = r.COOR_NODE, X1 = r.COOR_X, Y1 = r.COOR_Y, Z1 = r.COOR_Z, r.COOR_FID })
                      join r2 in q2 on (int?)r1.NODE1 equals r2.NODE into rs32R
                      from r2 in rs32R.DefaultIfEmpty()
                      where r2 == null
                      select new { FID1 = r1.COOR_FID, r1.NODE1, r1.X1, r1.Y1, r1.Z1 }).Distinct();
            var q7 = CII_COOR_TBLs.Select(r4 => new { NODE2 = r4.COOR_NODE, X2 = r4.COOR_X, Y2 = r4.COOR_Y, Z2 = r4.COOR_Z, FID2 = r4.COOR_FID });
            // Pairs a non-support node with any node of the same COOR_FID closer than interval.
            // NODE1 < NODE2 skips self-pairs, and the ordering fixes the MERG_ID numbering.
            var q8 = from r3 in q3
                     join r4 in q7 on r3.FID1 equals r4.FID2
                     where r3.NODE1 < r4.NODE2 && MyFunctions.Dis(r3.X1, r3.Y1, r3.Z1, r4.X2, r4.Y2, r4.Z2) < interval
                     orderby r3.NODE1, r4.NODE2
                     select new { r3.NODE1, r4.NODE2 };

            // MERG_ID starts at 1 and keeps counting through the later passes.
            NODST = 0;
            foreach (var r22 in q8)
            {
                NODST = NODST + 1;
                MERG_TBLs.Add(new RalleTro.Tools.MERG_TBL { MERG_ID = NODST, MERG_FROM1 = r22.NODE1, MERG_FROM2 = r22.NODE2 });
            }
            dislimit = interval;


            // Takes TESO or TERF rows whose start and end node coincide, keeping nodes that occur
            // exactly three times for the same FID and category, together with their coordinates.
            var q4 = from r4 in SOURCE_TBLs.Where(gr => (gr.SOUR_CATE == "TESO" || gr.SOUR_CATE == "TERF") && gr.SOUR_NODE == gr.SOUR_NODE2).GroupBy(gr => new { gr.SOUR_FID, gr.SOUR_CATE, gr.SOUR_NODE }).Where(gr => gr.Count() == 3).Select(gr => gr.Key.SOUR_NODE)
                     join r5 in CII_COOR_TBLs on r4 equals r5.COOR_NODE
                     select r5;
            foreach (RalleTro.Tools.CII_COOR_TBL r1 in q4)
            {
                // Candidates are end nodes of PIPE rows from other FIDs whose coordinates lie
                // within allow of this point, excluding the point's own node.
                var q5 = from r2 in SOURCE_TBLs.Where(r => r.SOUR_FID != r1.COOR_FID && r.SOUR_CATE == "PIPE").Select(r => r.SOUR_NODE).Union(SOURCE_TBLs.Where(r => r.SOUR_FID != r1.COOR_FID && r.SOUR_CATE == "PIPE").Select(r => r.SOUR_NODE2))
                         join r3 in CII_COOR_TBLs.Where(r => r.COOR_NODE != r1.COOR_NODE && MyFunctions.Dis(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, r.COOR_X, r.COOR_Y, r.COOR_Z) < allow) on r2 equals r3.COOR_NODE
                         select r3;
                foreach (RalleTro.Tools.CII_COOR_TBL r2 in q5)
                {
                    NODST = NODST + 1;
                    MERG_TBLs.Add(new RalleTro.Tools.MERG_TBL { MERG_ID = NODST, MERG_FROM1 = r1.COOR_NODE, MERG_FROM2 = r2.COOR_NODE });

                }
                // Count runs the query again; any match sets the reported limit to allow.
                if (q5.Count() > 0) dislimit = allow;
            }
            // Runs the same search for RFBW rows whose two nodes coincide; these merges continue
            // the same MERG_ID sequence.
            var q6 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "RFBW" && r.SOUR_NODE == r.SOUR_NODE2)
                     join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals r2.COOR_NODE select r2;
            foreach (RalleTro.Tools.CII_COOR_TBL r1 in q6)
            {
                var q5 = from r2 in SOURCE_TBLs.Where(r => r.SOUR_FID != r1.COOR_FID && r.SOUR_CATE == "PIPE").Select(r => r.SOUR_NODE).Union(SOURCE_TBLs.Where(r => r.SOUR_FID != r1.COOR_FID && r.SOUR_CATE == "PIPE").Select(r => r.SOUR_NODE2))
                         join r3 in CII_COOR_TBLs.Where(r => r.COOR_NODE != r1.COOR_NODE && MyFunctions.Dis(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, r.COOR_X, r.COOR_Y, r.COOR_Z) < allow) on r2 equals r3.COOR_NODE
                         select r3;
                foreach (RalleTro.Tools.CII_COOR_TBL r2 in q5)
                {
                    NODST = NODST + 1;
                    MERG_TBLs.Add(new RalleTro.Tools.MERG_TBL { MERG_ID = NODST, MERG_FROM1 = r1.COOR_NODE, MERG_FROM2 = r2.COOR_NODE });

                }
                if (q5.Count() > 0) dislimit = allow;
            }
        }
    }
}
