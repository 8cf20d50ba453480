/*
 * Copies an ISO file from a BackgroundWorker job, retrying while the copy fails with an
 * IOException or UnauthorizedAccessException. It polls the worker's cancellation flag on every
 * pass. After the timeout it asks the user to retry or stop. It returns true once the copy
 * succeeds, and false with e.Cancel set if the job is cancelled or the user stops.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;
using System.Threading;
using System.Security.Principal;

using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing.Layout;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace S_Report
{
    public partial class FrmC2ISOs
    {
        private bool TryCopyWithRetry(string sourcePath, string targetPath, DoWorkEventArgs e, int timeoutMs = 10000)
        {
            // Measures time since the first attempt, or since the user last chose OK.
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (bworker.CancellationPending)
                {
                    // Setting e.Cancel marks the worker's result as cancelled rather than
                    // completed.
                    e.Cancel = true;
                    return false;
                }

                try
                {
                    // Clears attributes such as read-only, because File.Copy with overwrite
                    // refuses a read-only target with UnauthorizedAccessException.
                    if (File.Exists(targetPath))
                        File.SetAttributes(targetPath, FileAttributes.Normal);

                    File.Copy(sourcePath, targetPath, true);
                    return true;
                }
                catch (IOException lockError)
                {
                    // With the default 10000 ms and 100 ms pauses, about 100 silent attempts
                    // happen before the prompt appears.
                    if (sw.ElapsedMilliseconds > timeoutMs)
                    {
                        MessageBoxResult msgResult = ShowMessage("Cannot copy the ISO file:\r\n" + Path.GetFileName(targetPath) + "\r\n\r\n" + lockError.Message + "\r\n\r\nClose the file if it is open in another program, then click OK to retry.\r\nClick Cancel to stop.", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        if (msgResult == MessageBoxResult.OK)
                        {
                            // Restarting gives another full timeout of silent retries before the
                            // next prompt.
                            sw.Restart();
                        }
                        else
                        {
                            e.Cancel = true;
                            return false;
                        }
                    }
                    else
                    {
                        // Short pause so a locked file is polled instead of retried in a tight
                        // loop.
                        Thread.Sleep(100);
                    }
                }
                catch (UnauthorizedAccessException lockError)
                {
                    // Access-denied errors get the same retry, prompt and cancel handling as I/O
                    // errors.
                    if (sw.ElapsedMilliseconds > timeoutMs)
                    {
                        MessageBoxResult msgResult = ShowMessage(
                            "Cannot copy the ISO file:\r\n" +
                            Path.GetFileName(targetPath) + "\r\n\r\n" +
                            lockError.Message + "\r\n\r\n" +
                            "Close the file if it is open in another program, then click OK to retry.\r\n" +
                            "Click Cancel to stop.", "Warning",
                            MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        if (msgResult == MessageBoxResult.OK)
                        {
                            sw.Restart();
                        }
                        else
                        {
                            e.Cancel = true;
                            return false;
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }
    }
}
