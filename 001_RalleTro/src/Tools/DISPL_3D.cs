using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Linq;
using System;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows.Media;

namespace RalleTro.Tools
{
    /// <summary>
    /// Displacement markers for one node in one file. Meshes, labels and leader lines are shown or
    /// hidden together.
    /// </summary>
    public class DISPL_3D
    {
        public int FILE_ID { get; set; }
        public int NODE { get; set; }
        public List<MeshElement3D> V3Ds;
        public List<RalleTro.Extensions.TextVisual3D_JS> T_V3Ds;

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            // V3Ds and T_V3Ds have no initializer, so both must be assigned before this setter
            // runs. A null LeaderLine is skipped.
            set
            {
                isVisible = value;
                foreach (var item in V3Ds)
                {
                    item.Visible = isVisible;
                }
                foreach (var item in T_V3Ds)
                {
                    item.IsVisible = isVisible;
                    if (item.LeaderLine != null)
                    {
                        item.LeaderLine.Visible = isVisible;
                    }
                }
            }
        }

        public static Brush DBackground = null;
        public static Brush DForeground = Brushes.Orange;
        public static Brush DBorderBrush = null;

        /// <summary>
        /// The displacement marks of a node: one arrow and one label ("Da=", "Dl=" along and across
        /// the pipe when isAlongPipe, else "Dx=", "Dz=", and "Dy=" for the lift-off) for each value
        /// that is not 0, the arrows pointing the way the value's sign says. heightforText 1 sizes
        /// the labels from the pipe as the other notes do; isforPlan lays them flat for a plan view.
        /// A saved relocation (sReport.TEXT_RELO_TBLs) replaces a label's place.
        /// </summary>
        public DISPL_3D(int nODE, bool isBend, List<CII_EL_TBL> cII_EL_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, bool isAlongPipe,
            double dAxialOrX, double dLateralOrZ, double dLiftOff, double heightforText, SReport sReport, bool isforPlan = false)
        {
            NODE = nODE;
            V3Ds = new List<MeshElement3D>();
            T_V3Ds = new List<RalleTro.Extensions.TextVisual3D_JS>();
            var coor = cII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == nODE);
            if (coor == null) return;
            FILE_ID = coor.COOR_FID;

            Point3D pt = new Point3D((coor.COOR_X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, (coor.COOR_Y + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS, (coor.COOR_Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);
            var el = cII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == nODE || r.EL_TO == nODE);
            double oD = (el == null ? 0 : el.EL_OD) * EL_PRITERO.GPS;
            Vector3D vUp = EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0);

            // Along the pipe: its horizontal direction at the node (at a bend, the element's own);
            // a vertical pipe takes the first horizontal axis.
            Vector3D vA = new Vector3D(1, 0, 0);
            if (isAlongPipe)
            {
                Vector3D v = isBend && el != null ? new Vector3D(el.EL_REF_VX, el.EL_REF_VY, el.EL_REF_VZ) : coor.COOR_VH;
                v = v - Vector3D.DotProduct(v, vUp) * vUp;
                if (v.Length > 1e-9) { v.Normalize(); vA = v; }
            }
            Vector3D vL = isAlongPipe ? SUPP_PRITERO.GetLateralVector(vA) : (EL_PRITERO.IsZUp ? new Vector3D(0, 1, 0) : new Vector3D(0, 0, 1));

            double textHeight = heightforText != 1.0 ? heightforText * 0.8 * ViewOptions.TxtGPS
                : Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 7.874015748031496 : 200) * EL_PRITERO.GPS, 0.5 * oD) * ViewOptions.TxtGPS;
            double arrowLength = Math.Max(3 * textHeight, 2 * oD);

            var marks = new List<(string label, double value, Vector3D dir)>
            {
                (isAlongPipe ? "Da=" : "Dx=", dAxialOrX, vA),
                (isAlongPipe ? "Dl=" : "Dz=", dLateralOrZ, vL),
                ("Dy=", dLiftOff, vUp),
            };
            int line = 0;
            foreach (var (label, value, dir) in marks.Where(m => m.value != 0))
            {
                Vector3D d = value > 0 ? dir : -dir;
                V3Ds.Add(new MeshArrow3D { Point1 = Point3D.Add(pt, 0.5 * oD * d), Point2 = Point3D.Add(pt, (0.5 * oD + arrowLength) * d), Fill = DForeground });

                var t = new RalleTro.Extensions.TextVisual3D_JS(sReport == null ? "" : sReport.JOBNAME, Text_3D_Types.DISPL_3D, nODE, pt);
                t.Height = textHeight;
                t.Text = label + value.ToString();
                t.Foreground = DForeground;
                t.Background = DBackground;
                t.BorderBrush = DBorderBrush;
                t.Padding = new Thickness(0);
                t.FontWeight = FontWeights.Bold;
                t.HorizontalAlignment = HorizontalAlignment.Left;
                t.TextDirection = new Vector3D(1, 0, 0);
                t.UpDirection = isforPlan ? (EL_PRITERO.IsZUp ? new Vector3D(0, 1, 0) : new Vector3D(0, 0, -1)) : vUp;
                // The labels stack beside the node, clear of the pipe, one line each.
                t.Position = Point3D.Add(pt, (0.5 * oD + (line + 1) * 1.2 * textHeight) * (isforPlan ? -t.UpDirection : vUp) + 0.5 * oD * new Vector3D(1, 0, 0));
                t.PositionOrg = t.Position;
                line++;

                if (sReport != null && TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, t, out TEXT_RELO_TBL reloText))
                {
                    t.Position = reloText.Position;
                    t.TextDirection = reloText.TextDirection;
                    t.UpDirection = reloText.UpDirection;
                    t.AddLeaderLineifNeeded();
                    t.IsVisible = reloText.IsVisible;
                }
                T_V3Ds.Add(t);
            }
            isVisible = true;
        }
    }
}
