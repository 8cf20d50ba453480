/*
 * Lets the user edit the elevation and section cut positions of a module before they are written
 * back into the shared ModuleDefineTable. The constructor copies the table's interior Ys and
 * either its Xs or Zs into two local lists. Values are rounded to whole units in mm and to one
 * decimal otherwise, and sorted views of the lists are bound to two list boxes. Add and delete
 * handlers change the lists and rebind, and the add handlers check input against the bounds passed
 * in. Only OK writes back, rebuilding ELs and either Norths or Easts from the list box items while
 * keeping each list's first and last value; Cancel discards every edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// frmCutPlanes.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmCutPlanes : Window
    {
        /// <summary>
        /// Unit and direction settings chosen by the caller; they decide the rounding, the sign
        /// flips and which table list OK rewrites.
        /// </summary>
        Unit_Ls UnitL;
        string NorthDir;
        string MainDir;
        /// <summary>
        /// Bounding coordinates: Y1 and Y2 limit new elevations, and the X or Z pair limits new
        /// sections (negated when the directions call for it), all as open intervals.
        /// </summary>
        double X1, Y1, Z1, X2, Y2, Z2;
        /// <summary>
        /// Shared with the caller and changed in place by cmdOK_Click; nothing is written to it
        /// before OK.
        /// </summary>
        ModuleDefineTable moduleDefineTable;

        /// <summary>
        /// Working copies edited by the add and delete buttons; the list boxes show ordered views
        /// of these lists, not the lists themselves.
        /// </summary>
        List<double> elevations = new List<double>();
        List<double> sections = new List<double>();
        public FrmCutPlanes(Unit_Ls _UnitL, string _NorthDir, string _MainDir,
                                double _X1, double _Y1, double _Z1,
                                double _X2, double _Y2, double _Z2,
                                ModuleDefineTable _moduleDefineTable)
        {
            InitializeComponent();

            UnitL = _UnitL;
            NorthDir = _NorthDir;
            MainDir = _MainDir;
            X1 = _X1;
            Y1 = _Y1;
            Z1 = _Z1;
            X2 = _X2;
            Y2 = _Y2;
            Z2 = _Z2;
            moduleDefineTable = _moduleDefineTable;

            int ii = 0;

            ii = 0;
            // Starts at 1 and stops before the last entry, so the first and last Ys are never
            // offered as editable elevations; with Ys of [0, 3000, 6000, 9000] in mm the list gets
            // 3000 and 6000.
            for (ii = 1; ii < moduleDefineTable.Ys.Count - 1; ii++)
            {
                if (UnitL == Unit_Ls.mm)
                    elevations.Add(Math.Round(moduleDefineTable.Ys[ii], 0));
                else
                    elevations.Add(Math.Round(moduleDefineTable.Ys[ii], 1));
            }
            // OrderBy yields a deferred query over the list, so every later change rebinds
            // ItemsSource to make the box refresh.
            lstElevations.ItemsSource = elevations.OrderBy(r => r);

            ii = 0;
            if (MainDir == "X")
            {
                // Only the first X is skipped here, so the last X is offered as a section; with
                // north at -X the values are negated, so an X of -1500 is listed as 1500.
                for (ii = 1; ii < moduleDefineTable.Xs.Count; ii++)
                {

                    if (NorthDir == "-X")
                    {
                        if (UnitL == Unit_Ls.mm)
                            sections.Add(Math.Round(-moduleDefineTable.Xs[ii], 0));
                        else
                            sections.Add(Math.Round(-moduleDefineTable.Xs[ii], 1));
                    }
                    else
                    {
                        if (UnitL == Unit_Ls.mm)
                            sections.Add(Math.Round(moduleDefineTable.Xs[ii], 0));
                        else
                            sections.Add(Math.Round(moduleDefineTable.Xs[ii], 1));
                    }
                }
            }
            else
            {
                // Any MainDir other than "X" takes the Zs, negated whatever NorthDir is, so a Z of
                // 2000 is listed as -2000.
                for (ii = 1; ii < moduleDefineTable.Zs.Count; ii++)
                {
                    if (UnitL == Unit_Ls.mm)
                        sections.Add(Math.Round(-moduleDefineTable.Zs[ii], 0));
                    else
                        sections.Add(Math.Round(-moduleDefineTable.Zs[ii], 1));
                }
            }
            lstSections.ItemsSource = sections.OrderBy(r => r);
        }

        private void cmdLevelDelete_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected there is nothing to remove, and the cast below would fail on
            // null.
            if (lstElevations.SelectedItem == null) return;

            // List.Remove drops only the first value equal to the selected one.
            elevations.Remove((double)lstElevations.SelectedItem);
            lstElevations.ItemsSource = elevations.OrderBy(r => r);

            // The button is enabled again by the SelectionChanged handler when an item is picked.
            if (elevations.Count == 0) cmdLevelDelete.IsEnabled = false;
        }

        private void cmdSectionDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lstSections.SelectedItem == null) return;

            sections.Remove((double)lstSections.SelectedItem);
            lstSections.ItemsSource = sections.OrderBy(r => r);

            if (sections.Count == 0) cmdSectionDelete.IsEnabled = false;
        }

        private void cmdLevelAdd_Click(object sender, RoutedEventArgs e)
        {
            string msgTitle = @"Input New Elevation";
            // The bounds are exclusive: the check below uses > and <, so Y1 and Y2 themselves are
            // rejected.
            string inputmsg = @"The value should be between " + Y1.ToString() + @" ~ " + Y2.ToString();

            FrmInput frmInput = new FrmInput(msgTitle, inputmsg, "");
            frmInput.ShowDialog();
            string inputValue = frmInput.InputValue;
            // Accepts only a number strictly between Y1 and Y2 that is not already listed; with Y1
            // = 0 and Y2 = 9000, input 4500 is added, while 0, 9000 or a second 4500 brings up the
            // error box.
            if (inputValue.IsNumeric() == true && inputValue.ToDouble() > Y1 && inputValue.ToDouble() < Y2
                                                && elevations.Where(r => r == inputValue.ToDouble()).Count() == 0)
            {
                elevations.Add(inputValue.ToDouble());
                lstElevations.ItemsSource = elevations.OrderBy(r => r);

            }
            else
            {
                MessageBox.Show(@"[" + inputValue + @"] is NOT acceptable value.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void cmdSectionAdd_Click(object sender, RoutedEventArgs e)
        {
            string msgTitle;
            string inputmsg;

            double minValue = 0;
            double maxValue = 0;

            // The range follows the constructor's sign rules: negated coordinates swap their
            // bounds, so X1 = 100 and X2 = 800 give -800 to -100.
            if (NorthDir == "-X")
            {
                if (MainDir == "Z")
                {
                    msgTitle = @"Input New East Coordinate.";
                    minValue = -Z2;
                    maxValue = -Z1;
                }
                else
                {
                    msgTitle = @"Input New North Coordinate.";
                    minValue = -X2;
                    maxValue = -X1;
                }
            }
            else
            {
                if (MainDir == "X")
                {
                    msgTitle = @"Input New East Coordinate.";
                    minValue = X1;
                    maxValue = X2;
                }
                else
                {
                    msgTitle = @"Input New North Coordinate.";
                    // Z sections are always shown negated, so Z1 = 0 and Z2 = 500 give the range
                    // -500 to 0.
                    minValue = -Z2;
                    maxValue = -Z1;
                }
            }

            inputmsg = @"The value should be between " + minValue.ToString() + @" ~ " + maxValue.ToString();

            FrmInput frmInput = new FrmInput(msgTitle, inputmsg, "");
            frmInput.ShowDialog();
            string inputValue = frmInput.InputValue;
            // Same rule as for elevations: strictly inside the range and not already listed.
            if (inputValue.IsNumeric() == true && inputValue.ToDouble() > minValue && inputValue.ToDouble() < maxValue
                                               && sections.Where(r => r == inputValue.ToDouble()).Count() == 0)
            {
                sections.Add(inputValue.ToDouble());
                lstSections.ItemsSource = sections.OrderBy(r => r);
            }
            else
            {
                MessageBox.Show(@"[" + inputValue + @"] is NOT acceptable value.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// A selection change re-enables the delete button that an emptied list turned off.
        /// </summary>
        private void lstElevations_SelectionChanged(object sender, SelectionChangedEventArgs e) { cmdLevelDelete.IsEnabled = true; }
        private void lstSections_SelectionChanged(object sender, SelectionChangedEventArgs e) { cmdSectionDelete.IsEnabled = true; }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            double first, last;

            // The first and last ELs are kept as fixed bounds and the rest is replaced by the list
            // box items; ELs must hold at least one value, or First throws.
            first = moduleDefineTable.ELs.First();
            last = moduleDefineTable.ELs.Last();
            moduleDefineTable.ELs.Clear();
            moduleDefineTable.ELs.Add(first);
            moduleDefineTable.ELs.Add(last);
            foreach (var item in lstElevations.Items)
            {
                moduleDefineTable.ELs.Add((double)item);
            }

            // Distinct drops an item equal to a kept bound, then the list is sorted; ELs [0, 9000]
            // with items 4500 and 9000 become [0, 4500, 9000].
            moduleDefineTable.ELs = moduleDefineTable.ELs.Distinct().OrderBy(r => r).ToList();

            // Only north -X with main X, or north -Z with main Z, sends sections into Norths;
            // every other combination writes them into Easts, with the same keep-bounds rebuild.
            if ((NorthDir == "-X" && MainDir == "X") || (NorthDir == "-Z" && MainDir == "Z"))
            {
                first = moduleDefineTable.Norths.First();
                last = moduleDefineTable.Norths.Last();
                moduleDefineTable.Norths.Clear();
                moduleDefineTable.Norths.Add(first);
                moduleDefineTable.Norths.Add(last);
                foreach (var item in lstSections.Items)
                {
                    moduleDefineTable.Norths.Add((double)item);
                }

                moduleDefineTable.Norths = moduleDefineTable.Norths.Distinct().OrderBy(r => r).ToList();
            }
            else
            {
                first = moduleDefineTable.Easts.First();
                last = moduleDefineTable.Easts.Last();
                moduleDefineTable.Easts.Clear();
                moduleDefineTable.Easts.Add(first);
                moduleDefineTable.Easts.Add(last);
                foreach (var item in lstSections.Items)
                {
                    moduleDefineTable.Easts.Add((double)item);
                }

                moduleDefineTable.Easts = moduleDefineTable.Easts.Distinct().OrderBy(r => r).ToList();
            }

            // No result flag is set; the caller sees the edits only through the shared table.
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
