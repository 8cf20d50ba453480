/*
 * Menu and command handlers on the main viewer window that move module definition tables and
 * structural steel tables between Excel workbooks and the window's shared lists, and that build a
 * critical line list workbook from the loaded sPDF records. The export handlers pick a default
 * name from the project, ask for a path with a save dialog, write the workbook and offer to open
 * it when Excel is registered. The import handlers remember the chosen path, read into the shared
 * lists, redraw the merged plot view and the display that depends on the list selection, then may
 * replace the matching _Modules or _Steels workbook in the working folder with a fresh copy. The
 * critical line export may first build stress reports, then groups records by sPDF ID and fills
 * one row per group from its three newest records.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Window = System.Windows.Window;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Exports a module definition table to an .xlsx file the user chooses. The list written
        /// stays empty unless strSteels has entries with a Module and the user agrees to derive
        /// modules from them.
        /// </summary>
        private void mnuExportModuleTable_Click(object sender, RoutedEventArgs e)
        {

            bool bfound = false;
            List<ModuleDefineTable> module = new List<ModuleDefineTable>();

            // The prompt appears only when at least one steel has a non-empty Module; otherwise
            // module stays empty and the default "_Modules" file name is used.
            if (strSteels.Count() > 0 && strSteels.Where(r => r.Module != "").Count() > 0)
            {
                MessageBoxResult res = MessageBox.Show("Do you want to export Module Table extracted from Steel Table?", "Confirmation",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (res == MessageBoxResult.Yes)
                {
                    // The call fills the passed list in place; bfound is set only when it produced
                    // at least one row, and that choice picks the file name below.
                    StrSteel.Create_ModuleDefintTablesPerColumns(strSteels, module);
                    bfound = module.Count() > 0;
                }
            }

            string PROJECT = "Project";
            // The project name is taken from the first sPDF record even if its PRJ_NAME is empty;
            // with no records it stays "Project".
            var ss = sPDFs.Select(r => r.PRJ_NAME);
            if (ss.Count() > 0)
            {
                PROJECT = ss.First();
            }

            SaveFileDialog _frmSF = new SaveFileDialog();


            // The dialog opens in the folder of the last module table path only when that folder
            // still exists.
            if (Path_ModuleTable != "" && Directory.Exists(Path.GetDirectoryName(Path_ModuleTable)))
            {
                _frmSF.InitialDirectory = Path.GetDirectoryName(Path_ModuleTable);
            }

            // For project P1 with derived rows this gives "Module Table from Steel Table
            // (P1).xlsx", otherwise "_Modules (P1).xlsx".
            _frmSF.FileName = (bfound ?
                "Module Table from Steel Table (" + PROJECT + ")" + ".xlsx" :
                "_Modules"+ " (" + PROJECT + ")" + ".xlsx");
            _frmSF.Title = "Export Standard Module Definition Table Format";
            _frmSF.Filter = "Excel File (*.xlsx)|*.xlsx";

            string strLExportPath = "";

            // ShowDialog returns a nullable bool, so cancelling or closing gives false through
            // GetValueOrDefault; the path stays empty and the method returns without writing.
            if (_frmSF.ShowDialog().GetValueOrDefault())
            {
                strLExportPath = _frmSF.FileNames[0];
            }
            if (strLExportPath == "") return;


            // A false return only shows a generic error message; nothing is undone or retried.
            if (ModuleDefineTable.SaveModuleDefineTable_Default(strLExportPath, module))
            {
                MessageBoxResult rs = System.Windows.MessageBox.Show("Do you want to open the file once it is saved?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (rs == MessageBoxResult.Yes)
                {
                    // A null type means no COM ProgID for Excel is registered; otherwise
                    // Process.Start opens the saved file through the shell's association for
                    // .xlsx.
                    Type officeType = Type.GetTypeFromProgID("Excel.Application");
                    if (officeType == null)
                    {
                        System.Windows.MessageBox.Show(
                             "Excel NOT Installed", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);


                    }
                    else
                    {
                        System.Diagnostics.Process.Start(strLExportPath);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(
                       "Unexpected error in creating Excel file.", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Imports a module definition table the user chooses, replaces ModuleDefineTables with its
        /// rows, refreshes the views and may store a copy in the working folder.
        /// </summary>
        private void mnuImportModuleTable_Click(object sender, RoutedEventArgs e)
        {
            string strFilePath_ = Path_ModuleTable;

            // The last path goes in by ref and the chosen one comes back; a false return ends the
            // import with no state changed.
            if (ModuleDefineTable.GetModuleDataFilePath(ref strFilePath_))
            {
                Path_ModuleTable = strFilePath_;
            }
            else
            {
                return;
            }
            // Rows are read within an elevation window: 0 to 1000 by default, or the lowest EL1 to
            // the highest EL2 over the view boxes of stressed records; boxes spanning 10 to 40 and
            // 25 to 90 give 10 to 90.
            double Elevation1, Elevation2;
            Elevation1 = 0; Elevation2 = 1000;

            List<SPDF> sPDFs_stress = sPDFs.Where(r => r.IsStressed).ToList();
            if (sPDFs_stress.Count() > 0)
            {
                Elevation1 = sPDFs_stress.Min(r => r.VBox.EL1);
                Elevation2 = sPDFs_stress.Max(r => r.VBox.EL2);
            }

            List<ModuleDefineTable> module = new List<ModuleDefineTable>();



            // A false return skips every step below and shows the warning at the end.
            if (ModuleDefineTable.ReadModuleDefineTable(Path_ModuleTable, Elevation1, Elevation2, module))
            {
                // An empty read keeps the current ModuleDefineTables, but the views are still
                // redrawn and the working-folder copy is still offered.
                if (module.Count() > 0)
                {
                    ModuleDefineTables.Clear();
                    ModuleDefineTables.AddRange(module);
                }
                // The merged plot view redraws in whichever review mode it is in, then reapplies
                // its transparency slider by calling that handler with null arguments.
                if (frmMergedPlotView != null)
                {
                    if (frmMergedPlotView.sPDFReviewMode == sPDFReviewModes.StructuralZone)
                    {
                        frmMergedPlotView.ShowPlot_forZoneView();
                    }
                    else
                    {
                        frmMergedPlotView.ShowPlot_forSystemView();
                    }
                    frmMergedPlotView.sldTransparency_ValueChanged(null, null);
                }


                // Called with null arguments to refresh whatever depends on the current list
                // selection against the new tables.
                LstsPDFs_SelectionChanged(null, null);


                // With a working folder set, earlier module workbooks there are offered for
                // replacement.
                if (WFolder != "")
                {

                    string suse = "";
                    // Names are upper-cased before matching, so any top-level .xlsx whose name
                    // starts with _Modules in any case matches, including the file this handler
                    // writes below.
                    var filelist = Directory.GetFiles(WFolder, "*", SearchOption.TopDirectoryOnly).Select(r => new { FName = Path.GetFileName(r).ToUpper(), FPath = r }).
                        Where(r => Path.GetExtension(r.FName).ToUpper() == ".XLSX" && r.FName.StartsWith("_MODULES"));
                    if (filelist.Count() == 0)
                    {
                        // Only the last backslash-separated segment of WFolder is shown in the
                        // prompt.
                        suse = "Do you want to save Module Definition Table for future re-use at the current working folder, [" + WFolder.Split('\\').Last() + "].";

                    }
                    else
                    {
                        suse = "Do you want to replace existing Module Definition Table with new ones for future re-use at the current working folder, [" + WFolder.Split('\\').Last() + "].";
                        suse += "\r\n\r\nIf 'Yes', Following file(s) will be deleted fromt the working folder.";
                        suse += String.Join("\r\n", filelist.Select(r => r.FName));
                    }

                    MessageBoxResult res = MessageBox.Show(suse, "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);


                    if (res == MessageBoxResult.Yes)
                    {
                        // Files are deleted one at a time; if one is in use by another program the
                        // method stops there, files earlier in the list are already gone and no
                        // new copy is written.
                        foreach (var fl in filelist)
                        {
                            if (MyFunctions.IsFileExistsAndInUsebyOther(fl.FPath))
                            {
                                System.Windows.MessageBox.Show("Please close the file, " + fl.FName + " and try again.\r\nThe file seems to be opened by a software.", "Warning", MessageBoxButton.OK);
                                return;
                            }
                            File.Delete(fl.FPath);
                        }

                        // The copy is named from PRJ_NAME and written from ModuleDefineTables,
                        // which still holds the previous rows when the read returned none.
                        string sFullPath = Path.Combine( WFolder,   "_Modules" + " (" + PRJ_NAME + ")" + ".xlsx");
                        if (ModuleDefineTable.SaveModuleDefineTable_Default(sFullPath, ModuleDefineTables))
                            System.Windows.MessageBox.Show("File, [" + Path.GetFileName(sFullPath) + "] saved.", "Warning", MessageBoxButton.OK);
                        else
                            System.Windows.MessageBox.Show("Unexpected error in creating Excel file, [" + Path.GetFileName(sFullPath) + "].", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("The file selected doesn't include Module Definition Table.", "Warning", MessageBoxButton.OK);
            }


        }

        /// <summary>
        /// Exports the structural steel definition table format to an .xlsx file the user chooses,
        /// following the same dialog, save and open-in-Excel steps as the module export.
        /// </summary>
        private void mnuExportSteelTable_Click(object sender, RoutedEventArgs e)
        {
            string PROJECT = "Project";
            var ss = sPDFs.Select(r => r.PRJ_NAME);
            if (ss.Count() > 0)
            {
                PROJECT = ss.First();
            }

            SaveFileDialog _frmSF = new SaveFileDialog();


            if (Path_SteelTable != "" && Directory.Exists(Path.GetDirectoryName(Path_SteelTable)))
            {
                _frmSF.InitialDirectory = Path.GetDirectoryName(Path_SteelTable);
            }

            // Records whose first PRJ_NAME is P1 give the default name "_Steels (P1).xlsx".
            _frmSF.FileName = "_Steels" + " (" + PROJECT + ")" + ".xlsx";
            _frmSF.Title = "Export Standard Structural Steel Definition Table Format";
            _frmSF.Filter = "Excel File (*.xlsx)|*.xlsx";


            string strLExportPath = "";

            if (_frmSF.ShowDialog().GetValueOrDefault())
            {
                strLExportPath = _frmSF.FileNames[0];
            }
            if (strLExportPath == "") return;


            // The workbook is written from a new empty list, so none of the rows in strSteels are
            // passed in.
            if (StrSteel.SaveSteelDefineTable_Default(strLExportPath, new List<StrSteel>()))
            {
                MessageBoxResult rs = System.Windows.MessageBox.Show("Do you want to open the file once it is saved?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (rs == MessageBoxResult.Yes)
                {
                    Type officeType = Type.GetTypeFromProgID("Excel.Application");
                    if (officeType == null)
                    {
                        System.Windows.MessageBox.Show(
                             "Excel NOT Installed", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);


                    }
                    else
                    {
                        System.Diagnostics.Process.Start(strLExportPath);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(
                       "Unexpected error in creating Excel file.", "Information", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Imports a steel definition table into strSteels, may take module rows from it, refreshes
        /// the views, stores the path in configuration, offers a working-folder copy and warns
        /// about undefined steels.
        /// </summary>
        private void mnuImportSteelTable_Click(object sender, RoutedEventArgs e)
        {
            string strFilePath_ = Path_SteelTable;

            // The last path goes in by ref and the chosen one comes back; a false return ends the
            // import with nothing read.
            if (StrSteel.GetSteelDataFilePath(ref strFilePath_))
            {
                Path_SteelTable = strFilePath_;
            }
            else
            {
                return;
            }


            List<ModuleDefineTable> modules = new List<ModuleDefineTable>();

            // The read fills strSteels and, as a second output, the local modules list; a false
            // return skips everything below.
            if (StrSteel.ReadSteelDefineTable(path_SteelTable, strSteels, modules))
            {
                Path_SteelTable = path_SteelTable;
                // Module rows from the steel table are used only when no module table is loaded
                // yet, so loaded module rows are never replaced here.
                if (ModuleDefineTables.Count() == 0 && modules.Count() > 0)
                {
                    ModuleDefineTables.AddRange(modules);
                }

                if (frmMergedPlotView != null)
                {
                    if (frmMergedPlotView.sPDFReviewMode == sPDFReviewModes.StructuralZone)
                    {
                        frmMergedPlotView.ShowPlot_forZoneView();
                    }
                    else
                    {
                        frmMergedPlotView.ShowPlot_forSystemView();
                    }
                    frmMergedPlotView.sldTransparency_ValueChanged(null, null);
                }
                // The path is persisted under the PATH_COLUMNTABLE key after the views have been
                // redrawn.
                ConfigSave("PATH_COLUMNTABLE", path_SteelTable);

                LstsPDFs_SelectionChanged(null, null);
                

                if (WFolder != "")
                {

                    string suse = "";
                    // Same lookup as for modules, but for top-level .xlsx files whose upper-cased
                    // name starts with _STEELS.
                    var filelist = Directory.GetFiles(WFolder, "*", SearchOption.TopDirectoryOnly).Select(r => new { FName = Path.GetFileName(r).ToUpper(), FPath = r }).
                        Where(r => Path.GetExtension(r.FName).ToUpper() == ".XLSX" && r.FName.StartsWith("_STEELS"));
                    if (filelist.Count() == 0)
                    {
                        suse = "Do you want to save Structural Steel Data for future re-use at the current working folder, [" + WFolder.Split('\\').Last() + "].";

                    }
                    else
                    {
                        suse = "Do you want to replace existing Structural Steel Data with new ones for future re-use at the current working folder, [" + WFolder.Split('\\').Last() + "].";
                        suse += "\r\n\r\nIf 'Yes', Following file(s) will be deleted fromt the working folder.";
                        suse += String.Join("\r\n", filelist.Select(r => r.FName));
                    }

                    MessageBoxResult res = MessageBox.Show(suse, "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);


                    if (res == MessageBoxResult.Yes)
                    {
                        // A file in use ends the handler here, which also skips the
                        // undefined-steel warning below; files deleted before it stay deleted.
                        foreach (var fl in filelist)
                        {
                            if (MyFunctions.IsFileExistsAndInUsebyOther(fl.FPath))
                            {
                                System.Windows.MessageBox.Show("Please close the file, " + fl.FName + " and try again.\r\nThe file seems to be opened by a software.", "Warning", MessageBoxButton.OK);
                                return;
                            }
                            File.Delete(fl.FPath);
                        }

                        // Writes the whole strSteels list, named so that the _STEELS lookup
                        // matches it on the next import.
                        string sFullPath = Path.Combine(WFolder, "_Steels" + " (" + PRJ_NAME + ")" + ".xlsx");
                        if (StrSteel.SaveSteelDefineTable_Default(sFullPath, strSteels))

                            System.Windows.MessageBox.Show("File, [" + Path.GetFileName(sFullPath) + "] saved.", "Warning", MessageBoxButton.OK);
                        else
                            System.Windows.MessageBox.Show("Unexpected error in creating Excel file, [" + Path.GetFileName(sFullPath) + "].", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                    }
                }

                string strMessage = "";
                // The check runs over strSteels after any working-folder copy and shows its
                // message only when it returns true.
                if (StrSteel.ReturnMesaageifAnyNotDefinedStrSteel(strSteels, ref  strMessage))
                {
                    System.Windows.MessageBox.Show(strMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }




            }

        }

        #region Plot Commands

        /// <summary>
        /// The command is enabled in every state.
        /// </summary>
        private void ShowHotDeformedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowHotDeformedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards to the smart-view option handler, passing MyCommands.ShowHotDeformed in
            // place of the sender.
            SmartViewOption_Click(MyCommands.ShowHotDeformed, e);

        }


        #endregion

        /// <summary>
        /// Builds a critical line list workbook with one row per sPDF ID, each row holding line
        /// data and up to three revisions taken from the newest records with that ID.
        /// </summary>
        private void mnuExportCriticalLineList_Click(object sender, RoutedEventArgs e)
        {


            int just_created = 0;
            int existed = 0;
            int ERR_ISO = 0;
            int ERR_Unknown = 0;

            string strLExportPath = "";
            var _frmSF = new Microsoft.Win32.SaveFileDialog();
            var _frmSF2 = new Microsoft.Win32.SaveFileDialog();
            _frmSF2.Filter = "Excel File (*.xlsx)|*.xlsx";

            string PROJECT = "PROJECT NAME";
            // The project name is the most frequent non-empty PRJ_NAME; records named P1, P1 and
            // P2 give P1, and with none it stays "PROJECT NAME".
            if (sPDFs.Where(r => r.PRJ_NAME != "").Count() > 0)
            {
                PROJECT = sPDFs.Where(r => r.PRJ_NAME != "").GroupBy(r => r.PRJ_NAME).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();
            }

            _frmSF2.FileName = "Critical Line List" + " (" + PROJECT + ")" + ".xlsx";




            if (_frmSF2.ShowDialog().GetValueOrDefault())
            {
                strLExportPath = _frmSF2.FileNames[0];
            }
            // Cancelling the dialog returns before any report is built.
            if (strLExportPath == "") return;


            // Stress reports are built only when latest stressed records exist and none of them
            // has a report yet; if even one already has a report, none are built here.
            if (sPDFs.Where(r => r.IsLatest && r.IsStressed).Count() > 0 && sPDFs.Where(r => r.IsLatest && r.IsStressed && r.sReport != null).Count() == 0)
            {

                var sPDFtos = sPDFs.Where(r => r.IsLatest && r.IsStressed && r.sReport == null);
                foreach (var sPDF in sPDFtos)
                {
                    string PRJ_NAME_TEMP = "";
                    string PRJ_NO_TEMP = "";

                    string SIF_TDB_Full_temp = "";
                    bool IsC2ISO_temp = false;
                    bool IsSystemsPDF_temp = false;
                    string ORIREST_temp = "";
                    bool IsISOSourceforMultiple_temp = false;

                    // The attributes come back through ref arguments; IsC2ISO, IsSystemsPDF,
                    // ORIREST and IsISOSourceforMultiple are copied onto the record and
                    // SIF_TDB_Full is passed to Process below.
                    sPDF.GetAttributsforsPDFViewer(ref PRJ_NO_TEMP, ref PRJ_NAME_TEMP, ref SIF_TDB_Full_temp, ref ORIREST_temp, ref IsC2ISO_temp, ref IsSystemsPDF_temp, ref IsISOSourceforMultiple_temp);
                    sPDF.IsC2ISO = IsC2ISO_temp;
                    sPDF.IsSystemsPDF = IsSystemsPDF_temp;
                    sPDF.ORIREST = ORIREST_temp;
                    sPDF.IsISOSourceforMultiple = IsISOSourceforMultiple_temp;


                    // A report is made only for records whose LEVEL converts to an integer above
                    // 2; the others stay without one.
                    if (sPDF.sReport == null && sPDF.LEVEL.ToInt32() > 2)
                    {




                        bool bERROR = false;

                        // The report is set up with the record's north direction and its
                        // temperature and pressure units before Process runs.
                        sPDF.sReport = new SReport(sPDF.NorthDir);
                        sPDF.sReport.TUNITS = sPDF.Unit_T;
                        sPDF.sReport.PUNITS = sPDF.Unit_P;
                        sPDF.sReport.Process(SIF_TDB_Full_temp, sPDF.Name_sPDF2, sPDF.FILE_ID, ref bERROR);

                        sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;

                        // The first failing report stops the loop and leaves later records without
                        // reports, but the export still goes on to build the rows below.
                        if (bERROR)
                        {
                            break;
                        }

                    }



                }

            }

            // Both pressure and temperature units come from the first record with a non-empty
            // pressure unit, or "-" when no record has one.
            SPDF sPDF_temp = sPDFs.Where(r => r.Unit_P != "").FirstOrDefault();

            string UNIT_P = (sPDF_temp != null ? sPDF_temp.Unit_P : "-");
            string UNIT_T = (sPDF_temp != null ? sPDF_temp.Unit_T : "-");

            Companies company = Companies.NONE;

            // The most frequent Company string picks the enum value; a string matching none of the
            // five listed names leaves NONE.
            var companyss = sPDFs.GroupBy(r => r.Company).OrderByDescending(gr => gr.Count()).Select(gr => new { gr.Key });
            if (companyss.Count() > 0)
            {
                var ccc = companyss.First();
                if (ccc.Key == Companies.DRADAZO.ToString()) company = Companies.DRADAZO;
                else if (ccc.Key == Companies.PELTEDOR.ToString()) company = Companies.PELTEDOR;
                else if (ccc.Key == Companies.TORVORIO.ToString()) company = Companies.TORVORIO;
                else if (ccc.Key == Companies.WOOD.ToString()) company = Companies.WOOD;
                else if (ccc.Key == Companies.DALRETRO.ToString()) company = Companies.DALRETRO;
            }

            List<ISO_TBL> iSOs_ = new List<ISO_TBL>();

            // Grouping by Name_sPDFID gives one output row per ID; Count is the number of records
            // with that ID and drives the fallback revision letters.
            var ISOss = sPDFs.GroupBy(r => r.Name_sPDFID).Select(gr => new { gr.Key, Count = gr.Count() });
            foreach (var iSO in ISOss)
            {
                iSOs_.Add(new ISO_TBL());
                var iSO_LAST = iSOs_.Last();

                // Each group's records are ordered newest first by the later of their design and
                // stress dates, and at most three are kept, so i runs from 1 to 3 at most.
                var sPDFss = sPDFs.Where(r => r.Name_sPDFID == iSO.Key).OrderByDescending(r => (new DateTime[] { r.Date_Design, r.Date_Stress }).Max()).Take(3).ToList();
                int i = 0;

                foreach (var sPDF in sPDFss)
                {
                    i++;

                    if (i == 1 || i == 2)
                    {
                        // Line and process fields are filled from the first record that finds the
                        // row with an empty Path_sPDF and a LINE_NO of "-".
                        if (iSO_LAST.Path_sPDF == "" && iSO_LAST.LINE_NO == "-")
                        {
                            iSO_LAST.Path_sPDF = sPDF.Path_sPDF;

                            iSO_LAST.ISONAME = sPDF.Name_sPDF2;
                            iSO_LAST.CALCNAME = sPDF.STRESSFILE;

                            iSO_LAST.LINE_AREA = sPDF.SHOW_LINE_AREA;
                            iSO_LAST.LINE_NO = sPDF.SHOW_LINE_NO;
                            iSO_LAST.LINE_NPS = sPDF.SHOW_LINE_NPS;
                            iSO_LAST.LINE_CLASS = sPDF.SHOW_LINE_CLASS;
                            iSO_LAST.LINE_FROM = sPDF.SHOW_LINE_FROM;
                            iSO_LAST.LINE_TO = sPDF.SHOW_LINE_TO;
                            iSO_LAST.LINE_PID = sPDF.SHOW_LINE_PID;

                            iSO_LAST.DGN_PRESS = sPDF.SHOW_DGN_PRESS;
                            iSO_LAST.DGN_TEMP = sPDF.SHOW_DGN_TEMP;
                            iSO_LAST.OPER_PRESS = sPDF.OPER_PRESS;
                            iSO_LAST.OPER_TEMP = sPDF.OPER_TEMP;

                            iSO_LAST.LINE_PHASE = sPDF.LINE_PHASE;
                            iSO_LAST.LINE_SG = sPDF.LINE_SG;
                        }


                        else if ((iSO_LAST.LINE_FROM == "-" || iSO_LAST.LINE_FROM == "N/A") && sPDF.LINE_FROM != "N/A")
                        {
                            // Reached when the row is already filled but its LINE_FROM is "-" or
                            // "N/A" and this record's LINE_FROM is not "N/A"; this record's
                            // routing, design and operating values then replace the stored ones.
                            iSO_LAST.LINE_FROM = sPDF.SHOW_LINE_FROM;
                            iSO_LAST.LINE_TO = sPDF.SHOW_LINE_TO;
                            iSO_LAST.LINE_PID = sPDF.SHOW_LINE_PID;

                            iSO_LAST.DGN_PRESS = sPDF.SHOW_DGN_PRESS;
                            iSO_LAST.DGN_TEMP = sPDF.SHOW_DGN_TEMP;
                            iSO_LAST.OPER_PRESS = sPDF.OPER_PRESS;
                            iSO_LAST.OPER_TEMP = sPDF.OPER_TEMP;

                            iSO_LAST.LINE_PHASE = sPDF.LINE_PHASE;
                            iSO_LAST.LINE_SG = sPDF.LINE_SG;
                        }

                        if (i == 1)
                        {

                            iSO_LAST.Path_sPDF1 = sPDF.Path_sPDF;
                            // STATUS depends only on the newest record: "Done" if it is stressed,
                            // "~Ing" otherwise.
                            if (sPDF.IsStressed) iSO_LAST.STATUS = "Done"; else iSO_LAST.STATUS = "~Ing";

                            // When Split2 gives exactly two parts, the second part becomes the
                            // revision; otherwise a letter is derived as 64 plus the group size,
                            // so a group of 3 gives Rev C.
                            string[] ISONAMEs = sPDF.Name_sPDF2.Split2("_");
                            if (ISONAMEs.Length == 2)
                            {
                                iSO_LAST.REV1 = "Rev " + ISONAMEs[1];
                            }
                            else
                            {
                                iSO_LAST.REV1 = "Rev " + string.Format("{0}", (char)(64 + iSO.Count));

                            }

                            iSO_LAST.Date_Design1 = sPDF.Date_Design;
                            iSO_LAST.Date_Stress1 = sPDF.Date_Stress;

                            iSO_LAST.Path_sPDF1 = sPDF.Path_sPDF;
                        }
                        else if (i == 2)
                        {
                            string[] ISONAMEs = sPDF.Name_sPDF2.Split2("_");
                            if (ISONAMEs.Length == 2)
                            {
                                iSO_LAST.REV2 = "Rev " + ISONAMEs[1];
                            }
                            else
                            {
                                // The fallback letter is one below REV1's, so a group of 3 gives
                                // Rev B.
                                iSO_LAST.REV2 = "Rev " + string.Format("{0}", (char)(64 + iSO.Count - 1));

                            }

                            iSO_LAST.Path_sPDF2 = sPDF.Path_sPDF;
                            iSO_LAST.Date_Design2 = sPDF.Date_Design;
                            iSO_LAST.Date_Stress2 = sPDF.Date_Stress;
                        }
                    }
                    else if (i == 3)
                    {
                        string[] ISONAMEs = sPDF.Name_sPDF2.Split2("_");
                        if (ISONAMEs.Length == 2)
                        {
                            // As for REV1 and REV2, the suffix is used when the name splits in
                            // two, and the derived letter otherwise; a group of 3 gives Rev A.
                            iSO_LAST.REV3 = "Rev " + ISONAMEs[1];
                        }
                        else
                        {
                            iSO_LAST.REV3 = "Rev " + string.Format("{0}", (char)(64 + iSO.Count - 2));
                        }

                        // The third-newest record fills only its revision, path and dates; its
                        // line data is not copied.
                        iSO_LAST.Path_sPDF3 = sPDF.Path_sPDF;
                        iSO_LAST.Date_Design3 = sPDF.Date_Design;
                        iSO_LAST.Date_Stress3 = sPDF.Date_Stress;
                    }
                }
            }



            // Length units come from EL_PRITERO, while pressure and temperature units come from the
            // first file that has them.
            Report_Critical_Lines.CreateCriticalLineList_Default(strLExportPath, iSOs_, EL_PRITERO.UNIT_L, UNIT_P, UNIT_T);

        }

    }

}
