/*
 * Drives the progress window for turning C2 PCF files into ISOs and upgrading them. A background
 * worker's progress reports are mapped onto the PCF and ISO panels according to the shared
 * isogenStatus, which the two upgrade buttons move forward. ReportProgress turns a count of
 * upgraded ISOs into a percentage and a message for the worker. When the run completes, the window
 * checks the ISO count against the plan. It then offers to delete the CAESARII temporary files and
 * to merge the PDFs, and refills the note table.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace S_Report
{
    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// BackgroundWorker raises this through the synchronization context it was started on, so
        /// the controls can be updated here; every branch calls e.UserState.ToString(), so each
        /// report must carry a non-null state.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // PCF stage: the upgrade button is enabled only once creation is in progress, not
            // while the status is still None.
            if (isogenStatus == IsogenStatus.C2PCF_CreationInProgress || isogenStatus == IsogenStatus.None)
            {
                grC2PCFs.IsEnabled = true;
                if (isogenStatus == IsogenStatus.C2PCF_CreationInProgress) cmdUpgradeC2PCFs.IsEnabled = true;

                pbC2PCFs.IsIndeterminate = true;
                txtC2PCFs.Text = e.UserState.ToString();

                lstC2PCFs.DisplayMemberPath = "File_Name";
                // Rebinding on each report re-sorts the list by file name.
                lstC2PCFs.ItemsSource = C2PCFs.OrderBy(r => r.File_Name);

                // Selecting the last item fires LstC2PCFs_SelectionChanged, which scrolls it into
                // view; with no items this sets -1 and clears the selection.
                lstC2PCFs.SelectedIndex = lstC2PCFs.Items.Count - 1;
                if (isogenStatus == IsogenStatus.None)
                {
                    lblStatus.Text = "Creat default C2 PCF files by using C2.";
                }
                else
                {
                    lblStatus.Text = "Wait S-Report# to upgrade PCF files.";
                }
            }
            else if (isogenStatus == IsogenStatus.C2PCF_Upgraded || isogenStatus == IsogenStatus.C2ISO_CreationInProgress)
            {
                grC2PCFs.IsEnabled = false;

                pbC2PCFs.IsIndeterminate = false;
                cmdUpgradeC2PCFs.IsEnabled = false;

                grC2ISOs.IsEnabled = true;
                pbC2ISOs.IsIndeterminate = true;

                if (isogenStatus == IsogenStatus.C2ISO_CreationInProgress) cmdUpgradeC2ISOs.IsEnabled = true;

                pbC2ISOs.Value = e.ProgressPercentage;
                txtC2ISOs.Text = e.UserState.ToString();

                // Shows only the file name of each source path, ordered by the full path.
                lstC2ISOs.ItemsSource = C2ISOs.OrderBy(r => r.Path_ISO_Source).Select(r => Path.GetFileName(r.Path_ISO_Source)).ToList();

                lstC2ISOs.SelectedIndex = lstC2ISOs.Items.Count - 1;

                lblStatus.Text = "Wait CAESARII to create ISOs";

            }
            else if (isogenStatus == IsogenStatus.C2ISO_UpgradeInProgress)
            {
                cmdUpgradeC2ISOs.IsEnabled = false;
                pbC2ISOs.IsIndeterminate = false;
                // ReportProgress sends 0 until the first ISO is upgraded, and the bar spins until
                // then.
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
                // During the upgrade the list shows each ISO's status text in source-path order.
                lstC2ISOs.ItemsSource = C2ISOs.OrderBy(r => r.Path_ISO_Source).Select(r => r.ISO_Upgrade_Status).ToList();
                // The last status containing '=' in source-path order is taken as the latest
                // finished entry; if none has one, the selection is left unchanged.
                string? lastISO_Upgrade_Status = C2ISOs.Where(r => r.ISO_Upgrade_Status.Contains("=")).OrderBy(r => r.Path_ISO_Source).Select(r => r.ISO_Upgrade_Status).LastOrDefault();
                if (lastISO_Upgrade_Status != null)
                {
                    lstC2ISOs.SelectedItem = lastISO_Upgrade_Status;
                    lstC2ISOs.ScrollIntoView(lstC2ISOs.SelectedItem);
                }
                lblStatus.Text = "Wait S-Report# to upgrade ISOs";

            }
        }

        /// <summary>
        /// Closes the window first, then runs the follow-up dialogs. Every path ends at the note
        /// table refill, except the two early returns in the merge step.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string msg = "";
            Close();

            // The project spec database is closed only when the config flag is set and the
            // database is open.
            if (config_SReport.ISPRJSPECDB.ToBool())
            {
                if (prjSpecDB_SReport != null && prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    prjSpecDB_SReport.CloseDB();
                }
            }

            // A run that threw shows its error and offers neither the deletion nor the merge.
            if (e.Error != null)
            {
                this.Activate();
                System.Windows.MessageBox.Show(e.Error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (!e.Cancelled)
            {
                // C2ISOs must hold at least one entry here, because the first entry's target
                // extension, compared case-insensitively, decides whether the break check runs.
                if (sReport.IsControlled_C2ISOBreak
                    && (Path.GetExtension(C2ISOs[0].Path_ISO_Target).ToUpper() == ".DXF" || Path.GetExtension(C2ISOs[0].Path_ISO_Target).ToUpper() == ".PDF")
                    && sPDFs.Count > 0)
                {
                    // Add ISO(DXF) to the each sPDF directly
                    this.Activate();
                    if (Path.GetExtension(C2ISOs[0].Path_ISO_Target).ToUpper() == ".DXF")
                    {
                        MessageBoxResult result = System.Windows.MessageBox.Show("C2 ISOs has been created. \r\nDo you want to add ISOs(DXF) to each sPDF?",
                            "Confrimation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            string text;

                            // Only ISOs with both paths set are used, highest ID first; First
                            // throws if no sPDF has the ISO's first FILE_ID.
                            foreach (C2ISO r1 in C2ISOs.Where(r => r.Path_ISO_Source != "" && r.Path_ISO_Target != "").OrderByDescending(r => r.C2ISO_ID))
                            {
                                if (r1.FILE_IDs.Count > 0)
                                {
                                    // ISO-8859-1 maps every byte to one character, so any DXF byte
                                    // content reads without failure.
                                    text = File.ReadAllText(r1.Path_ISO_Target, Encoding.GetEncoding("iso-8859-1"));

                                    sPDFs.Where(r => r.FILE_ID == r1.FILE_IDs[0]).First().C2ISOSource = text;
                                }
                                else
                                {
                                    // Each ISO without a FILE_ID gets its own warning box.
                                    msg = "The ISO, " + r1.ISO_NO + " could not be identified for sPDF.";
                                    System.Windows.MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }

                            }

                        }
                    }

                    // Collects the names of selected sPDFs that have no ISO whose ISO_NO matches
                    // the name, ignoring case; selected IDs absent from sPDFs are skipped.
                    List<string> s2 = new List<string>();

                    foreach (int sPDFID in wsPDFIDs)
                    {
                        SPDF? mPDF = sPDFs.FirstOrDefault(r => r.FILE_ID == sPDFID);
                        if (mPDF != null)
                        {
                            C2ISO? ISO = C2ISOs.FirstOrDefault(r => r.ISO_NO.ToUpper() == mPDF.Name_sPDF2.ToUpper());
                            if (ISO == null)
                            {
                                s2.Add(mPDF.Name_sPDF2);
                            }
                        }
                    }

                    if (s2.Count > 0)
                    {
                        msg = "C2 ISO(s) have not been created for Following sPDF(s).";
                        msg += "\r\n● " + string.Join("\r● ", s2);

                        msg += "\r\n\r\nRecommendations:";
                        msg += "\r\n● Select the sPDF(s) and create a C2 ISO individually.";

                        this.Activate();
                        System.Windows.MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }

                    // Expected count is the plan minus the missing ISOs. With 10 planned and 2
                    // missing, 9 ISOs means extra breaks and 7 means too few.
                    if (C2ISOs.Count > c2ISOs_Planned - s2.Count)
                    {
                        // The extra-break diagnosis is shown only for generation case 6.
                        if (sReport.C2ISOGenCase == 6)
                        {
                            int mAX_EL = 50;
                            // Counts elements per selected sPDF and keeps those above 50, largest
                            // first; an sPDF with exactly 50 is not listed. The query is deferred
                            // and runs again on each enumeration below.
                            var s = sReport.CII_EL_TBLs.Where(r => wsPDFIDs.Contains(r.EL_REF_FID))
                                .GroupBy(r => r.EL_REF_FID)
                                .Select(gr => new { EL_REF_FID = gr.Key, NUM_EL = gr.Count() })
                                .Where(r => r.NUM_EL > mAX_EL)
                                .OrderByDescending(r => r.NUM_EL);


                            int minMaxEL = 0;

                            // Because the order is descending, minMaxEL ends as the smallest count
                            // above the limit.
                            foreach (var mq in s)
                            {
                                minMaxEL = mq.NUM_EL;

                                string gName = sPDFs.First(r => r.FILE_ID == mq.EL_REF_FID).Name_sPDF2;
                            }

                            if (s.Count() > 0)
                            {
                                msg = string.Format("Following sPDF(s) have moere than {0} elements.\rUnexpected ISO break may have happened.", mAX_EL);
                                // The names of the over-limit sPDFs are listed alphabetically.
                                msg += "\r" + string.Join("\r", (from r in sPDFs where s.Select(x => x.EL_REF_FID).ToList().Contains(r.FILE_ID) select r.Name_sPDF2).ToList().OrderBy(r => r));
                                msg += "\r\rRecommendations:";
                                msg += "\r● Check the sPDF(s) one by one.";
                            }
                            else
                            {
                                msg = "Unexpected ISO break has happened.";
                                msg += "\r\rRecommendations:";
                                msg += "\r● Check which C2 ISO has the issue.";
                            }

                            // These two recommendations are appended to either message.
                            msg += "\r● Remove reference model and non-crucial elements such as vent/drain if any.";
                            msg += "\r● Select the sPDF(s) and create a C2 ISO individually.";
                            this.Activate();
                            System.Windows.MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    else if (C2ISOs.Count < c2ISOs_Planned - s2.Count)
                    {
                        msg = "ISO break has not been implemented as expected.";
                        msg += "\rContact lead engineer or admin for S-Report.";
                        this.Activate();
                        System.Windows.MessageBox.Show(msg, "Warning",
                                                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }

                // One licensed company gets a prompt that does not mention opening the working
                // folder.
                if (MyLicense.Company == Companies.BRILALOR)
                {
                    // isPDFfromC2 chooses whether the temporary files are called PDF or CAD.
                    msg = "Do you want to delete temporary " + (isPDFfromC2 ? "PDF" : "CAD") + " files created by CAESARII?";
                }
                else
                {
                    msg = "Do you want to delete temporary " + (isPDFfromC2 ? "PDF" : "CAD") + " files created by CAESARII?\r\nand open the working folder for the ISOs?";
                }

                this.Activate();

                MessageBoxResult result2 = System.Windows.MessageBox.Show(msg,
                      "Confrimation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result2 == MessageBoxResult.Yes)
                {
                    // Every source file is deleted; File.Delete does nothing when the file is
                    // already gone.
                    foreach (C2ISO r in C2ISOs)
                    {
                        File.Delete(r.Path_ISO_Source);
                    }

                    // The folder opens for every other company, and for that one only when IsMe
                    // returns true.
                    if (MyLicense.Company != Companies.BRILALOR || RalleTro.Tools.MyFunctions.IsMe())
                    {
                        Process.Start(Folder_ISOs);
                    }
                }

                // The merge is offered only outside case 6 and only when the ISOs came out of C2
                // as PDFs.
                if (sReport.C2ISOGenCase != 6)
                {
                    if (isPDFfromC2)
                    {
                        msg = "Do you want to merge PDFs into one?";
                        this.Activate();
                        result2 = System.Windows.MessageBox.Show(msg,
                              "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result2 == MessageBoxResult.Yes)
                        {
                            SaveFileDialog saveFileDialog = new()
                            {
                                Filter = "PDF (*.Pdf)|*.Pdf",
                                DefaultExt = "pdf",
                                AddExtension = true
                            };
                            // Starts from the folder of the last merge; when none is known,
                            // ReturnDefaultFolderifNotExists picks the folder.
                            string s = "";
                            if (initialDir != "") s = initialDir;
                            saveFileDialog.InitialDirectory = s.ReturnDefaultFolderifNotExists();
                            // ShowDialog returns a nullable bool, and null or false counts as
                            // cancel; the return then also skips the note table refill.
                            bool flag = !saveFileDialog.ShowDialog().GetValueOrDefault();
                            if (flag is true) return;
                            string text = saveFileDialog.FileName;

                            // Remembered so that the next merge dialog opens in the same folder.
                            initialDir = Path.GetDirectoryName(text);
                            // A target file held by another process stops the merge, and this
                            // return also skips the refill.
                            if (MyFunctions.IsFileExistsAndInUsebyOther(text))
                            {
                                System.Windows.MessageBox.Show(string.Format("Close the file, {0}.", Path.GetFileName(text)), "Infomration", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                            // The targets are merged in C2ISOs list order.
                            SPDF.MergePDFsintoPDF(text, C2ISOs.Select(r => r.Path_ISO_Target).ToList());
                        }
                    }
                }
            }

            // Called with false at the end of every path except the early returns above.
            sReport.TableFill_REST_NOTE_TBL(false);
        }

        /// <summary>
        /// Integer percentage: with 3 of 8 done, 300 / 8 gives 37, and the text reads "3 of 8
        /// Upgraded."; an empty C2ISOs would divide by zero.
        /// </summary>
        private void ReportProgress(object sender, ProgressReportModelforC2ISO e)
        {
            int progress = e.CompletedC2ISO * 100 / C2ISOs.Count();
            bworker.ReportProgress(progress, e.CompletedC2ISO.ToString() + " of " + C2ISOs.Count().ToString() + " Upgraded.");
        }

        /// <summary>
        /// Returns true only for one fixed Windows account, when the job's folder exists and the
        /// file name starts with an underscore plus the job name. folderName is replaced only for
        /// known job names; otherwise the caller's value must exist.
        /// </summary>
        private bool isImSiforPDFfromC2(ref string folderName, string fileName)
        {
            // Any other account ends the check at once.
            if ((System.Windows.Forms.SystemInformation.UserName != "dev-user")) return false;

            if (sReport.JOBNAME2 == "MY C2")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\0000-00-00 IDF\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "T79-P-005")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\CustomerA\2022-06-07 (PDF Update Err)\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "BOILER SEPERATE DRAIN #1")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\CustomerA\2022-12-14 Program Down During C2 ISO Gen\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "ATC-441-9002001")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\CustomerA\2024-04-30 C2 ISO Error\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "103(104,106)-HPF-22001")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\CustomerA\2024-09-09 C2 ISO Error Sample\C2ISO_PDF (조작용 PDF)";
            }
            else if (sReport.JOBNAME2 == "WHS-G1001")
            {
                folderName = @"D:\Users\dev-user\Documents\28. Cii Maker\0. Maintenance\CustomerB\2026-06-17 S-Report Error\C2ISO_PDF (조작용 PDF)";
            }

            // When no known job name matched, this check uses the folder path the caller passed
            // in.
            if (!Directory.Exists(folderName)) return false;

            // For job "ABC", "_ABC-01.pdf" passes and "ABC-01.pdf" does not.
            if (fileName.StartsWith("_" + sReport.JOBNAME2))
            {
                return true;
            }
            return false;
        }
        private void CmdStopC2ISOs_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Moves the status to C2PCF_Created; the progress handler has no branch for this value, so
        /// reports change nothing until the status moves on.
        /// </summary>
        private void CmdUpgradeC2PCFs_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            isogenStatus = IsogenStatus.C2PCF_Created;
        }

        /// <summary>
        /// Moves the status to C2ISO_Created, which the progress handler likewise ignores.
        /// </summary>
        private void CmdUpgradeC2ISOs_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            isogenStatus = IsogenStatus.C2ISO_Created;
        }

        private void LstC2PCFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, such as when SelectedIndex is set
            // to -1.
            if (e.AddedItems.Count > 0)
            {
                ((ListBox)sender).ScrollIntoView(e.AddedItems[0]);
            }
        }

        private void LstC2ISOs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty AddedItems makes the index throw, and the empty catch swallows it, so
            // clearing the selection does nothing.
            try
            {
                ((ListBox)sender).ScrollIntoView(e.AddedItems[0]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 더미파일이름(file_name)과 PCF의 정보가 일치 되어지도록 해줌
        /// </summary>
        /// <param name="lStrings_dummy">더미 파일이 저장됨</param>
        /// <param name="file_name"></param>
        private void Return_PCF_For_Dummy_File_For_C2_2016(ref List<string> lStrings_dummy, string file_name)
        {
            // Clearing first leaves exactly seven header lines, with millimetre and kilogram
            // units; the last line ties the pipeline reference to file_name.
            lStrings_dummy.Clear();
            lStrings_dummy.Add("ISOGEN-FILES ISOGEN.FLS");
            lStrings_dummy.Add("UNITS-BORE  MM");
            lStrings_dummy.Add("UNITS-CO-ORDS  MM");
            lStrings_dummy.Add("UNITS-WEIGHT  KGS");
            lStrings_dummy.Add("UNITS-BOLT-DIA  MM");
            lStrings_dummy.Add("UNITS-BOLT-LENGTH  MM");
            lStrings_dummy.Add("PIPELINE-REFERENCE    " + file_name);
        }

        /// <summary>
        /// These controls are created in InitializeComponent, which must run before any handler
        /// here touches them.
        /// </summary>
        private TextBlock lblStatus;
        /// <summary>
        /// The group headers are read-only text boxes, and the progress handler enables or disables
        /// them to lock a whole stage.
        /// </summary>
        private TextBox grC2PCFs, txtC2PCFs, grC2ISOs, txtC2ISOs;
        private ListBox lstC2PCFs, lstC2ISOs;
        private ProgressBar pbC2PCFs, pbC2ISOs;
        private Button cmdUpgradeC2PCFs, cmdUpgradeC2ISOs, cmdCancel;

        /// <summary>
        /// Builds the window in code: status docked at the top and Cancel at the bottom, with the
        /// last child filling the rest. That space is two equal star-width columns, PCF on the left
        /// and ISO on the right, each stacking header, list, bar, text and button.
        /// </summary>
        public void InitializeComponent()
        {
            ContentRendered += Window_ContentRendered;

            lblStatus = new TextBlock { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };

            grC2PCFs = new TextBox { Text = "C2 PCF(s)", IsReadOnly = true, Margin = new Thickness(5) };
            lstC2PCFs = new ListBox { Height = 250, Margin = new Thickness(5) };
            lstC2PCFs.SelectionChanged += LstC2PCFs_SelectionChanged;
            pbC2PCFs = new ProgressBar { Height = 15, Margin = new Thickness(5) };
            txtC2PCFs = new TextBox { IsReadOnly = true, Margin = new Thickness(5) };
            cmdUpgradeC2PCFs = new Button { Content = "Upgrade C2 PCF(s)", Margin = new Thickness(5) };
            cmdUpgradeC2PCFs.Click += CmdUpgradeC2PCFs_Click;

            grC2ISOs = new TextBox { Text = "C2 ISO(s)", IsReadOnly = true, Margin = new Thickness(5) };
            lstC2ISOs = new ListBox { Height = 250, Margin = new Thickness(5) };
            lstC2ISOs.SelectionChanged += LstC2ISOs_SelectionChanged;
            pbC2ISOs = new ProgressBar { Height = 15, Margin = new Thickness(5) };
            txtC2ISOs = new TextBox { IsReadOnly = true, Margin = new Thickness(5) };
            cmdUpgradeC2ISOs = new Button { Content = "Upgrade C2 ISO(s)", Margin = new Thickness(5) };
            cmdUpgradeC2ISOs.Click += CmdUpgradeC2ISOs_Click;

            cmdCancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            cmdCancel.Click += CmdCancel_Click;

            StackPanel pnlC2PCFs = new StackPanel();
            pnlC2PCFs.Children.Add(grC2PCFs);
            pnlC2PCFs.Children.Add(lstC2PCFs);
            pnlC2PCFs.Children.Add(pbC2PCFs);
            pnlC2PCFs.Children.Add(txtC2PCFs);
            pnlC2PCFs.Children.Add(cmdUpgradeC2PCFs);

            StackPanel pnlC2ISOs = new StackPanel();
            pnlC2ISOs.Children.Add(grC2ISOs);
            pnlC2ISOs.Children.Add(lstC2ISOs);
            pnlC2ISOs.Children.Add(pbC2ISOs);
            pnlC2ISOs.Children.Add(txtC2ISOs);
            pnlC2ISOs.Children.Add(cmdUpgradeC2ISOs);

            Grid grdMain = new Grid();
            grdMain.ColumnDefinitions.Add(new ColumnDefinition());
            grdMain.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(pnlC2PCFs, 0);
            Grid.SetColumn(pnlC2ISOs, 1);
            grdMain.Children.Add(pnlC2PCFs);
            grdMain.Children.Add(pnlC2ISOs);

            DockPanel pnlRoot = new DockPanel();
            DockPanel.SetDock(lblStatus, Dock.Top);
            DockPanel.SetDock(cmdCancel, Dock.Bottom);
            pnlRoot.Children.Add(lblStatus);
            pnlRoot.Children.Add(cmdCancel);
            pnlRoot.Children.Add(grdMain);

            Content = pnlRoot;
        }
    }
}
