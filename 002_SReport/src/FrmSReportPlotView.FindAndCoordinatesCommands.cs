/*
 * Handles mouse and command input for the 3D stress-report plot window. Mouse movement runs in one
 * of three modes, checked in order: picking a first and then a second bend while shiftStressModel
 * exists, dragging the selected text label while the left button is held, or highlighting the
 * label under the cursor otherwise. Preview solids and leader lines are removed from both
 * MainViewPort and SortViewPort before being re-added to SortViewPort, so whichever viewport holds
 * the old visual lets it go. The other handlers toggle grid columns, map the Delete key to list
 * removal, find and select elements by node number, and forward the show-coordinates command to
 * the checkbox handler.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using static RalleTro.PlotTools;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            // Bend picking takes priority: while shiftStressModel exists, text dragging and hover
            // highlighting never run, whatever the mouse buttons are doing.
            if (shiftStressModel != null)
            {
                Point position = Mouse.GetPosition(MainViewPort);
                Ray3D ray = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, position);
                if (ray == null) return;

                // First pick searches the report's own elements that carry a bend (EL_BENDAUX >
                // 0), measuring the distance from the mouse ray to each element's PT_TO and
                // dividing it by EL_PRITERO.GPS.
                if (shiftStressModel.EL_Bend1 == null)
                {
                    var tups = from r in sReport.EL_3DMs
                               where r.EL_TBL.EL_BENDAUX > 0
                               select new { eL_PRITERO = r, r.PT_TO, r.V3D, r.EL_TO, r.EL_TBL.EL_OD, DIS = ray.GetNearest(r.PT_TO).DistanceTo(r.PT_TO) / EL_PRITERO.GPS };

                    // Only candidates within 1.5 outside diameters count, and the nearest of those
                    // wins; for example with EL_OD 25 a distance of 30 qualifies (30 < 37.5) but
                    // 40 does not.
                    var tup = tups.Where(r => r.DIS < 1.5 * r.EL_OD).OrderBy(r => r.DIS).FirstOrDefault();

                    if (tup != null)
                    {
                        CII_EL_TBL eL_TBL = tup.eL_PRITERO.EL_TBL;

                        // The old preview is taken out of both viewports before it is replaced, so
                        // it is not left behind in either one.
                        if (shiftStressModel.EL_Bend1_PreView != null)
                        {
                            this.MainViewPort.Children.Remove(shiftStressModel.EL_Bend1_PreView.V3D);
                            this.SortViewPort.Children.Remove(shiftStressModel.EL_Bend1_PreView.V3D);
                        }

                        // The preview is built from the report's element, coordinate and bend
                        // tables and is shown only in SortViewPort.
                        shiftStressModel.EL_Bend1_PreView = PlotTools.Get_Elements3D_SolidElbows(eL_TBL, sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, sReport.CII_BEND_TBLs);

                        SortViewPort.Children.Add(shiftStressModel.EL_Bend1_PreView.V3D);
                    }
                    else
                    {
                        // Moving away from every bend drops the preview and clears the reference,
                        // so no stale highlight stays on screen.
                        if (shiftStressModel.EL_Bend1_PreView != null)
                        {
                            this.MainViewPort.Children.Remove(shiftStressModel.EL_Bend1_PreView.V3D);
                            this.SortViewPort.Children.Remove(shiftStressModel.EL_Bend1_PreView.V3D);
                            shiftStressModel.EL_Bend1_PreView = null;
                        }
                    }

                }
                else if (shiftStressModel.EL_Bend1 != null && shiftStressModel.EL_Bend2 == null)
                {
                    var tups = from r in eL_3DMs_sGenMs
                               where r.EL_TBL.EL_BENDAUX > 0
                               select new { eL_PRITERO = r, r.PT_TO, r.V3D, r.EL_TO, r.EL_TBL.EL_OD, DIS = ray.GetNearest(r.PT_TO).DistanceTo(r.PT_TO) / EL_PRITERO.GPS };

                    var tup = tups.Where(r => r.DIS < 1.5 * r.EL_OD).OrderBy(r => r.DIS).FirstOrDefault();

                    if (tup != null)
                    {
                        CII_EL_TBL eL_TBL = tup.eL_PRITERO.EL_TBL;
                        // The candidate's sPDF supplies the tables used to build the preview,
                        // rather than sReport's tables.
                        SPDF dGSP_new = tup.eL_PRITERO.sPDF as SPDF;

                        if (shiftStressModel.EL_Bend2_PreView != null)
                        {
                            this.MainViewPort.Children.Remove(shiftStressModel.EL_Bend2_PreView.V3D);
                            this.SortViewPort.Children.Remove(shiftStressModel.EL_Bend2_PreView.V3D);
                        }

                        shiftStressModel.EL_Bend2_PreView = PlotTools.Get_Elements3D_SolidElbows(eL_TBL, dGSP_new.sGenM.CII_EL_TBLs, dGSP_new.sGenM.CII_COOR_TBLs, dGSP_new.sGenM.CII_BEND_TBLs);
                        // The source sPDF is stored on the preview together with its geometry.
                        shiftStressModel.EL_Bend2_PreView.sPDF = dGSP_new;

                        SortViewPort.Children.Add(shiftStressModel.EL_Bend2_PreView.V3D);
                    }
                    else
                    {
                        if (shiftStressModel.EL_Bend2_PreView != null)
                        {
                            this.MainViewPort.Children.Remove(shiftStressModel.EL_Bend2_PreView.V3D);
                            this.SortViewPort.Children.Remove(shiftStressModel.EL_Bend2_PreView.V3D);
                            shiftStressModel.EL_Bend2_PreView = null;
                        }
                    }
                } 
            }
            else if (e.LeftButton == MouseButtonState.Pressed && TEXT_RELO_TBL.SelectedText != null)
            {
                #region Move text

                Ray3D ray;
                Point position = Mouse.GetPosition(MainViewPort);
                ray = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, position);
                Point3D pointAtPlane;

                // The mouse ray is intersected with the label's own plane, through Position with
                // normal Vn, so the label slides within that plane.
                if (!ray.PlaneIntersection(TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Vn, out pointAtPlane))
                {
                    Point mouse_Pt = e.GetPosition(MainViewPort);

                    // If the ray has no intersection with the plane, GetNearbyPoint3DPerPoint2D is
                    // tried; if that also fails, this move is ignored.
                    if (!TEXT_RELO_TBL.SelectedText.GetNearbyPoint3DPerPoint2D(MainViewPort.Viewport, mouse_Pt, ref pointAtPlane)) return;
                }
                // A leader line is drawn only once the label is more than a quarter of its height
                // from PositionOrg; for example Height 4 gives a threshold of 1.
                if (Point3D.Subtract(TEXT_RELO_TBL.SelectedText.PositionOrg, pointAtPlane).Length > TEXT_RELO_TBL.SelectedText.Height * 0.25)
                {
                    if (TEXT_RELO_TBL.SelectedText.LeaderLine == null)
                    {
                        TEXT_RELO_TBL.SelectedText.LeaderLine = new PipeVisual3D();
                    }
                    else
                    {
                        // An existing leader is reused: it is removed from both viewports here and
                        // added back to SortViewPort after its points are updated.
                        this.MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        this.SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                    }
                    // The leader runs from the label's original anchor to the new point, in red
                    // with the shared LeaderLineDia diameter.
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(pointAtPlane.X, pointAtPlane.Y, pointAtPlane.Z);
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Diameter = TextVisual3D_JS.LeaderLineDia;
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Fill = Brushes.Red;

                    Vector3D directn = new(pointAtPlane.X - TEXT_RELO_TBL.SelectedText.PositionOrg.X, pointAtPlane.Y - TEXT_RELO_TBL.SelectedText.PositionOrg.Y, pointAtPlane.Z - TEXT_RELO_TBL.SelectedText.PositionOrg.Z);

                    // A non-displacement label dragged against its reading direction is flipped:
                    // the point moves one label width along the old direction and the direction
                    // reverses. With direction (1,0,0), width 10 and a point 20 units toward -X,
                    // the point becomes -10 with direction (-1,0,0); dragging further toward -X
                    // then gives a positive dot product, so it does not flip back.
                    if (Vector3D.DotProduct(TEXT_RELO_TBL.SelectedText.TextDirection, directn) < 0 && TEXT_RELO_TBL.SelectedText.Text_3D_Type != Text_3D_Types.DISPL_3D)
                    {
                        pointAtPlane = Point3D.Add(new Point3D(pointAtPlane.X, pointAtPlane.Y, pointAtPlane.Z), TEXT_RELO_TBL.SelectedText.Width * TEXT_RELO_TBL.SelectedText.TextDirection);
                        TEXT_RELO_TBL.SelectedText.Position = pointAtPlane;

                        TEXT_RELO_TBL.SelectedText.TextDirection = new Vector3D(-TEXT_RELO_TBL.SelectedText.TextDirection.X, -TEXT_RELO_TBL.SelectedText.TextDirection.Y, -TEXT_RELO_TBL.SelectedText.TextDirection.Z);

                        // The leader end follows the shifted point, not the raw mouse point.
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                    }
                    this.SortViewPort.Children.Add(TEXT_RELO_TBL.SelectedText.LeaderLine);
                }
                else
                {
                    // Near the anchor the leader is removed from both viewports and discarded, so
                    // the label sits without one.
                    if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                    {
                        this.MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        this.SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        TEXT_RELO_TBL.SelectedText.LeaderLine = null;
                    }
                }

                // The position is set after the leader-line logic on purpose; the flip above
                // shifts the plane point by the label width, and this line then applies that
                // point.
                TEXT_RELO_TBL.SelectedText.Position = pointAtPlane;
                // A displacement label has an arrow: the label's index in T_V3Ds gives the
                // matching arrow in V3Ds, and if several groups match, the last one is kept.
                if (TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.DISPL_3D)
                {
                    MeshArrow3D marrow3D_boundary = null;
                    foreach (var dISPL_3D in dISPL_3Ds)
                    {
                        foreach (var tV3D in dISPL_3D.T_V3Ds)
                        {
                            if (tV3D == TEXT_RELO_TBL.SelectedText)
                            {
                                marrow3D_boundary = (MeshArrow3D)dISPL_3D.V3Ds[dISPL_3D.T_V3Ds.IndexOf(tV3D)];
                            }
                        }
                    }

                    if (marrow3D_boundary != null)
                    {
                        // The arrow keeps its length and direction: its tip moves to the label
                        // position and its tail trails by the old vector. The leader is then ended
                        // at the tail instead of at the label.
                        Vector3D vc1 = marrow3D_boundary.Point2 - marrow3D_boundary.Point1;

                        marrow3D_boundary.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                        marrow3D_boundary.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X - vc1.X, TEXT_RELO_TBL.SelectedText.Position.Y - vc1.Y, TEXT_RELO_TBL.SelectedText.Position.Z - vc1.Z);
                        if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                        {
                            TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(marrow3D_boundary.Point1.X, marrow3D_boundary.Point1.Y, marrow3D_boundary.Point1.Z);
                        }
                            
                    }
                }
                #endregion
            }
            else if (e.LeftButton != MouseButtonState.Pressed && !cmforMainViewPort.IsVisible)
            {
                // Hover runs only while no left button is held and the context menu is closed, so
                // the highlight does not change under an open menu.
                bool isHitted = false;
                // SelectedText is cleared on every hover move.
                TEXT_RELO_TBL.SelectedText = null;
                Point mouse_Pt = e.GetPosition(MainViewPort);

                TextVisual3D_JS textVisual3D;
                // Hit-tests the mouse position against the label groups passed here and returns
                // the label found, if any.
                TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, mouse_Pt, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, RESTNOTE_3Ds, ELNOTE_3Ds, dIM_3Ds, null, dISPL_3Ds, out textVisual3D);

                if (textVisual3D != null)
                {
                    isHitted = true;
                    // Moving from one label to another turns off the previous highlight before
                    // turning on the new one.
                    if (TEXT_RELO_TBL.MouseOverText != null) TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    TEXT_RELO_TBL.MouseOverText = textVisual3D;
                    TEXT_RELO_TBL.MouseOverText.IsSelected = true;
                }
                // When the cursor is over no label, the last highlighted label is cleared.
                if (!isHitted && TEXT_RELO_TBL.MouseOverText != null)
                {
                    TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    TEXT_RELO_TBL.MouseOverText = null;
                }
            }
        }

        /// <summary>
        /// Shows or hides the extra displacement and load columns; nothing changes unless the grids
        /// have exactly 7 and 6 columns.
        /// </summary>
        private void chkShowAxialnLateral_Click(object sender, RoutedEventArgs e)
        {
            // Checked: all columns are shown, with the first displacement column at 1.5 star and
            // the rest at 1 star, so it takes 1.5 of 7.5 shares of the width.
            if (chkShowAxialnLateral.IsChecked.GetValueOrDefault())
            {
                if (grdDisplacements.Columns.Count() == 7)
                {
                    grdDisplacements.Columns[0].Visibility = Visibility.Visible;
                    grdDisplacements.Columns[0].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);

                    for (int i = 1; i <= 6; i++)
                    {
                        grdDisplacements.Columns[i].Visibility = Visibility.Visible;
                        grdDisplacements.Columns[i].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    }
                }

                if (grdLoads.Columns.Count() == 6)
                {
                    for (int i = 0; i <= 5; i++)
                    {
                        grdLoads.Columns[i].Visibility = Visibility.Visible;
                        grdLoads.Columns[i].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    }
                }
            }
            else
            {
                // Unchecked: displacement columns 5 and 6 and load columns 3 and 4 are hidden;
                // load column 5 keeps its visibility and width as they were.
                if (grdDisplacements.Columns.Count() == 7)
                {
                    grdDisplacements.Columns[0].Visibility = Visibility.Visible;
                    grdDisplacements.Columns[0].Width = new DataGridLength(1.5, DataGridLengthUnitType.Star);
                    grdDisplacements.Columns[5].Visibility = Visibility.Hidden;
                    grdDisplacements.Columns[6].Visibility = Visibility.Hidden;

                    for (int i = 1; i <= 4; i++)
                    {
                        grdDisplacements.Columns[i].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    }
                }

                if (grdLoads.Columns.Count() == 6)
                {
                    grdLoads.Columns[3].Visibility = Visibility.Hidden;
                    grdLoads.Columns[4].Visibility = Visibility.Hidden;

                    for (int i = 0; i <= 2; i++)
                    {
                        grdLoads.Columns[i].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    }
                }
            }
        }

        /// <summary>
        /// Delete reuses the list's context-menu removal handler, passing null as sender and
        /// arguments.
        /// </summary>
        private void lstsPDFs_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                CmforlstsPDFs_RemovefromList_Click(null, null);
            }
        }

        private void FindElementCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void FindElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel or non-numeric input ends the command without any change.
            FrmUserInput frmUserInput = new("Search for a node", "Input node to find.", "", "");
            frmUserInput.ShowDialog();
            if (frmUserInput.IsOK && frmUserInput.UserInput.IsNumeric())
            {
                string info = "";

                int nodeto = frmUserInput.UserInput.ToInt32();

                // Elements that have the node at either end.
                var eL_3DMs = sReport.EL_3DMs.Where(r => r.EL_FROM == nodeto || r.EL_TO == nodeto).ToList();

                // A node inside a bend is not an element end: the bend tables are searched for it
                // in any of their three node slots, and the first element whose EL_BENDAUX equals
                // that bend's ID is used. For example, node 20 stored as BEND_NODE2 of bend 3
                // yields the element with EL_BENDAUX 3.
                if (eL_3DMs.Count() == 0 && nodeto > 0)
                {
                    var CII_BEND_TBLs = sReport.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == nodeto || r.BEND_NODE2 == nodeto || r.BEND_NODE3 == nodeto);

                    EL_PRITERO el_NodeinBend = (from r1 in CII_BEND_TBLs
                                            join r2 in sReport.EL_3DMs on r1.BEND_ID equals r2.EL_TBL.EL_BENDAUX
                                            select r2).FirstOrDefault();

                    if (el_NodeinBend != null)
                    {
                        eL_3DMs.Add(el_NodeinBend);
                    }
                }
                // If no element is found, or all found elements are hidden, a message is shown and
                // the current selection is left untouched.
                if (eL_3DMs.Count() == 0)
                {
                    info = string.Format("There is no element with the node, {0}.", nodeto);

                    MessageBox.Show(info, "Information",
                          MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else if (eL_3DMs.Where(r => r.V3D.Visible == true).Count() == 0)
                {
                    info = string.Format("There are some hidden element with the node, {0}.", nodeto);
                    info += "\r\nMake them visible first.";

                    MessageBox.Show(info, "Information",
                          MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Existing element and support selections are cleared first. All found elements
                // are then selected, hidden ones included, as long as at least one is visible.
                var eL_3DMsUnselect = sReport.EL_3DMs.Where(r => r.IsSelected == true).ToList();
                foreach (var item in eL_3DMsUnselect)
                {
                    item.IsSelected = false;
                }
                var sUPP_3DMsUnselect = sReport.SUPP_3DMs.Where(r => r.IsSelected == true).ToList();
                foreach (var item in sUPP_3DMsUnselect)
                {
                    item.IsSelected = false;
                }

                foreach (var item in eL_3DMs)
                {
                    item.IsSelected = true;
                }

                info = string.Format("Do you want to zoom the elments with the node, {0}?", nodeto);
                var messageBoxResult = MessageBox.Show(info, "Confirmation",
                          MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // Zooming happens only on OK; the new selection stays either way.
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    ZoomSelectedELs(eL_3DMs.Select(r => r.EL_ID).ToList());
                }
            }
        }

        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Forwards to the coordinates checkbox handler, passing the command object as sender.
        /// </summary>
        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }
    }
}
