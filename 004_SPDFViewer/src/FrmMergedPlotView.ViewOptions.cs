/*
 * Toggles the overlay layers (nodes, loads, displacements, annotations, columns, dimensions and
 * hot-deformed shape) of a WPF window showing two 3D viewports, and rebuilds the restraint-note
 * labels. SmartViewOption_Click flips the one flag in viewOptions that matches the command sender
 * and copies it to the menu item and the context-menu item. It then sets a tri-state master
 * checkbox and either calls a Show_ method to draw the layer or removes that layer's cached
 * visuals from MainViewPort and SortViewPort. The per-layer lists below hold those visuals, so
 * hiding a layer never rebuilds anything. Show_Rest_Notes_Plot_forSystemView clears the old
 * restraint notes and builds new ones from each selected report's input notes placed at node
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using static RalleTro.Tools.EL_PRITERO;

namespace SPDFViewer
{

    public partial class FrmMergedPlotView : Window
    {
        // restore _old data for display
        private List<SteelMember3D> SteelMember3Ds = new List<SteelMember3D>();

        /// <summary>
        /// The hide branches of SmartViewOption_Click remove the visuals held in these lists from
        /// both viewports; the rest-note list is emptied and refilled by
        /// Show_Rest_Notes_Plot_forSystemView.
        /// </summary>
        private List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        private List<DIM_3D> dIM_3Ds = new List<DIM_3D>();
        private List<SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        private List<DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        private List<RESTNOTE_3D> rESTNOTE_3Ds = new List<RESTNOTE_3D>();
        private List<ELNOTE_3D> eLNOTE_3Ds = new List<ELNOTE_3D>();


        /// <summary>
        /// When the hot-deformed layer is hidden, the V3D of each entry here is taken out of both
        /// viewports.
        /// </summary>
        public List<EL_PRITERO> EL_PRITEROHs = new List<EL_PRITERO>();

        // display option

        private ViewOptions viewOptions = new ViewOptions();


        /// <summary>
        /// Shared handler for every view-option command: first it toggles state, then it sets the
        /// master checkbox, then it redraws or hides each layer whose block the sender passes.
        /// </summary>
        private void SmartViewOption_Click(object sender, RoutedEventArgs e)
        {
            // This first if/else-if chain toggles at most one of the node, load, displacement and
            // annotation flags, and keeps both checkable items in step with it.
            if (sender == MyCommands.ShowNodes)
            {
                viewOptions.IsShowNode = !viewOptions.IsShowNode;
                mnuViewOption_Smart_Node.IsChecked = viewOptions.IsShowNode;
                cmforMainViewPort_Smart_Node.IsChecked = viewOptions.IsShowNode;
            }
            else if (sender == MyCommands.ShowLoads)
            {
                viewOptions.IsShowLoad = !viewOptions.IsShowLoad;
                cmforMainViewPort_Smart_Load.IsChecked = viewOptions.IsShowLoad;
                mnuViewOption_Smart_Load.IsChecked = viewOptions.IsShowLoad;
            }
            else if (sender == MyCommands.ShowDisplacements)
            {
                viewOptions.IsShowDispl = !viewOptions.IsShowDispl;
                cmforMainViewPort_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
                mnuViewOption_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
            }
            else if (sender == MyCommands.ShowNozzleSPads)
            {
                viewOptions.IsShowAnnotation = !viewOptions.IsShowAnnotation;
                cmforMainViewPort_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
                mnuViewOption_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
            }
            // This starts a separate if chain rather than continuing the else-if, so the column,
            // dimension and hot-deformed flags are checked against the sender independently of the
            // chain above.
            if (sender == MyCommands.ShowColumns)
            {
                viewOptions.IsShowColumn = !viewOptions.IsShowColumn;
                cmforMainViewPort_Smart_Column.IsChecked = viewOptions.IsShowColumn;
                mnuViewOption_Smart_Column.IsChecked = viewOptions.IsShowColumn;
            }
            else if (sender == MyCommands.ShowDimsforChanges)
            {
                viewOptions.IsShowDim = !viewOptions.IsShowDim;
                mnuViewOption_Smart_Dim.IsChecked = viewOptions.IsShowDim;
                cmforMainViewPort_Smart_Dim.IsChecked = viewOptions.IsShowDim;
            }
            else if (sender == MyCommands.ShowHotDeformed)
            {
                viewOptions.IsShowHotDeformed = !viewOptions.IsShowHotDeformed;
                mnuViewOption_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
                cmforMainViewPort_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
            }
            // The master checkbox is tri-state over all seven flags: all on gives true, all off
            // gives false, and any mix gives null (indeterminate). For example, turning only nodes
            // off from an all-on state leaves it null.
            if (viewOptions.IsShowColumn && viewOptions.IsShowDim && viewOptions.IsShowDispl && viewOptions.IsShowLoad &&
                    viewOptions.IsShowNode && viewOptions.IsShowAnnotation && viewOptions.IsShowHotDeformed)
            {
                chkViewSDisplay.IsChecked = true;
            }


            else if (!viewOptions.IsShowColumn && !viewOptions.IsShowDim && !viewOptions.IsShowDispl && !viewOptions.IsShowLoad &&
                    !viewOptions.IsShowNode && !viewOptions.IsShowAnnotation && !viewOptions.IsShowHotDeformed)
            {
                chkViewSDisplay.IsChecked = false;
            }
            else
            {
                chkViewSDisplay.IsChecked = null;
            }


            // A null sender passes every block from here down, so each layer is redrawn or hidden
            // according to its current flag without toggling anything.
            if (sender == null || sender == MyCommands.ShowColumns)
            {
                if (viewOptions.IsShowColumn)
                {
                    Show_Columns_forSystemView();
                }
                else
                {

                    // Hiding columns removes both the member geometry (V3D) and its label (T_V3D)
                    // from both viewports.
                    foreach (var r in SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column))
                    {
                        MainViewPort.Children.Remove(r.V3D);
                        SortViewPort.Children.Remove(r.V3D);
                        MainViewPort.Children.Remove(r.T_V3D);
                        SortViewPort.Children.Remove(r.T_V3D);
                    }

                    // Dimensions flagged IsforColumn belong to the column layer and are hidden
                    // with it; the other dimensions are handled by the dimension layer below.
                    foreach (var v in dIM_3Ds.Where(r => r.IsforColumn == true))
                    {
                        foreach (var r in v.V3Ds) { MainViewPort.Children.Remove(r); SortViewPort.Children.Remove(r); }
                        foreach (var r in v.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(r);
                            SortViewPort.Children.Remove(r);
                            // Leader lines are separate visuals from their labels, so each one
                            // must be removed on its own or it stays on screen.
                            MainViewPort.Children.Remove(r.LeaderLine);
                            SortViewPort.Children.Remove(r.LeaderLine);
                        }
                    }

                }

            }
            if (sender == null || sender == MyCommands.ShowDimsforChanges)
            {
                if (viewOptions.IsShowDim)
                {
                    Show_Changed_Dims_forSystemView();
                }
                else
                {

                    // Only dimensions not tied to columns are hidden here, which leaves column
                    // dimensions under the control of the column toggle.
                    foreach (var v in dIM_3Ds.Where(r => r.IsforColumn == false))
                    {
                        foreach (var r in v.V3Ds) { MainViewPort.Children.Remove(r); SortViewPort.Children.Remove(r); }
                        foreach (var r in v.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(r);
                            SortViewPort.Children.Remove(r);
                            MainViewPort.Children.Remove(r.LeaderLine);
                            SortViewPort.Children.Remove(r.LeaderLine);
                        }
                    }
                }


            }

            if (sender == null || sender == MyCommands.ShowDisplacements)
            {
                if (viewOptions.IsShowDispl)
                {
                    // The displacement plot is drawn for the window's current review mode.
                    Show_Displ_Plot(this.sPDFReviewMode);
                }
                else
                {

                    foreach (var r in dISPL_3Ds)
                    {
                        foreach (var v in r.V3Ds)
                        {
                            MainViewPort.Children.Remove(v);
                            SortViewPort.Children.Remove(v);
                        }
                        foreach (var v in r.T_V3Ds)
                        {
                            MainViewPort.Children.Remove(v);
                            SortViewPort.Children.Remove(v);
                            MainViewPort.Children.Remove(v.LeaderLine);
                            SortViewPort.Children.Remove(v.LeaderLine);
                        }
                    }
                }
            }

            if (sender == null || sender == MyCommands.ShowHotDeformed)
            {
                // This layer is drawn or hidden only when at least one selected PDF has a report;
                // otherwise the flag and checkboxes still change, but nothing is added to or
                // removed from the viewports.
                if (SelsPDFs.Where(r => r.sReport != null).Count() > 0)
                {
                    if (viewOptions.IsShowHotDeformed)
                    {
                        Show_HotDefromed_Plot();
                    }
                    else
                    {
                        // Hiding only takes the visuals out of the viewports. EL_PRITEROHs keeps its
                        // entries for the next redraw.
                        foreach (var r in EL_PRITEROHs)
                        {
                            MainViewPort.Children.Remove(r.V3D);
                            SortViewPort.Children.Remove(r.V3D);

                        }
                    }
                }
            }

            if (sender == null || sender == MyCommands.ShowLoads)
            {
                if (viewOptions.IsShowLoad)
                {
                    Show_Loads_Plot_forSystemView();
                }
                else
                {
                    // Load labels are removed together with their leader lines from both
                    // viewports.
                    foreach (var r in sLOADS_3Ds)
                    {
                        MainViewPort.Children.Remove(r.T_V3D);
                        SortViewPort.Children.Remove(r.T_V3D);
                        MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                        SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    }
                }
            }

            if (sender == null || sender == MyCommands.ShowNodes)
            {
                if (viewOptions.IsShowNode)
                {
                    Show_Node_Numbers_forSystemView();
                }
                else
                {
                    // Node-number labels are removed with their leader lines; the node list itself
                    // is kept.
                    foreach (var r in nODE_3Ds)
                    {
                        MainViewPort.Children.Remove(r.T_V3D);
                        SortViewPort.Children.Remove(r.T_V3D);
                        MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                        SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    }
                }
            }

            if (sender == null || sender == MyCommands.ShowNozzleSPads)
            {

                // The annotation flag covers two layers at once: restraint notes and element
                // notes.
                if (viewOptions.IsShowAnnotation)
                {
                    Show_Rest_Notes_Plot_forSystemView();
                    Show_EL_Notes_forSystemView();
                }
                else
                {
                    // Restraint-note labels and their leader lines are taken out of both
                    // viewports.
                    foreach (var r in rESTNOTE_3Ds)
                    {
                        MainViewPort.Children.Remove(r.T_V3D);
                        SortViewPort.Children.Remove(r.T_V3D);
                        MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                        SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    }
                    // Element-note labels are removed the same way as restraint notes.
                    foreach (var r in eLNOTE_3Ds)
                    {
                        MainViewPort.Children.Remove(r.T_V3D);
                        SortViewPort.Children.Remove(r.T_V3D);
                        MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                        SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the restraint-note labels from scratch on each call, so it can be called again
        /// after data or selection changes without duplicating labels.
        /// </summary>
        private void Show_Rest_Notes_Plot_forSystemView()
        {
            // With nothing selected it returns before clearing, so any labels already shown stay
            // in place.
            if (SelsPDFs.Count() == 0) return;

            double unitlfac = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1000 : 39.37007874015748;


            // remove _old data
            foreach (var r in rESTNOTE_3Ds)
            {
                MainViewPort.Children.Remove(r.T_V3D);
                SortViewPort.Children.Remove(r.T_V3D);
                if (r.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                }

            }
            // The list is emptied so it holds only the labels created below, which are the ones a
            // later hide will remove.
            rESTNOTE_3Ds.Clear();

            foreach (var sr in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Input notes are joined to coordinate rows by node number: a note whose node has
                // no coordinate row is dropped, and a node with several coordinate rows gives one
                // label per row.
                var sp = sr.REST_NOTE_TBLs.Where(r => r.IsInputNote).Join(sr.CII_COOR_TBLs,
                   r1 => r1.REST_NODE,
                   r2 => r2.COOR_NODE,
                   (r1, r2) => new
                   {
                       r1.REST_NODE,
                       r1.REST_MERGED_INPUTNOTE,
                       r2.COOR_REF_PSIZEN,
                       r2.COOR_X9,
                       r2.COOR_Y9,
                       r2.COOR_Z9,
                       r2.COOR_VH

                   });

                foreach (var gr in sp)
                {
                    double dp = 0;
                    // The reference pipe size is passed through ODfromNPS; for inch units the
                    // result is divided by 25.4, so a value of 254 becomes 10.
                    var pc = gr.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) dp = pc.ToDouble() / 25.4;
                    else dp = pc.ToDouble();

                    // Commas in the merged note become line breaks, so "A,B" is shown as two
                    // lines.
                    string detail = gr.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");

                    // An empty note after the replacement makes no label.
                    if (detail != "")
                    {
                        // Position and diameter are multiplied by GPS. The bend flag is true when
                        // the node is in the report's BendNodes, and the report itself is passed
                        // along with the node number.
                        RESTNOTE_3D RESTNOTE_H = new RESTNOTE_3D
                        ((detail
                                    )
                            , gr.COOR_X9 * GPS
                            , gr.COOR_Y9 * GPS, gr.COOR_Z9 * GPS, dp * GPS,
                                gr.COOR_VH,
                            sr.BendNodes.Contains(gr.REST_NODE), 1, gr.REST_NODE, sr);


                        // The label is tracked here so the hide branch and the next rebuild can
                        // remove it.
                        rESTNOTE_3Ds.Add(RESTNOTE_H);

                        // New labels and leader lines are added only to SortViewPort, even though
                        // the removal code takes them out of both viewports.
                        SortViewPort.Children.Add(RESTNOTE_H.T_V3D);
                        if (RESTNOTE_H.T_V3D.LeaderLine != null) SortViewPort.Children.Add(RESTNOTE_H.T_V3D.LeaderLine);

                    }
                }


            }
        }
    }
}
