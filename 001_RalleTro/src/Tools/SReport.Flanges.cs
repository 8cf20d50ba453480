using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Builds the flange load list of the job (FLANGE_TBLs, which the flange review reads): one
        /// row per flange joint and load case of the element forces read before. A joint is a FLG
        /// rigid's face node (RIGI_REF_NODE, as FindRBTypes_CAESARII sets it); size and rating come
        /// from the rigid, OD (in inches, by the input's diameter factor), wall and material from
        /// its element, temperature and pressure from the element's Tn and Pn that the case names (0
        /// where it names none), and bending, torsion and axial load from the element's forces at
        /// the face node's end. A flange whose element has no forces gives no rows.
        /// </summary>
        public void TableFill_FLANGE_CAESARII(ref string msg)
        {
            FLANGE_TBLs.Clear();
            double odFactor = INPUT_UNITS_TBL.DIAMETER_CONVF > 0 ? INPUT_UNITS_TBL.DIAMETER_CONVF : 1;
            var flanges = from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_NODE > 0)
                          join r2 in CII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                          where r1.RIGI_REF_NODE == r2.EL_FROM || r1.RIGI_REF_NODE == r2.EL_TO
                          select new { RIGID = r1, EL = r2 };
            foreach (var f in flanges)
            {
                bool atFrom = f.RIGID.RIGI_REF_NODE == f.EL.EL_FROM;
                var matl = LIB_MATL_TBL.DB_MATL_TBLs.FirstOrDefault(r => r.MATL_ID == f.EL.EL_MATCODE);
                foreach (var force in OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs.Where(r => r.FROM_NODE == f.EL.EL_FROM && r.TO_NODE == f.EL.EL_TO))
                {
                    // The case's thermal and pressure terms, e.g. "W+T1+P1" gives EL_T1 and EL_P1.
                    var terms = LCASES_TBL.GetLoadDescription(force.CASE).Split('+').Select(r => r.Trim()).ToList();
                    var t = terms.FirstOrDefault(r => r.Length == 2 && r[0] == 'T' && char.IsDigit(r[1]) && r[1] != '0');
                    var p = terms.FirstOrDefault(r => r.Length == 2 && r[0] == 'P' && char.IsDigit(r[1]) && r[1] != '0');
                    FLANGE_TBLs.Add(new FLANGE_TBL
                    {
                        F_NODE = f.RIGID.RIGI_REF_NODE,
                        F_PSIZE = f.RIGID.RIGI_REF_PSIZE,
                        F_NPS = f.RIGID.RIGI_REF_PSIZE.PSize_NPS(),
                        F_OD_INCH = f.EL.EL_OD / odFactor,
                        F_WALL_THICK = f.EL.EL_THK,
                        F_JOBNAME = JOBNAME,
                        F_TEMP = t == null ? 0 : (double)typeof(CII_EL_TBL).GetField("EL_" + t).GetValue(f.EL),
                        F_PRESS = p == null ? 0 : (double)typeof(CII_EL_TBL).GetField("EL_" + p).GetValue(f.EL),
                        F_RATI = f.RIGID.RIGI_REF_RATI,
                        F_CASE = force.CASE,
                        F_BEND = atFrom ? force.Bending_MomentF : force.Bending_MomentT,
                        F_TORT = atFrom ? force.Torsion_MomentF : force.Torsion_MomentT,
                        F_AXIAL = atFrom ? force.AXIAL_FORCEF : force.AXIAL_FORCET,
                        F_UPDATE_TIME = FDate,
                        F_Matl = matl != null ? matl.MATL_C2_DESC : f.EL.EL_MATCODE.ToString(),
                    });
                }
            }
        }
    }
}
