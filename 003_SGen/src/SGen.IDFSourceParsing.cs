using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data.OleDb;
using System.Windows;
using System.IO;
using RalleTro.Tools;
using RalleTro;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class SGen
    {

        /// <summary>
        /// mAXNODE enters as the highest node number already in use and leaves raised by 10 for
        /// every node created in step 6; nodes deleted later do not lower it. uNITS_CO_ORDS and
        /// uNITS_BORE are overwritten with "MM" below, whatever the caller passed. sender is cast
        /// to BackgroundWorker for every progress report and cancellation check, so it must be one.
        /// </summary>
        private void SaveTextFileToDB_IDF(ref int mAXNODE, ref string uNITS_BORE, ref string uNITS_CO_ORDS, ref string uNITS_WEIGHT, object sender)

        {
            // iRowIndex is the 1-based line number stored as SOUR_LN. When the parse loop meets a
            // -20 record it breaks with iRowIndex on that line, and the material loop starts at
            // iRowIndex - 1, the same line as a zero-based index. Without a -20 record it ends at
            // Length + 1, so the material loop does not run.
            int iRowIndex = 0;
            int i = 0;
            string s = "";
            string scomp2 = "";
            int ii = 0;
            int iANGLE;
            double dX = 0;
            double dY = 0;
            double dZ = 0;
            string[] sParts;
            string s5 = "";
            string s21 = "";
            // Remembers the code of the last record that was not a -1 continuation, so
            // continuation text can be appended to the field that record opened and its category
            // still applies.
            int jis_SCODE_CATE = 0;
            // Code read from the current line's first five characters; -10000 stands for a blank
            // or non-numeric code field.
            int iscode_SCODE_CATE = 0;
            string scomp_ref2 = "";
            string scomp_ref2_2 = "";
            string s22 = "";
            string s_COMP = "";
            string s_COMP80 = "";
            string s_COMP81 = "";
            string s_COMP82 = "";
            string s_COMP83 = "";
            string s_COMP84 = "";
            string s_COMP85 = "";
            string s_COMP86 = "";
            string s_COMP87 = "";
            string s_COMP88 = "";
            string s_COMP89 = "";
            // Material id parsed from the first attribute field of the latest component record; it
            // feeds SOUR_MATL_ID and decides which id a pending -22 spec is tagged with.
            int key = 0;
            // Holds the last positive key seen, so a spec that follows a record with material id 0
            // can still be tagged when the current code is 76, 91, 93 or 96.
            int val = 0;
            string doc = "";
            string for_file = "";
            double frm = 0;
            string get_file = "";
            // Set by GetDataFromIDF to tell whether the line yielded usable data; the row's
            // coordinates, sizes and category are filled only when it is true.
            bool sOUR_CONTENTSChk = false;
            // The three per-file arrays are indexed by FILE_ID but sized by the number of
            // REF_FILES_TBLs rows, so each IDF FILE_ID must be less than that count. Files without
            // a 300 or 301 record pass 0 for all three values in step 6.
            double[] dN300 = new double[REF_FILES_TBLs.Count()];
            double[] dB300 = new double[REF_FILES_TBLs.Count()];
            double[] dH300 = new double[REF_FILES_TBLs.Count()];
            int MATCODE = 0;
            string SCH = "";
            string MATPSCH = "";
            int js_SCOMP_REF2 = 0;
            int j_scomp = 0;
            int NODE = 0;
            int DEL_NODE = 0;
            int SET = 0;
            int fILE_ID = 0;
            // Collects node numbers removed in step 7.1, each followed by '-'.
            string wnd = "";
            string sArea = "";
            string checkedString_Area = "";
            string save_PIPESPEC = "";
            // Set when a spec change gives more rows a spec, so the scan of the file starts over.
            bool bRepeat = false;
            string is_SOUR_CATE = "";
            string lINE_ID_CATE_IDF = "";
            string[] sOUR_CATES;
            List<string> sOUR_CATES2;
            List<string> delFID_LNs;
            List<int> lstdelNodes;
            string[] textFromFile;
            // First set by MergeVerySallDifferences_IDF2 and used as the merge distance; step 7.1
            // overwrites it with a fixed 60-unit limit.
            double dislimit = 0;
            // True when line ids are built from material attribute slots (fluid and line) rather
            // than from line-number records; step 12 branches on it.
            bool bswitching = false;

            // Turns the north direction setting into the code GetCoordinatesFromString_IDF
            // receives: -Z gives 1, +Y gives 2, +X gives 3 and any other text gives 0.
            if (config_SGen.NORTH_DIR == "-Z")
            {
                iANGLE = 1;
            }
            else if (config_SGen.NORTH_DIR == "+Y")
            {
                iANGLE = 2;
            }
            else if (config_SGen.NORTH_DIR == "+X")
            {
                iANGLE = 3;
            }
            else
            {
                iANGLE = 0;
            }

            // Both units are set to millimetres on this path, so UNITS_CII becomes SI-KPA and the
            // later 60-unit distance limits take their millimetre value.
            uNITS_CO_ORDS = "MM";
            uNITS_BORE = "MM";
            if (uNITS_CO_ORDS == "MM") { config_SGen.UNITS_CII = "SI-KPA"; } else { config_SGen.UNITS_CII = "ENGLISH"; }

            // The three result lists are emptied so a repeated conversion does not add to the rows
            // of an earlier run; REF_NODENAME_TBLs is cleared later, in step 9.1.
            SOURCE_TBLs.Clear();
            REF_MATL_TBLs.Clear();
            CII_COOR_TBLs.Clear();
            Status = "Converting Text to DB (Step-1/15)...";

            // Progress stays at 10 through the whole parse; only the Status text is sent again
            // between files.
            Progress = 10; (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Unit is passed to GetDataFromIDF for every component line; it defaults to IN and
            // only the header check below can turn it into MM.
            string itemcode = "0";
            string Unit = "IN";

            // Units of the bore are taken from the header of the first file
            if (config_SGen.FILE_TYPE == "IDF")
            {
                // Only the first IDF-type source decides Unit for every file in the run. First
                // throws InvalidOperationException when REF_FILES_TBLs has no IDF row, and a
                // source with fewer than three lines makes textFromFile[2] throw.
                textFromFile = File.ReadAllLines(REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF").First().FILE_PATH, System.Text.Encoding.UTF8);
            }
            else
            {
                textFromFile = (REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF").First().sPDF as RalleTro.SPDF).ISOSource_LStrings;
            }

            // The third line is split on spaces; when it has at least 13 parts and the 13th ends
            // in 2, Unit becomes MM. For example a 13th part of 12 switches to MM, 11 keeps IN,
            // and a line of only 10 parts keeps IN.
            s = textFromFile[2];
            sParts = s.Split2(' ');
            if (sParts.Count() > 12)
            {
                itemcode = sParts[12];
                if (itemcode.Right(1) == "2")
                {
                    Unit = "MM";
                }
            }

            // ii keeps counting across files, so component numbers are unique for the whole run;
            // key, val, s22 and the -1 context also carry over between files because nothing
            // resets them here.
            foreach (REF_FILES_TBL aREF_FILES_TBL in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF"))
            {

                fILE_ID = aREF_FILES_TBL.FILE_ID;

                // Rebuilt for each file: spec tags gathered while reading components are matched
                // by MID to the material numbers handed out in the same file's -20 block.
                List<RalleTro.Tools.MATL_TAG> MATL_TAGs = new List<RalleTro.Tools.MATL_TAG>();

                // The status is refreshed only for file ids that are multiples of 5, e.g. 5, 10
                // and 15.
                if (fILE_ID % 5 == 0)
                {
                    Progress = 10; Status = "Converting Text to DB (Step-1/15)..."; (sender as BackgroundWorker).ReportProgress(Progress, Status);
                }

                // For other file types the line list already extracted into the sPDF object is
                // used instead of reading FILE_PATH.
                if (config_SGen.FILE_TYPE == "IDF")
                {
                    textFromFile = File.ReadAllLines(aREF_FILES_TBL.FILE_PATH, System.Text.Encoding.UTF8);
                }
                else
                {
                    textFromFile = (aREF_FILES_TBL.sPDF as RalleTro.SPDF).ISOSource_LStrings;
                }

                // A first line longer than 132 characters, ignoring NUL characters, is taken to
                // hold the whole text, so it is split on line feeds to get one record per element.
                if (textFromFile[0].Replace("\0", "").Length > 132)
                {
                    textFromFile = textFromFile[0].Split2('\n');
                }

                // Rows are created only by accepted lines of at least seven characters; other
                // accepted lines update the newest row, so that row must already exist when the
                // first such line of the run is read.
                for (iRowIndex = 1; iRowIndex <= textFromFile.Length; iRowIndex++)
                {
                    s = textFromFile[iRowIndex - 1].TrimEnd();
                    // The record code is the first five characters trimmed; a blank or non-numeric
                    // field becomes -10000, which still passes the acceptance test below and is
                    // handled like any other line.
                    if (s.Left(5).Trim() != "")
                    {
                        s5 = s.Left(5).Trim();
                        if (s5.IsNumeric())
                        {
                            iscode_SCODE_CATE = Convert.ToInt32(s5);
                        }
                        else
                        {
                            iscode_SCODE_CATE = -10000;
                        }
                    }
                    else
                    {
                        iscode_SCODE_CATE = -10000;
                    }

                    // Accepted codes are zero and below, or 5 to 301; codes 1 to 4 and anything
                    // above 301 are skipped. For example 3 and 350 are ignored, while -37, 0, 100
                    // and 301 are processed.
                    if (iscode_SCODE_CATE <= 0 || iscode_SCODE_CATE > 4 && iscode_SCODE_CATE <= 301)
                    {
                        // A -20 record opens the material block: its text is kept in scomp_ref2
                        // and the component scan of this file stops on this line.
                        if ((iscode_SCODE_CATE == -20))
                        {
                            scomp_ref2 = s.Mid(7, s.Length - 6);
                            jis_SCODE_CATE = iscode_SCODE_CATE;
                            break;
                        }

                        // A -1 record continues the previous one: 13 characters from Mid position
                        // 7 are appended to scomp2, which is written into the newest row's
                        // SOUR_CONTENTS below, and no row is created.
                        if ((iscode_SCODE_CATE == -1))
                        {
                            scomp2 = scomp2 + s.Mid(7, 13);
                        }
                        else if ((iscode_SCODE_CATE == 300))
                        {
                            // Records 300 and 301 carry three numbers for the whole file, stored
                            // per FILE_ID and passed with each coordinate string in step 6. Values
                            // of a 300 record are multiplied by 1000 and those of a 301 record by
                            // 304.8, e.g. 1.5 becomes 1500 or 457.2.
                            sParts = s.Split2(' ');

                            dN300[fILE_ID] = Convert.ToDouble(sParts[1]) * 1000;
                            dB300[fILE_ID] = Convert.ToDouble(sParts[2]) * 1000;
                            dH300[fILE_ID] = Convert.ToDouble(sParts[3]) * 1000;
                        }
                        else if ((iscode_SCODE_CATE == 301))
                        {
                            sParts = s.Split2(' ');

                            dN300[fILE_ID] = Convert.ToDouble(sParts[1]) * 304.80;
                            dB300[fILE_ID] = Convert.ToDouble(sParts[2]) * 304.80;
                            dH300[fILE_ID] = Convert.ToDouble(sParts[3]) * 304.80;
                        }
                        else
                        {
                            // Any other accepted record of at least 7 characters starts a new
                            // SOURCE_TBL row, advances the component counter ii and restarts
                            // scomp2 with the text after the code.
                            if (s.Length >= 7)
                            {
                                SOURCE_TBLs.Add(new SOURCE_TBL());
                                ii = ii + 1;
                                scomp2 = s.Mid(7, s.Length - 6);
                            }
                        }

                        // A -22 record starts a material spec in s22; more text is appended only
                        // by -1 lines that follow it directly, while jis_SCODE_CATE is still -22.
                        if ((iscode_SCODE_CATE == -22))
                        {
                            //Material SPEC
                            s22 = s.Mid(7, s.Length - 6);
                        }
                        else if ((iscode_SCODE_CATE == -1))
                        {
                            if ((jis_SCODE_CATE == -22))
                            {
                                s22 = s22 + s.Mid(7, s.Length - 6);
                            }
                        }
                        else
                        {
                            // On the next record that is neither -22 nor -1, a pending spec
                            // becomes a MATL_TAG with '$' turned into '-' and spaces dropped, e.g.
                            // "A1$B 2" becomes "A1-B2". It is tagged with key when the last parsed
                            // material id is positive, else with val when the current code is 76,
                            // 91, 93 or 96; otherwise s22 stays pending for a later record.
                            if (!string.IsNullOrEmpty(s22))
                            {
                                if ((key > 0))
                                {
                                    MATL_TAGs.Add(new RalleTro.Tools.MATL_TAG() { MID = key, TAG = s22.Replace("$", "-").Replace(" ", "") });
                                    s22 = "";
                                }
                                else if ((iscode_SCODE_CATE == 76 | iscode_SCODE_CATE == 91 | iscode_SCODE_CATE == 93 | iscode_SCODE_CATE == 96))
                                {
                                    MATL_TAGs.Add(new RalleTro.Tools.MATL_TAG() { MID = val, TAG = s22.Replace("$", "-").Replace(" ", "") });
                                    s22 = "";
                                }
                            }
                        }

                        // Written on every accepted line, so SOUR_LN ends up as the last line that
                        // touched the row, not the line that created it; the later steps that look
                        // for the row on line n + 1 or for the nearest earlier row go by this
                        // number.
                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_FID = fILE_ID;
                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_LN = iRowIndex;
                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COMP_NO = ii;


                        // SOUR_CATEN keeps the code of the line that created the row unless a
                        // later accepted line with another code updates it; -1, -33, -36, 300 and
                        // 301 lines leave it as it was.
                        if ((iscode_SCODE_CATE != -1 & iscode_SCODE_CATE != -33 & iscode_SCODE_CATE != -36 & iscode_SCODE_CATE != 300 & iscode_SCODE_CATE != 301))
                        {
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATEN = iscode_SCODE_CATE;
                        }


                        // Remembering the code only for non-continuation lines lets a run of -1
                        // lines keep the category and append target of the record they follow.
                        if (iscode_SCODE_CATE != -1)
                        {
                            jis_SCODE_CATE = iscode_SCODE_CATE;
                        }

                        // SOUR_CONTENTS is rewritten from scomp2 on every accepted line, which is
                        // how continuation text builds up on the row.
                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CONTENTS = scomp2;

                        // Categories for text records come from jis_SCODE_CATE, so a -1
                        // continuation of a nozzle or line-number record keeps that category;
                        // other codes leave SOUR_CATE untouched here.
                        switch (jis_SCODE_CATE)
                        {
                            case -37:
                                {
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "COMMENT";
                                    break;
                                }

                            case -31:
                                {
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "NOZZLE";
                                    break;
                                }

                            // -26 and -11 records both become CLSS rows, whose text is used as the
                            // pipe spec in step 11.
                            case -26:
                            case -11:
                                {
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "CLSS";
                                    break;
                                }

                            case -6:
                                {
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "LNNO_6";
                                    break;
                                }

                            case -7:
                                {
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "LNNO_7";
                                    break;
                                }
                        }

                        // Only codes 0 to 299, except 115, on lines whose trimmed text is not "0"
                        // go to GetDataFromIDF, which returns two coordinate strings, a size and a
                        // comma-separated attribute string through its ref arguments.
                        if ((iscode_SCODE_CATE >= 0 & iscode_SCODE_CATE < 300 & iscode_SCODE_CATE != 115 & s.Trim() != "0"))
                        {
                            GetDataFromIDF(s, ref doc, ref for_file, ref frm, ref get_file, ref sOUR_CONTENTSChk, Unit);

                            // When GetDataFromIDF reports no usable data the row gets no
                            // coordinates, size or category from this line, and the ref values
                            // left from an earlier call are not used.
                            if (sOUR_CONTENTSChk)
                            {
                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COORD = doc;
                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COORD2 = for_file;
                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN = frm;
                                // The second size starts equal to the first; step 4 replaces it on
                                // the row that follows a code-0 row.
                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN2 = SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN;

                                sParts = get_file.Split2(',');

                                // The attribute string must split into exactly five fields, or
                                // material id, weight, reference flag and category stay unset. The
                                // first field is the material id: four or more characters keep
                                // only the last three, so 1012 gives 12 and 5 gives 5.
                                if (sParts.Length - 1 == 4)
                                {
                                    if (!(sParts[0].Length < 4))
                                    {
                                        key = Convert.ToInt32(sParts[0].Right(3));
                                    }
                                    else
                                    {
                                        key = Convert.ToInt32(sParts[0]);
                                    }
                                    // The second field is the weight; an empty field counts as 0,
                                    // while other non-numeric text throws FormatException.
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_WGT = Convert.ToDouble((sParts[1] != "") ? sParts[1] : "0");
                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_MATL_ID = key;

                                    // val keeps the last positive material id so later spec tags
                                    // can fall back to it.
                                    if ((key > 0))
                                    {
                                        val = key;
                                    }


                                    s21 = sParts[2];

                                    // A third field of exactly seven characters starting with 11
                                    // flags the row as a reference row; all such rows are removed
                                    // in step 3, before any nodes are built.
                                    if (s21.Length == 7)
                                    {
                                        if (s21.Left(2) == "11")
                                        {
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_ISREF = true;
                                        }
                                    }

                                    // The category normally comes from the fourth field; code 100
                                    // becomes PIPE, 110 becomes GASK, 150 becomes SUPP when that
                                    // field is empty or SPAN, and 149 becomes REST when it is
                                    // empty.
                                    switch (iscode_SCODE_CATE)
                                    {
                                        case 100:
                                            {
                                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "PIPE";
                                                break;
                                            }

                                        case 110:
                                            {
                                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "GASK";
                                                break;
                                            }

                                        case 150:
                                            {

                                                if ((sParts[3] == "" | sParts[3] == "SPAN"))
                                                {
                                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "SUPP";
                                                }
                                                else
                                                {
                                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = sParts[3];
                                                }

                                                {
                                                    // For supports the fifth field is split on spaces
                                                    // and gives a direction only when it has exactly two
                                                    // parts, taking the second; e.g. "DIR +Y" stores
                                                    // "+Y", while "+Y" alone leaves SOUR_DIR unset.
                                                    var withBlock = sParts[4].Split2(" ");
                                                    if (withBlock.Length == 2)
                                                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_DIR = withBlock[1];
                                                }

                                                break;
                                            }
                                        case 149:
                                            {
                                                if ((sParts[3] == ""))
                                                {
                                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "REST";
                                                }
                                                else
                                                {
                                                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = sParts[3];
                                                }

                                                break;
                                            }

                                        default:
                                            {
                                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = sParts[3];
                                                break;
                                            }

                                    }
                                }

                            }
                        }
                    }
                }


                //REF-MATL

                js_SCOMP_REF2 = 0;
                // The material block is read from the -20 line onward. Each line is cut or padded
                // to exactly 19 characters, so Mid(7, s.Length - 6) and Mid(7, 13) both take the
                // same 13 characters.
                for (i = iRowIndex - 1; i < textFromFile.Length; i += 1)
                {
                    s = textFromFile[i];
                    if (s.Length > 19) s = s.Left(19); else if (s.Length < 19) s += new string(' ', 19 - s.Length);
                    if (s.Left(5).Trim() != "" && s.Length > 6)
                    {
                        // Codes in this block are converted without a numeric check, so a line
                        // whose first five characters are neither blank nor an integer throws
                        // FormatException.
                        iscode_SCODE_CATE = Convert.ToInt32(s.Left(5).Trim());


                        // 999 ends the material block; without it the loop runs to the end of the
                        // file.
                        if ((iscode_SCODE_CATE == 999))
                        {
                            break;
                        }
                        else if ((iscode_SCODE_CATE == -20))
                        {
                            // Each -20 line starts a material row numbered 1, 2, 3 within its
                            // file. SOUR_MATL_ID and MATL_TAG MID are matched against this number,
                            // so the n-th -20 record of a file is material n.
                            REF_MATL_TBLs.Add(new RalleTro.Tools.REF_MATL_TBL());
                            js_SCOMP_REF2 += 1;

                            REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = fILE_ID;
                            REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ID = js_SCOMP_REF2;
                            // A tag collected during the component scan is attached when its MID
                            // equals this material number; FirstOrDefault keeps the first tag when
                            // several share a MID.
                            var aREF_MATL_TBL = MATL_TAGs.FirstOrDefault(r => r.MID == js_SCOMP_REF2);
                            if (!(aREF_MATL_TBL is null))
                            {
                                REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_TAG = aREF_MATL_TBL.TAG;
                            }
                            REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = i + 1;

                            jis_SCODE_CATE = iscode_SCODE_CATE;
                            // The ten attribute buffers are emptied for each new material, so a
                            // slot absent from this material is not filled from the one before.
                            s_COMP80 = s_COMP81 = s_COMP82 = s_COMP83 = s_COMP84 = s_COMP85 = s_COMP86 = s_COMP87 = s_COMP88 = s_COMP89 = "";
                        }

                        // The code picks the target: -20 item code, -21 description, -80 to -89
                        // the ten attribute slots. A -1 line appends 13 characters to whichever of
                        // these the previous non -1 line named.
                        if ((iscode_SCODE_CATE == -20))
                        {
                            //ITEM CODE
                            scomp_ref2 = s.Mid(7, s.Length - 6);
                        }
                        else if ((iscode_SCODE_CATE == -21))
                        {
                            //DESCRIPTION 1
                            scomp_ref2_2 = s.Mid(7, s.Length - 6);
                        }
                        else if ((iscode_SCODE_CATE == -80))
                        {
                            // COMP 80
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP80 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -81))
                        {
                            // COMP 81
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP81 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -82))
                        {
                            // COMP 82
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP82 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -83))
                        {
                            // COMP 83
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP83 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -84))
                        {
                            // COMP 84
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP84 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -85))
                        {
                            // COMP 85
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP85 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -86))
                        {
                            // COMP 86
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP86 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -87))
                        {
                            // COMP 87
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP87 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -88))
                        {
                            // COMP 88
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP88 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -89))
                        {
                            // COMP 89
                            s_COMP = s.Mid(7, s.Length - 6);
                            s_COMP89 = s_COMP;
                        }
                        else if ((iscode_SCODE_CATE == -1))
                        {
                            if ((jis_SCODE_CATE == -20))
                            {
                                //ITEM CODE
                                scomp_ref2 = scomp_ref2 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -21))
                            {
                                scomp_ref2_2 = scomp_ref2_2 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -80))
                            {
                                s_COMP80 = s_COMP80 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -81))
                            {
                                s_COMP81 = s_COMP81 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -82))
                            {
                                s_COMP82 = s_COMP82 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -83))
                            {
                                s_COMP83 = s_COMP83 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -84))
                            {
                                s_COMP84 = s_COMP84 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -85))
                            {
                                s_COMP85 = s_COMP85 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -86))
                            {
                                s_COMP86 = s_COMP86 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -87))
                            {
                                s_COMP87 = s_COMP87 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -88))
                            {
                                s_COMP88 = s_COMP88 + s.Mid(7, 13);
                            }
                            else if ((jis_SCODE_CATE == -89))
                            {
                                s_COMP89 = s_COMP89 + s.Mid(7, 13);
                            }
                        }

                        if ((iscode_SCODE_CATE != -1))
                        {
                            jis_SCODE_CATE = iscode_SCODE_CATE;
                        }

                        // The newest material row is rewritten after every line of its block, so
                        // by the next -20 or 999 it holds the complete joined text.
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = scomp_ref2;
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = scomp_ref2_2;

                        // Each attribute is stored only when its first 25 characters are not
                        // blank, and then cut to 25 characters, so longer joined text is cut off.
                        if (s_COMP80.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_80 = s_COMP80.Left(25);
                        if (s_COMP81.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_81 = s_COMP81.Left(25);
                        if (s_COMP82.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_82 = s_COMP82.Left(25);
                        if (s_COMP83.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_83 = s_COMP83.Left(25);
                        if (s_COMP84.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_84 = s_COMP84.Left(25);
                        if (s_COMP85.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_85 = s_COMP85.Left(25);
                        if (s_COMP86.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_86 = s_COMP86.Left(25);
                        if (s_COMP87.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_87 = s_COMP87.Left(25);
                        if (s_COMP88.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_88 = s_COMP88.Left(25);
                        if (s_COMP89.Left(25).Trim() != "") REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_89 = s_COMP89.Left(25);
                    }
                }
            }

            // change TEFL
            if ((MyLicense.Company == Companies.TorreVio))
            {
                // Runs only for one licensed company value: rows with code -26 are dropped, and
                // each uncategorised code-45 row whose file and material id match a material row
                // becomes TEFL, together with the row just before and the row just after it in the
                // same file, by SOUR_LN.
                SOURCE_TBLs.RemoveAll(r => r.SOUR_CATEN == -26);
                foreach (var r1_1A in from r1 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0 && r.SOUR_CATEN == 45 && r.SOUR_CATE == "")
                                      join r2 in REF_MATL_TBLs on new { FID = r1.SOUR_FID, MATL_ID = r1.SOUR_MATL_ID } equals new { FID = r2.MATL_FID, MATL_ID = r2.MATL_ID }
                                      select new { r1.SOUR_FID, r1.SOUR_LN })
                {
                    SOURCE_TBLs.Where(r => r.SOUR_FID == r1_1A.SOUR_FID & r.SOUR_LN == r1_1A.SOUR_LN).First().SOUR_CATE = "TEFL";
                    // Ordering by SOUR_LN descending followed by FirstOrDefault picks the row
                    // directly before this one.
                    var oR1 = SOURCE_TBLs.Where(r => r.SOUR_FID == r1_1A.SOUR_FID & r.SOUR_LN < r1_1A.SOUR_LN).OrderBy(r => r.SOUR_FID).ThenByDescending(r => r.SOUR_LN).FirstOrDefault();
                    if (oR1 is not null) oR1.SOUR_CATE = "TEFL";
                    // Ordering ascending by SOUR_LN and taking the first picks the row directly
                    // after this one; when there is none nothing changes.
                    oR1 = SOURCE_TBLs.Where(r => r.SOUR_FID == r1_1A.SOUR_FID & r.SOUR_LN > r1_1A.SOUR_LN).OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN).FirstOrDefault();
                    if (oR1 is not null) oR1.SOUR_CATE = "TEFL";
                }
            }

            // Line-number rows (-6) whose text starts with 1-1/2-, 2-1/2- or 3-1/2- get that
            // prefix rewritten as the first digit, then .1/2-, then everything after the first six
            // characters; e.g. 2-1/2-AB-10 becomes 2.1/2-AB-10. ToList takes a snapshot before the
            // contents change.
            foreach (var rSRC_OUT1 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == -6 & (r.SOUR_CONTENTS.StartsWith("1-1/2-") | r.SOUR_CONTENTS.StartsWith("2-1/2-") | r.SOUR_CONTENTS.StartsWith("3-1/2-"))).ToList())
            {
                rSRC_OUT1.SOUR_CONTENTS = rSRC_OUT1.SOUR_CONTENTS.Left(1) + ".1/2-" + rSRC_OUT1.SOUR_CONTENTS.Right(rSRC_OUT1.SOUR_CONTENTS.Length - 6);
            }

            Status = "Converting Text to DB (Step-2/15)...";

            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // COMP_IDF_RATI names the attribute slot, -80 to -89, read as a rating. The slot text
            // with CL removed and trimmed counts only when it is one of the listed values: CL300
            // gives 300 and is stored in MATL_RATI, while CL 250 gives 0 and leaves MATL_RATI
            // unchanged.
            if (config_SGen.COMP_IDF_RATI.IsNumeric())
            {
                if (Convert.ToInt32(config_SGen.COMP_IDF_RATI) >= -89 & Convert.ToInt32(config_SGen.COMP_IDF_RATI) <= -80)
                {
                    string SCOMP_ref2 = config_SGen.COMP_IDF_RATI;
                    foreach (var aREF_MATL_TBL in REF_MATL_TBLs)
                    {
                        // The sign is dropped to select the slot, so -84 reads MATL_COMP_84.
                        switch (SCOMP_ref2.TrimStart('-'))
                        {
                            case "80":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_80;
                                    break;
                                }

                            case "81":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_81;
                                    break;
                                }

                            case "82":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_82;
                                    break;
                                }

                            case "83":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_83;
                                    break;
                                }

                            case "84":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_84;
                                    break;
                                }

                            case "85":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_85;
                                    break;
                                }

                            case "86":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_86;
                                    break;
                                }

                            case "87":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_87;
                                    break;
                                }

                            case "88":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_88;
                                    break;
                                }

                            case "89":
                                {
                                    s = aREF_MATL_TBL.MATL_COMP_89;
                                    break;
                                }
                        }

                        // A null slot is treated as empty text and so gives 0.
                        s22 = (s ?? "").Replace("CL", "").Trim();
                        switch (s22)
                        {
                            case "150":
                            case "300":
                            case "600":
                            case "900":
                            case "1500":
                            case "2500":
                            case "3000":
                            case "6000":
                            case "9000":
                                {
                                    js_SCOMP_REF2 = Convert.ToInt32(s22);
                                    break;
                                }

                            default:
                                {
                                    js_SCOMP_REF2 = 0;
                                    break;
                                }
                        }

                        if ((js_SCOMP_REF2 > 0)) aREF_MATL_TBL.MATL_RATI = js_SCOMP_REF2;
                    }
                }
            }

            // With OPT_IDF_LINEID "0" and at least one of the fluid, line or area settings
            // numeric, line ids must come from material attribute slots. Fluid and line must both
            // be slot codes from -80 to -89 and at least one material must have fluid or line
            // text; otherwise the status shows an error, CancelAsync is called and the method
            // returns.
            if (config_SGen.OPT_IDF_LINEID == "0" & (config_SGen.COMP_IDF_FLUID.IsNumeric() | config_SGen.COMP_IDF_LINE.IsNumeric() | config_SGen.COMP_IDF_AREA.IsNumeric()) == true)
            {
                //Component attribute files
                if (Convert.ToInt32(config_SGen.OPT_IDF_LINEID) == 0 & (config_SGen.COMP_IDF_FLUID.IsNumeric() | config_SGen.COMP_IDF_LINE.IsNumeric()))
                {
                    if (config_SGen.COMP_IDF_FLUID.IsNumeric() && config_SGen.COMP_IDF_LINE.IsNumeric() && Convert.ToInt32(config_SGen.COMP_IDF_FLUID) >= -89 & Convert.ToInt32(config_SGen.COMP_IDF_FLUID) <= -80 & Convert.ToInt32(config_SGen.COMP_IDF_LINE) >= -89 & Convert.ToInt32(config_SGen.COMP_IDF_LINE) <= -80)
                    {

                        // Slot 89 values ending in %************ lose the asterisks and keep the
                        // %.
                        foreach (var aREF_MATL_TBL in REF_MATL_TBLs.Where(r => r.MATL_COMP_89.EndsWith("%************")))
                        {
                            aREF_MATL_TBL.MATL_COMP_89 = aREF_MATL_TBL.MATL_COMP_89.Replace("************", "");
                        }

                        foreach (var aREF_MATL_TBL in REF_MATL_TBLs)
                        {
                            var withBlock = aREF_MATL_TBL;

                            string[] arr1 = { withBlock.MATL_COMP_80, withBlock.MATL_COMP_81, withBlock.MATL_COMP_82, withBlock.MATL_COMP_83, withBlock.MATL_COMP_84, withBlock.MATL_COMP_85, withBlock.MATL_COMP_86, withBlock.MATL_COMP_87, withBlock.MATL_COMP_88, withBlock.MATL_COMP_89 };

                            // A slot code becomes an index by absolute value minus 80, so -83
                            // reads arr1[3], MATL_COMP_83. The area slot is read only when
                            // CHK_IDF_AREA is true and COMP_IDF_AREA is non-zero, and it must then
                            // also lie in -80 to -89.
                            withBlock.MATL_FLUID = arr1[Math.Abs(Convert.ToInt32(config_SGen.COMP_IDF_FLUID)) - 80];
                            withBlock.MATL_LINE = arr1[Math.Abs(Convert.ToInt32(config_SGen.COMP_IDF_LINE)) - 80];
                            if (Convert.ToBoolean(config_SGen.CHK_IDF_AREA) && Math.Abs(Convert.ToInt32(config_SGen.COMP_IDF_AREA)) > 0)
                            {
                                withBlock.MATL_AREA = arr1[Math.Abs(Convert.ToInt32(config_SGen.COMP_IDF_AREA)) - 80];
                            }
                        }

                        var REF_SOURCE = from r in REF_MATL_TBLs
                                         where r.MATL_FLUID != "" || r.MATL_LINE != ""
                                         select r;

                        // Records whether any material supplied fluid or line text; step 12 uses
                        // it to choose between material-based and record-based line ids.
                        if (REF_SOURCE.Count() > 0) bswitching = true; else bswitching = false;

                    }
                    else
                    {
                        bswitching = false;
                    }
                }
                else
                {
                    bswitching = false;
                }

                if (!bswitching)
                {
                    Status = "Error: Component Attributs for this IDF file are not applicable. Please modify the related options and retry the conversion.";
                    (sender as BackgroundWorker).ReportProgress(Progress, Status);
                    (sender as BackgroundWorker).CancelAsync(); // Set CancellationPending to true
                    return;
                }
            }

            Status = "Converting Text to DB (Step-3/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Reference rows flagged from the third attribute field are removed before node work,
            // so they never receive nodes or join components.
            SOURCE_TBLs.RemoveAll(r => r.SOUR_ISREF);

            Status = "Converting Text to DB (Step-4/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);

            var query_scolaps = from r_SOUR_TBL in SOURCE_TBLs.OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN)
                                where r_SOUR_TBL.SOUR_CATEN == 0
                                select new
                                {
                                    SOUR_FID = r_SOUR_TBL.SOUR_FID,
                                    SOUR_LN = r_SOUR_TBL.SOUR_LN,
                                    SOUR_PSIZEN = r_SOUR_TBL.SOUR_PSIZEN
                                };


            foreach (var r_SOUR_TBL1 in query_scolaps)
            {
                var query2_scolaps = from r1 in SOURCE_TBLs
                                     where r1.SOUR_FID == r_SOUR_TBL1.SOUR_FID &
                                         r1.SOUR_LN == r_SOUR_TBL1.SOUR_LN + 1
                                     select r1;

                if (query2_scolaps.FirstOrDefault() is not null)
                {
                    query2_scolaps.FirstOrDefault().SOUR_PSIZEN2 = r_SOUR_TBL1.SOUR_PSIZEN;
                }
            }

            // insert material description

            var query_scomp_ref2 = from r1 in REF_MATL_TBLs
                                   join r2 in SOURCE_TBLs on new { FID = r1.MATL_FID, MATL_ID = r1.MATL_ID } equals new { FID = r2.SOUR_FID, MATL_ID = r2.SOUR_MATL_ID }
                                   where r2.SOUR_CATE == "PIPE"
                                   select new { SOURCE_FID = r1.MATL_FID.ToString() + "." + r1.MATL_ID.ToString() };

            // Materials used by at least one PIPE row are marked MATL_CATE PIPE. The match builds
            // file.material keys such as 2.5 for file 2, material 5, compared as anonymous objects
            // by value.
            var query_pipeMatl = from r in REF_MATL_TBLs
                                 where query_scomp_ref2.Contains(new { SOURCE_FID = r.MATL_FID.ToString() + "." + r.MATL_ID.ToString() })
                                 select r;

            foreach (var rMATL_INC1 in query_pipeMatl)
            {
                rMATL_INC1.MATL_CATE = "PIPE";
            }
            Progress = 13; Status = "Converting Text to DB (Step-5/15)..."; (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Each distinct mix of description, rating, category and the library IDFC_ISRB flag is
            // handled once; rows whose category is missing from LIB_IDF_CATES drop out of the
            // inner join.
            var REF_MATL_TBLsQ = from r1 in REF_MATL_TBLs
                                 join r2 in SOURCE_TBLs on new { FID = r1.MATL_FID, MATL_ID = r1.MATL_ID } equals new { FID = r2.SOUR_FID, MATL_ID = r2.SOUR_MATL_ID }
                                 join r3 in RalleTro.Tools.LIB_IDF_CATES.IDF_CATES_TBLs on r2.SOUR_CATE equals r3.IDFC_CLASS
                                 select new { r1.MATL_DESC, r1.MATL_RATI, r2.SOUR_CATE, r3.IDFC_ISRB };

            var query_scat = (from r in REF_MATL_TBLsQ
                              select new { r.MATL_DESC, r.MATL_RATI, r.SOUR_CATE, r.IDFC_ISRB }).Distinct();

            j_scomp = 0;
            foreach (var rCATE in query_scat)
            {
                js_SCOMP_REF2 = 0;
                switch (rCATE.SOUR_CATE)
                {
                    // For pipes, GetMATL_ID_PSCH derives a material code and schedule text from
                    // the description, and every material row with that same description, in any
                    // file, takes the code and, when non-empty, the schedule.
                    case "PIPE":
                        {
                            GetMATL_ID_PSCH(rCATE.MATL_DESC, ref MATCODE, ref SCH, ref MATPSCH);
                            j_scomp = j_scomp + 1;
                            var query_stat_ = from r in REF_MATL_TBLs
                                              where r.MATL_DESC == rCATE.MATL_DESC
                                              select r;

                            foreach (var rCATE2 in query_stat_)
                            {
                                rCATE2.MATL_MATCODE = MATCODE;
                                if (MATPSCH != "") rCATE2.MATL_PSCH = MATPSCH;
                            }

                            break;
                        }

                    default:
                        {
                            // Other categories are skipped unless the library sets IDFC_ISRB. The
                            // rating is MATL_RATI when step 2 set it, else GetRating reads it from
                            // the description; a positive result is copied with the category to
                            // every material row of that description, and 0 changes nothing.
                            if (!rCATE.IDFC_ISRB) continue;
                            if (rCATE.MATL_RATI == 0)
                            {
                                GetRating(rCATE.MATL_DESC, ref js_SCOMP_REF2);
                            }
                            else
                            {
                                js_SCOMP_REF2 = rCATE.MATL_RATI;
                            }

                            if ((js_SCOMP_REF2 > 0))
                            {
                                j_scomp = j_scomp + 1;
                                var queryspsc_ = from r in REF_MATL_TBLs
                                                 where r.MATL_DESC == rCATE.MATL_DESC
                                                 select r;

                                foreach (var rCATE2 in queryspsc_)
                                {
                                    rCATE2.MATL_CATE = rCATE.SOUR_CATE;
                                    rCATE2.MATL_RATI = js_SCOMP_REF2;
                                }

                                continue;
                            }

                            break;
                        }
                }
            }

            Progress = 21; Status = "Converting Text to DB (Step-6/15)..."; (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Step 6 builds nodes per file from both coordinate strings of rows whose SOUR_CATEN
            // is 0; Union drops entries that are identical in every field.
            foreach (var aREF_FILES_TBL in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF"))
            {
                fILE_ID = aREF_FILES_TBL.FILE_ID;

                if ((sender as BackgroundWorker).CancellationPending) { return; }

                var result = SOURCE_TBLs.Where(r => r.SOUR_FID == fILE_ID && r.SOUR_CATEN == 0)
                .Select(r1 => new { SOUR_COMP_NO = r1.SOUR_COMP_NO, COORD = r1.SOUR_COORD, PSIZEN = r1.SOUR_PSIZEN, SEQ = 1 })
                .Union(SOURCE_TBLs.Where(r => r.SOUR_FID == fILE_ID && r.SOUR_CATEN == 0)
                .Select(r2 => new { SOUR_COMP_NO = r2.SOUR_COMP_NO, COORD = r2.SOUR_COORD2, PSIZEN = r2.SOUR_PSIZEN2, SEQ = 2 }));


                // Entries are grouped by exact coordinate text, so one node is made per distinct
                // string. Groups are numbered in order of their lowest component number,
                // first-end-only groups before those holding a second end, and each node keeps the
                // largest size seen at that coordinate.
                var query_coord = result.GroupBy(r3 => r3.COORD)
                                  .OrderBy(grs63 => grs63.Min(g => g.SOUR_COMP_NO))
                                  .ThenBy(grs63 => grs63.Max(g => g.SEQ))
                                  .Select(grs63 => new
                                  {
                                      COORD = grs63.Key,
                                      MAX_PSIZE = grs63.Max(g => g.PSIZEN),
                                      SOUR_COMP_NO = grs63.Min(g => g.SOUR_COMP_NO)
                                  });

                foreach (var r6_5 in query_coord)
                {
                    // GetCoordinatesFromString_IDF returns 1 when the text yields X, Y and Z; any
                    // other result creates no node and rows at that coordinate get no node number.
                    // Each node adds 10 to mAXNODE, so a run starting at 0 numbers its nodes 10,
                    // 20, 30.
                    if (GetCoordinatesFromString_IDF(r6_5.COORD, dN300[fILE_ID], dB300[fILE_ID], dH300[fILE_ID], ref dX, ref dY, ref dZ, iANGLE) == 1)
                    {
                        mAXNODE = mAXNODE + 10;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = dX;
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = dY;
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = dZ;
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = r6_5.MAX_PSIZE;
                        CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = fILE_ID;

                        // Every row of the file whose first or second coordinate text equals the
                        // group key gets this node as SOUR_NODE or SOUR_NODE2, which is what links
                        // rows that share an end.
                        var SOUR_TBLs_ = from r in SOURCE_TBLs
                                         where r.SOUR_FID == fILE_ID && (r.SOUR_COORD == r6_5.COORD || r.SOUR_COORD2 == r6_5.COORD)
                                         select r;

                        foreach (var rc in SOUR_TBLs_)
                        {
                            if (rc.SOUR_COORD == r6_5.COORD.ToString())
                            {
                                rc.SOUR_NODE = mAXNODE;
                            }

                            if (rc.SOUR_COORD2 == r6_5.COORD.ToString())
                            {
                                rc.SOUR_NODE2 = mAXNODE;
                            }
                        }
                    }
                }
            }

            // nodes with the same size and position are joined into the first one
            var query_dupNodes = from r1 in CII_COOR_TBLs
                                 join r2 in CII_COOR_TBLs on new { r1.COOR_REF_PSIZEN, r1.COOR_X, r1.COOR_Y, r1.COOR_Z } equals new { r2.COOR_REF_PSIZEN, r2.COOR_X, r2.COOR_Y, r2.COOR_Z }
                                 where r1.COOR_NODE < r2.COOR_NODE
                                 select new { NODE1 = r1.COOR_NODE, NODE2 = r2.COOR_NODE };

            // Nodes with exactly equal size and X, Y, Z collapse onto the lowest number. With
            // equal nodes 10, 20, 30 the pairs come as (10,20), (10,30), (20,30): rows on 20 and
            // 30 move to 10, the last pair finds no rows, and RemoveAll after the loop deletes 20
            // and 30.
            lstdelNodes = new List<int>();
            foreach (var r6_5 in query_dupNodes)
            {
                lstdelNodes.Add(r6_5.NODE2);
                var query_dupSour = from r in SOURCE_TBLs
                                    where r.SOUR_NODE == r6_5.NODE2 || r.SOUR_NODE2 == r6_5.NODE2
                                    select r;

                foreach (var rc in query_dupSour)
                {
                    if (rc.SOUR_NODE == r6_5.NODE2)
                    {
                        rc.SOUR_NODE = r6_5.NODE1;
                    }

                    if (rc.SOUR_NODE2 == r6_5.NODE2)
                    {
                        rc.SOUR_NODE2 = r6_5.NODE1;
                    }
                }
            }
            CII_COOR_TBLs.RemoveAll(r => lstdelNodes.Contains(r.COOR_NODE));

            Status = "Converting Text to DB (Step-7/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // MergeVerySallDifferences_IDF2 fills MERG_TBLs with candidate node pairs and sets
            // dislimit; the loop below merges only pairs whose current positions are closer than
            // that limit.
            MergeVerySallDifferences_IDF2(uNITS_CO_ORDS, ref dislimit);

            i = 0;
            j_scomp = 0;
            do
            {
                // Each pass takes the active pairs (both nodes positive and different) in MERG_ID
                // order. For each, the second node is deleted, its rows move to the first, and the
                // pair is retired by setting MERG_FROM2 to 0. When other pairs still name the
                // deleted node they are pointed at the survivor and the pass restarts, because its
                // joined coordinates no longer match the lists.
                var anonymousResults = from r71 in MERG_TBLs.Where(r => r.MERG_FROM1 > 0 && r.MERG_FROM2 > 0 && r.MERG_FROM1 != r.MERG_FROM2)
                                       join r72 in CII_COOR_TBLs on r71.MERG_FROM1 equals r72.COOR_NODE
                                       join r73 in CII_COOR_TBLs on r71.MERG_FROM2 equals r73.COOR_NODE
                                       where RalleTro.Tools.MyFunctions.Dis(r72.COOR_X, r72.COOR_Y, r72.COOR_Z, r73.COOR_X, r73.COOR_Y, r73.COOR_Z) < dislimit
                                       orderby r71.MERG_ID
                                       select new { r71.MERG_ID, NODE1 = r71.MERG_FROM1, NODE2 = r71.MERG_FROM2 };

                // Holds the number of pairs found at the start of the pass; the loop repeats until
                // a pass finds none.
                j_scomp = anonymousResults.Count();
                foreach (var aMERG_TBL1 in anonymousResults)
                {
                    i = i + 1;
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == aMERG_TBL1.NODE2);

                    var query1 = from r_SOUR_TBL in SOURCE_TBLs
                                 where r_SOUR_TBL.SOUR_NODE == aMERG_TBL1.NODE2
                                 select r_SOUR_TBL;

                    foreach (var rEq_NEW_NODE_FROM in query1)
                    {
                        rEq_NEW_NODE_FROM.SOUR_NODE = aMERG_TBL1.NODE1;
                    }

                    var query2 = from r_SOUR_TBL in SOURCE_TBLs
                                 where r_SOUR_TBL.SOUR_NODE2 == aMERG_TBL1.NODE2
                                 select r_SOUR_TBL;

                    foreach (var rEq_NEW_NODE_FROM2 in query2)
                    {
                        rEq_NEW_NODE_FROM2.SOUR_NODE2 = aMERG_TBL1.NODE1;
                    }

                    var aMERG_TBL = MERG_TBLs.Where(o => o.MERG_ID == aMERG_TBL1.MERG_ID).FirstOrDefault();
                    if (aMERG_TBL != null) aMERG_TBL.MERG_FROM2 = 0;

                    var query_AttMRG = from r1 in MERG_TBLs
                                       where r1.MERG_FROM1 == aMERG_TBL1.NODE2 | r1.MERG_FROM2 == aMERG_TBL1.NODE2
                                       select r1;

                    if (query_AttMRG.Count() > 0)
                    {
                        foreach (var aMERG_TBL2 in query_AttMRG)
                        {
                            var withBlock = aMERG_TBL2;
                            if (withBlock.MERG_FROM1 == aMERG_TBL1.NODE2)
                            {
                                withBlock.MERG_FROM1 = aMERG_TBL1.NODE1;
                            }
                            else
                            {
                                withBlock.MERG_FROM2 = aMERG_TBL1.NODE1;
                            }
                        }
                        break;
                    }
                }
            } while (j_scomp > 0);


            Progress = 27; Status = "Converting Text to DB (Step-7.1/15)..."; (sender as BackgroundWorker).ReportProgress(Progress, Status);

            //We move the size forward in order to make CII_COOR_TBLs all at once at the next step
            var B1R = from r1 in SOURCE_TBLs
                      where r1.SOUR_CATE == "NBSC"
                      select new { r1.SOUR_COMP_NO, NODE1 = r1.SOUR_NODE, r1.SOUR_PSIZEN };

            // Step 7.1 pairs each NBSC end node with the first node of a SUPP row of equal size;
            // both NBSC ends are listed and Union drops repeated entries.
            var B2R = from r1 in SOURCE_TBLs
                      where r1.SOUR_CATE == "NBSC"
                      select new { r1.SOUR_COMP_NO, NODE1 = r1.SOUR_NODE2, r1.SOUR_PSIZEN };

            var query_NBSC = from r1 in B1R.Union(B2R)
                             join r2 in CII_COOR_TBLs on r1.NODE1 equals (int?)r2.COOR_NODE
                             select new { PSIZEN1 = r1.SOUR_PSIZEN, NODE1 = r2.COOR_NODE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z };

            var query_SUPP = from r1 in SOURCE_TBLs
                             where r1.SOUR_CATE == "SUPP"
                             join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals (int?)r2.COOR_NODE
                             select new { PSIZEN2 = r1.SOUR_PSIZEN, NODE2 = r2.COOR_NODE, X2 = r2.COOR_X, Y2 = r2.COOR_Y, Z2 = r2.COOR_Z };

            // The limit is 60 for millimetre coordinates; the other value is 60 / 25.4 =
            // 2.3622047244094486, the same length in inches.
            dislimit = uNITS_CO_ORDS == "MM" ? 60.0 : 2.3622047244094486;
            // Pairs are handled closest first, so when a support node is within range of several
            // NBSC nodes the nearest one is processed first.
            var CII2 = query_NBSC.Join(query_SUPP, r1 => r1.PSIZEN1, r2 => r2.PSIZEN2, (r1, r2) => new { r1, r2 })
                       .Where(r => RalleTro.Tools.MyFunctions.Dis(r.r1.X1, r.r1.Y1, r.r1.Z1, r.r2.X2, r.r2.Y2, r.r2.Z2) < dislimit)
                       .OrderBy(r => RalleTro.Tools.MyFunctions.Dis(r.r1.X1, r.r1.Y1, r.r1.Z1, r.r2.X2, r.r2.Y2, r.r2.Z2))
                       .Select(r => new { NODE1 = r.r1.NODE1, NODE2 = r.r2.NODE2 });

            foreach (var r6_5 in CII2)
            {
                DEL_NODE = r6_5.NODE2;
                NODE = r6_5.NODE1;

                // A pair is applied only when "-node-" is not found in wnd. The support node is
                // then deleted and every row on it, at either end, moves to the NBSC node.
                if (wnd.InStr("-" + DEL_NODE + "-") == 0)
                {
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == DEL_NODE);
                    var query2 = from r in SOURCE_TBLs
                                 where r.SOUR_NODE == DEL_NODE
                                 select r;

                    foreach (var rEQ_swap in query2)
                    {
                        rEQ_swap.SOUR_NODE = NODE;
                    }

                    var query3 = from r in SOURCE_TBLs
                                 where r.SOUR_NODE2 == DEL_NODE
                                 select r;

                    foreach (var rEQ_swap2 in query3)
                    {
                        rEQ_swap2.SOUR_NODE2 = NODE;
                    }
                    wnd = wnd + DEL_NODE + "-";
                }
            }



            Status = "Converting Text to DB (Step-7.5/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }


            // join size with node number (FLBL) with the ones placed far away
            var join_CompNoPipe = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE")
                                  select new
                                  {
                                      SOUR_COMP_NO = r1.SOUR_COMP_NO,
                                      NODE = r1.SOUR_NODE,
                                      r1.SOUR_PSIZEN
                                  };

            // Step 7.5 lists both end nodes of PIPE rows and of all rows other than PIPE, WW and
            // BW; the group join keeps pipe ends that no such other row uses and that still have a
            // coordinate row.
            var join_CompNoPipe2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE")
                                   select new
                                   {
                                       SOUR_COMP_NO = r1.SOUR_COMP_NO,
                                       NODE = r1.SOUR_NODE2,
                                       r1.SOUR_PSIZEN
                                   };

            var joins_Someother_node = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "PIPE" & r.SOUR_CATE != "WW" & r.SOUR_CATE != "BW")
                                       select new
                                       {
                                           SOUR_COMP_NO = r1.SOUR_COMP_NO,
                                           NODE = r1.SOUR_NODE,
                                           r1.SOUR_PSIZEN
                                       };

            var joins_Someother_node2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "PIPE" & r.SOUR_CATE != "WW" & r.SOUR_CATE != "BW")
                                        select new
                                        {
                                            SOUR_COMP_NO = r1.SOUR_COMP_NO,
                                            NODE = r1.SOUR_NODE2,
                                            r1.SOUR_PSIZEN
                                        };

            var inf_CII = from cII in join_CompNoPipe.Union(join_CompNoPipe2).
                                GroupJoin(joins_Someother_node.Union(joins_Someother_node2), r => r.NODE, r => r.NODE, (r1, rs703d) => new { r1, rs703d })
                                    .SelectMany(a => a.rs703d.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                          join r3 in CII_COOR_TBLs on cII.a.r1.NODE equals (int?)r3.COOR_NODE
                          where cII.r2 == null
                          select new { cII.a.r1.NODE, cII.a.r1.SOUR_PSIZEN, X1 = r3.COOR_X, Y1 = r3.COOR_Y, Z1 = r3.COOR_Z };

            // A ref parameter cannot be used inside a lambda or query expression, so the units are
            // copied to a local for the query below.
            string uNITS_CO_ORDS_ = uNITS_CO_ORDS;
            j_scomp = inf_CII.Count();
            foreach (var r704 in inf_CII)
            {
                // For each loose pipe end, the first FLBL row with either end within 60 (or 60 /
                // 25.4 in inches) is taken; FLBL rows whose ends lack coordinate rows drop out of
                // the joins.
                var query_EQ_FLBL_ = (from r in SOURCE_TBLs
                                      where r.SOUR_CATE == "FLBL"
                                      join find_EQ_no in CII_COOR_TBLs on r.SOUR_NODE equals (int?)find_EQ_no.COOR_NODE
                                      join find_EQ_no2 in CII_COOR_TBLs on r.SOUR_NODE2 equals (int?)find_EQ_no2.COOR_NODE
                                      where RalleTro.Tools.MyFunctions.Dis(r704.X1, r704.Y1, r704.Z1, find_EQ_no.COOR_X, find_EQ_no.COOR_Y, find_EQ_no.COOR_Z) < (uNITS_CO_ORDS_ == "MM" ? 60.0 : 2.3622047244094486)
                                         || RalleTro.Tools.MyFunctions.Dis(r704.X1, r704.Y1, r704.Z1, find_EQ_no2.COOR_X, find_EQ_no2.COOR_Y, find_EQ_no2.COOR_Z) < (uNITS_CO_ORDS_ == "MM" ? 60.0 : 2.3622047244094486)
                                      select new
                                      {
                                          r.SOUR_NODE,
                                          r.SOUR_NODE2,
                                          X2 = find_EQ_no.COOR_X,
                                          Y2 = find_EQ_no.COOR_Y,
                                          Z2 = find_EQ_no.COOR_Z,
                                          X3 = find_EQ_no2.COOR_X,
                                          Y3 = find_EQ_no2.COOR_Y,
                                          Z3 = find_EQ_no2.COOR_Z
                                      }).FirstOrDefault();

                if ((query_EQ_FLBL_ != null))
                {
                    DEL_NODE = Convert.ToInt32(r704.NODE);

                    // The pipe end joins whichever FLBL end is nearer, the second one on a tie.
                    // The pipe end node is deleted and every row on it moves to that node.
                    if (RalleTro.Tools.MyFunctions.Dis(r704.X1, r704.Y1, r704.Z1, query_EQ_FLBL_.X2, query_EQ_FLBL_.Y2, query_EQ_FLBL_.Z2) < RalleTro.Tools.MyFunctions.Dis(r704.X1, r704.Y1, r704.Z1, query_EQ_FLBL_.X3, query_EQ_FLBL_.Y3, query_EQ_FLBL_.Z3))
                    {
                        NODE = Convert.ToInt32(query_EQ_FLBL_.SOUR_NODE);
                    }
                    else
                    {
                        NODE = Convert.ToInt32(query_EQ_FLBL_.SOUR_NODE2);
                    }

                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == DEL_NODE);

                    var query_d_NODE_ = from r in SOURCE_TBLs
                                        where (r.SOUR_NODE == DEL_NODE || r.SOUR_NODE2 == DEL_NODE)
                                        select r;

                    foreach (var rd_NODE in query_d_NODE_)
                    {
                        if (rd_NODE.SOUR_NODE == DEL_NODE) rd_NODE.SOUR_NODE = NODE;

                        if (rd_NODE.SOUR_NODE2 == DEL_NODE) rd_NODE.SOUR_NODE2 = NODE;
                    }
                }
            }

            //'To merge Flg and Pipes ===============================>

            Progress = 27; Status = "Converting Text to DB (Step-7.6/15)..."; (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            do
            {
                // Step 7.6: each ETBW row with code 70 becomes ELBW with code 35.
                var query_FLBL = from r in SOURCE_TBLs
                                 where r.SOUR_CATE == "ETBW" && r.SOUR_CATEN == 70
                                 select r;

                j_scomp = query_FLBL.Count();

                foreach (var r761 in query_FLBL)
                {
                    r761.SOUR_CATE = "ELBW";
                    r761.SOUR_CATEN = 35;


                    // An ELBW or ETBW code-72 row that starts at the converted row's second node
                    // becomes ELBW with code 36.
                    var query_ETBW1 = from r1 in SOURCE_TBLs
                                      where (r1.SOUR_CATE == "ELBW" || r1.SOUR_CATE == "ETBW") && r1.SOUR_CATEN == 72 && r1.SOUR_NODE == r761.SOUR_NODE2
                                      select r1;

                    if (query_ETBW1.FirstOrDefault() is not null)
                    {
                        var rETBW1 = query_ETBW1.FirstOrDefault();
                        if (rETBW1.SOUR_CATE != "ELBW") rETBW1.SOUR_CATE = "ELBW";
                        rETBW1.SOUR_CATEN = 36;
                    }

                    // When exactly one ELBW or ETBW code-71 row starts at that node and ends where
                    // a code-100 PIPE starts, the pipe is extended back to the node, the 71 row is
                    // deleted and the pass restarts because the list changed. The loop repeats
                    // while the last pass found code-70 ETBW rows; the pass after all are
                    // converted finds none.
                    var join_ETB_TW_pipe = from r1 in SOURCE_TBLs.Where(r => (r.SOUR_CATE == "ELBW" || r.SOUR_CATE == "ETBW") && r.SOUR_CATEN == 71 && r.SOUR_NODE == r761.SOUR_NODE2)
                                           join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE" && r.SOUR_CATEN == 100)
                                           on r1.SOUR_NODE2 equals r2.SOUR_NODE
                                           select new { FID1 = r1.SOUR_FID, LN1 = r1.SOUR_LN, FID2 = r2.SOUR_FID, LN2 = r2.SOUR_LN };

                    if (join_ETB_TW_pipe.Count() == 1)
                    {

                        var r763 = join_ETB_TW_pipe.FirstOrDefault();
                        var query_ETBW_1A = from r in SOURCE_TBLs
                                            where (r.SOUR_FID == r763.FID2 && r.SOUR_LN == r763.LN2)
                                            select r;

                        foreach (var rEQ_EL1A in query_ETBW_1A)
                        {
                            rEQ_EL1A.SOUR_NODE = r761.SOUR_NODE2;
                        }

                        SOURCE_TBLs.RemoveAll(r => r.SOUR_FID == r763.FID1 & r.SOUR_LN == r763.LN1);
                        break;
                    }
                }
            } while (j_scomp > 0);

            // ELBW or TUBE rows whose two nodes are equal have no length after the merges and are
            // removed.
            SOURCE_TBLs.RemoveAll(r => r.SOUR_CATE == "ELBW" & r.SOUR_NODE == r.SOUR_NODE2);
            SOURCE_TBLs.RemoveAll(r => r.SOUR_CATE == "TUBE" & r.SOUR_NODE == r.SOUR_NODE2);

            // An uncategorised code-30 row whose second node is the first node of an uncategorised
            // code-31 row makes both ELBW; ToList takes the pairs before the names change.
            // Zero-length ELBW rows are removed again afterwards because the renamed rows may
            // start and end on one node.
            var query_ELBW_Bend1_2 = from r1 in SOURCE_TBLs.Where(r => (r.SOUR_CATE == null || r.SOUR_CATE == "") && r.SOUR_CATEN == 30 && r.SOUR_NODE2 != null)
                                     join r2 in SOURCE_TBLs.Where(r => (r.SOUR_CATE == null || r.SOUR_CATE == "") && r.SOUR_CATEN == 31 && r.SOUR_NODE != null)
                                     on r1.SOUR_NODE2 equals r2.SOUR_NODE
                                     select new { r1, r2 };

            foreach (var r_SOUR_TBL1A in query_ELBW_Bend1_2.ToList())
            {
                r_SOUR_TBL1A.r1.SOUR_CATE = "ELBW";
                r_SOUR_TBL1A.r2.SOUR_CATE = "ELBW";
            }

            SOURCE_TBLs.RemoveAll(r => r.SOUR_CATE == "ELBW" & r.SOUR_NODE == r.SOUR_NODE2);

            Status = "Converting Text to DB (Step-8/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Step 8 merges connected rows into one component: for each row in these categories,
            // every row of the same file other than codes 30, 35, 45 and 150 with a node equal to
            // its second node has its component renumbered. E.g. a TEBW of component 12 ending at
            // node 50 and a row of component 13 starting at 50 make all rows of component 13 into
            // 12.
            sOUR_CATES = new string[] { "TEBW", "TEFL", "TESW", "TESC", "TEPL", "Y1BW" };

            var getCOMP2CHANGE = from r1 in SOURCE_TBLs.Where(r => sOUR_CATES.Contains(r.SOUR_CATE))
                                 join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATEN != 35 && r.SOUR_CATEN != 30 && r.SOUR_CATEN != 45 & r.SOUR_CATEN != 150)
                                 on r1.SOUR_FID equals r2.SOUR_FID
                                 where r1.SOUR_NODE2 == r2.SOUR_NODE || r1.SOUR_NODE2 == r2.SOUR_NODE2
                                 select new
                                 {
                                     COMP1 = r1.SOUR_COMP_NO,
                                     COMP2 = r2.SOUR_COMP_NO
                                 };

            foreach (var r80 in getCOMP2CHANGE)
            {
                var query82 = from r81 in SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r80.COMP2)
                              select r81;

                foreach (var rEQ in query82)
                {
                    rEQ.SOUR_COMP_NO = r80.COMP1;
                }
            }

            Status = "Converting Text to DB (Step-8/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }
            // for both heating and jacketed cases
            sOUR_CATES = new string[] { "CRBW", "CRFL" };
            // The same renumbering is done for CRBW and CRFL rows with the same code exclusions.
            var getCOMP2CHANGE2 = from r1 in SOURCE_TBLs.Where(r => sOUR_CATES.Contains(r.SOUR_CATE))
                                  join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATEN != 30 && r.SOUR_CATEN != 35 && r.SOUR_CATEN != 45 & r.SOUR_CATEN != 150)
                                  on r1.SOUR_FID equals r2.SOUR_FID
                                  where r1.SOUR_NODE2 == r2.SOUR_NODE || r1.SOUR_NODE2 == r2.SOUR_NODE2
                                  select new { COMP1 = r1.SOUR_COMP_NO, COMP2 = r2.SOUR_COMP_NO };

            foreach (var r80 in getCOMP2CHANGE2)
            {
                var query82 = from r81 in SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r80.COMP2)
                              select r81;

                foreach (var rEQ in query82)
                {
                    rEQ.SOUR_COMP_NO = r80.COMP1;
                }
            }

            Status = "Converting Text to DB (Step-9/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            sOUR_CATES = new string[] { "TERF", "TESO" };
            // TERF and TESO rows of the same category on the same first node share the smallest
            // component number among them; e.g. components 5 and 8 on node 30 both become 5. The
            // match is not limited to one file.
            var getCOMP2CHANGE3 = from r1 in SOURCE_TBLs.Where(r => sOUR_CATES.Contains(r.SOUR_CATE))
                                  join r2 in SOURCE_TBLs.Where(r => sOUR_CATES.Contains(r.SOUR_CATE))
                                  on new { NODE = r1.SOUR_NODE, CATE = r1.SOUR_CATE } equals new { NODE = r2.SOUR_NODE, CATE = r2.SOUR_CATE }
                                  where r1.SOUR_COMP_NO < r2.SOUR_COMP_NO
                                  select r1;

            foreach (var r80 in getCOMP2CHANGE3)
            {
                var query82 = from r81 in SOURCE_TBLs.Where(r => sOUR_CATES.Contains(r.SOUR_CATE) && r.SOUR_NODE == r80.SOUR_NODE)
                              select r81;

                foreach (var rEQ in query82)
                {
                    rEQ.SOUR_COMP_NO = r80.SOUR_COMP_NO;
                }
            }

            Status = "Converting Text to DB (Step-9.1/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Step 9.1 rebuilds the names for free nozzle ends.
            REF_NODENAME_TBLs.Clear();

            // Nozzle records are visited in file and line order; each is resolved through the row
            // on the nearest earlier line of the same file, or the nearest later line when none
            // comes before it.
            var NOZZLE_NODES1 = from r1 in SOURCE_TBLs.Where(r1 => r1.SOUR_CATE == "NOZZLE").OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN)
                                select new
                                {
                                    SOUR_FID = r1.SOUR_FID,
                                    SOUR_LN = r1.SOUR_LN,
                                    SOUR_CONTENTS = r1.SOUR_CONTENTS
                                };


            foreach (var NOZZLE_NODES in NOZZLE_NODES1)
            {
                var query33 = SOURCE_TBLs.Where(r => r.SOUR_FID == NOZZLE_NODES.SOUR_FID & r.SOUR_LN < NOZZLE_NODES.SOUR_LN)
                                         .OrderByDescending(r => r.SOUR_LN)
                                         .FirstOrDefault();

                if (query33 is not null)
                {
                    // An end counts as free when no other row of the file uses that node. When
                    // either end is free an entry is added for the first node if it is free,
                    // otherwise the second; NNAM_ORG takes the nozzle text and SET numbers the
                    // entries from 1.
                    var nSOURCE_TBL = SOURCE_TBLs.Where(r => r.SOUR_FID == query33.SOUR_FID && r.SOUR_LN != query33.SOUR_LN && (r.SOUR_NODE == query33.SOUR_NODE || r.SOUR_NODE2 == query33.SOUR_NODE)).FirstOrDefault();
                    var nSOURCE_TBL2 = SOURCE_TBLs.Where(r => r.SOUR_FID == query33.SOUR_FID && r.SOUR_LN != query33.SOUR_LN && (r.SOUR_NODE == query33.SOUR_NODE2 || r.SOUR_NODE2 == query33.SOUR_NODE2)).FirstOrDefault();

                    if (nSOURCE_TBL is null || nSOURCE_TBL2 is null)
                    {
                        SET = SET + 1;
                        REF_NODENAME_TBLs.Add(new REF_NODENAME_TBL() { NNAM_ID = SET, NNAM_NODE = nSOURCE_TBL is null ? Convert.ToInt32(query33.SOUR_NODE) : Convert.ToInt32(query33.SOUR_NODE2), NNAM_NODE_ORG = nSOURCE_TBL is null ? Convert.ToInt32(query33.SOUR_NODE) : Convert.ToInt32(query33.SOUR_NODE2), NNAM_ORG = NOZZLE_NODES.SOUR_CONTENTS });
                    }
                }
                else
                {
                    var query441 = SOURCE_TBLs.Where(r => r.SOUR_FID == NOZZLE_NODES.SOUR_FID & r.SOUR_LN > NOZZLE_NODES.SOUR_LN)
                                              .OrderBy(r => r.SOUR_LN)
                                              .FirstOrDefault();

                    if (query441 is not null)
                    {
                        var nSOURCE_TBL3 = SOURCE_TBLs.Where(r => r.SOUR_FID == query441.SOUR_FID && r.SOUR_LN != query441.SOUR_LN && (r.SOUR_NODE == query441.SOUR_NODE || r.SOUR_NODE2 == query441.SOUR_NODE)).FirstOrDefault();
                        var nSOURCE_TBL4 = SOURCE_TBLs.Where(r => r.SOUR_FID == query441.SOUR_FID && r.SOUR_LN != query441.SOUR_LN && (r.SOUR_NODE == query441.SOUR_NODE2 || r.SOUR_NODE2 == query441.SOUR_NODE2)).FirstOrDefault();

                        if (nSOURCE_TBL3 is null || nSOURCE_TBL4 is null)
                        {
                            SET = SET + 1;
                            REF_NODENAME_TBLs.Add(new REF_NODENAME_TBL() { NNAM_ID = SET, NNAM_NODE = nSOURCE_TBL3 is null ? Convert.ToInt32(query441.SOUR_NODE) : Convert.ToInt32(query441.SOUR_NODE2), NNAM_NODE_ORG = nSOURCE_TBL3 is null ? Convert.ToInt32(query441.SOUR_NODE) : Convert.ToInt32(query441.SOUR_NODE2), NNAM_ORG = NOZZLE_NODES.SOUR_CONTENTS });
                        }
                    }
                }
            }

            Status = "Converting Text to DB (Step-10/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            string sLineNo = "";
            string sFluid = "";
            string sSerial = "";
            lINE_ID_CATE_IDF = "";
            string sDelimiter = "";
            string sSplit = "";
            string sStart = "";
            string sLength = "";
            string sLength2 = "";
            bool overrideLINEID = false;
            string sFluidPart = "";
            string sSerialPart = "";

            // OPT_IDF_LINEID 2 takes the first LNNO_7 text, 1 the first LNNO_6 text, and 3 the
            // name of the alphabetically first IDF file, upper-cased without .IDF, e.g. a-100.idf
            // gives A-100.
            if (Convert.ToInt32(config_SGen.OPT_IDF_LINEID) == 2)
            {
                var RCLN = SOURCE_TBLs.Where(r => r.SOUR_CATE == "LNNO_7").OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN).FirstOrDefault();
                if (RCLN != null)
                {
                    sLineNo = RCLN.SOUR_CONTENTS;
                }
            }
            else if (Convert.ToInt32(config_SGen.OPT_IDF_LINEID) == 1)
            {
                var RCLN = SOURCE_TBLs.Where(r => r.SOUR_CATE == "LNNO_6").OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN).FirstOrDefault();
                if (RCLN != null)
                {
                    sLineNo = RCLN.SOUR_CONTENTS;
                }
            }
            else if (Convert.ToInt32(config_SGen.OPT_IDF_LINEID) == 3)
            {
                // Line no of each file
                var REF_FILES_TBL1 = REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF").OrderBy(r => r.FILE_NAME).FirstOrDefault();
                if (REF_FILES_TBL1 != null)
                {
                    sLineNo = REF_FILES_TBL1.FILE_NAME.ToUpper().Replace(".IDF", "");
                }
            }

            Status = "Converting Text to DB (Step-11/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // CLSS rows carry the pipe spec in their text, which seeds the spread below.
            var query_CLSS = from r in SOURCE_TBLs.Where(r => r.SOUR_CATE == "CLSS")
                             select r;

            foreach (var rCLSS in query_CLSS)
            {
                rCLSS.SOUR_PIPESPEC = rCLSS.SOUR_CONTENTS;
            }

            // Per file, rows are walked in line order: a row with a spec becomes the current spec
            // and later rows without one receive it. A null SOUR_PIPESPEC means no spec, and a
            // file without any spec row is left unchanged.
            foreach (var r_REF_FILES_TBL in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF"))
            {
                fILE_ID = r_REF_FILES_TBL.FILE_ID;
                save_PIPESPEC = "";

                do
                {
                    foreach (var r112 in SOURCE_TBLs.Where(r => r.SOUR_FID == fILE_ID).OrderBy(r => r.SOUR_LN))
                    {
                        if (r112.SOUR_PIPESPEC is not null) { save_PIPESPEC = r112.SOUR_PIPESPEC; bRepeat = false; }
                        else
                        {
                            if (save_PIPESPEC != "")
                            {
                                switch (r112.SOUR_CATEN)
                                {
                                    // For codes 45 to 47 and 50 to 53 the whole component, across
                                    // files, takes the spec and the walk restarts, since rows
                                    // further on may now hold it and become the current spec.
                                    case 45:
                                    case 46:
                                    case 47:
                                    case 50:
                                    case 51:
                                    case 52:
                                    case 53:
                                        {
                                            var query31 = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r112.SOUR_COMP_NO);
                                            foreach (var r32 in query31)
                                            {
                                                r32.SOUR_PIPESPEC = save_PIPESPEC;
                                            }
                                            bRepeat = true;
                                            break;
                                        }

                                    case 40:
                                    case 41:
                                    case 42:
                                        {
                                            // For codes 40 to 42 with a first size smaller than
                                            // the second, the next component number gets the spec
                                            // instead; e.g. component 14 with sizes 2 and 4
                                            // updates component 15, with sizes 4 and 2 its own
                                            // component 14. The walk restarts only if the row
                                            // itself now has a spec.
                                            if (r112.SOUR_PSIZEN < r112.SOUR_PSIZEN2)
                                            {
                                                var query31 = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r112.SOUR_COMP_NO + 1);
                                                foreach (var r32 in query31)
                                                {
                                                    r32.SOUR_PIPESPEC = save_PIPESPEC;
                                                }
                                            }
                                            else
                                            {
                                                var query31 = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r112.SOUR_COMP_NO);
                                                foreach (var r32 in query31)
                                                {
                                                    r32.SOUR_PIPESPEC = save_PIPESPEC;
                                                }
                                            }
                                            bRepeat = r112.SOUR_PIPESPEC is not null;
                                            break;
                                        }

                                    default:
                                        {
                                            // Any other code takes the current spec and the walk
                                            // carries on.
                                            if (r112.SOUR_PIPESPEC is null)
                                            {
                                                r112.SOUR_PIPESPEC = save_PIPESPEC;
                                            }
                                            bRepeat = false;
                                            break;
                                        }
                                }
                            }

                            if (bRepeat) break;
                        }
                    }
                } while (bRepeat);
            }


            // An uncategorised code-90 row with a material id whose second node is the first node
            // of an uncategorised code-93 row in the same file makes both CVFL. Every row still
            // without a category is then removed, so only categorised rows reach the line-id
            // steps.
            var query_ELBW3 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 90 & r.SOUR_MATL_ID != 0 & r.SOUR_CATE == "")
                              join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 93 & r.SOUR_CATE == "")
                              on new { r1.SOUR_FID, NODE = r1.SOUR_NODE2 } equals new { r2.SOUR_FID, NODE = r2.SOUR_NODE }
                              select new { r1, r2 };

            foreach (var r_SOUR_TBL_1 in query_ELBW3.ToList())
            {
                r_SOUR_TBL_1.r1.SOUR_CATE = "CVFL";
                r_SOUR_TBL_1.r2.SOUR_CATE = "CVFL";
            }

            SOURCE_TBLs.RemoveAll(r => string.IsNullOrEmpty(r.SOUR_CATE));

            Status = "Converting Text to DB (Step-12/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            // Record-based line ids: the config names the delimiter and which split parts hold
            // fluid, serial and area.
            if (!bswitching)
            {
                sStart = config_SGen.LINE_ID_START;
                sLength = config_SGen.LINE_ID_LENGTH;
                sLength2 = config_SGen.LINE_ID_LENGTH2;
                sSplit = config_SGen.LINE_ID_SPLIT;

                sFluid = config_SGen.LINE_ID_FLUID_IDF;
                sSerial = config_SGen.LINE_ID_SERIAL_IDF;
                sArea = config_SGen.LINE_ID_AREA_IDF;
                sDelimiter = config_SGen.LINE_ID_DELIMITER;
                lINE_ID_CATE_IDF = config_SGen.GetLINE_ID_CATE_IDF(config_SGen.OPT_IDF_LINEID);

                // Option 3 copies LINENO, and AREA when IsAreaUsedAsKey, from each file's
                // REF_FILES_TBL row onto all of that file's rows.
                if (config_SGen.OPT_IDF_LINEID.ToInt32() == 3)
                {
                    foreach (var r121 in REF_FILES_TBLs.Where(r => r.SOURCE_TYPE == "IDF"))
                    {
                        var SOURCE_TBL1 = SOURCE_TBLs.Where(r => r.SOUR_FID == r121.FILE_ID);
                        foreach (var rLNNO in SOURCE_TBL1)
                        {
                            rLNNO.SOUR_LINENO = r121.LINENO;
                            if (IsAreaUsedAsKey)
                            {
                                rLNNO.SOUR_AREA = r121.AREA;
                            }

                        }
                    }
                }
                else
                {
                    // Otherwise each row of the category chosen by GetLINE_ID_CATE_IDF is split on
                    // the delimiter and fluid-serial is built from the configured part indexes;
                    // e.g. P-100-A split on - with fluid 0 and serial 1 gives P-100. An index past
                    // the last part throws.
                    var SOURSLN = SOURCE_TBLs.Where(r => r.SOUR_CATE == lINE_ID_CATE_IDF);
                    foreach (var ar121 in SOURSLN)
                    {
                        String[] parts = ar121.SOUR_CONTENTS.Split2(sDelimiter);
                        string sLineId = parts[Convert.ToInt32(sFluid)] + "-" + parts[Convert.ToInt32(sSerial)];
                        if (Convert.ToBoolean(config_SGen.CHK_IDF_AREA))
                        {
                            checkedString_Area = parts[Convert.ToInt32(sArea)];
                        }
                        else checkedString_Area = "_";

                        // When fluid and serial point to the same part and LINE_ID_SPLIT is true,
                        // the helper cuts that part by the start and length settings, and also
                        // cuts the area when area points there too. The result replaces the line
                        // id and area only when the helper sets overrideLINEID.
                        if (sFluid == sSerial && Convert.ToBoolean(sSplit))
                        {
                            if (config_SGen.CHK_IDF_AREA.ToBool() && sFluid == sArea)
                            {
                                string s3 = "_";

                                RalleTro.Tools.MyFunctions.SplitFluidAndSerialAndArea(parts[Convert.ToInt32(sFluid)], config_SGen.OPT_IDF_LINEID == "3", config_SGen.CMBLINE_ID_ORDER.ToInt32(),
                                        Convert.ToInt32(sStart), Convert.ToInt32(sLength), Convert.ToInt32(sLength2), ref overrideLINEID, ref sFluidPart, ref sSerialPart, ref s3);

                                if (overrideLINEID)
                                {
                                    sLineId = sFluidPart + "-" + sSerialPart;
                                    checkedString_Area = s3;
                                }
                            }
                            else
                            {
                                RalleTro.Tools.MyFunctions.SplitFluidAndSerial(parts[Convert.ToInt32(sFluid)], Convert.ToInt32(sStart), Convert.ToInt32(sLength), ref overrideLINEID, ref sFluidPart, ref sSerialPart);

                                if (overrideLINEID)
                                {
                                    sLineId = sFluidPart + "-" + sSerialPart;
                                }
                            }
                        }
                        else
                        {
                            if (Convert.ToBoolean(config_SGen.CHK_IDF_AREA))
                            {
                                checkedString_Area = parts[Convert.ToInt32(sArea)];
                            }
                        }

                        // The id goes to every row of the file from this record's line onward, so
                        // a later line-id record takes over from its own line.
                        var SOUR_TBL_ = SOURCE_TBLs.Where(r => r.SOUR_FID == ar121.SOUR_FID && r.SOUR_LN >= ar121.SOUR_LN);
                        foreach (var rLNo in SOUR_TBL_)
                        {
                            rLNo.SOUR_LINENO = sLineId;
                            if (Convert.ToBoolean(config_SGen.CHK_IDF_AREA))
                            {
                                rLNo.SOUR_AREA = checkedString_Area;
                            }
                        }
                    }

                    // Line fix on rude pipes
                    do
                    {
                        // Code-47 rows that start at a code-45 row's second node but carry a
                        // different line id are corrected one per pass until none remain.
                        var query_LNO_RUDE = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 47)
                                             join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 45)
                                             on new { r1.SOUR_FID, NODE = r1.SOUR_NODE } equals new { r2.SOUR_FID, NODE = r2.SOUR_NODE2 }
                                             where r1.SOUR_LINENO != r2.SOUR_LINENO
                                             select new { r1.SOUR_FID, r1.SOUR_LN, r1.SOUR_LINENO, LINENO2 = r2.SOUR_LINENO, PIPESPEC2 = r2.SOUR_PIPESPEC };

                        j_scomp = query_LNO_RUDE.Count();
                        foreach (var r125 in query_LNO_RUDE)
                        {
                            var query113 = (from r in SOURCE_TBLs
                                            where r.SOUR_FID == r125.SOUR_FID && r.SOUR_LN >= 0 && r.SOUR_LN < r125.SOUR_LN && r.SOUR_LINENO != r125.SOUR_LINENO
                                            select r.SOUR_LN).DefaultIfEmpty(0).Min();

                            int IEach = (query113 > 0) ? query113 : (from r in SOURCE_TBLs where r.SOUR_FID == r125.SOUR_FID && r.SOUR_LN > r125.SOUR_LN && r.SOUR_LINENO != r125.SOUR_LINENO select r.SOUR_LN).Max();

                            var query115 = from r in SOURCE_TBLs
                                           where r.SOUR_FID == r125.SOUR_FID && (r.SOUR_LN == IEach || r.SOUR_LN == r125.SOUR_LN)
                                           select r;

                            foreach (var r126 in query115)
                            {
                                r126.SOUR_LINENO = r125.LINENO2;
                                r126.SOUR_PIPESPEC = r125.PIPESPEC2;
                            }
                            break;
                        }
                    } while (j_scomp > 0);
                }
            }
            else
            {

                foreach (var r12_7 in REF_MATL_TBLs)
                {
                    var query13_8 = from r in SOURCE_TBLs
                                    where r.SOUR_FID == r12_7.MATL_FID && r.SOUR_MATL_ID == r12_7.MATL_ID
                                    select r;

                    foreach (var r13_8 in query13_8)
                    {
                        r13_8.SOUR_LINENO = r12_7.MATL_FLUID + "-" + r12_7.MATL_LINE;
                        if (Convert.ToBoolean(config_SGen.CHK_IDF_AREA))
                        {
                            r13_8.SOUR_AREA = r12_7.MATL_AREA is not null ? r12_7.MATL_AREA : "*";
                        }
                    }
                }

                // Rows with codes 45, 46, 47, 35, 30 and 50 to 53 that have a line id push it,
                // with their area, to every row of the same component number, so one component
                // carries one line id.
                var query12_9 = from r in SOURCE_TBLs
                                where new int[] { 45, 46, 47, 35, 30, 50, 51, 52, 53 }.Contains(r.SOUR_CATEN) && r.SOUR_LINENO is not null
                                select r;

                foreach (var r13_9 in query12_9)
                {
                    var query13_9 = from r in SOURCE_TBLs
                                    where r.SOUR_COMP_NO == r13_9.SOUR_COMP_NO && r.SOUR_LINENO != r13_9.SOUR_LINENO
                                    select r;

                    foreach (var r14_9 in query13_9)
                    {
                        r14_9.SOUR_LINENO = r13_9.SOUR_LINENO;
                        r14_9.SOUR_AREA = r13_9.SOUR_AREA;
                    }
                }
            }

            Status = "Converting Text to DB (Step-13/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            sOUR_CATES2 = new List<string>() { "CVBW",
            "CVBW",
            "CVFL",
            "CVSC",
            "CVSW",
            "IIFL",
            "IIBW",
            "IIPL",
            "IISC",
            "IOFL",
            "SB",
            "SBOP",
            "SR",
            "FTFL",
            "FXFL",
            "OP",
            "OPFL",
            "SP",
            "KSBW",
            "KSFL",
            "EXBW",
            "EXFL",
            "EXSC",
            "NTFL",
            "NCFL",
            "NCSW",
            "FIFL",
            "PL",
            "RPFL",
            "TIFL",
            "BASC",
            "FXSC",
            "SVTF",
            "SVYF",
            "SGFL",
            "RP",
            "FDFL",
            "CHFL",
            "TFBW",
            "FF4P",
            "LG4F",
            "LG4P",
            "RVFL",
            "TFFL",
            "FMIG",
            "FISW",
            "DR",
            "SSFL",
            "K8FL",
            "CCFL",
            "FIBW",
            "OB",
            "VOFL",
            "OFBW",
            "FVEF",
            "FOFL",
            "SVFL" };

            // Step 13 takes out the listed in-line categories: for each listed row and each row of
            // the same file touching either of its nodes (codes 30, 35, 45, 150 and comments
            // excluded), the touching row's shared end moves to the listed row's other end, and
            // all listed rows are removed afterwards.
            var query_eqs_NODE_NODE2 = from r1 in SOURCE_TBLs.Where(r => sOUR_CATES2.Contains(r.SOUR_CATE))
                                       join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATEN != 30 && r.SOUR_CATEN != 35 && r.SOUR_CATEN != 45 && r.SOUR_CATEN != 150 && r.SOUR_CATE != "COMMENT")
                                       on r1.SOUR_FID equals r2.SOUR_FID
                                       where r1.SOUR_NODE == r2.SOUR_NODE || r1.SOUR_NODE == r2.SOUR_NODE2 || r1.SOUR_NODE2 == r2.SOUR_NODE || r1.SOUR_NODE2 == r2.SOUR_NODE2
                                       orderby r1.SOUR_COMP_NO
                                       select new
                                       {
                                           r1.SOUR_CATE,
                                           r1.SOUR_COMP_NO,
                                           NODE1 = r1.SOUR_NODE,
                                           NODE2 = r1.SOUR_NODE2,
                                           CATE2 = r2.SOUR_CATE,
                                           COMP_NO2 = r2.SOUR_COMP_NO,
                                           r2.SOUR_NODE,
                                           r2.SOUR_NODE2
                                       };

            foreach (var rpnod1 in query_eqs_NODE_NODE2)
            {
                // All rows with the touching row's component number and exact node pair are
                // updated together.
                var query_rpnod = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == rpnod1.COMP_NO2 && r.SOUR_NODE == rpnod1.SOUR_NODE && r.SOUR_NODE2 == rpnod1.SOUR_NODE2);

                foreach (var rEQ in query_rpnod)
                {
                    // A CVBW next to a CVFL, or the reverse, turns the touching row into CVFL.
                    if ((rpnod1.SOUR_CATE == "CVBW" && rpnod1.CATE2 == "CVFL") || (rpnod1.SOUR_CATE == "CVFL" && rpnod1.CATE2 == "CVBW"))
                    {
                        rEQ.SOUR_CATE = "CVFL";
                    }

                    // E.g. a listed row from 20 to 30 and a pipe from 30 to 40: the pipe's first
                    // node equals the listed second node, so the pipe becomes 20 to 40.
                    if (rpnod1.SOUR_NODE == rpnod1.NODE1)
                    {
                        rEQ.SOUR_NODE = rpnod1.NODE2;
                    }
                    else if (rpnod1.SOUR_NODE == rpnod1.NODE2)
                    {
                        rEQ.SOUR_NODE = rpnod1.NODE1;
                    }
                    else if (rpnod1.SOUR_NODE2 == rpnod1.NODE1)
                    {
                        rEQ.SOUR_NODE2 = rpnod1.NODE2;
                    }
                    else
                    {
                        rEQ.SOUR_NODE2 = rpnod1.NODE1;
                    }
                }
            }

            SOURCE_TBLs.RemoveAll(r => sOUR_CATES2.Contains(r.SOUR_CATE));

            bool bTOFL = true;
            while (bTOFL)
            {
                var r13_5 = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0 && r.SOUR_CATE == "TOFL")
                             join r2 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID == 0 && r.SOUR_CATE == "TOFL")
                             on r1.SOUR_FID equals r2.SOUR_FID
                             where r1.SOUR_LN < r2.SOUR_LN
                             orderby Math.Abs(r1.SOUR_LN - r2.SOUR_LN)
                             select new { r1.SOUR_FID, r1.SOUR_LN, LN2 = r2.SOUR_LN, NODE2 = r2.SOUR_NODE2 }).FirstOrDefault();

                if (r13_5 != null)
                {
                    var rTOFL = SOURCE_TBLs.Where(r => r.SOUR_FID == r13_5.SOUR_FID && r.SOUR_LN == r13_5.SOUR_LN).FirstOrDefault();
                    if (rTOFL != null)
                    {
                        rTOFL.SOUR_NODE2 = r13_5.NODE2;
                    }
                    SOURCE_TBLs.RemoveAll(r => r.SOUR_FID == r13_5.SOUR_FID && r.SOUR_LN == r13_5.LN2);
                }
                else
                {
                    bTOFL = false;
                }
            }

            Status = "Converting Text to DB (Step-14/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            sOUR_CATES2 = new List<string>() { "CABW",
            "CAFL",
            "AVBW",
            "AVFL",
            "AVSW",
            "ARBW",
            "ARFL",
            "RAFL",
            "AXFL",
            "ARSC",
            "C3FL",
            "V3FL",
            "XASC",
            "V4FL",
            "S4FL",
            "XAFL",
            "SAFL"};

            // For these categories, a row without material id that starts where a row with a
            // material id ends, in the same file, takes that row's material id, line id and area;
            // the first row of its component with material 0 is updated.
            var query_ANGLE = from r1 in SOURCE_TBLs.Where(r => sOUR_CATES2.Contains(r.SOUR_CATE) && r.SOUR_MATL_ID > 0)
                              join r2 in SOURCE_TBLs.Where(r => sOUR_CATES2.Contains(r.SOUR_CATE) && r.SOUR_MATL_ID == 0)
                              on new { r1.SOUR_FID, NODE = r1.SOUR_NODE2 } equals new { r2.SOUR_FID, NODE = r2.SOUR_NODE }
                              select new { r1.SOUR_COMP_NO, MATLID1 = r1.SOUR_MATL_ID, LINEID = r1.SOUR_LINENO, AREA = r1.SOUR_AREA, COMP_NO2 = r2.SOUR_COMP_NO, MATLID2 = r2.SOUR_MATL_ID };

            foreach (var r14_1 in query_ANGLE)
            {
                var aSOUR_TBL = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r14_1.COMP_NO2 && r.SOUR_MATL_ID == r14_1.MATLID2).FirstOrDefault();
                if ((aSOUR_TBL is not null))
                {
                    aSOUR_TBL.SOUR_MATL_ID = r14_1.MATLID1;
                    aSOUR_TBL.SOUR_LINENO = r14_1.LINEID;
                    aSOUR_TBL.SOUR_AREA = r14_1.AREA;
                }
            }

            // When an elbow with a material id ends on the same node as a pipe's end, a warning
            // with code 1001 records the pipe's old end node and the pipe is cut back to the
            // elbow's start node; ToList takes the matches before any node changes.
            var query10O = from r1 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0 && (r.SOUR_CATE == "ELSW" || r.SOUR_CATE == "ELBW"))
                           join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE")
                           on new { r1.SOUR_FID, NODE = r1.SOUR_NODE2 } equals new { r2.SOUR_FID, NODE = r2.SOUR_NODE2 }
                           select new { NODE_WELD = r1.SOUR_NODE, r2.SOUR_FID, r2.SOUR_LN };

            var rthuVII = query10O.ToList();
            foreach (var r14_3 in rthuVII)
            {
                var r12O = SOURCE_TBLs.Where(r => r.SOUR_FID == r14_3.SOUR_FID & r.SOUR_LN == r14_3.SOUR_LN).FirstOrDefault();
                if (r12O is not null)
                {
                    ISO_ERRWARN_TBLs.Add(new ISO_ERRWARN_TBL(r14_3.SOUR_FID, r12O.SOUR_NODE2.Value, 1001));
                    r12O.SOUR_NODE2 = r14_3.NODE_WELD;
                }
            }

            // A pipe that spans the same two nodes as an elbow in reverse order is deleted.
            var queryFL_PIPE = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "ELSW" || r.SOUR_CATE == "ELBW")
                               join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE")
                               on new { r1.SOUR_FID, N1 = r1.SOUR_NODE, N2 = r1.SOUR_NODE2 } equals new { r2.SOUR_FID, N1 = r2.SOUR_NODE2, N2 = r2.SOUR_NODE }
                               select new { r2.SOUR_FID, r2.SOUR_LN };

            var r14_4 = queryFL_PIPE.ToList();
            foreach (var r14_4A in r14_4)
            {
                SOURCE_TBLs.RemoveAll(r => r.SOUR_FID == r14_4A.SOUR_FID & r.SOUR_LN == r14_4A.SOUR_LN);
            }

            Status = "Converting Text to DB (Step-15.1/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            delFID_LNs = new List<string>();

            var qu15_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue)
                         join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue)
                         on new { r1.SOUR_CATE, r1.SOUR_NODE, r1.SOUR_NODE2 } equals new { r2.SOUR_CATE, r2.SOUR_NODE, r2.SOUR_NODE2 }
                         where r1.SOUR_FID < r2.SOUR_FID
                         select new { SOURCE_FID = r2.SOUR_FID, r2.SOUR_LN };

            delFID_LNs.Clear();

            foreach (var r3 in qu15_1)
            {
                delFID_LNs.Add(r3.SOURCE_FID.ToString() + "." + r3.SOUR_LN.ToString());
            }

            SOURCE_TBLs.RemoveAll(r => delFID_LNs.Contains(r.SOUR_FID.ToString() + "." + r.SOUR_LN.ToString()));

            Status = "Converting Text to DB (Step-15.2/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }

            delFID_LNs.Clear();
            // Step 15.2: within one file, rows with two different nodes, not code 150, and the
            // same node pair in the same direction keep only the earliest line, whatever their
            // categories.
            var qu15_2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue && r.SOUR_NODE != r.SOUR_NODE2 && r.SOUR_CATEN != 150)
                         join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue && r.SOUR_NODE != r.SOUR_NODE2 && r.SOUR_CATEN != 150)
                         on new { r1.SOUR_FID, r1.SOUR_NODE, r1.SOUR_NODE2 } equals new { r2.SOUR_FID, r2.SOUR_NODE, r2.SOUR_NODE2 }
                         where r1.SOUR_LN < r2.SOUR_LN
                         select new { SOURCE_FID = r2.SOUR_FID, r2.SOUR_LN };

            foreach (var r7 in qu15_2)
            {
                if ((sender as BackgroundWorker).CancellationPending) { return; }
                delFID_LNs.Add(r7.SOURCE_FID.ToString() + "." + r7.SOUR_LN.ToString());
            }

            SOURCE_TBLs.RemoveAll(r => delFID_LNs.Contains(r.SOUR_FID.ToString() + "." + r.SOUR_LN.ToString()));

            qu15_2 = null;

            Status = "Converting Text to DB (Step-15.3/15)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }
            delFID_LNs.Clear();

            var qu15_3 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue && r.SOUR_NODE != r.SOUR_NODE2 && r.SOUR_CATEN != 150)
                         join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue && r.SOUR_NODE != r.SOUR_NODE2 && r.SOUR_CATEN != 150)
                         on new { r1.SOUR_FID, N1 = r1.SOUR_NODE, N2 = r1.SOUR_NODE2 } equals new { r2.SOUR_FID, N1 = r2.SOUR_NODE2, N2 = r2.SOUR_NODE }
                         where r1.SOUR_LN < r2.SOUR_LN
                         select new { SOURCE_FID = r2.SOUR_FID, r2.SOUR_LN };


            foreach (var r7 in qu15_3)
            {
                if ((sender as BackgroundWorker).CancellationPending) return;
                delFID_LNs.Add(r7.SOURCE_FID.ToString() + "." + r7.SOUR_LN.ToString());
            }

            SOURCE_TBLs.RemoveAll(r => delFID_LNs.Contains(r.SOUR_FID.ToString() + "." + r.SOUR_LN.ToString()));
            qu15_3 = null;

            // Code-100 rows left with equal start and end nodes are removed.
            SOURCE_TBLs.RemoveAll(r => r.SOUR_CATEN == 100 && r.SOUR_NODE == r.SOUR_NODE2);
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) { return; }


            Status = "Converting Text to DB (Step-15.4/15)...";

            //'Search for any uncategorized items in software
            var qu15_4 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE != "").Select(r => new { r.SOUR_CATE }).OrderBy(r => r.SOUR_CATE).Distinct()
                         join r2 in RalleTro.Tools.LIB_IDF_CATES.IDF_CATES_TBLs on r1.SOUR_CATE equals r2.IDFC_CLASS into rs2D
                         from r3 in rs2D.DefaultIfEmpty()
                         where r3 == null
                         select r1;

            // Categories missing from the library IDF_CATES_TBLs are gathered as [A], [B] for a
            // warning that also names the files containing them; matching is by exact text.
            j_scomp = 0;
            is_SOUR_CATE = "";
            foreach (var rCATE in qu15_4)
            {
                if (is_SOUR_CATE == "")
                {
                    is_SOUR_CATE = "[" + rCATE.SOUR_CATE + "]";
                }
                else
                {
                    is_SOUR_CATE = is_SOUR_CATE + ", [" + rCATE.SOUR_CATE + "]";
                }

                j_scomp += 1;
            }

            if (is_SOUR_CATE != "")
            {

                var mis_SOUR_CATE = qu15_4.Select(r => r.SOUR_CATE).ToList();
                is_SOUR_CATE = "There are undefined categories " + is_SOUR_CATE + " in this system.";
                is_SOUR_CATE = is_SOUR_CATE + "\rThis could cause some disconnections.\r(Normally for small bore piping)";
                is_SOUR_CATE = is_SOUR_CATE + "\r\rThe files with these items are:";

                var querySCATE = ((from r in SOURCE_TBLs
                                   where mis_SOUR_CATE.Contains(r.SOUR_CATE)
                                   select new { r.SOUR_FID })
                               .Distinct()
                               .Join(REF_FILES_TBLs, r1 => r1.SOUR_FID, r2 => r2.FILE_ID, (r1, r2) => new { r2.FILE_NAME })).Distinct();


                foreach (var rfnc in querySCATE) is_SOUR_CATE = is_SOUR_CATE + "\r" + rfnc.FILE_NAME;

                is_SOUR_CATE = is_SOUR_CATE + "\rin this system.";

                // The warning is shown with MessageBox and the conversion continues only after OK.
                System.Windows.Forms.MessageBox.Show(is_SOUR_CATE, "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                // When IsMe is true, each file with an unknown category whose parent folder is not
                // named after that category is copied, overwriting any earlier copy, into a folder
                // of that name beside the first REF_FILES_TBLs file, created when missing.
                if (RalleTro.Tools.MyFunctions.IsMe())
                {
                    var querySCATE_ = (from r1 in (from r in SOURCE_TBLs
                                                   where mis_SOUR_CATE.Contains(r.SOUR_CATE)
                                                   select new { r.SOUR_CATE, r.SOUR_FID }).Distinct()
                                       join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                                       select new { r1.SOUR_CATE, r2.FILE_NAME, r2.FILE_PATH }).Distinct();

                    foreach (var rfnc in querySCATE_)
                    {
                        string[] arrstr = rfnc.FILE_PATH.Split2(@"\");

                        if (Enumerable.Reverse(arrstr).Skip(1).First() != rfnc.SOUR_CATE)
                        {
                            string cp = Path.Combine(Path.GetDirectoryName(REF_FILES_TBLs.First().FILE_PATH), rfnc.SOUR_CATE);
                            if (!Directory.Exists(cp))
                            {
                                Directory.CreateDirectory(cp);
                            }
                            File.Copy(rfnc.FILE_PATH, Path.Combine(cp, rfnc.FILE_NAME), true);
                        }
                    }
                }
            }

            // Repeated node-name entries are removed by RemoveDuplcate.
            REF_NODENAME_TBL.RemoveDuplcate(REF_NODENAME_TBLs);

            // Sizes of exactly 0.5625 become 0.5 in both row sizes and in node reference sizes.
            foreach (var r_SOUR_TBL in SOURCE_TBLs.Where(r => r.SOUR_PSIZEN == 0.5625).ToList())
            {
                r_SOUR_TBL.SOUR_PSIZEN = 0.5;
            }

            foreach (var r_SOUR_TBL in SOURCE_TBLs.Where(r => r.SOUR_PSIZEN2 == 0.5625).ToList())
            {
                r_SOUR_TBL.SOUR_PSIZEN2 = 0.5;
            }

            foreach (var r_CII_TBL in CII_COOR_TBLs.Where(r => r.COOR_REF_PSIZEN == 0.5625).ToList())
            {
                r_CII_TBL.COOR_REF_PSIZEN = 0.5;
            }


            // Runs only for one licensed company value: TEBW components whose code-45 row has zero
            // length and where exactly one of the code-46 and code-47 rows has zero length become
            // TERF on all three rows, and every RIBW row becomes TERF.
            if (MyLicense.Company == Companies.Zenvitra)
            {
                var queryBranch = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEBW" & r.SOUR_CATEN == 45 & r.SOUR_NODE == r.SOUR_NODE2)
                                  join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEBW" & r.SOUR_CATEN == 46)
                                  on r1.SOUR_COMP_NO equals r2.SOUR_COMP_NO
                                  join r3 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEBW" & r.SOUR_CATEN == 47)
                                  on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO
                                  where (r2.SOUR_NODE == r2.SOUR_NODE2 && r3.SOUR_NODE != r3.SOUR_NODE2) || (r2.SOUR_NODE != r2.SOUR_NODE2 && r3.SOUR_NODE == r3.SOUR_NODE2)
                                  select new { r1, r2, r3 };

                foreach (var r12 in queryBranch.ToList())
                {

                    r12.r1.SOUR_CATE = "TERF";
                    r12.r2.SOUR_CATE = "TERF";
                    r12.r3.SOUR_CATE = "TERF";
                }

                foreach (var r11 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "RIBW").ToList())
                {
                    r11.SOUR_CATE = "TERF";
                }
            }

            // ELBW components with exactly three rows are checked when some row whose text
            // contains ETBW has the same component number; a component can appear more than once
            // when several such rows exist.
            var r20 = from r in
                          (from gr in SOURCE_TBLs.Where(x => x.SOUR_CATE == "ELBW")
                           group gr by gr.SOUR_COMP_NO into grp
                           where grp.Count() == 3
                           select grp.Key)
                      join r2 in SOURCE_TBLs.Where(x => x.SOUR_CONTENTS.Contains("ETBW")) on r equals r2.SOUR_COMP_NO
                      select r;


            foreach (int r20_1 in r20)
            {
                // The component row whose end nodes lie closest together is picked; First throws
                // when none of its rows has coordinate rows for both nodes.
                var r20_1A = (from r1 in SOURCE_TBLs.Where(x => x.SOUR_COMP_NO == r20_1)
                              join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals (int?)r2.COOR_NODE
                              join r3 in CII_COOR_TBLs on r1.SOUR_NODE2 equals (int?)r3.COOR_NODE
                              orderby RalleTro.Tools.MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z)
                              select r1).First();

                // That row is removed only when no row of another component uses either of its
                // nodes.
                var squ20_1 = SOURCE_TBLs.Where(x => x.SOUR_COMP_NO != r20_1 && (x.SOUR_NODE == r20_1A.SOUR_NODE || x.SOUR_NODE == r20_1A.SOUR_NODE2 || x.SOUR_NODE2 == r20_1A.SOUR_NODE || x.SOUR_NODE2 == r20_1A.SOUR_NODE2)).FirstOrDefault();

                if ((squ20_1 == null)) { SOURCE_TBLs.Remove(r20_1A); }
            }
        }
    }
}
