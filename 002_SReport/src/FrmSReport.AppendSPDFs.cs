/*
 * Appends one or more sPDF files to the already loaded set, or falls back to the plain open
 * handler when none are loaded. New files get FILE_IDs after the current maximum and go through
 * checks for files held open, duplicate names and mixed 3D iso source types; any warning cancels
 * the append. When line numbers are missing or area use differs, the user sets line ID rules in
 * FrmLINEID, may review them in FrmLINEIDReview, and the settings are written back to
 * config_SReport before line numbers are rebuilt. Otherwise design data may be refreshed from the
 * project spec DB. Only then are the files committed to sPDFs and sReport.REF_FILES_TBLs, parsed
 * into SGenM and SReport models, renumbered through UpdateSReportFILE_ID and shown in this window
 * and the plot view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using System.Media;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;

using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Menu handler for appending sPDFs. Nothing is added to sPDFs or sReport.REF_FILES_TBLs
        /// until every check and dialog below has passed, so each early return leaves the loaded
        /// set as it was.
        /// </summary>
        public void MnuAppendsPDFs_Click(object sender, RoutedEventArgs e)
        {
            // The append stops if the unsaved-changes check does not allow it to continue.
            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;

            string warning = "";

            // With nothing loaded there is nothing to append to, so the open handler runs instead.
            // The else branch can rely on sPDFs having at least one item, which the Max call below
            // needs.
            if (sPDFs.Count == 0)
            {
                btnOpensPDFs_Click(sender, e);
            }
            else
            {
                //Accept 1 or more sPDF Files.
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "sPDF Files (*.spdf)|*.spdf";
                dlg.Multiselect = true;
                // Starts in the last used sPDF folder, or a default folder if that one no longer
                // exists.
                dlg.InitialDirectory = config_SReport.DFOLDER_SPDF.ReturnDefaultFolderifNotExists();

                List<SPDF> _sPDFs = new List<SPDF>();

                if (dlg.ShowDialog() == true)
                {
                    // New IDs continue from the highest loaded ID. With loaded IDs 1, 3 and 7 and
                    // two chosen files, the new files get 8 and 9.
                    int FILE_ID = sPDFs.Max(r => r.FILE_ID);

                    foreach (string fileName in dlg.FileNames)
                    {
                        FILE_ID++;

                        _sPDFs.Add(new SPDF(fileName) { FILE_ID = FILE_ID });
                        // Each new file reads its attributes in the context of the current sReport
                        // before any of the checks below use its ISOTYPE, line number or area
                        // flags.
                        _sPDFs.Last().GetAttributsAndAssignforSReport(sReport);
                    }

                    // Tests the files already loaded, not the chosen ones, for being open in
                    // another program.
                    var sPDFOpened = sPDFs.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r.Path_sPDF)).Select(r => r.Name_sPDF);
                    if (sPDFOpened.Count() > 0)
                    {
                        warning = "Please close following sPDF(s) from PDF Editing Software \r\nand try again.";
                        warning += "\r\n" + string.Join("\r\n", sPDFOpened);
                    }

                    List<string> sPDFNames = sPDFs.Select(r => r.Name_sPDF.ToUpper()).ToList();

                    // Names are compared after ToUpper, so "a.spdf" and "A.SPDF" count as the same
                    // file.
                    var sPDFDups = _sPDFs.Where(r => sPDFNames.Contains(r.Name_sPDF.ToUpper())).Select(r => r.Name_sPDF);
                    if (sPDFDups.Count() > 0)
                    {
                        if (warning == "") warning = "Following sPDF(s) are duplicate with current sPDF(s).";
                        else warning += "Following sPDF(s) are duplicate with current sPDF(s).";

                        warning += "\r" + string.Join("\r\n", sPDFDups);
                    }

                    // The source type is the ISOTYPE that occurs most often among the loaded
                    // files. With loaded types PCF, IDF, PCF the groups have sizes 2 and 1, so PCF
                    // is chosen. The field keeps this value even if the append is cancelled
                    // further down.
                    sOURCE_TYPE = sPDFs.GroupBy(r => r.ISOTYPE).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();

                    // The source type mismatch is only checked when the new batch itself contains
                    // both PCF and IDF files.
                    if (sOURCE_TYPE != "" && _sPDFs.Where(r => r.ISOTYPE == "PCF").Count() > 0 && _sPDFs.Where(r => r.ISOTYPE == "IDF").Count() > 0)
                    {
                        if (_sPDFs.Where(r => r.ISOTYPE != sOURCE_TYPE).Count() > 0)
                        {
                            if (warning == "") warning = "3D iso source of following sPDFs is NOT " + sOURCE_TYPE + ".\r";
                            else warning += "3D iso source of following sPDFs is NOT " + sOURCE_TYPE + ".\r";
                        }
                    }

                    // Any collected warning is shown once and ends the append before any files are
                    // committed.
                    if (warning != "")
                    {
                        MessageBox.Show(warning, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                // A cancelled dialog leaves _sPDFs empty, so the handler ends here.
                if (_sPDFs.Count == 0) return;

                //SGenUserDB
                CreateSupportMappingTableperSGenUserDB(config_SReport.ISSGENUSERDB.ToBool());

                //AppendSetCondition
                //true: All sPDFs have 3D iso source in them.
                bool hasLine_No = _sPDFs.Count > 0 && _sPDFs.Count() == _sPDFs.Where(r => r.IsWithISOSource).Count();

                //true: No sPDF has 3D iso source in it.
                bool hasNoLine_No = _sPDFs.Count > 0 && _sPDFs.Where(r => r.IsWithISOSource).Count() == 0;

                //true : There is at 1 sPDF with different IsAreaUsed.
                //false: There are All sPDFs with the same IsAreaUsed.
                bool isAreaUsedInconsistent = _sPDFs.Where(r => r.IsAreaUsed).Count() > 0 && _sPDFs.Where(r => !r.IsAreaUsed).Count() > 0;

                //RuleA
                if ((hasLine_No && (_sPDFs.Where(r => !r.IsLineNumberValid).Count() > 0 || isAreaUsedInconsistent)) || (hasNoLine_No && _sPDFs.Count == _sPDFs.Where(r => !r.IsLineNumberValid).Count()))
                {
                    // Reached when all new files have an iso source but some lack a valid line
                    // number or disagree on area use, or when none has an iso source and none has
                    // a valid line number. The message names the files without line numbers if
                    // there are any, and otherwise reports the area inconsistency.
                    if (_sPDFs.Count > 0 && _sPDFs.Where(r => !r.IsLineNumberValid).Count() > 0)
                    {
                        warning = "Following sPDFs don't include line number in them.";

                        foreach (SPDF sPDF in _sPDFs.Where(r => !r.IsLineNumberValid))
                        {
                            warning += "\r" + Path.GetFileName(sPDF.Path_sPDF);
                        }
                    }
                    else
                    {
                        warning = "There are inconsistencies in Unit(Area) data in sPDFs.";
                    }

                    warning += "\rDo you want to proceed with line number extraction for all sPDFs?";

                    MessageBoxResult result1 = MessageBox.Show(warning, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                    // OK starts line ID setup. Cancel skips both this block and the project spec
                    // DB branch and goes straight to committing the files.
                    if (result1 == MessageBoxResult.OK)
                    {
                        // The line ID windows and the walks below take the loaded files' rows
                        // together with rows for the new files, which join sReport.REF_FILES_TBLs
                        // only once every check has passed.
                        List<REF_FILES_TBL> rEF_FILES_TBLs = sReport.REF_FILES_TBLs.Concat(_sPDFs.Select(r => new REF_FILES_TBL() { FILE_ID = r.FILE_ID, FILE_PATH = r.Path_sPDF, sPDF = r })).ToList();
                        // Set only when FrmLINEIDReview is accepted. It decides whether files
                        // without an iso source get their line numbers from the reviewed rows.
                        bool isReviewed = false;

                        // The loop reopens FrmLINEID until it reports that no review is needed or
                        // until the review window is accepted. Cancelling the review leads back to
                        // FrmLINEID.
                        while (true)  //IDF_ISOSource or PCF_ISOSource
                        {
                            List<string> JOBNOs = null;
                            string JOBNO = "_";

                            // With a usable project spec DB, the window gets every job number and
                            // the project name. Otherwise the custom config name is used as the
                            // job number and the list stays null.
                            if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
                            {
                                JOBNOs = prjSpecDB_SReport.ReturnAllJobNos();
                                JOBNO = prjSpecDB_SReport.PRJ_NAME;
                            }
                            else
                            {
                                JOBNO = config_SReport.CUSTOMCONFIG;
                            }

                            List<string> Lines = new List<string>();

                            SPDF sPDF1_WithISOSource = _sPDFs.Where(r => r.IsWithISOSource).FirstOrDefault();
                            // Sample lines come from the first new file that has an iso source. If
                            // there is none, the window gets an empty list.
                            if (sPDF1_WithISOSource != null && sPDF1_WithISOSource.ISOSource_LStrings != null) Lines = sPDF1_WithISOSource.ISOSource_LStrings.ToList();

                            // The window starts from the current config. The fluid, serial and
                            // area settings are chosen by source type, with the PCF settings used
                            // for any type other than IDF.
                            FrmLINEID window_LINEID = new FrmLINEID(
 MyPrograms.SReport
 ,"PDF" 
 ,sOURCE_TYPE   
 ,Lines   
) 
 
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
         CHK_IDF_PIPESPEC = config_SReport.CHKPIPESPECUSED,
         CHK_PCF_PIPESPEC = config_SReport.CHKPIPESPECUSED,
         COMP_PCF_AREA = config_SReport.COMP_PCF_AREA,
         COMP_PCF_FLUID = config_SReport.COMP_PCF_FLUID,
         COMP_PCF_LINE = config_SReport.COMP_PCF_LINE,
         REF_FILES_TBLs = rEF_FILES_TBLs,
         IsWithISOSourceforAll = hasLine_No,
     }; 
     window_LINEID.ShowDialog();
     //Update config setting with User Settings.
     config_SReport.OPT_IDF_LINEID = window_LINEID.OPT_IDF_LINEID;
     // The settings are copied back before Result is checked, so the user's changes persist even
     // when the window is cancelled.
     config_SReport.OPT_PCF_LINEID = window_LINEID.OPT_PCF_LINEID;
     config_SReport.ATT_PCF_LINEID = window_LINEID.ATT_PCF_LINEID;
     config_SReport.LINE_ID_DELIMITER = window_LINEID.LINE_ID_DELIMITER;

     // Fluid, serial and area settings are stored separately for IDF and PCF, matching how they
     // were read when the window was built.
     if (sOURCE_TYPE == "IDF") 
     { 
         config_SReport.LINE_ID_FLUID_IDF = window_LINEID.LINE_ID_FLUID;
         config_SReport.LINE_ID_SERIAL_IDF = window_LINEID.LINE_ID_SERIAL;
         config_SReport.LINE_ID_AREA_IDF = window_LINEID.LINE_ID_AREA;
     }
     else
     { 
         config_SReport.LINE_ID_FLUID_PCF = window_LINEID.LINE_ID_FLUID;
         config_SReport.LINE_ID_SERIAL_PCF = window_LINEID.LINE_ID_SERIAL;
         config_SReport.LINE_ID_AREA_PCF = window_LINEID.LINE_ID_AREA;
     }
     config_SReport.LINE_ID_SPLIT = window_LINEID.LINE_ID_SPLIT;
     config_SReport.LINE_ID_START = window_LINEID.LINE_ID_START;
     config_SReport.LINE_ID_LENGTH = window_LINEID.LINE_ID_LENGTH;
     config_SReport.LINE_ID_LENGTH2 = window_LINEID.LINE_ID_LENGTH2;
     config_SReport.CMBLINE_ID_ORDER = window_LINEID.CMBLINE_ID_ORDER;
     config_SReport.COMP_PCF_AREA = window_LINEID.COMP_PCF_AREA;
     config_SReport.COMP_PCF_FLUID = window_LINEID.COMP_PCF_FLUID;
     config_SReport.COMP_PCF_LINE = window_LINEID.COMP_PCF_LINE;

     //If cancel button of 'Confirmation & Review' window was clicked, return.
     if (!window_LINEID.Result)
     {
         window_LINEID = null;
         // Cancelling line ID setup ends the whole append with nothing committed.
         return;
     }

     // The flag is read before the reference is dropped on the next line.
     bool isReviewRequired = window_LINEID.IsReviewRequired;

     window_LINEID = null; //Release before showing FrmLINEIDReview dialog.

     // With no review required the loop ends and isReviewed stays false, so only the files with an
     // iso source get line numbers below.
     if (!isReviewRequired) break;

     //------------------------------------
     //      'Confirm and Review' Prompt
     //------------------------------------
     FrmLINEIDReview.rEF_FILES_TBLs = rEF_FILES_TBLs;
     // The review window gets its rows and key options through static members, which are set
     // before it is created.
     FrmLINEIDReview.IsUseAreaAsKey = config_SReport.CHKAREAUSED.ToBool();
     FrmLINEIDReview.IsUsePipeSpecAsKey = config_SReport.CHKPIPESPECUSED.ToBool();
     FrmLINEIDReview window_LINEIDPDFDB = new FrmLINEIDReview();
     window_LINEIDPDFDB.ShowDialog();
     // Accepting the review ends the loop. Otherwise FrmLINEID is shown again with the settings
     // just saved.
     if (window_LINEIDPDFDB.Result)
     {
         isReviewed = true;
         break;
     }
     window_LINEIDPDFDB = null;
                        }

     //------------------------------------
     //      Update sReport's REF_FILE_TBL
     //------------------------------------
     if (isReviewed)
     {
         // After review, each file with no iso source, loaded or new, takes its line number from
         // its reviewed REF_FILES_TBL row.
         foreach (REF_FILES_TBL r in rEF_FILES_TBLs)
         {
             // Each row here carries its SPDF, both for loaded files and for the new rows built
             // above.
             SPDF sPDF = r.sPDF as SPDF;

             if (!sPDF.IsWithISOSource)
             {
                 // The line number is built from the reviewed area, line number and pipe spec,
                 // with "N/A" in the last position.
                 sPDF.LINE_NO5 = SPDF.GetLINENO5(r.AREA, r.LINENO, r.PIPESPEC, "N/A");
             }
         }
     }

                        //Added to take care of the IsReviewRequired=false situation.
                        foreach (SPDF sPDF in _sPDFs.Where(r => r.IsWithISOSource))
                        {
                            // These defaults remain in the line number wherever the extraction
                            // does not replace them.
                            string lineClass = "_";
                            string lineNo = "-_-";
                            string lineNPS = "_";

                            // The line class, number and NPS are extracted with the saved settings
                            // for the file's own ISOTYPE. Files of any other type keep their
                            // current LINE_NO5.
                            if (sPDF.ISOTYPE == "IDF")
                            {
                                SPDF.ReturnLineClassnNumberfrom_IDF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, rEF_FILES_TBLs, config_SReport.OPT_IDF_LINEID
                                    , config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_IDF, config_SReport.LINE_ID_SERIAL_IDF, config_SReport.LINE_ID_AREA_IDF
                                    , config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER
                                    , config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2
                                    , ref lineClass, ref lineNo, ref lineNPS);
                            }
                            else if (sPDF.ISOTYPE == "PCF")
                            {
                                SPDF.ReturnLineClassnNumberfrom_PCF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, rEF_FILES_TBLs, config_SReport.OPT_PCF_LINEID, config_SReport.ATT_PCF_LINEID
                                    , config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_PCF, config_SReport.LINE_ID_SERIAL_PCF, config_SReport.LINE_ID_AREA_PCF
                                    , config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER
                                    , config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2
                                    , config_SReport.COMP_PCF_AREA, config_SReport.COMP_PCF_FLUID, config_SReport.COMP_PCF_LINE
                                    , ref lineClass, ref lineNo, ref lineNPS);
                            }
                            else continue;

                            // Joins the four parts with dashes. Class "A1", number "10-200" and
                            // NPS "6" give "A1-10-200-6-N/A"; with all defaults the result is
                            // "_--_--_-N/A".
                            sPDF.LINE_NO5 = lineClass + "-" + lineNo + "-" + lineNPS + "-N/A";
                        }
                    }
                }
                else if (config_SReport.ISPRJSPECDB.ToBool())
                {
                    // Runs only when the line ID prompt was not triggered. The spec DB is reopened
                    // from the configured path first.
                    prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);

                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        warning = "Do you want to update Design Data of all th appended sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";

                        MessageBoxResult result1 = MessageBox.Show(warning, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result1 == MessageBoxResult.Yes)
                        {
                            // Accepting fills the spec tables, takes the project name from the DB,
                            // and updates the design data of the new files only, using the area
                            // and pipe spec key options.
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                            sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;

                            foreach (SPDF sPDF in _sPDFs)
                            {
                                sPDF.PRJ_NAME = sReport.PRJ_NAME;
                                sPDF.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs,
                                            prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                                            prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D,
                                            config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), true);
                            }
                        }
                    }
                    else
                    {
                        // An empty path and an invalid path give different first lines but the
                        // same instructions.
                        if (config_SReport.PRJSPEC_MDB_PATH == "")
                        {
                            warning = "Project Spec DB is to be selected through option.";
                            warning += "\r\n(Main Menu >> Tools >> Options).";
                            warning += "\r\nOr disable Prject Spec DB if you don't want to use it.";

                            MessageBox.Show(warning, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            warning = "Selected Project Spec DB is NOT valid.";
                            warning += "Project Spec DB is to be selected through option.";
                            warning += "\r\n(Main Menu >> Tools >> Options).";
                            warning += "\r\nOr disable Prject Spec DB if you don't want to use it.";

                            MessageBox.Show(warning, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        // After a spec DB failure the values are reset and the append ends before
                        // any files are committed.
                        ResetsPDFValues();

                        return;
                    }

                }
                // The files are committed here. The new rows added below are rebuilt later if the
                // plot view exists.
                sPDFs.AddRange(_sPDFs);

                foreach (SPDF sPDF1 in _sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                    {
                        FILE_ID = sPDF1.FILE_ID,
                        FILE_PATH = sPDF1.Path_sPDF,

                        sPDF = sPDF1,
                    });
                }

                // The drawing folder watcher is disposed and restarted only when the folder is set
                // and exists.
                if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
                if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))  //If dfOLDERDwg is set and it exists.
                {
                    Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
                }

                if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
                // The sPDF watcher follows the folder of the first file in sPDFs, which is a file
                // that was already loaded, not a new one.
                Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

                //Get SReport and Line Data for Each sPDFs
                List<SPDF> sPDFError = new List<SPDF>();
                // Only the new files are parsed. Each file with an iso source first gets an SGenM
                // model built from it.
                foreach (SPDF sPDF in _sPDFs)
                {
                    if (sPDF.IsWithISOSource)
                    {
                        sPDF.sGenM = new SGenM(sPDF.NorthDir)
                        {
                            ISOSource = sPDF.ISOSource,
                            ISOTYPE = sPDF.ISOTYPE,

                            LINE_AREA = sPDF.LINE_AREA,
                            LINE_NO = sPDF.LINE_NO,

                            FILE_ID = sPDF.FILE_ID
                        };
                        // Processing uses the file's stored ORIREST value and its FILE_ID.
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);

                        // When the pipe spec found by SGenM differs from the file's line class,
                        // the line number is rebuilt with that spec and the file is flagged for
                        // update.
                        if (sPDF.LINE_CLASS != sPDF.sGenM.LINE_PIPESPEC)
                        {
                            sPDF.LINE_NO5 = SPDF.GetLINENO5(sPDF.LINE_AREA, sPDF.LINE_NO, sPDF.sGenM.LINE_PIPESPEC, sPDF.LINE_NPS);
                            sPDF.IsTobeUpdated = true;
                        }
                    }

                    sPDF.sReport = new SReport(sPDF.NorthDir);

                    string sString1 = "";
                    // The SREPORT attribute is read into sString1, which stays "" if the attribute
                    // is empty.
                    sPDF.GetAttribute(SPDF.KeyValues.SREPORT.ToString(), ref sString1);

                    bool isSuccess = false;
                    // The report is parsed from the SREPORT attribute of the file. An empty attribute
                    // leaves sString1 as "".
                    sPDF.sReport.Process(sString1, sPDF.Name_sPDF2, sPDF.FILE_ID, ref isSuccess, false);

                    if (!isSuccess) //If there is error in sReport during upgrading, the sPDF has to be down-graded to original. Otherwise it will cause an error later while trying to read it.
                    {
                        // A downgraded file stays in sPDFs and is listed in the warning shown
                        // after the loop.
                        sPDF.DownGrade();
                        sPDFError.Add(sPDF);
                    }
                }

                if (sPDFError.Count > 0)
                {
                    warning = "There are some sPDFs with errors as follows.";
                    warning += "\r\n" + string.Join("\r\n", sPDFError.Select(r => r.Name_sPDF2));

                    MessageBox.Show(warning, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                //Show sPDFs
                #region Prepare For View Support
                SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
                // The main and plot view combo boxes all list the full sPDF set, including the new
                // files.
                SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
                SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
                #endregion

                if (sPDFs.Count != 0)
                {
                    // The folder of the first new file becomes the default sPDF folder and is
                    // saved to the configuration at once.
                    config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(_sPDFs.First().Path_sPDF);
                    Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
                }

                //We need to update FILE_ID on all of the sPDFs.
                if (sPDFs.Count > 0)
                {
                    // Counts files whose SGenM model and SReport both hold C2 coordinate rows,
                    // meaning existing C2 matches. If there are none, the prompt is skipped.
                    int n1 = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 && r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).Count();

                    bool rebindC2 = true;

                    if (n1 > 0)
                    {
                        string sString = "Some sPDFs already match with C2 elements.";
                        sString += "\r\nClick 'Yes' to keep these matches.";
                        sString += "\r\nClick 'No' to reset these matches per 3D ISO.";

                        MessageBoxResult result1 = MessageBox.Show(sString, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        // Only No sets rebindC2 to false. Yes, or no prompt at all, passes true to
                        // UpdateSReportFILE_ID.
                        if (result1 == MessageBoxResult.No) rebindC2 = false;
                    }

                    UpdateSReportFILE_ID(rebindC2, true);
                }


                #region Prepare For View Support 2
                if (frmSReportPlotView != null)
                {
                    // The rows are rebuilt from all sPDFs, each with its sPDF (the line ID review
                    // of the next append reads it), and reflect any FILE_IDs changed by
                    // UpdateSReportFILE_ID.
                    sReport.REF_FILES_TBLs.Clear();
                    // All files are listed again, so the rows follow the FILE_IDs as they are
                    // after UpdateSReportFILE_ID.
                    foreach (SPDF sPDF in sPDFs)
                    {
                        sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL()
                        {
                            FILE_ID = sPDF.FILE_ID,
                            FILE_PATH = sPDF.Path_sPDF,
                            sPDF = sPDF,
                        });
                    }
                }
                #endregion

                //Update Controls
                mnuResetsPDFMatchingwithSReport.IsEnabled = true;
                // The reset matching and coordinate shift menus become available now that files
                // are loaded.
                mnuResetsPDFMatchingwithSReport.IsEnabled = true;
                mnuCoordiatesShift.IsEnabled = true;

                // The list context menus for append, remove and clear reference are enabled in
                // both windows.
                cmforlstsPDFs_Append.IsEnabled = true;
                cmforlstsPDFs_RemovefromList.IsEnabled = true;
                cmforlstsPDFs_Clear_Reference.IsEnabled = true;

                if (frmSReportPlotView != null)
                {
                    frmSReportPlotView.cmdShiftfromFromNode.IsEnabled = true;
                    frmSReportPlotView.cmdShiftfromToNode.IsEnabled = true;
                    frmSReportPlotView.cmforlstsPDFs_Append.IsEnabled = true;
                    frmSReportPlotView.cmforlstsPDFs_RemovefromList.IsEnabled = true;
                    frmSReportPlotView.cmforlstsPDFs_Clear_Reference.IsEnabled = true;
                }

                // The save button now upgrades sPDFs with C2 data, and the tab at index 2 is
                // shown.
                cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
                tcReport.SelectedIndex = 2;

                cmforlstsPDFs_EditsPDF.IsEnabled = true;
                cmforlstsPDFs_EditsPDFAll.IsEnabled = true;
                frmSReportPlotView.cmforlstsPDFs_EditsPDF.IsEnabled = true;

                // Both lists show all sPDFs sorted by name, and the name column is resized to fit
                // the new names.
                lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
                frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
                AdjustColumnWidthforsPDFName();

                // Shows the pending changes in the UI.
                Show_Changes();

                // Refreshes the plot view display by calling its click handler directly with null
                // arguments.
                if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);
            }
        }

    }
}
