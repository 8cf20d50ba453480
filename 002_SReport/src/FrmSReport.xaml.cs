/*
 * Main report window: the constructor wires the background worker and grid events, loads
 * configuration, builds the report engine and applies settings to it, then checks the license and
 * offers a newer version when the web reports one. It then ensures a working folder, points the
 * stress model database folder at it, reads the category, material, RB and insulation libraries,
 * and deploys templates. SGenUserDB opens an OLE DB connection on first use and caches it. The
 * remaining fields hold shared state for report runs, file watching, list sorting, steel, review
 * and restraint tables.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using SPDFViewer;
using RalleTro.Tools;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Tools = RalleTro.Tools;


namespace S_Report
{
    /// <summary>
    /// FrmSReport.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReport : Window
    {
        private FrmSReportPlotView frmSReportPlotView;

        private FrmSPDFCreator frmSPDFCreator;

        public Tools.SReport sReport;

        private const int A3_WIDTH = 1224; private const int A3_HEIGHT = 792;

        public SPDF PresPDF { get; set; } = null;
        string sOURCE_TYPE { get; set; } = "PCF";

        public Config_SReport config_SReport;

        public PrjSpecDB_SReport prjSpecDB_SReport;

        private OleDbConnection sGenUserDB;
        /// <summary>
        /// Lazily opens and caches the connection; callers must handle null, which is returned when
        /// the database file is absent or opening throws.
        /// </summary>
        public OleDbConnection SGenUserDB
        {
            get
            {
                // A missing file clears the cached reference too, so a later call with the file
                // present opens a fresh connection.
                if (!File.Exists(config_SReport.SGENUSERDB_PATH)) { this.sGenUserDB = null; return this.sGenUserDB; }

                // Only an open cached connection is reused; any other state falls through and a
                // new one is built.
                if (this.sGenUserDB != null && this.sGenUserDB.State == System.Data.ConnectionState.Open) return this.sGenUserDB;

                // The ACE OLE DB provider with the configured file path as the data source.
                string path_connectionstring = $@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + config_SReport.SGENUSERDB_PATH;
                try
                {
                    this.sGenUserDB = new OleDbConnection();
                    this.sGenUserDB.ConnectionString = path_connectionstring; this.sGenUserDB.Open();
                }
                catch (Exception) { this.sGenUserDB = null; }
                finally { }

                return this.sGenUserDB;
            }
        }

        private FrmLicense_SReport frmLicense_SReport;
        private MyLicense License_SReport;


        #region Properties
        /// <summary>
        /// CMBNORTH of 0 gives "-X"; every other value, such as 1, gives "-Z".
        /// </summary>
        public string NorthDir
        {
            get
            {
                if (config_SReport.CMBNORTH.ToInt32() == 0) return "-X"; else return "-Z";
            }
        }

        public string ErrMsg = "";
        List<SPDF> sPDFs = new List<SPDF>();

        #endregion

        /// <summary>
        /// A non-empty path_license replaces the configured license path before the license check
        /// reads it; an empty string keeps the configured one.
        /// </summary>
        public FrmSReport(string path_license)
        {
            InitializeComponent();

            // The handlers are attached once here, so each later run of the worker reuses them.
            bworker.WorkerReportsProgress = true; bworker.WorkerSupportsCancellation = true;
            bworker.DoWork += new System.ComponentModel.DoWorkEventHandler(bworker_DoWork);
            bworker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bworker_ProgressChanged);
            bworker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bworker_RunWorkerCompleted);

            grdLoads.ItemContainerGenerator.StatusChanged += new EventHandler(grdLoads_ItemContainerGenerator_StatusChanged);

            // The first read supplies CUSTOMCONFIG; when it names anything other than "[DEFAULT]",
            // that configuration is read next.
            config_SReport = new Config_SReport(this);
            config_SReport.ConfigsRead();
            if (config_SReport.CUSTOMCONFIG != "[DEFAULT]")
            {
                config_SReport.ConfigsRead(config_SReport.CUSTOMCONFIG);
            }
            // NorthDir reads CMBNORTH, so the engine must be built after the configuration reads.
            sReport = new Tools.SReport(NorthDir);
            AssingConfigs(sReport, config_SReport);

            UpdateTitle();

            if (path_license != "")
            {
                config_SReport.LICENSE_PATH = path_license;
            }

            this.License_SReport = new MyLicense(MyPrograms.SReport);
            this.frmLicense_SReport = new FrmLicense_SReport(License_SReport, config_SReport, sReport);
            string path_licensefile = config_SReport.LICENSE_PATH;
            // Only a Valid status stores the path the check returns through ref and goes on to the
            // version check.
            if (License_SReport.CheckPGMStatus_Velvania1393694(Tools.SReport.ThisVer, ref path_licensefile) == LicenseStatuses.Valid)
            {
                config_SReport.LICENSE_PATH = path_licensefile;

                string version_sreport = "";
                frmLicense_SReport.GetSReportVerionFromWeb(ref version_sreport);
                // Example: web "V1.3" and local "V1.2" give 1.3 and 1.2, so the prompt appears; a
                // local value of 0 never prompts.
                if (version_sreport.Replace("V", "").IsNumeric())
                {
                    // The 64-bit and 32-bit suffixes are stripped so only the numeric part remains
                    // for conversion.
                    string ver_sreport = Tools.SReport.ThisVer.Replace("64-bit", "").Replace("32-bit", "");
                    double sreport_local_ver = ver_sreport.Replace("V", "").ToDouble();
                    double sreport_web_ver = version_sreport.Replace("V", "").ToDouble();
                    if (sreport_web_ver > sreport_local_ver && sreport_local_ver != 0)
                    {
                        string msg = $@"Do you want to exit and download the latest version, {version_sreport}?";
                        MessageBoxResult result = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (result == MessageBoxResult.OK)
                        {
                            MyFunctions.OpenWebForLatestVersionSReport();
                            // The rest of the constructor still runs after Close is called.
                            this.Close();
                        }
                    }
                }
            }

            // Repeated after the license check, which may have changed the license path.
            UpdateTitle();

            // With no working folder configured, Documents\S-Report is used and created if needed;
            // a creation failure resets the folder to "" and shows an error.
            if (string.IsNullOrEmpty(Tools.SReport.DFolder_Config))
            {
                string wkFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "S-Report");
                if (!Directory.Exists(wkFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(wkFolder);
                        Tools.SReport.DFolder_Config = wkFolder;
                    }
                    catch { Tools.SReport.DFolder_Config = ""; MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
                }
                else
                {
                    Tools.SReport.DFolder_Config = wkFolder;
                }
            }
            else
            {
                // A configured folder that no longer exists is recreated; on failure it is reset
                // to "".
                if (!Directory.Exists(Tools.SReport.DFolder_Config))
                {
                    try
                    {
                        Directory.CreateDirectory(Tools.SReport.DFolder_Config);
                    }
                    catch { Tools.SReport.DFolder_Config = ""; MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
                }
            }

            // The stress model database folder follows the working folder, including "" after a
            // failure.
            Tools.ShiftStressModel.DBDIR = Tools.SReport.DFolder_Config;

            Tools.LIB_IDF_CATES.Read(Tools.LIB_IDF_CATES.IDF_CATES_TBLs);
            Tools.LIB_PCF_CATES.Read(Tools.LIB_PCF_CATES.PCF_CATES_TBLs);

            // Material and RB tables are read with the company from the license, so they must come
            // after the license check.
            Tools.LIB_MATL_TBL.Read(Tools.LIB_MATL_TBL.DB_MATL_TBLs, Tools.MyLicense.Company);
            Tools.LIB_RB_TBL.Read(Tools.LIB_RB_TBL.DB_RB_TBLs, Tools.MyLicense.Company);
            Tools.LIB_INSUL_TBL.Read(Tools.LIB_INSUL_TBL.DB_INSUL_TBLs);

            EL_PRITERO.GPS = 0.01;

            SPDF.UploadImages();

            if (!Tools.MyFunctions.IsMe())
            {
            }

            TemplateFileDeployer.DeployToMyDocuments(true);
            CopyDummyCalcTemplate();
        }

        /// <summary>
        /// Copies the gap and friction settings, including their ignore-zero switches, and the area
        /// and pipe spec key switches into the report engine, and its north direction to
        /// EL_PRITERO, from which the coordinate and load rows turn X/Z into north and east.
        /// </summary>
        public void AssingConfigs(Tools.SReport _sReport, Config_SReport config_SReport)
        {
            EL_PRITERO.NorthDir = _sReport.NorthDir;
            _sReport.STDGap = config_SReport.C2ISO_STDGAP.ToDouble();
            _sReport.IsIgnore_ZEROAndLessGap = config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP.ToBool();
            _sReport.STDMu = config_SReport.C2ISO_STDMU.ToDouble();
            _sReport.IsIgnore_ZEROMu = config_SReport.ISC2ISO_IGNOREZEROMU.ToBool();
            _sReport.STDMuLateral = config_SReport.C2ISO_STDMU_LATERAL.ToDouble();
            _sReport.IsIgnore_ZEROMuLateral = config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL.ToBool();
            _sReport.IsAreaUsedAsKey = config_SReport.CHKAREAUSED.ToBool();
            _sReport.IsPipeSpecUsedAsKey = config_SReport.CHKPIPESPECUSED.ToBool();
        }

        /// <summary>
        /// Marks that the loaded sPDF has changes.
        /// </summary>
        public bool IssPDFChanged { get; set; } = false;

        /// <summary>
        /// Read from the configuration on each access, so a changed setting takes effect without a
        /// restart.
        /// </summary>
        public bool IsUpdateElementswithMulitpleLineNos { get {
                return config_SReport.ISUPDATEMUTIPLELINENOS.ToBool(); } }

        #region StressReport
        /// <summary>
        /// Run mode used until another is assigned.
        /// </summary>
        public Tools.SReportRunModes SReportRunMode { get; set; } = Tools.SReportRunModes.UpgradeWithC2Report;

        /// <summary>
        /// Created at field initialisation so the constructor can configure it and attach its
        /// handlers.
        /// </summary>
        BackgroundWorker bworker = new System.ComponentModel.BackgroundWorker();
        DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Text lines shared across the stress report steps.
        /// </summary>
        List<string> textlines = new List<string>();

        /// <summary>
        /// Isogen progress state, starting at None.
        /// </summary>
        IsogenStatus isogenStatus = IsogenStatus.None;

        public List<REST_MAPP_TBL> REST_MAPP_TBLs { get; set; } = new List<REST_MAPP_TBL>();
        /// <summary>
        /// C2 spreadsheet report, null until one is opened.
        /// </summary>
        DocumentFormat.OpenXml.Packaging.SpreadsheetDocument C2SpreadsheetReport { get; set; } = null;

        #endregion

        #region lstEL

        /// <summary>
        /// Header and direction of the last sort, so a repeated click on the same header can
        /// reverse the order; the first sort is ascending.
        /// </summary>
        private GridViewColumnHeader lstEL_lastHeaderClicked = null;
        private ListSortDirection lstEL_lastDirection = ListSortDirection.Ascending;

        #endregion

        #region FileWatcher

        /// <summary>
        /// Paths of the files under watch.
        /// </summary>
        List<string> watchedFiles = new List<string>();

        /// <summary>
        /// Watchers for C2ISO and sPDF files, exposed publicly so other code can reach them.
        /// </summary>
        public FileSystemWatcher Watcher_C2ISO;
        public FileSystemWatcher Watcher_sPDF;

        #endregion

        private Button cmdMarkUpAddAllData;

        /// <summary>
        /// These lists start empty, never null, so code can add to them right after construction.
        /// </summary>
        public List<StrSteel> StrSteels = new List<StrSteel>();

        public List<CNG_SPDF_TBL> CNG_REVIEW_TBLs = new List<CNG_SPDF_TBL>();

        public List<USER_REST_TBL> USER_REST_TBLs = new List<USER_REST_TBL>();

        List<TowerDefineTable> TowerDefineTables = new List<TowerDefineTable>();


        #region C2_TO_SGEN_AUTOMATE

        #endregion


    }
}
