/*
 * Loads a project specification database through the ACE OLE DB provider into in-memory lists of
 * line, pipe and insulation spec rows, and works out which unit system the project uses. The
 * constructor opens one shared connection and records in IsSPECDBAvailable whether that worked.
 * Fill_All_PRJ_SPEC_TBLs reads over that shared connection, so it must run before CloseDB. Filling
 * reads the line table, sets the unit properties from the most common pressure unit, reads the
 * pipe table to copy ratings onto lines, and reads the insulation table to set thickness values on
 * lines. ReturnAllJobNos opens its own short-lived connection instead.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace S_Report
{
    public class PrjSpecDB_SReport
    {
        public List<CII_EL_TBL> CII_EL_TBLs;
        /// <summary>
        /// Fill_All_PRJ_SPEC_TBLs clears this list first, so each call replaces the rows rather
        /// than appending to them. The pipe and insulation lists below work the same way.
        /// </summary>
        public List<S_LINE_SPEC_TBL> S_LINE_SPEC_TBLs = new List<S_LINE_SPEC_TBL>();
        public List<S_PIPE_SPEC_TBL> S_PIPE_SPEC_TBLs = new List<S_PIPE_SPEC_TBL>();
        public List<S_INSUL_SPEC_TBL> S_INSUL_SPEC_TBLs = new List<S_INSUL_SPEC_TBL>();
        public string PRJSPEC_MDB_PATH { get { return pRJSPEC_MDB_PATH; } }
        public string PRJ_NAME
        {
            get
            {
                // An empty path, which is the field's initial value, gives the placeholder "TBD".
                // Otherwise the file name, stripped of directory and extension, is passed to
                // EXTBETWEEN with "(" and ")" as bounds.
                if (pRJSPEC_MDB_PATH == "") return "TBD";
                else
                {
                    return StringExtensions.EXTBETWEEN(Path.GetFileNameWithoutExtension(pRJSPEC_MDB_PATH), "(", ")");
                }
            }
        }
        OleDbConnection connDB_PrjSpecDB;
        string pRJSPEC_MDB_PATH = "";

        /// <summary>
        /// These defaults hold until Fill_All_PRJ_SPEC_TBLs finds a dominant pressure unit. They
        /// stay unchanged if the database is unavailable or no line row has both UNIT_P and UNIT_T
        /// set.
        /// </summary>
        public string UNITS_CII { get; set; } = "SI-BAR";
        public string UNIT_T { get; set; } = "C";
        public string UNIT_P { get; set; } = "KPA";
        public string UNIT_D { get; set; } = "KG/CU.M";
        public string UNIT_L { get; set; } = "MM";
        public string UNIT_WEIGHT { get; set; } = "KGS";

        string connection_string = "";

        /// <summary>
        /// Any exception from building or opening the connection is swallowed: the connection is
        /// left null and IsSPECDBAvailable false, so callers must check that flag before reading.
        /// </summary>
        public PrjSpecDB_SReport(string _pJSPEC_MDB_PATH)
        {
            pRJSPEC_MDB_PATH = _pJSPEC_MDB_PATH;

            try
            {
                connDB_PrjSpecDB = new OleDbConnection();
                // The connection string is kept in a field so ReturnAllJobNos can open a second
                // connection to the same file.
                connection_string = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + pRJSPEC_MDB_PATH + ";Persist Security Info=False;";
                connDB_PrjSpecDB.ConnectionString = connection_string;
                connDB_PrjSpecDB.Open();
                IsSPECDBAvailable = true;
            }
            catch (Exception)
            {
                connDB_PrjSpecDB = null;
                IsSPECDBAvailable = false;
            }
        }

        /// <summary>
        /// Closes only the shared connection and leaves IsSPECDBAvailable unchanged. A second call
        /// does nothing because the field is already null.
        /// </summary>
        public void CloseDB()
        {
            if (connDB_PrjSpecDB != null) connDB_PrjSpecDB.Close();
            connDB_PrjSpecDB = null;
        }

        public bool IsSPECDBAvailable { get; set; }

        /// <summary>
        /// Opens a fixed download page for the database engine through Process.Start.
        /// </summary>
        public void OpenWebForMSDBEngine2010()
        {
            string webURL = @"https://www.microsoft.com/en-ca/download/details.aspx?id=13255";
            try
            {
                System.Diagnostics.Process.Start(webURL);
            }
            catch
            {
                System.Diagnostics.Process.Start(webURL);
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the database is unavailable, so callers must
        /// handle both cases. Otherwise it opens a separate connection from the stored string and
        /// does not touch the shared one.
        /// </summary>
        public List<string> ReturnAllJobNos()
        {
            List<string> JobNoList = new List<string>();
            if (IsSPECDBAvailable)
            {
                OleDbConnection Conn = new OleDbConnection();
                Conn.ConnectionString = connection_string;
                Conn.Open();
                // UNION merges job numbers from both tables and drops duplicates, and the result
                // is sorted by JOBNO. For example, line jobs A and B with pipe jobs B and C give
                // A, B, C.
                string query = "Select Distinct JOBNO From LINE_SPEC_TBL";
                query += " Union Select Distinct JOBNO From PIPE_SPEC_TBL Order by JOBNO";

                OleDbDataReader reader = new OleDbCommand(query, Conn).ExecuteReader();

                JobNoList = new List<string>();
                while (reader.Read())
                {
                    JobNoList.Add(reader["JOBNO"].ToString());
                }

                reader.Close();
                Conn.Close();
                Conn = null;

                return JobNoList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Needs the shared connection from the constructor to still be open. When
        /// IsSPECDBAvailable is false, the three lists are only cleared and stay empty.
        /// </summary>
        public void Fill_All_PRJ_SPEC_TBLs()
        {
            S_LINE_SPEC_TBLs.Clear();
            S_PIPE_SPEC_TBLs.Clear();
            S_INSUL_SPEC_TBLs.Clear();

            if (IsSPECDBAvailable)
            {
                // Read Line_Spec_TBL
                string query = "Select * From LINE_SPEC_TBL Order by JOBNO";

                var reader = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                var reader1 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                // Schema-only execution returns one row per result column without reading any
                // data. Its ColumnName values drive the name mapping below.
                var dataTable = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();

                // Only columns whose upper-cased names appear here are copied into each record;
                // all other columns are ignored. A listed name that the table lacks is simply not
                // assigned.
                var Props_Filter = new string[] { "UNIT", "PSIZE", "LINE", "FLUID", "CLASS", "FROM_P", "TO_P", "PHASE", "PID", "TEST_HYD", "TEST_FLAG", "ITCODE", "DGN_PRESS", "DGN_TEMP",
                "OPER_PRESS", "OPER_TEMP", "T_SG", "DGN_TEMP_MIN", "DGN_TEMP_MAX", "OPER_TEMP_MIN", "OPER_TEMP_MAX", "STEAMOUT_TEMP", "NOTEFOR_ISO"};

                while (reader1.Read())
                {
                    S_LINE_SPEC_TBLs.Add(new S_LINE_SPEC_TBL());
                    var NewLine = S_LINE_SPEC_TBLs.Last();

                    var columnNames = dataTable.Columns["ColumnName"];
                    foreach (DataRow columnRow in dataTable.Rows)
                    {
                        if (Props_Filter.Contains(columnRow[columnNames].ToString().ToUpper()))
                        {
                            // The property is addressed by the upper-cased name, but the reader is
                            // indexed by the column's own spelling. So a column named "Fluid"
                            // still fills FLUID.
                            NewLine.SetValuebyName(columnRow[columnNames].ToString().ToUpper(), reader1[columnRow[columnNames].ToString()]);
                        }
                    }
                }
                reader1.Close();

                // Get unit info: UNITS_CII, UNIT_T, UNIT_P, UNIT_L, UNIT_WEIGHT & UNIT_D
                query = "Select Top 1 UNIT_P, Count(FLUID) As CNT From LINE_SPEC_TBL";
                query += " Where IsNull(UNIT_P) = False And IsNull(UNIT_T) = False";
                query += " Group By UNIT_P Order by Count(FLUID) Desc";
                var reader2 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();

                if (reader2.Read())
                {
                    UNIT_P = reader2["UNIT_P"].ToString().ToUpper();
                    // UNIT_P keeps its upper-cased value even when it matches no case. In that
                    // default branch every other unit keeps its previous value.
                    switch (UNIT_P)
                    {
                        case "BAR":
                            UNITS_CII = "SI-BAR";
                            UNIT_L = "MM";
                            UNIT_WEIGHT = "KGS";
                            UNIT_T = "C";
                            UNIT_D = "KG/CU.M";
                            break;
                        case "KG":
                            UNITS_CII = "SI-KG";
                            UNIT_L = "MM";
                            UNIT_WEIGHT = "KGS";
                            UNIT_T = "C";
                            UNIT_D = "KG/CU.M";
                            break;
                        case "MPA":
                            UNITS_CII = "SI-MPA";
                            UNIT_L = "MM";
                            UNIT_WEIGHT = "KGS";
                            UNIT_T = "C";
                            UNIT_D = "KG/CU.M";
                            break;
                        // For KPA the length unit is not fixed: it becomes the PIPE_UNIT_L used by
                        // the most pipe spec rows, and "INCH" switches the system to
                        // "SI-KPA-INCH". If the pipe table has no rows, UNIT_L stays "MM".
                        case "KPA":
                            UNITS_CII = "SI-KPA";
                            UNIT_L = "MM";
                            UNIT_WEIGHT = "KGS";
                            UNIT_T = "C";
                            UNIT_D = "KG/CU.M";

                            query = "Select Top 1 PIPE_UNIT_L, Count(PIPE_PIPESPEC) As CNT From PIPE_SPEC_TBL";
                            query += " Group By PIPE_UNIT_L Order by Count(PIPE_PIPESPEC) Desc";

                            OleDbDataReader reader21 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                            if (reader21.Read())
                            {
                                UNIT_L = reader21["PIPE_UNIT_L"].ToString().ToUpper();
                            }
                            reader21.Close();

                            if (UNIT_L == "INCH")
                            {
                                UNITS_CII = "SI-KPA-INCH";
                            }
                            break;
                        // PSI starts as full English units and is then refined. If the pipe table
                        // mostly uses "MM", the system becomes "MIXED-1". Otherwise the dominant
                        // line temperature unit is read, and "C" gives "ENGLISH-C". For example,
                        // PSI with INCH pipes and mostly C lines gives UNITS_CII "ENGLISH-C" with
                        // UNIT_T "C".
                        case "PSI":
                            UNITS_CII = "ENGLISH";
                            UNIT_WEIGHT = "LBS";
                            UNIT_L = "INCH";
                            UNIT_T = "F";
                            UNIT_D = "LB/CU.INCH";
                            query = "Select Top 1 PIPE_UNIT_L, Count(PIPE_PIPESPEC) As CNT From PIPE_SPEC_TBL";
                            query += " Group By PIPE_UNIT_L Order by Count(PIPE_PIPESPEC) Desc";

                            OleDbDataReader reader22 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                            if (reader22.Read())
                            {
                                UNIT_L = reader22["PIPE_UNIT_L"].ToString().ToUpper();
                            }
                            reader22.Close();

                            // If the pipe table is empty, UNIT_L stays "INCH" from above, so the
                            // temperature check in the else branch runs.
                            if (UNIT_L == "MM")
                            {
                                UNITS_CII = "MIXED-1";
                            }
                            else
                            {
                                query = "Select Top 1 UNIT_T, Count(FLUID) As CNT From LINE_SPEC_TBL";
                                query += " Where IsNull(UNIT_P) = False And IsNull(UNIT_T) = False";
                                query += " Group By UNIT_T Order by Count(FLUID) Desc";
                                OleDbDataReader reader222 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                                if (reader222.Read())
                                {
                                    UNIT_T = reader222["UNIT_T"].ToString().ToUpper();
                                }
                                reader222.Close();
                                if (UNIT_T == "C") UNITS_CII = "ENGLISH-C";
                            }
                            break;
                        default:
                            break;
                    }
                }
                reader2.Close();

                // Read PIPE_Spec_TBL
                query = "Select * From PIPE_SPEC_TBL Order by JOBNO";
                reader1 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                dataTable = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();

                Props_Filter = new string[] { "PIPE_PIPESPEC", "PIPE_PSIZE", "PIPE_MATCODE", "PIPE_PSCH", "PIPE_CA", "PIPE_CLAD", "PIPE_UNIT_L", "PIPE_PTHK", "PIPE_RATING" };

                while (reader1.Read())
                {
                    S_PIPE_SPEC_TBLs.Add(new S_PIPE_SPEC_TBL());
                    var NewLine = S_PIPE_SPEC_TBLs.Last();

                    var columnNames = dataTable.Columns["ColumnName"];
                    foreach (DataRow columnRow in dataTable.Rows)
                    {
                        if (Props_Filter.Contains(columnRow[columnNames].ToString().ToUpper()))
                        {
                            NewLine.SetValuebyName(columnRow[columnNames].ToString().ToUpper(), reader1[columnRow[columnNames].ToString()]);
                        }
                    }
                }

                reader1.Close();

                // This must run after both the line and pipe lists are filled. Each line takes the
                // rating of the first pipe spec whose PIPE_PIPESPEC equals its CLASS and whose
                // PIPE_PSIZE equals its PSIZE. Lines with no match keep their current LINE_RATING.
                foreach (var r1 in S_LINE_SPEC_TBLs)
                {
                    var pipeSpec = S_PIPE_SPEC_TBLs.Where(r => r.PIPE_PIPESPEC == r1.CLASS && r.PIPE_PSIZE == r1.PSIZE).FirstOrDefault();
                    if (pipeSpec != null)
                    {
                        r1.LINE_RATING = pipeSpec.PIPE_RATING;
                    }
                }

                // Read Insul_Spec_TBL
                query = "Select * From INSUL_SPEC_TBL Order by JOBNO";
                reader1 = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader();
                dataTable = new OleDbCommand(query, connDB_PrjSpecDB).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();

                Props_Filter = new string[] { "INSUL_CODE", "INSUL_TYPE", "INSUL_PSIZE", "INSUL_TEMP", "INSUL_MATL", "INSUL_THK", "INSUL_UNIT_L", "INSUL_UNIT_D", "INSUL_D" };

                while (reader1.Read())
                {
                    S_INSUL_SPEC_TBLs.Add(new S_INSUL_SPEC_TBL());
                    var NewLine = S_INSUL_SPEC_TBLs.Last();

                    var columnNames = dataTable.Columns["ColumnName"];
                    foreach (DataRow columnRow in dataTable.Rows)
                    {
                        if (Props_Filter.Contains(columnRow[columnNames].ToString().ToUpper()))
                        {
                            NewLine.SetValuebyName(columnRow[columnNames].ToString().ToUpper(), reader1[columnRow[columnNames].ToString()]);
                        }
                    }
                    NewLine.JOBNO = NewLine.JOBNO.ToUpper();
                }

                reader1.Close();
                reader1 = null;

                // Set ITHICK and LINE_INSUL_D
                var uis_rs = S_LINE_SPEC_TBLs.Where(r => r.ITCODE != "").Select(r => new { r.PSIZE, r.ITCODE, r.OPER_TEMP_MAX, r.OPER_TEMP_MIN, r.HOLD_TEMP }).Distinct(); ;
                foreach (var r1 in uis_rs)
                {
                    string OPER_INSUL_MATL = "";
                    double OPER_INSUL_THCK = 0;
                    double OPER_INSUL_CORROSION = 0;

                    // Results come back through the ref arguments, which are reset to "" and 0 for
                    // each combination. They keep those values if the lookup assigns nothing.
                    S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(S_INSUL_SPEC_TBLs, r1.PSIZE, r1.ITCODE, r1.OPER_TEMP_MAX, r1.OPER_TEMP_MIN, r1.HOLD_TEMP, ref OPER_INSUL_MATL, ref OPER_INSUL_THCK, ref OPER_INSUL_CORROSION);
                    // The result is written to every line with the same size, code, maximum and minimum
                    // operating temperatures, and hold temperature. The insulation density goes into
                    // LINE_INSUL_D.
                    foreach (var r2 in S_LINE_SPEC_TBLs.Where(r => r.PSIZE == r1.PSIZE && r.ITCODE == r1.ITCODE && r.OPER_TEMP_MAX == r1.OPER_TEMP_MAX && r.OPER_TEMP_MIN == r1.OPER_TEMP_MIN && r.HOLD_TEMP == r1.HOLD_TEMP))
                    {
                        r2.ITHICK = OPER_INSUL_THCK;
                        r2.LINE_INSUL_D = OPER_INSUL_CORROSION;
                    }
                }

                // This runs last, after every lookup above. Lines with UNIT "-" are changed to "_"
                // in memory only; nothing is written back to the database.
                var PrjSpecDB_Lines = S_LINE_SPEC_TBLs.Where(r => r.UNIT == "-").ToList();
                foreach (var Line in PrjSpecDB_Lines)
                {
                    Line.UNIT = "_";
                }
            }
        }

    }
}
