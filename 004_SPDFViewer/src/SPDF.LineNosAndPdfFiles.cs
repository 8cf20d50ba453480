/*
 * Converts pipe-line identifiers between a split form (line numbers, areas and pipe specs kept
 * apart) and a combined comma list, and runs PDF file tasks for the viewer. GetFullLineNos builds
 * the combined, sorted and de-duplicated list, and GetLineNosAndAreas takes such a list apart
 * again into pipe-separated line number, area and class strings. The static PDF routines use
 * PdfSharp to merge, count, test and split files, Spire to resave small files at PDF 1.5, and
 * Syncfusion to write one-page temp copies cached in tmpPath1 and tmpPath2. Results and problems
 * are reported to the user through WPF message boxes rather than returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.IO;
using System.Windows;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Windows.PdfViewer;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfPage = PdfSharp.Pdf.PdfPage;
using PdfReader = PdfSharp.Pdf.IO.PdfReader;

namespace SPDFViewer
{
    public partial class SPDF
    {
        public static MyPrograms MyProgram = MyPrograms.SPDFView;

        //MarkupKeys
        public static List<string> MarkupNameKeys = new List<string>() { "DSGN_PARA", "DISP_", "SUPP_LOAD_", "NODE_", "REST_NOTE_", "SPRG_", "SUPP_SYMB_", "SREPORT_" };

        //ver.
        public static string ThisVer = "V2.48";

        //DownLevel
        public static bool IssPDF_DownLevel = false;

        private static char idDelimiter = '_';

        #region Full-Line-No Functions

        /// <summary>
        /// Pairs the j-th line number with the j-th area and/or pipe spec, reusing the last entry
        /// when those lists are shorter. Example with both flags: lINE_NO "100|200", lINE_AREA
        /// "A1", lINE_PIPESPEC "X|Y" gives "A1-100-X,A1-200-Y".
        /// </summary>
        public static string GetFullLineNos(string lINE_NO, string lINE_AREA, string lINE_PIPESPEC, bool isAreaUsed, bool isPipeSpecUsed)
        {
            string _LINE_NO = "";

            if (!isAreaUsed && !isPipeSpecUsed)
            {
                // With neither flag the parts are only re-separated by commas; the final step
                // still sorts and de-duplicates them.
                _LINE_NO = lINE_NO.Replace("|", ",");
            }
            else if (isAreaUsed && !isPipeSpecUsed)
            {
                // Splitting on both '|' and ',' accepts either separator. Split returns at least
                // one element, so Last() below always has an entry to reuse.
                var _AreaList = lINE_AREA.Split(new char[] { '|', ',' }).ToList();
                int j = -1;
                foreach (var item in lINE_NO.Split(new char[] { '|', ',' }))
                {
                    j++;
                    // The comma goes in before every item except the first, so the string never
                    // starts with a separator.
                    if (_LINE_NO != "") _LINE_NO += ",";
                    _LINE_NO += (j < _AreaList.Count ? _AreaList[j] : _AreaList.Last()) + "-" + item;
                }
            }
            else if (!isAreaUsed && isPipeSpecUsed)
            {
                var _PipeSpecList = lINE_PIPESPEC.Split(new char[] { '|', ',' }).ToList();
                int j = -1;
                foreach (var item in lINE_NO.Split(new char[] { '|', ',' }))
                {
                    j++;
                    if (_LINE_NO != "") _LINE_NO += ",";
                    _LINE_NO += item + "-" + (j < _PipeSpecList.Count ? _PipeSpecList[j] : _PipeSpecList.Last());
                }
            }
            else
            {
                var _AreaList = lINE_AREA.Split(new char[] { '|', ',' }).ToList();
                var _PipeSpecList = lINE_PIPESPEC.Split(new char[] { '|', ',' }).ToList();
                int j = -1;
                foreach (var item in lINE_NO.Split(new char[] { '|', ',' }))
                {
                    j++;
                    if (_LINE_NO != "") _LINE_NO += ",";
                    _LINE_NO += (j < _AreaList.Count ? _AreaList[j] : _AreaList.Last()) + "-" + item + "-" +
                                (j < _PipeSpecList.Count ? _PipeSpecList[j] : _PipeSpecList.Last());
                }
            }

            // Each entry is de-duplicated and sorted, then runs of N/A collapse: "N/A-N/A-N/A"
            // becomes "N/A-N/A" and then "N/A", and "N/A-N/A-X" becomes "N/A-X".
            return string.Join(",", _LINE_NO.Split2(",").Distinct().OrderBy(r => r)).
                           Replace("N/A-N/A-N/A", "N/A-N/A").Replace("N/A-N/A", "N/A");
        }

        /// <summary>
        /// Spaces are removed and text is upper-cased before splitting, so "a1-100-200-x,
        /// A1-100-200-X" gives one entry. Each entry is read by its dash-separated part count, and
        /// missing area or class parts are filled with "N/A". All three outputs are cleared first
        /// and stay aligned entry by entry.
        /// </summary>
        public static void GetLineNosAndAreas(string fULL_LINE_NO, ref string lINE_NO, ref string lINE_AREA, ref string lINE_CLASS, bool isAreaUsed)
        {
            lINE_NO = "";
            lINE_AREA = "";
            lINE_CLASS = "";
            var FLineNos = fULL_LINE_NO.Replace(" ", "").ToUpper().Split2(",").Distinct().ToList().OrderBy(r => r);
            foreach (var item in FLineNos)
            {
                if (lINE_AREA != "") lINE_AREA += "|";
                if (lINE_NO != "") lINE_NO += "|";
                if (lINE_CLASS != "") lINE_CLASS += "|";
                var _fulls = item.Split2("-");
                // Four or more parts are read as area, two-part line number, class. Example:
                // "A1-100-200-X" gives area A1, line "100-200", class X. Parts after the fourth
                // are ignored.
                if (_fulls.Count() >= 4)
                {
                    lINE_AREA += _fulls[0];
                    lINE_NO += _fulls[1] + "-" + _fulls[2];
                    lINE_CLASS += _fulls[3];
                }
                else if (_fulls.Count() == 3 & isAreaUsed)
                {
                    lINE_AREA += _fulls[0];
                    lINE_NO += _fulls[1] + "-" + _fulls[2];
                    lINE_CLASS += "N/A";
                }
                else if (_fulls.Count() == 3 && !isAreaUsed)
                {
                    lINE_AREA += "N/A";
                    lINE_NO += _fulls[0] + "-" + _fulls[1];
                    lINE_CLASS += _fulls[2];
                }
                else if (_fulls.Count() == 2)
                {
                    lINE_AREA += "N/A";
                    lINE_NO += _fulls[0] + "-" + _fulls[1];
                    lINE_CLASS += "N/A";
                }
                else if (_fulls.Count() == 1)
                {
                    lINE_AREA += "N/A";
                    // A single part is doubled to keep the two-part shape, so "100" becomes
                    // "100-100".
                    lINE_NO += _fulls[0] + "-" + _fulls[0];
                    lINE_CLASS += "N/A";
                }
            }
        }

        #endregion

        #region PDF Handling

        /// <summary>
        /// The file at path_PDF is created first so that PdfReader.Open has something to open. Then
        /// only the last page of each input is appended, and the result is saved back to path_PDF.
        /// Any exception, including one from opening the result afterwards, ends in the same
        /// warning message.
        /// </summary>
        public static void MergePDFsintoPDF(string path_PDF, List<string> pdfs)
        {
            try
            {
                CreateBlnksPDF(path_PDF);

                PdfDocument outPDF = PdfReader.Open(path_PDF);
                foreach (string item in pdfs)
                {
                    // PdfSharp needs Import mode to copy a page into another document.
                    PdfDocument inputDocument2 = PdfReader.Open(item, PdfDocumentOpenMode.Import);
                    PdfPage page_1 = inputDocument2.Pages[inputDocument2.PageCount - 1];

                    //PageSize Fit into Landscape
                    if (page_1.Height > page_1.Width) page_1.Rotate = 270;

                    outPDF.AddPage(page_1);
                    inputDocument2.Dispose();
                }

                //Remove Detaul blnk page
                if (outPDF.Pages.Count > 1)
                {
                    // Removes the page that came from the starting file. When no input was
                    // appended, that page is kept so the saved file is not empty.
                    outPDF.Pages.RemoveAt(0);
                }

                outPDF.Save(path_PDF);
                outPDF.Dispose();

                var msg = "Merging sPDFs is completed";
                msg += "\r\nDo you want to open the PDF by using default software in your computer?";
                var rslt = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel,
                                                    MessageBoxImage.Question);
                if (rslt == MessageBoxResult.OK)
                    System.Diagnostics.Process.Start(path_PDF);
            }
            catch
            {
                var msg = "Selected sPDF seems to have been locked by security software.";
                msg += "\r\nContact Lead Stress Engineer.";
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }

        /// <summary>
        /// Flags every SPDF that shares its ISOSource with another and lists each such group in one
        /// warning. The self-join keeps pairs with equal sources and r1.FILE_ID &lt; r2.FILE_ID. A
        /// source used by three files therefore appears three times (pairs 1-2, 1-3, 2-3), which is
        /// why the loop uses Distinct.
        /// </summary>
        public static void UpdateIsISOforMultiple(List<SPDF> _sPDFs)
        {
            //CHECK ISO OR IDF by using ISO_Source from SPDFs
            int grpID = 0;
            var dupISOs = from a in from r1 in _sPDFs.Where(r => r.IsWithISOSource)
                                    from r2 in _sPDFs.Where(r => r.IsWithISOSource)
                                    select new { r1, r2 }
                          where a.r1.ISOSource == a.r2.ISOSource && a.r1.FILE_ID < a.r2.FILE_ID
                          select a.r1.ISOSource;
            if (dupISOs.Count() > 0)
            {
                var msg = "There are some cases of same iso sources (IDF/PCF) as follows.";
                foreach (var r5 in dupISOs.Distinct())
                {
                    grpID++;
                    var dups = _sPDFs.Where(r => r.ISOSource == r5);
                    // The group's first member decides which name is listed for the whole group:
                    // sPDF names unless that member's name_sPDF2 is "Not Created", otherwise PDF
                    // names.
                    if (dups.First().name_sPDF2 != "Not Created")
                    {
                        msg += "\r\n" + string.Format("Group-{0}:\r\n(", grpID) + string.Join(", ", dups.Select(r => r.Name_sPDF2)) + ")";
                    }
                    else
                    {
                        msg += "\r\n" + string.Format("Group-{0}:\r\n(", grpID) + string.Join(", ", dups.Select(r => r.Name_PDF2)) + ")";
                    }

                    foreach (var item in dups)
                    {
                        item.IsISOSourceforMultiple = true;
                    }
                }
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// When the count of new files is non-zero, only that count is shown and the first argument
        /// is ignored.
        /// </summary>
        public static void ShowMessageforIsISOforMultiple(int cntISOsofISOSourceforMultiple, int cntISOsofISOSourceforMultipleofNEW = 0)
        {
            var msg = "";
            if (cntISOsofISOSourceforMultipleofNEW == 0)
            {
                msg = string.Format("There are [{0}] sPDFs which were crated with [Auto Break] option by Piping Design.", cntISOsofISOSourceforMultiple);
                msg += "\r\nThese sPDFs have restrictions for 3D CAD model comparison with other sPDFs.";
            }
            else
            {
                msg = string.Format("There are [{0}] new sPDFs which were crated with [Auto Break] option by Piping Design.", cntISOsofISOSourceforMultipleofNEW);
                msg += "\r\nThese sPDFs have restrictions for recognizing stress system automatically per its model.";
            }

            MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static string GetISOSourceRep(string iSOSource)
        {
            if (iSOSource == "")
            {
                return "";
            }
            else
            {
                var lines = iSOSource.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                if (lines.Length == 1)
                {
                    lines = iSOSource.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                }
                int lineLen = lines.Length;
                int iSOSourceLen = lines.Select(r => r.Length).Sum();
                return string.Format("{0}_{1}_{2}_{3}_{4}",
                                    lineLen, iSOSourceLen, lines[lineLen / 3], iSOSourceLen, lines[lineLen * 2 / 3]);
            }
        }

        /// <summary>
        /// Returns, in input order, the paths that PdfSharp fails to open. Any exception counts as
        /// corrupted.
        /// </summary>
        public static List<string> ReturnCorruptedPDFs(List<string> filePaths)
        {
            List<string> filePaths2 = new List<string>();
            var pdfdoc = new PdfDocument();
            foreach (var item in filePaths)
            {
                try
                {
                    pdfdoc = PdfReader.Open(item);
                    pdfdoc.Close();
                }
                catch
                {
                    filePaths2.Add(item);
                }
            }
            return filePaths2;
        }

        /// <summary>
        /// Rewrites each file of 10 pages or fewer in place as PDF 1.5. Files with more than 10
        /// pages, and files that throw while loading or saving, are returned instead and left
        /// unchanged.
        /// </summary>
        public static List<string> UpdateperSpire(List<string> filePaths)
        {
            var downLevelFiles = new List<string>();
            foreach (var item in filePaths)
            {
                try
                {
                    Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument(item);
                    if (doc.Pages.Count > 10)
                    {
                        downLevelFiles.Add(item);
                    }
                    else
                    {
                        doc.FileInfo.Version = Spire.Pdf.PdfVersion.Version1_5;
                        doc.SaveToFile(item, Spire.Pdf.FileFormat.PDF);
                    }
                    doc.Close();
                }
                catch
                {
                    downLevelFiles.Add(item);
                }
            }
            return downLevelFiles;
        }

        /// <summary>
        /// For each SPDF above LEVEL 2, builds its SReport once and then sets MinNodeNo from the
        /// report's element tables. An existing sReport is reused as it is, so the attributes below
        /// are read only on the first build. MinNodeNo is recomputed on every call.
        /// </summary>
        public static void GetMinNodebyProcessSReport(List<SPDF> sPDFs)
        {
            foreach (var spdf in sPDFs)
            {
                //MinNode
                if (spdf.LEVEL.ToInt32() > 2)
                {
                    if (spdf.sReport == null)
                    {
                        string _ISOSource = "";
                        string _PipeSpecs = "";
                        string _UCSs = "";
                        string _ORIREST = "";
                        bool _IsC2ISO = false;
                        bool _IsSystemsPDF = false;
                        bool _IsISOSourceforMultiple = false;
                        spdf.GetAttributsforsPDFViewer(ref _ISOSource, ref _PipeSpecs, ref _UCSs, ref _ORIREST,
                                                       ref _IsC2ISO, ref _IsSystemsPDF, ref _IsISOSourceforMultiple);
                        spdf.IsC2ISO = _IsC2ISO;
                        spdf.IsSystemsPDF = _IsSystemsPDF;
                        spdf.ORIREST = _ORIREST;

                        spdf.IsISOSourceforMultiple = _IsISOSourceforMultiple;
                        // ISOSourceRep is only computed for sources shared by several sPDFs, where
                        // it tells their iso sources apart.
                        if (_IsISOSourceforMultiple)
                        {
                            spdf.ISOSourceRep = GetISOSourceRep(_ISOSource);
                        }

                        spdf.sReport = new SReport(spdf.NorthDir);
                        var _IsNoMessage = false;
                        spdf.sReport.Process(_UCSs, spdf.Name_sPDF2, spdf.FILE_ID,
                                             ref _IsNoMessage);
                        // NODES_Continued is copied onto the report after Process has run.
                        spdf.sReport.NODES_Continued = spdf.NODES_Continued;
                    }
                    spdf.MinNodeNo = CII_EL_TBL.GetMinNodeNo(spdf.sReport.CII_EL_TBLs);
                }
            }
        }

        #endregion

        #region GetPageNums & Split & Save

        /// <summary>
        /// Returns 0 when the file cannot be opened, so a result of 0 also stands for a failed
        /// read.
        /// </summary>
        public static int GetPageNums(string filePath)
        {
            int pageNum = 0;
            try
            {
                PdfDocument pFileInfo = PdfReader.Open(filePath);
                pageNum = pFileInfo.Pages.Count;
                pFileInfo.Close();
            }
            catch { }
            return pageNum;
        }

        /// <summary>
        /// Builds one output path per page in the source folder. The base name is cut at
        /// IdDelimiter and the first segment gets a page tag: "-01", "-02" and so on when the
        /// delimiter is '_', otherwise 'A', 'B' and so on. The second segment, if any, is added
        /// back after the delimiter. Example: "L100_R1.pdf" with 2 pages gives "L100-01_R1.pdf" and
        /// "L100-02_R1.pdf".
        /// </summary>
        public static List<string> GetFilePathsforSplitedPDFs(string path_PDF, int pageNums)
        {
            List<string> filePathsforPDFs = new List<string>();
            string dir = Path.GetDirectoryName(path_PDF);
            for (int i = 0; i < pageNums; i++)
            {
                var _PDFName = Path.GetFileNameWithoutExtension(path_PDF).Split(IdDelimiter);
                string fileName = "";
                if (IdDelimiter == '_') fileName = _PDFName[0] + "-" + (i + 1).ToString("00");
                else fileName = string.Format("{0}{1}", _PDFName[0], Convert.ToChar(i + 65)); //At, Bt, Ct - ASCII
                if (_PDFName.Count() > 1)
                {
                    fileName += IdDelimiter.ToString() + _PDFName[1];
                }
                fileName += ".pdf";
                filePathsforPDFs.Add(Path.Combine(dir, fileName));
            }
            return filePathsforPDFs;
        }

        /// <summary>
        /// Paths are visited in sorted order, but each page index comes from the path's position in
        /// the given list, so page i still goes to the i-th path. A repeated path maps to its first
        /// position. More paths than pages makes the page lookup throw outside the try. isSaved
        /// reflects only the last write attempted.
        /// </summary>
        public static void SplitPDFtoEachPage(string path_PDF, List<string> filePathsforPDFs, ref bool isSaved)
        {
            PdfDocument inputDocument = PdfReader.Open(path_PDF, PdfDocumentOpenMode.Import);
            foreach (string item in filePathsforPDFs.OrderBy(r => r))
            {
                int i = filePathsforPDFs.IndexOf(item) + 1;
                PdfPage newPage = inputDocument.Pages[i - 1];
                try
                {
                    PdfDocument outputDocument = new PdfDocument();
                    outputDocument.AddPage(newPage);
                    outputDocument.Save(item);
                    outputDocument.Close();
                    isSaved = true;
                }
                catch
                {
                    isSaved = false;
                }
            }
            inputDocument.Close();
        }

        #endregion

        #region Tmp Save

        public void _Savetmp(PdfViewerControl pdfViewerControl)
        {
        }

        /// <summary>
        /// Writes a one-page temp copy of the first page once and caches its path in tmpPath1. It
        /// is rebuilt only when that path is null or the file no longer exists. The source is
        /// Path_sPDF when it is not empty, otherwise Path_PDF.
        /// </summary>
        public void SavetmpforsPDFViewer1(bool isSReportMarkUpKeep)
        {
            var tmpPath = tmpPath1;
            if (tmpPath == null || !File.Exists(tmpPath))
            {
                tmpPath = System.IO.Path.GetTempFileName();
                var ldoc = (Path_sPDF != "" ? new PdfLoadedDocument(Path_sPDF) : new PdfLoadedDocument(Path_PDF));
                if (ldoc.Pages.Count > 1)
                {
                    while (ldoc.Pages.Count > 1)
                    {
                        // Removing index 1 repeatedly drops every page after the first.
                        ldoc.Pages.RemoveAt(1);
                    }
                }
                //1st
                var lpage = ldoc.Pages[0] as PdfLoadedPage;
                if (lpage.Annotations != null)
                {
                    foreach (PdfAnnotation annotation in lpage.Annotations)
                    {
                        // Every annotation is flattened into page content, unless markup is kept
                        // and its name starts with a MarkupNameKeys prefix.
                        if (isSReportMarkUpKeep)
                        {
                            if (MarkupNameKeys.Where(r => annotation.Name.StartsWith(r)).Count() == 0)
                            {
                                annotation.Flatten = true;
                            }
                        }
                        else
                        {
                            annotation.Flatten = true;
                        }
                    }
                }
                ldoc.Save(tmpPath);
                // tmpPath1 is set only after the save succeeds, so a failed build leaves the cache
                // empty and the next call tries again.
                tmpPath1 = tmpPath;
                ldoc.Close(true);
            }
        }

        /// <summary>
        /// Works like SavetmpforsPDFViewer1 but always reads Path_sPDF, keeps its last page and
        /// caches the result in tmpPath2.
        /// </summary>
        public void SavetmpforsPDFViewer2(bool isSReportMarkUpKeep)
        {
            var tmpPath = tmpPath2;
            if (tmpPath == null || !File.Exists(tmpPath))
            {
                tmpPath = System.IO.Path.GetTempFileName();
                PdfLoadedDocument ldoc = new PdfLoadedDocument(Path_sPDF);
                if (ldoc.Pages.Count > 1)
                {
                    while (ldoc.Pages.Count > 1)
                    {
                        // Removing index 0 until one page remains leaves only the original last
                        // page.
                        ldoc.Pages.RemoveAt(0);
                    }
                }
                //2nd
                PdfLoadedPage lpage = ldoc.Pages[0] as PdfLoadedPage;
                if (lpage.Annotations != null)
                {
                    foreach (PdfAnnotation annotation in lpage.Annotations)
                    {
                        if (isSReportMarkUpKeep)
                        {
                            if (MarkupNameKeys.Where(r => annotation.Name.StartsWith(r)).Count() == 0)
                            {
                                annotation.Flatten = true;
                            }
                        }
                        else
                        {
                            annotation.Flatten = true;
                        }
                    }
                }
                ldoc.Save(tmpPath);
                tmpPath2 = tmpPath;
                ldoc.Close(true);
            }
        }

        public void _SavetmpToPermanent()
        {
        }

        #endregion
    }
}
