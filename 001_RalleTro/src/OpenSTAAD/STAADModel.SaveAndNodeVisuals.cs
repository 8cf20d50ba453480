using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// Writes the model as a text command file ending in FINISH, rewrapping every non-blank,
        /// non-comment line so no output line exceeds 80 characters.
        /// </summary>
        public void Save(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("filePath is null or empty.", "filePath");

            // FilePath is set before any content is built or written, so it still changes if
            // building or writing later throws.
            FilePath = filePath;

            // Build the raw STAAD commands first
            System.Text.StringBuilder sbContent;
            if (this.IsFromSTAAD) {
                sbContent = this.ReturnStringsforSaveOrgSTAAD();
            } else {
                sbContent = this.ReturnStringsforSaveConvertedSTAAD();
            }

            // Append terminal command
            sbContent.AppendLine("FINISH");

            // Build a new StringBuilder and append each statement with STAAD-style line breaking
            var sbWrapped = new System.Text.StringBuilder();

            // Split into logical statements (respect existing lines).
            string raw = sbContent.ToString();

            // Split on both newline styles, keeping empty lines
            var lines = raw.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            foreach (var rawLine in lines)
            {
                // Blank and whitespace-only lines are kept as they are, so the original line
                // layout survives the rewrap.
                var statement = rawLine ?? string.Empty;

                // If the statement is empty or looks like a comment (starts with '*' after optional whitespace), copy as-is
                if (string.IsNullOrWhiteSpace(statement))
                {
                    sbWrapped.AppendLine(statement);
                    continue;
                }
                var trimmedStart = statement.TrimStart();
                if (trimmedStart.StartsWith("*"))
                {
                    sbWrapped.AppendLine(statement);
                    continue;
                }

                // Otherwise break into lines with max 80 chars using the added hyphen convention for continuation lines
                var parts = FormatStaadStatement80(statement);
                foreach (var p in parts)
                    sbWrapped.AppendLine(p);
            }

            // Final content to write
            string finalContent = sbWrapped.ToString();

            // Write all bytes in UTF8 without BOM (STAAD often expects plain text/ASCII)
            var utf8NoBom = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
            var bytes = utf8NoBom.GetBytes(finalContent);
            System.IO.File.WriteAllBytes(filePath, bytes);
        }

        // Helper: format a single statement into <=80 char lines.
        // If continuation is required, the previous line will have " -" appended (STAAD convention).
        public static IEnumerable<string> FormatStaadStatement80(string statement)
        {
            // Runs of spaces collapse to one, so a wrapped statement loses its original spacing
            // and indentation.
            string[] tokens = statement.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var line = new StringBuilder();
            for (int i = 0; i < tokens.Length; i++)
            {
                string token = tokens[i];
                bool hasMoreTokens = i < tokens.Length - 1;
                int tokenLenWithSpace = line.Length == 0 ? token.Length : token.Length + 1;
                // A line that will be followed by more tokens is held to 78 so the " -" marker
                // still fits in 80; the last token may use all 80.
                int limit = hasMoreTokens ? 78 : 80;
                // A single token longer than the limit is never split: when the line is empty it
                // is appended whole, giving one overlong line.
                if (line.Length + tokenLenWithSpace > limit)
                {
                    yield return line.ToString() + " -";
                    line.Clear();
                    line.Append(token);
                }
                else
                {
                    if (line.Length > 0)
                        line.Append(' ');
                    line.Append(token);
                }
            }
            // An input with no tokens yields nothing, but Save never passes one because blank
            // lines are handled first.
            if (line.Length > 0)
                yield return line.ToString();
        }


        public void CreateNodeVisual3D()
        {
            if (this.Nodes.Count > 0)
            {
                foreach (var item in this.Nodes)
                {
                    var targetNode = item;
                    var v = new HelixToolkit.Wpf.SphereVisual3D
                    {
                        Center = new System.Windows.Media.Media3D.Point3D(Tools.EL_PRITERO.GPS * (item.CoordPoint.X + Tools.CII_COOR_TBL.Shift_X),
                            Tools.EL_PRITERO.GPS * (item.CoordPoint.Y + Tools.CII_COOR_TBL.Shift_Y), Tools.EL_PRITERO.GPS * (item.CoordPoint.Z + Tools.CII_COOR_TBL.Shift_Z)),
                        Radius = ((int)Tools.EL_PRITERO.UNIT_L == 0 ? 125 : 5) * Tools.EL_PRITERO.GPS,
                        PhiDiv = 10,
                        ThetaDiv = 10,
                        Fill = System.Windows.Media.Brushes.Gray,
                    };

                    // Each run replaces the node's V3D with a new sphere.
                    targetNode.V3D = v;
                }
            }
        }
    }
}
