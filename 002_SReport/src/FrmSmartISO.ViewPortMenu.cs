/*
 * Runs the right-click context menu of the main 3D viewport and the first step of dragging the
 * detail images on a canvas. A right-button drag that lasts longer than 200 ms sets a one-second
 * freeze, and the menu will not open during it. Releasing the right button resets the timer. When
 * the menu opens, it shows the direction of the text under the mouse (TEXT_RELO_TBL.MouseOverText)
 * by checking one main item and one sub item and marking their state in Tag. When it closes, a
 * newly picked direction or a hidden text is written into the matching record in
 * masterSReport.TEXT_RELO_TBLs, which is added if absent, and then back onto the text. The
 * detail-image part finds which of four images lies under a point, classifies the point as a
 * corner, the body or none, sets the cursor, and starts a drag on mouse down.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        #region VIEWPORT 
        /// <summary>
        /// Keeps the text-direction items consistent when one is clicked: the clicked item and its
        /// main item end up checked, and every other item in the list is unchecked.
        /// </summary>
        private void cmforMainViewPort_TextDir_Click(object sender, RoutedEventArgs e)
        {
            // Holds the 19 direction items: six axis groups of a main item and two sub items, plus
            // Default. An item left out of this list is never unchecked by this handler.
            var menus = new List<MenuItem>() { cmforMainViewPort_TextDirPlusX,
                cmforMainViewPort_TextDirPlusX_PlusY,cmforMainViewPort_TextDirPlusX_MinusZ,
                cmforMainViewPort_TextDirMinusX,cmforMainViewPort_TextDirMinusX_PlusY,cmforMainViewPort_TextDirMinusX_MinusZ,
                cmforMainViewPort_TextDirPlusY,cmforMainViewPort_TextDirPlusY_MinusX,cmforMainViewPort_TextDirPlusY_PlusZ,
                cmforMainViewPort_TextDirMinusY,cmforMainViewPort_TextDirMinusY_MinusX,cmforMainViewPort_TextDirMinusY_PlusZ,
                cmforMainViewPort_TextDirPlusZ,cmforMainViewPort_TextDirPlusZ_MinusX,cmforMainViewPort_TextDirPlusZ_PlusY,
                cmforMainViewPort_TextDirMinusZ,cmforMainViewPort_TextDirMinusZ_MinusX,cmforMainViewPort_TextDirMinusZ_PlusY,cmforMainViewPort_TextDirDefault};
            // Acts only when the sender reports itself unchecked at this point; if it is already
            // checked, no check mark changes.
            if (!(sender as MenuItem).IsChecked)
            {
                (sender as MenuItem).IsChecked = true;
                var menuName = (sender as MenuItem).Name;
                // Items are compared by Name, so each item in the list other than the sender is
                // unchecked, including the main item of the sender's own group; that main item is
                // checked again below.
                foreach (var r in menus.Where(r => r.Name != menuName))
                {
                    r.IsChecked = false;
                }
                // With the name cut at each underscore, "cmforMainViewPort_TextDirPlusX_PlusY"
                // gives "cmforMainViewPort", "TextDirPlusX" and "PlusY".
                var divStr = menuName.Split2("_");
                // Joining the first two parts rebuilds the main item's name, here
                // "cmforMainViewPort_TextDirPlusX". For a main item or for Default, the lookup
                // finds the clicked item itself, which is already checked.
                var menuMain = menus.Where(r => r.Name == divStr[0] + "_" + divStr[1]).FirstOrDefault(); if (menuMain != null)
                {
                    if (!menuMain.IsChecked)
                    {
                        menuMain.IsChecked = true;
                    }
                }

            }

        }
        /// <summary>
        /// Measures how long the right button has been held while moving. A long right-drag pushes
        /// cmfrozenbyTime forward so that the menu opening on release is refused.
        /// </summary>
        private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                this.cmforMainViewPort.IsOpen = false;
                // The start time is set only on the first move with the right button held, and
                // stays until MouseRightButtonUp sets it back to MinValue.
                if (mouseclickstartTime == DateTime.MinValue) mouseclickstartTime = DateTime.Now;
                // Example: the first move comes at 0 ms and moves continue to 500 ms; from 201 ms
                // on, each move sets the freeze to one second ahead, ending at 1500 ms. A release
                // at 600 ms then falls inside the freeze.
                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200)
                {
                    cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }
        /// <summary>
        /// Any button press in the viewport closes an open menu.
        /// </summary>
        private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.cmforMainViewPort.IsOpen = false;
        }
        /// <summary>
        /// Prepares the menu just before it opens, unless a recent right-drag has frozen it. The
        /// direction items are reset and then set to match MouseOverText.
        /// </summary>
        private void cmforMainViewPort_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Outside the freeze window the menu is made visible again, because the else branch
            // below collapses it.
            if (DateTime.Now > cmfrozenbyTime)
            {
                this.cmforMainViewPort.Visibility = Visibility.Visible;

                // With no text under the mouse, the direction and visibility items are disabled,
                // so the clicks that read MouseOverText cannot be reached from this menu.
                if (TEXT_RELO_TBL.MouseOverText == null)
                {
                    this.cmforMainViewPort_TextDir.IsEnabled = false;
                    this.cmforMainViewPort_TextIsVisible.IsEnabled = false;
                    this.cmforMainViewPort_TextIsVisible.IsChecked = false;
                }
                else if (TEXT_RELO_TBL.MouseOverText != null)
                {
                    this.cmforMainViewPort_TextDir.IsEnabled = true;
                    this.cmforMainViewPort_TextIsVisible.IsEnabled = true;
                    this.cmforMainViewPort_TextIsVisible.IsChecked = TEXT_RELO_TBL.MouseOverText.IsVisible;
                    // det maincheckbox
                    this.cmforMainViewPort_TextDirPlusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusX_PlusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusX_PlusY.Tag = "false";
                    this.cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusX_MinusZ.Tag = "false";

                    this.cmforMainViewPort_TextDirMinusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusX_PlusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusX_PlusY.Tag = "false";
                    this.cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusX_MinusZ.Tag = "false";

                    this.cmforMainViewPort_TextDirPlusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusY_MinusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusY_MinusX.Tag = "false";
                    this.cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusY_PlusZ.Tag = "false";

                    this.cmforMainViewPort_TextDirMinusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusY_MinusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusY_MinusX.Tag = "false";
                    this.cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusY_PlusZ.Tag = "false";

                    this.cmforMainViewPort_TextDirPlusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusZ_MinusX.Tag = "false";
                    this.cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirPlusZ_PlusY.Tag = "false";

                    this.cmforMainViewPort_TextDirMinusZ.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusZ_MinusX.Tag = "false";
                    this.cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked = false;
                    this.cmforMainViewPort_TextDirMinusZ_PlusY.Tag = "false";

                    this.cmforMainViewPort_TextDirDefault.IsChecked = false;
                    this.cmforMainViewPort_TextDirDefault.Tag = "false";


                    // The axis families are tested in this order: +X, -X, +Y, -Y, +Z, -Z. A
                    // component must exceed 0.99 in magnitude. Example: TextDirection (0,0,1) with
                    // UpDirection (-1,0,0) checks PlusZ and PlusZ_MinusX.
                    if (TEXT_RELO_TBL.MouseOverText.TextDirection.X > 0.99)
                    {
                        this.cmforMainViewPort_TextDirPlusX.IsChecked = true;
                        // In the ±X families, only an up direction near +Y picks the PlusY sub
                        // item; any other up direction, such as (0,0,1), lands on the MinusZ sub
                        // item.
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.Y > 0.99)
                        {
                            this.cmforMainViewPort_TextDirPlusX_PlusY.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusX_PlusY.Tag = "true";
                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusX_MinusZ.Tag = "true";
                        }

                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.X < -0.99)
                    {
                        this.cmforMainViewPort_TextDirMinusX.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.Y > 0.99)
                        {
                            this.cmforMainViewPort_TextDirMinusX_PlusY.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusX_PlusY.Tag = "true";
                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusX_MinusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Y > 0.99)
                    {
                        this.cmforMainViewPort_TextDirPlusY.IsChecked = true;
                        // In the ±Y and ±Z families, an up direction with X below -0.99 picks the
                        // MinusX sub item; everything else picks the group's other sub item.
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            this.cmforMainViewPort_TextDirPlusY_MinusX.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusY_MinusX.Tag = "true";
                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusY_PlusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Y < -0.99)
                    {
                        this.cmforMainViewPort_TextDirMinusY.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            this.cmforMainViewPort_TextDirMinusY_MinusX.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusY_MinusX.Tag = "true";

                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusY_PlusZ.Tag = "true";
                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Z > 0.99)
                    {
                        this.cmforMainViewPort_TextDirPlusZ.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            this.cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusZ_MinusX.Tag = "true";
                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked = true;
                            this.cmforMainViewPort_TextDirPlusZ_PlusY.Tag = "true";

                        }
                    }
                    else if (TEXT_RELO_TBL.MouseOverText.TextDirection.Z < -0.99)
                    {
                        this.cmforMainViewPort_TextDirMinusZ.IsChecked = true;
                        if (TEXT_RELO_TBL.MouseOverText.UpDirection.X < -0.99)
                        {
                            this.cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusZ_MinusX.Tag = "true";
                        }
                        else
                        {
                            this.cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked = true;
                            this.cmforMainViewPort_TextDirMinusZ_PlusY.Tag = "true";
                        }
                    }
                    else
                    {
                        // Reached when no component passes 0.99, for example a text direction of
                        // (0.707, 0.707, 0).
                        this.cmforMainViewPort_TextDirDefault.IsChecked = true;
                        this.cmforMainViewPort_TextDirDefault.Tag = "true";
                    }
                }

                // The edit and delete items carry the selected detail image in Tag and are enabled
                // only while one is selected.
                if (SelectedImageDetail != null)
                {
                    this.cmforMainViewPort_Delete_Detail.IsEnabled = true;
                    this.cmforMainViewPort_Delete_Detail.Tag = this.SelectedImageDetail;
                    this.cmforMainViewPort_Edit_Detail.Tag = this.SelectedImageDetail;
                    this.cmforMainViewPort_Edit_Detail.IsEnabled = true;
                }
                else
                {
                    this.cmforMainViewPort_Delete_Detail.IsEnabled = false;
                    this.cmforMainViewPort_Delete_Detail.Tag = null;
                    this.cmforMainViewPort_Edit_Detail.Tag = null;
                    this.cmforMainViewPort_Edit_Detail.IsEnabled = false;
                }
            }
            else
            {
                // Inside the freeze, the menu is closed and collapsed so that the right-drag does
                // not end with the menu showing.
                this.cmforMainViewPort.IsOpen = false;
                this.cmforMainViewPort.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the menu check mark onto MouseOverText, which the opening handler requires to be
        /// non-null before it enables this item.
        /// </summary>
        private void cmforMainViewPort_TextIsVisible_Click(object sender, RoutedEventArgs e)
        {
            TEXT_RELO_TBL.MouseOverText.IsVisible = cmforMainViewPort_TextIsVisible.IsChecked;
            if (TEXT_RELO_TBL.MouseOverText.IsVisible)
            {

                // Only the change to visible is pushed into an existing record here. A hide is
                // stored by the closing handler, which always saves a hidden text.
                if (TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.MouseOverText, out TEXT_RELO_TBL data))
                {
                    data.IsVisible = TEXT_RELO_TBL.MouseOverText.IsVisible;
                }
            }

        }
        /// <summary>
        /// Applies the menu choices to MouseOverText and its record when the menu closes. It then
        /// recolours the matching arrow if the text belongs to a displacement arrow.
        /// </summary>
        private void cmforMainViewPort_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            if (TEXT_RELO_TBL.MouseOverText != null)
            {
                // Zero vectors stand for "no new direction picked". Later steps test Length
                // against zero to tell this case apart.
                Vector3D TextDirection = new Vector3D(0, 0, 0); Vector3D UpDirection = new Vector3D(0, 0, 0);
                // The first checked sub item whose Tag is not "true" is one the user picked after
                // opening. Example: the menu opened on PlusX_PlusY (Tag "true"); clicking
                // MinusY_PlusZ leaves it checked with Tag "false", giving text (0,-1,0) and up
                // (0,0,1).
                if (this.cmforMainViewPort_TextDirPlusX_PlusY.IsChecked && !this.cmforMainViewPort_TextDirPlusX_PlusY.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(1, 0, 0); UpDirection = new Vector3D(0, 1, 0);

                }
                else if (this.cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked && !this.cmforMainViewPort_TextDirPlusX_MinusZ.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(1, 0, 0); UpDirection = new Vector3D(0, 0, -1);

                }
                else if (this.cmforMainViewPort_TextDirMinusX_PlusY.IsChecked && !this.cmforMainViewPort_TextDirMinusX_PlusY.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(-1, 0, 0); UpDirection = new Vector3D(0, 1, 0);

                }
                else if (this.cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked && !this.cmforMainViewPort_TextDirMinusX_MinusZ.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(-1, 0, 0); UpDirection = new Vector3D(0, 0, -1);

                }
                else if (this.cmforMainViewPort_TextDirPlusY_MinusX.IsChecked && !this.cmforMainViewPort_TextDirPlusY_MinusX.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 1, 0); UpDirection = new Vector3D(-1, 0, 0);

                }
                else if (this.cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked && !this.cmforMainViewPort_TextDirPlusY_PlusZ.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 1, 0); UpDirection = new Vector3D(0, 0, 1);
                }
                else if (this.cmforMainViewPort_TextDirMinusY_MinusX.IsChecked && !this.cmforMainViewPort_TextDirMinusY_MinusX.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, -1, 0); UpDirection = new Vector3D(-1, 0, 0);
                }
                else if (this.cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked && !this.cmforMainViewPort_TextDirMinusY_PlusZ.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, -1, 0); UpDirection = new Vector3D(0, 0, 1);
                }
                else if (this.cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked && !this.cmforMainViewPort_TextDirPlusZ_MinusX.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 0, 1); UpDirection = new Vector3D(-1, 0, 0);
                }
                else if (this.cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked && !this.cmforMainViewPort_TextDirPlusZ_PlusY.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 0, 1); UpDirection = new Vector3D(0, 1, 0);
                }
                else if (this.cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked && !this.cmforMainViewPort_TextDirMinusZ_MinusX.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 0, -1); UpDirection = new Vector3D(-1, 0, 0);
                }
                else if (this.cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked && !this.cmforMainViewPort_TextDirMinusZ_PlusY.Tag.ToString().ToBool())
                {
                    TextDirection = new Vector3D(0, 0, -1); UpDirection = new Vector3D(0, 1, 0);
                }
                else if (this.cmforMainViewPort_TextDirDefault.IsChecked && !this.cmforMainViewPort_TextDirDefault.Tag.ToString().ToBool())
                {
                    // Default restores the text's original directions rather than fixed axes.
                    TextDirection = TEXT_RELO_TBL.MouseOverText.TextDirectionOrg; UpDirection = TEXT_RELO_TBL.MouseOverText.UpDirectionOrg;
                }
                // Nothing is saved when the text is still visible and no new direction was picked.
                // So a hidden text, or any new direction, always produces a record.
                if (!(TEXT_RELO_TBL.MouseOverText.IsVisible && TextDirection.Length == 0 && UpDirection.Length == 0))
                {
                    TEXT_RELO_TBL temp1;
                    // An existing record is updated in place; otherwise a new one is appended.
                    if (TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.MouseOverText, out TEXT_RELO_TBL data))
                    {
                        temp1 = data;
                        // Copies the text's current position and directions into the manual
                        // fields, so that the record holds the pose the user saw before any new
                        // pick overrides it.
                        temp1.Position_Manual = new Point3D(TEXT_RELO_TBL.MouseOverText.Position.X, TEXT_RELO_TBL.MouseOverText.Position.Y, TEXT_RELO_TBL.MouseOverText.Position.Z);
                        temp1.TextDirection_Manual = TEXT_RELO_TBL.MouseOverText.TextDirection;
                        temp1.UpDirection_Manual = TEXT_RELO_TBL.MouseOverText.UpDirection;
                    }
                    else
                    {
                        // The new record is built from the text's original and current position,
                        // its node, coordinates and current directions, with the boolean argument
                        // true.
                        masterSReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(masterSReport.JOBNAME, true, TEXT_RELO_TBL.MouseOverText.Text_3D_Type, TEXT_RELO_TBL.MouseOverText.Text,
                            TEXT_RELO_TBL.MouseOverText.PositionOrg, TEXT_RELO_TBL.MouseOverText.Position, TEXT_RELO_TBL.MouseOverText.Node,
                            TEXT_RELO_TBL.MouseOverText.CoordsRef, TEXT_RELO_TBL.MouseOverText.CoordsCenter, TEXT_RELO_TBL.MouseOverText.TextDirection, TEXT_RELO_TBL.MouseOverText.UpDirection));
                        // Last() is the record that was just appended.
                        temp1 = masterSReport.TEXT_RELO_TBLs.Last();
                    }
                    temp1.IsVisible = TEXT_RELO_TBL.MouseOverText.IsVisible;
                    // Only the parts that were picked override the manual directions; zero vectors
                    // keep the copied values.
                    if (TextDirection.Length != 0) { temp1.TextDirection_Manual = TextDirection; }
                    if (UpDirection.Length != 0) { temp1.UpDirection_Manual = UpDirection; }

                    // The record's directions are written back to the text only when they are
                    // close to perpendicular. Example: (1,0,0) and (0,1,0) give a dot product of 0
                    // and are applied; (1,0,0) and (0.5,0.87,0) give 0.5 and are not.
                    if (DoubleExtensions.Abs(Vector3D.DotProduct(temp1.TextDirection, temp1.UpDirection)) < 0.01)
                    {
                        TEXT_RELO_TBL.MouseOverText.TextDirection = temp1.TextDirection;
                        TEXT_RELO_TBL.MouseOverText.UpDirection = temp1.UpDirection;
                    }
                }
                // For displacement text, the arrow paired with this text is found and its fill
                // follows the text's visibility.
                if (TEXT_RELO_TBL.MouseOverText.Text_3D_Type == Text_3D_Types.DISPL_3D)
                {
                    MeshArrow3D v3d = null;
                    // T_V3Ds and V3Ds of each entry are paired by index. The loops do not stop
                    // early, so if several entries hold this text, the last match is used.
                    foreach (var disp in dISPL_3Ds)
                    {
                        foreach (var th3d in disp.T_V3Ds)
                        {
                            if (th3d == TEXT_RELO_TBL.MouseOverText)
                            {
                                v3d = (MeshArrow3D)disp.V3Ds[disp.T_V3Ds.IndexOf(th3d)];
                            }
                        }
                    }
                    if (v3d != null)
                    {
                        // A visible text gives the arrow the shared DForeground brush; a hidden
                        // one gives a white brush passed through ApplyTranspancy(80).
                        if (TEXT_RELO_TBL.MouseOverText.IsVisible) { v3d.Fill = DISPL_3D.DForeground; }
                        else { v3d.Fill = Brushes.White.ApplyTranspancy(80); }
                    }
                }
            }
        }
        /// <summary>
        /// Resets the drag timer, so the next right-drag is measured from its own first move.
        /// </summary>
        private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseclickstartTime = DateTime.MinValue;
        }
        #endregion
        #region Dragging Button
        /// <summary>
        /// Returns the first of the four detail images that contains the point, or null, and sets
        /// SelectedBorderDetail to the matching border.
        /// </summary>
        private Image GetHitImageDetail(Point point)
        {
            // The first image's box is widened by 10 on each side. Example: at left 100, top 50
            // and size 200 by 100, it covers X 90–310 and Y 40–160.
            Double t = Canvas.GetLeft(imgDetail1) - 10;
            Double l = Canvas.GetTop(imgDetail1) - 10;
            Double r = t + imgDetail1.Width + 20;
            Double b = l + imgDetail1.Height + 20;

            // An image is considered only when its Visibility equals the window's own Visibility.
            if (imgDetail1.Visibility == this.Visibility && point.X >= t && point.X <= r &&
                point.Y >= l && point.Y <= b)
            {
                SelectedBorderDetail = brdDetail1;
                return imgDetail1;
            }
            else
            {
                 // Images 2 to 4 use their exact bounds, without the 10-unit margin.
                 t = Canvas.GetLeft(imgDetail2);
                 l = Canvas.GetTop(imgDetail2);
                 r = t + imgDetail2.Width;
                 b = l + imgDetail2.Height;
                if (imgDetail2.Visibility == this.Visibility && point.X >= t && point.X <= r &&
                    point.Y >= l && point.Y <= b)
                {
                    SelectedBorderDetail = brdDetail2;
                    return imgDetail2;
                }
                else
                {
                    t = Canvas.GetLeft(imgDetail3);
                    l = Canvas.GetTop(imgDetail3);
                    r = t + imgDetail3.Width;
                    b = l + imgDetail3.Height;
                    if (imgDetail3.Visibility == this.Visibility && point.X >= t && point.X <= r &&
                        point.Y >= l && point.Y <= b)
                    {
                        SelectedBorderDetail = brdDetail3;
                        return imgDetail3;

                    }
                    else
                    {
                        t = Canvas.GetLeft(imgDetail4);
                        l = Canvas.GetTop(imgDetail4);
                        r = t + imgDetail4.Width;
                        b = l + imgDetail4.Height;
                        if (imgDetail4.Visibility == this.Visibility && point.X >= t && point.X <= r &&
                            point.Y >= l && point.Y <= b)
                        {
                            SelectedBorderDetail = brdDetail4;
                            return imgDetail4;
                        }
                        else
                        {
                            // When no image matches, the selected border is cleared as well.
                            SelectedBorderDetail = null;
                            return null;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Classifies the point against the image's bounds as a corner, the body or none, using a
        /// 10-unit tolerance.
        /// </summary>
        private HitType SetHitType(Image imgDetail, Point point)
        {
            // Get the bounds of the image.
            Double l = Canvas.GetLeft(imgDetail);
            Double t = Canvas.GetTop(imgDetail);
            Double r = l + imgDetail.Width;
            Double b = t + imgDetail.Height;

            // Points more than 10 units outside any side are None.
            if (point.X < l - 10) return HitType.None;
            if (point.X > r + 10) return HitType.None;
            if (point.Y < t - 10) return HitType.None;
            if (point.Y > b + 10) return HitType.None;

            // Example for an image at left 100, top 50, width 200, height 100: (105,55) is near
            // the left edge with Y-t=5, so UL. (95,100) is near the left edge but away from both
            // corners, so None.
            if ((point.X - l).Abs() < 10)
            {
                // Left edge.
                if (point.Y - t < 10) return HitType.UL;
                if (b - point.Y < 10) return HitType.LL;
                return HitType.None;
            }
            if ((r - point.X).Abs() < 10)
            {
                // Right edge.
                if (point.Y - t < 10) return HitType.UR;
                if (b - point.Y < 10) return HitType.LR;
                return HitType.None;
            }
            // Points near the top or bottom edge but not near a corner are None, so only the four
            // corners and the inner body respond.
            if ((point.Y - t).Abs() < 10) return HitType.None;// Top edge.
            if ((b - point.Y).Abs() < 10) return HitType.None; // Bottom edge.

            // Example: (200,100) in the image above is more than 10 units from every edge, so
            // Body.
            return HitType.Body;
        }
        /// <summary>
        /// Maps MouseHitType to a cursor: move for the body, diagonal sizing arrows for corners,
        /// straight arrows for edges and the plain arrow for None.
        /// </summary>
        private void SetMouseCursor()
        {
            // See what cursor we should display.
            Cursor desired_cursor = Cursors.Arrow;
            switch (MouseHitType)
            {
                case HitType.None:
                    desired_cursor = Cursors.Arrow;
                    break;
                case HitType.Body:
                    desired_cursor = Cursors.ScrollAll;
                    break;
                case HitType.UL:
                case HitType.LR:
                    desired_cursor = Cursors.SizeNWSE;
                    break;
                case HitType.LL:
                case HitType.UR:
                    desired_cursor = Cursors.SizeNESW;
                    break;
                case HitType.T:
                case HitType.B:
                    desired_cursor = Cursors.SizeNS;
                    break;
                case HitType.L:
                case HitType.R:
                    desired_cursor = Cursors.SizeWE;
                    break;
            }

            // Display the desired cursor.
            if (Cursor != desired_cursor) Cursor = desired_cursor;
        }
        /// <summary>
        /// Starts a drag of the selected detail image when the press lands on its body or a corner.
        /// </summary>
        private void canvasDetail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Without a selected image, a press on the canvas does nothing.
            if (SelectedImageDetail == null) return;

            // See if an image is under the mouse.
            MouseHitType = SetHitType(SelectedImageDetail, Mouse.GetPosition(canvasDetail));
            SetMouseCursor();
            // A press classed as None leaves DragInProgress unchanged, although the cursor has
            // already been reset.
            if (MouseHitType == HitType.None) return; // No image is selected.
            // The press position is kept in LastPoint before DragInProgress is set.
            LastPoint = Mouse.GetPosition(canvasDetail);

            DragInProgress = true;
        }
        #endregion
    }
}
