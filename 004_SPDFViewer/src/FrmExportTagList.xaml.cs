/*
 * Exports a tag list of sPDFs to an Excel file, first building the per-document reports the export
 * needs. Once the window is shown it asks for a target file, then builds the reports on a worker
 * thread while progress updates the bar. After that it hands the documents that have a tag number
 * and a report to ExportsPDFListtoExcel. The shared CancellationTokenSource links the cancel
 * button to the parallel loop and to the check made after the await. When the documents sit under
 * the target folder, the user may choose relative hyperlinks.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SPDFViewer
{
    /// <summary>
    /// frmExportTagList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmExportTagList : Window
    {
        List<SPDF> sPDFs;
        /// <summary>
        /// Cancelled by Button_Click; read by each parallel iteration and once more after the
        /// report step.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();
        public FrmExportTagList(List<SPDF> _sPDFs)
        {
            InitializeComponent();
            sPDFs = _sPDFs;
        }

        /// <summary>
        /// Runs after the window first draws, so the dialogs appear over a visible window;
        /// cancelling the save dialog returns without closing it.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            string dfileName = "Tag List";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = @"Excel (*.xlsx)|*.xlsx";
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.FileName = dfileName;
            saveFileDialog.AddExtension = true;

            if (saveFileDialog.ShowDialog() != true) return;

            // Progress<T> raises ProgressChanged on the context that created it, here the UI
            // thread, so ReportProgress may set the bar directly; the handler is removed after the
            // await.
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await SReportProcessAsync(progress);
            progress.ProgressChanged -= ReportProgress;
            if (cts.IsCancellationRequested) return;
            pbProgress.Value = 100;

            ExportsPDFListtoExcel exportsPDFListtoExcel = new ExportsPDFListtoExcel();
            // Only items with a tag number and a built report are exported; items the report step
            // skipped, such as LEVEL 2 or lower, are left out unless they already had a report.
            var _sPDFs = sPDFs.Where(r => r.ENG_TAGNOs != "" && r.sReport != null).ToList();
            if (_sPDFs.Count == 0) { this.Close(); return; }

            string targetFolder = Path.GetDirectoryName(saveFileDialog.FileName);
            // The trailing backslash limits the StartsWith test to whole folder names, so a source
            // in C:\Output is not taken as lying under C:\Out.
            if (targetFolder.Right(1) != @"\") targetFolder = targetFolder + @"\";
            // The first exported item's folder alone decides whether relative links are offered.
            string sourceFolder = Path.GetDirectoryName(_sPDFs.First().Path_sPDF);

            bool isRelativePath = false;
            if (sourceFolder.StartsWith(targetFolder))
            {
                if (MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question)
                 == MessageBoxResult.Yes)
                {
                    isRelativePath = true;
                }
            }

            // The target folder is passed only when relative links were chosen, otherwise an empty
            // string.
            exportsPDFListtoExcel.ExportTagList(_sPDFs, saveFileDialog.FileName, isRelativePath ? targetFolder : "");

            // An empty XlsFileName is taken as no saved file, so no prompt is shown.
            if (exportsPDFListtoExcel.XlsFileName != "")
            {
                string msg = @"Tag List has been saved as " + exportsPDFListtoExcel.XlsFileName + ".";
                msg = msg + "\r" + @"Do you want to see it?";
                MessageBoxResult Ans = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (Ans == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Opens the file with its associated program; any failure here is reported
                        // as Excel not being installed.
                        System.Diagnostics.Process.Start(Path.Combine(exportsPDFListtoExcel.XlsFolderName, exportsPDFListtoExcel.XlsFileName));
                    }

                    catch
                    {
                        MessageBox.Show("It seems that Excel is not installed in this computer.", "Warning");
                    }
                }
            }

            this.Close();
        }

        private void ReportProgress(object sender, ProgressReportModel e) { pbProgress.Value = e.PercentageComplete; }

        /// <summary>
        /// Builds an SReport for each item that has a tag number, a LEVEL above 2 and no report
        /// yet, running in parallel on a pool thread so the UI stays responsive.
        /// </summary>
        private async Task SReportProcessAsync(IProgress<ProgressReportModel> progress)
        {
            int countsPDFs;
            await Task.Run(() =>
            {
                ProgressReportModel report = new ProgressReportModel();

                var _sPDFs = sPDFs.Where(r => r.ENG_TAGNOs != "" && r.LEVEL.ToInt32() > 2 && r.sReport == null);

                int ii = 0;
                countsPDFs = _sPDFs.Count();

                // Parallel foreach
                Parallel.ForEach(_sPDFs, (sPDF, state) =>
                {
                    // Stop keeps new iterations from starting; iterations already running still
                    // finish.
                    if (cts.IsCancellationRequested) { state.Stop(); return; }
                    string USITE = ""; string SQLDB = "";
                    string _CPE = ""; string ISO_SourcefromAgent = "";

                    bool isC2ISO = false; bool IsSystemsPDF = false; bool IsISOSourceforMultiple = false;

                    sPDF.GetAttributsforsPDFViewer(ref USITE, ref SQLDB, ref _CPE, ref ISO_SourcefromAgent,
                                                   ref isC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);

                    sPDF.IsC2ISO = isC2ISO;
                    sPDF.IsSystemsPDF = IsSystemsPDF;
                    sPDF.IsISOSourceforMultiple = IsISOSourceforMultiple;

                    sPDF.sReport = new SReport(sPDF.NorthDir);

                    bool Valid = false;
                    // Process sets Valid by ref, and an invalid result makes the item call
                    // DownGrade.
                    sPDF.sReport.Process(ISO_SourcefromAgent, sPDF.Name_sPDF2, sPDF.FILE_ID, ref Valid, false);
                    sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;

                    if (Valid == false)
                    {
                        sPDF.DownGrade();
                    }

                    // Interlocked keeps the shared counter exact across threads; with 8 items the
                    // third to finish reports 3 * 100 / 8 = 37 by integer division, and countsPDFs
                    // is never zero while the body runs.
                    int done = Interlocked.Increment(ref ii);
                    report.PercentageComplete = done * 100 / countsPDFs;

                    progress.Report(report);
                });
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Confirming cancels the token and closes the window; a running loop stops at its next
            // check.
            MessageBoxResult r = MessageBox.Show("Do you want to cacel?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (r == MessageBoxResult.OK)
            {
                cts.Cancel();
                this.Close();
            }
        }
    }
}
