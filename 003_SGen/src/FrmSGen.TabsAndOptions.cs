/*
 * Switching tabs on the main window changes the panels shown and the status text, and the Options
 * tab is filled from the configuration object. TabChanged reads the name of the newly selected
 * tab. It sets the color-index panel, the thickness warning and the C2 color fields, and it sets
 * the status label from the model's status. Only the plot tab starts the plot timer. Once that is
 * done, edits are committed if the Options tab was just left, and the new name is stored as the
 * previous one. OptionsShow copies each Config_SGen string into its control. Reset_UNITS_CII
 * merges several unit-set names into two before the input unit table is rebuilt.
 */
using System;
using System.Windows;
using System.Windows.Media;

using System.Windows.Controls;

using RalleTro.IFC;
using RalleTro.Tools;
using RalleTro.Extensions;

using Debug = System.Diagnostics.Debug;
using Process = System.Diagnostics.Process;
using static RalleTro.IFC.Options_IFC;
using System.Windows.Forms;


namespace S_Gen
{
    public partial class FrmSGen: Window
    {
        #region Event Handling
        /// <summary>
        /// Handles a tab selection. The sender is cast with `as` and its Name drives the switch, so
        /// a tab renamed in XAML also needs its case label renamed here. A tab name with no case
        /// changes nothing in the panels, timer or status, but the leave-tab step and the
        /// selectedTab_Old update still run.
        /// </summary>
        private void TabChanged(object sender, RoutedEventArgs e)
        {
            selectedTab_New = (sender as TabItem).Name;

            switch (selectedTab_New)
            {
                case "tbHome":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Collapsed;

                    // frmSGenPlot stays null until a plot form exists, so every case checks it
                    // before touching the timer. tbPlot is the only case that starts the timer,
                    // and most other cases stop it.
                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();

                    // For SPDF input, a reference-file row is repointed only when it has an SPDF
                    // object whose Name_sPDF differs from the row's FILE_NAME. In that case
                    // FILE_PATH is taken from the object's Path_sPDF. Rows with a null sPDF keep
                    // their path.
                    if (this.Config_SGen.FILE_TYPE == "SPDF")
                    {
                        foreach (REF_FILES_TBL tbl in this.sGen_3D.REF_FILES_TBLs)
                        {
                            if (tbl.sPDF != null && ((RalleTro.SPDF)tbl.sPDF).Name_sPDF != tbl.FILE_NAME)
                                tbl.FILE_PATH = ((RalleTro.SPDF)tbl.sPDF).Path_sPDF;
                        }
                    }

                    // Both IDF_PCF_Complete and MTO_Complete count as loaded data. Any other
                    // status shows the file-selection prompt. Every tab except tbFlange repeats
                    // this same two-way test with its own message.
                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Convert 3D Model to Stress Model if data entry is complete.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    break;
                case "tbPlot":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Collapsed;

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                    {
                        lblStatus.Content = "Manage data for node numbering or equipment.";
                    }
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Start();
                    break;
                case "tbPMatl":
                    // The material tab shows the color index together with the thickness warning.
                    // It hides the C2 color fields, which only the rigid-body tab shows.
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Visible;
                    lblColorC2.Visibility = System.Windows.Visibility.Collapsed;
                    txtColorC2.Visibility = System.Windows.Visibility.Collapsed;

                    lblPthkWarning.Visibility = System.Windows.Visibility.Visible;
                    txtPthkWarning.Visibility = System.Windows.Visibility.Visible;

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage data for material.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();
                    break;
                case "tbLCond":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Visible;
                    lblColorC2.Visibility = System.Windows.Visibility.Collapsed;
                    txtColorC2.Visibility = System.Windows.Visibility.Collapsed;


                    // Process conditions show the color index but neither the thickness warning
                    // nor the C2 color fields.
                    lblPthkWarning.Visibility = System.Windows.Visibility.Collapsed;
                    txtPthkWarning.Visibility = System.Windows.Visibility.Collapsed;

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage data for process conditions.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();
                    break;
                case "tbRB":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Visible;
                    // tbRB is the only case that makes lblColorC2 and txtColorC2 visible. Every
                    // other case that shows the color panel collapses them.
                    lblColorC2.Visibility = System.Windows.Visibility.Visible;
                    txtColorC2.Visibility = System.Windows.Visibility.Visible;

                    lblPthkWarning.Visibility = System.Windows.Visibility.Collapsed;
                    txtPthkWarning.Visibility = System.Windows.Visibility.Collapsed;

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage rigid body weights.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();
                    break;
                case "tbPSupp":
                    // Support types use the same panel layout as process conditions: color index
                    // visible, with the C2 fields and the thickness warning hidden.
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Visible;
                    lblColorC2.Visibility = System.Windows.Visibility.Collapsed;
                    txtColorC2.Visibility = System.Windows.Visibility.Collapsed;


                    lblPthkWarning.Visibility = System.Windows.Visibility.Collapsed;
                    txtPthkWarning.Visibility = System.Windows.Visibility.Collapsed;

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage data for support types.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();

                    break;
                case "tbOption":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Collapsed;

                    // The option controls are refilled from the configuration each time the tab is
                    // entered. Unsaved control values from an earlier visit are therefore replaced
                    // by whatever Config_SGen holds now.
                    OptionsShow();

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage options.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();

                    break;

                case "tbLicense":
                    sPanelColorIndex.Visibility = System.Windows.Visibility.Collapsed;

                    // The license details are refreshed every time this tab is opened.
                    ShowLicenseInformOnForm();

                    if (sGen_3D.SGenStatus == SGenStatuses.IDF_PCF_Complete || sGen_3D.SGenStatus == SGenStatuses.MTO_Complete)
                        lblStatus.Content = "Manage license file.";
                    else
                        lblStatus.Content = "Select IDF/PCF Files.";

                    if (this.frmSGenPlot != null)
                        this.frmSGenPlot.timer.Stop();

                    break;
                case "tbFlange":
                    // The flange data is recalculated before it is shown, so the view reflects the
                    // current model. The status message here is set without checking the model
                    // status. The color panel and the plot timer are left as the previous tab set
                    // them.
                    UpdateFlangeLeakageData();
                    ShowFlangeLeakageData();

                    lblStatus.Content = "See flange leakage calculation data.";
                    break;
            }

            // This runs after the new tab has been handled. Leaving tbOption therefore calls
            // UpdateOptions(false) after the destination tab has already been set up.
            switch (selectedTab_Old)
            {
                case "tbOption":
                    UpdateOptions(false);
                    break;
            }

            // This assignment must come last, because the switch above needs the tab that was
            // left, not the one just entered.
            selectedTab_Old = selectedTab_New;
        }
        #endregion

        /// <summary>
        /// Pushes configuration values into the Options tab controls and never writes back to
        /// Config_SGen. Some flags go through StringExtensions.ToBool and others through
        /// Convert.ToBoolean. Convert.ToBoolean accepts only "True" or "False" text, ignoring case
        /// and surrounding spaces. It returns false for null and throws FormatException for
        /// anything else, such as "1".
        /// </summary>
        private void OptionsShow()
        {
            cmbNorth.Text = this.Config_SGen.NORTH_DIR;
            chkZAxisVertical.IsChecked
                = StringExtensions.ToBool(this.Config_SGen.ISZUP);
            txtAMB_TEMP.Text = this.Config_SGen.AMB_TEMP;
            cmbCode.Text = this.Config_SGen.CODE;
            cmbStandard.Text = this.Config_SGen.STANDARD;

            #region Setup Local and Server Folder
            this.txtDFolder_MDB.Text = this.Config_SGen.DFOLDER_MDB;
            this.txtDFolder_SERVER.Text = this.Config_SGen.DFOLDER_SERVER;
            this.chkServer.IsChecked = StringExtensions.ToBool(this.Config_SGen.DFOLDER_SERVER_AVAIL);
            #endregion

            chkKeepISOBreakNodes.IsChecked
                = StringExtensions.ToBool(this.Config_SGen.CHKKEEPISOBREAKNODES);

            #region Setup Mu & Gap
            txtMu.Text = this.Config_SGen.DEFAULT_MU;
            txtMu_SPL.Text = this.Config_SGen.DEFAULT_MU_SPL;
            txtMu_GUIDE.Text = this.Config_SGen.DEFAULT_MU_GUIDE;
            txtMu_LIM.Text = this.Config_SGen.DEFAULT_MU_LIM;
            txtGap_GUIDE.Text = this.Config_SGen.DEFAULT_GAP_GUIDE;
            txtGap_LIM.Text = this.Config_SGen.DEFAULT_GAP_LIM;

            // Convert.ToBoolean is used here, so a stored value like "Y" or "1" throws instead of
            // being read as a flag.
            chkForBaseSupp.IsChecked = Convert.ToBoolean(this.Config_SGen.CHKFORBASESUPP);
            chkLIMGUIPreferred.IsChecked = StringExtensions.ToBool(this.Config_SGen.CHKLIMGUIPREFERRED);
            #endregion

            #region Setup PCF & IDF Options
            cmb_PCF_C_Fluid.Text = this.Config_SGen.COMP_PCF_FLUID;
            cmb_PCF_C_LINE.Text = this.Config_SGen.COMP_PCF_LINE;
            cmb_PCF_C_AREA.Text = this.Config_SGen.COMP_PCF_AREA;
            // The stored attribute name has "ATTRIBUTE" removed for display. For example,
            // "ATTRIBUTE12" shows as "12".
            txt_PCF_ATT.Text = this.Config_SGen.ATT_PCF_LINEID.Replace("ATTRIBUTE", "");

            // Codes 0 to 3 each select one of the four PCF line-ID radio buttons. Each case sets
            // all four explicitly, so exactly one ends up checked. Any other code leaves the
            // buttons as they were.
            switch (StringExtensions.ToInt32(this.Config_SGen.OPT_PCF_LINEID))
            {
                case 0:
                    optLINEID_CA.IsChecked = true;
                    optLINEID_PR.IsChecked = false;
                    optLINEID_PCFATT.IsChecked = false;
                    optLINEID_PCFFN.IsChecked = false;
                    break;
                case 1:
                    optLINEID_CA.IsChecked = false;
                    optLINEID_PR.IsChecked = true;
                    optLINEID_PCFATT.IsChecked = false;
                    optLINEID_PCFFN.IsChecked = false;
                    break;
                case 2:
                    optLINEID_CA.IsChecked = false;
                    optLINEID_PR.IsChecked = false;
                    optLINEID_PCFATT.IsChecked = true;
                    optLINEID_PCFFN.IsChecked = false;
                    break;
                case 3:
                    optLINEID_CA.IsChecked = false;
                    optLINEID_PR.IsChecked = false;
                    optLINEID_PCFATT.IsChecked = false;
                    optLINEID_PCFFN.IsChecked = true;
                    break;
            }

            chk_PCF_AREA.IsChecked = Convert.ToBoolean(this.Config_SGen.CHK_PCF_AREA);
            chk_PCF_PIPESPEC.IsChecked = Convert.ToBoolean(this.Config_SGen.CHK_PCF_PIPESPEC);
            cmb_PCF_RATI.Text = this.Config_SGen.COMP_PCF_RATI;
            // The handler is called only after the radio buttons and the combo boxes above are
            // filled, so its enable/disable logic sees the loaded state.
            optLINEID_CA_Click(null, null); // To Enable/Disable Buttons                

            cmb_IDF_C_FLUID.Text = this.Config_SGen.COMP_IDF_FLUID;
            cmb_IDF_C_LINE.Text = this.Config_SGen.COMP_IDF_LINE;
            cmb_IDF_C_AREA.Text = this.Config_SGen.COMP_IDF_AREA;

            // Convert.ToInt32 turns a null value into 0, which selects optLINEID_COMP. Non-numeric
            // text throws FormatException. Codes outside 0 to 3 leave the buttons unchanged.
            switch (Convert.ToInt32(this.Config_SGen.OPT_IDF_LINEID))
            {
                case 0:
                    optLINEID_COMP.IsChecked = true;
                    optLINEID_6.IsChecked = false;
                    optLINEID_7.IsChecked = false;
                    optLINEID_IDFFN.IsChecked = false;
                    break;
                case 1:
                    optLINEID_COMP.IsChecked = false;
                    optLINEID_6.IsChecked = true;
                    optLINEID_7.IsChecked = false;
                    optLINEID_IDFFN.IsChecked = false;
                    break;
                case 2:
                    optLINEID_COMP.IsChecked = false;
                    optLINEID_6.IsChecked = false;
                    optLINEID_7.IsChecked = true;
                    optLINEID_IDFFN.IsChecked = false;
                    break;
                case 3:
                    optLINEID_COMP.IsChecked = false;
                    optLINEID_6.IsChecked = false;
                    optLINEID_7.IsChecked = false;
                    optLINEID_IDFFN.IsChecked = true;
                    break;
            }

            chk_IDF_AREA.IsChecked = Convert.ToBoolean(this.Config_SGen.CHK_IDF_AREA);
            chk_IDF_PIPESPEC.IsChecked = Convert.ToBoolean(this.Config_SGen.CHK_IDF_PIPESPEC);
            cmb_IDF_RATI.Text = this.Config_SGen.COMP_IDF_RATI;
            // The IDF handler is likewise called after its buttons are set, for the same reason as
            // the PCF call above.
            optLINEID_COMP_Click(null, null); // To Enable/Disable Buttons
            #endregion

            #region Node Increasement
            cmbNodeIncreasement1.Text = this.Config_SGen.NODE_INCREASEMENT1;
            txtNodeIncreasement2.Text = this.Config_SGen.NODE_INCREASEMENT2;
            #endregion

            #region Force & Density Unit
            // Only the exact text "KG" selects kilograms. Any other value, including empty,
            // selects Newton.
            if (this.Config_SGen.PRJSPEC_UNIT_FORCE == "KG")
                optKG.IsChecked = true;
            else
                optNewton.IsChecked = true;

            chkDensityUnitKgPerCuM.IsChecked = StringExtensions.ToBool(this.Config_SGen.CHKDENSITYUNITKGPERCUM);
            #endregion

            chkEquipAnchor.IsChecked = Convert.ToBoolean(this.Config_SGen.EQUIP_ANCHOR);

            chkBendType.IsChecked = Convert.ToBoolean(this.Config_SGen.OPT_BEND_TYPE);
            chkLiberal.IsChecked = Convert.ToBoolean(this.Config_SGen.OPT_LIBERAL);

            optNTL_Prop1.IsChecked = Convert.ToBoolean(this.Config_SGen.OPTNTL_PROP1);

            #region Project Specific
            txtLDT_MDB.Text = this.Config_SGen.PRJSPEC_MDB_PATH;

            // Only flags 3 and 4 are handled. Flag 3 picks no database and hides the project
            // labels. Flag 4 picks the local database and shows them. Any other flag leaves both
            // the buttons and the labels unchanged.
            switch (Convert.ToInt32(this.Config_SGen.PRJSPEC_FLAG))
            {
                case 3:
                    optLDT_Local.IsChecked = false;
                    optNODB.IsChecked = true;

                    lblPRJ.Visibility = System.Windows.Visibility.Collapsed;
                    lblPRJNO.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 4:
                    optLDT_Local.IsChecked = true;
                    optNODB.IsChecked = false;

                    lblPRJ.Visibility = System.Windows.Visibility.Visible;
                    lblPRJNO.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

            // This runs after the flag switch so that the dependent controls follow the button
            // just selected.
            optPrjSpecDB_Click(null, null);
            #endregion

            #region Edge Identification
            // The slope threshold is shown as stored text, separate from its enabling checkbox.
            txtIgnoreSlope.Text = this.Config_SGen.IGNORESLOPEDEG;
            chkIgnoreSlope.IsChecked=StringExtensions.ToBool(this.Config_SGen.CHKIGNORESLOPE);
            #endregion

            chkNC3658.IsChecked = StringExtensions.ToBool(this.Config_SGen.CHKNC3658);

            #region Split Elements
            chkSplitEL.IsChecked = StringExtensions.ToBool(this.Config_SGen.CHKSPLITEL);
            txtSplitEL.Text = this.Config_SGen.SPLITEL;
            #endregion

            #region Include Support Tags
            chkIncludeSupportTags.IsChecked = StringExtensions.ToBool(this.Config_SGen.CHKINCLUDESUPPORTTAGS);
            #endregion

            #region Options in Properties Definition

            chkInsulT.IsChecked = StringExtensions.ToBool(this.Config_SGen.IFC_ISINCLUDEINSULT);

            // The section name is compared exactly and is case-sensitive. "circle", an empty
            // string or an unknown name all fall back to the rectangular option.
            if (this.Config_SGen.IFC_SECTION == "CIRCLE")
                optCircular.IsChecked = true;
            else if (this.Config_SGen.IFC_SECTION == "PENTAGON")
                optPentagonal.IsChecked = true;
            else if (this.Config_SGen.IFC_SECTION == "HEXAGON")
                optHexagonal.IsChecked = true;
            else if (this.Config_SGen.IFC_SECTION == "OCTAGON")
                optOctagonal.IsChecked = true;
            else
                optRectangular.IsChecked = true;

            string strColor = "";

            strColor = this.Config_SGen.IFC_COLOR1;
            Color c1 = GetColorFromHexString(strColor);
            txtColor1.Background = new SolidColorBrush(c1);
            // The TextChanged handler is detached before filling the transparency box, so loading
            // the value does not fire txtColor_TPer_TextChanged, and it is reattached afterwards.
            // Removing by a new delegate works because delegates compare equal by target and
            // method. Removing a handler that is not attached does nothing.
            this.txtColor1_TPer.TextChanged -= new TextChangedEventHandler(this.txtColor_TPer_TextChanged);
            this.txtColor1_TPer.Text = GetTransparancyPercentage(c1);
            // The foreground is forced back to black when a value is loaded.
            this.txtColor1_TPer.Foreground = System.Windows.Media.Brushes.Black;
            this.txtColor1_TPer.TextChanged += new TextChangedEventHandler(this.txtColor_TPer_TextChanged);


            strColor = this.Config_SGen.IFC_COLOR2;
            // The second color follows the same detach, fill and reattach sequence as the first.
            Color c2 = GetColorFromHexString(strColor);
            txtColor2.Background = new SolidColorBrush(c2);
            this.txtColor2_TPer.TextChanged -= new TextChangedEventHandler(this.txtColor_TPer_TextChanged);
            this.txtColor2_TPer.Text = GetTransparancyPercentage(c2);
            this.txtColor2_TPer.Foreground = System.Windows.Media.Brushes.Black;
            this.txtColor2_TPer.TextChanged += new TextChangedEventHandler(this.txtColor_TPer_TextChanged);


            strColor = this.Config_SGen.IFC_COLOR3;
            // The third color repeats the sequence. All three boxes share the one
            // txtColor_TPer_TextChanged handler.
            Color c3 = GetColorFromHexString(strColor);
            txtColor3.Background = new SolidColorBrush(c3);
            this.txtColor3_TPer.TextChanged -= new TextChangedEventHandler(this.txtColor_TPer_TextChanged);
            this.txtColor3_TPer.Text = GetTransparancyPercentage(c3);
            this.txtColor3_TPer.Foreground = System.Windows.Media.Brushes.Black;
            this.txtColor3_TPer.TextChanged += new TextChangedEventHandler(this.txtColor_TPer_TextChanged);

            #endregion
        }

        /// <summary>
        /// Normalizes the stored unit-set name on sGen_3D.config_SGen, then rebuilds the input unit
        /// table. For example, "SI-BAR" becomes "SI-KPA" and "MIXED-1" becomes "ENGLISH". "SI-KPA",
        /// "ENGLISH" and any unlisted name are kept as they are.
        /// </summary>
        private void Reset_UNITS_CII()
        {
            switch (sGen_3D.config_SGen.UNITS_CII)
            {
                case "SI-MPA":
                case "SI-KG":
                case "SI-BAR":
                case "SI-KPA-INCH":
                    sGen_3D.config_SGen.UNITS_CII = "SI-KPA";
                    break;
                case "ENGLISH-C":
                case "MIXED-1":
                    sGen_3D.config_SGen.UNITS_CII = "ENGLISH";
                    break;
                default:
                    break;
            }

            // The table is rebuilt whether or not the name changed. It uses the possibly rewritten
            // unit name together with the force unit, the density flag and C2_TARGET_VER.
            INPUT_UNITS_TBL.AssignUnits(sGen_3D.config_SGen.UNITS_CII, sGen_3D.config_SGen.PRJSPEC_UNIT_FORCE, sGen_3D.config_SGen.CHKDENSITYUNITKGPERCUM, this.sGen_3D.INPUT_UNITS_TBL, this.sGen_3D.C2_TARGET_VER);
        }
    }
}
