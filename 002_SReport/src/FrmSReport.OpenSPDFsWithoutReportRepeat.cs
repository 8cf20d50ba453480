/*
 * Loads a multi-selection of PDF, IDF/PCF or sPDF files into the form in Adjust mode, without
 * first opening a separate C2 report. The menu item that raised the command picks the file type.
 * The method builds a new form-level SReport plus a matching SPDF object and REF_FILES_TBL row for
 * each file, sharing one FILE_ID. It aborts the batch, calling ResetsPDFValues, if files are in
 * use, mix ISO source types, disagree on stress file ID or north direction, or the required
 * Project Spec DB is invalid. It may then run line-number dialogs and process each file's own
 * report text into a per-file SReport. Those reports are gathered into the form's report, spec
 * data is optionally applied, and menus, lists and the title are refreshed.
 */
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace S_Report
{
    public partial class FrmSReport : Window
    {
        private void mnuOpensPDFswithoutC2Report_Click(object sender, RoutedEventArgs e)
        {
            // A false result from the unsaved-sPDF check ends the command before any form state is
            // touched.
            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;

            // The confirmation is only asked when a report with element rows and open sPDFs
            // already exist; otherwise the existing state is simply replaced further down.
            if (sReport != null && sReport.CII_EL_TBLs.Count > 0 && sPDFs.Count > 0)
            {
                string strMsg = "Do you want to start a new task as [Adjust] Mode?";
                strMsg += "\r\nThen, current C2 report and sPDFs (if any) will be closed.";
                MessageBoxResult result = MessageBox.Show(strMsg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                // ResetforNewTask runs only after OK; Cancel returns with the current report and
                // sPDFs untouched.
                ResetforNewTask();
            }

            // The mode is switched before the file dialog, so it stays Adjust even if the user
            // then cancels the dialog.
            SReportRunMode = SReportRunModes.Adjust;

            FileTypes ftype = new FileTypes();
            // Senders are compared by reference. Any sender other than the PDF or ISO-source menu
            // items, including a non-MenuItem, falls through to SPDF, so the default value from
            // new FileTypes() is always overwritten.
            if ((sender as MenuItem) == mnuOpenPDFsTosPDFs) ftype = FileTypes.PDF;
            else if ((sender as MenuItem) == mnuOpenISOSourcesTosPDFs) ftype = FileTypes.IDF;
            else ftype = FileTypes.SPDF;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // The IDF filter also offers PCF files; which of the two applies is decided from the
            // chosen file's extension below.
            if (ftype == FileTypes.PDF) openFileDialog1.Filter = "PDF Files (*.pdf)|*.pdf";
            else if (ftype == FileTypes.IDF) openFileDialog1.Filter = "IDF Files (*.idf)|*.idf|PCF Files (*.pcf)|*.pcf";
            else openFileDialog1.Filter = "sPDF Files (*.spdf)|*.spdf";
            openFileDialog1.Multiselect = true;
            openFileDialog1.InitialDirectory = config_SReport.DFOLDER_SPDF.ReturnDefaultFolderifNotExists();
            if (openFileDialog1.ShowDialog() == false) return;

            // Only the first selected file decides PCF, and the comparison is case-sensitive. For
            // example "X.PCF" yields "PCF" and becomes FileTypes.PCF, while "x.pcf" yields "pcf"
            // and stays IDF.
            var extension = Path.GetExtension(openFileDialog1.FileNames.First()).Replace(".", "");
            if (extension == "PCF") ftype = FileTypes.PCF;

            var dirPath = Path.GetDirectoryName(openFileDialog1.FileNames.First());
            // Read-only attributes are cleared only when the folder of the first selected file is
            // writable; otherwise the files are left as they are.
            if (dirPath.HasWritePermission())
            {
                foreach (var file in openFileDialog1.FileNames) file.RemoveReadOnly();
            }
            // invalid is a deferred query, so the in-use check runs again for Count and again for
            // the message text.
            var invalid = openFileDialog1.FileNames.Where(r => r.IsFileExistsAndInUsebyOther());
            if (invalid.Count() > 0)
            {
                string strMsg = "Please close following sPDF(s) from PDF Editing Software \r\nand try again.";
                strMsg += "\r\n" + string.Join("\r\n", invalid);
                MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Every rejection path below resets the sPDF values before returning, so a
                // half-built batch is not left on the form.
                ResetsPDFValues();
                return;
            }
            else
            {
                // The new report replaces the form's previous one before validation, so a
                // rejection below leaves this fresh, partly filled report in place.
                sReport = new SReport(NorthDir);
                AssingConfigs(sReport, config_SReport);

                sPDFs.Clear();
                // Starting at -1 makes the first file ID 0. Files are sorted by path, so for
                // selected paths "B" and "A", "A" gets 0 and "B" gets 1.
                int fileID = -1;
                foreach (var filePath in openFileDialog1.FileNames.OrderBy(r => r))
                {
                    fileID++;
                    sPDFs.Add(new SPDF(filePath) { FILE_ID = fileID });
                    // Each reference row holds the same SPDF object as the sPDFs list; the review
                    // step later casts refg.sPDF back to SPDF and writes to it.
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL() { FILE_ID = fileID, FILE_PATH = filePath, sPDF = sPDFs.Last() });
                    sPDFs.Last().GetAttributsAndAssignforSReport(null);
                    // Reading attributes can touch the file's values, so the update flag is
                    // cleared afterwards to mark a freshly loaded file as unchanged.
                    sPDFs.Last().IsTobeUpdated = false;
                }

                // The delimiter is static and shared by all SPDF instances, and REF_FILES_TBL must
                // copy it after it is computed from the loaded files.
                SPDF.IdDelimiter = SPDF.GetDelimiterforID(sPDFs, 100d);    //重複していない文字
                REF_FILES_TBL.IdDelimiter = SPDF.IdDelimiter;    //重複していない文字

                // The source type is a majority vote among files with an ISO type. Three IDF files
                // and one PCF file give "IDF", and the PCF file, if it carries an ISO source, then
                // rejects the whole batch. On a tie, the type met first in sorted path order wins.
                if (sPDFs.Where(r => r.ISOTYPE != "").Count() > 0)  // if ISO
                {
                    this.sOURCE_TYPE = sPDFs.Where(r => r.ISOTYPE != "").GroupBy(r => r.ISOTYPE).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();
                    if (sPDFs.Where(r => r.ISOTYPE != "" && r.IsWithISOSource && r.ISOTYPE != sOURCE_TYPE).Count() > 0)
                    {
                        string strMsg = "There are two different type of 3D iso sources in selected sPDFs.\r";
                        foreach (var r in sPDFs.OrderBy(r => r.ISOTYPE).ThenBy(r => r.Name_sPDF))
                        {
                            strMsg += "\r" + r.ISOTYPE + "\t" + r.Name_sPDF;
                        }
                        MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        ResetsPDFValues();
                        return;
                    }
                }

                // The most common stress file ID is taken as the batch's C2 report source.
                // Matching ignores case, so "abc" and "ABC" count as the same source.
                var StressFileID = sPDFs.GroupBy(r => r.StressFileID).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).FirstOrDefault();
                if (StressFileID != null)
                {
                    var invalids = sPDFs.Where(r => r.StressFileID.ToUpper() != StressFileID.ToUpper());
                    if (invalids.Count() > 0)
                    {
                        string strMsg = "Following files do NOT have the same C2 report source, " + StressFileID.ToUpper();
                        foreach (var r in invalids)
                        {
                            strMsg += "\r\n" + r.Name_sPDF2 + " => " + r.StressFileID;
                        }
                        MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        ResetsPDFValues();
                        return;
                    }
                }

                // Each file's north direction must equal the form's configured one; the message
                // shows only the first mismatching value but lists every mismatching file.
                var invalid2 = sPDFs.Where(r => r.NorthDir != NorthDir);
                if (invalid2.Count() > 0)
                {
                    string strMsg = "North direction of configure is [" + NorthDir + "]\r\n" +
                        "But, following sPDFs' north direction is [" + invalid2.First().NorthDir + "]" + "\r\n" +
                        "Please Check.";
                    strMsg += "\r\n\r\n" + string.Join("\r\n", invalid2.Select(r => r.Name_sPDF2).OrderBy(r => r));
                    MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ResetsPDFValues();
                    return;
                }

                CreateSupportMappingTableperSGenUserDB(config_SReport.ISSGENUSERDB.ToBool());

                // bIsWithISOSourceforAll is true when every file carries an ISO source;
                // bIsWithNoLineNoforAll is true when no file carries one.
                var bIsWithISOSourceforAll = sPDFs.Count > 0 && sPDFs.Count() == sPDFs.Where(r => r.IsWithISOSource).Count();
                var bIsWithNoLineNoforAll = sPDFs.Count > 0 && sPDFs.Where(r => r.IsWithISOSource).Count() == 0;

                // Area extraction is needed when the area option is on and at least one file does
                // not already use an area.
                bool bIsNeedLineNoExtraction = config_SReport.CHKAREAUSED.ToBool() && sPDFs.Count() != sPDFs.Where(r => r.IsAreaUsed).Count();

                // Extraction is offered when all files have ISO sources and any lacks line numbers
                // or needs area extraction, or when none has a source and all lack line numbers. A
                // mixed batch, such as one file with a source and one without, makes both flags
                // false and skips this block.
                if ((bIsWithISOSourceforAll && (sPDFs.Where(r => r.LINE_NOs.Count == 0).Count() > 0 | bIsNeedLineNoExtraction)) |
                    (bIsWithNoLineNoforAll && sPDFs.Count == sPDFs.Where(r => r.LINE_NOs.Count == 0).Count()))
                {
                    string strMsg;
                    // The file list is shown when some file lacks line numbers; otherwise the
                    // prompt can only have been triggered by the area requirement.
                    if (sPDFs.Where(r => r.LINE_NOs.Count == 0).Count() > 0)
                    {
                        strMsg = "Following sPDFs don't include line number in them.";
                        foreach (var sPDF in sPDFs.Where(r => r.LINE_NOs.Count == 0))
                        {
                            strMsg += "\r" + Path.GetFileName(sPDF.Path_sPDF);
                        }
                    }
                    else
                    {
                        strMsg = "Per the option, Unit(Area) is required for sPDFs.";
                    }
                    strMsg += "\rDo you want to proceed with line number extraction for all sPDFs?";
                    MessageBoxResult result = MessageBox.Show(strMsg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        bool bIsReviewRequired = false;
                        // The loop repeats the line-ID dialog until no review is required or the
                        // review dialog is accepted; cancelling the review goes back to the
                        // line-ID dialog.
                        while (true)
                        {
                            // The job number comes from the spec DB when that option is on and the
                            // DB is available, and otherwise from the custom config, so the "_"
                            // start value is always replaced.
                            List<string> JOBNOs = null;
                            string JOBNO = "_";
                            if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
                            {
                                JOBNOs = prjSpecDB_SReport.ReturnAllJobNos();
                                JOBNO = prjSpecDB_SReport.PRJ_NAME;
                            }
                            else
                            {
                                JOBNO = config_SReport.CUSTOMCONFIG;
                            }

                            // Sample ISO source lines come from the first file that has a source;
                            // with none, the dialog gets an empty list.
                            var sourceLLL = new List<string>();
                            var sourceite = sPDFs.Where(r => r.IsWithISOSource).FirstOrDefault();
                            if (sourceite != null && sourceite.ISOSource_LStrings != null) sourceLLL = sourceite.ISOSource_LStrings.ToList();

                            // Fluid, serial and area settings use the IDF variants only when the
                            // source type is "IDF", and the PCF variants otherwise. sOURCE_TYPE is
                            // assigned in this method only for ISO batches and otherwise keeps its
                            // earlier value.
                            FrmLINEID frmLINEID = new FrmLINEID(MyPrograms.S_Report, "PDF", sOURCE_TYPE, sourceLLL)
                            {
                                JOBNOs = JOBNOs,
                                JOBNO = JOBNO,
                                OPT_IDF_LINEID = config_SReport.OPT_IDF_LINEID,
                                OPT_PCF_LINEID = config_SReport.OPT_PCF_LINEID,
                                ATT_PCF_LINEID = config_SReport.ATT_PCF_LINEID,
                                LINE_ID_SPLIT = config_SReport.LINE_ID_SPLIT,
                                LINE_ID_START = config_SReport.LINE_ID_START,
                                LINE_ID_LENGTH = config_SReport.LINE_ID_LENGTH,
                                LINE_ID_LENGTH2 = config_SReport.LINE_ID_LENGTH2,
                                LINE_ID_DELIMITER = config_SReport.LINE_ID_DELIMITER,
                                LINE_ID_FLUID = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_FLUID_IDF : config_SReport.LINE_ID_FLUID_PCF,
                                LINE_ID_SERIAL = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_SERIAL_IDF : config_SReport.LINE_ID_SERIAL_PCF,
                                LINE_ID_AREA = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_AREA_IDF : config_SReport.LINE_ID_AREA_PCF,
                                CMBLINE_ID_ORDER = config_SReport.CMBLINE_ID_ORDER,
                                CHK_IDF_AREA = config_SReport.CHKAREAUSED,
                                CHK_PCF_AREA = config_SReport.CHKAREAUSED,
                                REF_FILES_TBLs = sReport.REF_FILES_TBLs,
                                IsWithISOSourceforAll = bIsWithISOSourceforAll,
                            };

                            frmLINEID.ShowDialog();
                            // Settings are copied back into the config before Result is checked,
                            // so edits made in a cancelled dialog are still kept in the
                            // configuration.
                            config_SReport.OPT_IDF_LINEID = frmLINEID.OPT_IDF_LINEID;
                            config_SReport.OPT_PCF_LINEID = frmLINEID.OPT_PCF_LINEID;
                            config_SReport.ATT_PCF_LINEID = frmLINEID.ATT_PCF_LINEID;
                            config_SReport.LINE_ID_DELIMITER = frmLINEID.LINE_ID_DELIMITER;
                            if (sOURCE_TYPE == "IDF")
                            {
                                config_SReport.LINE_ID_FLUID_IDF = frmLINEID.LINE_ID_FLUID;
                                config_SReport.LINE_ID_SERIAL_IDF = frmLINEID.LINE_ID_SERIAL;
                                config_SReport.LINE_ID_AREA_IDF = frmLINEID.LINE_ID_AREA;
                            }
                            else
                            {
                                config_SReport.LINE_ID_FLUID_PCF = frmLINEID.LINE_ID_FLUID;
                                config_SReport.LINE_ID_SERIAL_PCF = frmLINEID.LINE_ID_SERIAL;
                                config_SReport.LINE_ID_AREA_PCF = frmLINEID.LINE_ID_AREA;
                            }
                            config_SReport.LINE_ID_SPLIT = frmLINEID.LINE_ID_SPLIT;
                            config_SReport.LINE_ID_START = frmLINEID.LINE_ID_START;
                            config_SReport.LINE_ID_LENGTH = frmLINEID.LINE_ID_LENGTH;
                            config_SReport.LINE_ID_LENGTH2 = frmLINEID.LINE_ID_LENGTH2;
                            config_SReport.CMBLINE_ID_ORDER = frmLINEID.CMBLINE_ID_ORDER;

                            // A cancelled line-ID dialog ends the command without ResetsPDFValues,
                            // leaving the report and sPDFs built so far on the form.
                            if (frmLINEID.Result == false)
                            {
                                frmLINEID = null;
                                return;
                            }

                            // The review flag is read before the dialog reference is dropped; it
                            // also decides, after the loop, whether reviewed values are applied.
                            bIsReviewRequired = frmLINEID.IsReviewRequired;
                            frmLINEID = null;

                            if (bIsReviewRequired)
                            {
                                // The review form receives its data through static fields, which
                                // must be set before it is constructed.
                                FrmLINEIDReview.rEF_FILES_TBLs = sReport.REF_FILES_TBLs;
                                FrmLINEIDReview.IsUseAreaAsKey = config_SReport.CHKAREAUSED.ToBool();

                                FrmLINEIDReview frmLINEIDReview = new FrmLINEIDReview();
                                frmLINEIDReview.ShowDialog();
                                if (frmLINEIDReview.Result)
                                {
                                    break;
                                }
                                frmLINEIDReview = null;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (bIsReviewRequired)
                        {
                            // After a review, files without an ISO source take their LINE_NO5 from
                            // their reviewed reference row's area, line number and pipe spec, with
                            // "N/A" as the last part.
                            foreach (var refg in sReport.REF_FILES_TBLs)
                            {
                                SPDF sPDF = refg.sPDF as SPDF;
                                if (!sPDF.IsWithISOSource)
                                {
                                    sPDF.LINE_NO5 = SPDF.GetLINENO5(refg.AREA, refg.LINENO, refg.PIPESPEC, "N/A");
                                }
                            }
                        }
                        // Files with an ISO source recompute their line number from the source
                        // lines, using the settings just saved to the config; an ISO type other
                        // than IDF or PCF is skipped.
                        foreach (var sPDF in sPDFs.Where(r => r.IsWithISOSource))
                        {
                            // These start values never reach LINE_NO5, because the C# language
                            // requires the called method to assign every out parameter.
                            var LINE_NO_CLASS = "_";
                            var LINE_NO_NUMBER = "-_-";
                            var LINE_NO_SUFFIX = "_";
                            if (sPDF.ISOTYPE == "IDF")
                            {
                                SPDF.ReturnLineClassnNumberfrom_IDF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, sReport.REF_FILES_TBLs, config_SReport.OPT_IDF_LINEID,
                                     config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_IDF,
                                     config_SReport.LINE_ID_SERIAL_IDF, config_SReport.LINE_ID_AREA_IDF, config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER,
                                     config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2
                                     , out LINE_NO_CLASS, out LINE_NO_NUMBER, out LINE_NO_SUFFIX);
                            }
                            else if (sPDF.ISOTYPE == "PCF")
                            {
                                SPDF.ReturnLineClassnNumberfrom_PCF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, sReport.REF_FILES_TBLs, config_SReport.OPT_PCF_LINEID,
                                  config_SReport.ATT_PCF_LINEID, config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_PCF,
                                  config_SReport.LINE_ID_SERIAL_PCF, config_SReport.LINE_ID_AREA_PCF, config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER,
                                  config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2,
                                  config_SReport.COMP_PCF_AREA, config_SReport.COMP_PCF_FLUID, config_SReport.COMP_PCF_LINE,
                                  out LINE_NO_CLASS, out LINE_NO_NUMBER, out LINE_NO_SUFFIX);
                            }
                            else continue;

                            // For example, class "A", number "100" and suffix "B" give
                            // "A-100-B-N/A".
                            sPDF.LINE_NO5 = LINE_NO_CLASS + "-" + LINE_NO_NUMBER + "-" + LINE_NO_SUFFIX + "-N/A";
                        }
                    }
                }

                bool bINstallPRJSPEC = false;
                // When the spec DB option is on, the DB is reopened from the configured path.
                // Answering Yes only records the choice; the design data update runs after the
                // report is built.
                if (config_SReport.ISPRJSPECDB.ToBool())
                {
                    prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        string strMsg = "Do you want to update Design Data of all sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";
                        MessageBoxResult result = MessageBox.Show(strMsg, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            bINstallPRJSPEC = true;
                        }
                    }
                    else
                    {
                        string strMsg = "";
                        // The message depends on whether a DB path was configured at all, but both
                        // cases reset the sPDF values and end the command.
                        if (config_SReport.PRJSPEC_MDB_PATH == "")
                        {
                            strMsg = "Project Spec DB is to be selected through option.";
                            strMsg += "\r\n(Main Menu >> Tools >> Options).";
                            strMsg += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                            MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            strMsg = "Selected Project Spec DB is NOT valid.";
                            strMsg += "Project Spec DB is to be selected through option.";
                            strMsg += "\r\n(Main Menu >> Tools >> Options).";
                            strMsg += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                            MessageBox.Show(strMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        ResetsPDFValues();
                        return;
                    }
                }

                // The license project name becomes the most common project name among stressed
                // files, ignoring "TBD"; with no such file it is left unchanged.
                if (sPDFs.Where(r => r.IsStressed && r.PRJ_NAME != "TBD").Count() > 0)
                {
                    var result = sPDFs.Where(r => r.IsStressed && r.PRJ_NAME != "TBD").GroupBy(gr => gr.PRJ_NAME).OrderByDescending(gr => gr.Count()).
                        First();
                    MyLicense.PRJ_NAME = result.Key;
                }

                foreach (var sPDF in sPDFs)
                {
                    sPDF.NorthDir = NorthDir;
                    // Each file gets its own report. NODES_Continued must be copied in before
                    // Process, whose out flag then becomes that report's IsDataReady.
                    sPDF.sReport = new SReport(sPDF.NorthDir, true);
                    AssingConfigs(sPDF.sReport, config_SReport);

                    bool bIsContinued = false;
                    sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;
                    sPDF.sReport.Process(sPDF.StrSReport, sPDF.Name_sPDF2, sPDF.FILE_ID, out bIsContinued, false);
                    sPDF.sReport.IsDataReady = bIsContinued;

                    // A file whose own report yields no continuation rows is marked to be updated.
                    if (sPDF.sReport.CONTINUATION_TBLs.Count() == 0)
                        sPDF.IsTobeUpdated = true;
                }

                // The .out path is placed in the first file's folder and named after that file's
                // STRESSFILE value.
                var outFilePath = Path.Combine(Path.GetDirectoryName(sPDFs.First().Path_sPDF), sPDFs.First().STRESSFILE + ".out");
                sReport.GatherDatafromSReportofsPDFs(sPDFs.Select(r => r.sReport).ToList(), outFilePath);
                // Configs are assigned again after gathering, so they also apply to the data just
                // merged into the form's report.
                AssingConfigs(sReport, config_SReport);
                try
                {
                    // Any exception from building the PCF tables is swallowed, and loading
                    // continues without them.
                    sReport.CreatePCFTables(true, false);
                }
                catch
                {
                }
                UpdateTitle();
                ProcessforOpensPDFswithoutC2Report();
                if (bINstallPRJSPEC)
                {
                    prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                    sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                    foreach (var sPDF in sPDFs)
                    {
                        sPDF.PRJ_NAME = sReport.PRJ_NAME;
                        // The update flag is saved and restored around UpdateDesignData, so
                        // applying spec data does not change whether a file counts as needing an
                        // update.
                        var sPDFbIsTobeUpdated = sPDF.IsTobeUpdated;
                        sPDF.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                             prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D, (config_SReport.CHKAREAUSED.ToBool()), (config_SReport.CHKPIPESPECUSED.ToBool()), true);
                        sPDF.IsTobeUpdated = sPDFbIsTobeUpdated;
                    }
                }

                sReport.IsDataReady = true;
                mnuShowReport.IsEnabled = true; 
                mnuExportLoadTable.IsEnabled = true;
                mnuCoordiatesShift.IsEnabled = true;
                mnuShowPlot.IsEnabled = true;

                // ValidTs is cleared before the report view is refreshed by the following call.
                LOADS_TBL.ValidTs = null;
                MnuShowReport_Click(sender, null);
                // The print license decides the final state of the export and show-report menus,
                // overriding the enable made just above.
                if (License_SReport.Licensed_Items.Contains((int)License_Items.Print))
                {
                    mnuExportLoadTable.IsEnabled = true;
                    mnuShowReport.IsEnabled = true;
                }
                else
                {
                    mnuExportLoadTable.IsEnabled = false;
                    mnuShowReport.IsEnabled = false;
                }
                lblStatus.Content = "Data Reading Completed";
                mnuOpensPDFs.IsEnabled = true;
                mnuOpenPDFsTosPDFs.IsEnabled = true;
                mnuOpenISOSourcesTosPDFs.IsEnabled = true;
                mnuAppendsPDFs.IsEnabled = true;
                Show_Changes();
                mnuCreateSystemsPDF.IsEnabled = true;

                chkSortperNode_Click(null, null);
                // Element-level follow-up runs only when the gathered report has 3D elements.
                if (sReport.EL_3DMs.Count() > 0)
                {
                    // The spec DB is created or filled here if needed, and its line and pipe spec
                    // values are pushed into the elements only when it is available.
                    if (config_SReport.ISPRJSPECDB.ToBool())
                    {
                        if (prjSpecDB_SReport == null)
                        {
                            prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                        }
                        if (prjSpecDB_SReport.S_LINE_SPEC_TBLs.Count() == 0)
                        {
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                        }
                        if (prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                            sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                            EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, (config_SReport.CHKAREAUSED.ToBool()), (config_SReport.CHKPIPESPECUSED.ToBool()));
                        }
                    }

                    // Clearing ItemsSource first makes the list bind afresh to sReport.EL_3DMs
                    // instead of keeping the previous binding.
                    lstEL.ItemsSource = null;
                    lstEL.ItemsSource = sReport.EL_3DMs;
                    UpdateElementListColumnWidth();
                    // An active review in the plot view is re-run so it reflects the newly loaded
                    // elements.
                    if (frmSReportPlotView.IsReviewOn)
                    {
                        frmSReportPlotView.mnuReview_Click(null, null);
                    }
                }
                // The title is refreshed again because the report's project name may have changed
                // since the earlier update.
                UpdateTitle();
            }
        }
    }
}
