/*
 * Sets up the main report window: its fields hold the configuration, the project and user database
 * links, file watchers, a background worker and the lists the window works on. The constructor
 * first wires the worker and grid events. It then loads the default configuration, overlaid by a
 * custom one if named, and builds the SReport object from it. After that it checks the license and
 * offers a newer version, makes sure a working folder exists, and loads the library tables.
 * AssingConfigs copies the numeric and flag settings from the configuration into an SReport.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ComponentModel;
using System.Linq.Expressions;
using DocumentFormat.OpenXml;
using System.Data.OleDb;
using Extensions;
using Extensions.Database;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using RalleTro.Steel;
using System.Windows.Forms;
using Microsoft.Win32;
using static System.Net.Mime.MediaTypeNames;
using DocumentFormat.OpenXml.Presentation;
using System.Data.SqlClient;
using System.Windows.Controls.Primitives;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using HelixToolkit.Wpf;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        #region Variables
        FrmSReportPlotView frmSReportPlotView;
        private FrmSPDFCreator frmSPDFCreator;

        public string ErrMsg = "";
        public Tools.SReport sReport;
        public Config_SReport config_SReport;
        public PrjSpecDB_SReport prjSpecDB_SReport;


        /// <summary>
        /// Backing field for SGenUserDB; the getter replaces it whenever it is missing or not open.
        /// </summary>
        private OleDbConnection sGenUserDB;
        public OleDbConnection SGenUserDB { 
            get
            {
                // A missing database file always yields null, so every caller must check for null
                // before use.
                if (!File.Exists(config_SReport.SGENUSERDB_PATH))
                {
                    sGenUserDB = null;
                    return sGenUserDB;
                }

                // An already open connection is reused, so repeated reads of the property don't
                // reopen the file.
                if (sGenUserDB != null)
                {
                    if (sGenUserDB.State == ConnectionState.Open)
                    {
                        return sGenUserDB;
                    }
                }

                string connString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + config_SReport.SGENUSERDB_PATH;

                // Any failure while opening leaves the property null instead of throwing, so a bad
                // path or a missing provider looks the same as a missing file.
                try
                {
                    sGenUserDB = new OleDbConnection();
                    sGenUserDB.ConnectionString = connString;
                    sGenUserDB.Open();
                }
                catch(Exception)
                {
                    sGenUserDB = null;
                }
                finally
                {

                }

                return sGenUserDB;
            }
        }
        public SPDF PresPDF { get; set; } = null;

        /// <summary>
        /// Default input source type until something else sets it.
        /// </summary>
        private string sOURCE_TYPE { get; set; } = "PCF";

        public string NorthDir
        {
            get
            {
                // A CMBNORTH of 0 gives "-X"; any other value, for example 1, gives "-Z".
                if (config_SReport.CMBNORTH.ToInt32() == 0) return "-X";
                else return "-Z";
            }
        }
        public bool IssPDFChanged { get; set; } = false;

        private List<SPDF> sPDFs = new List<SPDF>();

        private BackgroundWorker bworker = new BackgroundWorker();
        private System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();
        private List<string> textlines = new List<string>();

        private IsogenStatus isogenStatus = IsogenStatus.None;

        /// <summary>
        /// Remembers the last sorted column header and its direction so the next click on the list
        /// can tell what to do; sorting starts ascending.
        /// </summary>
        private GridViewColumnHeader lstEL_lastHeaderClicked = null;
        private System.ComponentModel.ListSortDirection lstEL_lastDirection = System.ComponentModel.ListSortDirection.Ascending;

        private const int A3_WIDTH = 1224;
        private const int A3_HEIGHT = 792;

        private FrmLicense_SReport frmLicense_SReport;
        private MyLicense License_SReport;

        private List<string> watchedFiles = new List<string>();

        private Button cmdMarkUpAddAllData;

        #endregion
        #region Properties
        public bool IsUpdateElementswithMulitpleLineNos
        {
            get
            {
                // Read from the configuration on every access, so changes to the setting take
                // effect at once.
                return config_SReport.ISUPDATEMUTIPLELINENOS.ToBool();
            }
        }        
        public List<Steel.StrSteel> StrSteels = new List<Steel.StrSteel>();
        public FileSystemWatcher Watcher_C2ISO;
        public FileSystemWatcher Watcher_sPDF;
        public SReportRunModes SReportRunMode { get; set; } = SReportRunModes.SingleAccess;

        public List<Tools.REST_MAPP_TBL> REST_MAPP_TBLs { get; set; } = new List<REST_MAPP_TBL>();
        
        public List<Tools.CNG_SPDF_TBL> CNG_REVIEW_TBLs = new List<Tools.CNG_SPDF_TBL>();
        public List <Tools.USER_REST_TBL> USER_REST_TBLs = new List<Tools.USER_REST_TBL>();
        private DocumentFormat.OpenXml.Packaging.SpreadsheetDocument C2SpreadsheetReport { get; set; } = null;

        private List<TowerDefineTable> TowerDefineTables = new List<TowerDefineTable>();

        #endregion

        public FrmSReport(string path_license)
        {
            InitializeComponent();

            // Progress reports and cancellation must be enabled here, before the worker runs, or
            // the ProgressChanged handler and cancel requests would not work.
            bworker.WorkerReportsProgress = true;
            bworker.WorkerSupportsCancellation = true;
            bworker.DoWork += new DoWorkEventHandler(bworker_DoWork);
            bworker.ProgressChanged += new ProgressChangedEventHandler(bworker_ProgressChanged);
            bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bworker_RunWorkerCompleted);
            grdLoads.ItemContainerGenerator.StatusChanged += grdLoads_ItemContainerGenerator_StatusChanged;
            config_SReport = new Config_SReport(this);
            // The default settings are read first, and a named custom configuration is then read
            // over them, so values it lacks keep their defaults.
            config_SReport.ConfigsRead();

            if(config_SReport.CUSTOMCONFIG != "[DEFAULT]")
            {
                config_SReport.ConfigsRead(config_SReport.CUSTOMCONFIG);
            }

            // NorthDir reads CMBNORTH from config_SReport, so the SReport can only be built after
            // the configuration has been read.
            sReport = new Tools.SReport(NorthDir);
            // Pushes gap and friction settings and key flags into the new SReport; without this it
            // would keep its own defaults.
            AssingConfigs(sReport, config_SReport);
            UpdateTitle();

            // A non-empty license path from the caller overrides the configured one before the
            // license check; an empty string keeps the configured path.
            if (path_license != "")
            {
                config_SReport.LICENSE_PATH = path_license;
            }

            License_SReport = new MyLicense(MyPrograms.SReport);

            frmLicense_SReport = new FrmLicense_SReport(License_SReport, config_SReport,sReport);

            string license_path = config_SReport.LICENSE_PATH;
            // The path is passed by reference. When the license is available, the path the check
            // settled on is saved back to the configuration.
            if (License_SReport.CheckPGMStatus_Velvania1393694(SReport.ThisVer,ref license_path)== LicenseStatuses.Available)
            {
                config_SReport.LICENSE_PATH = license_path;

                string latestver = "";
                frmLicense_SReport.GetSReportVerionFromWeb(ref latestver);

                // The version comparison only runs when the web version, minus "V", is numeric.
                if(latestver.Replace("V","").IsNumeric())
                {
                    // Bitness text and "V" are stripped, so for example "V2.5 64-bit" compares as
                    // 2.5 against a web "V2.6" read as 2.6. That gives a prompt. A local version
                    // that reads as 0 skips the prompt.
                    string mine = SReport.ThisVer.Replace("64-bit", "").Replace("32-bit", "");
                    double dmine = mine.Replace("V", "").ToDouble();
                    double dweb = latestver.Replace("V", "").ToDouble();

                    if (dweb > dmine && dmine != 0)
                    {
                        //최신버전이 있다.
                        string msg = $"Do you want to exit and download the latest version, {latestver}?";
                        MessageBoxResult resultConfirm = System.Windows.MessageBox.Show(msg,
                            "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                        // Only OK opens the download page and closes the window; Cancel continues
                        // start-up with the current version.
                        if (resultConfirm == MessageBoxResult.OK)
                        {
                            MyFunctions.OpenWebForLatestVersionSReport();
                            Close();
                        }
                    }
                }
            }
            UpdateTitle();

            // With no working folder set, the folder defaults to "S-Report" under the user's
            // Personal folder and is created if missing. Both branches clear DFolder_Config to ""
            // and show an error if creation fails.
            if (string.IsNullOrEmpty(SReport.DFolder_Config))
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "S-Report");
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                        SReport.DFolder_Config = path;
                    }
                    catch
                    {
                        SReport.DFolder_Config = "";
                        System.Windows.MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    SReport.DFolder_Config = path;
                }
            }
            else
            {
                if(!Directory.Exists(SReport.DFolder_Config))
                {
                    try
                    {
                        Directory.CreateDirectory(SReport.DFolder_Config);
                    }
                    catch
                    {
                        SReport.DFolder_Config = "";
                        System.Windows.MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            // The stress model's database folder follows the working folder, which can be "" after
            // a failed creation.
            ShiftStressModel.DBDIR = SReport.DFolder_Config;

            LIB_IDF_CATES.Read(LIB_IDF_CATES.IDF_CATES_TBLs);

            LIB_PCF_CATES.Read(LIB_PCF_CATES.PCF_CATES_TBLs);

            // The material and RB tables are read with the license's company value, so they are
            // loaded only after the license check above.
            LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);

            LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company);

            LIB_INSUL_TBL.Read(LIB_INSUL_TBL.DB_INSUL_TBLs);

            EL_PRITERO.GPS = 0.01;

            SPDF.UploadImages();

            if(!MyFunctions.IsMe())
            {
            }


        }
        /// <summary>
        /// Converts the string settings to doubles and booleans on the given SReport; it keeps no
        /// link, so the SReport only reflects the configuration as of the last call.
        /// </summary>
        public void AssingConfigs(SReport _sReport, Config_SReport config_SReport)
        {
            _sReport.STDGap = config_SReport.C2ISO_STDGAP.ToDouble();
            _sReport.IsIgnore_ZEROAndLessGap = config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP.ToBool();
            _sReport.STDMu = config_SReport.C2ISO_STDMU.ToDouble();
            _sReport.IsIgnore_ZEROMu = config_SReport.ISC2ISO_IGNOREZEROMU.ToBool();
            _sReport.STDMuLateral = config_SReport.C2ISO_STDMU_LATERAL.ToDouble();
            _sReport.IsIgnore_ZEROMuLateral = config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL.ToBool();
            _sReport.IsAreaUsedAsKey = config_SReport.CHKAREAUSED.ToBool();
            _sReport.IsPipeSpecUsedAsKey = config_SReport.CHKPIPESPECUSED.ToBool();
        }
    }
}
