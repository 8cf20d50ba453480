/*
 * Builds the 3D display objects for the piping elements of an SPDF model's sGenM data and stores
 * them, one EL_PRITERO each, in sGenM.EL_3DMs after clearing the old list. The run's colour, wire
 * thickness and diameter scale are picked from the latest/stressed flags and showCase, and the
 * element rows are optionally narrowed to a view box. Each element then becomes an elbow, flange,
 * valve, reducer or pipe mesh plus a wireframe overlay. Elements are walked in EL_REF_SORT order
 * because an elbow hands an offset (d1, d2, d3) to the element after it. Last, elements get an NPS
 * label and, for standard sizes, a pipe schedule.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public static class PlotTools
    {
        #region S_GenM

        /// <summary>
        /// sPDF must be an SPDF: for any other object the as-cast yields null and the member access
        /// on the next line throws. unitL picks the mm-to-inch factor for library flange sizes and
        /// the fixed size of untagged rigid pipes. vBOX, when given, limits the output to elements
        /// near that box.
        /// </summary>
        public static void Create_Elements3D_sGenM(object sPDF, bool isLatest, bool isStressed, int showCase, Unit_Ls unitL,
                                                    List<REF_FILES_TBL> _rEF_FILES_TBL, VBOX vBOX = null)
        {
            SGenM sGenM = (sPDF as SPDF).sGenM;
            // Clearing happens before the empty-table check below, so a null or empty element
            // table leaves EL_3DMs empty rather than holding a previous build.
            sGenM.EL_3DMs.Clear();

            // Start offset carried from an elbow to the next element. An elbow sets it to its
            // tangent length along the next element's direction, and every non-elbow element
            // clears it after use.
            double d1 = 0.0; double d2 = 0.0; double d3 = 0.0;

            double conv_from_mm = 1.0;
            // 5/127 equals 1/25.4, so library values stored in millimetres become inches.
            if (unitL == Unit_Ls.Inch) conv_from_mm = 5.0 / 127.0;

            #region GenM Creation

            // Default style is light pink with factor 1.0. Latest and unstressed gives light green
            // and 1.1, not latest and stressed gives light gray and 0.9, and both other
            // combinations keep the default. shiftFactor scales mesh tessellation through
            // ThetaDivFactor or ThetaDiv.
            double shiftFactor = 1.00;

            Color color = Colors.LightPink;
            if (isLatest && !isStressed)
            {
                color = Colors.LightGreen;
                shiftFactor = 1.1;
            }
            else if (!isLatest && isStressed)
            {
                color = Colors.LightGray;
                shiftFactor = 0.9;
            }

            double thickness = 1.8;
            if (showCase == 11) thickness = 10.00; else if (showCase == 101) thickness = 0.9;
            // shiftBy_OD multiplies every drawn diameter. For showCase 1, 11 or 101 it is 1.10 for
            // latest and 1.05 otherwise; for other cases it is 1.00 and 0.95. For example, OD 100
            // in case 1, not latest, is drawn as 105 before GPS scaling.
            double shiftBy_OD;
            if (showCase == 1 || showCase == 11 || showCase == 101)
            {
                if (isLatest) shiftBy_OD = 1.10; else shiftBy_OD = 1.05;
            }
            else
            {
                if (isLatest) shiftBy_OD = 1.00; else shiftBy_OD = 0.95;
            }

            if (sGenM.CII_EL_TBLs == null || sGenM.CII_EL_TBLs.Count() == 0) return;

            List<CII_EL_TBL> eLs;
            if (vBOX == null)
            {
                eLs = sGenM.CII_EL_TBLs.OrderBy(r => r.EL_REF_SORT).ToList();
            }
            else
            {
                // The tolerance reads the static EL_PRITERO.UNIT_L, not unitL: 4 for inches,
                // otherwise 100. A node is kept if it lies strictly inside the box grown by tol on
                // every side; X1 0 and X2 500 keep X from -100 to 600, both ends excluded.
                double tol = (EL_PRITERO.UNIT_L == Unit_Ls.Inch ? 4.0 : 100.0);
                List<int> nODEs = sGenM.CII_COOR_TBLs.Where(r => r.COOR_X > vBOX.X1 - tol &&
                                                            r.COOR_X < vBOX.X2 + tol &&
                                                            r.COOR_Y > vBOX.Y1 - tol &&
                                                            r.COOR_Y < vBOX.Y2 + tol &&
                                                            r.COOR_Z > vBOX.Z1 - tol &&
                                                            r.COOR_Z < vBOX.Z2 + tol).Select(r => r.COOR_NODE).ToList();

                // An element is kept only when both end nodes are in the set, so elements crossing
                // the box edge drop out.
                eLs = sGenM.CII_EL_TBLs.Where(r => nODEs.Contains(r.EL_FROM) && nODEs.Contains(r.EL_TO)).
                                        OrderBy(r => r.EL_REF_SORT).ToList();

                // Each distinct segment number in the filtered list is passed, together with the
                // list itself, to AddMiddleELIDsForASegment.
                foreach (int i in eLs.Select(r => r.EL_REF_SEGNO).Distinct().ToList())
                {
                    sGenM.AddMiddleELIDsForASegment(i, eLs);
                }

                // Elbow drawing reads the element with the next EL_REF_SORT and carries its offset
                // into it. This loop therefore appends, from the full table, the successor of each
                // kept elbow whose successor was filtered out. It repeats because an added
                // successor can itself be an elbow. It stops when no elbow lacks a successor, or
                // when one has no successor in the full table at all.
                bool doStop = false;
                while (!doStop)
                {
                    // The left join with DefaultIfEmpty and the r2 == null test pick elbows whose
                    // EL_REF_SORT + 1 is absent from eLs.
                    IEnumerable<CII_EL_TBL> nextELs = (from r1 in (eLs.Where(r => r.EL_BENDAUX > 0))
                                                       from r2 in eLs.Where(r => r.EL_REF_SORT == r1.EL_REF_SORT + 1).DefaultIfEmpty()
                                                       where r2 == null
                                                       select r1);

                    if (nextELs.Count() > 0)
                    {
                        // ToList materialises the lazy query before eLs is changed inside the
                        // loop.
                        foreach (var r1 in nextELs.ToList())
                        {
                            CII_EL_TBL r2 = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == r1.EL_REF_SORT + 1).FirstOrDefault();

                            // A single elbow without any successor ends the loop after this pass,
                            // even if other successors were added.
                            if (r2 != null) eLs.Add(r2); else doStop = true;
                        }
                    }
                    else
                    {
                        doStop = true;
                    }
                }
            }

            // Sorting again puts appended successors right after their elbows, which the d1..d3
            // hand-off depends on.
            foreach (CII_EL_TBL lMEL in eLs.OrderBy(r => r.EL_REF_SORT))
            {
                // The EL_PRITERO is built from the full-table row with the same EL_ID plus the
                // coordinate, rigid and reference tables.
                EL_PRITERO eL = new EL_PRITERO(sGenM.CII_EL_TBLs.First(r => r.EL_ID == lMEL.EL_ID), sGenM.CII_COOR_TBLs, sGenM.CII_RIGID_TBLs, _rEF_FILES_TBL);

                if (eL.IsElbow)
                {
                    // showCase 2 draws every solid light green; otherwise the colour depends on
                    // the element kind.
                    if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Blue;

                    MeshElbow3D meshElbow = new MeshElbow3D()
                    {
                        ThetaDivFactor = shiftFactor
                    };

                    // Point1 is moved by any offset left by a preceding elbow, so back-to-back
                    // elbows start at the previous elbow's tangent point.
                    meshElbow.Point1 = eL.PT_FROM + new Vector3D(d1, d2, d3);
                    meshElbow.PointB = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);

                    CII_BEND_TBL bEND_TBL = sGenM.CII_BEND_TBLs.Where(r => r.BEND_ID == eL.EL_TBL.EL_BENDAUX).First();
                    // Tangent length from the bend corner is R·tan(angle/2) scaled by GPS; BEND_R
                    // 150 and BEND_DEG 90 give 150·tan 45° = 150 before scaling. First throws when
                    // no bend row has this EL_BENDAUX.
                    double bLen = bEND_TBL.BEND_R * Math.Tan(0.5 * bEND_TBL.BEND_DEG * Math.PI / 180.0) * EL_PRITERO.GPS;
                    // PointB is the corner at PT_TO; PointA steps back from it by the tangent
                    // length along this element's direction.
                    meshElbow.PointA = meshElbow.PointB - bLen * new Vector3D(eL.EL_TBL.EL_REF_VX, eL.EL_TBL.EL_REF_VY, eL.EL_TBL.EL_REF_VZ);

                    // First throws when no element has the next EL_REF_SORT. In view-box mode the
                    // loop above adds that successor wherever the full table has one.
                    CII_EL_TBL eL2 = sGenM.CII_EL_TBLs.Where(r => r.EL_REF_SORT == eL.EL_TBL.EL_REF_SORT + 1).First();
                    // These values also stay in d1..d3, moving the next element's start off the
                    // corner onto this tangent point.
                    d1 = bLen * eL2.EL_REF_VX;
                    d2 = bLen * eL2.EL_REF_VY;
                    d3 = bLen * eL2.EL_REF_VZ;

                    meshElbow.Point2 = meshElbow.PointB + new Vector3D(d1, d2, d3);
                    // Point2 is the tangent point on the next leg; the centre comes from both
                    // tangent points and the corner.
                    meshElbow.PointC = MyFunctions.Get_Bend_Centre_PT(meshElbow.PointA, meshElbow.Point2, meshElbow.PointB);

                    meshElbow.Diameter = lMEL.EL_OD * shiftBy_OD * EL_PRITERO.GPS;

                    meshElbow.Fill = eL.DColor;
                    meshElbow.Create();
                    // The solid mesh goes to V3D, and a line overlay built from the mesh's wire
                    // positions, in the run colour and thickness, goes to L3D.
                    eL.V3D = meshElbow;
                    MeshGeometry3D meshGeometry3D = meshElbow.GetWires();

                    LinesVisual3D linesVisual3D = new LinesVisual3D
                    {
                        Color = color,
                        Thickness = thickness,
                        Points = meshGeometry3D.Positions
                    };
                    eL.L3D = linesVisual3D;
                    eL.DLColor = color;
                }
                else
                {
                    if (eL.IsRB)
                    {
                        if (eL.IsFlange)
                        {
                            if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Green;

                            MeshFlange3D meshFlange3D = new MeshFlange3D
                            {
                                ThetaDivFactor = shiftFactor
                            };

                            // Flange length between its end nodes. It is the fallback thickness
                            // (halved) and the divisor for PointC.
                            double flg_l = eL.PT_FROM.DistanceTo(eL.PT_TO);

                            // Left join of the element's rigid row with library flange rows on
                            // size, rating and connection. With a match, outer diameter and
                            // thickness come from RB_REF1 and RB_REF3, converted from mm when
                            // needed and scaled by GPS. Without one, the outer diameter is twice
                            // the pipe OD and the thickness half the length. First throws if no
                            // rigid row has this EL_RBAUX.
                            var flg_rbt = (from r1 in sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == lMEL.EL_RBAUX)
                                           join r2 in LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null)
                                                on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI, CONN = r1.RIGI_REF_CONN }
                                                equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI, CONN = r2.RB_CONN } into rs2
                                           from r2 in rs2.DefaultIfEmpty()
                                           select new
                                           {
                                               r1.RIGI_REF_CONN,
                                               r1.RIGI_REF_NODE,
                                               DIA3 = r2 != null ? ((double)r2.RB_REF1) * conv_from_mm * EL_PRITERO.GPS : eL.EL_TBL.EL_OD * 2.00 * EL_PRITERO.GPS,
                                               FThk = r2 != null ? ((double)r2.RB_REF3) * conv_from_mm * EL_PRITERO.GPS : flg_l / 2.00
                                           }).First();
                            // When EL_TO is the rigid's reference node, Point2 is PT_TO; otherwise
                            // the ends are swapped and Point2 is PT_FROM.
                            if (eL.EL_TO == flg_rbt.RIGI_REF_NODE)
                            {
                                meshFlange3D.Point1 = new Point3D(eL.PT_FROM.X, eL.PT_FROM.Y, eL.PT_FROM.Z);
                                meshFlange3D.Point2 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);
                            }
                            else
                            {
                                meshFlange3D.Point1 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);
                                meshFlange3D.Point2 = new Point3D(eL.PT_FROM.X, eL.PT_FROM.Y, eL.PT_FROM.Z);
                            }

                            // PointC is the weighted mean of the ends, FThk from Point2 toward
                            // Point1. Length 100 and FThk 20 place it 20 from Point2 and 80 from
                            // Point1.
                            meshFlange3D.PointC = ((meshFlange3D.Point1.Multiply(flg_rbt.FThk) + (meshFlange3D.Point2.Multiply(flg_l - flg_rbt.FThk)).ToVector3D()).
                                                        Multiply(1.0 / flg_l));

                            meshFlange3D.Diameter1 = eL.EL_TBL.EL_OD * shiftBy_OD * EL_PRITERO.GPS;
                            // The middle diameter lies one third of the way from pipe OD to flange
                            // OD: OD 100 and DIA3 200 with GPS 1 give (200+200)/3 ≈ 133.3 before
                            // shiftBy_OD.
                            meshFlange3D.Diameter2 = ((2.0 * eL.EL_TBL.EL_OD * EL_PRITERO.GPS) + flg_rbt.DIA3) / 3.0 * shiftBy_OD;
                            meshFlange3D.Diameter3 = (flg_rbt.DIA3) * shiftBy_OD;

                            meshFlange3D.Conn = flg_rbt.RIGI_REF_CONN;

                            meshFlange3D.Fill = eL.DColor;
                            meshFlange3D.Create();
                            eL.V3D = meshFlange3D;
                            MeshGeometry3D meshGeometry3D = meshFlange3D.GetWires();

                            LinesVisual3D linesVisual3D = new LinesVisual3D
                            {
                                Color = color,
                                Thickness = thickness,
                                Points = meshGeometry3D.Positions
                            };
                            eL.L3D = linesVisual3D;
                            eL.DLColor = color;
                        }
                        else
                        {
                            // A non-flange rigid with a non-null RIGI_REF_TAG is drawn as a valve;
                            // one without a tag is drawn as a thin pipe.
                            if (sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == lMEL.EL_RBAUX).Select(r => r.RIGI_REF_TAG).FirstOrDefault() != null)
                            {
                                if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Green;

                                MeshValve3D meshValve3D = new MeshValve3D
                                {
                                    ThetaDivFactor = shiftFactor
                                };

                                meshValve3D.Point1 = new Point3D(eL.PT_FROM.X, eL.PT_FROM.Y, eL.PT_FROM.Z);
                                meshValve3D.Point2 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);

                                // The valve size comes from flange library rows matched on size
                                // and rating only, unlike the flange join that also matches
                                // connection. Tuple keys compare by value, so equal pairs join.
                                var mad = sGenM.CII_RIGID_TBLs.Where(r => r.RIGI_ID == lMEL.EL_RBAUX);
                                var mag = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null);
                                Func<CII_RIGID_TBL, Tuple<string, int>> mah = r1 => Tuple.Create(r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI);
                                Func<DB_RB_TBL, Tuple<string, int>> mai = r2 => Tuple.Create(r2.RB_PSIZE, r2.RB_RATI);
                                var mAJ = mad.Join(mag, mah, mai, (r1, r2) => new { DIA3 = r2.RB_REF1 ?? 0.0 }).FirstOrDefault();

                                if (mAJ != null)
                                {
                                    // With a match, the library outer diameter is converted and
                                    // scaled; without one, twice the pipe OD is used.
                                    meshValve3D.Diameter = mAJ.DIA3 * conv_from_mm * shiftBy_OD * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    meshValve3D.Diameter = eL.EL_TBL.EL_OD * 2.00 * shiftBy_OD * EL_PRITERO.GPS;
                                }

                                meshValve3D.Fill = eL.DColor;
                                meshValve3D.Create();
                                eL.V3D = meshValve3D;
                                MeshGeometry3D meshGeometry3D = meshValve3D.GetWires();

                                LinesVisual3D linesVisual3D = new LinesVisual3D
                                {
                                    Color = color,
                                    Thickness = thickness,
                                    Points = meshGeometry3D.Positions
                                };
                                eL.L3D = linesVisual3D;
                                eL.DLColor = color;
                            }
                            else
                            {
                                if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Purple;

                                // Tessellation is 9 scaled by shiftFactor: 9.9 or 8.1 before
                                // integer conversion for the two styled runs.
                                MeshPipe3D meshPipe3D = new MeshPipe3D
                                {
                                    ThetaDiv = (9.00 * shiftFactor).ToInt32()
                                };
                                // The start is moved by any offset left from a preceding elbow.
                                meshPipe3D.Point1 = new Point3D(eL.PT_FROM.X + d1, eL.PT_FROM.Y + d2, eL.PT_FROM.Z + d3);
                                meshPipe3D.Point2 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);

                                meshPipe3D.Fill = eL.DColor;

                                // The size ignores EL_OD: 0.5 in inch units, and 0.25 × 50.8 =
                                // 12.7 otherwise, half an inch in either unit.
                                if (unitL == Unit_Ls.Inch)
                                {
                                    meshPipe3D.Diameter = 1.00 / 2.00 * shiftBy_OD * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    meshPipe3D.Diameter = 1.00 / 4.00 * 50.8 * shiftBy_OD * EL_PRITERO.GPS;
                                }

                                meshPipe3D.Create();
                                eL.V3D = meshPipe3D;
                                MeshGeometry3D meshGeometry3D = meshPipe3D.GetWires();

                                LinesVisual3D linesVisual3D = new LinesVisual3D
                                {
                                    Color = color,
                                    Thickness = thickness,
                                    Points = meshGeometry3D.Positions
                                };
                                eL.L3D = linesVisual3D;
                                eL.DLColor = color;
                            }
                        }
                    }
                    else
                    {
                        if (eL.IsReducer)
                        {
                            if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Blue;

                            MeshReducer3D meshReducer3D = new MeshReducer3D
                            {
                                ThetaDivFactor = shiftFactor
                            };

                            meshReducer3D.Point1 = new Point3D(eL.PT_FROM.X, eL.PT_FROM.Y, eL.PT_FROM.Z);
                            meshReducer3D.Point2 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);

                            // Upstream neighbour: another element touching this reducer's FROM
                            // node whose direction has an absolute dot product above 0.5 with the
                            // reducer's, roughly on the same line, within 60° for unit vectors.
                            // The first match wins.
                            CII_EL_TBL uPPER = sGenM.CII_EL_TBLs.Where(r => r.EL_ID != eL.EL_ID && (r.EL_FROM == eL.EL_FROM || r.EL_TO == eL.EL_FROM) &&
                                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL.EL_TBL.EL_REF_VX, eL.EL_TBL.EL_REF_VY, eL.EL_TBL.EL_REF_VZ))) > 0.50).
                                            FirstOrDefault();

                            // A non-reducer neighbour gives the inlet diameter directly. A reducer
                            // neighbour or no neighbour falls back to the nominal size stored at
                            // the FROM node, formatted and converted by OD for the model's unit.
                            if (uPPER != null && uPPER.EL_REDAUX == 0) meshReducer3D.Diameter1 = uPPER.EL_OD * shiftBy_OD * EL_PRITERO.GPS;
                            else if (uPPER != null && uPPER.EL_REDAUX > 0 || uPPER == null)
                            {
                                double EL_OD = sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == eL.EL_FROM).Select(r => r.COOR_REF_PSIZEN).FirstOrDefault();
                                // continue drops the element: it is not added to EL_3DMs, and the
                                // offset reset below does not run.
                                if (EL_OD == 0.00) continue;
                                meshReducer3D.Diameter1 = EL_OD.ToString("0.0000").OD(sGenM.COOR_UNIT_L).ToDouble() * shiftBy_OD * EL_PRITERO.GPS;
                            }
                            else meshReducer3D.Diameter1 = eL.EL_TBL.EL_OD * shiftBy_OD * EL_PRITERO.GPS;

                            // Same search at the TO node, for the outlet diameter.
                            CII_EL_TBL lOWER = sGenM.CII_EL_TBLs.Where(r => r.EL_ID != eL.EL_ID && (r.EL_FROM == eL.EL_TO || r.EL_TO == eL.EL_TO) &&
                                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL.EL_TBL.EL_REF_VX, eL.EL_TBL.EL_REF_VY, eL.EL_TBL.EL_REF_VZ))) > 0.50).
                                            FirstOrDefault();

                            if (lOWER != null && lOWER.EL_REDAUX == 0) meshReducer3D.Diameter2 = lOWER.EL_OD * shiftBy_OD * EL_PRITERO.GPS;
                            else if (lOWER != null && lOWER.EL_REDAUX > 0 || lOWER == null)
                            {
                                double EL_OD = sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == eL.EL_TO).Select(r => r.COOR_REF_PSIZEN).FirstOrDefault();
                                if (EL_OD == 0.00) continue;
                                meshReducer3D.Diameter2 = EL_OD.ToString("0.0000").OD(sGenM.COOR_UNIT_L).ToDouble() * shiftBy_OD * EL_PRITERO.GPS;
                            }
                            else meshReducer3D.Diameter2 = eL.EL_TBL.EL_OD * shiftBy_OD * EL_PRITERO.GPS;

                            meshReducer3D.Fill = eL.DColor;

                            // The axis comes from a non-reducer neighbour, upstream first. Negate
                            // is called when that neighbour points against the reducer, with a dot
                            // product below -0.5. With no such neighbour, the reducer's own
                            // direction is used.
                            if (uPPER != null && uPPER.EL_REDAUX == 0)
                            {
                                meshReducer3D.NVector = new Vector3D(uPPER.EL_REF_VX, uPPER.EL_REF_VY, uPPER.EL_REF_VZ);
                                if (eL.EL_TBL.EL_REF_VX * meshReducer3D.NVector.X + eL.EL_TBL.EL_REF_VY * meshReducer3D.NVector.Y +
                                        eL.EL_TBL.EL_REF_VZ * meshReducer3D.NVector.Z < -0.50)
                                {
                                    meshReducer3D.NVector.Negate();
                                }
                            }
                            else if (lOWER != null && lOWER.EL_REDAUX == 0)
                            {
                                meshReducer3D.NVector = new Vector3D(lOWER.EL_REF_VX, lOWER.EL_REF_VY, lOWER.EL_REF_VZ);
                                if (eL.EL_TBL.EL_REF_VX * meshReducer3D.NVector.X + eL.EL_TBL.EL_REF_VY * meshReducer3D.NVector.Y +
                                        eL.EL_TBL.EL_REF_VZ * meshReducer3D.NVector.Z < -0.50)
                                {
                                    meshReducer3D.NVector.Negate();
                                }
                            }
                            else meshReducer3D.NVector = new Vector3D(eL.EL_TBL.EL_REF_VX, eL.EL_TBL.EL_REF_VY, eL.EL_TBL.EL_REF_VZ);

                            meshReducer3D.Create();
                            eL.V3D = meshReducer3D;
                            MeshGeometry3D meshGeometry3D = meshReducer3D.GetWires();

                            LinesVisual3D linesVisual3D = new LinesVisual3D
                            {
                                Color = color,
                                Thickness = thickness,
                                Points = meshGeometry3D.Positions
                            };
                            eL.L3D = linesVisual3D;
                            eL.DLColor = color;
                        }
                        else
                        {
                            // Plain pipe: start moved by any elbow offset, diameter from the
                            // element's OD.
                            if (showCase == 2) eL.DColor = Brushes.LightGreen; else eL.DColor = Brushes.Blue;

                            MeshPipe3D meshPipe3D = new MeshPipe3D
                            {
                                ThetaDiv = (9.00 * shiftFactor).ToInt32()
                            };
                            meshPipe3D.Point1 = new Point3D(eL.PT_FROM.X + d1, eL.PT_FROM.Y + d2, eL.PT_FROM.Z + d3);
                            meshPipe3D.Point2 = new Point3D(eL.PT_TO.X, eL.PT_TO.Y, eL.PT_TO.Z);

                            meshPipe3D.Fill = eL.DColor;

                            meshPipe3D.Diameter = eL.EL_TBL.EL_OD * shiftBy_OD * EL_PRITERO.GPS;

                            meshPipe3D.Create();
                            eL.V3D = meshPipe3D;
                            MeshGeometry3D meshGeometry3D = meshPipe3D.GetWires();

                            LinesVisual3D linesVisual3D = new LinesVisual3D
                            {
                                Color = color,
                                Thickness = thickness,
                                Points = meshGeometry3D.Positions
                            };
                            eL.L3D = linesVisual3D;
                            eL.DLColor = color;
                        }
                    }

                    // Only non-elbow elements clear the offset, so an elbow's tangent shift
                    // reaches exactly one following element.
                    d1 = 0.0; d2 = 0.0; d3 = 0.0;
                }

                // EL_3DMs ends up in EL_REF_SORT order, each entry pointing back to its model.
                eL.sPDF = sPDF;
                sGenM.EL_3DMs.Add(eL);
            }

            // Standard sizes are those whose EL_REF_PSIZE is not "-1" and whose InStr for "(" is
            // 0. Each gets the PSize_NPS text of its size followed by an inch mark.
            foreach (string pSIZE in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE != "-1" && r.EL_TBL.EL_REF_PSIZE.InStr("(") == 0).Select(r => r.PSIZE).Distinct())
            {
                foreach (EL_PRITERO eL in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == pSIZE))
                {
                    eL.NPS = pSIZE.PSize_NPS() + "\"";
                }
            }

            // Other elements are labelled with their OD and the lowercased unit name, so OD 114.3
            // with unit Mm reads "114.3 mm".
            foreach (double oD in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0).Select(r => r.EL_TBL.EL_OD).Distinct())
            {
                foreach (EL_PRITERO eL in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_OD == oD && (r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0)))
                {
                    eL.NPS = oD.ToString() + " " + sGenM.COOR_UNIT_L.ToString().ToLower();
                }
            }

            // This runs after the labelling because the grouping key includes NPS. For each
            // distinct OD, thickness, size and NPS, matching standard-size elements get a schedule
            // from PipeSch using the NPS and the wall thickness in inches. A millimetre wall is
            // divided by 25.4, so 6.02 mm becomes about 0.237.
            foreach (var mTBL_2 in sGenM.EL_3DMs.Select(r => new { r.EL_TBL.EL_OD, r.EL_TBL.EL_THK, r.EL_TBL.EL_REF_PSIZE, r.NPS }).Distinct())
            {
                foreach (EL_PRITERO eL in sGenM.EL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE != "-1" && r.EL_TBL.EL_REF_PSIZE.InStr("(") == 0 && r.EL_TBL.EL_OD == mTBL_2.EL_OD &&
                                                                        r.EL_TBL.EL_THK == mTBL_2.EL_THK && r.EL_TBL.EL_REF_PSIZE == mTBL_2.EL_REF_PSIZE && r.NPS == mTBL_2.NPS))
                {
                    if (mTBL_2.EL_REF_PSIZE != "-1" && mTBL_2.EL_REF_PSIZE.InStr("(") == 0)
                    {
                        eL.EL_TBL.EL_REF_PSCH = MyFunctions.PipeSch(mTBL_2.NPS, sGenM.COOR_UNIT_L == Unit_Ls.Mm ? (mTBL_2.EL_THK / 25.4) : mTBL_2.EL_THK);
                    }
                    else
                    {
                        eL.EL_TBL.EL_REF_PSCH = mTBL_2.EL_THK.ToString() + " " + eL.EL_TBL.EL_UNIT_L.ToLower();
                    }
                }
            };

            #endregion
        }

        #endregion
    }
}
