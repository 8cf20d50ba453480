using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
// import
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// Runs on the UI thread whenever the worker reports progress, and redraws the panel that
        /// matches the current isogenStatus. The watcher thread moves that status forward, so this
        /// method only reads it.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (isogenStatus == IsogenStatus.None || isogenStatus == IsogenStatus.C2PCF_CreationInProgress)
            {
                grC2PCFs.IsEnabled = true;
                // The upgrade button turns on only once the first matching PCF has been seen,
                // because OnChangedCore sets C2PCF_CreationInProgress at that point.
                if (isogenStatus == IsogenStatus.C2PCF_CreationInProgress) cmdUpgradeC2PCFs.IsEnabled = true;
                pbC2PCFs.IsIndeterminate = true;
                // Every ReportProgress call must pass a non-null user state, or ToString throws
                // here.
                txtC2PCFs.Text = e.UserState.ToString();
                lstC2PCFs.DisplayMemberPath = "File_Name";
                // ItemsSource is rebound on every report so the list picks up PCFs the watcher
                // added since the last one.
                lstC2PCFs.ItemsSource = C2PCFs.OrderBy(r => r.File_Name);
                // Selects the last entry in file-name order. On an empty list this is -1, which
                // clears the selection.
                lstC2PCFs.SelectedIndex = lstC2PCFs.Items.Count - 1;
                if (isogenStatus == IsogenStatus.None) lblStatus.Text = "Creat default C2 PCF files by using C2.";
                else lblStatus.Text = "Wait S-Report# to upgrade PCF files.";
            }
            else if (isogenStatus == IsogenStatus.C2PCF_Upgraded || isogenStatus == IsogenStatus.C2ISO_CreationInProgress)
            {
                grC2PCFs.IsEnabled = false;
                pbC2PCFs.IsIndeterminate = false;
                cmdUpgradeC2PCFs.IsEnabled = false;
                grC2ISOs.IsEnabled = true;
                pbC2ISOs.IsIndeterminate = true;
                // Like the PCF button, this one turns on only after the first ISO file has
                // arrived.
                if (isogenStatus == IsogenStatus.C2ISO_CreationInProgress) cmdUpgradeC2ISOs.IsEnabled = true;
                pbC2ISOs.Value = e.ProgressPercentage;
                txtC2ISOs.Text = e.UserState.ToString();
                lstC2ISOs.ItemsSource = C2ISOs.OrderBy(r => r.Path_ISO_Source).Select(r => Path.GetFileName(r.Path_ISO_Source)).ToList();
                lstC2ISOs.SelectedIndex = lstC2ISOs.Items.Count - 1;
                lblStatus.Text = "Wait CAESARII to create ISOs";
            }
            else if (isogenStatus == IsogenStatus.C2ISO_UpgradeInProgress)
            {
                cmdUpgradeC2ISOs.IsEnabled = false;
                pbC2ISOs.IsIndeterminate = false;
                // Zero shows an indeterminate bar. ReportProgress uses integer division, so zero
                // also covers early steps of large sets, e.g. 1 of 150 gives 100 / 150 = 0.
                if (e.ProgressPercentage == 0)
                {
                    pbC2ISOs.IsIndeterminate = true;
                }
                else
                {
                    pbC2ISOs.IsIndeterminate = false;
                    pbC2ISOs.Value = e.ProgressPercentage;
                }
                txtC2ISOs.Text = e.UserState.ToString();
                lstC2ISOs.ItemsSource = C2ISOs.OrderBy(r => r.Path_ISO_Source).Select(r => r.ISO_Upgrade_Status).ToList();
                // Scrolls to the last status, in source-path order, that contains "=". If no
                // status has one yet, the selection is left unchanged.
                var item = C2ISOs.Where(r => r.ISO_Upgrade_Status.Contains("=")).OrderBy(r => r.Path_ISO_Source).Select(r => r.ISO_Upgrade_Status).LastOrDefault();
                if (item != null)
                {
                    lstC2ISOs.SelectedItem = item;
                    lstC2ISOs.ScrollIntoView(lstC2ISOs.SelectedItem);
                }
                lblStatus.Text = "Wait S-Report# to upgrade ISOs";
            }
        }
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var msg = "";
            // The window closes before any of the prompts below, so each prompt calls Activate
            // first.
            Close();
            // The project spec DB is closed only when that option is on and the DB was opened.
            if (config_SReport.ISPRJSPECDB.ToBool())
            {
                if (prjSpecDB_SReport != null)
                {
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        prjSpecDB_SReport.CloseDB();
                    }
                }
            }
            if (e.Error != null)
            {
                Debug.WriteLine(string.Format("[FrmC2ISOs.DoWork] {0}", e.Error));
                // On error, every prompt is skipped, including temp-file deletion. The message
                // tells the user the files are still there.
                ShowMessage("C2 ISO generation stopped due to an unexpected error.\r\n\r\n" + e.Error.GetType().Name + ": " + e.Error.Message + "\r\n\r\nTemporary files created by CAESARII have NOT been deleted.", "Error", button: MessageBoxButton.OK, icon: MessageBoxImage.Error);
            }
            else if (!e.Cancelled && C2ISOs.Count > 0)
            {
                MessageBoxResult result;

                // Only the first ISO's target extension is checked. A null target gives an empty
                // extension, which skips the break checks.
                string ext = Path.GetExtension(C2ISOs[0].Path_ISO_Target ?? "").ToUpper();
                if (sReport.IsControlled_C2ISOBreak && (ext == ".DXF" || ext == ".PDF") && sPDFs.Count > 0)
                {
                    Activate();
                    if (ext == ".DXF")
                    {
                        result = ShowMessage("C2 ISOs has been created. \r\nDo you want to add ISOs(DXF) to each sPDF?", "Confirmation", button: MessageBoxButton.YesNo, icon: MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Highest C2ISO_ID first, i.e. the reverse of arrival order.
                            foreach (var item in C2ISOs.Where(r => r.Path_ISO_Source != "" && r.Path_ISO_Target != "").OrderByDescending(r => r.C2ISO_ID))
                            {
                                // Only the first FILE_ID of each ISO receives the drawing text.
                                if (item.FILE_IDs.Count > 0)
                                {
                                    // Latin-1 maps every byte to one char, so the DXF text
                                    // survives whatever bytes it holds.
                                    var c2iso_text = File.ReadAllText(item.Path_ISO_Target, Encoding.GetEncoding("iso-8859-1"));
                                    // First throws if no sPDF has that FILE_ID.
                                    sPDFs.First(r => r.FILE_ID == item.FILE_IDs[0]).C2ISOSource = c2iso_text;
                                }
                                else
                                {
                                    msg = "The ISO, " + item.ISO_NO + " could not be identified for sPDF.";
                                    ShowMessage(msg, "Warning", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                                }
                            }
                        }
                    }
                    var missingNames = new List<string>();
                    foreach (int sPDFID in this.wsPDFIDs)
                    {
                        var sPDF = sPDFs.FirstOrDefault(r => r.FILE_ID == sPDFID);
                        if (sPDF != null)
                        {
                            // Case-insensitive match of ISO number against sPDF name. An sPDF with
                            // no matching ISO counts as missing.
                            var C2ISO = C2ISOs.FirstOrDefault(r => r.ISO_NO.ToUpper() == sPDF.Name_sPDF2.ToUpper());
                            if (C2ISO is null)
                            {
                                missingNames.Add(sPDF.Name_sPDF2);
                            }
                        }
                    }
                    var c2ISONames = C2ISOs.Select(r => Path.GetFileNameWithoutExtension(r.ISO_NO).ToUpper());
                    if (missingNames.Count > 0)
                    {
                        msg = "C2 ISO(s) have not been created for Following sPDF(s).";
                        msg += "\r\n● " + string.Join("\r● ", missingNames);
                        msg += "\r\n\r\nRecommendations:";
                        msg += "\r\n● Select the sPDF(s) and create a C2 ISO individually.";
                        Activate();
                        ShowMessage(msg, "Warning", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                    }
                    // Expected count is planned minus missing. E.g. 10 planned with 2 missing
                    // expects 8: 9 ISOs means an extra break, and 7 means too few.
                    if (C2ISOs.Count > (c2ISOs_Planned - missingNames.Count))
                    {
                        // Extra breaks are reported only for generation case 6.
                        if (sReport.C2ISOGenCase == 6)
                        {
                            // sPDFs with more than 50 element rows are flagged as the likely cause
                            // of an extra break.
                            var maX_EL = 50;
                            // This query is deferred, so Count() and the name list below each run
                            // it again over CII_EL_TBLs.
                            var errISO1 = from r in this.sReport.CII_EL_TBLs
                                          where this.wsPDFIDs.Contains(r.EL_REF_FID)
                                          group r by r.EL_REF_FID into gr
                                          select new { EL_REF_FID = gr.Key, NUM_EL = gr.Count() } into r1
                                          where r1.NUM_EL > maX_EL
                                          orderby r1.NUM_EL descending
                                          select r1;
                            var maxELCount = 0;
                            foreach (var r1 in errISO1)
                            {
                                maxELCount = r1.NUM_EL;
                                var maxELSpool = sPDFs.First(r => r.FILE_ID == r1.EL_REF_FID).Name_sPDF2;
                            }
                            if (errISO1.Count() > 0)
                            {
                                msg = $"Following sPDF(s) have moere than {maX_EL} elements.\rUnexpected ISO break may have happened.";
                                msg += "\r" + string.Join("\r", sPDFs.Where(r => errISO1.Select(x => x.EL_REF_FID).ToList().Contains(r.FILE_ID)).Select(r => r.Name_sPDF2).OrderBy(r => r).ToList());
                                msg += "\r\rRecommendations:";
                                msg += "\r● Check the sPDF(s) one by one.";
                            }
                            else
                            {
                                msg = "Unexpected ISO break has happened.";
                                msg += "\r\rRecommendations:";
                                msg += "\r● Check which C2 ISO has the issue.";
                            }
                            msg += "\r● Remove reference model and non-crucial elements such as vent/drain if any.";
                            msg += "\r● Select the sPDF(s) and create a C2 ISO individually.";
                            Activate();
                            ShowMessage(msg, "Warning", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                        }
                    }
                    else if (C2ISOs.Count < (c2ISOs_Planned - missingNames.Count))
                    {
                        msg = "ISO break has not been implemented as expected.";
                        msg += "\rContact lead engineer or admin for S-Report.";
                        Activate();
                        ShowMessage(msg, "Warning", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                    }
                }

                // Under the Alberta license the prompt asks only about deletion. Otherwise,
                // answering yes also opens the ISO folder.
                if (MyLicense.Company == Companies.Alberta)
                {
                    msg = "Do you want to delete temporary " + (isPDFfromC2 ? "PDF" : "CAD") + " files created by CAESARII?";
                }
                else
                {
                    msg = "Do you want to delete temporary " + (isPDFfromC2 ? "PDF" : "CAD") + " files created by CAESARII?\r\nand open the working folder for the ISOs?";
                }
                Activate();
                result = ShowMessage(msg, "Confirmation", button: MessageBoxButton.YesNo, icon: MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (var item in C2ISOs)
                    {
                        // Only the source files CAESARII wrote are deleted. The upgraded targets
                        // stay, and a missing file raises no error.
                        File.Delete(item.Path_ISO_Source);
                    }
                    if (MyLicense.Company != Companies.Alberta || MyFunctions.IsMe())
                    {
                        Process.Start(Folder_ISOs);
                    }
                }
                // Merging is offered only for PDF output outside generation case 6.
                if (sReport.C2ISOGenCase != 6 && isPDFfromC2)
                {
                    msg = "Do you want to merge PDFs into one?";
                    Activate();
                    result = ShowMessage(msg, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = "PDF (*.Pdf)|*.Pdf";
                        saveFileDialog.DefaultExt = "pdf";
                        saveFileDialog.AddExtension = true;

                        string folderName = "";
                        if (initialDir != "") folderName = initialDir;
                        saveFileDialog.InitialDirectory = folderName.ReturnDefaultFolderifNotExists();
                        if (saveFileDialog.ShowDialog(GetMessageOwner()) == true)
                        {
                            string path_PDF = saveFileDialog.FileName;
                            // Remembers the chosen folder as the start folder for the next save
                            // dialog.
                            initialDir = System.IO.Path.GetDirectoryName(path_PDF);
                            if (MyFunctions.IsFileExistsAndInUsebyOther(path_PDF))
                            {
                                ShowMessage($"Close the file, {System.IO.Path.GetFileName(path_PDF)}.", "Infomration", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                                // Both this return and the cancelled dialog below also skip
                                // TableFill_REST_NOTE_TBL at the end.
                                return;
                            }
                            else SPDF.MergePDFsintoPDF(path_PDF, C2ISOs.Select(r => r.Path_ISO_Target).ToList());
                        }
                        else return;
                    }
                }
            }
            sReport.TableFill_REST_NOTE_TBL();
        }
        /// <summary>
        /// Puts a C2 template into the PCF folder as "&lt;job&gt;_C2ISO.C2" and copies its path to
        /// the clipboard. Returns false after showing an error when the template, folder or job
        /// name is missing, or when the copy fails.
        /// </summary>
        private bool CopyVirtualC2ToWorkingFolder()
        {
            // The template is chosen by IsMe and EL_PRITERO.IsExo first, then by north direction: "-Z"
            // gets the _Z file and anything else gets the _X file.
            var sourcePath = Path.Combine(TemplateFileDeployer.TargetFolder,
                (MyFunctions.IsMe() && !EL_PRITERO.IsExo ? "TEN PCF.C2" : sReport.NorthDir == "-Z" ? "TEN PCF_Z.C2" : "TEN PCF_X.C2"));
            if (!File.Exists(sourcePath))
            {
                // Templates are redeployed once, and the path is checked again before giving up.
                TemplateFileDeployer.DeployToMyDocuments();
                if (!File.Exists(sourcePath))
                {
                    ShowMessage("Virtual C2 template file was not found:\r\n" + sourcePath,
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(Folder_PCF) || !Directory.Exists(Folder_PCF))
            {
                ShowMessage("Working folder does not exist:\r\n" + Folder_PCF,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            string jobName = sReport.JOBNAME2;
            if (string.IsNullOrWhiteSpace(jobName))
            {
                ShowMessage("Job name is empty. Cannot create the virtual C2 file name.",
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Characters not allowed in file names become '_', e.g. "P:01" gives "P:01" → "P_01".
            foreach (var ch in Path.GetInvalidFileNameChars()) jobName = jobName.Replace(ch, '_');

            string destPath = Path.Combine(Folder_PCF, jobName + "_C2ISO.C2");
            // An existing file is kept as is. This returns true without a message or clipboard
            // update.
            if (File.Exists(destPath)) return true;

            try
            {
                File.Copy(sourcePath, destPath, true);
            }
            catch (Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException)
            {
                ShowMessage("Failed to copy the virtual C2 file.\r\nIt may be open in CAESAR II.\r\n\r\n" + ex.Message,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            bool clipOk = TrySetClipboardText(destPath);
            string resultMsg = "Virtual C2 file has been copied to the working folder:\r\n" + destPath;
            resultMsg += clipOk ? "\r\n\r\nThe file path has been copied to the clipboard." : "\r\n\r\nThe file path could not be copied to the clipboard.";
            ShowMessage(resultMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }

        // Clipboard shared between processes can be transiently locked.
        // Retry a few times before giving up, since failing to copy is non-fatal.
        private static bool TrySetClipboardText(string text, int retries = 5)
        {
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    Clipboard.SetText(text);
                    return true;
                }
                catch (COMException)
                {
                    // With the default 5 tries, the caller can block about 250 ms before false is
                    // returned.
                    Thread.Sleep(50);
                }
            }
            return false;
        }
        private void ReportProgress(object sender, ProgressReportModelforC2ISO e)
        {
            // Integer percent, e.g. 3 of 8 gives 37. C2ISOs must be non-empty or this divides by
            // zero.
            int progressPercentage = (e.CompletedC2ISO * 100) / C2ISOs.Count();
            this.bworker.ReportProgress(progressPercentage, e.CompletedC2ISO.ToString() + " of " + C2ISOs.Count().ToString() + " Upgraded.");
        }

        bool isImSiforPDFfromC2(ref string folderName, string fileName)
        {
            if (System.Windows.Forms.SystemInformation.UserName != "dev-user") return false;

            if (sReport.JOBNAME2 == "MY C2")
            {
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\0000-00-00 IDF\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "T79-P-005")
            {
                // In order to simulate an abnormal C2 ISO generation,
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\ClientA\2022-06-07 (PDF Update Err)\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "BOILER SEPERATE DRAIN #1")
            {
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\ClientA\2022-12-14 Program Down During C2 ISO Gen\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "ATC-441-9002001")
            {
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\ClientA\2024-04-30 C2 ISO Error\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "103(104,106)-HPF-22001")
            {
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\ClientA\2024-09-09 C2 ISO Error Sample\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "WHS-G1001")
            {
                folderName = @"D:\Users\dev-user\OneDrive\DevShare\28. Cii Maker\0. Maintenance\ClientB\2026-06-17 S-Report Error\C2ISO_PDF (조작용 PDF)";
            }
            if (!Directory.Exists(folderName)) return false;
            else if (fileName.StartsWith("_" + sReport.JOBNAME2)) return true;
            else return false;
        }
        private bool watch(string path)
        {
            // Any previous watcher is torn down first, so at most one watcher feeds the handlers.
            StopWatching();

            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                ShowMessage("The folder to watch does not exist:\r\n" + path,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            watcher = new FileSystemWatcher(path)
            {
                NotifyFilter = NotifyFilters.LastWrite,
                Filter = "*.*",
                IncludeSubdirectories = false,
                InternalBufferSize = 65536   // default 8192; ISO groups can log bursts of events
            };
            watcher.Changed += OnChanged;
            watcher.Created += OnChanged;
            watcher.Error += OnWatcherError;
            // Raising starts only after all handlers are attached.
            watcher.EnableRaisingEvents = true;
            return true;
        }

        private void StopWatching()
        {
            FileSystemWatcher toStop;
            lock (watcherLock)
            {
                // The field is swapped out under the lock, so a second or concurrent call sees
                // null and returns without disposing twice.
                toStop = watcher;
                watcher = null;
            }
            if (toStop == null) return;

            // Raising is turned off before unsubscribing, so no new callbacks start during
            // teardown.
            toStop.EnableRaisingEvents = false;
            toStop.Changed -= OnChanged;
            toStop.Created -= OnChanged;
            toStop.Error -= OnWatcherError;
            toStop.Dispose();
        }

        // Called from event handlers to ensure cleanup
        public void Dispose()
        {
            StopWatching();
        }
        /// <summary>
        /// Watcher events arrive on thread-pool threads. The lock makes handlers run one at a time,
        /// so list and timing updates do not interleave.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            lock (watcherLock)
            {
                try { OnChangedCore(source, e); }
                catch (Exception ex)
                {
                    // Never let an exception escape into the FileSystemWatcher thread
                    Debug.WriteLine("[FrmC2ISOs.OnChanged] " + e.FullPath + ": " + ex.Message);
                }
            }
        }

        private void OnChangedCore(object source, FileSystemEventArgs e)
        {
            if (isogenStatus == IsogenStatus.C2PCF_CreationInProgress || isogenStatus == IsogenStatus.None)
            {
                // A PCF counts only if its name contains the job name, ignoring case.
                if (Path.GetExtension(e.Name).ToUpper() == ".PCF" && Path.GetFileNameWithoutExtension(e.Name).ToUpper().Contains(sReport.JOBNAME2.ToUpper()))
                {
                    // The first PCF moves the state to in-progress and starts the timer.
                    if (C2PCFs.Count == 0)
                    {
                        isogenStatus = IsogenStatus.C2PCF_CreationInProgress;
                        C2PCFs.Add(new C2PCF(e.FullPath));
                        pcf_start = DateTime.Now;
                    }
                    else if (C2PCFs.Where(r => r.Path_PCF == e.FullPath).Count() == 0)
                    {
                        // If the last recorded PCF has since disappeared, it is replaced by the
                        // new one rather than kept.
                        if (!File.Exists(C2PCFs.Last().Path_PCF))
                        {
                            C2PCFs.Remove(C2PCFs.Last());
                        }
                        C2PCFs.Add(new C2PCF(e.FullPath));
                        // Average time per PCF since the first one, e.g. 6000 ms over 4 files
                        // gives 1500.
                        pcf_millisecond = ((DateTime.Now - pcf_start).TotalMilliseconds).ToInt32() / C2PCFs.Count;
                    }
                }
            }
            else if (isogenStatus == IsogenStatus.C2ISO_CreationInProgress || isogenStatus == IsogenStatus.C2PCF_Upgraded)
            {
                if (Path.GetExtension(e.Name).ToUpper() == ".DXF")
                {
                    string folderName = string.Empty;
                    if (isImSiforPDFfromC2(ref folderName, e.Name.ToUpper()))
                    {
                        if (sPDFs.Count > 0 && !sReport.IsControlled_C2ISOBreak)
                        {
                            folderName += @"\AUTOBREAK";
                        }
                        else if (sPDFs.Count == 0)
                        {
                            folderName += @"\AUTOBREAK2";
                        }
                        var fileName = Path.GetFileNameWithoutExtension(e.Name) + ".PDF";
                        if (fileName.StartsWith("_WHS-G1001"))
                        {
                            if (fileName == "_WHS-G1001_01_PASS_1.PDF") fileName = "_WHS-G1001_01.PDF";
                            else if (fileName == "_WHS-G1001_01_PASS_2.PDF") fileName = "_WHS-G1001_01A.PDF";
                            else if (fileName == "_WHS-G1001_01_PASS_3.PDF") fileName = "_WHS-G1001_01B.PDF";
                        }
                        try
                        {
                            File.Copy(Path.Combine(folderName, fileName), Path.Combine(Path.GetDirectoryName(e.FullPath), fileName), true);
                        }
                        catch { }
                    }
                    else
                    {
                        // The first ISO moves the state to in-progress. Activate is sent to the
                        // dispatcher because this runs off the UI thread.
                        if (C2ISOs.Count == 0)
                        {
                            isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
                            // The ID is the count before adding, so IDs run 0, 1, 2… in arrival
                            // order.
                            C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count});
                            iso_start = DateTime.Now;
                            this.Dispatcher.InvokeAsync(() => {
                                this.Activate();
                            });
                        }
                        else if (C2ISOs.Where(r => r.Path_ISO_Source == e.FullPath).Count() == 0)
                        {
                            C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count});
                            // iso_millisecond keeps the longest gap between consecutive new ISOs,
                            // e.g. gaps 1200, 3400 and 900 leave 3400.
                            if (((DateTime.Now - iso_start).TotalMilliseconds).ToInt32() > iso_millisecond)
                            {
                                iso_millisecond = ((DateTime.Now - iso_start).TotalMilliseconds).ToInt32();
                            }
                            iso_start = DateTime.Now;
                        }
                        // isPDFfromC2 follows the type of the latest ISO event: DXF clears it and
                        // PDF sets it.
                        isPDFfromC2 = false;
                    }
                }
                else if (Path.GetExtension(e.Name).ToUpper() == ".PDF")
                {
                    if (C2ISOs.Count == 0)
                    {
                        isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
                        C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count });
                        iso_start = DateTime.Now;
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            this.Activate();
                        });
                    }
                    else if (C2ISOs.Where(r => r.Path_ISO_Source == e.FullPath).Count() == 0)
                    {
                        C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count });
                        if ((DateTime.Now - iso_start).TotalMilliseconds.ToInt32() > iso_millisecond)
                        {
                            iso_millisecond = (DateTime.Now - iso_start).TotalMilliseconds.ToInt32();
                        }
                        iso_start = DateTime.Now;
                    }
                    isPDFfromC2 = true;
                }
                else if (Path.GetExtension(e.Name).ToUpper() == ".DWG")
                {
                    // The flag is set 2 s later on a thread-pool continuation, outside
                    // watcherLock.
                    Task.Delay(2000).ContinueWith(_ => { isDWGCreated = true; });
                }
            }
        }

        private void OnWatcherError(object sender, ErrorEventArgs e)
        {
            // Watcher errors, including buffer overflows, are only logged. Events lost that way
            // are not recovered.
            Debug.WriteLine("[FrmC2ISOs.Watcher] " + e.GetException().Message);
        }

        private void CmdStopC2ISOs_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CmdUpgradeC2PCFs_Click(object sender, RoutedEventArgs e)
        {
            // Watching stops before the status moves on, so no more files are added once the
            // upgrade state is set.
            Dispose();
            isogenStatus = IsogenStatus.C2PCF_Created;
        }

        private void CmdUpgradeC2ISOs_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            isogenStatus = IsogenStatus.C2ISO_Created;
        }

    }
}
