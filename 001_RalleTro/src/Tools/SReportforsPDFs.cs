/*
 * Gathers and exports report data from a model held as element, coordinate, bend, restraint, load
 * and other tables. Return_Nodes_Overwrapped finds nodes where two elements lie along the same
 * line, and IsOnlyOneOverwrapped tests whether a set of volume boxes touches exactly one element.
 * AssignDataTosPDFsReport copies into a second SReport the rows of each table that belong to one
 * file. ExportExcelFile writes a 20-column string grid to a one-sheet xlsx, and ConstructCell
 * picks each cell's type and style from a column code and the unit fields FUNITS2, DISUNITS and
 * COOR_UNIT_L.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Appends to the caller's list every node where two elements overlap, either leaving or
        /// entering the node in the same direction or doubling back through it.
        /// </summary>
        public void Return_Nodes_Overwrapped(ref List<int> nODES_Overwrapped)
        {
            // Elements with EL_REF_PSIZE "-1", or whose EL_RBAUX is in RBIDswZeroWgt, are left out
            // of all three joins.
            List<int> eL_IDs_EQ = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" || RBIDswZeroWgt.Contains(r.EL_RBAUX)).Select(r => r.EL_ID).ToList();
            // This self-join pairs elements that share a start node, and a pair counts when the
            // dot product of their EL_REF_V components exceeds 0.99. For unit vectors that means
            // they point within about 8 degrees of each other. Each pair matches twice, as (a,b)
            // and as (b,a).
            var entries = from r1 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID))
                          join r2 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID)) on r1.EL_FROM equals r2.EL_FROM
                          where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99

                          select new
                          {
                              r1 = r1,
                          };
            IEnumerable<int> nODES_Overwrapped1 = entries.Select(a => a.r1.EL_FROM);
            nODES_Overwrapped.AddRange(nODES_Overwrapped1);

            // Same test for two elements that end at the same node.
            var entries2 = from r1 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID))
                           join r2 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID)) on r1.EL_TO equals r2.EL_TO
                           where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99

                           select new
                           {
                               r1 = r1,
                           };
            IEnumerable<int> nODES_Overwrapped2 = entries2.Select(a => a.r1.EL_TO);
            nODES_Overwrapped.AddRange(nODES_Overwrapped2);

            // Here one element ends where the other starts. A dot product below -0.99 means the
            // second runs back over the first, e.g. (1,0,0) followed by (0.999,0,0)… reversed as
            // (-1,0,0) gives -1.
            var entries3 = from r1 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID))
                           join r2 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID)) on r1.EL_TO equals r2.EL_FROM
                           where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) < -0.99

                           select new
                           {
                               r1 = r1,
                           };
            IEnumerable<int> nODES_Overwrapped3 = entries3.Select(a => a.r1.EL_TO);
            nODES_Overwrapped.AddRange(nODES_Overwrapped3);
            // Drops the duplicates that the symmetric pairs produce, plus any already in the list.
            // Assigning a new list replaces the caller's reference through ref.
            nODES_Overwrapped = nODES_Overwrapped.Distinct().ToList();
        }


        /// <summary>
        /// Returns false only when the file cannot be created, after showing the error in a message
        /// box. Any failure after that point throws. strdata needs at least one row and 20 columns,
        /// or the indexing below throws.
        /// </summary>
        public bool ExportExcelFile(string filePath, string sheetName, string[,] strdata, MyCellFormat[,] cell_format)
        {
            int intmaxr = 0;
            DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument;

            try
            {
                // Create a spreadsheet document by supplying the filepath.
                // By default, AutoSave = true, Editable = true, and Type = xlsx.
                spreadsheetDocument =
                    DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Create(filePath,
                    DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Warning", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                spreadsheetDocument = null;
                return false;
            }

            // Add a WorkbookPart to the document.
            DocumentFormat.OpenXml.Packaging.WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();
            workbookpart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();

            // Add a WorksheetPart to the WorkbookPart.
            DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart = workbookpart.AddNewPart<DocumentFormat.OpenXml.Packaging.WorksheetPart>();
            worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();


            // Add Sheets to the Workbook.
            DocumentFormat.OpenXml.Spreadsheet.Sheets sheets =
                workbookpart.Workbook.AppendChild<DocumentFormat.OpenXml.Spreadsheet.Sheets>(new DocumentFormat.OpenXml.Spreadsheet.Sheets());

            // Append a new worksheet and associate it with the workbook.
            DocumentFormat.OpenXml.Spreadsheet.Sheet sheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet()
            {
                Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = sheetName
            };
            sheets.Append(sheet);


            // Add Part for sytles
            DocumentFormat.OpenXml.Packaging.WorkbookStylesPart wbsp = workbookpart.AddNewPart<DocumentFormat.OpenXml.Packaging.WorkbookStylesPart>();
            // The style indices 1 to 5 that ConstructCell sets refer to cell formats in this
            // stylesheet.
            wbsp.Stylesheet = CreateStylesheet();
            wbsp.Stylesheet.Save();

            workbookpart.Workbook.Save();

            // Get the sheetData cell table.
            DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData = worksheetPart.Worksheet.AppendChild<DocumentFormat.OpenXml.Spreadsheet.SheetData>(
                    new DocumentFormat.OpenXml.Spreadsheet.SheetData());


            // Constructing header
            intmaxr = strdata.GetLength(0);

            // Create the first Row of the excel file
            DocumentFormat.OpenXml.Spreadsheet.Row row = new DocumentFormat.OpenXml.Spreadsheet.Row();
            // Header cells use style 1. Force and displacement columns get the unit appended, e.g.
            // "FX" with FUNITS2 "kN" becomes "FX, kN".
            row.Append(ConstructCell(strdata[0, 0], 1),
                       ConstructCell(strdata[0, 1], 1),
                       ConstructCell(strdata[0, 2], 1),
                       ConstructCell(strdata[0, 3], 1),
                       ConstructCell(strdata[0, 4], 1),
                       ConstructCell(strdata[0, 5], 1),
                       ConstructCell(strdata[0, 6], 1),
                       ConstructCell(strdata[0, 7], 1),
                       ConstructCell(strdata[0, 8], 1),
                       ConstructCell(strdata[0, 9], 1),
                       ConstructCell(strdata[0, 10] + ", " + FUNITS2, 1),
                       ConstructCell(strdata[0, 11] + ", " + FUNITS2, 1),
                       ConstructCell(strdata[0, 12] + ", " + FUNITS2, 1),
                       ConstructCell(strdata[0, 13] + ", " + DISUNITS, 1),
                       ConstructCell(strdata[0, 14] + ", " + DISUNITS, 1),
                       ConstructCell(strdata[0, 15] + ", " + FUNITS2, 1),
                       ConstructCell(strdata[0, 16] + ", " + FUNITS2, 1),
                       ConstructCell(strdata[0, 17] + ", " + DISUNITS, 1),
                       ConstructCell(strdata[0, 18] + ", " + DISUNITS, 1),
                       ConstructCell(strdata[0, 19], 1)
                       );
            sheetData.AppendChild(row);


            
            
            // Codes per column: 4 for columns 0 and 5, 3 for coordinates 1 to 3, 2 for text, 5 for
            // forces 10 to 12 and 15 to 16, and 6 for displacements 13 to 14 and 17 to 18.
            for (int i = 1; i < intmaxr; i++)
            {
                row = new DocumentFormat.OpenXml.Spreadsheet.Row();
                row.Append(ConstructCell(strdata[i, 0], 4),
                   ConstructCell(strdata[i, 1],  3),
                   ConstructCell(strdata[i, 2],  3),
                   ConstructCell(strdata[i, 3],  3),
                   ConstructCell(strdata[i, 4], 2),
                   ConstructCell(strdata[i, 5], 4),
                   ConstructCell(strdata[i, 6], 2),
                   ConstructCell(strdata[i, 7], 2),
                   ConstructCell(strdata[i, 8], 2),
                   ConstructCell(strdata[i, 9], 2),
                   ConstructCell(strdata[i, 10], 5),
                   ConstructCell(strdata[i, 11], 5),
                   ConstructCell(strdata[i, 12], 5),
                   ConstructCell(strdata[i, 13], 6),
                   ConstructCell(strdata[i, 14], 6),
                   ConstructCell(strdata[i, 15], 5),
                   ConstructCell(strdata[i, 16], 5),
                   ConstructCell(strdata[i, 17], 6),
                   ConstructCell(strdata[i, 18], 6),
                   ConstructCell(strdata[i, 19], 2));
                sheetData.AppendChild(row);
            }




            // The worksheet is saved only after all rows are appended, so its saved XML holds the
            // full SheetData.
            worksheetPart.Worksheet.Save();

            // With the default AutoSave, disposing writes the parts and closes the file. Until
            // this point the file stays open.
            spreadsheetDocument.Dispose();

            return true;
        }
        /// <summary>
        /// Maps a column code to a cell type and style index. Codes 1 and 2 mean text styled with
        /// the code itself, 3 means coordinates, and 4 means fixed two-decimal. Code 5 means
        /// forces, and any other code falls through to the displacement branch.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Cell ConstructCell(string value, int dataType)
        {
            DocumentFormat.OpenXml.Spreadsheet.Cell cell1 = new DocumentFormat.OpenXml.Spreadsheet.Cell()
            {
                CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(value)
            };

            if (dataType == 1 || dataType == 2) //String
            {
                cell1.DataType = new DocumentFormat.OpenXml.EnumValue<CellValues>(CellValues.String);
                cell1.StyleIndex = (uint)dataType;
            }
                
            else if (dataType == 3) // Coordinates: String or number
            {
                
                // Inch coordinates are written as text with style 2. Other length units are
                // written as numbers with style 3.
                if (COOR_UNIT_L == Unit_Ls.inch)
                {
                    cell1.DataType = new DocumentFormat.OpenXml.EnumValue<CellValues>(CellValues.String);
                    cell1.StyleIndex = 2;
                }
                else
                {
                    cell1.DataType = new DocumentFormat.OpenXml.EnumValue<CellValues>(CellValues.Number);
                    cell1.StyleIndex = (uint)3;
                }
            }
            else if (dataType == 4)
            {
                // No DataType is set, so the spreadsheet reads the value as a number.
                cell1.StyleIndex = (uint)4; // 2 decimals, can be used in thermal or weight case
            }
            else if (dataType == 5)
            {
                // Example: FUNITS2 "kN" gives style 5, and any other force unit gives style 4.
                if (FUNITS2 == "kN")
                    cell1.StyleIndex = (uint)5; // 0 decimal, can be used in restrain cases
                else
                    cell1.StyleIndex = (uint)4; // 2 decimal, can be used in restrain cases
            }
            else
            {
                // DISUNITS "mm" or "mm." gives style 4, and every other unit gives style 5.
                if (DISUNITS=="mm" || DISUNITS=="mm.")
                    cell1.StyleIndex = (uint)4; // 2 decimals, can be used in load cases
                else
                    cell1.StyleIndex = (uint)5; // 0 decimal, can be used in load cases
            }
            return cell1;
        }


        /// <summary>
        /// Returns true only when vBoxes1 overlaps the boxes of exactly one element. In that case
        /// vBoxes2 holds that element's boxes and _eLID its ID. If two elements overlap, it returns
        /// false with _eLID set to the second one found. If none overlap, _eLID is 0 and vBoxes2 is
        /// empty.
        /// </summary>
        public bool IsOnlyOneOverwrapped(List<VBOX> vBoxes1, out List<VBOX> vBoxes2, out int _eLID)
        {
            bool result = false;
            vBoxes2 = new List<VBOX>();
            int eLID = 0;
            // A check against all boxes at once skips the per-element loop when nothing overlaps
            // at all.
            if (VBOX.GetOverWrappedVolPercentage(VBoxes, vBoxes1, false) > 0)
            {
                int elc = 0;
                foreach (var r1 in CII_EL_TBLs)
                {
                    var vbs1 = VBoxes.Where(r => r.EL_ID == r1.EL_ID).ToList();
                    if (VBOX.GetOverWrappedVolPercentage(vbs1, vBoxes1, false) > 0)
                    {
                        elc++;
                        eLID = r1.EL_ID;
                        // Stops at the second overlapping element, since one more is enough to
                        // make the result false.
                        if (elc > 1)
                        {
                            _eLID = eLID;
                            return result;
                        }
                    }
                }
                // elc can still be 0 here if the combined check found overlap but no single
                // element did. The result then stays false with eLID 0.
                if (elc == 1)
                {
                    result = true;
                    vBoxes2 = VBoxes.Where(r => r.EL_ID == eLID).ToList();
                }
            }
            _eLID = eLID;
            return result;
        }


        /// <summary>
        /// Copies into sReport the rows of each table that belong to file fILE_ID. Rows are
        /// appended, so anything already in sReport stays, and a second call for the same file adds
        /// the rows again.
        /// </summary>
        public void AssignDataTosPDFsReport(int fILE_ID, SReport sReport, List<int> nODES_Continued)
        {
            // The node set starts as the start and end nodes of this file's elements. Later steps
            // widen it.
            List<int> nODES = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_TO)).Distinct().ToList();
            List<int> rBAUXs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_RBAUX).ToList();
            List<int> bEND_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_BENDAUX).ToList();
            // End nodes of this file's bend elements. Elements starting at these nodes are pulled
            // in even when they carry another file ID.
            List<int> nODEsforBends = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();
            // Some elements are on the root direcotry of the ISO file.

            foreach (var r in CII_BEND_TBLs.Where(r => nODES.Contains(r.BEND_REF_NODE)))
            {
                // The Where filter is evaluated lazily. Nodes added here are therefore seen when
                // later bends in the table are tested.
                if (r.BEND_NODE1 > 0) nODES.Add(r.BEND_NODE1);
                if (r.BEND_NODE2 > 0) nODES.Add(r.BEND_NODE2);
                if (r.BEND_NODE3 > 0) nODES.Add(r.BEND_NODE3);
            }
            var a = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID || nODEsforBends.Contains(r.EL_FROM)).OrderBy(r => r.EL_ID); // Bends are in the root directory.
            sReport.CII_EL_TBLs.AddRange(a);

            // Adds end nodes of every element now in sReport, including elements pulled in through
            // bends and any rows already there.
            var nODES2 = sReport.CII_EL_TBLs.Where(r => !nODES.Contains(r.EL_TO)).Select(r => r.EL_TO);
            if (nODES2.Count() > 0) nODES.AddRange(nODES2);


            // Coordinates are kept for every node in the widened set, plus the bend end nodes.
            var e = CII_COOR_TBLs.Where(r => nODES.Contains(r.COOR_NODE) || nODEsforBends.Contains(r.COOR_NODE));
            sReport.CII_COOR_TBLs.AddRange(e);


            var r1 = CII_BEND_TBLs.Where(r => bEND_IDs.Contains(r.BEND_ID));
            if (r1.Count() > 0)
            {
                sReport.CII_BEND_TBLs.AddRange(r1);
            }


            // A connection row is kept when either of its two nodes is in the set.
            var r4 = CNODE_TBLs.Where(r => nODES.Contains(r.NODE) || nODES.Contains(r.CNODE));
            if (r4.Count() > 0)
            {
                sReport.CNODE_TBLs.AddRange(r4);
            }



            // If this instance has any continuation rows, sReport's continued nodes come from this
            // file's rows alone. Otherwise the caller's list is used as given.
            if (CONTINUATION_TBLs.Count() > 0)
            {
                sReport.CONTINUATION_TBLs.AddRange(CONTINUATION_TBLs.Where(r => r.CONTI_FID == fILE_ID));
                sReport.NODES_Continued = sReport.CONTINUATION_TBLs.Select(r => r.CONTI_NODE).ToList();
            }
            else
            {
                sReport.NODES_Continued = nODES_Continued;
            }



            // This filter and the ones after it drop nodes listed in sReport.NODES_ContinuedOnly.
            // They run after NODES_Continued has been assigned above.
            var r5 = CII_REST_TBLs.Where(r => nODES.Contains(r.REST_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.REST_NODE));
            if (r5.Count() > 0)
            {
                sReport.CII_REST_TBLs.AddRange(r5);

            }


            // Rigids are matched through EL_RBAUX of this file's own elements, not of elements
            // pulled in through bends.
            var r6 = CII_RIGID_TBLs.Where(r => rBAUXs.Contains(r.RIGI_ID));
            if (r6.Count() > 0)
            {
                sReport.CII_RIGID_TBLs.AddRange(r6);

            }


            var r7 = LOADS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (r7.Count() > 0)
            {
                sReport.LOADS_TBLs.AddRange(r7);
            }


            var r8 = DISPLACEMENTS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (r8.Count() > 0)
            {
                sReport.DISPLACEMENTS_TBLs.AddRange(r8);
            }

            var r9 = L_HANGERS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (r9.Count() > 0)
            {
                sReport.L_HANGERS_TBLs.AddRange(r9);
            }

            var r10 = REF_NODENAME_TBLs.Where(r => nODES.Contains(r.NNAM_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NNAM_NODE));
            if (r10.Count() > 0)
            {
                sReport.REF_NODENAME_TBLs.AddRange(r10);
            }

            var r11 = REST_NOTE_TBLs.Where(r => nODES.Contains(r.REST_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.REST_NODE));
            if (r11.Count() > 0)
            {
                sReport.REST_NOTE_TBLs.AddRange(r11);
            }


            // Reducers are matched through the positive EL_REDAUX of every element in sReport,
            // including elements pulled in through bends.
            var r12 = CII_REDU_TBLs.Where(r => sReport.CII_EL_TBLs.Where(x => x.EL_REDAUX > 0).Select(x => x.EL_REDAUX).Contains(r.REDU_ID));
            if (r12.Count() > 0) sReport.CII_REDU_TBLs.AddRange(r12);
        }


    }
}
