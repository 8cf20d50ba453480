/*
 * Prepares stressed sPDFs that still lack a report or an ISO source key, then returns the sFILE
 * names of the reports on entries without an ISO source. A background Parallel.ForEach reads each
 * selected entry's attributes, builds an SReport for entries above LEVEL 2 and fills a missing
 * ISOSourceRep, reporting progress through OnReport. The final query runs only after that loop, so
 * it sees the reports it created.
 */
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using SPDFViewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : Window
    {
        #region Stressed
        /// <summary>
        /// The result comes from the whole stressed list after processing: entries with
        /// IsWithISOSource false and a report whose SPDF_FILE_ID is non-zero. It is empty when none
        /// qualify.
        /// </summary>
        private async Task<List<string>> GetSelectedOLDFILEsAsync()
        {
            // && binds tighter than ||, so an entry qualifies if it has no report, or if it has an
            // ISO source but an empty ISOSourceRep.
            List<SPDF> selsPDFs_STRESSED = sPDFs_STRESSED.Where(r => r.sReport == null || r.IsWithISOSource && r.ISOSourceRep == "").ToList();
            int num_sPDFs = selsPDFs_STRESSED.Count();
            // With nothing to process, the progress bar is not made visible and the method goes
            // straight to the message and the final query.
            if (num_sPDFs > 0)
            {
                pbProgress.Visibility = System.Windows.Visibility.Visible;

                System.IProgress<RalleTro.ProgressReportModel> progress = new System.Progress<RalleTro.ProgressReportModel>(new Action<RalleTro.ProgressReportModel>(OnReport));
                RalleTro.ProgressReportModel report = new RalleTro.ProgressReportModel();
                int ii = 0;
                ftxtMsgs.txt.Text = "Check for PDF - STRESS file names...";
                pbProgress.Value = 1;
                await Task.Factory.StartNew(() =>
                {
                    IEnumerable<SPDF> selsPDFs_STRESSED_NotAssinedYet = selsPDFs_STRESSED.Where(r => r.sReport == null || (r.IsWithISOSource && r.ISOSourceRep == ""));
                    Parallel.ForEach(selsPDFs_STRESSED_NotAssinedYet, sPDF =>
                    {
                        ii += 1;                       
                        string oLDFILE = "", sFILE = "", sFILE1 = "", sFILE1_short = "";
                        bool IsCNGPART = false;
                        bool IsC2ISO = false, IsSystemsPDF = false, IsISOSourceforMultiple = false;
                        sPDF.GetAttributsforsPDFViewer(ref oLDFILE, ref sFILE, ref sFILE1, ref sFILE1_short, ref IsC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);
                        sPDF.IsC2ISO = IsC2ISO;
                        sPDF.IsSystemsPDF = IsSystemsPDF;
                        sPDF.ORIREST = sFILE1_short;
                        sPDF.IsISOSourceforMultiple = IsISOSourceforMultiple;

                        // Only entries above LEVEL 2 get a report, and only when they have none
                        // yet; when Process leaves IsCNGPART false, the entry is passed to
                        // DownGrade.
                        if (sPDF.sReport == null && sPDF.LEVEL.ToInt32() > 2)
                        {
                            sPDF.sReport = new SReport(sPDF.NorthDir);
                            sPDF.sReport.Process(sFILE1, sPDF.Name_sPDF2, sPDF.FILE_ID, ref IsCNGPART, false);
                            sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;
                            if (!IsCNGPART)
                            {
                                sPDF.DownGrade();
                            }
                        }

                        // An existing key is kept, and only an empty one is filled from oLDFILE.
                        if (sPDF.ISOSourceRep == "")
                            sPDF.ISOSourceRep = SPDF.GetISOSourceRep(oLDFILE);

                        // Refreshes at ii = 1, 6, 11, ...: with 40 entries, ii = 6 gives 100 * 6 /
                        // 40 = 15.
                        if (num_sPDFs > 0 && ii % 5 == 1)
                            report.PercentageComplete = (100 * ii) / num_sPDFs;
                        progress.Report(report);
                    });
                });
            }

            ftxtMsgs.txt.Text = "Check for PDF - STRESS file names...";
            pbProgress.Value = 1;

            await Task.Delay(10);
            return sPDFs_STRESSED.Where(r => r.IsWithISOSource == false && r.sReport != null && r.sReport.SPDF_FILE_ID != 0).Select(r => r.sReport.sFILE).ToList();
        }

        #endregion
    }
}
