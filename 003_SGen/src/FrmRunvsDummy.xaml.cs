/*
 * Loads a rule's run-to-dummy string into an editable grid, checks the rows on OK and writes them
 * back as one sorted string. The caller sets JOBNO, RULE_ID, RunvsDummy and pRJ_REST_MAPP_TBL
 * before showing the window, and reads RunvsDummy2 after it closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// Edits a support mapping rule's table of dummy sizes per run size, kept as comma-separated
    /// "run:dummy" size-code pairs (e.g. "09:08,11:09"). OK leaves the edited table in
    /// RunvsDummy2; Cancel leaves it empty.
    /// </summary>
    public partial class FrmRunvsDummy : Window
    {
        public string JOBNO { get; set; } = "";
        public int RULE_ID { get; set; } = -1;
        public string RunvsDummy { get; set; } = "";
        public string RunvsDummy2 { get; private set; } = "";
        public List<REST_MAPP_TBL> pRJ_REST_MAPP_TBL { get; set; }

        /// <summary>
        /// One pair of the table; the NPS columns show what the size codes stand for.
        /// </summary>
        public class RunDummyRow
        {
            public string RUN { get; set; } = "";
            public string DUMMY { get; set; } = "";
            /// <summary>
            /// Codes are padded to three digits before lookup, so "9" becomes "009"; a blank code
            /// shows a blank NPS rather than a lookup.
            /// </summary>
            public string RUN_NPS => RUN.Trim() == "" ? "" : RUN.Trim().PadLeft(3, '0').PSize_NPS();
            public string DUMMY_NPS => DUMMY.Trim() == "" ? "" : DUMMY.Trim().PadLeft(3, '0').PSize_NPS();
        }

        private readonly ObservableCollection<RunDummyRow> rows = new ObservableCollection<RunDummyRow>();

        public FrmRunvsDummy()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the rule id is not in the list, the title shows only the project line.
            REST_MAPP_TBL rule = pRJ_REST_MAPP_TBL?.FirstOrDefault(r => r.RULE_ID == RULE_ID);
            lblTitle.Text = "Project: " + JOBNO + (rule != null ? "\r\nRule: " + rule.RULE_DESC : "");
            // Entries without a colon are skipped; an entry with several colons keeps only its
            // first two parts.
            foreach (string pair in (RunvsDummy ?? "").Split(',').Where(p => p.Contains(":")))
            {
                string[] parts = pair.Split(':');
                rows.Add(new RunDummyRow { RUN = parts[0].Trim(), DUMMY = parts[1].Trim() });
            }
            grdRunvsDummy.ItemsSource = rows;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Pending grid edits are committed first, so the last typed cell is part of the check.
            grdRunvsDummy.CommitEdit();
            // Rows blank on both sides are dropped without a warning; a row with only one side
            // filled fails the numeric check.
            var pairs = rows.Where(r => r.RUN.Trim() != "" || r.DUMMY.Trim() != "").ToList();
            RunDummyRow bad = pairs.FirstOrDefault(r => !r.RUN.Trim().IsNumeric() || !r.DUMMY.Trim().IsNumeric());
            if (bad != null)
            {
                MessageBox.Show("Each row needs a numeric run size code and dummy size code.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                grdRunvsDummy.SelectedItem = bad;
                return;
            }
            // Pairs are sorted numerically by run code, so rows "11:09" and "09:08" give
            // "09:08,11:09". Zero filled rows give an empty string, the same result as Cancel.
            RunvsDummy2 = string.Join(",", pairs.OrderBy(r => r.RUN.Trim().ToInt32()).Select(r => r.RUN.Trim() + ":" + r.DUMMY.Trim()));
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            RunvsDummy2 = "";
            Close();
        }
    }
}
