/*
 * Window logic that compares new and stressed SPDF records in a 3D view. The bounding-box
 * properties merge the VBox extents of the selected stressed and new records, and the shifted
 * versions add the CII_COOR_TBL offsets. A 500 ms timer makes a node pointer blink in SortViewPort
 * while a new record is selected. Async helpers fill each selected stressed record's VBox on a
 * worker thread, from sGenM or from sReport, and move pbProgress as they go.
 */
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;


namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : System.Windows.Window
    {
        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultTarget;

        /// <summary>
        /// Smallest X1 over both selections, or over the new selection alone when nothing stressed
        /// is selected. For example, stressed minimum 10 and new minimum 4 gives 4. SelsPDFs_NEW
        /// must hold at least one record, because Enumerable.Min throws on an empty sequence.
        /// </summary>
        public double X1 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.X1), SelsPDFs_NEW.Min(r => r.VBox.X1)); } else { return SelsPDFs_NEW.Min(r => r.VBox.X1); } } }
        public double Y1 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.Y1), SelsPDFs_NEW.Min(r => r.VBox.Y1)); } else { return SelsPDFs_NEW.Min(r => r.VBox.Y1); } } }
        public double Z1 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.Z1), SelsPDFs_NEW.Min(r => r.VBox.Z1)); } else { return SelsPDFs_NEW.Min(r => r.VBox.Z1); } } }
        /// <summary>
        /// Largest X2 over both selections, or over the new selection alone when nothing stressed
        /// is selected. Like the minimum getters, it needs a non-empty SelsPDFs_NEW.
        /// </summary>
        public double X2 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.X2), SelsPDFs_NEW.Max(r => r.VBox.X2)); } else { return SelsPDFs_NEW.Max(r => r.VBox.X2); } } }
        public double Y2 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.Y2), SelsPDFs_NEW.Max(r => r.VBox.Y2)); } else { return SelsPDFs_NEW.Max(r => r.VBox.Y2); } } }
        public double Z2 { get { if (SelsPDFs_STRESSED.Count > 0) { return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.Z2), SelsPDFs_NEW.Max(r => r.VBox.Z2)); } else { return SelsPDFs_NEW.Max(r => r.VBox.Z2); } } }

        /// <summary>
        /// Adds the shift to the raw extent. For example, X1 of 4 with Shift_X of 1000 gives 1004.
        /// </summary>
        public double X9_1 { get { return X1 + CII_COOR_TBL.Shift_X; } }
        public double Y9_1 { get { return Y1 + CII_COOR_TBL.Shift_Y; } }
        public double Z9_1 { get { return Z1 + CII_COOR_TBL.Shift_Z; } }
        public double X9_2 { get { return X2 + CII_COOR_TBL.Shift_X; } }
        public double Y9_2 { get { return Y2 + CII_COOR_TBL.Shift_Y; } }
        public double Z9_2 { get { return Z2 + CII_COOR_TBL.Shift_Z; } }


        /// <summary>
        /// Read from the parent viewer window on every access, so this window stores no value of
        /// its own.
        /// </summary>
        public string? NorthDir { get { return frmSPDFViewer.NorthDir; } }

        private MeshNodePointer3D? meshNodePointer3D { get; set; }
        /// <summary>
        /// Each tick calls TimerforNodePointer_Tick. The constructor wires the handler but does not
        /// start the timer.
        /// </summary>
        private DispatcherTimer timerforNodePointer { get; set; } = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        private List<SPDF> sPDFs_NEW;
        private List<SPDF> sPDFs_STRESSED;

        /// <summary>
        /// These selected subsets drive the X1 to Z2 extents.
        /// </summary>
        private List<SPDF> SelsPDFs_STRESSED = new List<SPDF>();
        private List<SPDF> SelsPDFs_NEW = new List<SPDF>();

        private List<SFILE_TBL> sFILE_TBLs = new List<SFILE_TBL>();
        private List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        private List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();
        private List<EL_PRITERO> EL_3DMs_forSGenM = new List<EL_PRITERO>();
        private List<SUPP_PRITERO> SUPP_3DMs_forSGenM = new List<SUPP_PRITERO>();
        private List<LINENO_3D> lINENO_3Ds = new List<LINENO_3D>();
        private List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        private List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        private List<DIM_3D> dIM_3Ds = new List<DIM_3D>();
        private List<SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        private List<DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        private List<RESTNOTE_3D> rESTNOTE_3Ds = new List<RESTNOTE_3D>();
        private List<CNG_POINT_TBL> cNG_POINT_TBLs_NEWvsStress = new List<CNG_POINT_TBL>();

        private SPDFListDB sPDFListDB;

        private FrmSPDFViewer frmSPDFViewer;

        private DIM_3D dIM_3D;

        private ViewOptions viewOptions = new ViewOptions();

        private DateTime mouseclickstartTime = DateTime.MinValue;
        private DateTime cmfrozenbyTime = DateTime.MinValue;
        private bool isShowStressISO = true;

        private EL_PRITERO dIM_EL_PRITERO_From = null;
        private EL_PRITERO dIM_EL_PRITERO_To = null;
        private List<CII_COOR_TBL> dIM_CII_COOR_TBLs = new List<CII_COOR_TBL>();

        /// <summary>
        /// Keeps the caller's list references, so records changed here, such as through
        /// IsTobeUpdated or VBox, are the caller's objects.
        /// </summary>
        public FrmMangeNewsPDFs(List<SPDF> _sPDFs_NEW, List<SPDF> _sPDFs_STRESSED, FrmSPDFViewer _frmSPDFViewer, SPDFListDB _sPDFListDB, List<CNG_POINT_TBL> _cNG_POINT_TBLs_NEWvsStress)
        {
            InitializeComponent();
            this.sPDFs_NEW = _sPDFs_NEW;
            this.sPDFs_STRESSED = _sPDFs_STRESSED;
            this.frmSPDFViewer = _frmSPDFViewer;
            this.sPDFListDB = _sPDFListDB;
            this.cNG_POINT_TBLs_NEWvsStress = _cNG_POINT_TBLs_NEWvsStress;
            this.timerforNodePointer.Tick += TimerforNodePointer_Tick;
        }

        /// <summary>
        /// Minimizes the window on suspend and restores it to Normal on resume.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                this.WindowState = WindowState.Normal;
            }
        }
        /// <summary>
        /// With no new record selected, the pointer leaves both viewports and the timer stops.
        /// Otherwise each tick adds or removes it, so it is shown for 500 ms of every second.
        /// </summary>
        private void TimerforNodePointer_Tick(object? sender, EventArgs e)
        {
            if (lstsPDFs_NEW.SelectedItem == null) { MainViewPort.Children.Remove(meshNodePointer3D); SortViewPort.Children.Remove(meshNodePointer3D); timerforNodePointer.Stop(); return; }
            if (SortViewPort.Children.Contains(meshNodePointer3D))
            {
                MainViewPort.Children.Remove(meshNodePointer3D); SortViewPort.Children.Remove(meshNodePointer3D);
            }
            else { SortViewPort.Children.Add(meshNodePointer3D); }
        }
        /// <summary>
        /// Saving is enabled only when at least one new record is flagged IsTobeUpdated. Copying
        /// one package needs a selected system, and copying all needs any system in the list.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            mnuSavesPDFs.IsEnabled = this.sPDFs_NEW.Where(r => r.IsTobeUpdated).Count() > 0;
            mnuCopyStressPkg.IsEnabled = lstSystems.SelectedItem != null;
            mnuCopyStressPkgAll.IsEnabled = lstSystems.Items.Count > 0;

        }
        void ReportProgress(object sender, ProgressReportModel e)
        {
            pbProgress.Value = e.PercentageComplete;
        }
        /// <summary>
        /// Copies each selected stressed record's sGenM.VBox into its own VBox on the thread pool.
        /// Records without sGenM are skipped.
        /// </summary>
        private async Task ProcessforStressedsPDFsAsync(List<SPDF> selsPDFs_STRESSED, IProgress<ProgressReportModel> progress)
        {
            if (selsPDFs_STRESSED == null || selsPDFs_STRESSED.Count == 0) return;
            ProgressReportModel report = new ProgressReportModel();

            int num_sPDFs = selsPDFs_STRESSED.Where(r => r.sGenM != null).Count();
            int ii = 0;


            await Task.Run(() =>
            {
                selsPDFs_STRESSED.Where(r => r.sGenM != null).ToList().ForEach(sPDF =>
                {
                    sPDF.VBox.Update(sPDF.sGenM.VBox);
                    ii++;
                    // && binds before ||, so the percentage changes on the first item, on every
                    // fifth and on the last. Every item still reports. With 12 records the values
                    // are 8, 41, 83 and 100.
                    if (num_sPDFs > 0 && ii == 1 || (ii % 5) == 0 || ii == num_sPDFs) report.PercentageComplete = 100 * ii / num_sPDFs;
                    progress.Report(report);
                });
            });
            report.PercentageComplete = 100;
        }
        /// <summary>
        /// Overrides the cursor for the whole application until HideHourGlass clears it.
        /// </summary>
        private void ShowHourGlass() { Mouse.OverrideCursor = Cursors.Wait; }
        private void HideHourGlass() { Mouse.OverrideCursor = null; }
        /// <summary>
        /// Fills VBox from sReport.VBoxes for the selected records, in parallel, and then resets
        /// the progress bar and status text.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs_STRESSED(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            ProgressReportModel report = new ProgressReportModel();
            await Task.Run(() =>
            {
                // Only records that have a report and a VBox with Volumn 0 are updated. Boxes that
                // already have extent are left as they are.
                var rs = _selsPDFs.Where(r => r.sReport != null && r.VBox.Volumn == 0);
                int jj = rs.Count();
                if (jj > 0)
                {
                    Parallel.ForEach(rs, sPDF =>
                    {
                        sPDF.VBox.Update(sPDF.sReport.VBoxes);
                        // Interlocked.Increment keeps the shared count correct across parallel
                        // workers. With 3 records the percentages are 33, 66 and 100, though
                        // threads may report them in any order.
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / jj;
                        progress.Report(report);
                    });
                }
            });
            // Runs after the background work has finished.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";
        }
    }
}
