/*
 * Handles left mouse clicks on the plot window's 3D viewport in one of two modes. While a
 * shift-stress workflow object is held, clicks confirm the previewed first and second bends. After
 * a confirmed second bend, the shift is applied to the coordinate table, the stored origin is
 * updated, the bend visuals are removed and the workflow ends. Otherwise the click is hit-tested
 * and resolved to an element, a support or a text label. IsSelected flags and the LstEL list are
 * then updated according to Ctrl/Shift and whether the item's current fill matches its SColor.
 * Finally, support selection is spread to whole nodes and the data panels are refreshed.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls.Primitives;
using HelixToolkit.Wpf;
using Point = System.Windows.Point;

namespace S_Report
{
    /// <summary>
    /// Logique d'interaction pour FrmSReportPlotView.xaml
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {

        #region Shift Selected Element Approach

        /// <summary>
        /// Left-button handler for MainViewPort. It either advances the shift-stress bend picking
        /// or changes the selection of the 3D items under the cursor, keeping LstEL, lstsPDFs and
        /// the data panels in step.
        /// </summary>
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A non-null shiftStressModel means bend picking is in progress, and every click goes
            // to it instead of normal selection.
            if (shiftStressModel is object)
                {
                    // The first bend is confirmed only while no second preview exists, so after
                    // the first bend is taken, the next block is skipped on the same click.
                    if (shiftStressModel.EL_Bend1_PreView != null && shiftStressModel.EL_Bend2_PreView == null)
                    {
                        shiftStressModel.EL_Bend1 = shiftStressModel.EL_Bend1_PreView;
                        shiftStressModel.EL_Bend1.V3D.Fill = Brushes.Orange;
                        shiftStressModel.ShowMessage(2);
                    }
                    // The second bend is handled while its preview exists and it has not yet been
                    // accepted; a cancelled prompt leaves EL_Bend2 null, so the next click asks
                    // again.
                    if (shiftStressModel.EL_Bend2_PreView != null && shiftStressModel.EL_Bend2 == null)
                    {
                        shiftStressModel.EL_Bend2_PreView.V3D.Fill = Brushes.Orange;
                        var result = shiftStressModel.ShowMessage(3);
                        if (result == MessageBoxResult.OK)
                        {
                            shiftStressModel.EL_Bend2 = shiftStressModel.EL_Bend2_PreView;
                            // The SPDF is read before shiftStressModel is set to null further
                            // down, because the follow-up call at the end needs it after the model
                            // is gone.
                            SPDF SPDFSelected = shiftStressModel.EL_Bend2.sPDF as SPDF;
                            // The shift must run before the coordinate lookup below, so that the
                            // row read for EL_Bend1's EL_TO node holds the shifted coordinates.
                            shiftStressModel.ExecuteShift(sReport.CII_COOR_TBLs);
                            sReport.CreateVBoxes();
                            // First() throws InvalidOperationException if no coordinate row has
                            // EL_Bend1's EL_TO as COOR_NODE.
                            CII_COOR_TBL cii_COOR_TBL = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == shiftStressModel.EL_Bend1.EL_TO).First();
                            ShiftStressModel.C2_Orgins_Update(sReport.JOBNAME2, shiftStressModel.EL_Bend1.EL_TO, cii_COOR_TBL.COOR_X, cii_COOR_TBL.COOR_Y, cii_COOR_TBL.COOR_Z);
                            // Both bend visuals are removed from both viewports, since each may
                            // have been added to either.
                            MainViewPort.Children.Remove(shiftStressModel.EL_Bend1.V3D);
                            SortViewPort.Children.Remove(shiftStressModel.EL_Bend1.V3D);
                            MainViewPort.Children.Remove(shiftStressModel.EL_Bend2.V3D);
                            SortViewPort.Children.Remove(shiftStressModel.EL_Bend2.V3D);
                            shiftStressModel = null;
                            FollowUpforShiftedCoordinates(SPDFSelected);
                        }
                        else
                        {
                            // On cancel, the preview is recoloured red and EL_Bend2 stays unset,
                            // so the workflow waits for another click.
                            shiftStressModel.EL_Bend2_PreView.V3D.Fill = Brushes.Red;
                        }
                    }
                }
                else
                {
                // The click point is hit-tested in MainViewPort coordinates to find the mesh under
                // the cursor, if any.
                Point ptOnMesh = e.GetPosition(this.MainViewPort);
                MeshElement3D mesh = GetHitResult(ptOnMesh);
                // _Clickedonline is set when the hit item's current fill matches its stored
                // SColor; the branches below use it to decide between deselecting and reselecting.
                var _Clickedonline = false;
                EL_PRITERO clickedElement = null;
                EL_PRITERO clickedbody = null;
                SUPP_PRITERO clickedMeshSupport = null;
                int clickedsegmentlid = 0;
                int clickedSupportGroup = 0;
                int clickedfileid = -1;
                string clickedlinenumber = "";

                // No mesh was hit, so the click is tested against the text labels instead, and the
                // handler returns without any panel refresh.
                if (mesh is not object)
                {
                    // Check if clicked on Text
                    bool _Clickedontext = false;
                    // The selected text is cleared first, so a click on empty space leaves no
                    // label selected.
                    TEXT_RELO_TBL.SelectedText = null;
                    TextVisual3D_JS textVisual3D_JS;
                    TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, ptOnMesh, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, RESTNOTE_3Ds, ELNOTE_3Ds, dIM_3Ds, null, dISPL_3Ds, out textVisual3D_JS);
                    if (textVisual3D_JS != null)
                    {
                        _Clickedontext = true;
                        TEXT_RELO_TBL.SelectedText = textVisual3D_JS;
                        TEXT_RELO_TBL.SelectedText.IsSelected = true;
                    }
                    if (!_Clickedontext)
                        cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                    return;
                }

                foreach (EL_PRITERO eL_3D in sReport.EL_3DMs)
                {
                    if (eL_3D.V3D == mesh)
                    {
                        clickedElement = eL_3D;
                        clickedsegmentlid = clickedElement.SEGM_ID;
                        clickedfileid = clickedElement.FILE_ID;
                        clickedlinenumber = clickedElement.LINE_NO;
                        // Only the last six characters of the two string forms are compared. If
                        // both print as #AARRGGBB, then '#80FF0000' and '#FFFF0000' both end in
                        // 'FF0000' and count as a match, so alpha is ignored. A hidden mesh never
                        // matches.
                        if (eL_3D.V3D.Visible && eL_3D.V3D.Fill.ToString().Right(6) == eL_3D.SColor.ToString().Right(6))
                        {
                            _Clickedonline = true;
                        }
                        break;
                    }
                }
                // Lookup order is main elements, then supports, then EL_PRITEROHs. A mesh found in an
                // earlier list is never checked against a later one.
                if (clickedElement == null)
                {
                    foreach (SUPP_PRITERO mS in sReport.SUPP_3DMs)
                    {
                        foreach (MeshSupport3D mob in mS.V3Ds)
                        {
                            if (mob == mesh)
                            {
                                clickedMeshSupport = mS;
                                clickedsegmentlid = mS.SEGM_ID;
                                clickedfileid = mS.FILE_ID;
                                clickedlinenumber = mS.LINE_NO;
                                // Unlike the element test, this compares the brush directly with
                                // the static SUPP_PRITERO.SColor using ==, with no string form and
                                // no Visible check.
                                if (mob.Fill == SUPP_PRITERO.SColor)
                                {
                                    _Clickedonline = true;
                                }
                                // This break leaves only the inner loop over the support's meshes;
                                // the remaining supports are still scanned.
                                break;
                            }
                        }
                    }
                }
                if ((clickedElement == null) && (clickedMeshSupport == null))
                {
                    foreach (EL_PRITERO eL_3D in sReport.EL_PRITEROHs)
                    {
                        if (eL_3D.V3D == mesh)
                        {
                            clickedElement = eL_3D;
                            clickedsegmentlid = clickedElement.SEGM_ID;
                            clickedfileid = clickedElement.FILE_ID;
                            clickedlinenumber = clickedElement.LINE_NO;
                            if (eL_3D.V3D.Visible && eL_3D.V3D.Fill.ToString().Right(6) == eL_3D.SColor.ToString().Right(6))
                            {
                                _Clickedonline = true;
                            }
                            break;
                        }
                    }
                }

                if ((clickedElement != null) && (clickedElement.EL_TBL != null))
                {
                    // Any selected EL_PRITEROH entries are cleared first, so element and
                    // EL_PRITEROH selections never stay active together after an element click.
                    foreach (EL_PRITERO da in sReport.EL_PRITEROHs.Where(r => r.IsSelected == true))
                        da.IsSelected = false;

                    if (_Clickedonline)
                    {
                        // When the clicked element matches its SColor and exactly one element is
                        // selected, the click acts as a toggle that deselects it and drops it from
                        // LstEL.
                        if (sReport.EL_3DMs.Where(r => r.IsSelected == true).Count() == 1)
                        {
                            clickedElement.IsSelected = false;
                            LstEL.SelectedItems.Remove(clickedElement);
                        } else
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                clickedElement.IsSelected = false;
                                LstEL.SelectedItems.Add(clickedElement);
                            }
                            else
                            {
                                // Without Shift, LstEL is reduced to just the clicked element.
                                LstEL.SelectedItems.Clear();
                                LstEL.SelectedItems.Add(clickedElement);
                            }
                            foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                        }

                    }
                    else if (((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl))))
                    {
                        // The SelectionChanged handler is detached while many items are added and
                        // removed. It is then called once directly, only when the elements tab is
                        // selected, and reattached at the end of this branch.
                        frmSReport.lstEL.SelectionChanged -= frmSReport.LstEL_SelectionChanged;
                        foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == true))
                        {
                            da.IsSelected = false;
                            if (frmSReport.tbElements.IsSelected)
                                LstEL.SelectedItems.Remove(da);
                        }
                        foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true))
                            da.IsSelected = false;
                        // Ctrl-click selects every element whose EL_TBL has the same EL_REF_FID as
                        // the clicked one; the list is updated only when the elements tab is
                        // showing.
                        foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.EL_TBL.EL_REF_FID == clickedElement.EL_TBL.EL_REF_FID))
                        {
                            da.IsSelected = true;
                            if (frmSReport.tbElements.IsSelected)
                                LstEL.SelectedItems.Add(da);
                        }

                        var to = this.sReport.EL_3DMs.Where(r => r.IsSelected == true);
                        // When every selected element has FILE_ID -1, all supports with FILE_ID -1
                        // are selected as well. A non-empty selection is guaranteed here because
                        // the clicked element's own EL_REF_FID always matches.
                        if (to.Select(r => r.FILE_ID).Distinct().Count() == 1 && to.First().FILE_ID == -1)
                        {
                            foreach (SUPP_PRITERO ax in sReport.SUPP_3DMs.Where(r => r.FILE_ID == -1))
                                ax.IsSelected = true;
                        }
                        if (lstsPDFs.Items.Count > 0)
                        {
                            // The PDF list selection is cleared and then set to the first SPDF
                            // whose FILE_ID equals the clicked EL_REF_FID; if none matches, it
                            // stays null.
                            lstsPDFs.SelectedItem = null;
                            foreach (SPDF da in lstsPDFs.Items)
                            {
                                if (da.FILE_ID == clickedElement.EL_TBL.EL_REF_FID)
                                {
                                    lstsPDFs.SelectedItem = da;
                                    break;
                                }
                            }
                        }
                        if (frmSReport.tbElements.IsSelected)
                            frmSReport.LstEL_SelectionChanged(null, null);
                        frmSReport.lstEL.SelectionChanged += frmSReport.LstEL_SelectionChanged;
                    }
                    else if (((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift))))
                    {
                        // Shift-click adds the clicked element. If all selected elements with
                        // SEGM_ID greater than 0 lie in one segment, the gap between them in that
                        // segment is filled in.
                        clickedElement.IsSelected = true;
                        LstEL.SelectedItems.Add(clickedElement);
                        var la = sReport.EL_3DMs.Where(r => r.IsSelected == true && r.SEGM_ID > 0 ).Select(r => r.SEGM_ID).Distinct();
                        if (la.Count() == 1)
                        {
                            REF_SEGM_TBL removs = sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ID == la.First()).FirstOrDefault();
                            if (removs is object)
                            {
                                // The sentinels 9999 and -9999 keep IndexMax below IndexMin when
                                // no selected EL_ID appears in SEGM_ELIDs, so nothing is filled.
                                var IndexMin = 9999;
                                var IndexMax = -9999;
                                foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == true)) 
                                {
                                    var index = removs.SEGM_ELIDs.IndexOf(da.EL_ID);
                                    if (index > -1 && index < IndexMin) IndexMin = index;
                                    if (index > -1 && index > IndexMax) IndexMax = index;
                                }
                                // With SEGM_ELIDs [10,11,12,13,14] and 11 and 14 selected,
                                // IndexMin is 1 and IndexMax is 4, so GetRange(1,4) gives 11 to 14
                                // and elements 12 and 13 become selected. A single match gives Max
                                // equal to Min and adds nothing.
                                if (IndexMax > IndexMin)
                                {
                                    var ELIDs = removs.SEGM_ELIDs.GetRange(IndexMin, IndexMax - IndexMin + 1);
                                    foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == false && ELIDs.Contains(r.EL_ID)))
                                    {
                                        da.IsSelected = true;
                                        LstEL.SelectedItems.Add(da);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Temporarely to Reduce SelectionChanged
                        frmSReport.lstEL.SelectionChanged -= frmSReport.LstEL_SelectionChanged;
                        // A plain click clears every selected element and support, then selects
                        // only the clicked element.
                        foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == true))
                        {
                            da.IsSelected = false;
                            LstEL.SelectedItems.Remove(da);
                        }
                        foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true))
                            da.IsSelected = false;
                        clickedElement.IsSelected = true;
                        // The handler is reattached before the final Add, so only that Add can
                        // raise LstEL_SelectionChanged rather than each removal.
                        frmSReport.lstEL.SelectionChanged += frmSReport.LstEL_SelectionChanged;
                        LstEL.SelectedItems.Add(clickedElement);
                    }

                    // The clicked element is brought into view in LstEL whichever modifier branch
                    // ran.
                    LstEL.ScrollIntoView(clickedElement);
                }
                else if ((clickedbody != null) && (clickedbody.EL_TBL != null))
                {
                    foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == true))
                        da.IsSelected = false;
                    LstEL.SelectedItems.Clear();
                    foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true))
                        da.IsSelected = false;

                    if (_Clickedonline)
                    {
                        if (sReport.EL_PRITEROHs.Where(r => r.IsSelected == true).Count() == 1)
                        {
                            clickedbody.IsSelected = false;
                        }
                        else
                        {
                            foreach (EL_PRITERO da in sReport.EL_PRITEROHs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                            clickedbody.IsSelected = true;
                        }
                    }
                    else
                    {
                        if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
                        {
                            foreach (EL_PRITERO da in sReport.EL_PRITEROHs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                            foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.EL_TBL.EL_REF_FID == clickedElement.EL_TBL.EL_REF_FID))
                                da.IsSelected = true;
                            if (lstsPDFs.Items.Count > 0)
                            {
                                lstsPDFs.SelectedItem = null;
                                foreach (SPDF da in lstsPDFs.Items)
                                {
                                    if (da.FILE_ID == clickedElement.EL_TBL.EL_REF_FID)
                                    {
                                        lstsPDFs.SelectedItem = da;
                                        break;
                                    }
                                }
                            }
                        }
                        else if ((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift)))
                        {
                            clickedElement.IsSelected = true;
                        }
                        else
                        {
                            foreach (EL_PRITERO da in sReport.EL_PRITEROHs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                            clickedbody.IsSelected = true;
                        }
                    }
                    Show_Elements_Data();
                }
                else if (clickedMeshSupport != null)
                {
                    // Clicking a support first clears any EL_PRITEROH selection.
                    foreach (EL_PRITERO da in sReport.EL_PRITEROHs.Where(r => r.IsSelected == true))
                        da.IsSelected = false;
                    if (_Clickedonline)
                    {
                        // When the clicked support matches SColor and all selected supports share
                        // one node, the click deselects every selected support at the clicked
                        // node.
                        if (sReport.SUPP_3DMs.Where(r => r.IsSelected == true).Select(R=>R.NODE).Distinct().Count() == 1)
                        {
                            foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true && r.NODE == clickedMeshSupport.NODE).ToList())
                                da.IsSelected = false;
                        }
                        else
                        {
                            if ((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift)))
                            {
                                // Shift-click on a support that matches SColor deselects the
                                // clicked node's supports. Without Shift, the supports at all
                                // other nodes are deselected, keeping the clicked node. Each query
                                // is turned into a list before flags change.
                                foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true && (r.NODE == clickedMeshSupport.NODE)).ToList())
                                    da.IsSelected = false;
                            }
                            else
                            {
                                foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true && !(r.NODE == clickedMeshSupport.NODE)).ToList())
                                    da.IsSelected = false;
                            }
                        }
                    }
                    else
                    {
                        // A support that does not match SColor is added to the selection with
                        // Shift. Without Shift, all elements and supports are cleared first so it
                        // becomes the only selection.
                        if (!(Keyboard.IsKeyDown(Key.LeftShift)) && !(Keyboard.IsKeyDown(Key.RightShift)))
                        {
                            foreach (EL_PRITERO da in sReport.EL_3DMs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                            foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == true))
                                da.IsSelected = false;
                        }
                        clickedMeshSupport.IsSelected = true;
                    }
                    // A support click always empties LstEL, since that list holds elements.
                    LstEL.SelectedItems.Clear();
                }
                // Selection is spread to whole nodes. If support A at node 20 is selected and
                // support B also sits at node 20, B becomes selected too. This runs for every mesh
                // hit, including one that matched no list.
                List<int> nodes = new List<int>();
                nodes = sReport.SUPP_3DMs.Where(r => r.IsSelected == true).Select(r => r.NODE).ToList();
                foreach (SUPP_PRITERO da in sReport.SUPP_3DMs.Where(r => r.IsSelected == false && nodes.Contains(r.NODE)).ToList())
                {
                    da.IsSelected = true;
                }
                Show_Loads_Data();
                // The REST_NOTE table is filled only when it is empty, ahead of the annotation
                // refreshes that follow.
                if (sReport.REST_NOTE_TBLs.Count == 0 )
                    sReport.TableFill_REST_NOTE_TBL(false);
                Show_Rigid_Support_Annotations_Data();
                Show_Spring_Support_Annotations_Data();
                Show_Displ_Data();
                Show_Coordinates_Data();
                // cmfrozenbyTime is set to one millisecond in the past, in contrast to the
                // one-second-ahead value set when a click hits nothing.
                cmfrozenbyTime = DateTime.Now.AddMilliseconds(-1);
                }
        }

        #endregion

    }

}
