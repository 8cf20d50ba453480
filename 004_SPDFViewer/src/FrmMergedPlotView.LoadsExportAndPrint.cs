/*
 * Adds two menu handlers to the merged plot window: one exports support loads to Excel and one
 * prints the current view to PDF. The export gathers load and restraint-note rows from the
 * selected sPDF reports, keeps one row per calculation and node, and checks that the units agree.
 * It then passes the rows, with hyperlink paths to the reports, to an Excel writer picked by
 * company. The print handler builds a file name from the current group or module and level, then
 * offers to open whatever file Print_System_View reports back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using MessageBox = System.Windows.MessageBox;

using Microsoft.Win32;

using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;

using OxyPlot;

using PdfSharp.Drawing;
namespace SPDFViewer {
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window {

        private void mnuExportLoads_Click(object sender, RoutedEventArgs e) {
            // With nothing selected the export stops here; in stress-system mode moduleDefineTable
            // may be null, so the message shows an empty name.
            if (SelsPDFs.Count() == 0) {
                MessageBox.Show($"There is no sPDFs relevant to this module ({moduleDefineTable?.Name})", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            int nRow = 0;
            string path = "";

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel File (*.xlsx)|*.xlsx";
            // In structural-zone mode the plot-group combo holds ModuleDefineTable items,
            // otherwise plain strings, so the suggested name is read differently.
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone) saveFileDialog.FileName = $"Support Load Table ({(cmbPlotGroup.SelectedItem as ModuleDefineTable).Name}).xlsx";
            else saveFileDialog.FileName = $"Support Load Table ({cmbPlotGroup.SelectedItem as string}).xlsx";

            if (saveFileDialog.ShowDialog() == true) path = saveFileDialog.FileNames[0];
            // A cancelled dialog leaves path empty and ends the export.
            if (path == "") return;

            Companies comp = new Companies();
            // The first company found in the order HGC, SNCML, HTE, SGC, SNC wins, even if others
            // are also present; if none match, comp keeps the enum's default value.
            if (SelsPDFs.Where(r => r.Company == Companies.HGC.ToString()).Count() > 0) comp = Companies.HGC;
            else if (SelsPDFs.Where(r => r.Company == Companies.SNCML.ToString()).Count() > 0) comp = Companies.SNCML;
            else if (SelsPDFs.Where(r => r.Company == Companies.HTE.ToString()).Count() > 0) comp = Companies.HTE;
            else if (SelsPDFs.Where(r => r.Company == Companies.SGC.ToString()).Count() > 0) comp = Companies.SGC;
            else if (SelsPDFs.Where(r => r.Company == Companies.SNC.ToString()).Count() > 0) comp = Companies.SNC;

            List<LOADS_TBL> loadsTbls = new List<LOADS_TBL>();
            List<REST_NOTE_TBL> restNoteTbls = new List<REST_NOTE_TBL>();

            if (sPDFReviewMode == sPDFReviewModes.StructuralZone) {
                foreach (var sPDF in SelsPDFs.Where(r => r.sReport != null)) {
                    // Picks the nodes of MAX-case rows whose top-of-steel point falls inside the
                    // module box. With NorthDir "-X" the point is (-north, elevation, -east),
                    // otherwise (east, elevation, -north); east 10 and north 5 give (10, el, -5).
                    // Every row, in any load case, at those nodes is then kept.
                    var nodes1 = sPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && moduleDefineTable.VBox.IsIncludes(EL_PRITERO.NorthDir == "-X" ? new Point3D(-r.C_NORTH, r.C_EL_TOS, -r.C_EAST) : new Point3D(r.C_EAST, r.C_EL_TOS, -r.C_NORTH))).Select(r => r.NODE);
                    loadsTbls.AddRange(sPDF.sReport.LOADS_TBLs.Where(r => nodes1.Contains(r.NODE)));
                    restNoteTbls.AddRange(sPDF.sReport.REST_NOTE_TBLs.Where(r => nodes1.Contains(r.REST_NODE)));
                }
            }
            else {
                foreach (var sPDF in SelsPDFs.Where(r => r.sReport != null)) {
                    List<int> nodes = new List<int>();

                    // Finds near-vertical elements (|VY| > 0.99) with a bend and a restraint of
                    // type 2, 4 or 9, joined to the next element (EL_ID one higher), whose
                    // direction is checked below.
                    var result = from r1 in sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && r.EL_RESAUX > 0 && r.EL_REF_VY.Abs() > 0.99)
                                 join r2 in sPDF.sReport.CII_REST_TBLs.Where(r => new int[] { 2, 4, 9 }.Contains(r.REST_TYPE)) on r1.EL_RESAUX equals r2.REST_ID
                                 join r3 in sPDF.sReport.CII_EL_TBLs on r1.EL_ID equals r3.EL_ID - 1
                                 select new { r2.REST_TYPE, r2.REST_NODE, r3.EL_REF_VX, r3.EL_REF_VY, r3.EL_REF_VZ };

                    foreach (var r in result) {
                        // Type 2 is flagged when the next element runs along X, type 4 when it
                        // runs along Z, and type 9 always.
                        if (r.REST_TYPE == 2 && r.EL_REF_VX.Abs() > 0.99) nodes.Add(r.REST_NODE);
                        else if (r.REST_TYPE == 4 && r.EL_REF_VZ.Abs() > 0.99) nodes.Add(r.REST_NODE);
                        else if (r.REST_TYPE == 9) nodes.Add(r.REST_NODE);
                    }

                    foreach (var loads in sPDF.sReport.LOADS_TBLs.Where(r => nodes.Contains(r.NODE))) {
                        // This writes into the report's own row objects, so the note stays on them
                        // after the export.
                        loads.IMSI_NOTE = "**Check Support Loads & Symbol**";
                    }

                    // In this mode every load row of each report is exported; flagged nodes only
                    // carry the note.
                    loadsTbls.AddRange(sPDF.sReport.LOADS_TBLs);
                    restNoteTbls.AddRange(sPDF.sReport.REST_NOTE_TBLs);
                }
            }

            var dir = Path.GetDirectoryName(path);
            // The trailing backslash lets StartsWith match whole folder names only, and lets the
            // Replace below leave a path without a leading separator.
            if (dir.Right(1) != "\\") dir += "\\";

            // Only the first selected report's folder decides whether relative links are offered.
            var pt = Path.GetDirectoryName(SelsPDFs.First().Path_sPDF);

            bool isRelativePath = false;
            if (pt.StartsWith(dir)) {
                if (MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    isRelativePath = true;
                }
            }

            Dictionary<string, string> sPDFs = new Dictionary<string, string>();
            // Links come from all stressed, latest reports, not only the selection. Two distinct
            // paths that share one Name_sPDF2 keep the last path.
            foreach (var sPDF in this.sPDFs.Where(r => r.IsStressed && r.IsLatest).Select(r => new { r.Name_sPDF2, r.Path_sPDF }).Distinct()) {
                // With dir "C:\Out\" the path "C:\Out\Sub\a.pdf" becomes "Sub\a.pdf".
                sPDFs[sPDF.Name_sPDF2] = isRelativePath ? sPDF.Path_sPDF.Replace(dir, "") : sPDF.Path_sPDF;
            }

            nRow = 0;
            // SORT numbers the rows from 1 in CALCNAME, NODE and LCASE_NUM order, which the
            // duplicate check below relies on.
            foreach (var r in loadsTbls.OrderBy(r => r.CALCNAME).ThenBy(r => r.NODE).ThenBy(r => r.LCASE_NUM)) {
                nRow++;
                r.SORT = nRow;
            }

            // The self-join pairs rows with the same CALCNAME and NODE and collects every row that
            // has a lower-SORT partner. For SORT 1, 2 and 3 on one node it yields 2, 3, 3, so only
            // row 1, the lowest load case, remains.
            IEnumerable<int> result1 = loadsTbls.Join(loadsTbls, r1 => new { CALCNAME = r1.CALCNAME, NODE = r1.NODE }, r2 => new { CALCNAME = r2.CALCNAME, NODE = r2.NODE }, (r1, r2) => new { r1, r2 }).Where(r => r.r1.SORT < r.r2.SORT).Select(r => r.r2.SORT);

            if (result1.Count() > 0) {
                loadsTbls.RemoveAll(r => result1.Contains(r.SORT));
            }

            bool remove = true;
            bool keepReference;

            // The question appears only when rows for the reference model (ISONAME "*") and other
            // rows are both present. Answering No keeps them, and remove tells the writers whether
            // to drop them.
            if (loadsTbls.Where(r => r.ISONAME != "*").Count() > 0 && loadsTbls.Where(r => r.ISONAME == "*").Count() > 0) {
                keepReference = MessageBox.Show("Do you want to exclude Supports which are for reference model?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No;
            }
            else keepReference = false;

            if (keepReference) {
                remove = false;
            }


            // Steel data is added only for modules defined by steel table, and only when the
            // module has both columns and level beams (equal end elevations).
            if (moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSteelTable && strSteels.Count() > 0) {
                List<StrSteel> strCols = null;
                if (strSteels != null && strSteels.Where(r => r.IsColumn && r.Module == moduleDefineTable.Name).Count() > 0) {
                    strCols = strSteels.Where(r => r.IsColumn && r.Module == moduleDefineTable.Name).ToList();
                }

                List<StrSteel> strBeams = null;
                if (strSteels != null && strSteels.Where(r => r.Elev1 == r.Elev2 && r.Module == moduleDefineTable.Name).Count() > 0) {
                    strBeams = strSteels.Where(r => r.Elev1 == r.Elev2 && r.Module == moduleDefineTable.Name).ToList();
                }

                if (strCols != null && strBeams != null) {
                    foreach (var sPDF in SelsPDFs.Where(r => r.sReport != null)) {
                        StrSteel.UpdateSteelDataforLoadTable(sPDF.sReport.LOADS_TBLs, sPDF.sReport.CII_COOR_TBLs, strCols, strBeams, true);
                    }
                }
            }

            var Unit_Ls = SelsPDFs.Where(r => r.sReport != null).GroupBy(gr => gr.sReport.COOR_UNIT_L).Select(gr => gr.Key);
            // Every loaded report must use one length unit; mixed units stop the export.
            if (Unit_Ls.Count() > 1) {
                MessageBox.Show("There are various length units for digital stress ISOs.\r\n" + String.Join(", ", Unit_Ls), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // None here means no selected report has a parsed sReport.
            if (Unit_Ls.Count() == 0) {
                MessageBox.Show("There is no digital stress ISO loaded for the selected sPDFs.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var Unit_L = Unit_Ls.First();
            string PRJ_NAME = frmSPDFViewer.PRJ_NAME;

            var Unit_Fs = loadsTbls.GroupBy(r => r.FUNITS).Select(gr => gr.Key).ToList();
            // Force units of the kept rows must also agree; an empty list passes.
            if (Unit_Fs.Count() > 1) {
                MessageBox.Show("There are various load units for digital stress ISOs.\r\n" + String.Join(", ", Unit_Fs), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The first loaded report supplies the length unit and the display or north options
            // handed to the writers.
            var rptRef_L = SelsPDFs.First(r => r.sReport != null).sReport;

            if (comp == Companies.HGC) {
                Report_Support_Loads.CreateLoadInformExcel_GARNEMEX(path, loadsTbls, restNoteTbls, sPDFs, rptRef_L.COOR_UNIT_L, true, remove, NorthDir);
            }
            else if (comp == Companies.SNCML) {
                Report_Support_Loads.CreateLoadInformExcel_HWENC(path, loadsTbls, restNoteTbls, sPDFs, rptRef_L.COOR_UNIT_L, rptRef_L.NorthDir, true, remove, moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSteelTable);
            }
            else if (comp == Companies.SGC) {
                Report_Support_Loads.CreateLoadInformExcel_SGC(path, loadsTbls, restNoteTbls, sPDFs, rptRef_L.COOR_UNIT_L, remove, NorthDir, moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSteelTable, ModuleDefineTables);
            }
            else if (comp == Companies.HTE) {
                Report_Support_Loads.CreateLoadInformExcel_HTE(path, loadsTbls, restNoteTbls, sPDFs, rptRef_L.COOR_UNIT_L, rptRef_L.DisplayOpt, remove, moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSteelTable);
            }
            else if (comp == Companies.Annexure_1) {
                Report_Support_Loads.CreateLoadInformExcel_Annexure_1(path, PRJ_NAME, NorthDir, loadsTbls, restNoteTbls, sPDFs, Unit_L, remove);
            }
            else {
                // SNC, and any other company without its own branch, uses the default layout.
                Report_Support_Loads.CreateLoadInformExcel_Default(path, loadsTbls, restNoteTbls, sPDFs, rptRef_L.COOR_UNIT_L, rptRef_L.DisplayOpt, remove, moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSteelTable);
            }
        }

        private void mnuPrintPlot_Click(object sender, RoutedEventArgs e) {
            string name = "";
            // Passed to Print_System_View as its first argument.
            double lines = 3;


            if (sPDFReviewMode == sPDFReviewModes.StressSystem) {
                name = $"{cmbPlotGroup.SelectedItem as string}.pdf";
            }
            else {
                // Outside stress-system mode the name combines the module name and the selected
                // level text.
                name = $"{moduleDefineTable.Name}-{cmbPlotLevel.Text}.pdf";
            }

            // The name goes by reference; when Print_System_View returns it empty, the open prompt
            // is skipped.
            Print_System_View(lines, ref name);
            if (name != "" && MessageBox.Show("Do you want to open the created pdf file?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                Process process = new Process();
                // Shell execution opens the PDF in the program associated with the file type.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = name;
                process.Start();
            }
        }
    }
}
