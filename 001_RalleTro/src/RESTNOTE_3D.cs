/*
 * Builds the 3D text label for a restraint note beside a pipe node, plus two review tables filled
 * from a report. RESTNOTE_3D's constructor scales the node coordinates and sizes the text from the
 * note's line count and either a given height or the pipe OD. It then picks position and text
 * direction from the pipe direction vH and the elbow flag, and finally lets a matching saved
 * relocation in the report override that placement. REST_SPECIAL_TBL is a bindable row of strings
 * that can also be read and written by property name through reflection. The two TableFill methods
 * clear a caller's list and refill it with distinct rows from the report, optionally leaving out
 * reference-model elements.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro
{
    public class RESTNOTE_3D
    {
        public static Brush DBackground = null;
        /// <summary>
        /// Copied into each label's Foreground at construction, so assigning a new brush here
        /// affects only notes built afterwards.
        /// </summary>
        public static Brush DForeground = Brushes.Green;
        public static Brush DBorderBrush = null;
        public static Unit_Ls COOR_UNIT_L = Unit_Ls.mm;

        /// <summary>
        /// The label this object owns; every placement decision below is written into it.
        /// </summary>
        public TextVisual3D_JS T_V3D;
   

        public RESTNOTE_3D(string rest_Note, double COOR_X, double COOR_Y, double COOR_Z, double OD, Vector3D vH, bool isforElbow, double heightforText, int node, SReport sReport)
        {
            // Becomes true only when the elbow's bend row has a segment row of header type 9 or 19
            // starting at one of its nodes; nothing else in the constructor changes it.
            var adjustLen = false;
            // True when both X and Z exceed 0.01 in magnitude, whatever Y is: vH=(0.6,0,0.8) gives
            // true, (1,0,0) or (0,0,1) gives false.
            var is_VH_X_Z = vH.X.Abs() > 0.01 && vH.Z.Abs() > 0.01;

            // The node coordinates divided by EL_PRITERO.GPS and shifted back by the coordinate
            // table's shift, passed to the label with the job name (empty without a report), the
            // note type and the node.
            var startP = new Point3D(COOR_X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, COOR_Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, COOR_Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z);
            T_V3D = new TextVisual3D_JS(sReport==null ? "" : sReport.JOBNAME, Text_3D_Types.RESTNOTE_3D, node,startP);
            // Height grows linearly with this count, so a three-line note is three times as tall
            // as a one-line note.
            var restnote_cnt = rest_Note.Split2(Environment.NewLine).Count();
            // A heightforText of exactly 1 selects automatic sizing; any other value gives 0.8 ×
            // heightforText × TxtGPS × lines, e.g. 2.5, TxtGPS 1 and 2 lines give 4.0. Automatic
            // sizing takes the larger of 200 mm (or its inch equivalent) times GPS and half the
            // OD: in mm with GPS 1 and OD 500, max(200, 250) = 250 per line.
            if (heightforText != 1) T_V3D.Height = 0.8 * heightforText * ViewOptions.TxtGPS * restnote_cnt;
            else T_V3D.Height = 1 * Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 7.874015748031496 : 200) * EL_PRITERO.GPS, 0.5 * OD) * ViewOptions.TxtGPS * restnote_cnt;
            // Caps the downward offset of elbow labels: 1000 in mm, or the inch equivalent of 1000
            // mm, times GPS.
            var maxOffset = (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1000 : 39.37007874015748) * EL_PRITERO.GPS;

            T_V3D.Foreground = DForeground;
            T_V3D.Padding = new Thickness(0);
            T_V3D.Text = rest_Note;
            T_V3D.FontWeight = FontWeights.Bold;
            T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            // Without a direction the label is offset by 1.5 OD toward -Z, reads along -Z and
            // stands up along +Y.
            if (vH.Length == 0)
            {
                T_V3D.Position = new Point3D(COOR_X, COOR_Y, COOR_Z - 1.5 * OD);
                T_V3D.TextDirection = new Vector3D(0, 0, -1);
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            else if (isforElbow)
            {
                if (sReport != null)
                {
                    // Only the first bend row whose reference node is this node is considered;
                    // zero bend nodes are treated as absent and not collected.
                    var cii_BEND_TBL = sReport.PCF_BEND_TBLs.FirstOrDefault(r => r.BEND_REF_NODE == node);
                    if (cii_BEND_TBL != null)
                    {
                        var segNodes = new List<int>();
                        segNodes.Add(cii_BEND_TBL.BEND_REF_NODE);
                        if (cii_BEND_TBL.BEND_NODE1 != 0) segNodes.Add(cii_BEND_TBL.BEND_NODE1);
                        if (cii_BEND_TBL.BEND_NODE2 != 0) segNodes.Add(cii_BEND_TBL.BEND_NODE2);
                        if (cii_BEND_TBL.BEND_NODE3 != 0) segNodes.Add(cii_BEND_TBL.BEND_NODE3);

                        var segRow = sReport.PCF_SEGM_TBLs.FirstOrDefault(r => new int[] { 9, 19 }.Contains(r.SEGM_HEADERTYPE) && segNodes.Contains(r.SEGM_SNODE));
                        if (segRow != null) adjustLen = true;
                    }
                }

                // The elbow label hangs below the node in Y by 4 OD, capped at maxOffset: with mm,
                // GPS 1 and OD 300, min(1200, 1000) = 1000.
                T_V3D.Position = new Point3D(COOR_X, COOR_Y - Math.Min(4 * OD, maxOffset), COOR_Z);

                
                // For a skewed elbow the text snaps to a world axis. With |X| at or past 0.707
                // (45°) it runs along Z, otherwise along X, and the sign of X·Z picks the sense:
                // vH=(0.8,0,-0.6) has a negative product and gives (0,0,1).
                if (is_VH_X_Z)
                {
                    if (vH.X.Abs() >= 0.707)
                    {
                        if (vH.X * vH.Z < 0)
                        {

                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);
                        }
                    }
                    else
                    {
                        if (vH.X * vH.Z < 0)
                        {
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(-1, 0, 0);

                        }
                    }
                }
                else
                {
                    // Text runs across the pipe in the horizontal plane: vH=(1,0,0) gives (0,0,1)
                    // and vH=(0,0,1) gives (-1,0,0); for vH=(0,1,0) the product is the zero
                    // vector.
                    var vH2 = Vector3D.CrossProduct(vH, new Vector3D(0, 1, 0));
                    T_V3D.TextDirection = vH2;
                }
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            else
            {
                if (is_VH_X_Z)
                {
                    // vH turned 90° in the XZ plane, then flipped when both parts are negative so
                    // it points toward +X or +Z. For example, (-0.6,0,0.8) gives (-0.8,0,-0.6),
                    // which is negated to (0.8,0,0.6).
                    Vector3D vH2 = new Vector3D(-vH.Z, 0, vH.X);
                    if (vH2.X < 0 && vH2.Z < 0) vH2.Negate();

                    // Offset 1.5 OD sideways along vH2 and lowered by Height/0.8, which for a
                    // given heightforText equals heightforText × TxtGPS × lines.
                    T_V3D.Position = new Point3D(COOR_X + 1.5 * OD * vH2.X, COOR_Y - T_V3D.Height / 0.8, COOR_Z + 1.5 * OD * vH2.Z);

                    if (isforElbow)
                    {
                        if (vH.X.Abs() >= 0.707)
                        {
                            T_V3D.TextDirection = new Vector3D(0,0,-1);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(1,0,0);
                        }
                    }
                    else
                    {
                        // Text reads along the sideways vector, so skewed runs get a matching
                        // skewed label.
                        T_V3D.TextDirection = new Vector3D(vH2.X, 0, vH2.Z);
                    }
                }
                else
                {
                    // A run mostly along Z (|Z| > 0.78) gets its label half an OD toward +X,
                    // reading along +X; any other run gets it half an OD toward +Z, reading along
                    // +Z.
                    if (Math.Abs(vH.Z) > 0.78)
                    {
                        T_V3D.Position = new Point3D(COOR_X + 0.5 * OD, COOR_Y - T_V3D.Height / 0.8, COOR_Z);
                        T_V3D.TextDirection = new Vector3D(1, 0, 0);
                        T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else
                    {
                        T_V3D.Position = new Point3D(COOR_X, COOR_Y - T_V3D.Height / 0.8, COOR_Z + 0.5 * OD);
                        T_V3D.TextDirection = new Vector3D(0, 0, 1);
                        T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }

            // Keeps the computed placement, so it stays available after a saved relocation below
            // replaces Position.
            T_V3D.PositionOrg = new Point3D(T_V3D.Position.X, T_V3D.Position.Y, T_V3D.Position.Z);
            // A relocation entry that IsExisting matches to this label replaces the computed
            // position, directions and visibility; the leader line is added once the new position
            // and directions are set.
            if (sReport != null && TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out TEXT_RELO_TBL TBL1))
            {
                T_V3D.Position = TBL1.Position;
                T_V3D.TextDirection = TBL1.TextDirection;
                T_V3D.UpDirection = TBL1.UpDirection;

                T_V3D.AddLeaderLineifNeeded();
                T_V3D.IsVisible = TBL1.IsVisible;

            }
        }
    }

    /// <summary>
    /// Only MU, GAP, DSIZE, DLEN and DPCLASS raise PropertyChanged; ID, TAG and TYPE are plain
    /// auto-properties.
    /// </summary>
    public class REST_SPECIAL_TBL : INotifyPropertyChanged
    {
        public int ID { get; set; }
        public string TAG { get; set; }
        public string TYPE { get; set; }
        public string MU { get => mU; set { mU = value; NotifyPropertyChanged("MU"); } }
        public string GAP { get => gAP; set { gAP = value; NotifyPropertyChanged("GAP"); } }
        public string DSIZE { get=> dSIZE; set { dSIZE = value; NotifyPropertyChanged("DSIZE"); } }
        public string DLEN { get => dLEN; set { dLEN = value; NotifyPropertyChanged("DLEN"); } }
        public string DPCLASS { get => dPCLASS; set { dPCLASS = value; NotifyPropertyChanged("DPCLASS"); } }

        private string mU = "";
        private string gAP = "";
        private string dSIZE = "";
        private string dLEN = "";
        private string dPCLASS = "";

        /// <summary>
        /// Looks up the public property by its exact name and returns its text, so ID comes back as
        /// digits. An unknown name gives a null PropertyInfo and the call throws, and so does a
        /// property holding null.
        /// </summary>
        public string GetValuebyName(string fldName)
        {
            string val = "";
            Type t1 = typeof(REST_SPECIAL_TBL);
            var pInfo = t1.GetProperty(fldName);
            val = pInfo.GetValue(this).ToString();
            return val;
        }
        /// <summary>
        /// Assigns through the property's setter, so the notifying properties still raise
        /// PropertyChanged; only string-typed properties accept the value.
        /// </summary>
        public void SetValuebyName(string fldName, string val)
        {
            Type t1 = typeof(REST_SPECIAL_TBL);
            var pInfo = t1.GetProperty(fldName);
            pInfo.SetValue(this, val);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public class REVIEW_FLANGE_TBL
    {
        public Brush RColor { get; set; }
        public int FLG_NODE { get; set; } = 0;
        public string FLG_PSIZE { get; set; } = "-1";
        public string FLG_NPS { get; set; }
        public double FLG_OD_INCH { get; set; } = 0;
        public double FLG_WALL_THICK { get; set; } = 0;
        public double FLG_TEMP { get; set; } = 0;
        private double fLG_PRESS = 0;
        /// <summary>
        /// Pressures above 100 round to whole units and others to two decimals: 150.46 gives 150,
        /// 12.3456 gives 12.35, and exactly 100 keeps two decimals.
        /// </summary>
        public double FLG_PRESS { get { return fLG_PRESS; } set { if (value > 100) fLG_PRESS = Math.Round(value, 0); else fLG_PRESS = Math.Round(value, 2); } }
        public int FLG_RATI { get; set; } = 0;
        public double FLG_BEND { get; set; } = 0;
        public double FLG_TORT { get; set; } = 0;
        public double FLG_TENSION { get; set; } = 0;
        public string FLG_CASE { get; set; }
        public string FLG_Matl { get; set; }

        /// <summary>
        /// Replaces the list contents with one row per distinct flange result at nodes of the
        /// chosen elements. Columns not copied here, such as FLG_TORT, FLG_OD_INCH and
        /// FLG_WALL_THICK, keep their defaults.
        /// </summary>
        public static void TableFill(SReport _sReport, List<REVIEW_FLANGE_TBL> rEVIEW_FLANGE_TBLs, bool isExcludeRefModel)
        {

            var _elements = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel)
            {
                // Elements whose EL_REF_FID is -1 belong to the reference model and are dropped
                // here.
                _elements = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }
            var ALLNODEs = _elements.Select(r => r.EL_FROM).Union(_elements.Select(r => r.EL_TO)).ToList();

            rEVIEW_FLANGE_TBLs.Clear();
            // Distinct compares the anonymous rows by all ten values, so duplicate flange rows at
            // one node collapse to one.
            var flgTBL = _sReport.FLANGE_TBLs.Where(r => ALLNODEs.Contains(r.F_NODE))
                .Select(r => new { r.F_NODE, r.F_NPS, r.F_PSIZE, r.F_RATI, r.F_BEND, r.F_AXIAL, r.F_PRESS, r.F_TEMP, r.F_Matl, r.F_CASE })
               .Distinct();
            foreach (var R1 in flgTBL)
            {
                rEVIEW_FLANGE_TBLs.Add
                (
                    new REVIEW_FLANGE_TBL
                    {
                         FLG_NODE = R1.F_NODE
                        ,FLG_NPS = R1.F_NPS + "\""
                        ,FLG_PSIZE = R1.F_PSIZE
                        ,FLG_RATI = R1.F_RATI
                        ,FLG_BEND = R1.F_BEND
                        ,FLG_TENSION = R1.F_AXIAL > 0 ? R1.F_AXIAL : 0
                        ,FLG_PRESS = R1.F_PRESS
                        ,FLG_TEMP = R1.F_TEMP
                        ,FLG_Matl = R1.F_Matl
                        ,FLG_CASE = R1.F_CASE

                    }
                );
            }
        }
    }

    /// <summary>
    /// PIPE_ELIDs is never filled by TableFill and stays an empty list on its rows.
    /// </summary>
    public class REVIEW_PIPE_TBL
    {
        public List<int> PIPE_ELIDs { get; set; } = new List<int>();
        public string PIPE_NPS { get; set; } = "";
        public double PIPE_OD { get; set; } = 0;
        public string PIPE_PSIZE { get; set; } = "-1";
        public string PIPE_MATL_DESC { get; set; } = "";
        public string PIPE_PRJ_MATL_DESC { get; set; } = "";
        public int PIPE_MATCODE { get; set; } = 1;
        public string PIPE_PRJ_PIPESPEC { get; set; } = "-";
        private string pIPE_PSCH = "NS";
        /// <summary>
        /// An empty schedule falls back to the wall-thickness text; the default "NS" is kept when
        /// nothing is assigned.
        /// </summary>
        public string PIPE_PSCH { get => pIPE_PSCH == "" ? PIPE_PTHK_STR : pIPE_PSCH; set => pIPE_PSCH = value; }
        public string PIPE_PRJ_PSCH { get; set; } = "-";
        public double PIPE_PTHK { get; set; } = 0;
        /// <summary>
        /// Formatted on each read from the global unit, e.g. 6.35 shows as "6.35 mm" in mm and 0.25
        /// as "0.250 in" otherwise.
        /// </summary>
        public string PIPE_PTHK_STR { get => (int)EL_PRITERO.UNIT_L==(int)Unit_Ls.mm ? PIPE_PTHK.ToString("0.00") + " mm" : PIPE_PTHK.ToString("0.000") + " in" ; }
        
        public double PIPE_CA { get; set; } = 0;
        public string PIPE_CA_STR { get => (int)EL_PRITERO.UNIT_L == (int)Unit_Ls.mm ? PIPE_CA.ToString("0.00") + " mm" : PIPE_CA.ToString("0.0000") + " in"; }
        public string PIPE_PRJ_CA_STR { get; set; } = "-";
        public double PIPE_FD { get; set; } = 0;
        public double PIPE_FD_WATER { get; set; } = 1000;
        /// <summary>
        /// Specific gravity as density over water density to three decimals: 850 over the default
        /// 1000 gives "0.850".
        /// </summary>
        public string PIPE_FD_SG_STR { get => (PIPE_FD / PIPE_FD_WATER).ToString("0.000"); }


        public string PIPE_INSULD_STR { get; set; }
        public double PIPE_INSULTHK { get; set; } = 0;
        /// <summary>
        /// Whole numbers in mm and one decimal otherwise.
        /// </summary>
        public string PIPE_INSULTHK_STR { get => (int)EL_PRITERO.UNIT_L == (int)Unit_Ls.mm ? PIPE_INSULTHK.ToString("0") : PIPE_INSULTHK.ToString("0.0"); }

        public Brush RColor { get; set; }

        /// <summary>
        /// Each distinct combination of the fifteen projected values becomes one row. Rows are
        /// sorted by OD, then wall thickness, both largest first; then material code ascending;
        /// then fluid density and insulation thickness, both largest first.
        /// </summary>
        public static void TableFill(SReport _sReport, List<REVIEW_PIPE_TBL> rEVIEW_PIPE_TBLs, bool isExcludeRefModel)
        {
            var PipeComps = _sReport.EL_3DMs;
            if (isExcludeRefModel)
            {
                PipeComps = _sReport.EL_3DMs.Where(r=>r.EL_TBL.EL_REF_FID !=-1).ToList();
            }
            var rr = PipeComps.Select(r => new {
                r.PSIZE
                , r.NPS
                , r.PIPE_PRJ_PIPESPEC
                , r.MATL_C2_DESC
                , r.EL_TBL.EL_OD
                , r.EL_TBL.EL_THK
                , r.PSCH
                , r.EL_TBL.EL_MATCODE
                , r.EL_TBL.EL_CA
                , r.EL_TBL.EL_FD
                , r.INSULD_STR
                , r.EL_TBL.EL_INSULTHK
                , r.PIPE_PRJ_PSCH
                , r.PIPE_PRJ_CA_STR
                ,r.PIPE_PRJ_C2_DESC
            }).Distinct().OrderByDescending(r => r.EL_OD).ThenByDescending(r => r.EL_THK).ThenBy(r => r.EL_MATCODE).ThenByDescending(r => r.EL_FD).ThenByDescending(r => r.EL_INSULTHK);
            // The query above is deferred and runs only in the loop below, after the list has been
            // emptied.
            rEVIEW_PIPE_TBLs.Clear();
            foreach (var R1 in rr)
            {
                rEVIEW_PIPE_TBLs.Add
                (
                    new REVIEW_PIPE_TBL
                    {
                        PIPE_NPS = R1.NPS
                        ,PIPE_PSIZE = R1.PSIZE
                        , PIPE_PRJ_PIPESPEC = R1.PIPE_PRJ_PIPESPEC
                        ,PIPE_PSCH = R1.PSCH
                        ,PIPE_PRJ_PSCH = R1.PIPE_PRJ_PSCH
                        ,PIPE_OD = R1.EL_OD
                        ,PIPE_PTHK = R1.EL_THK
                        ,PIPE_CA = R1.EL_CA
                        ,PIPE_PRJ_CA_STR = R1.PIPE_PRJ_CA_STR
                        ,PIPE_MATCODE = R1.EL_MATCODE
                        ,PIPE_MATL_DESC = R1.MATL_C2_DESC
                        ,PIPE_PRJ_MATL_DESC = R1.PIPE_PRJ_C2_DESC
                        ,PIPE_FD = R1.EL_FD
                        ,PIPE_FD_WATER = 0.03612729 * _sReport.INPUT_UNITS_TBL.FLUID_DENSITY_CONVF
                        ,PIPE_INSULD_STR = R1.INSULD_STR
                        ,PIPE_INSULTHK = R1.EL_INSULTHK

                    }
                );
            }
        }
    }
}
