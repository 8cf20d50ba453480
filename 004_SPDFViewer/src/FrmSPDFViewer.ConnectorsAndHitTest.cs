/*
 * Resolves left-clicks in the 3D viewport to model objects and updates their selection, and places
 * element and connector visuals into the viewports. GetHitResult turns a mouse point into a
 * MeshElement3D. The click handler then matches that mesh by reference against the sReport element
 * and support collections, cONN_3DMs and EL_PRITEROHs, and flips IsSelected flags. It then
 * refreshes the support, element, dimension, load, displacement and coordinate panels from the
 * resulting selection. Connector visuals live in cONN_3DMs, which Show_Connectors_sReport empties
 * and refills, so a click matches against whatever connectors that list holds at the time. A click
 * that hits no mesh falls back to hit-testing text labels through TEXT_RELO_TBL.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SPDFViewer;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using MWind = System.Windows;
using System.Windows.Interop;
using RalleTro;
using System.Windows.Documents;
using RalleTro.S_GenM;
using Line = OxyPlot.Series.LineSeries;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;
using System.Net.Mime;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Adds the L3D visual of each EL_PRITERO in the sGenM model to the given viewport, and
        /// does nothing for a null SPDF. Each Add sits in its own try, so a visual that cannot be
        /// added does not stop the rest of the loop. In WPF, one case that throws is a visual that
        /// already has a parent.
        /// </summary>
        public void TobeDeleted_Show_Elements_sGenM(HelixViewport3D viewPort, SPDF _sPDF)
        {
            if (_sPDF == null) return;
            foreach (EL_PRITERO r1 in _sPDF.sGenM.EL_3DMs)
            {
                try
                {
                    viewPort.Children.Add(r1.L3D);
                }
                catch
                {
                    string x = "Here";
                }
            }
        }

        /// <summary>
        /// Returns the visual from VisualTreeHelper.HitTest only when it is a MeshElement3D. A
        /// miss, or a hit on any other visual type, gives null, and the caller then treats the
        /// click as empty space.
        /// </summary>
        private MeshElement3D GetHitResult(Point location)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this.MainViewPort, location);
            if (result != null)
            {
                if (result.VisualHit is MeshElement3D)
                {
                    MeshElement3D v3d = (MeshElement3D)result.VisualHit;
                    return v3d;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the connector visuals for the current sPDF. The previous visuals are taken out
        /// of both viewports and the list is emptied before the builder runs, so visuals from the
        /// earlier run do not stay on screen.
        /// </summary>
        public async void Show_Connectors_sReport()
        {
            // Remove Last Connectors
            foreach (CONN_PRITERO r1 in cONN_3DMs)
            {
                // Removal is tried on both viewports because the visual may sit in either one, and
                // removing a visual that a viewport does not hold leaves that viewport unchanged.
                var visual3d = r1.V3D;
                MainViewPort.Children.Remove(visual3d); 
                SortViewPort.Children.Remove(visual3d);
            }
            cONN_3DMs.Clear();

            // Awaited so the display loop below works on the rebuilt list. Because the method is
            // async void, the caller continues before this completes.
            await Creat_Connectors_for_Current_sPDFAsync();

            // Show Connectors 
            foreach (CONN_PRITERO cONN_3M in cONN_3DMs)
            {
                var visual3d = cONN_3M.V3D;
                try
                {
                    // If the visual already sits in SortViewPort, it is detached from both
                    // viewports first, so the Add below does not attach it a second time.
                    if (SortViewPort.Children.Contains(visual3d))
                    {
                        SortViewPort.Children.Remove(visual3d); 
                        MainViewPort.Children.Remove(visual3d);
                    }
                    SortViewPort.Children.Add(visual3d);
                }
                catch
                {

                }
            }

            // Highlight Mid-Nodes
            foreach (var item in cONN_3DMs.Where(r => r.IsSelected))
            {
                item.IsSelected = false;
            }

            // All connector flags are cleared first. A connector is then selected only when its
            // NODE is listed in sPDF_Pre.NODES_Continued, so when sPDF_Pre is null every connector
            // stays unselected.
            if (sPDF_Pre != null)
            {
                foreach (var item in cONN_3DMs.Where(r => sPDF_Pre.NODES_Continued.Contains(r.NODE)))
                {
                    item.IsSelected = true;
                }
            }
        }


        /// <summary>
        /// Left-click in the 3D view. The hit mesh is looked up in order: elements, supports,
        /// connectors, then the EL_PRITEROHs set. The first match wins. Clicking a connector jumps to
        /// its linked report in the list. Otherwise the selection is updated, the data panels are
        /// refreshed and the merged plot view is kept in step.
        /// </summary>
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to MainViewPort because that is the visual
            // GetHitResult hit-tests against.
            Point currentMousePosition_mouse = e.GetPosition(this.MainViewPort);
            var ok = GetHitResult(currentMousePosition_mouse);

            // item_IsVisible becomes true when the hit mesh's current Fill matches the object's
            // SColor. Each selection branch below chooses between its two paths on this flag.
            bool item_IsVisible = false;
            EL_PRITERO sEL_PRITERO = null;
            EL_PRITERO sEL_3DMH = null;
            SUPP_PRITERO sSUPP_PRITERO = null;
            CONN_PRITERO sCONN_PRITERO = null;
            int SEGM_ID = 0;
            int GROUP = 0;
            int FILE_ID = -1;
            string LINE_NO = "";

            if (ok != null)
            {

                foreach (EL_PRITERO r in sReport.EL_3DMs)
                {
                    if (r.V3D == ok)
                    {
                        sEL_PRITERO = r;

                        SEGM_ID = sEL_PRITERO.SEGM_ID;
                        FILE_ID = sEL_PRITERO.FILE_ID;
                        LINE_NO = sEL_PRITERO.LINE_NO;

                        // The colours are compared through Right(6) of their string forms rather
                        // than by reference, so two different brush objects can still count as a
                        // match here.
                        if (r.V3D.Fill.ToString().Right(6) == sEL_PRITERO.SColor.ToString().Right(6))
                        {
                            item_IsVisible = true;
                        }

                        break;
                    }
                }

                // Supports are searched only when no element matched. One support record can own
                // several meshes in V3Ds, and a hit on any of them picks that record. The break
                // leaves only the inner loop, so the remaining supports are still scanned.
                if (sEL_PRITERO == null)
                    foreach (SUPP_PRITERO r in sReport.SUPP_3DMs)
                    {
                        foreach (MeshElement3D r1 in r.V3Ds.ToList())
                        {
                            if (r1 == ok)
                            {
                                sSUPP_PRITERO = r;

                                SEGM_ID = r.SEGM_ID;

                                FILE_ID = r.FILE_ID;
                                LINE_NO = r.LINE_NO;

                                // Supports compare the brush reference with the static
                                // SUPP_PRITERO.SColor rather than the colour text, so only that exact
                                // brush instance counts as a match.
                                if (r1.Fill == SUPP_PRITERO.SColor)
                                {
                                    item_IsVisible = true;
                                }

                                break;
                            }
                        }
                    }

                // Connectors are checked only after elements and supports. A connector match sets
                // no SEGM_ID, FILE_ID or LINE_NO, because a connector click only navigates the
                // file list.
                if (sEL_PRITERO == null && sSUPP_PRITERO == null)
                    foreach (CONN_PRITERO r in cONN_3DMs)
                    {
                        if (r.V3D == ok)
                        {
                            sCONN_PRITERO = r;
                            break;
                        }
                    }

                // EL_PRITEROHs are the last resort and use the same Right(6) colour test as
                // elements.
                if (sEL_PRITERO == null && sSUPP_PRITERO == null && sCONN_PRITERO == null)
                    foreach (EL_PRITERO r in sReport.EL_PRITEROHs)
                    {
                        if (r.V3D == ok)
                        {
                            sEL_3DMH = r;

                            SEGM_ID = sEL_3DMH.SEGM_ID;
                            FILE_ID = sEL_3DMH.FILE_ID;
                            LINE_NO = sEL_3DMH.LINE_NO;

                            if (r.V3D.Fill.ToString().Right(6) == sEL_3DMH.SColor.ToString().Right(6))
                            {
                                item_IsVisible = true;
                            }

                            break;
                        }
                    }



                // Element branch. Clicking an element that is already selected deselects it when
                // it is the only selection or when Shift is held. Otherwise it becomes the single
                // selection within EL_3DMs. Clicking an element that is not selected adds it when
                // Shift is held. Without Shift it replaces the selection across elements, EL_PRITEROHs
                // and supports.
                if (sEL_PRITERO != null)
                {
                    // Only elements with a table and a positive EL_ID change the selection. Any
                    // other matched element leaves the flags as they are, but the panels below are
                    // still refreshed.
                    if (sEL_PRITERO.EL_TBL != null && sEL_PRITERO.EL_ID > 0)
                    {

                        if (item_IsVisible)
                        {
                            // The count covers EL_3DMs only, so selected supports or EL_PRITEROHs
                            // do not affect it. Example: with elements A and B selected, clicking
                            // A while its fill matches clears both and reselects A without Shift,
                            // and clears only A with Shift.
                            if (sReport.EL_3DMs.Where(r => r.IsSelected).Count() == 1)
                                sEL_PRITERO.IsSelected = false;
                            else
                            {
                                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                    sEL_PRITERO.IsSelected = false;
                                else
                                {
                                    foreach (var item in sReport.EL_3DMs.Where(r => r.IsSelected))
                                    {
                                        item.IsSelected = false;
                                    }

                                    sEL_PRITERO.IsSelected = true;
                                }
                            }

                        }
                        else
                        {
                            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                            {
                                foreach (var item in sReport.EL_3DMs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }

                                foreach (var item in sReport.EL_PRITEROHs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }

                                foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }
                            }
                            sEL_PRITERO.IsSelected = true;
                        }
                    }
                }
                else if (sEL_3DMH != null)
                {
                    // Mirrors the element branch, with EL_PRITEROHs as the collection that is
                    // counted and cleared when the fill matches.
                    if (sEL_3DMH.EL_TBL != null && sEL_3DMH.EL_ID > 0)
                    {
                        if (item_IsVisible)
                        {
                            if (sReport.EL_PRITEROHs.Where(r => r.IsSelected).Count() == 1)
                                sEL_3DMH.IsSelected = false;
                            else
                            {
                                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                    sEL_3DMH.IsSelected = false;
                                else
                                {
                                    foreach (var item in sReport.EL_PRITEROHs.Where(r => r.IsSelected))
                                    {
                                        item.IsSelected = false;
                                    }

                                    sEL_3DMH.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                            {
                                foreach (var item in sReport.EL_PRITEROHs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }
                                foreach (var item in sReport.EL_3DMs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }

                                foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected))
                                {
                                    item.IsSelected = false;
                                }
                            }

                            sEL_3DMH.IsSelected = true;
                        }
                    }
                }
                else if (sSUPP_PRITERO != null)
                {
                    if (item_IsVisible)
                    {
                        // Selected supports are counted by distinct NODE, so several records on
                        // one node count once. Example: two selected records on node 10 give a
                        // count of 1, and clicking either one clears every selected record on node
                        // 10.
                        if (sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).Distinct().Count() == 1)
                        {
                            foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected && r.NODE == sSUPP_PRITERO.NODE).ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        else
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected && r.NODE == sSUPP_PRITERO.NODE).ToList())
                                {
                                    item.IsSelected = false;
                                }
                            }
                            else
                            {
                                // Without Shift, every record on the clicked node is cleared,
                                // whether or not it was selected. Supports on other nodes keep
                                // their selection.
                                foreach (var item in sReport.SUPP_3DMs.Where(r => r.NODE == sSUPP_PRITERO.NODE))
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                        {
                            foreach (var item in sReport.EL_3DMs.Where(r => r.IsSelected))
                            {
                                item.IsSelected = false;
                            }
                            foreach (var item in sReport.EL_PRITEROHs.Where(r => r.IsSelected))
                            {
                                item.IsSelected = false;
                            }

                            foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected))
                            {
                                item.IsSelected = false;
                            }
                        }
                        // Only the clicked record is set here. Other records on the same NODE are
                        // picked up by the node expansion after the branches.
                        sSUPP_PRITERO.IsSelected = true;
                    }

                }
                else if (sCONN_PRITERO != null)
                {
                    {
                        // The connector refers to another sPDF through CONN_FILE_ID. When no sPDF
                        // carries that id, the click does nothing at all.
                        SPDF rightPDF = sPDFs.FirstOrDefault(r => r.FILE_ID == sCONN_PRITERO.CONN_FILE_ID);
                        if (rightPDF == null) return;

                        // When the target is not in the list, the list source is rebuilt from the
                        // FILE_IDs of the current items plus the target, ordered by Name_sPDF.
                        // Example: a list showing files 3 and 7 with target 9 becomes files 3, 7
                        // and 9, sorted by name.
                        if (!lstsPDFs.Items.Contains(rightPDF))
                        {
                            List<int> file_ids = new List<int>();
                            foreach (SPDF r in lstsPDFs.Items)
                            {
                                file_ids.Add(r.FILE_ID);
                            }
                            file_ids.Add(rightPDF.FILE_ID);
                            this.lstsPDFs.ItemsSource = sPDFs.Where(r => file_ids.Contains(r.FILE_ID)).OrderBy(r => r.Name_sPDF);

                            // The header shows visible items over a total. The total counts all
                            // sPDFs when IsIncludeOldnNew is set, and otherwise only those that
                            // are both IsLatest and IsStressed.
                            if (IsIncludeOldnNew)
                            {
                                this.lblgrpsPDFsHeader.Text = "sPDFs (" + this.lstsPDFs.Items.Count.ToString() + " / ";
                                this.lblgrpsPDFsHeader.Text += sPDFs.Count().ToString() + ")";
                            }
                            else
                            {
                                this.lblgrpsPDFsHeader.Text = "Latest sPDFs (" + this.lstsPDFs.Items.Count.ToString() + " / ";
                                this.lblgrpsPDFsHeader.Text += sPDFs.Where(r => r.IsLatest == true && r.IsStressed == true).Count().ToString() + ")";
                            }
                        }
                        // Selecting and scrolling to the target finishes a connector click. The
                        // return skips the node expansion, the panel refresh and the merged-view
                        // sync below.
                        this.lstsPDFs.SelectedItem = rightPDF;
                        this.lstsPDFs.ScrollIntoView(rightPDF);
                        return;
                    }
                }

                // Expands the support selection to whole nodes: any unselected record on a node
                // that has at least one selected record becomes selected. Example: with records a
                // and b on node 5 and only a selected, b is selected too.
                List<int> NODEs = new List<int>();
                NODEs = sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).ToList();
                foreach (var item in sReport.SUPP_3DMs.Where(r => r.IsSelected == false && NODEs.Contains(r.NODE)).ToList())
                {
                    item.IsSelected = true;
                }

                // Both tables start empty and are passed by ref, so Show_Elements_Data can replace
                // them before Show_Dim reads them.
                var eLTBL = new CII_EL_TBL();
                var cII_EL_TBL3d = new CII_EL_TBL();

                // The support panel appears only when exactly one support record is selected.
                // Because the step above selects whole nodes, a selected node holding two records
                // shows the element panel instead.
                if (this.sReport != null && this.sReport.SUPP_3DMs.Where(r => r.IsSelected).Count() == 1)
                {
                    this.grpSupportData.Visibility = MWind.Visibility.Visible;
                    this.grpElementData.Visibility = MWind.Visibility.Collapsed;

                    Show_Support_Note(this.sReport.SUPP_3DMs.Where(r => r.IsSelected).First());
                }
                else
                {
                    this.grpSupportData.Visibility = MWind.Visibility.Collapsed;
                    this.grpElementData.Visibility = MWind.Visibility.Visible;

                }

                Show_Elements_Data(ref eLTBL, ref cII_EL_TBL3d);
                Show_Dim(eLTBL, cII_EL_TBL3d);
                Show_Loads_Data();
                Show_Displacements_Data();
                Show_Coordinates_Data();

                // Keeps the merged plot window in step with this view. Its selection is cleared
                // first, and its entries that match this view's selection are then selected.
                // Elements match on FILE_ID, EL_FROM and EL_TO together, and supports on FILE_ID
                // and NODE. This works even though the two windows hold separate objects.
                if (frmMergedPlotView != null && frmMergedPlotView.IsVisible)
                {
                    foreach (EL_PRITERO r in frmMergedPlotView.EL_3DMs.Where(r => r.IsSelected))
                    {
                        r.IsSelected = false;
                    }
                    // The join runs only when the loop below enumerates it, which is after the
                    // clearing loop. Entries selected by the join are therefore not cleared again.
                    IEnumerable<EL_PRITERO> commonElements = (from r1 in sReport.EL_3DMs.Where(r => r.IsSelected)
                                                          join r2 in frmMergedPlotView.EL_3DMs
                                                              on new { r1.FILE_ID,  r1.EL_FROM, r1.EL_TO}
                                                              equals new {r2.FILE_ID,  r2.EL_FROM, r2.EL_TO}
                                                          select r2);

                    foreach (EL_PRITERO el in commonElements)
                    {
                        el.IsSelected = true;
                    }

                    foreach (SUPP_PRITERO r in frmMergedPlotView.SUPP_3DMs.Where(r => r.IsSelected))
                    {
                        r.IsSelected = false;
                    }
                    IEnumerable<SUPP_PRITERO> commonSUPPs = (from r1 in sReport.SUPP_3DMs.Where(r => r.IsSelected)
                                                         join r2 in frmMergedPlotView.SUPP_3DMs
                                                             on new { r1.FILE_ID, r1.NODE }
                                                             equals new { r2.FILE_ID, r2.NODE }
                                                         select r2);
                    foreach (SUPP_PRITERO supp in commonSUPPs)
                    {
                        supp.IsSelected = true;
                    }
                }
            }
            else
            {
                // No mesh was hit here. The previous text selection is dropped and the text labels
                // are hit-tested instead. sEL_PRITERO and sSUPP_PRITERO are still null in this
                // branch, so the label test always runs.
                bool item_IsVisible2 = false;
                TEXT_RELO_TBL.SelectedText = null;
                if (sEL_PRITERO == null && sSUPP_PRITERO == null)
                {
                    var currentMousePosition_mouse2 = e.GetPosition(this.MainViewPort);
                    TextVisual3D_JS temp1 = null;
                    // Searches the passed label collections for a label at the mouse point and
                    // hands any label it finds back through temp1. A null temp1 means no label was
                    // found.
                    TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, currentMousePosition_mouse2,
                                                                    nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds,
                                                                    dIM_3Ds, null, dISPL_3Ds,
                                                                    out temp1);
                    // A found label becomes the single SelectedText and is flagged as selected.
                    if (temp1 != null)
                    {
                        item_IsVisible2 = true;
                        TEXT_RELO_TBL.SelectedText = temp1;
                        TEXT_RELO_TBL.SelectedText.IsSelected = true;
                    }
                }

                if (item_IsVisible2) return;
                // Reached only when neither a mesh nor a label was hit. cmfrozenbyTime is set 1000
                // ms after the current time, so a click at time t stores t plus one second.
                cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
            }

        }
    }
}
