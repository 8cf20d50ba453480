/*
 * Helpers that find the DataGrid row in edit mode. They check the selected row first, then every
 * other row whose container has been generated.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalleTro
{
    public static class Grid_SPDFViewer
    {
        public static bool IsEditing(DataGrid dataGrid)
        {
            return GetEditingRow(dataGrid) != null;
        }

        public static DataGridRow GetEditingRow(DataGrid dataGrid)
        {
            int selectedIndex = dataGrid.SelectedIndex;
            if (selectedIndex >= 0)
            {
                DataGridRow selectedRow = dataGrid.GetContainerFromIndex<DataGridRow>(selectedIndex);
                if (selectedRow != null && selectedRow.IsEditing) return selectedRow;
            }

            // The selected index is skipped because it was already tested. Rows without a
            // generated container return null and are skipped.
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                if (i != selectedIndex)
                {
                    DataGridRow row = dataGrid.GetContainerFromIndex<DataGridRow>(i);
                    if (row != null && row.IsEditing) return row;
                }
            }

            return null;
        }

        public static TContainer GetContainerFromIndex<TContainer>(this ItemsControl itemsControl, int index) where TContainer : DependencyObject
        {
            // The direct cast throws if the container is not a TContainer. A null container passes
            // through as null.
            return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
        }
    }
}
