/*
 * Parses the text of a STAAD input file into a new STAADModel in one static pass. Every line is
 * stored as a numbered source row, lines continued with a trailing " -" are merged, and each row
 * is tagged with the section header it falls under. Later steps read those tagged rows in a fixed
 * order (units, joints, member incidences, shells, member properties, CON loads, load points,
 * constants, reference node, rotated angle), so each step can rely on what the earlier ones put
 * into the model. Lengths given in metres or feet are scaled by 1000 or 12 as they are read.
 * Progress is reported from 0 to 90 in steps of ten.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using Xbim.Ifc;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using Xbim.Ifc4.PresentationAppearanceResource;
using PdfSharp.Pdf.IO;


namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// Builds the whole model from the input text. progress must not be null, because Report is
        /// called on it without a check. northDir is stored on the model and handed to every member
        /// constructor below.
        /// </summary>
        public static STAADModel Read(string text, string northDir, IProgress<ProgressReportModel> progress)
        {
            bool IsProgress = true;

            STAADModel model = new STAADModel(IsProgress);
            model.NorthDir = northDir;

            // 🔒 Force invariant parsing for decimals (critical)
            var inv = System.Globalization.CultureInfo.InvariantCulture;

            progress.Report(new ProgressReportModel { PercentageComplete = 0 });
            // Blank input returns right after the 0% report, so units, nodes and members keep
            // whatever the constructor gave them.
            if (string.IsNullOrWhiteSpace(text)) return model;

            #region STAAD_READ
            // Splitting on both separators accepts Windows and Unix line endings.
            // StringSplitOptions.None keeps empty lines, so each row's LN equals its one-based
            // line number in the input.
            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            int k = 1;
            foreach (var line in lines)
            {
                string s = line.Trim();
                // Each line becomes a row with an empty category. This row list is the working
                // copy that every later step filters by Cate and LN.
                model.STAAD_SOURCE_TBLs.Add(new STAAD_SOURCE_TBL { LN = k, Cate = "", Content = s });
                k++;
            }

            #region  Compacting the lines with no reuirement

            // The loop repeats until a pass finds nothing to merge. Each pass reruns the query
            // over the whole list.
            bool cont_hasChange = false;
            do
            {
                cont_hasChange = false;

                // Picks the continuation row with the highest LN: a non-comment row ending in " -"
                // whose row LN + 1 still exists. Working from the bottom up lets chains collapse.
                // For example, rows 5 "A -", 6 "B -" and 7 "C" become 6 "B C" on the first pass
                // and 5 "A B C" on the second.
                var r1_1 = (from r1 in model.STAAD_SOURCE_TBLs
                            where !r1.Content.StartsWith("*") && r1.Content.EndsWith(" -")

                            join r2 in model.STAAD_SOURCE_TBLs on r1.LN equals r2.LN - 1
                            orderby r1.LN descending
                            select new { r1, r2.LN, Conti_Content = r2.Content })
                                  .FirstOrDefault();

                if (r1_1 != null)
                {
                    // Cutting only the final dash keeps the space in front of it, so the joined
                    // text stays space-separated.
                    r1_1.r1.Content = r1_1.r1.Content.Left(r1_1.r1.Content.Length - 1) + r1_1.Conti_Content;

                    // Removing the absorbed row leaves a gap in the LN numbers. The load step
                    // below finds "the next row" by sorting on LN and taking the first larger one,
                    // not by adding one.
                    model.STAAD_SOURCE_TBLs.RemoveAll(r => r.LN == r1_1.LN);

                    cont_hasChange = true;
                }
            }
            while (cont_hasChange);
            #endregion

            progress.Report(new ProgressReportModel { PercentageComplete = 10 });


            #region Sorting CateGory of lines

            // section holds the most recent header name and is copied onto the following rows.
            // Rows before the first header get the empty string.
            string section = "";
            foreach (var row in model.STAAD_SOURCE_TBLs)
            {
                string s = row.Content;
                // Blank rows inherit the current section, so an empty line does not end a block.
                if (string.IsNullOrEmpty(s))   //空行
                {
                    row.Cate = section;
                    continue;
                }

                bool foundHeader = false;
                // Comment rows are tagged COMMENT but leave section unchanged, so a block carries
                // on past them. The reference node and rotated angle steps later look for their
                // lines under this tag.
                if (s.StartsWith("*"))
                {
                    row.Cate = "COMMENT";
                }
                else
                {
                    // 检测Section Header
                    foreach (var (name, rx) in STAADCate.SectionHeaders)
                    {
                        // The first matching pattern in SectionHeaders wins, so the order of that
                        // list decides the category when several patterns fit. The header row
                        // takes the category itself.
                        if (rx.IsMatch(s))
                        {
                            section = name;
                            row.Cate = name;
                            foundHeader = true;
                            break;
                        }
                    }

                    if (!foundHeader)
                    {
                        row.Cate = section;
                    }
                }
            }

            #endregion

            progress.Report(new ProgressReportModel { PercentageComplete = 20 });

            #region TASK get Reference LoadCase for SOV Operation case
            // The reference-load range runs from the first row tagged DEFINE REFERENCE LOADS to
            // the first row tagged END DEFINE REFERENCE LOADS, both inclusive. If either tag is
            // missing, no row is flagged.
            var refLoadsHeader = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "DEFINE REFERENCE LOADS")
                .OrderBy(r => r.LN);

            if (refLoadsHeader.Count() > 0)
            {
                var startLN = refLoadsHeader.First().LN;

                var endMark = model.STAAD_SOURCE_TBLs
                    .Where(r => r.Cate == "END DEFINE REFERENCE LOADS")
                    .OrderBy(r => r.LN);

                if (endMark.Count() > 0)
                {
                    var endLN = endMark.First().LN;
                    // If the end tag comes before the start tag, the range is empty and nothing is
                    // flagged.
                    foreach (var item in model.STAAD_SOURCE_TBLs.Where(r => r.LN >= startLN && r.LN <= endLN))
                    {
                        item.IsforRefLoads = true;
                    }
                }
            }
            #endregion

            #region TASK Classify CON Load & its Direction
            // The load step below filters rows on STAADLoadType and branches on its value, so this
            // classification has to run before it.
            STAAD_SOURCE_TBL.ClassifyCONLoads(model.STAAD_SOURCE_TBLs);
            #endregion

            #region TASK Get StaadVer
            int? jointHeaderLn;
            // jointHeaderLn is the lowest LN tagged JOINT COORDINATES. Min over int? returns null
            // when there is no joint block.
            jointHeaderLn = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "JOINT COORDINATES")
                .Select(r => (int?)r.LN)
                .Min();
            
            // Non-empty UNIT rows above the joint block are preferred, so the unit in force when
            // coordinates appear is the one used. Without a joint block, every non-empty UNIT row
            // qualifies.
            var unitCandidates = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "UNIT" && r.Content != "" && (!jointHeaderLn.HasValue || r.LN < jointHeaderLn.Value));

            // The last qualifying row wins. If none qualifies, the fallback takes the last UNIT
            // row anywhere, even an empty one or one after the joints.
            var unitRow =
                unitCandidates.OrderBy(r => r.LN).LastOrDefault()
                ?? model.STAAD_SOURCE_TBLs
                    .Where(r => r.Cate == "UNIT")
                    .OrderBy(r => r.LN)
                    .LastOrDefault();
            if (unitRow != null)
            {
                // The current model units seed the ref arguments, so anything the unit line does
                // not set keeps its previous value.
                Unit_Ls tmpULs = model.Unit_L;
                ForceUnits tmpUF =  model.Unit_F;
                ParseLengthUnitFromUnitLine(unitRow.Content, ref tmpULs, ref tmpUF);
                model.Unit_L = tmpULs;
                model.Unit_F = tmpUF;
            }
            else
            {
                // With no UNIT row at all, the model defaults to metres and kN_3.
                model.Unit_L = Unit_Ls.m;
                model.Unit_F = ForceUnits.kN_3;
            }
            #endregion

            // Nodes
            #region Nodes
            progress.Report(new ProgressReportModel { PercentageComplete = 30 });
            // A row may hold several joints separated by ';'. For example, "1 0 0 0; 2 5.0 0 0"
            // gives joints 1 and 2.
            foreach (var row in model.STAAD_SOURCE_TBLs.Where(r => r.Cate == "JOINT COORDINATES" && !string.IsNullOrWhiteSpace(r.Content)))
            {
                foreach (var seg in row.Content.Split(';'))
                {
                    var t = seg.Trim();
                    if (t.Length == 0) continue;
                    // The bare header text is skipped rather than treated as a joint.
                    if (Regex.IsMatch(t, "^JOINT\\s+COORDINATES$", RegexOptions.IgnoreCase)) continue;
                    // Commas become spaces, so "1,0,0,0" parses like "1 0 0 0".
                    t = Regex.Replace(t, "[,]+", " "); // allow comma-separated
                    var p = Regex.Split(t, "\\s+");
                    // At least four tokens are needed and extra tokens are ignored. A segment with
                    // any unparsable number is dropped silently. Invariant culture means a dot is
                    // always the decimal separator.
                    if (p.Length >= 4 &&
                        int.TryParse(p[0], NumberStyles.Integer, inv, out int id) &&
                        double.TryParse(p[1], NumberStyles.Float, inv, out double x) &&
                        double.TryParse(p[2], NumberStyles.Float, inv, out double y) &&
                        double.TryParse(p[3], NumberStyles.Float, inv, out double z))
                    {
                        model.Nodes.Add(new SteelNode { No = id, CoordPoint = new Point3D(x, y, z) });
                    }
                }
            }

            // Nodes to mm
            if (model.Unit_L == Unit_Ls.ft)
            {
                // Feet coordinates are multiplied by 12 and metre coordinates by 1000, so 5.0 m
                // becomes 5000. Any other unit is left as written.
                foreach (var item in model.Nodes)
                {
                    item.CoordPoint = new Point3D(item.CoordPoint.X * 12, item.CoordPoint.Y * 12, item.CoordPoint.Z * 12);
                }
            }
            else if (model.Unit_L == Unit_Ls.m)
            {
                foreach (var item in model.Nodes)
                {
                    item.CoordPoint = new Point3D(item.CoordPoint.X * 1000, item.CoordPoint.Y * 1000, item.CoordPoint.Z * 1000);
                }
            }
            #endregion

            // Members
            #region Members
            progress.Report(new ProgressReportModel { PercentageComplete = 40 });
            var memberBlocks = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "MEMBER INCIDENCES" && !string.IsNullOrWhiteSpace(r.Content));
            foreach (var row in memberBlocks)
            {
                foreach (var seg in row.Content.Split(';'))
                {
                    var t = seg.Trim();
                    if (string.IsNullOrEmpty(t)) continue;
                    t = Regex.Replace(t, "[,]+", " ");
                    var p = Regex.Split(t, "\\s+");

                    // Exactly three integers, "id node1 node2", give a fully built member. Both
                    // node numbers must already exist among the joints; otherwise First throws
                    // InvalidOperationException.
                    if (p.Length == 3 &&
                        int.TryParse(p[0], NumberStyles.Integer, inv, out var id) &&
                        int.TryParse(p[1], NumberStyles.Integer, inv, out var n1) &&
                        int.TryParse(p[2], NumberStyles.Integer, inv, out var n2))
                    {
                        model.Members.Add(new SteelMember3D(model.NorthDir, id, id.ToString(), "",
                            model.Nodes.First(r => r.No == n1),
                            model.Nodes.First(r => r.No == n2),
                            BeamTypes.TBD, 0, false, true, false));
                    }
                    else
                    {
                        // Any other segment, including the header row's own text, goes to
                        // ExpandMemberList. Each id it yields becomes a member through the short
                        // constructor, which is passed no nodes.
                        foreach (var memberId in ExpandMemberList(t))
                        {
                            model.Members.Add(new SteelMember3D(model.NorthDir, memberId, true));
                        }
                    }
                }
            }
            #endregion

            // Shells
            #region Shells
            progress.Report(new ProgressReportModel { PercentageComplete = 50 });
            var shellBlocks = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "ELEMENT INCIDENCES SHELL" && !string.IsNullOrWhiteSpace(r.Content));
            foreach (var row in shellBlocks)
            {
                foreach (var seg in row.Content.Split(';'))
                {
                    var t = seg.Trim();
                    if (string.IsNullOrEmpty(t)) continue;
                    t = Regex.Replace(t, "[,]+", " ");
                    var p = Regex.Split(t, "\\s+");

                    // Five integers give a four-node shell and four give a three-node one, so "101
                    // 1 2 3 4" is shell 101 on nodes 1, 2, 3 and 4. Other token counts are
                    // ignored. These TryParse calls use the current culture, unlike the joint
                    // parsing.
                    if (p.Length == 5 &&
                        int.TryParse(p[0], out var id) &&
                        int.TryParse(p[1], out var n1) &&
                        int.TryParse(p[2], out var n2) &&
                        int.TryParse(p[3], out var n3) &&
                        int.TryParse(p[4], out var n4))
                    {
                        model.Shells.Add(new STAADShell { Id = id, Nodes = new[] { n1, n2, n3, n4 } });
                    }
                    else if (p.Length == 4 &&
                             int.TryParse(p[0], out var id3) &&
                             int.TryParse(p[1], out var ia) &&
                             int.TryParse(p[2], out var ib) &&
                             int.TryParse(p[3], out var ic))
                    {
                        model.Shells.Add(new STAADShell { Id = id3, Nodes = new[] { ia, ib, ic } });
                    }
                }
            }
            #endregion

            #region 截面参数
            progress.Report(new ProgressReportModel { PercentageComplete = 60 });
            // Only rows from the American, Canadian and Korean property blocks are read for
            // section names.
            var propertyBlocks = model.STAAD_SOURCE_TBLs.Where(r =>
                                                        (r.Cate == "MEMBER PROPERTY AMERICAN" || r.Cate == "MEMBER PROPERTY CANADIAN" || r.Cate == "MEMBER PROPERTY KOREAN")
                                                        && !string.IsNullOrWhiteSpace(r.Content));

            // When several blocks exist, American takes precedence over Canadian, and Canadian
            // over Korean. With none, MemberStandard keeps its prior value.
            if (model.STAAD_SOURCE_TBLs.Where(r => r.Cate == "MEMBER PROPERTY AMERICAN").Count() > 0)
            {
                model.MemberStandard = MemberStandards.American;
            }
            else if (model.STAAD_SOURCE_TBLs.Where(r => r.Cate == "MEMBER PROPERTY CANADIAN").Count() > 0)
            {
                model.MemberStandard = MemberStandards.Canadian;
            }
            else if (model.STAAD_SOURCE_TBLs.Where(r => r.Cate == "MEMBER PROPERTY KOREAN").Count() > 0)
            {
                model.MemberStandard = MemberStandards.Korean;
            }

            // Parse composite TABLE blocks, supporting both:
            // 1) Standard names: TABLE ST W12X26, TABLE ST W21X57, ...
            // 2) PRIS dims: TABLE ST PRIS YD 200 ZD 200 ...
            var tableRegex = new System.Text.RegularExpressions.Regex(
                @"^(?<left>.*?)\bTABLE\s+ST\s+(?!PRIS\b)(?<sec>\S+)\b",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // The patterns are tried in the order ST, T, TB, then PRIS. The negative lookahead in
            // the ST pattern sends "TABLE ST PRIS" lines on to the PRIS pattern. In each pattern,
            // the lazy left group captures the member list in front of the keyword.
            var tableRegexT = new System.Text.RegularExpressions.Regex(
                @"^(?<left>.*?)\bTABLE\s+T\s+(?<sec>\S+)\b",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var tableRegexTB = new System.Text.RegularExpressions.Regex(
                @"^(?<left>.*?)\bTABLE\s+TB\s+(?<sec>\S+)\b",  // Look for BOX (HSS)
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var prisRegex = new System.Text.RegularExpressions.Regex(
                @"^(?<left>.*?)\bPRIS\s+YD\s+(?<yd>\S+)\s+ZD\s+(?<zd>\S+)\b",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

            foreach (var row in propertyBlocks)
            {
                bool IsWT = false;
                bool IsRectangleTube = false; // for PRIS members, we will determine if it's a rectangular tube based on dimensions
                double YD = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 200 : 8;
                double ZD = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 200 : 8;
                var propText = (row?.Content ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(propText))
                    continue;
                var m = tableRegex.Match(propText);
                if (!m.Success)
                {
                    // A T-table match flags the members as WT sections.
                    m = tableRegexT.Match(propText);
                    if (m.Success)
                    {
                        // If it's a T section, set IsWT to true
                        IsWT = true;
                    }
                    else
                    {
                        // A TB match leaves both flags false, so its section name is used as
                        // written.
                        m = tableRegexTB.Match(propText);
                        if (!m.Success)
                        {
                            // Pattern 2: TABLE ST PRIS YD <num> ZD <num>
                            m = prisRegex.Match(propText);
                            if (m.Success)
                            {
                                IsRectangleTube = true;
                                // double.Parse throws FormatException if a dimension token is not
                                // a number. The dimensions are scaled like joints: "PRIS YD 0.5 ZD
                                // 0.25" in metres gives 500 and 250, and the name "PRIS500X250".
                                YD = double.Parse(m.Groups["yd"].Value, NumberStyles.Float, inv);
                                ZD = double.Parse(m.Groups["zd"].Value, NumberStyles.Float, inv);
                                if (model.Unit_L == Unit_Ls.m)
                                {
                                    YD = YD * 1000;
                                    ZD = ZD * 1000;
                                }
                                else if (model.Unit_L == Unit_Ls.ft)
                                {
                                    YD = YD * 12;
                                    ZD = ZD * 12;
                                }
                            }
                            else continue; // Skip non-matching lines
                        }
                    }
                }

                // left holds everything before the keyword. The section name is upper-cased so
                // names compare the same regardless of how they were written.
                var left = m.Groups["left"].Value.Trim();
                var secName = m.Groups["sec"].Value.Trim().ToUpperInvariant();

                // Normalize: replace multiple spaces with a single space for easier parsing
                left = System.Text.RegularExpressions.Regex.Replace(left, @"\s+", " ").Trim();

                // Tokenize on spaces; handle "n TO m" ranges and single ints
                var memberIds = new System.Collections.Generic.HashSet<int>();
                // Every integer token in left is a member id, and "n TO m" adds the inclusive
                // range. Other words such as "MEMB" are ignored. For example, "229 TO 232 240
                // TABLE ST W12X26" gives ids 229, 230, 231, 232 and 240.
                var parts = left.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < parts.Length; i++)
                {
                    var token = parts[i];
                    if (int.TryParse(token, out var id))
                    {
                        // range support: "229 TO 232"
                        if (i + 2 < parts.Length && parts[i + 1].Equals("TO", StringComparison.OrdinalIgnoreCase) && int.TryParse(parts[i + 2], out var end))
                        {
                            if (id <= end)
                            {
                                for (int v = id; v <= end; v++) memberIds.Add(v);
                            }
                            else
                            {
                                // A descending range such as "232 TO 229" yields the same ids as
                                // the ascending one.
                                for (int v = id; v >= end; v--) memberIds.Add(v);
                            }
                            i += 2; // skip "TO" and end
                        }
                        else
                        {
                            memberIds.Add(id);
                        }
                    }
                }

                // A property line without any member id changes nothing.
                if (memberIds.Count == 0) continue;

                foreach (var mbr in model.Members)
                {
                    // Ids with no matching member are ignored. A later property line overwrites an
                    // earlier one for the same member.
                    if (memberIds.Contains(mbr.ID))
                    {
                        // The PRIS name is built from the converted dimensions through the default
                        // double-to-string conversion, which follows the current culture.
                        mbr.SecName = (IsRectangleTube ? "PRIS" + YD + "X" + ZD : secName);
                        mbr.IsWT = IsWT; // Set WT flag if applicable
                    }
                }
            }

            // Runs once, after every member has received its section name.
            UpdateMemberProperties(model.Members);
            #endregion

            #region Task Load from open STAAD File
            progress.Report(new ProgressReportModel { PercentageComplete = 70 });
            // Clearing first means loads come only from this text.
            model.SteelLoad3Ds.Clear();
            List<int> linesforLoadComments = new List<int>();

            //Read Load from STAAD文件
            var loadBlocks = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "LOAD" && r.Content.Contains(" CON ") && r.STAADLoadType != STAADLoadTypes.NONE && !string.IsNullOrWhiteSpace(r.Content));
            
            // LenLimit is the tolerance for treating two load positions on one member as the same
            // point. It is 1 when EL_PRITERO.UNIT_L is mm, otherwise 1/25.4.
            double LenLimit = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 1.0 / 25.4;
            // lenConf scales CON positions the same way joints were scaled, so positions and
            // coordinates share one length unit.
            double lenConf = model.Unit_L == Unit_Ls.m ? 1000d : model.Unit_L == Unit_Ls.ft ? 12d : 1;
            int LDid = 0;
            // Only plain digit member lists match, so lines with "TO" ranges are skipped. Note
            // that the " CON " filter above is case-sensitive, though this pattern ignores case.
            // For example, "12 13 CON GY -5.0 1.5" gives members 12 and 13, axis Y, magnitude -5.0
            // and position 1.5.
            var conRegex = new Regex(
                @"^\s*(?<members>\d+(?:\s+\d+)*)\s+CON\s+G(?<axis>[XYZ])\s+(?<mag>[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)\s*(?<pos>[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)?\s*$",
                RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            
            foreach (var row in loadBlocks)
            {
                var line = row.Content.Trim();
                if (string.IsNullOrEmpty(line)) continue;
                var match = conRegex.Match(line);
                if (!match.Success) continue;
                var membersStr = match.Groups["members"].Value;
                var idMatches = Regex
                    .Matches(membersStr, @"\d+")
                    .Cast<Match>()
                    .Select(mm => mm.Value);
                var memberIds = new List<int>();
                foreach (var s in idMatches)
                {
                    if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
                        memberIds.Add(id);
                }
                var axis = char.ToUpperInvariant(match.Groups["axis"].Value[0]);
                if (!double.TryParse(match.Groups["mag"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var mag))
                    continue;
                double? dist = null;
                // A position that fails to parse skips the whole line. A missing position leaves
                // dist null, which counts as 0, the member's start.
                if (match.Groups["pos"].Success && !string.IsNullOrWhiteSpace(match.Groups["pos"].Value))
                {
                    if (double.TryParse(match.Groups["pos"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var p))
                        dist = p;
                    else
                        continue; // Skip if pos is not valid
                }
                // Skip zero-magnitude loads
                if (mag == 0) continue;
                // Update ALL matching members
                var matchedMembers = from r1 in memberIds
                                     join r2 in model.Members on r1 equals r2.ID
                                     select r2;
                // Ids with no member drop out of the join. A repeated id in one line processes the
                // same member twice.
                foreach (var steelMember in matchedMembers)
                {
                    // A load on the same member within LenLimit of the new position is reused. For
                    // example, in metres position 1.5 becomes 1500, so an existing load at 1500.4
                    // is reused when the limit is 1.
                    var load = model.SteelLoad3Ds.FirstOrDefault(r => r.BeamID == steelMember.ID && ((r.DisPipeFromColumn - dist.GetValueOrDefault() * lenConf).Abs() < LenLimit));
                    LOADS_TBL res = null;
                    // Create or get member load using CON direction instead of Nature
                    if (load == null)
                    {
                        // LDid numbers new loads from 1 in creation order, and each new load gets
                        // a fresh table with CASE "MAX".
                        LDid += 1;
                        model.SteelLoad3Ds.Add(new SteelLoad3D(LDid));
                        load = model.SteelLoad3Ds.Last();
                        load.OnSteelMember3D = steelMember;
                        load.DisPipeFromColumn = dist.GetValueOrDefault() * lenConf;
                        res = new LOADS_TBL { CASE = "MAX" };
                        load.LOAD_TBL_STAAD = res;
                    }
                    else
                    {
                        res = load.LOAD_TBL_STAAD;
                    }

                    // Get Next row for comment for the load, which should be already existing
                    var nextLoadCommentRow = model.STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN > row.LN).First();
                    
                    // The next row by LN, which skips merged-away numbers, is checked for a
                    // "*STRESS FILE=" comment. First throws if the CON line is the last row.
                    // Removal waits until after the loop, because loadBlocks is a lazy query over
                    // the same list and changing the list while enumerating it throws.
                    if (nextLoadCommentRow.Content.StartsWith("*STRESS FILE="))
                    {
                        //先把注释行赋给load，后续用于写ST文件；并且计划删除STAAD_SOURCE_TBLs里的该行，因为该行会影响后续TBL_Write的结果（TBL_Write会把该行再写入新的ST文件，但LN已经变了，会导致后续行无法正确写入）
                        load.Comment_Existing = nextLoadCommentRow.Content;
                        // The same LN may be queued once per member on the line; RemoveAll handles
                        // the repeats.
                        linesforLoadComments.Add(nextLoadCommentRow.LN);
                    }

                    // Assign direction-specific loads using explicit CON axis
                    if (axis == 'X')
                    {
                        // Each axis maps certain load types to fields. A type not listed for an
                        // axis stores nothing, though the load object was still created.
                        if (row.STAADLoadType == STAADLoadTypes.L7_PA)
                            res.FX_OPE = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L6_PF)
                            res.FX_F = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L8_LU)
                            res.FX_OO_D = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L14_WXP)
                            res.FX_OO_W = mag;
                    }
                    else if (axis == 'Y')
                    {
                        // FY_E from an R3_PEY line is what the R4_POY and L5_PT branches below add
                        // on.
                        if (row.STAADLoadType == STAADLoadTypes.R3_PEY)
                            res.FY_E = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.R4_POY)
                        {
                            // These add whatever FY_E holds at this moment, so the R3_PEY line for
                            // the same load must come earlier in the file. For example, R3_PEY -10
                            // then R4_POY -3 gives FY_OPE = FY_S = -13.
                            res.FY_OPE = mag + res.FY_E; // Add the previous FY_E to account for the original load that contributed to R4_POY.
                            res.FY_S = mag + res.FY_E; // Add the previous FY_E to account for the original load that contributed to R4_POY.
                        }
                        else if (row.STAADLoadType == STAADLoadTypes.L5_PT)
                            res.FY_H = mag + res.FY_E; // Add the previous FY_E to account for the original horizontal load that contributed to PT;
                        else if (row.STAADLoadType == STAADLoadTypes.L8_LU)
                            res.FY_OO_D = mag;
                    }
                    else if (axis == 'Z')
                    {
                        if (row.STAADLoadType == STAADLoadTypes.L7_PA)
                            res.FZ_OPE = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L6_PF)
                            res.FZ_F = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L8_LU)
                            res.FZ_OO_D = mag;
                        else if (row.STAADLoadType == STAADLoadTypes.L16_WZP)
                            res.FZ_OO_W = mag;
                    }
                }
                // After processing all tuples, enforce constraint: if FY_OPE is still 0, set it equal to FY_E
                // Batch: find all member loads with FY_OPE == 0
                foreach (var steelLoad in model.SteelLoad3Ds.Where(r => r.LOAD_TBL_STAAD.FY_OPE == 0))
                {
                    // This sits inside the row loop, so it runs after every CON line and over all
                    // loads. Once FY_OPE takes a non-zero FY_E, this pass no longer refreshes it,
                    // but a later R4_POY line still overwrites it.
                    steelLoad.LOAD_TBL_STAAD.FY_OPE = steelLoad.LOAD_TBL_STAAD.FY_E;
                    steelLoad.LOAD_TBL_STAAD.FY_S = steelLoad.LOAD_TBL_STAAD.FY_E;
                }
                
            }

            // remove all lines in STAAD_SOURCE_TBLs which contain the load comments
            model.STAAD_SOURCE_TBLs.RemoveAll(r => linesforLoadComments.Contains(r.LN));
            #endregion

            #region Sort out load points for PIPE
            progress.Report(new ProgressReportModel { PercentageComplete = 80 });
            // Set 1st Coordpoints for each row of load
            var regroup = from r1 in model.SteelLoad3Ds
                          join r2 in model.Members on r1.BeamID equals r2.ID
                          select new { steelLoad3D = r1, point1 = r2.SteelNode1.CoordPoint, point2 = r2.SteelNode2.CoordPoint, r2.SecHeight, r2.VDir, r2.Length };

            // Loads whose BeamID matches no member get no points. The ratio is only meaningful if
            // Length uses the same converted unit as DisPipeFromColumn.
            foreach (var tmp in regroup)
            {
                // Linear interpolation along the member. For example, nodes (0,0,0) and (6000,0,0)
                // with Length 6000 and a load at 1500 give ratio 0.25 and point (1500,0,0).
                var ratio = tmp.steelLoad3D.DisPipeFromColumn / tmp.Length;
                Point3D point = new Point3D((1 - ratio) * tmp.point1.X + ratio * tmp.point2.X,
                                           (1 - ratio) * tmp.point1.Y + ratio * tmp.point2.Y,
                                           (1 - ratio) * tmp.point1.Z + ratio * tmp.point2.Z);
                tmp.steelLoad3D.CoordPoint0 = new Point3D(point.X, point.Y, point.Z);
                // The second point is raised by half the section height along global Y, whatever
                // the member's direction. With SecHeight 300 the example gives (1500,150,0).
                tmp.steelLoad3D.CoordPoint1 = new Point3D(point.X, point.Y + 0.5 * tmp.SecHeight, point.Z);
            }
            #endregion

            #region GET Constants BETA & According Member id
            var betaBlocks = model.STAAD_SOURCE_TBLs
                .Where(r => r.Cate == "CONSTANTS" && !string.IsNullOrWhiteSpace(r.Content));
            // Only ';'-separated segments that contain the word BETA, REFVECTOR or REFJT are
            // passed on; other constants are ignored here.
            foreach (var row in betaBlocks)
            {
                foreach (var seg in row.Content.Split(';'))
                {
                    var t = seg.Trim();
                    if (t.Length == 0) continue;

                    // Example: "MEMB 110 TO 117 267 TO 274 151 163 175 187 BETA 90.0"
                    if(Regex.IsMatch(t, @"\bBETA\b", RegexOptions.IgnoreCase)
                        || Regex.IsMatch(t, @"\bREFVECTOR\b", RegexOptions.IgnoreCase)
                        || Regex.IsMatch(t, @"\bREFJT\b", RegexOptions.IgnoreCase))
                    {
                        ApplyBetaLine(t, model, inv);
                    }
                }
            }
            #endregion

            #region GET RefNode
            progress.Report(new ProgressReportModel { PercentageComplete = 90 });
            // Only the first "*REF NODE=" comment is read. Its expected form is "*REF
            // NODE=<n>;X=<x>;Y=<y>;Z=<z>".
            var refNodeLine = model.STAAD_SOURCE_TBLs.FirstOrDefault(r => r.Cate == "COMMENT" && r.Content.StartsWith("*REF NODE="));
            if (refNodeLine != null)
            {
                int intRefNode = 0;
                double X = 0.0; double Y = 0.0; double Z = 0.0;
                string tempStr;
                var candidate_refline = refNodeLine.Content;
                tempStr = candidate_refline.EXTBETWEEN("*REF NODE=", ";X=");
                if (tempStr.IsNumeric()) intRefNode = tempStr.ToInt32();
                // Unit suffixes are stripped after upper-casing, so "3.5M" reads as 3.5 and "12FT"
                // as 12. A value that is still not numeric stays 0.
                tempStr = candidate_refline.EXTBETWEEN("X=", ";Y=").ToUpper().Replace("M", "").Replace("FT", "");
                if (tempStr.IsNumeric()) X = tempStr.ToDouble();
                tempStr = candidate_refline.EXTBETWEEN("Y=", ";Z=").ToUpper().Replace("M", "").Replace("FT", "");
                if (tempStr.IsNumeric()) Y = tempStr.ToDouble();
                tempStr = candidate_refline.EXTAFTER("Z=").ToUpper().Replace("M", "").Replace("FT", "");
                if (tempStr.IsNumeric()) Z = tempStr.ToDouble();

                // Only a positive node number that exists among the joints sets RefNode and turns
                // on translation, with offsets scaled like joints. Anything else falls through to
                // the fallback below.
                if (intRefNode > 0)
                {
                    double refLenConf = model.Unit_L == Unit_Ls.m ? 1000d : model.Unit_L == Unit_Ls.ft ? 12d : 1;
                    model.RefNode = model.Nodes.FirstOrDefault(r => r.No == intRefNode);
                    if (model.RefNode != null)
                    {
                        model.RefNode_X = X * refLenConf;
                        model.RefNode_Y = Y * refLenConf;
                        model.RefNode_Z = Z * refLenConf;
                        //移动到参考点
                        model.IsTranslated = true;
                    }
                }
            }

            if (model.RefNode == null)
            {
                // The fallback uses the joint nearest the minimum X, Y and Z corner of all column
                // ends, or of all joints when no member is a column.
                var minNode = model.Members.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.SteelNode1).Union(model.Members.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.SteelNode2));
                // The corner is built from all joints when no column ends exist. With no joints at
                // all, Min throws on the empty sequence.
                if (!minNode.Any()) minNode = model.Nodes;
                
                Point3D pointRef = new Point3D(minNode.Min(r => r.CoordPoint.X), minNode.Min(r => r.CoordPoint.Y), minNode.Min(r => r.CoordPoint.Z)); //all columns, or all joints

                // The corner point need not be a joint, so the nearest actual joint is taken. For
                // example, columns at x = 0 and x = 5000 standing on y = 0 give corner (0,0,0),
                // and the joint there is chosen. OrderBy is stable, so on equal distances the
                // earlier joint in Nodes wins.
                model.RefNode = model.Nodes.OrderBy(r => r.CoordPoint.DistanceTo(pointRef)).First();
            }
            #endregion

            #region GET Rotated Angle ()
            // Only the first "*ROTATED ANGLE=" comment counts. Its number is stored without unit
            // conversion, and a non-numeric value leaves RotatedAngle unchanged.
            var rotatedAngleLine = model.STAAD_SOURCE_TBLs.FirstOrDefault(r => r.Cate == "COMMENT" && r.Content.StartsWith("*ROTATED ANGLE="));
            if (rotatedAngleLine != null)
            {
                var rowText = rotatedAngleLine.Content;
                string angleStr = rowText.EXTAFTER("*ROTATED ANGLE=");
                
                if (angleStr.IsNumeric())
                {
                    model.RotatedAngle = angleStr.ToDouble();
                }
            }

            #endregion

            #endregion
            // The last progress report from this method is 90.
            return model;
        }
    }
}
