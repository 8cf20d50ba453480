/*
 * A WPF DataGrid column that shows its bound value as right-aligned read-only text and picks an
 * editor from the row's ID_REF. A value of 0 gets an editable combo box over ItemsSource_PipeMatl.
 * A value of 4 gets one over ItemsSource_InsulMatl, and any other value gets a plain text box.
 * PrepareCellForEdit then focuses whichever editor was built and returns its current text.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace S_Gen
{
    public class DataGridColumnPipe : DataGridBoundColumn
    {
        public List<string> ItemsSource_PipeMatl { get; set; }
        public List<string> ItemsSource_InsulMatl { get; set; }

        protected override System.Windows.FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Cell의 read only 모드에서 Multi binding이 안되는 문제점 해결
            TextBlock txtBlock = new TextBlock();
            // The column's own Binding is reused by every editor below, so the display and edit
            // modes read and write the same property.
            BindingOperations.SetBinding(txtBlock, TextBlock.TextProperty, this.Binding);

            txtBlock.TextAlignment = System.Windows.TextAlignment.Right;
            return txtBlock;
        }
        protected override System.Windows.FrameworkElement GenerateEditingElement(
                DataGridCell cell, object dataItem)
        {
            // 구분(ID) 이 있는 경우 자재이므로 반드시 List<>에서 선택하도록...
            int item = (dataItem as GRD_PIPE).ID_REF;
            if (item == 0 /*파이프*/)
            {
                ComboBox comboBox = new ComboBox() { IsEditable = true };
                // Binding Text rather than SelectedItem lets an editable combo store a typed value
                // that is not in the list.
                BindingOperations.SetBinding(comboBox, ComboBox.TextProperty, this.Binding);
                comboBox.ItemsSource = ItemsSource_PipeMatl;
                comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top; // 세로 정렬 상단
                comboBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left; // 가로 정렬 좌측
                comboBox.Padding = new System.Windows.Thickness(0, 0, 0, 0); // 가운데 정렬 시 수직 정렬 맟춤을 위한 여백 설정
                
                return comboBox;
            }
            else if (item == 4 /*보온재*/)
            {
                ComboBox comboBox = new ComboBox() { IsEditable = true };
                BindingOperations.SetBinding(comboBox, ComboBox.TextProperty, this.Binding);
                // If this list was never assigned, the combo still edits as free text but offers
                // no choices.
                comboBox.ItemsSource = ItemsSource_InsulMatl;
                comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top; // 세로 정렬 상단
                comboBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right; // 가로 정렬 우측
                comboBox.Padding = new System.Windows.Thickness(0, 0, 0, 0); // 가운데 정렬 시 수직 정렬 맟춤을 위한 여백 설정

                return comboBox;
            }
            else // 기타
            {
                TextBox textBox = new TextBox();
                textBox.TextAlignment = System.Windows.TextAlignment.Right;
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, this.Binding);

                return textBox;
            }
        }

        // focus 를 자동으로 주기 위함
        protected override object PrepareCellForEdit(
            System.Windows.FrameworkElement editingElement, System.Windows.RoutedEventArgs editingEventArgs)
        {
            // 자재인 경우 Combobox, 기타인 경우 Textbox
            if (editingElement is ComboBox)
            {
                ComboBox comboBox = editingElement as ComboBox;
                if (comboBox == null)
                    return null;

                comboBox.Focus();

                // The returned text is what the DataGrid keeps as the unedited value, passed back
                // to CancelCellEdit when the edit is cancelled.
                return comboBox.Text;
            }
            else
            {
                TextBox txt = editingElement as TextBox;
                if (txt == null)
                    return null;

                // All text is selected before focusing, so typing replaces the old value instead
                // of appending to it.
                txt.SelectAll();
                txt.Focus();

                return txt.Text;
            }
        }
    }
}
