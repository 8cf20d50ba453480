/*
 * Holds the state of a window that sets a list of new SPDF items against a list of stressed ones,
 * and runs the long comparison work between them. The two selection lists feed the bounding-box
 * properties, which merge both selections and can add the CII_COOR_TBL shift.
 * ProcessforSelectedNEWISOsvsStress works in stages: it analyzes the P and N items in parallel,
 * refreshes the S-type boxes, gathers the revision "0" stressed items that overlap NP-type items
 * and processes their reports, then rebuilds the viewer's shared change-point list under a lock.
 * Progress goes through IProgress reports, and a half-second timer makes the node pointer blink in
 * SortViewPort while an item is selected.
 */
using RalleTro;
using RalleTro.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Full new and stressed lists, stored by reference from the constructor, so changes to
        /// their items show in the caller's lists.
        /// </summary>
        private List<SPDF> sPDFs_NEW = null;
        private List<SPDF> sPDFs_STRESSED = null;
        /// <summary>
        /// Current selections; they drive the X1..Z2 bounding box and start out empty rather than
        /// null.
        /// </summary>
        private List<SPDF> SelsPDFs_STRESSED = new List<SPDF>();
        private List<SPDF> SelsPDFs_NEW = new List<SPDF>();
        private FrmSPDFViewer frmSPDFViewer = null;
        private SPDFListDB sPDFListDB = null;

        private List<RalleTro.Tools.SFILE_TBL> sFILE_TBLs = new List<SFILE_TBL>();
        private List<RalleTro.Tools.EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        private List<RalleTro.Tools.SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();
        private List<RalleTro.Tools.EL_PRITERO> EL_3DMs_forSGenM = new List<EL_PRITERO>();
        private List<RalleTro.Tools.SUPP_PRITERO> SUPP_3DMs_forSGenM = new List<SUPP_PRITERO>();
        private List<RalleTro.Tools.LINENO_3D> lINENO_3Ds = new List<LINENO_3D>();
        private List<RalleTro.Tools.COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        private List<RalleTro.Tools.NODE_3D> nODE_3Ds = new List<NODE_3D>();
        private List<RalleTro.Tools.DIM_3D> dIM_3Ds = new List<DIM_3D>();
        private List<RalleTro.Tools.SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        private List<RalleTro.Tools.DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        private List<RalleTro.Tools.RESTNOTE_3D> rESTNOTE_3Ds = new List<RESTNOTE_3D>();

        RalleTro.Tools.DIM_3D dIM_3D = null;
        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultTarget;
        private List<CNG_POINT_TBL> cNG_POINT_TBLs_NEWvsStress = new List<CNG_POINT_TBL>();
        private ViewOptions viewOptions = new ViewOptions();
        private DateTime mouseclickstartTime = DateTime.MinValue;
        private DateTime cmfrozenbyTime = DateTime.MinValue;
        bool isShowStressISO = true;
        /// <summary>
        /// Fires every 500 ms once started; each tick toggles the node pointer, so it blinks at
        /// that rate.
        /// </summary>
        private DispatcherTimer timerforNodePointer { get; set; } = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 500) };
        private RalleTro.Tools.MeshNodePointer3D meshNodePointer3D { get; set; }
        RalleTro.Tools.EL_PRITERO dIM_EL_PRITERO_From = null;
        RalleTro.Tools.EL_PRITERO dIM_EL_PRITERO_To = null;
        List<RalleTro.Tools.CII_COOR_TBL> dIM_CII_COOR_TBLs = new List<CII_COOR_TBL>();

        /// <summary>
        /// Lower X bound of the selected items. It takes the smaller of both selections' minima
        /// when stressed items are selected, else only the new ones. SelsPDFs_NEW must not be
        /// empty, because Enumerable.Min throws on an empty sequence. Example: stressed minimum 10
        /// and new minimum 4 gives 4.
        /// </summary>
        public double X1
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.X1), SelsPDFs_NEW.Min(r => r.VBox.X1));
                else
                    return SelsPDFs_NEW.Min(r => r.VBox.X1);
            }
        }
        public double Y1
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.Y1), SelsPDFs_NEW.Min(r => r.VBox.Y1));
                else
                    return SelsPDFs_NEW.Min(r => r.VBox.Y1);
            }
        }
        public double Z1
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Min(SelsPDFs_STRESSED.Min(r => r.VBox.Z1), SelsPDFs_NEW.Min(r => r.VBox.Z1));
                else
                    return SelsPDFs_NEW.Min(r => r.VBox.Z1);
            }
        }
        /// <summary>
        /// Upper X bound, built like X1 but with maxima. Example: stressed maximum 120 and new
        /// maximum 95 gives 120.
        /// </summary>
        public double X2
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.X2), SelsPDFs_NEW.Max(r => r.VBox.X2));
                else
                    return SelsPDFs_NEW.Max(r => r.VBox.X2);
            }
        }
        public double Y2
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.Y2), SelsPDFs_NEW.Max(r => r.VBox.Y2));
                else
                    return SelsPDFs_NEW.Max(r => r.VBox.Y2);
            }
        }
        public double Z2
        {
            get
            {
                if (SelsPDFs_STRESSED.Count > 0)
                    return Math.Max(SelsPDFs_STRESSED.Max(r => r.VBox.Z2), SelsPDFs_NEW.Max(r => r.VBox.Z2));
                else
                    return SelsPDFs_NEW.Max(r => r.VBox.Z2);
            }
        }
        /// <summary>
        /// Shifted bounds add the static CII_COOR_TBL shift to the plain bounds. Example: X1 = 4
        /// with Shift_X = 1000 gives 1004.
        /// </summary>
        public double X9_1 { get { return X1 + CII_COOR_TBL.Shift_X; } }
        public double Y9_1 { get { return Y1 + CII_COOR_TBL.Shift_Y; } }
        public double Z9_1 { get { return Z1 + CII_COOR_TBL.Shift_Z; } }
        public double X9_2 { get { return X2 + CII_COOR_TBL.Shift_X; } }
        public double Y9_2 { get { return Y2 + CII_COOR_TBL.Shift_Y; } }
        public double Z9_2 { get { return Z2 + CII_COOR_TBL.Shift_Z; } }
        /// <summary>
        /// Taken from the owning viewer each time it is read, so it always matches that window.
        /// </summary>
        public string NorthDir { get { return frmSPDFViewer.NorthDir; } }

        /// <summary>
        /// Stores the caller's objects and wires the timer's handler; the timer is not started
        /// here.
        /// </summary>
        public FrmMangeNewsPDFs(
            List<SPDF> _sPDFs_NEW, List<SPDF> _sPDFs_STRESSED, FrmSPDFViewer _frmSPDFViewer, SPDFListDB _sPDFListDB
            , List<CNG_POINT_TBL> _cNG_POINT_TBLs_NEWvsStress)
        {
            InitializeComponent();

            this.sPDFs_NEW = _sPDFs_NEW;
            this.sPDFs_STRESSED = _sPDFs_STRESSED;
            this.frmSPDFViewer = _frmSPDFViewer;
            this.sPDFListDB = _sPDFListDB;
            this.cNG_POINT_TBLs_NEWvsStress = _cNG_POINT_TBLs_NEWvsStress;

            timerforNodePointer.Tick += TimerforNodePointer_Tick;
        }
        /// <summary>
        /// Minimizes the window on suspend and restores it on resume; any other power mode leaves
        /// it unchanged.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
                this.WindowState = WindowState.Minimized;
            else
            if (e.Mode == PowerModes.Resume)
                this.WindowState = WindowState.Normal;
        }
        /// <summary>
        /// With no new item selected, the pointer is taken out of both viewports and the timer
        /// stops itself. Otherwise each tick removes the pointer if SortViewPort holds it and adds
        /// it if not, which makes it blink.
        /// </summary>
        private void TimerforNodePointer_Tick(object sender, EventArgs e)
        {
            if (lstsPDFs_NEW.SelectedItem == null)
            {
                MainViewPort.Children.Remove(meshNodePointer3D);
                SortViewPort.Children.Remove(meshNodePointer3D);
                timerforNodePointer.Stop();
            }
            else
            {
                if (SortViewPort.Children.Contains(meshNodePointer3D))
                {
                    MainViewPort.Children.Remove(meshNodePointer3D);
                    SortViewPort.Children.Remove(meshNodePointer3D);
                }
                else
                {
                    SortViewPort.Children.Add(meshNodePointer3D);
                }
            }
        }

        /// <summary>
        /// Sets menu state each time the submenu opens. Save is enabled only if some new item is
        /// flagged for update, and the copy entries depend on a system being selected or the list
        /// being non-empty.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            mnuSavesPDFs.IsEnabled = sPDFs_NEW.Where(r => r.IsTobeUpdated).Count() > 0;
            mnuCopyStressPkg.IsEnabled = lstSystems.SelectedItem != null;
            mnuCopyStressPkgAll.IsEnabled = lstSystems.Items.Count > 0;
        }
        /// <summary>
        /// Receives the reports sent through IProgress and moves the progress bar to the given
        /// percentage.
        /// </summary>
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            pbProgress.Value = e.PercentageComplete;
        }
        /// <summary>
        /// Refreshes the status of each selected stressed item that has a report, in parallel on a
        /// worker thread. A null or empty list returns at once.
        /// </summary>
        private async Task ProcessforStressedsPDFsAsync(List<SPDF> selsPDFs_STRESSED, IProgress<ProgressReportModel> progress)
        {
            if (selsPDFs_STRESSED == null || selsPDFs_STRESSED.Count == 0) return;
            var report = new ProgressReportModel();
            // Only items with a report are counted, so the percentage is relative to those.
            // Example: with 20 such items, a report goes out at counts 1, 6, 11 and 16, and count
            // 6 gives 6 * 100 / 20 = 30.
            int num_sPDFs = selsPDFs_STRESSED.Where(r => r.sReport != null).Count();
            int ii = 0;

            await Task.Run(() =>
            {
                System.Threading.Tasks.Parallel.ForEach(selsPDFs_STRESSED, (sPDF) =>
                {
                    if (sPDF.sReport != null)
                    {
                        ii = ii + 1;
                        sPDF.sReport.UpdateStatus();
                        if (ii % 5 == 1 && num_sPDFs > 0) {
                            report.PercentageComplete = ii * 100 / num_sPDFs;
                            progress.Report(report);
                        }
                    }
                });
            });
            report.PercentageComplete = 100;
        }
        /// <summary>
        /// Brings the new items up to date against the stressed ones, stage by stage, under a wait
        /// cursor. An empty list returns before the cursor is changed.
        /// </summary>
        private async Task ProcessforSelectedNEWISOsvsStress(
            List<SPDF> sPDFs_NEW, IProgress<ProgressReportModel> progress)
        {
            if (sPDFs_NEW.Count() == 0) return;
            ShowHourGlass();
            List<string> missingFiles = new List<string>();
            int ii = 0;
            int num_sPDFs = 0;
            int progress_before = 0;

            var report = new ProgressReportModel();

            //XXXXXXXXXXXX Read in ISOs
            await Task.Run(() =>
            {
                // Only items whose ISO file is known and whose type is P or N are read in this
                // first stage.
                IEnumerable<SPDF> sPDFs_NEW_Ps = sPDFs_NEW.Where(
                    r => r.isISOFIleNotFound == false && (r.ISOType == "P" || r.ISOType == "N"));
                int iiend = sPDFs_NEW_Ps.Count();
                if (iiend > 0)
                {
                    System.Threading.Tasks.Parallel.ForEach(sPDFs_NEW_Ps, sPDF =>
                    {
                        // A file missing on disk is recorded and skipped, and does not advance the
                        // counter.
                        if (!File.Exists(sPDF.AttachmentName))
                        {
                            lock (missingFiles)
                                missingFiles.Add(sPDF.AttachmentName);
                            return;
                        }
                        sPDF.AnalyzePDF();
                        // A boundary-box row is saved only when none with the same file path is
                        // cached yet. It is added to the cache only if the save reports success.
                        if (sPDFListDB.SBoundaryBox_SPDFs.Where(r => r.FilePath.ActualValue == sPDF.AttachmentName).Count() == 0)
                        {
                            if (sPDF.GetSPDFListDBRow().Save_SBoundaryBox_SPDFTableRow())
                                sPDFListDB.SBoundaryBox_SPDFs.Add(sPDF.GetSPDFListDBRow());
                        }

                        // The viewer's change-point list is shared by all the parallel bodies, so
                        // finding the stressed counterpart and updating the list are serialized
                        // here.
                        lock (frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress)
                        {
                            SPDF _sPDFStressed = sPDF.GetCorrespondingStressPDF(sPDFs_STRESSED, false);
                            if (_sPDFStressed != null)
                            {
                                ModelComparison.NEWandSTRESS_Update(sPDF, _sPDFStressed, frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);
                                ModelComparison.SetLayoutandSupportChangedFlag(_sPDFStressed, frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);
                            }
                        }
                        ii = ii + 1;

                        if (num_sPDFs > 0 && ii % 5 == 1) 
                            report.PercentageComplete = progress_before + (30 * ii / num_sPDFs);
                        progress.Report(report);
                    });
                    return;
                }

            });
            //XXXXXXXXXXXX Update VBox Sreport Gap is included
            progress_before = 30;
            //In case sReport only was processed.
            foreach (var _sPDF_NEW in sPDFs_NEW.Where(r => r.isISOFIleNotFound == false && r.ISOType == "S"))
            {
                // For S-type items only the box is refreshed, from the box of their sGenM model.
                _sPDF_NEW.VBox.Update(_sPDF_NEW.sGenM.VBox);
            }
            progress_before = 50;
            //XXXXXXXXXXXX generate New sReport
            List<SPDF> sPDFsforSReport = new List<SPDF>();
            num_sPDFs = sPDFs_NEW.Where(r => r.isISOFIleNotFound == false && r.ISOType == "NP").Count();
            ii = 0;
            // For each NP-type item, this collects the revision "0" stressed items that overlap
            // it, for report processing.
            foreach (var _sPDFs_NEW in sPDFs_NEW.Where(r => r.isISOFIleNotFound == false && r.ISOType == "NP"))
            {
                bool isSReportAlreadyProcessed = false;
                bool isExtendedVBox = false;
                bool isUpdateISOSourceRep = true;
                sPDFsforSReport.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs_STRESSED.Where(r => r.Rev == "0").ToList(), _sPDFs_NEW, isSReportAlreadyProcessed, isExtendedVBox, isUpdateISOSourceRep));
                // Example: with progress_before at 50 and 10 NP items, count 6 gives 50 + 55 * 6 /
                // 10 = 83.
                ii = ii + 1; if (num_sPDFs > 0 && ii % 5 == 1)
                    report.PercentageComplete = progress_before + (55 * ii / num_sPDFs);
                progress.Report(report);
            }
            // Revision "0" stressed items that share a HeadKey with any new item are also queued,
            // whether they overlap or not.
            var rs1_1 = sPDFs_NEW.Select(r => r.HeadKey).Distinct();
            if (rs1_1.Count() > 0)
            {
                List<SPDF> rs1_1A = sPDFs_STRESSED.Where(r => r.Rev == "0" && rs1_1.Contains(r.HeadKey)).ToList();
                if (rs1_1A.Count() > 0)
                    sPDFsforSReport.AddRange(rs1_1A);
            }
            // Distinct uses SPDF's equality, which is reference equality unless SPDF overrides it.
            // Repeats from the overlap and HeadKey passes collapse here.
            sPDFsforSReport = sPDFsforSReport.Distinct().ToList();

            progress_before = 55;
            // Reports are processed one at a time off the UI thread. An exception is swallowed per
            // item, so one failing report does not stop the rest, and that item may keep a null
            // report.
            await Task.Run(() =>
            {
                foreach (var r in sPDFsforSReport)
                {
                    try
                    {
                        r.ProcessSReport();
                    }
                    catch { }
                }
            });
            int xx = sPDFsforSReport.Where(r => r.sReport != null).Count();
            xx = sPDFsforSReport.Where(r => r.sReport == null).Count();
            progress_before = 65;
            //XXXXXXXXXXXX Update ISO-supports vs Stress-Models
            progress_before = 75;
            // The shared change list and every new item's layout and support flags are reset, so
            // this pass rebuilds the comparison results from scratch.
            frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Clear();
            foreach (var r1_1 in sPDFs_NEW)
            {
                r1_1.IsLayoutChanged = false;
                r1_1.IsSupportChanged = false;
            }
            await Task.Run(() =>
            {
                // Each stressed item is compared only when exactly one new item shares its
                // HeadKey. Zero or several matches leave it out of the comparison.
                Parallel.ForEach(sPDFs_STRESSED, sPDF_STRESSED =>
                {
                    var sPDFs_NEWs = sPDFs_NEW.Where(r => r.HeadKey == sPDF_STRESSED.HeadKey).ToList();
                    lock (frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress)
                    {
                        if (sPDFs_NEWs.Count == 1)
                        {
                            SPDF sPDF_NEW = sPDFs_NEWs[0];
                            ModelComparison.NEWandSTRESS_Update(sPDF_NEW, sPDF_STRESSED, frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);
                            ModelComparison.SetLayoutandSupportChangedFlag(sPDF_STRESSED, frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);
                        }
                    }
                });
            });
            // Removes duplicate change points that the per-item comparisons may have added to the
            // shared list.
            ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);
            // Files found missing while the ISOs were read are listed in missingFiles and reported
            // here.
            if (missingFiles.Count > 0)
            {
                string msg = @"Following file(s) have been deleted or renamed.";
                msg += "\r\n" + String.Join("\r\n", missingFiles.Select(r => Path.GetFileName(r)).ToList());
                msg += "\r\nPlease re-create DB and try again.";
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                frmSPDFViewer.mnuDB.IsEnabled = true;
                frmSPDFViewer.mnuDB.Foreground = Brushes.Red;
                frmSPDFViewer.mnuDB.ToolTip = "Database is to be updated.";
                HideHourGlass();
                return;
            }
            // Refreshes the viewer's list so that flags changed by the comparison are shown.
            frmSPDFViewer.lstsPDFs_NEW.Items.Refresh();
            HideHourGlass();
            report.PercentageComplete = 100;
        }
        private void ShowHourGlass()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }
        private void HideHourGlass()
        {
            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Fills in the boxes of the given items from their report's boxes, but only where a report
        /// exists and the current box volume is zero. Items that already have a box keep it.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs_STRESSED(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            var report = new ProgressReportModel();
            await Task.Run(() =>
            {
                var rs1 = _selsPDFs.Where(r => r.sReport != null && r.VBox.Volumn == 0);
                int num_sPDFs = rs1.Count();
                if (num_sPDFs > 0)
                {
                    System.Threading.Tasks.Parallel.ForEach(rs1, sPDF =>
                    {
                        sPDF.VBox.Update(sPDF.sReport.VBoxes);
                        report.PercentageComplete = ii * 100 / num_sPDFs;
                        progress.Report(report);
                    });
                    return;
                }

            });
            // Resets the progress bar and asks the user to pick a stressed system once the boxes
            // are read.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";
        }



    }

}
