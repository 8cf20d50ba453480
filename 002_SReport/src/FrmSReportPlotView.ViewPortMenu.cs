/*
 * Handles the viewport context menu and view-option toggles of the 3D plot window. Each toggle
 * handler updates a shared ViewOptions flag and copies it onto every control showing that flag. It
 * then either calls a Show_ method or removes that category's Visual3D objects from both
 * MainViewPort and SortViewPort. Removal leaves the model lists such as cOOR_3Ds and dIM_3Ds
 * intact, so a later show can work from them again. The shift and segment-selection handlers act
 * on whatever is currently selected in sReport.EL_3DMs and sReport.SUPP_3DMs.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace S_Report

{
    /// <summary>
    /// FrmSReportPlot.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        private void cmforMainViewPort_ConvertToReference_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the owner form's element-list handler, passing null for both sender and
            // event args.
            frmSReport.cmforlstEL_ConvertToReference_Click(null, null);
        }
        /// <summary>
        /// 座標表示の表示・非表示
        /// </summary>
        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            // Checkable menu items and the checkbox have already flipped their own IsChecked when
            // Click fires, so their value is taken as is. The command sender carries no state, so
            // the flag is inverted instead. The (bool) cast assumes IsChecked is never null, which
            // holds for two-state controls.
            if (sender == cmforMainViewPort_ViewCoordinates) ViewOptions.IsShowCoordinates = (bool)cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates) ViewOptions.IsShowCoordinates = (bool)mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord) ViewOptions.IsShowCoordinates = (bool)chkViewCoord.IsChecked;
            else if (sender == MyCommands.ShowCoordinates) ViewOptions.IsShowCoordinates = !ViewOptions.IsShowCoordinates;

            // Copies the flag onto all three controls so they agree whichever one was used.
            // Setting IsChecked in code does not raise Click, so this does not re-enter the
            // handler.
            cmforMainViewPort_ViewCoordinates.IsChecked = ViewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = ViewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = ViewOptions.IsShowCoordinates;


            // The current labels are always removed from both viewports first, and only then
            // redrawn if the flag is on. Removing an item a viewport does not contain just returns
            // false.
            foreach (var c in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(c.T_V3D);
                SortViewPort.Children.Remove(c.T_V3D);
                // Only some labels have a leader line, so it is removed only when present.
                if (c.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(c.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(c.T_V3D.LeaderLine);
                }
            }
            if (ViewOptions.IsShowCoordinates)
            {
                Show_Coordinates_Plot();
            }
        }
        /// <summary>
        /// ビューオプションの表示・非表示（ToggledCommand）
        /// </summary>
        public void SmartViewOption_Click(object sender, RoutedEventArgs e)
        {
            // Only the matching command flips its flag. The split into two if-chains changes
            // nothing, because a sender can match at most one command. A null sender matches none
            // and leaves every flag unchanged.
            if (sender == MyCommands.ShowNodes)
            {
                ViewOptions.IsShowNode = !ViewOptions.IsShowNode;
                mnuViewOption_Smart_Node.IsChecked = ViewOptions.IsShowNode;
                cmforMainViewPort_Smart_Node.IsChecked = ViewOptions.IsShowNode;
            }
            else if (sender == MyCommands.ShowLoads)
            {
                ViewOptions.IsShowLoad = !ViewOptions.IsShowLoad;
                cmforMainViewPort_Smart_Load.IsChecked = ViewOptions.IsShowLoad;
                mnuViewOption_Smart_Load.IsChecked = ViewOptions.IsShowLoad;
            }
            else if (sender == MyCommands.ShowDisplacements)
            {
                ViewOptions.IsShowDispl = !ViewOptions.IsShowDispl;
                cmforMainViewPort_Smart_Displ.IsChecked = ViewOptions.IsShowDispl;
                mnuViewOption_Smart_Displ.IsChecked = ViewOptions.IsShowDispl;
            }
            else if (sender == MyCommands.ShowNozzleSPads)
            {
                ViewOptions.IsShowAnnotation = !ViewOptions.IsShowAnnotation;
                cmforMainViewPort_Smart_NozzleSPad.IsChecked = ViewOptions.IsShowAnnotation;
                mnuViewOption_Smart_NozzleSPad.IsChecked = ViewOptions.IsShowAnnotation;
            }
            if (sender == MyCommands.ShowColumns)
            {
                ViewOptions.IsShowColumn = !ViewOptions.IsShowColumn;
                cmforMainViewPort_Smart_Column.IsChecked = ViewOptions.IsShowColumn;
                mnuViewOption_Smart_Column.IsChecked = ViewOptions.IsShowColumn;
            }
            else if (sender == MyCommands.ShowDimsforChanges)
            {
                ViewOptions.IsShowDim = !ViewOptions.IsShowDim;
                mnuViewOption_Smart_Dim.IsChecked = ViewOptions.IsShowDim;
                cmforMainViewPort_Smart_Dim.IsChecked = ViewOptions.IsShowDim;
            }
            else if (sender == MyCommands.ShowHotDeformed)
            {
                ViewOptions.IsShowHotDeformed = !ViewOptions.IsShowHotDeformed;
                mnuViewOption_Smart_HotDeformed.IsChecked = ViewOptions.IsShowHotDeformed;
                cmforMainViewPort_Smart_HotDeformed.IsChecked = ViewOptions.IsShowHotDeformed;
            }

            // Summarises the seven flags in the tri-state checkbox. It is true when all are on and
            // false when all are off. Any mix, e.g. only nodes on, gives null (indeterminate).
            if (ViewOptions.IsShowColumn && ViewOptions.IsShowDim &&
                ViewOptions.IsShowDispl && ViewOptions.IsShowLoad &&
                ViewOptions.IsShowNode && ViewOptions.IsShowAnnotation && ViewOptions.IsShowHotDeformed)
            { chkViewSDisplay.IsChecked = true; }
            else if (!ViewOptions.IsShowColumn && !ViewOptions.IsShowDim &&
                     !ViewOptions.IsShowDispl && !ViewOptions.IsShowLoad &&
                     !ViewOptions.IsShowNode && !ViewOptions.IsShowAnnotation && !ViewOptions.IsShowHotDeformed)
            { chkViewSDisplay.IsChecked = false; }
            else { chkViewSDisplay.IsChecked = null; }


            // Each redraw block below runs only with a loaded sReport, and only for its own
            // command or a null sender. A null sender therefore re-applies all seven categories
            // from the current flags in one call.
            if (sReport != null && (sender == null || sender == MyCommands.ShowColumns))
            {
                if (ViewOptions.IsShowColumn)
                    Show_Columns();
                else
                {
                    // Hiding columns removes the beam models and their text. It also removes the
                    // dimensions flagged IsforColumn, which belong to this toggle rather than to
                    // the dimension toggle.
                    foreach (var v in colBEAM_3Ds)
                    {
                        MainViewPort.Children.Remove(v.V3D);
                        SortViewPort.Children.Remove(v.V3D);
                        MainViewPort.Children.Remove(v.T_V3D);
                        SortViewPort.Children.Remove(v.T_V3D);
                    }
                    foreach (var v in dIM_3Ds.Where(r => r.IsforColumn))
                    {
                        foreach (var v1 in v.V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);
                        }

                        foreach (var v1 in v.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);
                        }
                    }
                }
            }
            // Dimension toggle; it owns only the dimensions not flagged IsforColumn.
            if (sReport != null && (sender == null || sender == MyCommands.ShowDimsforChanges))
            {
                if (ViewOptions.IsShowDim)
                {
                    Show_Changed_Dims();
                }
                else
                {
                    // Both the dimension geometry and its text are removed, plus any leader line
                    // attached to a text item.
                    foreach (var v in dIM_3Ds.Where(r => !r.IsforColumn))
                    {
                        foreach (var v1 in v.V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);
                        }
                        foreach (var v1 in v.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);
                            if (v1.LeaderLine != null)
                            {
                                MainViewPort.Children.Remove(v1.LeaderLine);
                                SortViewPort.Children.Remove(v1.LeaderLine);
                            }
                        }
                    }
                }
            }
            // Displacement toggle: shows through Show_Displ_Plot, or strips every geometry and
            // text item of each displacement entry, leader lines included.
            if (sReport != null && (sender == null || sender == MyCommands.ShowDisplacements))
            {

                if (ViewOptions.IsShowDispl)
                {
                    Show_Displ_Plot();
                }
                else
                {
                    foreach (var ds in dISPL_3Ds)
                    {
                        foreach (var v1 in ds.V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);
                        }

                        foreach (var v1 in ds.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(v1);
                            SortViewPort.Children.Remove(v1);

                            if (v1.LeaderLine != null)
                            {
                                MainViewPort.Children.Remove(v1.LeaderLine);
                                SortViewPort.Children.Remove(v1.LeaderLine);
                            }
                        }

                    }

                }
            }
            if (sReport != null && (sender == null || sender == MyCommands.ShowHotDeformed))
            {

                if (ViewOptions.IsShowHotDeformed)
                {
                    // When displacement output exists, the user must first pick a thermal case in
                    // a dialog. Without output the plot is drawn directly with false.
                    if(sReport.OUTPUT_DISPLACEMENTS_TBLs.Count>0)
                    {
                        FrmHotDeformedCase dialog = new FrmHotDeformedCase();
                        List<string> t_case = new List<string>();
                        // "TC" is offered if any displacement case name contains "SUS".
                        if (sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.CASE.Contains("SUS")).Count() > 0)
                        {
                            t_case.Add("TC");
                        }
                        // Collects each distinct case name containing "+T" as candidates for
                        // numbered thermal cases.
                        var tmp = sReport.OUTPUT_DISPLACEMENTS_TBLs.
                            Where(r => r.CASE.Contains("+T")).Select(r => r.CASE).
                            Distinct().ToList();

                        foreach (var c in tmp)
                        {
                            // Only a numeric part returned by EXTBETWEEN for "+T" and "+" becomes
                            // an entry. For example, if it yields "2", the entry is "T2".
                            // Non-numeric results are dropped.
                            var s = c.EXTBETWEEN("+T", "+");
                            if (s.IsNumeric())
                            {
                                t_case.Add("T" + s);
                            }
                        }
                        // Several cases can share the same number, so duplicates are removed.
                        // "Max" is appended afterwards, so it appears exactly once, at the end.
                        t_case = t_case.Distinct().ToList();
                        t_case.Add("Max");

                        dialog.TCases = t_case;

                        dialog.ShowDialog();
                        // Cancelling turns the option back off and unchecks both menu items, so no
                        // hot deformed shape is drawn.
                        if (dialog.IsCanceled == true)
                        {
                            ViewOptions.IsShowHotDeformed = false;
                            mnuViewOption_Smart_HotDeformed.IsChecked = ViewOptions.IsShowHotDeformed;
                            cmforMainViewPort_Smart_HotDeformed.IsChecked = ViewOptions.IsShowHotDeformed;
                        }
                        else
                        {
                            // Drawn with true only after a case was confirmed in the dialog.
                            Show_HotDefromed_Plot(true);
                        }
                    }
                    else
                    {
                        Show_HotDefromed_Plot(false);
                    }
                }
                else
                {
                    // The hot deformed shape is drawn through sReport.EL_PRITEROHs, so hiding it
                    // removes those models rather than a list owned by this window.
                    foreach (var ds in sReport.EL_PRITEROHs)
                    {
                        MainViewPort.Children.Remove(ds.V3D);
                        SortViewPort.Children.Remove(ds.V3D);
                    }
                }
            }

            // Load toggle: removes only the load text labels and their leader lines.
            if (sReport != null && (sender == null || sender == MyCommands.ShowLoads))
            {
                if (ViewOptions.IsShowLoad)
                {
                    Show_Loads_Plot();
                }
                else
                {
                    foreach (var s1 in sLOADS_3Ds)
                    {
                        MainViewPort.Children.Remove(s1.T_V3D);
                        SortViewPort.Children.Remove(s1.T_V3D);
                        if (s1.T_V3D.LeaderLine != null)
                        {
                            MainViewPort.Children.Remove(s1.T_V3D.LeaderLine);
                            SortViewPort.Children.Remove(s1.T_V3D.LeaderLine);

                        }
                    }
                }
            }
            // Node toggle: removes only the node number labels and their leader lines.
            if (sReport != null && (sender == null || sender == MyCommands.ShowNodes))
            {
                if (ViewOptions.IsShowNode)
                {
                    Show_Node_Numbers();
                }
                else
                {
                    foreach (var n in nODE_3Ds)
                    {
                        MainViewPort.Children.Remove(n.T_V3D);
                        SortViewPort.Children.Remove(n.T_V3D);
                        if (n.T_V3D.LeaderLine != null)
                        {
                            MainViewPort.Children.Remove(n.T_V3D.LeaderLine);
                            SortViewPort.Children.Remove(n.T_V3D.LeaderLine);
                        }
                    }
                }
            }
            // The annotation flag governs two label lists, RESTNOTE_3Ds and ELNOTE_3Ds. Both are
            // shown together and removed together.
            if (sReport != null && (sender == null || sender == MyCommands.ShowNozzleSPads))
            {
                if (ViewOptions.IsShowAnnotation)
                {
                    Show_Rest_Notes_Plot();
                    Show_EL_Notes();

                }
                else
                {
                    foreach (var n in RESTNOTE_3Ds)
                    {
                        MainViewPort.Children.Remove(n.T_V3D);
                        SortViewPort.Children.Remove(n.T_V3D);
                        if (n.T_V3D.LeaderLine != null)
                        {
                            MainViewPort.Children.Remove(n.T_V3D.LeaderLine);
                            SortViewPort.Children.Remove(n.T_V3D.LeaderLine);
                        }
                    }
                    foreach (var n in ELNOTE_3Ds)
                    {
                        MainViewPort.Children.Remove(n.T_V3D);
                        SortViewPort.Children.Remove(n.T_V3D);
                        if (n.T_V3D.LeaderLine != null)
                        {
                            MainViewPort.Children.Remove(n.T_V3D.LeaderLine);
                            SortViewPort.Children.Remove(n.T_V3D.LeaderLine);
                        }
                    }
                }
            }


        }

        private void cmforMainViewPort_Shift_Click(object sender, RoutedEventArgs e)
        {
            // A node of 0 means nothing suitable is selected, and the dialog is then skipped.
            int node = 0;

            // These are deferred queries, so Count() and First() enumerate the selection again
            // each time.
            var sE = sReport.EL_3DMs.Where(r => r.IsSelected);
            var sS = sReport.SUPP_3DMs.Where(r => r.IsSelected);
            // Accepts exactly one selected element with a nonzero EL_TBL.EL_BENDAUX and no
            // selected supports, using its EL_TO node. For example, two selected elements fall
            // through both branches and return.
            if (sE.Count() == 1 && sE.First().EL_TBL.EL_BENDAUX != 0
                && sS.Count() == 0)
            {
                node = sE.First().EL_TO;
            }
            else if (sE.Count() == 0 && sS.Count() == 1)
            {
                node = sS.First().NODE;
            }
            if (node == 0)
                return;

            FrmCoordShift frmCoordShift = new FrmCoordShift(sReport, node, sPDFs);
            frmCoordShift.ShowDialog();
            // Coordinate follow-up runs only when the dialog reports a change, so a cancelled or
            // unchanged dialog leaves the plot as it is.
            if (frmCoordShift.IsDataChanged)
            {
                FollowUpforShiftedCoordinates(null);
            }
            frmCoordShift = null;

        }



        private void cmforMainViewPort_Selection_Segment_Click(object sender, RoutedEventArgs e)
        {
            // Gathers element IDs from both selected elements and selected supports. Distinct
            // means an element and a support sharing one EL_ID count once.
            List<int> EL_IDs = new List<int>();
            EL_IDs = sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_ID).ToList();
            EL_IDs.AddRange(sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.EL_ID).ToList());
            EL_IDs = EL_IDs.Distinct().ToList();



            // Exactly one element ID is required. Zero or several selected IDs do nothing.
            if (EL_IDs.Count() != 1) return;
            bool IsSmart = false;
            if (sender == cmforMainViewPort_Selection_Segment_Smart) IsSmart = true;

            // Order matters: the PCF tables are copied, the segment rows filled, then each
            // segment's SEGM_ELIDs refreshed. The lookup below depends on those lists being
            // current.
            sReport.CopyPCFTables(IsSmart);
            sReport.TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(sReport.JunctionNodes_PCF, null);
            /// Pick highlight segments

            foreach (var s in sReport.PCF_SEGM_TBLs)
            {
                s.Update_ELIDs(sReport.PCF_EL_TBLs);
            }
            // Takes the first segment whose element list contains the selected ID. If none does,
            // nothing is selected.
            var r1 = sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ELIDs.Contains(EL_IDs[0])).FirstOrDefault();
            if (r1 == null) return;
            List<int> id_p = new List<int>() { r1.SEGM_ID };
            // The result restarts from that whole segment, which already includes the originally
            // selected element.
            EL_IDs = new List<int>();
            EL_IDs.AddRange(r1.SEGM_ELIDs);
            if (IsSmart)
            {
                // In smart mode, neighbouring short segments are added. They must have header type
                // 1, 2, 10, 20 or 21 and element type 0. Their start node must be one of the
                // numbers in the found segment's SEGM_MEMO split on '-'. They may hold at most 4
                // elements and cannot be the found segment itself.
                foreach (var r in sReport.PCF_SEGM_TBLs.Where(r =>
               (new int[] { 1, 2, 10, 20, 21 }).Contains(r.SEGM_HEADERTYPE) &&
               r.SEGM_ETYPE == 0 && (r1.SEGM_MEMO.Split2('-').Select(s => s.ToInt32()).Contains(r.SEGM_SNODE)) && r.SEGM_NUMEL <= 4 && r.SEGM_ID != r1.SEGM_ID))
                {
                    EL_IDs.AddRange(r.SEGM_ELIDs);
                }


                // The second pass widens the limit to 8 elements but accepts only header types 1
                // or 2. Their SEGM_MAXPSIZE must be below the value PSize gives for "2". IDs added
                // twice are harmless, since the final step only tests Contains.
                var pSIZE = "2".PSize();
                foreach (var r in sReport.PCF_SEGM_TBLs.Where(r =>
                (new int[] { 1, 2 }).Contains(r.SEGM_HEADERTYPE) &&
                r.SEGM_ETYPE == 0 && (r1.SEGM_MEMO.Split2('-').Select(s => s.ToInt32()).Contains(r.SEGM_SNODE)) && r.SEGM_MAXPSIZE.ToInt32() < pSIZE.ToInt32()
                && r.SEGM_NUMEL <= 8 && r.SEGM_ID != r1.SEGM_ID))
                {
                    EL_IDs.AddRange(r.SEGM_ELIDs);
                }

                // Pairs each element of the found segment with its bend row, joined on EL_BENDAUX
                // equal to BEND_ID. Elements without a matching bend drop out.
                var r3 = from r1_1 in sReport.PCF_EL_TBLs
                         where r1.SEGM_ELIDs.Contains(r1_1.EL_ID)
                         join r2 in sReport.PCF_BEND_TBLs on r1_1.EL_BENDAUX equals r2.BEND_ID
                         select (r1_1.EL_ID, r2.BEND_NODE1, r2.BEND_REF_NODE, r2.BEND_NODE2, r2.BEND_NODE3);
                foreach (var r2 in r3)
                {
                    // For each bend, takes the first header-1 segment of element type 1 or 2 whose
                    // SEGM_SNODE equals the element ID. Its element list must contain both
                    // BEND_NODE1 and BEND_NODE3, and its size must be below the same PSize limit.
                    var r4 = sReport.PCF_SEGM_TBLs.Where(

                    r => r.SEGM_HEADERTYPE == 1 && (r.SEGM_ETYPE == 1 || r.SEGM_ETYPE == 2) &&
                         r.SEGM_SNODE == r2.EL_ID && r.SEGM_ELIDs.Contains(r2.BEND_NODE1) &&
                         r.SEGM_ELIDs.Contains(r2.BEND_NODE3) && r.SEGM_SNODE == r2.EL_ID &&
                         r.SEGM_MAXPSIZE.ToInt32() < pSIZE.ToInt32()).FirstOrDefault();
                    if (r4 != null)
                    {
                        EL_IDs.AddRange(r4.SEGM_ELIDs);
                    }
                }
            }

            // Marks every collected element as selected and adds it to the list box selection.
            // Earlier selections are not cleared here.
            foreach (var r in sReport.EL_3DMs.Where(r => EL_IDs.Contains(r.EL_ID)))
            {
                r.IsSelected = true;
                LstEL.SelectedItems.Add(r);
            }
        }
    }
}
