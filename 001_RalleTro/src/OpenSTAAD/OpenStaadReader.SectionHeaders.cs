/*
 * Holds the section names of a STAAD-style structural input text, and pairs each name with a
 * case-insensitive regex that matches a line starting with that header, with leading whitespace
 * allowed. Every pattern ends in a word boundary, so a longer word does not match: "UNITS" does
 * not match UNIT, and "LOADING" does not match LOAD. A caller that tests lines against
 * SectionHeaders in array order and stops at the first hit gets the most specific header. The
 * OpenStaadReader part declared here adds no members.
 */
using System.Text.RegularExpressions;
using RalleTro;

namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
    }

    /// <summary>
    /// Shared constants and section-header patterns for the OpenSTAAD-family readers.
    /// </summary>
    public static class STAADCate
    {
        /// <summary>
        /// UNIT is paired with a pattern that matches UNIT only as a whole word, so a line starting
        /// "UNITS" is not a UNIT header.
        /// </summary>
        public const string UNIT = "UNIT";
        public const string JOINT = "JOINT COORDINATES";
        public const string MEMBER_INC = "MEMBER INCIDENCES";
        public const string ELEMENT_INC = "ELEMENT INCIDENCES";
        /// <summary>
        /// A line "ELEMENT INCIDENCES SHELL" also matches the plain ELEMENT_INC pattern, which is
        /// why the SHELL, PLATE and SURFACE patterns are tested first.
        /// </summary>
        public const string ELEMENT_INC_SHELL = "ELEMENT INCIDENCES SHELL";
        public const string ELEMENT_INC_PLATE = "ELEMENT INCIDENCES PLATE";
        public const string ELEMENT_INC_SURFACE = "ELEMENT INCIDENCES SURFACE";
        /// <summary>
        /// This value is only a label: the pattern paired with it matches lines that start with
        /// "START GROUP DEFINITION".
        /// </summary>
        public const string GROUP_DEFINITION = "GROUP_DEFINITION";
        public const string MEMBER_PROP_AM = "MEMBER PROPERTY AMERICAN";
        public const string MEMBER_PROP_CA = "MEMBER PROPERTY CANADIAN";
        public const string MEMBER_PROP_KR = "MEMBER PROPERTY KOREAN";
        /// <summary>
        /// The generic pattern also matches the AMERICAN, CANADIAN and KOREAN lines, so it is
        /// listed after them.
        /// </summary>
        public const string MEMBER_PROP = "MEMBER PROPERTY";
        public const string ELEMENT_PROP = "ELEMENT PROPERTY";
        public const string DEFINE_MAT = "DEFINE MATERIAL START";
        public const string DEFINE_REF_LOADS = "DEFINE REFERENCE LOADS";
        /// <summary>
        /// Because every pattern is anchored at the line start, "END DEFINE REFERENCE LOADS" never
        /// matches the DEFINE_REF_LOADS pattern.
        /// </summary>
        public const string END_DEFINE_REF_LOADS = "END DEFINE REFERENCE LOADS";
        /// <summary>
        /// Its pattern accepts both "LOAD" and "LOADS" after "DEFINE WIND".
        /// </summary>
        public const string DEFINE_WIND_LOAD = "DEFINE WIND LOAD";
        public const string SUPPORTS = "SUPPORTS";
        public const string CONSTANTS = "CONSTANTS";
        /// <summary>
        /// Example: "LOAD COMBINATION 10" matches both LOAD_COMB and LOAD, and a first-match scan
        /// returns LOAD_COMB because it comes earlier in the array.
        /// </summary>
        public const string LOAD = "LOAD";
        public const string LOAD_CASES = "LOAD CASES";
        public const string LOAD_COMB = "LOAD COMBINATION";
        public const string PERFORM = "PERFORM ANALYSIS";
        public const string FINISH = "FINISH";

        // More specific multi-word section headers (ELEMENT INCIDENCES SHELL etc.)
        // come before the shorter headers they start with
        // (ELEMENT INCIDENCES, LOAD etc.).
        public static readonly (string Name, Regex Pattern)[] SectionHeaders = new[]
        {
            (UNIT, new Regex(@"^\s*UNIT\b", RegexOptions.IgnoreCase)),
            (JOINT, new Regex(@"^\s*JOINT\s+COORDINATES\b", RegexOptions.IgnoreCase)),
            (MEMBER_INC, new Regex(@"^\s*MEMBER\s+INCIDENCES\b", RegexOptions.IgnoreCase)),
            (ELEMENT_INC_SHELL, new Regex(@"^\s*ELEMENT\s+INCIDENCES\s+SHELL\b", RegexOptions.IgnoreCase)),
            (ELEMENT_INC_PLATE, new Regex(@"^\s*ELEMENT\s+INCIDENCES\s+PLATE\b", RegexOptions.IgnoreCase)),
            (ELEMENT_INC_SURFACE, new Regex(@"^\s*ELEMENT\s+INCIDENCES\s+SURFACE\b", RegexOptions.IgnoreCase)),
            (ELEMENT_INC, new Regex(@"^\s*ELEMENT\s+INCIDENCES\b", RegexOptions.IgnoreCase)),
            (GROUP_DEFINITION, new Regex(@"^\s*START\s+GROUP\s+DEFINITION\b", RegexOptions.IgnoreCase)),
            (MEMBER_PROP_AM, new Regex(@"^\s*MEMBER\s+PROPERTY\s+AMERICAN\b", RegexOptions.IgnoreCase)),
            (MEMBER_PROP_CA, new Regex(@"^\s*MEMBER\s+PROPERTY\s+CANADIAN\b", RegexOptions.IgnoreCase)),
            (MEMBER_PROP_KR, new Regex(@"^\s*MEMBER\s+PROPERTY\s+KOREAN\b", RegexOptions.IgnoreCase)),
            (MEMBER_PROP,    new Regex(@"^\s*MEMBER\s+PROPERTY\b", RegexOptions.IgnoreCase)),
            (ELEMENT_PROP,   new Regex(@"^\s*ELEMENT\s+PROPERTY\b", RegexOptions.IgnoreCase)),
            (DEFINE_MAT, new Regex(@"^\s*DEFINE\s+MATERIAL\s+START\b", RegexOptions.IgnoreCase)),
            (DEFINE_REF_LOADS, new Regex(@"^\s*DEFINE\s+REFERENCE\s+LOADS\b", RegexOptions.IgnoreCase)),
            (END_DEFINE_REF_LOADS, new Regex(@"^\s*END\s+DEFINE\s+REFERENCE\s+LOADS\b", RegexOptions.IgnoreCase)),
            (DEFINE_WIND_LOAD, new Regex(@"^\s*DEFINE\s+WIND\s+LOADS?\b", RegexOptions.IgnoreCase)),
            (SUPPORTS, new Regex(@"^\s*SUPPORTS\b", RegexOptions.IgnoreCase)),
            (CONSTANTS, new Regex(@"^\s*CONSTANTS\b", RegexOptions.IgnoreCase)),
            (LOAD_CASES, new Regex(@"^\s*LOAD\s+CASES\b", RegexOptions.IgnoreCase)),
            (LOAD_COMB, new Regex(@"^\s*LOAD\s+COMBINATION\b", RegexOptions.IgnoreCase)),
            (LOAD, new Regex(@"^\s*LOAD\b", RegexOptions.IgnoreCase)),
            (PERFORM, new Regex(@"^\s*PERFORM\s+ANALYSIS\b", RegexOptions.IgnoreCase)),
            (FINISH, new Regex(@"^\s*FINISH\b", RegexOptions.IgnoreCase)),
        };
    }
}
