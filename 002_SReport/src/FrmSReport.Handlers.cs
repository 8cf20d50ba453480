/*
 * Handlers of the S-Report main window that keep the C2 stress model, the sPDF list and the plot
 * window in step. They share the window's fields: sReport with its element, node and load tables,
 * the sPDFs list, config_SReport, and the optional frmSReportPlotView, whose sPDF list gets the
 * same ItemsSource as this one. An edit to an sPDF sets IsTobeUpdated or IssPDFChanged and is
 * followed by refreshing both lists. Each element links to an sPDF through EL_REF_FID, and the
 * Update_ methods copy line data from that link onto elements and loads. Saving and C2 ISO runs
 * stop the sPDF folder watcher and start it again on the first sPDF's folder.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace S_Report
{
    /// <summary>
    /// Handlers of the main window's menus, lists and context menus (the plot view hands its own
    /// menu items on to these).
    /// </summary>
    public partial class FrmSReport : Window
    {
        #region Menus
        /// <summary>
        /// The plot window is made once and reused. sReport is handed over again on each show, so a
        /// report loaded after the window was made reaches it, and ShowPlot runs before Show so the
        /// window opens on the current model.
        /// </summary>
        private void MnuShowPlot_Click(object sender, RoutedEventArgs e)
        {
            if (frmSReportPlotView == null)
            {
                frmSReportPlotView = new FrmSReportPlotView(sPDFs, this)
                {
                    sReport = sReport,
                    LstEL = lstEL,
                    StrSteels = StrSteels
                };
            }
            frmSReportPlotView.sReport = sReport;
            frmSReportPlotView.ShowPlot();
            if (sPDFs.Count > 0) ShowsPDFListforPlotWindow();
            frmSReportPlotView.Show();
            frmSReportPlotView.Activate();
        }

        public void MnuOptions_Click(object sender, RoutedEventArgs e)
        {
            FrmOptions frmOptions = new FrmOptions(config_SReport, prjSpecDB_SReport, SGenUserDB, License_SReport, SReport.ThisVer) { Owner = this };
            frmOptions.ShowDialog();

            // The Project Spec DB is reopened only when its setting changed and it is switched on.
            // The report settings and the title are applied again whatever the dialog changed.
            if (frmOptions.IsPrjSpecDBChanged && config_SReport.ISPRJSPECDB.ToBool())
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
            sReport.NorthDir = NorthDir;
            AssingConfigs(sReport, config_SReport);
            UpdateTitle();

            // Load settings shape the support-load table: it is made again for a loaded report.
            if (frmOptions.IsConfigforLoadChanged && sReport.LOADS_TBLs.Count > 0 && mnuShowReport.IsEnabled)
                MnuShowReport_Click(null, null);
            // A new displacement limit needs a redraw only when the plot window exists and is
            // visible.
            if (frmOptions.IsDisplacementLimitChanged && frmSReportPlotView != null && frmSReportPlotView.IsVisible)
                frmSReportPlotView.ShowPlot();
        }
        /// <summary>
        /// Writes the support-load table as shown (MAX and case rows) to an Excel file in the
        /// report's 20-column layout.
        /// </summary>
        private void MnuExportLoadTable_Click(object sender, RoutedEventArgs e)
        {
            // Takes every item the grid holds, MAX and case rows alike, in its current display
            // order, so a sorted grid exports sorted.
            var rows = grdLoads.Items.OfType<object>().ToList();
            if (rows.Count == 0)
            {
                MessageBox.Show("No load table to export.\r\nPlease show the report first.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Excel Files (*.xlsx)|*.xlsx",
                FileName = sReport.JOBNAME + "_Support Loads.xlsx",
                InitialDirectory = config_SReport.DFOLDER_OUT.ReturnDefaultFolderifNotExists()
            };
            // ShowDialog returns a nullable bool; only true, a confirmed save, goes on.
            if (dlg.ShowDialog() != true) return;
            // A file held open by another program would make the write fail, so the user is asked
            // to close it first.
            if (MyFunctions.IsFileExistsAndInUsebyOther(dlg.FileName))
            {
                MessageBox.Show("Please close the file, [" + dlg.FileName + "] and try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Header text and the row member each column shows, in the export's column order.
            string[,] columns = {
                { "NO.", "SORT" }, { "East Coord.", "C_EAST_SHOW" }, { "North Coord.", "C_NORTH_SHOW" }, { "Elevation", "C_EL_SHOW" },
                { "S. File", "CALCNAME" }, { "Node", "NODE" }, { "Line No", "LINENO" }, { "NPS", "NPS" }, { "Supp Type", "TYPE" }, { "Load Cases", "CASE" },
                { "F_vertical", "FY" }, { "F_north", "FN" }, { "F_east", "FE" }, { "Dis_north", "DN" }, { "Dis_east", "DE" },
                { "F_axial", "FA" }, { "F_lateral", "FL" }, { "Dis_axial", "DA" }, { "Dis_lateral", "DL" }, { "Remarks", "REMARK" } };
            // Row 0 of strdata holds the headers, so grid row r lands in row r + 1; three grid
            // rows give a 4 × 20 array.
            int nCol = columns.GetLength(0);
            string[,] strdata = new string[rows.Count + 1, nCol];
            for (int c = 0; c < nCol; c++) strdata[0, c] = columns[c, 0];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < nCol; c++)
                {
                    // Each cell is read by member name through reflection, property first and
                    // public field second. A name that is neither gives null and an empty cell.
                    var prop = rows[r].GetType().GetProperty(columns[c, 1]);
                    object value = prop != null ? prop.GetValue(rows[r]) : rows[r].GetType().GetField(columns[c, 1])?.GetValue(rows[r]);
                    // As the grid shows them: Trinity's north (and, with north along -X, east) loads and displacements with the sign turned.
                    if (value is double d && IsSignTurnedforTrinity(columns[c, 1])) value = -d;
                    // Values use plain ToString, so doubles keep full precision and the current
                    // culture's decimal separator.
                    strdata[r + 1, c] = value?.ToString() ?? "";
                }
            }

            // The folder becomes the next default, and the open prompt appears, only when the
            // export reports success.
            if (sReport.ExportExcelFile(dlg.FileName, "Support Loads", strdata, null))
            {
                config_SReport.DFOLDER_OUT = Path.GetDirectoryName(dlg.FileName);
                lblStatus.Content = "Load table exported to " + dlg.FileName;
                if (MessageBox.Show("Load table has been exported.\r\nDo you want to open it?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
            }
        }
        /// <summary>
        /// Shifts the whole stress model to the coordinates of a chosen node.
        /// </summary>
        private void MnuCoordiatesShift_Click(object sender, RoutedEventArgs e)
        {
            // Without a report or its elements there is nothing to shift.
            if (sReport == null || sReport.CII_EL_TBLs.Count == 0) return;
            FrmCoordShift frmCoordShift = new FrmCoordShift(sReport, sPDFs) { Owner = this };
            frmCoordShift.ShowDialog();
            // The plot follows the shift only when the dialog reports a change and the plot window
            // exists.
            if (frmCoordShift.IsDataChanged && frmSReportPlotView != null)
                frmSReportPlotView.FollowUpforShiftedCoordinates(null);
        }
        /// <summary>
        /// Drops the element-to-sPDF matches and makes them again per 3D ISO (coordinates).
        /// </summary>
        private void MnuResetsPDFMatchingwithSReport_Click(object sender, RoutedEventArgs e)
        {
            if (sPDFs.Count == 0) return;
            string msg = "Do you want to reset the matches of sPDFs with C2 elements per 3D ISO?";
            // Only OK goes on; any other answer leaves the matches as they are.
            if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            UpdateSReportFILE_ID(false, true);
            IssPDFChanged = true;
            // Redrawn so the plot shows the new matches.
            if (frmSReportPlotView != null) frmSReportPlotView.ShowPlot();
        }
        #endregion

        #region Lists
        /// <summary>
        /// Orders the sPDF lists by the lowest C2 node of each sPDF, or by name.
        /// </summary>
        public void chkSortperNode_Click(object sender, RoutedEventArgs e)
        {
            // The selection is saved before the source is replaced, because a new ItemsSource
            // drops it, and set again afterwards.
            SPDF selected = lstsPDFs.SelectedItem as SPDF;
            // Sorting by MinNodeNo breaks ties by name, so sPDFs that start at the same node keep
            // a fixed order.
            IEnumerable<SPDF> ordered = chkSortperNode.IsChecked == true
                ? sPDFs.OrderBy(r => r.MinNodeNo).ThenBy(r => r.Name_sPDF)
                : sPDFs.OrderBy(r => r.Name_sPDF);
            // ordered is a deferred LINQ query over sPDFs, run when the list enumerates it.
            lstsPDFs.ItemsSource = ordered;
            lstsPDFs.SelectedItem = selected;
            if (frmSReportPlotView != null)
            {
                // The check box is written only when it differs. The plot list is given the same
                // source object, so both lists show one order.
                if (frmSReportPlotView.chkSortperNode.IsChecked != chkSortperNode.IsChecked) frmSReportPlotView.chkSortperNode.IsChecked = chkSortperNode.IsChecked;
                frmSReportPlotView.lstsPDFs.ItemsSource = lstsPDFs.ItemsSource;
                frmSReportPlotView.lstsPDFs.SelectedItem = selected;
            }
        }

        /// <summary>
        /// Shows the sPDF picked in the list: its line numbers, its first page, its change flags, and
        /// the same pick in the plot view.
        /// </summary>
        public void LstsPDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SPDF sPDF = lstsPDFs.SelectedItem as SPDF;
            PresPDF = sPDF;
            // With nothing picked, the line text and preview are cleared and the change check
            // boxes and update button are disabled. The plot view's pick is left alone.
            if (sPDF == null)
            {
                txtsPDF_FULL_LINE_NO.Text = "";
                imgPDF.Source = null;
                chkLayoutChanged.IsEnabled = false;
                chkSupportChanged.IsEnabled = false;
                cmdUpdateDesignData.IsEnabled = false;
                return;
            }

            // GetFullLineNos gets the area and pipe-spec options. Its result is split on commas
            // and deduplicated, so "A,B,A" shows as "A,B".
            txtsPDF_FULL_LINE_NO.Text = string.Join(",", SPDF.GetFullLineNos(sPDF.LINE_NO, sPDF.LINE_AREA, sPDF.LINE_CLASS, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool()).Split(',').Distinct());
            txtsPDF_FULL_LINE_NO.ToolTip = sPDF.Name_sPDF2;
            SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, false, false, true);
            chkLayoutChanged.IsChecked = sPDF.IsLayoutChanged;
            chkSupportChanged.IsChecked = sPDF.IsSupportChanged;
            chkLayoutChanged.IsEnabled = true;
            chkSupportChanged.IsEnabled = true;

            // The plot list is set only when it shows another sPDF, so no needless selection
            // change is raised there.
            if (frmSReportPlotView != null && frmSReportPlotView.lstsPDFs.SelectedItem != sPDF)
                frmSReportPlotView.lstsPDFs.SelectedItem = sPDF;
        }

        /// <summary>
        /// The element list is laid out again each time its tab is shown: the wait cursor that the
        /// tab change set ends here.
        /// </summary>
        private void LstEL_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Marks the elements picked in the element list in the plot and shows their data there.
        /// </summary>
        public void LstEL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cursor is cleared first, so a wait cursor never stays, even when no report is
            // loaded.
            Mouse.OverrideCursor = null;
            if (sReport == null) return;
            var picked = lstEL.SelectedItems.OfType<EL_PRITERO>().ToList();
            // Every element of the 3D model is visited, and IsSelected is written only when it
            // differs from the list pick.
            foreach (EL_PRITERO el in sReport.EL_3DMs)
            {
                bool isPicked = picked.Contains(el);
                if (el.IsSelected != isPicked) el.IsSelected = isPicked;
            }
            if (picked.Count > 0) lstEL.ScrollIntoView(picked.Last());

            // The plot window's four data panels are filled again from the new IsSelected flags.
            if (frmSReportPlotView == null) return;
            frmSReportPlotView.Show_Elements_Data();
            frmSReportPlotView.Show_Loads_Data();
            frmSReportPlotView.Show_Displ_Data();
            frmSReportPlotView.Show_Coordinates_Data();
        }

        private void grdLoads_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Row containers exist only from ContainersGenerated on, so earlier status changes are
            // ignored.
            if (grdLoads.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) return;
            // Rows of the MAX case stand out in gray; a reused row container is set back to white.
            foreach (var item in grdLoads.Items)
            {
                DataGridRow row = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);
                // Rows scrolled out of view by virtualisation have no container and are skipped.
                if (row == null) continue;
                row.Background = (item as LOADS_TBL)?.CASE == "MAX" ? Brushes.LightGray : Brushes.White;
            }
            // Clears the wait cursor once the rows are coloured.
            Mouse.OverrideCursor = null;
        }

        public void ChkLayoutChanged_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            // IsChecked is a nullable bool; only true sets the flag, so an indeterminate box
            // clears it.
            sPDF.IsLayoutChanged = chkLayoutChanged.IsChecked == true;
            IssPDFChanged = true;
            // Both lists are refreshed so the sPDF entry is drawn again with its new flag.
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }

        public void ChkSupportChanged_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            sPDF.IsSupportChanged = chkSupportChanged.IsChecked == true;
            IssPDFChanged = true;
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }
        #endregion

        #region Elements to sPDFs
        /// <summary>
        /// Turns the elements picked in the element list into reference elements (no sPDF).
        /// </summary>
        public void cmforlstEL_ConvertToReference_Click(object sender, RoutedEventArgs e)
        {
            // Ids of the picked list entries; with nothing picked, nothing changes.
            var eL_IDs = lstEL.SelectedItems.OfType<EL_PRITERO>().Select(r => r.EL_ID).ToList();
            if (eL_IDs.Count == 0) return;
            // Each sPDF that owns one of these elements is flagged for saving here, before the
            // ownership is cleared below; after that, no owner could be found.
            foreach (var s in sPDFs.Where(r => sReport.CII_EL_TBLs.Any(x => eL_IDs.Contains(x.EL_ID) && x.EL_REF_FID == r.FILE_ID)))
                s.IsTobeUpdated = true;
            Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_REFsPDF(eL_IDs);

            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.lstsPDFs.Items.Refresh();
                frmSReportPlotView.ShowPlot();
            }
            // Bound again after the plot has made the elements anew.
            lstEL.ItemsSource = null;
            lstEL.ItemsSource = sReport.EL_3DMs;
            MessageBox.Show(string.Format("{0} elements have been converted to reference.", eL_IDs.Count), "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Elements given to no sPDF: no file, no line data, and the loads at the nodes only they
        /// use lose their line data too.
        /// </summary>
        public void Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_REFsPDF(List<int> eL_IDs)
        {
            // Nodes still used by elements outside the picked set. A node shared with such an
            // element keeps its coordinate file id and its load line data.
            var nodesKept = sReport.CII_EL_TBLs.Where(r => !eL_IDs.Contains(r.EL_ID)).SelectMany(r => new[] { r.EL_FROM, r.EL_TO }).ToList();
            var nodesRef = new List<int>();
            foreach (var el in sReport.CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)))
            {
                el.EL_REF_FID = -1;
                el.EL_REF_LINENO = "_";
                el.EL_REF_AREA = "_";
                el.EL_REF_PIPESPEC = "_";
                // For example, with picked element 10-20 beside kept element 20-30, node 10
                // becomes a reference node and node 20 does not.
                if (!nodesKept.Contains(el.EL_FROM)) nodesRef.Add(el.EL_FROM);
                if (!nodesKept.Contains(el.EL_TO)) nodesRef.Add(el.EL_TO);
            }
            foreach (var coor in sReport.CII_COOR_TBLs.Where(r => nodesRef.Contains(r.COOR_NODE)))
                coor.COOR_FID = -1;
            // Load rows at reference nodes take the same "_" marker as the elements for line,
            // area, spec and ISO name.
            foreach (var load in sReport.LOADS_TBLs.Where(r => nodesRef.Contains(r.NODE)))
            {
                load.LINEAREA = "_";
                load.LINENO = "_";
                load.LINEPIPESPEC = "_";
                load.ISONAME = "_";
            }
            grdLoads.Items.Refresh();
        }

        /// <summary>
        /// The elements of each given sPDF take its line number, area and pipe spec, and so do the
        /// loads at their nodes (with the sPDF's name as ISO name).
        /// </summary>
        public void Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_sPDF(List<int> fILE_IDs)
        {
            // For each listed sPDF, only elements already pointing to it by EL_REF_FID are
            // touched. No match changes here; only the line data is copied along the existing
            // links.
            foreach (SPDF s in sPDFs.Where(r => fILE_IDs.Contains(r.FILE_ID)))
            {
                var els = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == s.FILE_ID).ToList();
                foreach (var el in els)
                {
                    el.EL_REF_LINENO = s.LINE_NO;
                    el.EL_REF_AREA = s.LINE_AREA;
                    el.EL_REF_PIPESPEC = s.LINE_CLASS;
                }
                // At a node shared by two listed sPDFs, the loads end with the data of whichever
                // sPDF comes later in sPDFs.
                var nodes = els.SelectMany(r => new[] { r.EL_FROM, r.EL_TO }).Distinct().ToList();
                foreach (var load in sReport.LOADS_TBLs.Where(r => nodes.Contains(r.NODE)))
                {
                    load.LINENO = s.LINE_NO;
                    load.LINEAREA = s.LINE_AREA;
                    load.LINEPIPESPEC = s.LINE_CLASS;
                    load.ISONAME = s.Name_sPDF2;
                }
            }
            // Both lists are refreshed because elements and loads both changed.
            lstEL.Items.Refresh();
            grdLoads.Items.Refresh();
        }

        /// <summary>
        /// An sPDF without a line number takes the one most of the given elements carry.
        /// </summary>
        public void AssignLineNumbersfromElementTosPDF(List<EL_PRITERO> els, SPDF sPDF)
        {
            // Elements without a real line number (empty, "_" or "N/A") are left out. The rest are
            // grouped on area, number and spec, and the largest group wins, with the first group
            // met in els order winning a tie. For example, three elements on one line and two on
            // another give the first line.
            var line = els.Select(r => r.EL_TBL)
                .Where(r => !string.IsNullOrEmpty(r.EL_REF_LINENO) && r.EL_REF_LINENO != "_" && r.EL_REF_LINENO != "N/A")
                .GroupBy(r => new { r.EL_REF_AREA, r.EL_REF_LINENO, r.EL_REF_PIPESPEC })
                .OrderByDescending(gr => gr.Count())
                .Select(gr => gr.Key)
                .FirstOrDefault();
            // With no usable element, the sPDF is left unchanged and unflagged.
            if (line == null) return;
            // The winning group becomes LINE_NO5, built from area, number and spec with "N/A" as
            // the last argument, and the sPDF is marked for saving.
            sPDF.LINE_NO5 = SPDF.GetLINENO5(line.EL_REF_AREA, line.EL_REF_LINENO, line.EL_REF_PIPESPEC, "N/A");
            sPDF.IsTobeUpdated = true;
        }
        #endregion

        #region sPDF context menu
        private Progress<ProgressReportModel> NewSaveProgress()
        {
            // Progress runs its callback on the thread that created it, here the UI thread, so the
            // bar can be set directly.
            return new Progress<ProgressReportModel>(r => { pbProgress.Value = r.PercentageComplete; });
        }

        /// <summary>
        /// Saves the C2 data into every sPDF of the list.
        /// </summary>
        public async void CmdSPDFSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty list ends here, before the watcher restart, which needs a first sPDF for
            // its folder.
            if (sPDFs.Count == 0) return;
            cmdSPDFSave.IsEnabled = false;
            lblStatus.Content = "Saving sPDFs...";
            // S-Report's own writes are not changes made outside: the sPDF watcher rests meanwhile.
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            try
            {
                // Only file ids of 0 or more are saved.
                await SavesPDFsAsync(sPDFs.Where(r => r.FILE_ID >= 0).Select(r => r.FILE_ID).ToList(), NewSaveProgress());
                lblStatus.Content = "sPDFs have been saved.";
            }
            finally
            {
                // The button and watcher come back even when saving throws; the exception still
                // leaves the handler afterwards.
                cmdSPDFSave.IsEnabled = true;
                Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));
            }
            // The lists are refreshed only after a save that did not throw.
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }

        /// <summary>
        /// Saves the given sPDFs, those open in another program excepted.
        /// </summary>
        public async Task SaveBatchsPDFsAsync(List<SPDF> batch, bool isShowProgress)
        {
            // sPDFs whose file is open in another program are not passed to the save. When none
            // remain, the watcher is not touched at all.
            var ids = batch.Where(r => !MyFunctions.IsFileExistsAndInUsebyOther(r.Path_sPDF)).Select(r => r.FILE_ID).ToList();
            if (ids.Count == 0) return;
            // Without progress display, a Progress with no handler is passed, so its reports go
            // nowhere.
            IProgress<ProgressReportModel> progress = isShowProgress ? NewSaveProgress() : new Progress<ProgressReportModel>();
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            await SavesPDFsAsyncforSReport(ids, progress);
            // The watcher is started on the first sPDF's folder, whichever sPDFs were saved.
            Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));
        }

        public async void CmforlstsPDFs_Save_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            await SaveBatchsPDFsAsync(new List<SPDF>() { sPDF }, true);
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }

        /// <summary>
        /// Takes the picked sPDF off the list; its elements become reference elements.
        /// </summary>
        public void CmforlstsPDFs_RemovefromList_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            // Only an sPDF with unsaved changes needs confirming; others are removed at once.
            if (sPDF.IsTobeUpdated)
            {
                string msg = "[" + sPDF.Name_sPDF2 + "] has changes which are not saved.\r\nDo you want to remove it from the list?";
                if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            }
            // Ownership is cleared through the reference routine before the sPDF leaves the list.
            // Its elements and loads then get the "_" markers, and its coordinates get file id -1.
            Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_REFsPDF(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_ID).ToList());
            sPDFs.Remove(sPDF);
            // REF_FILES_TBLs is pruned too, so FILE_ID lookups such as the disconnection message
            // no longer find it.
            sReport.REF_FILES_TBLs.RemoveAll(r => r.FILE_ID == sPDF.FILE_ID);

            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            // Rebuilds this list, and the plot's, from the shortened sPDFs in the current sort.
            chkSortperNode_Click(null, null);
            if (frmSReportPlotView != null)
            {
                SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF, sPDFs);
                SPDF.UpdateComboBoxforsPDFs(frmSReportPlotView.cmbsPDF2, sPDFs);
                frmSReportPlotView.ShowPlot();
            }
            // After the last sPDF goes, the sPDF-related state is reset.
            if (sPDFs.Count == 0) ResetsPDFValues();
        }

        /// <summary>
        /// Opens the picked sPDF in the PDF editor; the sPDF folder watcher notices its saving.
        /// </summary>
        public void CmforlstsPDFs_EditsPDF_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            OpenInEditor(new List<string>() { sPDF.Path_sPDF });
        }

        public void CmforlstsPDFs_EditsPDFAll_Click(object sender, RoutedEventArgs e)
        {
            OpenInEditor(sPDFs.OrderBy(r => r.Name_sPDF).Select(r => r.Path_sPDF).ToList());
        }

        /// <summary>
        /// Opens the C2 ISO source kept in the picked sPDF for editing: it is written as a DXF to
        /// the working folder and opened there.
        /// </summary>
        public void CmforlstsPDFs_EditC2ISO_Click(object sender, RoutedEventArgs e)
        {
            if (!(lstsPDFs.SelectedItem is SPDF sPDF)) return;
            // An empty working folder leaves nowhere to write the DXF, so it is reported like a
            // missing source.
            if (string.IsNullOrEmpty(sPDF.C2ISOSource) || SReport.DFolder_Config == "")
            {
                MessageBox.Show("[" + sPDF.Name_sPDF2 + "] has no C2 ISO source.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The file is named after Name_sPDF2, so editing the same sPDF again overwrites the
            // same file. Stored text \(A\) is written as (A), split into lines at CRLF.
            string path = Path.Combine(SReport.DFolder_Config, sPDF.Name_sPDF2 + ".dxf");
            if (MyFunctions.IsFileExistsAndInUsebyOther(path))
            {
                MessageBox.Show("Please close the file, [" + path + "] and try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The stored DXF text has its parentheses escaped; it is written back as ISO-8859-1, as
            // the sPDF viewer writes it.
            File.WriteAllLines(path, sPDF.C2ISOSource.Replace(@"\(", "(").Replace(@"\)", ")").Split(new[] { "\r\n" }, StringSplitOptions.None),
                System.Text.Encoding.GetEncoding("iso-8859-1"));
            OpenInEditor(new List<string>() { path });
        }

        /// <summary>
        /// Takes the C2 ISO off the picked sPDF; the change is written when the sPDF is saved.
        /// </summary>
        public void CmforlstsPDFs_RemoveC2ISO_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when the sPDF has the C2 ISO flag or source text.
            if (!(lstsPDFs.SelectedItem is SPDF sPDF) || !(sPDF.IsC2ISO || sPDF.C2ISOSource != "")) return;
            string msg = "Do you want to remove the C2 ISO from [" + sPDF.Name_sPDF2 + "]?";
            if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            sPDF.IsC2ISO = false;
            sPDF.C2ISOSource = "";
            sPDF.IsTobeUpdated = true;
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }

        private void OpenInEditor(List<string> paths)
        {
            // Missing files are named in one warning, and the others are still opened, each with
            // the program the shell links to its type.
            var missing = paths.Where(p => !File.Exists(p)).ToList();
            if (missing.Count > 0)
            {
                MessageBox.Show("Following file(s) could not be found.\r\n" + string.Join("\r\n", missing), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            foreach (string path in paths.Except(missing))
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
        }
        #endregion

        #region Smart ISO and C2 ISO
        public void cmforlstsPDFs_CreateSmartISO_Click(object sender, RoutedEventArgs e)
        {
            // Preselects the picked sPDF, if any; this list object is what the check below
            // compares by reference.
            List<int> preselected = lstsPDFs.SelectedItem is SPDF sel ? new List<int>() { sel.FILE_ID } : new List<int>();
            FrmSelectsPDFs frmSelectsPDFs = new FrmSelectsPDFs(sPDFs, preselected, OptionsforsPDFSelection.ForSmartISOs, false) { Owner = this };
            frmSelectsPDFs.ShowDialog();
            // OK gives a new list, Cancel null; closed with X the dialog keeps the pre-selection.
            if (frmSelectsPDFs.WsPDFIDs == null || frmSelectsPDFs.WsPDFIDs == preselected || frmSelectsPDFs.WsPDFIDs.Count == 0) return;
            ShowSmartISOs(frmSelectsPDFs.WsPDFIDs);
        }

        /// <summary>
        /// Smart ISOs for the sPDFs of the elements picked in the plot.
        /// </summary>
        public void mnuCreateSmartISOBatchperSelected_Click(object sender, RoutedEventArgs e)
        {
            // File ids of the picked elements, with negative ids and duplicates left out.
            var ids = sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TBL.EL_REF_FID).Where(id => id >= 0).Distinct().ToList();
            if (ids.Count == 0)
            {
                MessageBox.Show("Please select elements of sPDF(s) first.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ShowSmartISOs(ids);
        }

        /// <summary>
        /// Opens the Smart ISO window for the given sPDFs; the Options resolution is in dpi, the
        /// window takes it as a factor of the screen's 96 dpi.
        /// </summary>
        private void ShowSmartISOs(List<int> fILE_IDs)
        {
            // Only selected sPDFs matched with the report go to the window, sorted by name; with
            // none, nothing opens.
            var wsPDFs = sPDFs.Where(r => fILE_IDs.Contains(r.FILE_ID) && r.IsMatchwithSReport).OrderBy(r => r.Name_sPDF).ToList();
            if (wsPDFs.Count == 0) return;
            // A blank stressed-by option falls back to the Windows user name, in its own case; the
            // C2 ISO run upper-cases it instead.
            string stressedBy = config_SReport.STRESSEDBY != "" ? config_SReport.STRESSEDBY : System.Windows.Forms.SystemInformation.UserName;
            // For example, a resolution of 300 dpi gives the window a factor of 3.125.
            FrmSmartISO frmSmartISO = new FrmSmartISO(sPDFs, wsPDFs, sReport, StrSteels,
                config_SReport.CHKAREAUSED.ToBool(), config_SReport.chkMarkUpforNorth.ToBool(),
                (float)config_SReport.NORTHMARK_SIZE.ToDouble(), (float)(config_SReport.SMART_ISO_RESOLUTION.ToDouble() / 96),
                config_SReport.chkSISORefOnly.ToBool(), stressedBy)
            {
                // The logo and signature load only when their files exist; otherwise null is
                // passed.
                Owner = this,
                BitmapLogo = File.Exists(config_SReport.PATH_LOGO) ? new System.Windows.Media.Imaging.BitmapImage(new Uri(config_SReport.PATH_LOGO)) : null,
                BitmapSign = File.Exists(config_SReport.PATH_SIGN) ? new System.Windows.Media.Imaging.BitmapImage(new Uri(config_SReport.PATH_SIGN)) : null
            };
            frmSmartISO.ShowDialog();
            lstsPDFs.Items.Refresh();
            if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
        }

        /// <summary>
        /// Picks the sPDFs and runs the C2 ISO creation for them.
        /// </summary>
        public void cmforlstsPDFs_CreateC2ISO_Click(object sender, RoutedEventArgs e)
        {
            List<int> preselected = lstsPDFs.SelectedItem is SPDF sel ? new List<int>() { sel.FILE_ID } : new List<int>();
            FrmSelectsPDFs frmSelectsPDFs = new FrmSelectsPDFs(sPDFs, preselected, OptionsforsPDFSelection.ForC2ISOs, true) { Owner = this };
            frmSelectsPDFs.ShowDialog();
            // OK gives a new list, Cancel null; closed with X the dialog keeps the pre-selection.
            if (frmSelectsPDFs.WsPDFIDs == null || frmSelectsPDFs.WsPDFIDs == preselected || frmSelectsPDFs.WsPDFIDs.Count == 0) return;
            // IsControlledISOBreak is read from the dialog class as a static, not from this
            // instance.
            CreateC2ISOs(frmSelectsPDFs.WsPDFIDs, FrmSelectsPDFs.IsControlledISOBreak);
        }

        /// <summary>
        /// Checks the licence, folders, model and sPDFs, hands the report settings on and opens the
        /// C2 ISO window for the given sPDFs; the folder watchers start again 5 s after it closes.
        /// </summary>
        private async void CreateC2ISOs(List<int> sPDFIDs, bool isControlled_C2ISOBreak)
        {
            // Licence item 2 is required; without it the run ends before anything changes.
            if (!License_SReport.Licensed_Items.Contains(2))
            {
                MessageBox.Show("Sorry, selected license file doesn't include C2 ISO creation.", "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // A missing item 4 with loads or displacements switched on only warns, and the run
            // goes on.
            if (!License_SReport.Licensed_Items.Contains(4) && (config_SReport.ISC2ISO_SHOWLOADS.ToBool() || config_SReport.ISC2ISO_SHOWDISPLACEMENTS.ToBool()))
            {
                string msg = "Sorry, selected license file doesn't include C2 Output related feasures.";
                msg += "\r\nLoads or displacements cannot be shown on C2 ISOs.";
                msg += "\r\nOptions are disabled accordingly.";
                MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            if (!Directory.Exists(config_SReport.DFOLDER_DWG))
            {
                string msg = "Directory for C2 ISO Creation, [" + config_SReport.DFOLDER_DWG + "] doesn't exist.";
                msg += "\r\nPlease double check.";
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Options open so the folder can be set, but the run still ends and has to be
                // started again.
                MnuOptions_Click(null, null);
                return;
            }
            // Going on changes the report itself: underground supports are removed, and the load
            // table and plot are rebuilt first.
            if (sReport.IsIncludeUndergroundSupports)
            {
                if (MessageBox.Show("Undergroud supports are to be removed to proceed\r\nDo you want to continue?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
                sReport.ProcessOfUngroundFileforC2SmartISOs();
                MnuShowReport_Click(null, null);
                if (frmSReportPlotView != null) frmSReportPlotView.ShowPlot();
            }

            sReport.IsControlled_C2ISOBreak = isControlled_C2ISOBreak;
            DirectoryInfo dwgFolder = new DirectoryInfo(config_SReport.DFOLDER_DWG);
            // Set before the connection check, which is given this value.
            sReport.IsInclude_NSNPS = config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool();

            // A disconnected sPDF stops the run only when it is one of the selected ones.
            if (!SReport.IsAllConnectedforSamesPDF(sReport.CII_EL_TBLs, sReport.CII_REST_TBLs, sReport.CII_BEND_TBLs, sReport.IsInclude_NSNPS, out List<int> disconnectedFileIDs, out List<int> disconnectedNodes)
                && disconnectedFileIDs.Any(id => sPDFIDs.Contains(id)))
            {
                string msg = "C2 elements of a sPDF are not connected together.";
                msg += "\rPlease double check following sPDFs.";
                // Names come from REF_FILES_TBLs, limited to sPDFs that are both disconnected and
                // selected, and sorted by name.
                msg += "\r" + string.Join("\r\n", sReport.REF_FILES_TBLs.Where(r => disconnectedFileIDs.Contains(r.FILE_ID) && sPDFIDs.Contains(r.FILE_ID)).OrderBy(r => r.FILE_NAME2).Select(r => r.FILE_NAME2));
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Selected sPDFs with unsaved changes must be saved first. The flags are read again
            // afterwards, and any sPDF still flagged, such as one whose file was open elsewhere,
            // ends the run.
            var unsaved = sPDFs.Where(r => sPDFIDs.Contains(r.FILE_ID) && r.IsTobeUpdated).ToList();
            if (unsaved.Count > 0)
            {
                string msg = "Following sPDFs are to be saved.\r\nDo you want to save them?";
                msg += "\r\n" + string.Join("\r\n", unsaved.Select(r => r.Name_sPDF2));
                if (MessageBox.Show(msg, "Information", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK) return;
                await SaveBatchsPDFsAsync(unsaved, true);
                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
                var notSaved = sPDFs.Where(r => sPDFIDs.Contains(r.FILE_ID) && r.IsTobeUpdated).Select(r => r.Name_sPDF2).ToList();
                if (notSaved.Count > 0)
                {
                    msg = "Following sPDFs could not be saved.\r\nTry again after saving them.";
                    msg += "\r\n" + string.Join("\r\n", notSaved);
                    MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            // A blank stressed-by option is filled with the user name in capitals and kept in the
            // config.
            if (config_SReport.STRESSEDBY == "") config_SReport.STRESSEDBY = System.Windows.Forms.SystemInformation.UserName.ToUpper();
            // The guard matters because First() would throw on an empty list. For the project
            // name, five sPDFs of P1 and two of P2 give P1, and a tie goes to the name met first.
            if (sPDFs.Count > 0)
            {
                // The most common project name of the sPDFs; a valid Project Spec DB overrides it below.
                sReport.PRJ_NAME = sPDFs.GroupBy(r => r.PRJ_NAME).OrderByDescending(gr => gr.Count()).First().Key;
                // At least one selected sPDF must own an element; otherwise the coordinates
                // matched nothing and the run ends.
                if (!sReport.CII_EL_TBLs.Any(r => sPDFIDs.Contains(r.EL_REF_FID)))
                {
                    MessageBox.Show("There is no sPDF which matches with C2 Report for coordinates.\r\nPlease try shfiting the cooridinates.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            // The DB is opened afresh only for an uncontrolled break. An invalid DB warns, and the
            // run goes on with the project name set above.
            if (config_SReport.ISPRJSPECDB.ToBool() && !isControlled_C2ISOBreak)
            {
                prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                if (prjSpecDB_SReport.IsSPECDBAvailable)
                {
                    prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                    sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                }
                else
                {
                    string msg = config_SReport.PRJSPEC_MDB_PATH == "" ? "Project Spec DB is to be selected through option." : "Selected Project Spec DB is NOT valid.Project Spec DB is to be selected through option.";
                    msg += "\r\n(Main Menu >> Tools >> Options).";
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            sReport.IsLimit_MaxSupportPerSEGM = config_SReport.ISLIMIT_MAXSUPPORTPERSEGM.ToBool();
            // The maximum per segment is set only when the limit is on and the text is numeric;
            // otherwise the report keeps its earlier value.
            if (sReport.IsLimit_MaxSupportPerSEGM && config_SReport.MAXSUPPORPERSEGMT.IsNumeric()) sReport.MaxSupportPerSEGM = config_SReport.MAXSUPPORPERSEGMT.ToInt32();
            sReport.IsShow_NSGap = config_SReport.ISC2ISO_SHOWNSGAP.ToBool();
            sReport.IsShow_NSMu = config_SReport.ISC2ISO_SHOWNSMU.ToBool();
            sReport.IsShow_NSMuLateral = config_SReport.ISC2ISO_SHOWNSMU_LATERAL.ToBool();
            AssingConfigs(sReport, config_SReport);
            // These three are set after AssingConfigs, so their values stand whatever it sets.
            sReport.IsShow_Loads = config_SReport.ISC2ISO_SHOWLOADS.ToBool();
            sReport.IsShow_Displacements = config_SReport.ISC2ISO_SHOWDISPLACEMENTS.ToBool();
            sReport.IsPrjSpecDB = config_SReport.ISPRJSPECDB.ToBool();

            if (IsShowWarningforOpend_dxf(sPDFIDs)) return;

            // Drawings of the selected sPDFs left from an earlier run are deleted first.
            var names = sPDFs.Where(r => sPDFIDs.Contains(r.FILE_ID)).Select(r => r.Name_sPDF2.ToUpper()).ToList();
            // Deletion matches by name prefix, ignoring case, so for sPDF 100-A the file
            // 100-A_1.dwg is deleted.
            foreach (FileInfo file in dwgFolder.GetFiles().Where(f => names.Any(n => Path.GetFileNameWithoutExtension(f.Name).ToUpper().StartsWith(n))).ToList())
            {
                // The first file that cannot be deleted ends the run; files already deleted stay
                // deleted.
                try { File.Delete(file.FullName); }
                catch (Exception)
                {
                    MessageBox.Show("Please close the file, [" + file.FullName + "] and try again.", "File deletion failed.", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            List<int> overlappedNodes = new List<int>();
            // Filled through ref; any overlapped node ends the run with a list of them.
            sReport.Return_Nodes_Overwrapped(ref overlappedNodes);
            if (overlappedNodes.Count > 0)
            {
                string msg = "There are overwrapped nodes.\r\nThey can cause runtime error.\r\nCheck following nodes.";
                msg += "\r\n" + string.Join("\r\n", overlappedNodes);
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Missing load or displacement data is only reported, and the run goes on.
            if (sReport.IsShow_Loads && sReport.LOADS_TBLs.Count == 0 || sReport.IsShow_Displacements && sReport.DISPLACEMENTS_TBLs.Count == 0)
            {
                var lines = new List<string>();
                if (sReport.IsShow_Loads && sReport.LOADS_TBLs.Count == 0) lines.Add("C2 Report doesn't include support loads data.");
                if (sReport.IsShow_Displacements && sReport.DISPLACEMENTS_TBLs.Count == 0) lines.Add("C2 Report doesn't include displacements data.");
                MessageBox.Show(string.Join("\r\n", lines), "Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            isogenStatus = IsogenStatus.None;
            // Both watchers stay stopped while the modal window is open.
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            // Passes isogenStatus, just reset to None, along with the current sort choice.
            FrmC2ISOs frmC2ISOs = new FrmC2ISOs(sReport, sPDFs, config_SReport, prjSpecDB_SReport, isogenStatus, sPDFIDs, chkSortperNode.IsChecked == true) { Owner = this };
            frmC2ISOs.ShowDialog();
            // With no sPDFs the watchers stay stopped, because the sPDF watcher's folder comes
            // from the first sPDF.
            if (sPDFs.Count > 0)
            {
                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
                // Watching starts 5 s after the window closes, so file changes within that span
                // are not reported.
                await Task.Delay(5000);
                Watcher_C2ISO_Start(config_SReport.DFOLDER_DWG);
                Watcher_sPDF_Start(Path.GetDirectoryName(sPDFs.First().Path_sPDF));
            }
        }
        #endregion
    }
}
