/*
 * Handles the keyboard, list, combo-box and menu events of the plot window that drive how sPDF
 * files are managed and viewed. Most handlers work on the shared `sReport` model and the `sPDFs`
 * collection, then refresh the lists and combos on both this window and the main `frmSReport`
 * form. Several handlers copy a check state to the matching control on `frmSReport` and then call
 * that form's own handler, so the logic runs in one place. Assigning elements through the sPDF
 * combo flags both the new owner and the previous owners for update before the boundary and match
 * data are recomputed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using System.Windows.Controls.Primitives;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReportPlotView.xaml
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Full shortcuts work only when at least one element row has `EL_REF_AVAIL` and
            // neither manual annotation text box has focus, so typing letters there does not
            // change the view. Otherwise only Visual Check mode gets the camera keys.
            if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Count() > 0 && txtRigidSupportAnnotationManual.IsFocused == false && txtSpringSupportAnnotationManual.IsFocused == false)
            {
                // WPF reports F10 as a system key, so it is read from `SystemKey` rather than
                // `Key`. F10 restores the isometric (-1,-1,-1) view from the origin.
                if (e.SystemKey == Key.F10)
                {

                    MainViewPort.SetView(new Point3D(0, 0 ,0), new Vector3D(-1,-1,-1), new Vector3D(0,1,0), 0);
                    ZoomAll(1);
                }                
                else if (e.Key == Key.X)
                {
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.Y)
                {
                    // The small X component keeps the look direction from being exactly parallel
                    // to the (0,1,0) up vector. A parallel pair would leave the camera orientation
                    // undefined.
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0.001, -1, 0), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.Z)
                {
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.F)
                {
                    // Null arguments are passed because these command handlers are called directly
                    // instead of through command routing.
                    FindElementCommand_Executed(null, null);
                }
                else if (e.Key == Key.C)
                {
                    // The `MyCommands` value passed as the sender tells the shared handler which
                    // display option to toggle.
                    ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
                }
                else if (e.Key == Key.N)
                {
                    SmartViewOption_Click(MyCommands.ShowNodes, e);
                }
                else if (e.Key == Key.L)
                {
                    SmartViewOption_Click(MyCommands.ShowLoads, e);
                }
                else if (e.Key == Key.D)
                {
                    SmartViewOption_Click(MyCommands.ShowDisplacements, e);
                }
                else if (e.Key == Key.S)
                {
                    SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
                }
                else if (e.Key == Key.O)
                {
                    SmartViewOption_Click(MyCommands.ShowColumns, e);
                }
                else if (e.Key == Key.I)
                {
                    SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
                }
                else if (e.Key == Key.H)
                {
                    SmartViewOption_Click(MyCommands.ShowHotDeformed, e);
                }
                else if (e.Key == Key.Add)
                {
                    IncreaseTextSizeCommand_Executed(null, null);
                }
                else if (e.Key == Key.Subtract)
                {
                    DecreaseTextSizeCommand_Executed(null, null);
                }                
                
                // Escape cancels a pending two-bend coordinate shift only after confirmation.
                // Reset takes the bends and the S-Gen model lines off the view, and clearing the
                // field ends shift mode.
                if(shiftStressModel!=null && e.Key == Key.Escape)
                {
                    // This `if` stands apart from the key chain above, so Escape is checked on
                    // every key press while a shift is pending.
                    MessageBoxResult result = MessageBox.Show("Do you want to cancel shifting coordinates by matching two bends?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        shiftStressModel.Reset(this.SortViewPort, eL_3DMs_sGenMs, sUPP_3DMs_sGenMs);
                        shiftStressModel = null;
                    }
                }
            }
            else if (frmSReport.SReportRunMode == SReportRunModes.VisualCheck)
            {
                // Visual Check mode gets only the camera keys F10, X, Y and Z. It has no toggles,
                // find, text size or Escape handling.
                if (e.SystemKey == Key.F10)
                {

                    MainViewPort.SetView(new Point3D(0, 0, 0), new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.X)
                {
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.Y)
                {
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0.001, -1, 0), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
                else if (e.Key == Key.Z)
                {
                    MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 0);
                    ZoomAll(1);
                }
            }
        }
        private void CmdShiftfromFromNode_Click(object sender, RoutedEventArgs e)
        {
            // The element number comes from the text box. An empty box stops here, before
            // `ToInt32` would run on an empty string.
            if (txtEL_FROM.Text == "")
            {
                MessageBox.Show("Select a element first.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var copyList = sPDFs;
            var frm = new FrmCoordShift(this.sReport, txtEL_FROM.Text.ToInt32(), copyList);
            frm.ShowDialog();
            // The follow-up runs only when the shift dialog reports that it changed data.
            // Cancelling or closing without changes leaves the model as it was.
            if(frm.IsDataChanged)
            {
                FollowUpforShiftedCoordinates(null);
            }
        }

        private void CmdShiftfromToNode_Click(object sender, RoutedEventArgs e)
        {
            if (txtEL_TO.Text == "")
            {
                MessageBox.Show("Select a element first.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var copyList = sPDFs;
            var frm = new FrmCoordShift(this.sReport, txtEL_TO.Text.ToInt32(), copyList);
            frm.ShowDialog();
            if (frm.IsDataChanged)
            {
                FollowUpforShiftedCoordinates(null);
            }
        }

        private void CmforlstsPDFs_Layout_Changed_Click(object sender, RoutedEventArgs e)
        {
            // The check mark is flipped by hand and then copied to the main form's checkbox. The
            // main form's click handler then applies the change from that checkbox state.
            cmforlstsPDFs_Layout_Changed.IsChecked = !cmforlstsPDFs_Layout_Changed.IsChecked;
            frmSReport.chkLayoutChanged.IsChecked = cmforlstsPDFs_Layout_Changed.IsChecked;
            frmSReport.ChkLayoutChanged_Click(null, null);
        }

        private void CmforlstsPDFs_Support_Changed_Click(object sender, RoutedEventArgs e)
        {

            // Mirrors the layout-changed toggle above, but for the support-changed flag.
            cmforlstsPDFs_Support_Changed.IsChecked = !cmforlstsPDFs_Support_Changed.IsChecked;
            frmSReport.chkSupportChanged.IsChecked = cmforlstsPDFs_Support_Changed.IsChecked;
            frmSReport.ChkSupportChanged_Click(null, null);
        }
        
        public void CmbsPDF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string name_sPDF2 = "";

            // Items may carry a "✦" marker. It is removed so the name can be compared with
            // `Name_sPDF2` and the fixed menu entries.
            if ((sender as ComboBox).SelectedItem == null || sReport == null) return;

            name_sPDF2 = (sender as ComboBox).SelectedItem.ToString().Replace("✦", "").Trim();

            // 1. "Create a blank sPDF" 선택 시 파일 생성 및 로딩
            if (name_sPDF2 == "Create a blank sPDF")
            {
                // The dialog opens in the first sPDF's folder, or in the user's Personal folder
                // when none exist yet.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "sPDF (*.sPDF)|*.sPDF",
                    InitialDirectory = (sPDFs.Count > 0)
                        ? sPDFs.First().Path_sPDF
                        : Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                };

                if (saveFileDialog.ShowDialog() != true) return;

                // The new ID is one more than the largest existing ID, so gaps are never reused.
                // For example, IDs 0, 3 and 5 give 6, and an empty list gives 0.
                int newFileId = (sPDFs.Count > 0) ? sPDFs.Max(r => r.FILE_ID) + 1 : 0;
                var newsPDF = new RalleTro.SPDF(saveFileDialog.FileNames[0])
                {
                    FILE_ID = newFileId,
                    LEVEL = "1",
                    IsWithISOSource = false,
                    IsWithDesignISO = false,
                    NorthDir = sReport.NorthDir
                };

                sPDFs.Add(newsPDF);
                // The file is registered both in the window's list and in the report's reference
                // table under the same `FILE_ID`, so element references can resolve to it.
                sReport.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = newFileId, FILE_PATH = saveFileDialog.FileNames[0], sPDF = newsPDF });

                RalleTro.SPDF.CreateBlnksPDF(saveFileDialog.FileNames[0]);

                lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_PDF2);
                frmSReport.lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF2);
                RalleTro.SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
                RalleTro.SPDF.UpdateComboBoxforsPDFs(cmbsPDF2, sPDFs);
                RalleTro.SPDF.UpdateComboBoxforsPDFs(frmSReport.cmbsPDF, sPDFs);
                // This handler is subscribed to `cmbsPDF` (see the unhook near the end), so this
                // assignment can raise it again with the new file's name when the selection
                // changes.
                cmbsPDF.SelectedItem = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileNames[0]).ToUpper();
                // When this is the first sPDF, the list source is set again and the main form
                // rebuilds its plot-window list.
                if (sPDFs.Count == 1)
                {
                    lstsPDFs.ItemsSource = sPDFs.OrderBy(r => r.Name_sPDF);
                    frmSReport.ShowsPDFListforPlotWindow();
                    lstsPDFs.Items.Refresh();
                }
                lstsPDFs.SelectedItem = sPDFs.Last();
                return;
            }

            // 2. 선택한 PDF에 요소 할당
            if (MessageBox.Show($"Do you want to assign selected elements to the sPDF,\r[{(sender as ComboBox).SelectedItem}].",
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // EL_3DM에서 선택된 요소 뽑기
            var eL_IDs = sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_ID).ToList();
            // The list of selected element IDs is handed to the report, which uses it to add
            // hidden bend elements.
            sReport.AddHiddenBendElements(eL_IDs);

            // The files that currently own these elements are captured before any reassignment.
            // This lets the former owners be flagged for update later. Reading them after the loop
            // below would return only the new file ID.
            var fILE_IDs_for_Losers = sReport.CII_EL_TBLs
                .Where(r => eL_IDs.Contains(r.EL_ID))
                .Select(r => r.EL_REF_FID)
                .Distinct()
                .ToList();

            // 3. 대상 PDF 찾기
            if (name_sPDF2 == "No sPDF")
            {
                // "No sPDF" takes the elements off any file. Line numbers and loads are then
                // recomputed for these element IDs instead of for one file.
                frmSReport.Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_REFsPDF(eL_IDs);
            }
            else if (sPDFs.FirstOrDefault(r => r.Name_sPDF2 == name_sPDF2) is RalleTro.SPDF associatedsPDF)
            {
                var els = sReport.EL_3DMs.Where(r => eL_IDs.Contains(r.EL_ID)).ToList();

                // 필요시 라인넘버 할당
                if (associatedsPDF.SHOW_LINE_NO == "N/A")
                {
                    frmSReport.AssignLineNumbersfromElementTosPDF(els, associatedsPDF);
                }

                // EL_TBL에 참조 갱신
                foreach (var el in els)
                    el.EL_TBL.EL_REF_FID = associatedsPDF.FILE_ID;

                // 변경 필요 상태
                sPDFs.Where(r => r.FILE_ID == associatedsPDF.FILE_ID).First().IsTobeUpdated = true;

                // 라인/로드 업데이트
                frmSReport.Update_CII_EL_TBL_LINENO_AND_LOADS_TBL_LINENO_Per_sPDF(
                    sPDFs.Where(r => r.FILE_ID == associatedsPDF.FILE_ID).Select(r => r.FILE_ID).ToList()
                );
            }

            // 이전 선택 항목들 IsTobeUpdated 설정
            foreach (var changedsPDF in sPDFs.Where(r => fILE_IDs_for_Losers.Contains(r.FILE_ID)))
            {
                changedsPDF.IsTobeUpdated = true;
            }

            // 4. 후보정
            RalleTro.SPDF.UpdateBoundariesforSReport(sPDFs, sReport);
            // Boundaries and match status are recomputed over all sPDFs, because both the target
            // and the former owners changed.
            RalleTro.SPDF.UpdateIsMatchwithSReport(sPDFs, sReport.CII_EL_TBLs, sReport.JOBNAME);
            EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, frmSReport.prjSpecDB_SReport?.S_LINE_SPEC_TBLs, frmSReport.prjSpecDB_SReport?.S_PIPE_SPEC_TBLs,
                 frmSReport.config_SReport.CHKAREAUSED.ToBool(), frmSReport.config_SReport.CHKPIPESPECUSED.ToBool());

            // 5. UI 반영
            lstsPDFs.Items.Refresh();
            frmSReport.lstsPDFs.Items.Refresh();
            frmSReport.grdLoads.Items.Refresh();
            frmSReport.lstEL.Items.Refresh();

            Show_Elements_Data();
            // Marks the main form as holding unsaved sPDF changes.
            frmSReport.IssPDFChanged = true;

            // 6. Combo 동기화 (순환 방지)
            if (!(sender != frmSReport.cmbsPDF && sender != cmbsPDF2) || sender == this.cmbsPDF)
            {
                this.cmbsPDF.SelectionChanged -= CmbsPDF_SelectionChanged;
                this.cmbsPDF.SelectedItem = (sender as ComboBox).SelectedItem;
                this.cmbsPDF.SelectionChanged += CmbsPDF_SelectionChanged;
            }

            // Runs after all reference updates so the main form re-sorts its element list with the
            // new file IDs.
            frmSReport.chkSortperNode_Click(null, null);
        }

        public void ChkElementpersPDF_Click(object sender, RoutedEventArgs e)
        {
            // The main form's checkbox is written only when it differs, so the two checkboxes stay
            // equal without extra writes.
            if(frmSReport.chkElementpersPDF.IsChecked != chkElementpersPDF.IsChecked) frmSReport.chkElementpersPDF.IsChecked = chkElementpersPDF.IsChecked;
            if (lstsPDFs.SelectedItem != null)
            {
                // Re-running the list selection handler redraws the selected sPDF with the new
                // per-element setting. With no selection, nothing is redrawn.
                LstsPDFs_SelectionChanged(null, null);
            }
        }
        private void CmforlstsPDFs_Clear_Reference_Click(object sender, RoutedEventArgs e)
        {
            // The context menu items below act on the main form's handlers and pass no sender or
            // arguments.
            frmSReport.CmforlstsPDFs_Clear_Reference_Click(null, null);
        }

        private void CmforlstsPDFs_RemovefromList_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_RemovefromList_Click(null, null);
        }
        
        private void CmforlstsPDFs_Append_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.MnuAppendsPDFs_Click(null, null);
        }

        private void CmforlstsPDFs_Save_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_Save_Click(null, null);
        }
        
        private void CmforlstsPDFs_EditC2ISO_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_EditC2ISO_Click(null, null);
        }
        private void CmdSelectElsperFile_IDs_Click (object sender, RoutedEventArgs e)
        {
            if (this.txtFile_IDs.Text == "") return;
            // The IDs are separated by "-" and each piece is converted to an integer.
            var file_ids = this.txtFile_IDs.Text.Split2("-").Select(r => r.ToInt32()).ToList();
            LstEL.SelectedItems.Clear();
            // For generation cases 5 and 6, elements are matched by their own `FILE_ID`. Otherwise
            // the PCF element table maps each file's `EL_REF_FID` to element IDs first.
            if (sReport.C2ISOGenCase == 5 || sReport.C2ISOGenCase == 6)
            {
                foreach (var row in sReport.EL_3DMs.Where(r => file_ids.Contains(r.FILE_ID)))
                {
                    LstEL.SelectedItems.Add(row);
                }
            }
            else
            {
                var eL_IDs = sReport.PCF_EL_TBLs.Where(r => file_ids.Contains(r.EL_REF_FID)).Select(r => r.EL_ID).ToList();
                foreach (var row in sReport.EL_3DMs.Where(r => eL_IDs.Contains(r.EL_ID)))
                {
                    LstEL.SelectedItems.Add(row);
                }
            }
            
            Show_Loads_Data();
            // The restraint note table is filled on first use, so the support annotation panels
            // that follow have rows to show.
            if (sReport.REST_NOTE_TBLs.Count == 0) sReport.TableFill_REST_NOTE_TBL(false);
            Show_Rigid_Support_Annotations_Data();
            Show_Spring_Support_Annotations_Data();
            Show_Displ_Data();
            
            Show_Coordinates_Data();
        }
        private void CmforlstsPDFs_EditsPDF_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_EditsPDF_Click(null, null);
        }

        private void LstsPDFs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var row = (RalleTro.SPDF)lstsPDFs.SelectedItem;
            // With no selected sPDF, every file-specific action is turned off. The Create C2 ISO,
            // Create Smart ISO and Edit sPDF items keep their last state.
            if (row == null)
            {
                cmforlstsPDFs_Layout_Changed.IsChecked = false;
                cmforlstsPDFs_Support_Changed.IsChecked = false;

                cmforlstsPDFs_Layout_Changed.IsEnabled = false;
                cmforlstsPDFs_Support_Changed.IsEnabled = false;
                cmforlstsPDFs_Clear_Reference.IsEnabled = false;
                cmforlstsPDFs_RemovefromList.IsEnabled = false;
                cmforlstsPDFs_EditC2ISO.IsEnabled =  false;
                cmforlstsPDFs_Save.IsEnabled = false;
                cmforlstsPDFs_RemoveC2ISO.IsEnabled = false;
                cmforlstsPDFs_Shift_StressModel.IsEnabled=false;
            }
            else
            {
                cmforlstsPDFs_Layout_Changed.IsEnabled = true;
                cmforlstsPDFs_Support_Changed.IsEnabled = true;
                cmforlstsPDFs_RemoveC2ISO.IsEnabled = true;
                
                
                // Clearing the reference makes sense only for an sPDF that has an ISO source.
                if (row.IsWithISOSource) cmforlstsPDFs_Clear_Reference.IsEnabled = true;
                else cmforlstsPDFs_Clear_Reference.IsEnabled = false;
                cmforlstsPDFs_RemovefromList.IsEnabled = true;
                // Creating ISOs needs an sPDF whose contents match the current report.
                if (row.IsMatchwithSReport)
                {
                    cmforlstsPDFs_CreateC2ISO.IsEnabled = true;
                    cmforlstsPDFs_CreateSmartISO.IsEnabled = true;
                }
                else
                {
                    cmforlstsPDFs_CreateC2ISO.IsEnabled = false;
                    cmforlstsPDFs_CreateSmartISO.IsEnabled = false;
                }
                // The C2 ISO edit and remove items appear only for level-4 sPDFs that have a C2
                // ISO source. In every other case both are collapsed.
                if (row.LEVEL.ToInt32() == 4 && row.C2ISOSource != "")
                {
                    cmforlstsPDFs_EditC2ISO.IsEnabled = true;
                    cmforlstsPDFs_EditC2ISO.Header = "Open C2 ISO (*.dxf) for Edit [" + row.Name_sPDF2 + "]";
                    cmforlstsPDFs_EditC2ISO.Visibility = Visibility.Visible;
                    cmforlstsPDFs_RemoveC2ISO.IsEnabled = true;
                    cmforlstsPDFs_RemoveC2ISO.Visibility = Visibility.Visible;
                }
                else
                {
                    cmforlstsPDFs_EditC2ISO.Visibility= Visibility.Collapsed;
                    cmforlstsPDFs_RemoveC2ISO.Visibility = Visibility.Collapsed;
                }
                
                cmforlstsPDFs_EditsPDF.Header = "Open sPDF for Edit [" + row.Name_sPDF2 + "]";
                // Save is offered only after a change has flagged the sPDF, for example through
                // element reassignment.
                if (row.IsTobeUpdated) cmforlstsPDFs_Save.IsEnabled = true;
                else cmforlstsPDFs_Save.IsEnabled = false;

                // Shifting the stress model requires an sPDF that has an `sGenM` model attached.
                if (row.sGenM != null) cmforlstsPDFs_Shift_StressModel.IsEnabled = true;
                else cmforlstsPDFs_Shift_StressModel.IsEnabled = false;
            }
        }
        private void CmforlstsPDFs_RemoveC2ISO_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.CmforlstsPDFs_RemoveC2ISO_Click(null, null);
        }
        public void ChkAutoZoom_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the main form's checkbox only when it differs, then zooms at once if
            // auto-zoom is now on. Turning it off leaves the camera where it is.
            if(frmSReport.chkAutoZoom.IsChecked != chkAutoZoom.IsChecked) frmSReport.chkAutoZoom.IsChecked = chkAutoZoom.IsChecked;
            if (chkAutoZoom.IsChecked == true)
            {
                ZoomSelectedsPDF(false);
            }
        }
        public void chkViewSDisplay_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state counts as unchecked.
            var isChecked = chkViewSDisplay.IsChecked.GetValueOrDefault();

            cmforMainViewPort_Smart_Column.IsChecked = isChecked;
            cmforMainViewPort_Smart_Dim.IsChecked = isChecked;
            cmforMainViewPort_Smart_Displ.IsChecked = isChecked;
            cmforMainViewPort_Smart_Load.IsChecked = isChecked;
            cmforMainViewPort_Smart_Node.IsChecked = isChecked;
            cmforMainViewPort_Smart_NozzleSPad.IsChecked = isChecked;
            cmforMainViewPort_Smart_HotDeformed.IsChecked = isChecked;

            mnuViewOption_Smart_Column.IsChecked = isChecked;
            mnuViewOption_Smart_Dim.IsChecked = isChecked;
            mnuViewOption_Smart_Displ.IsChecked = isChecked;
            mnuViewOption_Smart_Load.IsChecked = isChecked;
            mnuViewOption_Smart_Node.IsChecked = isChecked;
            mnuViewOption_Smart_NozzleSPad.IsChecked = isChecked;
            mnuViewOption_Smart_HotDeformed.IsChecked = isChecked;

            // The context menu, the main menu and `ViewOptions` are all set to the same state, so
            // they stay in step. The nozzle/pad entries map to `IsShowAnnotation`.
            ViewOptions.IsShowColumn = isChecked;
            ViewOptions.IsShowDim = isChecked;
            ViewOptions.IsShowDispl = isChecked;
            ViewOptions.IsShowLoad = isChecked;
            ViewOptions.IsShowNode = isChecked;
            ViewOptions.IsShowAnnotation = isChecked;
            ViewOptions.IsShowHotDeformed = isChecked;

            // A null sender asks the shared handler to redraw from the `ViewOptions` just set,
            // rather than toggle one option.
            SmartViewOption_Click(null, null);
        }

    }
}
