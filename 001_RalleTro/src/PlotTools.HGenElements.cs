/*
 * Turns the element, bend and support-coordinate tables of an HGen model into drawable 3D meshes,
 * one EL_PRITERO per element, and appends them to the model. Elements are walked in EL_REF_SORT
 * order. Each one is colored and meshed as an elbow, expansion joint, flange, valve, reducer or
 * plain pipe, with library flange rows supplying flange and valve diameters. An elbow passes a
 * tangent offset to the element after it through add_X/Y/Z, so the order of the walk matters.
 * After meshing, NPS labels, schedules and material descriptions are filled per group and project
 * spec values are applied. The list then goes to the 3D list or the second list, as chosen by
 * isFor3D.
 */
using RalleTro.Extensions;
using RalleTro.H_Gen;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro
{
    public static partial class PlotTools
    {
        #region 3D
        #region Create_Elements3D_hGen
        /// <summary>
        /// isFor3D picks both the input table set and the output list, while the rigid table is
        /// always hGen.CII_RIGID_TBLs. The spec tables and the two key flags are only passed on to
        /// UpdatePrjSpecDBValues at the end. Several First calls throw when a needed row is absent:
        /// the element after an elbow, a rigid row for a non-flange RB, and a coordinate row for a
        /// reducer's TO node.
        /// </summary>
        public static void Create_Elements3D_hGen(bool isFor3D, HGen hGen,
            List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs,
            bool isAreaKey, bool isPipeSpecKey)
        {
            // Collects every built element; it is filled in sort order and only appended to hGen
            // at the end, after labels and specs are set.
            List<EL_PRITERO> eL_3DMs = new List<EL_PRITERO>();

            // Offset carried from an elbow to the next element's start point. An elbow with bend
            // data sets it to its tangent length along the next element's direction, and every
            // non-elbow, and every elbow without bend data, clears it after use.
            double add_X = 0;
            double add_Y = 0;
            double add_Z = 0;

            // Element, bend and coordinate lists all come from the same set, so bend and
            // next-element lookups stay within the chosen set.
            List<CII_EL_TBL> Elements = (isFor3D ? hGen.CII_EL_TBLs : hGen.CII_EL_TBL2s);
            List<CII_BEND_TBL> Bends = (isFor3D ? hGen.CII_BEND_TBLs : hGen.CII_BEND_TBL2s);
            List<CII_COOR_TBL> Support_Coordinates = (isFor3D ? hGen.CII_COOR_TBLs : hGen.CII_COOR_TBL2s);

            // Scale applied to library flange dimensions RB_REF1 and RB_REF3: 1/25.4 when the
            // length unit is inch, so a library value of 254 becomes 10, and 1 otherwise.
            double conv_to_mm = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 / 25.4 : 1;

            // Sort order is required: the elbow offset is consumed by whichever element comes next
            // here, and the elbow looks up its successor as EL_REF_SORT + 1.
            foreach (CII_EL_TBL eL_TBL in Elements.OrderBy(r => r.EL_REF_SORT))
            {
                // Built from the first row with this EL_ID, so elements with duplicate IDs all use
                // that row; the support coordinates are passed as a new list of the same entries.
                EL_PRITERO eL_PRITERO = new EL_PRITERO(
                    Elements.First(r => r.EL_ID == eL_TBL.EL_ID),
                    Support_Coordinates.Select(r => r).ToList(), hGen.CII_RIGID_TBLs, null
                    );

                // Color priority is expansion joint orange, RB that is not equipment green,
                // equipment purple, and all else blue. The tests run in this order, so an element
                // flagged both as expansion joint and as equipment is orange.
                if (eL_PRITERO.IsExpJont)
                {
                    eL_PRITERO.DColor = Brushes.Orange;//橙色EXP关节符号
                }
                else if (eL_PRITERO.IsRB && !eL_PRITERO.IsEquipment)
                {
                    eL_PRITERO.DColor = Brushes.Green;
                }
                else if (eL_PRITERO.IsEquipment)
                {
                    eL_PRITERO.DColor = Brushes.Purple;
                }
                else
                {
                    eL_PRITERO.DColor = Brushes.Blue;
                }

                #region 画图像
                // Elbows are drawn from their start, shifted by any offset left by a previous
                // elbow, and their end PT_TO serves as PointB, from which both tangent points are
                // measured.
                if (eL_PRITERO.IsElbow)//有效弯头长度考虑另外相邻的线长
                {
                    MeshElbow3D mElbow = new MeshElbow3D();
                    mElbow.Point1 = Point3D.Add(eL_PRITERO.PT_FROM, new Vector3D(add_X, add_Y, add_Z));

                    mElbow.PointB = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);//原来是这个

                    ////二十九 计算弯头圆中心点的算法
                    CII_BEND_TBL bendTBL = Bends.Where(r => r.BEND_ID == eL_PRITERO.EL_TBL.EL_BENDAUX).FirstOrDefault();

                    // Without a bend row matched through EL_BENDAUX, the elbow is drawn as a
                    // straight pipe and the offset is cleared.
                    if (bendTBL != null)
                    {
                        // Tangent length is R·tan(angle/2) scaled by GPS; e.g. BEND_R 100 and
                        // BEND_DEG 90 give 100·tan(45°)·GPS = 100·GPS.
                        double tan_double = bendTBL.BEND_R * Math.Tan(0.5 * bendTBL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;

                        // PointA is the tangent point on this element: PointB moved back by the
                        // tangent length along this element's direction vector.
                        mElbow.PointA = Point3D.Add(mElbow.PointB, -tan_double * new System.Windows.Media.Media3D.Vector3D(
                            eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ));

                        // The next element in sort order supplies the outgoing direction; First
                        // throws if no element has EL_REF_SORT + 1, as when the elbow is last.
                        CII_EL_TBL findNext = Elements.Where(r => r.EL_REF_SORT == eL_PRITERO.EL_TBL.EL_REF_SORT + 1).First();

                        ///重新赋值给add_X等参数;如果在其他位置进行弯头赋值，那么有些可能会跳过当前这个赋值；这里赋值给下一个位置进行偏移
                        add_X = tan_double * findNext.EL_REF_VX;
                        // These values survive into the next loop pass, where that element's start
                        // point is moved to this same tangent point so its mesh does not overlap
                        // the bend.
                        add_Y = tan_double * findNext.EL_REF_VY;
                        add_Z = tan_double * findNext.EL_REF_VZ;

                        // Point2 is the outgoing tangent point, the same point the next element
                        // will start from.
                        mElbow.Point2 = Point3D.Add(mElbow.PointB, new System.Windows.Media.Media3D.Vector3D(add_X, add_Y, add_Z));

                        // The bend centre is derived from the two tangent points and PointB.
                        mElbow.PointC = MyFunctions.Get_Bend_Centre_PT(mElbow.PointA, mElbow.Point2, mElbow.PointB);

                        // As with every mesh here, the diameter is the element OD multiplied by
                        // the EL_PRITERO.GPS scale.
                        mElbow.Diameter = eL_TBL.EL_OD * EL_PRITERO.GPS;

                        mElbow.Fill = eL_PRITERO.DColor;

                        mElbow.Create();

                        eL_PRITERO.V3D = mElbow;
                    }
                    else
                    {
                        ////45度弯头，就当做直头段来处理
                        MeshPipe3D mPipe = new MeshPipe3D();

                        // Uses any incoming offset, so a straight-drawn elbow that follows another
                        // elbow still starts at that elbow's tangent point.
                        mPipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + add_X, eL_PRITERO.PT_FROM.Y + add_Y, eL_PRITERO.PT_FROM.Z + add_Z);
                        mPipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                        mPipe.Fill = eL_PRITERO.DColor;

                        mPipe.Diameter = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;

                        mPipe.Create();
                        eL_PRITERO.V3D = mPipe;

                        // No bend was drawn, so nothing is passed on to the next element.
                        add_X = 0;
                        add_Y = 0;
                        add_Z = 0;
                    }
                }
                else
                {
                    // Expansion joints, flanges, valves and reducers below start at PT_FROM
                    // without the offset, while the two plain-pipe branches add it. The offset is
                    // cleared once any of these branches is done.
                    if (eL_PRITERO.IsExpJont)
                    {
                        MeshExpJoint3D mJoint = new MeshExpJoint3D(
                            new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z),
                            new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z),
                            eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS
                            );

                        mJoint.Fill = eL_PRITERO.DColor;

                        mJoint.Create();
                        eL_PRITERO.V3D = mJoint;
                    }
                    else if (eL_PRITERO.IsRB)
                    {
                        // RB elements split into flanges, rigid bodies with positive weight drawn
                        // as valves, and weightless ones drawn as thin pipes.
                        if (eL_PRITERO.IsFlange)
                        {
                            ///寻找对应的rb元素
                            var rigs = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX);

                            // Flanges are matched by joining the element's rigid rows (RIGI_ID =
                            // EL_RBAUX) to library FLG rows with connection W and both REF1 and
                            // REF3 set, keyed on pipe size and rating; the first match wins.
                            var dbs = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_CONN == "W" && r.RB_REF1 != null && r.RB_REF3 != null);

                            // The anonymous keys have matching property names and types, so the
                            // join compares size and rating together. REF3 becomes the flange
                            // thickness and REF1 the outer diameter, both scaled by conv_to_mm.
                            var rb = rigs.Join(dbs,
                                r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                r2 => new { RIGI_REF_PSIZE = r2.RB_PSIZE, RIGI_REF_RATI = r2.RB_RATI },
                                (r1, r2) => new
                                {
                                    r1.RIGI_REF_CONN,
                                    r1.RIGI_REF_NODE,
                                    FThk = ((double)r2.RB_REF3) * conv_to_mm,
                                    DIA3 = ((double)r2.RB_REF1) * conv_to_mm
                                }
                                ).FirstOrDefault();

                            if (rb != null)
                            {
                                MeshFlange3D mF = new MeshFlange3D();

                                double dist = eL_PRITERO.PT_FROM.DistanceTo(eL_PRITERO.PT_TO);

                                // Point2 is the end lying on the rigid row's reference node and
                                // Point1 the other end. When EL_TO is that node the element keeps
                                // its direction; otherwise it is reversed.
                                if (eL_PRITERO.EL_TO == rb.RIGI_REF_NODE)
                                {
                                    mF.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                    mF.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                }
                                else
                                {
                                    mF.Point1 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                    mF.Point2 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                }

                                #region v1
                                // With t = FThk·GPS, PointC is (t·Point1 + (dist −
                                // t)·Point2)/dist, the point t from Point2 toward Point1; e.g.
                                // dist 100 and t 20 give 0.2·Point1 + 0.8·Point2. The test keeps t
                                // within the segment and, for non-negative t, keeps dist above
                                // zero for the division.
                                if (dist > (rb.FThk * EL_PRITERO.GPS))
                                {
                                    mF.PointC = Point3D.Add(mF.Point1.Multiply(rb.FThk * EL_PRITERO.GPS),
                                        mF.Point2.Multiply(dist - rb.FThk * EL_PRITERO.GPS).ToVector3D()).Multiply(1 / dist);
                                }
                                else
                                {
                                    mF.PointC = mF.Point1;//直接等于点point1
                                }

                                mF.Diameter1 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;
                                // The middle diameter sits one third of the way from the pipe OD
                                // to the flange diameter; e.g. OD 100 and DIA3 250 give (200 +
                                // 250)/3 = 150, before GPS.
                                mF.Diameter2 = (2 * eL_PRITERO.EL_TBL.EL_OD + rb.DIA3) / 3 * EL_PRITERO.GPS;
                                mF.Diameter3 = rb.DIA3 * EL_PRITERO.GPS;

                                // The rigid row's connection code is passed to the mesh along with
                                // the three diameters.
                                mF.Conn = rb.RIGI_REF_CONN;
                                mF.Fill = eL_PRITERO.DColor;

                                mF.Create();
                                eL_PRITERO.V3D = mF;
                                #endregion
                            }
                            else ///可能几个元素指向同样的flange
                            {
                                // With no welded flange match, the element is drawn as a valve
                                // between PT_FROM and PT_TO.
                                MeshValve3D mVlv = new MeshValve3D();
                                mVlv.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                mVlv.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                                ///寻找对应的rb元素
                                var vlvRigs = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX);

                                // This join drops the RB_CONN W filter, so a flange library row of
                                // any connection can still set the valve diameter from REF1.
                                // Without any match the valve is twice the element OD.
                                var dbb = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null);

                                var rbb = vlvRigs.Join(dbb,
                                    r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                    r2 => new { RIGI_REF_PSIZE = r2.RB_PSIZE, RIGI_REF_RATI = r2.RB_RATI },
                                    (r1, r2) => new
                                    {
                                        DIA3 = ((double)r2.RB_REF1) * conv_to_mm
                                    }
                                    ).FirstOrDefault();

                                if (rbb != null)
                                {
                                    mVlv.Diameter = rbb.DIA3 * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    mVlv.Diameter = eL_PRITERO.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS;
                                }

                                mVlv.Fill = eL_PRITERO.DColor;

                                mVlv.Create();
                                eL_PRITERO.V3D = mVlv;

                                ///根据找到rbb为值来判断flg为法兰
                                var rbFLG = eL_PRITERO.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_PRITERO.EL_TBL.EL_RBAUX).FirstOrDefault();

                                // Edits the rigid row in place: any tag other than FLG is replaced
                                // by VLV, so later readers of that row see it as a valve.
                                if (rbFLG != null)
                                {
                                    if (rbFLG.RIGI_REF_TAG != "FLG")
                                    {
                                        rbFLG.RIGI_REF_TAG = "VLV";
                                    }
                                }
                            }
                        }
                        else ///其他的rb元素
                        {
                            // Takes the weight of the first rigid row for this element, and First
                            // throws when there is none. A positive weight draws a valve; zero or
                            // less draws a thin pipe.
                            double rb1 = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX).Select(r => r.RIGI_WGT).First();

                            if (rb1 > 0)
                            {
                                ///取阀门RB值，并展示符号
                                MeshValve3D mVlv = new MeshValve3D();
                                mVlv.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                                mVlv.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);


                                ///寻找对应的rb元素
                                var rigs = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_TBL.EL_RBAUX);

                                // Same size-and-rating join as the flange fallback; only DIA3 is
                                // used for the diameter, with twice the OD when nothing matches.
                                var dbb = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null);

                                var rbb = rigs.Join(dbb,
                                    r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                    r2 => new { RIGI_REF_PSIZE = r2.RB_PSIZE, RIGI_REF_RATI = r2.RB_RATI },
                                    (r1, r2) => new
                                    {
                                        DIA3 = ((double)r2.RB_REF1) * conv_to_mm,
                                        r2.RB_NPS,
                                        r2.RB_RATI
                                    }
                                    ).FirstOrDefault();

                                if (rbb != null)
                                {
                                    mVlv.Diameter = rbb.DIA3 * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    mVlv.Diameter = eL_PRITERO.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS;
                                }


                                mVlv.Fill = eL_PRITERO.DColor;

                                mVlv.Create();
                                eL_PRITERO.V3D = mVlv;
                            }
                            else
                            {
                                MeshPipe3D mPipe = new MeshPipe3D();

                                // Starts at the offset point like the plain pipe, since this
                                // element may follow an elbow.
                                mPipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + add_X, eL_PRITERO.PT_FROM.Y + add_Y, eL_PRITERO.PT_FROM.Z + add_Z);
                                mPipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                                mPipe.Fill = eL_PRITERO.DColor;

                                // Fixed thin diameter of half an inch in either unit: 0.5 for inch
                                // and 25.4/2 = 12.7 otherwise, then scaled by GPS.
                                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                                {
                                    mPipe.Diameter = 0.5 * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    mPipe.Diameter = 25.4 / 2 * EL_PRITERO.GPS;
                                }

                                mPipe.Create();
                                eL_PRITERO.V3D = mPipe;
                            }
                        }

                    }
                    else if (eL_PRITERO.IsReducer)
                    {
                        // Reducers run from PT_FROM to PT_TO, with the element's own OD at the
                        // start and a neighbour-derived diameter at the end.
                        MeshReducer3D meshReducer = new MeshReducer3D();
                        meshReducer.Point1 = new Point3D(eL_PRITERO.PT_FROM.X, eL_PRITERO.PT_FROM.Y, eL_PRITERO.PT_FROM.Z);
                        meshReducer.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);

                        // frLine is the first other element touching this reducer's FROM node
                        // whose direction has an absolute dot product above 0.5 with the
                        // reducer's. For unit vectors this means within 60° of the reducer's line,
                        // in either sense.
                        CII_EL_TBL frLine = Elements.Where(
                            r => r.EL_ID != eL_PRITERO.EL_ID && (r.EL_FROM == eL_PRITERO.EL_FROM || r.EL_TO == eL_PRITERO.EL_FROM) &&
                             System.Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5
                            ).FirstOrDefault();

                        meshReducer.Diameter1 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;

                        // toLine is searched the same way at the TO node, first among elements
                        // with no rigid reference (EL_RBAUX 0).
                        CII_EL_TBL toLine = Elements.Where(
                            r => r.EL_ID != eL_PRITERO.EL_ID && (r.EL_FROM == eL_PRITERO.EL_TO || r.EL_TO == eL_PRITERO.EL_TO) && r.EL_RBAUX == 0 &&
                              System.Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5
                            ).FirstOrDefault();

                        ///存在支撑节点给的，但是节点其实不是异径线端点的情况，所以不能找不管有没有支撑；优先有支撑的情况
                        if (toLine == null)
                        {
                            // Elements with a rigid reference are accepted only when no such
                            // element was found.
                            toLine = Elements.Where(
                              r => r.EL_ID != eL_PRITERO.EL_ID && (r.EL_FROM == eL_PRITERO.EL_TO || r.EL_TO == eL_PRITERO.EL_TO) && r.EL_RBAUX != 0 &&
                               System.Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ))) > 0.5
                             ).FirstOrDefault();
                        }

                        // A neighbour that is not itself a reducer (EL_REDAUX 0) gives its OD. A
                        // reducer neighbour, or no neighbour, falls to the TO node's coordinate
                        // size. The final else is reached only for a negative EL_REDAUX and keeps
                        // the reducer's own OD.
                        if (toLine != null && toLine.EL_REDAUX == 0)
                        {
                            meshReducer.Diameter2 = toLine.EL_OD * EL_PRITERO.GPS;
                        }
                        else if ((toLine != null && toLine.EL_REDAUX > 0) || toLine == null)
                        {
                            ///可能to node 是异径
                            double redSize = Support_Coordinates.Where(r => r.COOR_NODE == eL_PRITERO.EL_TO).Select(r => r.COOR_REF_PSIZEN).First();

                            // The size lookup needs a coordinate row for the TO node, or First
                            // throws. A size of -1 falls back to the neighbour's OD, or to the
                            // reducer's own when there is no neighbour.
                            if (redSize != -1)///to node为异径
                            {
                                // The size is formatted with four decimals and converted by the OD
                                // extension in the current length unit before GPS scaling.
                                meshReducer.Diameter2 = redSize.ToString("0.0000").OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS;
                            }
                            else
                            {
                                if (toLine != null)
                                {
                                    meshReducer.Diameter2 = toLine.EL_OD * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    meshReducer.Diameter2 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;
                                }
                            }
                        }
                        else
                        {
                            meshReducer.Diameter2 = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;
                        }

                        meshReducer.Fill = eL_PRITERO.DColor;

                        // The mesh's normal vector prefers a non-reducer FROM neighbour's
                        // direction, then a non-reducer TO neighbour's, then the reducer's own
                        // direction.
                        if (frLine != null && frLine.EL_REDAUX == 0)
                            meshReducer.NVector = new Vector3D(frLine.EL_REF_VX, frLine.EL_REF_VY, frLine.EL_REF_VZ);
                        else if (toLine != null && toLine.EL_REDAUX == 0)
                            meshReducer.NVector = new Vector3D(toLine.EL_REF_VX, toLine.EL_REF_VY, toLine.EL_REF_VZ);
                        else
                            meshReducer.NVector = new Vector3D(eL_PRITERO.EL_TBL.EL_REF_VX, eL_PRITERO.EL_TBL.EL_REF_VY, eL_PRITERO.EL_TBL.EL_REF_VZ);

                        meshReducer.Create();
                        eL_PRITERO.V3D = meshReducer;
                    }
                    else
                    {
                        MeshPipe3D mPipe = new MeshPipe3D();

                        // Plain pipes start at PT_FROM plus any elbow offset, so they begin where
                        // the preceding bend ends.
                        mPipe.Point1 = new Point3D(eL_PRITERO.PT_FROM.X + add_X, eL_PRITERO.PT_FROM.Y + add_Y, eL_PRITERO.PT_FROM.Z + add_Z);
                        mPipe.Point2 = new Point3D(eL_PRITERO.PT_TO.X, eL_PRITERO.PT_TO.Y, eL_PRITERO.PT_TO.Z);
                        mPipe.Fill = eL_PRITERO.DColor;
                        mPipe.Diameter = eL_PRITERO.EL_TBL.EL_OD * EL_PRITERO.GPS;//应该是单位

                        mPipe.Create();
                        eL_PRITERO.V3D = mPipe;
                    }

                    // Cleared after every non-elbow element, so an offset only ever reaches the
                    // element directly after an elbow.
                    add_X = 0;
                    add_Y = 0;
                    add_Z = 0;

                }
                #endregion

                // Every element is kept, whichever branch built its mesh.
                eL_3DMs.Add(eL_PRITERO);
            }
        
            // Covers sizes whose text is not -1 and where InStr of "(" returns 0. Each distinct
            // PSIZE labels the elements whose EL_REF_PSIZE equals it with PSize_NPS plus an inch
            // mark.
            foreach (string pSize in eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE != "-1" && r.EL_TBL.EL_REF_PSIZE.InStr("(") == 0).Select(r => r.PSIZE).Distinct())
            {
                ////修正NPS信息
                foreach (EL_PRITERO r in eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == pSize))
                {
                    r.NPS = pSize.PSize_NPS() + "\"";
                }
            }

            // The remaining elements, size -1 or containing "(", are labelled by OD and unit
            // instead; e.g. OD 168.3 in mm gives "168.3 mm".
            foreach (double od_d in eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0).Select(r => r.EL_TBL.EL_OD).Distinct())
            {
                ////修正NPS信息
                foreach (EL_PRITERO r in eL_3DMs.Where(r => r.EL_TBL.EL_OD == od_d && (r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0)))
                {
                    r.NPS = od_d.ToString() + " " + EL_PRITERO.UNIT_L.ToString().ToLower();
                }
            }


            // Schedule is set per distinct OD, thickness and size. Elements share a size group
            // only when OD, thickness and size text all match.
            foreach (var r4 in eL_3DMs.Select(r => new { r.EL_TBL.EL_OD, r.EL_TBL.EL_THK, r.EL_TBL.EL_REF_PSIZE, r.NPS }).Distinct())
            {
                // This loop reads NPS, so it must run after the two labelling loops above.
                foreach (EL_PRITERO eL_PRITERO in eL_3DMs.Where(r => r.EL_TBL.EL_OD == r4.EL_OD && r.EL_TBL.EL_THK == r4.EL_THK && r.EL_TBL.EL_REF_PSIZE == r4.EL_REF_PSIZE))///根据OD做统一处理
                {
                    if (r4.EL_REF_PSIZE != "-1" && r4.EL_REF_PSIZE.InStr("(") == 0)
                    {
                        // PipeSch gets the NPS label and the wall thickness in inches; in mm, 7.11
                        // becomes 7.11/25.4 ≈ 0.28.
                        eL_PRITERO.EL_TBL.EL_REF_PSCH = MyFunctions.PipeSch(r4.NPS, EL_PRITERO.UNIT_L == Unit_Ls.mm ? r4.EL_THK / 25.4 : r4.EL_THK);
                    }
                    else
                    {
                        // Non-standard sizes get the thickness text with the element's own unit in
                        // lower case.
                        eL_PRITERO.EL_TBL.EL_REF_PSCH = r4.EL_THK.ToString() + " " + eL_PRITERO.EL_TBL.EL_UNIT_L.ToLower();
                    }
                }
            }

            foreach (int MATL in eL_3DMs.Select(r => r.EL_TBL.EL_MATCODE).Distinct())
            {
                ////获取 MATL_C2_DESC
                string MATL_C2_DESC1 = "NS";

                // Each distinct material code is looked up once; "NS" stays when the library has
                // no row for it.
                DB_MATL_TBL dB_MATL_TBL = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID == MATL).FirstOrDefault();

                if (dB_MATL_TBL != null)
                {
                    MATL_C2_DESC1 = dB_MATL_TBL.MATL_C2_DESC;
                }

                foreach (EL_PRITERO eL_PRITERO in eL_3DMs.Where(r => r.EL_TBL.EL_MATCODE == MATL))///根据超压的MATL做统一处理
                {
                    eL_PRITERO.MATL_C2_DESC = MATL_C2_DESC1;
                }
            }

            // Project line and pipe spec values are applied only after sizes, schedules and
            // materials are set.
            EL_PRITERO.UpdatePrjSpecDBValues(eL_3DMs, s_LINE_SPEC_TBLs, s_PIPE_SPEC_TBLs, isAreaKey, isPipeSpecKey);

            if (isFor3D)
            {
                // AddRange appends, so elements already in the target list remain, and a second
                // call adds the elements again.
                hGen.EL_3DMs.AddRange(eL_3DMs);
            }
            else
            {
                hGen.EL_PRITERO2s.AddRange(eL_3DMs);
            }

        }
        #endregion

       
        #endregion
    }
}
