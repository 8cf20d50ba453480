/*
 * Holds one element prepared for 3D plotting: it wraps a CII_EL_TBL row, exposing its ID, segment,
 * sort value and end nodes. Callers set points, diameters, bend radius and angle, flange data,
 * size and rating on it. Get_Bend_R computes a bend's centre, radius and angle from three points.
 */
using System;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class PLOT_EL
    {
        public Vector3D NVector;

        public CII_EL_TBL EL_TBL { set; get; }

        public int FILE_ID { set; get; }
        /// <summary>
        /// These pass-throughs read EL_TBL on every access, so reading them before EL_TBL is set
        /// throws a NullReferenceException.
        /// </summary>
        public int EL_ID => EL_TBL.EL_ID;
        public int SEGM_ID => EL_TBL.EL_REF_SEGNO;
        public string LINE_NO_FULL { set; get; }


        public int SORT => EL_TBL.EL_REF_SORT;

        public int EL_FROM => EL_TBL.EL_FROM;
        public int EL_TO => EL_TBL.EL_TO;

        public string Type { set; get; }

        double dx1 = 0;
        double dy1 = 0;
        double dz1 = 0;

        double dx2 = 0;
        double dy2 = 0;
        double dz2 = 0;

        Point3D pT1 = new Point3D();
        Point3D pT2 = new Point3D();

        Point3D pTa = new Point3D();
        Point3D pTb = new Point3D();
        Point3D pTc = new Point3D();

        double dia1 = 0;
        double dia2 = 0;
        double dia3 = 0;

        double r = 0;

        double deg = 0;

        int flg_Dir = 0;

        double flg_Thk = 0;

        double flg_A = 0;

        string flg_Conn = "W";

        string pSIZE = "";

        int rating = 0;

        public double Dx1 { set => dx1 = value; get => dx1; }
        public double Dy1 { set => dy1 = value; get => dy1; }
        public double Dz1 { set => dz1 = value; get => dz1; }
        public double Dx2 { set => dx2 = value; get => dx2; }
        public double Dy2 { set => dy2 = value; get => dy2; }
        public double Dz2 { set => dz2 = value; get => dz2; }

        public Point3D PT1 { set => pT1 = value; get => pT1; }
        public Point3D PT2 { set => pT2 = value; get => pT2; }

        public Point3D PTa { set => pTa = value; get => pTa; }
        public Point3D PTb { set => pTb = value; get => pTb; }
        public Point3D PTc { set => pTc = value; get => pTc; }

        public double Dia1 { set => dia1 = value; get => dia1; }
        public double Dia2 { set => dia2 = value; get => dia2; }
        public double Dia3 { set => dia3 = value; get => dia3; }

        public double R { set => r = value; get => r; }

        public double Deg { set => deg = value; get => deg; }

        public int Flg_Dir { set => flg_Dir = value; get => flg_Dir; }

        public double Flg_Thk { set => flg_Thk = value; get => flg_Thk; }

        public double Flg_A { set => flg_A = value; get => flg_A; }

        public string Flg_Conn { set => flg_Conn = value; get => flg_Conn; }

        public string PSIZE { set => pSIZE = value; get => pSIZE; }

        public int Rating { set => rating = value; get => rating; }

        public Point3D PT_FROM { set; get; }
        public Point3D PT_TO { set; get; }

        public string EL_FROM_NEW = "";
        public string EL_TO_NEW = "";

        public int GROUP = 0;

        public PLOT_EL() { }

        /// <summary>
        /// Takes two tangent points, (x1, y1, z1) and (x2, y2, z2), and the corner point (x0, y0,
        /// z0) where the straight legs meet; it returns the radius and passes back the angle in
        /// degrees and the centre through the ref parameters.
        /// </summary>
        private static double Get_Bend_R(
            double x1, double y1, double z1,
            double x2, double y2, double z2,
            double x0, double y0, double z0, double nDIA,
            ref double bEND_DEG, ref double pTc_X, ref double pTc_Y, ref double pTc_Z)
        {
            double a = 0;
            double b = 0;
            double c = 0;
            double d = 0;
            double e = 0;
            double f = 0;
            double g = 0;
            double h = 0;
            double PI = Math.PI;
            double new_r = 0;

            // c and g are the squared lengths of the legs from the corner to each tangent point,
            // and d is their dot product; e, f and h only copy these values.
            c = Math.Pow(x1 - x0, 2) + Math.Pow(y1 - y0, 2) + Math.Pow(z1 - z0, 2);
            d = (x1 - x0) * (x2 - x0) + (y1 - y0) * (y2 - y0) + (z1 - z0) * (z2 - z0);
            e = c;
            f = d;
            g = Math.Pow(x2 - x0, 2) + Math.Pow(y2 - y0, 2) + Math.Pow(z2 - z0, 2);
            h = g;
            // a and b place the centre at the corner plus a times leg 1 plus b times leg 2, chosen
            // so the radius at each tangent point is square to its leg; collinear points make the
            // denominator zero and give an infinite or NaN result.
            b = (e * f - h * c) / (d * f - g * c);
            a = (e - d * b) / (c);

            pTc_X = a * (x1 - x0) + b * (x2 - x0) + (x0);
            pTc_Y = a * (y1 - y0) + b * (y2 - y0) + (y0);
            pTc_Z = a * (z1 - z0) + b * (z2 - z0) + (z0);

            new_r = Math.Pow(Math.Pow(x1 - pTc_X, 2) + Math.Pow(y1 - pTc_Y, 2) + Math.Pow(z1 - pTc_Z, 2), 0.5);
            // The angle is twice the arctangent of leg length over radius, rounded to whole
            // degrees; a corner at (0,0,0) with tangents at (-100,0,0) and (0,100,0) gives a = b =
            // 1, centre (-100,100,0), radius 100 and 90 degrees.
            bEND_DEG = Convert.ToInt32(180 / PI * 2 * Math.Atan(Math.Pow(c, 0.5) / new_r));

            // Radii within 10% of nDIA snap to nDIA, and radii between 1.3 and 1.7 times nDIA snap
            // to 1.5 times nDIA; with nDIA 100, a radius of 147 becomes 150 while 120 is kept.
            if (new_r > 0.9 * nDIA && new_r < 1.1 * nDIA)
            {
                new_r = nDIA;
            }
            else if (new_r > 1.3 * nDIA && new_r < 1.7 * nDIA)
            {
                new_r = nDIA * 1.5;
            }
            return new_r;
        }

    }
}
