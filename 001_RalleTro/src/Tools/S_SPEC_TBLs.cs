/*
 * Holds in-memory rows of three spec tables (insulation, line and pipe), each with reflection
 * accessors that read or write a property by its name. The static insulation lookup takes a line's
 * insulation code string, pipe size and temperatures. For each '/'-separated code it picks a row
 * by that code's most common insulation type and writes material, thickness and density back
 * through ref parameters that carry over from one code to the next. The line helper rebuilds dummy
 * line rows from a list of element rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    
    /// <summary>
    /// One insulation spec row: a code, a size, a temperature bound, thickness, material and
    /// density, each with its unit string; JOBNO defaults to "STD".
    /// </summary>
    public class S_INSUL_SPEC_TBL
    {
        #region properties
        public string JOBNO { get; set; } = "STD";
        public string INSUL_CODE { get; set; }
        public string INSUL_NPS { get; set; }
        public string INSUL_PSIZE { get; set; }
        /// <summary>
        /// INSUL_TEMP is the bound the lookup compares against: hot lookups take the lowest row at
        /// or above the required temperature, and cold lookups take the highest row at or below it.
        /// </summary>
        public int INSUL_TEMP { get; set; }
        public double INSUL_THK { get; set; }
        public string INSUL_MATL { get; set; }
        /// <summary>
        /// A density of 0 means none is stored; the lookup then derives one from the material and
        /// INSUL_UNIT_D.
        /// </summary>
        public double INSUL_D { get; set; }
        public string INSUL_TYPE { get; set; }
        public string INSUL_UNIT_L { get; set; }
        public string INSUL_UNIT_D { get; set; }
        public System.DateTime REV_DATE { get; set; }
        public string REV_USER { get; set; }

        #endregion

        #region "stb class"
        /// <summary>
        /// Only thickness is reset on entry, so material and density carry in from the caller. Hot
        /// codes raise thickness with Math.Max, giving the thickest result across codes; for
        /// example, "A/B" where A yields 40 and B yields 50 gives 50. A cold code that matches
        /// directly returns at once, and any code with no rows at all stops the loop.
        /// </summary>
        public static void ReturnInsulMatlnThk(List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs, string pSIZE,string iTCODE, double oPER_TEMP_MAX, double oPER_TEMP_MIN, double hOLD_TEMP, ref string iNSUL_MATL, ref double iNSUL_THK, ref double iNSUL_D)
        {
            var _iTCODEs = iTCODE.Split2("/");
            iNSUL_THK = 0;
            // An empty code list ends with thickness 0 and leaves material and density as the
            // caller passed them.
            if (_iTCODEs.Count() == 0) return;
            foreach (var _iTCODE in _iTCODEs) // E,T, H,  :라인의 보온체크에서 '/'가 있는 경우는 여러 번 체크해야 함.
            {
                var iTYPE = "";
                // The type comes from a vote: this code's rows are grouped by INSUL_TYPE and the
                // largest group wins, so three "H" rows and one "T" row give "H". On a tie, the
                // stable ordering keeps the group met first.
                var s_iTYPE = s_INSUL_SPEC_TBLs.Where(r => r.INSUL_CODE == _iTCODE).GroupBy(r => r.INSUL_TYPE).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).FirstOrDefault();
                // No rows for this code: material becomes "TBD", thickness and density keep any
                // value already found, and the loop stops, so later codes are not checked.
                if (s_iTYPE == null)
                {
                    iNSUL_MATL = "TBD";
                    iNSUL_THK = Math.Max(iNSUL_THK, 0);
                    iNSUL_D = Math.Max(0, iNSUL_D);
                    break;
                }
                else
                {
                    iTYPE = s_iTYPE;
                }
                // Types other than H, T and C match no case, so such a code leaves the outputs
                // unchanged.
                switch (iTYPE)
                {
                    case "H":
                    case "T":
                        // "T" sizes by the hold temperature and "H" by the maximum operating
                        // temperature.
                        var tempforInsul = iTYPE == "T" ? hOLD_TEMP : oPER_TEMP_MAX;
                        // Picks the smallest tabulated temperature that still covers the required
                        // one. Rows at 100 and 200 with a required 150 select the 200 row; a
                        // required 250 finds none and falls through to the clamped retry.
                        var s_INSUL_SPEC_TBL = s_INSUL_SPEC_TBLs
                            .Where(r => r.INSUL_CODE == _iTCODE && r.INSUL_PSIZE == pSIZE && r.INSUL_TEMP >= tempforInsul)
                            .OrderBy(r => r.INSUL_TEMP).FirstOrDefault();
                        if (s_INSUL_SPEC_TBL != null)
                        {
                            iNSUL_MATL = s_INSUL_SPEC_TBL.INSUL_MATL;
                            // Thickness and density only grow, but material is always taken from
                            // this row. With several codes, the material therefore comes from the
                            // last matching code even if an earlier code gave the thicker layer.
                            iNSUL_THK = Math.Max(iNSUL_THK, s_INSUL_SPEC_TBL.INSUL_THK);
                            iNSUL_D = Math.Max(iNSUL_D, s_INSUL_SPEC_TBL.INSUL_D);
                            // With no stored density, one is looked up from the material name and
                            // the row's density unit.
                            if (iNSUL_D == 0) iNSUL_D = InsulM.GetInsulDensityforsPDF(iNSUL_MATL, Units.GetDensityUnit(s_INSUL_SPEC_TBL.INSUL_UNIT_D));
                        }
                        else
                        {
                            // 기존 DB에 요건 보다 상위 보온은 존재하는지 확인
                            var t_INSUL_SPEC_TBL = s_INSUL_SPEC_TBLs.Where(r => r.INSUL_CODE == _iTCODE).GroupBy(r => r.INSUL_CODE).Select(gr => new { Max_PSize = gr.Max(r => r.INSUL_PSIZE.ToInt32()), Min_PSize = gr.Min(r => r.INSUL_PSIZE.ToInt32()), Max_Temp = gr.Max(r => r.INSUL_TEMP) }).FirstOrDefault();
                            // The code's size range (sizes parsed as integers) and highest
                            // temperature let the request be pulled back inside the table when
                            // size or temperature fall outside it.
                            if (t_INSUL_SPEC_TBL != null)
                            {
                                var nEW_PSIZE = pSIZE;
                                // Out-of-range sizes are clamped to the nearer end and padded to
                                // three digits, so INSUL_PSIZE must use that zero-padded form to
                                // match; for example, "002" with sizes 004 to 024 becomes "004". A
                                // size inside the range that is missing from the table stays as it
                                // is, and the retry then finds nothing.
                                if (pSIZE.ToInt32() < t_INSUL_SPEC_TBL.Min_PSize) nEW_PSIZE = t_INSUL_SPEC_TBL.Min_PSize.ToString("000");
                                else if (pSIZE.ToInt32() > t_INSUL_SPEC_TBL.Max_PSize) nEW_PSIZE = t_INSUL_SPEC_TBL.Max_PSize.ToString("000");
                                var nEW_TEMP = tempforInsul;
                                // Temperatures above the highest row are capped there, and since
                                // the retry uses >=, the capped row itself matches; 450 with a
                                // maximum of 400 selects the 400 row.
                                if (tempforInsul > t_INSUL_SPEC_TBL.Max_Temp) nEW_TEMP = t_INSUL_SPEC_TBL.Max_Temp;
                                var u_INSUL_SPEC_TBL = s_INSUL_SPEC_TBLs
                                    .Where(r => r.INSUL_CODE == _iTCODE && r.INSUL_PSIZE == nEW_PSIZE && r.INSUL_TEMP >= nEW_TEMP)
                                    .OrderBy(r => r.INSUL_TEMP).FirstOrDefault();
                                if (u_INSUL_SPEC_TBL != null)
                                {
                                    // Unlike the direct hit, the clamped row replaces all three
                                    // outputs outright, and only when it is thicker than what
                                    // earlier codes already gave.
                                    if (u_INSUL_SPEC_TBL.INSUL_THK > iNSUL_THK)
                                    {
                                        iNSUL_MATL = u_INSUL_SPEC_TBL.INSUL_MATL;
                                        iNSUL_THK = u_INSUL_SPEC_TBL.INSUL_THK;
                                        iNSUL_D = u_INSUL_SPEC_TBL.INSUL_D;
                                        if (iNSUL_D == 0) iNSUL_D = InsulM.GetInsulDensityforsPDF(iNSUL_MATL, Units.GetDensityUnit(u_INSUL_SPEC_TBL.INSUL_UNIT_D));
                                    }
                                }
                                else
                                {
                                    // Nothing found: an empty material becomes "TBD", while a
                                    // material set by an earlier code is kept; only "" is tested,
                                    // so null stays null.
                                    iNSUL_MATL = iNSUL_MATL == "" ? "TBD" : iNSUL_MATL;
                                    iNSUL_THK = Math.Max(iNSUL_THK, 0);
                                    iNSUL_D = Math.Max(iNSUL_D, 0);
                                }
                            }
                            else
                            {
                                iNSUL_MATL = iNSUL_MATL == "" ? "TBD" : iNSUL_MATL;
                                iNSUL_THK = Math.Max(iNSUL_THK, 0);
                                iNSUL_D = Math.Max(iNSUL_D, 0);
                            }
                        }
                        break;
                    case "C":
                        // Cold lookups mirror the hot one downward, taking the highest tabulated
                        // temperature at or below the minimum operating temperature; rows at -40
                        // and -100 with -50 select -100.
                        var s_INSUL_SPEC_TBLs_C = s_INSUL_SPEC_TBLs.Where(r => r.INSUL_CODE == _iTCODE && r.INSUL_PSIZE == pSIZE && r.INSUL_TEMP <= oPER_TEMP_MIN).OrderByDescending(r => r.INSUL_TEMP).FirstOrDefault();
                        if (s_INSUL_SPEC_TBLs_C != null)
                        {
                            iNSUL_MATL = s_INSUL_SPEC_TBLs_C.INSUL_MATL;
                            // Cold results overwrite the outputs rather than taking the maximum.
                            iNSUL_THK = s_INSUL_SPEC_TBLs_C.INSUL_THK;
                            iNSUL_D = s_INSUL_SPEC_TBLs_C.INSUL_D;
                            if (iNSUL_D == 0) iNSUL_D = InsulM.GetInsulDensityforsPDF(iNSUL_MATL, Units.GetDensityUnit(s_INSUL_SPEC_TBLs_C.INSUL_UNIT_D));
                            // A direct cold match ends the whole method, so codes after it in the
                            // '/' list are never checked.
                            return;
                        }
                        else
                        {
                            // 기존 DB에 요건 보다 상위 보온은 존재하는지 확인
                            var t_INSUL_SPEC_TBL = s_INSUL_SPEC_TBLs.Where(r => r.INSUL_CODE == _iTCODE).GroupBy(r => r.INSUL_CODE)
                                .Select(gr => new { Max_PSize = gr.Max(r => r.INSUL_PSIZE.ToInt32()), Min_PSize = gr.Min(r => r.INSUL_PSIZE.ToInt32()), Min_Temp = gr.Min(r => r.INSUL_TEMP) }).FirstOrDefault();
                            if (t_INSUL_SPEC_TBL != null)
                            {
                                // As in the hot case, the size is clamped to the code's numeric
                                // size range. Sizes inside the range are kept.
                                var nEW_PSZE = pSIZE;
                                if (pSIZE.ToInt32() < t_INSUL_SPEC_TBL.Min_PSize) nEW_PSZE = t_INSUL_SPEC_TBL.Min_PSize.ToString("000");
                                else if (pSIZE.ToInt32() > t_INSUL_SPEC_TBL.Max_PSize) nEW_PSZE = t_INSUL_SPEC_TBL.Max_PSize.ToString("000");
                                var nEW_TEMP = oPER_TEMP_MIN;
                                // Below the coldest row, the request is raised to that row's
                                // temperature so that <= finds it; -200 with a coldest row of -100
                                // selects -100.
                                if (oPER_TEMP_MIN < t_INSUL_SPEC_TBL.Min_Temp) nEW_TEMP = t_INSUL_SPEC_TBL.Min_Temp;
                                var u_INSUL_SPEC_TBL = s_INSUL_SPEC_TBLs.Where(r => r.INSUL_CODE == _iTCODE && r.INSUL_PSIZE == nEW_PSZE && r.INSUL_TEMP <= nEW_TEMP).OrderByDescending(r => r.INSUL_TEMP).FirstOrDefault();
                                if (u_INSUL_SPEC_TBL != null)
                                {
                                    iNSUL_MATL = u_INSUL_SPEC_TBL.INSUL_MATL;
                                    iNSUL_THK = u_INSUL_SPEC_TBL.INSUL_THK;
                                    iNSUL_D = u_INSUL_SPEC_TBL.INSUL_D;
                                    if (iNSUL_D == 0) iNSUL_D = InsulM.GetInsulDensityforsPDF(iNSUL_MATL, Units.GetDensityUnit(u_INSUL_SPEC_TBL.INSUL_UNIT_D));
                                }
                                else
                                {
                                    // A failed cold retry clears all outputs, discarding anything
                                    // earlier codes produced, and the loop then continues with
                                    // later codes.
                                    iNSUL_MATL = "TBD";
                                    iNSUL_THK = 0;
                                    iNSUL_D = 0;
                                }
                            }
                            else
                            {
                                iNSUL_MATL = "TBD";
                                iNSUL_THK = 0;
                                iNSUL_D = 0;
                            }
                        }
                        break;
                }
            }
        }
        #endregion

        #region "generlalclass"
        /// <summary>
        /// Reads a property by its exact, case-sensitive name through reflection; an unknown name
        /// yields a null PropertyInfo and a NullReferenceException.
        /// </summary>
        public object GetValuebyName(string fldName)
        {
            object val;
            Type type = typeof(S_INSUL_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);
            val = propertyInfo.GetValue(this);
            return val;
        }
        /// <summary>
        /// val is passed through unconverted, so its runtime type has to suit the property's type;
        /// an unknown name throws as in the read.
        /// </summary>
        public void SetValuebyName(string fldName, object val)
        {
            System.Type type = typeof(S_INSUL_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);
            propertyInfo.SetValue(this, val);
        }
        #endregion
    }

    /// <summary>
    /// One line list row. The numeric bounds are plain backed properties defaulting to 0, and JOBNO
    /// defaults to "STD", UNIT to "_" and LINE_RATING to "".
    /// </summary>
    public class S_LINE_SPEC_TBL
    {
        #region properties

        public string JOBNO { get; set; } = "STD";
        public string SBNM { get; set; }
        public string UNIT
        {
            get { return uNIT; }
            set { uNIT = value; }
        }
        public string FLUID { get; set; }
        public string LINE { get; set; }
        public string CLASS { get; set; }

        public string PSIZE { get; set; }
        /// <summary>
        /// NPS is derived from PSIZE on each read and has no setter, so writing it by name through
        /// SetValuebyName throws.
        /// </summary>
        public string NPS { get { return PSIZE.PSize_NPS(); } }     //NPS Update

        public string FROM_P { get; set; }
        public string TO_P { get; set; }
        public string OPER_PRESS { get; set; }
        public double OPER_PRESS_MAX
        {
            get { return oPER_PRESS_MAX; }
            set { oPER_PRESS_MAX = value; }
        }
        public double OPER_PRESS_MIN
        {
            get { return oPER_PRESS_MIN; }
            set { oPER_PRESS_MIN = value; }
        }
        public string OPER_TEMP { get; set; }
        public double OPER_TEMP_MAX
        {
            get { return oPER_TEMP_MAX; }
            set { oPER_TEMP_MAX = value; }
        }
        public double OPER_TEMP_MIN
        {
            get { return oPER_TEMP_MIN; }
            set { oPER_TEMP_MIN = value; }
        }
        public string DGN_PRESS { get; set; }
        public double DGN_PRESS_MAX
        {
            get { return dGN_PRESS_MAX; }
            set { dGN_PRESS_MAX = value; }
        }
        public double DGN_PRESS_MIN
        {
            get { return dGN_PRESS_MIN; }
            set { dGN_PRESS_MIN = value; }
        }
        public string DGN_TEMP{ get; set; }
        public double DGN_TEMP_MAX
        {
            get { return dGN_TEMP_MAX; }
            set { dGN_TEMP_MAX = value; }
        }
        public double DGN_TEMP_MIN
        {
            get { return dGN_TEMP_MIN; }
            set { dGN_TEMP_MIN = value; }
        }
        // for Line Code Data Manage
        public string MAX_PRESS { get; set; }
        public double MAX_PRESS_MAX
        {
            get { return mAX_PRESS_MAX; }
            set { mAX_PRESS_MAX = value; }
        }
        public double MAX_PRESS_MIN
        {
            get { return mAX_PRESS_MIN; }
            set { mAX_PRESS_MIN = value; }
        }
        public string MAX_TEMP { get; set; }
        public double MAX_TEMP_MAX
        {
            get { return mAX_TEMP_MAX; }
            set { mAX_TEMP_MAX = value; }
        }
        public double MAX_TEMP_MIN
        {
            get { return mAX_TEMP_MIN; }
            set { mAX_TEMP_MIN = value; }
        }
        public string HIGH_PRESS_GAS { get; set; }
        public string FLUID_SVC { get; set; }
        public string PHASE { get; set; }
        public string TEST_FLAG { get; set; }
        public string TEST_HYD { get; set; }
        public string TEST_PNU { get; set; }
        public string OUT_HYD { get; set; }
        public string OUT_PNU { get; set; }
        public string ITCODE { get; set; }
        public string ITCODE1 { get; set; }
        public string ITCODE2 { get; set; }
        public string IMCODE { get; set; }
        public string IMCODE1 { get; set; }
        public string IMCODE2 { get; set; }
        public double ITHICK { get; set; }
        public double ITHICK1 { get; set; }
        public double ITHICK2 { get; set; }
        public string ITHK { get; set; }
        public string PAINT { get; set; }
        public string XRAY { get; set; }
        public string SR { get; set; }
        public string SAR { get; set; }
        public double PTHK
        {
            get { return pTHK; }
            set { pTHK = value; }
        }
        public string USER_COL1 { get; set; }
        public string USER_COL2 { get; set; }
        public string USER_COL3 { get; set; }
        public string USER_COL4 { get; set; }
        public string USER_COL5 { get; set; }
        public string PID { get; set; }
        public string NOTEFOR_ISO { get; set; }
        public string SYS_PRI { get; set; }
        public string REMARK { get; set; }
        public int LINEKEY
        {
            get { return lINEKEY; }
            set { lINEKEY = value; }
        }
        public string T_SG { get; set; }
        public int T_SYS1
        {
            get { return t_SYS1; }
            set { t_SYS1 = value; }
        }
        public int T_SYS2
        {
            get { return t_SYS2; }
            set { t_SYS2 = value; }
        }
        public string LINE_RATING { get; set; } = "";
        public double LINE_INSUL_D { get; set; }= 0;

        public string CRT_USER { get; set; }
        public System.DateTime CRT_DATE { get; set; }
        public string REV_USER { get; set; }
        public System.DateTime REV_DATE { get; set; }

        private string uNIT = "_";
        /// <summary>
        /// UNIT_T and UNIT_P are static, so one value is shared by every row rather than stored per
        /// line.
        /// </summary>
        public static string UNIT_T { get; set; } = "";
        public static string UNIT_P { get; set; } = "";

        private double oPER_PRESS_MAX = 0;
        private double oPER_PRESS_MIN = 0;
        private double oPER_TEMP_MAX = 0;
        private double oPER_TEMP_MIN = 0;
        private double dGN_PRESS_MAX = 0;
        private double dGN_PRESS_MIN = 0;
        private double dGN_TEMP_MAX = 0;
        private double dGN_TEMP_MIN = 0;
        private double mAX_PRESS_MAX = 0;
        private double mAX_PRESS_MIN = 0;
        private double mAX_TEMP_MAX = 0;
        private double mAX_TEMP_MIN = 0;
        private double pTHK = 0;
        private int lINEKEY = 0;
        private int t_SYS1 = 0;
        private int t_SYS2 = 0;

        public double HOLD_TEMP { get; set; } = 0;
        public double STEAMOUT_TEMP { get; set; } = 0;

        #endregion

        #region General Class
        /// <summary>
        /// Same name-based read as the insulation row; unknown names throw.
        /// </summary>
        public object GetValuebyName(string fldName)
        {
            object val;
            Type type = typeof(S_LINE_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);
            val = propertyInfo.GetValue(this);
            return val;
        }
        public void SetValuebyName(string fldName, object val)
        {
            Type type = typeof(S_LINE_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);
            // String properties receive val.ToString(), so a DBNull from a data row becomes an
            // empty string and numbers become text; val itself must not be null.
            if (propertyInfo.PropertyType.Name == "String")
                propertyInfo.SetValue(this, val.ToString());
            else
            {
                // For non-string properties, DBNull becomes a boxed int 0; other values pass
                // through unconverted and must suit the property type.
                if (val == DBNull.Value)
                {
                    propertyInfo.SetValue(this, 0);
                }
                else
                {
                    propertyInfo.SetValue(this, val);
                }
            }
        }

        #endregion

        #region staic

        /// <summary>
        /// Earlier "_DUM"/"DUM" rows are removed first so repeated calls don't pile up. One row is
        /// then added per element whose reference line number is "_DUM-DUM", using that element's
        /// pipe spec as CLASS, so several such elements with one spec give several identical rows.
        /// </summary>
        public static void AddDummyLines(List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<CII_EL_TBL> cII_EL_TBLs)
        {
            s_LINE_SPEC_TBLs.RemoveAll(r => r.FLUID == "_DUM" && r.LINE == "DUM");
            foreach (var cII_DUM in cII_EL_TBLs.Where(r => r.EL_REF_LINENO == "_DUM-DUM").Select(r => new { LINENO = r.EL_REF_LINENO, CLASS = r.EL_REF_PIPESPEC }))
            {
                // Both temperatures are set to the text "AMB", while the numeric temperature
                // properties stay 0.
                s_LINE_SPEC_TBLs.Add(new S_LINE_SPEC_TBL() { FLUID = "_DUM", LINE = "DUM", CLASS = cII_DUM.CLASS, DGN_TEMP = "AMB", OPER_TEMP = "AMB" });
            }
        }
        #endregion
    }

    /// <summary>
    /// One pipe spec row per spec and size: material, schedule, wall thickness, corrosion
    /// allowance, cladding and length unit; JOBNO defaults to "STD" and PIPE_RATING to "".
    /// </summary>
    public class S_PIPE_SPEC_TBL
    {
        #region properties
        public string JOBNO { get; set; } = "STD";
        public string PIPE_PIPESPEC { get; set; }
        public string PIPE_NPS { get; set; }
        public string PIPE_PSIZE { get; set; }
        public int PIPE_MATCODE { get; set; }
        public string PIPE_MATDESC { get; set; }
        public string PIPE_PSCH { get; set; }
        public double PIPE_PTHK { get; set; }
        public double PIPE_CA { get; set; }
        public double PIPE_CLAD { get; set; }
        public string PIPE_UNIT_L { get; set; }
        public string PIPE_RATING { get; set; } = "";
        public System.DateTime REV_DATE { get; set; }
        public string REV_USER { get; set; }

        #endregion

        #region GENERAL

        public object GetValuebyName(string fldName)
        {
            object val;
            Type type = typeof(S_PIPE_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);
            val = propertyInfo.GetValue(this);
            return val;
        }
        public void SetValuebyName(string fldName, object val)
        {
            System.Type type = typeof(S_PIPE_SPEC_TBL);
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(fldName);

            // PIPE_RATING is forced to text so that a non-string source value fits; every other
            // name takes val unconverted.
            if(fldName == "PIPE_RATING")
            {
                propertyInfo.SetValue(this, val.ToString());
            }
            else
            {
                propertyInfo.SetValue(this, val);
            }
        }

        #endregion

    }
}
