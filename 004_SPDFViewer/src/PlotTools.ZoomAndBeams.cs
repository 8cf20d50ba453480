/*
 * Fits an orthographic Helix camera around a set of points, and sorts StrSteel records into
 * column, transverse and longitudinal BEAM_3D lists for drawing. The three zoom methods share one
 * recipe. They take an axis-aligned box and scale it about its centre by zoomFactor. They then
 * place the camera a distance R back along its current look direction, looking at the centre. The
 * two builders fill lists that the caller owns. They scale coordinates by EL_PRITERO.GPS and swap
 * the section lengths dx and dz by north direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace SPDFViewer
{
	#region PlotTools
	public static partial class PlotTools
	{
		/// <summary>
		/// Fits the view to every PT_FROM and PT_TO endpoint in sReport.EL_3DMs. An empty list
		/// returns before the camera is touched.
		/// </summary>
		public static void ZoomAll_sReport(SReport sReport, double zoomFactor, HelixViewport3D mainViewPort)
		{
			if (sReport.EL_3DMs.Count == 0)
				return;

			// Union merges the from and to coordinates; it drops duplicates, which leaves the min
			// and max unchanged. Each bound enumerates the list again, so building the box takes
			// six passes.
			double xmin = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Min();
			double ymin = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Min();
			double zmin = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Min();

			double xmax = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Max();
			double ymax = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Max();
			double zmax = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Max();

			double X0 = 0.5 * (xmin + xmax);
			double Y0 = 0.5 * (ymin + ymax);
			double Z0 = 0.5 * (zmin + zmax);

			// Scales each bound about the centre. Example: xmin 0, xmax 10 and zoomFactor 1.2 give
			// X0 5, xmin -1 and xmax 11. Factors above 1 add margin and factors below 1 crop.
			xmin = X0 + (xmin - X0) * zoomFactor;
			ymin = Y0 + (ymin - Y0) * zoomFactor;
			zmin = Z0 + (zmin - Z0) * zoomFactor;

			xmax = X0 + (xmax - X0) * zoomFactor;
			ymax = Y0 + (ymax - Y0) * zoomFactor;
			zmax = Z0 + (zmax - Z0) * zoomFactor;

			// Without a camera controller there is no look direction to reuse, so only
			// orthographic mode is set.
			if (mainViewPort.CameraController != null)
			{
				Point3D p0 = new Point3D(X0, Y0, Z0);
				Vector3D v = mainViewPort.CameraController.CameraLookDirection;
				v.Normalize();

				Point3D p = new Point3D();
				// r is the box diagonal with Y doubled, so tall extents weigh more. Example: a 12
				// by 4 by 3 box gives sqrt(144 + 64 + 9), about 14.7.
				double r = MyFunctions.Dis(xmin, 2 * ymin, zmin, xmax, 2 * ymax, zmax);
				// R keeps the camera at least a fixed distance back. That distance is scaled by
				// 1/25.4 unless UNIT_L is M, then by GPS, so small models are still viewed from
				// outside.
				double R = Math.Max(r, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.M ? 1 : 1.0 / 25.4) * EL_PRITERO.GPS);
				// The camera sits R behind the centre along the look direction, so its position
				// plus the look vector v * R lands on p0.
				p.X = p0.X - v.X * R;
				p.Y = p0.Y - v.Y * R;
				p.Z = p0.Z - v.Z * R;

				// Orthographic is switched on before the cast so that Camera can be read as an
				// OrthographicCamera. Its width, r * 1.1, frames the diagonal with ten percent
				// margin.
				mainViewPort.Orthographic = true;
				(mainViewPort.Camera as OrthographicCamera).Width = r * 1.1;

				// SetView keeps the current look direction, fixes Y as up and animates the move
				// over 500 ms.
				mainViewPort.SetView(p, new Vector3D(v.X * R, v.Y * R, v.Z * R), new Vector3D(0, 1, 0), 500.0);
			}
			else
			{
				mainViewPort.Orthographic = true;
			}
		}

		/// <summary>
		/// Does the same fit as ZoomAll_sReport over a plain EL_PRITERO list, so a change to the
		/// framing in one method needs copying to the other.
		/// </summary>
		public static void ZoomAll_hGen(List<EL_PRITERO> eL_3DMs, double zoomFactor, HelixViewport3D mainViewPort)
		{
			if (eL_3DMs.Count == 0)
				return;

			double xmin = eL_3DMs.Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Min();
			double ymin = eL_3DMs.Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Min();
			double zmin = eL_3DMs.Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Min();

			double xmax = eL_3DMs.Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Max();
			double ymax = eL_3DMs.Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Max();
			double zmax = eL_3DMs.Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Max();

			double X0 = 0.5 * (xmin + xmax);
			double Y0 = 0.5 * (ymin + ymax);
			double Z0 = 0.5 * (zmin + zmax);

			xmin = X0 + (xmin - X0) * zoomFactor;
			ymin = Y0 + (ymin - Y0) * zoomFactor;
			zmin = Z0 + (zmin - Z0) * zoomFactor;

			xmax = X0 + (xmax - X0) * zoomFactor;
			ymax = Y0 + (ymax - Y0) * zoomFactor;
			zmax = Z0 + (zmax - Z0) * zoomFactor;

			if (mainViewPort.CameraController != null)
			{
				Point3D p0 = new Point3D(X0, Y0, Z0);
				Vector3D v = mainViewPort.CameraController.CameraLookDirection;
				v.Normalize();

				Point3D p = new Point3D();
				double r = MyFunctions.Dis(xmin, 2 * ymin, zmin, xmax, 2 * ymax, zmax);
				double R = Math.Max(r, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.M ? 1 : 1.0 / 25.4) * EL_PRITERO.GPS);
				p.X = p0.X - v.X * R;
				p.Y = p0.Y - v.Y * R;
				p.Z = p0.Z - v.Z * R;

				mainViewPort.Orthographic = true;
				(mainViewPort.Camera as OrthographicCamera).Width = r * 1.1;
				mainViewPort.SetView(p, new Vector3D(v.X * R, v.Y * R, v.Z * R), new Vector3D(0, 1, 0), 500.0);
			}
			else
			{
				mainViewPort.Orthographic = true;
			}
		}

		/// <summary>
		/// Clears the three output lists and refills them from strSteels for one model table,
		/// optionally narrowed by a level and a vertical section. The lists stay empty when
		/// strSteels is null or empty.
		/// </summary>
		public static void Create_Beam3Ds(ModuleDefineTable mdTbl, List<SPDF> sPDFs, List<StrSteel> strSteels, Level level, VSection vSection,
			List<BEAM_3D> transBEAM_3Ds, List<BEAM_3D> longiBEAM_3Ds, List<BEAM_3D> colBEAM_3Ds)
		{
			transBEAM_3Ds.Clear();
			longiBEAM_3Ds.Clear();
			colBEAM_3Ds.Clear();

			bool hasSrtStlData = false;

			double Elev1, Elev2;

			//1)Create BEAM_3Ds
			double X1, X2, Z1, Z2;
			// The section limits replace the range across MainDir. With MainDir X they bound X;
			// otherwise they bound Z. Example: MainDir X with a section from 100 to 200 gives X1
			// 100 and X2 200, and Z comes from the table.
			if (mdTbl.MainDir == "X")
			{
				Z1 = mdTbl.Z1;
				Z2 = mdTbl.Z2;
				X1 = vSection == null ? mdTbl.X1 : vSection.LowerVal;
				X2 = vSection == null ? mdTbl.X2 : vSection.UpperVal;
			}
			else
			{
				X1 = mdTbl.X1;
				X2 = mdTbl.X2;
				Z1 = vSection == null ? mdTbl.Z1 : vSection.LowerVal;
				Z2 = vSection == null ? mdTbl.Z2 : vSection.UpperVal;
			}

			// A level narrows the elevation range; without one, the table's EL1 and EL2 are used.
			Elev1 = level == null ? mdTbl.EL1 : level.LowerEL;
			Elev2 = level == null ? mdTbl.EL2 : level.UpperEL;

			// Only the column selection uses vBox; beams below are tested against the full table
			// bounds.
			VBOX vBox = new VBOX(X1, Elev1, Z1, X2, Elev2, Z2);

			//(1A) From StrSteel.db
			if (strSteels != null && strSteels.Count > 0)
			{
				hasSrtStlData = true;

				double dx = 0;
				double dz = 0;

				var inColumns = strSteels.Where(r => r.IsColumn && r.IsInside(vBox, mdTbl.MainDir));
				// A beam is kept when either endpoint lies inside the table's X-Z rectangle,
				// bounds inclusive, so beams crossing its edge are included.
				var inBeams = strSteels.Where(r => !r.IsColumn
					&& ((r.X1 >= mdTbl.X1 && r.X1 <= mdTbl.X2 && r.Z1 >= mdTbl.Z1 && r.Z1 <= mdTbl.Z2) || (r.X2 >= mdTbl.X1 && r.X2 <= mdTbl.X2 && r.Z2 >= mdTbl.Z1 && r.Z2 <= mdTbl.Z2)));

				foreach (StrSteel p in inColumns)
				{
					// Columns are drawn vertically at X91 and Z91. With a level, the bottom is
					// raised to at least LowerEL9 and the top lowered to at most UpperEL9, which
					// clips the column to that level's range.
					Point3D p1 = new Point3D(p.X91 * EL_PRITERO.GPS, Math.Max(p.Y91, level == null ? p.Y91 : level.LowerEL9) * EL_PRITERO.GPS, p.Z91 * EL_PRITERO.GPS);
					Point3D p2 = new Point3D(p.X91 * EL_PRITERO.GPS, Math.Min(p.Y92, level == null ? p.Y92 : level.UpperEL9) * EL_PRITERO.GPS, p.Z91 * EL_PRITERO.GPS);

					// With north along -X, the north length goes to dx and the east length to dz;
					// otherwise the two are swapped.
					if (mdTbl.NorthDir == "-X")
					{ dx = p.NorthLen * EL_PRITERO.GPS; dz = p.EastLen * EL_PRITERO.GPS; }
					else
					{ dx = p.EastLen * EL_PRITERO.GPS; dz = p.NorthLen * EL_PRITERO.GPS; }

					BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
					colBEAM_3Ds.Add(beam_3D);
				}

				Vector3D fd;
				// fd is the table's longer plan axis, and Z when both spans are equal.
				if (RalleTro.Extensions.DoubleExtensions.Abs(mdTbl.X2 - mdTbl.X1) > RalleTro.Extensions.DoubleExtensions.Abs(mdTbl.Z2 - mdTbl.Z1))
				{ fd = new Vector3D(1, 0, 0);  }
				else
				{ fd = new Vector3D(0, 0, 1); }

				foreach (StrSteel p in inBeams)
				{
					Point3D p1 = new Point3D(p.X91 * EL_PRITERO.GPS, p.Y91 * EL_PRITERO.GPS, p.Z91 * EL_PRITERO.GPS);
					Point3D p2 = new Point3D(p.X92 * EL_PRITERO.GPS, p.Y92 * EL_PRITERO.GPS, p.Z92 * EL_PRITERO.GPS);

					if (mdTbl.NorthDir == "-X")
					{ dx = p.NorthLen * EL_PRITERO.GPS; dz = p.EastLen * EL_PRITERO.GPS; }
					else
					{ dx = p.EastLen * EL_PRITERO.GPS; dz = p.NorthLen * EL_PRITERO.GPS; }

					// A beam whose VDir is within 0.01 of perpendicular to fd is transverse. Every
					// other beam, diagonals included, goes to longiBEAM_3Ds.
					if (RalleTro.Extensions.DoubleExtensions.Abs(Vector3D.DotProduct(p.VDir, fd)) < 0.01)
					{
						BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
						transBEAM_3Ds.Add(beam_3D);
					}
					else
					{
						BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
						longiBEAM_3Ds.Add(beam_3D);
					}

				}
			}
		}

		/// <summary>
		/// Rebuilds colBEAM_3Ds and appends to transBEAM_3Ds and longiBEAM_3Ds, which this method
		/// does not clear. sPDFs must be non-empty when strColumns has items, because Min and Max
		/// throw on an empty sequence.
		/// </summary>
		public static void Create_Column3Ds(List<SPDF> sPDFs, List<StrSteel> strColumns, 
			List<BEAM_3D> colBEAM_3Ds, List<BEAM_3D> transBEAM_3Ds, List<BEAM_3D> longiBEAM_3Ds)
		{
			double dx = 0;
			double dz = 0;

			colBEAM_3Ds.Clear();


			//1)Create BEAM_3Ds
			if (strColumns != null && strColumns.Count > 0)
			{
				double wy = 0;
				// The plan bounds are the union of every SPDF's VBox.
				double x1 = sPDFs.Min(r => r.VBox.X1);
				double x2 = sPDFs.Max(r => r.VBox.X2);
				double z1 = sPDFs.Min(r => r.VBox.Z1);
				double z2 = sPDFs.Max(r => r.VBox.Z2);

				double y1 = sPDFs.Min(r => r.VBox.Y1);
				double y2 = sPDFs.Max(r => r.VBox.Y2);

				// Coordinate-table points from each SPDF's sReport and sGenM decide which columns
				// are kept.
				List<CII_COOR_TBL> cII_COOR_TBLs = new List<CII_COOR_TBL>();
				foreach (SPDF p in sPDFs)
				{
					if (p.sReport != null) cII_COOR_TBLs.AddRange(p.sReport.CII_COOR_TBLs);
					if (p.sGenM != null) cII_COOR_TBLs.AddRange(p.sGenM.CII_COOR_TBLs);
				}

				string northdir = "-X";
				// North is -Z only when every SPDF reports -Z; any mix falls back to -X.
				if (sPDFs.Where(r => r.NorthDir == "-Z").Count() == sPDFs.Count()) northdir = "-Z";

				double shiftX = 0.0;
				double shiftY = 0.0;
				double shiftZ = 0.0;
				CII_COOR_TBL.ReturnShiftXYZ(ref shiftX, ref shiftY, ref shiftZ);

				// A column is kept when its X1, Y1, Z1 point lies within a UNIT_L-dependent
				// distance of at least one coordinate-table point.
				var inColumns = strColumns.Where(a => a.IsColumn && cII_COOR_TBLs.Where(
					b => MyFunctions.Dis(a.X1, a.Y1, a.Z1, b.COOR_X, b.COOR_Y, b.COOR_Z) < (EL_PRITERO.UNIT_L == Unit_Ls.M ? 9000 : 355)).Count() > 0);

				foreach (StrSteel p in inColumns)
				{
					// Column ends get the shift from ReturnShiftXYZ before scaling by GPS. Both
					// ends share X1 and Z1, so each column runs vertically from Y1 to Y2.
					Point3D p1 = new Point3D((p.X1 + shiftX) * EL_PRITERO.GPS, (p.Y1 + shiftY) * EL_PRITERO.GPS, (p.Z1 + shiftZ) * EL_PRITERO.GPS);
					Point3D p2 = new Point3D((p.X1 + shiftX) * EL_PRITERO.GPS, (p.Y2 + shiftY) * EL_PRITERO.GPS, (p.Z1 + shiftZ) * EL_PRITERO.GPS);

					if (northdir == "-X")
					{ dx = p.NorthLen * EL_PRITERO.GPS; dz = p.EastLen * EL_PRITERO.GPS; }
					else
					{ dx = p.EastLen * EL_PRITERO.GPS; dz = p.NorthLen * EL_PRITERO.GPS; }

					BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
					colBEAM_3Ds.Add(beam_3D);
				}

				wy = 900;
				if (EL_PRITERO.UNIT_L == Unit_Ls.INCH) wy /= 25.4; 

				y1 -= wy;
				y2 += wy;

				Vector3D fd;
				// fd is the longer plan axis of the combined bounds, and Z when both spans are
				// equal.
				if (RalleTro.Extensions.DoubleExtensions.Abs(x2 - x1) > RalleTro.Extensions.DoubleExtensions.Abs(z2 - z1)) { fd = new Vector3D(1, 0, 0); } else { fd = new Vector3D(0, 0, 1); }

				var inBeams = strColumns.Where(r => !r.IsColumn
					&& ((r.X1 >= x1 && r.X1 <= x2 && r.Z1 >= z1 && r.Z1 <= z2) || (r.X2 >= x1 && r.X2 <= x2 && r.Z2 >= z1 && r.Z2 <= z2)));

				foreach (StrSteel p in inBeams)
				{
					Point3D p1 = new Point3D(p.X91 * EL_PRITERO.GPS, p.Y91 * EL_PRITERO.GPS, p.Z91 * EL_PRITERO.GPS);
					Point3D p2 = new Point3D(p.X92 * EL_PRITERO.GPS, p.Y92 * EL_PRITERO.GPS, p.Z92 * EL_PRITERO.GPS);

					if (northdir == "-X")
					{ dx = p.NorthLen * EL_PRITERO.GPS; dz = p.EastLen * EL_PRITERO.GPS; }
					else
					{ dx = p.EastLen * EL_PRITERO.GPS; dz = p.NorthLen * EL_PRITERO.GPS; }

					// Here a beam goes to longiBEAM_3Ds only when it is nearly parallel to fd,
					// above 0.99, and to transBEAM_3Ds when it is below 0.01. Beams between the
					// two are dropped, unlike in Create_Beam3Ds.
					if (RalleTro.Extensions.DoubleExtensions.Abs(Vector3D.DotProduct(p.VDir, fd)) > 0.99)
					{
						BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
						longiBEAM_3Ds.Add(beam_3D);
						continue;
					}

					if (RalleTro.Extensions.DoubleExtensions.Abs(Vector3D.DotProduct(p.VDir, fd)) < 0.01)
					{
						BEAM_3D beam_3D = new BEAM_3D(p1, p2, dx, dz, p.Name, p.East1, p.North1, p.Elev1, p.East2, p.North2, p.Elev2);
						transBEAM_3Ds.Add(beam_3D);
					}
				}
			}
		}

		/// <summary>
		/// Fits the camera to a box given by two corners instead of a list, using the same steps as
		/// the other zoom methods but a 1000 ms animation.
		/// </summary>
		public static void ZoomAll_sReports(double x1, double y1, double z1, double x2, double y2, double z2, double zoomFactor, HelixViewport3D mainViewPort)
		{
			double X0 = 0.5 * (x1 + x2);
			double Y0 = 0.5 * (y1 + y2);
			double Z0 = 0.5 * (z1 + z2);

			x1 = X0 + (x1 - X0) * zoomFactor;
			y1 = Y0 + (y1 - Y0) * zoomFactor;
			z1 = Z0 + (z1 - Z0) * zoomFactor;

			x2 = X0 + (x2 - X0) * zoomFactor;
			y2 = Y0 + (y2 - Y0) * zoomFactor;
			z2 = Z0 + (z2 - Z0) * zoomFactor;

			Point3D p0 = new Point3D(X0, Y0, Z0);
			Vector3D v = mainViewPort.CameraController.CameraLookDirection;
			v.Normalize();

			Point3D p = new Point3D();
			// The look direction is normalized, and the distance has the same minimum as the
			// other zoom methods. CameraController is used with no null check.
			double r = MyFunctions.Dis(x1, 2 * y1, z1, x2, 2 * y2, z2);
			double R = Math.Max(r, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.M ? 1 : 1.0 / 25.4) * EL_PRITERO.GPS);
			p.X = p0.X - v.X * R;
			p.Y = p0.Y - v.Y * R;
			p.Z = p0.Z - v.Z * R;

			mainViewPort.Orthographic = true;
			(mainViewPort.Camera as OrthographicCamera).Width = r * 1.1;
			mainViewPort.SetView(p, new Vector3D(v.X * R, v.Y * R, v.Z * R), new Vector3D(0, 1, 0), 1000.0);
		}
    }
    #endregion
}
