/*
 * Handles the window's routed commands, list selection, the mouse behaviour of the 3D viewport and
 * the view sliders. Most Show* commands hand off to the shared click handlers
 * (SmartViewOption_Click, ChkViewCoord_Click), passing the command object as sender. Selecting
 * sPDFs marks their elements and supports as selected in the 3D model collections and loads the
 * PDF preview; a NEW sPDF also binds its comparison rows and selects its related stressed sPDFs by
 * FILE_ID. Closing is intercepted so the window is hidden and the owner's view is refreshed.
 * MouseMove, MouseRightButtonUp and ContextMenuOpening share mouseclickstartTime and
 * cmfrozenbyTime so that a right-button drag does not pop up the context menu.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Tools;
using OxyPlot;
using RalleTro.Extensions;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using OxyPlot.Series;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.ComponentModel;
using HelixToolkit.Wpf;
using HelixToolkit;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SQLite;
using Task = System.Threading.Tasks.Task;


namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {

        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reuses ChkViewCoord_Click so the command path and the checkbox path run the same
            // code, with the command object as sender and the routed args as e.
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }
        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled unconditionally; the same holds for every CanExecute handler in this class.
            e.CanExecute = true;
        }

        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each Show*Command below calls the same SmartViewOption_Click, differing only in the
            // MyCommands value passed as sender.
            SmartViewOption_Click(MyCommands.ShowNodes, e);
        }
        private void ShowLoadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowLoadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowLoads, e);
        }
        private void ShowDisplacementsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowDisplacementsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDisplacements, e);
        }
        private void ShowNozzleSPadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowNozzleSPadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
        }
        private void ShowColumnsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowColumns, e);
        }
        private void ShowDimsforChangesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowDimsforChangesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
        }

        private void IncreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps by 0.1. A step that would pass Maximum is skipped, not clamped: with Value
            // 2.95 and Maximum 3, 3.05 is rejected and Value stays 2.95. Setting Value raises
            // sldText_ValueChanged, which redraws the labels.
            double sel = sldText.Value + 0.1;
            if (sel <= sldText.Maximum)
                sldText.Value = sel;

        }

        private void IncreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same 0.1 step and same no-clamp rule as the text slider; a change raises
            // sldSupp_ValueChanged, which redraws the supports.
            double sel = sldSupp.Value + 0.1;
            if (sel <= sldSupp.Maximum)
                sldSupp.Value = sel;

        }

        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Lower bound mirrors the increase: with Minimum 0 and Value 0.05, the result -0.05 is
            // rejected and nothing changes.
            double sel = sldText.Value - 0.1;
            if (sel >= sldText.Minimum)
                sldText.Value = sel;
        }

        private void DecreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double sel = sldSupp.Value - 0.1;
            if (sel >= sldSupp.Minimum)
                sldSupp.Value = sel;

        }

        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs the closing logic directly with fresh args instead of calling Close, so Exit
            // also ends in hiding the window rather than destroying it.
            System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
            Window_Closing(null, args);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Set before anything else, so any close request, whether from the title bar or Exit,
            // is cancelled and the window object stays alive to be shown again.
            e.Cancel = true;
            // Prompts only if at least one NEW sPDF is flagged IsTobeUpdated; answering No skips
            // the save and leaves those flags as they are.
            if (sPDFs_NEW.Where(r => r.IsTobeUpdated).Count() > 0)
            {
                MessageBoxResult msgBoxResult = MessageBox.Show("Do you want to save the changes to sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgBoxResult == MessageBoxResult.Yes)
                {
                    mnuSavesPDFs_Click(null, null);
                }
            }
            // After hiding, the owner window's list handler matching its current sPDFViewMode is
            // rerun with null args so its view reflects any changes made here.
            this.Hide();
            if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                frmSPDFViewer.lstsPDFs_IFC_SelectionChanged(null, null);
            }
            else if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                frmSPDFViewer.lstsPDFs_NEW_SelectionChanged(null, null);
            }
            else
            {
                frmSPDFViewer.LstsPDFs_SelectionChanged(null, null);
            }
        }
        private void FindElementCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void FindElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Continues only when the dialog returns OK and the input is numeric; otherwise the
            // command ends silently.
            FrmUserInput frmUserInput = new FrmUserInput("Search for a node", "Input node to find.", "", "");
            frmUserInput.ShowDialog();
            if (frmUserInput.IsOK && frmUserInput.UserInput.IsNumeric())
            {
                string msg = "";
                int node = frmUserInput.UserInput.ToInt32();
                // The first pass matches elements whose EL_FROM or EL_TO equals the node.
                List<EL_PRITERO> el3dms = EL_3DMs.Where(r => r.EL_FROM == node || r.EL_TO == node).ToList();
                // The fallback runs only when nothing matched and the node is positive. It looks
                // for the node among the three nodes of each stressed report's bend rows, then
                // joins on file id and bend id to the element's EL_BENDAUX to reach the element
                // that carries the bend.
                if (el3dms.Count() == 0 && node > 0)
                {
                    foreach (SPDF sPDF in sPDFs_STRESSED.Where(r => r.sReport != null))
                    {
                        // FirstOrDefault keeps at most one element per stressed sPDF, even if
                        // several bends in that report use the node.
                        EL_PRITERO el = sPDF.sReport.CII_BEND_TBLs.Where(x => x.BEND_NODE1 == node || x.BEND_NODE2 == node || x.BEND_NODE3 == node)
                            .Join(EL_3DMs, r1 => new { FID = r1.BEND_FID, ID = r1.BEND_ID }, r2 => new { FID = r2.FILE_ID, ID = r2.EL_TBL.EL_BENDAUX }, (r1, r2) => r2).FirstOrDefault();
                        if (el != null)
                        {
                            el3dms.Add(el);
                        }
                    }
                }
                if (el3dms.Count() == 0)
                {
                    msg = string.Format("There is no element with the node, {0}.", node);
                    MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // If every match is hidden, the search stops and asks the user to unhide them.
                // When at least one match is visible, all matches are selected below, hidden ones
                // included.
                if (el3dms.Where(r => r.V3D.Visible).Count() == 0)
                {
                    msg = string.Format("There are some hidden element with the node, {0}.", node);
                    msg += "\r\nMake them visible first.";
                    MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // Clears the selection across the whole model first, so afterwards only the found
                // elements are selected.
                foreach (EL_PRITERO r in EL_3DMs.Where(r => r.IsSelected).ToList())
                {
                    r.IsSelected = false;
                }
                foreach (EL_PRITERO el in el3dms)
                {
                    el.IsSelected = true;
                }
                msg = string.Format("Do you want to zoom the elments with the node, {0}?", node);
                // Zooming is optional; on Cancel the new selection still stays.
                MessageBoxResult msgBoxResult = MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (msgBoxResult == MessageBoxResult.OK)
                {
                    ZoomSelected();
                }
                return;
            }
        }
        private void IncreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Transparency steps by 10 instead of 0.1, with the same rule that an out-of-range
            // step is skipped.
            double sel = sldTransparency.Value + 10;
            if (sel <= sldTransparency.Maximum)
                sldTransparency.Value = sel;

        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double sel = sldTransparency.Value - 10;
            if (sel >= sldTransparency.Minimum)
                sldTransparency.Value = sel;

        }
        private void lstsPDFs_NEW_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key does nothing unless something is selected. After confirmation it
            // reuses the context-menu handler with null args.
            if (e.Key == Key.Delete && lstsPDFs_NEW.SelectedItems.Count > 0)
            {
                MessageBoxResult msgBoxResult = MessageBox.Show("Do you want to delete selected new sPDFs?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (msgBoxResult == MessageBoxResult.OK)
                {
                    cmforlstsPDFs_New_RelocatedtoNewArchive_Click(null, null);
                }
            }

        }
        private void lstsPDFs_NEW_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void lstsPDFs_NEW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the previous highlight in the sGenM-based collections before the new
            // selection is applied.
            foreach (EL_PRITERO el in EL_3DMs_forSGenM.Where(r => r.IsSelected).ToList())
            {
                el.IsSelected = false;
            }
            foreach (SUPP_PRITERO r in SUPP_3DMs_forSGenM.Where(r => r.IsSelected).ToList())
            {
                r.IsSelected = false;
            }
            if (lstsPDFs_NEW.SelectedItem != null)
            {
                // SelectedItem, the first selection, drives the preview and the comparison table.
                // Every item in SelectedItems adds its elements and supports to the highlight.
                SPDF sPDF_NEW = (SPDF)lstsPDFs_NEW.SelectedItem;
                List<EL_PRITERO> eL_3DMs_Sel = new List<EL_PRITERO>();
                List<SUPP_PRITERO> sUPP_3DMs_Sel = new List<SUPP_PRITERO>();
                foreach (object item in lstsPDFs_NEW.SelectedItems)
                {
                    SPDF sPDF = item as SPDF;
                    // NEW sPDFs without an sGenM add nothing to the highlight.
                    if (sPDF.sGenM != null)
                    {
                        eL_3DMs_Sel.AddRange(sPDF.sGenM.EL_3DMs);
                        sUPP_3DMs_Sel.AddRange(sPDF.sGenM.SUPP_3DMs);
                    }
                }
                SPDF.Loadpdf(imgPDF_NEW, sPDF_NEW.Path_sPDF, false, false, true);
                // Membership uses List.Contains, so each model item is compared against the whole
                // collected list.
                foreach (EL_PRITERO el in EL_3DMs_forSGenM.Where(r => eL_3DMs_Sel.Contains(r)))
                {
                    el.IsSelected = true;
                }
                foreach (SUPP_PRITERO r in SUPP_3DMs_forSGenM.Where(r => sUPP_3DMs_Sel.Contains(r)))
                {
                    r.IsSelected = true;
                }
                ShowComparisonTable();
                // The duplicate-cleanup call runs on the full cNG_POINT_TBLs_NEWvsStress list, and
                // only when at least one non-null row belongs to this sPDF. The rows bound below
                // are those rows, matched on CNG_SPDF2 against Name_sPDF2 and ordered by
                // CNG_NODE2.
                if (cNG_POINT_TBLs_NEWvsStress.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).Count() > 0)
                {
                    ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(cNG_POINT_TBLs_NEWvsStress);
                }
                lstComparison.ItemsSource = cNG_POINT_TBLs_NEWvsStress.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).OrderBy(r => r.CNG_NODE2).ToList();
                // ShowComparisonTable has just made the list visible; this branch decides what is
                // finally shown. With no rows, the label shows instead, and its text depends on
                // whether a stress ISO was found for this sPDF.
                if (lstComparison.Items.Count > 0)
                {
                    lstComparison.Visibility = Visibility.Visible;
                    lblComparison.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lstComparison.Visibility = Visibility.Collapsed;
                    lblComparison.Visibility = Visibility.Visible;
                    if (sPDF_NEW.IsStressISOFound)
                    {
                        lblComparison.Text = "NEW ISO matches with Stress ISO.";

                    }
                    else
                    {
                        lblComparison.Text = "Stress ISO is not available for the NEW ISO.";
                    }

                }
                // Syncs the stressed list to the IDs in StressISOIDs. Items whose FILE_ID is not
                // in StressISOIDs are deselected and missing ones are added, so already-correct
                // selections are left untouched.
                if (sPDF_NEW.StressISOIDs.Count() > 0)
                {
                    //Select related sPDFs
                    lstsPDFs.SelectedItem = null;
                    foreach (object item in lstsPDFs.Items)
                    {
                        if (lstsPDFs.SelectedItems.Contains(item) && !sPDF_NEW.StressISOIDs.Contains((item as SPDF).FILE_ID))
                        {
                            lstsPDFs.SelectedItems.Remove(item);
                        }
                        else if (!lstsPDFs.SelectedItems.Contains(item) && sPDF_NEW.StressISOIDs.Contains((item as SPDF).FILE_ID))
                        {
                            lstsPDFs.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    // A NEW sPDF with no related stress ISO IDs clears the stressed list
                    // selection.
                    lstsPDFs.SelectedItems.Clear();
                }

            }
            else
            {
                // With nothing selected, the preview image is cleared.
                imgPDF_NEW.Source = null;
            }

        }
        private void ShowComparisonTable()
        {
            lstComparison.Visibility = Visibility.Visible;
        }
        private void LstsPDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the NEW list, a stressed sPDF highlights its model items by FILE_ID, and only
            // for SelectedItem, not every selected item.
            foreach (EL_PRITERO el in EL_3DMs.Where(r => r.IsSelected).ToList())
            {
                el.IsSelected = false;
            }
            foreach (SUPP_PRITERO r in SUPP_3DMs.Where(r => r.IsSelected).ToList())
            {
                r.IsSelected = false;
            }
            if (lstsPDFs.SelectedItem != null)
            {
                SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;
                // isShowStressISO picks between the preview variants. It is a field toggled by
                // clicking the image, so the choice carries over to later selections.
                SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, isShowStressISO, sPDF.IsC2ISO, true);
                foreach (EL_PRITERO r in EL_3DMs.Where(r => r.FILE_ID == sPDF.FILE_ID))
                {
                    r.IsSelected = true;
                }
                foreach (SUPP_PRITERO r in SUPP_3DMs.Where(r => r.FILE_ID == sPDF.FILE_ID))
                {
                    r.IsSelected = true;
                }
            }
            else
            {
                imgPDF.Source = null;
            }
        }

        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (lstsPDFs.SelectedItem == null) return;
            // Clicking the preview flips the flag and reloads the same sPDF. Without a selection
            // the click is ignored and the flag is left unchanged.
            isShowStressISO = !isShowStressISO;
            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;
            SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, isShowStressISO, sPDF.IsC2ISO, true);
        }
        private void mnuExportsPDFList_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Collects coordinate rows from selected stressed sPDFs that have a report and from
            // selected NEW sPDFs that have an sGenM. The camera is repositioned only if at least
            // one row was found.
            List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
            if (SelsPDFs_STRESSED.Where(r => r.sReport != null).Count() > 0)
            {
                foreach (SPDF sPDF in SelsPDFs_STRESSED.Where(r => r.sReport != null))
                {
                    CII_COOR_TBLs.AddRange(sPDF.sReport.CII_COOR_TBLs);
                }
            }
            if (SelsPDFs_NEW.Where(r => r.sGenM != null).Count() > 0)
            {
                foreach (SPDF sPDF in SelsPDFs_NEW.Where(r => r.sGenM != null))
                {
                    CII_COOR_TBLs.AddRange(sPDF.sGenM.CII_COOR_TBLs);
                }
            }
            if (CII_COOR_TBLs.Count > 0)
                PlotTools.CameraResetforCursorPosition(MainViewPort, CII_COOR_TBLs);
        }

        private void Zborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void mnuViewISO_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mnuSmartISO_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MnuView_Reset_Click(object sender, RoutedEventArgs e)
        {
            // Helix SetView with look direction (-1,-1,-1), Y up and an animation time of 0 jumps
            // straight to the default position; ZoomAll then fits the model into view.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll();
        }
        private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            // While the right button is held, the first move records the start time. Once the drag
            // has lasted over 200 ms, each move pushes the menu freeze to one second ahead.
            // Example: press at t, move at t+250 ms, and the menu stays blocked until t+1250 ms.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                cmforMainViewPort.IsOpen = false;
                if (mouseclickstartTime == DateTime.MinValue) mouseclickstartTime = DateTime.Now;
                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200)
                {
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }
        private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press closes a context menu that is already open.
            cmforMainViewPort.IsOpen = false;

        }

        private void cmforMainViewPort_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // The menu opens only after the freeze time has passed. Otherwise it is closed and
            // collapsed, and Visibility is restored to Visible on the next permitted opening.
            if (DateTime.Now > cmfrozenbyTime)
            {
                cmforMainViewPort.Visibility = Visibility.Visible;
            }
            else
            {
                cmforMainViewPort.IsOpen = false;
                cmforMainViewPort.Visibility = Visibility.Collapsed;
            }
        }

        private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Resets the drag start so the next right-button drag is timed from its own first
            // move.
            mouseclickstartTime = DateTime.MinValue;
        }

        private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(MainViewPort);
            var hit = GetHitResult(point);
        }
        private MeshElement3D GetHitResult(Point location)
        {
            // Only the topmost visual hit counts. It is returned when it is a MeshElement3D, and
            // anything else, or no hit at all, gives null.
            var result = VisualTreeHelper.HitTest(MainViewPort, location);
            if (result != null)
            {
                if (result.VisualHit is MeshElement3D)
                {
                    MeshElement3D hitgeo = (MeshElement3D)result.VisualHit;
                    return hitgeo;

                }
            }

            return null;
        }

        private void chkViewSDisplay_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as off. One state is written to six context-menu items, six
            // main-menu items and six viewOptions flags, and then the smart view is redrawn.
            bool isOn = chkViewSDisplay.IsChecked.GetValueOrDefault();
            cmforMainViewPort_Smart_Column.IsChecked = isOn;
            cmforMainViewPort_Smart_Dim.IsChecked = isOn;
            cmforMainViewPort_Smart_Displ.IsChecked = isOn;
            cmforMainViewPort_Smart_Load.IsChecked = isOn;
            cmforMainViewPort_Smart_Node.IsChecked = isOn;
            cmforMainViewPort_Smart_NozzleSPad.IsChecked = isOn;
            mnuViewOption_Smart_Column.IsChecked = isOn;
            mnuViewOption_Smart_Dim.IsChecked = isOn;
            mnuViewOption_Smart_Displ.IsChecked = isOn;
            mnuViewOption_Smart_Load.IsChecked = isOn;
            mnuViewOption_Smart_Node.IsChecked = isOn;
            mnuViewOption_Smart_NozzleSPad.IsChecked = isOn;
            viewOptions.IsShowColumn = isOn;
            viewOptions.IsShowDim = isOn;
            viewOptions.IsShowDispl = isOn;
            viewOptions.IsShowLoad = isOn;
            viewOptions.IsShowNode = isOn;
            viewOptions.IsShowAnnotation = isOn;
            SmartViewOption_Click(null, null);
        }

        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values up to 1 are used as they are; above 1 the scale rises five times faster, so
            // 1.2 maps to 1 + 0.2 × 5 = 2.0. Both branches meet at 1. Labels, coordinates and
            // dimensions are then redrawn with the new size.
            if (sldText.Value <= 1)
                ViewOptions.TxtGPS = sldText.Value;
            else
            {
                ViewOptions.TxtGPS = 1 + (sldText.Value - 1) * 5;
            }

            SmartViewOption_Click(null, null);
            ChkViewCoord_Click(null, null);
            Show_Dim();
        }
        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same mapping as the text slider, so 1.5 maps to 1 + 0.5 × 5 = 3.5; only the supports
            // are redrawn.
            if (sldSupp.Value <= 1)
                ViewOptions.SupGPS = sldSupp.Value;
            else
            {
                ViewOptions.SupGPS = 1 + (sldSupp.Value - 1) * 5; ;
            }
            Show_Supports();
        }
    }
}
