/*
 * Opens a C2 report for the SReport window. The open-report menu handler checks the license and
 * unsaved sPDFs, then lets the user pick an ASCII .out or Excel .xlsx report and turns either one
 * into a list of text lines. For Excel input, chosen sheets are flattened to strings, and static
 * load cases from the Load Case Report sheet are added again under an ASCII-style heading.
 * proceedC2Report then resets the report state, parses the lines, confirms that load-case
 * descriptions are available and starts the background worker.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Win32;
using Point3D = System.Windows.Media.Media3D.Point3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Spreadsheet;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        #region Fields and Constectors
		/// <summary>
		/// Chooses its action by the sender tab's Name. On the changes tab the list is rebuilt only
		/// when sPDFs were flagged as changed and the user agrees. The flag is cleared only after
		/// that rebuild, so answering No leaves it set and the question comes back on the next
		/// visit.
		/// </summary>
		private void Tab_Changed (object sender, RoutedEventArgs e)
        {
            switch ((sender as TabItem).Name)
            {
                case "tbChanges":
                    if (IssPDFChanged)
                    {
                        var r = System.Windows.MessageBox.Show("sPDF(s) have been updated." +
                            "\r\nDo you want to update the list of layout/support changes by S-Report#?",
                            "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (r == MessageBoxResult.Yes)
                        {
                            Show_Changes();
                            IssPDFChanged = false;
                        }
                    }
                    break;
                case "tbElements":
                    // Mouse.OverrideCursor applies to the whole application, not only to this tab.
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the check yields L13, and only then writes the path back to
        /// config, since the check can change it through ref. Each of the three listed statuses
        /// shows its warning and then the license dialog. Any other non-L13 status returns false
        /// without a message.
        /// </summary>
        private bool checkLicense ()
        {
            LicenseStatuses licStatus;
            string lfilestr = config_SReport.LICENSE_PATH;
            licStatus = License_SReport.CheckPGMStatus_Alberta1393694(SReport.ThisVer, ref lfilestr);
                
            if (licStatus != LicenseStatuses.L13)
            {
                switch (licStatus)
                {
                    case LicenseStatuses.L20:
                        MessageBox.Show("Sorry, The license file was expired before. Not vaild any more." +
                            "\r\nTry different license file.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        frmLicense_SReport.ShowLicenseInformOnForm();
                        frmLicense_SReport.ShowDialog();
                        break;
                    case LicenseStatuses.L12:
                        MessageBox.Show("Sorry, The license file has been expired." +
                            "\r\nTry different license file.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        frmLicense_SReport.ShowLicenseInformOnForm();
                        frmLicense_SReport.ShowDialog();
                        break;
                    case LicenseStatuses.L14:
                        MessageBox.Show("Please designate license file location.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        frmLicense_SReport.ShowLicenseInformOnForm();
                        frmLicense_SReport.ShowDialog();
                        break;
                }
                return false;
            }
            else
            {
                config_SReport.LICENSE_PATH = lfilestr;
                return true;
            }
        }

        /// <summary>
        /// Expects C2SpreadsheetReport to be set for Excel input and null for ASCII input, because
        /// that decides which load-case check runs. When JOBNAME differs from the upper-cased file
        /// name without extension, sPDFs and reference tables are cleared. For example, reopening
        /// job1.out while JOBNAME is JOB1 keeps them.
        /// </summary>
        private void proceedC2Report(string c2ReportPath, List<string> lstrings)
		{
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
            // Reset runs on every open, after the conditional clear, so reopening the same job
            // keeps its sPDFs but still parses the report again.
            sReport.Reset();

			sReport.ReportFileFullPath = c2ReportPath;
			
            // The file's last write time goes both to this instance and to the static SReport
            // field for the input echo date.
            sReport.FDate = File.GetLastWriteTime(c2ReportPath);
            SReport.Date_C2Input_Echo = sReport.FDate;
			
			// The output folder follows the report's folder, so the next open dialog starts there.
			config_SReport.DFOLDER_OUT = Path.GetDirectoryName(sReport.ReportFileFullPath);
			string errMsg = "";
            sReport.TableFill_Ready_CAESARII(lstrings, ref errMsg);

            if (C2SpreadsheetReport == null)
            {
                // An ASCII report with no parsed category numbered 21 gets the TOC message and
                // returns before the worker starts.
                if (sReport.CAESARIICates.Where(r => r.CodeNO == 21).Count() == 0)
                {
                    string s1 = "Please include TOC (Table of Contents) in the C2 ASCII Report.";
                    s1 += "\r\nIt is required for load case description.";
                    MessageBox.Show(s1, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    lblStatus.Content = "Try again after re-creating C2 ASCII report.";
                    return;
                }
                string errMsg_TOC = "";
                sReport.TableFill_C2_TOC_TBLs(lstrings, ref errMsg_TOC);
                // Any non-empty error text from the TOC fill aborts the open.
                if (errMsg_TOC != "")
                {
                    MessageBox.Show(errMsg_TOC, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    lblStatus.Content = "Try again after re-creating C2 ASCII report.";
                    return;
                }
            }
            else // C2SpreadsheetReport != null
            {
                // Excel input relies on the Load Case Report sheet instead of the TOC category.
                if (!C2ExcelReport.IsLoadCaseReport(C2SpreadsheetReport.WorkbookPart))
                {
                    string str = "Please include [Load Case Report] in the C2 Excel Report.";
                    str += "\r\nIt is required for load case description.";
                    MessageBox.Show(str, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    lblStatus.Content = "Try again after re-creating C2 Excel report.";
                    return;
                }
            }

			// The worker gets the same line list. UpdateTitle and the limit refresh run right
			// after the worker starts, not after it finishes.
			bworker.RunWorkerAsync(lstrings);
			
			UpdateTitle();

			// Display limits for displacements are refreshed from config in the current length
			// unit.
			DISPLACEMENTS_TBL.UpdateShowLimits(config_SReport.SHOWLIMIT_AXIALDISPLACEMENT
				, config_SReport.SHOWLIMIT_LATERALDISPLACEMENT
				, config_SReport.SHOWLIMIT_LIFTOFFDISPLACEMENT
                , EL_PRITERO.UNIT_L);
        }
		#endregion

		#region Main Menu Events
		/// <summary>
		/// The license check and the unsaved-sPDF check both run before the file dialog, and either
		/// one failing ends the handler with nothing opened.
		/// </summary>
		private void MnuOpenReport_Click(object sender, RoutedEventArgs e)
        {
            if (!checkLicense()) return;

            if (!IsContiueAfterCheckifUnSavedsPDFs()) return;
			
			OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "C2 ASCII Report (*.out)|*.out|C2 Excel Report (*.xlsx)|*.xlsx";

            ofd.InitialDirectory = config_SReport.DFOLDER_OUT.ReturnDefaultFolderifNotExists();
            bool? result = ofd.ShowDialog();
            if (result == true)
            {
                // In upgrade mode with sPDFs open, the user must confirm the new task. Cancel
                // leaves all current state untouched.
                if (SReportRunMode == SReportRunModes.UpGradeMode && sPDFs.Count() > 0)
                {
                    var str = "Do you want to start a new task as [Upgrade] Mode?";
                    str += "\r\nThen, current sPDFs will be closed.";

                    MessageBoxResult res = MessageBox.Show(str, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (res != MessageBoxResult.OK) return;

                    ResetforNewTask();
                }
				List<string> lstrings = new List<string>();
				// Cleared before each open so that ASCII input sends proceedC2Report down the TOC
				// path.
				this.C2SpreadsheetReport = null;

				if (Path.GetExtension(ofd.FileName).ToUpper() == ".XLSX")
				{
					List<Sheet> cSheets = new List<Sheet>();
					// Opened read-only and kept in the field, because IsLoadCaseReport later reads
					// its WorkbookPart inside proceedC2Report.
					this.C2SpreadsheetReport = SpreadsheetDocument.Open(ofd.FileName, false);
					
					WorkbookPart workbookPart = C2SpreadsheetReport.WorkbookPart;
					if (C2ExcelReport.IsC2ExcelReport(workbookPart, cSheets))
					{
						// Lines are appended in this order: Input Echo, then Hanger Table if
						// present, then Load Case Report if present.
						string sId = workbookPart.Workbook.Descendants<Sheet>()?.FirstOrDefault(s => s.Name.Equals("Input Echo"))?.Id;
                        var workSheet = ((WorksheetPart)workbookPart.GetPartById(sId)).Worksheet;
                        lstrings.AddRange(C2ExcelReport.ReturnStrings(workbookPart, workSheet));

                        sId = workbookPart.Workbook.Descendants<Sheet>()?.FirstOrDefault(s => s.Name.Equals("Hanger Table"))?.Id;
						if (sId != null)
						{
							workSheet = ((WorksheetPart)workbookPart.GetPartById(sId)).Worksheet;
							lstrings.AddRange(C2ExcelReport.ReturnStrings(workbookPart, workSheet));
						}

						sId = workbookPart.Workbook.Descendants<Sheet>()?.FirstOrDefault(s => s.Name.Equals("Load Case Report"))?.Id;
                        if (sId != null)
						{
							workSheet = ((WorksheetPart)workbookPart.GetPartById(sId)).Worksheet;
							var sString = C2ExcelReport.ReturnStrings(workbookPart, workSheet);
							lstrings.AddRange(sString);
							
							// Lines starting with "CASE " that mention HYD, SUS, EXP, OCC or OPE
							// are appended again under the listing heading with "CASE " removed.
							// For example, "CASE 3 (SUS) W+P1" becomes "3 (SUS) W+P1".
							var caseReports = sString.Where(r => r.StartsWith("CASE ") && (r.Contains("HYD") || r.Contains("SUS") || r.Contains("EXP") || r.Contains("OCC") || r.Contains("OPE")));
							if (caseReports.Count() > 0)
							{
								lstrings.Add("LISTING OF STATIC LOAD CASES FOR THIS ANALYSIS");
								lstrings.AddRange(caseReports.Select(r => r.Replace("CASE ", "")));
							}
						}
					}
					else
					{
						var str = "Selected file, [" + Path.GetFileName(ofd.FileName) + "] is not C2 Excel report.";
						str += "\r\n Following sheets are missing.";
						// cSheets is filled by IsC2ExcelReport, and the message names only these
						// two sheets when they are absent from it.
						if (cSheets.Where(r => r.Name?.Value == "Input Echo").Count() == 0)
						{
							str += "\r\nInput Echo";
						}
						if (cSheets.Where(r => r.Name?.Value == "Restraint Summary Extended").Count() == 0)
						{
							str += "\r\nRestraint Summary Extended";
						}

						// The document is disposed and the field cleared, so a rejected workbook
						// is not left open or seen by later code.
						this.C2SpreadsheetReport.Dispose();
						this.C2SpreadsheetReport = null;
						MessageBox.Show(str, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}
				}
				else
				{
					// An ASCII report is read whole, one string per line.
					lstrings = File.ReadAllLines(ofd.FileName).ToList();
				}
				// The mode becomes NewMode before processing, even after an upgrade-mode task was
				// confirmed and reset.
				SReportRunMode = SReportRunModes.NewMode;
				proceedC2Report(ofd.FileName, lstrings);

				mnuCreateSystemsPDF.IsEnabled = true;
				// An existing review window is hidden, not closed, once a new report has been
				// opened.
				if (frmSReportPlotView != null && frmSReportPlotView.frmSReportReview != null) frmSReportPlotView.frmSReportReview.Hide();
            }
        }
        #endregion
    }
}
