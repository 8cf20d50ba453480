using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Microsoft.Win32;

namespace SPDFViewer
{
    /// <summary>
    /// The main window's handlers that ConnectLayoutEvents wires and no other piece declares.
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The list width saved at closing (SaveConfigAll) is restored once the window has its
            // size.
            string sVal = "";
            ConfigRead("COLWIDTH_LIST1", ref sVal);
            if (sVal.IsNumeric() && sVal.ToDouble() > 0)
            {
                colWidth_List1.Width = new GridLength(sVal.ToDouble());
                colWidth_List2.Width = colWidth_List1.Width;
            }
            // The view mode starts as the mode setter last saved it; a comparison with IFC or NEW
            // ISOs needs them read first (CheckIfIFCorNEWComparisonReady), so it starts in Design
            // vs Stress.
            sVal = "";
            ConfigRead(nameof(sPDFViewMode).ToUpper(), ref sVal);
            this.sPDFViewMode = Enum.TryParse(sVal, out sPDFViewModes savedMode) && savedMode <= sPDFViewModes.StressVSStress ? savedMode : sPDFViewModes.DesignVSStress;
        }

        /// <summary>
        /// A comparison of NEW ISOs needs a working folder whose NEW folder holds sPDFs, and the
        /// sPDFs to compare them with (stressed sPDFs for Stress vs NEW, sPDFs with 3D CAD data for
        /// Design vs NEW); a comparison of IFC ISOs needs the IFC ISOs. The user is told what is
        /// missing.
        /// </summary>
        private bool CheckIfIFCorNEWComparisonReady(string fldName, sPDFViewModes mode)
        {
            string msg = "";
            if (string.IsNullOrEmpty(fldName) || !Directory.Exists(fldName))
                msg = "Select a folder for sPDFs first [Main Menu >> File >> Select a Folder for sPDFs].";
            else if (mode == sPDFViewModes.StressVSIFC)
            {
                if (sPDFs_IFC.Count == 0) msg = "Select IFC ISOs first [Main Menu >> File >> Select IFC ISOs].";
            }
            else
            {
                string folderNEW = Path.Combine(fldName, "NEW");
                bool hasNEW = Directory.Exists(folderNEW) && Directory.GetFiles(folderNEW, "*.sPDF", SearchOption.TopDirectoryOnly).Length > 0;
                if (!hasNEW)
                    msg = $"There is no NEW sPDF in [{folderNEW}].";
                else if (mode == sPDFViewModes.DesignVSNEW && !sPDFs.Any(r => r.IsWithISOSource))
                    msg = "There is no sPDF with 3D CAD data to compare the NEW sPDFs with.";
                else if (mode != sPDFViewModes.DesignVSNEW && Directory.GetFiles(fldName, "*.sPDF", SearchOption.TopDirectoryOnly).Length == 0)
                    msg = "There is no stressed sPDF to compare the NEW sPDFs with.";
            }
            if (msg == "") return true;
            MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }

        /// <summary>
        /// The supports of the ISO sources (IDF/PCF) become stress supports through the working
        /// folder's one support mapping file (*.MAPP). When the folder has none, or several, the
        /// sPDFs with an ISO source from index startIndex on cannot be processed: their names go to
        /// iSOsNotProcessed and the user is told. Returns whether the mapping file is there.
        /// </summary>
        private bool CheckifSupportMappingFileAvailable(int startIndex, string fldName, ref List<string> iSOsNotProcessed)
        {
            int count = Directory.Exists(fldName) ? Directory.GetFiles(fldName, "*.MAPP", SearchOption.TopDirectoryOnly).Length : 0;
            if (count == 1) return true;
            List<string> names = sPDFs.Skip(startIndex).Where(r => r.IsLatest && r.IsWithISOSource).Select(r => r.Name_sPDF2).ToList();
            iSOsNotProcessed.AddRange(names);
            if (names.Count > 0)
            {
                string msg = count == 0 ? "There is no support mapping file (*.MAPP) in the working folder."
                                        : $"There are {count} support mapping files (*.MAPP) in the working folder; one is used.";
                msg += $"\r\nSupports of {names.Count} sPDF(s) with ISO source cannot be mapped to stress supports.";
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return false;
        }

        private void ShowHourGlass()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void HideHourGlass()
        {
            Mouse.OverrideCursor = null;
        }

        #region sPDF lists
        public void LstsPDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sPDF = (SPDF)lstsPDFs.SelectedItem;
            sReport = null;
            sGenM = null;
            // The old list holds the older revisions of the selected sPDF (stressed ones for Stress
            // vs Stress), newest first, and the newest is selected.
            if (sPDFViewMode == sPDFViewModes.DesignVSDesign || sPDFViewMode == sPDFViewModes.StressVSStress)
            {
                lstsPDFs_Old.SelectedItem = null;
                lstsPDFs_Old.ItemsSource = sPDF == null ? null : sPDFs.Where(r => !r.IsLatest && r.Name_sPDFID == sPDF.Name_sPDFID && (r.IsStressed || sPDFViewMode == sPDFViewModes.DesignVSDesign)).OrderByDescending(r => r.Date_Stress).ToList();
                lstsPDFs_Old.SelectedIndex = 0;
            }
            if (sPDF == null || (sPDF.Path_sPDF != "" && !File.Exists(sPDF.Path_sPDF)))
            {
                imgPDF.Source = null;
                PlotTools.ViewPortReset(MainViewPort, SortViewPort);
                return;
            }
            ShowHourGlass();
            try
            {
                if (sPDF.NorthDir != NorthDir) sPDF.NorthDir = NorthDir;
                string ISOSource = "", ISOType = "", filepdf = "", oriRest = "";
                bool isC2ISO = false, isSYSTEM = false, isMulti = false;
                sPDF.GetAttributsforsPDFViewer(ref ISOSource, ref ISOType, ref filepdf, ref oriRest, ref isC2ISO, ref isSYSTEM, ref isMulti);
                sPDF.IsC2ISO = isC2ISO; sPDF.IsSystemsPDF = isSYSTEM; sPDF.ORIREST = oriRest; sPDF.IsISOSourceforMultiple = isMulti;

                // A stressed sPDF shows its stress report, except in Design vs Design, which
                // compares the models of two revisions; an sPDF with an ISO source gets the model
                // built from it, except in Stress vs Stress, which compares two reports.
                if (filepdf != "" && sPDF.LEVEL.ToInt32() > 2 && sPDFViewMode != sPDFViewModes.DesignVSDesign)
                {
                    if (sPDF.sReport == null)
                    {
                        bool isCiiAvailable = false;
                        sPDF.sReport = new SReport(sPDF.NorthDir);
                        sPDF.sReport.Process(filepdf, sPDF.Name_sPDF2, sPDF.FILE_ID, ref isCiiAvailable, false);
                        sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;
                        if (!isCiiAvailable) sPDF.DownGrade();
                    }
                    sReport = sPDF.sReport;
                }
                if (sPDF.IsWithISOSource && sPDFViewMode != sPDFViewModes.StressVSStress)
                {
                    if (sPDF.sGenM == null)
                    {
                        sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir)
                        {
                            ISOSource = ISOSource,
                            ISOTYPE = ISOType,
                            FILE_ID = sPDF.FILE_ID,
                            REST_MAPP_TBLs = REST_MAPP_TBLs,
                            USER_REST_TBLs = USER_REST_TBLs
                        };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);
                    }
                    sGenM = sPDF.sGenM;
                }

                SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, chkViewC2ISO.IsChecked.Value, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_AREA, sPDF.LINE_AREA);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_NO, sPDF.LINE_NO);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_CLASS, sPDF.LINE_CLASS);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_NPS, sPDF.LINE_NPS);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF.DGN_TEMP);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF.DGN_PRESS);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_FROM, sPDF.LINE_FROM);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_TO, sPDF.LINE_TO);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_PID, sPDF.LINE_PID);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSFILE, sPDF.STRESSFILE);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_PRJ_NAME, sPDF.PRJ_NAME);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DESIGNED_DATE, sPDF.Date_Design.ToString("yyyy-MM-dd"));
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, sPDF.Date_Stress.ToInt() == 0 ? "-" : sPDF.Date_Stress.ToString("yyyy-MM-dd"));
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_BY, sPDF.StressedBy);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_Tags, sPDF.ENG_TAGNOs);
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_COMPANY, sPDF.Company);

                ShowPlot();
                if (chkAutoZoom.IsChecked.Value) ZoomAll(1);
            }
            finally
            {
                HideHourGlass();
            }
        }

        /// <summary>
        /// IFC vs stress: the selected IFC ISO is drawn with the stress ISOs found for it, and its
        /// comparison points fill the comparison list.
        /// </summary>
        public void lstsPDFs_IFC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sPDF_IFC = (SPDF)lstsPDFs_IFC.SelectedItem;
            sGenM = sPDF_IFC?.sGenM;
            if (sPDF_IFC == null)
            {
                imgPDF.Source = null;
                lstsPDFs_Stress.ItemsSource = null;
                PlotTools.ViewPortReset(MainViewPort, SortViewPort);
                HideComparionTable();
                return;
            }
            SPDF.Loadpdf(imgPDF, sPDF_IFC.Path_PDF, false, false, true);
            sPDFs_Stress = sPDFs.Where(r => sPDF_IFC.StressISOIDs.Contains(r.FILE_ID)).ToList();
            lstsPDFs_Stress.ItemsSource = sPDFs_Stress;
            lblnosPDF.Visibility = sPDFs_Stress.Count == 0 ? Visibility.Visible : Visibility.Hidden;
            grpsPDFs_Old.Header = string.Format("Stress ISO: sPDF ({0}/{1})", sPDFs_Stress.Count, sPDFs.Where(r => r.IsLatest && r.IsStressed).Count());
            lstComparison.ItemsSource = CNG_POINT_TBLs_IFC.Where(r => r != null && r.CNG_SPDF2 == sPDF_IFC.Name_PDF2).OrderBy(r => r.CNG_SORT).ToList();
            AdjustComparisonTableColumns();
            ShowComparisonTable();
            if (sPDFs_Stress.Count > 0)
                lstsPDFs_Stress.SelectedItem = sPDFs_Stress.OrderByDescending(r => r.Date_Stress).First();
            else
            {
                sPDF_Stress = null;
                imgPDF_Old.Source = null;
                ShowPlot();
            }
        }

        /// <summary>The stress ISO picked for the IFC or NEW ISO on the left.</summary>
        private void lstsPDFs_Stress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sPDF_Stress = (SPDF)lstsPDFs_Stress.SelectedItem;
            if (sPDF_Stress == null)
            {
                imgPDF_Old.Source = null;
                sReport = null;
                ShowPlot();
                return;
            }
            if (sPDF_Stress.sReport == null) sPDF_Stress.ProcessSReport(NorthDir, false);
            sReport = sPDF_Stress.sReport;
            SPDF.Loadpdf(imgPDF_Old, sPDF_Stress.Path_sPDF, chkViewC2ISO.IsChecked.Value, sPDF_Stress.IsC2ISO, sPDF_Stress.IsWithDesignISO);
            ShowPlot();
            if (chkAutoZoom.IsChecked.Value) ZoomAll(1);
        }

        /// <summary>
        /// Moves the selected latest sPDFs into OLD; the folder watcher then brings the move into
        /// the list and the database.
        /// </summary>
        private void cmforlstsPDFs_RelocatedtoOld_Click(object sender, RoutedEventArgs e)
        {
            if (!IssPDFsFromFolder || lstsPDFs.SelectedItems.Count == 0) return;
            var selected = lstsPDFs.SelectedItems.Cast<SPDF>().Where(r => r.IsLatest && File.Exists(r.Path_sPDF)).ToList();
            if (selected.Count == 0) return;
            if (MessageBox.Show($"Do you want to relocate {selected.Count} sPDF(s) to the OLD folder?", "Confirmation",
                MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            string folderOld = Path.Combine(sPDFListDB.DBFolderPath, "OLD");
            Directory.CreateDirectory(folderOld);
            var failed = new List<string>();
            foreach (SPDF item in selected)
            {
                string target = Path.Combine(folderOld, item.Name_sPDF);
                if (File.Exists(target))
                    target = Path.Combine(folderOld, item.Name_sPDF2 + "_" + DateTime.Now.ToString("yyyy-MM-dd HH mm ss") + ".SPDF");
                try { File.Move(item.Path_sPDF, target); }
                catch { failed.Add(item.Name_sPDF); }
            }
            if (failed.Count > 0)
                MessageBox.Show("Following sPDFs could not be relocated.\r\n" + string.Join("\r\n", failed), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region View options
        private void chkViewSDisplay_Click(object sender, RoutedEventArgs e)
        {
            // One switch for every smart option of both menus and the view options.
            bool isOn = chkViewSDisplay.IsChecked.GetValueOrDefault();
            foreach (var m in new[] { cmforMainViewPort_Smart_Column, cmforMainViewPort_Smart_Dim, cmforMainViewPort_Smart_Displ,
                                      cmforMainViewPort_Smart_Load, cmforMainViewPort_Smart_Node, cmforMainViewPort_Smart_NozzleSPad,
                                      mnuViewOption_Smart_Column, mnuViewOption_Smart_Dim, mnuViewOption_Smart_Displ,
                                      mnuViewOption_Smart_Load, mnuViewOption_Smart_Node, mnuViewOption_Smart_NozzleSPad })
                m.IsChecked = isOn;
            viewOptions.IsShowColumn = isOn;
            viewOptions.IsShowDim = isOn;
            viewOptions.IsShowDispl = isOn;
            viewOptions.IsShowLoad = isOn;
            viewOptions.IsShowNode = isOn;
            viewOptions.IsShowAnnotation = isOn;
            SmartViewOption_Click(null, null);
        }

        /// <summary>Shows or hides the comparison points of the current comparison.</summary>
        private void chkViewComparison_Click(object sender, RoutedEventArgs e)
        {
            if (chkViewComparison.IsChecked.GetValueOrDefault())
            {
                rowHeight_Comparison_Tbl.Height = new GridLength(1, GridUnitType.Star);
                ShowComparisonTable();
            }
            else
            {
                rowHeight_Comparison_Tbl.Height = new GridLength(0);
                HideComparionTable();
                timerforNodePointer.Stop();
                MainViewPort.Children.Remove(meshNodePointer3D);
                SortViewPort.Children.Remove(meshNodePointer3D);
            }
        }

        private void chkViewOverwrappedElsOnly_Click(object sender, RoutedEventArgs e)
        {
            // The property saves the option; the plot then draws the stress ISO's overlapped
            // elements only, or all of them.
            IsViewOverwrappedELsOnly = chkViewOverwrappedElsOnly.IsChecked.GetValueOrDefault();
            ShowPlot();
        }

        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The camera is re-centred on the cursor over the coordinates of what is shown.
            var cII_COOR_TBLs = new List<CII_COOR_TBL>();
            if (sReport != null) cII_COOR_TBLs.AddRange(sReport.CII_COOR_TBLs);
            if (sGenM != null) cII_COOR_TBLs.AddRange(sGenM.CII_COOR_TBLs);
            if (cII_COOR_TBLs.Count > 0)
                PlotTools.CameraResetforCursorPosition(MainViewPort, cII_COOR_TBLs);
        }
        #endregion

        #region Comparison list
        /// <summary>
        /// Marks the selected comparison point with a blinking pointer, and zooms to it when auto
        /// zoom is on.
        /// </summary>
        private void lstComparison_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            timerforNodePointer.Stop();
            MainViewPort.Children.Remove(meshNodePointer3D);
            SortViewPort.Children.Remove(meshNodePointer3D);
            meshNodePointer3D = null;
            if (!(lstComparison.SelectedItem is CNG_POINT_TBL point) || point.CNG_CII_COOR_TBL == null) return;

            CII_COOR_TBL coor = point.CNG_CII_COOR_TBL;
            double textPoint = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 24 : 24 * 25.4;
            Point3D pointFrom = new Point3D(coor.COOR_X9, coor.COOR_Y9 + textPoint, coor.COOR_Z9);
            Point3D pointTo = new Point3D(coor.COOR_X9, coor.COOR_Y9, coor.COOR_Z9);
            meshNodePointer3D = new MeshNodePointer3D
            {
                Point1 = pointFrom.Multiply(EL_PRITERO.GPS),
                Point2 = pointTo.Multiply(EL_PRITERO.GPS),
                Fill = Brushes.Orange
            };
            SortViewPort.Children.Add(meshNodePointer3D);
            timerforNodePointer.Start();
            if (chkAutoZoom.IsChecked.GetValueOrDefault()) ZoomSelectedComparisonItem();
        }

        private void lstComparison_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            cmforlstComparison_Remove.IsEnabled = lstComparison.SelectedItems.Count > 0;
        }

        /// <summary>Takes the selected points off the comparison of the current view mode.</summary>
        private void cmforlstComparison_Remove_Click(object sender, RoutedEventArgs e)
        {
            var selected = lstComparison.SelectedItems.Cast<CNG_POINT_TBL>().ToList();
            if (selected.Count == 0) return;
            foreach (var list in new[] { CNG_POINT_TBLs_sPDF, CNG_POINT_TBLs_IFC, CNG_POINT_TBLs_NEWvsStress, CNG_POINT_TBLs_NEWvsDesign })
                list.RemoveAll(r => selected.Contains(r));
            if (lstComparison.ItemsSource is IEnumerable<CNG_POINT_TBL> shown)
                lstComparison.ItemsSource = shown.Where(r => !selected.Contains(r)).ToList();
        }

        /// <summary>
        /// One column per shown property of the comparison points; the NEW vs design comparison
        /// has no old tags.
        /// </summary>
        private void AdjustComparisonTableColumns()
        {
            gvComparison.Columns.Clear();
            var columns = new List<(string header, string path)>
            {
                ("Node", nameof(CNG_POINT_TBL.CNG_NODE_SHOW)),
                ("Layout", nameof(CNG_POINT_TBL.CNG_NOTES_LAYOUT)),
                ("Support", nameof(CNG_POINT_TBL.CNG_NOTES_SUPPORT)),
                ("New Tags", nameof(CNG_POINT_TBL.CNG_NEW_TAGs)),
                ("New Types", nameof(CNG_POINT_TBL.CNG_NEW_TYPEs)),
            };
            if (sPDFViewMode != sPDFViewModes.DesignVSNEW)
            {
                columns.Add(("Old Tags", nameof(CNG_POINT_TBL.CNG_OLD_TAGs)));
                columns.Add(("Old Types", nameof(CNG_POINT_TBL.CNG_OLD_TYPEs)));
            }
            foreach (var (header, path) in columns)
                gvComparison.Columns.Add(new GridViewColumn { Header = header, DisplayMemberBinding = new System.Windows.Data.Binding(path) });
        }
        #endregion

        #region Tools menu: merged view and tower
        private void mnuSystem_Click(object sender, RoutedEventArgs e)
        {
            OpenMergedPlotView(sPDFReviewModes.StressSystem);
        }

        private void mnuStructure_Click(object sender, RoutedEventArgs e)
        {
            OpenMergedPlotView(sPDFReviewModes.StructuralZone);
        }

        /// <summary>
        /// The merged plot view of the latest stressed sPDFs, by stress system or by structural
        /// zone (the folder's module and steel tables).
        /// </summary>
        private void OpenMergedPlotView(sPDFReviewModes reviewMode)
        {
            var latest = sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList();
            if (latest.Count == 0)
            {
                MessageBox.Show("No sPDF is available.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The window hides itself when closed, so the same one is shown again on the new list.
            if (frmMergedPlotView == null)
                frmMergedPlotView = new FrmMergedPlotView(reviewMode, latest, ModuleBreakOption, ModuleDefineTables, strSteels) { Owner = this, frmSPDFViewer = this, NorthDir = NorthDir };
            else
            {
                frmMergedPlotView.sPDFReviewMode = reviewMode;
                frmMergedPlotView.NorthDir = NorthDir;
                frmMergedPlotView.Reset(latest);
            }
            frmMergedPlotView.Show();
        }

        private void mnuMangeTower_Click(object sender, RoutedEventArgs e)
        {
            var latest = sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList();
            if (latest.Count == 0)
            {
                MessageBox.Show("No sPDF is available.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (frmMangeTower == null)
                frmMangeTower = new FrmMangeTower(latest) { Owner = this, frmSPDFViewer = this, NorthDir = NorthDir };
            else
            {
                frmMangeTower.NorthDir = NorthDir;
                frmMangeTower.Reset(latest);
            }
            frmMangeTower.Show();
        }

        /// <summary>The test item opens the transparency test window (MenuItem_Click).</summary>
        private void mnuTest_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_Click(sender, e);
        }
        #endregion

        #region IFC ISOs and check print
        private void mnuSelectIFCISOs_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Filter = "IFC ISO (*.pdf)|*.pdf", Multiselect = true };
            if (dlg.ShowDialog() != true) return;
            ProcessForSelectedIFCISOs(dlg.FileNames.ToList());
        }

        private void MnuSelectaFolderforIFCISOs_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            ProcessForSelectedIFCISOs(Directory.GetFiles(dlg.SelectedPath, "*.pdf", SearchOption.TopDirectoryOnly).ToList());
        }

        /// <summary>
        /// The IFC ISOs (PDFs with an IDF or PCF of the same name beside them) are compared with
        /// the latest stress ISOs: each gets its model, its overlapping stress ISOs and its
        /// comparison points.
        /// </summary>
        private void ProcessForSelectedIFCISOs(List<string> paths_PDF)
        {
            ResetforIFCsPDFs();
            int fileID = 0;
            foreach (string path in paths_PDF)
            {
                string source = new[] { ".idf", ".pcf", ".IDF", ".PCF" }.Select(ext => Path.ChangeExtension(path, ext)).FirstOrDefault(File.Exists);
                if (source == null) continue;
                sPDFs_IFC.Add(new SPDF(path) { FILE_ID = fileID++, Path_ISOSource = source, NorthDir = NorthDir });
            }
            if (sPDFs_IFC.Count == 0)
            {
                MessageBox.Show("No PDF has its ISO source (IDF/PCF) beside it.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ShowHourGlass();
            try
            {
                ProcessIFCsPDFs(new List<REF_FILES_TBL>());
                List<SPDF> sPDFsforSReport = sPDFs.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2).ToList();
                ProcessStressReports(sPDFsforSReport);
                FindStressISOs(sPDFsforSReport);
                UpdateCNGPointsByCoord();
            }
            finally
            {
                HideHourGlass();
            }
            lstsPDFs_IFC.ItemsSource = sPDFs_IFC.OrderBy(r => r.Name_PDF2).ToList();
            sPDFViewMode = sPDFViewModes.StressVSIFC;
        }

        /// <summary>
        /// The check print of the IFC vs stress comparison: one PDF with the comparison points of
        /// every IFC ISO, after their plots have been saved as images beside it.
        /// </summary>
        private void mnuCreateCheckPrint_Click(object sender, RoutedEventArgs e)
        {
            if (sPDFs_IFC.Count == 0) return;
            var dlg = new SaveFileDialog { Filter = "PDF File (*.pdf)|*.pdf", FileName = "CheckPrint.pdf" };
            if (dlg.ShowDialog() != true) return;
            string folder = Path.GetDirectoryName(dlg.FileName);
            ShowHourGlass();
            bool isCPCreated = false;
            try
            {
                // Each IFC ISO is drawn with each stress ISO it overlaps, paired as the check print
                // pairs them, and the view is saved beside the check print as the page's plot
                // image, _{IFC FILE_ID}_{stress FILE_ID}.png.
                List<string> paths_ImgFile = new List<string>();
                foreach (SPDF ifc in sPDFs_IFC)
                {
                    foreach (SPDF stress in SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest).ToList(), ifc, true))
                    {
                        sPDF_IFC = ifc; sGenM = ifc.sGenM; sPDF_Stress = stress; sReport = stress.sReport;
                        ShowPlot();
                        ZoomAll(1);
                        paths_ImgFile.Add(Path.Combine(folder, $"_{ifc.FILE_ID}_{stress.FILE_ID}.png"));
                        SaveViewPortImage(paths_ImgFile.Last());
                    }
                }
                if (paths_ImgFile.Count > 0)
                    ModelComparison.CreateCheckPrints(EL_PRITERO.UNIT_L, sPDFs_IFC, sPDFs, CNG_POINT_TBLs_IFC, dlg.FileName, paths_ImgFile, out isCPCreated);
            }
            finally
            {
                HideHourGlass();
                // The IFC ISO selected in the list is drawn again.
                lstsPDFs_IFC_SelectionChanged(null, null);
            }
            if (isCPCreated)
                MessageBox.Show("Check print has been created.\r\n" + dlg.FileName, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show("No check print was created.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Saves the 3D view as a PNG 960 pixels wide, which the check print draws at half size in
        /// its 170 mm frame; the viewport is rendered as the merged plot view prints it.
        /// </summary>
        private void SaveViewPortImage(string path_img)
        {
            double resolutionf = 960 / MainViewPort.ActualWidth;
            var BmpRender = new RenderTargetBitmap(960, (MainViewPort.ActualHeight * resolutionf).ToInt32(), 96 * resolutionf, 96 * resolutionf, PixelFormats.Pbgra32);
            BmpRender.Render(MainViewPort);
            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(BmpRender));
            using (FileStream file = File.Create(path_img)) pngEncoder.Save(file);
        }
        #endregion
    }
}
