/*
 * Handles two pieces of input work for the shared static grid state. GrdSupp_CellEdited runs when
 * an edit is committed in the support grid. It checks whether the edited field is allowed for the
 * row's support type and clears rejected or non-numeric entries. When the type changes, it resets
 * MU, GAP and the D fields to defaults, then updates the row's TYPE in gRD_SUPP_NOW and refreshes
 * the colouring. InCoOption_LINE copies each line's HP, T1–T9 and P1–P9 into the matching element
 * rows of sGen.CII_EL_TBLs, then replaces this job's USER_LINE_TBL rows with gRD_LINE_USER.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace S_Gen 
{
    public static partial class Grid_SGen
    {
        #region Support
        /// <summary>
        /// Reads the edited cell's editor and uses its text to decide the row's effective support
        /// type. Because the edit has not reached the row yet, gRD_SUPP_NOW[RowN].TYPE still holds
        /// the old type throughout, which the change detection below relies on.
        /// </summary>
        public static void GrdSupp_CellEdited(ref DataGrid grdSupp, DataGridCellEditEndingEventArgs e)
        {
            string TxtVal = "";
            string BindPath = "";
            int RowN = 0;
            int ColN = 0;

            string SUPP_Type = "";

            bool IS_Valid = true;

            // A cancelled edit (Escape) ends here, with no check and no change to the row.
            if (e.EditAction == DataGridEditAction.Commit)             // check if cell has edited
            {
                object Col0 = new object();
                // The column's DisplayIndex serves as the column number both for GetBindingPath
                // and for GetCell.
                if (e.Column is DataGridBoundColumn)                   // Support Grid Top Row Bound Column
                {
                    Col0 = e.Column as DataGridBoundColumn;
                    ColN = ((DataGridBoundColumn)Col0).DisplayIndex;
                }
                else                                                    // For Combo Box Column Display Index
                {
                    Col0 = e.Column as DataGridComboBoxColumn;
                    ColN = ((DataGridComboBoxColumn)Col0).DisplayIndex;
                }

                if (Col0 != null)
                {
                    // RowN indexes gRD_SUPP_NOW directly, so the grid rows and that list must be
                    // in the same order.
                    RowN = e.Row.GetIndex();

                    BindPath = Grid_SGen.GetBindingPath(grdSupp, ColN);

                    DataGridCell currentCell = GetCell(grdSupp, RowN, ColN);
                    // Records the last edited cell in shared static fields of Grid_SGen.
                    Grid_SGen.RowN_Supp = RowN;
                    Grid_SGen.ColN_Supp = ColN;


                    // During CellEditEnding the cell's Content is still its editing element. If it
                    // is neither a TextBox nor a ComboBox, TxtVal stays "".
                    if (currentCell.Content is TextBox)
                    {
                        TxtVal = (currentCell.Content as TextBox).Text.Trim();
                    }
                    else if (currentCell.Content is ComboBox)
                    {
                        TxtVal = (currentCell.Content as ComboBox).Text.Trim();
                    }

                    // If the TYPE column itself was edited, the entered text is the new type;
                    // otherwise the row's stored type applies. For example, choosing "LIM" in TYPE
                    // gives SUPP_Type "LIM" while the row still reads its old type.
                    if (BindPath == "TYPE")                                          // If SUPPORT TYPE has changed
                        SUPP_Type = TxtVal;
                    else
                        SUPP_Type = gRD_SUPP_NOW[RowN].TYPE;
                    
                    // Relevant Type only - Float Values 
                    // SPRING HANGER, FULL ANCHOR, NOT VALID, PICK-UP FOR OTHER
                    if ((SUPP_Type == "SPRING HANGER" || SUPP_Type == "FULL ANCHOR" || SUPP_Type == "NOT VALID" || SUPP_Type == "PICK-UP FOR OTHER" || SUPP_Type == "YROD" || SUPP_Type == "+YROD") && BindPath == "MU")
                    {
                        // MU is not accepted for these types, so for example an MU typed on a
                        // "FULL ANCHOR" row is cleared below.
                        IS_Valid = false;
                    }
                    // Valid Distance - Vertical up
                    if(EL_PRITERO.IsZUp)
                    {
                        if ((SUPP_Type == "+Z" || SUPP_Type == "Z" || SUPP_Type == "SLIDING PAD" || SUPP_Type == "SLIDING PAD FOR GUIDE" || SUPP_Type == "SLIDING PAD FOR LIM" || SUPP_Type == "SPRING HANGER" || SUPP_Type == "FULL ANCHOR" || SUPP_Type == "NOT VALID" || SUPP_Type == "PICK-UP FOR OTHER") && BindPath == "GAP")
                        {
                            IS_Valid = false;
                        }
                    }
                    else
                    {
                        if ((SUPP_Type == "+Y" || SUPP_Type == "Y" || SUPP_Type == "SLIDING PAD" || SUPP_Type == "SLIDING PAD FOR GUIDE" || SUPP_Type == "SLIDING PAD FOR LIM" || SUPP_Type == "SPRING HANGER" || SUPP_Type == "FULL ANCHOR" || SUPP_Type == "NOT VALID" || SUPP_Type == "PICK-UP FOR OTHER") && BindPath == "GAP")
                        {
                            IS_Valid = false;
                        }
                    }

                    // Relevant Type only - Extra Parameters
                    if (SUPP_Type != "BASE SUPPORT" && SUPP_Type != "HORIZONTAL DUMMY" && SUPP_Type != "HORIZONTAL TWO DUMMIES" && (BindPath == "DSIZE" || BindPath == "DLEN" || BindPath == "DPCLASS"))
                    {
                        // DSIZE, DLEN and DPCLASS are kept only for BASE SUPPORT, HORIZONTAL DUMMY
                        // and HORIZONTAL TWO DUMMIES; on any other type the entry is rejected.
                        IS_Valid = false;
                    }


                    if (IS_Valid == true)
                    {
                        // Only MU, GAP and DLEN are checked as numbers, and an empty value is
                        // allowed. Other accepted fields pass as typed.
                        switch (BindPath)
                        {
                            case "MU":
                            case "GAP":
                            case "DLEN":
                                if (TxtVal != "" && !TxtVal.IsNumeric())
                                {
                                    (currentCell.Content as TextBox).Text = "";       // Invalid entrys

                                    string sMessageBoxText = "Value should be numeric.";
                                    string sCaption = "Error";

                                    MessageBoxButton btnMessageBox = MessageBoxButton.OK;
                                    MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

                                    MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // DSIZE and DPCLASS are edited through combo boxes, so they are cleared by
                        // deselecting. Every other rejected field here is a text box and is
                        // emptied.
                        if (BindPath == "DSIZE" || BindPath == "DPCLASS")         // For Combo Box - revoke their Index as -1
                        {
                            (currentCell.Content as ComboBox).SelectedIndex = -1;
                        }
                        else
                        {
                            (currentCell.Content as TextBox).Text = "";       // Invalid entrys
                        }
                    }

                    // Grid Cell Edit affects on data
                    if (SUPP_Type != gRD_SUPP_NOW[RowN].TYPE)
                    {
                        // Reached only when the effective type differs from the stored one, which
                        // in practice means the TYPE column was changed. Types not listed, such as
                        // BASE SUPPORT, keep their current MU and GAP.
                        switch (SUPP_Type)         // CHANGED or ADD - Vertical Distance - Modified by Users value
                        {
                            case "SPRING HANGER":
                            case "FULL ANCHOR":
                            case "NOT VALID":
                            case "PICK-UP FOR OTHER":
                                gRD_SUPP_NOW[RowN].MU = "";
                                gRD_SUPP_NOW[RowN].GAP = "";
                                break;
                            case "YROD":        // -Y AXIS ROD 
                            case "+YROD":        // Axial                     
                                gRD_SUPP_NOW[RowN].MU = "";
                                // Rod types get no MU and a fixed GAP string, picked by whether
                                // the length unit is Unit_Ls.m.
                                gRD_SUPP_NOW[RowN].GAP = EL_PRITERO.UNIT_L == Unit_Ls.m ? "1000" : "39.4";
                                break;
                            case "+Y":
                            case "-Y":
                            case "Y":
                            case "RESTING(+Y) FOR RISER":
                                // With Y up, the Y types are vertical: they get DEFAULT_MU and no
                                // GAP. With Z up, they are horizontal and take the guide defaults.
                                // The Z cases below mirror this.
                                if (EL_PRITERO.IsZUp==false)                    // -Y Axis Y-axis up
                                {
                                    gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU;
                                    gRD_SUPP_NOW[RowN].GAP = "";
                                }
                                else                                // +Z Axis Z-Axis up
                                {
                                    gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU_GUIDE;
                                    gRD_SUPP_NOW[RowN].GAP = sGen.config_SGen.DEFAULT_GAP_GUIDE;
                                }
                                break;
                            case "ZROD":        // -Z AXIS ROD 
                            case "+ZROD":        // Axial 
                                gRD_SUPP_NOW[RowN].MU = "";
                                gRD_SUPP_NOW[RowN].GAP = EL_PRITERO.UNIT_L == Unit_Ls.m ? "1000" : "39.4";
                                break;
                            case "+Z":
                            case "-Z":
                            case "Z":
                            case "RESTING(+Z) FOR RISER":
                                if (EL_PRITERO.IsZUp==true)
                                {
                                    gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU;
                                    gRD_SUPP_NOW[RowN].GAP = "";
                                }
                                else
                                {
                                    gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU_GUIDE;
                                    gRD_SUPP_NOW[RowN].GAP = sGen.config_SGen.DEFAULT_GAP_GUIDE;
                                }
                                break;
                            case "SLIDING PAD":
                            case "SLIDING PAD FOR GUIDE":
                            case "SLIDING PAD FOR LIM":
                                gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU_SPL;
                                gRD_SUPP_NOW[RowN].GAP = "";
                                break;
                            case "GUIDE":
                            case "+X":
                            case "-X":
                            case "X":
                                gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU_GUIDE;
                                gRD_SUPP_NOW[RowN].GAP = sGen.config_SGen.DEFAULT_GAP_GUIDE;
                                break;
                            case "LIM":
                                gRD_SUPP_NOW[RowN].MU = sGen.config_SGen.DEFAULT_MU_LIM;
                                gRD_SUPP_NOW[RowN].GAP = sGen.config_SGen.DEFAULT_GAP_LIM;
                                break;
                        }

                        // BASE SUPPORT - DSIZE or DLEN is blank
                        if (SUPP_Type != "BASE SUPPORT" && SUPP_Type != "HORIZONTAL DUMMY" && SUPP_Type != "HORIZONTAL TWO DUMMIES")
                        {
                            // Leaving any of the three types that use D fields clears those
                            // fields, so stale sizes do not stay on other types.
                            gRD_SUPP_NOW[RowN].DLEN = "";
                            gRD_SUPP_NOW[RowN].DSIZE = "";
                            gRD_SUPP_NOW[RowN].DPCLASS = "";
                        }
                    }

                    // Grid Cell Edit affects on data
                    if (SUPP_Type != gRD_SUPP_NOW[RowN].TYPE)
                        gRD_SUPP_NOW[RowN].TYPE = SUPP_Type;


                    // Recolours the grid after every committed edit, whether or not a value was
                    // rejected, and keeps the result in the shared field Color_Updated_Supp.
                    Color_Updated_Supp = GrdSupp_Update_ColornUserVal(grdSupp);
                }
            }
        }
        #endregion Support

        #region LINE Input Certrite
        /// <summary>
        /// The element update always runs; the database save runs only when a user connection
        /// exists. gRD_LINE_NOW feeds the elements, while gRD_LINE_USER is what gets saved.
        /// </summary>
        public static void InCoOption_LINE()
        {
            ////// LINE ///////////////////////////////////////////////
            var gRD_LINE_sorted = from r in gRD_LINE_NOW select r;

            // The query above selects every row unchanged, so lines are visited in gRD_LINE_NOW's
            // own order.
            foreach (var r1 in gRD_LINE_sorted)
            {
                // An element matches a line when area and pipe spec are equal and its line number
                // equals the line's number after each '^' becomes '-'. For example, "10^A" matches
                // "10-A". Several elements may match one line and each gets the values. Lines with
                // no match change nothing, and unmatched elements keep their values.
                var cII_EL_TBL = from r in sGen.CII_EL_TBLs
                    where (r.EL_REF_AREA == r1.AREA &&
                        r.EL_REF_LINENO.Replace('^', '-') == r1.LINENO && 
                        r.EL_REF_PIPESPEC == r1.PIPESPEC)
                    select r;

                foreach (var r in cII_EL_TBL)
                {
                    r.EL_HP = r1.HP.Trim() == "" ? 0 : Convert.ToDouble(r1.HP.Trim());
                    r.EL_T1 = r1.T1.Trim() == "" ? 0 : Convert.ToDouble(r1.T1.Trim());
                    r.EL_T2 = r1.T2.Trim() == "" ? 0 : Convert.ToDouble(r1.T2.Trim());
                    r.EL_T3 = r1.T3.Trim() == "" ? 0 : Convert.ToDouble(r1.T3.Trim());
                    r.EL_T4 = r1.T4.Trim() == "" ? 0 : Convert.ToDouble(r1.T4.Trim());
                    r.EL_T5 = r1.T5.Trim() == "" ? 0 : Convert.ToDouble(r1.T5.Trim());
                    r.EL_T6 = r1.T6.Trim() == "" ? 0 : Convert.ToDouble(r1.T6.Trim());
                    r.EL_T7 = r1.T7.Trim() == "" ? 0 : Convert.ToDouble(r1.T7.Trim());
                    r.EL_T8 = r1.T8.Trim() == "" ? 0 : Convert.ToDouble(r1.T8.Trim());
                    r.EL_T9 = r1.T9.Trim() == "" ? 0 : Convert.ToDouble(r1.T9.Trim());

                    r.EL_P1 = r1.P1.Trim() == "" ? 0 : Convert.ToDouble(r1.P1.Trim());
                    r.EL_P2 = r1.P2.Trim() == "" ? 0 : Convert.ToDouble(r1.P2.Trim());
                    r.EL_P3 = r1.P3.Trim() == "" ? 0 : Convert.ToDouble(r1.P3.Trim());
                    r.EL_P4 = r1.P4.Trim() == "" ? 0 : Convert.ToDouble(r1.P4.Trim());
                    r.EL_P5 = r1.P5.Trim() == "" ? 0 : Convert.ToDouble(r1.P5.Trim());
                    r.EL_P6 = r1.P6.Trim() == "" ? 0 : Convert.ToDouble(r1.P6.Trim());
                    r.EL_P7 = r1.P7.Trim() == "" ? 0 : Convert.ToDouble(r1.P7.Trim());
                    r.EL_P8 = r1.P8.Trim() == "" ? 0 : Convert.ToDouble(r1.P8.Trim());
                    r.EL_P9 = r1.P9.Trim() == "" ? 0 : Convert.ToDouble(r1.P9.Trim());

                }
            }

            // USER_LINE_TBL Save
            if (sGen.ConnDB_User != null)
            {
                string gStrSQL = "";
                // OleDb binds "?" parameters by position, so the name "@JOBNO" below plays no part
                // in matching.
                gStrSQL = sGen.config_SGen.JOBNO == null ? "Delete * From USER_LINE_TBL Where JOBNO = ? Or JOBNO Is Null" : "Delete * From USER_LINE_TBL Where JOBNO = ?";

                OleDbCommand gcmdDB_User = new OleDbCommand(gStrSQL, sGen.ConnDB_User);
                gcmdDB_User.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                // The delete runs even when gRD_LINE_USER is empty, so an empty list clears this
                // job's saved lines.
                gcmdDB_User.ExecuteNonQuery();

                if (gRD_LINE_USER.Count > 0)
                {
                    // The whole table is loaded to give the DataTable its columns and the command
                    // builder its SELECT. The builder generates the INSERT used for the new rows.
                    gStrSQL = "Select * From USER_LINE_TBL";

                    DataTable grstDB_User = new DataTable();
                    OleDbDataAdapter gDataAdpt_DB_User = new OleDbDataAdapter();
                    gDataAdpt_DB_User.SelectCommand = new OleDbCommand(gStrSQL, sGen.ConnDB_User);
                    OleDbCommandBuilder ExDBCommandBld = new OleDbCommandBuilder(gDataAdpt_DB_User);

                    gDataAdpt_DB_User.Fill(grstDB_User);


                    var gRD_LINE_USER_sorted = from r in gRD_LINE_USER select r;

                    foreach (var r in gRD_LINE_USER_sorted)
                    {
                        // Each added row is in the Added state, so Update inserts it. Loaded rows
                        // stay Unchanged and are not written. Column names below must exist in
                        // USER_LINE_TBL or the indexer throws.
                        grstDB_User.Rows.Add();
                        int ii = grstDB_User.Rows.Count - 1;

                        // JOBNO is written as it is here; with a null JOBNO the delete above
                        // takes the rows whose JOBNO is "" or null.
                        grstDB_User.Rows[ii]["JOBNO"] = sGen.config_SGen.JOBNO;

                        // Area, line number and pipe spec are trimmed; HP, T and P values are
                        // stored as the raw strings.
                        grstDB_User.Rows[ii]["LINE_AREA"] = r.AREA.Trim();
                        grstDB_User.Rows[ii]["LINE_LINENO"] = r.LINENO.Trim();
                        grstDB_User.Rows[ii]["LINE_PIPESPEC"] = r.PIPESPEC.Trim();
                        grstDB_User.Rows[ii]["LINE_HP"] = r.HP;
                        grstDB_User.Rows[ii]["LINE_T1"] = r.T1;

                        grstDB_User.Rows[ii]["LINE_T2"] = r.T2;
                        grstDB_User.Rows[ii]["LINE_T3"] = r.T3;
                        grstDB_User.Rows[ii]["LINE_T4"] = r.T4;
                        grstDB_User.Rows[ii]["LINE_T5"] = r.T5;
                        grstDB_User.Rows[ii]["LINE_T6"] = r.T6;

                        grstDB_User.Rows[ii]["LINE_T7"] = r.T7;
                        grstDB_User.Rows[ii]["LINE_T8"] = r.T8;
                        grstDB_User.Rows[ii]["LINE_T9"] = r.T9;
                        grstDB_User.Rows[ii]["LINE_P1"] = r.P1;
                        grstDB_User.Rows[ii]["LINE_P2"] = r.P2;

                        grstDB_User.Rows[ii]["LINE_P3"] = r.P3;
                        grstDB_User.Rows[ii]["LINE_P4"] = r.P4;
                        grstDB_User.Rows[ii]["LINE_P5"] = r.P5;
                        grstDB_User.Rows[ii]["LINE_P6"] = r.P6;
                        grstDB_User.Rows[ii]["LINE_P7"] = r.P7;

                        grstDB_User.Rows[ii]["LINE_P8"] = r.P8;
                        grstDB_User.Rows[ii]["LINE_P9"] = r.P9;
                    }

                    gDataAdpt_DB_User.UpdateCommand = ExDBCommandBld.GetUpdateCommand();
                    // Inserts the new rows. Together with the delete above, this replaces the
                    // job's saved lines with gRD_LINE_USER.
                    gDataAdpt_DB_User.Update(grstDB_User);
                }
            }
            ///////////////////////////////////////////////////////////////////////////
        }
        #endregion LINE Input Certrite
    }
}
