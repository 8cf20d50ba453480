/*
 * Fits an orthographic HelixViewport3D camera to the extent of a set of elements, and builds
 * SteelMember3D lists from StrSteel records. The two zoom methods run the same steps. They take
 * the bounding box of every element end point, scale it about its centre by zoomFactor, and place
 * the camera behind that centre along the current look direction. Create_Beam3Ds picks a module's
 * columns and beams by VBox containment or module name. It may rewrite the module's elevations and
 * box first, then classifies each beam against the module's main direction. Create_Column3Ds does
 * a simpler plan-box pick over a group of SPDFs. Both builders clear the caller's list and give
 * every member two new, sequentially numbered nodes.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro
{
    public static partial class PlotTools
    {
        /// <summary>
        /// Frames every element in sReport.EL_3DMs. Each bound is the min or max over both the
        /// PT_FROM and PT_TO values of an axis, so the box covers every end point.
        /// </summary>
        public static void ZoomAll_sReport(SReport sReport, double zoomFactor, HelixViewport3D mainViewPort)
        {
            // With no elements there is nothing to fit, and Min/Max would throw on an empty
            // sequence, so the camera is left untouched.
            if (sReport.EL_3DMs.Count == 0) return;

            
            double x1, y1, z1, x2, y2, z2;
            // Union drops duplicate values, which does not change a minimum or maximum.
            x1 = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Min();
            y1 = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Min();
            z1 = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Min();

            x2 = sReport.EL_3DMs.Select(r => r.PT_FROM.X).Union(sReport.EL_3DMs.Select(r => r.PT_TO.X)).Max();
            y2 = sReport.EL_3DMs.Select(r => r.PT_FROM.Y).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Y)).Max();
            z2 = sReport.EL_3DMs.Select(r => r.PT_FROM.Z).Union(sReport.EL_3DMs.Select(r => r.PT_TO.Z)).Max();

            double cx, cy, cz;
            // The box centre becomes the camera target. For example, x from 0 to 100 gives cx =
            // 50.
            cx = 0.5 * (x1 + x2);
            cy = 0.5 * (y1 + y2);
            cz = 0.5 * (z1 + z2);

            //zoom
            x1 = cx + (x1 - cx) * zoomFactor; y1 = cy + (y1 - cy) * zoomFactor; z1 = cz + (z1 - cz) * zoomFactor;
            // Each bound moves away from or toward the centre by zoomFactor. With cx = 50, x1 = 0,
            // x2 = 100 and zoomFactor 1.2, the bounds become -10 and 110; a factor below 1
            // tightens the frame.
            x2 = cx + (x2 - cx) * zoomFactor; y2 = cy + (y2 - cy) * zoomFactor; z2 = cz + (z2 - cz) * zoomFactor;


            //SetViewport
            if (mainViewPort.CameraController != null)
            {
                System.Windows.Media.Media3D.Point3D pt = new System.Windows.Media.Media3D.Point3D(cx, cy, cz);
                System.Windows.Media.Media3D.Vector3D wpDir = mainViewPort.CameraController.CameraLookDirection;
                // Only the direction of the current look vector is kept; the new length is set
                // from DIS below.
                wpDir.Normalize();

                // cc will hold the new camera position. Before it is set, dis is measured as the
                // diagonal of the zoomed box with the vertical axis doubled (Z when IsZUp, else
                // Y), so tall models get a wider frame.
                System.Windows.Media.Media3D.Point3D cc = new System.Windows.Media.Media3D.Point3D();

                //determine the distance using the elements
                double dis = EL_PRITERO.IsZUp ? MyFunctions.Dis(x1, y1, 2 * z1, x2, y2, 2 * z2) : MyFunctions.Dis(x1, 2 * y1, z1, x2, 2 * y2, z2);
                // DIS is the camera's distance from the centre and never falls below a floor. That
                // floor is 20000 × GPS in mm, or 20000/25.4 × GPS (about 787.4 × GPS) for any
                // other unit, because 1.0/1000 * 1000.0/25.4 reduces to 1/25.4.
                double DIS = Math.Max(dis, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 1000 * 1000.0 / 25.4) * EL_PRITERO.GPS);

                // The camera steps back DIS from the centre along the look direction. The look
                // vector passed to SetView is that same direction scaled by DIS, so it ends
                // exactly at the box centre.
                cc.X = pt.X - wpDir.X * DIS;
                cc.Y = pt.Y - wpDir.Y * DIS;
                cc.Z = pt.Z - wpDir.Z * DIS;

                mainViewPort.Orthographic = true;

                (mainViewPort.Camera as System.Windows.Media.Media3D.OrthographicCamera).Width = dis * 1.1;
                // The orthographic width is set 10% wider than dis, leaving a margin around the
                // model. SetView then animates to the new position, keeping Z or Y as up according
                // to IsZUp.
                mainViewPort.SetView(cc, new System.Windows.Media.Media3D.Vector3D(wpDir.X * DIS, wpDir.Y * DIS, wpDir.Z * DIS), EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(0, 0, 1) : new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 500);  //npos, dpos, upDir, duration
            }
            else
            {
                // Without a camera controller there is no look direction to reuse, so only the
                // projection is switched and the view is not refitted.
                mainViewPort.Orthographic = true;
            }
        }

        /// <summary>
        /// Same fit as ZoomAll_sReport, applied to a list of elements passed directly instead of to
        /// a report's element list.
        /// </summary>
        public static void ZoomAll_hGen(List<EL_PRITERO> eL_3DMs, double zoomFactor, HelixViewport3D mainViewPort)
        {
            // An empty list returns early, for the same reason as in ZoomAll_sReport.
            if (eL_3DMs.Count == 0) return;

            double x1, y1, z1, x2, y2, z2;
            x1 = eL_3DMs.Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Min();
            y1 = eL_3DMs.Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Min();
            z1 = eL_3DMs.Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Min();

            x2 = eL_3DMs.Select(r => r.PT_FROM.X).Union(eL_3DMs.Select(r => r.PT_TO.X)).Max();
            y2 = eL_3DMs.Select(r => r.PT_FROM.Y).Union(eL_3DMs.Select(r => r.PT_TO.Y)).Max();
            z2 = eL_3DMs.Select(r => r.PT_FROM.Z).Union(eL_3DMs.Select(r => r.PT_TO.Z)).Max();

            double cx, cy, cz;
            // Centre of the box before zooming; the zoom below scales the bounds about this point.
            cx = 0.5 * (x1 + x2);
            cy = 0.5 * (y1 + y2);
            cz = 0.5 * (z1 + z2);

            //zoom
            x1 = cx + (x1 - cx) * zoomFactor; y1 = cy + (y1 - cy) * zoomFactor; z1 = cz + (z1 - cz) * zoomFactor;
            // A zoomFactor of 1 leaves the box as measured.
            x2 = cx + (x2 - cx) * zoomFactor; y2 = cy + (y2 - cy) * zoomFactor; z2 = cz + (z2 - cz) * zoomFactor;

            //SetViewport
            if (mainViewPort.CameraController != null)
            {
                System.Windows.Media.Media3D.Point3D pt = new System.Windows.Media.Media3D.Point3D(cx, cy, cz);
                System.Windows.Media.Media3D.Vector3D wpDir = mainViewPort.CameraController.CameraLookDirection;
                wpDir.Normalize();

                System.Windows.Media.Media3D.Point3D cc = new System.Windows.Media.Media3D.Point3D();

                //determine the distance using the elements
                double dis = EL_PRITERO.IsZUp ? MyFunctions.Dis(x1, y1, 2 * z1, x2, y2, 2 * z2) : MyFunctions.Dis(x1, 2 * y1, z1, x2, 2 * y2, z2);
                // Same distance floor as in ZoomAll_sReport, scaled by GPS and by the length unit.
                double DIS = Math.Max(dis, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 1000 * 1000.0 / 25.4) * EL_PRITERO.GPS);

                // The camera is placed DIS behind the centre, opposite the normalized look
                // direction.
                cc.X = pt.X - wpDir.X * DIS;
                cc.Y = pt.Y - wpDir.Y * DIS;
                cc.Z = pt.Z - wpDir.Z * DIS;

                mainViewPort.Orthographic = true;

                (mainViewPort.Camera as System.Windows.Media.Media3D.OrthographicCamera).Width = dis * 1.1;
                // Width and view are set exactly as in ZoomAll_sReport.
                mainViewPort.SetView(cc, new System.Windows.Media.Media3D.Vector3D(wpDir.X * DIS, wpDir.Y * DIS, wpDir.Z * DIS), EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(0, 0, 1) : new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 500);  //npos, dpos, upDir, duration
            }
            else
            {
                // No controller means no refit; only orthographic mode is set.
                mainViewPort.Orthographic = true;
            }
        }

        /// <summary>
        /// Rebuilds steelMember3Ds for one module: columns first, then non-column members. The
        /// shared counter No keeps node numbers unique across both loops; the first member gets
        /// nodes 1 and 2, the next 3 and 4, and so on. Nodes are never shared between members.
        /// </summary>
        public static void Create_Beam3Ds(ModuleDefineTable mdTbl, List<StrSteel> strSteels, bool isforRef, bool isTransparent, List<SteelMember3D> steelMember3Ds)
        {
            // The caller's list is always emptied, even when strSteels is null or empty and
            // nothing is added.
            steelMember3Ds.Clear();

            int No = 0;
            //=============Column
            if (strSteels != null && strSteels.Count>0)
            {
                List<StrSteel> columns;
                // A PerModuleTable module without defined elevations selects columns by plan
                // position only. Y is pinned to the middle of the VBox height, so a column is kept
                // whenever its first end's X and Z fall inside the box.
                if (mdTbl.ModuleOrgin == ModuleOrigins.PerModuleTable && !mdTbl.IsDefinedEls)
                {
                    columns = strSteels.Where(r => r.IsColumn && mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X1, 0.5 * (mdTbl.VBox.Y1 + mdTbl.VBox.Y2), r.Z1))).ToList();

                    if (columns.Count() > 0)
                    {
                        // EL1 becomes the lowest Y1 and EL2 the highest Y2 of the selected columns
                        // plus 3500 in mm, or 140 in other units. For example, columns spanning 0
                        // to 6000 mm give EL1 = 0 and EL2 = 9500.
                        mdTbl.EL1 = columns.Min(r => r.Y1);
                        mdTbl.EL2 = columns.Max(r => r.Y2) + (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 3500 : 140);

                        mdTbl.ELs = new List<double> { mdTbl.EL1, mdTbl.EL2 };

                        // Rebuilding the VBox from the new elevations comes before the beam
                        // selection below, which then tests against the updated box.
                        mdTbl.Update_VBox(mdTbl.IsSkewed, mdTbl.Width);
                    }
                }
                else if (mdTbl.ModuleOrgin == ModuleOrigins.PerSTAAD && !isforRef)
                {
                    // A PerSTAAD module, when not built for reference, matches members by module
                    // name instead of geometry.
                    columns = strSteels.Where(r => r.IsColumn && r.Module == mdTbl.Name).ToList();
                }
                else
                {
                    // In every other case a column must have both ends inside the VBox.
                    columns = strSteels.Where(r => r.IsColumn && mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X1, r.Y1, r.Z1)) && mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X2, r.Y2, r.Z2))).ToList();
                }

                foreach (StrSteel strS in columns)
                {
                    SteelNode ndFrm = null, ndTo = null;
                    double betaDeg = strS.BetaDeg;

                    // The From node is always the lower end. When the ends are swapped, the
                    // member takes the negated BetaDeg; the input StrSteel keeps its own.
                    if(strS.Y2 > strS.Y1)
                    {
                        No += 1;
                        ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                        No += 1;
                        ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };
                    }
                    else
                    {
                        No += 1;
                        ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                        No += 1;
                        ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };

                        betaDeg = -strS.BetaDeg;
                    }
                       
                    // isbyStaad is true only for PerSTAAD modules, including reference builds.
                    bool isbyStaad = mdTbl.ModuleOrgin == ModuleOrigins.PerSTAAD;

                    SteelMember3D steelMember3D = new SteelMember3D(mdTbl.NorthDir, strS.ID, strS.Name, strS.Size, ndFrm, ndTo, BeamTypes.Column, betaDeg, isforRef, isbyStaad, isTransparent);
                    steelMember3Ds.Add(steelMember3D);
                }

                //========Beams : Trans, Long, Brace
                System.Windows.Media.Media3D.Vector3D MainVDir_Module;
                // A skewed module uses its stored main direction. Otherwise the axis along the
                // longer plan span is used: an X span of 30 against a Z span of 12 gives (1,0,0).
                // Equal spans pick Z.
                if (mdTbl.IsSkewed)
                {
                    MainVDir_Module = mdTbl.MainVDir;
                }
                else
                {
                    if ((mdTbl.X2 - mdTbl.X1).Abs() > (mdTbl.Z2 - mdTbl.Z1).Abs()) MainVDir_Module = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
                    else MainVDir_Module = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
                }

                List<StrSteel> beams;

                // Beams need only one end inside the box, unlike columns (except the name-based
                // PerSTAAD case). In the first case Y is again pinned mid-height, here from the
                // module's Y1 and Y2.
                if (mdTbl.ModuleOrgin == ModuleOrigins.PerModuleTable && !mdTbl.IsDefinedEls)
                    beams = strSteels.Where(r => !r.IsColumn && (mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X1, 0.5 * (mdTbl.Y1 + mdTbl.Y2), r.Z1)) || mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X2, 0.5 * (mdTbl.Y1 + mdTbl.Y2), r.Z2)))).ToList();
                else if (mdTbl.ModuleOrgin == ModuleOrigins.PerSTAAD && !isforRef)
                    beams = strSteels.Where(r => !r.IsColumn && r.Module == mdTbl.Name).ToList();
                else
                    beams = strSteels.Where(r => !r.IsColumn && (mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X1, r.Y1, r.Z1)) || mdTbl.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(r.X2, r.Y2, r.Z2)))).ToList();

                foreach (StrSteel strS in beams)
                {
                    SteelNode ndFrm = null, ndTo = null;
                    double betaDeg = strS.BetaDeg;

                    // dp_x and dp_z are the member direction's X and Z components; their signs
                    // decide which end becomes the From node.
                    double dp_x = System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, new System.Windows.Media.Media3D.Vector3D(1, 0, 0));
                    double dp_z = System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, new System.Windows.Media.Media3D.Vector3D(0, 0, 1));
                    // The From node is the end with the smaller X, or the smaller Z when the
                    // member is parallel to Z. Swapping negates the member's BetaDeg, the same
                    // as for columns.
                    if ((dp_x > 0) || (dp_x == 0 && dp_z > 0))
                    {
                        No += 1;
                        ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                        No += 1;
                        ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };
                    }
                    else
                    {
                        No += 1;
                        ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                        No += 1;
                        ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };
                        betaDeg = -strS.BetaDeg;
                    }

                    BeamTypes bType = BeamTypes.TBD;
                    // A horizontal member (|VDir.Y| < 0.01) nearly perpendicular to the main
                    // direction is transverse, and one nearly parallel to it is longitudinal.
                    // Everything else, sloped or vertical, is bracing. For a unit VDir, 0.99
                    // allows about 8 degrees off the main axis.
                    if (System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, MainVDir_Module).Abs() < 0.01 && strS.VDir.Y.Abs() < 0.01) bType = BeamTypes.TransBeam;
                    else if (System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, MainVDir_Module).Abs() > 0.99 && strS.VDir.Y.Abs() < 0.01) bType = BeamTypes.LongiBeam;
                    else bType = BeamTypes.Bracing;


                    bool isbyStaad = mdTbl.ModuleOrgin == ModuleOrigins.PerSTAAD;
                    // The member gets betaDeg after any end swap, not the input's own BetaDeg.
                    SteelMember3D steelMember3D = new SteelMember3D(mdTbl.NorthDir, strS.ID, strS.Name, strS.Size, ndFrm, ndTo, bType, betaDeg, isforRef, isbyStaad, isTransparent);
                    steelMember3Ds.Add(steelMember3D);
                }
            }
        }

        /// <summary>
        /// Builds columns and main-direction beams for a group of SPDFs, using the combined plan
        /// extent of their VBoxes. Every member keeps its input end order and BetaDeg. sPDFs must
        /// be non-empty whenever strColumns has items, because Min and Max throw on an empty
        /// sequence.
        /// </summary>
        public static void Create_Column3Ds(List<SPDF> sPDFs, List<StrSteel> strColumns, bool isTransparent, List<SteelMember3D> steelMember3Ds)
        {
            steelMember3Ds.Clear();

            if (strColumns != null && strColumns.Count > 0)
            {                
                // The plan bounds are the union of every SPDF's VBox in X and Z; Y is not checked
                // at all.
                double x1 = sPDFs.Min(r => r.VBox.X1);
                double x2 = sPDFs.Max(r => r.VBox.X2);

                double z1 = sPDFs.Min(r => r.VBox.Z1);
                double z2 = sPDFs.Max(r => r.VBox.Z2);

                string northDir = "-X";
                // "-Z" is used only when every SPDF reports "-Z"; any mix falls back to "-X".
                if (sPDFs.Where(r => r.NorthDir == "-Z").Count() == sPDFs.Count) northDir = "-Z";

                List<StrSteel> columns;                
                // A column is kept when its first end lies inside the plan bounds, edges included.
                columns = strColumns.Where(r => r.IsColumn && r.X1>=x1 && r.X1<=x2 && r.Z1 >= z1 && r.Z1 <= z2).ToList();

                double omx = 0, omy = 0, omz = 0;
                CII_COOR_TBL.ReturnShiftXYZ(ref omx, ref omy, ref omz);

                // Numbering restarts at 1 for each call; columns take the first numbers and beams
                // continue after them.
                int No = 0;

                foreach (StrSteel strS in columns)
                {
                    No += 1;
                    SteelNode ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                    No += 1;
                    SteelNode ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };

                    // Columns are never reoriented here, unlike in Create_Beam3Ds.
                    SteelMember3D steelMember3D = new SteelMember3D(northDir, strS.ID, strS.Name, strS.Size, ndFrm, ndTo, BeamTypes.Column, strS.BetaDeg, false, false, isTransparent);
                    steelMember3Ds.Add(steelMember3D);
                }

                System.Windows.Media.Media3D.Vector3D MainVDir_Module;
                // The main direction is the axis of the longer combined plan span, with ties going
                // to Z.
                if ((x2 - x1).Abs() > (z2 - z1).Abs()) MainVDir_Module = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
                else MainVDir_Module = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);

                List<StrSteel> beams;
                // A non-column member is kept when either end lies inside the plan bounds.
                beams = strColumns.Where(r => !r.IsColumn && ((r.X1>=x1 && r.X1<=x2 && r.Z1 >= z1 && r.Z1 <= z2) || (r.X2 >= x1 && r.X2 <= x2 && r.Z2 >= z1 && r.Z2 <= z2))).ToList();

                foreach (StrSteel strS in beams)
                {
                    // Node numbers are taken before classification, so a skipped member still
                    // consumes two numbers and leaves a gap.
                    No += 1;
                    SteelNode ndFrm = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X1, strS.Y1, strS.Z1) };
                    No += 1;
                    SteelNode ndTo = new SteelNode() { No = No, CoordPoint = new System.Windows.Media.Media3D.Point3D(strS.X2, strS.Y2, strS.Z2) };

                    // Only members nearly parallel (|dot| > 0.99) or nearly perpendicular (|dot| <
                    // 0.01) to the main direction are added. No bracing type is produced, and no
                    // horizontality test is made.
                    if (System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, MainVDir_Module).Abs() > 0.99)
                    {
                        SteelMember3D steelMember3D = new SteelMember3D(northDir, strS.ID, strS.Name, strS.Size, ndFrm, ndTo, BeamTypes.LongiBeam, strS.BetaDeg, false, false, isTransparent);
                        steelMember3Ds.Add(steelMember3D);
                    }
                    else if (System.Windows.Media.Media3D.Vector3D.DotProduct(strS.VDir, MainVDir_Module).Abs() < 0.01)
                    {
                        // A near-perpendicular member becomes a TransBeam, even when it is
                        // vertical.
                        SteelMember3D steelMember3D = new SteelMember3D(northDir, strS.ID, strS.Name, strS.Size, ndFrm, ndTo, BeamTypes.TransBeam, strS.BetaDeg, false, false, isTransparent);
                        steelMember3Ds.Add(steelMember3D);
                    }
                }
            }
        }
    }
}
