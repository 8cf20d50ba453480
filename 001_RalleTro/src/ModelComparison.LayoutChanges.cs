/*
 * Finds design documents whose layout differs from overlapping older revisions, and removes
 * duplicate change-point rows. The dedup helper keeps the lowest-ID row of each group of identical
 * rows per document. The comparison method runs in three passes that share one ParallelOptions and
 * one progress scale. Pass one gathers each latest SPDF with its overlapping non-latest ones
 * (0–10%). Pass two builds and processes an SGenM for any of them lacking one (10–30%). Pass three
 * compares each latest SPDF's SGenM against its opponents' and collects the changed ones
 * (30–100%).
 */
using RalleTro.S_GenM;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro
{
    public static partial class ModelComparison
    {
        public static void TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(List<CNG_POINT_TBL> cNG_POINT_TBLs)
        {
            try
            {

                // Null rows are dropped first so the projections below can read CNG_SPDFID and the
                // other fields.
                cNG_POINT_TBLs.RemoveAll(r => r == null);
                foreach (string sPDFID in cNG_POINT_TBLs.Select(r => r.CNG_SPDFID).Distinct().ToList())
                {  
                    // Self-join within one document on nodes, show flag and notes, with null notes
                    // matched as empty. Keeping only pairs where r1 has the lower ID selects every
                    // row that has a lower-ID twin. Example: identical rows with IDs 3, 5 and 9
                    // give pairs (3,5), (3,9) and (5,9), so 5 and 9 are removed and 3 survives.
                    var cNG_IDs= cNG_POINT_TBLs.Where(r=>r.CNG_SPDFID == sPDFID)
                    .Join(
                        cNG_POINT_TBLs.Where(r => r.CNG_SPDFID == sPDFID),
                        r1 => new { r1.CNG_NODE1 , r1.CNG_NODE2 ,r1.CNG_NODE_SHOW, CNG_NOTES_LAYOUT = r1.CNG_NOTES_LAYOUT ?? "", CNG_NOTES_SUPPORT = r1.CNG_NOTES_SUPPORT ?? "" },
                        r2 => new { r2.CNG_NODE1, r2.CNG_NODE2, r2.CNG_NODE_SHOW, CNG_NOTES_LAYOUT = r2.CNG_NOTES_LAYOUT ?? "", CNG_NOTES_SUPPORT = r2.CNG_NOTES_SUPPORT ?? "" }, 
                        (r1, r2) => new { r1, r2 })
                        .Where(a => a.r1.CNG_ID < a.r2.CNG_ID)
                        .Select(a => a.r2.CNG_ID);

                    if (cNG_IDs.Count() > 0)
                    {
                        // Removal is limited to the current document, because CNG_ID values are
                        // only compared within one CNG_SPDFID here.
                        cNG_POINT_TBLs.RemoveAll(r => r.CNG_SPDFID == sPDFID && cNG_IDs.Contains(r.CNG_ID));
                    }

                }
            }

            catch
            {
            }
        }
        /// <summary>
        /// Returns the latest SPDFs whose layout changed, sorted by Name_sPDF2. When
        /// isIncludingMissingsPDF is set, it also returns latest SPDFs with no processed opponent
        /// but with an older entry on the same LINE_AREA and LINE_NO. Cancellation during pass two
        /// returns an empty list. Cancellation during pass three returns what was collected so far.
        /// </summary>
        public static List<SPDF> ReturnLayoutChangedsPDFDesignvsDesign(List<SPDF> sPDFs, List<RalleTro.Tools.REST_MAPP_TBL> rEST_MAPP_TBLs, List<RalleTro.Tools.USER_REST_TBL> uSER_REST_TBLs, bool isIncludingMissingsPDF, object sender, System.Threading.CancellationTokenSource cts)
        {
            List<SPDF> layoutChangedPDFs = new List<SPDF>();
            List<SPDF> sPDFs_LayoutChanged = new List<SPDF>();

            int ii = -1; int numtoRead = sPDFs.Where(r => r.IsLatest).Count();
            foreach (var item in sPDFs.Where(r => r.IsLatest==true))
            {
                ii++;
                layoutChangedPDFs.Add(item);
                // Each latest item is followed by its non-latest overlaps, so an older SPDF
                // overlapping several latest ones appears more than once until the Distinct below.
                layoutChangedPDFs.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest==false).ToList(), item,false));

                if (sender != null)
                {
                    // Integer progress within 0–10, reported only on multiples of five. Example:
                    // with numtoRead 20, item ii=9 gives 10*10/20 = 5, which is reported.
                    int prog = 10 * (ii + 1) / numtoRead;
                    if (prog % 5 == 0) (sender as System.ComponentModel.BackgroundWorker).ReportProgress(prog);
                }
            }
           layoutChangedPDFs = layoutChangedPDFs.Distinct().ToList();

            

           System.Threading.Tasks.ParallelOptions po = new System.Threading.Tasks.ParallelOptions();
           // Without a token source the options keep the default token, which is never cancelled,
           // so both loops always run to completion.
           if (cts!=null)po.CancellationToken = cts.Token;
            ii = -1; numtoRead = layoutChangedPDFs.Count();
            try
            {
                #region genp5
				
                #region Parallel.Foreach
                // Only SPDFs without an SGenM are processed, so results already built from an
                // earlier call are reused.
                System.Threading.Tasks.Parallel.ForEach(layoutChangedPDFs.Where(r=>r.sGenM==null), po, ((sPDF) =>
                {
                    ii++;
                    string ISOSource = ""; string ISOTYPE = "";
                    string ISONAME = ""; string ORIREST = ""; bool isIso2 = false; bool IsSystemsPDF = false; bool IsISOSourceforMultiple = false;
                    // The attributes read here go both onto the SPDF and into the new SGenM, and
                    // ORIREST is then passed to Process.
                    sPDF.GetAttributsforsPDFViewer(ref ISOSource, ref ISOTYPE, ref ISONAME, ref ORIREST, ref isIso2,ref IsSystemsPDF, ref IsISOSourceforMultiple);
                    sPDF.IsC2ISO = isIso2;
                    sPDF.IsSystemsPDF = IsSystemsPDF;
                    sPDF.ORIREST = ORIREST;
                    sPDF.IsISOSourceforMultiple=IsISOSourceforMultiple;
                    sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir)
                    {
                        ISOSource = ISOSource,
                        ISOTYPE = ISOTYPE,
                        FILE_ID = sPDF.FILE_ID,
                        REST_MAPP_TBLs = rEST_MAPP_TBLs,
                        USER_REST_TBLs = uSER_REST_TBLs,
                        LINE_NO=sPDF.LINE_NO
                    };
                    sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                    sPDF.VBox.Update(sPDF.sGenM.VBox);
                    if (sender != null)
                    {
                        // Maps this pass onto 10–30% of the progress bar.
                        int prog = 10 + 20 * (ii + 1) / numtoRead;
                        if (prog % 5 == 0) (sender as System.ComponentModel.BackgroundWorker).ReportProgress(prog);
                    }
                    po.CancellationToken.ThrowIfCancellationRequested();

                }));
                #endregion
                #endregion
            }

            catch (OperationCanceledException)
            {
                cts.Dispose();
                return new List<SPDF>();
            }

            ii = -1; numtoRead = sPDFs.Where(r => r.IsLatest && r.sGenM !=null).Count();
            try
            {
                try
                {
                    #region genp5
                    #region Parallel.Foreach
                    // Only latest SPDFs that got an SGenM take part; the opponents are their
                    // overlapping non-latest SPDFs that also have one.
                    System.Threading.Tasks.Parallel.ForEach(sPDFs.Where(r => r.IsLatest && r.sGenM !=null), po, ((sPDF) =>
                    {
                        ii++;

                        List<object> sGenM_Opponents = new List<object>();
                        foreach (var item in SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest == false).ToList(), sPDF, false).Where(r=>r.sGenM !=null))
                        {
                            sGenM_Opponents.Add(item.sGenM);
                        }
                        
                        if (sGenM_Opponents.Count > 0)
                        {
                            bool isManualUpdated = false; bool isLayoutChanged = false;
                            List<CNG_POINT_TBL> cNG_POINT_TBLs = new List<CNG_POINT_TBL>();
                            // Compares in DesignVSDesign mode and fills a throwaway CNG_POINT_TBL
                            // list; only the isLayoutChanged flag is used afterwards.
                            TableUpdate_CNG_POINT_TBLs_byCoord(RalleTro.Tools.sPDFViewModes.DesignVSDesign, sPDF.Name_PDF2, sPDF.NorthDir, RalleTro.Tools.EL_PRITERO.UNIT_L,
                                sGenM_Opponents, sPDF.sGenM, cNG_POINT_TBLs, out isLayoutChanged, out isManualUpdated, -1, false);
                            if (isLayoutChanged)
                            {
                                // List<T> is not thread-safe, so additions from parallel
                                // iterations are serialized on the result list.
                                lock (sPDFs_LayoutChanged) sPDFs_LayoutChanged.Add(sPDF);
                            }

                        }
                        else
                        {
                            if(isIncludingMissingsPDF)
                            {
                                // Having no processed opponent counts as a change only if an older
                                // entry exists for the same line area and line number.
                                var checkPDFs = sPDFs.Where(r => r.IsLatest == false && r.LINE_AREA == sPDF.LINE_AREA && r.LINE_NO ==sPDF.LINE_NO);
                                if (checkPDFs.Count() > 0)
                                {
                                    lock (sPDFs_LayoutChanged) sPDFs_LayoutChanged.Add(sPDF);
                                }
                            }
                        }
                        if (sender != null)
                        {
                            // Maps this pass onto 30–100% of the progress bar, but reports only
                            // when the counter is a multiple of five.
                            int prog = 30 +  70*(ii+1) /numtoRead;
                            if (ii % 5 == 0) (sender as System.ComponentModel.BackgroundWorker).ReportProgress(prog);
                        }
                        po.CancellationToken.ThrowIfCancellationRequested();

                    }));

                    #endregion
                    #endregion
                }
                catch (OperationCanceledException)
                {
                }
            }

            finally
            {
                // The token source is disposed here on every exit from this pass, so callers
                // cannot reuse it.
                cts?.Dispose();
            }
           return sPDFs_LayoutChanged.OrderBy(r => r.Name_sPDF2).ToList();
        }
    }
}
