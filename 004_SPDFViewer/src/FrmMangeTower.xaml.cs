/*
 * Runs a WPF window for reviewing tower and tank piping against tower definition tables. Once the
 * window has rendered, it awaits ReadSGenMBoundary over every package with progress feedback and
 * loads the definition tables from an Excel file if one exists. It then fills a sorted combo box
 * and selects the packages for its first entry. Each table's X and Z limits can become four
 * HelixToolkit cutting planes that clip the 3D view to that plan box. DataProcessAsync builds
 * SGenM results on a background task for selected packages that lack a stress report, then passes
 * them to the main window's report step. Power suspend minimizes the window and resume restores
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using RalleTro;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Dsafa.WpfColorPicker;
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls;
using System.Security.Cryptography;
using RalleTro.Steel;
using Microsoft.Win32;
using System.Diagnostics;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultTarget;
        /// <summary>
        /// Full package list handed in by the constructor; SelsPDFs holds the subset picked for the
        /// current tower definition table.
        /// </summary>
        public List<SPDF> sPDFs;
        private SReport sReport_Tower { get; set; }
        public SReport sReport_TEXT_RELO;

        DIM_3D dIM_3D;
        public List<SPDF> SelsPDFs { get; set; } = new List<SPDF>();
        public List<LOADS_VG_TBL> LOADS_VG_TBLs = new List<LOADS_VG_TBL>();
        public List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        public List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();
        List<SUPP_PRITERO> SUPP_3DMs_forSGenM = new List<SUPP_PRITERO>();
        string path_sPDF { get; set; } = "";
        bool isViewC2ISO = false;
        public string FUNITS2 => "kN";
        public int DisplayOpt => 11;

        /// <summary>
        /// Default north direction passed to TowerDefineTable.ImportExcel when the definition
        /// tables are read.
        /// </summary>
        public string NorthDir { get; set; } = "-X";
        public int ModuleBreakOption { get; set; } = 1;
        /// <summary>
        /// Filled by ImportExcel and bound, sorted by Name, to cmbPlotGroup; empty when no
        /// definition file exists.
        /// </summary>
        public List<TowerDefineTable> TowerDefineTables { get; set; } = new List<TowerDefineTable>();
        public SPDF sPDF { get; set; }
        public string Path_ModuleTable { get; set; }
        public string Path_SteelTable { get; set; }
        private TowerDefineTable towerDefineTable { get; set; }
        public List<RalleTro.Steel.StrSteel> strColumns = new List<RalleTro.Steel.StrSteel>();
        private List<DIM_3D> tBEAMDIM_3Ds = new List<DIM_3D>();
        private List<LINENO_3D> lINENO_3Ds = new List<LINENO_3D>();
        private List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        private List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        private List<DIM_3D> dIM_3Ds = new List<DIM_3D>();
        private List<SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        private List<DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        private List<RESTNOTE_3D> rESTNOTE_3Ds = new List<RESTNOTE_3D>();
        private List<ELNOTE_3D> eLNOTE_3Ds = new List<ELNOTE_3D>();
        private ViewOptions viewOptions = new RalleTro.Extensions.ViewOptions();
        private List<Level> levels { get; set; } = new List<Level>();
        private List<VSection> vSections = new List<VSection>();
        public FrmSPDFViewer frmSPDFViewer { get; set; }
        private CuttingPlaneGroup cutGroup { get; set; }

        private DateTime mouseclickstartTime = DateTime.MinValue;
        private DateTime cmfrozenbyTime = DateTime.MinValue;
        /// <summary>
        /// Stores the package list and hooks two handlers: one for grdLoads row container
        /// generation and one for the static system power event.
        /// </summary>
        public FrmMangeTower(List<SPDF> _sPDFs)
        {
            InitializeComponent();
            sPDFs = _sPDFs;
            grdLoads.ItemContainerGenerator.StatusChanged += grdLoads_ItemContainerGenerator_StatusChanged;
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;

        }
        /// <summary>
        /// Only Suspend and Resume are handled, and any other power mode leaves the window as it
        /// is. Resume always sets Normal, so a window that was maximized before suspend comes back
        /// at normal size.
        /// </summary>
        void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// The group is returned with only its four planes and no children, so it clips nothing
        /// until visuals are added to it.
        /// </summary>
        private CuttingPlaneGroup GetCuttingPlaneGroup(TowerDefineTable towerDefineTable)
        {
            var cuttingPlaneGroup = new CuttingPlaneGroup();
            // Four clipping planes bound the view to the tower's plan box: X between X9_1 and
            // X9_2, Z between Z9_1 and Z9_2. Each normal points inward, into the kept region.
            // Table values are in model length units and are multiplied by EL_PRITERO.GPS to reach
            // scene coordinates. For example, with X9_1 = 10 and GPS = 2, the plane sits at x =
            // 20.
            cuttingPlaneGroup.CuttingPlanes.Add(new HelixToolkit.Wpf.Plane3D() { Position = new Point3D((towerDefineTable.X9_1) * EL_PRITERO.GPS, 0.0, 0.0), Normal = new Vector3D(1, 0, 0) });
            cuttingPlaneGroup.CuttingPlanes.Add(new HelixToolkit.Wpf.Plane3D() { Position = new Point3D((towerDefineTable.X9_2) * EL_PRITERO.GPS, 0.0, 0.0), Normal = new Vector3D(-1, 0, 0) });
            cuttingPlaneGroup.CuttingPlanes.Add(new HelixToolkit.Wpf.Plane3D() { Position = new Point3D(0, 0.0, (towerDefineTable.Z9_1) * EL_PRITERO.GPS), Normal = new Vector3D(0, 0, 1) });
            cuttingPlaneGroup.CuttingPlanes.Add(new HelixToolkit.Wpf.Plane3D() { Position = new Point3D(0, 0.0, (towerDefineTable.Z9_2) * EL_PRITERO.GPS), Normal = new Vector3D(0, 0, -1) });
            return cuttingPlaneGroup;
        }
        /// <summary>
        /// Async void event handler, so it returns to WPF at the first await while the rest of the
        /// load continues on the UI thread afterwards. The order is: reset, read package
        /// coordinates, import tables, bind the combo box, then build the displacement grid.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            // Every list, selection and the viewport are emptied first, so the load starts from a
            // clean, empty state.
            MainViewPort.Children.Clear();
            EL_3DMs.Clear();
            SUPP_3DMs.Clear();
            chkConnectedOnly.IsChecked = false;
            TowerDefineTables.Clear();
            towerDefineTable = null;
            SelsPDFs.Clear();
            grpsPDFs.Header = "Latest sPDFs";
            lstsPDFs.ItemsSource = null;

            ViewOptions.TxtGPS = 1;
            ViewOptions.SupGPS = 1;

            grpforPlan.Visibility = Visibility.Visible;
            this.Title = "Tower/Tank Piping Review";

            // Progress<T> is created here on the UI thread, so ReportProgress callbacks run there.
            // The handler is detached after the await and the bar is reset to 0, so later reports
            // through this instance no longer move it.
            var progress = new Progress<ProgressReportModel>();
            lblStatus.Text = "Reading ISOs for coordinates.";
            progress.ProgressChanged += ReportProgress;
            await ReadSGenMBoundary(sPDFs, progress);
            progress.ProgressChanged -= ReportProgress;
            pbProgress.Value = 0;

            lblStatus.Text = "Select a module per module definition table.";
            // With no file at this path, TowerDefineTables stays empty, the combo box gets no
            // items and no packages are selected.
            if (File.Exists(this.Path_ReservedfileTowerDef))
            {
                TowerDefineTable.ImportExcel(this.Path_ReservedfileTowerDef, TowerDefineTables, NorthDir);

            }

            // The handler is detached while ItemsSource and DisplayMemberPath are set, so binding
            // the list does not run the selection logic, and it is attached again afterwards.
            cmbPlotGroup.SelectionChanged -= cmbPlotGroup_SelectionChanged;
            cmbPlotGroup.DisplayMemberPath = "Name";
            cmbPlotGroup.ItemsSource = TowerDefineTables.OrderBy(r => r.Name);
            cmbPlotGroup.SelectionChanged += cmbPlotGroup_SelectionChanged;

            cmbPlotGroup.ItemsSource = TowerDefineTables.OrderBy(r => r.Name);

            cmbPlotGroup.DisplayMemberPath = "Name";
            if (cmbPlotGroup.Items.Count > 0)
            {
                // SelsPDFs is filled from the first table before SelectedIndex = 0 raises
                // cmbPlotGroup_SelectionChanged, which is attached again by then.
                SelsPDFs = GetSelectedsPDFsAsync((TowerDefineTable)cmbPlotGroup.Items[0], chkConnectedOnly.IsChecked.Value);
                cmbPlotGroup.SelectedIndex = 0;
            }

            // The net result is that grpforPlan ends collapsed and grpViewOption ends visible.
            grpViewOption.Visibility = Visibility.Collapsed;
            grpforPlan.Visibility = Visibility.Collapsed;
            grpViewOption.Visibility = Visibility.Visible;

            // The first package that has a stress report supplies the displacement units. If no
            // package has one, the method returns here and the grid columns are not rebuilt.
            var sReport = sPDFs.Where(r => r.sReport != null).Select(r => r.sReport).FirstOrDefault();
            if (sReport == null) return;

            // Inch units show one decimal place, and other unit systems show whole numbers.
            var disformat = EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.0" : "0";

            // Columns are built in code so each header can carry the report's DISUNITS. The "\r"
            // puts the unit on a second header line, so DISUNITS "mm" gives "[mm]" under the name.
            // Node gets 1.5 star shares and each of the six value columns gets 1, so Node takes
            // 1.5 / 7.5 = 20% of the width.
            grdDisplacements.Columns.Clear();
            var textColumn = new DataGridTextColumn() { Header = "Node", Binding = new System.Windows.Data.Binding("NODE_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "Dy__sus\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY_SUS_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "Dx__max\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DX_MAX_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "Dy__max\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY_MAX_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "Dz__max\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DZ_MAX_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "|Da|\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DA_MAX_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            textColumn = new DataGridTextColumn() { Header = "|Dl|\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DL_MAX_S") };
            textColumn.Binding.StringFormat = disformat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(textColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(textColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }

        private RectangleVisual3D planeUp { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeDown { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeBack { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeFront { get; set; } = new RectangleVisual3D();
        public bool IsChangefromThis { get; set; } = false;
        private bool isShowStressISO { get; set; } = true;

        /// <summary>
        /// Only packages without a stress report are processed. The first loop reports 0 to 50
        /// percent, and the main window's report step then runs on the same background task.
        /// </summary>
        private async Task DataProcessAsync(IProgress<ProgressReportModel> progress)
        {
            // Null or empty selection: nothing to do, and no progress is reported.
            if (SelsPDFs == null || SelsPDFs.Count == 0) return;
            var report = new ProgressReportModel();
            // Used as the divisor in the progress formula. When it is zero the loop body never
            // runs, so no division by zero occurs.
            var num_sPDFs = SelsPDFs.Where(r => r.sReport == null).Count();
            int ii = 0;
            await Task.Run(() =>
            {
                foreach (var r in SelsPDFs.Where(r => r.sReport == null))
                {
                    // Percentage is half of the completed share. For example, with 4 packages and
                    // ii = 2 it is 2 / 4 * 100 * 0.5 = 25, and it reaches 50 when all are done.
                    // Each package is reported once before and once after its processing.
                    progress.Report(new ProgressReportModel() { PercentageComplete = (int)(((float)ii / (float)num_sPDFs * 100) * 0.5), sPDF = r });
                    // Each SGenM gets the package's own north direction and ISO settings plus the
                    // restraint tables held by the main window.
                    r.sGenM = new RalleTro.S_GenM.SGenM(r.NorthDir) { ISOSource = r.ISOSource, ISOTYPE = r.ISOTYPE, FILE_ID = r.FILE_ID, REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs };
                    r.sGenM.Process(r.ORIREST, r.FILE_ID);
                    ii += 1;
                    progress.Report(new ProgressReportModel() { PercentageComplete = (int)(((float)ii / (float)num_sPDFs * 100) * 0.5), sPDF = r });
                }
                // Each iteration writes only its own package's LINE_NO5 from fields set in the
                // loop above, so the packages can run in parallel.
                Parallel.ForEach(SelsPDFs.Where(r => r.sReport == null).ToList(), r =>
                {
                    r.LINE_NO5 = SPDF.GetLINENO5(r.sGenM.LINE_AREA, r.sGenM.LINE_NO, r.sGenM.LINE_PIPESPEC, r.LINE_NPS);
                });
                // The stress reports of the packages are generated with the main window's own step.
                frmSPDFViewer.ProcessStressReports(SelsPDFs);
            });
            // Distinct FILE_IDs among packages that still have no stress report after the
            // background step.
            var rs1_2 = SelsPDFs.Where(r => r.sReport == null).GroupBy(r => r.FILE_ID).Select(r => r.Key).ToList();
            foreach (var r1_2 in rs1_2)
            {
                // Takes the first selected package with that FILE_ID, whether or not it has a
                // report, and rebuilds its SGenM.
                var r1_2A = SelsPDFs.FirstOrDefault(r => r.FILE_ID == r1_2);
                if (r1_2A != null)
                {
                    r1_2A.sGenM = new RalleTro.S_GenM.SGenM(r1_2A.NorthDir) { ISOSource = r1_2A.ISOSource, ISOTYPE = r1_2A.ISOTYPE, FILE_ID = r1_2A.FILE_ID, REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs };
                    r1_2A.sGenM.Process(r1_2A.ORIREST, r1_2A.FILE_ID);
                    // Packages with the same FILE_ID and no SGenM receive a reference to that same
                    // SGenM instance, so they share one object.
                    Parallel.ForEach(SelsPDFs.Where(r => r.sGenM == null && r.FILE_ID == r1_2).ToList(), r =>
                    {
                        r.sGenM = r1_2A.sGenM;
                    });
                    // VBox is updated only when this package still lacks a report and SGenM
                    // produced at least one box.
                    if (r1_2A.sReport == null && r1_2A.sGenM.VBoxes.Count() > 0)
                    {
                        r1_2A.VBox.Update(r1_2A.sGenM.VBoxes);
                    }
                }

            }
            report.PercentageComplete = 50;
        }
    }
}
