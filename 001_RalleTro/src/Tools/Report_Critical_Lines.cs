/*
 * Turns ISO records, sorted by ISONAME, into the critical line sheet and writes it with
 * Report_Support_Loads.WriteSheet. Each record gives one 22-cell row, plus a link row of the same
 * length whose non-null slots become hyperlinks to sPDF files.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    /// <summary>
    /// The critical line list the viewer exports: one row per ISO with its line data and its three
    /// newest stress revisions, each linked to its sPDF.
    /// </summary>
    public static class Report_Critical_Lines
    {
        public static void CreateCriticalLineList_Default(string path, List<ISO_TBL> iSO_TBLs, Unit_Ls unitL, string unitP, string unitT)
        {
            string[] headers = { "ISO", "Calc.", "Area", "Line", "NPS", "Class", "From", "To", "P&ID", "Design press. [" + unitP + "]", "Design temp. [" + unitT + "]",
                "Oper. press. [" + unitP + "]", "Oper. temp. [" + unitT + "]", "Phase", "S.G.", "Rev. 1", "Date 1", "Rev. 2", "Date 2", "Rev. 3", "Date 3", "Status" };
            // Dates in 1970 or earlier, including an unset DateTime (year 1), give an empty cell;
            // later ones print as year-month-day.
            string date(System.DateTime d) => d.Year <= 1970 ? "" : d.ToString("yyyy-MM-dd");
            var rows = new List<string[]>();
            var links = new List<string[]>();
            foreach (var i in iSO_TBLs.OrderBy(r => r.ISONAME))
            {
                rows.Add(new[] { i.ISONAME, i.CALCNAME, i.LINE_AREA, i.LINE_NO, i.LINE_NPS, i.LINE_CLASS, i.LINE_FROM, i.LINE_TO, i.LINE_PID, i.DGN_PRESS, i.DGN_TEMP,
                    i.OPER_PRESS, i.OPER_TEMP, i.LINE_PHASE, i.LINE_SG, i.REV1, date(i.Date_Stress1), i.REV2, date(i.Date_Stress2), i.REV3, date(i.Date_Stress3), i.STATUS });
                var link = new string[headers.Length];
                // Link slots follow header positions: 0 is ISO, and 15, 17 and 19 are Rev. 1 to
                // Rev. 3. Empty paths become null, so those cells stay plain.
                link[0] = string.IsNullOrEmpty(i.Path_sPDF) ? null : i.Path_sPDF;
                link[15] = string.IsNullOrEmpty(i.Path_sPDF1) ? null : i.Path_sPDF1;
                link[17] = string.IsNullOrEmpty(i.Path_sPDF2) ? null : i.Path_sPDF2;
                link[19] = string.IsNullOrEmpty(i.Path_sPDF3) ? null : i.Path_sPDF3;
                links.Add(link);
            }
            // The ISO column is 24 wide and the other 21 columns are 12.
            Report_Support_Loads.WriteSheet(path, "Critical Lines", "CRITICAL LINE LIST [" + unitL + "]", headers, rows,
                headers.Select((x, n) => n == 0 ? 24.0 : 12.0).ToArray(), links);
        }
    }
}
