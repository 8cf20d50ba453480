/*
 * Repeatedly finds pairs of open segment ends that lie close together in the PCF segment and
 * coordinate tables and joins them, until a pass finds no pair. Before each join it reverses
 * segments as needed so that an end meets a start. Each pass rebuilds its candidates from the
 * current tables, because Segment_Reverse_C2PCF and Segment_Merge_C2PCF change them. A second
 * method sums an element-based volume per segment and scales it by the segment's length unit.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RalleTro.Extensions;
using SkiaSharp;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        private void Segments_SEGM_MERGE2_C2PCF()
        {
            int merge_counter = 0;
            int segm1i = 0;
            int segm2i = 0;
            double xx = 0;
            double yy = 0;
            double zz = 0;
            string s1_str = "";

            int iUNIT_CII = default;
            // iUNIT_CII is 0 for mm and 1 otherwise; it only selects the distance tolerance factor
            // in the query below.
            if ((COOR_UNIT_L == Unit_Ls.mm)) { iUNIT_CII = 0; } else { iUNIT_CII = 1; }

            while (true)
            {
                // process all the segments in segmnent table and try to identify mergable segments

                var qq1_1 = from r1 in PCF_SEGM_TBLs where r1.SEGM_ETYPE == 0 select new { DIR_FLAG1 = 0, SEGMID1 = r1.SEGM_ID, NODE1 = r1.SEGM_ENODE, PSIZE1 = r1.SEGM_EPSIZE, VX1 = r1.SEGM_EVX, VY1 = r1.SEGM_EVY, VZ1 = r1.SEGM_EVZ };
                var qq1_2 = from r2 in PCF_SEGM_TBLs where r2.SEGM_STYPE == 0 select new { DIR_FLAG1 = 1, SEGMID1 = r2.SEGM_ID, NODE1 = r2.SEGM_SNODE, PSIZE1 = r2.SEGM_SPSIZE, VX1 = r2.SEGM_SVX, VY1 = r2.SEGM_SVY, VZ1 = r2.SEGM_SVZ };
                var rs1_1A = qq1_1.Union(qq1_2);

                var rs_1A = from c1 in PCF_SEGM_TBLs where c1.SEGM_ETYPE == 0 select new { DIR_FLAG2 = 0, SEGMID2 = c1.SEGM_ID, NODE2 = c1.SEGM_ENODE, PSIZE2 = c1.SEGM_EPSIZE, VX2 = c1.SEGM_EVX, VY2 = c1.SEGM_EVY, VZ2 = c1.SEGM_EVZ };
                var rs_1B = from c2 in PCF_SEGM_TBLs where c2.SEGM_STYPE == 0 select new { DIR_FLAG2 = 1, SEGMID2 = c2.SEGM_ID, NODE2 = c2.SEGM_SNODE, PSIZE2 = c2.SEGM_SPSIZE, VX2 = c2.SEGM_SVX, VY2 = c2.SEGM_SVY, VZ2 = c2.SEGM_SVZ };
                var rs1_1B = rs_1A.Union(rs_1B);

                // Pairs ends of different segments; NODE1 < NODE2 keeps each unordered node pair
                // only once.
                var qq2 = from a in rs1_1A from b in rs1_1B where !(a.SEGMID1 == b.SEGMID2) && a.NODE1 < b.NODE2 select new { a.DIR_FLAG1, a.SEGMID1, a.NODE1, b.SEGMID2, b.DIR_FLAG2, b.NODE2 };
                var rs_2 = from r1 in qq2
                           join r2 in PCF_COOR_TBLs on r1.NODE1 equals r2.COOR_NODE
                           join r3 in PCF_COOR_TBLs on r1.NODE2 equals r3.COOR_NODE
                           where r2.COOR_REF_PSIZEN == r3.COOR_REF_PSIZEN
                               && Math.Abs(r2.COOR_X - r3.COOR_X) + Math.Abs(r2.COOR_Y - r3.COOR_Y) + Math.Abs(r2.COOR_Z - r3.COOR_Z) < r2.COOR_REF_PSIZEN * ((iUNIT_CII == 0) ? 12.7d : 0.5d)
                           orderby Math.Abs(r2.COOR_X - r3.COOR_X) + Math.Abs(r2.COOR_Y - r3.COOR_Y) + Math.Abs(r2.COOR_Z - r3.COOR_Z), r1.DIR_FLAG1
                           select new { r1.DIR_FLAG1, r1.SEGMID1, r1.NODE1, r1.SEGMID2, r1.DIR_FLAG2, r1.NODE2, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z, X2 = r3.COOR_X, Y2 = r3.COOR_Y, Z2 = r3.COOR_Z };

                // Counted before any merge, so the outer loop exits only when a freshly built
                // query finds no pair.
                merge_counter = rs_2.Count();

                foreach (var r_2 in rs_2)
                {
                    // s1_str records the ids merged this pass as "-a-b-c-". Once a row touches one
                    // of them, the remaining rows are stale, so the pass stops and the query is
                    // rebuilt.
                    if (s1_str.InStr("-" + r_2.SEGMID1 + "-") != 0 | s1_str.InStr("-" + r_2.SEGMID2 + "-") != 0)
                    {
                        s1_str = "";
                        break;
                    }
                    else if (s1_str == "")
                    {
                        s1_str = "-" + r_2.SEGMID1 + "-" + r_2.SEGMID2 + "-";
                    }
                    else
                    {
                        s1_str = s1_str + r_2.SEGMID1 + "-" + r_2.SEGMID2 + "-";
                    }
                    xx = (r_2.X1 + r_2.X2) / 2d;
                    yy = (r_2.Y1 + r_2.Y2) / 2d;
                    zz = (r_2.Z1 + r_2.Z2) / 2d;
                    segm1i = r_2.SEGMID1;
                    segm2i = r_2.SEGMID2;
                    // The first segment is reversed when it matched by its start, and the second
                    // when it matched by its end, so the merge always joins an end to a start.
                    if ((r_2.DIR_FLAG1 != 0))
                        Segment_Reverse_C2PCF(segm1i);
                    if ((r_2.DIR_FLAG2 != 1))
                        Segment_Reverse_C2PCF(segm2i);
                    // The segments are joined at the midpoint of the two matched end coordinates.
                    Segment_Merge_C2PCF(segm1i, segm2i, xx, yy, zz);
                }

                if (merge_counter == 0) { break; }
            }
        }

        private double Return_SEGM_VOL_C2PCF(int sEGM_ID)
        {
            double resultReturn = default;
            // Sums OD squared times element length over the segment's elements, divided by 10^9.
            resultReturn = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGM_ID).Sum(r => Math.Pow(r.EL_OD, 2d) * MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ) / Math.Pow(10d, 9d));
            string s1 = "";
            string s2 = "";
            s1 = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGM_ID).Min(r => r.EL_UNIT_L);
            s2 = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGM_ID).Max(r => r.EL_UNIT_L);
            // Equal Min and Max unit strings mean every element shares one unit. Mixed units give
            // -1.
            if ((s1 == s2))
            {
                switch (s1.ToUpper())
                {
                    case "MM":
                    case "MM.":
                        {
                            break;
                        }

                    default:
                        {
                            // Non-mm units are rescaled by 10^9/12^3, which is 10^9/1728.
                            resultReturn = resultReturn * Math.Pow(10d, 9d) / Math.Pow(12d, 3d);
                            break;
                        }
                }
            }
            else
            {
                resultReturn = -1d;
            }

            return resultReturn;
        }
    }
}
