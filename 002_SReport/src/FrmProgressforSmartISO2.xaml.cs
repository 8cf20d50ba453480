/*
 * Relocates a 3D view's labels automatically while showing progress, starting once the window's
 * content first renders. It walks the label collections in a fixed order: nodes, continuation
 * texts, support loads, coordinates, displacements, restraint notes, element notes, then
 * dimensions. A label with no entry in the master report's relocation table is rotated with
 * RotateAuto when isRotReqed says so. It is moved with RelocaAuto when IsOverwrapped2D is true
 * against the labels handled before it and the element meshes. Every label then joins that growing
 * list, so the section order shapes the result. When the run ends the window sets IsOK or IsError,
 * or neither on cancel, and closes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RalleTro.Tools;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Bibliography;
using Microsoft.Win32;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Threading;
using System.Threading;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmProgressforSmartISO2.xaml
    /// </summary>
    public partial class FrmProgressforSmartISO2 : Window
    {
        #region ========== Globals ==========
        /// <summary>
        /// Set true only when RunRelocationAsync finishes without an exception, including its early
        /// return when there are no labels; the caller reads it after the window closes.
        /// </summary>
        public bool IsOK { get; set; } = false;
        /// <summary>
        /// Set when the run throws anything other than OperationCanceledException; a cancelled run
        /// leaves both IsOK and IsError false.
        /// </summary>
        public bool IsError { get; set; } = false;
        public bool IsOnlyforSupportLoadTable = false;

        /// <summary>Progress bar starting position (manual position)</summary>
        public double ProgressStart = 0;

        /// <summary>
        /// Set when the content first renders and read by UpdateTitleAndProgress to work out the
        /// elapsed time.
        /// </summary>
        private static DateTime startTime;

        /// <summary>
        /// Both viewports go to the rotation and relocation helpers; MainViewPort.Viewport is also
        /// used for the 2D overlap test.
        /// </summary>
        HelixViewport3D MainViewPort;
        SortingVisual3D SortViewPort;

        /// <summary>
        /// masterSReport supplies the relocation table and is handed to the helpers; sReport
        /// supplies the element meshes that labels must avoid.
        /// </summary>
        SReport masterSReport, sReport;

        /// <summary>
        /// Never null after construction, because the constructor substitutes empty lists.
        /// </summary>
        List<NODE_3D> nODE_3Ds;
        List<TextVisual3D_JS> contText_3Ds;
        List<SLOADS_3D> sLOADS_3Ds;
        List<COOR_3D> cOOR_3Ds;
        List<DISPL_3D> dISPL_3Ds;
        List<RESTNOTE_3D> rESTNOTE_3Ds;
        List<ELNOTE_3D> eLNOTE_3Ds;
        List<DIM_3D> dIM_3Ds;

        /// <summary>
        /// Cancelled from cmdClose_Click; the relocation loop checks its token before each label.
        /// </summary>
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        #endregion

        public FrmProgressforSmartISO2(Window owner, HelixViewport3D _MainViewPort, SortingVisual3D _SortViewPort,
            SReport _masterSReport, SReport _sReport,
            List<NODE_3D> _nODE_3Ds, List<TextVisual3D_JS> _contText_3Ds, List<SLOADS_3D> _sLOADS_3Ds,
            List<COOR_3D> _cOOR_3Ds, List<DISPL_3D> _dISPL_3Ds, List<RESTNOTE_3D> _rESTNOTE_3Ds,
            List<ELNOTE_3D> _eLNOTE_3Ds, List<DIM_3D> _dIM_3Ds)
        {
            InitializeComponent();
            // The owner must be set for CenterOwner below to place the window over it.
            this.Owner = owner;

            MainViewPort = _MainViewPort;
            SortViewPort = _SortViewPort;
            masterSReport = _masterSReport;
            sReport = _sReport;
            // A list not handed in is taken as empty.
            nODE_3Ds = _nODE_3Ds ?? new List<NODE_3D>();
            contText_3Ds = _contText_3Ds ?? new List<TextVisual3D_JS>();
            sLOADS_3Ds = _sLOADS_3Ds ?? new List<SLOADS_3D>();
            cOOR_3Ds = _cOOR_3Ds ?? new List<COOR_3D>();
            dISPL_3Ds = _dISPL_3Ds ?? new List<DISPL_3D>();
            rESTNOTE_3Ds = _rESTNOTE_3Ds ?? new List<RESTNOTE_3D>();
            eLNOTE_3Ds = _eLNOTE_3Ds ?? new List<ELNOTE_3D>();
            dIM_3Ds = _dIM_3Ds ?? new List<DIM_3D>();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        #region ========== EVENT PROCESSING ==========
        /// <summary>
        /// Maps a 0–100 percentage onto the part of the bar after ProgressStart, e.g. ProgressStart
        /// 20 and value 50 give 20 + 50 × 0.8 = 60; values above 100 are ignored.
        /// </summary>
        private void UpdateTitleAndProgress(int value)
        {
            if (value > 100) return;
            // elapsed time
            this.Title = "Relocation... ";
            this.pbProgress.Value = ProgressStart + (double)value * ((100.0 - ProgressStart) / 100.0);
            double dSecs = (DateTime.Now - startTime).TotalSeconds;
            TimeSpan ts = TimeSpan.FromSeconds(dSecs);
            // Picks the coarsest unit that applies, e.g. 125 seconds gives "(2 min. 5 sec.
            // elapsed.)"; D1 pads nothing beyond one digit.
            if (dSecs > 3600)
            {
                this.Title += string.Format("({0:D1} hours {1:D1} min. {2:D1} sec. elapsed.)", ts.Hours, ts.Minutes, ts.Seconds);
            }
            else if (dSecs > 60)
            {
                this.Title += string.Format("({0:D1} min. {1:D1} sec. elapsed.)", ts.Minutes, ts.Seconds);
            }
            else
            {
                this.Title += string.Format("({0:D1} sec. elapsed.)", ts.Seconds);
            }
        }

        /// <summary>
        /// All work runs on the UI thread inside this async void handler; every exception is caught
        /// here so none escapes the event.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            startTime = DateTime.Now;

			try
			{
				// Cancellation reaches here as OperationCanceledException from
				// ThrowIfCancellationRequested inside the loop.
				await RunRelocationAsync(cts.Token);
                IsOK = true;
			}
            catch (OperationCanceledException)
            {
                IsOK = false;
			}
            catch (Exception)
            {
				IsError = true;
			}

			// The window closes whatever the outcome, so the caller must tell the cases apart by
			// IsOK and IsError.
			Close();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling only marks the token, so the label being processed finishes first and the
            // loop stops at its next check.
            MessageBoxResult msgboxRslt = MessageBox.Show("Do you wnat to stop relocation of texts?", "Confirmation",
                MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (msgboxRslt == MessageBoxResult.OK)
            {
                cts.Cancel();
			}
		}
        #endregion

        #region ========== Methods ==========

        /// <summary>
		/// Automatically relocate texts
		/// </summary>
		private async Task RunRelocationAsync(CancellationToken token)
        {
            // progressNum holds an integer percentage, and cnt counts the labels handled so far
            // across all sections.
            int progressNum = 0;
            int cnt = 0;

            // numTexts counts labels, not items, so displacements and dimensions add one for each
            // entry in their T_V3Ds rather than one per object.
            int baseCount = (nODE_3Ds?.Count ?? 0) + (contText_3Ds?.Count ?? 0) + (sLOADS_3Ds?.Count ?? 0) + (cOOR_3Ds?.Count ?? 0);
            int displCount = dISPL_3Ds?.Sum(d => d.T_V3Ds.Count) ?? 0;
            int noteCount = baseCount + displCount + (rESTNOTE_3Ds?.Count ?? 0) + (eLNOTE_3Ds?.Count ?? 0);
            int dimCount = dIM_3Ds?.Sum(d => d.T_V3Ds.Count) ?? 0;
            int numTexts = noteCount + dimCount;

            // With nothing to process the method returns normally, so the caller still sets IsOK.
            if (numTexts == 0) return;

            // Lists
            var elementsList = new List<MeshElement3D>();
            // The element meshes act as fixed obstacles for every overlap test and relocation
            // below.
            foreach (var el in sReport.EL_3DMs)
                elementsList.Add(el.V3D);

            // Holds every label already handled, both moved and untouched, so each later label is
            // tested against all of them.
            var textsList = new List<TextVisual3D_JS>();

            // ---- NODES ----
            foreach (var r in nODE_3Ds)
            {
                token.ThrowIfCancellationRequested();

                // A label listed in the relocation table is neither rotated nor moved, but it is
                // still added to textsList below as an obstacle.
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, r.T_V3D, out var info))
                {
                    if (r.T_V3D.isRotReqed(MainViewPort.Viewport))
                        r.T_V3D.RotateAuto(masterSReport, MainViewPort);

                    if (r.T_V3D.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        r.T_V3D.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }

                textsList.Add(r.T_V3D);
                // Integer division truncates, e.g. with 40 labels the second gives 5 and the third
                // gives 7.
                progressNum = ++cnt * 100 / numTexts;
                // Only multiples of 5 refresh the bar, e.g. with 3 labels the values are 33, 66
                // and 100, so only the last updates it.
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                // Yielding at Background priority lets rendering and input run between labels,
                // which is what makes the Close button and the bar usable during the run.
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- CONTED ----
            foreach (var c in contText_3Ds)
            {
                token.ThrowIfCancellationRequested();

                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, c, out _))
                {
                    if (c.isRotReqed(MainViewPort.Viewport))
                        c.RotateAuto(masterSReport, MainViewPort);

                    if (c.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        c.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }

                textsList.Add(c);
                progressNum = ++cnt * 100 / numTexts;
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- SLOADS ----
            foreach (var s in sLOADS_3Ds)
            {
                token.ThrowIfCancellationRequested();

                // Support loads, coordinates, restraint notes and element notes follow the same
                // steps as nodes, using the T_V3D label of each item.
                var tv = s.T_V3D;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, tv, out _))
                {
                    if (tv.isRotReqed(MainViewPort.Viewport))
                        tv.RotateAuto(masterSReport, MainViewPort);

                    if (tv.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        tv.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }
                textsList.Add(tv);
                progressNum = ++cnt * 100 / numTexts;
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- COOR ----
            foreach (var c in cOOR_3Ds)
            {
                token.ThrowIfCancellationRequested();

                var tv = c.T_V3D;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, tv, out _))
                {
                    if (tv.isRotReqed(MainViewPort.Viewport))
                        tv.RotateAuto(masterSReport, MainViewPort);

                    if (tv.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        tv.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }
                textsList.Add(tv);
                progressNum = ++cnt * 100 / numTexts;
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- DISPL ----
            foreach (var d in dISPL_3Ds)
            {
                foreach (var t in d.T_V3Ds)
                {
                    token.ThrowIfCancellationRequested();

                    bool isRelocated = false;
                    // The arrow is taken from V3Ds at the same index as the text in T_V3Ds; if
                    // that element is not a MeshArrow3D the cast throws and the run ends with
                    // IsError.
                    var arrow = (MeshArrow3D)d.V3Ds[d.T_V3Ds.IndexOf(t)];
                    // LeftSpace is set to the arrow's length for every displacement label,
                    // including those listed in the relocation table.
                    t.LeftSpace = arrow.Point1.DistanceTo(arrow.Point2);

                    if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, t, out _))
                    {
                        if (t.isRotReqed(MainViewPort.Viewport))
                        {
                            isRelocated = true;
                            t.RotateAuto(masterSReport, MainViewPort);
                        }

                        if (t.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        {
                            isRelocated = true;
                            t.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                        }

                        if (isRelocated && arrow != null)
                        {
                            // The arrow's direction and length are kept while its tip Point2 moves
                            // to the label, e.g. Point1 (0,0,0), Point2 (0,0,10) and a label moved
                            // to (5,0,10) give Point2 (5,0,10) and Point1 (5,0,0).
                            Vector3D vDir = arrow.Point2 - arrow.Point1;

                            arrow.Point2 = new Point3D(t.Position.X, t.Position.Y, t.Position.Z);
                            arrow.Point1 = new Point3D(
                                t.Position.X - vDir.X,
                                t.Position.Y - vDir.Y,
                                t.Position.Z - vDir.Z);

                            // The leader line's end follows the arrow's new tail, so it stays
                            // attached after the move.
                            if (t.LeaderLine != null)
                                t.LeaderLine.Point2 = new Point3D(arrow.Point1.X, arrow.Point1.Y, arrow.Point1.Z);
                        }
                    }

                    textsList.Add(t);
                    progressNum = ++cnt * 100 / numTexts;
                    if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                    await Dispatcher.Yield(DispatcherPriority.Background);
                }
            }

            // ---- RESTNOTE ----
            foreach (var rst in rESTNOTE_3Ds)
            {
                token.ThrowIfCancellationRequested();

                var tv = rst.T_V3D;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, tv, out _))
                {
                    if (tv.isRotReqed(MainViewPort.Viewport))
                        tv.RotateAuto(masterSReport, MainViewPort);

                    if (tv.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        tv.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }
                textsList.Add(tv);
                progressNum = ++cnt * 100 / numTexts;
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- ELNOTE ----
            foreach (var el in eLNOTE_3Ds)
            {
                token.ThrowIfCancellationRequested();

                var tv = el.T_V3D;
                if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, tv, out _))
                {
                    if (tv.isRotReqed(MainViewPort.Viewport))
                        tv.RotateAuto(masterSReport, MainViewPort);

                    if (tv.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                        tv.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                }
                textsList.Add(tv);
                progressNum = ++cnt * 100 / numTexts;
                if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                await Dispatcher.Yield(DispatcherPriority.Background);
            }

            // ---- DIM ----
            foreach (var d in dIM_3Ds)
            {
                // Each text of each dimension counts as its own label and follows the same steps
                // as nodes.
                foreach (var t in d.T_V3Ds)
                {
                    token.ThrowIfCancellationRequested();

                    if (!TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, t, out _))
                    {
                        if (t.isRotReqed(MainViewPort.Viewport))
                            t.RotateAuto(masterSReport, MainViewPort);

                        if (t.IsOverwrapped2D(MainViewPort.Viewport, textsList, elementsList, 0))
                            t.RelocaAuto(masterSReport, MainViewPort, SortViewPort, textsList, elementsList);
                    }
                    textsList.Add(t);
                    progressNum = ++cnt * 100 / numTexts;
                    if (progressNum % 5 == 0) UpdateTitleAndProgress(progressNum);
                    await Dispatcher.Yield(DispatcherPriority.Background);
                }
            }
        }
		#endregion
	}
}
