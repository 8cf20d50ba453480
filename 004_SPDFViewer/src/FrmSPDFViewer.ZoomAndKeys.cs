/*
 * Fits the 3D viewport camera to the combined bounds of the models shown in the current comparison
 * mode, and maps keyboard keys to view and display commands. ZoomAll collects min/max coordinates
 * scaled by EL_PRITERO.GPS. It then scales that box by zoomFactor around its centre and places an
 * orthographic camera back along the current look direction. Window_KeyDown resets or reorients
 * the camera and then calls ZoomAll(1), or forwards other keys to the form's command handlers.
 * Both methods do nothing while sGenM and sReport are both null.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System.Windows.Media.Media3D;

namespace SPDFViewer {
	public partial class FrmSPDFViewer : Window {

		/// <summary>
		/// This fits the camera to the bounding box of whichever models are visible in the current
		/// view mode. Coordinates are multiplied by EL_PRITERO.GPS before they are compared.
		/// </summary>
		public void ZoomAll(double zoomFactor) {
			if (sGenM == null && sReport == null) return;
			// The ±1e12 sentinels leave min above max when no branch fills them, so with a
			// positive zoomFactor the size check further down fails and the camera is left
			// unchanged.
			double minX = Math.Pow(10, 12), minY = Math.Pow(10, 12), minZ = Math.Pow(10, 12), maxX = -Math.Pow(10, 12), maxY = -Math.Pow(10, 12), maxZ = -Math.Pow(10, 12);
			// In IFC mode the IFC model's coordinate table sets the box, and the stress elements
			// are added only when they have coordinates and do not come from a systems PDF.
			if (sPDFViewMode == sPDFViewModes.StressVSIFC && sPDF_IFC != null) {
				minX = sPDF_IFC.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
				minY = sPDF_IFC.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
				minZ = sPDF_IFC.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
				maxX = sPDF_IFC.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
				maxY = sPDF_IFC.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
				maxZ = sPDF_IFC.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
				// The current bounds are passed by ref to ReturnBoundary together with the stress
				// element models.
				if (sPDF_Stress != null && sPDF_Stress.sReport != null && sPDF_Stress.sReport.CII_COOR_TBLs.Count > 0 && !sPDF_Stress.IsSystemsPDF) {
					EL_PRITERO.ReturnBoundary(sPDF_Stress.sReport.EL_3DMs, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
				}
			} else if (sPDFViewMode == sPDFViewModes.DesignVSStress) {
				// The design model sets the box only when it has a single ISO source and at least
				// one coordinate row.
				if (sPDF.IsWithISOSource && sPDF.sGenM.CII_COOR_TBLs.Count() > 0 && !sPDF.IsISOSourceforMultiple) {
					minX = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS; minY = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS; minZ = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
					maxX = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS; maxY = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS; maxZ = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
				} if (sReport != null && sPDF.sReport.CII_COOR_TBLs.Count() > 0) {
					// Each axis is compared separately, so the result is the union of both models'
					// boxes and not just the report's box.
					var minXTemp = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS; if (minXTemp < minX) minX = minXTemp;
					var maxXTemp = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS; if (maxXTemp > maxX) maxX = maxXTemp;
					var minYTemp = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS; if (minYTemp < minY) minY = minYTemp;
					var maxYTemp = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS; if (maxYTemp > maxY) maxY = maxYTemp;
					var minZTemp = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS; if (minZTemp < minZ) minZ = minZTemp;
					var maxZTemp = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS; if (maxZTemp > maxZ) maxZ = maxZTemp;
				}
			} else if (sPDFViewMode == sPDFViewModes.DesignVSDesign) {
				// The method returns with the camera untouched when neither the current nor the
				// old design has an ISO source.
				if (!sPDF.IsWithISOSource && (sPDF_Old == null || !sPDF_Old.IsWithISOSource)) return;
				// With a single ISO source the box is built from coordinate tables; with multiple
				// sources it comes from the precomputed VBox.
				if (!sPDF.IsISOSourceforMultiple) {
					if (sPDF.IsWithISOSource) {
						minX = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS; minY = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS; minZ = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
						maxX = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS; maxY = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS; maxZ = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
					} if (sPDF_Old != null && sPDF_Old.sGenM != null && sPDF_Old.IsWithISOSource && sPDF_Old.sGenM.CII_COOR_TBLs.Count() > 0) {
						var minXTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS; if (minXTemp < minX) minX = minXTemp;
						var maxXTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS; if (maxXTemp > maxX) maxX = maxXTemp;
						var minYTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS; if (minYTemp < minY) minY = minYTemp;
						var maxYTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS; if (maxYTemp > maxY) maxY = maxYTemp;
						var minZTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS; if (minZTemp < minZ) minZ = minZTemp;
						var maxZTemp = sPDF_Old.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS; if (maxZTemp > maxZ) maxZ = maxZTemp;
					}
				} else {
					// The VBox corners are offset by the static CII_COOR_TBL shift before scaling,
					// which keeps them in the same frame as the shifted coordinate tables.
					minX = (sPDF.VBox.X1 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS; minY = (sPDF.VBox.Y1 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS; minZ = (sPDF.VBox.Z1 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;
					maxX = (sPDF.VBox.X2 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS; maxY = (sPDF.VBox.Y2 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS; maxZ = (sPDF.VBox.Z2 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;
				}
			} else if (sPDFViewMode == sPDFViewModes.StressVSStress) {
				// The current stress report sets the box and the old report widens it, so both
				// runs fit in view.
				if (sPDF.sReport != null && sPDF.sReport.CII_COOR_TBLs.Count() > 0) {
					minX = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
					maxX = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
					minY = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
					maxY = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
					minZ = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
					maxZ = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
				} if (sPDF_Old != null && sPDF_Old.sReport != null && sPDF_Old.sReport.CII_COOR_TBLs.Count() > 0) {
					var minXTemp = sPDF_Old.sReport.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS; if (minXTemp < minX) minX = minXTemp;
					var maxXTemp = sPDF_Old.sReport.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS; if (maxXTemp > maxX) maxX = maxXTemp;
					var minYTemp = sPDF_Old.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS; if (minYTemp < minY) minY = minYTemp;
					var maxYTemp = sPDF_Old.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS; if (maxYTemp > maxY) maxY = maxYTemp;
					var minZTemp = sPDF_Old.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS; if (minZTemp < minZ) minZ = minZTemp;
					var maxZTemp = sPDF_Old.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS; if (maxZTemp > maxZ) maxZ = maxZTemp;
				}
			} else if (sPDFViewMode == sPDFViewModes.StressVSNEW) {
				// The new model's elements count only while IsViewSGenM is set.
				if (IsViewSGenM && sPDF_NEW != null && sPDF_NEW.sGenM != null) {
					EL_PRITERO.ReturnBoundary(sPDF_NEW.sGenM.EL_3DMs, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
				} if (sPDF_Stress != null && sPDF_Stress.sReport != null) {
					// The stress elements are added only when there is no new geometry or only
					// overlapping elements are shown.
					if (sPDF_NEW == null || sPDF_NEW.sGenM == null || sPDF_NEW.sGenM.EL_3DMs.Count() == 0 || IsViewOverwrappedELsOnly) {
						EL_PRITERO.ReturnBoundary(sPDF_Stress.sReport.EL_3DMs, ref minX, ref minY, ref minZ, ref maxX, ref maxY, ref maxZ);
					}
				}
			}
			// Example: minX = 0, maxX = 100, zoomFactor = 1.2 gives xc = 50, so minX becomes 50 −
			// 50·1.2 = −10 and maxX becomes 110.
			double xc = 0.5 * (minX + maxX), yc = 0.5 * (minY + maxY), zc = 0.5 * (minZ + maxZ);
			minX = xc + (minX - xc) * zoomFactor; minY = yc + (minY - yc) * zoomFactor; minZ = zc + (minZ - zc) * zoomFactor;
			maxX = xc + (maxX - xc) * zoomFactor; maxY = yc + (maxY - yc) * zoomFactor; maxZ = zc + (maxZ - zc) * zoomFactor;
			// A box with zero size on an axis still passes the check; only an inverted box, from
			// unfilled sentinels, is skipped.
			if (maxX - minX >= 0 && maxY - minY >= 0 && maxZ - minZ >= 0) {
				var point = new Point3D(xc, yc, zc);
				var vector = MainViewPort.CameraController.CameraLookDirection;
				// The direction is normalised so that factor below acts as a true distance from
				// the centre.
				vector.Normalize();
				Point3D pointCamPos = new Point3D();
				// The Y extents are doubled before being handed to Dis, so vertical spread weighs
				// twice as much in dist.
				double dist = MyFunctions.Dis(minX, 2 * minY, minZ, maxX, 2 * maxY, maxZ);
				// The lower limit is 20000 in millimetres, or the same length in inches (×1/25.4)
				// for other units, scaled by GPS, so a tiny model does not pull the camera inside
				// it.
				double factor = Math.Max(dist, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748) * EL_PRITERO.GPS);
				// The camera sits factor units behind the centre, opposite the look direction.
				pointCamPos.X = point.X - vector.X * factor;
				pointCamPos.Y = point.Y - vector.Y * factor;
				pointCamPos.Z = point.Z - vector.Z * factor;
				// Orthographic view width is dist·1.1, which leaves a 10% margin around the fitted
				// extent.
				MainViewPort.Orthographic = true;
				(MainViewPort.Camera as OrthographicCamera).Width = dist * 1.1;
				// The look vector has length factor, so it ends at the box centre; the change
				// animates over 500 ms.
				MainViewPort.SetView(pointCamPos, new Vector3D(vector.X * factor, vector.Y * factor, vector.Z * factor), new Vector3D(0, 1, 0), 500);
			}
		}

		private void Window_KeyDown(object sender, KeyEventArgs e) {
			if (sGenM == null && sReport == null) return;
			// WPF reports F10 through SystemKey, not Key. F10 restores the default camera with a
			// diagonal view and then refits.
			if (e.SystemKey == Key.F10) {
				MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
				ZoomAll(1);
				return;
			} if (sGenM != null && sGenM.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Count() != 0 && !IsSearchTextFocused) {
				if (e.Key == Key.X) {
					MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), 0); ZoomAll(1);
				} else if (e.Key == Key.Y) {
					// The tiny X component keeps the downward look direction from being exactly
					// parallel to the (0,1,0) up vector.
					MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0.001, -1, 0), new Vector3D(0, 1, 0), 0); ZoomAll(1);
				} else if (e.Key == Key.Z) {
					MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 0); ZoomAll(1);
				}
			} if (!IsSearchTextFocused) {
				// Letter shortcuts are skipped while searching, so typing in the search box does
				// not toggle view options.
				if (e.Key == Key.F) {
					FindElementCommand_Executed(null, null);
				} else if (e.Key == Key.C) {
					// The command object is passed as the sender, which the handler can use to
					// tell which option was requested.
					ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
				} else if (e.Key == Key.N) {
					SmartViewOption_Click(MyCommands.ShowNodes, e);
				} else if (e.Key == Key.L) {
					SmartViewOption_Click(MyCommands.ShowLoads, e);
				} else if (e.Key == Key.D) {
					SmartViewOption_Click(MyCommands.ShowDisplacements, e);
				} else if (e.Key == Key.S) {
					SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
				} else if (e.Key == Key.O) {
					SmartViewOption_Click(MyCommands.ShowColumns, e);
				} else if (e.Key == Key.I) {
					SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
				} else if (e.Key == Key.H) {
					SmartViewOption_Click(MyCommands.ShowHotDeformed, e);
				} else if (e.Key == Key.Add) {
					// Key.Add and Key.Subtract are the numeric keypad plus and minus keys.
					IncreaseTextSizeCommand_Executed(null, null);
				} else if (e.Key == Key.Subtract) {
					DecreaseTextSizeCommand_Executed(null, null);
				}
			}
		}
	}
}
