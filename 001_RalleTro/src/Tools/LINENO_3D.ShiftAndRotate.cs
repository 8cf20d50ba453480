/*
 * Builds and positions a 3D text label showing a line number next to a point in the model. The
 * constructor sizes the text from the length unit and EL_PRITERO.GPS and picks a horizontal or
 * vertical layout from vH. Shift and Rotate then move the label and record that they ran. Width,
 * PT1 and PT2 are read from the live TextVisual3D, so they follow every move; static GetDistance
 * and RotatedPoint do point geometry.
 */
using System;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class LINENO_3D
    {
        public int FILE_ID {  get; set; } = -1;
        public TextVisual3D T_V3D;
        public bool IsShifted = false;
        public bool IsRotated = false;
        /// <summary>
        /// Estimates text extent as 0.4 × Height per character: 10 characters at Height 5 give 10/2
        /// × 5 × 0.8 = 20. It reads the displayed text, so a hidden label has Width 0.
        /// </summary>
        public double Width { get => T_V3D.Text.Length / 2f * T_V3D.Height * 0.8; }
        public double Height { get => T_V3D.Height; }
        public Point3D PT1 { get => T_V3D.Position; }
        public Point3D PT2 { get => Point3D.Add(T_V3D.Position, Width * T_V3D.TextDirection); }
        public string Text { get; set; }= "";
        public static Unit_Ls COOR_UNIT_L;
        private bool isVisible = true;
        /// <summary>
        /// Hiding blanks the displayed text instead of removing the visual; Text keeps the string,
        /// so showing the label restores it.
        /// </summary>
        public bool IsVisible 
        { 
            get => isVisible; 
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

        public LINENO_3D(int file_ID, double cOOR_X9, double cOOR_Y9, double cOOR_Z9, Vector3D mainVDir, Vector3D vH, double upperEL9, string lineno)
        {
            FILE_ID = file_ID;
            Vector3D vH1 = new Vector3D(vH.X, vH.Y, vH.Z);
            // Text height is 300 × GPS, or (300/25.4) × GPS ≈ 11.8 × GPS when the unit is inch.
            double f1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch ?  300d / 25.4d : 300d) * EL_PRITERO.GPS;

            T_V3D = new TextVisual3D();
            double lenConv = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1);
            T_V3D.Height = f1;
            T_V3D.Foreground = new SolidColorBrush(Colors.Black);
            T_V3D.Background = new SolidColorBrush(Colors.LightBlue);
            T_V3D.Padding = new Thickness(0);
            Text = lineno;
            T_V3D.Text = Text;
            // A near-horizontal vH puts the label 200 × GPS below upperEL9 (divided by 25.4 for
            // inch), reading along vH flipped to agree with mainVDir; otherwise the text runs
            // straight up the Y axis from the given point.
            if (vH1.Y.Abs() < 0.01)
            {
                double length = 200d / lenConv * EL_PRITERO.GPS;
                if (Vector3D.DotProduct(mainVDir, vH) < 0) vH1.Negate();
                Vector3D vForward = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vH1);
                T_V3D.Position = new Point3D(cOOR_X9,
                                            upperEL9 - length,
                                            cOOR_Z9);
                T_V3D.TextDirection = new Vector3D(vH1.X, 0, vH1.Z);
                T_V3D.UpDirection = vForward;
                T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                Vector3D vForward = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vH1);
                T_V3D.Position = new Point3D(cOOR_X9,
                                            cOOR_Y9,
                                            cOOR_Z9 ); 
                T_V3D.TextDirection = new Vector3D(0, 1, 0);
                T_V3D.UpDirection = -Vector3D.CrossProduct(mainVDir, new Vector3D(0, 1, 0));
                T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        public void Shift()
        {
            // Moves the label back by its own Width along the text direction, so text that began
            // at the point now ends there; each call moves it again regardless of IsShifted.
            Point3D NEW_POS = Point3D.Add(T_V3D.Position, -Width * T_V3D.TextDirection);
            T_V3D.Position = NEW_POS;
            IsShifted = true; 
        }

        public void Rotate()
        {
            // Turns the direction by -90° about the vertical Y axis, mapping (u, v, w) to about
            // (-w, v, u): (1, 0, 0) becomes (0, 0, 1).
            double u = T_V3D.TextDirection.X;
            double v = T_V3D.TextDirection.Y;
            double w = T_V3D.TextDirection.Z;
            double theta = -Math.PI / 2;
            double c = Math.Cos(theta), s = Math.Sin(theta);
            Vector3D result = new Vector3D(u * c + w * s, v, -u * s + w * c);
            result.Normalize();
            T_V3D.TextDirection = result;

            u = T_V3D.UpDirection.X;
            v = T_V3D.UpDirection.Y;
            w = T_V3D.UpDirection.Z;
            theta = -Math.PI / 2;
            c = Math.Cos(theta); s = Math.Sin(theta);
            result = new Vector3D(u * c + w * s, v, -u * s + w * c);
            result.Normalize();
            T_V3D.UpDirection = result;

            T_V3D.Position = Point3D.Add(T_V3D.Position, 0.5 * Height * T_V3D.TextDirection + 0.5 * Height * T_V3D.UpDirection);
            IsRotated = true;
        }

        /// <summary>
        /// Returns the distance from pT1 to the line through pT2 and pT3 as cross-product area over
        /// base length: for pT1 (0,0,0), pT2 (1,1,0) and pT3 (-1,1,0) it is 2 / 2 = 1. pT2 and pT3
        /// must differ, or the divisor is zero.
        /// </summary>
        public static double GetDistance(Point3D pT1, Point3D pT2, Point3D pT3)
        {
            Vector3D v1 = new Vector3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);
            Vector3D v2 = new Vector3D(pT3.X - pT1.X, pT3.Y - pT1.Y, pT3.Z - pT1.Z);
            double dist = Vector3D.CrossProduct(v1, v2).Length / Point3D.Subtract(pT2, pT3).Length;
            return dist; 
        }
        /// <summary>
        /// Turns pT2 by +90° about the vertical axis through pT1, the opposite sense to Rotate:
        /// with pT1 at the origin, (1, 0, 0) maps to (0, 0, -1).
        /// </summary>
        public static Point3D RotatedPoint(Point3D pT1, Point3D pT2)
        {
            Point3D vPT = new Point3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);
            double u = vPT.X;
            double v = vPT.Y;
            double w = vPT.Z;
            double theta = Math.PI / 2;
            double c = Math.Cos(theta), s = Math.Sin(theta);
            vPT = new Point3D(pT1.X + u * c + w * s, pT1.Y + v, pT1.Z - u * s + w * c); 
            return vPT;
        }
    }
}
