/*
 * Runs a staged validation pass over the newly committed sPDFs and the stressed set. Each stage
 * awaits a Parallel.ForEach on a background task while the UI message text and a shared progress
 * report are updated. First, entries without an sGenM get their attributes read and, unless their
 * ISO source serves several entries, their own SGenM built. Then one SGenM is built per distinct
 * ISOSourceRep and shared by every still-empty entry with that key. The Model flag adds SReport
 * processing for the latest stress groups, and the DesignPlan flag adds overlap detection against
 * those reports, then change-point comparison, in that order because each stage reads what the one
 * before filled in.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using SPDFViewer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : Window
    {
        #region Validations_sPDF_sReport_sGenM
        /// <summary>
        /// progressOpptions is a bit set, and only its Model and DesignPlan bits are tested; the
        /// first two stages run whatever it holds. Being async void, the method cannot be awaited
        /// by callers, and it finishes only after a final three-second delay.
        /// </summary>
        private async void ValidationLocal_NEW_CommitedsPDFs(ProgressOpptions progressOpptions)
        {
            // num_sPDFs and ii are shared by all stages: each stage resets num_sPDFs to its own
            // item count and restarts ii at zero before its loop.
            int num_sPDFs = 0;
            int ii = 0;
            RalleTro.ProgressReportModel report = new RalleTro.ProgressReportModel();
            // The Progress is created here on the UI thread, so OnReport runs there; the same
            // report object is passed on every call, with PercentageComplete changed between
            // calls.
            System.IProgress<RalleTro.ProgressReportModel> progress = new System.Progress<RalleTro.ProgressReportModel>(new Action<RalleTro.ProgressReportModel>(OnReport));
            // progress_before holds the percentage reached when a stage starts, so each later
            // stage adds its share on top of it.
            int progress_before = 0;

            if (sPDFs_NEW.Where(r => r.sGenM == null).Count() > 0)
            {
                // The message is set before the short delay so the UI can show it before the
                // background work starts.
                ftxtMsgs.txt.Text = "Processing ISO Natural Attributions..."; await Task.Delay(10);
                await Task.Factory.StartNew(() =>
                {
                    num_sPDFs = sPDFs_NEW.Where(r => r.sGenM == null).Count();
                    ii = 0;
                    // The filtered set is turned into a list so the loop works on a fixed snapshot
                    // while it assigns sGenM, which the filter itself tests.
                    List<SPDF> sPDFs_NEWs_Process = sPDFs_NEW.Where(r => r.sGenM == null).ToList();
                    Parallel.ForEach(sPDFs_NEWs_Process, _sPDF_NEW =>
                    {
                        string oLDFILE = "", sFILE = "", sFILE1 = "", sFILE1_short = "";
                        bool IsC2ISO = false, IsSystemsPDF = false, IsISOSourceforMultiple = false;
                        // Attributes come back through ref parameters, and the flags and short
                        // name are stored on the entry so that later stages can filter on
                        // IsISOSourceforMultiple.
                        _sPDF_NEW.GetAttributsforsPDFViewer(ref oLDFILE, ref sFILE, ref sFILE1, ref sFILE1_short, ref IsC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);
                        _sPDF_NEW.IsC2ISO = IsC2ISO; _sPDF_NEW.IsSystemsPDF = IsSystemsPDF; _sPDF_NEW.ORIREST = sFILE1_short; _sPDF_NEW.IsISOSourceforMultiple = IsISOSourceforMultiple;

                        // ISOSourceRep is the grouping key the second stage uses to share one
                        // SGenM.
                        _sPDF_NEW.ISOSourceRep = SPDF.GetISOSourceRep(oLDFILE);

                        // Entries with a shared ISO source are left without an sGenM here, so the
                        // second stage picks them up.
                        if (!IsISOSourceforMultiple)
                        {
                            _sPDF_NEW.sGenM = new SGenM(NorthDir) { ISOSource = oLDFILE, ISOTYPE = sFILE, FILE_ID = _sPDF_NEW.FILE_ID, REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs };
                            _sPDF_NEW.sGenM.Process(_sPDF_NEW.ORIREST, _sPDF_NEW.FILE_ID);
                        }

                        ii += 1;
                        // The percentage is refreshed only when ii % 5 == 1 (1, 6, 11, ...), and
                        // this stage maps onto 0 to 30: with 20 entries, ii = 11 gives 30 * 11 /
                        // 20 = 16 by integer division. Report is still called for every item.
                        if (num_sPDFs > 0 && ii % 5 == 1)
                            report.PercentageComplete = (30 * ii) / num_sPDFs;
                        progress.Report(report);
                    });
                });
            }

            // Only entries the first stage skipped because their ISO source is shared reach this
            // stage.
            if (sPDFs_NEW.Where(r => r.IsISOSourceforMultiple == true && r.sGenM == null).Count() > 0)
            {
                ftxtMsgs.txt.Text = "Processing ISO Other Circuit Attributions..."; await Task.Delay(10);
                progress_before = report.PercentageComplete;
                await Task.Factory.StartNew(() =>
                {
                    // num_sPDFs counts distinct ISOSourceRep keys; the first entry of each group
                    // stands for the whole group.
                    num_sPDFs = sPDFs_NEW.Where(r => r.IsISOSourceforMultiple == true && r.sGenM == null).GroupBy(gr => gr.ISOSourceRep).Select(gr => gr.First()).Count();
                    ii = 0;
                    List<SPDF> sPDFs_NEW_distincts = sPDFs_NEW.Where(r => (r.IsISOSourceforMultiple && r.sGenM == null)).GroupBy(gr => gr.ISOSourceRep).Select(gr => gr.First()).ToList();
                    Parallel.ForEach(sPDFs_NEW_distincts.ToList(), _sPDF_NEW =>
                    {
                        // The SGenM is built from the representative's stored ISOSource and
                        // ISOTYPE, not from freshly read attributes.
                        _sPDF_NEW.sGenM = new SGenM(NorthDir) { ISOSource = _sPDF_NEW.ISOSource, ISOTYPE = _sPDF_NEW.ISOTYPE, FILE_ID = _sPDF_NEW.FILE_ID, REST_MAPP_TBLs = frmSPDFViewer.REST_MAPP_TBLs, USER_REST_TBLs = frmSPDFViewer.USER_REST_TBLs };
                        _sPDF_NEW.sGenM.Process(_sPDF_NEW.ORIREST, _sPDF_NEW.FILE_ID);
                        // Every other entry with the same key and no sGenM yet receives the same
                        // SGenM instance, so one Process call serves the whole group; the
                        // representative already has its own and drops out of the filter.
                        Parallel.ForEach(sPDFs_NEW.Where(r => r.sGenM == null && r.ISOSourceRep == _sPDF_NEW.ISOSourceRep).ToList(), _sPDF_NEW2 =>
                        {
                            _sPDF_NEW2.sGenM = _sPDF_NEW.sGenM;
                        });

                        ii += 1;
                        if (num_sPDFs > 0 && ii % 5 == 1)
                            report.PercentageComplete = progress_before + ((50 * ii) / num_sPDFs);
                        progress.Report(report);
                    });
                });
            }

            // rs1 holds the StressFileID of each latest, stressed entry; sPDFsforSReport keeps
            // every stressed entry that shares one of those IDs, older ones included.
            IEnumerable<string> rs1 = sPDFs_STRESSED.Where(r => r.IsLatest && r.IsStressed).Select(r => r.StressFileID);
            List<SPDF> sPDFsforSReport = sPDFs_STRESSED.Where(r => rs1.Contains(r.StressFileID)).ToList();

            if ((progressOpptions & ProgressOpptions.Model) != 0)
            {
                if (sPDFsforSReport.Where(r => r.sReport == null).Count() > 0)
                {
                    ftxtMsgs.txt.Text = "Processing ISO Summation/Breaking/Consolidation Slope...";
                    progress_before = report.PercentageComplete;
                    await Task.Factory.StartNew(() =>
                    {
                        num_sPDFs = sPDFsforSReport.Where(r => r.sReport == null).Count();
                        ii = 0;
                        // Entries whose sReport is still null after this stage are left out of the
                        // overlap search below.
                        Parallel.ForEach(sPDFsforSReport.Where(r => r.sReport == null), _sPDF_Stress =>
                        {
                            _sPDF_Stress.ProcessSReport(NorthDir, true);

                            ii += 1;
                            if (num_sPDFs > 0 && ii % 5 == 1)
                                report.PercentageComplete = progress_before + ((65 * ii) / num_sPDFs);
                            progress.Report(report);
                        });
                    });
                }
            }

            if ((progressOpptions & ProgressOpptions.DesignPlan) != 0)
            {
                if (sPDFs_NEW.Where(r => !r.IsISOSourceforMultiple).Count() > 0)
                {
                    ftxtMsgs.txt.Text = "Processing Class Overwrapping within Two ISO PDFs...";
                    progress_before = report.PercentageComplete;
                    await Task.Factory.StartNew(() =>
                    {
                        num_sPDFs = sPDFs_NEW.Where(r => !r.IsISOSourceforMultiple).Count();
                        ii = 0;
                        // Unlike the first stage, this covers all non-shared entries, including
                        // ones that already had an sGenM before this method ran.
                        Parallel.ForEach(sPDFs_NEW.Where(r => !r.IsISOSourceforMultiple), _sPDF_NEW =>
                        {
                            // Candidates must be latest, have LEVEL above 2 and hold a report;
                            // entries outside sPDFsforSReport are never matched.
                            List<SPDF> sPDFsOverWrappeds = SPDF.GetOverwrappedsPDFs(sPDFsforSReport.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2 && r.sReport != null).ToList(), _sPDF_NEW, true);
                            // StressISOIDs is set only when at least one overlap is found, so
                            // entries without an overlap keep their earlier value.
                            if (sPDFsOverWrappeds.Count > 0)
                            {
                                _sPDF_NEW.StressISOIDs = sPDFsOverWrappeds.Select(r => r.FILE_ID).ToList();
                            }

                            ii += 1;
                            if (num_sPDFs > 0 && ii % 5 == 1)
                                report.PercentageComplete = progress_before + (75 * ii) / num_sPDFs;
                            progress.Report(report);
                        });
                    });
                }

                // This stage runs whether or not the overlap stage ran, and picks every entry
                // flagged IsStressISOFound.
                if (sPDFs_NEW.Where(r => r.IsStressISOFound).Count() > 0)
                {
                    ftxtMsgs.txt.Text = "Processing New Stress ISO Extra Bendings or Support...";
                    progress_before = report.PercentageComplete;
                    await Task.Factory.StartNew(() =>
                    {
                        num_sPDFs = sPDFs_NEW.Where(r => r.IsStressISOFound).Count();
                        ii = 0;
                        Parallel.ForEach(sPDFs_NEW.Where(r => r.IsStressISOFound), _sPDF_NEW =>
                        {
                            List<int> fIDsforStress = _sPDF_NEW.StressISOIDs;
                            // Reports are looked up in the full stressed list by FILE_ID and
                            // passed on as objects; when none of the matching entries has a
                            // report, the entry is skipped and its change flags stay as they were.
                            List<object> sReports = sPDFs_STRESSED.Where(r => fIDsforStress.Contains(r.FILE_ID) && r.sReport != null).Select(r => (object)r.sReport).ToList();
                            if (sReports.Count() > 0)
                            {
                                // A fresh list is filled by the comparison for each entry; null
                                // rows are skipped, and every other row is rebuilt field by field
                                // into the viewer's shared CNG_POINT_TBLs_NEWvsStress collection.
                                List<CNG_POINT_TBL> _CNG_POINT_TBLs = new List<CNG_POINT_TBL>();
                                ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.Plan3DClassselected, _sPDF_NEW.Name_sPDF2, NorthDir, EL_PRITERO.UNIT_L, sReports, _sPDF_NEW.sGenM, _CNG_POINT_TBLs, out bool IsLayouChanged, out bool IsSupportChanged, -1, false);
                                foreach (CNG_POINT_TBL r in _CNG_POINT_TBLs.Where(r => r != null))
                                {
                                    frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Add(new CNG_POINT_TBL
                                    {
                                        CNG_CII_COOR_TBL = r.CNG_CII_COOR_TBL,
                                        CNG_CII_EL_TBLs = r.CNG_CII_EL_TBLs,
                                        CNG_CII_RIGID_TBLs = r.CNG_CII_RIGID_TBLs,
                                        CNG_EAST = r.CNG_EAST,
                                        CNG_NORTH = r.CNG_NORTH,
                                        CNG_EL = r.CNG_EL,
                                        CNG_ID = r.CNG_ID,
                                        CNG_NEW_TAGs = r.CNG_NEW_TAGs,
                                        CNG_NEW_TYPEs = r.CNG_NEW_TYPEs,
                                        CNG_NODE2 = r.CNG_NODE2,
                                        CNG_NODE_SHOW = r.CNG_NODE_SHOW,
                                        CNG_NOTES_LAYOUT = r.CNG_NOTES_LAYOUT,
                                        CNG_NOTES_SUPPORT = r.CNG_NOTES_SUPPORT,
                                        CNG_OLD_TAGs = r.CNG_OLD_TAGs,
                                        CNG_OLD_TYPEs = r.CNG_OLD_TYPEs,
                                        CNG_SORT = r.CNG_SORT,
                                        CNG_SPDF2 = r.CNG_SPDF2
                                    });
                                }

                                // Both flags come from the comparison's out parameters.
                                _sPDF_NEW.IsLayoutChanged = IsLayouChanged;
                                _sPDF_NEW.IsSupportChanged = IsSupportChanged;
                            }

                            ii += 1;
                            if (num_sPDFs > 0 && ii % 5 == 1)
                                report.PercentageComplete = progress_before + 100 * ii / num_sPDFs;
                            progress.Report(report);
                        });
                    });
                }
            }

            // The method does not complete until three seconds after the last stage.
            await Task.Delay(3000);
        }
        #endregion
    }
}
