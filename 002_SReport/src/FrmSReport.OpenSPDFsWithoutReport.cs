/*
 * Handles the menu command that opens sPDF, PDF or IDF/PCF files as a new task in Adjust mode,
 * with no C2 report loaded first. The chosen files are loaded into the shared sPDFs list and into
 * sReport.REF_FILES_TBLs under matching file IDs. They are then checked for one common iso source
 * type, stress file ID and north direction, and any failed check clears them through
 * ResetsPDFValues. Line numbers may be extracted through the LINEID rule and review dialogs, and
 * design data may be filled from the project spec DB. Each sPDF's embedded report is then
 * processed into its own SReport, merged into the main sReport, and the report, menus and element
 * list are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;

using RalleTro;
using RalleTro.Tools;
using System.IO;
using System.Windows.Media.Media3D;

using RalleTro.Extensions;

namespace S_Report
{
    partial class FrmSReport
    {
        #region "Even Handlers of PDF Operations(Show, Print, Export, etc.)"

        /// <summary>
        /// Runs for several open menus; the sender decides which file types the dialog offers.
        /// Every check that fails after files are chosen calls ResetsPDFValues and returns, so no
        /// partial task is left loaded.
        /// </summary>
        private void mnuOpensPDFswithoutC2Report_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved sPDFs are handled first. A running task is only reset when a report with
            // CII_EL_TBLs rows and at least one sPDF is loaded, and only after the user confirms
            // with OK.
            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;
            if (sReport != null && sReport.CII_EL_TBLs.Count > 0 && sPDFs.Count > 0)
            {
                string Msg = "Do you want to start a new task as [Adjust] Mode?";
                Msg += "\r\nThen, current C2 report and sPDFs (if any) will be closed.";
                MessageBoxResult Rslt = MessageBox.Show(Msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (Rslt != MessageBoxResult.OK) return;

                ResetforNewTask();
            }
            // Adjust mode is set before the dialog opens, so it stays set even if the user cancels
            // file selection.
            SReportRunMode = SReportRunModes.AdjustWithoutC2Report;
            FileTypes FType;
            // Only the PDF and ISO-source menu items are matched by reference; any other sender,
            // including a null or non-MenuItem sender, falls through to SPDF.
            if (sender as MenuItem == mnuOpenPDFsTosPDFs)
                FType = FileTypes.PDF;
            else if (sender as MenuItem == mnuOpenISOSourcesTosPDFs)
                FType = FileTypes.IDF_PCF;
            else
                FType = FileTypes.SPDF;

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            if (FType == FileTypes.PDF)
                dlg.Filter = "PDF Files (*.pdf)|*.pdf";
            else if (FType == FileTypes.IDF_PCF)
                dlg.Filter = "IDF Files (*.idf)|*.idf" + "|" + "PCF Files (*.pcf)|*.pcf";
            else
                dlg.Filter = "sPDF Files (*.spdf)|*.spdf";

            dlg.Multiselect = true;

            // The dialog starts in the configured sPDF folder, passed through
            // ReturnDefaultFolderifNotExists for the case where that folder is missing.
            dlg.InitialDirectory = config_SReport.DFOLDER_SPDF.ReturnDefaultFolderifNotExists();
            // ShowDialog returns a nullable bool, so only an explicit false (cancel) stops here;
            // after this at least one file name exists, which the First() calls below rely on.
            if (dlg.ShowDialog() == false) return;

            // The first selected file alone decides the PCF type: its extension with the dot
            // removed must equal "PCF" exactly, letter case included.
            if (Path.GetExtension(dlg.FileNames.First()).Replace(".", "") == "PCF")
                FType = FileTypes.PCF;

            string Foldername = Path.GetDirectoryName(dlg.FileNames.First());
            // Read-only flags are cleared only when the folder of the first file is writable; all
            // files are assumed to share that folder.
            if (MyFunctions.HasWritePermission(Foldername))
            {
                foreach (string item in dlg.FileNames) MyFunctions.RemoveReadOnly(item);
            }
            // Any file held open by another program aborts the whole open, and the message lists
            // every such file.
            var IsFileOpen = dlg.FileNames.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r));
            if (IsFileOpen.Count() > 0)
            {
                string Msg = "Please close following sPDF(s) from PDF Editing Software \r\nand try again.";
                Msg += "\r\n" + String.Join("\r\n", IsFileOpen);
                MessageBox.Show(Msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                ResetsPDFValues();
                return;
            }

            // A fresh main SReport is built with the form's NorthDir, replacing any earlier one,
            // and the current options are copied into it.
            sReport = new SReport(NorthDir);
            AssingConfigs(sReport, config_SReport);

            sPDFs.Clear();
            // Starting at -1 makes the first file ID 0. Files are sorted by full path, so three
            // files get IDs 0, 1 and 2 in path order, whatever order the dialog returned them in.
            int FileCount = -1;
            foreach (string item in dlg.FileNames.OrderBy(r => r))
            {
                FileCount += 1;
                sPDFs.Add(new SPDF(item) { FILE_ID = FileCount });
                // Each reference row shares its FILE_ID and SPDF object with the list entry, which
                // is how later code finds an sPDF from a reference row.
                sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                {
                    FILE_ID = FileCount,
                    FILE_PATH = item,
                    sPDF = sPDFs.Last()
                });
                sPDFs.Last().GetAttributsAndAssignforSReport(null);
                // A file that has just loaded is marked as not needing an update; the per-file
                // processing below can set the flag again.
                sPDFs.Last().IsTobeUpdated = false;
            }
            // The ID delimiter is worked out from the whole loaded set and copied to
            // REF_FILES_TBL, so IDs built by either class use the same separator.
            SPDF.IdDelimiter = SPDF.GetDelimiterforID(sPDFs, 100);
            REF_FILES_TBL.IdDelimiter = SPDF.IdDelimiter;


            // sOURCE_TYPE becomes the most frequent non-empty ISOTYPE. GroupBy keeps first-seen
            // order and the descending sort is stable, so for IDF, PCF, PCF, IDF the tie goes to
            // IDF. Only files that really carry an iso source and differ from that type trigger
            // the warning.
            if (sPDFs.Where(r => r.ISOTYPE != "").Count() > 0)
            {
                sOURCE_TYPE = sPDFs.Where(r => r.ISOTYPE != "").GroupBy(r => r.ISOTYPE).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();
                if (sPDFs.Where(r => r.ISOTYPE != "" && r.IsWithISOSource && r.ISOTYPE != sOURCE_TYPE).Count() > 0)
                {
                    string Msg = "There are two different type of 3D iso sources in selected sPDFs." + "\r";
                    foreach (var item in sPDFs.OrderBy(r => r.ISOTYPE).ThenBy(r => r.Name_sPDF))
                    {
                        Msg += "\r" + item.ISOTYPE + "\t" + item.Name_sPDF;
                    }
                    MessageBox.Show(Msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ResetsPDFValues();
                    return;
                }
            }

            // The stress file ID shared by the most files becomes the reference; on a tie the
            // first one met wins. FirstOrDefault gives null only when that most common key is
            // itself null, and then the check is skipped.
            string StressFileID = sPDFs.GroupBy(r => r.StressFileID).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).FirstOrDefault();
            if (StressFileID != null)
            {
                // The comparison ignores letter case, so "ab1" and "AB1" count as the same source.
                var results = sPDFs.Where(r => r.StressFileID.ToUpper() != StressFileID.ToUpper());
                if (results.Count() > 0)
                {
                    string Msg = "Following files do NOT have the same C2 report source, " + StressFileID.ToUpper();
                    foreach (var item in results) Msg += "\r\n" + item.Name_sPDF2 + " => " + item.StressFileID;

                    MessageBox.Show(Msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ResetsPDFValues();
                    return;
                }
            }

            // Every sPDF must carry the configured north direction. The message shows only the
            // first mismatching value but lists every mismatching file by name.
            var Res2 = sPDFs.Where(r => r.NorthDir != NorthDir);
            if (Res2.Count() > 0)
            {
                string Msg = "North direction of configure is [" + NorthDir + "]";
                Msg += "\r\n" + "But, following sPDFs' north direction is [" + Res2.First().NorthDir + "]";
                Msg += "\r\n" + "Please Check.";

                Msg += "\r\n\r\n" + String.Join("\r\n", Res2.Select(r => r.Name_sPDF2).OrderBy(r => r));
                MessageBox.Show(Msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                ResetsPDFValues();
                return;
            }

            CreateSupportMappingTableperSGenUserDB(config_SReport.ISSGENUSERDB.ToBool());

            // IsEIsOptionOn means every file has an iso source and IsLoadsOnly means none has.
            // IsAreaExtraction means the area option is on but at least one file does not use an
            // area.
            var IsEIsOptionOn = sPDFs.Count > 0 && sPDFs.Count() == sPDFs.Where(r => r.IsWithISOSource).Count();
            var IsLoadsOnly = sPDFs.Count > 0 && sPDFs.Where(r => r.IsWithISOSource).Count() == 0;
            var IsAreaExtraction = config_SReport.CHKAREAUSED.ToBool() && (sPDFs.Count() != sPDFs.Where(r => r.IsAreaUsed).Count());

            // Extraction is offered when all files have iso sources and some lack line numbers or
            // an area, or when no file has an iso source and every file lacks line numbers. A
            // mixed set never reaches the dialog.
            if ((IsEIsOptionOn && (sPDFs.Where(r => r.LINE_NOs.Count == 0).Count() > 0 | IsAreaExtraction)) || (IsLoadsOnly && sPDFs.Count == sPDFs.Where(r => r.LINE_NOs.Count == 0).Count()))
            {
                string Msg;
                if (sPDFs.Where(r => r.LINE_NOs.Count == 0).Count() > 0)
                {
                    Msg = "Following sPDFs don't include line number in them.";
                    foreach (var item in sPDFs.Where(r => r.LINE_NOs.Count == 0))
                    {
                        Msg += "\r" + Path.GetFileName(item.Path_sPDF);
                    }
                }
                else
                {
                    Msg = "Per the option, Unit(Area) is required for sPDFs.";
                }

                Msg += "\r" + "Do you want to proceed with line number extraction for all sPDFs?";
                MessageBoxResult Rslt2 = MessageBox.Show(Msg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (Rslt2 == MessageBoxResult.OK)
                {
                    // The loop repeats the rule dialog only when the review dialog is cancelled; a
                    // cancelled rule dialog returns, and a completed pass breaks out.
                    while (true)
                    {
                        #region "LINEID Rule Dialog"
                        List<string> JOBNOs = null;
                        string JOBNO = "_";
                        // Job numbers come from the project spec DB only when it is enabled and
                        // available; otherwise the custom config name is passed as the single job
                        // number.
                        if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            JOBNOs = prjSpecDB_SReport.ReturnAllJobNos();
                            JOBNO = prjSpecDB_SReport.PRJ_NAME;
                        }
                        else
                        {
                            JOBNO = config_SReport.CUSTOMCONFIG;
                        }
                        List<string> LSTRING = new List<string>();
                        // Sample strings for the dialog come from the first file that has an iso
                        // source; with none, an empty list is passed.
                        var ISOSourceRef = sPDFs.Where(r => r.IsWithISOSource).FirstOrDefault();
                        if (ISOSourceRef != null && ISOSourceRef.ISOSource_LStrings != null)
                            LSTRING = ISOSourceRef.ISOSource_LStrings.ToList<string>();
                        FrmLINEID frmLINEID = new FrmLINEID(MyPrograms.SReport, "PDF", sOURCE_TYPE, LSTRING)
                        {
                            JOBNOs = JOBNOs,
                            JOBNO = JOBNO,
                            OPT_IDF_LINEID = config_SReport.OPT_IDF_LINEID,//IDF Line Number extraction option
                            OPT_PCF_LINEID = config_SReport.OPT_PCF_LINEID,//PCF Line Number extraction option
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
                            COMP_PCF_AREA = config_SReport.COMP_PCF_AREA,
                            COMP_PCF_FLUID = config_SReport.COMP_PCF_FLUID,
                            COMP_PCF_LINE = config_SReport.COMP_PCF_LINE,
                            REF_FILES_TBLs = sReport.REF_FILES_TBLs,
                            IsWithISOSourceforAll = IsEIsOptionOn
                        };
                        frmLINEID.ShowDialog();

                            // The dialog's values are written back to the options and saved before
                            // Result is checked, so the choices are kept even when the dialog is
                            // cancelled.
                            config_SReport.OPT_IDF_LINEID = frmLINEID.OPT_IDF_LINEID;
                            config_SReport.OPT_PCF_LINEID = frmLINEID.OPT_PCF_LINEID;
                            config_SReport.ATT_PCF_LINEID = frmLINEID.ATT_PCF_LINEID;
                            config_SReport.LINE_ID_DELIMITER = frmLINEID.LINE_ID_DELIMITER;
                            // Any source type other than "IDF", an empty one included, writes to
                            // the PCF set of fluid, serial and area settings.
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
                            config_SReport.COMP_PCF_AREA = frmLINEID.COMP_PCF_AREA;
                            config_SReport.COMP_PCF_FLUID = frmLINEID.COMP_PCF_FLUID;
                            config_SReport.COMP_PCF_LINE = frmLINEID.COMP_PCF_LINE;

                        config_SReport.ConfigsSave(config_SReport.CUSTOMCONFIG);

                        // A cancelled rule dialog ends the whole open here and clears the sPDFs
                        // loaded so far.
                        if (!frmLINEID.Result) { frmLINEID = null; ResetsPDFValues(); return; }

                        var IsReviewRequired = frmLINEID.IsReviewRequired;
                        frmLINEID = null;
                        if (IsReviewRequired)
                        {
                            //To review again line number one-by-one
                            FrmLINEIDReview.rEF_FILES_TBLs = sReport.REF_FILES_TBLs;
                            FrmLINEIDReview.IsUseAreaAsKey = config_SReport.CHKAREAUSED.ToBool();
                            FrmLINEIDReview frmLINEIDReview = new FrmLINEIDReview();
                            frmLINEIDReview.ShowDialog();

                            if (!frmLINEIDReview.Result) continue;

                            // Files without an iso source get LINE_NO5 built from the area, line
                            // number and pipe spec edited in the review, with "N/A" as the final
                            // part.
                            foreach (var item in sReport.REF_FILES_TBLs)
                            {
                                SPDF sPDF = (item.sPDF as SPDF);
                                if (!sPDF.IsWithISOSource)
                                {
                                    string strLID = "N/A";
                                    sPDF.LINE_NO5 = SPDF.GetLINENO5(item.AREA, item.LINENO, item.PIPESPEC, strLID);
                                }
                            }
                        }
                        break;
                    }
                    #endregion "LINEID Rule Dialog"

                    // Files with an iso source are re-parsed with the saved rule. The defaults
                    // "_", "-_-" and "_" stay in place for any part the parser does not fill.
                    foreach (var item in sPDFs.Where(r => r.IsWithISOSource))
                    {
                        string LINE_NO1 = "_", LINE_NO3 = "-_-", LINE_NO5 = "_";
                        if (item.ISOTYPE == "IDF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_IDF(item.ISOSource_LStrings.ToList<string>(),
                                item.Name_sPDF,
                                sReport.REF_FILES_TBLs,
                                config_SReport.OPT_IDF_LINEID, config_SReport.CHKAREAUSED.ToBool(),
                                config_SReport.LINE_ID_DELIMITER,
                                config_SReport.LINE_ID_FLUID_IDF, config_SReport.LINE_ID_SERIAL_IDF, config_SReport.LINE_ID_AREA_IDF,
                                config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER, config_SReport.LINE_ID_START,
                                config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2,
                                ref LINE_NO1, ref LINE_NO3, ref LINE_NO5);
                        }
                        else if (item.ISOTYPE == "PCF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_PCF(item.ISOSource_LStrings.ToList<string>(),
                                item.Name_sPDF,
                                sReport.REF_FILES_TBLs,
                                config_SReport.OPT_PCF_LINEID, config_SReport.ATT_PCF_LINEID, config_SReport.CHKAREAUSED.ToBool(),
                                config_SReport.LINE_ID_DELIMITER,
                                config_SReport.LINE_ID_FLUID_PCF, config_SReport.LINE_ID_SERIAL_PCF, config_SReport.LINE_ID_AREA_PCF,
                                config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER, config_SReport.LINE_ID_START,
                                config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2,
                                config_SReport.COMP_PCF_AREA, config_SReport.COMP_PCF_FLUID, config_SReport.COMP_PCF_LINE,
                                ref LINE_NO1, ref LINE_NO3, ref LINE_NO5);
                        }
                        else
                        {
                            // An iso type other than IDF or PCF leaves the file's LINE_NO5 as it
                            // was.
                            continue;
                        }

                        // With every part left at its default the result is "_" + "-" + "-_-" +
                        // "-" + "_" + "-N/A", which gives "_--_--_-N/A".
                        item.LINE_NO5 = LINE_NO1 + "-" + LINE_NO3 + "-" + LINE_NO5 + "-" + "N/A";
                    }
                }
            }

            // The spec DB object is rebuilt from the configured path. If it is not available the
            // whole open is abandoned, and the message depends on whether any path was set at all.
            bool IsSPECDBChk = false;
            if (config_SReport.ISPRJSPECDB.ToBool())
            {
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                if (prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    string Msg2 = "Do you want to update Design Data of all sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";
                    MessageBoxResult Rslt3 = MessageBox.Show(Msg2, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Rslt3 == MessageBoxResult.Yes)
                    {
                        IsSPECDBChk = true;
                    }
                }
                else
                {
                    string Msg2;
                    if (config_SReport.PRJSPEC_MDB_PATH == "")
                    {
                        Msg2 = "Project Spec DB is to be selected through option.";
                        Msg2 += "\r\n" + "(Main Menu >> Tools >> Options).";
                        Msg2 += "\r\n" + "Or disable Prject Spec DB if you don't want to use it.";
                        MessageBox.Show(Msg2, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        Msg2 = "Selected Project Spec DB is NOT valid." + "Project Spec DB is to be selected through option.";
                        Msg2 += "\r\n" + "(Main Menu >> Tools >> Options).";
                        Msg2 += "\r\n" + "Or disable Prject Spec DB if you don't want to use it.";
                        MessageBox.Show(Msg2, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    this.ResetsPDFValues(); return;
                }
            }
            // The license project name becomes the most common PRJ_NAME among stressed files,
            // leaving out "TBD"; nothing changes if no file qualifies.
            if (sPDFs.Where(r => r.IsStressed & r.PRJ_NAME != "TBD").Count() > 0)
            {
                var varPRJ = sPDFs.Where(r => r.IsStressed & r.PRJ_NAME != "TBD").GroupBy(gr => gr.PRJ_NAME).OrderByDescending(gr => gr.Count()).First();
                MyLicense.PRJ_NAME = varPRJ.Key;
            }

            // Each sPDF gets its own SReport built from the report text inside it, using the
            // form's north direction, which was already checked to match.
            foreach (var item in sPDFs)
            {
                item.NorthDir = NorthDir;
                item.sReport = new SReport(item.NorthDir, true);
                AssingConfigs(item.sReport, config_SReport);
                bool ITEM_IsDataReady = false;
                // Predefined continued-node data must be copied in before Process so that
                // processing can use it.
                item.sReport.NODES_Continued = item.NODES_Continued;//Keep(Keep Pre-Defined Continued Node Data)
                item.sReport.Process(item.StrSReport, item.Name_sPDF2, item.FILE_ID, ref ITEM_IsDataReady, false);
                item.sReport.IsDataReady = ITEM_IsDataReady;
                // A file with no continuation rows after processing is flagged for update.
                if (item.sReport.CONTINUATION_TBLs.Count() == 0)
                {
                    //If there is NO continuous node data in the sPDF.(on each sPDF)
                    item.IsTobeUpdated = true;
                }
            }

            // The gathered output path is the first sPDF's folder plus its STRESSFILE name with
            // ".out"; because of the sort, that is the file whose path sorts first.
            string SPDFPath = Path.Combine(Path.GetDirectoryName(sPDFs.First().Path_sPDF), sPDFs.First().STRESSFILE + ".out");
            sReport.GatherDatafromSReportofsPDFs(sPDFs.Select(r => r.sReport).ToList<SReport>(), SPDFPath);

            this.AssingConfigs(sReport, config_SReport);
            // Any exception from building the PCF tables is discarded and loading carries on
            // without them.
            try
            {
                sReport.CreatePCFTables(true, false);
            }
            catch { }

            UpdateTitle();
            this.ProcessforOpensPDFswithoutC2Report();

            // Design data are filled after processing. Each file's IsTobeUpdated is saved and
            // restored, so the design-data update does not change which files are flagged.
            if (IsSPECDBChk)
            {
                prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                foreach (var item in sPDFs)
                {
                    item.PRJ_NAME = sReport.PRJ_NAME;
                    bool ItemIsTobeUpdated = item.IsTobeUpdated;
                    item.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                        prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D,
                        config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), true);
                    item.IsTobeUpdated = ItemIsTobeUpdated;
                }
            }

            sReport.IsDataReady = true;

            // Show Report is enabled so MnuShowReport_Click can run; license item 4 then decides
            // whether Show Report and Export Load Table stay enabled.
            mnuShowReport.IsEnabled = true;

            mnuExportLoadTable.IsEnabled = true;

            mnuCoordiatesShift.IsEnabled = true;
            mnuShowPlot.IsEnabled = true;
            // The static LOADS_TBL.ValidTs is cleared before the report is shown for the new set.
            LOADS_TBL.ValidTs = null;

            MnuShowReport_Click(sender, null);

            if (License_SReport.Licensed_Items.Contains(4))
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
            btnOpensPDFs.IsEnabled = true;
            mnuAppendsPDFs.IsEnabled = true;
            Show_Changes();

            mnuCreateSystemsPDF.IsEnabled = true;

            // The element sort is reapplied by calling its click handler directly with null
            // arguments.
            chkSortperNode_Click(null, null);
            // Spec DB values are applied to the 3D elements only when some exist and the spec DB
            // option is on; the DB is created or filled here if the earlier steps did not do so.
            if (sReport.EL_3DMs.Count() > 0)
            {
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
                        EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs,
                            config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                    }
                }

                // Setting ItemsSource to null first makes the list rebind even when the collection
                // reference has not changed.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;

                UpdateElementListColumnWidth();

                // An open plot review is refreshed so it shows the newly loaded elements.
                if (frmSReportPlotView.IsReviewOn)
                {
                    frmSReportPlotView.mnuReview_Click(null, null);
                }
            }
            UpdateTitle();
        }

        #endregion "Even Handlers of PDF Operations(Show, Print, Export, etc.)"
    }
}
