/*
 * Reads stress-summary metadata stored as named attributes inside an sPDF file, works out the
 * paper size of its first page, replaces or extends its pages with a page from another PDF, and
 * writes the object's properties back as attributes. Attribute names come from KeyValues entries
 * turned into strings. Each read goes through GetAttribute and each write through SetAttribute,
 * and the save methods end with PDFSaveClose. GetPaperSize and ReturnFirstPageWidthnHeightSize
 * call each other, but the second always hands the first an open document, so the call chain stops
 * after one round trip.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.IO;
using System.Linq;

namespace RalleTro
{
    /// <summary>
    /// Summary Report(s) designated in Stress (sPDF) has enough information
    /// so that system entity can figure out what kind of design report 
    /// to be created.
    /// Training Data : Position,Restraint, etc
    /// </summary>
    public partial class SPDF
    {
        #region ReturnKeyPropertiesbyReadingsPDF
        /// <summary>
        /// Static reader that fills the ref parameters from the file at filePath. The caller's
        /// incoming values act as defaults: where a read is seeded with "" and copied only when
        /// non-empty, a missing or empty attribute leaves the caller's value in place. Several
        /// attributes are read only to derive LINE_NO5 and are not returned.
        /// </summary>
        public static void ReturnKeyPropertiesbyReadingsPDF
            (
              string filePath
            , ref DateTime dATE_FILE
            , ref DateTime dATE_SPDF
            , ref string lINE_FROM
            , ref string lINE_TO
            , ref string lINE_PID
            , ref string iSLAYOUTCHANGED
            , ref string iSSUPPORTCHANGED
            , ref string lEVEL
            , ref string sTRESSFILE
            , ref string nODES_CONTINUED_STR
            , ref string iSSPRING
            , ref string iSNOZZLE
            , ref string iSEJOINT
            , ref string dESIGNEDBY
            , ref string sTRESSEDBY
            , ref string cOMPANY
            , ref DateTime dATE_DESIGN
            , ref DateTime dATE_STRESS
            , ref string mODULE
            , ref double eAST1
            , ref double eAST2
            , ref double nORTH1
            , ref double nORTH2
            , ref string nORTHDIR
            , ref Unit_Ls uNIT_L
            , ref string dGN_TEMP
            , ref string dGN_PRESS
            , ref double eL1
            , ref double eL2
            , ref string iSSYSTEMSPDF
            , ref string eNG_TAGNOs
            , ref string lINE_NO5
            , ref string uNIT_P
            , ref string uNIT_T
            , ref string uNIT_D
            , ref string pRJ_NAME
            , ref string oPER_TEMP
            , ref string iNSUL_SPEC
            , ref string iNSUL_THK
            , ref string iSISOSOURCEFORMULTIPLE
            , ref string mINNODENO
            , ref string iSVISUALCHECK
            , ref string oPER_PRESS
            , ref string lINE_PHASE
            , ref string lINE_SG
            )
        {
            // Opened in PdfSharp's default mode and closed at the end of the method.
            PdfDocument document = PdfReader.Open(filePath); // IgnoreCorruptedFiles issue. Always resolve by App itself
            string TempValue = "";

            // System value 
            dATE_FILE = File.GetLastWriteTime(filePath);
            // Rebuilds the timestamp from its parts so the sub-second part is dropped; for example
            // 10:15:42.873 becomes 10:15:42.
            dATE_FILE = new DateTime(dATE_FILE.Year, dATE_FILE.Month, dATE_FILE.Day, dATE_FILE.Hour, dATE_FILE.Minute, dATE_FILE.Second);

            // Precedence for dATE_SPDF: the file time is the base, a design date replaces it, and
            // a stress date replaces either. When both dates exist, the stress date wins whichever
            // is later.
            dATE_SPDF = dATE_FILE;

            TempValue = "";
            GetAttribute(document, KeyValues.DATE_DESIGN.ToString(), ref TempValue);
            // A non-empty design date that Convert.ToDateTime cannot parse throws here, unlike the
            // guarded stress-date parse below.
            if (TempValue != "") dATE_SPDF = Convert.ToDateTime(TempValue);

            TempValue = "";
            GetAttribute(document, KeyValues.DATE_STRESS.ToString(), ref TempValue);
            // Date_SPDF is laster DateTime between DesignDate and StressDate.
            if (TempValue != "") dATE_SPDF = Convert.ToDateTime(TempValue);

            // LINE_AREA, LINE_NO and, further down, LINE_CLASS are locals whose only use is
            // building LINE_NO5 at the end.
            string LINE_AREA = "";
            TempValue = LINE_AREA;
            GetAttribute(document, KeyValues.LINE_AREA.ToString(), ref TempValue);
            LINE_AREA = TempValue;

            string LINE_NO = "";
            TempValue = LINE_NO;
            GetAttribute(document, KeyValues.LINE_NO.ToString(), ref TempValue);
            LINE_NO = TempValue;

            // IsIGR
            TempValue = ""; GetAttribute(document, KeyValues.ISLAYOUTCHANGED.ToString(), ref TempValue); if (TempValue != "") iSLAYOUTCHANGED = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.ISSUPPORTCHANGED.ToString(), ref TempValue); if (TempValue != "") iSSUPPORTCHANGED = TempValue;

            TempValue = lEVEL; GetAttribute(document, KeyValues.LEVEL.ToString(), ref TempValue); if (TempValue != "") lEVEL = TempValue;
            // Seeded with the caller's value and copied back unconditionally, so the result is
            // whatever GetAttribute leaves in TempValue. The same pattern repeats for the line,
            // designer and module fields below.
            TempValue = sTRESSFILE; GetAttribute(document, KeyValues.STRESSFILE.ToString(), ref TempValue); sTRESSFILE = TempValue;

            TempValue = lINE_FROM; GetAttribute(document, KeyValues.LINE_FROM.ToString(), ref TempValue); lINE_FROM = TempValue;
            TempValue = lINE_TO; GetAttribute(document, KeyValues.LINE_TO.ToString(), ref TempValue); lINE_TO = TempValue;
            TempValue = lINE_PID; GetAttribute(document, KeyValues.LINE_PID.ToString(), ref TempValue); lINE_PID = TempValue;

            TempValue = nODES_CONTINUED_STR; GetAttribute(document, KeyValues.NODES_CONTINUED_STR.ToString(), ref TempValue); nODES_CONTINUED_STR = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.ISSPRING.ToString(), ref TempValue); if (TempValue != "") iSSPRING = TempValue;

            // Seeded with "-1" instead of "". Unless GetAttribute overwrites TempValue with an
            // empty string, the check passes and iSNOZZLE receives either the stored value or
            // "-1".
            TempValue = "-1"; GetAttribute(document, KeyValues.ISNOZZLE.ToString(), ref TempValue); if (TempValue != "") iSNOZZLE = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.ISEJOINT.ToString(), ref TempValue); if (TempValue != "") iSEJOINT = TempValue;

            TempValue = dESIGNEDBY; GetAttribute(document, KeyValues.DESIGNEDBY.ToString(), ref TempValue); dESIGNEDBY = TempValue;
            TempValue = sTRESSEDBY; GetAttribute(document, KeyValues.STRESSEDBY.ToString(), ref TempValue); sTRESSEDBY = TempValue;
            TempValue = cOMPANY; GetAttribute(document, KeyValues.COMPANY.ToString(), ref TempValue); cOMPANY = TempValue;
            // Design date read a second time, now for its own output. If it is missing,
            // dATE_DESIGN takes dATE_SPDF as it stands here. For example, with no design date but
            // a stress date present, the design date equals the stress date.
            TempValue = ""; GetAttribute(document, KeyValues.DATE_DESIGN.ToString(), ref TempValue);
            if (TempValue == "") dATE_DESIGN = dATE_SPDF;
            else dATE_DESIGN = Convert.ToDateTime(TempValue);

            TempValue = "";
            GetAttribute(document, KeyValues.DATE_STRESS.ToString(), ref TempValue);
            // A missing stress date becomes the Unix epoch. Because the string ends in Z,
            // DateTime.Parse returns that instant converted to local time.
            if (TempValue == "") dATE_STRESS = DateTime.Parse("1970-01-01 00:00:00Z");
            else
            {
                // Unparseable stress-date text falls back to the same epoch value instead of
                // throwing.
                try { dATE_STRESS = Convert.ToDateTime(TempValue); }
                catch { dATE_STRESS = DateTime.Parse("1970-01-01 00:00:00Z"); }
            }

            // Various nodes in the same line has different NPS temporarily, GetMaxNPS() is used to return NPS of Nozzle of the same line to use for LINE_NO5
            string NPS = "";
            // The raw NPS text goes through GetMaxNPS, and the result is used only when LINE_NO5
            // has to be built.
            TempValue = NPS; GetAttribute(document, KeyValues.NPS.ToString(), ref TempValue); NPS = GetMaxNPS(TempValue);

            // Module can be changed if it is needed for a case.
            TempValue = mODULE; GetAttribute(document, KeyValues.MODULE.ToString(), ref TempValue); mODULE = TempValue;

            // Coordinates are assigned only when the text passes IsNumeric, so an empty or
            // non-numeric attribute keeps the caller's number.
            TempValue = ""; GetAttribute(document, KeyValues.EAST1.ToString(), ref TempValue); if (TempValue.IsNumeric()) eAST1 = TempValue.ToDouble();
            TempValue = ""; GetAttribute(document, KeyValues.EAST2.ToString(), ref TempValue); if (TempValue.IsNumeric()) eAST2 = TempValue.ToDouble();
            TempValue = ""; GetAttribute(document, KeyValues.NORTH1.ToString(), ref TempValue); if (TempValue.IsNumeric()) nORTH1 = TempValue.ToDouble();
            TempValue = ""; GetAttribute(document, KeyValues.NORTH2.ToString(), ref TempValue); if (TempValue.IsNumeric()) nORTH2 = TempValue.ToDouble();
            TempValue = nORTHDIR; GetAttribute(document, KeyValues.NORTHDIR.ToString(), ref TempValue); nORTHDIR = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.UNIT_L.ToString(), ref TempValue); if (TempValue != "")
            {
                // Any non-empty unit other than INCH, compared case-insensitively, maps to mm. For
                // example, "inch" gives inch, while "MM" and "ft" both give mm.
                if (TempValue.ToUpper() == "INCH") uNIT_L = Unit_Ls.inch;
                else uNIT_L = Unit_Ls.mm;
            }

            string LINE_CLASS = "";
            TempValue = LINE_CLASS;
            GetAttribute(document, KeyValues.LINE_CLASS.ToString(), ref TempValue);
            LINE_CLASS = TempValue;

            TempValue = dGN_TEMP; GetAttribute(document, KeyValues.DGN_TEMP.ToString(), ref TempValue); dGN_TEMP = TempValue;
            TempValue = dGN_PRESS; GetAttribute(document, KeyValues.DGN_PRESS.ToString(), ref TempValue); dGN_PRESS = TempValue;

            // Elevations follow the same numeric guard as the coordinates.
            TempValue = ""; GetAttribute(document, KeyValues.EL1.ToString(), ref TempValue); if (TempValue.IsNumeric()) eL1 = TempValue.ToDouble();
            TempValue = ""; GetAttribute(document, KeyValues.EL2.ToString(), ref TempValue); if (TempValue.IsNumeric()) eL2 = TempValue.ToDouble();

            TempValue = ""; GetAttribute(document, KeyValues.ISSYSTEMSPDF.ToString(), ref TempValue); if (TempValue != "") iSSYSTEMSPDF = TempValue;

            TempValue = ""; GetAttribute(document, KeyValues.ENG_TAGNOS.ToString(), ref TempValue); if (TempValue != "") eNG_TAGNOs = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.LINE_NO5.ToString(), ref TempValue); if (TempValue != "") lINE_NO5 = TempValue;
            // LINE_NO5 is derived only when neither the file nor the caller supplied one and a
            // line number exists. A caller-supplied non-empty value blocks the derivation even
            // when the attribute is absent.
            if (lINE_NO5 == "" && LINE_NO != "")
            {
                lINE_NO5 = GetLINENO5(LINE_AREA, LINE_NO, LINE_CLASS, NPS);
            }

            // Unit, project, insulation, node and visual-check fields keep the caller's value on
            // empty.
            TempValue = ""; GetAttribute(document, KeyValues.UNIT_P.ToString(), ref TempValue); if (TempValue != "") uNIT_P = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.UNIT_T.ToString(), ref TempValue); if (TempValue != "") uNIT_T = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.UNIT_D.ToString(), ref TempValue); if (TempValue != "") uNIT_D = TempValue;

            TempValue = ""; GetAttribute(document, KeyValues.PRJ_NAME.ToString(), ref TempValue); if (TempValue != "") pRJ_NAME = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.OPER_TEMP.ToString(), ref TempValue); if (TempValue != "") oPER_TEMP = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.INSUL_SPEC.ToString(), ref TempValue); if (TempValue != "") iNSUL_SPEC = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.INSUL_THK.ToString(), ref TempValue); if (TempValue != "") iNSUL_THK = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref TempValue); if (TempValue != "") iSISOSOURCEFORMULTIPLE = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.MINNODENO.ToString(), ref TempValue); if (TempValue != "") mINNODENO = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.ISVISUALCHECK.ToString(), ref TempValue); if (TempValue != "") iSVISUALCHECK = TempValue;

            // Seeded with the caller's value but copied only when non-empty.
            TempValue = oPER_PRESS; GetAttribute(document, KeyValues.OPER_PRESS.ToString(), ref TempValue); if (TempValue != "") oPER_PRESS = TempValue;
            TempValue = ""; GetAttribute(document, KeyValues.LINE_PHASE.ToString(), ref TempValue); if (TempValue != "") lINE_PHASE = TempValue;
            TempValue = lINE_SG; GetAttribute(document, KeyValues.LINE_SG.ToString(), ref TempValue); if (TempValue != "") lINE_SG = TempValue;

            document.Close();
        }
        #endregion

        /// <summary>
        /// Reports the first page of path_sPDF with width as the longer side and height as the
        /// shorter, whatever the page orientation. A portrait Letter page of 612 x 792 points comes
        /// back as width 792, height 612, or 11 and 8.5 when isInch is true. The same open document
        /// is passed to GetPaperSize, so the file is opened only once.
        /// </summary>
        public void ReturnFirstPageWidthnHeightSize(ref double width, ref double height, ref PaperSizes papersize, bool isInch = false)
        {
            // Import mode is enough here because the document is only read.
            PdfDocument document = PdfReader.Open(path_sPDF, PdfDocumentOpenMode.Import);
            PdfPage fPage = document.Pages[0];
            if (isInch)
            {
                width = Math.Max(fPage.Width.Inch, fPage.Height.Inch);
                height = Math.Min(fPage.Width.Inch, fPage.Height.Inch);
            }
            else
            {
                width = Math.Max(fPage.Width.Point, fPage.Height.Point);
                height = Math.Min(fPage.Width.Point, fPage.Height.Point);
            }
            // Passing the open, non-null document keeps GetPaperSize from re-entering this method.
            papersize = GetPaperSize(document);
            document.Dispose();
        }

        /// <summary>
        /// When document is null, the first page of the sPDF file is read.
        /// </summary>
        public PaperSizes GetPaperSize(PdfDocument document = null)
        {
            // With no document given, the file is opened through ReturnFirstPageWidthnHeightSize,
            // which calls back here with its own document and returns the size found then.
            double width = 0; double height = 0;
            if (document == null)
            {
                PaperSizes ppsize = PaperSizes.TBD;
                ReturnFirstPageWidthnHeightSize(ref width, ref height, ref ppsize, isInch: true);
                return ppsize;
            }
            else
            {
                // Sides are normalised to long and short in inches before matching, so portrait
                // and landscape pages classify alike.
                PdfPage fPage = document.Pages[0];
                width = Math.Max(fPage.Width.Inch, fPage.Height.Inch);
                height = Math.Min(fPage.Width.Inch, fPage.Height.Inch);
                // Checks run in order and the first match wins; a page matching none of them is
                // Custom. The tolerance still separates neighbours: an A4 page (8.27 x 11.69)
                // differs from Letter by only 0.23 on the short side but by 0.69 on the long side,
                // so it is not taken as Letter. The width and height rewritten by a match are
                // locals and are discarded.
                if (IsPaperSize(8.5, 11, ref width, ref height)) return PaperSizes.AnsiA_Letter;
                else if (IsPaperSize(11, 17, ref width, ref height)) return PaperSizes.AnsiB_11x17;
                else if (IsPaperSize(17, 22, ref width, ref height)) return PaperSizes.AnsiC_17x22;
                else if (IsPaperSize(22, 34, ref width, ref height)) return PaperSizes.AnsiD_22x34;
                else if (IsPaperSize(34, 44, ref width, ref height)) return PaperSizes.AnsiE_34x44;
                else if (IsPaperSize(8.5, 14, ref width, ref height)) return PaperSizes.Legal;
                else if (IsPaperSize(8.27, 11.69, ref width, ref height)) return PaperSizes.A4;
                else if (IsPaperSize(11.69, 16.54, ref width, ref height)) return PaperSizes.A3;
                else if (IsPaperSize(16.54, 23.39, ref width, ref height)) return PaperSizes.A2;
                else if (IsPaperSize(23.39, 33.11, ref width, ref height)) return PaperSizes.A1;
                else if (IsPaperSize(33.11, 46.81, ref width, ref height)) return PaperSizes.A0;

                else return PaperSizes.Custom;
            }
        }

        /// <summary>
        /// True when the page (width the long side, height the short side, in inches) is the paper
        /// shortSide x longSide within a quarter inch; the page size is then set to the exact paper size.
        /// </summary>
        private static bool IsPaperSize(double shortSide, double longSide, ref double width, ref double height)
        {
            // Both sides must lie within 0.25 inch. For example, 8.4 x 11.1 against 8.5 x 11 gives
            // differences of 0.1 and 0.1 and matches, while 8.5 x 11.5 misses on the long side.
            if (Math.Abs(height - shortSide) > 0.25 || Math.Abs(width - longSide) > 0.25) return false;
            width = longSide;
            height = shortSide;
            return true;
        }

        /// <summary>
        /// PDF file should be saved and successfully reloaded. It is easy to fix once and for all the problem.
        /// </summary>
        public void MergePDFPageintosPDF(bool isToSecondPage, bool isC2ISO, string path_pdf)
        {
            // Every failure inside the block ends in the warning box below, and nothing is
            // rethrown to the caller.
            try
            {
                // The base document is opened for modification so it can be saved over path_sPDF.
                // The other document is opened in Import mode, which PdfSharp requires before its
                // pages can be added to another document.
                PdfDocument baseDoc = PdfReader.Open(path_sPDF);
                PdfDocument newPageDoc = PdfReader.Open(path_pdf, PdfDocumentOpenMode.Import);

                // Drops every page after the first, walking backwards so earlier indices stay
                // valid while pages are removed.
                if (baseDoc.Pages.Count > 1)
                {
                    for (int n = baseDoc.Pages.Count - 1; n >= 1; n--)
                    {
                        baseDoc.Pages.RemoveAt(n);
                    }
                }

                PdfPage item = newPageDoc.Pages[0];
                // A portrait page is rotated 270 degrees so it displays landscape.
                if (item.Height > item.Width) item.Rotate = 270;
                baseDoc.AddPage(item);

                // With isToSecondPage the result is the original first page followed by the new
                // page. Otherwise every page before the last is removed, leaving only the new
                // page.
                if (!isToSecondPage)
                {
                    if (baseDoc.Pages.Count > 1)
                    {
                        for (int n = baseDoc.Pages.Count - 2; n >= 0; n--)
                        {
                            baseDoc.Pages.RemoveAt(n);
                        }
                    }
                }
                // The save below runs whatever isSaved holds after these calls.
                bool isSaved = true;
                // The in-memory LEVEL is kept in step with the "4" written to the file.
                LEVEL = "4";

                SetAttribute(baseDoc, KeyValues.LEVEL.ToString(), "4", ref isSaved);
                SetAttribute(baseDoc, KeyValues.NOTES.ToString(), Notes, ref isSaved);
                SetAttribute(baseDoc, KeyValues.ISC2ISO.ToString(), isC2ISO.ToString(), ref isSaved);
                SetAttribute(baseDoc, KeyValues.GSTD.ToString(), EL_PRITERO.GSTD.ToString(), ref isSaved);
                baseDoc.Save(path_sPDF);
                baseDoc.Close();
                newPageDoc.Dispose();
            }
            catch
            {
                // Shown for any exception in the block, not only for a locked file.
                String msg = "Selected sPDF seems to have been locked by security software.";
                msg += "\r\nContact Lead Stress Engineer.";
                System.Windows.MessageBox.Show(msg, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Writes the object's properties as attributes of Path_sPDF. The first SetAttribute that
        /// leaves isSaved false ends the method before PDFSaveClose, so no save happens on that
        /// path. Booleans are written in two casings: the IS flags through ToUpper as TRUE or
        /// FALSE, others such as ISC2ISO as True or False. A null IsNozzle becomes an empty string.
        /// </summary>
        public void SavesPDFwithPropertiesforSReport(ref bool isSaved)
        {
            // Date_SPDF & LEVEL changed properties should be saved.
            // In general, ShellPDF is supposed to be used by external user, e.g. stress person, not by developer. It is more stable to let developer care it.
            // Anyway, Summary Report is touched assuming that sPDF is not locked. Summaty Report can handle the situation when sPDF != Date_SPDF.

            string TempSReport = StrSReport;
            PdfDocument document = PdfReader.Open(Path_sPDF); // IgnoreCorruptedFiles issue. Always resolve by App itself
            SetAttribute(document, KeyValues.SREPORT.ToString(), TempSReport, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.STRESSFILE.ToString(), STRESSFILE, ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.ISSPRING.ToString(), IsSpring.ToString().ToUpper(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISNOZZLE.ToString(), IsNozzle.ToString().ToUpper(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISEJOINT.ToString(), ISEJoint.ToString().ToUpper(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.NODES_CONTINUED_STR.ToString(), NODES_Continued_Str, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISLAYOUTCHANGED.ToString(), IsLayoutChanged.ToString().ToUpper(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISSUPPORTCHANGED.ToString(), IsSupportChanged.ToString().ToUpper(), ref isSaved); if (!isSaved) return;

            // Date_Stress is stamped with the current time before being written, so the property
            // and the stored attribute agree.
            Date_Stress = DateTime.Now;
            SetAttribute(document, KeyValues.DATE_STRESS.ToString(), Date_Stress.ToMyDateTime(), ref isSaved); if (!isSaved) return; // Once new stress is modelled, Stress Report dealer supposed to use this.
            SetAttribute(document, KeyValues.DATE_SREPORT.ToString(), Date_SReport.ToMyDateTime(), ref isSaved); if (!isSaved) return; // Once new stress is modelled, Stress Report dealer supposed to use this. 
            SetAttribute(document, KeyValues.STRESSEDBY.ToString(), StressedBy, ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.C2ISOSOURCE.ToString(), C2ISOSource, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LEVEL.ToString(), LEVEL, ref isSaved); if (!isSaved) return;
            // The company comes from MyLicense, not from a COMPANY property.
            SetAttribute(document, KeyValues.COMPANY.ToString(), MyLicense.Company.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISC2ISO.ToString(), IsC2ISO.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISWITHDESIGNISO.ToString(), IsWithDesignISO.ToString(), ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_AREA.ToString(), LINE_AREA, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_NO.ToString(), LINE_NO, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_CLASS.ToString(), LINE_CLASS, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.NPS.ToString(), LINE_NPS, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.NORTHDIR.ToString(), NorthDir, ref isSaved); if (!isSaved) return;

            // Coordinates and elevations are written with one decimal in the current culture; for
            // example, 1234.56 becomes "1234.6".
            SetAttribute(document, KeyValues.EAST1.ToString(), VBox.EAST1.ToString("0.0"), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.EAST2.ToString(), VBox.EAST2.ToString("0.0"), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.NORTH1.ToString(), VBox.NORTH1.ToString("0.0"), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.NORTH2.ToString(), VBox.NORTH2.ToString("0.0"), ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.EL1.ToString(), VBox.EL1.ToString("0.0"), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.EL2.ToString(), VBox.EL2.ToString("0.0"), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISSYSTEMSPDF.ToString(), IsSystemsPDF.ToString(), ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.GSTD.ToString(), EL_PRITERO.GSTD.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ENG_TAGNOS.ToString(), ENG_TAGNOs, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.PRJ_NAME.ToString(), PRJ_NAME, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_SG.ToString(), LINE_SG, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.INSUL_SPEC.ToString(), INSUL_SPEC, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.OPER_TEMP.ToString(), OPER_TEMP, ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.OPER_PRESS.ToString(), OPER_PRESS, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.DGN_TEMP.ToString(), DGN_TEMP, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.DGN_PRESS.ToString(), DGN_PRESS, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_PID.ToString(), LINE_PID, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_NOTEFOR_ISO.ToString(), LINE_NOTEFOR_ISO, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_FROM.ToString(), LINE_FROM, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_TO.ToString(), LINE_TO, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.PIPE_MATL.ToString(), PIPE_MATL, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.PIPE_SCH.ToString(), PIPE_SCH, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.PIPE_CA.ToString(), PIPE_CA, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.INSUL_THK.ToString(), INSUL_THK, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_PHASE.ToString(), LINE_PHASE, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.LINE_RATING.ToString(), LINE_RATING.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.TEST_PRESS.ToString(), TEST_PRESS, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.TEST_FLAG.ToString(), TEST_FLAG, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.UNIT_L.ToString(), Unit_L.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.UNIT_P.ToString(), Unit_P, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.UNIT_T.ToString(), Unit_T, ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.UNIT_D.ToString(), Unit_D, ref isSaved); if (!isSaved) return;

            // The echo attributes are touched only when SReport lists node numbers; with an empty
            // list they stay as they are, and the Count check keeps Min from running on an empty
            // sequence.
            if (SReport.MinNodeNos.Count > 0)
            {
                // Only the entry with the smallest node number carries the echo. With MinNodeNos
                // {10, 200, 35}, a MinNodeNo of 10 copies and writes SReport's echo and its date,
                // while 35 or 200 writes empty strings to both.
                if (MinNodeNo == SReport.MinNodeNos.Min(r => r))
                {
                    C2Input_Echo = SReport.C2Input_Echo;
                    Date_C2Input_Echo = SReport.Date_C2Input_Echo;
                    SetAttribute(document, KeyValues.C2INPUT_ECHO.ToString(), C2Input_Echo, ref isSaved); if (!isSaved) return;
                    SetAttribute(document, KeyValues.DATE_C2INPUT_ECHO.ToString(), Date_C2Input_Echo.ToMyDateTime(), ref isSaved); if (!isSaved) return;
                }
                else
                {
                    SetAttribute(document, KeyValues.C2INPUT_ECHO.ToString(), "", ref isSaved); if (!isSaved) return;
                    SetAttribute(document, KeyValues.DATE_C2INPUT_ECHO.ToString(), "", ref isSaved); if (!isSaved) return;
                }
            }
            SetAttribute(document, KeyValues.MINNODENO.ToString(), MinNodeNo.ToString(), ref isSaved); if (!isSaved) return;
            SetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), IsISOSourceforMultiple.ToString(), ref isSaved); if (!isSaved) return;

            SetAttribute(document, KeyValues.MADEBY.ToString(), MadeBy, ref isSaved); if (!isSaved) return;

            PDFSaveClose(document, ref isSaved);
        }

        /// <summary>
        /// Writes only the continued-nodes string, with the same early return as the full save.
        /// </summary>
        public void SavesPDFwithNODES_CONTINUED_STRforSReport(ref bool isSaved)
        {
            PdfDocument document = PdfReader.Open(Path_sPDF); // IgnoreCorruptedFiles issue. Always resolve by App itself
            SetAttribute(document, KeyValues.NODES_CONTINUED_STR.ToString(), NODES_Continued_Str, ref isSaved); if (!isSaved) return;

            PDFSaveClose(document, ref isSaved);
        }

        /// <summary>
        /// An empty stressfile argument falls back to the STRESSFILE property.
        /// </summary>
        public void SavesPDFwithStressSystem(ref bool isSaved, string stressfile = "")
        {
            PdfDocument document = PdfReader.Open(Path_sPDF); // IgnoreCorruptedFiles issue. Always resolve by App itself
            SetAttribute(document, KeyValues.STRESSFILE.ToString(), stressfile != "" ? stressfile : STRESSFILE, ref isSaved); if (!isSaved) return;

            PDFSaveClose(document, ref isSaved);
        }

        /// <summary>
        /// A null IsNozzle leaves the file untouched. Otherwise the value is written as True or
        /// False, without the upper-casing used in the full save, and PDFSaveClose is reached with
        /// no check of isSaved in between.
        /// </summary>
        public void SaveIsNozzle()
        {
            if (!IsNozzle.HasValue) return;

            bool isSaved = false;
            PdfDocument document = PdfReader.Open(Path_sPDF);
            SetAttribute(document, KeyValues.ISNOZZLE.ToString(), IsNozzle.ToString(), ref isSaved);

            PDFSaveClose(document, ref isSaved);
        }
    }
}
