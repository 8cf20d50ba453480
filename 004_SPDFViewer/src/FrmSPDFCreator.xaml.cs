/*
 * Provides a window where the user picks PDF files, which are then prepared and turned into .sPDF
 * files in an output folder. Preparing a PDF can mean stripping a numeric name prefix, upgrading
 * an old format, or splitting a multi-page file into one file per page. The selection handler
 * fills the shared sPDFs list, and Find_ISOSourcesAsync then pairs each entry with one .idf or
 * .pcf file from the PDF folder through five successively looser passes. The create button is
 * enabled only when every entry got a source. CmdCreatesPDFs_Click collects line-id options into
 * the static LineIDExtrOps through a dialog loop, then Create_sPDFsAsysnc builds the files in
 * parallel. Folder choices persist through ConfigRead and ConfigSave, and NorthDir is static, so
 * all instances of the window share it.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using SPDFViewer.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Mouse = System.Windows.Input.Mouse;


namespace SPDFViewer
{
    public partial class FrmSPDFCreator : Window
    {
        /// <summary>
        /// Folder the PDFs were last picked from, persisted under FOLDER_PDF. It is also where ISO
        /// sources are searched, and it becomes the output folder while the checkbox is on.
        /// </summary>
        string folder_PDF;
        string folder_ISOSource;
        /// <summary>
        /// Output folder for .sPDF files, persisted under FOLDER_SPDF. It stays null until a
        /// non-empty setting or a user choice assigns it.
        /// </summary>
        string folder_sPDF;
        /// <summary>
        /// Working list bound to lstsPDF. It is cleared on every selection, and split PDFs are
        /// replaced by their per-page files.
        /// </summary>
        private List<SPDF> sPDFs = new List<SPDF>();
        public List<string> JOBNOs { get; set; } = new List<string>();
        public string JOBNO { get; set; } = "";

        /// <summary>
        /// Static, so a direction chosen in one window is preselected in the next one. It is copied
        /// onto each sPDF when the files are created.
        /// </summary>
        public static string NorthDir { get; set; } = "-X";
        /// <summary>
        /// Rebuilt on every create run and handed by reference to the line-id dialogs and the
        /// line-number parsers.
        /// </summary>
        public List<REF_FILES_TBL> REF_FILES_TBLs { get; set; } = new List<REF_FILES_TBL>();

        /// <summary>
        /// Set by the caller; these three fields are never assigned in this class. When this list
        /// is non-null and non-empty, creation uses the Creat overload that takes all spec tables;
        /// otherwise it uses the folder-only overload.
        /// </summary>
        public List<S_LINE_SPEC_TBL> S_LINE_SPEC_TBLs;
        public List<S_PIPE_SPEC_TBL> S_PIPE_SPEC_TBLs;
        public List<S_INSUL_SPEC_TBL> S_INSUL_SPEC_TBLs;
        Companies company = Companies.SPV;
        MyPrograms CallingMyProgram;

        /// <summary>
        /// Restores persisted folders and the checkbox state into the controls, and fills the
        /// north-direction choices.
        /// </summary>
        public FrmSPDFCreator(MyPrograms _callingMyProgram, string _PRJSPEC_MDB_PATH, Companies _company)
        {
            InitializeComponent();

            this.CallingMyProgram = _callingMyProgram;
            this.company = _company;


            ConfigRead("FOLDER_PDF", ref folder_PDF);
            // A saved PDF folder that no longer exists is cleared in the settings too, so later
            // dialogs do not start from a missing path.
            if (folder_PDF != null && folder_PDF != "" && !Directory.Exists(folder_PDF))
            {
                folder_PDF = "";
                ConfigSave("FOLDER_PDF", folder_PDF);
            }

            string tmpStr = "";
            ConfigRead("CHKFOLDER_SPDF", ref tmpStr);
            // The stored text is whatever ChkFolder_sPDF_Click saved, which is a bool's ToString,
            // "True" or "False".
            chkFolder_sPDF.IsChecked = tmpStr.ToBool();

            ConfigRead("FOLDER_SPDF", ref folder_sPDF);
            // A null field passes the empty-string test, but Directory.Exists returns false for
            // null, so the label is left untouched.
            if (folder_sPDF != "" && Directory.Exists(folder_sPDF))
            {
                lblFolder_sPDF.Content = folder_sPDF;
            }

            lblPrjSpecDB.Content = "PRJ SPEC DB: [" + _PRJSPEC_MDB_PATH + "]";
            // The project spec path label is hidden only when the caller is MyPrograms.SGen.
            if (CallingMyProgram != MyPrograms.SGen) lblPrjSpecDB.Visibility = Visibility.Visible;
            else lblPrjSpecDB.Visibility = Visibility.Collapsed;

            cmbNorth.Items.Clear();
            cmbNorth.Items.Add("-X");
            cmbNorth.Items.Add("-Z");
            // The static value is selected here and written back by cmbNorth_SelectionChanged, so
            // the two stay in step.
            cmbNorth.SelectedItem = NorthDir;

        }

        /// <summary>
        /// Runs the whole intake pipeline: optional prefix removal, format upgrade, page-count
        /// check, optional split, and ISO source matching. Each failed check shows a message and
        /// returns before the list is rebound.
        /// </summary>
        private async void MunSelectPDFFiles_Click(object sender, RoutedEventArgs e)
        {
            // Unbinding first stops the list view from showing sPDFs while it is cleared and
            // rebuilt.
            lstsPDF.ItemsSource = null;
            // Create OpenFileDialog
            OpenFileDialog oFileD = new OpenFileDialog();

            // Allow multiple selection
            oFileD.Multiselect = true;

            ConfigRead("FOLDER_PDF", ref folder_PDF);
            oFileD.InitialDirectory = folder_PDF.ReturnDefaultFolderifNotExists();

            // The list is cleared before the dialog opens, so cancelling the dialog leaves it
            // empty and the handler returns at the count check.
            this.sPDFs.Clear();
            List<string> filePaths = new List<string>();

            oFileD.Filter = "PDF files (*.pdf)|*.pdf";

            // Display OpenFileDialog by calling ShowDialog method
            if (oFileD.ShowDialog() == true)
            {
                // Starting at Cancel makes the prefix question appear at most once per selection.
                // The first prefixed file triggers it, and the Yes or No answer then applies to
                // every later prefixed file.
                MessageBoxResult ans = MessageBoxResult.Cancel;
                foreach (string filename in oFileD.FileNames)
                {
                    string tmpStr = Path.GetFileName(filename);
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Cancel)
                    {
                        ans = MessageBox.Show("'" + tmpStr.Left(4) + "' seems a prefix added by S-Gen#\rDo you want to remove it?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }
                    string newPath;
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Yes)
                    {
                        // Drops the first four characters of the file name. For example,
                        // "123_AB-100.pdf" is renamed in place to "AB-100.pdf". If a file with the
                        // new name already exists in that folder, the original name is kept.
                        newPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename).Right(Path.GetFileName(filename).Length - 4));
                        if (File.Exists(newPath)) newPath = filename;
                        else File.Move(filename, newPath);
                    }
                    else
                    {
                        newPath = filename;
                    }

                    // The date is read after any rename, from the file that is actually kept.
                    sPDFs.Add(new SPDF(newPath) { Date_PDF = File.GetLastWriteTime(newPath) });
                    filePaths.Add(newPath);
                }

                // The checkbox becomes usable only after the user confirms a file selection.
                chkFolder_sPDF.IsEnabled = true;
            }

            // Count?
            if (sPDFs.Count == 0) return;

            // If old-format files are found, the user either upgrades all of them or stops here.
            // Stopping leaves sPDFs filled but unbound and unmatched.
            List<string> filePaths_Corrupted = SPDF.ReturnCorruptedPDFs(filePaths);
            if (filePaths_Corrupted.Count() > 0)
            {
                string msg = "";
                msg = $"Following PDFs ({filePaths_Corrupted.Count()}) seem of old PDF format.";
                msg += "\r\nDo you want to upgrade them?";
                msg += "\r\nIf then, please back them up just in case upgrade fails.";
                msg += "\r\n\r\n" + string.Join("\r\n", filePaths_Corrupted.Select(r => Path.GetFileName(r)).ToList());
                MessageBoxResult ans = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (ans == MessageBoxResult.OK)
                {
                    // Any upgrade failure ends the handler after listing the failed files, so no
                    // partially upgraded set is matched.
                    List<string> filePaths_Fails = SPDF.UpdateperSpire(filePaths_Corrupted);

                    if (filePaths_Fails.Count() > 0)
                    {
                        msg = $"Following PDFs ({filePaths_Fails.Count()}) could not upgraded.\r\nIt seems that pages are more than 10.";
                        msg += "\r\nTry [PDF Downgrader]. Or inform stress lead of this.";
                        msg += "\r\n\r\n" + string.Join("\r\n", filePaths_Fails.Select(r => Path.GetFileName(r)).ToList());
                        MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        msg = $"{filePaths_Corrupted.Count()} PDFs have been successfully upgraded.";
                        MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else return;
            }


            // All files from one dialog share a folder, so the first entry's folder stands for the
            // whole selection.
            folder_PDF = Path.GetDirectoryName(sPDFs[0].Path_PDF);
            ConfigSave("FOLDER_PDF", folder_PDF);


            // auto delimiter ID for PDF
            SPDF.IdDelimiter = SPDF.GetDelimiterforID(filePaths, 90);

            // Maps each path to its page count. A count of 0 rejects the whole selection, and 2 or
            // more offers a split.
            Dictionary<string, int> pdfvspagenums = new Dictionary<string, int>();
            foreach (SPDF sPDF in this.sPDFs)
            {
                pdfvspagenums.Add(sPDF.Path_PDF, SPDF.GetPageNums(sPDF.Path_PDF));
            }

            if (pdfvspagenums.Where(r => r.Value == 0).Count() > 0)
            {
                var rs = pdfvspagenums.Where(r => r.Value == 0).Select(r => Path.GetFileName(r.Key)).ToList();
                MessageBox.Show("Sorry, following pdf(s) are not supported.\r\n\r\n" + String.Join("\r\n", rs),
                    "Information", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (pdfvspagenums.Where(r => r.Value >= 2).Count() > 0)
            {
                // Example: five files, two of which have three pages, produce "There are 2 PDFs
                // with multiple ISOs out of 5".
                string msg = String.Format("There are {0} PDFs with multiple ISOs out of {1}.\r\n", pdfvspagenums.Where(r => r.Value >= 2).Count(), sPDFs.Count());
                msg += "Do you want to proceed with spliting them into single ISOs by renaming [recommended]?";


                var ans = MessageBox.Show(msg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (ans != MessageBoxResult.OK) return;

                pbProgress.IsIndeterminate = true;

                // The source expression sPDFs.ToList() is evaluated when the query is built, so
                // the loop enumerates a snapshot. That snapshot is what allows the Add and
                // RemoveAll calls on sPDFs inside the loop.
                var rs2 = from r1 in this.sPDFs.ToList()
                          join r2 in pdfvspagenums on r1.Path_PDF equals r2.Key
                          where r2.Value > 1
                          select new { _sPDF = r1, pageNums = r2.Value };

                lblStatus.Text = "PDF files are being splitted to each ISO...";
                foreach (var r2 in rs2)
                {
                    // One target path per page of the original file.
                    var tmpFilePaths = SPDF.GetFilePathsforSplitedPDFs(r2._sPDF.Path_PDF, r2.pageNums);
                    // If any target file is held by another program, the split stops before
                    // anything is written for this file. Files already split stay split.
                    var filesExist = from r in tmpFilePaths where MyFunctions.IsFileExistsAndInUsebyOther(r) == true select Path.GetFileName(r);
                    if (filesExist.Count() > 0)
                    {
                        msg = "Please close following files from other progam.\r\n";
                        msg += "Then, try again.\r\n";
                        msg += String.Join("\r\n", filesExist);
                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        pbProgress.IsIndeterminate = false;
                        return;
                    }

                    bool isSaved = false;
                    // isSaved reports whether the split files were written. A false value aborts
                    // the rest of the handler.
                    SPDF.SplitPDFtoEachPage(r2._sPDF.Path_PDF, tmpFilePaths, ref isSaved);
                    if (!isSaved)
                    {
                        msg = "Selected sPDF seems to have been locked by security software.\r\nUsed by other software.";
                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        pbProgress.IsIndeterminate = false;
                        lblStatus.Text = "Unexpected error occurred...";
                        return;
                    }
                    else
                    {
                        // The per-page entries keep the original file's date and are appended to
                        // the end of the list, and the original entry is removed. Example: a
                        // three-page file becomes three entries, so the list grows by two.
                        var _sPDF = r2._sPDF;
                        foreach (var filePath in tmpFilePaths)
                        {
                            this.sPDFs.Add(new SPDF(filePath) { Date_PDF = _sPDF.Date_PDF });
                        }
                        this.sPDFs.RemoveAll(r => r.Path_PDF == r2._sPDF.Path_PDF);
                    }
                }

                pbProgress.IsIndeterminate = false;
            }


            // ISO sources are looked up in the same folder the PDFs came from.
            folder_ISOSource = folder_PDF;
            ConfigSave("FOLDER_ISOSource", folder_ISOSource);

            // With the checkbox on, output goes next to the PDFs, and the label and setting
            // follow.
            if (chkFolder_sPDF.IsChecked.Value == true)
            {
                folder_sPDF = folder_PDF;
                lblFolder_sPDF.Content = folder_sPDF;

                ConfigSave("FOLDER_SPDF", folder_sPDF);
            }

            // find ISO sources for selected pdfs
            lblStatus.Text = "Pdf files are being matched with ISO source...";
            // A Progress created on the UI thread raises ProgressChanged back on that thread,
            // which lets ReportProgress set the progress bar. The handler is detached after the
            // await so repeated selections do not stack subscriptions.
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            // The create button is enabled only when every entry found an ISO source.
            cmdCreatesPDFs.IsEnabled = await Find_ISOSourcesAsync(progress, this.folder_ISOSource, this.sPDFs);
            progress.ProgressChanged -= ReportProgress;

            if (cmdCreatesPDFs.IsEnabled == true)
            {
                // Update FILE_ID 
                int ii = -1;
                // FILE_ID numbers entries from 0 in Name_PDF order. Example: entries named B, A, C
                // get 1, 0, 2.
                foreach (var sPDF in this.sPDFs.OrderBy(r => r.Name_PDF).ToList())
                {
                    ii = ii + 1;
                    sPDF.FILE_ID = ii;
                }

                SPDF.UpdateIsISOforMultiple(this.sPDFs);
            }


            // Rebinding shows the final list, including the per-page entries from any split.
            lstsPDF.ItemsSource = sPDFs;
            pbProgress.Value = 0;

            if (cmdCreatesPDFs.IsEnabled == true) lblStatus.Text = "All pdf files are matched with ISO source. Create sPDFs.";
            else lblStatus.Text = "Some pdf files are NOT matched with ISO source. Double check the files.";
        }

        /// <summary>
        /// Fills Path_ISOSource, Date_ISOSource and the source content for each entry. Each pass
        /// accepts a candidate only when exactly one file qualifies; with zero or several
        /// candidates the entry keeps an empty path for the next pass. The later passes consider
        /// only entries whose path is still empty. Returns true only for a non-empty list in which
        /// every entry was matched.
        /// </summary>
        public static async Task<bool> Find_ISOSourcesAsync(IProgress<ProgressReportModel> progress, string folder_ISOSource, List<SPDF> _sPDFs)
        {
            ProgressReportModel report = new ProgressReportModel();

            bool isOkay = true;

            List<string> files = new List<string>();
            // Only the top level of the folder is searched, .idf files first and then .pcf files.
            // A missing folder makes GetFiles throw.
            files = Directory.GetFiles(folder_ISOSource, "*.idf", SearchOption.TopDirectoryOnly).ToList();
            files.AddRange(Directory.GetFiles(folder_ISOSource, "*.pcf", SearchOption.TopDirectoryOnly).ToList());
            // Full paths are upper-cased, so a stored Path_ISOSource is the upper-cased path and
            // every name comparison below runs against upper-case file names.
            files = files.Select(r => r.ToUpper()).ToList();

            // One counter runs across all five passes, so the bar keeps rising instead of
            // restarting. Example: with 4 entries, 3 matches in pass 1 show 75, and one more in
            // pass 2 shows 100.
            int ii = 0;
            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs, (sPDF) =>
                {
                    // 1. EXACT MATCHING
                    var files_SAME = files.Where(r => sPDF.Name_PDF2_Org == Path.GetFileNameWithoutExtension(r));
                    // Example: if both ABC.IDF and ABC.PCF exist for a PDF named ABC, there are
                    // two candidates, so the entry stays unmatched here and is left to the later
                    // passes.
                    if (files_SAME.Count() == 1)
                    {
                        sPDF.Path_ISOSource = files_SAME.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(files_SAME.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;
                        // Report progress
                        report.PercentageComplete = ii * 100 / _sPDFs.Count;
                        progress?.Report(report);
                    }

                });
            });




            await Task.Run(() =>
            {
                // The filter selects entries that pass 1 left with an empty source path.
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // 2. KEY MATCHING
                    var files_KeyUp = files.Where(r => StringExtensions.GetKeyFileName(sPDF.Name_PDF2_Org, SPDF.IdDelimiter) == StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter));
                    if (files_KeyUp.Count() == 1)
                    {
                        sPDF.Path_ISOSource = files_KeyUp.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(files_KeyUp.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);
                        ii++;
                        // Report progress
                        report.PercentageComplete = ii * 100 / _sPDFs.Count;
                        progress?.Report(report);
                    }


                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // 3. KEY MATCHING
                    var files_KeyUp = files.Where(r => Path.GetExtension(r).ToUpper() == ".PCF" && StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter).EndsWith("-PCF") &&
                                                       StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter).Length > 4 &&
                                                       StringExtensions.GetKeyFileName(sPDF.Name_PDF2, SPDF.IdDelimiter) == StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter).Left(StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter).Length - 4));
                    if (files_KeyUp.Count() == 1)
                    {
                        sPDF.Path_ISOSource = files_KeyUp.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(files_KeyUp.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);
                        ii++;
                        // Report progress
                        report.PercentageComplete = ii * 100 / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });


            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // 4. KEY MATCHING
                    var files_KeyUp = files.Where(r => StringExtensions.GetKeyFileName(sPDF.Name_PDF2, SPDF.IdDelimiter).Replace("-", "") == StringExtensions.GetKeyFileName(r, SPDF.IdDelimiter));
                    if (files_KeyUp.Count() == 1)
                    {
                        sPDF.Path_ISOSource = files_KeyUp.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(files_KeyUp.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);
                        ii++;
                        // Report progress
                        report.PercentageComplete = ii * 100 / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // 5. ONLY FIRST MATCHING
                    var files_FirstMatch = files.Where(r => sPDF.Name_PDF2_Org.StartsWith(Path.GetFileNameWithoutExtension(r)));
                    if (files_FirstMatch.Count() == 1)
                    {
                        sPDF.Path_ISOSource = files_FirstMatch.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(files_FirstMatch.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);
                        ii++;
                        // Report progress
                        report.PercentageComplete = ii * 100 / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });


            // An empty input list counts as not matched, so the create button stays disabled.
            if (_sPDFs.Count > 0 && _sPDFs.Where(r => r.Path_ISOSource == "").Count() == 0)
            {
                isOkay = true;
            }
            else
            {
                isOkay = false;
            }

            return isOkay;
        }



        /// <summary>
        /// An empty stored value leaves val unchanged, so the caller's current value or field
        /// default survives.
        /// </summary>
        void ConfigRead(string key, ref string val)
        {
            string tmpConfig = "";
            tmpConfig = Settings.Default[key].ToString();
            if (tmpConfig != "") val = tmpConfig;
        }
        /// <summary>
        /// Every call writes the settings file immediately, not only when the window closes.
        /// </summary>
        public void ConfigSave(string key, string val)
        {
            Settings.Default[key] = val;
            Settings.Default.Save();
        }


        /// <summary>
        /// Lets the user pick the output folder and persists the choice.
        /// </summary>
        private void CmdFolder_sPDF_Click(object sender, RoutedEventArgs e)
        {
            //--: Show a folder browser
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.Title = "Select a Working Folder";
            dialog.IsFolderPicker = true;

            // The dialog opens at the current output folder, passed through
            // ReturnDefaultFolderifNotExists.
            dialog.InitialDirectory = folder_sPDF.ReturnDefaultFolderifNotExists();
            dialog.AddToMostRecentlyUsedList = false;
            dialog.AllowNonFileSystemItems = false;
            dialog.DefaultDirectory = dialog.InitialDirectory;
            dialog.EnsureFileExists = true;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.Multiselect = false;
            dialog.ShowPlacesList = true;

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                folder_sPDF = dialog.FileName;
                lblFolder_sPDF.Content = folder_sPDF;

                ConfigSave("FOLDER_SPDF", folder_sPDF);

                // If the chosen folder differs from the PDFs' folder, "same as PDF folder" can no
                // longer hold, so the checkbox is cleared. Setting IsChecked in code raises
                // Unchecked but not Click, so ChkFolder_sPDF_Click does not run here.
                if (chkFolder_sPDF.IsChecked == true && sPDFs.Count() > 0)
                {
                    if (Path.GetDirectoryName(sPDFs[0].Path_PDF) != folder_sPDF)
                    {
                        chkFolder_sPDF.IsChecked = false;
                    }
                }

            }

            // Focus is returned to this window once the folder dialog closes.
            this.Focus();
        }

        /// <summary>
        /// Shows the selected entry's dates and the text of its ISO source. A null selection, as
        /// happens when ItemsSource is set to null, clears all three fields.
        /// </summary>
        private void LstsPDF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SPDF m = lstsPDF.SelectedItem as SPDF;
            if (m != null)
            {
                lblDatePDF.Text = m.Date_PDF.ToString();
                if (m.Path_ISOSource != "")
                {
                    lblDateISOSource.Text = m.Date_ISOSource.ToString();
                    // The source file is read from disk on every selection, so the text shown is
                    // the file's current content.
                    txtISOSource.Text = File.ReadAllText(m.Path_ISOSource);
                }
                else
                {
                    lblDateISOSource.Text = "N/A";
                    txtISOSource.Text = "No Data";
                }

            }
            else
            {
                lblDatePDF.Text = "";
                lblDateISOSource.Text = "";
                txtISOSource.Text = "";
            }
        }
        /// <summary>
        /// Creates the .sPDF files. It makes sure an output folder exists, requires a single source
        /// type, checks that no target file is in use, and collects line-id options through a
        /// dialog loop before building the files.
        /// </summary>
        private async void CmdCreatesPDFs_Click(object sender, RoutedEventArgs e)
        {
            // This is the same folder picker as CmdFolder_sPDF_Click. Cancelling it aborts the
            // creation.
            if (folder_sPDF == "" || !Directory.Exists(folder_sPDF))
            {
                //--: Show a folder browser
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                dialog.Title = "Select a Working Folder";
                dialog.IsFolderPicker = true;

                dialog.InitialDirectory = folder_sPDF.ReturnDefaultFolderifNotExists();
                dialog.AddToMostRecentlyUsedList = false;
                dialog.AllowNonFileSystemItems = false;
                dialog.DefaultDirectory = dialog.InitialDirectory;
                dialog.EnsureFileExists = true;
                dialog.EnsurePathExists = true;
                dialog.EnsureReadOnly = false;
                dialog.EnsureValidNames = true;
                dialog.Multiselect = false;
                dialog.ShowPlacesList = true;

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    folder_sPDF = dialog.FileName;
                    lblFolder_sPDF.Content = folder_sPDF;

                    ConfigSave("FOLDER_SPDF", folder_sPDF);

                    if (chkFolder_sPDF.IsChecked == true && sPDFs.Count() > 0)
                    {
                        if (Path.GetDirectoryName(sPDFs[0].Path_PDF) != folder_sPDF)
                        {
                            chkFolder_sPDF.IsChecked = false;
                        }
                    }
                }
                else return;
            }

            // The run needs one source type across all entries. That type is stored in the static
            // LineIDExtrOps.SOURCE_TYPE, which the later code compares with "IDF" and "PCF".
            var rs1 = sPDFs.Select(r => SPDF.GetISOType(r.Path_ISOSource)).Distinct();

            if (rs1.Count() == 1) LineIDExtrOps.SOURCE_TYPE = rs1.First();
            else
            {
                MessageBox.Show("Different types of ISO sources (IDF/PCF) are selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The targets are the names the files will get in the output folder. Any target held
            // by another program stops the run before a dialog opens.
            var filesExist = from r in sPDFs where MyFunctions.IsFileExistsAndInUsebyOther(Path.Combine(folder_sPDF, r.Name_PDF2 + ".sPDF"))== true select (r.Name_PDF2 + ".sPDF");
            if (filesExist.Count() > 0)
            {
                string msg = "Please close following files from other progam.\r\nThen, try again.\r\n";
                msg +=string.Join("\r\n", filesExist);
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            REF_FILES_TBLs.Clear();
            int fILE_ID = -1;
            // Reference ids start at 0 in Name_sPDF order. Example: three entries get ids 0, 1 and
            // 2. This ordering can differ from the Name_PDF order used for FILE_ID.
            foreach (var sPDF in sPDFs.OrderBy(r => r.Name_sPDF).ToList())
            {
                fILE_ID++;
                REF_FILES_TBLs.Add(new REF_FILES_TBL
                {
                    FILE_PATH = sPDF.Path_PDF,
                    FILE_ID = fILE_ID
                });
            }


            // Repeats until the options are accepted, with any review that is required also
            // accepted. Cancelling the options dialog ends the handler; a rejected review reopens
            // the options dialog with the values just entered.
            while (true)
            {
                // The first entry's source file is the sample the options dialog works on. This
                // needs a non-empty list, which holds whenever the create button was enabled by
                // matching.
                var isoSource_LStrings = File.ReadAllLines(sPDFs.First().Path_ISOSource).ToList();
                FrmLINEID frm = new FrmLINEID(CallingMyProgram, "PDF", LineIDExtrOps.SOURCE_TYPE, isoSource_LStrings)
                {
                    JOBNOs = this.JOBNOs,
                    JOBNO = this.JOBNO,
                    OPT_IDF_LINEID = LineIDExtrOps.OPT_IDF_LINEID,
                    OPT_PCF_LINEID = LineIDExtrOps.OPT_PCF_LINEID,
                    ATT_PCF_LINEID = LineIDExtrOps.ATT_PCF_LINEID,
                    LINE_ID_SPLIT = LineIDExtrOps.LINE_ID_SPLIT,
                    LINE_ID_START = LineIDExtrOps.LINE_ID_START,
                    LINE_ID_LENGTH = LineIDExtrOps.LINE_ID_LENGTH,
                    LINE_ID_LENGTH2 = LineIDExtrOps.LINE_ID_LENGTH2,
                    LINE_ID_DELIMITER = LineIDExtrOps.LINE_ID_DELIMITER,
                    LINE_ID_FLUID = LineIDExtrOps.SOURCE_TYPE == "IDF" ? LineIDExtrOps.LINE_ID_FLUID_IDF : LineIDExtrOps.LINE_ID_FLUID_PCF,
                    LINE_ID_SERIAL = LineIDExtrOps.SOURCE_TYPE == "IDF" ? LineIDExtrOps.LINE_ID_SERIAL_IDF : LineIDExtrOps.LINE_ID_SERIAL_PCF,
                    LINE_ID_AREA = LineIDExtrOps.SOURCE_TYPE == "IDF" ? LineIDExtrOps.LINE_ID_AREA_IDF : LineIDExtrOps.LINE_ID_AREA_PCF,
                    CMBLINE_ID_ORDER = LineIDExtrOps.CMBLINE_ID_ORDER,
                    CHK_IDF_AREA = LineIDExtrOps.CHK_IDF_AREA,
                    CHK_PCF_AREA = LineIDExtrOps.CHK_PCF_AREA,
                    COMP_PCF_AREA = LineIDExtrOps.COMP_PCF_AREA,
                    COMP_PCF_FLUID = LineIDExtrOps.COMP_PCF_FLUID,
                    COMP_PCF_LINE = LineIDExtrOps.COMP_PCF_LINE,

                };

                // The same list instance is shared, so the dialogs work on the table this class
                // later passes to the parsers.
                frm.REF_FILES_TBLs = REF_FILES_TBLs;

                frm.ShowDialog();

                JOBNO = frm.JOBNO;
                // The values are copied back before the Result check, so edits made in a cancelled
                // dialog still stay in LineIDExtrOps.
                LineIDExtrOps.OPT_IDF_LINEID = frm.OPT_IDF_LINEID;
                LineIDExtrOps.OPT_PCF_LINEID = frm.OPT_PCF_LINEID;
                LineIDExtrOps.ATT_PCF_LINEID = frm.ATT_PCF_LINEID;
                LineIDExtrOps.LINE_ID_DELIMITER = frm.LINE_ID_DELIMITER;
                if (LineIDExtrOps.SOURCE_TYPE == "IDF")
                {
                    LineIDExtrOps.LINE_ID_FLUID_IDF = frm.LINE_ID_FLUID;
                    LineIDExtrOps.LINE_ID_SERIAL_IDF = frm.LINE_ID_SERIAL;
                    LineIDExtrOps.LINE_ID_AREA_IDF = frm.LINE_ID_AREA;
                }
                else
                {
                    LineIDExtrOps.LINE_ID_FLUID_PCF = frm.LINE_ID_FLUID;
                    LineIDExtrOps.LINE_ID_SERIAL_PCF = frm.LINE_ID_SERIAL;
                    LineIDExtrOps.LINE_ID_AREA_PCF = frm.LINE_ID_AREA;
                }
                LineIDExtrOps.LINE_ID_SPLIT = frm.LINE_ID_SPLIT;
                LineIDExtrOps.LINE_ID_START = frm.LINE_ID_START;
                LineIDExtrOps.LINE_ID_LENGTH = frm.LINE_ID_LENGTH;
                LineIDExtrOps.LINE_ID_LENGTH2 = frm.LINE_ID_LENGTH2;
                LineIDExtrOps.CMBLINE_ID_ORDER = frm.CMBLINE_ID_ORDER;
                LineIDExtrOps.CHK_IDF_AREA = frm.CHK_IDF_AREA;
                LineIDExtrOps.CHK_PCF_AREA = frm.CHK_PCF_AREA;
                LineIDExtrOps.COMP_PCF_AREA = frm.COMP_PCF_AREA;
                LineIDExtrOps.COMP_PCF_FLUID = frm.COMP_PCF_FLUID;
                LineIDExtrOps.COMP_PCF_LINE = frm.COMP_PCF_LINE;

                if (!frm.Result) return;

                if (frm.IsReviewRequired)
                {
                    // line id review  
                    FrmLINEIDReview.rEF_FILES_TBLs = REF_FILES_TBLs;
                    // The review dialog takes its inputs through static members, so they must be
                    // set before it is constructed.
                    FrmLINEIDReview.IsUseAreaAsKey = LineIDExtrOps.IsAreaUsed;
                    FrmLINEIDReview.IsUsePipeSpecAsKey = LineIDExtrOps.IsPipeSpecUsed;

                    FrmLINEIDReview frm2 = new FrmLINEIDReview();
                    frm2.ShowDialog();
                    if (!frm2.Result)
                    {
                        continue;
                    }
                }

                // END
                break;
            }


            lblStatus.Text = "sPDFs are being created...";
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await Create_sPDFsAsysnc(progress);
            progress.ProgressChanged -= ReportProgress;

            pbProgress.Value = 0;

            lblStatus.Text = "sPDF creation completed.";
            // An entry whose Path_sPDF is still empty after creation is counted as a failure in
            // the second message.
            int ii = sPDFs.Where(r => r.Path_sPDF != "").Count();
            MessageBox.Show(ii.ToString() + " sPDF files have been created at [" + folder_sPDF + "].", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

            ii = sPDFs.Where(r => r.Path_sPDF == "").Count();
            if (ii > 0)
            {
                string msg = "";
                msg = ii.ToString() + " sPDF files could NOT created.";
                msg += "\r\nEnsure any sPDF file is being used by other software.";
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // sPDFs is a plain List with no change notification, so the view must be refreshed to
            // show the new paths.
            lstsPDF.Items.Refresh();

            // The button stays off after a run until ChkFolder_sPDF_Click finds a reason to enable
            // it again.
            cmdCreatesPDFs.IsEnabled = false;

        }
        /// <summary>
        /// Builds one .sPDF per entry in parallel. progress must not be null, because it is called
        /// without a null check.
        /// </summary>
        public async Task Create_sPDFsAsysnc(IProgress<ProgressReportModel> progress)
        {
            var report = new ProgressReportModel();
            // The folder is read from the label before Task.Run, because a WPF control may only be
            // read on its own thread. The label is kept equal to folder_sPDF wherever either one
            // changes.
            string folderName = (string)lblFolder_sPDF.Content;
            int ii = 0;
            await Task.Run(() =>
            {
                Parallel.ForEach(sPDFs, (sPDF) =>
                {
                    // Placeholders passed by ref to the parsers. Any value a parser leaves
                    // untouched shows up as-is in LINE_NO5.
                    string l = "_";
                    string n = "-_-";
                    string idx = "_";

                    List<string> isoSource_LStrings;
                    // If the source type is neither IDF nor PCF, no parser runs and the
                    // placeholders are used unchanged.
                    if (LineIDExtrOps.SOURCE_TYPE == "IDF")
                    {
                        isoSource_LStrings = File.ReadAllLines(sPDF.Path_ISOSource, Encoding.UTF8).ToList();
                        SPDF.ReturnLineClassnNumberfrom_IDF(isoSource_LStrings, sPDF.Name_PDF, REF_FILES_TBLs,
                            LineIDExtrOps.OPT_IDF_LINEID,
                            LineIDExtrOps.IsAreaUsed,
                            LineIDExtrOps.LINE_ID_DELIMITER,
                            LineIDExtrOps.LINE_ID_FLUID_IDF,
                            LineIDExtrOps.LINE_ID_SERIAL_IDF,
                            LineIDExtrOps.LINE_ID_AREA_IDF,
                            LineIDExtrOps.LINE_ID_SPLIT,
                            LineIDExtrOps.CMBLINE_ID_ORDER,
                            LineIDExtrOps.LINE_ID_START,
                            LineIDExtrOps.LINE_ID_LENGTH,
                            LineIDExtrOps.LINE_ID_LENGTH2,
                            ref l,
                            ref n,
                            ref idx
                            );
                    }
                    else if (LineIDExtrOps.SOURCE_TYPE == "PCF")
                    {
                        List<string> pcfSource_LStrings = File.ReadAllLines(sPDF.Path_ISOSource, Encoding.UTF8).ToList();
                        SPDF.ReturnLineClassnNumberfrom_PCF(pcfSource_LStrings, sPDF.Name_PDF, REF_FILES_TBLs,
                            LineIDExtrOps.OPT_PCF_LINEID,
                            LineIDExtrOps.ATT_PCF_LINEID,
                            LineIDExtrOps.IsAreaUsed,
                            LineIDExtrOps.LINE_ID_DELIMITER,
                            LineIDExtrOps.LINE_ID_FLUID_PCF,
                            LineIDExtrOps.LINE_ID_SERIAL_PCF,
                            LineIDExtrOps.LINE_ID_AREA_PCF,
                            LineIDExtrOps.LINE_ID_SPLIT,
                            LineIDExtrOps.CMBLINE_ID_ORDER,
                            LineIDExtrOps.LINE_ID_START,
                            LineIDExtrOps.LINE_ID_LENGTH,
                            LineIDExtrOps.LINE_ID_LENGTH2,
                            LineIDExtrOps.COMP_PCF_AREA,
                            LineIDExtrOps.COMP_PCF_FLUID,
                            LineIDExtrOps.COMP_PCF_LINE,
                            ref l,
                            ref n,
                            ref idx
                            );
                    }

                    // The result has the form l-n-idx-N/A. An empty l, or one left at "_", becomes
                    // N/A, and hyphens in idx become ^. Example: l "10", n "AB-100" and idx "1-2"
                    // give "10-AB-100-1^2-N/A".
                    sPDF.LINE_NO5 = ((l == "_" || l == "") ? "N/A" : l) + "-" + n + "-" + idx.Replace("-", "^") +"-N/A";

                    sPDF.Company = company.ToString();
                    sPDF.NorthDir = NorthDir;

                    // With spec tables present, the job number and both key flags are applied.
                    // Otherwise only the output folder is passed.
                    if (S_LINE_SPEC_TBLs != null && S_LINE_SPEC_TBLs.Count > 0)
                    {
                        sPDF.PRJ_NAME = JOBNO;

                        sPDF.Creat(sPDF.Path_ISOSource, folderName, sPDF.Name_PDF2 + ".sPDF", this.S_LINE_SPEC_TBLs, this.S_PIPE_SPEC_TBLs, this.S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                            LineIDExtrOps.IsAreaUsed, LineIDExtrOps.IsPipeSpecUsed);
                    }
                    else
                    {
                        sPDF.Creat(folderName);
                    }

                    ii++;
                    // Report progress
                    report.PercentageComplete = ii * 100 / sPDFs.Count;
                    progress.Report(report);

                });
            });
        }


        /// <summary>
        /// Invoked on the UI thread through the Progress instance, so it can set the bar directly.
        /// </summary>
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            pbProgress.Value = e.PercentageComplete;
        }

        /// <summary>
        /// Checking the box ties the output folder to the PDF folder and disables the folder
        /// button, and the state is persisted as "True" or "False".
        /// </summary>
        private void ChkFolder_sPDF_Click(object sender, RoutedEventArgs e)
        {
            cmdFolder_sPDF.IsEnabled = !chkFolder_sPDF.IsChecked.Value;

            ConfigSave("CHKFOLDER_SPDF", chkFolder_sPDF.IsChecked.Value.ToString());

            if (chkFolder_sPDF.IsChecked.Value == true)
            {
                folder_sPDF = folder_PDF;
                lblFolder_sPDF.Content = folder_sPDF;

                ConfigSave("FOLDER_SPDF", folder_sPDF);
            }

            // When every entry is matched, the create button is enabled again if nothing has been
            // created yet, or if the first created file sits in a different folder from the
            // current output folder.
            if (sPDFs.Count > 0 && sPDFs.Where(r => r.Path_ISOSource == "").Count() == 0)
            {
                string tmpStr = sPDFs[0].Path_sPDF;
                if (tmpStr == "")
                {
                    cmdCreatesPDFs.IsEnabled = true;
                }
                else if (tmpStr != "" && Path.GetDirectoryName(sPDFs[0].Path_sPDF).ToUpper() != folder_sPDF.ToUpper())
                {
                    cmdCreatesPDFs.IsEnabled = true;
                }

            }
        }
        private void CmdClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Writes the choice to the static NorthDir, which each sPDF picks up when it is created.
        /// </summary>
        private void cmbNorth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NorthDir = cmbNorth.SelectedItem as string;
        }

        /// <summary>
        /// Reapplies the shared north direction once the window is shown, then looks for a helper
        /// executable. Its folder is derived from the assembly's folder by swapping known program
        /// folder names for the helper's folder name, and a Debug build uses a fixed install path
        /// instead.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            cmbNorth.SelectedItem = NorthDir;


            string xmlPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (xmlPath.EndsWith(@"\Debug"))
            {
                xmlPath = @"C:\Program Files\Example Software Inc\PDFDowngrader15";
            }
            xmlPath = xmlPath.Replace(@"\S-Report#", "\\PDFDowngrader15");
            xmlPath = xmlPath.Replace(@"\S-Gen#", "\\PDFDowngrader15");
            xmlPath = xmlPath.Replace(@"\sPDFViewer", "\\PDFDowngrader15");
            xmlPath = Path.Combine(xmlPath, "PDF Downgrader15.exe");
            // The Tools menu is shown only when the executable exists, and its Tag keeps the full
            // path for the click handler.
            if (File.Exists(xmlPath))
            {
                mnuTools.Visibility = Visibility.Visible;
                mnuLauchPDFDowngrader15.Tag = xmlPath;
            }
            else
            {
                mnuTools.Visibility = Visibility.Collapsed;
            }

        }

        private void mnuLauchPDFDowngrader15_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only through the visible menu, which is shown only after the Tag has been
            // set to the executable path.
            System.Diagnostics.Process.Start(mnuLauchPDFDowngrader15.Tag.ToString());
        }
    }
}
