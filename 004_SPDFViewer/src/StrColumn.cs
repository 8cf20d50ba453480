/*
 * Loads straight structural members from a CSV or spreadsheet table, keeping for each its two end
 * points as east, north and elevation values, a section size and a module label.
 * ReadColumnDefineTable checks the file and picks a reader by extension. The spreadsheet reader
 * fills the list from a steel sheet, builds padded module boxes from the members' extents, and
 * then adds elevations from a plan sheet. The static NorthDir decides how the end points map onto
 * plotting X, Y and Z, and ExportExcel writes the list back as a table sorted by name.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

using Microsoft.Win32;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using RalleTro.Extensions;
using RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// One member between end 1 and end 2; the plotting coordinates and the direction are
    /// recomputed from the six stored values on each read.
    /// </summary>
    public class StrColumn
    {
        public string Name { get; set; } = "";
        public string Module { get; set; } = "";
        public double East1 { get; set; } = 0;
        public double East2 { get; set; } = 0;
        public double North1 { get; set; } = 0;
        public double North2 { get; set; } = 0;
        public double Elev1 { get; set; } = 0;
        public double Elev2 { get; set; } = 0;

        private string size = "";
        /// <summary>
        /// Setting Size also sets the section lengths: the first number goes to eastLen and the
        /// second to northLen. For example, "700X400" gives eastLen 700 and northLen 400, and
        /// "L3000" gives 3000 for both.
        /// </summary>
        public string Size { get { return size; } set {
                size = value;
                // Drops a leading non-digit type letter, so "W400X700" becomes "400X700". The
                // switch below sees the first character of the original text.
                if(!StringExtensions.Left(size, 1).IsNumeric()) size = size.Right(size.Length - 1);
                string[] aa = StringExtensions.Split2(size, "X");
                // The switch tests the unstripped value, so the "L" case still matches after its
                // letter has been removed from size above.
                switch (StringExtensions.Left(value, 1)) { //L3000
                case "L": eastLen = aa[0].ToDouble(); northLen= aa[0].ToDouble(); break;
                default: eastLen = aa[0].ToDouble(); northLen = aa[1].ToDouble(); break;
                }
            }
        }

        //eastLen and northLen are size of copumn (e.g) W700X700, m_eastLen=700 and m_northLen=700
        private double eastLen = 0; public double EastLen { get { return eastLen; } }
        private double northLen = 0; public double NorthLen { get { return northLen; } }

        /// <summary>
        /// Static and shared by every instance, so changing it remaps all members at once. With
        /// "-X", north goes to negative X and east to negative Z. Otherwise east goes to X and
        /// north to negative Z. Example: East1 10 and North1 20 give X1 -20 and Z1 -10 under "-X",
        /// and X1 10 and Z1 -20 otherwise.
        /// </summary>
        public static string NorthDir = "-X";
        public double X1 { get { if (NorthDir == "-X") return -North1; else return East1; } }
        public double X2 { get { if (NorthDir == "-X") return -North2; else return East2; } }
        /// <summary>
        /// The 9-suffixed values repeat the same mapping and add the Shift_X, Shift_Y or Shift_Z
        /// offset read from CII_COOR_TBL.
        /// </summary>
        public double X91 { get { if (NorthDir == "-X") return -North1 + CII_COOR_TBL.Shift_X; else return East1 + CII_COOR_TBL.Shift_X; } }
        public double X92 { get { if (NorthDir == "-X") return -North2 + CII_COOR_TBL.Shift_X; else return East2 + CII_COOR_TBL.Shift_X; } }
        public double Z1 { get { if (NorthDir == "-X") return -East1; else return -North1; } }
        public double Z2 { get { if (NorthDir == "-X") return -East2; else return -North2; } }
        public double Z91 { get { if (NorthDir == "-X") return -East1 + CII_COOR_TBL.Shift_Z; else return -North1 + CII_COOR_TBL.Shift_Z; } }
        public double Z92 { get { if (NorthDir == "-X") return -East2 + CII_COOR_TBL.Shift_Z; else return -North2 + CII_COOR_TBL.Shift_Z; } }
        /// <summary>
        /// Elevation becomes plotting Y unchanged, whatever NorthDir is.
        /// </summary>
        public double Y1 { get { return Elev1; } }
        public double Y91 { get { return Elev1 + CII_COOR_TBL.Shift_Y; } }
        public double Y2 { get { return Elev2; } }
        public double Y92 { get { return Elev2 + CII_COOR_TBL.Shift_Y; } }
        /// <summary>
        /// Unit vector from end 1 to end 2 in plotting axes. A member whose two ends coincide gives
        /// a zero vector, and normalizing it leaves NaN components.
        /// </summary>
        public Vector3D VDir {
            get {
                Vector3D v = new Vector3D(X2 - X1, Y2 - Y1, Z2 - Z1); v.Normalize(); return v;
            }
        }
        /// <summary>
        /// A member counts as a column when its direction is within about 8 degrees of vertical,
        /// since acos(0.99) is about 8.1 degrees. Example: a rise of 1000 over 100 horizontally
        /// gives Y = 1000/1004.99 = 0.995, which passes. NaN components fail the test.
        /// </summary>
        public bool IsColumn { get { if (DoubleExtensions.Abs(VDir.Y) > 0.99) return true; else return false; } }

        /// <summary>
        /// Returns false when the file is missing, is locked (after a warning box), has an
        /// unsupported extension, or is an xlsx without the HW_ prefix. It also returns false when
        /// reading yields no members. The readers clear strColumns first, so on success the list is
        /// replaced, not appended to. moduleDefineTables may be null, and the CSV reader ignores
        /// it.
        /// </summary>
        public static bool ReadColumnDefineTable(string path_columnTable, List<StrColumn> strColumns, List<ModuleDefineTable> moduleDefineTables)
        {
            if (!File.Exists(path_columnTable)) return false;
            if(MyFunctions.IsFileExistsAndInUsebyOther(path_columnTable))
            {
                System.Windows.MessageBox.Show("Selected file is being used by other program.\rPlease try again after closing it.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning); return false;

            }

            // The file name is uppercased so that the HW_ prefix test ignores case.
            string path_columnUpper = System.IO.Path.GetFileName(path_columnTable).ToUpper();

            switch (Path.GetExtension(path_columnTable).ToUpper())
            {
                case ".CSV":
                    ReadColumnDefineTable_CSV(path_columnTable, strColumns, moduleDefineTables); break;
                case ".XLSX":
                    if (path_columnUpper.StartsWith("HW_"))
                    {
                        ReadColumnDefineTable_XLS_HW(path_columnTable, strColumns, moduleDefineTables); break;
                    }
                    // An xlsx without the prefix returns before any reader runs, so strColumns
                    // keeps its previous contents.
                    return false;
                default: return false;
            }

            if (strColumns.Count == 0) return false; return true;
        }

        /// <summary>
        /// Shows an open dialog seeded from the current path. The ref argument is emptied before
        /// the dialog opens, so a cancel leaves it as "" and returns false.
        /// </summary>
        public static bool GetColumnDataFilePath(ref string path_ColumnTable)
        {
            string path_init = ""; if (path_ColumnTable != "") path_init = Path.GetFileName(path_ColumnTable);
            var dlg = new OpenFileDialog();
            List<string> filterLists = new List<string>();
            filterLists.Add("Structure Table (*.csv)|*.csv");
            // By De Morgan, the spreadsheet filter is added when the current path is empty, when
            // the licensed Company is either of the two listed values, or when the current file
            // name starts with HW_.
            if (!(RalleTro.Tools.MyLicense.Company != Companies.TORLAVEL && path_ColumnTable != "" && RalleTro.Tools.MyLicense.Company!= Companies.WELMEREX) || path_init.StartsWith("HW_"))
            {
                filterLists.Add("ELMEBEX Str. Table (HW_*.xlsx)|*.xlsx");
            }

            dlg.Filter = string.Join("|", filterLists);
            // Index 2 preselects the second filter entry, the spreadsheet one, for HW_ names or
            // for the one Company value named here.
            if (path_init.StartsWith("HW_") || RalleTro.Tools.MyLicense.Company == Companies.TORLAVEL)
            {
                dlg.FilterIndex = 2; // for Excel
            }
            dlg.InitialDirectory = path_ColumnTable.ReturnDefaultFolderifNotExists();

            path_ColumnTable = "";
            if (dlg.ShowDialog() == true)
            {
                path_ColumnTable = dlg.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passing null means spreadsheet reading builds no module boxes and skips the plan sheet,
        /// because both steps check for a non-null list.
        /// </summary>
        public static bool ReadColumnDefineTable(string path_columnTable, List<StrColumn> strColumns)
        {
            return ReadColumnDefineTable(path_columnTable, strColumns, null);  
        }

        /// <summary>
        /// The first line is the header. It sets the field index of each known column, and later
        /// lines are split on plain commas with no quote handling. Both ends of each member share
        /// the same east and north, so only the elevations differ.
        /// </summary>
        public static void ReadColumnDefineTable_CSV(string path_columnTable, List<StrColumn> strColumns, List<ModuleDefineTable> moduleDefineTables)
        {
            strColumns.Clear();
            //--------------------------------------------------
            // Read columns
            // Structural Column Name, size, East (ft), North (ft), Elev1 (ft), Elev2 (ft), East Len. (inch), North Len. (inch), Module
            // CL4001 C,W400x700, 25006.92E, 9828.48N, , , 700, 400, 4A
            // CL4001 C2,W400x700, 25006.92E, 9828.48N, , , 700, 400, 4A
            // CL4001,W400x700, 25012.08E, 9828.48N, , , 700, 400, 4A
            //--------------------------------------------------
            string[] lines = System.IO.File.ReadAllLines(path_columnTable);

            int lineIdx = -1;
            int idx_name = -1;
            int idx_East = -1;
            int idx_North = -1;
            int idx_Elev1 = -1;
            int idx_Elev2 = -1;
            int idx_EastLen = -1;
            int idx_NorthLen = -1;
            int idx_Module = -1;
            // Only the East header's "(FT)" sets the factor of 12. It then scales every coordinate
            // and elevation, but not the length columns used for Size.
            bool isFT = false;// if unit is ft, and dont put "(in)" in the header row of excel, then we can see it unit is inch. That's stupid

            foreach (string line in lines)
            {
                lineIdx++;
                if (lineIdx == 0) // header
                {
                    string[] hs = line.Split(','); // header parts

                    for (int hsi = 0; hsi < hs.Length; hsi++)
                    {
                        // Each header is matched by the part before its first "(" after
                        // uppercasing, so the same name with different unit suffixes lands on the
                        // same case. The length columns accept several spellings. A repeated
                        // header overwrites the earlier index.
                        switch (hs[hsi].ToUpper().Trim().Split2("(").First())
                        {
                            case "NAME": idx_name = hsi; break;
                            case "EAST": idx_East = hsi; if (hs[hsi].ToUpper().Trim().Contains("(FT)")) isFT = true; break;
                            case "NORTH": idx_North = hsi; break;
                            case "ELEV1": idx_Elev1 = hsi; break;
                            case "ELEV2": idx_Elev2 = hsi; break;
                            case "EAST LEN.": case "EASTLEN.": case "EAST_LEN.": case "EAST_LEN": case "EAST LEN": idx_EastLen= hsi; break;
                            case "NORTH LEN.": case "NORTHLEN.": case "NORTH_LEN.": case "NORTH_LEN": case "NORTH LEN": idx_NorthLen = hsi; break;
                            case "MODULE": idx_Module = hsi; break;
                        }
                    }
                }
                else if (lineIdx > 0)
                {
                    string[] nos = line.Split(',');
                    // Module is the only optional column. If any of the other seven headers is
                    // missing, the first data line clears the list and stops.
                    if (
                        idx_name != -1 && idx_East != -1 && idx_North != -1 && idx_Elev1 != -1 && idx_Elev2 != -1 && idx_EastLen != -1 && idx_NorthLen != -1)
                    {
                        // Direction letters are stripped, and W or S makes the value negative, so
                        // "25006.92E" reads as 25006.92. With feet, that becomes 300083.04.
                        string str_east = (nos[idx_East].Contains("W") ? "-" : "") + nos[idx_East].Replace("E", "").Replace("W", "").Trim();
                        string str_north = (nos[idx_North].Contains("S") ? "-" : "") + nos[idx_North].Replace("N", "").Replace("S", "").Trim();
                        // A trailing "U" on an elevation is dropped, so "120U" reads as 120.
                        string str_elev1 = nos[idx_Elev1].Replace("U", "");
                        string str_elev2 = nos[idx_Elev2].Replace("U", "");
                        // The size is built from the length columns in east-then-north order, such
                        // as "700X400"; the table's own size text is not read here. The Size
                        // setter then splits this into eastLen and northLen.
                        string str_size = nos[idx_EastLen] + "X" + nos[idx_NorthLen];

                        // Rows with any non-numeric coordinate or elevation are skipped without
                        // stopping the read.
                        if (str_east.IsNumeric() && str_north.IsNumeric() && str_elev1.IsNumeric() && str_elev2.IsNumeric())
                        {
                            strColumns.Add(new StrColumn {
                                Name = nos[idx_name],
                                East1 = str_east.ToDouble() * (isFT?12:1),
                                North1 = str_north.ToDouble() * (isFT ? 12 : 1),
                                Elev1 = str_elev1.ToDouble() * (isFT ? 12 : 1),
                                East2 = str_east.ToDouble() * (isFT ? 12 : 1),
                                North2 = str_north.ToDouble() * (isFT ? 12 : 1),
                                Elev2 = str_elev2.ToDouble() * (isFT ? 12 : 1),
                                Size = str_size
                            });

                            // Last() is the member just added, so the module is attached to the
                            // row it came from.
                            if (idx_Module != -1) strColumns.Last().Module = nos[idx_Module];// add module information if there is in column table
                        }
                        
                    }
                    else
                    {
                        // Clearing here empties the result, so ReadColumnDefineTable reports false
                        // for a table with incomplete headers.
                        strColumns.Clear(); break;
                    }
                }
            }
        }

        /// <summary>
        /// The package is opened read-only. A workbook with one sheet uses that sheet; otherwise it
        /// must have a sheet named "Steels", or the method returns with an empty list.
        /// </summary>
        public static void ReadColumnDefineTable_XLS_HW(string path_columnTable, List<StrColumn> strColumns, List<ModuleDefineTable> moduleDefineTables)
        {
            strColumns.Clear();
            //------------------------------------------------------------------------------
            // check header
            // SITE, ZONE, STRU, SCTN NAME, TYPE, SPREF, SIZE, FROM X, FROM Y, FROM Z, TO X, TO Y, TO Z, LENGTH
            //------------------------------------------------------------------------------
            // C1,W12X65,12376,2032,-16294,12376,2032,-16096,Column,COMP1,W
            // C10,W12X65,6388,-11015,-4498,6388,-11015,-4840,Column,COMP1,W
            // C100,W12X65,-24364,7227,-16364,-24364,7227,-16196,Column,COMP1,W
            // C1001,W12X65,-12376,2032,-16294,-12376,2032,-16096,Column,COMP1,W

            // HW Structural Table using xlsx. steel data
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path_columnTable, false))// so we can read only regardless of whether document is opend
            {
                WorkbookPart workbookPart = document.WorkbookPart;
                SharedStringTablePart sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().First();
                SharedStringTable sst = sstpart.SharedStringTable;


                WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();
                Worksheet worksheet = null;
                // With one sheet, the first worksheet part is the only one, so its name does not
                // matter.
                if (workbookPart.Workbook.Sheets.Count() == 1) worksheet = worksheetPart.Worksheet;
                else
                {
                    string relationship = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Steels"))?.Id;
                    if (relationship != null)
                    {
                        worksheet = ((WorksheetPart)workbookPart.GetPartById(relationship)).Worksheet;
                    }
                }
                if (worksheet == null) return;
                ReadSteelData(workbookPart, worksheet, strColumns);
                // Module boxes are rebuilt from the members just read. Plan elevations are added
                // only after that step, because it clears moduleDefineTables, which would discard
                // any earlier additions.
                Create_ModuleDefintTablesPerColumns(moduleDefineTables, strColumns);
                if (moduleDefineTables != null)
                {
                    sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().First();
                    sst = sstpart.SharedStringTable;


                    worksheetPart = workbookPart.WorksheetParts.First();
                    // Without a "Plans" sheet, the module boxes keep their extents and get no
                    // extra elevations.
                    string relationship = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Plans"))?.Id;
                    if (relationship != null)
                    {
                        worksheet = ((WorksheetPart)workbookPart.GetPartById(relationship)).Worksheet;
                        ReadPlanData(workbookPart, worksheet, moduleDefineTables);
                    }
                }  
            }
        }

        /// <summary>
        /// Works in two passes. First, every cell's text goes into a string grid: rows in sheet
        /// order, columns placed by cell reference. Second, row 0 is read as the header and each
        /// later row as one member. Data types other than shared string, boolean and string leave
        /// their cell as "".
        /// </summary>
        private static void ReadSteelData(WorkbookPart workbookPart, Worksheet sheet, List<StrColumn> strColumns)
        {
            IEnumerable<Cell> cellGroup = sheet.Descendants<Cell>();
            IEnumerable<Row> rowGroup = sheet.Descendants<Row>();

            int idx_row_steelName = -1;
            int idx_row_Module = -1;
            int idx_row_Size = -1;
            int idx_row_east1 = -1;
            int idx_row_north1 = -1;
            int idx_row_Elev1 = -1;
            int idx_row_east2 = -1;
            int idx_row_north2 = -1;
            int idx_row_Elev2 = -1;
            // The grid width is the widest column reached in any row.
            string[,] value = new string[rowGroup.Count(), GridWidth(rowGroup)];
            // Rows are counted by their position in the sheet, not by their row number, so a row
            // missing from the file leaves no gap in the grid.
            int row_idx = -1;
            int col_idx = -1;
            SharedStringTablePart stringTablePart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            foreach (Row r in rowGroup)
            {
                row_idx++;
                // Each row starts as "" so cells absent from the file read as empty, not null, in
                // the string tests below.
                for (int k = 0; k < value.GetLength(1); k++) value[row_idx, k] = "";
                foreach (Cell c in r.Elements<Cell>())
                {
                    // Columns follow the cell reference, so an omitted empty cell leaves its
                    // column empty.
                    col_idx = ColumnIndexOf(c, col_idx);
                    if (c.DataType != null) // Text type cell
                    {
                        if (c.DataType.Value == CellValues.SharedString)
                        {
                            if (stringTablePart != null)
                            {
                                // A shared-string cell holds an index into the workbook's string
                                // table, and ElementAt walks to that entry.
                                value[row_idx, col_idx] = stringTablePart.SharedStringTable.ElementAt(c.CellValue.Text.ToInt32()).InnerText;
                            }
                        }
                        else if (c.DataType.Value == CellValues.Boolean)
                        {
                            switch (c.CellValue.Text)
                            {
                                // Boolean cells store "0" or "1"; "0" gives FALSE and any other
                                // text gives TRUE.
                                case "0": value[row_idx, col_idx] = "FALSE"; break;
                                default: value[row_idx, col_idx] = "TRUE"; break;
                            }
                        }
                        else if (c.DataType.Value == CellValues.String)
                        {
                            value[row_idx, col_idx] = c.CellValue.InnerText;
                        }
                    }
                    else // Value type cell
                    {
                        // Number cells keep their raw stored text, and a cell with no value
                        // becomes "".
                        value[row_idx, col_idx] = c.CellValue?.InnerText ?? "";
                    }
                }
                // Resetting lets a cell without a reference in the next row fall back to column 0.
                col_idx = -1;
            }

            for (int row_i = 0; row_i < value.GetLength(0); row_i++)
            {
                if (row_i == 0) // Header row
                {
                    for (int col_i = 0; col_i < value.GetLength(1); col_i++)
                    {
                        // Headers must match exactly, with case and spacing as written. FROM and
                        // TO become end 1 and end 2, with X as east, Y as north and Z as
                        // elevation. The listed headers that set nothing are accepted and ignored.
                        switch (value[row_i, col_i])
                        {
                            case "SITE": break;
                            case "ZONE": idx_row_Module = col_i; break;
                            case "STRU": idx_row_steelName = col_i; break;
                            case "SCTN NAME": break;
                            case "TYPE": break;
                            case "SPREF": break;
                            case "SIZE": idx_row_Size = col_i; break;
                            case "FROM X": idx_row_east1 = col_i; break;
                            case "FROM Y": idx_row_north1 = col_i; break;
                            case "FROM Z": idx_row_Elev1 = col_i; break;
                            case "TO X": idx_row_east2 = col_i; break;
                            case "TO Y": idx_row_north2 = col_i; break;
                            case "TO Z": idx_row_Elev2 = col_i; break;
                            case "LENGTH": break;

                        }
                    }
                }
                else if (row_i > 0)
                {
                    // ZONE (module) is not required here; without it members get no module.
                    if (
                        idx_row_steelName != -1 &&
                        idx_row_Size != -1 &&
                        idx_row_east1 != -1 &&
                        idx_row_north1 != -1 &&
                        idx_row_Elev1 != -1 &&
                        idx_row_east2 != -1 &&
                        idx_row_north2 != -1 &&
                        idx_row_Elev2 != -1)
                    {
                        // An "=" in the name is removed, and a "mm" suffix on coordinates is
                        // removed, so "12376mm" reads as 12376. No unit scaling is applied.
                        string strName = value[row_i, idx_row_steelName].Replace("=", "");
                        string strModule = idx_row_Module != -1 ? value[row_i, idx_row_Module] : "";
                        string strEast1 = value[row_i, idx_row_east1].Replace("mm", "");
                        string strNorth1 = value[row_i, idx_row_north1].Replace("mm", "");
                        string strElev1 = value[row_i, idx_row_Elev1].Replace("mm", "");
                        string strEast2 = value[row_i, idx_row_east2].Replace("mm", "");
                        string strNorth2 = value[row_i, idx_row_north2].Replace("mm", "");
                        string strElev2 = value[row_i, idx_row_Elev2].Replace("mm", "");

                        double size_east = 0;
                        double size_north = 0;
                        string strSize = value[row_i, idx_row_Size].ToUpper();
                        // Rows with any non-numeric end coordinate are skipped. The rest are
                        // stored with FROM values as end 1 and TO values as end 2.
                        if (strEast1.IsNumeric() && strNorth1.IsNumeric() && strElev1.IsNumeric() && strEast2.IsNumeric() && strNorth2.IsNumeric() && strElev2.IsNumeric())
                        {
                            double east1 = (strEast1).ToDouble();
                            double north1 = (strNorth1).ToDouble();
                            double elev1 = (strElev1).ToDouble();
                            double east2 = (strEast2).ToDouble();
                            double north2 = (strNorth2).ToDouble();
                            double elev2 = (strElev2).ToDouble();
                            Vector3D v = new Vector3D(east2 - east1, north2 - north1, elev2 - elev1); v.Normalize();

                            strColumns.Add(new StrColumn { Name = strName, East1 = east1, North1 = north1, Elev1 = elev1, East2 = east2, North2 = north2, Elev2 = elev2, Module = strModule });
                        }
                    }
                    else
                    {
                        // Any missing required header empties the list at the first data row and
                        // stops the read.
                        strColumns.Clear(); break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the letters of a reference such as "AB12" from base 26, then makes the result
        /// zero-based. A gives 1, then B gives 1*26+2 = 28, so column 27. "C5" gives 2. A missing
        /// reference or one with no leading letters gives prev + 1.
        /// </summary>
        private static int ColumnIndexOf(Cell c, int prev)
        {
            string reference = c.CellReference?.Value;
            if (string.IsNullOrEmpty(reference)) return prev + 1;
            int idx = 0;
            foreach (char ch in reference.ToUpperInvariant())
            {
                if (ch < 'A' || ch > 'Z') break;
                idx = idx * 26 + (ch - 'A' + 1);
            }
            return idx > 0 ? idx - 1 : prev + 1;
        }

        /// <summary>
        /// The grid width is the highest column index plus one, using the same fallback. Cells A1
        /// and D1 give 4, and a sheet with no cells gives 0.
        /// </summary>
        private static int GridWidth(IEnumerable<Row> rows)
        {
            int width = 0;
            foreach (Row r in rows)
            {
                int idx = -1;
                foreach (Cell c in r.Elements<Cell>()) { idx = ColumnIndexOf(c, idx); width = Math.Max(width, idx + 1); }
            }
            return width;
        }

        /// <summary>
        /// Reads module elevations from the plan sheet. Column 0 of each row after the header names
        /// a module, and column 1 holds an elevation. A numeric elevation is added to the ELs of
        /// the first box with exactly that name, and rows naming no box are passed over.
        /// </summary>
        private static void ReadPlanData(WorkbookPart workbookPart, Worksheet sheet, List<ModuleDefineTable> moduleDefineTables)
        {
            IEnumerable<Cell> cellGroup = sheet.Descendants<Cell>();
            IEnumerable<Row> rowGroup = sheet.Descendants<Row>();

            // The grid width here is the cell count of the first row, and cells are placed by
            // their order within the row, not by reference.
            string[,] value = new string[rowGroup.Count(), rowGroup.First().Elements<Cell>().Count()];
            int row_idx = -1;
            int col_idx = -1;
            SharedStringTablePart stringTablePart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            foreach (Row r in rowGroup)
            {
                row_idx++;
                foreach (Cell c in r.Elements<Cell>())
                {
                    col_idx++;
                    if (c.DataType != null) // Text type cell
                    {
                        if (c.DataType.Value == CellValues.SharedString)
                        {
                            if (stringTablePart != null)
                            {
                                value[row_idx, col_idx] = stringTablePart.SharedStringTable.ElementAt(c.CellValue.Text.ToInt32()).InnerText;
                            }
                        }
                        else if (c.DataType.Value == CellValues.Boolean)
                        {
                            switch (c.CellValue.Text)
                            {
                                case "0": value[row_idx, col_idx] = "FALSE"; break;
                                default: value[row_idx, col_idx] = "TRUE"; break;
                            }
                        }
                    }
                    else // Value type cell
                    {
                        value[row_idx, col_idx] = c.CellValue.InnerText;
                    }
                }

                col_idx = -1;
            }

            for (int row_i = 1; row_i < value.GetLength(0); row_i++)
            {
                string strMODULE = value[row_i, 0];
                if(moduleDefineTables !=null)
                {
                    var rs = moduleDefineTables.Where(r => r.Name == strMODULE);
                    var moduleDefineTable = rs.FirstOrDefault();
                    if (moduleDefineTable != null)
                    { 
                        string el = value[row_i, 1];
                        if(el.IsNumeric())
                            moduleDefineTable.ELs.Add(el.Val());
                    }
                }
               
            }
        }

        /// <summary>
        /// Works only when tables are given and some member has a module. The list is then cleared
        /// and one box is built per distinct module label, so members with an empty label share a
        /// box named "". Each box spans the minimum to maximum east and north over both ends. EL1
        /// is the larger of the smallest Elev1 and the smallest Elev2, and EL2 is the largest
        /// elevation plus dZ. Example: columns from 0 to 6000 give EL1 6000 and EL2 9500 in mm.
        /// </summary>
        public static bool Create_ModuleDefintTablesPerColumns(List<ModuleDefineTable> moduleDefineTables, List<StrColumn> strColumns)
        {
            if (moduleDefineTables != null && strColumns.Where(r => !string.IsNullOrEmpty(r.Module)).Count() > 0)
            {
                // Spacing constants depend on the length unit: for mm, len1 13000, dXY 500 and dZ
                // 3500; for other units, 510, 20 and 140.
                int len1 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 13000 : 510;
                int dXY = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 500 : 20;
                int dZ = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 3500 : 140;
                // The list is cleared only in this branch, so when no member has a module, the
                // existing tables are left unchanged.
                moduleDefineTables.Clear();

                foreach (string modName in strColumns.Select(r => r.Module).Distinct())
                {
                    var strColumnsPerModLevel = strColumns.Where(r => r.Module == modName);

                    if (strColumnsPerModLevel.Count() > 0)
                    {
                        moduleDefineTables.Add(new ModuleDefineTable(PlotTools.NorthDir)
                        {
                            Name = modName,
                            East1 = (Math.Min(strColumnsPerModLevel.Min(r => r.East1), strColumnsPerModLevel.Min(r => r.East2))).ToInt32(),
                            East2 = (Math.Max(strColumnsPerModLevel.Max(r => r.East1), strColumnsPerModLevel.Max(r => r.East2))).ToInt32(),
                            North1 = (Math.Min(strColumnsPerModLevel.Min(r => r.North1), strColumnsPerModLevel.Min(r => r.North2))).ToInt32(),
                            North2 = (Math.Max(strColumnsPerModLevel.Max(r => r.North1), strColumnsPerModLevel.Max(r => r.North2))).ToInt32(),
                            EL1 = ((Math.Max(strColumnsPerModLevel.Min(r => r.Elev1), strColumnsPerModLevel.Min(r => r.Elev2)))).ToInt32(),
                            EL2 = (Math.Max(strColumnsPerModLevel.Max(r => r.Elev1), strColumnsPerModLevel.Max(r => r.Elev2))).ToInt32() + dZ,
                        });

                        // Which plan axis gets the wider dZ padding and which gets dXY depends on
                        // NorthDir together with the box's MainDir.
                        if (PlotTools.NorthDir == "-X")
                        {
                            if (moduleDefineTables.Last().MainDir == "X")
                            {
                                moduleDefineTables.Last().North1 -= dZ; moduleDefineTables.Last().North2 += dZ;
                                moduleDefineTables.Last().East1 -= dXY; moduleDefineTables.Last().East2 += dXY;
                            }
                            else
                            {
                                moduleDefineTables.Last().North1 -= dXY; moduleDefineTables.Last().North2 += dXY;
                                moduleDefineTables.Last().East1 -= dZ; moduleDefineTables.Last().East2 += dZ;
                            }
                        }
                        else
                        {
                            if (moduleDefineTables.Last().MainDir == "Z")
                            {
                                moduleDefineTables.Last().North1 -= dZ; moduleDefineTables.Last().North2 += dZ;
                                moduleDefineTables.Last().East1 -= dXY; moduleDefineTables.Last().East2 += dXY;
                            }
                            else
                            {
                                moduleDefineTables.Last().North1 -= dXY; moduleDefineTables.Last().North2 += dXY;
                                moduleDefineTables.Last().East1 -= dZ; moduleDefineTables.Last().East2 += dZ;
                            }
                        }
                    }
                }

                //----------------------------------------
                // Adjust 'East2' between nearby X Dir Module defines
                //----------------------------------------
                bool isAdjust_AmongModules = false;
                // Repeatedly takes the first pair of east-elongated boxes where the second starts
                // east of the first's end and MyFunctions.Dis between those ends is below len1.
                // The shared boundary is moved to their midpoint, and both boxes are widened north
                // and south by dXY. Example: East2 10000 and East1 14000 give a boundary of 12000.
                // Afterwards the pair no longer satisfies r2.East1 > r1.East2.
                do
                {
                    isAdjust_AmongModules = false;
                    var Rs_A = (from r1 in moduleDefineTables
                                where (r1.East2 - r1.East1 > r1.North2 - r1.North1)
                                from r2 in moduleDefineTables
                                where (r2.East2 - r2.East1 > r2.North2 - r2.North1)
                                where r2.East1 > r1.East2
                                where MyFunctions.Dis(r1.East2, r1.North1, 0, r2.East1, r2.North1, 0) < len1
                                select new { modName1 = r1.Name, modName2 = r2.Name, NewEast = (.5 * (r1.East2 + r2.East1)).ToInt32() }).FirstOrDefault();
                    if (Rs_A != null)
                    {
                        isAdjust_AmongModules = true;
                        var rs = moduleDefineTables.First(r => r.Name == Rs_A.modName1);
                        rs.East2 = Rs_A.NewEast;
                        rs.North1 -= dXY; rs.North2 += dXY;

                        var rs1 = moduleDefineTables.First(r => r.Name == Rs_A.modName2);
                        rs1.East1 = Rs_A.NewEast;
                        rs1.North1 -= dXY; rs1.North2 += dXY;
                    }
                } while (isAdjust_AmongModules);

                //----------------------------------------
                // Adjust 'North2' between nearby Z Dir Module defines
                //----------------------------------------
                do
                {
                    isAdjust_AmongModules = false;
                    // Does the same for north-elongated boxes. It measures from (East1, North2) of
                    // the first box to (East1, North1) of the second, meets at the north midpoint,
                    // and widens east and west by dXY.
                    var Rs_A = (from r1 in moduleDefineTables
                                where (r1.North2 - r1.North1 > r1.East2 - r1.East1)
                                from r2 in moduleDefineTables
                                where (r2.North2 - r2.North1 > r2.East2 - r2.East1)
                                where r2.North1 > r1.North2
                                where MyFunctions.Dis(r1.East1, r1.North2, 0, r2.East1, r2.North1, 0) < len1
                                select new { modName1 = r1.Name, modName2 = r2.Name, NewNorth = (.5 * (r1.North2 + r2.North1)).ToInt32() }).FirstOrDefault();
                    if (Rs_A != null)
                    {
                        isAdjust_AmongModules = true;
                        var rs = moduleDefineTables.First(r => r.Name == Rs_A.modName1);
                        rs.North2 = Rs_A.NewNorth;
                        rs.East1 -= dXY; rs.East2 += dXY;

                        var rs1 = moduleDefineTables.First(r => r.Name == Rs_A.modName2);
                        rs1.North1 = Rs_A.NewNorth;
                        rs1.East1 -= dXY; rs1.East2 += dXY;
                    }
                } while (isAdjust_AmongModules);

                if (moduleDefineTables.Count > 0) return true; else return false;
            }

            // With no tables or no module labels, success means only that some members exist.
            if (strColumns.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Fills a 10-column grid: one header row, then one row per member sorted by Name. There is
        /// always at least one data row, so an empty list still yields a valid two-row sheet.
        /// </summary>
        private static void FillDataforStrColumnsToExcel(List<StrColumn> strColumns, out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths)
        {
            int rows = Math.Max(2, strColumns.Distinct().Count() + 1);
            int cols = 10;
            load_data = new string[rows, cols];
            cell_format = new MyCellFormat[rows, cols];
            colWidths = new double[cols];

            load_data[0, 0] = "No"; cell_format[0, 0] = MyCellFormat.StringDefault_Center_Bor_WhiteBackground;
            load_data[0, 1] = "Structural Column Name"; cell_format[0, 1] = MyCellFormat.StringDefault_Bold_Bor_WhiteBackground;
            load_data[0, 2] = "Size"; cell_format[0, 2] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 3] = "Cooridinate-East1"; cell_format[0, 3] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 4] = "Cooridinate-North1"; cell_format[0, 4] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 5] = "Cooridinate-Elevation1"; cell_format[0, 5] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 6] = "Cooridinate-East2"; cell_format[0, 6] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 7] = "Cooridinate-North2"; cell_format[0, 7] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 8] = "Cooridinate-Elevation2"; cell_format[0, 8] = MyCellFormat.NumberDefault_Bor_WhiteBackground;
            load_data[0, 9] = "Module Name (Optional)"; cell_format[0, 9] = MyCellFormat.NumberDefault_Bor_WhiteBackground;

            int row_idx = -1;

            var items = from r in strColumns orderby r.Name select r;
            foreach (StrColumn i in items)
            {
                row_idx++;

                // row_idx + 1 skips the header row, and the number in column 0 runs from 1 in name
                // order.
                load_data[row_idx + 1, 0] = (row_idx + 1).ToString(); cell_format[row_idx + 1, 0] = MyCellFormat.NumberInt_Bor_WhiteBackground;
                load_data[row_idx + 1, 1] = i.Name; cell_format[row_idx + 1, 1] = MyCellFormat.StringDefault_Bor_WhiteBackground;
                load_data[row_idx + 1, 2] = i.Size; cell_format[row_idx + 1, 2] = MyCellFormat.StringDefault_Bor_WhiteBackground;
                load_data[row_idx + 1, 3] = i.East1.ToString(); cell_format[row_idx + 1, 3] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
                load_data[row_idx + 1, 4] = i.North1.ToString(); cell_format[row_idx + 1, 4] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
                load_data[row_idx + 1, 5] = i.Elev1.ToString(); cell_format[row_idx + 1, 5] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
                load_data[row_idx + 1, 6] = i.East2.ToString(); cell_format[row_idx + 1, 6] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
                load_data[row_idx + 1, 7] = i.North2.ToString(); cell_format[row_idx + 1, 7] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
                load_data[row_idx + 1, 8] = i.Elev2.ToString(); cell_format[row_idx + 1, 8] = MyCellFormat.NumberDouble2_Bor_WhiteBackground;
            }
            // Only the first nine widths are set; column 9 keeps its default of 0.
            colWidths[0] = 8;
            colWidths[1] = 2 * 8; colWidths[2] = 2 * 8; colWidths[3] = 2 * 8; colWidths[4] = 2 * 8; colWidths[5] = 2 * 8; colWidths[6] = 2 * 8; colWidths[7] = 2 * 8; colWidths[8] = 2 * 8;
        }

        /// <summary>
        /// MyExcel takes the path by ref and writes one sheet named "Main", and the file is closed
        /// before any attempt to open it.
        /// </summary>
        public static void ExportExcel(string path_file, List<StrColumn> strColumns, bool isOpenFile = false)
        {
            int worksheet_idx = 0;
            int startRowIndex = 0;
            int startColIndex = 0;
            int sheetRow = 0;
            MyExcel myExcel = new MyExcel(ref path_file);
            if (myExcel.IsExcelCreated)
            {
                string[,] load_data;
                MyCellFormat[,] cell_format;
                double[] colWidths;
                FillDataforStrColumnsToExcel(strColumns, out load_data, out cell_format, out colWidths);
                myExcel.AddWorkSheet("Main", load_data, cell_format, colWidths);
                myExcel.Close();

                // The file is already written at this point. Checking the Excel ProgID decides
                // only whether a message box is shown or, when isOpenFile is set, whether the file
                // is opened through the shell.
                Type officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    MessageBox.Show("Excel NOT Installed", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    if (isOpenFile) System.Diagnostics.Process.Start(path_file);
                }
            }
            else
            {
                MessageBox.Show("Unexpected error in creating Excel file.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
