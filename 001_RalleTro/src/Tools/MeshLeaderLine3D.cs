/*
 * Draws a leader line as a chain of square bars through up to four points. The constructor stores
 * the points, derives the bar width from EL_PRITERO settings and then calls OnGeometryChanged, so
 * Tessellate sees the final width. Tessellate selects the points to join and passes each
 * consecutive pair to AddSquareBarMesh, which sweeps a square cross-section between them.
 */
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class MeshLeaderLine3D : MeshElement3D
    {
        static public int ThetaDiv = 18;

        #region メンバ変数
        public Point3D Pnt4;
        public Point3D Pnt5;
        public Point3D Pnt6;
        public Point3D Pnt7;
        #endregion
        public double Width = 0.0;

        public MeshLeaderLine3D(Point3D _Pnt4, Point3D _Pnt5, Point3D _Pnt6, Point3D _Pnt7, System.Windows.Media.Brush color)
        {
            this.Pnt4 = _Pnt4;
            this.Pnt5 = _Pnt5;
            this.Pnt6 = _Pnt6;
            this.Pnt7 = _Pnt7;
            // When EL_PRITERO.UNIT_L casts to 0 the width is 12.7 × GPS; otherwise it is 0.5 ×
            // GPS.
            this.Width = (int)EL_PRITERO.UNIT_L == 0 ? 12.7 * 1.0 * EL_PRITERO.GPS : 0.5 * 1.0 * EL_PRITERO.GPS;
            this.OnGeometryChanged();
            this.Fill = color;
        }

        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false, false);
            List<Point3D> pnts = new List<Point3D> { Pnt4 };
            // The bend points are kept only when they are further apart than the bar width. With
            // Width 12.7, a Pnt5–Pnt6 gap of 10 gives one bar from Pnt4 to Pnt7, and a gap of 20
            // gives three bars: Pnt4→Pnt5→Pnt6→Pnt7.
            if ((Pnt5).DistanceTo(Pnt6) > Width)
            {
                pnts.Add(Pnt5);
                pnts.Add(Pnt6);
            }
            pnts.Add(Pnt7);

            // bar1
            for (int i = 0; i < pnts.Count - 1; i++)
            {
                AddSquareBarMesh(mb, pnts[i], pnts[i + 1], Width);
            }

            return mb.ToMesh(false);
        }
        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }

        // 正方形丸棒
        static public void AddSquareBarMesh(MeshBuilder mb, Point3D start, Point3D end, double side)
        {
            // 方向ベクトル取得
            var v = end - start;
            // The length is computed before normalising but is not used afterwards.
            double return_len = v.Length;
            v.Normalize();
            // 単位ベクトル取得
            var apex = Math.Abs(Vector3D.DotProduct(v, new Vector3D(0, 0, 1))) < 0.99
    ? new Vector3D(0, 0, 1)
    : new Vector3D(0, 1, 0);
            // The helper axis is Z unless the bar runs within about 8° of Z, that is |dot| ≥ 0.99;
            // then Y is used, so the cross product never becomes near zero. x and y form a unit
            // frame perpendicular to the bar.
            var x = Vector3D.CrossProduct(apex, v);
            x.Normalize();
            var y = Vector3D.CrossProduct(v, x);
            y.Normalize();

            // 正方形の半分
            double half = side / 2;

            // 始点、終点の四隅を取得
            var Start4 = Point3Ds(start, x, y, half);
            var End4 = Point3Ds(end, x, y, half);

            // 正方形の側面は長方形なので４つ作成
            for (int i = 0; i < 4; i++)
            {
                // Index 3 wraps to 0, which closes the fourth side face.
                int next = (i + 1) % 4;
                mb.AddQuad(Start4[i], Start4[next], End4[next], End4[i]);
            }

            // 両端の面を作成
            mb.AddQuad(Start4[0], Start4[1], Start4[2], Start4[3]);
            // The corner order is reversed at the end cap so that its face points away from the
            // start cap.
            mb.AddQuad(End4[3], End4[2], End4[1], End4[0]);
        }

        // 始点・終点に垂直な面の四隅の計算
        static Point3D[] Point3Ds(Point3D origin, Vector3D x, Vector3D y, double half) => new Point3D[]
{
    origin + (-half * x) + (-half * y),
    origin + ( half * x) + (-half * y),
    origin + (half * x) + ( half * y),
    origin + (-half * x) + ( half * y),
};
    }
}
