/*
 * Classifies members as columns, reads STAAD BETA/REFVECTOR/REFJT and UNIT lines, and converts a
 * model's members into a flat StrSteel list. ApplyBetaLine gets member IDs from
 * ParseMemberListAfterKeyword, which uses ExpandMemberList, and writes beta flags, numeric betas,
 * reference vectors and reference joints into the model. ParseLengthUnitFromUnitLine updates the
 * length and force units through ref parameters and leaves each one unchanged when no matching
 * token is present. ConvertToStrSteels joins members to their end nodes and maps coordinates to
 * north/east/elevation. It adjusts column betas by section type and then merges stacked columns
 * that share a plan position.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Media3D;
using static RalleTro.Steel.SteelMember3D;
using static System.Windows.Point;
namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// Marks a member as Column when its unit axis has |Y| above 0.99, which is within about
        /// 8.1° of vertical. For example, an axis of (0.1, 10, 0) normalizes to Y ≈ 0.99995. A
        /// member that fails the test keeps its existing BeamType, because nothing here resets it.
        /// </summary>
        static void UpdateMemberProperties(List<SteelMember3D> steelMember3Ds)
        {
            SteelMember3D.UpdateSectionHeight(steelMember3Ds);

            foreach (SteelMember3D steelMember3D in steelMember3Ds)
            {
                Vector3D vector3D = steelMember3D.SteelNode2.CoordPoint - steelMember3D.SteelNode1.CoordPoint;

                // Zero-length members are skipped, because normalizing a zero vector would divide
                // by zero and give NaN components.
                if (vector3D.Length > 0)
                {
                    vector3D.Normalize();
                    // Y is the vertical axis, and the absolute value lets members drawn top-down
                    // count as columns too.
                    if (vector3D.Y.Abs() > 0.99)
                    {
                        steelMember3D.BeamType = BeamTypes.Column;
                    }
                }
            }

        }
        // --- BETA parsing helpers ---
        static void ApplyBetaLine(string line, STAADModel model, IFormatProvider culture)
        {
            // A null model or a blank line leaves everything unchanged.
            if (model == null) return;

            // Normalize and trim
            var text = (line ?? string.Empty).Trim();
            if (text.Length == 0) return;

            // Quick regexes (case-insensitive)
            var m_angle = Regex.Match(text, @"\bBETA\s+ANGLE\b", RegexOptions.IgnoreCase);
            var m_rangle = Regex.Match(text, @"\bBETA\s+RANGLE\b", RegexOptions.IgnoreCase);
            // The number needs a leading digit and uses '.' as the decimal mark, so "BETA ANGLE"
            // never matches here, and forms like ".5" or "1E2" are not captured.
            var m_num = Regex.Match(text, @"\bBETA\s+([+-]?\d+(?:\.\d+)?)\b", RegexOptions.IgnoreCase);
            var m_refv = Regex.Match(text, @"\bREFVECTOR\s+([+-]?\d+(?:\.\d+)?)\s+([+-]?\d+(?:\.\d+)?)\s+([+-]?\d+(?:\.\d+)?)\b", RegexOptions.IgnoreCase);
            var m_refj = Regex.Match(text, @"\bREFJT\s+(\d+)\b", RegexOptions.IgnoreCase);

            // Member list can appear after BETA, REFVECTOR, or REFJT, e.g. "MEMB 45 50 TO 60"
            var memberIds = ParseMemberListAfterKeyword(text, "MEMB").ToList();
            // Without a MEMB list, nothing from this line is stored, not even a REFVECTOR or
            // REFJT.
            if (memberIds.Count == 0)
            {
                // If no MEMB token was found, we cannot assign to specific members.
                return;
            }

            // ANGLE beats RANGLE, which beats a numeric beta, so only one applies per line.
            // REFVECTOR and REFJT below are checked independently and can apply on the same line.
            if (m_angle.Success)
            {
                // The dictionary indexer overwrites any earlier flag for the same ID, and it
                // accepts IDs that have no member.
                foreach (var id in memberIds) model.MemberBetaFlags[id] = "ANGLE";
            }
            else if (m_rangle.Success)
            {
                foreach (var id in memberIds) model.MemberBetaFlags[id] = "RANGLE";
            }
            else if (m_num.Success)
            {
                var val = m_num.Groups[1].Value;
                // The culture must accept '.' as the decimal separator, otherwise TryParse fails
                // and no beta is assigned.
                if (double.TryParse(val, NumberStyles.Float, culture, out var d))
                {
                    // A numeric beta is written onto existing member objects, so IDs with no
                    // matching member are ignored.
                    foreach (var m in model.Members.Where(r => memberIds.Contains(r.ID)))
                    {
                        m.BetaDeg = d;
                    }
                }
            }

            if (m_refv.Success)
            {
                var xs = m_refv.Groups[1].Value;
                var ys = m_refv.Groups[2].Value;
                var zs = m_refv.Groups[3].Value;
                if (double.TryParse(xs, NumberStyles.Float, culture, out var x) &&
                    double.TryParse(ys, NumberStyles.Float, culture, out var y) &&
                    double.TryParse(zs, NumberStyles.Float, culture, out var z))
                {
                    // The last REFVECTOR seen for a member replaces any earlier one.
                    foreach (var id in memberIds)
                        model.MemberRefVector[id] = (x, y, z);
                }
            }

            if (m_refj.Success)
            {
                var js = m_refj.Groups[1].Value;
                if (int.TryParse(js, NumberStyles.Integer, culture, out var jt))
                {
                    foreach (var id in memberIds)
                        model.MemberRefJoints[id] = jt;
                }
            }
        }

        // Returns a sequence of member IDs found after a keyword like "MEMB"
        // Supports:
        //   - Single IDs: "MEMB 45 50 60"
        //   - Ranges:     "MEMB 50 TO 60" → 50,51,...,60
        // Tolerant of commas and missing numbers.
        static IEnumerable<int> ParseMemberListAfterKeyword(string line, string keyword)
        {
            // Only the first occurrence of the keyword counts, matched case-insensitively as a
            // substring. Every integer token in the rest of the line becomes an ID, for example
            // "BETA 90 MEMB 45, 50 TO 52" gives 45, 50, 51, 52.
            if (string.IsNullOrWhiteSpace(line)) yield break;

            // Find keyword (e.g., "MEMB") case-insensitively
            int idx = line.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            if (idx < 0) yield break;

            // Tail after the keyword; trim it and normalize commas to spaces
            string tail = line.Substring(idx + keyword.Length).Trim();
            // Commas and semicolons become spaces so that "45,50" splits into two tokens.
            tail = Regex.Replace(tail, @"[,;]+", " ");

            foreach (var id in ExpandMemberList(tail))
                yield return id;
        }

        // Parses a length unit from a STAAD "UNIT" line.
        // Notes:
        // - It is tolerant of:
        //     • Plain unit tokens (e.g., "MM", "METER", "INCH", "FEET")
        //     • Key-value style (e.g., "LENGTH MM", "LENGTH METER", "LENGTH INCH", "LENGTH FEET")
        //     • Synonyms & plurals (MM/MMS, M/METER/METRE, IN/INCH, FT/FEET/FOOT)
        // - Leaves unit_L unchanged if no supported length token is found.
        // - Also sets a force unit if found (KN/KNS, KIP, LB/LBS/LBF, NEWTON/NEWTONS).

        static void ParseLengthUnitFromUnitLine(string unitLine, ref Unit_Ls unit_L, ref ForceUnits unit_F)
        {
            // Tokenize the line and normalize everything to uppercase
            string[] tokens = Regex.Split(unitLine, @"\s+")
                                   .Select(t => t.Trim().ToUpperInvariant())
                                   .Where(t => !string.IsNullOrEmpty(t))
                                   .ToArray();

            // LENGTH / distance units (supports shorthand like "MM" or key-word style "LENGTH MM")
            if (tokens.Contains("MM") || tokens.Contains("MMS"))
                unit_L = Unit_Ls.mm;
            else if (tokens.Contains("METER") || tokens.Contains("METRE") || tokens.Contains("M"))
                unit_L = Unit_Ls.m;
            else if (tokens.Contains("INCH") || tokens.Contains("IN"))
                unit_L = Unit_Ls.inch;
            else if (tokens.Contains("FEET") || tokens.Contains("FOOT") || tokens.Contains("FT"))
                unit_L = Unit_Ls.ft;

            // Key-value style: "LENGTH MM", "LENGTH METER", etc.
            for (int i = 0; i < tokens.Length; i++)
            {
                // This LENGTH pass runs after the plain-token scan, so its value wins. In "UNIT MM
                // LENGTH FT", for example, the unit is first set to mm and then to ft. A trailing
                // "LENGTH" with no following token is ignored.
                if (tokens[i] == "LENGTH" && i + 1 < tokens.Length)
                {
                    string next = tokens[i + 1];
                    // MM is tested before M in the scan above, so "MM" never falls through to
                    // metres. Here the exact token comparison keeps the two apart.
                    if (next == "MM" || next == "MMS") unit_L = Unit_Ls.mm;
                    if (next == "METER" || next == "METRE" || next == "M") unit_L = Unit_Ls.m;
                    if (next == "INCH" || next == "IN") unit_L = Unit_Ls.inch;
                    if (next == "FEET" || next == "FOOT" || next == "FT") unit_L = Unit_Ls.ft;
                }
            }

            // Force units used elsewhere in STAAD (kN, KIP, lb, N ...)
            if (tokens.Contains("KN") || tokens.Contains("KNS"))
                unit_F = ForceUnits.kN_3;
            else if (tokens.Contains("KIP"))
                unit_F = ForceUnits.kip_4;
            else if (tokens.Contains("LB") || tokens.Contains("LBS") || tokens.Contains("LBF"))
                unit_F = ForceUnits.lbf_0;
            else if (tokens.Contains("NEWTON") || tokens.Contains("NEWTONS"))
                unit_F = ForceUnits.N_1;
        }

        // Expands a list expression from STAAD’s BETA/REFVECTOR/REFJT lines.
        // Supports:  "45 50 60" and ranges "50 TO 60".
        static IEnumerable<int> ExpandMemberList(string s)
        {
            // An empty string splits into one empty token, which fails to parse, so the method
            // yields nothing.
            var toks = Regex.Split(s.Trim(), @"\s+");
            for (int i = 0; i < toks.Length;)
            {
                string tok = toks[i].Replace("&lt;", "<")
                                    .Replace("&gt;", ">")
                                    .Replace("&amp;", "&");
                if (int.TryParse(tok, out int a))
                {
                    // A range needs three tokens, "a TO b", with TO in any case. If the third
                    // token is not an integer, a is yielded alone and scanning continues at TO,
                    // which is then skipped.
                    if (i + 2 < toks.Length &&
                        string.Equals(toks[i + 1], "TO", StringComparison.OrdinalIgnoreCase) &&
                        int.TryParse(toks[i + 2], out int b))
                    {
                        // The range is inclusive. When b < a, as in "60 TO 50", nothing is yielded
                        // but all three tokens are still consumed.
                        for (int v = a; v <= b; v++) yield return v;
                        i += 3;
                    }
                    else
                    {
                        yield return a;
                        i++;
                    }
                }
                else i++;
            }
        }



        /// <summary>
        /// Entries are appended to strSteels, and any entries already in the list also take part in
        /// the column merge.
        /// </summary>
        public static void ConvertToStrSteels(STAADModel sTAADModel, List<StrSteel> strSteels, string northDir)
        {
            // Inner joins drop members whose end nodes are missing from Nodes. A node number that
            // appears twice yields extra rows.
            var temp1 = from r1 in sTAADModel.Members
                        join r2 in sTAADModel.Nodes on r1.N1 equals r2.No
                        join r3 in sTAADModel.Nodes on r1.N2 equals r3.No
                        select new
                        {
                            r1.ID,
                            Point1 = r2.CoordPoint,
                            Point2 = r3.CoordPoint,
                            r1.BetaDeg,
                            Size = r1.SecName,
                            r1.BeamType
                        };

            // IDs are assigned sequentially from 1 in join order, independent of member IDs. The
            // merge keeps the lower ID of each pair.
            var n = 0;

            foreach (var sb in temp1)
            {
                strSteels.Add(new StrSteel());
                var strSteel = strSteels.Last();
                strSteel.Name = sb.ID.ToString();
                strSteel.Module = sTAADModel.FileName2;
                n++;
                strSteel.ID = n;
                strSteel.Size = sb.Size;
                // Y is vertical, so the end Y values become the elevations.
                strSteel.Elev1 = sb.Point1.Y;
                strSteel.Elev2 = sb.Point2.Y;

                // "HSS…" maps to HSS and "WT…" maps to WT. Any other size uses the upper-cased
                // Left(1) of the name, which is compared below against W, H and L.
                var type = sb.Size.StartsWith("HSS") ? "HSS" :
                           (sb.Size.StartsWith("WT") ? "WT" : sb.Size.Left(1).ToUpper());

                // Only the exact string "-Z" selects north = −Z and east = X. Any other value
                // gives north = −X and east = −Z.
                if (northDir == "-Z")
                {
                    strSteel.North1 = -sb.Point1.Z;
                    strSteel.North2 = -sb.Point2.Z;
                    strSteel.East1 = sb.Point1.X;
                    strSteel.East2 = sb.Point2.X;

                    if (sb.BeamType == BeamTypes.Column)
                    {
                        if (type == "W" || type == "H" || type == "HSS")
                        {
                            // For example, beta 0 gives −90, and beta 270 gives 180, which is
                            // folded to 0.
                            strSteel.BetaDeg = sb.BetaDeg - 90;
                            if (strSteel.BetaDeg == 180) strSteel.BetaDeg = 0;
                        }
                        else if (type == "L")
                        {
                            // An L column with beta 45 becomes −90.
                            strSteel.BetaDeg = sb.BetaDeg - 135;
                        }
                        else
                        {
                            strSteel.BetaDeg = sb.BetaDeg - 90;
                        }
                    }
                    else
                    {
                        strSteel.BetaDeg = sb.BetaDeg;
                    }
                }
                else
                {
                    strSteel.North1 = -sb.Point1.X;
                    strSteel.North2 = -sb.Point2.X;
                    strSteel.East1 = -sb.Point1.Z;
                    strSteel.East2 = -sb.Point2.Z;

                    if (sb.BeamType == BeamTypes.Column)
                    {
                        if (type == "W" || type == "H" || type == "HSS")
                        {
                            // In this orientation, W, H and HSS columns keep their beta, except
                            // that exactly 180 becomes 0.
                            if (sb.BetaDeg == 180) strSteel.BetaDeg = 0;
                            else strSteel.BetaDeg = sb.BetaDeg;
                        }
                        else if (type == "L")
                        {
                            // An L column with beta 90 becomes 45.
                            strSteel.BetaDeg = sb.BetaDeg - 45;
                        }
                        else
                        {
                            strSteel.BetaDeg = sb.BetaDeg;
                        }
                    }
                    else
                    {
                        strSteel.BetaDeg = sb.BetaDeg;
                    }
                }
            }

            // Merge duplicate columns (same X/Z, same size, same beta)
            bool found;
            // Each pass merges one pair and then rescans, because removing an item changes the
            // pairs available. The loop stops when no pair is left.
            do
            {
                found = false;
                // Pairs need exact equality of X1, Z1, size and beta. Requiring r1.ID < r2.ID
                // skips self-pairs and counts each pair once.
                var temp3 = from r1 in strSteels
                            from r2 in strSteels
                            where r1.IsColumn && r2.IsColumn
                            where r1.X1 == r2.X1 && r1.Z1 == r2.Z1 && r1.Size == r2.Size && r1.BetaDeg == r2.BetaDeg && r1.ID < r2.ID
                            select new { Column1 = r1, Column2 = r2 };

                // FirstOrDefault finishes enumerating before Remove runs, so the list is never
                // modified while the query is reading it.
                var temp4 = temp3.FirstOrDefault();
                if (temp4 != null)
                {
                    found = true;
                    // The surviving column spans from the lowest to the highest end of both
                    // columns. For example, ID 3 at 0–4 and ID 7 at 4–8 give ID 3 at 0–8, and ID 7
                    // is removed. Columns at 0–3 and 5–8 would also become 0–8, because the gap is
                    // not checked.
                    var e1 = Math.Min(Math.Min(temp4.Column1.Elev1, temp4.Column1.Elev2),
                                      Math.Min(temp4.Column2.Elev1, temp4.Column2.Elev2));
                    var e2 = Math.Max(Math.Max(temp4.Column1.Elev1, temp4.Column1.Elev2),
                                      Math.Max(temp4.Column2.Elev1, temp4.Column2.Elev2));
                    temp4.Column1.Elev1 = e1;
                    temp4.Column1.Elev2 = e2;
                    strSteels.Remove(temp4.Column2);
                }
            } while (found);
        }
    }
}
