/*
 * Holds the state of an SPDF (file paths, line and design attributes, flags, units, dates) and the
 * methods that fill it from key/value attributes stored in an sPDF file. The constructor sorts its
 * path by extension, and every reader opens path_sPDF with PdfReader, calls GetAttribute once per
 * key into a reset temporary string, then closes the document. GetAttributsforsPDFViewer and
 * GetAttributsforSGen return values to the caller through ref parameters, while the two Assign
 * readers write them straight into the fields and properties declared here. UpdateLineNo5 builds
 * the same LINE_NO5 text from element table rows instead of file attributes, UploadImages loads
 * shared status icons once, and the Creat overloads forward to the full Creat overload with
 * defaults.
 */
using RalleTro;
using RalleTro.C2PDFViewer;
using RalleTro.Extensions;
using RalleTro.Tools;
using RalleTro.Tools.Common.Pdf;
using Dsafa.WpfColorPicker;
using Microsoft.WindowsAPICodePack.Shell;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using SPDFViewer.EditLineNoWindows;
using SPDFViewer.SourceCode.ForOxyPlot;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using c2 = RalleTro.Tools.Common.Pdf.Common2;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace SPDFViewer
{
    public partial class SPDF
    {
        #region Variables
        /// <summary>
        /// ISO source path that the one-argument Creat overload passes on as its source.
        /// </summary>
        public string Path_ISOSource = "";

        public bool IsWaitingUserResponse = false;
        
        /// <summary>
        /// Stays at this 1970 value unless GetAttributsAndAssignforSReport finds a DATE_STRESS
        /// attribute that parses as a date.
        /// </summary>
        public DateTime Date_Stress {
            get;
            set;
        } = DateTime.Parse("1970-01-01 00:00:00Z");

        /// <summary>
        /// The constructor sets this field directly for any non-.sPDF path; for .sPDF input it goes
        /// through the Path_sPDF property, and every reader below opens path_sPDF.
        /// </summary>
        private string path_PDF="";
        private string path_sPDF { get; set; } = "";
        private string name_sPDF = "Not Created";
        private string name_sPDF2 = "Not Created";
        private string iSOSource = "";
        private string iSOTYPE = "";
        /// <summary>
        /// Set from ISLAYOUTCHANGED by the SReport reader, and false when that attribute is absent.
        /// </summary>
        private bool isLayoutChanged = false;
        /// <summary>
        /// Set from ISSUPPORTCHANGED in the same way, false when absent.
        /// </summary>
        private bool isSupportChanged = false;

        /// <summary>
        /// The SReport reader keeps this true when ISWITHDESIGNISO is missing, so only an explicit
        /// false value turns it off.
        /// </summary>
        public bool IsWithDesignISO { get; set; } = true;
        /// <summary>
        /// The viewer and SGen readers can only clear this when the ISO source is empty; only the
        /// SReport reader sets it back to true.
        /// </summary>
        public bool IsWithISOSource { get; set; } = true;
        public bool IsISOSourceforMultiple { get; set; } = false;
        /// <summary>
        /// Default text built from SReport.ThisVer; the SReport reader overwrites it with the
        /// MADEBY attribute even when that attribute is empty.
        /// </summary>
        public string MadeBy { get; set; } = $"S-ReportV{RalleTro.Tools.SReport.ThisVer}";
        public string LEVEL { get; set; } = "";
        public string PRJ_NAME { get; set; } = "TBD";
        /// <summary>
        /// Holds entries of dash-separated parts, several entries joined by "|";
        /// "N/A-N/A-N/A-N/A-N/A" is used when nothing is known.
        /// </summary>
        private string lINE_NO5 = "";
        public int MinNodeNo { get; set; } = 0;
        private string lINE_FROM = "";
        private string lINE_TO = "";
        private string lINE_PID = "";
        private string lINE_NOTEFOR_ISO = "";
        private string dGN_TEMP = "";
        private string dGN_PRESS = "";
        private string dGN_PRESS_MAX = "";
        private string dGN_PRESS_MIN = "";
        /// <summary>
        /// GetAttributsAndAssignforSGen copies the raw STRESSFILE value here, which can be empty,
        /// while the SReport reader falls back to "N/A".
        /// </summary>
        public string STRESSFILE { get; set; } = "N/A";
        public bool IsSpring { get; set; } = false;

        private bool? nullableFlag1 = null;
        public bool ISEJoint { get; set; } = false;//!2.3.6
        public string Company { get; set; } = "STD";
        public string DesignedBy { get; set; } = "";
        public string StressedBy { get; set; } = ""; //"STRESSEDBY"
        private bool isLatest = true;
        public bool IsStressed { get; set; } = true;
        public List<int> StressISOIDs { get; set; } = new List<int>();
        public string ISOSourceRep { get; set; } = "";

        #endregion


        #region New(2.2.0) !!6

        private string c2ISOSource = null;
        private bool isTobeUpdated = false; //to be updated from SReports
        public bool IsMatchwithSReport { get; set; } = false; //for Level 3.5

        #endregion


        #region New(2.2.5)


        private string nODES_Continued_Str = "";
        /// <summary>
        /// This "N/A" default and the seven after it are restored by the SReport reader whenever
        /// the matching attribute is empty.
        /// </summary>
        public string LINE_SG { get; set; } = "N/A";
        public string INSUL_SPEC { get; set; } = "N/A";
        public string OPER_TEMP { get; set; } = "N/A";
        public string OPER_PRESS { get; set; } = "N/A";
        public string PIPE_MATL { get; set; } = "N/A";
        public string PIPE_SCH { get; set; } = "N/A";
        public string PIPE_CA { get; set; } = "N/A";
        public string INSUL_THK { get; set; } = "N/A";

        private string mODULE = "_";

        /// <summary>
        /// Default view box with direction "-X" and all six numbers zero.
        /// </summary>
        public VBOX VBox { get; set; } = new VBOX("-X", 0, 0, 0, 0, 0, 0);

        private string northDir = "-X";


        public Unit_Ls Unit_L { get; set; } = Unit_Ls.MM;
        /// <summary>
        /// Unit strings stay empty until a reader fills them; an empty pressure unit makes the
        /// SReport reader fall back to the report's input units.
        /// </summary>
        private string unit_T = "";
        private string unit_P = "";
        private string unit_D = "";

        public string StrSReport {
            get;
            set;
        } = "";


        public string Notes {
            get;
            set;
        } = ""; //for Level 3.5 Request

        public string ORIREST {
            get;
            set;
        } = ""; //for Level 3.5 Request

        public bool IsC2ISO{ get; set; } = false;

        private bool isSystemsPDF = false;
        public string ENG_TAGNOs { get; set; } = "";

        private List<int> nodes_Valid = new List<int>();

        /// <summary>
        /// The SReport reader assigns these five values raw, so an absent attribute replaces the
        /// "N/A" default with an empty string.
        /// </summary>
        public string LINE_RATING { get; set; } = "N/A";
        public string LINE_PHASE { get; set; } = "N/A";
        public string INSUL_DEN { get; set; } = "N/A";
        public string TEST_PRESS { get; set; } = "N/A";
        public string TEST_FLAG { get; set; } = "N/A";
        public string C2Input_Echo { get; set; } = "";

        #endregion


        #region for Annotation (2.2.6)
        private string _tmpPath1 = null;
        private string _tmpPath2 = null;

        /// <summary>
        /// Separate storage from the IsAnnotationChanged auto-property below, so setting one does
        /// not change the other.
        /// </summary>
        private bool isAnnotationChanged = false;
        public bool IsAnnotationChanged { get; set; } = false;

        private bool? nullableFlag2 = null;
        private bool? nullableFlag3 = null;
        private bool? nullableFlag4 = null;
        #endregion

        #region Constructor

        /// <summary>
        /// The extension is taken without its dot and upper-cased, e.g. "C:\iso\A.spdf" gives
        /// ".spdf", then "SPDF", which matches; a path with no extension gives "" and is stored as
        /// a plain PDF path.
        /// </summary>
        public SPDF(string _path) {
            string _extenstion = Path.GetExtension(_path).Replace(".", "").ToUpper();
            if (_extenstion.ToUpper() == "SPDF") {
                Path_sPDF = _path;
            }
            else {
                path_PDF = _path;
            }
        }
        #endregion

        #region Images for sPDF

        /// <summary>
        /// Each of the seven static images is built only while its field is null, so repeated calls
        /// load nothing new; freezing makes each bitmap read-only and lets it be shared across WPF
        /// threads.
        /// </summary>
        public static void UploadImages()
        {
            if (SignRed == null)
            {
                SignRed = new BitmapImage();
                SignRed.BeginInit();
                // Pack URI that resolves to an image resource inside the SPDFViewer assembly; the
                // six loads below follow the same pattern.
                SignRed.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/RedCircle.jpg");
                SignRed.EndInit();
                SignRed.Freeze();
            }

            if (SignYellow == null)
            {
                SignYellow = new BitmapImage();
                SignYellow.BeginInit();
                SignYellow.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/YellowCircle.jpg");
                SignYellow.EndInit();
                SignYellow.Freeze();
            }         

            if (SignGreen == null)
            {
                SignGreen = new BitmapImage();
                SignGreen.BeginInit();
                SignGreen.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/GreenCircle.jpg");
                SignGreen.EndInit();
                SignGreen.Freeze();
            }

            if (SignBlue == null)
            {
                SignBlue = new BitmapImage();
                SignBlue.BeginInit();
                SignBlue.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/BlueCircle.jpg");
                SignBlue.EndInit();
                SignBlue.Freeze();
            }

            if (QSignRed == null)
            {
                QSignRed = new BitmapImage();
                QSignRed.BeginInit();
                QSignRed.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/QRedCircle.jpg");
                QSignRed.EndInit();
                QSignRed.Freeze();
            }           

            if (QSignYellow == null)
            {
                QSignYellow = new BitmapImage();
                QSignYellow.BeginInit();
                QSignYellow.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/QYellowCircle.jpg");
                QSignYellow.EndInit();
                QSignYellow.Freeze();
            }           

            if (QSignGreen == null)
            {
                QSignGreen = new BitmapImage();
                QSignGreen.BeginInit();
                QSignGreen.UriSource = new Uri("pack://application:,,,/SPDFViewer;component/images/QGreenCircle.jpg");
                QSignGreen.EndInit();
                QSignGreen.Freeze();
            }
        }
        #endregion


        #region Method(UpdateLineNo5)
        /// <summary>
        /// Rows are grouped by area, line number and pipe spec, with the largest group first, so
        /// with isMajorityOnly only the most common combination is kept. Each group adds one entry
        /// made of area, line number, spec with its dashes turned into "^", and a trailing "N/A". A
        /// null list throws, and an empty list or one with only dummy rows gives the all-N/A value.
        /// </summary>
        public void UpdateLineNo5(List<RalleTro.Tools.CII_EL_TBL> cII_EL_TBLs, bool isMajorityOnly)
        {
            string str5 = "";

            #region LINQ version
            // Rows with the "_DUM-DUM" line number are left out before grouping, so they never
            // count toward the majority.
            var groupby = cII_EL_TBLs.Where(r=>r.EL_REF_LINENO != "_DUM-DUM") //2.2.11.3 
                .GroupBy(r => new { r.EL_REF_AREA, r.EL_REF_LINENO, r.EL_REF_PIPESPEC })
                .OrderByDescending(gr => gr.Count());
            
            var LN5s = from gr in groupby
                       select new { gr.Key.EL_REF_AREA, gr.Key.EL_REF_LINENO, gr.Key.EL_REF_PIPESPEC };


            int _j = 0;
            // Example: three rows (A1, "10-P", "CS-1") and one row ("_", "X", ""). If Split2 gives
            // two parts for "10-P" and one for "X", the result is
            // "A1-10-P-CS^1-N/A|N/A-N/A-N/A-N/A-N/A".
            foreach (var LN5 in LN5s) {
                _j++;
                // The counter keeps running through skipped groups, so every group after the first
                // is passed over.
                if (isMajorityOnly && _j > 1) continue;
                if (str5 != "")
                    str5 += "|";
                str5 += LN5.EL_REF_AREA != "_" && LN5.EL_REF_AREA != "" ? LN5.EL_REF_AREA : "N/A";
                str5 += "-" + (LN5.EL_REF_LINENO.Split2("-").Count() == 2 ? LN5.EL_REF_LINENO : "N/A-N/A");
                // Dashes in the spec are swapped for "^" so that the spec cannot add extra
                // dash-separated parts to the entry.
                str5 += "-" + (LN5.EL_REF_PIPESPEC != "_" && LN5.EL_REF_PIPESPEC != "" ? LN5.EL_REF_PIPESPEC.Replace("-","^") : "N/A");
                str5 += "-N/A"; // OK Rate
            }

            if (str5 == "") {
                LINE_NO5 = "N/A-N/A-N/A-N/A-N/A";
            }
            else {
                // Entries are de-duplicated and then sorted alphabetically, so the final order is
                // by text, not by group size; two groups that give the same text, such as area "_"
                // and area "", become one entry.
                LINE_NO5 = string.Join("|", RalleTro.Extensions.StringExtensions.Split2(str5, "|").Distinct().OrderBy(r => r));
            }
            #endregion
        }
        #endregion



        #region Method(GetAttributsforSPDFViewer)
        /// <summary>
        /// If the file cannot be opened, the method returns at once and every ref argument keeps
        /// the value the caller passed in. Flag values are false when their attribute is absent,
        /// and besides the ref outputs it also sets the global GSTD, Unit_T, Unit_P and possibly
        /// IsWithISOSource.
        /// </summary>
        public void GetAttributsforsPDFViewer(ref string strIsoSource, ref string strIsoType, ref string strSReport, ref string strORIREST, ref bool isC2ISO, ref bool _isSystemsPDF, ref bool _isISOSoureforMultiple)
        {
            PdfDocument _pDF;
            try
            {
                _pDF = PdfReader.Open(path_sPDF);
            }
            catch {
                return;
            }
            string strTmp = "";
            // strTmp is reset before each call, so a key that GetAttribute does not fill cannot
            // inherit the previous key's value.
            GetAttribute(_pDF, KeyValues.ISOTYPE.ToString(), ref strTmp);
            strIsoType = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOSOURCE.ToString(), ref strTmp);
            strIsoSource = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.SREPORT.ToString(), ref strTmp);
            strSReport = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ORIREST.ToString(), ref strTmp);
            strORIREST = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISC2ISO.ToString(), ref strTmp);
            // ToBool runs only on a non-empty value; an absent attribute gives false.
            isC2ISO = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISSYSTEMSPDF.ToString(), ref strTmp);
            _isSystemsPDF = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref strTmp);
            _isISOSoureforMultiple = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.GSTD.ToString(), ref strTmp);
            // Only "JIS" changes the global EL_PRITERO.GSTD. Any other value, or an absent field,
            // leaves the current global setting as it was, including a JIS value set by an earlier
            // file.
            if (strTmp == "JIS")
                EL_PRITERO.GSTD = GSTDs.JIS;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.UNIT_T.ToString(), ref strTmp);
            Unit_T = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.UNIT_P.ToString(), ref strTmp);
            Unit_P = strTmp;

            // This can only clear the flag; a non-empty source leaves whatever value it had.
            if (strIsoSource == "")
                IsWithISOSource = false;
            _pDF.Close();
        }
        #endregion



        #region Method(GetAttributsforSGen)
        /// <summary>
        /// Reads the viewer's core keys plus the continued-nodes string, the C2 input echo and its
        /// date, and the stress file. It does not read units or the multiple-source flag, and an
        /// open failure again returns silently with the ref arguments unchanged.
        /// </summary>
        public void GetAttributsforSGen(ref string strIsoSource, ref string strIsoType, ref string strSReport, ref string strORIREST, ref string nODES_CONTINUED_STR, ref bool isC2ISO, ref bool _isSystemsPDF, ref string strC2Input_Echo, ref string dATE_C2INPUT_ECHO, ref string sTRESSFILE)
        {
            PdfDocument _pDF;
            try
            {
                _pDF = PdfReader.Open(path_sPDF);
            }
            catch {
                return;
            }
            string strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOTYPE.ToString(), ref strTmp);
            strIsoType = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOSOURCE.ToString(), ref strTmp);
            strIsoSource = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.SREPORT.ToString(), ref strTmp);
            strSReport = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ORIREST.ToString(), ref strTmp);
            strORIREST = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISC2ISO.ToString(), ref strTmp);
            isC2ISO = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISSYSTEMSPDF.ToString(), ref strTmp);
            _isSystemsPDF = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.GSTD.ToString(), ref strTmp);
            if (strTmp == "JIS")
                EL_PRITERO.GSTD = GSTDs.JIS;


            strTmp = "";
            GetAttribute(_pDF, KeyValues.NODES_CONTINUED_STR.ToString(), ref strTmp);
            nODES_CONTINUED_STR = strTmp;


            strTmp = "";
            GetAttribute(_pDF, KeyValues.C2INPUT_ECHO.ToString(), ref strTmp);
            strC2Input_Echo = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DATE_C2INPUT_ECHO.ToString(), ref strTmp);
            // The echo date is copied to the caller only when it passes IsDataTime; otherwise the
            // caller's value stays as it was.
            if (strTmp.IsDataTime()) dATE_C2INPUT_ECHO = strTmp;
            else strTmp = "";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.STRESSFILE.ToString(), ref strTmp);
            sTRESSFILE = strTmp;

            if (strIsoSource == "")
                IsWithISOSource = false;
            _pDF.Close();


        }
        #endregion



        #region Method(GetAttribute1 or C2PDFViewer )
        /// <summary>
        /// Has no try around the open, so an unreadable file throws to the caller. Values are
        /// written into this object's fields, and Date_C2Input_Echo changes only for a parsable
        /// date.
        /// </summary>
        public void GetAttributsAndAssignforSGen()
        {
            PdfDocument _pDF = PdfReader.Open(path_sPDF);
            string strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOTYPE.ToString(), ref strTmp);
            iSOTYPE = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOSOURCE.ToString(), ref strTmp);
            iSOSource = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LEVEL.ToString(), ref strTmp);
            LEVEL = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.C2INPUT_ECHO.ToString(), ref strTmp);
            C2Input_Echo = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DATE_C2INPUT_ECHO.ToString(), ref strTmp);
            if (strTmp.IsDataTime()) Date_C2Input_Echo = Convert.ToDateTime(strTmp);

            strTmp = "";
            GetAttribute(_pDF, KeyValues.STRESSFILE.ToString(), ref strTmp);
            STRESSFILE = strTmp;

            _pDF.Close();
        }


        //2.2.12
        public void GetAttributsAndAssignforSReport(SReport _sReport)
        {
            // Fills almost every property from the file. When _sReport is null the raw SREPORT
            // string is read instead; when a report is given, its input units are used for any
            // units the file lacks.
            PdfDocument _pDF = PdfReader.Open(path_sPDF);
            string strTmp = "";
            string str1 = "";
            string str2 = "";
            string str7 = "";
            string str8 = "";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.NORTHDIR.ToString(),ref strTmp);
            NorthDir = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOTYPE.ToString(), ref strTmp);
            iSOTYPE = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISOSOURCE.ToString(), ref strTmp);
            iSOSource = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LEVEL.ToString(), ref strTmp);
            // A missing LEVEL becomes "1".
            LEVEL = strTmp != "" ? strTmp : "1"; //2.4.8.0

            if (_sReport == null)
            {
                strTmp = "";
                GetAttribute(_pDF, KeyValues.SREPORT.ToString(), ref strTmp);
                StrSReport = strTmp;
            }

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_AREA.ToString(), ref strTmp);
            // Area, line number, class and NPS each fall back to "N/A"; they are used only to
            // build LINE_NO5 when that key is missing.
            str2 = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_NO.ToString(), ref strTmp);
            str1 = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_CLASS.ToString(), ref strTmp);
            str8 = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.NPS.ToString(), ref strTmp);
            str7 = strTmp != "" ? strTmp : "N/A"; ;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_NO5.ToString(), ref strTmp);
            // Example: no LINE_NO5 attribute, area "A1", line "100", class "CS1", NPS "2" gives
            // "A1-100-CS1-2". A line number that is missing or "UNKNOWN" gives the all-N/A value
            // instead.
            if (strTmp == "" && str1 != "N/A" && str1 != "UNKNOWN")
            {
                LINE_NO5 = str2 + "-" + str1 + "-" + str8 + "-" + str7;
            }
            else
            {
                LINE_NO5 = strTmp != "" ? strTmp : "N/A-N/A-N/A-N/A-N/A";
            }

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_FROM.ToString(), ref strTmp);
            lINE_FROM = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_TO.ToString(), ref strTmp);
            lINE_TO = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_PID.ToString(), ref strTmp);
            lINE_PID = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DGN_PRESS.ToString(), ref strTmp);  //2.2.9.9
            dGN_PRESS = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DGN_TEMP.ToString(), ref strTmp);   //2.2.9.9
            dGN_TEMP = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISLAYOUTCHANGED.ToString(), ref strTmp);
            isLayoutChanged = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISSUPPORTCHANGED.ToString(), ref strTmp);
            isSupportChanged = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            //2.2.10
            strTmp = "";
            GetAttribute(_pDF, KeyValues.STRESSEDBY.ToString(), ref strTmp);
            // Stored upper-cased; an absent attribute gives an empty string.
            StressedBy = strTmp.ToUpper();

            strTmp = "";
            GetAttribute(_pDF, KeyValues.PRJ_NAME.ToString(), ref strTmp);
            PRJ_NAME = strTmp.ToUpper();


            //New(2.0.9)
            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_SG.ToString(), ref strTmp);
            LINE_SG = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.INSUL_SPEC.ToString(), ref strTmp);
            INSUL_SPEC = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.OPER_TEMP.ToString(), ref strTmp);
            OPER_TEMP = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.OPER_PRESS.ToString(), ref strTmp);
            OPER_PRESS = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.STRESSFILE.ToString(), ref strTmp);
            STRESSFILE = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.PIPE_MATL.ToString(), ref strTmp);
            PIPE_MATL = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.PIPE_SCH.ToString(), ref strTmp);
            PIPE_SCH = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.PIPE_CA.ToString(), ref strTmp);
            PIPE_CA = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.INSUL_THK.ToString(), ref strTmp);
            INSUL_THK = strTmp != "" ? strTmp : "N/A";

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DATE_DESIGN.ToString(), ref strTmp);
            // Design, stress and report dates change only for a non-empty value that parses as a
            // date; otherwise the earlier value stays.
            if (strTmp != "" && strTmp.IsDataTime()) Date_Design = Convert.ToDateTime(strTmp);

            //2.2.11.1
            strTmp = "";
            GetAttribute(_pDF, KeyValues.DATE_STRESS.ToString(), ref strTmp);
            if (strTmp != "" && strTmp.IsDataTime()) Date_Stress = Convert.ToDateTime(strTmp);

            strTmp = "";
            GetAttribute(_pDF, KeyValues.DATE_SREPORT.ToString(), ref strTmp);
            if (strTmp != "" && strTmp.IsDataTime()) Date_SReport = Convert.ToDateTime(strTmp);

            //2.2.10.6
            strTmp = "";
            GetAttribute(_pDF, KeyValues.NOTES.ToString(), ref strTmp);
            Notes = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ORIREST.ToString(), ref strTmp);
            ORIREST = strTmp;

            //2.2.11.6
            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISWITHDESIGNISO.ToString(), ref strTmp);
            IsWithDesignISO = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : true;

            // Unlike the ref-based readers, this sets the flag in both directions from the source
            // read above.
            if (iSOSource == "")
                IsWithISOSource = false;
            else
                IsWithISOSource = true;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISC2ISO.ToString(), ref strTmp);
            IsC2ISO = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;


            //2.2.11.1
            strTmp = "";
            GetAttribute(_pDF, KeyValues.ENG_TAGNOS.ToString(), ref strTmp);
            ENG_TAGNOs = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_RATING.ToString(), ref strTmp);
            LINE_RATING = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.LINE_PHASE.ToString(), ref strTmp);
            LINE_PHASE = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.INSUL_DEN.ToString(), ref strTmp);
            INSUL_DEN = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.TEST_PRESS.ToString(), ref strTmp);
            TEST_PRESS = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.TEST_FLAG.ToString(), ref strTmp);
            TEST_FLAG = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.UNIT_P.ToString(), ref strTmp);
            Unit_P = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.UNIT_T.ToString(), ref strTmp);
            Unit_T = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.UNIT_D.ToString(), ref strTmp);
            Unit_D = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.NODES_CONTINUED_STR.ToString(), ref strTmp);
            NODES_Continued_Str = strTmp;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.ISSYSTEMSPDF.ToString(), ref strTmp);
            IsSystemsPDF = strTmp != "" ? RalleTro.Extensions.StringExtensions.ToBool(strTmp) : false;

            strTmp = "";
            GetAttribute(_pDF, KeyValues.MADEBY.ToString(), ref strTmp);
            MadeBy = strTmp;

            // The fallback runs only when UNIT_P is empty and a report is supplied, and then all
            // three units are overwritten even if UNIT_T or UNIT_D came from the file. Each value
            // is trimmed, upper-cased and stripped of dots, e.g. " deg.F" becomes "DEGF".
            if (Unit_P == "" && _sReport != null)
            {
                Unit_P = _sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
                Unit_T = _sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
                Unit_D = _sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
            }

            _pDF.Close();
        }

            #endregion

            #region Method(Creat new sPDF for the drag and drop)


        /// <summary>
        /// Uses Path_ISOSource as the source, so that path should be set before this call.
        /// </summary>
        public void Creat(string _sPDF_Folder) {
            Creat(Path_ISOSource, _sPDF_Folder);
        }

        /// <summary>
        /// The output name is Name_PDF2 plus ".sPDF"; the remaining arguments are passed to the
        /// full overload as null and false.
        /// </summary>
        public void Creat(string _iSO_Source_Path, string _sPDF_Folder) {
            Creat(_iSO_Source_Path, _sPDF_Folder, Name_PDF2 + ".sPDF", null, null, null, null, false, false);
        }

        #endregion





    }
}
