using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// The handlers that ConnectEvents wires and the start-up members the constructor calls.
    /// </summary>
    public partial class FrmSGen : Window
    {
        #region Window

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The options tab shows the values read in the constructor, and the file list its
            // columns.
            OptionsShow();
            AdjustColumnWidthforlistFILE();
            lblStatus.Content = "Select IDF/PCF Files.";
        }

        private void wnd_Closing(object sender, CancelEventArgs e)
        {
            // A running read or conversion is stopped first; the window closes once it has ended.
            if (bworker1.IsBusy || bworker3.IsBusy)
            {
                if (MessageBox.Show("A task is running. Do you want to stop it and exit?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }
                if (bworker1.IsBusy) bworker1.CancelAsync();
                if (bworker3.IsBusy) bworker3.CancelAsync();
            }

            // The model is kept in the backup database when one was read, then the options are
            // stored and FrmClosing saves the configuration and ends the program.
            // DBBackup_SGen writes to Documents\S-Gen\S-Gen(WPF).mdb, which DBLoad_SGen reads.
            if (sGen_3D != null && sGen_3D.CII_EL_TBLs.Count > 0 && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "S-Gen", "S-Gen(WPF).mdb")))
            {
                try { DBBackup_SGen.Backup(sGen_3D); }
                catch (Exception ex) { MessageBox.Show("The model could not be backed up.\r\n" + ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
            UpdateOptions(true);
            if (frmSGenPlot != null)
            {
                frmSGenPlot.timer.Stop();
                frmSGenPlot.timerforNodePointer.Stop();
            }
            e.Cancel = true;
            new FrmClosing(sGen_3D) { Owner = this }.ShowDialog();
        }

        private void menuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void UpdateTitle()
        {
            // Called from Config_SGen setters while the configuration is read, before the window
            // is complete.
            string title = "S-Gen " + SGen.ThisVer;
            if (Config_SGen != null)
            {
                if (Config_SGen.JOBNO != "" && Config_SGen.JOBNO != "_") title += " [Project: " + Config_SGen.JOBNO + "]";
                if (Config_SGen.CUSTOMCONFIG != "" && Config_SGen.CUSTOMCONFIG != "[DEFAULT]") title += " [Config: " + Config_SGen.CUSTOMCONFIG + "]";
            }
            // A mode has several names of one value; the title shows the revision mode by its own name.
            if (sGenRunMode != SGenRunModes.Normal) title += " - " + (sGenRunMode == SGenRunModes.Revise_CII ? nameof(SGenRunModes.Revise_CII) : sGenRunMode.ToString());
            if (isTestMode) title += " (Test Mode)";
            Title = title;
        }

        /// <summary>
        /// Lists the CAESAR II versions the output can be written for. The item values are the
        /// OUTPUTFILE codes that SGen.TARGET_VER and SPGM read.
        /// </summary>
        private void AdjustC2Versions(Companies company)
        {
            string selected = Config_SGen.OUTPUTFILE;
            cmbC2Version.SelectionChanged -= cmbC2Version_SelectionChanged;
            cmbC2Version.Items.Clear();
            cmbC2Version.SelectedValuePath = "Tag";
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 5.x", Tag = "1" });
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 6.x", Tag = "2" });
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 7.x", Tag = "3" });
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 10.x", Tag = "14" });
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 11.x", Tag = "15" });
            cmbC2Version.Items.Add(new ComboBoxItem { Content = "CAESAR II 12.x", Tag = "4" });
            cmbC2Version.SelectedValue = selected;
            if (cmbC2Version.SelectedIndex == -1) cmbC2Version.SelectedIndex = cmbC2Version.Items.Count - 1;
            cmbC2Version.SelectionChanged += cmbC2Version_SelectionChanged;
            Config_SGen.OUTPUTFILE = cmbC2Version.SelectedValue.ToString();
        }

        /// <summary>
        /// Drops the reference model and the comparison, which the 3D model view does not use.
        /// </summary>
        private void ResetforSGen3D()
        {
            sGen_CII = null;
            sGenM = null;
            sPDFs_Ref = null;
            CNG_POINT_TBLs.Clear();
            if (frmSGenPlot != null)
            {
                frmSGenPlot.lstComparison.ItemsSource = null;
                frmSGenPlot.lstComparison.Visibility = Visibility.Collapsed;
                frmSGenPlot.colWidht2.Width = new GridLength(0, GridUnitType.Pixel);
                frmSGenPlot.colWidht3.Width = new GridLength(0, GridUnitType.Pixel);
                frmSGenPlot.chkShowReference.IsChecked = false;
            }
        }

        #endregion

        #region Menus

        private void mnuFile_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            bool isModel = sGen_3D != null && sGen_3D.CII_EL_TBLs.Count > 0;
            bool isBusy = bworker1.IsBusy || bworker2.IsBusy || bworker3.IsBusy;
            mnuAppendRef.IsEnabled = isModel && !isBusy;
            mnuImportSuppMap.IsEnabled = !isBusy;
            mnuExportSuppMap.IsEnabled = !isBusy;
            mnuExportIFC.IsEnabled = (isModel || sGen_CII != null) && !isBusy;
            mnuCreatesPDFsforOpendISOSources.IsEnabled = isModel && !isBusy;
            mnuMergeISOs.IsEnabled = isModel && !isBusy;
            menuConvert.IsEnabled = cmdSave.IsEnabled;
            mnuLaunchHSGen.IsEnabled = isModel && !isBusy;
        }

        private void mnuTools_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            bool isBusy = bworker1.IsBusy || bworker2.IsBusy || bworker3.IsBusy;
            mnuChangeToRevisionModel.IsEnabled = sGen_CII != null && !isBusy;
            mnuCreatesPDFs.IsEnabled = !isBusy;
            mnuSupportMappTbl.IsEnabled = !isBusy;
        }

        /// <summary>
        /// Adds more ISO sources to the model that is open: they are read into a second model,
        /// which SGen.MergePCFs joins into the first.
        /// </summary>
        private void mnuMergeISOs_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "ISO Sources (*.pcf)|*.pcf",
                Title = "Open ISO Sources to merge",
                InitialDirectory = Config_SGen.DFOLDER.ReturnDefaultFolderifNotExists()
            };
            if (dialog.ShowDialog() != true) return;

            sGen_3D2 = new SGen(Config_SGen);
            sGen_3D2.STD_REST_MAPP_TBLs.AddRange(sGen_3D.STD_REST_MAPP_TBLs);
            // Numbered from 0 in their own model, whose readers index arrays of its file count by
            // FILE_ID; the merge numbers them on from the open model's files.
            int fileId = 0;
            foreach (string path in dialog.FileNames)
            {
                sGen_3D2.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = fileId++, FILE_PATH = path, SOURCE_TYPE = "PCF", FILE_MODIFIED = File.GetLastWriteTime(path) });
            }
            StartReading(sGen_3D2, "PCF");
        }

        /// <summary>
        /// Makes the reference CAESAR II model the working model (Revise_CII), so that it is revised
        /// and saved (upgraded); the 3D model stays as its reference.
        /// </summary>
        private void mnuChangeToRevisionModel_Click(object sender, RoutedEventArgs e)
        {
            if (sGen_CII == null) return;
            if (MessageBox.Show("Do you want to revise the reference model instead of the 3D model?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            SGenRunMode = SGenRunModes.Revise_CII;
            if (frmSGenPlot == null) ResetfrmSGenPlot();
            frmSGenPlot.ShowPlot();
            cmdSave.IsEnabled = true;
        }

        private void CmdSuppMappingRules_Click(object sender, RoutedEventArgs e)
        {
            // The window edits the model's lists of the job's rules and special supports, read from
            // the user DB when none are loaded.
            if (!sGen_3D.PRJ_REST_MAPP_TBLs.Any(r => r.JOBNO == Config_SGen.JOBNO))
            {
                sGen_3D.Support_Mapping_Table_Project_Retrieve(Config_SGen.JOBNO);
                sGen_3D.Support_User_Table_Project_Retrieve(Config_SGen.JOBNO);
            }
            var frm = new FrmSuppMappingRules(MyLicense.Company, Config_SGen.JOBNO, sGen_3D)
            {
                Owner = this, frmSGen = this, PRJ_REST_MAPP_TBLs = sGen_3D.PRJ_REST_MAPP_TBLs,
                STD_REST_MAPP_TBLs = sGen_3D.STD_REST_MAPP_TBLs, PRJ_USER_REST_TBLs = sGen_3D.PRJ_USER_REST_TBLs
            };
            frm.ShowDialog();
        }

        /// <summary>
        /// Called by FrmSuppMappingRules on Apply: the project rules and special supports it holds
        /// are stored and applied to the supports of the model.
        /// </summary>
        public void ApplyUpdatedMappingTable(FrmSuppMappingRules frm)
        {
            string errMsg = "";
            sGen_3D.PRJ_REST_MAPP_TBLs = frm.PRJ_REST_MAPP_TBLs;
            sGen_3D.PRJ_USER_REST_TBLs = frm.PRJ_USER_REST_TBLs;
            sGen_3D.Support_Mapping_Table_Project_Update(Config_SGen.JOBNO, ref errMsg);
            if (errMsg == "") sGen_3D.Support_User_Table_Project_Update(Config_SGen.JOBNO, sGen_3D.PRJ_USER_REST_TBLs, ref errMsg);
            if (errMsg != "")
            {
                MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The supports of a loaded model are its REF_REST_TBLs; the mapping takes the source's
            // coordinate unit ("MM" or "INCH"), as the readers hand it.
            if (sGen_3D.REF_REST_TBLs.Count > 0)
            {
                sGen_3D.Apply_Support_Mapping_Table(sGen_3D.SOURCE_VER.Left(3) == "IDF" ? Config_SGen.UNITS_IDF_CO_ORDS : Config_SGen.UNITS_PCF_CO_ORDS);
                bool zeroDatatoShow = false;
                Grid_SGen.DisplayOption_SUPPORT(grdSupp, ref zeroDatatoShow, ref txtSuppUnit);
                if (frmSGenPlot != null) frmSGenPlot.ShowPlot_Update();
            }
        }

        #endregion

        #region Home: source files and conversion

        private void cmdSourceFile_Click(object sender, RoutedEventArgs e)
        {
            // While reading, the same button cancels.
            if (bworker1.IsBusy)
            {
                bworker1.CancelAsync();
                return;
            }
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "ISO Sources (*.idf, *.pcf)|*.idf;*.pcf|sPDF Files (*.spdf)|*.spdf",
                Title = "Open ISO Sources",
                InitialDirectory = Config_SGen.DFOLDER.ReturnDefaultFolderifNotExists()
            };
            if (dialog.ShowDialog() == true)
            {
                OpenSourceFiles(dialog.FileNames);
            }
        }

        private void lstFILE_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop) || bworker1.IsBusy) return;
            OpenSourceFiles((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        /// <summary>
        /// Registers the IDF, PCF or sPDF files as the sources of a new model, asks for the line
        /// numbers and starts bworker1, which reads them. The files must be of one kind.
        /// </summary>
        private void OpenSourceFiles(string[] paths)
        {
            var exts = paths.Select(r => Path.GetExtension(r).ToUpper()).Distinct().ToList();
            if (exts.Count != 1 || !(exts[0] == ".IDF" || exts[0] == ".PCF" || exts[0] == ".SPDF"))
            {
                MessageBox.Show("Select IDF, PCF or sPDF files of one kind.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Config_SGen.FILE_TYPE = exts[0].Substring(1);
            Config_SGen.DFOLDER = Path.GetDirectoryName(paths[0]);
            // The company's support mapping rules, read once at start, go on to the new model.
            var sTD_REST_MAPP_TBLs = sGen_3D.STD_REST_MAPP_TBLs;
            sGen_3D = new SGen(Config_SGen);
            sGen_3D.STD_REST_MAPP_TBLs.AddRange(sTD_REST_MAPP_TBLs);
            Grid_SGen.sGen = sGen_3D;
            sGen_3D.SGenStatus = SGenStatuses.NOTSET;
            sGen_3D.SGenStatus_Pre = SGenStatuses.NOTSET;

            // Numbered from 0: the readers index arrays of the file count by FILE_ID.
            int fileId = 0;
            foreach (string path in paths.OrderBy(r => r))
            {
                var file = new REF_FILES_TBL { FILE_ID = fileId++, FILE_PATH = path, FILE_MODIFIED = File.GetLastWriteTime(path) };
                if (Config_SGen.FILE_TYPE == "SPDF")
                {
                    var spdf = new SPDF(path) { FILE_ID = file.FILE_ID, NorthDir = NorthDir };
                    file.sPDF = spdf;
                    file.SOURCE_TYPE = spdf.ISOTYPE.ToUpper();
                    file.SKETCH_CURRENT_PATH = path;
                }
                else
                {
                    file.SOURCE_TYPE = Config_SGen.FILE_TYPE;
                }
                sGen_3D.REF_FILES_TBLs.Add(file);
            }

            string sourceType = sGen_3D.REF_FILES_TBLs.First().SOURCE_TYPE;
            if (sGen_3D.REF_FILES_TBLs.Any(r => r.SOURCE_TYPE != sourceType))
            {
                MessageBox.Show("The sPDFs hold ISO sources of different kinds (IDF and PCF).", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Config_SGen.SOURCE_TYPE = sourceType;
            sGen_3D.SourceFileType = sourceType == "IDF" ? FileTypes.IDF : FileTypes.PCF;

            var firstFile = sGen_3D.REF_FILES_TBLs.First();
            List<string> isoSource_LStrings = firstFile.sPDF != null
                ? ((SPDF)firstFile.sPDF).ISOSource_LStrings.ToList()
                : File.ReadAllLines(firstFile.FILE_PATH).ToList();
            if (!ExtractLineNumbers(sGen_3D.GetJobNos(), sourceType, isoSource_LStrings)) return;

            lstFILE.ItemsSource = null;
            lstFILE.ItemsSource = sGen_3D.REF_FILES_TBLs.OrderBy(r => r.SORT);
            AdjustColumnWidthforlistFILE();
            StartReading(sGen_3D, sourceType);
        }

        /// <summary>
        /// The argument bworker1 reads: the model to fill, its source type and the cut-off options.
        /// </summary>
        private class SourceReadJob
        {
            public SGen sGen;
            public string SourceType;
            public bool ChkCutOff;
            public bool ChkCutOff2;
            public string CutoffSize;
        }

        private void StartReading(SGen sGen, string sourceType)
        {
            // The readers take the cut-off choices from the config.
            chkCutOff_Click(sGen, null);
            cmdSourceFile.Content = "_Cancel";
            cmdSave.IsEnabled = false;
            sGen.SGenStatus_Pre = sGen.SGenStatus;
            pbProgress.Value = 0;
            lblStatus.Content = "Reading " + sourceType + " files...";
            dtimer.Tag = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            dtimer.Start();
            bworker1.RunWorkerAsync(new SourceReadJob
            {
                sGen = sGen,
                SourceType = sourceType,
                ChkCutOff = chkCutOff.IsChecked.GetValueOrDefault(),
                ChkCutOff2 = chkCutOff2.IsChecked.GetValueOrDefault(),
                CutoffSize = cmbCutoffSize.Text.Replace("\"", "")
            });
        }

        private void bworker1_DoWork(object sender, DoWorkEventArgs e)
        {
            var job = (SourceReadJob)e.Argument;
            job.sGen.ErrMsg = "";
            // A reader's exception ends the read as an error, which the completion shows (it
            // reads only a cancelled run as a failed one).
            try
            {
                if (job.SourceType == "IDF")
                    job.sGen.ReadIDF(job.SourceType, job.ChkCutOff, job.ChkCutOff2, job.CutoffSize, sender);
                else
                    job.sGen.ReadPCF(job.SourceType, job.ChkCutOff, job.ChkCutOff2, job.CutoffSize, sender);
            }
            catch (Exception ex)
            {
                job.sGen.ErrMsg = ex.Message;
            }

            if ((sender as BackgroundWorker).CancellationPending || job.sGen.SGenStatus == SGenStatuses.CANC_DONE || job.sGen.ErrMsg != "")
            {
                e.Cancel = true;
                return;
            }
            // A second model read for merging is joined into the open one here.
            if (job.sGen != sGen_3D)
            {
                // The added files, their elements and supports are numbered on from the open
                // model's files.
                int fileIdAdd = sGen_3D.REF_FILES_TBLs.Max(r => r.FILE_ID) + 1;
                job.sGen.REF_FILES_TBLs.ForEach(r => r.FILE_ID += fileIdAdd);
                job.sGen.CII_EL_TBLs.ForEach(r => r.EL_REF_FID += fileIdAdd);
                job.sGen.REF_REST_TBLs.ForEach(r => r.REST_REF_FID += fileIdAdd);
                sGen_3D.REF_FILES_TBLs.AddRange(job.sGen.REF_FILES_TBLs);
                sGen_3D.MergePCFs(job.sGen);
                sGen_3D2 = null;
            }
            job.sGen.SGenStatus = SGenStatuses.IDF_PCF_Complete;
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            // While converting, the same button cancels.
            if (bworker3.IsBusy)
            {
                bworker3.CancelAsync();
                return;
            }
            // The 3D model is converted unless the reference model is being upgraded.
            if (SGenRunMode != SGenRunModes.CII_UPGRADE && SGenRunMode != SGenRunModes.Caesar2_UPGRADE)
            {
                SGenRunMode = SGenRunModes.SPDF_2_CII;
            }
            SGen model = (SGenRunMode == SGenRunModes.SPDF_2_CII) ? sGen_3D : sGen_CII;
            if (model == null || model.CII_EL_TBLs.Count == 0) return;

            UpdateOptions(false);
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Save the CAESAR II Input",
                Filter = "CAESAR II Neutral File (*.cii)|*.cii",
                InitialDirectory = (lblWF.Content.ToString() != "" ? lblWF.Content.ToString() : Config_SGen.DFOLDER).ReturnDefaultFolderifNotExists(),
                FileName = Config_SGen.JOBNO != "_" ? Config_SGen.JOBNO : ""
            };
            if (dialog.ShowDialog() != true) return;

            cmdSave.Content = "_Cancel";
            model.SGenStatus_Pre = model.SGenStatus;
            pbProgress.Value = 0;
            dtimer.Tag = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            dtimer.Start();
            bworker3.RunWorkerAsync(dialog.FileName);
        }

        private void chkSortperNode_Click(object sender, RoutedEventArgs e)
        {
            if (sGen_3D == null || sGen_3D.REF_FILES_TBLs.Count == 0) return;
            UpdateFileSort(chkSortperNode.IsChecked.GetValueOrDefault());
            lstFILE.ItemsSource = null;
            lstFILE.ItemsSource = sGen_3D.REF_FILES_TBLs.OrderBy(r => r.SORT);
        }

        private void chkAutoZoomforFileList_Click(object sender, RoutedEventArgs e)
        {
            // The plot zooms to the files picked in the list, as its own Auto Zoom box does.
            chkAutoZoom.IsChecked = chkAutoZoomforFileList.IsChecked;
            if (frmSGenPlot != null)
            {
                frmSGenPlot.IsAutoZoom = chkAutoZoomforFileList.IsChecked.GetValueOrDefault();
                frmSGenPlot.chkAutoZoom.IsChecked = frmSGenPlot.IsAutoZoom;
            }
        }

        public void chkCutOff_Click(object sender, RoutedEventArgs e)
        {
            Config_SGen.CHKCUTOFF = chkCutOff.IsChecked.GetValueOrDefault().ToString().ToUpper();
            Config_SGen.CHKCUTOFF2 = chkCutOff2.IsChecked.GetValueOrDefault().ToString().ToUpper();
            // The size applies to the size cut-off only.
            cmbCutoffSize.IsEnabled = chkCutOff2.IsChecked.GetValueOrDefault();
            // A loaded model takes the cut-offs as the readers apply them, from every segment
            // available, so segments removed by hand come back (the plot's Cancel Removal). A read
            // about to start (sender: the model it fills) takes them from the config only.
            if (sender is SGen || frmSGenPlot == null || sGen_3D.REF_SEGM_TBLs.Count == 0) return;
            foreach (var r in sGen_3D.REF_SEGM_TBLs) r.SEGM_REF_AVAIL = true;
            if (chkCutOff.IsChecked == true) sGen_3D.Segments_Cutoff("2".PSize());
            if (chkCutOff2.IsChecked == true) sGen_3D.Segments_Cutoff2(Config_SGen.CMBCUTOFFSIZE.PSize());
            string err = ""; sGen_3D.Segments_NewNodeNumbers(ref err);
            if (err != "") { MessageBox.Show(err, "Error", MessageBoxButton.OK, MessageBoxImage.Error); return; }
            frmSGenPlot.ShowPlot_Update();
            Lists_Update();
        }

        private void cmbCutoffSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbCutoffSize.SelectedItem == null) return;
            Config_SGen.CMBCUTOFFSIZE = cmbCutoffSize.SelectedItem.ToString();
        }

        #endregion

        #region Drawing and source tabs

        private REF_FILES_TBL SelectedSourceFile
        {
            get
            {
                if (lstFILE.SelectedItems.Count == 0) return null;
                return lstFILE.SelectedItems[lstFILE.SelectedItems.Count - 1] as REF_FILES_TBL;
            }
        }

        private void tbDrawing_Selected(object sender, RoutedEventArgs e)
        {
            ChkViewC2ISO_Click(null, null);
        }

        private void ChkViewC2ISO_Click(object sender, RoutedEventArgs e)
        {
            REF_FILES_TBL file = SelectedSourceFile;
            SPDF pDF = file == null ? null : file.sPDF as SPDF;
            if (pDF == null)
            {
                imgPDF.Source = null;
                return;
            }
            SPDF.Loadpdf(imgPDF, pDF.Path_sPDF, chkViewC2ISO.IsChecked.GetValueOrDefault(), pDF.IsC2ISO, pDF.IsWithDesignISO);
        }

        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the drawing flips between the C2 ISO and the design ISO.
            chkViewC2ISO.IsChecked = !chkViewC2ISO.IsChecked.GetValueOrDefault();
            ChkViewC2ISO_Click(null, null);
        }

        private void tbSource_Selected(object sender, RoutedEventArgs e)
        {
            REF_FILES_TBL file = SelectedSourceFile;
            if (file == null)
            {
                txtSource.Text = "";
            }
            else if (file.sPDF != null)
            {
                txtSource.Text = string.Join("\r\n", ((SPDF)file.sPDF).ISOSource_LStrings);
            }
            else if (File.Exists(file.FILE_PATH))
            {
                txtSource.Text = File.ReadAllText(file.FILE_PATH);
            }
            else
            {
                txtSource.Text = "";
            }
        }

        #endregion

        #region Data grids

        private void cmdGetGPIMs_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's OK stores the chosen cases and closes (Cancel stores nothing); the line
            // grid shows what it holds then.
            new FrmGPIMsLine(sGen_3D) { Owner = this }.ShowDialog();
            bool zeroDatatoShow = false;
            Grid_SGen.DisplayOption_LINE(grdLine, ref zeroDatatoShow, ref txtLineUnit);
        }

        private void cmdSupportApply_Click(object sender, RoutedEventArgs e)
        {
            // The edited support rows are written to the restraints and the user database.
            Grid_SGen.InCoOption_SUPPORT(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "inch" : "mm", true);
            Grid_SGen.GrdSupp_List_Create();
            Grid_SGen.Color_Updated_Supp = Grid_SGen.GrdSupp_Update_ColornUserVal(grdSupp);
            cmdSupportApply.IsEnabled = false;
            cmdSupportApply.Foreground = colorBlack;
            if (frmSGenPlot != null) frmSGenPlot.ShowPlot_Update();
        }

        private void grdSupp_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // The supports picked in the grid are picked in the plot as well.
            if (frmSGenPlot == null || sGen_3D.SUPP_3Ds == null) return;
            var tags = grdSupp.SelectedCells.Select(r => r.Item).OfType<GRD_SUPP>().Select(r => r.TAG).Distinct().ToList();
            var nodes = sGen_3D.REF_REST_TBLs.Where(r => tags.Contains(r.REST_TAG)).Select(r => r.REST_NODE).ToList();
            foreach (SUPP_3D s in sGen_3D.SUPP_3Ds)
            {
                s.IsSelected = nodes.Contains(s.NODE);
            }
        }

        private void tbFlange_GotFocus(object sender, RoutedEventArgs e)
        {
            if (chkNC3658.IsChecked.GetValueOrDefault() && grdFlange.ItemsSource == null) ShowFlangeLeakageData();
        }

        /// <summary>
        /// Fills the flange materials (yield stress at each operating temperature) and the bolts
        /// (bolt circle and bolt area per size and rating) of the flanges in the model, which the
        /// NC-3658 flange check of the conversion reads.
        /// </summary>
        public void UpdateFlangeLeakageData()
        {
            if (OPT_FMATL_TBL.LFMatls.Count == 0) FlangeMatl.ReadFMatls_SI(OPT_FMATL_TBL.LFMatls);

            sGen_3D.OPT_BMATL_TBLs.Clear();
            foreach (var flg in sGen_3D.CII_RIGID_TBLs.Where(r => r.RIGI_REF_RATI > 0).Select(r => new { r.RIGI_REF_PSIZE, r.RIGI_REF_RATI }).Distinct())
            {
                string nps = flg.RIGI_REF_PSIZE.PSize_NPS();
                double bcd = OPT_BMATL_TBL.Find_C_FN(nps, flg.RIGI_REF_RATI, EL_PRITERO.UNIT_L);
                double area = OPT_BMATL_TBL.Find_Ab_FN(nps, flg.RIGI_REF_RATI, EL_PRITERO.UNIT_L);
                // Sizes and ratings outside the tables (-1) are left out.
                if (bcd < 0 || area < 0) continue;
                sGen_3D.OPT_BMATL_TBLs.Add(new OPT_BMATL_TBL { BMATL_PSIZE = flg.RIGI_REF_PSIZE, BMATL_RATI = flg.RIGI_REF_RATI, BMATL_BCD = bcd, BMATL_AREA = area });
            }

            sGen_3D.OPT_FMATL_TBLs.Clear();
            var flanged = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_RBAUX > 0
                && sGen_3D.CII_RIGID_TBLs.Any(g => g.RIGI_ID == r.EL_RBAUX && g.RIGI_REF_RATI > 0)).ToList();
            foreach (var matcode in flanged.Select(r => r.EL_MATCODE).Distinct())
            {
                FlangeMatl fMatl = OPT_FMATL_TBL.LFMatls.FirstOrDefault(r => r.PMatls.Contains(matcode));
                if (fMatl == null) continue;
                string pipeMatl = sGen_3D.REF_MATL_TBLs.Where(r => r.MATL_ID == matcode).Select(r => r.MATL_DESC).FirstOrDefault() ?? matcode.ToString();
                var temps = flanged.Where(r => r.EL_MATCODE == matcode)
                    .SelectMany(r => new[] { r.EL_T1, r.EL_T2, r.EL_T3, r.EL_T4, r.EL_T5, r.EL_T6, r.EL_T7, r.EL_T8, r.EL_T9 })
                    .Where(t => t != 0).Distinct().OrderBy(t => t);
                foreach (double temp in temps)
                {
                    sGen_3D.OPT_FMATL_TBLs.Add(new OPT_FMATL_TBL
                    {
                        FMATL_PMATCODE = matcode,
                        FMATL_PIPE_MATL = pipeMatl,
                        FMatlDesc = fMatl.FMatlDesc,
                        FMatlDescYS = fMatl.FMatlDescYS,
                        FMATL_TEMP = temp,
                        FMATL_SY = OPT_FMATL_TBL.Find_SY_FN(fMatl.FMatlDescYS, temp, sGen_3D.INPUT_UNITS_TBL)
                    });
                }
            }
        }

        public void ShowFlangeLeakageData()
        {
            Grid_SGen.DisplayOption_FLANGE(grdFlange, sGen_3D.OPT_FMATL_TBLs, sGen_3D.INPUT_UNITS_TBL);
            Grid_SGen.DisplayOption_BOLT(grdBolt, sGen_3D.OPT_BMATL_TBLs, sGen_3D.INPUT_UNITS_TBL);
        }

        // The flange and bolt grids show values worked out from the model (all columns are
        // read-only): an edit is cancelled, Delete does nothing, and Ctrl+C copies the rows.
        private void grdFlange_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            e.Cancel = true;
        }

        private void grdBolt_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            e.Cancel = true;
        }

        private void grdFlange_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete) e.Handled = true;
        }

        private void grdBolt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete) e.Handled = true;
        }

        private void grdFlange_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                ApplicationCommands.Copy.Execute(null, grdFlange);
        }

        private void grdBolt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                ApplicationCommands.Copy.Execute(null, grdBolt);
        }

        private void grdFlange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The bolts of the flange sizes are shown for the selected material rows.
            lblStatus.Content = grdFlange.SelectedItems.Count == 0 ? "" :
                "Flange material: " + string.Join(", ", grdFlange.SelectedItems.OfType<OPT_FMATL_TBL>().Select(r => r.FMATL_FLANGE_MATL).Distinct());
        }

        private void grdBolt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lblStatus.Content = grdBolt.SelectedItems.Count == 0 ? "" :
                "Bolts: " + string.Join(", ", grdBolt.SelectedItems.OfType<OPT_BMATL_TBL>().Select(r => r.BMATL_NPS + "\" #" + r.BMATL_RATI));
        }

        #endregion

        #region Configs

        private void cmbConfigs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var config = cmbConfigs.SelectedItem as Custom_Config;
            // UpdateConfigList selects the current config again; that selection reads nothing.
            if (config == null || config.Name.ToUpper() == Config_SGen.CUSTOMCONFIG.ToUpper()) return;
            // The current config is saved (with its progress dialog) before the other is read.
            UpdateOptions(true);
            new FrmSavingConfigs(sGen_3D) { Owner = this }.ShowDialog();
            cmbConfigs.Tag = config.Name;
            // The [DEFAULT] read takes the active config's name from the settings.
            Config_SGen.ConfigSave("CUSTOMCONFIG", config.Name.ToUpper());
            Config_SGen.ConfigsRead(this, config.Name);
            OptionsShow();
            UpdateTitle();
        }

        private void cmdConfigNew_Click(object sender, RoutedEventArgs e)
        {
            string name = Microsoft.VisualBasic.Interaction.InputBox("Name of the new config:", "New Config", "");
            if (!IsValidConfigName(name)) return;
            UpdateOptions(true);
            Config_SGen.CUSTOMCONFIG = name.ToUpper();
            Config_SGen.ConfigsSaveXML(Path.Combine(Config_SGen.DFOLDER_MDB, name + ".config"));
            cmbConfigs.Tag = name;
            Config_SGen.UpdateConfigList();
            UpdateTitle();
        }

        private void cmdConfigDelete_Click(object sender, RoutedEventArgs e)
        {
            var config = cmbConfigs.SelectedItem as Custom_Config;
            if (config == null || config.Path == "-") return;
            if (MessageBox.Show("Do you want to delete the config [" + config.Name + "]?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
            File.Delete(config.Path);
            cmbConfigs.Tag = "[DEFAULT]";
            Config_SGen.ConfigSave("CUSTOMCONFIG", "[DEFAULT]");
            Config_SGen.ConfigsRead(this, "[DEFAULT]");
            Config_SGen.UpdateConfigList();
            OptionsShow();
            UpdateTitle();
        }

        private void cmdConfigRename_Click(object sender, RoutedEventArgs e)
        {
            var config = cmbConfigs.SelectedItem as Custom_Config;
            if (config == null || config.Path == "-") return;
            string name = Microsoft.VisualBasic.Interaction.InputBox("New name of the config:", "Rename Config", config.Name);
            if (name.ToUpper() == config.Name.ToUpper() || !IsValidConfigName(name)) return;
            File.Move(config.Path, Path.Combine(Path.GetDirectoryName(config.Path), name + ".config"));
            Config_SGen.CUSTOMCONFIG = name.ToUpper();
            cmbConfigs.Tag = name;
            Config_SGen.UpdateConfigList();
            UpdateTitle();
        }

        private void cmdConfigImport_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "S-Gen Config (*.config)|*.config", Title = "Import a Config" };
            if (dialog.ShowDialog() != true) return;
            string name = Path.GetFileNameWithoutExtension(dialog.FileName);
            if (!IsValidConfigName(name)) return;
            File.Copy(dialog.FileName, Path.Combine(Config_SGen.DFOLDER_MDB, name + ".config"));
            cmbConfigs.Tag = name;
            Config_SGen.ConfigsRead(this, name);
            Config_SGen.UpdateConfigList();
            OptionsShow();
            UpdateTitle();
        }

        private void cmdConfigExport_Click(object sender, RoutedEventArgs e)
        {
            var config = cmbConfigs.SelectedItem as Custom_Config;
            var dialog = new SaveFileDialog
            {
                Filter = "S-Gen Config (*.config)|*.config",
                Title = "Export the Config",
                FileName = config == null || config.Path == "-" ? "DEFAULT" : config.Name
            };
            if (dialog.ShowDialog() != true) return;
            UpdateOptions(true);
            Config_SGen.ConfigsSaveXML(dialog.FileName);
        }

        /// <summary>
        /// A config name must be a file name that is not taken, and not the default config's.
        /// </summary>
        private bool IsValidConfigName(string name)
        {
            if (name.Trim() == "") return false;
            string msg = "";
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) msg = "The name holds characters a file name cannot hold.";
            else if (name.ToUpper() == "DEFAULT" || name.ToUpper() == "[DEFAULT]") msg = "The name of the default config cannot be used.";
            else if (!Directory.Exists(Config_SGen.DFOLDER_MDB)) msg = "The folder for user entries does not exist.";
            else if (File.Exists(Path.Combine(Config_SGen.DFOLDER_MDB, name + ".config"))) msg = "A config of this name exists.";
            if (msg == "") return true;
            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        #endregion

        #region Options

        private void chk_IDF_PIPESPEC_Click(object sender, RoutedEventArgs e)
        {
            Config_SGen.CHK_IDF_PIPESPEC = chk_IDF_PIPESPEC.IsChecked.ToString();
        }

        private void chkNC3658_Click(object sender, RoutedEventArgs e)
        {
            Config_SGen.CHKNC3658 = chkNC3658.IsChecked.ToString();
            bool isChecked = chkNC3658.IsChecked.GetValueOrDefault();
            tbFlange.IsEnabled = isChecked && sGen_3D != null && sGen_3D.CII_EL_TBLs.Count > 0;
            if (tbFlange.IsEnabled)
            {
                UpdateFlangeLeakageData();
                ShowFlangeLeakageData();
            }
        }

        private void optPrjSpecDB_Click(object sender, RoutedEventArgs e)
        {
            // "4" reads the local project spec database, "3" uses none.
            bool isLocal = optLDT_Local.IsChecked.GetValueOrDefault();
            txtLDT_MDB.IsEnabled = isLocal;
            cmdFind_LDT.IsEnabled = isLocal;
            Config_SGen.PRJSPEC_FLAG = isLocal ? "4" : "3";
            if (isLocal && File.Exists(txtLDT_MDB.Text))
            {
                Config_SGen.PRJSPEC_MDB_PATH = txtLDT_MDB.Text;
                lblPRJSPECDB.Content = Path.GetFileName(txtLDT_MDB.Text);
                lblPRJ.Visibility = Visibility.Visible;
                lblPRJNO.Visibility = Visibility.Visible;
            }
            else
            {
                lblPRJSPECDB.Content = "N/A";
                lblPRJ.Visibility = Visibility.Collapsed;
                lblPRJNO.Visibility = Visibility.Collapsed;
            }
        }

        private TextBox ColorBoxOf(TextBox tperBox)
        {
            if (tperBox == txtColor1_TPer) return txtColor1;
            if (tperBox == txtColor2_TPer) return txtColor2;
            return txtColor3;
        }

        /// <summary>
        /// The transparency box beside a colour sets the colour's alpha: 0 % is opaque, 100 %
        /// clear. A value that is not a number from 0 to 100 is shown red and not applied.
        /// </summary>
        private void txtColor_TPer_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tperBox = (TextBox)sender;
            string text = tperBox.Text.Replace("%", "").Trim();
            if (!text.IsNumeric() || text.ToDouble() < 0 || text.ToDouble() > 100)
            {
                tperBox.Foreground = Brushes.Red;
                return;
            }
            tperBox.Foreground = Brushes.Black;
            TextBox colorBox = ColorBoxOf(tperBox);
            Color color = (colorBox.Background as SolidColorBrush).Color;
            color.A = (byte)Math.Round(255 * (1 - text.ToDouble() / 100));
            colorBox.Background = new SolidColorBrush(color);
        }

        private void txtColor_TPer_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter shows the value as the colour now holds it.
            if (e.Key != Key.Enter) return;
            var tperBox = (TextBox)sender;
            TextBox colorBox = ColorBoxOf(tperBox);
            tperBox.TextChanged -= txtColor_TPer_TextChanged;
            tperBox.Text = Options_IFC.GetTransparancyPercentage((colorBox.Background as SolidColorBrush).Color);
            tperBox.Foreground = Brushes.Black;
            tperBox.TextChanged += txtColor_TPer_TextChanged;
        }

        #endregion

        #region Reference model

        private void bworker2_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProgress.Value = e.ProgressPercentage;
            if (e.UserState != null) lblStatus.Content = e.UserState;
        }

        private void bworker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            dtimer.Stop(); dtimer.Tag = "";
            pbProgress.Value = 0;
            cmdAppendReference.IsEnabled = true;
            if (e.Error != null || e.Cancelled)
            {
                string msg = e.Error != null ? e.Error.Message : (sGen_CII != null ? sGen_CII.ErrMsg : "");
                lblStatus.Content = msg != "" ? "Error..." : "Cancelled by user...";
                if (msg != "") MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                sGen_CII = null;
                if (frmSGenPlot != null) frmSGenPlot.sGen_CII = null;
                return;
            }
            lblStatus.Content = "Reading the reference model is complete...";
            // The plot draws, shifts and compares the reference it holds.
            if (frmSGenPlot == null) ResetfrmSGenPlot();
            frmSGenPlot.sGen_CII = sGen_CII;
            if (sGen_CII != null) frmSGenPlot.ShowPlot_SGenCII(SGenRunMode);
            else if (sGenM != null) frmSGenPlot.ShowPlot_SGenM();
            frmSGenPlot.chkShowReference.IsChecked = true;
            ShowComparisonTable();
        }

        /// <summary>
        /// Lists where the working (3D) model differs from the reference model by node position
        /// (ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord): layout changes at its elbows,
        /// reducers and reducing flanges, and support changes against the reference's supports.
        /// The working supports are those of REF_REST_TBLs, which a load fills. Runs on bworker2's
        /// thread, so it reads tables only.
        /// </summary>
        public void CreateComparisonTable()
        {
            CNG_POINT_TBLs.Clear();
            if (sGen_3D == null) return;
            var references = new List<object>();
            if (sGen_CII != null && sGen_CII.CII_EL_TBLs.Count > 0)
            {
                references.Add(new SReport(NorthDir) { CII_COOR_TBLs = sGen_CII.CII_COOR_TBLs, CII_EL_TBLs = sGen_CII.CII_EL_TBLs, CII_REST_TBLs = sGen_CII.CII_REST_TBLs });
            }
            else if (sPDFs_Ref != null)
            {
                references.AddRange(sPDFs_Ref.Select(r => (object)r.sReport ?? r.sGenM).Where(r => r != null));
            }
            var working = new SReport(NorthDir)
            {
                CII_COOR_TBLs = sGen_3D.CII_COOR_TBLs,
                CII_EL_TBLs = sGen_3D.CII_EL_TBLs,
                CII_REST_TBLs = sGen_3D.REF_REST_TBLs.Select(r => new CII_REST_TBL { REST_NODE = r.REST_NODE, REST_TYPE = r.REST_TYPE }).ToList()
            };
            ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.DesignVSStress, "", NorthDir, EL_PRITERO.UNIT_L, references, working, CNG_POINT_TBLs, out _, out _);
        }

        /// <summary>
        /// Shows the differences between the working and the reference model in the plot's list.
        /// </summary>
        public void ShowComparisonTable()
        {
            if (frmSGenPlot == null) return;
            frmSGenPlot.lstComparison.ItemsSource = null;
            frmSGenPlot.lstComparison.ItemsSource = CNG_POINT_TBLs.OrderBy(r => r.CNG_ID);
            bool isShown = CNG_POINT_TBLs.Count > 0;
            frmSGenPlot.lstComparison.Visibility = isShown ? Visibility.Visible : Visibility.Collapsed;
            frmSGenPlot.colWidht2.Width = isShown ? new GridLength(5, GridUnitType.Pixel) : new GridLength(0, GridUnitType.Pixel);
            frmSGenPlot.colWidht3.Width = isShown ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
        }

        /// <summary>
        /// Reads a CAESAR II report (.out) as the reference model through bworker2.
        /// </summary>
        private void proceedC2Report(string c2ReportPath, List<string> lstrings, bool isForRevision)
        {
            // bworker2 reads the report's lines by the report reader (TableFill_*_CAESARII); the
            // caller has set the source type to C2Report.
            if (lstrings == null) lstrings = File.ReadAllLines(c2ReportPath).ToList();
            sGen_CII.OutFN = c2ReportPath;
            StartReadingReference(lstrings);
        }

        /// <summary>
        /// Reads a CAESAR II input (.cii) as the reference model through bworker2.
        /// </summary>
        private void proceedCII(string ciiPath)
        {
            // The caller has set the source type to CII, which bworker2 reads with SGen.ReadCII.
            sGen_CII.OutFN = ciiPath;
            StartReadingReference(File.ReadAllLines(ciiPath).ToList());
        }

        /// <summary>
        /// Reads sPDFs (or the ISO sources and reports they stand for) as the reference model:
        /// each is opened here and bworker2 builds its report or 3D model.
        /// </summary>
        private async void proceedsPDFsAsync(List<string> paths)
        {
            sPDFs_Ref = new List<SPDF>();
            int fileId = 0;
            foreach (string path in paths)
            {
                var spdf = new SPDF(path) { FILE_ID = ++fileId, NorthDir = NorthDir };
                // An ISO source picked as reference is its own ISO source (no sPDF holds it).
                if (!path.ToUpper().EndsWith(".SPDF")) spdf.Path_ISOSource = path;
                sPDFs_Ref.Add(spdf);
            }
            // The sPDFs' attributes give their ISO source, stress report and original supports.
            await SPDF.ReadsPDFsAsync(sPDFs_Ref.Where(r => r.Path_ISOSource == "").ToList());
            // sPDFs holding stress reports are compared as stress models, others as 3D models.
            if (sPDFs_Ref.Any(r => r.StrSReport != null && r.StrSReport != ""))
            {
                sGen_CII = new SGen(Config_SGen) { SourceFileType = FileTypes.SPDF };
                sGenM = null;
            }
            else
            {
                sGenM = new RalleTro.S_GenM.SGenM(NorthDir);
                sGen_CII = null;
            }
            StartReadingReference(null);
        }

        private void StartReadingReference(List<string> lstrings)
        {
            cmdAppendReference.IsEnabled = false;
            pbProgress.Value = 0;
            lblStatus.Content = "Reading the reference model...";
            dtimer.Tag = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            dtimer.Start();
            bworker2.RunWorkerAsync(lstrings);
        }

        #endregion
    }
}
