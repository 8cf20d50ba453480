/*
 * Removes one equipment's model elements, matching them by EQ_NAME against EL_REF_CLASS, from the
 * shared sGen tables, along with the coordinates, bends, rigids and restraints tied to them. It
 * repairs the piping segments that ran through the removed nodes and clears the equipment's nozzle
 * node fields. Several queries are deferred and read CII_EL_TBLs, so they must run before the
 * elements themselves are removed near the end.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public partial class Equipment
    { // 특정 Machinery를 참조하고 있는 RefSEGM를 제거하고 Coor를 제거하고 El을 제거
        public void Delete_Equipments_Element(ref List<int> del_EL_IDs)
        {
            List<int> del_EL_IDs2 = sGen.CII_EL_TBLs.Where(r => (r.EL_REF_CLASS == EQ_NAME)).Select(r => r.EL_ID).ToList();
            // The caller's list is replaced, not appended to, with the removed element IDs.
            del_EL_IDs = del_EL_IDs2;
            List<int> del_Nodes = sGen.CII_EL_TBLs.Where(r => (r.EL_REF_CLASS == EQ_NAME)).Select(r => r.EL_FROM).ToList();
            del_Nodes.AddRange(sGen.CII_EL_TBLs.Where(r => (r.EL_REF_CLASS == EQ_NAME)).Select(r => r.EL_TO).ToList());
            del_Nodes = del_Nodes.Distinct().ToList();
            IEnumerable<int> valid_Nodes = sGen.REF_NODENAME_TBLs.Select(r => r.NNAM_NODE_ORG);
            // Nodes that appear as NNAM_NODE_ORG are kept; e.g. elements 10-20 and 20-30 with node
            // 10 named leave del_Nodes as {20, 30}.
            del_Nodes.RemoveAll(r => valid_Nodes.Contains(r));


            sGen.CII_COOR_TBLs.RemoveAll(r => del_Nodes.Contains(r.COOR_NODE));
            // Deferred query, re-read on every predicate call, so it needs the equipment elements
            // still present.
            IEnumerable<int?> rs2_1 = sGen.CII_EL_TBLs.Where(r => (r.EL_REF_CLASS == EQ_NAME)).Select(r => r.EL_REF_COMP_NO);
            sGen.CII_RIGID_TBLs.RemoveAll(r => rs2_1.Contains(r.RIGI_REF_COMP_NO));
            sGen.CII_BEND_TBLs.RemoveAll(r => del_Nodes.Contains(r.BEND_REF_NODE));

            // Pairs each nozzle row with a nonzero number with each distinct segment number of the
            // equipment's elements whose EL_REF_FID is -10, keeping only segments that aren't
            // EQUIPMENT_PART headers.
            var r12 = sGen.REF_EQ_TBLs
                .Where(r => r.EQ_NOZ_AVAIL && (r.EQ_NOZ_NO != 0) && r.EQ_NAME == EQ_NAME)
                .SelectMany(
                    r1 => sGen.CII_EL_TBLs.Where(r => r.EL_REF_CLASS == EQ_NAME && r.EL_REF_FID == -10)
                    .Select(r => r.EL_REF_SEGNO).Distinct(),
                    (r1, r2) => new { r1, r2 })
                .Join(sGen.REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART), r => r.r2, r3 => r3.SEGM_ID,
                (a, r3) => new { a.r1.EQ_NOZ_NODE1, a.r1.EQ_NOZ_NODE2, a.r1.EQ_NOZ_NODE5, r3.SEGM_ID, r3.SEGM_MEMO });


            foreach (var g in r12)
            {
                string memo = g.SEGM_MEMO;
                int uid = g.SEGM_ID;
                foreach(int i in del_Nodes)
                {
                    // The memo is a dash-separated node list; "5-20-30" with node 20 removed
                    // becomes "5-30". A node at either end has only one dash and is not matched.
                    memo = memo.Replace("-" + i + "-", "-");
                }
                string[] members;
                members = memo.Split2('-');
                var selectedRow = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_ID == uid).First();
                selectedRow.SEGM_MEMO = memo;
                // The segment's start and end nodes and element count are rebuilt from the edited
                // list.
                selectedRow.SEGM_SNODE = members.First().ToInt32();
                selectedRow.SEGM_ENODE = members.Last().ToInt32();
                selectedRow.SEGM_NUMEL = members.Length;
            }


            // Also deferred, so it must run before the element removal below or it would find
            // nothing.
            var r22 = sGen.CII_EL_TBLs.Where(r => (r.EL_REF_FID == -10) && (r.EL_REF_CLASS == EQ_NAME));
            foreach (var r7 in r22)
            {
                // Node names at both ends of these elements revert to their original numbers.
                foreach (var gr in sGen.REF_NODENAME_TBLs.Where(r => r.NNAM_NODE_ORG == r7.EL_FROM || r.NNAM_NODE_ORG == r7.EL_TO))
                    gr.NNAM_NODE = gr.NNAM_NODE_ORG;
            }
            sGen.REF_REST_TBLs.RemoveAll(r => del_Nodes.Contains(r.REST_NODE));
            sGen.CII_EL_TBLs.RemoveAll(r => del_EL_IDs2.ToList().Contains(r.EL_ID));
            sGen.REF_SEGM_TBLs.RemoveAll(r => r.SEGM_ID == SEGM_ID);
            // Rows with nozzle number 0 also clear EQ_NOZ_NODE; the loop below leaves it on
            // numbered nozzles.
            foreach(var r10 in sGen.REF_EQ_TBLs.Where(r=>r.EQ_NAME==EQ_NAME && r.EQ_NOZ_NO==0))
            {
                r10.EQ_NOZ_NODE = 0;
                r10.EQ_NOZ_NODE1 = 0;
                r10.EQ_NOZ_NODE2 = 0;
                r10.EQ_NOZ_NODE3 = 0;
                r10.EQ_NOZ_NODE4 = 0;
                r10.EQ_NOZ_NODE5 = 0;
            }
            foreach (var r10 in sGen.REF_EQ_TBLs.Where(r => r.EQ_NAME == EQ_NAME && r.EQ_NOZ_NO != 0))
            {
                r10.EQ_NOZ_NODE1 = 0;
                r10.EQ_NOZ_NODE2 = 0;
                r10.EQ_NOZ_NODE3 = 0;
                r10.EQ_NOZ_NODE4 = 0;
                r10.EQ_NOZ_NODE5 = 0;
            }
        }
    }
}
