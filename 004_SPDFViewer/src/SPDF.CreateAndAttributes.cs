/*
 * Builds and updates the metadata of a PDF drawing record. Every value is stored as a string entry
 * in the PDF document information dictionary, under the key name prefixed with a slash. Creat and
 * UpdateISOSource each open a PdfDocument, write a run of entries through SetAttribute, then save
 * and close it, leaving Path_sPDF empty when the save throws. SetAttribute also keeps the shared
 * LEVEL field in step by raising it when certain keys get a real value, so callers reset LEVEL
 * before writing and write the LEVEL entry last. GetAttribute reads entries back, and
 * UpdateIsMatchwithSReport flags records against stress-report element rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using RalleTro.Tools;
using OxyPlot;
using RalleTro.Extensions;

namespace SPDFViewer
{
    #region//////////////////////////////////////// For SPDF
    public partial class SPDF
    {
        public void Creat(string _iSO_Source_Path, string _sPDF_Folder, string _sPDF_FileName, List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs, List<DB_MATL_TBL> dB_MATL_TBLs, bool isAreaUsed, bool isPipeSpecUsed)
        {
            // Kept on the instance because the ISO source text and its type are read from this
            // path below.
            this.Path_ISOSource = _iSO_Source_Path;

            string path = Path.Combine(_sPDF_Folder, _sPDF_FileName);
            PdfDocument doc = new PdfDocument();
            // When a PDF already exists at Path_PDF its entries are loaded from there, but the
            // result is saved to the path built from folder and file name, so the file at Path_PDF
            // is left unchanged unless both paths are the same.
            if (this.Path_PDF != "" && File.Exists(this.Path_PDF))
            {
                doc = PdfReader.Open(this.Path_PDF);
            }
            else// Create a new PDF document in the working folder
            {
                // The blank file is written first and then reopened, so both branches edit a
                // document read from disk.
                this.CreateBlnksPDF(path);
                doc = PdfReader.Open(path);
            }

            // isS is passed by reference to every SetAttribute call, which only ever sets it to
            // true; this method never reads it afterwards.
            bool isS = false;

            // ISOSource
            this.iSOSource = File.ReadAllText(Path_ISOSource, System.Text.Encoding.UTF8);
            // Strips the Unicode replacement character, which UTF-8 decoding leaves in place of
            // invalid bytes, before the text is stored as an entry.
            this.iSOSource = this.iSOSource.Replace("�", "");
            this.SetAttribute(doc, SPDF.KeyValues.ISOSOURCE.ToString(), this.iSOSource, ref isS);
            // The ISO type is the file extension without its dot, upper-cased, e.g. "line.pcf"
            // gives "PCF".
            this.iSOTYPE = Path.GetExtension(Path_ISOSource).Replace(".", "").ToUpper();
            this.SetAttribute(doc, SPDF.KeyValues.ISOTYPE.ToString(), this.iSOTYPE, ref isS);
            // ISOSource

            this.Date_Design = DateTime.Now;
            this.SetAttribute(doc, KeyValues.DATE_DESIGN.ToString(), this.Date_Design.ToMyDateTime(), ref isS);
            this.SetAttribute(doc, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref isS);
            this.SetAttribute(doc, KeyValues.LINE_AREA.ToString(), this.LINE_AREA, ref isS);
            this.SetAttribute(doc, KeyValues.LINE_NO.ToString(), this.LINE_NO, ref isS);
            this.SetAttribute(doc, KeyValues.LINE_CLASS.ToString(), this.LINE_CLASS, ref isS);
            this.SetAttribute(doc, KeyValues.NPS.ToString(), this.LINE_NPS, ref isS);
            this.SetAttribute(doc, KeyValues.COMPANY.ToString(), Company, ref isS);
            this.SetAttribute(doc, KeyValues.NORTHDIR.ToString(), NorthDir, ref isS);
            // Box coordinates are stored with one decimal place, e.g. 1234.56 becomes "1234.6".
            this.SetAttribute(doc, KeyValues.EAST1.ToString(), VBox.EAST1.ToString("0.0"), ref isS);
            this.SetAttribute(doc, KeyValues.EAST2.ToString(), VBox.EAST2.ToString("0.0"), ref isS);
            this.SetAttribute(doc, KeyValues.NORTH1.ToString(), VBox.NORTH1.ToString("0.0"), ref isS);
            this.SetAttribute(doc, KeyValues.NORTH2.ToString(), VBox.NORTH2.ToString("0.0"), ref isS);
            this.SetAttribute(doc, KeyValues.EL1.ToString(), VBox.EL1.ToString("0.0"), ref isS);
            this.SetAttribute(doc, KeyValues.EL2.ToString(), VBox.EL2.ToString("0.0"), ref isS);

            // Reset so that a level left by an earlier record does not carry over; it is raised to
            // 2 only when a line spec is matched below.
            LEVEL = "1";
            if (s_LINE_SPEC_TBLs != null && s_LINE_SPEC_TBLs.Count > 0)
            {
                // Only the part before the first "|" is parsed, and it must have at least four
                // dash-separated parts: index 0 is taken as area, 1 as fluid, 2 as line and 3 as
                // class.
                string[] area_Line_Fluid_Class_Psize = LINE_NO5.Split2("|")[0].Split2("-");
                string area = area_Line_Fluid_Class_Psize[0];
                string fluid = area_Line_Fluid_Class_Psize[1];
                string line = area_Line_Fluid_Class_Psize[2];
                string class_ = area_Line_Fluid_Class_Psize[3];
                S_LINE_SPEC_TBL spec;
                // Fluid and line are always matched; area is compared only when isAreaUsed is
                // true, and class only when isPipeSpecUsed is true.
                if (isAreaUsed && isPipeSpecUsed)
                {
                    // Among the matching rows, the one with the largest PSIZE read as an integer
                    // wins, e.g. sizes 2, 6 and 4 pick the 6 row; FirstOrDefault gives null when
                    // nothing matches.
                    spec = s_LINE_SPEC_TBLs.Where(r => r.UNIT == area && r.FLUID == fluid && r.LINE == line && r.CLASS == class_).OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                }
                else if (isAreaUsed && isPipeSpecUsed == false)
                {
                    spec = s_LINE_SPEC_TBLs.Where(r => r.UNIT == area && r.FLUID == fluid && r.LINE == line).OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                }
                else if (isAreaUsed == false && isPipeSpecUsed)
                {
                    spec = s_LINE_SPEC_TBLs.Where(r => r.FLUID == fluid && r.LINE == line && r.CLASS == class_).OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                }
                else
                {
                    spec = s_LINE_SPEC_TBLs.Where(r => r.FLUID == fluid && r.LINE == line).OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                }
                
                // Without a matching spec the level stays 1 and only the base entries written
                // above are kept.
                if (spec != null)
                {
                    // Set before any spec value is written; the DGN_TEMP call below could also
                    // raise the level to 2 through SetAttribute.
                    LEVEL = "2";
                    // Dashes in the class are swapped for '^' so that the class stays a single
                    // field when the line number is split on "-" as above.
                    this.LINE_NO5 = GetLINENO5(spec.UNIT, this.LINE_NO, spec.CLASS.Replace('-','^'), spec.PSIZE.PSize_NPS());

                    ///Result is Re-saved to be correct LINE_NO5
                    this.SetAttribute(doc, KeyValues.LINE_NO5.ToString(), this.LINE_NO5, ref isS);
                    // These entries are written again after LINE_NO5 has been rebuilt from the
                    // matched spec.
                    this.SetAttribute(doc, KeyValues.LINE_AREA.ToString(), this.LINE_AREA, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_NO.ToString(), this.LINE_NO, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_CLASS.ToString(), this.LINE_CLASS, ref isS);
                    this.SetAttribute(doc, KeyValues.NPS.ToString(), this.LINE_NPS, ref isS);
                    this.SetAttribute(doc, KeyValues.PRJ_NAME.ToString(), this.PRJ_NAME, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_SG.ToString(), spec.T_SG, ref isS);
                    this.SetAttribute(doc, KeyValues.INSUL_SPEC.ToString(), spec.ITCODE, ref isS);
                    this.SetAttribute(doc, KeyValues.OPER_TEMP.ToString(), spec.OPER_TEMP, ref isS);
                    this.SetAttribute(doc, KeyValues.OPER_PRESS.ToString(), spec.OPER_PRESS, ref isS);
                    this.SetAttribute(doc, KeyValues.DGN_TEMP.ToString(), spec.DGN_TEMP, ref isS);
                    this.SetAttribute(doc, KeyValues.DGN_TEMP_MAX.ToString(), spec.DGN_TEMP_MAX.ToString(), ref isS);
                    // When the design temperature has no range, the minimum is shown as "-"
                    // instead of repeating the maximum.
                    this.SetAttribute(doc, KeyValues.DGN_TEMP_MIN.ToString(), spec.DGN_TEMP_MAX == spec.DGN_TEMP_MIN ? "-" : spec.DGN_TEMP_MIN.ToString(), ref isS);
                    this.SetAttribute(doc, KeyValues.DGN_PRESS.ToString(), spec.DGN_PRESS, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_PID.ToString(), spec.PID, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_NOTEFOR_ISO.ToString(), spec.NOTEFOR_ISO, ref isS);

                    this.SetAttribute(doc, KeyValues.LINE_FROM.ToString(), spec.FROM_P, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_TO.ToString(), spec.TO_P, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_PHASE.ToString(), spec.PHASE, ref isS);
                    this.SetAttribute(doc, KeyValues.LINE_RATING.ToString(), spec.LINE_RATING.ToString(), ref isS);
                    this.SetAttribute(doc, KeyValues.TEST_PRESS.ToString(), spec.TEST_HYD, ref isS);
                    this.SetAttribute(doc, KeyValues.TEST_FLAG.ToString(), spec.TEST_FLAG, ref isS);

                    // "TBD" stays in place for any value whose pipe spec row or material row is
                    // not found.
                    string pipe_MATL = "TBD";
                    string pipe_SCH = "TBD";
                    string pipe_CA = "TBD";
                    // The pipe spec row must match both the class and the exact size string of the
                    // chosen line spec; the first such row is used.
                    var pipe_spec = s_PIPE_SPEC_TBLs.Where(r => r.PIPE_PIPESPEC == spec.CLASS && r.PIPE_PSIZE == spec.PSIZE).FirstOrDefault();
                    if (pipe_spec != null)
                    {
                        var mAT_CODE = pipe_spec.PIPE_MATCODE;
                        pipe_SCH = pipe_spec.PIPE_PSCH;
                        pipe_CA = pipe_spec.PIPE_CA.ToString();
                        var dB_MATL_TBL = dB_MATL_TBLs.Where(r => r.MATL_ID == mAT_CODE).FirstOrDefault();
                        if (dB_MATL_TBL != null)
                        {
                            // The material code in parentheses is cut out of the description, e.g.
                            // code 12 with "CS PIPE (12)" gives "CS PIPE ".
                            pipe_MATL = dB_MATL_TBL.MATL_C2_DESC.Replace("(" + mAT_CODE.ToString() + ")", "");
                        }
                    }
                    this.SetAttribute(doc, KeyValues.PIPE_MATL.ToString(), pipe_MATL, ref isS);
                    this.SetAttribute(doc, KeyValues.PIPE_SCH.ToString(), pipe_SCH, ref isS);
                    this.SetAttribute(doc, KeyValues.PIPE_CA.ToString(), pipe_CA, ref isS);

                    // With an empty insulation table this block is skipped, so a reopened file
                    // keeps whatever INSUL_THK and INSUL_DEN entries it already had.
                    if (s_INSUL_SPEC_TBLs.Count() > 0)
                    {
                        string unit_T = "";
                        double insul_Thk = 0.0;
                        double insul_Den = 0.0;
                        // Thickness, density and temperature unit come back through the ref
                        // arguments, looked up from size, insulation code and the operating and
                        // hold temperatures.
                        S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(s_INSUL_SPEC_TBLs, spec.PSIZE, spec.ITCODE,
                            spec.OPER_TEMP_MAX, spec.OPER_TEMP_MIN, spec.HOLD_TEMP,
                            ref unit_T, ref insul_Thk, ref insul_Den);
                        // Density is reported only when both thickness and density are positive;
                        // the thickness is still written when it is 0.
                        if (insul_Thk > 0 && insul_Den > 0)
                        {
                            INSUL_DEN = insul_Den.ToString();
                        }
                        else
                        {
                            INSUL_DEN = "N/A";
                        }
                        this.SetAttribute(doc, KeyValues.INSUL_THK.ToString(), insul_Thk.ToString(), ref isS);
                        this.SetAttribute(doc, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref isS);
                    }
                }
            }

            //after 3MD & spec
            this.SetAttribute(doc, KeyValues.LEVEL.ToString(), LEVEL, ref isS);
            // Written after all spec entries, so the stored LEVEL reflects any raise made inside
            // SetAttribute.
            this.SetAttribute(doc, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), this.IsISOSourceforMultiple.ToString(), ref isS);
            //after 3MD & spec

            // Save the PDF file
            try
            {
                // On success Path_sPDF points at the new file.
                doc.Save(path);
                Path_sPDF = path;
            }
            catch// File being processed
            {
                // An empty Path_sPDF tells callers the save failed; the document is still closed
                // below.
                Path_sPDF = "";
            }

            // Close the PDF document
            doc.Close();
        }

        /// <summary>
        /// Replaces the ISO source in the file at path_sPDF and rewrites the date, company, north
        /// direction, level and unit entries; returns without any change when the source path is
        /// empty or missing.
        /// </summary>
        public void UpdateISOSource(SReport _sReport, string _iSO_Source_Path, bool isSave)
        {
            if (_iSO_Source_Path == "" || !File.Exists(_iSO_Source_Path))
                return;
            PdfDocument doc = new PdfDocument();
            // Opens the file at path_sPDF, so that file must already exist.
            doc = PdfReader.Open(this.path_sPDF);

            bool isS = false;
            
            // ISOSource
            this.iSOSource = File.ReadAllText(_iSO_Source_Path, System.Text.Encoding.UTF8);
            this.iSOSource = this.iSOSource.Replace("�", "");
            this.SetAttribute(doc, SPDF.KeyValues.ISOSOURCE.ToString(), this.iSOSource, ref isS);
            // This flag is set on the instance only; no entry is written for it here.
            this.IsWithISOSource = true;
            this.iSOTYPE = Path.GetExtension(_iSO_Source_Path).Replace(".", "").ToUpper();
            this.SetAttribute(doc, SPDF.KeyValues.ISOTYPE.ToString(), this.iSOTYPE, ref isS);
            // ISOSource

            this.Date_Design = DateTime.Now;
            this.SetAttribute(doc, KeyValues.DATE_DESIGN.ToString(), this.Date_Design.ToMyDateTime(), ref isS);
            this.SetAttribute(doc, KeyValues.COMPANY.ToString(), Company, ref isS);
            this.SetAttribute(doc, KeyValues.NORTHDIR.ToString(), NorthDir, ref isS);

            // None of the keys written above raise the level inside SetAttribute, so the LEVEL
            // entry written next is "1".
            LEVEL = "1";

            //after 3MD & spec
            this.SetAttribute(doc, KeyValues.LEVEL.ToString(), this.LEVEL, ref isS);

            // The length unit follows the sReport member rather than the parameter: "MM" or "MM."
            // in any case gives mm, anything else gives Inch, and a null member falls back to
            // EL_PRITERO.UNIT_L; no entry is written for it.
            if (sReport != null)
            {
                if (sReport.INPUT_UNITS_TBL.LENGTH.ToUpper() == "MM" || sReport.INPUT_UNITS_TBL.LENGTH.ToUpper() == "MM.")
                    this.Unit_L = Unit_Ls.mm;
                else
                    this.Unit_L = Unit_Ls.Inch;
            }
            else
            {
                this.Unit_L = EL_PRITERO.UNIT_L;
            }

            // Units are normalised by trimming, upper-casing and dropping dots, e.g. " kg/cm2. "
            // becomes "KG/CM2".
            this.Unit_P = _sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
            this.SetAttribute(doc, KeyValues.UNIT_P.ToString(), this.Unit_P, ref isS);
            this.Unit_T = _sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
            this.SetAttribute(doc, KeyValues.UNIT_T.ToString(), this.Unit_T, ref isS);
            this.Unit_D = _sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
            this.SetAttribute(doc, KeyValues.UNIT_D.ToString(), this.Unit_D, ref isS);
            //after 3MD & spec

            // Save the PDF file
            if (isSave)
            {
                // When isSave is false the entries change only in memory and are lost on Close,
                // although the instance fields above are already updated.
                try
                {
                    doc.Save(path_sPDF);
                    Path_sPDF = path_sPDF;
                }
                catch
                {
                    Path_sPDF = "";
                }
            }

            // Close the PDF document
            doc.Close();
        }

        #region //////////////////////////////// SET & GET SPDF File attribute
        /// <summary>
        /// PDF Type recognize Empty string as Error while PdfItem null as new object
        /// 현재의 Time으로 설정되며 Save를 하지 않는 한 영구적으로 저장되지 않음.
        /// Doc와 Save()중간에 doc.Save(file_Path)가 있어 File을 Refresh해줌.
        /// </summary>
        /// <param name="doc"></param>
        public void PDFOpen(ref object doc)
        {
            // Hands the opened document back as object so that a caller can make several
            // SetAttribute calls and then pass it to PDFSaveClose.
            PdfDocument pdfDocument = PdfReader.Open(this.Path_sPDF);
            doc = pdfDocument;
        }
        public void PDFSaveClose(object doc, ref bool isSaved)
        {
            // Saves to the current Path_sPDF; isSaved reports whether the save succeeded, and the
            // document is closed in both cases.
            PdfDocument pdfDocument = (PdfDocument)doc;
            try
            {
                pdfDocument.Save(this.Path_sPDF);
                isSaved = true;
            }
            catch
            {
                isSaved = false;
            }
            pdfDocument.Close();
        }
        public void SetAttribute(object doc, string keyValue, string saveValue, ref bool isSaved)
        {
            if (doc == null)
                return;
            PdfDocument pdfDocument = (PdfDocument)doc;
            // Entries live in the document information dictionary, whose keys are PDF names and so
            // carry a leading slash.
            PdfDictionary.DictionaryElements dictionary = pdfDocument.Info.Elements;
            // The key is replaced when present and added otherwise, so it never appears twice.
            if (dictionary.ContainsKey("/" + keyValue))
            {
                dictionary.SetValue("/" + keyValue, new PdfString(saveValue));
            }
            else
            {
                dictionary.Add(new KeyValuePair<string, PdfItem>("/" + keyValue, new PdfString(saveValue)));
            }

            string checkLEVEL = "";
            // Only three keys affect the level: DGN_TEMP gives 2, SREPORT gives 3 and C2ISOSOURCE
            // gives 4, and only when the value is neither empty nor "N/A".
            switch (keyValue)
            {
                case "DGN_TEMP":
                    if (saveValue != "" && saveValue != "N/A")
                        checkLEVEL = "2";
                    break;
                case "SREPORT"://  Level. 3 is only when not uploaded etc..(iso)
                    if (saveValue != "" && saveValue != "N/A")
                        checkLEVEL = "3";
                    break;
                case "C2ISOSOURCE":
                    if (saveValue != "" && saveValue != "N/A")
                        checkLEVEL = "4";
                    break;
            }
            // An empty level is treated as 1 before the comparison.
            if (LEVEL == "")
                LEVEL = "1";
            // The level only rises, e.g. with LEVEL "2", writing SREPORT = "x" gives check 3 > 2,
            // so LEVEL becomes "3" and the /LEVEL entry is updated at once.
            if (checkLEVEL != "" && checkLEVEL.ToInt32() > LEVEL.ToInt32())
            {
                LEVEL = checkLEVEL;

                // For File Write (UI is Not Used)
                dictionary.SetValue("/LEVEL", new PdfString(LEVEL));
                // For File Write (UI is Not Used)
            }
            else
            {
                // With the static down-level flag set, writing SREPORT to a level 4 record drops
                // it back to 3; no other lowering happens.
                if (SPDF.IssPDF_DownLevel)
                {
                    if (LEVEL == "4" && checkLEVEL == "3")
                    {
                        LEVEL = checkLEVEL;

                        // For File Write (UI is Not Used)
                        dictionary.SetValue("/LEVEL", new PdfString(LEVEL));
                    }
                }
            }
            // Means only that the entry was put into the in-memory dictionary, not that the file
            // was saved; it is left unchanged when doc is null.
            isSaved = true;
        }
        public static void GetAttribute(object doc, string keyValue, ref string getValue)
        {
            if (doc == null)
                return;
            // Reads from an already open document, so it is the cheap choice for many reads after
            // PDFOpen; getValue is left unchanged when doc is null.
            PdfDocument pdfDocument = (PdfDocument)doc;
            try
            {
                string s = "";
                // Backslash-escaped parentheses in the value read back are turned into plain ones,
                // e.g. \(A\) becomes (A).
                var pdfString = pdfDocument.Info.Elements.GetString("/" + keyValue);// You can't use PdfItem casting directly string
                // Create on Admin. is workding check! Is not a text type?
                // Create on Admin. is workding check! Is not a text type?
                if (pdfString != null) s = pdfString.ToString().Replace("\\(", "(").Replace("\\)", ")");
                // Create on Admin. is workding check! Is not a text type?
                // Create on Admin. is workding check! Is not a text type?
                if (s.Length > 0)
                {
                    getValue = s;
                }
                else// If mdb is too old then Create on Admin.  Keyvalue of PIPE_MATL & Operation inputs are not exist.
                {
                    // A missing or empty entry gives an empty string.
                    getValue = "";
                }
            }
            catch// File being processed
            {
                // Any exception while reading also gives an empty string.
                getValue = "";
            }
        }
        public void GetAttribute(string keyValue, ref string getValue)
        {
            try
            {
                // Each call opens and parses the whole file at path_sPDF; unlike the static
                // overload, an exception leaves getValue as it was.
                PdfDocument pdf = PdfReader.Open(this.path_sPDF);
                string s = "";
                var pdfString = pdf.Info.Elements.GetString("/" + keyValue);// You can't use PdfItem casting directly string
                // Create on Admin. is workding check! Is not a text type?
                // Create on Admin. is workding check! Is not a text type?
                if (pdfString != null) s = pdfString.ToString().Replace("\\(", "(").Replace("\\)", ")");
                // Create on Admin. is workding check! Is not a text type?
                // Create on Admin. is workding check! Is not a text type?
                pdf.Close();
                if (s.Length > 0)
                {
                    getValue = s;
                }
                else// If mdb is too old then Create on Admin.  Keyvalue of PIPE_MATL & Operation inputs are not exist.
                {
                    getValue = "";
                }
                pdf.Close();
            }
            catch// File being processed
            {
            }
        }
        public void ReNameTo(string _newPath)
        {
            // Only the stored path changes; no file is moved or renamed on disk.
            this.Path_sPDF = _newPath;
        }
        #endregion
        public static void UpdateIsMatchwithSReport(List<SPDF> sPDFs, List<CII_EL_TBL> cII_EL_TBL, string sTRESSFILE)
        {
            // Each record is checked against the whole element list, so the cost grows with
            // records times elements.
            foreach (SPDF sPDF in sPDFs)
            {
                // A record matches when any element row refers to its FILE_ID; matched records get
                // the given stress file name and the rest get "N/A".
                if (cII_EL_TBL.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Count() > 0)
                {
                    sPDF.IsMatchwithSReport = true;
                    sPDF.STRESSFILE = sTRESSFILE;
                }
                else
                {
                    sPDF.IsMatchwithSReport = false;
                    sPDF.STRESSFILE = "N/A";
                }
            }
        }
    }
    #endregion////////////////////////////////////////
}
