/*
 * Builds and trims a list of node-name rows. TableFill_from_REF_NODENAME_TBLs appends named nodes
 * gathered from both ends of the source rows, then drops names repeated across restraint node
 * pairs. RemoveDuplcate keeps a single row per node number.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class REF_NODENAME_TBL
    {
        public int NNAM_ID = 0;
        public int NNAM_FID { get; set; } = 0;
        public int NNAM_NODE = 0;
        public int NNAM_NODE_ORG = 0;
        public string NNAM_ORG;
        public string NNAM_SHOW;
        public string NNAM_FACE;
        /// <summary>
        /// Compares every row with every other row, so the cost grows with the square of the list
        /// size. For each node number only the lowest NNAM_ID survives. For example, rows with IDs
        /// 3, 5 and 9 on node 20 keep only 3. Removal matches on ID, so any other row that shares a
        /// removed ID is dropped as well.
        /// </summary>
        public static void RemoveDuplcate(List<REF_NODENAME_TBL> _rEF_NODENAME_TBL)
        {
            List<int> delIDs = new List<int>();
            var dupNames = from r1 in _rEF_NODENAME_TBL
                           from r2 in _rEF_NODENAME_TBL
                           where r1.NNAM_ID < r2.NNAM_ID && r1.NNAM_NODE == r2.NNAM_NODE
                           select new { r2.NNAM_ID };
            foreach (var r in dupNames)
            {
                delIDs.Add(r.NNAM_ID);
            }
            _rEF_NODENAME_TBL.RemoveAll(r => delIDs.Contains(r.NNAM_ID));
        }
        public static void TableFill_from_REF_NODENAME_TBLs(List<CII_NODENAME_TBL> cII_NODENAME_TBLs, List<REF_NODENAME_TBL> rEF_NODENAME_TBLs, List<CII_REST_TBL> cII_REST_TBLs)
        {
            // IDs restart at 1 on each call, even if the target list already holds rows.
            int nid = 0;

            // Takes both the from and to ends of each row, skipping null, empty or "*"-prefixed
            // names. Union already removes repeats, so each node and name pair appears once.
            var nname = cII_NODENAME_TBLs.Where(r => r.NNAM_FROM != null && r.NNAM_FROM != "" && !r.NNAM_FROM.StartsWith("*")).Select(r => new { NNAM_NODE = r.NNAM_NODE_FROM, NNAM_ORG = r.NNAM_FROM })
                .Union(cII_NODENAME_TBLs.Where(r => r.NNAM_TO != null && r.NNAM_TO != "" && !r.NNAM_TO.StartsWith("*")).Select(r => new { NNAM_NODE = r.NNAM_NODE_TO, NNAM_ORG = r.NNAM_TO })).Distinct();

            foreach (var r in nname.OrderBy(r => r.NNAM_NODE))
            {
                nid++;
                // Names starting with "*" were filtered out above, so in practice this check adds
                // the "NOZ: " prefix to every shown name.
                rEF_NODENAME_TBLs.Add(new REF_NODENAME_TBL() { NNAM_ID = nid, NNAM_NODE = r.NNAM_NODE, NNAM_NODE_ORG = r.NNAM_NODE, NNAM_ORG = r.NNAM_ORG, NNAM_SHOW = r.NNAM_ORG.Left(1) != "*" ? "NOZ: " + r.NNAM_ORG : r.NNAM_ORG });
            }

            //Remove
            var rest = cII_REST_TBLs.Where(r => r.REST_CNODE > 0).Select(r => new { r.REST_NODE, r.REST_CNODE }).Distinct();
            // For each restraint whose connected node is positive, when both nodes carry the same
            // name, the first matching row for the connected node is removed and the main node's
            // row is kept.
            foreach (var r2 in rest)
            {
                var N1 = rEF_NODENAME_TBLs.Where(r => r.NNAM_NODE == r2.REST_NODE);
                var N2 = rEF_NODENAME_TBLs.Where(r => r.NNAM_NODE == r2.REST_CNODE);
                var X = N1.Join(N2, r1 => r1.NNAM_ORG, r2 => r2.NNAM_ORG, (r1, r2) => r2).FirstOrDefault();
                if (X != null)
                {
                    rEF_NODENAME_TBLs.Remove(X);
                }
            }

        }
    }
}
