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
        /// its node, and its equipment number from the node name (the text before any '$', as
        /// L_NOZZLES_TBL.UpdateEquipNozzlePerSGenM takes it). A nozzle node with no pipe element is
        /// left out; the callers stop reading the report on any msg, so none is given for it.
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
                if (el == null) continue;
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
                if (name != null) nozzle.EQUIPNO = name.NNAM_SHOW.Substring(5).Split('$').First().Trim();
                L_NOZZLES_TBLs.Add(nozzle);
            }
        }
    }
}
