/*
 * Models a straight beam for a HelixToolkit WPF scene as a mesh, with a text label only when built
 * by the first constructor. That constructor takes explicit end points, section sizes and a name,
 * while the second fits a square-section beam to a cloud of points. IsValid and IsSelected drive
 * the mesh's visibility and fill, so they depend on V3D, which both constructors set. Selection
 * and default colours are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.Windows.Media;

namespace RalleTro.Tools
{
    public class BEAM_3D
    {
        public static string NorthDir = "-X";
        static Brush sColor = Brushes.Yellow;
        public static Brush DColor = Brushes.Black;
        public static Brush SColor { get => sColor;}
        List<Point3D> Point3Ds;
        public Point3D PT1;
        public Point3D PT2;
        public MeshElement3D V3D { get; set; }
        public TextVisual3D T_V3D { get; set; }
        bool isValid = true;
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                V3D.Visible = isValid;

            }
        }
        bool isSelected = false;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The fill is set on every assignment, so later changes to DColor show up only
                // when selection toggles.
                isSelected = value;
                if (isSelected)
                    V3D.Fill = BEAM_3D.SColor;
                else
                    V3D.Fill = BEAM_3D.DColor;
            }
        }

        public double BOS_EL { get; set; } = 0.0;
        /// <summary>
        /// Adds back the Shift_Y that the point-cloud constructor subtracts when it computes
        /// BOS_EL.
        /// </summary>
        public double BOS_EL9 => BOS_EL + CII_COOR_TBL.Shift_Y;
        /// <summary>
        /// Null for beams built from points, because that constructor never creates a label.
        /// </summary>
        public string Name => T_V3D?.Text;
        public double East1 = 0.0;
        public double North1 = 0.0;
        public double Elev1 = 0.0;
        public double East2 = 0.0;
        public double North2 = 0.0;
        public double Elev2 = 0.0;
        public BEAM_3D(Point3D pT1, Point3D pT2, double wX, double wZ, string name, double east1, double north1, double elev1, double east2, double north2, double elev2)
        {
            PT1 = pT1;
            PT2 = pT2;
            V3D = new MeshBeam3D
            {
                Point1 = PT1,
                Point2 = PT2,
                Width = wX,
                Height = wZ,
                Fill = DColor
            };

            T_V3D = new TextVisual3D()
            {
                Height = (((int)EL_PRITERO.UNIT_L == 0) ? 300 : 12) * EL_PRITERO.GPS,
                Text = name,
                Foreground = new SolidColorBrush(Colors.Black),
            };

            // End points at different Y get a label at the Y midpoint, raised 0.6 of the height in
            // Z and reading along +Y; otherwise the label sits midway, raised in Y and reading
            // along the beam.
            if (pT1.Y != pT2.Y)
            {
                T_V3D.Position = new Point3D(pT1.X, (pT1.Y + pT2.Y) * 0.5, pT1.Z + 0.6 * wZ);
                T_V3D.TextDirection = new Vector3D(0.0, 1.0, 0.0);
                T_V3D.UpDirection = new Vector3D(-1.0, 0.0, 0.0);
            }
            else
            {
                T_V3D.Position = new Point3D((pT1.X + pT2.X) * 0.5, pT1.Y + 0.6 * Math.Max(wX, wZ), (pT1.Z + pT2.Z) * 0.5);
                var dirX = Point3D.Subtract(pT2, pT1);
                dirX.Normalize();
                T_V3D.TextDirection = dirX;

                // For a beam from (0,0,0) to (10,0,0), TextDirection is (1,0,0) and this gives an
                // up direction of (0,0,-1).
                T_V3D.UpDirection = Vector3D.CrossProduct(new Vector3D(0.0, 1.0, 0.0), T_V3D.TextDirection);
                T_V3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }

            East1 = east1;
            North1 = north1;
            Elev1 = elev1;
            East2 = east2;
            North2 = north2;
            Elev2 = elev2;
        }
        public BEAM_3D(List<System.Windows.Media.Media3D.Point3D> _point3Ds, Vector3D v1)
        {
            Point3Ds = _point3Ds;

            // Square section size; 7.874015748031496 equals 200 / 25.4.
            var W = ((EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 7.874015748031496 : 200) * EL_PRITERO.GPS;
            // An empty point list throws here, since LINQ Average needs at least one element.
            var ys = Point3Ds.Select(r => r.Y).ToList();
            var avg = ys.Average();
            var stdev = ys.StandardDeviation();
            // Drops heights beyond one standard deviation; for 0, 0, 0, 10 the 10 is removed and
            // the trimmed mean is 0. Equal heights give a zero deviation and nothing is removed,
            // because both tests are strict.
            ys.RemoveAll(r => r > avg + stdev || r < avg - stdev);
            var Max_Y = ys.Average();
            // With BOS_EL9 = Max_Y - W, the elevation below puts the beam centre half a section
            // below the trimmed mean height.
            BOS_EL = Max_Y - 1 * W - CII_COOR_TBL.Shift_Y;
            double Min_X = 0, Max_X = 0;
            double elev = 0.5 * (BOS_EL9 + Max_Y), zAx = 0;
            // Nearly X-aligned input spans the points' X range at their mean Z. Any other
            // direction spans their Z range at their mean X, which is held in Min_X.
            if (v1.X.Abs() > 0.99)
            {
                
                v1 = new Vector3D(1, 0, 0);
                zAx = Point3Ds.Select(r => r.Z).Average();
                Min_X = Point3Ds.Select(r => r.X).Min();
                PT1 = new Point3D(Min_X, elev, zAx);
                Max_X = Point3Ds.Select(r => r.X).Max();
                PT2 = new Point3D(Max_X, elev, zAx);
            }
            else
            {
                v1 = new Vector3D(0, 0, 1);
                Min_X = Point3Ds.Select(r => r.X).Average();
                zAx = Point3Ds.Select(r => r.Z).Min();
                PT1 = new Point3D(Min_X, elev, zAx);
                zAx = Point3Ds.Select(r => r.Z).Max();
                PT2 = new Point3D(Min_X, elev, zAx);
            }

            V3D = new MeshBeam3D
            {
                Point1 = PT1,
                Point2 = PT2,
                Width = W,
                Height = W,
                Fill = DColor
            };
        }
    }

    public enum TerperatureUnits { F_0, C_1 }
}
