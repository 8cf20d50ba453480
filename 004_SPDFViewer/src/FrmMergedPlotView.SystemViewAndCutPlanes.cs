/*
 * Builds and refreshes the window's 3D system view from the selected sPDFs. Report elements,
 * generated-model lines, supports and column members are rebuilt into SortViewPort and
 * MainViewPort, then the shared view-option and coordinate handlers run. A transverse-beam routine
 * gathers plan points from report coordinates near the selected beam. The key handler sets the
 * camera and toggles view options, and some keys only act in StressSystem review mode. Reset swaps
 * in a new sPDF list, clears the selectors and reruns the content-rendered setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Threading.Tasks;
using Microsoft.WindowsAPICodePack.Dialogs;

using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro.Steel;

namespace SPDFViewer {
	public partial class FrmMergedPlotView : Window {

		public void ShowPlot_forSystemView() {
			ProgressReportModel progressReport = new ProgressReportModel();

			// SortViewPort is taken out of cutGroup, when that group exists, before both viewports
			// are reset.
			if (cutGroup != null) cutGroup.Children.Remove(SortViewPort);
			PlotTools.ViewPortReset(MainViewPort, SortViewPort);
			EL_3DMs.Clear();
			SUPP_3DMs.Clear();
			SteelMember3Ds.Clear();
			// Only sPDFs that have a report add elements here. Their EL_3DMs are collected first
			// and added to the viewport further down.
			foreach (var _sPDF in SelsPDFs.Where(r => r.sReport != null)) {
				PlotTools.Create_Elements3D_sReport(null, _sPDF, _sPDF.IsLatest, false);
				EL_3DMs.AddRange(_sPDF.sReport.EL_3DMs);
			}
			// Each generated model not shared as an ISO source gets its own line visuals.
			foreach (var _sPDF in SelsPDFs.Where(r => r.sGenM != null && !r.IsISOSourceforMultiple)) {
				PlotTools.Create_Elements3D_sGenM(_sPDF, _sPDF.IsLatest, _sPDF.IsStressed, 101);
				foreach (var _EL_PRITERO in _sPDF.sGenM.EL_3DMs) {
					SortViewPort.Children.Add(_EL_PRITERO.L3D);
				}
			}

			// Shared ISO sources are grouped by source and stress state, and only the first of
			// each group is built. For example, three sPDFs on one source, two stressed and one
			// not, give two builds.
			foreach (var _sPDF in SelsPDFs.Where(r => r.sGenM != null && r.IsISOSourceforMultiple).GroupBy(gr => new { gr.ISOSourceRep, gr.IsStressed }).Select(gr => gr.First())) {
				PlotTools.Create_Elements3D_sGenM(_sPDF, _sPDF.IsLatest, _sPDF.IsStressed, 101);
				foreach (var _EL_PRITERO in _sPDF.sGenM.EL_3DMs) {
					SortViewPort.Children.Add(_EL_PRITERO.L3D);
				}
			}

			// Transparency from ViewOptions is set on each element before its visual is added.
			foreach (EL_PRITERO _EL_PRITERO in EL_3DMs) {
				_EL_PRITERO.Transparency = ViewOptions.Transparency;
				SortViewPort.Children.Add(_EL_PRITERO.V3D);
			}


			Show_Supports_forSystemView();
			SmartViewOption_Click(null, null);
			ChkViewCoord_Click(null, null);
		}


		private void Show_Columns_forSystemView() {
			// A model and its label may sit in either viewport, so both are removed from both.
			foreach (SteelMember3D _SteelMember3D in SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column)) {
				MainViewPort.Children.Remove(_SteelMember3D.V3D);
				SortViewPort.Children.Remove(_SteelMember3D.V3D);
				MainViewPort.Children.Remove(_SteelMember3D.T_V3D);
				SortViewPort.Children.Remove(_SteelMember3D.T_V3D);
			}

			// The whole SteelMember3Ds list is cleared, not only the columns.
			SteelMember3Ds.Clear();
			if (viewOptions.IsShowColumn && SelsPDFs.Count > 0) {
				PlotTools.Create_Column3Ds(SelsPDFs, strSteels, chkBeamTransparency.IsChecked.GetValueOrDefault(), SteelMember3Ds);
				List<string> lbls = new List<string>();
				foreach (SteelMember3D _SteelMember3D in SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column)) {
					SortViewPort.Children.Add(_SteelMember3D.V3D);
					// Labels are kept unique by text. Two columns labelled alike show the model
					// twice but the label once.
					if (!lbls.Contains(_SteelMember3D.T_V3D.Text)) {
						SortViewPort.Children.Add(_SteelMember3D.T_V3D);
						lbls.Add(_SteelMember3D.T_V3D.Text);
					}
				}
			}
		}


		private void Show_TransBeam_Dims() {
			if (cmbPlotLevel.SelectedItem == null) return;
			Level level = cmbPlotLevel.SelectedItem as Level;
			// Only the first selected transverse beam is used.
			SteelMember3D transBEAM_3D = SteelMember3Ds.Where(r => r.BeamType == BeamTypes.TransBeam && r.IsSelected).FirstOrDefault();
			if (transBEAM_3D == null) return;

			// This picks the column nearest the beam's PT1 in the X–Z plane. Y is passed as 0 on
			// both sides, so height plays no part. The next query does the same for PT2.
			SteelMember3D iCOLUMN_3D = SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, transBEAM_3D.PT1.X, 0, transBEAM_3D.PT1.Z)).FirstOrDefault();
			if (iCOLUMN_3D == null) return;
			SteelMember3D jCOLUMN_3D = SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, transBEAM_3D.PT2.X, 0, transBEAM_3D.PT2.Z)).FirstOrDefault();
			if (jCOLUMN_3D == null) return;

			string beamDir = "";
			// len1 is a band half-width: 125 in mm, else 5. multiplyf scales the pipe size by 25.4
			// in mm.
			double len1 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 125 : 5;
			double multiplyf = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 : 1;
			List<Point3D> point3Ds = new List<Point3D>();
			point3Ds.Add(new Point3D(iCOLUMN_3D.PT1.X, level.UpperEL - len1, iCOLUMN_3D.PT1.Z));
			var transBEAM_Direction = Point3D.Subtract(transBEAM_3D.PT2, transBEAM_3D.PT1);
			transBEAM_Direction.Normalize();
			// The beam runs along X only if its unit X component exceeds 0.99. Anything else,
			// including a beam pointing toward negative X, is treated as Z.
			if (transBEAM_Direction.X > 0.99) beamDir = "X";
			else beamDir = "Z";

			// The sPDFs are scanned in parallel. Appends to the shared point list are locked, and
			// their order across sPDFs is not fixed.
			Parallel.ForEach(SelsPDFs, sPDF => {
				if (sPDF.sReport == null) return;
				List<CII_COOR_TBL> cBEAMxy_COOR_TBLs = new List<CII_COOR_TBL>();

				if (beamDir == "X") {
					// A node must lie strictly between PT1.X and PT2.X, within ±len1 of the beam
					// in Z, and above the beam by less than two scaled pipe sizes. With mm units
					// and a size of 6, that is under 304.8. If PT2.X is below PT1.X, nothing
					// matches.
					cBEAMxy_COOR_TBLs = sPDF.sReport.CII_COOR_TBLs.Where(r => r.COOR_X > transBEAM_3D.PT1.X && r.COOR_X < transBEAM_3D.PT2.X && r.COOR_Y > transBEAM_3D.PT1.Y && r.COOR_Y - transBEAM_3D.PT1.Y < 2 * multiplyf * r.COOR_REF_PSIZEN && r.COOR_Z > transBEAM_3D.PT1.Z - len1 && r.COOR_Z < transBEAM_3D.PT1.Z + len1).ToList();
				}
				else {
					cBEAMxy_COOR_TBLs = sPDF.sReport.CII_COOR_TBLs.Where(r => r.COOR_X > transBEAM_3D.PT1.X - len1 && r.COOR_X < transBEAM_3D.PT1.X + len1 && r.COOR_Y > transBEAM_3D.PT1.Y && r.COOR_Y - transBEAM_3D.PT1.Y < 2 * multiplyf * r.COOR_REF_PSIZEN && r.COOR_Z > transBEAM_3D.PT1.Z && r.COOR_Z < transBEAM_3D.PT2.Z).ToList();
				}

				// Only coordinates whose node appears in the loads table are kept. A node listed
				// in several load rows yields several equal points.
				var q = from r1 in sPDF.sReport.LOADS_TBLs
						join r2 in cBEAMxy_COOR_TBLs on r1.NODE equals r2.COOR_NODE
						select r2;

				foreach (CII_COOR_TBL _CII_COOR_TBL in q) {
					lock (point3Ds) {
						point3Ds.Add(new Point3D(_CII_COOR_TBL.COOR_X, level.UpperEL - len1, _CII_COOR_TBL.COOR_Z));
					}
				}

			});
		}


		private void chkCutPlanes_Click(object sender, RoutedEventArgs e) {
		}


		private void cmdApplyCutPlances_Click(object sender, RoutedEventArgs e) {
			// The dialog is modal. Once it closes, the group selection is reapplied and the zone
			// view redrawn.
			var wnd = new FrmCutPlanes(EL_PRITERO.UNIT_L, NorthDir, MainDir , X1, Y1, Z1, X2, Y2, Z2 , moduleDefineTable);
			wnd.ShowDialog();
			cmbPlotGroup_SelectionChanged(null, null);
			ShowPlot_forZoneView();
		}

		private void sldLowerLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
		}

		private void sldUpperLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
		}

		private void Window_KeyDown(object sender, KeyEventArgs e) {
			// WPF reports F10 through SystemKey. The camera returns to its default position
			// looking along (-1,-1,-1), then everything is zoomed to the GPS-scaled extents with a
			// factor of 1.5.
			if (e.SystemKey == Key.F10) {
				MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
			}
			else if (e.Key == Key.X) {
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}
			else if (e.Key == Key.Y) {
				// The small X offset keeps the look direction from being exactly parallel to the
				// up vector.
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0.001, -1, 0), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}
			else if (e.Key == Key.Z) {
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}

			// D, H, F and Subtract act in any review mode. The other letter keys and Add act only
			// in StressSystem mode.
			if (e.Key == Key.F) {
				FindElementCommand_Executed(null, null);
			}
			else if (e.Key == Key.C && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
			}
			else if (e.Key == Key.N && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				SmartViewOption_Click(MyCommands.ShowNodes, e);
			}
			else if (e.Key == Key.L && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				SmartViewOption_Click(MyCommands.ShowLoads, e);
			}
			else if (e.Key == Key.D) {
				SmartViewOption_Click(MyCommands.ShowDisplacements, e);
			}
			else if (e.Key == Key.S && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
			}
			else if (e.Key == Key.O && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				SmartViewOption_Click(MyCommands.ShowColumns, e);
			}
			else if (e.Key == Key.I && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
			}
			else if (e.Key == Key.H) {
				SmartViewOption_Click(MyCommands.ShowHotDeformed, e);
			}
			else if (e.Key == Key.Add && sPDFReviewMode == sPDFReviewModes.StressSystem) {
				IncreaseTextSizeCommand_Executed(null, null);
			}
			else if (e.Key == Key.Subtract) {
				DecreaseTextSizeCommand_Executed(null, null);
			}
		}



		public void Reset(List<SPDF> _sPDFs) {
			// The existing selection list is cleared in place before the new source list is
			// assigned.
			if (SelsPDFs != null) SelsPDFs.Clear();
			sPDFs = _sPDFs;
			PlotTools.ViewPortReset(MainViewPort);
			// The lists of the last group go, so the new group list's first entry is processed
			// once and the Plan group waits for its levels.
			cmbPlotGroup.SelectionChanged -= cmbPlotGroup_SelectionChanged;
			cmbPlotGroup.ItemsSource = null;
			cmbPlotGroup.SelectionChanged += cmbPlotGroup_SelectionChanged;
			// The level and section selectors are emptied too.
			cmbPlotLevel.ItemsSource = null;
			cmbPlotSection.ItemsSource = null;
			// The content-rendered setup is rerun to rebuild the selectors and the view.
			Window_ContentRendered(null, null);

		}
	}
}
