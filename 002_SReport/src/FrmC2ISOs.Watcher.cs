/*
 * Copies a C2 template into the job's working folder and watches that folder for output files,
 * recording each one according to the current isogenStatus. watch replaces any running
 * FileSystemWatcher with one on the given folder, and its Changed and Created events both go to
 * OnChanged, which handles one event at a time under watcherLock by calling OnChangedCore. While
 * the status is None or C2PCF_CreationInProgress, new PCF files for the job are collected into
 * C2PCFs. While it is C2ISO_CreationInProgress or C2PCF_Upgraded, DXF and PDF drawings are
 * collected into C2ISOs, and a DWG sets isDWGCreated. StopWatching detaches and disposes the
 * watcher, and Dispose calls it.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
// import
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// Returns true when the job's C2 file is in Folder_PCF, whether it was already there or
        /// has just been copied. Returns false after showing an error if the template, the working
        /// folder or the job name is missing, or if the copy fails. Only a fresh copy shows the
        /// information message and puts the path on the clipboard.
        /// </summary>
        private bool CopyVirtualC2ToWorkingFolder()
        {
            // The template is chosen by IsMe and EL_PRITERO.IsExo first, then by north direction: "-Z"
            // gets the _Z file and anything else gets the _X file.
            var sourcePath = Path.Combine(TemplateFileDeployer.TargetFolder,
                (MyFunctions.IsMe() && !EL_PRITERO.IsExo ? "TEN PCF.C2" : sReport.NorthDir == "-Z" ? "TEN PCF_Z.C2" : "TEN PCF_X.C2"));
            // If the template is missing, the deployer is run once and the path is checked again
            // before giving up.
            if (!File.Exists(sourcePath))
            {
                TemplateFileDeployer.DeployToMyDocuments();
                if (!File.Exists(sourcePath))
                {
                    ShowMessage("Virtual C2 template file was not found:\r\n" + sourcePath,
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(Folder_PCF) || !Directory.Exists(Folder_PCF))
            {
                ShowMessage("Working folder does not exist:\r\n" + Folder_PCF,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            string jobName = sReport.JOBNAME2;
            if (string.IsNullOrWhiteSpace(jobName))
            {
                ShowMessage("Job name is empty. Cannot create the virtual C2 file name.",
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Each invalid file-name character in the job name becomes an underscore, so a job
            // name "A:B" gives the file name "A_B_C2ISO.C2".
            foreach (var ch in Path.GetInvalidFileNameChars()) jobName = jobName.Replace(ch, '_');

            string destPath = Path.Combine(Folder_PCF, jobName + "_C2ISO.C2");
            // A file already in the folder is kept as it is and counts as success, so a job file
            // there is never replaced by the template.
            if (File.Exists(destPath)) return true;

            try
            {
                File.Copy(sourcePath, destPath, true);
            }
            catch (Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException)
            {
                // Only IOException and UnauthorizedAccessException are caught here; any other
                // exception from File.Copy passes on to the caller.
                ShowMessage("Failed to copy the virtual C2 file.\r\nIt may be open in CAESAR II.\r\n\r\n" + ex.Message,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // A clipboard failure doesn't change the result; it only changes the last sentence of
            // the message.
            bool clipOk = TrySetClipboardText(destPath);
            string resultMsg = "Virtual C2 file has been copied to the working folder:\r\n" + destPath;
            resultMsg += clipOk ? "\r\n\r\nThe file path has been copied to the clipboard." : "\r\n\r\nThe file path could not be copied to the clipboard.";
            ShowMessage(resultMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }

        // Clipboard shared between processes can be transiently locked.
        // Retry a few times before giving up, since failing to copy is non-fatal.
        private static bool TrySetClipboardText(string text, int retries = 5)
        {
            // Only COMException is retried. With the default 5 tries and 50 ms sleeps, the wait
            // before returning false is about 250 ms, and a retries value of zero or less returns
            // false without trying.
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    Clipboard.SetText(text);
                    return true;
                }
                catch (COMException)
                {
                    Thread.Sleep(50);
                }
            }
            return false;
        }
        private bool watch(string path)
        {
            // The previous watcher is stopped even when the new path turns out to be invalid, so a
            // failed call leaves no watcher running.
            StopWatching();

            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                ShowMessage("The folder to watch does not exist:\r\n" + path,
                            "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Subfolders are not watched, so files written into deeper folders raise no events.
            watcher = new FileSystemWatcher(path)
            {
                NotifyFilter = NotifyFilters.LastWrite,
                Filter = "*.*",
                IncludeSubdirectories = false,
                InternalBufferSize = 65536   // default 8192; ISO groups can log bursts of events
            };
            watcher.Changed += OnChanged;
            watcher.Created += OnChanged;
            watcher.Error += OnWatcherError;
            // Raising is enabled only after every handler is attached; the events then arrive on
            // thread-pool threads, not the UI thread.
            watcher.EnableRaisingEvents = true;
            return true;
        }

        private void StopWatching()
        {
            FileSystemWatcher toStop;
            // Swapping the field to null under watcherLock waits for a handler that holds the
            // lock, and a second call finds null and returns.
            lock (watcherLock)
            {
                toStop = watcher;
                watcher = null;
            }
            if (toStop == null) return;

            // Events are turned off and the handlers detached before Dispose, so no further events
            // from this watcher reach OnChanged.
            toStop.EnableRaisingEvents = false;
            toStop.Changed -= OnChanged;
            toStop.Created -= OnChanged;
            toStop.Error -= OnWatcherError;
            toStop.Dispose();
        }

        // Called from event handlers to ensure cleanup
        public void Dispose()
        {
            StopWatching();
        }
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Holding watcherLock means two watcher events never change the lists and timing
            // fields below at the same time.
            lock (watcherLock)
            {
                try { OnChangedCore(source, e); }
                catch (Exception ex)
                {
                    // Never let an exception escape into the FileSystemWatcher thread
                    Debug.WriteLine("[FrmC2ISOs.OnChanged] " + e.FullPath + ": " + ex.Message);
                }
            }
        }

        private void OnChangedCore(object source, FileSystemEventArgs e)
        {
            if (isogenStatus == IsogenStatus.C2PCF_CreationInProgress || isogenStatus == IsogenStatus.None)
            {
                // The extension test and the job-name test both ignore case, so "job1_a.pcf"
                // matches JOBNAME2 "JOB1". The first match switches the status to
                // C2PCF_CreationInProgress and starts pcf_start.
                if (Path.GetExtension(e.Name).ToUpper() == ".PCF" && Path.GetFileNameWithoutExtension(e.Name).ToUpper().Contains(sReport.JOBNAME2.ToUpper()))
                {
                    if (C2PCFs.Count == 0)
                    {
                        isogenStatus = IsogenStatus.C2PCF_CreationInProgress;
                        C2PCFs.Add(new C2PCF(e.FullPath));
                        pcf_start = DateTime.Now;
                    }
                    else if (C2PCFs.Where(r => r.Path_PCF == e.FullPath).Count() == 0)
                    {
                        // Before a new PCF is added, the last entry is dropped if its file no
                        // longer exists on disk.
                        if (!File.Exists(C2PCFs.Last().Path_PCF))
                        {
                            C2PCFs.Remove(C2PCFs.Last());
                        }
                        C2PCFs.Add(new C2PCF(e.FullPath));
                        // pcf_millisecond is the average time per PCF since the first one; for
                        // example, 3 files at 1200 ms after pcf_start give 400.
                        pcf_millisecond = ((DateTime.Now - pcf_start).TotalMilliseconds).ToInt32() / C2PCFs.Count;
                    }
                }
            }
            else if (isogenStatus == IsogenStatus.C2ISO_CreationInProgress || isogenStatus == IsogenStatus.C2PCF_Upgraded)
            {
                if (Path.GetExtension(e.Name).ToUpper() == ".DXF")
                {
                    string folderName = string.Empty;
                    // When isImSiforPDFfromC2 returns true, the DXF is not recorded as a drawing.
                    // Instead, the folderName it sets through ref becomes the base folder that a
                    // matching PDF is copied from.
                    if (isImSiforPDFfromC2(ref folderName, e.Name.ToUpper()))
                    {
                        // AUTOBREAK is appended when sPDFs has entries and the break is not
                        // controlled, and AUTOBREAK2 is appended when sPDFs is empty. With entries
                        // and a controlled break, the base folder is used as it is.
                        if (sPDFs.Count > 0 && !sReport.IsControlled_C2ISOBreak)
                        {
                            folderName += @"\AUTOBREAK";
                        }
                        else if (sPDFs.Count == 0)
                        {
                            folderName += @"\AUTOBREAK2";
                        }
                        var fileName = Path.GetFileNameWithoutExtension(e.Name) + ".PDF";
                        // Three pass names are mapped to other file names before the copy; any
                        // other name with this prefix is kept as it is.
                        if (fileName.StartsWith("_WHS-G1001"))
                        {
                            if (fileName == "_WHS-G1001_01_PASS_1.PDF") fileName = "_WHS-G1001_01.PDF";
                            else if (fileName == "_WHS-G1001_01_PASS_2.PDF") fileName = "_WHS-G1001_01A.PDF";
                            else if (fileName == "_WHS-G1001_01_PASS_3.PDF") fileName = "_WHS-G1001_01B.PDF";
                        }
                        try
                        {
                            // The PDF named after the DXF is copied next to the DXF, overwriting
                            // any existing file, and any failure such as a missing source is
                            // ignored.
                            File.Copy(Path.Combine(folderName, fileName), Path.Combine(Path.GetDirectoryName(e.FullPath), fileName), true);
                        }
                        catch { }
                    }
                    else
                    {
                        if (C2ISOs.Count == 0)
                        {
                            isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
                            // C2ISO_ID takes the count before the add, so IDs run 0, 1, 2 in
                            // arrival order. The first drawing also brings the window forward
                            // through the dispatcher, because this code runs off the UI thread.
                            C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count});
                            iso_start = DateTime.Now;
                            this.Dispatcher.InvokeAsync(() => {
                                this.Activate();
                            });
                        }
                        else if (C2ISOs.Where(r => r.Path_ISO_Source == e.FullPath).Count() == 0)
                        {
                            C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count});
                            // iso_millisecond keeps the longest gap between two new drawings; gaps
                            // of 800, 1500 and 900 ms leave it at 1500 if it started lower.
                            // iso_start then restarts the clock for the next gap.
                            if (((DateTime.Now - iso_start).TotalMilliseconds).ToInt32() > iso_millisecond)
                            {
                                iso_millisecond = ((DateTime.Now - iso_start).TotalMilliseconds).ToInt32();
                            }
                            iso_start = DateTime.Now;
                        }
                        // isPDFfromC2 records whether the latest drawing arrived as a DXF (false)
                        // or as a PDF (true).
                        isPDFfromC2 = false;
                    }
                }
                else if (Path.GetExtension(e.Name).ToUpper() == ".PDF")
                {
                    // A PDF is recorded the same way as a plain DXF drawing, including the
                    // first-file status switch and the tracking of the longest gap.
                    if (C2ISOs.Count == 0)
                    {
                        isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
                        C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count });
                        iso_start = DateTime.Now;
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            this.Activate();
                        });
                    }
                    else if (C2ISOs.Where(r => r.Path_ISO_Source == e.FullPath).Count() == 0)
                    {
                        C2ISOs.Add(new C2ISO() { Path_ISO_Source = e.FullPath, C2ISO_ID = C2ISOs.Count });
                        if ((DateTime.Now - iso_start).TotalMilliseconds.ToInt32() > iso_millisecond)
                        {
                            iso_millisecond = (DateTime.Now - iso_start).TotalMilliseconds.ToInt32();
                        }
                        iso_start = DateTime.Now;
                    }
                    isPDFfromC2 = true;
                }
                else if (Path.GetExtension(e.Name).ToUpper() == ".DWG")
                {
                    // A DWG only sets isDWGCreated, and it does so on a continuation about 2
                    // seconds later, outside watcherLock.
                    Task.Delay(2000).ContinueWith(_ => { isDWGCreated = true; });
                }
            }
        }

        private void OnWatcherError(object sender, ErrorEventArgs e)
        {
            // Watcher errors such as buffer overflow are only written to debug output; the watcher
            // is not restarted here.
            Debug.WriteLine("[FrmC2ISOs.Watcher] " + e.GetException().Message);
        }
    }
}
