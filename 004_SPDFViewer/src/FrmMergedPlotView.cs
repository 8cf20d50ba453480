/*
 * Builds and toggles node-coordinate labels in a 3D piping plot, finds elements by node number,
 * and routes the window's view commands. Labels live in cOOR_3Ds and are added to SortViewPort.
 * Each rebuild first removes old labels and leader lines from both MainViewPort and SortViewPort,
 * so repeated toggles never stack copies. Element search and selection run over EL_3DMs. Most
 * display commands are enabled only in the StressSystem review mode and forward to shared click
 * handlers, passing the command object as sender.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView
    {
        /// <summary>
        /// Camera position used by MnuView_Reset_Click; it starts at the origin (0,0,0) unless
        /// assigned elsewhere.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D cameraDefaultPosition = new System.Windows.Media.Media3D.Point3D();


        /// <summary>
        /// PRITERO Coordinates
        /// </summary>
        public List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();

        /// <summary>
        /// Sender decides how the flag changes: each of the three checkable controls supplies its
        /// own IsChecked value, while the ShowCoordinates command flips the current flag.
        /// </summary>
        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            if (sender == cmforMainViewPort_ViewCoordinates)
                viewOptions.IsShowCoordinates = (bool)cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates)
                viewOptions.IsShowCoordinates = (bool)mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord)
                viewOptions.IsShowCoordinates = (bool)chkViewCoord.IsChecked;
            else if (sender == MyCommands.ShowCoordinates)
                viewOptions.IsShowCoordinates = !viewOptions.IsShowCoordinates;

            // All three controls are then set from the one flag, so they agree whichever of them
            // triggered the change.
            cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;

            // Existing labels are removed before anything else, so turning the option off leaves
            // no labels or leader lines in either viewport; the list itself is cleared only when
            // labels are rebuilt.
            foreach (var cOOR_3D in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(cOOR_3D.T_V3D);
                SortViewPort.Children.Remove(cOOR_3D.T_V3D);
                if (cOOR_3D.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(cOOR_3D.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(cOOR_3D.T_V3D.LeaderLine);
                }
            }


            // Labels are rebuilt only when the option ends up on.
            if (viewOptions.IsShowCoordinates)
            {
                Show_CoordinatesforSystemView();
            }
        }

        /// <summary>
        /// Rebuilds every coordinate label from scratch: first restraint nodes, then bend nodes,
        /// for each loaded report. The removal pass repeats the one in ChkViewCoord_Click so this
        /// method can also be called on its own.
        /// </summary>
        public void Show_CoordinatesforSystemView()
        {
            foreach (var cOOR_3D in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(cOOR_3D.T_V3D);
                SortViewPort.Children.Remove(cOOR_3D.T_V3D);
                if (cOOR_3D.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(cOOR_3D.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(cOOR_3D.T_V3D.LeaderLine);
                }
            }
            cOOR_3Ds.Clear();
            // With no element models loaded, the list stays empty and nothing is drawn.
            if (EL_3DMs.Count() == 0)
                return;

            // Reports whose sReport is null are skipped.
            foreach (var report in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                List<int> restnodes = report.RestNodes;
                List<int> bendNODEs = report.BendNodes;
                // Node numbers present in the coordinate table; both queries below only consider
                // nodes found here.
                var nodes = report.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();

                restnodes = report.RestNodes;
                bendNODEs = report.BendNodes;
                // Restraint nodes that are not also bend nodes and that have a coordinate row,
                // joined to that row. Example: RestNodes {10,20,30}, BendNodes {20}, coordinate
                // nodes {10,20} gives a label for node 10 only. A node repeated in RestNodes
                // yields one label per repeat.
                var ggr = restnodes.Where(r => !(bendNODEs.Contains(r)) && nodes.Contains(r))
                   .Join(report.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2);

                foreach (var coor in ggr)
                {
                    // The diameter stays 0 when the nominal size gives no numeric outer diameter.
                    double od = 0;
                    string str = coor.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (!(StringExtensions.IsNumeric(str)))
                        str = "";
                    if (str != "")
                    {
                        // In inch units the numeric value is divided by 25.4, converting it as
                        // millimetres, e.g. 168.3 becomes about 6.626.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            od = (str.ToDouble()) / 25.4;
                        else
                            od = str.ToDouble();
                    }

                    // Coordinates and diameter are scaled by EL_PRITERO.GPS, so labels land in the
                    // same space as the element models. The false flag marks a restraint label,
                    // while the bend labels below pass true.
                    COOR_3D cOOR_3D = (new COOR_3D(NorthDir, coor.COOR_NODE, coor.COOR_X9 * EL_PRITERO.GPS, coor.COOR_Y9 * EL_PRITERO.GPS, coor.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, coor.COOR_VH
                            , false, coor.COOR_X, coor.COOR_Y, coor.COOR_Z, 1, report));
                    // New labels go into SortViewPort only, though removal also covers
                    // MainViewPort.
                    cOOR_3Ds.Add(cOOR_3D);
                    SortViewPort.Children.Add(cOOR_3D.T_V3D);
                    if (cOOR_3D.T_V3D.LeaderLine != null)
                        SortViewPort.Children.Add(cOOR_3D.T_V3D.LeaderLine);
                }

                // Holds the Y9 of the previous bend row so labels at nearly the same elevation can
                // be skipped; -1 is the starting value.
                double Y = -1;
                // Elements with a bend auxiliary id above 0 whose TO node has coordinates, joined
                // to that node's coordinate row and to every element starting at that node,
                // ordered by element id. VX2/VY2/VZ2 are the bend element's reference direction
                // and VX1/VY1/VZ1 the following element's. A node where several elements start
                // gives one row per element.
                var qq10 = report.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && nodes.Contains(r.EL_TO))
                    .Join(report.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                    .Join(report.CII_EL_TBLs, e => e.r1.EL_TO, r3 => r3.EL_FROM, (e, r3) => new { pt = e, r3 })
                    .OrderBy(e => e.pt.r1.EL_ID)
                    .Select(e => new { NODE = e.pt.r1.EL_TO, e.pt.r1.EL_OD, VX2 = e.pt.r1.EL_REF_VX, VY2 = e.pt.r1.EL_REF_VY, VZ2 = e.pt.r1.EL_REF_VZ, e.pt.r2.COOR_X9, e.pt.r2.COOR_Y9, e.pt.r2.COOR_Z9, e.pt.r2.COOR_VH, VX1 = e.r3.EL_REF_VX, VY1 = e.r3.EL_REF_VY, VZ1 = e.r3.EL_REF_VZ, e.pt.r2.COOR_X , e.pt.r2.COOR_Y , e.pt.r2.COOR_Z  });
                foreach (var x10 in qq10)
                {
                    double OD = x10.EL_OD;

                    // A label is made only when Y9 differs from the previous row's by more than 1
                    // in inch units or 25.4 otherwise. Example in inch units: Y9 values 100,
                    // 100.5, 130 give labels at 100 and 130. A first row with Y9 within the
                    // threshold of -1 (0 in inch units) also gets no label.
                    if (Math.Abs(x10.COOR_Y9 - Y) > ((EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 1 : 25.4))
                    {
                        Vector3D vv = new Vector3D(0, 0, 0);
                        // Label direction is kept horizontal: when the following element is mostly
                        // vertical (|VY1| > 0.5), the bend element's horizontal direction is
                        // reversed; otherwise the following element's horizontal direction is
                        // used.
                        if (Math.Abs(x10.VY1) > 0.5)
                            vv = new Vector3D(-x10.VX2, 0, -x10.VZ2);
                        else
                            vv = new Vector3D(x10.VX1, 0, x10.VZ1);

                        // The computed direction takes the place where restraint labels pass
                        // COOR_VH, and true marks this as a bend label.
                        COOR_3D cOOR_3D = (new COOR_3D(NorthDir, x10.NODE, x10.COOR_X9 * EL_PRITERO.GPS, x10.COOR_Y9 * EL_PRITERO.GPS, x10.COOR_Z9 * EL_PRITERO.GPS, OD * EL_PRITERO.GPS, vv
                            , true, x10.COOR_X, x10.COOR_Y, x10.COOR_Z, 1, report));
                        cOOR_3Ds.Add(cOOR_3D);
                        SortViewPort.Children.Add(cOOR_3D.T_V3D);
                        if (cOOR_3D.T_V3D.LeaderLine != null)
                            SortViewPort.Children.Add(cOOR_3D.T_V3D.LeaderLine);
                    }
                    // Updated for every row, skipped or not, so a long run of bends at one
                    // elevation gets only its first label.
                    Y = x10.COOR_Y9;
                }
            }

        }

        // Search command
        private void FindElementCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Search stays available in every review mode.
            e.CanExecute = true;
        }

        /// <summary>
        /// Prompts for a node number and does nothing if the dialog is cancelled or the input is
        /// not numeric. Elements whose FROM or TO node matches are collected. If none match and the
        /// number is positive, bend tables are searched instead.
        /// </summary>
        private void FindElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FrmUserInput frmUserInput = new  FrmUserInput("Search for a node", "Input node to find.", "", "");
            frmUserInput.ShowDialog();
            if (frmUserInput.IsOK && frmUserInput.UserInput.IsNumeric())
            {
                string str = "";
                int nODE = frmUserInput.UserInput.ToInt32();
                var el3dms = EL_3DMs.Where(r => r.EL_FROM == nODE || r.EL_TO == nODE).ToList();
                if (el3dms.Count() == 0 && nODE > 0)
                {
                    // This node may be a bend node.
                    foreach (SPDF spdf in SelsPDFs.Where(r => r.sReport != null))
                    {
                        // Bend rows naming the node as any of their three nodes are matched to
                        // element models by file id and bend id (EL_BENDAUX). Only the first match
                        // per report is added.
                        EL_PRITERO gg = spdf.sReport.CII_BEND_TBLs.Where(x => x.BEND_NODE1 == nODE || x.BEND_NODE2 == nODE || x.BEND_NODE3 == nODE)
                            .Join(EL_3DMs, r1 => new { FID = r1.BEND_FID, ID = r1.BEND_ID }, r2 => new { FID = r2.FILE_ID, ID = r2.EL_TBL.EL_BENDAUX }, (r1, r2) => r2)
                            .FirstOrDefault();
                        if (gg != null)
                        {
                            el3dms.Add(gg);
                        }
                    }

                }

                if (el3dms.Count() == 0)
                {
                    str = string.Format("There is no element with the node, {0}.", nODE);
                    MessageBox.Show(str, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // If every found element is hidden, the method stops here and the current
                // selection is left unchanged.
                if (el3dms.Where(r => r.V3D.Visible == true).Count() == 0)
                {
                    str = string.Format("There are some hidden element with the node, {0}.", nODE);
                    str += "\r\nMake them visible first.";
                    MessageBox.Show(str, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // The old selection is cleared first, so afterwards exactly the found elements are
                // selected.
                foreach (EL_PRITERO el3dm in  EL_3DMs.Where(r => r.IsSelected == true).ToList())
                    el3dm.IsSelected = false;
                foreach (EL_PRITERO el3dm in el3dms )
                    el3dm.IsSelected = true;

                str = string.Format("Do you want to zoom the elments with the node, {0}?", nODE);
                MessageBoxResult messageBoxResult = MessageBox.Show(str, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // Zooming happens only on OK; the new selection stays either way.
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    ZoomSelected();
                }
            }
        }

        // Show Coordinates command
        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Display toggles are disabled during any review mode other than StressSystem. The
            // hot/deformed toggle, search and exit stay available.
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Passing the command object as sender makes ChkViewCoord_Click toggle the current flag
        /// instead of reading a control.
        /// </summary>
        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }

        // Show Nodes command
        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Forwards to SmartViewOption_Click with the ShowNodes command object as sender, like the
        /// other Show* commands below.
        /// </summary>
        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowNodes, e);
        }

        // Show Loads command
        private void ShowLoadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ShowLoadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowLoads, e);
        }

        // Show Displacements command
        private void ShowDisplacementsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ShowDisplacementsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDisplacements, e);
        }

        // Show NozzleSPads command
        private void ShowNozzleSPadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ShowNozzleSPadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
        }

        // Show Columns command
        private void ShowColumnsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ShowColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowColumns, e);
        }

        // Show DimsforChanges command
        private void ShowDimsforChangesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ShowDimsforChangesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
        }

        // Show Hot/Deformation command
        private void ShowHotDeformedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Hot/deformed display can be switched in any review mode.
            e.CanExecute = true;
        }

        private void ShowHotDeformedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowHotDeformed, e);
        }

        // Increase Text Size command
        private void IncreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void IncreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The step is 0.1 and is applied only if the result stays within Maximum, with no
            // clamping. With Maximum 3, a value of 2.95 stays at 2.95.
            double sldValue = sldText.Value + 0.1;
            if (sldValue <= sldText.Maximum)
                sldText.Value = sldValue;
        }

        // Increase Supp Size command
        private void IncreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void IncreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same 0.1 step and bounds check as the text slider, applied to the support size
            // slider.
            double sldValue = sldSupp.Value + 0.1;
            if (sldValue <= sldSupp.Maximum)
                sldSupp.Value = sldValue;
        }

        // Decrease Text Size command
        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The new value is applied only if it is not below Minimum. With Minimum 0.1, a value
            // of 0.15 stays unchanged.
            double sldValue = sldText.Value - 0.1;
            if (sldValue >= sldText.Minimum)
                sldText.Value = sldValue;
        }

        // Decrease Supp Size command
        private void DecreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void DecreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same 0.1 step and Minimum check as the text slider, applied to the support size
            // slider.
            double sldValue = sldSupp.Value - 0.1;
            if (sldValue >= sldSupp.Minimum)
                sldSupp.Value = sldValue;
        }

        // Exit
        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Exit runs the window's closing logic directly with a null sender and a fresh
        /// CancelEventArgs. Its Cancel result is not checked here.
        /// </summary>
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.ComponentModel.CancelEventArgs cancelEventArgs = new System.ComponentModel.CancelEventArgs();
            Window_Closing(null, cancelEventArgs);
            
        }

        // Reset
        private void MnuView_Reset_Click(object sender, RoutedEventArgs e)
        {
            // Puts the camera at the default position, looking along (-1,-1,-1) with Y up and no
            // animation, then ZoomAll fits the model in view.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll();

        }
    }
}
