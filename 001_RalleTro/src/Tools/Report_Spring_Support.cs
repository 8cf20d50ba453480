/*
 * Writes the spring hanger sheet through one private builder; the public entry points differ only
 * in whether a Press. column is added. Hangers are ordered by stress file and then node, and each
 * is joined to its MAX load row and its restraint note. The header, row and link arrays are kept
 * the same length so WriteSheet can pair them cell by cell.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    /// <summary>
    /// The spring hanger list the viewer exports: one row per hanger of the stress reports, its ISO
    /// linked to the sPDF, with the hanger data and the support's maximum vertical load.
    /// </summary>
    public static class Report_Spring_Support
    {
        /// <summary>
        /// A null pressUnit leaves 16 columns. Any other value, even an empty one, adds a 17th
        /// column to the headers and to every row.
        /// </summary>
        private static void Write(string file, List<L_HANGERS_TBL> hangers, List<LOADS_TBL> loads, List<REST_NOTE_TBL> notes, Dictionary<string, string> sPDFPaths,
            string forceUnit, string springRateUnit, string lengthUnit, string tempUnit, string pressUnit)
        {
            var headers = new List<string> { "ISO", "Node", "Tag", "Support", "Type", "Fig.", "Size", "No.", "Hot load [" + forceUnit + "]", "Cold load [" + forceUnit + "]",
                "Hydro test load [" + forceUnit + "]", "Max. vertical load [" + forceUnit + "]", "Spring rate [" + springRateUnit + "]", "Vert. movement [" + lengthUnit + "]",
                "Load variation [%]", "Temp. [" + tempUnit + "]" };
            if (pressUnit != null) headers.Add("Press. [" + pressUnit + "]");
            var rows = new List<string[]>();
            var links = new List<string[]>();
            foreach (var h in hangers.OrderBy(r => r.STRESSFILE).ThenBy(r => r.NODE))
            {
                // Takes the first MAX row at this node with the hanger's file id or -1. Its FY
                // fills the max vertical load cell, which stays empty when no row matches.
                var load = loads?.FirstOrDefault(l => l.NODE == h.NODE && l.CASE == "MAX" && (l.ISO_FID == h.HGR_FID || l.ISO_FID == -1));
                var note = notes?.FirstOrDefault(n => n.REST_NODE == h.NODE && (n.REST_FID == h.HGR_FID || n.REST_FID == -1));
                // Loads print as whole numbers, spring rate and movement with up to two decimals
                // (2.50 becomes 2.5), and load variation with up to one.
                var row = new List<string> { h.STRESSFILE, h.NODE.ToString(), h.HGR_TAG, note?.REST_STD_ALLTAGS ?? "", h.HTYPE, h.FIGSTR, h.SIZESTR, h.NUMREQ.ToString(),
                    h.HOT_LOAD.ToString("0"), h.COLD_LOAD_THE.ToString("0"), h.HYD_LOAD.ToString("0"), load == null ? "" : load.FY.ToString("0"),
                    h.SPRING_RATE.ToString("0.##"), h.VER_MOVE.ToString("0.##"), h.LOAD_VARI_AC.ToString("0.#"), h.TEMP };
                if (pressUnit != null) row.Add(h.PRESS);
                rows.Add(row.ToArray());
                // Sized from the row, so it has 17 slots when the pressure column is on. Only slot
                // 0, the ISO, gets a path.
                var link = new string[row.Count];
                if (sPDFPaths != null && h.STRESSFILE != null && sPDFPaths.TryGetValue(h.STRESSFILE, out string p)) link[0] = p;
                links.Add(link);
            }
            // The ISO column is 24 wide, the Support column of restraint tags (index 3) is 16, and
            // the rest are 12.
            Report_Support_Loads.WriteSheet(file, "Spring Supports", "", headers.ToArray(), rows,
                headers.Select((x, i) => i == 0 ? 24.0 : i == 3 ? 16.0 : 12.0).ToArray(), links);
        }

        public static void CreateSpringListExcel_GARNEMEX(string file, List<L_HANGERS_TBL> l_HANGERS_TBLs, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs,
            Dictionary<string, string> sPDFPaths, string forceUnit, string springRateUnit, string lengthUnit, string tempUnit, bool isForVXR)
        {
            // A null pressUnit means no pressure column.
            Write(file, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, sPDFPaths, forceUnit, springRateUnit, lengthUnit, tempUnit, null);
        }

        /// <summary>
        /// The SGC list also gives each hanger's design pressure.
        /// </summary>
        public static void CreateSpringListExcel_SGC(string file, List<L_HANGERS_TBL> l_HANGERS_TBLs, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs,
            Dictionary<string, string> sPDFPaths, string forceUnit, string springRateUnit, string lengthUnit, string tempUnit, string pressUnit, bool isForVXR)
        {
            // The ?? keeps the pressure column even when no unit is given; its header then reads
            // "Press. []".
            Write(file, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, sPDFPaths, forceUnit, springRateUnit, lengthUnit, tempUnit, pressUnit ?? "");
        }

        public static void CreateSpringListExcel_Default(string file, List<L_HANGERS_TBL> l_HANGERS_TBLs, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs,
            Dictionary<string, string> sPDFPaths, string forceUnit, string springRateUnit, string lengthUnit, string tempUnit, bool isForVXR)
        {
            // Makes the same call as the GARNEMEX list, so both give the same sheet.
            Write(file, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, sPDFPaths, forceUnit, springRateUnit, lengthUnit, tempUnit, null);
        }
    }
}
