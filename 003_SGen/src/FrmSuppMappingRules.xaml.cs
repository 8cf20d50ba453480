/*
 * Edits, in memory, two lists a caller hands over: the project's support mapping rules
 * (REST_MAPP_TBL), ordered by RULE_ID, and its special supports (USER_REST_TBL entries with
 * REST_ISSPECIAL). Selecting an item loads it into the editors with isByUser cleared, so only
 * later user edits turn a control blue and enable that tab's Update button. Update validates the
 * editors and writes them back into the selected record, then sets IsDataChanged and enables
 * Apply. Apply compacts the rule ids and passes this window to frmSGen.ApplyUpdatedMappingTable,
 * while Cancel sets IsCancelled and closes. Rules and special supports can also be reset to a
 * standard, imported and exported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen
{
    public partial class FrmSuppMappingRules : Window
    {
        /// <summary>
        /// Company given to the constructor. It decides which support types are offered, whether
        /// the sliding pad group shows, and how the Reset question is worded. The special-support
        /// sliding pad boxes and the sliding pad caption check MyLicense.Company instead.
        /// </summary>
        public Companies COMPANY = Companies.NONE;
        /// <summary>
        /// Project rules, edited in place by the handlers here. The caller must set this before the
        /// window is activated, because Window_Activated orders it at once. RULE_ID alone sets the
        /// order in which rules are listed and swapped by Up and Down. Ids are made 0..n-1 only by
        /// Remove, Apply and Cancel.
        /// </summary>
        public List<REST_MAPP_TBL> PRJ_REST_MAPP_TBLs { get; set; }
        /// <summary>
        /// Standard rules that CmdReset_Click copies from through REST_MAPP_TBL.ResetToStandard;
        /// nothing else here reads them.
        /// </summary>
        public List<REST_MAPP_TBL> STD_REST_MAPP_TBLs { get; set; }
        /// <summary>
        /// Owner window that CmdApply_Click passes this form to; it must be set before Apply is
        /// pressed.
        /// </summary>
        public FrmSGen frmSGen { get; set; }
        /// <summary>
        /// All user support records of the project. Only those with REST_ISSPECIAL are listed and
        /// edited here. The special-support import replaces just those and leaves the rest in the
        /// list.
        /// </summary>
        public List<USER_REST_TBL> PRJ_USER_REST_TBLs = new List<USER_REST_TBL>();
        /// <summary>
        /// Project number. Window_Activated turns a null value into "_", which CmdReset_Click
        /// treats as no project when it words its question. The special-support export uses it as
        /// the default file name prefix.
        /// </summary>
        public string JOBNO { get; set; } = "";

        /// <summary>
        /// Generator object from the constructor, used only by the mapping table export and import
        /// menu commands.
        /// </summary>
        SGen sGen;
        /// <summary>
        /// Shared by both tabs. It is false while code loads a record into the controls, so their
        /// change events mark nothing. It is true once loading ends, so each later edit turns its
        /// control blue and enables the tab's Update button.
        /// </summary>
        private bool isByUser{ get; set; } = false;
        /// <summary>
        /// Public flag: Cancel sets it true and Apply sets it false before pushing data.
        /// </summary>
        public bool IsCancelled { get; set; } = false;
        /// <summary>
        /// Set after a successful Update, a confirmed Remove or Reset, and a successful import.
        /// Apply passes data to frmSGen only while it is true and clears it afterwards. Cancel asks
        /// for confirmation only while it is true.
        /// </summary>
        public bool IsDataChanged = false;

        /// <summary>
        /// Stores the company, project and generator, then fills the support type list and the
        /// option combos. The record lists are not set here; Window_Activated binds them once the
        /// caller has assigned them.
        /// </summary>
        public FrmSuppMappingRules(Companies _company, string _jobno, SGen _sGen)
        {
            InitializeComponent();

            COMPANY = _company;
            JOBNO = _jobno;
            sGen = _sGen;
            Title = "Mapping Rules for Supports [Company: " + _company.ToString() + ", Project: " + _jobno + "]";

            // The dummy frame stays hidden until a rule is loaded or a support type that takes a
            // dummy is chosen.
            fmDummy.Visibility = Visibility.Hidden;

            // The sliding pad group is only used for CYDENIX, and ResetColorForSupportMapping
            // skips it while it is collapsed.
            if (COMPANY != Companies.CYDENIX)
            {
                fmSPad.Visibility = Visibility.Collapsed;
            }

            // The type list is built in a fixed order: shared guide and LIM types, company extras,
            // then sliding pad, hanger, anchor, axis, resting, pick-up, the XSNB to ZSNB entries
            // and the signed axis and ROD entries, ending with NOT VALID. Rules keep the type as
            // text, so these strings must match exactly those used in CmbSuppType_SelectionChanged
            // and in stored rules.
            cmbSuppType.Items.Clear();
            cmbSuppType.Items.Add("GUIDE");
            cmbSuppType.Items.Add("LIM");
            if (COMPANY == Companies.CYDENIX)
            {
                // GARNEMEX-prefixed types are added only for CYDENIX. Some of them decide the
                // sliding pad caption in CmbSuppType_SelectionChanged.
                cmbSuppType.Items.Add("(GARNEMEX) LIM W/ S.PAD FOR LIM");
            }
            cmbSuppType.Items.Add("3-WAY(GUIDE & LIM)");
            cmbSuppType.Items.Add("3-WAY(X & Z)");
            cmbSuppType.Items.Add("U-BOLT/HOLD-DOWN(GUIDE)");
            cmbSuppType.Items.Add("U-BOLT/HOLD-DOWN(GUIDE & LIM)");
            if (COMPANY == Companies.CYDENIX)
            {
                cmbSuppType.Items.Add("(GARNEMEX) HOLD-DOWN(LIM)");
                cmbSuppType.Items.Add("(GARNEMEX) BASE SUPPORT");
                cmbSuppType.Items.Add("(GARNEMEX) GUB");
                cmbSuppType.Items.Add("(GARNEMEX) HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("(GARNEMEX) HORIZONTAL TWO DUMMIES");
                cmbSuppType.Items.Add("(GARNEMEX) GUIDE W/ RESTING FOR RISER");
            }
            else if(COMPANY == Companies.HONEYWELL)
            {
                // The plain HORIZONTAL DUMMY and HORIZONTAL TWO DUMMIES entries appear in every
                // branch but CYDENIX's, whose dummy types carry the GARNEMEX prefix. These plain
                // strings are among the types that show the dummy frame.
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
            else if (COMPANY == Companies.HTE)
            {
                cmbSuppType.Items.Add("(HTE) GUIDE & SLIDING PAD");
                cmbSuppType.Items.Add("(HTE) TRUNNION HOLD-DOWN GUIDE (-ABCD)");
                cmbSuppType.Items.Add("BASE SUPPORT");
                cmbSuppType.Items.Add("(HTE) BASE SUPPORT & EWNS STOP");
                cmbSuppType.Items.Add("HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("HORIZONTAL TWO DUMMIES");
            }
            else if (COMPANY == Companies.PRIVALIO)
            {
                cmbSuppType.Items.Add("(SGC) BASE SUPPORT");
                cmbSuppType.Items.Add("(SGC) BASE SUPPORT & F.ANCHOR");
                cmbSuppType.Items.Add("(SGC) BASE SUPPORT & EWNS STOP");
                cmbSuppType.Items.Add("(SGC) GUIDE W/ RESTING FOR RISER");
                cmbSuppType.Items.Add("HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("HORIZONTAL TWO DUMMIES");
            }
            else
            {
                cmbSuppType.Items.Add("BASE SUPPORT");
                cmbSuppType.Items.Add("HORIZONTAL DUMMY");
                cmbSuppType.Items.Add("HORIZONTAL TWO DUMMIES");
            }
            // SLIDING PAD and the types after it are offered for all companies. The three extra
            // sliding pad variants are added only for CYDENIX.
            cmbSuppType.Items.Add("SLIDING PAD");
            if (COMPANY == Companies.CYDENIX)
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

            // Only one resting label is offered, matching the model's vertical axis.
            // CmdReset_Click converts standard rules to the same label so that they match an entry
            // here.
            if (EL_PRITERO.IsZUp)
            {
                cmbSuppType.Items.Add("RESTING(+Z) FOR RISER");
            }
            else
            {
                cmbSuppType.Items.Add("RESTING(+Y) FOR RISER");
            }
            cmbSuppType.Items.Add("PICK-UP FOR OTHER");
            cmbSuppType.Items.Add("XSNB");
            cmbSuppType.Items.Add("YSNB");
            cmbSuppType.Items.Add("ZSNB");
            cmbSuppType.Items.Add("+X");
            cmbSuppType.Items.Add("+Y");
            cmbSuppType.Items.Add("+Z");
            cmbSuppType.Items.Add("-X");
            cmbSuppType.Items.Add("-Y");
            cmbSuppType.Items.Add("-Z");
            cmbSuppType.Items.Add("+XROD");
            cmbSuppType.Items.Add("+YROD");
            cmbSuppType.Items.Add("+ZROD");
            cmbSuppType.Items.Add("-XROD");
            cmbSuppType.Items.Add("-YROD");
            cmbSuppType.Items.Add("-ZROD");
            cmbSuppType.Items.Add("NOT VALID");

            // Dummy sizes for special supports. Each counter is formatted as a three-digit code (4
            // gives "004") and converted by PSize_NPS. Codes that convert to an empty string or to
            // "5" are left out, and the rest get an inch mark. That is the form cmdUpdate_S_Click
            // stores and lstSpecialSupports_SelectionChanged matches.
            List<string> sizeList = new List<string>();
            string npsSize = "";

            for (int i = 4; i <= 154; i++)
            {
                npsSize = (i.ToString("000")).PSize_NPS();
                if (npsSize != "" && npsSize != "5") sizeList.Add(npsSize + "\"");
            }


            // WPF rejects an ItemsSource while the Items collection holds entries, so the
            // collection is cleared first.
            cmbDummySizeOption_S.Items.Clear();
            cmbDummySizeOption_S.ItemsSource = sizeList;

            cmbDummyClassOption_S.Items.Clear();
            // Special supports store the class option as item text, unlike rules, which store
            // their class option by index.
            cmbDummyClassOption_S.ItemsSource = new string[] { "SAME AS RUN PIPE", "[DUM]" };

            // A rule stores its keyword, dummy size, length and class options by index and the
            // tag positions (1 to 9) by text, as Apply_Support_Mapping_Table reads them.
            cmbRule1.ItemsSource = new string[] { "contains", "NOT contains" };
            cmbRule2.ItemsSource = new string[] { "contains", "NOT contains" };
            cmbDummySizeOption.ItemsSource = new string[] { "GIVEN", "FROM TAG", "RUN SIZE IN TAG", "RUN SIZE FROM TABLE" };
            cmbDummySizeComp.ItemsSource = Enumerable.Range(1, 9).Select(i => i.ToString()).ToArray();
            cmbDummyLenOption.ItemsSource = new string[] { "FROM TAG", "AFTER KEYWORD" };
            cmbDummyLengthComp.ItemsSource = Enumerable.Range(1, 9).Select(i => i.ToString()).ToArray();
            cmbDummyClassOption.ItemsSource = new string[] { "SAME AS RUN PIPE", "[DUM]" };

        }

        /// <summary>
        /// Opens the run-versus-dummy table editor for the selected rule, starting from the table
        /// saved in that rule. CmbDummySizeOption_SelectionChanged also calls it, with null
        /// arguments. The edited table lives only in the button's Tag until CmdUpdate_Click writes
        /// the Tag into RULE_RUN_VS_DUMMY.
        /// </summary>
        private void CmdRunvsDummy_Click(object sender, RoutedEventArgs e)
        {
            string str_runvsDummy = "";
            // With no rule selected, -1 is passed to the editor as the rule id.
            int ruleID = -1;
            if (lstSuppMappingRules.SelectedItem != null)
            {
                ruleID = (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_ID;
                str_runvsDummy = (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_RUN_VS_DUMMY;
            }


            if (str_runvsDummy == "")
            {
                // Default table, used when the selected rule has none stored or when no rule is
                // selected.
                str_runvsDummy = "09:08,11:09,13:11,15:13,17:15,19:17,21:19,23:21,25:23,27:23,29:25,33:29,35:29,37:33,39:33";
            }

            FrmRunvsDummy frmRvsD = new FrmRunvsDummy
            {
                JOBNO = JOBNO,
                RULE_ID = ruleID,
                RunvsDummy = str_runvsDummy,
                pRJ_REST_MAPP_TBL = PRJ_REST_MAPP_TBLs
            };

            // ShowDialog blocks until the editor closes, so RunvsDummy2 is read only after the
            // user has finished.
            frmRvsD.ShowDialog();

            // A returned table counts as a change only when it is non-empty and differs from the
            // one in the Tag. Then the button turns blue and Update is enabled and focused, as for
            // any edited control.
            if (frmRvsD.RunvsDummy2 != "" && cmdRunvsDummy.Tag.ToString() != frmRvsD.RunvsDummy2)
            {
                cmdRunvsDummy.Tag = frmRvsD.RunvsDummy2;
                cmdRunvsDummy.Foreground = System.Windows.Media.Brushes.Blue;
                cmdUpdate.IsEnabled = true;
                cmdUpdate.Focus();
            }
        }
        
        /// <summary>
        /// Runs whenever the window becomes active, not just once, so the list bindings and the
        /// given-size list are rebuilt on each activation.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (JOBNO == null) JOBNO = "_";

            // Binding to fresh ordered queries shows rules in RULE_ID order and special supports
            // in tag order.
            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);
            lstSpecialSupports.ItemsSource = PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).OrderBy(r => r.REST_TAG) ;


            // Sizes for a rule's GIVEN option: the numbers 1 to 99, passed unpadded to PSize_NPS.
            // Each non-empty result is kept with an inch mark, and CmdUpdate_Click saves the
            // chosen text as RULE_D_SIZE_COMP.
            cmbDummySize.Items.Clear();
            for (int i = 1; i <= 99; i++)
            {
                string temp = i.ToString().PSize_NPS();
                if(temp!="") cmbDummySize.Items.Add(temp + "\"");
            }

            // Enables the special support editors only while a special support is selected.
            ResetIsEnableForSpecialSupport();
        }

        private void CmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads the selected special support into the type boxes and dummy fields. REST_TYPE_STR
        /// is a comma list beginning with SPECIAL, as cmdUpdate_S_Click builds it. Each box is
        /// checked when its exact keyword is present.
        /// </summary>
        private void lstSpecialSupports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so the check box and text changes below are not counted as edits.
            isByUser = false;

            ResetIsEnableForSpecialSupport();

            // With nothing selected it returns with the flag still false, so edits do not enable
            // Update_S until a special support is picked.
            if (lstSpecialSupports.SelectedIndex == -1) return;

            USER_REST_TBL selected = lstSpecialSupports.SelectedItem as USER_REST_TBL;

            txtSpecialSupportTagNo.Text = selected.REST_TAG;


            // The string is uppercased and split on commas, and matching is on whole items. For
            // example, "SPECIAL,+X,GUIDE" checks +X and GUIDE but not X, because "X" is compared
            // with each item in full.
            List<string> optList = (selected.REST_TYPE_STR ?? "").ToUpper().Split2(',').ToList();

            //SPECIAL,FULL ANCHOR,X,+X,GUIDE,SLIDING PAD
            if (optList.Contains("NOT VALID")) chkNotValid.IsChecked = true; else chkNotValid.IsChecked = false;

            if (optList.Contains("FULL ANCHOR")) chkANC.IsChecked = true; else chkANC.IsChecked = false;
            if (optList.Contains("X")) chkX.IsChecked = true; else chkX.IsChecked = false;
            if (optList.Contains("Y")) chkY.IsChecked = true; else chkY.IsChecked = false;
            if (optList.Contains("Z")) chkZ.IsChecked = true; else chkZ.IsChecked = false;
            if (optList.Contains("GUIDE")) chkGUI.IsChecked = true; else chkGUI.IsChecked = false;
            if (optList.Contains("LIM")) chkLIM.IsChecked = true; else chkLIM.IsChecked = false;
            if (optList.Contains("XSNB")) chkXSNB.IsChecked = true; else chkXSNB.IsChecked = false;
            if (optList.Contains("YSNB")) chkYSNB.IsChecked = true; else chkYSNB.IsChecked = false;
            if (optList.Contains("ZSNB")) chkZSNB.IsChecked = true; else chkZSNB.IsChecked = false;
            if (optList.Contains("+X")) chkPlusX.IsChecked = true; else chkPlusX.IsChecked = false;
            if (optList.Contains("+Z")) chkPlusZ.IsChecked = true; else chkPlusZ.IsChecked = false;
            if (optList.Contains("-X")) chkMinusX.IsChecked = true; else chkMinusX.IsChecked = false;
            if (optList.Contains("-Y")) chkMinusY.IsChecked = true; else chkMinusY.IsChecked = false;
            if (optList.Contains("-Z")) chkMinusZ.IsChecked = true; else chkMinusZ.IsChecked = false;
            if (optList.Contains("+XROD")) chkPlusXROD.IsChecked = true; else chkPlusXROD.IsChecked = false;
            if (optList.Contains("+YROD")) chkPlusYROD.IsChecked = true; else chkPlusYROD.IsChecked = false;
            if (optList.Contains("+ZROD")) chkPlusZROD.IsChecked = true; else chkPlusZROD.IsChecked = false;
            if (optList.Contains("-XROD")) chkMinusXROD.IsChecked = true; else chkMinusXROD.IsChecked = false;
            if (optList.Contains("-YROD")) chkMinusYROD.IsChecked = true; else chkMinusYROD.IsChecked = false;
            if (optList.Contains("-ZROD")) chkMinusZROD.IsChecked = true; else chkMinusZROD.IsChecked = false;
            // Either resting form checks this one box, so a record written for either vertical
            // axis loads the same way.
            if (optList.Contains("RESTING(+Y) FOR RISER") || optList.Contains("RESTING(+Z) FOR RISER")) chkRestingforRiser.IsChecked = true; else chkRestingforRiser.IsChecked = false;
            if (optList.Contains("PICK-UP FOR OTHER")) chkPickupforOther.IsChecked = true; else chkPickupforOther.IsChecked = false;
            if (optList.Contains("SLIDING PAD")) chkSldingPad.IsChecked = true; else chkSldingPad.IsChecked = false;
            // The two sliding pad variants are shown only for CYDENIX. For other companies they
            // are also unchecked, so Update cannot write them.
            if (MyLicense.Company == Companies.CYDENIX)
            {
                chkSldingPadGUIDE.Visibility = Visibility.Visible;
                chkSldingPadLIM.Visibility = Visibility.Visible;
                if (optList.Contains("SLIDING PAD FOR GUIDE")) chkSldingPadGUIDE.IsChecked = true; else chkSldingPadGUIDE.IsChecked = false;
                if (optList.Contains("SLIDING PAD FOR LIM")) chkSldingPadLIM.IsChecked = true; else chkSldingPadLIM.IsChecked = false;
            }
            else
            {
                chkSldingPadGUIDE.Visibility = Visibility.Collapsed;
                chkSldingPadLIM.Visibility = Visibility.Collapsed;
                chkSldingPadGUIDE.IsChecked = false;
                chkSldingPadLIM.IsChecked = false;
            }
            if (optList.Contains("SPRING HANGER")) chkSpringHanger.IsChecked = true; else chkSpringHanger.IsChecked = false;
            // Any of the three dummy kinds checks the dummy box; the radio buttons below record
            // which kind it is.
            if (optList.Contains("BASE SUPPORT") || optList.Contains("HORIZONTAL DUMMY") || optList.Contains("HORIZONTAL TWO DUMMIES")) chkDummy.IsChecked = true; else chkDummy.IsChecked = false;


            // The dummy fields are cleared before filling, so a record without a dummy does not
            // show the previous record's values.
            cmbDummySizeOption_S.SelectedIndex = -1;
            cmbDummyClassOption_S.SelectedIndex = -1;
            txtDummyLenOption_S.Text = "";
            optBaseSupport.IsChecked = false;
            optHorizontalDummy.IsChecked = false;
            optHorizontalTwoDummies.IsChecked = false;

            if (chkDummy.IsChecked == true)
            {
                // A stored size without an inch mark gets one so it can match a combo item. For
                // example, 2 becomes 2 followed by an inch mark before it is selected.
                string temp = (selected.REST_D_PSIZE ?? "").Trim();
                if (temp != "" && temp.Right(1) != "\"") temp += "\"";
                if (temp != "") cmbDummySizeOption_S.SelectedItem = temp;
                // The stored length carries its unit as text, such as "150MM". Removing MM and IN
                // leaves "150" for editing, and cmdUpdate_S_Click appends the current unit again
                // on save.
                txtDummyLenOption_S.Text = selected.REST_D_LENGTH.Replace("MM", "").Replace("IN", "");
                cmbDummyClassOption_S.SelectedItem = selected.REST_D_CLASSOPT;
                // Only one radio button is set, checked in the order base support, horizontal
                // dummy, then two dummies. A record naming only HORIZONTAL TWO DUMMIES falls
                // through to the last branch.
                if (optList.Contains("BASE SUPPORT"))
                {
                    optBaseSupport.IsChecked = true;
                    optHorizontalDummy.IsChecked = false;
                    optHorizontalTwoDummies.IsChecked = false;
                }
                else if (optList.Contains("HORIZONTAL DUMMY"))
                {
                    optBaseSupport.IsChecked = false;
                    optHorizontalDummy.IsChecked = true;
                    optHorizontalTwoDummies.IsChecked = false;
                }
                else
                {
                    optBaseSupport.IsChecked = false;
                    optHorizontalDummy.IsChecked = false;
                    optHorizontalTwoDummies.IsChecked = true;
                }
            }

            // Loading is not an edit, so Update_S is disabled and all colours go back to black.
            cmdUpdate_S.IsEnabled = false;
            ResetColorForSpecialSupport();

            // NOT VALID excludes every other type. While it is set, the other type boxes are
            // disabled and the dummy box is cleared, just as chkNotValid_Click does.
            bool bVal = !chkNotValid.IsChecked.Value;

            chkANC.IsEnabled = bVal;
            chkX.IsEnabled = bVal;
            chkY.IsEnabled = bVal;
            chkZ.IsEnabled = bVal;
            chkGUI.IsEnabled = bVal;
            chkLIM.IsEnabled = bVal;
            chkXSNB.IsEnabled = bVal;
            chkYSNB.IsEnabled = bVal;
            chkZSNB.IsEnabled = bVal;
            chkPlusX.IsEnabled = bVal;
            chkPlusZ.IsEnabled = bVal;
            chkMinusX.IsEnabled = bVal;
            chkMinusY.IsEnabled = bVal;
            chkMinusZ.IsEnabled = bVal;
            chkPlusXROD.IsEnabled = bVal;
            chkPlusYROD.IsEnabled = bVal;
            chkPlusZROD.IsEnabled = bVal;
            chkMinusXROD.IsEnabled = bVal;
            chkMinusYROD.IsEnabled = bVal;
            chkMinusZROD.IsEnabled = bVal;
            chkRestingforRiser.IsEnabled = bVal;
            chkPickupforOther.IsEnabled = bVal;
            chkSldingPad.IsEnabled = bVal;
            chkSldingPadGUIDE.IsEnabled = bVal;
            chkSldingPadLIM.IsEnabled = bVal;
            chkSpringHanger.IsEnabled = bVal;

            if (chkNotValid.IsChecked.Value) chkDummy.IsChecked = false;

            // Loading is done; from here on, control events count as user edits.
            isByUser = true;
        }

        /// <summary>
        /// Loads the selected rule into the rule editors. Keyword and dummy option combos are
        /// restored from stored indices, and dummy size and length values from stored text. Up and
        /// Down are then enabled according to whether a rule with a lower or higher id exists.
        /// </summary>
        private void lstSuppMappingRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            int idx = 0;
            int comboIndex = 0;

            // The rule editors are enabled even when nothing is selected, because this runs before
            // the early return below.
            txtDesc.IsEnabled = true;
            txtRule1.IsEnabled = true;
            cmbRule1.IsEnabled = true;
            chkAnd.IsEnabled = true;
            txtRule2.IsEnabled = true;
            cmbRule2.IsEnabled = true;
            cmbSuppType.IsEnabled = true;

            cmdRemove.IsEnabled = true;

            // Cleared so the assignments below do not mark controls as edited. With no selection
            // the method returns and leaves it false.
            isByUser = false;

            if (lstSuppMappingRules.SelectedIndex == -1) return;

            idx = lstSuppMappingRules.SelectedIndex;
            REST_MAPP_TBL selected = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;

            txtDesc.Text = selected.RULE_DESC;

            // Setting null first starts from no selection. The change to the stored type then
            // raises SelectionChanged even if the same type was shown before, so
            // CmbSuppType_SelectionChanged sets the frame and sliding pad caption for this rule.
            cmbSuppType.SelectedValue = null;
            cmbSuppType.SelectedValue = selected.RULE_TYPE;

            // RULE_1 holds the index into contains / NOT contains, so a stored "1" selects NOT
            // contains.
            cmbRule1.SelectedIndex = selected.RULE_1.ToInt32();
            txtRule1.Text = selected.RULE_1TEXT;
            chkAnd.IsChecked = selected.RULE_AND.ToBool();
            // The second keyword shows only when RULE_AND is true. Otherwise it is hidden and
            // emptied, so a rule without AND carries no second keyword into Update.
            cmbRule2.Visibility = Visibility.Visible;
            txtRule2.Visibility = Visibility.Visible;
            if (chkAnd.IsChecked.Value)
            {
                cmbRule2.Visibility = Visibility.Visible;
                txtRule2.Visibility = Visibility.Visible;
                cmbRule2.SelectedIndex = selected.RULE_2.ToInt32();
                txtRule2.Text = selected.RULE_2TEXT;
            }
            else
            {
                cmbRule2.Visibility = Visibility.Hidden;
                txtRule2.Visibility = Visibility.Hidden;
                cmbRule2.SelectedIndex = -1;
                txtRule2.Text = "";
            }


            // The dummy frame's final visibility comes from the stored size option and overrides
            // what the type handler just set. A stored -1 selects nothing, and the default branch
            // hides the frame. Options 0 to 3 choose among the given-size list, the tag position
            // list and the table button.
            cmbDummySizeOption.SelectedIndex = selected.RULE_D_SIZE_OPT.ToInt32();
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
            // Only the size editor in use receives RULE_D_SIZE_COMP. Option 3 takes its size from
            // the table, so no size value is loaded for it.
            if (cmbDummySizeOption.SelectedIndex == 0)
            {
                cmbDummySize.SelectedItem = null;
                cmbDummySize.SelectedItem = selected.RULE_D_SIZE_COMP;
            }
            else if (cmbDummySizeOption.SelectedIndex == 1 || cmbDummySizeOption.SelectedIndex == 2)
            {
                cmbDummySizeComp.SelectedValue = null;
                cmbDummySizeComp.SelectedValue = selected.RULE_D_SIZE_COMP;
            }

            // Option 0 reads the length from a tag position, and option 1 reads it after a keyword
            // held in the text box. A stored -1 matches neither case and leaves the visibility
            // unchanged.
            cmbDummyLenOption.SelectedIndex = selected.RULE_D_LEN_OPT.ToInt32();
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
            // Any option other than 0, including -1, puts RULE_D_LEN_COMP into the text box, so a
            // rule without a dummy carries "-1" there.
            if (cmbDummyLenOption.SelectedIndex == 0)
            {
                cmbDummyLengthComp.SelectedValue = null;
                cmbDummyLengthComp.SelectedValue = selected.RULE_D_LEN_COMP;
            }
            else
            {
                txtDummyLenOption.Text = selected.RULE_D_LEN_COMP;
            }

            cmbDummyClassOption.SelectedIndex = selected.RULE_D_CLASSOPT.ToInt32();

            // The Tag is the working copy of the run-versus-dummy table that CmdUpdate_Click
            // saves. It starts empty for rules whose dummy frame is hidden.
            if (fmDummy.Visibility == Visibility.Visible)
            {
                cmdRunvsDummy.Tag = selected.RULE_RUN_VS_DUMMY;
            }
            else
            {
                cmdRunvsDummy.Tag = "";
            }

            // The friction coefficient is shown only when the rule includes a sliding pad.
            chkSPad.IsChecked = selected.RULE_ISINCLUDESPAD;
            if (selected.RULE_ISINCLUDESPAD==true)
            {
                txtSPad_Mu.Text = selected.RULE_MUFORSPAD.ToString();
            }
            else
            {
                txtSPad_Mu.Text = "";
            }
            // Loading is not an edit, so Update is disabled and colours reset before the flag is
            // raised again.
            cmdUpdate.IsEnabled = false;
            ResetColorForSupportMapping();
            isByUser = true;


            // Up and Down are enabled by whether any rule has a smaller or larger id, not by list
            // position, so gaps in the ids do not affect them.
            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID < selected.RULE_ID).FirstOrDefault() == null)
            {
                cmdRuleUp.IsEnabled = false;
            }
            else
            {
                cmdRuleUp.IsEnabled = true;
            }
            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID > selected.RULE_ID).FirstOrDefault() == null)
            {
                cmdRuleDown.IsEnabled = false;
            }
            else
            {
                cmdRuleDown.IsEnabled = true;
            }
            
        }

        /// <summary>
        /// Returns every rule editor to black after a load or update, undoing the blue marking set
        /// by the change handlers.
        /// </summary>
        private void ResetColorForSupportMapping()
        {
            txtDesc.Foreground = System.Windows.Media.Brushes.Black;
            txtRule1.Foreground = System.Windows.Media.Brushes.Black;
            txtRule2.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummyClassOption.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummyLenOption.Foreground = System.Windows.Media.Brushes.Black;
            txtDummyLenOption.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummyLengthComp.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummySizeComp.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummySize.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummySizeOption.Foreground = System.Windows.Media.Brushes.Black;
            cmbRule1.Foreground = System.Windows.Media.Brushes.Black;
            cmbRule2.Foreground = System.Windows.Media.Brushes.Black;
            cmbSuppType.Foreground = System.Windows.Media.Brushes.Black;
            cmdRunvsDummy.Foreground = System.Windows.Media.Brushes.Black;
            if (fmSPad.Visibility == Visibility.Visible)
            {
                chkSPad.Foreground = System.Windows.Media.Brushes.Black;
                txtSPad_Mu.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// The same reset for the special support editors, including the dummy fields and radio
        /// buttons.
        /// </summary>
        private void ResetColorForSpecialSupport()
        {
            txtSpecialSupportTagNo.Foreground = System.Windows.Media.Brushes.Black;

            chkNotValid.Foreground = System.Windows.Media.Brushes.Black;
            chkANC.Foreground = System.Windows.Media.Brushes.Black;
            chkX.Foreground = System.Windows.Media.Brushes.Black;
            chkY.Foreground = System.Windows.Media.Brushes.Black;
            chkZ.Foreground = System.Windows.Media.Brushes.Black;
            chkGUI.Foreground = System.Windows.Media.Brushes.Black;
            chkLIM.Foreground = System.Windows.Media.Brushes.Black;
            chkXSNB.Foreground = System.Windows.Media.Brushes.Black;
            chkYSNB.Foreground = System.Windows.Media.Brushes.Black;
            chkZSNB.Foreground = System.Windows.Media.Brushes.Black;
            chkPlusX.Foreground = System.Windows.Media.Brushes.Black;
            chkPlusZ.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusX.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusY.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusZ.Foreground = System.Windows.Media.Brushes.Black;
            chkPlusXROD.Foreground = System.Windows.Media.Brushes.Black;
            chkPlusYROD.Foreground = System.Windows.Media.Brushes.Black;
            chkPlusZROD.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusXROD.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusYROD.Foreground = System.Windows.Media.Brushes.Black;
            chkMinusZROD.Foreground = System.Windows.Media.Brushes.Black;
            chkRestingforRiser.Foreground = System.Windows.Media.Brushes.Black;
            chkPickupforOther.Foreground = System.Windows.Media.Brushes.Black;
            chkSldingPad.Foreground = System.Windows.Media.Brushes.Black;
            
            chkSldingPadGUIDE.Foreground = System.Windows.Media.Brushes.Black;
            chkSldingPadLIM.Foreground = System.Windows.Media.Brushes.Black;
            chkSpringHanger.Foreground = System.Windows.Media.Brushes.Black;
            chkDummy.Foreground = System.Windows.Media.Brushes.Black;

            optBaseSupport.Foreground = System.Windows.Media.Brushes.Black;
            optHorizontalDummy.Foreground = System.Windows.Media.Brushes.Black;
            optHorizontalTwoDummies.Foreground= System.Windows.Media.Brushes.Black;
            cmbDummySizeOption_S.Foreground = System.Windows.Media.Brushes.Black;
            txtDummyLenOption_S.Foreground = System.Windows.Media.Brushes.Black;
            cmbDummyClassOption_S.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Enables or disables all special support editors together, depending on whether a special
        /// support is selected, and unchecks the dummy box when none is.
        /// </summary>
        private void ResetIsEnableForSpecialSupport()
        {
            bool isOK = lstSpecialSupports.SelectedIndex != -1;

            txtSpecialSupportTagNo.IsEnabled = isOK;

            chkNotValid.IsEnabled = isOK;
            chkANC.IsEnabled = isOK;
            chkX.IsEnabled = isOK;
            chkY.IsEnabled = isOK;
            chkZ.IsEnabled = isOK;
            chkGUI.IsEnabled = isOK;
            chkLIM.IsEnabled = isOK;
            chkXSNB.IsEnabled = isOK;
            chkYSNB.IsEnabled = isOK;
            chkZSNB.IsEnabled = isOK;
            chkPlusX.IsEnabled = isOK;
            chkPlusZ.IsEnabled = isOK;
            chkMinusX.IsEnabled = isOK;
            chkMinusY.IsEnabled = isOK;
            chkMinusZ.IsEnabled = isOK;
            chkPlusXROD.IsEnabled = isOK;
            chkPlusYROD.IsEnabled = isOK;
            chkPlusZROD.IsEnabled = isOK;
            chkMinusXROD.IsEnabled = isOK;
            chkMinusYROD.IsEnabled = isOK;
            chkMinusZROD.IsEnabled = isOK;
            chkRestingforRiser.IsEnabled = isOK;
            chkPickupforOther.IsEnabled = isOK;
            chkSldingPad.IsEnabled = isOK;
            chkSpringHanger.IsEnabled = isOK;
            chkDummy.IsEnabled = isOK;
            if (!isOK) chkDummy.IsChecked = false;

        }

        /// <summary>
        /// Moves the selected rule one place up by swapping its RULE_ID with the nearest lower id.
        /// For example, selected 5 and previous 2 become 2 and 5. The list is then rebound in id
        /// order and the moved rule is reselected.
        /// </summary>
        private void CmdRuleUp_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;

            REST_MAPP_TBL selRule = (REST_MAPP_TBL)lstSuppMappingRules.SelectedItem;

            // OrderByDescending picks the highest id below the selected one, which is the rule
            // shown just above it.
            REST_MAPP_TBL preRule = PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID < selRule.RULE_ID).OrderByDescending(r=>r.RULE_ID).FirstOrDefault();
            if (preRule == null) return;

            int prevID = preRule.RULE_ID;

            preRule.RULE_ID = selRule.RULE_ID;
            selRule.RULE_ID = prevID;

            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);
            
            // The swap changes only the in-memory ids and does not set IsDataChanged.
            lstSuppMappingRules.SelectedItem = selRule;
            lstSuppMappingRules.ScrollIntoView(lstSuppMappingRules.SelectedItem);

            // The buttons are recomputed because after the swap the rule may now be first or last.
            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID < selRule.RULE_ID).Count() > 0) cmdRuleUp.IsEnabled = true; else cmdRuleUp.IsEnabled = false;
            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID > selRule.RULE_ID).Count() > 0) cmdRuleDown.IsEnabled = true; else cmdRuleDown.IsEnabled = false;
        }

        /// <summary>
        /// Mirror of CmdRuleUp_Click: it swaps ids with the nearest higher-id rule, so selected 2
        /// and next 5 become 5 and 2.
        /// </summary>
        private void CmdRuleDown_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;

            REST_MAPP_TBL selRule = (REST_MAPP_TBL)lstSuppMappingRules.SelectedItem;

            REST_MAPP_TBL nextRule = PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID > selRule.RULE_ID).OrderBy(r => r.RULE_ID).FirstOrDefault();
            if (nextRule == null) return;

            int nextID = nextRule.RULE_ID;
            nextRule.RULE_ID = selRule.RULE_ID;
            selRule.RULE_ID = nextID;

            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);
            lstSuppMappingRules.SelectedItem = selRule;
            lstSuppMappingRules.ScrollIntoView(lstSuppMappingRules.SelectedItem); 

            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID < selRule.RULE_ID).Count() > 0) cmdRuleUp.IsEnabled = true; else cmdRuleUp.IsEnabled = false;
            if (PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID > selRule.RULE_ID).Count() > 0) cmdRuleDown.IsEnabled = true; else cmdRuleDown.IsEnabled = false;
        }
        

        /// <summary>
        /// Adds a blank special support with a tag that is unique among all user records: "New
        /// Item" if free, otherwise the first free "New Item 1", "New Item 2" and so on.
        /// cmdUpdate_S_Click refuses to save while the tag still starts with "New Item".
        /// </summary>
        private void cmdNewRule_S_Click(object sender, RoutedEventArgs e)
        {
            string restTag = "New Item";

            if (PRJ_USER_REST_TBLs.Where(r => r.REST_TAG == restTag).Count() > 0)
            {
                int idx = 0;
                do
                {
                    idx++;
                    restTag = string.Format("New Item {0}", idx);
                } while (PRJ_USER_REST_TBLs.Where(r => r.REST_TAG == restTag).Count() > 0);
            }

            // Cleared so that selecting the new record and clearing boxes below is not taken as an
            // edit.
            isByUser = false;

            // REST_TYPE_STR starts as a bare "SPECIAL", so the record has no support type yet.
            PRJ_USER_REST_TBLs.Add(new USER_REST_TBL()
            {
                JOBNO = JOBNO,
                REST_TAG = restTag,
                REST_TYPE_STR = "SPECIAL",
            });
            
            // ItemsSource is cleared first so the list is rebuilt from a new query that includes
            // the added record.
            lstSpecialSupports.ItemsSource = null;
            lstSpecialSupports.ItemsSource = PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).OrderBy(r => r.REST_TAG);

            // Takes the last special record in list order, which is the one just appended by Add
            // when it counts as special.
            lstSpecialSupports.SelectedItem = PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).Last();
            lstSpecialSupports.ScrollIntoView(lstSuppMappingRules.SelectedItem);

            // Clears the type boxes left over from the previously shown record.
            chkANC.IsChecked = false;
            chkX.IsChecked = false;
            chkY.IsChecked = false;
            chkZ.IsChecked = false;
            chkGUI.IsChecked = false;
            chkLIM.IsChecked = false;
            chkXSNB.IsChecked = false;
            chkYSNB.IsChecked = false;
            chkZSNB.IsChecked = false;
            chkPlusX.IsChecked = false;
            chkPlusZ.IsChecked = false;
            chkMinusX.IsChecked = false;
            chkMinusY.IsChecked = false;
            chkMinusZ.IsChecked = false;
            chkPlusXROD.IsChecked = false;
            chkPlusYROD.IsChecked = false;
            chkPlusZROD.IsChecked = false;
            chkRestingforRiser.IsChecked = false;
            chkPickupforOther.IsChecked = false;
            chkSldingPad.IsChecked = false;
            chkSpringHanger.IsChecked = false;
            chkDummy.IsChecked = false;

            cmdRemove.IsEnabled = true;

            isByUser = true;
        }

        /// <summary>
        /// Inserts a new rule, either blank or copied from the selected rule. With a rule selected,
        /// every later rule moves down one id and the new rule takes the freed id right after it:
        /// ids 1, 2, 3 with 2 selected become 1, 2, 4, and the new rule gets 3. With nothing
        /// selected, the new rule gets the largest id plus two, or 2 when the list is empty. Apply
        /// compacts the ids later.
        /// </summary>
        private void CmdNewRule_Click(object sender, RoutedEventArgs e)
        {
            isByUser = false;

            int newID = 0;
            bool haveBackup = false;
            if (lstSuppMappingRules.SelectedItem!= null)
            {
                newID = (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_ID;

                // ToList takes a snapshot of the rules to shift before their ids change.
                foreach (REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs.Where(r => r.RULE_ID >= newID + 1).ToList())
                {
                    r.RULE_ID++;
                }

                // Copying is offered only when a rule is selected. A copy gets "Copy of " before
                // the description and takes the keyword, type and dummy fields and the
                // run-versus-dummy table from the source.
                MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to copy the data of [" + (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_DESC + "]?", "Confirmation",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                haveBackup = (result == MessageBoxResult.Yes);
            }
            else
            {
                if (PRJ_REST_MAPP_TBLs.Count() > 0) newID = PRJ_REST_MAPP_TBLs.Max(r => r.RULE_ID) + 1; else newID = 1;
            }


            // A blank rule uses "-1" for each unused option and "0" for the first keyword mode.
            // These are the same markers CmdUpdate_Click writes and
            // lstSuppMappingRules_SelectionChanged reads as no selection. Its "New Item"
            // description is refused by both Update and Apply.
            PRJ_REST_MAPP_TBLs.Add(new REST_MAPP_TBL
            {
                JOBNO = JOBNO,
                RULE_DESC = haveBackup ? "Copy of " + (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_DESC : "New Item",
                RULE_ID = newID + 1,
                RULE_TYPE = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_TYPE : "",
                RULE_1 = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_1 : "0",
                RULE_1TEXT = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_1TEXT : "",
                RULE_AND = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_AND : "False",
                RULE_2 = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_2 : "-1",
                RULE_2TEXT = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_2TEXT : "",
                RULE_D_SIZE_OPT = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_D_SIZE_OPT : "-1",
                RULE_D_SIZE_COMP = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_D_SIZE_COMP : "-1",
                RULE_D_LEN_OPT = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_D_LEN_OPT : "-1",
                RULE_D_LEN_COMP = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_D_LEN_COMP : "-1",
                RULE_D_CLASSOPT = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_D_CLASSOPT : "-1",
                RULE_RUN_VS_DUMMY = haveBackup ? (lstSuppMappingRules.SelectedItem as REST_MAPP_TBL).RULE_RUN_VS_DUMMY : ""
            });

            
            // List.Add appends, so Last returns the rule just created.
            REST_MAPP_TBL newRec = PRJ_REST_MAPP_TBLs.Last();

            lstSuppMappingRules.ItemsSource = null;
            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);
            // Selecting the new rule loads it into the editors through
            // lstSuppMappingRules_SelectionChanged.
            lstSuppMappingRules.SelectedItem = newRec;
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
        /// The change handlers from here on share one pattern: they act only when isByUser is set,
        /// enable the rule Update button and turn the edited control blue so pending edits stay
        /// visible.
        /// </summary>
        private void TxtDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtDesc.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void CmbRule1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbRule1.Foreground = System.Windows.Media.Brushes.Blue;  
            }
        }

        private void TxtRule1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtRule1.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Besides marking the change, this shows or hides the second keyword editors. Their
        /// contents are kept while hidden, and CmdUpdate_Click saves them only when AND is checked.
        /// </summary>
        private void ChkAnd_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                if (chkAnd.IsChecked.Value)
                {
                    this.cmbRule2.Visibility = Visibility.Visible;
                    this.txtRule2.Visibility = Visibility.Visible;
                }
                else
                {
                    this.cmbRule2.Visibility = Visibility.Hidden;
                    this.txtRule2.Visibility = Visibility.Hidden;
                }
                cmdUpdate.IsEnabled = true;
                txtRule1.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void CmbRule2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbRule2.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void TxtRule2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtRule2.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Runs even while a rule is being loaded, so the dummy frame and sliding pad caption
        /// always follow the selected type; only the change marking depends on isByUser.
        /// </summary>
        private void CmbSuppType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true; 
                cmbSuppType.Foreground = System.Windows.Media.Brushes.Blue; 
            }

            // Only the listed types show the dummy frame. Any other type, such as "(SGC) BASE
            // SUPPORT" or "(HTE) BASE SUPPORT & EWNS STOP", hides it, and CmdUpdate_Click then
            // stores no dummy data for the rule.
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
                    fmDummy.Visibility = Visibility.Visible;
                    break;
                default:
                    fmDummy.Visibility = Visibility.Hidden;
                    break;
            }

            // For CYDENIX, the sliding pad caption depends on whether the type pads a guide/LIM
            // or a resting support.
            if (MyLicense.Company == Companies.CYDENIX)
            {
                switch (cmbSuppType.SelectedValue as string)
                {
                    case "(GARNEMEX) GUB":
                    case "(GARNEMEX) LIM W/ S.PAD FOR LIM":
                    case "SLIDING PAD FOR GUIDE":
                    case "SLIDING PAD FOR LIM":
                        chkSPad.Content = "Sliding Pad Information for Guide/LIM";
                        break;
                    default:
                        chkSPad.Content = "Sliding Pad Information for Resting";
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the editor that fits the chosen size option: 0 the given-size list, 1 the tag
        /// position list, 2 the tag position list plus the table button, 3 the table button alone.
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

                cmbDummySizeOption.Foreground = System.Windows.Media.Brushes.Blue;

                cmdUpdate.IsEnabled = true;

                // Options 2 and 3 need a run-versus-dummy table, so the table editor opens at
                // once. CmdUpdate_Click refuses to save these options with an empty table.
                if(cmbDummySizeOption.SelectedIndex == 2 || cmbDummySizeOption.SelectedIndex == 3)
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
                cmbDummySize.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void CmbDummySizeComp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummySizeComp.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Switches between the tag position list and the keyword text box as the source of the
        /// dummy length.
        /// </summary>
        private void CmbDummyLenOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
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
                cmbDummyLenOption.Foreground = System.Windows.Media.Brushes.Blue;

                cmdUpdate.IsEnabled = true;
            }
        }

        private void TxtDummyLenOption_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtDummyLenOption.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void CmbDummyLengthComp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummyLengthComp.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void CmbDummyClassOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                cmbDummyClassOption.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Validates the special support editors and writes them into the selected record. The tag
        /// may not start with "New Item". Uppercased and trimmed, it must also differ from every
        /// other user record's tag. Types are joined after "SPECIAL" in a fixed order, and NOT
        /// VALID replaces all of them.
        /// </summary>
        private void cmdUpdate_S_Click(object sender, RoutedEventArgs e)
        {
            if (lstSpecialSupports.SelectedItem == null) return;

            USER_REST_TBL selected = lstSpecialSupports.SelectedItem as USER_REST_TBL;

            // Placeholder tags from cmdNewRule_S_Click must be renamed before the record can be
            // saved.
            if(txtSpecialSupportTagNo.Text.StartsWith("New Item"))
            {
                System.Windows.MessageBox.Show("Update special support tag number, [" + txtSpecialSupportTagNo.Text + "].",
                    "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else if(PRJ_USER_REST_TBLs.Where(r=>r!= selected && r.REST_TAG== txtSpecialSupportTagNo.Text.Trim().ToUpper()).Count()>0)
            {
                System.Windows.MessageBox.Show("Special support tag number, [" + txtSpecialSupportTagNo.Text + "] already exists.",
                    "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // For example, with GUIDE and SLIDING PAD checked the result is "SPECIAL,GUIDE,SLIDING
            // PAD".
            string suppStr = "SPECIAL";

            if (chkNotValid.IsChecked == true) suppStr += ",NOT VALID";
            else
            {
                if (chkANC.IsChecked == true) suppStr += ",FULL ANCHOR";
                if (chkX.IsChecked == true) suppStr += ",X";
                if (chkY.IsChecked == true) suppStr += ",Y";
                if (chkZ.IsChecked == true) suppStr += ",Z";
                if (chkGUI.IsChecked == true) suppStr += ",GUIDE";
                if (chkLIM.IsChecked == true) suppStr += ",LIM";
                if (chkXSNB.IsChecked == true) suppStr += ",XSNB";
                if (chkYSNB.IsChecked == true) suppStr += ",YSNB";
                if (chkZSNB.IsChecked == true) suppStr += ",ZSNB";
                if (chkPlusX.IsChecked == true) suppStr += ",+X";
                if (chkPlusZ.IsChecked == true) suppStr += ",+Z";
                if (chkMinusX.IsChecked == true) suppStr += ",-X";
                if (chkMinusY.IsChecked == true) suppStr += ",-Y";
                if (chkMinusZ.IsChecked == true) suppStr += ",-Z";
                if (chkPlusXROD.IsChecked == true) suppStr += ",+XROD";
                if (chkPlusYROD.IsChecked == true) suppStr += ",+YROD";
                if (chkPlusZROD.IsChecked == true) suppStr += ",+ZROD";
                if (chkMinusXROD.IsChecked == true) suppStr += ",-XROD";
                if (chkMinusYROD.IsChecked == true) suppStr += ",-YROD";
                if (chkMinusZROD.IsChecked == true) suppStr += ",-ZROD";
                if (chkRestingforRiser.IsChecked == true) suppStr += ",RESTING(+Y) FOR RISER";
                if (chkPickupforOther.IsChecked == true) suppStr += ",PICK-UP FOR OTHER";
                if (chkSldingPad.IsChecked == true) suppStr += ",SLIDING PAD";
                if (MyLicense.Company == Companies.CYDENIX)
                {
                    if (chkSldingPadGUIDE.IsChecked == true) suppStr += ",SLIDING PAD FOR GUIDE";
                    if (chkSldingPadLIM.IsChecked == true) suppStr += ",SLIDING PAD FOR LIM";
                }
                if (chkSpringHanger.IsChecked == true) suppStr += ",SPRING HANGER";
                // The dummy kind is written from the radio buttons, not from the dummy box, so a
                // checked dummy box needs one of them set.
                if (optBaseSupport.IsChecked == true) suppStr += ",BASE SUPPORT";
                if (optHorizontalDummy.IsChecked == true) suppStr += ",HORIZONTAL DUMMY";
                if (optHorizontalTwoDummies.IsChecked == true) suppStr += ",HORIZONTAL TWO DUMMIES";

            }

            // A string that is still just "SPECIAL" means no type was chosen. This also catches a
            // dummy box checked with no kind selected, before the dummy checks below run.
            if (suppStr.Split2(",").Count() == 1) 
            {
                System.Windows.MessageBox.Show("Support type should be selected.","Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Dummy data is checked only when the dummy box is set: kind, size, a length that
            // IsNumeric2 accepts for the current length unit, and class option. Problems are
            // reported one at a time in that order.
            if (chkDummy.IsChecked == true)
            {
                if (optBaseSupport.IsChecked == false && optHorizontalDummy.IsChecked == false && optHorizontalTwoDummies.IsChecked == false)
                {
                    System.Windows.MessageBox.Show("Dummy support type should be selected.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    optBaseSupport.Focus();
                    return;
                }
                else if (cmbDummySizeOption_S.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy pipe size should be selected.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    cmbDummySizeOption_S.Focus();
                    return;
                }
                else if (!txtDummyLenOption_S.Text.IsNumeric2(EL_PRITERO.UNIT_L))
                {
                    string txtLen = txtDummyLenOption_S.Text.Trim();
                    // An empty length appears as "null" in the message so the brackets are not
                    // left empty.
                    if (txtLen == "") { txtLen = "null"; }
                    
                    System.Windows.MessageBox.Show("Dummy length, ["+ txtLen+"] should be numeric.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtDummyLenOption_S.Focus();
                    return;
                }
                else if (cmbDummyClassOption_S.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy pipe class option should be numeric.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    cmbDummyClassOption_S.Focus();
                    return;
                }
            }

            // The tag is stored uppercased, matching the uppercased duplicate check above.
            selected.REST_TAG = txtSpecialSupportTagNo.Text.ToUpper();
            selected.REST_TYPE_STR = suppStr;

            if (chkDummy.IsChecked == true)
            {
                selected.REST_D_PSIZE = cmbDummySizeOption_S.SelectedItem.ToString();
                // The length is saved with the unit's name appended, so "150" becomes "150MM" when
                // that name is MM.
                selected.REST_D_LENGTH = txtDummyLenOption_S.Text + EL_PRITERO.UNIT_L.ToString().ToUpper();
                selected.REST_D_CLASSOPT = cmbDummyClassOption_S.SelectedItem.ToString();
            }
            else
            {
                // Without a dummy, the three dummy fields are set to null.
                selected.REST_D_PSIZE = null;
                selected.REST_D_LENGTH = null;
                selected.REST_D_CLASSOPT = null;
            }

            // The list is rebuilt because the tag, which is its sort key, may have changed; the
            // edited record is then reselected.
            lstSpecialSupports.ItemsSource = null;
            lstSpecialSupports.ItemsSource = PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).OrderBy(r => r.REST_TAG);
            lstSpecialSupports.SelectedItem = selected;

            // The record has changed only in memory; Apply still has to pass the data on, so it is
            // enabled.
            IsDataChanged = true;
            ResetColorForSpecialSupport();
            cmdUpdate_S.IsEnabled = false;
            cmdApply.IsEnabled = true;
        }

        /// <summary>
        /// Validates the rule editors in screen order, stopping at the first problem with a message
        /// and focus on that control. It then writes the editors into the selected rule as strings.
        /// </summary>
        private void CmdUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;

            REST_MAPP_TBL selected = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;

            // A description must be present, must not be the placeholder "New Item", and may be at
            // most 40 characters after trimming.
            switch (txtDesc.Text.Trim())
            {
                case "":
                case "New Item":
                    System.Windows.MessageBox.Show("Rule Desription required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtDesc.Focus();
                    return;
                default:
                    if (txtDesc.Text.Trim().Length > 40)
                    {
                        System.Windows.MessageBox.Show("Maximum length of Rule Description is 40.\r\nCurrentl length is " + txtDesc.Text.Trim().Length.ToString() + ".", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtDesc.Focus();
                        return;
                    }
                    break;
            }


            if (txtRule1.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show("Kew word required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                txtRule1.Focus();
                return;
            }

            // The second keyword mode and text are checked only when AND is set.
            if (chkAnd.IsChecked.Value)
            {
                if (cmbRule2.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Kew word type required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbRule2.Focus();
                    return;
                }

                if (txtRule2.Text.Trim() == "")
                {
                    System.Windows.MessageBox.Show("Kew word required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtRule2.Focus();
                    return;
                }
            }

            if (cmbSuppType.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Support type required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                cmbSuppType.Focus();
                return;
            }
            else if (chkSPad.IsChecked == true && !txtSPad_Mu.Text.IsNumeric())
            {
                System.Windows.MessageBox.Show("Friction coefficient required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                txtSPad_Mu.Focus();
                return;
            }


            // Dummy settings are checked and saved only while the frame is visible, which follows
            // the chosen type and the size option.
            if (fmDummy.Visibility == Visibility.Visible)
            {
                if (cmbDummySizeOption.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy size option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbDummySizeOption.Focus();
                    return;
                }

                if (cmbDummySizeOption.SelectedIndex == 0)
                {
                    if (cmbDummySize.SelectedIndex == -1)
                    {
                        System.Windows.MessageBox.Show("Dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        cmbDummySize.Focus();
                        return;
                    }
                }
                else if (cmbDummySizeOption.SelectedIndex == 1 || cmbDummySizeOption.SelectedIndex == 2)
                {
                    if (cmbDummySizeComp.SelectedIndex == -1)
                    {
                        System.Windows.MessageBox.Show("Dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        cmbDummySizeComp.Focus();
                        return;
                    }
                }

                if (cmbDummyLenOption.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy length option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbDummyLenOption.Focus();
                    return;
                }

                if (cmbDummyLenOption.SelectedIndex == 0 && cmbDummyLengthComp.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy length required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbDummyLengthComp.Focus();
                    return;
                }

                if (cmbDummyLenOption.SelectedIndex == 1 && txtDummyLenOption.Text.Trim() == "")
                {
                    System.Windows.MessageBox.Show("Keyword for dummy length extraction required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtDummyLenOption.Focus();
                    return;
                }

                if (cmbDummyClassOption.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("Dummy pipe class option required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbDummyClassOption.Focus();
                    return;
                }

                // Options 2 and 3 rely on the run-versus-dummy table kept in the button's Tag, so
                // an empty Tag is refused.
                if ((cmbDummySizeOption.SelectedIndex == 2 || cmbDummySizeOption.SelectedIndex == 3) && String.IsNullOrEmpty(cmdRunvsDummy.Tag.ToString()))
                {
                    System.Windows.MessageBox.Show("Table for run pipe size vs. dummy size required.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmdRunvsDummy.Focus();
                    return;
                }
            }

            // Indices are saved as strings: NOT contains gives RULE_1 "1", and RULE_AND is the
            // check state's text, "True" or "False", which the loader reads back with ToBool.
            selected.RULE_DESC = txtDesc.Text.Trim();
            selected.RULE_TYPE = cmbSuppType.SelectedValue.ToString();
            selected.RULE_1 = cmbRule1.SelectedIndex.ToString();
            selected.RULE_1TEXT = txtRule1.Text.Trim();
            selected.RULE_AND = chkAnd.IsChecked.ToString();
            if (chkAnd.IsChecked.Value)
            {
                selected.RULE_2 = cmbRule2.SelectedIndex.ToString();
                selected.RULE_2TEXT = txtRule2.Text.Trim();
            }
            else
            {
                selected.RULE_2 = "-1";
                selected.RULE_2TEXT = "";
            }
            if (fmDummy.Visibility == Visibility.Visible)
            {
                selected.RULE_D_SIZE_OPT = cmbDummySizeOption.SelectedIndex.ToString();
                // Size option 0 saves the chosen size text, 1 and 2 save the tag position text,
                // and 3 saves "-1" because its size comes from the table.
                switch (cmbDummySizeOption.SelectedIndex)
                {
                    case 0:
                        selected.RULE_D_SIZE_COMP = cmbDummySize.Text;
                        break;
                    case 1:
                    case 2:
                        selected.RULE_D_SIZE_COMP = cmbDummySizeComp.Text;
                        break;
                    default:
                        selected.RULE_D_SIZE_COMP = "-1";
                        break;
                }

                selected.RULE_D_LEN_OPT = cmbDummyLenOption.SelectedIndex.ToString();
                // Length option 0 saves the tag position; any other option saves the keyword text.
                switch (cmbDummyLenOption.SelectedIndex)
                {
                    case 0:
                        selected.RULE_D_LEN_COMP = cmbDummyLengthComp.Text;
                        break;
                    default:
                        selected.RULE_D_LEN_COMP = txtDummyLenOption.Text;
                        break;
                }

                selected.RULE_D_CLASSOPT = cmbDummyClassOption.SelectedIndex.ToString();
                selected.RULE_RUN_VS_DUMMY = cmdRunvsDummy.Tag.ToString();
            }
            else
            {
                // A rule without a dummy frame gets the same "-1" markers and empty table as a new
                // blank rule.
                selected.RULE_D_SIZE_OPT = "-1";
                selected.RULE_D_SIZE_COMP = "-1";
                selected.RULE_D_LEN_OPT = "-1";
                selected.RULE_D_LEN_COMP = "-1";
                selected.RULE_D_CLASSOPT = "-1";
                selected.RULE_RUN_VS_DUMMY = "";
            }

            if (chkSPad.IsChecked == true)
            {
                selected.RULE_ISINCLUDESPAD = true;
                selected.RULE_MUFORSPAD = txtSPad_Mu.Text.ToDouble();
            }
            else
            {
                selected.RULE_ISINCLUDESPAD = false;
                selected.RULE_MUFORSPAD = 0;
            }

            // Rebinding shows the updated description, and the rule is reselected so editing can
            // continue.
            lstSuppMappingRules.ItemsSource = null;
            lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);
            lstSuppMappingRules.SelectedItem = selected;

            IsDataChanged = true;
            ResetColorForSupportMapping();
            cmdUpdate.IsEnabled = false;
            cmdApply.IsEnabled = true;
        }

        /// <summary>
        /// Removes the selected rule after confirmation, renumbers the rest and selects the last
        /// rule.
        /// </summary>
        private void CmdRemove_Click(object sender, RoutedEventArgs e)
        {
            if (lstSuppMappingRules.SelectedItem == null) return;

            MessageBoxResult za;
            REST_MAPP_TBL selected = lstSuppMappingRules.SelectedItem as REST_MAPP_TBL;
            za = MessageBox.Show("Do you want to remove this rule?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (za == MessageBoxResult.OK)
            {
                int oldIdx = selected.RULE_ID;
                PRJ_REST_MAPP_TBLs.Remove(selected);

                int idx = -1;
                // Remaining rules are renumbered from 0 in id order, so ids 0, 1, 3 left after a
                // removal become 0, 1, 2.
                foreach (REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID))
                {
                    idx++;
                    r.RULE_ID = idx;
                }

                lstSuppMappingRules.ItemsSource = null;
                lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.OrderBy(r => r.RULE_ID);

                if(lstSuppMappingRules.Items.Count>0) lstSuppMappingRules.SelectedIndex = lstSuppMappingRules.Items.Count-1;

                IsDataChanged = true;
            }

            cmdApply.IsEnabled = true;
        }

        /// <summary>
        /// Pushes pending edits to the owner window and does nothing when no change is pending. The
        /// selected special support is found again by its tag afterwards.
        /// </summary>
        private void CmdApply_Click(object sender, RoutedEventArgs e)
        {
            IsCancelled = false;
            if (IsDataChanged)
            {
                // Ids are compacted to 0..n-1 in their current order. Negating reverses the order,
                // so ids 2, 5, 9 become -2, -5, -9; descending order visits them as -2, -5, -9,
                // and they receive 0, 1, 2.
                foreach(REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs)
                {
                    r.RULE_ID = -r.RULE_ID;
                }
                int idx = -1;
                foreach (REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs.OrderByDescending(r => r.RULE_ID).ToList())
                {
                    idx++;
                    r.RULE_ID = idx;
                }

                // A rule still described as "New Item" or empty stops the apply. The first such
                // rule in the underlying list is selected and its description highlighted, and
                // IsDataChanged stays set.
                REST_MAPP_TBL concern = PRJ_REST_MAPP_TBLs.Where(r => r.RULE_DESC == "New Item" || r.RULE_DESC == "").FirstOrDefault();
                if (concern != null)
                {
                    System.Windows.MessageBox.Show("[New Item] or [null] is not allowed for rule description.", 
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    lstSuppMappingRules.SelectedItem = concern;
                    txtDesc.Focus();
                    txtDesc.SelectAll();
                    return;
                }

                // The tag is noted only while the special tab is open with a selection. The record
                // carrying that tag after the owner call is then reselected.
                string selectedSpecialSupportTag = null;
                if (tbSpecial.IsSelected && lstSpecialSupports.SelectedItem!=null)
                {
                    selectedSpecialSupportTag = (lstSpecialSupports.SelectedItem as USER_REST_TBL).REST_TAG;
                }


                frmSGen.ApplyUpdatedMappingTable(this);


                if (selectedSpecialSupportTag != null)
                {
                    USER_REST_TBL selected = PRJ_USER_REST_TBLs.Where(r => r.REST_TAG == selectedSpecialSupportTag).FirstOrDefault();
                    if (selected != null)
                    {
                        lstSpecialSupports.SelectedItem = selected;
                    }
                }



                // After a successful apply nothing is pending, so Apply is disabled and Cancel
                // closes without asking.
                IsDataChanged = false;
                cmdApply.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes with IsCancelled set, asking first if changes are pending. Rule ids are compacted
        /// as in Apply before the question, so they stay compacted even if the user keeps the
        /// window open.
        /// </summary>
        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsDataChanged)
            {
                foreach (REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs)
                {
                    r.RULE_ID = -r.RULE_ID;
                }
                int idx = -1;
                foreach (REST_MAPP_TBL r in PRJ_REST_MAPP_TBLs.OrderByDescending(r => r.RULE_ID).ToList())
                {
                    idx++;
                    r.RULE_ID = idx;
                }

                MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to cancel the changes you made?", "Warning",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    IsCancelled = true;
                    Close();
                }
                else return;
            }
            else
            {
                IsCancelled = true;
                Close();
            }
            
        }

        /// <summary>
        /// Replaces the project rules with the standard set through REST_MAPP_TBL.ResetToStandard,
        /// then aligns resting and vertical axis types with the model's up axis. For example, in a
        /// Z-up model a standard rule of type "Y" becomes "Z" and "RESTING(+Y) FOR RISER" becomes
        /// "RESTING(+Z) FOR RISER"; a Y-up model gets the reverse.
        /// </summary>
        private void CmdReset_Click(object sender, RoutedEventArgs e)
        {
            string question = "";
            if (JOBNO == "_") question = "Do you want to reset support mapping rules";
            else question = "Do you want to reset support mapping rules for [" + JOBNO + "]";

            // The listed companies are named in the question as that company's Standard; any other
            // company reads 'Default'.
            switch (COMPANY) {
                case Companies.CYDENIX:
                case Companies.HONEYWELL:
                case Companies.HTE:
                case Companies.VELVIVIA:
                case Companies.VELVIVIABase:
                    // CYDENIX is shown under its display name in the question.
                    question += " per '" + COMPANY.ToString().Replace("CYDENIX", "HI-TECH ENG") + " Standard'?";
                    break;
                default:
                    question += " per 'Default'?";
                    break;
            }
            MessageBoxResult result = System.Windows.MessageBox.Show(question, "Confirmation",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                REST_MAPP_TBL.ResetToStandard(
                    PRJ_REST_MAPP_TBLs, 
                    STD_REST_MAPP_TBLs, 
                    JOBNO);


                // Only this project's rules are converted, and ToList takes a snapshot of them
                // before their types change.
                if (EL_PRITERO.IsZUp)
                {
                    foreach (REST_MAPP_TBL item in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_TYPE == "RESTING(+Y) FOR RISER").ToList())
                    {
                        item.RULE_TYPE = "RESTING(+Z) FOR RISER";
                    }
                    foreach (REST_MAPP_TBL item in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_TYPE == "Y").ToList())
                    {
                        item.RULE_TYPE = "Z";
                    }
                }
                else //Y-Up
                {
                    foreach (REST_MAPP_TBL item in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_TYPE == "RESTING(+Z) FOR RISER").ToList())
                    {
                        item.RULE_TYPE = "RESTING(+Y) FOR RISER";
                    }
                    foreach (REST_MAPP_TBL item in PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO && r.RULE_TYPE == "Z").ToList())
                    {
                        item.RULE_TYPE = "Y";
                    }
                }
                // The list is rebound to this project's rules only, while Window_Activated binds
                // the whole list.
                lstSuppMappingRules.ItemsSource = null;
                lstSuppMappingRules.ItemsSource = PRJ_REST_MAPP_TBLs.Where(r => r.JOBNO == JOBNO).OrderBy(r => r.RULE_ID);
                // The first rule is selected and Apply enabled only when some rules exist, but
                // IsDataChanged is set either way.
                if (lstSuppMappingRules.Items.Count > 0)
                {
                    lstSuppMappingRules.SelectedIndex = 0;

                    cmdApply.IsEnabled = true;
                }

                IsDataChanged = true;
            }
        }

        private void ChkSPad_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                chkSPad.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void TxtSPad_Mu_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate.IsEnabled = true;
                txtSPad_Mu.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Exporting the mapping table through the generator is refused while Update is enabled,
        /// because unsaved rule edits exist only in the controls.
        /// </summary>
        private void mnuExportSuppMap_Click(object sender, RoutedEventArgs e)
        {
            if (cmdUpdate.IsEnabled == true)
            {
                System.Windows.MessageBox.Show("Please update the mapping rule you added or change. Then, try again.",
                    "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            string strErr = "";
            // The generator reports problems through the ref string, and a non-empty result is
            // shown to the user.
            sGen.Export_Support_MappTable(ref strErr);

            if (strErr != "")
            {
                System.Windows.MessageBox.Show(strErr, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Imports the mapping table through the generator. On success both lists are refreshed and
        /// the change counts as pending for Apply.
        /// </summary>
        private void mnuImportSuppMap_Click(object sender, RoutedEventArgs e)
        {

            string strErr = "";
            sGen.Import_Support_MappTable(ref strErr, false);

            if (strErr != "")
            {
                System.Windows.MessageBox.Show(strErr, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Items.Refresh updates the bound views without rebinding them.
                lstSuppMappingRules.Items.Refresh();
                lstSpecialSupports.Items.Refresh();
                IsDataChanged = true;
                cmdApply.IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes the selected special support after confirmation, then selects the last one
        /// remaining.
        /// </summary>
        private void cmdRemove_S_Click(object sender, RoutedEventArgs e)
        {
            if (lstSpecialSupports.SelectedItem == null) return;

            MessageBoxResult za;
            USER_REST_TBL selected = lstSpecialSupports.SelectedItem as USER_REST_TBL;
            za = MessageBox.Show("Do you want to remove the special support?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (za == MessageBoxResult.OK)
            {
                PRJ_USER_REST_TBLs.Remove(selected);

                lstSpecialSupports.ItemsSource = null;
                lstSpecialSupports.ItemsSource = PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).OrderBy(r => r.REST_TAG);
                // The last remaining special support is selected, which also reloads its editors.
                if (lstSpecialSupports.Items.Count > 0) lstSpecialSupports.SelectedIndex = lstSpecialSupports.Items.Count - 1;

                IsDataChanged = true;
            }
            cmdApply.IsEnabled = true;
        }

        /// <summary>
        /// Replaces all special supports with those read from a chosen workbook; non-special user
        /// records stay in the list.
        /// </summary>
        private void cmdImport_S_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Excel (*.xlsx)|*.xlsx";
            openFileDlg.DefaultExt = "xlsx";
            openFileDlg.AddExtension = true;

            if (openFileDlg.ShowDialog() != true) return;

            // A file held open by another program is refused before reading.
            if (MyFunctions.IsFileExistsAndInUsebyOther(openFileDlg.FileName))
            {
                string df = System.IO.Path.GetFileName(openFileDlg.FileName);
                string errMessage = "Please close following file [" + df + "] from other progam.\r\nThen, try again.\r\n";
                System.Windows.MessageBox.Show(errMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }


            // The read fills the given list, and the message then names
            // ExcelforSpecialSupports.XlsFileName.
            List<USER_REST_TBL> specialSups = new List<USER_REST_TBL>();
            ExcelforSpecialSupports.ImportpeicalSupportList(specialSups, openFileDlg.FileName);

            if (specialSups.Count > 0)
            {
                string sText = String.Format("{0} special supports are red from {1}.", specialSups.Count, 
                    ExcelforSpecialSupports.XlsFileName);

                sText += "\r\nDo you want to replace current list with this?";
                MessageBoxResult result = MessageBox.Show(sText, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Nothing changes unless the user confirms. Then the special records are
                    // swapped and the list view is refreshed.
                    PRJ_USER_REST_TBLs.RemoveAll(r => r.REST_ISSPECIAL);
                    PRJ_USER_REST_TBLs.AddRange(specialSups);
                    lstSpecialSupports.Items.Refresh();
                    IsDataChanged = true;
                    cmdApply.IsEnabled = true;
                    System.Windows.MessageBox.Show("Completed", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("No special support to import.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }   
        }

        /// <summary>
        /// Writes the special supports to a workbook, named after the project by default, then
        /// offers to open it. An empty XlsFileName afterwards is taken to mean no file was written.
        /// </summary>
        private void cmdExport_S_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.Filter = "Excel (*.xlsx)|*.xlsx";
            saveFileDlg.DefaultExt = "xlsx";
            saveFileDlg.FileName = JOBNO + "_Special.xlsx";
            saveFileDlg.AddExtension = true;

            if (saveFileDlg.ShowDialog() != true) return;

            // Only records with REST_ISSPECIAL are exported.
            ExcelforSpecialSupports.ExportSpeicalSupportList(PRJ_USER_REST_TBLs.Where(r => r.REST_ISSPECIAL).ToList(), saveFileDlg.FileName);

            if (ExcelforSpecialSupports.XlsFileName != "")
            {
                string sText = "Special support List has been saved as " + ExcelforSpecialSupports.XlsFileName + ".";
                sText += "\rDo you want to see it?";
                MessageBoxResult result = MessageBox.Show(sText, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The saved path is opened through the shell, and any failure is reported
                        // as Excel being missing.
                        Process.Start(System.IO.Path.Combine(ExcelforSpecialSupports.XlsFolderName, ExcelforSpecialSupports.XlsFileName));
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("It seems that Excel is not installed in this computer.", "Warning");
                    }
                }
            }
        }

        /// <summary>
        /// Special support handlers from here on follow the rule pattern but enable Update_S
        /// instead.
        /// </summary>
        private void txtDummyLenOption_S_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                txtDummyLenOption_S.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void txtSpecialSupportTagNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                txtSpecialSupportTagNo.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Setting NOT VALID disables every other type box and clears the dummy box; clearing it
        /// enables them again. Disabled boxes keep their checks, but cmdUpdate_S_Click ignores them
        /// while NOT VALID is set.
        /// </summary>
        private void chkNotValid_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkNotValid.Foreground = System.Windows.Media.Brushes.Blue;

                bool bVal = !chkNotValid.IsChecked.Value;

                chkANC.IsEnabled = bVal;
                chkX.IsEnabled = bVal;
                chkY.IsEnabled = bVal;
                chkZ.IsEnabled = bVal;
                chkGUI.IsEnabled = bVal;
                chkLIM.IsEnabled = bVal;
                chkXSNB.IsEnabled = bVal;
                chkYSNB.IsEnabled = bVal;
                chkZSNB.IsEnabled = bVal;
                chkPlusX.IsEnabled = bVal;
                chkPlusZ.IsEnabled = bVal;
                chkMinusX.IsEnabled = bVal;
                chkMinusY.IsEnabled = bVal;
                chkMinusZ.IsEnabled = bVal;
                chkPlusXROD.IsEnabled = bVal;
                chkPlusYROD.IsEnabled = bVal;
                chkPlusZROD.IsEnabled = bVal;
                chkMinusXROD.IsEnabled = bVal;
                chkMinusYROD.IsEnabled = bVal;
                chkMinusZROD.IsEnabled = bVal;
                chkRestingforRiser.IsEnabled = bVal;
                chkPickupforOther.IsEnabled = bVal;
                chkSldingPad.IsEnabled = bVal;
                chkSldingPadGUIDE.IsEnabled = bVal;
                chkSldingPadLIM.IsEnabled = bVal;
                chkSpringHanger.IsEnabled = bVal;

                if (chkNotValid.IsChecked.Value) chkDummy.IsChecked = false;
            }
        }

        private void chkANC_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkANC.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkX_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkX.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkY_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkY.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkZ_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkZ.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkGUI_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkGUI.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkLIM_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkLIM.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkXSNB_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkXSNB.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkYSNB_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkYSNB.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkZSNB_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkZSNB.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPlusX_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPlusX.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPlusZ_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPlusZ.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusX_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusX.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusY_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusY.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusZ_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusZ.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPlusXROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPlusXROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPlusYROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPlusYROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPlusZROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPlusZROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusXROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusXROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusYROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusYROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkMinusZROD_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkMinusZROD.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkRestingforRiser_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkRestingforRiser.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkPickupforOther_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkPickupforOther.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkSldingPad_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkSldingPad.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkSpringHanger_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkSpringHanger.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// Unchecking the dummy box clears the three kind buttons and their marking, so
        /// cmdUpdate_S_Click writes no dummy kind.
        /// </summary>
        private void chkDummy_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkDummy.Foreground = System.Windows.Media.Brushes.Blue;

                if(chkDummy.IsChecked == false)
                {
                    optBaseSupport.IsChecked=false;
                    optHorizontalDummy.IsChecked = false;
                    optHorizontalTwoDummies.IsChecked = false;
                    optBaseSupport.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalDummy.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalTwoDummies.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        /// <summary>
        /// The radio handlers mark only the chosen kind blue and set the other two back to black.
        /// </summary>
        private void optBaseSupport_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;

                if (optBaseSupport.IsChecked == true)
                {
                    optBaseSupport.Foreground = System.Windows.Media.Brushes.Blue;
                    optHorizontalDummy.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalTwoDummies.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        private void optHorizontalDummy_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;

                if (optHorizontalDummy.IsChecked == true)
                {
                    optBaseSupport.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalDummy.Foreground = System.Windows.Media.Brushes.Blue;
                    optHorizontalTwoDummies.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        private void optHorizontalTwoDummies_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;

                if(optHorizontalTwoDummies.IsChecked == true)
                {
                    optBaseSupport.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalDummy.Foreground = System.Windows.Media.Brushes.Black;
                    optHorizontalTwoDummies.Foreground = System.Windows.Media.Brushes.Blue;
                }
            }
        }

        private void cmbDummySizeOption_S_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                cmbDummySizeOption_S.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void cmbDummyClassOption_S_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                cmbDummyClassOption_S.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        /// <summary>
        /// These menu entries reuse the special support import and export button handlers.
        /// </summary>
        private void mnuImportSuppSpecial_Click(object sender, RoutedEventArgs e)
        {
            cmdImport_S_Click(sender, e);
        }

        private void mnuExportSuppSpecial_Click(object sender, RoutedEventArgs e)
        {
            cmdExport_S_Click(sender, e);
        }

        /// <summary>
        /// Handlers for the CYDENIX sliding pad variants, marked like the other type boxes.
        /// </summary>
        private void chkSldingPadGUIDE_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkSldingPadGUIDE.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }

        private void chkSldingPadLIM_Click(object sender, RoutedEventArgs e)
        {
            if (isByUser)
            {
                cmdUpdate_S.IsEnabled = true;
                chkSldingPadLIM.Foreground = System.Windows.Media.Brushes.Blue;
            }
        }
    }
}
