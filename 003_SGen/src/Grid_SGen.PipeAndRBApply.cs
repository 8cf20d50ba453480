/*
 * Pushes the pipe and rigid-body option grids into the in-memory element tables and saves the
 * user's overrides for the current job. InCoOption_PIPE rebuilds sGen.OPT_PIPE_TBLs from
 * gRD_PIPE_NOW, one entry per available pipe size, with density values converted for the unit
 * system. It copies those entries onto matching CII_EL_TBLs rows, then gives equipment material
 * codes to elements whose class names an equipment. InCoOption_RB writes user weights into
 * OPT_RB_TBLs, scales weights in CII_RIGID_TBLs by a factor chosen from the unit system, and lets
 * the user weights win. Both methods end by replacing the job's rows in USER_PIPE_TBL or
 * USER_RB_TBL through sGen.ConnDB_User, which must already be open when it is not null.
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
    public static partial class Grid_SGen
    {

        /// <summary>
        /// Builds one OPT_PIPE_TBL entry per line and size, copies its values onto matching
        /// elements in three passes split by EL_REF_FID, applies equipment material codes, and then
        /// stores the gRD_PIPE_USER grid as the job's saved overrides.
        /// </summary>
        public static void InCoOption_PIPE()
        {
            Int32 i = 0, j = 0;
            string unit = null;

            // The unit system picks how the density and insulation density cells are scaled
            // further down.
            unit = sGen.config_SGen.UNITS_CII;

            //Type A
            sGen.OPT_PIPE_TBLs.Clear();
            // gRD_PIPE_NOW is read in groups of six consecutive rows: material, schedule, CA,
            // density, insulation density and insulation thickness. The reads at i + 1 to i + 5
            // have no bound check, so Count must be a multiple of six.
            i = 0;
            while (i < gRD_PIPE_NOW.Count)
            {
                GRD_PIPE pMatl = gRD_PIPE_NOW[i],
                    pPSch = gRD_PIPE_NOW[i + 1],
                    pCladdinThk = gRD_PIPE_NOW[i + 2],
                    pDensity = gRD_PIPE_NOW[i + 3],
                    pInsDensity = gRD_PIPE_NOW[i + 4],
                    pInsThk = gRD_PIPE_NOW[i + 5];

                // Only the sizes listed on the material row of the group get an entry. The other
                // five rows are read by the same "PIPE_" + size column.
                string[] Psizes = pMatl.AVAIL_PSIZES.Split2('-');

                for (j = 0; j < Psizes.Length; j++)
                {
                    // The entry just added is always the last element, so every later line in this
                    // loop fills that one entry through Count - 1.
                    sGen.OPT_PIPE_TBLs.Add(new OPT_PIPE_TBL());
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_AREA = pMatl.AREA;
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_LINENO = pMatl.LINENO;
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PIPESPEC = pMatl.PIPESPEC;
                    string psz = Psizes[j];
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSIZE = psz;
                    // The material cell is split at ')' and the first piece is stripped of '('.
                    // For example "(12) xyz" gives "(12", then "12", then 12. A cell with no
                    // number before ')' makes Convert.ToInt32 throw.
                    string[] temp = pMatl.GetValuebyName("PIPE_" + psz).Split(')');
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_MATCODE = Convert.ToInt32(temp[0].Replace("(", "").Trim());

                    // The schedule cell must hold "schedule/thickness". For example "40/3.91"
                    // gives PIPE_PSCH "40" and PIPE_PTHK 3.91. With no '/', temp[1] is out of
                    // range and throws.
                    temp = pPSch.GetValuebyName("PIPE_" + psz).Split('/');
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PSCH = temp[0];
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_PTHK = Convert.ToDouble(temp[1]);


                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_CA = Convert.ToDouble(pCladdinThk.GetValuebyName("PIPE_" + psz));

                    // x stays 0 for a unit string that no case lists, so PIPE_FD becomes 0 for
                    // such a unit.
                    double x = 0;

                    switch (unit)
                    {
                        case "SI-BAR":
                        case "SI-KG":
                            // For example, a cell of 7.85 gives 7850.
                            x = Convert.ToDouble(pDensity.GetValuebyName("PIPE_" + psz)) * 1000;
                            break;
                        case "SI-KPA":
                        case "SI-MPA":
                        case "SI-KPA-INCH":
                            // The SI-KPA group divides by 1000 unless CHKDENSITYUNITKGPERCUM is
                            // set. For example, 7.85 gives 0.00785 without the flag and 7850 with
                            // it.
                            if (sGen.config_SGen.CHKDENSITYUNITKGPERCUM.ToBool())
                            {
                                x = Convert.ToDouble(pDensity.GetValuebyName("PIPE_" + psz)) * 1000;
                            }
                            else
                            {
                                x = Convert.ToDouble(pDensity.GetValuebyName("PIPE_" + psz)) / 1000;
                            }
                            break;
                        case "MIXED-1":
                        case "ENGLISH":
                        case "ENGLISH-C":
                            // For example, 0.2836 is 0.2836 * 0.036127 ≈ 0.010245.
                            x = Convert.ToDouble(pDensity.GetValuebyName("PIPE_" + psz)) * 0.036127; //LB/CUIN
                            break;
                        default:
                            break;
                    }
                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_FD = x;

                    // A non-numeric cell is handed to InsulM.GetInsulDensityforC2 together with
                    // the unit and the flag. Only numeric cells are scaled here.
                    if (!pInsDensity.GetValuebyName("PIPE_" + psz).IsNumeric())
                    {
                        sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULD = InsulM.GetInsulDensityforC2(pInsDensity.GetValuebyName("PIPE_" + psz), unit, sGen.config_SGen.CHKDENSITYUNITKGPERCUM);
                    }
                    else
                    {
                        switch (unit)
                        {
                            case "SI-BAR":
                            case "SI-KG":
                            case "MIXED-1":
                            case "ENGLISH":
                            case "ENGLISH-C":
                                sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULD = Convert.ToDouble(pInsDensity.GetValuebyName("PIPE_" + psz));
                                break;
                            // For the SI-KPA group without the flag, the value is divided by 10^6.
                            // For example, 120 becomes 0.00012. An unlisted unit leaves
                            // PIPE_INSULD at its default.
                            case "SI-KPA":
                            case "SI-MPA":
                            case "SI-KPA-INCH":
                                if (sGen.config_SGen.CHKDENSITYUNITKGPERCUM.ToBool())
                                {
                                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULD = Convert.ToDouble(pInsDensity.GetValuebyName("PIPE_" + psz));
                                }
                                else
                                {
                                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULD = Convert.ToDouble(pInsDensity.GetValuebyName("PIPE_" + psz)) / Math.Pow(10, 6);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    sGen.OPT_PIPE_TBLs[sGen.OPT_PIPE_TBLs.Count - 1].PIPE_INSULTHK = Convert.ToDouble(pInsThk.GetValuebyName("PIPE_" + psz));
                }

                i = i + 6;
            }

            // Elements match an entry on area, line number with '^' read as '-', pipe spec and
            // size, and must be available. This first pass covers every FID except -10, -100 and
            // -101, and copies all seven values.
            foreach (var r2 in sGen.OPT_PIPE_TBLs.Select(r => r))
            {
                //!=-10 and !=-100 and !=-101
                foreach (var r in sGen.CII_EL_TBLs.Where(r => (r.EL_REF_AREA == r2.PIPE_AREA) && (r.EL_REF_LINENO.Replace('^', '-') == r2.PIPE_LINENO) && (r.EL_REF_PIPESPEC == r2.PIPE_PIPESPEC) && (r.EL_REF_PSIZE == r2.PIPE_PSIZE) && (r.EL_REF_AVAIL) && (r.EL_REF_FID != -10) && (r.EL_REF_FID != -100) && (r.EL_REF_FID != -101)))
                {
                    r.EL_MATCODE = r2.PIPE_MATCODE;
                    r.EL_THK = r2.PIPE_PTHK;
                    // An empty schedule is stored as null rather than "".
                    r.EL_REF_PSCH = string.IsNullOrEmpty(r2.PIPE_PSCH) ? null : r2.PIPE_PSCH;
                    r.EL_FD = r2.PIPE_FD;
                    r.EL_INSULD = r2.PIPE_INSULD;
                    r.EL_INSULTHK = r2.PIPE_INSULTHK;
                    r.EL_CA = r2.PIPE_CA;
                }
            }

            // Elements with FID -10 keep their own material code, thickness and schedule. Only
            // density, insulation and CA are copied.
            foreach (var r2 in sGen.OPT_PIPE_TBLs.Select(r => r))
            {
                //=-10
                foreach (var r in sGen.CII_EL_TBLs.Where(r => (r.EL_REF_AREA == r2.PIPE_AREA) && (r.EL_REF_LINENO.Replace('^', '-') == r2.PIPE_LINENO) && (r.EL_REF_PIPESPEC == r2.PIPE_PIPESPEC) && (r.EL_REF_PSIZE == r2.PIPE_PSIZE) && (r.EL_REF_AVAIL) && (r.EL_REF_FID == -10)))
                {
                    r.EL_FD = r2.PIPE_FD;
                    r.EL_INSULD = r2.PIPE_INSULD;
                    r.EL_INSULTHK = r2.PIPE_INSULTHK;
                    r.EL_CA = r2.PIPE_CA;
                }
            }

            // FID -100 and -101 also take the material code but keep their own thickness and
            // schedule.
            foreach (var r2 in sGen.OPT_PIPE_TBLs.Select(r => r))
            {
                //=-100 and =-101
                foreach (var r in sGen.CII_EL_TBLs.Where(r => (r.EL_REF_AREA == r2.PIPE_AREA) && (r.EL_REF_LINENO.Replace('^', '-') == r2.PIPE_LINENO) && (r.EL_REF_PIPESPEC == r2.PIPE_PIPESPEC) && (r.EL_REF_PSIZE == r2.PIPE_PSIZE) && (r.EL_REF_AVAIL) && (r.EL_REF_FID == -100 || r.EL_REF_FID == -101)))
                {
                    r.EL_MATCODE = r2.PIPE_MATCODE;
                    r.EL_FD = r2.PIPE_FD;
                    r.EL_INSULD = r2.PIPE_INSULD;
                    r.EL_INSULTHK = r2.PIPE_INSULTHK;
                    r.EL_CA = r2.PIPE_CA;
                }
            }

            //Type B
            foreach (var r4 in sGen.REF_EQ_TBLs.Where(r => (r.EQ_NOZ_AVAIL) && (r.EQ_NOZ_NO == 0)))
            {
                foreach (var r in sGen.CII_EL_TBLs.Where(r => (r.EL_REF_CLASS == r4.EQ_NAME)))
                {
                    r.EL_MATCODE = r4.EQ_MATCODE;
                }
            }


            // Overrides for the current job are deleted first and then inserted again, so the
            // saved set always mirrors the current grid. A null JOBNO deletes rows whose JOBNO is
            // "" or null, and the inserted rows take JOBNO as it is.
            if (sGen.ConnDB_User != null)
            {

                string sSql = "";

                sSql = sGen.config_SGen.JOBNO == null ? "Delete * From USER_PIPE_TBL Where JOBNO = ? Or JOBNO Is Null" : "Delete * From USER_PIPE_TBL Where JOBNO = ?";
                OleDbCommand objCmd = new OleDbCommand(sSql, sGen.ConnDB_User);
                objCmd.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                objCmd.ExecuteNonQuery();

                // With an empty user grid, the delete above still runs, so the job ends up with no
                // saved pipe overrides.
                if (gRD_PIPE_USER.Count > 0)
                {
                    DataTable dataTable = new DataTable();
                    sSql = "Select * From USER_PIPE_TBL";

                    OleDbDataAdapter oDbDa = new OleDbDataAdapter();

                    oDbDa.SelectCommand = new OleDbCommand(sSql, sGen.ConnDB_User);
                    OleDbCommandBuilder oDbCb = new OleDbCommandBuilder(oDbDa);

                    // Fill loads every job's rows. The delete already ran, so none of this job's
                    // rows remain. Loaded rows stay unchanged, so Update sends nothing for them.
                    oDbDa.Fill(dataTable);

                    // Distinct on the anonymous type compares AREA, LINENO and PIPESPEC by value,
                    // so each line is handled once even though it spans several grid rows.
                    foreach (var r2 in gRD_PIPE_USER.Select(r => new { r.AREA, r.LINENO, r.PIPESPEC }).Distinct())
                    {
                        var aREA = r2.AREA;
                        var lINENO = r2.LINENO;
                        var pIPESPEC = r2.PIPESPEC;
                        // Within a line, ID_REF 0 to 5 name the same six row roles as the
                        // gRD_PIPE_NOW groups. A missing role gives null, and its column is left
                        // empty.
                        var r2mMatl = gRD_PIPE_USER.Where(r => r.ID_REF == 0 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        var r2mPSch = gRD_PIPE_USER.Where(r => r.ID_REF == 1 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        var r2mPSchthk = gRD_PIPE_USER.Where(r => r.ID_REF == 2 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        var r2mFD = gRD_PIPE_USER.Where(r => r.ID_REF == 3 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        var r2mInsD = gRD_PIPE_USER.Where(r => r.ID_REF == 4 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        var r2mInsthk = gRD_PIPE_USER.Where(r => r.ID_REF == 5 && r.AREA == aREA && r.LINENO == lINENO && r.PIPESPEC == pIPESPEC).FirstOrDefault();
                        // Size columns PIPE_001 through PIPE_154 are all scanned, not just the
                        // available sizes, so any filled cell is saved.
                        for (j = 1; j <= 154; j++)
                        {
                            var j2 = j.ToString("000");
                            string a1 = "";
                            string a2 = "";
                            string a3 = "";
                            string a4 = "";
                            string a5 = "";
                            string a6 = "";

                            if (r2mMatl != null)
                            {
                                // Cells are trimmed after the empty check, so a cell of only
                                // spaces counts as empty in the test below.
                                if (r2mMatl.GetValuebyName("PIPE_" + j2) != "") a1 = r2mMatl.GetValuebyName("PIPE_" + j2).Trim();
                            }
                            if (r2mPSch != null)
                            {
                                if (r2mPSch.GetValuebyName("PIPE_" + j2) != "") a2 = r2mPSch.GetValuebyName("PIPE_" + j2).Trim();
                            }
                            if (r2mPSchthk != null)
                            {
                                if (r2mPSchthk.GetValuebyName("PIPE_" + j2) != "") a3 = r2mPSchthk.GetValuebyName("PIPE_" + j2).Trim();
                            }
                            if (r2mFD != null)
                            {
                                if (r2mFD.GetValuebyName("PIPE_" + j2) != "") a4 = r2mFD.GetValuebyName("PIPE_" + j2).Trim();
                            }
                            if (r2mInsD != null)
                            {
                                if (r2mInsD.GetValuebyName("PIPE_" + j2) != "") a5 = r2mInsD.GetValuebyName("PIPE_" + j2).Trim();
                            }
                            if (r2mInsthk != null)
                            {
                                if (r2mInsthk.GetValuebyName("PIPE_" + j2) != "") a6 = r2mInsthk.GetValuebyName("PIPE_" + j2).Trim();
                            }

                            // A row is written only when at least one of the six cells for this
                            // size has text.
                            if (a1 + a2 + a3 + a4 + a5 + a6 != "")
                            {
                                dataTable.Rows.Add();
                                i = dataTable.Rows.Count - 1;
                                dataTable.Rows[i]["JOBNO"] = sGen.config_SGen.JOBNO;
                                dataTable.Rows[i]["PIPE_AREA"] = r2.AREA.Trim();
                                dataTable.Rows[i]["PIPE_LINENO"] = r2.LINENO.Trim();
                                dataTable.Rows[i]["PIPE_PIPESPEC"] = r2.PIPESPEC.Trim();
                                // PIPE_PSIZE keeps the three-digit code, and PIPE_NPS holds its
                                // PSize_NPS conversion.
                                dataTable.Rows[i]["PIPE_PSIZE"] = j2;
                                dataTable.Rows[i]["PIPE_NPS"] = j2.PSize_NPS();
                                // Columns left unset stay DBNull, so only the cells the user
                                // filled are stored.
                                if (a1 != "") dataTable.Rows[i]["PIPE_MATL_SOUR"] = a1;
                                if (a2 != "") dataTable.Rows[i]["PIPE_PSCH_THK"] = a2;
                                if (a3 != "") dataTable.Rows[i]["PIPE_CA"] = a3;
                                if (a4 != "") dataTable.Rows[i]["PIPE_FD_SG"] = a4;
                                if (a5 != "") dataTable.Rows[i]["PIPE_INSULD_MATL"] = a5;
                                if (a6 != "") dataTable.Rows[i]["PIPE_INSULTHK"] = a6;
                            }
                        }
                    }

                    // Update writes each added row as an insert generated by the command builder.
                    // The command builder needs the select to return a key column to build its
                    // commands.
                    oDbDa.UpdateCommand = oDbCb.GetUpdateCommand();

                    oDbDa.Update(dataTable);
                    dataTable = null;
                }
            }

        }

        /// <summary>
        /// Copies user weights into OPT_RB_TBLs, sets the weight unit label and the scaled weight
        /// on CII_RIGID_TBLs, and then stores the gRD_RB_USER grid as the job's saved rigid-body
        /// overrides.
        /// </summary>
        public static void InCoOption_RB()
        {
            double DensityFactor = 0d;
            string UnitString = "", unsPSIZE = "";

            foreach (var r in gRD_RB_NOW.Select(r => r))
            {
                var RigidClass = r.CLASS;
                // OPT_RB_TBLs rows match on class, rating as an integer, and the size code.
                var RigidRati = r.RATI.ToInt32();

                string[] Psizes = r.AVAIL_PSIZES.Split2('-');
                for (Int32 j = 0; j < Psizes.Length; j++)
                {
                    unsPSIZE = Psizes[j];

                    // The cell is turned into one-decimal text. For example, 12.34 becomes "12.3".
                    var WeightUser = r.GetValuebyName("PIPE_" + unsPSIZE).Val().ToString("0.0");
                    foreach (var r2 in sGen.OPT_RB_TBLs.Where(r2 => (r2.RB_CLASS == RigidClass) && (r2.RB_RATI == RigidRati) && (r2.RB_PSIZE == unsPSIZE)))
                    {
                        r2.RB_WGT_USER = WeightUser;
                    }
                }

            }

            // DensityFactor scales both the source weights and the user weights below. An unlisted
            // unit leaves it at 0 and writes no unit label, so every weight recomputed below
            // becomes 0.
            switch (sGen.config_SGen.UNITS_CII)
            {
                case "SI-KPA":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                case "SI-KPA-INCH":
                    if (sGen.config_SGen.PRJSPEC_UNIT_FORCE == "KG")
                    {
                        // KG
                        DensityFactor = 1;
                        UnitString = "KGS";
                        foreach (var row in sGen.CII_RIGID_TBLs.Select(r => r))
                        {
                            row.RIGI_UNIT_WEIGHT_FOR_C2 = UnitString;
                        }
                    }
                    else
                    {
                        // N
                        DensityFactor = 9.80665;
                        UnitString = "N";

                        foreach (var row in sGen.CII_RIGID_TBLs.Select(r => r))
                        {
                            row.RIGI_UNIT_WEIGHT_FOR_C2 = UnitString;
                        }
                    }
                    break;
                case "ENGLISH":
                case "MIXED-1":
                case "ENGLISH-C":
                    DensityFactor = 1;
                    UnitString = "LBS";
                    foreach (var row in sGen.CII_RIGID_TBLs.Select(r => r))
                    {
                        row.RIGI_UNIT_WEIGHT_FOR_C2 = UnitString;
                    }
                    break;
                default:
                    break;
            }



            // Only rows with a negative RIGI_REF_COMP_NO get their weight from RIGI_WGT_SOUR.
            foreach (var r in sGen.CII_RIGID_TBLs.Where(r => r.RIGI_REF_COMP_NO < 0))
            {
                r.RIGI_WGT = r.RIGI_WGT_SOUR * DensityFactor;
            }

            // Runs after the source weights, so a user weight replaces them for any row matching
            // on class, rating and size, whatever its COMP_NO. Entries holding "Varies" are
            // skipped, so those rows keep the value set above.
            foreach (var r4 in sGen.OPT_RB_TBLs.Where(r => r.RB_WGT_USER != "Varies"))
            {
                foreach (var let in sGen.CII_RIGID_TBLs.Where(r => (r.RIGI_REF_CLASS == r4.RB_CLASS) && (r.RIGI_REF_RATI == r4.RB_RATI) && (r.RIGI_REF_PSIZE == r4.RB_PSIZE)))
                {
                    let.RIGI_WGT = r4.RB_WGT_USER.ToDouble() * DensityFactor;
                }
            }

            if (sGen.ConnDB_User != null)
            {

                string sSql = "";

                // The delete works the same way as in InCoOption_PIPE, so with an empty user grid
                // the job keeps no saved rigid-body rows.
                sSql = sGen.config_SGen.JOBNO == null ? "Delete * From USER_RB_TBL Where JOBNO = ? Or JOBNO Is Null" : "Delete * From USER_RB_TBL Where JOBNO = ?";
                OleDbCommand objCmd = new OleDbCommand(sSql, sGen.ConnDB_User);
                objCmd.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                objCmd.ExecuteNonQuery();

                if (gRD_RB_USER.Count > 0)
                {
                    // The stored label is only LBS or KGS. The weight saved is the raw cell text,
                    // not scaled, so SI jobs that use newtons still store KGS here.
                    switch (sGen.config_SGen.UNITS_CII)
                    {
                        case "ENGLISH":
                        case "MIXED-1":
                        case "ENGLISH-C":
                            UnitString = "LBS";
                            break;
                        default:
                            UnitString = "KGS";
                            break;
                    }
                    sSql = "Select * From USER_RB_TBL";
                    DataTable dataTable = new DataTable();
                    OleDbDataAdapter oDbDa = new OleDbDataAdapter();
                    oDbDa.SelectCommand = new OleDbCommand(sSql, sGen.ConnDB_User);
                    OleDbCommandBuilder oDbCb = new OleDbCommandBuilder(oDbDa);
                    oDbDa.Fill(dataTable);

                    int j;
                    foreach (var row in gRD_RB_USER.Select(r => r))
                    {
                        var RigidClass = row.CLASS;
                        var RigidRati = row.RATI;
                        // Each grid row is scanned across size columns PIPE_001 through PIPE_154.
                        // Every non-empty cell becomes its own row.
                        for (j = 1; j <= 154; j++)
                        {
                            var j2 = j.ToString("000");
                            var s = row.GetValuebyName("PIPE_" + j2);

                            // Unlike the pipe grid, cells are not trimmed here, so a cell of only
                            // spaces is saved as a row.
                            if (s != "")
                            {
                                dataTable.Rows.Add();
                                var i = dataTable.Rows.Count - 1;
                                dataTable.Rows[i]["JOBNO"] = sGen.config_SGen.JOBNO;
                                dataTable.Rows[i]["RB_CLASS"] = row.CLASS;
                                dataTable.Rows[i]["RB_RATI"] = row.RATI;
                                dataTable.Rows[i]["RB_PSIZE"] = j2;
                                dataTable.Rows[i]["RB_NPS"] = j2.PSize_NPS();
                                dataTable.Rows[i]["RB_WGT_USER"] = s;
                                dataTable.Rows[i]["RB_UNIT_WEIGHT"] = UnitString;
                            }
                        }
                    }

                    oDbDa.UpdateCommand = oDbCb.GetUpdateCommand();
                    oDbDa.Update(dataTable);
                    dataTable = null;

                }
            }



        }
    }
}
