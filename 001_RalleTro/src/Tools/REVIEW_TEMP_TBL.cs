/*
 * Three helpers serve a 3D piping view, plus one table class. REVIEW_TEMP_TBL groups elements by
 * each distinct temperature in cases T1 to T9, and each row's IsVisible shows or hides its
 * elements. That visibility then recomputes which supports are shown across the whole report.
 * SLOADS_3D builds and places one text label at a node, and its label can later be lifted by
 * selection, hidden, shifted or rotated. STRESSES_TBL prunes stress rows down to the latest date
 * and lowest FID per load case, while SUPP_TAG_TBL holds support tag text normalised to upper
 * case.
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
    /// <summary>
    /// One row stands for one distinct temperature value within one case; TEMP_ELIDs lists the
    /// EL_ID of every element carrying that value.
    /// </summary>
    public class REVIEW_TEMP_TBL
    {
        /// <summary>
        /// Shared by every row and set only by TableFill, so TableFill must run before any
        /// IsVisible assignment, or the setter dereferences null.
        /// </summary>
        private static SReport sReport; 
        public Brush RColor { get; set; }

        public double TEMP { get; set; } = 0.0;
        /// <summary>
        /// The "0" format rounds to a whole number, so a TEMP of 37.6 shows as "38".
        /// </summary>
        public string TEMP_STR { get => TEMP.ToString("0"); }
        public string CASE { get; set; } = "T1";
        public List<int> TEMP_ELIDs = new List<int>();

        private bool isVisible = true;
        public bool IsVisible
        {
            get => isVisible;
            // Setting one row's visibility also recomputes support visibility from every visible
            // element in the report, so the result depends on all rows' states, not just this one.
            set
            {
                isVisible = value;

                foreach (EL_PRITERO eL_PRITERO in sReport.EL_3DMs.Where(r => TEMP_ELIDs.Contains(r.EL_ID))) { eL_PRITERO.V3D.Visible = isVisible; }

                List<int> NODEs = new List<int>();
                // Both end nodes of every visible element are collected, so a support is shown if
                // any visible element touches its node.
                NODEs.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible).Select(r => r.EL_FROM));
                NODEs.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible).Select(r => r.EL_TO));
                // Bend nodes added below may reintroduce duplicates, which only affects Contains
                // cost, not the result.
                NODEs = NODEs.Distinct().ToList();

                // Visible elements whose EL_BENDAUX is positive are joined to the bend table on
                // BEND_ID, so the nodes inside a bend count as reachable too.
                var bendNodes = from r1 in sReport.EL_3DMs.Where(r => r.V3D.Visible && r.EL_TBL.EL_BENDAUX > 0).Select(r => r.EL_TBL.EL_BENDAUX)
                                                           join r2 in sReport.CII_BEND_TBLs on r1 equals r2.BEND_ID
                                                           select new { r2.BEND_NODE1, r2.BEND_NODE2, r2.BEND_NODE3 };

                foreach (var h in bendNodes)
                {
                    // A node number of zero or less marks an unused bend node slot and is skipped.
                    if (h.BEND_NODE1 > 0) NODEs.Add(h.BEND_NODE1);
                    if (h.BEND_NODE2 > 0) NODEs.Add(h.BEND_NODE2);
                    if (h.BEND_NODE3 > 0) NODEs.Add(h.BEND_NODE3);
                }

                // For example, with only element 10–20 visible, a support at node 20 is shown and
                // one at node 30 is hidden; every mesh of a support gets the same state.
                foreach (SUPP_PRITERO supp in sReport.SUPP_3DMs)
                {
                    if (NODEs.Contains(supp.NODE))
                    {
                        foreach (MeshSupport3D v3 in supp.V3Ds) { v3.Visible = true; }
                    }
                    else
                    {
                        foreach (MeshSupport3D v3 in supp.V3Ds) { v3.Visible = false; }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the given list in place, one row per distinct value per case, and stores the
        /// report for later IsVisible calls.
        /// </summary>
        public static void TableFill(SReport _sReport, List<REVIEW_TEMP_TBL> rEVIEW_TEMP_TBLs, bool isExcludeRefModel)
        {
            sReport = _sReport;
            // Clearing first keeps repeated calls from accumulating rows.
            rEVIEW_TEMP_TBLs.Clear();

            // Check with T1
            List<CII_EL_TBL> cII_EL_TBLs = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel)
            {
                // Elements whose EL_REF_FID is -1 are dropped when isExcludeRefModel is true.
                cII_EL_TBLs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }

            // T1 rows are created even when every value is zero. For example, T1 values 100, 100,
            // 150 give two rows: 100 with two IDs and 150 with one.
            foreach (double T1_1A in cII_EL_TBLs.Select(r => r.EL_T1).Distinct())
            {
                rEVIEW_TEMP_TBLs.Add(new REVIEW_TEMP_TBL() { CASE = "T1", TEMP = T1_1A });
                // Last() is the row added on the previous line; the match uses exact double
                // equality.
                rEVIEW_TEMP_TBLs.Last().TEMP_ELIDs = cII_EL_TBLs.Where(r => r.EL_T1 == T1_1A).Select(r => r.EL_ID).ToList();
            }

            // Check with EL_T2,3,4,5,6,7,8,9
            for (int i = 2; i < 10; i++)
            {
                string caseT = "EL_T" + i.ToString();
                // An all-zero column means the case is unused for every element and gets no rows;
                // an empty element list skips the case too, and each field must be a public
                // double named EL_T2 to EL_T9 or the cast and GetField fail.
                if (cII_EL_TBLs.All(r => (double)r.GetType().GetField(caseT).GetValue(r) == 0))
                {
                    continue;
                }

                // Once a case has any non-zero value, zero also gets its own row. For example, T2
                // values 0, 80, 80 give rows 0 and 80.
                foreach (double r1_1A in cII_EL_TBLs.Select(r => (double)r.GetType().GetField(caseT).GetValue(r)).Distinct())
                {
                    // The case label drops the prefix, so "EL_T2" becomes "T2".
                    rEVIEW_TEMP_TBLs.Add(new REVIEW_TEMP_TBL() { CASE = caseT.Replace("EL_", ""), TEMP = r1_1A });
                    rEVIEW_TEMP_TBLs.Last().TEMP_ELIDs = cII_EL_TBLs.Where(r => (double)r.GetType().GetField(caseT).GetValue(r) == r1_1A).Select(r => r.EL_ID).ToList();
                }
            }
        }
    }

    /// <summary>
    /// Wraps one text label at a node and keeps the state needed to lift it on selection, hide it,
    /// shift it or rotate it.
    /// </summary>
    public class SLOADS_3D
    {
        public RalleTro.Extensions.TextVisual3D_JS T_V3D;
        /// <summary>
        /// Width is estimated from the character count rather than measured. For example, 10
        /// characters at Height 30 give 10 / 2 × 30 × 0.8 = 120.
        /// </summary>
        public double Width { get => T_V3D.Text.Length / 2.0 * T_V3D.Height * 0.8; }
        public double Height { get => T_V3D.Height; }

        public Point3D PT1 { get => T_V3D.Position; }
        /// <summary>
        /// The far end of the text, found by stepping Width along TextDirection from the start
        /// point.
        /// </summary>
        public Point3D PT2 { get => Point3D.Add(T_V3D.Position, Width * T_V3D.TextDirection); }

        public Brush BorderBrush = Brushes.Yellow;
        public Brush SBColor = Brushes.GreenYellow;
        /// <summary>
        /// Static, so every label shares the same default background and foreground brushes.
        /// </summary>
        public static Brush DBackground = Extensions.BrushExtensions.ApplyTranspancy(Brushes.Yellow, 50);
        public static Brush DForeground = Brushes.Black;

        public int NODE = 0;
        public int FILE_ID { get; set; } = -1;
        /// <summary>
        /// The Y recorded at construction; selection offsets are always measured from it, so
        /// toggling repeatedly does not drift.
        /// </summary>
        private double ori_Y { get; set; } = 0.0;
        public bool IsShifted = false;
        public bool IsRotated = false;

        private bool isSelected = true;
        public bool IsSelected
        {
            get => isSelected; 
            set
            {
                isSelected = value;
                // UNIT is 25.4 for inch models, otherwise 1. For example, with inch units and
                // EL_PRITERO.GPS of 1, the lift is 150 / 25.4 ≈ 5.9.
                double UNIT = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1.0;
                if (isSelected)
                {
                    T_V3D.Background = SBColor;
                    T_V3D.Position = new Point3D(T_V3D.Position.X, ori_Y + 150 * EL_PRITERO.GPS / UNIT, T_V3D.Position.Z);
                }
                else
                {
                    T_V3D.Background = DBackground;
                    T_V3D.Position = new Point3D(T_V3D.Position.X, ori_Y, T_V3D.Position.Z);
                }
            }
        }

        public string Text { get; set; } = "";
        private bool isVisible = true;

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                // Hiding blanks the text and makes both brushes transparent; showing writes Text
                // back and restores the default brushes.
                isVisible = value;
                T_V3D.IsVisible = isVisible;
                if (isVisible)
                {
                    T_V3D.Text = Text;
                    T_V3D.Foreground = DForeground;
                    T_V3D.Background = DBackground;
                }
                else
                {
                    T_V3D.Text = "";
                    T_V3D.Foreground = Brushes.Transparent;
                    T_V3D.Background = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Places the label at elevation upperEL beside the node. Text height hf = scaleforText ×
        /// 300 / UNIT × EL_PRITERO.GPS, so with scale 1 and GPS 1 it is 300 in mm or about 11.8 in
        /// inch.
        /// </summary>
        public SLOADS_3D(string northDir, Vector3D mainVDir, int fILE_ID, int nODE, double cOOR_X, double cOOR_Y, double cOOR_Z, double oD, Vector3D vH, 
            double upperEL, string disString, double scaleforText, SReport sReport)
        {
            Vector3D vHeader = new Vector3D(vH.X, vH.Y, vH.Z);
            // Crossing the main direction with world Y gives a horizontal vector perpendicular to
            // it, used as the up direction for a vertical header.
            Vector3D normal = Vector3D.CrossProduct(mainVDir, new Vector3D(0, 1, 0));

            FILE_ID = fILE_ID;
            NODE = nODE;
            double UNIT = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 25.4 : 1;
            double hf = scaleforText * 300.0 / UNIT * EL_PRITERO.GPS;
            Point3D point = new Point3D(cOOR_X / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_X, cOOR_Y / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Y, cOOR_Z / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Z);
            this.T_V3D = new Extensions.TextVisual3D_JS(sReport.JOBNAME, Text_3D_Types.SLOADS_3D, nODE, point);

            T_V3D.Height = hf;
            T_V3D.Foreground = DForeground;
            T_V3D.Background = DBackground;
            T_V3D.Padding = new Thickness(0.00);
            T_V3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            Text = disString;
            T_V3D.Text = Text;
            // A near-vertical header makes the text run straight up along Y at the raw node
            // coordinates.
            if (vHeader.Y.Abs() > 0.99)
            {
                T_V3D.Position = new Point3D(cOOR_X, cOOR_Y, cOOR_Z);
                T_V3D.TextDirection = new Vector3D(0.0, 1.0, 0.0);
                T_V3D.UpDirection = new Vector3D(normal.X, 0.0, normal.Z);
            }
            else
            {
                // The header is flipped to point the same way as mainVDir before deriving the side
                // vector.
                if (Vector3D.DotProduct(mainVDir, vHeader) < 0) { vHeader.Negate(); }
                // Y × header is the horizontal perpendicular. The label is moved half a text
                // height to that side and dropped 200 / UNIT × GPS below upperEL.
                Vector3D NewVHeader = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vHeader);
                T_V3D.Position = new Point3D(cOOR_X + 0.5 * hf * NewVHeader.X, upperEL - 200 / UNIT * EL_PRITERO.GPS, cOOR_Z + 0.5 * hf * NewVHeader.Z);
                T_V3D.TextDirection = new Vector3D(vHeader.X, 0, vHeader.Z);
                T_V3D.UpDirection = NewVHeader;
            }
            // ori_Y and PositionOrg are captured before any saved relocation is applied below.
            ori_Y = T_V3D.Position.Y;
            T_V3D.PositionOrg = new Point3D(T_V3D.Position.X, T_V3D.Position.Y, T_V3D.Position.Z);
            // When a relocation entry matches this label, its stored position, directions and
            // visibility replace the computed ones, and a leader line is added if needed.
            if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out TEXT_RELO_TBL tEXT_RELO_TBL))
            {
                T_V3D.Position = tEXT_RELO_TBL.Position;
                T_V3D.TextDirection = tEXT_RELO_TBL.TextDirection;
                T_V3D.UpDirection = tEXT_RELO_TBL.UpDirection;
                T_V3D.AddLeaderLineifNeeded();
                T_V3D.IsVisible = tEXT_RELO_TBL.IsVisible;
            }
        }
        /// <summary>
        /// Places a load label above the node. Height is heightforText × TxtGPS unless
        /// heightforText is exactly 1; then it is max(300 or 300 / 25.4, scaled by GPS, and 0.5 ×
        /// oD) × TxtGPS. For example, mm, GPS 1, oD 800 and TxtGPS 1 give max(300, 400) = 400.
        /// </summary>
        public SLOADS_3D(int nODE, double cOOR_X, double cOOR_Y, double cOOR_Z, double oD, Vector3D vH, Vector3D vC, 
            string showString, double heightforText, SReport sReport, bool isShowforUserLoads = false)
        {
            Vector3D vHeader = new Vector3D(vH.X, vH.Y, vH.Z);
            // A header is skewed when both its X and Z parts exceed 0.01.
            bool IsUserDir = vHeader.X.Abs() > 0.01 && vHeader.Z.Abs() > 0.01;

            NODE = nODE;
            Point3D point = new Point3D(cOOR_X / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_X, cOOR_Y / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Y, cOOR_Z / EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Z);
            this.T_V3D = new Extensions.TextVisual3D_JS(sReport.JOBNAME, Text_3D_Types.SLOADS_3D, nODE, point);

            if (heightforText != 1) T_V3D.Height = heightforText * ViewOptions.TxtGPS;
            else T_V3D.Height = 1 * Math.Max(((EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 300.0 / 25.4 : 300) * EL_PRITERO.GPS, 0.5 * oD) * ViewOptions.TxtGPS;

            T_V3D.Foreground = DForeground;
            if (isShowforUserLoads)
            {
                this.BorderBrush = Brushes.Red;
                T_V3D.BorderBrush = this.BorderBrush;
            }
            else
            {
                this.BorderBrush = Brushes.Yellow;
                T_V3D.BorderBrush = this.BorderBrush;
            }
            T_V3D.Background = DBackground;
            T_V3D.Padding = new System.Windows.Thickness(0.0);
            T_V3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // An empty showString is displayed as "No Loads".
            T_V3D.Text = (showString != "") ? showString : "No Loads";

            // A zero-length header puts the label 1.3 heights toward −X and 1.5 oD toward +Z. The
            // text runs along Z, reversed when vC points along +Z.
            if(vH.Length == 0)
            {
                T_V3D.Position = new Point3D(cOOR_X - 1.3 * T_V3D.Height, cOOR_Y, cOOR_Z + 1.5 * oD);

                if (vC.Z > 0.99) T_V3D.TextDirection = new Vector3D(0, 0, -1);
                else T_V3D.TextDirection = new Vector3D(0, 0, 1);

                T_V3D.UpDirection = new Vector3D(-1.0, 0.0, 0.0);
            }
            else
            {
                if (IsUserDir)
                {
                    // nv is the header turned 90° about Y and flipped when both parts are
                    // negative. For example, vH (0.6, 0, 0.8) gives nv (−0.8, 0, 0.6), which is
                    // kept.
                    Vector3D nv = new Vector3D(-vH.Z, 0.0, vH.X);
                    if(nv.X < 0 && nv.Z < 0) nv.Negate();

                    // At bend nodes the text snaps to a world axis. An X-dominant header (|X| ≥
                    // 0.707) runs along +Z, and the sign of X × Z picks the side of the
                    // half-diameter offset.
                    if (sReport.BendNodes.Contains(nODE))
                    {
                        if (vH.X.Abs() >= 0.707)
                        {
                            T_V3D.TextDirection = new Vector3D(0, 0, 1);
                            if (vH.X * vH.Z < 0) { T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z + 0.5 * oD); }
                            else { T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z - 0.5 * oD); }
                        }
                        else
                        {
                            T_V3D.TextDirection = new Vector3D(1, 0, 0);
                            if (vH.X * vH.Z < 0) { T_V3D.TextDirection = new Vector3D(1, 0, 0); T_V3D.Position = new Point3D(cOOR_X + 0.5 * oD, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z); }
                            else { T_V3D.TextDirection = new Vector3D(-1, 0, 0); T_V3D.Position = new Point3D(cOOR_X - 0.5 * oD, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z); }
                        }
                    }
                    else
                    {
                        T_V3D.Position = new Point3D(cOOR_X + 0.5 * oD * nv.X, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z + 0.5 * oD * nv.Z);
                        T_V3D.TextDirection = new Vector3D(nv.X, 0, nv.Z);
                    }

                }
                else
                {
                    // A header that is not skewed counts as Z-dominant above 0.78, and the text
                    // then runs along X, offset half a diameter to +X.
                    if (Math.Abs(vH.Z) > 0.78)
                    {
                        T_V3D.Position = new Point3D(cOOR_X + 0.5 * oD, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z);
                        if (vC.X > 0.99) T_V3D.TextDirection = new Vector3D(-1.0, 0.0, 0.0);
                        else T_V3D.TextDirection = new Vector3D(1.0, 0.0, 0.0);
                    }
                    else
                    {
                        T_V3D.Position = new Point3D(cOOR_X, cOOR_Y + 1.3 * T_V3D.Height, cOOR_Z + 0.5 * oD);
                        if (vC.Z > 0.99) T_V3D.TextDirection = new Vector3D(0, 0, -1);
                        else T_V3D.TextDirection = new Vector3D(0, 0, 1);
                    }
                }
                // World Y is up for every label with a non-zero header.
                T_V3D.UpDirection = new Vector3D(0.0, 1.0, 0.0);
            }

            ori_Y = T_V3D.Position.Y;
            T_V3D.PositionOrg = new Point3D(T_V3D.Position.X, T_V3D.Position.Y, T_V3D.Position.Z);
            if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, T_V3D, out TEXT_RELO_TBL tEXT_RELO_TBL))
            {
                T_V3D.Position = tEXT_RELO_TBL.Position;
                T_V3D.TextDirection = tEXT_RELO_TBL.TextDirection;
                T_V3D.UpDirection = tEXT_RELO_TBL.UpDirection;
                T_V3D.AddLeaderLineifNeeded();
                T_V3D.IsVisible = tEXT_RELO_TBL.IsVisible;
            }
        }
        /// <summary>
        /// Moves the label back by its own width along TextDirection, so its end lands where its
        /// start was. Each call moves it again.
        /// </summary>
        public void Shift()
        {
            Point3D nP = Point3D.Add(T_V3D.Position, -Width *  T_V3D.TextDirection);
            T_V3D.Position = nP;
            IsShifted = true;
        }
        /// <summary>
        /// Turns both TextDirection and UpDirection by −90° about world Y, then nudges the label
        /// half a height along each new direction. For example, TextDirection (1, 0, 0) becomes (0,
        /// 0, 1).
        /// </summary>
        public void Rotate()
        {
            double vx1 = T_V3D.TextDirection.X;
            double vy1 = T_V3D.TextDirection.Y;
            double vz1 = T_V3D.TextDirection.Z;
            double dAngle = -Math.PI * 90.0 / 180.0;
            double mSin = Math.Sin(dAngle);
            double mCos = Math.Cos(dAngle);

            Vector3D nv = new Vector3D(vx1 * mCos + vz1 * mSin, vy1, -vx1 * mSin + vz1 * mCos);
            nv.Normalize();
            T_V3D.TextDirection = nv;

            vx1 = T_V3D.UpDirection.X;
            vy1 = T_V3D.UpDirection.Y;
            vz1 = T_V3D.UpDirection.Z;
            dAngle = -Math.PI * 90.0 / 180.0;
            mSin = Math.Sin(dAngle);
            mCos = Math.Cos(dAngle);

            nv = new Vector3D(vx1 * mCos + vz1 * mSin, vy1, -vx1 * mSin + vz1 * mCos);
            nv.Normalize();
            T_V3D.UpDirection = nv;

            T_V3D.Position = Point3D.Add(T_V3D.Position, 0.5 * Height * T_V3D.TextDirection + 0.5 * Height * T_V3D.UpDirection);
            IsRotated = true;
        }

        /// <summary>
        /// Returns the distance from pT1 to the line through pT2 and pT3, the cross-product area
        /// divided by the base length. For example, origin, (1, 1, 0) and (−1, 1, 0) give 2 / 2 =
        /// 1. Coincident pT2 and pT3 divide by zero.
        /// </summary>
        public static double GetDistance(Point3D pT1, Point3D pT2, Point3D pT3)
        {
            Vector3D v12 = new Vector3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);
            Vector3D v13 = new Vector3D(pT3.X - pT1.X, pT3.Y - pT1.Y, pT3.Z - pT1.Z);
            double dDistance = Vector3D.CrossProduct(v12, v13).Length / System.Windows.Media.Media3D.Point3D.Subtract(pT2, pT3).Length;
            return dDistance;
        }
        /// <summary>
        /// Rotates pT2 by +90° about the vertical axis through pT1. For example, pT1 at the origin
        /// and pT2 (1, 0, 0) give about (0, 0, −1); cos(π/2) is not exactly zero, so tiny residues
        /// remain.
        /// </summary>
        public static Point3D RotatedPoint(Point3D pT1, Point3D pT2)
        {
            Point3D nP = new Point3D(pT2.X - pT1.X, pT2.Y - pT1.Y, pT2.Z - pT1.Z);
            double vx1 = nP.X;
            double vy1 = nP.Y;
            double vz1 = nP.Z;
            double dAngle = Math.PI * 90.0 / 180.0;
            double mSin = Math.Sin(dAngle);
            double mCos = Math.Cos(dAngle);

            nP = new Point3D(pT1.X + vx1 * mCos + vz1 * mSin, pT1.Y + vy1, pT1.Z + -vx1 * mSin + vz1 * mCos);
            return nP;
        }
    }

    public class STRESSES_TBL
    {
        public static string KeyValues { get; set; } = "LCASE_NUM;LCASE;LCASEDESC2;NODE;CODE_STRESS;ALLOW_STRESS;RATIO;DATE_INT";
        /// <summary>
        /// Converted from DATE_INT by the ToDateTime extension each time it is read.
        /// </summary>
        public System.DateTime DATE { get => DATE_INT.ToDateTime(); }
        public int NODE { get; set; } = 0; 
        public int FID { get; set; } = -1; 
        public double CODE_STRESS { get; set; } = 0.0;
        public double ALLOW_STRESS { get; set; } = 0.0;
        public double RATIO { get; set; } = 0.0;
        public int LCASE_NUM { get; set; } = 0;
        public string LCASE { get; set; } = "";
        public string LCASEDESC { get; set; } = "";
        public string LCASEDESC2 { get; set; } = "";
        public int DATE_INT { get; set; } = 0;
        /// <summary>
        /// Keeps only rows with the largest DATE_INT, then within each LCASE_NUM only the rows with
        /// the lowest FID. For example, FIDs 3, 5 and 7 in one case leave only 3.
        /// </summary>
        public static void RemoveSupersedData(List<STRESSES_TBL> sTRESSES_TBLs)
        {
            // Max throws on an empty sequence, so an empty list returns early.
            if (sTRESSES_TBLs.Count() == 0) return;

            int maxDateInt = sTRESSES_TBLs.Max(r => r.DATE_INT);
            sTRESSES_TBLs.RemoveAll(r => r.DATE_INT < maxDateInt);

            var delItems = from r1 in sTRESSES_TBLs
                           join r2 in sTRESSES_TBLs on r1.LCASE_NUM equals r2.LCASE_NUM
                           where r1.FID < r2.FID
                           select r2;

            // The join yields a row once per smaller-FID peer, so FID 7 above appears twice, and
            // the second Remove just returns false. ToList is needed because removing while the
            // query still enumerates the list would throw.
            foreach (STRESSES_TBL r in delItems.ToList())
            {
                sTRESSES_TBLs.Remove(r);
            }
        }
    }

    public class SUPP_TAG_TBL
    {
        public static string KeyValues { get; set; } = "NODE;TAG_STD;TAG_ENG;TAG_NOTE";

        public int TAG_FID { get; set; } = -1;

        public int NODE { get; set; } = 0;
        public string PSIZE { get; set; } = "-1";
        /// <summary>
        /// Derived from PSIZE on every read through the PSize_NPS extension.
        /// </summary>
        public string NPS { get => PSIZE.PSize_NPS(); }
        public string PIPESPEC { get; set; } = "-";
        public string C2_MATL { get; set; } = "-";
        public string DA_MAX_S { get; set; } = "-";
        public string LOADS { get; set; } = "-";
        public string TYPES { get; set; } = "-";
        public string DESIGN_TEMP { get; set; } = "-";

        private string tAG_STD = "";
        /// <summary>
        /// Tag setters upper-case their value, and a null value throws.
        /// </summary>
        public string TAG_STD { get => tAG_STD; set => tAG_STD = value.ToUpper(); }
        private string tAG_ENG = "";
        public string TAG_ENG { get => tAG_ENG; set => tAG_ENG = value.ToUpper(); }
        private string tAG_NOTE = "";
        /// <summary>
        /// Semicolons in the note become commas, so the note never holds the character that
        /// separates the KeyValues list.
        /// </summary>
        public string TAG_NOTE { get => tAG_NOTE; set => tAG_NOTE = value.Replace(";", ",").ToUpper(); }
    }
}
