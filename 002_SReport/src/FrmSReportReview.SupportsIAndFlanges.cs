/*
 * Refreshes the window's two review lists, pipe supports and flanges, and recolours the 3D model
 * to match them. Each method filters its table from the current option-button or checkbox
 * selections and gives each group of remaining rows a palette brush from EL_PRITERO.RColors. It
 * copies that brush to the matching 3D objects, paints every unmatched object gray and rebinds the
 * list view. Supports are grouped by a signature built from all rows at a node, and flanges by
 * node alone. UpdateFlgList also rebuilds its filter checkboxes from the flange table, restoring
 * checks from the stored selection sets before it filters with those sets.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReportReview.xaml
    /// </summary>
    public partial class FrmSReportReview : Window
    {
        /// <summary>
        /// Filters the support rows by whichever option button is checked, and keeps every row when
        /// none of the three is checked. c2ISO_StdGap is the reference gap for the gap filter.
        /// isC2ISO_IgnoreZeroAndLessGap narrows that filter to gaps above the reference instead of
        /// any gap that differs from it.
        /// </summary>
        public void UpdateSuppIList(double c2ISO_StdGap, bool isC2ISO_IgnoreZeroAndLessGap)
        {
            // Every filter branch keeps this node order, so the list always shows supports sorted
            // by SUPPI_NODE.
            List<REVIEW_SUPPI_TBL> rEVIEW_SUPPIs_Sorted = rEVIEW_SUPPI_TBLs.OrderBy(r => r.SUPPI_NODE).ToList();
            // Filter
            if (optSupportI_SPad.IsChecked.GetValueOrDefault())
            {
                // Both bounds are exclusive, so a mu of 0 or of exactly 0.20 is dropped.
                rEVIEW_SUPPIs_Sorted = rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_MU > 0 && r.SUPPI_MU < 0.20).OrderBy(r => r.SUPPI_NODE).ToList();
            }
            else if (optSupportI_NSGap.IsChecked.GetValueOrDefault())
            {
                if (isC2ISO_IgnoreZeroAndLessGap)
                {
                    // With a standard gap of 1.5, gaps 0 and 1.0 are dropped here and 3.0 is kept,
                    // while the branch below keeps 0, 1.0 and 3.0 and drops only 1.5.
                    rEVIEW_SUPPIs_Sorted = rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_GAP > c2ISO_StdGap).OrderBy(r => r.SUPPI_NODE).ToList();
                }
                else
                {
                    rEVIEW_SUPPIs_Sorted = rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_GAP != c2ISO_StdGap).OrderBy(r => r.SUPPI_NODE).ToList();
                }
            }
            else if (optSupportI_MissingMu.IsChecked.GetValueOrDefault())
            {
                // Keeps only rows whose mu is exactly zero and whose SUPPI_TYPE is 3 or 14.
                rEVIEW_SUPPIs_Sorted = rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_MU == 0 && (r.SUPPI_TYPE == 14 || r.SUPPI_TYPE == 3)).OrderBy(r => r.SUPPI_NODE).ToList();
            }
            // Color
            Dictionary<int, string> sUPPNODE_TYPES = new Dictionary<int, string>();
            Dictionary<string, Brush> TYPES_RColors = new Dictionary<string, Brush>();
            foreach (int sUPPI_NODE in rEVIEW_SUPPIs_Sorted.Select(r => r.SUPPI_NODE).Distinct())
            {
                string typs = string.Join(",", rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_NODE == sUPPI_NODE).OrderBy(r => r.SUPPI_TYPE_C2).Select(r => r.SUPPI_TYPE_C2));
                typs += "@" + string.Join(",", rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_NODE == sUPPI_NODE).OrderBy(r => r.SUPPI_TYPE_C2).Select(r => r.SUPPI_MU));
                typs += "@" + string.Join(",", rEVIEW_SUPPIs_Sorted.Where(r => r.SUPPI_NODE == sUPPI_NODE).OrderBy(r => r.SUPPI_TYPE_C2).Select(r => r.SUPPI_GAP));
                sUPPNODE_TYPES.Add(sUPPI_NODE, typs);
            }
            var nodeIndex = -1;
            // Each distinct signature takes the next palette slot, in the order of its text with
            // "+" replaced by "Plus_". Types2 is derived from Types1, so Distinct still yields one
            // entry per signature, and TYPES_RColors.Add never meets a duplicate key.
            foreach (var r in sUPPNODE_TYPES.Select(r => new { Types1 = r.Value, Types2 = r.Value.Replace("+", "Plus_") }).Distinct().OrderBy(r => r.Types2))
            {
                nodeIndex++;
                // The palette is indexed by group; once groups outnumber SUPP_PRITERO.RColors, every
                // extra group reuses the last colour. An empty palette throws here.
                Brush color = nodeIndex < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[nodeIndex] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                TYPES_RColors.Add(r.Types1, color);
            }
            List<int> sUPPNodes_forColorChanged = new List<int>();
            foreach (REVIEW_SUPPI_TBL r in rEVIEW_SUPPIs_Sorted)
            {
                nodeIndex++;
                // Maps the row's node to its signature and then through TYPES_RColors to the
                // group's brush. Both dictionaries were filled from this same filtered list, so a
                // match exists for every remaining row.
                Brush rCol = sUPPNODE_TYPES.Where(r1 => r1.Key == r.SUPPI_NODE).Join(TYPES_RColors, r1 => r1.Value, r2 => r2.Key, (r1, r2) => r2.Value).FirstOrDefault();
                if (rCol != null)
                {
                    r.RColor = rCol;
                    // Every 3D support at this node takes the brush, both as RColor and as the
                    // Fill of each of its V3Ds. The node is recorded so the gray pass below skips
                    // it. Several rows at one node repeat this step with the same brush.
                    foreach (var s3d in sReport.SUPP_3DMs.Where(r1 => r1.NODE == r.SUPPI_NODE))
                    {
                        s3d.RColor = r.RColor;
                        foreach (var mSupp in s3d.V3Ds)
                        {
                            mSupp.Fill = r.RColor;
                        }
                        sUPPNodes_forColorChanged.Add(s3d.NODE);
                    }
                }
            }
            // Supports whose node was filtered out of the list turn gray, so only the listed
            // supports stand out in colour.
            foreach (var s3d in sReport.SUPP_3DMs.Where(r => !sUPPNodes_forColorChanged.Contains(r.NODE)))
            {
                s3d.RColor = System.Windows.Media.Brushes.Gray;
                foreach (var mSupp in s3d.V3Ds)
                {
                    mSupp.Fill = s3d.RColor;
                }
            }
            // Set DataSource
            lstReviewPipeSuppI.ItemsSource = rEVIEW_SUPPIs_Sorted;
            // The list has just been rebound, so the zoom-to-selected-support command is switched
            // off here.
            cmdZoomSelected_Supp.IsEnabled = false;
        }
        /// <summary>
        /// Rebuilds the NPS, pressure-rating and load-case filter panels, filters the flanges with
        /// the stored selections, colours them per node and rebinds the flange list. Each panel
        /// starts with an "All" box, and a selection set that contains "All" turns that filter off.
        /// </summary>
        public void UpdateFlgList()
        {
            #region NPS
            wPanelNPS_Flg.Children.Clear();
            CheckBox chk = new CheckBox();
            chk.Content = "All";
            if (nPSs_Flg_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkNPS_Flg_Click;
            wPanelNPS_Flg.Children.Add(chk);
            // NPS boxes run from the largest FLG_PSIZE, converted with ToInt32, downward. Distinct
            // keeps the first occurrence of each FLG_NPS, so that order survives.
            foreach (var r in rEVIEW_FLANGE_TBLs.OrderByDescending(r => r.FLG_PSIZE.ToInt32()).Select(r => r.FLG_NPS).Distinct())
            {
                chk = new CheckBox();
                chk.Content = r;
                if (nPSs_Flg_Selected.Contains(r)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkNPS_Flg_Click;
                wPanelNPS_Flg.Children.Add(chk);
            }
            #endregion
            #region P-Rating
            wPanelPRating_Flg.Children.Clear();
            chk = new CheckBox();
            chk.Content = "All";
            if (pRatings_Flg_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkPRating_Flg_Click;
            wPanelPRating_Flg.Children.Add(chk);
            List<int> fLG_RATEs = new List<int>();
            // The rating boxes depend on the NPS selection: they offer only ratings found on
            // flanges of the checked sizes, unless All is checked.
            if (nPSs_Flg_Selected.Contains("All"))
            {
                fLG_RATEs = rEVIEW_FLANGE_TBLs.OrderBy(r => r.FLG_RATI).Select(r => r.FLG_RATI).Distinct().ToList();
            }
            else
            {
                fLG_RATEs = rEVIEW_FLANGE_TBLs.Where(r => nPSs_Flg_Selected.Contains(r.FLG_NPS)).OrderBy(r => r.FLG_RATI).Select(r => r.FLG_RATI).Distinct().ToList();
            }
            // Ratings are shown highest first. The selection sets hold strings, so each int rating
            // is compared through ToString.
            foreach (var r in fLG_RATEs.OrderByDescending(r => r))
            {
                chk = new CheckBox();
                chk.Content = r;
                if (pRatings_Flg_Selected.Contains(r.ToString())) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkPRating_Flg_Click;
                wPanelPRating_Flg.Children.Add(chk);
            }
            #endregion
            #region Case
            wPanelLCASE_Flg.Children.Clear();
            chk = new CheckBox();
            chk.Content = "All";
            if (lCases_Flg_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkLCASE_Flg_Click;
            wPanelLCASE_Flg.Children.Add(chk);
            // Load cases appear in table order, with one box per distinct FLG_CASE.
            foreach (var r in rEVIEW_FLANGE_TBLs.Select(r => r.FLG_CASE).Distinct())
            {
                chk = new CheckBox();
                chk.Content = r;
                if (lCases_Flg_Selected.Contains(r)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkLCASE_Flg_Click;
                wPanelLCASE_Flg.Children.Add(chk);
            }
            #endregion
            // Filter
            List<REVIEW_FLANGE_TBL> rEVIEW_FLANGEs_Sorted = new List<REVIEW_FLANGE_TBL>();
            // Filtering works on a copy, so rEVIEW_FLANGE_TBLs itself is never changed. The three
            // filters apply in turn, so a flange must pass every filter not set to All; NPS {"6"}
            // with rating {"300"} keeps only rows that match both.
            rEVIEW_FLANGEs_Sorted.AddRange(rEVIEW_FLANGE_TBLs);
            if (!nPSs_Flg_Selected.Contains("All"))
            {
                rEVIEW_FLANGEs_Sorted = rEVIEW_FLANGEs_Sorted.Where(r => nPSs_Flg_Selected.Contains(r.FLG_NPS)).ToList();
            }
            if (!pRatings_Flg_Selected.Contains("All"))
            {
                rEVIEW_FLANGEs_Sorted = rEVIEW_FLANGEs_Sorted.Where(r => pRatings_Flg_Selected.Contains(r.FLG_RATI.ToString())).ToList();
            }
            if (!lCases_Flg_Selected.Contains("All"))
            {
                rEVIEW_FLANGEs_Sorted = rEVIEW_FLANGEs_Sorted.Where(r => lCases_Flg_Selected.Contains(r.FLG_CASE)).ToList();
            }
            // Color
            Dictionary<int, Brush> TYPES_RColors = new Dictionary<int, Brush>();
            List<int> eLIDs_forColorChanged = new List<int>();
            int nodeIndex = -1;
            // Sorting by FLG_BEND descending fixes the colour order. The first node met takes
            // palette slot 0, the next new node takes slot 1, and later rows of a known node reuse
            // its brush.
            foreach (REVIEW_FLANGE_TBL r in rEVIEW_FLANGEs_Sorted.OrderByDescending(r => r.FLG_BEND))
            {
                #region Color Selection
                if (!TYPES_RColors.TryGetValue(r.FLG_NODE, out Brush rCol))
                {
                    nodeIndex++;
                    // The palette index grows per new node; past the end of EL_PRITERO.RColors, the
                    // last colour repeats.
                    rCol = nodeIndex < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[nodeIndex] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                    TYPES_RColors.Add(r.FLG_NODE, rCol);
                }
                #endregion
                r.RColor = rCol;
                // Flange elements in the model that touch the node at either end take the row's
                // brush. An element matched by two listed nodes keeps the brush of the node
                // processed last.
                var els3D = sReport.EL_3DMs.Where(r1 => r1.IsFlange && (r1.EL_TBL.EL_FROM == r.FLG_NODE || r1.EL_TBL.EL_TO == r.FLG_NODE));
                if (els3D.Count() > 0)
                {
                    foreach (var el3d in els3D)
                    {
                        el3d.RColor = r.RColor;
                        el3d.V3D.Fill = el3d.RColor;
                        eLIDs_forColorChanged.Add(el3d.EL_ID);
                    }
                }
                else
                {
                    // If Flange Node(2nd Edition report to 2nd Pipe) not in Model, then look upon it by Restraint Node.
                    var restraintCNode = sReport.CII_REST_TBLs.Where(r1 => r1.REST_CNODE == r.FLG_NODE).FirstOrDefault();
                    if (restraintCNode != null)
                    {
                        // Falls back to elements at the restraint's REST_NODE. With no such
                        // restraint, the row keeps its colour in the list but nothing in the model
                        // is coloured.
                        var els3D1 = sReport.EL_3DMs.Where(r1 => r1.IsFlange && (r1.EL_TBL.EL_FROM == restraintCNode.REST_NODE || r1.EL_TBL.EL_TO == restraintCNode.REST_NODE));
                        foreach (var el3d in els3D1)
                        {
                            el3d.RColor = r.RColor;
                            el3d.V3D.Fill = el3d.RColor;
                            eLIDs_forColorChanged.Add(el3d.EL_ID);
                        }
                    }
                }
            }
            // Every element not coloured above, whether a flange or not, is painted gray.
            foreach (var r in sReport.EL_3DMs.Where(r => !eLIDs_forColorChanged.Contains(r.EL_ID)))
            {
                r.RColor = System.Windows.Media.Brushes.Gray;
                r.V3D.Fill = r.RColor;
            }
            // Set DataSource
            lstReviewFlange.ItemsSource = rEVIEW_FLANGEs_Sorted.OrderByDescending(r => r.FLG_BEND);
            cmdZoomSelected_Flg.IsEnabled = false;
        }
    }
}
