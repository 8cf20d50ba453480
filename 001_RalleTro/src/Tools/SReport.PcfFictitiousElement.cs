/*
 * Joins two groups of a piping model, split at a part-number threshold, with a fictitious
 * connecting pipe. The closest pair of nodes across the groups is found, and a 1-inch pipe between
 * them is written using reference data from a lower-group element. Both nodes leave the caller's
 * end-node list, the lower group's segments are moved into one part, and the result tells whether
 * a join was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        public bool PreparePCF_Subpart_for_FicticiousElementforConnection(int sOUR_COMP_NO, int smallestPartNum, List<int> endNodes)
        {
            var sEGM_IDs = PCF_SEGM_TBLs.Where(r => r.SEGM_ID >= smallestPartNum).Select(r => r.SEGM_ID).ToList();
            var nODEs = PCF_EL_TBLs.Where(r => r.EL_FROM >= smallestPartNum).Select(r => r.EL_FROM).Union(PCF_EL_TBLs.Where(r => r.EL_TO >= smallestPartNum).Select(r => r.EL_TO)).ToList();

            var sEGM_IDs2 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID < smallestPartNum).Select(r => r.SEGM_ID).ToList();
            var nODEs2 = PCF_EL_TBLs.Where(r => r.EL_FROM < smallestPartNum).Select(r => r.EL_FROM).Union(PCF_EL_TBLs.Where(r => r.EL_TO < smallestPartNum).Select(r => r.EL_TO)).ToList();

            // Every lower-group coordinate is paired with every upper-group coordinate, and the
            // pair at the shortest distance is kept. With lower nodes 3 and 4 and upper nodes 10
            // and 11, four pairs are ranked. If either group is empty, the result is null.
            var r1_1 = PCF_COOR_TBLs
                .Where(r => nODEs2.Contains(r.COOR_NODE))
                .SelectMany(r1 => PCF_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)), (r1, r2) => new { r1, r2 })
                .OrderBy(a => MyFunctions.Dis(a.r1.COOR_X, a.r1.COOR_Y, a.r1.COOR_Z, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z))
                .Select(a => new { NODE1 = a.r1.COOR_NODE, X1 = a.r1.COOR_X, Y1 = a.r1.COOR_Y, Z1 = a.r1.COOR_Z, NODE2 = a.r2.COOR_NODE, X2 = a.r2.COOR_X, Y2 = a.r2.COOR_Y, Z2 = a.r2.COOR_Z })
                .FirstOrDefault();

            if (r1_1 != null)
            {
                var p1 = new Point3D(r1_1.X1, r1_1.Y1, r1_1.Z1);
                var p2 = new Point3D(r1_1.X2, r1_1.Y2, r1_1.Z2);

                var tmp1 = PCF_EL_TBLs.Where(r => nODEs2.Contains(r.EL_FROM)).First();
                var tmp2 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID <= 0).First().SEGM_PART;
                // The new source line number is one past the highest SOUR_LN for the reference
                // FID, so a highest value of 7 gives 8.
                var smallestPartNum2 = SOURCE_TBLs.Where(r => r.SOUR_FID == tmp1.EL_REF_FID).Max(r => r.SOUR_LN) + 1;

                string pSize = "1";
                var nps = pCF_NPS_SHOW(pSize.PSize(), pSize.OD_inch());

                TableFill_SOURCE_TBL_for_C2PCF_PIPE(sOUR_COMP_NO, ref smallestPartNum2,
                    tmp1.EL_REF_AREA, tmp1.EL_REF_LINENO, tmp1.EL_REF_PIPESPEC, tmp1.EL_INSULSPEC, tmp1.EL_REF_FID, r1_1.NODE1, r1_1.NODE2, nps, p1, p2, true);

                // The two joined nodes are no longer open ends.
                endNodes.Remove(r1_1.NODE1);
                endNodes.Remove(r1_1.NODE2);

                // tmp2 was read before this loop, so every lower segment gets that same part.
                foreach (var pCF_SEGM_TBL in PCF_SEGM_TBLs.Where(r => r.SEGM_ID < smallestPartNum).ToList())
                {
                    pCF_SEGM_TBL.SEGM_PART = tmp2;
                }

                return true;
            }

            // No pair was found, and nothing has been changed.
            return false;
        }
    }
}
