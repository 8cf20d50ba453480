/*
 * A HelixToolkit element shaped as a tube between Point1 and Point2 with an outward-pointing cone
 * at each end. Any change to Diameter, InnerDiameter, Point1 or Point2 goes through its dependency
 * property to GeometryChanged, which rebuilds the mesh. Tessellate divides the length so that the
 * tube covers the middle 60% and each cone covers 20%.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// 円柱状の RootMover を表すクラス。
    /// Point1, Point2 を中心線とし、各端を円錐接続する構造を生成します。
    /// </summary>
    public class MeshPlaneMover3D : MeshElement3D
    {
        static public int ThetaDiv = 18;

        public double Diameter
        {
            get { return (double)GetValue(DiameterProperty); }
            set { SetValue(DiameterProperty, value); }
        }
        public double InnerDiameter
        {
            get { return (double)GetValue(InnerDiameterProperty); }
            set { SetValue(InnerDiameterProperty, value); }
        }

        public Point3D Point1
        {
            get { return (Point3D)GetValue(Point1Property); }
            set { SetValue(Point1Property, value); }
        }

        public Point3D Point2
        {
            get { return (Point3D)GetValue(Point2Property); }
            set { SetValue(Point2Property, value); }
        }
        /// <summary>
        /// Defaults: Diameter 1, InnerDiameter 0 (a solid tube), Point1 at the origin and Point2 at
        /// (0,0,10).
        /// </summary>
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register("Diameter",
                                                                    typeof(double), typeof(MeshConn3D),
                                                                    new UIPropertyMetadata((double)1, GeometryChanged));

        public static readonly DependencyProperty InnerDiameterProperty = DependencyProperty.Register("InnerDiameter",
                                                                    typeof(double), typeof(MeshConn3D),
                                                                    new UIPropertyMetadata((double)0, GeometryChanged));
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1",
                                                typeof(Point3D), typeof(MeshConn3D),
                                                new UIPropertyMetadata(new Point3D(0,0,0), GeometryChanged));
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2",
                                        typeof(Point3D), typeof(MeshConn3D),
                                        new UIPropertyMetadata(new Point3D(0,0,10), GeometryChanged));
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false, false);
            var direction = Point3D.Subtract(Point2, Point1);
            // L is 20% of the length. Example: from (0,0,0) to (0,0,10), L = 2, so the tube runs
            // from z = 2 to z = 8 and the cones end at z = 10 and z = 0.
            double L = direction.Length * 0.2;
            direction.Normalize();

            Point3D p1 = Point3D.Add(Point1, L * direction);
            Point3D p2 = Point3D.Add(Point2, -L * direction);


            //メインの線パイプ状の線
            mb.AddPipe(p1, p2, InnerDiameter, Diameter / 2.0, ThetaDiv);

            //両端の円錐
            mb.AddCone(p2, direction, Diameter * 1.5, 0.0000001, L, false, false, ThetaDiv);
            // Each cone's base diameter is 1.5 × Diameter and its top diameter is a near-zero
            // value, so it tapers to a point over length L.
            mb.AddCone(p1, -direction, Diameter * 1.5, 0.0000001, L, false, false, ThetaDiv);

            return mb.ToMesh();
        }
        /// <summary>
        /// Builds a new mesh on each call.
        /// </summary>
        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
        public void Create()
        {
            this.Tessellate();
        }
    }
}
