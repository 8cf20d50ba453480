using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Fills CII_REST_TBLs from the model's restraints (REF_REST_TBLs, hangers (-1000) aside) at the
        /// nodes of available elements: one row per restraint, numbered from 1, with type, gap,
        /// friction, tag and the direction of a skewed restraint, and gives the first element at the
        /// node that carries no restraint yet the row's REST_ID (EL_RESAUX), as CAESAR II links them.
        /// Sources whose type starts with "CII" already hold their restraints and are left as they are.
        /// </summary>
        public void TableFill_CII_RESTRANT_M(string iSOTYPE)
        {
            if (iSOTYPE != null && iSOTYPE.Left(3) == "CII") return;
            CII_REST_TBLs.Clear();
            var nodes = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Select(r => r.EL_FROM)
                .Union(CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Select(r => r.EL_TO)).ToList();
            int id = 0;
            foreach (var rest in REF_REST_TBLs.Where(r => r.REST_TYPE != -1000 && nodes.Contains(r.REST_NODE)).OrderBy(r => r.REST_NODE))
            {
                id++;
                var row = new CII_REST_TBL
                {
                    REST_ID = id,
                    REST_NODE = rest.REST_NODE,
                    REST_TYPE = rest.REST_TYPE,
                    REST_GAP = rest.REST_GAP,
                    REST_MU = rest.REST_MU,
                    REST_TAG = rest.REST_TAG ?? "",
                };
                if (rest.REST_VD.Length > 0)
                {
                    row.REST_DIR_X = rest.REST_VD.X;
                    row.REST_DIR_Y = rest.REST_VD.Y;
                    row.REST_DIR_Z = rest.REST_VD.Z;
                }
                CII_REST_TBLs.Add(row);
                var el = CII_EL_TBLs.Where(r => r.EL_RESAUX == 0 && (r.EL_FROM == rest.REST_NODE || r.EL_TO == rest.REST_NODE)).OrderBy(r => r.EL_ID).FirstOrDefault();
                if (el != null) el.EL_RESAUX = id;
            }
        }
    }
}
