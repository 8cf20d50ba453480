/*
 * Draws a beam between Point1 and Point2 as a Helix mesh element sized by Width and Height; any
 * property change triggers GeometryChanged and a rebuild through Tessellate. A near-vertical beam
 * becomes an I-shaped section of three boxes, and any other beam becomes one solid box oriented
 * along it. GetWires hands out the built mesh.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class MeshBeam3D : MeshElement3D
    {
        public static int ThetaDiv = 18;

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width",
            typeof(double),
            typeof(MeshBeam3D),
            new UIPropertyMetadata(1.0, GeometryChanged));

        /// <summary>
        /// Height defaults to 0, so no mesh is built until it is set.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height",
            typeof(double),
            typeof(MeshBeam3D),
            new UIPropertyMetadata(0.0, GeometryChanged));

        public static readonly DependencyProperty Point1Property = DependencyProperty.Register(
            "Point1",
            typeof(Point3D),
            typeof(MeshBeam3D),
            new UIPropertyMetadata(new Point3D(0, 0, 0), GeometryChanged));

        public static readonly DependencyProperty Point2Property = DependencyProperty.Register(
            "Point2",
            typeof(Point3D),
            typeof(MeshBeam3D),
            new UIPropertyMetadata(new Point3D(0, 0, 10), GeometryChanged));
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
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

        protected override MeshGeometry3D Tessellate()
        {
            // Either end at the world origin, or a zero Width or Height, counts as unset and
            // yields no mesh.
            if (Point1.ToVector3D().Length == 0 || Point2.ToVector3D().Length == 0 || Width == 0 || Height == 0)
            {
                return null;
            }
            else
            {
                var b = new MeshBuilder(false, false, false);
                Vector3D dir = Point3D.Subtract(Point2, Point1);
                double length = dir.Length;
                dir.Normalize();
                Point3D pt1 = new Point3D(0.5f * (Point1.X + Point2.X), 0.5f * (Point1.Y + Point2.Y), 0.5f * (Point1.Z + Point2.Z));

                // Over 0.99 of the direction along Y counts as vertical. Two flanges Width wide
                // and 0.1 × Height thick sit at the top and bottom of a web 0.1 × Height thick,
                // with depth along Z: for Height 10, Width 6 and length 100, the flanges are 6 ×
                // 100 × 1 at Z ±4.5 around the midpoint and the web is 1 × 100 × 10.
                if (dir.Y.Abs() > 0.99) // Vertical Beam
                {
                    double height2 = 0.1 * Height;
                    b.AddBox(pt1 + new Vector3D(0, 0, 0.5 * Height - 0.5 * height2), Width, length, height2);
                    b.AddBox(pt1, 0.1 * Height, length, Height);
                    b.AddBox(pt1 + new Vector3D(0, 0, -0.5 * Height + 0.5 * height2), Width, length, height2);
                }
                else
                {
                    // vWidth is horizontal and square to the beam, and vHeight is square to both,
                    // so the smaller of Width and Height lies along vWidth and the larger along
                    // vHeight.
                    Vector3D vWidth = Vector3D.CrossProduct(dir, new Vector3D(0, 1, 0));
                    Vector3D vHeight = Vector3D.CrossProduct(vWidth, dir);
                    // Of these checks only length is new; it is zero when Point1 equals Point2.
                    if (Point1.ToVector3D().Length != 0 && Point2.ToVector3D().Length != 0 && Width != 0 && Height != 0 && length != 0)
                    {
                        b.AddBox(pt1, vWidth, vHeight, Math.Min(Width, Height), Math.Max(Width, Height), length, BoxFaces.All);
                    }
                }
                return b.ToMesh();
            }
        }
        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
