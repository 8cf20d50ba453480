/*
 * Builds a square-based pyramid as a HelixToolkit mesh element. The constructor stores the base
 * centre, tip and base width before calling OnGeometryChanged, so Tessellate reads the new values
 * when it rebuilds. Fill is set after the geometry.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// 底面中心と先端位置、底面の幅から四角錐のメッシュを生成する3D要素です。
    /// </summary>
    public class MeshCone3D : MeshElement3D
    {
        public Point3D PointBase;       //底の中心位置
        public Point3D PointEdge;       //先端位置
        public double Diameter = 0.0;   //底面の幅
        public MeshCone3D(Point3D pointBase, Point3D pointEdge, double diameter, Brush color)
        {
            this.PointBase = pointBase;
            this.PointEdge = pointEdge;
            this.Diameter = diameter;
            this.OnGeometryChanged();
            this.Fill = color;
        }
        static public int ThetaDiv = 18;

        /// <summary>
        /// The base square always lies in a plane of constant Y at PointBase.Y, whatever the
        /// direction to the tip. Its side equals Diameter: for Diameter 10 the corners sit ±5 from
        /// the centre in X and Z.
        /// </summary>
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false, false);

            Vector3D direction = Point3D.Subtract(this.PointEdge, this.PointBase);
            double lenght = direction.Length;
            direction.Normalize();
            double apex_L = Diameter / 2.0;

            // 4 corner points o the square
            Point3D p1 = new Point3D(PointBase.X - apex_L, PointBase.Y, PointBase.Z - apex_L);
            Point3D p2 = new Point3D(PointBase.X + apex_L, PointBase.Y, PointBase.Z - apex_L);
            Point3D p3 = new Point3D(PointBase.X + apex_L, PointBase.Y, PointBase.Z + apex_L);
            Point3D p4 = new Point3D(PointBase.X - apex_L, PointBase.Y, PointBase.Z + apex_L);
            Point3D p5 = new Point3D(PointEdge.X, PointEdge.Y, PointEdge.Z);

            // The first two triangles cover the square base. The other four join each base edge to
            // the tip.
            mb.AddTriangle(p1, p2, p3);
            mb.AddTriangle(p1, p3, p4);
            mb.AddTriangle(p1, p2, p5);
            mb.AddTriangle(p2, p3, p5);
            mb.AddTriangle(p3, p4, p5);
            mb.AddTriangle(p4, p1, p5);
            return mb.ToMesh(false);
        }
        /// <summary>
        /// Builds a new mesh on each call; it does not return the mesh currently shown.
        /// </summary>
        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
