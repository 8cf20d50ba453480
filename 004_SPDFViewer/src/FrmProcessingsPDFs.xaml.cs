/*
 * Shows a progress window that processes a list of SPDF items in parallel on a background task as
 * soon as the window renders. Items above level 2 get an SReport; lower-level items that have an
 * ISO source get an SGenM model. The steel list given to either constructor is split into columns
 * and horizontal beams for support-load updates. The constructor without mapping and user tables
 * sets support-load-table-only mode, which skips 3D creation and leaves the SGenM tables null.
 * Progress goes through IProgress to the bar, scaled by ProgressEnd. The Cancel button and the
 * worker share one CancellationTokenSource, and IsOK becomes true only when the loop finishes
 * without an exception.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmProcessingsPDFs.xaml
    /// </summary>
    public partial class FrmProcessingsPDFs : Window
    {
        /// <summary>
        /// Shared by the Cancel button and the worker loop; cancelling it makes the next item check
        /// throw.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        BackgroundWorker bworker = new BackgroundWorker();

        public bool IsOK = false;
        public bool IsOnlyforSupportLoadTable = false;
        /// <summary>
        /// Top value of the bar for this window: with ProgressEnd 50, a report of 80 percent moves
        /// the bar to 40.
        /// </summary>
        public double ProgressEnd = 100;
        /// <summary>
        /// Only ever switched from false to true by worker threads, when any report element has
        /// EL_REF_PSIZE "-1"; the opener reads it after closing.
        /// </summary>
        public bool IsIncludesNonStdOD { get; set; } = false;
        /// <summary>
        /// Opener sets this before the window renders to have nozzle status worked out and saved
        /// for items whose status is still unknown.
        /// </summary>
        public bool IsSavesPDFforIsNozzle { get; set; } = false;

        private static DateTime startTime;

        List<SPDF> sPDFs;
        List<REST_MAPP_TBL> rEST_MAPP_TBLs;
        List<USER_REST_TBL> uSER_REST_TBLs;

        /// <summary>
        /// Left null rather than empty when no column is in the steel list; the support-load update
        /// runs only when columns exist.
        /// </summary>
        public List<StrSteel> StrColumns { get; set; } = null;
        public List<StrSteel> StrHoriBeams { get; set; } = null;

        public FrmProcessingsPDFs(List<SPDF> _sPDFs, List<REST_MAPP_TBL> _rEST_MAPP_TBLs, List<USER_REST_TBL> _uSER_REST_TBLs, List<StrSteel> _strSteels, double progressEnd = 100.0)
        {
            sPDFs = _sPDFs;
            rEST_MAPP_TBLs = _rEST_MAPP_TBLs;
            uSER_REST_TBLs = _uSER_REST_TBLs;

            IsOnlyforSupportLoadTable = false;
            ProgressEnd = progressEnd;
            // A null steel list leaves both properties null, so no support-load data is updated
            // for any item.
            if (_strSteels != null)
            {
                if (_strSteels.Where(r => r.IsColumn).Count() > 0)
                {
                    StrColumns = _strSteels.Where(r => r.IsColumn).ToList();
                }
                if (_strSteels.Where(r => r.IsHoriBeam).Count() > 0)
                {
                    StrHoriBeams = _strSteels.Where(r => r.IsHoriBeam).ToList();
                }
            }

            InitializeComponent();
        }

        public FrmProcessingsPDFs(List<SPDF> _sPDFs, List<StrSteel> _strSteels, double progressEnd = 100.0)
        {
            sPDFs = _sPDFs;
            rEST_MAPP_TBLs = null;
            uSER_REST_TBLs = null;

            IsOnlyforSupportLoadTable = true;
            ProgressEnd = progressEnd;
            if (_strSteels != null)
            {
                if (_strSteels.Where(r => r.IsColumn).Count() > 0)
                {
                    StrColumns = _strSteels.Where(r => r.IsColumn).ToList();
                }
                if (_strSteels.Where(r => r.IsHoriBeam).Count() > 0)
                {
                    StrHoriBeams = _strSteels.Where(r => r.IsHoriBeam).ToList();
                }
            }

            InitializeComponent();
        }

        // Ref001: https://stackoverflow.com/questions/35272032/use-iprogresst-to-update-the-ui
        private async Task DataProcessnCreate3DsAsync(IProgress<ProgressReportModel> progress, CancellationTokenSource cts)
        {
            // An empty or null list returns without reporting, and the caller of this method still
            // sets IsOK and closes, so it counts as success.
            if (sPDFs == null || sPDFs.Count == 0) return;

            ProgressReportModel report = new ProgressReportModel();

            // The options are not passed to Parallel.ForEach, so cancellation takes effect only at
            // the throw at the end of each item; items already running finish first.
            ParallelOptions po = new ParallelOptions();
            po.CancellationToken = cts.Token;

            await Task.Run(() =>
            {
                var rs1 = sPDFs;

                // Counts only items that received a report or model, so the bar can stop short of
                // 100: with 3 of 4 items counted, it reaches 100*3/4 = 75 percent.
                int ii = 0;

                Parallel.ForEach(rs1, sPDF =>
                {
                    string ISOSource = "";
                    string ISOTYPE = "";
                    string NSORIREST = "";
                    string NSSREPORT = "";
                    bool IsC2ISO = false;
                    bool IsSystemsPDF = false;
                    bool IsISOSourceforMultiple = false;

                    // Fills the locals by reference; ISOSource and ISOTYPE feed any SGenM built
                    // below, and NSSREPORT is the text the report processes.
                    sPDF.GetAttributsforsPDFViewer(ref ISOSource, ref ISOTYPE, ref NSSREPORT, ref NSORIREST, ref IsC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);
                    sPDF.IsC2ISO = IsC2ISO;
                    sPDF.IsSystemsPDF = IsSystemsPDF;
                    sPDF.ORIREST = NSORIREST;
                    sPDF.IsISOSourceforMultiple = IsISOSourceforMultiple;

                    // Items at level 2 or below without an ISO source get neither a report nor a
                    // model and are skipped by the 3D step.
                    if (sPDF.LEVEL.ToInt32() > 2)
                    {
                        sPDF.sReport = new SReport(sPDF.NorthDir);

                        sPDF.sReport.TUNITS = sPDF.Unit_T;
                        sPDF.sReport.PUNITS = sPDF.Unit_P;

                        bool IsProcessed = false;
                        sPDF.sReport.Process(NSSREPORT, sPDF.Name_sPDF2, sPDF.FILE_ID, ref IsProcessed, false);
                        sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;

                        if (!IsProcessed)
                        {
                            // A failed report still counts toward progress.
                            sPDF.DownGrade();
                        }
                        else
                        {
                            // The scan of report elements is skipped once any item has already
                            // raised the flag.
                            if (!IsIncludesNonStdOD && sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1").Count() > 0)
                            {
                                this.IsIncludesNonStdOD = true;
                            }

                            #region Nozzle Type    
                            // Runs only when requested and the item's nozzle status is still null.
                            // The report's reference node names decide it first; otherwise, for an
                            // item with an ISO source, a temporary SGenM is built just to check
                            // its node names and then cleared, so the item keeps only its report.
                            // The result is saved either way.
                            if (IsSavesPDFforIsNozzle && sPDF.IsNozzle == null)
                            {
                                sPDF.IsNozzle = sPDF.sReport.REF_NODENAME_TBLs.Count() > 0;
                                if (sPDF.IsNozzle == false && sPDF.IsWithISOSource)
                                {
                                    sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir);
                                    sPDF.sGenM.ISOSource = ISOSource;
                                    sPDF.sGenM.ISOTYPE = ISOTYPE;
                                    sPDF.sGenM.FILE_ID = sPDF.FILE_ID;

                                    sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);

                                    sPDF.IsNozzle = sPDF.sGenM.REF_NODENAME_TBLs.Count() > 0;
                                    sPDF.sGenM = null;
                                }

                                sPDF.SaveIsNozzle();
                            }
                            #endregion
                        }

                        ii++;
                    }
                    else if (sPDF.IsWithISOSource)
                    {
                        sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir);
                        sPDF.sGenM.ISOSource = ISOSource;
                        sPDF.sGenM.ISOTYPE = ISOTYPE;
                        sPDF.sGenM.FILE_ID = sPDF.FILE_ID;
                        // Both tables are null in support-load-table-only mode.
                        sPDF.sGenM.REST_MAPP_TBLs = rEST_MAPP_TBLs;
                        sPDF.sGenM.USER_REST_TBLs = uSER_REST_TBLs;

                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);

                        ii++;
                    }

                    #region "Data process for support loads calculation"
                    if (StrColumns != null && sPDF.sReport != null)
                    {
                        // The report is only created for LEVEL above 2.
                        StrSteel.UpdateSteelDataforLoadTable(sPDF.sReport.LOADS_TBLs, sPDF.sReport.CII_COOR_TBLs, StrColumns, StrHoriBeams, false);
                    }
                    #endregion

                    if (!IsOnlyforSupportLoadTable)
                    {
                        #region "Create new 3Ds"                   
                        // The report path takes precedence; an item with neither a report nor a
                        // model gets no 3D objects.
                        if (sPDF.sReport != null)
                        {
                            PlotTools.Create_Elements3D_sReport(null, sPDF, sPDF.IsLatest);
                            PlotTools.Create_Supports3D_sReport(sPDF, sPDF.IsLatest, false, null);
                        }
                        else
                        if (sPDF.sGenM != null)
                        {
                            PlotTools.Create_Elements3D_sGenM(sPDF, sPDF.IsLatest, sPDF.IsStressed, 1);
                        }
                        #endregion
                    }

                    // Integer division: 7 of 9 gives 700/9 = 77. The same report object is reused
                    // for every call from all threads.
                    report.PercentageComplete = (int)(100 * ii / sPDFs.Count());
                    progress.Report(report);

                    // Checked after the item's work and progress report, so a cancelled run still
                    // completes the current item.
                    po.CancellationToken.ThrowIfCancellationRequested();
                });
            });
        }

        private void ReportProgress(object sender, ProgressReportModel e)
        {
            pbProgress.Value = e.PercentageComplete * ProgressEnd / 100;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to stop DB update and close this window?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // On OK the token is cancelled and the window closes; IsOK stays false, and the
            // awaiting handler then catches the cancellation and returns without a message.
            if (result == MessageBoxResult.OK)
            {
                cts.Cancel();
                Close();
            }
        }

        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            #region "Processings"

            // Created on the UI thread, so ProgressChanged and ReportProgress run on the UI thread
            // even though reports come from worker threads.
            Progress<ProgressReportModel> progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            startTime = DateTime.Now;
            try
            {
                await DataProcessnCreate3DsAsync(progress, cts);
            }
            catch (Exception ex)
            {
                // Unsubscribed first so late reports from still-running items no longer touch the
                // bar.
                progress.ProgressChanged -= ReportProgress;
                // A cancel closes the window itself; an error is shown before the window closes.
                if (!cts.IsCancellationRequested) { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); Close(); }
                return;
            }

            progress.ProgressChanged -= ReportProgress;

            // reset for next use
            pbProgress.Value = 0;
            #endregion

            // Reached only when the loop ends without an exception, which lets the opener tell a
            // finished run from a cancelled or failed one.
            IsOK = true;

            Close();
        }
    }
}
