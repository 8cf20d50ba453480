/*
 * Lets the user drag 3D text labels across MainViewPort with the left button, and highlights the
 * label under the cursor when no button is held. A drag needs TEXT_RELO_TBL.SelectedText to be set
 * already. Each drag step casts the mouse ray onto the text's plane. It draws a red leader pipe
 * back to the original anchor once the text is far enough away, and it moves any deflection arrow
 * tied to the label. Releasing the button writes the final position and directions into
 * masterSReport.TEXT_RELO_TBLs and clears the selection.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using MessageBox = System.Windows.MessageBox;

namespace S_Report
{
/// <summary>
/// Interaction logic for FrmSmartISO.xaml
/// </summary>
public partial class FrmSmartISO : Window
{
#region Viewports
#region MainViewPort Related Events

#region MainViewPort
/// <summary>
/// The drag branch needs the left button down and a selected text. The hover branch needs the
/// button up and the context menu hidden. A press with no selection does nothing.
/// </summary>
private void MainViewPort_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
{

    if(e.LeftButton == MouseButtonState.Pressed && TEXT_RELO_TBL.SelectedText!= null)
    {
        #region Check if Point of Interest is on the Plane
        System.Windows.Point mouseXY = System.Windows.Input.Mouse.GetPosition(MainViewPort);
        Ray3D coordinates = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, mouseXY);

        Point3D ptIntersectionPOI;

        // The plane passes through the text's current Position with normal Vn. If the ray misses
        // it, a nearby point is tried instead. If that also fails, this move is skipped and the
        // text stays put.
        if(!coordinates.PlaneIntersection(TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Vn, out ptIntersectionPOI))
        {
            // Second attempt is made, trying to find any point nearby.
           if( !TEXT_RELO_TBL.SelectedText.GetNearbyPoint3DPerPoint2D(MainViewPort.Viewport, e.GetPosition(MainViewPort), ref ptIntersectionPOI) ) return;
        }
        #endregion

        #region Code for moving the TextVsisual3D here
        Point3D pt_org = new Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);

        // In case of Orientation type, the pt_org should be modified since the text is rotated as half Width
        if (TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.COOR_3D)
        {
            // This measures the distance from the middle of an orientation text. For example, an
            // anchor at (0,0,0) with Width 10 and direction (1,0,0) becomes (5,0,0).
            pt_org = Point3D.Add(pt_org, 0.5 * TEXT_RELO_TBL.SelectedText.Width * TEXT_RELO_TBL.SelectedText.TextDirection);
        }

        //Show LeaderLine if the distance faraway(a quarter of Height)
        if (Point3D.Subtract(pt_org, ptIntersectionPOI).Length > TEXT_RELO_TBL.SelectedText.Height * 0.25)
        {
            // With Height 4 the threshold is 1. A point 0.8 from the anchor removes the leader,
            // and one 1.5 away draws it.
            if (TEXT_RELO_TBL.SelectedText.LeaderLine == null)
            {
                TEXT_RELO_TBL.SelectedText.LeaderLine = new PipeVisual3D();
            }
            else
            {
                // Remove the old LeaderLine
                SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                // The reused pipe is detached from both viewports first, so the Add below never
                // adds a visual that still has a parent.
                MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
            }

            // Create and Drow the new LeaderLine
            TEXT_RELO_TBL.SelectedText.LeaderLine.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
            // The leader runs from the unshifted PositionOrg to the cursor point.
            TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(ptIntersectionPOI.X, ptIntersectionPOI.Y, ptIntersectionPOI.Z);
            TEXT_RELO_TBL.SelectedText.LeaderLine.Diameter = TextVisual3D_JS.LeaderLineDia;
            TEXT_RELO_TBL.SelectedText.LeaderLine.Fill = System.Windows.Media.Brushes.Red;

            // Coorect the direction of the Text
            if (System.Windows.Media.Media3D.Vector3D.DotProduct(TEXT_RELO_TBL.SelectedText.TextDirection, new System.Windows.Media.Media3D.Vector3D(ptIntersectionPOI.X - TEXT_RELO_TBL.SelectedText.PositionOrg.X, ptIntersectionPOI.Y - TEXT_RELO_TBL.SelectedText.PositionOrg.Y, ptIntersectionPOI.Z - TEXT_RELO_TBL.SelectedText.PositionOrg.Z)) < 0 && TEXT_RELO_TBL.SelectedText.Text_3D_Type != Text_3D_Types.DISPL_3D)
            {
                // If the cursor lies behind the anchor along TextDirection, the text flips so it
                // ends at the cursor. Example: anchor (0,0,0), direction (1,0,0), point (-8,0,0),
                // Width 5. Position becomes (-3,0,0), direction becomes (-1,0,0), and the leader
                // and point both move to (-3,0,0). Displacement labels never flip.
                TEXT_RELO_TBL.SelectedText.Position = Point3D.Add(new Point3D(ptIntersectionPOI.X, ptIntersectionPOI.Y, ptIntersectionPOI.Z), ((double)TEXT_RELO_TBL.SelectedText.Width) * TEXT_RELO_TBL.SelectedText.TextDirection);
                TEXT_RELO_TBL.SelectedText.TextDirection = new Vector3D(- TEXT_RELO_TBL.SelectedText.TextDirection.X, - TEXT_RELO_TBL.SelectedText.TextDirection.Y, - TEXT_RELO_TBL.SelectedText.TextDirection.Z);
                TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                ptIntersectionPOI = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);

            }

            // The leader is added only to SortViewPort, whichever viewport held it before.
            SortViewPort.Children.Add(TEXT_RELO_TBL.SelectedText.LeaderLine);
        }
        else
        {
            if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
            {  // Remove the old LeaderLine
                SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                // Nulling the leader makes the next far move build a fresh pipe.
                TEXT_RELO_TBL.SelectedText.LeaderLine = null;
            }
        }

        // An orientation text without a LeaderLine stays at its original position
        if (TEXT_RELO_TBL.SelectedText.LeaderLine == null && TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.COOR_3D)
        {
            // Without a leader, an orientation text snaps back to its anchor instead of following
            // the cursor.
            TEXT_RELO_TBL.SelectedText.Position = new Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
        }
        else
        {
            // Move the text as the MouseCursor is moving
            TEXT_RELO_TBL.SelectedText.Position = ptIntersectionPOI;
        }

        // In case of Deflection the 3D Arrow should move as well
        if (TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.DISPL_3D)
        {
            // The arrow is found by matching the text's index in a group's T_V3Ds to the same
            // index in V3Ds. The cast expects a MeshArrow3D there.
            MeshArrow3D tmp_MeshArrow3DDeflection = null;
            foreach (DISPL_3D d in dISPL_3Ds)
            {
                foreach (TextVisual3D_JS tv in d.T_V3Ds)
                {
                    if (tv == TEXT_RELO_TBL.SelectedText)
                    {
                        tmp_MeshArrow3DDeflection = (MeshArrow3D)d.V3Ds[d.T_V3Ds.IndexOf(tv)];
                        break;
                    }
                }
                // The inner break leaves only the inner loop, so this check stops the outer
                // search.
                if (tmp_MeshArrow3DDeflection != null) break;
            }

            if (tmp_MeshArrow3DDeflection != null)
            {
                // The arrow keeps its length and direction but is moved so Point2 sits on the
                // text. Example: an arrow (0,0,0)→(0,0,2) with text at (5,0,0) becomes
                // (5,0,-2)→(5,0,0).
                Vector3D tmp_Vector3D = Point3D.Subtract(tmp_MeshArrow3DDeflection.Point2, tmp_MeshArrow3DDeflection.Point1);

                tmp_MeshArrow3DDeflection.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                tmp_MeshArrow3DDeflection.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X - tmp_Vector3D.X, TEXT_RELO_TBL.SelectedText.Position.Y - tmp_Vector3D.Y, TEXT_RELO_TBL.SelectedText.Position.Z - tmp_Vector3D.Z);

                // The leader then ends at the arrow's Point1 instead of at the text.
                if (TEXT_RELO_TBL.SelectedText.LeaderLine != null) { TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(tmp_MeshArrow3DDeflection.Point1.X, tmp_MeshArrow3DDeflection.Point1.Y, tmp_MeshArrow3DDeflection.Point1.Z); }
            }
        }
        #endregion
    }
    else if (e.LeftButton != MouseButtonState.Pressed && !cmforMainViewPort.IsVisible)
    {
        bool isFound = false;
        // Hovering drops any selection, so a drag always uses a text chosen elsewhere.
        TEXT_RELO_TBL.SelectedText = null;
        System.Windows.Point mouseXY = e.GetPosition(MainViewPort);

        TextVisual3D_JS mouseOver_Text;
        // This hit-tests every label collection and returns the text under the cursor, or null.
        TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, mouseXY, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, dIM_3Ds, contText_3Ds, dISPL_3Ds, out mouseOver_Text);
        if (mouseOver_Text != null)
        {
            isFound = true;
            // The old highlight is cleared first, so at most one text stays highlighted.
            if (TEXT_RELO_TBL.MouseOverText != null) TEXT_RELO_TBL.MouseOverText.IsSelected = false;

            TEXT_RELO_TBL.MouseOverText = mouseOver_Text; TEXT_RELO_TBL.MouseOverText.IsSelected = true;
        }

        // Clear the highlight if the mouse is not over one of the TextVisual3Ds
        if (!isFound)
        {
            if (TEXT_RELO_TBL.MouseOverText != null)
            {
                TEXT_RELO_TBL.MouseOverText.IsSelected = false; TEXT_RELO_TBL.MouseOverText = null;
            }
        }
    }
}

/// <summary>
/// Persists the dragged text's layout when the button is released. Nothing happens if no text is
/// selected.
/// </summary>
private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
{
    if (TEXT_RELO_TBL.SelectedText != null)
    {
        // Save the lastest position of the elements to be move
        TEXT_RELO_TBL existed;
        // An existing record gets the manual position and directions. TextDirection_Auto is
        // zeroed.
        if (TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.SelectedText, out existed))
        {
            existed.Position_Manual = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
            existed.TextDirection_Manual = TEXT_RELO_TBL.SelectedText.TextDirection;
            existed.UpDirection_Manual = TEXT_RELO_TBL.SelectedText.UpDirection;
            existed.TextDirection_Auto = new Vector3D(0, 0, 0);

            // Refresh the layout in the viewports
            SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText);
            MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText);
            // Removing the text from both viewports and adding it to SortViewPort refreshes its
            // layout.
            SortViewPort.Children.Add(TEXT_RELO_TBL.SelectedText);
        }
        else
        {
            // With no matching record, a new one is built from the text's original and current
            // positions, node, coordinate data and directions.
            masterSReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(masterSReport.JOBNAME, true, TEXT_RELO_TBL.SelectedText.Text_3D_Type, TEXT_RELO_TBL.SelectedText.Text, TEXT_RELO_TBL.SelectedText.PositionOrg, TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Node, TEXT_RELO_TBL.SelectedText.CoordsRef, TEXT_RELO_TBL.SelectedText.CoordsCenter, TEXT_RELO_TBL.SelectedText.TextDirection, TEXT_RELO_TBL.SelectedText.UpDirection));
        }

        // Deselecting here ends the drag, so later mouse moves fall into the hover branch.
        TEXT_RELO_TBL.SelectedText.IsSelected = false; TEXT_RELO_TBL.SelectedText = null;
    }
}




#endregion
#endregion
#endregion

}
}
