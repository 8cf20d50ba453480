/*
 * Finishes the form's background work and handles its folder and database pickers. When the load
 * worker completes, it checks elbow continuity, fills the line, rigid body, pipe and support
 * grids, enables their tabs, resets the plot and offers to create sPDFs. When the conversion
 * worker completes, it opens the version selection dialog and, for CAESAR II, a conversion report.
 * All completion paths stop dtimer and clear its Tag; dtimer_Tick parses that Tag as the start
 * time on each tick. State is shared through sGen_3D, sGen_CII, SGenRunMode and Config_SGen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;

using RalleTro.Extensions;
using RalleTro.Tools;
using static RalleTro.Tools.MyFunctions;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Runs when the load worker ends. Only e.Cancelled chooses between the success path and
        /// the cancel/error path; e.Error is not read here.
        /// </summary>
        void bworker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled != true)
            {
                // ErrMsg is cleared so the elbow check starts empty; if it is non-empty after the
                // check, loading stops before any grid is filled.
                sGen_3D.ErrMsg = "";

                #region "Validate the setting"
                // Left join of each element with EL_BENDAUX > 0 to the next element in the same
                // reference file (EL_REF_SORT + 1) that starts at this element's end node. For
                // example, sort 5 running from node 10 to 20 needs a sort 6 whose EL_FROM is 20;
                // if there is none, it is kept. The inner join to REF_FILES_TBLs supplies
                // FILE_NAME and drops elements whose file id has no row.
                var r0 = sGen_3D.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                    .GroupJoin(sGen_3D.CII_EL_TBLs, r1 => new { r1.EL_REF_FID, SORT = r1.EL_REF_SORT + 1, NODE = r1.EL_TO }
                        , r2 => new { r2.EL_REF_FID, SORT = r2.EL_REF_SORT, NODE = r2.EL_FROM }
                        , (r1, r2D) => new { r1, r2D })
                    .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 })
                    .Join(sGen_3D.REF_FILES_TBLs, a => a.a.r1.EL_REF_FID, r3 => r3.FILE_ID, (a, r3) => new { a, r3 })
                    .Where(a => a.a.r2 == null)
                    .Select(a => new { FID = a.a.a.r1.EL_REF_FID, a.r3.FILE_NAME, LN = a.a.a.r1.EL_TO });
                // One message is added per offending element, so a file with two unmatched elbows
                // is named twice.
                foreach(var r in r0)
                {
                    // The first message gets no leading line break; later ones are joined with
                    // CRLF.
                    if (sGen_3D.ErrMsg == "") { sGen_3D.ErrMsg = "Improper usage of 'Elbow' detected in the file.[" + r.FILE_NAME + "]"; }
                    else { sGen_3D.ErrMsg += "\r\nImproper usage of 'Elbow' detected in the file.[" + r.FILE_NAME + "]"; }
                    var r1_2 = sGen_3D.SOURCE_TBLs.Where(r4 => r4.SOUR_LN >= r.LN);
                }
                #endregion

                // On the error path, the buttons are restored, the status goes back to
                // SGenStatus_Pre, Save is disabled and the timer stops, and the handler returns.
                if (sGen_3D.ErrMsg != "")
                {
                    this.cmdSourceFile.Content = "_Open Files";
                    this.cmdSourceFile.IsEnabled = true;

                    this.cmdSave.Content = "_Convert / Save";
                    this.lblStatus.Content = "Error...";
                    MessageBox.Show(sGen_3D.ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    sGen_3D.SGenStatus = sGen_3D.SGenStatus_Pre;
                    this.cmdSave.IsEnabled = false;
                    this.pbProgress.Value = 0;
                    dtimer.Stop(); dtimer.Tag = "";
                    return;
                }

                sGen_3D.Status = "Size Cutting off...";
                sGen_3D.Progress = 98;
                this.pbProgress.Value = sGen_3D.Progress;
                this.lblStatus.Content = sGen_3D.Status;


                // AreRbsCorrected and the unit text boxes go by ref through the four display calls
                // in turn, so each call sees whatever the earlier ones left.
                var AreRbsCorrected = false; ;
                #region "Display Line Conditions"
                sGen_3D.Status = "Display line conditions ...";
                this.pbProgress.Value = sGen_3D.Progress;
                this.lblStatus.Content = sGen_3D.Status;

                Grid_SGen.DisplayOption_LINE(grdLine, ref AreRbsCorrected, ref txtLineUnit);
                tbLCond.IsEnabled = true;
                #endregion

                #region "Display RB"
                sGen_3D.Status = "Display rigid bodies ...";
                this.pbProgress.Value = sGen_3D.Progress;
                this.lblStatus.Content = sGen_3D.Status;

                Grid_SGen.DisplayOption_RB(grdRB, ref AreRbsCorrected, ref txtRBUnit);
                tbRB.IsEnabled = true;
                #endregion

                #region "Display Pipe"
                sGen_3D.Status = "Display pipe properties ...";
                this.pbProgress.Value = sGen_3D.Progress;
                this.lblStatus.Content = sGen_3D.Status;

                Grid_SGen.DisplayOption_PIPE(grdPipe, ref AreRbsCorrected, ref txtPipeUnit);

                tbPMatl.IsEnabled = true;
                #endregion

                #region "Display Support"
               sGen_3D.Status = "Display supports ...";
                // The line, rigid body and pipe steps reuse progress 98; only the support step
                // moves to 99.
                sGen_3D.Progress = 99;
                this.pbProgress.Value = sGen_3D.Progress;
                this.lblStatus.Content = sGen_3D.Status;

                Grid_SGen.DisplayOption_SUPPORT(grdSupp, ref AreRbsCorrected, ref txtSuppUnit);

                tbPSupp.IsEnabled = true;
                #endregion

                #region "Display Flange Leakage"
                // IsChecked is a nullable bool, so == true treats an indeterminate box as
                // unchecked and leaves the flange tab disabled.
                if (chkNC3658.IsChecked == true)
                {
                    tbFlange.IsEnabled = true;
                    UpdateFlangeLeakageData();
                    ShowFlangeLeakageData();
                }
                #endregion

                #region "Display Plot"
                tbPlot.IsEnabled = true;
                #endregion

                #region "Update Flange, Ancillary and Nozzle Thickness info"
                // Runs after all grids have been displayed and before the plot is rebuilt.
                sGen_3D.Update_CII_EL_TBL_EL_THK();
                #endregion


                // Records which north direction this load used.
                Config_SGen.NORTH_DIR_USED = Config_SGen.NORTH_DIR;


                this.cmdAppendReference.IsEnabled = true;
                this.cmdSave.IsEnabled = true;

                this.lblStatus.Content = "Reading the data is complete...";
                sGen_3D.Progress = 100;
                this.pbProgress.Value = sGen_3D.Progress;


                // Both fields are set, so a later error path that restores from SGenStatus_Pre
                // returns to WorkFilesLoaded.
                sGen_3D.SGenStatus = SGenStatuses.WorkFilesLoaded;
                sGen_3D.SGenStatus_Pre = SGenStatuses.WorkFilesLoaded;

                this.cmdSourceFile.Content = "_Open Files";
                this.cmdSourceFile.IsEnabled = true;
                // Coordinates are shifted before the plot form is reset and redrawn.
                CII_COOR_TBL.ShiftToFaciliteteGraphic(sGen_3D.CII_COOR_TBLs);
                ResetfrmSGenPlot();
                // Clearing sGen_CII, hiding the comparison list and zeroing columns 2 and 3 leave
                // the plot with the 3D model only; a revision of the reference model ends with it.
                sGen_CII = null;
                if (SGenRunMode == SGenRunModes.Revise_CII) SGenRunMode = SGenRunModes.Normal;
                frmSGenPlot.lstComparison.Visibility = Visibility.Collapsed;
                frmSGenPlot.colWidht2.Width = new GridLength(0, GridUnitType.Pixel);
                frmSGenPlot.colWidht3.Width = new GridLength(0, GridUnitType.Pixel);
                frmSGenPlot.chkShowWorking.IsChecked = true;
                // The 3D element and support lists are emptied before ShowPlot.
                sGen_3D.EL_3Ds.Clear(); sGen_3D.SUPP_3Ds.Clear();
                frmSGenPlot.ShowPlot();


                #region "Create sPDFs"
                // The offer appears only when IsAllMatchingPDFAvailable is true.
                if (sGen_3D.IsAllMatchingPDFAvailable)
                {
                    var r1 = MessageBox.Show("Do you want to create sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (r1 == MessageBoxResult.Yes)
                    {
                        IEnumerable<string> r2;
                        // Each pass rebuilds the list of locked sPDFs. Answering Yes retries,
                        // answering No leaves without creating anything, and when no file is
                        // locked the creation runs through the menu handler.
                        while (true)
                        {
                            // All sPDF names are resolved in the folder of the first reference
                            // file's sketch.
                            var folder_sPDF = Path.GetDirectoryName(sGen_3D.REF_FILES_TBLs.First().SKETCH_CURRENT_PATH);
                            // The name swaps the sketch's extension, e.g. A.pdf becomes A.sPDF.
                            // The query is lazy, so Count and string.Join each check the files
                            // again.
                            r2 = sGen_3D.REF_FILES_TBLs.Where(r => IsFileExistsAndInUsebyOther( Path.Combine(folder_sPDF, Path.GetFileNameWithoutExtension(r.SKETCH_CURRENT_NAME) + ".sPDF"))).Select(r => Path.GetFileNameWithoutExtension(r.SKETCH_CURRENT_NAME) + ".sPDF");
                            if (r2.Count() > 0)
                            {
                                string msg = "Please close following files from other progam.\r\n";
                                msg += string.Join("\r\n", r2);
                                msg += "\r\n\r\nDo you want to try again?";
                                r1 = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (r1 == MessageBoxResult.Yes)
                                {
                                    continue;
                                }
                            }
                            else 
                            {
                                mnuCreatesPDFsforOpendISOSources_Click(null, null);
                            }
                            // Reached after creation and after a No to retrying; a Yes skips it
                            // through continue.
                            break;
                        }
                    }
                }

                #endregion
                #region "Check the 1550 pipes"
                // The match is |EL_OD − 1550| < 3.2, so an OD of 1552 matches (2 < 3.2) and 1554
                // does not; only elements with EL_REF_AVAIL count.
                var r1550 = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && (r.EL_OD - 1550).Abs() < 3.2);
                if (r1550.Count() > 0)
                {
                    string msg = "There are elements of 1550 mm OD which were considered 62 inches instead of 61 inches.";
                    MessageBox.Show(msg, "Important Notice", MessageBoxButton.OK, MessageBoxImage.Information);

                }
                #endregion
                #region "Check the Load Segment Count"
                // More than one segment group means some elements are not joined to the rest.
                if (sGen_3D.SegGroups.Count() > 1)
                {
                    string msg = "There are elements which are NOT connected together.\r\nThey can be connected by using the command of [Connect to Other] under [Segment Management].";
                    MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                }
                #endregion

                // Progress and the timer are reset only after every notice has been closed.
                this.pbProgress.Value = 0;
                dtimer.Stop(); dtimer.Tag = "";
            } // end of if
            else
            {
                // On cancellation, a non-empty ErrMsg marks a worker error rather than a user
                // cancel.
                this.cmdSourceFile.Content = "_Open Files";
                this.cmdSourceFile.IsEnabled = true;
                this.cmdSave.Content = "_Convert / Save";
                if (sGen_3D.ErrMsg != "")
                {
                    this.lblStatus.Content = "Error...";
                    MessageBox.Show(sGen_3D.ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else { this.lblStatus.Content = "Cancelled by user..."; }

                // Restores the state from before the load; Save stays disabled until a later load
                // completes.
                sGen_3D.SGenStatus = sGen_3D.SGenStatus_Pre;
                this.cmdSave.IsEnabled = false;
                this.pbProgress.Value = 0;
                dtimer.Stop(); dtimer.Tag = "";
            }
        } // end of method bworker1_Completed

        /// <summary>
        /// Runs when the conversion worker ends.
        /// </summary>
        void bworker3_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A finished conversion does nothing here; the work after this if/else runs only
            // when the conversion was not cancelled.
            if (e.Cancelled != true)
            {
            }
            else
            {
                this.cmdSave.Content = "_Convert / Save";
                // In SPDF_2_CII mode the error text and status come from sGen_3D; in every other
                // mode they come from sGen_CII.
                if (SGenRunMode == SGenRunModes.SPDF_2_CII)
                {
                    // If the cancel happened while exporting C2G_S3Smart, Save stays disabled.
                    if (sGen_3D.SGenStatus == SGenStatuses.ExportingC2G_S3Smart) { this.cmdSave.IsEnabled = false; }
                    else { this.cmdSave.IsEnabled = true; }
                    
                    if (sGen_3D.ErrMsg != "")
                    {
                        this.lblStatus.Content = "Error...";
                        MessageBox.Show(sGen_3D.ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else { this.lblStatus.Content = "Cancelled by user..."; }

                    sGen_3D.SGenStatus = sGen_3D.SGenStatus_Pre;
                }
                else
                {
                    this.cmdSave.IsEnabled = true;

                    if (sGen_CII.ErrMsg != "")
                    {
                        this.lblStatus.Content = "Error...";
                        MessageBox.Show(sGen_CII.ErrMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else { this.lblStatus.Content = "Cancelled by user..."; }

                    sGen_CII.SGenStatus = sGen_CII.SGenStatus_Pre;
                }
                this.pbProgress.Value = 0;
                dtimer.Stop(); dtimer.Tag = "";
                return;
            }

            // q1 picks the model the rest of the handler works on: sGen_3D in SPDF_2_CII mode,
            // otherwise sGen_CII.
            SGen q1 = new SGen(Config_SGen);
            if (SGenRunMode == SGenRunModes.SPDF_2_CII) q1=sGen_3D;
            else q1=sGen_CII;

            // The selection dialog opens only after a conversion that was not cancelled.
            FrmC2SEL frmC2SEL = new FrmC2SEL(q1, q1.OutFN);
            // Versions are found before the modal dialog opens; the handler waits here until the
            // dialog closes.
            frmC2SEL.FindC2Versions();
            frmC2SEL.ShowDialog();

            if (q1.SPGM == StressPrograms.CAESARII)
            {
                #region "Try to create conversion report"
                MessageBoxResult q100;
                string fname = Path.GetDirectoryName(q1.OutFN);
                // The last four characters of the output file name are dropped before .xlsx is
                // added, e.g. X.abc becomes X.xlsx, in the output folder.
                string name_XLS = Path.GetFileName(q1.OutFN).Left(Path.GetFileName(q1.OutFN).Length - 4) + ".xlsx";

                // The report gets sGen_3D's SPGM even when q1 is sGen_CII.
                ConversionReport CVT_REPORT = new ConversionReport(q1, Path.Combine(fname, name_XLS), sGen_3D.SPGM);
                CVT_REPORT.CreatConversionInform_XML(SGenRunMode, q1.IsAreaUsedAsKey, q1.IsPipeSpecUsedAsKey);

                // An empty XlsFileName means no report was written, so no prompt is shown.
                if(CVT_REPORT.XlsFileName!="")
                {
                    string msg2 = "Report for conversion has been saved as " + CVT_REPORT.XlsFileName + ".";
                    // A bare \r serves as the line break in this message.
                    msg2 += "\rDo you want to see it?";
                    q100 = MessageBox.Show(msg2, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (q100 == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // The report opens in the program the shell associates with the file;
                            // any exception gives the Excel warning.
                            System.Diagnostics.Process.Start(Path.Combine(CVT_REPORT.XlsFolderName, CVT_REPORT.XlsFileName));
                        }
                        catch
                        {
                            MessageBox.Show("It seems that Excel is not installed in this computer.", "Warning");
                        }
                    }
                }
                #endregion
            }

            // Both statuses are set to Converted, so a later restore from SGenStatus_Pre also
            // gives Converted.
            q1.SGenStatus = SGenStatuses.Converted;
            q1.SGenStatus_Pre = SGenStatuses.Converted;

            // The success path re-enables both Open and Save, then stops the timer.
            this.cmdSave.Content = "_Convert / Save";
            cmdSourceFile.IsEnabled = true;
            cmdSave.IsEnabled = true;
            this.lblStatus.Content = "Conversion is completed...";
            this.pbProgress.Value = 0;
            dtimer.Stop(); dtimer.Tag = "";
        } // end of method bworker3_Completed

        void dtimer_Tick(object sender, EventArgs e)
        {
            // Tag must be a string in exactly this invariant format, or ParseExact throws; the
            // completion handlers set it to an empty string only after stopping the timer.
            DateTime d1 = DateTime.ParseExact(dtimer.Tag.ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // The elapsed time is formatted as hh:mm:ss and Right(5) keeps mm:ss, so 01:02:03
            // shows as 02:03 and hours are dropped.
            string d2 = DateTime.Now.Subtract(d1).ToString(@"hh\:mm\:ss");
            d2 = d2.Right(5);
            lblTimeElasped.Content = d2 + " Elapsed";
        }

        private void cmdWF_Click(object sender, RoutedEventArgs e)
        {
            // The label holds the current working folder; it goes through
            // ReturnDefaultFolderifNotExists before being used as the start folder.
            string folder = lblWF.Content.ToString();
            CommonOpenFileDialog FileOpenDlg = new CommonOpenFileDialog();
            FileOpenDlg.Title = "Select a Working Folder";
            FileOpenDlg.IsFolderPicker = true;
            FileOpenDlg.InitialDirectory = folder.ReturnDefaultFolderifNotExists();
            FileOpenDlg.AddToMostRecentlyUsedList = false;
            FileOpenDlg.AllowNonFileSystemItems = false;
            FileOpenDlg.DefaultDirectory = FileOpenDlg.InitialDirectory;
            FileOpenDlg.EnsureFileExists = true;
            FileOpenDlg.EnsurePathExists = true;
            FileOpenDlg.EnsureReadOnly = false;
            FileOpenDlg.EnsureValidNames = true;
            FileOpenDlg.Multiselect = false;
            FileOpenDlg.ShowPlacesList = true;

            // Only OK updates the label, its tooltip and DFOLDER_WF; cancel changes nothing.
            if (FileOpenDlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                lblWF.Content = FileOpenDlg.FileName;
                lblWF.ToolTip = lblWF.Content;
                this.Config_SGen.DFOLDER_WF = FileOpenDlg.FileName;
            }
        }


        /// <summary>
        /// Keeps asking for a folder until one passes a write test, then stores it and makes sure
        /// S-Gen_User.mdb exists there.
        /// </summary>
        private void cmdFind_Click(object sender, RoutedEventArgs e)
        {
            string fname = "";
            bool chkwrite = false;
            int i = 0;
            string tfname = "";
            fname = this.txtDFolder_MDB.Text.Trim();
            // Each pass starts the dialog at the folder chosen in the previous pass.
            do
            {
                CommonOpenFileDialog FileOpenDlg = new CommonOpenFileDialog();
                FileOpenDlg.Title = "Select a Folder where user inputs are saved.";
                FileOpenDlg.IsFolderPicker = true;
                FileOpenDlg.InitialDirectory = fname.ReturnDefaultFolderifNotExists();
                FileOpenDlg.AddToMostRecentlyUsedList = false;
                FileOpenDlg.AllowNonFileSystemItems = false;
                FileOpenDlg.DefaultDirectory = FileOpenDlg.InitialDirectory;
                FileOpenDlg.EnsureFileExists = true;
                FileOpenDlg.EnsurePathExists = true;
                FileOpenDlg.EnsureReadOnly = false;
                FileOpenDlg.EnsureValidNames = true;
                FileOpenDlg.Multiselect = false;
                FileOpenDlg.ShowPlacesList = true;

                if (FileOpenDlg.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    fname = FileOpenDlg.FileName;
                }
                else
                {
                    // A cancelled dialog ends the command and leaves the text box and the config
                    // as they were.
                    return;
                }

                // An empty name skips the test, so chkwrite stays false and the dialog reopens.
                if (fname != "")
                {
                    // A trailing backslash is removed so the probe path has a single separator.
                    if (fname.Right(1) == "\\") { fname = fname.Left(fname.Length - 1); }
                    // Picks the first TempN name not taken. i is never reset, so after a failed
                    // folder the numbering continues, e.g. Temp3 instead of Temp1.
                    do
                    {
                        i++;
                        tfname = fname + "\\" + "Temp" + i.ToString();
                    } while (File.Exists(tfname));
                    try
                    {
                        // Writing and then deleting the probe is the write test; any exception
                        // shows the warning and loops back to the dialog.
                        File.WriteAllText(tfname, "For Test");
                        File.Delete(tfname);
                        chkwrite = true;
                    }
                    catch
                    {
                        MessageBox.Show("You have to select a folder with writing permission for temporary files.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        chkwrite = false;
                    }
                }

            } while (!chkwrite);
            this.txtDFolder_MDB.Text = fname;
            this.Config_SGen.DFOLDER_MDB = fname;
            // A missing user MDB is copied from the executable's folder if one is there, otherwise
            // created new.
            var fname2 = this.Config_SGen.DFOLDER_MDB + "\\S-Gen_User.mdb";
            if (File.Exists(fname2) == false)
            {
                var fname3 = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\S-Gen_User.mdb";
                if (File.Exists(fname3)) File.Copy(fname3, fname2);
                else UserDB_Fix.Create_UserDB(fname2);
            }
        }

        /// <summary>
        /// Sets the LDT MDB path from a file dialog.
        /// </summary>
        private void cmdFind_LDT_Click(object sender, RoutedEventArgs e)
        {
            var op1 = new OpenFileDialog();
            op1.Multiselect = false;
            op1.Filter = "Project Spec DB (*.mdb)|*.mdb";
            op1.Title = "Select the LDT Local MDB!";
            // An empty text box gives an empty start folder, which is still passed through
            // ReturnDefaultFolderifNotExists.
            op1.InitialDirectory = (txtLDT_MDB.Text.Trim()==""?"":Path.GetDirectoryName(txtLDT_MDB.Text)).ReturnDefaultFolderifNotExists();
            if (op1.ShowDialog()==true) 
            {
                txtLDT_MDB.Text=op1.FileName;
                // An open connection to the previous DB is closed before the configured path is
                // changed; a cancelled dialog changes nothing.
                if (sGen_3D.ConnDB_PrjSpecDB!=null && sGen_3D.ConnDB_PrjSpecDB.State==System.Data.ConnectionState.Open)
                {
                    sGen_3D.ConnDB_PrjSpecDB.Close();
                }
                Config_SGen.PRJSPEC_MDB_PATH=txtLDT_MDB.Text;
            }
        }

    }
}
