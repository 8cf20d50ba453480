/*
 * Sets which segment-management menu commands are enabled from the segments of the selected
 * elements. Splits a selected element at a distance proposed from the nearest restraint behind it,
 * then refreshes supports, lists, nodes and the 3D view in a fixed order. Rebuilds the steel
 * member models from StrSteels. All three work on the shared sGen_3D model, and the split handler
 * also writes its spacing and add-support settings back to frmSGen.Config_SGen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Steel;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class FrmSGenPlot : Window
    {
        #region Segments Management (9/26/2025) - VentDrain Testing

        /// <summary>
        /// Runs each time the submenu opens, so command states always match the current selection.
        /// It only acts in segment selection mode; in any other mode every command keeps its
        /// earlier state except the vent/drain command, which stays disabled.
        /// </summary>
        private void cmforMainViewPort_SegmentManagement_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            cmforMainViewPort_ManageVentDrain.IsEnabled = false;

            if (SelectionMode == SelectionModes.Segment)
            {
                // These LINQ queries are deferred, so each Count() below re-runs the filter over
                // the current tables.
                var selected = sGen_3D.EL_3Ds.Where(r => r.IsSelected);

                var EL_IDs = selected.Select(x => x.SEGM_ID).Distinct();

                var segms = sGen_3D.REF_SEGM_TBLs.Where(r => EL_IDs.Contains(r.SEGM_ID));

                if (segms.Count() > 0)
                {
                    bool isSmartCut = sGen_3D.config_SGen.CHKCUTOFF.ToBool();
                    bool isSizeCut = sGen_3D.config_SGen.CHKCUTOFF2.ToBool();
                    string psizeCut = sGen_3D.config_SGen.CMBCUTOFFSIZE.PSize();

                    // count is the number of segments that pass the smart-cut and size-cut
                    // settings; actives is the number still marked available, meaning not removed.
                    int count = segms.Where(r => r.IsAvailablePerCriteria(isSmartCut, isSizeCut, psizeCut)).Count();
                    int actives = segms.Where(r => r.SEGM_REF_AVAIL).Count();
                    // Remove and CancelRemoval only depend on the active/removed mix when every
                    // segment passes the cut criteria, or when none does. A partial pass disables
                    // both commands.
                    if (segms.Count() == count)
                    {
                        if (segms.Count() == actives)
                        {
                            // all are active
                            cmforMainViewPort_Remove.IsEnabled = true;
                            cmforMainViewPort_CancelRemoval.IsEnabled = false;
                        }
                        else if (actives == 0)
                        {
                            // all are removed
                            cmforMainViewPort_Remove.IsEnabled = false;
                            cmforMainViewPort_CancelRemoval.IsEnabled = true;
                        }
                        else
                        {
                            // both are possible : either of active or removed
                            cmforMainViewPort_Remove.IsEnabled = true;
                            cmforMainViewPort_CancelRemoval.IsEnabled = true;
                        }
                    }
                    else if (count == 0)
                    {
                        // all are not accesible due to cut/smart cut (those are active segms)
                        if (segms.Count() == actives)
                        {
                            // If no segment passes the cut criteria, removed segments cannot be
                            // restored. So CancelRemoval is enabled only when at least one segment
                            // is active and at least one is removed.
                            cmforMainViewPort_Remove.IsEnabled = true;
                            cmforMainViewPort_CancelRemoval.IsEnabled = false;
                        }
                        else if (actives == 0)
                        {
                            cmforMainViewPort_Remove.IsEnabled = false;
                            cmforMainViewPort_CancelRemoval.IsEnabled = false;
                        }
                        else
                        {
                            cmforMainViewPort_Remove.IsEnabled = true;
                            cmforMainViewPort_CancelRemoval.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // others any cases
                        cmforMainViewPort_CancelRemoval.IsEnabled = false;
                        cmforMainViewPort_Remove.IsEnabled = false;
                    }
                }
                else
                {
                    // no segm
                    cmforMainViewPort_CancelRemoval.IsEnabled = false;
                    cmforMainViewPort_Remove.IsEnabled = false;
                }


                // The vent/drain command is enabled only when every segment has the same header
                // type: 2 offers conversion to regular, 1 offers conversion to vent/drain. A mix
                // of types leaves it disabled from the first line.
                if (segms.Count() == segms.Where(r => r.SEGM_HEADERTYPE == 2).Count())
                {
                    // all Vent/Drain Header
                    cmforMainViewPort_ManageVentDrain.IsEnabled = true;
                    cmforMainViewPort_ManageVentDrain.Header = "Convert to Regular Segment(s)";
                }
                else if (segms.Count() == segms.Where(r => r.SEGM_HEADERTYPE == 1).Count())
                {
                    // all main header
                    cmforMainViewPort_ManageVentDrain.IsEnabled = true;
                    cmforMainViewPort_ManageVentDrain.Header = "Convert to Vent/Drain Segment(s)";
                }
            }
        }

        #endregion

        /// <summary>
        /// Splits the selected element and can add a support. The dialog proposes a starting distance
        /// derived from the nearest restraint that lies behind the element's start along the same run.
        /// </summary>
        private void cmforMainViewPort_BreakElement_Click(object sender, RoutedEventArgs e)
        {
            double NewMinimumLength = 0;

            double otherLengths = frmSGen.Config_SGen.OTHERLENGTHS.ToDouble();
            bool isAddRest = frmSGen.Config_SGen.ISADDREST.ToBool();
            // First() needs at least one selected element. With several selected, only the first
            // one found is split.
            var elSel = sGen_3D.EL_3Ds.First(x => x.IsSelected).EL_TBL;

            var nodeFrom_elSel = sGen_3D.CII_COOR_TBLs.First(r => r.COOR_NODE == elSel.EL_FROM);
            // Candidates are earlier elements of the same segment, by EL_REF_SORT, whose direction
            // vector has a dot product above 0.99 with the selected element's direction, so they
            // run along the same line.
            var els_elSel = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == elSel.EL_REF_SEGNO && r.EL_REF_SORT < elSel.EL_REF_SORT
            && Vector3D.DotProduct(new Vector3D(elSel.EL_REF_VX, elSel.EL_REF_VY, elSel.EL_REF_VZ), new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ)) > 0.99);

            // BugFixed 3/28/2021
            var rNodes = els_elSel.Select(r => r.EL_FROM).Union(els_elSel.Select(r => r.EL_TO))
                .Join(sGen_3D.CII_REST_TBLs.Select(r => r.REST_NODE).Distinct(), r1 => r1, r2 => r2, (r1, r2) => new { r1 = r1, r2 = r2 })
                .Join(sGen_3D.CII_COOR_TBLs, a => a.r1, r3 => r3.COOR_NODE, (a, r3) => new { r1 = a, r2 = r3 })
                .Where(a => Vector3D.DotProduct(new Vector3D(nodeFrom_elSel.COOR_X - a.r2.COOR_X, nodeFrom_elSel.COOR_Y - a.r2.COOR_Y, nodeFrom_elSel.COOR_Z - a.r2.COOR_Z),
                    new Vector3D(elSel.EL_REF_VX, elSel.EL_REF_VY, elSel.EL_REF_VZ)) <= otherLengths)
                .OrderBy(a => MyFunctions.Dis(nodeFrom_elSel.COOR_X, nodeFrom_elSel.COOR_Y, nodeFrom_elSel.COOR_Z, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z))
                .Select(r => r.r2).FirstOrDefault();

            // rNodes is the restraint node on those candidates that lies closest to the selected
            // element's start node. Only nodes whose projected distance behind the start is at
            // most otherLengths are kept; it is null if there is none.
            if (rNodes != null)
            {
                // disRestNode is the distance from the restraint to the start node, measured along
                // the element direction. The first cut is placed so that it lands otherLengths
                // from that restraint.
                var disRestNode = Vector3D.DotProduct(new Vector3D(nodeFrom_elSel.COOR_X - rNodes.COOR_X, nodeFrom_elSel.COOR_Y - rNodes.COOR_Y, nodeFrom_elSel.COOR_Z - rNodes.COOR_Z),
                                    new Vector3D(elSel.EL_REF_VX, elSel.EL_REF_VY, elSel.EL_REF_VZ));

                // Example in metres: with otherLengths 6 and a restraint 2.35 behind the start,
                // the proposal is 6 - 2.35 = 3.65, rounded to 3.7. Other length units round to a
                // whole number. A projected distance of exactly otherLengths falls back to half
                // the spacing, 3.
                if (disRestNode < otherLengths)
                    NewMinimumLength = (otherLengths - disRestNode).Round(EL_PRITERO.UNIT_L == Unit_Ls.m ? 1 : 0);
                else
                    NewMinimumLength = 0.5 * otherLengths;
            }
            else
            {
                NewMinimumLength = 0.5 * otherLengths;
            }



            // The computed distance is only a proposal shown in the dialog; cancelling the dialog
            // leaves the model and the configuration untouched.
            FrmBreakElement frmBreakElement = new FrmBreakElement(NewMinimumLength, otherLengths, isAddRest);
            if (frmBreakElement.ShowDialog() == true)
            {
                // The distance typed in the dialog is the one split at; the spacing and the
                // add-support choice are saved back to the configuration.
                NewMinimumLength = frmBreakElement.FirstDistance;
                otherLengths = frmBreakElement.OtherLengths;
                isAddRest = frmBreakElement.IsAddRest;
                frmSGen.Config_SGen.OTHERLENGTHS = otherLengths.ToString();
                frmSGen.Config_SGen.ISADDREST = isAddRest.ToString();

                // A first distance longer than the element cannot be split, so only a warning is
                // shown and nothing changes.
                if (NewMinimumLength > elSel.EL_LEN)
                {
                    MessageBox.Show(string.Format("The current element length ({0}) is shorter than your input for the disance ({1})\r\nTry smaller length.", elSel.EL_LEN, NewMinimumLength), "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    var trr = new List<CII_EL_TBL>();
                    // trr is filled with the elements produced by the split. An empty list means
                    // no split happened, and the refresh steps are skipped.
                    sGen_3D.TableUpdate_to_Split_ElementnAddSupport(elSel, NewMinimumLength, otherLengths, isAddRest, trr);

                    if (trr.Count() == 0)
                    {
                        System.Windows.MessageBox.Show("Selected elemennt has not been splited.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(string.Format("Selected element has been splited to ({0}) elements.", trr.Count()), "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        string SUPP_UNIT = "";

                        // The support coordinate unit comes from the IDF or PCF setting, chosen by
                        // the first three characters of SOURCE_VER.
                        if (sGen_3D.SOURCE_VER.Left(3) == "IDF")
                            SUPP_UNIT = frmSGen.Config_SGen.UNITS_IDF_CO_ORDS;
                        else
                            SUPP_UNIT = frmSGen.Config_SGen.UNITS_PCF_CO_ORDS;

                        // The splitting may have added restraints, so the support mapping and the
                        // support grid are rebuilt before the elements are redrawn.
                        sGen_3D.Apply_Support_Mapping_Table(SUPP_UNIT);

                        bool flg = false;
                        Grid_SGen.DisplayOption_SUPPORT(frmSGen.grdSupp, ref flg, ref frmSGen.txtSuppUnit);

                        // ResetSupport runs after the redraw so that the support data covers the
                        // new total set of elements.
                        Show_Elements_SGen3D(frmSGen.SGenRunMode, true, true);

                        // reset again to reflect total elements.
                        sGen_3D.ResetSupport(this);

                        frmSGen.Lists_Update();

                        UpdateElbowElementsPerNewDirection();

                        // The reference display is hidden and shown again only when it is switched
                        // on, so it is redrawn against the split geometry.
                        if (chkShowReference.IsEnabled)
                        {
                            if (chkShowReference.IsChecked == true)
                            {
                                Hide_Refernece();
                                UnHide_Refernece();
                            }
                        }

                        string ERROR = "";
                        // Nodes are renumbered before Show_Nodes so that the labels show the new
                        // numbers. ERROR is filled by the call but is not checked here.
                        sGen_3D.Segments_NewNodeNumbers(ref ERROR);

                        Show_Nodes(chkViewNode.IsChecked.Value);

                        // select again
                        var trr_IDs = trr.Select(r => r.EL_ID);

                        // The split results are matched to their new 3D elements by EL_ID and
                        // reselected, so the user can go on working with them.
                        foreach (var v in EL_3Ds.Where(r => trr_IDs.Contains(r.EL_ID)))
                        {
                            v.IsSelected = true;
                        }
                    }
                }
            }


        }
        #region Show_Outline_COLUMM
        public void Show_Columns()
        {
            // The old member models are removed from both viewports before the list is cleared, so
            // no visual is left orphaned. New models are added to SortViewPort only.
            foreach (var c in SteelMember3Ds)
            {
                MainViewPort.Children.Remove(c.V3D);
                SortViewPort.Children.Remove(c.V3D);
                MainViewPort.Children.Remove(c.T_V3D);
                SortViewPort.Children.Remove(c.T_V3D);
            }
            SteelMember3Ds.Clear();

            // The clearing runs before this check, so a null model still leaves the viewports
            // empty of steel.
            if (sGen_3D == null)
                return;

            // Each member gets two node numbers in sequence, so member k uses 2k-1 and 2k; for
            // example, the second member has nodes 3 and 4.
            int no = 0;
            var names = new List<string>();
            foreach (var v in StrSteels)
            {
                no++;
                var node1 = new SteelNode() { No = no, CoordPoint = new Point3D(v.X1, v.Y1, v.Z1) };
                no++;
                var node2 = new SteelNode() { No = no, CoordPoint = new Point3D(v.X2, v.Y2, v.Z2) };

                var type = v.IsColumn ? BeamTypes.Column : BeamTypes.TBD;

                var m = new SteelMember3D(sGen_3D.NorthDir, v.ID, v.Name, v.Size, node1, node2, type, v.BetaDeg, false, false, true);
                SteelMember3Ds.Add(m);
                SortViewPort.Children.Add(m.V3D);
                // The text label T_V3D is added only for the first member with a given name, so
                // repeated names are labelled once.
                if (!names.Contains(v.Name))
                {
                    SortViewPort.Children.Add(m.T_V3D);
                    names.Add(v.Name);
                }
            }
        }

        #endregion
    }
}
