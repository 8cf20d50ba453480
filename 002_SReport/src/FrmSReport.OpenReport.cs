/*
 * Opens a C2 report (an ASCII .out file or an Excel .xlsx workbook), turns it into a list of text
 * lines and hands those lines to proceedC2Report. That method resets sReport, fills its tables and
 * checks for a load case description, then starts the background worker with the same lines.
 * C2SpreadsheetReport is shared state between the two: it is null for ASCII input and holds the
 * open workbook for Excel input. proceedC2Report picks its validation path from that field, so the
 * field must be set before the call. Tab_Changed separately offers to refresh the changes list
 * after sPDFs were updated.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Dispatches on the Name of the TabItem that raised the event.
        /// </summary>
        private void Tab_Changed(object sender, RoutedEventArgs e)
        {
            string tab = (sender as System.Windows.Controls.TabItem).Name;
            switch (tab)
            {
                case "tbChanges":
                    // The flag is cleared only when the user answers Yes, so declining keeps the
                    // prompt for the next visit to the tab.
                    if (IssPDFChanged)
                    {
                        var r = System.Windows.MessageBox.Show("sPDF(s) have been updated." +
                                                                   "\r\nDo you want to update the list of layout/support changes by S-Report#?",
                                                                   "Question",
                                                                   MessageBoxButton.YesNo,
                                                                   MessageBoxImage.Question);
                        if (r==MessageBoxResult.Yes)
                        {
                            Show_Changes();
                            IssPDFChanged = false;
                        }
                    }
                    break;
                case "tbElements":
                    // The wait cursor override remains until Mouse.OverrideCursor is reset again.
                    Mouse.OverrideCursor = Cursors.Wait; 
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns false for the Forged, Expired and NotLicenseFile statuses, after a warning and
        /// the modal license form. Any other status counts as valid. FileName is passed by ref, so
        /// the path the check ends up with is written back to the config on success.
        /// </summary>
        private bool checkLicense()
        {
            string FileName = config_SReport.LICENSE_PATH;
            switch (License_SReport.CheckPGMStatus_Velvania1393694(RalleTro.Tools.SReport.ThisVer, ref FileName))
            {
                case LicenseStatuses.Forged:
                    System.Windows.MessageBox.Show("Sorry, The license file was expired before. Not vaild any more.\r\nTry different license file.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    frmLicense_SReport.ShowLicenseInformOnForm();
                    frmLicense_SReport.ShowDialog();
                    return false;
                case LicenseStatuses.Expired:
                    System.Windows.MessageBox.Show("Sorry, The license file has been expired.\r\nTry different license file.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    frmLicense_SReport.ShowLicenseInformOnForm();
                    frmLicense_SReport.ShowDialog();
                    return false;
                case LicenseStatuses.NotLicenseFile:
                    System.Windows.MessageBox.Show("Please designate license file location.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    frmLicense_SReport.ShowLicenseInformOnForm();
                    frmLicense_SReport.ShowDialog();
                    return false;
                default:
                    config_SReport.LICENSE_PATH = FileName;
                    return true;
            }
        }
        /// <summary>
        /// Expects C2SpreadsheetReport to be null for ASCII input and to hold the open workbook for
        /// Excel input, because the validation branch below depends on it.
        /// </summary>
        private void proceedC2Report(string c2ReportPath, List<string> lstrings)
        {
            // JOBNAME is compared with the upper-cased file name without extension; for example,
            // opening C:\jobs\pump1.out compares against PUMP1. A different job clears the sPDF
            // list, the reference tables, the preview and the change options. The same job keeps
            // the loaded sPDFs.
            if (sReport.JOBNAME != Path.GetFileNameWithoutExtension(c2ReportPath).ToUpper())
            {
                sPDFs.Clear();
                sReport.REF_FILES_TBLs.Clear();
                lstsPDFs.ItemsSource = sPDFs;
                imgPDF.Source = null;

                chkLayoutChanged.IsEnabled = false;
                chkSupportChanged.IsEnabled = false;
                mnuAppendsPDFs.IsEnabled = false;
            }
            // The reset comes after the comparison above, which still needs the previous JOBNAME.
            sReport.Reset();
            sReport.ReportFileFullPath = c2ReportPath;
            // The file's last write time is stored as the report date and also copied to the
            // static input echo date.
            sReport.FDate = File.GetLastWriteTime(c2ReportPath);
            RalleTro.Tools.SReport.Date_C2Input_Echo = sReport.FDate;
            // The report's folder becomes the output folder, which is the initial directory of the
            // next open dialog.
            config_SReport.DFOLDER_OUT = Path.GetDirectoryName(sReport.ReportFileFullPath);

            string errMsg = "";
            sReport.TableFill_Ready_CAESARII(lstrings, ref errMsg);
            if (C2SpreadsheetReport == null)
            {
                // The ASCII path needs at least one category with CodeNO 21, which the message
                // treats as the TOC. Without it the method returns before the worker starts.
                int cNo = sReport.CAESARIICates.Where(r => r.CodeNO == 21).Count();
                if (cNo == 0)
                {
                    string msg0 = $"Please include TOC (Table of Contents) in the C2 ASCII Report.";
                    msg0 += "\r\nIt is required for load case description.";
                    System.Windows.MessageBox.Show(msg0, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    lblStatus.Content = "Try again after re-creating C2 ASCII report.";
                    return;
                }

                string errMsgF = "";
                // TOC tables are filled only on the ASCII path; any error text aborts before the
                // worker starts.
                sReport.TableFill_C2_TOC_TBLs(lstrings, ref errMsgF);
                if (errMsgF != "")
                {
                    MessageBox.Show(errMsgF, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    lblStatus.Content = "Try again after re-creating C2 ASCII report.";
                    return;
                }
            }
            else
            {
                // The Excel path replaces the TOC checks with a check for a Load Case Report in
                // the workbook.
                if(RalleTro.Tools.C2ExcelReport.IsLoadCaseReport(C2SpreadsheetReport.WorkbookPart) == false)
                {
                    string msg0 = $"Please include [Load Case Report] in the C2 Excel Report.";
                    msg0 += "\r\nIt is required for load case description.";
                    MessageBox.Show(msg0, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    lblStatus.Content = "Try again after re-creating C2 Excel report.";
                    return;
                }
            }
            // Reached only when validation passed. The title and displacement show limits are
            // updated right after starting the worker, without waiting for it to finish.
            bworker.RunWorkerAsync(lstrings);
            UpdateTitle();
            DISPLACEMENTS_TBL.UpdateShowLimits(config_SReport.SHOWLIMIT_AXIALDISPLACEMENT,
                                               config_SReport.SHOWLIMIT_LATERALDISPLACEMENT,
                                               config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT,
                                               EL_PRITERO.UNIT_L);
        }
        /// <summary>
        /// Runs the license check, then the unsaved sPDF check, then the file dialog; either check
        /// failing ends the click with nothing changed.
        /// </summary>
        private void MnuOpenReport_Click(object sender, RoutedEventArgs e)
        {
            #region Check License
            if (checkLicense() == false) return;
            #endregion
            #region Check if any unsaved PDF(s) prior to Running
            if (IsContiueAfterCheckifUnSavedsPDFs() == false) return;
            #endregion
            #region Open C2 Report
            var dlg = new OpenFileDialog();
            dlg.Filter = "C2 ASCII Report (*.out)|*.out|C2 Excel Report (*.xlsx)|*.xlsx";
            dlg.InitialDirectory = config_SReport.DFOLDER_OUT.ReturnDefaultFolderifNotExists();
            if (dlg.ShowDialog() == true)
            {
                // When an upgrade task with sPDFs is already open, the user must press OK to reset
                // it. Cancel leaves the current task untouched.
                if (SReportRunMode == SReportRunModes.UpgradeWithC2Report && sPDFs.Count() >0)
                {
                    string msgA = "Do you want to start a new task as [Upgrade] Mode?";
                    msgA += "\r\nThen, current sPDFs will be closed.";
                    var dr = MessageBox.Show(msgA, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (dr != MessageBoxResult.OK)
                    {
                        return;
                    }
                    ResetforNewTask();
                }

                List<string> lstrings = new List<string>();
                // Cleared here so that ASCII input reaches proceedC2Report with a null workbook.
                C2SpreadsheetReport = null;

                // The extension is compared upper-cased, so .xlsx and .XLSX are treated alike.
                if (Path.GetExtension(dlg.FileName).ToUpper() == ".XLSX")
                {
                    List<Sheet> sheets = new List<Sheet>();
                    // Opened read-only and kept in the field, because proceedC2Report reads its
                    // WorkbookPart later.
                    C2SpreadsheetReport = SpreadsheetDocument.Open(dlg.FileName, false);
                    WorkbookPart wbP = C2SpreadsheetReport.WorkbookPart;
                    // IsC2ExcelReport fills sheets, which the else branch uses to name the missing
                    // sheets.
                    if (RalleTro.Tools.C2ExcelReport.IsC2ExcelReport(wbP, sheets))
                    {
                        // IE
                        string strsheetId = wbP.Workbook.Descendants<Sheet>()
                                                    .FirstOrDefault(s => s.Name.Equals("Input Echo"))?.Id;
                        // Input Echo lines come first. Hanger Table and Load Case Report lines are
                        // appended only when their sheet id is found.
                        Worksheet wset = ((WorksheetPart)wbP.GetPartById(strsheetId)).Worksheet;
                        lstrings.AddRange(RalleTro.Tools.C2ExcelReport.ReturnStrings(wbP, wset));
                        // HT
                        strsheetId = wbP.Workbook.Descendants<Sheet>()
                                                    .FirstOrDefault(s => s.Name.Equals("Hanger Table"))?.Id;
                        if (strsheetId != null)
                        {
                            wset = ((WorksheetPart)wbP.GetPartById(strsheetId)).Worksheet;
                            lstrings.AddRange(RalleTro.Tools.C2ExcelReport.ReturnStrings(wbP, wset));
                        }
                        // LCR
                        strsheetId = wbP.Workbook.Descendants<Sheet>()
                                                    .FirstOrDefault(s => s.Name.Equals("Load Case Report"))?.Id;
                        if (strsheetId != null)
                        {
                            wset = ((WorksheetPart)wbP.GetPartById(strsheetId)).Worksheet;
                            List<string> strLCRto = RalleTro.Tools.C2ExcelReport.ReturnStrings(wbP, wset);
                            lstrings.AddRange(strLCRto);
                            // Static cases are lines starting with "CASE " that contain HYD, SUS,
                            // EXP, OCC or OPE.
                            var so = strLCRto.Where(r => r.StartsWith("CASE ") &&
                                                        (r.Contains("HYD") ||
                                                         r.Contains("SUS") ||
                                                         r.Contains("EXP") ||
                                                         r.Contains("OCC") ||
                                                         r.Contains("OPE")));
                            // Each static case line is added again below a listing heading with
                            // the "CASE " prefix removed; for example, "CASE 1 (HYD) WW+HP"
                            // becomes "1 (HYD) WW+HP".
                            if (so.Count() > 0)     // Number of Static Cases
                            {
                                lstrings.Add("LISTING OF STATIC LOAD CASES FOR THIS ANALYSIS");
                                lstrings.AddRange(so.Select(r => r.Replace("CASE ", "")));
                            }
                        }
                    }
                    else
                    {
                        string msgA = $"Selected file, [{Path.GetFileName(dlg.FileName)}] is not C2 Excel report.";
                        msgA += "\r\n Following sheets are missing.";
                        // Only the sheets that are actually absent, among Input Echo and Restraint
                        // Summary Extended, are listed in the message.
                        if (sheets.Where(r => r.Name?.Value == "Input Echo").Count() == 0) msgA += "\r\nInput Echo";
                        if (sheets.Where(r => r.Name?.Value == "Restraint Summary Extended").Count() == 0) msgA += "\r\nRestraint Summary Extended";
                        // The rejected workbook is disposed and the field cleared before
                        // returning, so no invalid workbook stays open or is seen by later code.
                        C2SpreadsheetReport.Dispose();
                        C2SpreadsheetReport = null;
                        System.Windows.MessageBox.Show(msgA, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                else
                {
                    lstrings = File.ReadAllLines(dlg.FileName).ToList();
                }
                // Setting upgrade mode before processing means the next open asks for confirmation
                // whenever sPDFs are loaded.
                SReportRunMode = SReportRunModes.UpgradeWithC2Report;
                proceedC2Report(dlg.FileName, lstrings);
                mnuCreateSystemsPDF.IsEnabled = true;
                #region Close Review Forms
                // Hides the review form only when both the plot view and its review form exist.
                if (frmSReportPlotView != null && frmSReportPlotView.frmSReportReview != null) frmSReportPlotView.frmSReportReview.Hide();
                #endregion
            }
            #endregion
        }
    }
}
