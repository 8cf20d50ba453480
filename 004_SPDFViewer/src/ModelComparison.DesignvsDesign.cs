/*
 * Compares design sPDFs against earlier designs to find the latest sPDFs whose layout changed, and
 * removes duplicate change points from change-point lists. ReturnLayoutChangedsPDFDesignvsDesign
 * works in three stages that split the progress bar 0–10, 10–30 and 30–100. First it gathers the
 * latest sPDFs with their overlapping older sPDFs. Then it builds an SGenM model in parallel for
 * every gathered sPDF that lacks one. Finally it compares each latest model with its older models
 * through TableUpdate_CNG_POINT_TBLs_byCoord. A shared CancellationTokenSource can stop the
 * parallel stages and is disposed by this method.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Data;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Threading;
using System.IO.MemoryMappedFiles;

using RalleTro.Tools;
using RalleTro.S_GenM;
using ClosedXML.Excel;
using static SPDFViewer.DatagridViewer;

    namespace SPDFViewer
    {
        public static partial class ModelComparison
        {
            /// <summary>
            /// Keeps one row per group of change points that share an SPDF ID, CNG_NODE2,
            /// CNG_NODE_SHOW and both notes. The survivor is the row with the lowest CNG_ID. For
            /// example, identical rows with IDs 3, 5 and 8 form the pairs (3,5), (3,8) and (5,8),
            /// so 5 and 8 are removed and 3 stays.
            /// </summary>
            public static void TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(List<CNG_POINT_TBL> cNG_POINT_TBLs)
            {
                // Any exception is swallowed, so the list may be left only partly deduplicated.
                try
                {
                    // Null rows are dropped first so the lambdas below can read fields without
                    // checks.
                    cNG_POINT_TBLs.RemoveAll(r => r == null);
                    List<string> fIDnums = cNG_POINT_TBLs.Select(r => r.CNG_SPDFID).Distinct().ToList();

                    foreach (string sPDFID in fIDnums)
                    {
                        // The list is self-joined within one SPDF ID, and null notes count as
                        // empty so that null and "" match. Each duplicate pair is taken once,
                        // through the lower-to-higher ID filter, and the higher ID is selected for
                        // removal.
                        var cNG_IDs = cNG_POINT_TBLs.Where(r => r.CNG_SPDFID == sPDFID)
                        .Join(
                        cNG_POINT_TBLs.Where(r => r.CNG_SPDFID == sPDFID),
                        r1 => new {
                            r1.CNG_NODE2,
                            r1.CNG_NODE_SHOW,
                            CNG_NOTES_LAYOUT = r1.CNG_NOTES_LAYOUT == null ? "" : r1.CNG_NOTES_LAYOUT,
                            CNG_NOTES_SUPPORT = r1.CNG_NOTES_SUPPORT == null ? "" : r1.CNG_NOTES_SUPPORT },
                        r2 => new {
                            r2.CNG_NODE2,
                            r2.CNG_NODE_SHOW,
                            CNG_NOTES_LAYOUT = r2.CNG_NOTES_LAYOUT == null ? "" : r2.CNG_NOTES_LAYOUT,
                            CNG_NOTES_SUPPORT = r2.CNG_NOTES_SUPPORT == null ? "" : r2.CNG_NOTES_SUPPORT },
                        (r1, r2) => new { r1, r2 })
                        .Where(a => a.r1.CNG_ID < a.r2.CNG_ID)
                        .Select(a => a.r2.CNG_ID);
                        if (cNG_IDs.Count() > 0)
                        {
                            // The SPDF ID check keeps an ID that repeats under another SPDF ID
                            // from being removed.
                            cNG_POINT_TBLs.RemoveAll(r => r.CNG_SPDFID == sPDFID && cNG_IDs.Contains(r.CNG_ID));
                        }
                    }
                }
                catch 
                {

                }
            }

        /// <summary>
        /// Returns the latest sPDFs whose compared layout changed, sorted by Name_sPDF2. If
        /// isIncludingMissingsPDF is set, it also returns latest sPDFs with no modelled older
        /// overlap but an older sPDF on the same LINE_AREA and LINE_NO. It returns an empty list if
        /// cancelled while models are being built.
        /// </summary>
        public static List<SPDF> ReturnLayoutChangedsPDFDesignvsDesign(List<SPDF> sPDFs,
                List<REST_MAPP_TBL> rEST_MAPP_TBLs, List<USER_REST_TBL> uSER_REST_TBLs, bool isIncludingMissingsPDF,
                object sender, CancellationTokenSource cts)
            {
                List<SPDF> sPDFsforView = new List<SPDF>();
                List<SPDF> sPDFs_LayoutChanged = new List<SPDF>();

                int ii = -1;
                // Only sPDFs with IsLatest true drive the comparison; older ones enter only as
                // overlaps.
                int numtoRead = sPDFs.Where(r => r.IsLatest == true).Count();
                foreach (SPDF sPDF in sPDFs.Where(r => r.IsLatest == true))
                {
                    ii += 1;
                    sPDFsforView.Add(sPDF);
                    sPDFsforView.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs.ToList().Where(r => r.IsLatest == false).ToList(),
                        sPDF, false));
                    if (sender != null)
                    {
                        // This stage fills 0–10 percent, and progress is reported only at
                        // multiples of 5. With 4 items, t runs 2, 5, 7, 10, so only 5 and 10 are
                        // sent.
                        int t = 10 * (ii + 1) / numtoRead;
                        if (t % 5 == 0) (sender as BackgroundWorker).ReportProgress(t);
                    }
                }
                // An older sPDF can overlap several latest ones, so repeats are removed before
                // models are built.
                sPDFsforView = sPDFsforView.Distinct().ToList();

                var po = new ParallelOptions();

                // Without a token source, the default token never cancels, so the
                // ThrowIfCancellationRequested calls do nothing.
                if (cts != null) po.CancellationToken = cts.Token;
                ii = -1;
                numtoRead = sPDFsforView.Count();
                try
                {
                    // Only sPDFs without an SGenM are processed, so models already built are
                    // reused.
                    Parallel.ForEach(sPDFsforView.Where(r => r.sGenM == null),po, sPDF =>
                        {
                            ii += 1;
                            string ISOSource = "";
                            string ISOTYPE = "";
                            string source = "";
                            string fileType = "";
                            bool isC2ISO = false;
                            bool isSystemsPDF = false;
                            bool isISOSourceforMultiple = false;
                            // The attributes read here set the sPDF flags and the ISO source and
                            // type for its new SGenM.
                            sPDF.GetAttributsforsPDFViewer(ref ISOSource, ref ISOTYPE, ref source, ref fileType, ref isC2ISO, ref isSystemsPDF,
              ref isISOSourceforMultiple);
                            sPDF.IsC2ISO = isC2ISO;
                            sPDF.IsSystemsPDF = isSystemsPDF;
                            sPDF.ORIREST = fileType;
                            sPDF.IsISOSourceforMultiple = isISOSourceforMultiple;
                            sPDF.sGenM = new SGenM(sPDF.NorthDir)
                            {
                                ISOSource = ISOSource,
                                ISOTYPE = ISOTYPE,
                                FILE_ID = sPDF.FILE_ID,
                                REST_MAPP_TBLs = rEST_MAPP_TBLs,
                                USER_REST_TBLs = uSER_REST_TBLs,
                                LINE_NO = sPDF.LINE_NO
                            };
                            // Process needs ORIREST, which is set from fileType above, so the
                            // assignment must come first.
                            sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                            sPDF.VBox.Update(sPDF.sGenM.VBox);
                            if (sender != null)
                            {
                                int t = 10 + 20 * (ii + 1) / numtoRead;
                                if (t % 5 == 0) (sender as BackgroundWorker).ReportProgress(t);
                            }
                            po.CancellationToken.ThrowIfCancellationRequested();
                        }
                    );
                }
                catch (OperationCanceledException ex)
                {
                    // The source is disposed here, and the early return skips the comparison
                    // stage.
                    cts.Dispose();
                    return new List<SPDF>();
                }
                ii = -1;
                numtoRead = sPDFs.Where(r => r.IsLatest == true && r.sGenM != null).Count();
                try
                {
                    // The filter on sGenM skips latest sPDFs whose model was never built.
                    Parallel.ForEach(sPDFs.Where(r => r.IsLatest == true && r.sGenM != null), po, sPDF =>
                        {
                        ii += 1;
                            List<object> OlderSGenMs = new List<object>();
                            foreach (SPDF OlderSpdf in SPDF.GetOverwrappedsPDFs(sPDFs.ToList().Where(r => r.IsLatest == false).ToList(),
                            sPDF, false).Where(r=>r.sGenM !=null))
                            {
                                OlderSGenMs.Add(OlderSpdf.sGenM);
                            }
                            if (OlderSGenMs.Count() > 0)
                            {
                                List<CNG_POINT_TBL> CNG_POINT_TBLs_Changeds = new List<CNG_POINT_TBL>();
                                // The change-point rows are collected into a local list, and only
                                // the layout flag decides the result.
                                TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.Model, sPDF.Name_PDF2, sPDF.NorthDir,
                                            EL_PRITERO.UNIT_L, OlderSGenMs,
                                            sPDF.sGenM, CNG_POINT_TBLs_Changeds, out bool isLayoutChanged, out bool isSupportChanged);
                                if (isLayoutChanged)
                                    lock (sPDFs_LayoutChanged) sPDFs_LayoutChanged.Add(sPDF);


                            }
                            else
                            {
                                // This branch covers a latest sPDF whose older sPDFs have no
                                // model, or that has none at all.
                                if (isIncludingMissingsPDF)
                                {
                                    IEnumerable<SPDF> overSPDFs = sPDFs.Where(r => r.IsLatest == false
                                                         && r.LINE_AREA == sPDF.LINE_AREA && r.LINE_NO == sPDF.LINE_NO);

                                    if (overSPDFs.Count() > 0)
                                        lock (sPDFs_LayoutChanged) sPDFs_LayoutChanged.Add(sPDF);
                                }

                            }

                            if (sender != null)
                            {
                                // This stage fills 30–100 percent, and progress is sent on every
                                // fifth processed item instead of on multiples of 5.
                                int t = 30 + 70 * (ii + 1) / numtoRead;
                                if (ii % 5 == 0) (sender as BackgroundWorker).ReportProgress(t);
                            }
                            po.CancellationToken.ThrowIfCancellationRequested();
                        }
                    );
                }
                catch (OperationCanceledException ex)
                {

                }
                finally
                {
                    // Cancellation here is swallowed, so the changes found so far are still
                    // returned.
                    cts?.Dispose();
                }


                return sPDFs_LayoutChanged.OrderBy(r=>r.Name_sPDF2).ToList();
            }

        
        }
}
