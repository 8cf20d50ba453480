/*
 * Moves a project's support mapping rules and user support definitions between the in-memory lists
 * (PRJ_REST_MAPP_TBLs, PRJ_USER_REST_TBLs, STD_REST_MAPP_TBLs), tab-separated .mapp files and the
 * user Access database reached through ConnDB_User. Export loads a job's rules from the database
 * if they are not already in memory, then writes them to a file. Import clears a job's in-memory
 * rows, refills them from a file and can write them back to the database. The standard rules come
 * from a Support.Mapp file next to the executable. Project retrieval falls back to those standard
 * rules, so they should be loaded before a project is retrieved for the first time.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Writes one job's rules to a .mapp file as 17-column tab-separated lines sorted by
        /// RULE_ID. Next comes a USER_REST_TBLS marker line, then 8-column user support lines.
        /// Reports problems through errMsg and success through a message box.
        /// </summary>
        public void Export_Support_MappTable(ref string errMsg)
        {
            string outputFile;

            //1) Get promary jobnos
            var primaryJobNos = GetJobNosfromUserDB();
            string jobno = config_SGen.JOBNO;
            // The job list is read from USER_REST_MAPP_TBL, so an empty list means nothing has
            // been saved to the database for any job, and export stops here.
            if (primaryJobNos.Count == 0)
            {
                errMsg = "There is no support mapping table to export.";
                errMsg += "\r\nPlease create a support mapping table first.";
                return;
            }
            else
            {
                //if current jobno is not in primary jobnos, add it.
                if (!primaryJobNos.Contains(jobno))
                {
                    // The current job is offered even if it has never been saved, since its rules
                    // may exist only in memory or can fall back to the standard set; re-sorting
                    // keeps the list alphabetical after the append.
                    primaryJobNos.Add(jobno);
                    primaryJobNos = primaryJobNos.OrderBy(r => r).ToList();
                }

                //2) Select a jobno
                var frm = new FrmJobNoSelection(primaryJobNos, jobno, JobNoSelectionModes.Export);
                // Modal; the selection is read back from IsJobNoSelected and JobNo only after the
                // form closes.
                frm.ShowDialog();

                if (!frm.IsJobNoSelected) return;
                jobno = frm.JobNo;

                //3) Select an outpfile
                var sfdlg = new Microsoft.Win32.SaveFileDialog
                {
                    InitialDirectory = config_SGen.DFOLDER_WF.ReturnDefaultFolderifNotExists(),
                    Filter = "Support Mapping for sPDFViewer(*.mapp)|*.mapp",
                    FileName = $"{jobno}.mapp"
                };

                // The WPF-style dialog returns a nullable bool, so comparing with true treats both
                // Cancel and null as a cancel.
                if (sfdlg.ShowDialog() == true)
                    outputFile = sfdlg.FileNames[0];
                else
                    return;

                //4) Retrive if supp table for selected jobno has not been retrived.
                if (PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == jobno).Count() == 0)
                    Support_Mapping_Table_Project_Retrieve(jobno);

                //5) Write the supp table
                if (PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == jobno).Count() == 0)
                {
                    // Reached only when neither memory nor the database (including the standard
                    // fallback in the retrieve call) produced any rows for this job.
                    errMsg = $"There is no support mapping table to save for [{jobno}]";
                    errMsg += "\r\nPlease create a support mapping table at 'Pipe Supp' tab.";
                }
                else
                {
                    // Column order must match the index order read by TableFill_Support_Mapping
                    // and Support_Mapping_Table_Company_Retrieve (JOBNO at index 0 through
                    // RULE_MUFORSPAD at index 16).
                    var writer = new StreamWriter(outputFile);
                    foreach (var r in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == jobno).OrderBy(r => r.RULE_ID))
                    {
                        string dline = r.JOBNO;
                        dline += "\t" + r.RULE_ID.ToString();
                        dline += "\t" + r.RULE_DESC;
                        dline += "\t" + r.RULE_1;
                        dline += "\t" + r.RULE_1TEXT;
                        dline += "\t" + r.RULE_AND;
                        dline += "\t" + r.RULE_2;
                        dline += "\t" + r.RULE_2TEXT;
                        dline += "\t" + r.RULE_TYPE;
                        dline += "\t" + r.RULE_D_SIZE_OPT;
                        dline += "\t" + r.RULE_D_SIZE_COMP;
                        dline += "\t" + r.RULE_D_LEN_OPT;
                        dline += "\t" + r.RULE_D_LEN_COMP;
                        dline += "\t" + r.RULE_D_CLASSOPT;
                        dline += "\t" + r.RULE_RUN_VS_DUMMY;
                        dline += "\t" + r.RULE_ISINCLUDESPAD.ToString();
                        dline += "\t" + r.RULE_MUFORSPAD.ToString();
                        writer.WriteLine(dline);
                    }

                    // Reloads the user support rows from the database before they are written, so
                    // these lines reflect the saved state, not unsaved edits.
                    Support_User_Table_Project_Retrieve(jobno);
                    // The marker separates the rule block from the user block; written here before
                    // any rows, or after the loop when there are none, so it appears exactly once.
                    if (PRJ_USER_REST_TBLs.Count > 0) writer.WriteLine("USER_REST_TBLS");

                    // Writes every entry now in PRJ_USER_REST_TBLs in 8 columns: JOBNO, tag, type
                    // string, gap, MU, pipe size, length and class option.
                    foreach (var r in PRJ_USER_REST_TBLs)
                    {
                        string dline = r.JOBNO;
                        dline += "\t" + r.REST_TAG;
                        dline += "\t" + r.REST_TYPE_STR;
                        dline += "\t" + r.REST_GAP;
                        dline += "\t" + r.REST_MU;
                        dline += "\t" + r.REST_D_PSIZE;
                        dline += "\t" + r.REST_D_LENGTH;
                        dline += "\t" + r.REST_D_CLASSOPT;
                        writer.WriteLine(dline);
                    }

                    if (PRJ_USER_REST_TBLs.Count == 0) writer.WriteLine("USER_REST_TBLS");

                    //dummy tags not defined by the user are written as not valid.
                    foreach (var dummyTag in new string[] { "INSECT SCREEN", "TO ATM", "WEEP_HOLE", "WEEP HOLE" })
                    {
                        // The lookup checks REST_TAG across the whole PRJ_USER_REST_TBLs list.
                        // Each of the four tags without a match gets a placeholder line.
                        if (PRJ_USER_REST_TBLs.FirstOrDefault(r => r.REST_TAG == dummyTag) == null)
                        {
                            // Keeps the 8-column layout of user lines: job, tag, NOT VALID, then
                            // five single-space fields in place of gap, MU, size, length and class
                            // option.
                            string dline = jobno;
                            dline += "\t" + dummyTag;
                            dline += "\tNOT VALID";
                            dline += "\t ";
                            dline += "\t ";
                            dline += "\t ";
                            dline += "\t ";
                            dline += "\t ";
                            writer.WriteLine(dline);
                        }
                    }

                    // Closing flushes the buffered lines to disk; the success message is shown
                    // only after that.
                    writer.Close();
                    string successMsg = $"Support mapping table for [{jobno}] has been saved at";
                    successMsg += "\r\n" + outputFile;
                    MessageBox.Show(successMsg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Replaces one job's in-memory rules and user supports with the contents of a chosen .mapp
        /// file. When isDBUpdate is set, or the chosen job differs from JOBNO, it also writes both
        /// tables for that job to the database.
        /// </summary>
        public void Import_Support_MappTable(ref string errMsg, bool isDBUpdate)
        {
            string inputFile;

            //1) Get primary jobnos
            var primaryJobnos = GetJobNosfromUserDB();
            string jobno = config_SGen.JOBNO;

            //if current jobno is not in primary jobnos, add it.
            if (!primaryJobnos.Contains(jobno))
            {
                primaryJobnos.Add(jobno);
                primaryJobnos = primaryJobnos.OrderBy(r => r).ToList();
            }

            //2) Select a jobNo for import.
            var frm = new FrmJobNoSelection(primaryJobnos, jobno, JobNoSelectionModes.Import);
            // Unlike export, import still offers the current job when the database has no jobs, so
            // a first import into an empty database is possible.
            frm.ShowDialog();

            if (!frm.IsJobNoSelected) return;
            jobno = frm.JobNo;

            //3) Select an input file
            var ofdlg = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Support Mapping for sPDFViewer(*.mapp)|*.mapp",
                FileName = $"{jobno}.mapp",
                Multiselect = false
            };

            if (ofdlg.ShowDialog() == true)
                inputFile = ofdlg.FileNames[0];
            else
                return;

            //4) Import project support information detail.
            PRJ_REST_MAPP_TBLs.RemoveAll(r => r.JOBNO == jobno);
            // Both lists are cleared for this job before the fill, so the file replaces the rows
            // rather than adding duplicates next to them.
            PRJ_USER_REST_TBLs.RemoveAll(r => r.JOBNO == jobno);

            // Fills both lists from the file and sets errMsg on failure; if it fails, the rows
            // removed above stay removed for this job.
            REST_MAPP_TBL.TableFill_Support_Mapping(jobno, inputFile, PRJ_REST_MAPP_TBLs,
                PRJ_USER_REST_TBLs, ref errMsg);

            // The check assumes errMsg was empty on entry; any text the caller passed in also
            // stops the import here.
            if (errMsg != "") return;

            //DB 저장처리: 2021.11.01 pre-job supports to be other jobnos.
            if (isDBUpdate || jobno != JOBNO)
            {
                // Rules are saved first; if that step sets errMsg, the user table is not touched.
                Support_Mapping_Table_Project_Update(jobno, ref errMsg);
                if (errMsg != "") return;
                Support_User_Table_Project_Update(jobno, PRJ_USER_REST_TBLs, ref errMsg);
                if (errMsg != "") return;
            }

            // Shown whether or not the database was updated.
            string successMsg = $"Support mapping table for [{jobno}] has been imported from \r\n{inputFile}.";
            MessageBox.Show(successMsg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Loads the standard rule set for the licensed company from Support.Mapp in the
        /// executable's folder into STD_REST_MAPP_TBLs. A missing file only triggers a warning and
        /// leaves the list unchanged.
        /// </summary>
        public void Support_Mapping_Table_Company_Retrieve()
        {
            string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Support.Mapp";
            if (File.Exists(filename))
            {
                string key;

                // The first column of the file selects rows: LOCAL for that company, otherwise
                // STD_ plus the enum name, e.g. a company value ABC matches rows keyed STD_ABC.
                if (MyLicense.Company == Companies.LOCAL)
                    key = Companies.LOCAL.ToString();
                else
                    key = $"STD_{MyLicense.Company.ToString()}";

                // Cleared only once the file is found, so a missing file keeps any previously
                // loaded standard rules.
                STD_REST_MAPP_TBLs.Clear();
                string[] lines = File.ReadAllLines(filename, System.Text.Encoding.UTF8);
                // Starts at 1 to skip the header line.
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] items = lines[i].Split('\t');
                    if (items[0].Trim() == key)
                    {
                        // Fields are read by position in the same 17-column order that export
                        // writes; RULE_RUN_VS_DUMMY also has double quotes stripped, and
                        // RULE_ISINCLUDESPAD and RULE_MUFORSPAD are parsed to bool and double.
                        STD_REST_MAPP_TBLs.Add(new REST_MAPP_TBL()
                        {
                            JOBNO = items[0].Trim(),
                            RULE_ID = items[1].Trim().ToInt32(),
                            RULE_DESC = items[2].Trim(),
                            RULE_1 = items[3].Trim(),
                            RULE_1TEXT = items[4].Trim(),
                            RULE_AND = items[5].Trim(),
                            RULE_2 = items[6].Trim(),
                            RULE_2TEXT = items[7].Trim(),
                            RULE_TYPE = items[8].Trim(),
                            RULE_D_SIZE_OPT = items[9].Trim(),
                            RULE_D_SIZE_COMP = items[10].Trim(),
                            RULE_D_LEN_OPT = items[11].Trim(),
                            RULE_D_LEN_COMP = items[12].Trim(),
                            RULE_D_CLASSOPT = items[13].Trim(),
                            RULE_RUN_VS_DUMMY = items[14].Replace("\"", "").Trim(),
                            RULE_ISINCLUDESPAD = items[15].Trim().ToBool(),
                            RULE_MUFORSPAD = items[16].Trim().ToDouble()
                        });
                    }
                }

                // After loading, rules typed HOLD-DOWN become Y, and the next loop renames
                // U-BOLT/HOLD-DOWN(LIM) as well.
                foreach (var r in STD_REST_MAPP_TBLs.Where(r => r.RULE_TYPE == "HOLD-DOWN").ToList())
                {
                    r.RULE_TYPE = "Y";
                }

                foreach (var r in STD_REST_MAPP_TBLs.Where(r => r.RULE_TYPE == "U-BOLT/HOLD-DOWN(LIM)").ToList())
                {
                    r.RULE_TYPE = "(GARNEMEX) HOLD-DOWN(LIM)";
                }
            }
            else
            {
                // \r alone is the line break inside this message box text.
                MessageBox.Show("Standard support mapping is NOT found.\rContact admin.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns the sorted distinct JOBNO values saved in USER_REST_MAPP_TBL, or an empty list
        /// when there is no user database connection.
        /// </summary>
        public List<string> GetJobNosfromUserDB()
        {
            List<string> jobnos = new List<string>();

            if (ConnDB_User != null)
            {
                var sql = "Select Distinct JOBNO From USER_REST_MAPP_TBL Order by JOBNO";
                var reader = new OleDbCommand(sql, ConnDB_User).ExecuteReader();
                while (reader.Read())
                {
                    jobnos.Add(reader["JOBNO"].ToString());
                }
            }

            return jobnos;
        }

        /// <summary>
        /// Does nothing without a user database connection, leaving PRJ_USER_REST_TBLs as it was.
        /// </summary>
        public void Support_User_Table_Project_Retrieve(string jOBNO)
        {
            if (ConnDB_User == null) return;
            USER_REST_TBL.Support_User_Table_Project_Retrieve(ConnDB_User, jOBNO, PRJ_USER_REST_TBLs);
        }

        /// <summary>
        /// Loads a job's rules from the database into PRJ_REST_MAPP_TBLs. If the job has none
        /// there, it seeds the job from STD_REST_MAPP_TBLs, so the standard rules must already be
        /// loaded for that fallback to give anything.
        /// </summary>
        public void Support_Mapping_Table_Project_Retrieve(string jOBNO)
        {
            if (ConnDB_User == null) return;
            REST_MAPP_TBL.Support_Mapping_Table_Project_Retrieve(ConnDB_User, jOBNO, PRJ_REST_MAPP_TBLs);

            // Checked after the database read, so only jobs with no saved rules are reset to
            // standard; saved rules are never overwritten here.
            if (!PRJ_REST_MAPP_TBLs.Any(r => r.JOBNO == jOBNO))
            {
                REST_MAPP_TBL.ResetToStandard(PRJ_REST_MAPP_TBLs, STD_REST_MAPP_TBLs, jOBNO);
            }
        }

        public void Support_Mapping_Table_Project_Update(ref string errMsg)
        {
            // A null configured job is saved under "_".
            string jobno = config_SGen.JOBNO ?? "_";
            Support_Mapping_Table_Project_Update(jobno, ref errMsg);
        }

        /// <summary>
        /// Rewrites one job's rows in USER_REST_MAPP_TBL: deletes them, then inserts the job's
        /// current in-memory rules through a data adapter.
        /// </summary>
        public void Support_Mapping_Table_Project_Update(string jobno, ref string errMsg)
        {
            // Checks the connDB_User field, while the commands below use the ConnDB_User property.
            if (connDB_User == null) return;
            var sql = "Delete * From USER_REST_MAPP_TBL Where JOBNO = ?";

            // The delete runs at once and on its own, so if the later update fails, the job's old
            // rows are already gone.
            OleDbCommand del_cmd = new OleDbCommand(sql, ConnDB_User);
            del_cmd.Parameters.AddWithValue("@JOBNO", jobno ?? "");
            del_cmd.ExecuteNonQuery();

            // Filling the whole table supplies the column schema that the Rows[i]["..."]
            // assignments and the command builder depend on.
            sql = "Select * From USER_REST_MAPP_TBL";
            DataTable dataTable = new DataTable();
            OleDbDataAdapter dataAdopter = new OleDbDataAdapter();
            dataAdopter.SelectCommand = new OleDbCommand(sql, ConnDB_User);

            OleDbCommandBuilder commandBuilder = new OleDbCommandBuilder(dataAdopter);
            dataAdopter.Fill(dataTable);

            foreach (var r in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == jobno))
            {
                // New rows are in the Added state, so Update sends them as inserts through the
                // command builder's generated insert command.
                dataTable.Rows.Add();
                int i = dataTable.Rows.Count - 1;
                dataTable.Rows[i]["JOBNO"] = r.JOBNO;
                dataTable.Rows[i]["RULE_ID"] = r.RULE_ID.ToString();
                dataTable.Rows[i]["RULE_DESC"] = r.RULE_DESC;
                dataTable.Rows[i]["RULE_TYPE"] = r.RULE_TYPE;

                dataTable.Rows[i]["RULE_1"] = r.RULE_1;
                dataTable.Rows[i]["RULE_1TEXT"] = r.RULE_1TEXT;
                dataTable.Rows[i]["RULE_2"] = r.RULE_2;
                dataTable.Rows[i]["RULE_2TEXT"] = r.RULE_2TEXT;
                dataTable.Rows[i]["RULE_AND"] = r.RULE_AND;
                dataTable.Rows[i]["RULE_D_CLASSOPT"] = r.RULE_D_CLASSOPT;
                dataTable.Rows[i]["RULE_D_SIZE_OPT"] = r.RULE_D_SIZE_OPT;
                dataTable.Rows[i]["RULE_D_SIZE_COMP"] = r.RULE_D_SIZE_COMP;
                dataTable.Rows[i]["RULE_D_LEN_OPT"] = r.RULE_D_LEN_OPT;
                dataTable.Rows[i]["RULE_D_LEN_COMP"] = r.RULE_D_LEN_COMP;
                dataTable.Rows[i]["RULE_RUN_VS_DUMMY"] = r.RULE_RUN_VS_DUMMY;
                dataTable.Rows[i]["RULE_ISINCLUDESPAD"] = r.RULE_ISINCLUDESPAD;
                dataTable.Rows[i]["RULE_MUFORSPAD"] = r.RULE_MUFORSPAD;
            }

            // With no in-memory rules for the job, no update is sent, and the delete above leaves
            // the job with no rows in the database.
            if (PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == jobno).Count() > 0)
            {
                try
                {
                    dataAdopter.UpdateCommand = commandBuilder.GetUpdateCommand();
                    dataAdopter.Update(dataTable);
                }
                catch (Exception ex)
                {
                    // Only a RULE_TYPE_DESC or RULE_TYPE over 40 characters, or a
                    // RULE_RUN_VS_DUMMY over 255, produces this message. Any other failure
                    // reports the exception message.
                    if (PRJ_REST_MAPP_TBLs.Where(r => (r.JOBNO == jobno && r.RULE_TYPE_DESC.Length > 40) || r.RULE_TYPE.Length > 40 || r.RULE_RUN_VS_DUMMY.Length > 255).Count() > 0)
                    {
                        errMsg = "Sorry! the database format for user data saving has been changed.";
                        errMsg += "\r\n(Step-1) Close S-Gen#.";
                        errMsg += "\r\n(Step-2) Rename following file.";
                        errMsg += "\r\n         " + config_SGen.DFOLDER_MDB + "\\S-Gen_User.mdb";
                        errMsg += "\r\n(Step-3) Restart S-Gen# and try again.";
                        errMsg += "\r\n\r\nIf you see this message again, please consult S-Gen# admin.";
                        System.Diagnostics.Process.Start(config_SGen.DFOLDER_MDB);
                    }
                    else
                    {
                        errMsg = ex.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites one job's rows in USER_REST_TBL from the given list, matching a null jobno as
        /// "_". Before touching the table, it checks that long type strings fit the REST_TYPE_STR
        /// column.
        /// </summary>
        public void Support_User_Table_Project_Update(string jobno, List<USER_REST_TBL> uSER_REST_TBLs, ref string errMsg)
        {
            if (connDB_User == null) return;
            // The query is lazy, so each later use filters the list again as it stands at that
            // moment.
            var pRJ_USER_REST_TBLs = uSER_REST_TBLs.Where(r => r.JOBNO == (jobno ?? "_"));

            // Only a type string over 30 characters can fail a REST_TYPE_STR column that is still
            // 30 long. Then it returns with instructions and opens the database folder, before any
            // delete, so the saved rows stay as they were.
            if (pRJ_USER_REST_TBLs.Where(r => r.REST_TYPES_TODB.Length > 30).Count() > 0)
            {
                if (UserDB_Fix.GetLength_USER_REST_TBL_REST_TYPE_STR() == 30)
                {
                    errMsg = "Sorry! the database format for user data saving has been changed. So, data cannot be saved.";
                    errMsg += "\r\n(Step-1) Close S-Gen#.";
                    errMsg += "\r\n(Step-2) Increase the field size of [REST_TYPE_STR] of table [USER_REST_TBL]" +
                                             " to 255 and try again.";
                    errMsg += "\r\n\r\nThe MS Access DB is located at ";
                    errMsg += "\r\n" + Path.Combine(config_SGen.DFOLDER_MDB, "S-Gen_User.mdb");
                    errMsg += "\r\n\r\nOr contact stress lead.";
                    System.Diagnostics.Process.Start(config_SGen.DFOLDER_MDB);
                    return;
                }
            }

            // Here the delete parameter falls back to "_", matching the filter above, while the
            // mapping update falls back to an empty string.
            var sql = "Delete * From USER_REST_TBL Where JOBNO = ?";

            OleDbCommand del_cmd = new OleDbCommand(sql, ConnDB_User);
            del_cmd.Parameters.AddWithValue("@JOBNO", jobno ?? "_");
            del_cmd.ExecuteNonQuery();

            sql = "Select * From USER_REST_TBL";
            DataTable dataTable = new DataTable();
            OleDbDataAdapter dataAdopter = new OleDbDataAdapter();
            dataAdopter.SelectCommand = new OleDbCommand(sql, ConnDB_User);

            OleDbCommandBuilder commandBuilder = new OleDbCommandBuilder(dataAdopter);
            // Loads every existing row only to get the schema; inserts are made by the adapter for
            // the rows added below.
            dataAdopter.Fill(dataTable);

            foreach (var r in pRJ_USER_REST_TBLs)
            {
                dataTable.Rows.Add();
                int i = dataTable.Rows.Count - 1;
                dataTable.Rows[i]["JOBNO"] = r.JOBNO;
                dataTable.Rows[i]["REST_TAG"] = r.REST_TAG;
                dataTable.Rows[i]["REST_TYPE_STR"] = r.REST_TYPES_TODB;
                dataTable.Rows[i]["REST_GAP"] = r.REST_GAP;
                dataTable.Rows[i]["REST_MU"] = r.REST_MU;
                dataTable.Rows[i]["REST_D_PSIZE"] = r.REST_D_PSIZE;
                dataTable.Rows[i]["REST_D_LENGTH"] = r.REST_D_LENGTH;
                dataTable.Rows[i]["REST_D_CLASSOPT"] = r.REST_D_CLASSOPT;
            }

            // As with the mapping table, nothing is inserted when the job has no rows, so the
            // delete above leaves it empty.
            if (uSER_REST_TBLs.Where(r => r.JOBNO == (jobno ?? "_")).Count() > 0)
            {
                try
                {
                   dataAdopter.UpdateCommand = commandBuilder.GetUpdateCommand();
                    dataAdopter.Update(dataTable);
                }
                catch (Exception ex)
                {
                    // Update errors are passed back as the exception text, with no special
                    // handling for field length.
                    errMsg = ex.Message;
                }
            }
        }
    }
}
