/*
 * Holds the state of a WPF window that lays out one stress isometric sheet. The constructor takes
 * the sheet lists, the master report, a list of steel columns and display options, and stores them
 * in fields for later use. Show_TitleBlock and Show_DesignParameterBlock each read one
 * RalleTro.SPDF and write its text into named controls: the first fills the name, line-number,
 * stress-by and stress-file labels, and the second fills a two-row table of per-line design data.
 * ResetDetail hides the four detail panels. The fill methods depend only on their argument,
 * isAreaUsed and the clock, so they can run in any order once construction has finished.
 */
using System.Linq;

namespace S_Report {
    public partial class FrmSmartISO : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        public RalleTro.Tools.Unit_Ls Unit_L;
        /// <summary>
        /// Null until the constructor assigns the caller's list. The same list object is kept, so
        /// changes the caller makes to it show here too.
        /// </summary>
        private System.Collections.Generic.List<RalleTro.SPDF> sPDFs;
        private System.Collections.Generic.List<RalleTro.SPDF> donesPDFs = new System.Collections.Generic.List<RalleTro.SPDF>();
        private System.Collections.Generic.List<RalleTro.SPDF> wsPDFs;
        private RalleTro.SPDF wsPDF;
        private RalleTro.Tools.SReport masterSReport;
        public System.Windows.Media.Imaging.BitmapImage BitmapLogo;
        public System.Windows.Media.Imaging.BitmapImage BitmapSign;
        /// <summary>
        /// The model collections below start empty rather than null, so they can be enumerated or
        /// added to before anything fills them.
        /// </summary>
        private System.Collections.Generic.List<RalleTro.Tools.NODE_3D> nODE_3Ds = new System.Collections.Generic.List<RalleTro.Tools.NODE_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.DIM_3D> dIM_3Ds = new System.Collections.Generic.List<RalleTro.Tools.DIM_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.DIM_3D> colDIM_3Ds = new System.Collections.Generic.List<RalleTro.Tools.DIM_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.SLOADS_3D> sLOADS_3Ds = new System.Collections.Generic.List<RalleTro.Tools.SLOADS_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.DISPL_3D> dISPL_3Ds = new System.Collections.Generic.List<RalleTro.Tools.DISPL_3D>();
        private System.Collections.Generic.List<RalleTro.Steel.StrSteel> strColumns = new System.Collections.Generic.List<RalleTro.Steel.StrSteel>();
        private System.Collections.Generic.List<RalleTro.Steel.StrSteel> selStrColumns = new System.Collections.Generic.List<RalleTro.Steel.StrSteel>();
        private System.Collections.Generic.List<RalleTro.Tools.RESTNOTE_3D> rESTNOTE_3Ds = new System.Collections.Generic.List<RalleTro.Tools.RESTNOTE_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.ELNOTE_3D> eLNOTE_3Ds = new System.Collections.Generic.List<RalleTro.Tools.ELNOTE_3D>();
        private System.Collections.Generic.List<RalleTro.Tools.COOR_3D> cOOR_3Ds = new System.Collections.Generic.List<RalleTro.Tools.COOR_3D>();
        private System.Collections.Generic.List<RalleTro.Steel.SteelMember3D> colBEAM_3Ds = new System.Collections.Generic.List<RalleTro.Steel.SteelMember3D>();
        private System.Collections.Generic.List<RalleTro.Extensions.TextVisual3D_JS> contText_3Ds = new System.Collections.Generic.List<RalleTro.Extensions.TextVisual3D_JS>();
        /// <summary>
        /// This default holds only until the constructor replaces it with the report's NorthDir.
        /// </summary>
        private string northDir = "-X";

        public bool IsforNewFile { get; set; } = false;

        private double heightforText = 1d;
        private bool isAreaUsed = false;
        private bool DragInProgress = false;
        private HitType MouseHitType = HitType.None;
        private bool isMarkUpNorthUsed { get; set; } = false;
        private float northMarkUpSize { get; set; } = 1f;
        private float smartISOResolution { get; set; } = 1f;
        private string stressbyPerConfig { get; set; } = "";
        private double widthoverheight { get; set; } = 1.414;
        private System.DateTime mouseclickstartTime = System.DateTime.MinValue;
        private System.DateTime cmfrozenbyTime = System.DateTime.MinValue;
        private System.Windows.Point LastPoint;
        public System.Windows.Controls.Image SelectedImageDetail;
        public System.Windows.Controls.Border SelectedBorderDetail;
        public System.Windows.Controls.TextBlock SelectedNameDetail;
        public System.Windows.Controls.TextBlock SelectedDescDetail;
        private System.Windows.Media.Media3D.Point3D cameraDefaultPosition;

        /// <summary>
        /// InitializeComponent must run first so that the named controls exist before any method
        /// touches them. _sReport must not be null, because its unit and north direction are read
        /// at once.
        /// </summary>
        public FrmSmartISO(System.Collections.Generic.List<RalleTro.SPDF> _sPDFs, System.Collections.Generic.List<RalleTro.SPDF> _wsPDFs, RalleTro.Tools.SReport _sReport, System.Collections.Generic.List<RalleTro.Steel.StrSteel> _strColumns, bool _isAreaUsed, bool _isMarkUpNorthUsed, float _northMarkUpSize, float _smartISOResolution, bool _chkSISORefOnly, string _stressbyPerConfig) {
            InitializeComponent();
            // Insert code required on object creation below this point.
            sPDFs = _sPDFs;
            wsPDFs = _wsPDFs;
            masterSReport = _sReport;
            // The window-level length unit comes from the report's coordinate unit. The
            // design-parameter headers use each sheet's own Unit_L instead.
            Unit_L = masterSReport.COOR_UNIT_L;
            northDir = masterSReport.NorthDir;
            // This replaces the empty list from the field initializer with the caller's list
            // object, which is kept rather than copied.
            strColumns = _strColumns;
            isAreaUsed = _isAreaUsed;
            isMarkUpNorthUsed = _isMarkUpNorthUsed;
            northMarkUpSize = _northMarkUpSize;
            smartISOResolution = _smartISOResolution;
            stressbyPerConfig = _stressbyPerConfig;
        }

        /// <summary>
        /// Fills the title-block labels from one sheet, and both name labels get Name_sPDF2. A
        /// system sheet lists every line number in txtLINEIDs, one per text line, or shows "N/A"
        /// when it has none. Any other sheet gets a single line label in lblLineNo instead.
        /// </summary>
        private void Show_TitleBlock(RalleTro.SPDF sPDF) {
            lblName_sPDF.Text = sPDF.Name_sPDF2;
            lblISOName.Text = sPDF.Name_sPDF2;
            if (sPDF.IsSystemsPDF) {
                if (sPDF.LINE_NOs.Count > 0) {
                    txtLINEIDs.Text = string.Join("\r\n", sPDF.LINE_NOs);
                }
                else {
                    txtLINEIDs.Text = "N/A";
                }
            }
            else {
                // With no line numbers the label reads "TBD". With exactly one, NPS, number and
                // class are joined when neither NPS nor class is "N/A": NPS "6", LINE_NO "1001"
                // and class "A1" give 6"-1001-A1. In every other case, including two or more
                // numbers, LINE_NO is shown alone.
                if (sPDF.LINE_NOs.Count == 0) lblLineNo.Text = "TBD"; else if (sPDF.LINE_NOs.Count == 1) {
                    if (sPDF.LINE_NPS != "N/A" && sPDF.LINE_CLASS != "N/A") {
                        lblLineNo.Text = sPDF.LINE_NPS + "\"-" + sPDF.LINE_NO + "-" + sPDF.LINE_CLASS;
                    }
                    else {
                        lblLineNo.Text = sPDF.LINE_NO;
                    }
                }
                else {
                    lblLineNo.Text = sPDF.LINE_NO;
                }
            }
            lblStressedBy.Text = sPDF.StressedBy;
            // The printed date is the day the title block is shown; Date_Stress on the passed
            // object is left as recorded.
            lblStressedDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
            lblStressFile.Text = sPDF.STRESSFILE;
        }

        /// <summary>
        /// Fills a two-row design-parameter table. Each per-line field of the sheet is a
        /// '|'-separated string whose first entry goes to row 1 and whose second goes to row 2;
        /// entries past the second are not shown. Every field is split without a null check, so a
        /// null field throws NullReferenceException.
        /// </summary>
        private void Show_DesignParameterBlock(RalleTro.SPDF sPDF) {
            string[] LINE_NOs = new string[0];
            string[] LINE_NPS = new string[0];
            string[] LINE_AREAs = new string[0];
            string[] LINE_CLASSes = new string[0];
            string[] LINE_RATINGs = new string[0];
            string[] LINE_SG = new string[0];
            string[] INSUL_SPEC = new string[0];
            string[] PIPE_MATL = new string[0];
            string[] PIPE_SCH = new string[0];
            string[] PIPE_CA = new string[0];
            string[] INSUL_THK = new string[0];
            string[] OPER_TEMP = new string[0];
            string[] OPER_PRESS = new string[0];
            string[] DGN_TEMP = new string[0];
            string[] DGN_PRESS = new string[0];
            string[] LINE_PID = new string[0];
            string[] LINE_NOTEFOR_ISO = new string[0];
            string[] LINE_PHASE = new string[0];
            string[] INSUL_DEN = new string[0];
            string[] TEST_PRESS = new string[0];
            string[] TEST_FLAG = new string[0];
            // ToArray takes a snapshot of the list so it can be indexed alongside the split
            // arrays.
            LINE_NOs = sPDF.LINE_NOs.ToArray();
            LINE_NPS = sPDF.LINE_NPS.Split(new char[] { '|' });
            LINE_AREAs = sPDF.LINE_AREA.Split(new char[] { '|' });
            LINE_CLASSes = sPDF.LINE_CLASS.Split(new char[] { '|' });
            LINE_RATINGs = sPDF.LINE_RATING.Split(new char[] { '|' });
            LINE_SG = sPDF.LINE_SG.Split(new char[] { '|' });
            INSUL_SPEC = sPDF.INSUL_SPEC.Split(new char[] { '|' });
            PIPE_MATL = sPDF.PIPE_MATL.Split(new char[] { '|' });
            PIPE_SCH = sPDF.PIPE_SCH.Split(new char[] { '|' });
            PIPE_CA = sPDF.PIPE_CA.Split(new char[] { '|' });
            INSUL_THK = sPDF.INSUL_THK.Split(new char[] { '|' });
            OPER_TEMP = sPDF.OPER_TEMP.Split(new char[] { '|' });
            OPER_PRESS = sPDF.OPER_PRESS.Split(new char[] { '|' });
            DGN_TEMP = sPDF.DGN_TEMP.Split(new char[] { '|' });
            DGN_PRESS = sPDF.DGN_PRESS.Split(new char[] { '|' });
            LINE_PID = sPDF.LINE_PID.Split(new char[] { '|' });
            LINE_NOTEFOR_ISO = sPDF.LINE_NOTEFOR_ISO.Split(new char[] { '|' });
            LINE_PHASE = sPDF.LINE_PHASE.Split(new char[] { '|' });
            INSUL_DEN = sPDF.INSUL_DEN.Split(new char[] { '|' });
            TEST_PRESS = sPDF.TEST_PRESS.Split(new char[] { '|' });
            TEST_FLAG = sPDF.TEST_FLAG.Split(new char[] { '|' });
            // Header labels take their units from the sheet. The length unit is lowercased for
            // display, while pressure, temperature and density units are shown as stored.
            lblTestPress.Text = "Press. [" + sPDF.Unit_P + "]";
            lblCA.Text = "C.A. [" + sPDF.Unit_L.ToString().ToLower() + "]";
            lblOperPress.Text = "Press. [" + sPDF.Unit_P + "]";
            lblOperTemp.Text = "Temp. [" + sPDF.Unit_T + "]";
            lblDgnPress.Text = "Press. [" + sPDF.Unit_P + "]";
            lblDgnTemp.Text = "Temp. [" + sPDF.Unit_T + "]";
            lblInsulTypeThk.Text = "Type/Thk.[" + sPDF.Unit_L.ToString().ToLower() + "]";
            lblInsulD.Text = "Dens. [" + sPDF.Unit_D + "]";
            // A sheet with no line numbers shows "TBD" for line 1, as the title block does. Every
            // split array has at least one entry, because String.Split returns the
            // whole string when no '|' is present. '^' in a line number is shown as '-'.
            if (LINE_NOs.Length == 0) lblLineNO1.Text = "TBD"; else if (isAreaUsed && LINE_AREAs[0] != "N/A") lblLineNO1.Text = LINE_AREAs[0] + "-" + LINE_NOs[0].Replace('^', '-'); else lblLineNO1.Text = LINE_NOs[0].Replace('^', '-');
            lblTestPress1.Text = TEST_PRESS[0];
            lblPhase1.Text = LINE_PHASE[0];
            lblSG1.Text = LINE_SG[0];
            lblOperPress1.Text = OPER_PRESS[0];
            lblOperTemp1.Text = OPER_TEMP[0];
            lblDgnPress1.Text = DGN_PRESS[0];
            lblDgnTemp1.Text = DGN_TEMP[0];
            lblLineClass1.Text = LINE_CLASSes[0];
            lblNPS1.Text = LINE_NPS[0];
            lblFlgRating1.Text = LINE_RATINGs[0];
            lblPipeMatl1.Text = PIPE_MATL[0];
            lblPipeSch1.Text = PIPE_SCH[0];
            lblCA1.Text = PIPE_CA[0];
            lblInsulTypeThk1.Text = INSUL_SPEC[0] + "/" + INSUL_THK[0];
            lblInsulD1.Text = INSUL_DEN[0];
            lblPID1.Text = LINE_PID[0];
            lblNOTEFOR_ISO1.Text = LINE_NOTEFOR_ISO[0];
            // Row 2's line number gets an area prefix only when areas are used, a second area
            // exists and is not "N/A", and there is a second line number. For example, areas
            // "10|20" with numbers ["P-1","P^2"] give 20-P-2. A second line number without a
            // usable area is shown bare, and a single line leaves "-".
            if (isAreaUsed && LINE_AREAs.Count() > 1 && LINE_AREAs[1] != "N/A" && LINE_NOs.Count() > 1) {
                if (isAreaUsed && LINE_AREAs[1] != "N/A") lblLineNO2.Text = LINE_AREAs[1] + "-" + LINE_NOs[1].Replace('^', '-');
            }
            else if (LINE_NOs.Count() > 1) {
                lblLineNO2.Text = LINE_NOs[1].Replace('^', '-');
            }
            else lblLineNO2.Text = "-";
            // Row 2 values follow one rule. A second entry is shown as it is. If there are several
            // line numbers but the field has only one entry, the cell reads "N/A"; with a single
            // line number it reads "-". For example, OPER_PRESS "10" with two line numbers gives
            // "N/A".
            if (TEST_PRESS.Count() > 1) lblTestPress2.Text = TEST_PRESS[1]; else if (LINE_NOs.Count() > 1 && TEST_PRESS.Count() == 1) lblTestPress2.Text = "N/A"; else lblTestPress2.Text = "-";
            if (OPER_PRESS.Count() > 1) lblOperPress2.Text = OPER_PRESS[1]; else if (LINE_NOs.Count() > 1 && OPER_PRESS.Count() == 1) lblOperPress2.Text = "N/A"; else lblOperPress2.Text = "-";
            if (OPER_TEMP.Count() > 1) lblOperTemp2.Text = OPER_TEMP[1]; else if (LINE_NOs.Count() > 1 && OPER_TEMP.Count() == 1) lblOperTemp2.Text = "N/A"; else lblOperTemp2.Text = "-";
            if (DGN_PRESS.Count() > 1) lblDgnPress2.Text = DGN_PRESS[1]; else if (LINE_NOs.Count() > 1 && DGN_PRESS.Count() == 1) lblDgnPress2.Text = "N/A"; else lblDgnPress2.Text = "-";
            if (DGN_TEMP.Count() > 1) lblDgnTemp2.Text = DGN_TEMP[1]; else if (LINE_NOs.Count() > 1 && DGN_TEMP.Count() == 1) lblDgnTemp2.Text = "N/A"; else lblDgnTemp2.Text = "-";
            if (LINE_PHASE.Count() > 1) lblPhase2.Text = LINE_PHASE[1]; else if (LINE_NOs.Count() > 1 && LINE_PHASE.Count() == 1) lblPhase2.Text = "N/A"; else lblPhase2.Text = "-";
            if (LINE_SG.Count() > 1) lblSG2.Text = LINE_SG[1]; else if (LINE_NOs.Count() > 1 && LINE_SG.Count() == 1) lblSG2.Text = "N/A"; else lblSG2.Text = "-";
            // Class and NPS have no "N/A" case: a missing second entry shows "-" even when there
            // are two line numbers.
            if (LINE_CLASSes.Count() > 1) lblLineClass2.Text = LINE_CLASSes[1]; else lblLineClass2.Text = "-";
            if (LINE_NPS.Count() > 1) lblNPS2.Text = LINE_NPS[1]; else lblNPS2.Text = "-";
            if (LINE_RATINGs.Count() > 1) lblFlgRating2.Text = LINE_RATINGs[1]; else if (LINE_NOs.Count() > 1 && LINE_RATINGs.Count() == 1) lblFlgRating2.Text = "N/A"; else lblFlgRating2.Text = "-";
            if (PIPE_MATL.Count() > 1) lblPipeMatl2.Text = PIPE_MATL[1]; else if (LINE_NOs.Count() > 1 && PIPE_MATL.Count() == 1) lblPipeMatl2.Text = "N/A"; else lblPipeMatl2.Text = "-";
            if (PIPE_SCH.Count() > 1) lblPipeSch2.Text = PIPE_SCH[1]; else if (LINE_NOs.Count() > 1 && PIPE_SCH.Count() == 1) lblPipeSch2.Text = "N/A"; else lblPipeSch2.Text = "-";
            if (PIPE_CA.Count() > 1) lblCA2.Text = PIPE_CA[1]; else if (LINE_NOs.Count() > 1 && PIPE_CA.Count() == 1) lblCA2.Text = "N/A"; else lblCA2.Text = "-";
            // Insulation needs a second entry in both spec and thickness. "N/A" is chosen from the
            // spec count alone, so spec "CS|SS" with thickness "50" gives "-".
            if (INSUL_SPEC.Count() > 1 && INSUL_THK.Count() > 1) lblInsulTypeThk2.Text = INSUL_SPEC[1] + "/" + INSUL_THK[1]; else if (LINE_NOs.Count() > 1 && INSUL_SPEC.Count() == 1) lblInsulTypeThk2.Text = "N/A"; else lblInsulTypeThk2.Text = "-";
            if (INSUL_DEN.Count() > 1) lblInsulD2.Text = INSUL_DEN[1]; else if (LINE_NOs.Count() > 1 && INSUL_DEN.Count() == 1) lblInsulD2.Text = "N/A"; else lblInsulD2.Text = "-";
            if (LINE_PID.Count() > 1) lblPID2.Text = LINE_PID[1]; else if (LINE_NOs.Count() > 1 && LINE_PID.Count() == 1) lblPID2.Text = "N/A"; else lblPID2.Text = "-";
            if (LINE_NOTEFOR_ISO.Count() > 1) lblNOTEFOR_ISO2.Text = LINE_NOTEFOR_ISO[1]; else if (LINE_NOs.Count() > 1 && LINE_NOTEFOR_ISO.Count() == 1) lblNOTEFOR_ISO2.Text = "N/A"; else lblNOTEFOR_ISO2.Text = "-";
            // The line-note row is shown at 18 px only if some real text remains after removing
            // the separators and "N/A". For example, "N/A|N/A" reduces to "" and collapses the row
            // to 0, while "N/A|Heat traced" keeps it visible.
            if (sPDF.LINE_NOTEFOR_ISO.Replace("|", "").Replace("N/A", "").Trim() != "") {
                rowDefintionLineNote.Height = new System.Windows.GridLength(18, System.Windows.GridUnitType.Pixel);
            }
            else {
                rowDefintionLineNote.Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            }
        }
        /// <summary>
        /// Hides the border, image, name and description of all four detail slots. Hidden, unlike
        /// Collapsed, keeps each element's layout space, so the sheet layout does not shift when
        /// the slots are emptied.
        /// </summary>
        private void ResetDetail() {
            brdDetail1.Visibility = System.Windows.Visibility.Hidden;
            imgDetail1.Visibility = System.Windows.Visibility.Hidden;
            txtDetailName1.Visibility = System.Windows.Visibility.Hidden;
            txtDetailDesc1.Visibility = System.Windows.Visibility.Hidden;

            brdDetail2.Visibility = System.Windows.Visibility.Hidden;
            imgDetail2.Visibility = System.Windows.Visibility.Hidden;
            txtDetailName2.Visibility = System.Windows.Visibility.Hidden;
            txtDetailDesc2.Visibility = System.Windows.Visibility.Hidden;

            brdDetail3.Visibility = System.Windows.Visibility.Hidden;
            imgDetail3.Visibility = System.Windows.Visibility.Hidden;
            txtDetailName3.Visibility = System.Windows.Visibility.Hidden;
            txtDetailDesc3.Visibility = System.Windows.Visibility.Hidden;

            brdDetail4.Visibility = System.Windows.Visibility.Hidden;
            imgDetail4.Visibility = System.Windows.Visibility.Hidden;
            txtDetailName4.Visibility = System.Windows.Visibility.Hidden;
            txtDetailDesc4.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
