/*
 * Shows a caller-supplied list of USERINPUT_RB_TBL rows in a grid whose columns are all built in
 * code, and lets the user edit only the weight of each row. The grid is bound straight to the
 * caller's list, so edits land in the caller's own objects and the caller sees them once the
 * window closes. CmdOK_Click and Window_Closing run the same negative-weight test, so the window
 * stays open until every RB_WGT is zero or more.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using RalleTro.Tools;

namespace S_Report
{
    public partial class FrmUserInputforRB : Window
    {
        public FrmUserInputforRB(List<USERINPUT_RB_TBL> _uSERINPUT_RB_TBLs, string uNIT_WGN)
        {
            InitializeComponent();

            // The field holds the same list reference the caller passed, so the row objects the
            // grid edits are the caller's own, not copies.
            this.uSERINPUT_RB_TBLs = _uSERINPUT_RB_TBLs;
            grdUserInputforRB.ItemsSource = uSERINPUT_RB_TBLs;

            // Turning off row adding, row deleting, column reordering and sorting keeps the grid
            // rows exactly the list's entries, in the list's order.
            grdUserInputforRB.CanUserAddRows = false;
            grdUserInputforRB.CanUserDeleteRows = false;
            grdUserInputforRB.CanUserReorderColumns = false;
            grdUserInputforRB.CanUserSortColumns = false;
            // Clearing drops any columns present at this point, so the grid holds only the five
            // columns built below.
            grdUserInputforRB.Columns.Clear();

            // One right-aligning TextBlock style is shared by every column for display mode.
            Style alignR = new Style(typeof(TextBlock));
            Setter alignSetter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            alignR.Setters.Add(alignSetter);

            DataGridTextColumn newTextColumn = new DataGridTextColumn();
            newTextColumn.Header = "Element \r\nID";
            newTextColumn.Binding = new Binding("EL_ID");
            newTextColumn.IsReadOnly = true;
            // The four identifying columns are read-only and each gets the same cell style from
            // MyFunctions.SetStyleFBColor, called with black and silver.
            newTextColumn.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            newTextColumn.ElementStyle = alignR;
            grdUserInputforRB.Columns.Add(newTextColumn);
            // Star widths share the spare width by ratio: with 1, 1, 1 and 2 on the first four
            // columns, the name column gets twice the share of each ID or node column, e.g. 200 of
            // 500 units.
            grdUserInputforRB.Columns[grdUserInputforRB.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            newTextColumn = new DataGridTextColumn();
            newTextColumn.Header = "Node\r\n(From)";
            newTextColumn.Binding = new Binding("EL_FROM");
            newTextColumn.IsReadOnly = true;
            newTextColumn.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            newTextColumn.ElementStyle = alignR;
            grdUserInputforRB.Columns.Add(newTextColumn);
            grdUserInputforRB.Columns[grdUserInputforRB.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            newTextColumn = new DataGridTextColumn();
            newTextColumn.Header = "Node\r\n(To)";
            newTextColumn.Binding = new Binding("EL_TO");
            newTextColumn.IsReadOnly = true;
            newTextColumn.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            newTextColumn.ElementStyle = alignR;
            grdUserInputforRB.Columns.Add(newTextColumn);
            grdUserInputforRB.Columns[grdUserInputforRB.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            newTextColumn = new DataGridTextColumn();
            newTextColumn.Header = "Element\r\nName";
            newTextColumn.Binding = new Binding("EL_NAME");
            newTextColumn.IsReadOnly = true;
            newTextColumn.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            newTextColumn.ElementStyle = alignR;
            grdUserInputforRB.Columns.Add(newTextColumn);
            grdUserInputforRB.Columns[grdUserInputforRB.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);

            // A separate TextBox style is needed because editing a cell swaps its TextBlock for a
            // TextBox, which would otherwise not be right-aligned.
            Style editR = new Style(typeof(TextBox));
            alignSetter = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            editR.Setters.Add(alignSetter);

            newTextColumn = new DataGridTextColumn();
            // The \r\n puts the unit on a second header line, so a unit of "kgf" gives "Weight"
            // above "(kgf)".
            newTextColumn.Header = "Weight\r\n(" + uNIT_WGN + ")";
            // This is the only column not marked read-only. A committed edit writes straight into
            // RB_WGT of the bound row, and the binding does not write back text that cannot
            // convert to a double.
            newTextColumn.Binding = new Binding("RB_WGT");
            newTextColumn.ElementStyle = alignR;
            newTextColumn.EditingElementStyle = editR;

            grdUserInputforRB.Columns.Add(newTextColumn);
        }

        private List<USERINPUT_RB_TBL> uSERINPUT_RB_TBLs;

        private void CmdOK_Click(object sender, RoutedEventArgs e)
        {
            // FrmUserInputforRB 창 안의 설정값 검사 ── 잘못된 값이면 경고만 띄우고 창을 그대로 둔다
            if (uSERINPUT_RB_TBLs.Where(r => r.RB_WGT < 0).Count() == 0)
            {
                // Close still raises Closing, where the same test runs again and passes.
                this.Close();
            }
            else
            {
                // The window stays open so the user can correct the negative entries, and no row
                // is changed here.
                MessageBox.Show("Weight value should be zero or above zero.", "Wanring", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

        }

        private void grdUserInputforRB_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        private void grdUserInputforRB_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void grdUserInputforRB_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }
        /// <summary>
        /// This test also covers closing from the title bar, which the check in CmdOK_Click does
        /// not reach. When no weight is negative, the close goes through.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 음수 Weight 값이 남아 있으면 창 닫기를 막는다.
            if (uSERINPUT_RB_TBLs.Where(r => r.RB_WGT < 0).Count() > 0)
            {
                e.Cancel = true;
            }

        }
    }
}
