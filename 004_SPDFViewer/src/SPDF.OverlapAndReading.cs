/*
 * Selects which SPDF objects overlap a reference SPDF. A candidate must share a line number with
 * it and its bounding box must intersect the reference's box; while checking, the candidate's
 * stress report is built if needed, and candidates whose report elements barely touch the
 * reference are dropped. The file also loads attributes into SPDF fields, in parallel for whole
 * lists, and downgrades an SPDF whose report is missing or invalid. It copies line numbers and ISO
 * names onto load rows by node. It parses file names and line-number strings into IDs and
 * five-part line numbers.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace SPDFViewer
{
    public partial class SPDF
    {
        /// <summary>
        /// Builds a new result list in up to four passes: shared LINE_NOs, then box intersection,
        /// then element-level overlap from the reports, and finally every SPDF whose Name_sPDFID
        /// matches the reference. The list passed in is not changed, but candidates are, because
        /// reports and flags may be assigned to them here.
        /// </summary>
        public static List<SPDF> GetOverwrappedsPDFs(List<SPDF> sPDFs, SPDF sPDF, bool isSReportAlreadyProcessed, bool isExtnededVBox, bool isUpdateISOSourceRep)
        {
            List<SPDF> OverWrappedsPDF = new List<SPDF>();
            // A zero-volume reference returns an empty list before any pass runs, including the
            // final ID-matching pass.
            if (sPDF.VBox.Volumn == 0) return OverWrappedsPDF;
            VBOX VBox_L;
            VBox_L = new VBOX(sPDF.northDir, sPDF.VBox.EAST1, sPDF.VBox.EAST2, sPDF.VBox.NORTH1, sPDF.VBox.NORTH2, sPDF.VBox.EL1, sPDF.VBox.EL2);
            if (isExtnededVBox)
            {
                // The box is widened by 3000/25.4 (about 118.1) on each side when the unit is inch,
                // otherwise by 3000. Only the copy VBox_L is changed, never sPDF.VBox.
                double _toler = 3000;
                var unit = EL_PRITERO.UNIT_L;
                VBox_L.X1 -= unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
                VBox_L.X2 += unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
                VBox_L.Y1 -= unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
                VBox_L.Y2 += unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
                VBox_L.Z1 -= unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
                VBox_L.Z2 += unit == Unit_Ls.Inch ? _toler / 25.4 : _toler;
            }
            // Keeps only SPDFs with at least one entry of LINE_NOs that also appears in the
            // reference's LINE_NOs, for example ["L1","L2"] against ["L2"]. The reference itself
            // passes this test when it is in sPDFs.
            OverWrappedsPDF = sPDFs
                .Where(r => r.LINE_NOs.Where(x => sPDF.LINE_NOs.Contains(x)).Count() > 0).ToList();
            // Iterates over a ToList() snapshot because entries are removed from OverWrappedsPDF
            // inside the loop, and removing from the list being enumerated would throw.
            foreach (SPDF x in OverWrappedsPDF.ToList())
            {
                string Name_sPDF2_L = x.Name_sPDF2;
                var volWith = VBox_L.GetOverWrappedVolWith(x.VBox);
                if (isSReportAlreadyProcessed)
                {
                    // When reports are expected to exist already, a candidate needs both an
                    // sReport and a non-zero intersection with VBox_L.
                    if (x.sReport == null || volWith == 0)
                        OverWrappedsPDF.Remove(x);
                }
                else
                {
                    // A candidate is removed only if the overlap is under 10% of both volumes.
                    // Example: VBox_L volume 100, candidate volume 1000. Overlap 5 gives 5% and
                    // 0.5%, so it is removed. Overlap 15 gives 15% of VBox_L, so it is kept.
                    if (volWith == 0 || (volWith / VBox_L.Volumn * 100 < 10 && volWith / x.VBox.Volumn * 100 < 10))
                        OverWrappedsPDF.Remove(x);
                }
                // Later steps run only for candidates that survived the volume test.
                if (OverWrappedsPDF.Contains(x))
                {
                    // Builds the report on demand for candidates above level 2 that have none. If
                    // Process reports it invalid, DownGrade clears sReport again, so the element
                    // check below is skipped and the candidate stays in the list.
                    if (x.sReport == null && x.LEVEL.ToInt32() > 2)
                    {
                        string stress = "";
                        string str_SReport_L = "";
                        string iSOSource_L = "";
                        string Name_DataSource_L = "";
                        bool isC2ISO = false;
                        bool isSystemPDF = false;
                        bool _IsISOSourceforMultiple = false;
                        x.GetAttributsforsPDFViewer(ref stress, ref Name_DataSource_L, ref str_SReport_L, ref iSOSource_L, ref isC2ISO, ref isSystemPDF, ref _IsISOSourceforMultiple);
                        x.IsISOSourceforMultiple = _IsISOSourceforMultiple;
                        // ISOSourceRep is replaced only when the caller asks for it; here an empty
                        // stress string is passed on as well.
                        if (isUpdateISOSourceRep) x.ISOSourceRep = GetISOSourceRep(stress);
                        x.sReport = new RalleTro.Tools.SReport(x.NorthDir);
                        bool isValid_L = false;
                        x.sReport.Process(str_SReport_L, x.Name_sPDF2, x.FILE_ID, ref isValid_L);
                        x.sReport.NODES_Continued = x.NODES_Continued;
                        if (!isValid_L) { x.DownGrade(); }
                        x.IsC2ISO = isC2ISO; x.IsSystemsPDF = isSystemPDF;
                    }
                    // The element-level check runs only for unextended boxes. If the reference has
                    // neither sReport nor sGenM, eL_IDs stays empty and the candidate is removed.
                    if (!isExtnededVBox && x.sReport != null)
                    {
                        List<int> eL_IDs = new List<int>();
                        if (sPDF.sReport != null)
                            eL_IDs = x.sReport.GetOverwrappedELIDs(sPDF.sReport.VBoxes);
                        else if (sPDF.sGenM != null)
                            eL_IDs = x.sReport.GetOverwrappedELIDs(sPDF.sGenM.VBoxes);
                        // Zero or one overlapping element removes the candidate. With exactly two,
                        // it is removed when the first has a non-zero EL_BENDAUX and the two
                        // elements point to different EL_REF_FID values.
                        if (eL_IDs.Count() <= 1)
                        {
                            OverWrappedsPDF.Remove(x);
                        }
                        else if (eL_IDs.Count() == 2)
                        {
                            var let = x.sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID));
                            if (let.First().EL_BENDAUX > 0 && let.First().EL_REF_FID != let.Last().EL_REF_FID)
                            {
                                OverWrappedsPDF.Remove(x);
                            }
                        }
                    }
                }
            }
            // The reference's Name_sPDFID is used unless it is empty or equals "NOT CREATED" in
            // any letter case; in that case Name_PDFID is used. Matches are appended without any
            // overlap test, and entries already present are skipped.
            var newSPDFs = sPDFs.Where(r => r.Name_sPDFID == (sPDF.Name_sPDFID != "" && sPDF.Name_sPDFID.ToUpper() != "NOT CREATED" ? sPDF.Name_sPDFID : sPDF.Name_PDFID));
            foreach (var x in newSPDFs)
                if (!OverWrappedsPDF.Contains(x))
                    OverWrappedsPDF.Add(x);
            return OverWrappedsPDF;
        }


        /// <summary>
        /// Each box's volume divides every axis by 1000 and floors it at 0.4, so a flat box still
        /// has volume. Example: 1000 by 1000 by 0 gives 1 * 1 * 0.4 = 0.4. The result is the larger
        /// of the two overlap percentages.
        /// </summary>
        private static double _GetOverLappedVolPercentage(SPDF sPDFR, SPDF sPDFW)
        {
            double VBox_W_Vol = (Math.Max(0.4, (sPDFW.VBox.EAST2 - sPDFW.VBox.EAST1) / 1000)) * (Math.Max(0.4, (sPDFW.VBox.NORTH2 - sPDFW.VBox.NORTH1) / 1000)) * (Math.Max(0.4, (sPDFW.VBox.EL2 - sPDFW.VBox.EL1) / 1000));
            double VBox_R_Vol = (Math.Max(0.4, (sPDFR.VBox.EAST2 - sPDFR.VBox.EAST1) / 1000)) * (Math.Max(0.4, (sPDFR.VBox.NORTH2 - sPDFR.VBox.NORTH1) / 1000)) * (Math.Max(0.4, (sPDFR.VBox.EL2 - sPDFR.VBox.EL1) / 1000));
            double OverLappedVol = GetOverLappedVol(sPDFR, sPDFW);
            return Math.Max(OverLappedVol / VBox_W_Vol * 100, OverLappedVol / VBox_R_Vol * 100);
        }
        /// <summary>
        /// Math.Abs makes the lengths independent of bound order, and the result uses the same
        /// per-axis division by 1000 as the percentage helper.
        /// </summary>
        private static double GetOverLappedVol(SPDF sPDFR, SPDF sPDFW)
        {
            double _x, _y, _z;
            // The intersection length is the sum of both lengths minus the total span of the four
            // bounds; it is negative when the ranges are disjoint. Example: [0,10] and [20,30]
            // give 10+10-30 = -10.
            var temps = new List<double> { sPDFW.VBox.EAST1, sPDFW.VBox.EAST2, sPDFR.VBox.EAST1, sPDFR.VBox.EAST2 }; temps = temps.OrderBy(r => r).ToList();
            // Overlapping example: [0,10] and [5,20] give 10 + 15 - 20 = 5, which is 0.005 after
            // scaling.
            _x = (Math.Abs(sPDFW.VBox.EAST2 - sPDFW.VBox.EAST1) + Math.Abs(sPDFR.VBox.EAST2 - sPDFR.VBox.EAST1) - (temps[3] - temps[0])) / 1000;
            temps = new List<double> { sPDFW.VBox.NORTH1, sPDFW.VBox.NORTH2, sPDFR.VBox.NORTH1, sPDFR.VBox.NORTH2 }; temps = temps.OrderBy(r => r).ToList();
            _y = (Math.Abs(sPDFW.VBox.NORTH2 - sPDFW.VBox.NORTH1) + Math.Abs(sPDFR.VBox.NORTH2 - sPDFR.VBox.NORTH1) - (temps[3] - temps[0])) / 1000;
            temps = new List<double> { sPDFW.VBox.EL1, sPDFW.VBox.EL2, sPDFR.VBox.EL1, sPDFR.VBox.EL2 }; temps = temps.OrderBy(r => r).ToList();
            _z = (Math.Abs(sPDFW.VBox.EL2 - sPDFW.VBox.EL1) + Math.Abs(sPDFR.VBox.EL2 - sPDFR.VBox.EL1) - (temps[3] - temps[0])) / 1000;
            // Disjoint boxes give zero; otherwise each axis is floored at 0.2.
            if (_x < 0 || _y < 0 || _z < 0) return 0;
            // The floor gives boxes that only touch, with a zero-length axis, a positive result; a
            // 0 by 2 by 3 intersection yields 0.2 * 2 * 3 = 1.2.
            return Math.Max(0.2, _x) * Math.Max(0.2, _y) * Math.Max(0.2, _z);
        }
        /// <summary>
        /// Opens the PDF and writes lineno into the /LINE_NO entry of the document information
        /// dictionary, replacing or adding it. It then saves over the same file.
        /// </summary>
        public static void UpdateLineNoforTest(string file_path, string lineno)
        {
            PdfDocument doc = PdfReader.Open(file_path);
            PdfDictionary.DictionaryElements docDictionary = doc.Info.Elements;
            if (docDictionary.ContainsKey("/LINE_NO"))
            {
                docDictionary.SetValue("/LINE_NO", new PdfSharp.Pdf.PdfString(lineno));
            }
            else
            {
                docDictionary.Add(new KeyValuePair<string, PdfItem>("/LINE_NO", new PdfSharp.Pdf.PdfString(lineno)));
            }
            doc.Save(file_path);
        }
        public static bool GetUserConfirmationforMumtipleLineNos(SPDF _sPDF)
        {
            List<SPDF> sPDFs_L = new List<SPDF>() { _sPDF };
            return GetUserConfirmationforMumtipleLineNos(sPDFs_L);
        }
        /// <summary>
        /// Only SPDFs with more than one line number count. If there are none, it returns false
        /// without showing anything. It returns true only when the user presses Yes.
        /// </summary>
        public static bool GetUserConfirmationforMumtipleLineNos(List<SPDF> sPDFs)
        {
            var sPDFs_L = sPDFs.Where(r => r.LINE_NOs.Count() > 1);
            if (sPDFs_L.Count() == 0) return false;
            string txt = "";
            if (sPDFs_L.Count() == 1)
            {
                // With exactly one such SPDF, its line numbers and Name_PDF2 are named; otherwise
                // only the first one's line numbers are shown as an example.
                txt = "Do you want to update element line numbers with [" + sPDFs_L.First().LINE_NO + "] for [" + sPDFs_L.First().Name_PDF2 + "]?";
            }
            else
            {
                txt = "Do you want to update element line numbers with mupliple ones such as [" + sPDFs_L.First().LINE_NO + "]?";
            }
            txt += "Not recommnded as multiple line numbers for elements.";
            var result = MessageBox.Show(txt, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes) return true;
            else return false;
        }

        /// <summary>
        /// Clears sReport, then sets LEVEL to "2" when DGN_TEMP holds a value other than empty or
        /// "N/A", and to "1" otherwise. It always flags the object for update. The callers in this
        /// file rely on sReport being null afterwards.
        /// </summary>
        public void DownGrade()
        {
            sReport = null;
            if (DGN_TEMP != "" && DGN_TEMP != "N/A")
                LEVEL = "2"; else LEVEL = "1";
            IsTobeUpdated = true;
        }

        /// <summary>
        /// Produces the UTF-16BE bytes of str, each widened to one char, after the two chars U+00FE
        /// and U+00FF, which are the big-endian byte order mark. Example: "A" gives bytes 00 41, so
        /// the result is U+00FE, U+00FF, U+0000, 'A'.
        /// </summary>
        static string EncodingforKorean(string str)
        {
            var be = Encoding.BigEndianUnicode;
            var bytearry = be.GetBytes(str);
            StringBuilder sb = new StringBuilder();
            sb.Append('þ');
            sb.Append('ÿ');
            for (var i = 0; i < bytearry.Length; i++)
            {
                sb.Append((char)bytearry[i]);

            }
            return sb.ToString();
        }

        /// <summary>
        /// Refreshes this object's flags and report from its own attributes. An empty report string
        /// or an invalid report leads to DownGrade. ISOSourceRep is replaced only when requested
        /// and stress is non-empty.
        /// </summary>
        public void ProcessSReport(string _northDir, bool isSaveISOSourceRep)
        {
            string stress = "";
            string iSODATASOURCE = "";
            string str_SReport = "";
            string iSOSource = "";
            bool isC2ISO = false, isSystemPDF = false, isValid = false;
            bool _IsISOSourceforMultiple = false;
            GetAttributsforsPDFViewer(ref stress, ref iSODATASOURCE, ref str_SReport, ref iSOSource, ref isC2ISO, ref isSystemPDF, ref _IsISOSourceforMultiple);
            IsC2ISO = isC2ISO;IsSystemsPDF = isSystemPDF;IsISOSourceforMultiple = _IsISOSourceforMultiple;
            if (isSaveISOSourceRep && stress != "")
            {
                ISOSourceRep = GetISOSourceRep(stress);
            }
            if (str_SReport != "")
            {
                sReport = new RalleTro.Tools.SReport(_northDir);
                sReport.Process(str_SReport, Name_sPDF2, FILE_ID, ref isValid);
                sReport.NODES_Continued = NODES_Continued;
                if (!isValid) { DownGrade(); }
            }
            else
            {
                sReport = null; DownGrade();
            }
        }
        /// <summary>
        /// Loads the whole file as UTF-8, and sets the type to the extension, upper-cased and
        /// without its dot, so "a.pcf" gives "PCF". A path without an extension gives an empty
        /// type.
        /// </summary>
        public void ReaadISOSourcefromTextFile(string path)
        {
            iSOSource = File.ReadAllText(path, Encoding.UTF8);
            iSOTYPE = Path.GetExtension(path).Replace(".", "").ToUpper();
        }
        public void SetISOType(string _iSOType)
        {
            iSOTYPE = _iSOType;
        }
        /// <summary>
        /// A null or empty list returns at once. Otherwise the work runs on the thread pool, and
        /// the returned task completes once every selected SPDF has been filled.
        /// </summary>
        public static async Task ReadsPDFsAsync(List<SPDF> sPDFs)
        {
            if (sPDFs == null || sPDFs.Count == 0) return;
            await Task.Run(() =>
            {
                // This is a deferred query evaluated by Parallel.ForEach. It selects items missing
                // either sGenM or sReport, and the loop body assigns to neither of them.
                var temp = sPDFs.Where(r => r.sGenM == null || r.sReport == null);
                // Each iteration assigns only to the sPDF it receives, copying the attributes read
                // into that object's fields.
                Parallel.ForEach(temp, sPDF =>
               {
                   string iSOSource = "";
                   string iSOTYPE = "";
                   string str_SReport = "";
                   string ORIREST = "";
                   string NODES_Continued_Str = "";
                   bool isC2ISO = false;
                   bool isSystemPDF = false;
                   string C2Input_Echo = "";
                   string Date_C2Input_Echo = "";
                   string STRESSFILE = "";
                   sPDF.GetAttributsforSGen(ref iSOSource, ref iSOTYPE, ref str_SReport, ref ORIREST, ref NODES_Continued_Str, ref isC2ISO, ref isSystemPDF, ref C2Input_Echo, ref Date_C2Input_Echo, ref STRESSFILE);
                   sPDF.IsC2ISO = isC2ISO; sPDF.IsSystemsPDF = isSystemPDF;
                   sPDF.NODES_Continued_Str = NODES_Continued_Str;
                   sPDF.iSOSource = iSOSource; sPDF.StrSReport = str_SReport; sPDF.iSOTYPE = iSOTYPE;
                   sPDF.ORIREST = ORIREST;
                   sPDF.C2Input_Echo = C2Input_Echo;
                   // Date_C2Input_Echo is set only when the text parses as a date; otherwise the
                   // previous value stays.
                   if (Date_C2Input_Echo.IsDataTime()) sPDF.Date_C2Input_Echo = Convert.ToDateTime(Date_C2Input_Echo);
                   sPDF.STRESSFILE = STRESSFILE;
               });
            });

        }

        /// <summary>
        /// For each SPDF, finds the nodes of its elements and updates the load rows at those nodes.
        /// ISONAME is always written. Line data is written for a single line number, or for several
        /// only when the flag is set. Where SPDFs share nodes, the later one in the list wins.
        /// </summary>
        public static void UpdateISONameandLINENOpersPDF(List<SPDF> sPDFs, List<LOADS_TBL> lOADS_TBLs, List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, bool isUpdateElementswithMulitpleLineNos)
        {
            foreach (var sPDF in sPDFs)
            {
                // Union removes duplicate nodes among element ends. Bend nodes added below may
                // repeat, which is harmless for the Contains test.
                var nODES = cII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_FROM)
                    .Union(cII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_TO)).ToList();
                // Elements are joined to bends by EL_BENDAUX equal to BEND_ID, so elements without
                // a matching bend add no bend nodes.
                var cII_BENDs = cII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID)
                    .Join(cII_BEND_TBLs, r1 => r1.EL_BENDAUX, r2 => r2.BEND_ID, (r1, r2) => new { BEND_NODE1 = r2.BEND_NODE1, BEND_NODE2 = r2.BEND_NODE2, BEND_NODE3 = r2.BEND_NODE3 });
                foreach (var cII_BEND_TBL in cII_BENDs)
                {
                    if (cII_BEND_TBL.BEND_NODE1 != 0) nODES.Add(cII_BEND_TBL.BEND_NODE1);
                    if (cII_BEND_TBL.BEND_NODE2 != 0) nODES.Add(cII_BEND_TBL.BEND_NODE2);
                    if (cII_BEND_TBL.BEND_NODE3 != 0) nODES.Add(cII_BEND_TBL.BEND_NODE3);
                }
                var lOADS_TBLs_L = lOADS_TBLs.Where(r => nODES.Contains(r.NODE));
                foreach (var lOADS_TBL in lOADS_TBLs_L)
                {
                    if (sPDF.LINE_NOs.Count == 1)
                    {
                        lOADS_TBL.LINENO = sPDF.LINE_NO;
                        // Every "N/A" inside the area and class text becomes "_" before being
                        // stored.
                        lOADS_TBL.LINEAREA = sPDF.LINE_AREA.Replace("N/A", "_");
                        lOADS_TBL.LINEPIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                    }
                    else if (sPDF.LINE_NOs.Count > 1)
                    {
                        if (isUpdateElementswithMulitpleLineNos)
                        {
                            lOADS_TBL.LINENO = sPDF.LINE_NO;
                            lOADS_TBL.LINEAREA = sPDF.LINE_AREA.Replace("N/A", "_");
                            lOADS_TBL.LINEPIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                        }
                    }
                    lOADS_TBL.ISONAME = sPDF.Name_sPDF2;
                }
            }
        }
        /// <summary>
        /// Splits the list on "|" and returns the entry with the largest OD_inch. Ties keep the
        /// first one. If no entry has a positive OD_inch, the input comes back unchanged.
        /// </summary>
        private static string GetMaxNPS(string nPS)
        {
            string maxNPS = nPS;
            string[] _nPSs = nPS.Split2("|");
            double maxOD = 0;
            if (_nPSs.Length > 0)
            {
                foreach (string x in _nPSs)
                {
                    if (x.OD_inch() > maxOD) { maxOD = x.OD_inch(); maxNPS = x; }
                }
            }
            return maxNPS;
        }

        /// <summary>
        /// To Check ID-Delimiter of name_sPDF2 is space or underscore based on accuracyPer percent of them
        /// SGen0101_16"-LA7D1B-1F0-SB1P_DA08-16_B.1165-6365 SHT 1 OF 18.pdf ==> ' ' 
        /// VSBD15035_DE0001061_4"-A2A-SP109-1FB_1590-65_9043-A00.VOL3 SHT 2 OF 10.pdf ==> '_'
        /// </summary>
        public static char GetDelimiterforID(List<SPDF> _sPDFs, double accuracyPer)
        {
            return GetDelimiterforID(_sPDFs.Select(r => r.Path_sPDF).ToList(), accuracyPer);
        }
        /// <summary>
        /// Returns ' ' only when either name pattern below reaches accuracyPer percent of the names
        /// kept; otherwise it returns '_'. Names containing "#" or "SYSTEM" are ignored, and an
        /// empty set gives '_'.
        /// </summary>
        public static char GetDelimiterforID(List<string> filePaths, double accuracyPer)
        {
            char IdDelimiter = '_';
            var names_ = filePaths.Select(r => Path.GetFileNameWithoutExtension(r).RemoveSeqNo().ToUpper()).Where(r => !r.Contains("#") && !r.Contains("SYSTEM")).ToList();
            if (names_.Count() > 0)
            {
                //VS_CB24761_4"-N01-CB-SB-142_16AC02-03_REV192_174 SHT 2 OF 28.pdf
                var splits = names_.Select(r => new { Parts = r.Split(new char[] { '_' }) }).Where(r => r.Parts.Count() == 2);
                // Both percentages in this test are taken against all kept names. With 10 names
                // and accuracyPer 80, at least 8 must split into exactly two parts. Of those, at
                // least 8 must also start their second part with a two-digit token before a space,
                // such as "12 SHT 1".
                if (Convert.ToDouble((splits.Count() * 100)) / Convert.ToDouble(names_.Count()) >= accuracyPer)
                {
                    var shts = splits.Select(r => new { ShtNo = r.Parts[1].Split(new char[] { ' ' }).First() }).Where(r => r.ShtNo.Length == 2 && r.ShtNo.IsNumeric());
                    if (Convert.ToDouble((shts.Count() * 100)) / Convert.ToDouble(names_.Count()) >= accuracyPer)
                    {
                        IdDelimiter = ' ';
                    }
                }
                if (IdDelimiter == '_')
                {
                    //VS_CB24265_20"-A1J-CB-SB-TG-CB13_11062-000-CP-1DD-1111-030
                    var splits2 = names_.Select(r => new { Parts = r.Split(new char[] { '_' }) }).Where(r => r.Parts.Count() > 2);
                    if (splits2.Count() > 0 && Convert.ToDouble((splits2.Count() * 100)) / Convert.ToDouble(names_.Count()) >= accuracyPer)
                    {
                        // The second pattern needs more than two underscore parts. Its third part
                        // must split on '-' into more than two pieces, and the last piece must
                        // begin with three numeric characters.
                        var shts = splits2.Select(r => new { Cnt = r.Parts[2].Split(new char[] { '-' }).Count(), ShtNo = r.Parts[2].Split(new char[] { '-' }).Last() }).Where(r => r.Cnt > 2 && r.ShtNo.Length >= 3 && r.ShtNo.Left(3).IsNumeric());
                        if (Convert.ToDouble((shts.Count() * 100)) / Convert.ToDouble(names_.Count()) >= accuracyPer)
                        {
                            IdDelimiter = ' ';
                        }
                    }
                }
            }
            return IdDelimiter;
        }
        /// <summary>
        /// With a space delimiter, the ID is the text before the first space. Otherwise it is the
        /// text before the first underscore, except that underscores in the leading size fractions
        /// 3_4, 1_2, 1-1_2 and 2-1_2 are first masked as '*' and restored afterwards.
        /// </summary>
        public static string GetNameID(string name_sPDF2, char IdDelimiter)
        {
            if (IdDelimiter == ' ')
                return name_sPDF2.Split(new char[] { IdDelimiter }).First();
            else
            {
                string temp = name_sPDF2;
                int len = temp.Length;
                // This branch applies to names with a numeric three-character prefix followed by
                // an underscore. The prefix underscore is masked too, and the fraction masking is
                // applied to the text after it.
                if (len > 4 && temp.Mid(4, 1) == "_" && temp.Left(3).IsNumeric())
                {
                    var temp_ = temp.Right(len - 4);
                    int len_ = temp_.Length;
                    if (temp_.StartsWith("3_4")) temp_ = "3*4" + temp_.Right(len_ - 3);
                    if (temp_.StartsWith("1_2")) temp_ = "1*2" + temp_.Right(len_ - 3);
                    if (temp_.StartsWith("1-1_2")) temp_ = "1-1*2" + temp_.Right(len_ - 5);
                    if (temp_.StartsWith("2-1_2")) temp_ = "2-1*2" + temp_.Right(len_ - 5);

                    temp = temp.Left(3) + "*" + temp_;
                }
                else
                {
                    // Example: "1-1_2\"-A1_B" becomes "1-1*2\"-A1_B". Its first part "1-1*2\"-A1"
                    // is then returned as "1-1_2\"-A1".
                    if (temp.StartsWith("3_4")) temp = "3*4" + temp.Right(len - 3);
                    if (temp.StartsWith("1_2")) temp = "1*2" + temp.Right(len - 3);
                    if (temp.StartsWith("1-1_2")) temp = "1-1*2" + temp.Right(len - 5);
                    if (temp.StartsWith("2-1_2")) temp = "2-1*2" + temp.Right(len - 5);
                }
                var temps = temp.Split(new char[] { '_' });
                // Any '*' already present in the name is also turned into '_' here.
                return temps[0].Replace("*", "_");
            }
        }

        /// <summary>
        /// Pairs the nth line number with the nth area, class and NPS, falling back to the last
        /// item when a list is shorter. An empty NPS list becomes "N/A". Example: "A1", "100|200",
        /// "C1|C2", "" gives "A1-100-C1-N/A|A1-200-C2-N/A".
        /// </summary>
        public static string GetLINENO5(string lINE_AREAs, string lINE_NOs, string lINE_CLASSs, string nPSs)
        {
            string LINENO5 = "";
            var lINE_AREA_L = lINE_AREAs.Split(new char[] { '|', ',' }).ToList();
            var lINE_CLASS_L = lINE_CLASSs.Split(new char[] { '|', ',' }).ToList();
            var nPS_L = (nPSs == "" ? "N/A" : nPSs).Split(new char[] { '|', ',' }).ToList();
            int n = -1;
            foreach (var lINE_NO in lINE_NOs.Split(new char[] { '|', ',' }))
            {
                n++;
                if (LINENO5 != "") LINENO5 = LINENO5 + "|";
                // A line number of "UNKNOWN" is expanded to "N/A-N/A", so its entry still has four
                // hyphen-joined parts.
                LINENO5 += (n < lINE_AREA_L.Count ? lINE_AREA_L[n] : lINE_AREA_L.Last()) + "-" + lINE_NO.Replace("UNKNOWN", "N/A-N/A") + "-" + (n < lINE_CLASS_L.Count ? lINE_CLASS_L[n] : lINE_CLASS_L.Last()) + "-" + (n < nPS_L.Count ? nPS_L[n] : nPS_L.Last());
            }
            // Entries are sorted with the default string ordering, so the same set of line numbers
            // gives the same text whatever order it came in.
            LINENO5 = String.Join("|", LINENO5.Split2("|").OrderBy(r => r));
            return LINENO5;
        }
        /// <summary>
        /// Removes spaces, upper-cases the input and splits it on ',' or '|', dropping empty
        /// entries. Each entry becomes AREA-NO-CLASS-NPS-DWG, with DWG always "N/A". Example:
        /// "a1-100-c1" with isAreaUsed true gives "A1-100-C1-N/A-N/A". Empty input returns "".
        /// </summary>
        public static string GetLINENO5(string fULL_LINE_NO, bool isAreaUsed, bool isPipeSpecUsed)
        {
            string LINE_AREA = "";
            string LINE_NO = "";
            string LINE_CLASS = "";
            string NPS = "", DWG_NO = "";
            var separers = new char[] { ',', '|' };
            List<string> Full_LINENOS = fULL_LINE_NO.Replace(" ", "").ToUpper().Split(separers, StringSplitOptions.RemoveEmptyEntries).ToList();
            string str_LINE_NO = "";
            foreach (var x in Full_LINENOS)
            {
                // Defaults are reset for each entry so that parts from a previous entry never
                // carry over.
                LINE_AREA = "N/A"; LINE_NO = "N/A"; LINE_CLASS = "N/A"; NPS = "N/A"; DWG_NO = "N/A";
                string[] LINE_NOS = x.Split2("-");
                if (str_LINE_NO != "") str_LINE_NO += "|";
                // Four or more pieces map in order to area, number, class and NPS; any further
                // pieces are ignored.
                if (LINE_NOS.Count() >= 4)
                {
                    LINE_AREA = LINE_NOS[0];
                    LINE_NO = LINE_NOS[1];
                    LINE_CLASS = LINE_NOS[2];
                    NPS = LINE_NOS[3];
                }
                else if (LINE_NOS.Count() == 3)
                {
                    // Three pieces are read as NO-CLASS-NPS only when the area is not used and the
                    // pipe spec is; otherwise they are read as AREA-NO-CLASS.
                    if (!isAreaUsed & isPipeSpecUsed)
                    {
                        LINE_NO = LINE_NOS[0];
                        LINE_CLASS = LINE_NOS[1];
                        NPS = LINE_NOS[2];
                    }
                    else
                    {
                        LINE_AREA = LINE_NOS[0];
                        LINE_NO = LINE_NOS[1];
                        LINE_CLASS = LINE_NOS[2];
                    }

                }
                else if (LINE_NOS.Count() == 2)
                {
                    LINE_NO = LINE_NOS[0];
                    LINE_CLASS = LINE_NOS[1];
                }
                else
                {
                    // A single piece fills both the line number and the class.
                    LINE_NO = LINE_NOS[0];
                    LINE_CLASS = LINE_NOS[0];
                }
                str_LINE_NO += LINE_AREA + "-" + LINE_NO + "-" + LINE_CLASS + "-" + NPS + "-" + DWG_NO;
            }
            return str_LINE_NO;
        }
    }
}
