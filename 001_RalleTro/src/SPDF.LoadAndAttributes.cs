/*
 * Holds the header and line-attribute state of one sPDF and fills it from key/value attributes
 * stored in the PDF, read through PdfSharp. The constructor sorts the given path into the sPDF
 * path or the plain PDF path by its extension. The attribute readers open the sPDF path with
 * PdfReader, read each key through GetAttribute into a string they reset to empty before each
 * read, and then close the document. They differ in where results go: some write to caller ref
 * parameters, others assign this instance's properties, with "N/A" or other defaults where a key
 * is empty. Static helpers show an sPDF page in a WPF Image and load the shared status-sign
 * bitmaps once.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Imaging;

namespace RalleTro
{
    public partial class SPDF
    {
        /// <summary>
        /// Path of a plain PDF source; the constructor sets it only when the given path does not
        /// end in .sPDF.
        /// </summary>
        private string path_PDF = "";
        private string path_sPDF { get; set; } = "";
        private string name_sPDF = "Not Created";
        private string name_sPDF2 = "Not Created";
        public string Path_ISOSource = "";
        public bool IsWaitingUserResponse = false;

        /// <summary>
        /// Parsing a string with a trailing Z gives the Unix epoch converted to local time, so Kind
        /// is Local. It keeps this value unless a DATE_STRESS attribute that passes IsDataTime is
        /// read in GetAttributsAndAssignforSReport.
        /// </summary>
        public DateTime Date_Stress { get; set; } = DateTime.Parse("1970-01-01 00:00:00Z");
        private string iSOSource = "";
        private string iSOTYPE = "";
        private bool isLayoutChanged = false;
        private bool isSupportChanged = false;
        public bool IsWithDesignISO { get; set; } = true;
        public bool IsWithISOSource { get; set; } = true;
        public bool IsISOSourceforMultiple { get; set; } = false;
        /// <summary>
        /// Default text built from SReport.ThisVer; GetAttributsAndAssignforSReport replaces it
        /// with the stored MADEBY attribute even when that attribute is empty.
        /// </summary>
        public string MadeBy { get; set; } = "S-ReportV" + Tools.SReport.ThisVer;
        public string LEVEL { get; set; } = "";
        public string PRJ_NAME { get; set; } = "TBD";
        /// <summary>
        /// Backing text for LINE_NO5: one or more entries joined by "|", each entry made of
        /// dash-separated fields such as "N/A-N/A-N/A-N/A-N/A".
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
        public string STRESSFILE { get; set; } = "N/A";
        public bool IsSpring { get; set; } = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachedFlag1;
        public bool ISEJoint { get; set; } = false;
        public string Company { get; set; } = "STD";
        public string DesignedBy { get; set; } = "";
        public string StressedBy { get; set; } = "";
        private bool isLatest = true;
        public bool IsStressed { get; set; } = true;
        public bool IsVisulCheck { get; set; } = true;
        public List<int> StressISOIDs { get; set; } = new List<int>();
        public string ISOSourceRep { get; set; } = "";
        private string c2ISOSource = null;
        private bool isTobeUpdated = false;
        public bool IsMatchwithSReport { get; set; } = false;
        private string nODES_Continued_Str = "";
        public string LINE_SG { get; set; } = "N/A";
        public string INSUL_SPEC { get; set; } = "N/A";
        public string OPER_TEMP { get; set; } = "N/A";
        public string OPER_PRESS { get; set; } = "N/A";
        public string PIPE_MATL { get; set; } = "N/A";
        public string PIPE_SCH { get; set; } = "N/A";
        public string PIPE_CA { get; set; } = "N/A";
        public string INSUL_THK { get; set; } = "N/A";
        private string mODULE = "_";
        public RalleTro.Tools.VBOX VBox { get; set; } = new RalleTro.Tools.VBOX("-X", 0, 0, 0, 0, 0, 0);
        private string northDir = "-X";
        public Unit_Ls Unit_L { get; set; } = Unit_Ls.mm;
        private string unit_T = "";
        private string unit_P = "";
        private string unit_D = "";
        public string StrSReport { get; set; } = "";
        public string Notes { get; set; } = "";
        public string ORIREST { get; set; } = "";
        public bool IsC2ISO { get; set; } = false;
        private bool isSystemsPDF = false;
        public string ENG_TAGNOs { get; set; } = "";
        private List<int> nodes_Valid = new List<int>();
        public string LINE_RATING { get; set; } = "N/A";
        public string LINE_PHASE { get; set; } = "N/A";
        public string INSUL_DEN { get; set; } = "N/A";
        public string TEST_PRESS { get; set; } = "N/A";
        public string TEST_FLAG { get; set; } = "N/A";
        public string C2Input_Echo { get; set; } = "";
        private string _tmpPath1 = null;
        private string _tmpPath2 = null;

        private bool isAnnotationChanged = false;
        public bool IsAnnotationChanged { get; set; } = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachedFlag2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachedFlag3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachedFlag4;

        /// <summary>
        /// The extension test is case-insensitive: "A.spdf" and "A.SPDF" both give "SPDF" and set
        /// Path_sPDF. A ".pdf" path, or a path with no extension, goes to path_PDF. Only one of the
        /// two paths is set, so the attribute readers, which open path_sPDF, only work on an
        /// instance built from an .sPDF path.
        /// </summary>
        public SPDF(string _path)
        {

            string ext = Path.GetExtension(_path).Replace(".", "").ToUpper();
            if (ext.ToUpper() == "SPDF")
            {
                Path_sPDF = _path;
            }
            else
            {
                path_PDF = _path;
            }
        }

        private PaperSizes paperSize = PaperSizes.TBD;

        /// <summary>
        /// Shows an sPDF in an Image control: its second page (the C2 stress ISO placed after the
        /// design ISO) when the C2 ISO view is asked for and the sPDF holds both, else the first page.
        /// </summary>
        public static void Loadpdf(System.Windows.Controls.Image imgPDF, string path_sPDF, bool isViewC2ISO, bool isC2ISO, bool isWithDesignISO)
        {
            // With no target control there is nothing to show. A missing or empty path clears the
            // image instead of keeping a stale page.
            if (imgPDF == null) return;
            if (string.IsNullOrEmpty(path_sPDF) || !File.Exists(path_sPDF))
            {
                imgPDF.Source = null;
                return;
            }
            // The second-page flag is true only when the C2 view is asked for and the file is
            // marked as C2 ISO with a design ISO. For example, isViewC2ISO true with
            // isWithDesignISO false still shows the first page. The call's return value is
            // discarded.
            _ = PDFConversionPDFiumViewer.PdfToImageControlFile(imgPDF, isViewC2ISO && isC2ISO && isWithDesignISO, path_sPDF);
        }

        /// <summary>
        /// Each static bitmap is built only while it is null, so repeated calls load each image
        /// once. Freeze makes a WPF bitmap immutable, which lets one shared instance be used across
        /// threads and controls.
        /// </summary>
        public static void UploadImages()
        {
            if (SignRed == null)
            {
                SignRed = new BitmapImage();
                SignRed.BeginInit();
                // Pack URIs resolve to resources built into the RalleTro assembly, so the
                // images must be compiled in as resources, not copied beside the executable.
                SignRed.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/RedCircle.jpg");
                SignRed.EndInit();
                SignRed.Freeze();
            }
            if (SignYellow == null)
            {
                SignYellow = new BitmapImage();
                SignYellow.BeginInit();
                SignYellow.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/YellowCircle.jpg");
                SignYellow.EndInit();
                SignYellow.Freeze();
            }
            if (SignGreen == null)
            {
                SignGreen = new BitmapImage();
                SignGreen.BeginInit();
                SignGreen.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/GreenCircle.jpg");
                SignGreen.EndInit();
                SignGreen.Freeze();
            }
            if (SignBlue == null)
            {
                SignBlue = new BitmapImage();
                SignBlue.BeginInit();
                SignBlue.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/BlueCircle.jpg");
                SignBlue.EndInit();
                SignBlue.Freeze();
            }
            if (QSignRed == null)
            {
                QSignRed = new BitmapImage();
                QSignRed.BeginInit();
                QSignRed.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/QRedCircle.jpg");
                QSignRed.EndInit();
                QSignRed.Freeze();
            }
            if (QSignYellow == null)
            {
                QSignYellow = new BitmapImage();
                QSignYellow.BeginInit();
                QSignYellow.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/QYellowCircle.jpg");
                QSignYellow.EndInit();
                QSignYellow.Freeze();
            }
            if (QSignGreen == null)
            {
                QSignGreen = new BitmapImage();
                QSignGreen.BeginInit();
                QSignGreen.UriSource = new Uri("pack://application:,,,/RalleTro;component/images/QGreenCircle.jpg");
                QSignGreen.EndInit();
                QSignGreen.Freeze();
            }
        }

        /// <summary>
        /// Builds LINE_NO5 from element rows by grouping them on area, line number and pipe spec.
        /// Rows whose line number is "_DUM-DUM" are left out.
        /// </summary>
        public void UpdateLineNo5(List<CII_EL_TBL> cII_EL_TBLs, bool isMajorityOnly)
        {
            var tempStr = "";
            // Groups are ordered by row count, most first. OrderByDescending is a stable sort, so
            // groups with equal counts keep the order in which they first appear in the list.
            var results = cII_EL_TBLs.Where(r => r.EL_REF_LINENO != "_DUM-DUM").GroupBy(r => new { r.EL_REF_AREA, r.EL_REF_LINENO, r.EL_REF_PIPESPEC })
                .OrderByDescending(gr => gr.Count())
                .Select(g => new { g.Key.EL_REF_AREA, g.Key.EL_REF_LINENO, g.Key.EL_REF_PIPESPEC });
            var cnt = 0;
            foreach (var r in results)
            {
                cnt += 1;
                // In majority mode only the first, most frequent group is written; later groups
                // are skipped.
                if (isMajorityOnly)
                {
                    if (cnt > 1)
                    {
                        continue;
                    }
                }

                if (tempStr != "") tempStr = tempStr + "|";
                // An area of "_" or empty becomes "N/A". Two groups that differ only in "_"
                // against "" therefore give the same entry and are merged by Distinct at the end.
                tempStr += r.EL_REF_AREA == "_" || r.EL_REF_AREA == "" ? "N/A" : r.EL_REF_AREA;
                // A line number must give exactly two parts when split by Split2 on "-", or it is
                // replaced by "N/A-N/A". This keeps the entry at five dash-separated fields. For
                // example, area A1, line "100-P" and spec "B-2" give "A1-100-P-B^2-N/A".
                tempStr = tempStr + "-" + (r.EL_REF_LINENO.Split2("-").Count() == 2 ? r.EL_REF_LINENO : "N/A-N/A");
                // Dashes inside the spec become "^" so that they do not add dash-separated fields
                // to the entry.
                tempStr = tempStr + "-" + (r.EL_REF_PIPESPEC == "_" || r.EL_REF_PIPESPEC == "" ? "N/A" : r.EL_REF_PIPESPEC.Replace("-", "^"));
                tempStr += "-N/A";
            }
            // When no group is left, the value is five N/A fields. Otherwise the entries are
            // de-duplicated and sorted as strings, so in non-majority mode the final order is
            // alphabetical, not by frequency.
            if (tempStr == "") LINE_NO5 = "N/A-N/A-N/A-N/A-N/A";
            else LINE_NO5 = string.Join("|", tempStr.Split2("|").Distinct().OrderBy(r => r));
        }

        /// <summary>
        /// Reads only the attributes a viewer needs into the caller's ref variables. It also sets
        /// this instance's Unit_T and Unit_P, may change the static GSTD and may clear
        /// IsWithISOSource.
        /// </summary>
        public void GetAttributsforsPDFViewer(ref string strIsoSource, ref string strIsoType, ref string strSReport, ref string strORIREST, ref bool isC2ISO, ref bool _isSystemsPDF, ref bool _isISOSoureforMultiple)
        {
            PdfDocument document;

            try
            {
                document = PdfReader.Open(path_sPDF);
            }
            catch
            {
                // If the sPDF cannot be opened, for any reason, the method returns quietly and
                // every ref argument keeps the value the caller passed in.
                return;
            }

            string str;
            str = "";
            GetAttribute(document, KeyValues.ISOTYPE.ToString(), ref str);
            strIsoType = str;
            str = "";
            GetAttribute(document, KeyValues.ISOSOURCE.ToString(), ref str);
            strIsoSource = str;
            str = "";
            GetAttribute(document, KeyValues.SREPORT.ToString(), ref str);
            strSReport = str;
            str = "";
            GetAttribute(document, KeyValues.ORIREST.ToString(), ref str);
            strORIREST = str;
            str = "";
            GetAttribute(document, KeyValues.ISC2ISO.ToString(), ref str);
            // An empty flag means false; a non-empty one is converted with ToBool.
            isC2ISO = str != "" ? str.ToBool() : false;
            str = "";
            GetAttribute(document, KeyValues.ISSYSTEMSPDF.ToString(), ref str);
            _isSystemsPDF = str != "" ? str.ToBool() : false;
            str = "";
            GetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref str);
            _isISOSoureforMultiple = str != "" ? str.ToBool() : false;
            str = "";
            GetAttribute(document, KeyValues.GSTD.ToString(), ref str);
            // Only "JIS" changes the static EL_PRITERO.GSTD. Any other value, or none, leaves whatever
            // standard was set before, and that setting is shared by all instances.
            if (str == "JIS") EL_PRITERO.GSTD = GSTDs.JIS;
            str = "";
            GetAttribute(document, KeyValues.UNIT_T.ToString(), ref str);
            this.Unit_T = str;
            str = "";
            GetAttribute(document, KeyValues.UNIT_P.ToString(), ref str);
            this.Unit_P = str;

            // This only ever clears IsWithISOSource; a non-empty ISO source does not set it back
            // to true here.
            if (strIsoSource == "") IsWithISOSource = false;
            document.Close();
        }

        /// <summary>
        /// Reads the attributes used for generation into the caller's ref variables, and records
        /// the page size of the opened document in paperSize.
        /// </summary>
        public void GetAttributsforSGen(ref string strIsoSource, ref string strIsoType, ref string strSReport, ref string strORIREST, ref string nODES_CONTINUED_STR, ref bool isC2ISO, ref bool _isSystemsPDF, ref string strC2Input_Echo, ref string dATE_C2INPUT_ECHO, ref string sTRESSFILE)
        {
            PdfDocument document;
            try
            {
                document = PdfReader.Open(path_sPDF);
            }
            catch
            {
                return;
            }
            // paperSize keeps PaperSizes.TBD until this method opens a document.
            paperSize = GetPaperSize(document);

            string str;
            str = "";
            GetAttribute(document, KeyValues.ISOTYPE.ToString(), ref str);
            strIsoType = str;
            str = "";
            GetAttribute(document, KeyValues.ISOSOURCE.ToString(), ref str);
            strIsoSource = str;
            str = "";
            GetAttribute(document, KeyValues.SREPORT.ToString(), ref str);
            strSReport = str;
            str = "";
            GetAttribute(document, KeyValues.ORIREST.ToString(), ref str);
            strORIREST = str;
            str = "";
            GetAttribute(document, KeyValues.ISC2ISO.ToString(), ref str);
            isC2ISO = str != "" ? str.ToBool() : false;
            str = "";
            GetAttribute(document, KeyValues.ISSYSTEMSPDF.ToString(), ref str);
            _isSystemsPDF = str != "" ? str.ToBool() : false;
            str = "";
            GetAttribute(document, KeyValues.GSTD.ToString(), ref str);
            if (str == "JIS") EL_PRITERO.GSTD = GSTDs.JIS;
            str = "";
            GetAttribute(document, KeyValues.NODES_CONTINUED_STR.ToString(), ref str);
            nODES_CONTINUED_STR = str;
            str = "";
            GetAttribute(document, KeyValues.C2INPUT_ECHO.ToString(), ref str);
            strC2Input_Echo = str;
            str = "";
            GetAttribute(document, KeyValues.DATE_C2INPUT_ECHO.ToString(), ref str);
            // The date is copied to the caller only when the stored text passes IsDataTime;
            // otherwise dATE_C2INPUT_ECHO keeps what the caller passed in.
            if (str.IsDataTime()) dATE_C2INPUT_ECHO = str;
            else str = "";
            str = "";
            GetAttribute(document, KeyValues.STRESSFILE.ToString(), ref str);
            sTRESSFILE = str;

            if (strIsoSource == "") IsWithISOSource = false;
            document.Close();
        }

        /// <summary>
        /// Assigns ISO type, ISO source, level, the C2 input echo with its date, and the stress
        /// file straight onto this instance.
        /// </summary>
        public void GetAttributsAndAssignforSGen()
        {
            // Unlike the ref-based readers, this open is not guarded, so a missing or unreadable
            // file throws to the caller before any field changes.
            PdfDocument document = PdfReader.Open(path_sPDF);
            string str;

            str = "";
            GetAttribute(document, KeyValues.ISOTYPE.ToString(), ref str);
            this.iSOTYPE = str;
            str = "";
            GetAttribute(document, KeyValues.ISOSOURCE.ToString(), ref str);
            this.iSOSource = str;
            str = "";
            GetAttribute(document, KeyValues.LEVEL.ToString(), ref str);
            this.LEVEL = str;
            str = "";
            GetAttribute(document, KeyValues.C2INPUT_ECHO.ToString(), ref str);
            this.C2Input_Echo = str;
            str = "";

            GetAttribute(document, KeyValues.DATE_C2INPUT_ECHO.ToString(), ref str);
            // Date_C2Input_Echo changes only for a parseable date, so an empty or malformed
            // attribute keeps the earlier value.
            if (str.IsDataTime()) Date_C2Input_Echo = Convert.ToDateTime(str);
            str = "";
            GetAttribute(document, KeyValues.STRESSFILE.ToString(), ref str);
            this.STRESSFILE = str;


            document.Close();
        }

        /// <summary>
        /// Loads the full set of sPDF attributes onto this instance. Most text fields default to
        /// "N/A" when empty. When an SReport object is given, it also supplies the units if the
        /// file stores none. The open is not guarded and throws on a missing or unreadable file.
        /// </summary>
        public void GetAttributsAndAssignforSReport(SReport _sReport)
        {
            PdfDocument document = PdfReader.Open(path_sPDF);
            string str;

            var tempPipeln = "";
            var tempArea = "";
            var tempNps = "";
            var tempClass = "";
            str = "";
            GetAttribute(document, KeyValues.NORTHDIR.ToString(), ref str);
            this.NorthDir = str;
            str = "";
            GetAttribute(document, KeyValues.ISOTYPE.ToString(), ref str);
            this.iSOTYPE = str;
            str = "";
            GetAttribute(document, KeyValues.ISOSOURCE.ToString(), ref str);
            this.iSOSource = str;
            str = "";
            GetAttribute(document, KeyValues.LEVEL.ToString(), ref str);
            // An sPDF with no LEVEL attribute is treated as level "1".
            this.LEVEL = str != "" ? str : "1";
            // The stored SREPORT text is read only when no SReport object is passed in; otherwise
            // StrSReport is left unchanged.
            if (_sReport == null)
            {
                str = "";
                GetAttribute(document, KeyValues.SREPORT.ToString(), ref str);
                this.StrSReport = str;
            }
            str = "";  //AREA
            GetAttribute(document, KeyValues.LINE_AREA.ToString(), ref str);
            tempArea = str != "" ? str : "N/A";
            str = "";  //LINENO
            GetAttribute(document, KeyValues.LINE_NO.ToString(), ref str);

            tempPipeln = str != "" ? str : "N/A";
            str = "";  //CLASS
            GetAttribute(document, KeyValues.LINE_CLASS.ToString(), ref str);
            tempClass = str != "" ? str : "N/A";
            str = "";  //LINENO using NPS
            GetAttribute(document, KeyValues.NPS.ToString(), ref str);
            tempNps = str != "" ? str : "N/A";
            str = "";  //LINENO5
            GetAttribute(document, KeyValues.LINE_NO5.ToString(), ref str);
            if (str == "" && tempPipeln != "N/A" && tempPipeln != "UNKNOWN")
            {
                LINE_NO5 = tempArea + "-" + tempPipeln + "-" + tempClass + "-" + tempNps;
            }
            else
            {
                LINE_NO5 = str != "" ? str : "N/A-N/A-N/A-N/A-N/A";
            }
            str = "";  //FROM
            GetAttribute(document, KeyValues.LINE_FROM.ToString(), ref str);

            lINE_FROM = str != "" ? str : "N/A";
            str = "";  //TO
            GetAttribute(document, KeyValues.LINE_TO.ToString(), ref str);
            lINE_TO = str != "" ? str : "N/A";
            str = "";  //PID
            GetAttribute(document, KeyValues.LINE_PID.ToString(), ref str);
            lINE_PID = str != "" ? str : "N/A";
            str = "";  //DGN_PRESS
            GetAttribute(document, KeyValues.DGN_PRESS.ToString(), ref str);
            dGN_PRESS = str != "" ? str : "N/A";
            str = "";  //DGN_TEMP
            GetAttribute(document, KeyValues.DGN_TEMP.ToString(), ref str);
            dGN_TEMP = str != "" ? str : "N/A";
            str = "";  //ISLAYOUTCHANGED
            GetAttribute(document, KeyValues.ISLAYOUTCHANGED.ToString(), ref str);
            isLayoutChanged = str != "" ? str.ToBool() : false;
            str = "";  //ISSUPPORTCHANGED
            GetAttribute(document, KeyValues.ISSUPPORTCHANGED.ToString(), ref str);
            isSupportChanged = str != "" ? str.ToBool() : false;
            str = "";  //STRESSEDBY
            GetAttribute(document, KeyValues.STRESSEDBY.ToString(), ref str);
            // StressedBy and PRJ_NAME are uppercased without an "N/A" default, so a missing key
            // leaves them empty and replaces PRJ_NAME's "TBD" default.
            this.StressedBy = str.ToUpper();
            str = "";  //PRJ_NAME
            GetAttribute(document, KeyValues.PRJ_NAME.ToString(), ref str);
            this.PRJ_NAME = str.ToUpper();
            str = "";  //LINE_SG
            GetAttribute(document, KeyValues.LINE_SG.ToString(), ref str);
            LINE_SG = str != "" ? str : "N/A"; ;
            str = "";  //INSUL_SPEC
            GetAttribute(document, KeyValues.INSUL_SPEC.ToString(), ref str);
            INSUL_SPEC = str != "" ? str : "N/A"; ;
            str = "";  //OPER_TEMP
            GetAttribute(document, KeyValues.OPER_TEMP.ToString(), ref str);
            OPER_TEMP = str != "" ? str : "N/A"; ;
            str = "";  //OPER_PRESS
            GetAttribute(document, KeyValues.OPER_PRESS.ToString(), ref str);
            OPER_PRESS = str != "" ? str : "N/A"; ;
            str = "";  //STRESSFILE
            GetAttribute(document, KeyValues.STRESSFILE.ToString(), ref str);
            this.STRESSFILE = str != "" ? str : "N/A";
            str = "";  //PIPE_MATL
            GetAttribute(document, KeyValues.PIPE_MATL.ToString(), ref str);
            PIPE_MATL = str != "" ? str : "N/A"; ;
            str = "";  //PIPE_SCH
            GetAttribute(document, KeyValues.PIPE_SCH.ToString(), ref str);
            PIPE_SCH = str != "" ? str : "N/A"; ;
            str = "";  //PIPE_CA
            GetAttribute(document, KeyValues.PIPE_CA.ToString(), ref str);
            PIPE_CA = str != "" ? str : "N/A"; ;
            str = "";  //INSUL_THK
            GetAttribute(document, KeyValues.INSUL_THK.ToString(), ref str);
            INSUL_THK = str != "" ? str : "N/A"; ;
            str = "";  //LINE_NOTEFOR_ISO
            GetAttribute(document, KeyValues.LINE_NOTEFOR_ISO.ToString(), ref str);
            LINE_NOTEFOR_ISO = str;
            str = "";  //DATE_DESIGN
            GetAttribute(document, KeyValues.DATE_DESIGN.ToString(), ref str);
            // Each date is assigned only when the text is non-empty and parses, so a missing date
            // keeps its earlier value, for example the epoch default of Date_Stress.
            if (str != "" && str.IsDataTime()) this.Date_Design = Convert.ToDateTime(str);
            str = "";  //DATE_STRESS
            GetAttribute(document, KeyValues.DATE_STRESS.ToString(), ref str);
            if (str != "" && str.IsDataTime()) this.Date_Stress = Convert.ToDateTime(str);
            str = "";  //DATE_SREPORT
            GetAttribute(document, KeyValues.DATE_SREPORT.ToString(), ref str);
            if (str != "" && str.IsDataTime()) this.Date_SReport = Convert.ToDateTime(str);
            str = "";  //NOTES
            GetAttribute(document, KeyValues.NOTES.ToString(), ref str);
            Notes = str;
            str = "";  //ORIREST
            GetAttribute(document, KeyValues.ORIREST.ToString(), ref str);
            ORIREST = str;
            str = "";
            GetAttribute(document, KeyValues.ISWITHDESIGNISO.ToString(), ref str);
            // A missing ISWITHDESIGNISO key counts as true, unlike the other flags, which default
            // to false.
            IsWithDesignISO = str != "" ? str.ToBool() : true;
            // Unlike the viewer and generator readers, this sets IsWithISOSource both ways from
            // the ISO source just read.
            if (iSOSource == "") IsWithISOSource = false;
            else IsWithISOSource = true;
            str = "";
            GetAttribute(document, KeyValues.ISC2ISO.ToString(), ref str);
            IsC2ISO = str != "" ? str.ToBool() : false;

            str = "";
            GetAttribute(document, KeyValues.ENG_TAGNOS.ToString(), ref str);
            ENG_TAGNOs = str;

            // These line and test fields are copied as stored with no "N/A" fallback, so a missing
            // key replaces their "N/A" defaults with an empty string.
            str = "";  //LINE_RATING
            GetAttribute(document, KeyValues.LINE_RATING.ToString(), ref str);
            LINE_RATING = str;

            str = "";  //LINE_PHASE
            GetAttribute(document, KeyValues.LINE_PHASE.ToString(), ref str);
            LINE_PHASE = str;

            str = "";  //INSUL_DEN
            GetAttribute(document, KeyValues.INSUL_DEN.ToString(), ref str);
            INSUL_DEN = str;

            str = "";  //TEST_PRESS
            GetAttribute(document, KeyValues.TEST_PRESS.ToString(), ref str);
            TEST_PRESS = str;

            str = "";  //TEST_FLAG
            GetAttribute(document, KeyValues.TEST_FLAG.ToString(), ref str);
            TEST_FLAG = str;

            str = "";// this.Unit_P
            GetAttribute(document, KeyValues.UNIT_P.ToString(), ref str);
            this.Unit_P = str;

            str = ""; //this.Unit_T
            GetAttribute(document, KeyValues.UNIT_T.ToString(), ref str);
            this.Unit_T = str;

            str = ""; //this.Unit_D
            GetAttribute(document, KeyValues.UNIT_D.ToString(), ref str);
            this.Unit_D = str;

            str = ""; //NODES_Continued_Str
            GetAttribute(document, KeyValues.NODES_CONTINUED_STR.ToString(), ref str);
            this.NODES_Continued_Str = str;

            str = "";  //ISSYSTEMSPDF
            GetAttribute(document, KeyValues.ISSYSTEMSPDF.ToString(), ref str);
            IsSystemsPDF = str != "" ? str.ToBool() : false;

            str = "";  //SGen VER
            GetAttribute(document, KeyValues.MADEBY.ToString(), ref str);
            MadeBy = str;


           // The fallback runs only when no pressure unit was stored and a report is given. It
           // then overwrites all three units, including a temperature or density unit that was
           // read from the file.
           if(Unit_P==""  && _sReport != null) {
                // Units are trimmed, uppercased and stripped of dots, so " psig. " becomes "PSIG".
                this.Unit_P = _sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
                this.Unit_T = _sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
                this.Unit_D = _sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
            }
            if (document != null) { document.Close(); }
        }
    }


}
