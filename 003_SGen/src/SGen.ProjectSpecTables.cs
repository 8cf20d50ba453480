/*
 * Loads line, pipe and insulation specifications for the current JOBNO from an OLE DB
 * specification database into in-memory lists, then brings the model tables in line with the units
 * that specification mostly uses. Line specs are queried once per distinct area, line number and
 * pipe class found in CII_EL_TBLs; pipe specs are queried once per distinct class; insulation
 * specs are queried once for the whole job. Majority counts over LINE_SPEC_TBL and PIPE_SPEC_TBL
 * pick the target length and weight units, which drive in-place conversion of CII_BEND_TBLs,
 * CII_COOR_TBLs, CII_EL_TBLs, CII_RIGID_TBLs, OPT_RB_TBLs and CII_REDU_TBLs. Every query goes
 * through CreateSpecCommand, which binds values in order to the '?' placeholders. The connection
 * is closed before the final insulation step, which only works on lists already in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using RalleTro.Tools;
using RalleTro;
using RalleTro.Extensions;
using System.Windows;



namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Rebuilds the three spec lists from the specification database for this JOBNO. Settles
        /// uNITS_CII and converts model lengths and weights to match. The lists are always cleared
        /// first. When the database is unavailable they stay empty, and uNITS_CII and EL_PRITERO.UNIT_L
        /// are left untouched.
        /// </summary>
        public void Return_PRJ_SPEC_TBLs(List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs, ref string uNITS_CII)
        {
            // Later reused to hold the most common element length unit from CII_EL_TBLs, not a
            // pressure unit.
            string UNIT_P = "";
            // Target length unit chosen from the spec database. While it stays empty, no length or
            // weight conversion runs and EL_PRITERO.UNIT_L ends up as mm.
            string REDU_REF_DIA1_UNIT_L = "";
            string sqlstr = "";
            // Target weight unit for rigid and OPT_RB rows, set together with the target length
            // unit in the unit switch.
            string RIGI_UNIT_WEIGHT = "";
            // Most common RIGI_UNIT_WEIGHT currently found in CII_RIGID_TBLs.
            string RIGI_UNIT_W = "";
            string UNIT_T = "";

            // Cleared before the availability check, so callers never see rows from an earlier
            // call.
            s_INSUL_SPEC_TBLs.Clear();
            s_PIPE_SPEC_TBLs.Clear();
            s_LINE_SPEC_TBLs.Clear();


            // IsSPECDBAvailable returns the connection string through sqlstr, and the next lines
            // use it to open the connection.
            if (IsSPECDBAvailable(ref sqlstr) == true)
            {
                OleDbConnection dbConnection = new OleDbConnection();
                dbConnection.ConnectionString = sqlstr;
                dbConnection.Open();

                // Distinct works on the anonymous type's value equality over all three properties,
                // so each area, line number and pipe class combination is queried only once.
                foreach (var grp in (from r in CII_EL_TBLs
                                     select new { EL_REF_AREA = r.EL_REF_AREA, EL_REF_LINENO = r.EL_REF_LINENO, EL_REF_PIPESPEC = r.EL_REF_PIPESPEC }).Distinct()
                 )
                {
                    // The line number must contain at least one '-': the first part is FLUID and
                    // the second is LINE, with '^' turned back into '-'. For example, "CW-100^A"
                    // gives FLUID "CW" and LINE "100-A". Any parts after the second are ignored,
                    // and a value with no '-' throws on oLINENO[1].
                    string[] oLINENO = grp.EL_REF_LINENO.Split('-');
                    object[] sqlParams;
                    sqlstr = "Select * From LINE_SPEC_TBL";
                    if (IsAreaUsedAsKey == true)   //if true then area used for find line_spec_tbl
                    {
                        sqlstr += " Where JOBNO = ? And FLUID = ? And LINE = ? And CLASS = ? And UNIT = ?";
                        // The element's area is bound to the UNIT column. The order of values must
                        // match the order of the '?' placeholders, because OLE DB binds by
                        // position.
                        sqlParams = new object[] { this.JOBNO, oLINENO[0], oLINENO[1].Replace('^', '-'), grp.EL_REF_PIPESPEC, grp.EL_REF_AREA };
                    }
                    else
                    {
                        sqlstr += " Where JOBNO = ? And FLUID = ? And LINE = ? And CLASS = ?";
                        sqlParams = new object[] { this.JOBNO, oLINENO[0], oLINENO[1].Replace('^', '-'), grp.EL_REF_PIPESPEC };
                    }

                    // Two identical commands are built: one reads the rows, and the SchemaOnly one
                    // supplies the column list. Each row of the schema table describes one result
                    // column, and its "ColumnName" cell gives that column's name.
                    OleDbDataReader dbreader = CreateSpecCommand(sqlstr, dbConnection, sqlParams).ExecuteReader();
                    DataTable cmdTable = CreateSpecCommand(sqlstr, dbConnection, sqlParams).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                    // Whitelist of columns copied into S_LINE_SPEC_TBL. Other columns in the table
                    // are skipped.
                    string[] sColumnNames = new string[] { "JOBNO", "UNIT", "PSIZE", "LINE", "FLUID", "CLASS", "FROM_P", "TO_P", "PHASE", "PID", "TEST_HYD", "ITCODE", "DGN_PRESS", "DGN_TEMP", "OPER_PRESS", "OPER_TEMP",
                       "T_SG", "OPER_TEMP_MAX","OPER_TEMP_MIN","DGN_TEMP_MAX","DGN_TEMP_MIN","OPER_PRESS_MAX","OPER_PRESS_MIN","DGN_PRESS_MAX","DGN_PRESS_MIN","HOLD_TEMP"};

                    while (dbreader.Read())
                    {
                        s_LINE_SPEC_TBLs.Add(new S_LINE_SPEC_TBL());
                        S_LINE_SPEC_TBL last = s_LINE_SPEC_TBLs.Last();

                        DataColumn tColumn = cmdTable.Columns["ColumnName"];
                        foreach (DataRow tRow in cmdTable.Rows)
                        {
                            // The name is upper-cased to match the whitelist and the setter, but
                            // the reader is indexed with the name as the database reports it.
                            if (sColumnNames.Contains(tRow[tColumn].ToString().ToUpper()))
                            {
                                // One S_LINE_SPEC_TBL is added per database row, so several rows
                                // for one key all appear in the list.
                                last.SetValuebyName(tRow[tColumn].ToString().ToUpper(), dbreader[tRow[tColumn].ToString()]);
                            }
                        }
                    }

                    dbreader.Close();
                }

                foreach (var grp in (from r in CII_EL_TBLs
                                     select new { EL_REF_PIPESPEC = r.EL_REF_PIPESPEC }).Distinct()
                 )
                {
                    // Pipe spec rows are keyed only by JOBNO and class, so every size stored for a
                    // class is loaded.
                    sqlstr = "Select * From PIPE_SPEC_TBL";
                    sqlstr += " Where JOBNO = ? And PIPE_PIPESPEC = ?";
                    OleDbDataReader dbreader = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO, grp.EL_REF_PIPESPEC).ExecuteReader();
                    DataTable cmdTable = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO, grp.EL_REF_PIPESPEC).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                    string[] sColumnNames = new string[] { "JOBNO", "PIPE_PIPESPEC", "PIPE_PSIZE", "PIPE_MATCODE", "PIPE_PSCH", "PIPE_CA", "PIPE_CLAD", "PIPE_UNIT_L", "PIPE_PTHK", "PIPE_RATING" };

                    while (dbreader.Read())
                    {
                        s_PIPE_SPEC_TBLs.Add(new S_PIPE_SPEC_TBL());
                        S_PIPE_SPEC_TBL last = s_PIPE_SPEC_TBLs.Last();

                        DataColumn tColumn = cmdTable.Columns["ColumnName"];
                        foreach (DataRow tRow in cmdTable.Rows)
                        {
                            if (sColumnNames.Contains(tRow[tColumn].ToString().ToUpper()))
                            {
                                last.SetValuebyName(tRow[tColumn].ToString().ToUpper(), dbreader[tRow[tColumn].ToString()]);
                            }
                        }
                    }

                    dbreader.Close();

                    //Extract wall thickness from SCH automatically
                    if (EL_PRITERO.GSTD == GSTDs.JIS)
                    {
                        // Runs over every pipe row collected so far, not only this class's rows.
                        // Earlier rows are recalculated from the same size and schedule, which
                        // gives the same thickness again.
                        foreach (S_PIPE_SPEC_TBL s in s_PIPE_SPEC_TBLs)
                        {
                            double oThk = MyFunctions.PipeThk_mm_JIS(s.PIPE_PSIZE.PSize_NPS(), s.PIPE_PSCH);
                            // A zero or negative result from the JIS lookup leaves the PIPE_PTHK
                            // value read from the database in place.
                            if (oThk > 0)
                            {
                                // The JIS table returns mm. Only PIPE_UNIT_L equal to IN or INCH
                                // (any case) is converted, e.g. 6.02 mm becomes 0.237 in.
                                if (s.PIPE_UNIT_L.ToUpper() == "IN" || s.PIPE_UNIT_L.ToUpper() == "INCH") oThk = oThk / 25.4;
                                s.PIPE_PTHK = oThk;
                            }
                        }
                    }

                }


                // Each distinct material code used by the loaded pipe specs is checked against the
                // material library.
                foreach (int id in (from r in s_PIPE_SPEC_TBLs select r.PIPE_MATCODE).Distinct())
                {
                    DB_MATL_TBL m = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID == id).FirstOrDefault();
                    // A known material that is flagged unavailable is switched to available. A
                    // material already available is left alone.
                    if (m != null && m.MATL_AVAIL == false)
                    {
                        m.MATL_AVAIL = true;
                    }
                    else if (m == null && id > 700)
                    {
                        // Codes above 700 that are missing from the library get a placeholder
                        // entry, e.g. 812 becomes "(812)User Define". Missing codes of 700 or less
                        // are not added.
                        LIB_MATL_TBL.DB_MATL_TBLs.Add(

                            new DB_MATL_TBL()
                            {
                                MATL_ID = id,
                                MATL_C2_DESC = string.Format("({0})User Define", id),
                                MATL_SPEC = "User Define",
                                MATL_GRADE = "-",
                                MATL_ID_AP = "NS",
                                MATL_AVAIL = true

                            });
                    }
                }


                // Insulation rows are fetched for the whole job, not per line, because they are
                // matched to lines later by size, code and temperature.
                sqlstr = "Select * From INSUL_SPEC_TBL";
                sqlstr = sqlstr + " Where JOBNO = ?";

                OleDbDataReader dbreader1 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader();
                DataTable cmdTable1 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                string[] sColumnNames1 = new string[] { "JOBNO", "INSUL_CODE", "INSUL_TYPE", "INSUL_PSIZE", "INSUL_TEMP", "INSUL_MATL", "INSUL_THK", "INSUL_UNIT_L", "INSUL_D", "INSUL_UNIT_D" };

                while (dbreader1.Read())
                {
                    s_INSUL_SPEC_TBLs.Add(new S_INSUL_SPEC_TBL());
                    S_INSUL_SPEC_TBL last = s_INSUL_SPEC_TBLs.Last();

                    DataColumn tColumn = cmdTable1.Columns["ColumnName"];
                    foreach (DataRow tRow in cmdTable1.Rows)
                    {
                        if (sColumnNames1.Contains(tRow[tColumn].ToString().ToUpper()))
                        {
                            last.SetValuebyName(tRow[tColumn].ToString().ToUpper(), dbreader1[tRow[tColumn].ToString()]);
                        }
                    }
                    // JOBNO is upper-cased after loading, so later comparisons on it do not depend
                    // on the case stored in the database.
                    last.JOBNO = last.JOBNO.ToUpper();
                }

                dbreader1.Close();
                dbreader1 = null;

                // Copies the pipe rating onto each line spec from the first pipe spec with the
                // same class and size. A line spec with no such pipe spec keeps its current
                // LINE_RATING.
                foreach (S_LINE_SPEC_TBL l in S_LINE_SPEC_TBLs)
                {
                    S_PIPE_SPEC_TBL p = S_PIPE_SPEC_TBLs.Where(r => r.PIPE_PIPESPEC == l.CLASS && r.PIPE_PSIZE == l.PSIZE).FirstOrDefault();
                    if (p != null)
                    {
                        l.LINE_RATING = p.PIPE_RATING;
                    }
                }

                //get default units used in S_Spec
                sqlstr = "Select Top 1 UNIT_P, Count(FLUID) As CNT From LINE_SPEC_TBL";
                // IsNull(...) = False is Access SQL. Only rows that have both a pressure unit and
                // a temperature unit take part in the count.
                sqlstr = sqlstr + " Where JOBNO = ? And IsNull(UNIT_P) = False And IsNull(UNIT_T) = False";
                // The most frequent UNIT_P wins, and only the first row read is used. For example,
                // 40 BAR rows against 3 PSI rows selects BAR. Any UNIT_P value other than the five
                // cases below leaves uNITS_CII unchanged and the target length unit empty.
                sqlstr += " Group By UNIT_P Order by Count(FLUID) Desc";
                OleDbDataReader dbreader2 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader();
                if (dbreader2.Read())
                {
                    switch (dbreader2["UNIT_P"].ToString().ToUpper())
                    {
                        case "BAR":
                            uNITS_CII = "SI-BAR";
                            REDU_REF_DIA1_UNIT_L = "MM";
                            RIGI_UNIT_WEIGHT = "KGS";
                            break;
                        case "KG":
                            uNITS_CII = "SI-KG";
                            REDU_REF_DIA1_UNIT_L = "MM";
                            RIGI_UNIT_WEIGHT = "KGS";
                            break;
                        case "MPA":
                            uNITS_CII = "SI-MPA";
                            REDU_REF_DIA1_UNIT_L = "MM";
                            RIGI_UNIT_WEIGHT = "KGS";
                            break;
                        case "KPA":
                            uNITS_CII = "SI-KPA";
                            REDU_REF_DIA1_UNIT_L = "MM";
                            RIGI_UNIT_WEIGHT = "KGS";
                            // kPa projects may use either length unit, so the most common
                            // PIPE_UNIT_L in PIPE_SPEC_TBL replaces the default MM. Its
                            // upper-cased value is used as read, so a value such as "IN" stays
                            // "IN".
                            sqlstr = "Select Top 1 PIPE_UNIT_L, Count(PIPE_PIPESPEC) As CNT From PIPE_SPEC_TBL";
                            sqlstr = sqlstr + " Where JOBNO = ?";
                            sqlstr += " Group By PIPE_UNIT_L Order by Count(PIPE_PIPESPEC) Desc";
                            OleDbDataReader dbreader8 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader();
                            if (dbreader8.Read())
                            {
                                REDU_REF_DIA1_UNIT_L = dbreader8["PIPE_UNIT_L"].ToString().ToUpper();
                            }
                            dbreader8.Close();
                            // Only an exact "INCH" switches the unit set. The target weight unit
                            // stays KGS in both cases.
                            if (REDU_REF_DIA1_UNIT_L == "INCH")
                            {
                                uNITS_CII = "SI-KPA-INCH";
                            }
                            break;
                        case "PSI":
                            REDU_REF_DIA1_UNIT_L = "INCH";
                            RIGI_UNIT_WEIGHT = "LBS";
                            uNITS_CII = "ENGLISH";

                            sqlstr = "Select Top 1 PIPE_UNIT_L, Count(PIPE_PIPESPEC) As CNT From PIPE_SPEC_TBL";
                            sqlstr = sqlstr + " Where JOBNO = ?";
                            sqlstr += " Group By PIPE_UNIT_L Order by Count(PIPE_PIPESPEC) Desc";
                            // psi projects default to inch and lbs, but the most common pipe
                            // length unit can override the length.
                            OleDbDataReader dbreader7 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader();
                            if (dbreader7.Read())
                            {
                                REDU_REF_DIA1_UNIT_L = dbreader7["PIPE_UNIT_L"].ToString().ToUpper();
                            }
                            dbreader7.Close();
                            // psi combined with mm pipes gives MIXED-1. The target weight stays
                            // LBS.
                            if (REDU_REF_DIA1_UNIT_L == "MM")
                            {
                                uNITS_CII = "MIXED-1";
                            }
                            else
                            {
                                // psi with non-mm pipes takes the most common temperature unit
                                // too, and a majority of "C" selects ENGLISH-C. Any other
                                // temperature unit keeps ENGLISH.
                                sqlstr = "Select Top 1 UNIT_T, Count(FLUID) As CNT From LINE_SPEC_TBL";
                                sqlstr = sqlstr + " Where JOBNO = ? And IsNull(UNIT_P) = False And IsNull(UNIT_T) = False";
                                sqlstr += " Group By UNIT_T Order by Count(FLUID) Desc";
                                OleDbDataReader dbreader10 = CreateSpecCommand(sqlstr, dbConnection, this.JOBNO).ExecuteReader();
                                if (dbreader10.Read())
                                {
                                    UNIT_T = dbreader10["UNIT_T"].ToString().ToUpper();
                                    if (UNIT_T == "C") uNITS_CII = "ENGLISH-C";
                                }
                                dbreader10.Close();
                            }
                            break;
                    }
                }

                dbreader2.Close();

                ///Check Unit Length
                if (REDU_REF_DIA1_UNIT_L != "")
                {
                    ///Check Element Unit Consistency
                    var EL_UNIT_L = (from r in CII_EL_TBLs select new { EL_UNIT_L = r.EL_UNIT_L }).GroupBy(r => r.EL_UNIT_L).OrderByDescending(gr => gr.Count()).Select(gr => new { EL_UNIT_L = gr.Key }).FirstOrDefault();
                    if (EL_UNIT_L != null) UNIT_P = EL_UNIT_L.EL_UNIT_L;

                    // Conversion runs only when the model's majority unit differs from the target,
                    // with case ignored. Each table is then filtered by its own unit field, so
                    // rows already in the target unit are not converted twice.
                    if (UNIT_P.ToUpper() != REDU_REF_DIA1_UNIT_L.ToUpper())
                    {
                        if (REDU_REF_DIA1_UNIT_L.ToUpper() == "INCH")
                        {
                            // Converting to inches divides by 25.4. For example, a 254 mm bend
                            // radius becomes 10 inch.
                            foreach (var r in CII_BEND_TBLs.Where(r => r.BEND_UNIT_L.ToUpper() == "MM"))
                            {
                                r.BEND_R = r.BEND_R / 25.4;
                                r.BEND_UNIT_L = "INCH";
                            }

                            foreach (var r in CII_COOR_TBLs.Where(r => r.COOR_UNIT_L.ToUpper() == "MM"))
                            {
                                r.COOR_X = r.COOR_X / 25.4;
                                r.COOR_Y = r.COOR_Y / 25.4;
                                r.COOR_Z = r.COOR_Z / 25.4;
                                r.COOR_UNIT_L = "INCH";
                            }

                            foreach (var r in CII_EL_TBLs.Where(r => r.EL_UNIT_L.ToUpper() == "MM"))
                            {
                                r.EL_DX = r.EL_DX / 25.4;
                                r.EL_DY = r.EL_DY / 25.4;
                                r.EL_DZ = r.EL_DZ / 25.4;
                                r.EL_THK = r.EL_THK / 25.4;
                                r.EL_OD = r.EL_OD / 25.4;
                                r.EL_REF_RBL = r.EL_REF_RBL / 25.4;
                                r.EL_UNIT_L = "INCH";
                            }

                            foreach (var r in CII_RIGID_TBLs.Where(r => r.RIGI_UNIT_L.ToUpper() == "MM"))
                            {
                                r.RIGI_REF_RBL = r.RIGI_REF_RBL / 25.4;
                                r.RIGI_UNIT_L = "INCH";
                            }

                            foreach (var r in OPT_RB_TBLs.Where(r => r.RB_UNIT_L.ToUpper() == "MM"))
                            {
                                r.RB_LEN_MIN = r.RB_LEN_MIN / 25.4;
                                r.RB_LEN_MAX = r.RB_LEN_MAX / 25.4;
                                r.RB_UNIT_L = "INCH";
                            }

                            // Reducer diameters have no unit field here. They are all divided when
                            // converting to inches and are left as they are in the mm branch.
                            foreach (var r in CII_REDU_TBLs)
                            {
                                r.REDU_REF_DIA1 = r.REDU_REF_DIA1 / 25.4;
                                r.REDU_DIA2 = r.REDU_DIA2 / 25.4;
                            }
                        }
                        else if (REDU_REF_DIA1_UNIT_L.ToUpper() == "MM")
                        {
                            // Converting to mm multiplies by 25.4. For example, 10 inch becomes
                            // 254 mm. A target unit other than INCH or MM, such as "IN", matches
                            // neither branch and nothing is converted.
                            foreach (var r in CII_BEND_TBLs.Where(r => r.BEND_UNIT_L.ToUpper() == "INCH"))
                            {
                                r.BEND_R = r.BEND_R * 25.4;
                                r.BEND_UNIT_L = "MM";
                            }

                            foreach (var r in CII_COOR_TBLs.Where(r => r.COOR_UNIT_L.ToUpper() == "INCH"))
                            {
                                r.COOR_X = r.COOR_X * 25.4;
                                r.COOR_Y = r.COOR_Y * 25.4;
                                r.COOR_Z = r.COOR_Z * 25.4;
                                r.COOR_UNIT_L = "MM";
                            }

                            foreach (var r in CII_EL_TBLs.Where(r => r.EL_UNIT_L.ToUpper() == "INCH"))
                            {
                                r.EL_DX = r.EL_DX * 25.4;
                                r.EL_DY = r.EL_DY * 25.4;
                                r.EL_DZ = r.EL_DZ * 25.4;
                                r.EL_THK = r.EL_THK * 25.4;
                                r.EL_OD = r.EL_OD * 25.4;
                                r.EL_REF_RBL = r.EL_REF_RBL * 25.4;
                                r.EL_UNIT_L = "MM";
                            }

                            foreach (var r in CII_RIGID_TBLs.Where(r => r.RIGI_UNIT_L.ToUpper() == "INCH"))
                            {
                                r.RIGI_REF_RBL = r.RIGI_REF_RBL * 25.4;
                                r.RIGI_UNIT_L = "MM";
                            }

                            foreach (var r in OPT_RB_TBLs.Where(r => r.RB_UNIT_L.ToUpper() == "INCH"))
                            {
                                r.RB_LEN_MIN = r.RB_LEN_MIN * 25.4;
                                r.RB_LEN_MAX = r.RB_LEN_MAX * 25.4;
                                r.RB_UNIT_L = "MM";
                            }
                        }
                    }


                    ///Check Rigid Weight Unit
                    var RIGI_UNIT_WEIGHT1 = (from r in CII_RIGID_TBLs select new { RIGI_UNIT_WEIGHT = r.RIGI_UNIT_WEIGHT }).GroupBy(r => r.RIGI_UNIT_WEIGHT).OrderByDescending(gr => gr.Count()).Select(gr => new { RIGI_UNIT_WEIGHT = gr.Key }).FirstOrDefault();
                    // The most common rigid weight unit is compared with the target weight from
                    // the unit switch. Weights are converted only between KGS and LBS, and only
                    // inside this length-unit block.
                    if (RIGI_UNIT_WEIGHT1 != null) RIGI_UNIT_W = RIGI_UNIT_WEIGHT1.RIGI_UNIT_WEIGHT;

                    if (RIGI_UNIT_W.ToUpper() == "KGS" && RIGI_UNIT_WEIGHT.ToUpper() == "LBS")
                    {
                        foreach (var r in CII_RIGID_TBLs.Where(r => r.RIGI_UNIT_WEIGHT.ToUpper() == "KGS"))
                        {
                            // kg to lb divides by 0.4536. For example, 45.36 kg becomes 100 lb.
                            r.RIGI_WGT_SOUR = r.RIGI_WGT_SOUR / 0.4536;
                            r.RIGI_UNIT_WEIGHT = "LBS";
                        }

                        foreach (var r in OPT_RB_TBLs.Where(r => r.RB_UNIT_WEIGHT.ToUpper() == "KGS"))
                        {
                            r.RB_UNIT_WEIGHT = "LBS";
                            // OPT_RB weights are stored as text. Only numeric values are
                            // converted, and the result is written back with four decimals.
                            // Non-numeric text stays as it is, while the unit label still changes.
                            if (r.RB_WGT_SOUR.IsNumeric()) r.RB_WGT_SOUR = (Convert.ToDouble(r.RB_WGT_SOUR) / 0.4536).ToString("0.0000");
                            if (r.RB_WGT_CII.IsNumeric()) r.RB_WGT_CII = (Convert.ToDouble(r.RB_WGT_CII) / 0.4536).ToString("0.0000");
                            if (r.RB_WGT_AP.IsNumeric()) r.RB_WGT_AP = (Convert.ToDouble(r.RB_WGT_AP) / 0.4536).ToString("0.0000");
                        }
                    }
                    else if (RIGI_UNIT_W.ToUpper() == "LBS" && RIGI_UNIT_WEIGHT.ToUpper() == "KGS")
                    {
                        foreach (var r in CII_RIGID_TBLs.Where(r => r.RIGI_UNIT_WEIGHT.ToUpper() == "LBS"))
                        {
                            // lb to kg multiplies by 0.4536. For example, 100 lb becomes 45.36 kg.
                            r.RIGI_WGT_SOUR = r.RIGI_WGT_SOUR * 0.4536;
                            r.RIGI_UNIT_WEIGHT = "KGS";
                        }

                        foreach (var r in OPT_RB_TBLs.Where(r => r.RB_UNIT_WEIGHT.ToUpper() == "LBS"))
                        {
                            r.RB_UNIT_WEIGHT = "KGS";
                            if (r.RB_WGT_SOUR.IsNumeric()) r.RB_WGT_SOUR = (Convert.ToDouble(r.RB_WGT_SOUR) * 0.4536).ToString("0.0000");
                            if (r.RB_WGT_CII.IsNumeric()) r.RB_WGT_CII = (Convert.ToDouble(r.RB_WGT_CII) * 0.4536).ToString("0.0000");
                            if (r.RB_WGT_AP.IsNumeric()) r.RB_WGT_AP = (Convert.ToDouble(r.RB_WGT_AP) * 0.4536).ToString("0.0000");
                        }
                    }

                }

                // The comparison is exact, so an empty target or any value other than "INCH" (for
                // example "IN") sets the model length unit to mm.
                if (REDU_REF_DIA1_UNIT_L == "INCH")
                {
                    EL_PRITERO.UNIT_L = Unit_Ls.inch;
                }
                else
                {
                    EL_PRITERO.UNIT_L = Unit_Ls.mm;
                }

                // No more queries follow. The insulation step below only reads the in-memory
                // insulation list.
                dbConnection.Close();
                dbConnection = null;

                ///Initialize Element Thickness
                foreach (var l in S_LINE_SPEC_TBLs)
                {
                    string iMATL = "";
                    double iThk = 0.0;
                    double iID = 0.0;
                    // Each line's size, insulation code and temperatures choose an insulation
                    // entry from the loaded list. The thickness and diameter outputs are stored on
                    // the line, and the material output is not used. If the call leaves the ref
                    // values unchanged, the line gets 0 for both.
                    S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(s_INSUL_SPEC_TBLs, l.PSIZE, l.ITCODE, l.OPER_TEMP_MAX, l.OPER_TEMP_MIN, l.HOLD_TEMP, ref iMATL, ref iThk, ref iID);
                    l.ITHICK = iThk;
                    l.LINE_INSUL_D = iID;
                }

                // Line specs whose UNIT is "-" are rewritten to "_". A UNIT equal to "-" never
                // takes part in a line-number split, since that split only happens on
                // EL_REF_LINENO.
                var temp = S_LINE_SPEC_TBLs.Where(r => r.UNIT == "-").ToList();
                foreach (S_LINE_SPEC_TBL t in temp)
                {
                    t.UNIT = "_";
                }
            }
        }

        /// <summary>
        /// Builds a command on the open connection with one parameter per value, in the given
        /// order. OLE DB ignores parameter names and binds by position, so every value must line up
        /// with its '?' in the SQL.
        /// </summary>
        private static OleDbCommand CreateSpecCommand(string sqlstr, OleDbConnection dbConnection, params object[] values)
        {
            OleDbCommand cmd = new OleDbCommand(sqlstr, dbConnection);
            foreach (object v in values)
            {
                // A null value is bound as an empty string, so it matches empty text in the
                // database instead of being sent as a null.
                cmd.Parameters.AddWithValue("?", v ?? string.Empty);
            }
            return cmd;
        }

    }
}
