/*
 * Draws an arrow from Point1 to Point2 as a Helix mesh element: a pipe shaft over the first 70
 * percent and a cone over the rest. Changing either point triggers GeometryChanged, which rebuilds
 * the mesh through Tessellate. GetWires hands the same mesh to outside callers.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class MeshArrow3D : MeshElement3D
    {
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register(
            "Point1",
            typeof(Point3D),
            typeof(MeshArrow3D),
            new UIPropertyMetadata(new Point3D(0, 0, 0), GeometryChanged));

        public static readonly DependencyProperty Point2Property = DependencyProperty.Register(
            "Point2",
            typeof(Point3D),
            typeof(MeshArrow3D),
            new UIPropertyMetadata(new Point3D(0, 0, 10), GeometryChanged));

        public static int ThetaDiv = 18;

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
        protected override MeshGeometry3D Tessellate()
        {
            // A point at the world origin counts as unset, so no mesh is built when either end
            // sits exactly at (0, 0, 0).
            if (Point1.ToVector3D().Length == 0 || Point2.ToVector3D().Length == 0)
            {
                return null;
            }
            else
            {
                var b = new MeshBuilder(false, false, false);
                Vector3D dir = Point3D.Subtract(Point2, Point1);
                double length = dir.Length;
                dir.Normalize();

                // For length 10, the shaft ends at 7 with diameter 1, and the cone starts with
                // radius 1.5 and tapers over 3 to a tip radius of 0.1 × GPS at Point2.
                double width = 0.1 * length;
                double width2 = 0.15 * length;
                double tLength = 0.3 * length;
                Point3D pt1 = Point3D.Add(Point1, 0.7 * length * dir);
                b.AddPipe(Point1, pt1, 0, width, ThetaDiv);
                b.AddCone(pt1, dir, width2, 0.1 * EL_PRITERO.GPS, tLength, true, true, ThetaDiv);
                return b.ToMesh();
            }
        }
        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
