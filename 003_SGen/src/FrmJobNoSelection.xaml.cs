/*
 * Lets the user pick a project number for an import or export, or type a new one when importing.
 * The caller passes in the known numbers, a preselected number and the mode, shows the window,
 * then reads JobNo and IsJobNoSelected once it closes. Window_ContentRendered fills the combo and
 * sets which controls are visible for the mode. cmdOK_Click checks the input and asks for
 * confirmation before it sets the result and closes. The selection and text handlers enable OK
 * only while the checked option has a value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace S_Gen
{
    public partial class FrmJobNoSelection : Window
    {
        public List<string> JobNos;
        public string JobNo;
        public JobNoSelectionModes JobNoSelectionMode { get; set; } = JobNoSelectionModes.Export;
        /// <summary>
        /// Stays false on Cancel, on a failed check or on a declined confirmation, so callers can
        /// tell a real choice from a dismissed window.
        /// </summary>
        public bool IsJobNoSelected = false;

        public FrmJobNoSelection(List<string> jobNos, string jobNo, JobNoSelectionModes _jobNoSelectionMode)
        {
            InitializeComponent();
            
            JobNos = jobNos;
            JobNo = jobNo;
            JobNoSelectionMode = _jobNoSelectionMode;
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // The combo gets a sorted view of JobNos, so JobNos itself keeps its order.
            cmbJobNos.ItemsSource = JobNos.OrderBy(r => r);
            cmbJobNos.SelectedItem = JobNo;

            if (JobNoSelectionMode == JobNoSelectionModes.Import)
            {
                lblTitle.Text = "Select Project Number to import:";
                optNew.Visibility = Visibility.Visible;
                // With no existing numbers to import into, the new-number option is checked and
                // its text box shown, since that is the only usable choice.
                if (JobNos.Count == 0)
                {
                    optNew.IsChecked = true;
                    txtNewPrjNo.Visibility = Visibility.Visible;
                }
                else
                {
                    txtNewPrjNo.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                lblTitle.Text = "Select Project Number to export:";
                // Export only works on existing numbers, so the new-number controls stay hidden.
                optNew.Visibility = Visibility.Hidden;
                txtNewPrjNo.Visibility = Visibility.Hidden;
            }
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            if (optExisting.IsChecked.GetValueOrDefault())
            {
                // Reads the combo's Text rather than SelectedItem.
                JobNo = cmbJobNos.Text;
            }
            else
            {
                // Trimmed and upper-cased, so " ab12 " becomes "AB12".
                string newPrjNo = txtNewPrjNo.Text.Trim().ToUpper();
                if (newPrjNo == "")
                {
                    MessageBox.Show("Please input project number.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtNewPrjNo.Focus();
                    return;
                }

                // Case-insensitive duplicate check: if "ab12" exists, "AB12" is rejected and the
                // window stays open.
                if (JobNos.Select(r => r.ToUpper()).ToList().Contains(newPrjNo))
                {
                    MessageBox.Show("[" + newPrjNo + "] already exists.\r\n", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtNewPrjNo.Focus();
                    return;
                }

                IsJobNoSelected = true;
                JobNo = newPrjNo;
            }

            // Only importing into an existing number overwrites its data, so only that case asks
            // first; Cancel returns and leaves the window open.
            if (JobNoSelectionMode == JobNoSelectionModes.Import && optExisting.IsChecked.GetValueOrDefault())
            {
                MessageBoxResult ans = MessageBox.Show("Do you want to reset support mapping table and user inputs for [" + JobNo + "] by importing data?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (ans != MessageBoxResult.OK) return;
            }

            IsJobNoSelected = true;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void optNew_Click(object sender, RoutedEventArgs e)
        {
            if (optNew.IsChecked.GetValueOrDefault())
            {
                txtNewPrjNo.Visibility = Visibility.Visible;
            }
            else
            {
                txtNewPrjNo.Visibility = Visibility.Hidden;
            }

        }

        private void cmbJobNos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only acts while the existing option is checked, so it doesn't override the state set
            // by the new-number text box.
            if (optExisting.IsChecked.GetValueOrDefault())
            {
                if (cmbJobNos.SelectedIndex != -1)
                {
                    cmdOK.IsEnabled = true;
                }
                else
                {
                    cmdOK.IsEnabled= false;
                }
            }
        }

        private void txtNewPrjNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (optNew.IsChecked.GetValueOrDefault())
            {
                // Whitespace-only input counts as empty and keeps OK disabled.
                if (txtNewPrjNo.Text.Trim() != "")
                {
                    cmdOK.IsEnabled = true;
                }
                else
                {
                    cmdOK.IsEnabled = false;
                }
            }
        }

    }
}
