/*
 * Lets the user edit, in a two-column grid, the line numbers held for each sPDF file in the shared
 * static list sPDFvsLINENos, and reports through Result whether the edits were confirmed. The
 * constructor binds the grid to a FILE_ID-ordered copy of that list. The copy holds the same
 * objects, so every cell edit, paste or clear writes straight into the list. Ctrl+V and Delete go
 * through the static GrdLineID_Paste and GrdLineID_Clear, which record an anchor cell in
 * RowN_LineID and ColN_LineID so the handlers can reselect it with SelectCellByIndex. OK checks
 * every comma-separated line number for the dash-separated parts the two key flags require before
 * asking for confirmation.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Windows.Media;


namespace S_Report
{
    /// <summary>
    /// FrmLINEIDTabularEdit.xaml 的互動邏輯
    /// </summary>
    public partial class FrmLINEIDTabularEdit : Window
    {
        public static bool Color_Updated_LineNo = false;
        /// <summary>
        /// Row index of the anchor cell of the last paste or clear, taken from its entry's position
        /// in sPDFvsLINENos. KeyDown and PreviewKeyDown pass it back to SelectCellByIndex. It is
        /// static because the static paste and clear methods set it.
        /// </summary>
        public static int RowN_LineID { get; set; }
        /// <summary>
        /// Display index of that anchor cell's column, set together with RowN_LineID.
        /// </summary>
        public static int ColN_LineID { get; set; }
        /// <summary>
        /// Becomes true only when OK passes validation and the user answers Yes. Closing by Cancel,
        /// by No or by the window frame leaves it false.
        /// </summary>
        private bool result = false;
        public bool Result { get { return result; } }

        /// <summary>
        /// Must be set before the window is constructed, because the constructor sorts it to fill
        /// the grid. OrderBy on a null list throws ArgumentNullException.
        /// </summary>
        public static List<SPDFvsLINENo> sPDFvsLINENos { get; set; }


        private bool isGridtoBeUpdated { get; set; }
        /// <summary>
        /// The two key flags choose the column header and how many dash-separated parts OK demands
        /// of each line number.
        /// </summary>
        private bool isAreaUsedAsKey = false;
        private bool isPipeSpecUsedAsKey = false;
        /// <summary>
        /// Builds the two grid columns by hand. The flags are stored first, because the second
        /// column's header depends on them.
        /// </summary>
        public FrmLINEIDTabularEdit(bool _isAreaUsedAsKey,bool _isPipeSpecUsedAsKey)
        {
            InitializeComponent();
            isAreaUsedAsKey = _isAreaUsedAsKey;
            isPipeSpecUsedAsKey = _isPipeSpecUsedAsKey;
            isGridtoBeUpdated = false;
            grdLineIDfromFileName.ItemContainerGenerator.StatusChanged +=
                    new EventHandler(GrdLineIDfromFileName_ItemContainerGenerator_StatusChanged);
            grdLineIDfromFileName.ItemsSource = null;
            // ToList makes a new list, but SPDFvsLINENo is used with "as", so it is a reference
            // type. The rows are therefore the same objects as in sPDFvsLINENos, and edits made
            // through the grid change the shared list.
            grdLineIDfromFileName.ItemsSource = sPDFvsLINENos.OrderBy(r => r.FILE_ID).ToList();
            // Rows can't be added, deleted or sorted, and columns can't be reordered. Paste, clear
            // and reselection map grid positions to list indexes and display indexes to column
            // indexes, and would address the wrong cells otherwise.
            grdLineIDfromFileName.CanUserAddRows = false;
            grdLineIDfromFileName.CanUserDeleteRows = false;
            grdLineIDfromFileName.CanUserReorderColumns = false;
            grdLineIDfromFileName.CanUserSortColumns = false;
            // Removes any columns already on the grid, so the two built below are its only
            // columns: 0 is the file name and 1 is the line number.
            grdLineIDfromFileName.Columns.Clear();
            DataGridTextColumn dgTXT;
            dgTXT = new DataGridTextColumn();
            dgTXT.Header = "File Name";
            dgTXT.Binding = new System.Windows.Data.Binding("NAME_sPDF");
            // The file name column is read-only, so paste and clear both skip it.
            dgTXT.IsReadOnly = true;
            dgTXT.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            grdLineIDfromFileName.Columns.Add(dgTXT);
            // Star widths 1.5 and 2 split the spare width between the two columns as 3 to 4.
            grdLineIDfromFileName.Columns[grdLineIDfromFileName.Columns.Count - 1].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);
            grdLineIDfromFileName.Columns[grdLineIDfromFileName.Columns.Count - 1].MinWidth = 40;
            
            // Keeps the line-number text left-aligned both in display, where a TextBlock shows it,
            // and while editing, where a TextBox shows it.
            Style styleLeftAlignmentRt = new Style(typeof(TextBlock));
            styleLeftAlignmentRt.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));

            Style styleLeftAlignmentTxt = new Style(typeof(TextBox));
            styleLeftAlignmentTxt.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Left));

            dgTXT = new DataGridTextColumn();
            // The header shows the user the format OK will check, with the optional
            // comma-separated repeat.
            if (isAreaUsedAsKey && isPipeSpecUsedAsKey)
            {
                dgTXT.Header = "Line No: AREA-FLUID-SERIAL-PIPESPEC[,AREA-FLUID-SERIAL-PIPESPEC]";
            }
            else if (isAreaUsedAsKey && !isPipeSpecUsedAsKey)
            {
                dgTXT.Header = "Line No: AREA-FLUID-SERIAL[,AREA-FLUID-SERIAL]";
            }
            else if (!isAreaUsedAsKey && isPipeSpecUsedAsKey)
            {
                dgTXT.Header = "Line No: FLUID-SERIAL-PIPESPEC[,FLUID-SERIAL-PIPESPEC]";
            }
            else
            {
                dgTXT.Header = "Line No: FLUID-SERIAL[,FLUID-SERIAL]";
            }
            dgTXT.Binding = new System.Windows.Data.Binding("FULL_LINE_NO");
            dgTXT.ElementStyle = styleLeftAlignmentRt;
            dgTXT.EditingElementStyle = styleLeftAlignmentTxt;
            grdLineIDfromFileName.Columns.Add(dgTXT);
            grdLineIDfromFileName.Columns[grdLineIDfromFileName.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);

        }
        /// <summary>
        /// Validates every entered line number before asking for confirmation. On invalid input the
        /// window stays open and Result stays false.
        /// </summary>
        private void CmdOK_Click(object sender, RoutedEventArgs e)
        {
            string errorMessage = "";
            List<string> lstFull_Line_No = new List<string>();

            foreach (var fLine in sPDFvsLINENos)
            {
                // Each entry is split on ",", the separator its line numbers are held and typed with,
                // and every piece is validated on its own.
                lstFull_Line_No.AddRange(fLine.FULL_LINE_NO.Split2(","));
            }
            // With both keys, each line number needs at least four dash parts. For example,
            // "A1-CW-001" has three, so it is listed in the error message.
            if(isAreaUsedAsKey && isPipeSpecUsedAsKey)
            {
                IEnumerable<string> leLackAreaOrPipeSpec = lstFull_Line_No.Where(r => r.Split2("-").Count() < 4);
                if (leLackAreaOrPipeSpec.Count() > 0)
                {
                    errorMessage = "Please ensure the line number to be [AREA]-[FLUID]-[SERIAL]-[PIPESPEC].\r\n";
                    errorMessage += string.Join("\r\n", leLackAreaOrPipeSpec);
                }
            }
            else if (isAreaUsedAsKey && !isPipeSpecUsedAsKey)
            {
                IEnumerable<string> leLackAreaOrPipeSpec = lstFull_Line_No.Where(r => r.Split2("-").Count() < 3);
                if (leLackAreaOrPipeSpec.Count() > 0)
                {
                    errorMessage = "Please ensure the line number to be [AREA]-[FLUID]-[SERIAL].\r\n";
                    errorMessage += string.Join("\r\n", leLackAreaOrPipeSpec);
                }
            }
            else if (!isAreaUsedAsKey && isPipeSpecUsedAsKey)
            {
                // One key alone, area or pipe spec, needs three parts. The count can't tell which
                // key is present, only that there are enough parts.
                IEnumerable<string> leLackAreaOrPipeSpec = lstFull_Line_No.Where(r => r.Split2("-").Count() < 3);
                if (leLackAreaOrPipeSpec.Count() > 0)
                {
                    errorMessage = "Please ensure the line number to be [FLUID]-[SERIAL]-[PIPESPEC].\r\n";
                    errorMessage += string.Join("\r\n", leLackAreaOrPipeSpec);
                }
            }
            else
            {
                // With neither key, two parts such as "CW-001" are enough.
                IEnumerable<string> leLackAreaOrPipeSpec = lstFull_Line_No.Where(r => r.Split2("-").Count() < 2);
                if (leLackAreaOrPipeSpec.Count() > 0)
                {
                    errorMessage = "Please ensure the line number to be [FLUID]-[SERIAL].\r\n";
                    errorMessage += string.Join("\r\n", leLackAreaOrPipeSpec);
                }
            }
            // Any failing entry stops here and all failing entries are shown one per line. The
            // user can correct them and press OK again.
            if(errorMessage != "")
            {
                MessageBox.Show(errorMessage, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string strMessage = "";
            // For a single row the question names that file. Otherwise it speaks of the sPDFs in
            // general.
            if (grdLineIDfromFileName.Items.Count == 1)
            {
                strMessage = "Do you want to update line number for [" + (grdLineIDfromFileName.Items[0] as SPDFvsLINENo).NAME_sPDF + "] per your entry?";
            }
            else
            {
                strMessage = "Do you want to update line number for sPDFs per your entry?";                
            }
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // The window closes on either answer. Only Yes sets Result to true, and the edits are
            // already in the shared list either way.
            if (messageBoxResult == MessageBoxResult.Yes) result = true;
            this.Close();
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Acts only on a committed edit of the FULL_LINE_NO column. A cancelled edit and the
        /// read-only file name column return without doing anything.
        /// </summary>
        private void GrdLineIDfromFileName_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            int iRow = 0, iCol = 0, j = 0;
            string strBoundPropName = "";
            string strEntry = "";
            if (e.EditAction == DataGridEditAction.Commit)
            {
                DataGridBoundColumn dgcBound = e.Column as DataGridBoundColumn;
                if (dgcBound != null)
                {
                    strBoundPropName = (dgcBound.Binding as System.Windows.Data.Binding).Path.Path;
                    if (strBoundPropName != "FULL_LINE_NO") return;
                    // Finds the column's collection index by matching its binding path. This index
                    // equals the display index because column reordering is disabled.
                    for (j = 0; j < grdLineIDfromFileName.Columns.Count; j++)
                    {
                        if (strBoundPropName == GetBindingPath(grdLineIDfromFileName, j))
                        {
                            iCol = j;
                            break;
                        }
                    }
                    iRow = e.Row.GetIndex();
                    var cell = GetCell(grdLineIDfromFileName, iRow, iCol);
                    // While the commit is in progress the cell still holds its editing TextBox, so
                    // the typed text is read from it. The text is trimmed, has inner spaces
                    // removed and is upper-cased.
                    strEntry = ((TextBox)cell.Content).Text.Trim().Replace(" ", "").ToUpper();
                }
            }
        }

        private void GrdLineIDfromFileName_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Ctrl+V pastes the clipboard into the grid from the first selected cell and then
        /// reselects that anchor cell.
        /// </summary>
        private void GrdLineIDfromFileName_KeyDown(object sender, KeyEventArgs e)
        {
            string errMessage = "";
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                GrdLineID_Paste(grdLineIDfromFileName, sPDFvsLINENos, ref errMessage);
                if (errMessage != "")
                    MessageBox.Show(errMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Reselects the anchor that GrdLineID_Paste stored. A row index of -1, which
                // IndexOf gives for an item missing from the list, makes SelectCellByIndex throw.
                FrmLINEIDTabularEdit.SelectCellByIndex(grdLineIDfromFileName, FrmLINEIDTabularEdit.RowN_LineID, FrmLINEIDTabularEdit.ColN_LineID);
            }
        }

        private void GrdLineIDfromFileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete clears the selected cells only when no cell is being edited. Inside an
            // editing TextBox, Delete keeps its normal effect on the text.
            if (e.Key == Key.Delete)
            {
                if(!Grid_SPDFViewer.IsEditing(grdLineIDfromFileName))
                {
                    GrdLineID_Clear(grdLineIDfromFileName);
                    FrmLINEIDTabularEdit.SelectCellByIndex(grdLineIDfromFileName, FrmLINEIDTabularEdit.RowN_LineID, FrmLINEIDTabularEdit.ColN_LineID);
                }
            }
            else if (grdLineIDfromFileName.SelectedCells.Count == 1)
            {
                bool isEditing = Grid_SPDFViewer.IsEditing(grdLineIDfromFileName);

                if (isEditing)
                {
                    // While a single cell is being edited, arrow keys are not handled here, so
                    // they reach the editing TextBox and move its caret.
                    if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                    {
                        //DoNothing
                    }
                    else if ((e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right) && (e.Key == Key.RightShift || e.Key == Key.LeftShift) && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    {
                        grdLineIDfromFileName.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Excel "Paste", pasting selected single or multiple cells by placing cursor on the top left cell (i.e., selecting the anchor cell)
        /// </summary>
        /// <param name="grdLineID"></param>
        /// <param name="errMsg"></param>
        public static void GrdLineID_Paste(DataGrid grdLineID, List<SPDFvsLINENo> sPDFvsLINENos, ref string errMsg)
        {
            // The indexes come in pairs: i and j run over grid rows and columns, ires and jres
            // over clipboard rows and columns, the res counts size the selection, and the start
            // values give the anchor.
            int i = 0, j = 0, ires = 0, jres = 0, irescount = 0, jrescount = 0, istart = 0, jstart = 0, irows = 0, jcols = 0;
            List<int> ColIDs = new List<int>();
            List<string> PropPaths = new List<string>();
            // The clipboard text is split into rows on "\n" and cells on "\t", a trailing "\r" is
            // removed from each cell, and rows whose cells are all empty are dropped. For example,
            // "A-CW-1\tx\r\nB-CW-2\r\n" gives the rows ["A-CW-1","x"] and ["B-CW-2"], and the
            // empty last row is dropped.
            string[][] arrayClipboardData;
            //---------------------------------------
            arrayClipboardData = (((string)Clipboard.GetData(DataFormats.Text) ?? "").Split(new[] { '\n' }))
                    .Select(row => row.Split(new[] { '\t' }).Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray())
                    .Where(a => a.Any(b => b.Length > 0))
                    .ToArray();

            irows = arrayClipboardData.Length;
            // The clipboard width is taken from its first row only. Later rows may have fewer or
            // more cells.
            if (irows > 0) jcols = arrayClipboardData[0].Length;
            // The anchor row is the first selected cell's entry's index in the list, whose order the
            // grid shows (by FILE_ID). The anchor column is the display index of that cell.
            int iTemp1 = sPDFvsLINENos.IndexOf(grdLineID.SelectedCells[0].Item as SPDFvsLINENo);
            int iTemp2 = grdLineID.SelectedCells[0].Column.DisplayIndex;
            // The anchor is stored before the empty-clipboard check, so even a paste of nothing
            // moves the cell the caller reselects.
            FrmLINEIDTabularEdit.RowN_LineID = iTemp1;
            FrmLINEIDTabularEdit.ColN_LineID = iTemp2;
            // A clipboard with no text or no non-blank rows pastes nothing.
            if (irows == 0) return;
            // One selected cell and several clipboard rows merge the rows into a single
            // comma-separated line number for the anchor row. That value is written to
            // FULL_LINE_NO whichever column the anchor is in.
            if (grdLineID.SelectedCells.Count == 1 && irows > 1)
            //Paste multi-line only to the leftmost column.
            {
                List<string> AreaFluidSerialList = new List<string>();
                List<string> PipeSpecList = new List<string>();
                for (i = 0; i < irows; i++)
                {
                    string strTemp = arrayClipboardData[i][0].Trim();
                    if (strTemp != "")
                    {
                        // An entry with two or more dash-separated parts (with area or pipe spec,
                        // three or four) goes to AreaFluidSerialList. An entry without a dash goes
                        // to PipeSpecList.
                        if (strTemp.Split2("-").Count() >= 2)
                            AreaFluidSerialList.Add(strTemp.ToUpper());
                        else
                            PipeSpecList.Add(strTemp.ToUpper());
                    }
                }
                // Duplicates are removed and the rest sorted. For example, the rows "b-cw-1",
                // "A-CW-1" and "B-CW-1" become "A-CW-1,B-CW-1" once upper-cased.
                AreaFluidSerialList = AreaFluidSerialList.Distinct().OrderBy(r => r).ToList();
                PipeSpecList = PipeSpecList.Distinct().OrderBy(r => r).ToList();
                // If no entry had two or more parts, the row gets "N/A".
                string newLineNo = "N/A";
                if (AreaFluidSerialList.Count > 0)
                    newLineNo = string.Join(",", AreaFluidSerialList);
                sPDFvsLINENos[FrmLINEIDTabularEdit.RowN_LineID].SetValuebyName("FULL_LINE_NO", newLineNo);
            }
            else
            {
                // Collects the distinct display indexes of the selection, which give its width.
                for (i = 0; i < grdLineID.SelectedCells.Count; i++)
                {
                    if (!ColIDs.Contains(grdLineID.SelectedCells[i].Column.DisplayIndex))
                    {
                        ColIDs.Add(grdLineID.SelectedCells[i].Column.DisplayIndex);
                    }
                }
                // Assumes a rectangular selection. For example, 6 selected cells over 2 columns
                // give 3 rows.
                irescount = grdLineID.SelectedCells.Count / ColIDs.Count;
                jrescount = ColIDs.Count;
                istart = iTemp1;
                jstart = iTemp2;
                // Fills the larger of the selection and the clipboard widths, cut off at the last
                // grid column. The same range is used again in the row loop, so PropPaths[j -
                // jstart] lines up with j.
                for (j = jstart; j < Math.Min(grdLineID.Columns.Count, Math.Max(jstart + jrescount, jstart + jcols)); j++)
                {
                    PropPaths.Add(GetBindingPath(grdLineID, j));
                }

                // Fills the larger of the selection and the clipboard heights, cut off at the last
                // grid row. For example, selecting 5 rows from the anchor and copying 2 clipboard
                // rows fills all 5.
                for (i = istart; i < Math.Min(grdLineID.Items.Count, Math.Max(istart + irescount, istart + irows)); i++)
                {
                    if (irows == 1) ires = 0;
                    else ires = i - istart < irows ? i - istart : (i - istart) % irows;
                    string[] clipRow1 = arrayClipboardData[ires];
                    for (j = jstart; j < Math.Min(grdLineID.Columns.Count, Math.Max(jstart + jrescount, jstart + jcols)); j++)
                    {
                        // A read-only column, such as the file name, is not pasted into.
                        if (grdLineID.Columns[j].IsReadOnly) continue;
                        // Columns repeat the same way. A single clipboard column fills every
                        // selected column.
                        if (jcols == 1) jres = 0;
                        else jres = j - jstart < jcols ? j - jstart : (j - jstart) % jcols;
                        // A blank clipboard cell stores "_", the same value that Delete leaves.
                        if (clipRow1[jres].Trim() == "")
                        {
                            sPDFvsLINENos[i].SetValuebyName(PropPaths[j - jstart], "_");
                        }
                        else
                        {
                            // Unlike the multi-row merge above, this branch writes the text as
                            // copied, without trimming or upper-casing. A one-cell clipboard
                            // pasted into one selected cell also takes this branch.
                            sPDFvsLINENos[i].SetValuebyName(PropPaths[j - jstart], clipRow1[jres]);
                        }
                    }                    
                }
                
            }
            // If Refresh throws, the grid is rebound to a newly sorted copy of the list instead.
            try
            {
                grdLineID.Items.Refresh();
            }
            catch
            {
                grdLineID.ItemsSource = null;
                grdLineID.ItemsSource = sPDFvsLINENos.OrderBy(r => r.FILE_ID).ToList();
            }
        }

        /// <summary>
        /// Clears the selected cells of editable columns by setting their values to "_".
        /// </summary>
        /// <param name="grdLineID"></param>
        public static void GrdLineID_Clear(DataGrid grdLineID)
        {
            // istart and jstart are recomputed for each selected cell, and the values for the
            // first cell become the stored anchor.
            int istart = 0;
            int jstart = 0;
            int jprev = 0;
            //---------------------------------------
            for (int j = 0; j < grdLineID.SelectedCells.Count; j++)
            {
                // The row's entry is found by its index in sPDFvsLINENos, which is its position in
                // the grid.
                istart = FrmLINEIDTabularEdit.sPDFvsLINENos.IndexOf(grdLineID.SelectedCells[j].Item as SPDFvsLINENo);
                jstart = grdLineID.SelectedCells[j].Column.DisplayIndex;
                string PropPath = GetBindingPath(grdLineID, jstart);
                // A cell of a read-only column, such as the file name, keeps its value.
                if (!grdLineID.SelectedCells[j].Column.IsReadOnly) sPDFvsLINENos[istart].SetValuebyName(PropPath, "_");

                // Only the first entry of SelectedCells becomes the anchor that PreviewKeyDown
                // reselects. With nothing selected, RowN_LineID and ColN_LineID keep their earlier
                // values.
                if (j == 0)
                {
                    FrmLINEIDTabularEdit.RowN_LineID = istart;
                    FrmLINEIDTabularEdit.ColN_LineID = jstart;
                }
            }

            // The grid is refreshed only when something may have changed, so the new "_" values
            // show.
            if (grdLineID.SelectedCells.Count > 0)
            {
                grdLineID.Items.Refresh();
            }
        }
        /// <summary>
        /// Returns the name of the property a column writes to, chosen by the grid's name. The
        /// column is looked up by collection index, so callers that pass a DisplayIndex rely on the
        /// columns not being reordered.
        /// </summary>
        public static string GetBindingPath(DataGrid dataGrid, int columnIndex)
        {
            string strPropPath = "";
            switch (dataGrid.Name.ToUpper())
            {
                // Grids with other names get their path by other rules. "GRDPIPE" builds it from
                // the header through PSize, and "GRDSUPP" reads a combo-box column's TextBinding.
                case "GRDPIPE":
                    strPropPath = "PIPE_" + dataGrid.Columns[columnIndex].Header.ToString().PSize();
                    break;
                case "GRDSUPP":
                    if (dataGrid.Columns[columnIndex] is DataGridTextColumn)
                        strPropPath = ((((DataGridBoundColumn)dataGrid.Columns[columnIndex]).Binding) as System.Windows.Data.Binding).Path.Path;
                    else
                        strPropPath = ((((DataGridComboBoxColumn)dataGrid.Columns[columnIndex]).TextBinding) as System.Windows.Data.Binding).Path.Path;
                    break;
                // This window's grid name matches neither case, so its paths come from the binding
                // of a bound column: NAME_sPDF or FULL_LINE_NO.
                default:
                    strPropPath = ((((DataGridBoundColumn)dataGrid.Columns[columnIndex]).Binding) as System.Windows.Data.Binding).Path.Path;
                    break;
            }
            return strPropPath;
        }

        /// <summary>
        /// </summary>
        /// <param name="dataGrid">DataGrid</param>
        /// <param name="rowIndex">0-based index.</param>
        /// <param name="columnIndex">0-based index.</param>
        /// <exception cref="ArgumentException">
        /// Thrown when:
        ///     DataGrid.SelectionUnit is set to FullRow. Must be Cell or CellOrRowHeader.
        ///     rowIndex is out of range
        ///     columnIndex is out of range
        /// </exception>

        public static void SelectCellByIndex(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            // Unlike GetCell, which returns null, this method throws ArgumentException on a wrong
            // selection unit or an out-of-range row or column. The selection unit must be Cell.
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to Cell.");

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));

            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
                throw new ArgumentException(string.Format("{0} is an invalid column index.", columnIndex));

            // The old selection is cleared first, so at most the one target cell ends up selected.
            dataGrid.SelectedCells.Clear();

            // Retrieve the DataGridRow based off the rowIndex provided.
            object item = dataGrid.Items[rowIndex];
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;

            // A null container means the row is virtualized and not yet created. Scrolling it into
            // view is tried once, and then the container is fetched again.
            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }

            // If the row or cell still can't be realized, the method returns without selecting
            // anything, and the selection stays cleared.
            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, rowIndex, columnIndex);

                if (cell != null)
                {
                    // The cell is added to the selection and also focused, so keyboard input and
                    // the next Ctrl+V or Delete start from it.
                    DataGridCellInfo dataGridCellInfo = new DataGridCellInfo(cell);
                    dataGrid.SelectedCells.Add(dataGridCellInfo);
                    cell.Focus();
                }
            }
        }

        /// <summary>
        /// Returns the realized DataGridCell at a row and column, or null on a wrong selection
        /// unit, an out-of-range index, or a row that can't be realized.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
                return null;

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                return null;

            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
                return null;

            // Retrieve the DataGridRow based off the rowIndex provided.
            object item = dataGrid.Items[rowIndex];
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);

            // For a row not yet created because of virtualization, one scroll into view is tried.
            // Any exception from it ends in null.
            if (row == null)
            {
                try
                {
                    dataGrid.ScrollIntoView(item);
                    row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
                }
                catch
                {
                    string strMessage = "Here";
                    return null;
                }
            }

            if (row != null)
            {
                // Hands the realized row to the overload, which finds the cell inside it.
                DataGridCell dataGridCell = GetCell(dataGrid, row, columnIndex);

                if (dataGridCell != null)
                {
                    return dataGridCell;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Finds the cell inside a row container through the row's DataGridCellsPresenter, which
        /// holds one cell container per column.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);

                // A row whose template hasn't been applied yet has no presenter in its visual
                // tree. Applying the template creates one.
                if (presenter == null)
                {
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }

                if (presenter != null)
                {
                    // The cells presenter generates cell containers in column order, so the column
                    // index picks the cell directly.
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;

                    // With column virtualization a cell may not exist yet. The row is scrolled to
                    // that column and the lookup is tried once more.
                    if (cell == null)
                    {
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches depth-first and returns the first descendant of type T in visual-tree order, or
        /// null if none exists. obj itself is not tested.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T) return (T)(object)child;
                    T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null) return childOfChild;
            }
            return null;
        }
        /// <summary>
        /// Paints every line-number cell LightSkyBlue once the grid is fully realized and the first
        /// column of every row has text. Otherwise it returns false without painting anything.
        /// </summary>
        public static bool GrdLineNo_Update_Color(DataGrid grdLineNo)
        {
            string strEntry = "";
            string strBackupEntry = "";
            string strBoundPropName = "";
            int i = 0, j = 0;
            //Check to see if Nothing filled
            var cell = GetCell(grdLineNo, grdLineNo.Items.Count - 1, grdLineNo.Columns.Count - 1);
            if (cell == null)
            {
                return false;
            }

            // j is still 0 here, so this checks the first column of each row. A cell in edit mode
            // holds a TextBox rather than a TextBlock and also yields false.
            for (i = 0; i < grdLineNo.Items.Count; i++)
            {
                cell = GetCell(grdLineNo, i, j);
                if (cell != null && cell.Content is TextBlock)
                {
                    if (((TextBlock)cell.Content).Text.Trim() == "") return false;
                }
                else return false;
            }

            string[] PropPath = new string[grdLineNo.Columns.Count];
            for (j = 0; j < grdLineNo.Columns.Count; j++)
            {
                PropPath[j] = GetBindingPath(grdLineNo, j);
            }

            for (i = 0; i < grdLineNo.Items.Count; i++)
            {
                        // Column 0 is left unpainted. Every later column of every row gets the
                        // highlight, and the method then reports true.
                        for (j = 1; j < grdLineNo.Columns.Count; j++)
                        {
                            cell = GetCell(grdLineNo, i, j);
                            if (cell.Content is TextBlock)
                            {
                                strEntry = ((TextBlock)cell.Content).Text.Trim();
                            }
                            else
                            {
                                strEntry = ((TextBox)cell.Content).Text.Trim();
                            }
                            cell.Background = Brushes.LightSkyBlue;
                        }
            }
            return true;
        }
    }
}
