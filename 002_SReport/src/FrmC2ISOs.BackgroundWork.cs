/*
 * Runs the worker-thread half of the C2 isometric workflow as a BackgroundWorker DoWork handler,
 * moving the shared isogenStatus field from stage to stage. It prepares PCF data, polls C2PCFs
 * until the PCF file count stops growing, checks that the model's parts fit into those files,
 * saves the upgraded PCFs and asks the user to create isometrics. It then polls C2ISOs until
 * drawing output settles, reads ISO numbers, line numbers, break nodes and continuation links from
 * each PDF or DXF output, resolves unmatched drawings, and hands the list to the PDF or DXF
 * upgrade routine. Every early return leaves e.Cancel set, and window and list updates go through
 * the Dispatcher.
 */
namespace S_Report
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using RalleTro;
    using RalleTro.Extensions;
    using RalleTro.Tools;

    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// The status moves None → C2PCF_CreationInProgress → C2PCF_Created → C2PCF_Upgraded →
        /// C2ISO_CreationInProgress → C2ISO_Created → C2ISO_UpgradeInProgress → C2ISO_Upgraded as
        /// the stages below complete.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The PCF folder watch starts before PreparePCF runs. If watch returns false, the work
            // ends as cancelled and this method shows no message of its own.
            if (!this.watch(this.Folder_PCF))
            {
                e.Cancel = true;
                return;
            }

            // The REST_NOTE table is refilled before PreparePCF is called, so the refreshed rows
            // exist when the PCF data is prepared.
            this.sReport.TableFill_REST_NOTE_TBL(true);
            List<REST_NOTE_TBL> rESTNOTETBLs = this.sReport.REST_NOTE_TBLs;
            // PreparePCF reports failure through this ref string. An empty string after the call
            // means it succeeded.
            string message = "";

            // This call fills the tee, ISO-break and ISO-end node fields by ref. SavePCF reads the
            // same three fields later, so they must keep their values until then.
            this.sReport.PreparePCF(
                this.sReport.JOBNAME2,
                "C2",
                this.wsPDFIDs,
                ref this.tEENodes,
                ref this.nODEs_ISO_Break,
                ref this.nODEs_ISO_End,
                sender,
                ref message
            );

            if (message != "")
            {
                this.ShowMessage(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                e.Cancel = true;
                return;
            }

            // With the virtual C2 option on, CopyVirtualC2ToWorkingFolder runs synchronously on
            // the UI thread through Dispatcher.Invoke, and its bool result comes back to this
            // thread. False cancels the work.
            if (this.config_SReport.ISUSEVIRTUALC2.ToBool())
            {
                bool y = this.Dispatcher.Invoke(() => this.CopyVirtualC2ToWorkingFolder());
                if (!y)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // x counts how many drawings have already been read as a probe in the drawing loop, so
            // each newly counted drawing triggers one read.
            int x;
            // This outer state loop ends by break once the drawing output has settled, or by
            // return on cancel or error. It goes round again only when the status is None after
            // the drawing loop.
            while (true)
            {
                // The loop waits for PCF files only when nothing has started yet. Any status past
                // None goes straight to the checks below.
                if (this.isogenStatus == IsogenStatus.None)
                {
                    // The loop polls every 50 ms. This method never adds to C2PCFs; it waits for
                    // the count to rise, and the first entry moves the status to
                    // C2PCF_CreationInProgress.
                    do
                    {
                        if (this.bworker.CancellationPending) { e.Cancel = true; return; }
                        Thread.Sleep(50);
                        if (this.C2PCFs.Count > 0) this.isogenStatus = IsogenStatus.C2PCF_CreationInProgress;
                        (sender as BackgroundWorker).ReportProgress(0, $"{this.C2PCFs.Count} PCF File(s) Created by C2.");
                        // An entry whose file no longer exists is dropped, and the loop waits
                        // before polling again. The continue jumps to the while test, which still
                        // holds because the status is in progress.
                        if (this.C2PCFs.Count > 0 && !File.Exists(this.C2PCFs[this.C2PCFs.Count - 1].Path_PCF))
                        {
                            if (!File.Exists(this.C2PCFs.Last<C2PCF>().Path_PCF))
                            {
                                this.C2PCFs.Remove(this.C2PCFs.Last<C2PCF>());
                                // The wait is four times pcf_millisecond but never under one
                                // second. For example, 300 gives 1200 ms and 100 gives 1000 ms.
                                Thread.Sleep(Math.Max(1000, this.pcf_millisecond * 4));
                                continue;
                            }
                        }
                        if (this.C2PCFs.Count > 0)
                        {
                            // ReadAllText acts as a readiness probe. While the newest PCF cannot
                            // be read it throws, the empty catch swallows the exception, and
                            // polling repeats.
                            try
                            {
                                int count = this.C2PCFs.Count;
                                string txt1 = File.ReadAllText(this.C2PCFs[this.C2PCFs.Count - 1].Path_PCF);
                                Thread.Sleep(Math.Max(1000, this.pcf_millisecond * 4));
                                // Creation counts as finished only when no further PCF appeared
                                // during the wait. A new file keeps the status in progress for
                                // another round.
                                if (count == this.C2PCFs.Count)
                                {
                                    this.isogenStatus = IsogenStatus.C2PCF_Created;
                                }
                            }
                            catch { }
                        }
                    } while (this.isogenStatus == IsogenStatus.None || this.isogenStatus == IsogenStatus.C2PCF_CreationInProgress);
                }

                // This block runs after the PCF files are complete. It ends either in an error
                // return or with the status set to C2PCF_Upgraded.
                if (this.isogenStatus != IsogenStatus.C2PCF_Upgraded)
                {
                    // cts is the number of distinct SEGM_PART values. It is compared with the
                    // number of PCF files, and having more parts than files is treated as an
                    // error.
                    int cts = this.sReport.PCF_SEGM_TBLs.Select((REF_SEGM_TBL r) => r.SEGM_PART).Distinct().Count<int>();
                    if (cts > this.C2PCFs.Count)
                    {
                        string errMsg2 = "";
                        // When sPDFs are selected, the mismatch is only reported. The connection
                        // repair below is tried only when no sPDF is selected.
                        if (this.sPDFs.Count > 0)
                        {
                            if (this.wsPDFIDs.Count == 1)
                            {
                                errMsg2 = string.Format("Selected sPDF is disconnected.");
                                // The note about excluded Non-Standard NPS elements is appended
                                // only when that option is off.
                                if (!this.config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool())
                                {
                                    errMsg2 += "\r\n\r\nNote: Exclusion of Non-Standard NPS elements might have caused this issue.";
                                    errMsg2 += "\r\nThe option can be changed at Main Menu >> Opption >> C2 ISOs >> Non-Standard Pipe Size";
                                }
                            }
                            else
                            {
                                errMsg2 = string.Format("Selected sPDFs are disconnected [{0}] which more than the number of C2 PCF files, [{1}].\r\nTry one by one or by smaller groups.", cts, this.C2PCFs.Count);
                            }
                        }
                        else
                        {
                            // New fictitious components take numbers above the current highest
                            // SOUR_COMP_NO, so each attempt uses a number no existing source
                            // component has.
                            int maxsourcecomp = this.sReport.SOURCE_TBLs.Max((SOURCE_TBL r) => r.SOUR_COMP_NO);
                            int cntTry = 0;
                            // Start nodes of segments with SEGM_STYPE 0 and end nodes of segments
                            // with SEGM_ETYPE 0 are joined into one list without duplicates. That
                            // list is passed to every connection attempt.
                            List<int> segmNodeNos = this.sReport.PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => r.SEGM_STYPE == 0).Select((REF_SEGM_TBL r) => r.SEGM_SNODE).Union(
                                this.sReport.PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => r.SEGM_ETYPE == 0).Select((REF_SEGM_TBL r) => r.SEGM_ENODE)
                            ).ToList<int>();
                            List<int> triedParts = new List<int>();
                            // There are at most ten attempts, and each targets one untried part.
                            // Example: with 4 parts and 2 PCF files, two successful attempts bring
                            // cts down to 2 and the loop stops early.
                            do
                            {
                                cntTry++;
                                // Elements with a segment reference are joined to segments of
                                // parts not yet tried, then grouped by part and ordered by element
                                // count. The part with the fewest elements is picked first.
                                var group = (
                                    from r1 in this.sReport.PCF_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL)
                                    join r2 in this.sReport.PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => !triedParts.Contains(r.SEGM_PART))
                                    on r1.EL_REF_SEGNO equals r2.SEGM_ID
                                    select new { r1.EL_ID, r2.SEGM_PART }
                                ).GroupBy(gr => gr.SEGM_PART).OrderBy(gr => gr.Count())
                                .FirstOrDefault();
                                // Once every part has been tried the group is null, and the
                                // remaining attempts change nothing until cntTry reaches 10.
                                if (group != null)
                                {
                                    int segm_PART = group.Key;
                                    maxsourcecomp++;
                                    // cts drops by one only when the call returns true. The part
                                    // is marked as tried either way, so it is not picked again.
                                    if (this.sReport.PreparePCF_Subpart_for_FicticiousElementforConnection(maxsourcecomp, segm_PART, segmNodeNos))
                                    {
                                        cts--;
                                    }
                                    triedParts.Add(segm_PART);
                                }
                            } while (cntTry < 10 && cts > this.C2PCFs.Count);
                            // If parts still outnumber PCF files after the attempts, the counts go
                            // into the error shown below.
                            if (cts > this.C2PCFs.Count)
                            {
                                errMsg2 = string.Format("Model is disconnected [{0}] which more than the number of C2 PCF files, [{1}].\rContact stress lead or Admin for details.", cts, this.C2PCFs.Count);
                                if (!this.config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool())
                                {
                                    errMsg2 += "\r\n\r\nNote: Exclusion of Non-Standard NPS elements might have caused this issue.";
                                    errMsg2 += "\r\nThe option can be changed at Main Menu >> Opption >> C2 ISOs >> Non-Standard Pipe Size";
                                }
                            }
                        }
                        if (errMsg2 != "")
                        {
                            this.ShowMessage(errMsg2, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            e.Cancel = true;
                            return;
                        }
                    }
                    // Elements are grouped by EL_ISJACKET. Two groups means jacket and core
                    // elements are both present, and the job refuses to continue.
                    if (this.sReport.IsJacketPiping)
                    {
                        var gp = this.sReport.PCF_EL_TBLs.GroupBy((CII_EL_TBL r) => r.EL_ISJACKET).Select(gr => new { gr.Key, CNT = gr.Count<CII_EL_TBL>() });
                        if (gp.Count() == 2)
                        {
                            string errMsg3 = "C2 ISO(s) of jacket and core piping cannot be created together.\r\nSelect the sPDFs of core or jacket separately.";
                            this.ShowMessage(errMsg3, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            e.Cancel = true;
                            return;
                        }
                    }
                    // This is the last cancellation check before SavePCF writes the files.
                    if (this.bworker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // The files are saved with the node lists that PreparePCF filled and the
                    // controlled-break flag.
                    this.sReport.SavePCF(this.sReport.JOBNAME2, "C2", this.IsControlled_C2ISOBreak, this.C2PCFs, this.tEENodes, this.nODEs_ISO_Break, this.nODEs_ISO_End);
                    // Invoke blocks this thread until the UI lambda returns, message included.
                    // Only after that does the status become C2PCF_Upgraded.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Activation is queued at ApplicationIdle in addition to the immediate
                        // Activate, so it runs again after pending UI work has finished.
                        this.Dispatcher.InvokeAsync(() => WindowUtilities.ActivateWindow(this), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        this.Activate();
                        this.lstC2PCFs.DisplayMemberPath = "File_Name";
                        // OrderBy is lazy, so the list box reads the current C2PCFs, sorted by
                        // File_Name, each time it enumerates.
                        this.lstC2PCFs.ItemsSource = this.C2PCFs.OrderBy((C2PCF r) => r.File_Name);
                        this.txtC2PCFs.Text = this.C2PCFs.Count.ToString() + " PCF File(s) Created by C2.";
                        this.ShowMessage("PCF files have been upgraded by S-Report#. \r\nSelect ISO style and create ISOs by CAESARII.", "Now your turn", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    });
                    // From here on, the PCF stage is skipped if the outer loop comes round again.
                    this.isogenStatus = IsogenStatus.C2PCF_Upgraded;
                }
                // x is reset so the drawing loop starts probing from the first drawing.
                x = 0;
                if (this.isogenStatus != IsogenStatus.C2PCF_Upgraded)
                {
                    break;
                }
                // This flag is cleared before watching the ISO folder. If it turns true while
                // C2ISOs is still empty, the loop below stops with a template hint.
                this.isDWGCreated = false;
                if (!this.watch(this.Folder_ISOs))
                {
                    e.Cancel = true;
                    return;
                }
                // The drawing loop polls once a second until the status is neither C2PCF_Upgraded
                // nor C2ISO_CreationInProgress.
                while (true)
                {
                    if (this.bworker.CancellationPending) { e.Cancel = true; return; }
                    if (this.isDWGCreated && this.C2ISOs.Count == 0)
                    {
                        string txtMsg2 = "Ensure template file in I-Configure";
                        txtMsg2 += "\r\nDWG for V2019 and later.";
                        txtMsg2 += "\r\nDXF for previous V2019.";
                        MessageBoxResult r = this.ShowMessage(txtMsg2, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Question);
                        e.Cancel = true;
                        return;
                    }
                    Thread.Sleep(1000);
                    // The window is brought to the front only on the first poll that sees a
                    // drawing, because the next line moves the status to C2ISO_CreationInProgress.
                    if (this.C2ISOs.Count > 0 && this.isogenStatus != IsogenStatus.C2ISO_CreationInProgress)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.Dispatcher.InvokeAsync(() => WindowUtilities.ActivateWindow(this), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                            this.Activate();
                        });
                    }
                    if (this.C2ISOs.Count > 0) this.isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
                    // With controlled breaks and sPDFs, progress is the percent of planned sheets;
                    // for example, 3 of 12 gives 25. Otherwise only the count is reported, at 0
                    // percent.
                    if (this.IsControlled_C2ISOBreak && this.sPDFs.Count > 0)
                    {
                        int percentage = this.C2ISOs.Count * 100 / this.c2ISOs_Planned;
                        (sender as BackgroundWorker).ReportProgress(percentage, $"{this.C2ISOs.Count} of {this.c2ISOs_Planned} Created by C2.");
                    }
                    else
                    {
                        (sender as BackgroundWorker).ReportProgress(0, $"{this.C2ISOs.Count} ISOs Created by C2.");
                    }
                    if (this.C2ISOs.Count > 0)
                    {
                        try
                        {
                            // Each time the count rises, the newest drawing is read as a probe, x
                            // catches up, and the thread pauses one second. A failed read throws
                            // before x changes, so the probe is retried on the next poll.
                            if (this.C2ISOs.Count > x)
                            {
                                string txt1 = File.ReadAllText(this.C2ISOs.Last<C2ISO>().Path_ISO_Source);
                                x = this.C2ISOs.Count;
                                Thread.Sleep(1000);
                            }
                            // Output counts as complete once the time since iso_start exceeds
                            // three times iso_millisecond, with a floor of ten seconds. For
                            // example, 5000 gives 15000 ms and 2000 gives 10000 ms.
                            if ((DateTime.Now - this.iso_start).TotalMilliseconds > Math.Max(10000, this.iso_millisecond * 3))
                            {
                                this.isogenStatus = IsogenStatus.C2ISO_Created;
                            }
                        }
                        catch { }
                    }
                    // C2ISO_Created, or any status other than the two polling ones, ends the
                    // drawing loop.
                    if (this.isogenStatus != IsogenStatus.C2PCF_Upgraded && this.isogenStatus != IsogenStatus.C2ISO_CreationInProgress) break;
                }
                // Any status other than None ends the outer loop. Only a None status re-arms the
                // PCF folder watch and starts over.
                if (this.isogenStatus != IsogenStatus.None)
                {
                    break;
                }
                if (!this.watch(this.Folder_PCF))
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Parsing runs only when polling ended with C2ISO_Created and at least one drawing
            // exists.
            if (this.C2ISOs.Count > 0 && this.isogenStatus == IsogenStatus.C2ISO_Created)
            {
                this.isogenStatus = IsogenStatus.C2ISO_UpgradeInProgress;
                int cnt = 0;
                // These variables are declared outside the per-drawing loops, so each keeps its
                // last value from one drawing to the next.
                string iso_NO = "";
                string lINE_NO = "_";
                int fileid = -1;
                // PDF output is parsed through C2ISO.ExtractInformationfromPDF. Otherwise, each
                // source file is scanned line by line for text markers.
                if (this.isPDFfromC2)
                {
                    // cnt is 0 here, so the first report is 0 percent. The division has a non-zero
                    // divisor because this block requires at least one drawing.
                    int percentage2 = cnt * 100 / this.C2ISOs.Count;
                    (sender as BackgroundWorker).ReportProgress(percentage2, $"{cnt} of {this.C2ISOs.Count<C2ISO>()} went through by S-Report#");
                    foreach (C2ISO c2ISO in this.C2ISOs)
                    {
                        List<string> iSO_Nos;
                        cnt++;
                        List<string> cADFiles_Continue_Org;
                        List<int> nodes_C2PCF_B;
                        List<string> lINE_NOs;
                        // This call fills the ISO numbers, continuation file names, break nodes
                        // and line numbers for one drawing, using File_Name_Key.
                        C2ISO.ExtractInformationfromPDF(c2ISO.Path_ISO_Source, this.File_Name_Key, out iSO_Nos, out cADFiles_Continue_Org, out nodes_C2PCF_B, out lINE_NOs);
                        // Every sPDF whose Name_sPDF2 is among the extracted ISO numbers adds its
                        // FILE_ID to this drawing.
                        foreach (SPDF sPDF in this.sPDFs.Where((SPDF r) => iSO_Nos.Contains(r.Name_sPDF2)))
                        {
                            c2ISO.FILE_IDs.Add(sPDF.FILE_ID);
                        }
                        c2ISO.CADFiles_Continue_Org.AddRange(cADFiles_Continue_Org);
                        c2ISO.Nodes_C2PCF_B.AddRange(nodes_C2PCF_B);
                        c2ISO.ISO_NOs = iSO_Nos;
                        c2ISO.LINE_NOs.AddRange(lINE_NOs);
                        // Case 6 takes an ISO number only when the drawing names exactly one;
                        // drawings with none or several are left for the resolution pass. Other
                        // cases number by sheet: JOBNAME2 "J1", C2ISO_ID 2 and
                        // startSheetNoforAutoBreak 1 give "SYSTEM# J1_003".
                        if (this.sReport.C2ISOGenCase == 6)
                        {
                            if (c2ISO.ISO_NOs.Count == 1)
                            {
                                c2ISO.ISO_NO = c2ISO.ISO_NOs[0];
                            }
                        }
                        else
                        {
                            c2ISO.ISO_NO = "SYSTEM# " + this.sReport.JOBNAME2 + "_" + (c2ISO.C2ISO_ID + this.startSheetNoforAutoBreak).ToString("000");
                        }
                        percentage2 = cnt * 100 / this.C2ISOs.Count;
                        (sender as BackgroundWorker).ReportProgress(percentage2, $"{cnt} of {this.C2ISOs.Count<C2ISO>()} went through by S-Report#");
                    }
                    // Continuation ISO numbers are built in a second pass because they look up
                    // other drawings, which must all be parsed first.
                    foreach (C2ISO c2ISO2 in this.C2ISOs)
                    {
                        c2ISO2.CONT_ISO_NOs = C2ISO.GetCont_ISO_NOs_PDF(c2ISO2, this.C2ISOs, this.File_Name_Key);
                    }
                }
                else
                {
                    // DXF drawings are processed in C2ISO_ID order, so progress reports and the
                    // carried-over values follow sheet order.
                    foreach (C2ISO c2ISO3 in from r in this.C2ISOs orderby r.C2ISO_ID select r)
                    {
                        cnt++;
                        if (this.bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        int percentage3 = cnt * 100 / this.C2ISOs.Count;
                        (sender as BackgroundWorker).ReportProgress(percentage3, $"{cnt} of {this.C2ISOs.Count<C2ISO>()} went through by S-Report#");
                        // Case 6 keeps ISO number lines and lines for which InStr of "_" +
                        // File_Name_Key + "_" returns 1. The latter are stored as continuation CAD
                        // file names.
                        if (this.sReport.C2ISOGenCase == 6)
                        {
                            List<string> _lines = File.ReadAllLines(c2ISO3.Path_ISO_Source).ToList<string>();
                            foreach (string line in _lines.Where((string r) => r.Contains("ISO NO#: ") || r.InStr("_" + this.File_Name_Key + "_") == 1))
                            {
                                if (line.Contains("ISO NO#: "))
                                {
                                    // The marker, every "?" and the surrounding spaces are
                                    // stripped, so "ISO NO#: ?ABC-1 " gives "ABC-1". That value is
                                    // then matched against Name_sPDF2.
                                    iso_NO = line.Replace("ISO NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.ISO_NOs.Add(iso_NO);
                                    SPDF sPDF2 = this.sPDFs.Where((SPDF r) => r.Name_sPDF2 == iso_NO).FirstOrDefault<SPDF>();
                                    if (sPDF2 != null)
                                    {
                                        c2ISO3.FILE_IDs.Add(sPDF2.FILE_ID);
                                    }
                                }
                                else
                                {
                                    c2ISO3.CADFiles_Continue_Org.Add(line);
                                }
                            }
                            // Duplicates are removed before the count test, so a number repeated
                            // on the sheet still counts as one.
                            c2ISO3.ISO_NOs = c2ISO3.ISO_NOs.Distinct<string>().ToList<string>();
                            if (c2ISO3.ISO_NOs.Count == 1)
                            {
                                c2ISO3.ISO_NO = c2ISO3.ISO_NOs[0];
                            }
                        }
                        else if (this.sReport.C2ISOGenCase == 5)
                        {
                            // Case 5 records line numbers, ISO numbers with their FILE_IDs, and
                            // break nodes. Any other kept line carries a [NODE== tag.
                            List<string> _lines = File.ReadAllLines(c2ISO3.Path_ISO_Source).ToList<string>();
                            foreach (string line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("ISO NO#: ") || r.Contains("[NODE==")))
                            {
                                if (line.Contains("LINE NO#: "))
                                {
                                    lINE_NO = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.LINE_NOs.Add(lINE_NO);
                                    continue;
                                }
                                if (line.Contains("ISO NO#: "))
                                {
                                    iso_NO = line.Replace("ISO NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.ISO_NOs.Add(iso_NO);
                                    SPDF sPDF3 = this.sPDFs.Where((SPDF r) => r.Name_sPDF2 == iso_NO).FirstOrDefault<SPDF>();
                                    if (sPDF3 != null)
                                    {
                                        fileid = sPDF3.FILE_ID;
                                        c2ISO3.FILE_IDs.Add(fileid);
                                    }
                                    continue;
                                }
                                // The digits between "[NODE==" and "]" become a break node; for
                                // example, "[NODE==1050]" adds 1050.
                                c2ISO3.Nodes_C2PCF_B.Add(StringExtensions.ToInt32(line.EXTBETWEEN("[NODE==", "]")));
                            }
                            // Case 5 numbers sheets with the startSheetNoforAutoBreak offset, the
                            // same way as the PDF path.
                            c2ISO3.ISO_NO = "SYSTEM# " + this.sReport.JOBNAME2 + "_" + (c2ISO3.C2ISO_ID + this.startSheetNoforAutoBreak).ToString("000");
                        }
                        else if ((this.sReport.C2ISOGenCase == 3 || this.sReport.C2ISOGenCase == 4)
                                 && !(this.config_SReport.ISPRJSPECDB.ToBool() && this.prjSpecDB_SReport != null))
                        {
                            // Cases 3 and 4 without a project spec database read only line numbers
                            // and break nodes.
                            List<string> _lines = File.ReadAllLines(c2ISO3.Path_ISO_Source).ToList<string>();
                            foreach (string line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
                            {
                                if (line.Contains("LINE NO#: "))
                                {
                                    lINE_NO = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.LINE_NOs.Add(lINE_NO);
                                }
                                else
                                {
                                    c2ISO3.Nodes_C2PCF_B.Add(StringExtensions.ToInt32(line.EXTBETWEEN("[NODE==", "]")));
                                }
                            }
                            if (this.sReport.C2ISOGenCase == 4)
                            {
                                // The sheet is named after the last LINE NO line read. Because
                                // lINE_NO carries over, a drawing without such a line takes the
                                // previous drawing's value, or "_" for the first drawing.
                                c2ISO3.ISO_NO = "LINE# " + lINE_NO;
                            }
                            else
                            {
                                // Numbering here starts from C2ISO_ID + 1 without the auto-break
                                // offset, so ID 0 gives "SYSTEM# J1_001".
                                c2ISO3.ISO_NO = "SYSTEM# " + this.sReport.JOBNAME2 + "_" + (c2ISO3.C2ISO_ID + 1).ToString("000");
                            }
                        }
                        else if (this.sReport.C2ISOGenCase == 3
                                 && this.config_SReport.ISPRJSPECDB.ToBool()
                                 && this.prjSpecDB_SReport != null)
                        {
                            // Case 3 with the project spec database option on and
                            // prjSpecDB_SReport set parses and numbers exactly like the branch
                            // above.
                            List<string> _lines = File.ReadAllLines(c2ISO3.Path_ISO_Source).ToList<string>();
                            foreach (string line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
                            {
                                if (line.Contains("LINE NO#: "))
                                {
                                    lINE_NO = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.LINE_NOs.Add(lINE_NO);
                                }
                                else
                                {
                                    c2ISO3.Nodes_C2PCF_B.Add(StringExtensions.ToInt32(line.EXTBETWEEN("[NODE==", "]")));
                                }
                            }
                            if (this.sReport.C2ISOGenCase == 4)
                            {
                                c2ISO3.ISO_NO = "LINE# " + lINE_NO;
                            }
                            else
                            {
                                c2ISO3.ISO_NO = "SYSTEM# " + this.sReport.JOBNAME2 + "_" + (c2ISO3.C2ISO_ID + 1).ToString("000");
                            }
                        }
                        else
                        {
                            // All remaining cases parse the same two markers and number sheets
                            // from C2ISO_ID + 1.
                            List<string> _lines = File.ReadAllLines(c2ISO3.Path_ISO_Source).ToList<string>();
                            foreach (string line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
                            {
                                if (line.Contains("LINE NO#: "))
                                {
                                    lINE_NO = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
                                    c2ISO3.LINE_NOs.Add(lINE_NO);
                                }
                                else
                                {
                                    c2ISO3.Nodes_C2PCF_B.Add(StringExtensions.ToInt32(line.EXTBETWEEN("[NODE==", "]")));
                                }
                            }
                            c2ISO3.ISO_NO = "SYSTEM# " + this.sReport.JOBNAME2 + "_" + (c2ISO3.C2ISO_ID + 1).ToString("000");
                        }
                        if (this.bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    // Continuation links are built from each file's lines against the whole list,
                    // after every drawing has been given its ISO number.
                    foreach (C2ISO c2ISO4 in this.C2ISOs)
                    {
                        List<string> iso_lines = File.ReadAllLines(c2ISO4.Path_ISO_Source).ToList<string>();
                        c2ISO4.CONT_ISO_NOs = C2ISO.GetCont_ISO_NOs_DXF(c2ISO4, this.C2ISOs, iso_lines, this.File_Name_Key);
                    }
                }

                // Case 6 resolution runs only when some drawing has no ISO number or several
                // candidates. It repeats while a pass assigns at least one number through a
                // continuation neighbour.
                if (this.sReport.C2ISOGenCase == 6 && this.C2ISOs.Where((C2ISO r) => r.ISO_NOs.Count != 1).Count<C2ISO>() > 0)
                {
                    bool need_iso_nos = false;
                    do
                    {
                        need_iso_nos = false;
                        // The first pass handles drawings that have several candidate numbers and
                        // none chosen, using the drawings they continue into.
                        foreach (C2ISO c2ISO5 in from r in this.C2ISOs
                                                  where r.ISO_NOs.Count > 1 && r.ISO_NO == null
                                                  select r)
                        {
                            if (c2ISO5.CADFiles_Continue.Count == 0)
                            {
                                continue;
                            }
                            // This takes the first FILE_ID of each continuation drawing that
                            // already has an ISO number and at least one FILE_ID.
                            List<int> f_ids_continue = (
                                from r in this.C2ISOs
                                where c2ISO5.CADFiles_Continue.Contains(r.CADFile) && !string.IsNullOrEmpty(r.ISO_NO) && r.FILE_IDs.Count > 0
                                select r.FILE_IDs[0]
                            ).ToList<int>();
                            if (f_ids_continue.Count == 0)
                            {
                                continue;
                            }
                            // These are the source nodes belonging to those sPDFs. Any sPDF
                            // sharing one of these nodes counts as a neighbour.
                            List<int> nodes_continue = (
                                from r in this.sReport.SOURCE_TBLs
                                where f_ids_continue.Contains(r.SOUR_FID) && r.SOUR_NODE.HasValue
                                select r.SOUR_NODE.Value
                            ).Distinct<int>().ToList<int>();
                            if (nodes_continue.Count == 0)
                            {
                                continue;
                            }
                            // This collects every sPDF FILE_ID that holds one of those nodes.
                            List<int> last_f_id = (
                                from r in this.sReport.SOURCE_TBLs
                                where r.SOUR_NODE.HasValue && nodes_continue.Contains(r.SOUR_NODE.Value)
                                select r.SOUR_FID
                            ).Distinct<int>().ToList<int>();
                            if (last_f_id.Count == 0)
                            {
                                continue;
                            }
                            List<string> confirmed_ISO_NOs = (from r in this.C2ISOs
                                                              where r.ISO_NO != null
                                                              select r.ISO_NO).ToList<string>();
                            // The first of those sPDFs whose name is not yet used as an ISO number
                            // is taken, in last_f_id order.
                            var spdf = (
                                from r1 in last_f_id
                                join r2 in this.sPDFs
                                on r1 equals r2.FILE_ID
                                where !confirmed_ISO_NOs.Contains(r2.Name_sPDF2)
                                select new { F_ID = r1, r2.Name_sPDF2 }
                            ).FirstOrDefault();

                            // The name is assigned only if it is among this drawing's own
                            // candidates. FILE_IDs is then cut down to that single sPDF, and
                            // need_iso_nos asks for another pass.
                            if (spdf != null && c2ISO5.ISO_NOs.Contains(spdf.Name_sPDF2))
                            {
                                c2ISO5.ISO_NO = spdf.Name_sPDF2;
                                c2ISO5.FILE_IDs.Clear();
                                c2ISO5.FILE_IDs.Add(spdf.F_ID);
                                need_iso_nos = true;
                            }
                        }
                        // The second pass handles drawings with no candidate numbers. They are
                        // resolved the same way without the candidate check, iterating over a list
                        // copy of the query.
                        using (List<C2ISO>.Enumerator enumerator7 = (from r in this.C2ISOs
                                                                      where r.ISO_NOs.Count == 0 && r.ISO_NO == null
                                                                      select r).ToList<C2ISO>().GetEnumerator())
                        {
                            while (enumerator7.MoveNext())
                            {
                                C2ISO c2ISO7 = enumerator7.Current;
                                if (c2ISO7.CADFiles_Continue.Count == 0)
                                {
                                    continue;
                                }
                                List<int> f_ids_continue = (
                                    from r in this.C2ISOs
                                    where c2ISO7.CADFiles_Continue.Contains(r.CADFile) && !string.IsNullOrEmpty(r.ISO_NO) && r.FILE_IDs.Count > 0
                                    select r.FILE_IDs[0]
                                ).ToList<int>();
                                if (f_ids_continue.Count == 0)
                                {
                                    continue;
                                }
                                List<int> nodes_continue = (
                                    from r in this.sReport.SOURCE_TBLs
                                    where f_ids_continue.Contains(r.SOUR_FID) && r.SOUR_NODE.HasValue
                                    select r.SOUR_NODE.Value
                                ).Distinct<int>().ToList<int>();
                                if (nodes_continue.Count == 0)
                                {
                                    continue;
                                }
                                List<int> last_f_id = (
                                    from r in this.sReport.SOURCE_TBLs
                                    where r.SOUR_NODE.HasValue && nodes_continue.Contains(r.SOUR_NODE.Value)
                                    select r.SOUR_FID
                                ).Distinct<int>().ToList<int>();
                                if (last_f_id.Count == 0)
                                {
                                    continue;
                                }
                                List<string> confirmed_ISO_NOs = (from r in this.C2ISOs
                                                       where r.ISO_NO != null
                                                       select r.ISO_NO).ToList<string>();
                                var spdf = (
                                    from r1 in last_f_id
                                    join r2 in this.sPDFs
                                    on r1 equals r2.FILE_ID
                                    where !confirmed_ISO_NOs.Contains(r2.Name_sPDF2)
                                    select new { F_ID = r1, r2.Name_sPDF2 }
                                ).FirstOrDefault();

                                if (spdf != null)
                                {
                                    c2ISO7.ISO_NO = spdf.Name_sPDF2;
                                    c2ISO7.FILE_IDs.Clear();
                                    c2ISO7.FILE_IDs.Add(spdf.F_ID);
                                    need_iso_nos = true;
                                }
                            }
                        }
                        // These are the drawings still lacking an ISO number after both passes.
                        List<C2ISO> unknown_c2ISOs = (from r in this.C2ISOs
                                              where r.ISO_NO == null
                                              select r).ToList<C2ISO>();
                        // When exactly one drawing and exactly one sPDF are left unmatched, they
                        // are paired. This does not set need_iso_nos, so on its own it does not cause
                        // another pass.
                        if (unknown_c2ISOs.Count<C2ISO>() == 1)
                        {
                            List<string> confirmed_ISO_NOs = (from r in this.C2ISOs
                                                   where r.ISO_NO != null
                                                   select r.ISO_NO).ToList<string>();
                            var file2 = from r in this.sPDFs
                                      where !confirmed_ISO_NOs.Contains(r.Name_sPDF2)
                                      select new { r.FILE_ID, r.Name_sPDF2 };
                            if (file2.Count() == 1)
                            {
                                unknown_c2ISOs.First<C2ISO>().ISO_NO = file2.First().Name_sPDF2;
                                unknown_c2ISOs.First<C2ISO>().FILE_IDs.Add(file2.First().FILE_ID);
                            }
                        }
                        // A pass that assigned anything runs again, because newly named drawings
                        // can act as neighbours for the rest.
                        if (need_iso_nos)
                        {
                            continue;
                        }
                        // Otherwise, the leftovers are named UNKNOWN_1, UNKNOWN_2 and so on in
                        // list order, and the loop ends.
                        int unknownCNT = 0;
                        foreach (C2ISO c2ISO8 in this.C2ISOs.Where((C2ISO r) => r.ISO_NO == null))
                        {
                            unknownCNT++;
                            c2ISO8.ISO_NO = "UNKNOWN_" + unknownCNT.ToString();
                        }
                        break;
                    }
                    while (true);
                }

                // Line numbers spread to drawings that have none. Each round picks the pair whose
                // donor has the fewest line numbers and copies them to a drawing that continues
                // into that donor. A filled drawing drops out, so the loop ends; lines can pass
                // along chains. Example: A continues to B (two lines) and C (one line), so A gets
                // C's line.
                bool need_group = false;
                do
                {
                    need_group = false;
                    var parent = (
                        from a in this.C2ISOs.Where((C2ISO r) => r.LINE_NOs.Count<string>() == 0).SelectMany((C2ISO r1) =>
                            this.C2ISOs.Where((C2ISO r) => r.LINE_NOs.Count<string>() > 0).Select((C2ISO r) => new { r.ISO_NO, r.LINE_NOs, LINE_NO_COUNT = r.LINE_NOs.Count<string>() }),
                            (r1, r2) => new { r1, r2 }
                        )
                        where a.r1.CONT_ISO_NOs.Contains(a.r2.ISO_NO)
                        orderby a.r2.LINE_NO_COUNT
                        select new { c2ISO = a.r1, a.r2.ISO_NO, a.r2.LINE_NOs }
                    ).FirstOrDefault();
                    if (parent != null)
                    {
                        need_group = true;
                        parent.c2ISO.LINE_NOs.AddRange(parent.LINE_NOs);
                    }
                } while (need_group);
                // Drawings with more than one line number have them sorted by the default string
                // ordering.
                foreach (C2ISO c2ISO9 in this.C2ISOs.Where((C2ISO r) => r.LINE_NOs.Count<string>() > 1))
                {
                    c2ISO9.LINE_NOs = (from r in c2ISO9.LINE_NOs orderby r select r).ToList<string>();
                }
            }

            // For case 6, drawings linked to an sPDF through their first FILE_ID are renumbered 0,
            // 1, 2 and onward in sPDF order. Drawings without a matching sPDF keep their C2ISO_ID.
            if (this.sReport.C2ISOGenCase == 6)
            {
                var c2isopdf_list = (from c2ISO10 in this.C2ISOs
                          where c2ISO10.FILE_IDs.Count > 0
                          select new { c2ISO = c2ISO10, c2ISO10.C2ISO_ID, FILE_ID = c2ISO10.FILE_IDs.First<int>() }
                          into r1
                          join r2 in this.sPDFs
                          on r1.FILE_ID equals r2.FILE_ID
                          select new { r1.c2ISO, r2.Name_sPDF2, r2.MinNodeNo }).AsEnumerable();
                int continueC2ISO_ID = -1;
                // Node order by MinNodeNo is used for one licensed company or when IsSortPerNode
                // is set; otherwise the list is sorted by sPDF name.
                if (MyLicense.Company == Companies.Privalor_Welrano || this.IsSortPerNode)
                {
                    c2isopdf_list = c2isopdf_list.OrderBy(r => r.MinNodeNo);
                }
                else
                {
                    c2isopdf_list = c2isopdf_list.OrderBy(r => r.Name_sPDF2);
                }
                foreach (var p in c2isopdf_list)
                {
                    continueC2ISO_ID++;
                    p.c2ISO.C2ISO_ID = continueC2ISO_ID;
                }
            }

            // The upgrade receives a Progress object wired to ReportProgress, plus the same event
            // args. The handler is unhooked afterwards, and a Cancel set by the upgrade ends the
            // method before the final status is set.
            if (this.C2ISOs.Count > 0)
            {
                this.isogenStatus = IsogenStatus.C2ISO_UpgradeInProgress;
                if (this.isPDFfromC2)
                {
                    Progress<ProgressReportModelforC2ISO> progress = new Progress<ProgressReportModelforC2ISO>();
                    progress.ProgressChanged += new EventHandler<ProgressReportModelforC2ISO>(this.ReportProgress);
                    this.UpgradeC2ISOasPDF(progress, e);
                    progress.ProgressChanged -= new EventHandler<ProgressReportModelforC2ISO>(this.ReportProgress);
                    if (e.Cancel)
                    {
                        return;
                    }
                }
                else
                {
                    Progress<ProgressReportModelforC2ISO> progress2 = new Progress<ProgressReportModelforC2ISO>();
                    progress2.ProgressChanged += new EventHandler<ProgressReportModelforC2ISO>(this.ReportProgress);
                    // The DXF upgrade returns a task that is waited on synchronously. The worker
                    // thread blocks until it finishes, and any exception is rethrown here
                    // unwrapped.
                    this.UpgradeC2ISOasDXF(progress2, e).GetAwaiter().GetResult();
                    progress2.ProgressChanged -= new EventHandler<ProgressReportModelforC2ISO>(this.ReportProgress);
                    if (e.Cancel)
                    {
                        return;
                    }
                }
            }
            // This line is also reached when there are no drawings, and C2ISO_Upgraded marks the
            // end of the whole run.
            this.isogenStatus = IsogenStatus.C2ISO_Upgraded;
        }
    }
}
