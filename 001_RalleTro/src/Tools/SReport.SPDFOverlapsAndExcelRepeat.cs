/*
 * Several independent helpers of the partial SReport class work over the element, bend, coordinate
 * and related tables held by the instance. Return_Nodes_Overwrapped finds nodes where two elements
 * leave or enter in nearly the same direction. IsOnlyOneOverwrapped tests whether a set of volume
 * boxes overlaps exactly one element. AssignDataTosPDFsReport copies the rows belonging to one
 * file ID into another SReport. ExportExcelFile writes a 20-column string grid to a single-sheet
 * workbook, and ConstructCell picks each cell's type and style from a column code and the current
 * unit settings.
 */
using ADODB;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static RalleTro.Tools.ReferTables;
using static RalleTro.Tools.Utility;
using static System.Math;
namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region

        /// <summary>
        /// Appends the overlapping nodes to the caller's list and then replaces that list with a
        /// de-duplicated copy, so earlier contents are kept but their duplicates are removed too.
        /// </summary>
        public void Return_Nodes_Overwrapped(ref List<int> nODES_Overwrapped)
        {
            // Elements with EL_REF_PSIZE "-1", or whose EL_RBAUX is listed in RBIDswZeroWgt, are
            // left out of both joins below.
            var eL_IDs_EQ = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" || RBIDswZeroWgt.Contains(r.EL_RBAUX)).Select(r => r.EL_ID).ToList();//exclude elements with rigids
            /////////////detect as overwrapped if sharing same FROMs in nearly the same direction
            var q2_FROM = from r1 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID))
                          join r2 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID)) on r1.EL_FROM equals r2.EL_FROM
                          where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99
                          select new { r1, r2 };
            // Each match is two different elements sharing a FROM node whose direction vectors
            // have a dot product above 0.99. For unit vectors that is an angle under about 8.1
            // degrees. Opposite directions give about -1 and never match. Both (a,b) and (b,a)
            // match, so each such node is added at least twice.
            var FROMs = q2_FROM.Select(a => a.r1.EL_FROM);
            nODES_Overwrapped.AddRange(FROMs);
            /////////////detect as overwrapped if sharing same TOs in nearly the same direction
            var q_TO = from r1 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID))
                       join r2 in CII_EL_TBLs.Where(r => !eL_IDs_EQ.Contains(r.EL_ID)) on r1.EL_TO equals r2.EL_TO
                       where r1.EL_ID != r2.EL_ID && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99
                       select new { r1, r2 };
            // Same test on shared TO nodes; a node can appear from both the FROM and the TO pass.
            var TOs = q_TO.Select(a => a.r1.EL_TO);
            nODES_Overwrapped.AddRange(TOs);
            // The reassignment reaches the caller only because the parameter is passed by ref.
            nODES_Overwrapped = nODES_Overwrapped.Distinct().ToList();
        }
        /// <summary>
        /// Returns false only if the file cannot be created; later failures are not caught here.
        /// </summary>
        public bool ExportExcelFile(string filePath, string sheetName, string[,] strdata, MyCellFormat[,] cell_format)//2021.12.30追加
        {
            int rowcount = 0;
            SpreadsheetDocument excelDoc;
            // Create a spreadsheet document by supplying the filepath
            try
            {
                // On failure (bad path, file in use) a message box is shown and nothing is
                // written.
                excelDoc = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

            // The workbook part must exist before the worksheet and styles parts can be added
            // under it.
            WorkbookPart wbPart = excelDoc.AddWorkbookPart();
            wbPart.Workbook = new Workbook();

            // Add a new worksheet part to the workbook.
            WorksheetPart wsp = wbPart.AddNewPart<WorksheetPart>();
            wsp.Worksheet = new Worksheet();
            Sheets sheets = wbPart.Workbook.AppendChild(new Sheets());

            // The sheet entry links to the worksheet part through the relationship ID; SheetId 1
            // is fixed because only one sheet is written.
            Sheet sheet = new Sheet()
            {
                Id = wbPart.GetIdOfPart(wsp),
                SheetId = 1,
                Name = sheetName
            };
            sheets.Append(sheet);

            WorkbookStylesPart wbsp = wbPart.AddNewPart<WorkbookStylesPart>();
            // ConstructCell uses style indices 1 to 5, so the stylesheet must define cell formats
            // at least up to index 5.
            wbsp.Stylesheet = CreateStylesheet();
            wbsp.Stylesheet.Save();
            wbPart.Workbook.Save();

            // openxml smpav data->https://github.com/OfficeDev/Open-XML-SDK/blob/main/samples/SmpaSample/SmpaSample/ExcelModule.cs

            SheetData sheetData = wsp.Worksheet.AppendChild(new SheetData());

            // Row 0 is the header. strdata needs at least one row and 20 columns, or the indexing
            // below throws IndexOutOfRangeException.
            rowcount = strdata.GetLength(0);
            {
                Row tmpRow = new Row();
                // Header cells use style 1. Columns 10–12, 15 and 16 get the force unit and 13,
                // 14, 17 and 18 the displacement unit, e.g. "Fx" with FUNITS2 "kN" becomes "Fx,
                // kN".
                tmpRow.Append(
                    ConstructCell(strdata[0, 0], 1),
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
                sheetData.AppendChild(tmpRow);
            }

            // Column codes: 0 and 5 use code 4, 1–3 are coordinates (3), 10–12, 15 and 16 are
            // forces (5), 13, 14, 17 and 18 are displacements (6), and the rest are text (2).
            // Columns past 19 are ignored.
            for (int i = 1; i < rowcount; i++)
            {
                Row tmpRow = new Row();
                tmpRow.Append(
                    ConstructCell(strdata[i, 0], 4),
                    ConstructCell(strdata[i, 1], 3),
                    ConstructCell(strdata[i, 2], 3),
                    ConstructCell(strdata[i, 3], 3),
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
                    ConstructCell(strdata[i, 19], 2)
                    );
                sheetData.AppendChild(tmpRow);
            }

            // Saving the worksheet and then disposing the document writes the package to filePath.
            wsp.Worksheet.Save();

            // Close the document.
            excelDoc.Dispose();

            return true;
        }
        /// <summary>
        /// The value is always stored as the given text. Only the cell type and the style index
        /// depend on dataType and on COOR_UNIT_L, FUNITS2 and DISUNITS.
        /// </summary>
        private Cell ConstructCell(string value, int  dataType)
        {
            Cell cell = new Cell();
            cell.CellValue = new CellValue(value);
            if (dataType == 1 || dataType == 2)//std string
            {
                cell.DataType = new EnumValue<CellValues>(CellValues.String);
                // For codes 1 and 2 the style index equals the code: 1 for headers, 2 for plain
                // text.
                cell.StyleIndex = (UInt32Value)(uint)dataType;
            }
            else if(dataType==3)//coor[mm]
            {
                // Inch coordinates stay text with style 2. Any other unit is written as a number
                // with style 3.
                switch (COOR_UNIT_L) 
                {
                    case Unit_Ls.inch:////inch必要
                        cell.DataType = new EnumValue<CellValues>(CellValues.String);
                        cell.StyleIndex = (UInt32Value)2u;
                        break;
                    default://mm、m---そのまま
                        cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                        cell.StyleIndex = (UInt32Value)3u;
                        break;
                }
            }
            else if (dataType == 4)
            {
                // No DataType is set here or for codes 5 and 6, so the spreadsheet format reads
                // the value as a number.
                cell.StyleIndex = (UInt32Value)4u;
            }
            else if (dataType == 5)//3桁--小数点第3位**.**** form値
            {
                // For example, FUNITS2 "N" gives style 4 and "kN" gives style 5.
                if (FUNITS2 == "kN") { cell.StyleIndex = 5; }
                else { cell.StyleIndex = 4; }
            }
            else //reactions-dis-mm-vs-m
            {
                // For example, DISUNITS "mm" gives style 4 and "m" gives style 5.
                if (DISUNITS == "mm" || DISUNITS == "mm.") { cell.StyleIndex = 4; }
                else { cell.StyleIndex = 5; }
            }
            return cell;
        }
        /// <summary>
        /// oneが引っかかるか返す
        /// 引っかかるならvoxes2に入れる
        /// </summary>
        public bool IsOnlyOneOverwrapped(List<VBOX> vBoxes1, out List<VBOX> vBoxes2, out int _eLID)
        {
            // Possible results: no overlap at all gives false, an ID of 0 and an empty vBoxes2.
            // Exactly one overlapping element gives true, its ID and its boxes. Two or more give
            // false and the ID of the second element found.
            bool isTrue = false;
            vBoxes2 = new List<VBOX>();
            int eLID = 0;
            // This check against all boxes skips the per-element loop when nothing overlaps.
            if (VBOX.GetOverWrappedVolPercentage(VBoxes, vBoxes1) > 0)
            {
                //investigate how many times elements are involved int intersection
                int cnt = 0;
                foreach (CII_EL_TBL r1 in CII_EL_TBLs)
                {
                    // An element's boxes are those in VBoxes with its EL_ID.
                    var vBoxes0 = VBoxes.Where(r => r.EL_ID == r1.EL_ID).ToList();
                    if (VBOX.GetOverWrappedVolPercentage(vBoxes0, vBoxes1) > 0)
                    {
                        cnt++;
                        eLID = r1.EL_ID;
                        // The loop stops at the second hit, because more elements cannot make the
                        // answer true.
                        if (cnt > 1)
                        {
                            _eLID = eLID;
                            return isTrue;//no detection
                        }
                    }
                }
                // cnt can still be 0 if the overlapping boxes belong to no element in CII_EL_TBLs;
                // the result is then false with an ID of 0.
                if (cnt == 1)
                {
                    isTrue = true;
                    vBoxes2 = VBoxes.Where(r => r.EL_ID == eLID).ToList();
                }
            }
            _eLID = eLID;
            return isTrue;
        }
        /// <summary>
        /// Reads this instance's tables and appends the rows tied to fILE_ID into sReport's tables.
        /// Elements come first, because later filters read sReport.CII_EL_TBLs and the grown nODES
        /// list.
        /// </summary>
        public void AssignDataTosPDFsReport(int fILE_ID, SReport sReport, List<int> nODES_Continued)
        {
            ////////////////
            List<int> nODES = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_TO)).Distinct().ToList();
            // Rigid and bend references of this file's elements; bEND_IDs and nODEsforBends keep
            // only elements with a positive EL_BENDAUX.
            List<int> rBAUXs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_RBAUX).ToList();
            List<int> bEND_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_BENDAUX).ToList();
            List<int> nODEsforBends = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();
            // Bends whose reference node lies in this file add their positive intermediate nodes,
            // so those coordinates and attached data are included.
            foreach (var r in CII_BEND_TBLs.Where(r => nODES.Contains(r.BEND_REF_NODE)))//comp bend----nodes excluded!!!!!!!
            {
                if (r.BEND_NODE1 > 0) nODES.Add(r.BEND_NODE1);
                if (r.BEND_NODE2 > 0) nODES.Add(r.BEND_NODE2);
                if (r.BEND_NODE3 > 0) nODES.Add(r.BEND_NODE3);
            }
            // Elements starting at a bend element's TO node are taken even from other files,
            // ordered by EL_ID.
            var tmp_EL_TBLs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID || nODEsforBends.Contains(r.EL_FROM)).OrderBy(r => r.EL_ID);//include bend from node

            /////////unmodified to be exported
            sReport.CII_EL_TBLs.AddRange(tmp_EL_TBLs);

            // TO nodes of those extra elements are added so that their coordinates and data are
            // also copied.
            var newNodes = sReport.CII_EL_TBLs.Where(r => !nODES.Contains(r.EL_TO)).Select(r => r.EL_TO);
            if (newNodes.Count() > 0) nODES.AddRange(newNodes);

            var tmp_COOR_TBLs = CII_COOR_TBLs.Where(r => nODES.Contains(r.COOR_NODE) || nODEsforBends.Contains(r.COOR_NODE));////////coors for comp.bends included
            sReport.CII_COOR_TBLs.AddRange(tmp_COOR_TBLs);

            // Bends are chosen by the IDs found on this file's elements only, not on the extra
            // elements.
            var tmp_BEND_TBLs = CII_BEND_TBLs.Where(r => bEND_IDs.Contains(r.BEND_ID));
            if (tmp_BEND_TBLs.Count() > 0) sReport.CII_BEND_TBLs.AddRange(tmp_BEND_TBLs);

            var tmp_CNODE_TBLs = CNODE_TBLs.Where(r => nODES.Contains(r.NODE) || nODES.Contains(r.CNODE));
            if (tmp_CNODE_TBLs.Count() > 0) sReport.CNODE_TBLs.AddRange(tmp_CNODE_TBLs);

            // If any continuation rows exist, the continued nodes come from this file's rows,
            // which may be an empty list. Otherwise the caller's list is used.
            if (CONTINUATION_TBLs.Count() > 0)
            {
                /////////add in consideration of continuation
                sReport.CONTINUATION_TBLs.AddRange(CONTINUATION_TBLs.Where(r => r.CONTI_FID == fILE_ID));
                sReport.NODES_Continued = sReport.CONTINUATION_TBLs.Select(r => r.CONTI_NODE).ToList();
            }
            else
            {
                sReport.NODES_Continued = nODES_Continued;
            }
            // This and the following node-based filters skip nodes listed in
            // sReport.NODES_ContinuedOnly.
            var tmp_CII_REST_TBLs = CII_REST_TBLs.Where(r => nODES.Contains(r.REST_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.REST_NODE));
            if (tmp_CII_REST_TBLs.Count() > 0) sReport.CII_REST_TBLs.AddRange(tmp_CII_REST_TBLs);

            // Rigids are matched by this file's EL_RBAUX values, which include non-positive ones.
            var tmp_CII_RIGID_TBLs = CII_RIGID_TBLs.Where(r => rBAUXs.Contains(r.RIGI_ID));
            if (tmp_CII_RIGID_TBLs.Count() > 0) sReport.CII_RIGID_TBLs.AddRange(tmp_CII_RIGID_TBLs);

            var tmp_LOADS_TBLs = LOADS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (tmp_LOADS_TBLs.Count() > 0) sReport.LOADS_TBLs.AddRange(tmp_LOADS_TBLs);

            var tmp_DISPLACEMENTS_TBLs = DISPLACEMENTS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (tmp_DISPLACEMENTS_TBLs.Count() > 0) sReport.DISPLACEMENTS_TBLs.AddRange(tmp_DISPLACEMENTS_TBLs);

            var tmp_HANGERS_TBLs = L_HANGERS_TBLs.Where(r => nODES.Contains(r.NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NODE));
            if (tmp_HANGERS_TBLs.Count() > 0) sReport.L_HANGERS_TBLs.AddRange(tmp_HANGERS_TBLs);

            var tmp_NODENAME_TBLs = REF_NODENAME_TBLs.Where(r => nODES.Contains(r.NNAM_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.NNAM_NODE));
            if (tmp_NODENAME_TBLs.Count() > 0) sReport.REF_NODENAME_TBLs.AddRange(tmp_NODENAME_TBLs);//これはCONTで必要

            var tmp_REST_NOTE_TBLs = REST_NOTE_TBLs.Where(r => nODES.Contains(r.REST_NODE) && !sReport.NODES_ContinuedOnly.Contains(r.REST_NODE));
            if (tmp_REST_NOTE_TBLs.Count() > 0) sReport.REST_NOTE_TBLs.AddRange(tmp_REST_NOTE_TBLs);

            // Reducers are matched against positive EL_REDAUX values of every element now in
            // sReport, including the extra elements and any added earlier.
            var tmp_CII_REDU_TBLs = this.CII_REDU_TBLs.Where(r => sReport.CII_EL_TBLs.Where(x => x.EL_REDAUX > 0).Select(x => x.EL_REDAUX).Contains(r.REDU_ID));
            if (tmp_CII_REDU_TBLs.Count() > 0) sReport.CII_REDU_TBLs.AddRange(tmp_CII_REDU_TBLs);
        }
        #endregion
    }
}
