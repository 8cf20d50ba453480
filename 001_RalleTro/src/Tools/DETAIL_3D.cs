/*
 * Builds the label that points a node to a named detail: one constructor keeps a 2D image, the
 * other makes a 3D text visual reading SEE DETAIL near the node. The 3D constructor sizes the text
 * from the pipe diameter, then picks position and direction from the vector vH, the vector vC and
 * whether the node is an elbow or bend. When a report is given, a saved relocation for the same
 * label overrides the computed placement.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;

namespace RalleTro.Tools
{
    public class DETAIL_3D
    {
        public string Name_Detail { get; set; } = "";
        public string Name_SPDFID { get; set; } = "";
        public string Desc_Detail { get; set; } = "";

        public int NODE { get; set; } = 0;

        public static List<DETAIL_3D> DETAILS_3Ds = new List<DETAIL_3D>();
        public static Unit_Ls COOR_UNIT_L = Unit_Ls.mm;

        public Extensions.TextVisual3D_JS T_V3D;

        public static System.Windows.Media.Brush DBackground = null;
        public static System.Windows.Media.Brush DForeground = Brushes.Blue;
        public static System.Windows.Media.Brush DBorderBrush = Brushes.Blue;

        public BitmapSource ImgSource { get; set; } = null;

        /// <summary>
        /// 2D version.
        /// </summary>
        public DETAIL_3D(string name_sPDFID, string name_Detail, BitmapSource imgSource)
        {
            this.Name_SPDFID = name_sPDFID;
            this.Name_Detail = name_Detail;
            ImgSource = imgSource;
        }
        public DETAIL_3D(string dIR_North, string name_Detail, string name_SPDFID,
            string desc_Detail, int nODE, double cOOR_X, double cOOR_Y, double cOOR_Z, double oD, Vector3D vH, Vector3D vC,
            bool isforElbow, double heightforText, List<int> bendNodes, SReport sReport, bool isJacket = false)
        {
            this.Name_Detail = name_Detail;
            this.Name_SPDFID = name_SPDFID;
            this.Desc_Detail = desc_Detail;
            this.NODE = nODE;

            // True when vH has both X and Z parts above 0.01, so it runs along neither axis; a vH
            // along X or Z alone takes the axis-aligned branches.
            bool flag_HV = vH.X.Abs() > 0.01 && vH.Z.Abs() > 0.01;

            System.Windows.Media.Media3D.Point3D Origin;
            // Model coordinates are scaled by EL_PRITERO.GPS and shifted by the table offsets; the
            // label positions below use the raw coordinates, not this origin.
            Origin = new Point3D(cOOR_X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, cOOR_Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, cOOR_Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z);

            // The report's job name, or "-" without a report, goes into the visual with the node
            // and origin.
            T_V3D = new TextVisual3D_JS(sReport == null? "-" : sReport.JOBNAME, Text_3D_Types.NODE_3D, NODE, Origin);

            // Any value other than exactly 1 is taken as a scale factor; 1 means the height comes
            // from the diameter instead.
            if (heightforText != 1)
                T_V3D.Height = heightforText * RalleTro.Extensions.ViewOptions.TxtGPS;
            else
            {
                // Clamps half the OD between 300 and 1000 length units (inch values divided by
                // 25.4), scaled by GPS and TxtGPS; with both factors 1 in mm, oD 400 gives
                // max(300,200)=300 and oD 3000 gives min(1000,1500)=1000.
                T_V3D.Height = Math.Min((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1000 / 25.4 : 1000) * EL_PRITERO.GPS, Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 300 / 25.4 : 300) * EL_PRITERO.GPS, 0.5 * oD)) * RalleTro.Extensions.ViewOptions.TxtGPS;
            }

            // Colours come from NODE_3D, not from this class's own static brushes.
            T_V3D.Foreground = NODE_3D.DForeground;
            T_V3D.Padding = new Thickness(0);
            // Removes every "DETAIL" from the name, e.g. "DETAIL A" becomes SEE DETAIL "A".
            T_V3D.Text = "SEE DETAIL \"" + Name_Detail.Replace("DETAIL", "").Trim() + "\"";
            T_V3D.FontWeight = System.Windows.FontWeights.Bold;
            T_V3D.BorderThickness = new Thickness(1);
            T_V3D.BorderBrush = NODE_3D.DBorderBrush;
            T_V3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // With zero-length vH the label sits 1.5 OD along +Z, text runs along -Z when vC.Z >
            // 0.99 and +Z otherwise, and up is -X; isJacket here and below raises Y by 1.1 text
            // heights.
            if (vH.Length == 0)
            {
                T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z + 1.5 * oD);
                if (vC.Z > 0.99)
                    T_V3D.TextDirection = new Vector3D(0, 0, -1);
                else
                    T_V3D.TextDirection = new Vector3D(0, 0, 1);
                T_V3D.UpDirection = new Vector3D(-1, 0, 0);
            }
            else if (isforElbow)
            {
                // Skewed elbow: within 45 degrees of X (|vH.X| >= 0.707) text runs along Z,
                // otherwise along X, offset half an OD; the sign of X times Z picks the side, e.g.
                // vH (0.8,0,-0.6) gives text along +Z at Z + 0.5 OD.
                if (flag_HV)
                {
                    if (vH.X.Abs() >= 0.707)
                    {
                        if (vH.X * vH.Z < 0)
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z + 0.5 * oD);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z - 0.5 * oD);
                        }
                    }
                    else
                    {
                        if (vH.X * vH.Z < 0)
                        {
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                            T_V3D.Position = new Point3D(cOOR_X + 0.5 * oD, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(-1, 0, 0);
                            T_V3D.Position = new Point3D(cOOR_X - 0.5 * oD, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z);
                        }
                    }
                }
                else
                {
                    // Axis-aligned elbow: text follows vH and the label moves half an OD along vH
                    // in X and Z.
                    T_V3D.TextDirection = new Vector3D(vH.X, vH.Y, vH.Z);
                    T_V3D.Position = new Point3D(cOOR_X + 0.5 * oD * vH.X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z + 0.5 * oD * vH.Z);
                }

                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            else
            {
                if (flag_HV)
                {
                    // v4 is vH turned 90 degrees in the XZ plane and flipped if both parts are
                    // negative, e.g. vH (-0.6,0,0.8) gives (-0.8,0,-0.6), then (0.8,0,0.6); the
                    // label sits 1.5 OD along it.
                    Vector3D v4 = new Vector3D(-vH.Z, 0, vH.X);
                    if (v4.X < 0 && v4.Z < 0) v4.Negate();
                    T_V3D.Position = new Point3D(cOOR_X + 1.5 * oD * v4.X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z + 1.5 * oD * v4.Z);
                    // Bend nodes get axis-aligned text chosen by the dominant component of vH
                    // instead of following v4.
                    if (bendNodes.Contains(nODE))
                    {
                        if (vH.X.Abs() >= 0.707)
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                        }
                    }
                    else
                    {
                        T_V3D.TextDirection = new Vector3D(v4.X, 0, v4.Z);
                    }
                }
                else
                {
                    // Run mostly along Z (|vH.Z| > 0.78): label offset 1.5 OD along +X, or -X when
                    // vC.X > 0.99; otherwise offset along Z, flipped to -Z when vC.Z > 0.99.
                    if (Math.Abs(vH.Z) > 0.78)
                    {
                        if (vC.X > 0.99)
                        {
                            T_V3D.Position = new Point3D(cOOR_X - 1.5 * oD, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z);
                            T_V3D.TextDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            T_V3D.Position = new Point3D(cOOR_X + 1.5 * oD, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z);
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                        }
                    }
                    else
                    {
                        if (vC.Z > 0.99)
                        {
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z - 1.5 * oD);
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);
                        }
                        else
                        {
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket ? T_V3D.Height * 1.1 : 0), cOOR_Z + 1.5 * oD);
                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                        }
                    }
                }

                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            if (sReport != null)
            {
                // Records the computed placement in PositionOrg before a saved relocation may
                // replace Position.
                T_V3D.PositionOrg = new Point3D(T_V3D.Position.X,
                                                   T_V3D.Position.Y,
                                                   T_V3D.Position.Z);
                TEXT_RELO_TBL tT;
                // A matching saved entry replaces position, both directions and visibility; a
                // leader line is added when the helper judges it needed.
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out tT))
                {
                    T_V3D.Position = tT.Position;
                    T_V3D.TextDirection = tT.TextDirection;
                    T_V3D.UpDirection = tT.UpDirection;
                    T_V3D.AddLeaderLineifNeeded();
                    T_V3D.IsVisible = tT.IsVisible;
                }
            }
        }
    }
}
