// Stand-in for HelixToolkit.Wpf written for this project: rays, planes, picking and small 3D helpers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>A plane through Position with the given Normal.</summary>
    public class Plane3D
    {
        public Point3D Position { get; set; }
        public Vector3D Normal { get; set; }
    }

    /// <summary>A ray (line) through Origin along Direction.</summary>
    public class Ray3D
    {
        public Ray3D(Point3D origin, Vector3D direction) { Origin = origin; Direction = direction; }
        public Point3D Origin { get; set; }
        public Vector3D Direction { get; set; }

        /// <summary>The point where the line meets the plane; false when they are parallel.</summary>
        public bool PlaneIntersection(Point3D position, Vector3D normal, out Point3D intersection)
        {
            double d = Vector3D.DotProduct(normal, Direction);
            intersection = default;
            if (Math.Abs(d) <= 1e-12 * normal.Length * Direction.Length) return false;
            intersection = Origin + Direction * (Vector3D.DotProduct(position - Origin, normal) / d);
            return true;
        }

        /// <summary>The point of the line nearest to p.</summary>
        public Point3D GetNearest(Point3D p)
        {
            double l2 = Direction.LengthSquared;
            return l2 == 0 ? Origin : Origin + Direction * (Vector3D.DotProduct(p - Origin, Direction) / l2);
        }
    }

    public static class Viewport3DHelper
    {
        /// <summary>The ray from the camera through the screen point (device-independent pixels), or null.</summary>
        public static Ray3D Point2DtoRay3D(this Viewport3D viewport, Point pointIn) =>
            Point2DtoRay3D(viewport.Camera as ProjectionCamera, new Size(viewport.ActualWidth, viewport.ActualHeight), pointIn);

        internal static Ray3D Point2DtoRay3D(ProjectionCamera camera, Size size, Point p)
        {
            if (camera == null || size.Width <= 0 || size.Height <= 0) return null;
            Vector3D look = camera.LookDirection, right = Vector3D.CrossProduct(look, camera.UpDirection);
            if (look.LengthSquared == 0 || right.LengthSquared == 0) return null;
            look.Normalize(); right.Normalize();
            var up = Vector3D.CrossProduct(right, look);
            // Normalized device coordinates: -1..1 left to right and bottom to top.
            double nx = 2 * p.X / size.Width - 1, ny = 1 - 2 * p.Y / size.Height, aspect = size.Width / size.Height;
            Point3D origin = camera.Position;
            Vector3D dir;
            if (camera is OrthographicCamera oc)
            {
                double hw = oc.Width / 2;
                origin += right * (nx * hw) + up * (ny * hw / aspect);
                dir = look;
            }
            else
            {
                double t = Math.Tan(((PerspectiveCamera)camera).FieldOfView * Math.PI / 360);
                dir = look + right * (nx * t) + up * (ny * t / aspect);
            }
            var m = camera.Transform?.Value ?? Matrix3D.Identity;
            return m.IsIdentity ? new Ray3D(origin, dir) : new Ray3D(m.Transform(origin), m.Transform(dir));
        }

        /// <summary>The point under the screen point on the given plane, or null.</summary>
        public static Point3D? UnProject(this Viewport3D viewport, Point p, Point3D position, Vector3D normal)
        {
            var ray = Point2DtoRay3D(viewport, p);
            return ray != null && ray.PlaneIntersection(position, normal, out var hit) ? hit : (Point3D?)null;
        }
    }

    public static class Point3DExtensions
    {
        public static double DistanceTo(this Point3D p1, Point3D p2) => (p2 - p1).Length;
        public static Point3D Multiply(this Point3D p, double d) => new Point3D(p.X * d, p.Y * d, p.Z * d);
        public static Vector3D ToVector3D(this Point3D p) => new Vector3D(p.X, p.Y, p.Z);
    }

    public static class MaterialHelper
    {
        /// <summary>A diffuse material of the brush (ambient grey level as its ambient colour) with a white specular highlight.</summary>
        public static Material CreateMaterial(Brush brush, double specularPower = 100, byte ambient = 255, bool freeze = true)
        {
            var mg = new MaterialGroup();
            mg.Children.Add(new DiffuseMaterial(brush) { AmbientColor = Color.FromRgb(ambient, ambient, ambient) });
            if (specularPower > 0) mg.Children.Add(new SpecularMaterial(Brushes.White, specularPower));
            if (freeze && mg.CanFreeze) mg.Freeze();
            return mg;
        }

        public static Material CreateMaterial(Color color, double specularPower = 100, byte ambient = 255, bool freeze = true)
            => CreateMaterial(new SolidColorBrush(color), specularPower, ambient, freeze);
    }
}
