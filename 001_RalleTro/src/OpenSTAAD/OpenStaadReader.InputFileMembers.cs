/*
 * Builds steel members for a STAAD model from late-bound OpenSTAAD objects and from the text of
 * the model's input file. IncidenceResolver holds a primary and a fallback source, and Bootstrap
 * records a detected incidence mode for each, trying the fallback only when the primary's mode is
 * negative. The converters turn loosely typed values from dynamic calls into bool, int or double
 * and return a default instead of throwing. TryPopulateMembersFromActiveInputFile finds the input
 * file, reads "id n1 n2;" triples from its MEMBER INCIDENCES block, resolves end nodes through
 * GetOrReadNode and appends one SteelMember3D per triple whose two nodes both resolve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalleTro.Steel;

namespace RalleTro.OpenSTAAD
{
    public static partial class OpenStaadReader
    {
        public static string ThisVer = "V1.00";

        /// <summary>
        /// Resolves an Incidence as either [start,end] or [inc,start,end].
        /// </summary>
        internal sealed partial class IncidenceResolver
        {
            /// <summary>
            /// Both sources are stored as object and cast to dynamic when passed to DetectMode, so
            /// that call is bound at run time against whatever COM or managed object was supplied.
            /// </summary>
            private readonly object _primary;
            private readonly object _fallback;
            private int _modePrimary = -1;   // -1 unknown, 0 => [s,e], 1 => [inc,s,e]
            /// <summary>
            /// Uses the same encoding as _modePrimary and stays -1 unless Bootstrap finds the
            /// primary mode negative.
            /// </summary>
            private int _modeFallback = -1;

            public IncidenceResolver(object primary, object fallback)
            {
                _primary = primary;
                _fallback = fallback;
            }

            public void Bootstrap(IReadOnlyList<int> sampleIds)
            {
                _modePrimary = DetectMode((dynamic)_primary, sampleIds);
                // The fallback is probed only after the primary reports a negative mode, so a
                // usable primary leaves _modeFallback at -1.
                if (_modePrimary < 0) _modeFallback = DetectMode((dynamic)_fallback, sampleIds);
            }
        }

        /// <summary>
        /// Each axis is read independently, and a failing axis keeps its value of 0. The method
        /// returns true if at least one axis call succeeded, so a node with only X readable reports
        /// success with Y = Z = 0.
        /// </summary>
        private static bool TryGetNodeXYZ_FallbackXYZ(dynamic geometry, int n, out double x, out double y, out double z)
        {
            x = y = z = 0;
            bool ok = false;
            // id-first
            try { x = ToDouble(geometry.GetNodeX(n), 0d); ok = true; } catch { }
            try { y = ToDouble(geometry.GetNodeY(n), 0d); ok = true; } catch { }
            try { z = ToDouble(geometry.GetNodeZ(n), 0d); ok = true; } catch { }
            return ok;
        }

        // --------- Primitive converters (no LINQ, keeps it low-overhead) ----------
        private static bool ToBool(object v)
        {
            if (v == null) return false;
            if (v is bool b) return b;
            if (v is int i) return i != 0;
            if (v is short s) return s != 0;
            if (v is long l) return l != 0;
            // Non-integer numbers count as true only when their magnitude exceeds Epsilon, so 0.0
            // and -0.0 give false.
            if (v is double d) return Math.Abs(d) > double.Epsilon;
            if (v is float f) return Math.Abs(f) > float.Epsilon;
            if (v is string str)
            {
                // Strings are tried as a boolean, then an invariant integer, then an invariant
                // double: "true" gives true, "0" gives false, "0.0" gives false through the double
                // branch, and "abc" falls through to the last check and gives true.
                if (bool.TryParse(str, out var tb)) return tb;
                if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ti)) return ti != 0;
                if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var td)) return Math.Abs(td) > double.Epsilon;
                return !(string.Equals(str, "false", StringComparison.OrdinalIgnoreCase)
                      || string.Equals(str, "0", StringComparison.OrdinalIgnoreCase)
                      || string.Equals(str, "", StringComparison.Ordinal));
            }
            return true; // any other non-null value
        }

        private static int ToInt(object v, int defaultValue = 0)
        {
            try
            {
                if (v == null) return defaultValue;
                if (v is int i) return i;
                if (v is short s) return s;
                // checked casts turn out-of-range values into an OverflowException, which the
                // catch turns into defaultValue; for example, a long of 3000000000 returns the
                // default.
                if (v is long l) return checked((int)l);
                // Math.Round uses banker's rounding here, so 2.5 becomes 2 and 3.5 becomes 4. A
                // NaN or an out-of-range double fails the checked cast and yields the default.
                if (v is double d) return checked((int)Math.Round(d));
                if (v is float f) return checked((int)Math.Round(f));
                if (v is string str && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var outI)) return outI;
            }
            catch { }
            return defaultValue;
        }

        private static double ToDouble(object v, double defaultValue = 0.0)
        {
            try
            {
                if (v == null) return defaultValue;
                if (v is double d) return d;
                if (v is float f) return f;
                if (v is int i) return i;
                if (v is long l) return l;
                if (v is short s) return s;
                // Parsing uses invariant culture without thousands separators, so "1.5" gives 1.5
                // while "1,5" fails and returns the default.
                if (v is string str && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var outD)) return outD;
            }
            catch { }
            return defaultValue;
        }

        #region Fallback Steel Member from Active Input File
        private static bool TryPopulateMembersFromActiveInputFile(dynamic os, dynamic geom, STAADModel model)
        {
            try
            {
                // 1) Get the active input file path from the OpenSTAAD file-info interface
                string inputPath = null;

                // GetSTAADFile is tried first; GetInputFile is only consulted when the first call
                // throws or returns an empty path.
                try { inputPath = (string)os.GetSTAADFile(); } catch { }
                if (string.IsNullOrEmpty(inputPath))
                {
                    try { inputPath = (string)os.GetInputFile(); } catch { }
                }
                // Without an existing file there is nothing to parse, so the caller gets false and
                // the model is left unchanged.
                if (string.IsNullOrEmpty(inputPath) || !System.IO.File.Exists(inputPath)) return false;

                // 2) Load whole text (fast and robust for typical STAAD inputs)
                var text = System.IO.File.ReadAllText(inputPath);

                // 3) Find the MEMBER INCIDENCES block
                int start = text.IndexOf("MEMBER INCIDENCES", StringComparison.OrdinalIgnoreCase);
                // Only the first MEMBER INCIDENCES occurrence, matched case-insensitively, is
                // used.
                if (start < 0) return false;

                // command runs until the next major keyword
                var block = text.Substring(start);

                // Stop at the next section header, which is typically either "ELEMENT INCIDENCES" or "CONSTANTS"
                var terminators = new[] {
                "\r\nELEMENT INCIDENCES", "\nELEMENT INCIDENCES",
                "\r\nMEMBER PROPERTY", "\nMEMBER PROPERTY",
                "\r\nELEMENT PROPERTY", "\nELEMENT PROPERTY",
                "\r\nDEFINE MATERIAL", "\nDEFINE MATERIAL",
                "\r\nCONSTANTS", "\nCONSTANTS",
                "\r\nSUPPORTS", "\nSUPPORTS",
                "\r\nLOAD", "\nLOAD",
                "\r\nPERFORM ANALYSIS", "\nPERFORM ANALYSIS",
                "\r\nFINISH", "\nFINISH"
            };
                // cut off if present at a boundary
                int cutAt = -1;
                // Every terminator is searched and the smallest index wins. For example, if
                // SUPPORTS is found at 150 and CONSTANTS at 200, the body ends at 150. Each
                // terminator starts with a line break, so a header only cuts the block when it
                // begins a line.
                foreach (var t in terminators)
                {
                    int k = block.IndexOf(t, StringComparison.OrdinalIgnoreCase);
                    // The block starts with the MEMBER INCIDENCES keyword itself, so any real
                    // terminator match lies at a positive index.
                    if (k > 0)
                    {
                        if (cutAt < 0 || k < cutAt) cutAt = k;
                    }
                }
                // cut at the earliest section header
                var body = cutAt > 0 ? block.Substring(0, cutAt) : block;

                // 4) Parse "id n1 n2;" lines defensively
                var rx = new System.Text.RegularExpressions.Regex(
                    @"(\d+)\s+(\d+)\s+(\d+)\s*;", // id n1 n2;
                    System.Text.RegularExpressions.RegexOptions.Multiline);

                var matches = rx.Matches(body);
                foreach (System.Text.RegularExpressions.Match m in matches)
                {
                    // The regex guarantees digits, but a digit run too long for int makes
                    // int.Parse throw, and the outer catch then returns false. Members already
                    // added before that point remain in the model.
                    int id = int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    int n1 = int.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
                    int n2 = int.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);

                    // End nodes are read on demand; a member whose end coordinates cannot be
                    // resolved is skipped.
                    var Aerr = (SteelNode)GetOrReadNode(model, geom, os, n1);
                    var Berr = (SteelNode)GetOrReadNode(model, geom, os, n2);
                    if (Aerr == null || Berr == null) continue;

                    // No check is made for duplicate ids, so a member listed twice in the file is
                    // added twice. The id comes straight from the file's numbering.
                    model.Members.Add(new SteelMember3D(
                        model.NorthDir
                        , id
                        , ""                  // profile dims string
                        , ""                  // label/group
                        , Aerr          // A node object
                        , Berr          // B node object
                        , BeamTypes.TBD        // shape (set later)
                        ,0d
                        , false               // IsBrace
                        , true                // IsPrimaryBeam
                        , false               // Pinned
                        ));
                }
                // The count covers every member in the model, including any present before this
                // call, not only those parsed here.
                return model.Members.Count > 0;
            }
            catch { return false; }
        }
        #endregion
    }

}
