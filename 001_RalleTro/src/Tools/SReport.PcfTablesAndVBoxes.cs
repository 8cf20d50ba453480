/*
 * Derives working tables and geometry from the CII element and coordinate tables held by this
 * report. CreatePCFTables prepares the PCF element and segment tables and can write the resulting
 * segment numbers back onto the CII elements. CreateVBoxes turns each chosen element's end
 * coordinates into a VBOX and then refreshes the whole list at once. Return_Nodes_Continued finds
 * nodes where elements with different EL_REF_FID values meet, both as nodes and as the matching
 * CNODEs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// Unless isforTemporarySegment is set, the segment numbers found here replace the ones on
        /// CII_EL_TBLs; a temporary run leaves them as they were.
        /// </summary>
        public void CreatePCFTables(bool isPipingOnly, bool isforTemporarySegment)
        {
            CopyPCFTables(isPipingOnly);

            foreach (var r in PCF_EL_TBLs)
            {
                // Zeroed before the fill so no number from an earlier run stays on an element.
                r.EL_REF_SEGNO = 0;
            }

            TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(JunctionNodes_PCF, null);

            foreach (var r in PCF_SEGM_TBLs)
            {
                r.Update_ELIDs(PCF_EL_TBLs);
            }

            // Reset back the segment numbers
            if (!isforTemporarySegment)
            {
                // Matches on EL_ID; a CII element with no PCF match keeps its old EL_REF_SEGNO.
                var matches = from r1 in CII_EL_TBLs
                              join r2 in PCF_EL_TBLs on r1.EL_ID equals r2.EL_ID
                              select new { r1, r2 };
                foreach (var r in matches)
                {
                    r.r1.EL_REF_SEGNO = r.r2.EL_REF_SEGNO;
                }
            }

        }


        public void CreateVBoxes()
        {
            VBoxes.Clear();

            // Prefers elements with a known pipe size and no zero-weight RBAUX, relaxing each
            // filter in turn so the list is never empty while CII_EL_TBLs has rows.
            var EL_TBLs_Simpl = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != ("-1") && !RBIDswZeroWgt.Contains(r.EL_RBAUX));


            if (EL_TBLs_Simpl.Count() == 0)
                EL_TBLs_Simpl = CII_EL_TBLs.Where(r => !RBIDswZeroWgt.Contains(r.EL_RBAUX));

            if (EL_TBLs_Simpl.Count() == 0)
                EL_TBLs_Simpl = CII_EL_TBLs;


            // Actual Bounding Boxes

            var elements = from r1 in EL_TBLs_Simpl
                           join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                           select new { r1, r2 } into a
                           join r3 in CII_COOR_TBLs on a.r1.EL_TO equals r3.COOR_NODE
                           select new { a.r1.EL_REF_FID, a.r1.EL_ID, a.r1.EL_OD, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_TO, a.r1.EL_REF_VZ, X1 = a.r2.COOR_X, Y1 = a.r2.COOR_Y, Z1 = a.r2.COOR_Z, PSIZE = a.r1.EL_REF_PSIZE, X2 = r3.COOR_X, Y2 = r3.COOR_Y, Z2 = r3.COOR_Z };
            // Both joins are inner, so an element whose EL_FROM or EL_TO has no coordinate row
            // gets no box.
            foreach (var r in elements)
            {
                VBOX vB = new VBOX(NorthDir, r.EL_REF_FID, r.EL_ID, r.PSIZE.PSize_NPS_INCH(), new Point3D(r.X1, r.Y1, r.Z1), new Point3D(r.X2, r.Y2, r.Z2), r.EL_OD, r.EL_TO);
                VBoxes.Add(vB);
            }

            // Runs once after every box is added, so it sees the full list.
            VBox.Update(VBoxes);

        }


        public void Return_Nodes_Continued(ref List<int> nODES_Continued_All, ref List<int> cNODES_Continued_All)
        {


            // Works on a copy so the node swaps below leave CII_EL_TBLs unchanged.
            var _cII_EL_TBL = new List<CII_EL_TBL>();
            foreach (var r in CII_EL_TBLs)
            {
                _cII_EL_TBL.Add(new CII_EL_TBL()
                {
                    EL_ID = r.EL_ID,
                    EL_FROM = r.EL_FROM,
                    EL_TO = r.EL_TO,
                    EL_REF_FID = r.EL_REF_FID
                });
            }

            // Replace CNODE with NODE where there are anchors
            foreach (var r1 in CNODE_TBLs.Where(r => r.ISANCHOR))
            {
                // An element with both ends at this CNODE has only EL_FROM replaced.
                var ds = _cII_EL_TBL.Where(r => r.EL_FROM == r1.CNODE || r.EL_TO == r1.CNODE);
                foreach (var r in ds)
                {
                    if (r.EL_FROM == r1.CNODE)
                        r.EL_FROM = r1.NODE;
                    else
                        r.EL_TO = r1.NODE;
                }
            }


            var ys11 = _cII_EL_TBL.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_FROM, EL_REF_FID = r.EL_REF_FID });
            var ys12 = _cII_EL_TBL.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_TO, EL_REF_FID = r.EL_REF_FID });
            var ys21 = _cII_EL_TBL.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_FROM, EL_REF_FID = r.EL_REF_FID });
            var ys22 = _cII_EL_TBL.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_TO, EL_REF_FID = r.EL_REF_FID });

            // Union compares the anonymous items by value, so repeated (EL_ID, NODE, FID) rows
            // collapse.
            var ys1 = ys11.Union(ys12);
            var ys2 = ys21.Union(ys22);
            var ys = from r1 in ys1
                     from r2 in ys2
                     select new { r1, r2 };
            // Example: FID 1 runs 10→20 and FID 2 runs 20→30; node 20 pairs with itself across
            // FIDs 1<2, so 20 is kept.
            ys = ys.Where(a => a.r1.EL_REF_FID < a.r2.EL_REF_FID && a.r1.NODE == a.r2.NODE);

            var ys3 = ys.Select(a => a.r1.NODE);

            nODES_Continued_All = ys3.ToList();
            nODES_Continued_All = nODES_Continued_All.Distinct().OrderBy(r => r).ToList();

            string x = string.Join(",", nODES_Continued_All.ToArray());

            var nodesContinued = nODES_Continued_All;
            // Maps each continued NODE back to every CNODE that refers to it.
            var y21 = CNODE_TBLs.Where(r => nodesContinued.Contains(r.NODE));

            var y2 = y21.Select(r => r.CNODE);

            cNODES_Continued_All = y2.ToList();
            cNODES_Continued_All = cNODES_Continued_All.Distinct().OrderBy(r => r).ToList();

            x = string.Join(",", cNODES_Continued_All.ToArray());
        }
    }
}
