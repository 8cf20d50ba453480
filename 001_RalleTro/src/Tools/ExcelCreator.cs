using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    /// <summary>
    /// Writes a two-dimensional string array to a new workbook with a single sheet, one spreadsheet
    /// row per array row.
    /// </summary>
    public static class ExcelCreator
    {
        /// <summary>
        /// strdata must have at least 20 columns; columns past index 19 are ignored and fewer than
        /// 20 throw IndexOutOfRangeException. An existing file at filePath is replaced by Create.
        /// </summary>
        public static void CreateExcelFile(string filePath, string sheetName, string[,] strdata)
        {
            // Holds the number of rows in strdata; zero rows still produce a valid workbook with
            // an empty sheet.
            int arrayLength = 0;
            // Create a spreadsheet document by supplying the filepath.
            // By default, AutoSave = true, Editable = true, and Type = xlsx.
            SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);

            // Add a WorkbookPart to the document.
            WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();
            // The workbook root element must exist before Sheets can be appended to it below.
            workbookpart.Workbook = new Workbook();

            // Add a WorksheetPart to the WorkbookPart.
            WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
            // SheetData is appended to this worksheet later, so the worksheet element has to be
            // created first.
            worksheetPart.Worksheet = new Worksheet();

            // Add Sheets to the Workbook.
            Sheets sheets = workbookpart.Workbook.AppendChild<Sheets>(new Sheets());

            // Append a new worksheet and associate it with the workbook.
            Sheet sheet = new Sheet() { Id = workbookpart.GetIdOfPart(worksheetPart), SheetId = 1, Name = sheetName };
            // The sheet entry links the visible sheet name to the worksheet part through its
            // relationship id; without it the worksheet would not be listed in the workbook.
            sheets.Append(sheet);
            // Saving the workbook here writes the sheet list; the worksheet itself is saved
            // separately after its rows are filled.
            workbookpart.Workbook.Save();

            // Get the sheetData cell table.
            SheetData sheetData = worksheetPart.Worksheet.AppendChild(new SheetData());

            // Get the array length.
            arrayLength = strdata.GetLength(0);

            // Add cells into the sheet.
            for (int i = 0; i < arrayLength; i++)
            {
                // Construct a new Row and append.
                Row row = new Row();
                // Every cell is written as an inline string type, so numbers in strdata appear as
                // text in the spreadsheet and cannot be summed without conversion.
                row.Append(
                    ConstructCell(strdata[i, 0], CellValues.String),
                    ConstructCell(strdata[i, 1], CellValues.String),
                    ConstructCell(strdata[i, 2], CellValues.String),
                    ConstructCell(strdata[i, 3], CellValues.String),
                    ConstructCell(strdata[i, 4], CellValues.String),
                    ConstructCell(strdata[i, 5], CellValues.String),
                    ConstructCell(strdata[i, 6], CellValues.String),
                    ConstructCell(strdata[i, 7], CellValues.String),
                    ConstructCell(strdata[i, 8], CellValues.String),
                    ConstructCell(strdata[i, 9], CellValues.String),
                    ConstructCell(strdata[i, 10], CellValues.String),
                    ConstructCell(strdata[i, 11], CellValues.String),
                    ConstructCell(strdata[i, 12], CellValues.String),
                    ConstructCell(strdata[i, 13], CellValues.String),
                    ConstructCell(strdata[i, 14], CellValues.String),
                    ConstructCell(strdata[i, 15], CellValues.String),
                    ConstructCell(strdata[i, 16], CellValues.String),
                    ConstructCell(strdata[i, 17], CellValues.String),
                    ConstructCell(strdata[i, 18], CellValues.String),
                    ConstructCell(strdata[i, 19], CellValues.String)
                    );

                // Append the row to the sheet data.
                sheetData.AppendChild(row);
            }

            // Save the worksheet.
            worksheetPart.Worksheet.Save();

            // Close the document.
            spreadsheetDocument.Dispose();
        }

        // Self-define a function to construct cells.
        private static Cell ConstructCell(string value, CellValues dataType)
        {
            // A null value produces a cell with no usable text; the string is stored as given,
            // without trimming or formatting.
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(dataType)
            };
        }
    }
}
