/*
 * Rebuilds the coordinate markers shown in the 3D scene and handles the window's routed commands.
 * Show_CoordinatesforSystemView clears the shared cOOR_3Ds list and its visuals, then for each
 * loaded report adds markers at rest nodes and at bend ends to SortViewPort. The CanExecute
 * handlers return fixed answers, and most Executed handlers forward to SmartViewOption_Click or
 * ChkViewCoord_Click with the MyCommands value as sender. Other handlers step the text and support
 * sliders, find and select elements by node, close the window, or reset the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using RalleTro;

using System.ComponentModel;
using System.Data;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using OxyPlot;
using System.Windows.Controls;
using RalleTro.Extensions;
using RalleTro.Tools;
using SPDFViewer;
namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// Old markers are taken out of both MainViewPort and SortViewPort, but the new ones below
        /// are added to SortViewPort only.
        /// </summary>
        public void Show_CoordinatesforSystemView()
        {
            foreach (var item in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
                if (item.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            // The list is cleared before the EL_3DMs check, so when there are no elements the old
            // markers are removed and none are rebuilt.
            cOOR_3Ds.Clear();
            if (EL_3DMs.Count() == 0) return;

            foreach (var srp in SelsPDFs.Where(r=> r.sReport != null ).Select(r=>r.sReport))
            {
                List<int> nODEs50 = srp.RestNodes;
                List<int> bendNODEs = srp.BendNodes;
                var nODEs = srp.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();

                nODEs50 = srp.RestNodes;
                bendNODEs = srp.BendNodes;
                // Rest nodes that are not bend nodes and have a coordinate row are joined to those
                // rows; a node with two coordinate rows, or listed twice in RestNodes, yields one
                // marker per match.
                var gr11 = nODEs50.Where(r => bendNODEs.Contains(r) == false && nODEs.Contains(r)).Join(srp.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2);


                foreach (var r2 in gr11)
                {
                    double od = 0;
                    // If the nominal size maps to a non-numeric string, od stays 0; in inch mode
                    // the value is divided by 25.4, so 114.3 becomes 4.5.
                    string oddd = StringExtensions.ODfromNPS(r2.COOR_REF_PSIZEN.ToString());
                    if (oddd.IsNumeric())
                    {
                        od = EL_PRITERO.UNIT_L == Unit_Ls.inch ? oddd.ToDouble() / 25.4 : oddd.ToDouble();
                    }
                    // Model coordinates are multiplied by EL_PRITERO.GPS to put them in scene scale.
                    // The raw COOR_X, COOR_Y and COOR_Z are also passed, separately from the
                    // scaled values.
                    COOR_3D c33 = new COOR_3D(NorthDir, r2.COOR_NODE, r2.COOR_X9 * EL_PRITERO.GPS, r2.COOR_Y9 * EL_PRITERO.GPS,
                        r2.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, r2.COOR_VH, false, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, 1, srp);
                    cOOR_3Ds.Add(c33);
                    SortViewPort.Children.Add(c33.T_V3D);
                    if (c33.T_V3D.LeaderLine != null) SortViewPort.Children.Add(c33.T_V3D.LeaderLine);
                }


                double oldy = -1;

                // Bend elements whose end node has coordinates are joined to that coordinate row
                // and to every element starting at the node, then ordered by EL_ID; VX1..VZ1 come
                // from the bend element and VX2..VZ2 from the element that follows it.
                var Elemenss = srp.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && nODEs.Contains(r.EL_TO)).Join(srp.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE,
                    (r1, r2) => new { r1, r2 }).
                    Join(srp.CII_EL_TBLs, e => e.r1.EL_TO, r3 => r3.EL_FROM, (e, r3) => new { e, r3 }).OrderBy(e => e.e.r1.EL_ID).Select(e => new { NODE = e.e.r1.EL_TO, EL_OD = e.e.r1.EL_OD, VX1 = e.e.r1.EL_REF_VX, VY1 = e.e.r1.EL_REF_VY, VZ1 = e.e.r1.EL_REF_VZ, COOR_X9 = e.e.r2.COOR_X9, COOR_Y9 = e.e.r2.COOR_Y9, COOR_Z9 = e.e.r2.COOR_Z9, COOR_VH = e.e.r2.COOR_VH, VX2 = e.r3.EL_REF_VX, VY2 = e.r3.EL_REF_VY, VZ2 = e.r3.EL_REF_VZ, COOR_X = e.e.r2.COOR_X, COOR_Y = e.e.r2.COOR_Y , COOR_Z = e.e.r2.COOR_Z });



                foreach (var r in Elemenss)

                {
                    var gfd = r.EL_OD;

                    // oldy holds the previous row's Y, not the last marker's, so a marker is made
                    // only when Y jumps by more than 1 in inch mode or 25.4 otherwise; with Y9 of
                    // 100, 100.5 and 130 in non-inch mode, the first (gap 101 from -1) and third
                    // (gap 29.5) get markers and the second does not.
                    if (Math.Abs(r.COOR_Y9 - oldy) > (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25.4))
                    {
                        Vector3D eelPipes;



                        // When the bend element runs mostly vertically (|VY1| > 0.5), the marker
                        // points opposite the horizontal part of the next element; otherwise it
                        // uses the horizontal part of the bend element itself, with Y always
                        // zeroed.
                        if (Math.Abs(r.VY1) > .5)
                            eelPipes = new Vector3D(-r.VX2, 0, -r.VZ2);
                        else
                        {

                            eelPipes = new Vector3D(r.VX1, 0, r.VZ1);
                        }


                        // Unlike rest-node markers, these pass true and the computed direction in
                        // place of COOR_VH.
                        COOR_3D c33 = new COOR_3D(NorthDir, r.NODE, r.COOR_X9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS,
                            r.COOR_Z9 * EL_PRITERO.GPS, gfd * EL_PRITERO.GPS, eelPipes, true, r.COOR_X, r.COOR_Y, r.COOR_Z, 1, srp);
                        cOOR_3Ds.Add(c33);
                        SortViewPort.Children.Add(c33.T_V3D);
                        if (c33.T_V3D.LeaderLine != null) SortViewPort.Children.Add(c33.T_V3D.LeaderLine);


                    }
                    // Updated on every row, including skipped ones, so a slow climb in small steps
                    // can produce no further markers.
                    oldy = r.COOR_Y9;

                }
            }



        }

        private void FindElementCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void FindElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog is modal; the code below runs after it closes.
            FrmUserInput fUser = new FrmUserInput("Search for a node", "Input node to find.","","");
            fUser.ShowDialog();

            // A cancelled dialog or non-numeric input does nothing.
            if (fUser.IsOK && fUser.UserInput.IsNumeric())
            {
                string ss = "";


                int node = StringExtensions.ToInt32(fUser.UserInput);

                List<EL_PRITERO> lvs = EL_3DMs.Where(r => r.EL_FROM == node || r.EL_TO == node).ToList();
                // When no element has the node as an end and the node is positive, the search
                // falls back to bend tables, where the node may be any of three bend nodes;
                // elements are matched by file id and bend id, and only the first match per report
                // is added.
                if (lvs.Count() == 0 && node > 0)
                {

                    foreach (var item in SelsPDFs.Where(r => r.sReport != null))
                    {
                        var mk = item.sReport.CII_BEND_TBLs.Where(x => x.BEND_NODE1 == node || x.BEND_NODE2 == node || x.BEND_NODE3 == node).Join(EL_3DMs, r1 => new { r1.BEND_FID, r1.BEND_ID }, r2 => new { BEND_FID = r2.FILE_ID, BEND_ID = r2.EL_TBL.EL_BENDAUX }, (r1, r2) => r2).FirstOrDefault();


                        if (mk != null)
                        {

                            lvs.Add(mk);
                        }
                    }



                }

                if (lvs.Count() == 0)
                {
                    ss = $"There is no element with the node, {node}.";
                    _ = MessageBox.Show(ss, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // If none of the matches is visible, the method returns before touching the
                    // selection; if at least one is visible, hidden matches are selected as well.
                    if (lvs.Where(r=> r.V3D.Visible).Count() == 0)
                    {
                        ss = $"There are some hidden element with the node, {node}.";
                        ss += "\r\nMake them visible first.";
                        _ = MessageBox.Show(ss, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // The filtered set is copied with ToList before IsSelected is changed, and the
                    // old selection is cleared so only the found elements end up selected.
                    foreach (var item in EL_3DMs.Where(r => r.IsSelected).ToList())
                    {
                        item.IsSelected = false;
                    }
                    foreach (var item in lvs)
                    {
                        item.IsSelected = true;
                    }

                    ss = $"Do you want to zoom the elments with the node, {node}?";
                    MessageBoxResult msb = MessageBox.Show(ss, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (msb == MessageBoxResult.OK)
                    {
                        // Zoom happens only after the user confirms; declining keeps the new
                        // selection without moving the camera.
                        ZoomSelected();
                    }
                }


            }

        }

        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With CanExecute false, WPF command routing keeps this command disabled, so the
            // Executed handler below is not reached through it.
            e.CanExecute = false;
        }

        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command object is passed as sender in place of the original source.
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }

        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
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
            // Returns false, so this command stays disabled in the same way.
            e.CanExecute = false;
        }

        private void ShowColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowColumns, e);
        }
        private void ShowDimsforChangesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returns false, so this command stays disabled too.
            e.CanExecute = false;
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
            // A step that would pass the maximum is dropped, not clamped: with Maximum 5 and Value
            // 4.95, 5.05 is rejected and the value stays 4.95.
            double dd = sldText.Value + .1;
            if (dd <= sldText.Maximum)
                sldText.Value = dd;
        }

        private void IncreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same 0.1 step and no-clamp rule as the text slider, applied to sldSupp.
            double dd = sldSupp.Value + .1;
            if (dd <= sldSupp.Maximum)
                sldSupp.Value = dd;
        }

        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A step below the minimum is dropped the same way, leaving the value unchanged.
            double dd = sldText.Value - .1;
            if (dd >= sldText.Minimum)
                sldText.Value = dd;
        }

        private void DecreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same rule for sldSupp going down.
            double dd = sldSupp.Value - .1;
            if (dd >= sldSupp.Minimum)
                sldSupp.Value = dd;
        }


        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Window_Closing is called with a null sender and a fresh CancelEventArgs; whether it
            // sets Cancel is not checked here.
            CancelEventArgs ee = new CancelEventArgs();
            this.Window_Closing(null, ee);
        }

        private void MnuView_Reset_Click(object sender, RoutedEventArgs e)
        {
            // The camera goes back to cameraDefaultPosition looking along (-1, -1, -1) with Y up
            // and a zero animation time, then ZoomAll fits the scene in view.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll();
        }
    }
}
