using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    /// <summary>
    /// One support load row of a CAESAR II job: the restraint node's forces of one load case (or the
    /// "MAX" envelope), in model axes (FX, FY, FZ), plant axes (FN, FE), along and across the pipe (FA,
    /// FL), with the display variants the report builds (_FO friction-only, _ORG before the minimum
    /// axial load, _OPE/_OO/_T/_S/_H/_E/_O per load kind). SReport.TableFill_LOADS_TBLs fills it;
    /// DBBackup_SReport saves it as LOADS_TBL.
    /// </summary>
    public class LOADS_TBL : System.ComponentModel.INotifyPropertyChanged
    {
        #region -------------------- KeyValues -------------------------------------------------------
        /// <summary>
        /// The column names of the load table, in the order they are written.
        /// </summary>
        public static string KeyValues
        {
            get
            {
                string str = "SORT;CALCNAME;NODE;TYPE;LCASE_NUM;FX;FY;FZ;FN;FE;FA;FL;RESULTANTF;RESULTANTM;FUNITS;MUNITS;DX;DY;DZ;DN;DE;DA;DL;OD;NPS;C_NORTH;C_EAST;C_EL;C_EL_TOS;LINENO;ISBEND;ISVERTICAL;DEG_NORTH;MIN_AL_APPLIED;CASE";
                str += ";FY_S;FY_H;FY_O;FN_F;FE_F;FN_FL;FE_FL;FY_OO;FN_OO;FE_OO";
                str += ";FY_E;FX_T;FY_T;FZ_T;TYPE_C2";
                str += ";FY_OPE;FN_OPE;FE_OPE";
                str += ";LINEAREA;LINEPIPESPEC";
                str += ";FX_OPE;FZ_OPE;FX_OO;FZ_OO";
                return str;
            }
        }

        /// <summary>
        /// Separates the calculation ID from the rest of CALCNAME.
        /// </summary>
        public static char IdDelimiter = '_';

        /// <summary>
        /// Support design settings for the loads (SReport's SELTATOR rounding): the force unit they are
        /// in, the least sustained vertical load, the rounding step, the load above which the over
        /// factor replaces the regular one, and the factors for hydro-test, regular and over loads.
        /// </summary>
        public static ForceUnits LOAD_UNIT_HW = ForceUnits.kgf_2;
        public static double LOAD_SUS_MIN_HW = 50;
        public static double LOAD_ROUNDUP_HW = 20;
        public static double LOAD_OVER_HW = 100;
        public static double LOAD_HYD_FACTOR_HW = 1.10;
        public static double LOAD_REG_FACTOR_HW = 1.20;
        public static double LOAD_OVER_FACTOR_HW = 1.05;

        /// <summary>
        /// Temperature terms ("T1", "T2", ...) whose "+T" cases count; null when every case counts.
        /// </summary>
        public static List<string> ValidTs;
        #endregion

        #region -------------------- Functions -------------------------------------------------------
        /// <summary>
        /// The operating key of a case key: the key without its occasional and force terms (+U, +WIN,
        /// +WNC, +F), e.g. "W+T1+P1+U1" gives "W+T1+P1".
        /// </summary>
        public static string GetOpeKey(string cASEKEY)
        {
            if (string.IsNullOrEmpty(cASEKEY)) return cASEKEY;
            var terms = cASEKEY.Split('+');
            var kept = new List<string> { terms[0] };
            foreach (var term in terms.Skip(1))
            {
                var t = term.Trim();
                if (t.StartsWith("U") || t.StartsWith("WIN") || t.StartsWith("WNC") || t.StartsWith("F")) continue;
                kept.Add(term);
            }
            return string.Join("+", kept);
        }

        /// <summary>
        /// Adds what the structural side of a load needs: the node's coordinate row, the direction of
        /// the pipe running through the node, and whether a vertical restraint holds it. For an
        /// exported structure (isforExoStructure) the forces go to kN or kip (divided by 1000).
        /// </summary>
        public static void UpdateLoadsforSTAAD(bool isforExoStructure, List<LOADS_TBL> lOADS_TBLs, List<CII_REST_TBL> cII_REST_TBLs,
            List<CII_EL_TBL> cII_EL_TBLs, List<REF_SEGM_TBL> pCF_SEGM_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs)
        {
            if (lOADS_TBLs == null) return;
            foreach (var load in lOADS_TBLs)
            {
                if (load.COOR_TBL == null && cII_COOR_TBLs != null)
                    load.COOR_TBL = cII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == load.NODE);

                var el = cII_EL_TBLs?.FirstOrDefault(r => (r.EL_FROM == load.NODE || r.EL_TO == load.NODE) && r.EL_RBAUX == 0 && r.EL_REF_PSIZE != "-1")
                         ?? cII_EL_TBLs?.FirstOrDefault(r => r.EL_FROM == load.NODE || r.EL_TO == load.NODE);
                if (el != null)
                {
                    var v = new Vector3D(el.EL_REF_VX, el.EL_REF_VY, el.EL_REF_VZ);
                    if (v.Length > 0) v.Normalize();
                    load.RunPipe_VDir = v;
                }

                // Y (3) and +Y (14) hold the pipe vertically in a Y-up model; Z (4) and +Z (15) in a Z-up one.
                var vertTypes = EL_PRITERO.IsZUp ? new[] { 4, 15 } : new[] { 3, 14 };
                load.IsVertRest = cII_REST_TBLs != null && cII_REST_TBLs.Any(r => r.REST_NODE == load.NODE && vertTypes.Contains(r.REST_TYPE));

                if (isforExoStructure)
                {
                    foreach (var p in ForceProperties)
                        p.SetValue(load, (double)p.GetValue(load) / 1000d);
                }
            }
        }

        /// <summary>
        /// Marks as not valid the "+T" cases whose temperature is not one of ValidTs.
        /// </summary>
        public static void UpdateLoadsforValidTs_GARNEMEX(List<LOADS_TBL> lOADS_TBLs)
        {
            if (ValidTs == null || lOADS_TBLs == null) return;
            foreach (var load in lOADS_TBLs.Where(r => r.CASE != null && r.CASE.Contains("+T")))
            {
                if (!ValidTs.Any(t => load.CASE.Contains("+" + t)))
                    load.IsValid = false;
            }
        }

        /// <summary>
        /// Writes the restraint directions of each load's node (vertical, along, lateral) as
        /// CII_REST_TBL.ReturnRestDirDesc_WH gives them.
        /// </summary>
        public static void UpdateRestDirs_HW(List<LOADS_TBL> lOADS_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_EL_TBL> cII_EL_TBLs)
        {
            if (lOADS_TBLs == null) return;
            foreach (var load in lOADS_TBLs)
            {
                CII_REST_TBL.ReturnRestDirDesc_WH(load.NODE, cII_REST_TBLs, cII_EL_TBLs, out string d1, out string d2, out string d3);
                load.REST_DIR1 = d1;
                load.REST_DIR2 = d2;
                load.REST_DIR3 = d3;
            }
        }

        private static readonly System.Reflection.PropertyInfo[] ForceProperties = typeof(LOADS_TBL).GetProperties()
            .Where(p => p.PropertyType == typeof(double) && p.CanWrite && p.Name.StartsWith("F") && p.Name != "FRD").ToArray();
        #endregion

        #region -------------------- Properties ------------------------------------------------------
        public int SORT { get; set; }
        public int CALCID = 0;
        /// <summary>
        /// -1 until the load is tied to an ISO.
        /// </summary>
        public int ISO_FID { get; set; } = -1;
        public string CALCNAME { get; set; }
        public string ISONAME { get; set; } = "*";
        public int NODE { get; set; }
        public string TYPE { get; set; }
        public string TYPE_C2 { get; set; } = "";
        public int LCASE_NUM { get; set; }
        public string CASE { get; set; }

        /// <summary>
        /// The case's load terms, as OUTPUT_RESTRAINTS_TBL keys them: the text after the last ")"
        /// before any "(*)".
        /// </summary>
        public string CASEKEY => CASE.Split2("(*)").First().Split2(")").Last();

        public string FUNITS { get; set; }
        public string MUNITS { get; set; }
        private string dISUNITS = "mm";
        /// <summary>
        /// Every "." is removed on assignment, so "in." is stored as "in".
        /// </summary>
        public string DISUNITS { get => dISUNITS; set => dISUNITS = value.Replace(".", ""); }

        /// <summary>
        /// False when the case is left out of the load table (e.g. a "+T" case of another temperature).
        /// </summary>
        public bool IsValid { get; set; } = true;
        /// <summary>
        /// True when the minimum axial load replaced the computed one; CASE then ends with "(*)".
        /// </summary>
        public bool MIN_AL_APPLIED { get; set; }
        public bool ISFRICTIONCASE { get; set; } = true;
        public bool ISMAXDISPLTBLFORLOADTBL { get; set; }
        public bool IsVertRest { get; set; }

        public CII_COOR_TBL COOR_TBL { get; set; }
        public Vector3D RunPipe_VDir { get; set; }
        public LOADS_USER_TBL LOADS_USER { get; set; }

        public string REST_DIR1 { get; set; } = "";
        public string REST_DIR2 { get; set; } = "";
        public string REST_DIR3 { get; set; } = "";

        /// <summary>
        /// True when the pipe at the node runs skewed in plan (both horizontal parts above 0.01).
        /// </summary>
        public bool IsSkewed => COOR_TBL != null && COOR_TBL.COOR_VH.X.Abs() > 0.01 && COOR_TBL.COOR_VH.Z.Abs() > 0.01;

        public double FX { get; set; }
        public double FY { get; set; }
        public double FZ { get; set; }
        public double FN { get; set; }
        public double FE { get; set; }
        public double FA { get; set; }
        public double FL { get; set; }
        public double RESULTANTF { get; set; }
        public double RESULTANTM { get; set; }
        public double FA_ABS => Math.Abs(FA);
        public double FL_ABS => Math.Abs(FL);

        public double FX_FO { get; set; }
        public double FZ_FO { get; set; }
        public double FN_FO { get; set; }
        public double FE_FO { get; set; }
        public double FA_FO { get; set; }
        public double FL_FO { get; set; }

        public double FX_ORG { get; set; }
        public double FZ_ORG { get; set; }
        public double FN_ORG { get; set; }
        public double FE_ORG { get; set; }

        public double FY_S { get; set; }
        public double FY_H { get; set; }
        public double FY_O { get; set; }
        public double FY_E { get; set; }
        public double FZ_S { get; set; }
        public double FZ_H { get; set; }
        public double FZ_O { get; set; }
        public double FZ_E { get; set; }

        public double FN_F { get; set; }
        public double FE_F { get; set; }
        public double FN_FL { get; set; }
        public double FE_FL { get; set; }

        public double FX_T { get; set; }
        public double FY_T { get; set; }
        public double FZ_T { get; set; }

        public double FX_OPE { get; set; }
        public double FY_OPE { get; set; }
        public double FZ_OPE { get; set; }
        public double FN_OPE { get; set; }
        public double FE_OPE { get; set; }

        public double FX_OO { get; set; }
        public double FY_OO { get; set; }
        public double FZ_OO { get; set; }
        public double FN_OO { get; set; }
        public double FE_OO { get; set; }

        public double FX_OO_W_PLUS { get; set; }
        public double FX_OO_W_MINUS { get; set; }
        public double FX_OO_S_PLUS { get; set; }
        public double FX_OO_S_MINUS { get; set; }
        public double FX_OO_D_PLUS { get; set; }
        public double FX_OO_D_MINUS { get; set; }
        public double FY_OO_D_PLUS { get; set; }
        public double FY_OO_D_MINUS { get; set; }
        public double FZ_OO_W_PLUS { get; set; }
        public double FZ_OO_W_MINUS { get; set; }
        public double FZ_OO_S_PLUS { get; set; }
        public double FZ_OO_S_MINUS { get; set; }
        public double FZ_OO_D_PLUS { get; set; }
        public double FZ_OO_D_MINUS { get; set; }

        public double DX { get; set; }
        public double DY { get; set; }
        public double DZ { get; set; }
        public double DN { get; set; }
        public double DE { get; set; }
        public double DA { get; set; }
        public double DL { get; set; }

        public double C_EL_TOS { get; set; }
        public double OD { get; set; }
        public string NPS { get; set; } = "";
        public string LINENO { get; set; } = "_";
        public string LINEAREA { get; set; } = "_";
        public string LINEPIPESPEC { get; set; } = "_";
        public bool ISBEND { get; set; }
        public bool ISVERTICAL { get; set; }
        public int DEG_NORTH { get; set; }

        // The loads in force: the user's value (LOADS_USER) where one is entered, else the job's;
        // the text forms as the reports print forces (kN with one decimal, others whole).
        public double FX3 => LOADS_USER?.FX ?? FX;
        public double FY3 => LOADS_USER?.FY ?? FY;
        public double FZ3 => LOADS_USER?.FZ ?? FZ;
        // North and east: the job's, or where the user entered FX or FZ, those turned into plant axes
        // by EL_PRITERO.NorthDir as CII_COOR_TBL.COOR_EAST/COOR_NORTH do.
        public double FN3 => LOADS_USER?.FX == null && LOADS_USER?.FZ == null ? FN : (EL_PRITERO.NorthDir == "-Z" ? -FZ3 : -FX3);
        public double FE3 => LOADS_USER?.FX == null && LOADS_USER?.FZ == null ? FE : (EL_PRITERO.NorthDir == "-Z" ? FX3 : -FZ3);
        public double FX_T3 => LOADS_USER?.FX_T ?? FX_T;
        public double FZ_T3 => LOADS_USER?.FZ_T ?? FZ_T;
        public double FY_S3 => LOADS_USER?.FY_S ?? FY_S;
        public double FX_OPE3 => LOADS_USER?.FX_OPE ?? FX_OPE;
        public double FY_OPE3 => LOADS_USER?.FY_OPE ?? FY_OPE;
        public double FZ_OPE3 => LOADS_USER?.FZ_OPE ?? FZ_OPE;
        public double FA_ABS3 => FA_ABS;
        public double FL_ABS3 => FL_ABS;
        private string ForceFormat => (FUNITS ?? "").Trim().ToUpper() == "KN" ? "0.0" : "0";
        public string FX3_ => FX3.ToString(ForceFormat);
        public string FY3_ => FY3.ToString(ForceFormat);
        public string FZ3_ => FZ3.ToString(ForceFormat);
        public string FA_ABS3_ => FA_ABS3.ToString(ForceFormat);
        public string FL_ABS3_ => FL_ABS3.ToString(ForceFormat);

        // The job's loads with their unit, for grids of reports in various units.
        public string FX_ => Extensions.DoubleExtensions.ToDisplayForce(FX, FUNITS);
        public string FY_ => Extensions.DoubleExtensions.ToDisplayForce(FY, FUNITS);
        public string FZ_ => Extensions.DoubleExtensions.ToDisplayForce(FZ, FUNITS);
        public string FN_ => Extensions.DoubleExtensions.ToDisplayForce(FN, FUNITS);
        public string FE_ => Extensions.DoubleExtensions.ToDisplayForce(FE, FUNITS);

        /// <summary>
        /// Raised when a user load changes, so the grids bound to the loads in force refresh.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Tells the views that the user load memberPath (e.g. "FX") changed: the member, its load in
        /// force (FX3) and that one's text (FX3_), and the user-load editor's FX_EDIT.. members.
        /// </summary>
        public void NotifyEditChanged(string memberPath)
        {
            foreach (var name in new[] { memberPath, memberPath + "3", memberPath + "3_", memberPath + "_EDIT", memberPath + "_EDIT_SHOW", memberPath + "_EDIT_BRUSH", memberPath + "_EDIT_TOOLTIP" })
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        // The user-load editor's columns (FrmEditUserLoads): <name>_EDIT is the load in force, and
        // typing one sets the user's load (LOADS_USER.<name>; empty clears it); _EDIT_SHOW is its
        // text, _EDIT_BRUSH marks a user's load red as the plot does, _EDIT_TOOLTIP gives the job's.
        public double? FX_EDIT { get => GetEdit("FX"); set => SetEdit("FX", value); }
        public string FX_EDIT_SHOW => EditShow("FX");
        public System.Windows.Media.Brush FX_EDIT_BRUSH => EditBrush("FX");
        public string FX_EDIT_TOOLTIP => EditToolTip("FX");
        public double? FY_EDIT { get => GetEdit("FY"); set => SetEdit("FY", value); }
        public string FY_EDIT_SHOW => EditShow("FY");
        public System.Windows.Media.Brush FY_EDIT_BRUSH => EditBrush("FY");
        public string FY_EDIT_TOOLTIP => EditToolTip("FY");
        public double? FZ_EDIT { get => GetEdit("FZ"); set => SetEdit("FZ", value); }
        public string FZ_EDIT_SHOW => EditShow("FZ");
        public System.Windows.Media.Brush FZ_EDIT_BRUSH => EditBrush("FZ");
        public string FZ_EDIT_TOOLTIP => EditToolTip("FZ");
        public double? FX_T_EDIT { get => GetEdit("FX_T"); set => SetEdit("FX_T", value); }
        public string FX_T_EDIT_SHOW => EditShow("FX_T");
        public System.Windows.Media.Brush FX_T_EDIT_BRUSH => EditBrush("FX_T");
        public string FX_T_EDIT_TOOLTIP => EditToolTip("FX_T");
        public double? FY_T_EDIT { get => GetEdit("FY_T"); set => SetEdit("FY_T", value); }
        public string FY_T_EDIT_SHOW => EditShow("FY_T");
        public System.Windows.Media.Brush FY_T_EDIT_BRUSH => EditBrush("FY_T");
        public string FY_T_EDIT_TOOLTIP => EditToolTip("FY_T");
        public double? FZ_T_EDIT { get => GetEdit("FZ_T"); set => SetEdit("FZ_T", value); }
        public string FZ_T_EDIT_SHOW => EditShow("FZ_T");
        public System.Windows.Media.Brush FZ_T_EDIT_BRUSH => EditBrush("FZ_T");
        public string FZ_T_EDIT_TOOLTIP => EditToolTip("FZ_T");
        public double? FY_E_EDIT { get => GetEdit("FY_E"); set => SetEdit("FY_E", value); }
        public string FY_E_EDIT_SHOW => EditShow("FY_E");
        public System.Windows.Media.Brush FY_E_EDIT_BRUSH => EditBrush("FY_E");
        public string FY_E_EDIT_TOOLTIP => EditToolTip("FY_E");
        public double? FY_S_EDIT { get => GetEdit("FY_S"); set => SetEdit("FY_S", value); }
        public string FY_S_EDIT_SHOW => EditShow("FY_S");
        public System.Windows.Media.Brush FY_S_EDIT_BRUSH => EditBrush("FY_S");
        public string FY_S_EDIT_TOOLTIP => EditToolTip("FY_S");
        public double? FY_OPE_EDIT { get => GetEdit("FY_OPE"); set => SetEdit("FY_OPE", value); }
        public string FY_OPE_EDIT_SHOW => EditShow("FY_OPE");
        public System.Windows.Media.Brush FY_OPE_EDIT_BRUSH => EditBrush("FY_OPE");
        public string FY_OPE_EDIT_TOOLTIP => EditToolTip("FY_OPE");
        public double? FY_H_EDIT { get => GetEdit("FY_H"); set => SetEdit("FY_H", value); }
        public string FY_H_EDIT_SHOW => EditShow("FY_H");
        public System.Windows.Media.Brush FY_H_EDIT_BRUSH => EditBrush("FY_H");
        public string FY_H_EDIT_TOOLTIP => EditToolTip("FY_H");
        public double? FY_OO_D_EDIT { get => GetEdit("FY_OO_D"); set => SetEdit("FY_OO_D", value); }
        public string FY_OO_D_EDIT_SHOW => EditShow("FY_OO_D");
        public System.Windows.Media.Brush FY_OO_D_EDIT_BRUSH => EditBrush("FY_OO_D");
        public string FY_OO_D_EDIT_TOOLTIP => EditToolTip("FY_OO_D");
        public double? FX_OPE_EDIT { get => GetEdit("FX_OPE"); set => SetEdit("FX_OPE", value); }
        public string FX_OPE_EDIT_SHOW => EditShow("FX_OPE");
        public System.Windows.Media.Brush FX_OPE_EDIT_BRUSH => EditBrush("FX_OPE");
        public string FX_OPE_EDIT_TOOLTIP => EditToolTip("FX_OPE");
        public double? FX_OO_W_EDIT { get => GetEdit("FX_OO_W"); set => SetEdit("FX_OO_W", value); }
        public string FX_OO_W_EDIT_SHOW => EditShow("FX_OO_W");
        public System.Windows.Media.Brush FX_OO_W_EDIT_BRUSH => EditBrush("FX_OO_W");
        public string FX_OO_W_EDIT_TOOLTIP => EditToolTip("FX_OO_W");
        public double? FX_OO_S_EDIT { get => GetEdit("FX_OO_S"); set => SetEdit("FX_OO_S", value); }
        public string FX_OO_S_EDIT_SHOW => EditShow("FX_OO_S");
        public System.Windows.Media.Brush FX_OO_S_EDIT_BRUSH => EditBrush("FX_OO_S");
        public string FX_OO_S_EDIT_TOOLTIP => EditToolTip("FX_OO_S");
        public double? FX_OO_D_EDIT { get => GetEdit("FX_OO_D"); set => SetEdit("FX_OO_D", value); }
        public string FX_OO_D_EDIT_SHOW => EditShow("FX_OO_D");
        public System.Windows.Media.Brush FX_OO_D_EDIT_BRUSH => EditBrush("FX_OO_D");
        public string FX_OO_D_EDIT_TOOLTIP => EditToolTip("FX_OO_D");
        public double? FZ_OPE_EDIT { get => GetEdit("FZ_OPE"); set => SetEdit("FZ_OPE", value); }
        public string FZ_OPE_EDIT_SHOW => EditShow("FZ_OPE");
        public System.Windows.Media.Brush FZ_OPE_EDIT_BRUSH => EditBrush("FZ_OPE");
        public string FZ_OPE_EDIT_TOOLTIP => EditToolTip("FZ_OPE");
        public double? FZ_OO_W_EDIT { get => GetEdit("FZ_OO_W"); set => SetEdit("FZ_OO_W", value); }
        public string FZ_OO_W_EDIT_SHOW => EditShow("FZ_OO_W");
        public System.Windows.Media.Brush FZ_OO_W_EDIT_BRUSH => EditBrush("FZ_OO_W");
        public string FZ_OO_W_EDIT_TOOLTIP => EditToolTip("FZ_OO_W");
        public double? FZ_OO_S_EDIT { get => GetEdit("FZ_OO_S"); set => SetEdit("FZ_OO_S", value); }
        public string FZ_OO_S_EDIT_SHOW => EditShow("FZ_OO_S");
        public System.Windows.Media.Brush FZ_OO_S_EDIT_BRUSH => EditBrush("FZ_OO_S");
        public string FZ_OO_S_EDIT_TOOLTIP => EditToolTip("FZ_OO_S");
        public double? FZ_OO_D_EDIT { get => GetEdit("FZ_OO_D"); set => SetEdit("FZ_OO_D", value); }
        public string FZ_OO_D_EDIT_SHOW => EditShow("FZ_OO_D");
        public System.Windows.Media.Brush FZ_OO_D_EDIT_BRUSH => EditBrush("FZ_OO_D");
        public string FZ_OO_D_EDIT_TOOLTIP => EditToolTip("FZ_OO_D");

        /// <summary>
        /// The job's load of that name; where the row has none (FX_OO_S..), the larger of its minus
        /// and plus directions, as UpdateforSTAAD takes them.
        /// </summary>
        private double JobLoad(string name)
        {
            double v = typeof(LOADS_TBL).GetProperty(name) is var p && p != null ? (double)p.GetValue(this) : 0;
            if (v == 0 && typeof(LOADS_TBL).GetProperty(name + "_PLUS") is var pp && pp != null)
                v = MyFunctions.BigABS((double)typeof(LOADS_TBL).GetProperty(name + "_MINUS").GetValue(this), (double)pp.GetValue(this));
            return v;
        }
        private double? UserLoad(string name) => LOADS_USER == null ? null : (double?)typeof(LOADS_USER_TBL).GetProperty(name).GetValue(LOADS_USER);
        private double? GetEdit(string name) => UserLoad(name) ?? JobLoad(name);
        private void SetEdit(string name, double? value)
        {
            if (LOADS_USER == null)
            {
                if (value == null) return;
                LOADS_USER = new LOADS_USER_TBL { ISO_FID = ISO_FID, NODE = NODE, LOADS_C2 = this };
            }
            typeof(LOADS_USER_TBL).GetProperty(name).SetValue(LOADS_USER, value);
            NotifyEditChanged(name);
        }
        private string EditShow(string name) => GetEdit(name).Value.ToString(ForceFormat);
        private System.Windows.Media.Brush EditBrush(string name) => UserLoad(name) != null ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;
        private string EditToolTip(string name) => UserLoad(name) != null ? "C2: " + JobLoad(name).ToString(ForceFormat) + " " + FUNITS : null;

        public double C_NORTH { get; set; }
        public double C_EAST { get; set; }
        public double C_EL { get; set; }

        /// <summary>
        /// The coordinates as the load table shows them: feet-inches for inch models, else whole units,
        /// as CII_COOR_TBL.COOR_EAST does.
        /// </summary>
        public string C_EAST_SHOW => ShowCoordinate(C_EAST);
        public string C_NORTH_SHOW => ShowCoordinate(C_NORTH);
        public string C_EL_SHOW => ShowCoordinate(C_EL);
        private static string ShowCoordinate(double value) => EL_PRITERO.UNIT_L == Unit_Ls.inch ? value.ToShowFtInch(2) : value.ToString("0");

        /// <summary>
        /// The user's remark on the row (the load table's Remarks column).
        /// </summary>
        public string REMARK { get; set; } = "";

        /// <summary>
        /// Friction (_F), occupancy (_OO_D) and wind (_OO_W) loads in model axes, as the STAAD load
        /// cases PF, LU and WXP/WZP hold them.
        /// </summary>
        public double FX_F { get; set; }
        public double FZ_F { get; set; }
        public double FX_OO_D { get; set; }
        public double FY_OO_D { get; set; }
        public double FZ_OO_D { get; set; }
        public double FX_OO_W { get; set; }
        public double FZ_OO_W { get; set; }

        /// <summary>
        /// The steel member the load stands on ("Beam-12") and the nearest column, each with the
        /// load's offset text ("dist=..."); "" until StrSteel assigns them, "N/A" when none is found.
        /// </summary>
        /// <summary>
        /// A remark the load lists print beside the load (e.g. a support whose symbol and loads
        /// disagree), as LOADS_VG_TBL.IMSI_NOTE.
        /// </summary>
        public string IMSI_NOTE { get; set; } = "";

        public string BEAMNAME { get; set; } = "";
        public string BEAMDISTANCE { get; set; } = "";
        public string COLNAME { get; set; } = "";
        public string COLDISTANCE { get; set; } = "";
        #endregion

        #region -------------------- STAAD load cases ------------------------------------------------
        // The forces written into the STAAD load cases: R3 empty pipe (PE-Y), R4 operating fluid
        // (PO-Y) and 5 hydro test (PT) above the empty pipe (the STAAD reader adds FY_E back),
        // 6 friction (PF), 7 anchor and guide (PA), 8 occupancy (LU), 14/16 wind in X/Z (WXP/WZP).
        public double FY_E_STAAD => FY_E;
        public double FY_OPE_E_STAAD => FY_OPE - FY_E;
        public double FY_H_E_STAAD => FY_H - FY_E;
        public double FX_F_STAAD => FX_F;
        public double FZ_F_STAAD => FZ_F;
        public double FX_OPE_STAAD => FX_OPE;
        public double FZ_OPE_STAAD => FZ_OPE;
        public double FX_OO_D_STAAD => FX_OO_D;
        public double FY_OO_D_STAAD => FY_OO_D;
        public double FZ_OO_D_STAAD => FZ_OO_D;
        public double FX_OO_W_STAAD => FX_OO_W;
        public double FZ_OO_W_STAAD => FZ_OO_W;

        /// <summary>
        /// Takes the stress job's load (lOADS_TBL, a "MAX" row) into this STAAD load: its node, job
        /// and line, and the load of each STAAD case. Occupancy and wind take the larger of the
        /// plus and minus directions where the job gives only those.
        /// </summary>
        public void UpdateforSTAAD(LOADS_TBL lOADS_TBL)
        {
            if (lOADS_TBL == null) return;
            NODE = lOADS_TBL.NODE;
            ISO_FID = lOADS_TBL.ISO_FID;
            CALCID = lOADS_TBL.CALCID;
            CALCNAME = lOADS_TBL.CALCNAME;
            ISONAME = lOADS_TBL.ISONAME;
            FUNITS = lOADS_TBL.FUNITS;
            MUNITS = lOADS_TBL.MUNITS;
            OD = lOADS_TBL.OD;
            NPS = lOADS_TBL.NPS;
            LINENO = lOADS_TBL.LINENO;
            LINEAREA = lOADS_TBL.LINEAREA;
            LINEPIPESPEC = lOADS_TBL.LINEPIPESPEC;
            C_EL_TOS = lOADS_TBL.C_EL_TOS;

            FY_E = lOADS_TBL.FY_E;
            FY_S = lOADS_TBL.FY_S;
            FY_OPE = lOADS_TBL.FY_OPE;
            FY_H = lOADS_TBL.FY_H;
            FX_F = lOADS_TBL.FX_F;
            FZ_F = lOADS_TBL.FZ_F;
            FX_OPE = lOADS_TBL.FX_OPE;
            FZ_OPE = lOADS_TBL.FZ_OPE;
            FX_OO_D = lOADS_TBL.FX_OO_D != 0 ? lOADS_TBL.FX_OO_D : MyFunctions.BigABS(lOADS_TBL.FX_OO_D_MINUS, lOADS_TBL.FX_OO_D_PLUS);
            FY_OO_D = lOADS_TBL.FY_OO_D != 0 ? lOADS_TBL.FY_OO_D : MyFunctions.BigABS(lOADS_TBL.FY_OO_D_MINUS, lOADS_TBL.FY_OO_D_PLUS);
            FZ_OO_D = lOADS_TBL.FZ_OO_D != 0 ? lOADS_TBL.FZ_OO_D : MyFunctions.BigABS(lOADS_TBL.FZ_OO_D_MINUS, lOADS_TBL.FZ_OO_D_PLUS);
            FX_OO_W = lOADS_TBL.FX_OO_W != 0 ? lOADS_TBL.FX_OO_W : MyFunctions.BigABS(lOADS_TBL.FX_OO_W_MINUS, lOADS_TBL.FX_OO_W_PLUS);
            FZ_OO_W = lOADS_TBL.FZ_OO_W != 0 ? lOADS_TBL.FZ_OO_W : MyFunctions.BigABS(lOADS_TBL.FZ_OO_W_MINUS, lOADS_TBL.FZ_OO_W_PLUS);
        }

        /// <summary>
        /// Turns the horizontal loads (X, Z pairs) about the vertical axis as STAADModel turns its
        /// nodes: X' = Z sin + X cos, Z' = Z cos - X sin.
        /// </summary>
        public static void RotateLoads(LOADS_TBL lOADS_TBL, double sinea, double cosinea)
        {
            if (lOADS_TBL == null) return;
            (double, double) turn(double x, double z) => (z * sinea + x * cosinea, z * cosinea - x * sinea);
            (lOADS_TBL.FX, lOADS_TBL.FZ) = turn(lOADS_TBL.FX, lOADS_TBL.FZ);
            (lOADS_TBL.FX_OPE, lOADS_TBL.FZ_OPE) = turn(lOADS_TBL.FX_OPE, lOADS_TBL.FZ_OPE);
            (lOADS_TBL.FX_F, lOADS_TBL.FZ_F) = turn(lOADS_TBL.FX_F, lOADS_TBL.FZ_F);
            (lOADS_TBL.FX_OO, lOADS_TBL.FZ_OO) = turn(lOADS_TBL.FX_OO, lOADS_TBL.FZ_OO);
            (lOADS_TBL.FX_OO_D, lOADS_TBL.FZ_OO_D) = turn(lOADS_TBL.FX_OO_D, lOADS_TBL.FZ_OO_D);
            (lOADS_TBL.FX_OO_W, lOADS_TBL.FZ_OO_W) = turn(lOADS_TBL.FX_OO_W, lOADS_TBL.FZ_OO_W);
            (lOADS_TBL.FX_T, lOADS_TBL.FZ_T) = turn(lOADS_TBL.FX_T, lOADS_TBL.FZ_T);
        }
        #endregion
    }
}
