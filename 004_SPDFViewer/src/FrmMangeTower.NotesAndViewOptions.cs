/*
 * Toggles the smart-view overlays of the 3D tower view: nodes, loads, displacements, nozzle and
 * support annotations, columns and changed dimensions. The menu and context-menu check marks stay
 * in step with the toggles. Each click flips one flag in the shared viewOptions and then
 * re-applies every overlay flag. An overlay that is on is rebuilt by its Show_ method. An overlay
 * that is off has its stored visuals and leader lines removed from both MainViewPort and
 * SortViewPort. The two note builders here drop their previous visuals and list entries first,
 * then join each selected report's tables to node coordinates and add new note visuals to
 * SortViewPort.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Linq;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Threading;
using System.Data;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// The sender is compared by reference with the command objects, so only one of the six
        /// flags changes per click. The main menu item and the viewport context-menu item are both
        /// set from the new flag value so the two menus agree.
        /// </summary>
        private void SmartViewOption_Click(object sender, RoutedEventArgs e)
        {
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
            // The master checkbox is tri-state. It is true only when all six flags are on and
            // false only when all six are off. Any mix, for example nodes and loads on with the
            // rest off, sets it to null, which shows as indeterminate.
            if (viewOptions.IsShowColumn && viewOptions.IsShowDim && viewOptions.IsShowDispl && viewOptions.IsShowLoad && viewOptions.IsShowNode && viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = true;
            }
            else if (!viewOptions.IsShowColumn && !viewOptions.IsShowDim && !viewOptions.IsShowDispl && !viewOptions.IsShowLoad && !viewOptions.IsShowNode && !viewOptions.IsShowAnnotation)
            {
                chkViewSDisplay.IsChecked = false;
            }
            else
            {
                chkViewSDisplay.IsChecked = null;
            }
            // The blocks below run for every flag on every click, not just the one that was
            // toggled. Overlays that are still on are therefore redrawn each time.
            if (viewOptions.IsShowDim)
            {
                Show_Changed_Dims_forSystemView();
            }
            else
            {
                // Only dimensions not flagged for columns are removed here, so column dimensions
                // stay in the view when this flag is off.
                foreach (var item in dIM_3Ds.Where(r => !r.IsforColumn))
                {
                    foreach (var jj in item.V3Ds)
                    {
                        // Visuals are removed from both viewports because a visual may sit in
                        // either one. Visual3DCollection.Remove returns false for a child it does
                        // not hold.
                        MainViewPort.Children.Remove(jj);
                        SortViewPort.Children.Remove(jj);
                    }
                    foreach (var dlg in item.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(dlg);
                        SortViewPort.Children.Remove(dlg);
                        MainViewPort.Children.Remove(dlg.LeaderLine);
                        SortViewPort.Children.Remove(dlg.LeaderLine);
                    }
                }
            }
            // The displacement plot is rebuilt from towerDefineTable. Turning it off removes both
            // the plot visuals and the text visuals with their leader lines.
            if (viewOptions.IsShowDispl)
            {
                Show_Displ_Plot(towerDefineTable);
            }
            else
            {
                foreach (var item in dISPL_3Ds)
                {
                    foreach (var item1 in item.V3Ds)
                    {
                        MainViewPort.Children.Remove(item1);
                        SortViewPort.Children.Remove(item1);
                    }
                    foreach (var item1 in item.T_V3Ds)
                    {
                        MainViewPort.Children.Remove(item1);
                        SortViewPort.Children.Remove(item1);
                        MainViewPort.Children.Remove(item1.LeaderLine);
                        SortViewPort.Children.Remove(item1.LeaderLine);
                    }

                }
            }
            if (viewOptions.IsShowLoad)
            {
                Show_Loads_Plot_forSystemView();
            }
            else
            {
                // Each load, node, restraint-note and element-note entry carries a single text
                // visual plus its leader line, unlike dimensions and displacements, which hold
                // lists of visuals.
                foreach (var item in sLOADS_3Ds)
                {
                    MainViewPort.Children.Remove(item.T_V3D);
                    SortViewPort.Children.Remove(item.T_V3D);
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            if (viewOptions.IsShowNode)
            {
                Show_Node_Numbers_forSystemView();
            }
            else
            {
                foreach (var item in nODE_3Ds)
                {
                    MainViewPort.Children.Remove(item.T_V3D);
                    SortViewPort.Children.Remove(item.T_V3D);
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            if (viewOptions.IsShowAnnotation)
            {
                // One flag governs both restraint notes and element notes, so they are shown or
                // hidden together.
                Show_Rest_Notes_Plot_forSystemView();
                Show_EL_Notes_forSystemView();
            }
            else
            {
                foreach (var item in rESTNOTE_3Ds)
                {
                    MainViewPort.Children.Remove(item.T_V3D);
                    SortViewPort.Children.Remove(item.T_V3D);
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
                foreach (var item in eLNOTE_3Ds)
                {
                    MainViewPort.Children.Remove(item.T_V3D);
                    SortViewPort.Children.Remove(item.T_V3D);
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
        }
        /// <summary>
        /// The function returns at once when no PDFs are selected. In that case the earlier
        /// restraint-note visuals are neither removed nor rebuilt.
        /// </summary>
        private void Show_Rest_Notes_Plot_forSystemView()
        {
            if (SelsPDFs.Count() == 0) return;
            foreach (var item in rESTNOTE_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
                // The null check is needed because a note may be built without a leader line.
                if (item.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            // The list is emptied after removal so that rebuilding does not keep stale entries
            // alongside the new ones.
            rESTNOTE_3Ds.Clear();
            // Selected entries whose sReport is null are skipped.
            foreach (var item in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Only restraint notes marked as input notes are joined to coordinate rows on the
                // node number. A node with no coordinate row yields no note, and a node matching
                // several coordinate rows yields one note per match.
                var queryLondon =
                   from r1 in item.REST_NOTE_TBLs.Where(r => r.IsInputNote)
                   join r2 in item.CII_COOR_TBLs on
                       r1.REST_NODE equals r2.COOR_NODE
                   select new { NODE = r1.REST_NODE, INF = r1.REST_MERGED_INPUTNOTE, NDIA = r2.COOR_REF_PSIZEN, X = r2.COOR_X9, Y = r2.COOR_Y9, Z = r2.COOR_Z9, VH = r2.COOR_VH };
                foreach (var gr in queryLondon)
                {
                    double nd = 0;
                    // The nominal size is turned into an outside-diameter string. When the length
                    // unit is inch, the value is divided by 25.4; for example, 114.3 becomes 4.5.
                    string t1 = gr.NDIA.ToString().ODfromNPS();
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) nd = t1.ToDouble() / 25.4; else nd = t1.ToDouble();
                    // Commas in the merged note become line breaks, so each part is shown on its
                    // own line.
                    string note = gr.INF.Replace(",", "\r\n");
                    // Notes that are empty after the join are not drawn.
                    if (note != "")
                    {
                        // Coordinates and diameter are multiplied by EL_PRITERO.GPS so the note lines
                        // up with the scaled piping model.
                        RESTNOTE_3D r1 = new RESTNOTE_3D(note, gr.X * EL_PRITERO.GPS, gr.Y * EL_PRITERO.GPS, gr.Z * EL_PRITERO.GPS, nd * EL_PRITERO.GPS, gr.VH, item.BendNodes.Contains(gr.NODE), 1, gr.NODE, item);
                        rESTNOTE_3Ds.Add(r1);
                        // New note visuals are added only to SortViewPort, although removal covers
                        // both viewports.
                        SortViewPort.Children.Add(r1.T_V3D);
                        if (r1.T_V3D.LeaderLine != null) SortViewPort.Children.Add(r1.T_V3D.LeaderLine);
                    }
                }
            }
        }
        /// <summary>
        /// Element notes come from two sources: element rows with a non-empty note, and rigid rows
        /// with a tag number. Both are cleared and rebuilt together, with the same early return
        /// when nothing is selected.
        /// </summary>
        private void Show_EL_Notes_forSystemView()
        {
            if (SelsPDFs.Count() == 0) return;
            foreach (var item in eLNOTE_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
                if (item.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            eLNOTE_3Ds.Clear();
            foreach (SReport item in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {

                // Each element with a note is joined twice to the coordinate table, once for its
                // from-node and once for its to-node. An element missing either end's coordinates
                // is dropped. The element's reference direction is kept as a Vector3D.
                var queryLondon = from r1 in item.CII_EL_TBLs.Where(r => r.EL_NOTE != "")
                                  join r2 in item.CII_COOR_TBLs on
                                             r1.EL_FROM equals r2.COOR_NODE
                                  join r3 in item.CII_COOR_TBLs on
                                           r1.EL_TO equals r3.COOR_NODE
                                  select new { EL_FROM = r1.EL_FROM, EL_NOTE = r1.EL_NOTE, vDir = new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ), Ndia = r2.COOR_REF_PSIZEN, X91 = r2.COOR_X9, Y91 = r2.COOR_Y9, Z91 = r2.COOR_Z9, X92 = r3.COOR_X9, Y92 = r3.COOR_Y9, Z92 = r3.COOR_Z9 };
                foreach (var gr in queryLondon)
                {
                    double nd = 0;
                    string t1 = gr.Ndia.ToString().ODfromNPS();
                    // If the diameter string is not numeric, nd stays 0. Here the scale factor GPS
                    // is applied to nd itself, while in the restraint-note path it is applied at
                    // construction.
                    if (t1.IsNumeric())
                    { if (EL_PRITERO.UNIT_L == Unit_Ls.inch) nd = t1.ToDouble() / 25.4 * EL_PRITERO.GPS; else nd = t1.ToDouble() * EL_PRITERO.GPS; }
                    // The note sits at the midpoint of the element, scaled by GPS. For example,
                    // end X values of 0 and 10 with GPS 2 give x = (0 + 10) * 0.5 * 2 = 10.
                    var x = (gr.X91 + gr.X92) * 0.5 * EL_PRITERO.GPS;
                    var y = (gr.Y91 + gr.Y92) * 0.5 * EL_PRITERO.GPS;
                    var z = (gr.Z91 + gr.Z92) * 0.5 * EL_PRITERO.GPS;
                    ELNOTE_3D r1 = new ELNOTE_3D(gr.EL_NOTE, x, y, z, nd, gr.vDir, 1, gr.EL_FROM, item);
                    eLNOTE_3Ds.Add(r1);
                    SortViewPort.Children.Add(r1.T_V3D);
                }

                // Rigid rows with a tag number are linked to the element whose EL_RBAUX equals the
                // rigid's RIGI_ID, then to that element's end coordinates. The tag number becomes
                // the note text.
                var queryLondon1 = from r1 in item.CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "")
                                   join r2 in item.CII_EL_TBLs on
                                              r1.RIGI_ID equals r2.EL_RBAUX
                                   join r3 in item.CII_COOR_TBLs on
                                            r2.EL_FROM equals r3.COOR_NODE
                                   join r4 in item.CII_COOR_TBLs on
                                             r2.EL_TO equals r4.COOR_NODE
                                   select new { EL_FROM = r2.EL_FROM, EL_NOTE = r1.RIGI_ENG_TAGNO, vDir = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ), Ndia = r3.COOR_REF_PSIZEN, X91 = r3.COOR_X9, Y91 = r3.COOR_Y9, Z91 = r3.COOR_Z9, X92 = r4.COOR_X9, Y92 = r4.COOR_Y9, Z92 = r4.COOR_Z9 };
                // Diameter, midpoint and direction are computed in the same way as for element
                // notes, so tags and notes are placed by the same rule.
                foreach (var gr in queryLondon1)
                {
                    double nd = 0;
                    string t1 = gr.Ndia.ToString().ODfromNPS();
                    if (t1.IsNumeric())
                    { if (EL_PRITERO.UNIT_L == Unit_Ls.inch) nd = t1.ToDouble() / 25.4 * EL_PRITERO.GPS; else nd = t1.ToDouble() * EL_PRITERO.GPS; }
                    var x = (gr.X91 + gr.X92) * 0.5 * EL_PRITERO.GPS;
                    var y = (gr.Y91 + gr.Y92) * 0.5 * EL_PRITERO.GPS;
                    var z = (gr.Z91 + gr.Z92) * 0.5 * EL_PRITERO.GPS;
                    ELNOTE_3D r1 = new ELNOTE_3D(gr.EL_NOTE, x, y, z, nd, gr.vDir, 1, gr.EL_FROM, item);
                    eLNOTE_3Ds.Add(r1);
                    SortViewPort.Children.Add(r1.T_V3D);
                    // The leader line is added only when the note created one.
                    if (r1.T_V3D.LeaderLine != null) SortViewPort.Children.Add(r1.T_V3D.LeaderLine);
                }
            }
        }
    }
}
