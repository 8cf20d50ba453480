/*
 * Appends further sPDF files to the set already loaded in the report window, triggered from a menu
 * or list context menu. It checks for unsaved changes, asks the user to choose files, and decides
 * whether line numbers must be extracted through the line ID dialogs or design data refreshed from
 * the Project Spec DB. Only after those steps do the new files join sPDFs and
 * sReport.REF_FILES_TBLs. It then restarts the folder watchers, processes each new file through
 * SGenM and SReport, and refreshes combo boxes, lists, menus and the plot view. The state it reads
 * and changes is shared with the rest of the form: sPDFs, sReport, config_SReport,
 * prjSpecDB_SReport, the watchers and frmSReportPlotView.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using RalleTro.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleTro;
using RalleTro.S_GenM;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Color = System.Windows.Media.Color;
using WpfButton = System.Windows.Controls.Button;
using System.IO;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        #region Menu 1 sPDFs
        /// <summary>
        /// [mnuAppendsPDFs][cmforlstsPDFs_Append]
        /// </summary>
        public void MnuAppendsPDFs_Click(object sender, RoutedEventArgs e)
        {
            //************************************************************************************        
            // sPDFs_Check_if_UN_SAVED         
            //************************************************************************************        
            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;

            //************************************************************************************        
            // sPDF_Checkers
            //************************************************************************************        
            var msg = "";
            // With nothing loaded there is nothing to append to, so the request is handed to the
            // open command and this handler ends.
            if (sPDFs.Count == 0)
            {
                MnuOpensPDFs_Click(sender, e);
                return;
            }

            //************************************************************************************        
            string UsedsPDFNamesList = "";
            // Both name lists are filled through ref by the selection request below. Judging by
            // the messages, they hold files that are still open in a PDF editor and files already
            // loaded.
            string DuplicatedsPDFNamesList = "";

            // This local function shows one warning per non-empty list. It is called on the
            // early-return paths below, so skipped files are still reported when the append stops.
            void ShowSkippedsPDFsWarnings()
            {
                if (UsedsPDFNamesList != "")
                {
                    msg = "Please close following sPDF(s) from PDF Editing Software \r\nand try again.";
                    msg += "\r\n" + UsedsPDFNamesList;
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                if (DuplicatedsPDFNamesList != "")
                {
                    msg = "Following sPDF(s) are duplicate with current sPDF(s).";
                    msg += "\r" + DuplicatedsPDFNamesList;
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // An empty selection means nothing is left to append, possibly because every chosen
            // file was skipped, so only the warnings are shown.
            System.Collections.Generic.List<SPDF> sPDFsToAppend = Request_User_SPDF_SelectList_For_Append(ref UsedsPDFNamesList, ref DuplicatedsPDFNamesList);
            if (sPDFsToAppend.Count == 0)
            {
                ShowSkippedsPDFsWarnings();
                return;
            }
            //************************************************************************************        
            CreateSupportMappingTableperSGenUserDB(config_SReport.ISSGENUSERDB.ToBool());
            // isALLwith3DISO is true only when every file to append has an ISO source, and
            // isALLwithout3DISO only when none does. For a mixed set, such as 2 of 3 files with a
            // source, both are false.
            var isALLwith3DISO = sPDFsToAppend.Count > 0 && sPDFsToAppend.Count() == sPDFsToAppend.Where(r => r.IsWithISOSource).Count();
            var isALLwithout3DISO = sPDFsToAppend.Count > 0 && sPDFsToAppend.Where(r => r.IsWithISOSource).Count() == 0;
            // This flag is true when the selection mixes files that use a Unit(Area) with files
            // that do not.
            var isALLAreausedAndNotUsed = (sPDFsToAppend.Where(r => r.IsAreaUsed).Count() > 0 && sPDFsToAppend.Where(r => !r.IsAreaUsed).Count() > 0);
            // Line number extraction is offered in two cases. The first is when all files have an
            // ISO source and at least one has an invalid line number or the area use is mixed. The
            // second is when none has a source and every file lacks a valid line number. A mixed
            // set never enters here.
            if ((isALLwith3DISO && (sPDFsToAppend.Where(r => !r.IsLineNumberValid).Count() > 0 || isALLAreausedAndNotUsed)) ||
                (isALLwithout3DISO && sPDFsToAppend.Count == sPDFsToAppend.Where(r => !r.IsLineNumberValid).Count()))
            {
                MessageBoxResult messageBoxResult;
                // Missing line numbers take priority in the message. The area text is used only
                // when the dialog was triggered by the mixed-area case alone.
                if (sPDFsToAppend.Count > 0 && sPDFsToAppend.Where(r => !r.IsLineNumberValid).Count() > 0)
                {
                    msg = "Following sPDFs don't include line number in them.";
                    foreach (var sPDFnow in sPDFsToAppend.Where(r => !r.IsLineNumberValid))
                    {
                        msg += "\r" + Path.GetFileName(sPDFnow.Path_sPDF);
                    }
                }
                else
                {
                    msg = "There are inconsistencies in Unit(Area) data in sPDFs.";
                }
                msg += "\rDo you want to proceed with line number extraction for all sPDFs?";
                messageBoxResult = MessageBox.Show(msg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // On Cancel this block is skipped and the files are appended with their current
                // line data, because the Prj Spec DB branch is an else-if and is not reached
                // either.
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    // The line ID dialogs and the walks below take the loaded files' rows together
                    // with rows for the appended files, which join sReport.REF_FILES_TBLs only
                    // after every check.
                    var rEF_FILES_TBLs = sReport.REF_FILES_TBLs.Concat(sPDFsToAppend.Select(r => new REF_FILES_TBL { FILE_ID = r.FILE_ID, FILE_PATH = r.Path_sPDF, sPDF = r })).ToList();
                    // The job numbers come from the Project Spec DB when that option is on and the
                    // DB is available. Otherwise the job is the custom configuration name and the
                    // job list stays empty.
                    var JOBNOs = new List<string>();
                    var JOBNO = "_";
                    if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        JOBNOs = prjSpecDB_SReport.ReturnAllJobNos();
                        JOBNO = prjSpecDB_SReport.PRJ_NAME;
                    }
                    else
                    {
                        JOBNO = config_SReport.CUSTOMCONFIG;
                    }
                    var ISOSource_LStrings = new List<string>();
                    // The first appended file that has an ISO source supplies its source strings
                    // to the dialog. The list stays empty when no such file exists or its strings
                    // are null.
                    var sPDF3d1st = sPDFsToAppend.Where(r => r.IsWithISOSource).FirstOrDefault();
                    if (sPDF3d1st != null && sPDF3d1st.ISOSource_LStrings != null)
                        ISOSource_LStrings = sPDF3d1st.ISOSource_LStrings.ToList();
                    // The dialog is seeded from config_SReport. The IDF or PCF variants of the
                    // fluid, serial and area settings are chosen by sOURCE_TYPE.
                    var frmLINEIDx = new FrmLINEID(MyPrograms.S_Report, "PDF", sOURCE_TYPE, ISOSource_LStrings)
                    { 
                        JOBNOs = JOBNOs, 
                        JOBNO = JOBNO,
                        OPT_IDF_LINEID = config_SReport.OPT_IDF_LINEID,
                        OPT_PCF_LINEID = config_SReport.OPT_PCF_LINEID,
                        ATT_PCF_LINEID = config_SReport.ATT_PCF_LINEID,  LINE_ID_SPLIT = config_SReport.LINE_ID_SPLIT, LINE_ID_START = config_SReport.LINE_ID_START, LINE_ID_LENGTH = config_SReport.LINE_ID_LENGTH, LINE_ID_LENGTH2 = config_SReport.LINE_ID_LENGTH2,
                        LINE_ID_DELIMITER = config_SReport.LINE_ID_DELIMITER,
                        LINE_ID_FLUID = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_FLUID_IDF : config_SReport.LINE_ID_FLUID_PCF,
                        LINE_ID_SERIAL = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_SERIAL_IDF : config_SReport.LINE_ID_SERIAL_PCF,
                        LINE_ID_AREA = sOURCE_TYPE == "IDF" ? config_SReport.LINE_ID_AREA_IDF : config_SReport.LINE_ID_AREA_PCF,
                        CMBLINE_ID_ORDER = config_SReport.CMBLINE_ID_ORDER,
                        CHK_IDF_AREA = config_SReport.CHKAREAUSED,
                        CHK_PCF_AREA = config_SReport.CHKAREAUSED,
                        CHK_IDF_PIPESPEC = config_SReport.CHKPIPESPECUSED,
                        CHK_PCF_PIPESPEC = config_SReport.CHKPIPESPECUSED,
                        REF_FILES_TBLs = rEF_FILES_TBLs
                    };
                    frmLINEIDx.ShowDialog();
                    // Settings are copied back before Result is checked, so changes made in the
                    // dialog are kept in config even when it is cancelled.
                    config_SReport.OPT_IDF_LINEID = frmLINEIDx.OPT_IDF_LINEID;
                    config_SReport.OPT_PCF_LINEID = frmLINEIDx.OPT_PCF_LINEID;
                    config_SReport.ATT_PCF_LINEID = frmLINEIDx.ATT_PCF_LINEID;                    
                    config_SReport.LINE_ID_DELIMITER = frmLINEIDx.LINE_ID_DELIMITER;
                    // Any source type other than "IDF" writes to the PCF settings.
                    if (sOURCE_TYPE == "IDF")
                    {
                        config_SReport.LINE_ID_FLUID_IDF = frmLINEIDx.LINE_ID_FLUID;
                        config_SReport.LINE_ID_SERIAL_IDF = frmLINEIDx.LINE_ID_SERIAL;
                        config_SReport.LINE_ID_AREA_IDF = frmLINEIDx.LINE_ID_AREA;
                    }
                    else
                    {
                        config_SReport.LINE_ID_FLUID_PCF = frmLINEIDx.LINE_ID_FLUID;
                        config_SReport.LINE_ID_SERIAL_PCF = frmLINEIDx.LINE_ID_SERIAL;
                        config_SReport.LINE_ID_AREA_PCF = frmLINEIDx.LINE_ID_AREA;
                    }
                    config_SReport.LINE_ID_SPLIT = frmLINEIDx.LINE_ID_SPLIT;
                    config_SReport.LINE_ID_START = frmLINEIDx.LINE_ID_START;
                    config_SReport.LINE_ID_LENGTH = frmLINEIDx.LINE_ID_LENGTH;
                    config_SReport.LINE_ID_LENGTH2 = frmLINEIDx.LINE_ID_LENGTH2;
                    config_SReport.CMBLINE_ID_ORDER = frmLINEIDx.CMBLINE_ID_ORDER;
                    // A false Result stops the append entirely: no file is added, although config
                    // was already updated above.
                    if (frmLINEIDx.Result == false)
                    {
                        ShowSkippedsPDFsWarnings();
                        return;
                    }
                    var IsReviewRequired = frmLINEIDx.IsReviewRequired;
                    frmLINEIDx = null;
                    if (IsReviewRequired)
                    {
                        // The review form reads its inputs from static members, so they must be
                        // set before the form is constructed.
                        FrmLINEIDReview.rEF_FILES_TBLs = rEF_FILES_TBLs;
                        FrmLINEIDReview.IsUseAreaAsKey = config_SReport.CHKAREAUSED.ToBool();
                        FrmLINEIDReview.IsUsePipeSpecAsKey = config_SReport.CHKPIPESPECUSED.ToBool();
                        var frmLINEIDxReview = new FrmLINEIDReview();
                        frmLINEIDxReview.ShowDialog();
                        if (frmLINEIDxReview.Result == false)
                        {
                            ShowSkippedsPDFsWarnings();
                            return;
                        }
                        frmLINEIDxReview = null;
                    }
                    // For files without an ISO source, LINE_NO5 is rebuilt from the AREA, LINENO
                    // and PIPESPEC now held in each row. The file comes from the row's own
                    // reference, or else is looked up by path in sPDFs.
                    foreach (REF_FILES_TBL rEF_FILES_TBL in rEF_FILES_TBLs)
                    {
                        var sPDF = rEF_FILES_TBL.sPDF as SPDF ?? sPDFs.FirstOrDefault(r => r.Path_sPDF == rEF_FILES_TBL.FILE_PATH);
                        if (sPDF != null && !sPDF.IsWithISOSource)
                        {
                            sPDF.LINE_NO5 = SPDF.GetLINENO5(rEF_FILES_TBL.AREA, rEF_FILES_TBL.LINENO, rEF_FILES_TBL.PIPESPEC, "N/A");
                        }
                    }
                    // For files with an ISO source, the line parts are extracted from the ISO text
                    // using the settings just saved. Defaults "_", "-_-" and "_" remain if the
                    // extraction leaves them unset. For example, area A1, number L-100 and spec B1
                    // give "A1-L-100-B1-N/A".
                    foreach (var sPDF in sPDFsToAppend.Where(r => r.IsWithISOSource))
                    {
                        string LINE_AREA = "_";
                        string LINE_NO = "-_-";
                        string LINE_PIPESPEC = "_";
                        if (sPDF.ISOTYPE == "IDF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_IDF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, rEF_FILES_TBLs, config_SReport.OPT_IDF_LINEID,
                            config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_IDF,
                            config_SReport.LINE_ID_SERIAL_IDF, config_SReport.LINE_ID_AREA_IDF, config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER,
                            config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2, ref LINE_AREA, ref LINE_NO, ref LINE_PIPESPEC);
                        }
                        else if (sPDF.ISOTYPE == "PCF")
                        {
                            SPDF.ReturnLineClassnNumberfrom_PCF(sPDF.ISOSource_LStrings.ToList(), sPDF.Name_sPDF, rEF_FILES_TBLs, config_SReport.OPT_PCF_LINEID, config_SReport.ATT_PCF_LINEID,
                            config_SReport.CHKAREAUSED.ToBool(), config_SReport.LINE_ID_DELIMITER, config_SReport.LINE_ID_FLUID_PCF,
                            config_SReport.LINE_ID_SERIAL_PCF, config_SReport.LINE_ID_AREA_PCF, config_SReport.LINE_ID_SPLIT, config_SReport.CMBLINE_ID_ORDER,
                            config_SReport.LINE_ID_START, config_SReport.LINE_ID_LENGTH, config_SReport.LINE_ID_LENGTH2, config_SReport.COMP_PCF_AREA, config_SReport.COMP_PCF_FLUID,
                            config_SReport.COMP_PCF_LINE, ref LINE_AREA, ref LINE_NO, ref LINE_PIPESPEC);
                        }
                        else
                        {
                            // An ISO type that is neither IDF nor PCF leaves that file's LINE_NO5
                            // unchanged.
                            continue;
                        }
                        sPDF.LINE_NO5 = LINE_AREA + "-" + LINE_NO + "-" + LINE_PIPESPEC + "-" + "N/A";
                    }
                }
            }
            else if (config_SReport.ISPRJSPECDB.ToBool())
            {
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                if (prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    msg = "Do you want to update Design Data of all th appended sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";
                    MessageBoxResult Result2 = MessageBox.Show(msg, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result2 == MessageBoxResult.Yes)
                    {
                        // The spec tables must be filled before UpdateDesignData reads them. The
                        // project name is copied to the report and to every appended file.
                        prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        foreach (SPDF sPDFNow in sPDFsToAppend)
                        {
                            sPDFNow.PRJ_NAME = sReport.PRJ_NAME;
                            sPDFNow.UpdateDesignData(prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, prjSpecDB_SReport.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs, prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool(), true);
                        }
                    }
                }
                else
                {
                    // An empty path and an invalid path get different texts. In both cases the
                    // sPDF values are reset and nothing is appended.
                    if (config_SReport.PRJSPEC_MDB_PATH == "")
                    {
                        msg = "Project Spec DB is to be selected through option.";
                        msg += "\r\n" + "(Main Menu >> Tools >> Options).";
                        msg += "\r\n" + "Or disable Prject Spec DB if you don't want to use it.";
                    }
                    else
                    {
                        msg = "Selected Project Spec DB is NOT valid.";
                        msg += "Project Spec DB is to be selected through option.";
                        msg += "\r\n" + "(Main Menu >> Tools >> Options).";
                        msg += "\r\n" + "Or disable Prject Spec DB if you don't want to use it.";
                    }
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ResetsPDFValues();
                    ShowSkippedsPDFsWarnings();
                    return;
                }
            }
            //************************************************************************************        
            sPDFs.AddRange(sPDFsToAppend);
            // Only at this point, after every check has passed, do the appended files become part
            // of sPDFs and the reference table, each with its file ID, path and sPDF object.
            foreach (SPDF sPDFxx in sPDFsToAppend)
            {
                sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = sPDFxx.FILE_ID, FILE_PATH = sPDFxx.Path_sPDF, sPDF = sPDFxx });
            }

            //************************************************************************************        
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();

            // The drawing folder watcher is restarted only when the folder is configured and
            // exists.
            if (config_SReport.DFOLDER_DWG != "" && Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
            }

            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();

            // The sPDF watcher follows the folder of the first entry in sPDFs, which is an earlier
            // loaded file, not one of those just appended.
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));

            //************************************************************************************        
            var FilesNotPassed = new List<SPDF>();
            foreach (SPDF sPDFNow in sPDFsToAppend)
            {
                if (sPDFNow.IsWithISOSource)
                {
                    // Each file with an ISO source gets a new SGenM built from its north direction
                    // and line data, which is then processed. If the pipe spec SGenM finds differs
                    // from LINE_CLASS, LINE_NO5 is rebuilt with the NPS and the file is flagged
                    // IsTobeUpdated.
                    sPDFNow.sGenM = new SGenM(sPDFNow.NorthDir) { ISOSource = sPDFNow.ISOSource, ISOTYPE = sPDFNow.ISOTYPE, LINE_AREA = sPDFNow.LINE_AREA, LINE_NO = sPDFNow.LINE_NO, FILE_ID = sPDFNow.FILE_ID };
                    sPDFNow.sGenM.Process(sPDFNow.ORIREST, sPDFNow.FILE_ID);
                    if (sPDFNow.LINE_CLASS != sPDFNow.sGenM.LINE_PIPESPEC)
                    {
                        sPDFNow.LINE_NO5 = SPDF.GetLINENO5(sPDFNow.LINE_AREA, sPDFNow.LINE_NO, sPDFNow.sGenM.LINE_PIPESPEC, sPDFNow.LINE_NPS);
                        sPDFNow.IsTobeUpdated = true;
                    }
                }

                // Each appended file gets a fresh SReport that processes the text stored under its
                // PDF2 attribute.
                sPDFNow.sReport = new SReport(sPDFNow.NorthDir);
                string pDF2lSTRs = "";
                sPDFNow.GetAttribute(SPDF.KeyValues.PDF2.ToString(), ref pDF2lSTRs);

                var IsPassed = false;
                sPDFNow.sReport.Process(pDF2lSTRs, sPDFNow.Name_sPDF2, sPDFNow.FILE_ID, ref IsPassed, false);
                // A file that fails is downgraded and listed, but it stays in sPDFs because it was
                // added before this loop.
                if (IsPassed == false)
                {
                    sPDFNow.DownGrade();
                    FilesNotPassed.Add(sPDFNow);
                }
            }
            if (FilesNotPassed.Count > 0)
            {
                msg = "There are some sPDFs with errors as follows.";
                msg += "\r\n" + string.Join("\r\n", FilesNotPassed.Select(r => r.Name_sPDF2));
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            //************************************************************************************        
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);

            if (sPDFs.Count != 0)
            {
                // The folder of the first appended file is saved as the default sPDF folder in
                // config.
                config_SReport.DFOLDER_SPDF = Path.GetDirectoryName(sPDFsToAppend.First().Path_sPDF);
                Config_SReport.ConfigSave("DFOLDER_SPDF", config_SReport.DFOLDER_SPDF);
            }

            if (sPDFs.Count > 0)
            {
                // This counts files whose SGenM and SReport both already hold coordinates, which
                // the prompt describes as existing matches with C2 elements. Yes, or no prompt
                // when there are none, passes true to keep those matches; No passes false so they
                // are reset per 3D ISO.
                int EarlyMatchexists = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count() > 0 && r.sReport != null && r.sReport.CII_COOR_TBLs.Count() > 0).Count();
                var di = true;
                if (EarlyMatchexists > 0)
                {
                    msg = "Some sPDFs already match with C2 elements.";
                    msg += "\r\nClick 'Yes' to keep these matches.";
                    msg += "\r\nClick 'No' to reset these matches per 3D ISO.";
                    MessageBoxResult Result = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.No) di = false;
                }                
                UpdateSReportFILE_ID(di, true);
            }

            // When the plot view exists, the reference table is rebuilt from sPDFs in their
            // current order, holding file ID and path only.
            if (frmSReportPlotView != null)
            {
                sReport.REF_FILES_TBLs.Clear();
                foreach (SPDF sPDFNow in sPDFs)
                {
                    sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = sPDFNow.FILE_ID, FILE_PATH = sPDFNow.Path_sPDF }); 
                }
            }

            //************************************************************************************        
            mnuResetsPDFMatchingwithSReport.IsEnabled = true;
            mnuResetsPDFMatchingwithSReport.IsEnabled = true;
            // With at least one file now loaded, the commands that work on loaded sPDFs are
            // enabled on the main window and, when present, on the plot view.
            mnuCoordiatesShift.IsEnabled = true;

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

            // The save button is relabelled for upgrading sPDFs with C2 data, and tab index 2 is
            // selected.
            cmdSPDFSave.Content = "_Upgrade sPDFs w/ C2 Data";
            tcReport.SelectedIndex = 2;

            //************************************************************************************        
            lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
            frmSReportPlotView.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);

            // After the list is rebound, the name column is resized to fit the names now shown.
            AdjustColumnWidthforsPDFName();

            // The changes are shown once the lists and menus reflect the appended files.
            Show_Changes();

            // The plot view redraws through its own click handler, called with null arguments.
            if (frmSReportPlotView != null) frmSReportPlotView.chkViewSDisplay_Click(null, null);
        }

        #endregion
    }
}
