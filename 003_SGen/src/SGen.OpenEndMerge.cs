/*
 * Joins open pipe segment ends that lie close together: open ends (end type 0) are gathered from
 * REF_SEGM_TBLs, paired with other segments' open ends, and kept when their CII_COOR_TBLs points
 * share a pipe size and are nearer than a unit-dependent limit. Pairs are processed nearest first,
 * and each one has its segments turned so that the first ends and the second starts at the gap.
 * The two are then merged at the midpoint of the gap. Because merging changes the segment table,
 * the search repeats until a pass finds no pair.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Each segment may join at most one pair per pass; a pair that reuses a segment ends the
        /// pass so the tables are queried again.
        /// </summary>
        private void Segments_SEGM_MERGE2()
        {
            Unit_Ls unit_L = new Unit_Ls();
            string UNITS_CII = "";
            int COUNT = 0;
            int SEGM_ID1 = 0;
            int SEGM_ID2 = 0;
            double X = 0;
            double Y = 0;
            double Z = 0;
            string ListOfAppliedLine = "";
            UNITS_CII = config_SGen.UNITS_CII;
            // The five listed CII unit sets measure lengths in millimetres; any other value,
            // including an empty one, is treated as inches.
            if (UNITS_CII == "SI-KPA" || UNITS_CII == "SI-MPA" || UNITS_CII == "SI-BAR" || UNITS_CII == "SI-KG" || UNITS_CII == "MIXED-1") unit_L = Unit_Ls.mm; else unit_L = Unit_Ls.inch;

            // COUNT holds the number of candidate pairs found at the start of a pass, so the loop
            // stops only after a pass finds none.
            do
            {
                // Rows from both branches share one anonymous shape; DIR_FLAG 0 marks a segment's
                // end node and 1 its start node.
                var rs1 = (from r1 in REF_SEGM_TBLs
                           where r1.SEGM_ETYPE == 0
                           select new { DIR_FLAG1 = 0, SEGMID1 = r1.SEGM_ID, NODE1 = r1.SEGM_ENODE, PSIZE1 = r1.SEGM_EPSIZE, VX1 = r1.SEGM_EVX, VY1 = r1.SEGM_EVY, VZ1 = r1.SEGM_EVZ })
                           .Union(from r2 in REF_SEGM_TBLs
                                  where r2.SEGM_STYPE == 0
                                  select new { DIR_FLAG1 = 1, SEGMID1 = r2.SEGM_ID, NODE1 = r2.SEGM_SNODE, PSIZE1 = r2.SEGM_SPSIZE, VX1 = r2.SEGM_SVX, VY1 = r2.SEGM_SVY, VZ1 = r2.SEGM_SVZ });

                // This copy is the same set under other property names, so the cross join below
                // can tell the two sides apart.
                var rs1_1 = (from r1 in REF_SEGM_TBLs
                             where r1.SEGM_ETYPE == 0
                             select new { DIR_FLAG2 = 0, SEGMID2 = r1.SEGM_ID, NODE2 = r1.SEGM_ENODE, PSIZE2 = r1.SEGM_EPSIZE, VX2 = r1.SEGM_EVX, VY2 = r1.SEGM_EVY, VZ2 = r1.SEGM_EVZ })
                           .Union(from r2 in REF_SEGM_TBLs
                                  where r2.SEGM_STYPE == 0
                                  select new { DIR_FLAG2 = 1, SEGMID2 = r2.SEGM_ID, NODE2 = r2.SEGM_SNODE, PSIZE2 = r2.SEGM_SPSIZE, VX2 = r2.SEGM_SVX, VY2 = r2.SEGM_SVY, VZ2 = r2.SEGM_SVZ });

                // NODE1 < NODE2 keeps one of the two mirrored orderings of each pair, and the ID
                // check stops a segment from pairing with its own other end.
                var merge1 = (from r1 in rs1
                              from r2 in rs1_1
                              where r1.NODE1 < r2.NODE2 && r1.SEGMID1 != r2.SEGMID2
                              select new { r1.DIR_FLAG1, r1.SEGMID1, r1.NODE1, r2.SEGMID2, r2.DIR_FLAG2, NODE2 = r2.NODE2 });

                // Both ends need the same COOR_REF_PSIZEN and must be closer than 50.8 in
                // millimetre models or 4.0 in inch models; for example, a 30 mm gap qualifies but
                // a 60 mm gap does not.
                var cooltb = from r1 in merge1
                             join r2 in CII_COOR_TBLs on r1.NODE1 equals r2.COOR_NODE
                             join r3 in CII_COOR_TBLs on r1.NODE2 equals r3.COOR_NODE
                             where r2.COOR_REF_PSIZEN == r3.COOR_REF_PSIZEN
                             && MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z) < 1 * ((unit_L == Unit_Ls.mm) ? 50.8 : 4.0)

                             orderby MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z), r1.DIR_FLAG1
                             select new
                             {
                                 r1.DIR_FLAG1,
                                 r1.SEGMID1,
                                 r1.NODE1,
                                 r1.SEGMID2,
                                 r1.DIR_FLAG2,
                                 r1.NODE2,
                                 X1 = r2.COOR_X,
                                 Y1 = r2.COOR_Y,
                                 Z1 = r2.COOR_Z,
                                 X2 = r3.COOR_X,
                                 Y2 = r3.COOR_Y,
                                 Z2 = r3.COOR_Z
                             };

                // Count() runs the deferred query once here, and the foreach below runs it again
                // on the tables as they stand at that moment.
                COUNT = cooltb.Count();
                foreach (var ii in cooltb)
                {
                    // A segment already merged in this pass has changed, so the remaining rows are
                    // stale; clearing the list and breaking starts a fresh query.
                    if (ListOfAppliedLine.InStr("-" + ii.SEGMID1 + "-") != 0 || ListOfAppliedLine.InStr("-" + ii.SEGMID2 + "-") != 0)
                    {
                        ListOfAppliedLine = "";
                        break;
                    }
                    // For example, pairs (7,12) then (3,9) build "-7-12-" and then "-7-12-3-9-",
                    // so every ID sits between dashes for the InStr checks.
                    if (ListOfAppliedLine == "")
                        ListOfAppliedLine = "-" + ii.SEGMID1 + "-" + ii.SEGMID2 + "-";
                    else
                        ListOfAppliedLine += ii.SEGMID1 + "-" + ii.SEGMID2 + "-";

                    // The merge point is the midpoint of the gap, e.g. X1 = 0 and X2 = 10 give X =
                    // 5.
                    X = (ii.X1 + ii.X2) / 2;
                    Y = (ii.Y1 + ii.Y2) / 2;
                    Z = (ii.Z1 + ii.Z2) / 2;

                    SEGM_ID1 = ii.SEGMID1;
                    SEGM_ID2 = ii.SEGMID2;

                    // After these reversals the first segment's open end is its end node and the
                    // second's open end is its start node, the orientation Segment_Merge is called
                    // with.
                    if (ii.DIR_FLAG1 != 0) Segment_Reverse(SEGM_ID1);
                    if (ii.DIR_FLAG2 != 1) Segment_Reverse(SEGM_ID2);
                    Segment_Merge(SEGM_ID1, SEGM_ID2, X, Y, Z);
                }
            } while (COUNT != 0);
        }
    }
}
