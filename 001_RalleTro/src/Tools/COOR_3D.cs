using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    /// <summary>
    /// The coordinate label of one node (north, east and elevation), placed beside the pipe like the
    /// node number label (NODE_3D) and moved to a position the user saved, when there is one.
    /// </summary>
    public class COOR_3D
    {
        public static System.Windows.Media.Brush DForeground = System.Windows.Media.Brushes.DarkGreen;

        public TextVisual3D_JS T_V3D;

        public int NODE = 0;

        /// <summary>
        /// cOOR_X/Y/Z (scene units) place the label; the model coordinates x, y, z are what it shows.
        /// </summary>
        public COOR_3D(string dIR_North, int nODE, double cOOR_X, double cOOR_Y, double cOOR_Z, double oD, Vector3D vH, bool isforElbow,
            double x, double y, double z, double heightforText = 1d, SReport sReport = null)
        {
            NODE = nODE;
            double east = dIR_North == "-X" ? -z : x;
            double north = dIR_North == "-X" ? -x : -z;

            var coordsCenter = new Point3D(cOOR_X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, cOOR_Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, cOOR_Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z);
            T_V3D = new TextVisual3D_JS(sReport == null ? "-" : sReport.JOBNAME, Text_3D_Types.COOR_3D, nODE, coordsCenter);
            if (heightforText != 1d)
                T_V3D.Height = heightforText * ViewOptions.TxtGPS;
            else
                T_V3D.Height = Math.Min((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 39.37007874015748 : 1000d) * EL_PRITERO.GPS, Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 11.811023622047244 : 300d) * EL_PRITERO.GPS, 0.5 * oD)) * ViewOptions.TxtGPS;
            T_V3D.Text = "N " + north.ToDisplayCoord(EL_PRITERO.UNIT_L) + Environment.NewLine
                       + "E " + east.ToDisplayCoord(EL_PRITERO.UNIT_L) + Environment.NewLine
                       + "EL " + y.ToDisplayCoord(EL_PRITERO.UNIT_L);
            T_V3D.Padding = new Thickness(0);
            T_V3D.BorderThickness = new Thickness(1);
            T_V3D.Foreground = DForeground;
            T_V3D.BorderBrush = DForeground;
            T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            T_V3D.UpDirection = new Vector3D(0, 1, 0);

            // Beside the pipe, across it in the horizontal plane; a node with no pipe direction (or a
            // bend point) gets it along Z. The label sits below the node number label.
            var across = vH.Length == 0 || isforElbow ? new Vector3D(0, 0, 1) : new Vector3D(-vH.Z, 0, vH.X);
            if (across.Length == 0) across = new Vector3D(1, 0, 0);
            across.Normalize();
            if (across.X < 0 && across.Z < 0) across.Negate();
            T_V3D.Position = new Point3D(cOOR_X + 1.5 * oD * across.X, cOOR_Y - 1.1 * T_V3D.Height, cOOR_Z + 1.5 * oD * across.Z);
            T_V3D.TextDirection = across;

            T_V3D.PositionOrg = new Point3D(T_V3D.Position.X, T_V3D.Position.Y, T_V3D.Position.Z);
            TEXT_RELO_TBL relotext;
            if (sReport != null && TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out relotext))
            {
                T_V3D.Position = relotext.Position;
                T_V3D.TextDirection = relotext.TextDirection;
                T_V3D.UpDirection = relotext.UpDirection;
                T_V3D.AddLeaderLineifNeeded();
                T_V3D.IsVisible = relotext.IsVisible;
            }
        }
    }
}
