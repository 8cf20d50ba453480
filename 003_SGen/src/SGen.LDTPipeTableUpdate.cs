/*
 * Fills derived fields on the in-memory OPT_PIPE_TBLs rows from the job's spec tables, and lists
 * the job numbers found in the spec database. The pipe method copies material, corrosion
 * allowance, schedule and thickness from S_PIPE_SPEC_TBLs matched on spec and size. It then makes
 * a second pass for "_DUM-DUM" rows. The insulation method joins pipe rows to line rows that have
 * an ITCODE and asks S_INSUL_SPEC_TBL.ReturnInsulMatlnThk for the values to store. The SG method
 * splits each line number to look up specific gravity in S_LINE_SPEC_TBLs.
 */
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Data;
using System.Data.OleDb;
using System.Linq.Expressions;
using RalleTro.Extensions;
using System.Windows;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        ///  This procedure updates OPT_PIPE_TBL from the pipe spec table of the job
        /// </summary>
        public void AsPerLDT_Update_OPT_PIPE_TBL(string jOBNO)
        {
            // With no spec rows there is nothing to match, so every pipe row is left as it was.
            if (this.S_PIPE_SPEC_TBLs.Count == 0) return;

            // Distinct spec/size pairs of the non-dummy rows are joined on both fields to this
            // job's spec rows. If the job holds several spec rows for one pair, each yields a
            // result and the last one processed wins.
            var q_PIPE_SPECs = this.OPT_PIPE_TBLs.Where(r => r.PIPE_LINENO != "_DUM-DUM")
                .Select(r => new { r.PIPE_PIPESPEC, r.PIPE_PSIZE })
                .Distinct()
                .Join(this.S_PIPE_SPEC_TBLs.Where(r => r.JOBNO == jOBNO), r1=>new {r1.PIPE_PIPESPEC,r1.PIPE_PSIZE},
                r2 => new { r2.PIPE_PIPESPEC, r2.PIPE_PSIZE },
                (r1, r2) => new
                {
                    r1.PIPE_PIPESPEC,
                    r1.PIPE_PSIZE,
                    r2.PIPE_MATCODE,
                    r2.PIPE_CA,
                    r2.PIPE_PSCH,
                    r2.PIPE_CLAD,
                    r2.PIPE_PTHK,
                });

            foreach (var r1 in q_PIPE_SPECs)
            {
                // This filter does not exclude dummy rows, so a "_DUM-DUM" row with the same spec
                // and size is also written here before the second pass handles it again.
                var q_PIPESPEC_TBLs = this.OPT_PIPE_TBLs
                  .Where(r => r.PIPE_PIPESPEC == r1.PIPE_PIPESPEC && r.PIPE_PSIZE == r1.PIPE_PSIZE).ToList();

                foreach (var r in q_PIPESPEC_TBLs)
                {
                    r.PIPE_MATCODE = r1.PIPE_MATCODE;
                    r.PIPE_CA = r1.PIPE_CA;
                    // Without cladding, a schedule whose text contains MM, IN or a double quote is
                    // stored as "NS" and the thickness is copied as is.
                    if (r1.PIPE_CLAD == 0)
                    {
                        if (r1.PIPE_PSCH.ToUpper().Contains("MM") || r1.PIPE_PSCH.ToUpper().Contains("IN") || r1.PIPE_PSCH.ToUpper().Contains("\""))
                        {
                            r.PIPE_PSCH = "NS";
                        }
                        else
                        {
                            r.PIPE_PSCH = r1.PIPE_PSCH;
                        }
                        r.PIPE_PTHK = r1.PIPE_PTHK;
                    }
                    else
                    {
                        // With cladding the thickness is the sum, e.g. PTHK 6 and CLAD 3 give 9,
                        // and the schedule is always "NS".
                        r.PIPE_PSCH = "NS";
                        r.PIPE_PTHK = r1.PIPE_PTHK + r1.PIPE_CLAD;
                    }

                }
            }

            var q_DUM_PIPE_SPECs = this.OPT_PIPE_TBLs.Where(r => r.PIPE_LINENO =="_DUM-DUM")
                .Select(r => new { r.PIPE_PIPESPEC, r.PIPE_PSIZE })
                .Distinct()
                .Join(this.S_PIPE_SPEC_TBLs.Where(r => r.JOBNO == jOBNO), d1 => new { d1.PIPE_PIPESPEC, d1.PIPE_PSIZE },
                d2 => new { d2.PIPE_PIPESPEC, d2.PIPE_PSIZE },
                (d1, d2) => new
                {
                    d1.PIPE_PIPESPEC,
                    d1.PIPE_PSIZE,
                    d2.PIPE_MATCODE,
                    d2.PIPE_CA,
                    d2.PIPE_PSCH,
                    d2.PIPE_CLAD,
                    d2.PIPE_PTHK,
                });

            foreach (var rd in q_DUM_PIPE_SPECs)
            {
                var q_DUM_PIPESPEC_TBLs = this.OPT_PIPE_TBLs
                  .Where(r => r.PIPE_LINENO == "_DUM-DUM" && r.PIPE_PIPESPEC == rd.PIPE_PIPESPEC && r.PIPE_PSIZE == rd.PIPE_PSIZE).ToList();

                foreach (var r in q_DUM_PIPESPEC_TBLs)
                {
                    r.PIPE_MATCODE = rd.PIPE_MATCODE;
                    // Unlike the first pass, dummy rows get a corrosion allowance of 0 rather than
                    // the spec value.
                    r.PIPE_CA = 0;
                    if (rd.PIPE_CLAD == 0)
                    {
                        if (rd.PIPE_PSCH.ToUpper().Contains("MM") || rd.PIPE_PSCH.ToUpper().Contains("IN") || rd.PIPE_PSCH.Contains("\""))
                        {
                            r.PIPE_PSCH = "NS";
                        }
                        else
                        {
                            r.PIPE_PSCH = rd.PIPE_PSCH;
                        }
                        r.PIPE_PTHK = rd.PIPE_PTHK;
                    }
                    else
                    {
                        r.PIPE_PSCH = "NS";
                        r.PIPE_PTHK = rd.PIPE_PTHK + rd.PIPE_CLAD;
                    }

                }


            }
        }

        public void AsPerLDT_Update_OPT_PIPE_TBL_INSUL(string jOBNO)
        {
            var ConnDB = ConnDB_PrjSpecDB;

            // The project spec connection only acts as a guard here; when it is null, no
            // insulation values are set.
            if (ConnDB == null) return;


            // Pipe rows match line rows on area, line number and spec, while size comes from the
            // pipe side. Line rows with an empty ITCODE never take part.
            var q_INSULD_SPECs = this.OPT_PIPE_TBLs.Select(r =>
                new { r.PIPE_AREA ,  r.PIPE_LINENO ,r.PIPE_PIPESPEC,r.PIPE_PSIZE})
               .Distinct()
              .Join(this.OPT_LINE_TBLs.Where(r=>!string.IsNullOrEmpty(r.ITCODE))
              .Select(r=>new {r.LINE_AREA,r.LINE_LINENO,r.LINE_PIPESPEC,r.OPER_TEMP_MAX,r.OPER_TEMP_MIN,r.ITCODE,r.HOLD_TEMP}).Distinct(),
              r1 => new { AREA = r1.PIPE_AREA, LINENO = r1.PIPE_LINENO, PIPESPEC = r1.PIPE_PIPESPEC},
              r2 => new { AREA = r2.LINE_AREA, LINENO = r2.LINE_LINENO, PIPESPEC = r2.LINE_PIPESPEC },
              (r1, r2) => new
              {
                  r1,
                  r1.PIPE_LINENO,
                  r1.PIPE_PIPESPEC,
                  r1.PIPE_AREA,
                  PSIZE = r1.PIPE_PSIZE,
                  r2.ITCODE,
                  TEMP_MAX = r2.OPER_TEMP_MAX,
                  TEMP_MIN = r2.OPER_TEMP_MIN,
                  r2.HOLD_TEMP
              });



            foreach (var r1 in q_INSULD_SPECs)
            {
                string strMATL = "";
                double TempMin = 0, ThkMin = 0;

                // Material, temperature and thickness come back through the ref arguments,
                // starting from "" and 0.
                S_INSUL_SPEC_TBL.ReturnInsulMatlnThk(this.S_INSUL_SPEC_TBLs, r1.PSIZE, r1.ITCODE, r1.TEMP_MAX, r1.TEMP_MIN, r1.HOLD_TEMP,
                    ref strMATL, ref TempMin, ref ThkMin);

                // A zero thickness means no insulation applies, and the matching rows keep their
                // old values.
                if (ThkMin == 0) continue;

                var q_Update_PIPE_TBLs = this.OPT_PIPE_TBLs.Where(r => r.PIPE_LINENO==r1.PIPE_LINENO && 
                r.PIPE_PIPESPEC==r1.PIPE_PIPESPEC && r.PIPE_PSIZE==r1.PSIZE && r.PIPE_AREA==r1.PIPE_AREA);
                foreach (var r in q_Update_PIPE_TBLs)
                {
                    r.PIPE_INSULD = ThkMin;
                    // When the material comes back as "NS", the material field holds the thickness
                    // text instead, e.g. 50 becomes "50".
                    if (strMATL == "NS" && ThkMin != 0) r.PIPE_INSULD_MATL = ThkMin.ToString();
                    else r.PIPE_INSULD_MATL = strMATL;
                    // PIPE_INSULD gets the thickness and PIPE_INSULTHK gets the temperature value,
                    // as returned.
                    r.PIPE_INSULTHK = TempMin;
                }


            }


        }

        public void AsPerLDT_Update_OPT_PIPE_TBL_SG(string jOBNO)
        {
            string[] divStr;

            foreach (var r1 in OPT_PIPE_TBLs)
            {
                // The part before the first '-' is the fluid and the next part is the line, with
                // '^' turned back into '-'. For example, "HC-A^01" looks up fluid "HC" and line
                // "A-01". A line number with no '-' makes divStr[1] throw.
                divStr = r1.PIPE_LINENO.Split('-');


                var dt_SGs = new List<double>();

                // When the area is a key, the spec row's UNIT must also equal the pipe area.
                if (IsAreaUsedAsKey)
                {
                    dt_SGs = S_LINE_SPEC_TBLs.Where(r => r.JOBNO == jOBNO && r.FLUID == divStr[0] && r.LINE == divStr[1].Replace('^', '-') 
                    && r.CLASS == r1.PIPE_PIPESPEC && r.T_SG.IsNumeric()
                    && r.UNIT == r1.PIPE_AREA).Select(r => r.T_SG.ToDouble()).ToList();
                }
                else
                {
                    dt_SGs = S_LINE_SPEC_TBLs.Where(r => r.JOBNO == jOBNO && r.FLUID == divStr[0] && r.LINE == divStr[1].Replace('^', '-')
                   && r.CLASS == r1.PIPE_PIPESPEC && r.T_SG.IsNumeric()).Select(r => r.T_SG.ToDouble()).ToList();
                }

                if (dt_SGs.Count > 0)
                {
                    // Every row sharing line number, spec and area gets the same value, so later
                    // rows in the loop recompute and rewrite it.
                    var q_UpdateSG_PIPE_TBLs = this.OPT_PIPE_TBLs.Where(r => r.PIPE_LINENO == r1.PIPE_LINENO && r.PIPE_PIPESPEC == r1.PIPE_PIPESPEC && r.PIPE_AREA == r1.PIPE_AREA);

                    foreach (var r in q_UpdateSG_PIPE_TBLs)
                    {
                        r.PIPE_FD_SG = dt_SGs.Max();//  max for Safety side
                    }


                }
            }
        }

        /// <summary>
        /// Returns null when the spec database is not available; otherwise it returns a possibly
        /// empty list.
        /// </summary>
        public List<string> GetJobNos()
        {
            string strConn = "";
            var dtJOBNO = new List<string>();

            if (IsSPECDBAvailable(ref strConn))
            {
                var ConnDB = new OleDbConnection();
                ConnDB.ConnectionString = strConn;
                ConnDB.Open();
                var strSql = "Select Distinct JOBNO From LINE_SPEC_TBL";
                // UNION removes duplicates across both tables, and the ORDER BY sorts the combined
                // list.
                strSql += " Union Select Distinct JOBNO From PIPE_SPEC_TBL Order by JOBNO";

                var dr = new OleDbCommand(strSql, ConnDB).ExecuteReader();

                dtJOBNO = new List<string>();
                while (dr.Read())
                {
                    dtJOBNO.Add(dr["JOBNO"].ToString());
                }

                dr.Close();
                ConnDB.Close();
                ConnDB = null;
                return dtJOBNO;
            }
            else { return null; }

        }
    }
}
