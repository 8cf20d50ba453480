/*
 * Builds the OpenXML stylesheet used for spreadsheet output, and finds a WPF DataGrid cell by row
 * and column index. CreateStylesheet creates fonts, fills, borders, custom number formats and cell
 * formats, then appends them to one Stylesheet in the order the SpreadsheetML schema requires.
 * Cells refer to a look by the position of a CellFormat in cellFormats1, so the order of those
 * appends is a contract with every caller. GetCell checks its indexes, scrolls to force a
 * virtualized row container into existence, and passes that row to a row-based GetCell overload.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// Builds a new Stylesheet on every call. The resulting cell format indexes are: 0 default
        /// General; 1 and 2 text "@"; 3 "###,###,###"; 4 and 6 "0"; 5 "0.0"; 7 "#,##0.0000"; 8
        /// "#,##0.00"; 9 text with thin border; 10 "#,##0.00" on grey fill; 11 text with grey fill
        /// and thin border.
        /// </summary>
        private static Stylesheet CreateStylesheet()
        {
            Stylesheet stylesheet1 = new Stylesheet();

            Fonts fonts1 = new Fonts();

            // Font index 0 (Calibri 10) is the font every CellFormat below points to through
            // FontId = 0.
            Font font1 = new Font();
            FontName fontName1 = new FontName() { Val = StringValue.FromString("Calibri") };
            FontSize fontSize1 = new FontSize() { Val = DoubleValue.FromDouble(10) };
            font1.FontName = fontName1;
            font1.FontSize = fontSize1;

            // Palatino Linotype 18 becomes font index 1, so a cell format needs FontId = 1 to use
            // it.
            Font font2 = new Font();
            FontName fontName2 = new FontName() { Val = StringValue.FromString("Palatino Linotype") };
            FontSize fontSize2 = new FontSize() { Val = DoubleValue.FromDouble(18) };
            font2.FontName = fontName2;
            font2.FontSize = fontSize2;

            fonts1.Append(font1);
            fonts1.Append(font2);
            // Count is taken from the children after the last append, so the attribute matches the
            // element list. A font appended after this line would leave it stale.
            fonts1.Count = (uint)fonts1.ChildElements.Count;

            Fills fills1 = new Fills();

            // The first two fills are the reserved none and gray125 entries that Excel expects at
            // indexes 0 and 1, so custom fills start at index 2.
            Fill fill1 = new Fill();
            PatternFill patternFill1 = new PatternFill() { PatternType = PatternValues.None };
            fill1.PatternFill = patternFill1;

            Fill fill2 = new Fill();
            PatternFill patternFill2 = new PatternFill() { PatternType = PatternValues.Gray125 };
            fill2.PatternFill = patternFill2;

            Fill fill3 = new Fill();

            // Fill index 2 is a solid light grey. For a solid pattern the foreground colour is
            // what shows, and the background is set to the same value.
            PatternFill patternFill3 = new PatternFill() { PatternType = PatternValues.Solid };
            patternFill3.ForegroundColor = new ForegroundColor();
            patternFill3.ForegroundColor.Rgb = HexBinaryValue.FromString("D3D3D3");
            patternFill3.BackgroundColor = new BackgroundColor();
            patternFill3.BackgroundColor.Rgb = patternFill3.ForegroundColor.Rgb;
            fill3.PatternFill = patternFill3;

            fills1.Append(fill1);
            fills1.Append(fill2);
            fills1.Append(fill3);
            fills1.Count = (uint)fills1.ChildElements.Count;

            Borders borders1 = new Borders();

            // Border index 0 has empty sides and so draws nothing. It is the default that BorderId
            // = 0 refers to.
            Border border1 = new Border()
            {
                LeftBorder = new LeftBorder(),
                RightBorder = new RightBorder(),
                TopBorder = new TopBorder(),
                BottomBorder = new BottomBorder(),
                DiagonalBorder = new DiagonalBorder()
            };
            borders1.Append(border1);

            // Border index 1 draws thin lines on all four sides and leaves the diagonal empty.
            Border border2 = new Border()
            {
                LeftBorder = new LeftBorder() { Style = BorderStyleValues.Thin },
                RightBorder = new RightBorder() { Style = BorderStyleValues.Thin },
                TopBorder = new TopBorder() { Style = BorderStyleValues.Thin },
                BottomBorder = new BottomBorder() { Style = BorderStyleValues.Thin },
                DiagonalBorder = new DiagonalBorder()
            };
            borders1.Append(border2);

            borders1.Count = (uint)borders1.ChildElements.Count;

            // The single cellStyleXfs entry, at index 0, is what FormatId = 0 in each cell format
            // and the Normal cell style refer to.
            CellStyleFormats cellStyleFormats1 = new CellStyleFormats();
            CellFormat cellFormatStyle1 = new CellFormat()
            {
                NumberFormatId = 0,
                FontId = 0,
                FillId = 0,
                BorderId = 0
            };
            cellStyleFormats1.Append(cellFormatStyle1);
            cellStyleFormats1.Count = (uint)cellStyleFormats1.ChildElements.Count;

            // Ids 0 to 163 are reserved for built-in number formats, so custom ones start at 164.
            // The postfix increment hands out 164 for the date-time format, then 165, 166 and so
            // on up to 170 for "@".
            uint iExcelIndex = 164;
            NumberingFormats numberingFormats1 = new NumberingFormats();
            CellFormats cellFormats1 = new CellFormats();
            // Cell format index 0 uses built-in format 0 (General). It must stay first, because a
            // cell without a style index uses index 0.
            CellFormat cellFormat1 = new CellFormat()
            {
                NumberFormatId = 0,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0
            };
            cellFormats1.Append(cellFormat1);

            NumberingFormat numberingFormat1 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("dd/mm/yyyy hh:mm:ss")
            };
            numberingFormats1.Append(numberingFormat1);

            NumberingFormat numberingFormat2 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("0")
            };
            numberingFormats1.Append(numberingFormat2);

            NumberingFormat numberingFormat3 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("0.0")
            };
            numberingFormats1.Append(numberingFormat3);

            NumberingFormat numberingFormat4 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("###,###,###")
            };
            numberingFormats1.Append(numberingFormat4);

            NumberingFormat numberingFormat5 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("#,##0.0000")
            };
            numberingFormats1.Append(numberingFormat5);

            NumberingFormat numberingFormat6 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("#,##0.00")
            };
            numberingFormats1.Append(numberingFormat6);

            NumberingFormat numberingFormat7 = new NumberingFormat
            {
                NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++),
                FormatCode = StringValue.FromString("@")
            };
            numberingFormats1.Append(numberingFormat7);

            // Each assignment creates a new object, so reusing the variable does not alter entries
            // already appended. Index 1 uses format 170 ("@"), which shows values as text.
            // ApplyNumberFormat tells Excel to apply the number format rather than inherit one.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat7.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 2 is identical to index 1. Removing either entry would shift every later index
            // down by one and change what callers' style indexes mean.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat7.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 3 is format 167, with group separators and no decimals: 1234567 shows as
            // 1,234,567.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat4.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 4 is format 165 ("0"), which rounds to a whole number: 12.6 shows as 13.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat2.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 5 is format 166 ("0.0"): 12.34 shows as 12.3.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat3.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 6 repeats index 4 with format 165.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat2.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 7 is format 168, with grouping and four decimals: 1234.5 shows as 1,234.5000.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat5.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 8 is format 169, with grouping and two decimals: 1234.5 shows as 1,234.50.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat6.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 9 is text with BorderId 1, so it draws a thin box around the cell.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat7.NumberFormatId,
                FontId = 0,
                FillId = 0,
                BorderId = 1,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 10 is two-decimal format 169 on fill 2, the solid grey.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat6.NumberFormatId,
                FontId = 0,
                FillId = 2,
                BorderId = 0,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Index 11 combines text, the grey fill and the thin border.
            cellFormat1 = new CellFormat
            {
                NumberFormatId = numberingFormat7.NumberFormatId,
                FontId = 0,
                FillId = 2,
                BorderId = 1,
                FormatId = 0,
                ApplyNumberFormat = BooleanValue.FromBoolean(true)
            };
            cellFormats1.Append(cellFormat1);

            // Both counts are set only after the last append, so they include all seven number
            // formats and all twelve cell formats.
            numberingFormats1.Count = (uint)numberingFormats1.ChildElements.Count;
            cellFormats1.Count = (uint)cellFormats1.ChildElements.Count;

            // The schema fixes the child sequence as numFmts, fonts, fills, borders, cellStyleXfs,
            // cellXfs, cellStyles, dxfs, tableStyles. Appending out of this order produces a file
            // that Excel reports as invalid.
            stylesheet1.Append(numberingFormats1);
            stylesheet1.Append(fonts1);
            stylesheet1.Append(fills1);
            stylesheet1.Append(borders1);
            stylesheet1.Append(cellStyleFormats1);
            stylesheet1.Append(cellFormats1);

            CellStyles cellStyles1 = new CellStyles();
            // The Normal style, with BuiltinId 0, is tied to cellStyleXfs entry 0 through FormatId
            // = 0.
            CellStyle cellStyle1 = new CellStyle { Name = StringValue.FromString("Normal"), FormatId = 0, BuiltinId = 0 };
            cellStyles1.Append(cellStyle1);
            cellStyles1.Count = (uint)cellStyles1.ChildElements.Count;
            stylesheet1.Append(cellStyles1);

            // An empty differential format list with an explicit zero count, since no conditional
            // formats are defined.
            DifferentialFormats differentialFormats1 = new DifferentialFormats() { Count = 0U };
            stylesheet1.Append(differentialFormats1);

            // No custom table styles are defined. Only the names of the default built-in table and
            // pivot styles are recorded.
            TableStyles tableStyles1 = new TableStyles()
            {
                Count = 0U,
                DefaultTableStyle = StringValue.FromString("TableStyleMedium9"),
                DefaultPivotStyle = StringValue.FromString("PivotStyleLight16")
            };
            stylesheet1.Append(tableStyles1);

            return stylesheet1;
        }
        /// <summary>
        /// Returns null when any check fails or the row cannot be produced; it does not throw.
        /// </summary>
        public static System.Windows.Controls.DataGridCell GetCell(System.Windows.Controls.DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            // Works only in cell selection mode. With row or full-row selection it returns null at
            // once.
            if (!dataGrid.SelectionUnit.Equals(System.Windows.Controls.DataGridSelectionUnit.Cell))
                return null;

            // Valid rows are 0 to Items.Count - 1. With 5 items, rowIndex 5 fails the test 5 > 4
            // and returns null, and an empty grid rejects every index.
            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
                return null;

            // The same bound applies to columns: with 3 columns only 0, 1 and 2 pass.
            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
                return null;

            var item = dataGrid.Items[rowIndex];

            // ContainerFromIndex returns null when the row has no generated container, for example
            // when it is off-screen under row virtualization.
            var row = (System.Windows.Controls.DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                try
                {
                    // Scrolling the item into view makes the grid generate its container, and the
                    // lookup is then retried once. Any exception during this step yields null.
                    dataGrid.ScrollIntoView(item);
                    row = (System.Windows.Controls.DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
                }
                catch
                {
                    return null;
                }
            }

            // The retry can still yield null, so the row is checked again before use.
            if (row != null)
            {
                // Hands the row container and column index to the row-based overload, and returns
                // that overload's cell only when it is non-null.
                System.Windows.Controls.DataGridCell cell = GetCell(dataGrid, row, columnIndex);
                if (cell != null)
                {
                    return cell;
                }
            }

            return null;
        }
    }
}
