/*
 * Builds a conversion report workbook from the tables held by an SGen instance, with one sheet
 * each for files, line keys, node renumbering, supports and warnings. The constructor stores the
 * target path, the SGen source and the stress program; CreatConversionInform_XML then turns each
 * table into string rows and passes them to AddSheet, which lays out a header row plus data rows.
 * WriteOutput_Pipe2003 only removes any file already at that path.
 */
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using System.IO;
using System.Data.SqlClient;

using RalleTro.Tools;
using RalleTro;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public class ConversionReport
    {
        /// <summary>
        /// Source of every table the report reads, and of the warning-code descriptions.
        /// </summary>
        SGen sGen;
        public string XlsFolderName { get { return Path.GetDirectoryName( xlsPath); } }
        public string XlsFileName { get { return Path.GetFileName( xlsPath); } }
        string xlsPath = "";
        /// <summary>
        /// Its name goes into the header of the new-node column on the Nodes sheet.
        /// </summary>
        StressPrograms sPGMName = StressPrograms.CAESARII;
        public ConversionReport( SGen sGen, string _xlsPath, RalleTro.Tools.StressPrograms sPGM)
        {
            this.xlsPath = _xlsPath;
            this.sGen = sGen;
            this.sPGMName = sPGM;
        }

        public void WriteOutput_Pipe2003(PROJECT_INFO1_TBL p1, PROJECT_INFO2_TBL p2, bool ntlRefNo=false)
        {
            // The existing file is deleted, and any failure to delete is swallowed.
            if (File.Exists(xlsPath) == true)
            {
                try
                {
                    File.Delete(xlsPath);
                }
                catch { }
            }
        }
    
        /// <summary>
        /// Writes the conversion report (an .xlsx at xlsPath) of the converted model: the ISO
        /// files with their sketches, the line keys (area and pipe spec as far as they are keys),
        /// the node numbers before and after the conversion, the supports with their CAESAR II
        /// types, and the warnings per file. When the workbook cannot be made, XlsFileName is
        /// empty, which the caller reads as "no report".
        /// </summary>
        public void CreatConversionInform_XML(SGenRunModes sGenRunMode, bool isAreaKey, bool isPipeSpecKey)
        {
            string path = xlsPath;
            // The path is passed by reference, and the value the constructor leaves in it becomes
            // the stored path.
            var excel = new MyExcel(ref path);
            if (!excel.IsExcelCreated)
            {
                xlsPath = "";
                return;
            }
            xlsPath = path;

            // Resolves a file id to its name, giving "" when no file row has that id.
            string FileName(int fid) => sGen.REF_FILES_TBLs.Where(r => r.FILE_ID == fid).Select(r => r.FILE_NAME).FirstOrDefault() ?? "";

            var files = sGen.REF_FILES_TBLs.OrderBy(r => r.SORT).ThenBy(r => r.FILE_NAME)
                .Select(r => new[] { r.FILE_ID.ToString(), r.FILE_NAME, r.SKETCH_CURRENT_NAME, r.FILE_MODIFIED.ToString("yyyy-MM-dd HH:mm") }).ToList();
            AddSheet(excel, "Files", new[] { "ID", "File Name", "ISO (Sketch)", "Modified Date" }, files);

            // Area and pipe spec are blanked when they are not keys, and rows are then
            // deduplicated on their "|"-joined text. So two elements of one file and line number
            // with specs A and B become a single row when isPipeSpecKey is false.
            var lines = sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL)
                .Select(r => new[] { FileName(r.EL_REF_FID), isAreaKey ? r.EL_REF_AREA : "", r.EL_REF_LINENO, isPipeSpecKey ? r.EL_REF_PIPESPEC : "" })
                .GroupBy(r => string.Join("|", r)).Select(g => g.First()).OrderBy(r => r[0]).ThenBy(r => r[2]).ToList();
            AddSheet(excel, "Lines", new[] { "File Name", "Area", "Line No.", "Pipe Spec" }, lines);

            var nodes = sGen.REF_NODEMAPP_TBLs.OrderBy(r => r.NODE_NEW).ThenBy(r => r.NODE_OLD)
                .Select(r => new[] { r.NODE_OLD.ToString(), r.NODE_NEW.ToString() }).ToList();
            AddSheet(excel, "Nodes", new[] { "Node (3D)", "Node (" + sPGMName.ToString() + ")" }, nodes);

            // Unmapped nodes keep their old number, so node 30 with no mapping row is shown as
            // "30".
            string NewNode(int node) => sGen.REF_NODEMAPP_TBLs.Where(r => r.NODE_OLD == node).Select(r => r.NODE_NEW.ToString()).FirstOrDefault() ?? node.ToString();
            string C2Type(int type) => CII_REST_TBL.C2SuppTypes.ContainsKey(type) ? CII_REST_TBL.C2SuppTypes[type] : type.ToString();
            // The type code -1000 is shown as "HANGER". Other codes use the CAESAR II name when
            // one is known, and otherwise the number itself. A null file id is looked up as id 0.
            var supports = sGen.REF_REST_TBLs.OrderBy(r => r.REST_TAG).ThenBy(r => r.REST_NODE)
                .Select(r => new[] { r.REST_TAG ?? "", NewNode(r.REST_NODE), r.REST_TYPE == -1000 ? "HANGER" : C2Type(r.REST_TYPE), r.REST_MU.ToString(), r.REST_GAP.ToString(), FileName(r.REST_REF_FID ?? 0) }).ToList();
            AddSheet(excel, "Supports", new[] { "Tag", "Node", "Type", "Mu", "Gap", "File Name" }, supports);

            var warnings = sGen.ISO_ERRWARN_TBLs.OrderBy(r => r.F_ID).ThenBy(r => r.CODE)
                .Select(r => new[] { FileName(r.F_ID), r.NODE.ToString(), r.CODE.ToString(), sGen.ErrWarnDesc.ContainsKey(r.CODE) ? sGen.ErrWarnDesc[r.CODE] : "" }).ToList();
            // The description column header names the run mode, either Revise_CII or Normal.
            AddSheet(excel, "Warnings", new[] { "File Name", "Node", "Code", "Description (" + (sGenRunMode == SGenRunModes.Revise_CII ? nameof(SGenRunModes.Revise_CII) : nameof(SGenRunModes.Normal)) + ")" }, warnings);

            excel.Close();
        }

        /// <summary>
        /// Each row must have at least as many entries as the header. Cells beyond the header
        /// length are dropped.
        /// </summary>
        private static void AddSheet(MyExcel excel, string sheetName, string[] header, List<string[]> rows)
        {
            // Row 0 holds the header, so data row r goes to row r + 1. An empty row list gives a
            // sheet with just the header.
            var cells = new string[rows.Count + 1, header.Length];
            var formats = new MyCellFormat[rows.Count + 1, header.Length];
            for (int c = 0; c < header.Length; c++)
            {
                cells[0, c] = header[c];
                formats[0, c] = MyCellFormat.String_Center_YesBorder_Grey;
                for (int r = 0; r < rows.Count; r++)
                {
                    cells[r + 1, c] = rows[r][c];
                    formats[r + 1, c] = MyCellFormat.String_Left_YesBorder;
                }
            }
            // Every column gets the same width of 18.
            excel.AddWorkSheet(sheetName, cells, formats, Enumerable.Repeat(18d, header.Length).ToArray());
        }
    }
}
