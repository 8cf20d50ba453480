/*
 * Refreshes a spec PDF's design attributes from line, pipe, insulation and material tables, and
 * finds bend and reducer nodes that no isometric source matches. UpdateDesignData first cleans up
 * the pipe-separated LINE_NO5 entries, filling a missing class when the tables allow exactly one.
 * It then rebuilds each entry from its largest-size line spec row and joins per-entry values into
 * pipe-separated attribute fields. When asked, it writes those fields into the PDF.
 * GetChangedBends and GetChangedReducers start from all given nodes and drop each one that an
 * ISO-sourced SPDF matches; each SPDF builds its sGenM on first need and keeps it for later rows
 * and calls.
 */
using RalleTro.PDFEngine;
using RalleTro.S_GenM;
using RalleTro.Tools;
using PdfSharp.Pdf;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using PdfSharp.Pdf.IO;
using System.Linq;
using RalleTro;

namespace SPDFViewer
{
    public partial class SPDF
    {
        /// <summary>
        /// isFound is set again by each of the first four entries, so the method returns the result
        /// of the last of those entries. Entries after the fourth do not change it. It stays false
        /// when the line spec list is null or empty.
        /// </summary>
        public bool UpdateDesignData(List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs, List<DB_MATL_TBL> dB_MATL_TBLs,
            string uNIT_P, string uNIT_T, string uNIT_D, bool isAreaUsed, bool isPipeSpecUsed, bool isSave)
        {
            // The units are stored before any check, so they are set even on the early return
            // below and when no spec tables are given.
            Unit_P = uNIT_P;
            Unit_T = uNIT_T;
            Unit_D = uNIT_D;

            bool isFound = false;
            if (s_LINE_SPEC_TBLs != null && s_LINE_SPEC_TBLs.Count > 0)
            {
                // With no LINE_NOs the method returns false at once, before the save branch, so
                // nothing is written even when isSave is true.
                if (LINE_NOs.Count == 0)
                {
                    return isFound;
                }

                int index = 0;
                // Each entry must have at least five '-' separated fields: area, fluid, line,
                // class and NPS. A '^' inside a field stands for a literal '-'. For example,
                // "A1-W-100^2-N/A-6" gives area A1, fluid W, line "100-2", class N/A and NPS 6. An
                // entry with fewer fields fails on the index 4 read.
                List<string> iNE_NOs = LINE_NO5.Split2("|").ToList();
                int numOfLINENO = iNE_NOs.Count;
                for (index = 0; index < numOfLINENO; index++)
                {
                    string[] lineNosplitted = iNE_NOs[index].Split2("-");
                    string lINE_AREA_NO = lineNosplitted[0];
                    string fLUID = lineNosplitted[1];
                    string lINE = lineNosplitted[2].Replace('^', '-');
                    string lINE_CLASS = lineNosplitted[3];
                    string lINE_NPS = lineNosplitted[4];

                    // A class is filled in only when pipe specs are not used and the entry's class
                    // is a placeholder ("N/A" or "_"). Other entries pass through unchanged.
                    if (!isPipeSpecUsed && (lINE_CLASS == "N/A" || lINE_CLASS == "_"))
                    {
                        if (isAreaUsed)
                        {
                            // The entry is rewritten only when exactly one distinct class matches
                            // its area, fluid and line. If none match, or several do, the entry is
                            // left as it was.
                            List<string> neededTables = s_LINE_SPEC_TBLs.Where(r => r.UNIT == lINE_AREA_NO && r.FLUID == fLUID && r.LINE == lINE).Select(r => r.CLASS).ToList().Distinct().ToList();
                            if (neededTables.Count() == 1)
                            {
                                iNE_NOs[index] = lINE_AREA_NO + "-" + fLUID + "-" + lINE.Replace('-', '^') + "-" + neededTables.First() + "-" + lINE_NPS;
                            }
                        }
                        else
                        {
                            // Without areas, rows are matched on fluid and line alone. Distinct
                            // works on (CLASS, UNIT) pairs because anonymous types compare by
                            // value. The spec's UNIT replaces the area only when the entry's area
                            // is a placeholder.
                            var neededTables = s_LINE_SPEC_TBLs.Where(r => r.FLUID == fLUID && r.LINE == lINE).Select(r => new { r.CLASS, r.UNIT }).ToList().Distinct().ToList();
                            if (neededTables.Count() == 1)
                            {
                                iNE_NOs[index] = (lINE_AREA_NO == "_" || lINE_AREA_NO == "N/A"? neededTables.First().UNIT : lINE_AREA_NO) + "-" + fLUID + "-" + lINE.Replace('-', '^') + "-" + neededTables.First().CLASS + "-" + lINE_NPS;
                            }
                        }
                    }
                }
                // Trimming, upper-casing, removing duplicates and sorting means two entries that
                // the rewrite made equal end up as one.
                LINE_NO5 = string.Join("|", iNE_NOs.Select(r => r.Trim().ToUpper()).Distinct().OrderBy(r => r));

                string lsTemp = "";
                index = 0;
                // index counts entries from 1 in sorted order. Position 1 resets every attribute
                // field, and later positions append to it.
                foreach (string i in LINE_NO5.Split2("|").OrderBy(r => r))
                {
                    index++;
                    string[] lineNosplitted = i.Split2("-");
                    string lINE_AREA_NO = lineNosplitted[0];
                    string fLUID = lineNosplitted[1];
                    string lINE = lineNosplitted[2].Replace('^', '-');
                    string lINE_CLASS = lineNosplitted[3].Replace('^', '-');
                    string lINE_NPS = lineNosplitted[4];

                    List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs_r = s_LINE_SPEC_TBLs;
                    // The candidate rows match fluid and line, and also the area when areas are
                    // used.
                    if (isAreaUsed)
                    {
                        s_LINE_SPEC_TBLs_r = s_LINE_SPEC_TBLs.Where(r => r.UNIT == lINE_AREA_NO && r.FLUID == fLUID && r.LINE == lINE).ToList();
                    }
                    else
                    {
                        s_LINE_SPEC_TBLs_r = s_LINE_SPEC_TBLs.Where(r => r.FLUID == fLUID && r.LINE == lINE).ToList();
                    }

                    S_LINE_SPEC_TBL r1;
                    if (isPipeSpecUsed)
                    {
                        // With pipe specs, only rows of the entry's own class count. In both
                        // branches the row with the largest numeric PSIZE wins: for PSIZE "2",
                        // "10" and "6" it picks "10".
                        r1 = s_LINE_SPEC_TBLs_r.Where(r => r.CLASS == lINE_CLASS).OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                    }
                    else
                    {
                        r1 = s_LINE_SPEC_TBLs_r.OrderByDescending(r => r.PSIZE.ToInt32()).FirstOrDefault();
                    }

                    if (r1 != null)
                    {
                        if (lsTemp != "") lsTemp += "|";
                        // The entry is rebuilt from the spec row. An empty or "_" unit or class
                        // becomes "N/A", an empty NPS becomes "N/A", and '-' inside the line or
                        // class is escaped back to '^'.
                        lsTemp += (r1.UNIT == "" || r1.UNIT == "_" ? "N/A" : r1.UNIT) + "-" + r1.FLUID + "-" + r1.LINE.Replace('-', '^') + "-" + (r1.CLASS == "" || r1.CLASS == "_" ? "N/A" : r1.CLASS.Replace('-', '^')) + "-" + (r1.NPS != "" ? r1.NPS : "N/A");

                    }
                    else
                    {
                        if (lsTemp != "") lsTemp += "|";
                        // An entry with no spec row is kept exactly as it came in.
                        lsTemp += i;
                    }


                    // Every entry is rebuilt into lsTemp, but only the first four feed the
                    // attribute fields below.
                    if (index > 4)
                    {
                        continue;
                    }

                    if (r1 != null)
                    {
                        // With index 1 each field starts empty, which drops its previous value.
                        // Later entries are added after a '|', so segment n of every field belongs
                        // to entry n. For two entries, OPER_TEMP reads like "150|200".
                        INSUL_SPEC = (index == 1 ? "" : INSUL_SPEC + "|") + r1.ITCODE;
                        LINE_SG = (index == 1 ? "" : LINE_SG + "|") + r1.T_SG;
                        OPER_TEMP = (index == 1 ? "" : OPER_TEMP + "|") + r1.OPER_TEMP;
                        OPER_PRESS = (index == 1 ? "" : OPER_PRESS + "|") + r1.OPER_PRESS;
                        DGN_TEMP = (index == 1 ? "" : DGN_TEMP + "|") + r1.DGN_TEMP;
                        DGN_PRESS = (index == 1 ? "" : DGN_PRESS + "|") + r1.DGN_PRESS;
                        LINE_PID = (index == 1 ? "" : LINE_PID + "|") + r1.PID;
                        LINE_NOTEFOR_ISO = (index == 1 ? "" : LINE_NOTEFOR_ISO + "|") + r1.NOTEFOR_ISO;
                        LINE_FROM = (index == 1 ? "" : LINE_FROM + "|") + r1.FROM_P;
                        LINE_TO = (index == 1 ? "" : LINE_TO + "|") + r1.TO_P;
                        LINE_RATING = (index == 1 ? "" : LINE_RATING + "|") + r1.LINE_RATING;
                        LINE_PHASE = (index == 1 ? "" : LINE_PHASE + "|") + r1.PHASE;
                        TEST_PRESS = (index == 1 ? "" : TEST_PRESS + "|") + r1.TEST_HYD;
                        TEST_FLAG = (index == 1 ? "" : TEST_FLAG + "|") + r1.TEST_FLAG;

                        // These stay "TBD" when no pipe spec row exists for the class and size.
                        // The material also stays "TBD" when the material code has no row.
                        string lsTemp2 = "TBD";
                        string lsTemp2b = "TBD";
                        string lsTemp3 = "TBD";
                        // The pipe spec row is found by the class and PSIZE of the chosen line
                        // spec row, not by the entry's own NPS text.
                        S_PIPE_SPEC_TBL r2 = s_PIPE_SPEC_TBLs.Where(r => r.PIPE_PIPESPEC == r1.CLASS && r.PIPE_PSIZE == r1.PSIZE).FirstOrDefault();
                        if (r2 != null)
                        {
                            int mAT_CODE = r2.PIPE_MATCODE;
                            lsTemp2b = r2.PIPE_PSCH;
                            lsTemp3 = r2.PIPE_CA.ToString();

                            DB_MATL_TBL r3 = dB_MATL_TBLs.Where(r => r.MATL_ID == mAT_CODE).FirstOrDefault();
                            if (r3 != null)
                            {
                                // The material code in parentheses is removed from the
                                // description. For code 12, the text "(12)" is deleted wherever it
                                // appears.
                                lsTemp2 = r3.MATL_C2_DESC.Replace("(" + mAT_CODE.ToString() + ")", "");
                            }
                        }
                        PIPE_MATL = (index == 1 ? "" : PIPE_MATL + "|") + lsTemp2;
                        PIPE_SCH = (index == 1 ? "" : PIPE_SCH + "|") + lsTemp2b;
                        PIPE_CA = (index == 1 ? "" : PIPE_CA + "|") + lsTemp3;

                        string iTCODE = "";
                        double tHK = 0;
                        double dEN = 0;

                        // Thickness and density come back through the ref parameters. They start
                        // at 0, so 0 is written if the call leaves them unchanged.
                        S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(s_INSUL_SPEC_TBLs, r1.PSIZE, r1.ITCODE, r1.OPER_TEMP_MAX, r1.OPER_TEMP_MIN, r1.HOLD_TEMP, ref iTCODE, ref tHK, ref dEN);

                        INSUL_THK = (index == 1 ? "" : INSUL_THK + "|") + tHK.ToString();
                        INSUL_DEN = (index == 1 ? "" : INSUL_DEN + "|") + dEN.ToString();

                        isFound = true;
                    }
                    else
                    {
                        // An entry with no spec row gets "N/A" in every field, including the pipe
                        // and insulation ones, so segment positions stay aligned across fields.
                        LINE_SG = (index == 1 ? "" : LINE_SG + "|") + "N/A";
                        INSUL_SPEC = (index == 1 ? "" : INSUL_SPEC + "|") + "N/A";
                        OPER_TEMP = (index == 1 ? "" : OPER_TEMP + "|") + "N/A";
                        OPER_PRESS = (index == 1 ? "" : OPER_PRESS + "|") + "N/A";
                        DGN_TEMP = (index == 1 ? "" : DGN_TEMP + "|") + "N/A";
                        DGN_PRESS = (index == 1 ? "" : DGN_PRESS + "|") + "N/A";
                        LINE_PID = (index == 1 ? "" : LINE_PID + "|") + "N/A";
                        LINE_NOTEFOR_ISO = (index == 1 ? "" : LINE_NOTEFOR_ISO + "|") + "N/A";
                        LINE_FROM = (index == 1 ? "" : LINE_FROM + "|") + "N/A";
                        LINE_TO = (index == 1 ? "" : LINE_TO + "|") + "N/A";
                        PIPE_MATL = (index == 1 ? "" : PIPE_MATL + "|") + "N/A";
                        PIPE_SCH = (index == 1 ? "" : PIPE_SCH + "|") + "N/A";
                        PIPE_CA = (index == 1 ? "" : PIPE_CA + "|") + "N/A";
                        INSUL_THK = (index == 1 ? "" : INSUL_THK + "|") + "N/A";
                        LINE_RATING = (index == 1 ? "" : LINE_RATING + "|") + "N/A";
                        LINE_PHASE = (index == 1 ? "" : LINE_PHASE + "|") + "N/A";
                        INSUL_DEN = (index == 1 ? "" : INSUL_DEN + "|") + "N/A";
                        TEST_PRESS = (index == 1 ? "" : TEST_PRESS + "|") + "N/A";
                        TEST_FLAG = (index == 1 ? "" : TEST_FLAG + "|") + "N/A";

                        isFound = false;
                    }
                }
                // The final LINE_NO5 comes from the rebuilt entries, normalized like the first
                // pass. IsTobeUpdated marks the refreshed values as not yet written to the PDF.
                LINE_NO5 = string.Join("|", lsTemp.Split2("|").Select(r => r.Trim().ToUpper()).Distinct().OrderBy(r => r));
                IsTobeUpdated = true;
            }

            if (isSave)
            {
                // Saving reopens the PDF at Path_sPDF and writes each field under its KeyValues
                // name. It also runs when the tables were null, and then writes the values the
                // fields already hold. isSaved passes through every SetAttribute and into
                // PDFSaveClose. Only a true result clears IsTobeUpdated.
                PdfDocument aDoc = PdfReader.Open(Path_sPDF, (PdfReaderOptions)null);
                var isSaved = false;

                SetAttribute(aDoc, KeyValues.LINE_NO5.ToString(), LINE_NO5, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_AREA.ToString(), LINE_AREA, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_NO.ToString(), LINE_NO, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_CLASS.ToString(), LINE_CLASS, ref isSaved);
                SetAttribute(aDoc, KeyValues.NPS.ToString(), LINE_NPS, ref isSaved);
                SetAttribute(aDoc, KeyValues.PRJ_NAME.ToString(), PRJ_NAME, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_SG.ToString(), LINE_SG, ref isSaved);
                SetAttribute(aDoc, KeyValues.INSUL_SPEC.ToString(), INSUL_SPEC, ref isSaved);
                SetAttribute(aDoc, KeyValues.OPER_TEMP.ToString(), OPER_TEMP, ref isSaved);
                SetAttribute(aDoc, KeyValues.OPER_PRESS.ToString(), OPER_PRESS, ref isSaved);
                SetAttribute(aDoc, KeyValues.DGN_TEMP.ToString(), DGN_TEMP, ref isSaved);
                SetAttribute(aDoc, KeyValues.DGN_PRESS.ToString(), DGN_PRESS, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_PID.ToString(), LINE_PID, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_NOTEFOR_ISO.ToString(), LINE_NOTEFOR_ISO, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_FROM.ToString(), LINE_FROM, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_TO.ToString(), LINE_TO, ref isSaved);
                SetAttribute(aDoc, KeyValues.PIPE_MATL.ToString(), PIPE_MATL, ref isSaved);
                SetAttribute(aDoc, KeyValues.PIPE_SCH.ToString(), PIPE_SCH, ref isSaved);
                SetAttribute(aDoc, KeyValues.PIPE_CA.ToString(), PIPE_CA, ref isSaved);
                SetAttribute(aDoc, KeyValues.INSUL_THK.ToString(), INSUL_THK, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_PHASE.ToString(), LINE_PHASE, ref isSaved);
                SetAttribute(aDoc, KeyValues.LINE_RATING.ToString(), LINE_RATING.ToString(), ref isSaved);
                SetAttribute(aDoc, KeyValues.INSUL_DEN.ToString(), INSUL_DEN, ref isSaved);
                SetAttribute(aDoc, KeyValues.TEST_PRESS.ToString(), TEST_PRESS, ref isSaved);
                SetAttribute(aDoc, KeyValues.TEST_FLAG.ToString(), TEST_FLAG, ref isSaved);
                SetAttribute(aDoc, KeyValues.COMPANY.ToString(), MyLicense.Company.ToString(), ref isSaved);

                PDFSaveClose(aDoc, ref isSaved);
                if (isSaved) IsTobeUpdated = false;
            }
            return isFound;
        }

        /// <summary>
        /// Wraps the single SPDF in a list and passes it to the list overload.
        /// </summary>
        public static List<int> GetChangedBends(Unit_Ls cOOR_UNIT_L, List<int> bendNodes, List<CII_COOR_TBL> cII_COOR_TBLs, List<CII_EL_TBL> cII_EL_TBLs, SPDF _sPDF)
        {
            List<SPDF> sPDFs = new List<SPDF>();
            sPDFs.Add(_sPDF);

            return GetChangedBends(cOOR_UNIT_L, bendNodes, cII_COOR_TBLs, cII_EL_TBLs, sPDFs);
        }

        /// <summary>
        /// setFactor is 25.4 (millimetres per inch) when coordinates are in inches and 1 otherwise.
        /// It is handed to the elbow matcher together with each coordinate row.
        /// </summary>
        public static List<int> GetChangedBends(Unit_Ls cOOR_UNIT_L, List<int> bendNodes, List<CII_COOR_TBL> cII_COOR_TBLs, List<CII_EL_TBL> cII_EL_TBLs, List<SPDF> sPDFs)
        {
            double
                setFactor = cOOR_UNIT_L == Unit_Ls.In ? 25.4 : 1;

            List<int> bendNodes2 = new List<int>();
            // With no SPDFs the result is empty, so no bend counts as changed. Otherwise every
            // node starts as changed and is removed once a match is found.
            if (sPDFs.Count > 0) bendNodes2.AddRange(bendNodes);

            // Each node is joined to its coordinate row, then to a bend element (EL_BENDAUX > 0)
            // ending at that node, then to the element whose EL_ID is one higher. v1 and v2 are
            // the reference vectors of those two elements. A node with no match in any join is
            // never checked, so it stays in the result.
            var bendDataTables = from r1 in bendNodes
                                 join r2 in cII_COOR_TBLs on r1 equals r2.COOR_NODE
                                 join r3 in cII_EL_TBLs.Where(r => r.EL_BENDAUX > 0) on r2.COOR_NODE equals r3.EL_TO
                                 join r4 in cII_EL_TBLs on r3.EL_ID + 1 equals r4.EL_ID
                                 select new
                                 {
                                     cII_COOR_TBL = r2,
                                     v1 = new Vector3D(r3.EL_REF_VX, r3.EL_REF_VY, r3.EL_REF_VZ),
                                     v2 = new Vector3D(r4.EL_REF_VX, r4.EL_REF_VY, r4.EL_REF_VZ),
                                 };



            foreach (var aRow in bendDataTables)
            {
                // Only SPDFs with an ISO source are tried. The first one whose sGenM matches
                // removes the node and ends the search; Remove deletes one occurrence of a
                // repeated node.
                foreach (var sPDF in sPDFs.Where(r => r.IsWithISOSource))
                {
                    // sGenM is built and processed only once for each SPDF. Later rows, and later
                    // calls on the same SPDF, reuse the processed model.
                    if (sPDF.sGenM == null)
                    {
                        sPDF.sGenM = new SGenM(sPDF.NorthDir) { ISOSource = sPDF.ISOSource, ISOTYPE = sPDF.ISOTYPE, FILE_ID = sPDF.FILE_ID };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                    }
                    if (sPDF.sGenM.GetMatchingElbowPerSizenCoordinates(aRow.cII_COOR_TBL, aRow.v1, aRow.v2, setFactor))
                    {
                        bendNodes2.Remove(aRow.cII_COOR_TBL.COOR_NODE);
                        break;
                    }
                }
            }

            return bendNodes2;
        }


        /// <summary>
        /// Works like GetChangedBends, but each node needs only a coordinate row. Each row goes to
        /// the reducer matcher with the same inch-to-millimetre factor.
        /// </summary>
        public static List<int> GetChangedReducers(Unit_Ls cOOR_UNIT_L, List<int> reducerNodes, List<CII_COOR_TBL> cII_COOR_TBLs, List<SPDF> sPDFs)
        {
            double
                setFactor = cOOR_UNIT_L == Unit_Ls.In ? 25.4 : 1;

            List<int> reducerNodes2 = new List<int>();
            // With no SPDFs the result is empty. Otherwise all reducer nodes start as changed.
            if (sPDFs.Count > 0) reducerNodes2.AddRange(reducerNodes);

            var reducerDataTables = from r1 in reducerNodes
                                    join r2 in cII_COOR_TBLs on r1 equals r2.COOR_NODE
                                    select new
                                    {
                                        cII_COOR_TBL = r2
                                    };

            foreach (var aRow in reducerDataTables)
            {
                foreach (var sPDF in sPDFs.Where(r => r.IsWithISOSource))
                {
                    if (sPDF.sGenM == null)
                    {
                        sPDF.sGenM = new SGenM(sPDF.NorthDir) { ISOSource = sPDF.ISOSource, ISOTYPE = sPDF.ISOTYPE, FILE_ID = sPDF.FILE_ID };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                    }
                    // The first ISO-sourced SPDF that matches removes the node, and the remaining
                    // SPDFs are skipped for that row.
                    if (sPDF.sGenM.GetMatchingReducerPerSizenCoordinates(aRow.cII_COOR_TBL, setFactor))
                    {
                        reducerNodes2.Remove(aRow.cII_COOR_TBL.COOR_NODE);
                        break;
                    }
                }
            }

            return reducerNodes2;
        }
    }
}
