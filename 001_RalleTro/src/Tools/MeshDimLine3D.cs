/*
 * Builds the mesh of a 3D dimension line: a cone at each end point aimed along the line toward the
 * other end, joined by a pipe between the two cone tips. Create asks the base element to rebuild
 * its geometry, and GetWires returns the same mesh directly.
 */
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class MeshDimLine3D : MeshElement3D
    {
        public static int ThetaDiv = 18;
        public Point3D Point1;
        public Point3D Point2;
        public Point3D Point1A;
        public Point3D Point2A;
        public double Diameter = 0;

        public void Create()
        {
            OnGeometryChanged();
        }

        protected override MeshGeometry3D Tessellate()
        {
            // Cone base radius is GPS divided by 25.4 in inch units; with Diameter 2 each cone is
            // 8 long, so Point1A lies 8 past Point1 along the line, where the pipe starts.
            double gToU = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;
            if (Diameter == 0) return null;

            var b = new MeshBuilder(false, false, false);
            Vector3D iVector = Point2 - Point1;
            iVector.Normalize();
            Point1A = Point1 + (1) * 4 * Diameter * iVector;
            Point2A = Point2 + (-1) * 4 * Diameter * iVector;
            b.AddCone(Point1, iVector, 1 / gToU * EL_PRITERO.GPS, Diameter, Diameter * 4, false, true, ThetaDiv);
            b.AddCone(Point2, -iVector, 1 / gToU * EL_PRITERO.GPS, Diameter, Diameter * 4, false, true, ThetaDiv);
            b.AddPipe(Point1A, Point2A, 0.0, Diameter, ThetaDiv);
            return b.ToMesh(false);
        }

        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }
    }
}
