/*
 * Turns nozzle records, sorted by sPDF name and then node, into the nozzle or valve sheet and
 * writes it through Report_Support_Loads.WriteSheet. Each row is joined to its node's MAX load and
 * restraint note. isValve switches the sheet name and two headers.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    /// <summary>
    /// The nozzle (or valve) load list the viewer exports: job and date on top, one row per nozzle
    /// of the stress reports, its ISO linked to the sPDF, with the nozzle data and the node's maximum
    /// loads.
    /// </summary>
    public static class Report_Nozzles
    {
        public static void CreateNozzleListExcel_Default(string file, List<L_NOZZLES_TBL> nozzles, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs,
            Dictionary<string, string> sPDFPaths, string prjJob, string prjDate, bool isValve)
        {
            string[] headers = { "ISO", "Node", isValve ? "Valve" : "Equipment", isValve ? "Tag" : "Nozzle", "Line", "NPS", "Rating", "Type", "Direction",
                "Temp.", "Press.", "Fx", "Fy", "Fz", "Force unit", "Support" };
            var rows = new List<string[]>();
            var links = new List<string[]>();
            foreach (var n in nozzles.OrderBy(r => r.NAME_SPDF).ThenBy(r => r.NODE))
            {
                // Takes the first MAX row at the same node whose file id matches or is -1, which
                // fits any file. A null load list gives no load and empty force cells.
                var load = lOADS_TBLs?.FirstOrDefault(l => l.NODE == n.NODE && l.CASE == "MAX" && (l.ISO_FID == n.NOZ_FID || l.ISO_FID == -1));
                var note = rEST_NOTE_TBLs?.FirstOrDefault(r => r.REST_NODE == n.NODE && (r.REST_FID == n.NOZ_FID || r.REST_FID == -1));
                // Loads in kN, in any letter case or padding, print with one decimal (12.34
                // becomes 12.3). Other units print as whole numbers (12.34 becomes 12).
                string f(double v) => load == null ? "" : v.ToString((load.FUNITS ?? "").Trim().ToUpper() == "KN" ? "0.0" : "0");
                rows.Add(new[] { n.NAME_SPDF, n.NODE.ToString(), n.EQUIPNO, n.NOZNO, n.LINENOSHOW, n.NPS, n.RATING.ToString(), n.NOZ_TYPE, n.NOZ_DIR,
                    n.TEMP + " " + n.TUNITS, n.PRESS + " " + n.PUNITS, load == null ? "" : f(load.FX), load == null ? "" : f(load.FY), load == null ? "" : f(load.FZ),
                    load?.FUNITS ?? "", note?.REST_STD_ALLTAGS ?? "" });
                var link = new string[headers.Length];
                // Only the ISO cell can carry a link, and only when the dictionary holds the sPDF
                // name.
                if (sPDFPaths != null && n.NAME_SPDF != null && sPDFPaths.TryGetValue(n.NAME_SPDF, out string p)) link[0] = p;
                links.Add(link);
            }
            Report_Support_Loads.WriteSheet(file, isValve ? "Valves" : "Nozzles", "JOB: " + prjJob + "   DATE: " + prjDate, headers, rows,
                headers.Select((x, i) => i == 0 ? 24.0 : 12.0).ToArray(), links);
        }
    }
}
