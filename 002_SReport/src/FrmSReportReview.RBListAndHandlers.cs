/*
 * Runs the review tabs of the report window, where filter checkboxes, list selections and zoom
 * buttons work on one shared 3D model. Each filter handler edits a per-tab list of selected
 * strings in which "All" excludes every other entry, then rebuilds that tab's list. UpdateRBList
 * also colours the model's elements by row weight. List-selection handlers store their target in
 * shared fields: element IDs and a One by One cursor, or a node number. cmdZoom_Click reads those
 * fields to drive the plot view, and a tab change resets colours and clears them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;

namespace S_Report
{
    public partial class FrmSReportReview : Window
    {
        /// <summary>
        /// Rebuilds the NPS and rating filter panels, filters the rows, paints the matching 3D
        /// elements and rebinds the list. The checkboxes are recreated on every call and take their
        /// checked state from nPSs_RB_Selected and pRatings_RB_Selected. This lets the RB click
        /// handlers call back here without losing what the user picked.
        /// </summary>
        public void UpdateRBList()
        {
            wPanelNPS_RB.Children.Clear();
            CheckBox chk = new CheckBox();
            chk.Content = "All";
            if (nPSs_RB_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0d, 0d, 10d, 0d);
            chk.Click += chkNPS_RB_Click;
            wPanelNPS_RB.Children.Add(chk);

            // Rows are sorted by RB_PSIZE, largest first, before Distinct on RB_NPS.
            // LINQ-to-objects Distinct keeps the first occurrence, so each NPS box appears in
            // descending size order.
            foreach (string nps in rEVIEW_RB_TBLs.OrderByDescending(r => r.RB_PSIZE.ToInt32()).Select(r => r.RB_NPS).Distinct())
            {
                chk = new CheckBox();
                chk.Content = nps;
                if (nPSs_RB_Selected.Contains(nps)) chk.IsChecked = true;
                chk.Margin = new Thickness(0d, 0d, 10d, 0d);
                chk.Click += chkNPS_RB_Click;
                wPanelNPS_RB.Children.Add(chk);
            }

            wPanelPRating_RB.Children.Clear();
            chk = new CheckBox();
            chk.Content = "All";
            if (pRatings_RB_Selected.Contains("All")) chk.IsChecked = true;
            chk.Margin = new Thickness(0d, 0d, 10d, 0d);
            chk.Click += chkPRating_RB_Click;
            wPanelPRating_RB.Children.Add(chk);

            // Rating boxes only offer ratings found among rows of the selected NPS values. If the
            // NPS list is empty because every box was unchecked, only the rating "All" box is
            // built.
            List<int> ratings;
            if (nPSs_RB_Selected.Contains("All"))
            {
                ratings = rEVIEW_RB_TBLs.OrderBy(r => r.RB_RATI).Select(r => r.RB_RATI).Distinct().ToList();
            }
            else
            {
                ratings = rEVIEW_RB_TBLs.Where(r => nPSs_RB_Selected.Contains(r.RB_NPS)).OrderBy(r => r.RB_RATI).Select(r => r.RB_RATI).Distinct().ToList();
            }

            // The list is built ascending but shown descending. Selections are stored as strings,
            // so the int is compared through ToString().
            foreach (int rating in ratings.OrderByDescending(r => r))
            {
                chk = new CheckBox();
                chk.Content = rating;
                if (pRatings_RB_Selected.Contains(rating.ToString())) chk.IsChecked = true;
                chk.Margin = new Thickness(0d, 0d, 10d, 0d);
                chk.Click += chkPRating_RB_Click;
                wPanelPRating_RB.Children.Add(chk);
            }

            // Filtering works on a copy so rEVIEW_RB_TBLs keeps every row for the next rebuild.
            // "All" means no filter on that axis. An empty selection list removes every row.
            List<REVIEW_RB_TBL> filtered = new List<REVIEW_RB_TBL>(rEVIEW_RB_TBLs);
            if (!nPSs_RB_Selected.Contains("All"))
            {
                filtered = filtered.Where(r => nPSs_RB_Selected.Contains(r.RB_NPS)).ToList();
            }
            if (!pRatings_RB_Selected.Contains("All"))
            {
                filtered = filtered.Where(r => pRatings_RB_Selected.Contains(r.RB_RATI.ToString())).ToList();
            }

            // Rows are walked heaviest first, and each takes the next palette brush. Rows beyond
            // the palette share its last brush. With a 3-brush palette and 5 rows, the indices are
            // 0, 1, 2, 2, 2.
            List<int> eLIDs_forColorChanged = new List<int>();
            int colorIndex = -1;
            foreach (REVIEW_RB_TBL row in filtered.OrderByDescending(r => r.RB_WGT))
            {
                colorIndex++;
                Brush brush = colorIndex < EL_PRITERO.RColors.Count ? EL_PRITERO.RColors[colorIndex] : EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
                row.RColor = brush;
                // Elements whose EL_ID is in the row's RB_ELIDs get the row's brush. An element
                // listed in several rows ends with the lighter row's brush, because lighter rows
                // are painted later.
                foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => row.RB_ELIDs.Contains(r.EL_ID)))
                {
                    element.RColor = row.RColor;
                    element.V3D.Fill = element.RColor;
                    eLIDs_forColorChanged.Add(element.EL_ID);
                }
            }

            // Every element not painted above turns gray. This includes the elements of rows
            // removed by the filters.
            foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => !eLIDs_forColorChanged.Contains(r.EL_ID)))
            {
                element.RColor = Brushes.Gray;
                element.V3D.Fill = element.RColor;
            }

            // Bound in the same weight order used for colouring, so list position lines up with
            // palette position.
            lstReviewRB.ItemsSource = filtered.OrderByDescending(r => r.RB_WGT);
            cmdZoomSelected_Flg.IsEnabled = false;
        }

        private void cmdColorChange_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the chosen material row's element IDs into the shared review list and points the
        /// One by One cursor at the first one. Indexing [0] needs the row to hold at least one ID.
        /// A null selection returns and leaves the buttons as they are.
        /// </summary>
        private void lstReviewPipeMatl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            REVIEW_PIPE_TBL selected = (REVIEW_PIPE_TBL)lstReviewPipeMatl.SelectedItem;
            if (selected == null) return;
            cmdZoomGroup_Matl.IsEnabled = true;
            cmdZoomOnebyOne_Matl.IsEnabled = true;
            eL_IDs_forReview.Clear();
            eL_IDs_forReview.AddRange(selected.PIPE_ELIDs);
            eL_ID_forReview = eL_IDs_forReview[0];
        }

        /// <summary>
        /// Collects every element whose RColor is the same Brush object as the selected row's.
        /// Brush does not overload ==, so the match is by reference and only finds elements painted
        /// with that row's brush instance.
        /// </summary>
        private void lstReviewTemperature_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            REVIEW_TEMP_TBL selected = (REVIEW_TEMP_TBL)lstReviewTemperature.SelectedItem;
            if (selected == null)
            {
                cmdZoomGroup_Temp.IsEnabled = false;
                cmdZoomOnebyOne_Temp.IsEnabled = false;
            }
            else
            {
                cmdZoomGroup_Temp.IsEnabled = true;
                cmdZoomOnebyOne_Temp.IsEnabled = true;
                eL_IDs_forReview.Clear();
                foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => r.RColor == selected.RColor))
                {
                    eL_IDs_forReview.Add(element.EL_ID);
                }
                eL_ID_forReview = eL_IDs_forReview[0];
            }
        }

        /// <summary>
        /// Shared by every zoom button. The action depends on the button's text and on the Name of
        /// the selected review tab. The "All" button zooms the whole model with factor 1.1 on any
        /// tab.
        /// </summary>
        private void cmdZoom_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button.Content.ToString() == "All")
            {
                frmSReportPlotView.ZoomAll(1.1);
                return;
            }

            // Displacement and stress tabs always zoom the whole review group, whatever the
            // button's text.
            switch ((tcReview.SelectedItem as TabItem).Name)
            {
                case "tbDISP":
                case "tbSTRESS":
                    frmSReportPlotView.ZoomSelectedELs(eL_IDs_forReview);
                    break;
                case "tbTEMP":
                case "tbPRES":
                case "tbMATL":
                case "tbRB":
                    switch (button.Content.ToString())
                    {
                        case "One by One":
                            // Zooms the cursor element, then moves the cursor one place forward
                            // and wraps at the end. With IDs [10, 20, 30] and cursor 30, it zooms
                            // 30 and the cursor becomes 10. If the cursor is not in the list, for
                            // example after a tab change cleared it, nothing happens.
                            if (eL_IDs_forReview.Contains(eL_ID_forReview))
                            {
                                frmSReportPlotView.ZoomSelectedELs(new List<int>() { eL_ID_forReview });
                                int index = eL_IDs_forReview.IndexOf(eL_ID_forReview);
                                if (index < eL_IDs_forReview.Count - 1)
                                {
                                    eL_ID_forReview = eL_IDs_forReview[index + 1];
                                }
                                else
                                {
                                    eL_ID_forReview = eL_IDs_forReview[0];
                                }
                            }
                            break;
                        case "Group":
                            frmSReportPlotView.ZoomSelectedELs(eL_IDs_forReview);
                            break;
                    }
                    break;
                case "tbSUPP":
                case "tbSUPPI":
                {
                    // 118.11023622047244 equals 3000 / 25.4. The view distance is therefore the
                    // same length whether the model is in mm or in the other length unit.
                    double distance = sReport.COOR_UNIT_L == Unit_Ls.mm ? 3000d : 118.11023622047244;
                    frmSReportPlotView.ZoomSelectedNode(sNODE_forReview, distance);
                    // Clears element and support selections so that only the chosen support is
                    // selected while the data panels are filled.
                    foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => r.IsSelected))
                    {
                        element.IsSelected = false;
                    }
                    frmSReportPlotView.LstEL.SelectedItems.Clear();
                    foreach (SUPP_PRITERO support in sReport.SUPP_3DMs.Where(r => r.IsSelected))
                    {
                        support.IsSelected = false;
                    }
                    // First throws if no support sits at sNODE_forReview. That node is set when a
                    // row of lstReviewPipeSupp is picked.
                    SUPP_PRITERO selectedSupport = sReport.SUPP_3DMs.First(r => r.NODE == sNODE_forReview);
                    selectedSupport.IsSelected = true;
                    // The support is selected only while the three Show_ calls run, then
                    // deselected again.
                    frmSReportPlotView.Show_Loads_Data();
                    frmSReportPlotView.Show_Displ_Data();
                    frmSReportPlotView.Show_Coordinates_Data();
                    selectedSupport.IsSelected = false;
                    break;
                }
                case "tbFLG":
                {
                    // 39.37007874015748 equals 1000 / 25.4, so the view distance matches 1000 mm
                    // in either unit.
                    double distance = sReport.COOR_UNIT_L == Unit_Ls.mm ? 1000d : 39.37007874015748;
                    frmSReportPlotView.ZoomSelectedNode(sNODE_forReview, distance);
                    // Takes the first flange element with either end at the node. With no such
                    // flange, the view still zooms but no data is shown.
                    EL_PRITERO flange = sReport.EL_3DMs.FirstOrDefault(r => r.IsFlange && (r.EL_FROM == sNODE_forReview || r.EL_TO == sNODE_forReview));
                    if (flange != null)
                    {
                        foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => r.IsSelected))
                        {
                            element.IsSelected = false;
                        }
                        frmSReportPlotView.LstEL.SelectedItems.Clear();
                        flange.IsSelected = true;
                        // IsViewDim is saved, turned off for the Show_ calls and then restored, so
                        // the user's setting survives.
                        bool isViewDim = frmSReportPlotView.IsViewDim;
                        frmSReportPlotView.IsViewDim = false;
                        frmSReportPlotView.Show_Elements_Data();
                        frmSReportPlotView.Show_Displ_Data();
                        frmSReportPlotView.Show_Coordinates_Data();
                        frmSReportPlotView.IsViewDim = isViewDim;
                        flange.IsSelected = false;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The radio button's text becomes the temperature case key. The temperature lists and the
        /// reference-model visibility are then rebuilt with the new case.
        /// </summary>
        private void optTemp_Click(object sender, RoutedEventArgs e)
        {
            tEMP_CASE = (sender as RadioButton).Content.ToString();
            UpdateTempList(IsExcludeRefModel);
            UpdateTempListPerLineNo(IsExcludeRefModel);
            UpdateElementVisibilityforRefModel(IsExcludeRefModel);
        }

        /// <summary>
        /// The radio button's text becomes the pressure case key. Both pressure lists are rebuilt
        /// with it.
        /// </summary>
        private void optPres_Click(object sender, RoutedEventArgs e)
        {
            pRES_CASE = (sender as RadioButton).Content.ToString();
            UpdatePresList(IsExcludeRefModel);
            UpdatePresListPerLineNo(IsExcludeRefModel);
        }

        /// <summary>
        /// SelectionChanged bubbles up from lists inside the tabs, so events whose Source is not a
        /// TabControl are ignored. A call with a null sender skips that check and forces a refresh.
        /// Before a report is loaded, sReport is null and nothing is done.
        /// </summary>
        public void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null && !(e.Source is TabControl)) return;
            if (sReport == null) return;

            // Clears each element's review colour and restores its default fill, except for
            // selected elements. Setting RColor to null keeps the brush-matching in the
            // temperature and pressure handlers from finding colours left by the previous tab.
            foreach (EL_PRITERO element in sReport.EL_3DMs)
            {
                element.RColor = null;
                if (!element.IsSelected) element.V3D.Fill = element.DColor;
            }
            foreach (SUPP_PRITERO support in sReport.SUPP_3DMs)
            {
                support.RColor = null;
                if (!support.IsSelected)
                {
                    // Supports hold several meshes. Each mesh is cast to MeshElement3D to set its
                    // Fill back to its own default colour.
                    foreach (MeshSupport3D support3D in support.V3Ds)
                    {
                        ((MeshElement3D)support3D).Fill = support3D.DColor;
                    }
                }
            }

            // Each tab rebuilds its list, clears the list selection and disables its zoom buttons
            // until a row is picked. Any tab name not listed, the temperature tab included, falls
            // to default.
            switch ((tcReview.SelectedItem as TabItem).Name)
            {
                case "tbMATL":
                    UpdateMatlList(IsExcludeRefModel);
                    lstReviewPipeMatl.SelectedItem = null;
                    cmdZoomGroup_Matl.IsEnabled = false;
                    cmdZoomOnebyOne_Matl.IsEnabled = false;
                    break;
                case "tbSUPPI":
                    UpdateSuppIList(C2ISO_StdGap, IsC2ISO_IgnoreZeroAndLessGap);
                    lstReviewPipeSuppI.SelectedItem = null;
                    cmdZoomSelected_SuppI.IsEnabled = false;
                    break;
                case "tbSUPP":
                    UpdateSuppList();
                    lstReviewPipeSupp.SelectedItem = null;
                    cmdZoomSelected_Supp.IsEnabled = false;
                    break;
                case "tbFLG":
                    UpdateFlgList();
                    lstReviewFlange.SelectedItem = null;
                    cmdZoomSelected_Flg.IsEnabled = false;
                    break;
                case "tbPRES":
                    UpdatePresList(IsExcludeRefModel);
                    lstReviewPressure.SelectedItem = null;
                    cmdZoomGroup_Pres.IsEnabled = false;
                    cmdZoomOnebyOne_Pres.IsEnabled = false;
                    break;
                case "tbRB":
                    UpdateRBList();
                    lstReviewRB.SelectedItem = null;
                    cmdZoomGroup_RB.IsEnabled = false;
                    cmdZoomOnebyOne_RB.IsEnabled = false;
                    break;
                case "tbDISP":
                    UpdateDispList();
                    lstReviewDisplacements.SelectedItem = null;
                    cmdZoomSelected_Dis.IsEnabled = false;
                    break;
                case "tbSTRESS":
                    UpdateStressList();
                    lstReviewStresses.SelectedItem = null;
                    cmdZoomSelected_Stress.IsEnabled = false;
                    break;
                default:
                    UpdateTempList(IsExcludeRefModel);
                    lstReviewTemperature.SelectedItem = null;
                    cmdZoomGroup_Temp.IsEnabled = false;
                    cmdZoomOnebyOne_Temp.IsEnabled = false;
                    break;
            }

            // Cleared after the switch so zoom buttons on the new tab cannot act on IDs or a node
            // left by the previous tab.
            eL_IDs_forReview.Clear();
            sNODE_forReview = 0;
        }

        private void chkStandardNPSOnly_Supp_Click(object sender, RoutedEventArgs e)
        {
            UpdateSuppList();
        }

        /// <summary>
        /// Checking "All" replaces the selection with just "All". Checking a value adds it and
        /// drops "All". Unchecking removes only that value. For example, ["All"] becomes ["6"]
        /// after checking 6, and ["All"] again after checking All. Unchecking everything leaves an
        /// empty list.
        /// </summary>
        private void chkNPS_Supp_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    nPSs_Supp_Selected.Clear();
                    nPSs_Supp_Selected.Add("All");
                }
                else
                {
                    nPSs_Supp_Selected.Add(chk.Content.ToString());
                    nPSs_Supp_Selected.Remove("All");
                }
            }
            else
            {
                nPSs_Supp_Selected.Remove(chk.Content.ToString());
            }
            UpdateSuppList();
        }

        /// <summary>
        /// Same "All"-exclusive rule as chkNPS_Supp_Click, applied to the NPS filter of the
        /// displacement list.
        /// </summary>
        private void chkNPS_Disp_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    nPSs_Disp_Selected.Clear();
                    nPSs_Disp_Selected.Add("All");
                }
                else
                {
                    nPSs_Disp_Selected.Add(chk.Content.ToString());
                    nPSs_Disp_Selected.Remove("All");
                }
            }
            else
            {
                nPSs_Disp_Selected.Remove(chk.Content.ToString());
            }
            UpdateDispList();
        }

        /// <summary>
        /// Stores the chosen support's node for cmdZoom_Click. A null selection, such as a cleared
        /// list, returns without disabling the button.
        /// </summary>
        private void lstReviewPipeSupp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            REVIEW_SUPP_TBL selected = (REVIEW_SUPP_TBL)lstReviewPipeSupp.SelectedItem;
            if (selected == null) return;
            cmdZoomSelected_Supp.IsEnabled = true;
            sNODE_forReview = selected.SUPP_NODE;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the load cases of the support list.
        /// </summary>
        private void chkLCASE_Supp_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    lCases_Supp_Selected.Clear();
                    lCases_Supp_Selected.Add("All");
                }
                else
                {
                    lCases_Supp_Selected.Add(chk.Content.ToString());
                    lCases_Supp_Selected.Remove("All");
                }
            }
            else
            {
                lCases_Supp_Selected.Remove(chk.Content.ToString());
            }
            UpdateSuppList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the load cases of the displacement list.
        /// </summary>
        private void chkLCASE_Disp_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    lCases_Disp_Selected.Clear();
                    lCases_Disp_Selected.Add("All");
                }
                else
                {
                    lCases_Disp_Selected.Add(chk.Content.ToString());
                    lCases_Disp_Selected.Remove("All");
                }
            }
            else
            {
                lCases_Disp_Selected.Remove(chk.Content.ToString());
            }
            UpdateDispList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the load-case groups of the stress list.
        /// </summary>
        private void chkLCASEGRP_Stress_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    lCaseGroups_Stress_Selected.Clear();
                    lCaseGroups_Stress_Selected.Add("All");
                }
                else
                {
                    lCaseGroups_Stress_Selected.Add(chk.Content.ToString());
                    lCaseGroups_Stress_Selected.Remove("All");
                }
            }
            else
            {
                lCaseGroups_Stress_Selected.Remove(chk.Content.ToString());
            }
            UpdateStressList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the load cases of the flange list.
        /// </summary>
        private void chkLCASE_Flg_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    lCases_Flg_Selected.Clear();
                    lCases_Flg_Selected.Add("All");
                }
                else
                {
                    lCases_Flg_Selected.Add(chk.Content.ToString());
                    lCases_Flg_Selected.Remove("All");
                }
            }
            else
            {
                lCases_Flg_Selected.Remove(chk.Content.ToString());
            }
            UpdateFlgList();
        }

        private void optSupport_Click(object sender, RoutedEventArgs e)
        {
            UpdateSuppList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the NPS filter of the flange list.
        /// </summary>
        private void chkNPS_Flg_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    nPSs_Flg_Selected.Clear();
                    nPSs_Flg_Selected.Add("All");
                }
                else
                {
                    nPSs_Flg_Selected.Add(chk.Content.ToString());
                    nPSs_Flg_Selected.Remove("All");
                }
            }
            else
            {
                nPSs_Flg_Selected.Remove(chk.Content.ToString());
            }
            UpdateFlgList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to the pressure-rating filter of the flange list.
        /// </summary>
        private void chkPRating_Flg_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    pRatings_Flg_Selected.Clear();
                    pRatings_Flg_Selected.Add("All");
                }
                else
                {
                    pRatings_Flg_Selected.Add(chk.Content.ToString());
                    pRatings_Flg_Selected.Remove("All");
                }
            }
            else
            {
                pRatings_Flg_Selected.Remove(chk.Content.ToString());
            }
            UpdateFlgList();
        }

        /// <summary>
        /// Stores the chosen flange's node. cmdZoom_Click uses it on the flange tab to find the
        /// flange element.
        /// </summary>
        private void lstReviewFlange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            REVIEW_FLANGE_TBL selected = (REVIEW_FLANGE_TBL)lstReviewFlange.SelectedItem;
            if (selected == null) return;
            cmdZoomSelected_Flg.IsEnabled = true;
            sNODE_forReview = selected.FLG_NODE;
        }

        /// <summary>
        /// Same as the temperature handler. It collects elements sharing the row's brush instance
        /// and starts the One by One cursor at the first. Indexing [0] needs at least one match.
        /// </summary>
        private void lstReviewPressure_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            REVIEW_PRES_TBL selected = (REVIEW_PRES_TBL)lstReviewPressure.SelectedItem;
            if (selected == null)
            {
                cmdZoomGroup_Pres.IsEnabled = false;
                cmdZoomOnebyOne_Pres.IsEnabled = false;
            }
            else
            {
                cmdZoomGroup_Pres.IsEnabled = true;
                cmdZoomOnebyOne_Pres.IsEnabled = true;
                eL_IDs_forReview.Clear();
                foreach (EL_PRITERO element in sReport.EL_3DMs.Where(r => r.RColor == selected.RColor))
                {
                    eL_IDs_forReview.Add(element.EL_ID);
                }
                eL_ID_forReview = eL_IDs_forReview[0];
            }
        }

        /// <summary>
        /// Same "All"-exclusive rule. UpdateRBList then recreates this checkbox and re-derives the
        /// rating boxes from the new NPS set.
        /// </summary>
        private void chkNPS_RB_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    nPSs_RB_Selected.Clear();
                    nPSs_RB_Selected.Add("All");
                }
                else
                {
                    nPSs_RB_Selected.Add(chk.Content.ToString());
                    nPSs_RB_Selected.Remove("All");
                }
            }
            else
            {
                nPSs_RB_Selected.Remove(chk.Content.ToString());
            }
            UpdateRBList();
        }

        /// <summary>
        /// Same "All"-exclusive rule, applied to ratings. A stored rating that no longer has a box
        /// still filters rows until it is removed.
        /// </summary>
        private void chkPRating_RB_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked.GetValueOrDefault())
            {
                if (chk.Content.ToString() == "All")
                {
                    pRatings_RB_Selected.Clear();
                    pRatings_RB_Selected.Add("All");
                }
                else
                {
                    pRatings_RB_Selected.Add(chk.Content.ToString());
                    pRatings_RB_Selected.Remove("All");
                }
            }
            else
            {
                pRatings_RB_Selected.Remove(chk.Content.ToString());
            }
            UpdateRBList();
        }
    }
}
