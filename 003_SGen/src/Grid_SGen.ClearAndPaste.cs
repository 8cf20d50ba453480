/*
 * Restores, pastes and copies cell values in four DataGrids (line, pipe, RB and support), and
 * recolours the line grid against its base values. Each grid's rows are backed by a _NOW list that
 * is indexed directly by the row item's ID. Clearing copies values back from the matching _BASE
 * list. Pasting reads tab- and newline-separated clipboard text and tiles it over the selection,
 * starting at the first selected cell. Every edit stores that anchor cell in the grid's
 * RowN_/ColN_ fields, sets its Color_Updated_ flag to false and refreshes the items, while
 * GrdLine_Update_ColornUserVal keeps gRD_LINE_USER in step with the cells that differ from base.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Puts each selected cell back to its base value by reading and writing the property named
        /// by the column's binding path. The row item's ID indexes both gRD_RB_NOW and gRD_RB_BASE,
        /// so each ID must equal the row's position in both lists.
        /// </summary>
        public static void GrdRB_Clear(DataGrid grdRB)
        {
            int i = 0;
            int j = 0;

            for (int ic = 0; ic < grdRB.SelectedCells.Count; ic++)
            {
                i = (grdRB.SelectedCells[ic].Item as GRD_RB).ID;
                j = grdRB.SelectedCells[ic].Column.DisplayIndex;

                string temp_Col = GetBindingPath(grdRB, j);
                gRD_RB_NOW[i].SetValuebyName(temp_Col, gRD_RB_BASE[i].GetValuebyName(temp_Col));

                // Only the first selected cell is stored as the current row and column; later
                // cells in the loop do not move it.
                if (ic == 0) { RowN_RB = i; ColN_RB = j; }
            }

            // The flag reset and the refresh run only when at least one cell was restored, so an
            // empty selection leaves the grid untouched.
            if (grdRB.SelectedCells.Count > 0)
            {
                Color_Updated_RB = false;
                grdRB.Items.Refresh();
            }
        }

        /// <summary>
        /// Works like GrdRB_Clear on the support lists, with one extra rule for the TYPE column.
        /// </summary>
        public static void GrdSupp_Clear(DataGrid grdSupp)
        {
            int i = 0;
            int j = 0;

            for (int ic = 0; ic < grdSupp.SelectedCells.Count; ic++)
            {
                i = (grdSupp.SelectedCells[ic].Item as GRD_SUPP).ID;
                j = grdSupp.SelectedCells[ic].Column.DisplayIndex;

                string temp_Col = GetBindingPath(grdSupp, j);
                gRD_SUPP_NOW[i].SetValuebyName(temp_Col, gRD_SUPP_BASE[i].GetValuebyName(temp_Col));
                // GrdSupp_Paste blanks MU, GAP, DSIZE, DLEN and DPCLASS according to TYPE.
                // Restoring TYPE therefore restores these five fields too, so the row returns to a
                // consistent base state.
                if (temp_Col == "TYPE")
                {
                    gRD_SUPP_NOW[i].SetValuebyName("MU", gRD_SUPP_BASE[i].GetValuebyName("MU"));
                    gRD_SUPP_NOW[i].SetValuebyName("GAP", gRD_SUPP_BASE[i].GetValuebyName("GAP"));
                    gRD_SUPP_NOW[i].SetValuebyName("DSIZE", gRD_SUPP_BASE[i].GetValuebyName("DSIZE"));
                    gRD_SUPP_NOW[i].SetValuebyName("DLEN", gRD_SUPP_BASE[i].GetValuebyName("DLEN"));
                    gRD_SUPP_NOW[i].SetValuebyName("DPCLASS", gRD_SUPP_BASE[i].GetValuebyName("DPCLASS"));
                }
                if (ic == 0) { RowN_Supp = i; ColN_Supp = j; }
            }

            if (grdSupp.SelectedCells.Count > 0)
            {
                Color_Updated_Supp = false;
                // Any exception from the refresh is discarded, so the clear still finishes and the
                // flag stays false.
                try { grdSupp.Items.Refresh(); }
                catch { }
            }
        }

        /// <summary>
        /// Pastes clipboard text into the line grid starting at the first selected cell. Each value
        /// is written only if it is numeric; any other value blanks the cell and sets errMsg.
        /// </summary>
        public static void GrdLine_Paste(DataGrid grdLine, ref string errMsg)
        {
            int i = 0;
            int j = 0;
            int crd = 0;
            int prd = 0;
            int selnc = 0;
            int copnc = 0;
            int selrc = 0;
            int coprc = 0;
            List<int> ColNos = new List<int>();
            List<string> colNames = new List<string>();

            // Data to paste
            string txtData = (string)Clipboard.GetData(DataFormats.Text);
            // Splits the text into rows on '\n' and cells on '\t', strips a trailing '\r' from
            // each cell and drops rows whose cells are all empty. For example, "1\t2\r\n3\t4\r\n"
            // gives [["1","2"],["3","4"]], and the empty string after the last newline is removed.
            string[][] cells = ((string)Clipboard.GetData(DataFormats.Text)).Split('\n').
                                            Select(row => row.Split('\t').
                                            Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray()).
                                            Where(a => a.Any(b => b.Length > 0)).ToArray();
            // copnc is the number of pasted rows, and coprc is the cell count of the first pasted
            // row.
            copnc = cells.Length;
            coprc = cells[0].Length;

            // The first entry of SelectedCells is the anchor. Its item ID is the starting row
            // index, and its DisplayIndex is the starting column.
            int SelRow = (grdLine.SelectedCells[0].Item as GRD_LINE).ID;
            int SelCol = grdLine.SelectedCells[0].Column.DisplayIndex;
            RowN_Line = SelRow;
            ColN_Line = SelCol;

            // Find selected column count
            for (i = 0; i < grdLine.SelectedCells.Count; i++)
            {
                // Collects the distinct columns in the selection. Dividing the cell count by them
                // assumes a rectangular selection: 6 cells over 3 columns gives selrc = 2 rows and
                // selnc = 3 columns.
                if (!ColNos.Contains(grdLine.SelectedCells[i].Column.DisplayIndex))
                {
                    ColNos.Add(grdLine.SelectedCells[i].Column.DisplayIndex);
                }
            }
            selrc = grdLine.SelectedCells.Count / ColNos.Count;
            selnc = ColNos.Count;

            // Column Names
            for (j = SelCol; j < System.Math.Min(grdLine.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
            {
                // The target width is the larger of the selection and the clipboard widths, capped
                // at the grid's last column. With SelCol = 2, selnc = 1, coprc = 3 and 10 columns,
                // names are read for columns 2, 3 and 4, and colNames is indexed by j - SelCol.
                colNames.Add(GetBindingPath(grdLine, j));
            }

            // Loop in Rows
            for (i = SelRow; i < System.Math.Min(grdLine.Items.Count, System.Math.Max(SelRow + selrc, SelRow + copnc)); i++)
            {
                // Repeats the clipboard rows over a taller target, because the row offset below
                // copnc is the same as offset % copnc. With copnc = 2 and a 5-row selection from
                // row 4, rows 4 to 8 take clipboard rows 0, 1, 0, 1, 0, and the loop stops at the
                // grid's last item.
                if (copnc == 1) crd = 0;
                else crd = i - SelRow < copnc ? i - SelRow : (i - SelRow) % copnc;

                string[] cols = cells[crd];

                // Loop in Columns
                for (j = SelCol; j < System.Math.Min(grdLine.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
                {
                    // The same repetition across columns: a single clipboard column (coprc = 1)
                    // fills every target column, and otherwise the column offset wraps modulo
                    // coprc.
                    if (coprc == 1) prd = 0;
                    else prd = j - SelCol < coprc ? j - SelCol : (j - SelCol) % coprc;

                    // The test uses the trimmed text, but the untrimmed cell is stored. errMsg is
                    // written only on failure, so the caller's previous value survives a paste in
                    // which every value is numeric.
                    if (cols[prd].Trim().IsNumeric())
                    {
                        gRD_LINE_NOW[i].SetValuebyName(colNames[j - SelCol], cols[prd]);
                    }
                    else
                    {
                        gRD_LINE_NOW[i].SetValuebyName(colNames[j - SelCol], "");
                        errMsg = "Value should be numeric.";
                    }
                }
            }

            // Marks the line grid's colours as not updated and refreshes it so the pasted values
            // show.
            Color_Updated_Line = false;
            grdLine.Items.Refresh();
        }

        /// <summary>
        /// Pastes into the pipe grid with the same parsing and tiling as GrdLine_Paste. There is no
        /// numeric check, and values in certain rows are reformatted.
        /// </summary>
        public static void GrdPipe_Paste(DataGrid grdPipe, ref string errMsg)
        {
            int i = 0;
            int j = 0;
            int crd = 0;
            int prd = 0;
            int selnc = 0;
            int copnc = 0;
            int selrc = 0;
            int coprc = 0;
            List<int> ColNos = new List<int>();
            List<string> colNames = new List<string>();

            // Data to paste
            string txtData = (string)Clipboard.GetData(DataFormats.Text);
            string[][] cells = ((string)Clipboard.GetData(DataFormats.Text)).Split('\n').
                                            Select(row => row.Split('\t').
                                            Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray()).
                                            Where(a => a.Any(b => b.Length > 0)).ToArray();
            copnc = cells.Length;
            coprc = cells[0].Length;

            int SelRow = (grdPipe.SelectedCells[0].Item as GRD_PIPE).ID;
            int SelCol = grdPipe.SelectedCells[0].Column.DisplayIndex;
            RowN_Pipe = SelRow;
            ColN_Pipe = SelCol;

            // Find selected column count
            for (i = 0; i < grdPipe.SelectedCells.Count; i++)
            {
                if (!ColNos.Contains(grdPipe.SelectedCells[i].Column.DisplayIndex))
                {
                    ColNos.Add(grdPipe.SelectedCells[i].Column.DisplayIndex);
                }
            }
            selrc = grdPipe.SelectedCells.Count / ColNos.Count;
            selnc = ColNos.Count;

            // Column Names
            for (j = SelCol; j < System.Math.Min(grdPipe.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
            {
                colNames.Add(GetBindingPath(grdPipe, j));
            }

            // Loop in Rows
            string val;
            for (i = SelRow; i < System.Math.Min(grdPipe.Items.Count, System.Math.Max(SelRow + selrc, SelRow + copnc)); i++)
            {
                if (copnc == 1) crd = 0;
                else crd = i - SelRow < copnc ? i - SelRow : (i - SelRow) % copnc;

                string[] cols = cells[crd];

                // Loop in Columns
                for (j = SelCol; j < System.Math.Min(grdPipe.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
                {
                    if (coprc == 1) prd = 0;
                    else prd = j - SelCol < coprc ? j - SelCol : (j - SelCol) % coprc;

                    // Values are trimmed before they are stored, unlike in the line and RB pastes.
                    val = cols[prd].Trim();
                    // i is the absolute row index, so grid rows 1, 7, 13 and so on are
                    // reformatted. The NPS argument comes from the column's binding path with
                    // "PIPE_" removed and passed through PSize_NPS, together with the configured
                    // UNITS_CII setting.
                    if (i % 6 == 1)
                    {
                        string nps = colNames[j - SelCol].Replace("PIPE_", "").PSize_NPS();
                        val = MyFunctions.ShowSchNThk(val, nps, sGen.config_SGen.UNITS_CII);
                    }

                    gRD_PIPE_NOW[i].SetValuebyName(colNames[j - SelCol], val);
                }
            }

            Color_Updated_Pipe = false;
            grdPipe.Items.Refresh();
        }

        /// <summary>
        /// Same flow as GrdLine_Paste on the RB lists: numeric values are stored untrimmed, and any
        /// other value blanks the cell and sets errMsg.
        /// </summary>
        public static void GrdRB_Paste(DataGrid grdRB, ref string errMsg)
        {
            int i = 0;
            int j = 0;
            int crd = 0;
            int prd = 0;
            int selnc = 0;
            int copnc = 0;
            int selrc = 0;
            int coprc = 0;
            List<int> ColNos = new List<int>();
            List<string> colNames = new List<string>();

            // Data to paste
            string txtData = (string)Clipboard.GetData(DataFormats.Text);
            string[][] cells = ((string)Clipboard.GetData(DataFormats.Text)).Split('\n').
                                            Select(row => row.Split('\t').
                                            Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray()).
                                            Where(a => a.Any(b => b.Length > 0)).ToArray();
            copnc = cells.Length;
            coprc = cells[0].Length;

            int SelRow = (grdRB.SelectedCells[0].Item as GRD_RB).ID;
            int SelCol = grdRB.SelectedCells[0].Column.DisplayIndex;
            RowN_RB = SelRow;
            ColN_RB = SelCol;

            // Find selected column count
            for (i = 0; i < grdRB.SelectedCells.Count; i++)
            {
                if (!ColNos.Contains(grdRB.SelectedCells[i].Column.DisplayIndex))
                {
                    ColNos.Add(grdRB.SelectedCells[i].Column.DisplayIndex);
                }
            }
            selrc = grdRB.SelectedCells.Count / ColNos.Count;
            selnc = ColNos.Count;

            // Column Names
            for (j = SelCol; j < System.Math.Min(grdRB.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
            {
                colNames.Add(GetBindingPath(grdRB, j));
            }

            // Loop in Rows
            for (i = SelRow; i < System.Math.Min(grdRB.Items.Count, System.Math.Max(SelRow + selrc, SelRow + copnc)); i++)
            {
                if (copnc == 1) crd = 0;
                else crd = i - SelRow < copnc ? i - SelRow : (i - SelRow) % copnc;

                string[] cols = cells[crd];

                // Loop in Columns
                for (j = SelCol; j < System.Math.Min(grdRB.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
                {
                    if (coprc == 1) prd = 0;
                    else prd = j - SelCol < coprc ? j - SelCol : (j - SelCol) % coprc;

                    if (cols[prd].Trim().IsNumeric())
                    {
                        gRD_RB_NOW[i].SetValuebyName(colNames[j - SelCol], cols[prd]);
                    }
                    else
                    {
                        gRD_RB_NOW[i].SetValuebyName(colNames[j - SelCol], "");
                        errMsg = "Value should be numeric.";
                    }
                }
            }

            Color_Updated_RB = false;
            grdRB.Items.Refresh();
        }

        /// <summary>
        /// Pastes into the support grid without validation, storing the raw cell text. After each
        /// row is filled, fields that do not apply to the row's TYPE are blanked.
        /// </summary>
        public static void GrdSupp_Paste(DataGrid grdSupp, ref string errMsg)
        {
            int i = 0;
            int j = 0;
            int crd = 0;
            int prd = 0;
            int selnc = 0;
            int copnc = 0;
            int selrc = 0;
            int coprc = 0;
            List<int> ColNos = new List<int>();
            List<string> colNames = new List<string>();

            // Data to paste
            string txtData = (string)Clipboard.GetData(DataFormats.Text);
            string[][] cells = ((string)Clipboard.GetData(DataFormats.Text)).Split('\n').
                                            Select(row => row.Split('\t').
                                            Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray()).
                                            Where(a => a.Any(b => b.Length > 0)).ToArray();
            copnc = cells.Length;
            coprc = cells[0].Length;

            int SelRow = (grdSupp.SelectedCells[0].Item as GRD_SUPP).ID;
            int SelCol = grdSupp.SelectedCells[0].Column.DisplayIndex;
            RowN_Supp = SelRow;
            ColN_Supp = SelCol;

            // Find selected column count
            for (i = 0; i < grdSupp.SelectedCells.Count; i++)
            {
                if (!ColNos.Contains(grdSupp.SelectedCells[i].Column.DisplayIndex))
                {
                    ColNos.Add(grdSupp.SelectedCells[i].Column.DisplayIndex);
                }
            }
            selrc = grdSupp.SelectedCells.Count / ColNos.Count;
            selnc = ColNos.Count;

            // Column Names
            for (j = SelCol; j < System.Math.Min(grdSupp.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
            {
                colNames.Add(GetBindingPath(grdSupp, j));
            }

            // Loop in Rows
            for (i = SelRow; i < System.Math.Min(grdSupp.Items.Count, System.Math.Max(SelRow + selrc, SelRow + copnc)); i++)
            {
                if (copnc == 1) crd = 0;
                else crd = i - SelRow < copnc ? i - SelRow : (i - SelRow) % copnc;

                // The row's clipboard data is chosen once, and the TYPE-based blanking below runs
                // after all columns of that row are written.
                string[] cols = cells[crd];

                // Loop in Columns
                for (j = SelCol; j < System.Math.Min(grdSupp.Columns.Count, System.Math.Max(SelCol + selnc, SelCol + coprc)); j++)
                {
                    if (coprc == 1) prd = 0;
                    else prd = j - SelCol < coprc ? j - SelCol : (j - SelCol) % coprc;

                    gRD_SUPP_NOW[i].SetValuebyName(colNames[j - SelCol], cols[prd]);
                }

                // The switch runs after the column loop, so it sees the TYPE value just pasted, or
                // the existing one if the TYPE column was outside the paste.
                switch (gRD_SUPP_NOW[i].TYPE)
                {
                    // These three types keep none of the five dependent fields.
                    case "NOT VALID":
                    case "PICK-UP FOR OTHER":
                    case "FULL ANCHOR":
                        {
                            gRD_SUPP_NOW[i].MU = "";
                            gRD_SUPP_NOW[i].GAP = "";
                            gRD_SUPP_NOW[i].DSIZE = "";
                            gRD_SUPP_NOW[i].DLEN = "";
                            gRD_SUPP_NOW[i].DPCLASS = "";
                            break;
                        }
                    // The sliding pad types keep only MU.
                    case "SLIDING PAD":
                    case "SLIDING PAD FOR GUIDE":
                    case "SLIDING PAD FOR LIM":
                        {
                            gRD_SUPP_NOW[i].GAP = "";
                            gRD_SUPP_NOW[i].DSIZE = "";
                            gRD_SUPP_NOW[i].DLEN = "";
                            gRD_SUPP_NOW[i].DPCLASS = "";
                            break;
                        }
                    case "+Y":
                    case "Y":
                        {
                            // Y keeps GAP only when EL_PRITERO.IsZUp is true. The Z case below is
                            // the mirror and keeps GAP only when IsZUp is false. MU is kept in
                            // both branches.
                            if (!EL_PRITERO.IsZUp)
                            {
                                gRD_SUPP_NOW[i].GAP = "";
                                gRD_SUPP_NOW[i].DSIZE = "";
                                gRD_SUPP_NOW[i].DLEN = "";
                                gRD_SUPP_NOW[i].DPCLASS = "";
                            }
                           else
                            {
                                gRD_SUPP_NOW[i].DSIZE = "";
                                gRD_SUPP_NOW[i].DLEN = "";
                                gRD_SUPP_NOW[i].DPCLASS = "";
                            }
                            break;
                        }
                    case "+Z":
                    case "Z":
                        {
                            // Mirror of the Y case: GAP is blanked only when IsZUp is true.
                            if (EL_PRITERO.IsZUp)
                            {
                                gRD_SUPP_NOW[i].GAP = "";
                                gRD_SUPP_NOW[i].DSIZE = "";
                                gRD_SUPP_NOW[i].DLEN = "";
                                gRD_SUPP_NOW[i].DPCLASS = "";
                            }
                            else
                            {
                                gRD_SUPP_NOW[i].DSIZE = "";
                                gRD_SUPP_NOW[i].DLEN = "";
                                gRD_SUPP_NOW[i].DPCLASS = "";
                            }
                            break;
                        }
                    default:
                        {
                            // Every other type keeps MU and GAP. The three named types also keep
                            // DSIZE, DLEN and DPCLASS, and all other types lose those three.
                            if (gRD_SUPP_NOW[i].TYPE != "BASE SUPPORT" && gRD_SUPP_NOW[i].TYPE != "HORIZONTAL DUMMY" && gRD_SUPP_NOW[i].TYPE != "HORIZONTAL TWO DUMMIES")
                            {
                                gRD_SUPP_NOW[i].DSIZE = "";
                                gRD_SUPP_NOW[i].DLEN = "";
                                gRD_SUPP_NOW[i].DPCLASS = "";
                            }
                            break;
                        }
                }
            }

            Color_Updated_Supp = false;
            grdSupp.Items.Refresh();
        }

        /// <summary>
        /// Copies the block between the first and the last selected cells of the pipe grid to the
        /// clipboard as tab-separated text. The first cell is taken as the top-left corner and the
        /// last as the bottom-right.
        /// </summary>
        public static void GrdPipe_Copy(DataGrid grdPipe, ref string errMsg)
        {
            int i = 0;
            int j = 0;
            string txtVal = "";
            string mytxt = "";
            int sRow = 0;
            int sCol = 0;
            int eRow = 0;
            int eCol = 0;
            List<int> ColNos = new List<int>();
            List<string> colNames = new List<string>();

            // Corners come from item IDs and column DisplayIndex values, matching the indexing
            // used by the paste methods.
            sRow = (grdPipe.SelectedCells[0].Item as GRD_PIPE).ID;
            sCol = grdPipe.SelectedCells[0].Column.DisplayIndex;
            eRow = (grdPipe.SelectedCells[grdPipe.SelectedCells.Count - 1].Item as GRD_PIPE).ID;
            eCol = grdPipe.SelectedCells[grdPipe.SelectedCells.Count - 1].Column.DisplayIndex;

            // Column Names
            for (j = sCol; j <= eCol; j++)
            {
                // Binding paths are read once per copied column and indexed by j - sCol.
                colNames.Add(GetBindingPath(grdPipe, j));
            }

            // Data
            for (i = sRow; i <= eRow; i++)
            {
                // A newline goes before every row except the first, because txtVal is still empty
                // when the first row starts.
                if (txtVal != "") txtVal += "\n";
                for (j = sCol; j <= eCol; j++)
                {
                    mytxt = (gRD_PIPE_NOW[i].GetValuebyName(colNames[j - sCol]));
                    // Empty values become a single space. Without this, an empty first cell would
                    // leave txtVal empty, and the next cell would take the first branch and lose
                    // its tab. The space also keeps all-blank rows from being dropped by the paste
                    // parser, and GrdPipe_Paste trims it back to "".
                    if (mytxt == "") mytxt = " ";
                    if (txtVal == "")
                    {
                        txtVal = mytxt;
                    }
                    else
                    {
                        // The first cell of each row follows the newline directly, and the rest
                        // are joined with tabs. For example, rows a,"" and c,d produce "a\t
                        // \nc\td".
                        if (j == sCol) txtVal += mytxt;
                        else txtVal = txtVal + '\t' + mytxt;
                    }
                }
            }

            // The clipboard is written only when some text was built, so an empty result leaves
            // the clipboard as it was.
            if (txtVal != "") Clipboard.SetDataObject(txtVal);
        }

        /// <summary>
        /// Update cell colors and User Values based on modification e.g, clear some values, delete from user table, etc.
        /// </summary>
        public static bool GrdLine_Update_ColornUserVal(DataGrid grdLine)
        {
            // The three key values identify a row's entry in gRD_LINE_USER.
            string sAREA;
            string sLINENO;
            string sPIPESEPC;
            string sT;
            string sU;
            string sL;
            string curText = "";
            string curVal = "";
            string baseVal = "";
            // Decides where the editable columns start: with AREA as a key, the first three
            // columns are skipped, otherwise the first two.
            bool IsAreaUsed = sGen.IsAreaUsedAsKey;
            int i = 0;
            int j = 0;

            // If GetCell returns null for the bottom-right cell, the method returns false before
            // any colour or user value changes.
            DataGridCell cell = GetCell(grdLine, grdLine.Items.Count - 1, grdLine.Columns.Count - 1);
            if (cell == null) return false;

            for (i = 0; i < grdLine.Items.Count; i++)
            {
                // j is still 0 here, so this checks the first column of every row. An empty text
                // or non-TextBlock content aborts the whole pass with false.
                cell = GetCell(grdLine, i, j);

                if (cell != null && cell.Content is TextBlock)
                {
                    if ((cell.Content as TextBlock).Text.Trim() == "") return false;   // If the main column is empty, means partially readed. 
                }
                else
                {
                    return false;                          // If the main column not found, return
                }
            }

            sAREA = "";
            sLINENO = "";
            sPIPESEPC = "";

            // Path Column Names
            string[] colNames = new string[grdLine.Columns.Count];
            // Binding paths are read once for all columns and indexed by the absolute column
            // number.
            for (j = 0; j < grdLine.Columns.Count; j++)
            {
                colNames[j] = GetBindingPath(grdLine, j);
            }

            // Create or Update column in USER Table
            for (i = 0; i < grdLine.Items.Count; i++)
            {
                GRD_LINE mygrd;
                // The row's keys are found by matching ID to the row index, while the base value
                // below is read by list position i.
                mygrd = gRD_LINE_NOW.Where(r => r.ID == i).FirstOrDefault();
                sAREA = mygrd.AREA;
                sLINENO = mygrd.LINENO;
                sPIPESEPC = mygrd.PIPESPEC;

                for (j = (IsAreaUsed ? 3 : 2); j < grdLine.Columns.Count; j++)
                {
                    cell = GetCell(grdLine, i, j);

                    // A cell shows a TextBlock normally and a TextBox while it is being edited,
                    // and the text is read from whichever is present.
                    if (cell.Content is TextBlock)
                    {
                        curText = (cell.Content as TextBlock).Text.Trim();
                    }
                    else
                    {
                        curText = (cell.Content as TextBox).Text.Trim();
                    }

                    if (curText != "")
                    {
                        baseVal = gRD_LINE_BASE[i].GetValuebyName(colNames[j]).Trim();
                        // A value equal to base is coloured LightSkyBlue, and any user override
                        // for that column is cleared.
                        if (curText == baseVal)
                        {
                            cell.Background = Brushes.LightSkyBlue;
                            GRD_LINE myUserItem = gRD_LINE_USER.Where(r => r.AREA == sAREA && r.LINENO == sLINENO && r.PIPESPEC == sPIPESEPC).FirstOrDefault();
                            if (myUserItem != null) { myUserItem.SetValuebyName(colNames[j], ""); }
                        }
                        else
                        {
                            // A value that differs from base is coloured LightSalmon and recorded
                            // in the user row with the same AREA, LINENO and PIPESPEC. An existing
                            // user row is rewritten only when its stored value differs.
                            cell.Background = Brushes.LightSalmon;
                            GRD_LINE myUserItem = gRD_LINE_USER.Where(r => r.AREA == sAREA && r.LINENO == sLINENO && r.PIPESPEC == sPIPESEPC).FirstOrDefault();
                            if (myUserItem != null)
                            {
                                curVal = myUserItem.GetValuebyName(colNames[j]).Trim();
                                if (curText != curVal)
                                {
                                    myUserItem.SetValuebyName(colNames[j], curText);
                                }
                            }
                            else
                            {
                                int myid = 0;
                                // A new user row gets the highest existing ID plus one, or 0 when
                                // the list is empty: IDs 0 and 4 give 5.
                                if (gRD_LINE_USER.Count > 0) myid = gRD_LINE_USER.Max(r => r.ID) + 1;
                                gRD_LINE_USER.Add(new GRD_LINE
                                {
                                    ID = myid,
                                    AREA = sAREA,
                                    LINENO = sLINENO,
                                    PIPESPEC = sPIPESEPC
                                });
                                // The row just added is last in the list, so the edited value is
                                // set through index Count - 1.
                                gRD_LINE_USER[gRD_LINE_USER.Count - 1].SetValuebyName(colNames[j], curText);
                            }
                        }
                    }
                    else
                    {
                        // An empty cell is coloured white, and its user value is cleared.
                        cell.Background = Brushes.White;
                        GRD_LINE myUserItem = gRD_LINE_USER.Where(r => r.AREA == sAREA && r.LINENO == sLINENO && r.PIPESPEC == sPIPESEPC).FirstOrDefault();
                        if (myUserItem != null)
                        {
                            myUserItem.SetValuebyName(colNames[j], "");
                        }
                    }
                }
            }

            // Delete User Rows if all null
            if (gRD_LINE_USER.Count > 0)
            {
                // Removes user rows whose HP, T1 to T9 and P1 to P9 fields are all empty, so rows
                // emptied during this pass are deleted. Only these 19 fields count; the key fields
                // do not.
                gRD_LINE_USER.RemoveAll(r => string.IsNullOrEmpty(r.HP) &&
                                             string.IsNullOrEmpty(r.T1) &&
                                             string.IsNullOrEmpty(r.T2) &&
                                             string.IsNullOrEmpty(r.T3) &&
                                             string.IsNullOrEmpty(r.T4) &&
                                             string.IsNullOrEmpty(r.T5) &&
                                             string.IsNullOrEmpty(r.T6) &&
                                             string.IsNullOrEmpty(r.T7) &&
                                             string.IsNullOrEmpty(r.T8) &&
                                             string.IsNullOrEmpty(r.T9) &&
                                             string.IsNullOrEmpty(r.P1) &&
                                             string.IsNullOrEmpty(r.P2) &&
                                             string.IsNullOrEmpty(r.P3) &&
                                             string.IsNullOrEmpty(r.P4) &&
                                             string.IsNullOrEmpty(r.P5) &&
                                             string.IsNullOrEmpty(r.P6) &&
                                             string.IsNullOrEmpty(r.P7) &&
                                             string.IsNullOrEmpty(r.P8) &&
                                             string.IsNullOrEmpty(r.P9));
            }

            // True means every row was checked, coloured and synced with the user table.
            return true;
        }
    }
}
