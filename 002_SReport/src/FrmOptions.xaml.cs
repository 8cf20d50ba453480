/*
 * Options window that copies report settings from a shared configuration object into its controls,
 * writes edited values back, and manages named configuration sets stored as ".config" files.
 * OptionsShow fills the controls from the config. OptionsUpdate works the other way: it first
 * checks the two optional Access databases, then copies each control value into the config and
 * raises public change flags that the caller can read after the window closes. Saving, and
 * switching sets in the config list, both run OptionsUpdate and then persist the active set, while
 * Cancel rereads the set that was active when the window opened. Some settings, such as the IFC
 * section, the colours and the node number size, are also pushed into static option holders as
 * soon as they are applied.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using RalleTro;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;

namespace S_Report;

/// <summary>
///     FrmOptions.xaml에 대한 상호 작용 논리
/// </summary>
public partial class FrmOptions
{
    /// <summary>
    /// OptionsShow reads this object and OptionsUpdate writes into it. Every setting is held as
    /// text, so booleans go through ToString and ToBool, and list indices through ToString and
    /// ToInt32.
    /// </summary>
    private Config_SReport config_SReport;

    /// <summary>
    /// OptionsUpdate replaces this with a new instance whenever the spec DB box is checked, so its
    /// availability always reflects the path currently typed.
    /// </summary>
    private PrjSpecDB_SReport PrjSpecDB_SReport;

    /// <summary>
    /// Used only as a probe connection inside OptionsUpdate. It is opened, closed and then set to
    /// null, so it ends up null after any update where the user DB box was checked.
    /// </summary>
    private OleDbConnection SGENUserDB;

    /// <summary>
    /// OptionsUpdate sets this when a setting that affects load tables changes, and Cancel clears
    /// it.
    /// </summary>
    public bool IsConfigforLoadChanged { get; set; } = false;

    /// <summary>
    /// Narrower than IsConfigforLoadChanged. It is raised for a set switch and for the north axis,
    /// margin, friction, kN and minimum anchor length settings, and each of these also raises the
    /// broader flag.
    /// </summary>
    public bool IsLoadConversionOptionChanged { get; set; } = false;

    /// <summary>
    /// Raised when any of the three displacement display limits differs from the config. The
    /// comparison ignores case and is made after the unit suffix has been added.
    /// </summary>
    public bool IsDisplacementLimitChanged { get; set; } = false;

    /// <summary>
    /// Raised only when the stressed-by text changes; that change touches no other flag.
    /// </summary>
    public bool IsStressedByChanged { get; set; } = false;

    /// <summary>
    /// Build description text. OptionsUpdate checks whether it contains "64-bit" to choose the
    /// wording of the bitness warnings.
    /// </summary>
    private readonly string thisVer = "";

    /// <summary>
    /// Rechecks licence status after another set is loaded, because each set carries its own
    /// LICENSE_PATH.
    /// </summary>
    private MyLicense License_SReport;

    /// <summary>
    /// Stores the shared objects and fills the two fixed lists. The controls are filled from the
    /// config only in Window_Loaded, so the selections made here are defaults that OptionsShow
    /// later overrides.
    /// </summary>
    public FrmOptions(Config_SReport _config_SReport, PrjSpecDB_SReport _prjSpecDB_SReport, OleDbConnection _sGenUserDB, MyLicense _license_SReport, string _thisVer)
    {
        InitializeComponent();
        config_SReport = _config_SReport;
        // The set active on opening, which Save and Cancel compare with the set chosen.
        OldCustomConfig = config_SReport.CUSTOMCONFIG;
        PrjSpecDB_SReport = _prjSpecDB_SReport;
        SGENUserDB = _sGenUserDB;
        License_SReport = _license_SReport;

        // Item positions matter. CMBMARGIN stores the selected index while LOADMARGIN is computed
        // from the item text, so reordering or inserting items changes what stored indices mean.
        var lst = new[] { "5%", "10%", "15%", "20%", "25%", "30%", "40%", "50%" };
        cmbMargin.Items.Clear();
        cmbMargin.ItemsSource = lst;
        cmbMargin.SelectedIndex = 0;

        // Index 0 is "-X" and index 1 is "-Z". CMBNORTH stores this index as the text "0" or "1".
        cmbNorth.Items.Clear();
        cmbNorth.Items.Add("-X");
        cmbNorth.Items.Add("-Z");
        cmbNorth.SelectedIndex = 0;

        thisVer = _thisVer;
    }

    /// <summary>
    /// Raised when the enabled state or the path of the spec DB differs from the config, ignoring
    /// case.
    /// </summary>
    public bool IsPrjSpecDBChanged { get; set; } = false;

    /// <summary>
    /// Raised on the same terms as IsPrjSpecDBChanged, but for the user DB flag and path.
    /// </summary>
    public bool IsSGenUserDBChanged { get; set; } = false;



    /// <summary>
    /// Validates the two optional databases, then copies every control into config_SReport and
    /// recomputes the change flags. It returns false when a database path is empty, or when the
    /// user declines to disable a database that failed its check. In that case none of the settings
    /// below the checks are applied, so callers must stop on false, as CmdSave_Click and
    /// cmbConfigs_SelectionChanged do.
    /// </summary>
    private bool OptionsUpdate()
    {
        var OfficeVersion = MyFunctions.GetOfficeVersion();
        var tmpMsg = "";
        // The spec DB is validated by building it from the typed path. If it is unavailable, an
        // empty path is a hard stop, while any other failure offers to uncheck the box and
        // continue.
        if (chkPrjSpecDB.IsChecked.Value)
        {
            PrjSpecDB_SReport = new PrjSpecDB_SReport(txtPrjSpecDB.Text);
            if (!PrjSpecDB_SReport.IsSPECDBAvailable)
            {
                if (txtPrjSpecDB.Text == "")
                {
                    tmpMsg = "Please select Project Spec DB.";
                    MessageBox.Show(tmpMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    cmdPrjSpecDB.Focus();
                    return false;
                }

                // If the version text contains "64-bit" but GetOfficeVersion does not return
                // "X64", or the reverse, the message names the other build to install. Only when
                // both agree is the database itself reported as invalid. InStr is treated as zero
                // when the text is absent.
                if (thisVer.InStr("64-bit") > 0 && OfficeVersion != "X64")
                {
                    tmpMsg = "Please install 32-bit S-Report# to use Project Spec DB.";
                    tmpMsg += "\r\nDo you want to disable Project Spec DB?";
                }
                else if (thisVer.InStr("64-bit") == 0 && OfficeVersion == "X64")
                {
                    tmpMsg = "Please install 64-bit S-Report# to use Project Spec DB.";
                    tmpMsg += "\r\nDo you want to disable Project Spec DB?";
                }
                else
                {
                    tmpMsg = "Selected Project Spec DB is NOT valid.";
                    tmpMsg += "\r\nDo you want to disable Project Spec DB?";
                }

                // OK unchecks the box, so the rest of the update runs with the DB disabled. Cancel
                // returns false and moves focus to the browse button.
                var r = MessageBox.Show(tmpMsg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (r == MessageBoxResult.OK)
                {
                    chkPrjSpecDB.IsChecked = false;
                }
                else
                {
                    cmdPrjSpecDB.Focus();
                    return false;
                }
            }
        }

        // Follows the same pattern as the spec DB, but validity is tested by opening and closing
        // an OLE DB connection through the ACE provider. Any exception during open or close marks
        // the DB as invalid.
        if (chkSGenUserDB.IsChecked.Value)
        {
            if (txtSGenUserDB.Text == "")
            {
                tmpMsg = "Please select S-Gen# User DB for Pipe Support Mapping.";
                MessageBox.Show(tmpMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                cmdSGenUserDB.Focus();
                return false;
            }

            {
                var withBlock = config_SReport;
                // The path is taken from the config rather than the text box; cmdSGenUserDB_Click
                // writes a browsed path into both.
                var connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + withBlock.SGENUSERDB_PATH;
                try
                {
                    SGENUserDB = new OleDbConnection
                    {
                        ConnectionString = connectionString
                    };
                    SGENUserDB.Open();
                    SGENUserDB.Close();
                }
                catch
                {
                    SGENUserDB = null;
                }
            }

            if (SGENUserDB == null)
            {
                if (thisVer.InStr("64-bit") > 0 && OfficeVersion != "X64")
                {
                    tmpMsg = "Please install 32-bit S-Report# to use S-Gen database for support mapping table.";
                    tmpMsg += "\r\nDo you want to disable S-Gen database?";
                }
                else if (thisVer.InStr("64-bit") == 0 && OfficeVersion == "X64")
                {
                    tmpMsg = "Please install 64-bit S-Report# to use S-Gen database for support mapping table.";
                    tmpMsg += "\r\nDo you want to disable S-Gen database?";
                }
                else
                {
                    tmpMsg = "Selected S-Gen database for support mapping is NOT valid.";
                    tmpMsg += "\r\nCheck the path if it is correct.";
                    tmpMsg += "\r\nDo you want to disable S-Gen database?";
                }

                var rrr= MessageBox.Show(tmpMsg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (rrr == MessageBoxResult.OK)
                {
                    chkSGenUserDB.IsChecked = false;
                }
                else
                {
                    cmdSGenUserDB.Focus();
                    return false;
                }
            }

            // The probe connection is dropped whatever its outcome, so no connection stays
            // referenced after the check.
            SGENUserDB = null;
        }

        var tmpVal = "";
        // Flags are reset on each call so that they describe only the changes from this apply.
        // IsDisplacementLimitChanged, IsPrjSpecDBChanged and IsSGenUserDBChanged are reset further
        // down, just before they are computed.
        IsConfigforLoadChanged = false;
        IsLoadConversionOptionChanged = false;
        IsStressedByChanged = false;

        // Switching to another set counts as a load change even if no individual control differs
        // from the new set's values.
        if (OldCustomConfig != config_SReport.CUSTOMCONFIG)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
        }

        // Stored as "True" or "False"; a nullable bool with no value gives empty text. The axis
        // choice raises only the broad flag, not the conversion flag.
        tmpVal = optXYZ.IsChecked.ToString();
        if (config_SReport.OPTXYZ != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.OPTXYZ = tmpVal;
        }

        // Each block below follows one pattern: build the text to store, compare it with the
        // config, and on a difference write it and raise the flags that this setting affects.
        tmpVal = cmbNorth.SelectedIndex.ToString();
        if (config_SReport.CMBNORTH != tmpVal)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
            config_SReport.CMBNORTH = tmpVal;
        }

        tmpVal = chkMargin.IsChecked.ToString();
        if (config_SReport.CHKMARGIN != tmpVal)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
            config_SReport.CHKMARGIN = tmpVal;
        }

        // With the margin off, LOADMARGIN is forced to "1", the factor a 0% margin would give.
        // CMBMARGIN keeps its last index, so turning the margin back on restores the previous
        // choice in the list.
        if (!config_SReport.CHKMARGIN.ToBool())
        {
            if (config_SReport.LOADMARGIN != "1")
            {
                IsConfigforLoadChanged = true;
                IsLoadConversionOptionChanged = true;
                config_SReport.LOADMARGIN = "1";
            }
        }
        else
        {
            // Stores the list position, which OptionsShow later uses to reselect the item.
            tmpVal = cmbMargin.SelectedIndex.ToString();
            if (config_SReport.CMBMARGIN != tmpVal)
            {
                IsConfigforLoadChanged = true;
                IsLoadConversionOptionChanged = true;
                config_SReport.CMBMARGIN = tmpVal;
            }

            // The factor is 1 plus the percentage. For example, "15%" gives 15 / 100 + 1.0 = 1.15,
            // stored as "1.15", and "5%" gives "1.05".
            tmpVal = (double.Parse(cmbMargin.Text.Replace("%", "")) / 100.0 + 1.0).ToString();
            if (config_SReport.LOADMARGIN != tmpVal)
            {
                IsConfigforLoadChanged = true;
                IsLoadConversionOptionChanged = true;
                config_SReport.LOADMARGIN = tmpVal;
            }
        }

        tmpVal = chkFriction.IsChecked.ToString();
        if (config_SReport.CHKFRICTION != tmpVal)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
            config_SReport.CHKFRICTION = tmpVal;
        }

        // Area and pipe spec usage, like the max option below, raise only the broad flag.
        tmpVal = chkAreaUsed.IsChecked.ToString();
        if (config_SReport.CHKAREAUSED != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.CHKAREAUSED = tmpVal;
        }

        tmpVal = chkPipeSpecUsed.IsChecked.ToString();
        if (config_SReport.CHKPIPESPECUSED != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.CHKPIPESPECUSED = tmpVal;
        }

        tmpVal = chkKN.IsChecked.ToString();
        if (config_SReport.CHKKN != tmpVal)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
            config_SReport.CHKKN = tmpVal;
        }

        tmpVal = chkMinAnchorL.IsChecked.ToString();
        if (config_SReport.CHKMINANCHORL != tmpVal)
        {
            IsConfigforLoadChanged = true;
            IsLoadConversionOptionChanged = true;
            config_SReport.CHKMINANCHORL = tmpVal;
        }

        tmpVal = chkMax.IsChecked.ToString();
        if (config_SReport.CHKMAX != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.CHKMAX = tmpVal;
        }

        // The drawing folder is written without raising any flag, as are the other path and
        // display-only settings that have no flag assignment.
        tmpVal = lblDFolder_Dwg.Text;
        if (config_SReport.DFOLDER_DWG != tmpVal)
        {
            config_SReport.DFOLDER_DWG = tmpVal;
        }

        tmpVal = chkDisplayNSGap.IsChecked.ToString();
        if (config_SReport.ISC2ISO_SHOWNSGAP != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_SHOWNSGAP = tmpVal;
        }

        // Gap and friction texts are stored as typed, without a numeric check.
        tmpVal = txtSTDGap.Text;
        if (config_SReport.C2ISO_STDGAP != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.C2ISO_STDGAP = tmpVal;
        }

        tmpVal = chkIgnoreZEROAndLessGap.IsChecked.ToString();
        if (config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP = tmpVal;
        }

        tmpVal = chkDisplayNSMu.IsChecked.ToString();
        if (config_SReport.ISC2ISO_SHOWNSMU != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_SHOWNSMU = tmpVal;
        }

        tmpVal = txtSTDMu.Text;
        if (config_SReport.C2ISO_STDMU != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.C2ISO_STDMU = tmpVal;
        }

        tmpVal = chkIgnoreZEROMu.IsChecked.ToString();
        if (config_SReport.ISC2ISO_IGNOREZEROMU != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_IGNOREZEROMU = tmpVal;
        }

        tmpVal = chkDisplayNSMuLateral.IsChecked.ToString();
        if (config_SReport.ISC2ISO_SHOWNSMU_LATERAL != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_SHOWNSMU_LATERAL = tmpVal;
        }

        tmpVal = txtSTDMuLateral.Text;
        if (config_SReport.C2ISO_STDMU_LATERAL != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.C2ISO_STDMU_LATERAL = tmpVal;
        }

        tmpVal = chkIgnoreZEROMuLateral.IsChecked.ToString();
        if (config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL = tmpVal;
        }

        // The NPS include and the show-loads and show-displacements options change no flag.
        tmpVal = optNSNPSInclude.IsChecked.ToString();
        if (config_SReport.ISC2ISO_NSNPSINCLUDE != tmpVal)
        {
            config_SReport.ISC2ISO_NSNPSINCLUDE = tmpVal;
        }

        tmpVal = chkShowLoads.IsChecked.ToString();
        if (config_SReport.ISC2ISO_SHOWLOADS != tmpVal)
        {
            config_SReport.ISC2ISO_SHOWLOADS = tmpVal;
        }

        tmpVal = chkShowDisplacements.IsChecked.ToString();
        if (config_SReport.ISC2ISO_SHOWDISPLACEMENTS != tmpVal)
        {
            config_SReport.ISC2ISO_SHOWDISPLACEMENTS = tmpVal;
        }

        // The check ignores case on both the flag and the path, so retyping the same path in
        // another case is not treated as a change. The exact text is still written below.
        IsPrjSpecDBChanged = false;
        if (config_SReport.ISPRJSPECDB.ToUpper() != chkPrjSpecDB.IsChecked.ToString().ToUpper() ||
            config_SReport.PRJSPEC_MDB_PATH.ToUpper() != txtPrjSpecDB.Text.ToUpper())
        {
            IsPrjSpecDBChanged = true;
            IsConfigforLoadChanged = true;
        }

        tmpVal = txtPrjSpecDB.Text;
        if (config_SReport.PRJSPEC_MDB_PATH != tmpVal)
        {
            config_SReport.PRJSPEC_MDB_PATH = tmpVal;
        }

        tmpVal = chkPrjSpecDB.IsChecked.ToString();
        if (config_SReport.ISPRJSPECDB != tmpVal)
        {
            config_SReport.ISPRJSPECDB = tmpVal;
        }

        IsSGenUserDBChanged = false;
        if (config_SReport.ISSGENUSERDB.ToUpper() != chkSGenUserDB.IsChecked.ToString().ToUpper() ||
            config_SReport.SGENUSERDB_PATH.ToUpper() != txtSGenUserDB.Text.ToUpper())
        {
            IsSGenUserDBChanged = true;
            IsConfigforLoadChanged = true;
        }

        tmpVal = txtSGenUserDB.Text;
        if (config_SReport.SGENUSERDB_PATH != tmpVal)
        {
            config_SReport.SGENUSERDB_PATH = tmpVal;
        }

        tmpVal = chkSGenUserDB.IsChecked.ToString();
        if (config_SReport.ISSGENUSERDB != tmpVal)
        {
            config_SReport.ISSGENUSERDB = tmpVal;
        }

        // Only this setting raises IsStressedByChanged, and it leaves the load flags alone.
        tmpVal = txtStressedBy.Text;
        if (config_SReport.STRESSEDBY != tmpVal)
        {
            config_SReport.STRESSEDBY = tmpVal;
            IsStressedByChanged = true;
        }

        tmpVal = lbllogofile.Text;
        if (config_SReport.PATH_LOGO != tmpVal)
        {
            config_SReport.PATH_LOGO = tmpVal;
        }

        tmpVal = lblsignfile.Text;
        if (config_SReport.PATH_SIGN != tmpVal)
        {
            config_SReport.PATH_SIGN = tmpVal;
        }

        tmpVal = chkUpdateMultipleLine.IsChecked.ToString();
        if (config_SReport.ISUPDATEMUTIPLELINENOS != tmpVal)
        {
            config_SReport.ISUPDATEMUTIPLELINENOS = tmpVal;
        }

        tmpVal = chkInsulT.IsChecked.ToString();
        // Options_IFC is updated at once, whether or not the stored value changed.
        Options_IFC.IsIncludeInsulT = chkInsulT.IsChecked.Value;
        if (config_SReport.IFC_ISINCLUDEINSULT != tmpVal)
        {
            config_SReport.IFC_ISINCLUDEINSULT = tmpVal;
        }

        tmpVal = chkHotCase.IsChecked.ToString();
        Options_IFC.IsIncludeHotCase = chkHotCase.IsChecked.Value;
        if (config_SReport.IFC_ISINCLUDEHOTCASE != tmpVal)
        {
            config_SReport.IFC_ISINCLUDEHOTCASE = tmpVal;
        }

        // The stored section name is the enum name in upper case, for example "CIRCLE".
        // OptionsShow matches these exact literals, so the enum names and those literals must
        // agree. Rectangle is the fallback when no other option is checked.
        if (optCircular.IsChecked == true)
        {
            tmpVal = MyIFC.IFCSections.Circle.ToString().ToUpper();
            Options_IFC.IFCSection = MyIFC.IFCSections.Circle;
        }
        else if (optPentagonal.IsChecked == true)
        {
            tmpVal = MyIFC.IFCSections.Pentagon.ToString().ToUpper();
            Options_IFC.IFCSection = MyIFC.IFCSections.Pentagon;
        }
        else if (optHexagonal.IsChecked == true)
        {
            tmpVal = MyIFC.IFCSections.Hexagon.ToString().ToUpper();
            Options_IFC.IFCSection = MyIFC.IFCSections.Hexagon;
        }
        else if (optOctagonal.IsChecked == true)
        {
            tmpVal = MyIFC.IFCSections.Octagon.ToString().ToUpper();
            Options_IFC.IFCSection = MyIFC.IFCSections.Octagon;
        }
        else
        {
            tmpVal = MyIFC.IFCSections.Rectangle.ToString().ToUpper();
            Options_IFC.IFCSection = MyIFC.IFCSections.Rectangle;
        }

        if (config_SReport.IFC_SECTION != tmpVal)
        {
            config_SReport.IFC_SECTION = tmpVal;
        }

        Color colr;


        // Each colour is read back from its swatch background, which must be a SolidColorBrush.
        // Whatever the picker or the transparency box last set is what gets pushed to Options_IFC
        // and saved as hex text.
        var _with4 = (SolidColorBrush)txtColor1.Background;

        colr = _with4.Color;
        Options_IFC.SetColor1(colr);
        var tmpValHexString = Options_IFC.GetHexStringFromColor(colr);
        if (config_SReport.IFC_COLOR1 != tmpValHexString)
        {
            config_SReport.IFC_COLOR1 = tmpValHexString;
        }


        var _with5 = (SolidColorBrush)txtColor2.Background;

        colr = _with5.Color;
        Options_IFC.SetColor2(colr);
        tmpValHexString = Options_IFC.GetHexStringFromColor(colr);
        if (config_SReport.IFC_COLOR2 != tmpValHexString)
        {
            config_SReport.IFC_COLOR2 = tmpValHexString;
        }


        var _with6 = (SolidColorBrush)txtColor3.Background;

        colr = _with6.Color;
        Options_IFC.SetColor3(colr);
        tmpValHexString = Options_IFC.GetHexStringFromColor(colr);
        if (config_SReport.IFC_COLOR3 != tmpValHexString)
        {
            config_SReport.IFC_COLOR3 = tmpValHexString;
        }

        // Text that is not numeric is ignored here, and the previous config value stays in place.
        tmpVal = txtMaxSupportNodesforSegSmartISO.Text;
        if (tmpVal.IsNumeric() && config_SReport.MAXSUPPORTPERSEGSMARTISO != tmpVal)
        {
            config_SReport.MAXSUPPORTPERSEGSMARTISO = tmpVal;
        }

        tmpVal = txtMinElementsforSegSmartISO.Text;
        if (tmpVal.IsNumeric() && config_SReport.MINELEMENTPERSEGSMARTISO != tmpVal)
        {
            config_SReport.MINELEMENTPERSEGSMARTISO = tmpVal;
        }

        IsDisplacementLimitChanged = false;
        // Numeric text is stored with a space and the first two characters of the current length
        // unit's name appended. Any other text is stored as typed. The comparison ignores case.
        tmpVal = txtShowLimit_AxialDisplacement.Text;
        if (tmpVal.IsNumeric())
        {
            tmpVal += " " + EL_PRITERO.UNIT_L.ToString().Left(2);
        }

        if (config_SReport.SHOWLIMIT_AXIALDISPLACEMENT.ToUpper() != tmpVal.ToUpper())
        {
            IsDisplacementLimitChanged = true;
            config_SReport.SHOWLIMIT_AXIALDISPLACEMENT = tmpVal;
        }

        tmpVal = txtShowLimit_LateralDisplacement.Text;
        if (tmpVal.IsNumeric())
        {
            tmpVal += " " + EL_PRITERO.UNIT_L.ToString().Left(2);
        }

        if (config_SReport.SHOWLIMIT_LATERALDISPLACEMENT.ToUpper() != tmpVal.ToUpper())
        {
            IsDisplacementLimitChanged = true;
            config_SReport.SHOWLIMIT_LATERALDISPLACEMENT = tmpVal;
        }


        tmpVal = txtShowLimit_LiftOffDisplacement.Text;
        if (tmpVal.IsNumeric())
        {
            tmpVal += " " + EL_PRITERO.UNIT_L.ToString().Left(2);
        }

        if (config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT.ToUpper() != tmpVal.ToUpper())
        {
            IsDisplacementLimitChanged = true;
            config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT = tmpVal;
        }

        // The percentage becomes a fraction rounded to two places; for example, "80%" gives 0.80,
        // stored as "0.80". The value is also pushed to ViewOptions at once, even if the config is
        // unchanged.
        tmpVal = cmbNodeNoSize.Text.Replace("%", "");
        if (tmpVal.IsNumeric())
        {
            {
                var withBlock = config_SReport;
                var txtNodeNo = Math.Round(tmpVal.ToDouble() / 100.0, 2);
                ViewOptions.TxtNodeNoGPS = txtNodeNo;


                if (withBlock.NODENO_SIZE.ToDouble().Round(1) != txtNodeNo)
                {
                    withBlock.NODENO_SIZE = txtNodeNo.ToString("0.00");
                }
            }
        }

        // These check states are stored in upper case ("TRUE" or "FALSE"), unlike the mixed-case
        // values stored above.
        tmpVal = chkMarkUpforNorth.IsChecked.ToString().ToUpper();
        if (config_SReport.chkMarkUpforNorth.ToUpper() != tmpVal)
        {
            config_SReport.chkMarkUpforNorth = tmpVal;
        }

        tmpVal = chkSISORefOnly.IsChecked.ToString().ToUpper();
        if (config_SReport.chkSISORefOnly.ToUpper() != tmpVal)
        {
            config_SReport.chkSISORefOnly = tmpVal;
        }

        // Uses the same fraction conversion as the node number size, but nothing outside the
        // config is updated.
        tmpVal = cmbNorthMarkSize.Text.Replace("%", "");
        if (tmpVal.IsNumeric())
        {
            {
                var withBlock = config_SReport;
                var tmpNum = Math.Round(tmpVal.ToDouble() / 100.0, 2);

                if (withBlock.NORTHMARK_SIZE.ToDouble().Round(1) != tmpNum)
                {
                    withBlock.NORTHMARK_SIZE = tmpNum.ToString("0.00");
                }
            }
        }

        // Written on every apply, with no change check.
        config_SReport.SMART_ISO_RESOLUTION = cmbISOResolution.SelectedValue.ToString();

        tmpVal = chkShowSTDSuppTags.IsChecked.ToString().ToUpper();
        if (config_SReport.chkShowSTDSuppTags.ToUpper() != tmpVal)
        {
            config_SReport.chkShowSTDSuppTags = tmpVal;
        }

        tmpVal = chkMaxDisplTblforLoadTbl.IsChecked.ToString().ToUpper();
        if (config_SReport.chkMaxDisplTblforLoadTbl.ToUpper() != tmpVal)
        {
            IsConfigforLoadChanged = true;
            config_SReport.chkMaxDisplTblforLoadTbl = tmpVal;
        }

        tmpVal = chkShowModuleName.IsChecked.ToString().ToUpper();
        if (config_SReport.chkShowModuleName.ToUpper() != tmpVal)
        {
            config_SReport.chkShowModuleName = tmpVal;
        }

        // lblHWLoadOption.Tag holds the label text from window load. A different text means the HW
        // load dialog changed its settings, which marks load tables as changed.
        tmpVal = lblHWLoadOption.Text;
        if (tmpVal != (lblHWLoadOption.Tag?.ToString() ?? ""))
        {
            IsConfigforLoadChanged = true;
        }

        return true;
    }

    /// <summary>
    /// Applies the form, then persists it. The default set goes through FrmSavingConfigs, while a
    /// named set is written only if its ".config" file already exists in DFOLDER_MDB. The window
    /// closes in both cases.
    /// </summary>
    private void CmdSave_Click(object sender, RoutedEventArgs e)
    {
        if (OptionsUpdate() == false) return;

        if (config_SReport.CUSTOMCONFIG == "[DEFAULT]")
        {
            var frm = new FrmSavingConfigs(config_SReport);
            frm.ShowDialog();
        }
        else
        {
            var fileName = Path.Combine(config_SReport.DFOLDER_MDB, config_SReport.CUSTOMCONFIG + ".config");
            if (File.Exists(fileName)) config_SReport.ConfigsSave(config_SReport.CUSTOMCONFIG);
        }

        Close();
    }

    /// <summary>
    /// Discards edits by rereading the set that was active at opening, but only when the user
    /// switched sets. The browse handlers write some paths straight into the config, and these
    /// remain after Cancel when no switch took place.
    /// </summary>
    private void CmdCancel_Click(object sender, RoutedEventArgs e)
    {
        IsConfigforLoadChanged = false;
        var strLicensePath = "";
        if (OldCustomConfig != config_SReport.CUSTOMCONFIG)
        {
            // ConfigsRead(this) restores the default set, and CUSTOMCONFIG is then reset by hand.
            // For a named set, the licence path is rechecked and kept only if the status is valid.
            if (OldCustomConfig == "[DEFAULT]")
            {
                config_SReport.ConfigsRead(this);
                config_SReport.CUSTOMCONFIG = OldCustomConfig;
            }
            else
            {
                config_SReport.ConfigsRead(OldCustomConfig);
                strLicensePath = config_SReport.LICENSE_PATH;
                if (License_SReport.CheckPGMStatus_Velvania1393694(SReport.ThisVer, ref strLicensePath) == LicenseStatuses.Valid)
                { 
                    config_SReport.LICENSE_PATH = strLicensePath;
                 }
            }
        }

        Close();
    }

    /// <summary>
    /// Compared with CUSTOMCONFIG in OptionsUpdate, Save and Cancel to tell whether the user
    /// switched sets while the window was open.
    /// </summary>
    public string OldCustomConfig = "";

    /// <summary>
    /// The reverse of OptionsUpdate. It runs at load and after every set switch or import, so each
    /// setting read here must also be written there to survive a round trip.
    /// </summary>
    private void OptionsShow()
    {
        var tmpPath = "";
        if (config_SReport.OPTXYZ.ToBool())
        {
            optXYZ.IsChecked = true;
            optNEEL.IsChecked = false;
        }
        else
        {
            optXYZ.IsChecked = false;
            optNEEL.IsChecked = true;
        }

        // Stored indices are applied directly and must fall within the fixed lists built in the
        // constructor.
        cmbNorth.SelectedIndex = config_SReport.CMBNORTH.ToInt32();
        chkMargin.IsChecked = config_SReport.CHKMARGIN.ToBool();
        cmbMargin.SelectedIndex = config_SReport.CMBMARGIN.ToInt32();
        chkFriction.IsChecked = config_SReport.CHKFRICTION.ToBool();
        chkAreaUsed.IsChecked = config_SReport.CHKAREAUSED.ToBool();
        chkPipeSpecUsed.IsChecked = config_SReport.CHKPIPESPECUSED.ToBool();
        chkKN.IsChecked = config_SReport.CHKKN.ToBool();
        chkMinAnchorL.IsChecked = config_SReport.CHKMINANCHORL.ToBool();
        chkMax.IsChecked = config_SReport.CHKMAX.ToBool();
        lblDFolder_Dwg.Text = config_SReport.DFOLDER_DWG;

        chkDisplayNSGap.IsChecked = config_SReport.ISC2ISO_SHOWNSGAP.ToBool();
        txtSTDGap.Text = config_SReport.C2ISO_STDGAP;
        chkIgnoreZEROAndLessGap.IsChecked = config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP.ToBool();

        chkDisplayNSMu.IsChecked = config_SReport.ISC2ISO_SHOWNSMU.ToBool();
        txtSTDMu.Text = config_SReport.C2ISO_STDMU;
        chkIgnoreZEROMu.IsChecked = config_SReport.ISC2ISO_IGNOREZEROMU.ToBool();

        chkDisplayNSMuLateral.IsChecked = config_SReport.ISC2ISO_SHOWNSMU_LATERAL.ToBool();
        txtSTDMuLateral.Text = config_SReport.C2ISO_STDMU_LATERAL;
        chkIgnoreZEROMuLateral.IsChecked = config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL.ToBool();

        optNSNPSInclude.IsChecked = config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool();
        chkShowLoads.IsChecked = config_SReport.ISC2ISO_SHOWLOADS.ToBool();
        chkShowDisplacements.IsChecked = config_SReport.ISC2ISO_SHOWDISPLACEMENTS.ToBool();

        txtPrjSpecDB.Text = config_SReport.PRJSPEC_MDB_PATH;
        txtPrjSpecDB.ToolTip = txtPrjSpecDB.Text;
        chkPrjSpecDB.IsChecked = config_SReport.ISPRJSPECDB.ToBool();

        txtSGenUserDB.Text = config_SReport.SGENUSERDB_PATH;
        txtSGenUserDB.ToolTip = txtSGenUserDB.Text;
        chkSGenUserDB.IsChecked = config_SReport.ISSGENUSERDB.ToBool();


        txtStressedBy.Text = config_SReport.STRESSEDBY;

        // An image is loaded only when its file exists. Otherwise the label and image keep what
        // they showed before, which after a set switch can be the previous set's files.
        tmpPath = config_SReport.PATH_LOGO;
        if (tmpPath != "" && File.Exists(tmpPath))
        {
            lbllogofile.Text = tmpPath;
            imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tmpPath));
        }

        tmpPath = config_SReport.PATH_SIGN;
        if (tmpPath != "" && File.Exists(tmpPath))
        {
            lblsignfile.Text = tmpPath;
            imgSign.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tmpPath));
        }

        chkUpdateMultipleLine.IsChecked = config_SReport.ISUPDATEMUTIPLELINENOS.ToBool();
        chkInsulT.IsChecked = config_SReport.IFC_ISINCLUDEINSULT.ToBool();
        chkHotCase.IsChecked = config_SReport.IFC_ISINCLUDEHOTCASE.ToBool();

        // Compares against the upper-case enum names that OptionsUpdate stores. Anything else,
        // including an empty value, selects the rectangle option.
        if (config_SReport.IFC_SECTION == "CIRCLE")
            optCircular.IsChecked = true;
        else if (config_SReport.IFC_SECTION == "PENTAGON")
            optPentagonal.IsChecked = true;
        else if (config_SReport.IFC_SECTION == "HEXAGON")
            optHexagonal.IsChecked = true;
        else if (config_SReport.IFC_SECTION == "OCTAGON")
            optOctagonal.IsChecked = true;
        else
            optRectangular.IsChecked = true;

        Color myColor;

        {
            var tmpVal = config_SReport.IFC_COLOR1;
            myColor = Options_IFC.GetColorFromHexString(tmpVal);
            txtColor1.Background = new SolidColorBrush(myColor);
            // The handler is detached while the text is set, so loading does not mark the box blue
            // as a pending edit; the text is then shown in black.
            txtColor1_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor1_TPer.Foreground = Brushes.Black;
            txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;
        }

        {
            var tmpVal = config_SReport.IFC_COLOR2;
            myColor = Options_IFC.GetColorFromHexString(tmpVal);
            txtColor2.Background = new SolidColorBrush(myColor);
            txtColor2_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor2_TPer.Foreground = Brushes.Black;
            txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;
        }

        {
            var tmpVal = config_SReport.IFC_COLOR3;
            myColor = Options_IFC.GetColorFromHexString(tmpVal);
            txtColor3.Background = new SolidColorBrush(myColor);
            txtColor3_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor3_TPer.Foreground = Brushes.Black;
            txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
        }

        txtMaxSupportNodesforSegSmartISO.Text = config_SReport.MAXSUPPORTPERSEGSMARTISO;
        txtMinElementsforSegSmartISO.Text = config_SReport.MINELEMENTPERSEGSMARTISO;
        txtDFolder_MDB.Text = config_SReport.DFOLDER_MDB;
        txtDFolder_MDB.ToolTip = txtDFolder_MDB.Text;

        txtShowLimit_AxialDisplacement.Text = config_SReport.SHOWLIMIT_AXIALDISPLACEMENT;
        txtShowLimit_LateralDisplacement.Text = config_SReport.SHOWLIMIT_LATERALDISPLACEMENT;
        txtShowLimit_LiftOffDisplacement.Text = config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT;

        // Reverses the save conversion: "0.80" gives 80, formatted as "80%", which is matched
        // against the last four characters of each item. The first match is selected, and no match
        // leaves the selection unchanged.
        var tmpVal2 = (config_SReport.NODENO_SIZE.ToDouble() * 100.0).ToString("0") + "%";
        for (var i = 0; i < cmbNodeNoSize.Items.Count; i++)
            if (cmbNodeNoSize.Items[i].ToString().Right(4) == tmpVal2)
            {
                cmbNodeNoSize.SelectedIndex = i;
                break;
            }

        chkMarkUpforNorth.IsChecked = config_SReport.chkMarkUpforNorth.ToBool();
        chkSISORefOnly.IsChecked = config_SReport.chkSISORefOnly.ToBool();

        // These items carry a label before a colon. The part after the first colon, trimmed, is
        // compared with the percentage text.
        tmpVal2 = (config_SReport.NORTHMARK_SIZE.ToDouble() * 100.0).ToString("0") + "%";
        for (var i = 0; i < cmbNorthMarkSize.Items.Count; i++)
            if (cmbNorthMarkSize.Items[i].ToString().Split(Convert.ToChar(":"))[1].Trim() == tmpVal2)
            {
                cmbNorthMarkSize.SelectedIndex = i;
                break;
            }

        // SelectedValue is matched against the stored resolution text.
        cmbISOResolution.SelectedValue = config_SReport.SMART_ISO_RESOLUTION;
        chkShowSTDSuppTags.IsChecked = config_SReport.chkShowSTDSuppTags.ToBool();
        chkMaxDisplTblforLoadTbl.IsChecked = config_SReport.chkMaxDisplTblforLoadTbl.ToBool();
        txtModuleTablePath.Text = config_SReport.PATH_MODULETABLE;
        // The module name box shows as checked only when the option is on and the table at
        // PATH_MODULETABLE passes validation.
        if (config_SReport.chkShowModuleName.ToBool())
        {
            chkShowModuleName.IsChecked =
                ModuleDefineTable.IsValidModuleDefineTable(txtModuleTablePath.Text);
        }
        else
        {
            chkShowModuleName.IsChecked = false;
        }

        // Refreshes the project name note so it matches the restored spec DB state.
        chkPrjSpecDB_Click(null, null);
    }

    /// <summary>
    /// Fills the controls first and the set list second. cmbConfigs.Tag carries the set name, set
    /// here and in new, rename and import before each UpdateConfigList call.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        OptionsShow();
        cmbConfigs.Tag = config_SReport.CUSTOMCONFIG;
        config_SReport.UpdateConfigList(this);

        // The lateral friction controls are shown only for one licensed company value.
        if (MyLicense.Company == Companies.welrilio_s)
        {
            sPanelMuLateral.Visibility = Visibility.Visible;
            chkIgnoreZEROMuLateral.Visibility = Visibility.Visible;
        }
        else
        {
            sPanelMuLateral.Visibility = Visibility.Hidden;
            chkIgnoreZEROMuLateral.Visibility = Visibility.Hidden;
        }


        // For another company value, the HW load panel replaces the margin controls. The label
        // text is stored in Tag as the baseline that OptionsUpdate compares against.
        if (MyLicense.Company == Companies.s_expert)
        {
            sPanelHWLoadOption.Visibility = Visibility.Visible;
            chkMargin.Visibility = Visibility.Hidden;
            cmbMargin.Visibility = Visibility.Hidden;
            UpdateHWLoadOptionLabel();
            lblHWLoadOption.Tag = lblHWLoadOption.Text;
        }
        else
        {
            sPanelHWLoadOption.Visibility = Visibility.Hidden;
            chkMargin.Visibility = Visibility.Visible;
            cmbMargin.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Changes only the label; the config picks up the new folder in OptionsUpdate.
    /// </summary>
    private void CmdDFolder_Dwg_Click(object sender, RoutedEventArgs e)
    {
        var strOldFolder = lblDFolder_Dwg.Text;

        var dlg = new CommonOpenFileDialog();
        dlg.Title = "Select a Working Folder for C2 ISOs";
        dlg.IsFolderPicker = true;
        dlg.InitialDirectory = strOldFolder.ReturnDefaultFolderifNotExists();
        dlg.AddToMostRecentlyUsedList = true;
        dlg.AllowNonFileSystemItems = false;
        dlg.DefaultDirectory = dlg.InitialDirectory;
        dlg.EnsureFileExists = true;
        dlg.EnsurePathExists = true;
        dlg.EnsureReadOnly = false;
        dlg.EnsureValidNames = true;
        dlg.Multiselect = false;
        dlg.ShowPlacesList = true;

        // Nothing changes if the dialog is dismissed.
        if (dlg.ShowDialog() == CommonFileDialogResult.Ok) lblDFolder_Dwg.Text = dlg.FileName;

        // Returns focus to the options window after the dialog closes.
        Focus();
    }

    /// <summary>
    /// The chosen path goes straight into the config as well as the text box, so it stays even if
    /// the window is later cancelled without a set switch. An open connection is closed first.
    /// </summary>
    private void cmdSGenUserDB_Click(object sender, RoutedEventArgs e)
    {
        var dlg2 = new OpenFileDialog();
        dlg2.Multiselect = false;
        dlg2.Filter = "S-Gen User DB for Support Mapping Table (S-Gen_User.mdb)|S-Gen_User.mdb";
        dlg2.Title = "Select the S-Gen User DB!";
        var strOldPath = txtSGenUserDB.Text.Trim();
        var strOldFolder = "";
        // An empty old path is not passed to GetDirectoryName, and the start folder then comes
        // from ReturnDefaultFolderifNotExists.
        if (strOldPath != "") strOldFolder = Path.GetDirectoryName(strOldPath);
        dlg2.InitialDirectory = strOldFolder.ReturnDefaultFolderifNotExists();

        if ((bool)dlg2.ShowDialog())
        {
            txtSGenUserDB.Text = dlg2.FileName;
            if (SGENUserDB != null)
                if (SGENUserDB.State == System.Data.ConnectionState.Open)
                    SGENUserDB.Close();
            config_SReport.SGENUSERDB_PATH = txtSGenUserDB.Text;
        }
    }

    /// <summary>
    /// Works like the user DB picker: the text box and the config both get the path, and an open
    /// spec DB is closed, so the next validation in OptionsUpdate reopens it from the new path.
    /// </summary>
    private void CmdPrjSpecDB_Click(object sender, RoutedEventArgs e)
    {
        var dlg2 = new OpenFileDialog();
        dlg2.Multiselect = false;
        dlg2.Filter = "Project Spec DB (*.mdb)|*.mdb";
        dlg2.Title = "Select a Project Spec DB!";
        var strOldPath = txtPrjSpecDB.Text.Trim();
        var strOldFolder = "";
        if (strOldPath != "") strOldFolder = Path.GetDirectoryName(strOldPath);
        dlg2.InitialDirectory = strOldFolder.ReturnDefaultFolderifNotExists();

        if ((bool)dlg2.ShowDialog())
        {
            txtPrjSpecDB.Text = dlg2.FileName;
            if (PrjSpecDB_SReport != null)
                if (PrjSpecDB_SReport.IsSPECDBAvailable)
                    PrjSpecDB_SReport.CloseDB();
            config_SReport.PRJSPEC_MDB_PATH = txtPrjSpecDB.Text;
        }
    }

    /// <summary>
    /// Starts in the folder of the stored logo if that folder exists, otherwise in the user's
    /// documents folder. The path reaches the config only in OptionsUpdate.
    /// </summary>
    private void cmdlogofile_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog();
        dlg.Title = "Select Log Image File for Smart ISOs";
        dlg.Multiselect = false;
        dlg.Filter = "Image file (*.png/*.jpg)|*.png;*.jpg";

        if (config_SReport.PATH_LOGO != "" && Directory.Exists(Path.GetDirectoryName(config_SReport.PATH_LOGO)))
            dlg.InitialDirectory = Path.GetDirectoryName(config_SReport.PATH_LOGO);
        else
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        if ((bool)dlg.ShowDialog())
        {
            lbllogofile.Text = dlg.FileName;
            imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(lbllogofile.Text));
        }
    }

    /// <summary>
    /// Same flow as the logo picker, using PATH_SIGN and the signature image.
    /// </summary>
    private void cmdsignfile_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog();
        dlg.Title = "Select Signature Image File for Smart ISOs";
        dlg.Multiselect = false;
        dlg.Filter = "Image file (*.png/*.jpg)|*.png;*.jpg";

        if (config_SReport.PATH_SIGN != "" && Directory.Exists(Path.GetDirectoryName(config_SReport.PATH_SIGN)))
            dlg.InitialDirectory = Path.GetDirectoryName(config_SReport.PATH_SIGN);
        else
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        if ((bool)dlg.ShowDialog())
        {
            lblsignfile.Text = dlg.FileName;
            imgSign.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(lblsignfile.Text));
        }
    }

    /// <summary>
    /// The button name picks the swatch; any button other than the first two falls through to the
    /// third swatch.
    /// </summary>
    private void cmdColorChange_Click(object sender, RoutedEventArgs e)
    {
        Color colr;
        switch ((sender as Button).Name)
        {
            case nameof(cmdColor1):
                var _with7 = (SolidColorBrush)txtColor1.Background;

                colr = _with7.Color;
                break;
            case nameof(cmdColor2):
                var _with8 = (SolidColorBrush)txtColor2.Background;

                colr = _with8.Color;
                break;
            default:
                var _with9 = (SolidColorBrush)txtColor3.Background;

                colr = _with9.Color;
                break;
        }

        // On OK, the swatch and its percentage text are replaced. The handler is detached so the
        // new text is not marked as a pending edit.
        var colorDlg = new ColorPickerDialog(colr);
        if (colorDlg.ShowDialog() == true)
        {
            colr = colorDlg.Color;
            switch ((sender as Button).Name)
            {
                case nameof(cmdColor1):
                    txtColor1.Background = new SolidColorBrush(colr);
                    txtColor1_TPer.TextChanged -= txtColor_TPer_TextChanged;
                    txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(colr);
                    txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;
                    break;
                case nameof(cmdColor2):
                    txtColor2.Background = new SolidColorBrush(colr);
                    txtColor2_TPer.TextChanged -= txtColor_TPer_TextChanged;
                    txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(colr);
                    txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;
                    break;
                default:
                    txtColor3.Background = new SolidColorBrush(colr);
                    txtColor3_TPer.TextChanged -= txtColor_TPer_TextChanged;
                    txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(colr);
                    txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
                    break;
            }
        }
    }

    /// <summary>
    /// Blue text marks a transparency value that has been typed but not yet applied with Return.
    /// </summary>
    private void txtColor_TPer_TextChanged(object sender, TextChangedEventArgs e)
    {
        ((TextBox)sender).Foreground = Brushes.Blue;
    }

    /// <summary>
    /// Applies the value on Return. The percentage p becomes the alpha byte 255 − p / 100 × 255,
    /// truncated by the cast, and RGB is kept. For example, 65 gives 255 − 165.75 = 89.25, so alpha
    /// is 89; 0 gives opaque 255 and 100 gives 0.
    /// </summary>
    private void txtColor_TPer_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            var txtBox = (TextBox)sender;
            txtBox.Foreground = Brushes.Black;

            // Text that is not numeric shows a message and leaves the swatch unchanged, with the
            // text already switched back to black.
            if (!txtBox.Text.IsNumeric())
            {
                MessageBox.Show("Transparancy is to be numeric.", "Warning", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                var perValue = txtBox.Text.ToDouble();

                Color newColor;
                // The sender is matched by name to its swatch; any box other than the first two
                // updates the third swatch.
                if (txtBox.Name == txtColor1_TPer.Name)
                {
                    var _with10 = (SolidColorBrush)txtColor1.Background;


                    newColor = _with10.Color;
                    {
                        var withBlock = newColor;
                        newColor = Color.FromArgb((byte)(255.0 - perValue / 100.0 * 255.0), withBlock.R, withBlock.G,
                            withBlock.B);
                        txtColor1.Background = new SolidColorBrush(newColor);
                    }
                }
                else if (txtBox.Name == txtColor2_TPer.Name)
                {
                    var _with11 = (SolidColorBrush)txtColor2.Background;

                    newColor = _with11.Color;
                    {
                        var withBlock = newColor;
                        newColor = Color.FromArgb((byte)(255.0 - perValue / 100.0 * 255.0), withBlock.R, withBlock.G,
                            withBlock.B);
                        txtColor2.Background = new SolidColorBrush(newColor);
                    }
                }
                else
                {
                    var _with12 = (SolidColorBrush)txtColor3.Background;

                    newColor = _with12.Color;
                    {
                        var withBlock = newColor;
                        newColor = Color.FromArgb((byte)(255.0 - perValue / 100.0 * 255.0), withBlock.R, withBlock.G,
                            withBlock.B);
                        txtColor3.Background = new SolidColorBrush(newColor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the three swatches after confirmation, and the first colour depends on the licensed
    /// company value. Alpha 89 is what a transparency of 65 gives in txtColor_TPer_KeyDown. Only
    /// the controls change; the config is updated in OptionsUpdate.
    /// </summary>
    private void cmdResetIFCColors_Click(object sender, RoutedEventArgs e)
    {
        var r = MessageBox.Show("Do you want to reset the color options to the default values?", "Confirmation",
            MessageBoxButton.OKCancel, MessageBoxImage.Question);
        if (r == MessageBoxResult.OK)
        {
            Color myColor;
            if (MyLicense.Company == Companies.welrilio_s)
            {
                myColor = Color.FromArgb(89, 255, 0, 255);
                txtColor1.Background = new SolidColorBrush(myColor);
            }
            else
            {
                myColor = Color.FromArgb(89, 255, 255, 255);
                txtColor1.Background = new SolidColorBrush(myColor);
            }

            txtColor1_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor1_TPer.Foreground = Brushes.Black;
            txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;

            myColor = Color.FromArgb(255, 0, 128, 0);
            txtColor2.Background = new SolidColorBrush(myColor);
            txtColor2_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor2_TPer.Foreground = Brushes.Black;
            txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;

            //Default value
            myColor = Color.FromArgb(255, 255, 156, 0);
            txtColor3.Background = new SolidColorBrush(myColor);
            txtColor3_TPer.TextChanged -= txtColor_TPer_TextChanged;
            txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(myColor);
            txtColor3_TPer.Foreground = Brushes.Black;
            txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
        }
    }

    /// <summary>
    /// Switching sets applies the current form and saves it under the old set, then loads and shows
    /// the chosen set. Order matters: the chosen set is looked up before OptionsUpdate, and saving
    /// happens while CUSTOMCONFIG still names the old set.
    /// </summary>
    private void cmbConfigs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (cmbConfigs.SelectedItem == null) return;
        var st_result = config_SReport.Custom_Configs.Where(r =>
                r.Name.ToUpper() == (cmbConfigs.SelectedItem as Custom_Config).Name.ToUpper())
            .FirstOrDefault();

        if (!OptionsUpdate())
        {
            // If the apply fails, the list is put back on the active set with the handler
            // detached, so the revert does not call this method again.
            for (var i = 0; i < cmbConfigs.Items.Count; i++)
                if ((cmbConfigs.Items[i] as Custom_Config).Name.ToUpper() == config_SReport.CUSTOMCONFIG)
                {
                    cmbConfigs.SelectionChanged -= cmbConfigs_SelectionChanged;
                    cmbConfigs.SelectedIndex = i;
                    cmbConfigs.SelectionChanged += cmbConfigs_SelectionChanged;
                    return;
                }
        }

        if (config_SReport.CUSTOMCONFIG == "[DEFAULT]")
        {
            var frm = new FrmSavingConfigs(config_SReport);
            frm.ShowDialog();
        }
        else
        {
            var fileName = Path.Combine(config_SReport.DFOLDER_MDB, config_SReport.CUSTOMCONFIG + ".config");
            if (File.Exists(fileName)) config_SReport.ConfigsSave(config_SReport.CUSTOMCONFIG);
        }

        if (st_result != null)
        {
            // The default set cannot be deleted or renamed, so those buttons are disabled while it
            // is active.
            if (st_result.Name.ToUpper() == "[DEFAULT]")
            {
                config_SReport.ConfigsRead(this);
                cmdConfigDelete.IsEnabled = false;
                cmdConfigRename.IsEnabled = false;
            }
            else
            {
                config_SReport.ConfigsRead(this, st_result.Name);
                cmdConfigDelete.IsEnabled = true;
                cmdConfigRename.IsEnabled = true;
            }

            // The active name is stored in upper case. The revert loop above upper-cases item
            // names before comparing for the same reason.
            config_SReport.CUSTOMCONFIG = st_result.Name.ToUpper();

            OptionsShow();

            // Each set carries its own licence path, and the checked path replaces it only when
            // the status is valid.
            var strLicensePath = config_SReport.LICENSE_PATH;
            if (License_SReport.CheckPGMStatus_Velvania1393694(SReport.ThisVer, ref strLicensePath) ==
                LicenseStatuses.Valid)
            {
                config_SReport.LICENSE_PATH = strLicensePath;
            }
        }

        // Refreshes the HW label from the newly loaded values. Tag is not reset here, so a set
        // whose HW values differ from the one shown at load makes OptionsUpdate raise the load
        // flag.
        if (MyLicense.Company == Companies.s_expert)
        {
            UpdateHWLoadOptionLabel();
        }
    }

    /// <summary>
    /// Suggests the current name plus "_NEW" and calls ConfigsSave with the entered name. The
    /// duplicate check here is case-sensitive, unlike the one in rename.
    /// </summary>
    private void cmdConfigNew_Click(object sender, RoutedEventArgs e)
    {
        var configName_NEW = (cmbConfigs.SelectedItem as Custom_Config).Name + "_NEW";
        var configName_OLD = (cmbConfigs.SelectedItem as Custom_Config).Name;
        var tmpMsg = "Do you want to create a new config from " + configName_OLD + " with following name?";
        var frm = new FrmUserInput("New Config Name", "Designate new config name.", configName_NEW, tmpMsg);
        frm.ShowDialog();
        if (frm.IsOK)
        {
            var newCon = config_SReport.Custom_Configs.Where(r => r.Name == frm.UserInput).FirstOrDefault();
            if (newCon != null)
            {
                MessageBox.Show("The config name, " + frm.UserInput + " already exists.", "Warning", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            else
            {
                config_SReport.ConfigsSave(frm.UserInput);
                cmbConfigs.Tag = frm.UserInput;
                config_SReport.UpdateConfigList(this);
            }
        }
    }

    /// <summary>
    /// Deletes the selected set's file and refreshes the list. CUSTOMCONFIG is left unchanged.
    /// </summary>
    private void cmdConfigDelete_Click(object sender, RoutedEventArgs e)
    {
        var tmpMsg = "Do you want to delete the config, " + (cmbConfigs.SelectedItem as Custom_Config).Name + "?";
        var res = MessageBox.Show(tmpMsg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
        if (res == MessageBoxResult.OK)
        {
            var fileName = Path.Combine(config_SReport.DFOLDER_MDB,
                (cmbConfigs.SelectedItem as Custom_Config).Name + ".config");
            File.Delete(fileName);
            config_SReport.UpdateConfigList(this);
        }
    }

    /// <summary>
    /// Rename is a save under the new name followed by deleting the old file. It returns with no
    /// message if a set named "&lt;name&gt;_NEW" already exists.
    /// </summary>
    private void cmdConfigRename_Click(object sender, RoutedEventArgs e)
    {
        var configName_NEW = (cmbConfigs.SelectedItem as Custom_Config).Name + "_NEW";
        var configName_OLD = (cmbConfigs.SelectedItem as Custom_Config).Name;
        var newCon = config_SReport.Custom_Configs.Where(r => r.Name == configName_NEW).FirstOrDefault();
        if (newCon != null) return;

        var tmpMsg = "Do you want to rename " + configName_OLD + " with following name?";
        var frm = new FrmUserInput("New Config Name", "Designate new config name", configName_NEW, tmpMsg);
        frm.ShowDialog();
        if (frm.IsOK)
        {
            // This duplicate check ignores case.
            newCon = config_SReport.Custom_Configs.Where(r => r.Name.ToUpper() == frm.UserInput.ToUpper()).FirstOrDefault();
            if (newCon != null)
            {
                MessageBox.Show("The config name, " + frm.UserInput + " already exists.", "Warning", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            config_SReport.ConfigsSave(frm.UserInput);
            cmbConfigs.Tag = frm.UserInput;

            var fileName = Path.Combine(config_SReport.DFOLDER_MDB, configName_OLD + ".config");
            File.Delete(fileName);

            config_SReport.UpdateConfigList(this);
        }
    }

    /// <summary>
    /// The start folder is the parent of DFOLDER_OUT, replaced by the folder of the last import
    /// when Tag holds one that still exists.
    /// </summary>
    private void cmdConfigImport_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog();
        dlg.Multiselect = false;
        dlg.Filter = "Config File (*.config)|*.config";
        dlg.Title = "Select Config File to Import!";
        var strOldFolder = config_SReport.DFOLDER_OUT == ""
            ? ""
            : Path.GetDirectoryName(config_SReport.DFOLDER_OUT).ReturnDefaultFolderifNotExists();
        if (cmdConfigImport.Tag != null)
            if (Directory.Exists(cmdConfigImport.Tag.ToString()))
                strOldFolder = cmdConfigImport.Tag.ToString();

        dlg.InitialDirectory = strOldFolder;

        if ((bool)dlg.ShowDialog())
        {
            var fileName = dlg.FileName;
            var curConfig = Path.GetFileNameWithoutExtension(fileName).ToUpper();
            var tmpMsg = "";
            // When a named set is active, Yes overwrites that set's file with the imported one, No
            // adds the file as a new set, and Cancel aborts.
            if (config_SReport.CUSTOMCONFIG != "[DEFAULT]")
            {
                tmpMsg = "Click [YES], if you want to update existing Config, " + config_SReport.CUSTOMCONFIG + ".";
                tmpMsg += "\r\nClick [NO], if you want to add new Config, " +
                          Path.GetFileNameWithoutExtension(fileName) + ".";
                var res = MessageBox.Show(tmpMsg, "Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    curConfig = config_SReport.CUSTOMCONFIG;
                    File.Copy(fileName, Path.Combine(config_SReport.DFOLDER_MDB, curConfig + ".config"), true);
                }
                else if (res == MessageBoxResult.No)
                {
                    // A name that clashes with an existing set gets "_" plus the current date and
                    // time appended.
                    if (config_SReport.Custom_Configs.Where(r => r.Name.ToUpper() == curConfig).FirstOrDefault() != null)
                        curConfig = curConfig + "_" + DateTime.Now.ToString("yyyy-MM-dd hhmmss");
                    File.Copy(fileName, Path.Combine(config_SReport.DFOLDER_MDB, curConfig + ".config"), true);
                }
                else
                {
                    return;
                }

                // The chosen set is read back from DFOLDER_MDB and marked for selection in the
                // refreshed list.
                config_SReport.ConfigsRead(this, curConfig);
                cmbConfigs.Tag = curConfig;
            }
            else if (config_SReport.CUSTOMCONFIG == "[DEFAULT]")
            {
                tmpMsg = "Click [YES], If you want to update existing Config, " + config_SReport.CUSTOMCONFIG + ".";
                tmpMsg += "\r\nClick [NO], if you want to add new Config, " +
                          Path.GetFileNameWithoutExtension(fileName) + ".";
                var res = MessageBox.Show(tmpMsg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    curConfig = config_SReport.CUSTOMCONFIG;
                    // With the default set active, Yes loads the file straight into memory through
                    // ConfigsReadXML, and nothing is copied into DFOLDER_MDB.
                    config_SReport.ConfigsReadXML(fileName);
                }
                else if (res == MessageBoxResult.No)
                {
                    // The name "DEFAULT" also forces the timestamp suffix, so an import cannot
                    // take the default set's display name.
                    if (config_SReport.Custom_Configs.Where(r => r.Name.ToUpper() == curConfig).FirstOrDefault() != null ||
                        curConfig.ToUpper() == "DEFAULT")
                        curConfig = curConfig + "_" + DateTime.Now.ToString("yyyy-MM-dd hhmmss");
                    File.Copy(fileName, Path.Combine(config_SReport.DFOLDER_MDB, curConfig + ".config"), true);
                    config_SReport.ConfigsRead(this, curConfig);
                }
                else
                {
                    return;
                }
                

                cmbConfigs.Tag = curConfig;
            }

            // Shows the imported values and rebuilds the list; Tag remembers the folder for the
            // next import.
            OptionsShow();
            config_SReport.UpdateConfigList(this);
            cmdConfigImport.Tag = Path.GetDirectoryName(dlg.FileName);
        }
    }

    /// <summary>
    /// Writes the current in-memory settings through ConfigsSaveXML. The suggested file name drops
    /// the brackets, so "[DEFAULT]" becomes "DEFAULT.config".
    /// </summary>
    private void cmdConfigExport_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new SaveFileDialog();
        dlg.Filter = "Config File (*.config)|*.config";
        dlg.Title = "Designate Config File to Export " + config_SReport.CUSTOMCONFIG + "!";
        var strOldFolder = (config_SReport.DFOLDER_OUT.Trim() == ""
            ? ""
            : Path.GetDirectoryName(config_SReport.DFOLDER_OUT)).ReturnDefaultFolderifNotExists();
        if (cmdConfigExport.Tag != null)
            if (Directory.Exists(cmdConfigExport.Tag.ToString()))
                strOldFolder = cmdConfigExport.Tag.ToString();

        dlg.InitialDirectory = strOldFolder;
        dlg.FileName = config_SReport.CUSTOMCONFIG.Replace("[", "").Replace("]", "") + ".config";

        if ((bool)dlg.ShowDialog())
        {
            config_SReport.ConfigsSaveXML(dlg.FileName);
            cmdConfigExport.Tag = Path.GetDirectoryName(dlg.FileName);
        }
    }

    /// <summary>
    /// Picks the folder where sets are stored, and accepts it only after a test file can be written
    /// into it and deleted.
    /// </summary>
    private void cmdFind_Click(object sender, RoutedEventArgs e)
    {
        string strFolder;
        string strTest;
        var tmpPath = "";
        var boolFindOk = false;
        var iTest = 0;
        tmpPath = txtDFolder_MDB.Text.Trim();
        // Repeats until a writable folder is confirmed. A cancelled picker ends the command and
        // leaves the text box and the config as they were.
        do
        {
            var fldDlg = new CommonOpenFileDialog();
            fldDlg.Title = "Select a Folder where user inputs are saved.";
            fldDlg.IsFolderPicker = true;
            fldDlg.InitialDirectory = tmpPath.ReturnDefaultFolderifNotExists();
            fldDlg.AddToMostRecentlyUsedList = false;
            fldDlg.AllowNonFileSystemItems = false;
            fldDlg.DefaultDirectory = fldDlg.InitialDirectory;
            fldDlg.EnsureFileExists = true;
            fldDlg.EnsurePathExists = true;
            fldDlg.EnsureReadOnly = false;
            fldDlg.EnsureValidNames = true;
            fldDlg.Multiselect = false;
            fldDlg.ShowPlacesList = true;

            if (fldDlg.ShowDialog() == CommonFileDialogResult.Ok)
                tmpPath = fldDlg.FileName;
            else
                return;


            if (tmpPath != "")
            {
                strFolder = tmpPath;
                if (strFolder.Right(1) == "\\") strFolder = strFolder.Left(strFolder.Length - 1);
                // Finds an unused file name such as Temp1 or Temp2 in the folder. iTest is not
                // reset between attempts, so numbering continues across retries.
                do
                {
                    iTest += 1;
                    strTest = strFolder + "\\Temp" + iTest;
                } while (File.Exists(strTest));


                try
                {
                    File.WriteAllText(strTest, "For Test");
                    File.Delete(strTest);
                    boolFindOk = true;
                }
                catch
                {
                    MessageBox.Show("You have to select a folder with writing permission for temporary files.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    boolFindOk = false;
                }
            }
        } while (!boolFindOk);

        // The folder goes to the text box, the config and the static SReport.DFolder_Config at
        // once, so it applies without OptionsUpdate or Save.
        txtDFolder_MDB.Text = tmpPath;
        config_SReport.DFOLDER_MDB = tmpPath;
        SReport.DFolder_Config = tmpPath;
    }


    /// <summary>
    /// With the spec DB on, the note shows the result of EXTBETWEEN("(", ")") on the upper-cased
    /// file name, which is empty when the path is blank.
    /// </summary>
    private void chkPrjSpecDB_Click(object sender, RoutedEventArgs e)
    {
        var tmpStr = "";
        if (chkPrjSpecDB.IsChecked == true)
        {
            if (txtPrjSpecDB.Text.Trim() != "")
                tmpStr =
                    Path.GetFileNameWithoutExtension(txtPrjSpecDB.Text.Trim()).ToUpper().EXTBETWEEN("(", ")");
            txtNoteforPrjSpecDB.Text = "Note: Project Name is [" + tmpStr + "] per Prject Spec DB.";
        }
        else
        {
            // With the spec DB off, the note uses the selected set's name, showing "[DEFAULT]" as
            // "DEFAULT". At first load the list can still be empty, which the -1 check covers.
            if (cmbConfigs.SelectedIndex!=-1)
            {
                tmpStr = (cmbConfigs.SelectedItem as Custom_Config).Name;
                if (tmpStr =="[DEFAULT]") tmpStr = "DEFAULT";
            }
            
            txtNoteforPrjSpecDB.Text = "Note: Project Name is [" + tmpStr + "] per Configure Name.";
        }
    }


    /// <summary>
    /// Copies the C2 folder with a trailing backslash and then a final "\Drawings" removed. For
    /// example, "C:\Work\Drawings\" becomes "C:\Work\Drawings" and then "C:\Work". The 9 is the
    /// length of "\Drawings", and the match is case-sensitive.
    /// </summary>
    private void cmdCopyPathforC2_Click(object sender, RoutedEventArgs e)
    {
        var strSOCKETin = lblDFolder_Dwg.Text.Trim();
        if (strSOCKETin == "") return;
        if (strSOCKETin.EndsWith("\\")) strSOCKETin = strSOCKETin.Left(strSOCKETin.Length - 1);
        if (strSOCKETin.EndsWith("\\Drawings")) strSOCKETin = strSOCKETin.Left(strSOCKETin.Length - 9);
        System.Windows.Clipboard.SetText(strSOCKETin);
        MessageBox.Show("[" + strSOCKETin + "]\r\n\r\nCopied to clipboard!", "Information", MessageBoxButton.OK,
            MessageBoxImage.Information);
    }


    /// <summary>
    /// No handling is needed on click; the check state is read in OptionsUpdate.
    /// </summary>
    private void chkMarkUpforNorth_Click(object sender, RoutedEventArgs e)
    {
    }


    private void chkSISORefOnly_Click(object sender, RoutedEventArgs e)
    {
    }


    /// <summary>
    /// Writes the table path straight into the config. The validation result is not used here, and
    /// OptionsShow applies it to the module name box.
    /// </summary>
    private void cmdFindModuleTable_Click(object sender, RoutedEventArgs e)
    {
        var dlg2 = new OpenFileDialog();
        dlg2.Multiselect = false;
        dlg2.Filter = "Module (Volume) Define Table (*.xlsx)|*.xlsx";
        dlg2.Title = "Select a Module (Volume) Table!";
        var strOldPath = txtModuleTablePath.Text.Trim();
        var strOldFolder = "";
        if (strOldPath != "") strOldFolder = Path.GetDirectoryName(strOldPath);

        dlg2.InitialDirectory = strOldFolder.ReturnDefaultFolderifNotExists();
        if ((bool)dlg2.ShowDialog())
        {
            txtModuleTablePath.Text = dlg2.FileName;
            config_SReport.PATH_MODULETABLE = txtModuleTablePath.Text;
            ModuleDefineTable.IsValidModuleDefineTable(config_SReport.PATH_MODULETABLE);
        }
    }

    /// <summary>
    /// The label is refreshed only when the dialog returns true and reports a change. Because the
    /// label reads from config_SReport, the dialog's edits show only once they are held there.
    /// </summary>
    private void cmdHWLoadOption_Click(object sender, RoutedEventArgs e)
    {
        var frm = new FrmOptions_HWLoads(config_SReport) { Owner = this };
        if (frm.ShowDialog() ?? false)
        {
            if (frm.IsChanged)
            {
                UpdateHWLoadOptionLabel();

            }
        }
    }

    /// <summary>
    /// Builds a short label and a longer tooltip from the same seven HW values. OptionsUpdate
    /// compares the label text with its Tag, so any change in this format between load and apply is
    /// treated as a settings change.
    /// </summary>
    private void UpdateHWLoadOptionLabel() {
        Config_SReport withBlock = config_SReport;
        var tmpMsg = "Load Unit: " + withBlock.LOAD_UNIT_HW + ", Load Limits: " + withBlock.LOAD_SUS_MIN_HW + "/" + withBlock.LOAD_ROUNDUP_HW + "/" + withBlock.LOAD_OVER_HW +
            ", Load Factors: " + withBlock.LOAD_HYD_FACTOR_HW + "/" + withBlock.LOAD_REG_FACTOR_HW + "/" + withBlock.LOAD_OVER_FACTOR_HW;
        lblHWLoadOption.Text = tmpMsg;

        var tmpMsg2 = "Load Unit: " + withBlock.LOAD_UNIT_HW + ", Min. SUS/Round Up/Over Loads: " + withBlock.LOAD_SUS_MIN_HW + "/" + withBlock.LOAD_ROUNDUP_HW + "/" + withBlock.LOAD_OVER_HW + ", HYD/Regular/Over Load Factors: " + withBlock.LOAD_HYD_FACTOR_HW + "/" + withBlock.LOAD_REG_FACTOR_HW + "/" + withBlock.LOAD_OVER_FACTOR_HW;
        lblHWLoadOption.ToolTip = tmpMsg2;

    }
}
