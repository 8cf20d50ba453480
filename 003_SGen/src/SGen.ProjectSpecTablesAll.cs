/*
 * Reads the line, pipe and insulation spec tables from an OLE DB spec database into the caller's
 * three lists, then derives extra line values from them. Each table is read with a full select,
 * and only the columns on a fixed list are copied into each new record through SetValuebyName,
 * matched by upper-cased column name. Under the JIS standard, pipe wall thickness is recomputed
 * from size and schedule. Line records then take their rating from a matching pipe record and
 * their insulation thickness and outer diameter from the insulation lookup.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;



namespace S_Gen
{
    public partial class SGen
    {
        public static string ThisVer = "64-bit V2.30";


        /// <summary>
        /// Fills the three lists passed in, so the caller owns them; if IsSPECDBAvailable returns
        /// false the lists are left cleared and empty.
        /// </summary>
        public void Return_PRJ_SPEC_TBLs_All(List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, List<S_INSUL_SPEC_TBL> s_INSUL_SPEC_TBLs)
        {
            // Receives the connection string from IsSPECDBAvailable through its ref parameter.
            string bstr = "";

            // Clearing first means records from an earlier call never mix with this load.
            s_INSUL_SPEC_TBLs.Clear();
            s_PIPE_SPEC_TBLs.Clear();
            s_LINE_SPEC_TBLs.Clear();

            // get the spec database connection string
            if (IsSPECDBAvailable(ref bstr))
            {
                // open a connection to the database
                var cn = new OleDbConnection();
                cn.ConnectionString = bstr;
                cn.Open();

                // find all LINE_SPEC_TBLs
                var scmd = "Select * From LINE_SPEC_TBL";
                OleDbDataReader dr = new OleDbCommand(scmd, cn).ExecuteReader();
                // A second, schema-only command yields the table's column names, which drive the
                // per-row copy below.
                var schemaTable = new OleDbCommand(scmd, cn).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                var columnsneeded = new string[]{ "JOBNO",  "UNIT" ,   "PSIZE"  , "LINE"    , "FLUID"   , "CLASS"   , "FROM_P"  , "TO_P"    , "PHASE"   , "PID"     , "TEST_HYD" , "ITCODE",
                    "DGN_PRESS" , "DGN_TEMP" , "OPER_PRESS" , "OPER_TEMP" , "T_SG", "OPER_TEMP_MAX", "OPER_TEMP_MIN" , "DGN_TEMP_MAX" , "DGN_TEMP_MIN" , "OPER_PRESS_MAX" , "OPER_PRESS_MIN" , "DGN_PRESS_MAX" , "DGN_PRESS_MIN" , "HOLD_TEMP" };


                // collect all data
                while (dr.Read())
                {

                    s_LINE_SPEC_TBLs.Add(new S_LINE_SPEC_TBL());
                    var rec = s_LINE_SPEC_TBLs.Last();

                    // assign the record with the values of the needed columns
                    var colname = schemaTable.Columns["ColumnName"];
                    // Names are upper-cased only for the match and the setter; the reader is
                    // indexed by the name as stored, so a column "jobno" still reads correctly,
                    // and columns off the list are skipped.
                    foreach (DataRow item in schemaTable.Rows)
                    {
                        if (columnsneeded.Contains(item[colname].ToString().ToUpper()))
                            rec.SetValuebyName(item[colname].ToString().ToUpper(), dr[item[colname].ToString()]);
                    }

                }
                dr.Close();

                // find all PIPE_SPEC_TBLs
                scmd = "Select * From PIPE_SPEC_TBL";
                dr = new OleDbCommand(scmd, cn).ExecuteReader();
                schemaTable = new OleDbCommand(scmd, cn).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                columnsneeded = new string[] { "JOBNO" , "PIPE_PIPESPEC" , "PIPE_PSIZE", "PIPE_MATCODE" , "PIPE_PSCH"  , "PIPE_CA" , "PIPE_CLAD" , "PIPE_UNIT_L" , "PIPE_PTHK" , "PIPE_RATING" };

                // collect all data
                while (dr.Read())
                {

                    s_PIPE_SPEC_TBLs.Add(new S_PIPE_SPEC_TBL());
                    var rec = s_PIPE_SPEC_TBLs.Last();

                    // assign the record with the values of the needed columns
                    var colname = schemaTable.Columns["ColumnName"];
                    foreach (DataRow item in schemaTable.Rows)
                    {
                        if (columnsneeded.Contains(item[colname].ToString().ToUpper()))
                            rec.SetValuebyName(item[colname].ToString().ToUpper(), dr[item[colname].ToString()]);
                    }

                }
                dr.Close();

                // Under JIS the thickness from the table is replaced by one computed from nominal
                // size and schedule, in millimetres.
                if (EL_PRITERO.GSTD == GSTDs.JIS)
                {
                    foreach (var rec in s_PIPE_SPEC_TBLs)
                    {
                        var thk = MyFunctions.PipeThk_mm_JIS(StringExtensions.PSize_NPS(rec.PIPE_PSIZE), rec.PIPE_PSCH);
                        // A result of zero or less keeps the PIPE_PTHK value read from the table.
                        if (thk > 0)
                        {
                            // Inch-based records get the thickness in inches, e.g. 6.35 mm / 25.4
                            // = 0.25.
                            if (rec.PIPE_UNIT_L.ToUpper() == "IN" || rec.PIPE_UNIT_L.ToUpper() == "INCH")
                                thk = thk / 25.4;
                            rec.PIPE_PTHK = thk;
                        }
                    }
                }

                // find all S_INSUL_SPEC_TBL
                scmd = "Select * From INSUL_SPEC_TBL";
                dr = new OleDbCommand(scmd, cn).ExecuteReader();
                schemaTable = new OleDbCommand(scmd, cn).ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                columnsneeded = new string[] { "JOBNO", "INSUL_CODE", "INSUL_TYPE", "INSUL_PSIZE" , "INSUL_TEMP" , "INSUL_MATL" , "INSUL_THK" , "INSUL_UNIT_L" , "INSUL_D" , "INSUL_UNIT_D"};

                // collect all data
                while (dr.Read())
                {

                    s_INSUL_SPEC_TBLs.Add(new S_INSUL_SPEC_TBL());
                    var rec = s_INSUL_SPEC_TBLs.Last();

                    // assign the record with the values of the needed columns
                    var colname = schemaTable.Columns["ColumnName"];
                    foreach (DataRow item in schemaTable.Rows)
                    {
                        if (columnsneeded.Contains(item[colname].ToString().ToUpper()))
                            rec.SetValuebyName(item[colname].ToString().ToUpper(), dr[item[colname].ToString()]);
                    }
                    // JOBNO is upper-cased only for insulation records; line and pipe job numbers
                    // keep their stored case.
                    rec.JOBNO = rec.JOBNO.ToUpper();
                }
                dr.Close();
                dr = null;

                // Each line record in S_LINE_SPEC_TBLs is paired with the first record in
                // S_PIPE_SPEC_TBLs whose spec equals the line CLASS and whose size equals PSIZE;
                // both are exact string comparisons.
                foreach (var rec in S_LINE_SPEC_TBLs)
                {
                    // get the pipe rating
                    var pipe = S_PIPE_SPEC_TBLs.Where(r => r.PIPE_PIPESPEC == rec.CLASS && r.PIPE_PSIZE == rec.PSIZE).FirstOrDefault();
                    // With no matching pipe record, LINE_RATING keeps whatever value it already
                    // had.
                    if (pipe != null)
                    {
                        rec.LINE_RATING = pipe.PIPE_RATING;
                    }
                }
                cn.Close();
                cn = null;

                // This runs after the connection is closed, since the insulation lookup works only
                // on the list already loaded.
                foreach (var rec in S_LINE_SPEC_TBLs)
                {
                    // store the values for ITHICK and LINE_INSUL_D
                    string matl = "";
                    double thk = 0;
                    double outer_dia = 0;
                    // The lookup selects by size, insulation code and the operating and holding
                    // temperatures, and writes results through the ref outputs.
                    S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(s_INSUL_SPEC_TBLs, rec.PSIZE, rec.ITCODE, rec.OPER_TEMP_MAX,
                        rec.OPER_TEMP_MIN,rec.HOLD_TEMP,
                        ref matl, ref thk, ref outer_dia);

                    // store the values
                    rec.ITHICK = thk;
                    // Since thk and outer_dia start at 0, a line whose lookup leaves the outputs
                    // unset gets 0 for both values.
                    rec.LINE_INSUL_D = outer_dia;
                }

            }

        }
    
    }
}
