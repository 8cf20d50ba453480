/*
 * Selects the stress reports whose boxes touch a tower's square envelope. In that selection, level
 * "1" or "2" reports are swapped for the newest non-latest report with the same name, and the
 * result can be narrowed to connected lines. Closing the window only hides it and refreshes the
 * owning viewer's list that matches its view mode. Three zoom routines frame the 3D viewport on
 * the tower, a given box or the selected elements; each fits extents, then puts the camera back
 * along its look direction and sets the orthographic width. A coordinate toggle keeps three
 * controls in step and rebuilds the coordinate labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

using RalleTro;
using RalleTro.Tools;
using System.ComponentModel;


namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// Runs synchronously and returns a new list built from the form's sPDFs collection;
        /// non-latest reports enter only through the level substitution below.
        /// </summary>
        private List<SPDF> GetSelectedsPDFsAsync(TowerDefineTable towerDefineTable,bool isConnectedLinesOnly)
        {
            List<SPDF> _sPDFs = new List<SPDF>();

            // The envelope is a square of side EnvelopeWidth centred on East/North; for example
            // East 100 and width 20 give MinEast 90 and MaxEast 110.
            double MinEast = towerDefineTable.East - towerDefineTable.EnvelopeWidth * 0.5;
            double MaxEast = towerDefineTable.East + towerDefineTable.EnvelopeWidth * 0.5;
            double MinNorth = towerDefineTable.North - towerDefineTable.EnvelopeWidth * 0.5;
            double MaxNorth = towerDefineTable.North + towerDefineTable.EnvelopeWidth * 0.5;
     
            // A report is taken when a corner of its box lies strictly inside the square envelope,
            // when one edge spans the envelope fully while the other coordinate lies inside,
            // or when the box encloses the envelope on both axes; the four corner queries cover
            // the first case, the next four the spanning cases and the last one the enclosing case.
            var r1 = sPDFs.Where(r=>r.IsLatest &&(r.VBox.EAST1 > MinEast&&r.VBox.EAST1 < MaxEast)&&(r.VBox.NORTH1 > MinNorth && r.VBox.NORTH1 < MaxNorth));
            _sPDFs.AddRange(r1);
            var r2 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST1 > MinEast && r.VBox.EAST1 < MaxEast) && (r.VBox.NORTH2 > MinNorth && r.VBox.NORTH2 < MaxNorth));
            _sPDFs.AddRange(r2);
            var r3 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST2 > MinEast && r.VBox.EAST2 < MaxEast) && (r.VBox.NORTH1 > MinNorth && r.VBox.NORTH1 < MaxNorth));
            _sPDFs.AddRange(r3);
            var r4 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST2 > MinEast && r.VBox.EAST2 < MaxEast) && (r.VBox.NORTH2 > MinNorth && r.VBox.NORTH2 < MaxNorth));
            _sPDFs.AddRange(r4);

            // All tests are strict, so a coordinate lying exactly on an envelope edge matches none
            // of them; the spanning and enclosing tests only match boxes whose EAST1/NORTH1 are
            // the smaller coordinates.
            var r5 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST1 > MinEast && r.VBox.EAST1 < MaxEast) && (r.VBox.NORTH1 < MinNorth && r.VBox.NORTH2 > MaxNorth));
            _sPDFs.AddRange(r5);
            var r6 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST2 > MinEast && r.VBox.EAST2 < MaxEast) && (r.VBox.NORTH1 < MinNorth && r.VBox.NORTH2 > MaxNorth));
            _sPDFs.AddRange(r6);
            var r7 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST1 < MinEast && r.VBox.EAST2 > MaxEast) && (r.VBox.NORTH1 > MinNorth && r.VBox.NORTH1 < MaxNorth));
            _sPDFs.AddRange(r7);
            var r8 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST1 < MinEast && r.VBox.EAST2 > MaxEast) && (r.VBox.NORTH2 > MinNorth && r.VBox.NORTH2 < MaxNorth));
            _sPDFs.AddRange(r8);
            var r9 = sPDFs.Where(r => r.IsLatest && (r.VBox.EAST1 < MinEast && r.VBox.EAST2 > MaxEast) && (r.VBox.NORTH1 < MinNorth && r.VBox.NORTH2 > MaxNorth));
            _sPDFs.AddRange(r9);

            // A box matched by several queries was added once per query; Distinct drops the
            // repeats using SPDF's own equality.
            _sPDFs = _sPDFs.Select(r=>r).Distinct().ToList();
            if (_sPDFs.Where(r => r.LEVEL == "1" || r.LEVEL == "2").Count() > 0)
            {
                // Removals and additions are gathered separately because _sPDFs is being
                // enumerated by the foreach and cannot be changed inside it.
                List<SPDF> _sPDFs_To_Be_Removed = new List<SPDF>();
                List<SPDF> _sPDFs_To_Be_Added= new List<SPDF>();
                foreach ( SPDF s in _sPDFs.Where(r => r.LEVEL == "1" || r.LEVEL == "2"))
                {
                    string name_sPDFID = s.Name_sPDFID;
                    // Picks the non-latest report with the same Name_sPDFID and the greatest
                    // Date_Stress; when there is none, the latest report s stays in the list.
                    var t=sPDFs.Where(r => r.IsLatest == false && r.Name_sPDFID == name_sPDFID).OrderByDescending(r => r.Date_Stress).FirstOrDefault();
                    if (t != null)
                    {
                        _sPDFs_To_Be_Removed.Add(s);
                        _sPDFs_To_Be_Added.Add(t);
                    }
                }
                if (_sPDFs_To_Be_Added.Count()>0)
                {
                   
                    // Replacements are appended at the end, so the order of the list changes after
                    // a swap.
                    _sPDFs.RemoveAll(r => _sPDFs_To_Be_Removed.Contains(r));
                    _sPDFs.AddRange(_sPDFs_To_Be_Added);

                }
                  

            }
            // The connected-lines filter runs last, so it sees the substituted reports rather than
            // the latest ones.
            if (isConnectedLinesOnly)
            {
                _sPDFs = GetTowerConnectedsPDFs(_sPDFs, towerDefineTable);
            }



            return _sPDFs;
        }
        private void grdLoads_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (grdLoads.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (object obj in grdLoads.Items)
                {
                }
            }
        }

        // This method will return a task that completes when the UI thread is idle
        private Task RenderAsync( int ii)
        {
            // The completion source turns the dispatcher callback into a task that a caller can
            // await.
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            // The inner BeginInvoke at ContextIdle is queued behind higher-priority dispatcher
            // work such as layout and render, so the task finishes only after that pending work
            // has run.
            this.Dispatcher.Invoke(() =>
            {
                // Schedule work at ContextIdle priority
                this.Dispatcher.BeginInvoke((Action)(() =>
                {                    
                    
                    // Signal that we're done
                    tcs.TrySetResult(null);
                }), DispatcherPriority.ContextIdle);
            });

            return tcs.Task;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps this window instance alive for reuse.
            e.Cancel = true;
            Hide();
            // The owning viewer's selection-changed handler for the active mode is called with
            // null arguments to redraw its view, so those handlers must accept null sender and
            // args.
            if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                frmSPDFViewer.lstsPDFs_IFC_SelectionChanged(null, null);
            }
            else if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                frmSPDFViewer.lstsPDFs_NEW_SelectionChanged(null, null);
            }
            else
            {

                frmSPDFViewer.LstsPDFs_SelectionChanged(null, null);
            }
        }

        public void ZoomAll()
        {
            if (towerDefineTable == null) return;
            // Keeps the current camera position, sets a (-1,-1,-1) look direction and a Y-up
            // vector, then frames the tower's two corner points scaled by EL_PRITERO.GPS.
            MainViewPort.SetView(MainViewPort.Camera.Position, new System.Windows.Media.Media3D.Vector3D(-1, -1, -1), new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 0);
            PlotTools.ZoomAll_sReports(towerDefineTable.X9_1 * EL_PRITERO.GPS, towerDefineTable.Y9_1 * EL_PRITERO.GPS, towerDefineTable.Z9_1 * EL_PRITERO.GPS, towerDefineTable.X9_2 * EL_PRITERO.GPS, towerDefineTable.Y9_2 * EL_PRITERO.GPS, towerDefineTable.Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
        }

        public void ZoomPerVBox( VBOX vBox)
        {
            // Both corners get the same CII_COOR_TBL shift and GPS scale, so the box is in
            // viewport units.
            double X1 = (vBox.X1 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS;
            double Y1 = (vBox.Y1 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS;
            double Z1 = (vBox.Z1 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;

            double X2 = (vBox.X2 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS;
            double Y2 = (vBox.Y2 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS;
            double Z2 = (vBox.Z2 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;
            // The camera distance is read before ZoomExtents changes the camera, so the previous
            // viewing distance can be restored afterwards.
            var  Old_Camera_Dist = (MainViewPort.Camera.Position - MainViewPort.CameraController.CameraTarget).Length;

            // WPF's Rect3D rejects negative sizes, so each of X1, Y1 and Z1 must not exceed its
            // counterpart.
            Rect3D Rect3D = new Rect3D(X1, Y1, Z1, X2 - X1, Y2 - Y1, Z2 - Z1);
            MainViewPort.ZoomExtents(Rect3D, 0);
            Point3D Old_CameraTarget_Pt = MainViewPort.CameraController.CameraTarget;
            var CameraLookDirection = MainViewPort.CameraController.CameraLookDirection;
            CameraLookDirection.Normalize();
            Point3D New_Camera_Position = default(Point3D);
            // The position is the target minus the unit look direction times the old distance; for
            // example, target (0,0,0), look (0,0,-1) and distance 50 give position (0,0,50).
            New_Camera_Position.X = Old_CameraTarget_Pt.X - CameraLookDirection.X * Old_Camera_Dist;
            New_Camera_Position.Y = Old_CameraTarget_Pt.Y - CameraLookDirection.Y * Old_Camera_Dist;
            New_Camera_Position.Z = Old_CameraTarget_Pt.Z - CameraLookDirection.Z * Old_Camera_Dist;
            MainViewPort.Camera.Position = New_Camera_Position;
            MainViewPort.CameraController.CameraTarget = Old_CameraTarget_Pt;

            ((OrthographicCamera)MainViewPort.Camera).Width = Old_Camera_Dist*1.1;// to have same width as SPDF relativity

        }
        public void ZoomSelected()
        {
          
            var EL_3DMs_SELECTED = EL_3DMs.Where(r => r.IsSelected == true);
            // This early return is needed because Min and Max throw on an empty sequence.
            if (EL_3DMs_SELECTED.Count() == 0) return;
            // The bounds take both endpoints of every selected element, so the sizes below are
            // never negative.
            double x1 = Math.Min(EL_3DMs_SELECTED.Min(r => r.PT_FROM.X), EL_3DMs_SELECTED.Min(r => r.PT_TO.X));
            double y1 = Math.Min(EL_3DMs_SELECTED.Min(r => r.PT_FROM.Y), EL_3DMs_SELECTED.Min(r => r.PT_TO.Y));
            double z1 = Math.Min(EL_3DMs_SELECTED.Min(r => r.PT_FROM.Z), EL_3DMs_SELECTED.Min(r => r.PT_TO.Z));
            double x2 = Math.Max(EL_3DMs_SELECTED.Max(r => r.PT_FROM.X), EL_3DMs_SELECTED.Max(r => r.PT_TO.X));
            double y2 = Math.Max(EL_3DMs_SELECTED.Max(r => r.PT_FROM.Y), EL_3DMs_SELECTED.Max(r => r.PT_TO.Y));
            double z2 = Math.Max(EL_3DMs_SELECTED.Max(r => r.PT_FROM.Z), EL_3DMs_SELECTED.Max(r => r.PT_TO.Z));
            Rect3D Rect3D = new Rect3D(x1, y1, z1, x2 - x1, y2 - y1, z2 - z1);
            MainViewPort.ZoomExtents(Rect3D, 0);

            Point3D Old_CameraTarget_Pt = MainViewPort.CameraController.CameraTarget;
            var CameraLookDirection = MainViewPort.CameraController.CameraLookDirection;
            CameraLookDirection.Normalize ();
            Point3D New_Camera_Position = default(Point3D);
            // The value MyFunctions.Dis gives for the two box corners sets how far back the camera
            // goes, and 1.1 times it sets the orthographic width.
            New_Camera_Position.X = Old_CameraTarget_Pt.X - CameraLookDirection.X * MyFunctions.Dis(x1,y1,z1,x2,y2,z2);
            New_Camera_Position.Y = Old_CameraTarget_Pt.Y - CameraLookDirection.Y * MyFunctions.Dis(x1, y1, z1, x2, y2, z2);
            New_Camera_Position.Z = Old_CameraTarget_Pt.Z - CameraLookDirection.Z * MyFunctions.Dis(x1, y1, z1, x2, y2, z2);
            MainViewPort.Camera.Position = New_Camera_Position;
            MainViewPort.CameraController.CameraTarget = Old_CameraTarget_Pt;
            ((OrthographicCamera)MainViewPort.Camera).Width = MyFunctions.Dis(x1, y1, z1, x2, y2, z2) * 1.1;// to have same width as SPDF relativity
        }

        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {            
            // The three checkable controls pass on their own state, while the command flips the
            // current setting; casting chkViewCoord.IsChecked throws if it is null.
            if (sender == cmforMainViewPort_ViewCoordinates) viewOptions.IsShowCoordinates = cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates) viewOptions.IsShowCoordinates = mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord) viewOptions.IsShowCoordinates = (bool)chkViewCoord.IsChecked;
            else if (sender == MyCommands.ShowCoordinates) viewOptions.IsShowCoordinates = !viewOptions.IsShowCoordinates;
            // All three controls are then written back, so whichever one was used, they all agree.
            cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;
            // Every label and its leader line are removed from both viewports first, so turning
            // the labels on again does not add duplicates.
            foreach (COOR_3D coor in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(coor.T_V3D);
                SortViewPort.Children.Remove(coor.T_V3D);
                if (coor.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(coor.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(coor.T_V3D.LeaderLine);
                }
            }
            // Labels are rebuilt only when the option is on; turning it off just leaves them
            // removed.
            if(viewOptions.IsShowCoordinates) { 
              Show_CoordinatesforSystemView();
            }
        }
    }
}
