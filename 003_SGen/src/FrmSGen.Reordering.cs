/*
 * Reorders segments in lstSEGM and segment groups in lstGRP, renumbers them, and keeps the related
 * buttons in step with the selection. Each move handler builds an array of IDs in the new order,
 * where a zero entry means an empty slot. It places the selected items first, fills the remaining
 * slots with the unselected ones in list order, writes 1-based SORT values, and sorts the list
 * view by "SORT". The Reorder handlers turn the displayed order into names, renumber nodes, and
 * call Lists_Update, which rebinds every list and refreshes both button sets. ShowLDT fills lstLDT
 * with line-spec rows for the lines of the selected elements.
 */
using Microsoft.Win32; using RalleTro; using RalleTro.Extensions;
using RalleTro.Tools; using HelixToolkit.Wpf;
using System; using System.Collections.Generic; using System.Globalization; using System.IO; using System.Linq;
using System.Threading; using System.Windows; using System.Windows.Controls; using System.Windows.Media.Media3D;
using System.Xml.Linq; using System.Windows.Input; using System.Windows.Markup; using System.Windows.Data;
using System.Windows.Media;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Moves each selected segment one position down. Type 2 segments are refused with a
        /// message, and a selected segment is never pushed past the leading run of type 0/1
        /// segments.
        /// </summary>
        private void cmdSEGMDown_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0; int maxSORT = 0; bool isValve = false;
            int[] allSEGMs = new int[lstSEGM.Items.Count];
            // afterSEGMs holds the new order by position. A zero entry means the slot is still
            // free, so this scheme relies on no SEGM_ID being zero.
            int[] afterSEGMs = new int[lstSEGM.Items.Count];

            ii = 0; foreach (Segment aa in lstSEGM.Items) { allSEGMs[ii++] = aa.SEGM_ID; }
            // maxSORT starts at Items.Count, so when every segment is type 0 or 1 only the last
            // position is pinned.
            maxSORT = lstSEGM.Items.Count; ii = 0;
            foreach (Segment aa in lstSEGM.Items)
            {
                // maxSORT becomes the count of leading type 0/1 segments. The first pass keeps
                // selected entries from this index on in place; the second pass fills the rest.
                if (aa.SEGM_TYPE != 0 && aa.SEGM_TYPE != 1) { maxSORT = ii; break; }
                ii++;
            }
            // Walks from the bottom so that a selected segment below is placed before the one
            // above it.
            for (ii = (lstSEGM.Items.Count - 1); ii >= 0; ii--)
            {
                Segment aa = (Segment)lstSEGM.Items[ii];
                if (aa.IsSelected)
                {
                    // A selected type 2 segment is deselected here, so the second pass places it
                    // like any unselected segment.
                    if (aa.SEGM_TYPE == 2) { aa.IsSelected = false; isValve = true; }
                    else
                    {
                        // An item at or past maxSORT - 1 keeps its slot, so it cannot move into
                        // the segments after the leading type 0/1 run.
                        if (ii >= (maxSORT - 1)) { afterSEGMs[ii] = aa.SEGM_ID; }
                        else
                        {
                            // If the slot below was already taken by a selected segment, this one
                            // stays put. A selected block at the bottom therefore keeps its order.
                            if (afterSEGMs[ii + 1] == 0) { afterSEGMs[ii + 1] = aa.SEGM_ID; }
                            else { afterSEGMs[ii] = aa.SEGM_ID; }
                        }
                    }
                }
            }
            // Unselected segments fill the free slots from the bottom up, keeping their relative
            // order. With 5 items and index 1 selected, slot 2 takes it, and items 4, 3, 2 and 0
            // fill slots 4, 3, 1 and 0, giving 0, 2, 1, 3, 4.
            for (ii = (lstSEGM.Items.Count - 1); ii >= 0; ii--)
            {
                Segment aa = (Segment)lstSEGM.Items[ii];
                if (!aa.IsSelected)
                {
                    for (maxSORT = (afterSEGMs.Length - 1); maxSORT >= 0; maxSORT--)
                    {
                        if (afterSEGMs[maxSORT] == 0) { afterSEGMs[maxSORT] = aa.SEGM_ID; break; }
                    }
                }
            }
            if (isValve)
            {
                MessageBox.Show("Vent/Drain segment cannot be manuallyed sorted.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                // Takes every type 2 segment out of SelectedItems, so the check below sees only
                // movable segments.
                foreach (Segment aa in sGen_3D.Segments.Where(r => r.SEGM_TYPE == 2))
                {
                    Segment add = aa; lstSEGM.SelectedItems.Remove(add);
                }
            }
            // With nothing movable left selected, the computed order is dropped and no SORT value
            // changes.
            if (lstSEGM.SelectedItems.Count == 0) { return; }
            // Writes 1-based positions into SEGM_SORT in the order afterSEGMs holds.
            for (ii = 0; ii < afterSEGMs.Length; ii++)
            {
                Segment aa = sGen_3D.Segments.Where(r => r.SEGM_ID == afterSEGMs[ii]).First();
                if (aa != null) { aa.SEGM_TBL.SEGM_SORT = ii + 1; }
            }
            // Sorts the default view by "SORT" so the list shows the new positions without
            // rebinding.
            CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(lstSEGM.ItemsSource);
            myView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SORT", System.ComponentModel.ListSortDirection.Ascending));
            Check_SEGM_Buttons();
        }
        /// <summary>
        /// Moves the selected groups to the top, in the order SelectedItems holds them.
        /// </summary>
        private void cmdGrUpUp_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0; int maxSORT = 0; int[] allGRPs = new int[lstGRP.Items.Count]; int[] afterGRPs = new int[lstGRP.Items.Count];
            // ii is reset to -1 so the pre-increment below fills slot 0 first.
            ii = 0; foreach (SegGroup aa in lstGRP.Items) { allGRPs[ii++] = aa.GROUP; } ii = -1;
            foreach (SegGroup aa in lstGRP.SelectedItems) { afterGRPs[++ii] = aa.GROUP; }
            // Unselected groups fill the free slots top-down in list order. For example, with
            // groups A, B, C, D and C selected, the result is C, A, B, D.
            for (ii = 0; ii < lstGRP.Items.Count; ii++)
            {
                SegGroup aa = (SegGroup)lstGRP.Items[ii];
                if (!aa.IsSelected)
                {
                    for (maxSORT = 0; maxSORT < afterGRPs.Length; maxSORT++)
                    {
                        if (afterGRPs[maxSORT] == 0) { afterGRPs[maxSORT] = aa.GROUP; break; }
                    }
                }
            }
            // Returns before any SORT is written when no group is selected.
            if (lstGRP.SelectedItems.Count == 0) { return; }
            for (ii = 0; ii < afterGRPs.Length; ii++)
            {
                SegGroup aa = sGen_3D.SegGroups.Where(r => r.GROUP == afterGRPs[ii]).First(); if (aa != null) { aa.SORT = ii + 1; }
            }
            CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(lstGRP.ItemsSource);
            myView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SORT", System.ComponentModel.ListSortDirection.Ascending));
            Check_Group_Buttons();
        }
        /// <summary>
        /// Moves each selected group one position up. A group at index 0 stays where it is.
        /// </summary>
        private void cmdGrUp_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0; int maxSORT = 0; int[] allGRPs = new int[lstGRP.Items.Count]; int[] afterGRPs = new int[lstGRP.Items.Count];
            ii = 0; foreach (SegGroup aa in lstGRP.Items) { allGRPs[ii++] = aa.GROUP; }
            ii = 0;
            // Forward pass: each selected group takes the slot above if it is still free.
            foreach (SegGroup aa in lstGRP.Items)
            {
                if (aa.IsSelected)
                {
                    if (ii == 0) { afterGRPs[ii] = aa.GROUP; }
                    else
                    {
                        // If the slot above is taken by another selected group, this group keeps
                        // its own slot, so a selected block at the top does not shift. With 4
                        // groups and index 2 selected, the order becomes 0, 2, 1, 3.
                        if (afterGRPs[ii - 1] == 0) { afterGRPs[ii - 1] = aa.GROUP; }
                        else { afterGRPs[ii] = aa.GROUP; }
                    }
                }
                ii++;
            }
            for (ii = 0; ii < lstGRP.Items.Count; ii++)
            {
                SegGroup aa = (SegGroup)lstGRP.Items[ii];
                if (!aa.IsSelected)
                {
                    for (maxSORT = 0; maxSORT < afterGRPs.Length; maxSORT++)
                    {
                        if (afterGRPs[maxSORT] == 0) { afterGRPs[maxSORT] = aa.GROUP; break; }
                    }
                }
            }
            if (lstGRP.SelectedItems.Count == 0) { return; }
            for (ii = 0; ii < afterGRPs.Length; ii++)
            {
                SegGroup aa = sGen_3D.SegGroups.Where(r => r.GROUP == afterGRPs[ii]).First();
                if (aa != null) { aa.SORT = ii + 1; }
            }
            CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(lstGRP.ItemsSource);
            myView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SORT", System.ComponentModel.ListSortDirection.Ascending));
            Check_Group_Buttons();
        }
        /// <summary>
        /// Moves each selected group one position down. This mirrors cmdGrUp_Click, with the bottom
        /// pass running first.
        /// </summary>
        private void cmdGrDown_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0; int maxSORT = 0; int[] allGRPs = new int[lstGRP.Items.Count]; int[] afterGRPs = new int[lstGRP.Items.Count];
            // maxSORT is set to Items.Count so the check below pins a selected group that is
            // already last.
            ii = 0; foreach (SegGroup aa in lstGRP.Items) { allGRPs[ii++] = aa.GROUP; } maxSORT = lstGRP.Items.Count;
            for (ii = (lstGRP.Items.Count - 1); ii >= 0; ii--)
            {
                SegGroup aa = (SegGroup)lstGRP.Items[ii];
                if (aa.IsSelected)
                {
                    if (ii == (maxSORT - 1)) { afterGRPs[ii] = aa.GROUP; }
                    else
                    {
                        if (afterGRPs[ii + 1] == 0) { afterGRPs[ii + 1] = aa.GROUP; }
                        else { afterGRPs[ii] = aa.GROUP; }
                    }
                }
            }
            // Unselected groups fill the free slots from the bottom up, keeping their relative
            // order.
            for (ii = (lstGRP.Items.Count - 1); ii >= 0; ii--)
            {
                SegGroup aa = (SegGroup)lstGRP.Items[ii];
                if (!aa.IsSelected)
                {
                    for (maxSORT = (afterGRPs.Length - 1); maxSORT >= 0; maxSORT--)
                    {
                        if (afterGRPs[maxSORT] == 0) { afterGRPs[maxSORT] = aa.GROUP; break; }
                    }
                }
            }
            if (lstGRP.SelectedItems.Count == 0) { return; }
            for (ii = 0; ii < afterGRPs.Length; ii++)
            {
                SegGroup aa = sGen_3D.SegGroups.Where(r => r.GROUP == afterGRPs[ii]).First();
                if (aa != null) { aa.SORT = ii + 1; }
            }
            CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(lstGRP.ItemsSource);
            myView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SORT", System.ComponentModel.ListSortDirection.Ascending));
            Check_Group_Buttons();
        }
        /// <summary>
        /// Moves the selected groups to the bottom, keeping the order SelectedItems holds them in.
        /// </summary>
        private void cmdGrDownDown_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0; int maxSORT = 0; int[] allGRPs = new int[lstGRP.Items.Count]; int[] afterGRPs = new int[lstGRP.Items.Count];
            ii = 0; foreach (SegGroup aa in lstGRP.Items) { allGRPs[ii++] = aa.GROUP; } maxSORT = lstGRP.Items.Count;
            // Reads SelectedItems backwards while stepping maxSORT down from the end. With 5
            // groups and selection A then B, A lands in slot 3 and B in slot 4.
            for (ii = (lstGRP.SelectedItems.Count - 1); ii >= 0; ii--)
            {
                SegGroup aa = (SegGroup)lstGRP.SelectedItems[ii];
                maxSORT--;
                afterGRPs[maxSORT] = aa.GROUP;
            }
            // Unselected groups fill the remaining slots upward from the bottom, so their relative
            // order is kept.
            for (ii = (lstGRP.Items.Count - 1); ii >= 0; ii--)
            {
                SegGroup aa = (SegGroup)lstGRP.Items[ii];
                if (!aa.IsSelected)
                {
                    for (maxSORT = (afterGRPs.Length - 1); maxSORT >= 0; maxSORT--)
                    {
                        if (afterGRPs[maxSORT] == 0) { afterGRPs[maxSORT] = aa.GROUP; break; }
                    }
                }
            }
            if (lstGRP.SelectedItems.Count == 0) { return; }
            for (ii = 0; ii < afterGRPs.Length; ii++)
            {
                SegGroup aa = sGen_3D.SegGroups.Where(r => r.GROUP == afterGRPs[ii]).First();
                if (aa != null) { aa.SORT = ii + 1; }
            }
            CollectionView myView = (CollectionView)CollectionViewSource.GetDefaultView(lstGRP.ItemsSource);
            myView.SortDescriptions.Add(new System.ComponentModel.SortDescription("SORT", System.ComponentModel.ListSortDirection.Ascending));
            Check_Group_Buttons();
        }

        /// <summary>
        /// Fills lstLDT with S_LINE_SPEC_TBL rows that match the full line numbers of the selected
        /// elements and supports.
        /// </summary>
        private void ShowLDT()
        {
            List<S_LINE_SPEC_TBL> lDT_Rows = new List<S_LINE_SPEC_TBL>();
            List<string> lines = new List<string>();
            // Only these run modes collect line numbers. In any other mode lstLDT ends up bound to
            // an empty result.
            if (SGenRunMode == SGenRunModes.SGenMain || SGenRunMode == SGenRunModes.SLine)
            {
                lines.AddRange(sGen_3D.EL_3Ds.Where(r => r.IsSelected).Select(r => r.LINE_NO_FULL).Distinct().ToList());
                if (sGen_3D.SUPP_3Ds != null) lines.AddRange(sGen_3D.SUPP_3Ds.Where(r => r.IsSelected).Select(r => r.LINE_NO_FULL).Distinct().ToList());
            }
            for (int ii = 0; ii < lines.Count; ii++)
            {
                // A null line number becomes "X-X-X", which splits into three parts and is looked
                // up as fluid, serial and class "X".
                if (lines[ii] == null) { lines[ii] = "X-X-X"; }
                var sp = lines[ii].Split(new char[] { '-' });
                if (sp.Length < 3) { continue; }
                string area = "_", fluid = "", serial = "", lineClass = "";
                // Four parts are read as area-fluid-serial-class and any other count as
                // fluid-serial-class. A value with fewer than three parts is skipped.
                if (sp.Length == 4) { area = sp[0]; fluid = sp[1]; serial = sp[2]; lineClass = sp[3]; }
                else { fluid = sp[0]; serial = sp[1]; lineClass = sp[2]; }
                // With CHK_AREA set the UNIT must match too. For a three-part number the area
                // stays "_".
                if (sGen_3D.CHK_AREA) lDT_Rows.AddRange(sGen_3D.S_LINE_SPEC_TBLs.Where(r => r.UNIT == area && r.FLUID == fluid && r.LINE == serial && r.CLASS == lineClass));
                else lDT_Rows.AddRange(sGen_3D.S_LINE_SPEC_TBLs.Where(r => r.FLUID == fluid && r.LINE == serial && r.CLASS == lineClass));
            }
            // LINQ runs this query lazily, so it is evaluated when the list enumerates it. Rows
            // with FLUID "_DUM" are left out.
            lstLDT.ItemsSource = lDT_Rows.Where(r => r.FLUID != "_DUM").Distinct().OrderBy(r => r.UNIT).ThenBy(r => r.FLUID).ThenBy(r => r.LINE).ThenBy(r => r.CLASS);
        }
        /// <summary>
        /// Enables the group move buttons only while something is selected. It marks
        /// cmdGroup_Reorder red when the group names no longer match their positions.
        /// </summary>
        private void Check_Group_Buttons()
        {
            int ii = 0;
            if (lstGRP.SelectedItems.Count == 0)
            { cmdGrUpUp.IsEnabled = false; cmdGrUp.IsEnabled = false; cmdGrDown.IsEnabled = false; cmdGrDownDown.IsEnabled = false; }
            else
            { cmdGrUpUp.IsEnabled = true; cmdGrUp.IsEnabled = true; cmdGrDown.IsEnabled = true; cmdGrDownDown.IsEnabled = true; }
            cmdGroup_Reorder.IsEnabled = false;
            cmdGroup_Reorder.Foreground = Brushes.Black;
            for (ii = 0; ii < lstGRP.Items.Count; ii++)
            {
                int rr = 0;
                // "Group-Equipment" counts as the last position. Other names give their number
                // after "Group-", so Group-1 then Group-3 flags the list at index 1, because 3 is
                // not 2.
                if ((lstGRP.Items[ii] as SegGroup).Group_Name == "Group-Equipment") { rr = lstGRP.Items.Count; }
                else { rr = (lstGRP.Items[ii] as SegGroup).Group_Name.Replace("Group-", "").ToInt32(); }
                if (rr != ii + 1) { cmdGroup_Reorder.IsEnabled = true; cmdGroup_Reorder.Foreground = Brushes.Red; break; }
            }
        }
        /// <summary>
        /// Sets the segment action buttons from the current selection and mirrors the results onto
        /// the plot window's context menu.
        /// </summary>
        private void Check_SEGM_Buttons()
        {
            int ii = 0;
            if (lstSEGM.SelectedItems.Count == 0)
            {
                cmdSEGMUpUp.IsEnabled = false; cmdSEGMUp.IsEnabled = false; cmdSEGMDown.IsEnabled = false; cmdSEGMDownDown.IsEnabled = false;
                cmdReverse.IsEnabled = false; cmdRemove.IsEnabled = false;
            }
            else
            {
                cmdSEGMUpUp.IsEnabled = true; cmdSEGMUp.IsEnabled = true; cmdSEGMDown.IsEnabled = true; cmdSEGMDownDown.IsEnabled = true;
                // Reverse is enabled only when at least one selected segment is type 0 or 1.
                cmdReverse.IsEnabled = false;
                foreach (Segment aa in lstSEGM.SelectedItems)
                {
                    if (aa != null && (aa.SEGM_TYPE == 0 || aa.SEGM_TYPE == 1)) { cmdReverse.IsEnabled = true; break; }
                }
                cmdRemove.IsEnabled = true;
            }
            cmdSEGM_Reorder.IsEnabled = false;
            cmdSEGM_Reorder.Foreground = Brushes.Black;
            for (ii = 0; ii < lstSEGM.Items.Count; ii++)
            {
                // Reorder turns red as soon as any segment name differs from SEGNAME of its
                // 1-based list position.
                if ((lstSEGM.Items[ii] as Segment).SEGM_NAME != Segment.SEGNAME(ii + 1)) { cmdSEGM_Reorder.IsEnabled = true; cmdSEGM_Reorder.Foreground = Brushes.Red; break; }
            }
            cmdSplit.IsEnabled = false;
            foreach (Segment aa in lstSEGM.SelectedItems)
            {
                if (aa != null && aa.HasValidBranches()) { cmdSplit.IsEnabled = true; break; }
            }
            cmdForcedConnection.IsEnabled = false;
            if (lstSEGM.SelectedItems.Count == 1) { cmdForcedConnection.IsEnabled = true; }
            cmdMerge.IsEnabled = false;
            // Merge needs exactly two selected segments.
            if (lstSEGM.SelectedItems.Count == 2)
            {
                var s0 = lstSEGM.SelectedItems[0] as Segment; var s1 = lstSEGM.SelectedItems[1] as Segment;
                if (s0 != null && s1 != null)
                {
                    // The condition reduces to the two segments sharing an end node: start with
                    // start, start with end, end with start, or end with end. For example, s0 from
                    // node 5 to node 7 and s1 from node 7 to node 9 share node 7.
                    if (!(s0.SEGM_SNODE != s1.SEGM_SNODE && s0.SEGM_SNODE != s1.SEGM_ENODE && s0.SEGM_ENODE != s1.SEGM_SNODE) || s0.SEGM_ENODE == s1.SEGM_ENODE)
                    { cmdMerge.IsEnabled = true; }
                }
            }
            cmdSpecialSort.IsEnabled = false;
            if (lstSEGM.SelectedItems.Count > 1) { cmdSpecialSort.IsEnabled = true; }
            // These context menu items copy the button states just computed, so they must be set
            // after them.
            frmSGenPlot.cmforMainViewPort_Reverse.IsEnabled = cmdReverse.IsEnabled;
            frmSGenPlot.cmforMainViewPort_Split.IsEnabled = cmdSplit.IsEnabled;
            frmSGenPlot.cmforMainViewPort_Merge.IsEnabled = cmdMerge.IsEnabled;
            frmSGenPlot.cmforMainViewPort_ForcedConnection.IsEnabled = cmdForcedConnection.IsEnabled;
            frmSGenPlot.cmforMainViewPort_Remove.IsEnabled = cmdRemove.IsEnabled;
        }
        /// <summary>
        /// Makes the current group list order permanent, then renumbers and renames the type 0/1
        /// segments by group order and segment order.
        /// </summary>
        private void cmdGroup_Reorder_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0;
            for (ii = 0; ii < lstGRP.Items.Count; ii++)
            {
                SegGroup tmpGRP = (lstGRP.Items[ii] as SegGroup); tmpGRP.SORT = ii + 1;
            }
            ii = 0;
            // The inner join drops segments whose GROUP has no SegGroup. Invalid segments and
            // those not of type 0 or 1 are left out, and the rest are ordered by group SORT, then
            // segment SORT.
            IEnumerable<int> vvvv = from r1 in sGen_3D.Segments
                                    join r2 in sGen_3D.SegGroups on r1.GROUP equals r2.GROUP
                                    where r1.IsValid && (r1.SEGM_TYPE == 0 || r1.SEGM_TYPE == 1)
                                    orderby r2.SORT, r1.SORT
                                    select r1.SEGM_ID;
            foreach (int aa in vvvv)
            {
                ii++;
                // Each matching segment gets the next number, from 1 up, as both SEGM_SORT and
                // name.
                Segment sSSSS = sGen_3D.Segments.Where(r => r.SEGM_ID == aa).First();
                sSSSS.SEGM_TBL.SEGM_SORT = ii;
                sSSSS.SEGM_NAME = Segment.SEGNAME(ii);
            }
            // Vent/dummy segments are reordered and nodes renumbered after the names are set. On
            // an error the method returns before Lists_Update, so the lists are not rebound.
            Segment.ReOrder_Vent_Dummy(sGen_3D);
            string err = ""; sGen_3D.Segments_NewNodeNumbers(ref err);
            if (err != "") { MessageBox.Show(err, "Error", MessageBoxButton.OK, MessageBoxImage.Error); return; }
            Lists_Update();
        }
        /// <summary>
        /// Turns the displayed segment order into SEGM_SORT values and names from 1 up, then
        /// renumbers nodes the same way as cmdGroup_Reorder_Click.
        /// </summary>
        public void cmdSEGM_Reorder_Click(object sender, RoutedEventArgs e)
        {
            int ii = 0;
            for (ii = 0; ii < lstSEGM.Items.Count; ii++)
            {
                Segment tmpSEGM = (lstSEGM.Items[ii] as Segment);
                tmpSEGM.SEGM_TBL.SEGM_SORT = ii + 1; tmpSEGM.SEGM_NAME = Segment.SEGNAME(ii + 1);
            }
            Segment.ReOrder_Vent_Dummy(sGen_3D);
            string err = ""; sGen_3D.Segments_NewNodeNumbers(ref err);
            if (err != "") { MessageBox.Show(err, "Error", MessageBoxButton.OK, MessageBoxImage.Error); return; }
            Lists_Update();
            // Redraws the node display in the plot window, using the current state of its node
            // checkbox.
            frmSGenPlot.Show_Nodes(frmSGenPlot.chkViewNode.IsChecked.Value);
        }
        /// <summary>
        /// Rebuilds the group, segment, line, file and element lists from sGen_3D and then
        /// refreshes both sets of buttons.
        /// </summary>
        public void Lists_Update()
        {
            // Group names are rewritten from SORT, so after a reorder the names match their
            // positions again and Check_Group_Buttons clears the red flag.
            foreach (SegGroup aa in sGen_3D.SegGroups.Where(r => r.Group_Name != "Group-Equipment")) { aa.Group_Name = "Group-" + aa.SORT.ToString(); }
            lstGRP.ItemsSource = null; lstGRP.ItemsSource = sGen_3D.SegGroups.Where(r => r.IsValid && r.Group_Name != "Group-Equipment").OrderBy(r => r.SORT);
            // Segment names are regenerated from SORT before rebinding. The segment list shows
            // valid segments of types 0, 1 and 2.
            foreach (Segment aa in sGen_3D.Segments) { aa.SEGM_NAME = Segment.SEGNAME(aa.SORT); }
            lstSEGM.ItemsSource = null; lstSEGM.ItemsSource = sGen_3D.Segments.Where(r => r.IsValid && ((r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1) || r.SEGM_TYPE == 2)).OrderBy(r => r.SORT);
            lstLINE.ItemsSource = null; lstLINE.ItemsSource = sGen_3D.SegLines.Where(r => r.IsValid).OrderBy(r => r.SORT);
            // The file list is rebuilt only outside SGenLite. UpdateFileSort runs while lstFILE is
            // unbound, before the list is bound again in SORT order.
            if (SGenRunMode != SGenRunModes.SGenLite)
            {
                lstFILE.ItemsSource = null;
                UpdateFileSort(chkSortperNode.IsChecked.Value);
                lstFILE.ItemsSource = sGen_3D.REF_FILES_TBLs.OrderBy(r => r.SORT);
            }
            // Each element takes FILE_NAME from the REF_FILES_TBL entry with the same FILE_ID
            // before lstEL is bound again.
            lstEL.ItemsSource = null; foreach (REF_FILES_TBL fff in sGen_3D.REF_FILES_TBLs)
            {
                foreach (EL_3D aa in sGen_3D.EL_3Ds.Where(r => r.FILE_ID == fff.FILE_ID)) { aa.FILE_NAME = fff.FILE_NAME; }
            }
            lstEL.ItemsSource = sGen_3D.EL_3Ds.Where(r => r.IsValid).OrderBy(r => r.SORT);
            Check_Group_Buttons(); Check_SEGM_Buttons();
        }
    }
}
