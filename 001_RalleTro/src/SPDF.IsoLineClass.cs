/*
 * Writes line-number, project and design attributes into the PDF at Path_sPDF, and reads piping
 * isometric text (IDF or PCF lines) to get the line class, line number and area. Both save methods
 * follow the same sequence: open the PDF, write key/value pairs through SetAttribute, save to
 * path_sPDF, set Path_sPDF to empty if the save throws, then close. The two static Return methods
 * take the file's lines already split into a list and fill three ref strings. Underscore
 * placeholders in those strings mark values that were not found. Option value 3 takes line number
 * and area from the reference table; the other options parse the file text with a shared delimiter
 * and field-index scheme.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro
{
    public partial class SPDF
    {
        /// <summary>
        /// Base attributes are written on every call. The box coordinates are written only when
        /// VBox.Volumn is positive. The process and design values are written only when
        /// isUpdateDesignParameter is true, so a plain call does not write them.
        /// </summary>
        public void SaveLineNumDesignParameters(bool isUpdateDesignParameter = false)
        {
            PdfDocument document = new PdfDocument();
            // The document is read from Path_sPDF, which must name an existing PDF. The
            // PdfDocument constructed on the line above is replaced by the opened one.
            document = PdfReader.Open(Path_sPDF);

            // One flag is passed by reference through every SetAttribute call in this method, so
            // each call sees any change made by the previous ones.
            bool canwrite = true;

            SetAttribute(document, KeyValues.LEVEL.ToString(), LEVEL, ref canwrite);


            SetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), IsISOSourceforMultiple.ToString(), ref canwrite);

            SetAttribute(document, KeyValues.PRJ_NAME.ToString(), PRJ_NAME, ref canwrite);
            SetAttribute(document, KeyValues.DATE_DESIGN.ToString(), Date_Design.ToMyDateTime(), ref canwrite);


            SetAttribute(document, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref canwrite);
            SetAttribute(document, KeyValues.LINE_AREA.ToString(), LINE_AREA, ref canwrite);
            SetAttribute(document, KeyValues.LINE_NO.ToString(), LINE_NO, ref canwrite);
            SetAttribute(document, KeyValues.LINE_CLASS.ToString(), LINE_CLASS, ref canwrite);
            SetAttribute(document, KeyValues.NPS.ToString(), LINE_NPS, ref canwrite);
            SetAttribute(document, KeyValues.COMPANY.ToString(), Company, ref canwrite);
            SetAttribute(document, KeyValues.NORTHDIR.ToString(), NorthDir, ref canwrite);

            // Coordinates are stored with one decimal place using the "0.0" format, so 1234.56 is
            // written as "1234.6". The whole block is skipped when the box has no positive volume.
            if (VBox.Volumn > 0)
            {
                SetAttribute(document, KeyValues.UNIT_L.ToString(), Unit_L.ToString(),ref canwrite);
                SetAttribute(document, KeyValues.EAST1.ToString(), VBox.EAST1.ToString("0.0"), ref canwrite);
                SetAttribute(document, KeyValues.EAST2.ToString(), VBox.EAST2.ToString("0.0"), ref canwrite);
                SetAttribute(document, KeyValues.NORTH1.ToString(), VBox.NORTH1.ToString("0.0"), ref canwrite);
                SetAttribute(document, KeyValues.NORTH2.ToString(), VBox.NORTH2.ToString("0.0"), ref canwrite);
                SetAttribute(document, KeyValues.EL1.ToString(), VBox.EL1.ToString("0.0"), ref canwrite);
                SetAttribute(document, KeyValues.EL2.ToString(), VBox.EL2.ToString("0.0"), ref canwrite);
            }

            // Process conditions, routing, material, insulation, test data and the pressure and
            // temperature units are written only on an explicit design-parameter update.
            if (isUpdateDesignParameter)
            {
                SetAttribute(document, KeyValues.LINE_SG.ToString(), LINE_SG, ref canwrite);
                SetAttribute(document, KeyValues.INSUL_SPEC.ToString(), INSUL_SPEC, ref canwrite);

                SetAttribute(document, KeyValues.OPER_TEMP.ToString(), OPER_TEMP, ref canwrite);
                SetAttribute(document, KeyValues.OPER_PRESS.ToString(), OPER_PRESS, ref canwrite);
                SetAttribute(document, KeyValues.DGN_TEMP.ToString(), DGN_TEMP, ref canwrite);
                SetAttribute(document, KeyValues.DGN_PRESS.ToString(), DGN_PRESS, ref canwrite);


                SetAttribute(document, KeyValues.LINE_PID.ToString(), LINE_PID, ref canwrite);
                SetAttribute(document, KeyValues.LINE_NOTEFOR_ISO.ToString(), LINE_NOTEFOR_ISO, ref canwrite);


                SetAttribute(document, KeyValues.LINE_FROM.ToString(), LINE_FROM, ref canwrite);
                SetAttribute(document, KeyValues.LINE_TO.ToString(), LINE_TO, ref canwrite);

                SetAttribute(document, KeyValues.PIPE_MATL.ToString(), PIPE_MATL, ref canwrite);
                SetAttribute(document, KeyValues.PIPE_SCH.ToString(), PIPE_SCH, ref canwrite);
                SetAttribute(document, KeyValues.PIPE_CA.ToString(), PIPE_CA, ref canwrite);
                SetAttribute(document, KeyValues.INSUL_THK.ToString(), INSUL_THK, ref canwrite);

                SetAttribute(document, KeyValues.LINE_PHASE.ToString(), LINE_PHASE, ref canwrite);
                SetAttribute(document, KeyValues.LINE_RATING.ToString(), LINE_RATING.ToString(), ref canwrite);

                SetAttribute(document, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref canwrite);
                SetAttribute(document, KeyValues.TEST_PRESS.ToString(), TEST_PRESS, ref canwrite);
                SetAttribute(document, KeyValues.TEST_FLAG.ToString(), TEST_FLAG, ref canwrite);


                SetAttribute(document, KeyValues.UNIT_P.ToString(), Unit_P, ref canwrite);
                SetAttribute(document, KeyValues.UNIT_T.ToString(), Unit_T, ref canwrite);
                
            }








            // The document is saved to path_sPDF, and that path is then copied into Path_sPDF. If
            // the save throws, Path_sPDF becomes an empty string instead.
            try
            {
                document.Save(path_sPDF);
                Path_sPDF = path_sPDF;
            }
            catch
            {
                Path_sPDF = "";
            }
            // Close runs after either outcome of the save. An exception from the open call or from
            // SetAttribute leaves the method before reaching this line.
            document.Close();
        }

        /// <summary>
        /// Uses the same open, write, save and close sequence as the method above, but writes only
        /// the ISISOSOURCEFORMULTIPLE attribute.
        /// </summary>
        public  void SaveIsISOSourceforMultiple()
        {
            PdfDocument document = new PdfDocument();
            document = PdfReader.Open(Path_sPDF);

            bool canwrite = true;
            SetAttribute(document, KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), IsISOSourceforMultiple.ToString(), ref canwrite);




            try
            {
                document.Save(path_sPDF);
                Path_sPDF = path_sPDF;
            }
            catch
            {
                Path_sPDF = "";
            }
            document.Close();
        }

        /// <summary>
        /// Returns the extension upper-cased and without its dot. For example, "line12.idf" gives
        /// "IDF", and a name with no extension gives an empty string.
        /// </summary>
        public static string GetISOType(string name_file)
        {
            return System.IO.Path.GetExtension(name_file).Replace(".", "").ToUpper();
        }
        

      


        /// <summary>
        /// Fills lINE_CLASS, lINE_NO and aREA from IDF records, where the first five characters of
        /// each record carry its code. oPT_IDF_LINEID picks the line-number source: 3 uses the
        /// reference table, 1 reads record -6, 2 reads record -7, and anything else gives
        /// placeholders. The lINE_ID_* strings are field indexes and flags, converted with ToInt32
        /// and ToBool.
        /// </summary>
        public static void ReturnLineClassnNumberfrom_IDF(List<string> lStrings, string name_File2, List<REF_FILES_TBL> rEF_FILES_TBLs,
             string oPT_IDF_LINEID, bool isAreaUsed, string lINE_ID_DELIMITER,
             string lINE_ID_FLUID, string lINE_ID_SERIAL, string lINE_ID_AREA, string lINE_ID_SPLIT,
             string cMBLINE_ID_ORDER, string lINE_ID_START, string lINE_ID_LENGTH, string lINE_ID_LENGTH2,
             ref string aREA, ref string lINE_NO, ref string lINE_CLASS)

        {

            // get line class
            var aa = lStrings.Where(r => r.Length > 6 && new string[] { "-11", "-26" }.Contains(r.Left(5).Trim())).FirstOrDefault();
            // The class comes from the first record longer than six characters whose code is -11
            // or -26, taking the trimmed text after the code field. Without such a record the
            // class is "_".
            if (aa != null)
            {
                lINE_CLASS = aa.Right(aa.Length - 5).Trim();
            }
            else { lINE_CLASS = "_"; }



            // get line no
            if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 3)
            {
                // The stored FILE_NAME is compared as is against the upper-cased file name, so
                // only upper-case table entries can match. The PCF version upper-cases both sides
                // instead.
                var a1 = rEF_FILES_TBLs.FirstOrDefault(r => r.FILE_NAME == name_File2.ToUpper());
                // A file with no reference row gets area "_" and line "-_-".
                if (a1 == null)
                {
                    aREA = "_";
                    lINE_NO = "-_-";
                }
                else
                {
                    lINE_NO = a1.LINENO;
                    // The table's AREA is copied only when areas are used; otherwise the area
                    // placeholder is set.
                    if (isAreaUsed)
                    {
                        aREA = a1.AREA;
                    }
                    else
                    {
                        aREA = "_";
                    }
                }

            }
            else
            {
                string fullline = "";
                string algo = "";
                // Options 1 and 2 differ only in which record code holds the line identifier.
                if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 1) algo = "-6";
                else if (oPT_IDF_LINEID != "" && oPT_IDF_LINEID.ToInt32() == 2) algo = "-7";

                if (algo == "")
                {
                    // Here "-_-" marks an option with no text source, while "_-_" further down
                    // marks a record that was not found.
                    lINE_NO = "-_-";
                    aREA = "_";
                }
                else
                {
                    bool isSectionFound = false;
                    // The first matching record starts the text, and each following -1 record is
                    // appended to it as a continuation. The first record with any other code ends
                    // the scan. Records of six characters or fewer are skipped without ending it.
                    foreach (var item in lStrings)
                    {
                        if (!isSectionFound && item.Length > 6 && item.Left(5).Trim() == algo)
                        {
                            fullline = item.Right(item.Length - 5).Trim();
                            isSectionFound = true;
                        }

                        else if (isSectionFound && item.Length > 6 && item.Left(5).Trim() == "-1")
                        {
                            fullline = fullline + item.Right(item.Length - 5).Trim();
                        }
                        else if (isSectionFound && item.Length > 6 && item.Left(5).Trim() != "-1") break;
                    }
                    if (fullline == "")
                    {
                        lINE_NO = "_-_";
                        aREA = "_";
                    }
                    else
                    {
                        // A leading fractional size written with a hyphen is rewritten, so
                        // "1-1/2-P-101" becomes "1.1/2-P-101" and the size stays one field when
                        // the delimiter is a hyphen. Right(Length - 6) keeps everything after the
                        // six-character prefix.
                        if (fullline.StartsWith("1-1/2-"))
                        {
                            fullline = "1.1/2-" + fullline.Right(fullline.Length - 6);
                        }
                        else if (fullline.StartsWith("2-1/2-"))
                        {
                            fullline = "2.1/2-" + fullline.Right(fullline.Length - 6);
                        }
                        else if (fullline.StartsWith("3-1/2-"))
                        {
                            fullline = "3.1/2-" + fullline.Right(fullline.Length - 6);
                        }

                        // Field indexes are zero-based array positions. For example, with
                        // delimiter "-" and text "2-P-101-A1", fluid index 1 and serial index 2
                        // give "P-101". An index past the last field throws.
                        string[] algo2 = fullline.Split2(lINE_ID_DELIMITER);
                        lINE_NO = algo2[lINE_ID_FLUID.ToInt32()] + "-" + algo2[lINE_ID_SERIAL.ToInt32()];
                        aREA = "_";

                        // When fluid and serial share one field and splitting is on, that field
                        // holds both parts, and MyFunctions cuts it using the start and length
                        // settings. The delimiter-based number set above stays unless the helper
                        // sets break1 to true.
                        if (lINE_ID_FLUID == lINE_ID_SERIAL && lINE_ID_SPLIT.ToBool())
                        {
                            bool break1 = false;
                            bool isoption_1 = (oPT_IDF_LINEID == "3");

                            string l_fluid = "_";
                            string l_serial = "_";
                            string l_area = "_";

                            // The area is cut from the same combined field only when areas are
                            // used and the area index equals the fluid index. The order setting
                            // and the second length are passed only to this three-way splitter.
                            if (isAreaUsed && lINE_ID_FLUID == lINE_ID_AREA)
                            {
                                int cmbLINE_ID_ORDER = cMBLINE_ID_ORDER.ToInt32();

                                MyFunctions.SplitFluidAndSerialAndArea(algo2[lINE_ID_FLUID.ToInt32()], isoption_1, cmbLINE_ID_ORDER,
                                    lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(), lINE_ID_LENGTH2.ToInt32(),
                                    ref break1, ref l_fluid, ref l_serial, ref l_area);
                                if (break1)
                                {
                                    lINE_NO = l_fluid + "-" + l_serial;
                                    aREA = l_area;
                                }

                            }
                            else
                            {
                                MyFunctions.SplitFluidAndSerial(algo2[lINE_ID_FLUID.ToInt32()], lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(),
                                    ref break1, ref l_fluid, ref l_serial);
                                if (break1)
                                {
                                    lINE_NO = l_fluid + "-" + l_serial;
                                }
                            }
                           
                        }
                        else
                        {
                            // With no combined field, the area is read from its own field index
                            // when areas are used; otherwise it stays "_".
                            if (isAreaUsed)
                            {
                                aREA = algo2[lINE_ID_AREA.ToInt32()];
                            }
                        }


                    }
                }


            }

        }

        /// <summary>
        /// Fills the same three values from PCF lines. oPT_PCF_LINEID picks the source: 3 uses the
        /// reference table, 2 uses a named attribute, and 1 uses PIPELINE-REFERENCE. Any other
        /// value, including empty, builds the number from the component attribute names
        /// cOMP_PCF_AREA, cOMP_PCF_FLUID and cOMP_PCF_LINE.
        /// </summary>
        public static void ReturnLineClassnNumberfrom_PCF(List<string> lStrings, string name_File2, List<REF_FILES_TBL> rEF_FILES_TBLs,
             string oPT_PCF_LINEID, string aTT_PCF_LINEID, bool isAreaUsed, string lINE_ID_DELIMITER,
             string lINE_ID_FLUID, string lINE_ID_SERIAL, string lINE_ID_AREA, string lINE_ID_SPLIT,
             string cMBLINE_ID_ORDER, string lINE_ID_START, string lINE_ID_LENGTH, string lINE_ID_LENGTH2,
             string cOMP_PCF_AREA, string cOMP_PCF_FLUID, string cOMP_PCF_LINE,
             ref string aREA, ref string lINE_NO, ref string lINE_CLASS)

        {

            // get line class
            var aa = lStrings.Where(r => r.Trim().StartsWith("PIPING-SPEC")).FirstOrDefault();
            // The class is the first line starting with PIPING-SPEC after leading whitespace, with
            // that keyword removed and the rest trimmed; otherwise the class is "_".
            if (aa != null)
            {
                lINE_CLASS = aa.Replace("PIPING-SPEC", "").Trim();
            }
            else { lINE_CLASS = "_"; }



            // get line no
            if (oPT_PCF_LINEID != "" && oPT_PCF_LINEID.ToInt32() == 3)
            {
                // File names are compared case-insensitively by upper-casing both sides.
                var a1 = rEF_FILES_TBLs.FirstOrDefault(r => r.FILE_NAME.ToUpper() == name_File2.ToUpper());
                if (a1 == null)
                {
                    aREA = "_";
                    lINE_NO = "-_-";
                }
                else
                {
                    lINE_NO = a1.LINENO;
                    if (isAreaUsed)
                    {
                        aREA = a1.AREA;
                    }
                    else
                    {
                        aREA = "_";
                    }
                }

            }
            else if (oPT_PCF_LINEID != "" && (oPT_PCF_LINEID.ToInt32() == 1 || oPT_PCF_LINEID.ToInt32() == 2))
            {
                string fullline = "";
                // Option 2 reads the attribute named in aTT_PCF_LINEID, matched together with a
                // trailing space. Option 1 reads PIPELINE-REFERENCE, and that line is matched
                // without trimming, so it must start in the first column.
                if (oPT_PCF_LINEID.ToInt32() == 2)
                {
                    var aa1 = lStrings.Where(r => r.Trim().StartsWith(aTT_PCF_LINEID + " ")).FirstOrDefault();
                    if (aa1 != null)
                    {
                        fullline = aa1.Replace(aTT_PCF_LINEID + " ", "").Trim();
                    }
                }
                else
                {
                    var aa1 = lStrings.Where(r => r.StartsWith("PIPELINE-REFERENCE ")).FirstOrDefault();
                    if (aa1 != null)
                    {
                        fullline = aa1.Replace("PIPELINE-REFERENCE ", "").Trim();
                    }
                }

                // With no identifier text, the method returns at once with placeholders and skips
                // the splitting below.
                if (fullline == "")
                {
                    lINE_NO = "_-_";
                    aREA = "_";
                    return;
                }

                // Splitting and field selection work exactly as in the IDF method, so the same
                // zero-based indexes apply.
                string[] algo2 = fullline.Split2(lINE_ID_DELIMITER);
                lINE_NO = algo2[lINE_ID_FLUID.ToInt32()] + "-" + algo2[lINE_ID_SERIAL.ToInt32()];
                aREA = "_";


                // A shared fluid and serial field is split by MyFunctions only when splitting is
                // on; the result replaces the number only when break1 comes back true.
                if (lINE_ID_FLUID == lINE_ID_SERIAL && lINE_ID_SPLIT.ToBool())
                {
                    bool break1 = false;
                    bool isoption_1 = (oPT_PCF_LINEID == "3");

                    string l_fluid = "_";
                    string l_serial = "_";
                    string l_area = "_";

                    if (isAreaUsed && lINE_ID_FLUID == lINE_ID_AREA)
                    {
                        int cmbLINE_ID_ORDER = cMBLINE_ID_ORDER.ToInt32();

                        MyFunctions.SplitFluidAndSerialAndArea(algo2[lINE_ID_FLUID.ToInt32()], isoption_1, cmbLINE_ID_ORDER,
                            lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(), lINE_ID_LENGTH2.ToInt32(),
                            ref break1, ref l_fluid, ref l_serial, ref l_area);
                        if (break1)
                        {
                            lINE_NO = l_fluid + "-" + l_serial;
                            aREA = l_area;
                        }

                    }
                    else
                    {
                        MyFunctions.SplitFluidAndSerial(algo2[lINE_ID_FLUID.ToInt32()], lINE_ID_START.ToInt32(), lINE_ID_LENGTH.ToInt32(),
                            ref break1, ref l_fluid, ref l_serial);
                        if (break1)
                        {
                            lINE_NO = l_fluid + "-" + l_serial;
                        }
                    }

                }
                else
                {
                    // The area comes from its own field only when areas are used.
                    if (isAreaUsed)
                    {
                        aREA = algo2[lINE_ID_AREA.ToInt32()];
                    }
                }



            }
            else
            {


                // Without area use, aREA keeps whatever value the caller passed in, because this
                // branch assigns it only inside this block.
                if (isAreaUsed)
                {
                    var aa1 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_AREA)).FirstOrDefault();
                    if (aa1 != null)
                    {
                        aREA = aa1.Replace(cOMP_PCF_AREA, "").Trim();
                    }
                    else
                    {
                        // If no line starts with the full attribute name, the search is retried
                        // without the "COMPONENT-" part, so "COMPONENT-ATTRIBUTE5" becomes
                        // "ATTRIBUTE5". Reassigning the parameter changes only the local copy.
                        cOMP_PCF_AREA = cOMP_PCF_AREA.Replace("COMPONENT-", "");
                        var aa2 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_AREA)).FirstOrDefault();
                        if (aa2 != null)
                        {
                            aREA = aa2.Replace(cOMP_PCF_AREA, "").Trim();
                        }
                        else { aREA = "_"; }

                    }
                }


                // The fluid part starts lINE_NO, falling back the same way as the area and ending
                // as "_" when neither name matches.
                var aa3 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_FLUID)).FirstOrDefault();
                if (aa3 != null)
                {
                    lINE_NO = aa3.Replace(cOMP_PCF_FLUID, "").Trim();
                }
                else
                {
                    cOMP_PCF_FLUID = cOMP_PCF_FLUID.Replace("COMPONENT-", "");
                    var aa4 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_FLUID)).FirstOrDefault();
                    if (aa4 != null)
                    {
                        lINE_NO = aa4.Replace(cOMP_PCF_FLUID, "").Trim();
                    }
                    else
                    { lINE_NO = "_"; }
                }


                // The line part is appended after a hyphen, and a missing line part appends "-_".
                // If both fluid and line are missing, the result is "_-_".
                var aa5 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_LINE)).FirstOrDefault();
                if (aa5 != null)
                {
                    lINE_NO = lINE_NO + "-" + aa5.Replace(cOMP_PCF_LINE, "").Trim();
                }
                else
                {
                    cOMP_PCF_LINE = cOMP_PCF_LINE.Replace("COMPONENT-", "");
                    var aa6 = lStrings.Where(r => r.Trim().StartsWith(cOMP_PCF_LINE)).FirstOrDefault();
                    if (aa6 != null)
                    {
                        lINE_NO = lINE_NO + "-" + aa6.Replace(cOMP_PCF_LINE, "").Trim();
                    }
                    else { lINE_NO = lINE_NO + "-_"; }
                }
            }

        }
       
        
      








    }//class
}//nm
