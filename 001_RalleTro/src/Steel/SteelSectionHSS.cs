/*
 * Holds a fixed catalogue of square hollow steel sections, each with values H and t in
 * millimetres, and turns a section into a 2D outline. Setting Name derives a key and a numeric
 * size from the name text, and Lookup uses these to fall back to the closest catalogue entry when
 * no name matches exactly. ReturnPoly scales H by a catalogue-to-model unit factor, the global GPS
 * factor and an optional 1.1 enlargement, builds a square centred on the origin and rotates it by
 * betaDeg. ReturnPolyPris does the same for a given height and width, without the unit conversion.
 */
using Xbim.Ifc4.ProfileResource;
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Steel
{
    /// <summary>
    /// An instance describes one section. Catalogue entries set only Name, H, t and unit_Ls, so r
    /// stays 0 and MemberStandard stays Canadian for all of them.
    /// </summary>
    public class SteelSectionHSS
    {
        /// <summary>
        /// Shared static list that Lookup searches. Entries run in descending H, and within each H
        /// in descending t. Every initializer sets Name, so nameKey and nameWgt are filled for each
        /// entry. HSST102X102X8.0 and HSST102X102X7.9 both have t = 7.94 but different names, and
        /// so different nameWgt.
        /// </summary>
        public static readonly List<SteelSectionHSS> Sections = new List<SteelSectionHSS>()
      {
            new SteelSectionHSS(){Name= "HSST559X559X25", H= 558.8, t= 25.4,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST559X559X22", H= 558.8, t= 22.23,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST559X559X19", H= 558.8, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST559X559X16", H= 558.8, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST508X508X25", H= 508.0, t= 25.4,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST508X508X22", H= 508.0, t= 22.23,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST508X508X19", H= 508.0, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST508X508X16", H= 508.0, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST508X508X13", H= 508.0, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST457X457X25", H= 457.2, t= 25.4,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST457X457X22", H= 457.2, t= 22.23,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST457X457X19", H= 457.2, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST457X457X16", H= 457.2, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST457X457X13", H= 457.2, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST406X406X22", H= 406.4, t= 22.23,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST406X406X19", H= 406.4, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST406X406X16", H= 406.4, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST406X406X13", H= 406.4, t=   12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST406X406X9.5", H= 406.4, t=	9.53,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST356X356X19", H= 355.6, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST356X356X16", H= 355.6, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST356X356X13", H= 355.6, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST356X356X9.5", H= 355.6, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST356X356X7.9", H= 355.6, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST305X305X19", H= 304.8, t= 19.05,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST305X305X16", H= 304.8, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST305X305X13", H= 304.8, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST305X305X9.5", H= 304.8, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST305X305X7.9", H= 304.8, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST305X305X6.4", H= 304.8, t= 6.35 ,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST254X254X16", H= 254.0, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST254X254X13", H= 254.0, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST254X254X9.5", H= 254.0, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST254X254X7.9", H= 254.0, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST254X254X6.4", H= 254.0, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST254X254X4.8", H= 254.0, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST203X203X16", H= 203.2, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST203X203X13", H= 203.2, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST203X203X9.5", H= 203.2, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST203X203X7.9", H= 203.2, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST203X203X6.4", H= 203.2, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST203X203X4.8", H= 203.2, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST178X178X16", H= 177.8, t= 15.88,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST178X178X13", H= 177.8, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST178X178X9.5", H= 177.8, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST178X178X7.9", H= 177.8, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST178X178X6.4", H= 177.8, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST178X178X4.8", H= 177.8, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST152X152X13", H= 152.4, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST152X152X9.5", H= 152.4, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST152X152X7.9", H= 152.4, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST152X152X6.4", H= 152.4, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST152X152X4.8", H= 152.4, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST127X127X13", H= 127.0, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST127X127X9.5", H= 127.0, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST127X127X7.9", H= 127.0, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST127X127X6.4", H= 127.0, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST127X127X4.8", H= 127.0, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST127X127X3.2", H= 127.0, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST102X102X13", H= 101.6, t= 12.7,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X9.5", H= 101.6, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X8.0", H= 101.6, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X7.9", H= 101.6, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X6.4", H= 101.6, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X4.8", H= 101.6, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST102X102X3.2", H= 101.6, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST89X89X9.5", H= 88.9, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST89X89X7.9", H= 88.9, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST89X89X6.4", H= 88.9, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST89X89X4.8", H= 88.9, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST76X76X9.5", H= 76.2, t= 9.53,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST76X76X7.9", H= 76.2, t= 7.94,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST76X76X6.4", H= 76.2, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST76X76X4.8", H= 76.2, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST76X76X3.2", H= 76.2, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST64X64X6.4", H= 63.5, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST64X64X4.8", H= 63.5, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST64X64X3.2", H= 63.5, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST51X51X6.4", H= 50.8, t= 6.35,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST51X51X4.8", H= 50.8, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST51X51X3.2", H= 50.8, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},

            new SteelSectionHSS(){Name= "HSST38X38X4.8", H= 38.1, t= 4.78,unit_Ls= Tools.Unit_Ls.mm,},
            new SteelSectionHSS(){Name= "HSST38X38X3.2", H= 38.1, t= 3.18,unit_Ls= Tools.Unit_Ls.mm,},
      };

        private string name;
        /// <summary>
        /// First piece of the upper-cased name. Lookup treats it as a prefix that a requested name
        /// must start with.
        /// </summary>
        private string nameKey;
        /// <summary>
        /// Numeric value of the last piece of the name, not of t. It stays 0, or keeps its previous
        /// value, when that piece is not numeric.
        /// </summary>
        private double nameWgt = 0;
        public string Name
        {
            get => name;
            // The value must not be null, because ToUpper is called on it. Name itself is stored
            // as given and only the derived key and size use the upper-cased text. Lookup
            // upper-cases the request before comparing it with Name, so an exact match only finds
            // names that are stored in upper case, as all catalogue names are.
            set
            {
                name = value;
                var names = name.ToUpper().Split2("X");
                nameKey = names.First();
                var nameSize = names.Last();
                if (nameSize.IsNumeric())
                    this.nameWgt = nameSize.ToDouble();
            }
        }
        /// <summary>
        /// ReturnPoly uses this value, after scaling, as the side length of its square.
        /// </summary>
        public double H { get; set; }
        public double t { get; set; }
        public double r { get; set; }
        /// <summary>
        /// Unit of H. ReturnPoly multiplies by 25.4 unless this is mm.
        /// </summary>
        public Tools.Unit_Ls unit_Ls { get; set; }
        public OpenSTAAD.MemberStandards MemberStandard { get; set; }= OpenSTAAD.MemberStandards.Canadian;


        /// <summary>
        /// Returns the catalogue entry for a name. isSecDB is true only on an exact match.
        /// Otherwise it falls back to the nearest entry by key and size, and returns null when no
        /// key fits.
        /// </summary>
        public static SteelSectionHSS Lookup(string name, out bool isSecDB)
        {
            // Invariant upper-casing lets lower-case input still hit the upper-case catalogue
            // names.
            name = name?.ToUpperInvariant();
            isSecDB = true;
            var find = Sections.FirstOrDefault(r => r.Name == name);
            if (find != null) return find;
            isSecDB = false;

            // Fallback: the last piece of the request becomes the size to aim for. A non-numeric
            // piece gives 0, which makes the thinnest-named candidate win.
            var nameSize = name.Split2("X").Last();
            var _nameWgt = nameSize.IsNumeric() ? nameSize.ToDouble() : 0;
            // Candidates are the entries whose nameKey is a prefix of the request, ranked by how
            // far their nameWgt is from the requested size. For a size of 9 against candidates
            // named 9.5 and 7.9, the distances are 0.5 and 1.1, so 9.5 wins. LINQ OrderBy is
            // stable, so ties go to the entry listed first. With no candidates, FirstOrDefault
            // gives null.
            find = Sections.Where(r => name.StartsWith(r.nameKey)).OrderBy(r => (r.nameWgt - _nameWgt).Abs()).FirstOrDefault();
            return find;
        }
        public List<System.Windows.Point> ReturnPoly(double betaDeg, bool isForRef, BeamStatuses beamStatus)
        {
            // The scale factor is built in steps. First the catalogue unit: 1 when unit_Ls is mm,
            // otherwise 25.4.
            var _continFac = this.unit_Ls == Tools.Unit_Ls.mm ? 1 : 25.4; //unitLs- B
            // Next the model length unit: 1 when UNIT_L is mm, otherwise 1/25.4. When neither unit
            // is mm (section inch, model inch), the two steps cancel to 1.
            _continFac *= Tools.EL_PRITERO.UNIT_L == Tools.Unit_Ls.mm ? 1 : 0.03937007874015748; // Ls local to L unit- A

            // GPS from Tools.EL_PRITERO scales every outline. When isForRef is set and the beam
            // status is Normal, the result is also enlarged by 10%.
            _continFac *= Tools.EL_PRITERO.GPS * (isForRef && beamStatus == BeamStatuses.Normal ? 1.1 : 1);

            // This local shadows the H property, so this.H is read explicitly. Wall thickness
            // plays no part, and the outline is the outer square only.
            var H = this.H * _continFac;
            double _H = H / 2;

            // Corners go top-left, top-right, bottom-right, bottom-left in a y-up frame, centred
            // on the origin. For H = 203.2 and a factor of 1, the corners are (±101.6, ±101.6).
            var polys = new List<System.Windows.Point>()
               {
                 new  System.Windows.Point(-_H, _H),
                 new  System.Windows.Point(_H,_H),
                 new  System.Windows.Point(_H, -_H),
                 new  System.Windows.Point(-_H, -_H)
            };
            // An exact zero skips the trigonometry, so unrotated outlines keep their exact corner
            // values.
            if (betaDeg != 0)
            {
                // Degrees are converted to radians and each corner is rotated counter-clockwise
                // about the origin. At 90°, cos = 0 and sin = 1, so (-101.6, 101.6) becomes
                // (-101.6·0 - 101.6·1, -101.6·1 + 101.6·0) = (-101.6, -101.6), and the top-left
                // corner moves to bottom-left.
                double angle = betaDeg * Math.PI / 180;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                for (int i = 0; i < polys.Count; i++)
                {
                    var p = polys[i];
                    double rotatedX = p.X * cosAngle - p.Y * sinAngle;
                    double rotatedY = p.X * sinAngle + p.Y * cosAngle;
                    polys[i] = new System.Windows.Point(rotatedX, rotatedY);
                }
            }
            // A new list is built on each call, so callers may change it freely.
            return polys;
        }


        /// <summary>
        /// Rectangular counterpart of ReturnPoly for any section given by its height and width. It
        /// needs no catalogue entry, so it is static.
        /// </summary>
        public static List<System.Windows.Point> ReturnPolyPris(double betaDeg, bool isForRef, BeamStatuses beamStatus, double secHeight, double secWidth)
        {
            // Unlike ReturnPoly, no unit factor is applied. secHeight and secWidth are scaled only
            // by GPS and the optional 1.1, so they must already be in the unit the caller wants.
            var _continFac = Tools.EL_PRITERO.GPS * (isForRef && beamStatus == BeamStatuses.Normal ? 1.1 : 1);

            var H = secHeight * _continFac;
            var W = secWidth * _continFac;
            double _H = H / 2;
            double _W = W / 2;
            // Width lies along X and height along Y, with the same corner order as ReturnPoly.
            var polys = new List<System.Windows.Point>()
               {
                 new  System.Windows.Point(-_W, _H),
                 new  System.Windows.Point(_W,_H),
                 new  System.Windows.Point(_W, -_H),
                 new  System.Windows.Point(-_W, -_H)
            };
            // Same counter-clockwise rotation about the origin as ReturnPoly, skipped when betaDeg
            // is exactly 0.
            if (betaDeg != 0)
            {
                double angle = betaDeg * Math.PI / 180;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                for (int i = 0; i < polys.Count; i++)
                {
                    var p = polys[i];
                    double rotatedX = p.X * cosAngle - p.Y * sinAngle;
                    double rotatedY = p.X * sinAngle + p.Y * cosAngle;
                    polys[i] = new System.Windows.Point(rotatedX, rotatedY);
                }
            }
            return polys;
        }


    }
}
