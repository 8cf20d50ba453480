/*
 * Rebuilds the materials and supports review panels of the report review window. Each panel has
 * rows of filter checkboxes, which are regenerated from the model lists. The current selections
 * are then applied to the review tables, and the 3D elements that match the displayed rows are
 * recolored while all others turn gray. Selections are held in shared lists, such as
 * nPSs_Matl_Selected and lCases_Supp_Selected, where an "All" entry turns that filter off. Every
 * generated checkbox is wired to a click handler for its row. Both methods read the same filter
 * state, so they can be called again at any time to refresh the display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using RalleTro.Extensions;
using RalleTro.Tools;

using Microsoft.WindowsAPICodePack.Dialogs;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReportReview.xaml
    /// </summary>
    public partial class FrmSReportReview : Window
    {
        /// <summary>
        /// The NPS row lists every size, but the line class and schedule rows are narrowed by the
        /// NPS selection only, so picking a size limits the classes and schedules offered. The
        /// material table is filtered by all four criteria. isExcludeRefModel limits recoloring to
        /// elements whose EL_TBL.EL_REF_FID is not -1.
        /// </summary>
        public void UpdateMatlList(bool isExcludeRefModel)
        {
            // Checkboxes are recreated on every call, so their checked state comes from the
            // selection lists and not from the old controls.
            wPanelNPS_Matl.Children.Clear();

            CheckBox chk = new CheckBox();
            chk.Content = @"All";
            if (nPSs_Matl_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkNPS_Matl_Click;
            wPanelNPS_Matl.Children.Add(chk);

            // Where followed by ToList builds new lists, so narrowing eL_3DMs never changes
            // sReport.EL_3DMs itself.
            List<EL_PRITERO> eL_3DMs = sReport.EL_3DMs;

            // With the standard-only box checked, elements whose PSIZE is the string "-1" are
            // dropped from every row and from the table.
            if (chkStandardNPSOnly_Matl.IsChecked == true)
            {
                eL_3DMs = eL_3DMs.Where(r => r.PSIZE != "-1").ToList();
            }

            // Sizes appear from the largest outside diameter down, and Distinct keeps the first
            // occurrence of each NPS.
            foreach (string nps in eL_3DMs.OrderByDescending(r => r.EL_TBL.EL_OD).Select(r => r.NPS).Distinct())
            {
                chk = new CheckBox();
                chk.Content = nps;
                if (nPSs_Matl_Selected.Contains(nps)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkNPS_Matl_Click;
                wPanelNPS_Matl.Children.Add(chk);
            }

            wPanelLineClass.Children.Clear();

            chk = new CheckBox();
            chk.Content = @"All";
            if (lINECLASSs_Matl_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkLineClass_Matl_Click;
            wPanelLineClass.Children.Add(chk);

            // The list is reset here because it was narrowed for the NPS row above.
            eL_3DMs = sReport.EL_3DMs;

            if (chkStandardNPSOnly_Matl.IsChecked == true)
            {
                eL_3DMs = eL_3DMs.Where(r => r.PSIZE != "-1").ToList();
            }

            if (!nPSs_Matl_Selected.Contains("All"))
            {
                eL_3DMs = eL_3DMs.Where(r => nPSs_Matl_Selected.Contains(r.NPS)).ToList();
            }

            // Line classes are sorted as strings in descending order.
            foreach (string lineClass in eL_3DMs.OrderByDescending(r => r.PIPE_PRJ_PIPESPEC).Select(r => r.PIPE_PRJ_PIPESPEC).Distinct())
            {
                chk = new CheckBox();
                chk.Content = lineClass;
                if (lINECLASSs_Matl_Selected.Contains(lineClass)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkLineClass_Matl_Click;
                wPanelLineClass.Children.Add(chk);
            }

            wPanelSch.Children.Clear();

            chk = new CheckBox();
            chk.Content = @"All";
            if (sCHs_Matl_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkSch_Matl_Click;
            wPanelSch.Children.Add(chk);

            eL_3DMs = sReport.EL_3DMs;

            if (chkStandardNPSOnly_Matl.IsChecked == true)
            {
                eL_3DMs = eL_3DMs.Where(r => r.PSIZE != "-1").ToList();
            }

            if (!nPSs_Matl_Selected.Contains("All"))
            {
                eL_3DMs = eL_3DMs.Where(r => nPSs_Matl_Selected.Contains(r.NPS)).ToList();
            }

            // Schedules are narrowed by standard size and NPS, but not by the line class
            // selection.
            foreach (string sch in eL_3DMs.OrderByDescending(r => r.PSCH).Select(r => r.PSCH).Distinct())
            {
                chk = new CheckBox();
                chk.Content = sch;
                if (sCHs_Matl_Selected.Contains(sch)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkSch_Matl_Click;
                wPanelSch.Children.Add(chk);
            }

            // Table rows must pass every active filter: standard size, NPS, schedule and line
            // class.
            List<REVIEW_PIPE_TBL> dataSource = rEVIEW_PIPE_TBLs;

            if (chkStandardNPSOnly_Matl.IsChecked == true)
            {
                dataSource = dataSource.Where(r => r.PIPE_PSIZE != "-1").ToList();
            }

            if (!nPSs_Matl_Selected.Contains("All"))
            {
                dataSource = dataSource.Where(r => nPSs_Matl_Selected.Contains(r.PIPE_NPS)).ToList();
            }

            if (!sCHs_Matl_Selected.Contains("All"))
            {
                dataSource = dataSource.Where(r => sCHs_Matl_Selected.Contains(r.PIPE_PSCH)).ToList();
            }

            if (!lINECLASSs_Matl_Selected.Contains("All"))
            {
                dataSource = dataSource.Where(r => lINECLASSs_Matl_Selected.Contains(r.PIPE_PRJ_PIPESPEC)).ToList();
            }

            // Collects the IDs of the elements that got a row color; every element left out of it
            // is painted gray further down.
            List<int> eLIDs_forColorChanged = new List<int>();

            // j starts at -1 so the first row takes color 0 and wraps back to 0 at RColors.Count.
            // With 5 colors, the sixth row reuses color 0.
            int j = -1;
            
            foreach (REVIEW_PIPE_TBL r1 in dataSource)
            {
                j++;
                if (j == EL_PRITERO.RColors.Count)
                    j = 0;

                r1.RColor = j < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[j] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                
                // An element belongs to a row when OD, thickness, material code, EL_CA, insulation
                // density text, EL_FD, insulation thickness and line class all match. If two rows
                // match one element, the later row's color wins.
                List<EL_PRITERO> eL_PRITERO_forColorChanged = _sReport.EL_3DMs;

                if (isExcludeRefModel)
                {
                    eL_PRITERO_forColorChanged = _sReport.EL_3DMs.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();
                }

                foreach (EL_PRITERO r2 in eL_PRITERO_forColorChanged.Where(r => r.EL_TBL.EL_OD == r1.PIPE_OD && r.EL_TBL.EL_THK == r1.PIPE_PTHK
                                                                        && r.EL_TBL.EL_MATCODE == r1.PIPE_MATCODE
                                                                        && r.EL_TBL.EL_CA == r1.PIPE_CA && r.INSULD_STR == r1.PIPE_INSULD_STR
                                                                        && r.EL_TBL.EL_FD == r1.PIPE_FD && r.EL_TBL.EL_INSULTHK == r1.PIPE_INSULTHK
                                                                        && r.PIPE_PRJ_PIPESPEC == r1.PIPE_PRJ_PIPESPEC))
                {
                    r2.RColor = r1.RColor;
                    r2.V3D.Fill = r1.RColor;
                    // The matched element IDs are appended to the row's PIPE_ELIDs.
                    r1.PIPE_ELIDs.Add(r2.EL_ID);
                    
                    eLIDs_forColorChanged.Add(r2.EL_ID);
                }
            }

            // This uses the full model list, so elements skipped by isExcludeRefModel, and pipes
            // whose rows were filtered out, turn gray in the 3D view.
            foreach (EL_PRITERO r in sReport.EL_3DMs.Where(r => !eLIDs_forColorChanged.Contains(r.EL_ID)))
            {
                r.RColor = Brushes.Gray;
                r.V3D.Fill = r.RColor;
            }
            
            lstReviewPipeMatl.ItemsSource = dataSource;

            // The insulation density header follows the global length unit: imperial for inch,
            // metric otherwise.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                gvCol_InsulD.Header = "Insul. D [lb/cu.ft]";
            else
                gvCol_InsulD.Header = "Insul. D [kg/cu.m]";
        }

        /// <summary>
        /// Builds an NPS row from the support models and a load case row from the review table. It
        /// then filters the table and applies one of four display modes, each with its own sort,
        /// header arrow and visible load column. Each support node gets one color.
        /// </summary>
        public void UpdateSuppList()
        {
            wPanelNPS_Supp.Children.Clear();

            CheckBox chk = new CheckBox();
            chk.Content = @"All";
            if (nPSs_Supp_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkNPS_Supp_Click;
            wPanelNPS_Supp.Children.Add(chk);

            List<SUPP_PRITERO> sUPP_3DMs = sReport.SUPP_3DMs;

            if (chkStandardNPSOnly_Supp.IsChecked == true)
            {
                sUPP_3DMs = sUPP_3DMs.Where(r => r.PSIZE != "-1").ToList();
            }

            // Sizes are ordered by descending support OD, matching the material panel's
            // largest-first order.
            foreach (string nps in sUPP_3DMs.OrderByDescending(r => r.OD).Select(r => r.NPS).Distinct())
            {
                chk = new CheckBox();
                chk.Content = nps;
                if (nPSs_Supp_Selected.Contains(nps)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkNPS_Supp_Click;
                wPanelNPS_Supp.Children.Add(chk);
            }

            wPanelLCASE_Supp.Children.Clear();

            chk = new CheckBox();
            chk.Content = @"All";
            if (lCases_Supp_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0, 0, 10, 0);
            chk.Click += chkLCASE_Supp_Click;
            wPanelLCASE_Supp.Children.Add(chk);

            // Cases are listed in SUPP_CASE_NUM order with the "(*)" marker removed, so "X(*)" and
            // "X" share one checkbox. The same stripping is applied when filtering at 246.
            foreach (string lcase in rEVIEW_SUPP_TBLs.OrderBy(r => r.SUPP_CASE_NUM).Select(r => r.SUPP_CASE.Replace("(*)", "")).Distinct())
            {
                chk = new CheckBox();
                chk.Content = lcase;
                if (lCases_Supp_Selected.Contains(lcase)) chk.IsChecked = true;
                chk.Margin = new Thickness(0, 0, 10, 0);
                chk.Click += chkLCASE_Supp_Click;
                wPanelLCASE_Supp.Children.Add(chk);
            }

            List<REVIEW_SUPP_TBL> rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs;

            if (chkStandardNPSOnly_Supp.IsChecked == true)
            {
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => r.SUPP_PSIZE != "-1").ToList();
            }

            if (!nPSs_Supp_Selected.Contains("All"))
            {
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => nPSs_Supp_Selected.Contains(r.SUPP_NPS)).ToList();
            }

            // Both branches sort by SUPP_DY descending. That order remains only when no display
            // mode option is checked, since each mode re-sorts below.
            if (lCases_Supp_Selected.Contains("All"))
            {
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.OrderByDescending(r => r.SUPP_DY).ToList();
            }
            else
            {
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => lCases_Supp_Selected.Contains(r.SUPP_CASE.Replace("(*)", ""))).OrderByDescending(r => r.SUPP_DY).ToList();
            }

            GridView grid = lstReviewPipeSupp.View as GridView;

            // Removes any ▼ or ▲ left on a header by an earlier call. The "_" placeholder is
            // assigned first so that the final assignment is a real value change.
            foreach (GridViewColumn col in grid.Columns)
            {
                string colH = col.Header.ToString().Replace("▼", "").Replace("▲", "").Trim();
                col.Header = @"_";
                col.Header = colH;
            }

            // Each mode filters and sorts descending by its own load, puts ▼ on the matching
            // header, and shows only its load column at width 100 while the other three are set to
            // width 0. If no option is checked, the widths stay as they were and no arrow is
            // shown.
            if (optSupport_LiftOff.IsChecked == true)
            {
                // Lift-off keeps cases without the "(*)" marker, support types whose SUPP_TYPE_C2
                // contains "+Y", and rows with FY of zero or more.
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => !r.SUPP_CASE.EndsWith("(*)") && r.SUPP_TYPE_C2.Contains("+Y") && r.SUPP_FY >= 0).OrderByDescending(r => r.SUPP_DY).ToList();

                foreach (GridViewColumn col in grid.Columns)
                {
                    // Headers were stripped above, so an exact text match works here. break stops
                    // after the first matching column.
                    if (col.Header.ToString() == "Dy")
                    {
                        string colH = col.Header?.ToString() + " ▼";
                        col.Header = @"_";
                        col.Header = colH;
                        break;
                    }
                }

                colDY.Width = 100;
                colFY.Width = 0;
                colFL.Width = 0;
                colFA.Width = 0;
            }
            else if (optSupport_MaxY.IsChecked == true)
            {
                // Sorted by the absolute value of FY, so large loads in either direction come
                // first.
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => !r.SUPP_CASE.EndsWith("(*)")).OrderByDescending(r => r.SUPP_FY.Abs()).ToList();

                foreach (GridViewColumn col in grid.Columns)
                {
                    if (col.Header.ToString() == "Vertical Loads")
                    {
                        string colH = col.Header?.ToString() + " ▼";
                        col.Header = @"_";
                        col.Header = colH;
                        break;
                    }
                }

                colDY.Width = 0;
                colFY.Width = 100;
                colFL.Width = 0;
                colFA.Width = 0;
            }
            else if (optSupport_MaxGUI.IsChecked == true)
            {
                // The null check comes before Contains so that rows without a SUPP_TYPE are
                // skipped instead of throwing.
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => r.SUPP_TYPE != null && !r.SUPP_CASE.EndsWith("(*)") && r.SUPP_TYPE.Contains("GUI")).OrderByDescending(r => r.SUPP_FL).ToList();

                foreach (GridViewColumn col in grid.Columns)
                {
                    if (col.Header.ToString() == "Guide Loads")
                    {
                        string colH = col.Header?.ToString() + " ▼";
                        col.Header = @"_";
                        col.Header = colH;
                        break;
                    }
                }

                colDY.Width = 0;
                colFY.Width = 0;
                colFL.Width = 100;
                colFA.Width = 0;
            }
            else if (optSupport_MaxLIM.IsChecked == true)
            {
                // Unlike the other three modes, this one keeps cases carrying the "(*)" marker.
                rEVIEW_SUPP_TBLs_forDisplay = rEVIEW_SUPP_TBLs_forDisplay.Where(r => r.SUPP_TYPE != null && r.SUPP_TYPE.Contains("LIM")).OrderByDescending(r => r.SUPP_FA).ToList();

                foreach (GridViewColumn col in grid.Columns)
                {
                    if (col.Header.ToString() == "Anchor Loads")
                    {
                        string colH = col.Header?.ToString() + " ▼";
                        col.Header = @"_";
                        col.Header = colH;
                        break;
                    }
                }

                colDY.Width = 0;
                colFY.Width = 0;
                colFL.Width = 0;
                colFA.Width = 100;
            }

            // A node takes the next palette color the first time it appears in the sorted list,
            // and later rows for the same node reuse that color. There is no wrap here: with 5
            // colors, the sixth and seventh distinct nodes both get the last color.
            Dictionary<int, Brush> sUPPNodes_RColors = new Dictionary<int, System.Windows.Media.Brush>();

            List<int> sUPPNodes_forColorChanged = new List<int>();

            int j = -1;
            foreach (REVIEW_SUPP_TBL r1 in rEVIEW_SUPP_TBLs_forDisplay)
            {
                if (!sUPPNodes_RColors.TryGetValue(r1.SUPP_NODE, out Brush bs))
                {
                    j++;
                    bs = j < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[j] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                    sUPPNodes_RColors.Add(r1.SUPP_NODE, bs);
                }

                r1.RColor = bs;

                // Every 3D support at the row's node, and every mesh in its V3Ds, takes the row
                // color. A node may be added to the list more than once, which is harmless because
                // the list is only used in the Contains test below.
                foreach (SUPP_PRITERO r2 in sReport.SUPP_3DMs.Where(r => r.NODE == r1.SUPP_NODE))
                {
                    r2.RColor = r1.RColor;

                    foreach (MeshSupport3D o in r2.V3Ds)
                    {
                        o.Fill = r1.RColor;
                    }

                    sUPPNodes_forColorChanged.Add(r2.NODE);
                }
            }

            // Supports whose node matches no displayed row are painted gray, mirroring the
            // material panel.
            foreach (SUPP_PRITERO s in sReport.SUPP_3DMs.Where(r => !sUPPNodes_forColorChanged.Contains(r.NODE)))
            {
                s.RColor = Brushes.Gray;

                foreach (MeshSupport3D o in s.V3Ds)
                {
                    o.Fill = s.RColor;
                }
            }

            lstReviewPipeSupp.ItemsSource = rEVIEW_SUPP_TBLs_forDisplay;

            // The zoom-to-selection command is disabled after each rebuild of the support list.
            cmdZoomSelected_Supp.IsEnabled = false;
        }
    }
}
