/*
 * Handles the plot window's option controls and the coordinate markers in the 3D viewport. The
 * selection mode and segment-direction radio buttons set modes, and the coordinate and node
 * toggles can be driven by a check box or a command. Show_Coordinates rebuilds cOOR_3Ds and its
 * viewport visuals in two passes: restraint nodes that are not bend ends first, then bend nodes.
 * Positions and diameters are scaled by EL_PRITERO.GPS. Closing the window hides it unless
 * IsClosable is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Tools;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGenPlot.xaml
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        #region Events
        private void SelectionMode_Checked(object sender, RoutedEventArgs e)
        {
            // The first checked option wins, in the order group, segment, line, file; if none is
            // checked the mode falls back to Default.
            if (optGRP.IsChecked.GetValueOrDefault())
                SelectionMode = SelectionModes.Group;
            else if (optSEGM.IsChecked.GetValueOrDefault())
                SelectionMode = SelectionModes.Segment;
            else if (optLINE.IsChecked.GetValueOrDefault())
                SelectionMode = SelectionModes.Line;
            else if (optFILE.IsChecked.GetValueOrDefault())
                SelectionMode = SelectionModes.File;
            else
                SelectionMode = SelectionModes.Default;
        }

        private void Segment_dir_Checked(object sender, RoutedEventArgs e)
        {
            // None hides start and end markers on every flow and stops the timer, SelectedOnly
            // only starts the timer, and All shows the markers and stops the timer.
            if (optNone.IsChecked.GetValueOrDefault())
            {
                SegDirMode = SegDirModes.None;
                foreach (var item in sGen_3D.FLOW_3Ds)
                {
                    item.IsVisible_E = false;
                    item.IsVisible_S = false;
                };
                timer.Stop();
            }
            else if (optSelOnly.IsChecked.GetValueOrDefault())
            {
                SegDirMode = SegDirModes.SelectedOnly;
                timer.Start();
            }
            else
            {
                SegDirMode = SegDirModes.All;
                // Only valid flows are switched on, so invalid flows keep whatever visibility they
                // already had.
                foreach (var item in sGen_3D.FLOW_3Ds.Where(r => r.IsValid))
                {
                    item.IsVisible_E = true;
                    item.IsVisible_S = true;
                };
                timer.Stop();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps this window instance and its viewport contents
            // for the next Show.
            if (!IsClosable)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void UpdateElbowElementsPerNewDirection()
        {
            // Removals run before additions, so an element queued in both lists ends up in the
            // viewport; clearing both lists stops the next call from applying them again.
            foreach (MeshElement3D item in EL_3D.ToBeDeleted3D)
            {
                this.MainViewPort.Children.Remove(item);
            }
            EL_3D.ToBeDeleted3D.Clear();

            foreach (MeshElement3D item in EL_3D.ToBeAdded3D)
            {
                this.MainViewPort.Children.Add(item);
            }
            EL_3D.ToBeAdded3D.Clear();
        }



        #endregion

        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            // A check box sender copies its state to the context menu and main menu items, and a
            // RoutedUICommand sender flips the check box first and then syncs them. Any other
            // sender syncs nothing but still applies the check box state.
            if (sender != null && sender.GetType() == typeof(CheckBox))
            {
                cmforMainViewPort_ViewCoordinates.IsChecked = chkViewCoord.IsChecked.Value;
                mnuViewOption_ViewCoordinates.IsChecked = chkViewCoord.IsChecked.Value;
            }
            else if (sender != null && sender.GetType() == typeof(RoutedUICommand))
            {
                chkViewCoord.IsChecked = !chkViewCoord.IsChecked.Value;
                cmforMainViewPort_ViewCoordinates.IsChecked = chkViewCoord.IsChecked.Value;
                mnuViewOption_ViewCoordinates.IsChecked = chkViewCoord.IsChecked.Value;
            }

            // Unchecking only removes the visuals and leaves cOOR_3Ds filled until the next
            // rebuild.
            if (chkViewCoord.IsChecked.GetValueOrDefault())
            {
                Show_Coordinates();
            }
            else
            {
                foreach (COOR_3D item in cOOR_3Ds)
                {
                    this.MainViewPort.Children.Remove(item.T_V3D);
                }
            }
        }

        private void ChkViewNode_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender.GetType() == typeof(CheckBox))
            {
                cmforMainViewPort_ViewNodes.IsChecked = chkViewNode.IsChecked.Value;
                mnuViewOption_ViewNodes.IsChecked = chkViewNode.IsChecked.Value;
            }
            else if (sender != null && sender.GetType() == typeof(RoutedUICommand))
            {
                chkViewNode.IsChecked = !chkViewNode.IsChecked.Value;
                cmforMainViewPort_ViewNodes.IsChecked = chkViewNode.IsChecked.Value;
                mnuViewOption_ViewNodes.IsChecked = chkViewNode.IsChecked.Value;
            }

            Show_Nodes(chkViewNode.IsChecked.Value);
        }


        public void Show_Coordinates() 
        {
            // Old visuals are removed before the list is cleared; otherwise they would stay in the
            // viewport with no reference left to remove them.
            foreach (COOR_3D item in cOOR_3Ds)
            {
                this.MainViewPort.Children.Remove(item.T_V3D);
            }
            cOOR_3Ds.Clear();

            // Node 0 is skipped and duplicates are dropped, so each restraint node is labelled
            // once here.
            var rests = sGen_3D.CII_REST_TBLs.Where(r => r.REST_NODE != 0).Select(r => r.REST_NODE).Distinct().ToList();
            // End nodes of bend elements are left out because the bend pass below labels them.
            var bendNODES = sGen_3D.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();
            // The join keeps only restraint nodes with a coordinate row; a node with several
            // coordinate rows gives several markers.
            var lst = from r1 in rests.Where(r => !bendNODES.Contains(r))
                      join r2 in sGen_3D.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                      select r2;

            foreach (var r1 in lst)
            {
                double eod;
                if (r1.COOR_REF_PSIZEN > 0)
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        eod = r1.COOR_REF_PSIZEN.ToString().OD_inch();
                    else
                        eod = r1.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                }
                else
                {
                    // Without a reference size, the largest EL_OD among the elements starting or
                    // ending at the node is used; First throws if no element touches the node.
                    CII_EL_TBL el = sGen_3D.CII_EL_TBLs.Where(r => r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE).OrderByDescending(r => r.EL_OD).First();
                    eod = el.EL_OD;
                }

                COOR_3D cOOR_3D = new COOR_3D(sGen_3D.NorthDir, r1.COOR_NODE, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS, eod * EL_PRITERO.GPS, r1.COOR_VH, false, r1.COOR_X, r1.COOR_Y, r1.COOR_Z);
                cOOR_3Ds.Add(cOOR_3D);
                this.MainViewPort.Children.Add(cOOR_3D.T_V3D);                
            }

            // Add bend coordinates
            double prevY= -1;
            // Each bend element is joined to its end node's coordinates and to the elements
            // leaving that node, giving incoming (VX1..) and outgoing (VX2..) directions, ordered
            // by EL_ID.
            var bends = from r1 in sGen_3D.CII_EL_TBLs
                        join r2 in sGen_3D.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                        join r3 in sGen_3D.CII_EL_TBLs on r1.EL_TO equals r3.EL_FROM
                        where r1.EL_BENDAUX > 0
                        orderby r1.EL_ID
                        select new { NODE = r1.EL_TO, r1.EL_OD, VX1 = r1.EL_REF_VX, VY1 = r1.EL_REF_VY, VZ1 = r1.EL_REF_VZ, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9,r2.COOR_VH ,VX2 = r3.EL_REF_VX, VY2 = r3.EL_REF_VY, VZ2 = r3.EL_REF_VZ };


            foreach (var item in bends)
            {
                double eod = item.EL_OD;
                // A bend is labelled only if its raw COOR_Y differs from the previous row's by
                // more than 25.4. With a previous Y of 1000, Y 1010 is skipped and Y 1030 is
                // labelled.
                if (Math.Abs(item.COOR_Y - prevY) > 25.4)
                {
                    Vector3D vh;
                    // A mostly vertical incoming direction takes its horizontal direction from the
                    // reversed outgoing one, so VY1 = -1 with outgoing (1,0,0) gives vh (-1,0,0);
                    // otherwise the incoming X and Z are used.
                    if(Math.Abs(item.VY1) > 0.5)
                    {
                        vh = new Vector3D(-item.VX2,0,-item.VZ2);
                    }
                    else
                    {
                        vh = new Vector3D(item.VX1, 0 , item.VZ1);
                    }

                    COOR_3D cOOR_3D = new COOR_3D(sGen_3D.NorthDir, item.NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS, eod * EL_PRITERO.GPS, vh,true, item.COOR_X, item.COOR_Y, item.COOR_Z);
                    cOOR_3Ds.Add(cOOR_3D);
                    this.MainViewPort.Children.Add(cOOR_3D.T_V3D);
                }
                // prevY updates on skipped rows too, so a run of small Y steps keeps being
                // skipped.
                prevY = item.COOR_Y;
            }
        }
    }
}
