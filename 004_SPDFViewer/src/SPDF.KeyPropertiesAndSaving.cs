/*
 * Reads and writes a set of named properties kept inside an sPDF file, using the KeyValues names
 * as keys through GetAttribute and SetAttribute. The static reader opens a file, copies each
 * stored value into the caller's ref variables, and falls back to the caller's own value or a
 * default when the stored value is empty or not numeric. Most instance save methods open
 * Path_sPDF, write values taken from the object's own state, and hand the document to
 * PDFSaveClose. In those methods isSaved acts as a shared success flag: each write checks it, and
 * the first false stops the chain before anything reaches disk. The merge method is the exception:
 * it rebuilds the page list and saves directly.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Windows;
using static RalleTro.Tools.EL_PRITERO;
using RalleTro.Stress;
using System.Security.Principal;

namespace SPDFViewer
{
    public partial class SPDF
    {
        /// <summary>
        /// Each key is read into the scratch string val and then copied out. Keys seeded from the
        /// incoming ref value are copied back unconditionally. Keys seeded with "" only overwrite
        /// the caller's value when the result is non-empty. Numeric keys change the caller's value
        /// only when IsNumeric passes. The DATE_DESIGN and DATE_STRESS keys are each read twice:
        /// once to pick dATE_SPDF and once for their own outputs.
        /// </summary>
        public static void ReturnKeyPropertiesbyReadingsPDF(string filePath, ref DateTime dATE_FILE, ref DateTime dATE_SPDF,
                   ref string lINE_FROM, ref string lINE_TO, ref string lINE_PID,
                   ref string iSLAYOUTCHANGED, ref string iSSUPPORTCHANGED, ref string lEVEL, ref string sTRESSFILE,
                   ref string nODES_CONTINUED_STR, ref string iSSPRING, ref string iSNOZZLE,
                   ref string iSEJOINT, ref string dESIGNEDBY, ref string sTRESSEDBY, ref string cOMPANY,

                   ref DateTime dATE_DESIGN, ref DateTime dATE_STRESS, ref string mODULE, ref double eAST1, ref double eAST2,
                   ref double nORTH1, ref double nORTH2, ref string nORTHDIR, ref Unit_Ls uNIT_L, ref string dGN_TEMP, ref string dGN_PRESS
                   , ref double eL1, ref double eL2, ref string iSSYSTEMSPDF, ref string eNG_TAGNOs, ref string lINE_NO5,
               ref string uNIT_P, ref string uNIT_T, ref string uNIT_D, ref string pRJ_NAME, ref string oPER_TEMP, ref string iNSUL_SPEC
               , ref string iNSUL_THK, ref string iSISOSOURCEFORMULTIPLE, ref string mINNODENO)
        {
            // The document is only read here and is released by the Close call at the end of the
            // method.
            PdfSharp.Pdf.PdfDocument sPDF1 = PdfReader.Open(filePath);
            string val = "";

            //1) s_DateWrite 
            dATE_FILE = File.GetLastWriteTime(filePath);
            // Rebuilding the value drops everything below whole seconds, so 10:15:30.742 becomes
            // 10:15:30. The result has DateTimeKind.Unspecified.
            dATE_FILE = new DateTime(dATE_FILE.Year, dATE_FILE.Month, dATE_FILE.Day, dATE_FILE.Hour, dATE_FILE.Minute, dATE_FILE.Second);
            // dATE_SPDF starts as the file time. The next two lookups can replace it, and
            // DATE_STRESS is applied last, so its value takes precedence over DATE_DESIGN, which
            // takes precedence over the file time.
            dATE_SPDF = dATE_FILE;

            //2) DATE_DESIGN
            val = "";
            GetAttribute(sPDF1, KeyValues.DATE_DESIGN.ToString(), ref val);
            // Convert.ToDateTime throws a FormatException for text it cannot parse. No try block
            // surrounds this call, so the stored format must be one the current culture accepts.
            if (val != "") dATE_SPDF = Convert.ToDateTime(val);

            //3) DATE_STRESS
            val = "";
            GetAttribute(sPDF1, KeyValues.DATE_STRESS.ToString(), ref val);
            if (val != "") dATE_SPDF = Convert.ToDateTime(val);

            //4) LINE_AREA
            string lINE_AREA = "";
            // LINE_AREA, LINE_NO, LINE_CLASS and the NPS are kept in locals and are not returned
            // to the caller. Their only use is building lINE_NO5 further down.
            val = lINE_AREA;
            GetAttribute(sPDF1, KeyValues.LINE_AREA.ToString(), ref val);
            lINE_AREA = val;

            //5) LINE_NO
            string lINE_NO = "";
            val = lINE_NO;
            GetAttribute(sPDF1, KeyValues.LINE_NO.ToString(), ref val);
            lINE_NO = val;

            //6) LAYOUT CHANGE FOR C2ISO
            val = "";
            GetAttribute(sPDF1, KeyValues.ISLAYOUTCHANGED.ToString(), ref val);
            if (val != "") iSLAYOUTCHANGED = val;

            //6) SUPPORT CHANGE FOR C2ISO
            val = "";
            GetAttribute(sPDF1, KeyValues.ISSUPPORTCHANGED.ToString(), ref val);
            if (val != "") iSSUPPORTCHANGED = val;

            //7)Level
            val = lEVEL;
            GetAttribute(sPDF1, KeyValues.LEVEL.ToString(), ref val);
            if (val != "") lEVEL = val;

            //8)STRESSFILE
            val = sTRESSFILE;
            // Seeding val with the caller's value means that value survives only if GetAttribute
            // leaves val untouched. Whatever val holds afterwards, empty or not, is assigned back.
            GetAttribute(sPDF1, KeyValues.STRESSFILE.ToString(), ref val);
            sTRESSFILE = val;

            //9) LINE_FROM
            val = lINE_FROM;
            GetAttribute(sPDF1, KeyValues.LINE_FROM.ToString(), ref val);
            lINE_FROM = val;

            //10) LINE_TO
            val = lINE_TO;
            GetAttribute(sPDF1, KeyValues.LINE_TO.ToString(), ref val);
            lINE_TO = val;


            //11) LINE_PID
            val = lINE_PID;
            GetAttribute(sPDF1, KeyValues.LINE_PID.ToString(), ref val);
            lINE_PID = val;

            //12) NODES_CONTINUED_STR
            val = nODES_CONTINUED_STR;
            GetAttribute(sPDF1, KeyValues.NODES_CONTINUED_STR.ToString(), ref val);
            nODES_CONTINUED_STR = val;

            //13) IsSPRING
            val = "";
            GetAttribute(sPDF1, KeyValues.ISSPRING.ToString(), ref val);
            if (val != "") iSSPRING = val;

            //14) IsNozzle
            val = "-1";
            // Unlike its neighbours, val is seeded with "-1" instead of "". Unless the lookup
            // clears val, the non-empty check passes, and iSNOZZLE receives either the stored text
            // or "-1".
            GetAttribute(sPDF1, KeyValues.ISNOZZLE.ToString(), ref val);
            if (val != "") iSNOZZLE = val;

            //15) IsEJoint
            val = "";
            GetAttribute(sPDF1, KeyValues.ISEJOINT.ToString(), ref val);
            if (val != "") iSEJOINT = val;

            //16) Designed사
            val = dESIGNEDBY;
            GetAttribute(sPDF1, KeyValues.DESIGNEDBY.ToString(), ref val);
            dESIGNEDBY = val;

            //17) 해석가
            val = sTRESSEDBY;
            GetAttribute(sPDF1, KeyValues.STRESSEDBY.ToString(), ref val);
            sTRESSEDBY = val;

            //18) 회사
            val = cOMPANY;
            GetAttribute(sPDF1, KeyValues.COMPANY.ToString(), ref val);
            cOMPANY = val;

            //19) 설계일
            val = "";
            GetAttribute(sPDF1, KeyValues.DATE_DESIGN.ToString(), ref val);
            // Without a stored design date, dATE_DESIGN takes dATE_SPDF. That is the stored stress
            // date if one exists, otherwise the file's last-write time.
            if (val == "")
                dATE_DESIGN = dATE_SPDF;
            else
                dATE_DESIGN = Convert.ToDateTime(val);

            //20) 해석일
            val = "";
            GetAttribute(sPDF1, KeyValues.DATE_STRESS.ToString(), ref val);
            if (val == "")
                dATE_STRESS = DateTime.Parse("1970-01-01 00:00:00Z");
            else
            {
                try
                {
                    // A value that is present but unparsable falls back to the same epoch sentinel
                    // instead of throwing.
                    dATE_STRESS = Convert.ToDateTime(val);
                }
                catch
                {
                    dATE_STRESS = DateTime.Parse("1970-01-01 00:00:00Z");
                }
            }

            //제일 큰 NPS 를 검토대상
            string lINE_NPS = "";
            val = lINE_NPS;
            GetAttribute(sPDF1, KeyValues.NPS.ToString(), ref val);
            // The raw NPS text goes through GetMaxNPS before it is stored. This reduced value is
            // only used as an input to GetLINENO5.
            lINE_NPS = GetMaxNPS(val);

            //21) Module
            val = mODULE;
            GetAttribute(sPDF1, KeyValues.MODULE.ToString(), ref val);
            mODULE = val;

            //22) EAST1
            val = "";
            GetAttribute(sPDF1, KeyValues.EAST1.ToString(), ref val);
            // A missing or non-numeric coordinate leaves the caller's eAST1 as it was. The save
            // methods write these values with the "0.0" format, which this check must accept.
            if (val.IsNumeric())
                eAST1 = val.ToDouble();

            //23) EAST2
            val = "";
            GetAttribute(sPDF1, KeyValues.EAST2.ToString(), ref val);
            if (val.IsNumeric())
                eAST2 = val.ToDouble();

            //24) NORTH1
            val = "";
            GetAttribute(sPDF1, KeyValues.NORTH1.ToString(), ref val);
            if (val.IsNumeric())
                nORTH1 = val.ToDouble();

            //25) NORTH2
            val = "";
            GetAttribute(sPDF1, KeyValues.NORTH2.ToString(), ref val);
            if (val.IsNumeric())
                nORTH2 = val.ToDouble();

            //26) NORTHDir
            val = nORTHDIR;
            GetAttribute(sPDF1, KeyValues.NORTHDIR.ToString(), ref val);
            nORTHDIR = val;

            //27) UNIT_L
            val = "";
            GetAttribute(sPDF1, KeyValues.UNIT_L.ToString(), ref val);
            if (val != "")
            {
                // Any non-empty value other than "INCH" (compared case-insensitively) maps to MM.
                // So "inch" gives INCH and "ft" gives MM. An empty value keeps the caller's unit.
                if (val.ToUpper() == "INCH") uNIT_L = Unit_Ls.INCH; else uNIT_L = Unit_Ls.MM;
            }

            //27) LINE_CLASS
            string lINE_CLASS = "";
            val = lINE_CLASS;
            GetAttribute(sPDF1, KeyValues.LINE_CLASS.ToString(), ref val);
            lINE_CLASS = val;

            //28) Design Temp
            val = dGN_TEMP;
            GetAttribute(sPDF1, KeyValues.DGN_TEMP.ToString(), ref val);
            dGN_TEMP = val;

            //29) Design Press
            val = dGN_PRESS;
            GetAttribute(sPDF1, KeyValues.DGN_PRESS.ToString(), ref val);
            dGN_PRESS = val;

            //30) EL1
            val = "";
            GetAttribute(sPDF1, KeyValues.EL1.ToString(), ref val);
            if (val.IsNumeric())
                eL1 = val.ToDouble();

            //31) EL2
            val = "";
            GetAttribute(sPDF1, KeyValues.EL2.ToString(), ref val);
            if (val.IsNumeric())
                eL2 = val.ToDouble();

            //22) IsSystemsPDF
            val = "";
            GetAttribute(sPDF1, KeyValues.ISSYSTEMSPDF.ToString(), ref val);
            if (val != "") iSSYSTEMSPDF = val;

            //28) ENG_TAGNOs
            val = "";
            GetAttribute(sPDF1, KeyValues.ENG_TAGNOS.ToString(), ref val);
            if (val != "") eNG_TAGNOs = val;

            //31) LineNo5
            val = "";
            GetAttribute(sPDF1, KeyValues.LINE_NO5.ToString(), ref val);
            if (val != "") lINE_NO5 = val;
            // This test looks at the final lINE_NO5, which may be the caller's incoming value.
            // LINE_NO5 is generated from area, number, class and largest NPS only when nothing is
            // stored, nothing was passed in, and a line number exists.
            if (lINE_NO5 == "" && lINE_NO != "")
            {
                lINE_NO5 = GetLINENO5(lINE_AREA, lINE_NO, lINE_CLASS, lINE_NPS);
            }

            //32) P Unit
            val = "";
            GetAttribute(sPDF1, KeyValues.UNIT_P.ToString(), ref val);
            if (val != "") uNIT_P = val;

            //33) T Unit
            val = "";
            GetAttribute(sPDF1, KeyValues.UNIT_T.ToString(), ref val);
            if (val != "") uNIT_T = val;

            //34) D Unit
            val = "";
            GetAttribute(sPDF1, KeyValues.UNIT_D.ToString(), ref val);
            if (val != "") uNIT_D = val;

            //35) PRJ_NAME
            val = "";
            GetAttribute(sPDF1, KeyValues.PRJ_NAME.ToString(), ref val);
            if (val != "") pRJ_NAME = val;

            //36) OPER_TEMP
            val = "";
            GetAttribute(sPDF1, KeyValues.OPER_TEMP.ToString(), ref val);
            if (val != "") oPER_TEMP = val;

            //37) INSUL_SPEC
            val = "";
            GetAttribute(sPDF1, KeyValues.INSUL_SPEC.ToString(), ref val);
            if (val != "") iNSUL_SPEC = val;

            //38) INSUL_THK
            val = "";
            GetAttribute(sPDF1, KeyValues.INSUL_THK.ToString(), ref val);
            if (val != "") iNSUL_THK = val;

            //39) IsISOSOURCEFORMULTIPLE
            val = "";
            GetAttribute(sPDF1, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref val);
            if (val != "") iSISOSOURCEFORMULTIPLE = val;

            //40) MinNodeNo
            val = "";
            GetAttribute(sPDF1, KeyValues.MINNODENO.ToString(), ref val);
            if (val != "") mINNODENO = val;

            sPDF1.Close();
        }

        /// <summary>
        /// Returns the first page's size in PDF points (1/72 inch). Pages[0] requires the file to
        /// have at least one page.
        /// </summary>
        public void ReturnFirstPageWidthnHeight(ref double width, ref double height)
        {
            PdfSharp.Pdf.PdfDocument doc = PdfReader.Open(path_sPDF, PdfDocumentOpenMode.ReadOnly);
            PdfPage oPage = doc.Pages[0];
            width = oPage.Width.Point;
            height = oPage.Height.Point;
            doc.Dispose();
        }

        /// <summary>
        /// Rebuilds the sPDF from its own first page plus the first page of path_pdf. If
        /// isToSecondPage is true, the result is [original page, imported page]. Otherwise only the
        /// imported page is kept. Any exception is caught and reported as a warning dialog, and in
        /// that case nothing is saved.
        /// </summary>
        public void MergePDFPageintosPDF(bool isToSecondPage, bool isC2ISO, string path_pdf)
        {
            try
            {
                PdfSharp.Pdf.PdfDocument oPDF1 = PdfReader.Open(path_sPDF);
                // PdfSharp can only add pages taken from another document when that document was
                // opened in Import mode.
                PdfSharp.Pdf.PdfDocument oPDF2 = PdfReader.Open(path_pdf, PdfDocumentOpenMode.Import);
                //첫번째 페이지만 남기기

                if (oPDF1.Pages.Count > 1)
                {
                    // Removal runs from the last index down to 1, so the indices still to be
                    // visited do not shift.
                    for (int pi = oPDF1.Pages.Count - 1; pi >= 1; pi--)
                    {
                        oPDF1.Pages.RemoveAt(pi);
                    }
                }
                PdfPage oPage = oPDF2.Pages[0];
                // A portrait source page (taller than wide) is rotated 270 degrees so that it is
                // shown in landscape.
                if (oPage.Height > oPage.Width) oPage.Rotate = 270;
                oPDF1.AddPage(oPage);

                if (!isToSecondPage)
                {
                    //마지막 페이지만 남기기
                    if (oPDF1.Pages.Count > 1)
                    {
                        // After the trim and append above, the document always has exactly two
                        // pages here. With a count of 2, the loop removes index 0 once; the count
                        // then drops to 1 and the loop ends, leaving only the imported page.
                        for (int pi = 0; pi < oPDF1.Pages.Count - 1; pi++)
                        {
                            oPDF1.Pages.RemoveAt(pi);
                        }
                    }
                }

                bool isSaved = true;
                // The in-memory LEVEL is set alongside the stored key so the object matches what
                // is written. isSaved is not checked afterwards, and Save runs regardless.
                LEVEL = "4";
                SetAttribute(oPDF1, KeyValues.LEVEL.ToString(), "4", ref isSaved);
                SetAttribute(oPDF1, KeyValues.NOTES.ToString(), Notes, ref isSaved);
                SetAttribute(oPDF1, KeyValues.ISC2ISO.ToString(), isC2ISO.ToString(), ref isSaved);
                SetAttribute(oPDF1, KeyValues.GSTD.ToString(), GSTD.ToString(), ref isSaved);

                oPDF1.Save(path_sPDF);
                oPDF1.Close();

                oPDF2.Dispose();
            }
            catch
            {
                string sMSG = "Selected sPDF seems to have been locked by security software.";
                sMSG += "\r\nContact Lead Stress Engineer.";
                MessageBox.Show(sMSG, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }


        }



        /// <summary>
        /// Writes the full property set for the report stage from the current instance. The first
        /// SetAttribute that clears isSaved returns early, before PDFSaveClose, so none of the
        /// earlier writes reach the file.
        /// </summary>
        public void SavesPDFwithPropertiesforSReport(ref bool isSaved)
        {

            // This local sReport hides the object's sReport member within this method. It holds
            // the StrSReport text, which is recorded under the SREPORT key.
            string sReport = StrSReport;
            PdfSharp.Pdf.PdfDocument pDF = PdfReader.Open(Path_sPDF);

            //Report가 무엇으로 생성되었는지를 저장.
            SetAttribute(pDF, KeyValues.SREPORT.ToString(), sReport, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.STRESSFILE.ToString(), STRESSFILE, ref isSaved);
            if (!isSaved) return;

            // For bool values, ToString().ToUpper() stores "TRUE"/"FALSE", and the reader returns
            // these as plain strings.
            SetAttribute(pDF, KeyValues.ISSPRING.ToString(), IsSpring.ToString().ToUpper(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISNOZZLE.ToString(), IsNozzle.ToString().ToUpper(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISEJOINT.ToString(), ISEJoint.ToString().ToUpper(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.NODES_CONTINUED_STR.ToString(), NODES_Continued_Str, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISLAYOUTCHANGED.ToString(), IsLayoutChanged.ToString().ToUpper(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISSUPPORTCHANGED.ToString(), IsSupportChanged.ToString().ToUpper(), ref isSaved);
            if (!isSaved) return;

            //최종저장일자를  응력해석 종료시점으로 변경
            Date_Stress = DateTime.Now;
            // The reader parses this key with Convert.ToDateTime, so the ToMyDateTime text must be
            // parseable by it.
            SetAttribute(pDF, KeyValues.DATE_STRESS.ToString(), Date_Stress.ToMyDateTime(), ref isSaved);
            if (!isSaved) return;

            //UI 상에서 시스템 Independent sReport 작업시 시ㅡㅌ
            SetAttribute(pDF, KeyValues.DATE_SREPORT.ToString(), Date_SReport.ToMyDateTime(), ref isSaved);
            if (!isSaved) return;


            SetAttribute(pDF, KeyValues.STRESSEDBY.ToString(), StressedBy, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.C2ISOSOURCE.ToString(), C2ISOSource, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LEVEL.ToString(), LEVEL, ref isSaved);
            if (!isSaved) return;

            // The company is taken from the license, not from the value previously read from the
            // file.
            SetAttribute(pDF, KeyValues.COMPANY.ToString(), MyLicense.Company.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISC2ISO.ToString(), IsC2ISO.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISWITHDESIGNISO.ToString(), IsWithDesignISO.ToString(), ref isSaved);
            if (!isSaved) return;

            // LINE_NO5 is stored alongside its parts (area, number, class, NPS). Because of this,
            // the reader's regeneration branch is skipped for files saved here.
            SetAttribute(pDF, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_AREA.ToString(), LINE_AREA, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_NO.ToString(), LINE_NO, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_CLASS.ToString(), LINE_CLASS, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.NPS.ToString(), LINE_NPS, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.NORTHDIR.ToString(), NorthDir, ref isSaved);
            if (!isSaved) return;

            // The "0.0" format keeps one decimal, so 1234.56 is stored as "1234.6".
            SetAttribute(pDF, KeyValues.EAST1.ToString(), VBox.EAST1.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.EAST2.ToString(), VBox.EAST2.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.NORTH1.ToString(), VBox.NORTH1.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.NORTH2.ToString(), VBox.NORTH2.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.EL1.ToString(), VBox.EL1.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.EL2.ToString(), VBox.EL2.ToString("0.0"), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISSYSTEMSPDF.ToString(), IsSystemsPDF.ToString(), ref isSaved);
            if (!isSaved) return;


            SetAttribute(pDF, KeyValues.GSTD.ToString(), GSTD.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ENG_TAGNOS.ToString(), ENG_TAGNOs, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.PRJ_NAME.ToString(), PRJ_NAME, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_SG.ToString(), LINE_SG, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.INSUL_SPEC.ToString(), INSUL_SPEC, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.OPER_TEMP.ToString(), OPER_TEMP, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.OPER_PRESS.ToString(), OPER_PRESS, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.DGN_TEMP.ToString(), DGN_TEMP, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.DGN_PRESS.ToString(), DGN_PRESS, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_PID.ToString(), LINE_PID, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_NOTEFOR_ISO.ToString(), LINE_NOTEFOR_ISO, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_FROM.ToString(), LINE_FROM, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_TO.ToString(), LINE_TO, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.PIPE_MATL.ToString(), PIPE_MATL, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.PIPE_SCH.ToString(), PIPE_SCH, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.PIPE_CA.ToString(), PIPE_CA, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.INSUL_THK.ToString(), INSUL_THK, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_PHASE.ToString(), LINE_PHASE, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.LINE_RATING.ToString(), LINE_RATING.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.TEST_PRESS.ToString(), TEST_PRESS, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.TEST_FLAG.ToString(), TEST_FLAG, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.UNIT_L.ToString(), Unit_L.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.UNIT_P.ToString(), Unit_P, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.UNIT_T.ToString(), Unit_T, ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.UNIT_D.ToString(), Unit_D, ref isSaved);
            if (!isSaved) return;

            // Only the sPDF whose MinNodeNo equals the smallest entry in SReport.MinNodeNos
            // carries the input echo and its date; every other sPDF has both cleared. For example,
            // with {10, 250, 480}, the file with 10 gets the echo and the file with 250 gets "".
            // An empty list leaves both keys untouched.
            if (SReport.MinNodeNos.Count > 0)
            {
                if (MinNodeNo == SReport.MinNodeNos.Min(r => r))
                {
                    // The echo and its date are copied into this object before being written, so
                    // the in-memory state matches the file.
                    C2Input_Echo = SReport.C2Input_Echo;

                    Date_C2Input_Echo = SReport.Date_C2Input_Echo;
                    SetAttribute(pDF, KeyValues.C2INPUT_ECHO.ToString(), C2Input_Echo, ref isSaved);
                    if (!isSaved) return;

                    SetAttribute(pDF, KeyValues.DATE_C2INPUT_ECHO.ToString(), Date_C2Input_Echo.ToMyDateTime(), ref isSaved);
                    if (!isSaved) return;
                }
                else
                {
                    SetAttribute(pDF, KeyValues.C2INPUT_ECHO.ToString(), "", ref isSaved);
                    if (!isSaved) return;

                    SetAttribute(pDF, KeyValues.DATE_C2INPUT_ECHO.ToString(), "", ref isSaved);
                    if (!isSaved) return;
                }
            }

            // MinNodeNo is written after the echo decision, which depends on its current value.
            SetAttribute(pDF, KeyValues.MINNODENO.ToString(), MinNodeNo.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), IsISOSourceforMultiple.ToString(), ref isSaved);
            if (!isSaved) return;

            SetAttribute(pDF, KeyValues.MADEBY.ToString(), MadeBy, ref isSaved);
            if (!isSaved) return;

            PDFSaveClose(pDF, ref isSaved);
        }

        /// <summary>
        /// Updates only NODES_CONTINUED_STR. It follows the same early return on failure and closes
        /// through PDFSaveClose.
        /// </summary>
        public void SavesPDFwithNODES_CONTINUED_STRforSReport(ref bool isSaved)
        {
            PdfSharp.Pdf.PdfDocument pDF = PdfReader.Open(Path_sPDF);

            SetAttribute(pDF, KeyValues.NODES_CONTINUED_STR.ToString(), NODES_Continued_Str, ref isSaved);
            if (!isSaved) return;

            PDFSaveClose(pDF, ref isSaved);
        }


        public void SavesPDFwithStressSystem(ref bool isSaved, string stressfile = "")
        {
            PdfSharp.Pdf.PdfDocument pDF = PdfReader.Open(Path_sPDF);

            // A non-empty argument is written in place of the STRESSFILE property, and the
            // property itself is not updated. The default "" falls back to STRESSFILE.
            if (stressfile != "")
                SetAttribute(pDF, KeyValues.STRESSFILE.ToString(), stressfile, ref isSaved);
            else
                SetAttribute(pDF, KeyValues.STRESSFILE.ToString(), STRESSFILE, ref isSaved);

            if (!isSaved) return;

            PDFSaveClose(pDF, ref isSaved);
        }

        public void SaveIsNozzle()
        {
            // A null IsNozzle returns before any file is opened.
            if (IsNozzle == null) return;
            // isSaved starts false here, and no write result is checked before PDFSaveClose is
            // called.
            bool isSaved = false;
            PdfSharp.Pdf.PdfDocument pDF = PdfReader.Open(Path_sPDF);

            // This writes plain ToString() text, whereas the bulk save stores the same key
            // upper-cased.
            SetAttribute(pDF, KeyValues.ISNOZZLE.ToString(), IsNozzle.ToString(), ref isSaved);

            PDFSaveClose(pDF, ref isSaved);
        }

        /// <summary>
        /// Stores only the six coordinate bounds. The sReport member takes precedence, and sGenM is
        /// used only when sReport is null. If both are null, the file is never opened.
        /// </summary>
        public void SavesPDFwithBoundariesforsPDFViewer_Imsi(ref bool isSaved)
        {
            if (sReport == null && sGenM == null) return;
            PdfSharp.Pdf.PdfDocument pDF = PdfReader.Open(Path_sPDF);

            if (sReport != null)
            {
                SetAttribute(pDF, KeyValues.EAST1.ToString(), sReport.VBox.EAST1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EAST2.ToString(), sReport.VBox.EAST2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.NORTH1.ToString(), sReport.VBox.NORTH1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.NORTH2.ToString(), sReport.VBox.NORTH2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EL1.ToString(), sReport.VBox.EL1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EL2.ToString(), sReport.VBox.EL2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;
            }
            else
            {
                SetAttribute(pDF, KeyValues.EAST1.ToString(), sGenM.VBox.EAST1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EAST2.ToString(), sGenM.VBox.EAST2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.NORTH1.ToString(), sGenM.VBox.NORTH1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.NORTH2.ToString(), sGenM.VBox.NORTH2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EL1.ToString(), sGenM.VBox.EL1.ToString("0.0"), ref isSaved);
                if (!isSaved) return;

                SetAttribute(pDF, KeyValues.EL2.ToString(), sGenM.VBox.EL2.ToString("0.0"), ref isSaved);
                if (!isSaved) return;
            }
            PDFSaveClose(pDF, ref isSaved);
        }

        /// <summary>
        /// Returns the extension without the dot, upper-cased: "a\\b.pdf" gives "PDF", "x.tar.gz"
        /// gives "GZ", and a name with no extension gives "".
        /// </summary>
        public static string GetISOType(string name_file) => Path.GetExtension(name_file).Replace(".", "").ToUpper();
    }
}
