/*
 * Builds one 3D mesh per piping element and appends the results to eL_3DMs, which it clears first.
 * Each element is wrapped in an EL_PRITERO and coloured by element kind and run mode. It then gets
 * a mesh of the matching type: elbow, pipe, expansion joint, flange, valve or reducer. The bend,
 * rigid and coordinate tables and the rigid-body library supply sizes and neighbour directions.
 * The offset x, y, z is kept across loop passes, so an elbow can move the start of the element
 * after it to the end of its arc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace SPDFViewer
{
    public static class PlotTools
    {
        public static void Create_Elements3D_sGen_CII(List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_RIGID_TBL> cII_RIGID_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<EL_PRITERO> eL_3DMs, SGenRunModes sGenRunModes)
        {
            var tags = new List<int>();
            // x, y, z hold the shift an elbow gives the next element's start point; they are zero
            // except in the pass straight after an elbow that has a bend record.
            double x = 0;
            double y = 0;
            double z = 0;

            // Cleared before the empty check, so an empty element list still leaves eL_3DMs empty
            // rather than holding results from an earlier call.
            eL_3DMs.Clear();

            // The factor is 1/25.4. It scales library flange dimensions when lengths are in feet
            // and leaves them unchanged otherwise.
            double conv_to_mm = EL_PRITERO.UNIT_L == Unit_Ls.FEET ? 0.03937007874015748 : 1;

            // In check mode every drawn diameter is enlarged by 20%, so a 100 OD pipe is drawn at
            // 120 × GPS.
            double scale = sGenRunModes == SGenRunModes.CHECK_MODEL ? 1.2 : 1.0;
            double alpha = 75.0;

            if (cII_EL_TBLs.Count() == 0) return;

            foreach (var item in cII_EL_TBLs)
            {
                // Looks the element up again by EL_ID, so when IDs are duplicated every pass
                // builds from the first row with that ID.
                EL_PRITERO EL_3D = new(cII_EL_TBLs.First(r => r.EL_ID == item.EL_ID), cII_COOR_TBLs, cII_RIGID_TBLs, null);

                if (sGenRunModes == SGenRunModes.CHECK_MODEL || sGenRunModes == SGenRunModes.AFTER_CAESAR)
                    alpha = 75;

                // Colour rules: expansion joints are orange after analysis and in review, and pink
                // otherwise. Rigid or equipment elements are translucent aqua when jacketed, green
                // when their rigid record has positive weight, and purple otherwise. Other
                // elements are aqua when jacketed and blue otherwise. In all remaining modes
                // everything is pink.
                if (EL_3D.IsExpJont)
                {
                    if (sGenRunModes == SGenRunModes.AFTER_CAESAR || sGenRunModes == SGenRunModes.REVIEW)
                        EL_3D.DColor = Brushes.Orange;
                    else
                        EL_3D.DColor = Brushes.Pink;
                }
                else if (EL_3D.IsRB || EL_3D.IsEquipment)
                {
                    if (sGenRunModes == SGenRunModes.AFTER_CAESAR || sGenRunModes == SGenRunModes.REVIEW)
                    {
                        if (EL_3D.EL_TBL.EL_ISJACKET)
                            EL_3D.DColor = Brushes.Aqua.ApplyTranspancy(alpha);
                        else
                        {
                            var r = cII_RIGID_TBLs.Where(r => r.RIGI_ID == item.EL_RBAUX).FirstOrDefault();
                            if (r != null && r.RIGI_WGT > 0)
                            {
                                EL_3D.DColor = Brushes.Green;
                            }
                            else
                            {
                                EL_3D.DColor = Brushes.Purple;
                            }
                        }
                    }
                    else
                        EL_3D.DColor = Brushes.Pink;
                }
                else
                {
                    if (sGenRunModes == SGenRunModes.AFTER_CAESAR || sGenRunModes == SGenRunModes.REVIEW)
                    {
                        if (EL_3D.EL_TBL.EL_ISJACKET)
                            EL_3D.DColor = Brushes.Aqua;
                        else
                            EL_3D.DColor = Brushes.Blue;
                    }
                    else
                        EL_3D.DColor = Brushes.Pink;
                }

                // Outside review mode every colour is made translucent here, on top of any
                // transparency set above. The cast expects DColor to be a SolidColorBrush.
                if (sGenRunModes != SGenRunModes.REVIEW)
                {
                    EL_3D.DColor = (EL_3D.DColor as SolidColorBrush).ApplyTranspancy(alpha);
                }

                // The elbow row's TO point is the bend intersection point (PointB). The arc is
                // fitted between two tangent points, each a tangent length rh away from it.
                if (EL_3D.IsElbow)
                {
                    var m = new MeshElbow3D();
                    // Adds any offset left by a preceding elbow, so consecutive elbows chain from
                    // the previous arc's end.
                    m.Point1 = Point3D.Add(EL_3D.PT_FROM, new Vector3D(x, y, z));
                    m.PointB = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);

                    var bend = cII_BEND_TBLs.Where(r => r.BEND_ID == EL_3D.EL_TBL.EL_BENDAUX).FirstOrDefault();
                    if (bend != null)
                    {
                        // Tangent length is R·tan(θ/2) in drawing units. For example, R = 150 and
                        // a 90° bend give tan 45° = 1, so rh = 150 × GPS.
                        double rh = bend.BEND_R * Math.Tan(.5 * bend.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;

                        // PointA is the first tangent point, found by stepping back from PointB by
                        // rh along this element's reference direction.
                        m.PointA = Point3D.Add(m.PointB, -rh * new Vector3D(
                                               EL_3D.EL_TBL.EL_REF_VX,
                                               EL_3D.EL_TBL.EL_REF_VY,
                                               EL_3D.EL_TBL.EL_REF_VZ));

                        // The leg after the bend is taken to be the element with the next EL_ID.
                        // First throws when no such row exists.
                        var nextBendPipe = cII_EL_TBLs.Where(r => r.EL_ID == EL_3D.EL_TBL.EL_ID + 1).First();

                        // The offset is stored so the next element's start moves to the second
                        // tangent point and does not overlap the arc.
                        x = rh * nextBendPipe.EL_REF_VX;
                        y = rh * nextBendPipe.EL_REF_VY;
                        z = rh * nextBendPipe.EL_REF_VZ;
                        m.Point2 = Point3D.Add(m.PointB, new Vector3D(x, y, z));

                        // The arc centre is derived from both tangent points and the intersection
                        // point, so all three must be set before this call.
                        m.PointC = MyFunctions.Get_Bend_Centre_PT(m.PointA, m.Point2, m.PointB);


                        m.Diameter = item.EL_OD * EL_PRITERO.GPS * scale;
                        m.Fill = EL_3D.DColor;

                        m.Create();

                        EL_3D.V3D = m;
                    }
                    else
                    {
                        // With no bend record the elbow is drawn as a straight pipe, starting at
                        // any offset left by an earlier elbow.
                        MeshPipe3D m2 = new();
                        m2.Point1 = new Point3D(EL_3D.PT_FROM.X + x, EL_3D.PT_FROM.Y + y, EL_3D.PT_FROM.Z + z);
                        m2.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);
                        m2.Fill = EL_3D.DColor;

                        m2.Diameter = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;
                        m2.Create();

                        EL_3D.V3D = m2;

                        // Offset cleared so it does not carry past this straight segment.
                        x = 0;
                        y = 0;
                        z = 0;
                    }
                }
                else
                {
                    if (EL_3D.IsExpJont)
                    {
                        // Expansion joints are drawn between the raw end points and ignore the
                        // elbow offset; the offset is still cleared at the end of the else branch.
                        var m = new MeshExpJoint3D(new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z),
                                                   new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z),
                                                   EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale);
                        m.Fill = EL_3D.DColor;
                        m.Create();
                        EL_3D.V3D = m;
                    }
                    else if (EL_3D.IsRB)
                    {
                        if (EL_3D.IsFlange)
                        {
                            // Finds flange dimensions by joining this element's rigid record with
                            // library rows of the same pipe size and rating. Only rows tagged FLG,
                            // with connection W and both reference values present, are used.
                            // RB_REF1 gives the outer diameter DIA3 and RB_REF3 the thickness,
                            // both scaled by conv_to_mm.
                            var lst = from r1 in cII_RIGID_TBLs
                                      where r1.RIGI_ID == item.EL_RBAUX
                                      join r2 in LIB_RB_TBL.DB_RB_TBLs
                                      on new { p = r1.RIGI_REF_PSIZE, r = r1.RIGI_REF_RATI } equals new { p = r2.RB_PSIZE, r = r2.RB_RATI }
                                      where r2.RB_TAG == "FLG" && r2.RB_CONN == "W" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                      select new { FConn = r1.RIGI_REF_CONN, FNode = r1.RIGI_REF_NODE, DIA3 = r2.RB_REF1.Value * conv_to_mm, FThk = r2.RB_REF3.Value * conv_to_mm };

                            var r = lst.FirstOrDefault();

                            if (r != null)
                            {
                                var m = new MeshFlange3D();

                                double pipeLenth = EL_3D.PT_FROM.DistanceTo(EL_3D.PT_TO);

                                // The points are ordered so Point2 is always the end at the rigid
                                // record's flange node, and the flange face is measured from that
                                // end.
                                if (EL_3D.EL_TO == r.FNode)
                                {
                                    m.Point1 = new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z);
                                    m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);
                                } else
                                {
                                    m.Point1 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);
                                    m.Point2 = new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z);
                                }

                                if (pipeLenth > r.FThk * EL_PRITERO.GPS)
                                {
                                    // Weighted mean (t·P1 + (L−t)·P2)/L places PointC a distance t
                                    // from Point2 toward Point1. With L = 100 and t = 20, PointC =
                                    // 0.2·P1 + 0.8·P2.
                                    m.PointC = (m.Point1.Multiply(r.FThk * EL_PRITERO.GPS) + m.Point2.Multiply(pipeLenth - r.FThk * EL_PRITERO.GPS).ToVector3D()).Multiply(1.0 / pipeLenth);
                                }
                                else
                                {
                                    // When the element is no longer than the flange thickness, the
                                    // face collapses onto Point2.
                                    m.PointC = m.Point2;
                                }
                                m.Diameter1 = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;
                                // The middle diameter is one third of the way from pipe OD to
                                // flange OD. OD = 100 and DIA3 = 250 give (200 + 250)/3 = 150.
                                m.Diameter2 = (2 * EL_3D.EL_TBL.EL_OD + r.DIA3) / 3.0 * EL_PRITERO.GPS * scale;
                                m.Diameter3 = r.DIA3 * EL_PRITERO.GPS * scale;
                                m.Conn = r.FConn;
                                m.Fill = EL_3D.DColor;

                                m.Create();
                                EL_3D.V3D = m;
                            }
                            else
                            {
                                // A flange element with no matching weld-connection library row is
                                // drawn as a valve body instead.
                                MeshValve3D m = new MeshValve3D();

                                m.Point1 = new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z);
                                m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);

                                // Same join as the flange lookup but without the connection
                                // filter, so any FLG row of matching size and rating can supply
                                // the body diameter.
                                var l1 = from r1 in cII_RIGID_TBLs
                                         where r1.RIGI_ID == item.EL_RBAUX
                                         join r2 in LIB_RB_TBL.DB_RB_TBLs
                                         on new { p = r1.RIGI_REF_PSIZE, r = r1.RIGI_REF_RATI } equals new { p = r2.RB_PSIZE, r = r2.RB_RATI }
                                         where r2.RB_TAG == "FLG" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                         select new { DIA3 = r2.RB_REF1.GetValueOrDefault() * conv_to_mm };

                                var valve = l1.FirstOrDefault();
                                if (valve != null)
                                {
                                    m.Diameter = valve.DIA3 * EL_PRITERO.GPS * scale;
                                }
                                else
                                    m.Diameter = EL_3D.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * scale;

                                m.Fill = EL_3D.DColor;
                                m.Create();

                                EL_3D.V3D = m;
                                // Changes the record in EL_3D.CII_RIGID_TBLs, marking it VLV
                                // unless it is already tagged FLG, so later reads of that record
                                // see the new tag.
                                var rxx = EL_3D.CII_RIGID_TBLs.Where(r => r.RIGI_ID == EL_3D.EL_TBL.EL_RBAUX).FirstOrDefault();
                                if (rxx != null && rxx.RIGI_REF_TAG != "FLG")
                                    rxx.RIGI_REF_TAG = "VLV";
                            }
                        }
                        else
                        {
                            // A rigid record must exist for this element; First throws otherwise.
                            // Positive weight selects a valve shape and zero or negative weight a
                            // thin pipe.
                            if (cII_RIGID_TBLs.Where(r => r.RIGI_ID == item.EL_RBAUX).Select(r => r.RIGI_WGT).First() > 0)
                            {
                                MeshValve3D m = new MeshValve3D();

                                m.Point1 = new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z);
                                m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);

                                // Diameter comes from the flange library row of matching size and
                                // rating; when none matches, the fallback is twice the pipe OD.
                                var l1x = from r1 in cII_RIGID_TBLs
                                          where r1.RIGI_ID == item.EL_RBAUX
                                          join r2 in LIB_RB_TBL.DB_RB_TBLs
                                          on new { p = r1.RIGI_REF_PSIZE, r = r1.RIGI_REF_RATI } equals new { p = r2.RB_PSIZE, r = r2.RB_RATI }
                                          where r2.RB_TAG == "FLG" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                          select new { DIA3 = r2.RB_REF1.GetValueOrDefault() * conv_to_mm, r2.RB_NPS, r2.RB_RATI };

                                var valve = l1x.FirstOrDefault();
                                if (valve != null)
                                {
                                    m.Diameter = valve.DIA3 * EL_PRITERO.GPS * scale;
                                }
                                else
                                    m.Diameter = EL_3D.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * scale;

                                m.Fill = EL_3D.DColor;
                                m.Create();

                                EL_3D.V3D = m;

                            }
                            else
                            {
                                var m = new MeshPipe3D();
                                // A weightless rigid is drawn as a thin rod with a fixed diameter,
                                // still starting at any elbow offset.
                                m.Point1 = new Point3D(EL_3D.PT_FROM.X + x, EL_3D.PT_FROM.Y + y, EL_3D.PT_FROM.Z + z);
                                m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);
                                m.Fill = EL_3D.DColor;

                                // 12.7 equals 0.5 × 25.4, matching the same unit split as
                                // conv_to_mm.
                                if (EL_PRITERO.UNIT_L == Unit_Ls.FEET)
                                    m.Diameter = 0.5 * EL_PRITERO.GPS * scale;
                                else
                                    m.Diameter = 12.7 * EL_PRITERO.GPS * scale;

                                m.Create();
                                EL_3D.V3D = m;
                            }
                        }
                    }
                    else
                    {
                        if (EL_3D.IsReducer)
                        {
                            MeshReducer3D m = new MeshReducer3D();
                            m.Point1 = new Point3D(EL_3D.PT_FROM.X, EL_3D.PT_FROM.Y, EL_3D.PT_FROM.Z);
                            m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);

                            // elx is another element touching this one's FROM node whose direction
                            // is roughly parallel, with the absolute dot product above 0.5. Both
                            // senses match, so an element running away from or into the node can
                            // qualify.
                            var elx = cII_EL_TBLs.Where(r => r.EL_ID != EL_3D.EL_ID &&
                                                       (r.EL_FROM == EL_3D.EL_FROM || r.EL_TO == EL_3D.EL_FROM) &&
                                                       Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ),
                                                       new Vector3D(EL_3D.EL_TBL.EL_REF_VX, EL_3D.EL_TBL.EL_REF_VY, EL_3D.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();

                            m.Diameter1 = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;

                            // el_TO is found the same way at this element's TO node and sets the
                            // reducer's small-end diameter.
                            var el_TO = cII_EL_TBLs.Where(r => r.EL_ID != EL_3D.EL_ID &&
                                                       (r.EL_FROM == EL_3D.EL_TO || r.EL_TO == EL_3D.EL_TO) &&
                                                       Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ),
                                                       new Vector3D(EL_3D.EL_TBL.EL_REF_VX, EL_3D.EL_TBL.EL_REF_VY, EL_3D.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();

                            // A parallel neighbour that is not itself a reducer (EL_REDAUX 0)
                            // gives its own OD directly.
                            if (el_TO != null && el_TO.EL_REDAUX == 0)
                                m.Diameter2 = el_TO.EL_OD * EL_PRITERO.GPS * scale;
                            else if ((el_TO != null && el_TO.EL_REDAUX > 0)
                                || el_TO == null)
                            {
                                // Otherwise the nominal size stored on the TO node's coordinate
                                // row is converted to an OD. First throws if that node has no
                                // coordinate row.
                                var Dia_Fm_COOR_TBL = cII_COOR_TBLs.Where(r => r.COOR_NODE == EL_3D.EL_TO).Select(r => r.COOR_REF_PSIZEN).First();

                                // -1 means the coordinate row carries no size; the fallback is the
                                // neighbour's OD, or this element's own OD when there is no
                                // neighbour.
                                if (Dia_Fm_COOR_TBL != -1)
                                {
                                    m.Diameter2 = Dia_Fm_COOR_TBL.ToString("0.0000").OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS * scale;
                                }
                                else
                                {
                                    if (el_TO != null)
                                        m.Diameter2 = el_TO.EL_OD * EL_PRITERO.GPS * scale;
                                    else
                                        m.Diameter2 = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;
                                }
                            }
                            else m.Diameter2 = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;

                            m.Fill = EL_3D.DColor;

                            // The cone axis comes from a non-reducer neighbour, checked first at
                            // FROM and then at TO, falling back to this element's own direction.
                            if (elx != null && elx.EL_REDAUX == 0)
                            {
                                m.NVector = new Vector3D(elx.EL_REF_VX, elx.EL_REF_VY, elx.EL_REF_VZ);
                                if (EL_3D.EL_TBL.EL_REF_VX * m.NVector.X + EL_3D.EL_TBL.EL_REF_VY * m.NVector.Y + EL_3D.EL_TBL.EL_REF_VZ * m.NVector.Z < -0.5)
                                {
                                    m.NVector.Negate();
                                }
                            }
                            else if (el_TO != null && el_TO.EL_REDAUX == 0)
                            {
                                m.NVector = new Vector3D(el_TO.EL_REF_VX, el_TO.EL_REF_VY, el_TO.EL_REF_VZ);
                                if (EL_3D.EL_TBL.EL_REF_VX * m.NVector.X + EL_3D.EL_TBL.EL_REF_VY * m.NVector.Y + EL_3D.EL_TBL.EL_REF_VZ * m.NVector.Z < -0.5)
                                {
                                    m.NVector.Negate();
                                }
                            }
                            else
                                m.NVector = new Vector3D(EL_3D.EL_TBL.EL_REF_VX, EL_3D.EL_TBL.EL_REF_VY, EL_3D.EL_TBL.EL_REF_VZ);


                            m.Create();
                            EL_3D.V3D = m;
                        }
                        else
                        {
                            // Plain pipe: starts at any elbow offset and uses the element's OD.
                            MeshPipe3D m = new MeshPipe3D();
                            m.Point1 = new Point3D(EL_3D.PT_FROM.X + x, EL_3D.PT_FROM.Y + y, EL_3D.PT_FROM.Z + z);
                            m.Point2 = new Point3D(EL_3D.PT_TO.X, EL_3D.PT_TO.Y, EL_3D.PT_TO.Z);
                            m.Fill = EL_3D.DColor;

                            m.Diameter = EL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;
                            m.Create();

                            EL_3D.V3D = m;
                        }
                    }
                    // Every non-elbow element clears the offset, so an elbow's shift reaches only
                    // the element right after it.
                    x = 0;
                    y = 0;
                    z = 0;
                }

                // Each branch above assigns V3D, so every element added here has a mesh.
                eL_3DMs.Add(EL_3D);
            }
        }
    }
}
