/*
 * Builds the 3D solid and wireframe geometry for each piping element of the SGenM model held by
 * the given SPDF, and stores the results in sGenM.EL_3DMs. Elements are chosen in one of two ways:
 * all of them, or, when a view box is given, those whose two end nodes lie inside the box. In the
 * view-box case the list also takes in segment middles and the successors of bends. Each chosen
 * element, in EL_REF_SORT order, becomes an EL_PRITERO carrying an elbow, flange, valve, rigid
 * stub, reducer or straight pipe mesh. The offset cX/cY/cZ carries the tangent point of an elbow
 * into the next iteration. After meshing, NPS labels and schedule text are filled in from pipe
 * size or OD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;

namespace RalleTro
{
	public static partial class PlotTools
	{
		public static void Create_Elements3D_sGenM(object sPDF, bool isLatest, bool isStressed, int showCase, Unit_Ls unitL, List<REF_FILES_TBL> _rEF_FILES_TBL = null, VBOX vBOX = null)
		{
			S_GenM.SGenM sGenM = (sPDF as SPDF).sGenM;
			// Clearing happens before the empty-table checks, so those early returns leave EL_3DMs
			// empty rather than stale.
			sGenM.EL_3DMs.Clear();

			// Offset from an elbow's corner node to its tangent point on the next leg. It is set
			// by an elbow and zeroed after any non-elbow, so only the element right after an elbow
			// starts shifted.
			double cX = 0, cY = 0, cZ = 0;
			// Library flange sizes (RB_REF1, RB_REF3) are multiplied by this, giving 1/25.4 for
			// inch plots and 1 otherwise.
			double conv_from_mm = 1;
			if (unitL == Unit_Ls.inch) conv_from_mm = 1.0 / 25.4;

			System.Windows.Media.Media3D.MeshGeometry3D mm3D;
			HelixToolkit.Wpf.LinesVisual3D lVis3D;

			// Latest and not stressed gives LightGreen with 1.1, not latest and stressed gives
			// LightGray with 0.9, and every other mix keeps LightPink with 1. thScale multiplies
			// mesh angular divisions, e.g. a pipe gets 9 × 1.1 = 9.9 before conversion to int.
			double thScale = 1;
			System.Windows.Media.Color fillColor = System.Windows.Media.Colors.LightPink;
			if (isLatest && !isStressed)
			{
				fillColor = System.Windows.Media.Colors.LightGreen;
				thScale = 1.1;
			}
			else if (!isLatest & isStressed)
			{
				fillColor = System.Windows.Media.Colors.LightGray;
				thScale = 0.9;
			}

			// Wire thickness is 10 for showCase 11 and 0.9 for every other case, including 101.
			double wThk = 0.9;
			if (showCase == 11)
				wThk = 10;
			else if (showCase == 101)
				wThk = 0.9;

			// Diameter multiplier: showCase 1, 11 or 101 gives 1.1 for latest and 1.05 otherwise,
			// and other cases give 1.0 and 0.95. The latest model therefore always draws slightly
			// thicker than the other.
			double pScale;
			if ((showCase == 1 || showCase == 11 || showCase == 101))
			{
				if (isLatest) pScale = 1.1;
				else pScale = 1.05;
			}
			else
			{
				if (isLatest) pScale = 1.0;
				else pScale = 0.95;
			}

			if (sGenM.CII_EL_TBLs == null) return;
			if (sGenM.CII_EL_TBLs.Count() == 0) return;

			List<CII_EL_TBL> el_TBLs;
			if (vBOX == null)
			{
				// With no view box, every element row is drawn.
				el_TBLs = sGenM.CII_EL_TBLs.OrderBy(r => r.EL_REF_SORT).ToList();
			}
			else
			{
				// The box is widened by 4 in each direction when the static EL_PRITERO.UNIT_L is
				// inch and by 100 otherwise. This reads the static value, not the unitL parameter,
				// and the strict comparisons exclude a node lying exactly on the widened edge.
				double tol = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 4 : 100;
				var nODEs = sGenM.CII_COOR_TBLs.Where(r => r.COOR_X > vBOX.X1 - tol && r.COOR_X < vBOX.X2 + tol &&
														   r.COOR_Y > vBOX.Y1 - tol && r.COOR_Y < vBOX.Y2 + tol &&
														   r.COOR_Z > vBOX.Z1 - tol && r.COOR_Z < vBOX.Z2 + tol).Select(r => r.COOR_NODE).ToList();

				// An element is kept only when both end nodes are inside the widened box, so one
				// crossing the box edge is dropped.
				el_TBLs = sGenM.CII_EL_TBLs.Where(r => nODEs.Contains(r.EL_FROM) && nODEs.Contains(r.EL_TO)).OrderBy(r => r.EL_REF_SORT).ToList();
				// el_TBLs is passed by reference for each distinct segment number, and everything
				// below works on whatever the list holds afterwards.
				foreach (int segNo in el_TBLs.Select(r => r.EL_REF_SEGNO).Distinct().ToList())
				{
					sGenM.AddMiddleELIDsForASegment(segNo, el_TBLs);
				}

				// This loop repeats until no kept bend (EL_BENDAUX > 0) lacks its successor at
				// EL_REF_SORT + 1, pulling missing successors from the full table. An elbow mesh
				// needs that next element for its second tangent point. For example, if bend 40 is
				// kept and 41 lies outside the box, 41 is appended; if 41 is also a bend, the next
				// pass adds 42. The loop also stops as soon as a successor is absent from the full
				// table.
				bool b = false;
				do
				{
					// This left-join query is lazy, so Count and ToList each re-run it against the
					// current el_TBLs.
					var r2D =
					(from r1 in el_TBLs.Where(r => r.EL_BENDAUX > 0)
					 join r2 in el_TBLs on r1.EL_REF_SORT + 1 equals r2.EL_REF_SORT into r2DL
					 from r2 in r2DL.DefaultIfEmpty()
					 where r2 == null
					 select r1);

					if (r2D.Count() > 0)
					{
						foreach (var r1 in r2D.ToList())
						{
							var dr = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == r1.EL_REF_SORT + 1).FirstOrDefault();
							if (dr != null)
							{
								el_TBLs.Add(dr);
							}
							else
							{
								b = true;
							}
						}
					}
					else
					{
						b = true;
					}
				} while (!b);
			}

			// The list is sorted again because successors were appended at the end, and the offset
			// carried between iterations depends on this order.
			foreach (var el_TBL in el_TBLs.OrderBy(r => r.EL_REF_SORT))
			{
				// The EL_PRITERO is built from the full-table row with the same EL_ID, and First
				// throws if there is none.
				EL_PRITERO el_PRITERO = new EL_PRITERO(sGenM.CII_EL_TBLs.First(s => s.EL_ID == el_TBL.EL_ID), sGenM.CII_COOR_TBLs, sGenM.CII_RIGID_TBLs, _rEF_FILES_TBL);

				/////////////////////////////////////////////////////////////////////////////////FITTING
				if (el_PRITERO.IsElbow)
				{
					// showCase 2 paints every element type LightGreen; otherwise each type keeps
					// its own brush.
					if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
					else el_PRITERO.DColor = System.Windows.Media.Brushes.Blue;

					// Elbow points: Point1 is the start (plus any offset from a preceding elbow),
					// PointB the corner node, PointA the tangent point back along this element,
					// and Point2 the tangent point along the next element.
					MeshElbow3D meshElbow3D = new MeshElbow3D
					{
						ThetaDivFactor = thScale
					};

					meshElbow3D.Point1 = System.Windows.Media.Media3D.Point3D.Add(el_PRITERO.PT_FROM, new System.Windows.Media.Media3D.Vector3D(cX, cY, cZ));
					meshElbow3D.PointB = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);

					var bend = sGenM.CII_BEND_TBLs.Where(r => r.BEND_ID == el_PRITERO.EL_TBL.EL_BENDAUX).FirstOrDefault();

					// Skipping here also skips the offset reset, so cX..cZ keep their earlier
					// values, and the element is not added to EL_3DMs.
					if (bend == null) continue;
					// Tangent length is R·tan(angle/2), times GPS. For example, R = 1.5 with a 90°
					// bend gives tan 45° = 1, so bR = 1.5·GPS.
					double bR = bend.BEND_R * Math.Tan(0.5 * bend.BEND_DEG * Math.PI / 180.0) * EL_PRITERO.GPS;
					meshElbow3D.PointA = System.Windows.Media.Media3D.Point3D.Add(meshElbow3D.PointB, -bR * new System.Windows.Media.Media3D.Vector3D(el_PRITERO.EL_TBL.EL_REF_VX, el_PRITERO.EL_TBL.EL_REF_VY, el_PRITERO.EL_TBL.EL_REF_VZ));

					// The next element is looked up in the full table, not el_TBLs. If there is
					// none, the elbow is skipped.
					var el_nxt = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == el_PRITERO.EL_TBL.EL_REF_SORT + 1).FirstOrDefault();
					if (el_nxt == null) continue;
					// Next iteration's pipe or rigid stub starts at PT_FROM + this offset, which
					// equals Point2, so it begins where the arc ends instead of at the corner.
					cX = bR * el_nxt.EL_REF_VX;
					cY = bR * el_nxt.EL_REF_VY;
					cZ = bR * el_nxt.EL_REF_VZ;

					meshElbow3D.Point2 = System.Windows.Media.Media3D.Point3D.Add(meshElbow3D.PointB, new System.Windows.Media.Media3D.Vector3D(cX, cY, cZ));

					meshElbow3D.PointC = MyFunctions.Get_Bend_Centre_PT(meshElbow3D.PointA, meshElbow3D.Point2, meshElbow3D.PointB);

					meshElbow3D.Diameter = el_TBL.EL_OD * pScale * EL_PRITERO.GPS;
					meshElbow3D.Fill = el_PRITERO.DColor;
					meshElbow3D.Create();

					el_PRITERO.V3D = meshElbow3D;
					// Every branch follows the same pattern: V3D holds the solid, L3D a
					// LinesVisual3D built from GetWires positions in fillColor, and DLColor that
					// same color.
					mm3D = meshElbow3D.GetWires();
					lVis3D = new();
					lVis3D.Color = fillColor;
					lVis3D.Thickness = wThk;
					lVis3D.Points = mm3D.Positions;
					el_PRITERO.L3D = lVis3D;
					el_PRITERO.DLColor = fillColor;
				}
				/////////////////////////////////////////////////////////////////////////////////RIGIDS                                
				else if (el_PRITERO.IsRB)
				{
					// Rigid elements become a flange when IsFlange is set, a valve when the rigid
					// row has a non-null RIGI_REF_TAG, and otherwise a fixed-size stub.
					if (el_PRITERO.IsFlange)
					{
						if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
						else el_PRITERO.DColor = System.Windows.Media.Brushes.Green;

						MeshFlange3D meshFlange3D = new MeshFlange3D
						{
							ThetaDivFactor = thScale
						};

						double flg_l = el_PRITERO.PT_FROM.DistanceTo(el_PRITERO.PT_TO);

						// This left-joins the rigid row to library FLG rows on size, rating and
						// connection. With no match, the outer diameter falls back to 2 × OD and
						// the thickness to half the element length. ftp is null only when no rigid
						// row has this id.
						var ftp = (from r1 in sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == el_TBL.EL_RBAUX)
								   join r2 in LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1.HasValue && r.RB_REF3.HasValue)
																 on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI, CONN = r1.RIGI_REF_CONN } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI, CONN = r2.RB_CONN } into r2L
								   from r2 in r2L.DefaultIfEmpty()
								   select new { r1.RIGI_REF_CONN, r1.RIGI_REF_NODE, DIA3 = r2 == null ? el_PRITERO.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS : (double)r2.RB_REF1 * conv_from_mm * EL_PRITERO.GPS, FThk = r2 == null ? flg_l * 0.5 : (double)r2.RB_REF3 * conv_from_mm * EL_PRITERO.GPS }).FirstOrDefault();
						if (ftp == null) continue;

						// Point2 is the TO end when RIGI_REF_NODE equals EL_TO, and the FROM end
						// otherwise.
						if (el_PRITERO.EL_TO == ftp.RIGI_REF_NODE)
						{
							meshFlange3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X, el_PRITERO.PT_FROM.Y, el_PRITERO.PT_FROM.Z);
							meshFlange3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);
						}
						else
						{
							meshFlange3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);
							meshFlange3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X, el_PRITERO.PT_FROM.Y, el_PRITERO.PT_FROM.Z);
						}

						// This is the point FThk away from Point2 toward Point1, i.e. (P1·FThk +
						// P2·(L − FThk)) / L. For example, L = 100 and FThk = 20 give 0.2·P1 +
						// 0.8·P2.
						meshFlange3D.PointC = ((meshFlange3D.Point1.Multiply(ftp.FThk) + (meshFlange3D.Point2.Multiply(flg_l - ftp.FThk)).ToVector3D()).Multiply(1.0 / flg_l));
						meshFlange3D.Diameter1 = el_PRITERO.EL_TBL.EL_OD * pScale * EL_PRITERO.GPS;
						// The hub is weighted two parts pipe OD to one part flange diameter. For
						// example, OD·GPS = 100 and DIA3 = 160 give (200 + 160) / 3 = 120 before
						// pScale, and DIA3 already includes GPS.
						meshFlange3D.Diameter2 = (2 * el_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS + ftp.DIA3) / 3.0 * pScale;
						meshFlange3D.Diameter3 = ftp.DIA3 * pScale;
						meshFlange3D.Conn = ftp.RIGI_REF_CONN;
						meshFlange3D.Fill = el_PRITERO.DColor;
						meshFlange3D.Create();

						el_PRITERO.V3D = meshFlange3D;
						mm3D = meshFlange3D.GetWires();
						lVis3D = new();
						lVis3D.Color = fillColor;
						lVis3D.Thickness = wThk;
						lVis3D.Points = mm3D.Positions;
						el_PRITERO.L3D = lVis3D;
						el_PRITERO.DLColor = fillColor;
					}
					else
					{
						if (sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == el_TBL.EL_RBAUX).Select(r => r.RIGI_REF_TAG).FirstOrDefault() != null)
						{
							////Valve only

							if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
							else el_PRITERO.DColor = System.Windows.Media.Brushes.Green;

							MeshValve3D meshValve3D = new MeshValve3D
							{
								ThetaDivFactor = thScale
							};

							meshValve3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X, el_PRITERO.PT_FROM.Y, el_PRITERO.PT_FROM.Z);
							meshValve3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);

							// This is an inner join on size and rating only, taking the first
							// matching FLG row.
							var q = (from r1 in sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == el_TBL.EL_RBAUX)
									 join r2 in LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1.HasValue && r.RB_REF3.HasValue)
																   on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
									 select new { DIA3 = r2.RB_REF1 ?? 0 * conv_from_mm }).FirstOrDefault();

							// With no library match, the valve body uses twice the element OD.
							if (q != null)
							{
								meshValve3D.Diameter = q.DIA3 * conv_from_mm * pScale * EL_PRITERO.GPS;
							}
							else
							{
								meshValve3D.Diameter = el_PRITERO.EL_TBL.EL_OD * 2 * pScale * EL_PRITERO.GPS;
							}

							meshValve3D.Fill = el_PRITERO.DColor;
							meshValve3D.Create();

							el_PRITERO.V3D = meshValve3D;
							mm3D = meshValve3D.GetWires();
							lVis3D = new();
							lVis3D.Color = fillColor;
							lVis3D.Thickness = wThk;
							lVis3D.Points = mm3D.Positions;
							el_PRITERO.L3D = lVis3D;
							el_PRITERO.DLColor = fillColor;
						}
						else
						{
							if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
							else el_PRITERO.DColor = System.Windows.Media.Brushes.Purple;

							// A tagless rigid is drawn as a purple stub whose diameter ignores the
							// element OD.
							MeshPipe3D meshPipe3D = new MeshPipe3D
							{
								ThetaDiv = (9.0 * thScale).ToInt32()
							};

							// The carried offset applies here too, so a rigid right after an elbow
							// starts at its tangent point.
							meshPipe3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X + cX, el_PRITERO.PT_FROM.Y + cY, el_PRITERO.PT_FROM.Z + cZ);
							meshPipe3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);

							meshPipe3D.Fill = el_PRITERO.DColor;

							if (unitL == Unit_Ls.inch)
							{
								meshPipe3D.Diameter = 0.5 * pScale * EL_PRITERO.GPS;
							}
							else
							{
								// 12.7 is 0.5 × 25.4, so both branches give the same stub size in
								// their own unit.
								meshPipe3D.Diameter = 12.7 * pScale * EL_PRITERO.GPS;
							}

							meshPipe3D.Create();

							el_PRITERO.V3D = meshPipe3D;
							mm3D = meshPipe3D.GetWires();
							lVis3D = new();
							lVis3D.Color = fillColor;
							lVis3D.Thickness = wThk;
							lVis3D.Points = mm3D.Positions;
							el_PRITERO.L3D = lVis3D;
							el_PRITERO.DLColor = fillColor;
						}
					}
				}
				/////////////////////////////////////////////////////////////////////////////////REDUCER                                
				else if (el_PRITERO.IsReducer)
				{
					if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
					else el_PRITERO.DColor = System.Windows.Media.Brushes.Blue;

					MeshReducer3D meshReducer3D = new MeshReducer3D
					{
						ThetaDivFactor = thScale,
					};

					meshReducer3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X, el_PRITERO.PT_FROM.Y, el_PRITERO.PT_FROM.Z);
					meshReducer3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);

					// el_min is the first other element touching the FROM node at either end whose
					// direction has |dot| > 0.5 with this one, i.e. roughly in line, forward or
					// backward.
					var el_min = sGenM.CII_EL_TBLs.Where(r => r.EL_ID != el_PRITERO.EL_ID && (r.EL_FROM == el_PRITERO.EL_FROM || r.EL_TO == el_PRITERO.EL_FROM) &&
																																											 Math.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(new System.Windows.Media.Media3D.Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new System.Windows.Media.Media3D.Vector3D(el_PRITERO.EL_TBL.EL_REF_VX, el_PRITERO.EL_TBL.EL_REF_VY, el_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5
																																													 ).FirstOrDefault();
					// Diameter1 takes a non-reducer neighbour's OD. With no neighbour, or a
					// reducer neighbour, it takes the node's nominal size converted through OD,
					// and a size of 0 skips the element with no offset reset. Only a negative
					// EL_REDAUX reaches the last else.
					if (el_min != null && el_min.EL_REDAUX == 0) meshReducer3D.Diameter1 = el_min.EL_OD * pScale * EL_PRITERO.GPS;
					else if (el_min == null || el_min.EL_REDAUX > 0)
					{
						double psizen = sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == el_PRITERO.EL_FROM).Select(r => r.COOR_REF_PSIZEN).FirstOrDefault();
						if (psizen == 0) continue;
						meshReducer3D.Diameter1 = psizen.ToString("0.0000").OD(sGenM.COOR_UNIT_L).ToDouble() * pScale * EL_PRITERO.GPS;
					}
					else meshReducer3D.Diameter1 = el_PRITERO.EL_TBL.EL_OD * pScale * EL_PRITERO.GPS;

					// This is the same lookup at the TO end, and it sets Diameter2.
					var el_pls = sGenM.CII_EL_TBLs.Where(r => r.EL_ID != el_PRITERO.EL_ID && (r.EL_FROM == el_PRITERO.EL_TO || r.EL_TO == el_PRITERO.EL_TO) &&
																																										Math.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(new System.Windows.Media.Media3D.Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new System.Windows.Media.Media3D.Vector3D(el_PRITERO.EL_TBL.EL_REF_VX, el_PRITERO.EL_TBL.EL_REF_VY, el_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5
																																												 ).FirstOrDefault();
					if (el_pls != null && el_pls.EL_REDAUX == 0) meshReducer3D.Diameter2 = el_pls.EL_OD * pScale * EL_PRITERO.GPS;
					else if (el_pls == null || el_pls.EL_REDAUX > 0)
					{
						double psizen = sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == el_PRITERO.EL_TO).Select(r => r.COOR_REF_PSIZEN).FirstOrDefault();
						if (psizen == 0) continue;
						meshReducer3D.Diameter2 = psizen.ToString("0.0000").OD(sGenM.COOR_UNIT_L).ToDouble() * pScale * EL_PRITERO.GPS;
					}
					else meshReducer3D.Diameter2 = el_PRITERO.EL_TBL.EL_OD * pScale * EL_PRITERO.GPS;

					meshReducer3D.Fill = el_PRITERO.DColor;

					// The axis comes from the first non-reducer neighbour, flipped when it points
					// against this element (dot < −0.5); with no such neighbour, the element's own
					// direction is used.
					if (el_min != null && el_min.EL_REDAUX == 0)
					{
						meshReducer3D.NVector = new System.Windows.Media.Media3D.Vector3D(el_min.EL_REF_VX, el_min.EL_REF_VY, el_min.EL_REF_VZ);
						if (el_PRITERO.EL_TBL.EL_REF_VX * meshReducer3D.NVector.X + el_PRITERO.EL_TBL.EL_REF_VY * meshReducer3D.NVector.Y + el_PRITERO.EL_TBL.EL_REF_VZ * meshReducer3D.NVector.Z < -0.5)
						{
							meshReducer3D.NVector.Negate();
						}
					}
					else if (el_pls != null && el_pls.EL_REDAUX == 0)
					{
						meshReducer3D.NVector = new System.Windows.Media.Media3D.Vector3D(el_pls.EL_REF_VX, el_pls.EL_REF_VY, el_pls.EL_REF_VZ);
						if (el_PRITERO.EL_TBL.EL_REF_VX * meshReducer3D.NVector.X + el_PRITERO.EL_TBL.EL_REF_VY * meshReducer3D.NVector.Y + el_PRITERO.EL_TBL.EL_REF_VZ * meshReducer3D.NVector.Z < -0.5)
						{
							meshReducer3D.NVector.Negate();
						}
					}
					else meshReducer3D.NVector = new System.Windows.Media.Media3D.Vector3D(el_PRITERO.EL_TBL.EL_REF_VX, el_PRITERO.EL_TBL.EL_REF_VY, el_PRITERO.EL_TBL.EL_REF_VZ);

					meshReducer3D.Create();

					el_PRITERO.V3D = meshReducer3D;
					mm3D = meshReducer3D.GetWires();
					lVis3D = new();
					lVis3D.Color = fillColor;
					lVis3D.Thickness = wThk;
					lVis3D.Points = mm3D.Positions;
					el_PRITERO.L3D = lVis3D;
					el_PRITERO.DLColor = fillColor;
				}
				else
				{
					if (showCase == 2) el_PRITERO.DColor = System.Windows.Media.Brushes.LightGreen;
					else el_PRITERO.DColor = System.Windows.Media.Brushes.Blue;

					MeshPipe3D meshPipe3D = new MeshPipe3D
					{
						ThetaDiv = (9.0 * thScale).ToInt32()
					};
					// A straight pipe after an elbow starts at the elbow's tangent point through
					// the carried offset.
					meshPipe3D.Point1 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_FROM.X + cX, el_PRITERO.PT_FROM.Y + cY, el_PRITERO.PT_FROM.Z + cZ);
					meshPipe3D.Point2 = new System.Windows.Media.Media3D.Point3D(el_PRITERO.PT_TO.X, el_PRITERO.PT_TO.Y, el_PRITERO.PT_TO.Z);
					meshPipe3D.Fill = el_PRITERO.DColor;
					meshPipe3D.Diameter = el_PRITERO.EL_TBL.EL_OD * pScale * EL_PRITERO.GPS;

					meshPipe3D.Create();

					el_PRITERO.V3D = meshPipe3D;
					mm3D = meshPipe3D.GetWires();
					lVis3D = new();
					lVis3D.Color = fillColor;
					lVis3D.Thickness = wThk;
					lVis3D.Points = mm3D.Positions;
					el_PRITERO.L3D = lVis3D;
					el_PRITERO.DLColor = fillColor;
				}

				// Only elbows keep the offset, so a chain of elbows passes it into each next
				// elbow's Point1.
				if (!el_PRITERO.IsElbow)
				{
					cX = 0;
					cY = 0;
					cZ = 0;
				}

				el_PRITERO.sPDF = sPDF;

				sGenM.EL_3DMs.Add(el_PRITERO);
			}

			// For each distinct PSIZE among elements whose EL_REF_PSIZE is not "-1" and has an
			// InStr result of 0 for "(", elements with that EL_REF_PSIZE are labelled with
			// PSize_NPS followed by a double-quote mark.
			foreach (var psz in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE != "-1" && r.EL_TBL.EL_REF_PSIZE.InStr("(") == 0).Select(r => r.PSIZE).Distinct())
			{
				foreach (EL_PRITERO r in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == psz))
				{
					r.NPS = psz.PSize_NPS() + '\"';
				}
			}
			// The remaining elements are labelled by OD and lowercased COOR_UNIT_L name, e.g. OD
			// 168.3 gives "168.3 " followed by that name.
			foreach (var od in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0).Select(r => r.EL_TBL.EL_OD).Distinct())
			{
				foreach (EL_PRITERO r in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_OD == od && (r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0)))
				{
					r.NPS = (od.ToString() + " " + sGenM.COOR_UNIT_L.ToString().ToLower());
				}
			}
			// Schedule text is set per distinct OD, thickness, size and NPS combination.
			// Nominal-size elements get PipeSch, with the thickness divided by 25.4 when
			// COOR_UNIT_L equals 0. The others get the thickness followed by their own lowercased
			// EL_UNIT_L.
			foreach (var ont in sGenM.EL_3DMs.Select(r => new { r.EL_TBL.EL_OD, r.EL_TBL.EL_THK, r.EL_TBL.EL_REF_PSIZE, r.NPS }).Distinct())
			{
				foreach (EL_PRITERO r in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == ont.EL_REF_PSIZE && r.NPS == ont.NPS && r.EL_TBL.EL_OD == ont.EL_OD && r.EL_TBL.EL_THK == ont.EL_THK))
				{
					if (ont.EL_REF_PSIZE != "-1" && ont.EL_REF_PSIZE.InStr("(") == 0)
					{
						r.EL_TBL.EL_REF_PSCH = MyFunctions.PipeSch(ont.NPS, sGenM.COOR_UNIT_L == 0 ? ont.EL_THK / 25.4 : ont.EL_THK);
					}
					else
					{
						r.EL_TBL.EL_REF_PSCH = (ont.EL_THK.ToString() + " " + r.EL_TBL.EL_UNIT_L.ToLower());
					}
				}
			}
		}
	}
}
