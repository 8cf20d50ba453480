/*
 * Fits an orthographic HelixToolkit camera to a box, and turns each SPDF's report tables into load
 * labels (SLOADS_3D) and line-number labels (LINENO_3D). The label methods follow one pattern:
 * skip SPDFs without an sReport, keep coordinate rows whose COOR_X/Y/Z lie inside mdTbl.VBox, and
 * join load or element rows to those rows by node number. They then scale the COOR_*9 values by
 * EL_PRITERO.GPS before building each label. Load labels get a second pass that shifts or rotates
 * those lying across perpendicular labels. Plan line numbers are placed only where an element
 * crosses the box boundary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro
{
    public static partial class PlotTools
    {

        public static void ZoomAll_sReports(double x1, double y1, double z1, double x2, double y2, double z2, double zoomFactor, HelixToolkit.Wpf.HelixViewport3D mainViewPort)
        {
            // Each corner is scaled about the box centre by zoomFactor, e.g. x1=0, x2=10 with
            // zoomFactor 1.2 gives centre 5, x1=-1 and x2=11; a factor above 1 widens the framed
            // area.
            double cx = 0.5 * (x1 + x2), cy = 0.5 * (y1 + y2), cz = 0.5 * (z1 + z2);
            x1 = cx + (x1 - cx) * zoomFactor; y1 = cy + (y1 - cy) * zoomFactor; z1 = cz + (z1 - cz) * zoomFactor;
            x2 = cx + (x2 - cx) * zoomFactor; y2 = cy + (y2 - cy) * zoomFactor; z2 = cz + (z2 - cz) * zoomFactor;
            var pt = new Point3D(cx, cy, cz);

            var cameraDir = mainViewPort.CameraController.CameraLookDirection;
            cameraDir.Normalize();
            Point3D eye = new Point3D();
            // MyFunctions.Dis gets the corners with the vertical coordinate doubled (Z when IsZUp,
            // Y otherwise); its result sets both the camera width and the minimum eye distance.
            double width = EL_PRITERO.IsZUp ? MyFunctions.Dis(x1, y1, 2 * z1, x2, y2, 2 * z2) : MyFunctions.Dis(x1, 2 * y1, z1, x2, 2 * y2, z2);

            // The eye stands back from the centre by one fit size, and at least a fixed floor,
            // along the current look direction. The camera keeps its direction and only moves.
            double dist = Math.Max(width, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 25.4) * EL_PRITERO.GPS);
            eye.X = pt.X - cameraDir.X * dist;
            eye.Y = pt.Y - cameraDir.Y * dist;
            eye.Z = pt.Z - cameraDir.Z * dist;

            // Orthographic is switched on first because the next line casts Camera to
            // OrthographicCamera; width*1.1 leaves a 10% margin.
            mainViewPort.Orthographic = true;
            (mainViewPort.Camera as OrthographicCamera).Width = width * 1.1;
            // The look vector has length dist, so eye plus look lands on the box centre; the up
            // axis follows IsZUp, and 1000 is the HelixToolkit animation time in milliseconds.
            mainViewPort.SetView(eye, new Vector3D(cameraDir.X * dist, cameraDir.Y * dist, cameraDir.Z * dist), EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0), 1000);
        }

        public static List<SLOADS_3D> ReturnSLOADS_3Ds(List<SPDF> sPDFs, Level level, VSection vSection, ModuleDefineTable mdTbl)
        {
            List<SLOADS_3D> presult = new List<SLOADS_3D>();

            foreach (SPDF sPdf in sPDFs)
            {
                SReport sReport = sPdf.sReport;
                if (sReport == null) continue;

                // Only "MAX" load rows are used; the join drops loads whose node has no coordinate
                // row, and the box test uses COOR_X/Y/Z while placement uses COOR_*9.
                var cy = from r in sReport.LOADS_TBLs
                         where r.CASE == "MAX"
                         join r2 in sReport.CII_COOR_TBLs on r.NODE equals r2.COOR_NODE
                         where mdTbl.VBox.IsIncludes(new Point3D(r2.COOR_X, r2.COOR_Y, r2.COOR_Z))
                         select new
                         {
                             r.CALCNAME,
                             r.NODE,
                             r.FUNITS,
                             r.FX,
                             r.FY,
                             r.FZ,
                             r2.COOR_REF_PSIZEN,
                             r2.COOR_NODE,
                             r2.COOR_X9,
                             r2.COOR_Y9,
                             r2.COOR_Z9,
                             r2.COOR_VH
                         };

                foreach (var r in cy)
                {
                    // Cordia stays 0 when ODfromNPS returns non-numeric text for the node's size.
                    double Cordia = 0d;
                    var s = r.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (s.IsNumeric()) Cordia = s.ToDouble();
                    string strForce = "";
                    // For this company the label is calculation name and node; otherwise it lists
                    // the non-zero force components.
                    if (MyLicense.Company == Companies.VELRIVEX)
                    {
                        strForce = $"{r.CALCNAME}: {r.NODE}";
                    }
                    else
                    {
                        // A comma is added only after the first part, e.g. FX=0, FY=5, FZ=-3 gives
                        // "Fy= …,Fz= …"; all three zero leaves an empty label.
                        if (r.FX.Abs() > 0) strForce = strForce + "Fx= " + r.FX.ToDisplayForce(r.FUNITS);
                        if (r.FY.Abs() > 0) strForce = strForce + (strForce == "" ? "" : ",") + "Fy= " + r.FY.ToDisplayForce(r.FUNITS);
                        if (r.FZ.Abs() > 0) strForce = strForce + (strForce == "" ? "" : ",") + "Fz= " + r.FZ.ToDisplayForce(r.FUNITS);
                    }

                    // Positions and diameter are multiplied by GPS, and the level top UpperEL9 is
                    // passed scaled the same way.
                    SLOADS_3D ins = new SLOADS_3D(mdTbl.NorthDir, mdTbl.MainVDir, sPdf.FILE_ID, r.COOR_NODE, r.COOR_X9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS, r.COOR_Z9 * EL_PRITERO.GPS, Cordia * EL_PRITERO.GPS, r.COOR_VH, level.UpperEL9 * EL_PRITERO.GPS, strForce, 1, sReport);
                    presult.Add(ins);
                }
            }
            // Overlap pass, by view axis: with the view along Z, labels whose text runs along X
            // are checked against labels whose text runs along Z.
            if (mdTbl.MainVDir.Z.Abs() > .99)
            {
                foreach (SLOADS_3D rLoad in presult.Where(r => r.T_V3D.TextDirection.X.Abs() > .99))
                {
                    // Candidates are perpendicular labels whose PT1–PT2 Z span strictly contains
                    // this label's PT1.Z.
                    var r1 = presult.Where(r => r.T_V3D.TextDirection.Z.Abs() > .99 && Math.Min(r.PT1.Z, r.PT2.Z) < rLoad.PT1.Z && rLoad.PT1.Z < Math.Max(r.PT1.Z, r.PT2.Z));
                    if (r1.Count() > 0)
                    {
                        // A clash means a candidate on the lower-X side within Width of this
                        // label's PT1, measured by GetDistance to the candidate's segment.
                        var r2 = r1.Where(r => r.PT1.X < rLoad.PT1.X && SLOADS_3D.GetDistance(rLoad.PT1, r.PT1, r.PT2) < rLoad.Width);

                        if (r2.Count() > 0)
                        {
                            // The test point is PT1 moved back by one Width along the text
                            // direction, where a shifted label would sit.
                            Point3D ptTemp = rLoad.PT1 + (-rLoad.Width) * rLoad.T_V3D.TextDirection;
                            var r3 = r1.Where(r => r.PT1.X > rLoad.PT1.X && SLOADS_3D.GetDistance(ptTemp, r.PT1, r.PT2) < rLoad.Width);


                            // If no candidate on the higher-X side lies near that point, the label
                            // is shifted; otherwise it is rotated. The LINQ filters are re-run on
                            // every Count call.
                            if (r3.Count() == 0)
                            {
                                rLoad.Shift();
                            }
                            else
                            {
                                rLoad.Rotate();
                            }
                        }
                    }
                }

            }
            else if (mdTbl.MainVDir.X.Abs() > .99)
            {
                // Same test with X and Z swapped, for a view along X.
                foreach (SLOADS_3D rLoad in presult.Where(r => r.T_V3D.TextDirection.Z.Abs() > .99))
                {
                    var r1 = presult.Where(r => r.T_V3D.TextDirection.X.Abs() > .99 && Math.Min(r.PT1.X, r.PT2.X) < rLoad.PT1.X && rLoad.PT1.X < Math.Max(r.PT1.X, r.PT2.X));
                    if (r1.Count() > 0)
                    {
                        var r2 = r1.Where(r => r.PT1.Z < rLoad.PT1.Z && SLOADS_3D.GetDistance(rLoad.PT1, r.PT1, r.PT2) < rLoad.Width);
                        if (r2.Count() > 0)
                        {
                            Point3D ptTemp = rLoad.PT1 + (-rLoad.Width) * rLoad.T_V3D.TextDirection;

                            var r3 = r1.Where(r => r.PT1.Z > rLoad.PT1.Z && SLOADS_3D.GetDistance(ptTemp, r.PT1, r.PT2) < rLoad.Width);
                            if (r3.Count() == 0)
                            {
                                rLoad.Shift();
                            }
                            else
                            {
                                rLoad.Rotate();
                            }
                        }
                    }
                }

            }
            return presult;
        }

        public static List<LINENO_3D> ReturnLINENO_3Ds_Section(List<SPDF> sPDFs, VSection vSection, Level level, ModuleDefineTable mdTbl)
        {
            List<LINENO_3D> presult = new List<LINENO_3D>();
            // Factor to express 100 mm in the current length unit: 100/25.4 inches, or 100 when
            // units are mm.
            double convLenIntoMM = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1);

            foreach (SPDF sPdf in sPDFs.Where(r => r.sReport != null))
            {
                SReport sReport = sPdf.sReport;

                // Both end nodes of every element become rows. Union and Distinct drop repeated
                // (node, OD, size, line) rows, so a shared node gets one label unless its elements
                // differ in size or line. Only nodes whose COOR_VH gives an absolute dot product
                // with the section direction above 0.99 (within about 8° for unit vectors) and
                // that lie inside the box are joined.
                var cy = from r in sReport.CII_EL_TBLs.Select(r => new { EL_FROM = r.EL_FROM, r.EL_OD, EL_NPS = r.EL_REF_PSIZE, r.EL_REF_LINENO }).Union(sReport.CII_EL_TBLs.Select(r => new { EL_FROM = r.EL_TO, r.EL_OD, EL_NPS = r.EL_REF_PSIZE, r.EL_REF_LINENO }))
                                          .Distinct()
                         join r2 in sReport.CII_COOR_TBLs.Where(r => Vector3D.DotProduct(vSection.MainVDir, r.COOR_VH).Abs() > .99 && mdTbl.VBox.IsIncludes(new Point3D(r.COOR_X, r.COOR_Y, r.COOR_Z))) on r.EL_FROM equals r2.COOR_NODE
                         select new
                         {
                             r.EL_FROM,
                             r.EL_OD,
                             r.EL_NPS,
                             r.EL_REF_LINENO,
                             r2.COOR_X9,
                             r2.COOR_Y9,
                             r2.COOR_Z9
                         };


                foreach (var r in cy)
                {


                    // Label text is the converted size, an inch mark, a dash and the SPDF's
                    // LINE_NO.
                    string str = r.EL_NPS.PSize_NPS() + "\"-" + sPdf.LINE_NO;

                    // X is the node's, Y is raised by half the OD, and Z is a fixed depth from
                    // mdTbl.EL2 with Shift_Y added and 100 mm taken off; all are scaled by GPS.
                    LINENO_3D ins = new LINENO_3D(sPdf.FILE_ID,
                        r.COOR_X9 * EL_PRITERO.GPS,
                        (r.COOR_Y9 + 0.50 * r.EL_OD) * EL_PRITERO.GPS,
                        (mdTbl.EL2 + CII_COOR_TBL.Shift_Y - 100 / convLenIntoMM) * EL_PRITERO.GPS,
                        vSection.MainVDir,
                        new Vector3D(0, 1, 0), (r.COOR_Y9 + r.EL_OD) * EL_PRITERO.GPS, str);
                    presult.Add(ins);

                }
            }

            return presult;
        }

        public static List<LINENO_3D> ReturnLINENO_3Ds_Plan(List<SPDF> sPDFs, Level level, VSection vSection, ModuleDefineTable mdTbl)
        {
            List<LINENO_3D> presult = new List<LINENO_3D>();

            foreach (SPDF sPdf in sPDFs)
            {
                SReport sReport = sPdf.sReport;
                if (sReport == null) continue;
                // c0 holds nodes inside the box and c1 nodes outside it.
                var c0 = from r in sReport.CII_COOR_TBLs
                         where mdTbl.VBox.IsIncludes(new Point3D(r.COOR_X, r.COOR_Y, r.COOR_Z))
                         select r;
                var c1 = from r in sReport.CII_COOR_TBLs
                         where !mdTbl.VBox.IsIncludes(new Point3D(r.COOR_X, r.COOR_Y, r.COOR_Z))
                         select r;
                // c1 is narrowed to nodes whose projection on the A-to-B direction, measured from
                // A, is past B.
                Vector3D vDir = vSection.CoordPointB - vSection.CoordPointA;
                double len = vDir.Length;
                vDir.Normalize();
                // ToList fixes c1, so the later joins see the filtered set.
                c1 = c1.Where(r => Vector3D.DotProduct(vDir, new Vector3D(r.COOR_X - vSection.CoordPointA.X, r.COOR_Y - vSection.CoordPointA.Y, r.COOR_Z - vSection.CoordPointA.Z)) > len).ToList();
                // Elements are kept when their reference direction, ignoring its Y part, lines up
                // with the main view direction (absolute value above 0.99).
                var cy = from r in sReport.CII_EL_TBLs.Where(r => (mdTbl.MainVDir.X * r.EL_REF_VX + mdTbl.MainVDir.Z * r.EL_REF_VZ).Abs() > .99)
                         join r2 in c0 on r.EL_FROM equals r2.COOR_NODE
                         join r3 in c1 on r.EL_TO equals r3.COOR_NODE
                         select new
                         {
                             r.EL_REF_PSIZE,
                             r2.COOR_REF_PSIZEN,
                             r2.COOR_NODE,
                             r2.COOR_X9,
                             r2.COOR_Y9,
                             r2.COOR_Z9,
                             r2.COOR_VH
                         };
                // The union adds elements running from outside to inside; both halves select the
                // FROM node, so the label node is inside for the first half and outside for the
                // second.
                var cy1 = cy.Union(from r in sReport.CII_EL_TBLs.Where(r => (mdTbl.MainVDir.X * r.EL_REF_VX + mdTbl.MainVDir.Z * r.EL_REF_VZ).Abs() > .99)
                                   join r2 in c1 on r.EL_FROM equals r2.COOR_NODE
                                   join r3 in c0 on r.EL_TO equals r3.COOR_NODE
                                   select new
                                   {
                                       r.EL_REF_PSIZE,
                                       r2.COOR_REF_PSIZEN,
                                       r2.COOR_NODE,
                                       r2.COOR_X9,
                                       r2.COOR_Y9,
                                       r2.COOR_Z9,
                                       r2.COOR_VH
                                   });




                foreach (var r in cy1)
                {
                    string str = r.EL_REF_PSIZE.PSize_NPS() + "\"-" + sPdf.LINE_NO;


                    Vector3D pt = new Vector3D(r.COOR_X9, r.COOR_Y9, r.COOR_Z9);
                    Vector3D v = new Vector3D(vSection.CoordPointB.X + CII_COOR_TBL.Shift_X,
                        vSection.CoordPointB.Y + CII_COOR_TBL.Shift_Y,
                        vSection.CoordPointB.Z + CII_COOR_TBL.Shift_Z);
                    // The node is moved along the A-to-B direction onto the plane through the
                    // shifted B; e.g. direction (1,0,0), shifted B (100,0,0) and node (30,5,7)
                    // give dot 70 and point (100,5,7), then scaled by GPS.
                    Vector3D vt = v - pt;
                    double dot = Vector3D.DotProduct(vDir, vt);
                    Vector3D vInt = (pt + vDir * dot) * EL_PRITERO.GPS;
                    LINENO_3D ins = new LINENO_3D(sPdf.FILE_ID, vInt.X, vInt.Y, vInt.Z, mdTbl.MainVDir, r.COOR_VH, level.UpperEL9 * EL_PRITERO.GPS, str);
                    presult.Add(ins);

                }
            }

            return presult;
        }
    }
}
