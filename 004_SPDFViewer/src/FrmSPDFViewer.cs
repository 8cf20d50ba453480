/*
 * Hosts the main viewer window. The constructor runs a one-time startup sequence: it fills the
 * search box suggestions, checks the published version against the running one and offers a
 * download, and reads the library tables and the saved configuration. It then restores the view
 * toggles from that configuration, sets up the timers and the list database, prepares a working
 * folder and clears old DXF files from it. Loading sPDFs from the menu resets the comparison mode,
 * search filter, folder watchers and pending queues before the first file is selected. The
 * view-option properties write each change to the configuration and add or remove the matching 3D
 * visuals in both viewports.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using RalleTro.Steel;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;               /* Window */
using System.Windows.Media.Media3D;
using System.Windows.Controls;      /* MenuItem */
using System.Xml.Linq;              /* XDocument */
using Microsoft.Win32;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        #region etc
        #region Constructor
        /// <summary>
        /// Order matters here: configuration values read by ReadConfigs are used afterwards for the
        /// menu check states, the north direction and the list database, so those steps must stay
        /// after that call.
        /// </summary>
        public FrmSPDFViewer()
        {
            this.InitializeComponent();
            this.InitializeLayout();

            this.Title = "sPDFViewer (" + SPDF.ThisVer + ")";
            SPDF.MyProgram = MyPrograms.sPDFViewer;

            // Contains filtering means that typing "NPS" offers all three NPS entries (">", "<"
            // and plain), and typing "ED" offers IsChanged, IsLayoutChanged, IsSupportChanged and
            // every DESIGNED and STRESSED entry.
            this.txtSearch.FilterMode = AutoCompleteFilterMode.Contains;
            this.txtSearch.ItemsSource = new string[] {

                "IsChanged",
                "IsLayoutChanged",
                "IsSupportChanged",
                "IsNoMatching",

                "IsSpring",
                "IsNozzle",
                "IsEJoint",

                "FROM:",
                "TO:",

                "PID:",
                "TAG:",
                "STRESSFILE:",
                "ISO:",
                "LINENO:",
                "LINECLASS:",
                "NPS:>",
                "NPS:<",
                "NPS:",
                "DESIGNED:>",
                "DESIGNED:<",
                "DESIGNED:",
                "STRESSED:>",
                "STRESSED:<",
                "STRESSED:",
                "DGNTEMP:>",
                "DGNTEMP:<",
                "DGNTEMP:",
                "DGNPRESS:>",
                "DGNPRESS:<",
                "DGNPRESS:"
            };

            string SoftwareVersion = SPDF.ThisVer.Replace("64-bit", "").Replace("32-bit", "").Replace("V", "");
            double nowVersion = SoftwareVersion.Replace("V", "").ToDouble();
            string WebsiteVersion = "";
            // The website version is returned through the ref argument. If it is not numeric after
            // the "V" is removed, for example when it stays empty, the update prompt below is
            // skipped.
            GetsPDFViewerVerionFromWeb(ref WebsiteVersion);

            // Row colouring has to wait until the grid has built its row containers, so it is
            // hooked to the generator's status change and not applied when the items are set.
            this.grdLoads.ItemContainerGenerator.StatusChanged += new EventHandler(grdLoads_ItemContainerGenerator_StatusChanged);

            string WebsiteVersion_temp = WebsiteVersion.Replace("V", "");
            if (WebsiteVersion_temp.IsNumeric())
            {
                double web_ver = WebsiteVersion_temp.ToDouble();
                if (web_ver > nowVersion)
                {
                    // The user is only asked when the published number is strictly greater than
                    // the running one, so an equal version never prompts.
                    MessageBoxResult r = MessageBox.Show($"Do you want to exit and download the latest version, {WebsiteVersion}?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (r == MessageBoxResult.OK)
                    {
                        MyFunctions.OpenWebForLatestVersionsPDFViewer();
                        // The closing handler is called directly with null sender and arguments
                        // after the download page is opened.
                        Window_Closing(null, null);
                    }
                }
            }

            LIB_IDF_CATES.Read(LIB_IDF_CATES.IDF_CATES_TBLs); // Stress Support 정보 읽어들이기. 라이브러리에 Cate가 존재하면 IDF 대체를 위해 1회 읽어들여서 가져도 있기.
            LIB_PCF_CATES.Read(LIB_PCF_CATES.PCF_CATES_TBLs); // Stress Support 정보 읽어들이기. 라이브러리에 Cate가 존재하면 IDF 대체를 위해 1회 읽어들여서 가져도 있기.

            // The material and RB tables take the licensed company as an argument, unlike the
            // insulation and category tables.
            LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);
            LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company); // RB 정보 읽어들이기.(Matl Cate과 동일하게 MN, LC 각각 1회 읽기)
            LIB_INSUL_TBL.Read(LIB_INSUL_TBL.DB_INSUL_TBLs);

            ReadConfigs();

            // The menu checks are set from the backing fields, not the properties, so this restore
            // step does not call ConfigSave or add or remove any visuals.
            this.mnuView_SGenM.IsChecked = this.isViewSGenM;
            this.mnuView_ISOConnector.IsChecked = this.IsViewISOConnector;
            this.mnuView_Dim.IsChecked = this.isViewDim;
            // The north direction is copied into the creator's shared static value so both windows
            // use the same orientation.
            FrmSPDFCreator.NorthDir = this.NorthDir;

            #region timerforsPDFPendingCheck begin => Config Read 이후에 이루어져야 함!
            this.timerforsPDFPendingCheck = new System.Windows.Threading.DispatcherTimer();
            // The pending-check timer is only created and wired here with a one-second interval.
            // Nothing in this constructor starts it.
            this.timerforsPDFPendingCheck.Interval = TimeSpan.FromSeconds(1);
            this.timerforsPDFPendingCheck.Tick += this.timerforsPDFPendingCheck_Tick;
            #endregion

            #region timerforNodePointer
            this.timerforNodePointer.Tick += this.timerforNodePointer_Tick;
            #endregion

            #region WDFolder Constructions
            // The list database is built with the north direction, the length unit and the
            // computer label from computerName.
            this.sPDFListDB = new SPDFListDB(this.NorthDir, EL_PRITERO.UNIT_L, this.computerName);
            // An empty C2ISODIR at this point falls back to an "sPDFViwer" folder under the user's
            // Documents folder. A configured folder that does not exist is created. Either
            // creation failure leaves C2ISODIR empty and shows an error.
            if (string.IsNullOrEmpty(C2ISODIR))
            {
                string wFolder_ = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "sPDFViwer");
                if (!Directory.Exists(wFolder_))
                {
                    try
                    {
                        Directory.CreateDirectory(wFolder_);
                        C2ISODIR = wFolder_;
                    }
                    catch
                    {
                        C2ISODIR = "";
                        MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    C2ISODIR = wFolder_;
                }
            }
            else
            {
                if (!Directory.Exists(C2ISODIR))
                {
                    try
                    {
                        Directory.CreateDirectory(C2ISODIR);
                    }
                    catch
                    {
                        C2ISODIR = "";
                        MessageBox.Show("Working folder could not be created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            // Every *.DXF file left in the working folder is deleted at startup. Files that cannot
            // be deleted, such as locked ones, are silently kept. The cleanup is skipped entirely
            // when no working folder could be set up.
            if (C2ISODIR != "")
            {
                foreach (var file in Directory.GetFiles(C2ISODIR, "*.DXF").ToList())
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
            #endregion
            EL_PRITERO.GPS = 0.01;

            // SystemEvents.PowerModeChanged is a static event, so this subscription ties the
            // handler to the system session rather than to any one control.
            Microsoft.Win32.SystemEvents.PowerModeChanged += this.OnPowerModeChanged;

            this.grpGARNEMEXSupportLoads.Visibility = Visibility.Collapsed;
            SPDF.UploadImages();
        }
        #endregion
        /// <summary>
        /// On suspend the window is minimized. On resume it is always set to Normal, so a window
        /// that was maximized before suspend comes back in the normal state.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                // 시스템이 대기 상태로 진입할 때 창을 최소화
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                // 시스템 재개 시 창을 원래 상태로 복원
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Rows whose CASE is "MAX" get a light gray background and all others get white. This runs
        /// every time containers are regenerated, for example after the items change. Rows that are
        /// not realized return null from ContainerFromItem and are skipped. Every item must be a
        /// LOADS_TBL, or the foreach cast throws.
        /// </summary>
        private void grdLoads_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (grdLoads.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (LOADS_TBL item in grdLoads.Items)
                {
                    if (item.CASE == "MAX")
                    {
                        var row = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);
                        if (row != null)
                            row.Background = System.Windows.Media.Brushes.LightGray;
                    }
                    else
                    {
                        var row = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);
                        if (row != null)
                            row.Background = System.Windows.Media.Brushes.White;
                    }
                }
            }
        }

        /// <summary>
        /// Separate change-point lists are kept for each comparison source, and each one starts
        /// empty.
        /// </summary>
        public List<CNG_POINT_TBL> CNG_POINT_TBLs_sPDF { get; set; } = new List<CNG_POINT_TBL>();
        public List<CNG_POINT_TBL> CNG_POINT_TBLs_IFC { get; set; } = new List<CNG_POINT_TBL>();
        public List<CNG_POINT_TBL> CNG_POINT_TBLs_NEWvsStress { get; set; } = new List<CNG_POINT_TBL>();
        public List<CNG_POINT_TBL> CNG_POINT_TBLs_NEWvsDesign { get; set; } = new List<CNG_POINT_TBL>();

        /// <summary>
        /// sPDFs holds the loaded files. sPDFs_Corrupted collects files that failed during reading
        /// and is emptied again by ArchiveCurrupedsPDFs.
        /// </summary>
        public System.Collections.Generic.List<SPDF> sPDFs = new System.Collections.Generic.List<SPDF>();
        List<SPDF> sPDFs_IFC = new List<SPDF>();
        public System.Collections.Generic.List<SPDF> sPDFs_Corrupted = new System.Collections.Generic.List<SPDF>();
        /// <summary>
        /// Copies each corrupted file into an ARCHIVE subfolder next to it and leaves the original
        /// in place. The distinct parent folders are found first so each ARCHIVE folder is created
        /// once. An existing copy with the same name is deleted before copying. File errors are not
        /// caught here. An empty list returns early with no message.
        /// </summary>
        public void ArchiveCurrupedsPDFs(List<SPDF> _sPDFs_Corrupted)
        {
            var ParentFolders = _sPDFs_Corrupted.Select(r => Path.GetDirectoryName(r.Path_sPDF)).Distinct();
            if (ParentFolders.Count() == 0) return;
            foreach (var p in ParentFolders)
            {
                string pArchive = Path.Combine(p, "ARCHIVE");
                if (!Directory.Exists(pArchive))
                {
                    Directory.CreateDirectory(pArchive);
                }
            }
            foreach (var r in _sPDFs_Corrupted)
            {
                string w = Path.Combine(Path.Combine(Path.GetDirectoryName(r.Path_sPDF), "ARCHIVE"), r.Name_sPDF);
                if (File.Exists(w)) { File.Delete(w); }
                File.Copy(r.Path_sPDF, w);
            }

            string ss = "Following sPDFs seem corrupted.\r\nSo, they have been copied to [ARCHIVE] subfolder of the file's location.";

            // The message lists the file names in alphabetical order, one per line.
            ss += "\r\n" + string.Join("\r\n", _sPDFs_Corrupted.Select(r => r.Name_sPDF).OrderBy(r => r));
            MessageBox.Show(ss, "Wanring", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            // The list is cleared after reporting. When the caller passes its own sPDFs_Corrupted,
            // as the menu handler does, that shared list is emptied.
            _sPDFs_Corrupted.Clear();
        }
        /// <summary>
        /// Opens a multi-select dialog for .spdf files and hands the chosen paths, together with
        /// the sPDFs and sPDFs_Corrupted lists, to the reading dialog. All the view resets below
        /// run whether or not the user confirmed the file dialog.
        /// </summary>
        private void MnuSelectsPDFs_Click(object sender, RoutedEventArgs e)
        {
            CII_COOR_TBL.ShiftReset();

            string DfltDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "sPDF Files (*.spdf)|*.spdf";
            openFileDialog.Multiselect = true;
            if (this.sPDFs.Count() > 0)
            {
                // The dialog starts in the folder of the first loaded file, or in Documents when
                // nothing is loaded yet.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(this.sPDFs.First().Path_sPDF).ReturnDefaultFolderifNotExists();
            }
            else
            {
                openFileDialog.InitialDirectory = DfltDir;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                this.sPDFs_Corrupted.Clear();
                var FrmReadingsPDFs = new FrmReadingsPDFs(this.NorthDir, EL_PRITERO.UNIT_L, this.sPDFs, this.sPDFs_Corrupted, openFileDialog.FileNames.ToList());
                FrmReadingsPDFs.Owner = this;
                FrmReadingsPDFs.ShowDialog();

                // The corrupted list is checked only after the modal reading dialog has closed, so
                // any archiving happens once per selection.
                if (this.sPDFs_Corrupted.Count() > 0)
                {
                    this.ArchiveCurrupedsPDFs(this.sPDFs_Corrupted);
                }
            }

            // Loading new files always returns to the plain design-versus-stress mode. The
            // comparison menus, the old-and-new option and the database menu are disabled until
            // the relevant data is loaded again.
            EL_PRITERO.GSTD = GSTDs.ANSI;
            this.mnuDB.IsEnabled = false;
            this.mnuView_IncludeOld.IsChecked = false;
            this.IsIncludeOldnNew = false;
            this.sPDFViewMode = sPDFViewModes.DesignVSStress;
            this.mnuView_IncludeOld.IsEnabled = false;

            this.mnuView_DesignvsStress.IsEnabled = false;
            this.mnuView_DesignvsDesign.IsEnabled = false;
            this.mnuView_StressvsStress.IsEnabled = false;

            this.ResetforIFCsPDFs();
            this.txtSearch.Text = "";
            // The search filter handler is called directly with null arguments after the text is
            // cleared, so the filter is re-applied with an empty query.
            TxtSearch_KeyDown(null, null); // 검색 필터 Reset

            // All three watchers are disposed together, but only when the first one exists.
            if (this.watcher1_sPDF != null)
            {
                this.watcher1_Dispose();
                this.watcher2_Dispose();
                this.watcher3_Dispose();
            }

            // The three pending queues and their counter are reset together so that no update
            // queued for the previous set of files is processed against the new one.
            this.sPDFs_Pending1.Clear();
            this.sPDFs_Pending2.Clear();
            this.sPDFs_Pending3.Clear();
            this.pending_spdf_count = 0;
            this.sPDFListDB.NotUsed();

            this.UpdateCompanynNorthDirnETC(this.sPDFs);

            // For one specific licensed project, stressed files of selected line classes get their
            // view box rebuilt by UpdateVBoxforsPDFsof_SELTATOR_FRP.
            if (MyLicense.Company == Companies.EVNODOR && MyLicense.PRJ_NAME == "EVNODOR_COSMOS")
            {
                // 12" C1H, C2H, C3H를 FRP로 강제 처리
                this.UpdateVBoxforsPDFsof_SELTATOR_FRP();
            }

            // Setting SelectedIndex to 0 raises the list's selection change whenever the index
            // differs from the current one. With no files loaded, the method returns before that.
            if (this.sPDFs.Count == 0) return;
            this.lstsPDFs.SelectedIndex = 0;
        }

        /// <summary>
        /// Only stressed sPDFs whose LINE_CLASS is one of the six listed classes are processed.
        /// Each gets a fresh SReport built from its attributes. Its VBox is replaced with the
        /// report's bounds only when Process reports an intersection. Otherwise the report is still
        /// replaced, but the old VBox is kept.
        /// </summary>
        private void UpdateVBoxforsPDFsof_SELTATOR_FRP()
        {
            List<string> FRP_Line_Classes = new List<string>() { "C1H", "C2H", "C3H", "C1L", "C2L", "K1" };
            var sPDFs_FRPs = this.sPDFs.Where(r => r.IsStressed && FRP_Line_Classes.Contains(r.LINE_CLASS)).ToList();
            if (sPDFs_FRPs.Count() > 0)
            {
                foreach (var r in sPDFs_FRPs)
                {
                    string matName = ""; string serfImpr = ""; string Temperature = "";
                    string corrdstedDir = ""; bool isTwoTemp = false;
                    bool isSCBH = false; bool isVSTR = false; bool isCOIL = false;
                    r.GetAttributsforsPDFViewer(ref matName, ref serfImpr, ref corrdstedDir, ref Temperature, ref isTwoTemp, ref isSCBH, ref isVSTR);

                    r.sReport = new SReport(r.NorthDir);
                    bool isInterSect = false;
                    // Process returns its intersection result through the ref flag. The file is
                    // skipped below when that flag stays false.
                    r.sReport.Process(corrdstedDir, r.Name_sPDF2, r.FILE_ID, ref isInterSect, false);
                    r.sReport.NODES_Continued = r.NODES_Continued;
                    if (isInterSect == false) continue;
                    var CII_COOR_TBLs_ = r.sReport.CII_COOR_TBLs;

                    // The new box takes the current north direction and the report's east, north
                    // and elevation limits in pairs.
                    r.VBox = new VBOX(NorthDir, r.sReport.VBox.EAST1, r.sReport.VBox.EAST2, r.sReport.VBox.NORTH1, r.sReport.VBox.NORTH2, r.sReport.VBox.EL1, r.sReport.VBox.EL2);
                }
            }
        }
        #endregion

        #region title, updateTitle, SetStatusBar();
        /// <summary>
        /// The title is rebuilt from scratch each time, so repeated calls never stack suffixes. The
        /// final else covers DesignVSStress and any other mode. The working folder is appended only
        /// when the list database has a non-empty folder path.
        /// </summary>
        private void updateTitle()
        {
            this.Title = "sPDFViewer (" + SPDF.ThisVer + ")";
            if (this.sPDFViewMode == sPDFViewModes.StressVSIFC) this.Title += "; Comparion Mode: IFC vs. Stress";
            else if (this.sPDFViewMode == sPDFViewModes.DesignVSDesign) this.Title += "; Comparion Mode: 3D CAD vs. 3D CAD Model";
            else if (this.sPDFViewMode == sPDFViewModes.StressVSStress) this.Title += "; Comparion Mode: Stress vs. Stress Model";
            else if (this.sPDFViewMode == sPDFViewModes.StressVSNEW) this.Title += "; Comparion Mode: Brand New sPDF vs. Stress";
            else if (this.sPDFViewMode == sPDFViewModes.DesignVSNEW) this.Title += "; Comparion Mode: Brand New sPDF vs. 3D CAD";
            else this.Title += "; Comparion Mode: Stress vs. 3D Model";

            if (this.sPDFListDB != null && this.sPDFListDB.DBFolderPath != "")
                this.Title += $"; Workding Folder: [{this.sPDFListDB.DBFolderPath}]";
        }
        #endregion

        #region RECENTFOLDER_DATE_TBLs : 최근 열었던 폴더 기억시기 위함.
        public List<RECENTFOLDER_DATE_TBL> RECENTFOLDER_DATE_TBLs = new List<RECENTFOLDER_DATE_TBL>();
        #endregion
        #region WFolder
        public string WFolder { get; set; } = "";
        #endregion
        private MeshNodePointer3D meshNodePointer3D { get; set; }
        private SPDFSearch sPDFSearch = new SPDFSearch();

        /// <summary>
        /// The node-pointer timer ticks every 500 ms. Its Tick handler is attached in the
        /// constructor.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerforNodePointer { get; set; } = new System.Windows.Threading.DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(500),
        };

        // ArrangesPDF
        private int pending_spdf_count = 0;
        private bool isPendingsPDFUpdateInprogress = false;

        /// <summary>
        /// Three separate pending queues, with a shared counter and an in-progress flag, are all
        /// reset together when new files are selected.
        /// </summary>
        private List<SPDF_PENDING> sPDFs_Pending1 { get; set; } = new List<SPDF_PENDING>();
        private List<SPDF_PENDING> sPDFs_Pending2 { get; set; } = new List<SPDF_PENDING>();
        private List<SPDF_PENDING> sPDFs_Pending3 { get; set; } = new List<SPDF_PENDING>();
        List<CONN_PRITERO> cONN_3DMs = new List<CONN_PRITERO>();
        private List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        private List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        private List<DIM_3D> dIM_3Ds = new List<DIM_3D>();
        private List<SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        private List<DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        private List<RESTNOTE_3D> rESTNOTE_3Ds = new List<RESTNOTE_3D>();
        private List<ELNOTE_3D> eLNOTE_3Ds = new List<ELNOTE_3D>();
        #region jOBNAME
        private string jOBNAME { get; set; } = "";
        #endregion
        #region viewOptions
        private ViewOptions viewOptions = new ViewOptions();
        #endregion
        #region C2ISODIR
        public string C2ISODIR = "";
        #endregion
        #region REST_MAPP_TBLs : Cate Support MApping Informations
        public List<REST_MAPP_TBL> REST_MAPP_TBLs { get; set; } = new List<REST_MAPP_TBL>();
        #endregion

        #region USER_REST_TBLs
        public List<USER_REST_TBL> USER_REST_TBLs { get; set; } = new List<USER_REST_TBL>(); // 사용자 window->DataRepository 데이터 읽어들이기.  window->DataRepository 파일은 sPDF 파일을 읽어들이기 직전, 이 USER_REST_TBLs 변수로 데이터를 저장해줌. sPDF Reading 후에는 지워줌
        #endregion

        #region View
        #region ViewOptions : SGenM
        /// <summary>
        /// Setting this property always saves the value first. When an SGenM model exists, its
        /// element and support visuals are then added to the sort viewport or removed from both
        /// viewports.
        /// </summary>
        private bool isViewSGenM = true;
        public bool IsViewSGenM
        {
            get => this.isViewSGenM;

            set
            {
                this.isViewSGenM = value;

                // Config Save
                this.ConfigSave("isViewSGenM".ToUpper(), this.isViewSGenM.ToString());
                if (this.sGenM != null)
                {
                    if (this.isViewSGenM)
                    {
                        // Exceptions while adding are swallowed, which covers cases such as a
                        // visual that already has a parent. Any visuals added before the failure
                        // stay in the viewport.
                        try
                        {
                            foreach (var EL in this.sGenM.EL_3DMs)
                            {
                                this.SortViewPort.Children.Add(EL.L3D);
                            }
                            foreach (var SUPP in this.sGenM.SUPP_3DMs)
                            {
                                foreach (var L3D in SUPP.L3Ds)
                                {
                                    this.SortViewPort.Children.Add(L3D);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Removal is applied to both viewports because a visual may sit in either
                        // one. Removing a visual that is not present does nothing.
                        foreach (var EL in this.sGenM.EL_3DMs)
                        {
                            this.MainViewPort.Children.Remove(EL.L3D);
                            this.SortViewPort.Children.Remove(EL.L3D);
                        }
                        foreach (var SUPP in this.sGenM.SUPP_3DMs)
                        {
                            foreach (var L3D in SUPP.L3Ds)
                            {
                                this.MainViewPort.Children.Remove(L3D);
                                this.SortViewPort.Children.Remove(L3D);
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region ViewOptions : OverwrappedELsOnly
        /// <summary>
        /// This option is only stored in the configuration. Its setter changes nothing in the
        /// viewports.
        /// </summary>
        private bool isViewOverwrappedELsOnly = true;
        public bool IsViewOverwrappedELsOnly
        {
            get => this.isViewOverwrappedELsOnly;

            set
            {
                this.isViewOverwrappedELsOnly = value;

                // Config Save
                this.ConfigSave("isViewOverwrappedELsOnly".ToUpper(), this.isViewOverwrappedELsOnly.ToString());
            }
        }

        #endregion
        #region ViewOptions : IsViewISOConnector
        /// <summary>
        /// Turning this on redraws the connectors through Show_Connectors_sReport. Turning it off
        /// removes every connector visual in cONN_3DMs from both viewports.
        /// </summary>
        private bool isViewISOConnector = true;
        public bool IsViewISOConnector
        {
            get => this.isViewISOConnector;
            set
            {
                this.isViewISOConnector = value;

                // Config Save
                this.ConfigSave("isViewISOConnector".ToUpper(), this.isViewISOConnector.ToString());

                if (this.isViewISOConnector)
                {
                    this.Show_Connectors_sReport();
                }
                else
                {
                    foreach (var Conn in this.cONN_3DMs)
                    {
                        this.MainViewPort.Children.Remove(Conn.V3D);
                        this.SortViewPort.Children.Remove(Conn.V3D);
                    }
                }
            }
        }
        #endregion
        private bool isViewDim = true;
        #region ViewOptions : Dim
        /// <summary>
        /// Both the dimension visuals and their text visuals (T_V3Ds) are toggled together. When
        /// dIM_3D is null, only the configuration is saved.
        /// </summary>
        public bool IsViewDim
        {
            get => this.isViewDim;

            set
            {
                this.isViewDim = value;

                // Config Save
                this.ConfigSave("isViewDim".ToUpper(), this.isViewDim.ToString());

                if (this.isViewDim == false)
                {
                    if (this.dIM_3D != null)
                    {
                        foreach (var item in this.dIM_3D.V3Ds)
                        {
                            this.MainViewPort.Children.Remove(item);
                            this.SortViewPort.Children.Remove(item);
                        }

                        foreach (var item in this.dIM_3D.T_V3Ds)
                        {
                            this.MainViewPort.Children.Remove(item);
                            this.SortViewPort.Children.Remove(item);
                        }
                    }
                }
                else
                {
                    if (this.dIM_3D != null)
                    {
                        foreach (var item in this.dIM_3D.V3Ds)
                        {
                            this.SortViewPort.Children.Add(item);
                        }

                        foreach (var item in this.dIM_3D.T_V3Ds)
                        {
                            this.SortViewPort.Children.Add(item);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region computerName
        /// <summary>
        /// For one specific user account, this returns one of two fixed labels, chosen by whether
        /// the entry assembly's path contains a marker string. For any other account it returns the
        /// machine name. The value is passed to the list database in the constructor.
        /// </summary>
        private string computerName
        {
            get
            {
                if (Environment.UserName == "devuser")
                {
                    if (System.Reflection.Assembly.GetEntryAssembly().Location.InStr("DEVPC") > 0)
                        return "DEVPC-1";
                    else
                        return "DEVPC-2";
                }
                else
                {
                    return Environment.MachineName;
                }
            }
        }

        /// <summary>
        /// True only when the list database exists and has a non-empty folder path, meaning the
        /// files come from a watched folder rather than from a manual selection.
        /// </summary>
        public bool IssPDFsFromFolder
        {
            get
            {
                if (this.sPDFListDB != null && this.sPDFListDB.DBFolderPath != "")
                    return true;
                else
                    return false;
            }
        }
        #endregion
        public bool IsIncludeOldnNew { get; set; } = false;
        #region NorthDir
        /// <summary>
        /// The north direction lives in a shared static value, so this property and the creator
        /// window always read the same setting.
        /// </summary>
        public string NorthDir => EL_PRITERO.NorthDir;
        #endregion
        public List<StrSteel> strSteels = new List<StrSteel>();
        private List<SteelMember3D> colBEAM_3Ds = new List<SteelMember3D>();

        #region ModuleDefineTables
        public List<ModuleDefineTable> ModuleDefineTables { get; set; } = new List<ModuleDefineTable>();
        #endregion

        #region ModuleBreakOption
        public int ModuleBreakOption
        {
            get => 1;
            set
            {
                // Config Save
                this.ConfigSave("MODULEBREAKOPTION", this.ModuleBreakOption.ToString());
            }
        }
        #endregion

        #region Path_ModuleTable
        private string path_ModuleTable = "";
        /// <summary>
        /// The path is read lazily from the PATH_MODULETABLE configuration key. While the stored
        /// value stays empty, every get reads the configuration again.
        /// </summary>
        public string Path_ModuleTable
        {
            get
            {
                if (path_ModuleTable == "")
                {
                    this.ConfigRead("PATH_MODULETABLE", ref path_ModuleTable);
                }
                return path_ModuleTable;
            }
            set
            {
                this.path_ModuleTable = value;

                // Config Save
                this.ConfigSave("PATH_MODULETABLE", this.path_ModuleTable);
            }
        }
        #endregion
        #region Path_SteelTable
        private string path_SteelTable = "";
        /// <summary>
        /// This works like Path_ModuleTable but under the PATH_COLUMNTABLE key, with the same
        /// re-read on every get while the path is empty.
        /// </summary>
        public string Path_SteelTable
        {
            get
            {
                if (path_SteelTable == "")
                {
                    this.ConfigRead("PATH_COLUMNTABLE", ref path_SteelTable);
                }
                return path_SteelTable;
            }

            set
            {
                this.path_SteelTable = value;

                // Config Save
                this.ConfigSave("PATH_COLUMNTABLE", this.path_SteelTable);
            }
        }
        #endregion

        #region nODEs_Overwrapped
        private List<int> nODEs_Overwrapped = new List<int>();
        #endregion
        #region lastFile, LastReadTime
        private DateTime lastReadTime = DateTime.MinValue;
        private string lastReadFile = "";
        #endregion
        #region isChangefromThis;
        public bool IsChangefromThis { get; set; } = false;
        #endregion

        private bool isExtendedVBoxforIFC { get; set; } = false;
        private bool isExtendedVBoxforNEW { get; set; } = false;
        private DateTime mouseclickstartTime = DateTime.MinValue;

        #region cmfrozenbyTime
        private DateTime cmfrozenbyTime = DateTime.MinValue;

        #endregion
        #region IsWritePermit
        public bool IsWritePermit { get; set; } = false;
        #endregion

        public bool IsSearchTextFocused = false;
    }
}
