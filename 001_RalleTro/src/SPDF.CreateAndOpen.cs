/*
 * Stores an isometric line's attributes as custom string entries in a PDF's Info dictionary
 * through PdfSharp, and reads them back into the instance fields. Creat starts from the PDF at
 * Path_PDF, or from a blank file when that is absent. It can embed the source file's text, writes
 * every attribute through SetAttribute, and saves to the chosen folder and file name. The reader
 * methods open path_sPDF, pull entries through the static GetAttribute, substitute defaults for
 * missing ones, and close the document. SetAttribute also keeps the LEVEL entry in step as certain
 * keys receive real values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using RalleTro.Extensions;
using RalleTro.Tools;


namespace RalleTro
{

    //CLASS SPDF
    public partial class SPDF
    {
        /// <summary>
        /// Refills the instance fields from the file at path_sPDF. An open failure is swallowed, so
        /// document stays null, and each read below then falls through to its default value.
        /// </summary>
        public void GetAttributsAndAssignforLineNoDesignParameterModify()
        {
            PdfDocument document = null;
            try
            {
                 document = PdfSharp.Pdf.IO.PdfReader.Open(path_sPDF);
            }
            catch { }

            paperSize = GetPaperSize(document);

            // getValue is reset to "" before every read because GetAttribute leaves it untouched
            // when the document is null; without the reset, the previous key's value would be
            // carried into the next field.
            string getValue;
            // These four locals exist only to compose LINE_NO5 below and are not written back to
            // any field in this method.
            string LINE_NO = "";
            string LINE_NPS = "";
            string LINE_AREA = "";
            string LINE_CLASS = "";
            getValue = "";
            GetAttribute(document, KeyValues.LEVEL.ToString(), ref getValue);
            // LEVEL defaults to "1" when the key is missing, while most other fields default to
            // "N/A".
            LEVEL = (getValue != "") ? getValue : "1";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_AREA.ToString(), ref getValue);
            LINE_AREA = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_NO.ToString(), ref getValue);
            LINE_NO = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_CLASS.ToString(), ref getValue);
            LINE_CLASS = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.NPS.ToString(), ref getValue);
            LINE_NPS = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_NO5.ToString(), ref getValue);
            // When no LINE_NO5 is stored but a real line number was found, it is rebuilt from four
            // parts joined by hyphens. For example, area "A1", number "1001", class "CS1" and NPS
            // "6" give "A1-1001-CS1-6". Otherwise the stored value is used, or a five-part "N/A"
            // placeholder.
            if (getValue == "" && LINE_NO!= "N/A"  && LINE_NO != "UNKNOWN" )
            {
                LINE_NO5 = LINE_AREA + "-"  + LINE_NO + "-" +  LINE_CLASS + "-" + LINE_NPS;
            }
            else
            {
                LINE_NO5 = (getValue != "") ? getValue: "N/A-N/A-N/A-N/A-N/A";
            }

            getValue = "";
            GetAttribute(document, KeyValues.LINE_FROM.ToString(), ref getValue);
            lINE_FROM = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_TO.ToString(), ref getValue);
            lINE_TO = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_PID.ToString(), ref getValue);
            lINE_PID = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.DGN_PRESS.ToString(), ref getValue);
            dGN_PRESS = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.DGN_TEMP.ToString(), ref getValue);
            dGN_TEMP = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.LINE_SG.ToString(), ref getValue);
            LINE_SG = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.INSUL_SPEC.ToString(), ref getValue);
            INSUL_SPEC = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.OPER_TEMP.ToString(), ref getValue);
            OPER_TEMP = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.OPER_PRESS.ToString(), ref getValue);
            OPER_PRESS = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.PIPE_MATL.ToString(), ref getValue);
            PIPE_MATL =( getValue != "") ? getValue :"N/A";
            getValue = "";
            GetAttribute(document, KeyValues.PIPE_SCH.ToString(), ref getValue);
            PIPE_SCH = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.PIPE_CA.ToString(), ref getValue);
            PIPE_CA = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.INSUL_THK.ToString(), ref getValue);
            INSUL_THK = (getValue != "") ? getValue : "N/A";
            getValue = "";
            GetAttribute(document, KeyValues.DATE_DESIGN.ToString(), ref getValue);
            // A date is assigned only when the text passes IsDataTime; otherwise Date_Design and
            // Date_Stress keep their earlier values.
            if (getValue != "" && getValue.IsDataTime()) Date_Design = Convert.ToDateTime(getValue);
            getValue = "";
            GetAttribute(document, KeyValues.DATE_STRESS.ToString(), ref getValue);
            if (getValue != "" && getValue.IsDataTime()) Date_Stress = Convert.ToDateTime(getValue);
            getValue = "";
            GetAttribute(document, KeyValues.LINE_RATING.ToString(), ref getValue);
            // These five fields take the raw value, so a missing key leaves them as "" rather than
            // "N/A".
            LINE_RATING = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.LINE_PHASE.ToString(), ref getValue);
            LINE_PHASE = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.INSUL_DEN.ToString(), ref getValue);
            INSUL_DEN = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.TEST_PRESS.ToString(), ref getValue);
            TEST_PRESS = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.TEST_FLAG.ToString(), ref getValue);
            TEST_FLAG = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.UNIT_L.ToString(), ref getValue);
            // Any value starting with "IN" in any case, such as "inch" or "In", selects inch;
            // everything else, including an empty value, selects mm.
            Unit_L = (getValue.ToUpper().StartsWith("IN")) ? Unit_Ls.inch : Unit_Ls.mm;

            // The six coordinates start at zero, and text that is not numeric leaves them at zero.
            double D1 = 0d;
            double D2 = 0d;
            double D3 = 0d;
            double D4 = 0d;
            double D5 = 0d;
            double D6 = 0d;

            getValue = "";
            GetAttribute(document, KeyValues.EAST1.ToString(), ref getValue);
            if (getValue.IsNumeric()) D1 = getValue.ToDouble();
            getValue = "";
            GetAttribute(document, KeyValues.EAST2.ToString(), ref getValue);
            if (getValue.IsNumeric()) D2 = getValue.ToDouble();
            getValue = "";
            GetAttribute(document, KeyValues.NORTH1.ToString(), ref getValue);
            if (getValue.IsNumeric()) D3 =  getValue.ToDouble();
            getValue = "";
            GetAttribute(document, KeyValues.NORTH2.ToString(), ref getValue);
            if (getValue.IsNumeric()) D4 = getValue.ToDouble();
            getValue = "";
            GetAttribute(document, KeyValues.EL1.ToString(), ref getValue);
            if (getValue.IsNumeric()) D5 = getValue.ToDouble();
            getValue = "";
            GetAttribute(document, KeyValues.EL2.ToString(), ref getValue);
            if (getValue.IsNumeric()) D6 =getValue.ToDouble();

            // VBox is replaced only when all six values are nonzero; a single coordinate of
            // exactly 0.0 keeps the existing VBox unchanged.
            if (D1 != 0 && D2 != 0 && D3 != 0 && D4 != 0 && D5 != 0 && D6 != 0)
            {
                VBox = new VBOX(NorthDir,D1, D2,D3,D4,D5,D6);
            }
            getValue = "";
            GetAttribute(document, KeyValues.SREPORT.ToString(), ref getValue);
            StrSReport = getValue;
            getValue = "";
            GetAttribute(document, KeyValues.ISOTYPE.ToString(), ref getValue);
            iSOTYPE = getValue;
            // The embedded ISOSOURCE text is read only when no SREPORT entry exists; otherwise
            // iSOSource keeps its current value.
            if (StrSReport == "")
            {
                getValue = "";
                GetAttribute(document, KeyValues.ISOSOURCE.ToString(), ref getValue);
                iSOSource = getValue;
            }


            // getValue starts at "FALSE" here instead of "", so a null document gives false
            // through ToBool; an opened document without the key gives "" from GetAttribute
            // instead.
            getValue = "FALSE";
            GetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref getValue);
            IsISOSourceforMultiple = getValue.ToBool();

            // document stays null if opening failed above. GetAttribute returns early on null, and
            // Close is then skipped.
            if (document != null) document.Close();
        }

        /// <summary>
        /// Reads only the multiple-source flag, using the same open, read and close pattern and the
        /// same "FALSE" starting value.
        /// </summary>
        public void GetAttributsIsISOSourceforMultiple()
        {
            PdfDocument document = null;
            try
            {
                document = PdfSharp.Pdf.IO.PdfReader.Open(path_sPDF);
            }
            catch { }

           
            string getValue = "FALSE";
            GetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), ref getValue);
            IsISOSourceforMultiple = getValue.ToBool();

            if (document != null) document.Close();
        }

        /// <summary>
        /// Reads the pressure and temperature unit strings. When the file cannot be opened nothing
        /// is assigned, so Unit_P and Unit_T keep their previous values.
        /// </summary>
        public void GetAttributsforUnits()
        {
            PdfDocument document = null;
            try
            {
                document = PdfSharp.Pdf.IO.PdfReader.Open(path_sPDF);
            }
            catch { }

            if (document != null)
            {
                string getValue = "";
                GetAttribute(document, KeyValues.UNIT_P.ToString(), ref getValue);
                Unit_P = getValue;
                getValue = "";
                GetAttribute(document, KeyValues.UNIT_T.ToString(), ref getValue);
                Unit_T = getValue;
                document.Close();
            }
        }
        /// <summary>
        /// Uses the stored Path_ISOSource and the file name Name_PDF2 + ".sPDF". No spec tables are
        /// passed, so LEVEL starts at "1" and can only rise through SetAttribute.
        /// </summary>
        public void Creat(string _sPDF_Folder , bool isGA = false){
            Creat(Path_ISOSource,  _sPDF_Folder,Name_PDF2 + ".sPDF", null,null,null, null, false, false, isGA);
        }
        public void Creat(string _iSO_Source_Path, string _sPDF_Folder, bool isGA = false)
        {
            Creat(_iSO_Source_Path, _sPDF_Folder,Name_PDF2 + ".sPDF", null, null, null, null, false,false, isGA);
        }


        /// <summary>
        /// Builds the sPDF and saves it to _sPDF_Folder/_sPDF_FileName. Path_sPDF is set to that
        /// path on success and to "" on failure.
        /// </summary>
        public void Creat(string _iSO_Source_Path,string _sPDF_Folder,string _sPDF_FileName, List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs, List<DB_MATL_TBL> dB_MATL_TBLs, bool isAreaUsed,bool isPipeSpecUsed, bool isGA  )
        {
            Path_ISOSource = _iSO_Source_Path;
            string newPath = System.IO.Path.Combine(_sPDF_Folder, _sPDF_FileName);
            // This empty document is always replaced by one of the two branches below.
            PdfDocument document = new PdfDocument();
            if (Path_PDF !="" && System.IO.File.Exists(Path_PDF))
            {
                document = PdfSharp.Pdf.IO.PdfReader.Open(Path_PDF);
            }
            else
            {
                // A blank PDF is first written to the target path and then reopened, so the later
                // Save overwrites that same file.
                CreateBlnksPDF(newPath);
                document = PdfSharp.Pdf.IO.PdfReader.Open(newPath);
            }

           
            bool isSaved = false;

            // For files that are not GA, the source file's full text is embedded as ISOSOURCE. Its
            // extension, upper-cased and without the dot, becomes ISOTYPE; for example "line.pcf"
            // gives "PCF".
            if (!isGA)
            {
                iSOSource = System.IO.File.ReadAllText(Path_ISOSource, Encoding.UTF8);
                iSOSource = iSOSource.Replace("�", "");
                SetAttribute(document, KeyValues.ISOSOURCE.ToString(), iSOSource, ref isSaved);
                iSOTYPE = System.IO.Path.GetExtension(Path_ISOSource).Replace(".", "").ToUpper();
                SetAttribute(document, KeyValues.ISOTYPE.ToString(), iSOTYPE, ref isSaved);
            }

            // A Date_Design still at DateTime.MinValue falls back to Date_PDF before it is
            // written.
            if (Date_Design == DateTime.MinValue) Date_Design = Date_PDF;
            

            // LEVEL is reset to "1" and set to "2" here only when spec tables are supplied and
            // UpdateDesignData returns true.
            LEVEL = "1";
            if (s_LINE_SPEC_TBLs != null && s_LINE_SPEC_TBLs.Count > 0)
            {
                if (UpdateDesignData(s_LINE_SPEC_TBLs, s_PIPE_SPEC_TBLs,s_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,  Unit_P,Unit_T,Unit_D, isAreaUsed, isPipeSpecUsed, false))
                {
                    LEVEL = "2";
                }
            }
                

            // LEVEL is written first, so the later SetAttribute calls compare their level against
            // this value.
            SetAttribute(document, KeyValues.LEVEL.ToString(), LEVEL, ref isSaved);
            SetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), IsISOSourceforMultiple.ToString(), ref isSaved);
            SetAttribute(document, KeyValues.PRJ_NAME.ToString(), PRJ_NAME, ref isSaved);
            SetAttribute(document, KeyValues.DATE_DESIGN.ToString(), Date_Design.ToMyDateTime(), ref isSaved);
            SetAttribute(document, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref isSaved);
            SetAttribute(document, KeyValues.LINE_AREA.ToString(), LINE_AREA, ref isSaved);
            SetAttribute(document, KeyValues.LINE_NO.ToString(), LINE_NO, ref isSaved);
            SetAttribute(document, KeyValues.LINE_CLASS.ToString(), LINE_CLASS, ref isSaved);
            SetAttribute(document, KeyValues.NPS.ToString(), LINE_NPS, ref isSaved);
            SetAttribute(document, KeyValues.COMPANY.ToString(), Company, ref isSaved);
           
            SetAttribute(document, KeyValues.NORTHDIR.ToString(),NorthDir, ref isSaved);
            SetAttribute(document, KeyValues.UNIT_L.ToString(), Unit_L.ToString(), ref isSaved);
            // VBox must be non-null at this point. Each value is written with one decimal place,
            // for example 1234.56 becomes "1234.6".
            SetAttribute(document, KeyValues.EAST1.ToString(), VBox.EAST1.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.EAST2.ToString(), VBox.EAST2.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.NORTH1.ToString(), VBox.NORTH1.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.NORTH2.ToString(), VBox.NORTH2.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.EL1.ToString(), VBox.EL1.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.EL2.ToString(), VBox.EL2.ToString("0.0"), ref isSaved);
            SetAttribute(document, KeyValues.LINE_SG.ToString(), LINE_SG, ref isSaved);
            SetAttribute(document, KeyValues.INSUL_SPEC.ToString(), INSUL_SPEC, ref isSaved);
            SetAttribute(document, KeyValues.OPER_TEMP.ToString(), OPER_TEMP, ref isSaved);
            SetAttribute(document, KeyValues.OPER_PRESS.ToString(), OPER_PRESS, ref isSaved);
            // A DGN_TEMP value other than "" or "N/A" makes SetAttribute raise LEVEL from "1" to
            // "2" and rewrite /LEVEL. A file can therefore end at level 2 even when no spec tables
            // were given.
            SetAttribute(document, KeyValues.DGN_TEMP.ToString(), DGN_TEMP, ref isSaved);
            SetAttribute(document, KeyValues.DGN_PRESS.ToString(), DGN_PRESS, ref isSaved);
            SetAttribute(document, KeyValues.LINE_PID.ToString(), LINE_PID, ref isSaved);
            SetAttribute(document, KeyValues.LINE_NOTEFOR_ISO.ToString(), LINE_NOTEFOR_ISO, ref isSaved);
            SetAttribute(document, KeyValues.LINE_FROM.ToString(), LINE_FROM, ref isSaved);
            SetAttribute(document, KeyValues.LINE_TO.ToString(), LINE_TO, ref isSaved);
            SetAttribute(document, KeyValues.PIPE_MATL.ToString(), PIPE_MATL, ref isSaved);
            SetAttribute(document, KeyValues.PIPE_SCH.ToString(), PIPE_SCH, ref isSaved);
            SetAttribute(document, KeyValues.PIPE_CA.ToString(), PIPE_CA, ref isSaved);
            SetAttribute(document, KeyValues.INSUL_THK.ToString(), INSUL_THK, ref isSaved);
            SetAttribute(document, KeyValues.LINE_PHASE.ToString(), LINE_PHASE, ref isSaved);
            SetAttribute(document, KeyValues.LINE_RATING.ToString(), LINE_RATING.ToString(), ref isSaved);
            SetAttribute(document, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref isSaved);
            SetAttribute(document, KeyValues.TEST_PRESS.ToString(), TEST_PRESS, ref isSaved);
            SetAttribute(document, KeyValues.TEST_FLAG.ToString(), TEST_FLAG, ref isSaved);





            // A failed save is swallowed and Path_sPDF is cleared to "" so callers can detect it;
            // the document is closed in both cases.
            try
            {
                document.Save(newPath);
                Path_sPDF = newPath;
            }
            catch
            {
                Path_sPDF = "";
            }

            document.Close();
        }

        /// <summary>
        /// Replaces the embedded source text, ISOTYPE, design date, company, north direction, level
        /// and unit entries in the existing file at path_sPDF. It returns without any change when
        /// the source path is empty or the file does not exist.
        /// </summary>
        public void UpdateISOSource(SReport _sReport, string _iSO_Source_Path,  bool isSave)
        {
            if (_iSO_Source_Path == "" || !System.IO.File.Exists(_iSO_Source_Path)) return;
            PdfDocument document = new PdfDocument();
            // This open is not wrapped in try, so a file that cannot be read throws to the caller.
            document = PdfSharp.Pdf.IO.PdfReader.Open(path_sPDF);
            bool isSaved = false;

            iSOSource = System.IO.File.ReadAllText(_iSO_Source_Path, Encoding.UTF8);
            iSOSource = iSOSource.Replace("�", "");
            SetAttribute(document, KeyValues.ISOSOURCE.ToString(), iSOSource, ref isSaved);
            IsWithISOSource = true;
           
            iSOTYPE = System.IO.Path.GetExtension(_iSO_Source_Path).Replace(".", "").ToUpper();
            SetAttribute(document, KeyValues.ISOTYPE.ToString(), iSOTYPE, ref isSaved);


            // The design date becomes the current time and LEVEL is reset to "1", which overwrites
            // any higher level stored in the file.
            Date_Design = DateTime.Now;
            SetAttribute(document, KeyValues.DATE_DESIGN.ToString(), Date_Design.ToMyDateTime(), ref isSaved);
            SetAttribute(document, KeyValues.COMPANY.ToString(), Company, ref isSaved);
            SetAttribute(document, KeyValues.NORTHDIR.ToString(), NorthDir, ref isSaved);
            LEVEL = "1";

            SetAttribute(document, KeyValues.LEVEL.ToString(), LEVEL, ref isSaved);
            // Length unit: "MM" or "MM." in any case gives mm, and any other text gives inch. When
            // the sReport field is null, the unit comes from EL_PRITERO.UNIT_L instead.
            if (sReport != null)
            {
                if (sReport.INPUT_UNITS_TBL.LENGTH.ToUpper() == "MM" || sReport.INPUT_UNITS_TBL.LENGTH.ToUpper() == "MM.") Unit_L = Unit_Ls.mm; else Unit_L = Unit_Ls.inch;
            }
            else
            {
                Unit_L = EL_PRITERO.UNIT_L;
            }

            // _sReport must be non-null here. Each unit is trimmed, upper-cased and stripped of
            // dots, so " kpa. " becomes "KPA".
            Unit_P = _sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
            SetAttribute(document, KeyValues.UNIT_P.ToString(), Unit_P, ref isSaved);
            Unit_T = _sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
            SetAttribute(document, KeyValues.UNIT_T.ToString(), Unit_T, ref isSaved);
            Unit_D= _sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
            SetAttribute(document, KeyValues.UNIT_D.ToString(), Unit_D, ref isSaved);
            // With isSave false, the edits stay only in memory and are lost at Close, although the
            // instance fields keep the new values.
            if (isSave)
            {
                try
                {
                    document.Save(path_sPDF);
                    Path_sPDF = path_sPDF;
                }
                catch
                {
                    Path_sPDF = "";
                }
            }
            document.Close();
        }

        /// <summary>
        /// Hands back an open document as object, so a caller can make several SetAttribute calls
        /// and finish with a single PDFSaveClose.
        /// </summary>
        public void PDFOpen(ref object doc) 
        {
            doc = PdfReader.Open(Path_sPDF);
        }
        /// <summary>
        /// Saves to Path_sPDF and reports the outcome through isSaved; the document is closed
        /// whether or not the save succeeded.
        /// </summary>
        public void PDFSaveClose(object doc, ref bool isSaved)
        {
            try
            {
                ((PdfDocument)doc).Save(Path_sPDF);
                isSaved = true;
            }
            catch
            {
                isSaved = false;
            }
            ((PdfDocument)doc).Close();
        }
        /// <summary>
        /// Writes one string entry under "/" + keyValue, replacing or adding it, then keeps LEVEL
        /// in step. isSaved only means the value was set in memory; nothing reaches disk until the
        /// document is saved.
        /// </summary>
        public void SetAttribute(object doc, string keyValue, string saveValue, ref bool isSaved)
        {
            if (doc == null) return;
            PdfDocument document = (PdfDocument)doc;
            PdfSharp.Pdf.PdfDictionary.DictionaryElements elements = document.Info.Elements;

            if (elements.ContainsKey("/" + keyValue))
            {
                elements.SetValue("/" + keyValue, new PdfSharp.Pdf.PdfString(saveValue));
            }
            else
            {
                elements.Add(new KeyValuePair<string, PdfSharp.Pdf.PdfItem>("/" + keyValue, new PdfSharp.Pdf.PdfString(saveValue)));
            }

            // Level map: DGN_TEMP gives 2, SREPORT gives 3 and C2ISOSOURCE gives 4, but only for
            // values other than "" and "N/A". LEVEL only rises; for example, with LEVEL "3", a
            // DGN_TEMP of "120" yields 2 and leaves it unchanged.
            string levelValue = "";
            switch (keyValue)
            {
                case "DGN_TEMP":
                    if (saveValue != "") if (saveValue != "N/A") levelValue = "2";
                    break;
                case "SREPORT":
                    if (saveValue != "") if (saveValue != "N/A") levelValue = "3";
                    break;
                case "C2ISOSOURCE":
                    if (saveValue != "") if (saveValue != "N/A") levelValue = "4";
                    break;
            }
            // An empty LEVEL is treated as "1" so that ToInt32 has a number to compare.
            if (LEVEL == "") LEVEL = "1";
            if (levelValue != "" && levelValue.ToInt32() > LEVEL.ToInt32())
            {
                LEVEL = levelValue;
                elements.SetValue("/LEVEL", new PdfSharp.Pdf.PdfString(LEVEL));
            }
            else
            {
                // The one downward step: with IssPDF_DownLevel true and LEVEL at "4", writing a
                // real SREPORT value lowers it to "3".
                if (IssPDF_DownLevel == true  &&  LEVEL == "4")
                {
                    if (levelValue == "3")
                    {
                        LEVEL = levelValue;
                        elements.SetValue("/LEVEL", new PdfSharp.Pdf.PdfString(LEVEL));
                    }
                }
            }

            isSaved = true;
        }
        /// <summary>
        /// Works on an already opened document. getValue becomes the stored text, or "" when the
        /// key is missing, empty or the read fails; a null doc leaves getValue unchanged.
        /// </summary>
        public static void GetAttribute(object doc, string keyValue, ref string getValue)
        {
            if (doc == null) return;
            PdfDocument document = (PdfDocument)doc;
            try
            {
                string strValue = "";
                string checkvalye = document.Info.Elements.GetString("/" + keyValue);
                // Undoes backslash-escaped parentheses in the stored string, so "DN\(150\)" is
                // returned as "DN(150)".
                if (checkvalye != null) strValue = checkvalye.ToString().Replace("\\(", "(").Replace("\\)", ")");
                if (strValue.Length > 0)
                {
                    getValue = strValue;
                }
                else
                {
                    getValue = "";
                }
            }
            catch
            {
                getValue = "";
            }
        }
        /// <summary>
        /// Opens path_sPDF itself for a single key. Any failure, including a failed open, is
        /// swallowed and leaves getValue unchanged.
        /// </summary>
        public void GetAttribute(string keyValue, ref string getValue)
        {
            try
            {
                PdfDocument document = PdfSharp.Pdf.IO.PdfReader.Open(path_sPDF);
                string strValue = "";
                string  checkvalye = document.Info.Elements.GetString("/" + keyValue);
                if (checkvalye != null) strValue = checkvalye.ToString().Replace("\\(", "(").Replace("\\)", ")");
                
                document.Close();
                if (strValue.Length > 0)
                {
                    getValue = strValue;
                }
                else
                {
                    getValue = "";
                }
                document.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only repoints Path_sPDF; the file on disk is not moved or renamed.
        /// </summary>
        public void ReNameTo(string _newPath)
        {
            Path_sPDF = _newPath;
        }

        /// <summary>
        /// Marks each sPDF as matched when any row's EL_REF_FID equals its FILE_ID and sets
        /// STRESSFILE to the given name; otherwise it sets false and "N/A". Every item scans the
        /// whole table, so the work grows with items times rows.
        /// </summary>
        public static void UpdateIsMatchwithSReport(List<SPDF> sPDFs, List<CII_EL_TBL> cII_EL_TBL, string sTRESSFILE)
        {
            foreach (var item in sPDFs)
            {
                if (cII_EL_TBL.Where(r => r.EL_REF_FID == item.FILE_ID).Count() > 0)
                {
                    item.IsMatchwithSReport = true;
                    item.STRESSFILE = sTRESSFILE;

                }
                else
                {
                    item.IsMatchwithSReport = false;
                    item.STRESSFILE = "N/A";
                }
            }
        }
    }
}
