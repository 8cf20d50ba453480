/*
 * Fills a caller-supplied list with the general and numbered table notes as display text, one
 * entry per printed line. Each B313Note pairs a note label in No with one line of wording in Desc,
 * so a note that spans several lines appears as several consecutive entries that share the same
 * No. ReadB313Notes is the only method: it empties the list and then appends a fixed sequence of
 * 360 entries, so the list's order is the reading order. No state is kept between calls, and any
 * grouping, lookup or display of the entries is left to whoever owns the list.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Threading;


namespace RalleTro.S_Calc
{
    /// <summary>
    /// A plain mutable record with public fields and no constructor logic; instances are created
    /// only through object initializers in ReadB313Notes. There is no equality override, so two
    /// entries with the same No and Desc are still distinct references, and Contains or Distinct on
    /// the list compare identity, not text.
    /// </summary>
    public class B313Note
    {
        /// <summary>
        /// Note label exactly as printed, with parentheses, e.g. "(a)", "(8c)" or "(42b)". It is a
        /// string, not a number, so ordinal sorting puts "(10)" before "(2)" because '1' precedes
        /// '2' at the second character; the insertion order is the real order. A lookup must use
        /// the full label, since a filter on "8a" without parentheses matches nothing.
        /// </summary>
        public string No;
        /// <summary>
        /// One printed line of a note's wording, not the whole note. Sentences wrap between
        /// entries, so rebuilding a paragraph means joining consecutive Desc values of the same No
        /// with a space, while table rows carry leading spaces for column alignment and read
        /// correctly only when joined with line breaks.
        /// </summary>
        public string Desc;
        /// <summary>
        /// Refills the given list in place instead of returning a new one, so every holder of the
        /// same list reference sees the new contents. Repeated calls are harmless: Clear runs
        /// first, so two calls leave 360 entries, not 720. A null argument fails with
        /// NullReferenceException at the first member access on b313Notes, before anything is
        /// added.
        /// </summary>
        public static void ReadB313Notes(List<B313Note> b313Notes)
        {
            // Clearing first discards whatever the list held, including entries added by other
            // code; without it each call would append another copy of every note. List.Clear keeps
            // the existing capacity, so a second fill does not reallocate the backing array.
            b313Notes.Clear();
            // The general notes (a), (b) and (c) come first and use letter labels. Note (a) spans
            // five entries, so a lookup for "(a)" yields five lines, returned in this order.
            b313Notes.Add(new B313Note() { No = "(a)", Desc = "The allowable stress values, P-Number or S-Number" });
            b313Notes.Add(new B313Note() { No = "(a)", Desc = "assignments, weld joint and casting quality factors, and" });
            b313Notes.Add(new B313Note() { No = "(a)", Desc = "minimum temperatures in Tables A-1, A-1A, A-1B and A-2," });
            b313Notes.Add(new B313Note() { No = "(a)", Desc = "together with the referenced Notes and single or double bars" });
            b313Notes.Add(new B313Note() { No = "(a)", Desc = "in the stress tables, are requirements of this Code." });
            // Note (b) describes the numbering that the rest of the list follows: the low numbers
            // attach to table headings and the higher ones to individual materials. In the data
            // both kinds are stored the same way, with nothing but the label to tell them apart.
            b313Notes.Add(new B313Note() { No = "(b)", Desc = "Notes (1) through (7) are referenced in table headings and in" });
            b313Notes.Add(new B313Note() { No = "(b)", Desc = "headings for material type and product form; Notes (8) and" });
            b313Notes.Add(new B313Note() { No = "(b)", Desc = "following are referenced in the Notes column for specific" });
            b313Notes.Add(new B313Note() { No = "(b)", Desc = "materials. Notes marked with an asterisk (*) restate" });
            b313Notes.Add(new B313Note() { No = "(b)", Desc = "requirements found in the text of the Code." });
            // Note (c) carries the only conversion rule in the list: a ksi value times 6.895 gives
            // MPa, so 20 ksi becomes 20 × 6.895 = 137.9 MPa. The method performs no conversion
            // itself; the factor exists only as text.
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "At this time, metric equivalents have not been provided in" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "Appendix A tables. To convert stress values in Table A-1 to" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "MPa at a given temperature in  deg C, determine the equivalent" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "temperature in  deg F and interpolate to calculate the stress value" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "in ksi at the given temperature. Multiply that value by 6.895" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "to determine basic allowable stress S in MPa at the given" });
            b313Notes.Add(new B313Note() { No = "(c)", Desc = "temperature." });
            // The numbered notes start here. A Desc that begins with '*' marks a note that
            // restates requirements found elsewhere, and only the first entry of such a note
            // carries it, so a check for the marker must look at the first Desc of each No group,
            // e.g. index 17 for (1).
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "*The stress values in Table A-1 and the design stress values" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "in Table A-2 are basic allowable stresses in tension in" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "accordance with para. 302.3.1(a). For pressure design, the" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "stress values from Table A-1 are multiplied by the appropriate" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "quality factor E (Ec from Table A-1A or Ej from Table A-1B). Stress" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "values in shear and bearing are stated in para. 302.3.1(b);" });
            b313Notes.Add(new B313Note() { No = "(1)", Desc = "those in compression in para. 302.3.1(c)." });
            // Note (2) follows (1) directly with no separator entry. The change in No is the only
            // boundary between notes, so grouping must compare each entry's label with the
            // previous one.
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "*The quality factors for castings Ec in Table A-1A are basic factors" });
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "in accordance with para. 302.3.3(b). The quality factors for" });
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "longitudinal weld joints Ej in Table A-1B are basic factors in" });
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "accordance with para. 302.3.4(a). See paras. 302.3.3(c) and" });
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "302.3.4(b) for enhancement of quality factors. See also para." });
            b313Notes.Add(new B313Note() { No = "(2)", Desc = "302.3.1(a), footnote 1." });
            // Note (3) refers ahead to notes (30) and (31). Those references are plain words
            // inside Desc, and no link between entries exists in the data structure.
            b313Notes.Add(new B313Note() { No = "(3)", Desc = "The stress values for austenitic stainless steels in these Tables" });
            b313Notes.Add(new B313Note() { No = "(3)", Desc = "may not be applicable if the material has been given a final" });
            b313Notes.Add(new B313Note() { No = "(3)", Desc = "heat treatment other than that required by the material" });
            b313Notes.Add(new B313Note() { No = "(3)", Desc = "specification or by reference to Note (30) or (31)." });
            // Note (4) is four entries long. It speaks of values printed in italics and bold, and
            // that formatting is not represented anywhere in these plain strings.
            b313Notes.Add(new B313Note() { No = "(4)", Desc = "*Stress values printed in italics exceed two-thirds of the" });
            b313Notes.Add(new B313Note() { No = "(4)", Desc = "expected yield strength at temperature. Stress values in" });
            b313Notes.Add(new B313Note() { No = "(4)", Desc = "boldface are equal to 90% of expected yield strength at" });
            b313Notes.Add(new B313Note() { No = "(4)", Desc = "temperature. See paras. 302.3.2(d)(3) and (e)." });
            // Note (5) contains example group labels such as 5B, 11A and S-1 as literal
            // characters. The strings pass through unchanged and are not format templates, so
            // these parentheses and letters need no escaping.
            b313Notes.Add(new B313Note() { No = "(5)", Desc = "*See para. 328.2.1(f) for description of P-Number and S-Number" });
            b313Notes.Add(new B313Note() { No = "(5)", Desc = "groupings. P-Numbers are indicated by number or by a number" });
            b313Notes.Add(new B313Note() { No = "(5)", Desc = "followed by a letter (e.g., 8, or 5B, or 11A). S-Numbers are" });
            b313Notes.Add(new B313Note() { No = "(5)", Desc = "preceded by an S (e.g., S-1)." });
            // Note (6) runs to nine entries. Its temperatures appear in both units within one
            // string, e.g. -29 deg C (-20 deg F), so neither figure can be used as a number
            // without parsing the text.
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "*The minimum temperature shown is that design minimum" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "temperature for which the material is normally suitable without" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "impact testing other than that required by the material" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "specification. However, the use of a material at a design" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "minimum temperature below -29 deg C (-20 deg F) is established by" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "rules elsewhere in this Code, including para. 323.2.2(a) and" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "other impact test requirements. For carbon steels with a letter" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "designation in the Min. Temp. column, see para. 323.2.2(b)" });
            b313Notes.Add(new B313Note() { No = "(6)", Desc = "and the applicable curve and Notes in Fig. 323.2.2A." });
            // Note (7) runs to twelve entries and uses the '|' character inside Desc as the
            // printed bar symbol. Any export that delimits fields on '|' would split these lines
            // apart unless the values are quoted.
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "*A single bar (|) adjacent to a stress value indicates that use" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "of the material above (if the bar is to the right) or (if the bar" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "is to the left) below the corresponding temperature is affected" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "as described in a referenced Note. A single bar adjacent to the" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "밠in. Temp.?value has the same significance. A double bar (\x0001)" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "adjacent to a stress value indicates that use of a material is" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "prohibited above the corresponding temperature or above some" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "lower temperature, depending on location (as described above)" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "and on the referenced Note. A double bar to the left of 밠in." });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "Temp.?indicates prohibition below that temperature. Where no" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "stress values are listed, a material may be used in accordance" });
            b313Notes.Add(new B313Note() { No = "(7)", Desc = "with para. 323.2 unless prohibited by a double bar." });
            // (8a) to (8g) are seven separate labels rather than one note (8). Each repeats the
            // same two opening lines, so a text search for that opening finds seven matches, one
            // per sub-note.
            b313Notes.Add(new B313Note() { No = "(8a)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8a)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8a)", Desc = "See para. 305.2.1; temperature limits are -29 deg C to 186 deg C" });
            b313Notes.Add(new B313Note() { No = "(8a)", Desc = "(-20 deg F to 366 deg F)." });
            // (8b) cites the temperature limits of (8a) by label instead of repeating them, so the
            // two entries stay consistent only as long as (8a) keeps that label.
            b313Notes.Add(new B313Note() { No = "(8b)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8b)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8b)", Desc = "See para. 305.2.2; pipe shall be safeguarded when used" });
            b313Notes.Add(new B313Note() { No = "(8b)", Desc = "outside the temperature limits in Note (8a)." });
            // (8c) through (8g) are three entries each: the shared two-line preamble plus one line
            // that holds the table or paragraph reference.
            b313Notes.Add(new B313Note() { No = "(8c)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8c)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8c)", Desc = "See Table 323.2.2, Section B-2." });
            b313Notes.Add(new B313Note() { No = "(8d)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8d)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8d)", Desc = "See para. 323.4.2(a)." });
            b313Notes.Add(new B313Note() { No = "(8e)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8e)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8e)", Desc = "See para. 323.4.2(b)." });
            b313Notes.Add(new B313Note() { No = "(8f)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8f)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8f)", Desc = "See para. 309.2.1." });
            b313Notes.Add(new B313Note() { No = "(8g)", Desc = "*There are restrictions on the use of this material in the text" });
            b313Notes.Add(new B313Note() { No = "(8g)", Desc = "of the Code as follows." });
            b313Notes.Add(new B313Note() { No = "(8g)", Desc = "See para. 309.2.2." });
            // Under ordinal comparison "(9)" precedes "(9a)" because ')' sorts below 'a', so this
            // pair keeps its order even after sorting, unlike "(10)" against "(9)", where '1'
            // sorts before '9'.
            b313Notes.Add(new B313Note() { No = "(9)", Desc = "*For pressure-temperature ratings of components made in" });
            b313Notes.Add(new B313Note() { No = "(9)", Desc = "accordance with standards listed in Table 326.1, see para." });
            b313Notes.Add(new B313Note() { No = "(9)", Desc = "326.2.1. Stress values in Table A-1 may be used to calculate" });
            b313Notes.Add(new B313Note() { No = "(9)", Desc = "ratings for unlisted components, and special ratings for listed" });
            b313Notes.Add(new B313Note() { No = "(9)", Desc = "components, as permitted by para. 303." });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "Component standards listed in Table 326.1 impose the following" });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "restrictions on this material when used as a forging: composition," });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "properties, heat treatment, and grain size shall conform to" });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "this specification: manufacturing procedures, tolerances, tests," });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "certification, and markings shall be in accordance with ASTM" });
            b313Notes.Add(new B313Note() { No = "(9a)", Desc = "B 564." });
            // Note (10) breaks its sentence across three entries, the last holding only the
            // closing reference. A display that drops short entries would lose part of the
            // sentence.
            b313Notes.Add(new B313Note() { No = "(10)", Desc = "*This casting quality factor is applicable only when proper supplementary" });
            b313Notes.Add(new B313Note() { No = "(10)", Desc = "examination has been performed (see para." });
            b313Notes.Add(new B313Note() { No = "(10)", Desc = "302.3.3)." });
            // Notes (11) and (12) both open with '*'. Note (12) is six entries and again states
            // the -29 deg C threshold as text.
            b313Notes.Add(new B313Note() { No = "(11)", Desc = "*For use under this Code, radiography shall be performed after" });
            b313Notes.Add(new B313Note() { No = "(11)", Desc = "heat treatment." });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "*Certain forms of this material, as stated in Table 323.2.2, must" });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "be impact tested to qualify for service below -29 deg C (-20 deg F)." });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "Alternatively, if provisions for impact testing are included in the" });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "material specification as supplementary requirements and are" });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "invoked, the material may be used down to the temperature at" });
            b313Notes.Add(new B313Note() { No = "(12)", Desc = "which the test was conducted in accordance with the specification." });
            // Notes (13) to (17) carry no leading asterisk, so a filter on a leading '*' returns
            // none of their entries.
            b313Notes.Add(new B313Note() { No = "(13)", Desc = "Properties of this material vary with thickness or size. Stress" });
            b313Notes.Add(new B313Note() { No = "(13)", Desc = "values are based on minimum properties for the thickness" });
            b313Notes.Add(new B313Note() { No = "(13)", Desc = "listed." });
            b313Notes.Add(new B313Note() { No = "(14)", Desc = "For use in Code piping at the stated stress values, the required" });
            b313Notes.Add(new B313Note() { No = "(14)", Desc = "minimum tensile and yield properties must be verified by tensile" });
            b313Notes.Add(new B313Note() { No = "(14)", Desc = "test. If such tests are not required by the material specification," });
            b313Notes.Add(new B313Note() { No = "(14)", Desc = "they shall be specified in the purchase order." });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "These stress values are established from a consideration of" });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "strength only and will be satisfactory for average service. For" });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "bolted joints where freedom from leakage over a long period" });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "of time without retightening is required, lower stress values" });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "may be necessary as determined from the flexibility of the flange" });
            b313Notes.Add(new B313Note() { No = "(15)", Desc = "and bolts and corresponding relaxation properties." });
            // Note (16) states a factor of 1.00 inside its wording. The figure exists only as
            // text, and nothing in this method parses it.
            b313Notes.Add(new B313Note() { No = "(16)", Desc = "An Ej factor of 1.00 may be applied only if all welds, including" });
            b313Notes.Add(new B313Note() { No = "(16)", Desc = "welds in the base material, have passed 100% radiographic" });
            b313Notes.Add(new B313Note() { No = "(16)", Desc = "examination. Substitution of ultrasonic examination for radiography" });
            b313Notes.Add(new B313Note() { No = "(16)", Desc = "is not permitted for the purpose of obtaining an Ej of 1.00." });
            // Note (17) is two entries; the second holds only the end of the sentence.
            b313Notes.Add(new B313Note() { No = "(17)", Desc = "Filler metal shall not be used in the manufacture of this pipe" });
            b313Notes.Add(new B313Note() { No = "(17)", Desc = "or tube." });
            // Notes (18) and (19) both start with '*', but (18) spans five entries and (19) six.
            // Access into a note by position must therefore use the group's own length, not a
            // fixed count.
            b313Notes.Add(new B313Note() { No = "(18)", Desc = "*This specification does not include requirements for 100%" });
            b313Notes.Add(new B313Note() { No = "(18)", Desc = "radiographic inspection. If this higher joint factor is to be used," });
            b313Notes.Add(new B313Note() { No = "(18)", Desc = "the material shall be purchased to the special requirements of" });
            b313Notes.Add(new B313Note() { No = "(18)", Desc = "Table 341.3.2 for longitudinal butt welds with 100% radiography" });
            b313Notes.Add(new B313Note() { No = "(18)", Desc = "in accordance with Table 302.3.4." });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "*This specification includes requirements for random radiographic" });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "inspection for mill quality control. If the 0.90 joint factor" });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "is to be used, the welds shall meet the requirements of Table" });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "341.3.2 for longitudinal butt welds with spot radiography in" });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "accordance with Table 302.3.4. This shall be a matter of special" });
            b313Notes.Add(new B313Note() { No = "(19)", Desc = "agreement between purchaser and manufacturer." });
            // Notes (20) and (21) give strength limits in both units within one line, e.g. 483 MPa
            // (70 ksi); by the factor in note (c), 70 × 6.895 = 482.65, which the text rounds to
            // 483.
            b313Notes.Add(new B313Note() { No = "(20)", Desc = "For pipe sizes = DN 200 (NPS 8) with wall thicknesses = Sch" });
            b313Notes.Add(new B313Note() { No = "(20)", Desc = "140, the specified minimum tensile strength is 483MPa (70 ksi)." });
            b313Notes.Add(new B313Note() { No = "(21)", Desc = "For material thickness > 127 mm (5 in.), the specified minimum" });
            b313Notes.Add(new B313Note() { No = "(21)", Desc = "tensile strength is 483 MPa (70 ksi)." });
            // Note (21a) repeats the first line of (21) and differs only in the figure, 448 MPa
            // (65 ksi), matching 65 × 6.895 = 448.2.
            b313Notes.Add(new B313Note() { No = "(21a)", Desc = "For material thickness > 127 mm (5 in.), the specified minimum" });
            b313Notes.Add(new B313Note() { No = "(21a)", Desc = "tensile strength is 448 MPa (65 ksi)." });
            // Note (22) spans seven entries and holds a 0.90 multiplier and a 165 MPa (24 ksi)
            // figure; 24 × 6.895 = 165.48, which the text rounds to 165.
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "The minimum tensile strength for weld (qualification) and stress" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "values shown shall be multiplied by 0.90 for pipe having an" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "outside diameter less than 51 mm (2 in.) and a D/t value less" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "than 15. This requirement may be waived if it can be shown" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "that the welding procedure to be used will consistently produce" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "welds that meet the listed minimum tensile strength of 165" });
            b313Notes.Add(new B313Note() { No = "(22)", Desc = "MPa (24 ksi)." });
            // Notes (23) to (25) are short notes of two or three entries. The label is repeated on
            // every entry, so a group can be found by equality on No alone.
            b313Notes.Add(new B313Note() { No = "(23)", Desc = "Lightweight aluminum alloy welded fittings conforming to" });
            b313Notes.Add(new B313Note() { No = "(23)", Desc = "dimensions in MSS SP-43 shall have full penetration welds." });
            b313Notes.Add(new B313Note() { No = "(24)", Desc = "Yield strength is not stated in the material specification. The" });
            b313Notes.Add(new B313Note() { No = "(24)", Desc = "value shown is based on yield strengths ofmaterials with similar" });
            b313Notes.Add(new B313Note() { No = "(24)", Desc = "characteristics." });
            b313Notes.Add(new B313Note() { No = "(25)", Desc = "This steel may develop embrittlement after service at approximately" });
            b313Notes.Add(new B313Note() { No = "(25)", Desc = "316 deg C (600 deg F) and higher temperature." });
            // Notes (26) to (28) state carbon-content thresholds as percentages inside the text.
            // Notes (27) and (28) differ only in the temperature, 427 deg C against 538 deg C.
            b313Notes.Add(new B313Note() { No = "(26)", Desc = "This unstabilized grade of stainless steel increasingly tends to" });
            b313Notes.Add(new B313Note() { No = "(26)", Desc = "precipitate intergranular carbides as the carbon content" });
            b313Notes.Add(new B313Note() { No = "(26)", Desc = "increases above 0.03%. See also para. F323.4(c)(2)." });
            b313Notes.Add(new B313Note() { No = "(27)", Desc = "For temperatures above 427 deg C (800  deg F), these stress values" });
            b313Notes.Add(new B313Note() { No = "(27)", Desc = "apply only when the carbon content is 0.04% or higher." });
            b313Notes.Add(new B313Note() { No = "(28)", Desc = "For temperatures above 538 deg C (1000 deg F), these stress values" });
            b313Notes.Add(new B313Note() { No = "(28)", Desc = "apply only when the carbon content is 0.04% or higher." });
            // Note (29) is five entries. The grain-size condition and the lower alternative values
            // it mentions exist only as wording, not as data in this structure.
            b313Notes.Add(new B313Note() { No = "(29)", Desc = "The stress values above 538 deg C (1000 deg F) listed here shall be" });
            b313Notes.Add(new B313Note() { No = "(29)", Desc = "used only when the steel뭩 austenitic micrograin size, as defined" });
            b313Notes.Add(new B313Note() { No = "(29)", Desc = "in ASTM E 112, is No. 6 or less (coarser grain). Otherwise, the" });
            b313Notes.Add(new B313Note() { No = "(29)", Desc = "lower stress values listed for the same material, specification," });
            b313Notes.Add(new B313Note() { No = "(29)", Desc = "and grade shall be used." });
            // Notes (30) and (31) are the ones referred to by note (3). Both open with the same
            // 538 deg C (1000 deg F) condition and differ in the heat-treatment temperature, 1093
            // deg C against 1038 deg C.
            b313Notes.Add(new B313Note() { No = "(30)", Desc = "For temperatures above 538 deg C (1000 deg F), these stress values" });
            b313Notes.Add(new B313Note() { No = "(30)", Desc = "may be used only if the material has been heat treated at a" });
            b313Notes.Add(new B313Note() { No = "(30)", Desc = "temperature of 1093 deg C (2000 deg F) minimum." });
            b313Notes.Add(new B313Note() { No = "(31)", Desc = "For temperatures above 538 deg C (1000 deg F), these stress values" });
            b313Notes.Add(new B313Note() { No = "(31)", Desc = "may be used only if the material has been heat treated by" });
            b313Notes.Add(new B313Note() { No = "(31)", Desc = "heating to a minimum temperature of 1038 deg C (1900 deg F) and" });
            b313Notes.Add(new B313Note() { No = "(31)", Desc = "quenching in water or rapidly cooling by other means." });
            // Notes (32) to (34) say which base-material or annealed values apply. They are prose
            // only and carry no figures to parse.
            b313Notes.Add(new B313Note() { No = "(32)", Desc = "Stress values shown are for the lowest strength base material" });
            b313Notes.Add(new B313Note() { No = "(32)", Desc = "permitted by the specification to be used in the manufacture" });
            b313Notes.Add(new B313Note() { No = "(32)", Desc = "of this grade of fitting. If a higher strength base material is" });
            b313Notes.Add(new B313Note() { No = "(32)", Desc = "used, the higher stress values for that material may be used" });
            b313Notes.Add(new B313Note() { No = "(32)", Desc = "in design." });
            b313Notes.Add(new B313Note() { No = "(33)", Desc = "For welded construction with work hardened grades, use the" });
            b313Notes.Add(new B313Note() { No = "(33)", Desc = "stress values for annealed material; for welded construction" });
            b313Notes.Add(new B313Note() { No = "(33)", Desc = "with precipitation hardened grades, use the special stress values" });
            b313Notes.Add(new B313Note() { No = "(33)", Desc = "for welded construction given in the Tables." });
            b313Notes.Add(new B313Note() { No = "(34)", Desc = "If material is welded, brazed, or soldered, the allowable stress" });
            b313Notes.Add(new B313Note() { No = "(34)", Desc = "values for the annealed condition shall be used." });
            // Note (35) ends by pointing to the single bar, printed as '|' inside the string, the
            // same character used in note (7).
            b313Notes.Add(new B313Note() { No = "(35)", Desc = "This steel is intended for use at high temperatures; it may have" });
            b313Notes.Add(new B313Note() { No = "(35)", Desc = "low ductility and/or low impact properties at room temperature," });
            b313Notes.Add(new B313Note() { No = "(35)", Desc = "however, after being used above the temperature indicated by" });
            b313Notes.Add(new B313Note() { No = "(35)", Desc = "the single bar (|). See also para. F323.4(c)(4)." });
            // Note (36) is five entries and names the same -29 deg C (-20 deg F) minimum that
            // appears in notes (6), (12) and (39). Each copy is independent text, so editing one
            // leaves the others unchanged.
            b313Notes.Add(new B313Note() { No = "(36)", Desc = "The specification permits this material to be furnished without" });
            b313Notes.Add(new B313Note() { No = "(36)", Desc = "solution heat treatment or with other than a solution heat treatment." });
            b313Notes.Add(new B313Note() { No = "(36)", Desc = "When the material has not been solution heat treated," });
            b313Notes.Add(new B313Note() { No = "(36)", Desc = "the minimum temperature shall be -29 deg C (-20 deg F) unless the" });
            b313Notes.Add(new B313Note() { No = "(36)", Desc = "material is impact tested per para. 323.3." });
            // Note (37) is six entries. Its specification numbers are separated inside the wording
            // by commas and the word "and", so they cannot be split into a clean list without
            // parsing the text.
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "Impact requirements for seamless fittings shall be governed" });
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "by those listed in this Table for the particular base material" });
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "specification in the grades permitted (A 312, A 240, and A" });
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "182). When A 276 materials are used in the manufacture of" });
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "these fittings, the Notes, minimum temperatures, and allowable" });
            b313Notes.Add(new B313Note() { No = "(37)", Desc = "stresses for comparable grades of A 240 materials shall apply." });
            // Label (38) is kept with the single word Deleted as its text, so the numbered
            // sequence has no gap between (37) and (39) and a lookup for "(38)" returns one entry
            // instead of none.
            b313Notes.Add(new B313Note() { No = "(38)", Desc = "Deleted" });
            // Note (39) is the one cited by the 8FA row of the note (42) table, again only as
            // text.
            b313Notes.Add(new B313Note() { No = "(39)", Desc = "This material when used below -29 deg C (-20 deg F) shall be impact" });
            b313Notes.Add(new B313Note() { No = "(39)", Desc = "tested if the carbon content is above 0.10%." });
            // Note (40) opens with '*' and is four entries long.
            b313Notes.Add(new B313Note() { No = "(40)", Desc = "*This casting quality factor can be enhanced by supplementary" });
            b313Notes.Add(new B313Note() { No = "(40)", Desc = "examination in accordance with para. 302.3.3(c) and Table" });
            b313Notes.Add(new B313Note() { No = "(40)", Desc = "302.3.3C. The higher factor from Table 302.3.3C may be substituted" });
            b313Notes.Add(new B313Note() { No = "(40)", Desc = "for this factor in pressure design equations." });
            // Note (41) is two entries.
            b313Notes.Add(new B313Note() { No = "(41)", Desc = "Design stresses for the cold drawn temper are based on hot" });
            b313Notes.Add(new B313Note() { No = "(41)", Desc = "rolled properties until required data on cold drawn are submitted." });
            // Note (42) is the longest group, 14 entries: prose, then a table with a header and
            // nine rows that use runs of spaces to align the grade and temperature columns. The
            // alignment holds only when Desc is shown untrimmed in a fixed-width font. Splitting
            // on whitespace would also break multi-word grade names such as "2, 2H, and 2HM".
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "This is a product specification. No design stresses are necessary." });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "Limitations on metal temperature for materials covered by" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "this specification are:" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "," });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "Grade(s)                    Metal Temperature deg C ( deg F)" });
            // Each row gives a Celsius range followed by the Fahrenheit range in parentheses; for
            // grade 1, -29 to 482 deg C matches -20 to 900 deg F.
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "1                         -29 to 482 (-20 to 900)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "2, 2H, and 2HM            -48 to 593 (-55 to 1100)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "3                         -29 to 593 (-20 to 1100)" });
            // The rows for grade 4 and for 7 and 7M point to note (42a), which is stored directly
            // after this table.
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "4 [see Note (42a)]       -101 to 593 (-150 to 1100)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "6                         -29 to 427 (-20 to 800)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "7 and 7M[see Note (42a)] -101 to 593 (-150 to 1100)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "8FA [see Note (39)]       -29 to 427 (-20 to 800)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "8MA and 8TA              -198 to 816 (-325 to 1500)" });
            b313Notes.Add(new B313Note() { No = "(42)", Desc = "8, 8A, and 8CA           -254 to 816 (-425 to 1500)" });
            // In ordinal order "(42)" precedes "(42a)", which precedes "(42b)", and all three
            // precede "(43)", so this run also keeps its order under sorting.
            b313Notes.Add(new B313Note() { No = "(42a)", Desc = "When used below -46 deg C (-50 deg F), this material shall be impact" });
            b313Notes.Add(new B313Note() { No = "(42a)", Desc = "tested as required by A 320 for Grade L7." });
            // Note (42b) repeats the opening sentence of (42) but has no table, so matching on
            // that first line alone would not tell the two notes apart.
            b313Notes.Add(new B313Note() { No = "(42b)", Desc = "This is a product specification. No design stresses are necessary." });
            b313Notes.Add(new B313Note() { No = "(42b)", Desc = "For limitations on usage, see paras. 309.2.1 and 309.2.2." });
            // Note (43) opens with '*'. Its bracketed reference wraps, so the third entry holds
            // only the closing part.
            b313Notes.Add(new B313Note() { No = "(43)", Desc = "*The stress values given for this material are not applicable" });
            b313Notes.Add(new B313Note() { No = "(43)", Desc = "when either welding or thermal cutting is employed [see para." });
            b313Notes.Add(new B313Note() { No = "(43)", Desc = "323.4.2 (c) ]" });
            // Note (44) is a single entry, so its group has length one.
            b313Notes.Add(new B313Note() { No = "(44)", Desc = "This material shall not be welded." });
            b313Notes.Add(new B313Note() { No = "(45)", Desc = "Stress values shown are applicable for 밺ie?forgings only." });
            b313Notes.Add(new B313Note() { No = "(46)", Desc = "The letter 밶?indicates alloys which are not recommended for" });
            b313Notes.Add(new B313Note() { No = "(46)", Desc = "welding and which, if welded, must be individually qualified." });
            b313Notes.Add(new B313Note() { No = "(46)", Desc = "The letter 밷?indicates copper base alloys which must be individually" });
            b313Notes.Add(new B313Note() { No = "(46)", Desc = "qualified." });
            // Note (47) gives a raised value of 230 MPa (33.3 ksi); 33.3 × 6.895 = 229.6, which
            // the text rounds to 230.
            b313Notes.Add(new B313Note() { No = "(47)", Desc = "If no welding is employed in fabrication of piping from these" });
            b313Notes.Add(new B313Note() { No = "(47)", Desc = "materials, the stress values may be increased to 230 MPa" });
            b313Notes.Add(new B313Note() { No = "(47)", Desc = "(33.3 ksi)." });
            // Notes (48) to (50) are prose without tables; (49) and (50) mention P-No. groupings
            // only as wording.
            b313Notes.Add(new B313Note() { No = "(48)", Desc = "The stress value to be used for this gray cast iron material at" });
            b313Notes.Add(new B313Note() { No = "(48)", Desc = "its upper temperature limit of 232 deg C (450 deg F) is the same as" });
            b313Notes.Add(new B313Note() { No = "(48)", Desc = "that shown in the 204 deg C (400 deg F) column." });
            b313Notes.Add(new B313Note() { No = "(49)", Desc = "If the chemical composition of this Grade is such as to render" });
            b313Notes.Add(new B313Note() { No = "(49)", Desc = "it hardenable, qualification under P-No. 6 is required." });
            b313Notes.Add(new B313Note() { No = "(50)", Desc = "This material is grouped in P-No. 7 because its hardenability" });
            b313Notes.Add(new B313Note() { No = "(50)", Desc = "is low." });
            // Notes (51) to (54) are prose notes of between two and four entries each.
            b313Notes.Add(new B313Note() { No = "(51)", Desc = "This material may require special consideration for welding" });
            b313Notes.Add(new B313Note() { No = "(51)", Desc = "qualification. See the BPV Code, Section IX, QW/QB-422. For" });
            b313Notes.Add(new B313Note() { No = "(51)", Desc = "use in this Code, a qualified WPS is required for each strength" });
            b313Notes.Add(new B313Note() { No = "(51)", Desc = "level of material." });
            b313Notes.Add(new B313Note() { No = "(52)", Desc = "Copper-silicon alloys are not always suitable when exposed to" });
            b313Notes.Add(new B313Note() { No = "(52)", Desc = "certain media and high temperature, particularly above 100 deg C" });
            b313Notes.Add(new B313Note() { No = "(52)", Desc = "(212 deg F). The user should satisfy himself that the alloy selected" });
            b313Notes.Add(new B313Note() { No = "(52)", Desc = "is satisfactory for the service for which it is to be used." });
            b313Notes.Add(new B313Note() { No = "(53)", Desc = "Stress relief heat treatment is required for service above 232 deg C" });
            b313Notes.Add(new B313Note() { No = "(53)", Desc = "(450 deg F)." });
            b313Notes.Add(new B313Note() { No = "(54)", Desc = "The maximum operating temperature is arbitrarily set at 260 deg C" });
            b313Notes.Add(new B313Note() { No = "(54)", Desc = "(500 deg F) because hard temper adversely affects design stress" });
            b313Notes.Add(new B313Note() { No = "(54)", Desc = "in the creep rupture temperature ranges." });
            // Note (55) is four entries; note (56) is two and repeats the 427 deg C (800 deg F)
            // limit as text.
            b313Notes.Add(new B313Note() { No = "(55)", Desc = "Pipe produced to this specification is not intended for high" });
            b313Notes.Add(new B313Note() { No = "(55)", Desc = "temperature service. The stress values apply to either nonexpanded" });
            b313Notes.Add(new B313Note() { No = "(55)", Desc = "or cold expanded material in the as-rolled, normalized," });
            b313Notes.Add(new B313Note() { No = "(55)", Desc = "or normalized and tempered condition." });
            b313Notes.Add(new B313Note() { No = "(56)", Desc = "Because of thermal instability, thismaterial is not recommended" });
            b313Notes.Add(new B313Note() { No = "(56)", Desc = "for service above 427 deg C (800 deg F)." });
            // Notes (57) and (58) share their first line and differ only in the temperature, 427
            // against 468 deg C, and in the paragraph reference.
            b313Notes.Add(new B313Note() { No = "(57)", Desc = "Conversion of carbides to graphite may occur after prolonged" });
            b313Notes.Add(new B313Note() { No = "(57)", Desc = "exposure to temperatures over 427 deg C (800 deg F). See para." });
            b313Notes.Add(new B313Note() { No = "(57)", Desc = "F323.4(b)(2)." });
            b313Notes.Add(new B313Note() { No = "(58)", Desc = "Conversion of carbides to graphite may occur after prolonged" });
            b313Notes.Add(new B313Note() { No = "(58)", Desc = "exposure to temperatures over 468 deg C (875 deg F). See para." });
            b313Notes.Add(new B313Note() { No = "(58)", Desc = "F323.4(b)(3)." });
            b313Notes.Add(new B313Note() { No = "(59)", Desc = "For temperatures above 482 deg C (900 deg F), consider the advantages" });
            b313Notes.Add(new B313Note() { No = "(59)", Desc = "of killed steel. See para. F323.4(b)(4)." });
            // Note (60) is six entries and keeps its hardness limit and its 3 mm (1/8 in.)
            // dimension as text.
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "For all design temperatures, the maximum hardness shall be" });
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "Rockwell C35 immediately under the thread roots. The hardness" });
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "shall be taken on a flat area at least 3 mm (1 /8 in.) across," });
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "prepared by removing threads. No morematerial than necessary" });
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "shall be removed to prepare the area. Hardness determination" });
            b313Notes.Add(new B313Note() { No = "(60)", Desc = "shall be made at the same frequency as tensile tests." });
            // Notes (61) and (62) are single entries giving anneal temperatures of 982 and 1121
            // deg C.
            b313Notes.Add(new B313Note() { No = "(61)", Desc = "Annealed at approximately 982 deg C (1800 deg F)." });
            b313Notes.Add(new B313Note() { No = "(62)", Desc = "Annealed at approximately 1121 deg C (2050 deg F)." });
            // Note (63) lists temper codes separated by commas inside Desc, so exporting these
            // lines as comma-separated values needs quoting to keep each line whole.
            b313Notes.Add(new B313Note() { No = "(63)", Desc = "For stress relieved tempers (T351, T3510, T3511, T451, T4510," });
            b313Notes.Add(new B313Note() { No = "(63)", Desc = "T4511, T651, T6510, T6511), stress values for material in the" });
            b313Notes.Add(new B313Note() { No = "(63)", Desc = "listed temper shall be used." });
            // Note (64) splits a reference across two entries: the first ends with "QW-" and the
            // second starts with "462.1". A plain space join therefore produces "QW- 462.1".
            b313Notes.Add(new B313Note() { No = "(64)", Desc = "The minimum tensile strength of the reduced section tensile" });
            b313Notes.Add(new B313Note() { No = "(64)", Desc = "specimen in accordance with the BPV Code, Section IX, QW-" });
            b313Notes.Add(new B313Note() { No = "(64)", Desc = "462.1, shall not be less than 758 MPa (110.0 ksi)." });
            // Note (65) is 19 entries: three lines of prose, then two tables, deg C first and deg
            // F second. Each table has a title, a two-line header and four grade rows.
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "The minimum temperature shown is for the heaviest wall permissible" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "by the specification. The minimum temperature for lighter" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "walls shall be as shown in the following tabulation:" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "     Impact Test Temp. ( deg C) for Plate Thicknesses Shown" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "         Spec. No.    25 mm    51 mm   Over 51 to" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "          & Grade      Max.     Max.    76 mm" });
            // Each row is one grade with three test temperatures by plate thickness. The deg F
            // table below lists the same four grades in the same order, so -68 deg C here pairs
            // with -90 deg F there.
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 A      -68      -68      -59" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 B      -68      -68      -59" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 D     -101     -101      -87" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 E     -101     -101      -87" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "     Impact Test Temp. ( deg F) for Plate Thicknesses Shown" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "         Spec. No.    1 in.     2 in.  Over 2 in." });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "          & Grade      Max.     Max.    to 3 in." });
            // These rows mirror the Celsius rows in the same order, e.g. -101 deg C for grades D
            // and E pairs with -150 deg F here.
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 A      -90      -90      -75" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 B      -90      -90      -75" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 D     -150     -150     -125" });
            b313Notes.Add(new B313Note() { No = "(65)", Desc = "           A203 E     -150     -150     -125" });
            // Notes (66) to (68) are short prose notes. Note (68) gives a 12.7 mm (1/2 in.)
            // threshold, and 0.5 × 25.4 = 12.7 shows the two units agree.
            b313Notes.Add(new B313Note() { No = "(66)", Desc = "Stress values shown are 90% of those for the corresponding" });
            b313Notes.Add(new B313Note() { No = "(66)", Desc = "core material." });
            b313Notes.Add(new B313Note() { No = "(67)", Desc = "For use under this Code, the heat treatment requirements for" });
            b313Notes.Add(new B313Note() { No = "(67)", Desc = "pipe manufactured to A 671, A 672, and A 691 shall be as" });
            b313Notes.Add(new B313Note() { No = "(67)", Desc = "required by para. 331 for the particular material being used." });
            b313Notes.Add(new B313Note() { No = "(68)", Desc = "The tension test specimen from plate 12.7 mm (1/2 in.) and" });
            b313Notes.Add(new B313Note() { No = "(68)", Desc = "thicker is machined from the core and does not include the" });
            b313Notes.Add(new B313Note() { No = "(68)", Desc = "cladding alloy; therefore, the stress values listed are those for" });
            b313Notes.Add(new B313Note() { No = "(68)", Desc = "materials less than 12.7 mm." });
            // Note (69) is a single entry.
            b313Notes.Add(new B313Note() { No = "(69)", Desc = "This material may be used only in nonpressure applications." });
            // Notes (70) and (71) name alloys and elements only as text; nothing in the structure
            // indexes notes by material.
            b313Notes.Add(new B313Note() { No = "(70)", Desc = "Alloy 625 (UNS N06625) in the annealed condition is subject" });
            b313Notes.Add(new B313Note() { No = "(70)", Desc = "to severe loss of impact strength at room temperature after" });
            b313Notes.Add(new B313Note() { No = "(70)", Desc = "exposure in the range of 538 deg C to 760 deg C (1000 deg F to 1400 deg F)." });
            b313Notes.Add(new B313Note() { No = "(71)", Desc = "These materials are normally microalloyed with Cb, V, and/or" });
            b313Notes.Add(new B313Note() { No = "(71)", Desc = "Ti. Supplemental specifications agreed to by manufacturer and" });
            b313Notes.Add(new B313Note() { No = "(71)", Desc = "purchaser commonly establish chemistry more restrictive than" });
            b313Notes.Add(new B313Note() { No = "(71)", Desc = "the base specification, as well as plate rolling specifications and" });
            b313Notes.Add(new B313Note() { No = "(71)", Desc = "requirements for weldability (i.e., C-equivalent) and toughness." });
            // Note (72) writes its limits with '>' inside the text, so the comparisons can only be
            // read, not evaluated.
            b313Notes.Add(new B313Note() { No = "(72)", Desc = "For service temperature > 454 deg C (850 deg F), weld metal shall have" });
            b313Notes.Add(new B313Note() { No = "(72)", Desc = "a carbon content > 0.05%." });
            // Notes (73) and (74) are two and three entries long, each ending with a table
            // reference.
            b313Notes.Add(new B313Note() { No = "(73)", Desc = "Heat treatment is required after welding for all products of" });
            b313Notes.Add(new B313Note() { No = "(73)", Desc = "zirconium Grade R60705. See Table 331.1.1." });
            b313Notes.Add(new B313Note() { No = "(74)", Desc = "Mechanical properties of fittings made from forging stock shall" });
            b313Notes.Add(new B313Note() { No = "(74)", Desc = "meet the requirements of one of the bar, forging, or rod specifications" });
            b313Notes.Add(new B313Note() { No = "(74)", Desc = "listed in Table 1 of B 366." });
            // Note (75) ends with a two-row table pairing deg F temperatures with S values in ksi.
            // At 1000 deg F, S is 8.0 ksi, or 8.0 × 6.895 = 55.2 MPa. The columns are aligned by
            // spaces, and this method parses none of the figures.
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "Stress values shown are for materials in the normalized and" });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "tempered condition, or when the heat treatment is unknown." });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "If material is annealed, use the following values above 510 deg C" });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "(950 deg F):" });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "" });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "   Temp., F 1000 1050 1100 1150 1200" });
            b313Notes.Add(new B313Note() { No = "(75)", Desc = "     S, ksi   8.0  5.7  3.8  2.4  1.4" });
            // Note (76) is two entries.
            b313Notes.Add(new B313Note() { No = "(76)", Desc = "Hydrostatic testing is an option (not required) in this specification." });
            b313Notes.Add(new B313Note() { No = "(76)", Desc = "For use under this Code, hydrostatic testing is required." });
            // Note (77) closes the list with an eleven-row grade-equivalence table under a title
            // and a column header. Each row pairs a grade name with a number, e.g. X42 with 290.
            // The pairing exists only as aligned text, so mapping one grade to the other would
            // mean parsing each row.
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "The pipe grades listed below, produced in accordance with CSA" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "(Canadian Standards Association) Z245.1, shall be considered" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "as equivalents to API 5L and treated as listed materials." });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "         Grade Equivalents" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "       API 5L         CSA Z245.1" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        A25               172" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        A                 207" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        B                 241" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X42               290" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X46               317" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X52               359" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X56               386" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X60               414" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X65               448" });
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X70               483" });
            // This is the final entry: after the call the list holds exactly 360 items, and this
            // row is at index 359. A new note goes after this point, with its label repeated on
            // every one of its entries.
            b313Notes.Add(new B313Note() { No = "(77)", Desc = "        X80               550" });
        }
    }
}
