using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Marks the restraints that join a jacket to its core pipe (a jacket anchor or guide at the
        /// node, see CII_REST_TBL.IsJacketSupport).
        /// </summary>
        public void TableUpgrade_CII_REST_TBLforJacketSupport()
        {
            foreach (var r in CII_REST_TBLs)
                r.REST_ISJACKET = CII_REST_TBL.IsJacketSupport(r.REST_NODE, CII_REST_TBLs, CII_EL_TBLs, IsJacketPiping);
        }

        /// <summary>
        /// Marks the jacket's elements: at each jacket restraint, of the parallel pipes at the node
        /// and at its connecting node the one with the larger OD is the jacket; the mark then runs on
        /// through the elements joined to it that have the same OD, rigids (the jacket's flanges and
        /// valves) included, so a jacket line's PCF elements all carry the mark.
        /// </summary>
        public void TableUpgrade_CII_EL_TBLforJacketPiping()
        {
            var sized = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1").ToList();
            var pipes = sized.Where(r => r.EL_RBAUX == 0).ToList();
            var jacket = new HashSet<CII_EL_TBL>();
            foreach (var rest in CII_REST_TBLs.Where(r => r.REST_ISJACKET && r.REST_CNODE > 0))
            {
                var el1 = pipes.Where(r => r.EL_FROM == rest.REST_NODE || r.EL_TO == rest.REST_NODE).ToList();
                var el2 = pipes.Where(r => r.EL_FROM == rest.REST_CNODE || r.EL_TO == rest.REST_CNODE).ToList();
                foreach (var e1 in el1)
                    foreach (var e2 in el2)
                    {
                        double cos = e1.EL_REF_VX * e2.EL_REF_VX + e1.EL_REF_VY * e2.EL_REF_VY + e1.EL_REF_VZ * e2.EL_REF_VZ;
                        if (System.Math.Abs(cos) > 0.999 && e1.EL_ID != e2.EL_ID && e1.EL_OD != e2.EL_OD)
                            jacket.Add(e1.EL_OD > e2.EL_OD ? e1 : e2);
                    }
            }
            var todo = new Queue<CII_EL_TBL>(jacket);
            while (todo.Count > 0)
            {
                var e = todo.Dequeue();
                foreach (var n in sized.Where(r => !jacket.Contains(r) && r.EL_OD == e.EL_OD &&
                                                   (r.EL_FROM == e.EL_FROM || r.EL_FROM == e.EL_TO || r.EL_TO == e.EL_FROM || r.EL_TO == e.EL_TO)).ToList())
                {
                    jacket.Add(n);
                    todo.Enqueue(n);
                }
            }
            foreach (var e in CII_EL_TBLs)
                e.EL_ISJACKET = jacket.Contains(e);
        }
    }
}
