/*
 * Refreshes the line properties of each file's SPDF from the loaded tables and writes them into
 * that file's PDF. Update_sPDFs walks REF_FILES_TBLs and, for every file that has an SPDF object,
 * calls Update_sPDF_Properties to fill the object. It then opens the PDF, calls
 * Save_sPDF_Properties to put each property into the document, and saves the PDF to the same path
 * when that reports true. The update step reads the shared SGen tables, filtered by the file's
 * FILE_ID, and NorthDir, JOBNO and MyLicense, so FILE_ID must be set on the SPDF before it runs.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;

namespace S_Gen
{
    public partial class SGen
    {
        public bool Update_sPDF_Properties(SPDF sPDF)
        {
            string str_LINENO = "";
            string str_LINE_AREA = "";
            string str_PipeSpec = "";
            string lINE_PSIZE = "";
            string str_LINENO1 = "_";
            string str_LINENO2 = "_";

            // A REF_FILES_TBLs row with this FILE_ID must exist, or First throws; its SOURCE_TYPE
            // picks which table supplies line number, area and pipe spec.
            if (REF_FILES_TBLs.Where(r => r.FILE_ID == sPDF.FILE_ID).First().SOURCE_TYPE == "IDF")
            {
                // For IDF sources the lowest SOUR_LN row that has a pipe spec supplies all three
                // values; if none exists, they stay empty and the method returns false below.
                SOURCE_TBL lINE_SOURCE = SOURCE_TBLs.Where(r => r.SOUR_FID == sPDF.FILE_ID & !string.IsNullOrEmpty(r.SOUR_PIPESPEC)).OrderBy(r => r.SOUR_LN).FirstOrDefault();
                if (lINE_SOURCE != null)
                {
                    str_LINENO = lINE_SOURCE.SOUR_LINENO;
                    str_LINE_AREA = lINE_SOURCE.SOUR_AREA;
                    str_PipeSpec = lINE_SOURCE.SOUR_PIPESPEC;
                }
            }
            else
            {
                REF_FILES_TBL PIPINGSPECIAL_SOURCE_ROW = REF_FILES_TBLs.Where(r => r.FILE_ID == sPDF.FILE_ID).First();
                str_LINENO = PIPINGSPECIAL_SOURCE_ROW.LINENO;
                str_LINE_AREA = PIPINGSPECIAL_SOURCE_ROW.AREA;

                // For other sources the spec is taken from the first line starting with
                // "PIPING-SPEC ", so "PIPING-SPEC CS1" yields "CS1"; without such a line the spec
                // is "_".
                SOURCE_TBL PIPINGSPEC_SOURCE_ROW = SOURCE_TBLs.Where(r => r.SOUR_FID == sPDF.FILE_ID && r.SOUR_CONTENTS.StartsWith("PIPING-SPEC ")).OrderBy(r => r.SOUR_LN).FirstOrDefault();
                if (PIPINGSPEC_SOURCE_ROW != null)
                    str_PipeSpec = PIPINGSPEC_SOURCE_ROW.SOUR_CONTENTS.Replace("PIPING-SPEC", "").Trim();
                else
                    str_PipeSpec = "_";
            }

            // Without a line number nothing is changed on the SPDF, and the caller skips writing
            // the PDF.
            if (str_LINENO == "") return false;
            // The pipe size comes from the element with the largest EL_OD among those whose size
            // is not "-1"; with no such element the size stays empty and prints as "N/A".
            CII_EL_TBL CII_EL_FirstRow = CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID & r.EL_REF_PSIZE != "-1").OrderByDescending(r => r.EL_OD).FirstOrDefault();
            if (CII_EL_FirstRow != null)
                lINE_PSIZE = CII_EL_FirstRow.EL_REF_PSIZE;
            else
                lINE_PSIZE = "";

            // Only a line number with exactly one dash is split, so "P100-A" gives "P100" and "A",
            // while "P100" or "P100-A-B" leaves both parts empty.
            string[] LineNoGroups = str_LINENO.Split(new Char[] { '-' });
            if (LineNoGroups.Count() == 2)
            {
                str_LINENO1 = LineNoGroups[0];
                str_LINENO2 = LineNoGroups[1];
            }
            else
            {
                str_LINENO1 = "";
                str_LINENO2 = "";
            }

            sPDF.Company = MyLicense.Company.ToString();
            sPDF.PRJ_NAME = JOBNO;
            sPDF.NorthDir = NorthDir;

            string psize = lINE_PSIZE == "" ? "N/A" : lINE_PSIZE.PSize_NPS();
            // Empty or "_" areas become "N/A", and dashes inside the spec become "^" so the spec
            // does not add fields to this dash-separated string; area "", line "P100", spec "CS-1"
            // and no size gives "N/A-P100-CS^1-N/A".
            sPDF.LINE_NO5 = (str_LINE_AREA == "_" || str_LINE_AREA == "" ? "N/A" : str_LINE_AREA) + "-" + str_LINENO + "-" + str_PipeSpec.Replace("-", "^") + "-" + psize;

            int NODEsCount = CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Count();
            // A file with no elements gets an all-zero box and returns true at once, skipping
            // design data, rating, level and ORIREST, yet its PDF is still written.
            if (NODEsCount == 0)
            {
                sPDF.VBox = new VBOX(NorthDir, 0, 0, 0, 0, 0, 0);
                return true;
            }

            // Every node that starts or ends an element of this file; Union already drops
            // duplicates.
            List<int> NODEs = CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_TO)).Distinct().ToList();
            double MIN_X, MAX_X, MIN_Z, MAX_Z;
            // With NorthDir "-Z" east is X and north is -Z; otherwise east is -Z and north is -X.
            // Min and Max throw if no coordinate row matches these nodes, and each result passes
            // through ToLong before being stored as a double.
            if (NorthDir == "-Z")
            {
                MIN_X = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_X).ToLong();
                MAX_X = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_X).ToLong();
                MIN_Z = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_Z).ToLong();
                MAX_Z = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_Z).ToLong();
            }
            else
            {
                MIN_X = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_Z).ToLong();
                MAX_X = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_Z).ToLong();
                MIN_Z = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Min(r => -r.COOR_X).ToLong();
                MAX_Z = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Max(r => -r.COOR_X).ToLong();
            }

            double MIN_Y = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Y).ToLong();
            double MAX_Y = CII_COOR_TBLs.Where(r => NODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Y).ToLong();

            sPDF.VBox = new VBOX(NorthDir, MIN_X, MAX_X, MIN_Z, MAX_Z, MIN_Y, MAX_Y);
            // Design data is filled from the line, pipe and insulation spec tables, the material
            // library and the input pressure, temperature and insulation density units, keyed by
            // the area and pipe spec flags.
            sPDF.UpdateDesignData(S_LINE_SPEC_TBLs, S_PIPE_SPEC_TBLs, S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs, INPUT_UNITS_TBL.PRESSURE, INPUT_UNITS_TBL.TEMP, INPUT_UNITS_TBL.INSUL_DENSITY, IsAreaUsedAsKey, IsPipeSpecUsedAsKey, false);

            // Only for this company, with pipe specs loaded and no usable rating: the rating is
            // rebuilt from rigid elements reached through each element's EL_RBAUX.
            if (MyLicense.Company == Companies.ZENER & S_PIPE_SPEC_TBLs.Count() > 0 && (sPDF.LINE_RATING == "N/A" || sPDF.LINE_RATING == "0" || sPDF.LINE_RATING == ""))
            {
                IEnumerable<int> ALL_RBAUX_NODE_Number = CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID & r.EL_RBAUX > 0)
                        .Select(r => r.EL_RBAUX);

                // Ratings 0 and 800 are ignored, and only rigids of the line's pipe size count;
                // ratings 150, 300 and 300 are joined below as "300/150".
                IEnumerable<int> LINE_RATING = CII_RIGID_TBLs.Where(r => ALL_RBAUX_NODE_Number.Contains(r.RIGI_ID) & r.RIGI_REF_RATI != 0 & r.RIGI_REF_RATI != 800 & r.RIGI_REF_PSIZE == lINE_PSIZE)
                        .OrderByDescending(r => r.RIGI_REF_RATI).Select(r => r.RIGI_REF_RATI).Distinct();
                if (LINE_RATING.Count() > 0)
                {
                    sPDF.LINE_RATING = string.Join("/", LINE_RATING);
                }
                else
                {
                    sPDF.LINE_RATING = "N/A";
                }
            }

            // An empty level or level "1" is raised to "2"; any other level is kept.
            if (sPDF.LEVEL == "" || sPDF.LEVEL == "1")
            {
                sPDF.LEVEL = "2";
            }

            string str_TempPress_Valve_Type = "";
            // The helper fills the string by ref; an empty result leaves the existing ORIREST
            // unchanged.
            ReturnDatafromTableforSPDF(sPDF.FILE_ID, ref str_TempPress_Valve_Type);
            if (str_TempPress_Valve_Type != "")
                sPDF.ORIREST = str_TempPress_Valve_Type;

            return true;
        }
        public bool Save_sPDF_Properties(PdfDocument doc, SPDF sPDF)
        {
            bool IsSaved = false;
            // A line number without a dash still yields one group, so index 0 exists when LINE_NO
            // is not null.
            string[] LineNoGroups = sPDF.LINE_NO.Split(new char[] { '-' });
            string str_LINENO1 = LineNoGroups[0];
            string str_LINENO2 = LineNoGroups.Length > 1 ? LineNoGroups[1] : "";
            string lINE_PSIZE = sPDF.LINE_NPS.PSize();

            // Each call gets the same IsSaved flag by ref, and the method returns the flag's value
            // after the last call.
            sPDF.SetAttribute(doc, SPDF.KeyValues.COMPANY.ToString(), sPDF.Company, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.PRJ_NAME.ToString(), sPDF.PRJ_NAME, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.NORTHDIR.ToString(), sPDF.NorthDir, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_NO5.ToString(), sPDF.LINE_NO5, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_AREA.ToString(), sPDF.LINE_AREA, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_NO.ToString(), sPDF.LINE_NO, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_CLASS.ToString(), sPDF.LINE_CLASS, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.NPS.ToString(), sPDF.LINE_NPS, ref IsSaved);
            // Box limits are written with one decimal, so 1234.56 becomes "1234.6", using the
            // current culture's decimal separator.
            sPDF.SetAttribute(doc, SPDF.KeyValues.EAST1.ToString(), sPDF.VBox.EAST1.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.EAST2.ToString(), sPDF.VBox.EAST2.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.NORTH1.ToString(), sPDF.VBox.NORTH1.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.NORTH2.ToString(), sPDF.VBox.NORTH2.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.EL1.ToString(), sPDF.VBox.EL1.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.EL2.ToString(), sPDF.VBox.EL2.ToString("0.0"), ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_SG.ToString(), sPDF.LINE_SG, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.INSUL_SPEC.ToString(), sPDF.INSUL_SPEC, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.OPER_TEMP.ToString(), sPDF.OPER_TEMP, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.OPER_PRESS.ToString(), sPDF.OPER_PRESS, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.DGN_TEMP.ToString(), sPDF.DGN_TEMP, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_PHASE.ToString(), sPDF.LINE_PHASE, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.TEST_PRESS.ToString(), sPDF.TEST_PRESS, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.TEST_FLAG.ToString(), sPDF.TEST_FLAG, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.DGN_PRESS.ToString(), sPDF.DGN_PRESS, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_PID.ToString(), sPDF.LINE_PID, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_NOTEFOR_ISO.ToString(), sPDF.LINE_NOTEFOR_ISO, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_FROM.ToString(), sPDF.LINE_FROM, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_TO.ToString(), sPDF.LINE_TO, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.PIPE_MATL.ToString(), sPDF.PIPE_MATL, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.PIPE_SCH.ToString(), sPDF.PIPE_SCH, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.PIPE_CA.ToString(), sPDF.PIPE_CA, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.INSUL_THK.ToString(), sPDF.INSUL_THK, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.INSUL_DEN.ToString(), sPDF.INSUL_DEN, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LINE_RATING.ToString(), sPDF.LINE_RATING, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.LEVEL.ToString(), sPDF.LEVEL, ref IsSaved);
            sPDF.SetAttribute(doc, SPDF.KeyValues.ORIREST.ToString(), sPDF.ORIREST, ref IsSaved);
            // The flag is stored as "True" or "False".
            sPDF.SetAttribute(doc, SPDF.KeyValues.ISISOSOURCEFORMULTIPLE.ToString(), sPDF.IsISOSourceforMultiple.ToString(), ref IsSaved);

            if (IsSaved)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Passing null turns off progress reporting.
        /// </summary>
        public void Update_sPDFs()
        {
            Update_sPDFs(null);
        }
        public void Update_sPDFs(object sender)
        {
            int TableCount = 0;
            int ProgPerc = 0;

            // Runs once, before any file is processed.
            TableFill_ORI_REST_TBL_PerExistingTables();

            foreach (REF_FILES_TBL fk in REF_FILES_TBLs)
            {
                TableCount++;
                if (sender != null)
                {
                    // Progress covers 86 to 96 percent, proportional to the files visited so far;
                    // file 5 of 10 gives 86 + 5 = 91, and the last file gives 96.
                    ProgPerc = 86 + (Convert.ToDouble(TableCount) / REF_FILES_TBLs.Count * 10).ToInt32();
                    ShowProgress(ProgPerc, sender);
                }
                // Files whose sPDF is not an SPDF are skipped.
                SPDF sPDF = fk.sPDF as SPDF;
                if (sPDF != null)
                {
                    // FILE_ID is set first because every query in Update_sPDF_Properties filters
                    // on it.
                    sPDF.FILE_ID = fk.FILE_ID;
                    if (Update_sPDF_Properties(sPDF))
                    {
                        // The PDF is opened only when the update succeeded, and is saved only when
                        // the properties step reports true.
                        PdfDocument pdf_FileDoc = PdfReader.Open(sPDF.Path_sPDF);
                        if (Save_sPDF_Properties(pdf_FileDoc, sPDF))
                        {
                            // Saving writes over the file that was opened; an exception from Save
                            // or Close is caught and the loop continues with the next file.
                            try
                            {
                                pdf_FileDoc.Save(sPDF.Path_sPDF);
                                pdf_FileDoc.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
    }
}
