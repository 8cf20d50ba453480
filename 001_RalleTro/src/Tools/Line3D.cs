/*
 * A segment from P1 to P2 that returns points along it through linear interpolation.
 */
using System.Windows.Media.Media3D;
namespace RalleTro.Tools
{
    /// <summary>
    /// 3D上の線を表すクラスです。
    /// 始点P1から終点P2までの線分を定義し、線分上の任意の点を取得できます。
    /// </summary>
    public class Line3D
    {
        public Point3D P1; // 始点
        public Point3D P2; // 終点
        public Line3D(Point3D p1, Point3D p2)
        {
            P1 = p1;
            P2 = p2;
        }
        public Point3D Direction => new Point3D(P2.X - P1.X, P2.Y - P1.Y, P2.Z - P1.Z);
        /// <summary>
        /// t = 0 gives P1, t = 1 gives P2 and t = 0.5 gives the midpoint. Values outside 0–1
        /// continue past the ends along the same line.
        /// </summary>
        public Point3D GetPoint(double t) => new Point3D
        (
            P1.X + t * (P2.X - P1.X),
            P1.Y + t * (P2.Y - P1.Y),
            P1.Z + t * (P2.Z - P1.Z)
        );
    }
}
