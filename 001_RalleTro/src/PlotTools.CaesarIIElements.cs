/*
 * Builds one 3D mesh for each CAESAR II element row and stores each mesh on an EL_PRITERO object
 * in the caller's list, in input order. For each element the method first picks a brush from the
 * element kind and the run mode. It then picks a mesh class: elbow, expansion joint, flange,
 * valve, thin rod, reducer or straight pipe. Sizes come from the element OD or from the rigid-body
 * library LIB_RB_TBL.DB_RB_TBLs, always scaled by EL_PRITERO.GPS and the mode multiplier. The
 * offset cdx/cdy/cdz is the one piece of state carried between iterations: an elbow sizes it from
 * the element whose EL_ID is one higher, but it is applied to whichever element comes next in the
 * list, so the list must be in ID order along the run.
 */
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System;

namespace RalleTro
{
    public static partial class PlotTools
    {
        /// <summary>
        /// eL_3DMs is the output and is owned by the caller. The bend and coordinate tables are
        /// only read. One rigid record can be changed: the valve path without a matching flange may
        /// set its RIGI_REF_TAG to "VLV".
        /// </summary>
        public static void Create_Elements3D_sGen_CII(List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_RIGID_TBL> cII_RIGID_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<EL_PRITERO> eL_3DMs, SGenRunModes sGenRunModes)
        {
            // Shift for the start of the next element, set by an elbow to the point where its arc
            // ends. When it is zero, the next element starts at its own PT_FROM.
            double cdx = 0;
            double cdy = 0;
            double cdz = 0;
            // Factor applied to the library dimensions RB_REF1 and RB_REF3: 1/25.4 when the model
            // unit is inch, otherwise 1. For example, a library value of 254 becomes 10 in an inch
            // model.
            double conv_to_mm;
            double mul_pipe;
            double transparency = 75;

            // The list is cleared before the empty-input check, so an empty element table leaves
            // the caller with an empty list rather than the meshes from an earlier run.
            eL_3DMs.Clear();

            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                conv_to_mm = 1 / 25.4;
            }
            else
            {
                conv_to_mm = 1;
            }

            if (sGenRunModes == SGenRunModes.New)
            {
                // New mode draws every diameter 20% larger.
                mul_pipe = 1.2;
            }
            else
            {
                mul_pipe = 1;
            }

            // Nothing is drawn for an empty element table.
            if (cII_EL_TBLs.Count() == 0) return;


            foreach (CII_EL_TBL eL_TBL in cII_EL_TBLs)
            {
                // The row is looked up again by ID rather than passing eL_TBL directly. When two
                // rows share an EL_ID, both iterations therefore build from the first of them.
                EL_PRITERO eL_PRITERO = new(cII_EL_TBLs.First(r => r.EL_ID == eL_TBL.EL_ID), cII_COOR_TBLs, cII_RIGID_TBLs, null);

                // Transparency is reset to 75 each pass in New and Rep modes. In Rev mode it is
                // never applied to the fill, except for jacketed rigid bodies.
                if (sGenRunModes == SGenRunModes.New || sGenRunModes == SGenRunModes.Rep) transparency = 75;


                // Colour rules: in Rep or Rev mode, expansion joints are orange; rigid bodies and
                // equipment are aqua when jacketed, green when their rigid record has positive
                // weight, and purple otherwise; all other elements are aqua when jacketed and blue
                // otherwise. Any other mode paints every element pink.
                if (eL_PRITERO.IsExpJont)
                {
                    if (sGenRunModes == SGenRunModes.Rep || sGenRunModes == SGenRunModes.Rev)
                        eL_PRITERO.DColor = Brushes.Orange;
                    else
                        eL_PRITERO.DColor = Brushes.Pink;
                }
                else if (eL_PRITERO.IsRB || eL_PRITERO.IsEquipment)
                {
                    if (sGenRunModes == SGenRunModes.Rep || sGenRunModes == SGenRunModes.Rev)
                    {

                        if (eL_PRITERO.EL_TBL.EL_ISJACKET)
                        {
                            // Apply Transparency
                            eL_PRITERO.DColor = Brushes.Aqua.ApplyTranspancy(transparency);
                        }
                        else
                        {
                            // A missing rigid record falls through to purple, just like one with
                            // zero or negative weight.
                            CII_RIGID_TBL cII = cII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX).FirstOrDefault();
                            if (cII != null && cII.RIGI_WGT > 0)
                            {
                                eL_PRITERO.DColor = Brushes.Green;
                            }
                            else
                            {
                                eL_PRITERO.DColor = Brushes.Purple;
                            }
                        }
                    }
                    else
                        eL_PRITERO.DColor = Brushes.Pink;
                }
                else
                {
                    if (sGenRunModes == SGenRunModes.Rep || sGenRunModes == SGenRunModes.Rev)
                    {
                        if (eL_PRITERO.EL_TBL.EL_ISJACKET)
                            eL_PRITERO.DColor = Brushes.Aqua;
                        else
                            eL_PRITERO.DColor = Brushes.Blue;
                    }
                    else
                        eL_PRITERO.DColor = Brushes.Pink;
                }

                // Outside Rev mode, every brush gets the transparency of 75 at this point. The
                // cast assumes that each brush chosen above is a SolidColorBrush.
                if (sGenRunModes != SGenRunModes.Rev)
                {
                    // Apply Transparency
                    eL_PRITERO.DColor = (eL_PRITERO.DColor as SolidColorBrush).ApplyTranspancy(transparency);
                }

                if (eL_PRITERO.IsElbow)
                {
                    MeshElbow3D mElbow = new MeshElbow3D();

                    // The elbow start takes the offset left by a preceding elbow, so two elbows in
                    // a row join where the first arc ends.
                    mElbow.Point1 = eL_PRITERO.PT_FROM + new Vector3D(cdx, cdy, cdz);
                    mElbow.PointB = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                    CII_BEND_TBL cII_BEND_TBL = cII_BEND_TBLs.Where(r => r.BEND_ID == eL_PRITERO.EL_TBL.EL_BENDAUX).FirstOrDefault();
                    if (cII_BEND_TBL != null)
                    {
                        // BR is the tangent length, R·tan(angle/2), scaled by GPS. For example, R
                        // = 100 and 90° gives tan(45°) = 1, so BR = 100·GPS; R = 100 and 60° gives
                        // about 57.7·GPS.
                        double BR = cII_BEND_TBL.BEND_R * Math.Tan(0.5 * cII_BEND_TBL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                        // PointA lies BR back from the corner point PointB along this element's
                        // reference vector. With a unit vector (1,0,0), PT_TO at the origin and BR
                        // = 100, PointA is (-100,0,0).
                        mElbow.PointA = mElbow.PointB + (-BR) * new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ);

                        // The outgoing direction is taken from the element whose EL_ID is one
                        // higher. First throws if no such element exists, so an elbow must not be
                        // the last ID.
                        CII_EL_TBL cII_EL_TBL = cII_EL_TBLs.Where(r => r.EL_ID == eL_PRITERO.EL_TBL.EL_ID + 1).First();
                        // The same BR along the next element's vector gives the end of the arc.
                        // For example, a next vector of (0,1,0) with BR = 100 puts Point2 at
                        // PointB + (0,100,0). This offset is then added to the next element's
                        // start.
                        cdx = BR * cII_EL_TBL.EL_REF_VX;
                        cdy = BR * cII_EL_TBL.EL_REF_VY;
                        cdz = BR * cII_EL_TBL.EL_REF_VZ;

                        mElbow.Point2 = mElbow.PointB + new Vector3D(cdx, cdy, cdz);

                        // The bend centre is derived from the two tangent points and the corner.
                        mElbow.PointC = MyFunctions.Get_Bend_Centre_PT(mElbow.PointA, mElbow.Point2, mElbow.PointB);

                        mElbow.Diameter = eL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;
                        mElbow.Fill = eL_PRITERO.DColor;
                        mElbow.Create();

                        eL_PRITERO.V3D = mElbow;
                    }
                    else
                    {
                        // With no bend record, the elbow is drawn as a straight pipe from its
                        // possibly shifted start. The offset is cleared so that it does not reach
                        // the following element.
                        MeshPipe3D mpipe = new MeshPipe3D();
                        mpipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + cdx, eL_PRITERO.PT_FROM.Y + cdy, eL_PRITERO.PT_FROM.Z + cdz);
                        mpipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                        mpipe.Fill = eL_PRITERO.DColor;
                        mpipe.Diameter = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;
                        mpipe.Create();

                        eL_PRITERO.V3D = mpipe;

                        cdx = 0;
                        cdy = 0;
                        cdz = 0;
                    }
                }
                else
                {
                    // Expansion joints, flanges, valves and reducers start at their own PT_FROM
                    // and ignore any elbow offset. The offset is still cleared after them.
                    if (eL_PRITERO.IsExpJont)
                    {
                        MeshExpJoint3D meJoint = new MeshExpJoint3D(
                            new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z),
                            new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z),
                            eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe);

                        meJoint.Fill = eL_PRITERO.DColor;
                        meJoint.Create();

                        eL_PRITERO.V3D = meJoint;
                    }
                    else if (eL_PRITERO.IsRB)
                    {
                        if (eL_PRITERO.IsFlange)
                        {
                            // Matches this element's rigid record to a library row by pipe size
                            // and rating. The library row must be tagged "FLG" with connection "W"
                            // and have both RB_REF3 and RB_REF1, which are converted to a length
                            // (f3) and an outer diameter (f4).
                            var joins =
                                from r1 in cII_RIGID_TBLs
                                join r2 in LIB_RB_TBL.DB_RB_TBLs
                                on new { f1 = r1.RIGI_REF_PSIZE, f2 = r1.RIGI_REF_RATI } equals new { f1 = r2.RB_PSIZE, f2 = r2.RB_RATI }
                                where r1.RIGI_ID == eL_TBL.EL_RBAUX && r2.RB_TAG == "FLG" && r2.RB_CONN == "W" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                select new
                                {
                                    f1 = r1.RIGI_REF_CONN,
                                    f2 = r1.RIGI_REF_NODE,
                                    f3 = (double)r2.RB_REF3.Value * conv_to_mm,
                                    f4 = (double)r2.RB_REF1.Value * conv_to_mm
                                };

                            var result = joins.FirstOrDefault();

                            if (result != null)
                            {
                                MeshFlange3D mflange = new MeshFlange3D();

                                double distance = eL_PRITERO.PT_FROM.DistanceTo(eL_PRITERO.PT_TO);

                                // Point2 is set to the element end that equals the rigid record's
                                // RIGI_REF_NODE when that end is EL_TO. In every other case Point2
                                // is PT_FROM.
                                if (eL_PRITERO.EL_TO == result.f2)
                                {
                                    mflange.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                    mflange.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                }
                                else
                                {
                                    mflange.Point1 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                    mflange.Point2 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                }
                                // PointC is a weighted average that places it f3·GPS back from
                                // Point2 towards Point1. For example, with distance 100 and f3·GPS
                                // = 30, PointC is 70 from Point1. If the element is no longer than
                                // f3·GPS, PointC collapses onto Point2.
                                if (distance > result.f3 * EL_PRITERO.GPS)
                                {
                                    mflange.PointC = (mflange.Point1.Multiply(result.f3 * EL_PRITERO.GPS) + mflange.Point2.Multiply(distance - result.f3 * EL_PRITERO.GPS).ToVector3D()).Multiply(1.0 / distance);
                                }
                                else
                                {
                                    mflange.PointC = mflange.Point2;
                                }
                                mflange.Diameter1 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;
                                // The middle diameter lies one third of the way from the pipe OD
                                // to the flange OD. For example, OD 100 and f4 200 give 133.33,
                                // before the GPS and mode scaling.
                                mflange.Diameter2 = (2 * eL_PRITERO.EL_TBL.EL_OD + result.f4) / 3 * EL_PRITERO.GPS * mul_pipe;
                                mflange.Diameter3 = result.f4 * EL_PRITERO.GPS * mul_pipe;
                                mflange.Conn = result.f1;
                                mflange.Fill = eL_PRITERO.DColor;
                                mflange.Create();

                                eL_PRITERO.V3D = mflange;
                            }
                            else
                            {
                                // When no weld-neck flange row matches, the rigid body is drawn as
                                // a valve. Its diameter lookup drops the "W" connection filter, so
                                // a flange row of any connection type can supply it.
                                MeshValve3D mvalve = new MeshValve3D();

                                mvalve.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                mvalve.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                                var rigid = from r1 in cII_RIGID_TBLs
                                            join r2 in LIB_RB_TBL.DB_RB_TBLs
                                            on new { f1 = r1.RIGI_REF_PSIZE, f2 = r1.RIGI_REF_RATI } equals new { f1 = r2.RB_PSIZE, f2 = r2.RB_RATI }
                                            where r1.RIGI_ID == eL_TBL.EL_RBAUX && r2.RB_TAG == "FLG" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                            select new
                                            {
                                                DIA3 = (double)r2.RB_REF1 * conv_to_mm
                                            };

                                var tp = rigid.FirstOrDefault();

                                if (tp != null)
                                {
                                    mvalve.Diameter = tp.DIA3 * EL_PRITERO.GPS * mul_pipe;
                                }
                                else
                                {

                                    // Without any library flange, the valve is drawn at twice the
                                    // pipe OD.
                                    mvalve.Diameter = eL_PRITERO.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * mul_pipe;
                                }

                                mvalve.Fill = eL_PRITERO.DColor;
                                mvalve.Create();

                                eL_PRITERO.V3D = mvalve;

                                // The matching rigid record is marked "VLV" unless it is already
                                // tagged "FLG". Later readers of RIGI_REF_TAG will see this
                                // change.
                                CII_RIGID_TBL cii = eL_PRITERO.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_PRITERO.EL_TBL.EL_RBAUX).FirstOrDefault();
                                if (cii != null && cii.RIGI_REF_TAG != "FLG")
                                    cii.RIGI_REF_TAG = "VLV";

                            }

                        }
                        else
                        {
                            // First throws if the element's EL_RBAUX matches no rigid record. A
                            // positive weight gives a valve; zero or negative weight gives a thin
                            // rod.
                            if (cII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX).Select(r => r.RIGI_WGT).First() > 0)
                            {
                                MeshValve3D mvalve = new MeshValve3D();

                                mvalve.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                mvalve.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                                var rigid = from r1 in cII_RIGID_TBLs
                                            join r2 in LIB_RB_TBL.DB_RB_TBLs
                                            on new { f1 = r1.RIGI_REF_PSIZE, f2 = r1.RIGI_REF_RATI } equals new { f1 = r2.RB_PSIZE, f2 = r2.RB_RATI }
                                            where r1.RIGI_ID == eL_TBL.EL_RBAUX && r2.RB_TAG == "FLG" && r2.RB_REF1.HasValue && r2.RB_REF3.HasValue
                                            select new
                                            {
                                                DIA3 = (double)r2.RB_REF1 * conv_to_mm,
                                                NPS = r2.RB_NPS,
                                                RATI = r2.RB_RATI
                                            };

                                var tp = rigid.FirstOrDefault();

                                if (tp != null)
                                {
                                    mvalve.Diameter = tp.DIA3 * EL_PRITERO.GPS * mul_pipe;
                                }
                                else
                                {
                                    mvalve.Diameter = eL_PRITERO.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * mul_pipe;
                                }

                                mvalve.Fill = eL_PRITERO.DColor;
                                mvalve.Create();

                                eL_PRITERO.V3D = mvalve;
                            }
                            else
                            {
                                MeshPipe3D mpipe = new MeshPipe3D();
                                mpipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + cdx, eL_PRITERO.PT_FROM.Y + cdy, eL_PRITERO.PT_FROM.Z + cdz);
                                mpipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                mpipe.Fill = eL_PRITERO.DColor;

                                // A weightless rigid body is drawn as a thin rod, 0.5 in inch
                                // models or 12.7 otherwise (the same half inch expressed in
                                // millimetres). The rod's start does take the elbow offset.
                                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                                {
                                    mpipe.Diameter = 0.5 * EL_PRITERO.GPS * mul_pipe;
                                }
                                else
                                {
                                    mpipe.Diameter = 12.7 * EL_PRITERO.GPS * mul_pipe;
                                }
                                mpipe.Create();

                                eL_PRITERO.V3D = mpipe;
                            }
                        }
                    }
                    else
                    {
                        if (eL_PRITERO.IsReducer)
                        {
                            MeshReducer3D mreducer = new MeshReducer3D();
                            mreducer.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                            mreducer.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                            // eL_up is another element that touches this reducer's start node at
                            // either of its ends and whose reference vector has an absolute dot
                            // product above 0.5 with this one. For unit vectors, that means the
                            // two elements are within 60° of parallel or antiparallel.
                            var eL_up = cII_EL_TBLs.Where(r => r.EL_ID != eL_PRITERO.EL_ID && (r.EL_FROM == eL_PRITERO.EL_FROM || r.EL_TO == eL_PRITERO.EL_FROM) &&
                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();

                            // Diameter1 always comes from the reducer's own OD.
                            mreducer.Diameter1 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;

                            var eL_dn = cII_EL_TBLs.Where(r => r.EL_ID != eL_PRITERO.EL_ID && (r.EL_FROM == eL_PRITERO.EL_TO || r.EL_TO == eL_PRITERO.EL_TO) &&
                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();


                            // The outlet size comes from the downstream neighbour's OD when that
                            // neighbour is not itself a reducer (EL_REDAUX 0). Otherwise the pipe
                            // size stored on the EL_TO coordinate row is used. First throws if
                            // that node has no coordinate row. The final branch is reached only
                            // when eL_dn has a negative EL_REDAUX.
                            if (eL_dn != null && eL_dn.EL_REDAUX == 0)
                                mreducer.Diameter2 = eL_dn.EL_OD * EL_PRITERO.GPS * mul_pipe;
                            else if (eL_dn != null && eL_dn.EL_REDAUX > 0 || eL_dn == null)
                            {
                                var result = (from c in cII_COOR_TBLs
                                              where c.COOR_NODE == eL_PRITERO.EL_TO
                                              select c.COOR_REF_PSIZEN).First();

                                // A stored size of -1 means none is set. Any other value is
                                // formatted with four decimals and passed through the OD extension
                                // for the current length unit, then parsed back to a double.
                                if (result != -1)
                                    mreducer.Diameter2 = result.ToString("0.0000").OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS * mul_pipe;
                                else if (eL_dn != null)
                                    mreducer.Diameter2 = eL_dn.EL_OD * EL_PRITERO.GPS * mul_pipe;
                                else
                                    mreducer.Diameter2 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;
                            }
                            else
                                mreducer.Diameter2 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;

                            mreducer.Fill = eL_PRITERO.DColor;

                            // The reducer axis is taken from the upstream non-reducer neighbour
                            // first, then from the downstream one, and falls back to the reducer's
                            // own reference vector. The dot-product test below -0.5 picks out a
                            // neighbour whose vector runs against this element.
                            if (eL_up != null && eL_up.EL_REDAUX == 0)
                            {
                                mreducer.NVector = new Vector3D(eL_up.EL_REF_VX, eL_up.EL_REF_VY, eL_up.EL_REF_VZ);
                                if ((eL_PRITERO.EL_TBL.EL_REF_VX * mreducer.NVector.X + eL_PRITERO.EL_TBL.EL_REF_VY * mreducer.NVector.Y + eL_PRITERO.EL_TBL.EL_REF_VZ * mreducer.NVector.Z) < -0.5)
                                {
                                    mreducer.NVector.Negate();
                                }
                            }
                            else if (eL_dn != null && eL_dn.EL_REDAUX == 0)
                            {
                                mreducer.NVector = new Vector3D(eL_dn.EL_REF_VX, eL_dn.EL_REF_VY, eL_dn.EL_REF_VZ);
                                if ((eL_PRITERO.EL_TBL.EL_REF_VX * mreducer.NVector.X + eL_PRITERO.EL_TBL.EL_REF_VY * mreducer.NVector.Y + eL_PRITERO.EL_TBL.EL_REF_VZ * mreducer.NVector.Z) < -0.5)
                                {
                                    mreducer.NVector.Negate();
                                }
                            }
                            else
                                mreducer.NVector = new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ);

                            mreducer.Create();

                            eL_PRITERO.V3D = mreducer;
                        }
                        else
                        {
                            MeshPipe3D mpipe = new MeshPipe3D();
                            // A plain pipe starts at PT_FROM plus any elbow offset, so it begins
                            // where the previous arc ended rather than at the elbow's corner
                            // point.
                            mpipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + cdx, eL_PRITERO.PT_FROM.Y + cdy, eL_PRITERO.PT_FROM.Z + cdz);
                            mpipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                            mpipe.Fill = eL_PRITERO.DColor;
                            mpipe.Diameter = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS * mul_pipe;
                            mpipe.Create();

                            eL_PRITERO.V3D = mpipe;
                        }
                    }
                    // After every non-elbow element the offset is cleared, so an elbow shift only
                    // ever reaches the single element after it.
                    cdx = 0;
                    cdy = 0;
                    cdz = 0;
                }

                // Every element produces exactly one entry, in input order, each with the V3D mesh
                // chosen above.
                eL_3DMs.Add(eL_PRITERO);
            }
        }
    }
}
