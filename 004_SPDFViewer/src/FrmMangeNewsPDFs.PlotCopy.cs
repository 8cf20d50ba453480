/*
 * Rebuilds the 3D overlays of the viewer from the selected stressed and new reports. ShowPlot
 * resets both viewports, rebuilds the pipe element models, adds them to SortViewPort, and then
 * redraws supports, the smart view and coordinate labels. The dimension and displacement methods
 * first take their earlier visuals out of MainViewPort and SortViewPort, then add new ones to
 * SortViewPort only. State is shared through dIM_3Ds, dISPL_3Ds, cOOR_3Ds and viewOptions, and the
 * coordinate flag is kept in step across a context menu item, a menu item, a check box and a
 * command.
 */
using RalleTro;
using RalleTro.DataCls;
using RalleTro.Extensions;
using RalleTro.Helixtoolkit.Wpf;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Taskbar;
using SPDFViewer.ControlViewer;
using SPDFViewer.Templates;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Rebuilds the dimension lines from each changed bend in the non-CYVIFEN stressed reports
        /// to the nearest interest node before it and after it along the element list. With no
        /// stressed report selected, it returns and leaves the current dimensions in place.
        /// </summary>
        private void Show_Changed_Dims_forSystemView()
        {
            if (SelsPDFs_STRESSED.Count() == 0) return;

            // Only dimensions that own mesh visuals are taken off the screen here; their text
            // labels go with them.
            foreach (DIM_3D dIM in dIM_3Ds.Where(r => r.V3Ds.Count != 0))
            {
                foreach (MeshElement3D V3D in dIM.V3Ds)
                {
                    MainViewPort.Children.Remove(V3D);
                    SortViewPort.Children.Remove(V3D);
                }
                foreach (TextVisual3D_JS T_V3D in dIM.T_V3Ds)
                {
                    MainViewPort.Children.Remove(T_V3D);
                    SortViewPort.Children.Remove(T_V3D);
                }
            }

            // Entries that still have meshes stay in the list, so the node-pair lookups below find
            // them and reuse them instead of building them again, and the final loop puts them
            // back on screen.
            dIM_3Ds.RemoveAll(r => r.V3Ds.Count == 0);
            foreach (var ss in SelsPDFs_STRESSED.Where(ss => ss.IsCYVIFEN == false && ss.sReport != null))
            {
                int nODE1 = 0;
                int nODE2 = 0;
                SReport sReport = ss.sReport;

                {
                    // The changed element indexes also join the interest nodes below, where they
                    // are compared with node numbers.
                    List<int> changeElmmentIndexies = GetChangedElements(ss);

                    List<int> changedBends = SPDF.GetChangedBends(sReport.COOR_UNIT_L, changeElmmentIndexies, sReport.CII_COOR_TBLs
                                , sReport.CII_EL_TBLs, ss);
                    // Bends without a coordinate row are filtered out by this list, because the
                    // coordinate lookup for the bend uses First and needs a match.
                    List<int> allNodesAffected = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();


                    List<int> interestNodes = new List<int>();
                    interestNodes.AddRange(changeElmmentIndexies);
                    interestNodes.AddRange(sReport.RestNodes);
                    interestNodes.AddRange(sReport.JunctionNodes);
                    interestNodes.AddRange(sReport.EndNodes);
                    // A scan stops at the first node in this deduplicated set: changed elements
                    // plus rest, junction and end nodes.
                    interestNodes = interestNodes.Distinct().ToList();


                    foreach (var changedBend in changedBends.Where(r => allNodesAffected.Contains(r)))
                    {
                        int jj;

                        // The straight element that starts one node before the bend anchors both
                        // scans; First needs such an element to exist.
                        var cEL = sReport.CII_EL_TBLs.Where(r => r.EL_From == changedBend - 1
                        && r.IsBend == false).First();


                        // The outside diameter is scaled by the same EL_PRITERO.GPS factor that
                        // the coordinates get, so the dimension width matches the model.
                        double wEL_ODmm = cEL.EL_OD * EL_PRITERO.GPS;
                        var mElmmentIndex = cEL.EL_ID;

                        var coEL = sReport.CII_COOR_TBLs.Where(x =>
                           x.COOR_NODE == changedBend).Select(x =>
                           new { X1 = x.COOR_E, Y1 = x.COOR_N, Z1 = x.COOR_U, changedNode = x.COOR_NODE }).First();

                        // The backward scan starts at the anchor's EL_ID and steps down to the
                        // smallest EL_From, taking each value as a from-node. For example, with
                        // EL_ID 30 and interest nodes 20 and 25, it checks 30, 29, and so on, and
                        // stops at 25.
                        for (jj = mElmmentIndex; jj >= sReport.CII_EL_TBLs.Min(r => r.EL_From); jj--)
                        {

                            // Joining on EL_From keeps only straight elements whose start node has
                            // coordinates, and that row gives the far end of the dimension.
                            var mElmmentn = sReport.CII_EL_TBLs.Where(r => r.EL_From == jj
                             && r.IsBend == false).
                             Join(sReport.CII_COOR_TBLs, r1 => r1.EL_From, r2 => r2.COOR_NODE,
                                (r1, r2) => new
                                {
                                    EL_FROM = r1.EL_From,
                                    X2 = r2.COOR_E,
                                    Y2 = r2.COOR_N,
                                    Z2 = r2.COOR_U,
                                }).FirstOrDefault();


                            // Null means no straight element starts at this node or its node has
                            // no coordinates, so the scan moves on to the next node.
                            if (mElmmentn != null)
                            {
                                if (interestNodes.Contains(mElmmentn.EL_FROM))
                                {
                                    nODE1 = changedBend; nODE2 = mElmmentn.EL_FROM;
                                    // The bend and the found node form the key of a dimension; a
                                    // pair that already exists is not built a second time.
                                    var dIM31 = dIM_3Ds.Where(r => r.nODE1 == nODE1 && r.nODE2 == nODE2).FirstOrDefault();
                                    if (dIM31 == null)
                                    {
                                        var p1 = new Point3D(coEL.X1 * EL_PRITERO.GPS, coEL.Y1 * EL_PRITERO.GPS, coEL.Z1 * EL_PRITERO.GPS);
                                        var p2 = new Point3D(mElmmentn.X2 * EL_PRITERO.GPS, mElmmentn.Y2 * EL_PRITERO.GPS, mElmmentn.Z2 * EL_PRITERO.GPS);
                                        string fillColorHex = "";
                                        // The dimension runs from the bend point to the interest
                                        // node and is drawn with the scaled pipe diameter as its
                                        // width.
                                        DIM_3D dIM_3D = new DIM_3D(nODE1, nODE2, p1, p2, wEL_ODmm, 1, true, false, sReport, out fillColorHex);
                                        dIM_3Ds.Add(dIM_3D);
                                    }
                                    // Stopping at the first hit gives at most one backward
                                    // dimension per bend, to the nearest interest node.
                                    break;
                                }
                            }
                        }
                        // The forward scan mirrors the backward one. It starts one past the
                        // anchor's EL_ID, rises to the largest EL_To and matches on element end
                        // nodes instead of start nodes.
                        for (int ii = mElmmentIndex + 1; ii <= sReport.CII_EL_TBLs.Max(r => r.EL_To); ii++)
                        {
                            var mElmmentn = sReport.CII_EL_TBLs.Where(r => r.EL_To == ii
                             && r.IsBend == false
                             ).
                            Join(sReport.CII_COOR_TBLs, r1 => r1.EL_To, r2 => r2.COOR_NODE,
                                    (r1, r2) => new
                                    {
                                        EL_TO = r1.EL_To,
                                        X2 = r2.COOR_E,
                                        Y2 = r2.COOR_N,
                                        Z2 = r2.COOR_U,
                                    }).FirstOrDefault();

                            if (mElmmentn != null)
                            {
                                if (interestNodes.Contains(mElmmentn.EL_TO))
                                {
                                    {
                                        nODE1 = changedBend; nODE2 = mElmmentn.EL_TO;

                                        var dIM31 = dIM_3Ds.Where(r => r.nODE1 == nODE1 && r.nODE2 == nODE2).FirstOrDefault();
                                        if (dIM31 == null)
                                        {
                                            var p1 = new Point3D(coEL.X1 * EL_PRITERO.GPS, coEL.Y1 * EL_PRITERO.GPS, coEL.Z1 * EL_PRITERO.GPS);
                                            var p2 = new Point3D(mElmmentn.X2 * EL_PRITERO.GPS, mElmmentn.Y2 * EL_PRITERO.GPS, mElmmentn.Z2 * EL_PRITERO.GPS);
                                            string fillColorHex = "";
                                            DIM_3D dIM_3D = new DIM_3D(nODE1, nODE2, p1, p2, wEL_ODmm, 1, true, false, sReport, out fillColorHex);
                                            dIM_3Ds.Add(dIM_3D);
                                        }

                                        // As in the backward scan, only the nearest interest node
                                        // after the bend gets a dimension.
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
            }


            // Both kept and newly built dimensions are added to SortViewPort; none are put into
            // MainViewPort.
            foreach (var dIM in dIM_3Ds.Where(r => r.V3Ds.Count != 0))
            {
                foreach (MeshElement3D V3D in dIM.V3Ds)
                {
                    SortViewPort.Children.Add(V3D);
                }
                foreach (TextVisual3D_JS T_V3D in dIM.T_V3Ds)
                {
                    SortViewPort.Children.Add(T_V3D);
                }
            }
        }

        /// <summary>
        /// Draws displacement markers at bend reference nodes and load nodes of each selected
        /// stressed report, but only for values at or above their display limits.
        /// </summary>
        private void Show_Displ_Plot_forSystemView()
        {
            // With nothing selected, the earlier displacement markers stay on screen.
            if (SelsPDFs_STRESSED.Count() == 0) return;

            // Unlike dimensions, no displacement is reused: every old marker leaves both viewports
            // and the list is emptied before the rebuild.
            foreach (var dISPL in dISPL_3Ds)
            {
                foreach (MeshElement3D V3D in dISPL.V3Ds)
                {
                    MainViewPort.Children.Remove(V3D);
                    SortViewPort.Children.Remove(V3D);
                }
                foreach (TextVisual3D_JS T_V3D in dISPL.T_V3Ds)
                {
                    MainViewPort.Children.Remove(T_V3D);
                    SortViewPort.Children.Remove(T_V3D);
                }
            }
            dISPL_3Ds.Clear();

            foreach (var sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var nodesCoor = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();

                // The unit text becomes "mm" or "in". Any other text matches neither, so rounding
                // falls back to one decimal and the fixed thresholds in the else branch never
                // pass.
                string units_Disp = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");

                // Only displacement rows at these nodes, and with coordinates, get a marker.
                List<int> nodes_Interest = new List<int>();
                var bendNodes = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
                nodes_Interest.AddRange(bendNodes);
                nodes_Interest.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());

                foreach (var dISPL in sReport.DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE)).Where(r => nodesCoor.Contains(r.NODE)))
                {
                    var nODE = dISPL.NODE;

                    // Skewed nodes that are not flat-turn elbows are tested on axial and lateral
                    // maxima against the DISPLACEMENTS_TBL limits; every other node uses DX and DZ
                    // with fixed thresholds.
                    if (dISPL.IsSkewed && !dISPL.IsFlatTurnElbow)
                    {
                        double dx_max = 0;
                        double dz_max = 0;
                        double dy_liftoff = 0;

                        if (dISPL.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                        {
                            // Rounding goes to whole millimetres or to one decimal inch, so an
                            // axial 57.4 mm becomes 57.
                            dx_max = Math.Round(dISPL.DA_MAX, units_Disp == "mm" ? 0 : 1);
                        }
                        if (dISPL.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                        {
                            dz_max = Math.Round(dISPL.DL_MAX, units_Disp == "mm" ? 0 : 1);
                        }
                        if (dISPL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dy_liftoff = Math.Round(dISPL.DY_LIFTOFF, units_Disp == "mm" ? 0 : 1);
                        }

                        // Here a lift-off alone draws nothing; at least the axial or the lateral
                        // value has to pass its limit.
                        if (dx_max != 0 || dz_max != 0)
                        {
                            // The rounded axial and lateral values only decide whether to draw.
                            // The out parameters replace them with values worked out from DX_MAX,
                            // DZ_MAX and the node's COOR_VH.
                            DISPLACEMENTS_TBL.UpdateDADLwithSign(dISPL.COOR_TBL.COOR_VH
                                                            , dISPL.DX_MAX, dISPL.DZ_MAX
                                                            , out dx_max, out dz_max);

                            // The true argument marks the skewed case, and the bend flag tells
                            // whether the node is a bend reference node.
                            var dISPL_3D = new DISPL_3D(nODE, bendNodes.Contains(nODE)
                                , sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs
                                , true, dx_max, dz_max, dy_liftoff, 1, sReport
                                , currentNodeOnly: false);
                            dISPL_3Ds.Add(dISPL_3D);

                            foreach (MeshElement3D V3D in dISPL_3D.V3Ds)
                            {
                                SortViewPort.Children.Add(V3D);
                            }
                            foreach (TextVisual3D_JS T_V3D in dISPL_3D.T_V3Ds)
                            {
                                SortViewPort.Children.Add(T_V3D);
                            }
                        }
                    }
                    else
                    {
                        double dx_max = 0;
                        double dz_max = 0;
                        double dy_liftoff = 0;
                        // && binds tighter than ||, so this reads as (mm and |DX| >= 50) or (in
                        // and |DX| >= 2). A DX of -63.6 mm keeps its sign and is rounded to -64.
                        if (units_Disp == "mm" && dISPL.DX_MAX.Abs() >= 50 || units_Disp == "in" && dISPL.DX_MAX.Abs() >= 2)
                        {
                            dx_max = Math.Round(dISPL.DX_MAX, units_Disp == "mm" ? 0 : 1);
                        }
                        if (units_Disp == "mm" && dISPL.DZ_MAX.Abs() >= 50 || units_Disp == "in" && dISPL.DZ_MAX.Abs() >= 2)
                        {
                            dz_max = Math.Round(dISPL.DZ_MAX, units_Disp == "mm" ? 0 : 1);
                        }
                        if (dISPL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            dy_liftoff = Math.Round(dISPL.DY_LIFTOFF, units_Disp == "mm" ? 0 : 1);
                        }
                        // Unlike the skewed case, a lift-off above its limit is enough on its own
                        // to draw a marker.
                        if (dx_max != 0 || dz_max != 0 || dy_liftoff != 0)
                        {
                            var dISPL_3D = new DISPL_3D(nODE, bendNodes.Contains(nODE)
                                                           , sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs
                                                           , false, dx_max, dz_max, dy_liftoff, 1, sReport
                                                           , currentNodeOnly: false);
                            dISPL_3Ds.Add(dISPL_3D);

                            foreach (MeshElement3D V3D in dISPL_3D.V3Ds)
                            {
                                SortViewPort.Children.Add(V3D);
                            }
                            foreach (TextVisual3D_JS T_V3D in dISPL_3D.T_V3Ds)
                            {
                                SortViewPort.Children.Add(T_V3D);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole 3D model from the current selection of stressed and new PDFs.
        /// </summary>
        public void ShowPlot()
        {
            PlotTools.ViewPortReset(MainViewPort, SortViewPort);

            // The lists are cleared before the empty-selection check, so clearing the selection
            // leaves them empty together with the reset viewports.
            EL_3DMs.Clear();
            SUPP_3DMs.Clear();

            EL_3DMs_forSGenM.Clear();
            SUPP_3DMs_forSGenM.Clear();

            if (SelsPDFs_STRESSED.Count() == 0 && SelsPDFs_NEW.Count() == 0) return;


            foreach (var spdf in SelsPDFs_STRESSED)
            {
                if (spdf.sReport != null)
                {
                    // Each stressed report fills its own EL_3DMs, which are gathered here and
                    // added to the viewport further down.
                    PlotTools.Create_Elements3D_sReport(null, spdf, spdf.IsLatest);
                    EL_3DMs.AddRange(spdf.sReport.EL_3DMs);
                }
            }

            // A new PDF with its own design ISO is drawn as it is, and its line visuals go
            // straight into SortViewPort.
            foreach (var spdf in SelsPDFs_NEW.Where(r => r.IsWithDesignISO && r.IsISOSourceforMultiple == false))
            {
                PlotTools.Create_Elements3D_sGenM(spdf, spdf.IsLatest, spdf.IsStressed, 1);
                EL_3DMs_forSGenM.AddRange(spdf.sGenM.EL_3DMs);

                foreach (var eLM in spdf.sGenM.EL_3DMs)
                {
                    SortViewPort.Children.Add(eLM.L3D);
                }
            }
            // PDFs that share a multi-source ISO are grouped by ISOSource and only the first in
            // each group is drawn. Three PDFs with the same source therefore produce one model.
            foreach (var spdf in SelsPDFs_NEW.Where(r => r.IsWithDesignISO
            && r.IsISOSourceforMultiple == true
            && r.sGenM != null)
            .GroupBy(gr => gr.ISOSource).Select(gr => gr.First()))
            {
                PlotTools.Create_Elements3D_sGenM(spdf, spdf.IsLatest, spdf.IsStressed, 1);
                EL_3DMs_forSGenM.AddRange(spdf.sGenM.EL_3DMs);

                foreach (var eLM in spdf.sGenM.EL_3DMs)
                {
                    SortViewPort.Children.Add(eLM.L3D);
                }
            }



            // Stressed element models take the current transparency and are added after the
            // new-PDF lines.
            foreach (var lM in EL_3DMs)
            {
                lM.Transparency = ViewOptions.Transparency;
                SortViewPort.Children.Add(lM.V3D);
            }
            // Supports, the smart view and coordinate labels are redrawn on the fresh viewports. A
            // null sender makes the two handlers reapply their current options.
            Show_Supports();
            SmartViewOption_Click(null, null);

            // With a null sender no branch in the handler matches, so the coordinate flag stays as
            // it is; only the controls are synced and the labels redrawn.
            ChkViewCoord_Click(null, null);
        }

        /// <summary>
        /// Each source sets the coordinate flag from its own checked state, while the
        /// ShowCoordinates command flips it.
        /// </summary>
        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            if (sender == cmforMainViewPort_ViewCoordinates) viewOptions.IsShowCoordinates = cmforMainViewPort_ViewCoordinates.IsChecked;
            else if (sender == mnuViewOption_ViewCoordinates) viewOptions.IsShowCoordinates = mnuViewOption_ViewCoordinates.IsChecked;
            else if (sender == chkViewCoord) viewOptions.IsShowCoordinates = chkViewCoord.IsChecked.Value;
            else if (sender == MyCommands.ShowCoordinates) viewOptions.IsShowCoordinates = !viewOptions.IsShowCoordinates;

            // All three controls are set from the flag, so they agree whichever one fired.
            cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
            chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;

            // All coordinate labels leave both viewports before they are redrawn, so turning the
            // option off leaves none on screen.
            foreach (var cOOR_3D in cOOR_3Ds)
            {
                MainViewPort.Children.Remove(cOOR_3D.T_V3D);
                SortViewPort.Children.Remove(cOOR_3D.T_V3D);
            }

            if (viewOptions.IsShowCoordinates == true)
            {
                Show_CoordinatesforSystemView();
            }
        }
    }
}
