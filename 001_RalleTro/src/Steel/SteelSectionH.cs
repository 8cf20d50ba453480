/*
 * Holds a fixed catalogue of H-shaped steel sections and turns any of them into a 2D outline. Each
 * entry stores depth, flange width, flange thickness, web thickness and a length unit, with every
 * catalogue entry in mm. Lookup picks an entry by name, first by exact match and then by prefix,
 * and reports which of the two matched through isSecDB. ReturnPoly scales the dimensions by a
 * unit-conversion and global factor, builds corner points centred on the origin, and can rotate
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Windows.Annotations;
using System.Reflection.Emit;
using RalleTro.OpenSTAAD;

namespace RalleTro.Steel
{
	public class SteelSectionH
	{
        /// <summary>
        /// List order matters because Lookup's prefix fallback returns the first hit in this order.
        /// For example, "H200X100" resolves to H200X100X5.5X8, ahead of the other H200X100 entries.
        /// Several entries share a nominal size and differ only in thicknesses, so a short prefix
        /// can pick any of them.
        /// </summary>
        public static readonly List<SteelSectionH> Sections = new List<SteelSectionH>()
        {
            new SteelSectionH(){Name="H100X100X6X8",d=100,bf=100,tf=8,tw=6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H125X125X6.5X9",d=125,bf=125,tf=9,tw=6.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H125X125X6X9",d=125,bf=125,tf=9,tw=6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H150X75X5X7",d=150,bf=75,tf=7,tw=5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H150X150X7X10",d=150,bf=150,tf=10,tw=7,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H150X150X6.5X9",d=150,bf=150,tf=9,tw=6.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H175X90X5X8",d=175,bf=90,tf=8,tw=5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H175X175X7.5X11",d=175,bf=175,tf=11,tw=7.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H175X175X7X11",d=175,bf=175,tf=11,tw=7,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H190X200X6.5X10",d=190,bf=200,tf=10,tw=6.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H194X150X6X9",d=194,bf=150,tf=9,tw=6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H200X100X5.5X8",d=200,bf=100,tf=8,tw=5.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H200X100X5.6X8.5",d=200,bf=100,tf=8.5,tw=5.6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H200X100X6X8",d=200,bf=100,tf=8,tw=6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H200X200X8X12",d=200,bf=200,tf=12,tw=8,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H200X200X8X13",d=200,bf=200,tf=13,tw=8,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H200X200X9X15",d=200,bf=200,tf=15,tw=9,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H230X240X7.5X12",d=230,bf=240,tf=12,tw=7.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H240X240X10X17",d=240,bf=240,tf=17,tw=10,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H244X175X7X11",d=244,bf=175,tf=11,tw=7,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H250X125X6X9",d=250,bf=125,tf=9,tw=6,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H250X250X9X14",d=250,bf=250,tf=14,tw=9,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H290X300X8.5X14",d=290,bf=300,tf=14,tw=8.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H294X200X8X12",d=294,bf=200,tf=12,tw=8,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H300X150X6.5X9",d=300,bf=150,tf=9,tw=6.5,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H300X150X7.1X10.7",d=300,bf=150,tf=10.7,tw=7.1,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H300X150X7X9",d=300,bf=150,tf=9,tw=7,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H300X300X10X15",d=300,bf=300,tf=15,tw=10,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H300X300X11X19",d=300,bf=300,tf=19,tw=11,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H340X250X9X14",d=340,bf=250,tf=14,tw=9,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H350X175X7X11",d=350,bf=175,tf=11,tw=7,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H350X350X12X19",d=350,bf=350,tf=19,tw=12,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H360X170X8X12.7",d=360,bf=170,tf=12.7,tw=8,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H390X299X9X14",d=390,bf=299,tf=14,tw=9,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H390X300X10X16",d=390,bf=300,tf=16,tw=10,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H390X300X11X19",d=390,bf=300,tf=19,tw=11,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H400X180X8.6X13.5",d=400,bf=180,tf=13.5,tw=8.6,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H400X200X8X13",d=400,bf=200,tf=13,tw=8,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H400X300X13.5X24",d=400,bf=300,tf=24,tw=13.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H400X400X13X21",d=400,bf=400,tf=21,tw=13,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H450X190X9.4X14.6",d=450,bf=190,tf=14.6,tw=9.4,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H450X200X9X14",d=450,bf=200,tf=14,tw=9,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H490X300X12X23",d=490,bf=300,tf=23,tw=12,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H500X200X10X16",d=500,bf=200,tf=16,tw=10,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H500X300X14.5X28",d=500,bf=300,tf=28,tw=14.5,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H500X200X10.2X16",d=500,bf=200,tf=16,tw=10.2,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H590X300X13X25",d=590,bf=300,tf=25,tw=13,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H600X200X11X17",d=600,bf=200,tf=17,tw=11,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H600X220X12X19",d=600,bf=220,tf=19,tw=12,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H600X300X15.5X30",d=600,bf=300,tf=30,tw=15.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H690X300X14.5X27",d=690,bf=300,tf=27,tw=14.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H700X300X13X24",d=700,bf=300,tf=24,tw=13,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H700X300X17X32",d=700,bf=300,tf=32,tw=17,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H790X300X15X28",d=790,bf=300,tf=28,tw=15,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H800X300X14X26",d=800,bf=300,tf=26,tw=14,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H800X300X17.5X33",d=800,bf=300,tf=33,tw=17.5,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H890X300X16X30",d=890,bf=300,tf=30,tw=16,unit_Ls=Unit_Ls.mm},
            new SteelSectionH(){Name="H900X300X16X28",d=900,bf=300,tf=28,tw=16,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="H900X300X18.5X35",d=900,bf=300,tf=35,tw=18.5,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH900X400X25X40",d=900,bf=400,tf=40,tw=25,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH1000X500X35X50",d=1000,bf=500,tf=50,tw=35,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH1000X550X35X50",d=1000,bf=550,tf=50,tw=35,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH1200X500X35X50",d=1200,bf=500,tf=50,tw=35,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH1400X500X35X50",d=1400,bf=500,tf=50,tw=35,unit_Ls=Unit_Ls.mm},
			new SteelSectionH(){Name="BH1400X550X35X50",d=1400,bf=550,tf=50,tw=35,unit_Ls=Unit_Ls.mm},
        };

        public MemberStandards MemberStandard { get; set; } = MemberStandards.Korean;
        private string name;
        private string nameKey;
        public string Name
        {
            get => name;
            // The setter also derives fields. It splits the upper-cased name with Split2 on "X"
            // and keeps the first piece as nameKey. The last piece is parsed into nameWgt only
            // when IsNumeric accepts it; otherwise nameWgt keeps its previous value. A null name
            // throws NullReferenceException at ToUpper.
            set
            {
                name = value;
                var splt = name.ToUpper().Split2("X");
                nameKey = splt.First();
                var wgt = splt.Last();
                if (wgt.IsNumeric()) nameWgt = wgt.ToDouble();
            }
        }
        
        /// <summary>
        /// These four values define the outline in ReturnPoly: d is the total height, bf the total
        /// width, tf the thickness of the top and bottom plates, and tw the width of the vertical
        /// middle strip.
        /// </summary>
        public double d { get; set; }
        public double bf { get; set; }
        public double tf { get; set; }
        public double tw { get; set; }
        /// <summary>
        /// When this is mm the dimensions are used as-is; any other unit is multiplied by 25.4 in
        /// ReturnPoly.
        /// </summary>
        public Unit_Ls unit_Ls { get; set; }
        /// <summary>
        /// Returns null when nothing matches. Catalogue names are all upper case, so upper-casing
        /// the input makes both comparisons ignore case. An empty string misses the exact match,
        /// but every name starts with "", so the result is H100X100X6X8 with isSecDB false. A null
        /// name passes the exact test with no match, then StartsWith(null) throws
        /// ArgumentNullException.
        /// </summary>
        public static SteelSectionH Lookup(string name,out bool isSecDB)
        {
	        name = name?.ToUpperInvariant();
	        isSecDB = true;
			var res = Sections.FirstOrDefault(r => r.Name == name);
	        if (res != null) return res;

	        isSecDB = false;
	        res = Sections.Where(r => r.Name.StartsWith(name)).FirstOrDefault();
	        return res;
        }

        /// <summary>
        /// Stays 0 until a Name whose last split piece is numeric is assigned.
        /// </summary>
        private double nameWgt = 0;

        /// <summary>
        /// get polylines
        /// </summary>
        /// <param name="betaDeg">beta angle in deg</param>
        /// <param name="isWT">switch to return polyline for WT</param>
        /// <returns></returns>
        public List<Point> ReturnPoly(double betaDeg, bool isWT, bool isForRef, BeamStatuses beamStatus)
        {
            // The combined factor works in three steps: section unit to mm, mm to the drawing
            // unit, then the global scale. For example, a mm section in a non-mm drawing with GPS
            // 1 and no reference enlargement has 200 depth → 200 × 0.03937 ≈ 7.874.
            double uT = unit_Ls == Unit_Ls.mm ? 1 : 25.4;
            uT *= EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748;
            // Reference outlines of Normal beams are drawn 10% larger; every other combination
            // uses only GPS.
            uT *= EL_PRITERO.GPS * (isForRef && beamStatus == BeamStatuses.Normal ? 1.1 : 1);

            var d1 = this.d * uT;
            var bf1 = this.bf * uT;
            var tf1 = this.tf * uT;
            var tw1 = this.tw * uT;

            // Halving the dimensions centres the outline on the origin: x runs from -hb to hb, and
            // y from -hd to hd for the full shape.
            var hd = d1 / 2;
            var hb = bf1 / 2;
            var tw_2 = tw1 / 2;
            var poly = new List<Point>();
            // The T outline is the top half of the H. It keeps the full top flange, and the web
            // stops at y = 0 instead of reaching a bottom flange. For H200X100X5.5X8 at factor 1,
            // the flange spans y 100 to 92 and the web spans 92 to 0, with a width of 5.5. There
            // are eight corners.
            if (isWT)
            {
                poly = new List<Point>()
                {
                    new Point(-hb, hd),
                    new Point(hb, hd),
                    new Point(hb, hd - tf1),
                    new Point(tw_2, hd - tf1),
                    new Point(tw_2, 0),
                    new Point(-tw_2, 0),
                    new Point(-tw_2, hd - tf1),
                    new Point(-hb, hd - tf1)
                };
            }
            else
            {
                // Twelve corners start at the top-left and run clockwise in a y-up frame: across
                // the top flange, down the right side of the web, around the bottom flange, and up
                // the left side of the web. The first point is not repeated at the end.
                poly = new List<Point>()
                {
                    new Point(-hb, hd),
                    new Point(hb, hd),
                    new Point(hb, hd - tf1),
                    new Point(tw_2, hd - tf1),
                    new Point(tw_2, -hd + tf1),
                    new Point(hb, -hd + tf1),
                    new Point(hb, -hd),
                    new Point(-hb, -hd),
                    new Point(-hb, -hd + tf1),
                    new Point(-tw_2, -hd + tf1),
                    new Point(-tw_2, hd - tf1),
                    new Point(-hb, hd - tf1),
                };
            }

            // Rotation is skipped for 0 degrees. Otherwise every corner turns counterclockwise
            // (y-up) about the section centre using the standard rotation matrix. At 90 degrees
            // the corner (hb, hd) becomes (-hd, hb).
            if (betaDeg != 0)
            {
                var bR = betaDeg * Math.PI / 180;
                var cpB = Math.Cos(bR);
                var spB = Math.Sin(bR);
                for(var i=0; i<poly.Count; i++)
                {
                    var p0 = poly[i];
                    var x0 = p0.X;
                    var y0 = p0.Y;
                    var x1 = x0 * cpB - y0 * spB;
                    var y1 = x0 * spB + y0 * cpB;
                    // Point is a value type, so the list element is replaced with a new Point
                    // rather than having its X and Y changed through the indexer.
                    poly[i] = new Point(x1, y1);
                }
            }

            // Each call builds and returns a new list, so callers can modify it without affecting
            // later calls.
            return poly;
        }
    }
}
