/*
 * Wraps each DUMMY_CALC_TBL row for display. Most properties read straight through DUMMYCALC_TBL,
 * so that reference must be set before any of them is read. The *_SHOW strings are formatted with
 * static format strings that all instances share. TableFill sets these formats from the
 * calculation units, creates one row per calculation row, fills in the run material description
 * from the material library, and derives the run and dummy pipe schedules.
 */
using RalleTro.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class REVIEW_DUMMY_TBL
    {
        public System.Windows.Media.Brush RColor { get; set; }
        public List<int>        DUMMY_EL_IDs    { get { return DUMMYCALC_TBL.DUMMY_EL_IDs; } }
        public DUMMY_CALC_TBL   DUMMYCALC_TBL   { get; set; }
        public int              DUMMY_NODE      { get { return DUMMYCALC_TBL.NODE; } }
        public string           DUMMY_PSIZE_RUN { get { return DUMMYCALC_TBL.EL_TBL_RUN.EL_REF_PSIZE; } }
        public string           DUMMY_PSIZE_DUMMY { get { return DUMMYCALC_TBL.EL_TBL_DUMMY.EL_REF_PSIZE; } }
        public string           DUMMY_CALCSIZE  { get { return DUMMYCALC_TBL.CALCSIZE; } }
        public string           DUMMY_CALCTYPE  { get { return DUMMYCALC_TBL.CALCTYPE; } }
        public string           DUMMY_DUMMYLEN_SHOW { get { return DUMMYCALC_TBL.DUMMYLEN.ToString(FormatLength); } }
        public string           DUMMY_LOAD_W_SHOW { get { return DUMMYCALC_TBL.LOAD_W.ToString(FormatForce); } }
        public string           DUMMY_LOAD_WL_SHOW { get { return DUMMYCALC_TBL.LOAD_WL.ToString(FormatForce); } }
        public string           DUMMY_LOAD_WC_SHOW { get { return DUMMYCALC_TBL.LOAD_WC.ToString(FormatForce); } }
        public string           DUMMY_DP_SHOW { get { return DUMMYCALC_TBL.DP.ToString(FormatPressure); } }
        public string           DUMMY_DT_SHOW { get { return DUMMYCALC_TBL.DT.ToString(FormatTemperature); } }
        public string           DUMMY_ALLOW_SHOW { get { return DUMMYCALC_TBL.ALLOW.ToString(FormatStress); } }
        public int              DUMMY_RUN_MATCODE   { get { return DUMMYCALC_TBL.EL_TBL_RUN.EL_MATCODE; } }
        /// <summary>
        /// DUMMY_RUN_MATDESC and the two schedule fields stay empty until TableFill fills them.
        /// </summary>
        public string           DUMMY_RUN_MATDESC   { get; set; } = "";
        public string           DUMMY_RUN_SCH       { get; set; } = "";
        public string           DUMMY_DUMMY_SCH     { get; set; } = "";
        public string           DUMMY_RUN_THK_SHOW { get { return DUMMYCALC_TBL.EL_TBL_RUN.EL_THK.ToString(FormatLength) ; } }
        public string           DUMMY_RUN_CATHK_SHOW { get { return DUMMYCALC_TBL.EL_TBL_RUN.EL_CA.ToString(FormatLength); } }
        public string           DUMMY_RPAD_THK_SHOW { get { return DUMMYCALC_TBL.RPAD_THK.ToString(FormatLength); } }
        public string           DUMMY_DUMMY_THK_SHOW { get { return DUMMYCALC_TBL.EL_TBL_DUMMY.EL_THK.ToString(FormatLength); } }
        /// <summary>
        /// Shows the schedule and then the thickness and length unit in brackets, e.g. "40 (3.9
        /// mm)". With no schedule, only the bracketed part is shown.
        /// </summary>
        public string           DUMMY_RUN_SCH_SHOW { get { return DUMMY_RUN_SCH != "" ? $"{DUMMY_RUN_SCH} ({DUMMY_RUN_THK_SHOW} {EL_PRITERO.UNIT_L})" : $"({DUMMY_RUN_THK_SHOW} {EL_PRITERO.UNIT_L})"; } }
        public string           DUMMY_DUMMY_SCH_SHOW { get { return DUMMY_DUMMY_SCH != "" ? $"{DUMMY_DUMMY_SCH} ({DUMMY_DUMMY_THK_SHOW} {EL_PRITERO.UNIT_L})" : $"({DUMMY_DUMMY_THK_SHOW} {EL_PRITERO.UNIT_L})"; } }
        public string           DUMMY_STRESSPERCENT_SHOW { get { return DUMMYCALC_TBL.STRESSPERCENT.ToString(FormatStressPercent); } }
        //-----------------------------------------------------------------------------------
        public static string FormatLength = "0.0";
        /// <summary>
        /// These formats are static, so every row's *_SHOW text follows the units of the most
        /// recent TableFill call.
        /// </summary>
        public static string FormatForce = "0.0";
        public static string FormatStress = "0.0";
        public static string FormatPressure = "0.0";
        public static string FormatTemperature = "0.0";
        public static string FormatStressPercent = "0.0";
        public static void TableFill(SReport _sReport, List<REVIEW_DUMMY_TBL> rEVIEW_DUMMY_TBLs, bool isExcludeRefModel)
        {
            // mm lengths get one decimal and other units three. Forces in kN or kip get one
            // decimal and all others none. Stress and pressure in kPa get none and all others one.
            FormatLength = (DUMMY_CALC_TBL.LengthUnit == Unit_Ls.mm ? "0.0" : "0.000");
            FormatForce = (DUMMY_CALC_TBL.ForceUnit == ForceUnits.kN_3 || DUMMY_CALC_TBL.ForceUnit == ForceUnits.kip_4 ? "0.0" : "0");
            FormatStress = (DUMMY_CALC_TBL.StressUnit == StressUnits.kPa_1 ? "0" : "0.0");
            FormatPressure = (DUMMY_CALC_TBL.PressureUnit == PressureUnits.kPa_1 ? "0" : "0.0");
            FormatTemperature = "0";
            FormatStressPercent = "0.0";

            var _dUMMY_CALC_TBLs = _sReport.DUMMY_CALC_TBLs;
            if (isExcludeRefModel)
            {
                // The filter tests the dummy element's reference, not the run element's.
                _dUMMY_CALC_TBLs = _sReport.DUMMY_CALC_TBLs.Where(r => r.EL_TBL_DUMMY.EL_REF_FID != -1).ToList();
            }

            // The list is cleared first, so repeated calls do not pile up rows.
            rEVIEW_DUMMY_TBLs.Clear();
            foreach (var dd in _dUMMY_CALC_TBLs)
            {
                rEVIEW_DUMMY_TBLs.Add(new REVIEW_DUMMY_TBL { DUMMYCALC_TBL = dd });
            }

            // Review rows are matched by node against the unfiltered calculation list, and then
            // left-joined to the material library by the run material code. A code with no library
            // entry gets the description "TBD" instead of dropping the row.
            var qwer = rEVIEW_DUMMY_TBLs.Join(_sReport.DUMMY_CALC_TBLs, r1 => r1.DUMMY_NODE, r2 => r2.NODE, (r1, r2) => new { r1, r2 })
                .GroupJoin(LIB_MATL_TBL.DB_MATL_TBLs, a => a.r1.DUMMY_RUN_MATCODE, r3 => r3.MATL_ID, (a, r3D) => new { a, r3D })
                .SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) => new { rEVIEW_DUMMY_TBL = a.a.r1, dUMMY_CALC_TBL = a.a.r2, MATL_C2_DESC = r3 != null ? r3.MATL_C2_DESC : "TBD" }).ToList();
            foreach (var dd in qwer)
            {
                dd.rEVIEW_DUMMY_TBL.DUMMY_RUN_MATDESC = dd.MATL_C2_DESC;
                // The description is written back into the matched calculation row as well, so the
                // report's own data changes.
                dd.dUMMY_CALC_TBL.DUMMY_RUN_MATDESC = dd.MATL_C2_DESC;
            }

            // In mm mode thicknesses are divided by 25.4 before PipeSch, so 6.02 mm is passed as
            // about 0.237.
            var unit = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 : 1;
            foreach (var dd in rEVIEW_DUMMY_TBLs)
            {
                dd.DUMMY_RUN_SCH = MyFunctions.PipeSch(dd.DUMMY_PSIZE_RUN.PSize_NPS(), dd.DUMMYCALC_TBL.EL_TBL_RUN.EL_THK / unit);
                dd.DUMMY_DUMMY_SCH = MyFunctions.PipeSch(dd.DUMMY_PSIZE_DUMMY.PSize_NPS(), dd.DUMMYCALC_TBL.EL_TBL_DUMMY.EL_THK / unit);
            }
        }
    }
}
