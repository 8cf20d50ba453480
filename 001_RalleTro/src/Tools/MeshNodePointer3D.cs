/*
 * Draws a node pointer as a 3D arrow between Point1 and Point2, built from two cones that both end
 * at Point2. HelixToolkit's MeshElement3D calls Tessellate to build the mesh. Changing either
 * point runs GeometryChanged, which rebuilds the mesh. GetWires returns the same mesh to outside
 * callers.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class MeshNodePointer3D : MeshElement3D
    {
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

        public static readonly DependencyProperty Point1Property =
           DependencyProperty.Register("Point1", typeof(Point3D), typeof(MeshNodePointer3D), new UIPropertyMetadata(new Point3D(0, 0, 0), GeometryChanged));

        public static readonly DependencyProperty Point2Property =
            DependencyProperty.Register("Point2", typeof(Point3D), typeof(MeshNodePointer3D), new UIPropertyMetadata(new Point3D(0, 0, 10), GeometryChanged));


        /// <summary>
        /// Number of divisions around each cone's axis. The field is static, so a change applies to
        /// every pointer tessellated afterwards.
        /// </summary>
        public static int ThetaDiv = 18;
        protected override MeshGeometry3D Tessellate()
        {
            // Returns no mesh when either point is at the origin, and this includes the default
            // Point1.
            if (Point1.ToVector3D().Length == 0 || Point2.ToVector3D().Length == 0) return null;
            var builder = new MeshBuilder(false, false, false);

            var arrow_dir = Point2 - Point1;
            var length = arrow_dir.Length;
            arrow_dir.Normalize();
            // Example: Point1 (1,0,0) and Point2 (1,0,10) give length 10 and base radius 2. The
            // second cone starts at (1,0,5) and is 5 long.
            var head_radius = 0.2 * length;
            var body_end = Point1 + 0.5 * length * arrow_dir;
            builder.AddCone(Point1, arrow_dir, head_radius, 0.1 * EL_PRITERO.GPS, length, true, true, ThetaDiv);
            builder.AddCone(body_end, arrow_dir, head_radius, 0.1 * EL_PRITERO.GPS, length * 0.5, true, true, ThetaDiv);

            return builder.ToMesh(false);
        }

        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
