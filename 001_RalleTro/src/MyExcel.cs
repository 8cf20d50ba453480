/*
 * Builds .xlsx workbooks and edits existing ones through the OpenXml SDK. An instance creates the
 * package, the stylesheet and an empty shared-string table in its constructor. Each AddWorkSheet
 * call then writes a worksheet part and appends its sheet entry, and Close must run last to save
 * the shared strings and the sheet list. The static members work on a workbook opened elsewhere:
 * they list dummy calculations, copy a template sheet, fill cells by address and pick the active
 * tab, and they all write cells through SetCellValue. Cell styles are tied to MyCellFormat by
 * position, so a member's style index is its value plus one.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RalleTro.Tools
{
    /// <summary>
    /// Writes .xlsx workbooks sheet by sheet from cell arrays with a MyCellFormat per cell, and reads
    /// a worksheet back into a string array (OpenXml SDK).
    /// </summary>
    public class MyExcel
    {
        /// <summary>
        /// Null once Close has run or when construction failed; AddWorkSheet dereferences it, so
        /// callers check IsExcelCreated first.
        /// </summary>
        private SpreadsheetDocument document;
        /// <summary>
        /// SheetId handed to the next AddWorkSheet call; ids start at 1 and each added sheet takes
        /// the next one.
        /// </summary>
        private uint nextSheetId = 1;
        /// <summary>
        /// Maps text to its position in the shared-string table so a repeated string is stored
        /// once; it mirrors only the items appended by SharedStringIndex.
        /// </summary>
        private readonly Dictionary<string, int> sharedStringIndex = new Dictionary<string, int>();

        public bool IsExcelCreated { get; private set; }

        /// <summary>
        /// Creates a new workbook at path. When the file exists and another program holds it open,
        /// the workbook goes to the first free "name (n).xlsx" beside it, and path is set to that.
        /// </summary>
        public MyExcel(ref string path)
        {
            // Any failure below leaves the object with IsExcelCreated false instead of throwing to
            // the caller.
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                string target = path;
                // Tries path first, then "name (1).xlsx", "name (2).xlsx" and so on in the same
                // directory, always built from the original name. It stops at the first candidate
                // the check does not report, so report.xlsx held open leads to report (1).xlsx.
                for (int n = 1; MyFunctions.IsFileExistsAndInUsebyOther(target); n++)
                    target = Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + " (" + n + ")" + Path.GetExtension(path));
                document = SpreadsheetDocument.Create(target, SpreadsheetDocumentType.Workbook);
                WorkbookPart workbookPart = document.AddWorkbookPart();
                // The Sheets element must exist from the start because AddWorkSheet appends each
                // sheet entry to it.
                workbookPart.Workbook = new Workbook(new Sheets());
                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = CreateStylesheet();
                stylesPart.Stylesheet.Save();
                // The shared-string table starts empty, which SharedStringIndex relies on to
                // number its items from 0.
                workbookPart.AddNewPart<SharedStringTablePart>().SharedStringTable = new SharedStringTable();
                // path is updated only after the package exists, so on failure the caller's string
                // stays as it was passed.
                path = target;
                IsExcelCreated = true;
            }
            catch (Exception)
            {
                // Disposes a package that Create may already have opened, so the file handle is
                // released before the object is marked as not created.
                document?.Dispose();
                document = null;
                IsExcelCreated = false;
            }
        }

        /// <summary>
        /// Adds a sheet holding cellData ([row, column], null cells left empty), each cell styled by
        /// cellFormats. Widths of 0 keep the default width. A non-empty hyperData cell becomes a link
        /// to that address.
        /// </summary>
        public void AddWorkSheet(string sheetName, string[,] cellData, MyCellFormat[,] cellFormats, double[] widths, string[,] hyperData = null)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            Worksheet worksheet = new Worksheet();
            // A Columns element is written only when some width is positive, because the schema
            // does not allow an empty cols element; columns with width 0 get no entry and keep the
            // default width.
            if (widths != null && widths.Any(w => w > 0))
            {
                Columns columns = new Columns();
                for (int c = 0; c < widths.Length; c++)
                    if (widths[c] > 0)
                        columns.Append(new Column { Min = (uint)(c + 1), Max = (uint)(c + 1), Width = widths[c], CustomWidth = true });
                // Columns goes before SheetData because the worksheet schema requires that order.
                worksheet.Append(columns);
            }
            SheetData sheetData = new SheetData();
            // Links are collected over the whole sheet and attached after SheetData, and only if
            // at least one was added.
            Hyperlinks hyperlinks = new Hyperlinks();
            for (int r = 0; r < cellData.GetLength(0); r++)
            {
                // Row numbers are 1-based, so array row 0 becomes sheet row 1; every array row
                // gets a Row element, even when all of its cells are skipped.
                Row row = new Row { RowIndex = (uint)(r + 1) };
                for (int c = 0; c < cellData.GetLength(1); c++)
                {
                    string value = cellData[r, c];
                    bool hasFormat = cellFormats != null && r < cellFormats.GetLength(0) && c < cellFormats.GetLength(1);
                    // A cell is left out only when it has neither text nor a format entry, so a
                    // formatted empty cell keeps its border and fill. Cells outside a smaller
                    // format array fall back to String_Left_NoBorder.
                    if (value == null && !hasFormat) continue;
                    MyCellFormat format = hasFormat ? cellFormats[r, c] : MyCellFormat.String_Left_NoBorder;
                    string reference = ColumnName(c) + (r + 1);
                    // Style 0 is the stylesheet's default format, so member k of MyCellFormat uses
                    // style k + 1.
                    Cell cell = new Cell { CellReference = reference, StyleIndex = (uint)format + 1 };
                    if (value != null)
                    {
                        // Only Number* formats store numeric values, and only when the text parses
                        // with invariant culture: "12.5" becomes the number 12.5, while "12,5" or
                        // "n/a" stay text. Everything else goes through the shared-string table.
                        if (format.ToString().StartsWith("Number") && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        {
                            // The number is re-formatted with invariant culture, so the stored
                            // value always uses a dot as its decimal separator.
                            cell.CellValue = new CellValue(number.ToString(CultureInfo.InvariantCulture));
                            cell.DataType = CellValues.Number;
                        }
                        else
                        {
                            cell.CellValue = new CellValue(SharedStringIndex(value).ToString(CultureInfo.InvariantCulture));
                            cell.DataType = CellValues.SharedString;
                        }
                    }
                    row.Append(cell);
                    // hyperData may be smaller than cellData; cells outside it get no link.
                    string link = hyperData != null && r < hyperData.GetLength(0) && c < hyperData.GetLength(1) ? hyperData[r, c] : null;
                    if (!string.IsNullOrEmpty(link))
                    {
                        // Each link gets its own external relationship on the worksheet part, and
                        // the Hyperlink element refers to it by relationship id. A string that Uri
                        // cannot parse throws UriFormatException here.
                        HyperlinkRelationship rel = worksheetPart.AddHyperlinkRelationship(new Uri(link, UriKind.RelativeOrAbsolute), true);
                        hyperlinks.Append(new Hyperlink { Reference = reference, Id = rel.Id });
                    }
                }
                sheetData.Append(row);
            }
            worksheet.Append(sheetData);
            // Hyperlinks must follow SheetData, and an empty Hyperlinks element is left out.
            if (hyperlinks.HasChildren) worksheet.Append(hyperlinks);
            worksheetPart.Worksheet = worksheet;
            worksheetPart.Worksheet.Save();
            // The sheet shows up in the workbook only through this entry, so tabs appear in the
            // order AddWorkSheet is called.
            workbookPart.Workbook.Sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = nextSheetId++, Name = sheetName });
        }

        /// <summary>
        /// Returns the shared-string position of text and appends it the first time it is seen;
        /// writing "A", "B", "A" gives 0, 1, 0. The dictionary count before adding equals the new
        /// item's position because the table starts empty and only this method appends to it.
        /// </summary>
        private int SharedStringIndex(string text)
        {
            if (sharedStringIndex.TryGetValue(text, out int index)) return index;
            SharedStringTable table = document.WorkbookPart.SharedStringTablePart.SharedStringTable;
            table.AppendChild(new SharedStringItem(new Text(text) { Space = SpaceProcessingModeValues.Preserve }));
            index = sharedStringIndex.Count;
            sharedStringIndex.Add(text, index);
            return index;
        }

        /// <summary>Saves and closes the workbook.</summary>
        public void Close()
        {
            // Returns at once on a second call or after a failed construction.
            if (document == null) return;
            // The shared strings and the sheet list built by AddWorkSheet are written only here,
            // so skipping Close loses them.
            document.WorkbookPart.SharedStringTablePart.SharedStringTable.Save();
            document.WorkbookPart.Workbook.Save();
            document.Close();
            document = null;
        }

        /// <summary>
        /// Reads the used range of a worksheet into values[row, column] (from A1; missing cells give
        /// ""), resolving shared strings. False when the sheet has no rows.
        /// </summary>
        public static bool ReturnCellValues(WorkbookPart workbookPart, Worksheet sheet, out string[,] values)
        {
            // values stays null whenever false is returned.
            values = null;
            List<Row> rows = sheet.Descendants<Row>().ToList();
            if (rows.Count == 0) return false;
            var cells = new List<(int Row, int Col, string Value)>();
            int rowIdx = -1;
            foreach (Row row in rows)
            {
                // Positions come from RowIndex and CellReference when present; otherwise they
                // continue one past the previous one. A row without RowIndex after row 4 is
                // treated as row 5, and a cell without a reference after C is treated as D.
                rowIdx = row.RowIndex != null ? (int)row.RowIndex.Value - 1 : rowIdx + 1;
                int colIdx = -1;
                foreach (Cell cell in row.Elements<Cell>())
                {
                    colIdx = cell.CellReference != null ? ColumnIndex(cell.CellReference.Value) : colIdx + 1;
                    // Each value is read through C2ExcelReport.GetCellValue with the package that
                    // owns workbookPart.
                    cells.Add((rowIdx, colIdx, C2ExcelReport.GetCellValue((SpreadsheetDocument)workbookPart.OpenXmlPackage, cell)));
                }
            }
            // The array spans from A1 to the largest row and column seen, and trailing rows
            // without cells still count toward the height. Cells at B2 and D5 give a 5 by 4 array,
            // and every position without a cell holds "" rather than null.
            int nRow = cells.Count == 0 ? rowIdx + 1 : Math.Max(rowIdx + 1, cells.Max(c => c.Row) + 1);
            int nCol = cells.Count == 0 ? 0 : cells.Max(c => c.Col) + 1;
            values = new string[nRow, nCol];
            for (int r = 0; r < nRow; r++)
                for (int c = 0; c < nCol; c++)
                    values[r, c] = "";
            // A position that occurs twice keeps the value of the last cell read.
            foreach (var c in cells) values[c.Row, c.Col] = c.Value;
            return true;
        }

        /// <summary>Value of the cell at address (e.g. "B3") of a sheet of the document; null when it is not there.</summary>
        public static string GetCellValue(SpreadsheetDocument document, Sheet sheet, string address)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            // A relationship id that points at anything other than a worksheet part gives null.
            if (!(workbookPart.GetPartById(sheet.Id) is WorksheetPart worksheetPart)) return null;
            // The address must match the stored reference exactly, so "b3" does not find B3; the
            // first matching cell is used.
            Cell cell = worksheetPart.Worksheet.Descendants<Cell>().FirstOrDefault(c => c.CellReference == address);
            return cell == null ? null : C2ExcelReport.GetCellValue(document, cell);
        }

        /// <summary>
        /// Adds a sheet listing the trunnion (dummy) calculations: No, Calculation (linked to the
        /// calculation's own sheet), Stress File, Line No, Node, Size and Stress Ratio (%).
        /// </summary>
        public static Sheet AddDummyCalcListSheet(WorkbookPart workbookPart, string sheetName, List<DUMMY_CALC_TBL> dummyCalcs)
        {
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());
            // Creates the Sheets element when the workbook has none yet.
            Sheets sheets = workbookPart.Workbook.Sheets ?? workbookPart.Workbook.AppendChild(new Sheets());
            // Takes one past the highest existing sheetId, or 1 for an empty workbook, so the new
            // id cannot collide even when the existing ids have gaps.
            uint sheetId = sheets.Elements<Sheet>().Select(r => r.SheetId.Value).DefaultIfEmpty(0u).Max() + 1;
            var sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId, Name = SheetName(sheetName) };
            sheets.Append(sheet);

            // The headers fill row 1 across columns A to G; data rows start at row 2.
            string[] headers = { "No", "Calculation", "Stress File", "Line No", "Node", "Size", "Stress Ratio (%)" };
            for (int c = 0; c < headers.Length; c++) SetCellValue(workbookPart, worksheetPart.Worksheet, ColumnName(c) + "1", headers[c]);
            var hyperlinks = new Hyperlinks();
            int row = 1;
            foreach (DUMMY_CALC_TBL calc in dummyCalcs)
            {
                row++;
                // The line gets an area prefix unless the area is "_" or "N/A": area "12" with
                // line "P-001" gives "12-P-001", and area "N/A" gives just "P-001".
                string line = (calc.LINE_AREA != "_" && calc.LINE_AREA != "N/A" ? calc.LINE_AREA + "-" : "") + calc.LINE_NO;
                // The No column counts from 1. SetCellValue stores the numeric values among these
                // as numbers and anything else as shared strings.
                object[] values = { row - 1, calc.CALCNAME, calc.STRESSFILE, line, calc.NODE, calc.CALCSIZE, calc.STRESSPERCENT };
                for (int c = 0; c < values.Length; c++) SetCellValue(workbookPart, worksheetPart.Worksheet, ColumnName(c) + row, values[c]);
                // Internal link to A1 of the sheet named after the calculation, cleaned up by
                // SheetName; the quotes keep names with spaces valid.
                hyperlinks.Append(new Hyperlink { Reference = "B" + row, Location = "'" + SheetName(calc.CALCNAME) + "'!A1", Display = calc.CALCNAME });
            }
            // Hyperlinks is placed directly after SheetData to keep the schema order of this fresh
            // worksheet.
            if (hyperlinks.HasChildren) worksheetPart.Worksheet.InsertAfter(hyperlinks, worksheetPart.Worksheet.GetFirstChild<SheetData>());
            worksheetPart.Worksheet.Save();
            return sheet;
        }

        /// <summary>
        /// Copies a sheet of the workbook, with the drawings and other parts it refers to, under a
        /// new name (cut to Excel's 31 characters, without the characters Excel forbids), as the
        /// last sheet when isAtEnd, else right after the source. Returns the copy's part.
        /// </summary>
        public static WorksheetPart CopySheetWithinWorkbook(SpreadsheetDocument document, string sourceSheetName, string newSheetName, bool isAtEnd)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            Sheets sheets = workbookPart.Workbook.Sheets;
            // First throws InvalidOperationException when no sheet has that name.
            Sheet source = sheets.Elements<Sheet>().First(r => r.Name == sourceSheetName);
            var sourcePart = (WorksheetPart)workbookPart.GetPartById(source.Id);
            // Added through another package, the sheet comes back with copies of its drawings and
            // other parts, which no two sheets may share.
            WorksheetPart copy;
            using (var temp = SpreadsheetDocument.Create(new MemoryStream(), document.DocumentType))
                copy = workbookPart.AddPart(temp.AddWorkbookPart().AddPart(sourcePart));
            // One past the highest sheetId, so the copy's id is unique.
            uint sheetId = sheets.Elements<Sheet>().Max(r => r.SheetId.Value) + 1;
            var sheet = new Sheet { Id = workbookPart.GetIdOfPart(copy), SheetId = sheetId, Name = SheetName(newSheetName) };
            // The new entry's position in Sheets decides where its tab appears.
            if (isAtEnd) sheets.Append(sheet); else sheets.InsertAfter(sheet, source);
            return copy;
        }

        /// <summary>
        /// Writes each value at its cell address (e.g. "K19") of the sheet: numbers as numbers,
        /// anything else as its text; a null value clears the cell.
        /// </summary>
        public static void FillDummyCalcSheet(WorksheetPart worksheetPart, List<(string, object)> cellLocationValues)
        {
            // The owning WorkbookPart is found from the worksheet part so that new text can go
            // into the workbook's shared-string table.
            var workbookPart = worksheetPart.GetParentParts().OfType<WorkbookPart>().First();
            foreach ((string address, object value) in cellLocationValues)
                SetCellValue(workbookPart, worksheetPart.Worksheet, address, value);
            // The worksheet is saved once after all the writes, not once per cell.
            worksheetPart.Worksheet.Save();
        }

        /// <summary>
        /// Makes the sheet the workbook's active tab and the only selected one.
        /// </summary>
        public static void ActivateSingleSheet(WorkbookPart workbookPart, Sheet sheet)
        {
            var sheetList = workbookPart.Workbook.Sheets.Elements<Sheet>().ToList();
            // ActiveTab is the zero-based position in the Sheets list, not the sheetId, so the
            // third listed sheet gives 2.
            uint index = (uint)sheetList.FindIndex(r => r.Id == sheet.Id);
            BookViews bookViews = workbookPart.Workbook.BookViews;
            if (bookViews == null)
            {
                bookViews = new BookViews();
                // BookViews has to come before Sheets in the workbook schema.
                workbookPart.Workbook.InsertBefore(bookViews, workbookPart.Workbook.Sheets);
            }
            WorkbookView view = bookViews.GetFirstChild<WorkbookView>() ?? bookViews.AppendChild(new WorkbookView());
            view.ActiveTab = index;
            // FirstSheet 0 keeps the tab strip scrolled to the first tab.
            view.FirstSheet = 0;
            foreach (Sheet s in sheetList)
            {
                // Entries whose part is not a worksheet are skipped.
                if (!(workbookPart.GetPartById(s.Id) is WorksheetPart part)) continue;
                SheetViews sheetViews = part.Worksheet.GetFirstChild<SheetViews>();
                if (sheetViews == null)
                {
                    // A worksheet without SheetViews gets one view tied to workbook view 0 so that
                    // TabSelected can be set on it; it is placed at position 1 when the worksheet
                    // has sheet properties or a dimension, otherwise first.
                    sheetViews = new SheetViews(new SheetView { WorkbookViewId = 0 });
                    part.Worksheet.InsertAt(sheetViews, part.Worksheet.GetFirstChild<SheetProperties>() != null || part.Worksheet.GetFirstChild<SheetDimension>() != null ? 1 : 0);
                }
                // Marks the target sheet's views as selected and clears the flag on every other
                // sheet, so the workbook does not open with several sheets grouped.
                foreach (SheetView sv in sheetViews.Elements<SheetView>()) sv.TabSelected = s.Id == sheet.Id;
            }
        }

        /// <summary>
        /// Each character that Excel rejects in sheet names becomes "_", then the name is cut to 31
        /// characters; "A/B:C" becomes "A_B_C".
        /// </summary>
        private static string SheetName(string name)
        {
            foreach (char ch in new[] { '[', ']', ':', '*', '?', '/', '\\' }) name = name.Replace(ch, '_');
            return name.Length > 31 ? name.Substring(0, 31) : name;
        }

        /// <summary>
        /// Sets a cell of an existing worksheet, adding its row and cell in order when missing; null
        /// and a number that is not finite (a NaN stress ratio) leave the cell empty.
        /// </summary>
        private static void SetCellValue(WorkbookPart workbookPart, Worksheet worksheet, string address, object value)
        {
            SheetData sheetData = worksheet.GetFirstChild<SheetData>();
            // The row number is whatever follows the leading letters, so "K19" gives 19; an
            // address without digits makes uint.Parse throw.
            uint rowIndex = uint.Parse(new string(address.SkipWhile(char.IsLetter).ToArray()), CultureInfo.InvariantCulture);
            Row row = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex == rowIndex);
            if (row == null)
            {
                row = new Row { RowIndex = rowIndex };
                // A new row goes after the last row with a smaller index, which keeps the rows in
                // ascending order; when no row has a smaller index it goes first.
                Row after = sheetData.Elements<Row>().LastOrDefault(r => r.RowIndex < rowIndex);
                if (after == null) sheetData.InsertAt(row, 0); else sheetData.InsertAfter(row, after);
            }
            int col = ColumnIndex(address);
            Cell cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference != null && c.CellReference.Value == address);
            if (cell == null)
            {
                cell = new Cell { CellReference = address };
                // In the same way, a new cell goes before the first cell of a later column, so K19
                // lands between J19 and L19.
                Cell next = row.Elements<Cell>().FirstOrDefault(c => c.CellReference != null && ColumnIndex(c.CellReference.Value) > col);
                if (next == null) row.Append(cell); else row.InsertBefore(cell, next);
            }
            // Any formula is removed so the cell holds only the value written here.
            cell.CellFormula = null;
            switch (value)
            {
                case null:
                // Null, NaN and infinities clear both the value and the type, which leaves an
                // empty cell that keeps its style.
                case double nonFinite when double.IsNaN(nonFinite) || double.IsInfinity(nonFinite):
                    cell.CellValue = null;
                    cell.DataType = null;
                    break;
                case double _:
                case float _:
                case int _:
                case long _:
                case decimal _:
                    // Every numeric type is written as invariant double text, so decimal 12.50m
                    // becomes "12.5".
                    cell.CellValue = new CellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    cell.DataType = CellValues.Number;
                    break;
                default:
                    SharedStringTablePart sst = workbookPart.SharedStringTablePart ?? workbookPart.AddNewPart<SharedStringTablePart>();
                    if (sst.SharedStringTable == null) sst.SharedStringTable = new SharedStringTable();
                    string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    var items = sst.SharedStringTable.Elements<SharedStringItem>().ToList();
                    // An existing item with the same text is reused; the search scans the whole
                    // table on every call.
                    int index = items.FindIndex(r => r.InnerText == text);
                    if (index < 0)
                    {
                        sst.SharedStringTable.AppendChild(new SharedStringItem(new Text(text) { Space = SpaceProcessingModeValues.Preserve }));
                        // items was taken before the append, so its count is the position of the
                        // new item.
                        index = items.Count;
                    }
                    cell.CellValue = new CellValue(index.ToString(CultureInfo.InvariantCulture));
                    cell.DataType = CellValues.SharedString;
                    break;
            }
        }

        private static string ColumnName(int index)
        {
            string name = "";
            // Bijective base 26: index 27 starts with n = 28, which gives 'B', then n = 1 gives
            // 'A', so the result is "AB"; index 0 gives "A" and index 25 gives "Z".
            for (int n = index + 1; n > 0; n = (n - 1) / 26)
                name = (char)('A' + (n - 1) % 26) + name;
            return name;
        }

        internal static int ColumnIndex(string reference)
        {
            int n = 0;
            // Only the leading letters are read, ignoring case, so "ab12" and "AB" both give 27; a
            // reference with no letters gives -1.
            foreach (char ch in reference.TakeWhile(char.IsLetter))
                n = n * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return n - 1;
        }

        /// <summary>One cell format per MyCellFormat member, at index (int)member + 1.</summary>
        private static Stylesheet CreateStylesheet()
        {
            // Custom formats use ids from 164 upward, since the lower ids belong to Excel's
            // built-in formats.
            var numberingFormats = new NumberingFormats(
                new NumberingFormat { NumberFormatId = 164, FormatCode = "0.0" },
                new NumberingFormat { NumberFormatId = 165, FormatCode = "0.000" },
                new NumberingFormat { NumberFormatId = 166, FormatCode = "0.0000" },
                new NumberingFormat { NumberFormatId = 167, FormatCode = "0.00000" },
                new NumberingFormat { NumberFormatId = 168, FormatCode = "#,##0.0" });
            // Font 1 is the blue underlined font that formats ending in _Link use.
            var fonts = new Fonts(
                new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" }),
                new Font(new Underline(), new Color { Rgb = "FF0000FF" }, new FontSize { Val = 11 }, new FontName { Val = "Calibri" }));
            // Fills 0 and 1 are the two that Excel reserves, so grey is fill 2 and yellow is fill
            // 3.
            var fills = new Fills(
                new Fill(new PatternFill { PatternType = PatternValues.None }),
                new Fill(new PatternFill { PatternType = PatternValues.Gray125 }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFD9D9D9" }) { PatternType = PatternValues.Solid }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFFFFF00" }) { PatternType = PatternValues.Solid }));
            var borders = new Borders(
                new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()),
                new Border(new LeftBorder { Style = BorderStyleValues.Thin }, new RightBorder { Style = BorderStyleValues.Thin },
                    new TopBorder { Style = BorderStyleValues.Thin }, new BottomBorder { Style = BorderStyleValues.Thin }, new DiagonalBorder()));
            // Entry 0 is the default format, which shifts every member's style index up by one.
            var cellFormats = new CellFormats(new CellFormat());
            // Members are added in value order, so the k-th format added lands at index k + 1.
            // That matches (int)member + 1 only while the enum values run 0, 1, 2 and so on
            // without gaps.
            foreach (MyCellFormat format in Enum.GetValues(typeof(MyCellFormat)).Cast<MyCellFormat>().OrderBy(f => (int)f))
            {
                string name = format.ToString();
                uint numberFormatId = 0;
                if (name.StartsWith("Number"))
                {
                    bool comma = name.Contains("YesComma");
                    // The decimals part of the name picks the number format: built-in 1 is "0", 2
                    // is "0.00" and 3 is "#,##0". A _1Decimal name with YesComma gets 168, which
                    // is "#,##0.0"; the comma is applied only for 0 and 1 decimals.
                    if (name.Contains("_0Decimal")) numberFormatId = comma ? 3u : 1u;
                    else if (name.Contains("_1Decimal")) numberFormatId = comma ? 168u : 164u;
                    else if (name.Contains("_2Decimal")) numberFormatId = 2;
                    else if (name.Contains("_3Decimal")) numberFormatId = 165;
                    else if (name.Contains("_4Decimal")) numberFormatId = 166;
                    else if (name.Contains("_5Decimal")) numberFormatId = 167;
                }
                // Alignment is right when the name contains neither _Center nor _Left.
                HorizontalAlignmentValues align = name.Contains("_Center") ? HorizontalAlignmentValues.Center
                    : name.Contains("_Left") ? HorizontalAlignmentValues.Left : HorizontalAlignmentValues.Right;
                cellFormats.Append(new CellFormat(new Alignment { Horizontal = align, Vertical = VerticalAlignmentValues.Center })
                {
                    // ApplyNumberFormat is set only when a number format was chosen; all other
                    // formats stay General.
                    NumberFormatId = numberFormatId,
                    FontId = name.EndsWith("_Link") ? 1u : 0u,
                    FillId = name.EndsWith("_Grey") ? 2u : name.EndsWith("_Yellow") ? 3u : 0u,
                    BorderId = name.Contains("YesBorder") ? 1u : 0u,
                    ApplyNumberFormat = numberFormatId != 0,
                    ApplyFont = true,
                    ApplyFill = true,
                    ApplyBorder = true,
                    ApplyAlignment = true
                });
            }
            return new Stylesheet(numberingFormats, fonts, fills, borders, cellFormats);
        }
    }
}
