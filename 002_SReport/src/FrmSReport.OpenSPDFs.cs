/*
 * Loads a batch of sPDFs into the form, in one of three modes. It can create them from PDF
 * drawings, create them from IDF/PCF ISO sources, or open existing .spdf files. The handler picks
 * the mode from the menu item that raised it, shows a file dialog, and checks the target sPDF
 * files before it touches the form's `sPDFs` list and `sReport.REF_FILES_TBLs`. It then builds one
 * SPDF and one matching REF_FILES_TBL row per file, requires a single ISO source type, and may run
 * the line-ID extraction and review dialogs. It may also apply design data from the project spec
 * DB. The steps share state through `config_SReport`, `sOURCE_TYPE` and `prjSpecDB_SReport`, and
 * most rejection paths call `ResetsPDFValues` before returning.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using RalleTro.Tools;
using RalleTro;
using Dsafa.WpfColorPicker;
using static RalleTro.Tools.MyFunctions;
using System.Xml.XPath;
using RalleTro.Extensions;
using App = System.Windows.Application;


namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Async only because PDF mode awaits the ISO source search. Every dialog and message box
        /// after that await still runs on the UI thread.
        /// </summary>
        private async void btnOpensPDFs_Click(object sender, RoutedEventArgs e)
        {
            // Returns before any dialog opens or any state changes when the unsaved-sPDF check
            // returns false.
            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;

            FileTypes ftype;
            // The menu item that raised the event picks the mode. PDF builds new sPDFs from PDF
            // drawings, IDF/PCF builds them from ISO sources, and anything else (SPDF) opens
            // existing .spdf files.
            if (sender as System.Windows.Controls.MenuItem == mnuOpenPDFsTosPDFs) ftype = FileTypes.PDF;
            else if (sender as System.Windows.Controls.MenuItem == mnuOpenISOSourcesTosPDFs)
            {
                // Any SOURCE_TYPE other than "IDF" selects PCF, including an empty or unknown
                // value.
                if (config_SReport.SOURCE_TYPE == "IDF") ftype = FileTypes.IDF;
                else ftype = FileTypes.PCF;
            }
            else ftype = FileTypes.SPDF;

            var dlg = new Microsoft.Win32.OpenFileDialog();
            if (ftype == FileTypes.PDF) dlg.Filter = "PDF Files (*.pdf)|*.pdf";
            else if (ftype == FileTypes.IDF || ftype == FileTypes.PCF)
            {
                dlg.Filter = "IDF Files (*.idf)|*.idf|PCF Files (*.pcf)|*.pcf";
                // FilterIndex is 1-based, so 2 preselects the second pair in the filter string,
                // the PCF filter.
                if (ftype == FileTypes.PCF) dlg.FilterIndex = 2;
            }
            else dlg.Filter = "sPDF Files (*.spdf)|*.spdf";

            dlg.Multiselect = true;
            // The dialog starts in the configured sPDF folder, or in the default folder the
            // extension returns when that one does not exist.
            dlg.InitialDirectory = config_SReport.DFOLDER_SPDF.ReturnDefaultFolderifNotExists();

            // ShowDialog returns a nullable bool, so both false and null count as a cancel.
            if (dlg.ShowDialog() != true) return;
            // Only the first selected file's extension is checked, in any mode, and it overrides
            // the menu choice and is saved to the config. For example, ".pcf" becomes "PCF" after
            // the dot is removed and the text upper-cased, which sets PCF mode even if the IDF
            // menu was used.
            if (Path.GetExtension(dlg.FileNames.First()).Replace(".", "").ToUpper() == "PCF")
            {
                ftype = FileTypes.PCF;
                config_SReport.SOURCE_TYPE = ftype.ToString();
            }
            if (Path.GetExtension(dlg.FileNames.First()).Replace(".", "").ToUpper() == "IDF")
            {
                ftype = FileTypes.IDF;
                config_SReport.SOURCE_TYPE = ftype.ToString();
            }

            string dirName = "";

            // The first half reduces to "PDF or IDF", and PCF is added by the second half. So this
            // branch handles every mode that writes new sPDFs, and only the SPDF mode reaches the
            // else branch.
            if (!(ftype != FileTypes.PDF && ftype != FileTypes.IDF) || ftype == FileTypes.PCF)
            {
                // Every new sPDF is written to the folder of the first selected file, named by
                // each source's base name. For example, C:\d\a.pdf gives C:\d\a.sPDF. The trailing
                // backslash lets the names be joined by plain concatenation.
                dirName = Path.GetDirectoryName(dlg.FileNames.First()) + "\\";
                var lstExistngsPDFs = dlg.FileNames.Where(r => File.Exists(dirName + Path.GetFileNameWithoutExtension(r) + ".sPDF")).Select(r => Path.GetFileNameWithoutExtension(r) + ".sPDF").OrderBy(r => r);
                if (lstExistngsPDFs.Count() > 0)
                {
                    string mm = "Follwing file(s) already exist.\r\nDo you want to replace them?";
                    mm += "\r\n" + string.Join("\r\n", lstExistngsPDFs);
                    var des = MessageBox.Show(mm, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    // Refusing to overwrite aborts the whole batch, not just the conflicting
                    // files.
                    if (des != MessageBoxResult.OK)
                    {
                        ResetsPDFValues();
                        return;
                    }
                }

                // Any target sPDF that exists and is in use by another process blocks the whole
                // batch, because it could not be overwritten later.
                var lstRemovedsPDFs = dlg.FileNames.Where(r => IsFileExistsAndInUsebyOther(dirName + Path.GetFileNameWithoutExtension(r) + ".sPDF")).Select(r => Path.GetFileNameWithoutExtension(r) + ".sPDF").OrderBy(r => r);

                if (lstRemovedsPDFs.Count() > 0)
                {
                    string mm = "Please close following sPDFs from PDF editing software and try again.";
                    mm += "\r\n" + string.Join("\r\n", lstRemovedsPDFs);
                    MessageBox.Show(mm, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    ResetsPDFValues();
                    return;
                }
            }
            else
            {
                // In SPDF mode the selected files are the sPDFs themselves. Their read-only flags
                // are cleared only when the folder is writable, and then any file still in use
                // stops the batch.
                var sPDFDir = Path.GetDirectoryName(dlg.FileNames.First());
                if (MyFunctions.HasWritePermission(sPDFDir))
                {
                    foreach (var sel in dlg.FileNames) MyFunctions.RemoveReadOnly(sel);
                }
                var lstInUsesPDFs = dlg.FileNames.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r));

                if (lstInUsesPDFs.Count() > 0)
                {
                    string mm = "Please close following sPDF(s) from PDF Editing Software \r\nand try again.";
                    mm += "\r\n" + string.Join("\r\n", lstInUsesPDFs);
                    MessageBox.Show(mm, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    ResetsPDFValues();
                    return;
                }
            }

            // The previous set is cleared only after every pre-check has passed. From here on, the
            // SPDF list and REF_FILES_TBLs are rebuilt together.
            sPDFs.Clear();
            sReport.REF_FILES_TBLs.Clear();

            // Starts at -1 so that `++FID` gives 0-based IDs. Each SPDF's FILE_ID equals the
            // FILE_ID of its REF_FILES_TBL row.
            int FID = -1;

            CreateSupportMappingTableperSGenUserDB(config_SReport.ISSGENUSERDB.ToBool());

            if (ftype == FileTypes.PDF)
            {
                // Files are sorted by full path, so FILE_IDs follow alphabetical order rather than
                // the order they were picked in.
                foreach (var r in dlg.FileNames.OrderBy(r => r))
                {
                    var spdf_tmp = dirName + Path.GetFileNameWithoutExtension(r) + ".sPDF";
                    sPDFs.Add(new SPDF(r) { FILE_ID = ++FID });
                    sPDFs.Last().Path_sPDF = spdf_tmp;
                    sPDFs.Last().IsWithISOSource = false;
                    sPDFs.Last().LEVEL = "1";
                    sPDFs.Last().NorthDir = sReport.NorthDir;
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = FID, FILE_PATH = spdf_tmp, sPDF = sPDFs.Last() });
                }
                // After this awaited search, a non-empty Path_ISOSource marks a PDF that has a
                // matching ISO source in dirName.
                await FrmSPDFCreator.Find_ISOSourcesAsync(null, dirName, sPDFs);
                {
                    string mm = "";
                    // Picks one of three prompts: all matched, none matched, or partial. For
                    // example, 5 PDFs with 3 matches gives "3 pdf files have matching ISO source."
                    if (sPDFs.Count() == sPDFs.Where(r => r.Path_ISOSource != "").Count())
                    {
                        mm = "All pdf files have matching ISO source.";
                        mm += "\r\nDo you want to creat sPDFs with ISO Source?";
                    }
                    else if (sPDFs.Where(r => r.Path_ISOSource != "").Count() == 0)
                    {
                        mm = "";
                        mm += "Do you want to creat sPDFs without ISO Source?";
                    }
                    else
                    {
                        mm = string.Format("{0} pdf files have matching ISO source.", sPDFs.Where(r => r.Path_ISOSource != "").Count());
                        mm += "\r\nDo you want to continue to proceed creating sPDFs?";
                        mm += "\r\nThen, sPDFs will be created with or without ISO source.";
                    }
                    var dres = MessageBox.Show(mm, "Information", MessageBoxButton.OKCancel, MessageBoxImage.Information);
                    if (dres != MessageBoxResult.OK)
                    {
                        ResetsPDFValues();
                        return;
                    }
                    foreach (var sel in sPDFs)
                    {
                        // The PDF is copied over any existing sPDF, which the user already agreed
                        // to replace. UpdateISOSource is then called for every sPDF, including
                        // those whose Path_ISOSource is empty.
                        File.Copy(sel.Path_PDF, sel.Path_sPDF, true);
                        sel.UpdateISOSource(sReport, sel.Path_ISOSource, true);
                    }
                }
            }
            else if (ftype == FileTypes.IDF || ftype == FileTypes.PCF)
            {
                foreach (var r in dlg.FileNames.OrderBy(r => r))
                {
                    var spdf_tmp = dirName + Path.GetFileNameWithoutExtension(r) + ".sPDF";
                    sPDFs.Add(new SPDF(r) { FILE_ID = ++FID });
                    sPDFs.Last().Path_sPDF = spdf_tmp;
                    sPDFs.Last().IsWithISOSource = true;
                    sPDFs.Last().LEVEL = "1";
                    sPDFs.Last().NorthDir = sReport.NorthDir;
                    // ISO mode has no drawing, so a blank sPDF is created first and the ISO source
                    // file r is then attached to it.
                    SPDF.CreateBlnksPDF(spdf_tmp);
                    sPDFs.Last().IsWithDesignISO = false;
                    sPDFs.Last().UpdateISOSource(sReport, r, true);
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = FID, FILE_PATH = spdf_tmp, sPDF = sPDFs.Last() });
                }
            }
            else ///.spdf
            {
                foreach (var r in dlg.FileNames.OrderBy(r => r))
                {
                    // Here the stored path is the selected .spdf itself. Its saved attributes are
                    // read back into sReport after the row is added.
                    sPDFs.Add(new SPDF(r) { FILE_ID = ++FID });
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = FID, FILE_PATH = r, sPDF = sPDFs.Last() });
                    sPDFs.Last().GetAttributsAndAssignforSReport(sReport);
                }
            }

            // Chooses the most common non-empty ISOTYPE. Any other non-empty type rejects the
            // batch; for example, IDF, IDF, PCF sets sOURCE_TYPE to "IDF" and then shows the
            // warning. When no sPDF has an ISOTYPE, sOURCE_TYPE keeps its earlier value.
            if (sPDFs.Where(r => r.ISOTYPE != "").Count() > 0)
            {
                sOURCE_TYPE = sPDFs.Where(r => r.ISOTYPE != "").GroupBy(r => r.ISOTYPE).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();
                if (sPDFs.Where(r => r.ISOTYPE != "" && r.ISOTYPE != sOURCE_TYPE).Count() > 0)
                {
                    string msg = "There are two different type of 3D iso sources in selected sPDFs.\r";
                    foreach (var sel in sPDFs.OrderBy(r => r.ISOTYPE).ThenBy(r => r.Name_sPDF)) msg += "\r" + sel.ISOTYPE + "\t" + sel.Name_sPDF;
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    ResetsPDFValues();
                    return;
                }
            }

            // The delimiter is computed from the loaded sPDFs and shared with REF_FILES_TBL, so
            // both use the same ID delimiter.
            SPDF.IdDelimiter = SPDF.GetDelimiterforID(sPDFs, 100d);
            REF_FILES_TBL.IdDelimiter = SPDF.IdDelimiter;




            // Both flags need a non-empty list. A mix of ISO-backed and non-ISO sPDFs makes both
            // false.
            var isAllIso = sPDFs.Count() > 0 && sPDFs.Count() == sPDFs.Where(r => r.IsWithISOSource).Count();
            var isAllNoneIso = sPDFs.Count() > 0 && sPDFs.Where(r => r.IsWithISOSource).Count() == 0;
            // True when the area option is on and at least one sPDF lacks an area.
            var isUsedArea = config_SReport.CHKAREAUSED.ToBool() && !(sPDFs.Count() == sPDFs.Where(r => r.IsAreaUsed).Count());
            // `&&` binds tighter than `||`. Extraction is needed for an all-ISO set with any
            // invalid line number or missing area, or for an all-non-ISO set where every line
            // number is invalid. For example, three PDFs without ISO source and two invalid
            // numbers do not trigger it, and mixed sets never do.
            var IsLineNoExtractionRequired = isAllIso && (sPDFs.Where(r => !r.IsLineNumberValid).Count() > 0 || isUsedArea) || isAllNoneIso && sPDFs.Count() == sPDFs.Where(r => !r.IsLineNumberValid).Count();

            if (IsLineNoExtractionRequired)
            {
                string mm;
                // The missing-line-number list takes priority. The area message appears only when
                // every line number is valid and extraction was triggered by the area option.
                if (sPDFs.Where(r => !r.IsLineNumberValid).Count() > 0)
                {
                    mm = "Following sPDFs don't include line number in them.";
                    foreach (var sel in sPDFs.Where(r => !r.IsLineNumberValid)) mm += "\r" + Path.GetFileName(sel.Path_sPDF);
                }
                else
                {
                    mm = "Per the option, Unit(Area) is required for sPDFs.";
                }
                mm += "\rDo you want to proceed with line number extraction for all sPDFs?";
                var des = MessageBox.Show(mm, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (des == MessageBoxResult.OK)
                {
                    // Repeats the line-ID dialog until it reports that no review is needed or the
                    // review dialog is accepted. A cancelled review loops back to the line-ID
                    // dialog.
                    while (true)
                    {
                        List<string> jobnoLS = null;
                        string jobno = "_";

                        // Job numbers come from the spec DB instance that already exists at this
                        // point, if it is enabled and available. Otherwise the custom config name
                        // is used and the list stays null.
                        if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            jobnoLS = prjSpecDB_SReport.ReturnAllJobNos();
                            jobno = prjSpecDB_SReport.PRJ_NAME;
                        }
                        else
                        {
                            jobno = config_SReport.CUSTOMCONFIG;
                        }

                        var iso3DLS = new List<string>();
                        // Only the first ISO-backed sPDF's source lines are given to the dialog,
                        // as its sample. The list stays empty when there is none.
                        var iso3D = sPDFs.Where(r => r.IsWithISOSource).FirstOrDefault();
                        if (iso3D != null && iso3D.ISOSource_LStrings != null) iso3DLS = iso3D.ISOSource_LStrings.ToList();

                        var dlg2 = new FrmLINEID(MyPrograms.SReport, "PDF", sOURCE_TYPE, iso3DLS);
                        dlg2.JOBNOs = jobnoLS;
                        dlg2.JOBNO = jobno;

                        dlg2.OPT_IDF_LINEID = config_SReport.OPT_IDF_LINEID;
                        dlg2.OPT_PCF_LINEID = config_SReport.OPT_PCF_LINEID;
                        dlg2.ATT_PCF_LINEID = config_SReport.ATT_PCF_LINEID;
                        dlg2.LINE_ID_DELIMITER = config_SReport.LINE_ID_DELIMITER;

                        // "IDF" selects the IDF set of fluid, serial and area settings. Any other
                        // sOURCE_TYPE uses the PCF set, and the same rule is used when the values
                        // are written back.
                        if (sOURCE_TYPE == "IDF")
                        {
                            dlg2.LINE_ID_FLUID = config_SReport.LINE_ID_FLUID_IDF;
                            dlg2.LINE_ID_SERIAL = config_SReport.LINE_ID_SERIAL_IDF;
                            dlg2.LINE_ID_AREA = config_SReport.LINE_ID_AREA_IDF;
                        }
                        else
                        {
                            dlg2.LINE_ID_FLUID = config_SReport.LINE_ID_FLUID_PCF;
                            dlg2.LINE_ID_SERIAL = config_SReport.LINE_ID_SERIAL_PCF;
                            dlg2.LINE_ID_AREA = config_SReport.LINE_ID_AREA_PCF;
                        }
                        dlg2.LINE_ID_SPLIT = config_SReport.LINE_ID_SPLIT;
                        dlg2.LINE_ID_START = config_SReport.LINE_ID_START;
                        dlg2.LINE_ID_LENGTH = config_SReport.LINE_ID_LENGTH;
                        dlg2.LINE_ID_LENGTH2 = config_SReport.LINE_ID_LENGTH2;
                        dlg2.CMBLINE_ID_ORDER = config_SReport.CMBLINE_ID_ORDER;
                        dlg2.CHK_IDF_AREA = config_SReport.CHKAREAUSED;
                        dlg2.CHK_PCF_AREA = config_SReport.CHKAREAUSED;
                        dlg2.COMP_PCF_AREA = config_SReport.COMP_PCF_AREA;
                        dlg2.COMP_PCF_FLUID = config_SReport.COMP_PCF_FLUID;
                        dlg2.COMP_PCF_LINE = config_SReport.COMP_PCF_LINE;
                        dlg2.REF_FILES_TBLs = sReport.REF_FILES_TBLs;
                        dlg2.IsWithISOSourceforAll = isAllIso;
                        dlg2.ShowDialog();

                        // The dialog's settings are copied back into the config before Result is
                        // checked, so they are kept even when the user cancels.
                        config_SReport.OPT_IDF_LINEID = dlg2.OPT_IDF_LINEID;
                        config_SReport.OPT_PCF_LINEID = dlg2.OPT_PCF_LINEID;
                        config_SReport.ATT_PCF_LINEID = dlg2.ATT_PCF_LINEID;
                        config_SReport.LINE_ID_DELIMITER = dlg2.LINE_ID_DELIMITER;
                        if (sOURCE_TYPE == "IDF")
                        {
                            config_SReport.LINE_ID_FLUID_IDF = dlg2.LINE_ID_FLUID;
                            config_SReport.LINE_ID_SERIAL_IDF = dlg2.LINE_ID_SERIAL;
                            config_SReport.LINE_ID_AREA_IDF = dlg2.LINE_ID_AREA;
                        }
                        else
                        {
                            config_SReport.LINE_ID_FLUID_PCF = dlg2.LINE_ID_FLUID;
                            config_SReport.LINE_ID_SERIAL_PCF = dlg2.LINE_ID_SERIAL;
                            config_SReport.LINE_ID_AREA_PCF = dlg2.LINE_ID_AREA;
                        }
                        config_SReport.LINE_ID_SPLIT = dlg2.LINE_ID_SPLIT;
                        config_SReport.LINE_ID_START = dlg2.LINE_ID_START;
                        config_SReport.LINE_ID_LENGTH = dlg2.LINE_ID_LENGTH;
                        config_SReport.LINE_ID_LENGTH2 = dlg2.LINE_ID_LENGTH2;

                        config_SReport.CMBLINE_ID_ORDER = dlg2.CMBLINE_ID_ORDER;

                        config_SReport.COMP_PCF_AREA = dlg2.COMP_PCF_AREA;
                        config_SReport.COMP_PCF_FLUID = dlg2.COMP_PCF_FLUID;
                        config_SReport.COMP_PCF_LINE = dlg2.COMP_PCF_LINE;

                        // A cancel here returns without calling ResetsPDFValues, so the sPDFs
                        // loaded above remain in the list.
                        if (!dlg2.Result)
                        {
                            dlg2 = null;
                            return;
                        }
                        if (dlg2.IsReviewRequired == false) break;

                        // The review form reads these static fields, so they must be set before it
                        // is constructed.
                        FrmLINEIDReview.rEF_FILES_TBLs = sReport.REF_FILES_TBLs;
                        FrmLINEIDReview.IsUseAreaAsKey = config_SReport.CHKAREAUSED.ToBool();
                        FrmLINEIDReview.IsUsePipeSpecAsKey = config_SReport.CHKPIPESPECUSED.ToBool();
                        var dlg3 = new FrmLINEIDReview();
                        dlg3.ShowDialog();
                        if (dlg3.Result)
                        {
                            foreach (var r in sReport.REF_FILES_TBLs)
                            {
                                var spdf = r.sPDF as SPDF;
                                if (!spdf.IsWithISOSource)
                                {
                                    // Only sPDFs without ISO source take their line number from
                                    // the reviewed table values. ISO-backed ones are parsed from
                                    // their sources below.
                                    spdf.LINE_NO5 = SPDF.GetLINENO5(r.AREA, r.LINENO, r.PIPESPEC, "N/A");
                                }
                            }
                            break;
                        }
                    }

                    // The placeholders "_", "-_-" and "_" remain whenever the parser leaves a ref
                    // value unchanged. An ISOTYPE other than IDF or PCF is skipped and keeps its
                    // previous LINE_NO5.
                    foreach (var r in sPDFs.Where(r => r.IsWithISOSource))
                    {
                        string areaNo = "_";
                        string fluidCode = "-_-";
                        string line_serial = "_";

                        if (r.ISOTYPE == "IDF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_IDF(r.ISOSource_LStrings.ToList(),
                               r.Name_sPDF, sReport.REF_FILES_TBLs, config_SReport.OPT_IDF_LINEID,
                               config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_IDF,
                               config_SReport.LINE_ID_SERIAL_IDF, config_SReport.LINE_ID_AREA_IDF, config_SReport.LINE_ID_SPLIT,
                               config_SReport.CMBLINE_ID_ORDER, config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2
                               , ref areaNo, ref fluidCode, ref line_serial);
                        }
                        else if (r.ISOTYPE == "PCF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_PCF(r.ISOSource_LStrings.ToList(),
                                r.Name_sPDF, sReport.REF_FILES_TBLs, config_SReport.OPT_PCF_LINEID, config_SReport.ATT_PCF_LINEID,
                                config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_PCF,
                                config_SReport.LINE_ID_SERIAL_PCF, config_SReport.LINE_ID_AREA_PCF, config_SReport.LINE_ID_SPLIT,
                                config_SReport.CMBLINE_ID_ORDER, config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2,
                                config_SReport.COMP_PCF_AREA, config_SReport.COMP_PCF_FLUID, config_SReport.COMP_PCF_LINE, ref areaNo, ref fluidCode, ref line_serial);
                        }
                        else continue;

                        // Joins the parts with "-" and appends "-N/A". For example, area "A1",
                        // fluid "P" and serial "001" give "A1-P-001-N/A".
                        r.LINE_NO5 = areaNo + "-" + fluidCode + "-" + line_serial + "-N/A";
                    }
                }
            }

            bool IsUpdateDesignData = false;
            if (config_SReport.ISPRJSPECDB.ToBool())
            {
                // Replaces any earlier spec DB instance with one opened from the configured path.
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                if (prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    string dtitle = "Do you want to update Design Data of all sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";
                    var drs = System.Windows.MessageBox.Show(dtitle, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (drs == MessageBoxResult.Yes) { IsUpdateDesignData = true; }
                }
                else
                {
                    // An empty path and an invalid path get different messages, but both abort the
                    // load.
                    if (config_SReport.PRJSPEC_MDB_PATH == "")
                    {
                        string mm = "Project Spec DB is to be selected through option.";
                        mm += "\r\n(Main Menu >> Tools >> Options).";
                        mm += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                        MessageBox.Show(mm, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        string mm = "Selected Project Spec DB is NOT valid.";
                        mm += "Project Spec DB is to be selected through option.";
                        mm += "\r\n(Main Menu >> Tools >> Options).";
                        mm += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                        MessageBox.Show(mm, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    ResetsPDFValues();
                    return;
                }
            }
            // Runs before the design data update, so that update works on sPDFs that have already
            // been processed.
            ProcessforOpensPDFs(EL_PRITERO.UNIT_L);

            if (IsUpdateDesignData)
            {
                // The spec tables are filled only when the user agreed to the update. The project
                // name then goes to sReport and to every sPDF.
                prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                foreach (var sel in sPDFs)
                {
                    sel.PRJ_NAME = sReport.PRJ_NAME;
                    sel.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs, prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), true);
                }
            }

            // Flags sPDFs whose report date differs from sReport.FDate by more than one second. A
            // 0.5 s difference is ignored, while a 2 s difference sets IsTobeUpdated.
            foreach (var spdf in sPDFs) if ((spdf.Date_SReport - sReport.FDate).TotalSeconds.Abs() > 1) spdf.IsTobeUpdated = true;

            // Calls the checkbox handler with null arguments to apply the current sort setting to
            // the newly loaded list.
            chkSortperNode_Click(null, null);
            UpdateTitle();
        }
    }
}
