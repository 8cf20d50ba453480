using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// The 3D symbol of a pipe support at one node, built from its CAESAR II restraint types around
    /// the pipe: a block for an anchor, a shoe under the pipe for a resting support, side plates for
    /// a guide, a ring across the pipe for a line stop, a rod above for a hanger or spring, and a
    /// stub along each skewed restraint direction.
    /// </summary>
    public class MeshSupport3D : MeshElement3D
    {
        public CII_EL_TBL EL_TBL { get; }
        public CII_COOR_TBL COOR_TBL { get; }
        public List<int> REST_TYPEs { get; }
        public List<CII_REST_TBL> SkewedRests { get; }
        public bool IsDeadEnd { get; }
        public bool IsBendPoint { get; }
        public bool IsEquipment { get; }
        public bool IsHanger { get; }
        public bool IsJacketSupport { get; }
        public bool IsCNode { get; }

        public bool IsLatest { get; set; } = true;
        public bool IsStressed { get; set; } = true;
        public bool IsforSGen { get; set; } = false;
        public bool IsforSGenMultiColor { get; set; } = false;
        public bool IsforSGenSolidColor { get; set; } = false;
        public int ThetaDiv { get; set; } = 12;

        /// <summary>
        /// The node's position in the scene: model coordinates plus the current shifts, times GPS.
        /// </summary>
        public Point3D PT0 => new Point3D((COOR_TBL.COOR_X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS,
            (COOR_TBL.COOR_Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (COOR_TBL.COOR_Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);

        /// <summary>
        /// Default colour: gray for an older model, red for an anchor, cyan for a hanger or spring,
        /// orange in S-Gen's one-colour view, else blue.
        /// </summary>
        public Brush DColor
        {
            get
            {
                if (!IsLatest) return Brushes.Gray;
                if (IsforSGen && IsforSGenSolidColor && !IsforSGenMultiColor) return Brushes.Orange;
                if (REST_TYPEs.Contains(1)) return Brushes.Red;
                if (IsHanger || REST_TYPEs.Any(r => r == -1000 || (r >= 54 && r <= 56))) return Brushes.Cyan;
                return Brushes.Blue;
            }
        }

        private bool isforPlan;
        private double heightFactor = 1;
        private double extenFactor = 1;

        public MeshSupport3D(CII_EL_TBL eL_TBL, CII_COOR_TBL cOOR_TBL, List<int> rEST_TYPEs, bool isDeadEnd, bool isBendPoint,
            bool isEquipment, bool isHanger, List<CII_REST_TBL> skewedRests, bool isJacketSupport = false, bool isCNode = false)
        {
            EL_TBL = eL_TBL;
            COOR_TBL = cOOR_TBL;
            REST_TYPEs = rEST_TYPEs ?? new List<int>();
            SkewedRests = skewedRests ?? new List<CII_REST_TBL>();
            IsDeadEnd = isDeadEnd;
            IsBendPoint = isBendPoint;
            IsEquipment = isEquipment;
            IsHanger = isHanger;
            IsJacketSupport = isJacketSupport;
            IsCNode = isCNode;
        }

        /// <summary>
        /// Builds the mesh. In plan views the symbols above and below the pipe are flattened;
        /// heightforSmartISO scales the shoe and rod heights, extenFactor their reach from the pipe.
        /// </summary>
        public void Create(bool isforPlan, double heightforSmartISO = 1, double extenFactor = 1)
        {
            this.isforPlan = isforPlan;
            heightFactor = heightforSmartISO > 0 ? heightforSmartISO : 1;
            this.extenFactor = extenFactor > 0 ? extenFactor : 1;
            if (Fill == null) Fill = DColor;
            OnGeometryChanged();
        }

        public MeshGeometry3D GetWires()
        {
            return Tessellate();
        }

        protected override MeshGeometry3D Tessellate()
        {
            if (COOR_TBL == null) return null;
            Vector3D up = EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0);
            Vector3D dir = EL_TBL != null ? new Vector3D(EL_TBL.EL_REF_VX, EL_TBL.EL_REF_VY, EL_TBL.EL_REF_VZ) : new Vector3D();
            if (dir.Length < 1e-9) dir = COOR_TBL.COOR_VH;
            if (dir.Length < 1e-9) dir = new Vector3D(1, 0, 0);
            dir.Normalize();
            Vector3D side = Vector3D.CrossProduct(dir, up);
            if (side.Length < 1e-9) side = EL_PRITERO.IsZUp ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0);
            side.Normalize();

            double od = EL_TBL != null && EL_TBL.EL_OD > 0 ? EL_TBL.EL_OD : 100;
            double r = 0.5 * od * EL_PRITERO.GPS;
            double h = (isforPlan ? 0.5 : 1.0) * heightFactor * extenFactor;
            int div = Math.Max(ThetaDiv, 3);
            Point3D p = PT0;
            var builder = new MeshBuilder(false, false, false);

            foreach (int t in REST_TYPEs.Distinct())
            {
                switch (t)
                {
                    case 1: // anchor
                        builder.AddBox(p, dir, side, 1.2 * r, 2.6 * r, 2.6 * r);
                        break;
                    case 3:
                    case 14: // resting (Y, +Y)
                        builder.AddCone(p - up * (r + 2 * r * h), up, r, 0.2 * r, 2 * r * h, true, true, div);
                        break;
                    case 2:
                    case 4:
                    case 8: // guide and lateral restraints
                        builder.AddBox(p + side * 1.3 * r, side, dir, 0.3 * r, 1.5 * r, 1.5 * r);
                        builder.AddBox(p - side * 1.3 * r, side, dir, 0.3 * r, 1.5 * r, 1.5 * r);
                        break;
                    case 9:
                    case 25:
                    case 26: // line stop
                        builder.AddCylinder(p - dir * 0.15 * r, p + dir * 0.15 * r, 3 * r, div);
                        break;
                    case 54:
                    case 55:
                    case 56:
                    case -1000: // spring
                        builder.AddCylinder(p + up * r, p + up * (r + 4 * r * h), 0.3 * r, div);
                        builder.AddSphere(p + up * (r + 4 * r * h), 0.5 * r, div, Math.Max(div / 2, 2));
                        break;
                    default:
                        builder.AddSphere(p, 1.2 * r, div, Math.Max(div / 2, 2));
                        break;
                }
            }
            if (IsHanger && !REST_TYPEs.Any(t => t == -1000 || (t >= 54 && t <= 56)))
                builder.AddCylinder(p + up * r, p + up * (r + 4 * r * h), 0.3 * r, div);
            foreach (CII_REST_TBL rest in SkewedRests)
            {
                var v = new Vector3D(rest.REST_DIR_X, rest.REST_DIR_Y, rest.REST_DIR_Z);
                if (v.Length < 1e-9) continue;
                v.Normalize();
                builder.AddCylinder(p + v * r, p + v * (r + 2 * r * extenFactor), 0.4 * r, div);
            }
            if (REST_TYPEs.Count == 0 && SkewedRests.Count == 0 && !IsHanger)
                builder.AddSphere(p, 1.2 * r, div, Math.Max(div / 2, 2));
            return builder.ToMesh();
        }
    }
}
