/*
 * Holds a fixed catalog of T-shaped steel sections, finds one by name, and turns its dimensions
 * into an outline polygon. Lookup picks a catalog entry first by exact name, then by name prefix.
 * ReturnPoly scales that entry's d, bf, tf and tw by a unit factor, builds eight corner points
 * centred on the origin and can rotate them. Setting Name also fills the nameKey and nameWgt
 * fields from the name text.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Tools;

namespace RalleTro.Steel
{
    public class SteelSectionT_BU
    {
        /// <summary>
        /// T100X100X6X8 / T175X175X7.5X11
        /// </summary>
        private string name;

        /// <summary>
        /// First piece of the upper-cased name after splitting on "X", set by the Name setter.
        /// </summary>
        private string nameKey;



        /// <summary>
        /// Every entry is in mm. d is the full height that ReturnPoly uses, and here it is about
        /// half the first number in the name: T100X100X6X8 has d=50, bf=100, tw=6, tf=8. List order
        /// matters, because Lookup's prefix search returns the first match.
        /// </summary>
        public static readonly List<SteelSectionT_BU> Sections = new List<SteelSectionT_BU> {
                new SteelSectionT_BU() {Name = "T100X100X6X8", d=50, bf= 100, tf =8, tw=6, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T125X125X6.5X9", d=62.5, bf= 125, tf =9, tw=6.5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T150X75X5X7", d=75, bf= 75, tf =7, tw=5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T150X150X7X10", d=75, bf= 150, tf =10, tw=7, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T175X90X5X8", d=87.5, bf= 90, tf =8, tw=5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T175X175X7.5X11", d=87.5, bf= 175, tf =11, tw=7.5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T200X150X6X9", d=97, bf= 150, tf =9, tw=6, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T200X100X5.5X8", d=100, bf= 100, tf =8, tw=5.5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T200X100X6X8", d=100, bf= 100, tf =8, tw=6, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T200X200X8X12", d=100, bf= 200, tf =12, tw=8, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T250X175X7X11", d=122, bf= 175, tf =11, tw=7, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T250X125X6X9", d=125, bf= 125, tf =9, tw=6, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T250X250X9X14", d=125, bf= 250, tf =14, tw=9, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T300X200X8X12", d=147, bf= 200, tf =12, tw=8, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T300X150X6.5X9", d=150, bf= 150, tf =9, tw=6.5, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T300X150X7X9", d=150, bf= 150, tf =9, tw=7, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T300X300X10X15", d=150, bf= 300, tf =15, tw=10, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T350X250X9X14", d=170, bf= 250, tf =14, tw=9, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T350X175X7X11", d=175, bf= 175, tf =11, tw=7, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T350X350X12X19", d=175, bf= 350, tf =19, tw=12, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T400X299X9X14", d=195, bf= 299, tf =14, tw=9, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T400X300X10X16", d=195, bf= 300, tf =16, tw=10, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T400X200X8X13", d=200, bf= 200, tf =13, tw=8, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T400X400X13X21", d=200, bf= 400, tf =21, tw=13, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T450X200X9X14", d=225, bf= 200, tf =14, tw=9, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T500X200X10X16", d=250, bf= 200, tf =16, tw=10, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T600X200X11X17", d=300, bf= 200, tf =17, tw=11, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T700X300X13X24", d=350, bf= 300, tf =24, tw=13, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T800X300X14X26", d=400, bf= 300, tf =26, tw=14, unit_Ls = Unit_Ls.mm },
                new SteelSectionT_BU() {Name = "T900X300X16X28", d=450, bf= 300, tf =28, tw=16, unit_Ls = Unit_Ls.mm },
            };


        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // ToUpper is called on the incoming value, so a null name fails here rather than
                // being stored.
                var split = name.ToUpper().Split2("X");
                nameKey = split.First();
                var numeric = split.Last();
                // When the last piece is not numeric, nameWgt keeps its previous value, which
                // starts at 0.
                if (numeric.IsNumeric()) nameWgt = numeric.ToDouble();
            }
        }



        public double d { get; set; }
        public double bf { get; set; }
        public double tf { get; set; }
        public double tw { get; set; }

        public Unit_Ls unit_Ls { get; set; }


        /// <summary>
        /// Sets isSecDB to true only on an exact match of the upper-cased name. Otherwise it
        /// returns the first catalog entry whose name starts with the input, or null if none does.
        /// Example: "t200x100" becomes "T200X100", which has no exact match, so it returns
        /// T200X100X5.5X8 with isSecDB false, because that entry comes before T200X100X6X8.
        /// </summary>
        public static SteelSectionT_BU Lookup(string name, out bool isSecDB)
        {
            name = name?.ToUpperInvariant();
            isSecDB = true;

            var grade = Sections.FirstOrDefault(r => r.Name == name);
            if (grade != null) return grade;
            isSecDB = false;
            grade = Sections.Where(r => r.Name.StartsWith(name)).FirstOrDefault();
            return grade;
        }


        double nameWgt = 0;

        public List<Point> ReturnPoly(double betaDeg, bool isForRef, BeamStatuses beamStatus)
        {
            // Builds one scale factor in three steps: section unit to mm (25.4 when not mm), then
            // mm to the model unit, then EL_PRITERO.GPS. For example, an inch section in a non-mm
            // model gets 25.4 × 1/25.4 = 1 before GPS.
            double wApla_L_Unit = unit_Ls == Unit_Ls.mm ? 1 : 25.4;
            // For an mm section in a model whose unit is not mm, this makes the factor 1/25.4
            // before GPS is applied.
            wApla_L_Unit *= EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 25.4;
            wApla_L_Unit *= EL_PRITERO.GPS;

            // Reference outlines of beams with Normal status are drawn 10% larger in every
            // dimension.
            wApla_L_Unit *= (isForRef && beamStatus == BeamStatuses.Normal) ? 1.1 : 1;
            var height = d * wApla_L_Unit;

            var width = bf * wApla_L_Unit;
            var t_f = tf * wApla_L_Unit;            // according to Side Y+
            var t_w = tw * wApla_L_Unit;           // according to Side X+

            // The origin sits at the middle of the total height and the centre of the width. That
            // is not the tee's centroid.
            var halfH = height / 2;
            var halfW = width / 2;
            var halfT_w = t_w / 2;

            // The flange is on top at positive y, and the web runs down to -halfH. The points
            // start at the flange's top-left corner, go across its top edge and then around the
            // web. With factor 1 and T100X100X6X8 they are (-50,25), (50,25), (50,17), (3,17),
            // (3,-25), (-3,-25), (-3,17), (-50,17).
            List<Point> poly = new List<Point> {
                new Point(-halfW,halfH) ,
                new Point(halfW,halfH) ,
                new Point(halfW,halfH-t_f) ,
                new Point(halfT_w,halfH-t_f) ,
                new Point(halfT_w,-halfH) ,
                new Point(-halfT_w,-halfH) ,
                new Point(-halfT_w,halfH-t_f) ,
                new Point(-halfW,halfH-t_f)

            };
            // A zero angle skips the rotation, so the points are returned exactly as built.
            if (betaDeg != 0)
            {
                double beta = betaDeg * Math.PI / 180;
                var cos = Math.Cos(beta);
                var sin = Math.Sin(beta);

                for (int i = 0; i < poly.Count; i++)
                {
                    var pT = poly[i];
                    var x = pT.X;
                    var y = pT.Y;
                    // Rotates each point about the origin, counterclockwise for positive betaDeg
                    // with y pointing up. For example, 90 degrees maps (50,25) to about (-25,50).
                    var xOut = x * cos - y * sin;
                    var yOut = x * sin + y * cos;
                    poly[i] = new Point(xOut, yOut);
                }
            }
            return poly;
        }


    }
}
