/*
 * Writes a list of special-support records to a workbook and reads such a sheet back into records.
 * Export builds a header row plus one row per record in a string grid, with matching cell formats
 * and column widths, and hands it to MyExcel as sheet "SS_List". Import opens the file with the
 * Open XML SDK, picks the sheet, and turns each cell into text in a grid. It then finds the six
 * columns by their header text and appends one record per data row to the caller's list. The
 * header texts written by export are the ones import matches, so renaming a header on one side
 * breaks the round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RalleTro;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;
using RalleTro.Tools;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Packaging;
using System.Data;
using System.Security.AccessControl;
using Ifc4.GeometricModelResource;
using HelixToolkit.Wpf;
using System.IO.Packaging;

namespace SPDFViewer
{
    public static class ExcelforSpecialSupports
    {
        /// <summary>
        /// Set only by the export and passed by ref to MyExcel, so the folder and file name
        /// properties show whatever value it holds after that call.
        /// </summary>
        private static string xlsPath = "";
        public static string XlsFolderName { get { return System.IO.Path.GetDirectoryName(xlsPath); } }
        public static string XlsFileName { get { return System.IO.Path.GetFileName(xlsPath); } }
        public static void ExportSpeicalSupportList(List<USER_REST_TBL> sPECIAL_REST_TBLs, string _xlsPath)
        {
            xlsPath = _xlsPath;

            int r = 0;
            int c = 0;
            int numberOfRows = 0;

            // One header row plus one row per record; an empty list gives a sheet with only the
            // header.
            numberOfRows = sPECIAL_REST_TBLs.Count() + 1;
            string[,] sctSupport = new string[numberOfRows, 6];
            string[,] sctResult = new string[numberOfRows, 6];
            MyCellFormat[,] sctFormats = new MyCellFormat[numberOfRows, 6];
            double[] sctSizes = new double[11];
            r = 0;
            // The counter starts at -1 and each block increments it before writing, so the blocks
            // fill columns 0 to 5 in the order they appear. Moving a block moves its column.
            c = -1;
            c++;
            {
                sctSupport[r, c] = "Project No";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 20;
            }
            c++;
            {
                sctSupport[r, c] = "Tag No";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 20;
            }
            c++;
            {
                sctSupport[r, c] = "Support Types";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 60;
            }
            c++;
            {
                // The "(If Any)" suffix is dropped on import, which compares only the text before
                // the first "(".
                sctSupport[r, c] = "Dummy Size (If Any)";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 20;
            }
            c++;
            {
                sctSupport[r, c] = "Dummy Length (If Any)";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 20;
            }
            c++;
            {
                sctSupport[r, c] = "Dummy Line Class Option (If Any)";
                sctFormats[r, c] = MyCellFormat.Text;
                sctSizes[c] = 20;
            }

            // Data rows are written in REST_TAG order, not in list order.
            foreach (var spt in sPECIAL_REST_TBLs.OrderBy(x => x.REST_TAG))
            {
                r++;
                c = -1;
                c++;
                {
                    sctSupport[r, c] = spt.JOBNO;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
                c++;
                {
                    sctSupport[r, c] = spt.REST_TAG;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
                c++;
                {
                    sctSupport[r, c] = spt.REST_TYPE_STR;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
                c++;
                {
                    sctSupport[r, c] = spt.REST_D_PSIZE;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
                c++;
                {
                    sctSupport[r, c] = spt.REST_D_LENGTH;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
                c++;
                {
                    sctSupport[r, c] = spt.REST_D_CLASSOPT;
                    sctFormats[r, c] = MyCellFormat.Parameter;
                }
            }
            MyExcel ex = new MyExcel(ref xlsPath);
            // If MyExcel reports no workbook, the method returns without adding a sheet or calling
            // Close.
            if (ex.IsExcelCreated == true)
            {
                ex.AddWorkSheet("SS_List", sctSupport, sctFormats, sctSizes, sctResult);
            }
            else
            {
                return;
            }
            ex.Close();

        }
        public static void ImportpeicalSupportList(List<USER_REST_TBL> sPECIAL_REST_TBLs, string _xlsPath)
        {
            // The file is opened read-only. Records are appended to the given list, which is never
            // cleared, so existing entries stay.
            using (var xl = SpreadsheetDocument.Open(_xlsPath, false))
            {
                var wbPart = xl.WorkbookPart;
                var stringTable = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault()?.SharedStringTable;
                var worksheetPart = wbPart.WorksheetParts.First();
                Worksheet ws = null;
                // A workbook with a single sheet is read whatever that sheet is named. With
                // several sheets, only one named "SS_List" is read; if none has that name, the
                // method returns and the list is unchanged.
                if (wbPart.Workbook.Sheets.Count() == 1)
                {
                    ws = worksheetPart.Worksheet;
                }
                else
                {
                    var relId = wbPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("SS_List"))?.Id;
                    if (relId != null)
                    {
                        ws = ((WorksheetPart)wbPart.GetPartById(relId)).Worksheet;
                    }
                }
                if (ws == null) return;
                var cells = ws.Descendants<Cell>();
                var rows = ws.Descendants<Row>();
                int indProject = -1;
                int indTag = -1;
                int indSupptype = -1;
                int indDsize = -1;
                int indDlength = -1;
                int indDClassOption = -1;
                // The column count comes from the cells present in the first row, and each cell
                // fills the slot of the column named in its cell reference; a cell beyond the
                // header's columns overflows the array.
                string[,] strall = new string[rows.Count(), rows.First().Elements<Cell>().Count()];
                // r indexes Row elements in document order, so grid row 0 is the first stored row,
                // which is taken as the header.
                int r = -1;
                int c = -1;
                var shardStringTable = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                foreach (Row row in rows)
                {
                    r++;
                    foreach (Cell cell in row.Elements<Cell>())
                    {
                        // The column index comes from the cell reference when present, so a
                        // skipped blank cell leaves its slot empty; otherwise the next slot is used.
                        c++;
                        if (cell.CellReference != null && cell.CellReference.HasValue)
                        {
                            // For example, reference "C5" gives index 2, so the value lands in
                            // column 2 even if cells A5 and B5 are not stored.
                            int refIndex = ColumnIndexOf(cell.CellReference.Value);
                            if (refIndex >= 0) c = refIndex;
                        }
                        if (cell.DataType != null)
                        {
                            // Shared strings are looked up by the index stored in the cell.
                            // Without a shared string part, the slot stays null.
                            if (cell.DataType.Value == CellValues.SharedString)
                            {
                                if (shardStringTable != null)
                                {
                                    strall[r, c] = shardStringTable.SharedStringTable.ElementAt(cell.CellValue.Text.ToInt32()).InnerText;
                                }
                            }
                            else if (cell.DataType.Value == CellValues.Boolean)
                            {
                                // A stored "0" becomes "FALSE"; any other stored value becomes
                                // "TRUE".
                                switch (cell.CellValue.Text)
                                {
                                    case "0":
                                        strall[r, c] = "FALSE";
                                        break;
                                    default:
                                        strall[r, c] = "TRUE";
                                        break;
                                }
                            }
                            else if (cell.DataType.Value == CellValues.String)
                            {
                                // Other explicit types, such as inline strings, match none of
                                // these branches and leave the slot null.
                                strall[r, c] = cell.CellValue.InnerText ?? "";
                            }
                        }
                        else
                        {
                            // An untyped cell keeps its stored text as-is, so a number comes
                            // through as written in the file, such as "12.5".
                            if (cell.CellValue == null)
                            {
                                strall[r, c] = "";
                            }
                            else
                            {
                                strall[r, c] = cell.CellValue.InnerText;
                            }
                        }
                    }
                    c = -1;
                } // next loop of rows
                for (int i = 0; i < strall.GetLength(0); i++)
                {
                    if (i == 0)
                    {
                        for (int j = 0; j < strall.GetLength(1); j++)
                        {
                            // The header match uses the text before the first "(", trimmed and
                            // upper-cased: "Dummy Size (If Any)" becomes "DUMMY SIZE". Headers
                            // that match none of the cases are ignored.
                            switch (strall[i, j].Split('(')[0].Trim().ToUpper())
                            {
                                case "PROJECT NO":
                                    indProject = j;
                                    break;
                                case "TAG NO":
                                    indTag = j;
                                    break;
                                case "SUPPORT TYPES":
                                    indSupptype = j;
                                    break;
                                case "DUMMY SIZE":
                                    indDsize = j;
                                    break;
                                case "DUMMY LENGTH":
                                    indDlength = j;
                                    break;
                                case "DUMMY LINE CLASS OPTION":
                                    indDClassOption = j;
                                    break;
                            }
                        }
                    }
                    else if (i > 0)
                    {
                        // All six headers must be found, or no row is imported at all. A data row
                        // with a blank cell still adds a record, with null in that field.
                        if (indProject != -1 && indTag != -1 && indSupptype != -1 && indDsize != -1 && indDlength != -1 && indDClassOption != -1)
                        {
                            sPECIAL_REST_TBLs.Add(new USER_REST_TBL()
                            {
                                JOBNO = strall[i, indProject],
                                REST_TAG = strall[i, indTag],
                                REST_TYPE_STR = strall[i, indSupptype],
                                REST_D_PSIZE = strall[i, indDsize],
                                REST_D_LENGTH = strall[i, indDlength],
                                REST_D_CLASSOPT = strall[i, indDClassOption]
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the leading letters as a base-26 number with A as 1 and returns it minus one. For
        /// "AB12": A gives 1, then B gives 1*26+2=28, so the result is 27. A reference with no
        /// leading letter returns -1, and the caller then keeps its running counter.
        /// </summary>
        private static int ColumnIndexOf(string cellReference)
        {
            int index = 0;
            foreach (char ch in cellReference)
            {
                if (!char.IsLetter(ch)) break;
                index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            }
            return index - 1;
        }
    }
}
