/*
 * Builds a 3D text label that shows a pipe node's number and places it beside the node. The
 * constructor sizes the label from the outside diameter oD or from an explicit text height. It
 * then picks a position and reading direction from the run vector vH, the vector vC and the elbow
 * flag. When a report is given, a stored relocation from sReport.TEXT_RELO_TBLs replaces that
 * placement. Bend points with no stored relocation get a new hidden entry in that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class NODE_3D
    {
        #region settings
        public static Unit_Ls COOR_UNIT_L = Unit_Ls.mm;
        #endregion

        #region Painting
        public static System.Windows.Media.Brush DBackground = null;
        /// <summary>
        /// Default label colours for nodes that are not reference nodes. These fields are static,
        /// so a change only affects labels built afterwards.
        /// </summary>
        public static System.Windows.Media.Brush DForeground = System.Windows.Media.Brushes.Red;
        public static System.Windows.Media.Brush DBorderBrush = System.Windows.Media.Brushes.Red;
        #endregion

        /// <summary>
        /// The label this constructor builds. Callers read it to display the node number.
        /// </summary>
        public RalleTro.Extensions.TextVisual3D_JS T_V3D;


        public int NODE = 0;

        /// <summary>
        /// Reference labels are drawn in 50% transparent blue. Like jacket labels, they are lifted
        /// in Y.
        /// </summary>
        public bool IsRef = false;
        public NODE_3D(string dIR_North, int nODE, double cOOR_X, double cOOR_Y, double cOOR_Z, double oD, System.Windows.Media.Media3D.Vector3D vH,
            System.Windows.Media.Media3D.Vector3D vC, bool isforElbow, double heightforText, List<int> bendNodes, SReport sReport, bool isJacket = false, bool isRef = false)
        {
            NODE = nODE;
            this.IsRef = isRef;
            bool isBendPnts = false;
            // Only whether a restraint of type "GUI" exists at this node matters. When one does, a
            // text gap is added on some placements.
            CII_REST_TBL res = sReport != null ? sReport.CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == nODE && r.REST_TYPE_S2 == "GUI") : null;

            double txtGap = 0d;
            if (res != null)
            {
                double rtio = 1d;
                // Picks a ratio by outside-diameter band, with 25.4 converting inch thresholds
                // into mm. Example with mm and GPS 1: for oD 100 (below 114.3), rtio = 127/100 =
                // 1.27, so txtGap = 254 × SupGPS.
                double mm_inch = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4d : 1d;
                if (oD < 4.5 * mm_inch * EL_PRITERO.GPS) rtio = 5 * mm_inch * EL_PRITERO.GPS / oD;
                else if (oD >= 4.5 * mm_inch * EL_PRITERO.GPS && oD < 10.75 * mm_inch * EL_PRITERO.GPS) rtio = 7.5 * mm_inch * EL_PRITERO.GPS / oD;
                else
                {
                    rtio = 11.22 * mm_inch * EL_PRITERO.GPS / oD;
                }
                // A text height of 1 means "not given". Any other height sets rtio so that txtGap
                // reduces to heightforText × SupGPS.
                if (heightforText != 1d)
                {
                    rtio = heightforText / (2 * oD);
                }
                else
                {
                    // The 0.5 floor only binds in the top band. With mm and GPS 1, that happens
                    // for oD above about 570, where txtGap becomes oD × SupGPS.
                    rtio = Math.Max(0.5d, rtio);
                }
                txtGap = 2 * oD * rtio * ViewOptions.SupGPS;


            }

            // True only when vH has both an X and a Z component above 0.01 in size, meaning a
            // diagonal run in the XZ plane. Y is ignored.
            var isHNot000 = vH.X.Abs() > 0.01 && vH.Z.Abs() > 0.01;

            // This position is divided by EL_PRITERO.GPS and shifted by CII_COOR_TBL, unlike the
            // label Position set below, which uses the coordinates as given.
            var PositionforOri = new Point3D(cOOR_X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X, cOOR_Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y, cOOR_Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z);
           
            
            T_V3D = new RalleTro.Extensions.TextVisual3D_JS(sReport == null?"-": sReport.JOBNAME, Text_3D_Types.NODE_3D, NODE, PositionforOri);
            if (heightforText != 1d)
                T_V3D.Height = heightforText * ViewOptions.TxtGPS * ViewOptions.TxtNodeNoGPS;
            else
            {
                // The height is clamped between 300 and 1000 (their inch equivalents, ÷ 25.4, for
                // inch units), scaled by GPS, around 0.5·oD. Example with mm and GPS 1: oD 100
                // gives 300 and oD 1000 gives 500, each then multiplied by the two ViewOptions
                // factors.
                T_V3D.Height = Math.Min((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 39.37007874015748 : 1000d) * EL_PRITERO.GPS, Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 11.811023622047244 : 300d) * EL_PRITERO.GPS, 0.5 * oD)) * ViewOptions.TxtGPS * ViewOptions.TxtNodeNoGPS;
            }

            T_V3D.Padding = new Thickness(0); 

            T_V3D.Text = nODE.ToString();
            T_V3D.FontWeight = FontWeights.Bold;
            T_V3D.BorderThickness = new Thickness(1);
            if (isRef)
            {
                T_V3D.Foreground = System.Windows.Media.Brushes.Blue.ApplyTranspancy(50);
                T_V3D.BorderBrush = System.Windows.Media.Brushes.Blue.ApplyTranspancy(50);
            }
            else
            {
                T_V3D.Foreground = NODE_3D.DForeground;
                T_V3D.BorderBrush = NODE_3D.DBorderBrush;
            }
            T_V3D.HorizontalAlignment = HorizontalAlignment.Left;
            // With no run direction, the label sits 1.5·oD + txtGap along +Z. It reads toward -Z
            // only when vC points almost exactly along +Z.
            if (vH.Length == 0)
            {
                // Jacket or reference labels are lifted 1.1 label heights in Y. Every branch below
                // repeats this offset and depends on Height already being set.
                T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket|isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z + 1.5 * oD + txtGap);
                if (vC.Z > 0.99) T_V3D.TextDirection = new Vector3D(0, 0, -1);
                else T_V3D.TextDirection = new Vector3D(0, 0, 1);
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            else if (isforElbow)
            {
                // isBendPnts becomes true only when a bend record refers to this node and a
                // segment of header type 9 or 19 starts at one of that bend's nodes. This flag
                // later hides the label.
                if (sReport != null)
                {
                    var relatedSegtyp = sReport.PCF_BEND_TBLs.FirstOrDefault(r=>r.BEND_REF_NODE == nODE);
                    if(relatedSegtyp!=null)
                    {
                        var nodes = new List<int>();

                        nodes.Add(relatedSegtyp.BEND_REF_NODE);
                        // Zero node numbers are treated as absent and left out of the list.
                        if (relatedSegtyp.BEND_NODE1 != 0) nodes.Add(relatedSegtyp.BEND_NODE1);
                        if (relatedSegtyp.BEND_NODE2 != 0) nodes.Add(relatedSegtyp.BEND_NODE2);
                        if (relatedSegtyp.BEND_NODE3 != 0) nodes.Add(relatedSegtyp.BEND_NODE3);


                        var segs = sReport.PCF_SEGM_TBLs.FirstOrDefault(r => new int[] { 9, 19 }.Contains(r.SEGM_HEADERTYPE) && nodes.Contains(r.SEGM_SNODE));
                        if(segs!=null)
                        {
                            isBendPnts = true;
                        }
                    }
                }
                if(isHNot000)
                {
                    // When X dominates (|X| ≥ 0.707), the text runs along Z; otherwise it runs
                    // along X. The side is chosen by whether X and Z have opposite signs. Example:
                    // vH (0.8, 0, -0.6) gives a negative product, so the text reads +Z and sits
                    // 0.5·oD toward +Z.
                    if(vH.X.Abs() >= 0.707)
                    {
                        if(vH.X*vH.Z < 0)
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z + (0.5) * oD);
                        }    
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z - (0.5) * oD);
                        }    
                    }
                    else
                    {
                        if (vH.X * vH.Z < 0)
                        {
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                            T_V3D.Position = new Point3D(cOOR_X + (0.5) * oD, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z );
                        }    
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(-1, 0, 0);
                            T_V3D.Position = new Point3D(cOOR_X - (0.5) * oD, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z);
                        }    
                            
                    }    
                }
                else
                {
                    // For a non-diagonal run, the text reads along vH itself and is offset half a
                    // diameter along vH's X and Z.
                    T_V3D.TextDirection = new Vector3D(vH.X, vH.Y, vH.Z);
                    T_V3D.Position = new Point3D(cOOR_X + (0.5) * oD * vH.X, cOOR_Y + (isJacket|isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z + (0.5) * oD * vH.Z);
                }
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }
            else
            {
                if (isHNot000)
                {
                    // temp is vH turned 90° in the XZ plane. It is flipped when both parts are
                    // negative. Example: vH (-0.6, 0, 0.8) gives (-0.8, 0, -0.6), which becomes
                    // (0.8, 0, 0.6).
                    var temp = new Vector3D(-vH.Z, 0, vH.X);
                    if (temp.X < 0 && temp.Z < 0) temp.Negate();
                    T_V3D.Position = new Point3D(cOOR_X + (1.5) * oD * temp.X , cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z + (1.5) * oD * temp.Z);
                    
                    // Labels at bend nodes keep the offset but read along a fixed axis instead of
                    // along temp.
                    if (bendNodes.Contains(nODE))
                    {
                        if(vH.X.Abs() >= 0.707)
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
                        
                        T_V3D.TextDirection = new Vector3D(temp.X, 0, temp.Z);
                    }
                }
                else
                {
                    // Runs mostly along Z (|Z| > 0.78) put the label off to the side in X. Other
                    // runs put it off in Z. A vC almost exactly along +X or +Z moves the label to
                    // the negative side and reverses its reading direction.
                    if(Math.Abs(vH.Z) > 0.78)
                    {
                        if (vC.X > 0.99)
                        {
                            T_V3D.Position = new Point3D(cOOR_X - (1.5) * oD - txtGap, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z);


                            T_V3D.TextDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            T_V3D.Position = new Point3D(cOOR_X + (1.5) * oD + txtGap, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z);


                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                        }    
                    }
                    else
                    {
                        if (vC.Z > 0.99)
                        {
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z - (1.5) * oD - txtGap);
                            T_V3D.TextDirection = new Vector3D(0, 0, -1);

                        }
                        else
                        {
                            T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + (isJacket | isRef ? T_V3D.Height * 1.1 : 0), cOOR_Z + (1.5) * oD + txtGap);
                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                        }    

                    }    

                }
                T_V3D.UpDirection = new Vector3D(0, 1, 0);
            }

            if (sReport != null)
            {
                
                // Keeps the computed placement before any stored relocation overrides Position.
                T_V3D.PositionOrg = new Point3D(T_V3D.Position.X, T_V3D.Position.Y, T_V3D.Position.Z);
                TEXT_RELO_TBL relotext;
                // A stored relocation wins. Position is applied before the leader line is
                // requested, so the line is built against the relocated text.
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out relotext))
                {
                    T_V3D.Position = relotext.Position;
                    T_V3D.TextDirection = relotext.TextDirection;
                    T_V3D.UpDirection = relotext.UpDirection;
                    T_V3D.AddLeaderLineifNeeded();
                    T_V3D.IsVisible = relotext.IsVisible;
                }
                else
                {
                    // A bend point with no stored entry gets one recording its computed placement.
                    // The entry and the label are both marked invisible.
                    if (isBendPnts)
                    {
                        sReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(sReport.JOBNAME, true, Text_3D_Types.NODE_3D, T_V3D.Text, T_V3D.PositionOrg, T_V3D.Position, NODE, T_V3D.CoordsRef, T_V3D.CoordsCenter, T_V3D.TextDirection, T_V3D.UpDirection));
                        sReport.TEXT_RELO_TBLs.Last().IsVisible = false;
                        T_V3D.IsVisible = false;
                    }
                }
            }
        }

       
    }
}
