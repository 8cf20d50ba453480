/*
 * Turns a batch of PDF drawings into .sPDF files, and reopens saved .sPDF files to edit them. PDFs
 * come from a file dialog or a drag-drop and are checked for unreadable files and page counts.
 * Multi-page PDFs can be split into one file per page, and each PDF is then matched to a .idf or
 * .pcf source in the same folder; creation is enabled only when every PDF has a source. Creation
 * gathers line-ID settings, builds the files on worker threads and switches to modify mode, where
 * edits stay flagged until saved. sPDFs, the two folder fields, IsGA and IsModify are shared by
 * every handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;


using Microsoft.WindowsAPICodePack.Dialogs;
using PDFtoImage;
using SkiaSharp;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace RalleTro 
{
    /// <summary>
    /// FrmSPDFCreator.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSPDFCreator : Window
    {
        /// <summary>
        /// Job numbers handed to the line-ID dialog during creation; JOBNO is the selected one,
        /// read back from that dialog and written into each sPDF's PRJ_NAME whenever spec tables
        /// are loaded.
        /// </summary>
        public List<string> JOBNOs { get; set; } = new List<string>();
        public string JOBNO { get; set; } = "";
        /// <summary>
        /// Rebuilt on every creation run with one row per sPDF, FILE_ID counting up from 0 in
        /// Name_sPDF order; the same list instance goes to the line-ID and review dialogs and to
        /// the IDF and PCF parsers, so they all see one numbering.
        /// </summary>
        public List<REF_FILES_TBL> REF_FILES_TBLs { get; set; } = new List<REF_FILES_TBL>();

        /// <summary>
        /// Spec tables supplied by the caller. A non-empty S_LINE_SPEC_TBLs is what switches
        /// creation and modification to the overloads that also take design data and set PRJ_NAME;
        /// when it is null or empty the plain save paths are used. The pipe and insulation lists
        /// travel with it.
        /// </summary>
        public List<S_LINE_SPEC_TBL> S_LINE_SPEC_TBLs = new List<S_LINE_SPEC_TBL>();
        public List<S_PIPE_SPEC_TBL> S_PIPE_SPEC_TBLs = new List<S_PIPE_SPEC_TBL>();
        public List<S_INSUL_SPEC_TBL> S_INSUL_SPEC_TBLs = new List<S_INSUL_SPEC_TBL>();

        /// <summary>
        /// Working set for whichever load path ran last; each load handler clears it first, so the
        /// window holds one batch at a time. Splitting, matching, creating and saving all change
        /// these objects in place, and the list view shows a sorted view of this list.
        /// </summary>
        private List<SPDF> sPDFs = new List<SPDF>();

        MyPrograms CallingMyProgram = MyPrograms.NONE;
        private Companies company = Companies.NONE;

        /// <summary>
        /// Output folder for new .sPDF files. Create_sPDFsAsysnc takes the folder from
        /// lblFolder_sPDF rather than from this field, so the handlers set both together.
        /// </summary>
        public string Folder_sPDF;
        public string Folder_PDF { get; set; } = "";

        /// <summary>
        /// Mirrors chkFolder_sPDF: when true the output folder follows the folder of the loaded
        /// files and the folder-picker button is disabled.
        /// </summary>
        public bool IsFolder_PDF = false;

        /// <summary>
        /// Set by the GA load path and cleared by the other two. GA batches skip source matching
        /// and line-ID extraction, and the detail pane shows a rendered image with an editable
        /// line-number box instead of the source text.
        /// </summary>
        public bool IsGA { get; set; } = false;

        private bool isModify = false;
        /// <summary>
        /// Changing the mode rebuilds the list columns and locks the north-direction combo while
        /// modifying. The backing field is set before ShowListViewColumns runs because that method
        /// reads the property.
        /// </summary>
        public bool IsModify
        {
            get { return isModify; }
            set
            {
                isModify = value;

                ShowListViewColumns(value);

                if (value) cmbNorth.IsEnabled = false;
                else cmbNorth.IsEnabled = true;
            }
        }
        /// <summary>
        /// Static, so the last north choice carries over to every later instance of this window in
        /// the process; each SGenM built during creation or modify loading is constructed with it.
        /// </summary>
        public static string NorthDir { get; set; } = "-X";

        /// <summary>
        /// Copies the caller's folders and options into the window. The folder label is filled only
        /// when the output folder exists, and the project-spec label is hidden when the caller is
        /// sPDFViewer. Assigning cmbNorth.SelectedItem raises cmbNorth_SelectionChanged, which
        /// writes the same value back into NorthDir.
        /// </summary>
        public FrmSPDFCreator(MyPrograms _callingMyProgram, string _PRJSPEC_MDB_PATH, Companies _company, string folder_PDF,
            bool isFolder_PDF, string folder_sPDF)
        {
            InitializeComponent();

            this.CallingMyProgram = _callingMyProgram;
            this.company = _company;
         
            Folder_PDF = folder_PDF;
            IsFolder_PDF = isFolder_PDF;
            chkFolder_sPDF.IsChecked = IsFolder_PDF;
            // The folder button is always the opposite of the same-folder check, the same rule
            // ChkFolder_sPDF_Click keeps later.
            cmdFolder_sPDF.IsEnabled = !IsFolder_PDF;

            Folder_sPDF = folder_sPDF;

            if (Folder_sPDF != "" && Directory.Exists(Folder_sPDF))
            {
                lblFolder_sPDF.Content = Folder_sPDF;
            }

            lblPrjSpecDB.Content = "PRJ SPEC DB: [" + _PRJSPEC_MDB_PATH + "]";

            if (CallingMyProgram != MyPrograms.sPDFViewer) lblPrjSpecDB.Visibility = Visibility.Visible;
            else lblPrjSpecDB.Visibility = Visibility.Collapsed;

            // The combo holds only these two values; a NorthDir outside them would leave it with
            // no selection.
            cmbNorth.Items.Clear();
            cmbNorth.Items.Add("-X");
            cmbNorth.Items.Add("-Z");

            cmbNorth.SelectedItem = NorthDir;
        }

        /// <summary>
        /// Loads PDFs for normal creation. Each chosen file becomes an SPDF stamped with its last
        /// write time, and the paths go on to ProcessforPDFsasync. Cancelling the dialog still
        /// empties the list view and sPDFs, and the method then stops at the empty check below.
        /// </summary>
        private async void MunSelectPDFFiles_Click(object sender, RoutedEventArgs e)
        {
            lstsPDF.ItemsSource = null;

            Microsoft.Win32.OpenFileDialog oFileD = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                InitialDirectory = Folder_PDF.ReturnDefaultFolderifNotExists()
            };

            sPDFs.Clear();
            List<string> filePaths = new List<string>();

            oFileD.Filter = "PDF files (*.pdf)|*.pdf";

            if (oFileD.ShowDialog() == true)
            {
                // The answer starts as Cancel so the question is asked only for the first file
                // that looks prefixed; its Yes or No then applies to every later file in the same
                // selection.
                MessageBoxResult ans = MessageBoxResult.Cancel;

                foreach (string filename in oFileD.FileNames)
                {
                    string tmpStr = Path.GetFileName(filename);

                    // A name counts as prefixed when its first three characters are numeric and
                    // the character returned by Mid(4, 1) is an underscore; Left(4) is what the
                    // message shows as the prefix.
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Cancel)
                    {
                        ans = MessageBox.Show("'" + tmpStr.Left(4) + "' seems a prefix added by ExoStressG#" +
                            "\rDo you want to remove it?", "Confirmation",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    string newPath;
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Yes)
                    {
                        // Right(Length - 4) keeps everything after the first four characters; a
                        // 9-character name such as 123_A.pdf keeps its last 5, A.pdf.
                        newPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename).Right(Path.GetFileName(filename).Length - 4));
                        // The file is renamed on disk before it is loaded, dropping its first four
                        // characters. If a file with the shorter name already exists, the file
                        // keeps its original name.
                        if (File.Exists(newPath)) newPath = filename;
                        else File.Move(filename, newPath);
                    }
                    else
                    {
                        newPath = filename;
                    }

                    // The date is read from newPath, the file that exists on disk after any
                    // rename.
                    sPDFs.Add(new SPDF(newPath) { Date_PDF = File.GetLastWriteTime(newPath) });
                    filePaths.Add(newPath);
                }

                chkFolder_sPDF.IsEnabled = true;
            }

            // Reached with an empty list when the dialog was cancelled.
            if(sPDFs.Count == 0) return;

            // nonStandardFiles를 넘겨서 경고창 표시
            if (MyLicense.Company == Companies.PRIVALOR)
            {
                // For the one company value tested on MyLicense.Company, names are checked for the
                // revision pattern first, and any non-conforming name stops the load. The message
                // lists at most ten sorted names plus a count of the rest: 13 bad names show ten
                // and '... and 3 more files.'
                List<string> nonStandardFiles = SPDF.GetNonStandardNames(filePaths.Select(r => Path.GetFileNameWithoutExtension(r)).OrderBy(r => r).ToList());

                if (nonStandardFiles.Count > 0)
                {
                    string msg = $"The following files [{nonStandardFiles.Count}] do not follow the standard revision format [_R?]:\r\n\r\n" 
                        + string.Join("\r\n", nonStandardFiles.Take(10));

                    if (nonStandardFiles.Count > 10) msg += $"\r\n... and {nonStandardFiles.Count - 10} more files.";

                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // Splitting, source matching and display happen in ProcessforPDFsasync, which the
            // drag-drop path also uses.
            await ProcessforPDFsasync(filePaths);
        }

        /// <summary>
        /// Pairs each SPDF with one .idf or .pcf file from the top level of folder_ISOSource by
        /// running six name rules in turn, each on a background thread with Parallel.ForEach. Only
        /// the first rule looks at every item; later rules take only items whose Path_ISOSource is
        /// still empty, so a stricter match is never replaced by a looser one. A rule assigns a
        /// source only when exactly one candidate fits; none or several leave the item for the next
        /// rule. Returns true only when the list is non-empty and every item ended with a source.
        /// </summary>
        public static async Task<bool> Find_ISOSourcesAsync(IProgress<ProgressReportModel> progress, string folder_ISOSource,
            List<SPDF> _sPDFs)
        {
            ProgressReportModel report = new ProgressReportModel();

            bool isOkay = true;

            List<string> files = new List<string>();

            // Both extensions are pooled into one candidate list; which type a PDF gets depends
            // only on the name rules.
            files = Directory.GetFiles(folder_ISOSource, "*.idf", SearchOption.TopDirectoryOnly).ToList();
            files.AddRange(Directory.GetFiles(folder_ISOSource, "*.pcf", SearchOption.TopDirectoryOnly).ToList());

            // Candidates are upper-cased full paths, so the rules below compare the PDF names with
            // upper-case file names using ordinal string equality.
            files = files.Select(r => r.ToUpper()).ToList();

            // Counter and report object shared by all six passes: progress is matches so far times
            // 100 divided by the total, so 3 matches out of 8 PDFs gives 300 / 8 = 37 with integer
            // division. Unmatched items never advance it, so the bar can stop below 100.
            int ii = 0;

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs, (sPDF) =>
                {
                    // Rule 1: the candidate's file name without extension equals Name_PDF2_Org
                    // exactly.
                    var tmpFiles = files.Where(r => sPDF.Name_PDF2_Org == Path.GetFileNameWithoutExtension(r));

                    if (tmpFiles.Count() == 1)
                    {
                        // A match records the source path and its last write time and loads its
                        // text into the SPDF through ReaadISOSourcefromTextFile.
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // Rule 2: the part of Name_PDF2_Org before the first IdDelimiter equals the
                    // candidate's key from GetKeyFileName with the same delimiter, so anything
                    // after the delimiter on the PDF side is ignored.
                    var tmpFiles = files.Where(r => sPDF.Name_PDF2_Org.Split(SPDF.IdDelimiter).First() == r.GetKeyFileName(SPDF.IdDelimiter));

                    if (tmpFiles.Count() == 1)
                    {
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // Rule 3 looks only at .pcf files whose key ends in -PCF and is longer than
                    // four characters; the last four characters are cut off and the rest is
                    // compared with the first delimiter segment of Name_PDF2, not the Org name. A
                    // key of B1310-PCF becomes B1310.
                    var tmpFiles = files.Where(r => Path.GetExtension(r).ToUpper() == ".PCF" &&
                    r.GetKeyFileName(SPDF.IdDelimiter).EndsWith("-PCF") && 
                    r.GetKeyFileName(SPDF.IdDelimiter).Length > 4 &&
                    sPDF.Name_PDF2.Split(SPDF.IdDelimiter).First() == r.GetKeyFileName(SPDF.IdDelimiter).Left(r.GetKeyFileName(SPDF.IdDelimiter).Length - 4));

                    if (tmpFiles.Count() == 1)
                    {
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // Rule 4: the first delimiter segment of Name_PDF2 with every hyphen removed
                    // equals the key, so ISO-B1310 on the PDF side is compared as ISOB1310.
                    var tmpFiles = files.Where(r => sPDF.Name_PDF2.Split(SPDF.IdDelimiter).First().Replace("-", "") ==
                    r.GetKeyFileName(SPDF.IdDelimiter));

                    if (tmpFiles.Count() == 1)
                    {
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == ""), (sPDF) =>
                {
                    // Rule 5 is a prefix test: the PDF's original name starts with the candidate's
                    // name without extension. If two candidates are both prefixes of the same
                    // name, the count is two and nothing is assigned.
                    var tmpFiles = files.Where(r => sPDF.Name_PDF2_Org.StartsWith(Path.GetFileNameWithoutExtension(r)));

                    if (tmpFiles.Count() == 1)
                    {
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            await Task.Run(() =>
            {
                // Rule 6 applies only to PDFs whose original name starts with ISO. or ISO- and to
                // candidates starting with IDF. or IDF-. Both sides drop their first four
                // characters, and the PDF's remaining first segment must start with the
                // candidate's remaining key, so ISO-B1310 pairs with IDF-B1310 through B1310.
                Parallel.ForEach(_sPDFs.Where(r => r.Path_ISOSource == "" &&
                (r.Name_PDF2_Org.StartsWith("ISO.") || r.Name_PDF2_Org.StartsWith("ISO-"))), (sPDF) =>
                {
                    var tmpFiles = files.Where(r => (Path.GetFileNameWithoutExtension(r).StartsWith("IDF.") || Path.GetFileNameWithoutExtension(r).StartsWith("IDF-"))
                    && sPDF.Name_PDF2_Org.Split(SPDF.IdDelimiter).First().Substring(4).StartsWith(r.GetKeyFileName(SPDF.IdDelimiter).Substring(4)));

                    if (tmpFiles.Count() == 1)
                    {
                        sPDF.Path_ISOSource = tmpFiles.First();
                        sPDF.Date_ISOSource = File.GetLastWriteTime(tmpFiles.First());
                        sPDF.ReaadISOSourcefromTextFile(sPDF.Path_ISOSource);

                        ii++;

                        report.PercentageComplete = (ii * 100) / _sPDFs.Count;
                        progress?.Report(report);
                    }
                });
            });

            // An empty input list counts as a failure, so the create button stays disabled when
            // nothing was loaded.
            if (_sPDFs.Count > 0 && _sPDFs.Where(r => r.Path_ISOSource == "").Count() == 0) 
                isOkay = true;
            else
                isOkay = false;

            return isOkay;
        }

        /// <summary>
        /// Lets the user pick the output folder. If the same-folder option is on and the chosen
        /// folder differs from the folder of the first loaded PDF, the check box is cleared,
        /// because output and input folders no longer match. Cancelling changes nothing, and focus
        /// returns to the window in either case.
        /// </summary>
        private void CmdFolder_sPDF_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog();

            dialog.Title = "Select a Working Folder";
            dialog.IsFolderPicker = true;
            dialog.InitialDirectory = Folder_sPDF.ReturnDefaultFolderifNotExists();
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
                Folder_sPDF = dialog.FileName;

                lblFolder_sPDF.Content = Folder_sPDF;

                if (chkFolder_sPDF.IsChecked == true && sPDFs.Count() > 0)
                {
                    if (Path.GetDirectoryName(sPDFs[0].Path_PDF) != Folder_sPDF)
                    {
                        chkFolder_sPDF.IsChecked = false;
                    }
                }
            }

            this.Focus();
        }

        /// <summary>
        /// Fills the detail pane for the selected SPDF. Blue text in the date or line-number box
        /// marks an edit typed but not applied, so those edits are committed first by calling the
        /// KeyDown handlers with a null sender. That branch finds its target through
        /// grpsPDFInfo.Tag, which at this point still names the previously shown item.
        /// </summary>
        private void LstsPDF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtISOInDate.Foreground == Brushes.Blue)
            {
                txtISOInDate_KeyDown(null, null);
            }

            if (txtGALineNo.Foreground == Brushes.Blue)
            {
                txtGALineNo_KeyDown(null, null);
            }

            // Tag is cleared only after the commits above; clearing it first would make the
            // null-sender branches skip the pending edit.
            grpsPDFInfo.Tag = null;

            if (lstsPDF.SelectedItem is SPDF sPDF)
            {
                lblDatePDF.Text = sPDF.Date_PDF.ToString();

                // Date_Design stays at DateTime.MinValue until a received date is set, and then
                // the PDF file date is offered instead, both as yyyy-MM-dd.
                if(sPDF.Date_Design != DateTime.MinValue)
                {
                    txtISOInDate.Text = sPDF.Date_Design.ToString("yyyy-MM-dd"); 
                }
                else
                {
                    txtISOInDate.Text = sPDF.Date_PDF.ToString("yyyy-MM-dd");
                }

                // Assigning Text raises TextChanged, which turns the box blue; resetting it to
                // black keeps a freshly loaded value from counting as an unsaved edit.
                txtISOInDate.Foreground = Brushes.Black;
                grpsPDFInfo.Tag = sPDF.Name_PDF;

                if (IsGA || IsModify)
                {
                    // GA and modify batches show a rendered image of the sPDF; stored line numbers
                    // are pipe-separated and shown comma-separated, the separator that
                    // txtGALineNo_KeyDown splits on.
                    SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, false, false, true);

                    txtGALineNo.Text = sPDF.LINE_NO.Replace('|',',');
                    txtGALineNo.ToolTip = "Line No format: Fluid-Serial No\nMultiple line numbers may be separated by commas.\nExample: GAS-1001, GAS-1002" +
                        "\n\nWhen edited, the text changes to blue.\nPress Enter to apply the update.";
                    // Reset to black for the same TextChanged reason as the date box.
                    txtGALineNo.Foreground = Brushes.Black;
                }
                else
                {
                    // In create mode the pane shows the raw text of the matched source file, read
                    // from disk on each selection, or No Data when matching failed.
                    if (sPDF.Path_ISOSource != "")
                    {
                        txtISOSource.Text = File.ReadAllText(sPDF.Path_ISOSource);
                    }
                    else
                    {
                        txtISOSource.Text = "No Data";
                    }
                }

                txtISOInDate.IsEnabled = true;
                txtGALineNo.IsEnabled = true;
                chkSameDateforAll.IsEnabled = true;
            }
            else
            {
                // With no selection every editor is cleared and disabled and the preview image
                // removed.
                lblDatePDF.Text = "";
                txtISOSource.Text = "";
                txtISOInDate.Text = "";
                txtGALineNo.Text = "";
                txtISOInDate.IsEnabled = false;
                txtGALineNo.IsEnabled = false;
                chkSameDateforAll.IsEnabled = false;
                imgPDF.Source = null;
            }
        }

        /// <summary>
        /// Runs creation end to end: make sure an output folder exists, check that all sources
        /// share one type, refuse while any target .sPDF is open elsewhere, number the files,
        /// collect line-ID settings through dialogs, then create in the background and switch the
        /// window to modify mode.
        /// </summary>
        private async void CmdCreatesPDFs_Click(object sender, RoutedEventArgs e)
        {
            // The folder picker appears only when no existing output folder is set; cancelling it
            // abandons creation.
            if(Folder_sPDF == "" || !Directory.Exists(Folder_sPDF))
            {
                var dialog = new CommonOpenFileDialog();

                dialog.Title = "Select a Working Folder";
                dialog.IsFolderPicker = true;
                dialog.InitialDirectory = Folder_sPDF.ReturnDefaultFolderifNotExists();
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
                    Folder_sPDF = dialog.FileName;

                    lblFolder_sPDF.Content = Folder_sPDF;

                    if (chkFolder_sPDF.IsChecked == true && sPDFs.Count() > 0)
                    {
                        if (Path.GetDirectoryName(sPDFs[0].Path_PDF) != Folder_sPDF)
                        {
                            chkFolder_sPDF.IsChecked = false;
                        }
                    }
                }
                else return;
            }
            if (!IsGA)
            {
                // All sources must share one type because LineIDExtrOps.SOURCE_TYPE is a single
                // static value that picks the IDF or PCF parser for the whole batch; a mix of .idf
                // and .pcf stops here.
                var source_Types = sPDFs.Select(r => SPDF.GetISOType(r.Path_ISOSource)).Distinct();
                if (source_Types.Count() == 1) LineIDExtrOps.SOURCE_TYPE = source_Types.First();
                else
                {
                    MessageBox.Show("Different types of ISO sources (IDF/PCF) are selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            // Target paths are Folder_sPDF plus Name_PDF2 with a .sPDF extension, the same name
            // Create_sPDFsAsysnc passes to Creat; any that exist and are locked by another program
            // are listed and creation stops.
            var sPDFs_sPDFPath = sPDFs.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(Path.Combine(Folder_sPDF, r.Name_PDF2 + ".sPDF"))).Select(r => r.Name_PDF2 + ".sPDF");

            if (sPDFs_sPDFPath.Count() > 0)
            {
                string msg = "Please close following files from other progam." + "\r\n" + "Then, try again." + "\r\n";

                msg += string.Join("\r\n", sPDFs_sPDFPath);

                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            REF_FILES_TBLs.Clear();

            // Starting at -1 and incrementing before use numbers the rows 0, 1, 2 in Name_sPDF
            // order; for files named C, A and B, A gets 0, B gets 1 and C gets 2.
            int fILE_ID = -1;

            foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_sPDF))
            {
                fILE_ID++;

                REF_FILES_TBLs.Add(new REF_FILES_TBL()
                {
                    FILE_PATH = sPDF.Path_PDF,
                    FILE_ID = fILE_ID
                });
            }

            if (!IsGA)
            {
                // The loop lets a rejected review return to the settings dialog, already filled
                // with the settings just entered, instead of abandoning creation.
                while (true)
                {
                    // The settings dialog gets the first sPDF's source lines as its sample; the
                    // single-type check above is what lets one sample stand for the batch.
                    List<string> isoSource_LStrings = File.ReadAllLines(sPDFs.First().Path_ISOSource).ToList();

                    FrmLINEID frmLineID = new FrmLINEID(CallingMyProgram, "PDF", LineIDExtrOps.SOURCE_TYPE, isoSource_LStrings)
                    {
                        JOBNOs = JOBNOs,
                        JOBNO = JOBNO,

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

                        REF_FILES_TBLs = REF_FILES_TBLs
                    };

                    frmLineID.ShowDialog();

                    JOBNO = frmLineID.JOBNO;

                    // Settings are copied back into the static LineIDExtrOps before Result is
                    // checked, so values entered in a cancelled dialog are still kept for the next
                    // run. Fluid, serial and area go to the IDF or PCF slots by SOURCE_TYPE, the
                    // same slots they were read from.
                    LineIDExtrOps.OPT_IDF_LINEID = frmLineID.OPT_IDF_LINEID;
                    LineIDExtrOps.OPT_PCF_LINEID = frmLineID.OPT_PCF_LINEID;

                    LineIDExtrOps.ATT_PCF_LINEID = frmLineID.ATT_PCF_LINEID;
                    LineIDExtrOps.LINE_ID_DELIMITER = frmLineID.LINE_ID_DELIMITER;

                    if (LineIDExtrOps.SOURCE_TYPE == "IDF")
                    {
                        LineIDExtrOps.LINE_ID_FLUID_IDF = frmLineID.LINE_ID_FLUID;
                        LineIDExtrOps.LINE_ID_SERIAL_IDF = frmLineID.LINE_ID_SERIAL;
                        LineIDExtrOps.LINE_ID_AREA_IDF = frmLineID.LINE_ID_AREA;
                    }
                    else
                    {
                        LineIDExtrOps.LINE_ID_FLUID_PCF = frmLineID.LINE_ID_FLUID;
                        LineIDExtrOps.LINE_ID_SERIAL_PCF = frmLineID.LINE_ID_SERIAL;
                        LineIDExtrOps.LINE_ID_AREA_PCF = frmLineID.LINE_ID_AREA;
                    }

                    LineIDExtrOps.LINE_ID_SPLIT = frmLineID.LINE_ID_SPLIT;
                    LineIDExtrOps.LINE_ID_START = frmLineID.LINE_ID_START;
                    LineIDExtrOps.LINE_ID_LENGTH = frmLineID.LINE_ID_LENGTH;
                    LineIDExtrOps.LINE_ID_LENGTH2 = frmLineID.LINE_ID_LENGTH2;

                    LineIDExtrOps.CMBLINE_ID_ORDER = frmLineID.CMBLINE_ID_ORDER;

                    LineIDExtrOps.CHK_IDF_AREA = frmLineID.CHK_IDF_AREA;
                    LineIDExtrOps.CHK_PCF_AREA = frmLineID.CHK_PCF_AREA;

                    LineIDExtrOps.COMP_PCF_AREA = frmLineID.COMP_PCF_AREA;
                    LineIDExtrOps.COMP_PCF_FLUID = frmLineID.COMP_PCF_FLUID;
                    LineIDExtrOps.COMP_PCF_LINE = frmLineID.COMP_PCF_LINE;

                    // Cancelling the settings dialog ends creation before anything is built.
                    if (!frmLineID.Result) return;

                    var isReviewRequired = frmLineID.IsReviewRequired;

                    frmLineID = null;

                    if (isReviewRequired)
                    {
                        // The review form is configured through static members before it is
                        // constructed, and it receives the same REF_FILES_TBLs rows built above.
                        FrmLINEIDReview.rEF_FILES_TBLs = REF_FILES_TBLs;
                        FrmLINEIDReview.IsUseAreaAsKey = LineIDExtrOps.IsAreaUsed;
                        FrmLINEIDReview.IsUsePipeSpecAsKey = LineIDExtrOps.IsPipeSpecUsed;

                        FrmLINEIDReview frmLINEIDReview = new FrmLINEIDReview();
                        frmLINEIDReview.ShowDialog();

                        if (!frmLINEIDReview.Result)
                        {
                            continue;
                        }

                        frmLINEIDReview = null;
                    }
                    break;
                }
            }

            lblStatus.Text = "sPDFs are being created...";

            // Progress<T> raises ProgressChanged on the thread that created it, here the UI
            // thread, so ReportProgress can set the progress bar although reports come from worker
            // threads.
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await Create_sPDFsAsysnc(progress);
            progress.ProgressChanged -= ReportProgress;

            pbProgress.Value = 0;

            lblStatus.Text = "sPDF creation completed.";

            // Success is judged per item by a non-empty Path_sPDF after Creat; items left empty
            // are counted as failures.
            int iii = sPDFs.Where(r => r.Path_sPDF != "").Count();
            MessageBox.Show(iii.ToString() + " sPDF files have been created at [" + Folder_sPDF + "].", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
            int ii = sPDFs.Where(r => r.Path_sPDF == "").Count();

            if (ii > 0)
            {
                string msg = "";

                msg = ii.ToString() + " sPDF files could NOT created.";
                msg += "\r\n" + "Ensure any sPDF file is being used by other software.";

                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            else
            {
                // Only when every item succeeded are the update flags cleared, so the new batch
                // starts in modify mode with nothing pending.
                IsModify = true;

                foreach (var sPDF in sPDFs)
                {
                    sPDF.IsTobeUpdated = false;
                }

                cmdModifysPDFs.Visibility = Visibility.Visible;
                cmdCreatesPDFs.Visibility = Visibility.Collapsed;
            }

            // In either outcome the window ends in modify layout with the create and save buttons
            // disabled, and the pane is refreshed by calling the selection handler directly.
            lstsPDF.Items.Refresh();
            cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
            cmdCreatesPDFs.IsEnabled = false;
            lblNameISOSource.Visibility = Visibility.Collapsed;
            txtISOSource.Visibility = Visibility.Collapsed;
            lblGALineNo.Visibility = Visibility.Visible;
            txtGALineNo.Visibility = Visibility.Visible;
            zborder.Visibility = Visibility.Visible;
            txtGALineNo.IsEnabled = true;
            txtISOInDate.IsEnabled = true;
            chkSameDateforAll.IsEnabled = false;
            IsModify = true;
            cmdCreatesPDFs.Visibility = Visibility.Collapsed;
            cmdModifysPDFs.Visibility = Visibility.Visible;
            cmdModifysPDFs.IsEnabled = false;

            LstsPDF_SelectionChanged(null, null);
        }

        /// <summary>
        /// Builds every sPDF in parallel on a worker thread. For non-GA items the source is parsed
        /// for number, class and line values by the parser chosen through
        /// LineIDExtrOps.SOURCE_TYPE, an SGenM model is built from the source text, and its boxes
        /// and length unit are copied into the SPDF before Creat writes the file. Progress is
        /// reported once per item whatever the outcome.
        /// </summary>
        public async Task Create_sPDFsAsysnc(IProgress<ProgressReportModel> progress)
        {
            var report = new ProgressReportModel();

            // The output folder is read from the label here, on the calling thread, because WPF
            // controls cannot be read from inside the Task.Run body below.
            string folderName = (string)lblFolder_sPDF.Content;

            int ii = 0;
            int fID = -1;

            await Task.Run(() =>
            {
                Parallel.ForEach(sPDFs, (sPDF) =>
                {
                    if (!IsGA)
                    {
                        // Placeholders kept when the parser sets nothing; with all three
                        // unchanged, LINE_NO5 becomes N/A--_--_-N/A.
                        string number = "_";
                        string classs = "-_-";
                        string line_NO4 = "_";

                        if (LineIDExtrOps.SOURCE_TYPE == "IDF")
                        {
                            List<string> isoSource_LStrings1 = File.ReadAllLines(sPDF.Path_ISOSource, Encoding.UTF8).ToList();

                            SPDF.ReturnLineClassnNumberfrom_IDF(isoSource_LStrings1, sPDF.Name_PDF, REF_FILES_TBLs, LineIDExtrOps.OPT_IDF_LINEID,
                                LineIDExtrOps.IsAreaUsed, LineIDExtrOps.LINE_ID_DELIMITER, LineIDExtrOps.LINE_ID_FLUID_IDF, LineIDExtrOps.LINE_ID_SERIAL_IDF, 
                                LineIDExtrOps.LINE_ID_AREA_IDF, LineIDExtrOps.LINE_ID_SPLIT, LineIDExtrOps.CMBLINE_ID_ORDER,
                                LineIDExtrOps.LINE_ID_START, LineIDExtrOps.LINE_ID_LENGTH, LineIDExtrOps.LINE_ID_LENGTH2, ref number, ref classs, ref line_NO4);
                        }
                        else if (LineIDExtrOps.SOURCE_TYPE == "PCF")
                        {
                            List<string> isoSource_LStrings1 = File.ReadAllLines(sPDF.Path_ISOSource, Encoding.UTF8).ToList();

                            SPDF.ReturnLineClassnNumberfrom_PCF(isoSource_LStrings1, sPDF.Name_PDF, REF_FILES_TBLs, LineIDExtrOps.OPT_PCF_LINEID,
                                LineIDExtrOps.ATT_PCF_LINEID, LineIDExtrOps.IsAreaUsed, LineIDExtrOps.LINE_ID_DELIMITER, LineIDExtrOps.LINE_ID_FLUID_PCF, 
                                LineIDExtrOps.LINE_ID_SERIAL_PCF, LineIDExtrOps.LINE_ID_AREA_PCF, LineIDExtrOps.LINE_ID_SPLIT, LineIDExtrOps.CMBLINE_ID_ORDER,
                                LineIDExtrOps.LINE_ID_START, LineIDExtrOps.LINE_ID_LENGTH, LineIDExtrOps.LINE_ID_LENGTH2, LineIDExtrOps.COMP_PCF_AREA, 
                                LineIDExtrOps.COMP_PCF_FLUID, LineIDExtrOps.COMP_PCF_LINE, ref number, ref classs, ref line_NO4);
                        }

                        // Interlocked.Increment gives each parallel item a distinct FILE_ID from 0
                        // to n - 1, but which item gets which number depends on thread scheduling,
                        // not on list order.
                        int myFID = System.Threading.Interlocked.Increment(ref fID);

                        sPDF.sGenM = new RalleTro.S_GenM.SGenM(NorthDir)
                        {
                            ISOSource = sPDF.ISOSource,
                            ISOTYPE = sPDF.ISOTYPE,
                            FILE_ID = myFID
                        };

                        sPDF.sGenM.Process("", myFID);

                        // Boxes are copied only when sReport is null and the model produced at
                        // least one box; otherwise the SPDF keeps its existing VBox and unit.
                        if (sPDF.sReport == null && sPDF.sGenM.VBoxes.Count() > 0)
                        {
                            sPDF.VBox.Update(sPDF.sGenM.VBoxes);

                            if (sPDF.ISOTYPE == "IDF")
                            {
                                // A units string beginning with IN in any case means inches;
                                // anything else, including an empty string, is taken as
                                // millimetres.
                                if (sPDF.sGenM.UNITS_IDF_CO_ORDS.ToUpper().StartsWith("IN")) sPDF.Unit_L = Unit_Ls.inch;
                                else sPDF.Unit_L = Unit_Ls.mm;
                            }
                            else
                            {
                                if (sPDF.sGenM.UNITS_PCF_CO_ORDS.ToUpper().StartsWith("IN")) sPDF.Unit_L = Unit_Ls.inch;
                                else sPDF.Unit_L = Unit_Ls.mm;
                            }
                        }

                        // Number falls back to N/A when blank or still the placeholder, and
                        // hyphens inside line_NO4 become ^ so the only hyphens in the result are
                        // the joins. Number 10, class A1 and line GAS-1001 give
                        // 10-A1-GAS^1001-N/A.
                        sPDF.LINE_NO5 = ((number == "_" || number == "") ? "N/A" : number) + "-" + classs + "-" + line_NO4.Replace("-", "^") + "-N/A";
                    }

                    sPDF.Company = company.ToString();
                    sPDF.NorthDir = NorthDir;

                    // With line-spec tables loaded, Creat also receives the spec and material
                    // tables and the area and pipe-spec key options; without them only the folder
                    // and GA flag are passed. GA items reach this point with no parsing or model
                    // building.
                    if (this.S_LINE_SPEC_TBLs != null && this.S_LINE_SPEC_TBLs.Count() > 0)
                    {
                        sPDF.PRJ_NAME = this.JOBNO;

                        sPDF.Creat(sPDF.Path_ISOSource, folderName, sPDF.Name_PDF2 + ".sPDF", 
                            S_LINE_SPEC_TBLs, S_PIPE_SPEC_TBLs, S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs, 
                            LineIDExtrOps.IsAreaUsed, LineIDExtrOps.IsPipeSpecUsed, IsGA);
                    }
                    else
                    {
                        sPDF.Creat(folderName, IsGA);
                    }

                    ii++;

                    // The shared report is overwritten per item; the fifth of 20 items reports 25.
                    report.PercentageComplete = (ii * 100) / sPDFs.Count;
                    progress.Report(report);
                });
            });
        }

        // 무엇인가를 수행하고, 이벤트로 정해진 작업(ReportProgress)을 바로 보고. 프로그램을 간단히 할 수 있따.
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            // Receives PercentageComplete from both Find_ISOSourcesAsync and Create_sPDFsAsysnc.
            pbProgress.Value = e.PercentageComplete;
        }

        /// <summary>
        /// Keeps the output folder tied to the input folder while checked. Outside modify mode the
        /// output folder becomes Folder_PDF; in modify mode both folders come from the first sPDF's
        /// path. Either way the create button is turned on when every item has a source and the
        /// first item has no sPDF yet, or has one in a folder other than the output folder,
        /// compared case-insensitively. This handler only ever enables the button.
        /// </summary>
        private void ChkFolder_sPDF_Click(object sender, RoutedEventArgs e)
        {
            cmdFolder_sPDF.IsEnabled = chkFolder_sPDF.IsChecked.Value ? false : true;

            IsFolder_PDF = chkFolder_sPDF.IsChecked.HasValue && chkFolder_sPDF.IsChecked.Value ? true : false;

            if (!IsModify)
            {
                if (chkFolder_sPDF.IsChecked.Value)
                {
                    Folder_sPDF = Folder_PDF;
                    lblFolder_sPDF.Content = Folder_sPDF;
                }

                if (sPDFs.Count() > 0 && sPDFs.Where(r => r.Path_ISOSource == "").Count() == 0)
                {
                    string sPDFPath = sPDFs[0].Path_sPDF;

                    if (sPDFPath == "")
                    {
                        cmdCreatesPDFs.IsEnabled = true;
                    }
                    else if (sPDFPath != "" && Path.GetDirectoryName(sPDFs[0].Path_sPDF).ToUpper() != Folder_sPDF.ToUpper())
                    {
                        cmdCreatesPDFs.IsEnabled = true;
                    }
                }
            }
            else if (IsModify && sPDFs.Count() > 0)
            {
                if (chkFolder_sPDF.IsChecked.Value)
                {
                    Folder_PDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                    Folder_sPDF = Folder_PDF;
                    lblFolder_sPDF.Content = Folder_sPDF;
                }

                if (sPDFs.Count() > 0 && sPDFs.Where(r => r.Path_ISOSource == "").Count() == 0)
                {
                    string sPDFPath = sPDFs[0].Path_sPDF;

                    if (sPDFPath == "")
                    {
                        cmdCreatesPDFs.IsEnabled = true;
                    }
                    else if (sPDFPath != "" && Path.GetDirectoryName(sPDFs[0].Path_sPDF).ToUpper() != Folder_sPDF.ToUpper())
                    {
                        cmdCreatesPDFs.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// In modify mode, items still flagged IsTobeUpdated hold edits that were never saved, so
        /// closing asks first; OK closes and drops them, Cancel keeps the window open.
        /// </summary>
        private void CmdClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsModify && sPDFs.Where(r => r.IsTobeUpdated).Count() > 0)
            {
                string msg = $"There are {sPDFs.Where(r => r.IsTobeUpdated).Count()} unsaved sPDFs.\r\nDo you want to close this window without saving them?";

                if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        /// <summary>
        /// Writes the static NorthDir that later SGenM models are built with; the combo is disabled
        /// while IsModify is true.
        /// </summary>
        private void cmbNorth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NorthDir = cmbNorth.SelectedItem as string;
        }

        /// <summary>
        /// Runs once the window is first drawn. It re-selects the saved north direction, looks for
        /// a helper executable by rewriting the running assembly's folder name, and stores the
        /// found path in the menu item's Tag for the launch handler. MyFunctions.IsMe() is checked
        /// afterwards and alone sets the final visibility of the Tools menu. The list columns are
        /// built last for the current mode.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            cmbNorth.SelectedItem = NorthDir;

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (path.EndsWith(@"\Debug")) // for TEST
            {
                path = @"C:\Program Files\Example Software Inc\PDFDowngrader15";
            }

            // Each of three known install folder names is swapped for the helper's folder; only
            // the one present in the path changes anything.
            path = path.Replace(@"\S-Report#", @"\PDFDowngrader15"); // 실행 중인 실행 파일에 따라서, 다름 - 실행파일에 따라서.. 접근 방법이 달라짐
            path = path.Replace(@"\S-Gen#", @"\PDFDowngrader15");
            path = path.Replace(@"\sPDFViewer", @"\PDFDowngrader15");

            path = Path.Combine(path, @"PDF Downgrader15.exe");

            if (File.Exists(path))
            {
                mnuTools.Visibility = Visibility.Visible;
                mnuLauchPDFDowngrader15.Tag = path;
            }
            else
            {
                mnuTools.Visibility = Visibility.Collapsed;
            }

            if (MyFunctions.IsMe())
            {
                mnuTools.Visibility = Visibility.Visible;
            }
            else
            {
                mnuTools.Visibility = Visibility.Collapsed;
            }

            ShowListViewColumns(IsModify);
        }

        /// <summary>
        /// Replaces the list view's GridView with a new one on each call. The column set follows
        /// the IsModify property: create mode shows PDF, source, sPDF and auto-break columns, and
        /// modify mode shows sPDF, received date, line numbers, auto-break, paper size and the
        /// pending-save flag. Width NaN sizes each column to its content, and each binding names an
        /// SPDF property.
        /// </summary>
        private void ShowListViewColumns(bool isModify)
        {
            GridView gv = new GridView();

            if (!IsModify)
            {
                gv.Columns.Add(new GridViewColumn
                {
                    Header = "PDF Files",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("Name_PDF")
                });

                gv.Columns.Add(new GridViewColumn
                {
                    Header = "ISO Sources",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("Name_ISOSource")
                });
            }

            gv.Columns.Add(new GridViewColumn
            {
                Header = "sPDF Files",
                Width = Double.NaN,
                DisplayMemberBinding = new Binding("Name_sPDF")
            });

            if (IsModify)
            {
                // Formatted as yyyy-MM-dd, the same format the date box uses.
                gv.Columns.Add(new GridViewColumn
                {
                    Header = "Date (ISO Received)",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("Date_Design") { StringFormat = "yyyy-MM-dd" }
                });

                gv.Columns.Add(new GridViewColumn
                {
                    Header = "Line Number(s)",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("LINE_NO")
                });

                gv.Columns.Add(new GridViewColumn
                {
                    Header = "Is Auto Break ISO",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("IsISOSourceforMultiple")
                });


                gv.Columns.Add(new GridViewColumn
                {
                    Header = "Paper Size",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("PaperSize")
                });

                gv.Columns.Add(new GridViewColumn
                {
                    Header = "sPDF to be Saved",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("IsTobeUpdated")
                });
            }
            else
            {
                gv.Columns.Add(new GridViewColumn
                {
                    Header = "Is Auto Break ISO",
                    Width = Double.NaN,
                    DisplayMemberBinding = new Binding("IsISOSourceforMultiple")
                });
            }

            lstsPDF.View = gv;
        }

        /// <summary>
        /// Starts the helper executable whose path Window_ContentRendered stored in the menu item's
        /// Tag.
        /// </summary>
        private void mnuLauchPDFDowngrader15_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(mnuLauchPDFDowngrader15.Tag.ToString());
        }

        /// <summary>
        /// Loads GA drawings. Selection and prefix handling match the normal PDF path, but there is
        /// no page-count check, splitting or source matching: after the unreadable-file check the
        /// list is shown and the create button enabled at once, with IsGA set so creation skips
        /// line-ID extraction.
        /// </summary>
        private async void munSelectPDFFilesGA_Click(object sender, RoutedEventArgs e)
        {
            lstsPDF.ItemsSource = null;

            Microsoft.Win32.OpenFileDialog oFileD = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                InitialDirectory = Folder_PDF.ReturnDefaultFolderifNotExists()
            };

            sPDFs.Clear();
            List<string> filePaths = new List<string>();

            oFileD.Filter = "PDF files (*.pdf)|*.pdf";
            oFileD.Title = "Select GA drawings.";

            if (oFileD.ShowDialog() == true)
            {
                MessageBoxResult ans = MessageBoxResult.Cancel;

                foreach (string filename in oFileD.FileNames)
                {
                    string tmpStr = Path.GetFileName(filename);

                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Cancel)
                    {
                        ans = MessageBox.Show("'" + tmpStr.Left(4) + "' seems a prefix added by S-Gen#" +
                            "\rDo you want to remove it?", "Confirmation",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    string newPath;
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Yes)
                    {
                        newPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename).Right(Path.GetFileName(filename).Length - 4));
                        if (File.Exists(newPath)) newPath = filename;
                        else File.Move(filename, newPath);
                    }
                    else
                    {
                        newPath = filename;
                    }

                    sPDFs.Add(new SPDF(newPath) { Date_PDF = File.GetLastWriteTime(newPath) });
                    filePaths.Add(newPath);
                }

                chkFolder_sPDF.IsEnabled = true;
            }

            if (sPDFs.Count == 0) return;

            // ReturnCorruptedPDFs returns the paths that cannot be processed, and any hit stops
            // the load. The message names at most ten files; with more than ten the full path list
            // is also put on the clipboard, and a clipboard failure is caught and only changes the
            // note.
            List<string> filePaths_Corrupted = SPDF.ReturnCorruptedPDFs(filePaths);

            if (filePaths_Corrupted.Count() > 0)
            {
                int totalCorrupted = filePaths_Corrupted.Count();

                string fileList = string.Join("\r\n", filePaths_Corrupted
                    .Take(10)
                    .Select(p => "  • " + Path.GetFileName(p)));

                string clipboardNote = "";

                // With 14 unreadable files the message shows ten names and '... and 4 more
                // file(s).', and the clipboard holds all 14 paths.
                if (totalCorrupted > 10)
                {
                    string clipboardText = string.Join(Environment.NewLine, filePaths_Corrupted);

                    try
                    {
                        Clipboard.SetText(clipboardText);
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        $"※ The full list of {totalCorrupted} file paths has been copied to the clipboard.";
                    }
                    catch (Exception ex)
                    {
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        "※ Failed to copy the full list to the clipboard: " + ex.Message;
                    }
                }

                string msg = $"The following PDF file(s) ({totalCorrupted}) cannot be processed.\r\n" +
                             "They appear to be Bluebeam files with images inserted as file attachments (such as stamps or signatures). Sorry.\r\n\r\n" +
                             "Please try one of the following:\r\n" +
                             "  • Re-save the file(s) with PDF-XChange Editor\r\n" +
                             "  • Remove the file-attached images in Bluebeam\r\n\r\n" +
                             "(Images pasted from the clipboard are not affected.)\r\n\r\n" +
                             "[Affected files]\r\n" +
                             fileList +
                             clipboardNote;

                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The input folder is taken from the first file; the open-file dialog returns files
            // from a single folder.
            Folder_PDF = Path.GetDirectoryName(sPDFs.First().Path_PDF);

            grbFolder_sPDF.IsEnabled = true;

            if (chkFolder_sPDF.IsChecked.Value)
            {
                Folder_sPDF = Folder_PDF;

                lblFolder_sPDF.Content = Folder_sPDF;
            }

            lblStatus.Text = "GA Pdf files are ready to edit line numbers...";

            lstsPDF.ItemsSource = sPDFs.OrderBy(r => r.Name_PDF2).ThenBy(r => r.Name_sPDF2);
            pbProgress.Value = 0;

            IsGA = true;

            lblGALineNo.Visibility = Visibility.Visible;
            txtGALineNo.Visibility = Visibility.Visible;
            zborder.Visibility = Visibility.Visible;
            lblNameISOSource.Visibility = Visibility.Collapsed;
            txtISOSource.Visibility = Visibility.Collapsed;

            cmdCreatesPDFs.IsEnabled = true;

            // The editors stay disabled until creation finishes; CmdCreatesPDFs_Click enables them
            // when it switches to modify mode.
            txtGALineNo.IsEnabled = false;
            txtISOInDate.IsEnabled = false;
            chkSameDateforAll.IsEnabled = false;
            IsModify = false;

            cmdModifysPDFs.Visibility = Visibility.Collapsed;
            cmdCreatesPDFs.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Applies the date in the box to every loaded item when the box is ticked and the text
        /// parses as a date, flagging each item for saving. Unticking or a non-date text does
        /// nothing here; while ticked, the date KeyDown handler also writes to all items.
        /// </summary>
        private void chkSameDateforAll_Click(object sender, RoutedEventArgs e)
        {
            if (chkSameDateforAll.IsChecked == true && txtISOInDate.Text.ToUpper().IsDataTime())
            {
                DateTime datetime = Convert.ToDateTime(txtISOInDate.Text);

                var msg = "Do you want to update ISO received date to " + txtISOInDate.Text.ToUpper();

                if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    foreach (var sPDF in sPDFs)
                    {
                        sPDF.Date_Design = Convert.ToDateTime(datetime);
                        sPDF.IsTobeUpdated = true;
                    }

                    txtISOInDate.Foreground = Brushes.Black;

                    if (IsModify) lstsPDF.Items.Refresh();

                    cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
                }
            }

        }

        /// <summary>
        /// Blue marks text typed since the last load or commit; the selection handler and both
        /// KeyDown handlers compare against the same cached Brushes.Blue instance to detect a
        /// pending edit.
        /// </summary>
        private void txtISOInDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtISOInDate.Foreground = Brushes.Blue;
        }

        /// <summary>
        /// Applies a typed received date. A null sender is a deferred commit from
        /// LstsPDF_SelectionChanged: the target is the item whose Name_PDF is in grpsPDFInfo.Tag,
        /// and a non-date text is dropped silently. Otherwise only Enter on blue text with a
        /// selected item applies the date, and a non-date text shows an error and stays blue. With
        /// chkSameDateforAll ticked, either path asks once and writes every item.
        /// </summary>
        private void txtISOInDate_KeyDown(object sender, KeyEventArgs e)
        {
            string str1 = txtISOInDate.Text.ToUpper();

            if (sender == null && grpsPDFInfo.Tag != null && str1.IsDataTime())
            {
                if (chkSameDateforAll.IsChecked == true)
                {
                    var msg = "Do you want to update ISO received date to " + txtISOInDate.Text.ToUpper();

                    if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        foreach (var sPDF in sPDFs)
                        {
                            sPDF.Date_Design = Convert.ToDateTime(str1);
                            sPDF.IsTobeUpdated = true;
                        }
                    }
                }
                else
                {
                    string sPDFNamePDF = grpsPDFInfo.Tag.ToString();

                    // The item is looked up by the name in Tag rather than by SelectedItem,
                    // because during a deferred commit the selection has already moved to the next
                    // item.
                    var sPDF = sPDFs.Where(r => r.Name_PDF == sPDFNamePDF).FirstOrDefault();

                    if (sPDF != null)
                    {
                        sPDF.Date_Design = Convert.ToDateTime(str1);
                        sPDF.IsTobeUpdated = true;

                        MessageBox.Show("Data updated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }

                // Foreground returns to black even when the all-items question was cancelled, so
                // the text no longer counts as a pending edit.
                txtISOInDate.Foreground = Brushes.Black;

                if (IsModify) lstsPDF.Items.Refresh();

                cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
            }
            else if (e != null && e.Key == Key.Return && txtISOInDate.Foreground == Brushes.Blue && lstsPDF.SelectedItem != null)
            {
                if (str1.IsDataTime())
                {
                    if (chkSameDateforAll.IsChecked == true)
                    {
                        var msg = "Do you want to update ISO received date to " + txtISOInDate.Text.ToUpper();

                        if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        {
                            foreach (var sPDF in sPDFs)
                            {
                                sPDF.Date_Design = Convert.ToDateTime(str1);
                                sPDF.IsTobeUpdated = true;
                            }
                        }
                    }
                    else
                    {
                        SPDF sPDF = (SPDF)lstsPDF.SelectedItem;
                        sPDF.Date_Design = Convert.ToDateTime(str1);
                        sPDF.IsTobeUpdated = true;
                        txtISOInDate.Tag = sPDF.Date_Design.ToString("yyyy-MM-dd");

                        MessageBox.Show("Data updated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    txtISOInDate.Foreground = Brushes.Black;

                    if (IsModify) lstsPDF.Items.Refresh();

                    cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
                }
                else
                {
                    MessageBox.Show("[" + str1 + "] is NOT Date format.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        /// <summary>
        /// Turns the comma-separated numbers in the box into the stored form: the text is
        /// upper-cased, split with Split2 on commas and sorted, each number is wrapped as
        /// N/A-number-N/A-N/A, and the results are joined with a pipe. GAS-1002,GAS-1001 becomes
        /// N/A-GAS-1001-N/A-N/A|N/A-GAS-1002-N/A-N/A. As with the date box, a null sender commits
        /// to the item named in grpsPDFInfo.Tag, and Enter on blue text commits to the selected
        /// item.
        /// </summary>
        private void txtGALineNo_KeyDown(object sender, KeyEventArgs e)
        {
            string lineNOs = txtGALineNo.Text.ToUpper();

            string lineNo2 = "";

            foreach (var lineNO in lineNOs.Split2(',').OrderBy(r => r))
            {
                if (lineNo2 == "")
                {
                    lineNo2 = "N/A-" + lineNO + "-N/A-N/A";
                }
                else
                {
                    lineNo2 = lineNo2 + "|N/A-" + lineNO + "-N/A-N/A";
                }
            }

            if (sender == null && grpsPDFInfo.Tag != null)
            {
                string sPDFNamePDF = grpsPDFInfo.Tag.ToString();

                var sPDF = sPDFs.Where(r => r.Name_PDF == sPDFNamePDF).FirstOrDefault();

                if (sPDF != null)
                {
                    // The value goes into LINE_NO5 and the item is flagged; nothing is written to
                    // disk until cmdModifysPDFs_Click.
                    sPDF.LINE_NO5 = lineNo2;
                    sPDF.IsTobeUpdated = true;

                    MessageBox.Show("Data updated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                txtGALineNo.Foreground = Brushes.Black;

                if (IsModify) lstsPDF.Items.Refresh();

                cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
            }
            else if (e != null && e.Key == Key.Return && txtGALineNo.Foreground == Brushes.Blue && lstsPDF.SelectedItem != null)
            {
                SPDF sPDF = (SPDF)lstsPDF.SelectedItem;
                sPDF.LINE_NO5 = lineNo2;
                sPDF.IsTobeUpdated = true;

                MessageBox.Show("Data updated.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

                txtGALineNo.Foreground = Brushes.Black;

                if (IsModify) lstsPDF.Items.Refresh();

                cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
            }
        }

        /// <summary>
        /// The same blue pending-edit marker as the date box.
        /// </summary>
        private void txtGALineNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtGALineNo.Foreground = Brushes.Blue;
        }

        /// <summary>
        /// Saves flagged edits to the existing .sPDF files. Nothing is saved while any sPDF is
        /// locked by another program. With spec tables loaded, each flagged item first has its
        /// design data updated and is saved with SaveLineNumDesignParameters(true); otherwise it is
        /// saved with false. Each saved item's flag is then cleared.
        /// </summary>
        private void cmdModifysPDFs_Click(object sender, RoutedEventArgs e)
        {
            var sPDFs_sPDFPath = sPDFs.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r.Path_sPDF)).Select(r => r.Name_sPDF);

            if (sPDFs_sPDFPath.Count() > 0)
            {
                string msg = "Please close following files from other progam." + "\r\n" + "Then, try again." + "\r\n";

                msg += string.Join("\r\n", sPDFs_sPDFPath);

                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                lblStatus.Text = "sPDFs are being modified...";

                foreach (var sPDF in sPDFs.Where(r => r.IsTobeUpdated))
                {
                    if (this.S_LINE_SPEC_TBLs != null && this.S_LINE_SPEC_TBLs.Count() > 0)
                    {
                        sPDF.PRJ_NAME = this.JOBNO;

                        // UpdateDesignData takes the pressure and temperature units held
                        // statically on S_LINE_SPEC_TBL plus the item's own Unit_D; a true result
                        // sets LEVEL to 2 before the save.
                        if (sPDF.UpdateDesignData(S_LINE_SPEC_TBLs, S_PIPE_SPEC_TBLs, S_INSUL_SPEC_TBLs, LIB_MATL_TBL.DB_MATL_TBLs,
                            S_LINE_SPEC_TBL.UNIT_P, S_LINE_SPEC_TBL.UNIT_T,
                            sPDF.Unit_D, 
                            LineIDExtrOps.IsAreaUsed, LineIDExtrOps.IsPipeSpecUsed, false))
                        {
                            sPDF.LEVEL = "2";
                        };

                        sPDF.SaveLineNumDesignParameters(true);
                    }
                    else
                    {
                        sPDF.SaveLineNumDesignParameters(false);
                    }

                    sPDF.IsTobeUpdated = false;
                }

                lblStatus.Text = "sPDF modification completed.";

                // The count shown is of all items that have an sPDF path, not only those saved in
                // this run.
                MessageBox.Show(sPDFs.Where(r => r.Path_sPDF != "").Count().ToString() + " sPDF files have been saved for the updates.", "Confirmation",
                    MessageBoxButton.OK, MessageBoxImage.Information);

                lstsPDF.Items.Refresh();

                cmdModifysPDFs.IsEnabled = sPDFs.Where(r => r.IsTobeUpdated).Count() > 0;
                cmdCreatesPDFs.IsEnabled = false;
                lblNameISOSource.Visibility = Visibility.Collapsed;
                txtISOSource.Visibility = Visibility.Collapsed;
                lblGALineNo.Visibility = Visibility.Visible;
                txtGALineNo.Visibility = Visibility.Visible;
                zborder.Visibility = Visibility.Visible;

                txtGALineNo.IsEnabled = true;
                txtISOInDate.IsEnabled = true;
                chkSameDateforAll.IsEnabled = false;
                IsModify = true;
                cmdCreatesPDFs.Visibility = Visibility.Collapsed;
                cmdModifysPDFs.Visibility = Visibility.Visible;
                cmdModifysPDFs.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reopens existing .sPDF files for editing. After the prefix, unreadable-file and
        /// page-count checks, each item reads its stored attributes, and items that hold source
        /// text but no report get their model rebuilt to see whether the box volume has drifted.
        /// The window ends in modify mode, with the save button enabled only if some item was
        /// flagged.
        /// </summary>
        private async void munSelectsPDFsforModify_Click(object sender, RoutedEventArgs e)
        {
            lstsPDF.ItemsSource = null;

            Microsoft.Win32.OpenFileDialog oFileD = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                InitialDirectory = Folder_PDF.ReturnDefaultFolderifNotExists()
            };

            sPDFs.Clear();
            List<string> filePaths = new List<string>();

            oFileD.Filter = "Digial stress ISOs (*.spdf)|*.spdf";

            if (oFileD.ShowDialog() == true)
            {
                MessageBoxResult ans = MessageBoxResult.Cancel;

                // FILE_ID follows selection order starting at 0 and is passed to SGenM when the
                // model is rebuilt below.
                int file_ID = -1;

                foreach (string filename in oFileD.FileNames)
                {
                    string tmpStr = Path.GetFileName(filename);

                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Cancel)
                    {
                        ans = MessageBox.Show("'" + tmpStr.Left(4) + "' seems a prefix added by ExoStressG" +
                            "\rDo you want to remove it?", "Confirmation",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    string newPath;
                    if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Yes)
                    {
                        newPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename).Right(Path.GetFileName(filename).Length - 4));
                        if (File.Exists(newPath)) newPath = filename;
                        else File.Move(filename, newPath);
                    }
                    else
                    {
                        newPath = filename;
                    }

                    file_ID++;

                    sPDFs.Add(new SPDF(newPath) { Date_PDF = File.GetLastWriteTime(newPath) });
                    sPDFs.Last().FILE_ID = file_ID;

                    filePaths.Add(newPath);
                }

                chkFolder_sPDF.IsEnabled = true;
            }

            if (sPDFs.Count == 0) return;

            List<string> filePaths_Corrupted = SPDF.ReturnCorruptedPDFs(filePaths);

            if (filePaths_Corrupted.Count() > 0)
            {
                int totalCorrupted = filePaths_Corrupted.Count();

                string fileList = string.Join("\r\n", filePaths_Corrupted
                    .Take(10)
                    .Select(p => "  • " + Path.GetFileName(p)));

                string clipboardNote = "";

                if (totalCorrupted > 10)
                {
                    string clipboardText = string.Join(Environment.NewLine, filePaths_Corrupted);

                    try
                    {
                        Clipboard.SetText(clipboardText);
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        $"※ The full list of {totalCorrupted} file paths has been copied to the clipboard.";
                    }
                    catch (Exception ex)
                    {
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        "※ Failed to copy the full list to the clipboard: " + ex.Message;
                    }
                }

                string msg = $"The following PDF file(s) ({totalCorrupted}) cannot be processed.\r\n" +
                             "They appear to be Bluebeam files with images inserted as file attachments (such as stamps or signatures). Sorry.\r\n\r\n" +
                             "Please try one of the following:\r\n" +
                             "  • Re-save the file(s) with PDF-XChange Editor\r\n" +
                             "  • Remove the file-attached images in Bluebeam\r\n\r\n" +
                             "(Images pasted from the clipboard are not affected.)\r\n\r\n" +
                             "[Affected files]\r\n" +
                             fileList +
                             clipboardNote;

                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The delimiter is derived from the whole selection and stored in the static
            // SPDF.IdDelimiter, the same value Find_ISOSourcesAsync splits names with.
            SPDF.IdDelimiter = SPDF.GetDelimiterforID(filePaths, 90);

            // IDF-B1135_7 is not correct. Page: 3  <== Replicated file.  ||  IDF_B1135_7 is Okay. Page: 3

            var pdfvspagenums = new Dictionary<string, int>();

            foreach (SPDF sPDF in sPDFs)
            {
                // A page count of 0 marks an unsupported file, and any such file stops the whole
                // load.
                pdfvspagenums.Add(sPDF.Path_sPDF, SPDF.GetPageNums(sPDF.Path_sPDF));
            }

            // Not Supported Type -- Executed and Terminated.
            if (pdfvspagenums.Where(r => r.Value == 0).Count() > 0)
            {
                List<string> sPDFs_NotSupporteds = pdfvspagenums.Where(r => r.Value == 0).Select(r => Path.GetFileName(r.Key)).ToList();

                MessageBox.Show("Sorry, following pdf(s) are not supported." + "\r\n\r\n" + string.Join("\r\n", sPDFs_NotSupporteds),
                    "Information", MessageBoxButton.OK, MessageBoxImage.Stop);

                return;
            }

            lblStatus.Text = "sPdf files have been checked...";

            foreach (SPDF sPDF in sPDFs)
            {
                // The model is rebuilt only for items with an empty StrSReport and some ISOSource
                // text; the others keep the values read from the file.
                sPDF.GetAttributsAndAssignforLineNoDesignParameterModify();

                if (sPDF.StrSReport == "" && sPDF.ISOSource != "")
                {
                    sPDF.sGenM = new RalleTro.S_GenM.SGenM(NorthDir)
                    {
                        ISOSource = sPDF.ISOSource,
                        ISOTYPE = sPDF.ISOTYPE,
                        FILE_ID = sPDF.FILE_ID
                    };

                    // The old volume is taken before Process so the rebuilt VBox can be compared
                    // with what the file held.
                    double oldVolumn = sPDF.VBox.Volumn;

                    sPDF.sGenM.Process("", sPDF.FILE_ID);

                    if (sPDF.sGenM.VBoxes.Count() > 0)
                    {
                        sPDF.VBox.Update(sPDF.sGenM.VBoxes);

                        if (sPDF.ISOTYPE == "IDF")
                        {
                            if (sPDF.sGenM.UNITS_IDF_CO_ORDS.ToUpper().StartsWith("IN")) sPDF.Unit_L = Unit_Ls.inch;
                            else sPDF.Unit_L = Unit_Ls.mm;
                        }
                        else
                        {
                            if (sPDF.sGenM.UNITS_PCF_CO_ORDS.ToUpper().StartsWith("IN")) sPDF.Unit_L = Unit_Ls.inch;
                            else sPDF.Unit_L = Unit_Ls.mm;
                        }
                    }

                    // A relative change above 2% of the new volume flags the item: 100 to 103
                    // gives 3 / 103, about 0.029, and is flagged; 100 to 101 gives about 0.0099
                    // and is not. A new volume of 0 never flags, which also keeps the division
                    // from running on zero.
                    if ((sPDF.VBox.Volumn > 0) && (Math.Abs((sPDF.VBox.Volumn - oldVolumn) / sPDF.VBox.Volumn) > 0.02)) sPDF.IsTobeUpdated = true;
                }
            }

            // The output folder cannot be changed in modify mode; with the same-folder box ticked
            // both folders follow the first sPDF.
            grbFolder_sPDF.IsEnabled = false;

            if (chkFolder_sPDF.IsChecked.Value && sPDFs.Count() > 0)
            {
                Folder_PDF = Path.GetDirectoryName(sPDFs.First().Path_sPDF);
                Folder_sPDF = Folder_PDF;
                lblFolder_sPDF.Content = Folder_sPDF;
            }

            lstsPDF.ItemsSource = sPDFs.OrderBy(r => r.Name_PDF2).ThenBy(r => r.Name_sPDF2);
            pbProgress.Value = 0;

            lblStatus.Text = "sPDFs are ready for modification.";

            IsGA = false;

            lblNameISOSource.Visibility = Visibility.Collapsed;
            txtISOSource.Visibility = Visibility.Collapsed;
            lblGALineNo.Visibility = Visibility.Visible;
            txtGALineNo.Visibility = Visibility.Visible;
            zborder.Visibility = Visibility.Visible;

            txtGALineNo.IsEnabled = true;
            txtISOInDate.IsEnabled = true;
            chkSameDateforAll.IsEnabled = false;
            IsModify = true;
            cmdModifysPDFs.Visibility = Visibility.Visible;
            cmdCreatesPDFs.Visibility = Visibility.Collapsed;

            if (sPDFs.Any(r => r.IsTobeUpdated))
            {
                cmdModifysPDFs.IsEnabled = true;
            }
            else
            {
                cmdModifysPDFs.IsEnabled = false;
            }
        }

        /// <summary>
        /// Recomputes the IsISOSourceforMultiple flag for the loaded items and offers to save the
        /// changes in two groups, newly true and newly false. Items with no ISOSource text first
        /// load the flag from their stored attributes.
        /// </summary>
        private void mnuUpdateAutoBreaekISOs_Click(object sender, RoutedEventArgs e)
        {
            if(sPDFs.Count() == 0)
            {
                MessageBox.Show("Select sPDFs first.", "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // step 1, src of sprops없는 것은 Get Props 먼저 해야 함.
            var sPDF_No_ProjNames = sPDFs.Where(r => r.ISOSource == "");
            
            if(sPDF_No_ProjNames.Count() > 0)
            {
                foreach (var sPDF in sPDF_No_ProjNames)
                {
                    sPDF.GetAttributsIsISOSourceforMultiple();
                }
            }

            // ToList takes the FILE_IDs of items flagged before the recompute; a deferred query
            // here would see the new flags and find no changes.
            var sPDF_MultiISO_ISOs = sPDFs.Where(r => r.IsISOSourceforMultiple).Select(r => r.FILE_ID).ToList();

            SPDF.UpdateIsISOforMultiple(sPDFs);

            string msg = "";

            // Newly flagged items are those true now but absent from the snapshot. Up to 40 are
            // named in the question and more are only counted; Yes saves each one.
            var tmp1 = sPDFs.Where(r => r.IsISOSourceforMultiple && !sPDF_MultiISO_ISOs.Contains(r.FILE_ID)).OrderBy(r => r.Name_sPDF2);

            if (tmp1.Count() > 0)
            {
                if (tmp1.Count() > 40)
                {
                    msg = $"Do you want to update [IsISOSourceforMultiple] to [True] for {tmp1.Count()} ISOs?";
                }
                else
                {
                    msg = $"Do you want to update [IsISOSourceforMultiple] to [True] for following {tmp1.Count()} ISOs?";
                    msg += "\r\n" + string.Join("\r\n", tmp1.Select(r => r.Name_sPDF2).ToList());
                }

                MessageBoxResult ans = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (ans ==  MessageBoxResult.Yes)
                {
                    foreach (var sPDF in tmp1)
                    {
                        sPDF.SaveIsISOSourceforMultiple();
                    }
                }
            }
            else
            {
                MessageBox.Show("No new Auto Break ISOs.", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }

            // Items whose flag turned false are found the same way in reverse and saved on Yes.
            var tmp3 = sPDFs.Where(r => !r.IsISOSourceforMultiple && sPDF_MultiISO_ISOs.Contains(r.FILE_ID));

            if (tmp3.Count() > 0)
            {
                if (tmp3.Count() > 40)
                {
                    msg = $"Do you want to update [IsISOSourceforMultiple] to [False] for more than 20 ISOs?";
                }
                else
                {
                    msg = $"Do you want to update [IsISOSourceforMultiple] to [False] for following ISOs?";
                    msg += "\r\n" + string.Join("\r\n", tmp3.Select(r => r.Name_PDF2).ToList());
                }

                MessageBoxResult ans = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (ans == MessageBoxResult.Yes)
                {
                    foreach (var sPDF in tmp3)
                    {
                        sPDF.SaveIsISOSourceforMultiple();
                    }
                }
            }
            else
            {
                MessageBox.Show($"No new Auto Break ISOs Removal.", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
        }

        private void mnuTools_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // The auto-break update is offered only in modify mode with items loaded.
            mnuUpdateAutoBreaekISOs.IsEnabled = isModify && sPDFs.Count() > 0;
        }

        /// <summary>
        /// Drag feedback shows Copy only for file drops; Handled ends routing of the event here.
        /// </summary>
        private void lstsPDF_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.None;
            else
                e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        private void lstsPDF_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy
                : DragDropEffects.None;

            e.Handled = true;
        }

        /// <summary>
        /// Accepts dropped files for normal creation. One non-PDF file rejects the whole drop,
        /// names must pass the revision check for every company here, and the user confirms before
        /// the current list is replaced. The prefix question and loading into sPDFs follow the
        /// dialog path, then ProcessforPDFsasync takes over.
        /// </summary>
        private async void lstsPDF_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            string msg = "";

            List<string> filePaths0 = ((string[])e.Data.GetData(DataFormats.FileDrop)).ToList();

            // Extensions are compared case-insensitively, so a.PDF and a.pdf are both accepted.
            if (filePaths0.Any(r => !Path.GetExtension(r).Equals(".PDF", StringComparison.CurrentCultureIgnoreCase)))
            {
                MessageBox.Show($"File extension should be *.PDF", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }

            filePaths0 = filePaths0.Where(r => Path.GetExtension(r).Equals(".PDF", StringComparison.CurrentCultureIgnoreCase)).ToList();

            if (filePaths0.Count() == 0)
            {
                MessageBox.Show($"No [.PDF] files to proceed.", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            List<string> nonStandardFiles = SPDF.GetNonStandardNames(filePaths0.Select(r => Path.GetFileNameWithoutExtension(r)).OrderBy(r => r).ToList());

            if(nonStandardFiles.Count > 0)
            {
                msg = string.Format("The following files [{0}] do not follow the standard revision format [_R?]:\r\n\r\n{1}", 
                    nonStandardFiles.Count, string.Join("\r\n", nonStandardFiles.Take(10)));

                if (nonStandardFiles.Count > 10)
                    msg += string.Format("\r\n... and {0} more files.", nonStandardFiles.Count - 10);

                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            msg = $"Do you want to create sPDFs with the [{filePaths0.Count}] files which you just dropped?\r\n\r\n";

            MessageBoxResult ans = MessageBox.Show(msg, "Quetion", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (ans != MessageBoxResult.OK)
                return;

            sPDFs.Clear();
            List<string> filePaths = new List<string>();

            // The answer is reset to Cancel so the prefix question is asked afresh, once per drop.
            ans = MessageBoxResult.Cancel;

            foreach (string filePath in filePaths0)
            {
                string tmpStr = Path.GetFileName(filePath);

                if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Cancel)
                {
                    ans = MessageBox.Show("'" + tmpStr.Left(4) + "' seems a prefix added by ExoStressG#" +
                        "\rDo you want to remove it?", "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                string newPath;
                if (tmpStr.Mid(4, 1) == "_" && tmpStr.Left(3).IsNumeric() && ans == MessageBoxResult.Yes)
                {
                    newPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(filePath).Right(Path.GetFileName(filePath).Length - 4));
                    if (File.Exists(newPath)) newPath = filePath;
                    else File.Move(filePath, newPath);
                }
                else
                {
                    newPath = filePath;
                }

                sPDFs.Add(new SPDF(newPath) { Date_PDF = File.GetLastWriteTime(newPath) });
                filePaths.Add(newPath);
            }

            chkFolder_sPDF.IsEnabled = true;

            if (sPDFs.Count == 0) return;

            await ProcessforPDFsasync(filePaths);
        }

        /// <summary>
        /// Takes a batch the caller has already loaded into sPDFs and readies it for creation:
        /// reject unreadable files and files with no pages, optionally split multi-page PDFs into
        /// one file per page with copies of their source, then match sources and number the items.
        /// The create button ends enabled only if Find_ISOSourcesAsync matched every item.
        /// </summary>
        private async Task ProcessforPDFsasync(List<string> filePaths)
        {
            List<string> filePaths_Corrupted = SPDF.ReturnCorruptedPDFs(filePaths);

            if (filePaths_Corrupted.Count() > 0)
            {
                int totalCorrupted = filePaths_Corrupted.Count();

                string fileList = string.Join("\r\n", filePaths_Corrupted
                    .Take(10)
                    .Select(p => "  • " + Path.GetFileName(p)));

                string clipboardNote = "";

                if (totalCorrupted > 10)
                {
                    string clipboardText = string.Join(Environment.NewLine, filePaths_Corrupted);

                    try
                    {
                        Clipboard.SetText(clipboardText);
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        $"※ The full list of {totalCorrupted} file paths has been copied to the clipboard.";
                    }
                    catch (Exception ex)
                    {
                        clipboardNote = $"\r\n  ... and {totalCorrupted - 10} more file(s).\r\n\r\n" +
                                        "※ Failed to copy the full list to the clipboard: " + ex.Message;
                    }
                }

                string msg = $"The following PDF file(s) ({totalCorrupted}) cannot be processed.\r\n" +
                             "They appear to be Bluebeam files with images inserted as file attachments (such as stamps or signatures). Sorry.\r\n\r\n" +
                             "Please try one of the following:\r\n" +
                             "  • Re-save the file(s) with PDF-XChange Editor\r\n" +
                             "  • Remove the file-attached images in Bluebeam\r\n\r\n" +
                             "(Images pasted from the clipboard are not affected.)\r\n\r\n" +
                             "[Affected files]\r\n" +
                             fileList +
                             clipboardNote;

                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Folder_PDF follows the first item, and it is also the folder searched for .idf and
            // .pcf sources later.
            Folder_PDF = Path.GetDirectoryName(sPDFs.First().Path_PDF);

            // IDF file name - IDF_B1310_2.idf
            // IDF name to be IDF_B1310_2_#1
            // IDF-B1135_7 is not correct. Page: 3  <== Replicated file.  ||  IDF_B1135_7 is Okay. Page: 3

            SPDF.IdDelimiter = SPDF.GetDelimiterforID(filePaths, 90);

            var pdfvspagenums = new Dictionary<string, int>();

            foreach (SPDF sPDF in sPDFs)
            {
                pdfvspagenums.Add(sPDF.Path_PDF, SPDF.GetPageNums(sPDF.Path_PDF));
            }

            // Not Supported Type -- Executed and Terminated.
            if (pdfvspagenums.Where(r => r.Value == 0).Count() > 0)
            {
                List<string> sPDFs_NotSupporteds = pdfvspagenums.Where(r => r.Value == 0).Select(r => Path.GetFileName(r.Key)).ToList();

                MessageBox.Show("Sorry, following pdf(s) are not supported." + "\r\n\r\n" + string.Join("\r\n", sPDFs_NotSupporteds),
                    "Information", MessageBoxButton.OK, MessageBoxImage.Stop);

                return;
            }

            // The pdf(s) Includes More Than 1 ISO (May be Man/Machanical.. or IDF + PCF
            if (pdfvspagenums.Where(r => r.Value >= 2).Count() > 0)
            {
                // Any PDF with two or more pages is offered for splitting, and declining abandons
                // the whole batch.
                string msg = $"There are {pdfvspagenums.Where(r => r.Value >= 2).Count()} PDFs with multiple ISOs out of {sPDFs.Count()}." + "\r\n";
                msg += "Do you want to proceed with spliting them into single ISOs by renaming [recommended]?";

                MessageBoxResult ans = MessageBox.Show(msg, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (ans != MessageBoxResult.OK) return;

                // step 1 : target single pdf and its ISO name in the multi-iso pdf
                var multiSourcePFDs = from r1 in sPDFs.ToList()
                                      join r2 in pdfvspagenums on r1.Path_PDF equals r2.Key
                                      where r2.Value > 1
                                      select new { Path_PDF = r1.Path_PDF, Name_PDF = r1.Name_PDF, pageNums = r2.Value };

                // Pairs of original and split file names that differ, used by the overwrite check
                // below; each multi-page PDF is matched to its page count by joining on Path_PDF.
                var renamePairs = new List<(string oldName, string newName)>();

                foreach (var item in multiSourcePFDs)
                {
                    var filePathsforPDFs = SPDF.GetFilePathsforSplitedPDFs(item.Path_PDF, item.pageNums);

                    // 🔍 Check for filename differences
                    foreach (var filePathsforPDF in filePathsforPDFs)
                    {
                        // A split output that keeps the original name is not a rename and is left
                        // out of the pairs.
                        if (!item.Name_PDF.Equals(Path.GetFileName(filePathsforPDF), StringComparison.OrdinalIgnoreCase))
                        {
                            renamePairs.Add((item.Name_PDF, Path.GetFileName(filePathsforPDF)));
                        }
                    }

                    // The check stops at the first multi-page PDF whose planned outputs are
                    // locked, before any file has been written.
                    var filePathsInUse = filePathsforPDFs
                    .Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r))
                    .Select(r => Path.GetFileName(r));

                    if (filePathsInUse.Count() > 0)
                    {
                        msg = "The following files are currently in use by other programs." + "\r\n";
                        msg += "Please close them and try again." + "\r\n\r\n";

                        msg += string.Join("\r\n", filePathsInUse);

                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                        pbProgress.IsIndeterminate = false;

                        return;
                    }
                }

                // 기존 파일 이름 HashSet
                var existingFileNames = new HashSet<string>(sPDFs.Select(r => r.Name_PDF), StringComparer.OrdinalIgnoreCase);

                // renamePairs 에서 기존 이름으로 바뀌는 파일들 HashSet
                var filesBeingRenamed = new HashSet<string>(renamePairs.Select(r => r.oldName), StringComparer.OrdinalIgnoreCase);

                // renamePairs 의 newName 이 실제 파일과 중복되는지 검사
                var duplicatedTargetNames = renamePairs
                    .Select(r => r.newName)
                    .Where(r => existingFileNames.Contains(r) && !filesBeingRenamed.Contains(r))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(r => r)
                    .ToList();

                // A planned name counts as an overwrite only when it equals a selected file that
                // is not itself being renamed by a split, compared case-insensitively. If B.pdf is
                // loaded as a plain file and a split would produce B.pdf, loading stops; if B.pdf
                // is itself a multi-page file whose split yields other names, it does not.
                if (duplicatedTargetNames.Count() > 0)
                {
                    msg = "Following files will be overwriting existing files." + "\r\n";
                    msg += "Please rename them and try again." + "\r\n";
                    
                    msg += string.Join("\r\n", duplicatedTargetNames);

                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                    pbProgress.IsIndeterminate = false;

                    return;
                }

                // step 2 : save mulit-iso pdf(s) in backup folder before processing
                string folderPathBackUp = Path.Combine(Path.GetDirectoryName(sPDFs.First().Path_PDF), "BackUp");

                // The backup folder is created under the first item's folder and receives a copy
                // of every multi-page PDF, replacing earlier backups with the same name.
                if (!Directory.Exists(folderPathBackUp))
                {
                    Directory.CreateDirectory(folderPathBackUp);
                }

                foreach (var item in multiSourcePFDs)
                {
                    File.Copy(item.Path_PDF, Path.Combine(folderPathBackUp, item.Name_PDF), true);
                }

                // step 3 : split multi-iso pdfs
                pbProgress.IsIndeterminate = true;

                // The join runs over sPDFs.ToList(), a copy made when the query is built, so the
                // loop below can remove and add items in sPDFs without disturbing its own
                // enumeration.
                var tmp3 = from r1 in sPDFs.ToList()
                           join r2 in pdfvspagenums on r1.Path_PDF equals r2.Key
                           where r2.Value > 1
                           select new { _sPDF = r1, pageNums = r2.Value };

                lblStatus.Text = "PDF files are being splitted to each ISO...";

                foreach (var item in tmp3)
                {
                    var filePathsforPDFs = SPDF.GetFilePathsforSplitedPDFs(item._sPDF.Path_PDF, item.pageNums);

                    var filePathsInUse = filePathsforPDFs
                    .Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r))
                    .Select(r => Path.GetFileName(r));

                    if (filePathsInUse.Count() > 0)
                    {
                        msg = "The following files are currently in use by other programs." + "\r\n";
                        msg += "Please close them and try again." + "\r\n\r\n";

                        msg += string.Join("\r\n", filePathsInUse);

                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                        pbProgress.IsIndeterminate = false;

                        return;
                    }

                    bool isSaved = false;
                    // Splitting reads the backup copy rather than the original, because one of the
                    // outputs may carry the original file name and replace it on disk.
                    SPDF.SplitPDFtoEachPage(Path.Combine(folderPathBackUp, item._sPDF.Name_PDF), filePathsforPDFs, ref isSaved);

                    if (!isSaved)
                    {
                        msg = "Selected sPDF seems to have been locked by security software." + "\r\nUsed by other software.";

                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                        pbProgress.IsIndeterminate = false;

                        lblStatus.Text = "Unexpected error occurred...";
                        return;
                    }

                    // The source for the whole document is looked up by the Name_PDFID prefix,
                    // .pcf first and .idf only when no .pcf is found; a copy is then placed beside
                    // each split file with the same base name, so each split file has a source of
                    // its own name.
                    string isoSourceExt = ".pcf";
                    var pathISOSource = Directory.EnumerateFiles(Path.GetDirectoryName(item._sPDF.Path_PDF), "*" + isoSourceExt, SearchOption.TopDirectoryOnly)
                        .FirstOrDefault(file => Path.GetFileNameWithoutExtension(file).StartsWith(item._sPDF.Name_PDFID, StringComparison.OrdinalIgnoreCase));

                    if (!File.Exists(pathISOSource))
                    {
                        isoSourceExt = ".idf";
                        pathISOSource = Directory.EnumerateFiles(Path.GetDirectoryName(item._sPDF.Path_PDF), "*" + isoSourceExt, SearchOption.TopDirectoryOnly)
                        .FirstOrDefault(file => Path.GetFileNameWithoutExtension(file).StartsWith(item._sPDF.Name_PDFID, StringComparison.OrdinalIgnoreCase));

                        // When neither extension is found the path is empty and no copies are
                        // made; those split files rely on the later matching rules.
                        if (!File.Exists(pathISOSource)) pathISOSource = "";
                    }

                    if (pathISOSource != "")
                    {
                        foreach (var filePathforPDF in filePathsforPDFs)
                        {
                            string targetPath = Path.ChangeExtension(filePathforPDF, isoSourceExt);

                            if (pathISOSource.ToUpper() != targetPath.ToUpper())
                            {
                                File.Copy(pathISOSource, targetPath, true);
                            }
                        }
                    }

                    // The multi-page entry is replaced by one new SPDF per output file, each
                    // inheriting the original's Date_PDF.
                    sPDFs.RemoveAll(r => r.Path_PDF == item._sPDF.Path_PDF);

                    foreach (var filePathforPDF in filePathsforPDFs)
                    {
                        sPDFs.Add(new SPDF(filePathforPDF) { Date_PDF = item._sPDF.Date_PDF });
                    }
                }

                pbProgress.IsIndeterminate = false;
            }

            grbFolder_sPDF.IsEnabled = true;

            if (chkFolder_sPDF.IsChecked.Value)
            {
                Folder_sPDF = Folder_PDF;

                lblFolder_sPDF.Content = Folder_sPDF;
            }

            lblStatus.Text = "Pdf files are being matched with ISO source...";

            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            // The create button's enabled state is the matching result itself: true only when
            // every item has a source.
            cmdCreatesPDFs.IsEnabled = await Find_ISOSourcesAsync(progress, Folder_PDF, sPDFs);
            progress.ProgressChanged -= ReportProgress;

            if (cmdCreatesPDFs.IsEnabled)
            {
                // FILE_IDs are reassigned 0, 1, 2 in Name_PDF order after matching, and
                // UpdateIsISOforMultiple runs only on a fully matched batch.
                int ii = -1;

                foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_PDF).ToList())
                {
                    ii++;

                    sPDF.FILE_ID = ii;
                }

                SPDF.UpdateIsISOforMultiple(sPDFs);
            }

            // The list is shown whether or not matching succeeded; the status line tells which.
            lstsPDF.ItemsSource = sPDFs.OrderBy(r => r.Name_PDF2).ThenBy(r => r.Name_sPDF2);
            pbProgress.Value = 0;

            if (cmdCreatesPDFs.IsEnabled) lblStatus.Text = "All pdf files are matched with ISO source. Create sPDFs.";
            else lblStatus.Text = "Some pdf files are NOT matched with ISO source. Double check the files.";

            IsGA = false;

            // Create-mode layout: the source text pane is shown and the line-number editor hidden.
            lblNameISOSource.Visibility = Visibility.Visible;
            txtISOSource.Visibility = Visibility.Visible;
            lblGALineNo.Visibility = Visibility.Collapsed;
            txtGALineNo.Visibility = Visibility.Collapsed;
            zborder.Visibility = Visibility.Collapsed;

            txtGALineNo.IsEnabled = false;
            txtISOInDate.IsEnabled = false;
            chkSameDateforAll.IsEnabled = false;
            IsModify = false;

            cmdModifysPDFs.Visibility = Visibility.Collapsed;
            cmdCreatesPDFs.Visibility = Visibility.Visible;
        }
    }
}
