/*
 * Event handlers for the plot window's 3D viewport, its context menu and the line-number text box.
 * Closing the context menu writes the chosen text direction and visibility of the text under the
 * mouse into the report's relocation records, and recolours its displacement arrow. Direction menu
 * items behave like a radio group in which a combined-direction item also keeps its single-axis
 * item checked. Other handlers set the camera on load, set the rotation centre from the selection,
 * and mirror the sort checkbox into the main form. Pressing Enter in the line-number box writes
 * its text to the selected elements and spreads it to their loads and files.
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
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        /// <summary>
        /// Runs whenever the viewport context menu closes, but acts only when a text is under the
        /// mouse. The direction menu items checked by the click handler decide which axes are
        /// written into that text's relocation record.
        /// </summary>
        private void cmforMainViewPort_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            if (TEXT_RELO_TBL.MouseOverText != null)
            {
                // Zero-length vectors mark "no direction chosen". Later steps test Length == 0
                // against them, so they must start at zero.
                Vector3D tDR = new Vector3D(0, 0, 0);
                Vector3D uDR = new Vector3D(0, 0, 0);
                // The first checked item in this chain wins, so its order sets the priority. An
                // item also counts only when ToBool of its Tag is false. The single-axis items are
                // not tested here, so checking one alone leaves both vectors at zero.
                if (cmforMainViewPort_TextDirPlusX_PlusY.IsChecked && !(cmforMainViewPort_TextDirPlusX_PlusY.Tag.ToString().ToBool()))
                {
                    {
                        // Text reads along +X with +Y as its up direction. Each branch below pairs
                        // a reading axis with a perpendicular up axis in the same way.
                        tDR = new Vector3D(1, 0, 0);
                        uDR = new Vector3D(0, 1, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirPlusX_MinusZ.IsChecked && !(cmforMainViewPort_TextDirPlusX_MinusZ.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(1, 0, 0);
                        uDR = new Vector3D(0, 0, -1);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusX_PlusY.IsChecked && !(cmforMainViewPort_TextDirMinusX_PlusY.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(-1, 0, 0);
                        uDR = new Vector3D(0, 1, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusX_MinusZ.IsChecked && !(cmforMainViewPort_TextDirMinusX_MinusZ.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(-1, 0, 0);
                        uDR = new Vector3D(0, 0, -1);
                    }
                }
                else if (cmforMainViewPort_TextDirPlusY_MinusX.IsChecked && !(cmforMainViewPort_TextDirPlusY_MinusX.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 1, 0);
                        uDR = new Vector3D(-1, 0, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirPlusY_PlusZ.IsChecked && !(cmforMainViewPort_TextDirPlusY_PlusZ.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 1, 0);
                        uDR = new Vector3D(0, 0, 1);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusY_MinusX.IsChecked && !(cmforMainViewPort_TextDirMinusY_MinusX.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, -1, 0);
                        uDR = new Vector3D(-1, 0, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusY_PlusZ.IsChecked && !(cmforMainViewPort_TextDirMinusY_PlusZ.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, -1, 0);
                        uDR = new Vector3D(0, 0, 1);
                    }
                }
                else if (cmforMainViewPort_TextDirPlusZ_MinusX.IsChecked && !(cmforMainViewPort_TextDirPlusZ_MinusX.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 0, 1);
                        uDR = new Vector3D(-1, 0, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirPlusZ_PlusY.IsChecked && !(cmforMainViewPort_TextDirPlusZ_PlusY.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 0, 1);
                        uDR = new Vector3D(0, 1, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusZ_MinusX.IsChecked && !(cmforMainViewPort_TextDirMinusZ_MinusX.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 0, -1);
                        uDR = new Vector3D(-1, 0, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirMinusZ_PlusY.IsChecked && !(cmforMainViewPort_TextDirMinusZ_PlusY.Tag.ToString().ToBool()))
                {
                    {
                        tDR = new Vector3D(0, 0, -1);
                        uDR = new Vector3D(0, 1, 0);
                    }
                }
                else if (cmforMainViewPort_TextDirDefault.IsChecked && !(cmforMainViewPort_TextDirDefault.Tag.ToString().ToBool()))
                {
                    {
                        // Default takes the directions the text had originally, which restores its
                        // starting orientation.
                        tDR = TEXT_RELO_TBL.MouseOverText.TextDirectionOrg;
                        uDR = TEXT_RELO_TBL.MouseOverText.UpDirectionOrg;
                    }
                }

                // Skipped only for a visible text with no direction chosen. A hidden text is
                // always recorded, so that its hidden state persists even when nothing was chosen.
                if (!(TEXT_RELO_TBL.MouseOverText.IsVisible && tDR.Length == 0 && uDR.Length == 0))
                {
                    TEXT_RELO_TBL tEXT_RELO_TBL;
                    // On a match, the out parameter holds the stored record, and its manual values
                    // are refreshed from the text's current state.
                    if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.MouseOverText, out tEXT_RELO_TBL))
                    {
                        {
                            tEXT_RELO_TBL.Position_Manual = new Point3D(TEXT_RELO_TBL.MouseOverText.Position.X, TEXT_RELO_TBL.MouseOverText.Position.Y, TEXT_RELO_TBL.MouseOverText.Position.Z);
                            tEXT_RELO_TBL.TextDirection_Manual = TEXT_RELO_TBL.MouseOverText.TextDirection;
                            tEXT_RELO_TBL.UpDirection_Manual = TEXT_RELO_TBL.MouseOverText.UpDirection;
                        }
                    }
                    else
                    {
                        // With no matching record, a new one is built from the text's original and
                        // current position, node, coordinates and directions. It is then appended
                        // to the report.
                        sReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(sReport.JOBNAME,
                                                                      true,
                                                                      TEXT_RELO_TBL.MouseOverText.Text_3D_Type,
                                                                      TEXT_RELO_TBL.MouseOverText.Text,
                                                                      TEXT_RELO_TBL.MouseOverText.PositionOrg,
                                                                      TEXT_RELO_TBL.MouseOverText.Position,
                                                                      TEXT_RELO_TBL.MouseOverText.Node,
                                                                      TEXT_RELO_TBL.MouseOverText.CoordsRef,
                                                                      TEXT_RELO_TBL.MouseOverText.CoordsCenter,
                                                                      TEXT_RELO_TBL.MouseOverText.TextDirection,
                                                                      TEXT_RELO_TBL.MouseOverText.UpDirection));
                        // Last() picks up the record just appended, so the steps below edit the
                        // same object in both branches.
                        tEXT_RELO_TBL = sReport.TEXT_RELO_TBLs.Last();
                    }
                    // Copying visibility into the record is what keeps a text hidden after the
                    // menu closes.
                    tEXT_RELO_TBL.IsVisible = TEXT_RELO_TBL.MouseOverText.IsVisible;
                    {
                        #region Feb.18, 2023, Only when the above condition is not Default
                        // Each axis is overwritten only when a direction was chosen. Otherwise the
                        // manual values set from the text's current state are kept.
                        if (tDR.Length != 0)
                        {
                            tEXT_RELO_TBL.TextDirection_Manual = tDR;
                        }
                        if (uDR.Length != 0)
                        {
                            tEXT_RELO_TBL.UpDirection_Manual = uDR;
                        }
                        #endregion

                        #region Feb.19, 2023
                        // The record's directions reach the displayed text only when they are
                        // nearly perpendicular. For example, (1,0,0) with (0,0,-1) gives a dot
                        // product of 0 and is applied. If both were (0,1,0), the dot product would
                        // be 1 and the text would keep its current orientation.
                        if (Vector3D.DotProduct(tEXT_RELO_TBL.TextDirection, tEXT_RELO_TBL.UpDirection).Abs() < 0.01)
                        {
                            TEXT_RELO_TBL.MouseOverText.TextDirection = tEXT_RELO_TBL.TextDirection;
                            TEXT_RELO_TBL.MouseOverText.UpDirection = tEXT_RELO_TBL.UpDirection;
                        }
                        #endregion
                    }
                }

                // Displacement texts have an arrow drawn with them, and its fill is changed to
                // reflect the text's visibility.
                if (TEXT_RELO_TBL.MouseOverText.Text_3D_Type == Text_3D_Types.DISPL_3D)
                {
                    MeshArrow3D mA3D = null;
                    // T_V3Ds and V3Ds are read as parallel lists. The index of the matching text
                    // gives its arrow, and if several match, the last one found is used.
                    foreach (DISPL_3D dISPL_3D in dISPL_3Ds)
                    {
                        foreach (TextVisual3D_JS tV3D in dISPL_3D.T_V3Ds)
                        {
                            if (tV3D == TEXT_RELO_TBL.MouseOverText)
                            {
                                // The cast requires the visual at that index to be a MeshArrow3D.
                                // Any other type throws here.
                                mA3D = (MeshArrow3D)dISPL_3D.V3Ds[dISPL_3D.T_V3Ds.IndexOf(tV3D)];
                            }
                        }
                    }

                    if (mA3D != null)
                    {
                        if (TEXT_RELO_TBL.MouseOverText.IsVisible)
                        {
                            // A visible text gets its arrow back in the shared displacement
                            // foreground brush.
                            mA3D.Fill = DISPL_3D.DForeground;
                        }
                        else
                        {
                            // A hidden text leaves its arrow drawn in white with transparency
                            // applied, so the arrow's position stays visible.
                            mA3D.Fill = Brushes.White.ApplyTranspancy(80);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the text-direction items act as a radio group, while also keeping the single-axis
        /// item checked along with one of its combined items. The closing handler later reads these
        /// check states.
        /// </summary>
        private void cmforMainViewPort_TextDir_Click(object sender, RoutedEventArgs e)
        {
            List<MenuItem> cmfors = new List<MenuItem>()
            {cmforMainViewPort_TextDirPlusX,
                cmforMainViewPort_TextDirPlusX_PlusY, cmforMainViewPort_TextDirPlusX_MinusZ,
                cmforMainViewPort_TextDirMinusX,
                cmforMainViewPort_TextDirMinusX_PlusY, cmforMainViewPort_TextDirMinusX_MinusZ,
                cmforMainViewPort_TextDirPlusY,
                cmforMainViewPort_TextDirPlusY_MinusX, cmforMainViewPort_TextDirPlusY_PlusZ,
                cmforMainViewPort_TextDirMinusY,
                cmforMainViewPort_TextDirMinusY_MinusX, cmforMainViewPort_TextDirMinusY_PlusZ,
                cmforMainViewPort_TextDirPlusZ,
                cmforMainViewPort_TextDirPlusZ_MinusX, cmforMainViewPort_TextDirPlusZ_PlusY,
                cmforMainViewPort_TextDirMinusZ,
                cmforMainViewPort_TextDirMinusZ_MinusX, cmforMainViewPort_TextDirMinusZ_PlusY,
                cmforMainViewPort_TextDirDefault};
            // The handler acts only when the clicked item is reported unchecked. In that case it
            // checks the item and unchecks every other item in the list.
            var cmfor = sender as MenuItem;
            if (!cmfor.IsChecked)
            {
                {
                    cmfor.IsChecked = true;
                    string menuName = cmfor.Name;
                    foreach (var r in cmfors.Where(r => r.Name != menuName))
                    {
                        r.IsChecked = false;
                    }
                    #region Only two-names
                    // The first two pieces of the name, rejoined with "_", name the single-axis
                    // item when Split2 breaks the name at underscores. For
                    // cmforMainViewPort_TextDirPlusX_PlusY that is cmforMainViewPort_TextDirPlusX,
                    // which is checked again. For a single-axis item or Default, the rebuilt name
                    // is the clicked item itself, which is already checked.
                    string[] divStr = menuName.Split2("_");
                    MenuItem mI2 = cmfors.Where(r => r.Name == divStr[0] + "_" + divStr[1]).FirstOrDefault();
                    if (mI2 != null && !mI2.IsChecked)
                    {
                        mI2.IsChecked = true;
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Copies this window's sort checkbox state to the main form and runs the main form's
        /// handler with null arguments. It acts only when the two states differ, so a repeat click
        /// with equal states does nothing.
        /// </summary>
        private void chkSortperNode_Click(object sender, RoutedEventArgs e)
        {
            if (chkSortperNode.IsChecked != frmSReport.chkSortperNode.IsChecked)
            {
                frmSReport.chkSortperNode.IsChecked = chkSortperNode.IsChecked;
                frmSReport.chkSortperNode_Click(null, null);
            }
        }

        #region Dec.23, 2024 || Handling mouse events
        private void MainViewPort_Loaded(object sender, RoutedEventArgs e)
        {
            // Places the camera at the origin looking along (-1,-1,-1) with +Y up and no
            // animation, giving an isometric view before ZoomAll fits the model.
            MainViewPort.SetView(new Point3D(0, 0, 0),
                                  new Vector3D(-1, -1, -1),
                                  new Vector3D(0, 1, 0),
                                  0);
            ZoomAll(1);
        }

        /// <summary>
        /// Rotation happens about the centre of the bounding box of the selected elements' end
        /// points and the selected supports' points. This is the midpoint of min and max on each
        /// axis, not the average.
        /// </summary>
        private void cmforMainViewPort_SetRotationCenter_Click(object sender, RoutedEventArgs e)
        {
            List<Point3D> points = new List<Point3D>();
            foreach (EL_PRITERO eL_PRITERO in sReport.EL_3DMs.Where(r => r.IsSelected))
            {
                points.Add(eL_PRITERO.PT_FROM);
                points.Add(eL_PRITERO.PT_TO);
            }
            foreach (SUPP_PRITERO sUPP_PRITERO in sReport.SUPP_3DMs.Where(r => r.IsSelected))
            {
                points.Add(sUPP_PRITERO.PT0);
            }
            if (points.Count() > 0)
            {
                // For example, points (0,0,0), (10,4,2) and (2,1,1) give a centre of (5,2,1). The
                // middle point has no effect because only the extremes count.
                Point3D crossHairCenter = new Point3D(0.5 * (points.Min(r => r.X) + points.Max(r => r.X)),
                              0.5 * (points.Min(r => r.Y) + points.Max(r => r.Y)),
                              0.5 * (points.Min(r => r.Z) + points.Max(r => r.Z)));
                PlotTools.SetRotationCenter(crossHairCenter, MainViewPort);
            }
            else
            {
                // With nothing selected, the rotation centre is left unchanged and the user is
                // asked to select something first.
                MessageBox.Show("Select any element or support." + Environment.NewLine +
                                "Then, try again.",
                                "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion Dec.23, 2024 || Handling mouse events

        /// <summary>
        /// Marks every element as selected and adds each one to the main form's element list
        /// selection.
        /// </summary>
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            foreach (EL_PRITERO eL_PRITERO in sReport.EL_3DMs)
            {
                eL_PRITERO.IsSelected = true;
                frmSReport.lstEL.SelectedItems.Add(eL_PRITERO);
            }
        }

        /// <summary>
        /// Enter commits the box's text, trimmed and uppercased, only while the text is blue. Blue
        /// means the text was edited since the last commit.
        /// </summary>
        private void txtAssignLineNoToElement_KeyDown(object sender, KeyEventArgs e)
        {
            string iso_LineNo_new = txtAssignLineNoToElement.Text.Trim().ToUpper();
            if (e != null && e.Key == Key.Return && txtAssignLineNoToElement.Foreground == Brushes.Blue)
            {
                // Only the selected elements are considered. Those that already carry the new line
                // number are left untouched and are not collected.
                var iSOs = sReport.EL_3DMs.Where(r => r.IsSelected);
                if (iSOs.Count() > 0)
                {
                    List<int> sPDF_IDs = new List<int>();
                    List<int> eLIDs = new List<int>();
                    List<int> nOEs = new List<int>();
                    foreach (var iso in iSOs)
                    {
                        // For each changed element, its file ID, its element ID and both of its
                        // end nodes are collected. The steps below use these to update related
                        // loads and files.
                        if (iso.EL_TBL.EL_REF_LINENO != iso_LineNo_new)
                        {
                            iso.EL_TBL.EL_REF_LINENO = iso_LineNo_new;
                            sPDF_IDs.Add(iso.FILE_ID);
                            eLIDs.Add(iso.EL_ID);
                            nOEs.Add(iso.EL_FROM);
                            nOEs.Add(iso.EL_TO);
                        }
                    }
                    // Joins changed elements that have a restraint reference (EL_RESAUX > 0) to
                    // their restraint rows, which gives the node each restraint sits on.
                    var results = from cII_EL_TBL in sReport.CII_EL_TBLs.Where(r => eLIDs.Contains(r.EL_ID) && r.EL_RESAUX > 0)
                                  join cII_REST_TBL in sReport.CII_REST_TBLs.Select(r => new { r.REST_ID, r.REST_NODE }) on cII_EL_TBL.EL_RESAUX equals cII_REST_TBL.REST_ID
                                  select new { r1 = cII_EL_TBL, r2 = cII_REST_TBL };
                    // MAX-case loads at those restraint nodes take the EL_REF_LINENO of the joined
                    // element row. The query runs only when the foreach below enumerates it.
                    var results_LOAD = from g in results
                                       join r3 in sReport.LOADS_TBLs.Where(r => r.CASE == "MAX") on g.r2.REST_NODE equals r3.NODE
                                       select new { LOAD_TBL = r3, LINENO = g.r1.EL_REF_LINENO };
                    foreach (var r in results_LOAD)
                    {
                        r.LOAD_TBL.LINENO = r.LINENO;
                    }

                    // Hangers at any end node of a changed element are joined to the MAX-case
                    // loads at the same node.
                    var results_HANGER = from r1 in sReport.L_HANGERS_TBLs.Where(r => nOEs.Contains(r.NODE))
                                         join r2 in sReport.LOADS_TBLs.Where(r => r.CASE == "MAX") on r1.NODE equals r2.NODE
                                         select new { LOAD_TBL = r2 };

                    foreach (var r1_3 in results_HANGER)
                    {
                        // The line number is taken from the element ending at the load's node;
                        // when none does, from an element whose bend sits on that node instead.
                        CII_EL_TBL cII_EL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_TO == r1_3.LOAD_TBL.NODE).FirstOrDefault();
                        if (cII_EL_TBL != null)
                        {
                            r1_3.LOAD_TBL.LINENO = cII_EL_TBL.EL_REF_LINENO;
                        }
                        else
                        {
                            var rbris = from rri in sReport.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == r1_3.LOAD_TBL.NODE)
                                        join bendEL_TBL in sReport.CII_EL_TBLs on rri.BEND_ID equals bendEL_TBL.EL_BENDAUX
                                        select new { bendEL_TBL.EL_REF_LINENO };

                            // The first bend match supplies the line number. If there is neither
                            // an element match nor a bend match, the load keeps its current line
                            // number.
                            var rbri = rbris.FirstOrDefault();
                            if (rbri != null)
                            {
                                r1_3.LOAD_TBL.LINENO = rbri.EL_REF_LINENO;
                            }
                        }

                    }

                    // Entries of -1 are dropped, and duplicates are removed, so each file is
                    // updated once even when several of its elements changed.
                    sPDF_IDs = sPDF_IDs.Where(r => r != -1).Distinct().ToList();
                    foreach (int iSO_ID in sPDF_IDs)
                    {
                        var sPDF = sPDFs.Where(r => r.FILE_ID == iSO_ID).FirstOrDefault();
                        if (sPDF != null)
                        {
                            string sPDF_Name = sPDF.Name_sPDF2;
                            {
                                // A file that already lists the new line number is not changed.
                                if (!sPDF.LINE_NOs.Contains(iso_LineNo_new))
                                {
                                    // Appends an entry with "N/A" in its other fields, then splits
                                    // on '|', drops pieces that are exactly "N/A", sorts the rest
                                    // and rejoins them. For example, LINE_NO5 "N/A" with the new
                                    // value B becomes "N/A-B-N/A-N/A".
                                    string lineNo_5 = sPDF.LINE_NO5 + "|" + "N/A" + "-" + iso_LineNo_new + "-" + "N/A" + "-" + "N/A";
                                    sPDF.LINE_NO5 = string.Join("|", lineNo_5.Split('|').Where(r => r != "N/A")
                                                                                        .OrderBy(r => r).ToList());
                                    // Flags the file so its changed line list is picked up for
                                    // updating.
                                    sPDF.IsTobeUpdated = true;
                                }
                            }
                        }
                    }
                    // Both file lists are refreshed so they show the new line lists, and the
                    // element data is redrawn. This happens only when at least one changed element
                    // belongs to a file.
                    if (sPDF_IDs.Count > 0)
                    {
                        lstsPDFs.Items.Refresh();
                        frmSReport.lstsPDFs.Items.Refresh();
                        //Update necessary items
                        Show_Elements_Data();
                    }
                    // Resetting the colour from blue disarms Enter until the text is edited again.
                    txtAssignLineNoToElement.Foreground = Brushes.Black; txtAssignLineNoToElement.FontWeight = FontWeights.Normal;
                }

                // The key is marked handled for every armed Enter, even when no element is
                // selected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any edit turns the text blue and bold. This arms the Enter handler and shows the user
        /// that the value is not yet committed.
        /// </summary>
        private void txtAssignLineNoToElement_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtAssignLineNoToElement.Foreground = Brushes.Blue; txtAssignLineNoToElement.FontWeight = FontWeights.Bold;
        }
    }
}
