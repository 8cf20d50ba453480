/*
 * Builds and places a 3D text label that shows a line number beside a pipe, using a HelixToolkit
 * TextVisual3D. The constructor picks the placement from the pipe's horizontal vector. When its Y
 * part is near zero, the label sits 200 length units (200/25.4 in inch) below upperEL9 and reads
 * along that vector; otherwise it sits at the given point and reads along +Y. Shift and Rotate
 * move the label afterwards, using a Width estimated from text length and height, and flag what
 * they did. GetDistance and RotatedPoint are standalone geometry helpers.
 */
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class LINENO_3D
    {
        public int FILE_ID { get; set; } = -1;
        public string Text { get; set; } = "";

        public TextVisual3D T_V3D;
        public static Unit_Ls COOR_UNIT_L;

        public bool IsShifted = false;
        public bool IsRotated = false;

        private bool isVisible = true;
        /// <summary>
        /// Estimated, not measured: half a height per character times 0.8, e.g. 10 characters at
        /// height 300 give 5 * 300 * 0.8 = 1200.
        /// </summary>
        public double Width
        {
            get
            { return (T_V3D.Text.Length / 2.0) * T_V3D.Height * 0.8; }
        }
        public double Height
        {
            get
            {return T_V3D.Height;}
        }
        public Point3D PT1
        {
            get { return T_V3D.Position; }
        }
        /// <summary>
        /// PT2 is Width times TextDirection from PT1, so its distance from PT1 equals Width only
        /// when TextDirection has unit length.
        /// </summary>
        public Point3D PT2
        {
            get { return Point3D.Add(T_V3D.Position, Width * T_V3D.TextDirection); }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            // Hiding blanks the drawn text rather than removing the visual, and showing restores
            // it from Text. Because Width reads T_V3D.Text, a hidden label has Width 0 and PT2
            // equals PT1.
            set
            {
                isVisible = value;
                if (isVisible)
                {
                    T_V3D.Text = Text;
                }
                else
                {
                    T_V3D.Text = "";
                }
            }
        }

        public LINENO_3D(
            int file_ID, double cOOR_X9, double cOOR_Y9, double cOOR_Z9,
            System.Windows.Media.Media3D.Vector3D mainVDir, System.Windows.Media.Media3D.Vector3D vH, 
            double upperEL9, string lineno)
        {
            FILE_ID = file_ID;

            var vH2 = new System.Windows.Media.Media3D.Vector3D(vH.X, vH.Y, vH.Z);
            // Example: GPS 1 in inch units gives 300 / 25.4, about 11.8.
            double H = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 300 / 25.4 : 300) * EL_PRITERO.GPS;

            T_V3D = new TextVisual3D();
            double uCF = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;
            T_V3D.Height = H;
            T_V3D.Foreground = new SolidColorBrush(Colors.Black);
            T_V3D.Background = new SolidColorBrush(Colors.LightBlue);
            T_V3D.Padding = new Thickness(0);
            Text = lineno;
            T_V3D.Text = this.Text;

            // vH2 is flipped when it points against mainVDir, so labels on such pipes read the
            // same way as the main direction.
            if (vH2.Y.Abs() < 0.01)
            {
                //z align oblique or vertical pipes            
                if (Vector3D.DotProduct(mainVDir, vH) < 0)
                    vH2.Negate();

                // Y crossed with (x, y, z) is (z, 0, -x), so TextDirection and UpDirection both
                // lie in the XZ plane and the label lies flat.
                var vVec = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vH2);

                T_V3D.Position = new System.Windows.Media.Media3D.Point3D(cOOR_X9, upperEL9 - 200 / uCF * EL_PRITERO.GPS, cOOR_Z9);
                //innitial sign is +Y

                T_V3D.TextDirection = new System.Windows.Media.Media3D.Vector3D(vH2.X, 0, vH2.Z);
                T_V3D.UpDirection = vVec;
                T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                //if vH is z align, no solution
                var vVec2 = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vH2);
                T_V3D.Position = new System.Windows.Media.Media3D.Point3D(cOOR_X9, cOOR_Y9, cOOR_Z9);
                //innitial sign is +Y

                T_V3D.TextDirection = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
                // The up direction is perpendicular to both Y and mainVDir, so the label stands
                // upright beside the pipe with its text running along +Y.
                T_V3D.UpDirection = -Vector3D.CrossProduct(mainVDir, new Vector3D(0, 1, 0));
                T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        public void Shift()
        {
            // Moves the label back by its own Width, so it now ends where it used to start. A
            // second call moves it again; IsShifted only records that a shift happened.
            var pTS = Point3D.Add(T_V3D.Position, -Width * T_V3D.TextDirection);
            //(B)
            T_V3D.Position = pTS;
            IsShifted = true;
        }

        public void Rotate()
        {
            #region rotated default

            //*          readDir
            //*              ^
            //*              |
            //*              |
            //*     /= = = = ______________
            //*    /                       |
            //*   /                        |
            //*-----(0,+Y,0)-------(B)-----> offsetDir
            //*   \                        |
            //*    \= = = = ________________| 
            //*            upDir
            //* both y=0 plane
            //*
            //* -----> 오른손좌표계 Right-hand.
            //* center (0,0,0) (B)
            #endregion rotated default

            double x = T_V3D.TextDirection.X;
            double y = T_V3D.TextDirection.Y;
            double z = T_V3D.TextDirection.Z;

            double angle = -(Math.PI / 2);//clock wise, based on picture, right-hand coordinate
            double cosA = Math.Cos(angle);
            double sinA = Math.Sin(angle);

            // A quarter turn about the Y axis takes (x, y, z) to about (-z, y, x), e.g. a
            // TextDirection of +X becomes +Z.
            var rotated = new Vector3D(x * cosA + z * sinA, y, -x * sinA + z * cosA);
            rotated.Normalize();
            T_V3D.TextDirection = rotated;

            //==========================================
            x = T_V3D.UpDirection.X;
            y = T_V3D.UpDirection.Y;
            z = T_V3D.UpDirection.Z;

            angle = -(Math.PI / 2);//clock wise, based on picture, right-hand coordinate
            cosA = Math.Cos(angle);
            sinA = Math.Sin(angle);

            // UpDirection gets the same quarter turn, so the angle between the two directions is
            // kept.
            rotated = new Vector3D(x * cosA + z * sinA, y, -x * sinA + z * cosA);
            rotated.Normalize();
            T_V3D.UpDirection = rotated;

            // Example: at Height 300 the label moves 150 along each of the new directions.
            T_V3D.Position = Point3D.Add(T_V3D.Position, 0.5 * Height * T_V3D.TextDirection + 0.5 * Height * T_V3D.UpDirection);

            IsRotated = true;
        }

        /// <summary>
        /// Gives the distance from pT1 to the line through pT2 and pT3: the cross product's length
        /// is twice the triangle's area, divided by the base. Example: pT1 at the origin, pT2
        /// (1,1,0) and pT3 (-1,1,0) give 2 / 2 = 1. Equal pT2 and pT3 give 0 / 0, which is NaN.
        /// </summary>
        public static double GetDistance(Point3D pT1, Point3D pT2, Point3D pT3)
        {
            var v1 = new Vector3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);
            var v2 = new Vector3D(pT3.X - pT1.X, pT3.Y - pT1.Y, pT3.Z - pT1.Z);

            double sd = Vector3D.CrossProduct(v1, v2).Length / Point3D.Subtract(pT2, pT3).Length;

            return sd;
        }

        /// <summary>
        /// Turns pT2 a quarter turn about the Y axis through pT1, the opposite way to Rotate: the
        /// offset (x, y, z) becomes about (z, y, -x). Example: pT1 at the origin and pT2 (1,0,0)
        /// give (0,0,-1).
        /// </summary>
        public static Point3D RotatedPoint(Point3D pT1, Point3D pT2)
        {
            var pT = new Point3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);

            double x = pT.X;
            double y = pT.Y;
            double z = pT.Z;

            double angle = (Math.PI / 2);//counter clock wise, based on picture, right-hand coordinate
            double cosA = Math.Cos(angle);
            double sinA = Math.Sin(angle);

            pT = new Point3D(pT1.X + x * cosA + z * sinA, pT1.Y + y, pT1.Z - x * sinA + z * cosA);

            return pT;
        }
    }
}
