/*
 * Builds Excel worksheets from a list of SPDF records. ExportTagList gathers engineering tags from
 * each record's report by joining its rigid table to its element table. ExportsPDFList lists the
 * files themselves. Each method fills three parallel 2D arrays of the same size: cell text, cell
 * format, and hyperlink target. It also fills a column width array, hands these to
 * MyExcel.AddWorkSheet and closes the workbook. Both methods overwrite xlsPath and sPDFs on every
 * call. xlsPath is passed to MyExcel by ref, so XlsFolderName and XlsFileName reflect whatever
 * value it holds after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro;

namespace SPDFViewer {
    public class ExportsPDFListtoExcel {
        public List<SPDF> sPDFs;
        public string XlsFolderName => System.IO.Path.GetDirectoryName(xlsPath);
        public string XlsFileName => System.IO.Path.GetFileName(xlsPath);

        private string xlsPath = "";

        /// <summary>
        /// When targetFolderDuplicate is non-empty, every occurrence of it is removed from each
        /// link path. An empty value leaves the paths unchanged.
        /// </summary>
        public void ExportTagList(List<SPDF> _sPDFs, string _xlsPath, string targetFolderDuplicate) {
            xlsPath = _xlsPath;
            sPDFs = _sPDFs;

            List<ENG_TAG_TBL> engtags = new List<ENG_TAG_TBL>();
            string _LengthUnit = "";
            string _WeightUnit = "";
            bool isCheckUnit = true;


            foreach (var sPDF in sPDFs) {
                // This is an inner join: rigid rows with a tag number are matched to element rows
                // where RIGI_ID equals EL_RBAUX. A rigid with two matching elements yields two
                // rows, and one with no match is dropped. The query is deferred, so each Count()
                // and First() below runs it again.
                var results = sPDF.sReport.CII_RIGID_TBLs
                    .Where(r => r.RIGI_ENG_TAGNO != "")
                    .Join(sPDF.sReport.CII_EL_TBLs,
                    r1 => r1.RIGI_ID,
                    r2 => r2.EL_RBAUX, (r1, r2) => new { r1.RIGI_WGT, r1.RIGI_UNIT_WEIGHT, r1.RIGI_UNIT_WEIGHT_FOR_C2, r1.RIGI_REF_RBL, r1.RIGI_ENG_TAGNO, r1.RIGI_REF_RATI, r2.EL_FROM, r2.EL_TO, r2.EL_REF_AREA, r2.EL_UNIT_L, r2.EL_REF_LINENO, r2.EL_DX, r2.EL_DY, r2.EL_DZ, r2.EL_REF_PSIZE, r1.RIGI_REF_PSIZE });
                // The first record that yields rows sets both units. A later record whose first
                // row has a different weight unit clears them and turns checking off for good. For
                // example, with records in kg, kg and then lb, the headers end up as plain
                // "Length" and "Weight". Records without rows are skipped, and only the weight
                // unit is compared.
                if (isCheckUnit && _WeightUnit == "" && results.Count() > 0) {
                    _LengthUnit = results.First().EL_UNIT_L;
                    _WeightUnit = results.First().RIGI_UNIT_WEIGHT;
                } else if (isCheckUnit && _WeightUnit != "") {
                    if (results.Count() > 0) {
                        if (_WeightUnit != results.First().RIGI_UNIT_WEIGHT) {
                            _LengthUnit = "";
                            _WeightUnit = "";
                            isCheckUnit = false;
                        }
                    }
                }
                foreach (var r in results) {
                    // One ENG_TAG_TBL is added per joined row. The length comes from
                    // MyFunctions.Len over the element's DX, DY and DZ, and the NPS comes from the
                    // rigid's pipe size.
                    engtags.Add(new ENG_TAG_TBL { TAG_NAME = r.RIGI_ENG_TAGNO, TAG_AREA = r.EL_REF_AREA, TAG_LINENO = r.EL_REF_LINENO, TAG_ISO = sPDF.Name_sPDF2, TAG_SFILE = sPDF.STRESSFILE, TAG_ISOPATH = (targetFolderDuplicate == "") ? sPDF.Path_sPDF : sPDF.Path_sPDF.Replace(targetFolderDuplicate, ""), TAG_NODES = string.Format("{0} / {1}", r.EL_FROM, r.EL_TO), TAG_LEN = MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ), TAG_WGT = r.RIGI_WGT, TAG_NPS = r.RIGI_REF_PSIZE.PSize_NPS(), TAG_RATI = r.RIGI_REF_RATI });
                }
            }

            int z = 0, x = 0, y = 0;

            // Row 0 holds the headers, so five tags need six rows.
            y = engtags.Count() + 1; // title line

            // Area gets its own column only if some tag's area is neither "_" nor "N/A". Every
            // later column then shifts right by one, giving 11 columns instead of 10.
            bool isArea = engtags.Where(r => r.TAG_AREA != "_" && r.TAG_AREA != "N/A").Count() > 0;
            string[,] strData = new string[y, isArea ? 11 : 10];
            string[,] strLinkData = new string[y, isArea ? 11 : 10];
            RalleTro.Tools.MyCellFormat[,] cellForamt = new RalleTro.Tools.MyCellFormat[y, isArea ? 11 : 10];
            double[] Widths = new double[11];

            string spdfPath = System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF);


            // x starts at -1, so the first x++ writes column 0. Each header step fills the text,
            // the format and the width for that column together.
            z = 0; x = 0 - 1;
            x++; strData[z, x] = "No"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 5;
            x++; strData[z, x] = "Tag No"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 20;
            if (isArea) { x++; strData[z, x] = "Area"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 10; }
            x++; strData[z, x] = "Line No"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 20;
            x++; strData[z, x] = "ISO Name"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 30;
            x++; strData[z, x] = "Stress File Name"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 20;
            x++; strData[z, x] = "Nodes (From / To)"; cellForamt[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;
            x++; strData[z, x] = "NPS"; cellForamt[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;
            x++; strData[z, x] = "Rating"; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 8;
            // The unit suffix appears only while the units stayed consistent. With m and kg the
            // headers read "Length (m)" and "Weight (kg)".
            x++; strData[z, x] = isCheckUnit ? string.Format("Length ({0})", _LengthUnit) : "Length"; cellForamt[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;
            x++; strData[z, x] = isCheckUnit ? $"Weight ({_WeightUnit})" : "Weight"; cellForamt[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;

            // Rows are sorted by weight, then by stress file name. The "No" column is the sorted
            // row index, running from 1 to n, not the source order.
            foreach (var r in engtags.OrderBy(r => r.TAG_WGT).ThenBy(r => r.TAG_SFILE)) {
                z++; x = 0 - 1;
                x++; strData[z, x] = z.ToString(); cellForamt[z, x] = MyCellFormat.String_Right_YesBorder;
                x++; strData[z, x] = r.TAG_NAME; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder;
                if (isArea) { x++; strData[z, x] = r.TAG_AREA; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder; }
                x++; strData[z, x] = r.TAG_LINENO; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder;
                // The ISO name is the only hyperlinked cell. Its target sits at the same [z, x] in
                // strLinkData, and the other link cells stay null.
                x++; strData[z, x] = r.TAG_ISO; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder_Link;
                strLinkData[z, x] = r.TAG_ISOPATH;
                x++; strData[z, x] = r.TAG_SFILE; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder;
                x++; strData[z, x] = r.TAG_NODES; cellForamt[z, x] = MyCellFormat.String_Left_YesBorder;
                // An inch mark is appended to the NPS value.
                x++; strData[z, x] = r.TAG_NPS + "\""; cellForamt[z, x] = MyCellFormat.String_Center_YesBorder;
                x++; strData[z, x] = r.TAG_RATI.ToString(); cellForamt[z, x] = MyCellFormat.String_Right_YesBorder;
                x++; strData[z, x] = r.TAG_LEN.ToString(); cellForamt[z, x] = MyCellFormat.String_Right_YesBorder;
                x++; strData[z, x] = r.TAG_WGT.ToString(); cellForamt[z, x] = MyCellFormat.String_Right_YesBorder;
            }
            // If the workbook was not created, the method returns without adding a sheet or
            // calling Close.
            MyExcel excel = new MyExcel(ref xlsPath);
            if (excel.IsExcelCreated) {
                excel.AddWorkSheet("Tag_List", strData, cellForamt, Widths, strLinkData);
            } else {
                return;
            }
            excel.Close();
        }
        /// <summary>
        /// isforIFCISO chooses the PDF name and path over the sPDF ones, both for the folder title
        /// and for the linked file column.
        /// </summary>
        public void ExportsPDFList(bool isforIFCISO, List<SPDF> _sPDFs, string _xlsPath, string targetFolderDuplicate) {
            xlsPath = _xlsPath;
            sPDFs = _sPDFs;

            int z = 0, x = 0;
            int y = 0;
            var _sPDFs1 = sPDFs;
            // Row 0 is the folder title, row 1 the headers, and files start at row 2, so three
            // files need five rows.
            y = _sPDFs1.Count() + 2;
            string[,] sPDFlistF1 = new string[y, 6];
            string[,] sPDFlistF1Link = new string[y, 6];
            RalleTro.Tools.MyCellFormat[,] sPDFlistF2 = new RalleTro.Tools.MyCellFormat[y, 6];
            double[] Widths = new double[11];
            string spdfPath = "";
            if (isforIFCISO) spdfPath = System.IO.Path.GetDirectoryName(sPDFs.First().Path_PDF);
            else spdfPath = System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF);

            // Only cell [0,0] gets title text. The rest of row 0 stays null.
            sPDFlistF1[0, 0] = "Folder Name: " + spdfPath;
            sPDFlistF2[z, x] = default(MyCellFormat);
            z = 1;
            x = 0 - 1;
            x++; sPDFlistF1[z, x] = "No"; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 5;
            x++; sPDFlistF1[z, x] = "File Name"; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 25;
            x++; sPDFlistF1[z, x] = "Line No"; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 20;
            x++; sPDFlistF1[z, x] = "Date (Design)"; sPDFlistF2[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;
            x++; sPDFlistF1[z, x] = "Date (Stress)"; sPDFlistF2[z, x] = MyCellFormat.String_Center_YesBorder_Grey; Widths[x] = 15;
            x++; sPDFlistF1[z, x] = "Stress System"; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder_Grey; Widths[x] = 25;

            // The sort is by Name_sPDF2 and then Name_PDF2, whichever names are displayed.
            foreach (var r in sPDFs.OrderBy(r => r.Name_sPDF2).ThenBy(r => r.Name_PDF2)) {
                z++;
                x = 0 - 1;
                string DBFileName = "";
                string DBFileLink = "";

                if (isforIFCISO) {
                    DBFileName = r.Name_PDF;
                    DBFileLink = r.Path_PDF;
                } else {
                    DBFileName = r.Name_sPDF;
                    DBFileLink = r.Path_sPDF;
                }

                string designDT = "-";
                string compareDT = "-";
                string stressSystem = "-";
                if (r.STRESSFILE != "N/A") stressSystem = r.STRESSFILE;
                // A date is shown only when it is later than the fixed cutoff. The stress date
                // must also be no earlier than the design date; a stress date before the design
                // date is shown as "-".
                if (r.Date_Design > new DateTime(1972, 6, 28)) designDT = r.Date_Design.ToString("yyyy-MM-dd");
                if (r.Date_Stress > new DateTime(1972, 6, 28) && r.Date_Stress >= r.Date_Design) compareDT = r.Date_Stress.ToString("yyyy-MM-dd");

                // Files start at row 2, so z - 1 numbers the first file as 1.
                x++; sPDFlistF1[z, x] = (z - 1).ToString(); sPDFlistF2[z, x] = MyCellFormat.String_Right_YesBorder;
                x++; sPDFlistF1[z, x] = DBFileName; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder_Link;
                sPDFlistF1Link[z, x] = (targetFolderDuplicate == "") ? DBFileLink : DBFileLink.Replace(targetFolderDuplicate, "");
                x++; sPDFlistF1[z, x] = r.LINE_NO; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder;
                x++; sPDFlistF1[z, x] = designDT; sPDFlistF2[z, x] = MyCellFormat.String_Center_YesBorder;
                x++; sPDFlistF1[z, x] = compareDT; sPDFlistF2[z, x] = MyCellFormat.String_Center_YesBorder;
                x++; sPDFlistF1[z, x] = stressSystem; sPDFlistF2[z, x] = MyCellFormat.String_Left_YesBorder;
            }

            // As in ExportTagList, the workbook is closed only if it was created.
            MyExcel excel = new MyExcel(ref xlsPath);
            if (excel.IsExcelCreated) {
                excel.AddWorkSheet("File_List", sPDFlistF1, sPDFlistF2, Widths, sPDFlistF1Link);
            }
            else {
                return;
            }

            excel.Close();
        }
    }
}
