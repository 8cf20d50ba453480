/*
 * Finds near-coincident nodes in the pipe model and prepares them for merging. Short pipes that
 * carry a support at each end are collapsed by renaming the lower node to the higher one in every
 * source row. Close coordinate pairs that share a FID and whose first node is not a support node
 * are then written to MERG_TBLs as numbered from/to pairs. The method mutates the shared
 * SOURCE_TBLs, reads CII_COOR_TBLs and rebuilds MERG_TBLs from empty on every call.
 */
using RalleTro.Tools;
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// dislimit is overwritten with the merge tolerance used here, so the caller gets it back
        /// in the current units.
        /// </summary>
        void MergeVerySallDifferences_IDF2(string uNITS_CO_ORDS, ref double dislimit)
        {
            double allow = 0.0d;
            int i = 0;
            double interval2 = 0;
            MERG_TBLs.Clear();
            // Any unit string other than MM, in any letter case, falls through to the inch values;
            // 19.05 mm equals 0.75 in, and 1 mm is about 0.0394 in.
            switch (uNITS_CO_ORDS.ToUpper())
            {
                case "MM":
                    interval2 = 1;
                    allow = 19.049999999999997;
                    break;
                case "INCH":
                default:
                    interval2 = 0.0394;
                    allow = 0.75;
                    break;
            }
            // Keeps PIPE rows whose two end nodes both have coordinates and lie closer than allow;
            // the inner joins drop a pipe that lacks a coordinate row for either end.
            var JOIN_From_To = (from r1 in SOURCE_TBLs.Where(r1 => r1.SOUR_CATE == "PIPE")
                                join r2 in CII_COOR_TBLs
                                on r1.SOUR_NODE equals r2.COOR_NODE
                                join r3 in CII_COOR_TBLs
                                on r1.SOUR_NODE2 equals r3.COOR_NODE
                                select new
                                {
                                    r1 = r1,
                                    r2 = r2,
                                    r3 = r3,
                                })
                                .Where(a => MyFunctions.Dis(a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z) < allow)
                                .Select(a => new { NODE1 = a.r1.SOUR_NODE, NODE2 = a.r1.SOUR_NODE2 });
            // Keeps only those short pipes with a SUPP row at each end; since r2 sits on NODE1 and
            // r3 on NODE2, the filter means NODE2 > NODE1.
            var JOIN_vv = (from a in JOIN_From_To
                           join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPP")
                           on a.NODE1 equals r2.SOUR_NODE
                           select new
                           {
                               r1 = a,
                               r2 = r2,
                           })
                  .Join(SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPP"),
                  a => a.r1.NODE2, r3 => r3.SOUR_NODE,
                  (a, r3) => new { a, r3 })
                  .Where(a => a.r3.SOUR_NODE > a.a.r2.SOUR_NODE)
                  .Select(a => new { NODE1 = a.a.r1.NODE1, NODE2 = a.a.r1.NODE2 });
            // Every row touching the lower node is repointed to the higher one, so the short pipe
            // ends with both ends on NODE2.
            foreach (var r22 in JOIN_vv)
                foreach (var r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE == r22.NODE1 || r.SOUR_NODE2 == r22.NODE1))
                {
                    if (r1.SOUR_NODE == r22.NODE1) r1.SOUR_NODE = r22.NODE2;
                    if (r1.SOUR_NODE2 == r22.NODE1) r1.SOUR_NODE2 = r22.NODE2;
                }
            var join1 = CII_COOR_TBLs.Select(r1 => new { r1.COOR_NODE, r1.COOR_X, r1.COOR_Y, r1.COOR_Z, r1.COOR_FID });
            // Collects every node used by any SUPP row, from either end.
            var join2 = SOURCE_TBLs.Where(r2 => r2.SOUR_CATE == "SUPP").Select(r2 => new { r2.SOUR_NODE })
                    .Union(SOURCE_TBLs.Where(r2 => r2.SOUR_CATE == "SUPP").Select(r2 => new { SOUR_NODE = r2.SOUR_NODE2 }));
            // Left anti-join: keeps only coordinate rows whose node is not a support node.
            var join3 = join1.GroupJoin(join2, r1 => r1.COOR_NODE, r2 => r2.SOUR_NODE, (r1, rs32R) => new { r1, rs32R })
                .SelectMany(a => a.rs32R.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                .Where(a => a.r2 == null)
                .Select(a => new { FID1 = a.a.r1.COOR_FID, NODE1 = a.a.r1.COOR_NODE, X1 = a.a.r1.COOR_X, Y1 = a.a.r1.COOR_Y, Z1 = a.a.r1.COOR_Z })
                .Distinct();

            var join4 = CII_COOR_TBLs.Select(r4 => new { NODE2 = r4.COOR_NODE, X2 = r4.COOR_X, Y2 = r4.COOR_Y, Z2 = r4.COOR_Z, FID2 = r4.COOR_FID });
            // Pairs each such node with another coordinate row of the same FID lying within
            // interval2; NODE1 < NODE2 keeps each pair once and excludes self-pairs. Example in
            // MM: nodes 10 and 20 with one FID, 0.5 apart, node 10 unsupported, gives FROM 10, TO
            // 20.
            var join = join3.Join(join4, r3 => r3.FID1, r4 => r4.FID2, (r3, r4) => new { r3, r4 })
                                       .Where(a => a.r3.NODE1 < a.r4.NODE2 && MyFunctions.Dis(a.r3.X1, a.r3.Y1, a.r3.Z1, a.r4.X2, a.r4.Y2, a.r4.Z2) < interval2)
                                       .OrderBy(a => a.r3.NODE1)
                                       .ThenBy(a => a.r4.NODE2)
                                       .Select(a => new { FROM = a.r3.NODE1, TO = a.r4.NODE2 });
            i = 0;
            // MERG_ID runs 1, 2, 3 and so on in the sorted order.
            foreach (var j in join)
            {
                i++;
                MERG_TBLs.Add(new MERG_TBL() { MERG_ID = i, MERG_FROM1 = j.FROM, MERG_FROM2 = j.TO });

            }
            dislimit = interval2;
        }
    }
}
