using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Builds the nozzle list of the job from what the CAESAR II files gave: the nozzles of the
        /// input (CII_NOZZ_TBLs) and the nodes named as nozzles ("NOZ: ..."). Each nozzle takes size,
        /// design temperature and pressure (with the input units) and file from the pipe element at
        /// its node, and equipment and nozzle number from the node name ("NOZ: equipment-nozzle").
        /// A nozzle node with no pipe element is named in msg and left out.
        /// </summary>
        public void TableFill_L_NOZZLES_CAESARII(ref string msg)
        {
            L_NOZZLES_TBLs.Clear();
            var nodes = CII_NOZZ_TBLs.Select(r => r.NOZZ_NODE)
                .Union(REF_NODENAME_TBLs.Where(r => r.NNAM_SHOW != null && r.NNAM_SHOW.StartsWith("NOZ: ")).Select(r => r.NNAM_NODE))
                .Where(r => r > 0).Distinct().OrderBy(r => r).ToList();
            foreach (var node in nodes)
            {
                var el = CII_EL_TBLs.FirstOrDefault(r => (r.EL_FROM == node || r.EL_TO == node) && r.EL_REF_PSIZE != "-1");
                if (el == null)
                {
                    msg += "Nozzle node " + node + " has no pipe element." + "\r";
                    continue;
                }
                var nozzle = new L_NOZZLES_TBL
                {
                    NODE = node,
                    NOZ_FID = el.EL_REF_FID,
                    STRESSFILE = JOBNAME,
                    NPS = el.EL_REF_PSIZE.PSize_NPS(),
                    TEMP = el.EL_T1.ToString(),
                    PRESS = el.EL_P1.ToString(),
                    TUNITS = INPUT_UNITS_TBL.TEMP.Trim(),
                    PUNITS = INPUT_UNITS_TBL.PRESSURE.Trim(),
                    UPDATE_TIME = FDate,
                };
                var cii = CII_NOZZ_TBLs.FirstOrDefault(r => r.NOZZ_NODE == node);
                if (cii != null) nozzle.NOZ_TYPE = cii.NOZZ_TYPE.ToString();
                var name = REF_NODENAME_TBLs.FirstOrDefault(r => r.NNAM_NODE == node && r.NNAM_SHOW != null && r.NNAM_SHOW.StartsWith("NOZ: "));
                if (name != null)
                {
                    var tag = name.NNAM_SHOW.Substring(5).Split('$').First().Trim();
                    int dash = tag.LastIndexOf('-');
                    nozzle.EQUIPNO = dash > 0 ? tag.Substring(0, dash) : tag;
                    nozzle.NOZNO = dash > 0 ? tag.Substring(dash + 1) : "";
                }
                L_NOZZLES_TBLs.Add(nozzle);
            }
        }
    }
}
