using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// Axis-aligned volume box in model coordinates (X, Y up, Z). EAST/NORTH/EL read the same box in
    /// plant coordinates, turned by NorthDir the way the PCF writer does: "-X" gives east -Z and
    /// north -X, "-Z" gives east X and north -Z ("+X" and "+Z" likewise); EL is Y.
    /// </summary>
    public class VBOX
    {
        public string NorthDir { get; set; } = "-X";

        public double X1 { get; set; }
        public double X2 { get; set; }
        public double Y1 { get; set; }
        public double Y2 { get; set; }
        public double Z1 { get; set; }
        public double Z2 { get; set; }

        /// <summary>
        /// The file and element the box was made for (boxes of a model), 0 when not made for one.
        /// </summary>
        public int F_ID { get; set; }
        public int EL_ID { get; set; }
        public int EL_TO { get; set; }
        public double PSIZE_INCH { get; set; }

        // The two points the box was made from (segment ends); the corners when made from extents.
        private double ax, ay, az, bx, by, bz;
        private bool hasPoints;

        public VBOX(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            SetExtents(x1, x2, y1, y2, z1, z2);
        }

        /// <summary>
        /// Box from plant extents: east, north and elevation ranges.
        /// </summary>
        public VBOX(string northDir, double east1, double east2, double north1, double north2, double eL1, double eL2)
        {
            NorthDir = northDir;
            double xa, xb, za, zb;
            ToModel(northDir, east1, north1, out xa, out za);
            ToModel(northDir, east2, north2, out xb, out zb);
            SetExtents(xa, xb, eL1, eL2, za, zb);
        }

        /// <summary>
        /// Box spanning two model points.
        /// </summary>
        public VBOX(string northDir, Point3D pointA, Point3D pointB)
        {
            NorthDir = northDir;
            SetExtents(pointA.X, pointB.X, pointA.Y, pointB.Y, pointA.Z, pointB.Z);
            SetPoints(pointA, pointB);
        }

        /// <summary>
        /// Box of one element from pointA to pointB with outside diameter oD: the segment's extents
        /// widened by half the diameter on every side.
        /// </summary>
        public VBOX(string northDir, int fILE_ID, int eL_ID, double pSIZE_INCH, Point3D pointA, Point3D pointB, double oD, int eL_TO)
            : this(northDir, pointA, pointB)
        {
            F_ID = fILE_ID;
            EL_ID = eL_ID;
            EL_TO = eL_TO;
            PSIZE_INCH = pSIZE_INCH;
            Inflate(0.5 * oD, 0.5 * oD);
        }

        /// <summary>
        /// Box of a segment from pointA to pointB of diameter oD (north taken as "-X").
        /// </summary>
        public VBOX(Point3D pointA, Point3D pointB, double oD)
            : this("-X", pointA, pointB)
        {
            Inflate(0.5 * oD, 0.5 * oD);
        }

        /// <summary>
        /// Box of a member from pointA to pointB, widened by offL1 across (X and Z) and offL2 up and
        /// down (Y). With keepEnds, CoordPointA/B stay the member's ends; else they are the corners.
        /// </summary>
        public VBOX(string northDir, bool keepEnds, Point3D pointA, Point3D pointB, double offL1, double offL2)
            : this(northDir, pointA, pointB)
        {
            Inflate(offL1, offL2);
            if (!keepEnds) hasPoints = false;
        }

        public double EAST1 => Math.Min(East(X1, Z1), East(X2, Z2));
        public double EAST2 => Math.Max(East(X1, Z1), East(X2, Z2));
        public double NORTH1 => Math.Min(North(X1, Z1), North(X2, Z2));
        public double NORTH2 => Math.Max(North(X1, Z1), North(X2, Z2));
        public double EL1 => Y1;
        public double EL2 => Y2;

        public double Volumn => (X2 - X1) * (Y2 - Y1) * (Z2 - Z1);

        public Point3D CoordPointA => hasPoints ? new Point3D(ax, ay, az) : new Point3D(X1, Y1, Z1);
        public Point3D CoordPointB => hasPoints ? new Point3D(bx, by, bz) : new Point3D(X2, Y2, Z2);

        /// <summary>
        /// True when the point lies inside the box or on its faces.
        /// </summary>
        public bool IsIncludes(Point3D point)
        {
            return point.X >= X1 && point.X <= X2 && point.Y >= Y1 && point.Y <= Y2 && point.Z >= Z1 && point.Z <= Z2;
        }

        /// <summary>
        /// Volume shared with another box, 0 when they do not overlap.
        /// </summary>
        public double GetOverWrappedVolWith(VBOX other)
        {
            if (other == null) return 0;
            double dx = Math.Min(X2, other.X2) - Math.Max(X1, other.X1);
            double dy = Math.Min(Y2, other.Y2) - Math.Max(Y1, other.Y1);
            double dz = Math.Min(Z2, other.Z2) - Math.Max(Z1, other.Z1);
            if (dx <= 0 || dy <= 0 || dz <= 0) return 0;
            return dx * dy * dz;
        }

        /// <summary>
        /// The element IDs of the boxes that share volume with this box; with isExtendedVBox the box
        /// is first widened by 3000 mm (3000/25.4 in) on every side.
        /// </summary>
        public List<int> GetOverwrappedELIDs(List<VBOX> vBoxes, bool isExtendedVBox)
        {
            var box = this;
            if (isExtendedVBox)
            {
                double ext = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 3000 / 25.4 : 3000;
                box = new VBOX(X1 - ext, Y1 - ext, Z1 - ext, X2 + ext, Y2 + ext, Z2 + ext) { NorthDir = NorthDir };
            }
            return vBoxes.Where(r => box.GetOverWrappedVolWith(r) > 0).Select(r => r.EL_ID).ToList();
        }

        /// <summary>
        /// Takes the extents of another box.
        /// </summary>
        public void Update(VBOX other)
        {
            if (other == null) return;
            NorthDir = other.NorthDir;
            SetExtents(other.X1, other.X2, other.Y1, other.Y2, other.Z1, other.Z2);
        }

        /// <summary>
        /// Becomes the box around all boxes of the list; an empty list leaves the box as it is.
        /// </summary>
        public void Update(List<VBOX> vBoxes)
        {
            if (vBoxes == null || vBoxes.Count == 0) return;
            SetExtents(vBoxes.Min(r => r.X1), vBoxes.Max(r => r.X2), vBoxes.Min(r => r.Y1), vBoxes.Max(r => r.Y2), vBoxes.Min(r => r.Z1), vBoxes.Max(r => r.Z2));
        }

        /// <summary>
        /// Share of the volume of vBoxes1 that the boxes of vBoxes2 overlap, in percent (0 when
        /// vBoxes1 has no volume). Overlaps of several pairs add up; with bTrim the sum stops at 100.
        /// </summary>
        public static double GetOverWrappedVolPercentage(List<VBOX> vBoxes1, List<VBOX> vBoxes2, bool bTrim = true)
        {
            if (vBoxes1 == null || vBoxes2 == null) return 0;
            double vol = vBoxes1.Sum(r => r.Volumn);
            if (vol <= 0) return 0;
            double shared = 0;
            foreach (var b1 in vBoxes1)
                foreach (var b2 in vBoxes2)
                    shared += b1.GetOverWrappedVolWith(b2);
            double pct = shared / vol * 100;
            return bTrim ? Math.Min(100, pct) : pct;
        }

        public static double DistancePointToSegment(Point3D point, Point3D pointA, Point3D pointB)
        {
            return MyFunctions.DistancePointToSegment(point, pointA, pointB);
        }

        private void SetExtents(double xa, double xb, double ya, double yb, double za, double zb)
        {
            X1 = Math.Min(xa, xb); X2 = Math.Max(xa, xb);
            Y1 = Math.Min(ya, yb); Y2 = Math.Max(ya, yb);
            Z1 = Math.Min(za, zb); Z2 = Math.Max(za, zb);
        }

        private void SetPoints(Point3D pointA, Point3D pointB)
        {
            ax = pointA.X; ay = pointA.Y; az = pointA.Z;
            bx = pointB.X; by = pointB.Y; bz = pointB.Z;
            hasPoints = true;
        }

        private void Inflate(double across, double upDown)
        {
            X1 -= across; X2 += across;
            Z1 -= across; Z2 += across;
            Y1 -= upDown; Y2 += upDown;
        }

        private double East(double x, double z)
        {
            switch (NorthDir)
            {
                case "-X": return -z;
                case "+X": return z;
                case "+Z": return -x;
                default: return x;
            }
        }

        private double North(double x, double z)
        {
            switch (NorthDir)
            {
                case "-X": return -x;
                case "+X": return x;
                case "+Z": return z;
                default: return -z;
            }
        }

        private static void ToModel(string northDir, double east, double north, out double x, out double z)
        {
            switch (northDir)
            {
                case "-X": x = -north; z = -east; break;
                case "+X": x = north; z = east; break;
                case "+Z": x = -east; z = north; break;
                default: x = east; z = -north; break;
            }
        }
    }
}
