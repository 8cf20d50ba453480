using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFtoImage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace RalleTro
{
    public partial class SPDF
    {
        #region Methods

        #region --> UpdateISONameandLINENOpersPDF, GetMaxNPS

        public static void UpdateISONameandLINENOpersPDF(List<SPDF> sPDFs, List<LOADS_TBL> lOADS_TBLs, List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, bool isUpdateElementswithMulitpleLineNos)
        {
            foreach (SPDF r in sPDFs)
            {                
                // Union removes duplicate node numbers shared by consecutive elements. Bend nodes
                // added below may still repeat, which is harmless because this list is only used
                // with Contains.
                List<int> nODES = (from r1 in cII_EL_TBLs where r1.EL_REF_FID == r.FILE_ID select r1.EL_FROM).Union<int>(from r1 in cII_EL_TBLs where r1.EL_REF_FID == r.FILE_ID select r1.EL_TO).ToList<int>();

                var rs = from r2 in cII_EL_TBLs
                         where r2.EL_REF_FID == r.FILE_ID
                         join r3 in cII_BEND_TBLs on r2.EL_BENDAUX equals r3.BEND_ID
                         select new { BEND_NODE1 = r3.BEND_NODE1, BEND_NODE2 = r3.BEND_NODE2, BEND_NODE3 = r3.BEND_NODE3 };

                foreach (var r2 in rs)
                {
                    // Zero means an unused bend node slot, so it is skipped to avoid matching
                    // loads on node 0.
                    if (r2.BEND_NODE1 != 0) nODES.Add(r2.BEND_NODE1);
                    if (r2.BEND_NODE2 != 0) nODES.Add(r2.BEND_NODE2);
                    if (r2.BEND_NODE3 != 0) nODES.Add(r2.BEND_NODE3);
                }

                // A load that sits on nodes of several drawings is overwritten by each one in
                // turn, so the last matching drawing in sPDFs wins.
                foreach (LOADS_TBL q in lOADS_TBLs.Where(r1 => nODES.Contains(r1.NODE)))
                {
                    // A drawing with exactly one line number always writes its line data to the
                    // loads. With several line numbers, the data is written only when the caller
                    // opts in. The ISO name is set in every case.
                    if (r.LINE_NOs.Count == 1)
                    {
                        q.LINENO = r.LINE_NO;
                        // "N/A" becomes "_" in the load record area and spec fields.
                        q.LINEAREA = r.LINE_AREA.Replace("N/A", "_");
                        q.LINEPIPESPEC = r.LINE_CLASS.Replace("N/A", "_");

                    }
                    else if (r.LINE_NOs.Count > 1)
                    {
                        if (isUpdateElementswithMulitpleLineNos)
                        {
                            q.LINENO = r.LINE_NO;
                            q.LINEAREA = r.LINE_AREA.Replace("N/A", "_");
                            q.LINEPIPESPEC = r.LINE_CLASS.Replace("N/A", "_");
                        }
                    }
                    q.ISONAME = r.Name_sPDF2;
                }
            }
        }
        /// <summary>
        /// Returns the entry of a '|' list with the largest OD_inch. If no entry has a positive OD,
        /// the whole input string is returned unchanged.
        /// </summary>
        private static string GetMaxNPS(string nPS)
        {
            string s5 = nPS;
            string[] s4 = nPS.Split2("|");
            double d1 = 0;
            if (s4.Length > 0)
            {
                foreach (string r in s4)
                {
                    if (r.OD_inch() > d1)
                    {
                        d1 = r.OD_inch();
                        s5 = r;
                    }
                }
            }

            return s5;
        }

        #endregion

        #region --> GetDelimiterforID

        public static char GetDelimiterforID(List<SPDF> _sPDFs, double accuracyPer)
        {
            List<string> filePaths = _sPDFs.Select(r => r.Path_sPDF).ToList();

            return GetDelimiterforID(filePaths, accuracyPer);
        }

        public static char GetDelimiterforID(List<string> filePaths, double accuracyPer)
        {
            char c = '_';

            // Sequence numbers are removed and names containing "#" or "SYSTEM" are ignored. All
            // later percentages divide by the count of names left here. If none are left, the
            // default '_' is returned.
            List<string> s2 = filePaths.Select(r => System.IO.Path.GetFileNameWithoutExtension(r).RemoveSeqNo().ToUpper()).Where(r => !r.Contains("#") & !r.Contains("SYSTEM")).ToList();

            if (s2.Count() > 0)
            {
                // A space is chosen as the delimiter when enough names have exactly two '_' parts
                // and the second part starts with a two-digit sheet number before the first space.
                var r3 = s2.Select(r => new { Parts = r.Split('_') }).Where(r => r.Parts.Count() == 2);

                // accuracyPer is a percentage from 0 to 100; e.g. 9 matches out of 10 names is 90,
                // which passes an accuracyPer of 90.
                if (((Convert.ToDouble(r3.Count() * 100) / Convert.ToDouble(s2.Count)) >= accuracyPer))
                {
                    var r2 = r3.Select(r => new { ShtNo = r.Parts[1].Split(' ').First() }).Where(r => r.ShtNo.Length == 2 && r.ShtNo.IsNumeric());
                    if ((Convert.ToDouble(r2.Count() * 100) / Convert.ToDouble(s2.Count)) >= accuracyPer)
                    {
                        c = ' ';
                    }
                }

                if (c == '_')
                {
                    // Second test, for names with more than two '_' parts: the third part must
                    // have at least three '-' pieces, and its last piece must start with three
                    // digits.
                    var r4 = s2.Select(r => new { Parts = r.Split('_') }).Where(r => r.Parts.Count() > 2);

                    if (r4.Count() > 0 && ((Convert.ToDouble(r4.Count() * 100) / Convert.ToDouble(s2.Count())) >= accuracyPer))
                    {
                        var r2 = r4.Select(r => new { Cnt = r.Parts[2].Split('-').Count(), ShtNo = r.Parts[2].Split('-').Last() }).Where(r => r.Cnt > 2 && r.ShtNo.Length >= 3 && r.ShtNo.Left(3).IsNumeric());
                        if ((Convert.ToDouble(r2.Count() * 100) / Convert.ToDouble(s2.Count())) >= accuracyPer)
                        {
                            c = ' ';
                        }
                    }
                }
            }
            return c;
        }
        #endregion

        #region --> GetNameID
        public static string GetNameID(string name_sPDF2, char IdDelimiter)
        {
            // With a space delimiter the ID is everything before the first space; the fraction
            // masking below is only needed for '_'.
            if (IdDelimiter == ' ')
            {
                return name_sPDF2.Split(IdDelimiter).First();
            }

            string s2 = name_sPDF2;
            int n = s2.Length;

            // Handles names that start with a three-digit prefix and an underscore at index 4, so
            // that prefix is kept when the name is later split on '_'.
            if (n > 4 && s2.Mid(4, 1) == "_" && s2.Left(3).IsNumeric())
            {
                string s3 = s2.Right(n - 4);
                int n1 = s3.Length;
                // Fractional sizes such as 3_4 or 1-1_2 contain an underscore. It is masked as '*'
                // so that the split below does not cut the size, and line 164 turns it back into
                // '_'.
                if (s3.StartsWith("3_4")) s3 = "3*4" + s3.Right(n1 - 3);
                if (s3.StartsWith("1_2")) s3 = "1*2" + s3.Right(n1 - 3);
                if (s3.StartsWith("1-1_2")) s3 = "1-1*2" + s3.Right(n1 - 5);
                if (s3.StartsWith("2-1_2")) s3 = "2-1*2" + s3.Right(n1 - 5);

                // The prefix is joined with '*' rather than '_', so the first split segment keeps
                // both the prefix and the size; e.g. "123_3_4_X" keeps "123_3_4" with the
                // underscores restored.
                s2 = s2.Left(3) + "*" + s3;
            }
            else
            {
                if (s2.StartsWith("3_4")) s2 = "3*4" + s2.Right(n - 3);
                if (s2.StartsWith("1_2")) s2 = "1*2" + s2.Right(n - 3);
                if (s2.StartsWith("1-1_2")) s2 = "1-1*2" + s2.Right(n - 5);
                if (s2.StartsWith("2-1_2")) s2 = "2-1*2" + s2.Right(n - 5);
            }

            string[] s = s2.Split('_');
            return s[0].Replace("*", "_");

        }
        #endregion

        #region --> GetLINENO5, GetFullLineNos, GetLineNosAndAreas

        public static string GetLINENO5(string lINE_AREAs, string lINE_NOs, string lINE_CLASSs, string nPSs)
        {
            string iD = "";

            List<string> s2 = lINE_AREAs.Split('|', ',').ToList();
            // '-' inside a pipe class becomes '^' so that the class does not add extra fields when
            // this ID is later split on '-'.
            List<string> s3 = lINE_CLASSs.Replace('-', '^').Split('|', ',').ToList();
            // An empty NPS list is treated as a single "N/A" so that s4.Last() below always has an
            // element.
            List<string> s4 = (nPSs == "" ? "N/A" : nPSs).Split('|', ',').ToList();

            int n1 = -1;
            foreach (string s in lINE_NOs.Split('|', ','))
            {
                n1 += 1;
                if (iD != "") iD += "|";
                // When the area, class or NPS lists are shorter than the line list, the last entry
                // is reused for the remaining lines. "UNKNOWN" is widened to two N/A fields so the
                // ID keeps its four-field shape.
                iD += (n1 < s2.Count ? s2[n1] : s2.Last()) + "-" + s.Replace("UNKNOWN", "N/A-N/A") + "-" + (n1 < s3.Count ? s3[n1] : s3.Last()) + "-" + (n1 < s4.Count ? s4[n1] : s4.Last()); 
            }

            // Entries are sorted so that the same set of lines always gives the same ID, whatever
            // the input order.
            iD = string.Join("|", iD.Split2("|").OrderBy(r => r));

            return iD;
        }
        public static string GetLINENO5(string fULL_LINE_NO, bool isAreaUsed, bool isPipeSpecUsed)
        {
            string s1 = "";
            string s2 = "";
            string s3 = "";
            string s4 = "";
            string s5 = "";
            List<string> s10 = fULL_LINE_NO.Replace(" ", "").ToUpper().Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            string s11 = "";
            int n1 = 0;
            foreach (string s12 in s10)
            {
                n1++;
                s1 = "N/A";
                s2 = "N/A";
                s3 = "N/A";
                s4 = "N/A";
                s5 = "N/A";
                string[] s13 = s12.Split2("-");
                if (s11 != "")
                    s11 += "|";
                // A record is area-number-number-spec. With three parts, the flags decide whether
                // the area or the spec is missing. With one part, it fills both number fields. The
                // fifth field is always "N/A".
                if (s13.Count() >= 4)
                {
                    s1 = s13[0];
                    s2 = s13[1];
                    s3 = s13[2];
                    s4 = s13[3];
                }
                else if (s13.Count() == 3)
                {
                    if (!isAreaUsed & isPipeSpecUsed)
                    {
                        s2 = s13[0];
                        s3 = s13[1];
                        s4 = s13[2];
                    }
                    else
                    {
                        s1 = s13[0];
                        s2 = s13[1];
                        s3 = s13[2];
                    }
                }
                else if (s13.Count() == 2)
                {
                    s2 = s13[0];
                    s3 = s13[1];
                }
                else
                {
                    s2 = s13[0];
                    s3 = s13[0];
                }
                s11 = s11 + s1 + "-" + s2 + "-" + s3 + "-" + s4 + "-" + s5;
            }
            return s11;
        }
        public static string GetFullLineNos(string lINE_NO, string lINE_AREA, string lINE_PIPESPEC, bool isAreaUsed, bool isPipeSpecUsed)
        {
            string fULL_LINE_NO = "";

            // With neither area nor spec in use, only the separator changes from '|' to ','; the
            // other branches pair each line with its area or spec by position.
            if (isAreaUsed == false && isPipeSpecUsed == false)
            {
                fULL_LINE_NO = lINE_NO.Replace("|", ",");
            }
            else if (isAreaUsed == true && isPipeSpecUsed == false)
            {
                var d1 = lINE_AREA.Split('|', ',').ToList();

                int n2 = -1;
                foreach (string r in (lINE_NO).Split('|', ',').ToList())
                {
                    n2 += 1;
                    if (fULL_LINE_NO != "") fULL_LINE_NO += ",";
                    fULL_LINE_NO += (n2 < d1.Count ? d1[n2] : d1.Last()) + "-" + r;
                }
            }
            else if (isAreaUsed == false & isPipeSpecUsed == true)
            {
                var d3 = lINE_PIPESPEC.Split('|', ',').ToList();

                int n2 = -1;
                foreach (string r in (lINE_NO).Split('|', ',').ToList())
                {
                    n2 += 1;
                    if (fULL_LINE_NO != "") fULL_LINE_NO += ",";
                    fULL_LINE_NO += r + "-" + (n2 < d3.Count ? d3[n2] : d3.Last());
                }
            }
            else
            {
                var d1 = lINE_AREA.Split('|', ',').ToList();
                var d3 = lINE_PIPESPEC.Split('|', ',').ToList();

                int n2 = -1;
                foreach (string r in (lINE_NO).Split('|', ',').ToList())
                {
                    n2 += 1;
                    if (fULL_LINE_NO != "") fULL_LINE_NO += ",";
                    fULL_LINE_NO += (n2 < d1.Count ? d1[n2] : d1.Last()) + "-" + r + "-" + (n2 < d3.Count ? d3[n2] : d3.Last());
                }
            }

            // Duplicates are dropped and entries sorted. Runs of N/A fields then collapse step by
            // step, so "N/A-N/A-N/A" becomes "N/A".
            return string.Join(",", fULL_LINE_NO.Split2(",").Distinct().OrderBy(r => r)).Replace("N/A-N/A-N/A", "N/A-N/A").Replace("N/A-N/A", "N/A");
        }
        public static void GetLineNosAndAreas(string fULL_LINE_NO, ref string lINE_NO, ref string lINE_AREA, ref string lINE_CLASS, bool isAreaUsed)
        {
            lINE_NO = "";
            lINE_AREA = "";
            lINE_CLASS = "";

            var s10 = fULL_LINE_NO.Replace(" ", "").ToUpper().Split2(",").Distinct().OrderBy(r => r);

            foreach (string s12 in s10)
            {
                if (lINE_AREA != "") lINE_AREA += "|";
                if (lINE_NO != "") lINE_NO += "|";
                if (lINE_CLASS != "") lINE_CLASS += "|";

                string[] s13 = s12.Split2("-");

                // This is the inverse of GetFullLineNos: a line number takes two '-' fields, and a
                // single field is doubled to fill both. Inputs with zero parts add only
                // separators.
                if (s13.Count() >= 4)
                {
                    lINE_AREA += s13[0];
                    lINE_NO += s13[1] + "-" + s13[2];
                    lINE_CLASS += s13[3];
                }
                else if (s13.Count() == 3 & isAreaUsed)
                {
                    lINE_AREA += s13[0];
                    lINE_NO += s13[1] + "-" + s13[2];
                    lINE_CLASS += "N/A";
                }
                else if (s13.Count() == 3 & !isAreaUsed)
                {
                    lINE_AREA += "N/A";
                    lINE_NO += s13[0] + "-" + s13[1];
                    lINE_CLASS += s13[2];
                }
                else if (s13.Count() == 2)
                {
                    lINE_AREA += "N/A";
                    lINE_NO += s13[0] + "-" + s13[1];
                    lINE_CLASS += "N/A";
                }
                else if (s13.Count() == 1)
                {
                    lINE_AREA += "N/A";
                    lINE_NO += s13[0] + "-" + s13[0];
                    lINE_CLASS += "N/A";
                }
            }
        }

        #endregion

        #region --> MergePDFsintoPDF, ShowMessageforIsISOforMultiple

        public static void MergePDFsintoPDF(string path_PDF, List<string> pdfs)
        {
            try
            {
                // A blank PDF is created first so that the file exists and can be opened for
                // modification. Its placeholder page is removed at the end, but only if at least
                // one page was added.
                CreateBlnksPDF(path_PDF);

                PdfDocument mergedPDF = PdfReader.Open(path_PDF);

                foreach (string r in pdfs)
                {
                    // Import mode is needed so that pages can be added to another document.
                    PdfDocument doc = PdfReader.Open(r, PdfDocumentOpenMode.Import);
                    // Only the last page of each source is taken. Portrait pages are rotated 270
                    // degrees so the merged file is all landscape.
                    PdfPage pg = doc.Pages[doc.PageCount - 1];
                    if (pg.Height > pg.Width) pg.Rotate = 270;
                    mergedPDF.AddPage(pg);
                    doc.Dispose();
                }
                if (mergedPDF.Pages.Count > 1)
                {
                    mergedPDF.Pages.RemoveAt(0);
                }
                mergedPDF.Save(path_PDF);
                mergedPDF.Dispose();

                string s = "Merging sPDFs is completed";
                s += "\r\nDo you want to open the PDF by using default software in your computer?";
                MessageBoxResult option = MessageBox.Show(s, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (option == MessageBoxResult.OK) Process.Start(path_PDF);
            }
            catch
            {
                string s = "Selected sPDF seems to have been locked by security software.";
                s += "\r\nContact Lead Stress Engineer.";
                System.Windows.MessageBox.Show(s, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }
        public static void UpdateIsISOforMultiple(List<SPDF> _sPDFs)
        {
            int r2_1A = 0;

            // The pairwise join with FILE_ID a < b yields each source once per extra drawing that
            // shares it, so Distinct below is needed to list each group only once.
            var r4_1A = from a in _sPDFs.Where(r => r.IsWithISOSource).SelectMany(r1 => _sPDFs.Where(r => r.IsWithISOSource), (r1, r2) => new { r1, r2 })
                        where a.r1.ISOSource == a.r2.ISOSource && a.r1.FILE_ID < a.r2.FILE_ID
                        select a.r1.ISOSource;

            if (r4_1A.Count() > 0)
            {
                string s1 = "There are some cases of same iso sources (IDF/PCF) as follows.";

                foreach (string s2 in r4_1A.Distinct())
                {
                    r2_1A += 1;

                    var r3_1A = _sPDFs.Where(r => r.ISOSource == s2);

                    // Whether the group shows sPDF names or PDF names depends only on the first
                    // member.
                    if (r3_1A.First().name_sPDF2 != "Not Created")
                    {
                        s1 += "\r\n" + string.Format("Group-{0}:\r\n(", r2_1A) + string.Join(", ", r3_1A.Select(r => r.Name_sPDF2)) + ")";
                    }
                    else
                    {
                        s1 += "\r\n" + string.Format("Group-{0}:\r\n(", r2_1A) + string.Join(", ", r3_1A.Select(r => r.Name_PDF2)) + ")";
                    }

                    foreach (SPDF r3 in r3_1A)
                    {
                        r3.IsISOSourceforMultiple = true;
                    }
                }

                MessageBox.Show(s1, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public static void ShowMessageforIsISOforMultiple(List<string> ISOsofISOSourceforMultiple, List<string> ISOsofISOSourceforMultipleofNEW = null)
        {
            string s = "";

            if (ISOsofISOSourceforMultipleofNEW == null)
            {
                List<string> s2 = ISOsofISOSourceforMultiple;
                s = $"There are [{s2.Count()}] sPDFs which were created with [Auto Break] option by Piping Design.";
                s += "\r\nThese sPDFs have restrictions for 3D CAD model comparison with other sPDFs.";
                // Names are listed only for 10 items or fewer, so the message box stays readable.
                if (!(s2.Count() > 10))
                {
                    s += "\r\n" + string.Join("\r\n", s2.OrderBy(r => r).ToList());
                }
            }
            else
            {
                List<string> s3 = ISOsofISOSourceforMultipleofNEW;
                if (ISOsofISOSourceforMultiple != null && ISOsofISOSourceforMultiple.Count() > 0)
                {
                    // This adds to the caller's list in place, because s3 refers to the same list
                    // until Distinct creates a new one.
                    s3.AddRange(ISOsofISOSourceforMultiple);
                }
                s3 = s3.Distinct().OrderBy(r => r).ToList();
                s = $"There are [{s3.Count()}] new sPDFs which were cerated with [Auto Break] option by Piping Design.";
                s += "\r\nThese sPDFs have restrictions for recognizing stress system automatically per its model.";
                if (!(s3.Count() > 10))
                {
                    s += "\r\n" + string.Join("\r\n", s3.OrderBy(r => r).ToList());
                }
            }
            MessageBox.Show(s, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        #region --> GetISOSourceRep, ReturnCorruptedPDFs, GetMinNodebyProcessSReport

        public static string GetISOSourceRep(string iSOSource)
        {
            if (iSOSource == "") { return ""; }

            string[] s10 = iSOSource.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (s10.Length == 1)
            {
                s10 = iSOSource.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            }

            int n1 = s10.Length;
            int n2 = s10.Select(r => r.Length).Sum();

            // Samples the lines at one third and two thirds of the text, plus the line count and
            // total character length, as a short key for comparing sources; with 3 lines the picks
            // are s10[1] and s10[2].
            return $"{n1}_{n2}_{s10[n1 / 3]}_{n2}_{s10[2 * n1 / 3]}";

        }
        public static List<string> ReturnCorruptedPDFs(List<string> filePaths)
        {

            List<string> curruptedPDFs = new List<string>();

            PdfDocument doc = new PdfDocument();

            foreach (string r in filePaths)
            {
                try
                {
                    // A file counts as damaged if PdfReader cannot open it for any reason.
                    doc = PdfReader.Open(r);
                    doc.Close();
                }
                catch
                {
                    curruptedPDFs.Add(r);
                }
            }

            return curruptedPDFs;
        }
        public static void GetMinNodebyProcessSReport(List<SPDF> sPDFs)
        {
            foreach (SPDF r in sPDFs)
            {
                // Only drawings with LEVEL above 2 get a minimum node. The report is built once
                // and cached in sReport, so later calls skip parsing.
                if (r.LEVEL.ToInt32() > 2)
                {
                    if (r.sReport == null)
                    {
                        string iSOSource = "";
                        string iSOSourceMax = "";
                        string fileContent = "";
                        string oRIREST = "";
                        bool isC2ISO = false;
                        bool iS_SYSTEM = false;
                        bool IS_B31 = false;
                        bool isISOSourceforMultiple = false;


                        r.GetAttributsforsPDFViewer(ref iSOSource, ref iSOSourceMax, ref fileContent, ref oRIREST, ref isC2ISO, ref iS_SYSTEM, ref isISOSourceforMultiple);

                        r.IsC2ISO = isC2ISO;
                        r.IsSystemsPDF = iS_SYSTEM;
                        r.ORIREST = oRIREST;
                        r.IsISOSourceforMultiple = isISOSourceforMultiple;
                        // The source key is only computed for sources shared by several drawings.
                        if (isISOSourceforMultiple) { r.ISOSourceRep = SPDF.GetISOSourceRep(iSOSource); }

                        r.sReport = new SReport(r.NorthDir);
                        r.sReport.Process(fileContent, r.Name_sPDF2, r.FILE_ID, ref IS_B31, false);
                        r.sReport.NODES_Continued = r.NODES_Continued;
                    }

                    r.MinNodeNo = CII_EL_TBL.GetMinNodeNo(r.sReport.CII_EL_TBLs);
                }
            }
        }
        #endregion

        #endregion

    }
}
