/*
 * Holds the grid state lists for lines, pipes, RB rows and supports, and the helpers that push
 * support edits into the restraint table and the user database. InCoOption_SUPPORT walks
 * gRD_SUPP_NOW and turns each row's type text into a numeric restraint code plus dummy settings.
 * It writes these onto every matching entry of sGen.REF_REST_TBLs, and can then rewrite the job's
 * rows in USER_REST_TBL from gRD_SUPP_USER. The DataGrid helpers find row and cell containers,
 * scrolling items into view when they have not been generated. IsSupportChanged and
 * IsSupportInputComplete read the displayed cell text through those helpers, to compare it with
 * gRD_SUPP_BACKUP or to validate it, and Find_Zero_Pipe_Thk scans pipe rows for a size entry
 * without a positive value after the slash.
 */
using System;
using System.Collections.Generic;
using HelixToolkit.Wpf;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Runtime;
using System.Data.OleDb;
using ADODB;
using RalleTro.Extensions;
using RalleTro.Tools;
using S_Gen;
using System.Linq.Expressions;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Each grid kind keeps three lists with the suffixes BASE, NOW and USER. In this file only
        /// gRD_PIPE_NOW and the support lists are read: gRD_SUPP_NOW feeds the restraint table and
        /// gRD_SUPP_USER feeds the user database.
        /// </summary>
        public static List<GRD_LINE> gRD_LINE_BASE = new List<GRD_LINE>();
        public static List<GRD_LINE> gRD_LINE_NOW = new List<GRD_LINE>();
        public static List<GRD_LINE> gRD_LINE_USER = new List<GRD_LINE>();

        public static List<GRD_PIPE> gRD_PIPE_BASE = new List<GRD_PIPE>();
        public static List<GRD_PIPE> gRD_PIPE_NOW = new List<GRD_PIPE>();
        public static List<GRD_PIPE> gRD_PIPE_USER = new List<GRD_PIPE>();

        public static List<GRD_RB> gRD_RB_BASE = new List<GRD_RB>();
        public static List<GRD_RB> gRD_RB_NOW = new List<GRD_RB>();
        public static List<GRD_RB> gRD_RB_USER = new List<GRD_RB>();

        public static List<GRD_SUPP> gRD_SUPP_BASE = new List<GRD_SUPP>();
        public static List<GRD_SUPP> gRD_SUPP_NOW = new List<GRD_SUPP>();
        public static List<GRD_SUPP> gRD_SUPP_USER = new List<GRD_SUPP>();
        /// <summary>
        /// Snapshot compared cell by cell in IsSupportChanged. Its entry i must line up with grid
        /// row i, and it needs at least as many entries as the grid has rows, or the indexer
        /// throws.
        /// </summary>
        public static List<GRD_SUPP> gRD_SUPP_BACKUP = new List<GRD_SUPP>();


        /// <summary>
        /// dUM_UNIT_L is the target length unit and is upper-cased first, so "mm" and "MM" act
        /// alike; only "MM" and "INCH" trigger a conversion, and it must not be null. The database
        /// step runs only when uPdate_User_DB is true and sGen.ConnDB_User is set.
        /// </summary>
        public static void InCoOption_SUPPORT(string dUM_UNIT_L, bool uPdate_User_DB)
        {
            // These locals are reused across items. REST_D_BYUSER is reset for every item and
            // REST_TYPE is assigned in every switch branch, including default.
            string REST_TAG = "";
            int REST_D_BYUSER = 0;
            int REST_TYPE = 0;

            double REST_MU = 0;
            double REST_GAP = 0;

            string REST_D_PSIZE = "";
            string REST_D_PSIZE2 = "";
            string REST_D_LEN = "";
            int REST_D_CLA = 0;

            dUM_UNIT_L = dUM_UNIT_L.ToUpper();


            // The projection returns each item unchanged, so the loop visits the current support
            // rows in list order.
            var data = gRD_SUPP_NOW.Select(r => r);

            foreach (var item in data)
            {
                REST_TAG = item.TAG;
                REST_D_BYUSER = 0;

                // Maps the type text to a numeric restraint code. Text not listed here, and a null
                // TYPE, falls to default and gets -10.
                switch (item.TYPE)
                {
                    case "+Y":
                        REST_TYPE = 14;
                        break;
                    case "+Z":
                        REST_TYPE = 15;
                        break;
                    case "BASE SUPPORT":
                        // The three dummy kinds pick their code by axis orientation and set
                        // REST_D_BYUSER to 1, 2 or 3; for example, with IsZUp true a BASE SUPPORT
                        // gets 15, the same code as "+Z", otherwise 14, the same as "+Y".
                        REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                        REST_D_BYUSER = 1;
                        break;
                    case "HORIZONTAL DUMMY":
                        REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                        REST_D_BYUSER = 2;
                        break;
                    case "HORIZONTAL TWO DUMMIES":
                        REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                        REST_D_BYUSER = 3;
                        break;
                    case "GUIDE":
                        REST_TYPE = 8;
                        break;
                    case "U-BOLT/HOLD-DOWN(GUIDE)":
                        REST_TYPE = -8;
                        break;
                    case "U-BOLT(GUIDE & LIM)":
                    case "U-BOLT/HOLD-DOWN(GUIDE & LIM)":
                        REST_TYPE = -9;
                        break;
                    case "3-WAY(GUIDE & LIM)":
                        REST_TYPE = -3;
                        break;
                    case "3-WAY(X & Z)":
                    case "3-WAY(X & Y)":
                        REST_TYPE= -2;
                        break;
                    case "LIM":
                        REST_TYPE = 9;
                        break;
                    case "X": // X
                        REST_TYPE = 2;
                        break;
                    case "Y":   // Y
                        REST_TYPE = 3;
                        break;
                    case "Z":   // Z
                        REST_TYPE = 4;
                        break;
                    case "SLIDING PAD":
                        REST_TYPE = -1;
                        break;
                    case "SLIDING PAD FOR GUIDE":
                        REST_TYPE = -108;               
                        break;
                    case "SLIDING PAD FOR LIM":
                        REST_TYPE = -109;                      
                        break;
                    case "SPRING HANGER":
                        REST_TYPE = -1000;
                        break;
                    case "FULL ANCHOR":
                        REST_TYPE = 1;
                        break;
                    case "RESTING(+Y) FOR RISER":
                    case "RESTING(+Z) FOR RISER":
                        REST_TYPE = -114;
                        break;
                    case "PICK-UP FOR OTHER":
                        REST_TYPE = -100;
                        break;
                    case "XSNB": // X
                        REST_TYPE = 10;
                        break;
                    case "YSNB":   // Y
                        REST_TYPE = 11;
                        break;
                    case "ZSNB":   // Z
                        REST_TYPE = 12;
                        break;
                    case "+X": // +X
                        REST_TYPE = 13;
                        break;
                    case "-X":
                        REST_TYPE = 16;
                        break;
                    case "-Y":
                        REST_TYPE = 17;
                        break;
                    case "-Z":
                        REST_TYPE = 18;
                        break;
                    case "YROD":
                        REST_TYPE = 28;
                        break;
                    case "+XROD":
                        REST_TYPE = 30;
                        break;
                    case "+YROD":
                        REST_TYPE= 31;
                        break;
                    case "+ZROD":
                        REST_TYPE= 32;
                        break;
                    case "-XROD":
                        REST_TYPE= 33;
                        break;
                    case "-YROD":
                        REST_TYPE= 34;
                        break;
                    case "-ZROD":
                        REST_TYPE = 35;
                        break;
                    default:
                        REST_TYPE = -10;
                        break;
                }

                // MU and GAP go through Val() and are copied to the matching entries for every
                // type, not only for dummies.
                REST_MU = item.MU.Val();
                REST_GAP = item.GAP.Val();

                // Only the three dummy kinds read the dummy columns; for every other type the
                // dummy locals are blanked, so no dummy data from an earlier support carries over.
                switch (REST_D_BYUSER)
                {
                    case 1:
                    case 2:
                    case 3:
                        // DSIZE must not be null here. The literal "AS RUN PIPE" becomes the
                        // marker "ASRUN"; any other text goes through PSize().
                        switch (item.DSIZE.ToUpper())
                        {
                            case "AS RUN PIPE":
                                REST_D_PSIZE = "ASRUN";
                                break;
                            default:
                                REST_D_PSIZE = item.DSIZE.PSize();
                                break;
                        }

                        REST_D_LEN = item.DLEN;
                        // The class flag is 1 whenever the upper-cased class text differs from
                        // "SAME AS RUN PIPE", and 0 only for that exact text.
                        if (item.DPCLASS.ToUpper() != "SAME AS RUN PIPE")
                        {
                            REST_D_CLA = 1;
                        }
                        else
                        {
                            REST_D_CLA = 0;
                        }
                        break;
                    default:
                        REST_D_PSIZE = "";
                        REST_D_PSIZE2 = "";
                        REST_D_LEN = "";
                        REST_D_CLA = 0;
                        break;

                }

                // Every restraint entry whose REST_TAG equals the support's TAG gets the same
                // values, so duplicate tags are all updated and a tag with no entry changes
                // nothing.
                var data2 = sGen.REF_REST_TBLs.Where(r => r.REST_TAG == REST_TAG);
                foreach (var item2 in data2)
                {
                    item2.REST_TYPE = REST_TYPE;            
                    // The backup code is set together with REST_TYPE, so both start out equal
                    // after this pass.
                    item2.REST_TYPE_BACKUP = REST_TYPE;

                    item2.REST_D_BYUSER = REST_D_BYUSER;

                    item2.REST_MU = REST_MU;
                    item2.REST_GAP = REST_GAP;

                    // Dummy data are stored only for a dummy kind whose size is not "-1" and whose
                    // length parses above zero. Otherwise the four dummy fields are cleared to
                    // null and 0, so a length of "0" clears them.
                    if (REST_D_BYUSER > 0 && REST_D_PSIZE != "-1" && REST_D_LEN.Val() > 0)
                    {
                        item2.REST_D_PSIZE = REST_D_PSIZE;
                        // For "ASRUN" the second size field keeps whatever value it already had.
                        if(REST_D_PSIZE != "ASRUN") item2.REST_D_PSIZE2 = REST_D_PSIZE;
                        // EndsWith is case-sensitive, so only upper-case suffixes convert. A
                        // length ending in INCH whose Val() is 6 becomes "152 MM" (6 × 25.4 =
                        // 152.4, rounded to a whole number); one ending in MM with Val() 300
                        // becomes "11.8 INCH" (300 / 25.4 ≈ 11.81, one decimal).
                        if (REST_D_LEN.EndsWith("INCH") && dUM_UNIT_L == "MM")
                        {
                            item2.REST_D_LEN = (REST_D_LEN.Val() * 25.4).ToString("0") + " " + dUM_UNIT_L;
                        }
                        else if (REST_D_LEN.EndsWith("MM") && dUM_UNIT_L == "INCH")
                        {
                            item2.REST_D_LEN = (REST_D_LEN.Val() / 25.4).ToString("0.0") + " " + dUM_UNIT_L;
                        }
                        else
                        {
                            // Any other case, such as a length with no unit suffix or one already
                            // in the target unit, keeps the number and appends the target unit
                            // after a space.
                            item2.REST_D_LEN = REST_D_LEN.Val().ToString() + " " + dUM_UNIT_L;
                        }
                        item2.REST_D_CLA = REST_D_CLA;
                    }
                    else
                    {
                        item2.REST_D_PSIZE = null;
                        item2.REST_D_PSIZE2 = null;
                        item2.REST_D_LEN = null;
                        item2.REST_D_CLA = 0;
                    }
                }
            }



            // Deletes the job's rows first. When JOBNO is null, the query matches rows whose JOBNO
            // equals the bound empty-string parameter or is null. Only rows whose REST_TYPE_STR is
            // null or holds no comma are removed, so rows with a comma in that column survive.
            if (sGen.ConnDB_User != null && uPdate_User_DB)
            {
                string sSQL = "";

                sSQL = "";
                sSQL = sGen.config_SGen.JOBNO == null ? "Delete * From USER_REST_TBL Where (JOBNO = ? Or JOBNO Is Null) And (IsNull(REST_TYPE_STR) Or REST_TYPE_STR Not Like '%,%')" : "Delete * From USER_REST_TBL Where JOBNO = ? And (IsNull(REST_TYPE_STR) Or REST_TYPE_STR Not Like '%,%')";

                OleDbCommand cmd = new OleDbCommand(sSQL, sGen.ConnDB_User);
                // OleDb parameters are positional, so the single ? takes this value whatever name
                // is given.
                cmd.Parameters.AddWithValue("@JOBNO", (object)sGen.config_SGen.JOBNO ?? "");
                cmd.ExecuteNonQuery();

                // The delete above runs even when gRD_SUPP_USER is empty, which leaves the job
                // without its single-type rows.
                if (gRD_SUPP_USER.Count > 0)
                {
                    sSQL = "";
                    // The whole table is loaded so that OleDbCommandBuilder can derive commands
                    // from its schema. The rows appended below are in the Added state, so Update
                    // inserts them.
                    sSQL = "Select * From USER_REST_TBL";
                    var dt = new DataTable();
                    OleDbDataAdapter ad = new OleDbDataAdapter();
                    ad.SelectCommand = new OleDbCommand(sSQL, sGen.ConnDB_User);
                    OleDbCommandBuilder cb = new OleDbCommandBuilder(ad);
                    ad.Fill(dt);



                    var sBData = gRD_SUPP_USER.Select(r => r);
                    foreach (var item in sBData)
                    {
                        // Each user support becomes a new DataRow. DSIZE and DLEN are written only
                        // when non-empty, so otherwise those columns stay DBNull, and DLEN gets
                        // the upper-cased EL_PRITERO.UNIT_L appended with no space between.
                        dt.Rows.Add();
                        int index = dt.Rows.Count - 1;
                        dt.Rows[index]["JOBNO"] = sGen.config_SGen.JOBNO;
                        dt.Rows[index]["REST_TAG"] = item.TAG;
                        dt.Rows[index]["REST_TYPE_STR"] = item.TYPE;
                        dt.Rows[index]["REST_MU"] = item.MU;
                        dt.Rows[index]["REST_GAP"] = item.GAP;
                        if (!string.IsNullOrEmpty(item.DSIZE)) dt.Rows[index]["REST_D_PSIZE"] = item.DSIZE;
                        if (!string.IsNullOrEmpty(item.DLEN)) dt.Rows[index]["REST_D_LENGTH"] = item.DLEN + EL_PRITERO.UNIT_L.ToString().ToUpper();
                        dt.Rows[index]["REST_D_CLASSOPT"] = item.DPCLASS;
                    }

                    ad.UpdateCommand = cb.GetUpdateCommand();
                    ad.Update(dt);
                    dt = null;
                }
            }
        }

        /// <summary>
        /// The grid name is matched case-insensitively. For GRDPIPE the column header text passed
        /// through PSize() is prefixed with "PIPE_". For GRDSUPP a text column gives its Binding
        /// path and any other column is treated as a combo box and gives its TextBinding path.
        /// Every other grid gives the bound column's Binding path.
        /// </summary>
        public static string GetBindingPath(DataGrid dataGrid, int columnIndex)
        {
            string strBindingPath = "";

            switch (dataGrid.Name.ToUpper())
            {
                case "GRDPIPE":
                    strBindingPath = "PIPE_" + dataGrid.Columns[columnIndex].Header.ToString().PSize();
                    break;
                case "GRDSUPP":
                    if (dataGrid.Columns[columnIndex] is DataGridTextColumn)
                    {
                        strBindingPath = (((DataGridBoundColumn)dataGrid.Columns[columnIndex]).Binding as System.Windows.Data.Binding).Path.Path;
                    }
                    else
                    {
                        strBindingPath = (((DataGridComboBoxColumn)dataGrid.Columns[columnIndex]).TextBinding as System.Windows.Data.Binding).Path.Path;
                    }
                    break;
                default:
                    strBindingPath = (((DataGridBoundColumn)dataGrid.Columns[columnIndex]).Binding as System.Windows.Data.Binding).Path.Path;
                    break;
            }

            return strBindingPath;
        }


        /// <summary>
        /// Needs cell selection mode and in-range indexes, otherwise it throws ArgumentException.
        /// It clears the current cell selection before adding the one cell, then focuses that cell.
        /// If the row container has not been generated, the row is scrolled into view and looked up
        /// once more. If the row or cell is still missing, the selection is left empty and no error
        /// is raised.
        /// </summary>
        public static void SelectCellByIndex(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to Cell.");

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));

            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
                throw new ArgumentException(string.Format("{0} is an invalid column index.", columnIndex));

            dataGrid.SelectedCells.Clear();

            object item = dataGrid.Items[rowIndex];

            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;

            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }

            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, rowIndex, columnIndex);
                if (cell != null)
                {
                    DataGridCellInfo dataGridCellInfo = new DataGridCellInfo(cell);
                    dataGrid.SelectedCells.Add(dataGridCellInfo);

                    cell.Focus();
                }
            }

        }


        /// <summary>
        /// Casts directly, so a container of another type throws InvalidCastException, while a
        /// container that has not been generated comes back as null.
        /// </summary>
        public static TContainer GetContainerFromIndex<TContainer>(this ItemsControl itemsControl, int index) where TContainer : DependencyObject
        {
            return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
        }


        /// <summary>
        /// True when any generated row container is in edit mode, as found by GetEditingRow.
        /// </summary>
        public static bool IsEditing(DataGrid dataGrid)
        {
            return GetEditingRow(dataGrid) != null;
        }


        /// <summary>
        /// Checks the selected row first, since it is the most likely one to be editing, then every
        /// other index. Rows without a generated container are skipped, so they never count as
        /// editing.
        /// </summary>
        public static DataGridRow GetEditingRow(DataGrid dataGrid)
        {
            int selectedIndex = dataGrid.SelectedIndex;

            if (selectedIndex >= 0)
            {
                DataGridRow selectedRow = dataGrid.GetContainerFromIndex<DataGridRow>(selectedIndex);
                if (selectedRow != null && selectedRow.IsEditing) return selectedRow;
            }

            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                if (i == selectedIndex) continue;

                DataGridRow row = dataGrid.GetContainerFromIndex<DataGridRow>(i);
                if (row != null && row.IsEditing) return row;
            }

            return null;
        }


        /// <summary>
        /// Same guards as SelectCellByIndex, but it returns null instead of throwing. An exception
        /// from ScrollIntoView is caught and also gives null; the cell itself is looked up through
        /// the overload that takes a row container.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            DataGridCell result = null;

            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
                return null;

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                return null;

            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
                return null;


            object item = dataGrid.Items[rowIndex];
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;

            if (row == null)
            {
                try
                {
                    dataGrid.ScrollIntoView(item);
                    row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
                }
                catch
                {
                    return result;
                }
            }

            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, row, columnIndex);
                if (cell != null)
                {
                    return cell;
                }
                return null;
            }
            return null;
        }


        /// <summary>
        /// Looks for the DataGridCellsPresenter in the row's visual tree and applies the row
        /// template once if it has not been built yet. The cell at index column then comes from the
        /// presenter's generator; when it is missing, that column is scrolled into view and looked
        /// up again, and the result may still be null.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }

                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        //bring the column into view
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }


        /// <summary>
        /// Depth-first search in which each child is tested before its own subtree, so the first
        /// match in that order is returned; null when nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Considers only pipe rows with ID_REF 1 and splits their AVAIL_PSIZES on '-' with Split2.
        /// Each size's "PIPE_"+size value must be "a/b" with a numeric b above zero: "6/0" fails,
        /// while "6/12.7" passes. The first empty or failing value sets rowN to that row's ID and
        /// returns. If some sizes were checked and all passed, rowN ends at -1; if none were
        /// checked, rowN keeps the caller's value.
        /// </summary>
        public static void Find_Zero_Pipe_Thk(ref int rowN)
        {
            //Zero thk
            var datas = gRD_PIPE_NOW.Where(r => r.ID_REF == 1);
            foreach(var data in datas)
            {
                var psizes = data.AVAIL_PSIZES.Split2('-');
                for(int i=  0; i< psizes.Length; i++)
                {
                    var val = data.GetValuebyName("PIPE_" + psizes[i]);
                    if(val !="")
                    {
                        var values = data.GetValuebyName("PIPE_" + psizes[i]).Split2('/');
                        if(values.Length == 2 && values[1].IsNumeric() && values[1].ToDouble() > 0)
                        {
                            rowN = -1;
                        }
                        else
                        {
                            rowN = data.ID;
                            return;
                        }
                    }
                    else
                    {
                        rowN = data.ID;
                        return;
                    }
                }           
            }            
        }

        /// <summary>
        /// Returns true on the first difference between a displayed cell and the backup, and false
        /// when nothing differs or the grid is not ready to read.
        /// </summary>
        public static bool IsSupportChanged(DataGrid grdSupp)
        {
            string strText = "";
            string strValue = "";

            int i = 0;
            int j = 0;

            // Fetching the bottom-right cell scrolls it into view when needed. A null result, for
            // example on an empty grid where the row index is -1, makes the grid count as
            // unchanged.
            DataGridCell cell = GetCell(grdSupp, grdSupp.Items.Count-1, grdSupp.Columns.Count-1);
            if(cell == null)
            {
                return false;
            }

            // Column 0 must show non-empty TextBlock text in every row before any comparison;
            // otherwise the grid counts as unchanged.
            for (i= 0; i < grdSupp.Items.Count; i++)
            {
                cell = GetCell(grdSupp, i, 0);
                if (cell != null && cell.Content is TextBlock)
                {                    
                    if ((cell.Content as TextBlock).Text.Trim() == "") return false;
                }
                else
                {
                    return false;
                }
            }

            for (i= 0; i < grdSupp.Items.Count; i++)
            {
                for (j= 1; j< grdSupp.Columns.Count; j++)
                {
                    cell = GetCell(grdSupp, i, j);

                    // Editing cells may hold a TextBox or a ComboBox instead of a TextBlock, so
                    // all three are read as trimmed text; any other content is treated as a
                    // ComboBox.
                    if (cell.Content is TextBlock)
                    {
                        strText = (cell.Content as TextBlock).Text.Trim();
                    }
                    else if (cell.Content is TextBox)
                    {
                        strText = (cell.Content as TextBox).Text.Trim();
                    }
                    else
                    {
                        strText = (cell.Content as ComboBox).Text.Trim();
                    }

                    // Columns 1 to 6 map in order to TYPE, MU, GAP, DSIZE, DLEN and DPCLASS of the
                    // backup entry with the same row index.
                    switch (j)
                    {
                        case 1:
                            strValue = gRD_SUPP_BACKUP[i].TYPE;
                            break;
                        case 2:
                            strValue = gRD_SUPP_BACKUP[i].MU;
                            break;
                        case 3:
                            strValue = gRD_SUPP_BACKUP[i].GAP;
                            break;
                        case 4:
                            strValue = gRD_SUPP_BACKUP[i].DSIZE;
                            break;
                        case 5:
                            strValue = gRD_SUPP_BACKUP[i].DLEN;
                            break;
                        case 6:
                            strValue = gRD_SUPP_BACKUP[i].DPCLASS;
                            break;
                    }
                    if (strText != strValue) return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Uses the same readiness guards as IsSupportChanged; those early false results show no
        /// message.
        /// </summary>
        public static bool IsSupportInputComplete(DataGrid grdSupp)
        {
            string strText = "";

            string strType = "";
            string strMu = "";
            string strGap = "";
            string strDSize = "";
            string strDLen = "";
            string strDClass = "";

            bool bOK = true;

            // Types that need full dummy input; they must match the displayed text exactly,
            // including case.
            string[] DummyAry = { "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES" };

            DataGridCell cell = GetCell(grdSupp, grdSupp.Items.Count - 1, grdSupp.Columns.Count - 1);
            if (cell == null)
            {
                return false;
            }

            for (int i = 0; i < grdSupp.Items.Count; i++)
            {
                cell = GetCell(grdSupp, i, 0);
                if (cell != null && cell.Content is TextBlock)
                {
                    if ((cell.Content as TextBlock).Text.Trim() == "") return false;
                }
                else
                {
                    return false;
                }
            }

            for (int i = 0; i < grdSupp.Items.Count; i++)
            {
                for (int j = 1; j < grdSupp.Columns.Count; j++)
                {
                    cell = GetCell(grdSupp, i, j);

                    if (cell.Content is TextBlock)
                    {
                        strText = (cell.Content as TextBlock).Text.Trim();
                    }
                    else if (cell.Content is TextBox)
                    {
                        strText = (cell.Content as TextBox).Text.Trim();
                    }
                    else
                    {
                        strText = (cell.Content as ComboBox).Text.Trim();
                    }

                    // Reads columns 1 to 6 into the per-field strings in the same order that
                    // IsSupportChanged uses.
                    strText = strText.Trim();

                    switch (j)
                    {
                        case 1:
                            strType = strText;
                            break;
                        case 2:
                            strMu = strText;
                            break;
                        case 3:
                            strGap = strText;
                            break;
                        case 4:
                            strDSize = strText;
                            break;
                        case 5:
                            strDLen = strText;
                            break;
                        case 6:
                            strDClass = strText;
                            break;
                    }                    
                }

                // For a dummy kind, MU and GAP may be empty or numeric, size and class must be
                // non-empty, and length must be numeric. Other types, except "NOT VALID" and
                // "PICK-UP FOR OTHER", check only MU and GAP. The first failing row stops the
                // scan, so strType still names that row's type.
                if (DummyAry.Contains(strType))
                {
                    if (strMu != "" && !strMu.IsNumeric())
                    {
                        bOK = false;
                        break;
                    }
                    if (strGap != "" && !strGap.IsNumeric())
                    {
                        bOK = false;
                        break;
                    }
                    if (strDSize == "")
                    {
                        bOK = false;
                        break;
                    }
                    if (!strDLen.IsNumeric())
                    {
                        bOK = false;
                        break;
                    }
                    if (strDClass == "")
                    {
                        bOK = false;
                        break;
                    }
                }
                else if (strType != "NOT VALID" && strType != "PICK-UP FOR OTHER")
                {
                    if (strMu != "" && !strMu.IsNumeric())
                    {
                        bOK = false;
                        break;
                    }
                    if (strGap != "" && !strGap.IsNumeric())
                    {
                        bOK = false;
                        break;
                    }
                }
            }

            if (!bOK)
            {
                // The warning names the type of the row that failed and is shown only for failures
                // found in the row loop.
                MessageBox.Show("Inputs are NOT complete for [" + strType + "].", "Warning", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                return bOK;
            }


            return bOK;
        }
    }

    partial class Grid_SGen
    {
        /// <summary>
        /// Static fields, so every caller in the process shares one copy of these values.
        /// </summary>
        public static string AMB_TEMP_C = "";
        public static string UNIT_STR = "";

        public static int RowN_Line = 0;
        public static int ColN_Line = 0;

        public static int RowN_Pipe = 0;
        public static int ColN_Pipe = 0;

        public static int RowN_RB = 0;
        public static int ColN_RB = 0;

        public static int RowN_Supp = 0;
        public static int ColN_Supp = 0;

        public static bool Color_Updated_Line = false;
        public static bool Color_Updated_Pipe = false;
        public static bool Color_Updated_RB = false;
        public static bool Color_Updated_Supp = false;
    }
}
