/*
 * Builds a solid pipe mesh between Point1 and Point2; set the fields, then call Create to rebuild
 * the model.
 */
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalleTro.Tools
{
    public class MeshPipe3D : MeshElement3D
    {
        public void Create()
        {
            OnGeometryChanged();
        }
        public double Diameter = 0;
        public int ThetaDiv { get; set; } = 18;
        public Point3D Point1, Point2;
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false, false);
            // Inner diameter 0 gives a solid rod; ThetaDiv sets the segments around it.
            mb.AddPipe(Point1, Point2, 0, Diameter, ThetaDiv);

            return mb.ToMesh(false);
        }
        public MeshGeometry3D GetWires()
        {
            // Builds a new mesh without updating the displayed model.
            return Tessellate();
        }
    }
}
