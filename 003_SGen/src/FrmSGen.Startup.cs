/*
 * Builds and initialises the main window. It wires three background workers and creates the SGen
 * engine around the shared Config_SGen object. It then reads stored settings and library tables,
 * restores control states from configuration, runs a license and online version check, and makes
 * sure a user database file exists in the configured data folder. ExtractLineNumbers runs the
 * line-ID dialog in a loop, with an optional review dialog, and writes the dialog's settings back
 * into Config_SGen, saving each one. The constructor depends on order: configuration is read
 * before options are shown and before libraries are loaded, and it returns early, leaving Tag at
 * "LOADING...", if the user database folder or file cannot be prepared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        #region Private Form Variables
        /// <summary>
        /// The three workers get progress reporting, cancellation and their DoWork, ProgressChanged
        /// and RunWorkerCompleted handlers in the constructor, so they must not be started before
        /// it has run.
        /// </summary>
        BackgroundWorker bworker1 = new BackgroundWorker();
        BackgroundWorker bworker2 = new BackgroundWorker();
        BackgroundWorker bworker3 = new BackgroundWorker();
        /// <summary>
        /// Given a one-second interval and a Tick handler in the constructor, but not started
        /// there.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Both tab trackers start on "tbHome", so the old and new selections agree until the user
        /// changes tabs.
        /// </summary>
        String selectedTab_Old = "tbHome";
        String selectedTab_New = "tbHome";
        RalleTro.Tools.MyLicense License_SGen = new MyLicense(MyPrograms.SGen);
        Brush colorRed = System.Windows.Media.Brushes.Red;
        Brush colorBlack = System.Windows.Media.Brushes.Black;
        Brush colorBlue = System.Windows.Media.Brushes.Blue;

        Boolean isTestMode = false;
        public List<Int32> SEGM_IDs_Changed = new List<Int32>();
        /// <summary>
        /// The same instance is passed to the SGen constructor, so the engine and this window read
        /// and write one shared configuration.
        /// </summary>
        public Config_SGen Config_SGen = new Config_SGen();

        SGenRunModes sGenRunMode = SGenRunModes.Normal;
        #endregion
        #region Private Form Method       
        /// <summary>
        /// Returns false only when FrmLINEID reports failure, and true once line IDs are accepted,
        /// either with no review needed or with the review dialog confirming. jOBNos, the source
        /// type and the source strings are passed unchanged to every pass of the dialog.
        /// </summary>
        Boolean ExtractLineNumbers(List<String> jOBNos, String sOURCE_TYPE, List<String> isoSource_LStrings)
        {
            FrmLINEIDReview frmLINEIDReview;
            Boolean isReviewRequired;
            String errMSG;

            // Each pass reopens FrmLINEID with the settings saved on the previous pass, so a
            // rejected review lets the user adjust and retry. The loop ends only by returning
            // false on failure or by one of the two breaks.
            while (true)
            {
                // The fluid, serial and area fields use the IDF variants only when sOURCE_TYPE is
                // exactly "IDF"; any other source type, PCF or not, gets the PCF variants.
                FrmLINEID frm = new FrmLINEID(MyPrograms.SGen, Config_SGen.FILE_TYPE, sOURCE_TYPE, isoSource_LStrings)
                {
                    JOBNOs = jOBNos,
                    JOBNO = Config_SGen.JOBNO,
                    OPT_IDF_LINEID = Config_SGen.OPT_IDF_LINEID,
                    OPT_PCF_LINEID = Config_SGen.OPT_PCF_LINEID,
                    ATT_PCF_LINEID = Config_SGen.ATT_PCF_LINEID,

                    LINE_ID_SPLIT = Config_SGen.LINE_ID_SPLIT,
                    LINE_ID_START = Config_SGen.LINE_ID_START,
                    LINE_ID_LENGTH = Config_SGen.LINE_ID_LENGTH,
                    LINE_ID_LENGTH2 = Config_SGen.LINE_ID_LENGTH2,
                    LINE_ID_DELIMITER = Config_SGen.LINE_ID_DELIMITER,

                    LINE_ID_FLUID = (sOURCE_TYPE == "IDF") ? Config_SGen.LINE_ID_FLUID_IDF : Config_SGen.LINE_ID_FLUID_PCF,
                    LINE_ID_SERIAL = (sOURCE_TYPE == "IDF") ? Config_SGen.LINE_ID_SERIAL_IDF : Config_SGen.LINE_ID_SERIAL_PCF,
                    LINE_ID_AREA = (sOURCE_TYPE == "IDF") ? Config_SGen.LINE_ID_AREA_IDF : Config_SGen.LINE_ID_AREA_PCF,
                    CMBLINE_ID_ORDER = Config_SGen.CMBLINE_ID_ORDER,

                    CHK_IDF_AREA = Config_SGen.CHK_IDF_AREA,
                    CHK_PCF_AREA = Config_SGen.CHK_PCF_AREA,

                    CHK_IDF_PIPESPEC = Config_SGen.CHK_IDF_PIPESPEC,
                    CHK_PCF_PIPESPEC = Config_SGen.CHK_PCF_PIPESPEC,

                    COMP_PCF_AREA = Config_SGen.COMP_PCF_AREA,
                    COMP_PCF_FLUID = Config_SGen.COMP_PCF_FLUID,
                    COMP_PCF_LINE = Config_SGen.COMP_PCF_LINE,

                    REF_FILES_TBLs = sGen_3D.REF_FILES_TBLs
                };

                frm.ShowDialog();

                // The job number and all settings below are copied back and saved before
                // frm.Result is checked, so the user's edits persist even when extraction fails.
                lblPRJNO.Content = frm.JOBNO;
                Config_SGen.JOBNO = frm.JOBNO;
                Config_SGen.ConfigSave("JOBNO", Config_SGen.JOBNO);

                // Mirrors the selection made when building the dialog: "IDF" writes the IDF keys,
                // and every other source type writes the PCF keys.
                if (sOURCE_TYPE == "IDF")
                {
                    Config_SGen.LINE_ID_FLUID_IDF = frm.LINE_ID_FLUID;
                    Config_SGen.ConfigSave("LINE_ID_FLUID_IDF", Config_SGen.LINE_ID_FLUID_IDF);

                    Config_SGen.LINE_ID_SERIAL_IDF = frm.LINE_ID_SERIAL;
                    Config_SGen.ConfigSave("LINE_ID_SERIAL_IDF", Config_SGen.LINE_ID_SERIAL_IDF);

                    Config_SGen.LINE_ID_AREA_IDF = frm.LINE_ID_AREA;
                    Config_SGen.ConfigSave("LINE_ID_AREA_IDF", Config_SGen.LINE_ID_AREA_IDF);
                }
                else
                {
                    Config_SGen.LINE_ID_FLUID_PCF = frm.LINE_ID_FLUID;
                    Config_SGen.ConfigSave("LINE_ID_FLUID_PCF", Config_SGen.LINE_ID_FLUID_PCF);

                    Config_SGen.LINE_ID_SERIAL_PCF = frm.LINE_ID_SERIAL;
                    Config_SGen.ConfigSave("LINE_ID_SERIAL_PCF", Config_SGen.LINE_ID_SERIAL_PCF);

                    Config_SGen.LINE_ID_AREA_PCF = frm.LINE_ID_AREA;
                    Config_SGen.ConfigSave("LINE_ID_AREA_PCF", Config_SGen.LINE_ID_AREA_PCF);
                }

                Config_SGen.LINE_ID_SPLIT = frm.LINE_ID_SPLIT;
                Config_SGen.ConfigSave("LINE_ID_SPLIT", Config_SGen.LINE_ID_SPLIT);
                Config_SGen.LINE_ID_START = frm.LINE_ID_START;
                Config_SGen.ConfigSave("LINE_ID_START", Config_SGen.LINE_ID_START);
                Config_SGen.LINE_ID_LENGTH = frm.LINE_ID_LENGTH;
                Config_SGen.ConfigSave("LINE_ID_LENGTH", Config_SGen.LINE_ID_LENGTH);
                Config_SGen.LINE_ID_LENGTH2 = frm.LINE_ID_LENGTH2;
                Config_SGen.ConfigSave("LINE_ID_LENGTH2", Config_SGen.LINE_ID_LENGTH2);
                Config_SGen.CMBLINE_ID_ORDER = frm.CMBLINE_ID_ORDER;
                Config_SGen.ConfigSave("CMBLINE_ID_ORDER", Config_SGen.CMBLINE_ID_ORDER);

                Config_SGen.COMP_PCF_AREA = frm.COMP_PCF_AREA;
                Config_SGen.ConfigSave("COMP_PCF_AREA", Config_SGen.COMP_PCF_AREA);
                Config_SGen.COMP_PCF_FLUID = frm.COMP_PCF_FLUID;
                Config_SGen.ConfigSave("COMP_PCF_FLUID", Config_SGen.COMP_PCF_FLUID);
                Config_SGen.COMP_PCF_LINE = frm.COMP_PCF_LINE;
                Config_SGen.ConfigSave("COMP_PCF_LINE", Config_SGen.COMP_PCF_LINE);

                Config_SGen.ATT_PCF_LINEID = frm.ATT_PCF_LINEID;
                Config_SGen.ConfigSave("ATT_PCF_LINEID", Config_SGen.ATT_PCF_LINEID);

                // On failure the source-file button is restored to its idle label and re-enabled
                // so the user can try again.
                if (!frm.Result)
                {
                    errMSG = frm.ErrorMsg;

                    this.cmdSourceFile.Content = "_Open Files";
                    this.cmdSourceFile.IsEnabled = true;

                    frm = null;

                    // With an empty ErrorMsg no message is shown and the method just returns
                    // false. Otherwise answering Yes switches to the options tab and selects its
                    // third inner tab (index 2).
                    if (errMSG != "")
                    {
                        errMSG += "\r\nDo you want to see the option?";
                        if (System.Windows.MessageBox.Show(errMSG, "Error", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            tcMain.SelectedItem = tbOption;
                            tcOption.SelectedIndex = 2;
                        }
                    }

                    return false;
                }

                isReviewRequired = frm.IsReviewRequired;
                
                frm = null;

                if (isReviewRequired == false)
                {
                    break;
                }

                // These members are set through the type name rather than an instance, so they are
                // assigned before the review dialog is constructed and shown.
                FrmLINEIDReview.rEF_FILES_TBLs = sGen_3D.REF_FILES_TBLs;
                FrmLINEIDReview.IsUseAreaAsKey = sGen_3D.IsAreaUsedAsKey;
                frmLINEIDReview = new FrmLINEIDReview();
                frmLINEIDReview.ShowDialog();                

                // A rejected review does not exit the loop; control returns to the top and
                // FrmLINEID is shown again.
                if (frmLINEIDReview.Result == true)
                {
                    break;
                }

                frmLINEIDReview = null;
            }


            frmLINEIDReview = null;

            return true;
        }
        #endregion
        #region Form Event
        /// <summary>
        /// The steps run in a fixed order: UI, workers, engine and configuration, libraries,
        /// restored control states, license and version check, then user database. The final steps
        /// after the database section are skipped if that section returns early.
        /// </summary>
        public FrmSGen(String path_license)
        {
            this.InitializeComponent();
            // Stays "LOADING..." unless the constructor reaches its end, where it becomes
            // "LOADED...", so the tag shows whether initialisation completed.
            this.Tag = "LOADING...";

            #region BackgroundWorker1
            this.bworker1.WorkerReportsProgress = true;
            this.bworker1.WorkerSupportsCancellation = true;

            bworker1.DoWork += new System.ComponentModel.DoWorkEventHandler(bworker1_DoWork);
            bworker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bworker1_ProgressChanged);
            bworker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bworker1_RunWorkerCompleted);
            #endregion
            #region BackgroundWorker2
            this.bworker2.WorkerReportsProgress = true;
            this.bworker2.WorkerSupportsCancellation = true;

            bworker2.DoWork += new System.ComponentModel.DoWorkEventHandler(bworker2_DoWork);
            bworker2.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bworker2_ProgressChanged);
            bworker2.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bworker2_RunWorkerCompleted);
            #endregion
            #region BackgroundWorker3
            this.bworker3.WorkerReportsProgress = true;
            this.bworker3.WorkerSupportsCancellation = true;

            bworker3.DoWork += new System.ComponentModel.DoWorkEventHandler(bworker3_DoWork);
            bworker3.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bworker3_ProgressChanged);
            bworker3.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bworker3_RunWorkerCompleted);
            #endregion

            #region Run 3D Configuration
            // The engine receives the window's Config_SGen instance and is also handed to
            // Grid_SGen.sGen, so both use the same engine.
            sGen_3D = new SGen(Config_SGen);
            Grid_SGen.sGen = sGen_3D;

            // Settings must be read before OptionsShow and before any Config_SGen value is used
            // below, or the controls and checks would see defaults.
            sGen_3D.config_SGen.ConfigsRead(this);
            OptionsShow();

            cmbConfigs.Tag = this.Config_SGen.CUSTOMCONFIG;
            sGen_3D.config_SGen.UpdateConfigList();

            String path = Config_SGen.DFOLDER_MDB;
            // Only the "JIS" value changes the global standard; any other value leaves
            // EL_PRITERO.GSTD as it was.
            if (this.Config_SGen.STANDARD == "JIS") EL_PRITERO.GSTD = GSTDs.JIS;
            sGen_3D.SGenStatus = SGenStatuses.NOTSET;
            sGen_3D.SGenStatus_Pre = SGenStatuses.NOTSET;
            #endregion

            // Resets the equipment controls to black text as the starting colour; colorRed and
            // colorBlue are the other brushes held by the window.
            cmdEqRemove.Foreground = colorBlack;
            cmbEQ_TYPE.Foreground = colorBlack;
            cmbEQ_DIR.Foreground = colorBlack;
            cmbEQ_LINENO.Foreground = colorBlack;
            txtEQ_OD.Foreground = colorBlack;
            txtEQ_THK.Foreground = colorBlack;
            txtEQ_Geo1.Foreground = colorBlack;
            txtEQ_Geo2.Foreground = colorBlack;
            txtEQ_Geo3.Foreground = colorBlack;
            txtEQ_Geo4.Foreground = colorBlack;
            txtEQ_Geo5.Foreground = colorBlack;
            optAtFlange.Foreground = colorBlack;
            optAtWelding.Foreground = colorBlack;
            txtEQ_NOZ_L.Foreground = colorBlack;
            txtEQ_OD2.Foreground = colorBlack;
            txtEQ_THK2.Foreground = colorBlack;

            // Reads the checkbox state set by InitializeComponent; .Value assumes IsChecked is not
            // null.
            REF_FILES_TBL.IsSmartSSUpdate = this.chkSmartSSUpdate.IsChecked.Value;
            LIB_IDF_CATES.Read(LIB_IDF_CATES.IDF_CATES_TBLs);
            LIB_PCF_CATES.Read(LIB_PCF_CATES.PCF_CATES_TBLs);
            // The material and rebar tables are read here and read again with AdjustC2Versions
            // after a valid license check, so they are loaded even when the check fails.
            LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);
            LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company);
            AdjustC2Versions(MyLicense.Company);

            LIB_INSUL_TBL.Read(LIB_INSUL_TBL.DB_INSUL_TBLs);

            LIB_CONS_REST.Read(LIB_CONS_REST.CONS_REST_TBLs);

            #region C Version
            dtimer.Interval = TimeSpan.FromSeconds(1);
            dtimer.Tick += new EventHandler(dtimer_Tick);

            // The label keeps its designer value when the configured project spec path is not an
            // existing file.
            path = Config_SGen.PRJSPEC_MDB_PATH;
            if (File.Exists(path))
            {
                lblPRJSPECDB.Content = Path.GetFileName(path);
            }
            #endregion

            #region Cutoff
            // Tries size codes "004" through "022" (i=4 gives "004") and adds each non-empty
            // PSize_NPS result with an inch mark appended; codes that map to "" are skipped.
            for (int i = 4; i <= 22; i++)
            {
                path = i.ToString("000").PSize_NPS();
                if (path != "") cmbCutoffSize.Items.Add(path + "\"");
            }

            // A saved size is restored as text; with none saved the second list entry is chosen.
            if (Config_SGen.CMBCUTOFFSIZE != "")
            {
                cmbCutoffSize.Text = Config_SGen.CMBCUTOFFSIZE;
            }
            else
            {
                cmbCutoffSize.SelectedIndex = 1;
            }
            chkCutOff.IsChecked = Config_SGen.CHKCUTOFF.ToBool();
            chkCutOff2.IsChecked = Config_SGen.CHKCUTOFF2.ToBool();
            #endregion
            #region Work Dir
            // A blank or missing work folder clears the label rather than showing a stale path.
            if (Config_SGen.DFOLDER_WF.Trim() != "" && Directory.Exists(Config_SGen.DFOLDER_WF))
            {
                lblWF.Content = Config_SGen.DFOLDER_WF;
            }
            else
            {
                lblWF.Content = "";
            }
            #endregion

            #region PRJSPEC
            // With flag "4" the spec database label shows only the file name, the last part after
            // splitting on backslashes. If no local database is found, the flag drops to "3" in
            // memory only, because no ConfigSave is called here, and the project labels are
            // hidden.
            if (Config_SGen.PRJSPEC_FLAG == "4")
            {
                String tmpPath = "";
                if (sGen_3D.IsSPECDBAvailable_Local(ref tmpPath))
                {
                    String[] fs = Config_SGen.PRJSPEC_MDB_PATH.Split('\\');
                    lblPRJ.Visibility = Visibility.Visible;
                    lblPRJNO.Visibility = Visibility.Visible;
                    lblPRJSPECDB.Content = fs[fs.Length - 1];
                    lblPRJNO.Content = "";
                }
                else
                {
                    Config_SGen.PRJSPEC_FLAG = "3";
                    lblPRJSPECDB.Content = "N/A";
                    lblPRJ.Visibility = Visibility.Collapsed;
                    lblPRJNO.Visibility = Visibility.Collapsed;
                    lblPRJNO.Content = "";
                }
            }
            else
            {
                lblPRJSPECDB.Content = "N/A";
                lblPRJ.Visibility = Visibility.Collapsed;
                lblPRJNO.Visibility = Visibility.Collapsed;
                lblPRJNO.Content = "";

                optNODB.IsChecked = true;
            }
            #endregion

            #region License Check
            String licesPath = Config_SGen.LICENSE_PATH;
            // The license path is passed by ref and stored back only when the status is Valid. The
            // web version check, mapping-table retrieval and library re-read all run only in that
            // case.
            if (this.License_SGen.CheckPGMStatus_Velvania1393694(SGen.ThisVer, ref licesPath) == LicenseStatuses.Valid)
            {
                Config_SGen.LICENSE_PATH = licesPath;

                // Check the Latest Version
                String newVer = "";
                GetSGenVerionFromWeb(ref newVer);
                // Get the New Support Mapping Tables
                sGen_3D.Support_Mapping_Table_Company_Retrieve();


                String thisVer;
                Double dThisVer;
                Double dNewVer;
                // Only a numeric remote version is compared. For example, newVer "V3.6" gives 3.6;
                // if this build's version, with the bitness text and "V" removed, parses to 3.5,
                // the user is offered the download. A local version that parses to 0 never
                // triggers the prompt.
                if (newVer.Replace("V", "").IsNumeric())
                {
                    thisVer = SGen.ThisVer.Replace("64-bit", "").Replace("32-bit", "");
                    dThisVer = thisVer.Replace("V", "").ToDouble();
                    dNewVer = newVer.Replace("V", "").ToDouble();
                    if (dNewVer > dThisVer)
                    {
                        if (dThisVer != 0)
                        {
                            MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to exit and download the latest version, " + newVer + "?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                            if (result == MessageBoxResult.OK)
                            {
                                MyFunctions.OpenWebForLatestVersionSGen(MyLicense.Company);
                                this.Close();
                            }
                        }
                    }
                }

                // Read the Material Table
                LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);
                LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company);
                AdjustC2Versions(MyLicense.Company);
            }
            #endregion

            #region C2 Version & Options
            try
            {
                // Falls back to the last C2 version entry if setting the saved value throws. If
                // the value simply matches nothing, SelectedIndex is -1 and the next check applies
                // the same fallback. With an empty list, Count-1 is -1 and nothing ends up
                // selected.
                cmbC2Version.SelectedValue = Config_SGen.OUTPUTFILE;
            }
            catch
            {
                cmbC2Version.SelectedIndex = (cmbC2Version.Items.Count - 1);
            }

            if (cmbC2Version.SelectedIndex == -1)
            {
                cmbC2Version.SelectedIndex = (cmbC2Version.Items.Count - 1);
            }

            // "AP" and "3D" select their own options; any other value, including empty, selects
            // the C2 option.
            switch (Config_SGen.RB_WEIGHT_BASE)
            {
                case "AP":
                    this.optRB_AP.IsChecked = true;
                    txtColorC2.Text = " Values from AutoPIPE";
                    break;
                case "3D":
                    this.optRB_3D.IsChecked = true;
                    txtColorC2.Text = " Values from CAESARII/AutoPIPE";
                    break;
                default:
                    this.optRB_C2.IsChecked = true;
                    txtColorC2.Text = " Values from CAESARII";
                    break;
            }

            // Handlers are attached after the initial IsChecked assignment, so restoring the saved
            // choice does not raise OptRB_3D_Checked; all three options share one handler.
            this.optRB_3D.Checked += OptRB_3D_Checked;
            this.optRB_C2.Checked += OptRB_3D_Checked;
            this.optRB_AP.Checked += OptRB_3D_Checked;
            #endregion

            #region COPY UserDB
            // Becomes true only when the data folder did not exist and was created here, which
            // forces the user database to be provisioned below.
            Boolean preUSER_REST_MAPP_TBL_IsExist = false;
            if (!Directory.Exists(Config_SGen.DFOLDER_MDB))
            {
                preUSER_REST_MAPP_TBL_IsExist = true;
                try
                {
                    // If the folder cannot be created, the user is sent to the options tab to pick
                    // one and the constructor returns. UpdateTitle, the "LOADED..." tag and the
                    // later steps then do not run.
                    Directory.CreateDirectory(Config_SGen.DFOLDER_MDB);
                }
                catch
                {
                    preUSER_REST_MAPP_TBL_IsExist = false;
                    System.Windows.MessageBox.Show("You have to designate a Folder to save User's Entries.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    tcMain.SelectedItem = tbOption;
                    cmdFind_Click(null, null);
                    return;
                }
            }

            // The installed copy is looked for beside the executing assembly; the working copy
            // lives in the configured data folder.
            String fDB_INSTALL = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\S-Gen_User.mdb";
            String fSGenModDB_APP = Config_SGen.DFOLDER_MDB + "\\S-Gen_User.mdb";
            // A new folder, or a missing S-Gen_User.mdb, leads to provisioning: copy the installed
            // file if it exists, otherwise create a fresh database. An existing file in an
            // existing folder is instead passed to the table fix-up.
            if (preUSER_REST_MAPP_TBL_IsExist == true || System.IO.File.Exists(fSGenModDB_APP) == false)
            {
                // If the S-Gen_User.mdb not exist for the 1st time
                if (!System.IO.File.Exists(fSGenModDB_APP))
                {
                    try
                    {
                        if (File.Exists(fDB_INSTALL)) System.IO.File.Copy(fDB_INSTALL, fSGenModDB_APP);
                        else UserDB_Fix.Create_UserDB(fSGenModDB_APP);
                    }
                    catch
                    {
                        // A failed copy or create takes the same early-return path as a failed
                        // folder creation.
                        System.Windows.MessageBox.Show("You have to designate a Folder to save User's Entries.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        tcMain.SelectedItem = tbOption;
                        cmdFind_Click(null, null);
                        return;
                    }                    
                }
            }
            else // If the S-Gen_User.mdb is exist, then
            {
                // Read USER_REST_MAPP_TBL and modify it if necessary
                UserDB_Fix.DFOLDER_MDB = Config_SGen.DFOLDER_MDB;
                Boolean result = UserDB_Fix.Fix_USER_REST_MAPP_TBL();
            }
            #endregion

            EL_PRITERO.GPS = 0.01;
            UpdateTitle();

            this.Tag = "LOADED...";


            // The launch menu item stays visible only when IsMe returns true.
            if (MyFunctions.IsMe() == false)
            {               
                this.mnuLaunchsSSol.Visibility = Visibility.Collapsed;
            }



            // Calls the click handler directly with null sender and arguments, so that handler
            // must not depend on either.
            chkZAxisVertical_Click(null, null);

            // Image Uploading for SPDF
            SPDF.UploadImages();
        }

        #endregion
    }
}
