/*
 * Colours the cells of a support grid by comparing what is on screen with a base list of support
 * records, and keeps a user list holding only the values that differ from that base, keyed by each
 * row's tag. The colouring pass reads rows by index, so the shared static lists gRD_SUPP_NOW,
 * gRD_SUPP_BASE and gRD_SUPP_USER must line up with grid row order. A line-grid edit handler
 * checks that a committed value is numeric, records the edited position in shared static fields
 * and reruns the line grid's colouring pass.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Returns false, changing nothing, while the grid's cells are not yet available or a row
        /// lacks a first-column value. Otherwise it colours every data cell, updates the user list
        /// and returns true. Row i is matched to gRD_SUPP_BASE[i] and to the gRD_SUPP_NOW record
        /// whose ID is i.
        /// </summary>
        public static bool GrdSupp_Update_ColornUserVal(DataGrid grdSupp)
        {
            string strTAG = "", str, sBASE, sNOW, strBASE;
            DataGridCell CDG;
            int iRow = 0, iCol = 0;
            bool AreSame = false;

            // The bottom-right cell is fetched as a check that the grid has produced its cells;
            // null means the pass cannot run yet.
            CDG = GetCell(grdSupp, grdSupp.Items.Count - 1, grdSupp.Columns.Count - 1);
            if (CDG == null) { return false; }

            // Every row must show non-empty TextBlock text in column 0; one blank or non-TextBlock
            // cell stops the whole pass.
            for (iRow = 0; iRow < grdSupp.Items.Count; iRow++)
            {
                CDG = GetCell(grdSupp, iRow, 0);
                if (CDG != null && CDG.Content is TextBlock)
                {
                    if ((CDG.Content as TextBlock).Text.Trim() == "") return false;
                }
                else
                {
                    return false;
                }
            }

            strTAG = "";
            str = "";
            string[] BindingName = new string[grdSupp.Columns.Count];
            // Binding paths are collected once so each column can be read from and written to a
            // record by property name.
            for (iCol = 0; iCol < grdSupp.Columns.Count; iCol++)
            {
                BindingName[iCol] = GetBindingPath(grdSupp, iCol);
            }


            for (iRow = 0; iRow < grdSupp.Items.Count; iRow++)
            {
                // The tag from the current-state record is the key under which this row's user
                // overrides are found and stored.
                var TD = gRD_SUPP_NOW.Where(r => r.ID == iRow).FirstOrDefault();
                strTAG = TD.TAG;
                for (iCol = 1; iCol < grdSupp.Columns.Count; iCol++)
                {
                    CDG = GetCell(grdSupp, iRow, iCol);
                    // A cell shows a TextBlock when not editing and a TextBox or ComboBox when its
                    // editor is in place, so all three are read.
                    if (CDG.Content is TextBlock)
                    {
                        sNOW = (CDG.Content as TextBlock).Text.Trim();
                    }
                    else if (CDG.Content is TextBox)
                    {
                        sNOW = (CDG.Content as TextBox).Text.Trim();
                    }
                    else
                    {
                        sNOW = (CDG.Content as ComboBox).Text.Trim();
                    }

                    // The type from column 1 is kept in str for the rest of the row, so column 1
                    // must be read before the others.
                    if (iCol == 1) str = sNOW;

                    // When the row's type equals the base type, values are compared field by field
                    // with the base; otherwise every column counts as user-changed.
                    AreSame = gRD_SUPP_BASE[iRow].TYPE == str;
                    if (AreSame)
                    {
                        if (sNOW != "")
                        {
                            sBASE = gRD_SUPP_BASE[iRow].GetValuebyName(BindingName[iCol]).Trim();
                            // A value equal to the base is shown light sky blue and its stored
                            // override is cleared, so the user list holds only differences.
                            if (sNOW == sBASE)
                            {
                                CDG.Background = Brushes.LightSkyBlue;

                                var FinC1 = gRD_SUPP_USER.Where(r => r.TAG == strTAG).FirstOrDefault();
                                if (FinC1 != null)
                                {
                                    FinC1.SetValuebyName(BindingName[iCol], "");
                                }
                            }
                            else
                            {
                                // A differing value is shown light salmon and written into the
                                // row's user record, which is created on first need.
                                CDG.Background = Brushes.LightSalmon;
                                var FinC1 = gRD_SUPP_USER.Where(r => r.TAG == strTAG).FirstOrDefault();
                                if (FinC1 != null)
                                {
                                    strBASE = FinC1.GetValuebyName(BindingName[iCol]).Trim();
                                    if (sNOW != strBASE)
                                    {
                                        FinC1.SetValuebyName(BindingName[iCol], sNOW);
                                    }
                                }
                                else
                                {
                                    int ID = 0;
                                    // New user records get one more than the highest existing ID,
                                    // or 0 for an empty list; for IDs 0 and 3 the new ID is 4.
                                    if (gRD_SUPP_USER.Count > 0) ID = gRD_SUPP_USER.Max(r => r.ID) + 1;
                                    gRD_SUPP_USER.Add(new GRD_SUPP()
                                    {
                                        ID = ID,
                                        TAG = strTAG,
                                    });
                                    gRD_SUPP_USER[gRD_SUPP_USER.Count - 1].SetValuebyName(BindingName[iCol], sNOW);
                                }
                            }
                        }
                        else
                        {
                            // An empty value on an unchanged type is shown white and any stored
                            // override for that field is cleared.
                            CDG.Background = Brushes.White;
                            var FinC1 = gRD_SUPP_USER.Where(r => r.TAG == strTAG).FirstOrDefault();
                            if (FinC1 != null)
                            {
                                FinC1.SetValuebyName(BindingName[iCol], "");
                            }
                        }
                    }
                    else
                    {
                        // With a changed type every column, empty ones included, is salmon and its
                        // current text is stored, so an emptied field becomes an empty override.
                        CDG.Background = Brushes.LightSalmon;
                        var FindC = gRD_SUPP_USER.Where(r => r.TAG == strTAG).FirstOrDefault();
                        if (FindC != null)
                        {
                            strBASE = FindC.GetValuebyName(BindingName[iCol]).Trim();
                            if (sNOW != strBASE)
                            {
                                FindC.SetValuebyName(BindingName[iCol], sNOW);
                            }
                        }
                        else
                        {
                            int ID = 0;
                            if (gRD_SUPP_USER.Count > 0) ID = gRD_SUPP_USER.Max(r => r.ID) + 1;
                            gRD_SUPP_USER.Add(new GRD_SUPP()
                            {
                                ID = ID,
                                TAG = strTAG,
                            });
                            gRD_SUPP_USER[gRD_SUPP_USER.Count - 1].SetValuebyName(BindingName[iCol], sNOW);
                        }
                    }
                }

                // Cells that do not apply to the row's type are painted gray, overwriting the
                // colour set above; column 2 is grayed for the listed types.
                if (str == "SPRING HANGER" | str == "FULL ANCHOR" | str == "NOT VALID" | str == "PICK-UP FOR OTHER" | str == "XSNB" | str == "YSNB" | str == "ZSNB"
                    | str == "XROD" | str == "YROD" | str == "ZROD" | str == "+XROD" | str == "+YROD" | str == "+ZROD" | str == "-XROD" | str == "-YROD" | str == "-ZROD")
                {
                    GetCell(grdSupp, iRow, 2).Background = Brushes.Gray;
                }

                // Column 3 is grayed for a type list that depends on the vertical axis: Z types
                // when EL_PRITERO.IsZUp is set, Y types otherwise.
                if (EL_PRITERO.IsZUp)
                {
                    if (str == "+Z" | str == "Z" | str == "-Z"
                        | str == "SLIDING PAD" | str == "SLIDING PAD FOR GUIDE" | str == "SLIDING PAD FOR LIM"
                        | str == "SPRING HANGER" | str == "FULL ANCHOR" | str == "NOT VALID" | str == "PICK-UP FOR OTHER"
                        | str == "BASE SUPPORT" | str == "HORIZONTAL DUMMY" | str == "HORIZONTAL TWO DUMMIES"
                        | str == "RESTING(+Z) FOR RISER"
                        | str == "XSNB" | str == "YSNB" | str == "ZSNB")
                    {
                        GetCell(grdSupp, iRow, 3).Background = Brushes.Gray;
                    }
                }
                else
                {
                    if (str == "+Y" | str == "Y" | str == "-Y"
                        | str == "SLIDING PAD" | str == "SLIDING PAD FOR GUIDE" | str == "SLIDING PAD FOR LIM"
                        | str == "SPRING HANGER" | str == "FULL ANCHOR" | str == "NOT VALID" | str == "PICK-UP FOR OTHER"
                        | str == "BASE SUPPORT" | str == "HORIZONTAL DUMMY" | str == "HORIZONTAL TWO DUMMIES"
                        | str == "RESTING(+Y) FOR RISER"
                        | str == "XSNB" | str == "YSNB" | str == "ZSNB")
                    {
                        GetCell(grdSupp, iRow, 3).Background = Brushes.Gray;
                    }
                }

                // Columns 4 to 6 are grayed for every type except these three.
                if (
                    str != "BASE SUPPORT"
                    && str != "HORIZONTAL DUMMY"
                    && str != "HORIZONTAL TWO DUMMIES"
                    )
                {
                    GetCell(grdSupp, iRow, 4).Background = Brushes.Gray;
                    GetCell(grdSupp, iRow, 5).Background = Brushes.Gray;
                    GetCell(grdSupp, iRow, 6).Background = Brushes.Gray;
                }
            }

            if (gRD_SUPP_USER.Count > 0)
            {
                // A user record whose six fields are all null or empty holds no overrides after
                // the clears above and is dropped.
                gRD_SUPP_USER.RemoveAll(r => string.IsNullOrEmpty(r.TYPE) && string.IsNullOrEmpty(r.MU) && string.IsNullOrEmpty(r.GAP) && string.IsNullOrEmpty(r.DSIZE) && string.IsNullOrEmpty(r.DLEN) && string.IsNullOrEmpty(r.DPCLASS));
            }
            return true;
        }



        /// <summary>
        /// Cancelled edits and columns that are not bound columns are ignored.
        /// </summary>
        public static void GrdLine_CellEdited(ref DataGrid grdLine, DataGridCellEditEndingEventArgs e)
        {
            string sNum = "";
            string str_Area = "", str_LineNo = "", str_PipeSpec = "";
            string strcolname = ""; int i = 0, j = 0;
            int iRow = 0;
            DataGridCell CDG;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (e.Column is DataGridBoundColumn column)
                {
                    strcolname = ((column.Binding as System.Windows.Data.Binding).Path.Path);
                    // The edited column's index is found by matching binding paths; if none
                    // matches, i stays 0.
                    for (j = 0; j < grdLine.Columns.Count; j++)
                    {
                        if (strcolname == GetBindingPath(grdLine, j))
                        {
                            i = j;
                            break;
                        }
                    }

                    iRow = e.Row.GetIndex();
                    CDG = GetCell(grdLine, iRow, i);
                    // RowN_Line and ColN_Line are shared static fields holding the position of the
                    // last committed edit.
                    RowN_Line = iRow; ColN_Line = i;

                    // During the commit the cell's content is the TextBox editor, so its text is
                    // the value being entered.
                    sNum = (CDG.Content as TextBox).Text.Trim();
                    str_Area = gRD_LINE_NOW[iRow].AREA;
                    str_LineNo = gRD_LINE_NOW[iRow].LINENO;
                    str_PipeSpec = gRD_LINE_NOW[iRow].PIPESPEC;
                    // An empty value is allowed; a non-numeric one is blanked in the editor, a
                    // warning is shown, and the method returns before recolouring.
                    if (sNum != "" && !sNum.IsNumeric())
                    {
                        (CDG.Content as TextBox).Text = "";
                        MessageBox.Show("Value should be numeric.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // After a valid edit the line grid's colouring pass is rerun and its result
                    // stored in Color_Updated_Line.
                    Color_Updated_Line = GrdLine_Update_ColornUserVal(grdLine);
                }
            }
        }



    }
}
