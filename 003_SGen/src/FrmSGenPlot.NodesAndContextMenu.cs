/*
 * Builds the node markers of the 3D plot and handles the plot's context menu, mouse timing and
 * reference visibility. Create_Node_3Ds turns an SGen model's support nodes and bend nodes into
 * NODE_3D markers and appends them to a list the caller owns. Show_Nodes takes the current markers
 * off MainViewPort, rebuilds them from the active model and, if asked, from the CII reference,
 * then puts them back. The mouse handlers share mouseclickstartTime and cmfrozenbyTime so that a
 * long right-drag keeps the context menu shut. The menu commands forward to frmSGen, and
 * Hide_Refernece and UnHide_Refernece take reference geometry off the viewport or put it back,
 * depending on the run mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using ADODB;
using HelixToolkit.Wpf;
using Microsoft.Win32;

namespace S_Gen
{
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// Works in two passes, support markers and then bend markers, and only appends to nODE_3Ds
        /// without clearing it; every marker gets the same isforRef flag. The bend pass skips only
        /// anchors, so a guide node that is also a bend gets one marker from each pass.
        /// </summary>
        private void Create_Node_3Ds(SGen sGen, bool isforRef, List<NODE_3D> nODE_3Ds)
        {

            //NODES ========================================================================================================
            // Support nodes: every restraint node and every hanger node, one marker each.
            var restNODEs = sGen.CII_REST_TBLs.Select(x => x.REST_NODE).ToList();
            // Hanger nodes are added to the restraint nodes before Distinct, so a node that is
            // both a restraint and a hanger, or has several restraints, gets a single marker.
            restNODEs.AddRange(sGen.CII_HGRD_TBLs.Select(x => x.HGRD_NODE));
            restNODEs = restNODEs.Distinct().ToList();

            // Anchors (type 1) and guides (type 8) get a fixed marker size.
            var nodIDswithSupport = sGen.CII_REST_TBLs.Where(x => x.REST_TYPE == 1 || x.REST_TYPE == 8)
                .Select(x => x.REST_NODE).Distinct().ToList();

            // Nodes are kept only when they have coordinates and a node mapping entry (their new
            // number, the map's NODE_NEW for NODE_OLD); ids of 0 or below are dropped.
            var modelNodes_r1 = (from r1 in restNODEs.Where(x => x > 0)
                                 join r2 in sGen.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                                 join r3 in sGen.REF_NODEMAPP_TBLs on (long)r1 equals r3.NODE_OLD
                                 select new
                                 {
                                     r2.COOR_NODE,
                                     r2.COOR_REF_PSIZEN,
                                     r2.COOR_X9,
                                     r2.COOR_Y9,
                                     r2.COOR_Z9,
                                     r2.COOR_VH,
                                     r3.NODE_NEW,
                                 }).ToList();

            foreach (var r1 in modelNodes_r1)
            {
                // ps_elmt stays 0 when none of the size sources below applies.
                double ps_elmt = 0;
                bool isjacket = false;
                // The widest element touching the node, as to- or from-node, says whether it is
                // jacketed.
                var el1_thisNode = sGen.CII_EL_TBLs.Where(x => x.EL_TO == r1.COOR_NODE || x.EL_FROM == r1.COOR_NODE)
                     .OrderByDescending(x => x.EL_OD).FirstOrDefault();
                // Anchors and guides get a fixed size of 1 in inch units or 25.4 otherwise, times
                // GPS, whatever their pipe size.
                if (nodIDswithSupport.Contains(r1.COOR_NODE))
                {
                    ps_elmt = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 * EL_PRITERO.GPS : 25.4 * EL_PRITERO.GPS;
                }
                else
                {
                    // The nominal size is turned into an OD string; only a numeric result is used.
                    string ODfromNPS = r1.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (ODfromNPS.IsNumeric())
                    {
                        // The OD value is divided by 25.4 for inch models and used as is
                        // otherwise. For example, "168.3" in an inch model gives 168.3 / 25.4 ≈
                        // 6.63, times GPS.
                        ps_elmt = EL_PRITERO.UNIT_L == Unit_Ls.inch
                                        ? ODfromNPS.ToDouble() / 25.4 * EL_PRITERO.GPS
                                        : ODfromNPS.ToDouble() * EL_PRITERO.GPS;
                    }
                    else if (el1_thisNode != null)
                    {
                        // Falls back to the widest touching element's OD, with no unit conversion;
                        // with no element either, the size stays 0.
                        ps_elmt = el1_thisNode.EL_OD * EL_PRITERO.GPS;
                    }
                }
                // The jacket flag comes from the widest element in every branch, including anchors
                // and guides.
                if (el1_thisNode != null) isjacket = el1_thisNode.EL_ISJACKET;
                // Coordinates and size are all scaled by EL_PRITERO.GPS so the markers match the rest
                // of the scene.
                NODE_3D node_3D = new NODE_3D(sGen.NorthDir, r1.NODE_NEW, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS,
                    ps_elmt, r1.COOR_VH, new Vector3D(0, 0, 0), false, 1, sGen.BendNodes, null, isjacket, isforRef);
                nODE_3Ds.Add(node_3D);
            }

            //NODES ======================================================
            // Bend markers: one per bend node (BEND_REF_NODE) that is not an anchor, has
            // coordinates, a node mapping entry and an element ending at it (its OD and jacket);
            // sorted by the new node number.
            var anchorNodes = sGen.CII_REST_TBLs.Where(x => x.REST_TYPE == 1).Select(x => x.REST_NODE).Distinct().ToList();
            // The let takes the first element whose to-node is the bend node, and the where drops
            // any bend that has no such element.
            var modelNodes1 = (from b in sGen.CII_BEND_TBLs.Where(x => !anchorNodes.Contains(x.BEND_REF_NODE))
                               join c in sGen.CII_COOR_TBLs on b.BEND_REF_NODE equals c.COOR_NODE
                               join m in sGen.REF_NODEMAPP_TBLs on (long)b.BEND_REF_NODE equals m.NODE_OLD
                               let el = sGen.CII_EL_TBLs.FirstOrDefault(e => e.EL_TO == b.BEND_REF_NODE)
                               where el != null
                               orderby m.NODE_NEW
                               select new
                               {
                                   el.EL_OD,
                                   el.EL_ISJACKET,
                                   c.COOR_X9,
                                   c.COOR_Y9,
                                   c.COOR_Z9,
                                   VH = c.COOR_VH,
                                   ElDir = new Vector3D(el.EL_REF_VX, 0, el.EL_REF_VZ),
                                   m.NODE_NEW,
                               }).ToList();

            foreach (var r1 in modelNodes1)
            {
                // The marker's size is the OD of that incoming element, scaled like the
                // coordinates.
                double contactPipeElement_OD = r1.EL_OD * EL_PRITERO.GPS;
                Vector3D vector3D;
                // When the horizontal vector is mostly vertical (|VY| above 0.5), the direction of
                // the element ending at the bend, flattened to the XZ plane, is used instead.
                if (Math.Abs(r1.VH.Y) > 0.5)
                {
                    vector3D = r1.ElDir;
                }
                else
                {
                    vector3D = new Vector3D(r1.VH.X, 0, r1.VH.Z);
                }
                // The true argument marks the marker as a bend, and the flattened direction takes
                // the slot that the support pass fills with COOR_VH.
                NODE_3D node_3D = new NODE_3D(sGen.NorthDir, r1.NODE_NEW, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS,
                    contactPipeElement_OD, vector3D, new Vector3D(0, 0, 0), true, 1, sGen.BendNodes, null, r1.EL_ISJACKET, isforRef);
                nODE_3Ds.Add(node_3D);
            }
        }



        /// <summary>
        /// Returns before touching the viewport when neither model exists. Otherwise it rebuilds
        /// the markers from scratch on every call, and isShow false simply leaves them removed.
        /// </summary>
        public void Show_Nodes(bool isShow)
        {
            if (sGen_3D == null && sGen_CII == null) return;

            // The old visuals must leave the viewport before the list is cleared; once it is
            // cleared they can no longer be found to remove.
            foreach (var nODE_3D in nODE_3Ds)
            {
                MainViewPort.Children.Remove(nODE_3D.T_V3D);
            }
            nODE_3Ds.Clear();

            if (!isShow) return;

            // Report mode draws the CII model and every other mode draws the 3D model, cast to
            // their shared SGen type.
            var sGen = (frmSGen.SGenRunMode == SGenRunModes.NEDF_REPORT) ? (SGen)sGen_CII : (SGen)sGen_3D;
            Create_Node_3Ds(sGen, false, nODE_3Ds);

            // Reference markers are added, flagged as reference, only in NEDF mode, when the
            // reference checkbox is enabled and checked and the CII model has elements to show.
            if (frmSGen.SGenRunMode == SGenRunModes.NEDF &&
                chkShowReference.IsEnabled &&
                chkShowReference.IsChecked == true &&
                sGen_CII != null &&
                sGen_CII.EL_3DMs.Count > 0)
            {
                Create_Node_3Ds(sGen_CII, true, nODE_3Ds);
            }

            // Both marker sets are added in one pass after they are built.
            foreach (var nODE_3D in nODE_3Ds)
            {
                MainViewPort.Children.Add((nODE_3D.T_V3D));
            }

        }
        /// <summary>
        /// Each menu command calls the matching main-window handler with null sender and arguments.
        /// </summary>
        private void cmforMainViewPort_Reverse_Click(object sender, RoutedEventArgs e)
        {
            frmSGen.cmdReverse_Click(null, null);
        }
        private void cmforMainViewPort_Split_Click(object sender, RoutedEventArgs e)
        {
            frmSGen.cmdSplit_Click(null, null);
        }
        private void cmforMainViewPort_Merge_Click(object sender, RoutedEventArgs e)
        {
            frmSGen.cmdMerge_Click(null, null);
        }
        private void cmforMainViewPort_ForcedConnection_Click(object sender, RoutedEventArgs e)
        {
            frmSGen.cmdForcedConnection_Click(null, null);
        }
        private void cmforMainViewPort_Remove_Click(object sender, RoutedEventArgs e)
        {
            frmSGen.cmdRemove_Click(null, null);
        }
        private void cmforMainViewPort_CancelRemoval_Click(object sender, RoutedEventArgs e)
        {
            // The cancel-removal command goes to the main window's chkCutOff_Click handler.
            frmSGen.chkCutOff_Click(null, null);
        }

        /// <summary>
        /// While the right button is held, the first move records when the press began. Once the
        /// hold passes 200 ms, every further move pushes the freeze to one second from now.
        /// Example: a press at t = 0 moved at t = 250 ms freezes the menu until t = 1250 ms.
        /// </summary>
        private void grdMainViewPort_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                cmforMainViewPort.IsOpen = false;
                if (mouseclickstartTime == DateTime.MinValue) mouseclickstartTime = DateTime.Now;
                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200)
                {
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }

        /// <summary>
        /// Any mouse press closes an open context menu.
        /// </summary>
        private void grdMainViewPort_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            cmforMainViewPort.IsOpen = false;
        }

        private void cmforMainViewPort_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // During a freeze the menu is closed and hidden rather than shown, which keeps a
            // right-drag from opening it. The next allowed opening makes it visible again.
            if (DateTime.Now > cmfrozenbyTime)
            {
                cmforMainViewPort.Visibility = Visibility.Visible;

                // The shift commands need the main window's CII reference model, which this plot
                // gets only once the reference is read; they are not offered in report mode.
                if (frmSGen.SGenRunMode != SGenRunModes.NEDF_REPORT && frmSGen.sGen_CII != null && sGen_CII == frmSGen.sGen_CII)
                {
                    cmforMainViewPort_CoordinatesShift.IsEnabled = true;
                    cmforMainViewPort_BendsShift.IsEnabled = true;
                }
                else
                {
                    cmforMainViewPort_CoordinatesShift.IsEnabled = false;
                    cmforMainViewPort_BendsShift.IsEnabled = false;
                }
            }
            else
            {
                cmforMainViewPort.IsOpen = false;
                cmforMainViewPort.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Releasing the right button resets the start time, so the next press is timed afresh.
        /// </summary>
        private void grdMainViewPort_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mouseclickstartTime = DateTime.MinValue;
        }
        /// <summary>
        /// In CII mode the 3D model's elements and supports are the reference and are removed. In
        /// NEDF mode the CII model's solids are removed, or the sGenM line visuals when there is no
        /// CII model, along with the reference node markers. Other modes remove nothing.
        /// </summary>
        public void Hide_Refernece()
        {
            if (frmSGen.SGenRunMode == SGenRunModes.CII && sGen_3D != null)
            {
                foreach (var el_3D in sGen_3D.EL_3Ds)
                {
                    MainViewPort.Children.Remove(el_3D.V3D);
                }
                foreach (var supprt_3D in sGen_3D.SUPP_3Ds)
                {
                    foreach (var v3D in supprt_3D.V3Ds)
                    {
                        MainViewPort.Children.Remove(v3D);
                    }
                }

            }
            else if (frmSGen.SGenRunMode == SGenRunModes.NEDF)
            {
                if (frmSGen.sGen_CII != null)
                {
                    foreach (var el_PRITERO in frmSGen.sGen_CII.EL_3DMs)
                    {
                        MainViewPort.Children.Remove(el_PRITERO.V3D);
                    }
                    foreach (var supprt_PRITERO in frmSGen.sGen_CII.SUPP_3DMs)
                    {
                        foreach (var v3D in supprt_PRITERO.V3Ds)
                        {
                            MainViewPort.Children.Remove(v3D);
                        }
                    }
                }
                else if (frmSGen.sGenM != null)
                {
                    foreach (var el_PRITERO in frmSGen.sGenM.EL_3DMs)
                    {
                        MainViewPort.Children.Remove(el_PRITERO.L3D);
                    }
                    foreach (var supprt_PRITERO in frmSGen.sGenM.SUPP_3DMs)
                    {
                        foreach (var v3D in supprt_PRITERO.L3Ds)
                        {
                            MainViewPort.Children.Remove(v3D);
                        }
                    }
                }
                // Only markers built with isforRef true are taken off; they stay in nODE_3Ds.
                foreach (var nodee in nODE_3Ds.Where(r => r.IsRef))
                {
                    MainViewPort.Children.Remove(nodee.T_V3D);
                }
            }
        }

        /// <summary>
        /// Mirrors Hide_Refernece, but it does not put reference node markers back; Show_Nodes
        /// rebuilds those.
        /// </summary>
        public void UnHide_Refernece()
        {
            if (frmSGen.SGenRunMode == SGenRunModes.NEDF)
            {
                if (frmSGen.sGen_CII != null)
                {
                    foreach (var el_PRITERO in frmSGen.sGen_CII.EL_3DMs)
                    {
                        MainViewPort.Children.Add(el_PRITERO.V3D);
                    }
                    foreach (var supprt_PRITERO in frmSGen.sGen_CII.SUPP_3DMs)
                    {
                        foreach (var v3D in supprt_PRITERO.V3Ds)
                        {
                            MainViewPort.Children.Add(v3D);
                        }
                    }
                }
            }

            if (frmSGen.SGenRunMode == SGenRunModes.CII)
            {
                if (sGen_3D != null)
                {
                    foreach (var el_3D in sGen_3D.EL_3Ds)
                    {
                        MainViewPort.Children.Add(el_3D.V3D);
                    }
                    foreach (var supprt_3D in sGen_3D.SUPP_3Ds)
                    {
                        foreach (var v3D in supprt_3D.V3Ds)
                        {
                            MainViewPort.Children.Add(v3D);
                        }
                    }
                }
            }

            // Unlike hiding, the sGenM lines are added back in any mode whenever sGenM exists,
            // even when the CII model was shown too.
            if (frmSGen.sGenM != null)
            {
                foreach (var el_PRITERO in frmSGen.sGenM.EL_3DMs)
                {
                    MainViewPort.Children.Add(el_PRITERO.L3D);
                }
                foreach (var supprt_PRITERO in frmSGen.sGenM.SUPP_3DMs)
                {
                    foreach (var v3D in supprt_PRITERO.L3Ds)
                    {
                        MainViewPort.Children.Add(v3D);
                    }
                }
            }
        }
        /// <summary>
        /// Re-centers the camera on the cursor position using the 3D model's coordinates in NEDF
        /// mode and the CII model's coordinates otherwise.
        /// </summary>
        private void MainViewPort_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (frmSGen.SGenRunMode == SGenRunModes.NEDF)
            {
                PlotTools.CameraResetforCursorPosition(MainViewPort, sGen_3D.CII_COOR_TBLs);
            }
            else
            {
                PlotTools.CameraResetforCursorPosition(MainViewPort, sGen_CII.CII_COOR_TBLs);
            }

        }
        private void cmforMainViewPort_CameraReset_Click(object sender, RoutedEventArgs e)
        {
            // Looks from the origin along (1,1,-1) with Z up, or along (-1,-1,-1) with Y up, then
            // ZoomAll fits the scene.
            MainViewPort.SetView(new Point3D(0, 0, 0),
                (EL_PRITERO.IsZUp ? new Vector3D(1, 1, -1) : new Vector3D(-1, -1, -1)),
                (EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0)));
            ZoomAll(1);
        }
        /// <summary>
        /// Always uses the 3D model's coordinates, whatever the run mode, unlike the double-click
        /// handler.
        /// </summary>
        private void cmforMainViewPort_ReCenter_Click(object sender, RoutedEventArgs e)
        {
            PlotTools.CameraResetforCursorPosition(MainViewPort, sGen_3D.CII_COOR_TBLs);
        }
    }
}
