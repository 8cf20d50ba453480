/*
 * Edits the support mapping rules of one job, and sets up a grid whose rows are REST_SPECIAL_TBLs
 * items. The rules of all jobs share the PRJ_REST_MAPP_TBLs list. The list box shows only the
 * rules whose JOBNO matches, ordered by RULE_ID. Adding, updating, removing and resetting all
 * rebuild that filtered view, because a LINQ query over a List does not report changes. Selecting
 * a rule loads its string fields into the editor with isByUser off, so only later user edits turn
 * fields blue and enable Update. CmdUpdate_Click validates the editor and writes it back into the
 * selected rule, while Apply and Cancel only set IsCancelled and close.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media;
using System.Linq;

using Microsoft.Win32;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Data;

namespace SPDFViewer
{
    public partial class FrmSupportMappingnSpecial : Window
    {
        /// <summary>
        /// Decides which support types the constructor offers and whether fmSPad is shown. It also
        /// decides which standard the reset question names.
        /// </summary>
        public Companies COMPANY;
        /// <summary>
        /// Holds the rules of every job. Each handler filters by JOBNO, so rules of other jobs stay
        /// untouched. Edits change the items in place, so the list already holds them when the
        /// window closes by Apply or by Cancel.
        /// </summary>
        public List<REST_MAPP_TBL> PRJ_REST_MAPP_TBLs;
        /// <summary>
        /// Template read by CmdReset_Click. The reset copies its fields into new objects, so the
        /// items here are not modified.
        /// </summary>
        public List<REST_MAPP_TBL> STD_REST_MAPP_TBLs;
        /// <summary>
        /// Row source for the grid that DisplayOption_SUPPORT configures; the rule editor does not
        /// use it.
        /// </summary>
        public List<REST_SPECIAL_TBL> REST_SPECIAL_TBLs;

        /// <summary>
        /// Filter key for the rule list. Window_Activated turns a null value into "_", which
        /// CmdReset_Click treats as the no-job case.
        /// </summary>
        public string JOBNO = "";
        /// <summary>
        /// Read only by DisplayOption_SUPPORT to label the unit: inch gives "inch", any other value
        /// gives "mm".
        /// </summary>
        private Unit_Ls unit_L = Unit_Ls.mm;

        /// <summary>
        /// Separates user edits from values the code loads into controls. While it is false, the
        /// change handlers neither turn controls blue nor enable cmdUpdate; the support type
        /// handler still updates fmDummy.
        /// </summary>
        private bool isByUser = false;
        /// <summary>
        /// False after Apply and true after Cancel. Closing by CmdClose or the title bar leaves the
        /// value it had, which starts as false.
        /// </summary>
        public bool IsCancelled = false;
        /// <summary>
        /// Set by moving, updating, removing and resetting rules; adding a rule alone leaves it
        /// unchanged. CmdCancel_Click asks for confirmation only when it is true.
        /// </summary>
        public bool IsDataChanged = false;

        /// <summary>
        /// Cleared each time DisplayOption_SUPPORT rebuilds the grid; nothing in this class sets it
        /// to true.
        /// </summary>
        public bool Color_Updated_Supp = false;

        /// <summary>
        /// Fills the support type combo. The strings must match the RULE_TYPE text stored in rules,
        /// because loading a rule selects the item by SelectedValue equality. They must also match
        /// the case labels in CmbSuppType_SelectionChanged, which decide whether the dummy frame
        /// appears.
        /// </summary>
        public FrmSupportMappingnSpecial(Companies _company, Unit_Ls _unit_L)
        {
            InitializeComponent();
            COMPANY = _company;
            unit_L = _unit_L;

            this.Title = string.Format("Support Mapping [Company: {0}", _company);
            // The dummy frame starts hidden. It becomes visible when a rule with a dummy size
            // option 0 to 3 is loaded, or when a dummy support type is chosen.
            fmDummy.Visibility = Visibility.Hidden;

            // fmSPad is collapsed for every company except the one that also gets the extra
            // sliding pad types below. So the pad checkbox and friction box exist only for that
            // company.
            if (COMPANY != Companies.ALBERTA_HIGH_TEMP)
            {
                fmSPad.Visibility = Visibility.Collapsed;
            }

            // The items are added in this order: common types, a company-specific block, the
            // sliding pad types, then a fixed tail. The order varies by company, so rules store
            // the type text rather than the index.
            cmbSuppType.Items.Clear();
            cmbSuppType.Items.Add("GUIDE");
            cmbSuppType.Items.Add("LIM");
            cmbSuppType.Items.Add("3-WAY(GUIDE & LIM)");
            cmbSuppType.Items.Add("3-WAY(X & Z)");
            cmbSuppType.Items.Add("HOLD-DOWN");
            cmbSuppType.Items.Add("U-BOLT/HOLD-DOWN(GUIDE)");
            cmbSuppType.Items.Add("U-BOLT/HOLD-DOWN(GUIDE & LIM)");

            // Three branches: one company gets the bracket-prefixed block, a second gets the
            // "(HW)" combinations, and all others get only the three plain base and dummy types.
            if (COMPANY == Companies.ALBERTA_HIGH_TEMP)
            {
                cmbSuppType.Items.Add("(GARNEMEX) HOLD-DOWN(LIM)");
                cmbSuppType.Items.Add("(GARNEMEX) BASE SUPPORT");
                cmbSuppType.Items.Add("(GARNEMEX) GUB");
                cmbSuppType.Items.Add("(GARNEMEX) HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("(GARNEMEX) HORIZONTAL TWO DUMMIES");
                cmbSuppType.Items.Add("(GARNEMEX) GUIDE W/ RESTING FOR RISER");
            }
            else if (COMPANY == Companies.ALBERTA_ELMEBEX)
            {
                cmbSuppType.Items.Add("BASE SUPPORT");
                cmbSuppType.Items.Add("(HW) BASE SUPPORT & GUIDE");
                cmbSuppType.Items.Add("(HW) BASE SUPPORT & D.STOP");
                cmbSuppType.Items.Add("(HW) BASE SUPPORT & F.ANCHOR");
                cmbSuppType.Items.Add("(HW) BASE SUPPORT & EWNS STOP");
                cmbSuppType.Items.Add("HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("(HW) HORIZONTAL DUMMY & GUIDE");
                cmbSuppType.Items.Add("(HW) HORIZONTAL DUMMY & D.STOP");
                cmbSuppType.Items.Add("(HW) HORIZONTAL DUMMY & 3-WAY");
                cmbSuppType.Items.Add("(HW) HORIZONTAL DUMMY & U-BOLT/G");
                cmbSuppType.Items.Add("(HW) HORIZONTAL DUMMY & U-BOLT/A");
                cmbSuppType.Items.Add("HORIZONTAL TWO DUMMIES");
                cmbSuppType.Items.Add("(HW) HORIZONTAL TWO DUMMIES & GUIDE");
                cmbSuppType.Items.Add("(HW) HORIZONTAL TWO DUMMIES & D.STOP");
                cmbSuppType.Items.Add("(HW) HORIZONTAL TWO DUMMIES & 3-WAY");
                cmbSuppType.Items.Add("(HW) HORIZONTAL TWO DUMMIES & U-BOLT/A");
            }
            else
            {
                cmbSuppType.Items.Add("BASE SUPPORT");
                cmbSuppType.Items.Add("HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("HORIZONTAL TWO DUMMIES");
            }

            cmbSuppType.Items.Add("SLIDING PAD");

            if (COMPANY == Companies.ALBERTA_HIGH_TEMP)
            {
                cmbSuppType.Items.Add("SLIDING PAD + SHOE");
                cmbSuppType.Items.Add("SLIDING PAD FOR GUIDE");
                cmbSuppType.Items.Add("SLIDING PAD FOR LIM");
            }

            cmbSuppType.Items.Add("SPRING HANGER");
            cmbSuppType.Items.Add("FULL ANCHOR");
            cmbSuppType.Items.Add("X");
            cmbSuppType.Items.Add("Y");
            cmbSuppType.Items.Add("Z");

            // The resting label names +Z or +Y depending on EL_PRITERO.IsZUp. A stored type that
            // names the other axis finds no item, and the combo stays empty when that rule is
            // loaded.
            if (EL_PRITERO.IsZUp) cmbSuppType.Items.Add("RESTING(+Z) FOR RISER");
            else cmbSuppType.Items.Add("RESTING(+Y) FOR RISER");

            cmbSuppType.Items.Add("NOT VALID");
            cmbSuppType.Items.Add("PICK-UP FOR OTHER");
        }

        /// <summary>
        /// Opens FrmRunvsDummy2 for the selected rule's run-vs-dummy table. With no selection,
        /// ruleID stays -1 and the default table is used.
        /// </summary>
        private void CmdRunvsDummy_Click(object sender, RoutedEventArgs e)
        {
            string runvsDummy = "";
            int ruleID = -1;

            if (lstSuppMappingRules.SelectedItem != null)
            {
                ruleID = (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_ID;
                runvsDummy = (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_RUN_VS_DUMMY;
            }

            // Fallback used when the selected rule has no stored table or nothing is selected. It
            // is a comma-separated list of colon-separated pairs. The dialog is always seeded from
            // the stored rule, not from a pending value in cmdRunvsDummy.Tag.
            if (runvsDummy == "")
            {
                runvsDummy = "09:08,11:09,13:11,15:13,17:15,19:17,21:19,23:21,25:23,27:23,29:25,33:29,35:29,37:33,39:33";
            }

            // Besides the job and rule ID, the dialog receives the shared rule list itself.
            FrmRunvsDummy2 _frmRunvsDummy = new FrmRunvsDummy2
            {
                JOBNO = this.JOBNO,
                RULE_ID = ruleID,
                RunvsDummy = runvsDummy,
                pRJ_REST_MAPP_TBL = this.PRJ_REST_MAPP_TBLs
            };
            _frmRunvsDummy.ShowDialog();

            // The result is kept only when it is non-empty and differs from the pending Tag. It
            // goes into cmdRunvsDummy.Tag, not into the rule, and CmdUpdate_Click later copies it
            // into RULE_RUN_VS_DUMMY. Cancelling the dialog with an empty result changes nothing.
            if (_frmRunvsDummy.RunvsDummy2 != "" && cmdRunvsDummy.Tag.ToString() != _frmRunvsDummy.RunvsDummy2)
            {
                cmdRunvsDummy.Tag = _frmRunvsDummy.RunvsDummy2;
                cmdRunvsDummy.Foreground = Brushes.Blue;
                cmdUpdate.IsEnabled = true;
                cmdUpdate.Focus();
            }
        }

        /// <summary>
        /// Activated fires each time the window regains focus, so both steps here are guarded
        /// against running more than once.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (JOBNO == null) JOBNO = "_";
            // Built on the first activation only; the handlers that add, remove or reset rules
            // reassign ItemsSource themselves. A null JOBNO is mapped to "_" first so the filter has a
            // key to match; "_" is also what CmdReset_Click treats as the no-job case.
            if (lstSuppMappingRules.ItemsSource == null)
                lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);

            // Returns once the sizes are loaded. Each number from 1 to 99 is passed unpadded
            // through PSize_NPS, empty results are skipped, and an inch mark is appended to the
            // rest. Stored RULE_D_SIZE_COMP values must equal these strings exactly to be selected
            // later.
            if (cmbDummySize.Items.Count > 0) return;
            cmbDummySize.Items.Clear();
            for (int i = 1; i <= 99; i++)
            {
                string subString = i.ToString().PSize_NPS();
                if (subString != "") cmbDummySize.Items.Add(subString + "\"");
            }
        }

        private void CmdClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Loads the selected rule into the editor. The edit controls are enabled first, even when
        /// the selection was cleared.
        /// </summary>
        private void lstSuppMappingRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = 0, j = 0;
            txtDesc.IsEnabled = true;
            txtRule1.IsEnabled = true;
            cmbRule1.IsEnabled = true;
            chkAnd.IsEnabled = true;
            txtRule2.IsEnabled = true;
            cmbRule2.IsEnabled = true;
            cmbSuppType.IsEnabled = true;
            cmdRemove.IsEnabled = true;

            // isByUser is turned off so the values loaded below don't mark fields as changed. It
            // is turned back on only at the end, so after the early return for an empty selection
            // it stays off until another handler sets it.
            isByUser = false;

            // SelectedIndex is -1 when the list is empty and while ItemsSource is set to null
            // during a rebuild.
            if (lstSuppMappingRules.SelectedIndex == -1) return;

            i = lstSuppMappingRules.SelectedIndex;
            REST_MAPP_TBL selItem = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;

            txtDesc.Text = selItem.RULE_DESC;
            // Clearing first makes the combo raise SelectionChanged even when the type equals the
            // previous one. CmbSuppType_SelectionChanged then re-evaluates fmDummy, because that
            // switch runs regardless of isByUser.
            cmbSuppType.SelectedValue = null; cmbSuppType.SelectedValue = selItem.RULE_TYPE;

            // RULE_1 and RULE_2 hold combo indices as strings, e.g. "0"; the value "-1" means no
            // choice.
            cmbRule1.SelectedIndex = selItem.RULE_1.ToInt32();
            txtRule1.Text = selItem.RULE_1TEXT;

            // RULE_AND holds "True" or "False", the text that bool?.ToString produces in
            // CmdUpdate_Click.
            chkAnd.IsChecked = selItem.RULE_AND.ToBool();

            cmbRule2.Visibility = Visibility.Visible;
            txtRule2.Visibility = Visibility.Visible;

            // When AND is off, the second keyword is hidden and cleared in the controls. The rule
            // itself already holds RULE_2 "-1" from the last update.
            if (chkAnd.IsChecked.Value)
            {
                cmbRule2.Visibility = Visibility.Visible;
                txtRule2.Visibility = Visibility.Visible;

                cmbRule2.SelectedIndex = selItem.RULE_2.ToInt32();
                txtRule2.Text = selItem.RULE_2TEXT;
            }
            else
            {
                cmbRule2.Visibility = Visibility.Hidden;
                txtRule2.Visibility = Visibility.Hidden;

                cmbRule2.SelectedIndex = -1;
                txtRule2.Text = "";
            }

            // RULE_D_SIZE_OPT chooses the size input. 0 shows cmbDummySize, 1 shows
            // cmbDummySizeComp, 2 shows that list plus the table button, and 3 shows the button
            // alone. "-1", stored for rules without a dummy, hides fmDummy.
            cmbDummySizeOption.SelectedIndex = selItem.RULE_D_SIZE_OPT.ToInt32();

            // This replaces the visibility that the support type handler set a moment earlier, so
            // the stored size option alone decides whether fmDummy shows.
            fmDummy.Visibility = Visibility.Visible;
            switch (cmbDummySizeOption.SelectedIndex)
            {
                case 0:
                    cmbDummySize.Visibility = Visibility.Visible;
                    cmbDummySizeComp.Visibility = Visibility.Hidden;
                    cmdRunvsDummy.Visibility = Visibility.Hidden;

                    break;
                case 1:
                    cmbDummySize.Visibility = Visibility.Hidden;
                    cmbDummySizeComp.Visibility = Visibility.Visible;
                    cmdRunvsDummy.Visibility = Visibility.Hidden;

                    break;
                case 2:
                    cmbDummySize.Visibility = Visibility.Hidden;
                    cmbDummySizeComp.Visibility = Visibility.Visible;
                    cmdRunvsDummy.Visibility = Visibility.Visible;

                    break;
                case 3:
                    cmbDummySize.Visibility = Visibility.Hidden;
                    cmbDummySizeComp.Visibility = Visibility.Hidden;
                    cmdRunvsDummy.Visibility = Visibility.Visible;
                    break;
                default:
                    fmDummy.Visibility = Visibility.Hidden;
                    break;
            }

            // The size is matched as text. RULE_D_SIZE_COMP must equal one of the strings built in
            // Window_Activated, including the inch mark, or nothing is selected.
            if (cmbDummySizeOption.SelectedIndex == 0)
            {
                cmbDummySize.SelectedItem = null;
                cmbDummySize.SelectedItem = selItem.RULE_D_SIZE_COMP;
            }
            else if (cmbDummySizeOption.SelectedIndex == 1 || cmbDummySizeOption.SelectedIndex == 2)
            {
                // For options 1 and 2, the same field holds a cmbDummySizeComp value. Option 3
                // stores "-1" and selects nothing.
                cmbDummySizeComp.SelectedValue = null;
                cmbDummySizeComp.SelectedValue = selItem.RULE_D_SIZE_COMP;
            }

            // RULE_D_LEN_OPT 0 uses the cmbDummyLengthComp list and 1 uses a keyword typed into
            // txtDummyLenOption. Any other value leaves both controls as they were.
            cmbDummyLenOption.SelectedIndex = selItem.RULE_D_LEN_OPT.ToInt32();

            switch (cmbDummyLenOption.SelectedIndex)
            {
                case 0:
                    cmbDummyLengthComp.Visibility = Visibility.Visible;
                    txtDummyLenOption.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    cmbDummyLengthComp.Visibility = Visibility.Hidden;
                    txtDummyLenOption.Visibility = Visibility.Visible;
                    break;
            }

            // Every value other than 0, including -1, puts RULE_D_LEN_COMP into the text box. So a
            // rule without a dummy writes "-1" there while the frame is hidden.
            if (cmbDummyLenOption.SelectedIndex == 0)
            {
                cmbDummyLengthComp.SelectedValue = null;
                cmbDummyLengthComp.SelectedValue = selItem.RULE_D_LEN_COMP;
            }
            else
            {
                txtDummyLenOption.Text = selItem.RULE_D_LEN_COMP;
            }

            cmbDummyClassOption.SelectedIndex = selItem.RULE_D_CLASSOPT.ToInt32();

            // cmdRunvsDummy.Tag carries the table until Update. It is emptied when the frame is
            // hidden, so CmdUpdate_Click's check for options 2 and 3 sees no table.
            if (fmDummy.Visibility == Visibility.Visible) cmdRunvsDummy.Tag = selItem.RULE_RUN_VS_DUMMY; else cmdRunvsDummy.Tag = "";

            // Unlike the string fields above, RULE_ISINCLUDESPAD is a bool and RULE_MUFORSPAD is a
            // number. The friction text stays empty when the pad is off.
            chkSPad.IsChecked = selItem.RULE_ISINCLUDESPAD;
            if (selItem.RULE_ISINCLUDESPAD) txtSPad_Mu.Text = selItem.RULE_MUFORSPAD.ToString(); else txtSPad_Mu.Text = "";

            // A freshly loaded rule starts as unchanged: Update is disabled and all colours are
            // black.
            cmdUpdate.IsEnabled = false;

            ResetColorForSupportMapping();

            isByUser = true;
        }

        /// <summary>
        /// Returns the editor controls to black, the unchanged colour; blue marks fields edited
        /// since the last load or update. The pad controls are reset only while fmSPad is visible.
        /// </summary>
        private void ResetColorForSupportMapping()
        {
            txtDesc.Foreground = Brushes.Black;
            txtRule1.Foreground = Brushes.Black;
            txtRule2.Foreground = Brushes.Black;

            cmbDummyClassOption.Foreground = Brushes.Black;
            cmbDummyLenOption.Foreground = Brushes.Black;
            txtDummyLenOption.Foreground = Brushes.Black;
            cmbDummyLengthComp.Foreground = Brushes.Black;
            cmbDummySizeComp.Foreground = Brushes.Black;
            cmbDummySize.Foreground = Brushes.Black;
            cmbDummySizeOption.Foreground = Brushes.Black;

            cmbRule1.Foreground = Brushes.Black;
            cmbRule2.Foreground = Brushes.Black;
            cmbSuppType.Foreground = Brushes.Black;

            cmdRunvsDummy.Foreground = Brushes.Black;

            if (fmSPad.Visibility == Visibility.Visible)
            {
                chkSPad.Foreground = Brushes.Black;
                txtSPad_Mu.Foreground = Brushes.Black;
            }    
        }

        /// <summary>
        /// Moves the selected rule up one place by swapping RULE_ID with the rule above it. This
        /// relies on this job's rules having IDs equal to their list positions, 0 to n-1, which
        /// CmdNewRule_Click and CmdRemove_Click keep. First throws if no rule has the expected ID.
        /// Example: with index 3 selected, the rule with ID 2 becomes 3 and the selected rule
        /// becomes 2.
        /// </summary>
        private void CmdRuleUp_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0;
            ii = lstSuppMappingRules.SelectedIndex;

            // With the top rule (index 0) or nothing (-1) selected, nothing happens.
            if (ii > 0)
            {
                cmdRuleUp.IsEnabled = false;
                isByUser = false;

                PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_ID == ii - 1).First().RULE_ID = ii;

                (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_ID = ii - 1;

                // The list is not rebuilt. Instead a RULE_ID sort is added to the default view,
                // which reorders the items while keeping the same object selected.
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstSuppMappingRules.ItemsSource);
                view.SortDescriptions.Add(new SortDescription("RULE_ID", ListSortDirection.Ascending));

                lstSuppMappingRules.ScrollIntoView(lstSuppMappingRules.SelectedItem);

                isByUser = true;
                cmdRuleUp.IsEnabled = true;

                IsDataChanged = true;
            }
        }

        /// <summary>
        /// Mirror of CmdRuleUp_Click. Example: with four rules and index 1 selected, the rule with
        /// ID 2 becomes 1 and the selected rule becomes 2. With the last rule or nothing selected,
        /// nothing happens.
        /// </summary>
        private void CmdRuleDown_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0;
            ii = lstSuppMappingRules.SelectedIndex;

            if (ii >= 0 && ii < lstSuppMappingRules.Items.Count - 1)
            {
                cmdRuleUp.IsEnabled = false;
                isByUser = false;

                // As in CmdRuleUp_Click, First requires a rule of this job whose ID is one past
                // the selected position.
                PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_ID == ii + 1).First().RULE_ID = ii;

                (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_ID = ii + 1;

                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstSuppMappingRules.ItemsSource);
                view.SortDescriptions.Add(new SortDescription("RULE_ID", ListSortDirection.Ascending));

                lstSuppMappingRules.ScrollIntoView(lstSuppMappingRules.SelectedItem);

                isByUser = true;

                cmdRuleUp.IsEnabled = true;

                IsDataChanged = true;
            }
        }

        /// <summary>
        /// Adds a placeholder rule at the end of this job's list. Its RULE_ID equals the current
        /// item count, one past the highest ID under the 0 to n-1 numbering: with rules 0 to 4
        /// listed, the new one gets 5.
        /// </summary>
        private void CmdNewRule_Click(object sender, RoutedEventArgs e)
        {
            isByUser = false;

            // The fields use the same encodings that CmdUpdate_Click writes: "-1" for no choice,
            // "False" for AND, and an empty table. The description "New Item" is refused by the
            // update check, so the user must rename it before saving.
            PRJ_REST_MAPP_TBLs.Add(new REST_MAPP_TBL { JOBNO = JOBNO, RULE_DESC = "New Item", RULE_ID = lstSuppMappingRules.Items.Count, RULE_TYPE = "", RULE_1 = "0", RULE_1TEXT = "", RULE_AND = "False", RULE_2 = "-1", RULE_2TEXT = "", RULE_D_SIZE_OPT = "-1", RULE_D_SIZE_COMP = "-1", RULE_D_LEN_OPT = "-1", RULE_D_LEN_COMP = "-1", RULE_D_CLASSOPT = "-1", RULE_RUN_VS_DUMMY = "" });
            // Setting ItemsSource to null first makes the list enumerate the filtered query again;
            // otherwise the added item would not appear.
            lstSuppMappingRules.ItemsSource = null;
            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);

            // Selecting the last item raises SelectionChanged, which loads the placeholder into
            // the editor. IsDataChanged is not set by this step.
            lstSuppMappingRules.SelectedIndex = lstSuppMappingRules.Items.Count - 1;
            lstSuppMappingRules.ScrollIntoView(lstSuppMappingRules.SelectedItem);

            txtDesc.IsEnabled = true;
            txtRule1.IsEnabled = true;
            cmbRule1.IsEnabled = true;
            chkAnd.IsEnabled = true;
            txtRule2.IsEnabled = true;
            cmbRule2.IsEnabled = true;
            cmbSuppType.IsEnabled = true;
            cmdRemove.IsEnabled = true;

            isByUser = true;
        }

        /// <summary>
        /// Like the similar handlers below, this reacts only while isByUser is true. It enables
        /// Update and marks its control blue, so loads done by lstSuppMappingRules_SelectionChanged
        /// leave no marks.
        /// </summary>
        private void TxtDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtDesc.Foreground = Brushes.Blue;
            }
        }

        private void CmbRule1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbRule1.Foreground = Brushes.Blue;
            }
        }

        private void TxtRule1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtRule1.Foreground = Brushes.Blue;
            }
        }

        /// <summary>
        /// Shows or hides the second keyword pair at once, without clearing it. CmdUpdate_Click
        /// saves RULE_2 only when the box is checked; otherwise it saves "-1" and an empty text.
        /// </summary>
        private void ChkAnd_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                if (chkAnd.IsChecked.Value)
                {
                    cmbRule2.Visibility = Visibility.Visible;
                    txtRule2.Visibility = Visibility.Visible;
                }
                else
                {
                    cmbRule2.Visibility = Visibility.Hidden;
                    txtRule2.Visibility = Visibility.Hidden;
                }
                cmdUpdate.IsEnabled = true;
                txtRule1.Foreground = Brushes.Blue;
            }
        }

        private void CmbRule2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbRule2.Foreground = Brushes.Blue;
            }
        }

        private void TxtRule2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtRule2.Foreground = Brushes.Blue;
            }
        }

        /// <summary>
        /// The visibility switch is outside the isByUser check, so it also runs when a rule is
        /// loaded. Only the types listed below show fmDummy: the plain base and dummy types offered
        /// to most companies, and the "(HW)" combinations.
        /// </summary>
        private void CmbSuppType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbSuppType.Foreground = Brushes.Blue;
            }

            // SelectedValue is null right after the clear in lstSuppMappingRules_SelectionChanged.
            // "as string" then yields null, which falls to the default branch and hides the frame.
            switch (cmbSuppType.SelectedValue as string)
            {
                case "BASE SUPPORT":
                case "HORIZONTAL DUMMY":
                case "HORIZONTAL TWO DUMMIES":
                case "(HW) BASE SUPPORT & GUIDE":
                case "(HW) BASE SUPPORT & D.STOP":
                case "(HW) BASE SUPPORT & F.ANCHOR":
                case "(HW) BASE SUPPORT & EWNS STOP":
                case "(HW) HORIZONTAL DUMMY & GUIDE":
                case "(HW) HORIZONTAL DUMMY & D.STOP":
                case "(HW) HORIZONTAL DUMMY & 3-WAY":
                case "(HW) HORIZONTAL DUMMY & U-BOLT/G":
                case "(HW) HORIZONTAL DUMMY & U-BOLT/A":
                case "(HW) HORIZONTAL TWO DUMMIES & GUIDE":
                case "(HW) HORIZONTAL TWO DUMMIES & D.STOP":
                case "(HW) HORIZONTAL TWO DUMMIES & 3-WAY":
                case "(HW) HORIZONTAL TWO DUMMIES & U-BOLT/A":
                    {
                        fmDummy.Visibility = Visibility.Visible;
                        break;
                    }
                default:
                    {
                        fmDummy.Visibility = Visibility.Hidden;
                        break;
                    }
            }
        }

        /// <summary>
        /// Reacts only to user choices; lstSuppMappingRules_SelectionChanged sets the same
        /// visibility when it loads a rule. The four cases match the size modes that
        /// CmdUpdate_Click saves.
        /// </summary>
        private void CmbDummySizeOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                switch (cmbDummySizeOption.SelectedIndex)
                {
                    case 0:
                        cmbDummySize.Visibility = Visibility.Visible;
                        cmbDummySizeComp.Visibility = Visibility.Hidden;
                        cmdRunvsDummy.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        cmbDummySize.Visibility = Visibility.Hidden;
                        cmbDummySizeComp.Visibility = Visibility.Visible;
                        cmdRunvsDummy.Visibility = Visibility.Hidden;
                        break;
                    case 2:
                        cmbDummySize.Visibility = Visibility.Hidden;
                        cmbDummySizeComp.Visibility = Visibility.Visible;
                        cmdRunvsDummy.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        cmbDummySize.Visibility = Visibility.Hidden;
                        cmbDummySizeComp.Visibility = Visibility.Hidden;
                        cmdRunvsDummy.Visibility = Visibility.Visible;
                        break;
                }

                cmbDummySizeOption.Foreground = Brushes.Blue;
                cmdUpdate.IsEnabled = true;

                // Options 2 and 3 use the run-vs-dummy table, so the dialog opens at once. Null
                // sender and args are passed because CmdRunvsDummy_Click reads neither.
                if (cmbDummySizeOption.SelectedIndex == 2 || cmbDummySizeOption.SelectedIndex == 3)
                {
                    CmdRunvsDummy_Click(null, null);
                }
            }
        }

        private void CmbDummySize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummySize.Foreground = Brushes.Blue;
            }
        }

        private void CmbDummySizeComp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummySizeComp.Foreground = Brushes.Blue;
            }
        }

        private void CmbDummyLenOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                // Only 0 and 1 change visibility, matching the two length modes that
                // CmdUpdate_Click saves.
                switch (cmbDummyLenOption.SelectedIndex)
                {
                    case 0:
                        cmbDummyLengthComp.Visibility = Visibility.Visible;
                        txtDummyLenOption.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        cmbDummyLengthComp.Visibility = Visibility.Hidden;
                        txtDummyLenOption.Visibility = Visibility.Visible;
                        break;
                }

                cmbDummyLenOption.Foreground = Brushes.Blue;
                cmdUpdate.IsEnabled = true;
            }
        }

        private void TxtDummyLenOption_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtDummyLenOption.Foreground = Brushes.Blue;
            }
        }

        private void CmbDummyLengthComp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummyLengthComp.Foreground = Brushes.Blue;
            }
        }

        private void CmbDummyClassOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummyClassOption.Foreground = Brushes.Blue;
            }
        }

        /// <summary>
        /// Validates the editor and writes it into the selected rule. The checks run in order, and
        /// the first failure shows a message, focuses its control and stops. Nothing is written
        /// until every check passes.
        /// </summary>
        private void CmdUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;
            REST_MAPP_TBL selItem = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;

            // Fails on a blank description or the "New Item" placeholder, or on more than 40
            // characters after trimming; a 41-character text, for example, is refused.
            switch (txtDesc.Text.Trim())
            {
                case "":
                case "New Item":
                    MessageBox.Show("Rule Desription required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    txtDesc.Focus();
                    return;
                default:
                    if (txtDesc.Text.Trim().Length > 40)
                    {
                        MessageBox.Show("Maximum length of Rule Description is 40.\r\nCurrentl length is " + txtDesc.Text.Trim().Length.ToString() + ".", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtDesc.Focus();
                        return;
                    }
                    break;
            }

            // An empty first keyword fails. The remaining checks sit in the else branch, so this
            // path needs no return.
            if (txtRule1.Text.Trim() == "")
            {
                MessageBox.Show("Kew word required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txtRule1.Focus();
            }
            else
            {
                // The second keyword needs both a type and a text, but only when AND is checked.
                if (chkAnd.IsChecked.Value)
                {
                    if (cmbRule2.SelectedIndex == -1)
                    {
                        MessageBox.Show("Kew word type required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        cmbRule2.Focus();
                        return;
                    }
                    if (txtRule2.Text.Trim() == "")
                    {
                        MessageBox.Show("Kew word required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtRule2.Focus();
                        return;
                    }
                }
                if (cmbSuppType.SelectedIndex == -1)
                {
                    MessageBox.Show("Support type required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    cmbSuppType.Focus();
                }
                else if (chkSPad.IsChecked.Value && !txtSPad_Mu.Text.IsNumeric())
                {
                    MessageBox.Show("Friction coefficient required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    txtSPad_Mu.Focus();
                }
                else
                {
                    // The dummy checks apply only while fmDummy is visible, which is the state
                    // left by the support type and size option handlers.
                    if (fmDummy.Visibility == Visibility.Visible)
                    {
                        if (cmbDummySizeOption.SelectedIndex == -1)
                        {
                            MessageBox.Show("Dummy size option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            cmbDummySizeOption.Focus();
                            return;
                        }
                        // Option 3 needs no size choice, since it uses the table alone.
                        if (cmbDummySizeOption.SelectedIndex == 0)
                        {
                            if (cmbDummySize.SelectedIndex == -1)
                            {
                                MessageBox.Show("Dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                cmbDummySize.Focus();
                                return;
                            }
                        }
                        else if (cmbDummySizeOption.SelectedIndex == 1 || cmbDummySizeOption.SelectedIndex == 2)
                        {
                            if (cmbDummySizeComp.SelectedIndex == -1)
                            {
                                MessageBox.Show("Dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                cmbDummySizeComp.Focus();
                                return;
                            }
                        }

                        if (cmbDummyLenOption.SelectedIndex == -1)
                        {
                            MessageBox.Show("Dummy length option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            cmbDummyLenOption.Focus();
                            return;
                        }

                        // Length mode 0 needs a list choice and mode 1 needs a non-empty keyword.
                        if (cmbDummyLenOption.SelectedIndex == 0 && cmbDummyLengthComp.SelectedIndex == -1)
                        {
                            MessageBox.Show("Dummy length required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            cmbDummyLengthComp.Focus();
                            return;
                        }
                        else if (cmbDummyLenOption.SelectedIndex == 1 && txtDummyLenOption.Text.Trim() == "")
                        {
                            MessageBox.Show("Keyword for dummy length extraction required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            txtDummyLenOption.Focus();
                            return;
                        }

                        if (cmbDummyClassOption.SelectedIndex == -1)
                        {
                            MessageBox.Show("Dummy pipe class option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            cmbDummyClassOption.Focus();
                            return;
                        }

                        // Options 2 and 3 need a table in cmdRunvsDummy.Tag. The Tag is set when a
                        // rule is loaded or by the table dialog.
                        if ((cmbDummySizeOption.SelectedIndex == 2 || cmbDummySizeOption.SelectedIndex == 3) && string.IsNullOrEmpty(cmdRunvsDummy.Tag.ToString()))
                        {
                            MessageBox.Show("Table for run pipe size vs. dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            cmdRunvsDummy.Focus();
                            return;
                        }
                    }

                    // Writes the values back. Indices and the AND flag are saved as strings:
                    // SelectedIndex 2 becomes "2" and a checked box becomes "True".
                    selItem.RULE_DESC = txtDesc.Text.Trim();
                    selItem.RULE_TYPE = cmbSuppType.SelectedValue.ToString();
                    selItem.RULE_1 = cmbRule1.SelectedIndex.ToString();
                    selItem.RULE_1TEXT = txtRule1.Text.Trim();
                    selItem.RULE_AND = chkAnd.IsChecked.ToString();

                    if (chkAnd.IsChecked.Value)
                    {
                        selItem.RULE_2 = cmbRule2.SelectedIndex.ToString();
                        selItem.RULE_2TEXT = txtRule2.Text.Trim();
                    }
                    else
                    {
                        selItem.RULE_2 = "-1";
                        selItem.RULE_2TEXT = "";
                    }

                    // Which size text is saved depends on the option: 0 saves the cmbDummySize
                    // text, 1 and 2 the cmbDummySizeComp text, and 3 saves "-1". When the frame is
                    // hidden, every dummy field resets to "-1" and the table to empty, so hidden
                    // values are not kept.
                    if (fmDummy.Visibility == Visibility.Visible)
                    {
                        selItem.RULE_D_SIZE_OPT = cmbDummySizeOption.SelectedIndex.ToString();

                        switch (cmbDummySizeOption.SelectedIndex)
                        {
                            case 0:
                                selItem.RULE_D_SIZE_COMP = cmbDummySize.Text;
                                break;
                            case 1:
                            case 2:
                                selItem.RULE_D_SIZE_COMP = cmbDummySizeComp.Text;
                                break;
                            default:
                                selItem.RULE_D_SIZE_COMP = "-1";
                                break;
                        }

                        selItem.RULE_D_LEN_OPT = cmbDummyLenOption.SelectedIndex.ToString();
                        // The default branch covers option 1 and saves the keyword typed into
                        // txtDummyLenOption.
                        switch (cmbDummyLenOption.SelectedIndex)
                        {
                            case 0:
                                selItem.RULE_D_LEN_COMP = cmbDummyLengthComp.Text;
                                break;
                            default:
                                selItem.RULE_D_LEN_COMP = txtDummyLenOption.Text;
                                break;
                        }

                        selItem.RULE_D_CLASSOPT = cmbDummyClassOption.SelectedIndex.ToString();
                        selItem.RULE_RUN_VS_DUMMY = cmdRunvsDummy.Tag.ToString();
                    }
                    else
                    {
                        selItem.RULE_D_SIZE_OPT = "-1";
                        selItem.RULE_D_SIZE_COMP = "-1";
                        selItem.RULE_D_LEN_OPT = "-1";
                        selItem.RULE_D_LEN_COMP = "-1";
                        selItem.RULE_D_CLASSOPT = "-1";
                        selItem.RULE_RUN_VS_DUMMY = "";
                    }

                    // GetValueOrDefault treats an indeterminate checkbox as off.
                    if (chkSPad.IsChecked.GetValueOrDefault())
                    {
                        selItem.RULE_ISINCLUDESPAD = true;
                        selItem.RULE_MUFORSPAD = txtSPad_Mu.Text.ToDouble();
                    }
                    else
                    {
                        selItem.RULE_ISINCLUDESPAD = false;
                        selItem.RULE_MUFORSPAD = 0;
                    }

                    // Rebuilds the list to show the new description, then reselects the same
                    // object. That raises SelectionChanged, which reloads the saved values, clears
                    // the blue marks and disables Update again.
                    lstSuppMappingRules.ItemsSource = null;
                    lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);

                    lstSuppMappingRules.SelectedItem = selItem;
                    IsDataChanged = true;
                    ResetColorForSupportMapping();

                    cmdUpdate.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the selected rule from the shared list and renumbers this
        /// job's remaining rules so their IDs stay 0 to n-1.
        /// </summary>
        private void CmdRemove_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;
            MessageBoxResult result;
            REST_MAPP_TBL selItem = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;

            result = MessageBox.Show("Do you want to remove this rule?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                int selID = selItem.RULE_ID;

                PRJ_REST_MAPP_TBLs.Remove(selItem);

                int xx = -1;
                // Renumbers the listed rules of this JOBNO by ascending RULE_ID. Example: IDs 0,1,3
                // become 0,1,2 after removing ID 2.
                foreach (var item in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID))
                {
                    xx += 1;
                    item.RULE_ID = xx;
                }

                lstSuppMappingRules.ItemsSource = null;
                lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);

                // Reselects the same position, which now holds the rule that followed. For
                // example, removing ID 1 of rules 0 to 4 selects the former ID 2. Removing the
                // last rule leaves nothing selected.
                if (selID < lstSuppMappingRules.Items.Count)
                    lstSuppMappingRules.SelectedIndex = selID;

                IsDataChanged = true;
            }
        }

        /// <summary>
        /// Only records IsCancelled as false and closes; the rule edits are already in
        /// PRJ_REST_MAPP_TBLs.
        /// </summary>
        private void CmdApply_Click(object sender, RoutedEventArgs e)
        {
            IsCancelled = false;
            this.Close();
        }

        /// <summary>
        /// When there are changes, asks before closing, and answering Cancel keeps the window open.
        /// Whenever it closes, it sets IsCancelled to true but does not undo edits already made to
        /// PRJ_REST_MAPP_TBLs.
        /// </summary>
        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsDataChanged)
            {
                MessageBoxResult result = MessageBox.Show("Do you want to cancel the changes you made?", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.OK)
                {
                    IsCancelled = true;
                    this.Close();
                }
                else
                {
                    return;
                }
            }
            else
            {
                IsCancelled = true;
                this.Close();
            }
        }

        /// <summary>
        /// Replaces every rule of this JOBNO with copies of STD_REST_MAPP_TBLs, after confirmation.
        /// </summary>
        private void CmdReset_Click(object sender, RoutedEventArgs e)
        {
            string question = "";
            // "_" is the key Window_Activated gives when no job is set, so the question leaves out
            // the job number.
            if (JOBNO == "_") question = "Do you want to reset support mapping rules";
            else question = "Do you want to reset support mapping rules for [" + JOBNO + "]";

            // The four listed company values name their own standard in the question, and all
            // others say Default. The copied list is STD_REST_MAPP_TBLs in every case.
            switch (COMPANY)
            {
                case Companies.ALBERTA_BEC:
                case Companies.ALBERTA_RALRORIO:
                case Companies.ALBERTA_HIGH_TEMP:
                case Companies.ALBERTA_ELMEBEX:
                    {
                        question = question + " per '" + COMPANY.ToString() + " Standard'?";
                        break;
                    }
                default:
                    {
                        question += " per 'Default'?";
                        break;
                    }
            }

            MessageBoxResult result = MessageBox.Show(question, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.OK)
            {
                // Rules of other jobs stay. Each standard rule becomes a new object with this
                // job's JOBNO and its own RULE_ID, so later edits here leave the standard list
                // unchanged.
                PRJ_REST_MAPP_TBLs.RemoveAll(r => r.JOBNO == JOBNO);
                foreach (REST_MAPP_TBL item in STD_REST_MAPP_TBLs)
                {
                    PRJ_REST_MAPP_TBLs.Add(new REST_MAPP_TBL 
                    {
                        JOBNO = JOBNO,
                        RULE_ID = item.RULE_ID, 
                        RULE_1 = item.RULE_1, 
                        RULE_1TEXT = item.RULE_1TEXT, 
                        RULE_2 = item.RULE_2, 
                        RULE_2TEXT = item.RULE_2TEXT, 
                        RULE_AND = item.RULE_AND, 
                        RULE_DESC = item.RULE_DESC, 
                        RULE_D_SIZE_OPT = item.RULE_D_SIZE_OPT, 
                        RULE_D_SIZE_COMP = item.RULE_D_SIZE_COMP, 
                        RULE_D_LEN_OPT = item.RULE_D_LEN_OPT, 
                        RULE_D_LEN_COMP = item.RULE_D_LEN_COMP, 
                        RULE_TYPE = item.RULE_TYPE, 
                        RULE_D_CLASSOPT = item.RULE_D_CLASSOPT, 
                        RULE_RUN_VS_DUMMY = item.RULE_RUN_VS_DUMMY, 
                        RULE_ISINCLUDESPAD = item.RULE_ISINCLUDESPAD ,
                        RULE_MUFORSPAD = item.RULE_MUFORSPAD
                    });
                }
                lstSuppMappingRules.ItemsSource = null;
                lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);

                // Selecting the first rule loads it into the editor. An empty standard list leaves
                // nothing selected.
                if (lstSuppMappingRules.Items.Count > 0) 
                { 
                    lstSuppMappingRules.SelectedIndex = 0;
                }
                
                IsDataChanged = true;
            }
        }

        private void ChkSPad_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                chkSPad.Foreground = Brushes.Blue;
            }
        }

        private void TxtSPad_Mu_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtSPad_Mu.Foreground = Brushes.Blue;
            }
        }

        private void mnuNew_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mnuOpen_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mnuSave_ClickAs(object sender, RoutedEventArgs e)
        {

        }

        private void grdSupp_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void grdSupp_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void grdSupp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void grdSupp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Prepares the grid passed in for editing REST_SPECIAL_TBLs. It writes the unit label
        /// through txtUnit, builds the choice lists for type and dummy size, binds the rows and
        /// replaces every column. It then clears Color_Updated_Supp.
        /// </summary>
        public void DisplayOption_SUPPORT(DataGrid grdSupp, ref bool zeroDatatoShow, ref TextBlock txtUnit)
        {
            int i = 0;
            string unit = "";
            string subString = "";

            switch (unit_L)
            {
                case Unit_Ls.inch: unit = "inch"; break;
                default: unit = "mm"; break;
            }

            txtUnit.Text = "Unit: " + unit;

            // The type choices start with "+Z" or "+Y" depending on EL_PRITERO.IsZUp, and the
            // resting label follows the same setting.
            List<string> resType = new List<string> { EL_PRITERO.IsZUp ? "+Z" : "+Y", "GUIDE", "LIM", "X", "Y", "Z", "U-BOLT/HOLD-DOWN(GUIDE)", "U-BOLT/HOLD-DOWN(GUIDE & LIM)", "3-WAY(GUIDE & LIM)", "3-WAY(X & Z)", "SLIDING PAD", "SLIDING PAD FOR GUIDE", "SLIDING PAD FOR LIM", "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES", "SPRING HANGER", "FULL ANCHOR", EL_PRITERO.IsZUp ? "RESTING(+Z) FOR RISER" : "RESTING(+Y) FOR RISER", "NOT VALID", "PICK-UP FOR OTHER" };
            // Reads the company from MyLicense.Company. For any company but one, the sliding pad
            // variants for guide and for lim are removed.
            if (MyLicense.Company != Companies.ALBERTA_HIGH_TEMP) { resType.Remove("SLIDING PAD FOR GUIDE"); resType.Remove("SLIDING PAD FOR LIM"); }

            var resSize = new List<string>();
            // Sizes come from the numbers 4 to 99 formatted with three digits, e.g. 4 becomes
            // "004", and passed through PSize_NPS. Empty results and the result "5" are skipped,
            // and the rest get an inch mark.
            for (i = 4; i < 100; i++)
            {
                subString = i.ToString("000").PSize_NPS();
                if (subString != "" && subString != "5")
                {
                    resSize.Add(subString + "\"");
                }
            }
            
            grdSupp.ItemsSource = null;
            // Bound directly to the list, so edits in the grid change its items in place. Adding
            // and deleting rows is turned off below, so the row count stays as given.
            grdSupp.ItemsSource = REST_SPECIAL_TBLs;

            grdSupp.CanUserAddRows = false;
            grdSupp.CanUserDeleteRows = false;
            grdSupp.CanUserReorderColumns = false;
            grdSupp.CanUserSortColumns = false;

            // Columns are cleared first, so calling this again rebuilds them instead of adding
            // duplicates.
            grdSupp.Columns.Clear();

            var tag = new DataGridTextColumn();
            tag.Header = "TAG"; tag.Binding = new Binding("TAG");
            tag.IsReadOnly = true;
            // TAG is read-only, and its cells are styled by MyFunctions.SetStyleFBColor with black
            // and silver.
            tag.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            grdSupp.Columns.Add(tag);
            grdSupp.Columns[grdSupp.Columns.Count - 1].Width = new DataGridLength(1.0, DataGridLengthUnitType.Auto);
            grdSupp.Columns[grdSupp.Columns.Count - 1].MinWidth = 100;

            // Display cells are TextBlocks and editing cells are TextBoxes, so the numeric columns
            // need a right-aligned style for each.
            Style rightStyle = new Style(typeof(TextBlock));
            Setter Rightsett = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            rightStyle.Setters.Add(Rightsett);

            Style rightStyle2 = new Style(typeof(TextBox));
            Rightsett = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            rightStyle2.Setters.Add(Rightsett);

            // The combo styles set content alignment and remove padding: type and class are
            // left-aligned, and dummy size is right-aligned.
            Style leftStyle = new Style(typeof(ComboBox));
            Setter sett = new Setter(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            leftStyle.Setters.Add(sett); sett = new Setter(Control.PaddingProperty, new Thickness(0,0,0,0));
            leftStyle.Setters.Add(sett);
            Style rightStyle3 = new Style(typeof(ComboBox));
            sett = new Setter(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Right);
            rightStyle3.Setters.Add(sett); sett = new Setter(Control.PaddingProperty, new Thickness(0, 0, 0, 0));
            rightStyle3.Setters.Add(sett);

            var typ = new DataGridComboBoxColumn();
            // Combo columns use TextBinding, so the cell stores the chosen text itself, e.g.
            // "GUIDE", rather than an index.
            typ.Header = "TYPE"; typ.TextBinding = new Binding("TYPE");
            typ.ElementStyle = leftStyle;
            typ.EditingElementStyle = leftStyle;
            typ.ItemsSource = resType;
            grdSupp.Columns.Add(typ);
            grdSupp.Columns[grdSupp.Columns.Count - 1].MinWidth = 180;

            var colMu = new DataGridTextColumn();
            colMu.Header = "FRICTION"; colMu.Binding = new Binding("MU");
            colMu.ElementStyle = rightStyle;
            colMu.EditingElementStyle = rightStyle2;
            grdSupp.Columns.Add(colMu);

            var colGap = new DataGridTextColumn();
            colGap.Header = "GAP"; colGap.Binding = new Binding("GAP");
            colGap.ElementStyle = rightStyle;
            colGap.EditingElementStyle = rightStyle2;
            grdSupp.Columns.Add(colGap);

            var colDSize = new DataGridComboBoxColumn();
            colDSize.Header = "DUMMY SIZE"; colDSize.TextBinding = new Binding("DSIZE");
            colDSize.ElementStyle = rightStyle3;
            colDSize.EditingElementStyle = rightStyle3;
            colDSize.ItemsSource = resSize;
            grdSupp.Columns.Add(colDSize);

            var colDlength = new DataGridTextColumn();
            colDlength.Header = "DUMMY LENGTH"; colDlength.Binding = new Binding("DLEN");
            colDlength.ElementStyle = rightStyle;
            colDlength.EditingElementStyle = rightStyle2;
            grdSupp.Columns.Add(colDlength);

            var colDclass = new DataGridComboBoxColumn();
            colDclass.Header = "DUMMY CLASS OPTION"; 
            colDclass.TextBinding = new Binding("DPCLASS");
            colDclass.ElementStyle = leftStyle;
            colDclass.EditingElementStyle = leftStyle;
            // The class option is one of two fixed texts.
            colDclass.ItemsSource = new string[] { "SAME AS RUN PIPE", "[DUM]" };
            grdSupp.Columns.Add(colDclass);
            grdSupp.RowHeight = 20;

            this.Color_Updated_Supp = false;
        }

    }
}
