using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// The 3D symbol of a valve between Point1 and Point2: two cones of the valve's Diameter that
    /// meet at the middle (the drawing symbol of a valve), with a stem and handwheel on top.
    /// </summary>
    public class MeshValve3D : MeshElement3D
    {
        public static int ThetaDiv = 24;
        public Point3D Point1;
        public Point3D Point2;
        public double Diameter = 0.0;
        public double ThetaDivFactor = 1.0;

        public void Create()
        {
            OnGeometryChanged();
        }

        protected override MeshGeometry3D Tessellate()
        {
            Vector3D v = Point3D.Subtract(Point2, Point1);
            if (Diameter == 0 || v.Length == 0) return null;
            int div = (ThetaDiv * ThetaDivFactor).ToInt32();
            if (div < 3) div = 3;
            double half = 0.5 * v.Length;
            Vector3D d = v;
            d.Normalize();
            Point3D mid = Point1 + d * half;
            var builder = new MeshBuilder(false, false, false);
            builder.AddCone(Point1, d, 0.5 * Diameter, 0.05 * Diameter, half, true, false, div);
            builder.AddCone(Point2, -d, 0.5 * Diameter, 0.05 * Diameter, half, true, false, div);
            Vector3D up = EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0);
            if (System.Math.Abs(Vector3D.DotProduct(up, d)) > 0.99) up = Vector3D.CrossProduct(d, new Vector3D(1, 0, 0)).Length > 0.1 ? new Vector3D(1, 0, 0) : new Vector3D(0, 0, 1);
            Point3D top = mid + up * Diameter;
            builder.AddCylinder(mid, top, 0.1 * Diameter, div);
            builder.AddCylinder(top, top + up * 0.1 * Diameter, 0.8 * Diameter, div);
            return builder.ToMesh();
        }

        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
