/*
 * Renames stress sketches in the output folder so each takes its row's SORT number as a prefix,
 * and renames them back when the smart update is switched off. The checkbox handler stores the
 * flag on REF_FILES_TBL, runs UpdateStressSketch or RecoverStressSketch over sGen_3D's rows, then
 * refreshes the list, puts back the selection and plot mode, and sets column widths. Each method
 * has two paths, chosen by the first non-equipment row's FILE_NAME. For .SPDF, each row's own file
 * is renamed and its SPDF object is told the new path. Otherwise, PDFs in the folder are matched
 * to rows by name. SKETCH_CURRENT_PATH records where each row's sketch now sits and links the two
 * methods. The same class also clears the user database tables and exports or imports the support
 * mapping table.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using File = System.IO.File;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Prefixes are SORT padded to three digits, so SORT 7 gives "007_". Equipment rows are
        /// skipped. In the PDF path, rows are matched and SKETCH_CURRENT_PATH is set even when
        /// IsSmartSSUpdate is off; only the file moves need the flag.
        /// </summary>
        public void UpdateStressSketch(List<REF_FILES_TBL> REF_FILES_TBLs, string folderName, SGen _sGen)
        {
            // Rename
            if (Path.GetExtension(REF_FILES_TBLs.Where(r => r.IsEquipment == false).First().FILE_NAME.ToUpper()) == ".SPDF")
            {
                foreach (REF_FILES_TBL refTbl in REF_FILES_TBLs.Where(r => r.IsEquipment == false))
                {
                    string sketchPath = Path.Combine(folderName, refTbl.FILE_NAME.GetOriginalISOName());
                    if (REF_FILES_TBL.IsSmartSSUpdate)
                    {
                        // For example, SORT 12 and original name "A.SPDF" give "012_A.sPDF" in the
                        // folder. Replace is case-sensitive, so only an upper-case ".SPDF" becomes
                        // ".sPDF".
                        string oPath = Path.Combine(folderName, refTbl.SORT.ToString("000") + "_" + refTbl.FILE_NAME.GetOriginalISOName()).Replace(".SPDF", ".sPDF");
                        // If the target already exists, no move is tried and the existing file is
                        // adopted by the File.Exists check below.
                        if (!File.Exists(oPath))
                        {
                            if (!MyFunctions.IsFileExistsAndInUsebyOther(sketchPath))
                            {
                                string sPath = Path.Combine(folderName, refTbl.FILE_NAME);
                                try
                                {
                                    // A failed move is silently ignored; the later
                                    // File.Exists(oPath) check then decides whether the row
                                    // switches to the new name.
                                    File.Move(sPath, oPath);
                                    refTbl.FILE_PATH = oPath;
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                MessageBox.Show("[" + Path.GetFileName(sketchPath) + "] could not be renamed to " + Path.GetFileName(oPath) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        // Runs whether the file was just moved or was already there, so the SPDF
                        // object and SKETCH_CURRENT_PATH follow the file on disk.
                        if (File.Exists(oPath))
                        {
                            (refTbl.sPDF as SPDF).ReNameTo(oPath);
                            refTbl.SKETCH_CURRENT_PATH = oPath;
                        }
                    }
                }
            }
            else
            {
                // Every *.pdf directly in the folder becomes a candidate sketch, with its path
                // upper-cased.
                string[] pdfFiles = Directory.GetFiles(folderName, "*.pdf", SearchOption.TopDirectoryOnly);
                List<StressSketch> stressSketches = new List<StressSketch>();
                // With no PDFs, the method returns without touching any row, so earlier
                // SKETCH_CURRENT_PATH values stay.
                if (pdfFiles.Count() == 0) return;
                foreach (string pdfFilePath in pdfFiles)
                {
                    stressSketches.Add(new StressSketch() { Sketch_Path = pdfFilePath.ToUpper() });
                }
                char idDelimeter = SPDF.GetDelimiterforID(REF_FILES_TBLs.Where(r => r.IsEquipment == false).Select(r => r.FILE_PATH).ToList(), 90d);
                bool isOldVersion = false;

                // isOldVersion is set only when every non-equipment row's upper-cased FILE_NAME2,
                // cut at the delimiter, gives "-PCF" from Right(4); a single row without it turns
                // the mode off for all rows.
                if (REF_FILES_TBLs.Where(r => r.IsEquipment == false && r.FILE_NAME2.ToUpper().Split(idDelimeter).First().Right(4) == "-PCF").Count() == REF_FILES_TBLs.Where(r => r.IsEquipment == false).Count())
                {
                    isOldVersion = true;
                }
                // Rows are taken longest FILE_NAME first, and each matched sketch leaves the
                // candidate list. Longer names therefore claim their sketches before a shorter
                // name's looser prefix match could take them.
                foreach (REF_FILES_TBL refTbl in REF_FILES_TBLs.Where(r => r.IsEquipment == false).OrderByDescending(r => r.FILE_NAME.Length))
                {
                    string txtFileName = refTbl.FILE_NAME2;

                    if (isOldVersion)
                        txtFileName = txtFileName.Split(idDelimeter).First().Split(new string[] { "-PCF" }, StringSplitOptions.None).First();

                    // Up to four tries follow, each looser than the one before: the exact name;
                    // both names cut at the delimiter; the sketch name with hyphens removed and
                    // cut; then a sketch name starting with the text. Tries two to four accept
                    // only a single match, so an ambiguous name leaves the row unmatched.
                    StressSketch stressSketch = stressSketches.Where(r => r.SketchNameWithoutPrefix == txtFileName).FirstOrDefault();

                    // From here on, txtFileName is the part before the delimiter, for all later
                    // tries.
                    if (stressSketch == null) txtFileName = txtFileName.Split(idDelimeter).First();
                    if (stressSketch == null)
                    {
                        IEnumerable<StressSketch> results = stressSketches.Where(r => r.SketchNameWithoutPrefix.Split(idDelimeter).First() == txtFileName);
                        if (results.Count() == 1) stressSketch = results.First();
                    }
                    if (stressSketch == null)
                    {
                        // Hyphens are removed only from the sketch name, so a sketch "AB-12"
                        // matches a row text "AB12".
                        IEnumerable<StressSketch> results = stressSketches.Where(r => r.SketchNameWithoutPrefix.Replace("-", "").Split(idDelimeter).First() == txtFileName);
                        if (results.Count() == 1) stressSketch = results.First();
                    }
                    if (stressSketch == null)
                    {
                        IEnumerable<StressSketch> results = stressSketches.Where(r => r.SketchNameWithoutPrefix.StartsWith(txtFileName));
                        if (results.Count() == 1) stressSketch = results.First();
                    }
                    if (stressSketch != null)
                    {
                        refTbl.SKETCH_CURRENT_PATH = stressSketch.Sketch_Path;
                        // For example, folder "C:\D", SORT 3 and sketch name "X" give
                        // "C:\D\003_X.PDF"; the parts are joined with a literal backslash.
                        string newPath = folderName + "\\" + refTbl.SORT.ToString("000") + "_" + stressSketch.SketchNameWithoutPrefix + ".PDF";
                        // If newPath already exists, nothing is moved and the row keeps the
                        // sketch's found path.
                        if (REF_FILES_TBL.IsSmartSSUpdate && !File.Exists(newPath))
                        {
                            try
                            {
                                File.Move(stressSketch.Sketch_Path, newPath);
                                refTbl.SKETCH_CURRENT_PATH = newPath;
                            }
                            catch
                            {
                                refTbl.SKETCH_CURRENT_PATH = stressSketch.Sketch_Path;
                            }
                        }
                        // Removal means each sketch is assigned to at most one row.
                        stressSketches.Remove(stressSketch);
                    }
                    else
                    {
                        // An empty path marks the row as having no sketch; RecoverStressSketch
                        // skips such rows.
                        refTbl.SKETCH_CURRENT_PATH = "";
                    }
                }
            }
        }
        /// <summary>
        /// Undoes UpdateStressSketch. sPDF files go back to their original ISO names in their
        /// current directory; PDF sketches go back to SKETCH_ORIGINAL_PATH.
        /// </summary>
        public void RecoverStressSketch(List<REF_FILES_TBL> REF_FILES_TBLs)
        {
            if (Path.GetExtension(REF_FILES_TBLs.Where(r => r.IsEquipment == false).First().FILE_NAME).ToUpper() == ".SPDF")
            {
                MessageBox.Show("sPDF files will be renamed to the original names.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                foreach (REF_FILES_TBL refTbl in REF_FILES_TBLs.Where(r => r.IsEquipment == false))
                {
                    string sPath = (refTbl.sPDF as SPDF).Path_sPDF;
                    string oPath = Path.Combine(Path.GetDirectoryName(sPath), refTbl.FILE_NAME.GetOriginalISOName());
                    // A path that already equals the target, ignoring case, counts as renamed, so
                    // the SPDF object is still pointed at oPath.
                    bool isRenamed = sPath.ToUpper() == oPath.ToUpper();

                    if (sPath.ToUpper() != oPath.ToUpper())
                    {
                        if (File.Exists(oPath))
                        {
                            // Only a Yes deletes the existing file. On No, oPath still exists, so
                            // the move is skipped and the row keeps its prefixed name.
                            MessageBoxResult result = MessageBox.Show("[" + refTbl.FILE_NAME.GetOriginalISOName() + "] already exists.\r\nDo you want replace it?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    // If the delete fails, oPath still exists, so the move below
                                    // is skipped. The sPDF object then keeps its current name.
                                    File.Delete(oPath);
                                }
                                catch
                                {
                                    MessageBox.Show("[" + refTbl.FILE_NAME.GetOriginalISOName() + "] could not be deleted.\r\nCheck if it is being used by other application.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                        if (!File.Exists(oPath))
                        {
                            // A failed move leaves the sPDF object under its current name.
                            try
                            {
                                File.Move(sPath, oPath);
                                refTbl.FILE_PATH = oPath;
                                isRenamed = true;
                            }
                            catch
                            {
                                MessageBox.Show("[" + Path.GetFileName(sPath) + "] could not be renamed to " + Path.GetFileName(oPath) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                    // True when the file was already at oPath or the move succeeded; a failed move
                    // leaves the SPDF object and SKETCH_CURRENT_PATH unchanged.
                    if (isRenamed)
                    {
                        (refTbl.sPDF as SPDF).ReNameTo(oPath);
                        refTbl.SKETCH_CURRENT_PATH = oPath;
                    }
                }
            }
            else
            {
                // Only rows with a recorded sketch take part; if none have one, no message is
                // shown.
                if (REF_FILES_TBLs.Where(r => r.IsEquipment == false && string.IsNullOrEmpty(r.SKETCH_CURRENT_PATH) == false).Count() > 0)
                {
                    MessageBox.Show("Stress Sketches will be renamed to the original names.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    foreach (REF_FILES_TBL refTbl in REF_FILES_TBLs.Where(r => r.IsEquipment == false && string.IsNullOrEmpty(r.SKETCH_CURRENT_PATH) == false))
                    {
                        // Rows whose sketch is missing on disk, or is already at its original
                        // path, are skipped. The path comparison here is case-sensitive.
                        if (File.Exists(refTbl.SKETCH_CURRENT_PATH) && refTbl.SKETCH_CURRENT_PATH != refTbl.SKETCH_ORIGINAL_PATH)
                        {
                            try
                            {
                                File.Move(refTbl.SKETCH_CURRENT_PATH, refTbl.SKETCH_ORIGINAL_PATH);
                                refTbl.SKETCH_CURRENT_PATH = refTbl.SKETCH_ORIGINAL_PATH;
                            }
                            catch
                            {
                                MessageBox.Show("[" + Path.GetFileName(refTbl.SKETCH_CURRENT_NAME) + "] could not be renamed to " + Path.GetFileName(refTbl.SKETCH_ORIGINAL_NAME) + ".\rThe File may be used by other program.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
        }

        #region EVENTS Related with Tab 'Smart Update'
        /// <summary>
        /// The selected rows and the plot's SelectionMode are copied before Lists_Update so they
        /// can be put back afterwards.
        /// </summary>
        private void ChkSmartSSUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FrmSGenPlot.SelectionModes prevMode = frmSGenPlot.SelectionMode;
            List<REF_FILES_TBL> selectedRefs = new List<REF_FILES_TBL>();
            if (this.lstFILE.SelectedItems.Count > 0)
            {
                foreach (REF_FILES_TBL mainData in this.lstFILE.SelectedItems)
                {
                    selectedRefs.Add(mainData);
                }
            }
            // The static flag also controls whether UpdateStressSketch moves files.
            REF_FILES_TBL.IsSmartSSUpdate = (bool)(sender as CheckBox).IsChecked;
            if (REF_FILES_TBL.IsSmartSSUpdate)
            {
                // Sketches are looked up and renamed in Config_SGen.DFOLDER.
                UpdateStressSketch(sGen_3D.REF_FILES_TBLs, Config_SGen.DFOLDER, sGen_3D);
            }
            else
            {
                RecoverStressSketch(sGen_3D.REF_FILES_TBLs);
            }
            Lists_Update();
            frmSGenPlot.SelectionMode = prevMode;
            if (selectedRefs.Count > 0)
            {
                foreach (REF_FILES_TBL selectedFile in selectedRefs)
                {
                    this.lstFILE.SelectedItems.Add(selectedFile);
                }
            }
            if (chkSmartSSUpdate.IsChecked == true)
            {
                AdjustColumnWidthforlistFILE();
            }
            ShowComparisonTable();
        }
        /// <summary>
        /// Hides every column by setting its width to 0, then sets NaN, which auto-sizes a WPF
        /// GridViewColumn, on columns whose upper-cased header contains a key. In conversion mode
        /// the keys are "MODIFIED DATE" and "FILE NAME". Otherwise they are "ORDER" and "FILE
        /// NAME", plus "ISO NAME" only for IDF or PCF files, and headers with "+" only when
        /// sGen_CII is set.
        /// </summary>
        public void AdjustColumnWidthforlistFILE()
        {
            foreach (GridViewColumn col in (this.lstFILE.View as GridView).Columns)
            {
                col.Width = 0;
                string txtColName = "";
                if(SGenRunMode == SGenRunModes.ConversionMode)
                {
                    txtColName = col.Header.ToString().ToUpper();
                    if (txtColName.Contains("MODIFIED DATE") || txtColName.Contains("FILE NAME"))
                    {
                        col.Width = double.NaN;
                    }
                }
                else
                {
                    txtColName = col.Header.ToString().ToUpper();
                    if (txtColName.Contains("ORDER") || txtColName.Contains("FILE NAME"))
                    {
                        col.Width = double.NaN;
                    }
                    else if(txtColName.Contains("ISO NAME"))
                    {
                        if (Config_SGen.FILE_TYPE == "IDF" || Config_SGen.FILE_TYPE == "PCF")
                        {
                            col.Width = double.NaN;
                        }
                    }
                    else if (txtColName.Contains("+"))
                    {
                        if (sGen_CII != null)
                        {
                            col.Width = double.NaN;
                        }
                    }
                }
            }
            // Refresh redraws the rows with the new widths.
            this.lstFILE.Items.Refresh();
        }
        #endregion

        #region EVENTS - UserData
        /// <summary>
        /// With no user database connection, the "64-bit" mark in SGen.ThisVer is compared with the
        /// Office architecture. A warning appears only on a mismatch, and an InStr result of 0
        /// counts as not found.
        /// </summary>
        private void CmdResetUserData_Click(object sender, RoutedEventArgs e)
        {
            if (sGen_3D.ConnDB_User == null)
            {
                string warningMsg = "";
                string osArch = RalleTro.Tools.MyFunctions.GetOfficeVersion();
                if (SGen.ThisVer.InStr("64-bit") > 0 && osArch != "X64")
                {
                    warningMsg = "Please install 32-bit S-Gen#.";
                    MessageBox.Show(warningMsg , "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (SGen.ThisVer.InStr("64-bit") == 0 && osArch == "X64")
                {
                    warningMsg = "Please install 64-bit S-Gen#.";
                    MessageBox.Show(warningMsg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                MessageBoxResult SaveConfirm = MessageBox.Show("Do you want to reset all user data saved in your computer?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (SaveConfirm == MessageBoxResult.OK)
                {
                    // The five deletes run one after another on the shared connection. An
                    // exception stops the sequence, and tables already deleted stay empty.
                    OleDbCommand cmd_User = new OleDbCommand();
                    cmd_User.Connection = sGen_3D.ConnDB_User;
                    cmd_User.CommandText = "Delete * From USER_LINE_TBL";
                    cmd_User.ExecuteNonQuery();
                    cmd_User.CommandText = "Delete * From USER_PIPE_TBL";
                    cmd_User.ExecuteNonQuery();
                    cmd_User.CommandText = "Delete * From USER_RB_TBL";
                    cmd_User.ExecuteNonQuery();
                    cmd_User.CommandText = "Delete * From USER_REST_TBL";
                    cmd_User.ExecuteNonQuery();
                    cmd_User.CommandText = "Delete * From USER_REST_MAPP_TBL";
                    cmd_User.ExecuteNonQuery();
                    MessageBox.Show("User data have been reset.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void mnuExportSuppMap_Click(object sender, RoutedEventArgs e)
        {
            string warningMsg = "";
            // warningMsg is filled by reference and shown only when non-empty.
            sGen_3D.Export_Support_MappTable(ref warningMsg);
            if(warningMsg != "")
            {
                MessageBox.Show(warningMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void mnuImportSuppMap_Click(object sender, RoutedEventArgs e)
        {
            string warningMsg = "";
            // Same pattern as the export; the true argument is passed to Import_Support_MappTable
            // unchanged.
            sGen_3D.Import_Support_MappTable(ref warningMsg,true);
            if (warningMsg != "")
            {
                MessageBox.Show(warningMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }


        #endregion

    }
}
