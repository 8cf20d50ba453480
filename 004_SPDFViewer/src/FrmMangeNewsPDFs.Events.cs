/*
 * Moves NEW sPDFs between stress systems and writes the changes back, copies each system's package
 * to folders, and marks a picked comparison point in the 3D view. Every system change goes through
 * ReAssignSystem: the context menu, rename, merge and the spreadsheet table all use it.
 * ReAssignSystem rewrites STRESSFILE, sets IsTobeUpdated and refreshes the systems list. Nothing
 * reaches disk until mnuSavesPDFs_Click saves the flagged sPDFs. Package copies draw on
 * sPDFs_STRESSED, frmSPDFViewer.sPDFs and sPDFs_NEW, and keep the last folder under FOLDER_PKG.
 * The comparison handlers share one meshNodePointer3D, which auto zoom also reads.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// The handlers of FrmMangeNewsPDFs that ConnectLayoutEvents wires and no other piece
    /// declares: the stress systems of the NEW sPDFs (re-assign, rename, merge, apply a
    /// line-vs-system table, save), the stress packages and the comparison list.
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        #region Stress systems
        /// <summary>The stress systems (StressFileIDs) of the NEW and the stressed sPDFs.</summary>
        private List<string> StressSystems()
        {
            // Concat comes before Distinct, so a system that has both NEW and stressed sPDFs is
            // listed once. The N/A placeholder is left out, and the list is sorted with the
            // default string comparer. This list is the set of choices offered by the rename,
            // re-assign and merge dialogs.
            return sPDFs_NEW.Concat(sPDFs_STRESSED).Select(r => r.StressFileID).Where(r => r != "N/A").Distinct().OrderBy(r => r).ToList();
        }

        /// <summary>
        /// Puts the sPDFs into the stress system: the system part of STRESSFILE (before the first
        /// "_") becomes the new name, and the sPDF waits for [Save SPDFs].
        /// </summary>
        private async Task ReAssignSystem(List<SPDF> sPDFs, string system)
        {
            // Only the system part before the first underscore changes. With system "B": "A_001"
            // becomes "B_001", "A_X_Y" becomes "B_X_Y", "N/A_001" becomes plain "B", and "A" (no
            // underscore) becomes "B".
            foreach (SPDF sPDF in sPDFs)
            {
                string[] parts = sPDF.STRESSFILE.Split(new[] { '_' }, 2);
                sPDF.STRESSFILE = parts.Length == 2 && parts[0] != "N/A" ? system + "_" + parts[1] : system;
                // mnuSavesPDFs_Click saves only sPDFs that carry this flag, so without it the new
                // name would stay in memory and be lost.
                sPDF.IsTobeUpdated = true;
            }
            // Progress<T> raises ProgressChanged on the context it was created on, here the UI
            // thread, so ReportProgress may update controls. The handler is detached once
            // UpdatelstSystemsAsync finishes.
            Progress<ProgressReportModel> progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await UpdatelstSystemsAsync(progress);
            progress.ProgressChanged -= ReportProgress;
            // Clears the bar that the last progress report left behind.
            pbProgress.Value = 0;
            // Redraws the rows of the NEW list so that the renamed sPDFs show their new values.
            lstsPDFs_NEW.Items.Refresh();
        }

        private async void cmforlstsPDFs_NEW_ReAssignSystem_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied before the modal dialog opens, so the sPDFs that move are
            // the ones selected at the click. An empty selection does nothing.
            List<SPDF> selected = lstsPDFs_NEW.SelectedItems.Cast<SPDF>().ToList();
            if (selected.Count == 0) return;
            // The existing systems are offered as choices, and the first selected sPDF's
            // StressFileID is the starting entry.
            var frm = new FrmSystemSelection(StressSystems(), true, "Re-Assign System",
                $"Select or enter the stress system for {selected.Count} sPDF(s).", selected.First().StressFileID, "") { Owner = this };
            frm.ShowDialog();
            // Cancel or an empty entry leaves every sPDF untouched.
            if (!frm.IsOK || frm.UserInput == "") return;
            await ReAssignSystem(selected, frm.UserInput);
        }

        private async void mnuRenameSystem_Click(object sender, RoutedEventArgs e)
        {
            // With no system selected, the pattern match fails and nothing happens.
            if (!(lstSystems.SelectedItem is SFILE_TBL system)) return;
            var frm = new FrmSystemSelection(StressSystems(), true, "Rename System",
                $"Enter the new name of the stress system [{system.SFILE_NAMEID}].", system.SFILE_NAMEID, "") { Owner = this };
            frm.ShowDialog();
            // Keeping the same name would only flag every sPDF of the system for saving again, so
            // that case returns as well.
            if (!frm.IsOK || frm.UserInput == "" || frm.UserInput == system.SFILE_NAMEID) return;
            // Only NEW sPDFs are renamed. Stressed sPDFs keep the old name, so StressSystems can
            // still list it afterwards.
            await ReAssignSystem(sPDFs_NEW.Where(r => r.StressFileID == system.SFILE_NAMEID).ToList(), frm.UserInput);
        }

        private async void mnuMergeSystem_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstSystems.SelectedItem is SFILE_TBL system)) return;
            // The selected system is removed from the targets. If it is the only system, there is
            // nowhere to merge it, and the handler stops.
            List<string> others = StressSystems().Where(r => r != system.SFILE_NAMEID).ToList();
            if (others.Count == 0) return;
            var frm = new FrmSystemSelection(others, false, "Merge System",
                $"Select the stress system that [{system.SFILE_NAMEID}] is merged into.", "",
                $"Do you want to merge [{system.SFILE_NAMEID}] into the following?") { Owner = this };
            frm.ShowDialog();
            if (!frm.IsOK || frm.UserInput == "") return;
            // A merge is a rename into an existing system. The target's own sPDFs are untouched,
            // and once saved, the source system has no NEW sPDF left.
            await ReAssignSystem(sPDFs_NEW.Where(r => r.StressFileID == system.SFILE_NAMEID).ToList(), frm.UserInput);
        }

        /// <summary>
        /// Reads a line-vs-system table (first sheet: line number in column A, stress system in
        /// column B, one header row) and puts each NEW sPDF of a listed line into its system.
        /// </summary>
        private async void mnuOpenandApplyLinevsSystem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "Excel File (*.xlsx)|*.xlsx" };
            if (dlg.ShowDialog() != true) return;
            // Line numbers match without regard to case. A line that appears on two rows keeps the
            // system of the later row, because the indexer overwrites the earlier entry.
            var lineSystems = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // The workbook is opened with false, read-only, so the table file is never
                // changed.
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(dlg.FileName, false))
                {
                    WorkbookPart workbookPart = document.WorkbookPart;
                    // Only the first sheet in workbook order is read, and First needs the workbook
                    // to have at least one sheet.
                    Sheet sheet = workbookPart.Workbook.Descendants<Sheet>().First();
                    Worksheet worksheet = ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet;
                    // The table counts as empty unless ReturnCellValues succeeds and yields at
                    // least two columns.
                    if (MyExcel.ReturnCellValues(workbookPart, worksheet, out string[,] values) && values.GetLength(1) >= 2)
                    {
                        // Starting at row 1 skips the header row in row 0.
                        for (int i = 1; i < values.GetLength(0); i++)
                        {
                            // Systems are upper-cased, so "b01" and "B01" end up as the same
                            // system. Rows with a blank line number or a blank system are skipped.
                            string line = values[i, 0].Trim(), system = values[i, 1].Trim().ToUpper();
                            if (line != "" && system != "") lineSystems[line] = system;
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                // Only an IOException, for example a file held open by another program, is
                // reported here, and the handler then stops without changing any sPDF.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // An empty result covers three cases: a header-only sheet, blank cells, and a sheet
            // with fewer than two columns.
            if (lineSystems.Count == 0)
            {
                MessageBox.Show("The table holds no line number with a stress system.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            int count = 0;
            // LINE_NO is trimmed, so " L-100 " finds "L-100". sPDFs already in their listed system
            // are left out, so they are neither counted nor flagged again.
            foreach (var gr in sPDFs_NEW.Where(r => lineSystems.ContainsKey(r.LINE_NO.Trim()) && lineSystems[r.LINE_NO.Trim()] != r.StressFileID)
                                        .GroupBy(r => lineSystems[r.LINE_NO.Trim()]).ToList())
            {
                // Example: L1→A and L2→B, with three sPDFs on L1 (one already in A) and one on L2.
                // That gives groups A (2) and B (1), a count of 3, and two ReAssignSystem calls,
                // each of which refreshes the systems list.
                count += gr.Count();
                await ReAssignSystem(gr.ToList(), gr.Key);
            }
            MessageBox.Show($"{count} NEW sPDF(s) have been assigned to their stress systems.\r\nSave them with [Save SPDFs].", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>Writes the stress system into every NEW sPDF waiting for it.</summary>
        private void mnuSavesPDFs_Click(object sender, RoutedEventArgs e)
        {
            var failed = new List<string>();
            // The flagged sPDFs are copied into a list first, so clearing flags inside the loop
            // does not disturb the enumeration.
            foreach (SPDF sPDF in sPDFs_NEW.Where(r => r.IsTobeUpdated).ToList())
            {
                bool isSaved = false;
                // The save reports success through the ref flag. An IOException counts as a
                // failure instead of ending the loop, so the remaining sPDFs are still tried.
                try { sPDF.SavesPDFwithStressSystem(ref isSaved); }
                catch (IOException) { isSaved = false; }
                // A failed sPDF keeps IsTobeUpdated, so the next save tries it again.
                if (isSaved) sPDF.IsTobeUpdated = false;
                else failed.Add(sPDF.Name_sPDF);
            }
            lstsPDFs_NEW.Items.Refresh();
            if (failed.Count > 0)
                MessageBox.Show("Following sPDFs could not be saved.\r\n" + string.Join("\r\n", failed), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region Stress packages
        private void mnuCopyStressPkg_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstSystems.SelectedItem is SFILE_TBL system)) return;
            string path = SelectPackageFolder($"Select a Folder to Save a Selected Package ({system.SFILE_NAMEID}).");
            // null means the folder dialog was cancelled.
            if (path == null) return;
            int n = CopyStressPackage(system.SFILE_NAMEID, path);
            // n counts the files from all three groups: the latest, OLD and NEW copies together.
            OfferExplorer($"Total {n} files of [{system.SFILE_NAMEID}] have been copied to [{path}] including New & Old sPDFs.", path);
        }

        /// <summary>Every listed system into its own folder under the chosen one.</summary>
        private void mnuCopyStressPkgAll_Click(object sender, RoutedEventArgs e)
        {
            List<SFILE_TBL> systems = lstSystems.Items.Cast<SFILE_TBL>().ToList();
            // With no system listed, no folder is asked for.
            if (systems.Count == 0) return;
            string path = SelectPackageFolder("Select a Folder to Save the Packages of All Stress Systems.");
            if (path == null) return;
            // Each system gets a subfolder named after it, and the counts add up. For example, 4
            // files of A and 2 of B report 6.
            int n = systems.Sum(s => CopyStressPackage(s.SFILE_NAMEID, Path.Combine(path, s.SFILE_NAMEID)));
            OfferExplorer($"Total {n} files of {systems.Count} stress systems have been copied to [{path}] including New & Old sPDFs.", path);
        }

        private string SelectPackageFolder(string title)
        {
            string path = "";
            // The dialog opens at the folder stored under FOLDER_PKG, passed through
            // ReturnDefaultFolderifNotExists. The setting is saved only when the user picks a
            // folder, so a cancel keeps the old one.
            frmSPDFViewer.ConfigRead("FOLDER_PKG", ref path);
            var dlg = new CommonOpenFileDialog { Title = title, IsFolderPicker = true, InitialDirectory = path.ReturnDefaultFolderifNotExists() };
            if (dlg.ShowDialog() != CommonFileDialogResult.Ok) return null;
            frmSPDFViewer.ConfigSave("FOLDER_PKG", dlg.FileName);
            return dlg.FileName;
        }

        /// <summary>
        /// The stress package of one system: its latest stressed sPDFs into the folder, its old
        /// ones into OLD and its NEW ones into NEW. Returns the number of files copied.
        /// </summary>
        private int CopyStressPackage(string system, string path)
        {
            int n = 0;
            // copy is a local function that adds to the n of the enclosing call, so the three
            // calls below add up into one count for this system.
            void copy(IEnumerable<SPDF> sPDFs, string folder)
            {
                // The folder is created even when nothing is copied into it, so every package has
                // OLD and NEW subfolders.
                Directory.CreateDirectory(folder);
                // sPDFs whose file is missing are skipped without notice and are not counted.
                foreach (SPDF sp in sPDFs.Where(r => File.Exists(r.Path_sPDF)))
                {
                    // true overwrites a file of the same name, so copying a package twice into one
                    // folder replaces the files instead of failing.
                    File.Copy(sp.Path_sPDF, Path.Combine(folder, sp.Name_sPDF), true);
                    n++;
                }
            }
            // Top level: the latest stressed sPDFs. OLD: the viewer's full list with !IsLatest.
            // NEW: this manager's NEW sPDFs, all filtered to the system.
            copy(sPDFs_STRESSED.Where(r => r.StressFileID == system && r.IsLatest), path);
            copy(frmSPDFViewer.sPDFs.Where(r => r.StressFileID == system && !r.IsLatest), Path.Combine(path, "OLD"));
            copy(sPDFs_NEW.Where(r => r.StressFileID == system), Path.Combine(path, "NEW"));
            return n;
        }

        private static void OfferExplorer(string message, string path)
        {
            // OK opens the folder. The path is quoted, so a folder name with spaces reaches
            // explorer.exe as one argument.
            if (MessageBox.Show(message + "\r\nDo you want to open File Explore to see them?", "Information",
                MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                System.Diagnostics.Process.Start("explorer.exe", "\"" + path + "\"");
        }
        #endregion

        #region Comparison list
        /// <summary>
        /// Marks the selected comparison point with a blinking pointer (TimerforNodePointer), and
        /// zooms to it when auto zoom is on.
        /// </summary>
        private void lstComparison_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old pointer is stopped and removed from both viewports before a new one is made,
            // so at most one pointer exists. Leaving the field null also tells chkAutoZoom_Click
            // that there is nothing to zoom to.
            timerforNodePointer.Stop();
            MainViewPort.Children.Remove(meshNodePointer3D);
            SortViewPort.Children.Remove(meshNodePointer3D);
            meshNodePointer3D = null;
            // With no selection, or a point without coordinates, no pointer is shown.
            if (!(lstComparison.SelectedItem is CNG_POINT_TBL point) || point.CNG_CII_COOR_TBL == null) return;

            CII_COOR_TBL coor = point.CNG_CII_COOR_TBL;
            // The result is 24 in the inch unit, or 24 × 25.4 = 609.6 in the other, so the pointer
            // has the same length in either unit.
            double textPoint = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 24 : 24 * 25.4;
            // Point2 is the point itself and Point1 lies textPoint above it in Y. Both are scaled
            // with Multiply(EL_PRITERO.GPS), so they match the plotted model.
            meshNodePointer3D = new MeshNodePointer3D
            {
                Point1 = new Point3D(coor.COOR_X9, coor.COOR_Y9 + textPoint, coor.COOR_Z9).Multiply(EL_PRITERO.GPS),
                Point2 = new Point3D(coor.COOR_X9, coor.COOR_Y9, coor.COOR_Z9).Multiply(EL_PRITERO.GPS),
                Fill = Brushes.Orange
            };
            SortViewPort.Children.Add(meshNodePointer3D);
            // The timer restarts only after a new pointer exists, because the early return above
            // leaves it stopped.
            timerforNodePointer.Start();
            // The zoom handler is called directly. Its sender and event arguments are not read, so
            // null is passed for both.
            chkAutoZoom_Click(null, null);
        }

        /// <summary>Zooms to the marked comparison point while auto zoom is on.</summary>
        private void chkAutoZoom_Click(object sender, RoutedEventArgs e)
        {
            if (!chkAutoZoom.IsChecked.GetValueOrDefault() || meshNodePointer3D == null) return;
            // A box of 1500 mm (in the plot unit) around the marked point.
            double ss = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1500.0 / 25.4 : 1500.0) * EL_PRITERO.GPS;
            // The zoom centres on Point2, the scaled point, not on the pointer's upper end.
            Point3D p = meshNodePointer3D.Point2;
            // In the inch unit, before GPS scaling, ss is 1500/25.4 ≈ 59.06. The box runs from
            // p−ss to p+ss on each axis. The 500 is the animation time in milliseconds that
            // HelixViewport3D.ZoomExtents takes.
            MainViewPort.ZoomExtents(new Rect3D(p.X - ss, p.Y - ss, p.Z - ss, 2 * ss, 2 * ss, 2 * ss), 500);
        }

        private void lstComparison_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The list has no menu items of its own; nothing opens without a selected point.
            if (lstComparison.SelectedItem == null) e.Handled = true;
        }
        #endregion
    }
}
