/*
 * Holds the nested helper types behind C2 ISO creation on the report form: small predicate holders
 * that match sPDF records by coordinate node, file ID or path, and the async routine that runs the
 * pre-flight checks and then opens the ISO creation dialog. C2ISOCreationStateMachine.MoveNext
 * works through the checks in a fixed order (license, output folder, underground supports,
 * connectivity, unsaved sPDFs, coordinate match, spec DB, open drawings, old-file cleanup,
 * overlapping nodes, missing data). Most failed checks show a message box and jump to the shared
 * exit, which clears fields and completes the builder. Its one suspension point is the batch save
 * of pending sPDFs, and it resumes at L0 when that save finishes. OpenFileClickStateMachine holds
 * the values an open-file click handler keeps across its awaits.
 */
#pragma warning disable CS1591

namespace S_Report
{
    public partial class FrmSReport : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Holds a coordinate record together with the enclosing closure, so a single predicate can
        /// test an sPDF against both the outer job-name and element filter and this record's node.
        /// </summary>
        private sealed class SPDFCoorMatchClosure
        {
            /// <summary>
            /// The record whose COOR_NODE every node comparison in this class is made against; it
            /// must be set before any predicate runs.
            /// </summary>
            public RalleTro.Tools.CII_COOR_TBL coorRecord;

            public FrmSReport.oc outerClosure;

            /// <summary>
            /// Created on the first call to HasMatchingCoorNode and reused afterwards, so repeated
            /// calls over many sPDFs do not allocate a new delegate each time.
            /// </summary>
            public System.Func<RalleTro.Tools.CII_COOR_TBL, bool> sameCoorNodePredicate;

            public SPDFCoorMatchClosure()
            {
            }

            /// <summary>
            /// True only when r has a report, its StressFileID equals the outer report's JOBNAME2,
            /// at least one element passes the outer filter, and at least one coordinate record
            /// shares coorRecord's node. The &amp;&amp; chain short-circuits, so the null check
            /// guards every later access to r.sReport. The outer filter delegate is cached the same
            /// way on the outer closure's fyn field.
            /// </summary>
            internal bool HasMatchingCoorNode(RalleTro.SPDF r)
            {
                return (object)r.sReport != null && r.StressFileID == outerClosure.fyl.sReport.JOBNAME2 && System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(r.sReport.CII_EL_TBLs, outerClosure.fyn ?? (outerClosure.fyn = outerClosure.fyq))) > 0 && System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(r.sReport.CII_COOR_TBLs, sameCoorNodePredicate ?? (sameCoorNodePredicate = IsSameCoorNode))) > 0;
            }

            /// <summary>
            /// Plain equality on COOR_NODE, so a record whose node is equal to coorRecord's counts
            /// as a match whatever its coordinates are.
            /// </summary>
            internal bool IsSameCoorNode(RalleTro.Tools.CII_COOR_TBL x)
            {
                return x.COOR_NODE == coorRecord.COOR_NODE;
            }

            /// <summary>
            /// Same test as IsSameCoorNode, kept as a separate delegate target.
            /// </summary>
            internal bool IsSameNode(RalleTro.Tools.CII_COOR_TBL r)
            {
                return r.COOR_NODE == coorRecord.COOR_NODE;
            }
        }

        /// <summary>
        /// Holds the threshold used to pick sPDF records added after a known file ID.
        /// </summary>
        private sealed class LastFileClosure
        {
            /// <summary>
            /// Highest FILE_ID already known; only IDs strictly above it count as newer.
            /// </summary>
            public int last_old;

            public System.Func<RalleTro.SPDF, bool> newerFilePredicate;

            public LastFileClosure()
            {
            }

            /// <summary>
            /// Strict comparison: with last_old = 5, a record with FILE_ID 5 is rejected and one
            /// with FILE_ID 6 is accepted.
            /// </summary>
            internal bool IsNewerFile(RalleTro.SPDF r)
            {
                return r.FILE_ID > last_old;
            }
        }

        /// <summary>
        /// Holds one path so it can be matched against sPDF records.
        /// </summary>
        private sealed class FileNameClosure
        {
            public string filename;

            public FileNameClosure()
            {
            }

            /// <summary>
            /// String == is ordinal and case-sensitive, so two paths that differ only in letter
            /// case or separator style do not match.
            /// </summary>
            internal bool IsSamePath(RalleTro.SPDF r)
            {
                return r.Path_sPDF == filename;
            }
        }

        /// <summary>
        /// Async void routine that checks preconditions for C2 ISO creation, copies options onto
        /// the report, clears old output and shows FrmC2ISOs. Because the builder is
        /// AsyncVoidMethodBuilder, no caller can await completion or observe errors through a task.
        /// </summary>
        private sealed class C2ISOCreationStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// 0 means suspended on the batch save, -1 means running, -2 means finished; any value
            /// other than 0 starts the run from the beginning.
            /// </summary>
            public int state;

            public System.Runtime.CompilerServices.AsyncVoidMethodBuilder builder;

            /// <summary>
            /// IDs of the sPDFs chosen for ISO creation; they are copied into the closure, and the
            /// connectivity, open-drawing and dialog steps all work from that copy.
            /// </summary>
            public System.Collections.Generic.List<int> sPDFIDs;

            /// <summary>
            /// Copied onto sReport before the run, and when true it also skips loading the project
            /// spec DB.
            /// </summary>
            public bool isControlled_C2ISOBreak;

            public FrmSReport form;

            /// <summary>
            /// Shares sPDFIDs, the form and the disconnected IDs with the lambdas used in the LINQ
            /// filters below.
            /// </summary>
            private FrmSReport.kd closure;

            private System.IO.DirectoryInfo dwgFolder;

            private System.Collections.Generic.List<int> disconnectedNodes;

            /// <summary>
            /// Lazy query: it is evaluated once for Count and again for Join, so it reflects
            /// form.sPDFs at each of those points.
            /// </summary>
            private System.Collections.Generic.IEnumerable<string> unsavedNames;

            private System.Collections.Generic.IEnumerable<System.IO.FileInfo> filesToDelete;

            private System.Collections.Generic.List<int> overlappedNodes;

            private S_Report.FrmC2ISOs frmC2ISOs;

            private string licenseMessage;

            private string outputLicenseMessage;

            private string folderMessage;

            private System.Windows.MessageBoxResult undergroundAnswer;

            private bool isSelectedDisconnected;

            private System.Collections.Generic.List<int>.Enumerator disconnectedEnumerator;

            private int disconnectedFileID;

            private string disconnectedMessage;

            private string saveMessage;

            private System.Windows.MessageBoxResult saveAnswer;

            private System.Collections.Generic.IEnumerable<RalleTro.SPDF> unsavedSPDFs;

            private string coordinateMessage;

            private string specDBMessage;

            private System.Collections.Generic.List<System.IO.FileInfo>.Enumerator fileEnumerator;

            private System.IO.FileInfo file;

            private string overlapMessage;

            private string dataMessage;

            /// <summary>
            /// Keeps the pending save awaiter while the routine is suspended, so MoveNext can
            /// resume from it at L0.
            /// </summary>
            private System.Runtime.CompilerServices.TaskAwaiter saveAwaiter;

            public C2ISOCreationStateMachine()
            {
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                try
                {
                    // A state of 0 is only possible after the save await has suspended, so the run
                    // skips every earlier check and goes straight to reading the save result.
                    if (currentState != 0)
                    {
                    }
                    else
                        goto L0;
                    closure = new FrmSReport.kd();
                    closure.sPDFIDs = sPDFIDs;
                    closure.fml = form;
                    // Licensed item 2 is required for C2 ISO creation at all; without it the run
                    // ends before anything is changed.
                    if (!form.License_SReport.Licensed_Items.Contains(2))
                    {
                        licenseMessage = "Sorry, selected license file doesn't include C2 ISO creation.";
                        System.Windows.MessageBox.Show(licenseMessage, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        goto L5;
                    }
                    // Missing item 4 only matters when loads or displacements output is switched
                    // on; this is a warning, and the run continues.
                    if (!form.License_SReport.Licensed_Items.Contains(4) && (RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWLOADS) || RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWDISPLACEMENTS)))
                    {
                        outputLicenseMessage = "Sorry, selected license file doesn't include C2 Output related feasures.";
                        outputLicenseMessage = outputLicenseMessage + "\r\nLoads or displacements cannot be shown on C2 ISOs.";
                        outputLicenseMessage = outputLicenseMessage + "\r\nOptions are disabled accordingly.";
                        System.Windows.MessageBox.Show(outputLicenseMessage, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        outputLicenseMessage = null;
                    }
                    // The output folder is needed both for deleting old files and for the dialog,
                    // so a missing folder opens the options window and ends the run.
                    if (!System.IO.Directory.Exists(form.config_SReport.DFOLDER_DWG))
                    {
                        folderMessage = "Directory for C2 ISO Creation, [" + form.config_SReport.DFOLDER_DWG + "] doesn't exist.";
                        folderMessage += "\r\nPlease double check.";
                        System.Windows.MessageBox.Show(folderMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        form.MnuOptions_Click(null, null);
                        goto L5;
                    }
                    // Underground supports must be removed before ISO creation; after the user
                    // confirms, the report is reprocessed and the report and plot views are
                    // redrawn so they show the changed data.
                    if (form.sReport.IsIncludeUndergroundSupports)
                    {
                        undergroundAnswer = System.Windows.MessageBox.Show("Undergroud supports are to be removed to proceed\r\nDo you want to continue?", "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
                        if (!(undergroundAnswer == System.Windows.MessageBoxResult.OK))
                        {
                            goto L5;
                        }
                        form.sReport.ProcessOfUngroundFileforC2SmartISOs();
                        form.MnuShowReport_Click(null, null);
                        form.frmSReportPlotView.ShowPlot();
                    }
                    form.sReport.IsControlled_C2ISOBreak = isControlled_C2ISOBreak;
                    dwgFolder = new System.IO.DirectoryInfo(form.config_SReport.DFOLDER_DWG);
                    form.sReport.IsInclude_NSNPS = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_NSNPSINCLUDE);
                    // On failure this fills closure.disconnectedFileIDs and disconnectedNodes; the
                    // run is stopped only when one of the selected sPDFs is among the disconnected
                    // ones.
                    if (!RalleTro.Tools.SReport.IsAllConnectedforSamesPDF(form.sReport.CII_EL_TBLs, form.sReport.CII_REST_TBLs, form.sReport.CII_BEND_TBLs, form.sReport.IsInclude_NSNPS, out closure.disconnectedFileIDs, out disconnectedNodes))
                    {
                        isSelectedDisconnected = false;
                        disconnectedEnumerator = closure.disconnectedFileIDs.GetEnumerator();
                        try
                        {
                            // Linear search that stops at the first selected ID found
                            // disconnected; disconnected IDs that were not selected are ignored.
                            while (disconnectedEnumerator.MoveNext())
                            {
                                disconnectedFileID = disconnectedEnumerator.Current;
                                if (closure.sPDFIDs.Contains(disconnectedFileID))
                                {
                                    isSelectedDisconnected = true;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            // Disposes the enumerator only when the routine is not suspended.
                            if (currentState < 0)
                                disconnectedEnumerator.Dispose();
                        }
                        disconnectedEnumerator = default(System.Collections.Generic.List<int>.Enumerator);
                        if (isSelectedDisconnected)
                        {
                            disconnectedMessage = "C2 elements of a sPDF are not connected together.";
                            disconnectedMessage = disconnectedMessage + "\rPlease double check following sPDFs.";
                            // File names of the reference files that the closure filter selects
                            // are sorted by FILE_NAME2 and listed one per line.
                            disconnectedMessage = disconnectedMessage + "\r" + System.String.Join("\r\n", System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(form.sReport.REF_FILES_TBLs, closure.fmm), r => r.FILE_NAME2), r => r.FILE_NAME2));
                            System.Windows.MessageBox.Show(disconnectedMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            goto L5;
                        }
                    }
                    unsavedNames = System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(form.sPDFs, closure.fmn), r => r.Name_sPDF2);
                    // No pending sPDFs skips the save prompt and the save entirely and continues
                    // at L4.
                    if (!(System.Linq.Enumerable.Count(unsavedNames) > 0))
                    {
                        goto L4;
                    }
                    saveMessage = "Following sPDFs are to be saved.\r\nDo you want to save them?";
                    saveMessage = saveMessage + "\r\n" + System.String.Join("\r\n", unsavedNames);
                    saveAnswer = System.Windows.MessageBox.Show(saveMessage, "Information", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Asterisk);
                    // Cancel goes through L2 to the exit, so the run cannot go on while any sPDF
                    // is unsaved.
                    if (!(saveAnswer == System.Windows.MessageBoxResult.OK))
                    {
                        goto L2;
                    }
                    // The true argument is passed through to SaveBatchsPDFsAsync; only sPDFs
                    // selected by the closure filter are saved.
                    System.Runtime.CompilerServices.TaskAwaiter awaiter = form.SaveBatchsPDFsAsync(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(form.sPDFs, closure.fmo)), true).GetAwaiter();
                    // If the save has already finished, the routine goes on without suspending.
                    if (awaiter.IsCompleted)
                    {
                        goto L1;
                    }
                    // State 0 and the stored awaiter let the next MoveNext call, made by the
                    // builder when the save completes, jump to L0.
                    state = currentState = 0;
                    saveAwaiter = awaiter;
                    FrmSReport.C2ISOCreationStateMachine stateMachine = this;
                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                    return;
                // Resume point after the save: the awaiter is taken back, its field cleared and
                // the state reset to running before the result is read.
                L0:
                    awaiter = saveAwaiter;
                    saveAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                    state = currentState = -1;
                L1:
                    awaiter.GetResult();
                    // Both sPDF lists are refreshed so the saved state shows in the main form and
                    // in the plot view.
                    form.lstsPDFs.Items.Refresh();
                    form.frmSReportPlotView.lstsPDFs.Items.Refresh();
                    // Files still pending after the save are reported, and, like the other
                    // checks, this stops the run.
                    unsavedSPDFs = System.Linq.Enumerable.Where(form.sPDFs, closure.fmp);
                    if (System.Linq.Enumerable.Count(unsavedSPDFs) > 0)
                    {
                        saveMessage = "Following sPDFs could not be saved.\r\nTry again after saving them.";
                        saveMessage = saveMessage + "\r\n" + System.String.Join("\r\n", unsavedSPDFs);
                        System.Windows.MessageBox.Show(saveMessage, "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        unsavedSPDFs = null;
                        goto L5;
                    }
                    unsavedSPDFs = null;
                    goto L3;
                L2:
                    goto L5;
                L3:
                    saveMessage = null;
                // Common path for runs that either had nothing to save or saved everything.
                L4:
                    if (form.config_SReport.STRESSEDBY == "")
                        form.config_SReport.STRESSEDBY = System.Windows.Forms.SystemInformation.UserName.ToUpper();
                    // With no sPDFs loaded, the project-name and coordinate checks are skipped.
                    if (form.sPDFs.Count > 0)
                    {
                        // Groups sPDFs by PRJ_NAME, wraps each key with its group size, orders by
                        // CNT descending and takes the first, so the most common project name
                        // among the loaded sPDFs is chosen.
                        form.sReport.PRJ_NAME = System.Linq.Enumerable.First(System.Linq.Enumerable.OrderByDescending(System.Linq.Enumerable.Select(System.Linq.Enumerable.GroupBy(form.sPDFs, r => r.PRJ_NAME), gr => new cc<string, int>(gr.Key, System.Linq.Enumerable.Count(gr))), r => r.CNT)).PRJ_NAME;
                        // At least one report element must pass the closure's coordinate filter;
                        // none means the sPDFs and the C2 report do not line up, and the run
                        // stops.
                        if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(form.sReport.CII_EL_TBLs, closure.fmq)) == 0)
                        {
                            coordinateMessage = "There is no sPDF which matches with C2 Report for coordinates.";
                            coordinateMessage += "\r\nPlease try shfiting the cooridinates.";
                            System.Windows.MessageBox.Show(coordinateMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            goto L5;
                        }
                    }
                    // The spec DB is loaded only when enabled and this is not a controlled break
                    // run.
                    if (RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISPRJSPECDB) && !isControlled_C2ISOBreak)
                    {
                        form.prjSpecDB_SReport = new PrjSpecDB_SReport(form.config_SReport.PRJSPEC_MDB_PATH);
                        if (form.prjSpecDB_SReport.IsSPECDBAvailable)
                        {
                            form.prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                            // When the spec DB is available, its project name replaces the one
                            // chosen from the sPDFs above.
                            form.sReport.PRJ_NAME = form.prjSpecDB_SReport.PRJ_NAME;
                        }
                        else
                        {
                            // An unavailable spec DB only warns; the run continues without it.
                            if (form.config_SReport.PRJSPEC_MDB_PATH == "")
                            {
                                specDBMessage = "Project Spec DB is to be selected through option.";
                                specDBMessage = specDBMessage + "\r\n(Main Menu >> Tools >> Options).";
                                System.Windows.MessageBox.Show(specDBMessage, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                            else
                            {
                                specDBMessage = "Selected Project Spec DB is NOT valid.";
                                specDBMessage += "Project Spec DB is to be selected through option.";
                                specDBMessage = specDBMessage + "\r\n(Main Menu >> Tools >> Options).";
                                System.Windows.MessageBox.Show(specDBMessage, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                            specDBMessage = null;
                        }
                    }
                    form.sReport.IsLimit_MaxSupportPerSEGM = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISLIMIT_MAXSUPPORTPERSEGM);
                    // The limit value is read only when the flag is on and the text is numeric;
                    // otherwise MaxSupportPerSEGM keeps whatever value sReport already had.
                    if (form.sReport.IsLimit_MaxSupportPerSEGM && RalleTro.Extensions.StringExtensions.IsNumeric(form.config_SReport.MAXSUPPORPERSEGMT))
                    {
                        form.sReport.MaxSupportPerSEGM = RalleTro.Extensions.StringExtensions.ToInt32(form.config_SReport.MAXSUPPORPERSEGMT);
                    }
                    form.sReport.IsShow_NSGap = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWNSGAP);
                    form.sReport.STDGap = System.Convert.ToDouble(RalleTro.Extensions.StringExtensions.ToDouble(form.config_SReport.C2ISO_STDGAP));
                    form.sReport.IsIgnore_ZEROAndLessGap = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP);
                    form.sReport.IsShow_NSMu = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWNSMU);
                    form.sReport.STDMu = System.Convert.ToDouble(RalleTro.Extensions.StringExtensions.ToDouble(form.config_SReport.C2ISO_STDMU));
                    form.sReport.IsIgnore_ZEROMu = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_IGNOREZEROMU);
                    form.sReport.IsShow_NSMuLateral = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWNSMU_LATERAL);
                    form.sReport.STDMuLateral = System.Convert.ToDouble(RalleTro.Extensions.StringExtensions.ToDouble(form.config_SReport.C2ISO_STDMU_LATERAL));
                    form.sReport.IsIgnore_ZEROMuLateral = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL);
                    form.sReport.IsAreaUsedAsKey = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.CHKAREAUSED);
                    form.sReport.IsPipeSpecUsedAsKey = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.CHKPIPESPECUSED);
                    form.sReport.IsShow_Loads = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWLOADS);
                    form.sReport.IsShow_Displacements = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISC2ISO_SHOWDISPLACEMENTS);
                    form.sReport.IsPrjSpecDB = RalleTro.Extensions.StringExtensions.ToBool(form.config_SReport.ISPRJSPECDB);
                    // If the selected sPDFs have output drawings open, the warning is shown by
                    // that method and the run ends before any file is deleted.
                    if (form.IsShowWarningforOpend_dxf(closure.sPDFIDs))
                        goto L5;
                    // Files in the output folder that pass the closure filter are old output to be
                    // removed before new ISOs are written.
                    filesToDelete = System.Linq.Enumerable.Where(dwgFolder.GetFiles(), closure.fmr);
                    // ToList takes a snapshot, so deleting files does not disturb the enumeration.
                    fileEnumerator = System.Linq.Enumerable.ToList(filesToDelete).GetEnumerator();
                    try
                    {
                        while (fileEnumerator.MoveNext())
                        {
                            file = fileEnumerator.Current;
                            try
                            {
                                // Each failed delete names the file and ends the run; files
                                // already deleted in this loop stay deleted.
                                System.IO.File.Delete(file.FullName);
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show("Please close the file, [" + file.FullName + "] and try again.", "File deletion failed.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                                goto L5;
                            }
                            file = null;
                        }
                    }
                    finally
                    {
                        if (currentState < 0)
                            fileEnumerator.Dispose();
                    }
                    fileEnumerator = default(System.Collections.Generic.List<System.IO.FileInfo>.Enumerator);
                    overlappedNodes = new System.Collections.Generic.List<int>();
                    // Filled by the report with node numbers whose positions overlap; any entry
                    // stops the run.
                    form.sReport.Return_Nodes_Overwrapped(ref overlappedNodes);
                    if (System.Linq.Enumerable.Count(overlappedNodes) > 0)
                    {
                        overlapMessage = "There are overwrapped nodes.";
                        overlapMessage += "\r\nThey can cause runtime error.";
                        overlapMessage += "\r\nCheck following nodes.";
                        overlapMessage = overlapMessage + "\r\n" + System.String.Join("\r\n", overlappedNodes);
                        System.Windows.MessageBox.Show(overlapMessage, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        goto L5;
                    }
                    // Missing loads or displacements data only informs the user; the run still
                    // goes on to the dialog.
                    if (form.sReport.IsShow_Loads && form.sReport.LOADS_TBLs.Count == 0 || form.sReport.IsShow_Displacements && form.sReport.DISPLACEMENTS_TBLs.Count == 0)
                    {
                        dataMessage = "";
                        // Builds one line per missing table, for example "...support loads data."
                        // and "...displacements data." joined by CRLF when both are missing.
                        if (form.sReport.IsShow_Loads && form.sReport.LOADS_TBLs.Count == 0)
                        {
                            dataMessage = "C2 Report doesn't include support loads data.";
                        }
                        if (form.sReport.IsShow_Displacements && form.sReport.DISPLACEMENTS_TBLs.Count == 0)
                        {
                            if (dataMessage == "")
                                dataMessage = "C2 Report doesn't include displacements data.";
                            else
                                dataMessage = dataMessage + "\r\n" + "C2 Report doesn't include displacements data.";
                        }
                        System.Windows.MessageBox.Show(dataMessage, "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        dataMessage = null;
                    }
                    // Status is reset and both file watchers are disposed before the dialog, which
                    // receives the reset status.
                    form.isogenStatus = IsogenStatus.None;
                    if (form.Watcher_C2ISO != null)
                        form.Watcher_C2ISO_Dispose();
                    if (form.Watcher_sPDF != null)
                        form.Watcher_sPDF_Dispose();
                    frmC2ISOs = new S_Report.FrmC2ISOs(form.sReport, form.sPDFs, form.config_SReport, form.prjSpecDB_SReport, form.isogenStatus, closure.sPDFIDs, form.chkSortperNode.IsChecked.Value);
                    // Modal: the rest of this step runs only after the dialog closes.
                    frmC2ISOs.ShowDialog();
                    if (form.sPDFs.Count > 0)
                    {
                        form.lstsPDFs.Items.Refresh();
                        form.frmSReportPlotView.lstsPDFs.Items.Refresh();
                        // After the lists are refreshed, the closure's continuation is queued to
                        // run 5000 ms later.
                        System.Threading.Tasks.Task.Delay(5000).ContinueWith(closure.fms);
                    }
                }
                catch (System.Exception exception)
                {
                    // Faulted path: clears references held by the routine, then hands the
                    // exception to the async void builder, which raises it on the captured
                    // synchronization context.
                    state = -2;
                    closure = null;
                    dwgFolder = null;
                    disconnectedNodes = null;
                    unsavedNames = null;
                    filesToDelete = null;
                    overlappedNodes = null;
                    frmC2ISOs = null;
                    builder.SetException(exception);
                    return;
                }
            // Shared exit for normal completion and for every check that stops the run.
            L5:
                state = -2;
                closure = null;
                dwgFolder = null;
                disconnectedNodes = null;
                unsavedNames = null;
                filesToDelete = null;
                overlappedNodes = null;
                frmC2ISOs = null;
                builder.SetResult();
            }

            /// <summary>
            /// Left empty because the builder can work with this class instance through the
            /// reference passed to AwaitUnsafeOnCompleted.
            /// </summary>
            [System.Diagnostics.DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
            }
        }

        private sealed partial class OpenFileClickStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int state;

            public System.Runtime.CompilerServices.AsyncVoidMethodBuilder builder;

            /// <summary>
            /// The click event's sender and arguments, kept for the handler's steps.
            /// </summary>
            public object sender;

            public System.Windows.RoutedEventArgs e;

            public FrmSReport form;

            private FrmSReport.ne closure;

            private RalleTro.Tools.FileTypes fileType;

            /// <summary>
            /// File picker whose selection drives the later steps.
            /// </summary>
            private Microsoft.Win32.OpenFileDialog openFileDialog;

            private int count;

            private bool flag1;

            private bool flag2;

            private bool flag3;

            /// <summary>
            /// Groups of file names paired with counts, built with the two-letter helper type.
            /// </summary>
            private System.Collections.Generic.IEnumerable<bq<string, int>> fileGroups;

            private bool flag4;

            private System.Linq.IOrderedEnumerable<string> sortedNames1;

            private System.Linq.IOrderedEnumerable<string> sortedNames2;

            private string message1;

            private System.Windows.MessageBoxResult answer1;

            private string message2;

            private string message3;

            private System.Collections.Generic.IEnumerable<string> names;

            /// <summary>
            /// Selected file names, walked by index so the loop can pick up again after an await.
            /// </summary>
            private string[] fileNames;

            private int index;

            private string message4;

            private string message5;

            private string message6;

            private System.Windows.MessageBoxResult answer2;

            private System.Collections.Generic.IEnumerator<string> nameEnumerator1;

            private string name1;

            private string message7;

            private System.Collections.Generic.List<RalleTro.SPDF>.Enumerator spdfListEnumerator1;

            private RalleTro.SPDF spdf1;

            private System.Collections.Generic.IEnumerator<string> nameEnumerator2;

            private string name2;

            private string message8;

            private System.Collections.Generic.IEnumerator<string> nameEnumerator3;

            private string name3;

            private string message9;

            private System.Collections.Generic.IEnumerator<RalleTro.SPDF> spdfEnumerator1;

            private RalleTro.SPDF spdf2;

            private string message10;

            private System.Windows.MessageBoxResult answer3;

            private System.Collections.Generic.IEnumerator<RalleTro.SPDF> spdfEnumerator2;

            private RalleTro.SPDF spdf3;

            private System.Collections.Generic.List<string> lineIds1;

            private string lineId;

            private System.Collections.Generic.List<string> lineIds2;

            private RalleTro.SPDF spdf4;

            /// <summary>
            /// Line ID dialogs; dialogResult keeps the outcome of the one last shown.
            /// </summary>
            private RalleTro.FrmLINEID frmLineId;

            private bool dialogResult;

            private RalleTro.FrmLINEIDReview frmLineIdReview;

            private System.Collections.Generic.List<RalleTro.Tools.REF_FILES_TBL>.Enumerator refFileEnumerator;

            private RalleTro.Tools.REF_FILES_TBL refFile;

            private RalleTro.SPDF spdf5;

            private System.Collections.Generic.IEnumerator<RalleTro.SPDF> spdfEnumerator3;

            private RalleTro.SPDF spdf6;

            private string message11;

            private string message12;

            private string message13;

            private string message14;

            private System.Windows.MessageBoxResult answer4;

            private string message15;

            private System.Collections.Generic.List<RalleTro.SPDF>.Enumerator spdfListEnumerator2;

            private RalleTro.SPDF spdf7;

            private System.Collections.Generic.List<RalleTro.SPDF>.Enumerator spdfListEnumerator3;

            private RalleTro.SPDF spdf8;

            /// <summary>
            /// Holds a pending boolean task while the handler is suspended, so the result can be
            /// read when it resumes.
            /// </summary>
            private System.Runtime.CompilerServices.TaskAwaiter<bool> boolAwaiter;

            public OpenFileClickStateMachine()
            {
            }
        }
    }
}
#pragma warning restore CS1591
