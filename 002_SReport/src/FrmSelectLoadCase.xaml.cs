/*
 * Asks the user which load cases to use as spring hot cases. Only cases whose LCASE is "(OPE)" are
 * listed, and those already flagged LCASE_ISFORSPRHOT start out selected. OK copies the selected
 * case numbers into SpringHotLoadCaseNums for the caller. Cancel closes without changing that
 * list.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSelectLoadCase.xaml
    /// </summary>
    public partial class FrmSelectLoadCase : Window
    {
        List<LCASES_TBL> lCASES_TBLs;
        List<L_HANGERS_TBL> lHANGERS_TBLs;
        List<OUTPUT_RESTRAINTS_TBL> outputRESTRAINTS_TBLs;
        List<OUTPUT_DISPLACEMENTS_TBL> outputDISPLACEMENTS_TBLs;
        SReport sReport;

        public List<int> SpringHotLoadCaseNums = new List<int>();
        public FrmSelectLoadCase(SReport _sReport)
        {
            InitializeComponent();

            sReport = _sReport;

            // The list shows only cases whose LCASE is exactly "(OPE)".
            lstLoadCases.ItemsSource = sReport.LCASES_TBLs.Where(r => r.LCASE == "(OPE)");

            // The preselection filters the whole table by its flag, not the "(OPE)" subset shown
            // above.
            var forListBox = sReport.LCASES_TBLs.Where(r => r.LCASE_ISFORSPRHOT == true);
			if (forListBox != null) foreach (var lca in forListBox)
            {
                lstLoadCases.SelectedItems.Add(lca);
            }
		}

		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
            // The list is rebuilt from the current selection on every OK, so earlier results are
            // discarded.
            SpringHotLoadCaseNums.Clear();
            // With nothing selected, OK returns without closing, and SpringHotLoadCaseNums is left
            // empty.
            if (lstLoadCases.SelectedItems.Count > 0) foreach (LCASES_TBL li in lstLoadCases.SelectedItems)
            {
                    SpringHotLoadCaseNums.Add(li.LCASE_NUM);
            }
            else return;

            this.Close();
        }

		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// OK is enabled only while at least one case is selected.
		/// </summary>
		private void lstLoadCases_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (lstLoadCases.SelectedItem != null) cmdOK.IsEnabled = true;
            else cmdOK.IsEnabled = false;
		}
	}
}
