// Stand-in for HelixToolkit.Wpf written for this project: builds the triangle meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>The faces of a box.</summary>
    [Flags]
    public enum BoxFaces { Top = 1, Bottom = 2, Left = 4, Right = 8, Front = 16, Back = 32, All = 63 }

    /// <summary>Collects positions and triangle indices; normals (area-weighted per vertex) when asked.</summary>
    public class MeshBuilder
    {
        private readonly bool generateNormals, generateTextureCoordinates;

        /// <summary>
        /// These collections are private in this stub. The library's MeshBuilder exposes Positions,
        /// TriangleIndices, Normals and TextureCoordinates as public collections that callers can
        /// read.
        /// </summary>
        private Point3DCollection Positions { get; } = new Point3DCollection();
        private Int32Collection TriangleIndices { get; } = new Int32Collection();
        private PointCollection TextureCoordinates { get; } = new PointCollection();

        public MeshBuilder() : this(true, true) { }
        public MeshBuilder(bool generateNormals, bool generateTextureCoordinates, bool tangents = false)
        {
            this.generateNormals = generateNormals;
            this.generateTextureCoordinates = generateTextureCoordinates;
        }

        /// <summary>Points of a unit circle in the XY plane; closed repeats the first point at the end.</summary>
        public static IList<Point> GetCircle(int thetaDiv, bool closed = false)
        {
            var list = new List<Point>();
            for (int i = 0; i < thetaDiv; i++)
            {
                double a = 2 * Math.PI * i / thetaDiv;
                list.Add(new Point(Math.Cos(a), Math.Sin(a)));
            }
            if (closed && thetaDiv > 0) list.Add(list[0]);
            return list;
        }

        private int Add(Point3D p, double u = 0, double v = 0)
        {
            Positions.Add(p);
            if (generateTextureCoordinates) TextureCoordinates.Add(new Point(u, v));
            return Positions.Count - 1;
        }

        private void Tri(int a, int b, int c) { TriangleIndices.Add(a); TriangleIndices.Add(b); TriangleIndices.Add(c); }

        public void AddTriangle(Point3D p0, Point3D p1, Point3D p2) => Tri(Add(p0, 0, 1), Add(p1, 1, 1), Add(p2, 0, 0));

        public void AddQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            int i0 = Add(p0, 0, 1), i1 = Add(p1, 1, 1), i2 = Add(p2, 1, 0), i3 = Add(p3, 0, 0);
            Tri(i0, i1, i2);
            Tri(i2, i3, i0);
        }

        /// <summary>Adds a planar polygon (convex or not), triangulated by ear clipping.</summary>
        public void AddPolygon(IList<Point3D> points)
        {
            int n = points.Count;
            if (n < 3) return;
            // The polygon normal (Newell) and a 2D frame in its plane.
            var nrm = new Vector3D();
            for (int i = 0; i < n; i++)
            {
                Point3D a = points[i], b = points[(i + 1) % n];
                nrm += new Vector3D((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (nrm.LengthSquared == 0) return;
            nrm.Normalize();
            Vector3D u = FindPerpendicular(nrm), v = Vector3D.CrossProduct(nrm, u);
            var p2 = points.Select(p => new Point(Vector3D.DotProduct(p - points[0], u), Vector3D.DotProduct(p - points[0], v))).ToList();
            int first = Positions.Count;
            for (int i = 0; i < n; i++) Add(points[i], p2[i].X, p2[i].Y);
            var idx = Enumerable.Range(0, n).ToList();
            int guard = 0;
            while (idx.Count > 3 && guard++ < n * n)
            {
                bool clipped = false;
                for (int k = 0; k < idx.Count; k++)
                {
                    int a = idx[(k + idx.Count - 1) % idx.Count], b = idx[k], c = idx[(k + 1) % idx.Count];
                    if (Cross(p2[a], p2[b], p2[c]) <= 0) continue; // reflex or flat corner
                    bool inside = false;
                    foreach (int j in idx)
                        if (j != a && j != b && j != c && Cross(p2[a], p2[b], p2[j]) >= 0 && Cross(p2[b], p2[c], p2[j]) >= 0 && Cross(p2[c], p2[a], p2[j]) >= 0) { inside = true; break; }
                    if (inside) continue;
                    Tri(first + a, first + b, first + c);
                    idx.RemoveAt(k);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            // What remains (a last triangle, or a degenerate rest) is closed as a fan.
            for (int k = 1; k + 1 < idx.Count; k++) Tri(first + idx[0], first + idx[k], first + idx[k + 1]);
        }

        private static double Cross(Point a, Point b, Point c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

        private static Vector3D FindPerpendicular(Vector3D n)
        {
            var u = Vector3D.CrossProduct(n, Math.Abs(n.X) < 0.9 ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0));
            u.Normalize();
            return u;
        }

        /// <summary>Adds a box centred at center with axes x, y and x × y.</summary>
        public void AddBox(Point3D center, Vector3D x, Vector3D y, double xlength, double ylength, double zlength, BoxFaces faces = BoxFaces.All)
        {
            x.Normalize(); y.Normalize();
            var z = Vector3D.CrossProduct(x, y);
            void Face(BoxFaces f, Vector3D n, Vector3D a, Vector3D b, double d, double la, double lb)
            {
                if ((faces & f) == 0) return;
                var c = center + n * (d / 2);
                a *= la / 2; b *= lb / 2;
                AddQuad(c - a - b, c + a - b, c + a + b, c - a + b);
            }
            Face(BoxFaces.Front, x, y, z, xlength, ylength, zlength);
            Face(BoxFaces.Back, -x, -y, z, xlength, ylength, zlength);
            Face(BoxFaces.Right, y, -x, z, ylength, xlength, zlength);
            Face(BoxFaces.Left, -y, x, z, ylength, xlength, zlength);
            Face(BoxFaces.Top, z, x, y, zlength, xlength, ylength);
            Face(BoxFaces.Bottom, -z, -x, y, zlength, xlength, ylength);
        }

        public void AddBox(Point3D center, double xlength, double ylength, double zlength) =>
            AddBox(center, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), xlength, ylength, zlength);

        /// <summary>Adds a truncated cone (frustum) from origin along direction.</summary>
        public void AddCone(Point3D origin, Vector3D direction, double baseRadius, double topRadius, double height, bool baseCap, bool topCap, int thetaDiv)
        {
            if (direction.LengthSquared == 0 || thetaDiv < 3) return;
            direction.Normalize();
            var top = origin + direction * height;
            var rb = Ring(origin, direction, baseRadius, thetaDiv);
            var rt = Ring(top, direction, topRadius, thetaDiv);
            AddSide(rb, rt, 0);
            if (baseCap) AddCap(origin, rb, true);
            if (topCap) AddCap(top, rt, false);
        }

        public void AddCylinder(Point3D p1, Point3D p2, double diameter, int thetaDiv = 32, bool cap1 = true, bool cap2 = true)
        {
            var d = p2 - p1;
            AddCone(p1, d, diameter / 2, diameter / 2, d.Length, cap1, cap2, thetaDiv);
        }

        /// <summary>Adds a pipe: outer and inner walls and the two annular ends.</summary>
        public void AddPipe(Point3D point1, Point3D point2, double innerDiameter, double diameter, int thetaDiv)
        {
            var dir = point2 - point1;
            if (dir.LengthSquared == 0 || thetaDiv < 3) return;
            dir.Normalize();
            var o1 = Ring(point1, dir, diameter / 2, thetaDiv);
            var o2 = Ring(point2, dir, diameter / 2, thetaDiv);
            AddSide(o1, o2, 0);
            if (innerDiameter > 0)
            {
                var i1 = Ring(point1, dir, innerDiameter / 2, thetaDiv);
                var i2 = Ring(point2, dir, innerDiameter / 2, thetaDiv);
                AddSide(i2, i1, 0);
                AddSide(i1, o1, 0); // end at point1
                AddSide(o2, i2, 0); // end at point2
            }
            else
            {
                AddCap(point1, o1, true);
                AddCap(point2, o2, false);
            }
        }

        /// <summary>Adds a tube of circular section along path.</summary>
        public void AddTube(IList<Point3D> path, double diameter, int thetaDiv, bool isTubeClosed, bool frontCap = false, bool backCap = false)
        {
            int n = path.Count;
            if (n < 2 || thetaDiv < 3) return;
            var rings = new List<IList<Point3D>>();
            Vector3D prevU = new Vector3D();
            for (int i = 0; i < n; i++)
            {
                // Tangent: mean of the adjacent segment directions (wrapping if closed).
                Vector3D t = new Vector3D();
                if (i > 0 || isTubeClosed) { var d = path[i] - path[(i - 1 + n) % n]; if (d.LengthSquared > 0) { d.Normalize(); t += d; } }
                if (i < n - 1 || isTubeClosed) { var d = path[(i + 1) % n] - path[i]; if (d.LengthSquared > 0) { d.Normalize(); t += d; } }
                if (t.LengthSquared == 0) t = rings.Count > 0 ? prevU : new Vector3D(0, 0, 1);
                t.Normalize();
                // The section frame is carried along the path so the rings do not twist.
                Vector3D u = i == 0 ? FindPerpendicular(t) : prevU - t * Vector3D.DotProduct(prevU, t);
                if (u.LengthSquared < 1e-12) u = FindPerpendicular(t);
                u.Normalize();
                prevU = u;
                rings.Add(Ring(path[i], t, diameter / 2, thetaDiv, u));
            }
            if (isTubeClosed) rings.Add(rings[0]);
            for (int i = 0; i + 1 < rings.Count; i++) AddSide(rings[i], rings[i + 1], (double)i / (rings.Count - 1));
            if (frontCap && !isTubeClosed) AddCap(path[0], rings[0], true);
            if (backCap && !isTubeClosed) AddCap(path[n - 1], rings[rings.Count - 1], false);
        }

        public void AddSphere(Point3D center, double radius, int thetaDiv = 20, int phiDiv = 10)
        {
            int first = Positions.Count;
            for (int i = 0; i <= phiDiv; i++)
            {
                double phi = Math.PI * i / phiDiv;
                for (int j = 0; j <= thetaDiv; j++)
                {
                    double th = 2 * Math.PI * j / thetaDiv;
                    Add(center + radius * new Vector3D(Math.Sin(phi) * Math.Cos(th), Math.Sin(phi) * Math.Sin(th), Math.Cos(phi)), (double)j / thetaDiv, (double)i / phiDiv);
                }
            }
            for (int i = 0; i < phiDiv; i++)
                for (int j = 0; j < thetaDiv; j++)
                {
                    int a = first + i * (thetaDiv + 1) + j, b = a + thetaDiv + 1;
                    if (i > 0) Tri(a, b, a + 1);
                    if (i < phiDiv - 1) Tri(a + 1, b, b + 1);
                }
        }

        /// <summary>Joins consecutive sections point by point (sections of equal length).</summary>
        public void AddLoftedGeometry(IList<IList<Point3D>> positions, IList<IList<Vector3D>> normals, IList<IList<Point>> textureCoordinates)
        {
            // Only positions are used here, and the normals and textureCoordinates arguments are
            // ignored, unlike the library, which applies them to the lofted mesh.
            for (int i = 0; i + 1 < positions.Count; i++) AddSide(positions[i], positions[i + 1], (double)i / (positions.Count - 1));
        }

        private static IList<Point3D> Ring(Point3D c, Vector3D axis, double r, int thetaDiv, Vector3D? u0 = null)
        {
            Vector3D u = u0 ?? FindPerpendicular(axis), v = Vector3D.CrossProduct(axis, u);
            v.Normalize();
            var ring = new List<Point3D>();
            foreach (var p in GetCircle(thetaDiv, true)) ring.Add(c + r * (p.X * u + p.Y * v));
            return ring;
        }

        /// <summary>Quads between two rings of the same count (open strips; closed rings repeat their first point).</summary>
        private void AddSide(IList<Point3D> a, IList<Point3D> b, double v)
        {
            int n = Math.Min(a.Count, b.Count), first = Positions.Count;
            for (int j = 0; j < n; j++) { Add(a[j], (double)j / Math.Max(1, n - 1), v); Add(b[j], (double)j / Math.Max(1, n - 1), v); }
            for (int j = 0; j + 1 < n; j++)
            {
                int a0 = first + 2 * j, b0 = a0 + 1, a1 = a0 + 2, b1 = a0 + 3;
                Tri(a0, a1, b1);
                Tri(b1, b0, a0);
            }
        }

        /// <summary>A disc closing a ring; facing against the ring's winding axis when reversed.</summary>
        private void AddCap(Point3D c, IList<Point3D> ring, bool reversed)
        {
            int ic = Add(c, 0.5, 0.5), first = Positions.Count;
            foreach (var p in ring) Add(p);
            for (int j = 0; j + 1 < ring.Count; j++)
                if (reversed) Tri(ic, first + j + 1, first + j); else Tri(ic, first + j, first + j + 1);
        }

        public MeshGeometry3D ToMesh(bool freeze = false)
        {
            var mesh = new MeshGeometry3D { Positions = Positions.Clone(), TriangleIndices = TriangleIndices.Clone() };
            if (generateTextureCoordinates && TextureCoordinates.Count == Positions.Count) mesh.TextureCoordinates = TextureCoordinates.Clone();
            // Normals are made only here, at the end, by summing the cross products of the
            // triangles that share each vertex (area-weighted) and normalizing. The library's
            // MeshBuilder adds normals as each primitive is added.
            if (generateNormals)
            {
                var nrm = new Vector3D[Positions.Count];
                for (int i = 0; i + 2 < TriangleIndices.Count; i += 3)
                {
                    int a = TriangleIndices[i], b = TriangleIndices[i + 1], c = TriangleIndices[i + 2];
                    var f = Vector3D.CrossProduct(Positions[b] - Positions[a], Positions[c] - Positions[a]);
                    nrm[a] += f; nrm[b] += f; nrm[c] += f;
                }
                var normals = new Vector3DCollection(nrm.Length);
                foreach (var n in nrm) { var m = n; if (m.LengthSquared > 0) m.Normalize(); normals.Add(m); }
                mesh.Normals = normals;
            }
            if (freeze) mesh.Freeze();
            return mesh;
        }
    }
}
