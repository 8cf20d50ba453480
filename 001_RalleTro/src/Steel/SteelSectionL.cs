/*
 * Keeps a static catalogue of single-angle steel sections, finds a section from its label, and
 * builds a rotated outline polygon from its leg and thickness sizes. Setting Name through the
 * property splits the label on X and stores two derived values: the first piece as a key and the
 * last numeric piece as a size number. Lookup's fallback filters the catalogue by those two
 * fields, so an entry takes part in the fallback only if its Name went through the setter. Lookup
 * first tries an exact label match and reports through isSecDB whether that happened. Failing
 * that, it returns the same-key entry with the smallest size number above the requested one, or
 * null. A caller then calls ReturnPoly on the returned instance, which scales a, b and t by the
 * section unit and the shared EL_PRITERO unit and scale settings, and rotates six corner points
 * about the outline's centre.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.OpenSTAAD;
using RalleTro.Tools;
using Mt = System.Math;

namespace RalleTro.Steel
{
    /// <summary>
    /// One instance describes one angle through its label, its leg lengths a and b, its thickness t
    /// and its data unit. The static Sections list holds the shared instances that Lookup hands
    /// out. Because the type is a class, Lookup returns the list elements themselves, not copies. A
    /// caller that changes a, b, t or Name on a result therefore changes the catalogue entry that
    /// every later lookup sees.
    /// </summary>
    public class SteelSectionL
    {
        /// <summary>
        /// Single angle section name.
        /// Ex.: L35.4X25.4X4.8
        /// </summary>
        private string name;
        /// <summary>
        /// Holds the first piece of the uppercased label, up to the first X; for example,
        /// "L203X152X16" gives "L203". Lookup's fallback tests whether the input label starts with
        /// this key followed by X, so the key means something only after Name has been set.
        /// </summary>
        private string nameKey;
        /// <summary>
        /// Setting the label also refreshes nameKey and nameWgt, and only this setter assigns them
        /// after construction. The object initializers in Sections must therefore assign Name, not
        /// the backing field, for the fallback search to find those entries.
        /// </summary>
        public string Name
        { get => name;
            // The key and the size number are both cut from the same uppercased copy of the label,
            // so they match the most recent Name whenever its last piece is numeric.
            set
            {
                // The label is stored as given, without uppercasing, while Lookup uppercases its
                // input before comparing with ==. Catalogue labels are written in uppercase, so an
                // input such as "l75x6" still finds the entry "L75X6".
                name = value;
                // Uppercasing before the split lets a lowercase x act as a separator too. A null
                // value throws NullReferenceException here, after the backing field has already
                // been set to null on the line above.
                string[] names = name.ToUpper().Split2("X");
                // For "L3-1/2X2-1/2X1/4" the key is "L3-1/2". Labels with a fractional first leg
                // can therefore be matched only by inputs that write the first leg the same way.
                nameKey = names.First();
                // For example, "L152X89X9.5" gives 9.5, which is the label's rounded figure and
                // not t (9.53 for that entry). When IsNumeric rejects the last piece, the field is
                // left as it was. For a new object that value is 0.0, because instance field
                // initializers run before an object initializer sets Name. A later assignment with
                // a non-numeric last piece would keep the number from the earlier label.
                if (names.Last().IsNumeric()) nameWgt = names.Last().ToDouble();
            }
        }
        /// <summary>
        /// Every catalogue entry sets this explicitly, so the Canadian default applies only to
        /// instances built elsewhere without it. Neither Lookup nor ReturnPoly reads it, so the
        /// label alone decides which entry is found.
        /// </summary>
        public MemberStandards MemberStandard { get; set; } = MemberStandards.Canadian;
        /// <summary>
        /// ReturnPoly lays this leg along the y axis before rotation, so it sets the outline's full
        /// height. The value is in the unit named by unit_Ls.
        /// </summary>
        public double a { get; set; }
        /// <summary>
        /// ReturnPoly lays this leg along the x axis before rotation, so it sets the outline's full
        /// width.
        /// </summary>
        public double b { get; set; }
        /// <summary>
        /// Thickness shared by both legs. ReturnPoly cuts it inward from the top edge and from the
        /// right edge, so the outline keeps its L shape only while t is below both a and b, which
        /// holds for each catalogue entry.
        /// </summary>
        public double t { get; set; }
        public double r1 { get; set; }
        public double r2 { get; set; }
        /// <summary>
        /// Steel section unit
        /// </summary>
        public Unit_Ls unit_Ls { get; set; }
        /// <summary>
        /// Entries hold millimetre figures even for the fractional labels; for example, L10X10X1
        /// and L254X254X25 both carry 254, 254 and 25.4. Exact lookup returns the first entry whose
        /// Name equals the input, so if a label appeared twice the earlier entry would win.
        /// Reordering entries can change which section a non-exact label resolves to. The list is
        /// readonly only as a reference; its contents can still be added to or changed at run time.
        /// </summary>
        public static readonly List<SteelSectionL> Sections = new List<SteelSectionL>
        {
            new SteelSectionL{Name="L254X254X32",a=254,b=254,t=31.8,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L254X254X29",a=254,b=254,t=28.6,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L254X254X25",a=254,b=254,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L254X254X22",a=254,b=254,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L254X254X19",a=254,b=254,t=19.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X29",a=203,b=203,t=28.6,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X25",a=203,b=203,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X22",a=203,b=203,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X19",a=203,b=203,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X16",a=203,b=203,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X14",a=203,b=203,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X203X13",a=203,b=203,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X25",a=203,b=152,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X22",a=203,b=152,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X19",a=203,b=152,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X16",a=203,b=152,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X14",a=203,b=152,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X13",a=203,b=152,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X152X11",a=203,b=152,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X25",a=203,b=102,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X22",a=203,b=102,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X19",a=203,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X16",a=203,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X14",a=203,b=102,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X13",a=203,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L203X102X11",a=203,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L178X102X19",a=178,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L178X102X16",a=178,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L178X102X13",a=178,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L178X102X11",a=178,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L178X102X9.5",a=178,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X25",a=152,b=152,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X22",a=152,b=152,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X19",a=152,b=152,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X16",a=152,b=152,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X14",a=152,b=152,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X13",a=152,b=152,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X11",a=152,b=152,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X9.5",a=152,b=152,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X152X7.9",a=152,b=152,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X22",a=152,b=102,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X19",a=152,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X16",a=152,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X14",a=152,b=102,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X13",a=152,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X11",a=152,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X9.5",a=152,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X102X7.9",a=152,b=102,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X89X13",a=152,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X89X9.5",a=152,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L152X89X7.9",a=152,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X22",a=127,b=127,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X19",a=127,b=127,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X16",a=127,b=127,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X13",a=127,b=127,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X11",a=127,b=127,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X9.5",a=127,b=127,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X127X7.9",a=127,b=127,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X19",a=127,b=88.9,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X16",a=127,b=88.9,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X13",a=127,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X9.5",a=127,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X7.9",a=127,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X89X6.4",a=127,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X76X13",a=127,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X76X11",a=127,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X76X9.5",a=127,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X76X7.9",a=127,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L127X76X6.4",a=127,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X19",a=102,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X16",a=102,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X13",a=102,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X11",a=102,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X9.5",a=102,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X7.9",a=102,b=102,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X102X6.4",a=102,b=102,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X89X13",a=102,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X89X9.5",a=102,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X89X7.9",a=102,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X89X6.4",a=102,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X76X16",a=102,b=76.2,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X76X13",a=102,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X76X9.5",a=102,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X76X7.9",a=102,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L102X76X6.4",a=102,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X89X13",a=88.9,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X89X11",a=88.9,b=88.9,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X89X9.5",a=88.9,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X89X7.9",a=88.9,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X89X6.4",a=88.9,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X76X13",a=88.9,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X76X11",a=88.9,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X76X9.5",a=88.9,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X76X7.9",a=88.9,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X76X6.4",a=88.9,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X64X13",a=88.9,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X64X9.5",a=88.9,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X64X7.9",a=88.9,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L89X64X6.4",a=88.9,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X13",a=76.2,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X11",a=76.2,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X9.5",a=76.2,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X7.9",a=76.2,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X6.4",a=76.2,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X76X4.8",a=76.2,b=76.2,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L75X6",a=75,b=75,t=6,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Korean},
            new SteelSectionL{Name="L76X64X13",a=76.2,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X64X11",a=76.2,b=63.5,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X64X9.5",a=76.2,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X64X7.9",a=76.2,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X64X6.4",a=76.2,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X64X4.8",a=76.2,b=63.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X51X13",a=76.2,b=50.8,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X51X9.5",a=76.2,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X51X7.9",a=76.2,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X51X6.4",a=76.2,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L76X51X4.8",a=76.2,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X64X13",a=63.5,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X64X9.5",a=63.5,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X64X7.9",a=63.5,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X64X6.4",a=63.5,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X64X4.8",a=63.5,b=63.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X51X9.5",a=63.5,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X51X7.9",a=63.5,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X51X6.4",a=63.5,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X51X4.8",a=63.5,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X38X6.4",a=63.5,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L64X38X4.8",a=63.5,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X51X9.5",a=50.8,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X51X7.9",a=50.8,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X51X6.4",a=50.8,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X51X4.8",a=50.8,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X51X3.2",a=50.8,b=50.8,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X38X6.4",a=50.8,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X38X4.8",a=50.8,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L51X38X3.2",a=50.8,b=38.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L44X44X6.4",a=44.5,b=44.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L44X44X4.8",a=44.5,b=44.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L44X44X3.2",a=44.5,b=44.5,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L38X38X6.4",a=38.1,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L38X38X4.8",a=38.1,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L38X38X4.0",a=38.1,b=38.1,t=3.97,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L38X38X3.2",a=38.1,b=38.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L32X32X6.4",a=31.8,b=31.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L32X32X4.8",a=31.8,b=31.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L32X32X3.2",a=31.8,b=31.8,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L25X25X6.4",a=25.4,b=25.4,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L25X25X4.8",a=25.4,b=25.4,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L25X25X3.2",a=25.4,b=25.4,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L19X19X3.2",a=19.1,b=19.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.Canadian},
            new SteelSectionL{Name="L10X10X1-1/4",a=254,b=254,t=31.8,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L10X10X1-1/8",a=254,b=254,t=28.6,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L10X10X1",a=254,b=254,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L10X10X7/8",a=254,b=254,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L10X10X3/4",a=254,b=254,t=19.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X1-1/8",a=203,b=203,t=28.6,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X1",a=203,b=203,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X7/8",a=203,b=203,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X3/4",a=203,b=203,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X5/8",a=203,b=203,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X9/16",a=203,b=203,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X8X1/2",a=203,b=203,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X1",a=203,b=152,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X7/8",a=203,b=152,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X3/4",a=203,b=152,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X5/8",a=203,b=152,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X9/16",a=203,b=152,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X1/2",a=203,b=152,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X6X7/16",a=203,b=152,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X1",a=203,b=102,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X7/8",a=203,b=102,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X3/4",a=203,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X5/8",a=203,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X9/16",a=203,b=102,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X1/2",a=203,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L8X4X7/16",a=203,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L7X4X3/4",a=178,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L7X4X5/8",a=178,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L7X4X1/2",a=178,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L7X4X7/16",a=178,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L7X4X3/8",a=178,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X1",a=152,b=152,t=25.4,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X7/8",a=152,b=152,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X3/4",a=152,b=152,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X5/8",a=152,b=152,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X9/16",a=152,b=152,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X1/2",a=152,b=152,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X7/16",a=152,b=152,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X3/8",a=152,b=152,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X6X5/16",a=152,b=152,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X7/8",a=152,b=102,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X3/4",a=152,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X5/8",a=152,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X9/16",a=152,b=102,t=14.3,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X1/2",a=152,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X7/16",a=152,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X3/8",a=152,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X4X5/16",a=152,b=102,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X3-1/2X1/2",a=152,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X3-1/2X3/8",a=152,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L6X3-1/2X5/16",a=152,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X7/8",a=127,b=127,t=22.2,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X3/4",a=127,b=127,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X5/8",a=127,b=127,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X1/2",a=127,b=127,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X7/16",a=127,b=127,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X3/8",a=127,b=127,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X5X5/16",a=127,b=127,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X3/4",a=127,b=88.9,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X5/8",a=127,b=88.9,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X1/2",a=127,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X3/8",a=127,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X5/16",a=127,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3-1/2X1/4",a=127,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3X1/2",a=127,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3X7/16",a=127,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3X3/8",a=127,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3X5/16",a=127,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L5X3X1/4",a=127,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X3/4",a=102,b=102,t=19,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X5/8",a=102,b=102,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X1/2",a=102,b=102,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X7/16",a=102,b=102,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X3/8",a=102,b=102,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X5/16",a=102,b=102,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X4X1/4",a=102,b=102,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3-1/2X1/2",a=102,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3-1/2X3/8",a=102,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3-1/2X5/16",a=102,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3-1/2X1/4",a=102,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3X5/8",a=102,b=76.2,t=15.9,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3X1/2",a=102,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3X3/8",a=102,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3X5/16",a=102,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L4X3X1/4",a=102,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3-1/2X1/2",a=88.9,b=88.9,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3-1/2X7/16",a=88.9,b=88.9,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3-1/2X3/8",a=88.9,b=88.9,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3-1/2X5/16",a=88.9,b=88.9,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3-1/2X1/4",a=88.9,b=88.9,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3X1/2",a=88.9,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3X7/16",a=88.9,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3X3/8",a=88.9,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3X5/16",a=88.9,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X3X1/4",a=88.9,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X2-1/2X1/2",a=88.9,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X2-1/2X3/8",a=88.9,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X2-1/2X5/16",a=88.9,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3-1/2X2-1/2X1/4",a=88.9,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X1/2",a=76.2,b=76.2,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X7/16",a=76.2,b=76.2,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X3/8",a=76.2,b=76.2,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X5/16",a=76.2,b=76.2,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X1/4",a=76.2,b=76.2,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X3X3/16",a=76.2,b=76.2,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X1/2",a=76.2,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X7/16",a=76.2,b=63.5,t=11.1,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X3/8",a=76.2,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X5/16",a=76.2,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X1/4",a=76.2,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2-1/2X3/16",a=76.2,b=63.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2X1/2",a=76.2,b=50.8,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2X3/8",a=76.2,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2X5/16",a=76.2,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2X1/4",a=76.2,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3X2X3/16",a=76.2,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2-1/2X1/2",a=63.5,b=63.5,t=12.7,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2-1/2X3/8",a=63.5,b=63.5,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2-1/2X5/16",a=63.5,b=63.5,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2-1/2X1/4",a=63.5,b=63.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2-1/2X3/16",a=63.5,b=63.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2X3/8",a=63.5,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2X5/16",a=63.5,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2X1/4",a=63.5,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X2X3/16",a=63.5,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X1-1/2X1/4",a=63.5,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2-1/2X1-1/2X3/16",a=63.5,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X2X3/8",a=50.8,b=50.8,t=9.53,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X2X5/16",a=50.8,b=50.8,t=7.94,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X2X1/4",a=50.8,b=50.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X2X3/16",a=50.8,b=50.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X2X1/8",a=50.8,b=50.8,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X1-1/2X1/4",a=50.8,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X1-1/2X3/16",a=50.8,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L2X1-1/2X1/8",a=50.8,b=38.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-3/4X1-3/4X1/4",a=44.5,b=44.5,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-3/4X1-3/4X3/16",a=44.5,b=44.5,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-3/4X1-3/4X1/8",a=44.5,b=44.5,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/2X1-1/2X1/4",a=38.1,b=38.1,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/2X1-1/2X3/16",a=38.1,b=38.1,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/2X1-1/2X5/32",a=38.1,b=38.1,t=3.97,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/2X1-1/2X1/8",a=38.1,b=38.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/4X1-1/4X1/4",a=31.8,b=31.8,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/4X1-1/4X3/16",a=31.8,b=31.8,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1-1/4X1-1/4X1/8",a=31.8,b=31.8,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1X1X1/4",a=25.4,b=25.4,t=6.35,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1X1X3/16",a=25.4,b=25.4,t=4.76,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L1X1X1/8",a=25.4,b=25.4,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American},
            new SteelSectionL{Name="L3/4X3/4X1/8",a=19.1,b=19.1,t=3.18,unit_Ls=Unit_Ls.mm,MemberStandard=MemberStandards.American}
        };

        /// <summary>
        /// Size number taken by the Name setter from the label's last X piece; only Lookup's
        /// fallback reads it. For a fractional label such as "L4X4X3/8" it stays 0.0 if IsNumeric
        /// does not accept the piece. An entry left at 0.0 never passes the fallback's greater-than
        /// test against a threshold of 0.0 or more.
        /// </summary>
        private double nameWgt = 0.0;

        /// <summary>
        /// Trace: "l75x5" becomes "L75X5" and has no exact entry, so the threshold is 5. The key
        /// "L75" of "L75X6" matches and 6 &gt; 5, so "L75X6" is returned with isSecDB false.
        /// "L75X8" finds no same-key entry above 8 and returns null, also with isSecDB false.
        /// </summary>
        public static SteelSectionL Lookup(string name,out bool isSecDB)
        {
            // Invariant uppercasing makes both the exact match and the later split on X
            // case-insensitive for ASCII labels. A null label stays null through ?. and cannot
            // equal any catalogue Name, since every entry has one.
            name = name?.ToUpperInvariant();
            // An out parameter must be assigned on every path before the method returns. It is set
            // true here and cleared only after the exact search misses, so a substitute found by
            // the fallback still reports false.
            isSecDB = true;
            // Plain string equality: a label spelled differently from the catalogue, such as
            // "L75X6.0" for "L75X6", misses here and moves on to the fallback.
            SteelSectionL res = Sections.FirstOrDefault(r => r.Name == name);
            // An exact hit returns at once with isSecDB still true, and no size comparison is
            // made.
            if (res != null) return res;
            // The flag is cleared before the fallback runs, so false covers both a substitute and
            // a null result. Callers tell those two apart by checking the returned value.
            isSecDB = false;
            // The threshold comes from the uppercased input's last X piece; for example,
            // "L152X102X12" gives 12.0. When that piece is not numeric the threshold is 0.0. In
            // that case every same-key entry with a positive size number qualifies, and the one
            // with the smallest number wins.
            double _nameWgt = name.Split2("X").Last().IsNumeric() ? name.Split2("X").Last().ToDouble() : 0.0;
            // The fallback keeps sections whose key is a prefix of the input and whose size is
            // strictly greater, then takes the smallest such size. The key must be followed by X in
            // the label, so key "L8" does not match labels that begin "L89". The key is the first
            // leg alone, so "L152X102X12" (size 12) gathers L152X152X13, L152X102X13 and
            // L152X89X13, all with size 13. OrderBy keeps list order on ties, so L152X152X13, the
            // earliest in the list, is returned. If no member is heavier, the result is null.
            res = Sections.Where(r => (name + "X").StartsWith(r.nameKey + "X") && r.nameWgt>_nameWgt).OrderBy(r => r.nameWgt).FirstOrDefault();
            // A null result means no entry shares the key with a larger size number. Calling
            // ReturnPoly on that null result throws NullReferenceException, so callers need to
            // check it first.
            return res;
        }

        /// <summary>
        /// Builds a new list of six corner points on each call and leaves the section unchanged.
        /// The points are centred on the middle of the bounding rectangle, not on the section's
        /// centroid, and are rotated about that middle. When isForRef is true and beamStatus is
        /// Normal, the outline is enlarged by 10 percent; any other combination keeps a scale of 1.
        /// </summary>
        public List<Point> ReturnPoly(double betaDeg,bool isForRef,BeamStatuses beamStatus)
        {
            // Starting factor: 1 for mm data, 25.4 for everything else. Every catalogue entry is
            // mm, so catalogue sections start at 1.
            double unit_L = unit_Ls == Unit_Ls.mm ? 1.0 : 25.4; //STAAD Data
            // Worked number: when the 3D model unit is not mm, 1 × 0.03937007874015748 turns a
            // 100 mm leg into 3.94 before the GPS scale.
            unit_L *= EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748; //PRITERO Data
            // EL_PRITERO.GPS is read at each call, so changing it affects outlines built
            // afterwards but not lists returned earlier, which hold Point values. With GPS at 1,
            // mm data and an mm model, a reference outline of a Normal beam gets a factor of 1 × 1
            // × 1 × 1.1 = 1.1. Non-mm data in a non-mm model gets 25.4 × 0.03937007874015748,
            // which is 1 to within rounding, so apart from GPS the figures pass through unchanged.
            unit_L *= EL_PRITERO.GPS * (isForRef && beamStatus == BeamStatuses.Normal ? 1.1 : 1.0);
            // Trace for L102X76X9.5 at a factor of 1.1: _a = 112.2, _b = 83.82 and _t = 10.483.
            double _a = a * unit_L;
            double _b = b * unit_L;
            // The one scaled thickness is used for both legs, and the outline has square inner and
            // outer corners with no rounding.
            double _t = t * unit_L;
            // Half sizes place the centre of the bounding rectangle at the origin; in the trace,
            // ha = 56.1 and hb = 41.91.
            double ha = _a / 2.0;
            double hb = _b / 2.0;
            // Corners in order: top-left, top-right, bottom-right, the inner foot of the vertical
            // leg, the inner corner, and the inner end of the horizontal leg. The heel is the
            // top-right corner (hb, ha); the b leg runs along the top and the a leg runs down the
            // right side. In the trace the inner corner is (31.427, 45.617). The sixth point is
            // not repeated, so the ring closes implicitly back to the first.
            List<Point> poly = new List<Point>
            {
                new Point(-hb,ha),
                new Point(hb,ha),
                new Point(hb,-ha),
                new Point(hb-_t,-ha),
                new Point(hb-_t,ha-_t),
                new Point(-hb,ha-_t)
            };

            // The 45 degrees is added on every call, so betaDeg = 0 does not leave the shape as
            // built. For an equal-leg angle the heel (h, h) turns to (0, h√2). For L51X51X6.4 in
            // mm with a factor of 1, h = 25.4, so the heel lands near (0, 35.92) and the outer leg
            // tips land near (−35.92, 0) and (35.92, 0).
            betaDeg += 45;
            // Exact comparison: only an input of exactly −45 skips the loop. That case gives the
            // same points a zero-angle rotation would, since cos 0 is 1 and sin 0 is 0.
            if (betaDeg != 0.0)
            {
                // Converts degrees to radians, because Math.Sin and Math.Cos take radians.
                double beta = betaDeg * Mt.PI / 180.0;
                // Sine and cosine are computed once, outside the loop, because every point turns
                // by the same angle.
                double cos = Mt.Cos(beta);
                double sin = Mt.Sin(beta);
                // Each point is replaced in place by index, so the corner order, and with it the
                // outline's winding, stays the same after rotation.
                for (int i = 0; i < poly.Count; i++)
                {
                    Point polyi = poly[i];
                    double xi = polyi.X;
                    double yi = polyi.Y;
                    // This is a counterclockwise rotation about the origin in a y-up frame. With β
                    // = 90°, the top-left corner (−hb, ha) goes to (−ha, −hb).
                    double xf = xi * cos - yi * sin;
                    double yf = xi * sin + yi * cos;

                    // Point is a struct and the list indexer returns a copy, so changing X or Y on
                    // that copy would not reach the list. A new Point is written back into the
                    // same slot instead.
                    poly[i] = new Point(xf, yf);
                }
            }

            // The caller owns the returned list; each call builds a separate one. A GPS of zero
            // makes the factor zero and puts all six points at the origin.
            return poly;
        }
    }
}
