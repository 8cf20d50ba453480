/*
 * Builds a WPF 3D mesh for a reducer, a solid whose diameter changes from Diameter1 at Point1 to
 * Diameter2 at Point2, using HelixToolkit's MeshBuilder. Callers set the public fields and then
 * call Create, which decides between two shapes and caches what Tessellate needs. If the
 * Point1–Point2 axis is parallel to NVector, a plain cone is used. Otherwise three rings lying in
 * NVector's plane are lofted along the offset axis. Tessellate reads the isEccentric, height,
 * sections, normals and textureCoordinates fields that Create fills, so Create has to run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using Matrix = System.Windows.Media.Matrix;

namespace RalleTro.Tools
{
    public class MeshReducer3D : MeshElement3D
    {
        /// <summary>
        /// Scales the static ThetaDiv. With ThetaDiv 36 and a factor of 1, there are 36 segments
        /// around the circumference.
        /// </summary>
        public double ThetaDivFactor = 1;
        public double Diameter1 = 0;
        public double Diameter2 = 0;
        private IList<IList<Point3D>> sections = new List<IList<Point3D>>();
        private IList<IList<Vector3D>> normals = new List<IList<Vector3D>>();
        private IList<IList<Point>> textureCoordinates = new List<IList<Point>>();
        /// <summary>
        /// Static, so changing it affects every reducer built afterward.
        /// </summary>
        public static int ThetaDiv = 36;
        public Point3D Point1;
        public Point3D Point2;
        /// <summary>
        /// Normal of the ring planes. Create normalizes this field in place.
        /// </summary>
        public Vector3D NVector;
        public bool isEccentric = false;
        private IList<Point3D> pointCs;
        private IList<double> diameters;
        private double height = 0;

       
        public MeshReducer3D()
        {
        }

        /// <summary>
        /// Rebuilds all cached geometry state from the current fields and then raises
        /// OnGeometryChanged.
        /// </summary>
        public void Create()
        {
            this.isEccentric = false;
            this.sections.Clear();
            this.normals.Clear();
            this.textureCoordinates.Clear();
            Vector3D vector3D = Point3D.Subtract(this.Point2, this.Point1);
            this.height = vector3D.Length;
            vector3D.Normalize();
          
            NVector.Normalize();
            // The shape is eccentric when the axis and NVector are not parallel in either
            // direction. For example, Point1 (0,0,0), Point2 (0,0,10) and NVector (0,0,1) give a
            // dot of 1, which is concentric.
            if (System.Math.Abs(Vector3D.DotProduct(vector3D, this.NVector)) < 0.9999)
            {
                this.isEccentric = true;
                
                Point3DCollection point3DCollection = new Point3DCollection();
                point3DCollection.Add(this.Point1);
                point3DCollection.Add(new Point3D(this.Point1.X * 0.5 + this.Point2.X * 0.5, this.Point1.Y * 0.5 + this.Point2.Y * 0.5, this.Point1.Z * 0.5 + this.Point2.Z * 0.5));
                point3DCollection.Add(this.Point2);
                this.pointCs = point3DCollection;
                DoubleCollection doubleCollection = new DoubleCollection();
                doubleCollection.Add(this.Diameter1);
                // The middle ring uses the average diameter. For example, diameters 100 and 50
                // give rings of radius 50, 37.5 and 25.
                doubleCollection.Add((this.Diameter1 + this.Diameter2) / 2.0);
                doubleCollection.Add(this.Diameter2);
                this.diameters = doubleCollection;
                IList<Point> circle = MeshBuilder.GetCircle((MeshReducer3D.ThetaDiv * this.ThetaDivFactor).ToInt32(), false);
                Vector3DCollection vector3DCollection = new Vector3DCollection();
                for (int i = 0; i < this.pointCs.Count; i++)
                {
                    IList<Point3D> ring = new Point3DCollection();
                    IList<Point> ringTexture = new PointCollection();
                    double radius = this.diameters[i] / 2.0;
                    for (int j = 0; j < (MeshReducer3D.ThetaDiv * this.ThetaDivFactor).ToInt32(); j++)
                    {
                        Point3D tempXyz = new Point3D(circle[j].X * radius, circle[j].Y * radius, 0.0);
                        // The tilt is applied only when NVector is more than slightly off ±Z.
                        // Otherwise the flat XY circle is only translated to the ring centre.
                        if (System.Math.Abs(Vector3D.DotProduct(this.NVector, new Vector3D(0.0, 0.0, 1.0))) < 0.99)
                        {
                            Vector3D tiltAxis = Vector3D.CrossProduct(new Vector3D(0.0, 0.0, 1.0), this.NVector);
                            double tiltAngle = System.Math.Acos(Vector3D.DotProduct(new Vector3D(0.0, 0.0, 1.0), this.NVector));
                            double[,] rotationMatrix = new double[3, 3];
                            MyFunctions.ReturnRoationMatrix(tiltAxis, tiltAngle, ref rotationMatrix);
                            double x = rotationMatrix[0, 0] * tempXyz.X + rotationMatrix[0, 1] * tempXyz.Y + rotationMatrix[0, 2] * tempXyz.Z;
                            double y = rotationMatrix[1, 0] * tempXyz.X + rotationMatrix[1, 1] * tempXyz.Y + rotationMatrix[1, 2] * tempXyz.Z;
                            double z = rotationMatrix[2, 0] * tempXyz.X + rotationMatrix[2, 1] * tempXyz.Y + rotationMatrix[2, 2] * tempXyz.Z;
                            tempXyz = new Point3D(x + this.pointCs[i].X, y + this.pointCs[i].Y, z + this.pointCs[i].Z);
                        } else
                        {
                            tempXyz = new Point3D(tempXyz.X + this.pointCs[i].X, tempXyz.Y + this.pointCs[i].Y, tempXyz.Z + this.pointCs[i].Z);
                        }
                        ring.Add(tempXyz);
                        ringTexture.Add(new Point(1.0, 0.0));
                        // The radial directions of the first ring become the starting normals for
                        // every ring.
                        if (i == 0)
                        {
                            Vector3D radial = Point3D.Subtract(tempXyz, this.pointCs[i]);
                            radial.Normalize();
                            vector3DCollection.Add(radial);
                        }
                    }
                    // Repeating the first point closes the ring, so 36 segments give 37 points per
                    // ring.
                    ring.Add(ring.First<Point3D>());
                    ringTexture.Add(new Point(1.0, 0.0));
                    this.sections.Add(ring);
                    this.textureCoordinates.Add(ringTexture);
                }
                for (int k = 0; k < (MeshReducer3D.ThetaDiv * this.ThetaDivFactor).ToInt32(); k++)
                {
                    // This is the slant line from the first ring to the last at the same angular
                    // position.
                    Vector3D vector3D4 = Point3D.Subtract(this.sections[2][k], this.sections[0][k]);
                    vector3D4.Normalize();
                    Vector3D pointB = Vector3D.CrossProduct(vector3DCollection[k], vector3D4);

                    double b1 = System.Math.Acos(Vector3D.DotProduct(vector3DCollection[k], vector3D4));
                    // The angle between the radial normal and the slant, minus a right angle, is
                    // the turn that takes the normal to perpendicular with the slant. For a
                    // cylinder the dot is 0, so b1 is 0.
                    b1 -= System.Math.PI / 2.0;
                    double[,] rotationMatrix2 = new double[3, 3];
                    MyFunctions.ReturnRoationMatrix(pointB, b1, ref rotationMatrix2);
                    double num11 = rotationMatrix2[0, 0] * vector3DCollection[k].X + rotationMatrix2[0, 1] * vector3DCollection[k].Y + rotationMatrix2[0, 2] * vector3DCollection[k].Z;
                    double num12 = rotationMatrix2[1, 0] * vector3DCollection[k].X + rotationMatrix2[1, 1] * vector3DCollection[k].Y + rotationMatrix2[1, 2] * vector3DCollection[k].Z;
                    double num13 = rotationMatrix2[2, 0] * vector3DCollection[k].X + rotationMatrix2[2, 1] * vector3DCollection[k].Y + rotationMatrix2[2, 2] * vector3DCollection[k].Z;
                    vector3DCollection[k] = new Vector3D(num11, num12, num13);
                }

                for (int k = 0; k < this.sections.Count; k++)
                {
                    // The same collection instance is added once per section, so all three rings
                    // share one set of normals.
                    this.normals.Add(vector3DCollection);
                }

            }
            OnGeometryChanged();
        }
        protected override MeshGeometry3D Tessellate()
        {
            // With a zero diameter no mesh is produced. GetWires then also returns null.
            if(Diameter1 == 0 || Diameter2 == 0)
            {
                return null;
            }
            if (this.isEccentric)
            {
                var meshBuilder = new MeshBuilder(false, false, false);

                meshBuilder.AddLoftedGeometry(this.sections, this.normals, this.textureCoordinates);

                return meshBuilder.ToMesh(false);
            }
            else
            {
                var meshBuilder = new MeshBuilder(false, false, false );
                // The cone runs along NVector for the full Point1–Point2 distance, with NVector
                // flipped when needed so that it points from Point1 toward Point2.
                Vector3D coneDirection = Vector3D.DotProduct(Point3D.Subtract(Point2, Point1), NVector) < 0 ? -NVector : NVector;
                // Uses the height cached by Create, so it is 0 until Create has run. Both end caps
                // are left open.
                meshBuilder.AddCone(Point1, coneDirection, Diameter1 / 2, Diameter2 / 2, height, false, false,
                (MeshReducer3D.ThetaDiv * ThetaDivFactor).ToInt32());
                return meshBuilder.ToMesh(false);
            }
        }
        /// <summary>
        /// Builds a fresh mesh on each call, using the same path as the element's own tessellation.
        /// </summary>
        public MeshGeometry3D GetWires()
        {
            return this.Tessellate();
        }

       
    }
}
