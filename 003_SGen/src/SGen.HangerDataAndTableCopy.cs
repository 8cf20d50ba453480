/*
 * Builds the hanger rows of CII_HGRD_TBLs from parsed source lines, copies every CII table from
 * another SGen instance, and exposes settings-driven properties for the stress program, file
 * types, versions and two Access database connections. The hanger fill reads one ordered stream of
 * MISCEL_1 lines. It finds each section only by counting the lines of the sections before it, so
 * the element, nozzle and hanger counts passed in must match the source. Its first pass creates
 * the rows and fixes the hanger count, which sizes and offsets every later pass; the later passes
 * then write into those rows by index. The connection properties keep their OleDbConnection in
 * fields and reuse it while it is open, returning null when the database file is missing or cannot
 * be opened.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using RalleTro.Tools;
using RalleTro.Extensions;
using static RalleTro.Tools.SGen_Functions;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Parses hanger data in seven passes over the same filtered line stream. Each pass skips
        /// the line counts of all earlier sections, so the passes must run in this order and nOHGRS
        /// must equal the hanger count in the source.
        /// </summary>
        public void TableFill_CII_HGRDATA_FROM_CII(double sOURCE_VER, int nUMELT, int nUMNOZ, int nOHGRS)
        {
            // Rows from a previous call are cleared first, so with no hangers the table ends
            // empty.
            CII_HGRD_TBLs.Clear();
            // With zero hangers every later section has no lines, so nothing further is read.
            if (nOHGRS == 0) return;

            CII_HGRD_TBLs.Clear();

            // Category of the lines that hold the hanger data; every query below also excludes
            // lines whose text contains the marker itself, leaving only data lines.
            string cATE = "#$ MISCEL_1";

            // Six reusable slots filled by Get6Val for each line; the code treats an empty string
            // as no value in that position of a packed line.
            string v1 = "";
            string v2 = "";
            string v3 = "";
            string v4 = "";
            string v5 = "";
            string v6 = "";

            // Running hanger count; after the first pass it sizes the property blocks and the
            // per-hanger section and is part of every later skip offset.
            int igrs = 0;
            int lineNum;

            // Element data is packed six per line and rounded up: 13 elements give (int)(13/6.0 +
            // 1) = 3 lines, while 12 give exactly 12/6 = 2.
            int nLines1;
            if (nUMELT % 6 == 0) nLines1 = nUMELT / 6; else nLines1 = (int)(nUMELT / 6.0 + 1);
            // Nozzle data takes four lines per nozzle from version 11.0 on and three before, so 2
            // nozzles at 11.0 give 8 lines.
            int nLines2 = nUMNOZ * (sOURCE_VER >= 11.0 ? 4 : 3);
            // Two fixed lines follow the nozzle data before the hanger node list and are skipped.
            int nLines3 = 2;
            int nLines4;
            // Lines for a list of one value per hanger, six per line and rounded up the same way,
            // so 8 hangers give 2 lines; the four packed lists after the per-hanger sections reuse
            // this count.
            if (nOHGRS % 6 == 0) nLines4 = nOHGRS / 6; else nLines4 = (int)(nOHGRS / 6.0 + 1);

            IEnumerable<SOURCE_TBL> q1;

            // Ordering by SOUR_LN makes Skip and Take count lines in file order; with the example
            // counts the node list starts after 3 + 8 + 2 = 13 lines.
            q1 = (from r
                  in SOURCE_TBLs
                  where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                  orderby r.SOUR_LN
                  select r).Skip(nLines1 + nLines2 + nLines3).Take(nLines4);

            CII_HGRD_TBL cii_HGRD_TBL = new CII_HGRD_TBL();
            foreach (SOURCE_TBL source_TBL in q1)
            {
                // Each line yields up to six hanger nodes; one row is added per node, and rows are
                // numbered from 1 in reading order.
                Get6Val(source_TBL.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);
                CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                igrs = ++igrs;
                cii_HGRD_TBL.HGRD_ID = igrs;
                cii_HGRD_TBL.HGRD_NODE = v1.ToInt32();
                // The first value of a line always makes a row; each later value stops the line at
                // the first empty slot, so a last line holding 2 values adds exactly two rows.
                if (v2 != "")
                {
                    CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                    cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                    igrs++;
                    cii_HGRD_TBL.HGRD_ID = igrs;
                    cii_HGRD_TBL.HGRD_NODE = v2.ToInt32();
                }
                else continue;
                if (v3 != "")
                {
                    CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                    cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                    igrs++;
                    cii_HGRD_TBL.HGRD_ID = igrs;
                    cii_HGRD_TBL.HGRD_NODE = v3.ToInt32();
                }
                else continue;
                if (v4 != "")
                {
                    CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                    cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                    igrs++;
                    cii_HGRD_TBL.HGRD_ID = igrs;
                    cii_HGRD_TBL.HGRD_NODE = v4.ToInt32();
                }
                else continue;
                if (v5 != "")
                {
                    CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                    cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                    igrs++;
                    cii_HGRD_TBL.HGRD_ID = igrs;
                    cii_HGRD_TBL.HGRD_NODE = v5.ToInt32();
                }
                else continue;
                if (v6 != "")
                {
                    CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                    cii_HGRD_TBL = CII_HGRD_TBLs.Last<CII_HGRD_TBL>();
                    igrs++;
                    cii_HGRD_TBL.HGRD_ID = igrs;
                    cii_HGRD_TBL.HGRD_NODE = v6.ToInt32();
                }
            }


            // Each hanger owns a block of four lines from version 11.0 on (two value lines, tag,
            // GUID) and two lines before, so 8 hangers at 11.0 span 32 lines.
            int nHgui = igrs * (sOURCE_VER >= 11.0 ? 4 : 2);
            IEnumerable<SOURCE_TBL> q2 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4).Take(nHgui);

            lineNum = 0;
            // j starts at -1 and advances on the first line of each block, so block k fills row k,
            // and the other lines of the block write to that same row.
            int j = -1;
            foreach (SOURCE_TBL source_TBL in q2)
            {
                lineNum++;
                Get6Val(source_TBL.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                if ((sOURCE_VER >= 11.0 && lineNum % 4 == 1) || (sOURCE_VER < 11.0 && lineNum % 2 == 1))
                {
                    j++;
                    CII_HGRD_TBLs[j].HGRD_STIFF = v1.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_VAR = v2.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_RIG = v3.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_MXSPACE = v4.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_COLDL1 = v5.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_HOTL1 = v6.ToDouble();
                }
                else if ((sOURCE_VER >= 11.0 && lineNum % 4 == 2) || (sOURCE_VER < 11.0 && lineNum % 2 == 0))
                {
                    // The second block line fills four more fields of row j.
                    CII_HGRD_TBLs[j].HGRD_USEROL = v1.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_MXTRAVEL = v2.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_IMULTIOPTS = v3.ToDouble();
                    CII_HGRD_TBLs[j].HGRD_WGT = v4.ToDouble();
                    // The fifth value of the second line is stored as HGRD_CONSTANT only from 11.0
                    // on.
                    if (sOURCE_VER >= 11.0) { CII_HGRD_TBLs[j].HGRD_CONSTANT = v5.ToDouble(); }
                }

                else if (sOURCE_VER >= 11.0 && lineNum % 4 == 3)
                {
                    // The tag is the line text passed through Right with a length of 12 less than
                    // the text, then trimmed; the GUID line below is cut the same way.
                    string tAG = source_TBL.SOUR_CONTENTS.Right(source_TBL.SOUR_CONTENTS.Length - 12).Trim();
                    CII_HGRD_TBLs[j].HGRD_TAG = tAG;
                }

                else if (sOURCE_VER >= 11.0 && lineNum % 4 == 0)
                {
                    string gUID = source_TBL.SOUR_CONTENTS.Right(source_TBL.SOUR_CONTENTS.Length - 12).Trim();
                    CII_HGRD_TBLs[j].HGRD_GUID = gUID;
                }

            }


            // One line per hanger follows the property blocks, read in row order, giving two free
            // nodes and two DOF values for each row.
            IEnumerable<SOURCE_TBL> q3 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4 + nHgui).Take(igrs);
            // Starting at -1 makes the first line write row 0.
            lineNum = -1;
            foreach (SOURCE_TBL source_TBL3 in q3)
            {
                lineNum++;
                Get6Val(source_TBL3.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                CII_HGRD_TBLs[lineNum].HGRD_FREEN1 = v1.ToInt32();
                CII_HGRD_TBLs[lineNum].HGRD_FREEN2 = v2.ToInt32();
                CII_HGRD_TBLs[lineNum].HGRD_DOF1 = v3.ToInt32();
                CII_HGRD_TBLs[lineNum].HGRD_DOF2 = v4.ToInt32();
            }

            // Hanger numbers are packed six per line like the node list. They fill rows in order,
            // and each line stops at its first empty slot; the next three sections use the same
            // layout.
            IEnumerable<SOURCE_TBL> q4 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4 + nHgui + igrs).Take(nLines4);

            // lineNum holds the last row written and carries across lines, so the second packed
            // line continues at row 6.
            lineNum = -1;
            foreach (SOURCE_TBL source_TBL4 in q4)
            {
                Get6Val(source_TBL4.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                lineNum++;
                CII_HGRD_TBLs[lineNum].HGRD_NUM = v1.ToInt32();
                if (v2 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_NUM = v2.ToInt32(); }
                else continue;
                if (v3 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_NUM = v3.ToInt32(); }
                else continue;
                if (v4 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_NUM = v4.ToInt32(); }
                else continue;
                if (v5 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_NUM = v5.ToInt32(); }
                else continue;
                if (v6 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_NUM = v6.ToInt32(); }
            }

            // Starts another nLines4 lines later, after the hanger-number list just read.
            IEnumerable<SOURCE_TBL> q5 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4 + nHgui + igrs + nLines4).Take(nLines4);

            lineNum = -1;
            foreach (SOURCE_TBL source_TBL5 in q5)
            {
                Get6Val(source_TBL5.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                lineNum++;
                CII_HGRD_TBLs[lineNum].HGRD_TABLE = v1.ToInt32();
                if (v2 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_TABLE = v2.ToInt32(); }
                else continue;
                if (v3 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_TABLE = v3.ToInt32(); }
                else continue;
                if (v4 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_TABLE = v4.ToInt32(); }
                else continue;
                if (v5 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_TABLE = v5.ToInt32(); }
                else continue;
                if (v6 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_TABLE = v6.ToInt32(); }
            }


            // The offset also covers the HGRD_TABLE list read above.
            IEnumerable<SOURCE_TBL> q6 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4 + nHgui + igrs + nLines4 + nLines4).Take(nLines4);

            lineNum = -1;
            foreach (SOURCE_TBL source_TBL3 in q6)
            {
                Get6Val(source_TBL3.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                lineNum++;
                CII_HGRD_TBLs[lineNum].HGRD_SHORT = v1.ToInt32();
                if (v2 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_SHORT = v2.ToInt32(); }
                else continue;
                if (v3 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_SHORT = v3.ToInt32(); }
                else continue;
                if (v4 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_SHORT = v4.ToInt32(); }
                else continue;
                if (v5 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_SHORT = v5.ToInt32(); }
                else continue;
                if (v6 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_SHORT = v6.ToInt32(); }
            }


            // This is the last section, after the number, table and short lists; with the example
            // counts it starts at 13 + 2 + 32 + 8 + 2 + 2 + 2 = 61 lines.
            IEnumerable<SOURCE_TBL> q7 = (from r
                                          in SOURCE_TBLs
                                          where (r.SOUR_CATE == cATE) && (!r.SOUR_CONTENTS.Contains(cATE))
                                          orderby r.SOUR_LN
                                          select r).Skip(nLines1 + nLines2 + nLines3 + nLines4 + nHgui + igrs + nLines4 + nLines4 + nLines4).Take(nLines4);

            lineNum = -1;
            foreach (SOURCE_TBL source_TBL3 in q7)
            {
                Get6Val(source_TBL3.SOUR_CONTENTS, ref v1, ref v2, ref v3, ref v4, ref v5, ref v6);

                lineNum++;
                CII_HGRD_TBLs[lineNum].HGRD_CNODE = v1.ToInt32();
                if (v2 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_CNODE = v2.ToInt32(); }
                else continue;
                if (v3 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_CNODE = v3.ToInt32(); }
                else continue;
                if (v4 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_CNODE = v4.ToInt32(); }
                else continue;
                if (v5 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_CNODE = v5.ToInt32(); }
                else continue;
                if (v6 != "") { lineNum++; CII_HGRD_TBLs[lineNum].HGRD_CNODE = v6.ToInt32(); }
            }


        }


        /// <summary>
        /// Appends copies of each CII table and of the node-mapping rows from sGen_CII to this
        /// instance's lists. Existing rows are kept, so a second call with the same source adds
        /// every row again. Element, bend, coordinate, SIF and rigid rows are new instances filled
        /// by CopyFieldValues; the other tables are added through Clone.
        /// </summary>
        public void CopyCIITables(SGen sGen_CII)
        {
            foreach (RalleTro.Tools.CII_EL_TBL tbl in sGen_CII.CII_EL_TBLs)
            {
                CII_EL_TBLs.Add(new RalleTro.Tools.CII_EL_TBL());
                // CopyFieldValues takes the row just appended as its target, so the Add must come
                // before it.
                RalleTro.Tools.CII_EL_TBL.CopyFieldValues(tbl, CII_EL_TBLs.Last());
            }

            foreach (RalleTro.Tools.CII_ALLO_TBL tbl in sGen_CII.CII_ALLO_TBLs)
            {
                CII_ALLO_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_BEND_TBL tbl in sGen_CII.CII_BEND_TBLs)
            {
                CII_BEND_TBLs.Add(new RalleTro.Tools.CII_BEND_TBL());
                RalleTro.Tools.CII_BEND_TBL.CopyFieldValues(tbl, CII_BEND_TBLs.Last());
            }

            foreach (RalleTro.Tools.CII_COOR_TBL tbl in sGen_CII.CII_COOR_TBLs)
            {
                CII_COOR_TBLs.Add(new RalleTro.Tools.CII_COOR_TBL());
                RalleTro.Tools.CII_COOR_TBL.CopyFieldValues(tbl, CII_COOR_TBLs.Last());
            }

            foreach (RalleTro.Tools.CII_DISP_TBL tbl in sGen_CII.CII_DISP_TBLs)
            {
                CII_DISP_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_EXPJT_TBL tbl in sGen_CII.CII_EXPJT_TBLs)
            {
                CII_EXPJT_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_FLAN_TBL tbl in sGen_CII.CII_FLAN_TBLs)
            {
                CII_FLAN_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_FORC_TBL tbl in sGen_CII.CII_FORC_TBLs)
            {
                CII_FORC_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_SIFS_TBL tbl in sGen_CII.CII_SIFS_TBLs)
            {
                CII_SIFS_TBLs.Add(new RalleTro.Tools.CII_SIFS_TBL());
                RalleTro.Tools.CII_SIFS_TBL.CopyFieldValues(tbl, CII_SIFS_TBLs.Last());
            }

            foreach (RalleTro.Tools.CII_NODENAME_TBL tbl in sGen_CII.CII_NODENAME_TBLs)
            {
                CII_NODENAME_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_NOZZ_TBL tbl in sGen_CII.CII_NOZZ_TBLs)
            {
                CII_NOZZ_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_OFFS_TBL tbl in sGen_CII.CII_OFFS_TBLs)
            {
                CII_OFFS_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_RIGID_TBL tbl in sGen_CII.CII_RIGID_TBLs)
            {
                CII_RIGID_TBLs.Add(new RalleTro.Tools.CII_RIGID_TBL());
                RalleTro.Tools.CII_RIGID_TBL.CopyFieldValues(tbl, CII_RIGID_TBLs.Last());
            }

            foreach (RalleTro.Tools.CII_REDU_TBL tbl in sGen_CII.CII_REDU_TBLs)
            {
                CII_REDU_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_REST_TBL tbl in sGen_CII.CII_REST_TBLs)
            {
                CII_REST_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_UNIF_TBL tbl in sGen_CII.CII_UNIF_TBLs)
            {
                CII_UNIF_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.CII_WIND_TBL tbl in sGen_CII.CII_WIND_TBLs)
            {
                CII_WIND_TBLs.Add(tbl.Clone());
            }

            foreach (RalleTro.Tools.REF_NODEMAPP_TBL tbl in sGen_CII.REF_NODEMAPP_TBLs)
            {
                REF_NODEMAPP_TBLs.Add(tbl.Clone());
            }
        }


        public RalleTro.Tools.SGenStatuses SGenStatus { get; set; }

        public RalleTro.Tools.SGenStatuses SGenStatus_Pre { get; set; }


        /// <summary>
        /// Only output setting "4" selects CAESARII; every other value gives None, including those
        /// that TARGET_VER maps to other CII versions.
        /// </summary>
        public RalleTro.Tools.StressPrograms SPGM
        {
            get
            {
                if (config_SGen.OUTPUTFILE == "4") return RalleTro.Tools.StressPrograms.CAESARII;
                return RalleTro.Tools.StressPrograms.None;
            }
        }

        /// <summary>
        /// Yields a connection only when PRJSPEC_FLAG is "4" and the spec file exists. An open
        /// cached connection is reused; otherwise a new one is opened and validated on that access.
        /// </summary>
        public OleDbConnection ConnDB_PrjSpecDB
        {
            get
            {
                if ((config_SGen.PRJSPEC_FLAG == "4") && (System.IO.File.Exists(config_SGen.PRJSPEC_MDB_PATH)))
                {
                    if (connDB_PrjSpecDB != null && connDB_PrjSpecDB.State == System.Data.ConnectionState.Open)
                    {
                        return connDB_PrjSpecDB;
                    }
                    else
                    {
                        // ACE OLEDB 12.0 provider pointed at the Access file in PRJSPEC_MDB_PATH.
                        string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;";
                        connectionString += "Data Source=" + config_SGen.PRJSPEC_MDB_PATH;
                        try
                        {
                            connDB_PrjSpecDB = new OleDbConnection();
                            connDB_PrjSpecDB.ConnectionString = connectionString;
                            connDB_PrjSpecDB.Open();

                            // Counts spec rows whose PSIZE is not '-1' and is two characters long;
                            // a single such row rejects the database.
                            string sQL = "Select Count(*) from LINE_SPEC_TBL Where PSIZE <> '-1' And Len(PSIZE) = 2";
                            OleDbCommand oleDbCommand = new OleDbCommand(sQL, connDB_PrjSpecDB);
                            // The warning is shown, the connection is closed and null is returned.
                            if ((int)oleDbCommand.ExecuteScalar() > 0)
                            {
                                string msg = "Project Spec DB, [" + System.IO.Path.GetFileName(config_SGen.PRJSPEC_MDB_PATH) + "] is superseded format.";
                                msg += "\rSo, it cannot be used.";
                                msg += "\r\rConsult lead stress engineer.";
                                System.Windows.Forms.MessageBox.Show(msg, "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                connDB_PrjSpecDB.Close();
                                connDB_PrjSpecDB = null;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception while opening or querying, such as a missing
                            // LINE_SPEC_TBL, leaves null, so callers must handle a null
                            // connection.
                            connDB_PrjSpecDB = null;
                        }
                        finally
                        {
                        }

                        return connDB_PrjSpecDB;
                    }
                }
                else
                {
                    // When the flag is not "4" or the file is gone, the cached field is dropped
                    // and null is returned.
                    connDB_PrjSpecDB = null;
                    return connDB_PrjSpecDB;
                }
            }
        }


        public RalleTro.Tools.FileTypes ReferenceFileType
        {
            get
            {
                // Maps the reference file setting: "1" is OUT, "2" is CII and "4" is HANDHELD; any
                // other value, "3" included, is Unknown.
                switch (config_SGen.FILE_TYPE_REF_NUM)
                {
                    case "1":
                        return RalleTro.Tools.FileTypes.OUT;
                    case "2":
                        return RalleTro.Tools.FileTypes.CII;
                    case "4":
                        return RalleTro.Tools.FileTypes.HANDHELD;
                    default:
                        return RalleTro.Tools.FileTypes.Unknown;
                }
            }
        }


        public string SOURCE_VER
        {
            get
            {
                // A CII source gives "CII_" followed by CII_SOURCE_VER; other types give the type
                // name plus "_n/a", such as "OUT_n/a".
                if (SourceFileType == RalleTro.Tools.FileTypes.CII) return string.Format("CII_{0}", CII_SOURCE_VER);
                
                return SourceFileType.ToString() + "_n/a";
            }
        }

        public OleDbConnection ConnDB_User
        {
            get 
            {
                // Both the existence check and the connection string point at S-Gen_User.mdb
                // inside DFOLDER_MDB; a missing file clears the cached connection.
                if (!System.IO.File.Exists(config_SGen.DFOLDER_MDB + @"\S-Gen_User.mdb")) 
                {
                    connDB_User = null;
                    return connDB_User; 
                }
                else 
                {
                    // An open cached connection is reused; a null or closed one triggers a new
                    // open attempt on each access, and a failed open returns null.
                    if (connDB_User != null && connDB_User.State == System.Data.ConnectionState.Open) 
                    {
                        return connDB_User;
                    }
                    else 
                    {
                        string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;";
                        connectionString += "Data Source=" + System.IO.Path.Combine(config_SGen.DFOLDER_MDB, "S-Gen_User.mdb");
                        try
                        {
                            connDB_User = new OleDbConnection();
                            connDB_User.ConnectionString = connectionString;
                            connDB_User.Open();
                        }
                        catch (Exception)
                        {
                            connDB_User = null;
                        }
                        finally
                        {
                        }
                        return connDB_User;
                    }
                }
            }
        }


        public RalleTro.Tools.TARGET_VERs TARGET_VER
        {
            get
            {
                // Maps the output setting to a CII target version; any value not listed, including
                // null or empty, falls back to CII_6, and "4" also makes SPGM report CAESARII.
                if (config_SGen.OUTPUTFILE == "1") return RalleTro.Tools.TARGET_VERs.CII_5;
                else if (config_SGen.OUTPUTFILE == "3") return RalleTro.Tools.TARGET_VERs.CII_7;
                else if (config_SGen.OUTPUTFILE == "14") return RalleTro.Tools.TARGET_VERs.CII_10;
                else if (config_SGen.OUTPUTFILE == "15") return RalleTro.Tools.TARGET_VERs.CII_11;
                else if (config_SGen.OUTPUTFILE == "4") return RalleTro.Tools.TARGET_VERs.CII_12_0;
                else return RalleTro.Tools.TARGET_VERs.CII_6;
            }
        }

        /// <summary>
        /// Turns the enum name into a number: CII_12_0 becomes "12_0", then "12.0", then 12.0, and
        /// CII_7 gives 7.
        /// </summary>
        public double C2_TARGET_VER => TARGET_VER.ToString().Replace("CII_", "").Replace("_", ".").ToDouble();

    }
}
