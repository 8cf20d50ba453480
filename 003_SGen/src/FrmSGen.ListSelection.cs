/*
 * Keeps the selections in this window's lists, the model's IsSelected flags and the separate plot
 * window in step, and lets the user reorder segments by hand. Each list's SelectionChanged handler
 * clears the flags it owns and sets them again from the list's SelectedItems. It then switches the
 * plot window's selection mode when that window exists, zooms if auto zoom is on, calls ShowLDT
 * and refreshes the lists and buttons. The reorder buttons build a complete new order of segment
 * IDs in an array, write it as one-based SEGM_SORT values and re-sort the list view. Each plot
 * access checks frmSGenPlot for null first, because the plot window is created in
 * cmdShowPlot_Click.
 */
#region Imports

using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using ADODB;
using System.Windows.Data;
using System.ComponentModel;
using Dsafa.WpfColorPicker;
using MouseButtonState = System.Windows.Input.MouseButtonState;

#endregion

namespace S_Gen
{
    public partial class FrmSGen : System.Windows.Window
    {
        /// <summary>
        /// On first use this creates the plot window and hands it this window's 3D and CII data and
        /// the five lists, so both windows act on the same list controls; later calls only bring
        /// the existing window back to the front.
        /// </summary>
        public void cmdShowPlot_Click(object sender, RoutedEventArgs e)
        {
            if (frmSGenPlot == null)
            {
                frmSGenPlot = new FrmSGenPlot(this.sGen_3D, this.sGen_CII, this)
                {
                    IsAutoZoom = chkAutoZoom.IsChecked.Value,
                    LstSEGM = lstSEGM,
                    LstGRP = lstGRP,
                    LstLINE = lstLINE,
                    LstFILE = lstFILE,
                    LstEL = lstEL
                };

                // With more than one screen, the plot opens at the top-left of the working area of
                // the second entry in AllScreens; otherwise it opens at the top-left of the first
                // screen.
                if (System.Windows.Forms.Screen.AllScreens.Length > 1) // Multiple screens
                {
                    var s = System.Windows.Forms.Screen.AllScreens[1];
                    var r = s.WorkingArea;
                    frmSGenPlot.Top = r.Top;
                    frmSGenPlot.Left = r.Left;
                    frmSGenPlot.Show();
                    // The view's up direction is set from EL_PRITERO.IsZUp before ShowPlot draws
                    // the model.
                    PlotTools.SetIsoViewUp(frmSGenPlot.MainViewPort, RalleTro.Tools.EL_PRITERO.IsZUp);
                    frmSGenPlot.ShowPlot();
                }
                else // Single Screen
                {
                    var s = System.Windows.Forms.Screen.AllScreens[0];
                    var r = s.WorkingArea;
                    frmSGenPlot.Top = r.Top;
                    frmSGenPlot.Left = r.Left;
                    frmSGenPlot.Show();
                    PlotTools.SetIsoViewUp(frmSGenPlot.MainViewPort, RalleTro.Tools.EL_PRITERO.IsZUp);
                    frmSGenPlot.ShowPlot();
                }
            }
            else
            {
                frmSGenPlot.Show();
                if (frmSGenPlot.WindowState == System.Windows.WindowState.Minimized)
                    frmSGenPlot.WindowState = System.Windows.WindowState.Normal;
                frmSGenPlot.Activate();
                // Setting Topmost to true and straight back to false raises the window above the
                // others without leaving it pinned on top.
                frmSGenPlot.Topmost = true;
                frmSGenPlot.Topmost = false;
                frmSGenPlot.Focus();
            }
        }

        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Works by the tab's Name, so renaming a tab in the markup changes which branch runs.
        /// </summary>
        private void tcPlot_Changed(object sender, RoutedEventArgs e)
        {
            var sen = (sender as TabItem).Name;
            switch (sen)
            {
                case "tbFile":
                    // With a null sender the file handler skips its first mode switch, but it
                    // still sets File mode further down when files are selected and the plot
                    // window exists.
                    lstFILE_SelectionChanged(null, null);
                    break;
                case "tbEquipment":
                    if (this.stpLDT != null) this.stpLDT.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    // Any tab other than the file and equipment tabs restarts the plot window's
                    // timer and shows stpLDT again, which the equipment tab hides.
                    if (this.frmSGenPlot != null)
                        frmSGenPlot.timer.Start();
                    if (this.stpLDT != null) this.stpLDT.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Every group in the list is flagged unselected and then the selected ones are flagged
        /// again, so IsSelected matches the list exactly. The plot mode switches to Group only when
        /// at least one group is selected, so clearing the list leaves the plot's mode as it was.
        /// </summary>
        private void lstGRP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Group
            int ii = 0;
            for (ii = 0; ii < this.lstGRP.Items.Count; ii++)
            {
                ((SegGroup)this.lstGRP.Items[ii]).IsSelected = false;
            }
            for (ii = 0; ii < this.lstGRP.SelectedItems.Count; ii++)
            {
                ((SegGroup)this.lstGRP.SelectedItems[ii]).IsSelected = true;
            }

            if (this.lstGRP.SelectedItems.Count > 0 && this.frmSGenPlot != null)
            {
                // The plot window mode is updated only once the plot window has been opened.
                this.frmSGenPlot.optGRP.IsChecked = true;
                this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.Group;
            }

            // Zoom
            if (this.frmSGenPlot != null && this.frmSGenPlot.IsAutoZoom) this.frmSGenPlot.ZoomSelected();

            // LDT
            ShowLDT();

            Check_Group_Buttons();
            Check_SEGM_Buttons();
            Lists_Selection_Update();
        }

        /// <summary>
        /// Unlike the other lists, the reset here runs over every segment in sGen_3D.Segments and
        /// not over the list's items. It therefore also clears any segment that is not one of
        /// lstSEGM's items.
        /// </summary>
        private void lstSEGM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Segment
            foreach (var rr in this.sGen_3D.Segments)
                rr.IsSelected = false;

            var ii = 0;
            for (ii = 0; ii < this.lstSEGM.SelectedItems.Count; ii++)
            {
                var rr = (Segment)this.lstSEGM.SelectedItems[ii];
                rr.IsSelected = true;
            }

            if (this.lstSEGM.SelectedItems.Count > 0 && this.frmSGenPlot != null)
            {
                this.frmSGenPlot.optSEGM.IsChecked = true;
                this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.Segment;
            }

            // Zoom
            if (this.frmSGenPlot != null && this.frmSGenPlot.IsAutoZoom) this.frmSGenPlot.ZoomSelected();

            // LDT
            ShowLDT();

            Lists_Selection_Update();
            Check_Group_Buttons();
            Check_SEGM_Buttons();
        }

        /// <summary>
        /// Rebuilds the element flags from lstEL in the same clear-then-set way as the group list,
        /// and always clears every streamline flag.
        /// </summary>
        private void lstEL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Element
            int ii = 0;
            for (ii = 0; ii < this.lstEL.Items.Count; ii++)
            {
                ((EL_3D)this.lstEL.Items[ii]).IsSelected = false;
            }

            for (ii = 0; ii < lstEL.SelectedItems.Count; ii++)
            {
                ((EL_3D)lstEL.SelectedItems[ii]).IsSelected = true;
            }

            // Line
            foreach (var rr in this.sGen_3D.FLOW_3Ds.Where(r => r.IsSelected).ToList())
                rr.IsSelected = false;

            // A null sender skips this block, so the plot mode stays as it was and selected
            // supports keep their flags.
            if ((sender != null) && ((sender as Control).Name == "lstEL"))
            {
                if (this.frmSGenPlot != null)
                {
                    this.frmSGenPlot.optEL.IsChecked = true;
                    this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.Default;
                }

                // Support
                foreach (var rr in this.sGen_3D.SUPP_3Ds.Where(r => r.IsSelected).ToList())
                    rr.IsSelected = false;
            }

            // Zoom
            if (this.frmSGenPlot != null && this.frmSGenPlot.IsAutoZoom) this.frmSGenPlot.ZoomSelected();

            // LDT
            ShowLDT();

            Lists_Selection_Update();
            Check_Group_Buttons();
            Check_SEGM_Buttons();
        }

        /// <summary>
        /// Rebuilds the line flags from lstLINE, then re-derives which streamlines are selected
        /// from the elements that are currently flagged.
        /// </summary>
        private void lstLINE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Line
            var ii = 0;
            for (ii = 0; ii < this.lstLINE.Items.Count; ii++)
            {
                ((SegLine)this.lstLINE.Items[ii]).IsSelected = false;
            }

            for (ii = 0; ii < this.lstLINE.SelectedItems.Count; ii++)
            {
                ((SegLine)this.lstLINE.SelectedItems[ii]).IsSelected = true;
            }

            // Segment
            foreach (var r in this.sGen_3D.FLOW_3Ds.Where(r => r.IsSelected).ToList())
                r.IsSelected = false;

            if (this.lstLINE.SelectedItems.Count > 0)
            {
                if (this.frmSGenPlot != null)
                {
                    this.frmSGenPlot.optLINE.IsChecked = true;
                    this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.Line;
                }

                // Anonymous types compare by value, so Distinct yields each SEGM_ID of the
                // selected elements once, and only the first streamline with that SEGM_ID is
                // marked. Example: selected elements in segments 4, 4 and 7 mark one streamline
                // for 4 and one for 7.
                foreach (var s in this.sGen_3D.EL_3Ds.Where(r => r.IsSelected).Select(r => new { r.SEGM_ID }).Distinct())
                {
                    var ff = this.sGen_3D.FLOW_3Ds.Where(r => r.SEGM_ID == s.SEGM_ID).FirstOrDefault();
                    if (ff != null) ff.IsSelected = true;
                }
            }

            // Zoom
            if (this.frmSGenPlot != null && this.frmSGenPlot.IsAutoZoom) this.frmSGenPlot.ZoomSelected();
            
            // LDT
            ShowLDT();

            Lists_Selection_Update();
            Check_Group_Buttons();
            Check_SEGM_Buttons();
        }

        private void lstFILE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This mode switch applies only to events raised by lstFILE itself; the block further
            // down sets File mode again whenever files are selected, whatever the sender.
            if ((sender != null) && ((sender as Control).Name == "lstFILE") && (this.frmSGenPlot != null))
                this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.File;

            // Deselection
            foreach (var rr in this.sGen_3D.EL_3Ds.Where(r => r.IsSelected).ToList())
                rr.IsSelected = false;
            foreach (var rr in this.sGen_3D.SUPP_3Ds.Where(r => r.IsSelected).ToList())
                rr.IsSelected = false;

            // Equipment & Pipe
            foreach (var o in this.lstFILE.SelectedItems)
            {
                {
                    // Each selected file flags itself and every element and support with its
                    // FILE_ID. Because the loops above cleared all element and support flags
                    // first, these flags match the current file selection.
                    var r = (o as REF_FILES_TBL);
                    r.IsSelected = true;

                    foreach (var rr in this.sGen_3D.EL_3Ds.Where(x => x.FILE_ID == r.FILE_ID))
                    {
                        rr.IsSelected = true;
                    }

                    foreach (var rr in this.sGen_3D.SUPP_3Ds.Where(x => x.FILE_ID == r.FILE_ID))
                    {
                        rr.IsSelected = true;
                    }
                }
            }

            // Streamline
            if (this.sGen_3D.FLOW_3Ds != null)
            {
                // Streamlines are rebuilt from the elements just flagged, one per distinct SEGM_ID
                // as in the line handler. The whole step is skipped when FLOW_3Ds is null.
                foreach (var rr in this.sGen_3D.FLOW_3Ds.Where(r => r.IsSelected).ToList())
                    rr.IsSelected = false;

                if (this.lstFILE.SelectedItems.Count > 0)
                {
                    if (this.frmSGenPlot != null)
                    {
                        this.frmSGenPlot.optFILE.IsChecked = true;
                        this.frmSGenPlot.SelectionMode = FrmSGenPlot.SelectionModes.File;
                    }

                    foreach (var s in this.sGen_3D.EL_3Ds.Where(r => r.IsSelected).Select(r => new { r.SEGM_ID }).Distinct())
                    {
                        var ff = this.sGen_3D.FLOW_3Ds.Where(r => r.SEGM_ID == s.SEGM_ID).FirstOrDefault();
                        if (ff != null) ff.IsSelected = true;
                    }
                }
            }

            // Zoom
            if (this.frmSGenPlot != null && this.frmSGenPlot.IsAutoZoom) this.frmSGenPlot.ZoomSelected();

            // LDT
            ShowLDT();

            Lists_Selection_Update();
            Check_Group_Buttons();
            Check_SEGM_Buttons();

            // Only the tab in view is reloaded. The old PDF image or source text is cleared before
            // tbDrawing_Selected or tbSource_Selected runs for the new file selection.
            if (this.tbDrawing.IsSelected)
            {
                // Clear Drawing
                this.imgPDF.Source = null;
                
                // PDF Source
                this.tbDrawing_Selected(null, null);
            }
            else
            {
                // Clear ED
                this.txtSource.Text = "";
                
                // ED Source
                this.tbSource_Selected(null, null);
            }

            REF_FILES_TBL r1 = null;
            SPDF af = null;
            if (this.lstFILE.SelectedItems.Count > 0)
            {
                r1 = (this.lstFILE.SelectedItems[this.lstFILE.SelectedItems.Count - 1]) as REF_FILES_TBL;
                af = (SPDF)r1.sPDF;
            }
        }

        /// <summary>
        /// Moves the selected segments to the top of the order. afterSEGMs holds the new order as
        /// segment IDs, one slot per list item, with 0 marking a free slot, so no segment may have
        /// ID 0. Example: items A, B, C, D with C and D selected give C, D, A, B.
        /// </summary>
        private void cmdSEGMUpUp_Click(object sender, RoutedEventArgs e)
        {
            var ii = 0;
            var jj = 0;
            var b = false;

            var afterSEGMs = new int[this.lstSEGM.Items.Count];

            ii = -1;
            foreach (var it in this.lstSEGM.SelectedItems)
            {
                {
                    var rr = (Segment)it;
                    // Vent/drain segments (type 2) are not placed: their flag is cleared and b
                    // records that the message must be shown. With the flag now false, the next
                    // loop puts them back among the unselected items in list order.
                    if (rr.SEGM_TYPE == 2) // No unselect PD !!
                    {
                        rr.IsSelected = false;
                        b = true;
                    }
                    else
                    {
                        ii += 1;
                        afterSEGMs[ii] = rr.SEGM_ID;
                    }
                }
            }

            ii = 0;
            // Unselected items, in list order, fill the free slots from the front.
            foreach (var it in this.lstSEGM.Items)
            {
                {
                    var rr = (Segment)it;
                    if (rr.IsSelected == false)
                    {
                        for (jj = 0; jj < afterSEGMs.Length; jj++)
                        {
                            if (afterSEGMs[jj] == 0)
                            {
                                afterSEGMs[jj] = rr.SEGM_ID;
                                break;
                            }
                        }
                    }
                }
            }

            if (b)
            {
                MessageBox.Show("Vent/Drain segment cannot be manuallyed sorted.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                foreach (var it in this.sGen_3D.Segments.Where(r => r.SEGM_TYPE == 2).ToList())
                {
                    this.lstSEGM.SelectedItems.Remove(it);
                }
            }

            // Removing the type 2 segments can leave nothing selected; the method then returns
            // before any SEGM_SORT is written.
            if (lstSEGM.SelectedItems.Count == 0) return;

            // Sort
            var r4 = default(Segment);
            for (ii = 0; ii < afterSEGMs.Length; ii++)
            {
                r4 = this.sGen_3D.Segments.First(r => r.SEGM_ID == afterSEGMs[ii]);
                if (r4 != null)
                {
                    // Slot index plus one becomes SEGM_SORT, so the new order runs from 1 to
                    // Items.Count with no gaps.
                    r4.SEGM_TBL.SEGM_SORT = ii + 1;
                }
            }

            // Sorting the default view by the items' SORT property makes lstSEGM show the items in
            // that order.
            var view = (CollectionView)CollectionViewSource.GetDefaultView(lstSEGM.ItemsSource);
            view.SortDescriptions.Add(new SortDescription("SORT", ListSortDirection.Ascending));

            Check_SEGM_Buttons();
        }

        /// <summary>
        /// Moves the selected segments down to just above the first item whose type is neither 0
        /// nor 1, or to the end of the list if there is no such item. Selected IDs are placed
        /// upward from that limit, then the unselected items fill the free slots from the back.
        /// </summary>
        private void cmdSEGMDownDown_Click(object sender, RoutedEventArgs e)
        {
            var ii = 0;
            var jj = 0;
            var b = false;

            int[] afterSEGMs = new int[this.lstSEGM.Items.Count];

            // None PD
            jj = this.lstSEGM.Items.Count;
            // jj becomes the index of the first item whose type is neither 0 nor 1, and stays at
            // Items.Count if every item is type 0 or 1. Example: items A, B, C, V with V at index
            // 3 and A selected: jj is 3 and A goes to slot 2. V, C and B then fill slots 3, 1 and
            // 0, giving B, C, A, V.
            for (ii = 0; ii < this.lstSEGM.Items.Count; ii++)
            {
                var r = (Segment)this.lstSEGM.Items[ii];
                if ((r.SEGM_TYPE != 0) && (r.SEGM_TYPE != 1))
                {
                    jj = ii;
                    break;
                }
            }

            ii = this.lstSEGM.SelectedItems.Count - 1;
            while (ii >= 0)
            {
                {
                    var r = (Segment)this.lstSEGM.SelectedItems[ii];
                    // As in the move-to-top handler, type 2 segments are left out and trigger the
                    // message; here they take their slots from the back along with the other
                    // unselected items.
                    if (r.SEGM_TYPE == 2) // No unselect PD !!
                    {
                        r.IsSelected = false;
                        b = true;
                    }
                    else
                    {
                        jj -= 1;
                        afterSEGMs[jj] = r.SEGM_ID;
                    }
                }

                ii -= 1;
            }

            ii = this.lstSEGM.Items.Count - 1;
            while (ii >= 0)
            {
                {
                    var r = (Segment)this.lstSEGM.Items[ii];
                    if (r.IsSelected == false)
                    {
                        // Scanning from the end puts each unselected item in the last free slot,
                        // so the unselected items keep their relative order.
                        for (jj = afterSEGMs.Length - 1; jj >= 0; jj += -1)
                        {
                            if (afterSEGMs[jj] == 0)
                            {
                                afterSEGMs[jj] = r.SEGM_ID;
                                break;
                            }
                        }
                    }
                }

                ii -= 1;
            }

            if (b)
            {
                MessageBox.Show("Vent/Drain segment cannot be manuallyed sorted.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                foreach (var it in this.sGen_3D.Segments.Where(r => r.SEGM_TYPE == 2).ToList())
                {
                    this.lstSEGM.SelectedItems.Remove(it);
                }
            }

            if (this.lstSEGM.SelectedItems.Count == 0) return;

            // Sort
            var r4 = default(Segment);
            for (ii = 0; ii < afterSEGMs.Length; ii++)
            {
                r4 = this.sGen_3D.Segments.First(r => r.SEGM_ID == afterSEGMs[ii]);
                if (r4 != null)
                {
                    r4.SEGM_TBL.SEGM_SORT = ii + 1;
                }
            }

            var view = (CollectionView)CollectionViewSource.GetDefaultView(this.lstSEGM.ItemsSource);
            view.SortDescriptions.Add(new SortDescription("SORT", ListSortDirection.Ascending));

            Check_SEGM_Buttons();
        }

        /// <summary>
        /// Moves each selected segment one place up. Walking the list in order, a selected item at
        /// index ii takes slot ii-1 when it is still free. It stays at ii when the item above it
        /// has already been placed there, so a block at the top does not move. Example: A, B, C, D
        /// with C selected gives A, C, B, D; with A and B selected, the order stays the same.
        /// </summary>
        private void cmdSEGMUp_Click(object sender, RoutedEventArgs e)
        {
            var ii = 0;
            var jj = 0;
            var b = false;

            var afterSEGMs = new int[this.lstSEGM.Items.Count];

            for (ii = 0; ii < this.lstSEGM.Items.Count; ii++)
            {
                var rr = (Segment)this.lstSEGM.Items[ii];
                if (rr.IsSelected)
                {
                    if (rr.SEGM_TYPE == 2) // No unselect PD !!
                    {
                        rr.IsSelected = false;
                        b = true;
                    }
                    else
                    {
                        if (ii == 0)
                        {
                            afterSEGMs[ii] = rr.SEGM_ID;
                        }
                        else
                        {
                            if (afterSEGMs[ii - 1] == 0)
                            {
                                afterSEGMs[ii - 1] = rr.SEGM_ID;
                            }
                            else
                            {
                                afterSEGMs[ii] = rr.SEGM_ID;
                            }
                        }
                    }
                }
            }

            ii = 0;
            foreach (var it in this.lstSEGM.Items)
            {
                {
                    var rr = (Segment)it;
                    if (rr.IsSelected == false)
                    {
                        // Unselected items then fill the free slots from the front, which puts the
                        // item displaced by a moved segment directly after it.
                        for (jj = 0; jj < afterSEGMs.Length; jj++)
                        {
                            if (afterSEGMs[jj] == 0)
                            {
                                afterSEGMs[jj] = rr.SEGM_ID;
                                break;
                            }
                        }
                    }
                }
            }

            if (b)
            {
                MessageBox.Show("Vent/Drain segment cannot be manuallyed sorted.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                foreach (var it in this.sGen_3D.Segments.Where(r => r.SEGM_TYPE == 2).ToList())
                {
                    this.lstSEGM.SelectedItems.Remove(it);
                }
            }

            if (this.lstSEGM.SelectedItems.Count == 0) return;

            // Sort
            var r1 = default(Segment);
            for (ii = 0; ii < afterSEGMs.Length; ii++)
            {
                r1 = this.sGen_3D.Segments.First(r => r.SEGM_ID == afterSEGMs[ii]);
                if (r1 != null)
                {
                    // As in the other reorder handlers, slot index plus one is written to
                    // SEGM_SORT before the view is re-sorted.
                    r1.SEGM_TBL.SEGM_SORT = ii + 1;
                }
            }

            var view = (CollectionView)CollectionViewSource.GetDefaultView(this.lstSEGM.ItemsSource);
            view.SortDescriptions.Add(new SortDescription("SORT", ListSortDirection.Ascending));

            Check_SEGM_Buttons();
        }
    }
}
