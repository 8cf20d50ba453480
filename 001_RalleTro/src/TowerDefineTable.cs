/*
 * Holds each tower's plan position, elevations, diameter and envelope width, and moves the set of
 * towers to and from an Excel workbook. Export builds a "Main" sheet of towers and a "Diameter"
 * sheet of diameter entries as two-dimensional text and format arrays, and MyExcel writes them.
 * Import reads the same two sheets with the OpenXml SDK, builds the towers first and then attaches
 * diameter entries to them by tower name. It then adds default entries at ground level, at the
 * datum and at the top of each tower where none exists. The computed properties turn north/east
 * coordinates into an X/Y/Z box around each tower, with Y as elevation.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SPDFViewer
{
    /// <summary>
    /// One tower record. Set values come from the constructor or the importer, and everything else
    /// is computed from them on each read.
    /// </summary>
    public class TowerDefineTable
    {
        /// <summary>
        /// Name is the key ImportExcel uses to match diameter rows to this tower, so it must match
        /// the Diameter sheet text exactly.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Top elevation is the datum plus the height, e.g. datum 100 and height 30 give 130.
        /// </summary>
        public double EL_Top { get { return this.EL_Datum + this.Height; } }
        /// <summary>
        /// When NorthDir is "-X", north maps onto negative X. Otherwise east becomes X, e.g. North
        /// 10, East 5 gives X = -10 under "-X" and X = 5 otherwise.
        /// </summary>
        public double X { get { if (this.NorthDir == "-X") return -this.North; else return this.East; } }
        /// <summary>
        /// Pairs with X: under "-X" east maps to negative Z, otherwise north does, so North 10,
        /// East 5 gives Z = -5 or Z = -10.
        /// </summary>
        public double Z { get { if (this.NorthDir == "-X") return -this.East; else return -this.North; } }
        /// <summary>
        /// X1/X2 and Z1/Z2 bound a square of side EnvelopeWidth centred on the tower, e.g. X = -10
        /// with width 4 gives -12 to -8.
        /// </summary>
        public double X1 { get { return this.X - 0.5 * this.EnvelopeWidth; } }
        public double X2 { get { return this.X + 0.5 * this.EnvelopeWidth; } }
        /// <summary>
        /// The box runs upward from ground level, so Y is elevation here.
        /// </summary>
        public double Y1 { get { return this.EL_Ground; } }
        /// <summary>
        /// The upper bound reaches one envelope width above the top, e.g. datum 100, height 30,
        /// width 4 gives 134.
        /// </summary>
        public double Y2 { get { return this.EL_Top + this.EnvelopeWidth; } }
        public double Z1 { get { return this.Z - 0.5 * this.EnvelopeWidth; } }
        public double Z2 { get { return this.Z + 0.5 * this.EnvelopeWidth; } }
        /// <summary>
        /// Same centred half-width bounds, but in the original east/north frame rather than in X/Z.
        /// </summary>
        public double East1 { get { return this.East - 0.5 * this.EnvelopeWidth; } }
        public double East2 { get { return this.East + 0.5 * this.EnvelopeWidth; } }
        public double North1 { get { return this.North - 0.5 * this.EnvelopeWidth; } }
        public double North2 { get { return this.North + 0.5 * this.EnvelopeWidth; } }

        /// <summary>
        /// The six "9" bounds add the static Shift_X/Shift_Y/Shift_Z of CII_COOR_TBL to the box
        /// bounds. Any change to those shifts moves every tower at once.
        /// </summary>
        public double X9_1 => CII_COOR_TBL.Shift_X + this.X1;
        public double X9_2 => CII_COOR_TBL.Shift_X + this.X2;
        public double Y9_1 => CII_COOR_TBL.Shift_Y + this.Y1;
        public double Y9_2 => CII_COOR_TBL.Shift_Y + this.Y2;
        public double Z9_1 => CII_COOR_TBL.Shift_Z + this.Z1;
        public double Z9_2 => CII_COOR_TBL.Shift_Z + this.Z2;
        /// <summary>
        /// Defaults to "-X". Any other text selects the east-to-X mapping in X and Z.
        /// </summary>
        public string NorthDir { get; set; } = "-X";
        public double North { get; set; } = 0;
        public double East { get; set; } = 0;
        public double EL_Ground { get; set; } = 0;
        public double EL_Datum { get; set; } = 0;
        public double Height { get; set; } = 0;
        public double Diameter { get; set; } = 0;
        public double EnvelopeWidth { get; set; } = 0;
        /// <summary>
        /// Diameter entries for this tower, each with EL, DIA and THK. The Diameter sheet heads EL
        /// as measured from the datum. Entries are kept in insertion order, and the export sorts
        /// them by EL.
        /// </summary>
        public List<TOWER_DIA_TBL> TOWER_DIA_TBLs = new List<TOWER_DIA_TBL>();

        /// <summary>
        /// Takes north before east. FillDataforTowersFromExcel passes its values in that same
        /// order.
        /// </summary>
        public TowerDefineTable(string name, string northDir, double north, double east, double eL_Ground, double eL_Datum, double height, double diameter, double evelopwidth)
        {
            Name = name;
            NorthDir = northDir;
            North = north;
            East = east;
            EL_Ground = eL_Ground;
            EL_Datum = eL_Datum;
            Height = height;
            Diameter = diameter;
            EnvelopeWidth = evelopwidth;
        }

        /// <summary>
        /// Writes the two sheets in a fixed order, then closes the workbook before anything tries
        /// to open it. The file is produced whether or not Excel is installed, and isOpenFile only
        /// matters when Excel's ProgID is registered.
        /// </summary>
        public static void ExportExcel(string path_file, List<TowerDefineTable> towerDefineTables, bool isOpenFile = false)
        {
            int lvCount_Col = 0;
            int lvCount_Row = 0;
            int i = 0;
            int j = 0;

            // IsExcelCreated gates all writing. If it is false, only the error message below is
            // shown.
            var lvMyExcel = new MyExcel(ref path_file);
            if (lvMyExcel.IsExcelCreated)
            {
                string[,] load_data = null;
                MyCellFormat[,] cell_format = null;
                double[] colWidths = null;
                // Each Fill method replaces all three out arrays, so the same variables are reused
                // for the second sheet.
                FillDataforTowersToExcel(towerDefineTables, out load_data, out cell_format, out colWidths);
                lvMyExcel.AddWorkSheet("Main", load_data, cell_format, colWidths);

                FillDataforDiametersToExcel(towerDefineTables, out load_data, out cell_format, out colWidths);
                lvMyExcel.AddWorkSheet("Diameter", load_data, cell_format, colWidths);

                lvMyExcel.Close();

                // A null type from the "Excel.Application" ProgID is taken as Excel being absent,
                // so the file is then left unopened.
                Type lvType = Type.GetTypeFromProgID("Excel.Application");
                if (lvType == null)
                {
                    System.Windows.MessageBox.Show("Excel NOT Installed", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
                else
                {
                    if (isOpenFile)
                    {
                        // Starting the file path hands it to the shell, which opens the workbook
                        // in the program tied to its extension.
                        System.Diagnostics.Process.Start(path_file);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Unexpected error in creating Excel file.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Builds the "Main" sheet. The first array index is the record slot, with 0 the header,
        /// and the second is the field, with nine fields in all. ImportExcel reads these same
        /// header texts back.
        /// </summary>
        public static void FillDataforTowersToExcel(List<TowerDefineTable> towerDefineTables,
                            out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths)
        {
            // One slot for the header plus one per distinct instance in the list, with at least 2.
            // An empty list gives 2: the header and one blank slot. Three towers give 4.
            int lvCount_Col = Math.Max(2, towerDefineTables.Distinct().Count() + 1);
            // Nine fields. This count also sizes colWidths, one width per field.
            int lvCount_Row = 9;

            load_data = new string[lvCount_Col, lvCount_Row];
            cell_format = new MyCellFormat[lvCount_Col, lvCount_Row];
            colWidths = new double[lvCount_Row];

            load_data[0, 0] = "No";
            cell_format[0, 0] = MyCellFormat.String_Left_YesBorder;

            load_data[0, 1] = "Tower Name";
            cell_format[0, 1] = MyCellFormat.String_Center_YesBorder_Grey;

            // Headers carry the length unit in brackets. The importer cuts the text at "[" so the
            // unit does not affect matching.
            load_data[0, 2] = string.Format("East Coordinate [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 2] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 3] = string.Format("North Coordinate [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 3] = MyCellFormat.Number_0Decimal_YesBorder;

            // The "(Global)" part is cut off on import at "(", leaving "GROUND EL." as the matched
            // key.
            load_data[0, 4] = string.Format("Ground El. (Global) [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 4] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 5] = string.Format("Datum El. (Global) [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 5] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 6] = string.Format("Tower Height [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 6] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 7] = string.Format("Tower Diameter [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 7] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 8] = string.Format("Envelope Width [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 8] = MyCellFormat.Number_0Decimal_YesBorder;


            // The counter starts at -1 so the first tower lands in slot 1, below the header, and
            // is numbered 1.
            int i = -1;
            // Towers are written in name order, so the numbers in the "No" column follow that
            // sort, not the list order.
            foreach (var oneTowerDefineTable in towerDefineTables.OrderBy(r => r.Name))
            {
                i += 1;

                load_data[i + 1, 0] = (i + 1).ToString();
                cell_format[i + 1, 0] = MyCellFormat.Number_0Decimal_YesBorder_YesComma;

                load_data[i + 1, 1] = oneTowerDefineTable.Name;
                cell_format[i + 1, 1] = MyCellFormat.String_Left_YesBorder;

                // Values go out through plain ToString, so the text follows the current culture's
                // number format.
                load_data[i + 1, 2] = oneTowerDefineTable.East.ToString();
                cell_format[i + 1, 2] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 3] = oneTowerDefineTable.North.ToString();
                cell_format[i + 1, 3] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 4] = oneTowerDefineTable.EL_Ground.ToString();
                cell_format[i + 1, 4] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 5] = oneTowerDefineTable.EL_Datum.ToString();
                cell_format[i + 1, 5] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 6] = oneTowerDefineTable.Height.ToString();
                cell_format[i + 1, 6] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 7] = oneTowerDefineTable.Diameter.ToString();
                cell_format[i + 1, 7] = MyCellFormat.Number_3Decimal_YesBorder;

                load_data[i + 1, 8] = oneTowerDefineTable.EnvelopeWidth.ToString();
                cell_format[i + 1, 8] = MyCellFormat.Number_3Decimal_YesBorder;

            }

            // Widths are indexed by field, matching the second array index used above.
            colWidths[0] = 8;
            colWidths[1] = 16;
            colWidths[2] = 24;
            colWidths[3] = 24;
            colWidths[4] = 24;
            colWidths[5] = 24;
            colWidths[6] = 16;
            colWidths[7] = 16;
            colWidths[8] = 16;
        }

        /// <summary>
        /// Builds the "Diameter" sheet with one line per diameter entry and four fields, grouped by
        /// tower in list order and sorted by EL within each tower.
        /// </summary>
        public static void FillDataforDiametersToExcel(List<TowerDefineTable> towerDefineTables,
            out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths)
        {
            // Starts at 1 for the header and adds every entry of every tower, e.g. towers with 2
            // and 3 entries give 6.
            int lvCount_Col = 1;
            int lvCount_Row = 4;

            foreach (var oneTowerDefineTable in towerDefineTables.Where(r => r.TOWER_DIA_TBLs.Count() > 0))
            {
                lvCount_Col += oneTowerDefineTable.TOWER_DIA_TBLs.Count();
            }
            // With no entries at all the size is raised to 2, so the sheet still holds a header
            // and one blank slot.
            if (lvCount_Col == 1)
            {
                lvCount_Col = 2;
            }

            load_data = new string[lvCount_Col, lvCount_Row];
            cell_format = new MyCellFormat[lvCount_Col, lvCount_Row];
            colWidths = new double[lvCount_Row];

            load_data[0, 0] = "No";
            cell_format[0, 0] = MyCellFormat.String_Left_YesBorder;

            load_data[0, 1] = "Tower Name";
            cell_format[0, 1] = MyCellFormat.String_Center_YesBorder_Grey;

            // The header "EL From Datum" is the key FillDataforDiametersFromExcel looks for.
            load_data[0, 2] = string.Format("EL From Datum [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 2] = MyCellFormat.Number_0Decimal_YesBorder;

            load_data[0, 3] = string.Format("Diameter [{0}]", EL_PRITERO.UNIT_L);
            cell_format[0, 3] = MyCellFormat.Number_0Decimal_YesBorder;

            // i runs across all towers, so numbering continues from one tower to the next instead
            // of restarting.
            int i = -1;
            // Towers with an empty list are skipped here as they were in the sizing loop, so the
            // count matches the slots filled.
            foreach (var oneTowerDefineTable in towerDefineTables.Where(r => r.TOWER_DIA_TBLs.Count() > 0))
            {
                foreach (var oneTOWER_DIA_TBL in oneTowerDefineTable.TOWER_DIA_TBLs.OrderBy(r => r.EL))
                {
                    i += 1;
                    load_data[i + 1, 0] = (i + 1).ToString();
                    cell_format[i + 1, 0] = MyCellFormat.Number_0Decimal_YesBorder_YesComma;

                    load_data[i + 1, 1] = oneTowerDefineTable.Name;
                    cell_format[i + 1, 1] = MyCellFormat.String_Left_YesBorder;

                    load_data[i + 1, 2] = oneTOWER_DIA_TBL.EL.ToString();
                    cell_format[i + 1, 2] = MyCellFormat.String_Left_YesBorder;

                    load_data[i + 1, 3] = oneTOWER_DIA_TBL.DIA.ToString();
                    cell_format[i + 1, 3] = MyCellFormat.Number_3Decimal_YesBorder;
                }
            }

            colWidths[0] = 8;
            colWidths[1] = 16;
            colWidths[2] = 16;
            colWidths[3] = 16;
        }

        /// <summary>
        /// Reads the Diameter sheet and appends entries to towers already in the list. It must run
        /// after FillDataforTowersFromExcel, because rows whose tower name is not found are
        /// dropped.
        /// </summary>
        public static void FillDataforDiametersFromExcel(WorkbookPart workbookPart, Worksheet sheet, List<TowerDefineTable> towerDefineTables)
        {
            IEnumerable<Cell> cells = sheet.Descendants<Cell>();
            IEnumerable<Row> rows = sheet.Descendants<Row>();
            int lvIdx_Excel_Col_towerName = -1;
            int lvIdx_Excel_Col_EL_FromDatum = -1;
            int lvIdx_Excel_Col_Diameter = -1;
            int lvIdx_Excel_Col_THK = -1;
            // The array width is the widest column reached in any row. Cells are placed by their
            // cell reference, so an omitted empty cell leaves its column empty.
            string[,] dataArray = new string[rows.Count(), rows.Max(r => r.Elements<Cell>().Select((c, i) => c.CellReference != null ? MyExcel.ColumnIndex(c.CellReference.Value) : i).DefaultIfEmpty(-1).Max()) + 1];
            int lvIdx_Row = -1;
            int lvIdx_Col = -1;
            // Shared strings live in a separate workbook part. Without one, shared-string cells
            // stay as the empty string written below.
            SharedStringTablePart sstPart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

            foreach (Row r in rows)
            {
                lvIdx_Row += 1;
                // Every slot in the row starts as "", so cells missing from the XML read as empty
                // rather than null.
                for (int k = 0; k < dataArray.GetLength(1); k++) dataArray[lvIdx_Row, k] = "";
                foreach (Cell c in r.Elements<Cell>())
                {
                    // A cell without a reference takes the next column after the previous cell. In
                    // the first cell of a row that counts from -1.
                    lvIdx_Col = c.CellReference != null ? MyExcel.ColumnIndex(c.CellReference.Value) : lvIdx_Col + 1;
                    if (c.DataType != null)
                    {
                        if (c.DataType.Value == CellValues.SharedString)
                        {
                            if (sstPart != null)
                            {
                                // A shared-string cell holds an index into the table, and the
                                // item's inner text is the shown value.
                                dataArray[lvIdx_Row, lvIdx_Col] = sstPart.SharedStringTable.ElementAt(c.CellValue.Text.ToInt32()).InnerText;
                            }
                        }
                        else if (c.DataType.Value == CellValues.Boolean)
                        {
                            // Boolean cells store "0" or "1". Anything other than "0" becomes
                            // "TRUE".
                            switch (c.CellValue.Text)
                            {
                                case "0":
                                    dataArray[lvIdx_Row, lvIdx_Col] = "FALSE";
                                    break;
                                default:
                                    dataArray[lvIdx_Row, lvIdx_Col] = "TRUE";
                                    break;
                            }
                        }
                        else
                        {
                            dataArray[lvIdx_Row, lvIdx_Col] = c.CellValue.InnerText;
                        }
                    }
                    else
                    {
                        // Untyped cells, usually numbers, keep their raw stored text. A cell with
                        // no value element gives "".
                        dataArray[lvIdx_Row, lvIdx_Col] = c.CellValue?.InnerText ?? string.Empty;
                    }
                }
                // Resets the fallback column so the next row's reference-less cells start again
                // from the first column.
                lvIdx_Col = -1;
            }

            for (int r = 0; r < dataArray.GetLength(0); r++)
            {
                // Row 0 is the header row. Its column positions must all be found before any data
                // row can be read.
                if (r == 0)
                {
                    for (int c = 0; c < dataArray.GetLength(1); c++)
                    {
                        // A column with no header text, e.g. past a short header row, is skipped.
                        if (dataArray[r, c] == "") continue;
                        // Header text is upper-cased, then cut before any "[" and then before any
                        // "(". For example "Diameter [mm]" becomes "DIAMETER", so units and notes
                        // do not affect matching.
                        switch (dataArray[r, c].ToUpper().Split2("[")[0].Trim().Split2("(")[0].Trim())
                        {
                            case "NO":
                                break;
                            case "TOWER NAME":
                                lvIdx_Excel_Col_towerName = c;
                                break;
                            case "EL FROM DATUM":
                                lvIdx_Excel_Col_EL_FromDatum = c;
                                break;
                            case "DIAMETER":
                                lvIdx_Excel_Col_Diameter = c;
                                break;
                            // THK is the only optional column. Without it every entry gets a
                            // thickness of 1.
                            case "THK":
                                lvIdx_Excel_Col_THK = c;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (r > 0)
                {
                    // Without a tower name, EL or diameter column, every data row is ignored and
                    // no entries are added.
                    if (lvIdx_Excel_Col_towerName != -1 && lvIdx_Excel_Col_EL_FromDatum != -1 && lvIdx_Excel_Col_Diameter != -1)
                    {
                        // An "=" is stripped from the name and the EL, and "mm" is stripped from
                        // the diameter and thickness, before the text is checked as a number.
                        var towerName = dataArray[r, lvIdx_Excel_Col_towerName].Replace("=", "");
                        var EL_FromDatum = dataArray[r, lvIdx_Excel_Col_EL_FromDatum].Replace("=", "");
                        var diamater = dataArray[r, lvIdx_Excel_Col_Diameter].Replace("mm", "");
                        var thk = lvIdx_Excel_Col_THK == -1 ? "1" : dataArray[r, lvIdx_Excel_Col_THK].Replace("mm", "");

                        // The name must match exactly, with case counted. If several towers share
                        // a name, the first one in the list gets the entry.
                        var oneMyTower = towerDefineTables.Where(rr => rr.Name == towerName).FirstOrDefault();
                        if (oneMyTower != null)
                        {
                            // A row is skipped, not rejected, when EL, diameter or thickness is
                            // not numeric, e.g. a blank line.
                            if (EL_FromDatum.IsNumeric() && diamater.IsNumeric() && thk.IsNumeric())
                            {
                                var EL_FromDatumVal = EL_FromDatum.ToDouble();
                                var diamaterVal = diamater.ToDouble();
                                var thkVal = thk.ToDouble();

                                oneMyTower.TOWER_DIA_TBLs.Add(new TOWER_DIA_TBL() { EL = EL_FromDatumVal, DIA = diamaterVal, THK = thkVal });
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Main sheet with the same cell-to-array and header-matching steps as the
        /// diameter reader, appending one new tower per usable row. The caller's northDir is given
        /// to every tower created.
        /// </summary>
        public static void FillDataforTowersFromExcel(WorkbookPart workbookPart, Worksheet sheet, string northDir, List<TowerDefineTable> towerDefineTables)
        {
            IEnumerable<Cell> cells = sheet.Descendants<Cell>();
            IEnumerable<Row> rows = sheet.Descendants<Row>();
            int lvIdx_Excel_Col_towerName = -1;
            int lvIdx_Excel_Col_East = -1;
            int lvIdx_Excel_Col_North = -1;
            int lvIdx_Excel_Col_EL_Ground = -1;
            int lvIdx_Excel_Col_EL_Datum = -1;
            int lvIdx_Excel_Col_Hight = -1;
            int lvIdx_Excel_Col_Diameter = -1;
            int lvIdx_Excel_Col_EnvelopeWidth = -1;
            // The array is as wide as the furthest column reached by any row, and it has one slot
            // per Row element present.
            string[,] dataArray = new string[rows.Count(), rows.Max(r => r.Elements<Cell>().Select((c, i) => c.CellReference != null ? MyExcel.ColumnIndex(c.CellReference.Value) : i).DefaultIfEmpty(-1).Max()) + 1];
            int lvIdx_Row = -1;
            int lvIdx_Col = -1;
            SharedStringTablePart sstPart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

            foreach (Row r in rows)
            {
                lvIdx_Row += 1;
                for (int k = 0; k < dataArray.GetLength(1); k++) dataArray[lvIdx_Row, k] = "";
                foreach (Cell c in r.Elements<Cell>())
                {
                    lvIdx_Col = c.CellReference != null ? MyExcel.ColumnIndex(c.CellReference.Value) : lvIdx_Col + 1;
                    if (c.DataType != null)
                    {
                        if (c.DataType.Value == CellValues.SharedString)
                        {
                            if (sstPart != null)
                            {
                                dataArray[lvIdx_Row, lvIdx_Col] = sstPart.SharedStringTable.ElementAt(c.CellValue.Text.ToInt32()).InnerText;
                            }
                        }
                        else if (c.DataType.Value == CellValues.Boolean)
                        {
                            switch (c.CellValue.Text)
                            {
                                case "0":
                                    dataArray[lvIdx_Row, lvIdx_Col] = "FALSE";
                                    break;
                                default:
                                    dataArray[lvIdx_Row, lvIdx_Col] = "TRUE";
                                    break;
                            }
                        }
                        else
                        {
                            dataArray[lvIdx_Row, lvIdx_Col] = c.CellValue.InnerText;
                        }
                    }
                    else
                    {
                        dataArray[lvIdx_Row, lvIdx_Col] = c.CellValue?.InnerText ?? string.Empty;
                    }
                }
                lvIdx_Col = -1;
            }

            for (int r = 0; r < dataArray.GetLength(0); r++)
            {
                if (r == 0)
                {
                    for (int c = 0; c < dataArray.GetLength(1); c++)
                    {
                        // A column with no header text, e.g. past a short header row, is skipped.
                        if (dataArray[r, c] == "") continue;
                        // A header like "Ground El. (Global) [mm]" is cut at "[" and then at "(",
                        // giving "GROUND EL." as its key.
                        switch (dataArray[r, c].ToUpper().Split2("[")[0].Trim().Split2("(")[0].Trim())
                        {
                            case "NO":
                                break;
                            case "TOWER NAME":
                                lvIdx_Excel_Col_towerName = c;
                                break;
                            case "EAST COORDINATE":
                                lvIdx_Excel_Col_East = c;
                                break;
                            case "NORTH COORDINATE":
                                lvIdx_Excel_Col_North = c;
                                break;
                            case "GROUND EL.":
                                lvIdx_Excel_Col_EL_Ground = c;
                                break;
                            case "DATUM EL.":
                                lvIdx_Excel_Col_EL_Datum = c;
                                break;
                            case "TOWER HEIGHT":
                                lvIdx_Excel_Col_Hight = c;
                                break;
                            case "TOWER DIAMETER":
                                lvIdx_Excel_Col_Diameter = c;
                                break;
                            case "ENVELOPE WIDTH":
                                lvIdx_Excel_Col_EnvelopeWidth = c;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (r > 0)
                {
                    // All eight columns must be present in the header. If any is missing, no
                    // towers are imported from the sheet.
                    if (lvIdx_Excel_Col_towerName != -1 && lvIdx_Excel_Col_East != -1 && lvIdx_Excel_Col_North != -1 && lvIdx_Excel_Col_EL_Ground != -1 &&
                        lvIdx_Excel_Col_EL_Datum != -1 && lvIdx_Excel_Col_Hight != -1 && lvIdx_Excel_Col_Diameter != -1 && lvIdx_Excel_Col_EnvelopeWidth != -1)
                    {
                        var towerName = dataArray[r, lvIdx_Excel_Col_towerName].Replace("=", "");
                        // "mm" is stripped from every numeric field and "=" from the name before
                        // parsing.
                        var east = dataArray[r, lvIdx_Excel_Col_East].Replace("mm", "");
                        var north = dataArray[r, lvIdx_Excel_Col_North].Replace("mm", "");
                        var EL_Ground = dataArray[r, lvIdx_Excel_Col_EL_Ground].Replace("mm", "");
                        var EL_Datum = dataArray[r, lvIdx_Excel_Col_EL_Datum].Replace("mm", "");
                        var Height = dataArray[r, lvIdx_Excel_Col_Hight].Replace("mm", "");
                        var diamater = dataArray[r, lvIdx_Excel_Col_Diameter].Replace("mm", "");
                        var envelopeWidth = dataArray[r, lvIdx_Excel_Col_EnvelopeWidth].Replace("mm", "");

                        // The position and elevation fields must parse as numbers for a row to
                        // become a tower. Other rows, such as blank ones, are passed over.
                        if (east.IsNumeric() && north.IsNumeric() && EL_Ground.IsNumeric() &&
                            EL_Datum.IsNumeric() && Height.IsNumeric())
                        {
                            var eastVal = east.ToDouble();
                            var northVal = north.ToDouble();
                            var EL_GroundVal = EL_Ground.ToDouble();
                            var EL_DatumVal = EL_Datum.ToDouble();
                            var HeightVal = Height.ToDouble();
                            var diamaterVal = diamater.ToDouble();
                            var envelopeWidthVal = envelopeWidth.ToDouble();
                            towerDefineTables.Add(new TowerDefineTable(towerName, northDir, northVal, eastVal, EL_GroundVal, EL_DatumVal, HeightVal, diamaterVal, envelopeWidthVal));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list's contents with the towers in the workbook, reading the towers before
        /// their diameters. It then makes sure every tower has entries at ground level, datum and
        /// top.
        /// </summary>
        public static void ImportExcel(string path_file, List<TowerDefineTable> towerDefineTables, string northDir)
        {
            // The list is emptied first, so even an early return below leaves it empty rather than
            // holding the old towers.
            towerDefineTables.Clear();
            // The workbook is opened read-only, and the using block releases the file before the
            // default entries are added.
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path_file, false))
            {
                WorkbookPart workbookPart = document.WorkbookPart;
                SharedStringTablePart sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                SharedStringTable sst = sstpart == null ? null : sstpart.SharedStringTable;
                WorksheetPart wsPart = workbookPart.WorksheetParts.First();
                Worksheet sheet_Tower = null;
                Worksheet sheet_Diameter = null;

                // A workbook with a single sheet is read as the tower sheet whatever its name.
                // With more sheets, only sheets named exactly "Main" and "Diameter" are used.
                if (workbookPart.Workbook.Sheets.Count() == 1)
                {
                    sheet_Tower = wsPart.Worksheet;
                }
                else
                {
                    // Sheet names map to worksheet parts through their relationship ids, so the id
                    // is looked up first and then resolved to a part.
                    string relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Main"))?.Id;
                    if (relationshipId != null)
                    {
                        sheet_Tower = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                    }
                    relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Diameter"))?.Id;
                    if (relationshipId != null)
                    {
                        sheet_Diameter = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                    }
                }
                // Without a tower sheet nothing can be matched, so the method returns with the
                // list empty.
                if (sheet_Tower == null)
                {
                    return;
                }

                FillDataforTowersFromExcel(workbookPart, sheet_Tower, northDir, towerDefineTables);

                // A missing Diameter sheet is allowed. The towers then get only the default
                // entries added below.
                if (sheet_Diameter != null)
                {
                    FillDataforDiametersFromExcel(workbookPart, sheet_Diameter, towerDefineTables);
                }

            }
            if (towerDefineTables.Count > 0)
            {
                foreach (var oneMyTower in towerDefineTables)
                {
                    // Ground minus datum is the ground level measured from the datum, e.g. ground
                    // 95 and datum 100 give -5. A zero difference is left to the EL 0 check below.
                    if (oneMyTower.EL_Ground - oneMyTower.EL_Datum != 0)
                    {
                        // Matching uses exact floating-point equality, so an imported entry only
                        // blocks the default when its EL equals the value exactly.
                        var oneBody = oneMyTower.TOWER_DIA_TBLs.Where(r => r.EL == oneMyTower.EL_Ground - oneMyTower.EL_Datum).FirstOrDefault();
                        if (oneBody == null)
                        {
                            oneMyTower.TOWER_DIA_TBLs.Add(new TOWER_DIA_TBL() { EL = oneMyTower.EL_Ground - oneMyTower.EL_Datum, DIA = oneMyTower.Diameter });
                        }
                    }
                    // Makes sure there is an entry at the datum itself, EL 0, using the tower's
                    // own diameter.
                    var oneBody2 = oneMyTower.TOWER_DIA_TBLs.Where(r => r.EL == 0).FirstOrDefault();
                    if (oneBody2 == null)
                    {
                        oneMyTower.TOWER_DIA_TBLs.Add(new TOWER_DIA_TBL() { EL = 0, DIA = oneMyTower.Diameter });
                    }
                    // Makes sure there is an entry at the top, at an EL equal to the tower height.
                    // For ground 95, datum 100, height 30, diameter 3 and no imported rows, the
                    // entries become -5, 0 and 30, each with diameter 3.
                    var oneBody3 = oneMyTower.TOWER_DIA_TBLs.Where(r => r.EL == oneMyTower.Height).FirstOrDefault();
                    if (oneBody3 == null)
                    {
                        // These defaults are appended after any imported entries, so the list is
                        // not in EL order until the export sorts it.
                        oneMyTower.TOWER_DIA_TBLs.Add(new TOWER_DIA_TBL() { EL = oneMyTower.Height, DIA = oneMyTower.Diameter });
                    }

                }
            }
        }
    }

}
