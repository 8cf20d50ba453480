/*
 * Checks a list of PDF files for ones PdfSharp cannot open, counts pages, builds per-page output
 * names and splits a PDF into single-page files, flags file names without a revision suffix, and
 * renders a PDF into a WPF image or a bitmap. The split path is driven by the caller: a page count
 * from GetPageNums feeds GetFilePathsforSplitedPDFs, and that list of paths feeds
 * SplitPDFtoEachPage, which maps each list position to the page of the same index. Static settings
 * live on SPDF, and two small record classes describe sPDF files and pending changes to them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Windows.Storage;

namespace RalleTro
{
    public partial class SPDF
    {
        private static char idDelimiter = '_';
        /// <summary>
        /// Every member has an explicit value, running consecutively from 0 to 70, so inserting a
        /// member in the middle means renumbering every later one to keep the values unique and
        /// gap-free.
        /// </summary>
        public enum KeyValues
        {
            ISOTYPE =0,         //0 , E3D, External/SmartPlant,AVEVA
            LEVEL = 1,          // 1, L1, L2, L3                PCC-2 CODE
            ISOSOURCE = 2,      // E3D, SP, AVEVA
            SREPORT = 3,        // OLD PDF has no contents
            C2ISOSOURCE = 4,    // E3D, SP, AVEVA
            DATE_SPDF = 5,
            DATE_DESIGN = 6,
            DATE_STRESS = 7,
            DATE_SREPORT = 8,
            ISLAYOUTCHANGED = 9,         //0 ,applied when issued by ISO only for sPDF for comparison
            ISSUPPORTCHANGED = 10,       //0 ,applied when issued by ISO only for sPDF for comparison
            ISSPRING = 11,              //False, when "CSPRING" exists in the record
            ISEJOINT = 12,              //False, when "CEJOINT" exists in the record
            LINE_AREA = 13,             //E362, line number column 1 to 3
            LINE_NO = 14,               // W-485 line number column 12 to 14
            LINE_CLASS = 15,            // CH
            LINE_FROM = 16,             // 100
            LINE_TO = 17,               // 300
            LINE_PID = 18,              // P-RF-W115
            DGN_TEMP = 19,
            DGN_PRESS = 20,
            NPS = 21,
            LINE_SG = 22,               // STD
            LINE_RATING = 23,           // STD
            INSUL_SPEC = 24,            // P20
            INSUL_THK = 25,             // 3.3
            OPER_TEMP = 26,
            OPER_PRESS = 27,
            DGN_TEMP_MAX = 28,
            DGN_TEMP_MIN = 29,
            PIPE_MATL = 30,
            PIPE_SCH = 31,
            PIPE_CA = 32,
            STRESSFILE = 33,            //SPA/C2 Input File: W-485-CA100-A3.pcf// OLD FromTO_iPIPE.txt
            NODES_CONTINUED_STR = 34,           //355 - 418
            DESIGNEDBY = 35,
            STRESSEDBY = 36,
            COMPANY = 37,
            PRJ_NAME = 38,
            MODULE = 39,
            EAST1 = 40,
            EAST2 = 41,
            NORTH1 = 42,
            NORTH2 = 43,
            NORTHDIR = 44,
            UNIT_L = 45,
            NOTES = 46,
            ORIREST = 47,
            ISC2ISO = 48,
            ISWITHDESIGNISO = 49,
            EL1 = 50,
            EL2 = 51,
            ISSYSTEMSPDF = 52,
            GSTD = 53,
            ENG_TAGNOS = 54,
            INSUL_DEN = 55,
            LINE_PHASE = 56,
            TEST_PRESS = 57,
            LINE_NO5 = 58,
            UNIT_P = 59,
            UNIT_T = 60,
            UNIT_D = 61,
            C2INPUT_ECHO = 62,
            DATE_C2INPUT_ECHO = 63,
            MINNODENO = 64,
            ISISOSOURCEFORMULTIPLE = 65,
            TEST_FLAG = 66,
            LINE_NOTEFOR_ISO = 67,
            ISNOZZLE = 68,
            MADEBY = 69,
            ISVISUALCHECK = 70
        }

        /// <summary>
        /// A file counts as corrupted when any exception occurs while reading or parsing it, so
        /// missing, locked or unreadable files are reported too. Work runs on the thread pool with
        /// half the processors, at least one: 8 processors give 4 parallel files, and 1 processor
        /// gives 1/2 = 0, raised to 1.
        /// </summary>
        public static async Task<List<string>> ReturnCurruptedPDFs(List<string> filePaths)
        {
            ConcurrentBag<string> corrupted = new ConcurrentBag<string>();
            await Task.Run(() =>
            {
                Parallel.ForEach(filePaths, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount / 2) }, path =>
                {
                    try
                    {
                        using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (var ms = new MemoryStream())
                        {
                            fs.CopyTo(ms);
                            // CopyTo leaves the memory stream at its end, so it is rewound before
                            // parsing.
                            ms.Position = 0;

                            // The document is opened only to prove it parses and is disposed at
                            // once.
                            using (PdfSharp.Pdf.IO.PdfReader.Open(ms, PdfDocumentOpenMode.Import)) { }
                        }
                    }
                    catch
                    {
                        corrupted.Add(path);
                    }
                });
            });
            // ConcurrentBag gives no ordering, so the result does not follow the input order, and
            // a path listed twice that fails is reported twice.
            return corrupted.ToList();
        }

        /// <summary>
        /// A return of 0 means either an empty document or any failure to open it, since exceptions
        /// are swallowed.
        /// </summary>
        public static int GetPageNums(string filePath)
        {
           
            int pageCount = 0;
            try
            {
                PdfSharp.Pdf.PdfDocument pdfDocument = PdfSharp.Pdf.IO.PdfReader.Open(filePath, (PdfReaderOptions)null);
                pageCount = pdfDocument.Pages.Count;
                pdfDocument.Close();
            }
            catch
            {

            }
            return pageCount;
        }
        /// <summary>
        /// Only the parts before and after the first delimiter are kept, so any third part is
        /// dropped. Example with '_': "W-485_R2.pdf" and 3 pages give W-485-01_R2.pdf,
        /// W-485-02_R2.pdf and W-485-03_R2.pdf in the same folder. With another delimiter the page
        /// becomes a letter from i + 65, so pages 1 and 2 give "W-485A" and "W-485B". A count of 0
        /// returns an empty list.
        /// </summary>
        public static List<string> GetFilePathsforSplitedPDFs(string path_PDF, int pageNums)
        {
            List<string> result = new List<string>();
            string rootFolder = System.IO.Path.GetDirectoryName(path_PDF);
            for (int i = 0; i < pageNums; i++)
            {
                var delimitedNames = System.IO.Path.GetFileNameWithoutExtension(path_PDF).Split(IdDelimiter);
                string fName = "";
                if(IdDelimiter=='_')
                    fName = delimitedNames[0] + "-" + (i + 1).ToString("00");
                else
                    fName = String.Format("{0}{1}", delimitedNames[0], Convert.ToChar(i + 65));
                if (delimitedNames.Count() > 1)
                {
                    fName += IdDelimiter + delimitedNames[1];
                }

                fName += ".pdf";
                result.Add(System.IO.Path.Combine(rootFolder, fName));
            }
            return result;
        }
        /// <summary>
        /// Paths are written in sorted order, but each page comes from the path's position in the
        /// original list, so the path at position i always receives page i + 1. With duplicate
        /// paths, IndexOf finds the first occurrence, so that page is written again. The page
        /// lookup is outside the try, so the list must not be longer than the page count.
        /// </summary>
        public static void SplitPDFtoEachPage(string path_PDF, List<string> filePathsforPDFs, ref bool isSaved)
        {
            // Import mode is what lets pages of this document be added to another PdfDocument.
            PdfDocument inputDocument = PdfReader.Open(path_PDF, PdfDocumentOpenMode.Import);

            foreach (var newPath in filePathsforPDFs.OrderBy(r=>r))
            {
                int i = filePathsforPDFs.IndexOf(newPath) + 1;

                PdfPage newPage = inputDocument.Pages[i - 1];
                try
                {
                    // Save each page to a new PDF
                    PdfDocument outputDocument = new PdfDocument();
                    outputDocument.AddPage(newPage);
                    
                    outputDocument.Save(newPath);
                    outputDocument.Close();
                    // isSaved is overwritten on every page, so on return it reflects only the last
                    // page written.
                    isSaved = true;
                }
                catch
                {
                    isSaved = false;
                }
            }
            inputDocument.Close();
        }


        /// <summary>
        /// A name is standard when its name without extension ends in "_R" plus one letter or one
        /// or two digits, ignoring case. "W-485_R2", "W-485_RA" and "w-485_r12" pass, while
        /// "W-485_R123" and "W-485" are returned. A null list gives an empty result, and null or
        /// blank entries are always returned.
        /// </summary>
        public static List<string> GetNonStandardNames(List<string> fNames)
        {
            List<string> nonStandardFNameIfExists = new List<string>();
            if (fNames == null) return nonStandardFNameIfExists;
            var regexSPDFCheck = new System.Text.RegularExpressions.Regex(@"_R([A-Z]|[0-9]{1,2})$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (var fname in fNames)
            {
                if(String.IsNullOrWhiteSpace(fname))
                {
                    nonStandardFNameIfExists.Add(fname);
                }
                else
                {

                    string fNameCode = System.IO.Path.GetFileNameWithoutExtension(fname);
                    if (!regexSPDFCheck.IsMatch(fNameCode)) nonStandardFNameIfExists.Add(fname);
                }
            }
            return nonStandardFNameIfExists;
        }

        public void _SavetmpToPermanent()
        {
            
        }

        public static MyPrograms MyProgram = MyPrograms.SReport;
        #region settting Values And IsOptionSpecific
        public static List<string> MarkupNameKeys = new List<string>
        {
            "DSGN_PARA",
            "DISP_",
            "SUPP_LOAD_",
            "NODE_",
            "REST_NOTE_",
            "SPRG_",
            "SUPP_SYMB_",
            "SREPORT_"
        };
        public static string ThisVer = "V2.58";
        public static bool IssPDF_DownLevel = false;


        #endregion settting Values And IsOptionSpecific
        /// <summary>
        /// The storage stream stays open until rendering completes. The image's Tag then records
        /// the stress-view flag as "True" or "False".
        /// </summary>
        public async static System.Threading.Tasks.Task DisplayPDFToControlAsync(System.Windows.Controls.Image imgPDF, string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {
            var file = await StorageFile.GetFileFromPathAsync(filepath);
            using (var stream = await file.OpenStreamForReadAsync())
                await PDFConversionPDFiumViewer.PdfToImageControl(imgPDF , isViewStressISO, stream);
            imgPDF.Tag = isViewStressISO.ToString();
            
        }
        /// <summary>
        /// The PDFium renderer is used only for C2 isos that are either viewed as stress isos or
        /// lack a design iso. Example: isC2ISO true, isViewStressISO false and isWithDesignISO true
        /// take the Windows.Data.Pdf path, as does every case with isC2ISO false.
        /// </summary>
        public async static System.Threading.Tasks.Task<System.Drawing.Bitmap> ReturnControlFromPDFAsync(string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {
                
                var file = await StorageFile.GetFileFromPathAsync(filepath);
                if (isC2ISO && (isViewStressISO || !isWithDesignISO))
                {
                    using (var stream = await file.OpenReadAsync())
                    {
                        return await PDFConversionPDFiumViewer.PdfToBitmapAsync(stream.AsStreamForRead());
                    }
                }
                else
                {
                	 using (var stream = await file.OpenReadAsync())
					{
						// Loading happens inside the using block, so the stream is still open
						// while the page is rendered.
						var sourcePdf = await Windows.Data.Pdf.PdfDocument.LoadFromStreamAsync(stream);
						return await PDFConversion.PdfToBitmapImage(isViewStressISO, sourcePdf);
					}
                }
                 
        }
       
        /// <summary>
        /// Both dimensions must lie within 0.15 of the stored size; note the height-then-width
        /// parameter order. With size 595.0 × 842.0, w = 595.1 and h = 841.9 match, but w = 595.2
        /// does not. Passing the struct by ref avoids copying it.
        /// </summary>
        private static bool IsSameSize(double h, double w, ref PageSize size) { return Math.Abs(size.width - w) <= 0.15 && Math.Abs(size.height - h) <= 0.15; }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct PageSize { public double width, height; }


    }

    /// <summary>
    /// Name_sPDF2 and Name_sPDFID are recomputed on every read from Name_sPDF: the extension is
    /// stripped and the result uppercased before the ID is taken.
    /// </summary>
    public class SPDF_IMSI
    {
        public System.DateTime Date_sPDF;
        public string Name_sPDFID => SPDF.GetNameID(Name_sPDF2, SPDF.IdDelimiter);
        public string Name_sPDF2 => System.IO.Path.GetFileNameWithoutExtension(Name_sPDF).ToUpper();
        bool isLatest = true;
        public bool IsLatest { get { return isLatest; } set { isLatest = value; } }
        public System.DateTime Date_File;
        public string Name_sPDF { get; set; } = "";
        public bool IsVisualCheck { get; set; } = false;
        public bool IsStressed { get; set; } = true;
        public int Leveli { get; set; } = 1;
    }
    public class SPDF_PENDING
    {
        public ChangeTypes ChangeType;
        

        public DateTime TimeChangeNoticed;
        public System.DateTime Date_File;
        string path_sPDF = "";
        public string Path_sPDF
        {
            get
            {
                return path_sPDF;
            }
            set
            {
                path_sPDF = value;
            }
        }
        bool isLatest = true;
        /// <summary>
        /// Returns the uppercased file name with its extension, or the placeholder text while no
        /// path has been set.
        /// </summary>
        public string Name_sPDF { get { if (Path_sPDF != "") return System.IO.Path.GetFileName(Path_sPDF).ToUpper(); else return "Not Created"; } }
        public bool IsLatest { get { return isLatest; } set { isLatest = value; } }
        public bool IsStressed { get; set; } = true;
    }
}
