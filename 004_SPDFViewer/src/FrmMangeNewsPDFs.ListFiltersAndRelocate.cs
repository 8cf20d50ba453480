/*
 * Filters the list of new sPDFs and the list of stress systems by checked categories, and moves
 * selected new sPDFs into an "Archive" subfolder. The two filter handlers rebuild each list's
 * ItemsSource from the union of the checked categories. "All" and the individual category boxes
 * clear each other. The relocate handler stops the main viewer's folder watcher and moves files in
 * parallel on a background task, with progress reported to the UI. It then drops the moved items
 * from memory and the database, restarts the watcher and rebuilds the system list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using RalleTro;

using Microsoft.WindowsAPICodePack.Dialogs;

using OxyPlot;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// A non-null sender means a box was clicked, which makes "All" and the category boxes
        /// exclusive; a null sender only reapplies the current boxes without changing them.
        /// </summary>
        private void chkNewsPDFs_Click(object sender, RoutedEventArgs e)
        {
            var _sPDFs = new List<SPDF>();
            if (sender != null)
            {
                if ((sender as System.Windows.Controls.CheckBox).Name == "chkAll" && chkAll.IsChecked.GetValueOrDefault())
                {
                    chkLayoutChanged.IsChecked = false;
                    chkSupportChanged.IsChecked = false;
                    chkNotChanged.IsChecked = false;
                    chkFirst.IsChecked = false;
                    chkDuplcate.IsChecked = false;
                }
                else
                {
                    chkAll.IsChecked = false;
                }
            }

            // With "All" checked every new sPDF is shown and the category boxes are forced off,
            // which also covers a null-sender call.
            if (chkAll.IsChecked.GetValueOrDefault())
            {
                chkLayoutChanged.IsChecked = false;
                chkSupportChanged.IsChecked = false;
                chkNotChanged.IsChecked = false;
                chkFirst.IsChecked = false;
                chkDuplcate.IsChecked = false;

                _sPDFs = SelsPDFs_NEW.ToList();
            }
            else
            {
                // Checked categories are added together. Support-changed excludes layout-changed
                // items, so an item with both flags appears only under layout-changed.
                if (chkLayoutChanged.IsChecked.GetValueOrDefault())
                {
                    _sPDFs.AddRange(SelsPDFs_NEW.Where(r => r.IsLayoutChanged).ToList());
                }

                if (chkSupportChanged.IsChecked.GetValueOrDefault())
                {
                    _sPDFs.AddRange(SelsPDFs_NEW.Where(r => (!r.IsLayoutChanged) && (r.IsSupportChanged)).ToList());
                }

                if (chkNotChanged.IsChecked.GetValueOrDefault())
                {
                    // "Not changed" requires a stress ISO to be found and neither change flag,
                    // while "first" takes every item without a stress ISO.
                    _sPDFs.AddRange(SelsPDFs_NEW.Where(r => (r.IsStressISOFound) && (!(r.IsLayoutChanged)) && (!(r.IsSupportChanged))).ToList());
                }

                if (chkFirst.IsChecked.GetValueOrDefault())
                {
                    _sPDFs.AddRange(SelsPDFs_NEW.Where(r => (!r.IsStressISOFound)).ToList());
                }

                if (chkDuplcate.IsChecked.GetValueOrDefault())
                {
                    // Duplicates are new sPDFs whose ISOSourceRep matches a stressed sPDF; one new
                    // item yields one row per matching stressed item.
                    var DPlists = from r1 in SelsPDFs_NEW
                                  join r2 in SelsPDFs_STRESSED on r1.ISOSourceRep equals r2.ISOSourceRep
                                  select r1;

                    _sPDFs.AddRange(DPlists.ToList());
                }
            }
            
            // Removes repeats from overlapping categories and from join multiplicity, using SPDF's
            // equality.
            _sPDFs = _sPDFs.Distinct().ToList();

            // The header shows shown/total, e.g. "New sPDFs (12/40)". With no box checked, the
            // list is empty and the header reads 0/40.
            grpsPDFs_NEW.Header = $"New sPDFs ({_sPDFs.Count}/{SelsPDFs_NEW.Count})";

            lstsPDFs_NEW.ItemsSource = _sPDFs.OrderBy(r => r.Name_sPDF_Show);
        }

        /// <summary>
        /// Mirrors chkNewsPDFs_Click for stress systems, choosing categories from each system's
        /// per-category counts rather than from per-sPDF flags.
        /// </summary>
        private void chkSFile_Click(object sender, RoutedEventArgs e)
        {
            lstSystems.ItemsSource = null;

            if (sender != null)
            {
                if ((sender as System.Windows.Controls.CheckBox).Name == "chkAll_SFile" && chkAll_SFile.IsChecked.GetValueOrDefault())
                {
                    chkLayoutChanged_SFile.IsChecked = false;
                    chkSupportChanged_SFile.IsChecked = false;
                    chkNotChanged_SFile.IsChecked = false;
                    chkFirst_SFile.IsChecked = false;
                    chkDuplcate_SFile.IsChecked = false;
                    lstSystems.ItemsSource = sFILE_TBLs;
                }
                else
                {
                    chkAll_SFile.IsChecked = false;
                }
            }

            
            var lists = new List<RalleTro.Tools.SFILE_TBL>();
            if (chkAll_SFile.IsChecked.GetValueOrDefault())
            {
                lists.AddRange(sFILE_TBLs);
            }
            else
            {
                

                if (chkLayoutChanged_SFile.IsChecked.GetValueOrDefault())
                {
                    lists.AddRange(sFILE_TBLs.Where(r => r.CNT_LAYOUTCHANGED > 0));
                }

                if (chkSupportChanged_SFile.IsChecked.GetValueOrDefault())
                {
                    lists.AddRange(sFILE_TBLs.Where(r => r.CNT_SUPPORTCHANGED > 0));
                }

                if (chkNotChanged_SFile.IsChecked.GetValueOrDefault())
                {
                    lists.AddRange(sFILE_TBLs.Where(r => r.CNT_NOTCHANGED > 0));
                }

                if (chkFirst_SFile.IsChecked.GetValueOrDefault())
                {
                    lists.AddRange(sFILE_TBLs.Where(r => r.CNT_NOTFOUND > 0));
                }

                if (chkDuplcate_SFile.IsChecked.GetValueOrDefault())
                {
                    lists.AddRange(sFILE_TBLs.Where(r => r.CNT_DUPLICATE > 0));
                }

                // A system with several non-zero counts, e.g. layout and duplicate, is added twice
                // above and reduced to one entry here.
                lists = lists.Distinct().ToList();
            }

            lstSystems.ItemsSource = lists;

            // The count is read from lstSystems.Items after the new ItemsSource is assigned, so it
            // matches what is displayed.
            grpSystems.Header = $"Stress Systems ({lstSystems.Items.Count}/{sFILE_TBLs.Count()})";
        }
        private async void cmforlstsPDFs_New_RelocatedtoNewArchive_Click(object sender, RoutedEventArgs e)
        {
            var _sPDFs = new List<SPDF>();
            foreach (var r in lstsPDFs_NEW.SelectedItems)
            {
                _sPDFs.Add((SPDF)r);
            }

            // Only latest, not yet stressed items are moved. If none remain, the method returns
            // before any folder, watcher or UI change.
            _sPDFs = _sPDFs.Where(r => (r.IsLatest) && (!r.IsStressed)).ToList();

            if (_sPDFs.Count() == 0) return;

            // The selected system's name is kept so the same system can be reselected after the
            // list is rebuilt; it is empty when nothing is selected.
            var stressfile = lstSystems.SelectedItem != null ? (lstSystems.SelectedItem as RalleTro.Tools.SFILE_TBL).SFILE_NAME: "";

            var sourcefolder = Path.GetDirectoryName(_sPDFs.First().Path_sPDF);
            // Both folders come from the first item's path alone, so every selected file goes into
            // the Archive folder beside that first file.
            var targetfolder = Path.Combine(Path.GetDirectoryName(_sPDFs.First().Path_sPDF), "Archive");

            if (!(Directory.Exists(targetfolder)))
            {
                Directory.CreateDirectory(targetfolder);
            }

            // The viewer's watcher is disposed so the moves do not raise watcher events. It is
            // restarted on sourcefolder only after the moves and a short delay.
            frmSPDFViewer.watcher3_Dispose();

            lblStatus.Text = "Moving sPDFs to Archive...";
            pbProgress.Value = 0;

            var movedPDFs = new ConcurrentBag<SPDF>();
            var failedPDFs = new ConcurrentBag<string>();
            int completed = 0;
            int total = _sPDFs.Count;

            // ---- UI PROGRESS SETUP ----
            var progress = new Progress<int>(value =>
            {
                // UI Thread
                pbProgress.Value = value;
            });

            // ---- BACKGROUND FILE OPERATION ----
            await Task.Run(() =>
            {
                // Up to four files move at once. Results go into concurrent bags, and the shared
                // counter is incremented atomically.
                Parallel.ForEach(
                _sPDFs,
                new ParallelOptions { MaxDegreeOfParallelism = 4 },
                sPDF =>
                {
                    var _targetfile = Path.Combine(targetfolder, Path.GetFileName(sPDF.Path_sPDF));
                    try
                    {
                        // An archive file with the same name is deleted first, because File.Move
                        // throws when the destination exists. Any exception records the source
                        // path in upper case as a failure.
                        if (File.Exists(_targetfile)){ File.Delete(_targetfile); }
                        File.Move(sPDF.Path_sPDF, _targetfile);
                        movedPDFs.Add(sPDF);
                    }
                    catch
                    {
                        failedPDFs.Add(sPDF.Path_sPDF.ToUpper());
                    }
                    finally
                    {
                        // The percentage uses integer division: with 3 of 8 done it reports 300/8
                        // = 37. Progress was created on the UI thread, so pbProgress is updated
                        // there.
                        int done = Interlocked.Increment(ref completed);
                        ((IProgress<int>)progress).Report((done * 100) / total);
                    }
                });

            });

            //Update in-memory and DB
            var successfullyMoved = movedPDFs.ToList();

            // Only successfully moved items are removed from memory and the database; failed files
            // stay listed.
            foreach (var sPDF in successfullyMoved)
                sPDFs_NEW.Remove(sPDF);

            sPDFListDB.ConnectDB();
            sPDFListDB.DeleteNewsPDFs(successfullyMoved);
            sPDFListDB.CloseDB();

            // Handle failures
            if (failedPDFs.Count > 0)
            {
                var failedList = string.Join("\r\n", failedPDFs);
                string message = "Following sPDFs could not be moved.\r\nPlease close them if they are being used by other software and try again.\r\n\r\n" + failedList;
                MessageBox.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The pause lets file-system activity from the moves settle before the watcher starts
            // again.
            await Task.Delay(1000);

            frmSPDFViewer.watch3_Start(sourcefolder);
            // Moved items are also removed from the main viewer's own list.
            frmSPDFViewer.sPDFs.RemoveAll(r => successfullyMoved.Contains(r));

            // In comparison modes, or when old and new are shown together, the viewer retrieves
            // again if any moved item is currently visible in either of its lists.
            if (frmSPDFViewer.sPDFViewMode == RalleTro.Tools.sPDFViewModes.StressVSNEW || frmSPDFViewer.sPDFViewMode == RalleTro.Tools.sPDFViewModes.DesignVSNEW || frmSPDFViewer.chkShowOldNew.IsChecked.GetValueOrDefault())
            {
                var isDelsPDFIncluded = successfullyMoved.Any(r => frmSPDFViewer.lstsPDFs_NEW.Items.Contains(r) || frmSPDFViewer.lstsPDFs.Items.Contains(r));
                if (isDelsPDFIncluded)
                {
                    frmSPDFViewer.cmdRetrieve_Click(null, null);
                }
            }
            
            // Refresh system list async
            if (successfullyMoved.Count > 0)
            {
                lblStatus.Text = "Making stress system list in processing...";
                // Run async file scan (non-blocking)
                var progressSystem = new Progress<ProgressReportModel>();
                // ReportProgress is attached only while the system list is rebuilt and detached
                // right after.
                progressSystem.ProgressChanged += ReportProgress;

                await UpdatelstSystemsAsync(progressSystem);

                progressSystem.ProgressChanged -= ReportProgress;


                pbProgress.Value = 0;
                lblStatus.Text = "Select a system.";

                // Reselection matches by name because the rebuilt list holds new entries. With an
                // empty or vanished name, nothing is selected.
                var isSelected = sFILE_TBLs.FirstOrDefault(r => r.SFILE_NAME == stressfile);
                if (isSelected != null)
                {
                    lstSystems.SelectedItem = isSelected;
                    lstSystems.ScrollIntoView(isSelected);
                }
            }
            else
            {
                pbProgress.Value = 0;
                lblStatus.Text = "Select a system.";
            }
        }
    }
}
