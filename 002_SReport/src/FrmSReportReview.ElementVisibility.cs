/*
 * Header-click handlers for the flange, restraint (RB) and stress review lists turn a click on a
 * sortable column into a sort. Each one strips the ▲/▼ markers from every column, puts a new
 * marker on the clicked header and passes the chosen data field and direction to SortReviewList.
 * The stress-list selection handler copies the selected row's element IDs into eL_IDs_forReview
 * and eL_ID_forReview for the zoom command. The reference-model checkbox sets IsExcludeRefModel
 * and calls UpdateElementVisibilityforRefModel, which shows or hides elements in sReport.EL_3DMs.
 * It then shows only the supports whose node belongs to a visible element or a bend of one.
 */
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    public partial class FrmSReportReview
    {
        /// <summary>
        /// Sorts the flange list when one of its column headers is clicked. The first click on a
        /// column sorts descending and later clicks alternate between descending and ascending. The
        /// marker on the header text is the only record of the current direction.
        /// </summary>
        void lstReviewFlange_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null when the click did not come from a column header, and the
            // check below then skips the click.
            GridViewColumnHeader headerColumn = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection sortDirection = ListSortDirection.Ascending;

            if (headerColumn != null && headerColumn.Content != null)
            {
                // The text is read before the reset loop clears the markers, so the toggle below
                // still sees the clicked column's previous arrow.
                var columnString = headerColumn.Content.ToString();
                var currentListView = lstReviewFlange;

                // Only these header prefixes are sortable; a click on any other header leaves
                // every header and the sort order unchanged.
                if (columnString.StartsWith("NPS") || 
                    columnString.StartsWith("P.Rating") ||
                    columnString.StartsWith("B.Moments") || 
                    columnString.StartsWith("Tensions") || 
                    columnString.StartsWith("L.Case") ||
                    columnString.StartsWith("Press") ||
                    columnString.StartsWith("Temp") ||
                    columnString.StartsWith("Node"))
                {
                    // This assumes the list uses a GridView; the loop reads every column's Header
                    // through ToString, so no column header may be null.
                    var gridView = currentListView.View as GridView;
                    foreach (var column in gridView.Columns)
                    {
                        // Removes both markers and the space before them, so "NPS ▼" becomes "NPS"
                        // and only the clicked header will carry an arrow afterwards.
                        var currentHeader = column.Header.ToString().Replace("▼", "").Replace("▲", "").Trim();
                        // The interim "_" makes sure the cleaned text is actually assigned as a
                        // change, even when it equals the value already there.
                        column.Header = "_";
                        column.Header = currentHeader;
                    }

                    if (columnString.StartsWith("NPS"))
                    {
                        // The toggle has three cases: "NPS ▼" becomes "NPS ▲" and sorts ascending,
                        // "NPS ▲" becomes "NPS ▼" and sorts descending, and plain "NPS" becomes
                        // "NPS ▼" and sorts descending.
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            // The appended marker has a leading space, which the Trim in the reset
                            // loop removes again on the next click.
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        // Writing the new text back to the clicked header is the only place the
                        // new direction is stored for the next click.
                        headerColumn.Content = columnString;

                        // The data field name tells SortReviewList which property to sort by; this
                        // overload takes a single field and direction.
                        SortReviewList(currentListView,
                            paraName: "FLG_PSIZE",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("P.Rating"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            // Same three-way toggle as the NPS branch: a header with no marker
                            // gets " ▼" and the list sorts descending by pressure rating.
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        SortReviewList(currentListView,
                            paraName: "FLG_RATI",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("B.Moments"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            // A header ending in ▲ flips to ▼, so a column already sorted
                            // ascending switches to descending.
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        SortReviewList(currentListView,
                            paraName: "FLG_BEND",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Tensions"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            // The tension column follows the same pattern: descending on the first
                            // click, then alternating.
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        SortReviewList(currentListView,
                            paraName: "FLG_TENSION",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("L.Case"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Load case is the primary key in the clicked direction and node is the
                        // secondary key, always ascending, so rows sharing a case stay ordered by
                        // node.
                        var strList = new List<string>() { "FLG_CASE", "FLG_NODE"};
                        // The direction list lines up with the field list by position: the first
                        // entry goes with FLG_CASE and the second with FLG_NODE.
                        var sortDList = new List<ListSortDirection>() { sortDirection, ListSortDirection.Ascending};

                        SortReviewList(currentListView,
                            paraNames: strList,
                            sortDirections: sortDList);
                    }
                    else if (columnString.StartsWith("Press"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by flange pressure in the direction chosen above.
                        SortReviewList(currentListView,
                            paraName: "FLG_PRESS",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Temp"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by flange temperature in the direction chosen above.
                        SortReviewList(currentListView,
                            paraName: "FLG_TEMP",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Node"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // The keys are the reverse of the L.Case branch: node in the clicked
                        // direction first, then load case ascending within each node.
                        var strList = new List<string>() { "FLG_NODE", "FLG_CASE" };
                        var sortDList = new List<ListSortDirection>() { sortDirection, ListSortDirection.Ascending };

                        SortReviewList(currentListView,
                            paraNames: strList,
                            sortDirections: sortDList);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the restraint (RB) list by the clicked column. It uses the same header reset and
        /// three-way marker toggle as the flange handler, with its own set of sortable headers and
        /// RB_ data fields.
        /// </summary>
        void lstReviewRB_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerColumn = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection sortDirection = ListSortDirection.Ascending;

            // A header without content cannot be matched to a column, so the click is ignored.
            if (headerColumn != null && headerColumn.Content != null)
            {
                var columnString = headerColumn.Content.ToString();
                ListView currentListView = lstReviewRB;

                // Headers outside these five prefixes are not sortable and leave the list and the
                // markers untouched.
                if (columnString.StartsWith("NPS") ||
                    columnString.StartsWith("P.Rating") ||
                    columnString.StartsWith("RB Type") ||
                    columnString.StartsWith("RB Length") ||
                    columnString.StartsWith("RB Wgt"))
                {
                    var gridView = currentListView.View as GridView;
                    foreach (var column in gridView.Columns)
                    {
                        // Clears the markers from every column in this list only; the other review
                        // lists keep their arrows.
                        var currentHeader = column.Header.ToString().Replace("▼", "").Replace("▲", "").Trim();
                        column.Header = "_";
                        column.Header = currentHeader;
                    }

                    if (columnString.StartsWith("NPS"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            // First click example: "RB Wgt" has no marker, so it becomes "RB Wgt
                            // ▼" and the list sorts descending.
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // The NPS header maps to RB_PSIZE here, in the same way it maps to
                        // FLG_PSIZE in the flange list.
                        SortReviewList(currentListView,
                           paraName: "RB_PSIZE",
                           sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("P.Rating"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        SortReviewList(currentListView,
                           paraName: "RB_RATI",
                           sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("RB Type"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by restraint type; how type values compare is left to
                        // SortReviewList.
                        SortReviewList(currentListView,
                           paraName: "RB_TYPE",
                           sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("RB Length"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by restraint length in the direction chosen above.
                        SortReviewList(currentListView,
                           paraName: "RB_LEN",
                           sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("RB Wgt"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by restraint weight in the direction chosen above.
                        SortReviewList(currentListView,
                           paraName: "RB_WGT",
                           sortDirection: sortDirection);
                    }
                }
            }
        }

        /// <summary>
        /// Records the element IDs of the selected stress row so the zoom command can act on them,
        /// and enables that command.
        /// </summary>
        void lstReviewStresses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A direct cast, so the list's items must be REVIEW_STRESS_TBL rows.
            REVIEW_STRESS_TBL selectedItem = (REVIEW_STRESS_TBL)lstReviewStresses.SelectedItem;
            // SelectedItem is null when the selection is cleared, for example after the list is
            // re-sorted or emptied, and the previous IDs and button state are kept.
            if (selectedItem == null) return;

            cmdZoomSelected_Stress.IsEnabled = true;
            // Clearing first replaces the IDs from the earlier selection instead of adding to
            // them.
            eL_IDs_forReview.Clear();

            eL_IDs_forReview.AddRange(selectedItem.STRESS_ELIDs);
            // The first ID of the row becomes the single current element; list indexing requires
            // STRESS_ELIDs to hold at least one ID.
            eL_ID_forReview = eL_IDs_forReview[0];                
        }

        /// <summary>
        /// Sorts the stress list by the clicked column. The Node and L.Case columns start ascending
        /// on the first click, while the other columns start descending.
        /// </summary>
        void lstReviewStresses_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerColumn = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection sortDirection = ListSortDirection.Ascending;

            if (headerColumn != null && headerColumn.Content != null)
            {
                var columnString = headerColumn.Content.ToString();
                var currentListView = lstReviewStresses;

                // A header starting with "L.Case Grp." also starts with "L.Case", so it is handled
                // by the L.Case branch below and sorts by STRESS_CASE_NUM.
                if (columnString.StartsWith("Node") ||
                    columnString.StartsWith("NPS") ||
                    columnString.StartsWith("L.Case Grp.") ||
                    columnString.StartsWith("L.Case") ||
                    columnString.StartsWith("Ratio") ||
                    columnString.StartsWith("Code Stress") ||
                    columnString.StartsWith("Allow Stress") )
                {
                    var gridView = currentListView.View as GridView;
                    foreach (var column in gridView.Columns)
                    {
                        var currentHeader = column.Header.ToString().Replace("▼", "").Replace("▲", "").Trim();
                        column.Header = "_";
                        column.Header = currentHeader;
                    }

                    if (columnString.StartsWith("Node"))
                    {
                        // The toggle is the reverse of the other columns: "Node" becomes "Node ▲"
                        // and sorts ascending, "Node ▲" becomes "Node ▼" and sorts descending, and
                        // "Node ▼" becomes "Node ▲" again.
                        if (columnString.Contains("▲"))
                        {
                            columnString = columnString.Replace("▲", "▼");
                            sortDirection = ListSortDirection.Descending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▼") ? columnString.Replace("▼", "▲") : columnString + " ▲";
                            sortDirection = ListSortDirection.Ascending;
                        }

                        headerColumn.Content = columnString;

                        // The primary key is node in the clicked direction; load case number is
                        // the ascending tie-break within each node.
                        var strList = new List<string>() { "STRESS_NODE", "STRESS_CASE_NUM" };
                        var sortDList = new List<ListSortDirection>() { sortDirection, ListSortDirection.Ascending };

                        SortReviewList(currentListView,
                            paraNames: strList,
                            sortDirections: sortDList);
                    }
                    else if (columnString.StartsWith("NPS"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        SortReviewList(currentListView,
                            paraName: "STRESS_PSIZE",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("L.Case"))
                    {
                        // Like Node, load case starts ascending on the first click and then
                        // alternates.
                        if (columnString.Contains("▲"))
                        {
                            columnString = columnString.Replace("▲", "▼");
                            sortDirection = ListSortDirection.Descending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▼") ? columnString.Replace("▼", "▲") : columnString + " ▲";
                            sortDirection = ListSortDirection.Ascending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by case number only, with no secondary key, unlike the Node
                        // branch.
                        SortReviewList(currentListView,
                            paraName: "STRESS_CASE_NUM",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Ratio"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Ratio starts descending on the first click.
                        SortReviewList(currentListView,
                            paraName: "STRESS_RATIO",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Code Stress"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by computed code stress in the direction chosen above.
                        SortReviewList(currentListView,
                            paraName: "STRESS_CODE",
                            sortDirection: sortDirection);
                    }
                    else if (columnString.StartsWith("Allow Stress"))
                    {
                        if (columnString.Contains("▼"))
                        {
                            columnString = columnString.Replace("▼", "▲");
                            sortDirection = ListSortDirection.Ascending;
                        }
                        else
                        {
                            columnString = columnString.EndsWith("▲") ? columnString.Replace("▲", "▼") : columnString + " ▼";
                            sortDirection = ListSortDirection.Descending;
                        }

                        headerColumn.Content = columnString;

                        // Sorts by allowable stress in the direction chosen above.
                        SortReviewList(currentListView,
                            paraName: "STRESS_ALLOW",
                            sortDirection: sortDirection);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the exclusion flag from the checkbox and re-applies element and support
        /// visibility while keeping the same review tab selected.
        /// </summary>
        void chkExcludeRefModel_Click(object sender, RoutedEventArgs e)
        {
            // Exclusion needs the box to be both enabled and checked; a null (indeterminate)
            // IsChecked counts as unchecked.
            if (chkExcludeRefModel.IsEnabled && chkExcludeRefModel.IsChecked.GetValueOrDefault())
            {
                IsExcludeRefModel = true;
            }
            else
            {
                IsExcludeRefModel = false; // By default the reference model is included
            }

            // The current tab is saved before the report is reassigned and visibility changes, and
            // it is selected again at the end.
            var selectedTabItem = tcReview.SelectedItem;

            // Assigning null and then the saved reference leaves sReport on the same report
            // object, so the visibility update below works on unchanged data.
            var temp = sReport;
            sReport = null;
            sReport = temp;

            // Must run after sReport is restored, because the update reads sReport's element, bend
            // and support collections.
            UpdateElementVisibilityforRefModel(IsExcludeRefModel);

            // Selecting the saved tab again keeps the user on the tab they had open when they
            // clicked the checkbox.
            tcReview.SelectedItem = selectedTabItem;
        }

        /// <summary>
        /// Shows or hides the elements whose EL_REF_FID is -1, then rebuilds the set of nodes in
        /// use and shows exactly the supports at those nodes. Elements with any other EL_REF_FID
        /// keep their current visibility but still add their nodes.
        /// </summary>
        public void UpdateElementVisibilityforRefModel(bool isExcludeRefModel)
        {
            // Update Element Visibility for Ref Model
            if (isExcludeRefModel)
            {
                // Only elements that are currently visible and have EL_REF_FID equal to -1 are
                // hidden.
                foreach (var r in sReport.EL_3DMs.Where(r => r.V3D.Visible && r.EL_TBL.EL_REF_FID == -1))
                {
                    r.V3D.Visible = false;
                }
            }
            else
            {
                // Restores every hidden element with EL_REF_FID equal to -1; elements with other
                // EL_REF_FID values hidden elsewhere stay hidden.
                foreach (var r in sReport.EL_3DMs.Where(r => r.V3D.Visible == false && r.EL_TBL.EL_REF_FID == -1))
                {
                    r.V3D.Visible = true;
                }
            }


            // Collects the node numbers in use, meaning both end nodes of every element still
            // visible after the step above.
            var jntList = new List<int>();
            jntList.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible).Select(r => r.EL_FROM));
            jntList.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible).Select(r => r.EL_TO));
            // Distinct only removes duplicates between end nodes; bend nodes added later can
            // repeat, which does not matter for the Contains check below.
            jntList = jntList.Distinct().ToList();

            // For each visible element with a bend reference above zero, the inner join finds the
            // bend row with the matching BEND_ID; an element with no matching row adds nothing.
            var bendInfos = sReport.EL_3DMs.Where(r => r.V3D.Visible && r.EL_TBL.EL_BENDAUX  > 0).Select(r => r.EL_TBL.EL_BENDAUX)
             .Join(sReport.CII_BEND_TBLs, r1 => r1, r2 => r2.BEND_ID, (r1, r2) => new { r2.BEND_NODE1, r2.BEND_NODE2, r2.BEND_NODE3 });

            foreach (var r in bendInfos)
            {
                // Bend nodes of zero or less are skipped; for example, a bend with nodes 18, 19
                // and 0 adds only 18 and 19.
                if (r.BEND_NODE1 > 0) jntList.Add(r.BEND_NODE1);
                if (r.BEND_NODE2 > 0) jntList.Add(r.BEND_NODE2);
                if (r.BEND_NODE3 > 0) jntList.Add(r.BEND_NODE3);
            }




            // Each support is shown if its node is in the list and hidden otherwise. For example,
            // if element 10-20 is visible and element 20-30 is hidden, a support at node 20 stays
            // visible and a support at node 30 is hidden.
            foreach (var r in sReport.SUPP_3DMs)
            {
                if (jntList.Contains(r.NODE))
                {
                    // All of a support's 3D parts take the same visibility, so a support is never
                    // partly shown.
                    foreach (var c in r.V3Ds) c.Visible = true;
                }
                else
                {
                    foreach (var c in r.V3Ds) c.Visible = false;
                }
            }

        }
    }
}
