/*
 * Represents one line of STAAD input text with its line number, and tags the lines of eight
 * specific load cases with a load type. For each known header, ClassifyCONLoads finds the first
 * row whose upper-cased content starts with it. It then walks forward from that row, tagging it
 * and each following row until the next row starts a new load case, as judged by
 * IsNewLoadCaseStart, or the rows run out. Rows are changed in place through the shared list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalleTro.OpenSTAAD {
    public class STAAD_SOURCE_TBL {
        /// <summary>
        /// Compared with &gt;= to pick a header row and every row after it.
        /// </summary>
        public int LN { get; set; }
        public string Cate { get; set; } = "";
        public string Content { get; set; } = "";
        public bool IsforRefLoads { get; set; } = false;
        /// <summary>
        /// Rows outside every tagged range keep their existing value, which is NONE unless set
        /// elsewhere.
        /// </summary>
        public STAADLoadTypes STAADLoadType { get; set; } = STAADLoadTypes.NONE;
        /// <summary>
        /// Matches LOAD, then a number with an optional R prefix, then a title that starts and ends
        /// with a non-space character. "LOAD 5 HYDRO TEST" and "LOAD R3 LOADTYPE DEAD" match; "LOAD
        /// 5" and a line with trailing spaces do not. "LOAD COMB" needs its own prefix check.
        /// </summary>
        static readonly Regex newLoadCasetarter = new Regex(@"^LOAD\s+(?:R?\d+)\s+\S(?:.*\S)?$",RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Upper-casing first makes the pattern and the prefix checks case-insensitive. A load
        /// combination or an analysis command also ends the case before it.
        /// </summary>
        public static bool IsNewLoadCaseStart(string input) {
            input = input.ToUpper();
            return newLoadCasetarter.IsMatch(input)
                    || input.StartsWith("LOAD COMB") || input.StartsWith("PERFORM") || input.StartsWith("PDELTA")
                    || input.StartsWith("END DEFINE REFERENCE LOADS")
                    || input.StartsWith("*REF NODE");
        }

        /// <summary>
        /// Each of the eight blocks handles one header on its own. Only the first matching row of a
        /// header is used, and a header that is not found leaves its case untagged.
        /// </summary>
        public static void ClassifyCONLoads(List<STAAD_SOURCE_TBL> _sTAAD_SOURCE_TBLs) {
            int startLN = -1;
            STAAD_SOURCE_TBL row;

            // Matching is a prefix test on upper-cased content, so leading spaces or a different
            // case number keep a header from being found.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD R3 LOADTYPE DEAD"));

            // If there is no R3 dead-load header, this block is skipped and the later cases are
            // still tagged.
            if (row != null) {
                startLN = row.LN;
                // The filter keeps list order, so the walk relies on rows being stored in LN
                // order. The new list holds the same objects, so tagging changes the caller's
                // rows.
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                // Starting at -1 makes the first pass tag the header row itself, so at least that
                // row is always tagged.
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.R3_PEY;


                    // The bounds check comes before the lookahead, so rows[i + 1] is never read
                    // past the end; the loop also stops on the last row.
                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // Same walk as above, for the R4 dead-load case.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD R4 LOADTYPE DEAD"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.R4_POY;

                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // Example: LN 10 "LOAD 5 HYDRO TEST", 11 "JOINT LOAD", 12 "1 FY -5", 13 "LOAD 6
            // FRICTION". The walk tags rows 10 to 12 as L5_PT and stops, because row 13 starts a
            // new case.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 5 HYDRO TEST"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L5_PT;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // This header needs no LOADTYPE word, only this exact prefix.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 6 FRICTION"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L6_PF;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // The prefix covers the whole header text up to GUIDE, so a shorter or reworded title
            // is not found.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 7 ANCHOR AND GUIDE"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L7_PA;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // Only live-load case 8 is tagged; other live cases keep their existing type.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 8 LOADTYPE LIVE"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L8_LU;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // Cases 14 and 16 are the only wind headers looked for; other wind case numbers stay
            // untagged.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 14 LOADTYPE WIND"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L14_WXP;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }

            // Same as case 14, but with the L16_WZP type.
            row = _sTAAD_SOURCE_TBLs.FirstOrDefault(r => r.Content.ToUpper().StartsWith("LOAD 16 LOADTYPE WIND"));

            if (row != null) {
                startLN = row.LN;
                List<STAAD_SOURCE_TBL> rows = _sTAAD_SOURCE_TBLs
                    .Where(r => r.LN >= startLN)
                    .ToList();
                int i = -1;
                bool b = false;

                do {
                    i += 1;

                    rows[i].STAADLoadType = STAADLoadTypes.L16_WZP;


                    b = i + 1 < rows.Count() && IsNewLoadCaseStart(rows[i + 1].Content);
                } while (i < rows.Count() - 1 && !b);
            }
        }
    }
}
