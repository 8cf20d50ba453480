/*
 * Builds one 3D mesh per piping element of the given segments and collects them in EL_3Ds. Each
 * element is joined with its end coordinates, its optional bend and rigid rows and its segment
 * row. It is then colored by availability, type and run mode, and drawn as an elbow, flange,
 * valve, reducer or straight pipe. Each elbow records an offset for the element after it, and once
 * all meshes exist that offset moves the start of the following pipe or elbow to the arc's end.
 * Elements of unavailable segments then get a file id, line number and file name from helper
 * lookups and REF_FILES_TBLs.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using S_Gen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
namespace S_Gen
{
    public partial class SGen
    {

        /// <summary>
        /// Rebuilds EL_3Ds only for elements whose EL_REF_SEGNO is in sEGM_IDs; the run mode
        /// changes both the colors and the drawn diameters.
        /// </summary>
        public void Create_Elements3D_For_Piping(List<int> sEGM_IDs, SGenRunModes sGenRunMode)
        {

            // Library diameters and flange thicknesses are multiplied by this factor: with inch
            // units a library value of 254 becomes 10, otherwise it is used unchanged.
            double conv_to_mm = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 / 25.4 : 1;



            // Passed to ApplyTranspancy for unavailable elements and for every element outside
            // STRESS mode.
            double MESH_TRANSPANCY = 75;
            // Every drawn diameter is multiplied by this: in STRESS mode an OD of 100 is drawn as
            // 100, in other modes as 120 (before the GPS scale).
            double increasedDia = sGenRunMode == SGenRunModes.STRESS ? 1 : 1.2;

            #region Reset and Init
            // Cleared first so repeated calls rebuild the list instead of appending to the
            // previous result.
            EL_3Ds.Clear();

            //Get Ref Avails
            foreach (var REF_SEGM_TBL in REF_SEGM_TBLs.Where(x => sEGM_IDs.Contains(x.SEGM_ID)))
            {
                // Each element takes its segment's availability; this must run before the main
                // loop, since the colors and the last three loops all read EL_REF_AVAIL.
                foreach (var CII_EL_TBL in CII_EL_TBLs.Where(x => x.EL_REF_SEGNO == REF_SEGM_TBL.SEGM_ID))
                {
                    CII_EL_TBL.EL_REF_AVAIL = REF_SEGM_TBL.SEGM_REF_AVAIL;
                }
            }

            #endregion
            // Maps the EL_ID of the element following an elbow to the offset its start point must
            // be moved by; filled in the main loop, applied after it.
            Dictionary<int, Vector3D> DirectionVectorOrgPipeBends = new Dictionary<int, Vector3D>();
            // Elements without a coordinate row or a segment row produce no rows. Bend and rigid
            // are left joins and are null when absent.
            // An element belongs to its segment by EL_REF_SEGNO; its ends are the coordinate
            // rows of EL_FROM and EL_TO, its bend the row EL_BENDAUX names, its rigid the row
            // EL_RBAUX names.
            var q = from el in CII_EL_TBLs.Where(x => sEGM_IDs.Contains(x.EL_REF_SEGNO))
                    join cor in CII_COOR_TBLs on el.EL_FROM equals cor.COOR_NODE
                    join cor2 in CII_COOR_TBLs on el.EL_TO equals cor2.COOR_NODE
                    join bend in CII_BEND_TBLs
                    on el.EL_BENDAUX equals bend.BEND_ID into bendgroup
                    from bend in bendgroup.DefaultIfEmpty()
                    join rg in CII_RIGID_TBLs
                    on el.EL_RBAUX equals rg.RIGI_ID into rgroup
                    from rg in rgroup.DefaultIfEmpty()
                    join ss in REF_SEGM_TBLs
                    on el.EL_REF_SEGNO equals ss.SEGM_ID
                    orderby el.EL_ID
                    select new { CII_EL_TBL = el, CII_COOR_TBL = cor, CII_BEND_TBL = bend, CII_RIGID_TBL = rg, REF_SEGM_TBL = ss };
            // Rows arrive in EL_ID order, and each row becomes one EL_3D that is added to EL_3Ds
            // at the end of the loop body.
            foreach (var row in q)
            {
                EL_3D pipe3 = new EL_3D(this, row.CII_EL_TBL);
                pipe3.FILE_ID = row.CII_EL_TBL.EL_REF_FID;
                // For line number "100" and spec "A1" this gives "100-A1"; an area other than "_"
                // is put in front, for example "U1-100-A1".
                pipe3.LINE_NO_FULL = row.CII_EL_TBL.EL_REF_LINENO + "-" + row.CII_EL_TBL.EL_REF_PIPESPEC;
                if (row.CII_EL_TBL.EL_REF_AREA != "_")
                {
                    pipe3.LINE_NO_FULL = row.CII_EL_TBL.EL_REF_AREA + "-" + pipe3.LINE_NO_FULL;
                }

                // Unavailable elements are always transparent gray, whatever their type or the run
                // mode.
                if (pipe3.EL_TBL.EL_REF_AVAIL == false)
                {
                    pipe3.DColor = Brushes.Gray.ApplyTranspancy(MESH_TRANSPANCY);

                }
                else
                {
                    // Outside STRESS mode every available element is transparent green. In STRESS
                    // mode, expansion joints are orange, rigids aqua when jacketed and green
                    // otherwise, equipment purple and the rest blue. The first matching test wins,
                    // so an expansion joint is orange even if it is also a rigid.
                    if (pipe3.IsExpJont)
                    {
                        if (sGenRunMode == SGenRunModes.STRESS)
                            pipe3.DColor = Brushes.Orange;
                        else
                            pipe3.DColor = Brushes.Green.ApplyTranspancy(MESH_TRANSPANCY);

                    }
                    else if (pipe3.IsRB)
                    {
                        if (sGenRunMode == SGenRunModes.STRESS)
                        {
                            if (pipe3.EL_TBL.EL_ISJACKET)
                                pipe3.DColor = Brushes.Aqua.ApplyTranspancy(MESH_TRANSPANCY);
                            else
                                pipe3.DColor = Brushes.Green;
                        }
                        else
                        {
                            pipe3.DColor = Brushes.Green.ApplyTranspancy(MESH_TRANSPANCY);
                        }
                    }
                    else if (pipe3.IsEquipment)
                    {
                        if (sGenRunMode == SGenRunModes.STRESS)
                            pipe3.DColor = Brushes.Purple;
                        else
                            pipe3.DColor = Brushes.Green.ApplyTranspancy(MESH_TRANSPANCY);

                    }
                    else
                    {
                        if (sGenRunMode == SGenRunModes.STRESS)
                            pipe3.DColor = Brushes.Blue;
                        else
                            pipe3.DColor = Brushes.Green.ApplyTranspancy(MESH_TRANSPANCY);
                    }
                }








                // The mesh kind is chosen in this order: elbow, then rigid, then reducer, else
                // straight pipe.
                if (pipe3.IsElbow)
                {
                    MeshElbow3D element3 = new MeshElbow3D();
                    element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                    element3.PointB = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);
                    // The bend is the element's own bend row (EL_BENDAUX); with none the tangent
                    // length is 0.
                    var bendtbl = row.CII_BEND_TBL;
                    // The element after the elbow (the one starting at its to-node; the elbow itself
                    // at a free end) gives the direction the arc leaves in, and its start is moved
                    // to the arc's end below.
                    CII_EL_TBL cII_EL_TBL = CII_EL_TBLs.FirstOrDefault(x => x.EL_FROM == row.CII_EL_TBL.EL_TO) ?? row.CII_EL_TBL;
                    // The tangent length is R·tan(angle/2)·GPS; a 90° bend with R = 150 gives
                    // 150·tan 45° = 150, times GPS.
                    double Tangensial = bendtbl == null ? 0 : bendtbl.BEND_R * Math.Tan(0.5 * bendtbl.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                    // PointA, the start of the arc, lies back from the corner at the to-node by
                    // the tangent length, along the elbow's own direction.
                    element3.PointA = Point3D.Add(element3.PointB, -Tangensial * new Vector3D(pipe3.EL_TBL.EL_REF_VX, pipe3.EL_TBL.EL_REF_VY, pipe3.EL_TBL.EL_REF_VZ));
                    double dX = 0, dY = 0, dZ = 0;
                    // The offset runs along the following element's direction. For an elbow at a
                    // free end, cII_EL_TBL is the elbow itself, so its own direction is used and
                    // no offset is stored.
                    dX = Tangensial * cII_EL_TBL.EL_REF_VX;
                    dY = Tangensial * cII_EL_TBL.EL_REF_VY;
                    dZ = Tangensial * cII_EL_TBL.EL_REF_VZ;
                    // Keyed by the element after the elbow; only one elbow ends where an element
                    // starts, so each key is set once.
                    if (cII_EL_TBL != row.CII_EL_TBL) DirectionVectorOrgPipeBends[cII_EL_TBL.EL_ID] = new Vector3D(dX, dY, dZ);
                    // Point2 is the arc's end, at the same offset from the corner that the
                    // following element's start is later moved by.
                    element3.Point2 = Point3D.Add(element3.PointB, new Vector3D(dX, dY, dZ));
                    // The bend centre is derived from the two arc ends and the corner point
                    // PointB.
                    element3.PointC = MyFunctions.Get_Bend_Centre_PT(element3.PointA, element3.Point2, element3.PointB);
                    element3.Diameter = row.CII_EL_TBL.EL_OD * EL_PRITERO.GPS * increasedDia;
                    element3.Fill = pipe3.DColor;
                    element3.Create();
                    pipe3.V3D = element3;

                }//Flanges
                else if (pipe3.IsRB)
                {
                    // Only a rigid row tagged FLG tries the flange library; a missing row or any
                    // other tag goes to the default valve branch.
                    if (row.CII_RIGID_TBL != null && row.CII_RIGID_TBL.RIGI_REF_TAG == "FLG")
                    {
                        // Joins the element's rigid row with library FLG rows of the same pipe
                        // size and takes the first match. The result supplies the connection, the
                        // flange node, the outer diameter and the thickness from RB_REF3, which
                        // counts as 0 when null.
                        var tt = CII_RIGID_TBLs.Where(x => x.RIGI_ID == pipe3.EL_TBL.EL_RBAUX)
                        .Join(LIB_RB_TBL.DB_RB_TBLs.Where(x => x.RB_TAG == "FLG"),
                        x => x.RIGI_REF_PSIZE,
                        y => y.RB_PSIZE,
                        (x, y) => new
                        {
                            RIGI_REF_CONN = y.RB_CONN,
                            x.RIGI_REF_NODE,
                            DIA3 = y.RB_OD * conv_to_mm,
                            FThk = (y.RB_REF3 ?? 0) * conv_to_mm,
                        })
                        .FirstOrDefault();
                        if (tt != null)
                        {
                            MeshFlange3D element3 = new MeshFlange3D();

                            // The element length is used both to place PointC and to decide
                            // whether the flange thickness fits.
                            double R_1_to_2 = pipe3.PT_FROM.DistanceTo(pipe3.PT_TO);


                            // Point2 is always the end at the flange node RIGI_REF_NODE: from-to
                            // when that node is EL_TO, reversed otherwise.
                            if (pipe3.EL_TO == tt.RIGI_REF_NODE)
                            {
                                element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                                element3.Point2 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);
                            }
                            else
                            {

                                element3.Point1 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);
                                element3.Point2 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                            }
                            // PointC is (Point1·t + Point2·(L−t))/L, where t is the scaled
                            // thickness, so it lies t back from Point2. With L = 100 and t = 20,
                            // PointC = 0.2·Point1 + 0.8·Point2. When the element is no longer than
                            // t, PointC is Point2.
                            if (R_1_to_2 > tt.FThk * EL_PRITERO.GPS)
                                element3.PointC = HelixToolkit.Wpf.Point3DExtensions.Multiply(Point3D.Add(HelixToolkit.Wpf.Point3DExtensions.Multiply(element3.Point1, tt.FThk * EL_PRITERO.GPS), HelixToolkit.Wpf.Point3DExtensions.ToVector3D(HelixToolkit.Wpf.Point3DExtensions.Multiply(element3.Point2, R_1_to_2 - tt.FThk * EL_PRITERO.GPS))), 1 / R_1_to_2);
                            else
                                element3.PointC = element3.Point2;
                            element3.Diameter1 = pipe3.EL_TBL.EL_OD * EL_PRITERO.GPS * increasedDia;
                            // The middle diameter sits a third of the way from the pipe OD to the
                            // flange OD: an OD of 100 and a DIA3 of 220 give 140.
                            element3.Diameter2 = (((2 * pipe3.EL_TBL.EL_OD) + tt.DIA3) / 3) * EL_PRITERO.GPS * increasedDia;
                            element3.Diameter3 = tt.DIA3 * EL_PRITERO.GPS * increasedDia;
                            element3.Conn = tt.RIGI_REF_CONN;
                            element3.Fill = pipe3.DColor;
                            element3.Create();
                            pipe3.V3D = element3;
                        }
                        else //Undefined Element OR Valve
                        {
                            // A FLG-tagged rigid with no library flange of its pipe size is drawn
                            // as a valve.
                            MeshValve3D element3 = new MeshValve3D();
                            element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                            element3.Point2 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);

                            // The valve diameter comes from the first library VLV row of the same
                            // pipe size; without one it is twice the element OD.
                            var tt2 = CII_RIGID_TBLs.Where(x => x.RIGI_ID == pipe3.EL_TBL.EL_RBAUX)
                            .Join(LIB_RB_TBL.DB_RB_TBLs.Where(x => x.RB_TAG == "VLV"),
                            x => x.RIGI_REF_PSIZE,
                            y => y.RB_PSIZE,
                            (x, y) => new
                            {
                                DIA3 = y.RB_OD * conv_to_mm
                            })
                            .FirstOrDefault();
                            if (tt2 != null)
                            {
                                element3.Diameter = tt2.DIA3 * EL_PRITERO.GPS * increasedDia;
                            }
                            else
                            {
                                element3.Diameter = pipe3.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * increasedDia;

                            }
                            element3.Fill = pipe3.DColor;
                            element3.Create();
                            pipe3.V3D = element3;


                            // The rigid row is retagged VLV unless its tag is FLG; the line-number
                            // loop below selects rigids by that VLV tag.
                            CII_RIGID_TBL row_rb_old = CII_RIGID_TBLs.Where(x => x.RIGI_ID == pipe3.EL_TBL.EL_RBAUX).FirstOrDefault();
                            if (row_rb_old != null)
                            {
                                if (row_rb_old.RIGI_REF_TAG != "FLG")
                                    row_rb_old.RIGI_REF_TAG = "VLV";
                            }
                        }


                    }
                    else //Default is Valve
                    {
                        // Rigids with no rigid row or a tag other than FLG are drawn as valves,
                        // sized the same way as above.
                        MeshValve3D element3 = new MeshValve3D();
                        element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                        element3.Point2 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);

                        var tt2 = CII_RIGID_TBLs.Where(x => x.RIGI_ID == pipe3.EL_TBL.EL_RBAUX)
                        .Join(LIB_RB_TBL.DB_RB_TBLs.Where(x => x.RB_TAG == "VLV"),
                        x => x.RIGI_REF_PSIZE,
                        y => y.RB_PSIZE,
                        (x, y) => new
                        {
                            DIA3 = y.RB_OD * conv_to_mm
                        })
                        .FirstOrDefault();
                        if (tt2 != null)
                        {
                            element3.Diameter = tt2.DIA3 * EL_PRITERO.GPS * increasedDia;
                        }
                        else
                        {
                            element3.Diameter = pipe3.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * increasedDia;
                        }
                        element3.Fill = pipe3.DColor;
                        element3.Create();
                        pipe3.V3D = element3;

                    }
                }//Reducer
                else if (pipe3.IsReducer)
                {
                    MeshReducer3D element3 = new MeshReducer3D();
                    element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                    element3.Point2 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);

                    // The previous element ends where this one starts; the next one starts where it ends.
                    CII_EL_TBL Prev = CII_EL_TBLs.Where(x => x.EL_TO == row.CII_EL_TBL.EL_FROM).FirstOrDefault();
                    // The first diameter is the reducer element's own OD.
                    element3.Diameter1 = pipe3.EL_TBL.EL_OD * EL_PRITERO.GPS * increasedDia;
                    CII_EL_TBL Next = CII_EL_TBLs.Where(x => x.EL_FROM == row.CII_EL_TBL.EL_TO).FirstOrDefault();
                    // A following non-reducer element gives the second diameter. If the following
                    // element is a reducer, or there is none, REDU_DIA2 of this reducer's row is
                    // used when it is positive, else the own OD. A negative EL_REDAUX on the
                    // following element reaches the last branch, which keeps the own OD.
                    if (Next != null && Next.EL_REDAUX == 0)
                        element3.Diameter2 = Next.EL_OD * EL_PRITERO.GPS * increasedDia;
                    else if (Next != null && Next.EL_REDAUX > 0 || Next == null)
                    {
                        // The reducer's own row (EL_REDAUX) gives its second diameter; with none
                        // the element's OD is kept.
                        var redu = CII_REDU_TBLs.FirstOrDefault(x => x.REDU_ID == pipe3.EL_TBL.EL_REDAUX);
                        element3.Diameter2 = (redu != null && redu.REDU_DIA2 > 0 ? redu.REDU_DIA2 : pipe3.EL_TBL.EL_OD) * EL_PRITERO.GPS * increasedDia;
                    }
                    else
                        element3.Diameter2 = pipe3.EL_TBL.EL_OD * EL_PRITERO.GPS * increasedDia;
                    element3.Fill = pipe3.DColor;
                    // NVector is the direction of the previous non-reducer element, else of the
                    // next one, else the reducer's own. It is flipped when its dot product with
                    // the reducer's direction is below −0.5, meaning the two are more than 120°
                    // apart; an exactly opposite direction (−1) is flipped.
                    if (Prev != null && Prev.EL_REDAUX == 0)
                    {
                        element3.NVector = new Vector3D(Prev.EL_REF_VX, Prev.EL_REF_VY, Prev.EL_REF_VZ);
                        if (pipe3.EL_TBL.EL_REF_VX * element3.NVector.X + pipe3.EL_TBL.EL_REF_VY * element3.NVector.Y + pipe3.EL_TBL.EL_REF_VZ * element3.NVector.Z < -0.5)
                        {
                            element3.NVector.Negate();
                        }
                    }
                    else if (Next != null && Next.EL_REDAUX == 0)
                    {
                        element3.NVector = new Vector3D(Next.EL_REF_VX, Next.EL_REF_VY, Next.EL_REF_VZ);
                        if (pipe3.EL_TBL.EL_REF_VX * element3.NVector.X + pipe3.EL_TBL.EL_REF_VY * element3.NVector.Y + pipe3.EL_TBL.EL_REF_VZ * element3.NVector.Z < -0.5)
                        {
                            element3.NVector.Negate();
                        }
                    }
                    else
                        element3.NVector = new Vector3D(pipe3.EL_TBL.EL_REF_VX, pipe3.EL_TBL.EL_REF_VY, pipe3.EL_TBL.EL_REF_VZ);
                    element3.Create();
                    pipe3.V3D = element3;
                }//else pipes
                else
                {
                    // Every remaining element is drawn as a straight pipe between its two end
                    // coordinates.
                    MeshPipe3D element3 = new MeshPipe3D();
                    element3.Point1 = new Point3D(pipe3.PT_FROM.X, pipe3.PT_FROM.Y, pipe3.PT_FROM.Z);
                    element3.Point2 = new Point3D(pipe3.PT_TO.X, pipe3.PT_TO.Y, pipe3.PT_TO.Z);
                    element3.Fill = pipe3.DColor;
                    element3.Diameter = pipe3.EL_TBL.EL_OD * EL_PRITERO.GPS * increasedDia;
                    element3.Create();
                    pipe3.V3D = element3;
                }
                // Elements whose kind got no mesh still join EL_3Ds with V3D left as set by the
                // constructor.
                EL_3Ds.Add(pipe3);
            }

            //Correct Pipe Positions for Pipes after Elbow


            foreach (KeyValuePair<int, Vector3D> preLength in DirectionVectorOrgPipeBends)
            {

                // This loop runs only after every mesh exists, because the keyed element may come
                // later in EL_ID order than its elbow. An element not drawn (another segment) is
                // left as it is.
                var item = EL_3Ds.FirstOrDefault(x => x.EL_ID == preLength.Key);
                // Keys for elements that were not drawn in this call, or that have no mesh, are
                // skipped.
                if (item == null || item.V3D == null) continue;
                // Only exact MeshPipe3D and MeshElbow3D meshes are moved; any other mesh kind
                // after an elbow keeps its start point.
                if (item.V3D.GetType() == typeof(MeshPipe3D))
                {
                    MeshPipe3D asTo = (MeshPipe3D)item.V3D;
                    // The start point is shifted by the stored offset, from the shared node to the
                    // previous elbow's arc end, and Create is called again, as after the first
                    // setup.
                    asTo.Point1 = new Point3D(asTo.Point1.X + preLength.Value.X, asTo.Point1.Y + preLength.Value.Y, asTo.Point1.Z + preLength.Value.Z);

                    asTo.Create();

                }//Update the Elbows
                else if (item.V3D.GetType() == typeof(MeshElbow3D))
                {
                    MeshElbow3D asTo = (MeshElbow3D)item.V3D;
                    // For an elbow following an elbow only Point1 is shifted; its PointA, Point2
                    // and PointC keep the values computed in the main loop.
                    asTo.Point1 = new Point3D(asTo.Point1.X + preLength.Value.X, asTo.Point1.Y + preLength.Value.Y, asTo.Point1.Z + preLength.Value.Z);

                    asTo.Create();

                }
            }//end of updating the pipe elements

            //Assign File ID for Valves and other Elements that are not available

            foreach (EL_3D EL_3Di in EL_3Ds.Where(x => x.EL_TBL.EL_REF_AVAIL == false))
            {
                // FILE_ID is replaced only when the helper returns true; otherwise the element
                // keeps EL_REF_FID from the main loop.
                int FILE_ID = -1;
                if (ReturnFILEIDforDummyandOthers(EL_3Di.SEGM_ID, EL_3Di.EL_ID, ref FILE_ID))
                    EL_3Di.FILE_ID = FILE_ID;
            }

            //Line Number for Valves and Dummy Pipes
            foreach (EL_3D EL_3Di in EL_3Ds.Where(x => x.EL_TBL.EL_REF_AVAIL == false && ((x.EL_TBL.EL_RBAUX > 0 && CII_RIGID_TBLs.Any(rg => rg.RIGI_ID == x.EL_TBL.EL_RBAUX && rg.RIGI_REF_TAG == "VLV")) || x.IsDummy == true || x.IsEquipment == true)))
            {
                // Covers unavailable elements that are VLV-tagged rigids (including rows retagged
                // above), dummies or equipment. Their line number is replaced by the segment's
                // only when the helper returns true.
                string SEGM_LINENO = "";
                if (ReturnLINENOforDummy(EL_3Di.SEGM_ID, ref SEGM_LINENO))
                    EL_3Di.LINE_NO_FULL = SEGM_LINENO;
            }

            //File Name Assign to Valves and others
            foreach (REF_FILES_TBL r1 in REF_FILES_TBLs)
            {
                // Runs after the file ids are assigned, so helper-supplied ids are matched too; an
                // unavailable element whose FILE_ID matches no file row keeps its FILE_NAME.
                foreach (EL_3D EL_3Di in EL_3Ds.Where(x => x.EL_TBL.EL_REF_AVAIL == false && x.FILE_ID == r1.FILE_ID))
                {
                    EL_3Di.FILE_NAME = r1.FILE_NAME;
                }
            }

        }

    }//end of class

}//end of namespace
