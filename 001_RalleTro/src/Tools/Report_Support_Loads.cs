/*
 * Writes support-load lists to Excel workbooks through MyExcel. Each public layout method builds a
 * list of Column entries, each holding a header, a per-row value function and a width, from the
 * shared BaseColumns, optional SteelColumns and LoadColumns plus its own load columns. It then
 * hands them to Write, which filters and orders the rows, appends a Note column and lays out the
 * data, format and link grids. Some layouts then open the file through Open. WriteSheet lays out
 * caller-built string rows the same way, and the tower list builds its own grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    /// <summary>
    /// The support load lists the viewer exports: one .xlsx sheet with a header row and a row per
    /// support load (the "MAX" rows where the loads hold them), its ISO linked to the sPDF file. The
    /// layouts differ by the loads each company's list shows.
    /// </summary>
    public static partial class Report_Support_Loads
    {
        /// <summary>
        /// One sheet column; Value is called once per written row, and a null result is written as
        /// an empty cell.
        /// </summary>
        private class Column
        {
            public string Header;
            public Func<LOADS_TBL, string> Value;
            public double Width;
            public Column(string header, Func<LOADS_TBL, string> value, double width = 10) { Header = header; Value = value; Width = width; }
        }

        /// <summary>
        /// Forces get one decimal when the load's unit is kN (case and surrounding spaces ignored),
        /// else whole numbers: 12.34 kN gives "12.3", 1234.6 N gives "1235"; a null unit counts as
        /// non-kN.
        /// </summary>
        private static string F(double v, LOADS_TBL l) => v.ToString((l.FUNITS ?? "").Trim().ToUpper() == "KN" ? "0.0" : "0");

        /// <summary>
        /// Coordinates get no decimals in mm, three in m and two in any other unit: 12.3456 m gives
        /// "12.346".
        /// </summary>
        private static string C(double v, Unit_Ls unitL) => v.ToString(unitL == Unit_Ls.mm ? "0" : unitL == Unit_Ls.m ? "0.000" : "0.00");

        /// <summary>
        /// The columns every list starts with: ISO, node, support tags, size, line and the node's
        /// plant coordinates (east, north, elevation).
        /// </summary>
        private static List<Column> BaseColumns(List<REST_NOTE_TBL> notes, Unit_Ls unitL)
        {
            // The first note at the load's node whose REST_FID equals the load's ISO_FID or is -1,
            // so list order decides among several matches; a null note list gives "".
            string tags(LOADS_TBL l) => notes?.FirstOrDefault(n => n.REST_NODE == l.NODE && (n.REST_FID == l.ISO_FID || n.REST_FID == -1))?.REST_STD_ALLTAGS ?? "";
            // Write left-aligns the first five columns (ISO to Line) and right-aligns the rest, so
            // the order here matters.
            return new List<Column>
            {
                new Column("ISO", l => l.ISONAME, 24),
                new Column("Node", l => l.NODE.ToString(), 8),
                new Column("Support", tags, 16),
                new Column("NPS", l => l.NPS, 8),
                new Column("Line", l => l.LINENO, 20),
                new Column("East [" + unitL + "]", l => C(l.C_EAST, unitL), 12),
                new Column("North [" + unitL + "]", l => C(l.C_NORTH, unitL), 12),
                new Column("EL [" + unitL + "]", l => C(l.C_EL, unitL), 12),
            };
        }

        /// <summary>
        /// Steel names and distances are written exactly as the load rows hold them.
        /// </summary>
        private static List<Column> SteelColumns() => new List<Column>
        {
            new Column("Beam", l => l.BEAMNAME, 12),
            new Column("Beam dist.", l => l.BEAMDISTANCE, 12),
            new Column("Column", l => l.COLNAME, 12),
            new Column("Column dist.", l => l.COLDISTANCE, 12),
        };

        /// <summary>
        /// The loads in model axes, or as vertical, axial and lateral where the report shows them
        /// so (display option 12).
        /// </summary>
        private static List<Column> LoadColumns(int displayOpt)
        {
            // Any value other than 12 gives the model-axis layout; both layouts take Fy as the
            // first force.
            if (displayOpt == 12)
                return new List<Column>
                {
                    new Column("Fv", l => F(l.FY, l)), new Column("|Fa|", l => F(l.FA_ABS, l)), new Column("|Fl|", l => F(l.FL_ABS, l)),
                    new Column("Unit", l => l.FUNITS, 8),
                };
            return new List<Column>
            {
                new Column("Fx", l => F(l.FX, l)), new Column("Fy", l => F(l.FY, l)), new Column("Fz", l => F(l.FZ, l)),
                new Column("Unit", l => l.FUNITS, 8),
            };
        }

        /// <summary>
        /// Writes the sheet; isoPath gives the file each row's ISO links to ("" for none). Rows of
        /// the reference model (ISONAME "*") are left out when isExcludeReference.
        /// </summary>
        private static void Write(string path, string title, List<LOADS_TBL> loads, Func<LOADS_TBL, string> isoPath, bool isExcludeReference, List<Column> columns)
        {
            // Reference rows are dropped only when the flag is set; all others pass.
            var rows = loads.Where(r => !isExcludeReference || r.ISONAME != "*").ToList();
            // When any row is a MAX case, all non-MAX rows are dropped; otherwise every case is
            // kept.
            if (rows.Any(r => r.CASE == "MAX")) rows = rows.Where(r => r.CASE == "MAX").ToList();
            rows = rows.OrderBy(r => r.ISONAME).ThenBy(r => r.NODE).ToList();
            // Concat builds a new list, so the caller's column list is not changed and the Note
            // column always ends up last.
            columns = columns.Concat(new[] { new Column("Note", l => l.IMSI_NOTE, 30) }).ToList();

            // With a title, row 0 holds it, row 1 stays blank and the header sits on row 2: ten
            // rows give a 13-row grid.
            int top = string.IsNullOrEmpty(title) ? 0 : 2;
            var data = new string[top + 1 + rows.Count, columns.Count];
            var formats = new MyCellFormat[top + 1 + rows.Count, columns.Count];
            var links = new string[top + 1 + rows.Count, columns.Count];
            if (top > 0) data[0, 0] = title;
            for (int c = 0; c < columns.Count; c++)
            {
                data[top, c] = columns[c].Header;
                formats[top, c] = MyCellFormat.String_Center_YesBorder_Grey;
                for (int r = 0; r < rows.Count; r++)
                {
                    data[top + 1 + r, c] = columns[c].Value(rows[r]) ?? "";
                    formats[top + 1 + r, c] = c < 5 ? MyCellFormat.String_Left_YesBorder : MyCellFormat.String_Right_YesBorder;
                }
            }
            for (int r = 0; r < rows.Count; r++)
            {
                // Only the ISO cell (column 0) gets a link, and an empty path leaves the cell
                // unlinked.
                string p = isoPath(rows[r]);
                if (!string.IsNullOrEmpty(p)) links[top + 1 + r, 0] = p;
            }

            // MyExcel takes path by reference; a change it makes stays in this local, and the
            // caller's Open still uses its own path.
            var excel = new MyExcel(ref path);
            // When the workbook could not be created, nothing is written and no error reaches the
            // caller.
            if (!excel.IsExcelCreated) return;
            excel.AddWorkSheet("Support Loads", data, formats, columns.Select(c => c.Width).ToArray(), links);
            excel.Close();
        }

        /// <summary>
        /// One sheet at path: an optional title row, the header row and the rows, the cells of
        /// links (null where none) linked to their files. The other report lists write through it.
        /// </summary>
        internal static void WriteSheet(string path, string sheetName, string title, string[] headers, List<string[]> rows, double[] widths, List<string[]> links = null)
        {
            // Rows shorter than the headers are padded with empty cells and extra cells are
            // ignored. Link rows match data rows by index and may be shorter or null, and every
            // data cell is left-aligned.
            int top = string.IsNullOrEmpty(title) ? 0 : 2;
            var data = new string[top + 1 + rows.Count, headers.Length];
            var formats = new MyCellFormat[top + 1 + rows.Count, headers.Length];
            var hyper = new string[top + 1 + rows.Count, headers.Length];
            if (top > 0) data[0, 0] = title;
            for (int c = 0; c < headers.Length; c++)
            {
                data[top, c] = headers[c];
                formats[top, c] = MyCellFormat.String_Center_YesBorder_Grey;
                for (int r = 0; r < rows.Count; r++)
                {
                    data[top + 1 + r, c] = c < rows[r].Length ? rows[r][c] ?? "" : "";
                    formats[top + 1 + r, c] = MyCellFormat.String_Left_YesBorder;
                    if (links != null && r < links.Count && links[r] != null && c < links[r].Length) hyper[top + 1 + r, c] = links[r][c];
                }
            }
            var excel = new MyExcel(ref path);
            if (!excel.IsExcelCreated) return;
            excel.AddWorkSheet(sheetName, data, formats, widths, hyper);
            excel.Close();
        }

        /// <summary>
        /// No dictionary, no ISO name or no entry all give "", which Write treats as no link.
        /// </summary>
        private static Func<LOADS_TBL, string> PathBy(Dictionary<string, string> sPDFPaths) =>
            l => sPDFPaths != null && l.ISONAME != null && sPDFPaths.TryGetValue(l.ISONAME, out string p) ? p : "";

        /// <summary>
        /// Opens only when asked and the file exists; an exception from starting the process is
        /// ignored, so the export still counts as done.
        /// </summary>
        private static void Open(string path, bool invokesOpen)
        {
            if (!invokesOpen || !System.IO.File.Exists(path)) return;
            try { System.Diagnostics.Process.Start(path); }
            catch (Exception) { }
        }

        #region GARNEMEX: the thermal loads beside the maximum ones
        /// <summary>
        /// The model-axis loads with their Unit column come first, and the thermal Fx, Fy and Fz
        /// follow in the same unit format.
        /// </summary>
        private static List<Column> ColumnsGARNEMEX(List<REST_NOTE_TBL> notes, Unit_Ls unitL)
        {
            var cols = BaseColumns(notes, unitL);
            cols.AddRange(LoadColumns(1));
            cols.Add(new Column("Fx (T)", l => F(l.FX_T, l)));
            cols.Add(new Column("Fy (T)", l => F(l.FY_T, l)));
            cols.Add(new Column("Fz (T)", l => F(l.FZ_T, l)));
            return cols;
        }

        public static void CreateLoadInformExcel_GARNEMEX(string path, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs, Dictionary<string, string> sPDFPaths,
            Unit_Ls unitL, bool invokesOpen, bool isExcludeReference, string northDir)
        {
            Write(path, "", lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, ColumnsGARNEMEX(rEST_NOTE_TBLs, unitL));
            Open(path, invokesOpen);
        }

        #endregion

        #region HWENC: the vertical loads per case the support design takes (empty, sustained, operating, hydro test)
        /// <summary>
        /// This layout has no LoadColumns; it carries only vertical loads per case plus two
        /// operating loads, and its own Unit column comes last.
        /// </summary>
        private static List<Column> ColumnsHWENC(List<REST_NOTE_TBL> notes, Unit_Ls unitL, bool isPerSteelTable)
        {
            var cols = BaseColumns(notes, unitL);
            if (isPerSteelTable) cols.AddRange(SteelColumns());
            cols.Add(new Column("Fy (E)", l => F(l.FY_E, l)));
            cols.Add(new Column("Fy (SUS)", l => F(l.FY_S, l)));
            cols.Add(new Column("Fy (OPE)", l => F(l.FY_OPE, l)));
            cols.Add(new Column("Fy (HYD)", l => F(l.FY_H, l)));
            cols.Add(new Column("Fn (OPE)", l => F(l.FN_OPE, l)));
            cols.Add(new Column("Fe (OPE)", l => F(l.FE_OPE, l)));
            cols.Add(new Column("Unit", l => l.FUNITS, 8));
            return cols;
        }

        public static void CreateLoadInformExcel_HWENC(string path, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs, Dictionary<string, string> sPDFPaths,
            Unit_Ls unitL, string northDir, bool invokesOpen, bool isExcludeReference, bool isPerSteelTable)
        {
            Write(path, "", lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, ColumnsHWENC(rEST_NOTE_TBLs, unitL, isPerSteelTable));
            Open(path, invokesOpen);
        }

        #endregion

        #region SGC: the module each support stands in
        /// <summary>
        /// The module is found from COOR_TBL coordinates, not the East/North/EL values; the first
        /// module in list order whose box contains the point wins, and loads without COOR_TBL get
        /// "".
        /// </summary>
        private static List<Column> ColumnsSGC(List<REST_NOTE_TBL> notes, Unit_Ls unitL, bool isPerSteelTable, List<ModuleDefineTable> modules)
        {
            var cols = BaseColumns(notes, unitL);
            // The module whose box holds the support's node.
            string module(LOADS_TBL l) => modules?.FirstOrDefault(m => m.VBox != null && l.COOR_TBL != null &&
                m.VBox.IsIncludes(new System.Windows.Media.Media3D.Point3D(l.COOR_TBL.COOR_X, l.COOR_TBL.COOR_Y, l.COOR_TBL.COOR_Z)))?.Name ?? "";
            // Inserted after ISO, which shifts Line to the sixth column, and Write right-aligns
            // that column.
            cols.Insert(1, new Column("Module", module, 12));
            if (isPerSteelTable) cols.AddRange(SteelColumns());
            cols.AddRange(LoadColumns(1));
            return cols;
        }

        /// <summary>
        /// ts is the per-steel flag; this list, like the HTE, default and annexure lists, is
        /// written without being opened.
        /// </summary>
        public static void CreateLoadInformExcel_SGC(string path, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs, Dictionary<string, string> sPDFPaths,
            Unit_Ls unitL, bool isExcludeReference, string northDir, bool ts, List<ModuleDefineTable> moduleDefineTables)
        {
            Write(path, "", lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, ColumnsSGC(rEST_NOTE_TBLs, unitL, ts, moduleDefineTables));
        }

        #endregion

        #region HTE and the default list: the loads as the report displays them
        private static List<Column> ColumnsDisplay(List<REST_NOTE_TBL> notes, Unit_Ls unitL, int displayOpt, bool isPerSteelTable)
        {
            var cols = BaseColumns(notes, unitL);
            if (isPerSteelTable) cols.AddRange(SteelColumns());
            cols.AddRange(LoadColumns(displayOpt));
            return cols;
        }

        public static void CreateLoadInformExcel_HTE(string path, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs, Dictionary<string, string> sPDFPaths,
            Unit_Ls unitL, int displayOpt, bool isExcludeReference, bool isPerSteelTable)
        {
            Write(path, "", lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, ColumnsDisplay(rEST_NOTE_TBLs, unitL, displayOpt, isPerSteelTable));
        }


        /// <summary>
        /// Same columns as HTE, with ts as the per-steel flag.
        /// </summary>
        public static void CreateLoadInformExcel_Default(string path, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs, Dictionary<string, string> sPDFPaths,
            Unit_Ls unitL, int displayOpt, bool isExcludeReference, bool ts)
        {
            Write(path, "", lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, ColumnsDisplay(rEST_NOTE_TBLs, unitL, displayOpt, ts));
        }

        #endregion

        #region Annexure 1: the project's list, its title on top
        public static void CreateLoadInformExcel_Annexure_1(string path, string projectName, string northDir, List<LOADS_TBL> lOADS_TBLs, List<REST_NOTE_TBL> rEST_NOTE_TBLs,
            Dictionary<string, string> sPDFPaths, Unit_Ls unitL, bool isExcludeReference)
        {
            // Model-axis loads only; the non-empty title puts the header on the third row of the
            // sheet.
            var cols = BaseColumns(rEST_NOTE_TBLs, unitL);
            cols.AddRange(LoadColumns(1));
            Write(path, "ANNEXURE-1: SUPPORT LOADS - " + projectName, lOADS_TBLs, PathBy(sPDFPaths), isExcludeReference, cols);
        }

        #endregion

        #region Tower: the line loads on a tower
        /// <summary>
        /// The line loads (LOADS_VG_TBL) of the tower towerName: one row per load with its line,
        /// nodes, case, the radial, circumferential and longitudinal loads and the forces.
        /// </summary>
        public static void CreateLoadInformExcel_Tower(string path, string towerName, List<LOADS_VG_TBL> lOADS_VG_TBLs, Unit_Ls unitL)
        {
            // Rows are taken as given, with no MAX or reference filtering and no links; towerName
            // and unitL appear only in the title.
            var rows = lOADS_VG_TBLs.OrderBy(r => r.ISONAME).ThenBy(r => r.NODE).ToList();
            string[] headers = { "ISO", "Line", "Node from", "Node to", "Case", "NPS", "Frd", "Fcd", "Fld", "Fx", "Fy", "Fz", "Unit" };
            // The title takes row 0 and the header row 1 directly, with no blank row between them.
            var data = new string[2 + rows.Count, headers.Length];
            var formats = new MyCellFormat[2 + rows.Count, headers.Length];
            data[0, 0] = "TOWER: " + towerName + " [" + unitL + "]";
            for (int c = 0; c < headers.Length; c++) { data[1, c] = headers[c]; formats[1, c] = MyCellFormat.String_Center_YesBorder_Grey; }
            for (int r = 0; r < rows.Count; r++)
            {
                var l = rows[r];
                // Decimals follow each row's own force unit, the same rule as F, so kN and N rows
                // can sit side by side.
                string fmt = (l.FUNITS ?? "").Trim().ToUpper() == "KN" ? "0.0" : "0";
                string[] v = { l.ISONAME, l.LINENO, l.NODE0.ToString(), l.NODE.ToString(), l.CASE, l.NPS, l.FRD.ToString(fmt), l.FCD.ToString(fmt), l.FLD.ToString(fmt),
                    l.FX.ToString(fmt), l.FY.ToString(fmt), l.FZ.ToString(fmt), l.FUNITS };
                // The first six columns (ISO to NPS) are left-aligned, and the load values and
                // unit are right-aligned.
                for (int c = 0; c < headers.Length; c++) { data[2 + r, c] = v[c] ?? ""; formats[2 + r, c] = c < 6 ? MyCellFormat.String_Left_YesBorder : MyCellFormat.String_Right_YesBorder; }
            }
            var excel = new MyExcel(ref path);
            if (!excel.IsExcelCreated) return;
            excel.AddWorkSheet("Tower Loads", data, formats, new double[] { 24, 20, 10, 10, 20, 8, 10, 10, 10, 10, 10, 10, 8 });
            excel.Close();
        }
        #endregion
    }
}
