/*
 * Builds 3D dimension annotations between two points as pipe meshes, dimension-line meshes and
 * text labels. The two axis-based constructors split the span into up to three axis-aligned legs,
 * pT1 to pT2 to pT3 to pT4. The direction-based constructor uses two legs instead: one along a
 * given direction, then one to the end point. Each leg is offset sideways and drawn as two
 * extension pipes joined by a dimension line, with a length label near its midpoint. Meshes go
 * into V3Ds, labels into T_V3Ds and plain segments into Line3Ds, and callers read these lists
 * after construction. IsValid later shows or hides the meshes, and spans that are diagonal in plan
 * get an extra plan-length dimension.
 */
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using Point3DExtensions = HelixToolkit.Wpf.Point3DExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    /// <summary>
    /// All geometry is computed once inside a constructor, and no shown member rebuilds it. A
    /// changed span therefore needs a new instance; afterwards only mesh visibility and the public
    /// flags change.
    /// </summary>
    public class DIM_3D
    {
        /// <summary>
        /// The digit names the path corner where an extension pipe starts and the letter names the
        /// offset point it reaches. So extline2B runs from pT2 to pT2B, and extline2A runs from pT2
        /// to pT2A.
        /// </summary>
        private MeshPipe3D extline1A;
        private MeshPipe3D extline2B;
        private MeshPipe3D extline2A;
        private MeshPipe3D extline3B;
        private MeshPipe3D extline3A;
        private MeshPipe3D extline4B;

        /// <summary>
        /// dimline1 joins pT1A and pT2B, dimline2 joins pT2A and pT3B, and dimline3 joins pT3A and
        /// pT4B. dimline4 is the extra plan-length line.
        /// </summary>
        private MeshDimLine3D dimline1;
        private MeshDimLine3D dimline2;
        private MeshDimLine3D dimline3;
        private MeshDimLine3D dimline4;

        /// <summary>
        /// Set only by the table-based constructor. The start row supplies the diameter and
        /// reference vector that drive all sizes and the layout choice, and the end row supplies
        /// the end node.
        /// </summary>
        private CII_EL_TBL eL_TBL_S;
        private CII_EL_TBL eL_TBL_E;
        private List<CII_COOR_TBL> cII_COOR_TBL;

        /// <summary>
        /// In the axis-based constructors each corner adds one axis delta to the previous one, so
        /// pT4 lands on the end point. Each A or B point is a corner shifted sideways, and a leg's
        /// dimension line runs from the A point of its first corner to the B point of its second.
        /// </summary>
        private Point3D pT1 ;
        private Point3D pT1A;
        private Point3D pT2 ;
        private Point3D pT2A ;
        private Point3D pT2B ;
        private Point3D pT3;
        private Point3D pT3A ;
        private Point3D pT3B  ;
        private Point3D pT4  ;
        private Point3D pT4B  ;



        public bool IsforColumn { get; set; } = false;


        /// <summary>
        /// Start corner of the dimension path.
        /// </summary>
        public Point3D PointS { get { return pT1; } }


        /// <summary>
        /// Corner reached after the third axis leg.
        /// </summary>
        public Point3D PointE { get { return pT4; } }






        /// <summary>
        /// Copied from the node-based constructor's isforChange argument.
        /// </summary>
        public bool IsforChange { get; set; } = false;

        public static Brush DBackground = null;
        public static Brush DForeground = Brushes.Black;
        /// <summary>
        /// Every pipe and dimension line takes this static brush as its Fill at construction.
        /// Reassigning the field therefore only affects dimensions built afterwards.
        /// </summary>
        public static Brush DForeground2 = Brushes.DarkRed;

        public static Brush DBorderBrush = null;

        /// <summary>
        /// Every pipe and dimension line created here is appended in leg order. The skewed trimming
        /// in the node-based constructor removes entries again.
        /// </summary>
        public List<MeshElement3D> V3Ds = new List<MeshElement3D>();
        /// <summary>
        /// Labels in the order they were added. In the node-based constructor a note label, when
        /// present, is added just before the first leg's length label.
        /// </summary>
        public List<RalleTro.Extensions.TextVisual3D_JS> T_V3Ds = new List<Extensions.TextVisual3D_JS>();
        private bool isValid = true;
        private bool isSelected = false;

        /// <summary>
        /// Axis deltas from start to end. The table-based constructor scales them by
        /// EL_PRITERO.GPS, and the other two take the raw point difference.
        /// </summary>
        private double dimX = 0;
        private double dimY = 0;
        private double dimZ = 0;

        /// <summary>
        /// The setter stores the flag and copies it to Visible on every mesh currently in V3Ds.
        /// Labels in T_V3Ds and meshes already removed from V3Ds are left as they are.
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                isValid = value;

                foreach (var item in V3Ds)
                {
                    item.Visible = this.isValid;
                }
            }
        }

        /// <summary>
        /// Assigned only by the node-based constructor, so the other constructors leave both at 0,
        /// and IsSameNodePair then matches only the pair (0, 0).
        /// </summary>
        public int NODE1 = 0;
        public int NODE2 = 0;

        /// <summary>
        /// True when the dimension runs between the two nodes, in either order.
        /// </summary>
        public bool IsSameNodePair(int nODE1, int nODE2) => (NODE1 == nODE1 && NODE2 == nODE2) || (NODE1 == nODE2 && NODE2 == nODE1);

        /// <summary>
        /// The node-based constructor adds three segments per drawn leg plus the plan line. The
        /// table-based one adds at most one, in some plan-line cases, and the direction-based one
        /// adds none.
        /// </summary>
        public List<Line3D> Line3Ds = new List<Line3D>();

        /// <summary>
        /// Looks up the start row for the start element's EL_FROM node and the end row for the end
        /// element's EL_TO node. It then lays out three axis legs whose order and offset sides
        /// depend on which delta is near zero and on the start element's reference vector. Text
        /// height, offset, pipe thickness and the skip threshold all derive from the start
        /// element's EL_OD.
        /// </summary>
        public DIM_3D(CII_EL_TBL _eL_TBL_S, CII_EL_TBL _eL_TBL_E, List<CII_COOR_TBL> _cII_COOR_TBL, MyPrograms myProgram, bool isPerComparisonTable = false, bool isfor2D = false)
        {
            double c;
            double a;
            double b;

            double d ;


            // Divisor that turns the millimetre-based constants below into inches: 25.4 for inch
            // models, 1 otherwise.
            double UNIT_M = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;

            string s1 = "";
            string s2 = "";
            string s3 = "";

            // Label height is the larger of 400 divided by UNIT_M and half the start diameter,
            // then scaled by GPS and TxtGPS. For example, with mm, OD 1000 and both factors 1,
            // max(400, 500) gives 500.
            double height = Math.Max(400.0 / (double)UNIT_M, 0.5 * _eL_TBL_S.EL_OD) * EL_PRITERO.GPS * ViewOptions.TxtGPS;
            // The four labels share one style. tX, tY and tZ caption the first, second and third
            // leg, whatever axis each runs along, and tXv captions the plan-length line.
            TextVisual3D_JS tX = new TextVisual3D_JS("", Text_3D_Types.COOR_3D, (int)_eL_TBL_S.EL_FROM, new Point3D(0, 0, 0));
            tX.Height = height;
            tX.Foreground = new SolidColorBrush(Colors.Black);
            tX.Background = Brushes.WhiteSmoke.ApplyTranspancy(50);
            tX.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);
            TextVisual3D_JS tY = new TextVisual3D_JS("", Text_3D_Types.COOR_3D, (int)_eL_TBL_S.EL_FROM, new Point3D(0, 0, 0));
            tY.Height = height;
            tY.Foreground = new SolidColorBrush(Colors.Black);
            tY.Background = Brushes.WhiteSmoke.ApplyTranspancy(50);
            tY.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tZ = new TextVisual3D_JS("", Text_3D_Types.COOR_3D, (int)_eL_TBL_S.EL_FROM, new Point3D(0, 0, 0));
            tZ.Height = height;
            tZ.Foreground = new SolidColorBrush(Colors.Black);
            tZ.Background = Brushes.WhiteSmoke.ApplyTranspancy(50);
            tZ.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tXv = new TextVisual3D_JS("", Text_3D_Types.COOR_3D, (int)_eL_TBL_S.EL_FROM, new Point3D(0, 0, 0));
            tXv.Height = height;
            tXv.Foreground = new SolidColorBrush(Colors.Black);
            tXv.Background = Brushes.WhiteSmoke.ApplyTranspancy(50);
            tXv.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);



            eL_TBL_S = _eL_TBL_S;
            eL_TBL_E = _eL_TBL_E;
            cII_COOR_TBL = _cII_COOR_TBL;


            CII_COOR_TBL p;
            CII_COOR_TBL s;
            // First() throws when nothing matches, so the coordinate list has to contain the nodes
            // asked for in the chosen mode.
            if (myProgram == MyPrograms.sPDFViewer)
            {
                // In this mode both the node and the element's EL_REF_FID must match, so a row for
                // the same node under another reference is not picked.
                p = cII_COOR_TBL.Where(r => r.COOR_NODE == eL_TBL_S.EL_FROM && r.COOR_FID == eL_TBL_S.EL_REF_FID).First();
                s = cII_COOR_TBL.Where(r => r.COOR_NODE == eL_TBL_E.EL_TO && r.COOR_FID == eL_TBL_E.EL_REF_FID).First();
            }                                                                             
            else if (myProgram == MyPrograms.SGen & isPerComparisonTable)
            {
                // Comparison-table mode ignores the elements' nodes and spans from the first row
                // of the list to the last.
                p = cII_COOR_TBL.First();
                s = cII_COOR_TBL.Last();
            }
            else
            {
                // Otherwise the first row with the matching node is used, whatever its reference.
                p = cII_COOR_TBL.Where(r => r.COOR_NODE == eL_TBL_S.EL_FROM).First();
                s = cII_COOR_TBL.Where(r => r.COOR_NODE == eL_TBL_E.EL_TO).First();

            }

            // Leg lengths come from the COOR_X/Y/Z difference of the two rows. The start corner
            // pT1 below is taken from the COOR_X9/Y9/Z9 values of the start row instead.
            dimX = (s.COOR_X - p.COOR_X) * EL_PRITERO.GPS;
            dimY = (s.COOR_Y - p.COOR_Y) * EL_PRITERO.GPS;
            dimZ = (s.COOR_Z - p.COOR_Z) * EL_PRITERO.GPS;

            // Sideways offset of every dimension line from its corner: one scaled diameter plus
            // one label height.
            a = eL_TBL_S.EL_OD * EL_PRITERO.GPS + height;



            // Pipe thickness is 0.2 × scaled diameter capped at 16 (divided by UNIT_M), then
            // multiplied by GPS, then floored at 0.025 × scaled diameter. With mm and GPS 1, OD
            // 100 gives min(20, 16) = 16 and max(16, 2.5) = 16, while OD 40 gives 8.
            d = Math.Min(0.20 * eL_TBL_S.EL_OD * EL_PRITERO.GPS, (16.0 / UNIT_M));
            d = d * EL_PRITERO.GPS;
            d = Math.Max(d, 0.025 * eL_TBL_S.EL_OD * EL_PRITERO.GPS);


            // Half the scaled diameter. An axis delta below it counts as zero when choosing the
            // layout, and a leg not longer than it is not drawn at all.
            c = 0.5 * eL_TBL_S.EL_OD * EL_PRITERO.GPS;

            // For a level span (Y change below c), the order is X, Y, Z when the start reference
            // vector is mostly along X (component above 0.7), otherwise Z, Y, X.
            if (Math.Abs(dimY) < c)
            {
                if (Math.Abs(eL_TBL_S.EL_REF_VX) > 0.7)
                {
                    // Each B point is the previous A point plus the same delta as its corner, so
                    // every dimension line stays parallel to the leg it measures.
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
                    pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                    s1 = "X";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + a, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
                else
                {
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    // With Z first, the second leg's offset pT2A moves along X instead of Y,
                    // putting the vertical dimension beside the path rather than above it.
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + a, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY , pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + a,pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";

                }
            }
            else if (Math.Abs(dimX) < c)
            {
                // For a span in the YZ plane (X change below c), the order is Z, Y, X when the
                // reference vector is mostly along Z, otherwise Y, X, Z. The offsets go mostly
                // along X.
                if (Math.Abs(eL_TBL_S.EL_REF_VZ) > 0.7)
                {
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X + a, pT1.Y, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + a, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";

                }
                else
                {
                    // The Y-first order here is also the fallback when the reference vector is not
                    // mostly along Z.
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                    // In 2D mode the first offset goes to −X instead of +X. The first label's up
                    // direction is then forced to −X further down.
                    if (isfor2D)
                    {
                        pT1A = new Point3D(pT1.X - a, pT1.Y, pT1.Z);
                    }
                    else
                    {
                        pT1A = new Point3D(pT1.X + a, pT1.Y, pT1.Z);
                    }

                    pT2B = new Vector3D(0, dimY, 0) + pT1A;

                    s1 = "Y";

                    pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + a, pT2.Z);
                    pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                    s2 = "X";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X+ a, pT3.Y, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y , pT3A.Z + dimZ);

                    s3 = "Z";
                }
            }
            else if (Math.Abs(dimZ) < c)
            {
                // For a span in the XY plane (Z change below c), the order is X, Y, Z when the
                // reference vector is mostly along X, otherwise Y, X, Z. In 2D the offsets stay in
                // the XY plane; in 3D the first two offsets go along +Z.
                if (Math.Abs(eL_TBL_S.EL_REF_VX) > 0.7)
                {
                    if (isfor2D)
                    {
                        // 2D, X first: the first and third offsets rise in Y and the second moves
                        // along +X.
                        pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                        pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                        pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
                        pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                        s1 = "X";

                        pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                        pT2A = new Point3D(pT2.X + a, pT2.Y, pT2.Z);
                        pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                        s2 = "Y";

                        pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                        pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                        pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                        s3 = "Z";
                    }
                    else
                    {
                        // 3D: the first two offsets lift out of the XY plane along +Z and only the
                        // third rises in Y.
                        pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                        pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                        pT1A = new Point3D(pT1.X, pT1.Y, pT1.Z+a);
                        pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                        s1 = "X";

                        pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                        pT2A = new Point3D(pT2.X, pT2.Y, pT2.Z + a);
                        pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                        s2 = "Y";

                        pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                        pT3A = new Point3D(pT3.X, pT3.Y+a, pT3.Z);
                        pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                        s3 = "Z";
                    }
                }
                else
                {
                    if (isfor2D)
                    {
                        // 2D, Y first: the first offset goes to −X and the other two rise in Y.
                        pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                        pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                        pT1A = new Point3D(pT1.X - a, pT1.Y, pT1.Z);
                        pT2B = new Point3D(pT1A.X, pT1A.Y + dimY, pT1A.Z);

                        s1 = "Y";

                        pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                        pT2A = new Point3D(pT2.X, pT2.Y + a, pT2.Z);
                        pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                        s2 = "X";

                        pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                        pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                        pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                        s3 = "Z";
                    }
                    else
                    {
                        // 3D, Y first: the first two offsets go along +Z and the third rises in Y.
                        pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                        pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                        pT1A = new Point3D(pT1.X, pT1.Y, pT1.Z + a);
                        pT2B = new Point3D(pT1A.X, pT1A.Y + dimY, pT1A.Z);

                        s1 = "Y";

                        pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                        pT2A = new Point3D(pT2.X, pT2.Y, pT2.Z+ a );
                        pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                        s2 = "X";

                        pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                        pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                        pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                        s3 = "Z";
                    }
                }

                
            }
            else
            {

                // When all three deltas are significant, the order follows the dominant reference
                // component: X, Y, Z for X; Z, Y, X for Z; and Y, X, Z otherwise.
                if (Math.Abs(eL_TBL_S.EL_REF_VX) > 0.7)
                {
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
                    pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                    s1 = "X";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + a, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
                else if (Math.Abs(eL_TBL_S.EL_REF_VZ) > 0.7)
                {
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + a, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";

                }
                else
                {
                    // Fallback when neither the X nor the Z reference component exceeds 0.7, for
                    // example a mostly vertical reference vector.
                    pT1 = new Point3D(p.COOR_X9 * EL_PRITERO.GPS, p.COOR_Y9 * EL_PRITERO.GPS, p.COOR_Z9 * EL_PRITERO.GPS);
                    pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                    pT1A = new Point3D(pT1.X + a, pT1.Y, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y + dimY, pT1A.Z);

                    s1 = "Y";

                    pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + a, pT2.Z);
                    pT3B = new Point3D(pT2A.X + dimX , pT2A.Y, pT2A.Z);

                    s2 = "X";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + a, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }


            }

                   

            // The first leg is drawn only when longer than c. A skipped leg still leaves its
            // corners in place, so the later legs start from the same points.
            if (Point3DExtensions.DistanceTo(pT1, pT2) > c)
            {

                #region UnderLines


                // Pipe from the start corner to its offset point, a second pipe from pT2 to pT2B,
                // and the dimension line between the two offset points. All are d thick and filled
                // with DForeground2.
                extline1A = new MeshPipe3D();
                extline1A.Point1 = pT1;
                extline1A.Point2 = pT1A;
                extline1A.Diameter = d;               
                extline1A.Create();
                extline1A.Fill = DForeground2;


                extline2B = new MeshPipe3D();
                extline2B.Point1 = pT2;
                extline2B.Point2 = pT2B;
                extline2B.Diameter = d;
                extline2B.Create();
                extline2B.Fill = DForeground2;

                dimline1 = new MeshDimLine3D();
                dimline1.Point1 = pT1A;
                dimline1.Point2 = pT2B;
                dimline1.Diameter = d;
                dimline1.Create();
                dimline1.Fill = DForeground2;

                V3Ds.Add(extline1A);
                V3Ds.Add(extline2B);
                V3Ds.Add(dimline1);


                #endregion

                // Leg length divided by GPS, so the label shows model units formatted for the
                // current length unit.
                tX.Text = RalleTro.Extensions.DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(pT1, pT2)/ EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                // X legs use up +Y when the offset point is more than 1 × GPS above the corner,
                // otherwise −Z. Y and Z legs use up −X when the offset lies more than 1 × GPS
                // toward +X, otherwise +Z for Y legs and +Y for Z legs.
                switch (s1)
                {
                    case "X":
                        tX.TextDirection = new Vector3D(1, 0, 0);
                        if (pT1A.Y > pT1.Y + 1 * EL_PRITERO.GPS)
                        {
                            tX.UpDirection = new Vector3D(0, 1, 0);
                        }
                        else
                        {
                            tX.UpDirection = new Vector3D(0, 0, -1);
                        }
                        break;
                    case "Y":
                        tX.TextDirection = new Vector3D(0, 1, 0);
                        // In 2D the Y label always uses up −X, matching the −X first offset chosen
                        // for 2D.
                        if (isfor2D)
                        {
                            tX.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            if (pT1A.X > pT1.X + 1 * EL_PRITERO.GPS)
                            {
                                tX.UpDirection = new Vector3D(-1, 0, 0);
                            }
                            else
                            {
                                tX.UpDirection = new Vector3D(0, 0, 1);
                            }
                        }

                        break;
                    case "Z":
                        tX.TextDirection = new Vector3D(0, 0, 1);
                        if (pT1A.X > pT1.X + 1 * EL_PRITERO.GPS)
                        {
                            tX.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tX.UpDirection = new Vector3D(0, 1, 0);
                        }
                        break;
                    default:
                        break;
                }

                // The label sits at the dimension line's midpoint, pushed 0.6 label heights along
                // its up direction. For offset points at x 0 and 2000, up +Y and height 200, that
                // gives x 1000 and 120 above the line.
                tX.Position = new Point3D(0.5 * (pT1A.X + pT2B.X) + 0.6 * tX.UpDirection.X * height, 0.5 * (pT1A.Y + pT2B.Y) + 0.6 * tX.UpDirection.Y * height, 0.5 * (pT1A.Z + pT2B.Z) + 0.6 * tX.UpDirection.Z * height);

                T_V3Ds.Add(tX);

            }

            // Second leg, drawn between pT2 and pT3 with the offset points pT2A and pT3B and the
            // same skip rule.
            if (Point3DExtensions.DistanceTo(pT2, pT3) > c)
            {

                #region UnderLines

                extline2A = new MeshPipe3D();
                extline2A.Point1 = pT2;
                extline2A.Point2 = pT2A;
                extline2A.Diameter = d;
                extline2A.Create();
                extline2A.Fill = DForeground2;




                extline3B = new MeshPipe3D();
                extline3B.Point1 = pT3;
                extline3B.Point2 = pT3B;
                extline3B.Diameter = d;
                extline3B.Create();
                extline3B.Fill = DForeground2;

                dimline2 = new MeshDimLine3D();
                dimline2.Point1 = pT2A;
                dimline2.Point2 = pT3B;
                dimline2.Diameter = d;
                dimline2.Create();
                dimline2.Fill = DForeground2;



                V3Ds.Add(extline2A);
                V3Ds.Add(extline3B);
                V3Ds.Add(dimline2);

                #endregion
                tY.Text = DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(pT2, pT3) / EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                // Same up-direction rule, tested on pT2A against pT2, with no 2D special case for
                // Y.
                switch (s2)
                {
                    case "X":
                        tY.TextDirection = new Vector3D(1, 0, 0);
                        if (pT2A.Y > pT2.Y + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(0, 1, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 0, -1);
                        }
                        break;
                    case "Y":
                        tY.TextDirection = new Vector3D(0, 1, 0);
                        if (pT2A.X > pT2.X + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 0, 1);
                        }
                        break;
                    case "Z":
                        tY.TextDirection = new Vector3D(0, 0, 1);
                        if (pT2A.X > pT2.X + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 1, 0);
                        }
                        break;
                    default:
                        break;
                }

                tY.Position = new Point3D(0.5 * (pT2A.X + pT3B.X) + 0.6 * tY.UpDirection.X * height, 0.5 * (pT2A.Y + pT3B.Y) + 0.6 * tY.UpDirection.Y * height, 0.5 * (pT2A.Z + pT3B.Z) + 0.6 * tY.UpDirection.Z * height);

                T_V3Ds.Add(tY);
            }

            // Third leg, between pT3 and pT4, with the offset points pT3A and pT4B.
            if (Point3DExtensions.DistanceTo(pT3, pT4) > c)
            {

                #region UnderLines

                extline3A = new MeshPipe3D();
                extline3A.Point1 = pT3;
                extline3A.Point2 = pT3A;
                extline3A.Diameter = d;
                extline3A.Create();
                extline3A.Fill = DForeground2;



                extline4B = new MeshPipe3D();
                extline4B.Point1 = pT4;
                extline4B.Point2 = pT4B;
                extline4B.Diameter = d;
                extline4B.Create();
                extline4B.Fill = DForeground2;

                dimline3 = new MeshDimLine3D();
                dimline3.Point1 = pT3A;
                dimline3.Point2 = pT4B;
                dimline3.Diameter = d;
                dimline3.Create();
                dimline3.Fill = DForeground2;

                V3Ds.Add(extline3A);
                V3Ds.Add(extline4B);
                V3Ds.Add(dimline3);

                #endregion
                tZ.Text = DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(pT3, pT4) / EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                // Same up-direction rule, tested on pT3A against pT3.
                switch (s3)
                {
                    case "X":
                        tZ.TextDirection = new Vector3D(1, 0, 0);
                        if (pT3A.Y > pT3.Y + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(0, 1, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 0, -1);
                        }
                        break;
                    case "Y":
                        tZ.TextDirection = new Vector3D(0, 1, 0);
                        if (pT3A.X > pT3.X + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 0, 1);
                        }
                        break;
                    case "Z":
                        tZ.TextDirection = new Vector3D(0, 0, 1);
                        if (pT3A.X > pT3.X + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 1, 0);
                        }
                        break;
                    default:
                        break;
                }

                tZ.Position = new Point3D(0.5 * (pT3A.X + pT4B.X) + 0.6 * tZ.UpDirection.X * height, 0.5 * (pT3A.Y + pT4B.Y) + 0.6 * tZ.UpDirection.Y * height, 0.5 * (pT3A.Z + pT4B.Z) + 0.6 * tZ.UpDirection.Z * height);

                T_V3Ds.Add(tZ);
            }

            #region Vertical Dimline
            // Plan direction of the whole span with Y dropped. Normalizing only when the length is
            // non-zero leaves a purely vertical span at the zero vector, which then fails the test
            // below.
            Vector3D dimDirectione = new Vector3D((pT4.X - pT1.X), 0, (pT4.Z - pT1.Z));
            if (dimDirectione.Length > 0) dimDirectione.Normalize();
            // The plan dimension is added only when the span runs diagonally in plan (both X and Z
            // parts above 0.01). The start or the end element's reference vector must also be
            // diagonal in plan.
            if (DoubleExtensions.Abs(dimDirectione.X) > 0.01 && DoubleExtensions.Abs(dimDirectione.Z) > 0.01 && ((DoubleExtensions.Abs(eL_TBL_S.EL_REF_VX) > 0.01 && DoubleExtensions.Abs(eL_TBL_S.EL_REF_VZ) > 0.01)|| (DoubleExtensions.Abs(eL_TBL_E.EL_REF_VX) > 0.01 && DoubleExtensions.Abs(eL_TBL_E.EL_REF_VZ) > 0.01)))
            {
                // The label lies flat along the plan direction with up +Y, pushed 0.6 heights
                // upward from its line's midpoint.
                tXv.TextDirection = dimDirectione;
                tXv.UpDirection = new Vector3D(0, 1, 0);

                // When the first leg is vertical, the line joins pT2A and pT4B, and the label
                // measures the plan distance from pT2 to pT4. With GPS 1, dimX 300 and dimZ 400
                // give 500.
                if (s1 == "Y")
                {
                    dimline4 = new MeshDimLine3D();
                    dimline4.Point1 = pT2A;
                    dimline4.Point2 = pT4B;
                    dimline4.Diameter = d;
                    dimline4.Create();
                    dimline4.Fill = DForeground2;

                    V3Ds.Add(dimline4);

                    tXv.Text = DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(new Point3D(pT2.X, 0, pT2.Z), new Point3D(pT4.X, 0, pT4.Z)) / EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                    tXv.Position = new Point3D(0.5 * (pT2A.X + pT4B.X) + 0.6 * tXv.UpDirection.X * height, 0.5 * (pT2A.Y + pT4B.Y) + 0.6 * tXv.UpDirection.Y * height, 0.5 * (pT2A.Z + pT4B.Z) + 0.6 * tXv.UpDirection.Z * height);
                }
                else if (s3 == "Y")
                {
                    dimline4 = new MeshDimLine3D();
                    dimline4.Point1 = pT1A;
                    dimline4.Point2 = pT3A;
                    dimline4.Diameter = d;
                    dimline4.Create();
                    dimline4.Fill = DForeground2;

                    Line3Ds.Add(new Line3D(pT1A, pT3A));

                    tXv.Text = DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(new Point3D(pT1.X, 0, pT1.Z), new Point3D(pT3.X, 0, pT3.Z)) / EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                    tXv.Position = new Point3D(0.5 * (pT1A.X + pT3A.X) + 0.6 * tXv.UpDirection.X * height, 0.5 * (pT1A.Y + pT3A.Y) + 0.6 * tXv.UpDirection.Y * height, 0.5 * (pT1A.Z + pT3A.Z) + 0.6 * tXv.UpDirection.Z * height);
                }
                else
                {
                    // Otherwise the line runs from the first offset pT1A to the last, pT4B, and
                    // the label measures the plan distance from pT1 to pT4.
                    dimline4 = new MeshDimLine3D();
                    dimline4.Point1 = pT1A;
                    dimline4.Point2 = pT4B;
                    dimline4.Diameter = d;
                    dimline4.Create();
                    dimline4.Fill = DForeground2;

                    Line3Ds.Add(new Line3D(pT1A, pT4B));

                    tXv.Text = DoubleExtensions.ToDisplayCoord((Point3DExtensions.DistanceTo(new Point3D(pT1.X, 0, pT1.Z), new Point3D(pT4.X, 0, pT4.Z)) / EL_PRITERO.GPS), EL_PRITERO.UNIT_L);

                    tXv.Position = new Point3D(0.5 * (pT1A.X + pT4B.X) + 0.6 * tXv.UpDirection.X * height, 0.5 * (pT1A.Y + pT4B.Y) + 0.6 * tXv.UpDirection.Y * height, 0.5 * (pT1A.Z + pT4B.Z) + 0.6 * tXv.UpDirection.Z * height);
                }

                // tXv joins T_V3Ds only when the plan condition holds.
                T_V3Ds.Add(tXv);
            }
            #endregion
        }

        public int NODE_S = 0;
        public int NODE_E = 0;

        /// <summary>
        /// Takes the two points as given, with no GPS scaling, and picks the leg order from the
        /// span's own direction. It also records segments in Line3Ds and reference coordinates on
        /// each label, and may add the caller's note nPS beside the first label. With a report it
        /// applies saved label relocations, and with isAlreadyShownSkewed it trims a plan-diagonal
        /// span down to its plan dimension.
        /// </summary>
        public DIM_3D(int _nODE1, int _nODE2, Point3D _pT1, Point3D _pT2, double oD, double heightforText, bool isforChange, bool isAlreadyShownSkewed, SReport sReport, ref string nPS)
        {
            IsforChange = isforChange;

            int tqqw;
            // isSkewed is true when the points differ by more than 0.1 in both X and Z.
            Vector3D v2 = Point3D.Subtract(_pT1, _pT2);
            if (DoubleExtensions.Abs(v2.X) > 0.1 && DoubleExtensions.Abs(v2.Z) > 0.1)
            {
                tqqw = 1;
            }
            else
            {
                tqqw = 0;
            }
            bool isSkewed = tqqw == 1;


            NODE1 = _nODE1;
            NODE2 = _nODE2;

            double c;
            double d;
            double e;

            double UNIT_M = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;

            string s1 = "";
            string s2 = "";
            string s3 = "";


            // tLine starts as a placeholder with node 0. It is replaced by a real note label only
            // when nPS is still non-empty at the first label's placement, and the report step
            // skips it while its Node is 0.
            TextVisual3D_JS tLine = new TextVisual3D_JS(sReport != null ? sReport.JOBNAME : "", Text_3D_Types.DIM_3D, 0, new Point3D(0,0,0));

            TextVisual3D_JS tX = new TextVisual3D_JS(sReport != null ? sReport.JOBNAME : "", Text_3D_Types.DIM_3D, _nODE1, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            // A heightforText of exactly 1 selects the default height: the larger of a
            // unit-dependent constant times GPS and half of oD, times TxtGPS. Any other value is
            // used directly, times TxtGPS.
            if (heightforText != 1)
                tX.Height = heightforText * ViewOptions.TxtGPS;
            else
                tX.Height = 1 * Math.Max((EL_PRITERO.UNIT_L == Unit_Ls.inch ? 7.874015748031496 : 200) * EL_PRITERO.GPS, 0.5 * oD) * ViewOptions.TxtGPS;


            tX.Foreground =  new SolidColorBrush(Colors.Black);
            tX.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tY = new TextVisual3D_JS(sReport != null ? sReport.JOBNAME : "", Text_3D_Types.DIM_3D, _nODE1, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            // tY, tZ and tXv copy tX's height, so every label of one dimension has the same size.
            tY.Height = tX.Height;
            tY.Foreground =  new SolidColorBrush(Colors.Black);
            tY.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tZ = new TextVisual3D_JS(sReport != null ? sReport.JOBNAME : "", Text_3D_Types.DIM_3D, _nODE1, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            tZ.Height = tX.Height;
            tZ.Foreground =  new SolidColorBrush(Colors.Black);
            tZ.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tXv = new TextVisual3D_JS(sReport != null ? sReport.JOBNAME : "", Text_3D_Types.DIM_3D, _nODE1, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            tXv.Height = tX.Height;
            tXv.Foreground =  new SolidColorBrush(Colors.Black);
            tXv.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            dimX = _pT2.X - _pT1.X;
            dimY = _pT2.Y - _pT1.Y;
            dimZ = _pT2.Z - _pT1.Z;

            // Unit direction of the span. It takes over the element reference vector's role in
            // choosing the leg order.
            System.Windows.Media.Media3D.Vector3D vDir1 = new System.Windows.Media.Media3D.Vector3D(dimX, dimY, dimZ);
            vDir1.Normalize();

            // c is the sideways offset here (diameter plus label height), the role that a plays in
            // the table-based constructor.
            c = oD + tX.Height;

            // Pipe thickness is a tenth of the given text height or, by default, a fifth of oD. It
            // is then capped at 16 (per UNIT_M) × GPS and floored at 0.025 × oD. With mm, GPS 1,
            // TxtGPS 1 and oD 200, that is 40, capped to 16, and max(16, 5) stays 16.
            if (heightforText != 1)
                d = 0.10 * heightforText * ViewOptions.TxtGPS;
            else
                d = 0.2 * oD * ViewOptions.TxtGPS;

            d = Math.Min(d, (16.0 / UNIT_M) * EL_PRITERO.GPS);
            d = Math.Max(d, 0.025 * oD);

            // e is both the near-zero threshold for the layout choice and the minimum length for a
            // leg to be drawn.
            e = 0.5 * oD;


            // Same four-way layout as the table-based constructor, keyed on the span's unit
            // direction. The YZ case has no 2D variant, and the XY case always offsets the first
            // two legs along +Z.
            if (Math.Abs(dimY) < e)
            {

                // Delta is Mainly along Xg, dimension lines are parallel to Xg
                if (Math.Abs(vDir1.X) > 0.7)
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y + c, pT1.Z);
                    pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                    s1 = "X";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + c, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
                else
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X, pT1.Y + c, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + c, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";

                }
            }
            else if (Math.Abs(dimX) < e)
            {
                // In the YZ plane, Z first when the span itself runs mostly along Z, with offsets
                // along +X for the first two legs.
                if (Math.Abs(vDir1.Z) > 0.7)
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X + c, pT1.Y, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + c, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";

                }
                else
                {
                    // Y first in the YZ plane; the first and third offsets go along +X and the
                    // second rises in Y.
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                    pT1A = new Point3D(pT1.X + c, pT1.Y, pT1.Z);
                    pT2B = pT1A + new System.Windows.Media.Media3D.Vector3D(0, dimY, 0);

                    s1 = "Y";

                    pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + c, pT2.Z);
                    pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                    s2 = "X";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X + c, pT3.Y, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
            }
            else if (Math.Abs(dimZ) < e)
            {
                // In the XY plane, X first when the span runs mostly along X; the first two
                // offsets lift along +Z.
                if (Math.Abs(vDir1.X) > 0.7)
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y, pT1.Z + c);
                    pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                    s1 = "X";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y, pT2.Z + c);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";

                }
                else
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y, pT1.Z + c);
                    pT2B = new Point3D(pT1A.X, pT1A.Y + dimY, pT1A.Z);

                    s1 = "Y";

                    pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y, pT2.Z + c);
                    pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                    s2 = "X";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
            }
            else
            {
                // Diagonal span: X, Y, Z when mostly along X, Z, Y, X when mostly along Z,
                // otherwise Y, X, Z.
                if (Math.Abs(vDir1.X) > 0.7)
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X + dimX, pT1.Y, pT1.Z);

                    pT1A = new Point3D(pT1.X, pT1.Y + c, pT1.Z);
                    pT2B = new Point3D(pT1A.X + dimX, pT1A.Y, pT1A.Z);

                    s1 = "X";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + c, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";

                }
                else if (Math.Abs(vDir1.Z) > 0.7)
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y, pT1.Z + dimZ);

                    pT1A = new Point3D(pT1.X, pT1.Y + c, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y, pT1A.Z + dimZ);

                    s1 = "Z";

                    pT3 = new Point3D(pT2.X, pT2.Y + dimY, pT2.Z);
                    pT2A = new Point3D(pT2.X + c, pT2.Y, pT2.Z);
                    pT3B = new Point3D(pT2A.X, pT2A.Y + dimY, pT2A.Z);

                    s2 = "Y";

                    pT4 = new Point3D(pT3.X + dimX, pT3.Y, pT3.Z);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X + dimX, pT3A.Y, pT3A.Z);

                    s3 = "X";
                }
                else
                {
                    pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
                    pT2 = new Point3D(pT1.X, pT1.Y + dimY, pT1.Z);

                    pT1A = new Point3D(pT1.X + c, pT1.Y, pT1.Z);
                    pT2B = new Point3D(pT1A.X, pT1A.Y + dimY, pT1A.Z);

                    s1 = "Y";

                    pT3 = new Point3D(pT2.X + dimX, pT2.Y, pT2.Z);
                    pT2A = new Point3D(pT2.X, pT2.Y + c, pT2.Z);
                    pT3B = new Point3D(pT2A.X + dimX, pT2A.Y, pT2A.Z);

                    s2 = "X";

                    pT4 = new Point3D(pT3.X, pT3.Y, pT3.Z + dimZ);
                    pT3A = new Point3D(pT3.X, pT3.Y + c, pT3.Z);
                    pT4B = new Point3D(pT3A.X, pT3A.Y, pT3A.Z + dimZ);

                    s3 = "Z";
                }
            }
            

            // First leg. Besides the meshes, three Line3D segments mirror the two extension pipes
            // and the dimension line.
            if (Point3DExtensions.DistanceTo(pT1, pT2) > e)
            {

                extline1A = new MeshPipe3D();
                extline1A.Point1 = pT1;
                extline1A.Point2 = pT1A;
                extline1A.Diameter = d;
                extline1A.Create();
                extline1A.Fill = DForeground2;


                extline2B = new MeshPipe3D();
                extline2B.Point1 = pT2;
                extline2B.Point2 = pT2B;
                extline2B.Diameter = d;
                extline2B.Create();
                extline2B.Fill = DForeground2;

                dimline1 = new MeshDimLine3D();
                dimline1.Point1 = pT1A;
                dimline1.Point2 = pT2B;
                dimline1.Diameter = d;
                dimline1.Create();
                dimline1.Fill = DForeground2;

                Line3Ds.Add(new Line3D(pT1, pT1A));
                Line3Ds.Add(new Line3D(pT2, pT2B));
                Line3Ds.Add(new Line3D(pT1A, pT2B));

                V3Ds.Add(extline1A);
                V3Ds.Add(extline2B);
                V3Ds.Add(dimline1);
                // CoordsRef is the dimension line's midpoint and CoordsCenter the measured leg's
                // midpoint. Both are divided by GPS and offset by the negated static CII_COOR_TBL
                // shift values.
                tX.CoordsRef = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1A.ToVector3D() * 0.5, pT2B.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                tX.CoordsCenter = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1.ToVector3D() * 0.5, pT2.ToVector3D() * 0.5) / EL_PRITERO.GPS);

                tX.Text = (Point3DExtensions.DistanceTo(pT1, pT2) / EL_PRITERO.GPS).ToDisplayCoord(EL_PRITERO.UNIT_L);

                // X and Z legs check whether the label fits, taking text length × half a label
                // height as its rough width. A longer leg keeps the text along its axis; a shorter
                // one turns it along +Y, left-aligned. For example, '1250' at height 200 needs
                // 400, so a 300 leg turns its text.
                switch (s1)
                {
                    case "X":
                        if (Point3DExtensions.DistanceTo(pT1, pT2) > (tX.Text.Length * 0.5 * tX.Height))
                        {
                            tX.TextDirection = new Vector3D(1, 0, 0);
                            if (pT1A.Y > pT1.Y + 1)
                            {
                                tX.UpDirection = new Vector3D(0, 1, 0);
                            }
                            else
                            {
                                tX.UpDirection = new Vector3D(0, 0, -1);
                            }
                        }
                        else
                        {
                            tX.TextDirection = new Vector3D(0, 1, 0);
                            tX.UpDirection = new Vector3D(-1, 0, 0);
                            tX.HorizontalAlignment = HorizontalAlignment.Left;
                            // Turning the text drops the note: nPS is cleared, and the caller sees
                            // the empty string through the ref parameter.
                            if (nPS != "") nPS = "";
                        }
                        break;
                    case "Y":
                        tX.TextDirection = new Vector3D(0, 1, 0);
                        if (pT1A.X > pT1.X + 1 * EL_PRITERO.GPS)
                        {
                            tX.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tX.UpDirection = new Vector3D(0, 0, 1);
                        }
                        break;
                    case "Z":
                        if (Point3DExtensions.DistanceTo(pT1, pT2) > (tX.Text.Length * 0.5 * tX.Height))
                        {
                            tX.TextDirection = new Vector3D(0, 0, 1);
                            if (pT1A.X > pT1.X + 1 * EL_PRITERO.GPS)
                            {
                                tX.UpDirection = new Vector3D(-1, 0, 0);
                            }
                            else
                            {
                                tX.UpDirection = new Vector3D(0, 1, 0);
                            }
                        }
                        else
                        {
                            tX.TextDirection = new Vector3D(0, 1, 0);
                            tX.UpDirection = new Vector3D(0, 0, 1);
                            tX.HorizontalAlignment = HorizontalAlignment.Left;
                            if (nPS != "") nPS = "";
                        }
                        break;
                    default:
                        break;
                }
                // Turned labels (an X or Z leg whose text runs along +Y) sit at the dimension
                // line's midpoint raised 0.2 heights. All others are pushed 0.6 heights along
                // their up direction.
                if (s1 != "Y" && tX.TextDirection.Y > 0.99)
                {
                    tX.Position = new Point3D(0.5 * (pT1A.X + pT2B.X), 0.5 * (pT1A.Y + pT2B.Y) + 0.2 * tX.Height, 0.5 * (pT1A.Z + pT2B.Z));
                }
                else
                {
                    tX.Position = Point3D.Add(Point3D.Add(pT1A.Multiply(0.5), pT2B.ToVector3D() * 0.5), tX.UpDirection * 0.6 * tX.Height);
                    // A non-empty note becomes its own label 1.2 label heights from tX, against
                    // the up direction. It shares tX's orientation, alignment and reference
                    // coordinates, and is added to T_V3Ds just before tX.
                    if (nPS != "")
                    {
                        var nPSCoordsRef = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1A.ToVector3D() * 0.5, pT2B.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                        var nPSCoordsCenter = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1.ToVector3D() * 0.5, pT2.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                        tLine = new TextVisual3D_JS("", Text_3D_Types.DIM_3D, _nODE1, nPSCoordsRef, nPSCoordsCenter);


                        tLine.Height = tX.Height;
                        tLine.Foreground = new SolidColorBrush(Colors.Black);
                        tLine.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

                        tLine.Text = nPS;
                        tLine.TextDirection = tX.TextDirection;
                        tLine.UpDirection = tX.UpDirection;
                        tLine.HorizontalAlignment = tX.HorizontalAlignment;


                        tLine.Position = new Point3D(( tX.Position.X - 1.2 * tX.Height * tLine.UpDirection.X) , (tX.Position.Y - 1.2 * tX.Height * tLine.UpDirection.Y), (tX.Position.Z - 1.2 * tX.Height * tLine.UpDirection.Z));

                        
                        T_V3Ds.Add(tLine);
                    }

                }

                T_V3Ds.Add(tX);
                
            }

            // Second leg, with segments and reference coordinates built the same way from pT2, pT3
            // and their offset points.
            if (Point3DExtensions.DistanceTo(pT2, pT3) >  e)
            {

                extline2A = new MeshPipe3D();
                extline2A.Point1 = pT2 ;
                extline2A.Point2 = pT2A;
                extline2A.Diameter = d;
                extline2A.Create();
                extline2A.Fill = DForeground2;


                extline3B = new MeshPipe3D();
                extline3B.Point1 = pT3 ;
                extline3B.Point2 = pT3B;
                extline3B.Diameter = d;
                extline3B.Create();
                extline3B.Fill = DForeground2;


                dimline2 = new MeshDimLine3D();
                dimline2.Point1 = pT2A;
                dimline2.Point2 = pT3B;
                dimline2.Diameter = d;
                dimline2.Create();
                dimline2.Fill = DForeground2;
                
                Line3Ds.Add(new Line3D(pT2, pT2A));
                Line3Ds.Add(new Line3D(pT3, pT3B));
                Line3Ds.Add(new Line3D(pT2A, pT3B));
                
                V3Ds.Add(extline2A);
                V3Ds.Add(extline3B);
                V3Ds.Add(dimline2);
                tY.CoordsRef = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT2A.ToVector3D() * 0.5, pT3B.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                tY.CoordsCenter = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT2.ToVector3D() * 0.5, pT3.ToVector3D() * 0.5) / EL_PRITERO.GPS);
               
                tY.Text = (Point3DExtensions.DistanceTo(pT2, pT3) / EL_PRITERO.GPS).ToDisplayCoord(EL_PRITERO.UNIT_L);

                // Same up-direction rule as the table-based constructor, with no fit check for the
                // second leg.
                switch (s2)
                {
                    case "X":
                        tY.TextDirection =  new Vector3D(1, 0, 0);
                        if (pT2A.Y > pT2.Y + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(0, 1, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 0, -1);
                        }
                        break;
                    case "Y":
                        tY.TextDirection = new Vector3D(0, 1, 0);
                        if (pT2A.X > pT2.X + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 0, 1);
                        }
                        break;
                    case "Z":
                        tY.TextDirection = new Vector3D(0, 0, 1);
                        if (pT2A.X > pT2.X + 1 * EL_PRITERO.GPS)
                        {
                            tY.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tY.UpDirection = new Vector3D(0, 1, 0);
                        }
                        break;
                    default:
                        break;
                }

                // Positioned with tX.Height, which equals tY's own height.
                tY.Position = new Point3D(0.5 * (pT2A.X + pT3B.X) + 0.6 * tY.UpDirection.X * tX.Height, 0.5 * (pT2A.Y + pT3B.Y) + 0.6 * tY.UpDirection.Y * tX.Height, 0.5 * (pT2A.Z + pT3B.Z) + 0.6 * tY.UpDirection.Z * tX.Height);

                T_V3Ds.Add(tY);
            }

            // Third leg, between pT3 and pT4, built the same way.
            if (Point3DExtensions.DistanceTo(pT3, pT4) > e)
            {


                extline3A = new MeshPipe3D();
                extline3A.Point1 = pT3 ;
                extline3A.Point2 = pT3A;
                extline3A.Diameter = d;
                extline3A.Create();
                extline3A.Fill = DForeground2;

               
                extline4B = new MeshPipe3D();
                extline4B.Point1 = pT4;
                extline4B.Point2 = pT4B;
                extline4B.Diameter = d;
                extline4B.Create();
                extline4B.Fill = DForeground2;

                dimline3 = new MeshDimLine3D();
                dimline3.Point1 = pT3A;
                dimline3.Point2 = pT4B;
                dimline3.Diameter = d;
                dimline3.Create();
                dimline3.Fill = DForeground2;

                Line3Ds.Add(new Line3D(pT3, pT3A));
                Line3Ds.Add(new Line3D(pT4, pT4B));
                Line3Ds.Add(new Line3D(pT3A, pT4B));


                V3Ds.Add(extline3A);
                V3Ds.Add(extline4B);
                V3Ds.Add(dimline3);
                tZ.CoordsRef = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT3A.ToVector3D() * 0.5, pT4B.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                tZ.CoordsCenter = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT3.ToVector3D() * 0.5, pT4.ToVector3D() * 0.5) / EL_PRITERO.GPS);
                tZ.Text = (Point3DExtensions.DistanceTo(pT3, pT4) / EL_PRITERO.GPS).ToDisplayCoord(EL_PRITERO.UNIT_L);

                switch (s3)
                {
                    case "X":
                        tZ.TextDirection =  new Vector3D(1, 0, 0);
                        if (pT3A.Y > pT3.Y + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(0, 1, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 0, -1);
                        }
                        break;
                    case "Y":
                        tZ.TextDirection = new Vector3D(0, 1, 0);
                        if (pT3A.X > pT3.X + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 0, 1);
                        }
                        break;
                    case "Z":
                        tZ.TextDirection = new Vector3D(0, 0, 1);
                        if (pT3A.X > pT3.X + 1 * EL_PRITERO.GPS)
                        {
                            tZ.UpDirection = new Vector3D(-1, 0, 0);
                        }
                        else
                        {
                            tZ.UpDirection = new Vector3D(0, 1, 0);
                        }
                        break;
                    default:
                        break;
                }

                tZ.Position = new Point3D(0.5 * (pT3A.X + pT4B.X) + 0.6 * tZ.UpDirection.X * tX.Height, 0.5 * (pT3A.Y + pT4B.Y) + 0.6 * tZ.UpDirection.Y * tX.Height, 0.5 * (pT3A.Z + pT4B.Z) + 0.6 * tZ.UpDirection.Z * tX.Height);

                T_V3Ds.Add(tZ);
            }

            #region Skewed Pipe
            // Unlike in the table-based constructor, this direction keeps Y. Its X and Z parts
            // shrink as the span gets steeper, and both must stay above 0.01 for the plan
            // dimension to appear.
            Vector3D dimDirectione = new Vector3D((pT4.X - pT1.X), (pT4.Y - pT1.Y), (pT4.Z - pT1.Z));
            if (dimDirectione.Length > 0) dimDirectione.Normalize();
            if (DoubleExtensions.Abs(dimDirectione.X) > 0.01 && DoubleExtensions.Abs(dimDirectione.Z) > 0.01)
            {
                // The label direction drops Y again, so the text lies flat in plan.
                Vector3D vect3D = new Vector3D((pT4.X - pT1.X), 0, (pT4.Z - pT1.Z));
                vect3D.Normalize();

                // The plan line always runs from the first offset pT1A to the last, pT4B, and is
                // both drawn and recorded as a segment.
                dimline4 = new MeshDimLine3D();
                dimline4.Point1 = pT1A;
                dimline4.Point2 = pT4B;
                dimline4.Diameter = d;
                dimline4.Create();
                dimline4.Fill = DForeground2;

                Line3Ds.Add(new Line3D(pT1A, pT4B));
                V3Ds.Add(dimline4);
                tXv.TextDirection =  vect3D;
                tXv.UpDirection = new Vector3D(0, 1, 0);
                tXv.CoordsRef = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1A.ToVector3D() * 0.5, pT4B.ToVector3D() * 0.5)/EL_PRITERO.GPS);
                tXv.CoordsCenter = Point3D.Add(new Point3D(-CII_COOR_TBL.Shift_X, -CII_COOR_TBL.Shift_Y, -CII_COOR_TBL.Shift_Z), Vector3D.Add(pT1.ToVector3D() * 0.5, pT4.ToVector3D() * 0.5) / EL_PRITERO.GPS);

                // Label shows the plan distance with Y set to 0 at both ends. For example, pT1
                // (0,0,0) and pT4 (300,900,400) with GPS 1 give 500.
                tXv.Text = (Point3DExtensions.DistanceTo(new Point3D(pT1.X, 0, pT1.Z), new Point3D(pT4.X, 0, pT4.Z)) / EL_PRITERO.GPS).ToDisplayCoord(EL_PRITERO.UNIT_L);
                
                tXv.Position = new Point3D(0.5 * (pT1A.X + pT4B.X) + 0.6 * tXv.UpDirection.X * tX.Height, 0.5 * (pT1A.Y + pT4B.Y) + 0.6 * tXv.UpDirection.Y * tX.Height, 0.5 * (pT1A.Z + pT4B.Z) + 0.6 * tXv.UpDirection.Z * tX.Height);

                T_V3Ds.Add(tXv);
            }

            // With a report, each label is switched to left alignment and then checked against the
            // report's saved relocations, in the order tX, tY, tZ, tXv, tLine. This also runs for
            // labels whose leg was skipped and never added to T_V3Ds.
            if (sReport != null)
            {
                // A centred label has its position moved back by half its Width along the text
                // direction before being marked Left. PositionOrg then keeps this computed spot
                // before any saved entry overrides it.
                if (tX.HorizontalAlignment == HorizontalAlignment.Center && tX.Text != null)
                {
                    tX.Position = (Point3D.Add(tX.Position, -0.5 * tX.Width * tX.TextDirection));
                    tX.HorizontalAlignment = HorizontalAlignment.Left;
                }

                tX.PositionOrg = new Point3D(tX.Position.X, tX.Position.Y, tX.Position.Z);
                // A matching saved entry replaces the position, both directions and visibility,
                // then AddLeaderLineifNeeded is called. teRT is reused for the later lookups.
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, tX, out TEXT_RELO_TBL teRT))
                {
                    tX.Position = teRT.Position;
                    tX.TextDirection = teRT.TextDirection;
                    tX.UpDirection = teRT.UpDirection;
                    tX.AddLeaderLineifNeeded();
                    tX.IsVisible = teRT.IsVisible;
                }


                // Same conversion and lookup for the second leg's label.
                if (tY.HorizontalAlignment == HorizontalAlignment.Center && tY.Text != null)
                {
                    tY.Position = (Point3D.Add(tY.Position, -0.5 * tY.Width * tY.TextDirection));
                    tY.HorizontalAlignment = HorizontalAlignment.Left;
                }

                tY.PositionOrg = new Point3D(tY.Position.X, tY.Position.Y, tY.Position.Z);

                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, tY, out teRT))
                {
                    tY.Position = teRT.Position;
                    tY.TextDirection = teRT.TextDirection;
                    tY.UpDirection = teRT.UpDirection;
                    tY.AddLeaderLineifNeeded();
                    tY.IsVisible = teRT.IsVisible;
                }

                // Same for the third leg's label.
                if (tZ.HorizontalAlignment == HorizontalAlignment.Center && tZ.Text != null)
                {
                    tZ.Position = (Point3D.Add(tZ.Position, -0.5 * tZ.Width * tZ.TextDirection));
                    tZ.HorizontalAlignment = HorizontalAlignment.Left;
                }

                tZ.PositionOrg = new Point3D(tZ.Position.X, tZ.Position.Y, tZ.Position.Z);

                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, tZ, out teRT))
                {
                    tZ.Position = teRT.Position;
                    tZ.TextDirection = teRT.TextDirection;
                    tZ.UpDirection = teRT.UpDirection;
                    tZ.AddLeaderLineifNeeded();
                    tZ.IsVisible = teRT.IsVisible;
                }

                // Same for the plan-length label.
                if (tXv.HorizontalAlignment == HorizontalAlignment.Center && tXv.Text != null)
                {
                    tXv.Position = (Point3D.Add(tXv.Position, -0.5 * tXv.Width * tXv.TextDirection));
                    tXv.HorizontalAlignment = HorizontalAlignment.Left;
                }

                tXv.PositionOrg = new Point3D(tXv.Position.X, tXv.Position.Y, tXv.Position.Z);

                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs,tXv, out teRT))
                {
                    tXv.Position = teRT.Position;
                    tXv.TextDirection = teRT.TextDirection;
                    tXv.UpDirection = teRT.UpDirection;
                    tXv.AddLeaderLineifNeeded();
                    tXv.IsVisible = teRT.IsVisible;
                }

                // tLine is handled only when its Node is non-zero, which the node-0 placeholder
                // fails.
                if (tLine.Node != 0)
                {
                    if (tLine.HorizontalAlignment == HorizontalAlignment.Center && tLine.Text != null)
                    {
                        tLine.Position = (Point3D.Add(tLine.Position, -0.5 * tLine.Width * tLine.TextDirection));
                        tLine.HorizontalAlignment = HorizontalAlignment.Left;
                    }

                    tLine.PositionOrg = new Point3D(tLine.Position.X, tLine.Position.Y, tLine.Position.Z);

                    if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs,tLine, out teRT))
                    {
                        tLine.Position = teRT.Position;
                        tLine.TextDirection = teRT.TextDirection;
                        tLine.UpDirection = teRT.UpDirection;
                        tLine.AddLeaderLineifNeeded();
                        tLine.IsVisible = teRT.IsVisible;
                    }
                }
            }

            // For a span already shown as skewed that is diagonal in plan, the per-axis pieces are
            // dropped, leaving extline1A, extline4B, the plan line and its label. List.Remove
            // simply returns false for pieces never added. Line3Ds and any note label stay
            // unchanged.
            if (isAlreadyShownSkewed)
            {
                if (DoubleExtensions.Abs(dimDirectione.X) > 0.01 && DoubleExtensions.Abs(dimDirectione.Z) > 0.01)
                {
                    V3Ds.Remove(extline2B);
                    V3Ds.Remove(dimline1);
                    T_V3Ds.Remove(tX);

                    V3Ds.Remove(extline2A);
                    V3Ds.Remove(extline3B);
                    V3Ds.Remove(dimline2);
                    T_V3Ds.Remove(tY);

                    V3Ds.Remove(extline3A);
                    V3Ds.Remove(dimline3);
                    T_V3Ds.Remove(tZ);
                }
            }
            #endregion

            int aseerwe = V3Ds.Count;

        }


        /// <summary>
        /// Two-leg dimension guided by vDir1. The first leg runs from _pT1 along vDir1 for the
        /// span's horizontal component in that direction, and the second goes from there straight
        /// to _pT2. Labels are gray and formatted here in millimetres, decimal inches or
        /// feet-inches, and no node, report or Line3Ds is involved.
        /// </summary>
        public DIM_3D(Point3D _pT1, Point3D _pT2, double oD, double heightforText, Vector3D vDir1, bool isShowft_in = false)
        {
            double c;
            double a;
            double b;

            double d, e;


            string s1 = "";
            string s2 = "";
            string s3 = "";


            // e here is the length above which a label runs along its leg; shorter legs get
            // upright text. It is 500 × GPS in mm models and 20 × GPS in inch models.
            e = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 20 : 500) * EL_PRITERO.GPS;

            TextVisual3D_JS tX = new TextVisual3D_JS("", Text_3D_Types.DIM_3D, 0, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            // Same height rule as the node-based constructor, except that oD plays no part in the
            // default.
            if (heightforText != 1)
                tX.Height = heightforText * ViewOptions.TxtGPS;
            else
                tX.Height = 1 * (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 7.874015748031496 : 200) * EL_PRITERO.GPS * ViewOptions.TxtGPS;

            tX.Foreground = new SolidColorBrush(Colors.Gray);
            tX.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);

            TextVisual3D_JS tY = new TextVisual3D_JS("", Text_3D_Types.DIM_3D, 0, new Point3D(_pT1.X, _pT1.Y, _pT1.Z));
            tY.Height = tX.Height;
            tY.Foreground = new SolidColorBrush(Colors.Gray);
            tY.Padding = new System.Windows.Thickness(2 * EL_PRITERO.GPS);





            // diktan is the horizontal perpendicular to vDir1, vDir1 crossed with +Y and
            // normalized.
            var diktan = Vector3D.CrossProduct(vDir1, new Vector3D(0, 1, 0));

            diktan.Normalize();



            
            dimX = _pT2.X - _pT1.X;
            dimY = _pT2.Y - _pT1.Y;
            dimZ = _pT2.Z - _pT1.Z;

            Vector3D tm = new Vector3D(dimX, dimY, dimZ);
            tm.Normalize();

            // vDir1 is flipped when it points away from _pT2, so the first leg heads toward the
            // end point. Vector3D is a struct, so the caller's vector is unchanged.
            if (Vector3D.DotProduct(vDir1, tm) < 0)
            {
                vDir1.Negate();
            }

            // Upward offset: every offset point in this constructor sits a above its corner in Y.
            a = oD + tX.Height;

            // Pipe thickness is a fifth of oD, but above 15 × GPS in mm models it is set to a
            // fixed 20 × GPS. With GPS 1, oD 50 gives 10 and oD 200 gives 40, which becomes 20.
            // Inch models use their own pair of constants.
            d = 0.20 * oD;
            if ((EL_PRITERO.UNIT_L == Unit_Ls.inch))
            {
                if (d > 0.5905511811023623 * EL_PRITERO.GPS) d = 0.7874015748031497 * EL_PRITERO.GPS;
            }
            else
            {
                if (d > 15 * EL_PRITERO.GPS) d = 20 * EL_PRITERO.GPS;
            }


            // Minimum length for a leg to be drawn.
            c = 0.5 * oD;


            // dimlength6 is the horizontal part of the span projected onto vDir1. With vDir1
            // (1,0,0) and delta (1000, 200, 300) it is 1000, so pT2 lies 1000 along X and the
            // second leg covers the remaining (0, 200, 300).
            double dimlength6 = Math.Abs(Vector3D.DotProduct(new Vector3D(dimX, 0, dimZ), vDir1));
            double vTcM1 = Math.Abs(Vector3D.DotProduct(new Vector3D(dimX, 0, dimZ), diktan));

            pT1 = new Point3D(_pT1.X, _pT1.Y, _pT1.Z);
            pT2 = Point3D.Add(pT1, dimlength6 * vDir1);

            pT1A = new Point3D(pT1.X, pT1.Y + a, pT1.Z);
            pT2B = new Point3D(pT2.X, pT2.Y + a, pT2.Z);

            s1 = "Dim1";

            // pT3 is the end point itself. pT3B takes pT2's raised height, not pT3's, so the
            // second dimension line stays level at pT2's offset height even when the end point is
            // higher or lower.
            pT3 = new Point3D(_pT2.X, _pT2.Y, _pT2.Z);
            pT2A = new Point3D(pT2.X, pT2.Y + a, pT2.Z);
            pT3B = new Point3D(pT3.X, pT2.Y + a, pT3.Z);

            s2 = "Dim2";


            // The first leg is drawn only when longer than c.
            if (Point3DExtensions.DistanceTo(pT1, pT2) > c)
            {

                extline1A = new MeshPipe3D();
                extline1A.Point1 = pT1;
                extline1A.Point2 = pT1A;
                extline1A.Diameter = d;
                extline1A.Create();
                extline1A.Fill = DForeground2;

                extline2B = new MeshPipe3D();
                extline2B.Point1 = pT2;
                extline2B.Point2 = pT2B;
                extline2B.Diameter = d;
                extline2B.Create();
                extline2B.Fill = DForeground2;

                dimline1 = new MeshDimLine3D();
                dimline1.Point1 = pT1A;
                dimline1.Point2 = pT2B;
                dimline1.Diameter = d;
                dimline1.Create();
                dimline1.Fill = DForeground2;

                V3Ds.Add(extline1A);
                V3Ds.Add(extline2B);
                V3Ds.Add(dimline1);

                // Inch models show feet-inches via ToShowFtInch when isShowft_in is set, using an
                // empty string if it returns null, or otherwise one decimal with ' in'. Mm models
                // show a whole number with ' mm'; for example, 1234.56 becomes '1235 mm'.
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    if (isShowft_in)
                    {
                        tX.Text = (Point3DExtensions.DistanceTo(pT1, pT2)/EL_PRITERO.GPS).ToShowFtInch(2) ?? "";
                    } 
                    else
                    {
                        tX.Text = $"{(Point3DExtensions.DistanceTo(pT1, pT2) / EL_PRITERO.GPS).ToString("0.0")} in";
                    }

                }
                else
                    tX.Text = $"{(Point3DExtensions.DistanceTo(pT1, pT2) / EL_PRITERO.GPS).ToString("0")} mm";


                // Legs longer than e carry text along the leg with up +Y. Shorter ones stand the
                // text upright along +Y, left-aligned, with the leg direction as its up vector.
                if (Point3DExtensions.DistanceTo(pT1, pT2) > e)
                {
                    tX.TextDirection = Point3D.Subtract(pT2, pT1);
                    tX.UpDirection = new Vector3D(0, 1, 0);
                }
                else
                {
                    tX.TextDirection = new Vector3D(0, 1, 0);
                    tX.UpDirection = Point3D.Subtract(pT2, pT1);
                    tX.HorizontalAlignment = HorizontalAlignment.Left;
                }

                // Labels whose up vector has positive Y get the 0.6-height push along it. Others,
                // such as upright labels on a level leg, sit at the midpoint raised 0.2 heights.
                if (tX.UpDirection.Y > 0)
                {
                    tX.Position = new Point3D(0.5 * (pT1A.X + pT2B.X) + 0.6 * tX.UpDirection.X * tX.Height, 0.5 * (pT1A.Y + pT2B.Y) + 0.6 * tX.UpDirection.Y * tX.Height, 0.5 * (pT1A.Z + pT2B.Z) + 0.6 * tX.UpDirection.Z * tX.Height);
                }
                else
                {
                    tX.Position = new Point3D(0.5 * (pT1A.X + pT2B.X), 0.5 * (pT1A.Y + pT2B.Y) + 0.2 * tX.Height, 0.5 * (pT1A.Z + pT2B.Z));
                }


                T_V3Ds.Add(tX);
            }

            // Second leg, from pT2 to the end point, built, labelled and oriented the same way
            // with its own length test against e.
            if (Point3DExtensions.DistanceTo(pT2, pT3) > c)
            {

                extline2A = new MeshPipe3D();
                extline2A.Point1 = pT2;
                extline2A.Point2 = pT2A;
                extline2A.Diameter = d;
                extline2A.Create();
                extline2A.Fill = DForeground2;

                extline3B = new MeshPipe3D();
                extline3B.Point1 = pT3;
                extline3B.Point2 = pT3B;
                extline3B.Diameter = d;
                extline3B.Create();
                extline3B.Fill = DForeground2;

                dimline2 = new MeshDimLine3D();
                dimline2.Point1 = pT2A;
                dimline2.Point2 = pT3B;
                dimline2.Diameter = d;
                dimline2.Create();
                dimline2.Fill = DForeground2;

                V3Ds.Add(extline2A);
                V3Ds.Add(extline3B);
                V3Ds.Add(dimline2);


                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    if (isShowft_in)
                    {
                        tY.Text = (Point3DExtensions.DistanceTo(pT2, pT3) / EL_PRITERO.GPS).ToShowFtInch(2) ?? "" ;
                    }
                    else
                    {
                        tY.Text = $"{(Point3DExtensions.DistanceTo(pT2, pT3) / EL_PRITERO.GPS).ToString("0.0")} in";
                    }
                }
                else
                    tY.Text = $"{(Point3DExtensions.DistanceTo(pT2, pT3) / EL_PRITERO.GPS).ToString("0")} mm";


                if (Point3DExtensions.DistanceTo(pT2, pT3) > e)
                {
                    tY.TextDirection = Point3D.Subtract(pT3, pT2);
                    tY.UpDirection = new Vector3D(0, 1, 0);
                }
                else
                {
                    tY.TextDirection = new Vector3D(0, 1, 0);
                    tY.UpDirection = Point3D.Subtract(pT3, pT2);
                    tY.HorizontalAlignment = HorizontalAlignment.Left;
                }


                if (tY.UpDirection.Y > 0)
                {
                    tY.Position = new Point3D(0.5 * (pT2A.X + pT3B.X) + 0.6 * tY.UpDirection.X * tY.Height, 0.5 * (pT2A.Y + pT3B.Y) + 0.6 * tY.UpDirection.Y * tY.Height, 0.5 * (pT2A.Z + pT3B.Z) + 0.6 * tY.UpDirection.Z * tY.Height);
                }
                else
                {
                    tY.Position = new Point3D(0.5 * (pT2A.X + pT3B.X), 0.5 * (pT2A.Y + pT3B.Y) + 0.2 * tY.Height, 0.5 * (pT2A.Z + pT3B.Z));
                }

                T_V3Ds.Add(tY);
            }

        }
    }
}
