/*
 * Moves or copies selected sPDF files, toggles the preview image on double-click, and imports
 * dropped .sPDF files into the working folder. A drop stops the pending-check timer and the three
 * folder watchers, then runs a copy dialog and a reading dialog over the merged pending entries.
 * After that it updates the database menu state and the north direction, and restarts the
 * watchers. The archive move and the drop both schedule a list refresh through cmdRetrieve_Click
 * with a one-shot three-second DispatcherTimer. The preview drag-enter handler sets a wait cursor,
 * which the drop handler clears on its exits after the file-format check and drag-leave clears
 * otherwise.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Threading;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        #region [LstsPDF Context Menu Click]

        /// <summary>
        /// Only selected items that are latest and not stressed are archived from lstsPDFs. If none
        /// remain after the filter, nothing happens.
        /// </summary>
        private void cmforlstsPDFs_RelocatedtoNewArchive_Click(object sender, RoutedEventArgs e)
        {
            List<SPDF> sPDFs = new List<SPDF>();
            foreach (var obj in lstsPDFs.SelectedItems)
            {
                sPDFs.Add((SPDF)obj);
            }
            sPDFs = sPDFs.Where(r => r.IsLatest && !r.IsStressed).ToList();
            if (sPDFs.Count == 0) return;

            RelocateNewsPDFstoNewArchive(sPDFs);
        }

        /// <summary>
        /// Same filter as the lstsPDFs handler, applied to the selection in lstsPDFs_NEW.
        /// </summary>
        private void cmforlstsPDFs_NEW_RelocatedtoNewArchive_Click(object sender, RoutedEventArgs e)
        {
            List<SPDF> sPDFs = new List<SPDF>();
            foreach (var obj in lstsPDFs_NEW.SelectedItems)
            {
                sPDFs.Add((SPDF)obj);
            }
            sPDFs = sPDFs.Where(r => r.IsLatest && !r.IsStressed).ToList();
            if (sPDFs.Count == 0) return;

            RelocateNewsPDFstoNewArchive(sPDFs);
        }

        /// <summary>
        /// Moves the given files into an "Archive" subfolder. The subfolder is built from the first
        /// entry's directory only, so every file goes there whatever its own directory; e.g. a
        /// first path C:\W\a.sPDF gives C:\W\Archive\a.sPDF for each file.
        /// </summary>
        void RelocateNewsPDFstoNewArchive(List<SPDF> _sPDFs)
        {
            #region Verify sPDF are in use

            // Collects the names of files that exist and are held open by another process. One
            // such file cancels the whole move before anything is touched.
            List<string> file_names = _sPDFs.Where(r => MyFunctions.IsFileExistsAndInUsebyOther(r.Path_sPDF)).Select(r => r.Name_sPDF).ToList();
            if (file_names.Count() > 0)
            {
                string msg = "Following sPDFs are being opened by other software.\r\nPlease close them and try again.\r\n";
                msg += string.Join("\r\n", file_names);
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            #endregion

            string new_path = Path.Combine(Path.GetDirectoryName(_sPDFs.First().Path_sPDF), "Archive");

            if (!Directory.Exists(new_path))
            {
                Directory.CreateDirectory(new_path);
            }

            foreach (var r in _sPDFs)
            {
                string new_sPDF_path = Path.Combine(new_path, Path.GetFileName(r.Path_sPDF));
                // An older copy with the same name in Archive is deleted first, since File.Move
                // throws when the destination already exists.
                if (File.Exists(new_sPDF_path))
                {
                    File.Delete(new_sPDF_path);
                }
                File.Move(r.Path_sPDF, new_sPDF_path);
            }

            DispatcherTimer timer;
            // The tick handler stops the timer on its first tick, so the refresh runs once, about
            // three seconds after the move.
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(3) };
            timer.Start();
            timer.Tick += (senderX, args) =>
            {
                timer.Stop();
                cmdRetrieve_Click(null, null); // Refresh the list
            };
        }

        /// <summary>
        /// Copies every selected item to a chosen folder, with no latest or stressed filter, and
        /// offers to open that folder in Explorer.
        /// </summary>
        private void cmforlstsPDFs_CopysPDF_Selected_Click(object sender, RoutedEventArgs e)
        {
            List<SPDF> sPDFs = new List<SPDF>();
            foreach (var obj in lstsPDFs.SelectedItems)
            {
                sPDFs.Add((SPDF)obj);
            }
            if (sPDFs.Count == 0) return;

            string _target_path = "";

            CommonOpenFileDialog dlg = new CommonOpenFileDialog();
            dlg.Title = "Select a Folder to Save sPDFs.";
            dlg.IsFolderPicker = true;
            dlg.InitialDirectory = _target_path.ReturnDefaultFolderifNotExists();
            dlg.AddToMostRecentlyUsedList = false;
            dlg.AllowNonFileSystemItems = false;
            dlg.DefaultDirectory = _target_path;
            dlg.EnsureFileExists = true;
            dlg.EnsurePathExists = true;
            dlg.EnsureReadOnly = false;
            dlg.EnsureValidNames = true;
            dlg.Multiselect = false;
            dlg.ShowPlacesList = true;

            // With IsFolderPicker set, FileName holds the chosen folder path.
            if (dlg.ShowDialog() != CommonFileDialogResult.Ok) return;
            _target_path = dlg.FileName;
            // The copy is refused when the chosen folder equals the directory of any selected
            // file. This is an exact string match on the paths.
            if (sPDFs.Select(r => Path.GetDirectoryName(r.Path_sPDF)).Contains(_target_path))
            {
                MessageBox.Show("The path selected is same as the current location of sPDF.\r\nThey cannot be copied.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                foreach (var sPDF in sPDFs)
                {
                    string _temp_path = Path.Combine(_target_path, Path.GetFileName(sPDF.Path_sPDF));
                    // The overwrite flag lets files of the same name in the target be replaced.
                    File.Copy(sPDF.Path_sPDF, _temp_path, true);
                }

                MessageBoxResult ans = MessageBox.Show(string.Format("Selected {0} sPDFs have been copied to {1}.\r\nDo you open the folder?", sPDFs.Count(), _target_path), "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (ans == MessageBoxResult.OK)
                {
                    System.Diagnostics.Process.Start("explorer.exe", _target_path);
                }
            }

        }

        #endregion [Context Menu Click]

        #region [Display Pictures in Image control]

        /// <summary>
        /// A left double-click switches the preview. In DesignVSStress mode it flips the check box
        /// and reruns its click handler. In DesignVSDesign and StressVSStress modes it inverts the
        /// state stored in imgPDF.Tag, or keeps the check box value when Tag is null, and reloads
        /// the selected sPDF with that state.
        /// </summary>
        void imgPDF_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                bool isC2ISO = chkViewC2ISO.IsChecked.Value;
                if (this.sPDFViewMode == sPDFViewModes.DesignVSStress)
                {
                    chkViewC2ISO.IsChecked = !isC2ISO;
                    ChkViewC2ISO_Click(null, null);
                }
                else if (this.sPDFViewMode == sPDFViewModes.DesignVSDesign || this.sPDFViewMode == sPDFViewModes.StressVSStress)
                {
                    if (imgPDF.Tag != null)
                        isC2ISO = !imgPDF.Tag.ToString().ToBool();

                    SPDF _sPDF_ = (SPDF)lstsPDFs.SelectedItem;
                    // Without a selection in lstsPDFs there is nothing to reload.
                    if (_sPDF_ == null) return;
                    SPDF.Loadpdf(imgPDF, _sPDF_.Path_sPDF, isC2ISO, _sPDF_.IsC2ISO, _sPDF_.IsWithDesignISO);
                    // The check box is synced only when the old image's Tag shows the same state
                    // as the new one, so both images agree.
                    if (imgPDF_Old.Tag != null && imgPDF_Old.Tag.ToString().ToBool() == isC2ISO)
                    {
                        chkViewC2ISO.IsChecked = isC2ISO;
                    }
                }
            }
        }


        #endregion [Display Pictures in Image control]

        #region "Save to new path"

        private void chkShowOldNew_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the check box onto the menu item; a null check state counts as unchecked.
            // The menu handler then applies the change.
            this.mnuView_IncludeOld.IsChecked = this.chkShowOldNew.IsChecked.GetValueOrDefault();
            MnuView_IncludeOld_Click(null, null);
        }

        #endregion

        #region "files drag and drop - new with pending"

        private void lstsPDF_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Copy effect; anything else shows no-drop. Handled stops
            // further processing of the event.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.None;
            else
                e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        private void lstsPDF_DragOver(object sender, DragEventArgs e)
        {

            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Imports dropped files. It passes guard checks, asks for confirmation, copies with
        /// watchers paused, reads the pending entries, then restores watchers and UI state.
        /// </summary>
        private async void lstsPDF_Drop(object sender, DragEventArgs e)
        {

            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            string msg = "";
            // An empty working folder or missing write permission ends the drop before any file is
            // inspected.
            if (WFolder == "")
            {
                MessageBox.Show("Select a working folder first.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                Mouse.OverrideCursor = null;
                return;
            }
            if (!IsWritePermit)
            {
                MessageBox.Show("Sorry, you don't have permisison to update the list.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                Mouse.OverrideCursor = null;
                return;
            }

            List<string> files = ((string[])e.Data.GetData(DataFormats.FileDrop)).ToList();
            // A single file without the .sPDF extension, compared case-insensitively, rejects the
            // whole drop.
            if (files.Any(r => !Path.GetExtension(r).Equals(".sPDF", StringComparison.CurrentCultureIgnoreCase)))
            {
                MessageBox.Show("File extension should be [.sPDF]", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                Mouse.OverrideCursor = null;
                return;
            }

            // Both sides are upper-cased so the directory match ignores case. Files lying directly
            // in the working folder or its OLD or NEW subfolder are refused; e.g. with WFolder
            // C:\W, a drop of c:\w\new\x.sPDF has directory C:\W\NEW and matches.
            List<string> wFolders = new List<string>() { WFolder.ToUpper(), Path.Combine(WFolder, "OLD").ToUpper(), Path.Combine(WFolder, "NEW").ToUpper() };

            var _files = files.Where(r => wFolders.Contains(Path.GetDirectoryName(r.ToUpper())));
            if (_files.Count() > 0)
            {
                msg = "Following files are from one of the working folders.\r\n\r\n" + string.Join("\r\n", _files.Select(r => Path.GetFileName(r)));
                msg += "\r\n\r\nSo, cannot proceed.";

                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                Mouse.OverrideCursor = null;
                return;
            }

            msg = string.Format("Do you want to proceed with update of sPDF list with the [{0}] files which you just dropped?", files.Count);

            MessageBoxResult ans = MessageBox.Show(msg, "Quetion", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (ans != MessageBoxResult.OK)
            {
                Mouse.OverrideCursor = null;
                return;
            }

            #region Stop all timer/watcher

            // The timer and all three watchers are stopped before the copy dialog writes into the
            // watched folders. They are restarted on both the cancel path and the completion path.
            timerforsPDFPendingCheck.Stop();
            if (watcher1_sPDF != null) watcher1_Dispose();
            if (watcher2 != null) watcher2_Dispose();
            if (watcher3 != null) watcher3_Dispose();

            #endregion Stop all timer/watcher

            // The copy dialog receives pending lists 1 and 3, not list 2.
            FrmCopysPDFs frm = new FrmCopysPDFs(files, this.WFolder, sPDFs_Pending1, sPDFs_Pending3);
            frm.Owner = this;
            bool res = frm.ShowDialog().GetValueOrDefault();
            // If the copy dialog is cancelled, the pending lists stay untouched and the watchers
            // are restarted here.
            if (!res)
            {
                watch1_Start(sPDFListDB.DBFolderPath);
                watch2_Start(Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
                watch3_Start(Path.Combine(sPDFListDB.DBFolderPath, "NEW"));
                // The pending timer resumes only when some pending list still holds entries.
                if (sPDFs_Pending1.Count + sPDFs_Pending2.Count + sPDFs_Pending3.Count > 0) timerforsPDFPendingCheck.Start();
                Mouse.OverrideCursor = null;
                return;
            }

            #region Check if pending list conains deletion of any file only.
            bool isForDeletionOnly = false;
            // The merged list is built before the three source lists are cleared, so the reading
            // dialog still gets every pending entry.
            List<SPDF_PENDING> _sPDFs_Pending = new List<SPDF_PENDING>();
            _sPDFs_Pending.AddRange(this.sPDFs_Pending1);
            _sPDFs_Pending.AddRange(this.sPDFs_Pending2);
            _sPDFs_Pending.AddRange(this.sPDFs_Pending3);
            // The flag is true only when no pending entry has a change type other than Deleted. With
            // an empty pending list it is also true, since the count is zero.
            if (_sPDFs_Pending.Where(r => r.ChangeType != ChangeTypes.Deleted).Count() == 0)
                isForDeletionOnly = true;
            #endregion
            sPDFs_Pending1.Clear();
            sPDFs_Pending2.Clear();
            sPDFs_Pending3.Clear();
            pending_spdf_count = 0;
            // This flag stays set while the reading dialog runs and is cleared once it closes.
            isPendingsPDFUpdateInprogress = true;

            FrmReadingsPDFs frmReadingsPDFs = new FrmReadingsPDFs(NorthDir, EL_PRITERO.UNIT_L, sPDFs, sPDFs_Corrupted, _sPDFs_Pending, sPDFListDB, computerName, isForDeletionOnly);
            frmReadingsPDFs.Owner = this;
            frmReadingsPDFs.ShowDialog();

            // Files the reading dialog put into sPDFs_Corrupted are archived afterwards.
            if (sPDFs_Corrupted.Count() > 0)
            {
                ArchiveCurrupedsPDFs(sPDFs_Corrupted);
            }


            isPendingsPDFUpdateInprogress = false;


            // Menu colours reflect the database only when it exists and loaded without an
            // unexpected error. A red DB menu means the records still need updating; a red
            // Retrieve button means they match.
            if (sPDFListDB.DBStatus != DBStatuses.NotExists && sPDFListDB.DBStatus != DBStatuses.UnexpectedError)
            {
                mnuDB.IsEnabled = true;
                if (sPDFListDB.IsRecordCountMatches)
                {
                    mnuDB.Foreground = Brushes.Black;
                    mnuDB.ToolTip = "";
                    cmdRetrieve.Foreground = Brushes.Red;

                    // The majority north direction wins, and a tie gives "-X". For example, 3 "-X"
                    // and 5 "-Z" give "-Z".
                    int num_X = sPDFs.Where(r => r.NorthDir == "-X").Count();
                    int num_Z = sPDFs.Where(r => r.NorthDir == "-Z").Count();

                    if (num_Z > num_X) EL_PRITERO.NorthDir = "-Z";
                    else EL_PRITERO.NorthDir = "-X";

                    // The product is non-zero only when both directions occur. In that case the
                    // items whose NorthDir differs from the form's NorthDir are listed and
                    // overwritten with it.
                    if (num_X * num_Z > 0)
                    {
                        var rs1_1 = sPDFs.Where(r => r.NorthDir != NorthDir).OrderBy(r => r.Name_sPDF2);

                        msg = "sPDFs have various north directions.\r\n[" + NorthDir + "] will be used.";
                        msg += "\r\nFor following sPDFs, [" + NorthDir + "] will be considered as north against their original value.";
                        msg += "\r\n" + string.Join("\r\n", rs1_1.Select(r => r.Name_sPDF2));

                        MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        foreach (var _sPDF in rs1_1)
                        {
                            _sPDF.NorthDir = NorthDir;
                        }
                    }

                }
                else
                {
                    mnuDB.Foreground = Brushes.Red;
                    mnuDB.ToolTip = "Database is to be updated.";
                    cmdRetrieve.Foreground = Brushes.Black;
                }


            }


            // The watchers restart on the database folder and its OLD and NEW subfolders, matching
            // the cancel path.
            watch1_Start(sPDFListDB.DBFolderPath);
            watch2_Start(Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
            watch3_Start(Path.Combine(sPDFListDB.DBFolderPath, "NEW"));


            // C2ISO extraction is enabled only when at least one loaded sPDF has LEVEL "4".
            if (sPDFs.Where(r => r.LEVEL == "4").Count() > 0) mnuExtractC2ISOs.IsEnabled = true;
            else mnuExtractC2ISOs.IsEnabled = false;

            Mouse.OverrideCursor = null;

            DispatcherTimer timer;
            // This is the same one-shot three-second refresh as after an archive move.
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(3) };
            timer.Start();
            timer.Tick += (senderX, args) =>
            {
                timer.Stop();

                cmdRetrieve_Click(null, null); // Refresh the list
            };
        }


        #endregion "files drag and drop"

        private void lstsPDFs_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // The wait cursor set on drag entry is cleared on drag leave or by the drop handler.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void lstsPDFs_PreviewDragLeave(object sender, DragEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
