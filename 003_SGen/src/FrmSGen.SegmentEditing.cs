/*
 * Event handlers for editing the pipe segments in sGen_3D (remove, reverse, split and merge), plus
 * the auto-zoom toggle of the plot window. Each edit handler changes the segment list first and
 * then runs much the same follow-up: Segment.ReOrder_Vent_Dummy, Segments_NewNodeNumbers (an error
 * message stops the handler at that point), usually ResetSupport, then Lists_Update and the elbow
 * update. Last, it restores the list selection and redraws the reference and nodes in frmSGenPlot.
 * The handlers share the sGen_3D model, the lstSEGM list and the frmSGenPlot window, which must
 * exist before any of them run.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Dsafa.WpfColorPicker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using MessageBox = System.Windows.MessageBox;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Removal only sets IsValid to false on the selected segments instead of deleting them
        /// from the model, and the final step enables the plot's cancel-removal command.
        /// </summary>
        public void cmdRemove_Click(object sender, RoutedEventArgs e)
        {
            List<int> sEGM_IDs = new List<int>();
            List<int> nODE_IDs = new List<int>();
            string errorMsg;

            foreach (Segment segment in lstSEGM.SelectedItems)
            {
                segment.IsValid = false;
                sEGM_IDs.Add(segment.SEGM_ID);
            }

            // A group is invalidated when no valid element in EL_3Ds still carries its GROUP
            // value; for example, if all three elements of group 5 are now invalid, group 5 is
            // invalidated too.
            foreach (var sGROUP in sGen_3D.SegGroups)
            {
                if (sGen_3D.EL_3Ds.Where(r => r.IsValid == true && r.GROUP == sGROUP.GROUP).Count() == 0) 
                {
                    sGROUP.IsValid = false;
                }
            }

            // Lines are handled the same way as groups, matched by LINE_NO_FULL.
            foreach (var sLINE in sGen_3D.SegLines)
            {
                if (sGen_3D.EL_3Ds.Where(r => r.IsValid == true && r.LINE_NO_FULL == sLINE.LINE_NO_FULL).Count() == 0)                
                {
                    sLINE.IsValid = false;
                }
            }

            Segment.ReOrder_Vent_Dummy(sGen_3D);

            errorMsg = "";
            sGen_3D.Segments_NewNodeNumbers(ref errorMsg);
            // If renumbering reports an error, the handler shows it and returns; the segments stay
            // marked invalid and the lists and plot are not refreshed.
            if (errorMsg != "")
            {
                MessageBox.Show(errorMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Lists_Update();

            // Hiding and then showing the reference again redraws it against the changed model,
            // but only while the reference checkbox is both enabled and checked.
            if (frmSGenPlot.chkShowReference.IsEnabled && frmSGenPlot.chkShowReference.IsChecked == true)
            {
                frmSGenPlot.Hide_Refernece();
                frmSGenPlot.UnHide_Refernece();
            }

            // Running the reorder handler directly, with null arguments, applies the sort step
            // after the removal.
            cmdSEGM_Reorder_Click(null, null);
            frmSGenPlot.Show_Nodes((bool)frmSGenPlot.chkViewNode.IsChecked);
            frmSGenPlot.cmforMainViewPort_CancelRemoval.IsEnabled = true;
        }
        /// <summary>
        /// Reverses the selected segments except Vent/Drain ones (SEGM_TYPE 2). When a segment
        /// touches crosses, it can also reverse the connected cross segments. Otherwise it can ask,
        /// per segment, whether the downstream branches should be sorted again.
        /// </summary>
        public void cmdReverse_Click(object sender, RoutedEventArgs e) {
            bool isYesAll = true;
            bool isYesforAllNext = false;
            bool isNoforAllNext = false;
            bool isYesforAll = false;
            bool isNoforAll = false;
            bool ChkReverseSameSizeBranches = false;
            bool ChkReverseEnBranches = false;
            bool isCancelled = false;
            List<int> sEGM_IDs = new List<int>();
            List<int> sEGM_IDs2 = new List<int>();
            List<int> sEGM_IDs3 = new List<int>();
            Segment segment = new Segment();

            //Vent/Drain segments shall not be reversed
            foreach (Segment segmentA in lstSEGM.SelectedItems)
            {
                if (segmentA.SEGM_TYPE == 2)
                {
                    MessageBox.Show("Segments identified as 'Vent/Drain' will not be reversed.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    // The break keeps the notice to a single message however many Vent/Drain
                    // segments are selected.
                    break;
                }
            }


            foreach (Segment segmentA in lstSEGM.SelectedItems)
            {
                segment = segmentA;

                if (segment.SEGM_TYPE == 2)
                {
                    continue;
                }

                sEGM_IDs.Add(segment.SEGM_ID);

                // A segment goes into sEGM_IDs2 (the ones that get the sort dialog) when more than
                // one other valid type-1 segment starts (STYPE 1) or ends (ETYPE 1) on one of its
                // inner nodes. Nodes equal to the segment's own start or end node do not count, so
                // one such branch is not enough.
                if (sGen_3D.Segments.Where(r => r.IsValid == true && r.SEGM_ID != segment.SEGM_ID && r.SEGM_TYPE == 1
                                            && ((r.SEGM_STYPE == 1 && (segment.SEGM_NODES).Contains(r.SEGM_SNODE) &&
                                                  r.SEGM_SNODE != segment.SEGM_SNODE && r.SEGM_SNODE != segment.SEGM_ENODE)
                                              ||
                                                  (r.SEGM_ETYPE == 1 && (segment.SEGM_NODES).Contains(r.SEGM_ENODE) &&
                                                  r.SEGM_ENODE != segment.SEGM_SNODE && r.SEGM_ENODE != segment.SEGM_ENODE))).Count() > 1)
                {
                    sEGM_IDs2.Add(segment.SEGM_ID);
                }
                
            }


            // Reversal then runs in ascending SORT order, not in the order the items were
            // selected.
            sEGM_IDs = (from r in sGen_3D.Segments
                        where sEGM_IDs.Contains(r.SEGM_ID)
                        orderby r.SORT ascending
                        select r.SEGM_ID).ToList();

            bool isConnectedtoCrosses = false;
            bool isConfirmed = false;
            foreach (var sEGM_ID in sEGM_IDs)
            {
                var sEGM_TBL = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First().SEGM_TBL;
                 // The node list comes from SEGM_MEMO, split on '-' into integers; the cross count
                 // only looks at the inner nodes.
                 List<int> sEGM_NODES = sEGM_TBL.SEGM_MEMO.Split2('-').Select(r => r.ToInt32()).ToList();
                                   
                int connectedNODEsofCross = sEGM_NODES.Where(r => r != sEGM_TBL.SEGM_SNODE && r != sEGM_TBL.SEGM_ENODE && Segment.NodesAtCross.Contains(r)).Count();
                // The question is asked at most once: the first segment with one or two inner
                // nodes in NodesAtCross ends the scan, whether the answer is Yes or No.
                if (connectedNODEsofCross == 2 || connectedNODEsofCross == 1)
                {
                    isConnectedtoCrosses = true;
                    MessageBoxResult result = MessageBox.Show("Do you want to reverse and sort preceding or succeeding [Cross] segments of selected segment(s)?",
                                                                "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)   isConfirmed = true;
                    
                    break;
                }
            }

            // Only a Yes to the cross question takes this path. A No, or having no cross contact
            // at all, falls through to the per-segment branch dialog.
            if (isConnectedtoCrosses & isConfirmed)
            {
                foreach (var sEGM_ID in sEGM_IDs)
                {
                     segment = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    segment.Reverse();
                    segment.ReverseAndSortConnectedCrossSegments();
                }

                frmSGenPlot.Show_Flows();
            }
            else
            {
                foreach (var sEGM_ID in sEGM_IDs)
                {
                    // Clearing the branch list each pass means a segment without a dialog never
                    // triggers the re-sort, even though isYesAll still holds the previous dialog's
                    // answer.
                    sEGM_IDs3.Clear();

                    if (sEGM_IDs2.Contains(sEGM_ID))
                    {
                        segment = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();

                        // The two checkbox states start from the answers given in the previous
                        // dialog of this run. Each box is enabled only if the segment has the
                        // matching kind of downstream branch.
                        var dlg = new FrmUserConfirm(FlagUserConfirmForms.Reverse, frmSGenPlot, sGen_3D)
                        {
                            Msg = "Do you want to sort the downstream branches per branch sequence?",
                            ChkMsg1 = "Include same size branches for sorting.",
                            ChkMsg2 = "Include branches entering the subject segment.",
                            IsChecked1 = ChkReverseSameSizeBranches, IsChecked2 = ChkReverseEnBranches,
                            
                            SEGM_ID = sEGM_ID,
                            IsEnabled_chkBox1 = segment.HasSameSizeBranchatDownstream(),
                            IsEnabled_chkBox2 = segment.HasEnteringBranchatDownstream()
                        };

                        dlg.ShowDialog();
                        isYesAll = dlg.IsYes;
                        isYesforAllNext = dlg.IsYesforAllNext;
                        isNoforAll = dlg.IsNo;
                        isNoforAllNext = dlg.IsNoforAllNext;
                        ChkReverseSameSizeBranches = dlg.IsChecked1;
                        ChkReverseEnBranches = dlg.IsChecked2;
                        isCancelled = dlg.IsCancelled;
                        sEGM_IDs3 = dlg.SEGM_IDs_Branches;
                        dlg = null;
                    }

                    // A cancel stops before the current segment is reversed; segments already
                    // reversed stay reversed, and the follow-up below still runs.
                    if (isCancelled)
                    {
                        break;
                    }


                    segment = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    segment.Reverse();
                    frmSGenPlot.Show_Flows();

                    if (isYesAll)
                    {
                        if (sEGM_IDs3.Count() > 0)
                        {
                            bool ChkReverseSameSizeBranches2 = ChkReverseSameSizeBranches;
                            bool ChkReverseEnBranches2 = ChkReverseEnBranches;
                            // The new order is built in three parts: all valid segments up to and
                            // including this segment's SORT, then the chosen branches, then the
                            // remaining valid segments after it that are not chosen branches.
                            List<int> sEGM_IDsSorted = (from r in sGen_3D.Segments where r.IsValid == true && r.SORT <= segment.SORT orderby r.SORT ascending select r.SEGM_ID).ToList();
                            // Each branch is placed by the later of the positions of its start and
                            // end node in the reversed segment's node list; IndexOf gives -1 for a
                            // node that is not on the list, so Max picks the one that is. For
                            // example, with nodes [10,20,30,40], a branch ending at 20 (index 1)
                            // comes before one starting at 30 (index 2).
                            foreach (var sEGM_ID3 in (from r in sGen_3D.Segments where sEGM_IDs3.Contains(r.SEGM_ID) orderby Math.Max(segment.SEGM_NODES.IndexOf(r.SEGM_SNODE), segment.SEGM_NODES.IndexOf(r.SEGM_ENODE)) ascending select r.SEGM_ID).ToList())
                            {
                                sEGM_IDsSorted.Add(sEGM_ID3);
                            }

                            foreach (var sEGM_ID4 in (from r in sGen_3D.Segments where r.IsValid == true && r.SORT > segment.SORT && !sEGM_IDs3.Contains(r.SEGM_ID) orderby r.SORT ascending select r.SEGM_ID).ToList())
                            {
                                sEGM_IDsSorted.Add(sEGM_ID4);
                            }

                            // SEGM_SORT is rewritten as 1, 2, 3... in the order just built.
                            int SORT_ = 0;
                            foreach (var sEGM_ID5 in sEGM_IDsSorted)
                            {
                                SORT_ += 1;
                                sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID5).First().SEGM_TBL.SEGM_SORT = SORT_;
                            }

                        }
                    }
                    
                }
            }

            Segment.ReOrder_Vent_Dummy(sGen_3D);

            var errorMsg = "";
            sGen_3D.Segments_NewNodeNumbers(ref errorMsg);
            if (errorMsg != "")
            {
                MessageBox.Show(errorMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sGen_3D.ResetSupport(frmSGenPlot);

            Lists_Update();
            frmSGenPlot.UpdateElbowElementsPerNewDirection();

            // The reversed segments are selected again after the lists have been rebuilt.
            foreach (var segmentA in sGen_3D.Segments.Where(r => sEGM_IDs.Contains(r.SEGM_ID)))
            {
                lstSEGM.SelectedItems.Add(segmentA);
            }


            if (frmSGenPlot.chkShowReference.IsEnabled && frmSGenPlot.chkShowReference.IsChecked == true)
            {
                frmSGenPlot.Hide_Refernece();
                frmSGenPlot.UnHide_Refernece();
            }
            frmSGenPlot.Show_Nodes((bool)frmSGenPlot.chkViewNode.IsChecked);
        }







        /// <summary>
        /// Keeps the file-list auto-zoom checkbox in step with this one and passes the setting on
        /// to the plot window.
        /// </summary>
        private void chkAutoZoom_Click(object sender, RoutedEventArgs e)
        {
            if (frmSGenPlot == null) return;
            chkAutoZoomforFileList.IsChecked = chkAutoZoom.IsChecked;
            frmSGenPlot.IsAutoZoom = (bool)chkAutoZoom.IsChecked;
            // Any exception from Show or ZoomSelected leads to a new plot window built on the same
            // models. That includes the one WPF raises when Show is called on a window that was
            // closed. The new window gets the iso view that matches the Z-up setting.
            try
            {
                frmSGenPlot.Show();
                frmSGenPlot.ZoomSelected();
            }catch
            {
                frmSGenPlot = new FrmSGenPlot(sGen_3D, sGen_CII, this) { IsAutoZoom = (bool)chkAutoZoom.IsChecked };
                frmSGenPlot.Show();
                PlotTools.SetIsoViewUp(frmSGenPlot.MainViewPort, EL_PRITERO.IsZUp);
                frmSGenPlot.ShowPlot();
            }

        }

        /// <summary>
        /// Splits the selected segments one by one through FrmSegment_Split, then renumbers the
        /// model and selects both the original and the new segments.
        /// </summary>
        public void cmdSplit_Click(object sender, RoutedEventArgs e)
        {

            List<int> sEGM_IDs = new List<int>();
            // This check reads the segments' IsSelected flag, while the split loop below walks
            // lstSEGM.SelectedItems.
            foreach (var segment in sGen_3D.Segments.Where(r =>r.IsSelected==true))
            {
                if (segment.HasValidBranches() == false)
                {
                    sEGM_IDs.Add(segment.SEGM_ID);
                }
            }


            if (sEGM_IDs.Count > 0)
            {
                MessageBoxResult result =  MessageBox.Show("Segment(s) with no branches have been removed from the selected segments.",
                                                           "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Information);
                // Cancel ends the handler before anything is split; OK drops the segments without
                // branches from the selection and carries on.
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }

                foreach (var segmentA in sGen_3D.Segments.Where(r => sEGM_IDs.Contains(r.SEGM_ID)))
                {
                    lstSEGM.SelectedItems.Remove(segmentA);
                }
            }





            sEGM_IDs.Clear();
            List<int> sEGM_IDs2 = new List<int>();
            foreach (var segmentA in lstSEGM.SelectedItems)
            {
                var sEGM_ID = ((Segment)segmentA).SEGM_ID;
                sEGM_IDs.Add(sEGM_ID);

                var dlg = new FrmSegment_Split(sGen_3D, sEGM_ID) { frmSGenPLOT = frmSGenPlot };
                dlg.ShowDialog();
                // Any dialog closed without Yes stops the loop; splits already done are kept and
                // still go through the follow-up.
                if (dlg.IsYes == false)
                {
                    break;
                }               

                // The last entry in Segments is taken as the segment the split just created.
                var sEGM_ID_SPT = sGen_3D.Segments.Last().SEGM_ID;

                sEGM_IDs2.Add(sEGM_ID_SPT);

                frmSGenPlot.Show_Flows();
            }

            if (sEGM_IDs2.Count > 0)
            {
                sEGM_IDs.AddRange(sEGM_IDs2);
            }

 
            Segment.ReOrder_Vent_Dummy(sGen_3D);
            
            var errorMsg = "";
            sGen_3D.Segments_NewNodeNumbers(ref errorMsg);
            if (errorMsg != "")
            {
                MessageBox.Show(errorMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sGen_3D.ResetSupport(frmSGenPlot);
            Lists_Update();
            frmSGenPlot.UpdateElbowElementsPerNewDirection();

            // The original segments and the new pieces are selected again and flagged IsSelected.
            foreach (var segmentA in sGen_3D.Segments.Where(r => sEGM_IDs.Contains(r.SEGM_ID)))
            {
                segmentA.IsSelected = true;
                lstSEGM.SelectedItems.Add(segmentA);
            }

            if (frmSGenPlot.chkShowReference.IsEnabled && frmSGenPlot.chkShowReference.IsChecked == true)
            {
                frmSGenPlot.Hide_Refernece();
                frmSGenPlot.UnHide_Refernece();
            }
            frmSGenPlot.Show_Nodes((bool)frmSGenPlot.chkViewNode.IsChecked);
        }

        /// <summary>
        /// Merges exactly the first two selected segments; it needs at least two selected items and
        /// ignores any others.
        /// </summary>
        public void cmdMerge_Click(object sender, RoutedEventArgs e)
        {
            int SORT = 0;

            Segment segH;
            Segment segT;

            // The segment with the lower SORT becomes the head and takes in the other one, which
            // is then removed from Segments.
            if ((lstSEGM.SelectedItems[0] as Segment).SORT < (lstSEGM.SelectedItems[1] as Segment).SORT)
            {
                segH = (lstSEGM.SelectedItems[0] as Segment);
                segT = (lstSEGM.SelectedItems[1] as Segment);
            }
            else
            {
                segH = (lstSEGM.SelectedItems[1] as Segment);
                segT = (lstSEGM.SelectedItems[0] as Segment);
            }

            segH.MergeWith(segT);
            sGen_3D.Segments.Remove(segT);

            frmSGenPlot.Show_Flows();
            Segment.ReOrder_Vent_Dummy(sGen_3D);

            // After the merge, the SEGM_SORT values of the reference segments with SEGM_REF_AVAIL
            // set are compacted in their current order. For example, 1, 2, 4 becomes 1, 2, 3.
            var SEGM_IDs = (from r in sGen_3D.REF_SEGM_TBLs
                            where r.SEGM_REF_AVAIL == true
                            orderby r.SEGM_SORT
                            select r.SEGM_ID).ToList();

            SORT = 0;
            foreach (var s_ID in SEGM_IDs)
            {
                SORT += 1;
                sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_ID == s_ID).First().SEGM_SORT = SORT;
            }

            var errorMsg = "";
            // Node numbers are rebuilt only after the merged tail has gone; an error here returns
            // before the lists are refreshed.
            sGen_3D.Segments_NewNodeNumbers(ref errorMsg);
            if (errorMsg != "")
            {
                MessageBox.Show(errorMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sGen_3D.ResetSupport(frmSGenPlot);
            Lists_Update();
            frmSGenPlot.UpdateElbowElementsPerNewDirection();
            // Only the merged head is selected again, since the tail no longer exists.
            lstSEGM.SelectedItems.Add(segH);

            if (frmSGenPlot.chkShowReference.IsEnabled && frmSGenPlot.chkShowReference.IsChecked == true)
            {
                frmSGenPlot.Hide_Refernece();
                frmSGenPlot.UnHide_Refernece();
            }
            frmSGenPlot.Show_Nodes((bool)frmSGenPlot.chkViewNode.IsChecked);
        }



    }




}
